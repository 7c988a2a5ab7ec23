using System;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.Part01Db;
namespace CAP.Tests
{
    public class Part12TmpTests
    {
        [Fact]
        public void Probe()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            DateTime day = new DateTime(2037, 8, 3);
            string r = ""; Exec("insert into tblAccReceipts (ReceiptNo, RevenueId, Amount, DOP, ReceivedFrom) values ('P12TMP', 1, 400, '2037-08-03', 'P12TMP')"); Exec("insert into tblAccExpenditures (VoucherNo, ExpenditureId, Amount, DOP, PaidTo) values ('P12TMP', 1, 250, '2037-08-03', 'P12TMP')");
            foreach (var d in new[] { day.AddDays(-1), day, day.AddDays(1), day.AddDays(2) }) r += d.ToString("dd") + ":" + dal.GetOpeningBalance(d) + " ";
            r += " total:" + Scalar("select (select sum(Amount) from tblAccReceipts) - (select sum(Amount) from tblAccExpenditures)");
            Exec("delete from tblAccReceipts where ReceiptNo='P12TMP'"); Exec("delete from tblAccExpenditures where VoucherNo='P12TMP'"); Assert.Equal("", r);
        }
    }
}
