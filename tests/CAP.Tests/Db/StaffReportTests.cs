/*
 * Database tests for the staff reports that General renders as HTML strings, and for the CAPEmpDAL
 * saves that feed those reports. StaffWithSubject wraps a StaffAndBooks office and adds leave
 * types and a subject named with the office suffix Sfx. Its Dispose deletes the rows the tests
 * attached to those employees and that subject, then disposes the office. Each test opens a
 * WebRequest and builds data through the fixture, the DAL or raw TestDb SQL. It then checks
 * fragments of the generated markup or the returned tables. The tests belong to the "StaffOffice"
 * xUnit collection, so they run one after another and not in parallel with each other.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests;

/// <summary>The staff report tests' fixture: the staff office (StaffAndBooks) (course, branch, department, designation, employees) with a subject of the branch;
/// Dispose removes what the tests hung on its employees and subject.</summary>
public class StaffWithSubject : IDisposable
{
    /// <summary>
    /// The office that owns the course, branch, department, designation and employees; its suffix
    /// is appended to every name created here, and Dispose matches names ending in it.
    /// </summary>
    public readonly StaffAndBooks O = new StaffAndBooks();
    public string Sfx => O.Sfx;
    public int Dept => O.DeptId;
    /// <summary>
    /// Zero until Subject first runs.
    /// </summary>
    int subject;

    /// <summary>
    /// Inserts the subject on the first call only, in the office's first semester with code
    /// "S"+Sfx, and caches its id. Later calls return the cached id and ignore sessions, so a test
    /// that needs a given session count must pass it on its first call.
    /// </summary>
    public int Subject(int sessions = 2)
    {
        if (subject == 0)
        {
            TestDb.Exec("insert into tblSubjects (SubjectCode, CourseId, BranchId, SemesterId, SubjectName, Sessions) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                "S" + Sfx, O.Cls.CourseId, O.Cls.BranchId, O.Cls.Sem1, "Optics " + Sfx, sessions);
            subject = TestDb.Int("select SubjectId from tblSubjects where SubjectCode=@p0 and CourseId=@p1", "S" + Sfx, O.Cls.CourseId);
        }
        return subject;
    }

    /// <summary>
    /// Adds a leave type named name + " " + Sfx whose short name is the first letter followed by
    /// Sfx, so "Casual" gets "C"+Sfx, which the attendance register shows on a leave day.
    /// </summary>
    public int LeaveType(string name)
    {
        TestDb.Exec("insert into tblLeaveTypes (LName, LSName) values (@p0, @p1)", name + " " + Sfx, name.Substring(0, 1) + Sfx);
        return TestDb.Int("select LId from tblLeaveTypes where LName=@p0", name + " " + Sfx);
    }

    public void Dispose()
    {
        // Lesson-plan, session-conducted, chapter, part, teaching-plan and units-covered rows of
        // the fixture's subject.
        foreach (string sql in new[] { "delete from tblLessonPlan where SubjectId=@p0", "delete from tblLPlan where SubjectId=@p0", "delete from tblSessionConduct where SubjectId=@p0",
            "delete from tblLPParts where SubjectId=@p0", "delete from tblLPChapters where SubjectId=@p0", "delete from tblTeachingPlan where SubjectId=@p0",
            "delete from tblUnitsCovered where SubjectId=@p0" })
            TestDb.Exec(sql, subject);
        // Per-employee substitute, leave, opening-balance, grant, increment, promotion, LOP and
        // salary rows. The employees are found through the office's department, so this must run
        // while they are still listed there.
        foreach (int e in TestDb.Table("select EmployeeId from tblEmployees where DepartmentId=@p0", Dept).All().Select(r => Convert.ToInt32(r[0])))
            foreach (string sql in new[] { "delete from tblSubstituteFaculty where EmployeeId=@p0", "delete from tblLeaveRequests where EmployeeId=@p0",
                "delete from tblstaffopeningleaves where EmployeeId=@p0", "delete from tblStaffLeaves where EmployeeId=@p0", "delete from tblEmployeeIncrements where EmployeeId=@p0",
                "delete from tblemployeepromotion where EmployeeId=@p0", "delete from tblLOPStaff where EmployeeId=@p0", "delete from tblEmployeeSalary where EmployeeId=@p0" })
                TestDb.Exec(sql, e);
        // Payslip masters are matched by an employee name ending in the suffix, not by employee
        // id.
        TestDb.Exec("delete from tblPaySlipMaster where EmpName like @p0", "%" + Sfx);
        // Puts every department employee back on the office designation, undoing a test promotion,
        // so that no employee still points at a suffixed designation such as "Prof"+Sfx when those
        // designations are deleted below.
        TestDb.Exec("update tblEmployees set DesignationId=@p0 where DepartmentId=@p1", O.DesigId, Dept);
        O.Dispose();
        TestDb.Exec("delete from tblLeaveTypes where LName like @p0", "%" + Sfx);
        // The attendance test uses the numeric suffix as its shift id, so Sfx must parse as an int
        // here.
        TestDb.Exec("delete from tblStaffWorkingHours where ShiftId=@p0", int.Parse(Sfx));
        TestDb.Exec("delete from tblDesignations where Designation like @p0", "%" + Sfx);
    }
}

[Collection("StaffOffice")]
public class StaffReportTests : TableAssertBase
{
    /// <summary>
    /// Two approved leaves of different types for one employee. The month's register lists both; a
    /// leave type id as the last argument narrows it to that type, while 0 lists every type.
    /// </summary>
    [Fact]
    public void StaffLeaveRegisterShowsTheEmployeesLeavesOfTheTypeAsked()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Ravi " + f.Sfx), cl = f.LeaveType("Casual"), ml = f.LeaveType("Medical");
        var dal = new CAPEmpDAL();
        Ok(dal.InsertUpdateStaffLeave(0, emp, cl, "04-Mar-2024", "06-Mar-2024", "", 'A', null, "Wedding", ""));
        Ok(dal.InsertUpdateStaffLeave(0, emp, ml, "11-Mar-2024", "11-Mar-2024", "", 'A', null, "Fever", ""));

        string html = new General().ShowStaffLeaveRegister(emp, "01-Mar-2024", "31-Mar-2024", "", "", 0);
        Assert.Contains("STAFF LEAVE REGISTER ( 01-Mar-2024 - 31-Mar-2024 )", html);
        // The casual leave from the 4th to the 6th counts 3 days, because both end days are
        // included.
        Assert.Contains("<td align='left' class='cellBorder'>Casual " + f.Sfx + "</td><td class='cellBorder'>04-Mar-2024</td><td class='cellBorder'>06-Mar-2024</td><td class='cellBorder'>3", html);
        Assert.Contains("Medical " + f.Sfx, html);
        // Filtered to the medical type, only the one-day leave on the 11th remains.
        html = new General().ShowStaffLeaveRegister(emp, "01-Mar-2024", "31-Mar-2024", "", "", ml);
        Assert.DoesNotContain("Casual " + f.Sfx, html);
        Assert.Contains("11-Mar-2024", html);
    }

    /// <summary>
    /// The subject list is built for the employee the WebRequest was begun with;
    /// LoadFacultySubjects takes no employee argument.
    /// </summary>
    [Fact]
    public void FacultySubjectsListShowsTheSubjectsAssignedToTheUser()
    {
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Sita " + f.Sfx), sub = f.Subject();
        // Section name 2 shows up as the option's name attribute and as the "B" after the branch
        // short name.
        TestDb.Exec("insert into tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId) values (@p0, @p1, 2, @p2, @p3)", sub, emp, f.O.Cls.BranchId, f.O.Cls.Sem1);
        WebRequest.Begin(emp);
        string html = General.LoadFacultySubjects();
        string shortName = TestDb.Scalar("select ShortName from tblBranches where BranchId=@p0", f.O.Cls.BranchId).ToString();
        Assert.Contains("<option value='" + sub + "' name='2'>Optics " + f.Sfx + " (" + shortName + ")- B</option>", html);
        // A second employee with no assignment gets a list holding only the placeholder option.
        WebRequest.Begin(f.O.Employee("Gita " + f.Sfx));
        Eq("<select id='ddlsubject'><option value='0'>-Select-</option></select>", General.LoadFacultySubjects());
    }

    [Fact]
    public void StaffAttendanceRegisterShowsPunchesLeavesAndAbsences()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Mohan " + f.Sfx), shift = int.Parse(f.Sfx), cl = f.LeaveType("Casual");
        TestDb.Exec("update tblEmployees set ShiftId=@p0 where EmployeeId=@p1", shift, emp);
        // One row for each DayId from 0 to 6: a 9 AM–5 PM shift with 10 minutes of late allowance,
        // except DayId 6, which runs 1 PM–9 PM and is read below for a Saturday.
        DataTable hours = TestDb.Tbl("ShiftId:i,DayId:i,OnDutyTime,OffDutyTime,LateInAllowance:i,Duration:i");
        for (int d = 0; d < 7; d++) hours.Rows.Add(shift, d, d == 6 ? "01:00 PM" : "09:00 AM", d == 6 ? "09:00 PM" : "05:00 PM", 10, 6);
        // The DAL runs the given delete before storing the rows, so the shift's hours are replaced
        // rather than added.
        Ok(new CAPAdminDAL().SaveStaffWorkingHours("delete from tblStaffWorkingHours where ShiftId=" + shift, hours));
        // Punches: a single one on the 4th at 09:30, three on the 5th, 09:00 and 16:00 on the 7th,
        // and two on Saturday the 9th. There are none on the 6th, which is the leave day, and none
        // on the 8th.
        foreach (string t in new[] { "2024-03-04 09:30:00", "2024-03-05 09:05:00", "2024-03-05 13:00:00", "2024-03-05 17:10:00", "2024-03-07 09:00:00", "2024-03-07 16:00:00", "2024-03-09 13:05:00", "2024-03-09 20:00:00" })
            TestDb.Exec("insert into Checkinout (USERID, CHECKTIME) values (@p0, @p1)", emp, t);
        Ok(new CAPEmpDAL().InsertUpdateStaffLeave(0, emp, cl, "06-Mar-2024", "06-Mar-2024", "", 'A', null, "Errand", ""));

        // Register for one employee over the 4th to the 8th; the dates go in as dd/MM/yyyy.
        string html = new General().GenerateStaffAttendanceRegistr(emp, 0, "Mohan " + f.Sfx, "04/03/2024", "08/03/2024");
        Assert.Contains("STAFF REGISTER (04/03/2024 To 08/03/2024 )", html);
        // The 5th takes the first punch, 09:05, as in and the last, 17:10, as out, shown as
        // 05:10:00. Its duration is 17:10 − 09:05 = 8:05, all three punches are listed, and the
        // day is marked present.
        Assert.Contains("05/03/2024 Tuesday</td><td class='cellBorder' align='center'>09:00 AM to 05:00 PM</td><td  class='cellBorder'>09:05:00</td>" +
            "<td  class='cellBorder'>05:10:00</td><td class='cellBorder'>08:05</td><td class='cellBorder'>09:05:00 AM, 01:00:00 PM, 05:10:00 PM&nbsp;</td>" +
            "<td  align='center' class='cellBorder'>Present (P)</td>", html);
        // The 4th's only punch, 09:30, is past 09:00 plus the 10-minute allowance, so the in time
        // is red and the day is a single mark.
        Assert.Contains("<td style='color:Red' class='cellBorder'>09:30:00</td>", html);
        Assert.Contains("Single Mark", html);
        // The 6th shows the casual leave's short name on a light blue cell.
        Assert.Contains("bgcolor='lightblue'>C" + f.Sfx, html);
        // The 7th ends at 16:00, before the 17:00 off-duty time, so the out time is blue.
        Assert.Contains("<td style='color:Blue' class='cellBorder'>04:00:00</td>", html);
        // The 8th has neither punches nor a leave.
        Assert.Contains("Absent (A)", html);
        // This message is shown for an employee without shift hours; this employee has them.
        Assert.DoesNotContain("Please set shift", html);
        // department report: an unshifted employee listed first, then Mohan on his Saturday afternoon shift
        TestDb.Exec("update tblEmployees set EmployeeCode=@p0 where EmployeeId=@p1", "A" + f.Sfx, f.O.Employee("Anil " + f.Sfx));
        // Employee id 0 together with a department id produces the department report.
        html = new General().GenerateStaffAttendanceRegistr(0, f.Dept, "", "09/03/2024", "09/03/2024");
        Assert.Contains("Mohan " + f.Sfx, html);
        // The Saturday punch at 13:05 is shown in 12-hour form as 01:05:00.
        Assert.Contains("<td  class='cellBorder'>01:05:00</td>", html);
    }

    [Fact]
    public void SalarySummaryTotalsTheYearsPayslipsOfTheEmployee()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        string name = "Kiran " + f.Sfx;
        int emp = f.O.Employee(name);
        string code = f.O.Code(name);
        var dal = new CAPEmpDAL();
        foreach (string ym in new[] { "4/2024", "5/2024" })
        {
            // One master row and three pay lines per month; April pays 30 days and May 0, with the
            // same heads in both months.
            DataTable master = TestDb.Tbl("EmpCode,EmpName,EmpType,Department,DOJ,Designation,LOPDays,NoOfDaysPaid", code, name, "Teaching", "D" + f.Sfx, "01-Jun-2010", "Desig" + f.Sfx, "0", ym == "5/2024" ? "0" : "30");
            DataTable lines = TestDb.Tbl("EmpCode,HeadName,Amount,Type,SeqNo", code, "Basic", "30000", "E", "1", code, "HRA", "6000", "E", "2", code, "PF", "1800", "D", "1");
            // ym is month/year, and the department id goes in as a string.
            Ok(dal.SavePaySlipDetails(master, lines, ym, f.Dept.ToString()));
        }
        // The financial year runs over the dd/MM/yyyy bounds 01/04/2024 to 31/03/2025.
        string html = new General().ShowSalarySummary(f.Dept, 0, code, "01/04/2024", "31/03/2025", true);
        Assert.Contains("INCOME TAX STATEMENT FOR THE YEAR Apr-2024 to Mar-2025", html);
        Assert.Contains(name, html);
        Assert.Contains(">April<", html);
        Assert.Contains(">May<", html);
        Assert.Contains(">Basic<", html);
        // Two months of 30000 Basic plus 6000 HRA: 2 × 36000 = 72000.
        Assert.Contains("<td align='right' class='cellBorder'>72000.00</td>", html);
        // One month's earnings less PF: 36000 − 1800 = 34200.
        Assert.Contains("<td align='right' class='cellBorder'>34200.00</td>", html);
        // Two months of 1800 PF make 3600.
        Assert.Contains("<td align='right' class='cellBorder'>3600.00</td><td align='right' class='cellBorder'>36000.00</td>", html);
        // The following financial year holds no payslips for this employee.
        Assert.DoesNotContain(name, new General().ShowSalarySummary(f.Dept, 0, code, "01/04/2025", "31/03/2026", true));
    }

    [Fact]
    public void LessonPlanIsSavedShownListedReportedAndCopied()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Uma " + f.Sfx), sub = f.Subject(2);
        // An empty table with tblLessonPlan's columns, filled below with one row for session 1 and
        // section 1.
        DataTable plan = TestDb.Table("select * from tblLessonPlan where 1=0");
        DataRow r = plan.NewRow();
        r["SubjectId"] = sub; r["SessionId"] = 1; r["SectionId"] = 1; r["FacultyId"] = emp; r["Unit"] = "Unit I"; r["Chapter"] = "Lenses " + f.Sfx; r["Part"] = "Convex";
        r["Introduction"] = "Why lenses"; r["KA"] = "Focal length"; r["BL1_Sec1"] = "Hecht " + f.Sfx; r["BL1Pages"] = "12-20"; r["HO"] = "lenses.pdf"; r["CRQA"] = "Define focus";
        r["HomeWork"] = "Problems 1-5"; r["PreparedBy"] = "Uma " + f.Sfx;
        plan.Rows.Add(r);
        var dal = new CAPEmpDAL();
        Ok(dal.saveLPDetails(sub, 1, plan, 1));
        // Saving the same plan twice must leave one row, because the One checks further down
        // require a single row.
        Ok(dal.saveLPDetails(sub, 1, plan, 1));

        var g = new General();
        string html = g.ShowLessonPlan(sub, 1, 1);
        // The preparer's employee id appears as a name attribute, and the chapter as an input
        // value.
        Assert.Contains("name='" + emp + "'", html);
        Assert.Contains("value=\"Lenses " + f.Sfx + "\"", html);
        Assert.Contains("Why lenses", html);
        Assert.Contains("Hecht " + f.Sfx, html);
        html = g.ShowLessonPlanReport(sub, 1, "Optics", 1);
        Assert.Contains("LESSON PLAN (Optics)", html);
        Assert.Contains("Hecht " + f.Sfx, html);
        // The handout file name becomes a download link under ../LessonPlan/.
        Assert.Contains("<a href='../LessonPlan/lenses.pdf'>Download</a>", html);
        html = g.ShowLessonPlans(sub, "Optics");
        Assert.Contains("<td>1</td><td>Lenses " + f.Sfx + "</td><td>Convex</td><td>Uma " + f.Sfx + "</td>", html);
        // The subject was created with 2 sessions, so session 2 is listed as not prepared.
        Assert.Contains("<td>2</td><td colspan='5'>Lesson plan has not prepared</td>", html);
        Eq(2, dal.GetSubjectSessions(sub, 1).Rows.Count);

        // After the copy, getLPDetails with 2 as its third argument returns one row with the same
        // chapter, while the row under 1 is still there.
        Ok(dal.CopyLessonPlan(sub, sub, 1, 2));
        Eq("Lenses " + f.Sfx, One(dal.getLPDetails(sub, 1, 2, true))["Chapter"].ToString());
        One(dal.getLPDetails(sub, 1, 1, true));
        // ShowLessonPlan with 2 as its second argument still renders empty values.
        Assert.Contains("value=\"\"", g.ShowLessonPlan(sub, 2, 1));
    }

    [Fact]
    public void SessionWisePlanGridShowsEverySessionToPlanWithItsDates()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        // Three sessions, so the grid keeps one session without a plan.
        int emp = f.O.Employee("Hari " + f.Sfx), sub = f.Subject(3);
        TestDb.Exec("insert into tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId) values (@p0, @p1, 1, @p2, @p3)", sub, emp, f.O.Cls.BranchId, f.O.Cls.Sem1);
        var dal = new CAPEmpDAL();
        // With the subject assigned but no plan saved yet, it appears among the faculty who have
        // not uploaded.
        Assert.True(Has(dal.GetLessonPlanNotUploadedFaculty(f.O.Cls.CourseId, f.O.Cls.BranchId, f.O.Cls.Sem1), "SubjectId", sub));
        DataTable plan = TestDb.Tbl("SubjectId:i,EmployeeId:i,SectionId:i,SessionNo:i,UnitNo,Topics,PDate:t",
            sub, emp, 1, 1, "1", "Snell's law", new DateTime(2024, 3, 5), sub, emp, 1, 2, "1", "Total internal reflection", new DateTime(2024, 3, 7));
        // SaveLPlan runs this delete before inserting, so the second identical save still leaves
        // two rows, not four.
        string del = "delete from tblLPlan where SubjectId=" + sub + " and EmployeeId=" + emp + " and SectionId=1";
        Ok(dal.SaveLPlan(del, plan));
        Ok(dal.SaveLPlan(del, plan));

        string html = new General().ShowLessonPlanNew(sub, emp, 3, 1, true);
        // Session 1 shows its unit and its date in dd/MM/yyyy.
        Assert.Contains("<td>1</td><td><input type='text' value='1' style='width:50px;text-align:center'/></td><td><input type='text' value='05/03/2024' class='datePicker'/></td>", html);
        // Topics are HTML-encoded, so the apostrophe becomes &#39;.
        Assert.Contains("Snell&#39;s law</textarea>", html);
        // Session 3 has no plan row and renders empty inputs.
        Assert.Contains("<td>3</td><td><input type='text' value='' style='width:50px;text-align:center'/></td><td><input type='text' value='' class='datePicker'/></td>", html);
        Assert.Contains("onLPDeleteClick", html);
        string names;
        // names receives the planning faculty's name.
        Eq(2, dal.GetLPlan(sub, 1, out names).Rows.Count);
        Eq("Hari " + f.Sfx, names);
        // Once a plan exists, the subject drops out of the not-uploaded list.
        Assert.False(Has(dal.GetLessonPlanNotUploadedFaculty(f.O.Cls.CourseId, f.O.Cls.BranchId, f.O.Cls.Sem1), "SubjectId", sub));
    }

    [Fact]
    public void BirthdayGreetingIsShownOnceADay()
    {
        WebRequest.Begin();
        // The finally block removes this number and number+"1" with one like pattern.
        string number = "98" + TestDb.Suffix();
        try
        {
            var g = new General();
            Eq(0, g.getGreetingViewedStatus(number).Rows.Count);
            // The first greeting for a number returns the wish and records the number as viewed.
            Assert.Contains("<span class='BirWishStyle2'>Anil</span>", g.greet(number, "12-Jan-1980", "Anil"));
            // The wish text carries the day and month of the birth date.
            Assert.Contains("12, Jan", g.greet(number + "1", "12-Jan-1980", "Anil"));
            Eq(number, One(g.getGreetingViewedStatus(number))["Number"].ToString());
            // A number already recorded as viewed gets an empty string.
            Eq("", g.greet(number, "12-Jan-1980", "Anil"));
            // Recording the view again is refused with a message instead of a second row.
            Eq("Data already existing", g.InsertGreetingViewedStatus(number));
        }
        finally { TestDb.Exec("delete from tblGreetingViewStatus where Number like @p0", number + "%"); }
    }
}
