using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Fee defaulters, previous years' dues, the day's receipts, receipt search and print, staff-wise collection.</summary>
    public class Part06FeeTests : IClassFixture<Part06Fixture>
    {
        readonly Part06Fixture f;
        public Part06FeeTests(Part06Fixture f) { this.f = f; Part06Web.Begin(); }

        static bool Has(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Any(r => r[col].ToString() == val.ToString());

        int Head(string name)
        {
            name += " " + f.Sfx;
            f.Cleanup.Add("delete from tblRevenueHeads where RevenueName='" + name + "'");
            f.Cleanup.Insert(0, "delete from tblFeeTypes where RevenueId=(select RevenueId from tblRevenueHeads where RevenueName='" + name + "')");
            Part01Db.Exec("insert into tblRevenueHeads (RevenueId, RevenueName) select ifnull(min(t.RevenueId + 1), 1), @p0 from (select 0 RevenueId union all " +
                "select RevenueId from tblRevenueHeads) t where not exists (select 1 from tblRevenueHeads u where u.RevenueId = t.RevenueId + 1)", name);
            return Part01Db.Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", name);
        }

        [Fact]
        public void FeesOwedPaidAndPrintedOnTheDaysReports()
        {
            var dal = new CAPAdminDAL();
            int rev = Head("Course Fee"), lib = Head("Library Fee");
            Assert.Equal("", dal.InsertUpdateFeeTypes('I', 0, f.Cls.CourseId, 40000, 10, f.Cls.Year1, 0, 'S', rev, 'A', 2023, 0));
            Assert.Equal("", dal.InsertUpdateFeeTypes('I', 0, f.Cls.CourseId, 2000, 0, f.Cls.Year1, 0, 'S', lib, 'A', 2023, 0));
            int ft = Part01Db.Int("select FeeTypeId from tblFeeTypes where RevenueId=@p0", rev), libFt = Part01Db.Int("select FeeTypeId from tblFeeTypes where RevenueId=@p0", lib);
            string roll, roll2;
            int sid = f.Student("F1", out roll), sid2 = f.Student("F2", out roll2);
            var dates = new DataTable();
            foreach (string col in new[] { "SemesterFeeId", "CourseId", "YearId", "FeeTypeId" }) dates.Columns.Add(col, typeof(int));
            dates.Columns.Add("DueDate", typeof(DateTime)); dates.Columns.Add("Batch", typeof(int));
            dates.Rows.Add(0, f.Cls.CourseId, f.Cls.Year1, ft, new DateTime(2023, 9, 15), 2023);
            Assert.Equal("", dal.ApplyStudentsFees(f.Cls.CourseId, f.Cls.Year1, 2023, dates, ft.ToString(), 2023));

            var fees = new DataTable("TblFees");
            fees.Columns.Add("RevenueId", typeof(int)); fees.Columns.Add("YearId", typeof(int));
            fees.Columns.Add("PayingAmount", typeof(double)); fees.Columns.Add("FineAmount", typeof(double));
            fees.Rows.Add(rev, f.Cls.Year1, 30000, 0);
            string receipt;
            Assert.Equal("", dal.InsertFeePaymentDetails(roll, "10-Oct-2023", "DD", 0, "DD77" + f.Sfx, "Main Branch", "05-Oct-2023", "SBI", out receipt, fees, "", true, 1, 0, "first term"));

            // defaulters: both owe the course fee past its due date (one in part)
            DataSet def = dal.GetFeeDefaultersNew(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 0, 'A', ft);
            Assert.Equal(10000.0, Convert.ToDouble(def.Tables[0].Select("RollNo='" + roll + "'")[0]["Balance"]));
            Assert.Equal(40000.0, Convert.ToDouble(def.Tables[0].Select("RollNo='" + roll2 + "'")[0]["Balance"]));
            Assert.Equal(2L, Convert.ToInt64(def.Tables[1].Rows[0]["NoOfStudents"]));

            // the receipt found by number and printed; the due line shows what is still owed
            double due;
            DataSet rs = dal.SearchReceipts(receipt, "10-Oct-2023", "", out due);
            Assert.Equal(10000.0, due);
            Assert.Equal(roll, rs.Tables[0].Rows[0]["ReceivedFrom"]);
            Assert.Equal("DD77" + f.Sfx, rs.Tables[2].Rows[0]["DDNo"]);
            string html = new General().ReceiptOnWhitePaper(null, receipt, "10-Oct-2023");
            Assert.Contains(roll, html);
            Assert.Contains("Course Fee " + f.Sfx, html);
            Assert.Contains("30000.00", html);
            Assert.Contains("DD No:DD77" + f.Sfx, html);
            Assert.Contains("Due Amount:&nbsp;10000.00", html);
            Assert.Contains("first term", html);
            Assert.Empty(dal.SearchReceipts("", "11-Oct-2023", "", out due).Tables[0].Select("ReceiptNo='" + receipt + "'"));
            Assert.NotEmpty(dal.SearchReceipts("", "01-Oct-2023", "31-Oct-2023", out due).Tables[0].Select("ReceiptNo='" + receipt + "'"));

            // the day's receipts by head, and receipt by receipt
            Assert.Equal(30000.0, Convert.ToDouble(dal.GetAggregateReceiptsReport("10/10/2023").Select("RevenueId=" + rev)[0]["Amount"]));
            DataSet day = dal.GetFeeParticularsOnDay("10/10/2023");
            Assert.True(Has(day.Tables[0], "ReceiptNo", receipt) && Has(day.Tables[1], "RevenueId", rev));
            Assert.Equal(30000.0, Convert.ToDouble(day.Tables[2].Select("ReceiptNo='" + receipt + "'")[0]["Amount"]));
            DataSet staff = dal.StaffFeeCollection("10-Oct-2023", "10-Oct-2023");
            Assert.True(Convert.ToDouble(staff.Tables[0].Select("UserId=1")[0]["Amount"]) >= 30000);
            Assert.True(Has(staff.Tables[1], "ReceiptNo", receipt));

            // last year's library fee entered for the class: "-" leaves a student out; saved again it takes the new amount
            DataSet prev = dal.GetPreviousFeeDues(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 0, f.Cls.Year1);
            Assert.True(Has(prev.Tables[0], "RollNo", roll2) && Has(prev.Tables[1], "FeeTypeId", libFt));
            Assert.Equal("", dal.SavePreviousDues(new[] { sid, sid2 }, f.Cls.Year1, new[] { libFt }, new[] { "1500", "-" }));
            Assert.Equal("", dal.SavePreviousDues(new[] { sid, 0 }, f.Cls.Year1, new[] { libFt }, new[] { "1800", "-" }));
            DataTable dues = dal.GetPreviousFeeDues(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 0, f.Cls.Year1).Tables[2];
            Assert.Equal(1800.0, Convert.ToDouble(dues.Select("StudentId=" + sid + " and RevenueId=" + lib)[0]["Amount"]));
            Assert.Empty(dues.Select("StudentId=" + sid2 + " and RevenueId=" + lib));
            Assert.Contains("Index was outside", dal.SavePreviousDues(new[] { sid }, f.Cls.Year1, new[] { libFt, ft }, new[] { "100" }));
        }

        [Fact]
        public void ReceiptsAndExpendituresAreCorrectedAndRemovedWithTheirHistory()
        {
            var dal = new CAPAdminDAL();
            int rev = Head("Tuition");
            Assert.Equal("", dal.InsertUpdateFeeTypes('I', 0, f.Cls.CourseId, 40000, 0, f.Cls.Year1, 0, 'S', rev, 'A', 2023, 0));
            int ft = Part01Db.Int("select FeeTypeId from tblFeeTypes where RevenueId=@p0", rev);
            string roll;
            int sid = f.Student("X1", out roll);
            var dates = new DataTable();
            foreach (string col in new[] { "SemesterFeeId", "CourseId", "YearId", "FeeTypeId" }) dates.Columns.Add(col, typeof(int));
            dates.Columns.Add("DueDate", typeof(DateTime)); dates.Columns.Add("Batch", typeof(int));
            Assert.Equal("", dal.ApplyStudentsFees(f.Cls.CourseId, f.Cls.Year1, 2023, dates, ft.ToString(), 2023));
            var fees = new DataTable("TblFees");
            fees.Columns.Add("RevenueId", typeof(int)); fees.Columns.Add("YearId", typeof(int));
            fees.Columns.Add("PayingAmount", typeof(double)); fees.Columns.Add("FineAmount", typeof(double));
            fees.Rows.Add(rev, f.Cls.Year1, 30000, 0);
            string receipt;
            Assert.Equal("", dal.InsertFeePaymentDetails(roll, "12-Oct-2023", "CA", 0, "", "", "", "", out receipt, fees, "", true, 1, 0, ""));
            Func<double> balance = () => Convert.ToDouble(Part01Db.Scalar("select Amount - AmountPaid from tblFeesDues where StudentId=@p0 and RevenueId=@p1", sid, rev));
            Assert.Equal(10000.0, balance());

            DataRow line = dal.GetAccountTransactions('R', "12-Oct-2023", "12-Oct-2023", roll, "").Rows.Cast<DataRow>().Single();
            Assert.Equal("F", line["TransTableType"]);
            int slno = Convert.ToInt32(line["SlNo"]);
            Assert.Equal("", dal.UpdateAccountReceipt(slno, sid, 25000, "13-Oct-2023", "CH", 0, "CH1", "Main", "13-Oct-2023", "cheque", 1, "F", 1, "amount typed wrong"));
            Assert.Equal(15000.0, balance());
            DataRow changed = dal.GetAccountTransactions('R', "13-Oct-2023", "13-Oct-2023", "", receipt).Rows.Cast<DataRow>().Single();
            Assert.Equal(25000.0, Convert.ToDouble(changed["Amount"]));
            Assert.Empty(dal.GetAccountTransactions('E', "13-Oct-2023", "13-Oct-2023", roll, "").Rows);

            // an account receipt and an expenditure, as the receipt and expenditure screens leave them
            Part01Db.Exec("insert into tblAccReceipts (ReceiptNo, RevenueId, Amount, DOP, PayMethod, ReceivedFrom) values (@p0, @p1, 500, '2023-10-13', 'CA', @p2)", "AR" + f.Sfx, rev, "Visitor" + f.Sfx);
            Part01Db.Exec("insert into tblAccExpenditures (VoucherNo, ExpenditureId, Amount, DOP, PayMethod, PaidTo) values (@p0, 1, 900, '2023-10-13', 'CA', 'Plumber')", "VR" + f.Sfx);
            f.Cleanup.Insert(0, "delete from tblAccReceipts where ReceiptNo='AR" + f.Sfx + "'");
            f.Cleanup.Add("delete from tblAccExpenditures where VoucherNo='VR" + f.Sfx + "'");
            f.Cleanup.Add("delete from tblAccountsHistory where RefNo in ('" + receipt + "', 'AR" + f.Sfx + "', 'VR" + f.Sfx + "')");
            int acc = Convert.ToInt32(dal.GetAccountTransactions('R', "13-Oct-2023", "13-Oct-2023", "", "AR" + f.Sfx).Rows[0]["SlNo"]);
            int exp = Convert.ToInt32(dal.GetAccountTransactions('E', "13-Oct-2023", "13-Oct-2023", "", "VR" + f.Sfx).Rows[0]["SlNo"]);
            Assert.Equal("", dal.UpdateAccountReceipt(acc, rev, 600, "13-Oct-2023", "CA", 0, "", "", "", "hall rent", 0, "A", 1, "short by 100"));
            Assert.Equal("", dal.UpdateAccountExpenditure(exp, 950, "14-Oct-2023", "CA", 0, "", "", "", "repairs", 'E', 0));
            Assert.Equal(950.0, Convert.ToDouble(dal.GetAccountTransactions('E', "14-Oct-2023", "14-Oct-2023", "", "VR" + f.Sfx).Rows[0]["Amount"]));
            Assert.Equal("", dal.DeleteAccountReceipt(acc, "A", rev, 0, 1, "duplicate"));
            Assert.Equal("", dal.DeleteAccountExpenditure(exp, 1, 'E', 1));
            Assert.StartsWith("No such expenditure", dal.DeleteAccountExpenditure(exp, 1, 'E', 1));
            Assert.Equal("", dal.DeleteAccountReceipt(slno, "F", sid, 0, 1, "paid by mistake"));
            Assert.Equal(40000.0, balance());

            string today = DateTime.Today.ToString("dd-MMM-yyyy");
            DataTable hist = dal.GetAccountTransactionsHistory('R', today, today);
            Assert.Equal("paid by mistake", hist.Select("RefNo='" + receipt + "' and Action='Deleted'")[0]["Reason"]);
            Assert.Equal(30000.0, Convert.ToDouble(hist.Select("RefNo='" + receipt + "' and Action='Changed'")[0]["OldAmount"]));
            DataSet byUser = dal.GetAccountTransactionsHistory('A', today, today, true);
            Assert.True(Convert.ToInt32(byUser.Tables[0].Select("UserId=1")[0]["NoOfDeletions"]) >= 3);
            Assert.Contains(byUser.Tables[1].Rows.Cast<DataRow>(), r => r["RefNo"].ToString() == "VR" + f.Sfx);
        }
    }
}
