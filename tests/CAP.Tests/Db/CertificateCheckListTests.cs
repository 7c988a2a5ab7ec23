/*
 * Tests the certificate list and the student and employee check lists through CAPAdminDAL and
 * General against the test database. Each test makes its own certificate, named with the shared
 * CourseBranch suffix, and takes its CId back through the Certificate helper. It then saves, reads
 * and deletes check-list rows that refer to that CId. Each finally block deletes the rows that
 * refer to the certificate before the certificate and any employee.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    [Collection("SharedCourse")]
    public class CertificateCheckListTests
    {
        readonly CourseBranch c;
        /// <summary>
        /// The fixture comes from the "SharedCourse" collection, and WebRequest.Begin runs before
        /// any DAL call in every test, because xUnit builds a new instance for each test.
        /// </summary>
        public CertificateCheckListTests(CourseBranch c) { this.c = c; WebRequest.Begin(); }

        /// <summary>
        /// An Id of 0 makes InsertUpdateCertificate insert, and "" means no error; the CId is then
        /// read back by name, so names must be unique, which the suffix gives.
        /// </summary>
        static int Certificate(string name, char type)
        {
            Assert.Equal("", new CAPAdminDAL().InsertUpdateCertificate(0, name, type));
            return Int("select CId from tblCertificates where CName=@p0", name);
        }

        [Fact]
        public void CertificatesAreKeptAndOneInUseStays()
        {
            var dal = new CAPAdminDAL();
            string name = "Cert " + c.Sfx;
            int cid = Certificate(name, 'S');
            try
            {
                Assert.Equal(Dup, dal.InsertUpdateCertificate(0, name, 'S'));
                // Passing the existing CId updates the row in place, changing the name and the
                // type from 'S' to 'B'.
                Assert.Equal("", dal.InsertUpdateCertificate(cid, name + "X", 'B'));
                Assert.True(Has(dal.GetCertificates(), "CName", name + "X"));
                // For 'E', the now 'B' certificate is expected when the second argument is true
                // and not when it is false.
                Assert.True(Has(dal.GetCertificates('E', true), "CId", cid));
                Assert.False(Has(dal.GetCertificates('E', false), "CId", cid));
                Assert.True(Has(dal.GetCertificateTypes(), "fullname", "Original"));
                int id = c.Admit("CL" + c.Sfx, "Listed " + c.Sfx);
                // A check-list row that refers to the certificate is what makes the next delete
                // answer InUse.
                Exec("insert into tblCheckList (StudentId, CId) values (@p0, @p1)", id, cid);
                Assert.Equal(InUse, dal.DeleteCertificate(cid));
                // Once that row is gone, the delete succeeds; the finally block repeats it in case
                // an assert failed earlier.
                Exec("delete from tblCheckList where CId=@p0", cid);
                Assert.Equal("", dal.DeleteCertificate(cid));
                Assert.False(Has(dal.GetCertificates(), "CId", cid));
            }
            finally { Exec("delete from tblCheckList where CId=@p0", cid); Exec("delete from tblCertificates where CId=@p0", cid); }
        }

        [Fact]
        public void StudentCheckListIsSavedAndReported()
        {
            var dal = new CAPAdminDAL();
            int cid = Certificate("SSC Memo " + c.Sfx, 'S');
            try
            {
                string roll = "CM" + c.Sfx;
                int id = c.Admit(roll, "Checked " + c.Sfx);
                string err;
                DataSet ds = dal.ShowStudentCheckList(roll, out err);
                Assert.Equal("", err);
                // Before anything is saved, the student still has a row for the certificate, with
                // SStatus "N".
                Assert.Equal("N", Row(ds.Tables[1], "CId", cid)["SStatus"]);
                var list = Tbl("StudentId:i,CId:i,OriginalZerox,DOS", id, cid, "O", "01-Aug-2023");
                var originals = Tbl("SerialNo:i,StudentId:i,CId:i,TransactionType,TransactionDate,Remarks", 0, id, cid, "R", "02-Aug-2024", "for a visa");
                // Student and certificate ids go in as comma-terminated lists, such as "57," for
                // id 57.
                Assert.Equal("", dal.SaveStudentCheckList(id + ",", cid + ",", list, originals));
                DataRow row = Row(dal.ShowStudentCheckList(roll, out err).Tables[1], "CId", cid);
                Assert.Equal("Y", row["SStatus"]);
                // LastTransaction takes the "R" TransactionType of the originals row saved above.
                Assert.Equal("R", row["LastTransaction"]);
                DataSet rep = dal.ShowStudentsCheckList(c.BranchId, c.Sem1, 2023);
                Assert.Contains(rep.Tables[2].All(), r => I(r["StudentId"]) == id && I(r["CId"]) == cid);
                Assert.Equal("for a visa", dal.ShowStudentCheckList_Originals(roll).Rows[0]["Remarks"]);
                // Only err is checked here; an unknown roll number gives a message that starts
                // with "Invalid Roll No".
                dal.ShowStudentCheckList("NOSUCH" + c.Sfx, out err);
                Assert.StartsWith("Invalid Roll No", err);
            }
            finally
            {
                // The transactions go first, then the check list, and then the certificate they
                // refer to.
                Exec("delete from tblCheckListOriginalsTransactions where CId=@p0", cid);
                Exec("delete from tblCheckList where CId=@p0", cid);
                Exec("delete from tblCertificates where CId=@p0", cid);
            }
        }

        [Fact]
        public void EmployeeCheckListIsSavedAndLoaded()
        {
            var dal = new CAPAdminDAL();
            string code = "E" + c.Sfx, cname = "Experience Letter " + c.Sfx;
            Exec("insert into tblEmployees (EmployeeCode, EmployeeName, DepartmentId) values (@p0, @p1, @p2)", code, "Staff " + c.Sfx, c.DepartmentId);
            int emp = Int("select EmployeeId from tblEmployees where EmployeeCode=@p0", code);
            int cid = Certificate(cname, 'E');
            try
            {
                var gen = new General();
                // Before a save, the HTML has the employee, the certificate and a Save button.
                string html = gen.LoadEmployeeCheckList(emp, true);
                Assert.Contains("Staff " + c.Sfx, html);
                Assert.Contains(cname, html);
                Assert.Contains("value='Save'", html);
                // The arrays are parallel, with one entry per certificate; the date "05/01/2024"
                // is read day first.
                Assert.Equal("", gen.EmployeeCheckListSave(emp, new[] { cid }, new[] { "05/01/2024" }, new[] { "O" }, "", new[] { cname }, new[] { "" }, new[] { "N" }));
                html = gen.LoadEmployeeCheckList(emp, true);
                Assert.Contains("value='" + cid + "' checked='checked'", html);
                // Traced: "05/01/2024" comes back as 05-Jan-2024, and the button now reads Update.
                Assert.Contains("value='05-Jan-2024'", html);
                Assert.Contains("value='Update'", html);
                string err;
                Assert.Equal("Y", Row(dal.ShowEmployeeCheckList(code, out err).Tables[1], "CId", cid)["SStatus"]);
                // This overload takes a department id and returns a report whose Tables[2] lists
                // the employees.
                DataSet rep = dal.ShowEmployeeCheckList(c.DepartmentId);
                Assert.True(Has(rep.Tables[2], "EmployeeId", emp));
                Assert.Equal("", dal.DeleteStaffCertificates(emp));
                Assert.Equal("N", Row(dal.ShowEmployeeCheckList(emp, out err).Tables[1], "CId", cid)["SStatus"]);
            }
            finally
            {
                Exec("delete from tblEmpCheckList where EmployeeId=@p0", emp);
                Exec("delete from tblCertificates where CId=@p0", cid);
                Exec("delete from tblEmployees where EmployeeId=@p0", emp);
            }
        }
    }
}
