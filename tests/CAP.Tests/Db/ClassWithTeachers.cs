/*
 * Builds and removes the rows for one class: its own CourseBranch, two admitted students moved to
 * batch 2023, and two teacher employees. Tests add subjects, timetable slots and faculty
 * assignments through Subject and TimeTable. Dispose deletes by branch, course and teacher id, and
 * then disposes the CourseBranch.
 */
using System;
using NsCAPDAL;

namespace CAP.Tests
{
    /// <summary>A class for a test class: the shared course and branch (CourseBranch) with two students on the rolls of the first
    /// semester, section 1, and two teachers of the branch's department; the rows the tests added under them go at the end.</summary>
    public class ClassWithTeachers : IDisposable
    {
        /// <summary>
        /// Each ClassWithTeachers owns its CourseBranch and disposes it last in Dispose.
        /// </summary>
        public readonly CourseBranch C = new CourseBranch();
        public readonly string Sfx;
        public readonly string[] Rolls = new string[2];
        public readonly int[] Students = new int[2];
        public readonly int Teacher1, Teacher2;
        public readonly string Code1, Code2;

        public ClassWithTeachers()
        {
            Sfx = C.Sfx;
            for (int i = 0; i < 2; i++)
            {
                // With suffix "123", the rolls are "P51230" and "P51231".
                Rolls[i] = "P5" + Sfx + i;
                Students[i] = C.Admit(Rolls[i], "P5 Student " + Sfx + i);
                // Admit does not set the batch, so the batch is set to 2023 here.
                TestDb.Exec("update tblRollNumbers set Batch=2023 where StudentId=@p0", Students[i]);
            }
            Code1 = "P5A" + Sfx; Code2 = "P5B" + Sfx;
            Teacher1 = Employee(Code1, "P5 Teacher One " + Sfx);
            Teacher2 = Employee(Code2, "P5 Teacher Two " + Sfx);
        }

        /// <summary>
        /// Adds a teacher (type 'T') to the branch's department and reads the id back by code,
        /// which the suffix keeps unique.
        /// </summary>
        int Employee(string code, string name)
        {
            TestDb.Exec("insert into tblEmployees (EmployeeCode, EmployeeName, EmployeeType, DepartmentId) values (@p0, @p1, 'T', @p2)", code, name, C.DepartmentId);
            return TestDb.Int("select EmployeeId from tblEmployees where EmployeeCode=@p0", code);
        }

        /// <summary>
        /// Check stops set-up if the DAL returns an error; the id is read back by the suffixed code
        /// and the branch.
        /// </summary>
        public int Subject(string code, char type = 'T', string regulation = "R20", int sessions = 40)
        {
            Check(new CAPAdminDAL().InsertUpdateSubject(0, code + Sfx, C.CourseId, C.BranchId, C.Sem1, "Subject " + code + Sfx, type, 3, sessions, code + Sfx,
                5, 0, regulation, 0, 30, 12, 30, 12, 70, 28, 100, 40, 1));
            return TestDb.Int("select SubjectId from tblSubjects where SubjectCode=@p0 and BranchId=@p1", code + Sfx, C.BranchId);
        }

        /// <summary>Slots (day, period) of a subject in section 1's timetable in force from 1-Jan-2020, and the subject's teacher.</summary>
        public void TimeTable(int subjectId, int teacher, params int[] dayPeriods)
        {
            // "insert ignore" skips a row that clashes with an existing key, so several subjects
            // can share one header row; the select that follows finds it by branch and semester.
            TestDb.Exec("insert ignore into tblTimeTable (CourseId, BranchId, SemesterId, SectionId, WEF) values (@p0, @p1, @p2, 1, '2020-01-01')", C.CourseId, C.BranchId, C.Sem1);
            int sel = TestDb.Int("select SelectionId from tblTimeTable where BranchId=@p0 and SemesterId=@p1", C.BranchId, C.Sem1);
            // The numbers are taken in pairs: TimeTable(s, t, 1, 2, 3, 4) gives day 1 period 2 and
            // day 3 period 4.
            for (int i = 0; i < dayPeriods.Length; i += 2)
                TestDb.Exec("insert into tblTimeTableDetails (SelectionId, DayId, Period, SubjectId) values (@p0, @p1, @p2, @p3)", sel, dayPeriods[i], dayPeriods[i + 1], subjectId);
            TestDb.Exec("insert into tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId) values (@p0, @p1, 1, @p2, @p3)",
                subjectId, teacher, C.BranchId, C.Sem1);
        }

        /// <summary>
        /// The DAL reports failure as a non-empty string; this turns it into an exception.
        /// </summary>
        public static void Check(string err)
        {
            if (err != "") throw new InvalidOperationException(err);
        }

        public void Dispose()
        {
            // The parameters are @p0 branch, @p1 and @p2 teachers, and @p3 course, and each
            // statement uses only the ones it needs. Assignments go before the employees they
            // name.
            foreach (string sql in new[] {
                "delete from tblFacultySpecialAssignments where EmployeeId in (@p1, @p2)",
                "delete from tblTimeTable where BranchId=@p0", "delete from tblPeriods where BranchId=@p0", "delete from tblFacultyAssignments where BranchId=@p0",
                "delete from tblLabBatches where BranchId=@p0", "delete from tblSubjects where BranchId=@p0",
                "delete from tblBatchRegulation where CourseId=@p3", "delete from tblCredits where CourseId=@p3",
                "delete from tblEmployees where EmployeeId in (@p1, @p2)" })
                TestDb.Exec(sql, C.BranchId, Teacher1, Teacher2, C.CourseId);
            // The course and branch go only after every row beneath them has been removed.
            C.Dispose();
        }
    }
}
