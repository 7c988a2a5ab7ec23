/*
 * Exercises the fee side of CAPAdminDAL and General on the CourseBranch shared by the
 * "SharedCourse" collection, using TestDb's static helpers. Each test makes its own revenue heads
 * through Head and usually its fee types through FeeType, admits a student, and then drives one
 * path. The paths are fee types and fines, charging and paying dues with the resulting reports,
 * concessions and deletions, a bulk change with a deferred due date, and imports of committed
 * fees, advances and receipts. Head records every head it creates, and Dispose removes their fee
 * types and any of those heads that no dues row still uses.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    [Collection("SharedCourse")]
    public class FeeDueTests : IDisposable
    {
        readonly CourseBranch c;
        /// <summary>
        /// xUnit makes a new instance for each test, so this holds only the current test's head
        /// names.
        /// </summary>
        readonly System.Collections.Generic.List<string> heads = new System.Collections.Generic.List<string>();
        public FeeDueTests(CourseBranch c) { this.c = c; WebRequest.Begin(); }

        public void Dispose()
        {
            foreach (string h in heads)
            {
                // Fee types are deleted before their revenue head.
                Exec("delete from tblFeeTypes where RevenueId=(select RevenueId from tblRevenueHeads where RevenueName=@p0)", h);
                // Heads still referenced from tblFeesDues are left in place, because the dues rows
                // are not removed here.
                Exec("delete from tblRevenueHeads where RevenueName=@p0 and RevenueId not in (select RevenueId from tblFeesDues)", h);
            }
        }

        int Head(string name)
        {
            // Sfx makes the name unique, which the lookup at the end of Head relies on.
            name += " " + c.Sfx;
            heads.Add(name);
            // The new RevenueId is the smallest free one: with existing ids 1, 2 and 4, the
            // candidates t are 0, 1, 2 and 4; those without a t+1 row are 2 and 4, so min(t+1) is
            // 3.
            Exec("insert into tblRevenueHeads (RevenueId, RevenueName) select ifnull(min(t.RevenueId + 1), 1), @p0 from (select 0 RevenueId union all " +
                "select RevenueId from tblRevenueHeads) t where not exists (select 1 from tblRevenueHeads u where u.RevenueId = t.RevenueId + 1)", name);
            return Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", name);
        }

        int FeeType(int rev, int amount, int year = -1)
        {
            // A year below zero selects the class's Year1; the FeeType calls in these tests pass 0
            // explicitly for a fee that is not tied to one year.
            Assert.Equal("", new CAPAdminDAL().InsertUpdateFeeTypes('I', 0, c.CourseId, amount, 10, year < 0 ? c.Year1 : year, 0, 'S', rev, 'A', 2023, 0));
            // The id is read back by revenue head, which is unambiguous because each head comes
            // fresh from Head and gets a single fee type.
            return Int("select FeeTypeId from tblFeeTypes where RevenueId=@p0", rev);
        }

        [Fact]
        public void FeeTypesAreKeptAndShownByYearAndSemester()
        {
            var dal = new CAPAdminDAL();
            int rev = Head("Tuition"), sub = Head("Lab");
            string name = "Tuition " + c.Sfx;
            int ft = FeeType(rev, 40000), subFt = FeeType(sub, 500, 0);
            // A second fee type for the same head and year is refused with Dup, even with another
            // amount.
            Assert.Equal(Dup, dal.InsertUpdateFeeTypes('I', 0, c.CourseId, 1, 0, c.Year1, 0, 'S', rev, 'A', 2023, 0));
            Assert.True(Has(dal.GetFeeTypes(c.CourseId), "FeeName", name));
            // Course -1 lists fee types for all courses.
            Assert.True(Has(dal.GetFeeTypes(-1), "FeeTypeId", ft));
            Assert.True(Has(dal.GetFeeTypesByYear(c.CourseId, c.Year1), "FeeName", name));
            // The year-0 fee type appears when fee types are read for Sem1.
            Assert.True(Has(dal.GetFeeTypes(c.CourseId, c.Sem1), "FeeTypeId", subFt));
            Assert.True(Has(dal.GetFeeTypesByYear(c.CourseId, c.Year1, 0, 2023), "FeeName", name));
            Assert.True(Has(dal.GetFeeTypesByBatch(c.CourseId, 2023, c.Year1), "FeeName", name));
            Assert.True(Has(dal.GetFeeTypesByBatch(c.CourseId, 2023, c.Year1, true), "RevenueId", rev));
            var gen = new General();
            // The option's title carries the amount, here 40000.
            Assert.Contains("title='40000'>" + name + "</option>", gen.ShowFeeTypesByYear(c.CourseId, c.Year1, 'R'));
            Assert.Contains(">" + name + "</option>", gen.ShowFeeTypesBySemester(c.CourseId, c.Sem1, 'R'));

            Assert.Equal("", dal.InsertUpdateFeeTypes('U', ft, c.CourseId, 45000, 20, c.Year1, 0, 'S', rev, 'A', 2023, 30000));
            Assert.Equal(45000, I(Row(dal.GetFeeTypesByYear(c.CourseId, c.Year1), "FeeName", name)["Amount"]));
            // The method takes a whole update statement; setting ParentId makes subFt a sub-type
            // of ft, which GetSubFeeTypes(ft) then lists.
            Assert.Equal("", dal.MapFeeTypesToMainHead("Update tblFeeTypes Set ParentId=" + ft + " Where FeeTypeId=" + subFt));
            Assert.True(Has(dal.GetSubFeeTypes(ft), "FeeTypeId", subFt));

            // Two fine bands for ft: days 1–10 cost 50 and days 11–30 cost 100.
            var fines = Tbl("FeeTypeId:i,FromDay:i,ToDay:i,Fine:i", ft, 1, 10, 50, ft, 11, 30, 100);
            Assert.Equal("", dal.InsertUpdateFeeFines(fines, ft.ToString()));
            Assert.Equal(2, dal.GetFeeFines(ft).Rows.Count);
            // Table 0 holds fee types and table 1 holds fines, and both contain ft.
            DataSet all = dal.GetFeeTypesAndFines();
            Assert.True(Has(all.Tables[0], "FeeTypeId", ft) && Has(all.Tables[1], "FeeTypeId", ft));
            // Deleting by fee type id removes both bands.
            Assert.Equal("", dal.DeleteFeeFine(ft));
            Assert.Equal(0, dal.GetFeeFines(ft).Rows.Count);
            Assert.Equal("", dal.DeleteFeeType(subFt));
            Assert.False(Has(dal.GetFeeTypes(c.CourseId), "FeeTypeId", subFt));
        }

        [Fact]
        public void FeesAreChargedPaidAndReported()
        {
            var dal = new CAPAdminDAL();
            int rev = Head("Course Fee"), bus = Head("Bus");
            int ft = FeeType(rev, 40000), busFt = FeeType(bus, 8000, 0);   // the bus fee: every year
            string roll = "F" + c.Sfx;
            c.Admit(roll, "Payer " + c.Sfx);
            Assert.Equal("", dal.InsertUpdateFeeDueDate(0, c.CourseId, c.Year1, ft, "15-Sep-2023"));
            bool status;
            // The out flag comes back true once a due date exists.
            dal.GetFeeDueDates(c.CourseId, out status);
            Assert.True(status);
            Assert.Equal("15-Sep-2023", Row(dal.GetFeeDueDates(c.CourseId, 2023, c.Year1), "FeeTypeId", ft)["DueDate"]);
            // This table gives only the bus fee a due date, 1 Oct 2023, for batch 2023; both fee
            // types are applied through the comma list, which gives the student two dues.
            var dates = Tbl("SemesterFeeId:i,CourseId:i,YearId:i,FeeTypeId:i,DueDate:t,Batch:i", 0, c.CourseId, c.Year1, busFt, new DateTime(2023, 10, 1), 2023);
            Assert.Equal("", dal.ApplyStudentsFees(c.CourseId, c.Year1, 2023, dates, ft + "," + busFt, 2023));
            DataTable dues = dal.GetStudentFees(roll).Tables[1];
            Assert.Equal(2, dues.Rows.Count);
            Assert.Equal("01-Oct-2023", Row(dues, "RevenueId", bus)["DueDate"]);
            Assert.Equal(2, dal.getFeePaymentDeatails(roll).Tables[1].Rows.Count);

            // the bus line as the fee types list gives it (YearId 0) pays the year's bus due
            var fees = Tbl("TblFees|RevenueId:i,YearId:i,PayingAmount:d,FineAmount:d", rev, c.Year1, 30000, 0, bus, 0, 9000, 0);
            string receipt;
            Assert.Equal("", dal.InsertFeePaymentDetails(roll, "10-Oct-2023", "CA", 0, "", "", "", "", out receipt, fees, "", true, 1, 0, "first term"));
            Assert.NotEqual("", receipt);
            // The payment is stored against the year's bus due (YearId Year1), in full at 9000.
            Assert.Equal(9000, Int("select AmountPaid from tblFeesDues where RollNo=@p0 and RevenueId=@p1 and YearId=@p2", roll, bus, c.Year1));

            string html = new General().StudentPaymentsAndDues(roll, true);
            Assert.Contains("Course Fee " + c.Sfx, html);
            Assert.Contains("<td>" + receipt + "</td>", html);
            Assert.Contains("30000.00", html);
            Assert.Contains("Refund.Amount(s)", html);
            Assert.Contains("FEE DUES", html);
            // 10,000.00 is the course fee still owed: 40000 less the 30000 paid.
            Assert.Contains("10,000.00", html);
            string err;
            Assert.Equal(4, dal.ShowStudentFeepayments(roll, out err).Tables.Count);
            Assert.Equal("", err);
            dal.ShowStudentFeepayments("NOSUCH" + c.Sfx, out err);
            // An unknown roll number comes back as an error message.
            Assert.StartsWith("Invalid Roll No", err);

            Assert.True(Has(dal.GetDuesList(c.CourseId).Tables[0], "RollNo", roll));
            // The bus due is paid in full above, and the list filtered to the bus head leaves the
            // student out.
            Assert.False(Has(dal.GetDuesList(c.CourseId, bus, false).Tables[0], "RollNo", roll));
            int sem, year;
            Assert.True(Has(dal.GetDuesList(c.CourseId, 0, 2023, out sem, out year, true).Tables[0], "RollNo", roll));
            // The out values report the class's first semester and year.
            Assert.Equal(c.Sem1, sem);
            Assert.Equal(c.Year1, year);
            Assert.True(Has(dal.GetDuesList(false).Tables[0], "RollNo", roll));
            Assert.True(Has(dal.GetBranchAbstractDuesList(c.CourseId), "BranchId", c.BranchId));
            Assert.True(Has(dal.GetDuesByAcadamicYear(c.CourseId, 2023, ""), "RevenueId", rev));
            Assert.True(Has(dal.GetDuesByAcadamicYear(c.CourseId, 2023, rev.ToString(), c.Year1, 'D'), "RollNo", roll));
            Assert.True(Has(dal.GetDuesListByYear(c.CourseId, 2023).Tables[0], "RollNo", roll));
            Assert.True(Has(dal.GetFeeRemainders(c.CourseId, c.BranchId, c.Sem1, false, "").Tables[0], "RollNo", roll));
            // Filtered to the bus head, the reminders leave out the student who paid it.
            Assert.False(Has(dal.GetFeeRemainders(c.CourseId, c.BranchId, c.Sem1, false, bus.ToString()).Tables[0], "RollNo", roll));
            Assert.True(Has(dal.GetAllFeeDefaulters().Tables[0], "RollNo", roll));
        }

        [Fact]
        public void DuesAreAdjustedDeferredAndRemoved()
        {
            var dal = new CAPAdminDAL();
            int rev = Head("Exam"), rev2 = Head("Misc");
            string roll = "J" + c.Sfx;
            int id = c.Admit(roll, "Adjusted " + c.Sfx);
            // Two dues are inserted directly: 20000 with a due date and 700 without one.
            Assert.Equal("", dal.InsertUpdateStudentFee('I', 0, id, roll, rev, c.Year1, 20000, "01-Dec-2023", "", "new", false, 1, 2023, 0, 'A', 20000));
            Assert.Equal("", dal.InsertUpdateStudentFee('I', 0, id, roll, rev2, c.Year1, 700, "", "", "new", false, 1, 2023, 0, 'A', 700));
            // A second due for the same student, head and year is refused.
            Assert.Contains("Duplicate", dal.InsertUpdateStudentFee('I', 0, id, roll, rev, c.Year1, 1, "", "", "", false, 1, 2023, 0, 'A', 1));
            DataSet adj = dal.GetStudentFeesToAdjust(roll);
            int slno = I(Row(adj.Tables[1], "RevenueId", rev)["SlNo"]);
            int slno2 = I(Row(adj.Tables[1], "RevenueId", rev2)["SlNo"]);
            // Updating with 'C' lowers the due from 20000 to 18000, and the adjustments list shows
            // the 2000 difference as a concession.
            Assert.Equal("", dal.InsertUpdateStudentFee('U', slno, id, roll, rev, c.Year1, 18000, "", "", "concession", false, 1, 2023, 0, 'C', 20000));
            DataRow a = Row(dal.ShowFeeAdjustments(c.CourseId, c.BranchId, c.Sem1, 0, 0, 'C'), "RollNo", roll);
            Assert.Equal(2000, I(a["ConcessionAmount"]));


            // The history row logged for the deleted 700 due, with transaction type "R".
            var gone = Tbl("SlNo:i,StudentId:i,RollNo,RevenueId:i,YearId:i,Amount:d,Remarks,DeletedBy:i,DeletedDate:t,TransactionType",
                slno2, id, roll, rev2, c.Year1, 700, "waived", 1, DateTime.Now, "R");
            // Serial numbers are passed as a comma-terminated list, here one serial followed by
            // ",".
            Assert.Equal("", dal.DeleteStudentFeesDues(slno2 + ",", gone));
            Assert.True(Has(dal.GetFeeDeletedHistory(c.CourseId, 0, -1, 0, 0, 'R').Tables[0], "RollNo", roll));

            // A 1000 payment against the exam due by its SlNo, which blocks deleting that due
            // below.
            var fees = Tbl("TblFees|SlNo:i,PayingAmount:d", slno, 1000);
            string receipt;
            Assert.Equal("", dal.InsertFeePaymentDetails(roll, "11-Oct-2023", "CA", 0, "", "", "", "", out receipt, fees, "", true, 1, 0, ""));
            Assert.StartsWith("Fee is paid against this due, it can't be deleted",
                dal.InsertUpdateStudentFee('D', slno, id, roll, rev, c.Year1, 0, "", "", "", false, 1, 2023, 0, 'A', 0));
            // Only the exam due is left; the 700 due was deleted above.
            Assert.Equal(1, dal.GetStudentFees(roll, true).Tables[1].Rows.Count);
        }

        [Fact]
        public void DuesAreChangedAndPutOffTogether()
        {
            var dal = new CAPAdminDAL();
            int rev = Head("Library");
            string roll = "U" + c.Sfx;
            int id = c.Admit(roll, "Deferred " + c.Sfx);
            Assert.Equal("", dal.InsertUpdateStudentFee('I', 0, id, roll, rev, c.Year1, 20000, "01-Dec-2023", "", "new", false, 1, 2023, 0, 'A', 20000));
            int slno = I(Row(dal.GetStudentFees(c.BranchId, c.Sem1, 0, rev, 0, 0), "RollNo", roll)["SlNo"]);
            // Each argument is a list with a trailing separator: serial, new amount 15000, new
            // date in dd/MM/yyyy, and remarks ending in "~".
            Assert.Equal("", dal.UpdateStudentFees(slno + ",", "15000,", "20/12/2023,", "less~", 1, 'S'));
            DataRow d = Row(dal.GetStudentFees(c.BranchId, c.Sem1, 0, rev, 0, 0), "RollNo", roll);
            Assert.Equal(15000, I(d["Amount"]));
            Assert.Equal("20-Dec-2023", d["DueDate"]);
            // The old due date 01-Dec-2023 is kept as the permission date once the due is put off
            // to 20-Dec-2023.
            Assert.Equal("01-Dec-2023", d["Permission"]);
            Assert.True(Has(dal.ShowDueDatePermissionStudents(c.CourseId, c.BranchId, c.Sem1, ""), "RollNo", roll));
            DataRow a = Row(dal.ShowFeeAdjustments(c.CourseId, 0, -1, 0, 0, 'S'), "RollNo", roll);
            // The concession is 20000 less the new 15000.
            Assert.Equal(5000, I(a["ConcessionAmount"]));
        }

        [Fact]
        public void CommittedFeesAdvancesAndReceiptsAreImported()
        {
            var dal = new CAPAdminDAL();
            int rev = Head("Hostel");
            string roll = "K" + c.Sfx;
            c.Admit(roll, "Imported " + c.Sfx);
            Assert.Equal(3, dal.GetDataToImportCommitedFees().Tables.Count);
            var dt = Tbl("RollNo,RevenueId:i,YearId:i,Amount:d,DueDate:t,AcadamicYear:i", roll, rev, c.Year1, 12000, new DateTime(2024, 1, 31), 2024);
            Assert.Equal("", dal.ImportCommittedFees(dt));
            var adv = Tbl("RollNo,Amount:d", roll, 5000);
            // Importing with the advance table records 5000 as paid against the 12000 due, which
            // leaves 7000.
            Assert.Equal("", dal.ImportCommittedFees(dt, adv));
            DataRow due = dal.GetStudentFees(roll).Tables[1].Rows[0];
            Assert.Equal(5000, I(due["AmountPaid"]));
            Assert.Equal(7000, I(due["BalanceAmount"]));

            // The master's SerialNo "1" matches the details' RefNo 1, which ties the 2000 payment
            // to this receipt.
            var master = Tbl("SerialNo,RollNo,ReceiptDate,PayMode,DDNo,DDDate,Branch,Bank,ReceiptNo", "1", roll, "12-Jan-2024", "CA", "", "", "", "", "IMP" + c.Sfx);
            var details = Tbl("RefNo:i,FeeTypeId:i,RevenueId:i,PayingAmount:i,FineAmount:i,YearId:i", 1, 0, rev, 2000, 0, c.Year1);
            Assert.Equal("", dal.ImportFeeReceipts(master, details, 1));
            Assert.True(Has(dal.GetDataToImportReceipts().Tables[3], "ReceiptNo", "IMP" + c.Sfx));
            // The receipt lowers the balance from 7000 to 5000.
            Assert.Equal(5000, I(dal.GetStudentFees(roll).Tables[1].Rows[0]["BalanceAmount"]));
            // Importing the same receipt number a second time fails and names that receipt.
            Assert.StartsWith("Error in Receipt.No:IMP" + c.Sfx, dal.ImportFeeReceipts(master, details, 1));
        }
    }
}
