/*
 * Tests the timetable data layer against a test database, using subjects, faculty, students and a
 * course, branch and semester that the shared TaughtClass fixture provides. Slots builds the slot
 * table that the save methods take, and each test saves a timetable and reads it back through
 * several queries and the HTML renderer. Each test then deletes the timetable. The DAL methods
 * return an empty string on success and a message otherwise.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>
    /// xUnit creates one TaughtClass and hands the same instance to every test in this class, so
    /// both tests share its course, branch, subjects and roll numbers.
    /// </summary>
    public class TimeTableTests : IClassFixture<TaughtClass>
    {
        readonly TaughtClass c;
        /// <summary>
        /// xUnit builds a new instance for each test, so WebRequest.Begin runs once before each
        /// test uses a DAL.
        /// </summary>
        public TimeTableTests(TaughtClass c) { this.c = c; WebRequest.Begin(); }

        /// <summary>Slots as the timetable screen hands them over (SelectionId, DayId, Period, SubjectId, BatchId).</summary>
        static DataTable Slots(params int[][] rows)
        {
            var dt = new DataTable();
            foreach (string col in new[] { "SelectionId", "DayId", "Period", "SubjectId", "BatchId" }) dt.Columns.Add(col, typeof(int));
            // The leading 0 fills SelectionId, and the four given numbers fill DayId, Period,
            // SubjectId and BatchId in that order. For example, {1, 3, Lab, 1} becomes
            // Monday-style day 1, period 3, lab batch 1 with selection 0.
            foreach (int[] r in rows) dt.Rows.Add(0, r[0], r[1], r[2], r[3]);
            return dt;
        }

        [Fact]
        public void ATimetableIsPutInShownChangedAndRemoved()
        {
            var dal = new CAPAdminDAL();
            // Two subjects and two faculty are passed as comma-joined lists and are paired by
            // position.
            Assert.Equal("", dal.InsertFacultyAssigning(c.BranchId, c.SemesterId, c.Maths + "," + c.Physics, c.Faculty1 + "," + c.Faculty2, 2, "", ""));
            // Day 1 period 3 is given twice, once for each lab batch, so five slots cover four
            // cells.
            var slots = Slots(new[] { 1, 1, c.Maths, 0 }, new[] { 1, 2, c.Physics, 0 }, new[] { 1, 3, c.Lab, 1 }, new[] { 1, 3, c.Lab, 2 }, new[] { 2, 1, c.Physics, 0 });
            Assert.Equal("", dal.SaveTimeTable(0, c.CourseId, c.BranchId, c.SemesterId, slots, 0, 2, "", "03-Jun-2024", 3));
            // Saving a second timetable with the same course, branch, semester, section and WEF
            // date is refused with a message containing "Duplicate", even when it has no slots.
            Assert.Contains("Duplicate", dal.SaveTimeTable(0, c.CourseId, c.BranchId, c.SemesterId, Slots(), 0, 2, "", "03-Jun-2024", 3));

            string wef, room;
            DataSet ds = dal.GetTimeTableDetails(c.CourseId, c.BranchId, c.SemesterId, 2, out wef, out room);
            // The WEF date was sent as 03-Jun-2024 and comes back formatted as dd/MM/yyyy.
            Assert.Equal("03/06/2024", wef);
            Assert.Equal(5, ds.Tables[2].Rows.Count);
            int selection = Convert.ToInt32(ds.Tables[2].Rows[0]["SelectionId"]);
            string html = new General().ShowTimeTable(ds, "P3C" + c.Tag, "P3 Branch " + c.Tag, "I-I Sem", 2, wef);
            Assert.Contains(">" + c.MathsShort + "</td>", html);
            // The two lab batches sharing day 1 period 3 are rendered in one cell, with their
            // codes joined by a backslash.
            Assert.Contains("LB" + c.Tag + "\\LB" + c.Tag, html);
            Assert.Contains("P3 Faculty Two " + c.Tag, html);
            // the branch's period timings head the periods, a gap between two is a break
            int year = TestDb.Int("SELECT YearId FROM tblSemesters WHERE SemesterId = @p0", c.SemesterId);
            // Periods 1 and 2 leave a ten-minute gap between them, and period 3 is given in
            // 24-hour form to check that it is converted.
            Assert.Equal("", dal.InsertPeriods(c.CourseId, year.ToString(), TestDb.Tbl("PeriodId:i,YearId:i,BranchId:i,PeriodNo:i,StartTime,EndTime",
                0, year, c.BranchId, 1, "09:00 AM", "09:50 AM", 0, year, c.BranchId, 2, "10:00 AM", "10:50 AM", 0, year, c.BranchId, 3, "13:30", "14:20"), 3, c.BranchId));
            html = new General().ShowTimeTable(dal.GetTimeTableDetails(c.CourseId, c.BranchId, c.SemesterId, 2, out wef, out room), "", "", "", 2, wef);
            // The 09:50 to 10:00 gap between periods 1 and 2 gets its own column right after
            // period 1.
            Assert.Contains("Period 1<br/>09:00 AM<br/>09:50 AM</td><td style='width:8%' class='cellBorder'>09:50 AM<br/>10:00 AM</td>", html);
            // 13:30 to 14:20 is shown in 12-hour form.
            Assert.Contains("Period 3<br/>01:30 PM<br/>02:20 PM", html);
            var dates = dal.GetTimeTableWEFDates(c.CourseId, c.BranchId, c.SemesterId, 2, out string err);
            Assert.Equal("03-Jun-2024", dates.Rows[0]["WEF"]);

            // the screen sends the slots that change (to be put in again) and the last period
            Assert.Equal("", dal.SaveTimeTable(selection, c.CourseId, c.BranchId, c.SemesterId, Slots(new[] { 1, 2, c.Maths, 0 }), 0, 2,
                "DayId=1 And Period=2", "", 2));
            ds = dal.GetTimeTableDetails(c.CourseId, c.BranchId, c.SemesterId, 2, "05-Jun-2024");
            var lectures = ds.Tables[2].Rows.Cast<DataRow>().Select(r => r["DayId"] + "/" + r["Period"] + "/" + r["SubjectId"]).ToArray();
            // Read as of 05-Jun-2024, only the three slots in periods 1 and 2 remain, in day and
            // period order. The changed cell now holds Maths and the period-3 lab rows no longer
            // appear.
            Assert.Equal(new[] { "1/1/" + c.Maths, "1/2/" + c.Maths, "2/1/" + c.Physics }, lectures);
            // A date before the 03-Jun-2024 WEF returns no slots.
            Assert.Equal(0, dal.GetTimeTableDetails(c.CourseId, c.BranchId, c.SemesterId, 2, "01-Jan-2024").Tables[2].Rows.Count);

            Assert.Equal("", dal.DeleteTimeTable(selection));
            // Deleting the selection leaves no WEF dates for the class.
            Assert.Equal(0, dal.GetTimeTableWEFDates(c.CourseId, c.BranchId, c.SemesterId, 2, out err).Rows.Count);
        }

        [Fact]
        public void TheCurrentTimetableIsReadByDayByStudentByCourseAndByLab()
        {
            var dal = new CAPAdminDAL();
            // Selection 0 makes a new timetable for section 1 with two slots on day 3 and one on
            // day 4.
            Assert.Equal("", dal.InsertTimeTable(0, c.CourseId, c.BranchId, c.SemesterId, 1,
                Slots(new[] { 3, 1, c.Maths, 0 }, new[] { 3, 2, c.Lab, 1 }, new[] { 4, 1, c.Physics, 0 })));
            int selection;
            // The out parameter returns the new timetable's SelectionId, which later calls use to
            // replace, update and delete it.
            DataSet all = dal.GetTimeTable(c.CourseId, c.SemesterId, c.BranchId, 1, out selection);
            Assert.True(selection > 0);
            Assert.Equal(3, all.Tables[0].Rows.Count);
            // Filtering by day 3 returns only that day's two slots.
            Assert.Equal(2, dal.GetTimeTable(c.CourseId, c.SemesterId, c.BranchId, 1, 3, "").Tables[0].Rows.Count);
            // putting the timetable in again replaces its slots
            Assert.Equal("", dal.InsertTimeTable(selection, c.CourseId, c.BranchId, c.SemesterId, 1, Slots(new[] { 3, 1, c.Maths, 0 }, new[] { 3, 2, c.Lab, 1 })));
            // Day 4 is empty after the second insert, so the replace dropped the slot that the new
            // table left out.
            Assert.Equal(0, dal.GetTimeTable(c.CourseId, c.SemesterId, c.BranchId, 1, 4, "").Tables[0].Rows.Count);
            // UpdateTimeTable writes the comma-joined subject codes directly into
            // tblTimeTable.SubjectCodes, as the next line checks.
            Assert.Equal("", dal.UpdateTimeTable(selection, c.MathsShort + ",LB" + c.Tag));
            Assert.Equal(c.MathsShort + ",LB" + c.Tag, TestDb.Scalar("SELECT SubjectCodes FROM tblTimeTable WHERE SelectionId = @p0", selection));

            // Reading by roll number resolves the student's class and returns its two remaining
            // slots in Tables[2], the same table that ShowTimeTable renders.
            DataSet mine = dal.GetTimeTable(c.RollNos[0]);
            Assert.Equal(2, mine.Tables[2].Rows.Count);
            Assert.Contains(">" + c.MathsShort + "</td>", new General().ShowTimeTable(mine, "", "", "", 1, ""));
            var day = dal.GetDayTimeTable(c.CourseId, 3).Tables[0].Rows.Cast<DataRow>().ToArray();
            Assert.Equal(2, day.Length);
            // The day-3 rows carry the teaching faculty's name, and the first row is Faculty
            // One's.
            Assert.Equal("P3 Faculty One " + c.Tag, day[0]["EmployeeName"]);
            // Day 0 still includes this course's two section-1 slots.
            Assert.Equal(2, dal.GetDayTimeTable(c.CourseId, 0).Tables[0].Rows.Cast<DataRow>().Count(r => Convert.ToInt32(r["SectionId"]) == 1));
            // The lab schedule lists the lab subject on day 3.
            Assert.Contains(dal.GetLabSchedule(1).Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["SubjectId"]) == c.Lab && Convert.ToInt32(r["DayId"]) == 3);
            Assert.Equal("", dal.DeleteTimeTable(selection));
        }
    }
}
