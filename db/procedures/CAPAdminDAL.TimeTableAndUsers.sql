DELIMITER //
-- Time table
-- the timetable of a class in force on a date (NULL: the latest); 0 when none
DROP FUNCTION IF EXISTS ufnTimeTableId//
CREATE FUNCTION ufnTimeTableId(p_BranchId INT, p_SemesterId INT, p_SectionId INT, p_On DATE) RETURNS INT READS SQL DATA
BEGIN
  RETURN IFNULL((SELECT SelectionId FROM tblTimeTable WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId
    AND SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId) AND (p_On IS NULL OR WEF IS NULL OR WEF <= p_On)
    ORDER BY WEF IS NULL, WEF DESC, SelectionId DESC LIMIT 1), 0);
END//
-- a class's periods a day (temporary tmpPeriods: Period, StartTime, EndTime): as many as its timetable or the period master has;
-- the timings are the branch's periods (InsertPeriods) of the semester's year, those kept for no year when the year has none
DROP PROCEDURE IF EXISTS uspPeriods//
CREATE PROCEDURE uspPeriods(IN p_BranchId INT, IN p_SemesterId INT, IN p_SelectionId INT)
BEGIN
  DECLARE v_Max INT;
  DECLARE v_Year INT DEFAULT (SELECT YearId FROM tblSemesters WHERE SemesterId = p_SemesterId);
  SELECT GREATEST(IFNULL((SELECT MAX(Period) FROM tblTimeTableDetails WHERE SelectionId = p_SelectionId), 0),
    IFNULL((SELECT MAX(PeriodNo) FROM tblPeriods WHERE BranchId = p_BranchId AND (YearId = v_Year OR YearId IS NULL)), 0)) INTO v_Max;
  DROP TEMPORARY TABLE IF EXISTS tmpPeriods;
  CREATE TEMPORARY TABLE tmpPeriods (Period INT PRIMARY KEY, StartTime VARCHAR(10) NOT NULL DEFAULT '', EndTime VARCHAR(10) NOT NULL DEFAULT '') ENGINE=MEMORY;
  INSERT INTO tmpPeriods (Period) WITH RECURSIVE n (p) AS (SELECT 1 UNION ALL SELECT p + 1 FROM n WHERE p < v_Max) SELECT p FROM n WHERE v_Max > 0;
  UPDATE tmpPeriods t JOIN tblPeriods p ON p.PeriodNo = t.Period AND p.BranchId = p_BranchId AND p.YearId IS NULL
    SET t.StartTime = IFNULL(TIME_FORMAT(p.StartTime, '%h:%i %p'), ''), t.EndTime = IFNULL(TIME_FORMAT(p.EndTime, '%h:%i %p'), '');
  UPDATE tmpPeriods t JOIN tblPeriods p ON p.PeriodNo = t.Period AND p.BranchId = p_BranchId AND p.YearId = v_Year
    SET t.StartTime = IFNULL(TIME_FORMAT(p.StartTime, '%h:%i %p'), ''), t.EndTime = IFNULL(TIME_FORMAT(p.EndTime, '%h:%i %p'), '');
END//
-- the four tables ShowTimeTable draws: periods (Period, StartTime, EndTime), subjects of the class, the timetable's slots, faculty per subject
DROP PROCEDURE IF EXISTS uspShowTimeTable//
CREATE PROCEDURE uspShowTimeTable(IN p_SelectionId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT)
BEGIN
  CALL uspPeriods(p_BranchId, p_SemesterId, p_SelectionId);
  SELECT Period, StartTime, EndTime FROM tmpPeriods ORDER BY Period;
  SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId
  ORDER BY IFNULL(DisplayOrder, SubjectId);
  SELECT d.SelectionId, d.DayId, d.Period, d.SubjectId, d.BatchId, s.ShortForm, s.SubjectType FROM tblTimeTableDetails d JOIN tblSubjects s ON s.SubjectId = d.SubjectId
  WHERE d.SelectionId = p_SelectionId ORDER BY d.DayId, d.Period, d.BatchId;
  SELECT DISTINCT f.SubjectId, e.EmployeeId, e.EmployeeName FROM tblFacultyassignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId
    JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
  WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND f.SectionName = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId) ORDER BY f.SubjectId, e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspInsertTimeTable//
