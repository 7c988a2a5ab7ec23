DELIMITER //
-- the students of a class (or one roll number) with the numbers to send to: Code and MobileNo as SMSProcess reads them
DROP PROCEDURE IF EXISTS uspGetStudentsToSendSMS//
CREATE PROCEDURE uspGetStudentsToSendSMS(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ExamId INT, IN p_RollNo VARCHAR(15))
BEGIN
  SELECT r.RollNo AS Code, r.StudentName AS ReceipName, IFNULL(s.MobileNo, '') AS MobileNo, r.StudentId, r.BranchId, r.SemesterId, r.SectionId
  FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId
  WHERE (p_RollNo IS NULL OR r.RollNo = p_RollNo) AND (p_CourseId IS NULL OR r.CId = p_CourseId)
    AND (p_BranchId IS NULL OR p_BranchId = 0 OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
    AND (p_Section IS NULL OR p_Section = 0 OR r.SectionId = p_Section)
  ORDER BY r.RollNo;
END//
-- ReportFor A all, S students, E staff; ReportType G all in the dates (of a class or department), S one code
DROP PROCEDURE IF EXISTS uspGetSMSLog//
CREATE PROCEDURE uspGetSMSLog(IN p_ReportFor CHAR(1), IN p_ReportType CHAR(1), IN p_SendDate DATETIME, IN p_ToDate DATETIME, IN p_Code VARCHAR(20),
  IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_DepartmentId INT)
BEGIN
  SELECT l.Code, IFNULL(IFNULL(l.ReceipName, r.StudentName), e.EmployeeName) AS ReceipName, l.MobileNo, l.SendingMessage, l.SendStatus,
    l.DOS, l.SendBy, sb.EmployeeName AS SentBy
  FROM tblSMSLog l LEFT JOIN tblRollNumbers r ON r.RollNo = l.Code LEFT JOIN tblEmployees e ON e.EmployeeCode = l.Code
    LEFT JOIN tblEmployees sb ON sb.EmployeeId = l.SendBy
  WHERE l.DOS >= DATE(p_SendDate) AND l.DOS < DATE(IFNULL(p_ToDate, p_SendDate)) + INTERVAL 1 DAY
    AND (p_ReportType <> 'S' OR l.Code = p_Code)
    AND (p_ReportFor = 'A' OR (p_ReportFor = 'S' AND r.StudentId IS NOT NULL) OR (p_ReportFor = 'E' AND e.EmployeeId IS NOT NULL))
    AND (p_CourseId IS NULL OR r.CId = p_CourseId) AND (p_BranchId IS NULL OR r.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId)
  ORDER BY l.DOS, l.SMSLogId;
END//
-- messages sent in the dates, counted (reporttype C) or listed (D, of one department or user level) by the sender's
-- department (reportby D) or user level (reportby G)
DROP PROCEDURE IF EXISTS uspgetsmscountbydepartment//
CREATE PROCEDURE uspgetsmscountbydepartment(IN p_reportby CHAR(1), IN p_fromdate DATETIME, IN p_todate DATETIME, IN p_reporttype CHAR(1), IN p_primaryid INT)
BEGIN
  IF p_reporttype = 'C' THEN
    SELECT IF(p_reportby = 'D', d.DepartmentId, ul.LevelId) AS PrimaryId, IF(p_reportby = 'D', d.DepartmentName, ul.LevelName) AS Name,
      COUNT(*) AS SMSCount, SUM(l.SendStatus) AS SentCount
    FROM tblSMSLog l JOIN tblEmployees e ON e.EmployeeId = l.SendBy LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
      LEFT JOIN tblUsers u ON u.EmployeeId = e.EmployeeId LEFT JOIN tblUserLevels ul ON ul.LevelId = u.LevelId
    WHERE l.DOS BETWEEN p_fromdate AND p_todate
    GROUP BY PrimaryId, Name ORDER BY Name;
  ELSE
    SELECT l.Code, l.ReceipName, l.MobileNo, l.SendingMessage, l.SendStatus, l.DOS, e.EmployeeName AS SentBy
    FROM tblSMSLog l JOIN tblEmployees e ON e.EmployeeId = l.SendBy LEFT JOIN tblUsers u ON u.EmployeeId = e.EmployeeId
    WHERE l.DOS BETWEEN p_fromdate AND p_todate AND IF(p_reportby = 'D', e.DepartmentId, u.LevelId) = p_primaryid
    ORDER BY l.DOS, l.SMSLogId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspinsertSMSLog//
CREATE PROCEDURE uspinsertSMSLog(IN p_SMSFor CHAR(1), IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_ExamId INT,
  IN p_EmployeeId INT, IN p_DateOfAttendance VARCHAR(11))
BEGIN
  INSERT INTO tblSMSSendStatus (SMSFor, BranchId, SemesterId, SectionId, ExamId, DateOfAttendance, EmployeeId, SentOn)
  VALUES (p_SMSFor, p_BranchId, p_SemesterId, p_SectionId, p_ExamId, STR_TO_DATE(p_DateOfAttendance, '%d-%b-%Y'), p_EmployeeId, NOW());
END//
DROP PROCEDURE IF EXISTS uspGetSMSSendStatus//
CREATE PROCEDURE uspGetSMSSendStatus(IN p_SMSFor CHAR(1), IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_ExamId INT,
  IN p_DateOfAttendance VARCHAR(11))
BEGIN
  SELECT s.SMSFor, s.ExamId, DATE_FORMAT(s.DateOfAttendance, '%d-%b-%Y') AS DateOfAttendance, s.EmployeeId, e.EmployeeName AS SentBy, s.SentOn
  FROM tblSMSSendStatus s LEFT JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId
  WHERE s.SMSFor = p_SMSFor AND s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND s.SectionId = p_SectionId
    AND (p_ExamId IS NULL OR s.ExamId = p_ExamId)
    AND (p_DateOfAttendance IS NULL OR s.DateOfAttendance = STR_TO_DATE(p_DateOfAttendance, '%d-%b-%Y'))
  ORDER BY s.SentOn;
END//
DELIMITER ;
