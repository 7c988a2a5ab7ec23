/*
 * Builds a complete first semester for exam tests: a course made through the DAL, a branch, three
 * students with roll numbers, four subjects and three exam names, all named with one suffix. The
 * constructor runs Make and, if any step throws, disposes what was already made before rethrowing,
 * because an object whose constructor threw is never handed to anyone to dispose. Dispose drops
 * the class and marks tables recorded for the course, then deletes rows by course id, by the
 * suffix and by the regulation.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NsCAPDAL;

namespace CAP.Tests
{
    /// <summary>A course whose first semester (regulation R+suffix) has a branch, three students of batch 2023 in section 1, a theory, a second
    /// theory, a lab and an elective subject (elective area 1, taken by the first student), and three internal exams (two mid exams, an
    /// assignment) with max marks 20 (lab 40) and 5.</summary>
    public class ExamClass : IDisposable
    {
        public readonly string Sfx = TestDb.Suffix();
        /// <summary>
        /// Ids filled in by Make; CourseId stays 0 until the course is read back, and in that case
        /// Dispose does nothing.
        /// </summary>
        public int CourseId, BranchId, Sem1, Sem2, Year1, T1, T2, L1, Z1, Mid1, Mid2, Asg;
        /// <summary>
        /// Students and Rolls run in parallel: index i of one belongs to index i of the other.
        /// </summary>
        public readonly int[] Students = new int[3];
        public readonly string[] Rolls = new string[3];
        public string Course, Branch, Regulation;

        public ExamClass()
        {
            try { Make(); } catch { Dispose(); throw; }
        }

        void Make()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            Course = "E" + Sfx;
            TestDb.Ok(dal.InsertCourses(Course));
            CourseId = TestDb.Int("select CourseId from tblCourses where CourseName=@p0", Course);
            // The check runs after the course exists, so the catch in the constructor removes the
            // course again.
            if (TestDb.Int("select max(SemesterId) from tblSemesters where CourseId=@p0", CourseId) > 255)
                throw new InvalidOperationException("semester ids past 255 (the DAL sends them as TinyInt): courses left by other tests fill the lower ids");
            Sem1 = TestDb.Int("select SemesterId from tblSemesters where CourseId=@p0 and SemesterNo=1", CourseId);
            Sem2 = TestDb.Int("select SemesterId from tblSemesters where CourseId=@p0 and SemesterNo=2", CourseId);
            Year1 = TestDb.Int("select YearId from tblSemesters where SemesterId=@p0", Sem1);
            Regulation = "R" + Sfx;
            TestDb.Exec("update tblSemesters set Regulation=@p0 where SemesterId=@p1", Regulation, Sem1);
            // Substring throws unless the suffix has at least two characters.
            Branch = "Q" + Sfx.Substring(0, 2);
            for (int i = 0; ; i++)   // the smallest free id (the DAL sends it as TinyInt); again when another test took it
                try
                {
                    // The candidates are each existing id plus one, with 0 added so that 1 is
                    // among them; taken candidates drop out and min picks the first gap. With ids
                    // 1, 2 and 4 the candidates are 1, 2, 3 and 5, which leaves 3 and 5, and min
                    // gives 3.
                    TestDb.Exec("insert into tblBranches (BranchId, CourseId, BranchName, ShortName, BranchCode) select ifnull(min(t.BranchId + 1), 1), @p0, @p1, @p2, @p2 " +
                        "from (select 0 BranchId union all select BranchId from tblBranches) t where not exists (select 1 from tblBranches u where u.BranchId = t.BranchId + 1)",
                        CourseId, "Exams " + Sfx, Branch);
                    break;
                }
                catch (SqlException) when (i < 5) { }
            BranchId = TestDb.Int("select BranchId from tblBranches where BranchName=@p0", "Exams " + Sfx);
            for (int i = 0; i < 3; i++)
            {
                Rolls[i] = "X" + Sfx + (i + 1);
                TestDb.Exec("insert into tblStudents (FullName, StudentName, CourseId, BranchId, SemesterId, SectionId, Gender) values (@p0, @p0, @p1, @p2, @p3, 1, @p4)",
                    "Student " + Rolls[i], CourseId, BranchId, Sem1, i == 2 ? "F" : "M");
                // max takes the newest student with that name should more than one exist.
                Students[i] = TestDb.Int("select max(StudentId) from tblStudents where FullName=@p0", "Student " + Rolls[i]);
                TestDb.Exec("insert into tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, CId) values (@p0, @p1, @p2, @p3, @p4, 1, 2023, @p5)",
                    Students[i], Rolls[i], "Student " + Rolls[i], BranchId, Sem1, CourseId);
            }
            // Display orders run 1 to 4, and only the elective subject ZA gets elective area 1.
            T1 = Subject("TA", 'T', 1, null); T2 = Subject("TB", 'T', 2, null); L1 = Subject("LA", 'L', 3, null); Z1 = Subject("ZA", 'Z', 4, 1);
            // Only the first student takes elective 1.
            TestDb.Exec("insert into tblStudentElectives (StudentId, SemesterId, ElectiveId) values (@p0, @p1, 1)", Students[0], Sem1);
            // Exam names end in a space and the suffix, which Dispose's pattern % suffix matches.
            Mid1 = ExamName("Mid1 " + Sfx, 'M'); Mid2 = ExamName("Mid2 " + Sfx, 'M'); Asg = ExamName("Asg " + Sfx, 'A');
        }

        int Subject(string code, char type, int order, int? elective)
        {
            // Labs get 50 internal and 50 external marks, other subjects 25 and 75; every subject
            // has 3 credits.
            TestDb.Exec("insert into tblSubjects (SubjectCode, CourseId, BranchId, SemesterId, SubjectName, SubjectType, ShortForm, Regulation, ElectiveId, IntMaxMarks, ExtMaxMarks, " +
                "Credits, DisplayOrder) values (@p0, @p1, @p2, @p3, @p4, @p5, @p0, @p6, @p7, @p8, @p9, 3, @p10)", code + Sfx, CourseId, BranchId, Sem1, "Subject " + code,
                type.ToString(), Regulation, elective, type == 'L' ? 50 : 25, type == 'L' ? 50 : 75, order);
            return TestDb.Int("select SubjectId from tblSubjects where SubjectCode=@p0", code + Sfx);
        }

        public int ExamName(string name, char type)
        {
            TestDb.Ok(new CAPAdminDAL().SaveExamName(0, name, type));
            return TestDb.Int("select SerialNo from tblExamNames where ExamName=@p0", name);
        }

        /// <summary>The semester's internal exams, as the page saves them (then their max marks come with them).</summary>
        public string SaveSemesterExams()
        {
            var dt = new DataTable();
            foreach (string c in new[] { "SemesterId", "ExamNameId", "SequenceOrder" }) dt.Columns.Add(c, typeof(int));
            dt.Columns.Add("TheoryMaxMarks", typeof(double)); dt.Columns.Add("LabMaxMarks", typeof(double));
            // Theory and lab max marks per exam: 20 and 40 for each mid exam, 5 and 10 for the
            // assignment; the id lists passed next each end in a comma.
            dt.Rows.Add(Sem1, Mid1, 1, 20, 40); dt.Rows.Add(Sem1, Mid2, 2, 20, 40); dt.Rows.Add(Sem1, Asg, 3, 5, 10);
            return new CAPAdminDAL().SaveSemesterInternalExams(dt, Sem1 + ",", Mid1 + "," + Mid2 + "," + Asg + ",");
        }

        public void Dispose()
        {
            if (CourseId == 0) return;
            // Each class table recorded for the course has six tables named from it plus these
            // endings.
            foreach (DataRow t in TestDb.Table("select TableName from tblClassTables where CourseId=@p0", CourseId).Rows)
                foreach (string x in new[] { "_AttendancePeriods", "_Attendance", "_AttendanceHeld", "_AttendanceAttend", "_Marks", "_FinalMarks" })
                    TestDb.Drop(t[0] + x);
            foreach (DataRow t in TestDb.Table("select TableName from tblMarksTables where CourseId=@p0", CourseId).Rows)
            {
                TestDb.Drop(t[0].ToString());
                // Each marks table has a credits table whose name swaps Marks for Credits.
                TestDb.Drop(t[0].ToString().Replace("Marks", "Credits"));
            }
            // The parameters are the course id, the pattern % suffix and the regulation. The
            // regulation R plus suffix, taken from its second character, gives back the suffix, so
            // the DD number matched is DD plus the suffix, as the counselling test saves it.
            // Detail rows go before the subjects, students, branches and the course.
            foreach (string sql in new[] {
                "delete from tblMarksTables where CourseId=@p0",
                "delete from tblBatchRegulation where CourseId=@p0",
                "delete from tblCouncilingPayments where DDNo=concat('DD', substring(@p2, 2))",
                "delete from tblInternalExams where ExamNameId in (select SerialNo from tblExamNames where ExamName like @p1)",
                "delete from tblExamNames where ExamName like @p1",
                "delete from tblExamSchedule where SerialNo in (select d.SerialNo from tblExamScheduleDetails d join tblSubjects s on s.SubjectId = d.SubjectId where s.CourseId=@p0)",
                "delete from tblExamRegistrations where CourseId=@p0",
                "delete from tblSeatingPlan where Regulation=@p2",
                "delete from tblSubjects where CourseId=@p0",
                "delete from tblDetainedStudents where CId=@p0",
                "delete from tblStudents where CourseId=@p0",
                "delete from tblClassTables where CourseId=@p0",
                "delete from tblBranches where CourseId=@p0",
                "delete from tblCourses where CourseId=@p0" })
                TestDb.Exec(sql, CourseId, "% " + Sfx, Regulation);
        }
    }
}
