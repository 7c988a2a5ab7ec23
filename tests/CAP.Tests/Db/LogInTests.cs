/*
 * Checks log-in and user administration in the admin data layer against the seeded test database.
 * It covers the seeded administrator and refused passwords, and creating, listing, replacing and
 * removing staff log-ins. It also covers student and parent passwords, the management credentials,
 * the seeded SMS gateway row, and the screen permissions behind a user level. Names are made
 * unique with TestDb.Suffix and the fixture tag, so repeated runs do not collide, and the
 * permissions test removes its level and user in a finally block.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>
    /// Uses the taught-class fixture for its students, roll numbers, branch and tag.
    /// </summary>
    public class LogInTests : IClassFixture<TaughtClass>
    {
        readonly TaughtClass c;
        public LogInTests(TaughtClass c) { this.c = c; }

        [Fact]
        public void TheSeededAdministratorLogsInAndAWrongPasswordIsRefused()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            DataTable dt;
            // An empty string means success; the data table is filled with the user's row.
            Assert.Equal("", dal.CheckLogIn("admin", "admin", out dt));
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["UserId"]));
            Assert.Equal(1, Convert.ToInt32(dt.Rows[0]["LevelId"]));
            Assert.True(Convert.ToInt32(dt.Rows[0]["DepartmentId"]) > 0);
            Assert.Equal("Administrator", dt.Rows[0]["LevelName"]);

            // The password check is case-sensitive: "Admin" is refused and the table comes back
            // empty.
            Assert.Contains("Invalid user name or password", dal.CheckLogIn("admin", "Admin", out dt));
            Assert.Equal(0, dt.Rows.Count);
        }

        [Fact]
        public void UsersArePutInListedChangedAndRemoved()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string tag = TestDb.Suffix();
            // Two employees share the tag so that both can be found by a search on it.
            int emp = TaughtClass.Employee("P3 User " + c.Tag + tag), other = TaughtClass.Employee("P3 Other " + c.Tag + tag);
            Assert.Contains(dal.GetUserLevels().All(), r => r["LevelName"].ToString() == "Faculty");

            // Gives the employee a log-in at level 4 with a tagged user name.
            Assert.Equal("", dal.UpdateUserPassword(emp, "pw" + tag, 4, "u" + tag));
            DataTable dt;
            Assert.Equal("", dal.CheckLogIn("u" + tag, "pw" + tag, out dt));
            Assert.Equal(emp, Convert.ToInt32(dt.Rows[0]["UserId"]));
            Assert.Equal(4, Convert.ToInt32(dt.Rows[0]["LevelId"]));

            // Searching with true and the full name returns a single employee together with the
            // user name set above.
            var users = dal.GetEmployeesWithLevels(true, 'T', "P3 User " + c.Tag + tag, 0);
            Assert.Equal("u" + tag, Assert.Single(users.All())["UserName"]);
            // With false, both tagged employees are listed, even though only one of them has a
            // log-in yet.
            Assert.Equal(2, dal.GetEmployeesWithLevels(false, 'T', tag, 0).Rows.Count);
            // A user name already taken by another employee is refused with this exact message.
            Assert.Equal("Duplicate data not allowed..", dal.UpdateUserPassword(other, "x", 4, "u" + tag));

            // the users screen hands both employees' log-ins over at once (EmployeeId, UserName, Password, LevelId)
            var table = new DataTable();
            table.Columns.Add("EmployeeId", typeof(int)); table.Columns.Add("UserName"); table.Columns.Add("Password"); table.Columns.Add("LevelId", typeof(int));
            table.Rows.Add(emp, "u" + tag, "new" + tag, 3);
            table.Rows.Add(other, "o" + tag, "o" + tag, 5);
            // The second argument lists the employees being saved; both rows apply, so the first
            // employee's password and level are replaced and the second gets a log-in.
            Assert.Equal("", dal.InsertUser(table, emp + "," + other));
            Assert.Equal("", dal.CheckLogIn("u" + tag, "new" + tag, out dt));
            Assert.Equal(3, Convert.ToInt32(dt.Rows[0]["LevelId"]));
            // Both tagged employees now have log-ins and are listed with true.
            Assert.Equal(2, dal.GetEmployeesWithLevels(true, 'A', tag, 0).Rows.Count);

            // ChangePassword checks the old password first and reports a mismatch in its message.
            Assert.Contains("Old password is wrong", dal.ChangePassword("u" + tag, "wrong", "x", 'E'));
            Assert.Equal("", dal.ChangePassword("u" + tag, "new" + tag, "third" + tag, 'E'));
            Assert.Equal("", dal.CheckLogIn("u" + tag, "third" + tag, out dt));

            Assert.Equal("", dal.DeleteUser(emp));
            // After DeleteUser the old credentials no longer log in.
            Assert.NotEqual("", dal.CheckLogIn("u" + tag, "third" + tag, out dt));
            // Only the second employee is still listed with true.
            Assert.Single(dal.GetEmployeesWithLevels(true, 'T', tag, 0).All());
        }

        [Fact]
        public void StudentsAndParentsLogInWithTheirOwnPasswords()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            int student = c.StudentIds[0];
            string roll = c.RollNos[0], tag = TestDb.Suffix();
            string err;
            // Resetting sets a password that the student ('S') and parent ('P') log-ins both
            // accept.
            Assert.Equal("", dal.ResetStudentPassword(student, "s" + tag));
            var dt = dal.CheckStudentLogIn(roll, "s" + tag, out err, 'S');
            Assert.Equal("", err);
            Assert.Equal(student, Convert.ToInt32(dt.Rows[0]["UserId"]));
            Assert.Equal(c.BranchId, Convert.ToInt32(dt.Rows[0]["BranchId"]));
            Assert.Equal(1, dal.CheckStudentLogIn(roll, "s" + tag, out err, 'P').Rows.Count);

            // Changing the parent's password leaves the student's alone, so the new password works
            // for 'P' and is refused for 'S'.
            Assert.Equal("", dal.ChangePassword(roll, "s" + tag, "p" + tag, 'P'));
            Assert.Equal(1, dal.CheckStudentLogIn(roll, "p" + tag, out err, 'P').Rows.Count);
            Assert.Equal(0, dal.CheckStudentLogIn(roll, "p" + tag, out err, 'S').Rows.Count);
            Assert.Contains("Invalid roll number or password", err);
            // A reset gives the student a working password again.
            Assert.Equal("", dal.ResetStudentPassword(student, "r" + tag));
            Assert.Equal(1, dal.CheckStudentLogIn(roll, "r" + tag, out err, 'S').Rows.Count);
            Assert.Contains("Old password is wrong", dal.ChangePassword(roll, "bad", "x", 'S'));
        }

        [Fact]
        public void ManagementCredentialsAreKeptAndChecked()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string tag = TestDb.Suffix();
            // Stores the management log-in id and password that CheckChairmanCredentials later
            // accepts.
            Assert.Equal("", dal.UpdateChairmanCredentials("ch" + tag, "pw" + tag));
            Assert.Equal("ch" + tag, dal.GetChairmanCredentials().Rows[0]["LoginId"]);
            Assert.Equal("", dal.CheckChairmanCredentials("ch" + tag, "pw" + tag));
            Assert.Contains("Invalid login id or password", dal.CheckChairmanCredentials("ch" + tag, "no"));
        }

        [Fact]
        public void TheSmsGatewaySettingsComeFromTheSeed()
        {
            WebRequest.Begin();
            var dt = new CAPAdminDAL().GetSMSDetails();
            Assert.Equal(1, dt.Rows.Count);
            foreach (var col in new[] { "smsurl", "uidparamname", "uidparamvalue", "pwdparamname", "pwdparamvalue", "sidparamname", "sidparamvalue", "mobileparamname", "msgparamname", "otherparams", "balancelink" })
                Assert.True(dt.Columns.Contains(col), col);
            // The seeded gateway URL points at a local host and port.
            Assert.StartsWith("localhost:", dt.Rows[0]["smsurl"].ToString());
        }

        [Fact]
        public void ScreensFollowTheUsersLevelAndTheAdministratorSeesThemAll()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string tag = TestDb.Suffix();
            // the seeded Staff module and its screens; a new level is given two of them as the permissions screen hands them over
            DataRow leave = dal.GetScreenDetailsByLinkPage("LeaveRequest.aspx").Rows[0];
            int module = Convert.ToInt32(leave["ModuleId"]), open = Convert.ToInt32(leave["ScreenId"]);
            int view = Convert.ToInt32(dal.GetScreenDetailsByLinkPage("ViewPendingLeaves.aspx").Rows[0]["ScreenId"]);
            // User 1 is the administrator, who sees every screen of the module; at least six are
            // expected.
            int all = dal.GetUserScreensByModule(1, module).Rows.Count;
            Assert.True(all >= 6);
            // Two permission rows for the new level: the first screen may add, the second may
            // edit.
            var perm = TestDb.Tbl("@LevelId:i,ScreenId:i,IsAdd:i,IsEdit:i,IsDelete:i", 0, open, 1, 0, 0, 0, view, 0, 1, 0);
            // Level id 0 creates a new level with the given name and its permissions.
            Assert.Equal("", dal.InsertUserLevelsAndPermissions(0, "P3 Level " + tag, module, perm));
            int level = TestDb.Int("SELECT LevelId FROM tblUserLevels WHERE LevelName = @p0", "P3 Level " + tag);
            int emp = TaughtClass.Employee("P3 Screens " + c.Tag + tag);
            try
            {
                Assert.Equal("", dal.UpdateUserPassword(emp, "x", level, "s" + tag));
                Assert.Contains(dal.GetUserModules(emp).All(), r => Convert.ToInt32(r["ModuleId"]) == module);
                // A user at the new level sees only the two granted screens, in this order.
                Assert.Equal(new[] { "Leave Request", "Pending Leaves" }, dal.GetUserScreensByModule(emp, module).All().Select(r => r["ScreenName"].ToString()).ToArray());
                var rights = dal.GetUserPermissions(emp, open).Rows[0];
                Assert.Equal(1, Convert.ToInt32(rights["IsAdd"]));
                Assert.Equal(0, Convert.ToInt32(rights["IsEdit"]));
                var levels = dal.GetPermissionsByModuleAndLevel(module, level).Tables[0];
                // The level's listing holds every screen of the module and marks the two granted
                // ones as permitted.
                Assert.Equal(2, levels.All().Count(r => Convert.ToInt32(r["IsPermitted"]) == 1));
                Assert.Equal(all, levels.Rows.Count);
            }
            finally
            {
                // Removes the user before the permissions and the level that the user refers to.
                TestDb.Exec("DELETE FROM tblUsers WHERE EmployeeId = @p0", emp);
                TestDb.Exec("DELETE FROM tblUserLevelPermissions WHERE LevelId = @p0", level);
                TestDb.Exec("DELETE FROM tblUserLevels WHERE LevelId = @p0", level);
            }

            // INSERT IGNORE keeps the insert from failing when the screen row is already there
            // from an earlier run.
            TestDb.Exec("INSERT IGNORE INTO tblStudentScreens (ScreenId, ScreenName, IsShow) VALUES (9301, 'P3 marks', 1)");
            // UpdateStudentScreenPermissions is handed a complete SQL statement to run, here
            // hiding the test screen.
            Assert.Equal("", dal.UpdateStudentScreenPermissions("Update tblStudentScreens Set IsShow=0 Where ScreenId=9301"));
            Assert.Contains(dal.GetStudentScreens().All(), r => Convert.ToInt32(r["ScreenId"]) == 9301 && Convert.ToInt32(r["IsShow"]) == 0);
        }
    }
}
