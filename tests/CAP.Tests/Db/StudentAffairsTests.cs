/*
 * Tests the student-affairs DAL calls and the General HTML pages against the database, using the
 * ClassWithTeachers fixture's students, rolls, teacher code and course ids. Every row a test makes
 * carries the fixture suffix c.Sfx, so it can be told apart from other data and removed. Events
 * are deleted by a suffix pattern, the disciplinary action by its id, and the complaint by its
 * TransId, while the fee rows are cleared in a finally block. The fee test makes two revenue heads
 * with Head, sets their dues, pays one receipt and a refund, then checks that the card,
 * collection, day and dues reports all show that same payment.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Events, disciplinary actions, complaints and suggestions, and the fee card, collection and dues reports.</summary>
    public class StudentAffairsTests : IClassFixture<ClassWithTeachers>
    {
        readonly ClassWithTeachers c;
        /// <summary>
        /// xUnit builds a new test-class instance for each fact, so WebRequest.Begin runs once
        /// before every test while the fixture is shared.
        /// </summary>
        public StudentAffairsTests(ClassWithTeachers c) { this.c = c; WebRequest.Begin(); }

        [Fact]
        public void EventsOfADayAreKept()
        {
            var dal = new CAPAdminDAL();
            // The day of March 2031 comes from the suffix's first character: c.Sfx[0] % 9 + 1 is
            // always 1 to 9, so the day is "01" to "09"; for 'A' (65), 65 % 9 = 2 and 2 + 1 = 3
            // gives "03-Mar-2031".
            string day = "0" + (c.Sfx[0] % 9 + 1) + "-Mar-2031", name = "Sports day " + c.Sfx;
            Assert.Equal("", dal.InsertEvent(day, "10:00 AM", name, 0));
            Assert.Equal("", dal.InsertEvent(day, "02:00 PM", "Prizes " + c.Sfx, 0));
            // The same day and name is refused as a duplicate even though the time differs.
            Assert.Equal("Duplicate data not allowed..", dal.InsertEvent(day, "04:00 PM", name, 0));
            Assert.StartsWith("Invalid event date", dal.InsertEvent("31-Feb-2031", "04:00 PM", name, 0));
            DataRow r = TestDb.Row(dal.GetEvents(day), "EventName", name);
            Assert.Equal(day, r["EventDate"]);
            int serial = Convert.ToInt32(r["SerialNo"]);
            // Passing the existing SerialNo instead of 0 makes InsertEvent change that row, which
            // the next line shows by its new time of 11:00 AM.
            Assert.Equal("", dal.InsertEvent(day, "11:00 AM", name, serial));
            Assert.Equal("11:00 AM", TestDb.Row(dal.GetEvents(day), "SerialNo", serial)["EventTime"]);
            // The pattern ends with the suffix, so it catches both the sports-day event and the
            // prizes event.
            foreach (DataRow e in dal.GetEvents(day).Select("EventName like '%" + c.Sfx + "'"))
                Assert.Equal("", dal.DeleteEvent(day, Convert.ToInt32(e["SerialNo"])));
            Assert.False(TestDb.Has(dal.GetEvents(day), "EventName", name));
        }

        [Fact]
        public void DisciplinaryActionsAreRecordedAndReported()
        {
            var dal = new CAPAdminDAL();
            // The last flag says whether the code is a student roll (true) or an employee code
            // (false), so one unknown code gives two different error messages below.
            Assert.Equal("", dal.InsertDesciplinaryAction("Ragging in the canteen " + c.Sfx, "12-Jan-2024", "Warden", c.Rolls[0], true));
            Assert.Equal("", dal.InsertDesciplinaryAction("Late to the lab " + c.Sfx, "15-Jan-2024", "HOD", c.Code1, false));
            Assert.StartsWith("Invalid Roll No", dal.InsertDesciplinaryAction("x", "12-Jan-2024", "Warden", "NOSUCH" + c.Sfx, true));
            Assert.StartsWith("Invalid employee code", dal.InsertDesciplinaryAction("x", "12-Jan-2024", "Warden", "NOSUCH" + c.Sfx, false));

            // Tables[0] holds the person and Tables[1] the actions; Single also asserts that this
            // roll has exactly one action.
            DataSet ds = dal.GetDesciplainaryActions(true, c.Rolls[0]);
            Assert.Equal(c.Rolls[0], ds.Tables[0].Rows[0]["Code"]);
            int id = Convert.ToInt32(ds.Tables[1].Rows.Cast<DataRow>().Single()["ComplaintId"]);
            Assert.Equal("", dal.UpdateDesciplinaryAction(id, "Suspended for a week"));
            string html = new General().ShowStudentDisciplinaryAction(c.Rolls[0]);
            Assert.Contains("<td class='cellBorder' align='left'>12-Jan-2024</td>", html);
            Assert.Contains(">Warden</td>", html);
            Assert.Contains(">Ragging in the canteen " + c.Sfx + "</td>", html);
            // The remedy text set by UpdateDesciplinaryAction is followed by &nbsp; inside its
            // cell.
            Assert.Contains(">Suspended for a week&nbsp;</td>", html);
            Assert.Equal("Late to the lab " + c.Sfx, dal.GetDesciplainaryActions(false, c.Code1).Tables[1].Rows[0]["Complaint"]);

            // 'S' selects students by course, branch and first semester within the date range, so
            // January finds the action dated 12-Jan-2024 and a range starting in February finds
            // nothing.
            DataTable students = dal.GetDesciplainaryActions('S', c.C.CourseId, c.C.BranchId, c.C.Sem1, "01-Jan-2024", "31-Jan-2024", 0);
            Assert.Equal(c.Rolls[0], TestDb.Row(students, "ComplaintId", id)["RollNo"]);
            Assert.Equal(0, dal.GetDesciplainaryActions('S', c.C.CourseId, c.C.BranchId, c.C.Sem1, "01-Feb-2024", "", 0).Rows.Count);
            // 'E' selects employees by department; the zero course and branch and the -1 semester
            // are passed alongside it.
            Assert.True(TestDb.Has(dal.GetDesciplainaryActions('E', 0, 0, -1, "", "", c.C.DepartmentId), "EmployeeCode", c.Code1));
            Assert.Equal("", dal.DeleteDesciplinaryAction(id));
            // Once the only action is deleted, the page shows its empty-list message.
            Assert.Equal("<span>No complaints !</span>", new General().ShowStudentDisciplinaryAction(c.Rolls[0]));
        }

        [Fact]
        public void ComplaintsAndSuggestionsAreSentAndRead()
        {
            var dal = new CAPAdminDAL();
            Assert.Equal("", dal.SaveStudentComplaint(c.Students[0], "Fans not working " + c.Sfx));
            Assert.Equal("", dal.SaveStudentSuggestion(c.Students[0], "More books " + c.Sfx));
            Assert.Equal("", dal.SaveEmployeeComplaint(c.Teacher1, "Projector broken " + c.Sfx));
            Assert.Equal("", dal.SaveEmployeeSuggestion(c.Teacher1, "Smart boards " + c.Sfx));
            // A student id of -1 makes the save return this message rather than an empty string.
            Assert.Equal("Can't be deleted as it is using by other tables", dal.SaveStudentComplaint(-1, "no such student"));
            DataSet mine = dal.GetStudentComplaintsAndSuggestions(c.Students[0]);
            Assert.Equal("Fans not working " + c.Sfx, mine.Tables[0].Rows.Cast<DataRow>().Single()["TransDescription"]);
            Assert.Equal("More books " + c.Sfx, mine.Tables[1].Rows.Cast<DataRow>().Single()["TransDescription"]);
            Assert.Equal(c.Code1, dal.GetEmployeeComplaintsAndSuggestions(c.Teacher1).Tables[1].Rows[0]["Code"]);
            string today = DateTime.Today.ToString("dd-MMM-yyyy");
            // Today's date as both bounds finds the complaints just saved, while an old range on
            // the next line finds nothing for this roll.
            DataSet all = dal.GetAllCompalintsAndSuggestions(today, today);
            Assert.True(TestDb.Has(all.Tables[0], "Code", c.Rolls[0]) && TestDb.Has(all.Tables[0], "Code", c.Code1));
            Assert.False(TestDb.Has(dal.GetAllCompalintsAndSuggestions("01-Jan-2020", "02-Jan-2020").Tables[0], "Code", c.Rolls[0]));
            int id = Convert.ToInt32(mine.Tables[0].Rows[0]["TransId"]);
            // DeleteComplaintOrSuggestion takes a whole SQL statement, here built from the student
            // complaint's TransId.
            Assert.Equal("", dal.DeleteComplaintOrSuggestion("Delete From tblComplaints Where TransId In(" + id + ")"));
            Assert.Equal(0, dal.GetStudentComplaintsAndSuggestions(c.Students[0]).Tables[0].Rows.Count);
        }

        /// <summary>
        /// Adds a revenue head under the lowest free RevenueId and returns it by name, so the name
        /// must be unique.
        /// </summary>
        int Head(string name)
        {
            // Adding 1 to each existing id, with 0 included, gives the candidates, and the
            // smallest one not already taken wins; with ids 1, 2 and 4 the candidates are 1, 2, 3
            // and 5, and 3 is the smallest free one.
            TestDb.Exec("insert into tblRevenueHeads (RevenueId, RevenueName) select ifnull(min(t.RevenueId + 1), 1), @p0 from (select 0 RevenueId union all " +
                "select RevenueId from tblRevenueHeads) t where not exists (select 1 from tblRevenueHeads u where u.RevenueId = t.RevenueId + 1)", name);
            return TestDb.Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", name);
        }

        [Fact]
        public void FeeCardCollectionAndDuesShowThePayments()
        {
            var dal = new CAPAdminDAL();
            string roll = c.Rolls[1], tuition = "P5 Tuition " + c.Sfx, bus = "P5 Bus " + c.Sfx;
            int rev = Head(tuition), rev2 = Head(bus);
            try
            {
                // The tuition due is 50,000 with 40,000 payable, a concession of 10,000, while the
                // bus due on the next line has 8,000 of both.
                Assert.Equal("", dal.InsertUpdateStudentFee('I', 0, c.Students[1], roll, rev, c.C.Year1, 40000, "01-Dec-2023", "", "", false, 1, 2023, 0, 'A', 50000));
                Assert.Equal("", dal.InsertUpdateStudentFee('I', 0, c.Students[1], roll, rev2, c.C.Year1, 8000, "01-Dec-2023", "", "", false, 1, 2023, 0, 'A', 8000));
                var fees = new DataTable("TblFees");
                fees.Columns.Add("RevenueId", typeof(int)); fees.Columns.Add("YearId", typeof(int));
                fees.Columns.Add("PayingAmount", typeof(double)); fees.Columns.Add("FineAmount", typeof(double));
                // Pays 30,000 of tuition, which leaves 10,000 of tuition and 8,000 of bus, the
                // 18,000 checked below.
                fees.Rows.Add(rev, c.C.Year1, 30000, 0);
                string receipt;
                Assert.Equal("", dal.InsertFeePaymentDetails(roll, "10-Oct-2023", "CA", 0, "", "", "", "", out receipt, fees, "", true, 1, 0, ""));

                string err;
                DataSet card = dal.ShowStudentFeeCard(roll, out err);
                Assert.Equal("", err);
                // The card's tables are read by position: Tables[3] lists receipts and Tables[2]
                // lists heads with their refund amounts.
                Assert.Equal(7, card.Tables.Count);
                Assert.Equal(receipt, card.Tables[3].Rows[0]["receiptno"]);
                string html = new General().ShowStudentFeeCard(roll, true, true, true);
                Assert.Contains("STUDENT FEE CARD", html);
                Assert.Contains("P5 Student " + c.Sfx + "1", html);
                Assert.Contains(">" + tuition + "</td>", html);
                Assert.Contains(">50,000.00</td>", html);   // fee, then concession 10,000 and payable 40,000
                Assert.Contains(">10,000.00</td>", html);
                Assert.Contains(">30000</td>", html);       // paid against the receipt
                Assert.Contains(">" + receipt + "</td>", html);
                Assert.Contains(">10/10/2023</td>", html);
                Assert.Contains(">18,000.00</td>", html);   // due: 10,000 tuition and 8,000 bus
                // a refund of tuition, kept by the refund screen in tblRefundDetails, shows in the card's Refund column
                int due = TestDb.Int("select SlNo from tblFeesDues where StudentId=@p0 and RevenueId=@p1", c.Students[1], rev);
                // The SQL given here sets Narration to itself, so no stored value changes.
                Assert.Equal("", new CAPStoresDAL().SaveRefundFee(roll, 1500, "", "Update tblRefunds Set Narration=Narration Where RefId=0", 1, c.Students[1],
                    TestDb.Tbl("SerialNo:i,RefundAmount:d,Narration,RefNo:i", due, 1500.0, "Tuition", 0), "CH", "Q" + roll, 0, "11-Oct-2023", "11-Oct-2023", "P5 refund"));
                Assert.Equal(1500.0, Convert.ToDouble(TestDb.Row(dal.ShowStudentFeeCard(roll, out err).Tables[2], "RevenueId", rev)["refundamount"]));
                Assert.Contains(">1,500.00</td>", new General().ShowStudentFeeCard(roll, true, true, true));
                dal.ShowStudentFeeCard("NOSUCH" + c.Sfx, out err);
                Assert.StartsWith("Invalid Roll No", err);
                Assert.Contains("Invalid Roll No", new General().ShowStudentFeeCard("NOSUCH" + c.Sfx, true, true, true));

                DataSet coll = dal.ShowFeeCollection(c.C.CourseId, c.C.BranchId, c.C.Sem1, 0, "10-Oct-2023", "10-Oct-2023");
                Assert.Equal(30000, Convert.ToDouble(TestDb.Row(coll.Tables[0], "ReceiptNo", receipt)["Amount"]));
                Assert.Equal(30000, Convert.ToDouble(TestDb.Row(coll.Tables[1], "RevenueId", rev)["Amount"]));
                // Filtering by the bus head finds no receipt, since only tuition was paid.
                Assert.Equal(0, dal.ShowFeeCollection(c.C.CourseId, c.C.BranchId, c.C.Sem1, rev2, "10-Oct-2023", "10-Oct-2023").Tables[0].Rows.Count);
                Assert.True(TestDb.Has(dal.ShowFeeCollection(rev + "," + rev2, "01-Oct-2023", "31-Oct-2023", "CA", c.C.CourseId.ToString()).Tables[0], "ReceiptNo", receipt));
                // Mode "DD" leaves out the cash ("CA") receipt that the overload above finds.
                Assert.False(TestDb.Has(dal.ShowFeeCollection(rev.ToString(), "01-Oct-2023", "31-Oct-2023", "DD", "").Tables[0], "ReceiptNo", receipt));

                string first, last;
                // The course had one receipt that day, so the first and last receipt numbers are
                // both that receipt.
                DataSet day = dal.ShowDayReport("10-Oct-2023", "10-Oct-2023", out first, out last, c.C.CourseId);
                Assert.Equal(receipt, first);
                Assert.Equal(receipt, last);
                Assert.Equal(30000, Convert.ToDouble(TestDb.Row(day.Tables[0], "RevenueId", rev)["Amount"]));
                Assert.True(dal.ShowDayReport("10-Oct-2023", "10-Oct-2023").Tables[1].Rows.Count > 0);

                // Each of the five overloads must list the roll, for tuition by a text id or for
                // bus by its int id.
                Assert.True(TestDb.Has(dal.ShowStudentsDuesList(c.C.CourseId, c.C.Sem1, c.C.BranchId, rev.ToString(), 0, 0, 0, 0, false, false, false).Tables[0], "RollNo", roll));
                Assert.True(TestDb.Has(dal.ShowStudentsDuesList(c.C.CourseId, c.C.Sem1, c.C.BranchId, rev2, 0, c.C.Year1, false).Tables[0], "RollNo", roll));
                Assert.True(TestDb.Has(dal.ShowStudentsDuesList(c.C.CourseId, c.C.Sem1, c.C.BranchId, rev2, 'A', c.C.Year1, "").Tables[0], "RollNo", roll));
                Assert.True(TestDb.Has(dal.ShowStudentsDuesList(c.C.CourseId, c.C.Sem1, c.C.BranchId, rev2, 'A', c.C.Year1, "", false).Tables[0], "RollNo", roll));
                Assert.True(TestDb.Has(dal.ShowStudentsDuesList(c.C.CourseId, c.C.BranchId, c.C.Sem1, 0, rev2, c.C.Year1, false, false).Tables[0], "RollNo", roll));

                // the older card: tuition (the later head) overpaid by 5,000 keeps that excess in the year's due, beside bus's 8,000 unpaid
                fees = fees.Copy();
                // The copy raises tuition's paid total to 30,000 + 15,000 = 45,000 against 40,000
                // payable, an excess of 5,000.
                fees.Rows[0]["PayingAmount"] = 15000;
                Assert.Equal("", dal.InsertFeePaymentDetails(roll, "12-Oct-2023", "CA", 0, "", "", "", "", out receipt, fees, "", true, 1, 0, ""));
                Assert.Contains("<td align='right'>8,000.00</td></tr>", new General().ShowStudentFeeCard_Old_Old(roll, false, false, false));
            }
            finally
            {
                // Rows that name the revenue heads go first, and the heads are removed last.
                TestDb.Exec("delete from tblRefunds where ChequeNo=@p0", "Q" + roll);
                TestDb.Exec("delete from tblAccExpenditures where PaidTo=@p0 and ExpenditureId=255", roll);
                TestDb.Exec("delete from tblFeesPayments where StudentId=@p0", c.Students[1]);
                TestDb.Exec("delete from tblFeesDues where StudentId=@p0", c.Students[1]);
                TestDb.Exec("delete from tblRevenueHeads where RevenueId in (@p0, @p1)", rev, rev2);
            }
        }
    }
}
