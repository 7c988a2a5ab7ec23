/*
 * Database tests for CAPEmpDAL's staff service records: yearly leave grants, increments,
 * promotions, status filters, punch downloads and LOP. The file also tests lesson-plan chapters,
 * sessions conducted and teaching plans. Each test builds a StaffWithSubject fixture, writes
 * through the DAL, and checks the result with the DAL's own reads or raw TestDb queries. Grants
 * builds the leave-grant rows, and Grant reads them back so that one string comparison covers both
 * the grants and the opening balances. The tests share the "StaffOffice" collection with the staff
 * report tests.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests;

[Collection("StaffOffice")]
public class StaffServiceAndTeachingPlanTests : TableAssertBase
{
    /// <summary>
    /// Builds grant rows from pairs of leave type id and days; an odd count leaves the last id
    /// without its days and throws on the index.
    /// </summary>
    static DataTable Grants(int year, int emp, params object[] lidDays)
    {
        var t = TestDb.Tbl("Year:i,EmployeeId:i,LId:i,NoOfLeaves:d");
        for (int i = 0; i < lidDays.Length; i += 2) t.Rows.Add(year, emp, lidDays[i], lidDays[i + 1]);
        return t;
    }

    /// <summary>
    /// Returns "LId:granted/opening" for each grant ordered by LId, then "|" and the count of
    /// opening rows, for example "{cl}:12.00/12.00,{ml}:10.00/10.00|2". The left join leaves the
    /// opening part blank for a grant that has no opening row.
    /// </summary>
    static string Grant(int emp, int year) => string.Join(",", TestDb.Table("select concat(s.LId, ':', s.NoOfLeaves, '/', o.OpeningLeaves) from tblStaffLeaves s " +
        "left join tblstaffopeningleaves o on o.EmployeeId=s.EmployeeId and o.LId=s.LId and o.AcademicYear=s.Year where s.EmployeeId=@p0 and s.Year=@p1 order by s.LId", emp, year)
        .All().Select(r => r[0].ToString())) + "|" + TestDb.Int("select count(*) from tblstaffopeningleaves where EmployeeId=@p0 and AcademicYear=@p1", emp, year);

    [Fact]
    public void LeavesGrantedForAYearAreReplacedWhenSavedAgainAndCanBeAdjusted()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int a = f.O.Employee("Anand " + f.Sfx), b = f.O.Employee("Bala " + f.Sfx), cl = f.LeaveType("Casual"), ml = f.LeaveType("Medical");
        var dal = new CAPEmpDAL();
        // Each save writes a grant and a matching opening balance for each leave type.
        Ok(dal.saveEmployeeLeaves("2031", Grants(2031, a, cl, 12.0, ml, 10.0), f.Dept, a));
        Eq($"{cl}:12.00/12.00,{ml}:10.00/10.00|2", Grant(a, 2031));
        // Saving again for the same employee and year replaces the earlier grants, so ml is
        // dropped.
        Ok(dal.saveEmployeeLeaves("2031", Grants(2031, a, cl, 15.0), f.Dept, a));
        Eq($"{cl}:15.00/15.00|1", Grant(a, 2031));
        Ok(dal.saveEmployeeLeaves("2031", Grants(2031, b, ml, 8.0), f.Dept, b));
        // With employee 0, the save replaces the department's grants for the year: b's grant is
        // removed and a keeps only ml at 9.
        Ok(dal.saveEmployeeLeaves("2031", Grants(2031, a, ml, 9.0), f.Dept, 0));
        Eq($"{ml}:9.00/9.00|1", Grant(a, 2031));
        Eq("|0", Grant(b, 2031));
        // Without an employee argument, the department's grants are replaced again, leaving cl 11
        // and ml 7 for a.
        Ok(dal.saveEmployeeLeaves("2031", Grants(2031, a, cl, 11.0, ml, 7.0), f.Dept));
        Eq($"{cl}:11.00/11.00,{ml}:7.00/7.00|2", Grant(a, 2031));
        Assert.Contains(2031, dal.GetStaffLeaveYears().All().Select(r => I(r[0])));

        // Two days of casual leave, the 3rd and the 4th.
        Ok(dal.InsertUpdateStaffLeave(0, a, cl, "03-Mar-2031", "04-Mar-2031", "", 'A', "Travel", ""));
        DataRow adj = dal.GetStaffLeavesToAdjust(f.Dept, 2031).All().Single(r => I(r["EmployeeId"]) == a && I(r["LId"]) == cl);
        Eq(11m, D(adj["OpeningLeaves"]));
        Eq(2m, D(adj["UsedLeaves"]));
        // The delete-then-insert replaces the opening balance with 13; the used count stays at 2.
        Ok(dal.UpdateStaffLeaves("delete from tblstaffopeningleaves where AcademicYear=2031 and EmployeeId=" + a + " and LId=" + cl,
            TestDb.Tbl("AcademicYear:i,EmployeeId:i,LId:i,OpeningLeaves:d", 2031, a, cl, 13.0)));
        double open, used;
        dal.GetEmployeeLeaves(a, cl, out open, out used, 2031);
        Eq(13.0, open);
        Eq(2.0, used);
    }

    [Fact]
    public void IncrementsAreRecordedChangedListedByMonthAndRemoved()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        string name = "Indu " + f.Sfx;
        int emp = f.O.Employee(name);
        var dal = new CAPEmpDAL();
        Ok(dal.InsertUpdateEmployeeIncrement(0, emp, "01-Apr-2024", 1500));
        // A second increment in the same month is refused as a duplicate.
        Assert.StartsWith(Dup, dal.InsertUpdateEmployeeIncrement(0, emp, "15-Apr-2024", 900));
        DataRow r = One(dal.GetEmployeeIncrements(f.O.Code(name)));
        // Increments are reported by month and year.
        Eq("Apr-2024", r["MonthYear"].ToString());
        // Passing the serial number updates the record; moving it to May takes it out of April's
        // list.
        Ok(dal.InsertUpdateEmployeeIncrement(I(r["SerialNo"]), emp, "01-May-2024", 2000));
        Eq(2000, I(Row(dal.GetEmployeeIncrements(5, 2024), "EmployeeId", emp)["Amount"]));
        Assert.False(Has(dal.GetEmployeeIncrements(4, 2024), "EmployeeId", emp));
        Ok(dal.DeleteEmployeeIncrement(I(r["SerialNo"])));
        Eq(0, dal.GetEmployeeIncrements(f.O.Code(name)).Rows.Count);
    }

    [Fact]
    public void PromotionIsSavedShownAndUndone()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Prasad " + f.Sfx);
        // A new suffixed designation to promote to; the fixture's Dispose deletes it by the
        // suffix.
        StaffAndBooks.Check(new CAPAdminDAL().InsertUpdateDesignation('I', 0, "Prof" + f.Sfx, 'T', 0, '0'));
        int prof = TestDb.Int("select DesignationId from tblDesignations where Designation=@p0", "Prof" + f.Sfx);
        var dal = new CAPEmpDAL();
        // The promotion list is filtered by department and current designation.
        Assert.True(Has(dal.GetEmployeesListForPromotion(f.Dept, f.O.DesigId), "EmployeeId", emp));
        DataTable p = TestDb.Tbl("serialno:i,EmployeeId:i,OldDesignationId:i,NewDesignationId:i,PromotionDate:t,Remarks", 0, emp, f.O.DesigId, prof, new DateTime(2024, 6, 1), "Ph.D");
        // The given update moves the employee to the new designation along with the promotion row.
        Ok(dal.SaveEmployeesPromotion("update tblEmployees set DesignationId=" + prof + " where EmployeeId=" + emp, p));
        DataRow r = One(dal.GetEmployeePromotionDetails(emp));
        Eq("Prof" + f.Sfx, r["NewDesignation"].ToString());
        Eq("01-Jun-2024", r["PromotionDate"].ToString());
        // Now off the old designation, the employee leaves that list.
        Assert.False(Has(dal.GetEmployeesListForPromotion(f.Dept, f.O.DesigId), "EmployeeId", emp));
        Ok(dal.DeleteEmployeePromotion(I(r["SerialNo"])));
        Eq(0, dal.GetEmployeePromotionDetails(emp).Rows.Count);
        // Deleting the promotion restores the old designation.
        Eq(f.O.DesigId, TestDb.Int("select DesignationId from tblEmployees where EmployeeId=@p0", emp));
    }

    [Fact]
    public void StaffListsFilterByStatusTypeAndDepartment()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        // n is created with type 'N' and then given status 'R'.
        int t = f.O.Employee("Teja " + f.Sfx), n = f.O.Employee("Naidu " + f.Sfx, 'N');
        TestDb.Exec("update tblEmployees set Status='R' where EmployeeId=@p0", n);
        var dal = new CAPEmpDAL();
        // Designation 0, status 'A' and type '-' return both employees.
        DataTable all = dal.GetEmployeesList_ForFilter(f.Dept, 0, 'A', '-');
        Assert.True(Has(all, "EmployeeId", t) && Has(all, "EmployeeId", n));
        // Status 'P' with the office designation returns only t, since n has status 'R'.
        Eq(t, I(One(dal.GetEmployeesList_ForFilter(f.Dept, f.O.DesigId, 'P', '-'))["EmployeeId"]));
        Eq(n, I(One(dal.GetEmployeesList_ForFilter(f.Dept, 0, 'R', 'N'))["EmployeeId"]));
        // No type 'N' employee has status 'P'.
        Eq(0, dal.GetEmployeesList_ForFilter(f.Dept, 0, 'P', 'N').Rows.Count);
        Eq(t, I(One(dal.showEmployees(f.Dept))["EmployeeId"]));
        // After n rejoins, both employees have status 'P'.
        Ok(dal.StaffRejoin(f.O.Code("Naidu " + f.Sfx), "01-Jul-2024"));
        Eq(2, dal.GetEmployeesList_ForFilter(f.Dept, 0, 'P', '-').Rows.Count);
    }

    [Fact]
    public void DownloadedPunchesAreReadByTheMusterTheDayPunchesAndTheWorkDuration()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Dev " + f.Sfx);
        var dal = new CAPEmpDAL();
        string err;
        // The download moves the last download date, so it is saved here and restored in finally.
        DateTime last = dal.GetLastDownloadDate(out err);
        Ok(err);
        try
        {
            DataTable log = TestDb.Tbl("USERID:i,CHECKTIME:t", emp, new DateTime(2024, 3, 5, 9, 5, 0), emp, new DateTime(2024, 3, 5, 17, 35, 0));
            // Two punches: in at 09:05 and out at 17:35.
            Ok(dal.DownloadAttendanceRecords("2024-03-05 17:35:00", log));
            Eq(new DateTime(2024, 3, 5, 17, 35, 0), dal.GetLastDownloadDate(out err));
            DataSet m = dal.GetStaffAttendanceMaster(emp, 0, "01-Mar-2024", "31-Mar-2024", "T");
            Eq("Dev " + f.Sfx, One(m.Tables[0])["EmployeeName"].ToString());
            DataRow day = One(m.Tables[1]);
            // The date comes back as dd/MM/yyyy and the times as HH:mm.
            Eq("05/03/2024 09:05 17:35", day["CheckDate"] + " " + day["InTime"] + " " + day["OutTime"]);
            // The "N" type filter leaves this employee out.
            Eq(0, dal.GetStaffAttendanceMaster(emp, 0, "01-Mar-2024", "31-Mar-2024", "N").Tables[0].Rows.Count);
            DataRow p = One(dal.GetStaffDayPunches(f.Dept, "05/03/2024", 'T'));
            Eq(2, I(p["Punches"]));
            // From 09:05 to 17:35 is 8 h 30 min, which is 510 minutes.
            Eq(510, I(One(dal.GetStaffWorkDurationData(f.Dept, "2024-03-01", "2024-03-31").Tables[1])["Duration"]));
            Ok(dal.SaveLOPStaff("delete from tblLOPStaff where EmployeeId=" + emp, TestDb.Tbl("EmployeeId:i,LOPDate:t,NoOfDays:d", emp, new DateTime(2024, 3, 6), 1.0)));
            // IsLOP is 1 only on the LOP date, the 6th, and 0 on the 5th.
            Eq(1, I(One(dal.GetLOPStaffList(f.Dept, "06/03/2024"))["IsLOP"]));
            Eq(0, I(One(dal.GetLOPStaffList(f.Dept, "05/03/2024"))["IsLOP"]));
        }
        finally { TestDb.Exec("update tblDownloadDate set LastDownLoad=@p0", last); }
    }

    [Fact]
    public void LessonPlanChaptersAndPartsAreKeptAndAChapterWithPartsStays()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Lata " + f.Sfx), sub = f.Subject();
        var dal = new CAPEmpDAL();
        Ok(dal.SaveDeleteLPChapter(emp, 1, sub, 2, "Waves"));
        // The same chapter name under the same keys is refused as a duplicate.
        Assert.StartsWith(Dup, dal.SaveDeleteLPChapter(emp, 1, sub, 2, "Waves"));
        int ch = Id(dal.getLPChapter(emp, 1, sub, 2), "ChapterName", "Waves", "ChapterId");
        // A last argument of 3 instead of 2 lists no chapters.
        Eq(0, dal.getLPChapter(emp, 1, sub, 3).Rows.Count);
        Ok(dal.SaveDeleteLPPart(emp, 1, sub, 2, ch, "Interference"));
        int part = Id(dal.getLPPart(emp, 1, sub, 2, ch), "PartName", "Interference", "PartId");
        // A chapter that still has a part is in use and cannot be deleted until the part is
        // removed.
        Assert.StartsWith(InUse, dal.DeleteLPChapter(ch));
        Ok(dal.DeleteLPPart(part));
        Ok(dal.DeleteLPChapter(ch));
        Eq(0, dal.getLPChapter(emp, 1, sub, 2).Rows.Count);
    }

    [Fact]
    public void SessionsConductedAreRecordedListedByDayAndVerified()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Vani " + f.Sfx), sub = f.Subject();
        var dal = new CAPEmpDAL();
        Ok(dal.SaveSubjectSessionConductedOn(0, sub, emp, 1, 1, "05-Mar-2024"));
        // The same subject, employee, section and session on another day is refused, so there is
        // one record per key whatever the date.
        Assert.StartsWith(Dup, dal.SaveSubjectSessionConductedOn(0, sub, emp, 1, 1, "06-Mar-2024"));
        DataRow r = One(dal.GetConductedSessions(f.O.Cls.BranchId, f.O.Cls.Sem1, 1, "05/03/2024"));
        Eq("Vani " + f.Sfx, r["EmployeeName"].ToString());
        // Sessions are listed by conduct date, and the 6th has none.
        Eq(0, dal.GetConductedSessions(f.O.Cls.BranchId, f.O.Cls.Sem1, 1, "06/03/2024").Rows.Count);
        Ok(dal.UpdateSubjectSessionVerified(I(r["SerialNo"]), true, "Checked"));
        // An empty date lists the session without a date filter.
        r = One(dal.GetConductedSessions(f.O.Cls.BranchId, f.O.Cls.Sem1, 1, ""));
        Assert.True(Convert.ToBoolean(r["Verified"]));
        Eq("Checked", r["Remarks"].ToString());
    }

    [Fact]
    public void TeachingPlanAndTheUnitsCoveredAreKept()
    {
        WebRequest.Begin();
        using var f = new StaffWithSubject();
        int emp = f.O.Employee("Ram " + f.Sfx), sub = f.Subject();
        var dal = new CAPEmpDAL();
        DataTable plan = TestDb.Tbl("EmployeeId:i,SubjectId:i,SectionId:i,UnitNo:i,ProbableDates,CompletedDates,Remarks", emp, sub, 1, 1, "04/03/2024", "", "Optics", emp, sub, 1, 2, "11/03/2024", "", "Waves");
        Ok(dal.SaveTeachingPlan(emp, sub, 1, plan));
        // The second save replaces the first, so row 1 is still unit 2.
        Ok(dal.SaveTeachingPlan(emp, sub, 1, plan));
        Eq("Waves", dal.getTeachingPlan(emp, sub, 1).Rows[1]["Remarks"].ToString());
        Ok(dal.SaveUnitTopic(emp, sub, "05-Mar-2024", "1", "2", "Lenses", 1, 3));
        // Saving for the same employee, subject and date updates the topic instead of adding a
        // row.
        Ok(dal.SaveUnitTopic(emp, sub, "05-Mar-2024", "1", "2", "Lenses and mirrors", 1, 3));
        DataRow r = One(dal.getUnitsCovered(emp, sub, 1));
        Eq("Lenses and mirrors", r["Topics"].ToString());
        // One entry exists for the 5th and none for the 6th.
        Eq(1, dal.GetUnitsCoveredForRemarksEntry(emp, sub, 1, "05/03/2024", true, 3).Rows.Count);
        Eq(0, dal.GetUnitsCoveredForRemarksEntry(emp, sub, 1, "06/03/2024").Rows.Count);
        // Units covered are deleted by date.
        Ok(dal.DeleteUnitTopic(emp, sub, "05-Mar-2024"));
        Eq(0, dal.getUnitsCovered(emp, sub, 1).Rows.Count);
    }
}
