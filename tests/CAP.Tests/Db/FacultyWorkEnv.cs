/*
 * Shared fixture for the "FacultyWork" test collection: one FacultyWorkEnv wraps a CourseBranch
 * and adds subjects and employees with plain SQL through TestDb, and admits students through
 * CourseBranch.Admit. Codes and names take the CourseBranch's Sfx, and Employee records each new
 * id so that Dispose can find it. Dispose first deletes dependent rows keyed on those ids, the
 * branch or the course, then the employees, then drops the course's marks and credits tables, and
 * disposes the CourseBranch last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace CAP.Tests
{
    /// <summary>
    /// Test classes join this fixture by using the same name in [Collection("FacultyWork")]; the
    /// empty class exists only to carry the fixture.
    /// </summary>
    [CollectionDefinition("FacultyWork")]
    public class FacultyWorkCollection : ICollectionFixture<FacultyWorkEnv> { }

    /// <summary>The faculty work tests' fixture: the shared course, branch and department, with subjects, employees and students made by plain SQL
    /// or the admission form; Dispose removes them with what the tests hung on them.</summary>
    public class FacultyWorkEnv : IDisposable
    {
        /// <summary>
        /// Cls is disposed at the very end of Dispose, after every row that refers to its course
        /// and branch has been removed.
        /// </summary>
        public readonly CourseBranch Cls = new CourseBranch();
        public string Sfx => Cls.Sfx;
        readonly List<int> emps = new List<int>();

        public int Subject(string code, int semesterId, int extPass = 24)
        {
            TestDb.Exec("insert into tblSubjects (SubjectCode, CourseId, BranchId, SemesterId, SubjectName, ShortForm, ExtMaxMarks, ExtPassMarks, Credits) values (@p0,@p1,@p2,@p3,@p4,@p0,60,@p5,3)",
                code + Sfx, Cls.CourseId, Cls.BranchId, semesterId, "Subject " + code + Sfx, extPass);
            return TestDb.Int("select SubjectId from tblSubjects where SubjectCode=@p0 and BranchId=@p1", code + Sfx, Cls.BranchId);
        }

        public int Employee(string name, int dept = -1)
        {
            // Only the sign of dept matters: the default -1 puts the employee in the shared
            // department, while any value of 0 or more stores null. The (object) cast lets both
            // branches of the conditional share one type.
            TestDb.Exec("insert into tblEmployees (EmployeeCode, EmployeeName, DepartmentId) values (@p0,@p1,@p2)", Code(name), name + " " + Sfx, dept < 0 ? Cls.DepartmentId : (object)null);
            int id = TestDb.Int("select EmployeeId from tblEmployees where EmployeeCode=@p0", Code(name));
            emps.Add(id);
            return id;
        }

        /// <summary>
        /// Maps a name to its code, so repeated calls for one name return the same code.
        /// </summary>
        readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        /// <summary>An employee's code: unique, and short enough for the 10 characters the DAL sends.</summary>
        public string Code(string name)
        {
            // The lock makes check-and-add one step. Numbering starts at 10 and grows with the
            // count: the first name gets "E10" + Sfx and the second gets "E11" + Sfx.
            lock (codes) { if (!codes.ContainsKey(name)) codes[name] = "E" + (codes.Count + 10) + Sfx; return codes[name]; }
        }

        /// <summary>
        /// Sfx is added to the roll number only, not to the student's name.
        /// </summary>
        public int Student(string roll) => Cls.Admit(roll + Sfx, "Student " + roll);

        public void Dispose()
        {
            // With no employees, "0" keeps the "in (...)" lists valid SQL instead of "in ()".
            string ids = emps.Count == 0 ? "0" : string.Join(",", emps);
            int c = Cls.CourseId, b = Cls.BranchId;
            // Child rows go before their parents: responses before assignments, student responses
            // while their tblStudentAssignments rows still exist for the subquery, and department
            // heads set to null before tblEmployees is deleted.
            foreach (string sql in new[] {
                "delete from tblStaffResponses where EmployeeId in (" + ids + ")",
                "delete from tblStaffAssignments where AssignedBy in (" + ids + ")",
                "delete from tblStaffAssignmentDetails where EmployeeId in (" + ids + ")",
                "delete from tblInvigilations where EmployeeId in (" + ids + ") or SubjectId in (select SubjectId from tblSubjects where BranchId=" + b + ")",
                "delete from tblClassSubstitutes where NewEmployeeId in (" + ids + ")",
                "delete from tblCounsellingComments where StaffId in (" + ids + ")",
                "delete from tblStudentCounselling where StaffId in (" + ids + ")",
                "delete from tblSubstituteRequests where RequestedBy in (" + ids + ") or EmployeeId in (" + ids + ")",
                "delete from tblLeaveRequests where EmployeeId in (" + ids + ")",
                "delete from tblStudentAssignmentResponses where ANumber in (select ANumber from tblStudentAssignments where EmployeeId in (" + ids + "))",
                "delete from tblStudentAssignments where EmployeeId in (" + ids + ")",
                "delete from tblFacultyAssignments where EmployeeId in (" + ids + ")",
                "update tblDepartments set HeadOfEmployee=null where HeadOfEmployee in (" + ids + ")",
                "delete from tblEmployees where EmployeeId in (" + ids + ")",
                "delete from tblSeatingPlanSets where BranchId=" + b,
                "delete from tblExamRegistrations where BranchId=" + b,
                "delete from tblExamSchedule where SerialNo in (select SerialNo from tblExamScheduleDetails where SubjectId in (select SubjectId from tblSubjects where BranchId=" + b + "))",
                "delete from tblFacultyAnalysis where SemesterId in (select SemesterId from tblSemesters where CourseId=" + c + ")",
                "delete from tblExternalMaxMarks where CourseId=" + c })
                TestDb.Exec(sql);
            // Each registered marks table is dropped together with the table whose name has
            // "Marks" replaced by "Credits"; a name such as X_Marks drops X_Marks and X_Credits.
            foreach (DataRow r in TestDb.Table("select TableName from tblMarksTables where CourseId=@p0", c).Rows)
                TestDb.Exec("drop table if exists " + r[0] + ", " + r[0].ToString().Replace("Marks", "Credits"));
            // The registrations are removed only after the loop has used them to find the tables.
            TestDb.Exec("delete from tblMarksTables where CourseId=@p0", c);
            Cls.Dispose();
        }
    }
}
