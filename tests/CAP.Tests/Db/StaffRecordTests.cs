/*
 * Tests CAPEmpDAL's employee records, staff listings, pay heads, loans, leaves, messages, parent
 * letters and attendance against the test database, along with the General helpers that render
 * staff lists. Each test calls WebRequest.Begin and makes a StaffAndBooks fixture in a using
 * declaration. It then creates employees or students through the fixture and exercises the DAL
 * from insert through listing, change and removal. Clean-up is left to the fixture's Dispose and
 * its DropEmployee, so these tests have no finally blocks. Results are read back through the DAL's
 * own queries, with direct SQL only where a count or a removal needs it.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests;

/// <summary>
/// Same collection as StaffPayTests, so the two classes never run at the same time.
/// </summary>
[Collection("StaffOffice")]
public class StaffRecordTests : TableAssertBase
{
    [Fact]
    public void EmployeeRecordIsPutInWithQualificationsExperienceFamilyAndChanged()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int id = o.Employee("Ravi " + o.Sfx);
        string code = o.Code("Ravi " + o.Sfx);
        int same;
        // Passing the existing id updates the row, and the out value comes back as that same id.
        // The code is kept, so later lookups by code still find the employee.
        Ok(dal.InsertUpdateEmployee(id, 'T', "Ravi Kumar " + o.Sfx, "RK", o.DesigId, o.DeptId, 'M', "12-Jan-1980", "01-Jun-2010", "New Road",
            "", "", "9000000001", "r@y.in", out same, code, "", "77", "M", "20-May-2008", "SBI", "123", "PF1", "PAN1", "1234", "SBIN1", "", 1));
        Eq(id, same);

        // These columns are untyped, so the numbers below are stored as text. The row's EmployeeID
        // is 0, and the target employee is given by the first argument of the update.
        var pg = Tbl("EmployeeID", "Qualification", "Specialization", "University", "YOP", "Percentage", "Remarks");
        pg.Rows.Add(0, "M.Tech", "CSE", "JNTU", 2008, 72.5, "");
        var oth = Tbl("EmployeeID", "Qualification", "Institution", "YOP", "Remarks");
        oth.Rows.Add(0, "NET", "UGC", 2012, "");
        Ok(dal.UpdateEmployeeQualifications(id, "B.Tech", "CSE", 2004, 70.5, "", pg, "SSC", 1998, 80, "BIEAP", 2000, 85, oth));
        Ok(dal.UpdateEmployeeOtherDetails(id, "Hindu", 1, "RG", "Regular", "Core", "AICTE", "Bank", "O+", "9000000009", 0));

        var exp = Tbl("EmployeeId", "SerialNo", "Organization", "Designation", "PeriodFrom", "PeriodTo", "TeachingExperience", "ResearchExperience",
            "IndustryExperience", "Remarks");
        // The first save, with SerialNo 0 and 0 as the last argument, adds a row.
        exp.Rows.Add(id, 0, "ABC College", "Lecturer", new DateTime(2004, 6, 1), new DateTime(2006, 9, 1), "1", "", "", "");
        Ok(dal.UpdateEmployeeExperience(id, exp, 0));
        exp.Rows[0]["Organization"] = "XYZ College";
        // SerialNo is reset to 0 so the second save adds a further row instead of changing the
        // first; the listing then holds both ABC and XYZ.
        exp.Rows[0]["SerialNo"] = 0;
        Ok(dal.UpdateEmployeeExperience(id, exp, 0));
        var fam = Tbl("EmployeeId", "SerialNo", "MemberName", "Relation", "DOB", "Occupation", "Phone");
        fam.Rows.Add(id, 0, "Sita", "Wife", new DateTime(1984, 3, 5), "Teacher", "");
        Ok(dal.UpdateEmployeeFamilyDetails(id, fam, 0));

        DataSet ds = dal.GetEmployeeDetails(code);
        // Seven tables come back. [0] is the main record; [1], [2] and [3] are the degree, PG and
        // other qualifications; [5] holds the PayScale saved by UpdateEmployeeOtherDetails.
        Eq(7, ds.Tables.Count);
        Eq("Ravi Kumar " + o.Sfx, ds.Tables[0].Rows[0]["EmployeeName"]);
        Eq("Desig" + o.Sfx, ds.Tables[0].Rows[0]["Designation"]);
        Eq("20-May-2008", ds.Tables[0].Rows[0]["DOM"]);
        Eq("B.Tech", ds.Tables[1].Rows[0]["DegreeQual"]);
        Eq("M.Tech", ds.Tables[2].Rows[0]["Qualification"]);
        Eq("NET", ds.Tables[3].Rows[0]["Qualification"]);
        Eq("AICTE", ds.Tables[5].Rows[0]["PayScale"]);
        DataTable x = dal.GetEmployeeExperienceDetails(code);
        Assert.Equal(new[] { "ABC College", "XYZ College" }, x.Rows.Cast<DataRow>().Select(r => r["Organization"].ToString()));
        // Teaching experience is worked out from the dates, not taken from the "1" passed in.
        // 1-Jun-2004 to 1-Sep-2006 is 2 years 3 months, shown as 2.03.
        Eq("2.03", x.Rows[0]["TeachingExperience"]);
        Eq("Sita", dal.GetEmployeeFamilyDetails(code).Rows[0]["MemberName"]);

        // A non-zero SerialNo, with the same value as the last argument, changes that row: serial
        // 2, the second row added, becomes PQR.
        exp.Rows[0]["SerialNo"] = 2;
        exp.Rows[0]["Organization"] = "PQR College";
        Ok(dal.UpdateEmployeeExperience(id, exp, 2));
        Eq("PQR College", Row(dal.GetEmployeeExperienceDetails(code), "SerialNo", 2)["Organization"]);
        // Serial 1 is the ABC row, and the only family member also has serial 1, so one experience
        // row and no family rows remain.
        Ok(dal.DeleteEmployeeExperience(id, 1));
        Ok(dal.DeleteEmployeeFamilyMember(id, 1));
        Eq(1, dal.GetEmployeeExperienceDetails(code).Rows.Count);
        Eq(0, dal.GetEmployeeFamilyDetails(code).Rows.Count);

        DataRow p = dal.GetEmployeeProfile(code).Rows[0];
        Eq("M.Tech", p["PGQualifications"]);
        // The department name is the CourseBranch's department: "Department " followed by the
        // suffix.
        Eq("Department " + o.Sfx, p["DepartmentName"]);

        int twin;
        // A new employee with an existing code is refused with exactly the duplicate message, and
        // the out id stays 0.
        Eq(Dup, dal.InsertUpdateEmployee(0, 'T', "Twin", "TW", o.DesigId, o.DeptId, 'M', "", "", "", "", "", "", "", out twin, code,
            "", "", "S", "", "", "", "", "", "", "", "", 0));
        Eq(0, twin);
    }

    [Fact]
    public void StaffListsFollowDepartmentTypeAndResignationAndFeedTheDropDowns()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        // Two employees share one department and designation: a teacher ('T', the default) and a
        // non-teaching clerk ('N').
        int t = o.Employee("Teacher " + o.Sfx);
        int n = o.Employee("Clerk " + o.Sfx, 'N');
        Eq(2, dal.GetEmployeesList(o.DeptId).Tables[0].Rows.Count);
        Eq(2, dal.GetEmployeesList(o.DeptId, o.DesigId).Tables[0].Rows.Count);
        // Narrowing to type 'N' leaves only the clerk.
        Eq(n, I(One(dal.GetEmployeesList(o.DeptId, o.DesigId, 'N'))["EmployeeId"]));
        // This overload returns a DataTable, and a blank type keeps both employees.
        Eq(2, dal.GetEmployeesList(o.DeptId, 0, ' ').Rows.Count);
        Eq(t, I(One(dal.GetEmployeeList(o.DeptId, 'T'))["EmployeeId"]));
        // The one-int overload, given the designation id, finds both employees.
        Eq(2, dal.GetEmployeeList(o.DesigId).Rows.Count);
        // Both employees come back when searched by the CourseBranch's branch.
        Eq(2, dal.GetEmployeesByBranch(o.Cls.BranchId).Rows.Count);
        Assert.Contains(dal.GetEmployeesByType('N').Tables[0].Rows.Cast<DataRow>(), r => I(r["EmployeeId"]) == n);
        Assert.Contains(dal.GetEmployeesByType('T', true).Tables[0].Rows.Cast<DataRow>(), r => I(r["EmployeeId"]) == t);
        // Searching the department for names starting with "Teacher" finds only the teacher.
        Eq(t, I(One(dal.EmployeeSearch(o.DeptId, 0, "Teacher"))["EmployeeId"]));

        string box = new General().EmployeesListBox(o.DeptId, 50, "pick()");
        Assert.Contains("Teacher " + o.Sfx, box);
        // Each list entry carries the employee code in its title attribute.
        Assert.Contains("title='" + o.Code("Clerk " + o.Sfx) + "'", box);

        // 'R' with a date marks the clerk as resigned. The current list drops to one, while the
        // JNTU listing with 'A' still shows the clerk, with emptype R and the resign date.
        Ok(dal.DeleteEmployee(n, "R", "31-Mar-2024"));
        Eq(1, dal.GetEmployeesList(o.DeptId).Tables[0].Rows.Count);
        DataTable jntu = dal.GetEmployeesListJNTU(o.DeptId, 'A', 0, '-');
        Eq("R", Row(jntu, "employeeid", n)["emptype"]);
        Eq("31-Mar-2024", Row(jntu, "employeeid", n)["ResignDate"]);
        // 'P' with 'T' leaves only the present teacher.
        Eq(1, dal.GetEmployeesListJNTU(o.DeptId, 'P', 0, 'T').Rows.Count);
        string dd = General.LoadStaffDropDown(o.DeptId);
        // The drop-down has a present-staff header followed by a resigned header. The teacher must
        // sit between them and the clerk after the second.
        int present = dd.IndexOf("Present Staff"), resigned = dd.IndexOf("Resigned/Retired Staff");
        Assert.InRange(dd.IndexOf("Teacher " + o.Sfx), present, resigned);
        Assert.True(dd.IndexOf("Clerk " + o.Sfx) > resigned);
    }

    [Fact]
    public void EmployeeStillReferredToIsNotDeletedAndOthersAre()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int a = o.Employee("Busy " + o.Sfx), b = o.Employee("Free " + o.Sfx), c = o.Employee("Gone " + o.Sfx);
        // The loan means employee a is referred to, so a plain delete ('D') is refused as in use.
        // b and c have nothing pointing at them and are removed.
        Ok(dal.InsertUpdateLoan(0, a, 10000, 0, "01-Jan-2024", "House", 1000, "Feb24", 10));
        Eq(InUse, dal.DeleteEmployee(a, "D", ""));
        Ok(dal.DeleteEmployee(b, "D", ""));
        // DeleteEmployees takes a comma-terminated list of ids.
        Ok(dal.DeleteEmployees(c + ","));
        // Of the three, only a is left; the fixture's Dispose later deletes the loan and then a.
        Eq(1, TestDb.Int("select count(*) from tblEmployees where EmployeeId in (@p0,@p1,@p2)", a, b, c));
    }

    [Fact]
    public void CoursesAssignedToStaffAreSavedListedAndRemoved()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int e = o.Employee("Coord " + o.Sfx);
        // All current assignments are copied and sent back with the two new rows (SerialNo 0), so
        // the saved table holds the existing rows as well as the new ones.
        DataTable dt = dal.GetEmployeeAssignedCourses(0).Copy();
        var mine = Tbl("SerialNo", "EmployeeId", "CourseId", "BranchId", "SemesterId");
        foreach (DataRow r in dt.Rows) mine.Rows.Add(r["SerialNo"], r["EmployeeId"], r["CourseId"], r["BranchId"], r["SemesterId"]);
        mine.Rows.Add(0, e, o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1);
        mine.Rows.Add(0, e, o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem2);
        Ok(dal.SaveEmployeeAssignedCourse(mine));
        DataTable got = dal.GetEmployeeAssignedCourses(e);
        Eq(2, got.Rows.Count);
        Eq("Branch " + o.Sfx, got.Rows[0]["BranchName"]);
        // Deleting takes comma-terminated serials; one of the employee's two assignments is
        // removed.
        Ok(dal.DeleteAssignedCourse(got.Rows[0]["SerialNo"] + ","));
        Eq(1, dal.GetEmployeeAssignedCourses(e).Rows.Count);
    }

    [Fact]
    public void DeductionAndAllowanceHeadsAndAnEmployeesAmountsAreKept()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int e = o.Employee("Paid " + o.Sfx);
        Ok(dal.InsertUpdateDeductionHead('I', 0, "Ded " + o.Sfx));
        Eq(Dup, dal.InsertUpdateDeductionHead('I', 0, "Ded " + o.Sfx));
        int d = I(Row(dal.GetDeductionHeads(), "DeductionHead", "Ded " + o.Sfx)["DeductionId"]);
        Ok(dal.InsertUpdateDeductionHead('U', d, "Deduction " + o.Sfx));
        var ded = Tbl("EmployeeId", "DeductionId", "Amount");
        ded.Rows.Add(e, d, 500);
        // Saving the same employee and head again with 750 replaces the 500. Row's Single would
        // throw if a second row had been added.
        Ok(dal.InsertEmployeeDeductions(ded));
        ded.Rows[0]["Amount"] = 750;
        Ok(dal.InsertEmployeeDeductions(ded));
        Eq(750m, D(Row(dal.GetDeductionsByEmployee(e), "DeductionId", d)["Amount"]));
        // The head counts as in use while the employee has an amount under it.
        Eq(InUse, dal.DeleteDeductionHead(d));

        Ok(dal.InsertUpdateAllowancesHead('I', 0, "Alw " + o.Sfx));
        int a = I(Row(dal.GetAllowances(), "AllowanceName", "Alw " + o.Sfx)["AllowanceId"]);
        var alw = Tbl("EmployeeId", "AllowanceId", "MonthName", "Amount");
        alw.Rows.Add(e, a, "Mar24", 1200);
        Ok(dal.InsertEmployeeAllowances(alw));
        Eq(1200m, D(Row(dal.GetAllowancesByEmployee(e, "Mar24"), "AllowanceId", a)["Amount"]));
        // Another month still lists the allowance, with an amount of 0.
        Eq(0m, D(Row(dal.GetAllowancesByEmployee(e, "Apr24"), "AllowanceId", a)["Amount"]));

        Ok(dal.InsertUpdateSalaryHead(0, "Basic", 20000, o.DesigId));
        Eq(Dup, dal.InsertUpdateSalaryHead(0, "Basic", 1, o.DesigId));
        DataSet slip = dal.GeneratePaySlip(o.DesigId, "Mar24");
        // Net pay is 20000 basic + 1200 March allowance - 750 deduction = 20450.
        Eq(20450m, D(Row(slip.Tables[0], "EmployeeId", e)["NetPay"]));
        Eq("Basic", slip.Tables[1].Rows[0]["SalaryHead"]);
        // Tables 2 and 3 together hold the one deduction and the one allowance.
        Eq(2, slip.Tables[2].Rows.Count + slip.Tables[3].Rows.Count);
        // The employee's amounts are deleted by SQL first, so neither head is in use when it is
        // removed.
        TestDb.Exec("delete from tblSalaryDeductions where EmployeeId=@p0", e);
        TestDb.Exec("delete from tblOtherAllowanceDetails where EmployeeId=@p0", e);
        Ok(dal.DeleteDeductionHead(d));
        Ok(dal.DeleteAllowanceHead(a));
        Assert.DoesNotContain(dal.GetAllowances().Rows.Cast<DataRow>(), r => r["AllowanceName"].ToString() == "Alw " + o.Sfx);
    }

    [Fact]
    public void LoanIsGivenChangedAndItsInstalmentsListed()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int e = o.Employee("Loanee " + o.Sfx);
        // A loan of 10000 is put in, with 4 monthly instalments of 3000 starting in Feb24.
        Ok(dal.InsertUpdateLoan(0, e, 10000, 0, "15-Jan-2024", "House", 3000, "Feb24", 4));
        int loan = I(dal.GetLoansList(e).Rows[0]["LoanId"]);
        // The loan is updated by LoanId with 10 as the fourth argument, and the total payable
        // comes to 11000.
        Ok(dal.InsertUpdateLoan(loan, e, 10000, 10, "15-Jan-2024", "House repair", 3000, "Feb24", 4));
        DataSet ds = dal.GetLoanDetails(loan);
        Eq("House repair", ds.Tables[0].Rows[0]["LoanPurpose"]);
        Eq(11000, I(ds.Tables[0].Rows[0]["TotalPayable"]));
        // The instalments run from Feb24 to May24. Three instalments of 3000 make 9000, so the
        // last one is the 2000 left of 11000.
        Assert.Equal(new[] { "Feb24", "Mar24", "Apr24", "May24" }, ds.Tables[1].Rows.Cast<DataRow>().Select(r => r["MonthName"].ToString()));
        Eq(2000, I(ds.Tables[1].Rows[3]["EMI"]));
        Assert.Contains(dal.GetLoansList(0).Rows.Cast<DataRow>(), r => I(r["LoanId"]) == loan);
    }

    [Fact]
    public void LeaveRulesLeavesAndCompensationLeavesAreKept()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int e = o.Employee("Leaver " + o.Sfx);
        // A rule for this designation and type 'T' is added and then updated with 15 as its first
        // value, which becomes CasualLeaves. A second new rule for the same designation and type
        // is refused as a duplicate.
        Ok(dal.InsertUpdateLeaveRule(0, 12, 6, 10, 2, o.DesigId, 'T'));
        int rule = I(dal.GetLeaveRules('T', o.DesigId).Rows[0]["LeaveId"]);
        Ok(dal.InsertUpdateLeaveRule(rule, 15, 6, 10, 2, o.DesigId, 'T'));
        Eq(15, I(Row(dal.GetLeaveRules('T'), "LeaveId", rule)["CasualLeaves"]));
        Eq(Dup, dal.InsertUpdateLeaveRule(0, 1, 1, 1, 1, o.DesigId, 'T'));

        // Dates use the current year, since this GetEmployeeLeaves overload takes no year.
        int y = DateTime.Today.Year;
        // 2 to 4 January is 3 days of 'C', so a day inside that span is refused.
        Ok(dal.InsertUpdateStaffLeave(0, e, 'C', "02-Jan-" + y, "04-Jan-" + y, "", 0));
        Assert.NotEqual("", dal.InsertUpdateStaffLeave(0, e, 'C', "03-Jan-" + y, "03-Jan-" + y, "", 0));
        // The 'P' entry is dated today. Afterwards 'P' shows actual 2 and used 1.
        Ok(dal.InsertUpdateStaffLeave(0, e, 'P', "", "", DateTime.Today.ToString("dd-MMM-yyyy"), 60));
        int actual, used;
        DataTable cl = dal.GetEmployeeLeaves('C', e, o.DesigId, out actual, out used);
        // Actual follows the updated rule's 15, and used counts the 3 days taken.
        Eq(15, actual);
        Eq(3, used);
        Eq("02-Jan-" + y, cl.Rows[0]["LeaveFrom"]);
        dal.GetEmployeeLeaves('P', e, 0, out actual, out used);
        Eq(2, actual);
        Eq(1, used);

        Ok(dal.SaveEmployeeCompensationLeave(e, "14-Jan-2024"));
        Eq(Dup, dal.SaveEmployeeCompensationLeave(e, "14-Jan-2024"));
        DataTable comp = dal.GetEmployeeCompensationLeaves(e);
        // The date is saved as dd-MMM-yyyy but listed as dd/MM/yyyy, and the delete takes the
        // listed form.
        Eq("14/01/2024", comp.Rows[0]["WorkedOn"]);
        Ok(dal.DeleteEmployeeCompensationLeave(e, "14/01/2024"));
        Eq(0, dal.GetEmployeeCompensationLeaves(e).Rows.Count);
    }

    [Fact]
    public void MessagesReachListedStaffAndDepartmentsAndAreReadAndRemoved()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        // The reader is put in department 0, so it gets the message only through the recipient
        // list. The member gets it through the department list.
        int from = o.Employee("Sender " + o.Sfx), to = o.Employee("Reader " + o.Sfx, 'T', 0);
        int dept = o.Employee("Member " + o.Sfx);
        Ok(dal.InsertEmployeeMessages(from, "Meet " + o.Sfx, "At ten", to + ",", o.DeptId + ","));
        DataTable inbox = dal.GetEmployeeMessages(o.Code("Reader " + o.Sfx));
        Eq("Meet " + o.Sfx, inbox.Rows[0]["Subject"]);
        Eq("Sender " + o.Sfx, inbox.Rows[0]["SentBy"]);
        Eq(1, dal.GetEmployeeMessages(o.Code("Member " + o.Sfx)).Rows.Count);
        int msg = I(inbox.Rows[0]["MessageId"]);
        DataSet ds = dal.GetMessageDetails(msg, to);
        Eq("At ten", ds.Tables[0].Rows[0]["MessageDesc"]);
        // The recipients are the listed reader plus the department's two employees, sender and
        // member, which makes 3.
        Eq(3, ds.Tables[1].Rows.Count);
        // Opening the details for the reader marks the message as read.
        Eq(1, I(dal.GetEmployeeMessages(o.Code("Reader " + o.Sfx)).Rows[0]["IsRead"]));
        Eq(3, dal.GetMessageDetails(msg).Tables[1].Rows.Count);
        // The delete removes the message only for the given reader; the member still has it.
        Ok(dal.DeleteEmployeeMessage(msg + ",", to));
        Eq(0, dal.GetEmployeeMessages(o.Code("Reader " + o.Sfx)).Rows.Count);
        Eq(1, dal.GetEmployeeMessages(o.Code("Member " + o.Sfx)).Rows.Count);
    }

    [Fact]
    public void LettersToParentsGoToTheListedStudentsOrTheWholeClass()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int s1 = o.Student("P1" + o.Sfx), s2 = o.Student("P2" + o.Sfx);
        // 'L' sends to the listed roll number only, while 'S' with an empty roll goes to the whole
        // class. So s1 ends up with two letters and s2 with one.
        Ok(dal.InsertParentsCorrespondence("P1" + o.Sfx, 'L', "Fees", "Pay", o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1, "Father"));
        Ok(dal.InsertParentsCorrespondence("", 'S', "Exams", "From Monday", o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1, "Both"));
        Eq(2, TestDb.Int("select count(*) from tblParentsCorrespondence where StudentId=@p0", s1));
        Eq(1, TestDb.Int("select count(*) from tblParentsCorrespondence where StudentId=@p0", s2));
    }

    [Fact]
    public void StaffPunchesAreRecordedAndReportedByDayAndLoginsListed()
    {
        WebRequest.Begin();
        using var o = new StaffAndBooks();
        var dal = new CAPEmpDAL();
        int e = o.Employee("Punch " + o.Sfx);
        // A punch by employee code is stored for the current time; an unknown code is refused.
        Ok(dal.InsertStaffAttendance(o.Code("Punch " + o.Sfx)));
        Assert.NotEqual("", dal.InsertStaffAttendance("NOSUCH" + o.Sfx));
        // Manual in and out times are entered for 4 March.
        Ok(dal.StaffAttendanceException(e, "04-Mar-2024 09:05 AM", 'I'));
        Ok(dal.StaffAttendanceException(e, "04-Mar-2024 04:40 PM", 'O'));
        var log = new DataTable();
        log.Columns.Add("USERID", typeof(int)); log.Columns.Add("CHECKTIME", typeof(DateTime)); log.Columns.Add("CHECKTYPE");
        log.Rows.Add(e, new DateTime(2024, 3, 5, 9, 0, 0), "I");
        log.Rows.Add(e, new DateTime(2024, 3, 5, 17, 0, 0), "O");
        // The delete statement clears 5 March for this employee before the log rows go in, so the
        // second run does not double the day.
        Ok(dal.InsertStaffAttendance(log, "delete from Checkinout where USERID=" + e + " and CHECKTIME>='2024-03-05' and CHECKTIME<'2024-03-06'"));
        Ok(dal.InsertStaffAttendance(log, "delete from Checkinout where USERID=" + e + " and CHECKTIME>='2024-03-05' and CHECKTIME<'2024-03-06'"));
        DataTable rep = dal.GetStaffAttendanceReport(e, "01-Mar-2024", "31-Mar-2024");
        Eq(2, rep.Rows.Count);
        Eq("09:05 AM", rep.Rows[0]["InTime"]);
        Eq("04:40 PM", rep.Rows[0]["OutTime"]);
        // On 5 March the employee worked 09:00 to 17:00, which is 8 hours.
        Eq("08:00", rep.Rows[1]["WorkedHours"]);
        // Only the punch by code falls on today.
        Eq(1, TestDb.Int("select count(*) from Checkinout where USERID=@p0 and DATE(CHECKTIME)=CURDATE()", e));

        // A login for 4 March is put in by SQL.
        TestDb.Exec("insert into tblLoginTimes (EmployeeId, LoginTime) values (@p0, '2024-03-04 10:00:00')", e);
        // The login is found by employee and by department for March, but not for April.
        Eq(1, dal.GetStaffLogins(0, "01-Mar-2024", "31-Mar-2024", e).Rows.Count);
        Eq(1, dal.GetStaffLogins(o.DeptId, "01-Mar-2024", "31-Mar-2024", 0).Rows.Count);
        Eq(0, dal.GetStaffLogins(o.DeptId, "01-Apr-2024", "30-Apr-2024", 0).Rows.Count);
    }
}