CREATE PROCEDURE uspInsertTimeTable(INOUT p_SelectionId INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  -- a class keeps its current timetable: its slots are replaced (the rows come next by SqlBulkCopy)
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  IF IFNULL(p_SelectionId, 0) = 0 THEN SET p_SelectionId = ufnTimeTableId(p_BranchId, p_SemesterId, p_Section, NULL); END IF;
  IF p_SelectionId = 0 THEN
    INSERT INTO tblTimeTable (CourseId, BranchId, SemesterId, SectionId, WEF) VALUES (p_CourseId, p_BranchId, p_SemesterId, p_Section, CURDATE());
    SET p_SelectionId = LAST_INSERT_ID();
  ELSE
    DELETE FROM tblTimeTableDetails WHERE SelectionId = p_SelectionId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetTimeTable//
CREATE PROCEDURE uspGetTimeTable(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DayId INT, IN p_TableName VARCHAR(100), OUT p_SelectionId INT)
BEGIN
  -- the class's current timetable (a day's slots when DayId is given) and its subjects
  SET p_SelectionId = NULLIF(ufnTimeTableId(p_BranchId, p_SemesterId, p_Section, CURDATE()), 0);
  SELECT d.SelectionId, d.DayId, d.Period, d.SubjectId, d.BatchId, s.SubjectName, s.ShortForm, s.SubjectType
  FROM tblTimeTableDetails d JOIN tblSubjects s ON s.SubjectId = d.SubjectId
  WHERE d.SelectionId = p_SelectionId AND (IFNULL(p_DayId, 0) = 0 OR d.DayId = p_DayId) ORDER BY d.DayId, d.Period, d.BatchId;
  SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId
  ORDER BY IFNULL(DisplayOrder, SubjectId);
