/*
 * Exercises the data layer's attendance reports and its saving of month totals against a live
 * database. Each test builds a class and marks two January days through MarkTwoDays, then checks
 * counts that follow from those marks. Day-wise marks live in the class's own tables, named by the
 * prefix read from tblClassTables. _AttendancePeriods holds each period's subject and _Attendance
 * each student's P or A, while month totals go to _AttendanceHeld and _AttendanceAttend under a
 * serial number. The second test's steps depend on their order, since each save, resave and delete
 * is checked against what the step before left.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    public class AttendanceTotalsTests
    {
        /// <summary>The class's attendance tables (CreateAttendanceTables) with two days marked: 06-Jan-2025 periods 1, 2 Maths;
        /// 07-Jan-2025 period 1 Maths, period 2 the lab. Student 1 present throughout, student 2 only in the second period of the 6th.</summary>
        static string MarkTwoDays(TwoYearClass c)
        {
            TwoYearClass.Assert(new CAPAdminDAL().CreateAttendanceTables(c.CourseId, c.BranchId, c.Sem1, 1));
            // The per-class table prefix is read back rather than built, so every later insert
            // uses whatever name CreateAttendanceTables recorded for this branch and semester.
            string t = TestDb.Table("select TableName from tblClassTables where BranchId=@p0 and SemesterId=@p1", c.BranchId, c.Sem1).Rows[0][0].ToString();
            // Subject codes are M or L followed by the first three characters of the class tag.
            // The reports echo these codes, as the Period1 check below relies on.
            string m = "M" + c.Tag.Substring(0, 3), l = "L" + c.Tag.Substring(0, 3);
            // Marks three Maths periods (two on the 6th, one on the 7th) and one lab period, the
            // totals every check below is derived from.
            TestDb.Exec("insert into " + t + "_AttendancePeriods (DOAttendance, Period1, Period2) values ('2025-01-06', @p0, @p0), ('2025-01-07', @p0, @p1)", m, l);
            // Four marks per student: the first is present in all four periods and the second in
            // one, so their percentages come to 100 and 25.
            TestDb.Exec("insert into " + t + "_Attendance (RollNo, DOAttendance, Period1, Period2) values (@p0, '2025-01-06', 'P', 'P'), (@p0, '2025-01-07', 'P', 'P')," +
                " (@p1, '2025-01-06', 'A', 'P'), (@p1, '2025-01-07', 'A', 'A')", c.RollNos[0], c.RollNos[1]);
            return t;
        }

        [Fact]
        public void DayAttendance_StudentClassAndSubjectReports()
        {
            using (var c = new TwoYearClass())
            {
                MarkTwoDays(c);
                var dal = new CAPAdminDAL();
                string r0 = c.RollNos[0], r1 = c.RollNos[1];

                // Period1 of the 6th reads code:mark, here Maths with A, and Attended counts the
                // one P that day.
                DataTable days = dal.GetStudentAttendance(r1, "01-Jan-2025", "31-Jan-2025", out string name, out string course, out string sem, out string branch);
                Assert.Equal(new[] { "06-Jan-2025", "07-Jan-2025" }, days.Rows.Cast<DataRow>().Select(r => r["DOA"].ToString()).ToArray());
                Assert.Equal("M" + c.Tag.Substring(0, 3) + ":A", days.Rows[0]["Period1"]);
                Assert.Equal(1, Convert.ToInt32(days.Rows[0]["Attended"]));
                Assert.Equal(("Student B " + c.Tag, c.Course, "Branch " + c.Tag), (name, course, branch));
                Assert.NotEqual("", sem);

                DataSet all = dal.GetAllStudentsAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "01-Jan-2025", "31-Jan-2025", c.Course, "B" + c.Tag);
                // Held 3 is the three Maths periods. Student 1's 4 is every period marked, and
                // student 2's 25.0 is 1 of 4.
                Assert.Equal(3, Convert.ToInt32(TestDb.Row(all.Tables[1], "SubjectId", c.Sub1)["Held"]));
                Assert.Equal(4, Convert.ToInt32(TestDb.Row(all.Tables[2], "RollNo", r0)["Attended"]));
                Assert.Equal(25.0, Convert.ToDouble(TestDb.Row(all.Tables[2], "RollNo", r1)["Percentage"]));

                // Only the 6th and 7th carry marks in this week, giving two working days and one
                // row per student.
                DataTable master = dal.ShowStudentMasterAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "06-Jan-2025", "12-Jan-2025", 7, out int working);
                Assert.Equal(2, working);
                Assert.Equal(2, master.Rows.Count);

                DataTable shortage = dal.ShowShortageAttendance(c.CourseId, c.BranchId, c.Sem1, 1).Tables[0];
                // Only student 2, at 25 percent, is listed as short.
                Assert.Equal(new[] { r1 }, shortage.Rows.Cast<DataRow>().Select(r => r["RollNo"].ToString()).ToArray());

                DataSet cls = dal.ShowClassAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "01-Jan-2025", "31-Jan-2025", out int batches);
                Assert.Equal(1, batches);
                Assert.Equal(2, cls.Tables[0].Rows.Count);
                DataSet sub = dal.ShowSubjectAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "01-Jan-2025", "31-Jan-2025", c.Sub1, out batches);
                // Student 2 attended 1 of the 3 Maths periods.
                Assert.Equal((3, 1), (Convert.ToInt32(TestDb.Row(sub.Tables[2], "RollNo", r1)["Held"]), Convert.ToInt32(TestDb.Row(sub.Tables[2], "RollNo", r1)["Attended"])));

                // Limited to the 6th, Maths was held twice.
                DataSet st = dal.ShowStudentAttendance(r0, "06-Jan-2025", "06-Jan-2025");
                Assert.Equal(2, Convert.ToInt32(TestDb.Row(st.Tables[1], "SubjectId", c.Sub1)["Held"]));
                // A month given as MM-yyyy covers January. Student 2 missed the single lab period,
                // so Sub2's attended count is 0.
                st = dal.ShowStudentAttendance(r1, "01-2025");
                Assert.Equal(1, Convert.ToInt32(TestDb.Row(st.Tables[1], "SubjectId", c.Sub1)["Attended"]));
                Assert.Equal(0, Convert.ToInt32(TestDb.Row(st.Tables[1], "SubjectId", c.Sub2)["Attended"]));
                // The true flag adds a third table, here with four rows, as many as the periods
                // this student was marked for; false leaves two tables.
                Assert.Equal(4, dal.ShowStudentAttendance(r1, "01-2025", true).Tables[2].Rows.Count);
                Assert.Equal(2, dal.ShowStudentAttendance(r1, "01-2025", false).Tables.Count);
                // February has no marks yet, so no subject shows a held class.
                Assert.DoesNotContain(dal.ShowStudentAttendance(r1, "02-2025").Tables[1].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["Held"]) > 0);

                // Student 1 was present in January's one lab period.
                DataSet month = dal.ShowSubjectAttendance(c.Sub2, 1, "01-2025");
                Assert.Equal(1, Convert.ToInt32(TestDb.Row(month.Tables[1], "RollNo", r0)["Attended"]));
                // The day-range overload returns 3 rows in its first table and 6 in its second,
                // counts that match the three Maths periods and those periods for each of the two
                // students.
                DataSet onDay = dal.ShowSubjectAttendance(c.CourseId, c.BranchId, c.Sem1, 1, c.Sub1, "06-Jan-2025", "07-Jan-2025");
                Assert.Equal(3, onDay.Tables[0].Rows.Count);
                Assert.Equal(6, onDay.Tables[1].Rows.Count);
            }
        }

        /// <summary>
        /// Builds an empty DataTable with the given column names and types, the shape handed to
        /// SaveMonthAttendance and SaveCumulativeAttendance.
        /// </summary>
        static DataTable Cols(params (string, Type)[] cols)
        {
            var dt = new DataTable();
            foreach (var (n, t) in cols) dt.Columns.Add(n, t);
            return dt;
        }

        [Fact]
        public void MonthTotals_SavedAsMonth_AndAsCumulative_ThenRemoved()
        {
            using (var c = new TwoYearClass())
            {
                string t = MarkTwoDays(c);
                var dal = new CAPAdminDAL();
                string r0 = c.RollNos[0], r1 = c.RollNos[1];

                // February entered as totals: Maths held 20, student 1 attended 18, student 2 (a lateral entry: 12 held for him) 10
                var held = Cols(("SerialNo", typeof(int)), ("MonthNYear", typeof(string)), ("SubjectId", typeof(int)), ("ClassesHeld", typeof(int)));
                var att = Cols(("SerialNo", typeof(int)), ("RollNo", typeof(string)), ("SubjectId", typeof(int)), ("ClassesAttended", typeof(int)));
                var labs = Cols(("SerialNo", typeof(int)), ("DOL", typeof(DateTime)), ("SubjectId", typeof(int)), ("SectionId", typeof(int)), ("BatchId", typeof(int)),
                    ("NoOfPeriods", typeof(int)), ("FromPeriod", typeof(int)), ("ToPeriod", typeof(int)));
                var lateral = Cols(("RefNo", typeof(int)), ("RollNo", typeof(string)), ("SubjectId", typeof(int)), ("ClassesHeld", typeof(int)));
                // Serial 0 in the rows and in the serial argument marks a first save, against the
                // existing serial used for the resave below.
                held.Rows.Add(0, "02-2025", c.Sub1, 20);
                att.Rows.Add(0, r0, c.Sub1, 18); att.Rows.Add(0, r1, c.Sub1, 10);
                // One lab for Sub2 on 4 Feb: section 1, batch 100, 3 periods, periods 5 to 7.
                labs.Rows.Add(0, new DateTime(2025, 2, 4), c.Sub2, 1, 100, 3, 5, 7);
                lateral.Rows.Add(0, r1, c.Sub1, 12);
                // An empty string means success. Student 2's held count then reads 12, from the
                // lateral row, instead of the class's 20.
                Assert.Equal("", dal.SaveMonthAttendance(held, att, labs, t, lateral, 0, c.Sub2.ToString(), 1, 100, 2, 2025));
                DataTable feb = dal.ShowStudentAttendance(r1, "02-2025").Tables[1];
                Assert.Equal((12, 10), (Convert.ToInt32(TestDb.Row(feb, "SubjectId", c.Sub1)["Held"]), Convert.ToInt32(TestDb.Row(feb, "SubjectId", c.Sub1)["Attended"])));
                Assert.Equal(1, TestDb.Int("select count(*) from tblLabsHeld where SubjectId=@p0", c.Sub2));

                // saved again under its serial: replaced
                int serial = TestDb.Int("select max(SerialNo) from " + t + "_AttendanceHeld");
                // Every held and attended row takes the saved serial, and student 1's figure
                // changes from 18 to 15, so the resave can be told from the first.
                foreach (DataTable d in new[] { held, att }) foreach (DataRow r in d.Rows) r["SerialNo"] = serial;
                att.Rows[0]["ClassesAttended"] = 15;
                lateral.Rows[0]["RefNo"] = serial;
                // labs.Clone() copies the columns but no rows, so the lab saved before is gone
                // afterwards, and the lateral row stays single rather than doubling.
                Assert.Equal("", dal.SaveMonthAttendance(held, att, labs.Clone(), t, lateral, serial, c.Sub2.ToString(), 1, 100, 2, 2025));
                Assert.Equal(15, Convert.ToInt32(TestDb.Row(dal.ShowStudentAttendance(r0, "02-2025").Tables[1], "SubjectId", c.Sub1)["Attended"]));
                Assert.Equal(0, TestDb.Int("select count(*) from tblLabsHeld where SubjectId=@p0", c.Sub2));
                Assert.Equal(1, TestDb.Int("select count(*) from tblLateralAttendanceHeld where RefNo=@p0 and RollNo=@p1", serial, r1));

                // March entered cumulatively, twice: the second replaces the first
                for (int i = 0; i < 2; i++)
                {
                    var h = Cols(("SerialNo", typeof(int)), ("SubjectId", typeof(int)), ("ClassesHeld", typeof(int)));
                    var a = Cols(("SerialNo", typeof(int)), ("RollNo", typeof(string)), ("SubjectId", typeof(int)), ("ClassesAttended", typeof(int)));
                    // Held is 10 both times and attended is 9 then 8, so reading 8 shows the
                    // second save replaced the first.
                    h.Rows.Add(0, c.Sub1, 10); a.Rows.Add(0, r0, c.Sub1, 9 - i);
                    Assert.Equal("", dal.SaveCumulativeAttendance(c.CourseId, c.BranchId, c.Sem1, 1, 0, 3, 2025, "01-Mar-2025", "31-Mar-2025", h, a, lateral.Clone()));
                }
                DataTable mar = dal.ShowStudentAttendance(r0, "01-Mar-2025", "31-Mar-2025").Tables[1];
                Assert.Equal((10, 8), (Convert.ToInt32(TestDb.Row(mar, "SubjectId", c.Sub1)["Held"]), Convert.ToInt32(TestDb.Row(mar, "SubjectId", c.Sub1)["Attended"])));
                // Student 2 has no March row, so his attended count reads 0.
                Assert.Equal(0, Convert.ToInt32(TestDb.Row(dal.ShowStudentAttendance(r1, "03-2025").Tables[1], "SubjectId", c.Sub1)["Attended"]));

                // the month's attendance taken away: March's totals; January's with its days
                Assert.Equal("", dal.DeleteMonthAttendance(c.CourseId, c.BranchId, c.Sem1, 1, 3, 2025, "03-2025", false));
                // After March's totals are deleted with the flag false, its held count reads 0.
                Assert.Equal(0, Convert.ToInt32(TestDb.Row(dal.ShowStudentAttendance(r0, "03-2025").Tables[1], "SubjectId", c.Sub1)["Held"]));
                // With the flag true, January's day-wise marks go too, leaving no days for student
                // 1, while February's resaved 15 remains.
                Assert.Equal("", dal.DeleteMonthAttendance(c.CourseId, c.BranchId, c.Sem1, 1, 1, 2025, "01-2025", true));
                Assert.Empty(dal.GetStudentAttendance(r0, "01-Jan-2025", "31-Jan-2025", out _, out _, out _, out _).Rows);
                Assert.Equal(15, Convert.ToInt32(TestDb.Row(dal.ShowStudentAttendance(r0, "02-2025").Tables[1], "SubjectId", c.Sub1)["Attended"]));
            }
        }

        // uspGetPastAttendance stands in CAPAdminDAL.InternalMarks.sql; these calls also send @NoOfBatches (output), @Category and @Scholarship
        [Fact]
        public void MonthlyAttendanceReport_OfAMonthEnteredAsTotals()
        {
            using (var c = new TwoYearClass())
            {
                string t = MarkTwoDays(c);
                // Serial 90 enters February directly as totals: Maths held 20, student 1 attended
                // 18.
                TestDb.Exec("insert into " + t + "_AttendanceHeld (SerialNo, MonthNYear, SubjectId, ClassesHeld) values (90, '02-2025', @p0, 20)", c.Sub1);
                TestDb.Exec("insert into " + t + "_AttendanceAttend (SerialNo, RollNo, SubjectId, ClassesAttended) values (90, @p0, @p1, 18)", c.RollNos[0], c.Sub1);
                var dal = new CAPAdminDAL();
                DataSet ds = dal.ShowMonthlyAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "02-2025", out int batches);
                Assert.Equal(1, batches);
                Assert.Equal(18, Convert.ToInt32(ds.Tables[0].Rows[0]["ClassesAttended"]));
                // The overload with a category and a true flag is only checked to return tables.
                ds = dal.ShowMonthlyAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "02-2025", out batches, "BC", true);
                Assert.NotEmpty(ds.Tables);
            }
        }
    }
}
