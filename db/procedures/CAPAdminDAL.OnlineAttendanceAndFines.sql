DELIMITER //
-- Transfer campus attendance updation: the day's periods and marks are cleared for the rows that come next (SqlBulkCopy); the class's labs
-- held that day come back, with the next lab serial number
DROP PROCEDURE IF EXISTS uspUpdateOnlineAttendanceProcess//
CREATE PROCEDURE uspUpdateOnlineAttendanceProcess(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_DOA VARCHAR(11),
  IN p_TableName VARCHAR(50), IN p_MonthYear CHAR(7), IN p_NoOfPeriods INT, IN p_DayId INT, OUT p_LabHeldSerialNo INT)
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  CALL uspExecSql(CONCAT('DELETE FROM ', p_TableName, '_Attendance WHERE DOAttendance = ''', v_D, ''''));
  CALL uspExecSql(CONCAT('DELETE FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance = ''', v_D, ''''));
  SELECT IFNULL(MAX(SerialNo), 0) + 1 INTO p_LabHeldSerialNo FROM tblLabsHeld;
  SELECT l.SerialNo, l.SubjectId, l.BatchId, l.NoOfPeriods, l.FromPeriod, l.ToPeriod FROM tblLabsHeld l JOIN tblSubjects s ON s.SubjectId = l.SubjectId
  WHERE l.DOL = v_D AND l.SectionId = p_SectionId AND s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId ORDER BY l.FromPeriod;
END//
-- export: the marks of the given dates ('|' after each) are cleared for the rows that come next (SqlBulkCopy)
DROP PROCEDURE IF EXISTS uspExportStudentsAttendance//
CREATE PROCEDURE uspExportStudentsAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_AttendanceDates VARCHAR(1000),
  OUT p_TableName VARCHAR(50))
BEGIN
  DECLARE v_Rest VARCHAR(1000) DEFAULT IFNULL(p_AttendanceDates, '');
  DECLARE v_D DATE;
  CALL uspEnsureClassTable(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_TableName);
  WHILE v_Rest <> '' DO
    SET v_D = fnToDate(SUBSTRING_INDEX(v_Rest, '|', 1));
    SET v_Rest = IF(LOCATE('|', v_Rest) > 0, SUBSTRING(v_Rest, LOCATE('|', v_Rest) + 1), '');
    IF v_D IS NOT NULL THEN
      CALL uspExecSql(CONCAT('DELETE FROM ', p_TableName, '_Attendance WHERE DOAttendance = ''', v_D, ''''));
    END IF;
  END WHILE;
END//
DROP PROCEDURE IF EXISTS uspCheckAttendanceExistence//
CREATE PROCEDURE uspCheckAttendanceExistence(IN p_TableName VARCHAR(100), IN p_DOA VARCHAR(11), OUT p_RowCount INT)
BEGIN
  -- 1 when the day's periods are on record (TableName: the base name or its _AttendancePeriods table)
  DECLARE v_T VARCHAR(100) DEFAULT IF(p_TableName LIKE '%\_attendanceperiods', p_TableName, CONCAT(p_TableName, '_AttendancePeriods'));
  SET p_RowCount = 0;
  IF EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(v_T)) THEN
    SET @dayRows = 0;
    CALL uspExecSql(CONCAT('SELECT COUNT(*) INTO @dayRows FROM ', v_T, ' WHERE DOAttendance = ''', IFNULL(fnToDate(p_DOA), '1900-01-01'), ''''));
    SET p_RowCount = LEAST(@dayRows, 1);
  END IF;
END//
-- Student fines
-- students of a class absent a whole day in a month (Month, Year), with the attendance fine a day and the day of the month it falls due
DROP PROCEDURE IF EXISTS uspGetAbsenteesOnDay//
CREATE PROCEDURE uspGetAbsenteesOnDay(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_Month VARCHAR(2), IN p_Year VARCHAR(4),
  OUT p_FineAmount INT, IN p_StrMonth VARCHAR(3), OUT p_DueDay INT)
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_From DATE DEFAULT STR_TO_DATE(CONCAT(p_Year, '-', p_Month, '-01'), '%Y-%m-%d');
  IF v_From IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid month'; END IF;
  SELECT FineAmount, DueDay INTO p_FineAmount, p_DueDay FROM tblFines WHERE FineId = 1;
  SET p_FineAmount = IFNULL(p_FineAmount, 0), p_DueDay = IFNULL(p_DueDay, 0);
  CALL uspEnsureClassTable(p_CourseId, p_BranchId, p_SemesterId, p_Section, v_T);
  CALL uspSlots(v_T, v_From, LAST_DAY(v_From), p_BranchId, p_SemesterId, p_Section);
  CALL uspClassStudents(p_BranchId, p_SemesterId, p_Section);
  DROP TEMPORARY TABLE IF EXISTS tmpAbsentDays;
  CREATE TEMPORARY TABLE tmpAbsentDays ENGINE=MEMORY
    SELECT RollNo, DOA FROM tmpAttendanceMarks GROUP BY RollNo, DOA HAVING SUM(Status = 'A') > 0 AND SUM(Status = 'P') = 0;
  SELECT st.StudentId, st.RollNo, st.StudentName, COUNT(d.DOA) AbsentDays, COUNT(d.DOA) * p_FineAmount FineAmount,
    GROUP_CONCAT(DATE_FORMAT(d.DOA, '%d') ORDER BY d.DOA SEPARATOR ',') AbsentDates, CONCAT(p_StrMonth, '-', p_Year) MonthNYear
  FROM tmpStudentsOnRolls st JOIN tmpAbsentDays d ON d.RollNo = st.RollNo GROUP BY st.StudentId, st.RollNo, st.StudentName ORDER BY st.RollNo;
  SELECT f.StudentId, f.MonthNYear, f.AbsentDays, f.FineAmount, f.LateFine, f.DOP, f.ReceiptNo FROM tblStudentFines f JOIN tmpStudentsOnRolls st ON st.StudentId = f.StudentId
  WHERE f.MonthNYear IN (CONCAT(p_StrMonth, '-', p_Year), CONCAT(LPAD(p_Month, 2, '0'), '-', p_Year));
END//
-- a student's attendance fines not yet paid, with the late fine a month past its due day
DROP PROCEDURE IF EXISTS uspGetStudentAttendanceFine//
CREATE PROCEDURE uspGetStudentAttendanceFine(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  DECLARE v_Due, v_Late INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT DueDay, LateFine INTO v_Due, v_Late FROM tblFines WHERE FineId = 1;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName, m.SemesterName, r.SectionId FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters m ON m.SemesterId = r.SemesterId WHERE r.StudentId = v_Id;
  SELECT f.MonthNYear, f.AbsentDays, f.FineAmount,
    IF(v_Due > 0 AND CURDATE() > DATE_ADD(LAST_DAY(STR_TO_DATE(CONCAT('01-', f.MonthNYear), '%d-%b-%Y')), INTERVAL v_Due DAY), IFNULL(v_Late, 0), 0) LateFine
  FROM tblStudentFines f WHERE f.StudentId = v_Id AND f.ReceiptNo IS NULL ORDER BY STR_TO_DATE(CONCAT('01-', f.MonthNYear), '%d-%b-%Y');
END//
DROP PROCEDURE IF EXISTS uspSaveAttendanceFineReceipt//
CREATE PROCEDURE uspSaveAttendanceFineReceipt(IN p_RollNo VARCHAR(15), INOUT p_ReceiptNo VARCHAR(10), IN p_Amount DOUBLE, IN p_UserId INT)
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT IFNULL(MAX(ReceiptNo), 0) + 1 INTO p_ReceiptNo FROM tblAttendanceFineReceipts;
  INSERT INTO tblAttendanceFineReceipts (ReceiptNo, StudentId, RollNo, Amount, DOP, UserId) VALUES (p_ReceiptNo, v_Id, p_RollNo, p_Amount, CURDATE(), p_UserId);
END//
-- attendance fines paid between two dates (FineId 1: the attendance fine)
DROP PROCEDURE IF EXISTS uspGetStudentFines//
CREATE PROCEDURE uspGetStudentFines(IN p_FineId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT c.ReceiptNo, DATE_FORMAT(c.DOP, '%d/%m/%Y') DOP, c.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester,
    GROUP_CONCAT(f.MonthNYear ORDER BY f.MonthNYear SEPARATOR ', ') Months, SUM(f.FineAmount) FineAmount, SUM(f.LateFine) LateFine, c.Amount
  FROM tblAttendanceFineReceipts c JOIN tblStudentFines f ON f.ReceiptNo = c.ReceiptNo AND f.StudentId = c.StudentId
    LEFT JOIN tblRollNumbers r ON r.StudentId = c.StudentId LEFT JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblSemesters m ON m.SemesterId = r.SemesterId
  WHERE c.DOP BETWEEN IFNULL(fnToDate(p_FromDate), '1900-01-01') AND IFNULL(fnToDate(p_ToDate), '9999-12-31')
  GROUP BY c.ReceiptNo, c.DOP, c.RollNo, r.StudentName, b.ShortName, m.SemesterName, c.Amount ORDER BY c.ReceiptNo;
END//
-- exam fees a student still owes, a semester
DROP PROCEDURE IF EXISTS uspGetStudentExamFee//
CREATE PROCEDURE uspGetStudentExamFee(IN p_RollNo VARCHAR(15))
BEGIN
  SELECT a.StudentId, r.RollNo, r.StudentName, a.SemesterId, m.SemesterName, a.Amount FROM tblExamRegistrationAmount a JOIN tblRollNumbers r ON r.StudentId = a.StudentId
    JOIN tblSemesters m ON m.SemesterId = a.SemesterId WHERE r.RollNo = p_RollNo ORDER BY a.SemesterId;
END//
-- a faculty's on-line attendance of a class on a day: the students, the day's timetable (Mine 1: the faculty teaches the subject), the periods and marks entered
DROP PROCEDURE IF EXISTS uspGetStudentsToOnlineAttendance//
CREATE PROCEDURE uspGetStudentsToOnlineAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_DOA VARCHAR(30),
  OUT p_TableName VARCHAR(50), IN p_employeeid INT)
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  CALL uspEnsureClassTable(p_CourseId, p_BranchId, p_SemesterId, p_SectionId, p_TableName);
  CALL uspClassStudents(p_BranchId, p_SemesterId, p_SectionId);
  SELECT StudentId, RollNo, StudentName, BatchId FROM tmpStudentsOnRolls ORDER BY RollNo;
  SELECT d.Period, d.SubjectId, s.ShortForm, s.SubjectName, s.SubjectType, d.BatchId,
    EXISTS (SELECT 1 FROM tblFacultyAssignments f WHERE f.SubjectId = d.SubjectId AND f.SectionName = p_SectionId AND f.EmployeeId = p_employeeid) Mine
  FROM tblTimeTableDetails d JOIN tblSubjects s ON s.SubjectId = d.SubjectId
  WHERE d.SelectionId = ufnTimeTableId(p_BranchId, p_SemesterId, p_SectionId, v_D) AND d.DayId = WEEKDAY(v_D) + 1 ORDER BY d.Period, d.BatchId;
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance = ''', v_D, ''''));
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_Attendance WHERE DOAttendance = ''', v_D, ''' ORDER BY RollNo'));
END//
-- Substitute subject: the class's students, its subjects, and the substitutes on record
DROP PROCEDURE IF EXISTS uspgetsubstitutesubjects//
CREATE PROCEDURE uspgetsubstitutesubjects(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId FROM tblRollNumbers r WHERE r.BranchId = p_branchid AND r.SemesterId = p_semesterid ORDER BY r.RollNo;
  SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType FROM tblSubjects WHERE BranchId = p_branchid AND SemesterId = p_semesterid
  ORDER BY IFNULL(DisplayOrder, SubjectId);
  SELECT t.StudentId, r.RollNo, t.SubjectId, s.ShortForm, t.SubstituteSubjectId, u.ShortForm SubstituteShortForm, u.SubjectName SubstituteSubjectName
  FROM tblsubstitutesubjects t JOIN tblRollNumbers r ON r.StudentId = t.StudentId JOIN tblSubjects s ON s.SubjectId = t.SubjectId
    LEFT JOIN tblSubjects u ON u.SubjectId = t.SubstituteSubjectId
  WHERE r.BranchId = p_branchid AND r.SemesterId = p_semesterid ORDER BY r.RollNo;
END//
-- the day's attendance of a class for faculty adjustment: the periods entered, the day's timetable, the class's subjects
DROP PROCEDURE IF EXISTS uspGetAttendanceForFacultyAdjustment//
CREATE PROCEDURE uspGetAttendanceForFacultyAdjustment(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DOA VARCHAR(10),
  OUT p_TableName VARCHAR(50))
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspEnsureClassTable(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_TableName);
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance = ''', v_D, ''''));
  SELECT d.Period, d.SubjectId, s.ShortForm, s.SubjectName, s.SubjectType, d.BatchId FROM tblTimeTableDetails d JOIN tblSubjects s ON s.SubjectId = d.SubjectId
  WHERE d.SelectionId = ufnTimeTableId(p_BranchId, p_SemesterId, p_Section, v_D) AND d.DayId = WEEKDAY(v_D) + 1 ORDER BY d.Period, d.BatchId;
  SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId
  ORDER BY IFNULL(DisplayOrder, SubjectId);
END//
DELIMITER ;
