/*
 * Exercises the admin data layer's exam functions against a live database, using the course,
 * semesters, subjects, students and roll numbers of the shared ExamClass fixture. Each test saves
 * through one call, reads the result back through the matching read calls, then edits or deletes
 * and checks again. SetDueDatesAndFees resets due dates and fees and clears registrations, so the
 * registration tests that call it first start with no student registered. xUnit shares one
 * ExamClass instance across these tests, so rows one test leaves can reach another; several tests
 * clear their tables before they save.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Exam time tables, exam months, due dates and fees, and the students' exam registrations.</summary>
    public class ExamRegistrationTests : IClassFixture<ExamClass>
    {
        readonly ExamClass c;
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so Begin runs before each test.
        /// </summary>
        public ExamRegistrationTests(ExamClass c) { this.c = c; WebRequest.Begin(); }

        /// <summary>
        /// Builds the subject table that InsertUpdateExamsSchedule takes, with one row per id and
        /// SerialNo 0 on each. Repeated ids are kept as given, and the duplicate check tested later
        /// relies on that.
        /// </summary>
        static DataTable Subjects(params int[] ids)
        {
            var dt = new DataTable();
            dt.Columns.Add("SerialNo", typeof(int)); dt.Columns.Add("SubjectId", typeof(int));
            foreach (int id in ids) dt.Rows.Add(0, id);
            return dt;
        }

        [Fact]
        public void InternalExamTimeTableIsKept()
        {
            var dal = new CAPAdminDAL();
            // Besides the subjects of the course and semester, the out value holds the
            // comma-separated ids already scheduled in this exact slot. Before any save it is
            // empty, while the table already has the branch's 4 subjects.
            DataTable subjects = dal.GetSubjectsForExamSchedule(c.CourseId, c.Sem1, c.Mid1, "10/03/2024", "10:00 AM", "12:00 PM", out string ids);
            Assert.Equal(4, subjects.Select("BranchId=" + c.BranchId).Length);
            Assert.Equal("", ids);
            // Serial 0 creates a new slot. The ids read back right after come out in the order
            // saved, "T1,T2".
            TestDb.Ok(dal.InsertUpdateExamsSchedule(0, c.Mid1, "10/03/2024", "10:00 AM", "12:00 PM", "", Subjects(c.T1, c.T2)));
            dal.GetSubjectsForExamSchedule(c.CourseId, c.Sem1, c.Mid1, "10/03/2024", "10:00 AM", "12:00 PM", out ids);
            Assert.Equal(c.T1 + "," + c.T2, ids);
            DataTable slot = dal.GetExamSchedule(c.Mid1, "10/03/2024", "10:00 AM", "12:00 PM", "");
            // Single() proves the save made exactly one slot for the exam. Its serial is kept for
            // the update and the delete further down.
            int serial = Convert.ToInt32(slot.Rows.Cast<DataRow>().Single()["SerialNo"]);
            // The date goes in day first and comes back as dd-MMM-yyyy, so "10/03/2024" reads as
            // "10-Mar-2024".
            Assert.Equal("10-Mar-2024", slot.Rows[0]["ExamDate"]);
            Assert.Equal(2, dal.GetExamScheduleReport(c.Mid1, c.Sem1, "").Tables[0].Rows.Count);
            Assert.Equal(2, dal.GetExamScheduleDetails(c.Mid1, c.Sem1, "", c.BranchId).Rows.Count);
            // Table 0 carries the exam's name and table 1 holds one row per scheduled subject, 2
            // here.
            DataSet mine = dal.GetExamScheduleByRollNo(c.Rolls[0], c.Mid1);
            Assert.Equal("Mid1 " + c.Sfx, mine.Tables[0].Rows[0]["ExamName"]);
            Assert.Equal(2, mine.Tables[1].Rows.Count);

            // The same subject twice in one slot is refused with a non-empty message.
            Assert.NotEqual("", dal.InsertUpdateExamsSchedule(serial, c.Mid1, "11/03/2024", "10:00 AM", "12:00 PM", "", Subjects(c.T1, c.T1)));
            // An update by serial replaces both the date and the whole subject list. Afterwards
            // the slot holds T1 alone on 11 Mar.
            TestDb.Ok(dal.InsertUpdateExamsSchedule(serial, c.Mid1, "11/03/2024", "10:00 AM", "12:00 PM", "", Subjects(c.T1)));
            // Empty date and time strings filter nothing, so the slot is found after its date has
            // moved.
            slot = dal.GetExamSchedule(c.Mid1, "", "", "", "");
            Assert.Equal("11-Mar-2024", slot.Rows.Cast<DataRow>().Single()["ExamDate"]);
            Assert.Equal(c.T1.ToString(), slot.Rows[0]["SubjectIds"]);
            TestDb.Ok(dal.DeleteExamSchedule(serial));
            Assert.Empty(dal.GetExamSchedule(c.Mid1, "", "", "", "").Rows);
        }

        [Fact]
        public void ExternalExamTimeTableOfAClassIsReplacedWhenSavedAgain()
        {
            var dal = new CAPAdminDAL();
            // In the external time table each subject carries its own day-first date and its own
            // times.
            var dt = TestDb.Tbl("SubjectId,ExamDate,FromTime,ToTime");
            dt.Rows.Add(c.T1, "20/04/2024", "10:00 AM", "01:00 PM"); dt.Rows.Add(c.T2, "22/04/2024", "10:00 AM", "01:00 PM");
            dt.Rows.Add(c.L1, "22/04/2024", "10:00 AM", "01:00 PM");
            // The last two arguments are the month and year, 4 and 2024. A read for month 5 sees
            // none of these rows.
            TestDb.Ok(dal.InsertExamSchedule(c.BranchId, c.Sem1, 0, 1, c.Regulation, dt, 4, 2024));
            Assert.Equal(3, dal.GetExamScheduleDetails(0, c.Sem1, "", c.BranchId, 4, 2024).Rows.Count);
            Assert.Empty(dal.GetExamScheduleDetails(0, c.Sem1, "", c.BranchId, 5, 2024).Rows);
            // 20/04/2024 falls on a Saturday, and it is the earliest date saved.
            Assert.Equal("Saturday", dal.GetExamScheduleByRollNo(c.Rolls[1], 0).Tables[1].Rows[0]["ExamDay"]);
            dt.Rows.RemoveAt(2);
            // Saving again for the same class, semester and month replaces the earlier rows
            // instead of adding to them, so 3 rows become 2.
            TestDb.Ok(dal.InsertExamSchedule(c.BranchId, c.Sem1, 0, 1, c.Regulation, dt, 4, 2024));
            Assert.Equal(2, dal.GetExamScheduleDetails(0, c.Sem1, "", c.BranchId, 4, 2024).Rows.Count);
            dt.Rows[0]["ExamDate"] = "not a date";
            // One bad date makes the call return a message. The 2 stored rows stay as they were,
            // so no part of the failed save is kept.
            Assert.StartsWith("Invalid exam date", dal.InsertExamSchedule(c.BranchId, c.Sem1, 0, 1, c.Regulation, dt, 4, 2024));
            Assert.Equal(2, dal.GetExamScheduleDetails(0, c.Sem1, "", c.BranchId, 4, 2024).Rows.Count);
        }

        [Fact]
        public void ExamMonthsDueDatesAndFeesAreKept()
        {
            var dal = new CAPAdminDAL();
            var months = new DataTable();
            months.Columns.Add("SemesterId", typeof(int)); months.Columns.Add("ExamMonth", typeof(int));
            months.Rows.Add(c.Sem2, 11);
            // The delete statement passed in clears Sem2's month row, so the single new row
            // replaces it when the test runs again.
            TestDb.Ok(dal.SaveExamMonth("delete from tblExamsMonths where SemesterId=" + c.Sem2, months));
            Assert.Equal(8, dal.GetExamsMonth(c.CourseId).Rows.Count);
            // Month number 11 is read back as the name "Nov".
            Assert.Equal("Nov", dal.GetExamsMonthBySemester(c.Sem2).Rows.Cast<DataRow>().Single()["MonthName"]);
            TestDb.Ok(dal.DeleteExamMonth(c.Sem2));
            // After the delete the semester still yields a row, with ExamMonth null.
            Assert.Equal(DBNull.Value, dal.GetExamsMonthBySemester(c.Sem2).Rows[0]["ExamMonth"]);

            Assert.Equal(2, SetDueDatesAndFees());
            // Row 1 is the later due date, 20 Mar, which carries the fine of 100.
            Assert.Equal("20-Mar-2024", dal.GetExamDueDateAndFine(c.CourseId, c.Year1).Rows[1]["DueDate"]);
            // SetDueDatesAndFees already saved a regular fee for branch 0 and Sem1. A second one
            // for the same key gets this exact message.
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateExamFee(0, c.CourseId, 0, c.Sem1, 'R', 1000, 0, 0));
            // A subject range from 4 to 1 is refused.
            Assert.StartsWith("From No. must not exceed To No.", dal.InsertUpdateExamFee(0, c.CourseId, c.BranchId, c.Sem1, 'S', 500, 4, 1));
            DataTable fees = dal.GetExamFee(c.CourseId, 'S', c.BranchId, c.Sem1);
            int serial = Convert.ToInt32(fees.Rows.Cast<DataRow>().Single()["SerialNo"]);
            // Updating by serial changes the amount from 300 to 350. The range is still 1 to 3.
            TestDb.Ok(dal.InsertUpdateExamFee(serial, c.CourseId, c.BranchId, c.Sem1, 'S', 350, 1, 3));
            Assert.Equal(350.0, Convert.ToDouble(dal.GetExamFee(c.CourseId, 'S', c.BranchId, c.Sem1).Rows[0]["TotalAmount"]));
            TestDb.Ok(dal.DeleteExamFee(serial));
            Assert.Empty(dal.GetExamFee(c.CourseId, 'S', c.BranchId, c.Sem1).Rows);
            TestDb.Ok(dal.DeleteExamDueDate(c.CourseId, c.Year1));
            Assert.Empty(dal.GetExamDueDateAndFine(c.CourseId, c.Year1).Rows);
        }

        /// <summary>Due dates of the first year (fine 0 to 10 Mar, 100 to 20 Mar), the regular fee 1200 of all branches and the supplementary fee 300 for 1-3 subjects.</summary>
        int SetDueDatesAndFees()
        {
            var dal = new CAPAdminDAL();
            var dates = new DataTable();
            // These are the column names and types that SaveExamDueDateAndFine reads from the
            // table.
            dates.Columns.Add("CourseId", typeof(int)); dates.Columns.Add("YearId", typeof(int)); dates.Columns.Add("DueDate", typeof(DateTime)); dates.Columns.Add("FineAmount", typeof(double));
            dates.Rows.Add(c.CourseId, c.Year1, new DateTime(2024, 3, 10), 0); dates.Rows.Add(c.CourseId, c.Year1, new DateTime(2024, 3, 20), 100);
            TestDb.Ok(dal.SaveExamDueDateAndFine(c.CourseId, c.Year1, dates));
            // Fees are deleted first so that the regular fee inserted next does not hit the
            // duplicate check when tests run again.
            TestDb.Exec("delete from tblExamFee where CourseId=@p0", c.CourseId);
            TestDb.Ok(dal.InsertUpdateExamFee(0, c.CourseId, 0, c.Sem1, 'R', 1200, 0, 0));
            TestDb.Ok(dal.InsertUpdateExamFee(0, c.CourseId, c.BranchId, c.Sem1, 'S', 300, 1, 3));
            // Registrations are cleared so every student of the course counts as unregistered.
            TestDb.Exec("delete from tblExamRegistrations where CourseId=@p0", c.CourseId);
            return dal.GetExamDueDateAndFine(c.CourseId, c.Year1).Rows.Count;
        }

        [Fact]
        public void StudentsRegisterForExamsOneByOne()
        {
            SetDueDatesAndFees();
            var dal = new CAPAdminDAL();
            // A failed T2 in Sem1 makes Students[1] due for a supplementary exam in T2. The
            // finally block removes the row again.
            TestDb.Exec("insert into tblFailedStudents (StudentId, SubjectId, Semester) values (@p0, @p1, @p2)", c.Students[1], c.T2, c.Sem1);
            try
            {
                // 15/03 falls after the 10 Mar due date but by the 20 Mar one, so the fine is 100.
                // With true the form lists the 4 regular subjects at the regular fee of 1200.
                DataSet form = dal.GetSubjectsForExamRegistration(c.Rolls[0], "15/03/2024", true, out double fine);
                Assert.Equal(100.0, fine);
                Assert.Equal(4, form.Tables[1].Select("ExamType='R'").Length);
                Assert.Equal(1200.0, Convert.ToDouble(form.Tables[2].Rows[0]["Amount"]));
                // 05/03 comes before the first due date, so the fine is 0. With false the form
                // lists only the failed subject T2, and 1 subject falls in the 1-3 band priced at
                // 300.
                DataSet other = dal.GetSubjectsForExamRegistration(c.Rolls[1], "05/03/2024", false, out fine);
                Assert.Equal(0.0, fine);
                Assert.Equal(c.T2, Convert.ToInt32(other.Tables[1].Rows.Cast<DataRow>().Single()["SubjectId"]));
                Assert.Equal(300.0, Convert.ToDouble(other.Tables[2].Rows[0]["Amount"]));
                // A roll number that does not exist yields a DataSet with no tables.
                Assert.Empty(dal.GetSubjectsForExamRegistration("NO" + c.Sfx, "15/03/2024", true, out fine).Tables);

                var details = TestDb.Tbl("SlNo,RollNo,SubjectID,Regulation,ExamType");
                // Each subject on the form becomes one detail row of type R for the first roll
                // number.
                foreach (DataRow r in form.Tables[1].Rows) details.Rows.Add(0, c.Rolls[0], r["SubjectId"], r["Regulation"], "R");
                // The semester, fee, detail and fine arrays run in parallel, one entry per
                // semester. The receipt number comes back through the out value.
                TestDb.Ok(dal.InsertExamRegistration(c.Students[0], c.CourseId, c.BranchId, c.Rolls[0], out int receipt, "15-Mar-2024", new[] { c.Sem1 },
                    new[] { "1200" }, new[] { details }, new[] { "100" }, 1));
                Assert.True(receipt > 0);
                DataTable receipts = dal.GetExamRegistrations(c.BranchId, c.Sem1, "01-Mar-2024", "31-Mar-2024", 'A', out string err);
                Assert.Equal("", err);
                // The receipt total is the fee plus the fine: 1200 + 100 = 1300.
                Assert.Equal(1300.0, Convert.ToDouble(TestDb.Row(receipts, "ReceiptNo", receipt)["TotalAmount"]));
                Assert.Equal(4, Convert.ToInt32(dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, 1).Rows.Cast<DataRow>().Single()["NoOfSubjects"]));
                Assert.Single(dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, c.Z1, 1).Rows);
                // The out value gives the month and year of the registration, "03-2024", taken
                // from the 15-Mar-2024 date.
                DataSet held = dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, 1, c.Regulation, 'R', out string heldOn);
                Assert.Equal("03-2024", heldOn);
                Assert.Equal(4, held.Tables[1].Rows.Count);
                Assert.Empty(dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, 1, c.Regulation, 'S').Tables[0].Rows);
                Assert.Contains(dal.GetExamRegisteredStudents().Rows.Cast<DataRow>(), r => Convert.ToInt32(r["BranchId"]) == c.BranchId && Convert.ToInt32(r["Regular"]) == 1);
                Assert.Single(dal.GetExamRegisteredStudents(c.T1, 'R').Rows);
                Assert.Single(dal.GetExamRegisteredStudents(c.T1, "20/04/2024").Rows);
                Assert.Equal(1300.0, Convert.ToDouble(dal.GetExamRegisteredStudents("15-Mar-2024", "15-Mar-2024", 'A').Tables[0].Rows[0]["TotalAmount"]));
                // Only the students not yet registered are due, in roll order, each at the regular
                // fee of 1200.
                DataTable dues = dal.GetExamFeeDueList(c.CourseId, c.BranchId, c.Sem1, 'R', out err).Tables[0];
                Assert.Equal(new[] { c.Rolls[1], c.Rolls[2] }, dues.Rows.Cast<DataRow>().Select(r => r["RollNo"].ToString()));
                Assert.Equal(1200.0, Convert.ToDouble(dues.Rows[0]["Amount"]));

                TestDb.Ok(dal.InsertBetterment(c.Rolls[0], c.Sem1, "", c.T1));
                Assert.Equal("Duplicate data not allowed..", dal.InsertBetterment(c.Rolls[0], c.Sem1, "", c.T1));
                // A betterment can name its subject by code, with 0 as the id, instead of by id.
                // An unknown code is refused.
                TestDb.Ok(dal.InsertBetterment(c.Rolls[0], c.Sem1, "TB" + c.Sfx, 0));
                Assert.StartsWith("Invalid subject code", dal.InsertBetterment(c.Rolls[0], c.Sem1, "NONE", 0));

                // Deleting the receipt removes the student's registrations as well.
                TestDb.Ok(dal.DeleteExamRegistrationReceipt(receipt));
                Assert.Empty(dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, 1).Rows);

                // registrations imported for the students not registered yet
                DataSet import = dal.GetDataForExamRegistrations();
                // Clone copies only the schema. ImportRow then copies the rows of this fixture's
                // students, so the import touches no one else.
                DataTable stu = import.Tables[0].Clone(), sub = import.Tables[1].Clone();
                foreach (DataRow r in import.Tables[0].Rows) if (c.Students.Contains(Convert.ToInt32(r["StudentId"]))) stu.ImportRow(r);
                foreach (DataRow r in import.Tables[1].Rows) if (c.Students.Contains(Convert.ToInt32(r["StudentId"]))) sub.ImportRow(r);
                Assert.Equal(3, stu.Rows.Count);
                TestDb.Ok(dal.ImportExamRegistrations(stu, sub, 1));
                // After the import the three students hold 4, 3 and 3 subjects, in roll order.
                Assert.Equal(new[] { 4, 3, 3 }, dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, 1).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["NoOfSubjects"])));
            }
            finally { TestDb.Exec("delete from tblFailedStudents where StudentId=@p0", c.Students[1]); TestDb.Exec("delete from tblBetterment where RollNo=@p0", c.Rolls[0]); }
        }

        [Fact]
        public void AClassRegistersInBulk()
        {
            SetDueDatesAndFees();
            var dal = new CAPAdminDAL();
            // The out values give the regular fee, 1200, and the month of the 15/03/2024 date,
            // "03-2024". No fixture student is registered yet, because SetDueDatesAndFees cleared
            // them.
            DataTable students = dal.ShowStudentsForExamRegistration(c.CourseId, c.BranchId, c.Sem1, 1, out double amount, out string month, out string err, "15/03/2024").Tables[0];
            Assert.Equal("", err);
            Assert.Equal(1200.0, amount);
            Assert.Equal("03-2024", month);
            Assert.Equal(3, students.Select("Registered='N'").Length);
            // A receipt entry of "0" has a receipt generated for it, while "7" is returned as it
            // was passed.
            TestDb.Ok(dal.InsertBulkRegistration(c.CourseId, c.BranchId, c.Sem1, 1, "15/03/2024", month, c.Rolls, new[] { "0", "0", "7" }, amount,
                out string[] receipts, 0, 1));
            // A generated receipt is "dd MM yyyy/" followed by a number that rises by one per
            // student. If the first is "15 03 2024/12", the next ends in 13.
            Assert.Equal("15 03 2024/", receipts[0].Substring(0, 11));
            Assert.Equal(int.Parse(receipts[0].Substring(11)) + 1, int.Parse(receipts[1].Substring(11)));
            Assert.Equal("7", receipts[2]);
            // When every roll is already registered, each receipt comes back as "~".
            TestDb.Ok(dal.InsertBulkRegistration(c.CourseId, c.BranchId, c.Sem1, 1, "15/03/2024", month, c.Rolls, new[] { "0", "0", "0" }, amount,
                out receipts, 0, 1));
            Assert.Equal(new[] { "~", "~", "~" }, receipts);
            students = dal.ShowStudentsForExamRegistration(c.CourseId, c.BranchId, c.Sem1, 1, out amount, out month, out err, "15/03/2024").Tables[0];
            Assert.Equal(3, students.Select("Registered='Y'").Length);
            Assert.Equal(new[] { 4, 3, 3 }, dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, 1).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["NoOfSubjects"])));
            // The LIKE keeps only this fixture's roll numbers, which start with X plus the suffix.
            Assert.Equal(3, dal.GetExamRegistrations(c.BranchId, -1, "15-Mar-2024", "15-Mar-2024", 'R', out err).Select("RollNo like 'X" + c.Sfx + "%'").Length);
        }

        [Fact]
        public void SeatingPlansOfARoomAreKept()
        {
            var dal = new CAPAdminDAL();
            string room = "R" + c.Sfx;
            // Registrations are cleared and all three students are registered again, so each takes
            // the T1 exam on 20 Apr.
            TestDb.Exec("delete from tblExamRegistrations where CourseId=@p0", c.CourseId);
            TestDb.Ok(dal.InsertBulkRegistration(c.CourseId, c.BranchId, c.Sem1, 1, "15/03/2024", "04-2024", c.Rolls, new[] { "0", "0", "0" }, 1200, out string[] receipts, 0, 1));
            // The room goes in at the lowest free SNo. With SNo values 1, 2 and 4 the candidates
            // t.SNo+1 are 1, 2, 3 and 5; 3 and 5 are unused, and the minimum is 3. With no rooms
            // at all the result is 1. The room has 6 benches in 2 rows by 3 columns.
            TestDb.Exec("insert into tblClassRooms (SNo, RoomNo, SubjectType, Benches, BenchRows, BenchColumns) select ifnull(min(t.SNo + 1), 1), @p0, 'T', 6, 2, 3 " +
                "from (select 0 SNo union all select SNo from tblClassRooms) t where not exists (select 1 from tblClassRooms u where u.SNo = t.SNo + 1)", room);
            int roomId = TestDb.Int("select SNo from tblClassRooms where RoomNo=@p0", room);
            try
            {
                // An empty room reports its full capacity of 6 and plan serial 0.
                TestDb.Ok(dal.CheckRoomAvailabilityForSeatingPlan(room, "20-Apr-2024", 'M', out int capacity, out int row, out int col, out int serial));
                Assert.Equal(new[] { 6, 0 }, new[] { capacity, serial });
                Assert.Equal(3, dal.GetExamRegisteredStudents(c.T1, "20/04/2024").Rows.Count);
                var seats = new DataTable();
                foreach (string x in new[] { "SerialNo", "RowIndex", "ColIndex" }) seats.Columns.Add(x, typeof(int));
                seats.Columns.Add("RollNo"); seats.Columns.Add("SubjectId", typeof(int));
                // The three students take row 1, columns 1 to 3.
                for (int i = 0; i < 3; i++) seats.Rows.Add(0, 1, i + 1, c.Rolls[i], c.T1);
                TestDb.Ok(dal.SaveSeatingPlan(room, "20-Apr-2024 10:00 AM", seats, out serial, 0, c.Regulation));
                Assert.True(serial > 0);
                // Once the plan is saved, the check reports row 1 and column 3, the last seat
                // taken.
                TestDb.Ok(dal.CheckRoomAvailabilityForSeatingPlan(room, "20-Apr-2024", 'M', out capacity, out row, out col, out int taken));
                Assert.Equal(new[] { 1, 3 }, new[] { row, col });
                // Students who already have a seat drop out of the list of those still to seat.
                Assert.Empty(dal.GetExamRegisteredStudents(c.T1, "20/04/2024").Rows);
                Assert.Equal(3, dal.GetSeatingPlan(room, new DateTime(2024, 4, 20, 10, 0, 0), out string regulation, out string exam, out string subject).Rows.Count);
                Assert.Equal(c.Regulation, regulation);
                Assert.Equal("Subject TA", subject);
                // A date-only DateTime plus the time string "10:00 AM" finds the same plan. The
                // exam text is the course name followed by " I-I Sem".
                Assert.Equal(c.Course + " I-I Sem", dal.GetSeatingPlan(room, new DateTime(2024, 4, 20), out regulation, out exam, out subject, "10:00 AM").Rows.Count > 0 ? exam : "");
                Assert.Equal(new DateTime(2024, 4, 20, 10, 0, 0), dal.GetSeatingPlanBySubjectId(c.T1, out DateTime doe).Rows.Count == 3 ? doe : DateTime.MinValue);
                seats.Clear(); seats.Rows.Add(0, 2, 1, c.Rolls[0], c.T1);
                // Saving to an existing plan serial with an empty date returns a message.
                Assert.NotEqual("", dal.SaveSeatingPlan(room, "", seats, out int none, serial, c.Regulation));
                TestDb.Ok(dal.SaveSeatingPlanDetails("update tblSeatingPlanDetails set RowIndex = 2 where SerialNo = " + serial + " and ColIndex = 3"));
                // The raw update moved column 3 to row 2. That seat is Rows[2], so the plan's rows
                // come back in column order here.
                Assert.Equal(2, Convert.ToInt32(dal.GetSeatingPlan(room, new DateTime(2024, 4, 20, 10, 0, 0), out regulation, out exam, out subject).Rows[2]["RowIndex"]));
                TestDb.Ok(dal.DeleteSeatingPlan(serial));
                Assert.Empty(dal.GetSeatingPlan(room, new DateTime(2024, 4, 20, 10, 0, 0), out regulation, out exam, out subject).Rows);

                DataSet benches = dal.ExamSittingArrangement(roomId, c.CourseId, c.BranchId, c.Sem1, c.Mid1, 2, out int count, out int rows, out int cols);
                Assert.Equal(new[] { 6, 2, 3 }, new[] { count, rows, cols });
                // With the 2 passed in, the three students fill benches 1, 1 and 2.
                Assert.Equal(new[] { 1, 1, 2 }, benches.Tables[1].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["BenchNo"])));
            }
            finally { TestDb.Exec("delete from tblClassRooms where SNo=@p0", roomId); }
        }
    }
}
