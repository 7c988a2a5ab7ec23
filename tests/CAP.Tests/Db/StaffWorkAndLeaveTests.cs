/*
 * Database tests for CAPAdminDAL's staff assignments and responses, faculty leave requests through
 * HOD and principal approval, and substitute faculty for a period. Each test receives the shared
 * FacultyWorkEnv through the constructor and begins a WebRequest there. xUnit creates a new class
 * instance for every test, so each test starts its own request. The tested writes return "" on
 * success and a message otherwise, which the tests check with Equal, Contains or NotEqual.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Work given to staff and their responses; faculty leave requests, their approval and the classes others take meanwhile.</summary>
    [Collection("FacultyWork")]
    public class StaffWorkAndLeaveTests
    {
        /// <summary>
        /// The collection's shared environment, which supplies employees, their codes, subjects and
        /// the class's department.
        /// </summary>
        readonly FacultyWorkEnv f;
        public StaffWorkAndLeaveTests(FacultyWorkEnv f) { this.f = f; WebRequest.Begin(); }

        [Fact]
        public void WorkIsGivenToStaffAnsweredRemarkedAndClosed()
        {
            var dal = new CAPAdminDAL();
            int boss = f.Employee("Boss"), w1 = f.Employee("Worker1"), w2 = f.Employee("Worker2");
            string c1 = f.Code("Worker1"), c2 = f.Code("Worker2");
            int desig = TestDb.Int("select min(DesignationId) from tblDesignations");
            // The designation check runs only when a positive designation id is found.
            if (desig > 0)
            {
                TestDb.Exec("update tblEmployees set DesignationId=@p0 where EmployeeId=@p1", desig, w1);
                Assert.Single(TestDb.Rows(dal.showStaff(desig.ToString()), "EmployeeId", w1));
            }
            // One task is assigned to both workers through a comma-separated code list, with an
            // attachment.
            Assert.Equal("", dal.saveAssignments(c1 + "," + c2, "Prepare lab manual", boss, "manual.pdf"));
            int aid = TestDb.Int("select max(AssignmentNo) from tblStaffAssignments where AssignedBy=@p0", boss);
            // The max assignment number must be at least aid; otherwise the -1 fails the
            // comparison.
            Assert.Equal(aid, Convert.ToInt32(dal.getmaxassignmentnumber().Rows[0][0]) >= aid ? aid : -1);
            // With no code, the list has one row per assigned worker, so 2.
            Assert.Equal(2, TestDb.Rows(dal.showAssignments(null, boss), "AssignmentNo", aid).Length);
            Assert.Single(dal.showAssignments(c1, boss).Rows);
            Assert.Single(TestDb.Rows(dal.showSelfAssignments(w1), "AssignmentNo", aid));
            Assert.Equal("manual.pdf", dal.getAttachments(aid).Rows[0]["Attachments"]);
            Assert.Single(TestDb.Rows(dal.getAssignments(w1, "01-Jan-2000", "31-Dec-2099"), "AssignmentNo", aid));

            // The response id is taken as the current maximum plus one before saving.
            int rid = Convert.ToInt32(dal.getMaxResponseID().Rows[0][0]) + 1;
            Assert.Equal("", dal.saveResponse(rid, w1, aid, "Half done", "draft.doc"));
            Assert.Equal("draft.doc", dal.getResponseAttachments(rid).Rows[0]["Attachments"]);
            Assert.Equal("Half done", dal.showResponses(aid, w1).Tables[1].Rows[0]["Response"]);
            Assert.Equal("", dal.saveAssignerRemarks(aid, c1, "Finish by Friday"));
            DataSet resp = dal.getResponses(aid, c1);
            Assert.Equal("Half done", resp.Tables[0].Rows[0]["Response"]);
            Assert.Equal("Finish by Friday", resp.Tables[1].Rows[0]["Remarks"]);
            // Marks w1's assignment completed; changeStatus does the same for w2, giving 2
            // completed rows in the report.
            Assert.Equal("", dal.ModifyStatus(c1, aid));
            Assert.Equal("Completed", TestDb.Rows(dal.showAssignedStaff(aid), "EmployeeId", w1)[0]["StatusName"]);
            Assert.Equal("", dal.changeStatus(aid.ToString(), c2));
            Assert.Equal(2, TestDb.Rows(dal.getAssignmentsReport(boss, 0, f.Cls.DepartmentId), "Status", "Completed").Length);

            // w1 has a response, so his assignment cannot be removed; w2 has none.
            Assert.Contains("Can't be deleted", dal.deleteAssignedStaff(c1, aid));
            Assert.Equal("", dal.deleteAssignedStaff(c2, aid));
            Assert.Single(dal.showAssignedStaff(aid).Rows);
            // The assignment cannot be deleted while any response exists; once the response row is
            // removed, the delete succeeds.
            Assert.Contains("Can't be deleted", dal.deleteAssignments(aid.ToString(), null));
            TestDb.Exec("delete from tblStaffResponses where ResponseId=@p0", rid);
            Assert.Equal("", dal.deleteAssignments(aid.ToString(), null));
            Assert.Empty(dal.showAssignedStaff(aid).Rows);
        }

        [Fact]
        public void LeaveRequestsAreCheckedRecommendedApprovedAndCancelled()
        {
            var dal = new CAPAdminDAL();
            int hod = f.Employee("Hod"), fac = f.Employee("Faculty"), sub = f.Employee("Substitute"), princ = f.Employee("Principal", 0);
            // Setting the department head routes the requests to hod.
            TestDb.Exec("update tblDepartments set HeadOfEmployee=@p0 where DepartmentId=@p1", hod, f.Cls.DepartmentId);
            int subject = f.Subject("LV1", f.Cls.Sem1);
            Assert.Equal("", dal.saveRequest(1, fac, "10-Jun-2031", "12-Jun-2031", "Y", "Y", "Family function", ""));
            // The range from the 12th to the 13th overlaps the saved leave from the 10th to the
            // 12th.
            Assert.Contains("Duplicate", dal.saveRequest(1, fac, "12-Jun-2031", "13-Jun-2031", "Y", "Y", "Again", ""));
            int slno, result;
            // A range inside the saved leave gives result 1 and that leave's SlNo; a free range
            // gives 0.
            dal.checkLeave(fac, 1, "11-Jun-2031", "11-Jun-2031", "Y", "N", out slno, out result);
            Assert.Equal(1, result);
            int id = TestDb.Int("select SlNo from tblLeaveRequests where EmployeeId=@p0", fac);
            Assert.Equal(id, slno);
            dal.checkLeave(fac, 1, "20-Jun-2031", "21-Jun-2031", "Y", "Y", out slno, out result);
            Assert.Equal(0, result);
            dal.saveAttachments(id, "letter.pdf");

            // Two periods, 1 and 2, with the same substitute and subject.
            Assert.Equal("", dal.saveSubstitureRequest(sub + "," + sub, "1,2", subject + "," + subject, "11-Jun-2031", null, fac, "1,1"));
            DataTable asked = dal.showSubstituteRequests(sub);
            Assert.Equal(2, asked.Rows.Count);
            // Accepting one request leaves one pending, yet both remain as class adjustments.
            Assert.Equal("", dal.acceptRequest(Convert.ToInt32(asked.Rows[0]["Id"]), subject));
            Assert.Single(dal.showSubstituteRequests(sub).Rows);
            Assert.Equal(2, dal.showClassAdjustments(id).Tables[1].Rows.Count);
            Assert.Equal(2, dal.showSubstituteRequests(hod, "01-Jun-2031", "30-Jun-2031", f.Cls.DepartmentId, fac).Tables[0].Rows.Count);

            char level;
            // The HOD sees the attachment at level 'H'; the faculty member calling with "S" gets
            // '-'.
            Assert.Equal("letter.pdf", dal.getLeaveDetails(hod, id, "H", out level).Rows[0]["Attachments"]);
            Assert.Equal('H', level);
            dal.getLeaveDetails(fac, id, "S", out level);
            Assert.Equal('-', level);
            DataSet waiting = dal.getFacultyRequests(hod);
            Assert.Single(TestDb.Rows(waiting.Tables[0], "SlNo", id));
            // The HOD's pending data holds the request and its two substitutions.
            Assert.Equal(2, TestDb.Rows(waiting.Tables[1], "SlNo", id).Length);
            // HOD approval sets the status to Recommended and moves the request from hod's list to
            // the principal's.
            Assert.Equal("", dal.saveHODRemarks(hod, id.ToString(), "Classes arranged", "Approved"));
            Assert.Equal("Recommended", TestDb.Scalar("select Status from tblLeaveRequests where SlNo=@p0", id));
            Assert.Empty(TestDb.Rows(dal.getFacultyRequests(hod).Tables[0], "SlNo", id));
            Assert.Single(TestDb.Rows(dal.getFacultyRequests(princ).Tables[0], "SlNo", id));
            Assert.Equal("", dal.approveFacultyRequest(id, 'P'));
            // A second principal approval is refused.
            Assert.NotEqual("", dal.approveFacultyRequest(id, 'P'));
            Assert.Single(TestDb.Rows(dal.showApprovedLeaves(fac), "SlNo", id));
            Assert.Equal("Approved", TestDb.Rows(dal.showStaffLeaves(hod, "01-Jun-2031", "30-Jun-2031", f.Cls.DepartmentId, -1, 3).Tables[0], "SlNo", id)[0]["Status"]);
            Assert.Single(TestDb.Rows(dal.showEmployeeLeaves(fac, "01-Jun-2031", "30-Jun-2031"), "SlNo", id));
            Assert.Single(TestDb.Rows(dal.showLeaves(fac), "SlNo", id));

            // Cancelling an approved leave sets its status to Cancelled.
            Assert.Equal("", dal.cancelApprovedLeave(id));
            Assert.Equal("Cancelled", TestDb.Scalar("select Status from tblLeaveRequests where SlNo=@p0", id));
            Assert.Equal("", dal.saveRequest(2, fac, "12-Jun-2031", "12-Jun-2031", "Y", "N", "Again", ""));
            int id2 = TestDb.Int("select max(SlNo) from tblLeaveRequests where EmployeeId=@p0", fac);
            Assert.Equal("", dal.saveHODComments(id2.ToString(), "Not now", "Rejected", 'H'));
            Assert.Equal("Rejected", TestDb.Scalar("select Status from tblLeaveRequests where SlNo=@p0", id2));
            Assert.Equal("", dal.saveRequest(3, fac, "14-Jun-2031", "14-Jun-2031", "Y", "N", "Third", ""));
            int id3 = TestDb.Int("select max(SlNo) from tblLeaveRequests where EmployeeId=@p0", fac);
            Assert.Equal("", dal.approveFacultyRequest(id3, 'P'));
            // From the list, only the approved id3 is cancelled; the rejected id2 keeps its
            // status.
            Assert.Equal("", dal.cancelApprovedLeaves(id3 + "," + id2));
            Assert.Equal("Cancelled", TestDb.Scalar("select Status from tblLeaveRequests where SlNo=@p0", id3));
            Assert.Equal("Rejected", TestDb.Scalar("select Status from tblLeaveRequests where SlNo=@p0", id2));
            Assert.Equal("", dal.saveRequest(3, fac, "15-Jun-2031", "15-Jun-2031", "Y", "N", "Fourth", ""));
            id3 = TestDb.Int("select max(SlNo) from tblLeaveRequests where EmployeeId=@p0", fac);
            // Cancelling a request that was never approved deletes its row.
            Assert.Equal("", dal.cancelLeave(id3));
            Assert.Equal(0, TestDb.Int("select count(*) from tblLeaveRequests where SlNo=@p0", id3));
        }

        [Fact]
        public void AnAbsentFacultysPeriodIsGivenToAFreeOne()
        {
            var dal = new CAPAdminDAL();
            int absent = f.Employee("Absent"), free = f.Employee("Free"), s1 = f.Subject("AD1", f.Cls.Sem1), s2 = f.Subject("AD2", f.Cls.Sem1);
            // s1 and s2 are in the same semester, and each lists the other.
            Assert.Single(TestDb.Rows(dal.fillSubjects(s1), "SubjectId", s2));
            Assert.Single(TestDb.Rows(dal.getSubjects(s2), "SubjectId", s1));
            // free is available for period 3 before the substitution.
            Assert.Single(TestDb.Rows(dal.showStaff(0, 3, f.Cls.DepartmentId), "EmployeeId", free));
            Assert.Equal("", dal.saveSubstituteFaculty(3, f.Code("Absent"), free, s1, s2, 0));
            // The same substitution again is refused as a duplicate.
            Assert.Contains("Duplicate", dal.saveSubstituteFaculty(3, f.Code("Absent"), free, s1, s2, 0));
            DataTable adj = dal.showAdjustedStaff(s1, 3);
            Assert.Equal(free, Convert.ToInt32(adj.Rows[0]["EmployeeId"]));
            // Once substituted, free is no longer available for that period.
            Assert.Empty(TestDb.Rows(dal.showStaff(0, 3, f.Cls.DepartmentId), "EmployeeId", free));
            Assert.Single(TestDb.Rows(dal.getFacultyAbsentees(free).Tables[1], "EmployeeId", free));
            // Passing the record's SNo updates it to period 4, so period 3 then has no
            // substitution.
            Assert.Equal("", dal.saveSubstituteFaculty(4, f.Code("Absent"), free, s1, s2, Convert.ToInt32(adj.Rows[0]["SNo"])));
            Assert.Empty(dal.showAdjustedStaff(s1, 3).Rows);
        }
    }
}
