/*
 * Tests the employee-side data layer (CAPEmpDAL, with CAPAdminDAL in places) against the database.
 * It covers accounts, fee receipts, bank balances, bills, cheques, payroll heads and deductions,
 * staff leave, library search and reservations, transport and hostel subscriptions, and birthdays.
 * Each test calls WebRequest.Begin and makes rows made unique by a suffix from TestDb.Suffix or
 * from a StaffAndBooks scope, which using disposes at the end. It removes what it wrote in finally
 * blocks, child rows before the rows they refer to. Where other rows may share a month or list,
 * the tests compare before-and-after totals or look up their own rows.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests;

/// <summary>
/// Tests in one xUnit collection never run in parallel with each other.
/// </summary>
[Collection("StaffOffice")]
public class AccountsAndPayrollTests : TableAssertBase
{
    [Fact]
    public void ReceiptsAndPaymentsAreTotalledForTheMonthAndByHead()
    {
        WebRequest.Begin();
        string s = TestDb.Suffix();
        var dal = new CAPEmpDAL();
        try
        {
            // Other rows may already fall in month 3, so the checks below compare against these
            // starting totals.
            double r0 = dal.GetReceiptsAmount('R', 3), p0 = dal.GetPaymentsAmount('P', 3);
            Ok(dal.InsertAccountTransaction('R', "Rent " + s, "05-Mar-2024", 700, "Shop rent " + s));
            Ok(dal.InsertAccountTransaction('R', "Rent " + s, "06-Mar-2024", 300, "Shop rent " + s));
            Ok(dal.InsertAccountTransaction('P', "Rent " + s, "07-Mar-2024", 200, "Repairs " + s));
            // The April row is left out of March, so March receipts rise by 700 + 300 = 1000.
            Ok(dal.InsertAccountTransaction('R', "Rent " + s, "07-Apr-2024", 50, "April " + s));
            Eq(1000.0, dal.GetReceiptsAmount('R', 3) - r0);
            Eq(200.0, dal.GetPaymentsAmount('P', 3) - p0);
            // Per head for month 3: income 1000 and expenditure 200.
            DataRow r = Row(dal.GetTotalIncomeExpenditure(3), "TransName", "Rent " + s);
            Eq(1000m, D(r["Income"]));
            Eq(200m, D(r["Expenditure"]));
        }
        finally { TestDb.Exec("delete from tblAccountTransactions where TransName=@p0", "Rent " + s); }
    }

    [Fact]
    public void FeeReceiptsOfAMonthAreTotalledByPaymentDateFeeTypeAndClass()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int st = o.Student("FR" + o.Sfx), ft = 0;
        string head = "Tuition " + o.Sfx;
        // Takes the lowest free RevenueId: each existing id plus 1, and 0 + 1, where that value is
        // not taken; e.g. ids 1, 2 and 4 give candidates 3 and 5, so 3.
        TestDb.Exec("insert into tblRevenueHeads (RevenueId, RevenueName) select ifnull(min(t.RevenueId + 1), 1), @p0 from (select 0 RevenueId union all " +
            "select RevenueId from tblRevenueHeads) t where not exists (select 1 from tblRevenueHeads u where u.RevenueId = t.RevenueId + 1)", head);
        int rev = TestDb.Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", head);
        try
        {
            Ok(new CAPAdminDAL().InsertUpdateFeeTypes('I', 0, o.Cls.CourseId, 40000, 10, o.Cls.Year1, 0, 'S', rev, 'A', 2023, 0));
            ft = TestDb.Int("select FeeTypeId from tblFeeTypes where RevenueId=@p0", rev);
            // Payment date 10 March and creation date 1 June differ, so the totals below show
            // which date a month is judged by.
            TestDb.Exec("insert into tblFeesPayments (ReceiptNo, StudentId, RollNo, DOP, CreatedDate) values (@p0, @p1, @p2, '2024-03-10', '2024-06-01')", "FR" + o.Sfx, st, "FR" + o.Sfx);
            int sl = TestDb.Int("select SlNo from tblFeesPayments where ReceiptNo=@p0", "FR" + o.Sfx);
            TestDb.Exec("insert into tblFeesPaymentDetails (SlNo, RevenueId, YearId, Amount) values (@p0, @p1, @p2, 2500)", sl, rev, o.Cls.Year1);
            var dal = new CAPEmpDAL();
            // Fee receipts for March, narrowed to this fee type and the class's first semester,
            // give the 2500 detail.
            Eq(2500.0, dal.GetReceiptsAmount('F', 3, ft, o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1));
            Eq(2500.0, dal.GetReceiptsAmount('F', 3, o.Cls.CourseId, o.Cls.BranchId, 0));
            // June finds nothing, so the June creation date is not what places the receipt in a
            // month.
            Eq(0.0, dal.GetReceiptsAmount('F', 6, o.Cls.CourseId, 0, 0));
            Eq(0.0, dal.GetReceiptsAmount('F', 3, o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem2));
        }
        finally
        {
            // Details go before their payment, and the fee type before its revenue head.
            TestDb.Exec("delete from tblFeesPaymentDetails where SlNo in (select SlNo from tblFeesPayments where ReceiptNo=@p0)", "FR" + o.Sfx);
            TestDb.Exec("delete from tblFeesPayments where ReceiptNo=@p0", "FR" + o.Sfx);
            TestDb.Exec("delete from tblFeeTypes where FeeTypeId=@p0", ft);
            TestDb.Exec("delete from tblRevenueHeads where RevenueId=@p0", rev);
        }
    }

    [Fact]
    public void BalanceSheetShowsEachAccountsOpeningPlusDepositsLessWithdrawals()
    {
        WebRequest.Begin();
        string s = TestDb.Suffix(), acc = "BS" + s;
        TestDb.Exec("insert into tblBanks (BankName) values (@p0)", "Bank " + s);
        int bank = TestDb.Int("select BankId from tblBanks where BankName=@p0", "Bank " + s);
        var dal = new CAPEmpDAL();
        try
        {
            // Opening balance 5000.
            Ok(dal.InsertUpdateBankAccount(acc, "College " + s, bank, "Main", "Guntur", 5000, "01-Apr-2024", ""));
            Ok(dal.InsertUpdateBankCashTransaction(0, acc, 'D', "05-Apr-2024", 1500, "In " + s, 1));
            Ok(dal.InsertUpdateBankCashTransaction(0, acc, 'W', "06-Apr-2024", 400, "Out " + s, 1));
            DataRow r = Row(dal.GetBalanceSheet(), "AccNo", acc);
            Eq("Bank " + s, r["BankName"].ToString());
            // 5000 opening + 1500 deposit − 400 withdrawal = 6100.
            Eq(6100m, D(r["Balance"]));
        }
        finally
        {
            TestDb.Exec("delete from tblBankCashTransactions where AccNo=@p0", acc);
            TestDb.Exec("delete from tblBankAccounts where AccNo=@p0", acc);
            TestDb.Exec("delete from tblBanks where BankId=@p0", bank);
        }
    }

    [Fact]
    public void UnclearedBillsAreListedByTypeAndDepartmentTillCleared()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        try
        {
            TestDb.Exec("insert into tblBills (BillType, DepartmentId, BillNo, BillDate, PartyName, Amount, Balance) values ('P', @p0, @p1, '2024-03-05', @p2, 900, 900)",
                o.DeptId, "BL" + o.Sfx, "Party " + o.Sfx);
            int id = TestDb.Int("select BillId from tblBills where BillNo=@p0", "BL" + o.Sfx);
            var dal = new CAPEmpDAL();
            DataRow r = Row(dal.GetUnClearedBills('P', o.DeptId), "BillId", id);
            // Bill dates come back as dd-MMM-yyyy text.
            Eq("05-Mar-2024", r["BillDate"].ToString());
            // Department 0 lists bills of every department; type R does not list this P bill.
            Assert.True(Has(dal.GetUnClearedBills('P', 0), "BillId", id));
            Assert.False(Has(dal.GetUnClearedBills('R', o.DeptId), "BillId", id));
            // Bills to clear are passed as "id,amount;" entries; after this partial clearing the
            // bill is still listed.
            Ok(dal.BillClearing2("P", id + ",400.75;", "CH", "SBI", "C1" + o.Sfx, "Main", "06-Mar-2024"));
            Eq(400, I(Row(dal.GetUnClearedBills('P', o.DeptId), "BillId", id)["Balance"]));
            // Clearing the whole bill drops it from the uncleared list.
            Ok(dal.BillClearing('P', id));
            Assert.False(Has(dal.GetUnClearedBills('P', o.DeptId), "BillId", id));
        }
        finally { TestDb.Exec("delete from tblBills where BillNo=@p0", "BL" + o.Sfx); }
    }

    [Fact]
    public void ReceivedChequesAreListedTillUpdatedAndCashOnHandIsKept()
    {
        WebRequest.Begin();
        string s = TestDb.Suffix();
        var dal = new CAPEmpDAL();
        try
        {
            TestDb.Exec("insert into tblReceivedCheques (ChequeNo, ChequeDate, BankName, Amount, ReceivedFrom, ReceivedOn) values (@p0, '2024-03-05', 'SBI', 2500, @p1, '2024-03-06')",
                "CQ" + s, "Firm " + s);
            DataRow r = Row(dal.GetReceivedCheques(), "ChequeNo", "CQ" + s);
            Eq("05-Mar-2024", r["ChequeDate"].ToString());
            Eq(2500, I(r["Amount"]));
            // The DAL runs the given statement; status C takes the cheque off the list.
            Ok(dal.UpdateReceivedChequesDetails("update tblReceivedCheques set Status='C', ClearedOn='2024-03-10' where SerialNo=" + r["SerialNo"]));
            Assert.False(Has(dal.GetReceivedCheques(), "ChequeNo", "CQ" + s));

            // The suffix must be numeric, since int.Parse throws otherwise; it becomes the amount
            // so the cash row can be found and deleted by it.
            int amt = int.Parse(s);
            Ok(dal.InsertCashOnHand(amt, "05-Mar-2024"));
            Eq("05-Mar-2024", Row(dal.GetCashOnHand(), "Amount", amt)["OnDate"].ToString());
        }
        finally
        {
            TestDb.Exec("delete from tblReceivedCheques where ChequeNo=@p0", "CQ" + s);
            TestDb.Exec("delete from tblcashonhand where Amount=@p0", int.Parse(s));
        }
    }

    static void CleanPay(int emp, int ded, int desig)
    {
        foreach (string sql in new[] { "delete from tblEmployeeSalaryDeductions where EmployeeId=@p0 or DeductionId=@p1", "delete from tblEmployeesRelaxationDays where EmployeeId=@p0",
            "delete from tblEmployeeSalary where EmployeeId=@p0", "delete from tblSalaryHeads where DesignationId=@p2", "delete from tblDeductionCriteria where DeductionId=@p1",
            "delete from tblDeductionHeads where DeductionId=@p1" })
            TestDb.Exec(sql, emp, ded, desig);
    }

    [Fact]
    public void DeductionSlabsAreKeptInOrderChangedAndRemoved()
    {
        WebRequest.Begin();
        string s = TestDb.Suffix();
        var dal = new CAPEmpDAL();
        int ded = 0;
        try
        {
            Ok(dal.InsertUpdateDeductionHead('I', 0, "PTax " + s, "A"));
            ded = TestDb.Int("select DeductionId from tblDeductionHeads where DeductionHead=@p0", "PTax " + s);
            // The 15001–20000 slab is saved before the 10000–15000 one.
            Ok(dal.InsertUpdateDeductionMaster('I', 0, "15001", "20000", "200", "0", ded));
            Ok(dal.InsertUpdateDeductionMaster('I', 0, "10000", "15000", "150", "0", ded));
            // A slab whose To (100) is below its From (9000) returns a message instead of the
            // empty success string.
            Assert.NotEqual("", dal.InsertUpdateDeductionMaster('I', 0, "9000", "100", "0", "0", ded));
            DataTable t = dal.getDeductionMasterDetails(ded);
            // Slabs come back ordered by FromAmt, not by insertion order, so row 0 is the 10000
            // slab.
            Eq(new[] { 10000.0, 15001.0 }, t.All().Select(r => Convert.ToDouble(r["FromAmt"])).ToArray());
            int id = I(t.Rows[0]["Id"]);
            Ok(dal.InsertUpdateDeductionMaster('U', id, "10000", "15000", "175", "0", ded));
            Eq(175.0, Convert.ToDouble(Row(dal.getDeductionMasterDetails(ded), "Id", id)["DedAmt"]));
            // Deleting it leaves only the 15001 slab.
            Ok(dal.DeleteDeductionCreteria(id));
            Eq(1, dal.getDeductionMasterDetails(ded).Rows.Count);
        }
        finally { CleanPay(0, ded, 0); }
    }

    [Fact]
    public void RelaxDaysAreSavedForTheListedStaffAndShownByDepartment()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int a = o.Employee("Ravi " + o.Sfx), b = o.Employee("Rani " + o.Sfx);
        var dal = new CAPEmpDAL();
        try
        {
            // The first argument lists the employee ids, each followed by a comma; a gets 3 days
            // and b gets 5.
            Ok(dal.SaveEmployeesRelaxDays(a + "," + b + ",", TestDb.Tbl("EmployeeId:i,RelaxDays:i", a, 3, b, 5)));
            // Listing only a replaces a's days with 4 while b keeps 5, as the reads below show.
            Ok(dal.SaveEmployeesRelaxDays(a + ",", TestDb.Tbl("EmployeeId:i,RelaxDays:i", a, 4)));
            DataTable t = dal.GetEmployeesRelaxDaysByDepartment(o.DeptId, 'T');
            Eq(4, I(Row(t, "EmployeeId", a)["RelaxDays"]));
            Eq(5, I(Row(t, "EmployeeId", b)["RelaxDays"]));
            // The N filter does not list a, while T does.
            Assert.False(Has(dal.GetEmployeesRelaxDaysByDepartment(o.DeptId, 'N'), "EmployeeId", a));
        }
        finally { CleanPay(a, 0, 0); CleanPay(b, 0, 0); }
    }

    [Fact]
    public void SalaryHeadsOfADesignationAndItsStaffsAmountsAreReplacedTogether()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int a = o.Employee("Suma " + o.Sfx);
        var dal = new CAPEmpDAL();
        try
        {
            // Heads carry explicit ids, so the next free one is max + 1.
            int h = TestDb.Int("select ifnull(max(SalaryHeadId), 0) + 1 from tblSalaryHeads");
            DataTable heads = TestDb.Tbl("SalaryHeadId:i,SalaryHead,Amount:d,DesignationId:i", h, "Basic", 20000.0, o.DesigId, h + 1, "HRA", 4000.0, o.DesigId);
            // Designation amounts of 20000 and 4000, with a's own amounts of 21000 and 4200.
            Ok(dal.InsertUpdateSalaryHeads(heads, TestDb.Tbl("EmployeeId:i,SalaryHeadId:i,Amount:d", a, h, 21000.0, a, h + 1, 4200.0), o.DesigId));
            // This save lists only a's Basic at 22000; table 2 then holds that single row, so a's
            // 4200 HRA row is gone.
            Ok(dal.InsertUpdateSalaryHeads(heads, TestDb.Tbl("EmployeeId:i,SalaryHeadId:i,Amount:d", a, h, 22000.0), o.DesigId));
            DataSet ds = dal.GetSalaryHeads(o.DesigId);
            Eq(new[] { "Basic", "HRA" }, ds.Tables[0].All().Select(r => r["SalaryHead"].ToString()).ToArray());
            Assert.True(Has(ds.Tables[1], "EmployeeId", a));
            Eq(22000m, D(One(ds.Tables[2])["Amount"]));
            Eq(1, dal.GetEmployeeSalaryHeads(o.DesigId).Tables[2].Rows.Count);
            // Basic is still used by a's amount, so deleting it is refused, while the unused HRA
            // is deleted.
            Assert.StartsWith(InUse, dal.DeleteSalaryHead(h));
            Ok(dal.DeleteSalaryHead(h + 1));
            Eq(1, dal.GetSalaryHeads(o.DesigId).Tables[0].Rows.Count);
        }
        finally { CleanPay(a, 0, o.DesigId); }
    }

    [Fact]
    public void EmployeeDeductionsAreReplacedForTheListedStaffAndShownByDepartment()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int a = o.Employee("Vani " + o.Sfx), ded = 0;
        var dal = new CAPEmpDAL();
        try
        {
            Ok(dal.InsertUpdateDeductionHead('I', 0, "PF " + o.Sfx, "A"));
            ded = TestDb.Int("select DeductionId from tblDeductionHeads where DeductionHead=@p0", "PF " + o.Sfx);
            Ok(dal.InsertEmployeeDeductions(a + ",", TestDb.Tbl("EmployeeId:i,DeductionId:i,Amount:d", a, ded, 1800.0)));
            // The second save for a replaces 1800 with 1900 rather than adding a row.
            Ok(dal.InsertEmployeeDeductions(a + ",", TestDb.Tbl("EmployeeId:i,DeductionId:i,Amount:d", a, ded, 1900.0)));
            DataSet ds = dal.GetDeductionHeadsByDept(o.DeptId, "T");
            Assert.True(Has(ds.Tables[0], "DeductionId", ded));
            Assert.True(Has(ds.Tables[1], "EmployeeId", a));
            Eq(1900m, D(Row(ds.Tables[2], "EmployeeId", a)["Amount"]));
            // Under N, a is not listed and no amounts come back.
            Eq(0, dal.GetDeductionHeadsByDept(o.DeptId, "N").Tables[2].Rows.Count);
        }
        finally { CleanPay(a, ded, 0); }
    }

    [Fact]
    public void BooksAreFoundByTitleAuthorAndAccessionAndReservedTillRemoved()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int emp = o.Employee("Kiran " + o.Sfx);
        string title = "Optics " + o.Sfx;
        o.Book(title, 2, 0);
        int tid = TestDb.Int("select TitleId from tblLibraryBookTitles where Title=@p0", title);
        int aid = TestDb.Int("select AuthorId from tblLibraryBookAuthor where AuthorName=@p0", "Author " + o.Sfx);
        var dal = new CAPEmpDAL();
        try
        {
            // The title search gives two rows, and the accession search by o.Prefix + "2" also
            // finds the title.
            Eq(2, dal.BookSearchNew('T', title).Rows.Count);
            Assert.True(Has(dal.BookSearchNew('C', o.Prefix + "2"), "Title", title));
            Eq(2, dal.getBookSearchNew(1, title, 1, "Author " + o.Sfx, 2, "", 2, "", 2, "", "", 0, 10).Rows.Count);
            Eq(0, dal.getBookSearchNew(3, "Optics", 2, "", 2, "", 2, "", 2, "", "", 0, 10).Rows.Count);
            Eq(1, dal.getBookSearchNew(5, o.Prefix + "1", "", 0, 10).Rows.Count);
            Eq(2, dal.getBookSearchNew(2, "Author " + o.Sfx, "", 0, 10).Rows.Count);

            Ok(dal.SaveBookReservation(0, emp, "", tid, aid, "", 'I'));
            // Reserving the same title and author again for the same employee is a duplicate.
            Assert.StartsWith(Dup, dal.SaveBookReservation(0, emp, "", tid, aid, "", 'I'));
            DataRow r = Row(dal.GetBookReservations(), "TitleId", tid);
            Eq("Kiran " + o.Sfx, r["Name"].ToString());
            // U changes only the remarks of the reservation with this SlNo, so the other arguments
            // are left 0 or empty.
            Ok(dal.SaveBookReservation(I(r["SlNo"]), 0, "", 0, 0, "Ready", 'U'));
            Eq("Ready", Row(dal.GetBookReservations(), "TitleId", tid)["Remarks"].ToString());
            Ok(dal.SaveBookReservation(I(r["SlNo"]), 0, "", 0, 0, "", 'D'));
            Assert.False(Has(dal.GetBookReservations(), "TitleId", tid));
        }
        finally { TestDb.Exec("delete from tblBookReservations where TitleId=@p0", tid); }
    }

    [Fact]
    public void StaffAreSubscribedToTransportAndHostelAndUnsubscribed()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int a = o.Employee("Mohan " + o.Sfx), b = o.Employee("Meena " + o.Sfx);
        var dal = new CAPEmpDAL();
        try
        {
            // Both new staff are unsubscribed; naming b in the third argument leaves only a.
            Eq(2, dal.getEmployeesNotSubScribedForTransport(o.DeptId, o.DesigId, "").Rows.Count);
            Eq(1, dal.getEmployeesNotSubScribedForTransport(o.DeptId, o.DesigId, b.ToString()).Rows.Count);
            Ok(dal.InsertEmployeeSubscriptions(TestDb.Tbl("EmployeeId:i,Route,Halt,FromDate:t,Status", a, "R" + o.Sfx, "Halt 1", new DateTime(2024, 6, 1), "A")));
            Assert.False(Has(dal.getEmployeesNotSubScribedForTransport(o.DeptId, 0, ""), "EmployeeId", a));
            // Unsubscribing keeps the halt row but sets its status to U, and a is listed as not
            // subscribed again.
            Ok(dal.UnsubscribeEmployees(a + ",", "R" + o.Sfx, "Halt 1", "Left " + o.Sfx));
            Assert.True(Has(dal.getEmployeesNotSubScribedForTransport(o.DeptId, 0, ""), "EmployeeId", a));
            Eq("U", TestDb.Scalar("select Status from tblEmployeeHalts where EmployeeId=@p0", a).ToString());

            Ok(dal.InsertEmployeeSubscriptions_Hostel(1, "101", TestDb.Tbl("EmployeeId:i,HostelId:i,RoomNo,FromDate:t,Status", b, 1, "101", new DateTime(2024, 6, 1), "A")));
            DataTable t = dal.getEmployeesNotSubScribedForHostel(o.DeptId, o.DesigId);
            Assert.False(Has(t, "EmployeeId", b));
            Assert.True(Has(t, "EmployeeId", a));
            // Hostel "2" does not match b's hostel 1 registration, so b stays subscribed until the
            // call with "1".
            Ok(dal.UnsubscribeEmployees_Hostel(b.ToString(), "2", "101", "Other hostel"));
            Assert.False(Has(dal.getEmployeesNotSubScribedForHostel(o.DeptId, 0), "EmployeeId", b));
            Ok(dal.UnsubscribeEmployees_Hostel(b.ToString(), "1", "101", "Vacated"));
            Assert.True(Has(dal.getEmployeesNotSubScribedForHostel(o.DeptId, 0), "EmployeeId", b));
        }
        finally { foreach (int e in new[] { a, b }) { TestDb.Exec("delete from tblEmployeeHalts where EmployeeId=@p0", e); TestDb.Exec("delete from tblEmpHostelRegistration where EmployeeId=@p0", e); } }
    }

    /// <summary>
    /// Adds a leave type named with the suffix and returns its LId.
    /// </summary>
    static int LeaveType(string sfx)
    {
        TestDb.Exec("insert into tblLeaveTypes (LName, LSName) values (@p0, @p1)", "Earned " + sfx, "E" + sfx);
        return TestDb.Int("select LId from tblLeaveTypes where LName=@p0", "Earned " + sfx);
    }

    /// <summary>
    /// For each employee, substitute rows go first (rows where they cover a class, and rows under
    /// their requests), then requests, opening and used leaves; the leave type goes last.
    /// </summary>
    static void CleanLeaves(int lid, params int[] emps)
    {
        foreach (int e in emps)
            foreach (string sql in new[] { "delete from tblSubstituteFaculty where EmployeeId=@p0 or LeaveSlno in (select SlNo from tblLeaveRequests where EmployeeId=@p0)",
                "delete from tblLeaveRequests where EmployeeId=@p0", "delete from tblstaffopeningleaves where EmployeeId=@p0", "delete from tblStaffLeaves where EmployeeId=@p0" })
                TestDb.Exec(sql, e);
        TestDb.Exec("delete from tblLeaveTypes where LId=@p0", lid);
    }

    [Fact]
    public void LeaveWithSubstitutesIsPendingTillApprovedAndItsSubstitutesAreAdjusted()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int a = o.Employee("Lata " + o.Sfx), b = o.Employee("Gopi " + o.Sfx), lid = LeaveType(o.Sfx);
        var dal = new CAPEmpDAL();
        try
        {
            // Two pending periods covered by b on 4 and 5 March; ID and LeaveSlno are 0, and the
            // saved rows are read back by the request's SlNo.
            DataTable subs = TestDb.Tbl("ID:i,LeaveSlno:i,ClassDate:t,Period:i,SubjectId:i,EmployeeId:i,Status", 0, 0, new DateTime(2024, 3, 4), 2, DBNull.Value, b, "P",
                0, 0, new DateTime(2024, 3, 5), 3, DBNull.Value, b, "P");
            Ok(dal.InsertUpdateStaffLeave(0, a, lid, "04-Mar-2024", "05-Mar-2024", "", 'P', subs, "Fever " + o.Sfx, ""));
            int slno = TestDb.Int("select SlNo from tblLeaveRequests where EmployeeId=@p0", a);
            DataRow sub = Row(dal.GetSubstituteFaculty(slno), "Period", 2);
            Eq("Gopi " + o.Sfx, sub["EmployeeName"].ToString());
            Eq("04-Mar-2024", sub["ClassDate"].ToString());
            // the substitute accepts one class: the substitute's requests and the requests report see the same store
            var admin = new CAPAdminDAL();
            // b accepts only the 4 March class.
            Ok(dal.LeaveRequestAccept(new[] { I(sub["ID"]) }, new[] { 0 }));
            // b's own list then holds just the 5 March class.
            Eq("05-Mar-2024", One(admin.showSubstituteRequests(b))["ClassDate"].ToString());
            // The report for a's requests in March shows the two classes as Accepted then Pending.
            Eq("Accepted,Pending", string.Join(",", admin.showSubstituteRequests(0, "01-Mar-2024", "31-Mar-2024", -1, a).Tables[0].Rows.Cast<DataRow>().Select(r => r["Status"])));
            char by; string err;
            DataRow p = Row(dal.ShowPendingLeavesToApprove(b, out by, out err), "SlNo", slno);
            Eq("", err);
            // The leave runs 4 to 5 March, 2 days.
            Eq(2.0, Convert.ToDouble(p["NoOfDays"]));
            // Approval sets both substitute rows to A, including the one b had not accepted.
            Ok(dal.SavePendingLeaveStatus(new[] { "update tblLeaveRequests set Status='Approved' where SlNo=" + slno }, new[] { slno }));
            Assert.False(Has(dal.ShowPendingLeavesToApprove(b, out by, out err), "SlNo", slno));
            Eq("A,A", string.Join(",", dal.GetSubstituteFaculty(slno).Rows.Cast<DataRow>().Select(r => r["Status"])));
        }
        finally { CleanLeaves(lid, a, b); }
    }

    [Fact]
    public void ConsolidatedLeavesShowEachEmployeesOpeningAndUsedLeavesOfTheYear()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int a = o.Employee("Usha " + o.Sfx), lid = LeaveType(o.Sfx);
        var dal = new CAPEmpDAL();
        try
        {
            // Ten opening leaves of this type for a in 2024.
            Ok(dal.saveEmployeeLeaves("2024", TestDb.Tbl("Year:i,EmployeeId:i,LId:i,NoOfLeaves:d", 2024, a, lid, 10.0), o.DeptId));
            Ok(dal.InsertUpdateStaffLeave(0, a, lid, "04-Mar-2024", "06-Mar-2024", "", 'A', "Trip", ""));
            // Three full days (4–6 March) plus the 8 March leave marked F: UL comes to 3.5, so
            // that day counts as half.
            Ok(dal.InsertUpdateStaffLeave(0, a, lid, "08-Mar-2024", "08-Mar-2024", "F", 'A', "Bank", ""));
            DataSet ds = dal.GetEmployeeConsLeaves(2024, o.DeptId, "T");
            Assert.True(Has(ds.Tables[0], "LId", lid));
            DataRow r = Row(ds.Tables[1], "EmployeeId", a);
            Eq(10m, D(r["OL"]));
            Eq(3.5m, D(r["UL"]));
            // Neither 2023 nor the N filter lists a.
            Assert.False(Has(dal.GetEmployeeConsLeaves(2023, o.DeptId, "T").Tables[1], "EmployeeId", a));
            Assert.False(Has(dal.GetEmployeeConsLeaves(2024, o.DeptId, "N").Tables[1], "EmployeeId", a));
        }
        finally { CleanLeaves(lid, a); }
    }

    [Fact]
    public void BirthdayListGivesTheStudentsAndStaffBornOnTheDay()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        int e = o.Employee("Bala " + o.Sfx), s = o.Student("BD" + o.Sfx);
        var dal = new CAPEmpDAL();
        // With an empty type, students come in table 0 and staff in table 1; E and S each return
        // one table of that kind.
        DataSet both = dal.getStudentAndStatffDetailsByBirthDate(1, 12, "");
        Eq(2, both.Tables.Count);
        Assert.True(Has(both.Tables[0], "StudentId", s));
        Assert.True(Has(both.Tables[1], "EmployeeId", e));
        DataSet staff = dal.getStudentAndStatffDetailsByBirthDate(1, 12, "E");
        Eq("Bala " + o.Sfx, Row(staff.Tables[0], "EmployeeId", e)["Name"].ToString());
        Assert.True(Has(dal.getStudentAndStatffDetailsByBirthDate(1, 12, "S").Tables[0], "RollNo", "BD" + o.Sfx));
        // The same day and month arguments with 13 do not find the employee.
        Assert.False(Has(dal.getStudentAndStatffDetailsByBirthDate(1, 13, "E").Tables[0], "EmployeeId", e));
    }
}
