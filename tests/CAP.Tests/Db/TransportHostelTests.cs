/*
 * Tests CAPStoresDAL's transport and hostel operations end to end against a test database:
 * vehicles, routes, halts and drivers, student transport subscriptions, receipts and dues, vehicle
 * running costs, hostel rooms, registration, monthly bills and stores. Every name a test creates
 * ends with the suffix S, so the finally blocks can find and remove those rows with direct SQL
 * through Exec, deleting child tables before their parents. A DAL call returns an empty string on
 * success, InUse when a row is still referenced, or a message such as "Data already existing". The
 * hostel test changes the global hostel charges and puts the saved values back afterwards.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    /// <summary>Transport (vehicles, routes and halts, students' subscriptions and dues, running costs) and the hostel (rooms, registration, stores, bills).</summary>
    [Collection("StoresAndHostel")]
    public class TransportHostelTests
    {
        /// <summary>
        /// The suffix is fixed for the lifetime of this test instance, and every lookup and cleanup
        /// statement in the test matches rows by it.
        /// </summary>
        readonly string S = Suffix();
        public TransportHostelTests() { WebRequest.Begin(); }

        /// <summary>
        /// Inserts a vehicle (id 0 means new) registered as "AP" + S and finds its generated
        /// VehicleId by that registration number in the vehicle list. The capacity controls how
        /// many students can be assigned to the vehicle.
        /// </summary>
        int Vehicle(CAPStoresDAL dal, int capacity)
        {
            Assert.Equal("", dal.InsertUpdateVehicle(0, "AP" + S, "Bus", 100000, "2020", "E1", "C1", "Tata", capacity, "01-Jan-2020", "Dealer", "B1", "D1", ""));
            return I(Row(dal.GetVehiclesList(), "RegNumber", "AP" + S)["VehicleId"]);
        }

        /// <summary>
        /// Removes everything the transport tests may have created, children first: student halts
        /// and route halts before routes, and routes before halts and the vehicle. Routes are
        /// matched by vehicle or by the suffix on their number, so routes are still removed when
        /// vehicle is 0.
        /// </summary>
        void DropTransport(int vehicle)
        {
            Exec("delete from tblStudentHalts where RouteId in (select RouteId from tblRoutes where VehicleId=@p0 or RouteNo like @p1)", vehicle, "%" + S);
            Exec("delete from tblRouteHalts where RouteId in (select RouteId from tblRoutes where VehicleId=@p0 or RouteNo like @p1)", vehicle, "%" + S);
            Exec("delete from tblRoutes where VehicleId=@p0 or RouteNo like @p1", vehicle, "%" + S);
            Exec("delete from tblHalts where HaltName like @p0", "%" + S);
            Exec("delete from tblDrivers where DriverCode=@p0", "DR" + S);
            // These per-vehicle tables all key on VehicleId and must be emptied before the vehicle
            // row itself is deleted.
            foreach (string t in new[] { "tblVehicleExpenditure", "tblVehicleLogBook", "tblVehicleFitness", "tblVehicleInsurance", "tblVehicleInsuranceReceipts", "tblVehicleRenewals" })
                Exec("delete from " + t + " where VehicleId=@p0", vehicle);
            Exec("delete from tblExpenditureHeads where ExpenditureName like @p0", "%" + S);
            Exec("delete from tblVehicleRenewalHeads where HeadName like @p0", "%" + S);
            Exec("delete from tblVehicles where VehicleId=@p0", vehicle);
        }

        [Fact]
        public void StudentsTransportFromRouteToDues()
        {
            var dal = new CAPStoresDAL();
            // v starts at 0 so the finally block can run even if creating the vehicle fails.
            int v = 0;
            using (var c = new CourseBranch())
            {
                try
                {
                    WebRequest.Begin();
                    string r1 = "T" + c.Sfx + "1", r2 = "T" + c.Sfx + "2";
                    int s1 = c.Admit(r1, "Anil " + S), s2 = c.Admit(r2, "Bala " + S);
                    v = Vehicle(dal, 1);
                    // Halt names, fares and times are comma lists matched by position, so Gate
                    // costs 3000 at 7:30 and Market costs 4000 at 7:45.
                    Assert.Equal("", dal.InsertUpdateRoutesAndHalts(0, "R" + S, v, "College", "Gate " + S + ",Market " + S, "3000,4000", "7:30,7:45", "Raju", "9000", ""));
                    int route = I(Row(dal.GetRoutesList(), "RouteNo", "R" + S)["RouteId"]);
                    DataTable halts = dal.GetHaltsByRoute(route);
                    // The halts come back in the order the route listed them, which is why row 0
                    // is Gate and row 1 is Market.
                    Assert.Equal(new[] { "Gate " + S, "Market " + S }, halts.All().Select(h => h["HaltName"].ToString()));
                    int gate = I(halts.Rows[0]["HaltId"]), market = I(halts.Rows[1]["HaltId"]);
                    Assert.Equal(2, dal.GetRoutesAndHalts(route).Tables[1].Rows.Count);
                    Assert.True(Has(dal.GetHaltSearchResult("Market " + S), "RouteNo", "R" + S));
                    Assert.Single(dal.GetRoutesByHalt(market).Rows);

                    Assert.Equal("", dal.StudentTransportSubscription(r1, gate, 3000, "01-Jul-2024", 'S', route));
                    // The vehicle was made with capacity 1 and the first student already holds
                    // that seat, so assigning the second student is refused.
                    Assert.StartsWith("Vehicle capacity exceeded", dal.AssignHaltToStudents(market, route, Tbl("StudentId:i,RouteId:i,HaltId:i,Amount:d", s2, route, market, 4000.0)));
                    // Saving the same VehicleId again with capacity 40 updates the existing
                    // vehicle rather than adding one, which frees room for the second student.
                    Assert.Equal("", dal.InsertUpdateVehicle(v, "AP" + S, "Bus", 100000, "2020", "E1", "C1", "Tata", 40, "01-Jan-2020", "Dealer", "B1", "D1", ""));
                    Assert.Equal("", dal.AssignHaltToStudents(market, route, Tbl("StudentId:i,RouteId:i,HaltId:i,Amount:d", s2, route, market, 4000.0)));
                    Assert.Equal(2, dal.GetTransportStudentsByRoute(route, 'R').Tables[0].Rows.Count);
                    Assert.Equal(r2, dal.GetStudentsByRouteAndHalt(route, market).Tables[0].Rows[0]["RollNo"]);
                    Assert.Equal(2, dal.GetTransportStudents(c.CourseId, c.BranchId, c.Sem1).Tables[0].Rows.Count);
                    Assert.Equal(2, dal.GetTransportSubscribeStudents(c.CourseId, c.BranchId, c.Sem1, 0).Rows.Count);
                    Assert.Equal(2, dal.GetStudents(c.CourseId, c.Sem1, c.BranchId, 0).Rows.Count);
                    Assert.Single(dal.GetTransportSubscribedStudents(c.CourseId, c.BranchId, c.Sem1, route, gate).Rows);
                    // Occupancy counts both subscribed students against the vehicle.
                    Assert.Equal(2, I(Row(dal.GetVehicleOccupancy(), "VehicleId", v)["Occupied"]));

                    Assert.Equal("", dal.InsertTransportReceipt(r1, "02-Jul-2024", 1000));
                    // The first student's fare is 3000 and 1000 has been paid, so 2000 is due.
                    Assert.Equal(2000, Convert.ToDouble(dal.GetStudentTransportDue(r1).Tables[1].Rows[0]["Due"]));
                    // Both students still owe money: 2000 for the first and the full 4000 for the
                    // second.
                    Assert.Equal(2, dal.GetTransportDefaultersList(c.CourseId, c.BranchId, c.Sem1).Tables[0].Rows.Count);
                    Assert.Equal(2, dal.GetTransportDefaultersListByRoute(route).Rows.Count);
                    Assert.Equal(2, dal.GetTransportDefaultersListByVehicle(v).Rows.Count);
                    Assert.Equal("", dal.InsertTransportReceipt(r1, "03-Jul-2024", 2000));
                    // A further 2000 brings the first student's total to 3000, which clears the
                    // fare and leaves only the second student as a defaulter.
                    Assert.Single(dal.GetTransportDefaultersListByRoute(route).Rows);
                    Assert.StartsWith("Invalid roll number", dal.InsertTransportReceipt("X" + S, "03-Jul-2024", 10));

                    Assert.Equal("", dal.StudentTransportDeSubscription(r1, 0, "10-Jul-2024", "Left"));
                    // The bulk form takes parallel arrays of roll numbers, dates and reasons that
                    // are matched by index.
                    Assert.Equal("", dal.BulkTransportDeSubscription(new[] { r2 }, new[] { "11-Jul-2024" }, new[] { "Moved" }));
                    // Both de-subscriptions fall within July and carry this route's number.
                    Assert.Equal(2, dal.GetTransportDeRegisteredStudentsList("01-Jul-2024", "31-Jul-2024").Tables[0].All().Count(r => r["RouteNo"].ToString() == "R" + S));
                    Assert.Empty(dal.GetTransportStudentsByRoute(route, 'R').Tables[0].Rows);
                    // The halt and vehicle are still referenced by the subscription history, so
                    // both deletes report InUse and DropTransport removes the rows instead.
                    Assert.Equal(InUse, dal.DeleteHalt(gate));
                    Assert.Equal(InUse, dal.DeleteVehicle(v));
                }
                finally { DropTransport(v); }
            }
        }

        [Fact]
        public void RoutesDriversAndHaltsKept()
        {
            var dal = new CAPStoresDAL();
            int v = Vehicle(dal, 30);
            try
            {
                Assert.Equal("", dal.InsertUpdateHalt(0, "Cross " + S, 1500));
                // A second halt with the same name is refused.
                Assert.Equal("Data already existing", dal.InsertUpdateHalt(0, "Cross " + S, 1500));
                int h = I(Row(dal.GetHaltNames(), "HaltName", "Cross " + S)["HaltId"]);
                // The driver's licence validity date is returned in the same dd-MMM-yyyy form it
                // was given in, as the next lookup checks.
                Assert.Equal("", dal.InsertUpdateDriver(0, -1, "DR" + S, "Somu", "Street", "9876", "01-Jan-1980", "01-Jan-2010", "L1", "01-Jan-2030", 12));
                int d = I(Row(dal.GetDriversList(), "DriverCode", "DR" + S)["DriverId"]);
                Assert.Equal("01-Jan-2030", Row(dal.GetDriversList(), "DriverId", d)["ValidUpto"]);
                // The route's single halt is also its start point. The table rows give RouteId 0
                // for a new route, plus halt, fare, time and sequence number.
                Assert.Equal("", dal.InsertUpdateRoute(0, "RT" + S, v, h, d, Tbl("RouteId:i,HaltId:i,Amount:d,HaltTime,SequenceNo:i", 0, h, 1500.0, "8:00", 1)));
                int route = I(Row(dal.GetRoutesList(), "RouteNo", "RT" + S)["RouteId"]);
                // The route's first table joins in the driver's name and the start halt's name.
                DataRow r = dal.GetRoutesAndHalts(route).Tables[0].Rows[0];
                Assert.Equal("Somu", r["Driver"]);
                Assert.Equal("Cross " + S, r["StartPoint"]);
                Assert.Equal("8:00", dal.GetHaltsByRoute(route).Rows[0]["HaltTime"]);
                Assert.True(Has(dal.GetHalts(), "HaltName", "Cross " + S));
                // The driver is referenced by the route, and the route by its route halts, so
                // neither can be deleted yet.
                Assert.Equal(InUse, dal.DeleteDriver(d));
                Assert.Equal(InUse, dal.DeleteRoute(route));
                // Once the route halts are removed directly, the route can be deleted, and after
                // that the driver and the halt are no longer referenced.
                Exec("delete from tblRouteHalts where RouteId=@p0", route);
                Assert.Equal("", dal.DeleteRoute(route));
                Assert.Equal("", dal.DeleteDriver(d));
                Assert.Equal("", dal.DeleteHalt(h));
            }
            finally { DropTransport(v); }
        }

        [Fact]
        public void VehicleRunningCosts()
        {
            var dal = new CAPStoresDAL();
            int v = Vehicle(dal, 30);
            try
            {
                // 'I' inserts a new expenditure head.
                Assert.Equal("", dal.InsertUpdateExpenditureHead('I', 0, "Diesel " + S, 1));
                int head = I(Row(dal.GetExpenditureHeads(1), "ExpenditureName", "Diesel " + S)["ExpHeadId"]);
                Assert.Equal("", dal.InsertVehicleExpenditure(0, v, head, "B1", "05-Aug-2024", 5000, "Pump", 50, 50, "Ltr", "I", "", ""));
                // With head 0, the bill carries its own name ("Tyres") in place of a head.
                Assert.Equal("", dal.InsertVehicleExpenditure(0, v, 0, "B2", "06-Aug-2024", 700, "Garage", 0, 1, "", "I", "", "Tyres " + S));
                DataTable ex = dal.getVehicleExpenditure(v, "");
                Assert.Equal(2, ex.Rows.Count);
                Assert.Equal("05-Aug-2024", ex.Rows[0]["BillDate"]);
                DataSet rep = dal.ExpenditureReport(v, 0, "01-Aug-2024", "31-Aug-2024");
                // The Diesel head's amount in the report is 5050.
                Assert.Equal(5050.0, Convert.ToDouble(Row(rep.Tables[1], "ExpenditureName", "Diesel " + S)["Amount"]));
                // The all-vehicles total of 5750 is the Diesel head's 5050 plus the 700 Tyres
                // bill.
                Assert.Equal(5750.0, Convert.ToDouble(Row(dal.ShowAllVehiclesExpenditure("01-Aug-2024", "31-Aug-2024").Tables[1], "VehicleId", v)["Total"]));
                Assert.Equal(InUse, dal.DeleteExpenditureHead(head));
                Assert.Equal("", dal.DeleteVehicleExpenditure(I(ex.Rows[0]["SNo"])));
                Assert.Equal("", dal.DeleteExpenditureHead(head));

                // The meter readings run 1000 to 1080 on one day and 1080 to 1100 the next.
                Assert.Equal("", dal.InsertUpdateLogBook(0, v, "05-Aug-2024", 1000, 1080, "College", "Town"));
                Assert.Equal("", dal.InsertUpdateLogBook(0, v, "06-Aug-2024", 1080, 1100, "Town", "College"));
                DataRow day = dal.GetMeterReadingByDate(v, "06-Aug-2024").Rows[0];
                // The 06-Aug entry reports 1080, the reading where the previous day's trip ended.
                Assert.Equal(1080, I(day["LastReading"]));
                // The summary mode 'S' gives the total distance for the period: 80 + 20 = 100.
                Assert.Equal(100, I(dal.GetVehicleLog(v, "01-Aug-2024", "31-Aug-2024", 'S').Rows[0]["Distance"]));
                // The daily mode 'D' gives one row per logged day.
                Assert.Equal(2, dal.GetVehicleLog(v, "01-Aug-2024", "31-Aug-2024", 'D').Rows.Count);
                Assert.Equal("", dal.DeleteLogBook(I(day["SerialNo"])));

                Assert.Equal("", dal.InsertUpdateVehicleFitness(0, v, "FC" + S, "01-Jan-2024", "31-Dec-2024", 800));
                Assert.Equal("31-Dec-2024", dal.GetVehicleFitnessList(v).Rows[0]["ValidTo"]);
                Assert.Equal("", dal.InsertUpdateVehicleInsuranceDetails(v, "PN" + S, "Cover", "Insurer", 12000, 0, 'Y', "", "", "01-Jan-2024", "31-Dec-2024", "", "", 12000, 500000, "CN1"));
                Assert.Equal("Insurer", dal.GetVehicleInsuranceDetails(v).Rows[0]["CompanyName"]);
                Assert.True(Has(dal.GetInsuranceVehiclesList(), "PolicyNo", "PN" + S));
                Assert.Equal("", dal.InsertVehicleInsuranceReceipt(v, "IR1", "02-Jan-2024", 12000, "01-Jan-2024", "31-Dec-2024", "PN" + S, 1));
                // The same receipt number is refused even through the shorter overload.
                Assert.Equal("Data already existing", dal.InsertVehicleInsuranceReceipt(v, "IR1", "02-Jan-2024", 12000));
                Assert.Single(dal.GetInsuranceReceipts(v).Rows);
                // The paid-up date follows the period end given on the insurance receipt.
                Assert.Equal("31-Dec-2024", dal.GetVehiclePremiumPeriodicity("PN" + S).Rows[0]["PaidUpTo"]);
                Assert.Equal(12000.0, Convert.ToDouble(Row(dal.GetVehicleInsuranceRenewalDetails().Tables[0], "PolicyNo", "PN" + S)["PaidAmount"]));

                Assert.Equal("", dal.InsertUpdateVehicleRenewalHead(0, "Permit " + S));
                int rh = I(Row(dal.GetVehicleRenewalHeads(), "HeadName", "Permit " + S)["HeadId"]);
                // The payment records 01-Feb-2025 as the next renewal date, which the details read
                // back.
                Assert.Equal("", dal.SaveVehicleRenewalPayment(v, rh, "01-Feb-2024", 2500, "01-Feb-2025", 1, ""));
                DataRow ren = dal.GetVehicleRenewalDetails(v, rh).Rows[0];
                Assert.Equal("01-Feb-2025", ren["NextRenewalDate"]);
                Assert.True(Has(dal.GetVehicleRenewalRecord().Tables[0], "HeadName", "Permit " + S));
                // The renewal head stays InUse until its payment row is deleted.
                Assert.Equal(InUse, dal.DeleteVehicleRenewalHead(rh));
                Assert.Equal("", dal.DeleteVehicleRenewal(v, rh, I(ren["SerialNo"]), "01-Feb-2024", "", 2500));
                Assert.Equal("", dal.DeleteVehicleRenewalHead(rh));
                Assert.Equal("AP" + S, dal.GetVehicleDetails(v).Tables[0].Rows[0]["RegNumber"]);
            }
            finally { DropTransport(v); }
        }

        [Fact]
        public void HostelRoomsRegistrationAndBills()
        {
            var dal = new CAPStoresDAL();
            // The rooms and students of this hostel id are wiped in the finally block, so the id
            // must not be used by real hostel data.
            int hostel = 254;
            // Only three characters of the suffix are used, keeping the room number short.
            string room = "H" + S.Substring(0, 3);
            using (var c = new CourseBranch())
            {
                try
                {
                    WebRequest.Begin();
                    string r1 = "H" + c.Sfx + "1", r2 = "H" + c.Sfx + "2";
                    c.Admit(r1, "Chandu " + S); c.Admit(r2, "Dinesh " + S);
                    Assert.Equal("", dal.InsertUpdateHostelRoom('I', room, 2, 2, 2, 2, 1, true, "", hostel, 0, 1, ""));
                    // A second room with the same number in the same hostel is refused.
                    Assert.Equal("Data already existing", dal.InsertUpdateHostelRoom('I', room, 2, 2, 2, 2, 1, true, "", hostel, 0, 1, ""));
                    Assert.Contains("<option value='" + room + "'>", new General().FillHostelRooms(hostel, "Select", "", 0));
                    int caution, charge;
                    dal.GetHostelCharges(out caution, out charge);
                    // The charges read just above are global settings, and the inner finally
                    // writes them back however this block exits.
                    try
                    {
                        // The first value is the caution deposit and the second is the monthly
                        // charge, matching the order GetHostelCharges returns them in.
                        Assert.Equal("", dal.UpdateHostelCharges(5000, 1200));
                        dal.GetHostelCharges(out int c2, out int ch2);
                        Assert.Equal(1200, ch2);
                        Assert.Equal("", dal.InsertHostelRegistration(r1, 5000, 0, 'V', room, true, "01-Jun-2024", 1, hostel));
                        // The room holds one student (capacity 1, as GetHostelStudents later
                        // reports), so the second registration is refused.
                        Assert.StartsWith("Room is full", dal.InsertHostelRegistration(r2, 5000, 0, 'V', room, true, "01-Jun-2024", 1, hostel));
                        DataRow rd = dal.GetHostelRoomDetails(room, hostel).Rows[0];
                        Assert.Equal(1, I(rd["Occupied"]));
                        Assert.DoesNotContain(dal.GetAvailableHostelRooms().All(), r => r["RoomNo"].ToString() == room && I(r["HostelId"]) == hostel);
                        Assert.Equal(InUse, dal.DeleteHostelRoom(room, hostel));
                        // Bills June 2024 using the three given amounts, and the month is later
                        // referred to as "06-24".
                        Assert.Equal("", dal.GenerateHostelMonthlyBill("06", 2024, 300, 100, 50));
                        DataRow due = dal.GetHostelDueAmountByRollNo(r1, "06-24").Rows[0];
                        // The 1650 due equals the 1200 monthly charge plus 300, 100 and 50.
                        Assert.Equal(1650, I(due["DueAmount"]));
                        Assert.Equal(r1, dal.GetHostelDefaultersList(room, hostel).Rows[0]["RollNo"]);
                        Assert.Single(dal.GetHostelDefaultersList(c.CourseId, c.BranchId, c.Sem1).Rows);
                        // Paying the full 1650 for "06-24" removes the student from the room's
                        // defaulter list.
                        Assert.Equal("", dal.InsertHostelFeePayment(r1, "06-24", 1650, 1650, 0));
                        Assert.Empty(dal.GetHostelDefaultersList(room, hostel).Rows);
                        // The out parameters return the room's capacity and current occupancy.
                        DataSet stay = dal.GetHostelStudents(room, out int cap, out int occ, hostel);
                        Assert.Equal(new[] { 1, 1 }, new[] { cap, occ });
                        Assert.Equal(r1, stay.Tables[0].Rows[0]["RollNo"]);
                        Assert.Single(dal.GetHostelStudents(c.CourseId, c.BranchId, c.Sem1, "").Rows);
                        Assert.Single(dal.GetHostelStudents_GenerateCards(c.CourseId, c.BranchId, c.Sem1, hostel, "").Rows);
                        Assert.Single(dal.GetHostelStudents(c.CourseId, c.BranchId, c.Sem1).Tables[0].Rows);
                        Assert.Single(dal.GetHostelersList("Chandu " + S).Rows);
                        DataSet pays = dal.GetHostelFeePayments(r1, out string err);
                        Assert.Equal("", err);
                        // Tables[1] holds the payment receipts, and the June receipt is picked by
                        // its month key.
                        int receipt = I(pays.Tables[1].All().Single(p => p["MonthName"].ToString() == "06-24")["ReceiptId"]);
                        Assert.True(Has(dal.GetUnClearedHostelBills(), "ReceiptId", receipt));
                        // ClearHostelBills takes receipt ids as a string, and once cleared the
                        // receipt leaves the uncleared list.
                        Assert.Equal("", dal.ClearHostelBills(receipt.ToString()));
                        Assert.False(Has(dal.GetUnClearedHostelBills(), "ReceiptId", receipt));
                    }
                    finally { dal.UpdateHostelCharges(caution, charge); }
                }
                finally
                {
                    // Students are deleted before the rooms they refer to.
                    Exec("delete from tblHostelStudents where HostelId=@p0", hostel);
                    Exec("delete from tblHostelRooms where HostelId=@p0", hostel);
                }
            }
        }

        [Fact]
        public void HostelStoresReceivedAndIssued()
        {
            var dal = new CAPStoresDAL();
            try
            {
                Assert.Equal("", dal.InsertHostelItemCategory(0, "Grains " + S));
                int cat = I(Row(dal.GetHostelItemCategories(), "CategoryName", "Grains " + S)["CategoryId"]);
                Assert.Equal("", dal.InsertUpdateHostelGenralItem(0, "Rice " + S, cat, 40, "Kg", 100, 20));
                // The new category holds only rice, so row 0 is that item.
                int rice = I(dal.GetHostelGeneralItems(cat).Rows[0]["ItemId"]);
                Assert.Equal("", dal.InsertUpdateHostelSpecialMenuItem(0, "Egg " + S, 'N', 6, "No", 0, 10));
                int egg = I(Row(dal.GetHostelSpecialMenuItem('N'), "ItemName", "Egg " + S)["ItemId"]);
                Assert.True(Has(dal.GetItemUnits(), "ItemUnits", "Kg"));
                Assert.Equal("", dal.InsertUpdateHostelSupplier(0, "Mart " + S, "Road", "98", "Ram"));
                int sup = I(Row(dal.GetHostelSuppliersList(0), "SupplierName", "Mart " + S)["SupplierId"]);
                Assert.Equal("Ram", dal.GetHostelSuppliersList(sup).Rows[0]["ContactPerson"]);
                Assert.Equal("", dal.HostelItemsReceiving("01-Sep-2024", sup, "B1", 'G', Tbl("ReceiptId:i,ItemId:i,Quantity:d,Rate:d", 0, rice, 50.0, 40.0)));
                Assert.Equal("", dal.HostelItemsIssue("02-Sep-2024", 'G', Tbl("IssueId:i,ItemId:i,Quantity:d", 0, rice, 30.0)));
                // The 120 in stock equals the 100 given when the item was created, plus 50
                // received, less 30 issued.
                Assert.Equal(120.0, Convert.ToDouble(dal.GetHostelGeneralItems(cat).Rows[0]["CurrentStock"]));
                var rates = new DataSet();
                // UpdateHostelItemRates reads item ids and new rates from a table inside the
                // DataSet. Here the egg rate goes from 6 to 7.5.
                rates.Tables.Add(Tbl("ItemId:i,ItemRate:d", egg, 7.5));
                Assert.Equal("", dal.UpdateHostelItemRates('N', rates));
                Assert.Equal(7.5, Convert.ToDouble(dal.GetHostelSpecialMenuItem('N').All().Single(r => I(r["ItemId"]) == egg)["ItemRate"]));
                // The category still holds rice, the supplier has a receipt, and rice has receipt
                // and issue rows, so all three report InUse. The egg was never received or issued,
                // so it can be deleted.
                Assert.Equal(InUse, dal.DeleteHostelItemCategory(cat));
                Assert.Equal(InUse, dal.DeleteHostelSupplier(sup));
                Assert.Equal(InUse, dal.DeleteHostelGeneralItem(rice));
                Assert.Equal("", dal.DeleteHostelSpecialMenuItem(egg));
            }
            finally
            {
                // Issues are found through their detail rows for rice, and receipts through the
                // supplier. Both are removed before the items, supplier and category they point
                // to, and the category goes last.
                Exec("delete from tblHostelIssues where IssueId in (select IssueId from tblHostelIssueDetails where ItemId in (select ItemId from tblHostelGeneralItems where ItemName=@p0))", "Rice " + S);
                Exec("delete from tblHostelReceipts where SupplierId in (select SupplierId from tblHostelSuppliers where SupplierName=@p0)", "Mart " + S);
                Exec("delete from tblHostelGeneralItems where ItemName=@p0", "Rice " + S);
                Exec("delete from tblHostelSpecialMenuItems where ItemName=@p0", "Egg " + S);
                Exec("delete from tblHostelSuppliers where SupplierName=@p0", "Mart " + S);
                Exec("delete from tblHostelItemCategories where CategoryName=@p0", "Grains " + S);
            }
        }
    }
}
