/*
 * Drives the central-stores DAL through its store workflows on the shared database. The workflows
 * are stationery and item issues to a department, an indent through purchase order to receipt into
 * central stock, lab equipment with experiments, and computer hardware from order through
 * warranty, AMC, installation and repair. Each test uses a fixed department or lab number and
 * names ending in a per-instance suffix, and deletes what it made in finally. The calls checked
 * here return an empty string on success and "Data already existing" or the InUse message on
 * refused input.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    /// <summary>Central stores: stationery, items, suppliers, indents, purchase orders, receipts, lab equipment, computer systems.</summary>
    [Collection("StoresAndHostel")]
    public class CentralStoresTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own suffix and its names
        /// differ from other tests'.
        /// </summary>
        readonly string S = Suffix();
        public CentralStoresTests() { WebRequest.Begin(); }
        /// <summary>
        /// A short alias for TestDb.Int that reads the query's first value as an int.
        /// </summary>
        static int Id(string sql, params object[] a) => Int(sql, a);

        [Fact]
        public void StationeryIssuedToADepartment()
        {
            var dal = new CAPStoresDAL();
            int dept = 250;
            try
            {
                // The insert does not return the new id, so it is read back by name after an
                // empty-string success.
                Assert.Equal("", dal.InsertUpdateStationery(0, "Pens " + S));
                int st = Id("select StationeryId from tblStationeryTypes where StationeryType=@p0", "Pens " + S);
                // Saving the same name again with id 0 is refused.
                Assert.Equal("Data already existing", dal.InsertUpdateStationery(0, "Pens " + S));
                // A non-zero id renames the existing row instead of adding one.
                Assert.Equal("", dal.InsertUpdateStationery(st, "Gel pens " + S));
                var items = Tbl("IssueId:i,StationeryId:i,Quantity:i", 0, st, 12);
                Assert.Equal("", dal.InsertStationeryIssues("05-Jan-2024", items, dept));
                // The department is put in the session before the reads below, which report the
                // Issued total for it.
                WebRequest.Begin(1, 1, dept).Session["DepartmentID"] = dept;
                Assert.Equal(12, I(Row(dal.GetStationeryItems(), "StationeryId", st)["Issued"]));
                Assert.Equal("Gel pens " + S, dal.GetStationeryItems(st).Rows[0]["StationeryType"]);
                Assert.Equal("", dal.InsertUpdateFurniture(0, "Table " + S, 'I', 'O'));
                int it = Id("select ItemId from tblItems where ItemName=@p0 and ItemType='O'", "Table " + S);
                Assert.True(Has(dal.GetFurnitureTypes('O'), "ItemName", "Table " + S));
                Assert.Equal("", dal.InsertOtherItemsIssues("06-Jan-2024", Tbl("IssueId:i,ItemId:i,Quantity:i", 0, it, 3), dept));
                Assert.Equal(3, I(Row(dal.GetOtherItems(), "ItemId", it)["Issued"]));
                // An item that has already been issued can't be deleted; the DAL answers with
                // InUse.
                Assert.Equal(InUse, dal.DeleteFurniture(it, 'O'));
            }
            finally
            {
                Exec("delete from tblDeptStationeryIssues where DepartmentId=@p0", dept);
                Exec("delete from tblDeptOtherItemsIssues where DepartmentId=@p0", dept);
                Exec("delete from tblStationeryTypes where StationeryType like @p0", "%" + S);
                Exec("delete from tblItems where ItemName=@p0", "Table " + S);
            }
        }

        [Fact]
        public void IndentPurchaseOrderAndReceiptIntoCentralStock()
        {
            var dal = new CAPStoresDAL();
            int dept = 251, it = 0;
            try
            {
                Assert.Equal("", dal.InsertUpdateFurniture(0, "Chair " + S, 'I', 'F'));
                it = Id("select ItemId from tblItems where ItemName=@p0 and ItemType='F'", "Chair " + S);
                Assert.Equal("", dal.InsertUpdateIndent(0, 'F', dept, "02-Feb-2024", Tbl("IndentId:i,ItemId:i,Quantity:i", 0, it, 10)));
                int ind = I(dal.GetIndentsForIssue(dept, 'F').Rows[0]["IndentId"]);
                Assert.Equal("Chair " + S, dal.GetIndentDetails(ind, 'F').Rows[0]["ItemName"]);
                // Issuing 4 against the indent of 10 leaves 6 pending; issuing the other 6 takes
                // the indent off the issue list.
                Assert.Equal("", dal.IssuesToDepartment(ind, 'F', it.ToString(), "4", "part"));
                Assert.Equal(6, I(dal.GetIndentDetails(ind, 'F').Rows[0]["Pending"]));
                Assert.Equal("", dal.IssuesToDepartment(ind, 'F', it.ToString(), "6", ""));
                Assert.Empty(dal.GetIndentsForIssue(dept, 'F').Rows);

                Assert.Equal("", dal.InsertUpdateSupplier(0, "Supplier " + S, "Town", "Addr", "Ravi", "99", "a@b.c", "", 'F'));
                Assert.Equal("Data already existing", dal.InsertUpdateSupplier(0, "Supplier " + S, "Town", "Addr", "Ravi", "99", "a@b.c", "", 'F'));
                int sup = I(Row(dal.GetSuppliers('F'), "SupplierName", "Supplier " + S)["SupplierId"]);
                // Ten chairs at 500 each make the PO value 5000.
                Assert.Equal("", dal.InsertUpdatePurchaseOrder(0, dept, "P" + S, 'F', sup, "03-Feb-2024", Tbl("PurchaseOrderId:i,ItemId:i,Quantity:i,Rate:d", 0, it, 10, 500.0)));
                DataRow po = dal.GetPOListByCategory('F', dept).Rows[0];
                Assert.Equal(5000.0, Convert.ToDouble(po["POValue"]));
                int poId = I(po["POId"]);
                // Stock is read before the receipt, so the check holds whatever stock other runs
                // left behind.
                int before = Id("select Stock from tblCentralStoresStock where Category='F' and ItemId=@p0", it);
                // Receiving 8 of the 10 ordered adds exactly 8 to central stock.
                Assert.Equal("", dal.InsertUpdateDeptReceipts(0, poId, "B1", "04-Feb-2024", "D1", "04-Feb-2024", Tbl("ReceiptID:i,ItemId:i,Quantity:i,Rate:d", 0, it, 8, 500.0), 'C'));
                Assert.Equal(before + 8, Id("select Stock from tblCentralStoresStock where Category='F' and ItemId=@p0", it));
                Assert.Equal(InUse, new CAPStoresDAL().DeleteFurniture(it, 'F'));
            }
            finally
            {
                Exec("delete from tblReceipts where POId in (select POId from tblPurchaseOrders where DepartmentId=@p0)", dept);
                Exec("delete from tblPurchaseOrders where DepartmentId=@p0", dept);
                Exec("delete from tblSuppliers where SupplierName=@p0", "Supplier " + S);
                Exec("delete from tblIndents where DepartmentId=@p0", dept);
                // Takes back the 8 received, guarded so stock can't go negative if the receipt
                // never posted.
                Exec("update tblCentralStoresStock set Stock=Stock-8 where Category='F' and ItemId=@p0 and Stock>=8", it);
                Exec("delete from tblItems where ItemName=@p0", "Chair " + S);
            }
        }

        [Fact]
        public void LabEquipmentAndExperiments()
        {
            var dal = new CAPStoresDAL();
            int lab = 252;
            try
            {
                // The next-service date given here is read back unchanged further down.
                Assert.Equal("", dal.InsertUpdateEquipmentType(0, "Oscilloscope " + S, "01-Jan-2024", "Ravi", "1", "2", "", "01-Jun-2024", "", lab));
                DataRow e = dal.GetEquipmentList(lab).Rows[0];
                int eq = I(e["EquipmentId"]);
                Assert.Equal("01-Jun-2024", e["NextService"]);
                Assert.Equal("Data already existing", dal.InsertUpdateEquipmentType(0, "Oscilloscope " + S, "", "", "", "", "", "", "", lab));
                Assert.Equal("", dal.InsertUpdateDeptEquipment(eq, 1, lab, 4, "02-Jan-2024", ""));
                Assert.Equal(4, I(dal.GetEquipmentDetails(eq).Rows[0]["Quantity"]));
                // The experiment names its equipment as a list of ids; reading it back gives the
                // equipment's name.
                Assert.Equal("", dal.InsertUpdateExperiments(0, lab, "Waves " + S, "", eq.ToString()));
                DataRow x = dal.GetExperimentsByLab(lab).Rows[0];
                Assert.Equal("Oscilloscope " + S, x["Equipments"]);
                Assert.Equal("", dal.DeleteExperiment(I(x["ExperimentId"])));
                // Deleting is refused while tblDeptEquipment still references the type; once those
                // rows are gone the delete succeeds and the lab lists nothing.
                Assert.Equal(InUse, dal.DeleteEquipmentType(eq));
                Exec("delete from tblDeptEquipment where EquipmentId=@p0", eq);
                Assert.Equal("", dal.DeleteEquipmentType(eq));
                Assert.Empty(dal.GetEquipmentList(lab).Rows);
            }
            finally
            {
                Exec("delete from tblDeptEquipment where LabId=@p0", lab);
                Exec("delete from tblLabExperiments where LabId=@p0", lab);
                Exec("delete from tblLabEquipment where LabId=@p0", lab);
            }
        }

        [Fact]
        public void ComputerSystemsFromOrderToRepair()
        {
            var dal = new CAPStoresDAL();
            int dept = 253;
            string sn = "SN" + S;
            try
            {
                Assert.Equal("", dal.InsertUpdateHardwareItem(0, "Monitor " + S, 'H'));
                int hw = I(Row(dal.GetHardwareItems('H'), "Name", "Monitor " + S)["HardwareId"]);
                Assert.Equal("Data already existing", dal.InsertUpdateHardwareItem(0, "Monitor " + S, 'H'));
                // Two monitors at 9000 each; the receipt's 18000 is their total.
                Assert.Equal("", dal.InsertSystemsPO(0, "SP" + S, dept, 'H', 0, "01-Mar-2024", Tbl("HardwareId:i,Quantity:i,Rate:d", hw, 2, 9000.0)));
                int po = I(Row(dal.GetSystemsPOList(), "PONumber", "SP" + S)["POId"]);
                Assert.Equal(2, I(dal.GetPODetailsForReceipts(po).Rows[0]["Quantity"]));
                string until = DateTime.Today.AddYears(1).ToString("dd-MMM-yyyy");
                // Two components are received: one with warranty until a year from today and one
                // whose warranty has long expired. CheckWarranty tells them apart, and the expired
                // one is listed under 'W'.
                Assert.Equal("", dal.InsertSystemsReceipt(po, "B" + S.Substring(0, 4), "05-Mar-2024", 18000, Tbl("HardwareId:i,ComponentSerialNo,WarrantyUpto", hw, sn, until, hw, sn + "b", "01-Jan-2020")));
                Assert.Equal(2, I(dal.GetPODetailsForReceipts(po).Rows[0]["Received"]));
                Assert.True(dal.CheckWarranty(sn));
                Assert.False(dal.CheckWarranty(sn + "b"));
                Assert.True(Has(dal.GetWarrantyItems('W').Tables[1], "ComponentSerialNo", sn + "b"));
                // 20 components under one AMC: their list is longer than 1000 characters
                for (int i = 0; i < 19; i++)
                    Exec("insert into tblSystemComponents (ComponentSerialNo, HardwareId, ReceiptId) select @p0, HardwareId, ReceiptId from tblSystemComponents where ComponentSerialNo=@p1", sn + "c" + i, sn + "b");
                // The 19 clones plus the original make the 20 serials sent to UpdateAMCDetails,
                // and all 20 must end up with warranty type A.
                var nos = Enumerable.Range(0, 19).Select(i => (object)(sn + "c" + i)).Append(sn + "b").ToArray();
                Assert.Equal("", dal.UpdateAMCDetails("Care", "98", until, Tbl("ComponentSerialNo", nos)));
                Assert.True(Has(dal.GetWarrantyItems('A').Tables[0], "ComponentSerialNo", sn + "b"));
                Assert.Equal(20, Id("select count(*) from tblSystemComponents where WarrantyType='A' and ComponentSerialNo like @p0", sn + "%"));
                // The clones are removed at once, so the later steps see only the two received
                // components.
                Exec("delete from tblSystemComponents where ComponentSerialNo like @p0", sn + "c%");

                Assert.Equal("", dal.InsertUpdateIndent(0, 'C', dept, "06-Mar-2024", Tbl("IndentId:i,HardwareId:i,Quantity:i", 0, hw, 1)));
                int ind = I(dal.GetIndentsForInstallation(dept).Rows[0]["IndentId"]);
                Assert.Equal("Monitor " + S, dal.GetIndentItems(ind).Rows[0]["Name"]);
                // Both received components are offered for installation against the indent.
                Assert.Equal(2, dal.GetItemsForInstallation(ind).Rows.Count);
                // Installing one component links it to the indent and takes the indent off the
                // installation list.
                Assert.Equal("", dal.InsertInstallingComponents(ind, Tbl("ComponentSerialNo", sn)));
                Assert.Equal(ind, I(dal.GetComponentDetails(sn).Rows[0]["IndentId"]));
                Assert.Empty(dal.GetIndentsForInstallation(dept).Rows);

                Assert.Equal("", dal.InsertUpdateDefectiveComponent(0, sn, "No display", "07-Mar-2024"));
                int d = I(Row(dal.GetDefectiveComponents(), "ComponentSerialNo", sn)["SerialNo"]);
                // Status S marks the component as sent; recording the repair moves it to R while
                // the action text is kept.
                Assert.Equal("", dal.UpdateDefectiveComponentStatus(d, 'S', "Sent to vendor"));
                Assert.Equal("", dal.InsertRepairedComponentDetails(d, sn, "Care", "R1", "09-Mar-2024", 500, "98", until));
                DataRow p = dal.GetComponentProblemAndAction(d).Rows[0];
                Assert.Equal("R", p["Status"]);
                Assert.Equal("Sent to vendor", p["Action"]);
                // The defective record can be deleted, but the hardware item can't while
                // components use it.
                Assert.Equal("", dal.DeleteDefectiveComponent(d));
                Assert.Equal(InUse, dal.DeleteHardwareItem(hw));
            }
            finally
            {
                Exec("delete from tblIndents where DepartmentId=@p0", dept);
                Exec("delete from tblSystemsPO where DepartmentId=@p0", dept);
                Exec("delete from tblHardwareItems where Name=@p0", "Monitor " + S);
            }
        }
    }
}
