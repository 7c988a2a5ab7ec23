/*
 * Drives the counselling part of the admin data layer against a live test database. It assigns
 * students to counsellors, lists who is and is not assigned, records a counselling note and the
 * student's reply, and reads them back through the HTML report and the two report data sets. The
 * second test shows that a student keeps the first counsellor, and that saving an empty assignment
 * table clears the class. Each test runs its calls in sequence and relies on rows written by
 * earlier steps.
 */
using System.Linq;
using System.Data;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Counsellors of students, their notes and the student's counselling report.</summary>
    [Collection("FacultyWork")]
    public class CounsellingTests
    {
        /// <summary>
        /// Shared fixture from the "FacultyWork" collection; it creates the employees and students
        /// and supplies the class ids used by every call.
        /// </summary>
        readonly FacultyWorkEnv f;
        public CounsellingTests(FacultyWorkEnv f) { this.f = f; WebRequest.Begin(); }

        /// <summary>
        /// Builds the assignment table that SaveCounsAssignedStudents takes, with one row per
        /// student and StaffId set to 0 for the caller to fill in; with no arguments it has no
        /// rows.
        /// </summary>
        static DataTable Assigned(params int[] students)
        {
            var dt = new DataTable();
            dt.Columns.Add("StudentId", typeof(int)); dt.Columns.Add("StaffId", typeof(int));
            foreach (int s in students) dt.Rows.Add(s, 0);
            return dt;
        }

        [Fact]
        public void CounsellorsAreGivenStudentsAndTheirNotesReachTheStudentsReport()
        {
            var dal = new CAPAdminDAL();
            int staff = f.Employee("Counsellor"), s1 = f.Student("CN1"), s2 = f.Student("CN2");
            DataTable dt = Assigned(s1);
            dt.Rows[0]["StaffId"] = staff;
            string err;
            // Before anything is saved, the second student appears in the unassigned list for
            // section 1.
            Assert.Contains(s2, TestDb.Rows(dal.getStudentsWithNoCounsStaffAssigned(f.Cls.CourseId, f.Cls.BranchId, 1, out err, f.Cls.Sem1), "StudentId", s2).Select(r => (int)r["StudentId"]));
            Assert.Equal("", dal.SaveCounsAssignedStudents(dt, staff, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1));
            // Section 0 is passed here and the student is listed; section 1 is used below.
            Assert.Single(TestDb.Rows(dal.getStudentsWithCounsStaffAssigned(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 0, staff), "StudentId", s1));
            // section 1 asked for: a student moved to section 2 is not listed
            TestDb.Exec("update tblRollNumbers set SectionId=2 where StudentId=@p0", s1);
            Assert.Empty(TestDb.Rows(dal.getStudentsWithCounsStaffAssigned(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1, staff), "StudentId", s1));
            // Moves the student back to section 1 so that the later section-1 queries see it
            // again.
            TestDb.Exec("update tblRollNumbers set SectionId=1 where StudentId=@p0", s1);
            Assert.Single(TestDb.Rows(dal.getCounsellingStudentsByEmployee(staff, out err), "StudentId", s1));
            Assert.Empty(TestDb.Rows(dal.getStudentsWithNoCounsStaffAssigned(f.Cls.CourseId, f.Cls.BranchId, 1, out err, f.Cls.Sem1), "StudentId", s1));

            // A comment id of 0 inserts a new note; the markup in the text is used later to check
            // that the report encodes it.
            Assert.Equal("", dal.InsertUpdateComments(0, s1, staff, "Attendance is low <b>", "", "05-Feb-2024"));
            int id = TestDb.Int("select CommentId from tblCounsellingComments where StudentId=@p0", s1);
            // Passing the id found above updates the same note with the student's reply instead of
            // adding a second one.
            Assert.Equal("", dal.InsertUpdateComments(id, s1, staff, "Attendance is low <b>", "Will attend", "05-Feb-2024"));
            DataRow c = TestDb.Rows(dal.getCounsellingComments(staff, 0, out err), "CommentId", id)[0];
            Assert.Equal("05-Feb-2024", c["CouDate"]);
            Assert.Equal("Will attend", c["StdComments"]);

            WebRequest.Begin();
            string html = new General().ShowStudentCounselings(s1);
            Assert.Contains("Counsellor " + f.Sfx, html);
            Assert.Contains("05-Feb-2024", html);
            // The note's "<b>" comes out HTML-encoded in the report rather than as markup.
            Assert.Contains("Attendance is low &lt;b&gt;", html);
            Assert.Contains("Will attend", html);

            DataSet byClass = dal.getCounsellingReportByStudent(f.Cls.CourseId, f.Cls.BranchId, 1, out err, f.Cls.Sem1, s1);
            Assert.Equal(staff, (int)byClass.Tables[0].Rows[0]["EmployeeId"]);
            Assert.Single(byClass.Tables[1].Rows);
            DataSet byStaff = dal.getCounsellingReportByEmployee(staff, out err);
            // Read through Convert.ToInt64 so the count compares with 1L whatever integer type the
            // column has.
            Assert.Equal(1L, System.Convert.ToInt64(TestDb.Rows(byStaff.Tables[0], "StudentId", s1)[0]["Counsellings"]));

            Assert.Equal("", dal.DeleteComments(id));
            // With the only note deleted, the report falls back to its no-data text.
            Assert.Contains("No counseling data", new General().ShowStudentCounselings(s1));
        }

        [Fact]
        public void AStudentHasOneCounsellorAndAClassCanBeCleared()
        {
            var dal = new CAPAdminDAL();
            int a = f.Employee("CounA"), b = f.Employee("CounB"), s = f.Student("CN3");
            DataTable dt = Assigned(s);
            dt.Rows[0]["StaffId"] = a;
            Assert.Equal("", dal.SaveCounsAssignedStudents(dt, a, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1));
            dt.Rows[0]["StaffId"] = b;
            // A second counsellor cannot take an already assigned student: a non-empty message
            // comes back and the first assignment stays.
            Assert.NotEqual("", dal.SaveCounsAssignedStudents(dt, b, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1));
            Assert.Equal(a, TestDb.Int("select StaffId from tblStudentCounselling where StudentId=@p0", s));
            // An empty assignment table saved for counsellor a removes that counsellor's students
            // in the class.
            Assert.Equal("", dal.SaveCounsAssignedStudents(Assigned(), a, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1));
            Assert.Equal(0, TestDb.Int("select count(*) from tblStudentCounselling where StudentId=@p0", s));
        }
    }
}
