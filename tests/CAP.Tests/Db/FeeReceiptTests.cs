/*
 * Exercises the fee and accounts side of the admin data layer end to end against the test
 * database. A private helper creates a uniquely named revenue head and its fee type, and registers
 * cleanup statements. A second helper charges that fee to the batch and pays 30000 of the 40000
 * towards it, producing a receipt number. The first test follows the receipt through defaulters,
 * search, printing (both directly and over HTTP), day reports and previous-year dues. The second
 * test changes and deletes fee receipts, account receipts and expenditures, then checks balances
 * and the history of those changes.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TableHelpers;

namespace CAP.Tests
{
    /// <summary>Fee defaulters, previous years' dues, the day's receipts, receipt search and print, staff-wise collection, and the accounts
    /// transactions screen (receipts and expenditures corrected and removed, with their history).</summary>
    public class FeeReceiptTests : IClassFixture<StaffedClass>
    {
        /// <summary>
        /// Class fixture shared by both tests; its Cleanup list collects SQL to remove the rows
        /// created here.
        /// </summary>
        readonly StaffedClass f;
        public FeeReceiptTests(StaffedClass f) { this.f = f; WebRequest.Begin(); }

        /// <summary>A fee head with a fee type of the course's first year (the FeeTypeId comes out).</summary>
        int Head(string name, int amount, out int feeType)
        {
            name += " " + f.Sfx;
            // The fee-type delete finds its head by name through a subquery, so it is put at the
            // front of the list, ahead of the head's own delete.
            f.Cleanup.Add("delete from tblRevenueHeads where RevenueName='" + name + "'");
            f.Cleanup.Insert(0, "delete from tblFeeTypes where RevenueId=(select RevenueId from tblRevenueHeads where RevenueName='" + name + "')");
            // Picks the smallest unused RevenueId above 0: ids 1, 2 and 4 give the candidates 1
            // (taken), 3 and 5, so the head gets 3; with an empty table the result is 1.
            TestDb.Exec("insert into tblRevenueHeads (RevenueId, RevenueName) select ifnull(min(t.RevenueId + 1), 1), @p0 from (select 0 RevenueId union all " +
                "select RevenueId from tblRevenueHeads) t where not exists (select 1 from tblRevenueHeads u where u.RevenueId = t.RevenueId + 1)", name);
            int rev = TestDb.Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", name);
            // Creates the fee type for the course and year of the fixture, with the given amount,
            // for the 2023 batch.
            Ok(new CAPAdminDAL().InsertUpdateFeeTypes('I', 0, f.C, amount, 10, f.Y, 0, 'S', rev, 'A', 2023, 0));
            feeType = TestDb.Int("select FeeTypeId from tblFeeTypes where RevenueId=@p0", rev);
            return rev;
        }

        /// <summary>The fee type charged to the batch (due 15 Sep 2023), and a receipt of 30000 towards it from the first student.</summary>
        string ChargeAndPay(int feeType, int rev, string roll, string date, string payMethod, string ddNo)
        {
            var dal = new CAPAdminDAL();
            // One due-date row for the fee type, which ApplyStudentsFees uses to charge the 2023
            // batch.
            DataTable dates = Tbl("SemesterFeeId:int,CourseId:int,YearId:int,FeeTypeId:int,DueDate:date,Batch:int",
                new object[] { 0, f.C, f.Y, feeType, new DateTime(2023, 9, 15), 2023 });
            Ok(dal.ApplyStudentsFees(f.C, f.Y, 2023, dates, feeType.ToString(), 2023));
            DataTable fees = Tbl("RevenueId:int,YearId:int,PayingAmount:double,FineAmount:double", new object[] { rev, f.Y, 30000, 0 });
            // The table name is set to TblFees before it is passed to the payment insert.
            fees.TableName = "TblFees";
            string receipt;
            // Records 30000 against the head with no fine; the receipt number comes back through
            // the out parameter.
            Ok(dal.InsertFeePaymentDetails(roll, date, payMethod, 0, ddNo, "Main Branch", date, "SBI", out receipt, fees, "", true, 1, 0, "first term"));
            return receipt;
        }

        [Fact]
        public void FeesOwedPaidAndPrintedOnTheDaysReports()
        {
            var dal = new CAPAdminDAL();
            // The course fee of 40000 is charged and paid below; the library fee of 2000 is used
            // only for previous dues.
            int ft, libFt, rev = Head("Course Fee", 40000, out ft), lib = Head("Library Fee", 2000, out libFt);
            string roll, roll2, dd = "DD77" + f.Sfx;
            int sid = f.Student("F1", out roll), sid2 = f.Student("F2", out roll2);
            string receipt = ChargeAndPay(ft, rev, roll, "10-Oct-2023", "DD", dd);

            // defaulters: both owe the course fee past its due date (one in part)
            DataSet def = dal.GetFeeDefaultersNew(f.C, f.B, f.S, 0, 'A', ft);
            // The first student paid 30000 of 40000 and owes 10000; the second paid nothing and
            // owes the full 40000.
            Assert.Equal(new[] { 10000.0, 40000.0 }, new[] { roll, roll2 }.Select(r => Dbl(TestDb.Row(def.Tables[0], "RollNo", r)["Balance"])).ToArray());
            // the count is of the students listed (a student the class's other test made may owe it too)
            Assert.Equal(def.Tables[0].Select().Select(r => r["RollNo"]).Distinct().Count(), Int(def.Tables[1].Rows[0]["NoOfStudents"]));

            // the receipt found by number and printed; the due line shows what is still owed
            double due;
            DataSet rs = dal.SearchReceipts(receipt, "10-Oct-2023", "", out due);
            // The due returned with the search is the 10000 still owed on the course fee.
            Assert.Equal(10000.0, due); Assert.Equal(roll, rs.Tables[0].Rows[0]["ReceivedFrom"]);
            string html = new General().ReceiptOnWhitePaper(null, receipt, "10-Oct-2023");
            foreach (string s in new[] { roll, "Course Fee " + f.Sfx, "30000.00", "DD No:" + dd, "Due Amount:&nbsp;10000.00", "first term" }) Assert.Contains(s, html);
            // printed from the site with the search's own result handed over, as the receipts screen does
            html = new System.Net.WebClient().DownloadString("http://127.0.0.1:8080/ajax/call.ashx?method=ReceiptOnWhitePaper&DsReceiptDetails=CAPAdminDAL.SearchReceipts&ReceiptNo="
                + receipt + "&ReceiptDate=10-Oct-2023&FromDate=10-Oct-2023&ToDate=");
            // The same receipt is printed through the site's ajax handler, with the search method
            // named in the query; the due line is not checked here.
            foreach (string s in new[] { roll, "Course Fee " + f.Sfx, "30000.00", "DD No:" + dd, "first term" }) Assert.Contains(s, html);
            // A single date with no end date searches that day only, so 11 Oct misses a receipt
            // dated 10 Oct, while the October range finds it.
            Assert.False(TestDb.Has(dal.SearchReceipts("", "11-Oct-2023", "", out due).Tables[0], "ReceiptNo", receipt));
            Assert.True(TestDb.Has(dal.SearchReceipts("", "01-Oct-2023", "31-Oct-2023", out due).Tables[0], "ReceiptNo", receipt));

            // the day's receipts by head, receipt by receipt, and by the user who took them
            Assert.Equal(30000.0, Dbl(TestDb.Row(dal.GetAggregateReceiptsReport("10/10/2023"), "RevenueId", rev)["Amount"]));
            DataSet day = dal.GetFeeParticularsOnDay("10/10/2023");
            Assert.True(TestDb.Has(day.Tables[0], "ReceiptNo", receipt) && TestDb.Has(day.Tables[1], "RevenueId", rev));
            Assert.Equal(30000.0, Dbl(TestDb.Row(day.Tables[2], "ReceiptNo", receipt)["Amount"]));
            DataSet staff = dal.StaffFeeCollection("10-Oct-2023", "10-Oct-2023");
            // At least 30000 rather than exactly, since user 1 may have taken other receipts on
            // that day.
            Assert.True(Dbl(TestDb.Row(staff.Tables[0], "UserId", 1)["Amount"]) >= 30000 && TestDb.Has(staff.Tables[1], "ReceiptNo", receipt));

            // last year's library fee entered for the class: "-" leaves a student out; saved again it takes the new amount
            DataSet prev = dal.GetPreviousFeeDues(f.C, f.B, f.S, 0, f.Y);
            Assert.True(TestDb.Has(prev.Tables[0], "RollNo", roll2) && TestDb.Has(prev.Tables[1], "FeeTypeId", libFt));
            // Amounts are given one per student for the single fee type, and "-" leaves the second
            // student without a due.
            Ok(dal.SavePreviousDues(new[] { sid, sid2 }, f.Y, new[] { libFt }, new[] { "1500", "-" }));
            // Saved again, the first student's amount is replaced by 1800; passing 0 in place of
            // the second student's id adds nothing for that student.
            Ok(dal.SavePreviousDues(new[] { sid, 0 }, f.Y, new[] { libFt }, new[] { "1800", "-" }));
            DataTable dues = dal.GetPreviousFeeDues(f.C, f.B, f.S, 0, f.Y).Tables[2];
            Assert.Equal(1800.0, Dbl(dues.Select("StudentId=" + sid + " and RevenueId=" + lib)[0]["Amount"]));
            Assert.Empty(dues.Select("StudentId=" + sid2 + " and RevenueId=" + lib));
            // One amount for two fee types makes the save return a message containing the
            // index-out-of-range text rather than throw.
            Assert.Contains("Index was outside", dal.SavePreviousDues(new[] { sid }, f.Y, new[] { libFt, ft }, new[] { "100" }));
        }

        [Fact]
        public void ReceiptsAndExpendituresAreCorrectedAndRemovedWithTheirHistory()
        {
            var dal = new CAPAdminDAL();
            int ft, rev = Head("Tuition", 40000, out ft);
            string roll, ar = "AR" + f.Sfx, vr = "VR" + f.Sfx, today = DateTime.Today.ToString("dd-MMM-yyyy");
            int sid = f.Student("X1", out roll);
            string receipt = ChargeAndPay(ft, rev, roll, "12-Oct-2023", "CA", "");
            // Reads the student's remaining balance on the tuition head straight from tblFeesDues.
            Func<double> balance = () => Dbl(TestDb.Scalar("select BalanceAmount from tblFeesDues where StudentId=@p0 and RevenueId=@p1", sid, rev));
            // A fee receipt appears among the transactions with TransTableType "F", so it is
            // changed through the fee path below.
            DataRow line = dal.GetAccountTransactions('R', "12-Oct-2023", "12-Oct-2023", roll, "").Select().Single();
            int slno = Int(line["SlNo"]);
            Assert.Equal("F", line["TransTableType"]);
            Ok(dal.UpdateAccountReceipt(slno, sid, 25000.5, "13-Oct-2023", "CH", 0, "CH1", "Main", "13-Oct-2023", "cheque", 1, "F", 1, "amount typed wrong"));
            // Changing the amount to 25000.5 leaves 40000 - 25000.5 = 14999.5 owed.
            Assert.Equal(14999.5, balance());
            Assert.Equal(25000.5, Dbl(dal.GetAccountTransactions('R', "13-Oct-2023", "13-Oct-2023", "", receipt).Select().Single()["Amount"]));
            // The change adds nothing to the expenditure side for that student.
            Assert.Empty(dal.GetAccountTransactions('E', "13-Oct-2023", "13-Oct-2023", roll, "").Rows);

            // an account receipt and an expenditure, as the receipt and expenditure screens leave them
            TestDb.Exec("insert into tblAccReceipts (ReceiptNo, RevenueId, Amount, DOP, PayMethod, ReceivedFrom) values (@p0, @p1, 500, '2023-10-13', 'CA', 'Visitor')", ar, rev);
            TestDb.Exec("insert into tblAccExpenditures (VoucherNo, ExpenditureId, Amount, DOP, PayMethod, PaidTo) values (@p0, 1, 900, '2023-10-13', 'CA', 'Plumber')", vr);
            f.Cleanup.Insert(0, "delete from tblAccReceipts where ReceiptNo='" + ar + "'");
            f.Cleanup.AddRange(new[] { "delete from tblAccExpenditures where VoucherNo='" + vr + "'", "delete from tblAccountsHistory where RefNo in ('" + receipt + "', '" + ar + "', '" + vr + "')" });
            int acc = Int(dal.GetAccountTransactions('R', "13-Oct-2023", "13-Oct-2023", "", ar).Rows[0]["SlNo"]);
            int exp = Int(dal.GetAccountTransactions('E', "13-Oct-2023", "13-Oct-2023", "", vr).Rows[0]["SlNo"]);
            // The "A" type marks an account receipt, whose amount changes from 500 to 600 with a
            // reason recorded.
            Ok(dal.UpdateAccountReceipt(acc, rev, 600, "13-Oct-2023", "CA", 0, "", "", "", "hall rent", 0, "A", 1, "short by 100"));
            Ok(dal.UpdateAccountExpenditure(exp, 950, "14-Oct-2023", "CA", 0, "", "", "", "repairs", 'E', 0));
            Assert.Equal(950.0, Dbl(dal.GetAccountTransactions('E', "14-Oct-2023", "14-Oct-2023", "", vr).Rows[0]["Amount"]));
            Ok(dal.DeleteAccountReceipt(acc, "A", rev, 0, 1, "duplicate")); Ok(dal.DeleteAccountExpenditure(exp, 1, 'E', 1));
            // Deleting the same expenditure a second time returns a message instead of succeeding.
            Assert.StartsWith("No such expenditure", dal.DeleteAccountExpenditure(exp, 1, 'E', 1));
            // Deleting the fee receipt restores the student's full 40000 balance.
            Ok(dal.DeleteAccountReceipt(slno, "F", sid, 0, 1, "paid by mistake")); Assert.Equal(40000.0, balance());

            DataTable hist = dal.GetAccountTransactionsHistory('R', today, today);
            Assert.Equal("paid by mistake", hist.Select("RefNo='" + receipt + "' and Action='Deleted'")[0]["Reason"]);
            // The Changed entry keeps the original 30000 as its old amount.
            Assert.Equal(30000.0, Dbl(hist.Select("RefNo='" + receipt + "' and Action='Changed'")[0]["OldAmount"]));
            DataSet byUser = dal.GetAccountTransactionsHistory('A', today, today, true);
            // At least three deletions by user 1 today: the account receipt, the expenditure and
            // the fee receipt.
            Assert.True(Int(TestDb.Row(byUser.Tables[0], "UserId", 1)["NoOfDeletions"]) >= 3 && TestDb.Has(byUser.Tables[1], "RefNo", vr));
        }
    }
}
