/*
 * Checks faculty records, reports and timetable-driven queries in CAPAdminDAL and General against
 * the test database, using the class, teachers and roll numbers that the ClassWithTeachers fixture
 * shares across both tests. The first test creates a subject's attendance and marks tables and
 * fills them. It then records an achievement and a research paper, and checks that the HTML
 * performance report shows the subject's figures and both records, and shows "No achievements"
 * once they are deleted. The second test timetables a subject for Teacher1 on Monday and
 * Wednesday, and saves a substitution and an invigilation for Teacher2 on Monday 15-Jan-2024. It
 * then checks work-order grids, day schedules, work orders over a date range, the free-faculty
 * lists and the teaching-load figures against those slots. Names carry the fixture's Sfx so they
 * do not collide with other rows.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Faculty achievements, research papers and the performance report; special assignments, work orders and the day's schedule;
    /// free faculty and teaching load.</summary>
    public class FacultyAchievementAndLoadTests : IClassFixture<ClassWithTeachers>
    {
        /// <summary>
        /// A single fixture instance serves both tests, so anything a test adds to it stays visible
        /// to the other test.
        /// </summary>
        readonly ClassWithTeachers c;
        /// <summary>
        /// xUnit builds a new instance for each test, so WebRequest.Begin runs before every test.
        /// </summary>
        public FacultyAchievementAndLoadTests(ClassWithTeachers c) { this.c = c; WebRequest.Begin(); }

        [Fact]
        public void AchievementsAndPapersFeedThePerformanceReport()
        {
            var dal = new CAPAdminDAL();
            int sub = c.Subject("FP", 'T', "R20", 40);
            c.TimeTable(sub, c.Teacher1);
            // Both create calls return "" on success, and they must run first: the lookup below
            // expects a tblClassTables row for section 1 of this branch and semester.
            Assert.Equal("", dal.CreateAttendanceTables(c.C.CourseId, c.C.BranchId, c.C.Sem1, 1));
            Assert.Equal("", dal.CreateMarksTables(c.C.CourseId, c.C.BranchId, c.C.Sem1, 1));
            // The class's table-name prefix is read back and concatenated into the next two
            // inserts, because a table name cannot be passed as a parameter.
            string t = TestDb.Scalar("select TableName from tblClassTables where BranchId=@p0 and SemesterId=@p1 and SectionId=1", c.C.BranchId, c.C.Sem1).ToString();
            // Two months of classes held, 7 and 5, which the report later shows as a total of 12.
            TestDb.Exec("insert into " + t + "_AttendanceHeld (SerialNo, MonthNYear, SubjectId, ClassesHeld) values (1, '01-2024', @p0, 7), (2, '02-2024', @p0, 5)", sub);
            TestDb.Exec("insert into " + t + "_FinalMarks (RollNo, SubjectId, Marks) values (@p0, @p2, 25), (@p1, @p2, 8)", c.Rolls[0], c.Rolls[1], sub);

            Assert.Equal("", dal.InsertUpdateFacultyAchievement(0, c.Teacher1, "Best teacher award", "05-Sep-2023"));
            // Repeating the same employee, title and date with serial 0 is rejected with the
            // duplicate message instead of adding a second row.
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateFacultyAchievement(0, c.Teacher1, "Best teacher award", "05-Sep-2023"));
            // Single() also proves the rejected duplicate left exactly one row; the list is read
            // by Code1 here and by Teacher1 below.
            int serial = Convert.ToInt32(dal.GetFacultyAchievements(c.Code1).Rows.Cast<DataRow>().Single()["SerialNo"]);
            // Passing the existing serial updates that row; the report check below expects the
            // title with Sfx appended.
            Assert.Equal("", dal.InsertUpdateFacultyAchievement(serial, c.Teacher1, "Best teacher award " + c.Sfx, "05-Sep-2023"));
            Assert.Equal("05-Sep-2023", dal.GetFacultyAchievements(c.Teacher1).Rows[0]["DOA"]);
            // The year filter follows the achievement date: the Sep 2023 award appears for 2023
            // and not for 2022.
            Assert.Equal(1, dal.GetFacultyAchievements(c.Teacher1, 2023).Rows.Count);
            Assert.Equal(0, dal.GetFacultyAchievements(c.Teacher1, 2022).Rows.Count);
            Assert.Equal(0, dal.GetFacultyAchievements(c.Code2).Rows.Count);

            // Serial 0 adds a new paper with index factor 2.5 and an empty DOI; 'J' is what the
            // report later shows as "Journal", and "12" as "Vol. 12".
            Assert.Equal("", dal.InsertUpdateFacultyResearchPaper(0, c.Teacher1, "Deep nets " + c.Sfx, "IJCS", "2.5", "", "10-Feb-2024", "http://x", "12", 'J', ""));
            int paper = Convert.ToInt32(dal.GetFacultyResearchPapers(c.Code1).Rows.Cast<DataRow>().Single()["SerialNo"]);
            // Updating through the paper's serial replaces the index factor with 3.1 and fills the
            // DOI, as the next asserts read back.
            Assert.Equal("", dal.InsertUpdateFacultyResearchPaper(paper, c.Teacher1, "Deep nets " + c.Sfx, "IJCS", "3.1", "01-Mar-2024", "10-Feb-2024", "http://x", "12", 'J', ""));
            DataRow p = dal.GetFacultyResearchPapers(c.Teacher1, 2024).Rows.Cast<DataRow>().Single();
            Assert.Equal("3.1", p["IndexFactor"]);
            Assert.Equal("01-Mar-2024", p["DOI"]);
            Assert.Equal(0, dal.GetFacultyResearchPapers(c.Teacher1, 2023).Rows.Count);

            string html = new General().ShowFacultyPerformance(c.Teacher1, true);
            Assert.Contains("<td align='left' class='cellBorder'>FP" + c.Sfx + "</td>", html);
            // Expected figures: 40, then 12 (the 7 + 5 classes held above), then 28, which is 40
            // less 12.
            Assert.Contains("<td align='right' class='cellBorder'>40</td><td align='right' class='cellBorder'>12</td><td align='right' class='cellBorder'>28</td>", html);
            // The leading 2 matches the two final-marks rows inserted above, and 25 is the first
            // student's mark.
            Assert.Contains("<td align='center' class='cellBorder'>2</td><td align='center' class='cellBorder'>1</td><td align='center' class='cellBorder'>25</td>", html);
            Assert.Contains(">05-Sep-2023</td><td align='left' class='cellBorder'>Best teacher award " + c.Sfx + "</td>", html);
            // A paper is expected as type, date, then "title, journal, Vol. volume, index factor",
            // using the updated 3.1.
            Assert.Contains(">Journal</td><td align='left' class='cellBorder'>10-Feb-2024</td><td align='left' class='cellBorder'>Deep nets " + c.Sfx + ", IJCS, Vol. 12, 3.1</td>", html);

            Assert.Equal("", dal.DeleteFacultyAchievement(serial));
            Assert.Equal("", dal.DeleteFacultyResearchPaper(paper));
            // With both records deleted, the report built with the other flag value shows the
            // empty-list text.
            Assert.Contains("No achievements", new General().ShowFacultyPerformance(c.Teacher1, false));
        }

        [Fact]
        public void WorkOrdersSchedulesAndLoadFollowTheTimetable()
        {
            var dal = new CAPAdminDAL();
            int sub = c.Subject("WO", 'T', "R20", 40);
            c.TimeTable(sub, c.Teacher1, 1, 1, 1, 3, 3, 2);   // Monday periods 1 and 3, Wednesday period 2
            // Period times for the class's year and branch; period 3 starts after a ten-minute gap
            // at 11:10.
            TestDb.Exec("insert into tblPeriods (YearId, BranchId, PeriodNo, StartTime, EndTime) values (@p0, @p1, 1, '09:30', '10:20'), (@p0, @p1, 2, '10:20', '11:10'), " +
                "(@p0, @p1, 3, '11:20', '12:10')", c.C.Year1, c.C.BranchId);
            int periods;
            DataTable order = dal.GetEmployeeWorkOrder(c.Code1, out periods, "");
            Assert.Equal(3, periods);
            Assert.Equal(3, order.Rows.Count);
            // The grid has a column for each period up to Period3, and each cell shows the subject
            // code followed by " (".
            string grid = new General().FillEmployeeWorkOrder(c.Code1);
            Assert.Contains("Period3", grid);
            Assert.Contains("WO" + c.Sfx + " (", grid);
            Assert.Contains("WO" + c.Sfx, new General().FillEmployeeWorkOrder_Shift(c.Code1));

            // 15-Jan-2024 is a Monday: Teacher2 takes period 3 for Teacher1 and has an invigilation
            var sa = new DataTable();
            sa.Columns.Add("EmployeeId", typeof(int)); sa.Columns.Add("AssignmentDate", typeof(DateTime)); sa.Columns.Add("Period", typeof(int));
            sa.Columns.Add("FromTime"); sa.Columns.Add("ToTime"); sa.Columns.Add("SubjectId", typeof(int)); sa.Columns.Add("BranchId", typeof(int));
            sa.Columns.Add("SemesterId", typeof(int)); sa.Columns.Add("SectionId", typeof(int)); sa.Columns.Add("AssignmentDescription");
            // A class substitution for period 3 carries subject, branch, semester and section and
            // leaves the times null.
            sa.Rows.Add(c.Teacher2, new DateTime(2024, 1, 15), 3, null, null, sub, c.C.BranchId, c.C.Sem1, 1, null);
            // Period 0 with explicit times and a description and no class columns is a duty
            // outside the timetable.
            sa.Rows.Add(c.Teacher2, new DateTime(2024, 1, 15), 0, "02:00 PM", "04:00 PM", null, null, null, null, "Invigilation " + c.Sfx);
            Assert.Equal("", dal.InsertFacultySpecialAssignments(c.Teacher2, "15-Jan-2024", sa));
            Assert.Equal("", dal.InsertFacultySpecialAssignments(c.Teacher2, "15-Jan-2024", sa));   // replaced, not doubled
            Assert.Equal(2, dal.GetSpecialAssignmentsByDateAndEmployee(c.Teacher2, "15-Jan-2024").Rows.Count);
            // The department-wide list is narrowed to Teacher2 with DataTable.Select.
            Assert.Equal(2, dal.GetSpecialAssignments(c.C.DepartmentId, 0, "15-Jan-2024").Select("EmployeeId=" + c.Teacher2).Length);

            // Teacher2's day joins the substituted class (shown by subject code) and the
            // invigilation with its 2–4 PM times.
            string day = new General().GenerateEmployeeSchedule(c.Teacher2, "15-Jan-2024", true);
            Assert.Contains("15-Jan-2024 CLASS WORK", day);
            Assert.Contains("WO" + c.Sfx + " (", day);
            Assert.Contains("Invigilation " + c.Sfx, day);
            Assert.Contains("02:00 PM-04:00 PM", day);
            string mine = new General().GenerateEmployeeSchedule(c.Teacher1, "15-Jan-2024", false);
            // The stored '09:30' and '10:20' come back formatted as "09:30 AM- 10:20 AM".
            Assert.Contains("Period-1<br/>09:30 AM- 10:20 AM", mine);
            Assert.Contains("Period-3", mine);
            // Period 2 is a Wednesday slot, so Monday's schedule for Teacher1 has periods 1 and 3
            // only, even though Teacher2 covers period 3.
            Assert.DoesNotContain("Period-2", mine);

            string err;
            DataTable leave = dal.GetEmployeeWorkOrder(c.Teacher1, "15-Jan-2024", "17-Jan-2024", '-', out err);
            Assert.Equal("", err);
            // Over 15–17 Jan, Monday yields periods 1 and 3 and Wednesday period 2; Tuesday 16 has
            // no slot, which gives the dates 15, 15, 17 in that order.
            Assert.Equal(new[] { "15-Jan-2024", "15-Jan-2024", "17-Jan-2024" }, leave.Rows.Cast<DataRow>().Select(r => r["ClassDate"].ToString()).ToArray());
            Assert.Single(dal.GetEmployeeWorkOrder(c.Teacher1, "15-Jan-2024", "15-Jan-2024", 'F', out err).Select("Period=1"));

            // 09:10–09:40 overlaps period 1 (09:30–10:20), so Teacher1 is busy; Teacher2's duties
            // that day are period 3 and 2–4 PM, so Teacher2 is listed as free.
            DataSet free = dal.GetLeaserFaculty(c.C.DepartmentId, "15-Jan-2024", "09:10 AM", "09:40 AM");
            Assert.True(TestDb.Has(free.Tables[0], "EmployeeId", c.Teacher2));
            Assert.False(TestDb.Has(free.Tables[0], "EmployeeId", c.Teacher1));
            // By 3:00–3:30 PM Teacher1 has no class, and is listed.
            Assert.True(TestDb.Has(dal.GetLeaserFaculty(c.C.DepartmentId, "15-Jan-2024", "03:00 PM", "03:30 PM").Tables[0], "EmployeeId", c.Teacher1));

            // Three weekly slots: Monday periods 1 and 3 and Wednesday period 2.
            Assert.Equal(3, Convert.ToInt32(TestDb.Row(dal.TeachingDistributionLoad(c.C.CourseId, c.C.BranchId, c.C.Sem1, 1), "SubjectId", sub)["PeriodsPerWeek"]));
            DataSet load = dal.TeachingDistributionLoad(c.C.DepartmentId);
            Assert.Equal(3, Convert.ToInt32(TestDb.Row(load.Tables[0], "EmployeeId", c.Teacher1)["TotalPeriods"]));
            // A dated substitution does not count toward Teacher2's weekly load, which stays 0.
            Assert.Equal(0, Convert.ToInt32(TestDb.Row(load.Tables[0], "EmployeeId", c.Teacher2)["TotalPeriods"]));
            Assert.Equal(3, Convert.ToInt32(TestDb.Row(dal.TeachingDistributionLoadByEmployee(c.Teacher1).Tables[1], "SubjectId", sub)["Periods"]));
        }
    }
}
