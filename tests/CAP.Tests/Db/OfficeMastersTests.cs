/*
 * Integration tests drive CAPAdminDAL against a shared database fixture, covering government
 * scholarship receipts, leave types, user levels and screen permissions. Each test creates rows
 * whose names carry the fixture's suffix. It then checks insert, duplicate rejection, reads,
 * update and delete, and clears leftovers in finally blocks so a failed assertion leaves no data
 * behind. The DAL write methods used here report success as an empty string.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Government scholarship receipts, kinds of staff leave, user levels and their permissions.</summary>
    [Collection("DepartmentRecords")]
    public class OfficeMastersTests
    {
        readonly DepartmentRecordsEnv f;
        /// <summary>
        /// xUnit builds a new instance per test, so WebRequest.Begin() runs before each test.
        /// </summary>
        public OfficeMastersTests(DepartmentRecordsEnv f) { this.f = f; WebRequest.Begin(); }

        [Fact]
        public void GovernmentReceiptsAreTakenShownAndRemoved()
        {
            var dal = new CAPAdminDAL();
            int s1 = f.Student("G1"), s2 = f.Student("G2");
            string refNo = "PR" + f.Sfx;
            // Two detail rows for one year and revenue id: 30000 + 20000 = 50000, the header
            // amount passed in the insert below.
            var rows = TestDb.Tbl("SerialNo:i,StudentId:i,YearId:i,RevenueId:i,Amount:d", 0, s1, f.Cls.Year1, 1, 30000.0, 0, s2, f.Cls.Year1, 1, 20000.0);
            Assert.Equal("", dal.InsertGovtReceipts(0, "05-Mar-2024", 50000, refNo, rows, "DD1", "01-Mar-2024", "SBI", 'F', 1));
            try
            {
                // A second insert with the same reference number is rejected with a "Duplicate"
                // message, even with a different amount; Clone() gives a table with the same
                // columns but no rows.
                Assert.Contains("Duplicate", dal.InsertGovtReceipts(0, "05-Mar-2024", 1, refNo, rows.Clone(), "DD1", "01-Mar-2024", "SBI", 'F', 1));
                // Single() fails unless exactly one header row matches refNo; NoOfStudents
                // reflects the two detail rows.
                DataRow r = dal.GetGovtReceipts(refNo, "").Rows.Cast<DataRow>().Single();
                int serial = Convert.ToInt32(r["SerialNo"]);
                Assert.Equal(2, Convert.ToInt32(r["NoOfStudents"]));
                Assert.Single(TestDb.Rows(dal.GetProceedingsList("05-Mar-2024", "05-Mar-2024"), "SerialNo", serial));
                Assert.Equal(2, dal.GetGovtReceiptDetails(serial, true).Rows.Count);
                Assert.Equal(2, dal.ShowGovtReceiptsReport(refNo).Rows.Count);
                // The update gets an empty detail table (Clone), yet one detail row is still
                // expected after one student is deleted, so both details survive this call.
                Assert.Equal("", dal.UpdateGovtReceipts(serial, "06-Mar-2024", 50000, refNo, "DD2", "01-Mar-2024", "SBI", "", rows.Clone(), 1));
                // The date filter takes "06/03/2024" while writes take "06-Mar-2024"; the match is
                // narrowed to this serial because other receipts may share the date.
                Assert.Equal("DD2", dal.GetGovtReceipts("", "06/03/2024").Rows.Cast<DataRow>().Single(x => x["SerialNo"].ToString() == serial.ToString())["DDNo"]);
                Assert.Equal("", dal.DeleteGovtStudentReceipt(serial, s1, false, f.Cls.Year1, 1));
                Assert.Single(dal.GetGovtReceiptDetails(serial).Rows);
                Assert.Equal("", dal.DeleteGovtReceipt(serial));
                Assert.Empty(dal.GetGovtReceipts(refNo, "").Rows);
                // Deleting the header also leaves no detail rows for its serial.
                Assert.Equal(0, TestDb.Int("select count(*) from tblGovtReceiptDetails where SerialNo=@p0", serial));
            }
            finally { TestDb.Exec("delete from tblGovtReceipts where RefNo=@p0", refNo); }
        }

        [Fact]
        public void LeaveTypesAndUserLevelsAreKept()
        {
            var dal = new CAPAdminDAL();
            string ln = "Leave " + f.Sfx, sn = "L" + f.Sfx;
            // 'I' inserts and 'U' updates by id; the numeric argument is read back later as
            // HODLimit.
            Assert.Equal("", dal.InsertUpdateLeaveType('I', 0, ln, sn, 2, 'A', 'N', 'Y', 'N'));
            int lid = TestDb.Int("select LId from tblLeaveTypes where LName=@p0", ln);
            try
            {
                // Reusing the leave name with a different short name still returns TestDb.Dup.
                Assert.Equal(TestDb.Dup, dal.InsertUpdateLeaveType('I', 0, ln, sn + "x", 2, 'A', 'N', 'Y', 'N'));
                Assert.Equal("", dal.InsertUpdateLeaveType('U', lid, ln, sn, 3, 'A', 'N', 'Y', 'Y'));
                Assert.Equal(3, Convert.ToInt32(dal.GetLeaveTypes(lid).Rows.Cast<DataRow>().Single()["HODLimit"]));
                Assert.Equal("", dal.DeleteLeaveType(lid));
                Assert.Empty(dal.GetLeaveTypes(lid).Rows);
            }
            finally { TestDb.Exec("delete from tblLeaveTypes where LId=@p0", lid); }

            string level = "Lv" + f.Sfx, module = "Mod " + f.Sfx;
            Assert.Equal("", dal.InsertUserLevel(0, level));
            int lv = TestDb.Int("select LevelId from tblUserLevels where LevelName=@p0", level);
            TestDb.Exec("insert into tblModules (ModuleName) values (@p0)", module);
            int mid = TestDb.Int("select ModuleId from tblModules where ModuleName=@p0", module);
            try
            {
                Assert.Equal(TestDb.Dup, dal.InsertUserLevel(0, level));
                // The link page carries the suffix so the screen name "Screen" can repeat across
                // runs.
                TestDb.Exec("insert into tblScreens (ModuleId, ScreenName, LinkPage) values (@p0, 'Screen', @p1)", mid, "p8" + f.Sfx + ".aspx");
                int sid = Convert.ToInt32(dal.GetScreensByModule(mid).Rows[0]["ScreenId"]);
                Assert.Single(TestDb.Rows(dal.GetModules(), "ModuleId", mid));
                // One permission row: add allowed, edit and delete off.
                var perm = TestDb.Tbl("LevelId:i,ScreenId:i,IsAdd:i,IsEdit:i,IsDelete:i", lv, sid, 1, 0, 0);
                Assert.Equal("", dal.InsertUserLevelsAndPermissions(lv, level, mid, perm));
                // Saving the same permissions twice still succeeds, and IsEdit then reads 0 as a
                // single value.
                Assert.Equal("", dal.InsertUserLevelsAndPermissions(lv, level, mid, perm));
                Assert.Equal(0, TestDb.Int("select IsEdit from tblUserLevelPermissions where LevelId=@p0 and ScreenId=@p1", lv, sid));
                Assert.Equal("", dal.DeleteUserLevel(lv));
                Assert.Equal(0, TestDb.Int("select count(*) from tblUserLevels where LevelId=@p0", lv));
            }
            finally
            {
                TestDb.Exec("delete from tblUserLevels where LevelId=@p0", lv);
                // Screens are removed before their module because they reference its ModuleId.
                TestDb.Exec("delete from tblScreens where ModuleId=@p0", mid);
                TestDb.Exec("delete from tblModules where ModuleId=@p0", mid);
            }
        }
    }
}