END//
DROP PROCEDURE IF EXISTS uspGetTimeTableRollNo//
CREATE PROCEDURE uspGetTimeTableRollNo(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_B, v_S, v_C INT;
  SELECT BranchId, SemesterId, SectionId INTO v_B, v_S, v_C FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_B IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  CALL uspShowTimeTable(ufnTimeTableId(v_B, v_S, v_C, CURDATE()), v_B, v_S, v_C);
  SELECT r.RollNo, r.StudentName, c.CourseName, b.BranchName, m.SemesterName, r.SectionId, DATE_FORMAT(t.WEF, '%d/%m/%Y') WEF, t.RoomNo
  FROM tblRollNumbers r JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
    LEFT JOIN tblTimeTable t ON t.SelectionId = ufnTimeTableId(v_B, v_S, v_C, CURDATE())
  WHERE r.RollNo = p_RollNo;
END//
DROP PROCEDURE IF EXISTS uspUpdateTimeTable//
CREATE PROCEDURE uspUpdateTimeTable(IN p_SelectionId INT, IN p_SubjectCodes VARCHAR(500))
BEGIN
  UPDATE tblTimeTable SET SubjectCodes = p_SubjectCodes WHERE SelectionId = p_SelectionId;
END//
DROP PROCEDURE IF EXISTS uspGetTimeTableDetails//
CREATE PROCEDURE uspGetTimeTableDetails(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, INOUT p_WEF VARCHAR(30), INOUT p_roomno VARCHAR(10))
BEGIN
  -- the timetable in force on WEF (the latest when not given); WEF and room come back
  DECLARE v_Id INT DEFAULT ufnTimeTableId(p_BranchId, p_SemesterId, p_Section, fnToDate(p_WEF));
  SELECT DATE_FORMAT(WEF, '%Y-%m-%d'), RoomNo INTO p_WEF, p_roomno FROM tblTimeTable WHERE SelectionId = v_Id;
  IF v_Id = 0 THEN SET p_WEF = NULL, p_roomno = NULL; END IF;
  CALL uspShowTimeTable(v_Id, p_BranchId, p_SemesterId, p_Section);
END//
DROP PROCEDURE IF EXISTS uspSaveTimeTable//
CREATE PROCEDURE uspSaveTimeTable(INOUT p_SerialNo INT, IN p_CourseId INT, IN p_SemesterId INT, IN p_BranchId INT, IN p_Section INT, IN p_WEF VARCHAR(30),
  IN p_BatchId INT, IN p_StrQry VARCHAR(1000))
BEGIN
  -- a new timetable (SerialNo 0) from WEF, or a change to one: StrQry deletes the slots that change and those past the last period
  DECLARE v_At INT;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblTimeTable (CourseId, BranchId, SemesterId, SectionId, WEF, BatchId)
      VALUES (p_CourseId, p_BranchId, p_SemesterId, p_Section, IFNULL(fnToDate(p_WEF), CURDATE()), p_BatchId);
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblTimeTable SET WEF = IFNULL(fnToDate(p_WEF), WEF), BatchId = IFNULL(p_BatchId, BatchId) WHERE SelectionId = p_SerialNo;
    IF IFNULL(p_StrQry, '') <> '' THEN
      SET v_At = LOCATE(') delete from tbltimetabledetails where selectionid=', p_StrQry);
      IF v_At > 0 THEN
        CALL uspExecSql(LEFT(p_StrQry, v_At));
        CALL uspExecSql(SUBSTRING(p_StrQry, v_At + 2));
      ELSE
        CALL uspExecSql(p_StrQry);
      END IF;
    END IF;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLabSchedule//
CREATE PROCEDURE uspGetLabSchedule(IN p_LabId INT)
BEGIN
  -- the current timetables' slots of the subjects done in a lab
  SELECT d.DayId, d.Period, d.SubjectId, s.SubjectName, s.ShortForm, d.BatchId, t.BranchId, b.BranchName, b.ShortName BranchShortName, t.SemesterId, m.SemesterName, t.SectionId
  FROM tblTimeTable t JOIN tblTimeTableDetails d ON d.SelectionId = t.SelectionId JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    JOIN tblBranches b ON b.BranchId = t.BranchId JOIN tblSemesters m ON m.SemesterId = t.SemesterId
  WHERE s.LabId = p_LabId AND t.SelectionId = ufnTimeTableId(t.BranchId, t.SemesterId, t.SectionId, CURDATE())
  ORDER BY d.DayId, d.Period, b.BranchName, t.SectionId;
END//
DROP PROCEDURE IF EXISTS uspGetDayTimeTable//
CREATE PROCEDURE uspGetDayTimeTable(IN p_CourseId INT, IN p_DayId INT)
BEGIN
  -- every class of a course: its current timetable's slots (of one day when DayId is given), with the faculty of each subject
  SELECT t.BranchId, b.BranchName, b.ShortName BranchShortName, t.SemesterId, m.SemesterName, t.SectionId, d.DayId, d.Period, d.SubjectId, s.ShortForm, s.SubjectName,
    d.BatchId, (SELECT GROUP_CONCAT(e.EmployeeName ORDER BY e.EmployeeName SEPARATOR ', ') FROM tblFacultyassignments f JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
                WHERE f.SubjectId = d.SubjectId AND f.SectionName = t.SectionId) EmployeeName
  FROM tblTimeTable t JOIN tblTimeTableDetails d ON d.SelectionId = t.SelectionId JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    JOIN tblBranches b ON b.BranchId = t.BranchId JOIN tblSemesters m ON m.SemesterId = t.SemesterId
  WHERE t.CourseId = p_CourseId AND (IFNULL(p_DayId, 0) = 0 OR d.DayId = p_DayId)
    AND t.SelectionId = ufnTimeTableId(t.BranchId, t.SemesterId, t.SectionId, CURDATE())
  ORDER BY b.BranchName, m.SemesterId, t.SectionId, d.DayId, d.Period;
END//
DROP PROCEDURE IF EXISTS uspDeleteTimeTable//
CREATE PROCEDURE uspDeleteTimeTable(IN p_SelectionId INT)
BEGIN
  DELETE FROM tblTimeTable WHERE SelectionId = p_SelectionId;
END//
DROP PROCEDURE IF EXISTS uspgettimetablewefdates//
CREATE PROCEDURE uspgettimetablewefdates(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_sectionid INT)
BEGIN
  SELECT SelectionId, DATE_FORMAT(WEF, '%d-%b-%Y') WEF, DATE_FORMAT(WEF, '%d/%m/%Y') WEFDate, RoomNo FROM tblTimeTable
  WHERE BranchId = p_branchid AND SemesterId = p_semesterid AND SectionId = IF(IFNULL(p_sectionid, 0) = 0, 1, p_sectionid)
  ORDER BY WEF DESC;
END//
-- Users
DROP PROCEDURE IF EXISTS uspGetUserLevels//
CREATE PROCEDURE uspGetUserLevels()
BEGIN
  SELECT LevelId, LevelName FROM tblUserLevels ORDER BY LevelId;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeesWithLevels//
CREATE PROCEDURE uspGetEmployeesWithLevels(IN p_Flag TINYINT(1), IN p_EmployeeType CHAR(1), IN p_empname VARCHAR(50), IN p_deptid INT)
BEGIN
  -- Flag 1: only employees that have a log-in; 0: every employee, with his log-in if any
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.EmployeeType, e.DepartmentId, d.DepartmentName, g.Designation,
         u.UserName, u.Password, u.LevelId, l.LevelName
  FROM tblEmployees e LEFT JOIN tblUsers u ON u.EmployeeId = e.EmployeeId LEFT JOIN tblUserLevels l ON l.LevelId = u.LevelId
       LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
  WHERE (IFNULL(p_Flag,0) = 0 OR u.EmployeeId IS NOT NULL)
    AND (IFNULL(TRIM(p_EmployeeType),'') IN ('','A','0') OR e.EmployeeType = p_EmployeeType)
    AND (IFNULL(p_empname,'') = '' OR e.EmployeeName LIKE CONCAT('%', p_empname, '%'))
    AND (p_deptid IS NULL OR e.DepartmentId = p_deptid)
  ORDER BY e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspUpdateUserPassword//
CREATE PROCEDURE uspUpdateUserPassword(IN p_EmployeeId INT, IN p_Password VARCHAR(50), IN p_LevelId INT, IN p_UserName VARCHAR(20))
BEGIN
  -- an employee's log-in, put in or changed; a user name another employee has is refused (unique key)
  IF EXISTS (SELECT 1 FROM tblUsers WHERE EmployeeId = p_EmployeeId) THEN
    UPDATE tblUsers SET UserName = p_UserName, Password = p_Password, LevelId = p_LevelId WHERE EmployeeId = p_EmployeeId;
  ELSE
    INSERT INTO tblUsers (EmployeeId, UserName, Password, LevelId) VALUES (p_EmployeeId, p_UserName, p_Password, p_LevelId);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteUser//
CREATE PROCEDURE uspDeleteUser(IN p_EmployeeId INT)
BEGIN
  DELETE FROM tblUsers WHERE EmployeeId = p_EmployeeId;
END//
DROP PROCEDURE IF EXISTS uspCheckLogIn//
CREATE PROCEDURE uspCheckLogIn(IN p_UserName VARCHAR(50), IN p_Password VARCHAR(50))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblUsers WHERE UserName = p_UserName AND BINARY Password = BINARY p_Password) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid user name or password';
  END IF;
  -- each log-in is kept for the staff log-in report (GetStaffLogins)
  INSERT INTO tblLoginTimes (EmployeeId) SELECT EmployeeId FROM tblUsers WHERE UserName = p_UserName;
  SELECT u.EmployeeId AS UserId, u.EmployeeId, u.UserName, u.LevelId, l.LevelName, IFNULL(e.DepartmentId, 0) AS DepartmentId, d.DepartmentName,
         e.EmployeeCode, e.EmployeeName, e.EmployeeType
  FROM tblUsers u JOIN tblUserLevels l ON l.LevelId = u.LevelId JOIN tblEmployees e ON e.EmployeeId = u.EmployeeId
       LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE u.UserName = p_UserName AND BINARY u.Password = BINARY p_Password;
