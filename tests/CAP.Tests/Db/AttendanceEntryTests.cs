/*
 * Drives the class attendance data layer end to end against a test database for one class taught
 * under the TaughtClass fixture. It covers day entry, faculty posting, corrections and deletes,
 * online entry, faculty adjustments and electives, fines, exam fees, extra classes and biometric
 * import. The Day helper asks getStudentsAndPeriods for the class's periods and marks table shapes
 * and the per-class table name, then fills clones of them with given rows, so test data has the
 * columns the data layer returns. Tests pick separate dates, mostly separate months of 2024, which
 * keeps the monthly held and attended counts of one test apart from another's.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>
    /// IClassFixture shares one TaughtClass instance across every test here, so rows one test
    /// writes remain visible to the rest.
    /// </summary>
    public class AttendanceEntryTests : IClassFixture<TaughtClass>
    {
        readonly TaughtClass c;
        /// <summary>
        /// WebRequest.Begin runs before each test, since xUnit creates a new instance for every
        /// test method.
        /// </summary>
        public AttendanceEntryTests(TaughtClass c) { this.c = c; WebRequest.Begin(); }

        /// <summary>
        /// Fills a new row by column position and appends it; a null value is stored as
        /// DBNull.Value, the DataTable marker for a missing entry.
        /// </summary>
        static void Add(DataTable t, params object[] values)
        {
            DataRow r = t.NewRow();
            for (int i = 0; i < values.Length; i++) r[i] = values[i] ?? DBNull.Value;
            t.Rows.Add(r);
        }

        /// <summary>
        /// Builds a table from comma-separated names: DOL and names ending in Date become DateTime
        /// columns, all others strings, so "SubjectId,HeldDate" gives one string and one DateTime
        /// column.
        /// </summary>
        static DataTable Table(string columns)
        {
            var t = new DataTable();
            foreach (string col in columns.Split(','))
                t.Columns.Add(col, col == "DOL" || col.EndsWith("Date") ? typeof(DateTime) : typeof(string));
            return t;
        }

        static DataRow[] Rows(DataTable t) { return t.Rows.Cast<DataRow>().ToArray(); }
        /// <summary>
        /// Runs a scalar query and converts its single value to int.
        /// </summary>
        int Count(string sql, params object[] args) { return Convert.ToInt32(TestDb.Scalar(sql, args)); }

        /// <summary>The day's periods and marks tables as the entry screen gets them (their columns), with the rows given:
        /// periods: the subject of each period; marks: roll number, then a mark a period.</summary>
        DataTable[] Day(DateTime day, out string table, object[] periods, params object[][] marks)
        {
            // The weekday is DayOfWeek as an int (Sunday 0, Monday 1), so 8 Jan 2024 gives 1; the
            // date goes as dd-MMM-yyyy, and n, the out count, is not used.
            int n;
            DataSet ds = new CAPAdminDAL().getStudentsAndPeriods(c.CourseId, c.BranchId, c.SemesterId, 1, (int)day.DayOfWeek, day.ToString("dd-MMM-yyyy"), out n, out table);
            // Tables 2 and 3 of the result are the periods and marks tables; Clone copies their
            // columns without rows.
            DataTable p = ds.Tables[2].Clone(), m = ds.Tables[3].Clone();
            // A periods row is the date followed by one subject for each period, so {day, maths,
            // physics} fills the date, Period1 and Period2.
            Add(p, new object[] { day }.Concat(periods).ToArray());
            // A marks row puts the roll number first and the date second, then the marks, so
            // {roll, "P", "A"} becomes roll, date, P, A.
            foreach (object[] row in marks) Add(m, new object[] { row[0], day }.Concat(row.Skip(1)).ToArray());
            return new[] { p, m };
        }

        [Fact]
        public void AttendanceEnteredFeedsTheDayTheMonthAndTheGeneralReport()
        {
            var dal = new CAPAdminDAL();
            string table;
            // Table 0 lists the class's students, in the order the fixture's RollNos holds them.
            DataSet students = dal.getStudentsAndPeriods(c.CourseId, c.BranchId, c.SemesterId, 1, 1, "08-Jan-2024", out int periods, out table);
            Assert.Equal(c.RollNos, Rows(students.Tables[0]).Select(r => r["RollNo"].ToString()).ToArray());
            // 8 Jan 2024: roll 1 misses period 2, roll 2 misses both, and roll 3 attends both.
            var day = Day(new DateTime(2024, 1, 8), out table, new object[] { c.MathsShort, c.PhysicsShort },
                new object[] { c.RollNos[0], "P", "A" }, new object[] { c.RollNos[1], "A", "A" }, new object[] { c.RollNos[2], "P", "P" });
            // A second insert for the same date returns a message containing Duplicate.
            Assert.Equal("", dal.InsertAttendance(table, day[1], day[0], c.CourseId, c.SemesterId, "08-Jan-2024", c.BranchId, 1));
            // CheckAttendanceExisting gives 1 when the per-class table has the date and 0 when it
            // has none.
            Assert.Equal(1, dal.CheckAttendanceExisting(table, "08-Jan-2024"));
            Assert.Equal(0, dal.CheckAttendanceExisting(table, "09-Jan-2024"));
            Assert.Contains("Duplicate", dal.InsertAttendance(table, day[1], day[0], c.CourseId, c.SemesterId, "08-Jan-2024", c.BranchId, 1));

            // This read takes dd/MM/yyyy and hands back the same per-class table name; table 0
            // holds the period subjects and table 1 the marks.
            DataSet held = dal.GetStudentsDayAttendance(c.CourseId, c.BranchId, c.SemesterId, 1, "08/01/2024", out string sameTable);
            Assert.Equal(table, sameTable);
            Assert.Equal(c.MathsShort, held.Tables[0].Rows[0]["Period1"]);
            Assert.Equal("A", Rows(held.Tables[1]).Single(r => r["RollNo"].ToString() == c.RollNos[1])["Period2"]);
            // The held summary is keyed by MonthNYear as MM-yyyy, so January 2024 is '01-2024',
            // and Physics was held once.
            Assert.Equal(1, Count("SELECT ClassesHeld FROM " + table + "_AttendanceHeld WHERE MonthNYear = '01-2024' AND SubjectId = @p0", c.Physics));
            // Roll 3 was present in period 2, so one Physics class attended.
            Assert.Equal(1, Count("SELECT ClassesAttended FROM " + table + "_AttendanceAttend WHERE RollNo = @p0 AND SubjectId = @p1", c.RollNos[2], c.Physics));

            var report = new General().GetGeneralAttendanceData(c.CourseId, c.BranchId, c.SemesterId, 1, "01-Jan-2024", "31-Jan-2024", out string err);
            Assert.Equal("", err);
            // Period counts: two held each, with 1, 0 and 2 attended, as entered.
            Assert.Equal(new[] { "2/1", "2/0", "2/2" }, Rows(report).Select(r => r["DaysHeld"] + "/" + r["DaysAttended"]).ToArray());
            // the older report counts whole days: a day with an absence is not attended
            report = new General().GetGeneralAttendanceData_Old(c.CourseId, c.BranchId, c.SemesterId, 1, "01-Jan-2024", "31-Jan-2024", out err);
            // Rolls 1 and 2 each have an absence, so 0 of 1 days; roll 3 has 1 of 1.
            Assert.Equal(new[] { "1/0", "1/0", "1/1" }, Rows(report).Select(r => r["DaysHeld"] + "/" + r["DaysAttended"]).ToArray());
            // A month with no entries gives zero held days in total.
            Assert.Equal(0, Rows(new General().GetGeneralAttendanceData(c.CourseId, c.BranchId, c.SemesterId, 1, "01-Feb-2023", "28-Feb-2023", out err))
                .Sum(r => Convert.ToInt32(r["DaysHeld"])));
        }

        [Fact]
        public void FacultyPostsPeriodsLabsAndExtraClassesAndATakenPeriodIsRefused()
        {
            var dal = new CAPAdminDAL();
            // Extra Maths class on 12 Feb in period 1; its serial is then found by class and
            // dd/MM/yyyy date.
            Assert.Equal("", dal.SaveExtraClassWork(0, "12-Feb-2024", 1, c.Maths, 1, 0, 0));
            int extra = Convert.ToInt32(dal.GetExtraClassWorks(c.CourseId, c.BranchId, c.SemesterId, 1, "12/02/2024").Rows[0]["SerialNo"]);
            // Lists are comma-separated with a trailing comma; each marks string holds one
            // student's marks for each period, so "P,A," is roll 1 in periods 1 and 2.
            string rolls = string.Join(",", c.RollNos) + ",", ids = string.Join(",", c.StudentIds) + ",";
            string[] none = new string[0], ec = { extra.ToString() }, ecStudents = c.StudentIds.Select(i => i.ToString()).ToArray();
            // Periods 1 and 2 are theory ('T') for batch 0, and the extra class gets its own marks
            // P, A, P for the three students.
            Assert.Equal("", dal.SaveAttendanceByFaculty(c.CourseId, c.BranchId, c.SemesterId, 1, "12-Feb-2024", "Period1,Period2,", c.MathsShort + "," + c.MathsShort + ",",
                rolls, new[] { "P,A,", "A,A,", "P,P," }, ids, "T,T,", "0,0,", c.Maths + "," + c.Maths + ",", none, ec, ecStudents, new[] { "P", "A", "P" }, none, none));
            // Two of the three were present in the extra class, and its HeldStatus is now 1.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM tblExtraClassAttendance WHERE SerialNo = @p0 AND AttendStatus = 1", extra));
            Assert.Equal(1, Count("SELECT HeldStatus FROM tblExtraClassWork WHERE SerialNo = @p0", extra));

            // the lab of batch 1 in periods 3 and 4 of the same day: the day's row is changed; 'E' leaves a student's mark as it is
            Assert.Equal("", dal.SaveAttendanceByFaculty(c.CourseId, c.BranchId, c.SemesterId, 1, "12-Feb-2024", "Period3,Period4,", "LB,LB,",
                rolls, new[] { "P,P,", "E,E,", "E,E," }, ids, "L,L,", "1,1,", c.Lab + "," + c.Lab + ",", none, none, none, none, none, none));
            // 31 Feb does not exist, so the message starts with Invalid date of attendance.
            Assert.StartsWith("Invalid date of attendance", dal.SaveAttendanceByFaculty(c.CourseId, c.BranchId, c.SemesterId, 1, "31-Feb-2024",
                "Period1,", c.PhysicsShort + ",", rolls, new[] { "P,", "P,", "P," }, ids, "T,", "0,", c.Physics + ",", none, none, none, none, none, none));
            // Period 1 of 12 Feb already holds Maths from the first post, so posting Physics there
            // is refused with the period and date in the message.
            Assert.Equal("Already attendance posted to Period1 on 12 Feb 2024", dal.SaveAttendanceByFaculty(c.CourseId, c.BranchId, c.SemesterId, 1, "12-Feb-2024",
                "Period1,", c.PhysicsShort + ",", rolls, new[] { "P,", "P,", "P," }, ids, "T,", "0,", c.Physics + ",", none, none, none, none, none, none));
            DataSet day = dal.GetStudentsDayAttendance(c.CourseId, c.BranchId, c.SemesterId, 1, "12/02/2024", out string table);
            // Lab periods show as "-Lab-" in the day's held row, and roll 1 keeps the P from the
            // lab post in period 3.
            Assert.Equal("-Lab-", day.Tables[0].Rows[0]["Period4"]);
            Assert.Equal("P", Rows(day.Tables[1]).Single(r => r["RollNo"].ToString() == c.RollNos[0])["Period3"]);
            // The lab post also records one tblLabsHeld row for batch 1 spanning 2 periods.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblLabsHeld WHERE SubjectId = @p0 AND DOL = '2024-02-12' AND BatchId = 1 AND NoOfPeriods = 2", c.Lab));

            // Recounts February, passed as "2", from the day rows: the lab was held for 2 periods,
            // and roll 1 attended both.
            Assert.Equal("", dal.RecalculateMonthlyAttendance(c.CourseId, c.BranchId, c.SemesterId, 1, "2", 2024));
            Assert.Equal(2, Count("SELECT ClassesHeld FROM " + table + "_AttendanceHeld WHERE MonthNYear = '02-2024' AND SubjectId = @p0", c.Lab));
            Assert.Equal(2, Count("SELECT ClassesAttended FROM " + table + "_AttendanceAttend WHERE RollNo = @p0 AND SubjectId = @p1", c.RollNos[0], c.Lab));
        }

        [Fact]
        public void ADayIsSavedCorrectedAndDeleted()
        {
            var dal = new CAPAdminDAL();
            // 11 Mar 2024, both periods Physics: roll 1 present twice, roll 2 once, roll 3 never.
            var day = Day(new DateTime(2024, 3, 11), out string table, new object[] { c.PhysicsShort, c.PhysicsShort },
                new object[] { c.RollNos[0], "P", "P" }, new object[] { c.RollNos[1], "A", "P" }, new object[] { c.RollNos[2], "A", "A" });
            // One topic, covered in period 1 of unit 1 by the second faculty; SerialNo 0 marks it
            // new.
            var topics = Table("SerialNo,EmployeeId,SubjectId,SectionId,CoveredDate,Period,UnitNo,Topics,Remarks");
            Add(topics, 0, c.Faculty2, c.Physics, 1, new DateTime(2024, 3, 11), 1, 1, "Optics", null);
            // Insert mode with an empty date saves the day and the topic into the class table plus
            // _AttendancePeriods.
            Assert.Equal("", dal.SaveAttendance(day[0], day[1], table + "_AttendancePeriods", "", topics, "Insert", c.Faculty2));
            int topic = Count("SELECT SerialNo FROM tblUnitsCovered WHERE SubjectId = @p0", c.Physics);
            // For Update, the topic row carries its saved serial and new text, and roll 3 turns
            // present in period 1.
            topics.Rows[0]["SerialNo"] = topic; topics.Rows[0]["Topics"] = "Optics and lenses";
            day[1].Rows[2]["Period1"] = "P";
            // Update mode takes the date as dd/MM/yyyy and leaves one history row of type A, mode
            // U, for the faculty.
            Assert.Equal("", dal.SaveAttendance(day[0], day[1], table + "_AttendancePeriods", "11/03/2024", topics, "Update", c.Faculty2));
            Assert.Equal("Optics and lenses", TestDb.Scalar("SELECT Topics FROM tblUnitsCovered WHERE SubjectId = @p0", c.Physics));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM tblecaphistory WHERE HistoryType = 'A' AND HistoryMode = 'U' AND UserId = @p0", c.Faculty2));
            Assert.Equal(c.PhysicsShort, dal.GetDayAttendanceHeld(c.CourseId, c.BranchId, c.SemesterId, 1, "11/03/2024", out string same).Tables[0].Rows[0]["Period2"]);
            // a date that does not parse, on this instance after a read: the message comes back
            Assert.NotEqual("", dal.UpdateStudentDayAttendance(table, "not a date", day[1], c.CourseId, c.BranchId, c.SemesterId, 1, 2));

            // the held periods entered again (one now Maths), then the marks
            Assert.Equal("", dal.UpdateDayAttendanceHeld(table, "11-Mar-2024", "Insert Into " + table + "_AttendancePeriods (DOAttendance, Period1, Period2) Values ('2024-03-11', '"
                + c.MathsShort + "', '" + c.PhysicsShort + "')", 2, c.CourseId, c.BranchId, c.SemesterId, 1));
            // Roll 2 is now present in period 1, which after the held re-entry is Maths.
            day[1].Rows[1]["Period1"] = "P";
            Assert.Equal("", dal.UpdateStudentDayAttendance(table, "11-Mar-2024", day[1], c.CourseId, c.BranchId, c.SemesterId, 1, 2));
            // Maths now counts as held once in March.
            Assert.Equal(1, Count("SELECT ClassesHeld FROM " + table + "_AttendanceHeld WHERE MonthNYear = '03-2024' AND SubjectId = @p0", c.Maths));
            // Narrows to the attend rows under the latest March held serial.
            string march = " WHERE SerialNo = (SELECT MAX(SerialNo) FROM " + table + "_AttendanceHeld WHERE MonthNYear = '03-2024') AND SubjectId = @p0";
            // Rolls 1 and 3 were already present in period 1 and roll 2 now is, giving three Maths
            // rows.
            Assert.Equal(3, Count("SELECT COUNT(*) FROM " + table + "_AttendanceAttend" + march, c.Maths));

            // The roll-number overload deletes one student's attendance for the range, dropping
            // one of the three Maths rows.
            Assert.Equal("", dal.DeleteClassAttendance(c.RollNos[0], "11-Mar-2024", "11-Mar-2024", 1, c.Faculty1));
            Assert.Equal(2, Count("SELECT COUNT(*) FROM " + table + "_AttendanceAttend" + march, c.Maths));
            // With a subject given, only that subject's held row for the month goes; the day
            // stays, as the check after it shows.
            Assert.Equal("", dal.DeleteClassAttendance(c.CourseId, c.BranchId, c.SemesterId, 1, "11-Mar-2024", "11-Mar-2024", c.Physics, 0, c.Faculty1));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM " + table + "_AttendanceHeld WHERE MonthNYear = '03-2024' AND SubjectId = @p0", c.Physics));
            Assert.Equal(1, dal.CheckAttendanceExisting(table, "11-Mar-2024"));
            // Subject 0 removes the whole day.
            Assert.Equal("", dal.DeleteClassAttendance(c.CourseId, c.BranchId, c.SemesterId, 1, "11-Mar-2024", "11-Mar-2024", 0, 0, c.Faculty1));
            Assert.Equal(0, dal.CheckAttendanceExisting(table, "11-Mar-2024"));
            // Empty dates are refused with a message containing Invalid from date.
            Assert.Contains("Invalid from date", dal.DeleteClassAttendance(c.RollNos[0], "", "", 0, c.Faculty1));
        }

        [Fact]
        public void AttendanceFromTheCampusIsTakenInChangedAndExported()
        {
            var dal = new CAPAdminDAL();
            // 8 Apr 2024: Maths in period 1 and a lab in periods 2 and 3.
            var day = Day(new DateTime(2024, 4, 8), out string table, new object[] { c.MathsShort, "-Lab-", "-Lab-" },
                new object[] { c.RollNos[0], "P", "P", "P" }, new object[] { c.RollNos[1], "A", "P", "P" }, new object[] { c.RollNos[2], "P", "A", "A" });
            var labs = Table("SerialNo,DOL,SubjectId,SectionId,BatchId,NoOfPeriods,FromPeriod,ToPeriod");
            // Lab row: date, lab subject, section 1, batch 100, two periods from 2 to 3.
            Add(labs, 0, new DateTime(2024, 4, 8), c.Lab, 1, 100, 2, 2, 3);
            var electives = Table("SubjectId,HeldDate,PeriodNo,SectionId");
            // The electives table is empty, so only the day and the lab are written.
            Assert.Equal("", dal.InsertOnLineAttendance(table, day[1], day[0], labs, c.CourseId, c.SemesterId, "08-Apr-2024", c.BranchId, 1, electives));
            Assert.Equal(1, dal.CheckAttendanceExisting(table, "08-Apr-2024"));

            // taken in again: the lab was batch 1's only
            var changed = Table("SubjectId,BatchId,FromPeriod,ToPeriod,NoOfPeriods");
            // Taken in again with batch 1; the stored lab row then shows BatchId 1.
            Add(changed, c.Lab, 1, 2, 3, 2);
            // Here the date is dd/MM/yyyy and the month '04-2024'.
            Assert.Equal("", dal.UpdateOnLineAttendance(table, day[1], day[0], changed, c.CourseId, c.SemesterId, "08/04/2024", c.BranchId, 1, "04-2024", 1, 3, electives, ""));
            Assert.Equal(1, Count("SELECT BatchId FROM tblLabsHeld WHERE SubjectId = @p0 AND DOL = '2024-04-08'", c.Lab));
            // The day still has three student rows.
            Assert.Equal(3, Count("SELECT COUNT(*) FROM " + table + "_Attendance WHERE DOAttendance = '2024-04-08'"));

            // Roll 2 turns present in period 1; the export takes a date followed by a bar.
            day[1].Rows[1]["Period1"] = "P";
            Assert.Equal("", dal.ExportStudentsAttendance(c.CourseId, c.BranchId, c.SemesterId, 1, "08-Apr-2024|", day[1]));
            // After the export all three students have a Maths attend row for April, joined to the
            // held row by serial and subject.
            Assert.Equal(3, Count("SELECT COUNT(*) FROM " + table + "_AttendanceAttend a JOIN " + table + "_AttendanceHeld h ON h.SerialNo = a.SerialNo AND h.SubjectId = a.SubjectId"
                + " WHERE h.MonthNYear = '04-2024' AND a.SubjectId = @p0", c.Maths));
            // The lab counts as 2 classes held, one for each period.
            Assert.Equal(2, Count("SELECT ClassesHeld FROM " + table + "_AttendanceHeld WHERE MonthNYear = '04-2024' AND SubjectId = @p0", c.Lab));
        }

        [Fact]
        public void AnotherFacultyTakesPeriodsOfADayAndElectivesAreEntered()
        {
            var dal = new CAPAdminDAL();
            var slots = Table("SelectionId,DayId,Period,SubjectId,BatchId");
            // Day 1 (Monday) slots: Maths in period 1, Physics in period 2, batch 0.
            Add(slots, 0, 1, 1, c.Maths, 0); Add(slots, 0, 1, 2, c.Physics, 0);
            // Effective from 01-May-2024; 13 May 2024 is a Monday, so these slots apply that day.
            Assert.Equal("", dal.SaveTimeTable(0, c.CourseId, c.BranchId, c.SemesterId, slots, 0, 1, "", "01-May-2024", 2));
            DataSet before = dal.GetDetailsToFacultyAdjustments(c.CourseId, c.BranchId, c.SemesterId, 1, "13-May-2024", out int batches);
            // The class reports 2 batches.
            Assert.Equal(2, batches);
            Assert.Equal("P3 Faculty One " + c.Tag, before.Tables[0].Rows[0]["EmployeeName"]);
            DataSet online = dal.ShowStudentsToAttendanceOnLine(c.CourseId, c.BranchId, c.SemesterId, 1, "13-May-2024", out string onlineTable, out string onlineErr, c.Faculty1);
            // Period 1 is the first faculty's own (Mine 1) and period 2 is not (Mine 0); table 0
            // has the three students.
            Assert.Equal(new[] { "1/1", "2/0" }, Rows(online.Tables[1]).Select(r => r["Period"] + "/" + r["Mine"]).ToArray());
            Assert.Equal(3, online.Tables[0].Rows.Count);

            var given = Table("SerialNo,Period,SubjectId,EmployeeId");
            // Period 1 Maths goes to the second faculty; serial 0 makes a new adjustment, and "1,"
            // lists its periods.
            Add(given, 0, 1, c.Maths, c.Faculty2);
            Assert.Equal("", dal.SaveFacultyAdjustment(0, c.BranchId, c.SemesterId, 1, "13-May-2024", given, "1,", false));
            int serial = Convert.ToInt32(dal.GetDetailsToFacultyAdjustments(c.CourseId, c.BranchId, c.SemesterId, 1, "13-May-2024").Tables[1].Rows[0]["SerialNo"]);
            // The new serial appears in the whole-day listing.
            Assert.Contains(Rows(dal.ShowFacultySubjectsOnDay("13-May-2024").Tables[0]), r => Convert.ToInt32(r["SerialNo"]) == serial);
            // The second faculty now holds periods 1 and 2 that day.
            Assert.Equal(new[] { 1, 2 }, Rows(dal.ShowFacultySubjectsOnDay(c.BranchId, c.SemesterId, 1, "13-May-2024", c.Faculty2, out string msg).Tables[0])
                .Select(r => Convert.ToInt32(r["Period"])).ToArray());
            DataSet one = dal.ShowFacultySubjectsOnDay(c.BranchId, c.SemesterId, 1, "13-May-2024", c.Faculty1, out msg, out string table);
            // Having given period 1 away, the first faculty has no rows in table 0; table 1 has
            // three.
            Assert.Equal(0, one.Tables[0].Rows.Count);
            Assert.Equal(3, one.Tables[1].Rows.Count);
            // The second faculty's substitute view shows the one taken period.
            Assert.Single(Rows(dal.ShowFacultySubstituteSubjectsOnDay(c.BranchId, c.SemesterId, 1, "13-May-2024", c.Faculty2, out msg, out table).Tables[0]));

            // The edit keeps the first row under its serial and adds period 2 Physics for the
            // first faculty.
            given.Rows[0]["SerialNo"] = serial;
            Add(given, serial, 2, c.Physics, c.Faculty1);
            Assert.Equal("", dal.SaveFacultyAdjustment(serial, c.BranchId, c.SemesterId, 1, "13-May-2024", given, "1,2,", false));
            Assert.Equal(2, dal.GetDetailsToFacultyAdjustments(c.CourseId, c.BranchId, c.SemesterId, 1, "13-May-2024").Tables[1].Rows.Count);
            // Deleting the adjustment leaves none for the day.
            Assert.Equal("", dal.DeleteFacultyAdjustment(serial, false));
            Assert.Equal(0, dal.GetDetailsToFacultyAdjustments(c.CourseId, c.BranchId, c.SemesterId, 1, "13-May-2024").Tables[1].Rows.Count);

            // Physics taught as an elective (type Z): its sections' slots that day, then the elective's attendance
            TestDb.Exec("UPDATE tblSubjects SET SubjectType = 'Z' WHERE SubjectId = @p0", c.Physics);
            DataSet elective = dal.ShowFacultyElectiveSubjectsOnDay(c.CourseId, c.BranchId, c.SemesterId, "13-May-2024", c.Faculty2, out msg, out table);
            // With Physics set to type Z, the second faculty's elective view lists it.
            Assert.Equal(c.Physics, Convert.ToInt32(elective.Tables[0].Rows[0]["SubjectId"]));
            // Period 1 is '-' and period 2 '-SPZ-'; only roll 1 has marks, with null in period 1
            // stored as DBNull.
            var day = Day(new DateTime(2024, 5, 13), out table, new object[] { "-", "-SPZ-" }, new object[] { c.RollNos[0], null, "P" });
            var topics = Table("SerialNo,EmployeeId,SubjectId,SectionId,CoveredDate,Period,UnitNo,Topics,Remarks");
            // One array entry per section: the first call saves with an empty date, and the
            // second, with a dd/MM/yyyy date, saves it again, leaving one day row.
            Assert.Equal("", dal.SaveElectiveAttendance(new[] { day[0] }, new[] { day[1] }, new[] { table + "_AttendancePeriods" }, "", new[] { topics }, new[] { 1 }));
            Assert.Equal("", dal.SaveElectiveAttendance(new[] { day[0] }, new[] { day[1] }, new[] { table + "_AttendancePeriods" }, "13/05/2024", new[] { topics }, new[] { 1 }));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM " + table + "_Attendance WHERE DOAttendance = '2024-05-13'"));
            // Restores type T so other tests on the shared fixture see Physics as before.
            TestDb.Exec("UPDATE tblSubjects SET SubjectType = 'T' WHERE SubjectId = @p0", c.Physics);
        }

        [Fact]
        public void AbsenteesAreFinedAndTheFinesPaid()
        {
            var dal = new CAPAdminDAL();
            // Settings 10, 5 and 50: the absentee read returns 10 as the fine and 5 as the due
            // day, and 50 appears as the late fine.
            Assert.Equal("", dal.UpdateAttendanceFine(10, 5, 50));
            var day = Day(new DateTime(2024, 6, 3), out string table, new object[] { c.MathsShort },
                new object[] { c.RollNos[0], "P" }, new object[] { c.RollNos[1], "A" }, new object[] { c.RollNos[2], "P" });
            // One Maths period on 3 Jun 2024, with only roll 2 absent.
            Assert.Equal("", dal.InsertAttendance(table, day[1], day[0], c.CourseId, c.SemesterId, "03-Jun-2024", c.BranchId, 1));

            // Month 6 of 2024 with its short name Jun; table 0 lists the unfined absentees, here
            // only roll 2.
            DataSet absent = dal.GetAbsenteesOnDay(c.CourseId, c.BranchId, c.SemesterId, 1, 6, 2024, out double fine, out string err, "Jun", out int dueDay);
            Assert.Equal("", err);
            Assert.Equal(10, fine);
            Assert.Equal(5, dueDay);
            DataRow r = Rows(absent.Tables[0]).Single();
            Assert.Equal(c.RollNos[1], r["RollNo"]);
            var fines = Table("StudentId,MonthNYear,AbsentDays,FineAmount,LateFine,DOP,ReceiptNo");
            // The fine row copies the computed days and amount, with no late fine, payment date or
            // receipt yet.
            Add(fines, c.StudentIds[1], "Jun-2024", r["AbsentDays"], r["FineAmount"], 0, null, null);
            // Once the fine is saved, the absentee shows in table 1 of the next read.
            Assert.Equal("", dal.SaveStudentAttendanceFines(fines, c.StudentIds[1] + ","));
            Assert.Single(Rows(dal.GetAbsenteesOnDay(c.CourseId, c.BranchId, c.SemesterId, 1, 6, 2024, out fine, out err, "Jun", out dueDay).Tables[1]));

            // The fine now due carries a LateFine of 50.
            DataRow due = Rows(dal.GetStudentAttendanceFine(c.RollNos[1], out err).Tables[1]).Single();
            Assert.Equal(50, Convert.ToInt32(due["LateFine"]));
            // The receipt for "Jun-2024," totals 60, the 10 fine plus the 50 late fine, and its
            // number comes back through the out parameter.
            Assert.Equal("", dal.SaveAttendanceFineReceipt(c.RollNos[1], "Jun-2024,", c.StudentIds[1], out int receipt, 60, "50-", 1));
            Assert.True(receipt > 0);
            Assert.Equal(0, dal.GetStudentAttendanceFine(c.RollNos[1], out err).Tables[1].Rows.Count);
            // Over a wide range the report finds the receipt, whose fine and late fine add up to
            // 60.
            DataRow paid = Rows(dal.ShowAttendanceFineReport("01-Jan-2000", "31-Dec-2099")).Single(x => Convert.ToInt32(x["ReceiptNo"]) == receipt);
            Assert.Equal(10 + 50, Convert.ToInt32(paid["FineAmount"]) + Convert.ToInt32(paid["LateFine"]));
            // An unknown roll number is reported through err.
            dal.GetStudentAttendanceFine("NO" + c.Tag, out err);
            Assert.Contains("Invalid Roll No", err);
        }

        [Fact]
        public void AnExamFeeOwedIsShownAndTakenOnAReceipt()
        {
            var dal = new CAPAdminDAL();
            // 750 owed for the semester, inserted directly; after the receipt nothing is owed.
            TestDb.Exec("INSERT INTO tblExamRegistrationAmount (StudentId, SemesterId, Amount) VALUES (@p0, @p1, 750)", c.StudentIds[0], c.SemesterId);
            Assert.Equal(750, Convert.ToInt32(Rows(dal.GetStudentExamFees(c.RollNos[0])).Single()["Amount"]));
            // The semester list ends with a comma, and the receipt number comes back as a string.
            Assert.Equal("", dal.SaveExamFeeReceipt(c.StudentIds[0], c.SemesterId + ",", "10-Jun-2024", c.RollNos[0], 750, out string receipt, 1));
            Assert.NotEqual("", receipt);
            Assert.Equal(0, dal.GetStudentExamFees(c.RollNos[0]).Rows.Count);
        }

        [Fact]
        public void SubstitutesExtraClassesAndBiometricDaysAreKept()
        {
            var dal = new CAPAdminDAL();

            var subs = Table("StudentId,SubjectId,SubstituteSubjectId");
            // Roll 3 takes Maths in place of Physics; saving twice, each time after the delete
            // statement, still leaves one row.
            Add(subs, c.StudentIds[2], c.Physics, c.Maths);
            Assert.Equal("", dal.SaveStudentsSubstituteSubjects("Delete From tblsubstitutesubjects Where StudentId=" + c.StudentIds[2], subs));
            Assert.Equal("", dal.SaveStudentsSubstituteSubjects("Delete From tblsubstitutesubjects Where StudentId=" + c.StudentIds[2], subs));
            DataSet ds = dal.GetStudentsForSubjectSubstitute(c.CourseId, c.BranchId, c.SemesterId);
            Assert.Equal(c.MathsShort, Rows(ds.Tables[2]).Single()["SubstituteShortForm"]);

            // Extra lab class on 14 Jun; the same inputs again are refused as Duplicate.
            Assert.Equal("", dal.SaveExtraClassWork(0, "14-Jun-2024", 1, c.Lab, 2, 1, 2));
            int extra = Convert.ToInt32(dal.GetExtraClassWorkReport("14/06/2024").Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["SubjectId"]) == c.Lab)["SerialNo"]);
            Assert.Contains("Duplicate", dal.SaveExtraClassWork(0, "14-Jun-2024", 1, c.Lab, 2, 1, 2));
            // A nonzero serial edits that class, moving it to 15 Jun with 3 periods.
            Assert.Equal("", dal.SaveExtraClassWork(extra, "15-Jun-2024", 1, c.Lab, 3, 1, 2));
            Assert.Equal(3, Convert.ToInt32(dal.GetExtraClassWorks(c.CourseId, c.BranchId, c.SemesterId, 1, "15/06/2024").Rows[0]["NoOfPeriods"]));
            Assert.Equal("", dal.DeleteExtraClassWork(extra));
            Assert.Equal(0, dal.GetExtraClassWorks(c.CourseId, c.BranchId, c.SemesterId, 1, "15/06/2024").Rows.Count);

            // The device id is 9 plus the tag without its first character; the punch rows need it
            // to parse as an int.
            string device = "9" + c.Tag.Substring(1);
            TestDb.Exec("UPDATE tblEmployees SET DeviceId = @p0 WHERE EmployeeId = @p1", device, c.Faculty1);
            // Two punches on 10 Jun 2024 for that device.
            TestDb.Exec("INSERT INTO Checkinout (USERID, CHECKTIME) VALUES (@p0, '2024-06-10 09:05:00'), (@p0, '2024-06-10 16:55:00')", Convert.ToInt32(device));
            // The export counts both punches under the employee whose DeviceId matches.
            Assert.Equal("", dal.ExportBioAttendance("10-Jun-2024", "10-Jun-2024"));
            Assert.Equal(2, Count("SELECT Punches FROM tblBioAttendance WHERE EmployeeId = @p0 AND AttendanceDate = '2024-06-10'", c.Faculty1));
            // Only the raw punches are removed; the exported row stays.
            TestDb.Exec("DELETE FROM Checkinout WHERE USERID = @p0", Convert.ToInt32(device));
        }
    }
}
