/*
 * Builds a complete class in the database for tests and removes it again. The constructor takes a
 * static lock, then makes a course, a branch, three students with roll numbers, two employees,
 * three subjects, faculty assignments and lab batches. It reads each generated id back by a name
 * made unique with Tag. Ids and names stay in public fields for tests to use. Dispose drops the
 * class's derived tables, then deletes rows child-first, ignoring SQL errors statement by
 * statement.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NsCAPDAL;

namespace CAP.Tests
{
    /// <summary>A class of three students (a course, its branch, the first semester, section 1; two lab batches), two faculty,
    /// two theory subjects and a lab (taught by Faculty1, Faculty2, Faculty1), with unique names; removed at the end.</summary>
    public class TaughtClass : IDisposable
    {
        /// <summary>
        /// A random six-digit value added to every name made here, so parallel fixtures don't
        /// collide and Dispose can find the employees by it.
        /// </summary>
        public readonly string Tag = TestDb.Suffix();
        public int CourseId, BranchId, SemesterId, Faculty1, Faculty2, Maths, Physics, Lab;
        public readonly int[] StudentIds = new int[3];
        public readonly string[] RollNos = new string[3];
        public string MathsShort, PhysicsShort;

        /// <summary>
        /// Static, so Make runs for only one instance at a time across the whole test process.
        /// </summary>
        static readonly object Making = new object();

        public TaughtClass()
        {
            lock (Making) Make();
        }

        void Make()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            // course ids are taken lowest-free: another part's tests may take the same one at the same time
            for (int i = 0; i < 5 && dal.InsertCourses("P3C" + Tag) != ""; i++) System.Threading.Thread.Sleep(200);
            // The loop above inserts the course up to five times, 200 ms apart, until
            // InsertCourses returns an empty string; the id is then read back by name, and is 0 if
            // no attempt succeeded.
            CourseId = TestDb.Int("SELECT CourseId FROM tblCourses WHERE CourseName = @p0", "P3C" + Tag);
            Check(dal.InsertUpdateBranch(0, "P3 Branch " + Tag, "P3B", CourseId, 0));
            BranchId = TestDb.Int("SELECT BranchId FROM tblBranches WHERE CourseId = @p0", CourseId);
            // The semester is not inserted here; this lookup relies on it existing once the course
            // has been made.
            SemesterId = TestDb.Int("SELECT SemesterId FROM tblSemesters WHERE CourseId = @p0 AND SemesterNo = 1", CourseId);
            for (int i = 0; i < 3; i++)
            {
                // Example: Tag 123456 gives roll numbers P312345601, P312345602 and P312345603.
                RollNos[i] = "P3" + Tag + "0" + (i + 1);
                TestDb.Exec("INSERT INTO tblStudents (FullName, StudentName, CourseId, BranchId, SemesterId, SectionId) VALUES (@p0, @p0, @p1, @p2, @p3, 1)",
                    "P3 Student " + RollNos[i], CourseId, BranchId, SemesterId);
                // MAX picks the newest row with that name, in case an earlier row carries the same
                // name.
                StudentIds[i] = TestDb.Int("SELECT MAX(StudentId) FROM tblStudents WHERE FullName = @p0", "P3 Student " + RollNos[i]);
                TestDb.Exec("INSERT INTO tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, CId) VALUES (@p0, @p1, @p2, @p3, @p4, 1, @p5)",
                    StudentIds[i], RollNos[i], "P3 Student " + RollNos[i], BranchId, SemesterId, CourseId);
            }
            Faculty1 = Employee("P3 Faculty One " + Tag);
            Faculty2 = Employee("P3 Faculty Two " + Tag);
            MathsShort = "MA" + Tag; PhysicsShort = "PH" + Tag;
            Maths = Subject("P3M" + Tag, "Maths " + Tag, 'T', MathsShort, 0);
            Physics = Subject("P3P" + Tag, "Physics " + Tag, 'T', PhysicsShort, 0);
            Lab = Subject("P3L" + Tag, "Lab " + Tag, 'L', "LB" + Tag, 1);
            // The subject and faculty lists are built in the same order, pairing Maths with
            // Faculty1, Physics with Faculty2 and Lab with Faculty1.
            Check(dal.InsertFacultyAssigning(BranchId, SemesterId, Maths + "," + Physics + "," + Lab, Faculty1 + "," + Faculty2 + "," + Faculty1, 1, "", ""));
            Check(dal.InsertUpdateLabBatches(0, CourseId, BranchId, SemesterId, 2, 1));
        }

        /// <summary>
        /// Inserts a subject through the DAL and returns its id, looked up by the code, which Tag
        /// makes unique; type is 'T' for theory subjects and 'L' with labId 1 for the lab.
        /// </summary>
        int Subject(string code, string name, char type, string shortForm, int labId)
        {
            Check(new CAPAdminDAL().InsertUpdateSubject(0, code, CourseId, BranchId, SemesterId, name, type, 3, 4, shortForm, 5, labId, "R1", 0,
                30, 12, 30, 12, 70, 28, 100, 40, 1));
            return TestDb.Int("SELECT SubjectId FROM tblSubjects WHERE SubjectCode = @p0", code);
        }

        /// <summary>
        /// DAL calls report success as an empty string; any other text becomes an exception that
        /// aborts construction.
        /// </summary>
        static void Check(string error) { if (error != "") throw new InvalidOperationException(error); }

        /// <summary>A working employee of the seed's department; returns his id.</summary>
        public static int Employee(string name, char type = 'T')
        {
            // The department comes from the row with code ADMIN; without one nothing is inserted,
            // MAX yields DBNull and Convert.ToInt32 throws.
            TestDb.Exec("INSERT INTO tblEmployees (EmployeeCode, EmployeeName, EmployeeType, DepartmentId) SELECT @p0, @p1, @p2, DepartmentId FROM tblDepartments WHERE DepartmentCode = 'ADMIN'",
                "P3" + TestDb.Suffix(), name, type.ToString());
            return Convert.ToInt32(TestDb.Scalar("SELECT MAX(EmployeeId) FROM tblEmployees WHERE EmployeeName = @p0", name));
        }

        /// <summary>The class's attendance table base name.</summary>
        public string AttendanceTable => TestDb.Scalar("SELECT TableName FROM tblClassTables WHERE BranchId = @p0 AND SemesterId = @p1 AND SectionId = 1", BranchId, SemesterId)?.ToString();

        public void Dispose()
        {
            try
            {
                // Each class table name is a base, and the suffixes give its derived tables. One
                // SqlException ends the remaining drops but not the deletes below.
                foreach (DataRow t in TestDb.Table("SELECT TableName FROM tblClassTables WHERE BranchId = @p0", BranchId).Rows)
                    foreach (string x in new[] { "_AttendancePeriods", "_Attendance", "_AttendanceHeld", "_AttendanceAttend", "_Marks", "_FinalMarks" })
                        TestDb.Exec("DROP TABLE IF EXISTS " + t[0] + x);
            }
            catch (SqlException) { }
            // Subquery text for the deletes of rows that reference the branch's subjects, which
            // must run before tblSubjects is cleared.
            string subjects = "(SELECT SubjectId FROM tblSubjects WHERE BranchId = " + BranchId + ")";
            foreach (string sql in new[] {
                "DELETE FROM tblLabsHeld WHERE SubjectId IN " + subjects, "DELETE FROM tblElectiveHeld WHERE SubjectId IN " + subjects,
                "DELETE FROM tblExtraClassWork WHERE SubjectId IN " + subjects, "DELETE FROM tblUnitsCovered WHERE SubjectId IN " + subjects,
                "DELETE FROM tblFacultyAdjustments WHERE BranchId = @p0", "DELETE FROM tblTimeTable WHERE BranchId = @p0", "DELETE FROM tblPeriods WHERE BranchId = @p0",
                "DELETE FROM tblFacultyAssignments WHERE BranchId = @p0", "DELETE FROM tblLabBatches WHERE BranchId = @p0",
                "DELETE FROM tblAttendanceFineReceipts WHERE StudentId IN (SELECT StudentId FROM tblStudents WHERE BranchId = @p0)",
                "DELETE FROM tblStudents WHERE BranchId = @p0", "DELETE FROM tblSubjects WHERE BranchId = @p0", "DELETE FROM tblClassTables WHERE BranchId = @p0",
                "DELETE FROM tblBranches WHERE BranchId = @p0", "DELETE FROM tblCourses WHERE CourseId = @p1",
                "DELETE FROM tblEmployees WHERE EmployeeName LIKE CONCAT('P3 %', @p2, '%')" })
            {
                // Every statement gets the same three arguments and ignores those it doesn't name.
                // Swallowing errors per statement keeps one failed delete from stopping the rest.
                // Example: Tag 123456 gives the pattern 'P3 %123456%', matching both faculty
                // names.
                try { TestDb.Exec(sql, BranchId, CourseId, Tag); } catch (SqlException) { }
            }
        }
    }
}
