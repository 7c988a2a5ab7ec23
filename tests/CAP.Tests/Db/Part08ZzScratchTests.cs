using System;
using System.Data;
using System.Collections.Generic;
using NsCAPDAL;
using Xunit;
using Xunit.Abstractions;

namespace CAP.Tests
{
    public class Part08ZzScratchTests
    {
        readonly ITestOutputHelper o;
        public Part08ZzScratchTests(ITestOutputHelper o) { this.o = o; WebRequest.Begin(); }
        [Fact]
        public void Smoke()
        {
            var d = new CAPAdminDAL();
            var errs = new List<string>();
            Action<string, Func<object>> run = (n, fn) => { try { var r = fn(); string e = d.ErrorMessage; if (!string.IsNullOrEmpty(e)) errs.Add(n + ": " + e); else if (r is string && (string)r != "") errs.Add(n + ": " + r); } catch (Exception ex) { errs.Add(n + " threw " + ex.Message); } };
            string s; bool b; int i1, i2;
            run("abs", () => d.GetDayAbsentees_Cumulative("01-Jan-2024", 1, 0));
            run("fdash", () => d.GetFacultyDashBoardData(1, "01-Jan-2024"));
            run("hod", () => d.GetHODDashBoardData(1, 0));
            run("absst", () => d.showAbsentStudents("01-Jan-2024", 1, 1, 1, 1, 1));
            run("att", () => d.getStudentsAssigmentsAttachments(1, "A"));
            run("courses", () => d.BindCoursestoDDLOnPageLoad(1));
            run("certs", () => d.BindCertificatesOnPageLoad(1));
            run("res", () => d.BindResouces());
            run("resins", () => d.InsertUpdateResourceTypes(0, "ZzRes"));
            run("resdel", () => d.DeleteExistingResouce(Part01Db.Int("select ResourceTypeId from tblResourceTypes where ResourceType='ZzRes'")));
            run("smsS", () => d.getloginpwddetails());
            run("tc", () => d.GetStudentTakenNottakenList(2023, 0, 0, 1, 1));
            run("syl", () => d.Getsyllabuscoverage(0, 0, -1, 0, "01-Jan-2024", "31-Jan-2024"));
            run("hol", () => d.GetNoOfHolidays("01-Jan-2024", "31-Jan-2024"));
            run("ssa", () => d.GetSubjectSessionalAssignments(1, 1, 1));
            run("sad", () => d.GetSubjectAssignmentDetails(1));
            run("sm", () => { string t, e; var r = d.GetSessionalMarks(1, 1, 1, out t, out e); return e; });
            run("dsa", () => d.DeleteSubjectAssignment(-1));
            run("ssam", () => d.SaveSubjectAssignmentMarks(-1, Part01Db.Tbl("ANumber:i,StudentId:i,Marks:d,Remarks")));
            run("scr", () => d.GetStudentScreenPermission(1));
            run("ehc", () => d.GetExamHeldCoursesByMonthYear(1, 2024));
            run("dem", () => d.DeleteExternalMarks(1, 1, 1, 2024, 1, 2024, 1, 'R'));
            run("chk", () => d.GetStudentsCheckins(1, 0, -1, 0, "01-Jan-2024", "01-Jan-2024"));
            run("ehm", () => d.SaveExamHeldMonthYear(250, 1990, 0, 'R', 1, 1990));
            run("ehm2", () => { Part01Db.Exec("delete from tblExamHeldDetails where CourseId=250"); return ""; });
            run("bsay", () => d.GetBatchAndSemestersByAcademicYear(1, 2024, 0));
            run("afb", () => d.GetAlumniFeedback(1, 1, 2020, 1, 1, 1));
            run("pim", () => d.GetPreviousInternalMarks(1, 1, 2020, 1, 1, 1));
            run("bpa", () => { string e; d.GetBatchPastAttendance(1, 1, 1, 2020, out e); return e; });
            run("lpp", () => d.GetPerviousLessonPlan("tblnone", 1, 1));
            run("ptt", () => d.GetPreviousTimeTable(1, 1, 1, 1, 2023));
            run("ipim", () => d.ImportPreviousInternalMarks(1, 1, 1, 1, Part01Db.Tbl("RollNo,SubjectCode,Marks")));
            run("pcs", () => { string e; d.GetPreviousCollegeStrength(2023, out e); return e; });
            run("pcs2", () => d.GetPreviousCollegeStrength(2023, 1, 'M', 0));
            run("ven", () => d.GetVenues());
            run("stn", () => d.GetStudentsByName("a"));
            run("bat", () => d.GetBatches(0));
            run("vdd", () => d.GetVidyaDeevenaDetails(2024, 1, "01-Jan-2024", "31-Jan-2024", true));
            run("vdd2", () => d.GetVidyaDeevenaDetails(2024, 1, "", "", false));
            run("vdi", () => d.ImportVidyaDeevenaAmount(2024, 1, 1, 1, "01-Jan-2024", Part01Db.Tbl("RollNo,ApplicationNo,Amount:d", "x", "zz-none", 1.0)));
            run("dcw", () => d.GetDayClassWork("01-Jan-2024", 1, 1, 1, 1, out i1, out i2));
            run("ssd", () => d.SaveSyllabusCoverageDate("delete from tblsyllabuscoveragedate where courseid=250", Part01Db.Tbl("CourseId:i,BranchId:i,SemesterId:i,SetDate", 250, 9999, 9999, "01-Jan-2024"), 'C'));
            run("gsd", () => d.GetSyllabusCoverageDate(250));
            run("dsd", () => d.DeleteSyllabusCoverageDate("delete from tblsyllabuscoveragedate where courseid=250"));
            run("gsc", () => d.GetSyllabusCoverage(1, out b));
            run("ssc", () => d.SaveSyllabusCoverageFacultyRemarks(0, 1, 1, 1, "01-Jan-2024", 1, 1, 1, 1, 1, 1, "f", "h", 0));
            run("ssc2", () => { Part01Db.Exec("delete from tblSyllabusCoverage where FacultyRemarks='f' and HODRemarks='h'"); return ""; });
            run("avd", () => d.GetAttendanceVerifyDate(1));
            run("lt", () => d.InsertUpdateLeaveType('I', 0, "ZzLeave", "ZZL", 2, 'A', 'N', 'N', 'N'));
            run("lt2", () => d.GetLeaveTypes(0));
            run("lt3", () => d.DeleteLeaveType(Part01Db.Int("select LId from tblLeaveTypes where LName='ZzLeave'")));
            run("em", () => d.GetExternalMarks(1, 1, 1, 1, 1, 2020));
            run("ms", () => { string e; d.GetManagementStudents(1, 1, 1, out e, 'M'); return e; });
            run("gr", () => d.GetGovtReceipts("", ""));
            run("gpl", () => d.GetProceedingsList("01-Jan-2024", "31-Jan-2024"));
            run("grd", () => d.GetGovtReceiptDetails(1));
            run("grd2", () => d.GetGovtReceiptDetails(1, true));
            run("grr", () => d.ShowGovtReceiptsReport(1, 1));
            run("grr2", () => d.ShowGovtReceiptsReport(1, 1, "BC"));
            run("grr3", () => d.ShowGovtReceiptsReport("x"));
            run("dgr", () => d.DeleteGovtReceipt(-1));
            run("dgsr", () => d.DeleteGovtStudentReceipt(-1, -1, true, 0, 0));
            run("mod", () => d.GetModules());
            run("scm", () => d.GetScreensByModule(1));
            run("scm2", () => d.GetScreensByModule());
            run("ul", () => d.InsertUserLevel(0, "ZzLevel"));
            run("ul2", () => d.DeleteUserLevel(Part01Db.Int("select LevelId from tblUserLevels where LevelName='ZzLevel'")));
            run("ulp", () => d.InsertUserLevelsAndPermissions(1, "x", -1, Part01Db.Tbl("LevelId:i,ScreenId:i,IsAdd:i,IsEdit:i,IsDelete:i")));
            run("pr", () => d.GetPeriods(1, 1));
            o.WriteLine(string.Join("\n", errs));
            Assert.Empty(errs);
        }
    }
}
