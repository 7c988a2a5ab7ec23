/*
 * Tests the stores data layer against the live test database across four areas, in three test
 * classes. The areas are revenue and expenditure heads with their receipts, payments, day book and
 * profit-and-loss; exam-cell grants and spending; hostel outings, hostels and room types; and
 * store categories, units, items, stock, labs and consumables. The same pattern repeats
 * throughout: insert with a uniquely suffixed name, expect a duplicate to be refused, change it,
 * expect deletion to be blocked while other rows use it, then remove those rows and delete. Each
 * test ends with a finally block that deletes by name or id, so leftovers are removed even when an
 * assertion fails.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    public class RevenueAndExpenditureTests
    {
        /// <summary>
        /// Returns 0 when no head has the name, which the end of the first test relies on.
        /// </summary>
        static int HeadId(string name) => Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", name);

        [Fact]
        public void RevenueHeadReceiptsAndDayBook()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string name = "P12 Rev " + Suffix();
            int slNo = 0;
            try
            {
                // 'I' inserts with id 0; the same call with 'U' and the id renames the head.
                Assert.Equal("", dal.InsertUpdateRevenueHead('I', 0, name, 'O', "", 200));
                int id = HeadId(name);
                Assert.True(Has(dal.GetRevenueAllHeads(), "RevenueName", name));
                Assert.Contains(name, new General().ShowRevenueHeads());
                Assert.StartsWith("Data already existing", dal.InsertUpdateRevenueHead('I', 0, name, 'O', "", 200));
                Assert.Equal("", dal.InsertUpdateRevenueHead('U', id, name + "x", 'O', "123", 201));
                // Keeps the local name in step with the rename so the cleanup deletes the right
                // row.
                name += "x";

                // Heads and amounts are passed as comma-terminated lists, here one head with 150;
                // the serial and receipt number come back through out parameters.
                string err = dal.InsertAccReceiptDetails(0, 0, new DateTime(2031, 3, 5), "CA", 0, "", "", new DateTime(2031, 3, 5), "P12 narration", "P12 Payer",
                    out slNo, out string receiptNo, out string stName, out string stBranch, out string sem, 1, id + ",", "150,", 0, 'C');
                Assert.Equal("", err);
                Assert.True(slNo > 0);
                Assert.False(string.IsNullOrEmpty(receiptNo));
                Assert.Equal(150, Int("select Amount from tblAccReceipts where SlNo=@p0", slNo));
                Assert.True(Has(dal.GetReceipts("01-Mar-2031", "31-Mar-2031", id.ToString(), 0), "SlNo", slNo));

                // The head cannot be deleted while the receipt refers to it.
                Assert.StartsWith("Can't be deleted as it is using by other tables", dal.DeleteRevenueHead(id));

                WebRequest.Begin();
                // 'D' reports a single day for one head.
                string html = new General().GenerateDayBookReport(id, name, "05-03-2031", "", null, null, false, true, true, 'D');
                Assert.Contains("P12 Payer (P12 narration)", html);
                Assert.Contains("150.00", html);
                // 'P' reports the period across the heads given in the arrays.
                html = new General().GenerateDayBookReport(0, "All", "01-03-2031", "31-03-2031", new[] { id }, new[] { name }, false, true, true, 'P');
                Assert.Contains("150.00", html);

                // For a day without entries the day book still returns two tables and no error.
                DataSet ds = dal.GetDayBook("06-Mar-2031", out double cash, out double bank, out string e2, "06-Mar-2031", true);
                Assert.Equal("", e2);
                Assert.Equal(2, ds.Tables.Count);
            }
            finally
            {
                // With slNo still 0 because the insert never ran, this delete matches nothing.
                Exec("delete from tblAccReceipts where SlNo=@p0", slNo);
                Exec("delete from tblRevenueHeads where RevenueName=@p0", name);
            }
            Assert.Equal(0, HeadId(name));
        }

        [Fact]
        public void ExpenditureHeadsAndPayments()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string name = "P12 Exp " + Suffix();
            int slNo = 0;
            try
            {
                Assert.Equal("", dal.InsertUpdateAccExpenditureHead('I', 0, name));
                int id = Int("select ExpHeadId from tblExpenditureHeads where ExpenditureName=@p0", name);
                Assert.True(Has(dal.GetAccExpenditureHeads(), "ExpenditureName", name));
                Assert.StartsWith("Data already existing", dal.InsertUpdateAccExpenditureHead('I', 0, name));

                // Dates are passed as strings here; the serial and voucher number come back
                // through out parameters.
                Assert.Equal("", dal.InsertAccExpenditureDetails(id, 75, "07-Mar-2031", "CA", "", "", "", "", "P12 pay", "P12 Shop", out slNo, 1, out string voucher));
                Assert.True(slNo > 0);
                Assert.False(string.IsNullOrEmpty(voucher));
                DataRow r = Row(dal.GetExpenditureReport("01-Mar-2031", "31-Mar-2031", id), "SlNo", slNo);
                Assert.Equal("P12 Shop", r["PaidTo"].ToString());
                // a date that does not exist: no rows, not the report asked for before
                Assert.Empty(dal.GetExpenditureReport("31-Feb-2031", "31-Mar-2031", id).Rows);
                Assert.Equal("", dal.UpdateIssuedCheques(slNo));

                // an earlier receipt of the revenue head of the same number is no part of this head's opening
                Exec("insert into tblAccReceipts (RevenueId, Amount, DOP, Narration) values (@p0, 750, '2031-02-01', @p1)", id, name);
                Exec("insert into tblAccReceiptDetails (SlNo, RevenueId, Amount) select SlNo, RevenueId, 750 from tblAccReceipts where Narration=@p0", name);
                DataSet ds = dal.GetProfitAndLoss(id, "01-Mar-2031", "31-Mar-2031");
                Assert.True(Has(ds.Tables[1], "Amount", 75));
                // The head's opening balance stays 0, showing that the revenue receipt with the
                // same id is not counted.
                Assert.Equal(0d, Convert.ToDouble(Row(ds.Tables[2], "HeadId", id)["OPBalAmount"]));
                Assert.StartsWith("Can't be deleted as it is using by other tables", dal.DeleteAccExpenditureHead(id));
                // Removing the payment lets the head be deleted on the next line.
                Exec("delete from tblAccExpenditures where SlNo=@p0", slNo);
                Assert.Equal("", dal.DeleteAccExpenditureHead(id));
            }
            finally
            {
                Exec("delete from tblAccExpenditures where SlNo=@p0", slNo);
                Exec("delete from tblAccReceipts where Narration=@p0", name);
                Exec("delete from tblExpenditureHeads where ExpenditureName=@p0", name);
            }
        }

        [Fact]
        public void ExamCellGrantsAndExpenditures()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string note = "P12 grant " + Suffix();
            int grantId = 0, expId = 0;
            try
            {
                Assert.Equal("", dal.InsertExamGrantsDetails(5000, new DateTime(2031, 4, 2), "DD", 0, "D12", "Main", new DateTime(2031, 4, 1), note, "U", out grantId));
                // The grant is stored with type "U" and is found with 'U' but not with 'C'.
                Assert.True(Has(dal.GetExamCellGrant("01-Apr-2031", "30-Apr-2031", 'U'), "Narration", note));
                Assert.False(Has(dal.GetExamCellGrant("01-Apr-2031", "30-Apr-2031", 'C'), "Narration", note));
                Assert.Equal("", dal.InsertExamExpenditureDetails(300, new DateTime(2031, 4, 3), "CA", 0, "", "", new DateTime(2031, 4, 3), note, "P12 Staff", "U", out expId));
                Assert.True(Has(dal.GetExamCellExpenditure("01-Apr-2031", "30-Apr-2031", 'B'), "ExpId", expId));
            }
            finally
            {
                Exec("delete from tblExamGrants where GrantId=@p0", grantId);
                Exec("delete from tblExamExpenditures where ExpId=@p0", expId);
            }
        }
    }

    public class HostelsAndOutingsTests
    {
        [Fact]
        public void OutingsAreEnteredReturnedAndShown()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string roll = "P12" + Suffix();
            // Column specs are name:type, with i for int, t for DateTime and plain names as
            // strings; the serial is 0 and the return date is null for a new outing.
            var dt = Tbl("SerialNo:i,RollNo,TransType,OutingDate:t,ExpectedReturn:t,PermittedBy,Remarks,ReturnDate",
                0, roll, "O", new DateTime(2031, 5, 1, 10, 0, 0), new DateTime(2031, 5, 1, 18, 0, 0), "Warden", "P12 market", DBNull.Value);
            try
            {
                Assert.Equal("", dal.SaveHostelOutings(dt));
                int serial = Int("select SerialNo from tblHostelOuting where RollNo=@p0", roll);
                // 'C' lists outings not yet returned, with no date range needed.
                Assert.True(Has(dal.GetHostelOutings(0, 0, -1, "", "", 'C', 'A'), "SerialNo", serial));
                // With 'D' the outing dated 1 May is inside 30 Apr to 1 May and outside 2 to 3
                // May.
                Assert.True(Has(dal.GetHostelOutings(0, 0, -1, "30-Apr-2031", "01-May-2031", 'D', 'A'), "SerialNo", serial));
                Assert.False(Has(dal.GetHostelOutings(0, 0, -1, "02-May-2031", "03-May-2031", 'D', 'A'), "SerialNo", serial));

                // Once a return time is recorded, the outing drops out of the 'C' list.
                Assert.Equal("", dal.UpdateHostelOutingReturn(serial, "01-May-2031 07:30 PM"));
                Assert.False(Has(dal.GetHostelOutings(0, 0, -1, "", "", 'C', 'A'), "SerialNo", serial));
                string html = new General().ShowStudentOutings(roll);
                Assert.Contains("01.05.2031 10:00", html);
                Assert.Contains("01.05.2031 07:30", html);
                // The return at 7:30 PM is later than the expected 6:00 PM, and the page is
                // expected to contain red styling.
                Assert.Contains("color:Red", html);
                Assert.Contains("P12 market", html);

                Assert.Equal("", dal.DeleteHostelOuting(serial));
                // With the outing deleted, the page shows its empty text.
                Assert.Contains("No outings", new General().ShowStudentOutings(roll));
            }
            finally { Exec("delete from tblHostelOuting where RollNo=@p0", roll); }
        }

        [Fact]
        public void HostelsAndRoomTypes()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string name = "P12 Hostel " + Suffix(), type = "P12T" + Suffix();
            try
            {
                // Id 0 inserts; passing the new id updates the same hostel, here from Boys to
                // Girls.
                Assert.Equal("", dal.InsertUpdateHostel(0, name, "Boys"));
                int id = Int("select HostelId from tblHostels where HostelName=@p0", name);
                Assert.StartsWith("Data already existing", dal.InsertUpdateHostel(0, name, "Boys"));
                Assert.Equal("", dal.InsertUpdateHostel(id, name, "Girls"));
                Assert.Equal("Girls", Row(dal.GetHostelsList(true), "HostelId", id)["HostelType"].ToString());

                // 'I', 'U' and 'D' insert, update and delete a room type; the amount goes from
                // 1500 to 1750.
                Assert.Equal("", dal.InsertUpdateHostelRoomType('I', 0, type, 1500));
                int typeId = Int("select TypeId from tblHostelRoomTypes where RoomType=@p0", type);
                Assert.Equal("", dal.InsertUpdateHostelRoomType('U', typeId, type, 1750));
                Assert.Equal(1750m, Convert.ToDecimal(Row(dal.GetHostelRoomTypes(), "TypeId", typeId)["Amount"]));

                // A room with capacity 3 is added directly, so it ties the hostel and the room
                // type together.
                Exec("insert into tblHostelRooms (HostelId, RoomNo, RoomType, RoomCapacity) values (@p0, 'P12', @p1, 3)", id, typeId);
                Assert.Equal("", dal.checkRoomOccupancy(id, "P12", out int act, out int cur));
                // act is the room's capacity of 3 and cur its occupants, 0 since nobody is placed.
                Assert.Equal(3, act);
                Assert.Equal(0, cur);
                Assert.Equal(1, dal.GetHostelsReportData(id, type).Tables[1].Rows.Count);
                Assert.StartsWith("Can't be deleted as it is using by other tables", dal.DeleteHostel(id));
                // The room type cannot be deleted while a room uses it, so the room is removed
                // first.
                Assert.StartsWith("Can't be deleted as it is using by other tables", dal.InsertUpdateHostelRoomType('D', typeId, "", 0));
                Exec("delete from tblHostelRooms where HostelId=@p0", id);
                Assert.Equal("", dal.InsertUpdateHostelRoomType('D', typeId, "", 0));
                Assert.Equal("", dal.DeleteHostel(id));
                Assert.False(Has(dal.GetHostelsList(), "HostelId", id));
            }
            finally
            {
                Exec("delete from tblHostelRooms where RoomNo='P12' and HostelId in (select HostelId from tblHostels where HostelName=@p0)", name);
                Exec("delete from tblHostels where HostelName=@p0", name);
                Exec("delete from tblHostelRoomTypes where RoomType=@p0", type);
            }
        }
    }

    public class CategorisedStoresTests
    {
        [Fact]
        public void CategoriesUnitsItemsAndStock()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            string s = Suffix(), cat = "P12 Cat " + s, sub = "P12 Sub " + s, unit = "P12 U" + s, item = "P12 Item " + s;
            try
            {
                Assert.Equal("", dal.InsertUpdateDeleteCategory(0, cat, "I"));
                Assert.StartsWith("Data already existing", dal.InsertUpdateDeleteCategory(0, cat, "I"));
                int catId = I(Row(dal.getCategories(), "CatName", cat)["CatId"]);
                Assert.Equal("", dal.InsertUpdateDeleteSubCategory(0, sub, catId, "I"));
                int subId = I(Row(dal.getSubCategories(catId), "SubCatName", sub)["SubCatId"]);
                Assert.Equal("", dal.InsertUpdateDeleteUnits(0, unit, "I"));
                int unitId = I(Row(dal.getUnits(), "UnitName", unit)["UnitId"]);
                Assert.Equal("", dal.InsertUpdateDeleteItems(0, item, catId, subId, unitId, "I", 12.5));
                int itemId = I(Row(dal.getItems(catId, subId), "ItemName", item)["ItemId"]);
                Assert.True(Has(dal.GetItemsByType(catId, 0), "ItemId", itemId));

                Assert.Equal("", dal.SaveStocks(itemId, 10));
                Assert.Equal("", dal.SaveStocks(itemId, 5));
                // Saved stock adds up: 10 + 5 gives 15.
                Assert.Equal(15d, Convert.ToDouble(Row(dal.GetItemsStocks(catId, 0, 0).Tables[0], "ItemId", itemId)["Stock"]));
                // Setting the actual stock to 14 replaces the total and leaves an adjustment
                // record.
                Assert.Equal("", dal.UpdateStockWithActualStock(itemId, 14, "1"));
                Assert.Equal(14d, Convert.ToDouble(Row(dal.getItemWiseStock(itemId), "ItemId", itemId)["Stock"]));
                Assert.True(Has(dal.getStockAdjustmentsDetails(), "ItemId", itemId));

                DataTable op = dal.GetOpeningStockItems(subId, "01-Apr-2031");
                // Sets the opening stock of the first item in the subcategory, which is the only
                // item created there.
                op.Rows[0]["opstock"] = 4;
                Assert.Equal("", dal.SaveOpeningStock(op));
                Assert.Equal(4d, Convert.ToDouble(Row(dal.getStockRegister(catId, subId), "ItemId", itemId)["OpeningStock"]));

                // The category stays while the item uses it; the deletes that follow go from item
                // to category in dependency order.
                Assert.StartsWith("Can't be deleted as it is using by other tables", dal.InsertUpdateDeleteCategory(catId, cat, "D"));
                Assert.Equal("", dal.InsertUpdateDeleteItems(itemId, item, catId, subId, unitId, "D", 0));
                Assert.Equal("", dal.InsertUpdateDeleteSubCategory(subId, sub, catId, "D"));
                Assert.Equal("", dal.InsertUpdateDeleteUnits(unitId, unit, "D"));
                Assert.Equal("", dal.InsertUpdateDeleteCategory(catId, cat, "D"));
            }
            finally
            {
                // Cleanup runs in reverse dependency order: opening stock, item, subcategory,
                // unit, then category.
                Exec("delete o from tblstoresopstock o join tblStoresItems i on i.ItemId=o.ItemId where i.ItemName=@p0", item);
                Exec("delete from tblStoresItems where ItemName=@p0", item);
                Exec("delete from tblStoresSubCategories where SubCatName=@p0", sub);
                Exec("delete from tblStoresUnits where UnitName=@p0", unit);
                Exec("delete from tblStoresCategories where CatName=@p0", cat);
            }
        }

        [Fact]
        public void LabsAndConsumables()
        {
            WebRequest.Begin();
            var dal = new CAPStoresDAL();
            int dept = Int("select min(DepartmentId) from tblDepartments");
            string s = Suffix(), lab = "P12 Lab " + s, cons = "P12 Cons " + s;
            try
            {
                Assert.Equal("", dal.InsertUpdateLab(0, dept, lab));
                Assert.StartsWith("Data already existing", dal.InsertUpdateLab(0, dept, lab));
                int labId = I(Row(dal.GetLabsByDepartment(dept), "LabName", lab)["LabId"]);
                // Department 0 and an empty list of ids create the consumable on its own.
                Assert.Equal("", dal.InsertUpdateDeleteConsumables(0, cons, 0, new string[0], "I"));
                int consId = I(Row(dal.GetConsumables(0), "ConsumableName", cons)["ConsumableId"]);
                Assert.Equal("", dal.InsertUpdateDeleteConsumables(consId, cons + "x", 0, new string[0], "U"));
                Assert.True(Has(dal.GetConsumablesByDept(0).Tables[0], "ConsumableName", cons + "x"));
                Assert.Equal("", dal.DeleteConsumable(consId));
                Assert.Equal("", dal.DeleteLab(labId));
                Assert.False(Has(dal.GetLabsByDepartment(dept), "LabId", labId));
            }
            finally
            {
                Exec("delete from tblLabs where LabName=@p0", lab);
                // The pattern also matches the renamed consumable with its "x" suffix.
                Exec("delete from tblConsumables where ConsumableName like @p0", cons + "%");
            }
        }
    }
}
