/*
 * Integration tests that drive CAPStoresDAL against a live database: the central stores (purchase
 * orders, receipts, indents, issues, budgets), the accounts (cheques, bank book, refunds, vehicle
 * bills, revenue heads), the hostels and mess, and labs. Each test calls WebRequest.Begin before
 * it builds a DAL and makes its rows under names or ids it alone uses, so it can find them again
 * and delete them. It then walks the DAL's insert, update, refusal and delete paths, checking each
 * step with a DAL reader or a direct query. DAL writers return "" on success and a message
 * otherwise, and the tests assert on message prefixes such as InUse, "Duplicate entry" and
 * "Quantity not available". Rows are removed in a finally block or a fixture's Dispose, rows that
 * refer to others first.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    /// <summary>A category, subcategory, unit and item of the categorised stores, made through the DAL and removed with what refers to them.</summary>
    public sealed class StoresItem : IDisposable
    {
        /// <summary>
        /// Every name the fixture makes carries this suffix. The constructor uses it to find its
        /// new rows again by name, and Dispose uses it to find the supplier that a test made.
        /// </summary>
        public readonly string S = Suffix();
        public int Cat, Sub, Unit, Item;
        /// <summary>
        /// The lowest existing department id. The fixture creates no department, so the database
        /// must already hold one.
        /// </summary>
        public readonly int Dept = Int("select min(DepartmentId) from tblDepartments");

        /// <summary>
        /// The insert calls return only an error string, so each new id is read back by finding the
        /// row by name in the matching DAL list. The order matters: the subcategory takes Cat, and
        /// the item takes Cat, Sub and Unit. The item's 12.5 is the rate that the budget figure in
        /// IndentsIssuesAndConsumption works from.
        /// </summary>
        public StoresItem(CAPStoresDAL dal)
        {
            Assert.Equal("", dal.InsertUpdateDeleteCategory(0, "P12 Cat " + S, "I"));
            Cat = I(Row(dal.getCategories(), "CatName", "P12 Cat " + S)["CatId"]);
            Assert.Equal("", dal.InsertUpdateDeleteSubCategory(0, "P12 Sub " + S, Cat, "I"));
            Sub = I(Row(dal.getSubCategories(Cat), "SubCatName", "P12 Sub " + S)["SubCatId"]);
            Assert.Equal("", dal.InsertUpdateDeleteUnits(0, "P12 U" + S, "I"));
            Unit = I(Row(dal.getUnits(), "UnitName", "P12 U" + S)["UnitId"]);
            Assert.Equal("", dal.InsertUpdateDeleteItems(0, "P12 Item " + S, Cat, Sub, Unit, "I", 12.5));
            Item = I(Row(dal.getItems(Cat, Sub), "ItemName", "P12 Item " + S)["ItemId"]);
        }

        /// <summary>
        /// Deletes everything that names the item before the item itself. Issues and stock rows are
        /// deleted by ItemId. Consumption, indent, receipt and order headers are deleted through
        /// the detail lines that name the item. After that come the test's supplier, the
        /// subcategories, the category and the unit.
        /// </summary>
        public void Dispose()
        {
            foreach (string sql in new[] {
                "delete from tblStoresIssues where ItemId=@p0", "delete from tbldeptconsumes where ConsumptionId in (select ConsumptionId from tbldeptconsumesdetails where ItemId=@p0)",
                "delete from tblIndents where IndentId in (select IndentId from tblIndentsDetails where ItemId=@p0)",
                "delete from tblReceipts where ReceiptId in (select ReceiptID from tblReceiptDetails where ItemId=@p0)",
                "delete from tblPurchaseOrders where POId in (select PurchaseOrderId from tblPurchaseOrderDetails where ItemId=@p0)",
                "delete from tblCentralStoresStock where ItemId=@p0", "delete from tblstoresopstock where ItemId=@p0", "delete from tblStoresItems where ItemId=@p0" })
                Exec(sql, Item);
            // The supplier is made by a test, not by the fixture. It is found by its suffixed name
            // and deleted only after the orders that name it.
            Exec("delete from tblSuppliers where SupplierName=@p0", "P12 Sup " + S);
            // Subcategories go before the category they belong to.
            Exec("delete from tblStoresSubCategories where CatId=@p0", Cat);
            Exec("delete from tblStoresCategories where CatId=@p0", Cat);
            Exec("delete from tblStoresUnits where UnitId=@p0", Unit);
        }
    }

    /// <summary>
    /// Three flows of the central stores: buying and receiving goods, indenting and issuing them,
    /// and yearly department budgets.
    /// </summary>
    public class StoresPurchaseTests
    {
        [Fact]
        public void SuppliersPurchaseOrdersAndGoodsReceived()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            using (var st = new StoresItem(dal))
            {
                // from and to bracket the June 2037 dates given to the order and the receipts, so
                // the range queries below find them.
                string sup = "P12 Sup " + st.S, po = "P" + st.S, from = "01-Jun-2037", to = "30-Jun-2037";
                Assert.Equal("", dal.InsertUpdateSupplier(0, sup, "Town", "Main Road", "Ravi", "9000", "s@p12.in", "p12.in", st.Cat, 0, 0));
                int supId = Int("select SupplierId from tblSuppliers where SupplierName=@p0", sup);
                // A second insert under the same supplier name must be refused.
                Assert.StartsWith("Data already existing", dal.InsertUpdateSupplier(0, sup, "", "", "", "", "", "", st.Cat, 0, 0));
                // Passing the existing id updates the supplier in place. Location changes from
                // Town to City, and the next line checks it.
                Assert.Equal("", dal.InsertUpdateSupplier(supId, sup, "City", "Main Road", "Ravi", "9000", "s@p12.in", "p12.in", st.Cat, 0, 0));
                Assert.Equal("City", Row(dal.GetSuppliers(st.Cat, 0, 0), "SupplierId", supId)["Location"].ToString());
                Assert.True(Has(dal.GetSuppliers(), "SupplierId", supId));
                // No order names the item yet. The only thing linking supplier and item so far is
                // the category passed to InsertUpdateSupplier.
                Assert.True(Has(dal.GetItemsBySupplier(supId), "ItemId", st.Item));

                // One order line: 10 of the item at 12.5. The order id is 0 because the order does
                // not exist yet.
                var items = Tbl("PurchaseOrderId:i,ItemId:i,Quantity:i,Rate:d", 0, st.Item, 10, 12.5);
                // The total 125 is 10 × 12.5.
                Assert.Equal("", dal.InsertUpdatePurchaseOrder(0, st.Dept, po, st.Cat, st.Sub, supId, "05-Jun-2037", items, 125, 0, 5));
                int poId = Int("select POId from tblPurchaseOrders where PONo=@p0", po);
                // The same order number a second time is refused.
                Assert.StartsWith("Duplicate entry", dal.InsertUpdatePurchaseOrder(0, st.Dept, po, st.Cat, st.Sub, supId, "05-Jun-2037", items, 125, 0, 5));
                Assert.True(Has(dal.GetPurchaseOrderList(st.Dept), "POId", poId));
                Assert.Equal(10, I(Row(dal.GetPurchaseOrderDetails(poId), "ItemId", st.Item)["Quantity"]));
                // getPoList gives two tables: order headers keyed by POId, and lines keyed by
                // PurchaseOrderId.
                DataSet ds = dal.getPoList(st.Dept);
                Assert.True(Has(ds.Tables[0], "POId", poId) && Has(ds.Tables[1], "PurchaseOrderId", poId));
                Assert.True(Has(dal.GetPOListByCategory(st.Cat, 0, st.Item, st.Dept).Tables[0], "POId", poId));
                Assert.True(Has(dal.GetPOListBySupplierAndItem("PO", supId, st.Item, from, to, st.Dept).Tables[0], "POId", poId));
                // A July range on the same supplier finds nothing, which shows the dates really
                // filter.
                Assert.False(Has(dal.GetPOListBySupplierAndItem("PO", supId, 0, "01-Jul-2037", "31-Jul-2037", st.Dept).Tables[0], "POId", poId));
                Assert.True(Has(dal.GetPos(), "POId", poId));
                // getItemsBySupplier differs from GetItemsBySupplier only in case, and both are
                // checked.
                Assert.True(Has(dal.getItemsBySupplier(supId), "ItemId", st.Item));

                // The GRN number is taken from GetMaxGRNNo and passed to the receipt. GetGrnNo
                // must then list it for this order.
                int grn = I(dal.GetMaxGRNNo().Rows[0]["GrnNo"]);
                // 6 of the 10 ordered are received, for 75 = 6 × 12.5.
                var rec = Tbl("ReceiptID:i,ItemId:i,Quantity:i,Rate:d", 0, st.Item, 6, 12.5);
                Assert.Equal("", dal.InsertUpdateDeptReceipts(0, poId, "B" + st.S, grn, "10-Jun-2037", "DC1", rec, 'D', 75, 0));
                Assert.True(Has(dal.GetGrnNo(poId), "GrnNo", grn));
                // The order line's Received column now shows the 6.
                Assert.Equal(6, I(Row(dal.GetPurchaseOrderDetails(poId), "ItemId", st.Item)["Received"]));
                ds = dal.GetGrnDetails(poId, st.Dept);
                Assert.True(Has(ds.Tables[0], "GrnNo", grn) && Has(ds.Tables[1], "ItemId", st.Item));
                Assert.True(Has(dal.GetReceitsBySupplierItemAndPo(supId, st.Item, st.Dept, poId, from, to, "Receipts").Tables[0], "GrnNo", grn));

                // a receipt by bill and delivery dates
                var rec2 = Tbl("ReceiptID:i,ItemId:i,Quantity:i,Rate:d", 0, st.Item, 4, 12.5);
                // This overload takes bill and delivery dates instead of a GRN number. It receives
                // 4 more at 12.5 (50), bringing Received to 6 + 4 = 10, the whole order.
                Assert.Equal("", dal.InsertUpdateDeptReceipts(0, poId, "C" + st.S, "12-Jun-2037", "DC2", "12-Jun-2037", rec2, 'D', 50, 0));
                Assert.Equal(10, I(Row(dal.GetPurchaseOrderDetails(poId), "ItemId", st.Item)["Received"]));
                // the goods received are in the stock an indent's issue takes from; the indent names the stores item
                Assert.Equal("", dal.InsertUpdateIndent(0, st.Cat, st.Sub, 'G', st.Dept, "15-Jun-2037", Tbl("IndentId:i,ItemId:i,Quantity:i,IssuedQuantity:i,Remarks", 0, st.Item, 8, 0, "")));
                // The fixture's item is new, so the only indent line naming it is this one. That
                // is how the indent id is found.
                int indent = Int("select IndentId from tblIndentsDetails where ItemId=@p0", st.Item);
                Assert.Equal("P12 Item " + st.S, Row(dal.GetIndentDetails(indent), "ItemId", st.Item)["ItemName"]);
                Assert.Equal(8, I(Row(dal.getIndentReportDetails(st.Dept), "IndentId", indent)["Quantity"]));
                // Item ids, quantities and remarks go in as text; here each holds a single value.
                // Issuing 8 of the 10 received leaves 10 − 8 = 2 in stock.
                Assert.Equal("", dal.IssuesToDepartment(indent, st.Item.ToString(), "8", ""));
                Assert.Equal(2d, Convert.ToDouble(Row(dal.getItemWiseStock(st.Item), "ItemId", st.Item)["Stock"]));

                // While receipts and issues refer to them, deleting the supplier, the order or the
                // item ("D" mode) is refused.
                Assert.StartsWith(InUse, dal.DeleteSupplier(supId));
                Assert.StartsWith(InUse, dal.DeletePurchaseOrder(poId));
                Assert.StartsWith(InUse, dal.InsertUpdateDeleteItems(st.Item, "", st.Cat, st.Sub, st.Unit, "D", 0));
                // Removing the receipts directly lets the order be deleted. The supplier's delete
                // then succeeds because its only order is gone. The fixture clears the indent and
                // issues.
                Exec("delete from tblReceipts where POId=@p0", poId);
                Assert.Equal("", dal.DeletePurchaseOrder(poId));
                Assert.False(Has(dal.GetPos(), "POId", poId));
                Assert.Equal("", dal.DeleteSupplier(supId));
            }
        }

        /// <summary>
        /// One indent for 5 is issued in two parts around a failed all-or-none issue, and part of
        /// it is consumed by the department.
        /// </summary>
        [Fact]
        public void IndentsIssuesAndConsumption()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            using (var st = new StoresItem(dal))
            {
                // IssuesToDepartment takes no date, so its issue is looked up under today's date.
                string today = DateTime.Today.ToString("dd-MMM-yyyy");
                // One indent line: 5 of the item, none issued yet.
                var lines = Tbl("IndentId:i,ItemId:i,Quantity:i,IssuedQuantity:i,Remarks", 0, st.Item, 5, 0, "P12 lab");
                Assert.Equal("", dal.InsertUpdateIndent(0, st.Cat, st.Sub, 'G', st.Dept, "15-Jun-2037", lines));
                int indent = Int("select IndentId from tblIndentsDetails where ItemId=@p0", st.Item);
                // Nothing is issued yet, so the indent is pending.
                Assert.True(Has(dal.getPendingIndents(), "IndentId", indent));
                // With a date range getIndentsAll gives headers and lines. Without one it gives a
                // single table that still names the indent.
                DataSet ds = dal.getIndentsAll("01-Jun-2037", "30-Jun-2037");
                Assert.True(Has(ds.Tables[0], "IndentId", indent) && Has(ds.Tables[1], "ItemId", st.Item));
                Assert.True(Has(dal.getIndentsAll(), "IndentId", indent));
                Assert.True(Has(dal.GetIndentsForIssue(st.Dept, st.Cat, 0), "IndentId", indent));
                Assert.Equal(5, I(Row(dal.GetIndentDetails(indent), "ItemId", st.Item)["Quantity"]));
                Assert.True(Has(dal.GetIndentDetailsByDept(st.Dept), "IndentId", indent));
                // Pending is the whole 5, since nothing has been issued.
                Assert.Equal(5d, Convert.ToDouble(Row(dal.getItemsToPlaceIndent(st.Cat, 0, 0, st.Dept).Tables[0], "ItemId", st.Item)["Pending"]));
                // 62.5 = 5 × 12.5, the indent quantity times the rate the fixture gave the item,
                // compared to 1 decimal place.
                Assert.Equal(62.5, Convert.ToDouble(Row(dal.GetIndentBudgetLimit(st.Dept, 2037).Tables[0], "DepartmentId", st.Dept)["TotalAmount"]), 1);

                // Lists are comma-separated and run in parallel, here with a trailing comma. With
                // no stock yet, issuing 3 is refused.
                Assert.StartsWith("Quantity not available", dal.IssuesToDepartment(indent, st.Item + ",", "3,", "first,"));
                // Puts 10 of the item in stock, so issues can be made.
                Assert.Equal("", dal.SaveStocks(st.Item, 10));
                // all lines or none: 3 and 9 of a stock of 10 books nothing
                Assert.StartsWith("Quantity not available", dal.IssuesToDepartment(indent, st.Item + "," + st.Item, "3,9", "a,b"));
                // Counting straight from tblStoresIssues shows that no line of the refused issue
                // was written.
                Assert.Equal(0, Int("select count(*) from tblStoresIssues where ItemId=@p0", st.Item));
                // 3 are issued, leaving 10 − 3 = 7.
                Assert.Equal("", dal.IssuesToDepartment(indent, st.Item + ",", "3,", "first,"));
                Assert.Equal(7d, Convert.ToDouble(Row(dal.getItemWiseStock(st.Item), "ItemId", st.Item)["Stock"]));
                Assert.True(Has(dal.GetIssuesByDeptAndItem(st.Dept, st.Cat, 0, st.Item, today, today), "IndentId", indent));
                // The department holds what was issued to it: 3.
                Assert.Equal(3d, Convert.ToDouble(Row(dal.getDeptStocks(st.Cat, 0, 0, st.Dept).Tables[0], "ItemId", st.Item)["Stock"]));

                // Consuming 1.0 leaves the department 3 − 1 = 2. This time the check also filters
                // by subcategory.
                Assert.Equal("", dal.InsertUpdateDeptConsumption(0, st.Dept, Tbl("ConsumptionId:i,ItemId:i,Quantity:d", 0, st.Item, 1.0)));
                Assert.Equal(2d, Convert.ToDouble(Row(dal.getDeptStocks(st.Cat, st.Sub, 0, st.Dept).Tables[0], "ItemId", st.Item)["Stock"]));
                // The remaining 2 bring the issued total to 3 + 2 = 5, the indent's quantity, so
                // the indent leaves the pending list.
                Assert.Equal("", dal.IssuesToDepartment(indent, st.Item + ",", "2,", "rest,"));
                Assert.False(Has(dal.getPendingIndents(), "IndentId", indent));
                // Central stock is 10 saved − 5 issued = 5.
                Assert.Equal(5d, Convert.ToDouble(Row(dal.GetItemsStocks(st.Cat, 0, st.Item).Tables[0], "ItemId", st.Item)["Stock"]));
            }
        }

        [Fact]
        public void DepartmentBudgets()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            int dept = Int("select min(DepartmentId) from tblDepartments");
            // A budget year no other test uses. It is a string starting with 2037-, and rows are
            // found and deleted by it.
            string year = "2037-" + Suffix();
            try
            {
                // For an unseen year the table holds a row per department with Amount 0. The test
                // edits this table and sends it back to save.
                DataTable b = dal.GetBudgetDetails(year);
                Assert.Equal(0d, Convert.ToDouble(Row(b, "DepartmentId", dept)["Amount"]));
                Row(b, "DepartmentId", dept)["Amount"] = 50000;
                Assert.Equal("", dal.SaveBudgetDetails(year, b));
                Assert.Equal(50000d, Convert.ToDouble(Row(dal.GetBudgetDetails(year), "DepartmentId", dept)["Amount"]));
                // An empty year lists the budget years, which now include this one.
                Assert.True(Has(dal.GetBudgetDetails(""), "BudYear", year));
                // The limit query for 2037 picks up this year string, which starts with 2037-.
                Assert.True(Has(dal.GetIndentBudgetLimit(dept, 2037).Tables[1], "BudYear", year));
                // Saving the same year again replaces the amount; the second save succeeds and
                // reads back 60000.
                Row(b, "DepartmentId", dept)["Amount"] = 60000;
                Assert.Equal("", dal.SaveBudgetDetails(year, b));
                Assert.Equal(60000d, Convert.ToDouble(Row(dal.GetBudgetDetails(year), "DepartmentId", dept)["Amount"]));
            }
            finally { Exec("delete from tblbudgetmaster where BudYear=@p0", year); }
        }
    }

    /// <summary>
    /// Accounts: cheque receipts and payments against a bank account, fee refunds, vehicle bills
    /// against expenditure heads, and revenue head groups.
    /// </summary>
    public class BankBookAndRefundTests
    {
        /// <summary>
        /// Makes a revenue head ('I', id 0) and returns its id, found by name.
        /// </summary>
        static int Head(CAPStoresDAL dal, string name)
        {
            Assert.Equal("", dal.InsertUpdateRevenueHead('I', 0, name, 'O', "", 200));
            return Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", name);
        }

        /// <summary>
        /// Makes an expenditure head and returns its id, found by name.
        /// </summary>
        static int ExpHead(CAPStoresDAL dal, string name)
        {
            Assert.Equal("", dal.InsertUpdateAccExpenditureHead('I', 0, name));
            return Int("select ExpHeadId from tblExpenditureHeads where ExpenditureName=@p0", name);
        }

        [Fact]
        public void ChequesAndBankBook()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string s = Suffix(), acc = "P12AC" + s, rev = "P12 Rev " + s, exp = "P12 Exp " + s;
            // The receipt and the payment both fall on this one day, so the August and September
            // windows and the opening-balance pair can bracket it.
            DateTime day = new DateTime(2037, 8, 3);
            try
            {
                // The bank and the account, with an opening balance of 1000, are put in by SQL.
                Exec("insert into tblBanks (BankName) values (@p0)", "P12 Bank " + s);
                Exec("insert into tblBankAccounts (AccNo, AccHolderName, BankId, Branch, OpeningBalance) select @p0, 'College', BankId, 'Main', 1000 from tblBanks where BankName=@p1", acc, "P12 Bank " + s);
                Assert.True(Has(dal.GetCollegeBanks(), "AccNo", acc));

                // A cheque receipt of 400. Its row id and receipt number come back through out
                // parameters.
                Assert.Equal("", dal.InsertAccReceiptDetails(Head(dal, rev), 400, day, "CH", 0, "CQ" + s, "Main", day, "P12 cheque", "P12 Payer", out int recId, out string receiptNo));
                Assert.True(recId > 0);
                Assert.False(string.IsNullOrEmpty(receiptNo));
                // Marking the cheque Bounced is stored in ChequeStatus.
                Assert.Equal("", dal.UpdateReceivedCheques(recId, "Bounced", "No funds"));
                Assert.Equal("Bounced", Scalar("select ChequeStatus from tblAccReceipts where SlNo=@p0", recId).ToString());

                // A payment of 250 by cheque from the test's account. The account number is stored
                // in BankId, which cleanup relies on.
                Assert.Equal("", dal.InsertAccExpenditureDetails_Old(ExpHead(dal, exp), 250, day, "CH", acc, "CQ9" + s, "Main", day, "P12 pay", "P12 Vendor", out int expId, 1));
                Assert.True(expId > 0);
                Assert.Equal("", dal.UpdateIssuedCheques(expId));
                Assert.Equal(1, Int("select ChequeIssued from tblAccExpenditures where SlNo=@p0", expId));
                // The August bank book opens at the account's 1000, and its first row is the 250
                // debit.
                DataTable bank = dal.GetBankTransactions(acc, "01-Aug-2037", "31-Aug-2037", out double op, out string err);
                Assert.Equal("", err);
                Assert.Equal(1000d, op);
                Assert.Equal(250d, Convert.ToDouble(bank.Rows[0]["Debit"]));
                // September has no rows and opens at 1000 − 250 = 750.
                Assert.Equal(0, dal.GetBankTransactions(acc, "01-Sep-2037", "30-Sep-2037", out op, out err).Rows.Count);
                Assert.Equal(750d, op);

                // the cash carried forward: every receipt less every payment before the day (other tests' rows of earlier days cancel out)
                Assert.Equal(150d, dal.GetOpeningBalance(day.AddDays(1)) - dal.GetOpeningBalance(day));
            }
            finally
            {
                // recId lives inside try, so the receipt is found by payer and cheque number
                // instead.
                Exec("delete from tblAccReceipts where ReceivedFrom='P12 Payer' and DDNo=@p0", "CQ" + s);
                Exec("delete from tblAccExpenditures where BankId=@p0", acc);
                Exec("delete from tblRevenueHeads where RevenueName=@p0", rev);
                Exec("delete from tblExpenditureHeads where ExpenditureName=@p0", exp);
                Exec("delete from tblBankAccounts where AccNo=@p0", acc);
                Exec("delete from tblBanks where BankName=@p0", "P12 Bank " + s);
            }
        }

        [Fact]
        public void FeeRefunds()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            // The roll numbers are only text; no student is made. ok is an update that changes
            // nothing, passed where SaveRefundFee takes a statement to run.
            string roll = "P12R" + Suffix(), roll2 = roll + "B", ok = "Update tblRefunds Set Narration=Narration Where RefId=0";
            try
            {
                // Two fee lines, 120 and 30 under serials 9001 and 9002, make the 150 passed as
                // the total.
                var fees = Tbl("SerialNo:i,RefundAmount:d,Narration,RefNo:i", 9001, 120.0, "Bus fee", 0, 9002, 30.0, "Lab fee", 0);
                Assert.Equal("", dal.SaveRefundFee(roll, 150, "", ok, 1, 0, fees, "CH", "C" + roll, 0, "02-Sep-2037", "02-Sep-2037", "P12 refund"));
                // SaveRefundFee writes one expenditure row per fee line under head 255. Ordering
                // by RefundSlNo puts 9001 (120) first and 9002 second, both dated on the given
                // 02-Sep-2037.
                DataTable paid = Table("select Amount, RefundSlNo, DDNo, DOP from tblAccExpenditures where PaidTo=@p0 and ExpenditureId=255 order by RefundSlNo", roll);
                Assert.Equal(2, paid.Rows.Count);
                Assert.Equal(120, I(paid.Rows[0]["Amount"]));
                Assert.Equal(9002, I(paid.Rows[1]["RefundSlNo"]));
                Assert.Equal(new DateTime(2037, 9, 2), Convert.ToDateTime(paid.Rows[0]["DOP"]));
                // The refund header is found by its cheque number. Its details hold a row per fee
                // serial, and 9002 carries 30.
                int refId = Int("select RefNo from tblRefundDetails where FeeDuesSlno=9001 and RefNo in (select RefId from tblRefunds where ChequeNo=@p0)", "C" + roll);
                Assert.True(refId > 0);
                Assert.Equal(30d, Convert.ToDouble(Scalar("select Amount from tblRefundDetails where RefNo=@p0 and FeeDuesSlno=9002", refId)));
                // Head 255 appears in the report as Fee Refund.
                Assert.Equal("Fee Refund", dal.GetExpenditureReport("01-Sep-2037", "30-Sep-2037", 255).All().First(r => r["PaidTo"].ToString() == roll)["ExpenditureName"]);

                fees = Tbl("SerialNo:i,RefundAmount:d,Narration,RefNo:i", 9003, 10.0, "Old", 0);
                // A statement on a table that does not exist makes the save fail, and no
                // expenditure row for roll2 is left.
                Assert.NotEqual("", dal.SaveRefundFee(roll2, 10, "", "Update tblNoSuchTable Set X=1", 1, 0, fees, "CA", "", 0, "", "", ""));
                Assert.Equal(0, Int("select count(*) from tblAccExpenditures where PaidTo=@p0", roll2));
                // The _Old variant takes no payment details and records the payment with PayMethod
                // 'CA'.
                Assert.Equal("", dal.SaveRefundFee_Old(roll2, 10, "", ok, 1, 0, fees));
                Assert.Equal(9003, Int("select RefundSlNo from tblAccExpenditures where PaidTo=@p0 and PayMethod='CA'", roll2));
            }
            finally
            {
                Exec("delete from tblRefunds where ChequeNo=@p0", "C" + roll);
                Exec("delete from tblAccExpenditures where PaidTo in (@p0, @p1)", roll, roll2);
            }
        }

        [Fact]
        public void VehicleExpenditure()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string s = Suffix(), exp = "P12 Fuel " + s;
            // Lowest free VehicleId from 200 up. The candidates are 200 and each taken id plus 1
            // (ids 200–254), keeping the least one not taken. For example, with 200 and 201 taken,
            // the candidates are 200, 201 and 202, giving 202. With none taken it gives 200.
            int vehicle = Int("select min(v.n) from (select 200 n union all select VehicleId + 1 from tblVehicles where VehicleId between 200 and 254) v " +
                "where not exists (select 1 from tblVehicles x where x.VehicleId = v.n)");
            try
            {
                Exec("insert into tblVehicles (VehicleId, RegNumber) values (@p0, @p1)", vehicle, "P12" + s);
                int head = ExpHead(dal, exp);
                // A bill of 1500 dated 04-Oct-2037 under the new head, read back from
                // tblVehicleExpenditure.
                Assert.Equal("", dal.InsertVehicleExpenditure(vehicle, head, "VB" + s, "04-Oct-2037", 1500, "P12 Garage", 20));
                DataRow r = Row(Table("select * from tblVehicleExpenditure where VehicleId=@p0", vehicle), "BillNumber", "VB" + s);
                Assert.Equal(1500, I(r["BillAmount"]));
                Assert.Equal(new DateTime(2037, 10, 4), Convert.ToDateTime(r["BillDate"]));
                // A bill against head 255 is refused with the in-use message.
                Assert.StartsWith(InUse, dal.InsertVehicleExpenditure(vehicle, 255, "VX" + s, "04-Oct-2037", 10, "P12 Garage", 0));
                // The new head now has a vehicle bill, so it cannot be deleted.
                Assert.StartsWith(InUse, dal.DeleteAccExpenditureHead(head));
            }
            finally
            {
                Exec("delete from tblVehicleExpenditure where VehicleId=@p0", vehicle);
                Exec("delete from tblVehicles where RegNumber=@p0", "P12" + s);
                Exec("delete from tblExpenditureHeads where ExpenditureName=@p0", exp);
            }
        }

        [Fact]
        public void RevenueHeadGroupsAndSemesterHeads()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string s = Suffix(), grp = "P12 G" + s, rev = "P12 Rev " + s;
            // The CourseBranch is disposed after the finally block has run.
            using (var cls = new CourseBranch())
            try
            {
                int sem = cls.Sem1, course = cls.CourseId;
                // SaveRevenueHeadsGroup and MapRevenueHeads run whole statements built here from
                // the test's names and ids.
                Assert.Equal("", dal.SaveRevenueHeadsGroup("Insert Into tblRevenueHeadGroups (GroupName) Values ('" + grp + "')"));
                int g = I(Row(dal.GetRevenueHeadGroups(), "GroupName", grp)["GroupId"]);
                int id = Head(dal, rev);
                Assert.Equal("", dal.MapRevenueHeads("Update tblRevenueHeads Set GroupId=" + g + " Where RevenueId In (" + id + ")"));
                Assert.Equal(grp, Row(dal.GetRevenueAllHeads(), "RevenueId", id)["GroupName"].ToString());
                // The group counts its one mapped head.
                Assert.Equal(1, I(Row(dal.GetRevenueHeadGroups(), "GroupId", g)["Heads"]));
                Assert.True(Has(dal.GetRevenueHeads(), "RevenueId", id));
                // Existing head 2 is in the all-heads list but not in GetRevenueHeads, so the two
                // lists differ.
                Assert.True(Has(dal.GetRevenueAllHeads(), "RevenueId", 2) && !Has(dal.GetRevenueHeads(), "RevenueId", 2));
                // Filtered by semester, the head is listed only after a fee type ties it to that
                // semester's course.
                Assert.False(Has(dal.GetRevenueHeads(sem), "RevenueId", id));
                Exec("insert into tblFeeTypes (CourseId, RevenueId, Amount, YearId) values (@p0, @p1, 500, 0)", course, id);
                Assert.True(Has(dal.GetRevenueHeads(sem), "RevenueId", id));
                // The fee type goes first, so the head's delete is not blocked by it.
                Exec("delete from tblFeeTypes where RevenueId=@p0", id);
                Assert.Equal("", dal.DeleteRevenueHead(id));
                Assert.False(Has(dal.GetRevenueAllHeads(), "RevenueId", id));
            }
            finally
            {
                // Covers a failure before the fee type and head were removed.
                Exec("delete from tblFeeTypes where RevenueId in (select RevenueId from tblRevenueHeads where RevenueName=@p0)", rev);
                Exec("delete from tblRevenueHeads where RevenueName=@p0", rev);
                Exec("delete from tblRevenueHeadGroups where GroupName=@p0", grp);
            }
        }
    }

    /// <summary>
    /// xUnit does not run test classes of one collection in parallel with each other.
    /// </summary>
    [Collection("StoresAndHostel")]
    public class HostelAllotmentAndMessTests
    {
        /// <summary>
        /// Lowest free id from 100 up in the given table and column, found the same way as the
        /// vehicle id. For example, with 100–102 taken it gives 103. Table and column are joined
        /// into the SQL text.
        /// </summary>
        internal static int Free(string table, string col) => Int("select min(v.n) from (select 100 n union all select " + col + " + 1 from " + table + " where " + col +
            " between 100 and 254) v where not exists (select 1 from " + table + " x where x." + col + " = v.n)");

        [Fact]
        public void RoomsAllotmentLeavingAndImport()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            // Not in a using block. It is disposed last in finally, after the hostel rows that
            // refer to its student.
            var cls = new CourseBranch();
            string hostel = "P12 H" + cls.Sfx, roll = "P12L" + cls.Sfx;
            int hid = 0;
            try
            {
                int student = cls.Admit(roll, "P12 Leaver");
                WebRequest.Begin();
                Assert.Equal("", dal.InsertUpdateHostel(0, hostel, "Boys"));
                hid = Int("select HostelId from tblHostels where HostelName=@p0", hostel);
                // Two rooms, A1 and A2. A2 a second time is refused. 'U' with A2 as the last
                // argument updates that room, setting its capacity to 3.
                Assert.Equal("", dal.InsertUpdateHostelRoom('I', "A1", 1, 2, 2, 2, 1, true, "", hid, 0, 2, ""));
                Assert.Equal("", dal.InsertUpdateHostelRoom('I', "A2", 1, 1, 1, 1, 1, false, "", hid, 0, 1, ""));
                Assert.StartsWith("Data already existing", dal.InsertUpdateHostelRoom('I', "A2", 1, 1, 1, 1, 1, false, "", hid, 0, 1, ""));
                Assert.Equal("", dal.InsertUpdateHostelRoom('U', "A2", 1, 1, 1, 1, 1, false, "Cupboard", hid, 0, 3, "A2"));
                Assert.Equal(3, I(Row(dal.GetHostelRooms(hid), "RoomNo", "A2")["RoomCapacity"]));
                // FillHostelRooms returns HTML option markup that includes the room.
                Assert.Contains("<option value='A2'>A2</option>", new General().FillHostelRooms(hid, "Room", "", 0));

                // The stay is put in by SQL in A1. UpdateRoomAllotment then moves the student,
                // given by id as text, to A2.
                Exec("insert into tblHostelStudents (StudentId, HostelId, RoomNo, MenuType, JoinDate) values (@p0, @p1, 'A1', 'V', '2037-06-01')", student, hid);
                Assert.Equal("", dal.UpdateRoomAllotment(student.ToString(), "A2", hid));
                Assert.True(Has(dal.GetHostelersClassAttendance(hid, "A2"), "RollNo", roll));
                Assert.False(Has(dal.GetHostelersClassAttendance(hid, "A1"), "RollNo", roll));
                Assert.True(Has(dal.GetHostelStudents(cls.DepartmentId), "RollNo", roll));
                // A2 has a resident, so it cannot be deleted.
                Assert.StartsWith(InUse, dal.InsertUpdateHostelRoom('D', "A2", 0, 0, 0, 0, 0, false, "", hid, 0, 0, ""));
                DataSet ex = dal.GetDataToExportHostelStudents();
                // Clone copies only the columns. The student's registration row is imported, and a
                // payment row for month 06-37 is added by position. Both are kept to bring back
                // later.
                DataTable reg = ex.Tables[0].Clone(), paid = ex.Tables[1].Clone();
                reg.ImportRow(Row(ex.Tables[0], "StudentId", student));
                paid.Rows.Add(student, "06-37", 3000, 3000, 0, new DateTime(2037, 6, 30));

                // Leaves the hostel with 500 returned, which shows in the July deregistered list.
                Assert.Equal("", dal.DeRegisterFromHostel(roll, 500, "Course over", "10-Jul-2037"));
                Assert.Equal(500d, Convert.ToDouble(Row(dal.GetHostelDeRegisteredStudentsList("01-Jul-2037", "31-Jul-2037").Tables[0], "RollNo", roll)["ReturnAmount"]));
                Assert.False(Has(dal.GetHostelersClassAttendance(hid, "-"), "RollNo", roll));
                // A second leave, single or bulk, is refused now that the student has no stay.
                Assert.StartsWith("The student is not staying", dal.DeRegisterFromHostel(roll, 0, "", "10-Jul-2037"));
                Assert.StartsWith("The student is not staying", dal.BulkHostelDeSubscription(new[] { roll }, new[] { "11-Jul-2037" }, new[] { "again" }));

                // the stay and its payment brought back from another database
                Exec("delete from tblHostelStudents where StudentId=@p0", student);
                // The saved registration and payment tables put the stay back in A2, along with
                // one 06-37 payment.
                Assert.Equal("", dal.ExportHostelData(reg, paid, "P12", 1));
                Assert.True(Has(dal.GetHostelersClassAttendance(hid, "A2"), "RollNo", roll));
                Assert.Equal(1, Int("select count(*) from tblHostelFeePayments where StudentId=@p0 and MonthName='06-37'", student));
                Assert.Equal("", dal.BulkHostelDeSubscription(new[] { roll }, new[] { "12-Jul-2037" }, new[] { "bulk" }));
                // The July list now has two entries for the roll: the leaves of the 10th and the
                // 12th.
                Assert.Equal(2, dal.GetHostelDeRegisteredStudentsList("01-Jul-2037", "31-Jul-2037").Tables[0].All().Count(r => r["RollNo"].ToString() == roll));
                // A1 is empty, so it can be deleted.
                Assert.Equal("", dal.InsertUpdateHostelRoom('D', "A1", 0, 0, 0, 0, 0, false, "", hid, 0, 0, ""));
                Assert.False(Has(dal.GetHostelRooms(hid), "RoomNo", "A1"));
            }
            finally
            {
                // Payments, stays, rooms and hostel go before the class that owns the student.
                Exec("delete from tblHostelFeePayments where StudentId in (select StudentId from tblRollNumbers where RollNo=@p0)", roll);
                Exec("delete from tblHostelStudents where HostelId=@p0", hid);
                Exec("delete from tblHostelRooms where HostelId=@p0", hid);
                Exec("delete from tblHostels where HostelId=@p0", hid);
                cls.Dispose();
            }
        }

        [Fact]
        public void MessStoresReceiptsAndIssues()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string s = Suffix(), from = "01-Nov-2037", to = "30-Nov-2037";
            // These tables take explicit ids, so free ones from 100 up are chosen. rid starts at
            // 0.
            int sup = Free("tblHostelSuppliers", "SupplierId"), cat = Free("tblHostelItemCategories", "CategoryId"), item = Free("tblHostelGeneralItems", "ItemId"), rid = 0;
            try
            {
                Exec("insert into tblHostelSuppliers (SupplierId, SupplierName) values (@p0, @p1)", sup, "P12 S" + s);
                Exec("insert into tblHostelItemCategories (CategoryId, CategoryName) values (@p0, @p1)", cat, "P12C" + s);
                Exec("insert into tblHostelGeneralItems (ItemId, ItemName, CategoryId, ItemRate, ItemUnits) values (@p0, @p1, @p2, 40, 'Kg')", item, "P12 Rice " + s, cat);

                // 50 received at 40 make an amount of 2000.
                Assert.Equal("", dal.HostelItemsReceiving(0, "05-Nov-2037", sup, "HB" + s, 'G', Tbl("ReceiptId:i,ItemId:i,Quantity:d,Rate:d", 0, item, 50.0, 40.0)));
                DataRow r = Row(dal.GetHostelReceipts(from, to), "SupplierId", sup);
                rid = I(r["ReceiptId"]);
                Assert.Equal(2000d, Convert.ToDouble(r["Amount"]));
                Assert.Equal(50d, Convert.ToDouble(Row(dal.GetHostelReceiptDetails(rid), "ItemId", item)["Quantity"]));
                // GetIngrediantReceipts takes a short. The ids chosen by Free stay within 100–255,
                // so the cast keeps them.
                DataSet ds = dal.GetIngrediantReceipts((short)sup, from, to);
                Assert.True(Has(ds.Tables[0], "ReceiptId", rid) && Has(ds.Tables[1], "ItemId", item));
                Assert.Equal(50d, Convert.ToDouble(Row(dal.GetHostelStockRegister(cat.ToString()), "ItemId", item)["CurrentStock"]));
                // the receipt changed (its rate): its line is replaced, not added to
                Assert.Equal("", dal.HostelItemsReceiving(rid, "05-Nov-2037", sup, "HB" + s, 'G', Tbl("ReceiptId:i,ItemId:i,Quantity:d,Rate:d", rid, item, 50.0, 45.0)));
                Assert.Equal(45d, Convert.ToDouble(Row(dal.GetHostelReceiptDetails(rid), "ItemId", item)["Rate"]));
                // The edit kept one receipt, and stock stays at 50.
                Assert.Equal(1, Int("select count(*) from tblHostelReceipts where SupplierId=@p0", sup));
                Assert.Equal(50d, Convert.ToDouble(Row(dal.GetHostelStockRegister(cat.ToString()), "ItemId", item)["CurrentStock"]));

                // 20 are issued at 40, which the issue report prices at 800.
                Assert.Equal("", dal.HostelItemsIssue(0, "06-Nov-2037", 'G', Tbl("IssueId:i,ItemId:i,Quantity:d,Rate:d", 0, item, 20.0, 40.0)));
                int iid = Int("select IssueId from tblHostelIssueDetails where ItemId=@p0", item);
                Assert.True(Has(dal.GetHostelIssues(from, to), "IssueId", iid));
                Assert.Equal(20d, Convert.ToDouble(Row(dal.GetHostelIssueDetails(iid), "ItemId", item)["Quantity"]));
                ds = dal.GetIngrediantIssues((short)item, from, to);
                Assert.True(Has(ds.Tables[0], "IssueId", iid));
                Assert.Equal(800d, Convert.ToDouble(Row(ds.Tables[1], "ItemId", item)["Amount"]));
                // Only 50 − 20 = 30 remain, so 31 is refused.
                Assert.StartsWith("Quantity not available", dal.HostelItemsIssue(0, "07-Nov-2037", 'G', Tbl("IssueId:i,ItemId:i,Quantity:d,Rate:d", 0, item, 31.0, 40.0)));
                r = Row(dal.GetHostelGeneralItemsToIssue(cat), "ItemId", item);
                Assert.Equal(new[] { 50d, 20d, 30d }, new[] { r["Received"], r["Issued"], r["CurrentStock"] }.Select(Convert.ToDouble));

                // Deleting the receipt is refused while the issue stands. Once the issue is
                // deleted the receipt goes, and the item's stock is 0.
                Assert.StartsWith("Quantity not available", dal.DeleteHostelReceipt(rid, 0));
                Assert.Equal("", dal.DeleteHostelIssue(iid, 0));
                Assert.False(Has(dal.GetHostelIssues(from, to), "IssueId", iid));
                Assert.Equal("", dal.DeleteHostelReceipt(rid, item));
                Assert.False(Has(dal.GetHostelReceipts(from, to), "ReceiptId", rid));
                // An empty category lists all categories, and the item is still shown, at 0.
                Assert.Equal(0d, Convert.ToDouble(Row(dal.GetHostelStockRegister(""), "ItemId", item)["CurrentStock"]));
            }
            finally
            {
                Exec("delete from tblHostelIssues where IssueId in (select IssueId from tblHostelIssueDetails where ItemId=@p0)", item);
                Exec("delete from tblHostelReceipts where SupplierId=@p0", sup);
                Exec("delete from tblHostelGeneralItems where ItemId=@p0", item);
                Exec("delete from tblHostelItemCategories where CategoryId=@p0", cat);
                Exec("delete from tblHostelSuppliers where SupplierId=@p0", sup);
            }
        }

        [Fact]
        public void StaffHostelAndTransportSubscriptions()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            using (var office = new StaffAndBooks())
            {
                string hostel = "P12 SH" + office.Sfx;
                // A free route id from 100 up.
                int emp = office.Employee("P12 Warden"), hid = 0, route = Free("tblRoutes", "RouteId");
                WebRequest.Begin();
                try
                {
                    Assert.Equal("", dal.InsertUpdateHostel(0, hostel, "Staff"));
                    hid = Int("select HostelId from tblHostels where HostelName=@p0", hostel);
                    Assert.Equal("", dal.InsertUpdateHostelRoom('I', "S1", 1, 1, 1, 1, 1, false, "", hid, 0, 2, ""));
                    Exec("insert into tblEmpHostelRegistration (EmployeeId, HostelId, RoomNo, FromDate) values (@p0, @p1, 'S1', '2037-06-01')", emp, hid);
                    Assert.True(Has(dal.GetEmployees_HostelSubscribed(hid, "S1"), "EmployeeId", emp));
                    Assert.True(Has(dal.GetEmployees_HostelSubscribed(0, "-"), "EmployeeId", emp));
                    // The room was made with capacity 2 and holds the one registration, so the
                    // figures are 2 and 1.
                    Assert.Equal("", dal.checkRoomOccupancy(hid, "S1", out int act, out int cur));
                    Assert.Equal(new[] { 2, 1 }, new[] { act, cur });

                    Exec("insert into tblRoutes (RouteId, RouteNo) values (@p0, @p1)", route, "P12R" + office.Sfx);
                    // The halt names its route by RouteNo, not by id.
                    Exec("insert into tblEmployeeHalts (EmployeeId, Route, Halt, FromDate) values (@p0, @p1, 'P12 Gate', '2037-06-01')", emp, "P12R" + office.Sfx);
                    Assert.True(Has(dal.GetEmployees_TransportSubscribed(route, 0), "EmployeeId", emp));
                    // The next route id does not list the employee, while 0 lists every route.
                    Assert.False(Has(dal.GetEmployees_TransportSubscribed(route + 1, 0), "EmployeeId", emp));
                    Assert.True(Has(dal.GetEmployees_TransportSubscribed(0, 0), "EmployeeId", emp));
                }
                finally
                {
                    Exec("delete from tblEmployeeHalts where EmployeeId=@p0", emp);
                    Exec("delete from tblRoutes where RouteId=@p0 and RouteNo like 'P12R%'", route);
                    Exec("delete from tblEmpHostelRegistration where EmployeeId=@p0", emp);
                    Exec("delete from tblHostelRooms where HostelId=@p0", hid);
                    Exec("delete from tblHostels where HostelId=@p0", hid);
                }
            }
        }
    }

    public class LabEquipmentConsumablesTests
    {
        [Fact]
        public void LabEquipmentAndItsConsumables()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            // A free equipment id from 100 up.
            int dept = Int("select min(DepartmentId) from tblDepartments"), eq = HostelAllotmentAndMessTests.Free("tblLabEquipment", "EquipmentId"), lab = 0;
            string s = Suffix(), cons = "P12 Cons " + s;
            try
            {
                Assert.Equal("", dal.InsertUpdateLab(0, dept, "P12 Lab " + s));
                lab = I(Row(dal.GetLabsByDepartment(dept), "LabName", "P12 Lab " + s)["LabId"]);
                // Passing the lab's id renames it. Department 0 lists labs of all departments.
                Assert.Equal("", dal.InsertUpdateLab(lab, dept, "P12 Lab2 " + s));
                Assert.True(Has(dal.GetLabsByDepartment(0), "LabName", "P12 Lab2 " + s));
                // The equipment is put in by SQL under the lab, and given to the department with
                // quantity 3.
                Exec("insert into tblLabEquipment (EquipmentId, EquipmentType, LabId) values (@p0, @p1, @p2)", eq, "P12 Scope " + s, lab);
                Exec("insert into tblDeptEquipment (EquipmentId, DepartmentId, LabId, Quantity) values (@p0, @p1, @p2, 3)", eq, dept, lab);
                Assert.True(Has(dal.GetEquipmentListForAllDepartments(), "EquipmentId", eq));
                Assert.Equal(3, I(Row(dal.GetEquipmentListByDepartment(dept), "EquipmentId", eq)["Quantity"]));
                Assert.True(Has(dal.getEquipmentReportDetails(dept), "EquipmentId", eq));

                // The consumable is linked to the equipment through the array of equipment ids.
                Assert.Equal("", dal.InsertUpdateDeleteConsumables(0, cons, 0, new[] { eq.ToString() }, "I"));
                int id = I(Row(dal.GetConsumables(eq), "ConsumableName", cons)["ConsumableId"]);
                // The same name a second time is refused.
                Assert.StartsWith("Duplicate entry", dal.InsertUpdateDeleteConsumables(0, cons, 0, new string[0], "I"));
                // Two tables: the department's consumables and their links to equipment.
                DataSet ds = dal.GetConsumablesByDept(dept);
                Assert.True(Has(ds.Tables[0], "ConsumableId", id));
                Assert.Equal(eq, I(Row(ds.Tables[1], "ConsumableId", id)["EquipmentId"]));
                // Updating with an empty equipment list drops the link, so the equipment no longer
                // lists it.
                Assert.Equal("", dal.InsertUpdateDeleteConsumables(id, cons, 0, new string[0], "U"));
                Assert.False(Has(dal.GetConsumables(eq), "ConsumableId", id));

                // While equipment refers to the lab, deleting the lab is refused. Once the
                // equipment rows are gone, the consumable and then the lab can be deleted.
                Assert.StartsWith(InUse, dal.DeleteLab(lab));
                Exec("delete from tblDeptEquipment where EquipmentId=@p0", eq);
                Exec("delete from tblLabEquipment where EquipmentId=@p0", eq);
                Assert.Equal("", dal.DeleteConsumable(id));
                Assert.Equal("", dal.DeleteLab(lab));
            }
            finally
            {
                Exec("delete from tblDeptEquipment where EquipmentId=@p0", eq);
                Exec("delete from tblLabEquipment where EquipmentId=@p0", eq);
                Exec("delete from tblConsumables where ConsumableName=@p0", cons);
                // The pattern matches both names the lab had: "P12 Lab " + s and "P12 Lab2 " + s.
                Exec("delete from tblLabs where LabName like @p0", "P12 Lab%" + s);
            }
        }
    }
}
