using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Academic projects and reviews, achievements and presentations, staff shifts, SMS groups, circulars, letters to parents.</summary>
    public class Part06ProjectTests : IClassFixture<Part06Fixture>
    {
        readonly Part06Fixture f;
        public Part06ProjectTests(Part06Fixture f) { this.f = f; Part06Web.Begin(); }

        static bool Has(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Any(r => r[col].ToString() == val.ToString());

        static DataRow Row(DataTable t, string col, object val, string what)
        {
            DataRow[] rows = t.Rows.Cast<DataRow>().Where(r => r[col].ToString() == val.ToString()).ToArray();
            Assert.True(rows.Length == 1, what + ": " + rows.Length + " rows with " + col + "=" + val);
            return rows[0];
        }

        [Fact]
        public void ProjectsAreKeptWithTheirStudentsReviewedAndFound()
        {
            var dal = new CAPAdminDAL();
            string r1, r2;
            int s1 = f.Student("P1", out r1), s2 = f.Student("P2", out r2), guide = f.Employee("Guide");
            f.Cleanup.Insert(0, "delete from tblProjects where BranchId=" + f.Cls.BranchId);
            f.Cleanup.Insert(0, "delete from tblProjectReviews where ProjectId in (select ProjectId from tblProjects where BranchId=" + f.Cls.BranchId + ")");
            var det = new DataTable();
            det.Columns.Add("ProjectId", typeof(int)); det.Columns.Add("StudentId", typeof(int));
            det.Rows.Add(0, s1); det.Rows.Add(0, s2);
            string title = "Solar dryer " + f.Sfx;
            int id;
            Assert.Equal("", dal.InsertUpdateAcademicProject(0, title, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1, guide, det, 2023, "pdf", out id, 'I', ""));
            Assert.True(id > 0);
            string err;
            DataTable list = dal.GetProjects(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 0, out err);
            Assert.Equal("", err);
            DataRow p = Row(list, "ProjectId", id, "GetProjects");
            Assert.Equal(2L, Convert.ToInt64(p["NoOfStudents"]));
            Assert.Equal(1, Convert.ToInt32(p["SubmitInLibrary"]));
            // the same title again in the class is refused; a change keeps only the students now given
            Assert.Contains("Duplicate", dal.InsertUpdateAcademicProject(0, title, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1, guide, det, 2023, "", out _, 'I', ""));
            var det2 = det.Clone(); det2.Rows.Add(0, s1);
            Assert.Equal("", dal.InsertUpdateAcademicProject(id, title + " v2", f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1, guide, det2, "", 'O', "AC" + f.Sfx));
            DataTable d = dal.GetProjectDetails(id, out err);
            Assert.Single(d.Rows);
            Assert.Equal(r1, d.Rows[0]["RollNo"]);
            Assert.Equal("O", d.Rows[0]["ProjectType"].ToString());
            Assert.Equal("", dal.UpdateProjectFileExtension(id, "docx", 'A'));
            Assert.Equal("", dal.UpdateProjectsStatus(id + ",x"));
            DataTable found = dal.ProjectSearch("dryer " + f.Sfx, r2);
            Assert.Equal("docx", Row(found, "ProjectId", id, "ProjectSearch")["AbstractFileExtension"]);
            Assert.Empty(dal.ProjectSearch("no such project " + f.Sfx, "").Rows);
            Assert.True(Has(dal.GetProjectsByGuideId(guide, out err), "ProjectId", id));

            // the guide's reviews: put in, listed, changed, removed; a second review the same day is refused
            Assert.Equal("", dal.InsertUpdateDeleteProjectReview(0, id, guide, "10-Jan-2024", 30, "design done", 'I'));
            Assert.Contains("Duplicate", dal.InsertUpdateDeleteProjectReview(0, id, guide, "10-Jan-2024", 35, "again", 'I'));
            Assert.Equal("", dal.InsertUpdateDeleteProjectReview(0, id, guide, "10-Feb-2024", 60, "half way", 'I'));
            DataTable reviews = dal.GetProjectReviews(guide, id, out err);
            Assert.Equal(new[] { "10-Jan-2024", "10-Feb-2024" }, reviews.Rows.Cast<DataRow>().Select(r => r["DOR"].ToString()).ToArray());
            int rev = (int)reviews.Rows[1]["ReviewId"];
            Assert.Equal("", dal.InsertUpdateDeleteProjectReview(rev, id, guide, "12-Feb-2024", 65, "more", 'U'));
            DataRow recent = Row(dal.GetRecentProjectByDeptId(f.Cls.DepartmentId, out err), "ProjectId", id, "Recent");
            Assert.Equal("12-Feb-2024", recent["DOR"]);
            Assert.Equal(2, dal.GetProjectReviews(guide, out err).Rows.Count);
            Assert.Equal("", dal.InsertUpdateDeleteProjectReview(rev, 0, 0, "", 0, "", 'D'));
            Assert.Single(dal.GetProjectReviews(guide, id, out err).Rows);
        }

        [Fact]
        public void AchievementsAndPresentationsAreKeptAndReported()
        {
            var dal = new CAPAdminDAL();
            string roll;
            f.Student("A1", out roll);
            Assert.Equal("", dal.InsertUpdateStudentAchievement(0, roll, "05-Mar-2024", "Won the state chess title"));
            Assert.Equal("", dal.InsertUpdateStudentPresentation(0, roll, "06-Mar-2024", "Paper on drones"));
            Assert.StartsWith("Invalid Roll No", dal.InsertUpdateStudentAchievement(0, "NO" + f.Sfx, "05-Mar-2024", "x"));
            string err;
            DataTable a = dal.getStudentAchievements(roll, out err);
            Assert.Equal("Won the state chess title", a.Rows[0]["Remarks"]);
            Assert.Single(dal.getStudentAchievements(roll).Rows);
            DataTable p = dal.getStudentPresentations(roll, out err);
            Assert.Equal("06-Mar-2024", p.Rows[0]["PresentationDate"]);
            int serial = (int)a.Rows[0]["SerialNo"], pp = (int)p.Rows[0]["PPId"];
            Assert.Equal("", dal.InsertUpdateStudentAchievement(serial, roll, "07-Mar-2024", "Won the national chess title"));
            DataTable rep = dal.GetStudentsAchievementsOrPresentation(f.Cls.CourseId, f.Cls.BranchId, -1, 0, 0, "01-Mar-2024", "31-Mar-2024", 'A');
            Assert.Equal("Won the national chess title", rep.Rows.Cast<DataRow>().Single(r => r["RollNo"].ToString() == roll)["Remarks"]);
            Assert.Single(dal.GetStudentsAchievementsOrPresentation(f.Cls.CourseId, 0, f.Cls.Sem1, 1, 0, "", "", 'P').Rows.Cast<DataRow>().Where(r => r["RollNo"].ToString() == roll));
            Assert.Empty(dal.GetStudentsAchievementsOrPresentation(f.Cls.CourseId, f.Cls.BranchId, -1, 0, 0, "01-Apr-2024", "", 'A').Rows);
            Assert.Equal("", dal.deleteStudentAchievement(serial));
            Assert.Equal("", dal.deleteStudentPresentation(pp));
            Assert.Empty(dal.getStudentAchievements(roll).Rows);
            Assert.Empty(dal.getStudentPresentations(roll).Rows);
        }

        [Fact]
        public void StaffShiftsAreReplacedListedAndADayRemoved()
        {
            var dal = new CAPAdminDAL();
            int shift = 200 + new Random().Next(50);
            f.Cleanup.Add("delete from tblStaffWorkingHours where ShiftId=" + shift);
            var hours = new DataTable();
            foreach (string c in new[] { "ShiftId", "DayId", "OnDutyTime", "OffDutyTime", "LateInAllowance", "Duration" }) hours.Columns.Add(c);
            for (int day = 1; day <= 6; day++) hours.Rows.Add(shift, day, "09:00 AM", "04:00 PM", 10, 7);
            Assert.Equal("", dal.SaveStaffWorkingHours("delete from tblStaffWorkingHours where ShiftId=" + shift, hours));
            Assert.Equal("", dal.SaveStaffWorkingHours("delete from tblStaffWorkingHours where ShiftId=" + shift, hours));
            DataRow[] rows = dal.GetStaffWorkingHours().Select("ShiftId=" + shift);
            Assert.Equal(6, rows.Length);
            Assert.Equal("Monday", rows[0]["DayName"]);
            Assert.Equal(7, Convert.ToInt32(rows[0]["Duration"]));
            Assert.Equal("", dal.DeleteShiftTime(shift, 6));
            Assert.Equal(5, dal.GetStaffWorkingHours().Select("ShiftId=" + shift).Length);
        }

        [Fact]
        public void GroupsAndTheirMembersAreKept()
        {
            var dal = new CAPAdminDAL();
            string g = "Parents " + f.Sfx;
            f.Cleanup.Insert(0, "delete from tblGroupMembers where GroupName like '%" + f.Sfx + "'");
            f.Cleanup.Insert(0, "delete from tblGroupMembers where ParentId in (select GroupId from (select GroupId from tblGroupMembers where GroupName like '%" + f.Sfx + "') x)");
            Assert.Equal("", dal.InsertUpdateGroup(0, g));
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateGroup(0, g));
            int gid = (int)dal.GetGroups().Rows.Cast<DataRow>().Single(r => r["GroupName"].ToString() == g)["GroupId"];
            Assert.Equal("", dal.InsertUpdateMember(0, "Ravi " + f.Sfx, gid, "9000011111"));
            Assert.Equal("", dal.InsertUpdateMember(0, "Sita " + f.Sfx, gid, "9000022222"));
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateMember(0, "Sita " + f.Sfx, gid, "9000033333"));
            DataTable m = dal.GetMembers(gid);
            Assert.Equal(2, m.Rows.Count);
            int ravi = (int)m.Rows[0]["MemberId"];
            Assert.Equal("", dal.InsertUpdateMember(ravi, "Ravi Kumar " + f.Sfx, gid, "9000044444"));
            Assert.Equal("9000044444", dal.GetMembers(gid).Rows[0]["MobileNo"]);
            Assert.Equal("", dal.InsertUpdateGroup(gid, "Guardians " + f.Sfx));
            Assert.Equal(2L, Convert.ToInt64(dal.GetGroups().Rows.Cast<DataRow>().Single(r => (int)r["GroupId"] == gid)["NoOfMembers"]));
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteGroupMember(gid));
            Assert.Equal("", dal.DeleteGroupMember(ravi));
            Assert.Single(dal.GetMembers(gid).Rows);
        }

        [Fact]
        public void CircularsReachTheirStaffAndStudents()
        {
            var dal = new CAPAdminDAL();
            int t1 = f.Employee("Teacher"), n1 = f.Employee("Clerk", 'N');
            string roll;
            f.Student("C1", out roll);
            int sl, sl2;
            Assert.Equal("", dal.InsertUpdateCircular(0, "Staff meeting " + f.Sfx, "At 3 PM in the hall", "12-Mar-2024", 'P', f.Cls.DepartmentId.ToString(), 'E',
                f.Cls.DepartmentId, out sl, "", 'T'));
            f.Cleanup.Insert(0, "delete from tblCirculars where Subject like '%" + f.Sfx + "'");
            Assert.True(sl > 0);
            Assert.True(Has(dal.GetEmployeeCirculars(t1), "SerialNo", sl));
            Assert.False(Has(dal.GetEmployeeCirculars(n1), "SerialNo", sl));
            Assert.Equal(0, Convert.ToInt32(dal.GetEmployeeCirculars(t1).Select("SerialNo=" + sl)[0]["ReadStatus"]));
            Assert.Equal("", dal.UpdateCircularReadStatus(sl, t1));
            Assert.Equal(1, Convert.ToInt32(dal.GetEmployeeCirculars(t1).Select("SerialNo=" + sl)[0]["ReadStatus"]));
            // for all staff of the department now: the clerk gets it too
            Assert.Equal("", dal.InsertUpdateCircular(sl, "Staff meeting " + f.Sfx, "At 4 PM", "12-Mar-2024", 'P', f.Cls.DepartmentId.ToString(), 'E',
                f.Cls.DepartmentId, out sl2, "pdf", 'A'));
            Assert.True(Has(dal.GetEmployeeCirculars(n1), "SerialNo", sl));
            Assert.True(Has(dal.GetCirculars("", f.Cls.DepartmentId), "SerialNo", sl));
            Assert.Equal("pdf", dal.GetCirculars(sl).Rows[0]["FileExtension"]);
            Assert.Equal("", dal.UpdateCircularFileExtension(sl));
            Assert.Equal("", dal.GetCirculars(sl).Rows[0]["FileExtension"]);

            int st;
            Assert.Equal("", dal.InsertUpdateCircular(0, "Sports day " + f.Sfx, "On Friday", "13-Mar-2024", 'P', f.Cls.BranchId.ToString(), 'S', 0, out st, "", 'A'));
            Assert.True(Has(dal.GetCirculars(roll, 0), "SerialNo", st));
            Assert.False(Has(dal.GetCirculars(roll, 0), "SerialNo", sl));
            Part06Web.Begin(5, 2, f.Cls.DepartmentId);
            Assert.True(Has(dal.GetCirculars(), "SerialNo", sl));
            Assert.True(Has(dal.GetCirculars("13/03/2024"), "SerialNo", sl) == false);
            Part06Web.Begin(1, 1, 1);
            Assert.True(Has(dal.GetCirculars("12/03/2024"), "SerialNo", st));
            Assert.StartsWith("Invalid circular date", dal.InsertUpdateCircular(0, "Bad " + f.Sfx, "", "", 'P', "", 'S', 0, out _, "", 'A'));
            Assert.Equal("", dal.DeleteCircular(sl));
            Assert.Empty(dal.GetCirculars(sl).Rows);
            Assert.False(Has(dal.GetEmployeeCirculars(t1), "SerialNo", sl));
        }

        [Fact]
        public void LettersToParentsAreSentAndAnswered()
        {
            var dal = new CAPAdminDAL();
            string r1, r2;
            int s1 = f.Student("L1", out r1), s2 = f.Student("L2", out r2);
            var students = new DataTable();
            students.Columns.Add("SerialNo", typeof(int)); students.Columns.Add("StudentId", typeof(int));
            students.Rows.Add(0, s1); students.Rows.Add(0, s2);
            Assert.Equal("", dal.SaveParentCorrespondence(0, 'P', "Attendance shortage " + f.Sfx, "Your ward is short of attendance", "14-Mar-2024", students, "RF" + f.Sfx.Substring(0, 4)));
            f.Cleanup.Insert(0, "delete from tblParentsLetters where Subject like '%" + f.Sfx + "'");
            string err;
            DataTable t = dal.GetParentsCorrespondenceDetails(r1, out err).Tables[0];
            Assert.Equal("", err);
            Assert.Equal("14-Mar-2024", t.Rows[0]["SendDate"]);
            int letter = (int)t.Rows[0]["SerialNo"];
            Assert.Equal("", dal.UpdateParentResponse(letter, s1, "Will ensure he attends", "phoned back"));
            Assert.Equal("Will ensure he attends", dal.GetParentsCorrespondenceDetails(r1, out err).Tables[0].Rows[0]["ParentResponse"]);
            Assert.Equal(DBNull.Value, dal.GetParentsCorrespondenceDetails(r2, out err).Tables[0].Rows[0]["ParentResponse"]);
            Assert.StartsWith("The letter was not sent to this student", dal.UpdateParentResponse(letter, s1 + 100000, "x", ""));
        }
    }
}
