using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    [Collection("Part09")]
    public class Part09StaffTests
    {
        static DataRow Row(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Single(r => r[col].ToString() == val.ToString());

        [Fact]
        public void EmployeeRecordIsPutInWithQualificationsExperienceFamilyAndChanged()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int id = o.Employee("Ravi " + o.Sfx);
                string code = o.Code("Ravi " + o.Sfx);
                int same;
                Assert.Equal("", dal.InsertUpdateEmployee(id, 'T', "Ravi Kumar " + o.Sfx, "RK", o.DesigId, o.DeptId, 'M', "12-Jan-1980", "01-Jun-2010", "New Road",
                    "", "", "9000000001", "r@y.in", out same, code, "", "77", "M", "20-May-2008", "SBI", "123", "PF1", "PAN1", "1234", "SBIN1", "", 1));
                Assert.Equal(id, same);

                var pg = new DataTable();
                foreach (string c in new[] { "EmployeeID", "Qualification", "Specialization", "University", "YOP", "Percentage", "Remarks" }) pg.Columns.Add(c);
                pg.Rows.Add(0, "M.Tech", "CSE", "JNTU", 2008, 72.5, "");
                var oth = new DataTable();
                foreach (string c in new[] { "EmployeeID", "Qualification", "Institution", "YOP", "Remarks" }) oth.Columns.Add(c);
                oth.Rows.Add(0, "NET", "UGC", 2012, "");
                Assert.Equal("", dal.UpdateEmployeeQualifications(id, "B.Tech", "CSE", 2004, 70.5, "", pg, "SSC", 1998, 80, "BIEAP", 2000, 85, oth));
                Assert.Equal("", dal.UpdateEmployeeOtherDetails(id, "Hindu", 1, "RG", "Regular", "Core", "AICTE", "Bank", "O+", "9000000009", 0));

                var exp = new DataTable();
                foreach (string c in new[] { "EmployeeId", "SerialNo", "Organization", "Designation", "PeriodFrom", "PeriodTo", "TeachingExperience", "ResearchExperience",
                    "IndustryExperience", "Remarks" }) exp.Columns.Add(c);
                exp.Rows.Add(id, 0, "ABC College", "Lecturer", new DateTime(2004, 6, 1), new DateTime(2006, 9, 1), "1", "", "", "");
                Assert.Equal("", dal.UpdateEmployeeExperience(id, exp, 0));
                exp.Rows[0]["Organization"] = "XYZ College";
                exp.Rows[0]["SerialNo"] = 0;
                Assert.Equal("", dal.UpdateEmployeeExperience(id, exp, 0));
                var fam = new DataTable();
                foreach (string c in new[] { "EmployeeId", "SerialNo", "MemberName", "Relation", "DOB", "Occupation", "Phone" }) fam.Columns.Add(c);
                fam.Rows.Add(id, 0, "Sita", "Wife", new DateTime(1984, 3, 5), "Teacher", "");
                Assert.Equal("", dal.UpdateEmployeeFamilyDetails(id, fam, 0));

                DataSet ds = dal.GetEmployeeDetails(code);
                Assert.Equal(7, ds.Tables.Count);
                Assert.Equal("Ravi Kumar " + o.Sfx, ds.Tables[0].Rows[0]["EmployeeName"]);
                Assert.Equal("Desig" + o.Sfx, ds.Tables[0].Rows[0]["Designation"]);
                Assert.Equal("20-May-2008", ds.Tables[0].Rows[0]["DOM"]);
                Assert.Equal("B.Tech", ds.Tables[1].Rows[0]["DegreeQual"]);
                Assert.Equal("M.Tech", ds.Tables[2].Rows[0]["Qualification"]);
                Assert.Equal("NET", ds.Tables[3].Rows[0]["Qualification"]);
                Assert.Equal("AICTE", ds.Tables[5].Rows[0]["PayScale"]);
                DataTable x = dal.GetEmployeeExperienceDetails(code);
                Assert.Equal(new[] { "ABC College", "XYZ College" }, x.Rows.Cast<DataRow>().Select(r => r["Organization"].ToString()));
                Assert.Equal("2.03", x.Rows[0]["TeachingExperience"]);
                Assert.Equal("Sita", dal.GetEmployeeFamilyDetails(code).Rows[0]["MemberName"]);

                exp.Rows[0]["SerialNo"] = 2;
                exp.Rows[0]["Organization"] = "PQR College";
                Assert.Equal("", dal.UpdateEmployeeExperience(id, exp, 2));
                Assert.Equal("PQR College", Row(dal.GetEmployeeExperienceDetails(code), "SerialNo", 2)["Organization"]);
                Assert.Equal("", dal.DeleteEmployeeExperience(id, 1));
                Assert.Equal("", dal.DeleteEmployeeFamilyMember(id, 1));
                Assert.Single(dal.GetEmployeeExperienceDetails(code).Rows.Cast<DataRow>());
                Assert.Empty(dal.GetEmployeeFamilyDetails(code).Rows.Cast<DataRow>());

                DataRow p = dal.GetEmployeeProfile(code).Rows[0];
                Assert.Equal("M.Tech", p["PGQualifications"]);
                Assert.Equal("Department " + o.Sfx, p["DepartmentName"]);

                int twin;
                Assert.Equal("Data already existing", dal.InsertUpdateEmployee(0, 'T', "Twin", "TW", o.DesigId, o.DeptId, 'M', "", "", "", "", "", "", "", out twin, code,
                    "", "", "S", "", "", "", "", "", "", "", "", 0));
                Assert.Equal(0, twin);
            }
        }

        [Fact]
        public void StaffListsFollowDepartmentTypeAndResignationAndFeedTheDropDowns()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int t = o.Employee("Teacher " + o.Sfx);
                int n = o.Employee("Clerk " + o.Sfx, 'N');
                Assert.Equal(2, dal.GetEmployeesList(o.DeptId).Tables[0].Rows.Count);
                Assert.Equal(2, dal.GetEmployeesList(o.DeptId, o.DesigId).Tables[0].Rows.Count);
                Assert.Equal(n, Convert.ToInt32(dal.GetEmployeesList(o.DeptId, o.DesigId, 'N').Rows.Cast<DataRow>().Single()["EmployeeId"]));
                Assert.Equal(2, dal.GetEmployeesList(o.DeptId, 0, ' ').Rows.Count);
                Assert.Equal(t, Convert.ToInt32(dal.GetEmployeeList(o.DeptId, 'T').Rows.Cast<DataRow>().Single()["EmployeeId"]));
                Assert.Equal(2, dal.GetEmployeeList(o.DesigId).Rows.Count);
                Assert.Equal(2, dal.GetEmployeesByBranch(o.Cls.BranchId).Rows.Count);
                Assert.Contains(dal.GetEmployeesByType('N').Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["EmployeeId"]) == n);
                Assert.Contains(dal.GetEmployeesByType('T', true).Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r["EmployeeId"]) == t);
                Assert.Equal(t, Convert.ToInt32(dal.EmployeeSearch(o.DeptId, 0, "Teacher").Rows.Cast<DataRow>().Single()["EmployeeId"]));

                string box = new General().EmployeesListBox(o.DeptId, 50, "pick()");
                Assert.Contains("Teacher " + o.Sfx, box);
                Assert.Contains("title='" + o.Code("Clerk " + o.Sfx) + "'", box);

                Assert.Equal("", dal.DeleteEmployee(n, "R", "31-Mar-2024"));
                Assert.Single(dal.GetEmployeesList(o.DeptId).Tables[0].Rows.Cast<DataRow>());
                DataTable jntu = dal.GetEmployeesListJNTU(o.DeptId, 'A', 0, '-');
                Assert.Equal("R", Row(jntu, "employeeid", n)["emptype"]);
                Assert.Equal("31-Mar-2024", Row(jntu, "employeeid", n)["ResignDate"]);
                Assert.Single(dal.GetEmployeesListJNTU(o.DeptId, 'P', 0, 'T').Rows.Cast<DataRow>());
                string dd = General.LoadStaffDropDown(o.DeptId);
                int present = dd.IndexOf("Present Staff"), resigned = dd.IndexOf("Resigned/Retired Staff");
                Assert.InRange(dd.IndexOf("Teacher " + o.Sfx), present, resigned);
                Assert.True(dd.IndexOf("Clerk " + o.Sfx) > resigned);
            }
        }

        [Fact]
        public void EmployeeStillReferredToIsNotDeletedAndOthersAre()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int a = o.Employee("Busy " + o.Sfx), b = o.Employee("Free " + o.Sfx), c = o.Employee("Gone " + o.Sfx);
                Assert.Equal("", dal.InsertUpdateLoan(0, a, 10000, 0, "01-Jan-2024", "House", 1000, "Feb24", 10));
                Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteEmployee(a, "D", ""));
                Assert.Equal("", dal.DeleteEmployee(b, "D", ""));
                Assert.Equal("", dal.DeleteEmployees(c + ","));
                Assert.Equal(1, Part01Db.Int("select count(*) from tblEmployees where EmployeeId in (@p0,@p1,@p2)", a, b, c));
            }
        }

        [Fact]
        public void CoursesAssignedToStaffAreSavedListedAndRemoved()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int e = o.Employee("Coord " + o.Sfx);
                DataTable dt = dal.GetEmployeeAssignedCourses(0).Copy();
                var mine = new DataTable();
                foreach (string c in new[] { "SerialNo", "EmployeeId", "CourseId", "BranchId", "SemesterId" }) mine.Columns.Add(c, typeof(int));
                foreach (DataRow r in dt.Rows) mine.Rows.Add(r["SerialNo"], r["EmployeeId"], r["CourseId"], r["BranchId"], r["SemesterId"]);
                mine.Rows.Add(0, e, o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1);
                mine.Rows.Add(0, e, o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem2);
                Assert.Equal("", dal.SaveEmployeeAssignedCourse(mine));
                DataTable got = dal.GetEmployeeAssignedCourses(e);
                Assert.Equal(2, got.Rows.Count);
                Assert.Equal("Branch " + o.Sfx, got.Rows[0]["BranchName"]);
                Assert.Equal("", dal.DeleteAssignedCourse(got.Rows[0]["SerialNo"] + ","));
                Assert.Single(dal.GetEmployeeAssignedCourses(e).Rows.Cast<DataRow>());
            }
        }

        [Fact]
        public void DeductionAndAllowanceHeadsAndAnEmployeesAmountsAreKept()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int e = o.Employee("Paid " + o.Sfx);
                Assert.Equal("", dal.InsertUpdateDeductionHead('I', 0, "Ded " + o.Sfx));
                Assert.Equal("Data already existing", dal.InsertUpdateDeductionHead('I', 0, "Ded " + o.Sfx));
                int d = Convert.ToInt32(Row(dal.GetDeductionHeads(), "DeductionHead", "Ded " + o.Sfx)["DeductionId"]);
                Assert.Equal("", dal.InsertUpdateDeductionHead('U', d, "Deduction " + o.Sfx));
                var ded = new DataTable();
                foreach (string c in new[] { "EmployeeId", "DeductionId", "Amount" }) ded.Columns.Add(c);
                ded.Rows.Add(e, d, 500);
                Assert.Equal("", dal.InsertEmployeeDeductions(ded));
                ded.Rows[0]["Amount"] = 750;
                Assert.Equal("", dal.InsertEmployeeDeductions(ded));
                Assert.Equal(750m, Convert.ToDecimal(Row(dal.GetDeductionsByEmployee(e), "DeductionId", d)["Amount"]));
                Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteDeductionHead(d));

                Assert.Equal("", dal.InsertUpdateAllowancesHead('I', 0, "Alw " + o.Sfx));
                int a = Convert.ToInt32(Row(dal.GetAllowances(), "AllowanceName", "Alw " + o.Sfx)["AllowanceId"]);
                var alw = new DataTable();
                foreach (string c in new[] { "EmployeeId", "AllowanceId", "MonthName", "Amount" }) alw.Columns.Add(c);
                alw.Rows.Add(e, a, "Mar24", 1200);
                Assert.Equal("", dal.InsertEmployeeAllowances(alw));
                Assert.Equal(1200m, Convert.ToDecimal(Row(dal.GetAllowancesByEmployee(e, "Mar24"), "AllowanceId", a)["Amount"]));
                Assert.Equal(0m, Convert.ToDecimal(Row(dal.GetAllowancesByEmployee(e, "Apr24"), "AllowanceId", a)["Amount"]));

                Assert.Equal("", dal.InsertUpdateSalaryHead(0, "Basic", 20000, o.DesigId));
                Assert.Equal("Data already existing", dal.InsertUpdateSalaryHead(0, "Basic", 1, o.DesigId));
                DataSet slip = dal.GeneratePaySlip(o.DesigId, "Mar24");
                Assert.Equal(20450m, Convert.ToDecimal(Row(slip.Tables[0], "EmployeeId", e)["NetPay"]));
                Assert.Equal("Basic", slip.Tables[1].Rows[0]["SalaryHead"]);
                Assert.Equal(2, slip.Tables[2].Rows.Count + slip.Tables[3].Rows.Count);
                Part01Db.Exec("delete from tblSalaryDeductions where EmployeeId=@p0", e);
                Part01Db.Exec("delete from tblOtherAllowanceDetails where EmployeeId=@p0", e);
                Assert.Equal("", dal.DeleteDeductionHead(d));
                Assert.Equal("", dal.DeleteAllowanceHead(a));
                Assert.DoesNotContain(dal.GetAllowances().Rows.Cast<DataRow>(), r => r["AllowanceName"].ToString() == "Alw " + o.Sfx);
            }
        }

        [Fact]
        public void LoanIsGivenChangedAndItsInstalmentsListed()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int e = o.Employee("Loanee " + o.Sfx);
                Assert.Equal("", dal.InsertUpdateLoan(0, e, 10000, 0, "15-Jan-2024", "House", 3000, "Feb24", 4));
                int loan = Convert.ToInt32(dal.GetLoansList(e).Rows[0]["LoanId"]);
                Assert.Equal("", dal.InsertUpdateLoan(loan, e, 10000, 10, "15-Jan-2024", "House repair", 3000, "Feb24", 4));
                DataSet ds = dal.GetLoanDetails(loan);
                Assert.Equal("House repair", ds.Tables[0].Rows[0]["LoanPurpose"]);
                Assert.Equal(11000, Convert.ToInt32(ds.Tables[0].Rows[0]["TotalPayable"]));
                Assert.Equal(new[] { "Feb24", "Mar24", "Apr24", "May24" }, ds.Tables[1].Rows.Cast<DataRow>().Select(r => r["MonthName"].ToString()));
                Assert.Equal(2000, Convert.ToInt32(ds.Tables[1].Rows[3]["EMI"]));
                Assert.Contains(dal.GetLoansList(0).Rows.Cast<DataRow>(), r => Convert.ToInt32(r["LoanId"]) == loan);
            }
        }

        [Fact]
        public void LeaveRulesLeavesAndCompensationLeavesAreKept()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int e = o.Employee("Leaver " + o.Sfx);
                Assert.Equal("", dal.InsertUpdateLeaveRule(0, 12, 6, 10, 2, o.DesigId, 'T'));
                int rule = Convert.ToInt32(dal.GetLeaveRules('T', o.DesigId).Rows[0]["LeaveId"]);
                Assert.Equal("", dal.InsertUpdateLeaveRule(rule, 15, 6, 10, 2, o.DesigId, 'T'));
                Assert.Equal(15, Convert.ToInt32(Row(dal.GetLeaveRules('T'), "LeaveId", rule)["CasualLeaves"]));
                Assert.Equal("Data already existing", dal.InsertUpdateLeaveRule(0, 1, 1, 1, 1, o.DesigId, 'T'));

                int y = DateTime.Today.Year;
                Assert.Equal("", dal.InsertUpdateStaffLeave(0, e, 'C', "02-Jan-" + y, "04-Jan-" + y, "", 0));
                Assert.NotEqual("", dal.InsertUpdateStaffLeave(0, e, 'C', "03-Jan-" + y, "03-Jan-" + y, "", 0));
                Assert.Equal("", dal.InsertUpdateStaffLeave(0, e, 'P', "", "", DateTime.Today.ToString("dd-MMM-yyyy"), 60));
                int actual, used;
                DataTable cl = dal.GetEmployeeLeaves('C', e, o.DesigId, out actual, out used);
                Assert.Equal(15, actual);
                Assert.Equal(3, used);
                Assert.Equal("02-Jan-" + y, cl.Rows[0]["LeaveFrom"]);
                dal.GetEmployeeLeaves('P', e, 0, out actual, out used);
                Assert.Equal(2, actual);
                Assert.Equal(1, used);

                Assert.Equal("", dal.SaveEmployeeCompensationLeave(e, "14-Jan-2024"));
                Assert.Equal("Data already existing", dal.SaveEmployeeCompensationLeave(e, "14-Jan-2024"));
                DataTable comp = dal.GetEmployeeCompensationLeaves(e);
                Assert.Equal("14/01/2024", comp.Rows[0]["WorkedOn"]);
                Assert.Equal("", dal.DeleteEmployeeCompensationLeave(e, "14/01/2024"));
                Assert.Empty(dal.GetEmployeeCompensationLeaves(e).Rows.Cast<DataRow>());
            }
        }

        [Fact]
        public void MessagesReachListedStaffAndDepartmentsAndAreReadAndRemoved()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int from = o.Employee("Sender " + o.Sfx), to = o.Employee("Reader " + o.Sfx, 'T', 0);
                int dept = o.Employee("Member " + o.Sfx);
                Assert.Equal("", dal.InsertEmployeeMessages(from, "Meet " + o.Sfx, "At ten", to + ",", o.DeptId + ","));
                DataTable inbox = dal.GetEmployeeMessages(o.Code("Reader " + o.Sfx));
                Assert.Equal("Meet " + o.Sfx, inbox.Rows[0]["Subject"]);
                Assert.Equal("Sender " + o.Sfx, inbox.Rows[0]["SentBy"]);
                Assert.Single(dal.GetEmployeeMessages(o.Code("Member " + o.Sfx)).Rows.Cast<DataRow>());
                int msg = Convert.ToInt32(inbox.Rows[0]["MessageId"]);
                DataSet ds = dal.GetMessageDetails(msg, to);
                Assert.Equal("At ten", ds.Tables[0].Rows[0]["MessageDesc"]);
                Assert.Equal(3, ds.Tables[1].Rows.Count);
                Assert.Equal(1, Convert.ToInt32(dal.GetEmployeeMessages(o.Code("Reader " + o.Sfx)).Rows[0]["IsRead"]));
                Assert.Equal(3, dal.GetMessageDetails(msg).Tables[1].Rows.Count);
                Assert.Equal("", dal.DeleteEmployeeMessage(msg + ",", to));
                Assert.Empty(dal.GetEmployeeMessages(o.Code("Reader " + o.Sfx)).Rows.Cast<DataRow>());
                Assert.Single(dal.GetEmployeeMessages(o.Code("Member " + o.Sfx)).Rows.Cast<DataRow>());
            }
        }

        [Fact]
        public void LettersToParentsGoToTheListedStudentsOrTheWholeClass()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int s1 = o.Student("P1" + o.Sfx), s2 = o.Student("P2" + o.Sfx);
                Assert.Equal("", dal.InsertParentsCorrespondence("P1" + o.Sfx, 'L', "Fees", "Pay", o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1, "Father"));
                Assert.Equal("", dal.InsertParentsCorrespondence("", 'S', "Exams", "From Monday", o.Cls.CourseId, o.Cls.BranchId, o.Cls.Sem1, "Both"));
                Assert.Equal(2, Part01Db.Int("select count(*) from tblParentsCorrespondence where StudentId=@p0", s1));
                Assert.Equal(1, Part01Db.Int("select count(*) from tblParentsCorrespondence where StudentId=@p0", s2));
            }
        }

        [Fact]
        public void StaffPunchesAreRecordedAndReportedByDayAndLoginsListed()
        {
            WebRequest.Begin();
            using (var o = new Part09Office())
            {
                var dal = new CAPEmpDAL();
                int e = o.Employee("Punch " + o.Sfx);
                Assert.Equal("", dal.InsertStaffAttendance(o.Code("Punch " + o.Sfx)));
                Assert.NotEqual("", dal.InsertStaffAttendance("NOSUCH" + o.Sfx));
                Assert.Equal("", dal.StaffAttendanceException(e, "04-Mar-2024 09:05 AM", 'I'));
                Assert.Equal("", dal.StaffAttendanceException(e, "04-Mar-2024 04:40 PM", 'O'));
                var log = new DataTable();
                log.Columns.Add("USERID", typeof(int)); log.Columns.Add("CHECKTIME", typeof(DateTime)); log.Columns.Add("CHECKTYPE");
                log.Rows.Add(e, new DateTime(2024, 3, 5, 9, 0, 0), "I");
                log.Rows.Add(e, new DateTime(2024, 3, 5, 17, 0, 0), "O");
                Assert.Equal("", dal.InsertStaffAttendance(log, "delete from Checkinout where USERID=" + e + " and CHECKTIME>='2024-03-05' and CHECKTIME<'2024-03-06'"));
                Assert.Equal("", dal.InsertStaffAttendance(log, "delete from Checkinout where USERID=" + e + " and CHECKTIME>='2024-03-05' and CHECKTIME<'2024-03-06'"));
                DataTable rep = dal.GetStaffAttendanceReport(e, "01-Mar-2024", "31-Mar-2024");
                Assert.Equal(2, rep.Rows.Count);
                Assert.Equal("09:05 AM", rep.Rows[0]["InTime"]);
                Assert.Equal("04:40 PM", rep.Rows[0]["OutTime"]);
                Assert.Equal("08:00", rep.Rows[1]["WorkedHours"]);
                Assert.Equal(1, Part01Db.Int("select count(*) from Checkinout where USERID=@p0 and DATE(CHECKTIME)=CURDATE()", e));

                Part01Db.Exec("insert into tblLoginTimes (EmployeeId, LoginTime) values (@p0, '2024-03-04 10:00:00')", e);
                Assert.Single(dal.GetStaffLogins(0, "01-Mar-2024", "31-Mar-2024", e).Rows.Cast<DataRow>());
                Assert.Single(dal.GetStaffLogins(o.DeptId, "01-Mar-2024", "31-Mar-2024", 0).Rows.Cast<DataRow>());
                Assert.Empty(dal.GetStaffLogins(o.DeptId, "01-Apr-2024", "30-Apr-2024", 0).Rows.Cast<DataRow>());
            }
        }
    }
}