END//
DROP PROCEDURE IF EXISTS uspCheckStudentLogIn//
CREATE PROCEDURE uspCheckStudentLogIn(IN p_RollNo VARCHAR(15), IN p_Password VARCHAR(50), IN p_logintype CHAR(1))
BEGIN
  -- logintype P: the parent's password; otherwise the student's
  DECLARE v_Id INT;
  SELECT r.StudentId INTO v_Id FROM tblRollNumbers r JOIN tblStudentLogId s ON s.StudentId = r.StudentId
  WHERE r.RollNo = p_RollNo AND BINARY IF(p_logintype = 'P', s.ParentPassword, s.StudentPassword) = BINARY p_Password LIMIT 1;
  IF v_Id IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid roll number or password';
  END IF;
  SELECT r.StudentId AS UserId, 0 AS LevelId, IFNULL(b.DepartmentId, 0) AS DepartmentId, r.StudentId, r.RollNo, r.StudentName,
         r.CId AS CourseId, r.BranchId, b.BranchName, r.SemesterId, r.SectionId, IF(p_logintype = 'P', 'P', 'S') AS LoginType
  FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId WHERE r.StudentId = v_Id;
END//
-- Screen permissions (level 1 is the administrator: every screen, every right)
DROP PROCEDURE IF EXISTS uspGetModulesByUser//
CREATE PROCEDURE uspGetModulesByUser(IN p_UserId INT)
BEGIN
  SELECT m.ModuleId, m.ModuleName FROM tblModules m
  WHERE EXISTS (SELECT 1 FROM tblScreens s JOIN tblUsers u ON u.EmployeeId = p_UserId
                LEFT JOIN tblUserLevelPermissions p ON p.ScreenId = s.ScreenId AND p.LevelId = u.LevelId
                WHERE s.ModuleId = m.ModuleId AND (u.LevelId = 1 OR p.ScreenId IS NOT NULL))
  ORDER BY IFNULL(m.DisplayOrder, m.ModuleId);
