-- Seed data, loaded after db/schema.sql and db/procedures/*.sql; re-runnable.
-- The first administrator: log in as user name admin, password admin (stored as typed: CheckLogIn compares
-- the password it is given with tblUsers.Password as it is). Employee 1, level 1 (Administrator),
-- department ADMIN (Administration).
INSERT IGNORE INTO tblDepartments (DepartmentCode, DepartmentName) VALUES ('ADMIN', 'Administration');
INSERT IGNORE INTO tblEmployees (EmployeeId, EmployeeCode, EmployeeName, EmployeeType, DepartmentId)
  SELECT 1, 'ADMIN', 'Administrator', 'N', DepartmentId FROM tblDepartments WHERE DepartmentCode = 'ADMIN';
INSERT IGNORE INTO tblUserLevels (LevelId, LevelName) VALUES (1, 'Administrator');
INSERT IGNORE INTO tblUsers (EmployeeId, UserName, Password, LevelId)
  SELECT EmployeeId, 'admin', 'admin', 1 FROM tblEmployees WHERE EmployeeCode = 'ADMIN';
-- The SMS HTTPS gateway (the gateway stand-in on loopback): address without https://, parameter names and values.
INSERT IGNORE INTO tblSMSLoginDetails (Id, smsurl, uidparamname, uidparamvalue, pwdparamname, pwdparamvalue, sidparamname, sidparamvalue,
  mobileparamname, msgparamname, otherparams, balancelink)
  VALUES (1, 'localhost:8025/sendsms', 'user', 'cap', 'password', 'cap', 'sender', 'COLLEGE', 'mobile', 'message', '', 'https://localhost:8025/balance?user=cap&password=cap');
-- The college's SMTP server for the admin module's mail (the SMTP stand-in on loopback, which scripts/outside.sh
-- starts with this user and the password mail@123). The password is kept as General.EncryptFromBase64String gives it.
INSERT IGNORE INTO tblSMTPDetails (Module, SMTPAddress, SMTPUserId, SMTPPassword) VALUES ('A', 'localhost', 'office@college.in', 'zALLa790NSWxnJFI8uoisg==');
-- Screen permissions: the modules and the screens (pages) that the code names, so a level can be given them
-- (InsertUserLevelsAndPermissions) and a user's menu lists them (GetModulesByUser, GetUserScreens).
INSERT IGNORE INTO tblModules (ModuleName, DisplayOrder) VALUES ('Administration', 1), ('Academics', 2), ('Staff', 3);
INSERT IGNORE INTO tblScreens (ModuleId, ScreenName, LinkPage, DisplayOrder)
  SELECT m.ModuleId, s.ScreenName, s.LinkPage, s.DisplayOrder FROM tblModules m JOIN (
    SELECT 'Administration' ModuleName, 'Periods' ScreenName, 'Admin/periodmaster.aspx' LinkPage, 1 DisplayOrder
    UNION ALL SELECT 'Administration', 'Subjects', 'Admin/subjects.aspx', 2
    UNION ALL SELECT 'Academics', 'Student Profile', 'Academics/studentprofile.aspx', 1
    UNION ALL SELECT 'Academics', 'Student Fee Card', 'studentfeecard.aspx', 2
    UNION ALL SELECT 'Staff', 'Employees', 'EmployeePage.aspx', 1
    UNION ALL SELECT 'Staff', 'Increments', 'EmployeesIncrement.aspx', 2
    UNION ALL SELECT 'Staff', 'Promotions', 'EmployeePromotion.aspx', 3
    UNION ALL SELECT 'Staff', 'Leave Request', 'LeaveRequest.aspx', 4
    UNION ALL SELECT 'Staff', 'Pending Leaves', 'ViewPendingLeaves.aspx', 5
    UNION ALL SELECT 'Staff', 'Staff Work Duration', 'Admin/StaffWorkDurationReport.aspx', 6) s ON s.ModuleName = m.ModuleName;
