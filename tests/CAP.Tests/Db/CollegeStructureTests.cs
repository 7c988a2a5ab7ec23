/*
 * Tests courses, departments, branches, seats, designations, drop-down lists and per-class tables
 * through CAPAdminDAL and General. Most tests reuse the shared CourseBranch and its suffix for
 * names that must clash or be unique. The first test instead makes two new courses with a fresh
 * suffix, a department and a branch, then removes them in order and drops what is left in finally.
 * Each test calls WebRequest.Begin before any DAL call.
 */
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    [Collection("SharedCourse")]
    public class CollegeStructureTests
    {
        readonly CourseBranch c;
        public CollegeStructureTests(CourseBranch c) { this.c = c; }

        [Fact]
        public void CourseDepartmentAndBranchArePutInListedChangedAndRemoved()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string sfx = Suffix();
            // Courses go in as one comma-separated list; "T"+sfx is later found without the space
            // that follows the comma.
            Assert.Equal("", dal.InsertCourses("S" + sfx + ", T" + sfx));
            int course = Int("select CourseId from tblCourses where CourseName=@p0", "S" + sfx);
            int course2 = Int("select CourseId from tblCourses where CourseName=@p0", "T" + sfx);
            // Starts at 0 so the finally block can run even if the department was never made.
            int dept = 0;
            try
            {
                // A new course comes with four year rows.
                Assert.Equal(4, dal.GetYearDetails(course).Rows.Count);
                Assert.Equal("", dal.InsertUpdateDepartment('I', 0, "D" + sfx, "Dept " + sfx, 0, 0));
                dept = Int("select DepartmentId from tblDepartments where DepartmentCode=@p0", "D" + sfx);
                Assert.Equal("", dal.InsertUpdateDepartment('U', dept, "D" + sfx, "Department " + sfx, 0, 0));
                Assert.True(Has(dal.GetDepartments(0), "DepartmentName", "Department " + sfx));
                Assert.Equal("Department " + sfx, dal.GetDepartments(dept).Rows[0]["DepartmentName"]);

                Assert.Equal("", dal.InsertUpdateBranch(0, "Branch " + sfx, "BR" + sfx, course, dept));
                int branch = Int("select BranchId from tblBranches where BranchName=@p0", "Branch " + sfx);
                // Only the first character of the suffix is kept after "BR": suffix "123" gives
                // the code "BR1".
                Assert.Equal("BR" + sfx.Substring(0, 1), Scalar("select BranchCode from tblBranches where BranchId=@p0", branch));
                Assert.Equal("", dal.UpdateBranch(branch, dept, 3));
                Assert.Equal("", dal.InsertUpdateBranch(branch, "Branch " + sfx + "X", "BR" + sfx, course, dept));
                DataSet ds = dal.GetBranches(course);
                DataRow b = ds.Tables[0].All().Single();
                Assert.Equal("Branch " + sfx + "X", b["BranchName"]);
                Assert.Equal(3, I(b["Sections"]));
                // The course has eight semesters, four years of two each, running from "I-I Sem"
                // to the "IV-II Sem" seen below.
                Assert.Equal(8, ds.Tables[1].Rows.Count);
                Assert.Equal("I-I Sem", ds.Tables[1].Rows[0]["SemesterName"]);

                var gen = new General();
                string html = gen.ShowBranchAndYear(course).ToString();
                Assert.Contains("Branch " + sfx + "X", html);
                Assert.Contains("IV-II Sem", html);
                Assert.Contains("Department " + sfx, gen.ShowDepartmentsByCourse(course).ToString());
                Assert.Contains("Department " + sfx, gen.FillDepartmentsCheckBoxList());
                Assert.Contains("Department " + sfx, gen.FillUserDepartments(true));
                // The first library budget area is expected to be "Main Library".
                Assert.Equal("Main Library", gen.GetLibBudgetArea().Rows[0]["DepartmentName"]);
                var ddl = new System.Web.UI.WebControls.DropDownList();
                gen.FillDepartmentDropDown(ddl, "-Select-", "");
                // The drop-down shows department names as text and department ids as values.
                Assert.Equal(dept.ToString(), ddl.Items.FindByText("Department " + sfx).Value);
                ddl = new System.Web.UI.WebControls.DropDownList();
                Assert.Equal("", dal.FillDepartments(ddl));
                Assert.Equal(dept.ToString(), ddl.Items.FindByText("Department " + sfx).Value);
                Assert.Equal(dept, I(dal.GetDepartmentsByCourse(course).Rows[0]["DepartmentId"]));

                // The branch still refers to the department and the course, so both deletes answer
                // InUse until the branch is gone.
                Assert.Equal(InUse, dal.DeleteDepartment(dept));
                Assert.Equal(InUse, dal.DeleteCourses(course.ToString()));
                Assert.Equal("", dal.DeleteBranch(branch));
                Assert.Equal(0, dal.GetBranches(course).Tables[0].Rows.Count);
                Assert.Equal("", dal.DeleteDepartment(dept));
                Assert.Equal("", dal.DeleteCourses(course + "," + course2));
                Assert.Equal(0, Int("select count(*) from tblCourses where CourseId in (@p0,@p1)", course, course2));
                // Deleting the courses also removes their semester rows.
                Assert.Equal(0, Int("select count(*) from tblSemesters where CourseId=@p0", course));
            }
            finally
            {
                // Drops whatever the asserts left behind if the test stopped early.
                DropCourse(course);
                DropCourse(course2);
                Exec("delete from tblDepartments where DepartmentId=@p0", dept);
            }
        }

        [Fact]
        public void DuplicatesAreRefused()
        {
            WebRequest.Begin();
            {
                var dal = new CAPAdminDAL();
                // Each call reuses a name or code that the shared fixture already holds.
                Assert.Equal(Dup, dal.InsertCourses("C" + c.Sfx));
                Assert.Equal(Dup, dal.InsertUpdateDepartment('I', 0, "D" + c.Sfx, "Other " + c.Sfx, 0, 0));
                Assert.Equal(Dup, dal.InsertUpdateBranch(0, "Branch " + c.Sfx, "Z" + c.Sfx, c.CourseId, c.DepartmentId));
                // The test expects this code to clash even with a new name and no department.
                Assert.Equal(Dup, dal.InsertUpdateBranch(0, "Other " + c.Sfx, c.BranchCode + c.Sfx.Substring(2), c.CourseId, 0));
            }
        }

        [Fact]
        public void SeatsOfABranchAreKept()
        {
            WebRequest.Begin();
            {
                var dal = new CAPAdminDAL();
                // 60 and 30 add up to the 90 TotalSeats read below; a second 'I' row for the same
                // course and branch is refused.
                Assert.Equal("", dal.InsertUpdateSeatDetails('I', 0, c.CourseId, c.BranchId, 60, 30, 'R'));
                Assert.Equal(Dup, dal.InsertUpdateSeatDetails('I', 0, c.CourseId, c.BranchId, 10, 10, 'R'));
                DataRow seat = dal.GetSeatDetails(c.CourseId, c.BranchId).All().Single();
                Assert.Equal(90, I(seat["TotalSeats"]));
                int sno = I(seat["SNo"]);
                // An update by SNo with 66 and 0 leaves 66 seats; branch 0 in the next call still
                // finds the row.
                Assert.Equal("", dal.InsertUpdateSeatDetails('U', sno, c.CourseId, c.BranchId, 66, 0, 'R'));
                Assert.Equal(66, I(dal.GetSeatDetails(c.CourseId, 0).Rows[0]["TotalSeats"]));
                Assert.Equal("", dal.DeleteSeatDetails(sno));
                Assert.Equal(0, dal.GetSeatDetails(c.CourseId, c.BranchId).Rows.Count);
            }
        }

        [Fact]
        public void DesignationsAreKept()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string name = "Desig " + Suffix();
            Assert.Equal("", dal.InsertUpdateDesignation('I', 0, name, 'N', 5, 'Y'));
            int id = Int("select DesignationId from tblDesignations where Designation=@p0", name);
            try
            {
                // A second insert of the same name is refused, whatever the other values.
                Assert.Equal(Dup, dal.InsertUpdateDesignation('I', 0, name, 'N', 0, '0'));
                Assert.Equal("", dal.InsertUpdateDesignation('U', id, name + "X", 'N', 4, 'N'));
                Assert.Equal(name + "X", dal.GetDesignations(id).Rows[0]["Designation"]);
                // The char overload lists designations by type, with the id in a DesigId column.
                Assert.True(Has(dal.GetDesignations('N'), "DesigId", id));
                Assert.Equal("", dal.DeleteDesignation(id));
                Assert.Equal(0, dal.GetDesignations(id).Rows.Count);
            }
            finally { Exec("delete from tblDesignations where DesignationId=@p0", id); }
        }

        [Fact]
        public void ListsOfNationalitiesAndSeatTypesAreShown()
        {
            WebRequest.Begin();
            string seat = "Seat" + Suffix();
            Exec("insert into tblSeatTypes (SeatType) values (@p0)", seat);
            try
            {
                Assert.Contains("<option value='Indian'>Indian</option>", new General().ShowNationality());
                // The seat type added above is expected to appear as an option.
                Assert.Contains(">" + seat + "</option>", General.FillSeatTypesDropDown(""));
            }
            finally { Exec("delete from tblSeatTypes where SeatType=@p0", seat); }
        }

        [Fact]
        public void ClassTablesAreMadeOnceForAClassAndGoWithTheBranch()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            Assert.Equal("", dal.InsertUpdateBranch(0, "Classes " + c.Sfx, "K" + c.Sfx, c.CourseId, 0));
            int branch = Int("select BranchId from tblBranches where BranchName=@p0", "Classes " + c.Sfx);
            Assert.Equal("", dal.CreateAttendanceTables(c.CourseId, branch, c.Sem1, 1));
            // A second call for the same class also succeeds.
            Assert.Equal("", dal.CreateAttendanceTables(c.CourseId, branch, c.Sem1, 1));
            Assert.Equal("", dal.CreateMarksTables(c.CourseId, branch, c.Sem1, 1));
            string name = Scalar("select TableName from tblClassTables where BranchId=@p0 and SemesterId=@p1", branch, c.Sem1).ToString();
            string count = "select count(*) from information_schema.tables where table_schema=database() and table_name like concat(@p0, '%')";
            // The class's table name is a prefix; after the attendance and marks calls, six tables
            // start with it and "_".
            Assert.Equal(6, Int(count, name + "_"));
            // Branch id 250 is expected to give an error.
            Assert.NotEqual("", dal.CreateAttendanceTables(c.CourseId, 250, c.Sem1, 1));
            Assert.Equal("", dal.DeleteBranch(branch));
            // Deleting the branch also drops its class tables.
            Assert.Equal(0, Int(count, name + "_"));
        }
    }
}
