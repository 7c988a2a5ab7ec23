/*
 * Posts one small class's attendance in a shared fixture, then checks that every report built on
 * it agrees: the DAL's raw counts, General's report tables and HTML layouts, and the absentee,
 * not-posted, daily and register views. The fixture saves a Monday time table and then three
 * faculty postings: two Maths periods, two lab periods for batch 1, and one Physics period the
 * next day. The four tests only read that state, except one that adds its own lab posting and
 * removes it in finally. Expected numbers follow from the per-student status strings, which are in
 * roll-list order.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TableHelpers;

namespace CAP.Tests
{
    /// <summary>Attendance reports over a class (TaughtClass) whose attendance is posted here by faculty: Maths periods 1-2 and the lab (batch 1)
    /// periods 3-4 on Monday 12 Feb 2024, Physics period 1 on Tuesday 13 Feb; the time table has Maths and Physics on Mondays.</summary>
    public class AttendanceReportTests : IClassFixture<AttendanceReportTests.Posted>
    {
        /// <summary>
        /// xUnit builds this once for the whole class and shares it with all four tests, so a test
        /// that adds postings must remove them again.
        /// </summary>
        public class Posted : TaughtClass
        {
            public Posted()
            {
                // A request context is started before any DAL call; the test constructor starts
                // one again for each test.
                WebRequest.Begin();
                var dal = new CAPAdminDAL();
                // Two slots on day 1, both with batch 0: Maths in period 1 and Physics in period
                // 2. These are the periods the not-posted report later expects on a following
                // Monday.
                DataTable slots = Tbl("SelectionId:int,DayId:int,Period:int,SubjectId:int,BatchId:int", new object[] { 0, 1, 1, Maths, 0 }, new object[] { 0, 1, 2, Physics, 0 });
                Check(dal.SaveTimeTable(0, CourseId, BranchId, SemesterId, slots, 0, 1, "", "01-Jan-2024", 3));
                // Both lists are comma-joined with a trailing comma, the form every list argument
                // of SaveAttendanceByFaculty below takes, with one entry per student or per
                // period.
                string rolls = string.Join(",", RollNos) + ",", ids = string.Join(",", StudentIds) + ",";
                string[] none = new string[0];
                // Each status string belongs to one student, in roll order, with one status per
                // posted period: the first student is present then absent in Maths, the second is
                // absent twice, and the third is present twice. The per-period lists give type T,
                // batch 0 and the subject id for each period.
                Check(dal.SaveAttendanceByFaculty(CourseId, BranchId, SemesterId, 1, "12-Feb-2024", "Period1,Period2,", MathsShort + "," + MathsShort + ",",
                    rolls, new[] { "P,A,", "A,A,", "P,P," }, ids, "T,T,", "0,0,", Maths + "," + Maths + ",", none, none, none, none, none, none));
                // The lab periods are posted as type L for batch 1, with E for the second and
                // third students. The third student's 100% further down shows that E periods are
                // not counted as held for him.
                Check(dal.SaveAttendanceByFaculty(CourseId, BranchId, SemesterId, 1, "12-Feb-2024", "Period3,Period4,", "LB,LB,",
                    rolls, new[] { "P,P,", "E,E,", "E,E," }, ids, "L,L,", "1,1,", Lab + "," + Lab + ",", none, none, none, none, none, none));
                // The second student is absent again here, which gives him the two-day absence run
                // checked later.
                Check(dal.SaveAttendanceByFaculty(CourseId, BranchId, SemesterId, 1, "13-Feb-2024", "Period1,", PhysicsShort + ",",
                    rolls, new[] { "P,", "A,", "P," }, ids, "T,", "0,", Physics + ",", none, none, none, none, none, none));
            }

            /// <summary>
            /// Turns a DAL error string into an exception, so a failed posting stops the fixture
            /// instead of leaving wrong counts; an empty string means success.
            /// </summary>
            static void Check(string err) { if (err != "") throw new InvalidOperationException(err); }
        }

        readonly Posted c;
        readonly int co, b, s;
        /// <summary>
        /// xUnit makes a new instance for each test, so the request context is begun afresh here
        /// every time.
        /// </summary>
        public AttendanceReportTests(Posted c) { this.c = c; co = c.CourseId; b = c.BranchId; s = c.SemesterId; WebRequest.Begin(); }

        [Fact]
        public void ClassAttendanceCountsHeldAndAttendedByBatchAndShowsInTheReports()
        {
            var dal = new CAPAdminDAL();
            // Tables[1] holds held counts per subject and Tables[4] attended counts per student
            // and subject; Maths was held twice and the first student attended once.
            DataSet ds = dal.GetClassAttendance(co, b, s, 1, "01-Feb-2024", "29-Feb-2024");
            Assert.Equal(2, Int(ds.Tables[1].Select("SubjectId=" + c.Maths)[0]["HeldCount"]));
            int s0 = c.StudentIds[0], s2 = c.StudentIds[2];
            Assert.Equal(1, Int(ds.Tables[4].Select("StudentId=" + s0 + " and SubjectId=" + c.Maths)[0]["AttendCount"]));

            // Subject 0 asks for all subjects. The first student's 80 is 1 Maths + 2 lab + 1
            // Physics attended over 2 + 2 + 1 held, that is 4 of 5; the third student's 100 is 2
            // Maths + 1 Physics attended over 3 held.
            DataTable report = new General().GetClassAttendance(co, b, s, 1, 0, "01/02/2024", "29/02/2024", false);
            DataRow r0 = TestDb.Row(report, "rollno", c.RollNos[0]), r2 = TestDb.Row(report, "rollno", c.RollNos[2]);
            Assert.Equal("1", r0[c.MathsShort]); Assert.Equal("2", r0["LB" + c.Tag]); Assert.Equal(80.0, Dbl(r0["Percent"]));
            Assert.Equal("2", r2[c.MathsShort]); Assert.Equal(100.0, Dbl(r2["Percent"]));
            // Renders the same figures as HTML, headed by the course, branch and semester labels
            // passed in.
            string html = new General().ShowClassAtendance(co, b, s, 1, 0, "01/02/2024", "29/02/2024", true, true, "P3C", "P3B", "I-I", "A", true, false);
            Assert.True(html.Contains(c.RollNos[2]) && html.Contains(c.MathsShort));
            // the columns after the name are the subjects, Total and Percent (not the fixed rollno .. studenttype ones again)
            Assert.DoesNotContain(">hostelid<", html);
            Assert.Contains(">Total</td><td class='cellBorder' align='center'>Percent</td></tr>", html);
            // A single-subject view with just that subject's column and Percent; the below count
            // it returns is not checked.
            string one = new General().ShowClassSubjectAtendance(co, b, s, 1, c.Physics, "01/02/2024", "29/02/2024", false, false, "", "", "", "", false, out int below);
            Assert.Contains("Student Name</td><td class='cellBorder'>" + c.PhysicsShort + "</td><td class='cellBorder'>Percent</td></tr>", one);
            string cell = "<td class='cellBorder' align='center'>";
            Assert.Contains(cell + "1</td>" + cell + "100</td></tr>", one); // present at Physics' one class
            // The second student missed the one Physics class, so both his count and his percent
            // are 0.
            Assert.Contains(cell + "0</td>" + cell + "0</td></tr>", one);

            // Course and branch are passed as 0 and semester as -1, yet the subject filter alone
            // still yields exactly the one Physics row.
            DataSet subject = dal.GetClassSubjectAttendance(0, 0, -1, 1, "01-Feb-2024", "29-Feb-2024", c.Physics);
            Assert.Equal(c.Physics, Int(subject.Tables[0].Select().Single()["SubjectId"]));
            // Passing a subject id narrows the report to that subject's column.
            DataTable subjectReport = new General().GetClassAttendance(co, b, s, 1, c.Physics, "01/02/2024", "29/02/2024", false);
            Assert.Equal("1", TestDb.Row(subjectReport, "rollno", c.RollNos[0])[c.PhysicsShort]);

            // Takes no date range; the third student's 100 matches the ranged report above.
            DataTable totals = dal.ShowStudentsTotalAttendance(co, b, s, 1);
            Assert.Equal(100.0, Dbl(TestDb.Row(totals, "RollNo", c.RollNos[2])["Percentage"]));
        }

        [Fact]
        public void AStudentsAttendanceByRollNumberDayByDayAndInHisRegister()
        {
            var dal = new CAPAdminDAL();
            string course, branch, sem;
            // The out parameters return the student's course, branch and semester names; the
            // course is the fixture's P3C name with its tag.
            DataSet ds = dal.GetStudentAttendance(c.RollNos[0], "01-Feb-2024", "29-Feb-2024", out course, out branch, out sem, false);
            Assert.Equal("P3C" + c.Tag, course); Assert.Equal(1, Int(ds.Tables[4].Select("SubjectId=" + c.Physics)[0]["AttendCount"]));
            // Empty start and end dates still find the one Maths period the first student
            // attended.
            Assert.Equal(1, Int(dal.GetStudentSubjectAttendance(c.RollNos[0], "", "", c.Maths).Tables[4].Select().Single()["AttendCount"]));
            string html = new General().ShowStudentAttendance(c.RollNos[0], "01/02/2024", "29/02/2024", true, true, true, false);
            // 50.00 is the first student's Maths, 1 of 2 periods, and 80.00 is his overall 4 of 5.
            Assert.Contains(">" + c.MathsShort + "</td>", html); Assert.Contains(">50.00</td>", html); Assert.Contains("80.00", html);
            Assert.Contains(c.PhysicsShort, new General().ShowStudentAttendanceHorizontal(c.RollNos[0], "01/02/2024", "29/02/2024", true, true, true));

            string err;
            // The second student is the one absent on both days; the Tuesday row carries his
            // Physics absence.
            DataSet days = dal.GetStudentDaywiseAttendance(c.RollNos[1], out err);
            Assert.Equal("", err); Assert.Equal(3, days.Tables[0].Rows.Count);
            Assert.Equal("A", days.Tables[0].Select("DOAttendance='13-Feb-2024'")[0]["Status"]);

            // Empty date bounds are passed. The register's Tables[1] holds one row for this
            // student, with its day in dd-MM-yyyy form rather than the dd-MMM-yyyy form used for
            // input.
            DataSet reg = dal.GetAcademicCalanderDetails_StudentWise(c.RollNos[0], 1, co, b, s, "", "");
            Assert.Equal("12-02-2024", reg.Tables[1].Select().Single()["DOA"]);
            string regHtml = new General().ShowStudentAcadamicRegister(c.RollNos[0], 1, c.CourseId, "P3C", c.BranchId, "P3B", c.SemesterId, "I-I", "Student", true, "", "");
            Assert.Contains("ACADEMIC REGISTER", regHtml); Assert.Contains("1/2", regHtml);
            string from, to;
            // The overload with out bounds hands the given start date back unchanged.
            dal.GetAcademicCalanderDetails_StudentWise(c.RollNos[0], 1, co, b, s, "01-Feb-2024", "13-Feb-2024", out from, out to);
            // The five rows equal the five periods the fixture posts for the class.
            Assert.Equal("01-Feb-2024", from); Assert.Equal(5, dal.GetAcademicCalanderDetails(1, co, b, s, 0, "", "").Tables[2].Rows.Count);
        }

        [Fact]
        public void AbsenteesNotPostedPeriodsAndTheDailyPicture()
        {
            var dal = new CAPAdminDAL();
            // The first student missed Maths period 2 and the second missed every Maths period, so
            // both are listed; the third was present throughout and is not. The "H" filter leaves
            // no one for this class.
            DataTable absent = dal.getAbsentiesReport(co, b, s, 1, 0, "12-Feb-2024", "");
            Assert.Equal(new[] { c.RollNos[0], c.RollNos[1] }, Col(absent, "RollNo"));
            Assert.Empty(dal.getAbsentiesReport(co, b, s, 1, 0, "12-Feb-2024", "H").Rows);
            // For runs of 2 days ending on the Tuesday, only the second student qualifies, being
            // absent on both days; the first was present on the Tuesday.
            Assert.Equal(c.RollNos[1], dal.getConsequentNoOfDaysAbsentiesStudents(co, b, s, 1, "13-Feb-2024", 2, "").Select().Single()["RollNo"]);
            Assert.Equal(c.RollNos[1], dal.getConsNoOfDaysAbsentiesReport(co, b, s, 0, 1, "13-Feb-2024", "").Select().Single()["RollNo"]);

            string err;
            // Every time-table period for that Monday was posted, so nothing is reported as
            // missing.
            DataSet none = dal.GetAttendanceNotPostedFaculty("12-Feb-2024", co, b, s, 1, out err);
            Assert.Equal("", err); Assert.Empty(none.Tables[0].Rows);
            // Nothing is posted for the next Monday, so the time table's periods 1 and 2 come back
            // for this branch, sorted by period. A last argument of 2 narrows the same query to a
            // single row.
            DataSet due = dal.GetAttendanceNotPostedFaculty("19-Feb-2024", 0, c.CourseId, out err, 'D', 0);
            Assert.Equal(new[] { 1, 2 }, due.Tables[0].Select("Branch='P3B'", "Period").Select(r => Int(r["Period"])).ToArray());
            Assert.Single(dal.GetAttendanceNotPostedFaculty("19-Feb-2024", 0, c.CourseId, out err, 'D', 2).Tables[0].Rows);

            DataSet daily = dal.GetDailyAttendance(c.CourseId, c.BranchId, -1, "12-Feb-2024", "13-Feb-2024", out err);
            // Two students were present on the Monday, the first and the third; the second has no
            // P that day.
            Assert.Equal("", err); Assert.Equal(2, Int(daily.Tables[0].Select("DOAttendance='12-Feb-2024'")[0]["Present"]));

            string msg;
            // For the next Monday, Tables[1] lists the class's three students and Tables[2] holds
            // a single period, 1.
            DataSet fac = dal.GetFacultySubjectsAndStudents(co, b, s, 1, c.Faculty1, "19-Feb-2024", out msg);
            Assert.Equal("", msg); Assert.Contains(fac.Tables[0].Rows.Cast<DataRow>(), r => Int(r["SubjectId"]) == c.Maths);
            Assert.Equal(3, fac.Tables[1].Rows.Count); Assert.Equal(1, Int(fac.Tables[2].Select().Single()["Period"]));
        }

        [Fact]
        public void TheOtherAttendanceLayoutsRenderTheSameRows()
        {
            var g = new General();
            string fr = "01/02/2024", to = "29/02/2024", r = c.RollNos[2];
            // Makes the third student a hosteller, so the hostel layouts, which are asserted to
            // contain his roll number, have a row for him.
            TestDb.Exec("update tblStudents set HostelId=1, RoomNo='101' where StudentId=@p0", c.StudentIds[2]);
            // Each alternate layout is checked only for the third student's roll number or the
            // Maths short name, using short course, branch and semester labels.
            Assert.Contains(r, g.ShowClassAtendance_Old(co, b, s, 1, 0, fr, to, true, true, "C", "B", "S", "A", true, false));
            Assert.Contains(r, g.ShowHostlersClassAtendance_Old(co, b, s, 1, 0, fr, to, true, true, "C", "B", "S", "A", true, false, false, 0));
            Assert.Contains(r, g.ShowClassSubjectAtendance_Old(co, b, s, 1, c.Maths, fr, to, true, true, "C", "B", "S", "A", true));
            Assert.Contains(c.MathsShort, g.ShowStudentAttendance_Old(r, fr, to, true, true, true, false));
            Assert.Contains(r, g.ShowJNTUClassAttendance(co, b, s, 1, fr, to, "C", "B", "S"));
            Assert.Contains(r, g.ShowJNTUAClassAttendance(co, b, s, 1, fr, to, "C", "B", "S"));
            Assert.Contains(r, g.ShowHostelersJNTUClassAttendance(co, b, s, 1, fr, to, "C", "B", "S"));

            // the lab again on Monday 4 Mar, for the whole class (batch 100): student 1 present, student 3 absent
            var dal = new CAPAdminDAL();
            string[] none = new string[0];
            // Batch 100 with type L for both periods; the first student is P in both and the other
            // two are A.
            Ok(dal.SaveAttendanceByFaculty(co, b, s, 1, "04-Mar-2024", "Period3,Period4,", "LB,LB,", string.Join(",", c.RollNos) + ",", new[] { "P,P,", "A,A,", "A,A," },
                string.Join(",", c.StudentIds) + ",", "L,L,", "100,100,", c.Lab + "," + c.Lab + ",", none, none, none, none, none, none));
            // The finally block removes the March posting, so the shared fixture's counts stay as
            // the other tests expect them.
            try
            {
                // student 1's lab held: batch 1's two periods in February and the whole class's two in March
                Assert.Contains(c.RollNos[0] + "</td><td class='cellBorder'>LB" + c.Tag + "</td><td class='cellBorder'>4</td>", g.ShowJNTUClassAttendance(co, b, s, 1, fr, "31/03/2024", "C", "B", "S"));
                // The student view counts the same 4 lab periods when the range runs to the end of
                // March.
                Assert.Contains(">LB" + c.Tag + "</td><td class='cellBorder' align='center'>4</td>", g.ShowStudentAttendance(c.RollNos[0], fr, "31/03/2024", true, true, true, false));
                // February's cumulative % counts up to the end of February, not March's absence
                Assert.Contains(r + "</td><td class='cellBorder'>3</td><td class='cellBorder'>3</td><td class='cellBorder'>100.00</td><td class='cellBorder'>100.00</td>",
                    g.ShowJNTUAClassAttendance(co, b, s, 1, fr, to, "C", "B", "S"));
            }
            finally
            {
                // Deletes that one day's class attendance; the lab's held record for the day is
                // then removed directly, keyed by subject and date.
                Ok(dal.DeleteClassAttendance(co, b, s, 1, "04-Mar-2024", "04-Mar-2024", 0, 0, c.Faculty1));
                TestDb.Exec("delete from tblLabsHeld where SubjectId=@p0 and DOL='2024-03-04'", c.Lab);
            }
        }
    }
}
