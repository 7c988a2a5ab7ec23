/*
 * Exercises projects, reviews, achievements, presentations, staff shifts, message groups,
 * circulars and letters to parents against a live database. Every test shares one StaffedClass
 * fixture, which hands out students and employees and collects cleanup statements in Cleanup. Rows
 * are named with the fixture's suffix, so the filters and cleanup deletes touch only this run's
 * data. Each test saves through CAPAdminDAL and then reads back through the matching query to
 * check the stored values.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TableHelpers;

namespace CAP.Tests
{
    /// <summary>Academic projects and reviews, achievements and presentations, staff shifts, SMS groups, circulars, letters to parents.</summary>
    public class ProjectsAndCircularsTests : IClassFixture<StaffedClass>
    {
        /// <summary>
        /// Shared by every test in the class. xUnit makes a new test instance per test but passes
        /// in the same fixture.
        /// </summary>
        readonly StaffedClass f;
        /// <summary>
        /// Runs before each test, since xUnit builds a new instance for every test.
        /// </summary>
        public ProjectsAndCircularsTests(StaffedClass f) { this.f = f; WebRequest.Begin(); }

        [Fact]
        public void ProjectsAreKeptWithTheirStudentsReviewedAndFound()
        {
            var dal = new CAPAdminDAL();
            string r1, r2, err;
            int s1 = f.Student("P1", out r1), s2 = f.Student("P2", out r2), guide = f.Employee("Guide"), id, b = f.B, sem = f.S;
            // Inserting at index 0 puts a statement ahead of those already in the list.
            f.Cleanup.Insert(0, "delete from tblProjects where BranchId=" + b);
            // Inserted after the projects delete, so it sits ahead of it in the list: reviews are
            // deleted before the projects they point to.
            f.Cleanup.Insert(0, "delete from tblProjectReviews where ProjectId in (select ProjectId from tblProjects where BranchId=" + b + ")");
            DataTable det = Tbl("ProjectId:int,StudentId:int", new object[] { 0, s1 }, new object[] { 0, s2 });
            string title = "Solar dryer " + f.Sfx;
            // Project id 0 inserts. The new id comes back through the out parameter and is used
            // for every later call.
            Ok(dal.InsertUpdateAcademicProject(0, title, f.C, b, sem, 2, guide, det, 2023, "pdf", out id, 'I', ""));
            DataRow p = TestDb.Row(dal.GetProjects(f.C, b, sem, 0, out err), "ProjectId", id);
            Assert.Equal(2, Int(p["NoOfStudents"]));
            Assert.Equal(2, Int(p["SectionId"]));   // saved in section 2 (B), as given
            // the same title again in the class is refused; a change keeps only the students now given
            Assert.Contains("Duplicate", dal.InsertUpdateAcademicProject(0, title, f.C, b, sem, 2, guide, det, 2023, "", out _, 'I', ""));
            // Updating with a one-student table leaves only that student on the project and moves
            // it to section 1.
            Ok(dal.InsertUpdateAcademicProject(id, title + " v2", f.C, b, sem, 1, guide, Tbl("ProjectId:int,StudentId:int", new object[] { 0, s1 }), "", 'O', "AC" + f.Sfx));
            DataTable d = dal.GetProjectDetails(id, out err);
            // After the update the details hold one row, the student that was kept.
            Assert.Equal(r1, d.Select().Single()["RollNo"]); Ok(dal.UpdateProjectFileExtension(id, "docx", 'A'));
            Ok(dal.UpdateProjectsStatus(id + ",x"));
            // The search is run with words from the title and returns the extension that was just
            // changed to docx.
            Assert.Equal("docx", TestDb.Row(dal.ProjectSearch("dryer " + f.Sfx, r2), "ProjectId", id)["AbstractFileExtension"]);

            // the guide's reviews: put in, listed, changed, removed; a second review the same day is refused
            Ok(dal.InsertUpdateDeleteProjectReview(0, id, guide, "10-Jan-2024", 30, "design done", 'I'));
            // Same project, guide and day as the first review, so it is refused.
            Assert.Contains("Duplicate", dal.InsertUpdateDeleteProjectReview(0, id, guide, "10-Jan-2024", 35, "again", 'I'));
            Ok(dal.InsertUpdateDeleteProjectReview(0, id, guide, "10-Feb-2024", 60, "half way", 'I'));
            DataTable reviews = dal.GetProjectReviews(guide, id, out err);
            // Reviews come back in date order with dates as text.
            Assert.Equal(new[] { "10-Jan-2024", "10-Feb-2024" }, Col(reviews, "DOR"));
            int rev = Int(reviews.Rows[1]["ReviewId"]);
            Ok(dal.InsertUpdateDeleteProjectReview(rev, id, guide, "12-Feb-2024", 65, "more", 'U'));
            // The department's recent-project view shows the date of the latest review, as updated
            // above.
            Assert.Equal("12-Feb-2024", TestDb.Row(dal.GetRecentProjectByDeptId(f.D, out err), "ProjectId", id)["DOR"]);
            // A delete needs only the review id; the other arguments are left empty.
            Ok(dal.InsertUpdateDeleteProjectReview(rev, 0, 0, "", 0, "", 'D')); Assert.Single(dal.GetProjectReviews(guide, id, out err).Rows);
            // The overload without a project id gives all of the guide's reviews, which is one
            // once the other is deleted.
            Assert.True(TestDb.Has(dal.GetProjectsByGuideId(guide, out err), "ProjectId", id) && dal.GetProjectReviews(guide, out err).Rows.Count == 1);
        }

        [Fact]
        public void AchievementsAndPresentationsAreKeptAndReported()
        {
            var dal = new CAPAdminDAL();
            string roll, err;
            f.Student("A1", out roll);
            // Serial 0 inserts for the given roll number.
            Ok(dal.InsertUpdateStudentAchievement(0, roll, "05-Mar-2024", "Won the state chess title"));
            Ok(dal.InsertUpdateStudentPresentation(0, roll, "06-Mar-2024", "Paper on drones"));
            // A roll number that no student has is rejected with this message.
            Assert.StartsWith("Invalid Roll No", dal.InsertUpdateStudentAchievement(0, "NO" + f.Sfx, "05-Mar-2024", "x"));
            DataTable a = dal.getStudentAchievements(roll, out err), p = dal.getStudentPresentations(roll, out err);
            Assert.Equal("06-Mar-2024", p.Rows[0]["PresentationDate"]);
            int serial = Int(a.Rows[0]["SerialNo"]), pp = Int(p.Rows[0]["PPId"]);
            // An existing serial updates the row, replacing the date and the text.
            Ok(dal.InsertUpdateStudentAchievement(serial, roll, "07-Mar-2024", "Won the national chess title"));
            // The date range covers both achievement dates, and 'A' asks for achievements; the
            // report returns the updated text.
            DataTable rep = dal.GetStudentsAchievementsOrPresentation(f.C, f.B, -1, 0, 0, "01-Mar-2024", "31-Mar-2024", 'A');
            Assert.Equal("Won the national chess title", TestDb.Row(rep, "RollNo", roll)["Remarks"]);
            // 'P' asks for presentations, here with other filters and empty dates.
            Assert.True(TestDb.Has(dal.GetStudentsAchievementsOrPresentation(f.C, 0, f.S, 1, 0, "", "", 'P'), "RollNo", roll));
            Ok(dal.deleteStudentAchievement(serial)); Ok(dal.deleteStudentPresentation(pp)); Assert.Empty(dal.getStudentAchievements(roll).Rows);
            Assert.Empty(dal.getStudentPresentations(roll).Rows);
        }

        [Fact]
        public void StaffShiftsAreReplacedListedAndADayRemoved()
        {
            var dal = new CAPAdminDAL();
            // A random shift id from 200 to 249 lowers the chance of clashing with existing
            // shifts.
            int shift = 200 + new Random().Next(50);
            f.Cleanup.Add("delete from tblStaffWorkingHours where ShiftId=" + shift);
            // One row per day from 1 to 6, with the same times for each day.
            DataTable hours = Tbl("ShiftId:int,DayId:int,OnDutyTime,OffDutyTime,LateInAllowance:int,Duration:int",
                Enumerable.Range(1, 6).Select(day => new object[] { shift, day, "09:00 AM", "04:00 PM", 10, 7 }).ToArray());
            string del = "delete from tblStaffWorkingHours where ShiftId=" + shift;
            // The delete statement runs before the save, so saving twice leaves six rows and not
            // twelve.
            Ok(dal.SaveStaffWorkingHours(del, hours)); Ok(dal.SaveStaffWorkingHours(del, hours));
            DataRow[] rows = dal.GetStaffWorkingHours().Select("ShiftId=" + shift);
            // Only the row for day 6 is removed.
            Assert.Equal(6, rows.Length); Ok(dal.DeleteShiftTime(shift, 6));
            Assert.Equal(5, dal.GetStaffWorkingHours().Select("ShiftId=" + shift).Length);
        }

        [Fact]
        public void GroupsAndTheirMembersAreKept()
        {
            var dal = new CAPAdminDAL();
            // The LIKE pattern picks out rows whose names end with this run's suffix.
            string g = "Parents " + f.Sfx, like = " like '%" + f.Sfx + "'";
            f.Cleanup.Insert(0, "delete from tblGroupMembers where GroupName" + like);
            // Groups and members share tblGroupMembers, with a member's ParentId holding its
            // group's id. Inserted at the front, this members delete sits ahead of the group
            // delete.
            f.Cleanup.Insert(0, "delete from tblGroupMembers where ParentId in (select GroupId from (select GroupId from tblGroupMembers where GroupName" + like + ") x)");
            // A second group with the same name is refused.
            Ok(dal.InsertUpdateGroup(0, g)); Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateGroup(0, g));
            int gid = Int(TestDb.Row(dal.GetGroups(), "GroupName", g)["GroupId"]);
            Ok(dal.InsertUpdateMember(0, "Ravi " + f.Sfx, gid, "9000011111")); Ok(dal.InsertUpdateMember(0, "Sita " + f.Sfx, gid, "9000022222"));
            int ravi = Int(TestDb.Row(dal.GetMembers(gid), "MemberName", "Ravi " + f.Sfx)["MemberId"]);
            // The member's id updates the same row, with a new name and number.
            Ok(dal.InsertUpdateMember(ravi, "Ravi Kumar " + f.Sfx, gid, "9000044444"));
            Assert.Equal("9000044444", TestDb.Row(dal.GetMembers(gid), "MemberId", ravi)["MobileNo"]); Ok(dal.InsertUpdateGroup(gid, "Guardians " + f.Sfx));
            // The renamed group still counts both members.
            Assert.Equal(2, Int(TestDb.Row(dal.GetGroups(), "GroupId", gid)["NoOfMembers"]));
            // Deleting the group is refused while it has members; deleting a member works.
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteGroupMember(gid)); Ok(dal.DeleteGroupMember(ravi));
            Assert.Single(dal.GetMembers(gid).Rows);
        }

        [Fact]
        public void CircularsReachTheirStaffAndStudents()
        {
            var dal = new CAPAdminDAL();
            // The clerk is made with the extra 'N' argument and, unlike the teacher, does not get
            // the first circular.
            int t1 = f.Employee("Teacher"), n1 = f.Employee("Clerk", 'N'), sl, st, dept = f.D;
            string roll;
            f.Student("C1", out roll);
            f.Cleanup.Insert(0, "delete from tblCirculars where Subject like '%" + f.Sfx + "'");
            // The last argument 'T' limits the circular to the teacher; the out value is its
            // serial number.
            Ok(dal.InsertUpdateCircular(0, "Staff meeting " + f.Sfx, "At 3 PM", "12-Mar-2024", 'P', dept.ToString(), 'E', dept, out sl, "", 'T'));
            Assert.True(TestDb.Has(dal.GetEmployeeCirculars(t1), "SerialNo", sl)); Assert.False(TestDb.Has(dal.GetEmployeeCirculars(n1), "SerialNo", sl));
            Func<int> read = () => Int(TestDb.Row(dal.GetEmployeeCirculars(t1), "SerialNo", sl)["ReadStatus"]);
            // The read status goes from 0 to 1 once the teacher is marked as having read it.
            Assert.Equal(0, read()); Ok(dal.UpdateCircularReadStatus(sl, t1)); Assert.Equal(1, read());
            // for all staff of the department now: the clerk gets it too
            Ok(dal.InsertUpdateCircular(sl, "Staff meeting " + f.Sfx, "At 4 PM", "12-Mar-2024", 'P', dept.ToString(), 'E', dept, out _, "pdf", 'A'));
            Assert.True(TestDb.Has(dal.GetEmployeeCirculars(n1), "SerialNo", sl)); Assert.Equal("pdf", dal.GetCirculars(sl).Rows[0]["FileExtension"]);
            Ok(dal.UpdateCircularFileExtension(sl));

            // A student circular, sent with 'S' and addressed by the fixture's B value, which the
            // student's own listing then finds.
            Ok(dal.InsertUpdateCircular(0, "Sports day " + f.Sfx, "On Friday", "13-Mar-2024", 'P', f.B.ToString(), 'S', 0, out st, "", 'A'));
            Assert.True(TestDb.Has(dal.GetCirculars(roll, 0), "SerialNo", st));
            // The request is started again with arguments before the call without parameters, and
            // reset after it.
            WebRequest.Begin(5, 2, dept);
            Assert.True(TestDb.Has(dal.GetCirculars(), "SerialNo", sl));
            WebRequest.Begin();
            // The date filter takes the day in day/month/year form with slashes.
            Assert.True(TestDb.Has(dal.GetCirculars("12/03/2024"), "SerialNo", st));
            // An empty date is rejected before anything is saved.
            Assert.StartsWith("Invalid circular date", dal.InsertUpdateCircular(0, "Bad " + f.Sfx, "", "", 'P', "", 'S', 0, out _, "", 'A'));
            // Deleting the circular removes it from the circular list and from the teacher's list.
            Ok(dal.DeleteCircular(sl)); Assert.Empty(dal.GetCirculars(sl).Rows); Assert.False(TestDb.Has(dal.GetEmployeeCirculars(t1), "SerialNo", sl));
        }

        [Fact]
        public void LettersToParentsAreSentAndAnswered()
        {
            var dal = new CAPAdminDAL();
            string r1, r2, err;
            int s1 = f.Student("L1", out r1), s2 = f.Student("L2", out r2);
            DataTable students = Tbl("SerialNo:int,StudentId:int", new object[] { 0, s1 }, new object[] { 0, s2 });
            // One letter is saved for both students in the table.
            Ok(dal.SaveParentCorrespondence(0, 'P', "Shortage " + f.Sfx, "Your ward is short of attendance", "14-Mar-2024", students, "RF" + f.Sfx.Substring(0, 4)));
            // Added after the save, at the front of the list.
            f.Cleanup.Insert(0, "delete from tblParentsLetters where Subject like '%" + f.Sfx + "'");
            DataTable t = dal.GetParentsCorrespondenceDetails(r1, out err).Tables[0];
            Assert.Equal("14-Mar-2024", t.Rows[0]["SendDate"]);
            int letter = Int(t.Rows[0]["SerialNo"]);
            // The response is stored against the letter and one student who received it.
            Ok(dal.UpdateParentResponse(letter, s1, "Will ensure he attends", "phoned back"));
            Assert.Equal("Will ensure he attends", dal.GetParentsCorrespondenceDetails(r1, out err).Tables[0].Rows[0]["ParentResponse"]);
            // An id shifted by 100000 from a student on the letter is refused, because the letter
            // was never sent to it.
            Assert.StartsWith("The letter was not sent to this student", dal.UpdateParentResponse(letter, s1 + 100000, "x", ""));
        }
    }
}
