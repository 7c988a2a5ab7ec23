/*
 * Tests the staff office's bank, leave, payslip and salary-head calls of CAPEmpDAL and General
 * against the test database. Each test calls WebRequest.Begin, builds its data under a unique
 * suffix, and checks the results through the DAL's own listings or rendered HTML. It deletes what
 * it made in a finally block. Tests that need an employee get one from a StaffAndBooks fixture.
 * Their finally block runs Clean before the fixture's using scope ends, so the employee's leave
 * and salary rows are gone before DropEmployee removes the employee.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests;

/// <summary>
/// Shares the "StaffOffice" collection with the record tests, so xUnit never runs the two classes
/// in parallel.
/// </summary>
[Collection("StaffOffice")]
public class StaffPayTests : TableAssertBase
{
    /// <summary>
    /// Removes the leave and salary tables that DropEmployee does not cover. It must run before the
    /// fixture is disposed, because disposal deletes the employee itself.
    /// </summary>
    static void Clean(int emp)
    {
        foreach (string sql in new[] { "delete from tblSubstituteFaculty where EmployeeId=@p0", "delete from tblLeaveRequests where EmployeeId=@p0",
            "delete from tblstaffopeningleaves where EmployeeId=@p0", "delete from tblStaffLeaves where EmployeeId=@p0", "delete from tblEmployeeSalary where EmployeeId=@p0",
            "delete from tblEmployeeIncrements where EmployeeId=@p0" })
            TestDb.Exec(sql, emp);
    }

    [Fact]
    public void BankAccountIsPutInListedChangedAndRemovedWithItsTransactions()
    {
        WebRequest.Begin();
        // The bank row is put in by SQL, and its id is read back by its unique name.
        string s = TestDb.Suffix(), acc = "AC" + s;
        TestDb.Exec("insert into tblBanks (BankName) values (@p0)", "Bank " + s);
        int bank = TestDb.Int("select BankId from tblBanks where BankName=@p0", "Bank " + s);
        var dal = new CAPEmpDAL();
        try
        {
            Ok(dal.InsertUpdateBankAccount(acc, "College " + s, bank, "Main", "Guntur", 5000, "01-Apr-2024", ""));
            // A second account with the same number is refused with the duplicate message.
            Assert.StartsWith(Dup, dal.InsertUpdateBankAccount(acc, "Again", bank, "Main", "Guntur", 0, "01-Apr-2024", ""));
            // The last argument names the existing account acc. Afterwards the listing shows acc +
            // "X" with the new branch and opening date.
            Ok(dal.InsertUpdateBankAccount(acc + "X", "College " + s, bank, "Branch 2", "Guntur", 6000, "02-Apr-2024", acc));
            DataRow r = Row(dal.GetBankAccounts(), "AccNo", acc + "X");
            Eq("Branch 2", r["Branch"].ToString());
            Eq("02-Apr-2024", r["OpeningDate"].ToString());
            Ok(dal.InsertUpdateBankCashTransaction(0, acc + "X", 'D', "05-Apr-2024", 1500, "Fees " + s, 1));
            DataTable t = dal.GetBankCashTransactions('D', acc + "X", "01-Apr-2024", "30-Apr-2024");
            int serial = Id(t, "Narration", "Fees " + s, "SerialNo");
            // The deposit is dated 05-Apr-2024, so a range that starts on 06-Apr-2024 with an
            // empty end finds nothing.
            Eq(0, dal.GetBankCashTransactions('D', acc + "X", "06-Apr-2024", "").Rows.Count);
            // An account with a transaction is refused as in use; once the transaction is deleted,
            // the account can be removed.
            Assert.StartsWith(InUse, dal.DeleteBankAccount(acc + "X"));
            Ok(dal.DeleteBankCashTransaction(serial));
            Ok(dal.DeleteBankAccount(acc + "X"));
            Assert.False(Has(dal.GetBankAccounts(), "AccNo", acc + "X"));
        }
        finally
        {
            // The like pattern covers both acc and acc + "X".
            TestDb.Exec("delete from tblBankCashTransactions where AccNo like @p0", acc + "%");
            TestDb.Exec("delete from tblBankAccounts where AccNo like @p0", acc + "%");
            TestDb.Exec("delete from tblBanks where BankId=@p0", bank);
        }
    }

    [Fact]
    public void LeavesAreOpenedAppliedAndShownInTheHistoryAndRegister()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        // lid starts at 0 so the finally block can run its delete even if the leave type was never
        // made.
        int emp = o.Employee("Leela " + o.Sfx), lid = 0;
        var dal = new CAPEmpDAL();
        try
        {
            TestDb.Exec("insert into tblLeaveTypes (LName, LSName) values (@p0, @p1)", "Casual " + o.Sfx, "C" + o.Sfx);
            lid = TestDb.Int("select LId from tblLeaveTypes where LName=@p0", "Casual " + o.Sfx);
            // TestDb.Tbl takes name:type columns followed by the row values in order; this row
            // grants 12 leaves for 2024.
            DataTable grant = TestDb.Tbl("Year:i,EmployeeId:i,LId:i,NoOfLeaves:d", 2024, emp, lid, 12.0);
            Ok(dal.saveEmployeeLeaves("2024", grant, o.DeptId));
            // 04 to 06 March counts as 3 days, so a second request inside that span is refused.
            Ok(dal.InsertUpdateStaffLeave(0, emp, lid, "04-Mar-2024", "06-Mar-2024", "", 'A', "Family " + o.Sfx, ""));
            Assert.Contains("leave already applied", dal.InsertUpdateStaffLeave(0, emp, lid, "05-Mar-2024", "05-Mar-2024", "", 'P', "Again", ""));
            double open, used;
            dal.GetEmployeeLeaves(emp, lid, out open, out used, 2024);
            Eq(12.0, open);
            Eq(3.0, used);

            string html = new General().ShowEmployeeLeaveHistory(emp, false);
            Assert.Contains("Casual " + o.Sfx, html);
            Assert.Contains("12.00", html);
            // 9.00 is the balance left: 12 granted less the 3 taken.
            Assert.Contains("9.00", html);
            Assert.Contains("04-Mar-2024", html);
            DataTable reg = dal.GetStaffLeaveRegister(emp, 0, "01-Mar-2024", "31-Mar-2024", lid);
            Eq(3.0, Convert.ToDouble(One(reg)["NoOfDays"]));
            // April returns no rows even with 0 given as the leave id.
            Eq(0, dal.GetStaffLeaveRegister(emp, 0, "01-Apr-2024", "30-Apr-2024", 0).Rows.Count);
        }
        finally
        {
            Clean(emp);
            TestDb.Exec("delete from tblLeaveTypes where LId=@p0", lid);
        }
    }

    [Fact]
    public void PayslipsAreSavedAndTheStaffPayslipShowsThem()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        string name = "Pavan " + o.Sfx;
        int emp = o.Employee(name);
        string code = o.Code(name), dcode = TestDb.Scalar("select DepartmentCode from tblDepartments where DepartmentId=@p0", o.DeptId).ToString();
        var dal = new CAPEmpDAL();
        try
        {
            // One master row and three pay lines: Basic 30000 and HRA 6000 as earnings (E), and PF
            // 1800 as a deduction (D). Values are filled across the columns row by row.
            DataTable master = TestDb.Tbl("EmpCode,EmpName,EmpType,Department,DOJ,Designation,LOPDays,NoOfDaysPaid",
                code, name, "Teaching", dcode, "01-Jun-2010", "Desig" + o.Sfx, "0", "31");
            DataTable lines = TestDb.Tbl("EmpCode,HeadName,Amount,Type,SeqNo", code, "Basic", "30000", "E", "1", code, "HRA", "6000", "E", "2", code, "PF", "1800", "D", "1");
            Ok(dal.SavePaySlipDetails(master, lines, "3/2024", o.DeptId.ToString()));
            // Saving the same month twice still leaves one master row and three lines, not twice
            // that.
            Ok(dal.SavePaySlipDetails(master, lines, "3/2024", o.DeptId.ToString()));
            DataSet ds = dal.getPaySlipDetails("3/2024", o.DeptId.ToString(), emp.ToString(), 'A');
            Eq(1, ds.Tables[0].Rows.Count);
            Eq(3, ds.Tables[1].Rows.Count);

            string html = new General().GenerateStaffPayslip(2024, 3, o.DeptId.ToString(), "Dept", emp.ToString(), false, "A");
            Assert.Contains(name, html);
            Assert.Contains("Basic", html);
            // 36000 is the earnings total, 30000 + 6000, and 34200 is that total less the 1800 PF.
            Assert.Contains("<b>36000</b>", html);
            Assert.Contains("<b>34200</b>", html);
            Eq(0, dal.getPaySlipDetails("4/2024", o.DeptId.ToString(), emp.ToString(), 'A').Tables[0].Rows.Count);
            // With no days paid, the February slip still shows the gross of 36000 but a net of 0.
            master.Rows[0]["NoOfDaysPaid"] = "0";
            Ok(dal.SavePaySlipDetails(master, lines, "2/2024", o.DeptId.ToString()));
            Assert.Contains("<b>36000</b></td><td align='right' class='bottomBorderPayslip'><b>Net</b></td><td class='rightbottomBorderPayslip' align='right'><b>0</b>",
                new General().GenerateStaffPayslip(2024, 2, o.DeptId.ToString(), "Dept", emp.ToString(), false, "A"));
        }
        finally
        {
            // Pay slip master rows are found by the employee code, not by the id.
            TestDb.Exec("delete from tblPaySlipMaster where EmpCode=@p0", code);
            Clean(emp);
        }
    }

    [Fact]
    public void SalaryHeadNamesAreKeptAndADuplicateIsRefused()
    {
        WebRequest.Begin();
        string s = TestDb.Suffix();
        var dal = new CAPEmpDAL();
        try
        {
            // The fourth argument "P" is stored as IsAmtOrPercent. The repeat call leaves that
            // argument out and is still refused by name.
            Ok(dal.InsertUpdateSalaryHeadsMaster('I', 0, "DA " + s, "P"));
            Assert.StartsWith(Dup, dal.InsertUpdateSalaryHeadsMaster('I', 0, "DA " + s));
            int id = Id(dal.GetSalaryHeadsMaster(), "SalHeadName", "DA " + s, "SalHeadId");
            Eq("P", Row(dal.GetSalaryHeadsMaster(), "SalHeadId", id)["IsAmtOrPercent"].ToString());
            // The head is renamed with 'U' and removed with 'D'. The finally pattern ends with the
            // suffix, so it matches either name.
            Ok(dal.InsertUpdateSalaryHeadsMaster('U', id, "DA2 " + s));
            Ok(dal.InsertUpdateSalaryHeadsMaster('D', id, ""));
            Assert.False(Has(dal.GetSalaryHeadsMaster(), "SalHeadId", id));
        }
        finally { TestDb.Exec("delete from tblSalaryHeadsMaster where SalHeadName like @p0", "%" + s); }
    }
}