END//
DROP PROCEDURE IF EXISTS uspGetUserScreens//
CREATE PROCEDURE uspGetUserScreens(IN p_UserId INT, IN p_ModuleId INT)
BEGIN
  SELECT s.ScreenId, s.ScreenName, s.LinkPage, s.ModuleId
  FROM tblScreens s JOIN tblUsers u ON u.EmployeeId = p_UserId
       LEFT JOIN tblUserLevelPermissions p ON p.ScreenId = s.ScreenId AND p.LevelId = u.LevelId
  WHERE s.ModuleId = p_ModuleId AND (u.LevelId = 1 OR p.ScreenId IS NOT NULL)
  ORDER BY IFNULL(s.DisplayOrder, s.ScreenId);
END//
DROP PROCEDURE IF EXISTS uspUserPermissions//
CREATE PROCEDURE uspUserPermissions(IN p_UserId INT, IN p_ScreenId INT)
BEGIN
  SELECT s.ScreenId, s.ScreenName, IF(u.LevelId = 1, 1, p.IsAdd) AS IsAdd, IF(u.LevelId = 1, 1, p.IsEdit) AS IsEdit,
         IF(u.LevelId = 1, 1, p.IsDelete) AS IsDelete
  FROM tblScreens s JOIN tblUsers u ON u.EmployeeId = p_UserId
       LEFT JOIN tblUserLevelPermissions p ON p.ScreenId = s.ScreenId AND p.LevelId = u.LevelId
  WHERE s.ScreenId = p_ScreenId AND (u.LevelId = 1 OR p.ScreenId IS NOT NULL);
END//
DROP PROCEDURE IF EXISTS uspGetScreenIdByLinkPage//
CREATE PROCEDURE uspGetScreenIdByLinkPage(IN p_LinkPage VARCHAR(100))
BEGIN
  SELECT s.ScreenId, s.ScreenName, s.LinkPage, s.ModuleId, m.ModuleName
  FROM tblScreens s JOIN tblModules m ON m.ModuleId = s.ModuleId WHERE s.LinkPage = p_LinkPage;
END//
DROP PROCEDURE IF EXISTS uspGetUserLevelPermissions//
CREATE PROCEDURE uspGetUserLevelPermissions(IN p_ModuleId INT, IN p_LevelId INT)
BEGIN
  SELECT s.ScreenId, s.ScreenName, s.LinkPage, IF(p.ScreenId IS NULL, 0, 1) AS IsPermitted,
         IFNULL(p.IsAdd, 0) AS IsAdd, IFNULL(p.IsEdit, 0) AS IsEdit, IFNULL(p.IsDelete, 0) AS IsDelete
  FROM tblScreens s LEFT JOIN tblUserLevelPermissions p ON p.ScreenId = s.ScreenId AND p.LevelId = p_LevelId
  WHERE s.ModuleId = p_ModuleId ORDER BY IFNULL(s.DisplayOrder, s.ScreenId);
END//
-- Settings
DROP PROCEDURE IF EXISTS uspChangePassword//
CREATE PROCEDURE uspChangePassword(IN p_UserCode VARCHAR(50), IN p_OldPassword VARCHAR(75), IN p_Password VARCHAR(75), IN p_CType CHAR(1))
BEGIN
  -- CType S: a student (UserCode his roll number), P: his parent, otherwise a staff user name
  IF p_CType IN ('S', 'P') THEN
    UPDATE tblStudentLogId s JOIN tblRollNumbers r ON r.StudentId = s.StudentId
    SET s.StudentPassword = IF(p_CType = 'S', p_Password, s.StudentPassword), s.ParentPassword = IF(p_CType = 'P', p_Password, s.ParentPassword)
    WHERE r.RollNo = p_UserCode AND BINARY IF(p_CType = 'P', s.ParentPassword, s.StudentPassword) = BINARY p_OldPassword;
  ELSE
    UPDATE tblUsers SET Password = p_Password WHERE UserName = p_UserCode AND BINARY Password = BINARY p_OldPassword;
  END IF;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Old password is wrong';
  END IF;
END//
DROP PROCEDURE IF EXISTS uspCheckMgmtLogin//
CREATE PROCEDURE uspCheckMgmtLogin(IN p_LoginId VARCHAR(11), IN p_Pwd VARCHAR(50))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblMgmtLogin WHERE LoginId = p_LoginId AND BINARY Pwd = BINARY p_Pwd) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid login id or password';
  END IF;
