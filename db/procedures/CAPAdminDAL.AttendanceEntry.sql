DELIMITER //
-- India time (the code's history rows are stamped with it)
DROP FUNCTION IF EXISTS ufngetindiantime//
CREATE FUNCTION ufngetindiantime() RETURNS DATETIME NOT DETERMINISTIC NO SQL
BEGIN
  RETURN UTC_TIMESTAMP() + INTERVAL 330 MINUTE;
END//
-- a faculty's attendance of a class on a day: the day's periods row and marks if entered (else none: a new day, with the tables' columns)
DROP PROCEDURE IF EXISTS uspSaveAttendanceByFaculty//
CREATE PROCEDURE uspSaveAttendanceByFaculty(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DOA VARCHAR(11), OUT p_TableName VARCHAR(50))
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  CALL uspEnsureClassTable(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_TableName);
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance = ''', v_D, ''''));
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_Attendance WHERE DOAttendance = ''', v_D, ''' ORDER BY RollNo'));
END//
-- removes attendance between two dates: a class's (all of it, or one subject's periods, or one period) or one student's (RollNo); the months are counted again
DROP PROCEDURE IF EXISTS uspdeleteclassattendance//
CREATE PROCEDURE uspdeleteclassattendance(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_sectionid INT, IN p_fromdate VARCHAR(11),
  IN p_todate VARCHAR(11), IN p_subjectid INT, IN p_strperiod VARCHAR(20), IN p_deletedby INT, IN p_rollno VARCHAR(15))
BEGIN
  DECLARE v_From DATE DEFAULT fnToDate(p_fromdate);
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_todate), fnToDate(p_fromdate));
  DECLARE v_T, v_Range, v_Short VARCHAR(200);
  DECLARE v_N, i INT DEFAULT 1;
  DECLARE v_M DATE;
  IF v_From IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid from date'; END IF;
  IF p_rollno IS NOT NULL THEN
    SELECT CId, BranchId, SemesterId, SectionId INTO p_courseid, p_branchid, p_semesterid, p_sectionid FROM tblRollNumbers WHERE RollNo = p_rollno;
    IF p_branchid IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  END IF;
  CALL uspEnsureClassTable(p_courseid, p_branchid, p_semesterid, p_sectionid, v_T);
  SET v_Range = CONCAT(' BETWEEN ''', v_From, ''' AND ''', v_To, '''');
  SELECT ShortForm INTO v_Short FROM tblSubjects WHERE SubjectId = p_subjectid;
  IF p_subjectid IS NULL AND NULLIF(p_strperiod, '') IS NULL THEN
    CALL uspExecSql(CONCAT('DELETE FROM ', v_T, '_Attendance WHERE DOAttendance', v_Range, IF(p_rollno IS NULL, '', CONCAT(' AND RollNo = ', QUOTE(p_rollno)))));
    IF p_rollno IS NULL THEN CALL uspExecSql(CONCAT('DELETE FROM ', v_T, '_AttendancePeriods WHERE DOAttendance', v_Range)); END IF;
  ELSE
    SELECT COUNT(*) INTO v_N FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(CONCAT(v_T, '_attendanceperiods'))
      AND COLUMN_NAME REGEXP '^Period[0-9]+$';
    WHILE i <= v_N DO
      IF NULLIF(p_strperiod, '') IS NULL OR FIND_IN_SET(i, p_strperiod) > 0 THEN
        CALL uspExecSql(CONCAT('UPDATE ', v_T, '_Attendance a JOIN ', v_T, '_AttendancePeriods p ON p.DOAttendance = a.DOAttendance SET a.Period', i,
          ' = NULL WHERE a.DOAttendance', v_Range, IF(p_rollno IS NULL, '', CONCAT(' AND a.RollNo = ', QUOTE(p_rollno))),
          IF(p_subjectid IS NULL, '', CONCAT(' AND p.Period', i, ' IN (', QUOTE(IFNULL(v_Short, '')), ', ', QUOTE(p_subjectid), ')'))));
        IF p_rollno IS NULL THEN
          CALL uspExecSql(CONCAT('UPDATE ', v_T, '_AttendancePeriods SET Period', i, ' = NULL WHERE DOAttendance', v_Range,
            IF(p_subjectid IS NULL, '', CONCAT(' AND Period', i, ' IN (', QUOTE(IFNULL(v_Short, '')), ', ', QUOTE(p_subjectid), ')'))));
        END IF;
      END IF;
      SET i = i + 1;
    END WHILE;
  END IF;
  INSERT INTO tblecaphistory (HistoryType, HistoryMode, UserId, HistoryDate) VALUES ('A', 'D', p_deletedby, ufngetindiantime());
  SET v_M = DATE_SUB(v_From, INTERVAL DAY(v_From) - 1 DAY);
  WHILE v_M <= v_To DO
    CALL uspCalculateClassesHeldAndAttend(p_courseid, p_semesterid, v_T, DATE_FORMAT(v_M, '%Y-%m-%d'), p_branchid, p_sectionid, 'D', NULL, 0);
    SET v_M = v_M + INTERVAL 1 MONTH;
  END WHILE;
END//
-- counts a class's month (heldmonth, heldyear) again
DROP PROCEDURE IF EXISTS usp_attendancecalculateprocess//
CREATE PROCEDURE usp_attendancecalculateprocess(IN p_courseid INT, IN p_brid INT, IN p_semesterid INT, IN p_secid INT, IN p_heldmonth VARCHAR(2), IN p_heldyear VARCHAR(4))
BEGIN
  DECLARE v_T VARCHAR(50);
  IF STR_TO_DATE(CONCAT(p_heldyear, '-', p_heldmonth, '-01'), '%Y-%m-%d') IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid month'; END IF;
  CALL uspEnsureClassTable(p_courseid, p_brid, p_semesterid, p_secid, v_T);
  CALL uspCalculateClassesHeldAndAttend(p_courseid, p_semesterid, v_T, CONCAT(p_heldyear, '-', LPAD(p_heldmonth, 2, '0'), '-01'), p_brid, p_secid, 'U', NULL, 0);
END//
-- extra classes (Mode I new, U change, D remove)
DROP PROCEDURE IF EXISTS uspSaveExtraClassWork//
CREATE PROCEDURE uspSaveExtraClassWork(IN p_SerialNo INT, IN p_ClassOn VARCHAR(11), IN p_SubjectId INT, IN p_NoOfPeriods INT, IN p_Section INT, IN p_Mode CHAR(1),
  IN p_BatchId INT, IN p_NoOfBatches INT)
BEGIN
  IF p_Mode = 'D' THEN
    DELETE FROM tblExtraClassWork WHERE SerialNo = p_SerialNo;
  ELSE
    IF fnToDate(p_ClassOn) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
    IF p_Mode = 'U' THEN
      UPDATE tblExtraClassWork SET ClassOn = fnToDate(p_ClassOn), SubjectId = p_SubjectId, NoOfPeriods = p_NoOfPeriods, SectionId = IF(IFNULL(p_Section, 0) = 0, 1, p_Section),
        BatchId = p_BatchId, NoOfBatches = p_NoOfBatches WHERE SerialNo = p_SerialNo;
    ELSE
      INSERT INTO tblExtraClassWork (ClassOn, SubjectId, NoOfPeriods, SectionId, BatchId, NoOfBatches)
        VALUES (fnToDate(p_ClassOn), p_SubjectId, IFNULL(p_NoOfPeriods, 1), IF(IFNULL(p_Section, 0) = 0, 1, p_Section), p_BatchId, p_NoOfBatches);
    END IF;
  END IF;
END//
-- extra classes of a class on a day, or (class not given) of every class that day
DROP PROCEDURE IF EXISTS uspGetExtraClassWorkDetails//
CREATE PROCEDURE uspGetExtraClassWorkDetails(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ClassOn VARCHAR(11))
BEGIN
  SELECT x.SerialNo, DATE_FORMAT(x.ClassOn, '%d/%m/%Y') ClassOn, x.SubjectId, s.ShortForm, s.SubjectName, s.SubjectType, x.NoOfPeriods, x.SectionId, x.BatchId, x.NoOfBatches,
    x.HeldStatus, s.BranchId, b.BranchName, b.ShortName BranchShortName, s.SemesterId, m.SemesterName
  FROM tblExtraClassWork x JOIN tblSubjects s ON s.SubjectId = x.SubjectId JOIN tblBranches b ON b.BranchId = s.BranchId JOIN tblSemesters m ON m.SemesterId = s.SemesterId
  WHERE (NULLIF(p_ClassOn, '') IS NULL OR x.ClassOn = fnToDate(p_ClassOn)) AND (p_BranchId IS NULL OR s.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR s.SemesterId = p_SemesterId) AND (p_BranchId IS NULL OR x.SectionId = IF(IFNULL(p_Section, 0) = 0, 1, p_Section))
  ORDER BY x.ClassOn, b.BranchName, x.SectionId, s.SubjectName;
END//
-- the biometric punches (Checkinout, USERID the employee's DeviceId) of the days between two dates, summed up a day: first in, last out
DROP PROCEDURE IF EXISTS uspExporttBioAttendance//
CREATE PROCEDURE uspExporttBioAttendance(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  DECLARE v_From DATE DEFAULT fnToDate(p_FromDate);
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_ToDate), fnToDate(p_FromDate));
  IF v_From IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid from date'; END IF;
  DELETE FROM tblBioAttendance WHERE AttendanceDate BETWEEN v_From AND v_To;
  INSERT INTO tblBioAttendance (EmployeeId, AttendanceDate, InTime, OutTime, Punches)
  SELECT e.EmployeeId, DATE(c.CHECKTIME), MIN(c.CHECKTIME), IF(COUNT(*) > 1, MAX(c.CHECKTIME), NULL), COUNT(*)
  FROM Checkinout c JOIN tblEmployees e ON e.DeviceId = CAST(c.USERID AS CHAR)
  WHERE c.CHECKTIME >= v_From AND c.CHECKTIME < v_To + INTERVAL 1 DAY GROUP BY e.EmployeeId, DATE(c.CHECKTIME);
END//
DELIMITER ;