END//
DROP PROCEDURE IF EXISTS uspUpdateMgmtCredentials//
CREATE PROCEDURE uspUpdateMgmtCredentials(IN p_LoginId VARCHAR(11), IN p_Pwd VARCHAR(50))
BEGIN
  DELETE FROM tblMgmtLogin;
  INSERT INTO tblMgmtLogin (LoginId, Pwd) VALUES (p_LoginId, p_Pwd);
END//
DROP PROCEDURE IF EXISTS uspMgmtDetails//
CREATE PROCEDURE uspMgmtDetails()
BEGIN
  SELECT LoginId, Pwd FROM tblMgmtLogin;
END//
DROP PROCEDURE IF EXISTS uspgetstudentscreens//
CREATE PROCEDURE uspgetstudentscreens()
BEGIN
  SELECT ScreenId, ScreenName, LinkPage, IsShow FROM tblStudentScreens ORDER BY ScreenId;
END//
-- Attendance
-- the base name of a class's attendance tables; the tables are made when missing (uspCreateAttendanceTables)
DROP PROCEDURE IF EXISTS uspEnsureClassTable//
CREATE PROCEDURE uspEnsureClassTable(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, OUT p_TableName VARCHAR(50))
BEGIN
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  CALL uspGetClassTableName(p_CourseId, p_BranchId, p_SemesterId, p_SectionId, p_TableName);
  IF NOT EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(CONCAT(p_TableName, '_attendance'))) THEN
    CALL uspCreateAttendanceTables(p_CourseId, p_BranchId, p_SemesterId, p_SectionId);
  END IF;
END//
-- a class's students now on the rolls (temporary tmpStudentsOnRolls): lab batch as given (tblBatchesDetails) or else by roll order over the class's
-- NoOfBatches; JoinDate when taken back on the rolls
DROP PROCEDURE IF EXISTS uspClassStudents//
CREATE PROCEDURE uspClassStudents(IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT)
BEGIN
  DECLARE v_N, v_Count INT;
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  SELECT IFNULL(MAX(NoOfBatches), 1) INTO v_N FROM tblLabBatches WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = p_SectionId;
  SELECT COUNT(*) INTO v_Count FROM tblRollNumbers WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = p_SectionId;
  DROP TEMPORARY TABLE IF EXISTS tmpStudentsOnRolls;
  CREATE TEMPORARY TABLE tmpStudentsOnRolls (StudentId INT PRIMARY KEY, RollNo VARCHAR(15), StudentName VARCHAR(100), JoinDate DATE NULL, BatchId INT NOT NULL) ENGINE=MEMORY;
  INSERT INTO tmpStudentsOnRolls
  SELECT r.StudentId, r.RollNo, r.StudentName, (SELECT MAX(j.JoinDate) FROM tblRejoinedStudents j WHERE j.StudentId = r.StudentId AND j.JoinedSemesterId = r.SemesterId),
    IFNULL(d.BatchId, CEIL(ROW_NUMBER() OVER (ORDER BY r.RollNo) * GREATEST(v_N, 1) / GREATEST(v_Count, 1)))
  FROM tblRollNumbers r LEFT JOIN tblBatchesDetails d ON d.StudentId = r.StudentId WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = p_SectionId;
END//
-- the periods held in a class between two dates (temporary tmpHeldPeriods: DOA, Period, Val, SubjectId, BatchId 0 whole class) and the
-- students' marks in them (tmpAttendanceMarks: RollNo, DOA, Period, Status); a '-Lab-' period is the lab held then (tblLabsHeld), '-SPZ-' the electives (tblElectiveHeld)
DROP PROCEDURE IF EXISTS uspSlots//
CREATE PROCEDURE uspSlots(IN p_TableName VARCHAR(50), IN p_From DATE, IN p_To DATE, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT)
BEGIN
  DECLARE v_N, i INT DEFAULT 1;
  DECLARE v_H, v_M TEXT DEFAULT '';
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  SELECT COUNT(*) INTO v_N FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(CONCAT(p_TableName, '_attendanceperiods'))
    AND COLUMN_NAME REGEXP '^Period[0-9]+$';
  DROP TEMPORARY TABLE IF EXISTS tmpRaw, tmpHeldPeriods, tmpAttendanceMarks;
  CREATE TEMPORARY TABLE tmpRaw (DOA DATE, Period INT, Val VARCHAR(50)) ENGINE=MEMORY;
  CREATE TEMPORARY TABLE tmpHeldPeriods (DOA DATE, Period INT, Val VARCHAR(50), SubjectId INT NULL, BatchId INT NOT NULL DEFAULT 0) ENGINE=MEMORY;
  CREATE TEMPORARY TABLE tmpAttendanceMarks (RollNo VARCHAR(15), DOA DATE, Period INT, Status CHAR(1), KEY (DOA, Period)) ENGINE=MEMORY;
  IF v_N > 0 THEN
    WHILE i <= v_N DO
      SET v_H = CONCAT(v_H, IF(i > 1, ' UNION ALL ', ''), 'SELECT DOAttendance, ', i, ', Period', i, ' FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance BETWEEN ''',
        p_From, ''' AND ''', p_To, ''' AND Period', i, ' IS NOT NULL AND Period', i, ' <> ''-''');
      SET v_M = CONCAT(v_M, IF(i > 1, ' UNION ALL ', ''), 'SELECT RollNo, DOAttendance, ', i, ', Period', i, ' FROM ', p_TableName, '_Attendance WHERE DOAttendance BETWEEN ''',
        p_From, ''' AND ''', p_To, ''' AND Period', i, ' IS NOT NULL');
      SET i = i + 1;
    END WHILE;
    CALL uspExecSql(CONCAT('INSERT INTO tmpRaw ', v_H));
    CALL uspExecSql(CONCAT('INSERT INTO tmpAttendanceMarks ', v_M));
  END IF;
  INSERT INTO tmpHeldPeriods (DOA, Period, Val, SubjectId, BatchId)
  SELECT h.DOA, h.Period, h.Val, (SELECT MIN(s.SubjectId) FROM tblSubjects s WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId
      AND (s.ShortForm = h.Val OR s.SubjectCode = h.Val OR CAST(s.SubjectId AS CHAR) = h.Val)), 0
  FROM tmpRaw h WHERE h.Val NOT IN ('-Lab-', '-SPZ-');
  INSERT INTO tmpHeldPeriods (DOA, Period, Val, SubjectId, BatchId)
  SELECT h.DOA, h.Period, h.Val, l.SubjectId, IF(l.BatchId = 100, 0, l.BatchId)
  FROM tmpRaw h JOIN tblLabsHeld l ON l.DOL = h.DOA AND l.SectionId = p_SectionId AND h.Period BETWEEN l.FromPeriod AND l.ToPeriod
    JOIN tblSubjects s ON s.SubjectId = l.SubjectId AND s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId
  WHERE h.Val = '-Lab-';
  INSERT INTO tmpHeldPeriods (DOA, Period, Val, SubjectId, BatchId)
  SELECT h.DOA, h.Period, h.Val, e.SubjectId, 0
  FROM tmpRaw h JOIN tblElectiveHeld e ON e.HeldDate = h.DOA AND e.PeriodNo = h.Period AND e.SectionId = p_SectionId
    JOIN tblSubjects s ON s.SubjectId = e.SubjectId AND s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId
  WHERE h.Val = '-SPZ-';
  -- a '-Lab-' or '-SPZ-' period with no lab or elective on record still counts as held for the whole class
  INSERT INTO tmpHeldPeriods (DOA, Period, Val, SubjectId, BatchId)
  SELECT h.DOA, h.Period, h.Val, NULL, 0 FROM tmpRaw h
  WHERE h.Val IN ('-Lab-', '-SPZ-') AND NOT EXISTS (SELECT 1 FROM tmpHeldPeriods x WHERE x.DOA = h.DOA AND x.Period = h.Period);
END//
-- recounts the month of DOA: classes held a subject (_AttendanceHeld) and attended a student and subject (_AttendanceAttend), under the month's SerialNo
DROP PROCEDURE IF EXISTS uspCalculateClassesHeldAndAttend//
CREATE PROCEDURE uspCalculateClassesHeldAndAttend(IN p_CourseId INT, IN p_SemesterId INT, IN p_TableName VARCHAR(50), IN p_DOA VARCHAR(11), IN p_BranchId INT,
  IN p_Section INT, IN p_Mode CHAR(1), IN p_SerialNo INT, IN p_IsStudentException TINYINT(1))
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  DECLARE v_Month CHAR(7);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  SET v_Month = DATE_FORMAT(v_D, '%m-%Y');
  CALL uspSlots(p_TableName, DATE_SUB(v_D, INTERVAL DAY(v_D) - 1 DAY), LAST_DAY(v_D), p_BranchId, p_SemesterId, p_Section);
  SET @heldSerial = NULL;
  CALL uspExecSql(CONCAT('SELECT MAX(SerialNo) INTO @heldSerial FROM ', p_TableName, '_AttendanceHeld WHERE MonthNYear = ''', v_Month, ''''));
  IF @heldSerial IS NULL THEN
    CALL uspExecSql(CONCAT('SELECT IFNULL(MAX(SerialNo), 0) + 1 INTO @heldSerial FROM ', p_TableName, '_AttendanceHeld'));
  END IF;
  CALL uspExecSql(CONCAT('DELETE FROM ', p_TableName, '_AttendanceAttend WHERE SerialNo = ', @heldSerial));
  CALL uspExecSql(CONCAT('DELETE FROM ', p_TableName, '_AttendanceHeld WHERE SerialNo = ', @heldSerial));
  DROP TEMPORARY TABLE IF EXISTS tmpCount;
  CREATE TEMPORARY TABLE tmpCount ENGINE=MEMORY
    SELECT SubjectId, BatchId, COUNT(DISTINCT DOA, Period) Held FROM tmpHeldPeriods WHERE SubjectId IS NOT NULL GROUP BY SubjectId, BatchId;
  CALL uspExecSql(CONCAT('INSERT INTO ', p_TableName, '_AttendanceHeld (SerialNo, MonthNYear, SubjectId, ClassesHeld) SELECT ', @heldSerial, ', ''', v_Month,
    ''', SubjectId, SUM(IF(BatchId = 0, Held, 0)) + MAX(IF(BatchId > 0, Held, 0)) FROM tmpCount GROUP BY SubjectId'));
  CALL uspClassStudents(p_BranchId, p_SemesterId, p_Section);
  CALL uspExecSql(CONCAT('INSERT INTO ', p_TableName, '_AttendanceAttend (SerialNo, RollNo, SubjectId, ClassesAttended) SELECT ', @heldSerial,
    ', m.RollNo, h.SubjectId, COUNT(DISTINCT m.DOA, m.Period) FROM tmpAttendanceMarks m LEFT JOIN tmpStudentsOnRolls st ON st.RollNo = m.RollNo',
    ' JOIN tmpHeldPeriods h ON h.DOA = m.DOA AND h.Period = m.Period AND (h.BatchId = 0 OR st.BatchId IS NULL OR h.BatchId = st.BatchId)',
    ' WHERE h.SubjectId IS NOT NULL AND m.Status = ''P'' GROUP BY m.RollNo, h.SubjectId'));
END//
DROP PROCEDURE IF EXISTS uspGetStudentDetailsAndPeriods//
CREATE PROCEDURE uspGetStudentDetailsAndPeriods(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DayId INT, IN p_DOA VARCHAR(11),
  OUT p_NoOfPeriods INT, OUT p_TableName VARCHAR(50))
BEGIN
  -- attendance entry for a class on a day: its students, the day's timetable, the periods and marks already entered that day
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  DECLARE v_Id INT;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspEnsureClassTable(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_TableName);
  SET v_Id = ufnTimeTableId(p_BranchId, p_SemesterId, p_Section, v_D);
  SELECT COUNT(*) INTO p_NoOfPeriods FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()
    AND TABLE_NAME = LOWER(CONCAT(p_TableName, '_attendanceperiods')) AND COLUMN_NAME REGEXP '^Period[0-9]+$';
  CALL uspPeriods(p_BranchId, p_SemesterId, v_Id);
  SET p_NoOfPeriods = LEAST(p_NoOfPeriods, IFNULL(NULLIF((SELECT MAX(Period) FROM tmpPeriods), 0), p_NoOfPeriods));
  CALL uspClassStudents(p_BranchId, p_SemesterId, p_Section);
  SELECT StudentId, RollNo, StudentName, BatchId FROM tmpStudentsOnRolls ORDER BY RollNo;
  SELECT d.Period, d.SubjectId, s.ShortForm, s.SubjectName, s.SubjectType, d.BatchId FROM tblTimeTableDetails d JOIN tblSubjects s ON s.SubjectId = d.SubjectId
  WHERE d.SelectionId = v_Id AND d.DayId = IFNULL(NULLIF(p_DayId, 0), WEEKDAY(v_D) + 1) ORDER BY d.Period, d.BatchId;
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance = ''', v_D, ''''));
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_Attendance WHERE DOAttendance = ''', v_D, ''' ORDER BY RollNo'));
END//
DELIMITER ;
