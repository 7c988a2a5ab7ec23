DELIMITER //
-- a day's attendance to be entered again: its held periods (or, IsStudentException, its students' marks) are cleared for the rows that come
-- next; SerialNo: the month's serial in _AttendanceHeld
DROP PROCEDURE IF EXISTS uspUpdateStudentMonthlyAttendance//
CREATE PROCEDURE uspUpdateStudentMonthlyAttendance(IN p_TableName VARCHAR(50), IN p_DOA VARCHAR(11), IN p_NoOfPeriods INT, IN p_MonthNYear CHAR(7), OUT p_SerialNo INT,
  IN p_IsStudentException TINYINT(1), IN p_DayId INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  IF IFNULL(p_IsStudentException, 0) = 1 THEN
    CALL uspExecSql(CONCAT('DELETE FROM ', p_TableName, '_Attendance WHERE DOAttendance = ''', v_D, ''''));
  ELSE
    CALL uspExecSql(CONCAT('DELETE FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance = ''', v_D, ''''));
  END IF;
  SET @heldSerial = NULL;
  CALL uspExecSql(CONCAT('SELECT MAX(SerialNo) INTO @heldSerial FROM ', p_TableName, '_AttendanceHeld WHERE MonthNYear = ''', DATE_FORMAT(v_D, '%m-%Y'), ''''));
  IF @heldSerial IS NULL THEN CALL uspExecSql(CONCAT('SELECT IFNULL(MAX(SerialNo), 0) + 1 INTO @heldSerial FROM ', p_TableName, '_AttendanceHeld')); END IF;
  SET p_SerialNo = @heldSerial;
END//
-- a class's attendance on a day (DOA: its periods, marks and students), or for the general report (FromDate..ToDate): the periods held a day
-- and batch (BatchId 0 the whole class), the periods each student was absent, and the students with their lab batch
DROP PROCEDURE IF EXISTS uspGetStudentsDayAttendance//
CREATE PROCEDURE uspGetStudentsDayAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DOA VARCHAR(11),
  OUT p_TableName VARCHAR(50), IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11), IN p_IsForGeneralReport TINYINT(1))
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  DECLARE v_Cols, v_Range VARCHAR(1000);
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspEnsureClassTable(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_TableName);
  CALL uspClassStudents(p_BranchId, p_SemesterId, p_Section);
  IF IFNULL(p_IsForGeneralReport, 0) = 1 THEN
    CALL uspSlots(p_TableName, IFNULL(fnToDate(p_FromDate), '1900-01-01'), IFNULL(fnToDate(p_ToDate), '9999-12-31'), p_BranchId, p_SemesterId, p_Section);
    -- a day's row (its periods, and those held for the whole class) and a row a day and lab batch; a student's row a day (his marks, and the
    -- periods he was absent in those held for him); read by GetGeneralAttendanceData and, by the period columns, GetGeneralAttendanceData_Old
    SELECT GROUP_CONCAT(COLUMN_NAME ORDER BY CAST(SUBSTRING(COLUMN_NAME, 7) AS UNSIGNED)) INTO v_Cols
    FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(CONCAT(p_TableName, '_attendanceperiods')) AND COLUMN_NAME REGEXP '^Period[0-9]+$';
    DROP TEMPORARY TABLE IF EXISTS tmpDay0, tmpDayB, tmpAbsentPeriods;
    CREATE TEMPORARY TABLE tmpDay0 ENGINE=MEMORY SELECT DOA, COUNT(DISTINCT Period) n FROM tmpHeldPeriods WHERE BatchId = 0 GROUP BY DOA;
    CREATE TEMPORARY TABLE tmpDayB ENGINE=MEMORY SELECT DOA, BatchId, COUNT(DISTINCT Period) n FROM tmpHeldPeriods WHERE BatchId > 0 GROUP BY DOA, BatchId;
    CREATE TEMPORARY TABLE tmpAbsentPeriods ENGINE=MEMORY SELECT m.RollNo, m.DOA, COUNT(DISTINCT m.Period) n
    FROM tmpAttendanceMarks m JOIN tmpStudentsOnRolls st ON st.RollNo = m.RollNo JOIN tmpHeldPeriods h ON h.DOA = m.DOA AND h.Period = m.Period AND h.BatchId IN (0, st.BatchId)
    WHERE m.Status = 'A' GROUP BY m.RollNo, m.DOA;
    SET v_Range = CONCAT(' BETWEEN ''', IFNULL(fnToDate(p_FromDate), '1900-01-01'), ''' AND ''', IFNULL(fnToDate(p_ToDate), '9999-12-31'), '''');
    CALL uspExecSql(CONCAT('SELECT p.DOAttendance, DATE_FORMAT(p.DOAttendance, ''%d/%m/%Y'') DOA, ', v_Cols, ', IFNULL(d.n, 0) NoOfPeriods, 0 BatchId FROM ',
      p_TableName, '_AttendancePeriods p LEFT JOIN tmpDay0 d ON d.DOA = p.DOAttendance WHERE p.DOAttendance', v_Range,
      ' UNION ALL SELECT NULL, DATE_FORMAT(DOA, ''%d/%m/%Y''), ', REGEXP_REPLACE(v_Cols, 'Period[0-9]+', 'NULL'), ', n, BatchId FROM tmpDayB ORDER BY 2, 1 DESC'));
    CALL uspExecSql(CONCAT('SELECT a.RollNo, a.DOAttendance, DATE_FORMAT(a.DOAttendance, ''%d/%m/%Y'') DOA, a.', REPLACE(v_Cols, ',', ', a.'),
      ', st.StudentId, IFNULL(x.n, 0) NoOfPeriods, 0 BatchId FROM ', p_TableName, '_Attendance a JOIN tmpStudentsOnRolls st ON st.RollNo = a.RollNo',
      ' LEFT JOIN tmpAbsentPeriods x ON x.RollNo = a.RollNo AND x.DOA = a.DOAttendance WHERE a.DOAttendance', v_Range, ' ORDER BY a.RollNo, a.DOAttendance'));
    SELECT StudentId, RollNo, StudentName, JoinDate, BatchId FROM tmpStudentsOnRolls ORDER BY RollNo;
  ELSE
    IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
    CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance = ''', v_D, ''''));
    CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_Attendance WHERE DOAttendance = ''', v_D, ''' ORDER BY RollNo'));
    SELECT StudentId, RollNo, StudentName, BatchId FROM tmpStudentsOnRolls ORDER BY RollNo;
  END IF;
END//
-- faculty adjustment of a class on a day: the day's timetable with its faculty, the adjustments made, the teaching staff; NoOfBatches of its labs
DROP PROCEDURE IF EXISTS uspGetDetailsToFacultyAdjustments//
CREATE PROCEDURE uspGetDetailsToFacultyAdjustments(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DOA VARCHAR(11), OUT p_NoOfBatches INT)
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  SELECT IFNULL(MAX(NoOfBatches), 1) INTO p_NoOfBatches FROM tblLabBatches WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = p_Section;
  SELECT d.Period, d.SubjectId, s.ShortForm, s.SubjectName, s.SubjectType, d.BatchId, f.EmployeeId, e.EmployeeName
  FROM tblTimeTableDetails d JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    LEFT JOIN tblFacultyAssignments f ON f.SubjectId = d.SubjectId AND f.SectionName = p_Section LEFT JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
  WHERE d.SelectionId = ufnTimeTableId(p_BranchId, p_SemesterId, p_Section, v_D) AND d.DayId = WEEKDAY(v_D) + 1 ORDER BY d.Period, d.BatchId;
  SELECT a.SerialNo, a.StrPeriods, a.IsLabAdjustment, t.Period, t.SubjectId, s.ShortForm, s.SubjectName, t.EmployeeId, e.EmployeeName
  FROM tblFacultyAdjustments a JOIN tblFacultyAdjustmentDetails t ON t.SerialNo = a.SerialNo JOIN tblSubjects s ON s.SubjectId = t.SubjectId
    JOIN tblEmployees e ON e.EmployeeId = t.EmployeeId
  WHERE a.BranchId = p_BranchId AND a.SemesterId = p_SemesterId AND a.SectionId = p_Section AND a.DOA = v_D ORDER BY t.Period;
  SELECT e.EmployeeId, e.EmployeeName, e.DepartmentId, d.DepartmentName FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE e.EmployeeType = 'T' AND IFNULL(e.Status, 'W') = 'W' ORDER BY e.EmployeeName;
END//
-- an adjustment's head (Mode I new, U change: its periods are put in again next by SqlBulkCopy, D remove)
DROP PROCEDURE IF EXISTS uspSaveFacultyAdjustment//
CREATE PROCEDURE uspSaveFacultyAdjustment(IN p_StrPeriods VARCHAR(50), INOUT p_SerialNo INT, IN p_Mode CHAR(1), IN p_BranchId INT, IN p_SemesterId INT,
  IN p_SectionId INT, IN p_DOA VARCHAR(11), IN p_IsLabAdjustment TINYINT(1))
BEGIN
  IF p_Mode = 'D' THEN
    DELETE FROM tblFacultyAdjustments WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblFacultyAdjustments SET StrPeriods = p_StrPeriods, DOA = IFNULL(fnToDate(p_DOA), DOA), IsLabAdjustment = IFNULL(p_IsLabAdjustment, 0) WHERE SerialNo = p_SerialNo;
    DELETE FROM tblFacultyAdjustmentDetails WHERE SerialNo = p_SerialNo;
  ELSE
    IF fnToDate(p_DOA) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
    INSERT INTO tblFacultyAdjustments (BranchId, SemesterId, SectionId, DOA, StrPeriods, IsLabAdjustment)
      VALUES (p_BranchId, p_SemesterId, IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId), fnToDate(p_DOA), p_StrPeriods, IFNULL(p_IsLabAdjustment, 0));
    SET p_SerialNo = LAST_INSERT_ID();
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetDayFacultyAdjustments//
CREATE PROCEDURE uspGetDayFacultyAdjustments(IN p_DateOn VARCHAR(11))
BEGIN
  SELECT a.SerialNo, a.BranchId, b.BranchName, b.ShortName BranchShortName, a.SemesterId, m.SemesterName, a.SectionId, t.Period, t.SubjectId, s.ShortForm,
    s.SubjectName, t.EmployeeId, e.EmployeeName, a.StrPeriods, a.IsLabAdjustment
  FROM tblFacultyAdjustments a JOIN tblFacultyAdjustmentDetails t ON t.SerialNo = a.SerialNo JOIN tblSubjects s ON s.SubjectId = t.SubjectId
    JOIN tblEmployees e ON e.EmployeeId = t.EmployeeId JOIN tblBranches b ON b.BranchId = a.BranchId JOIN tblSemesters m ON m.SemesterId = a.SemesterId
  WHERE a.DOA = fnToDate(p_DateOn) ORDER BY e.EmployeeName, t.Period;
END//
-- the periods a faculty takes in a class on a day (temporary tmpFacultyDayPeriods): his subjects in the day's timetable less the periods given to others,
-- and (Substitutes) the periods given to him; Substitutes 1: those only
DROP PROCEDURE IF EXISTS uspFacultyPeriods//
CREATE PROCEDURE uspFacultyPeriods(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_D DATE, IN p_EmployeeId INT, IN p_OnlySubstitutes TINYINT(1))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpFacultyDayPeriods;
  CREATE TEMPORARY TABLE tmpFacultyDayPeriods (Period INT, SubjectId INT, BatchId INT, IsAdjusted TINYINT(1)) ENGINE=MEMORY;
  IF p_OnlySubstitutes = 0 THEN
    INSERT INTO tmpFacultyDayPeriods SELECT d.Period, d.SubjectId, d.BatchId, 0 FROM tblTimeTableDetails d
    WHERE d.SelectionId = ufnTimeTableId(p_BranchId, p_SemesterId, p_Section, p_D) AND d.DayId = WEEKDAY(p_D) + 1
      AND EXISTS (SELECT 1 FROM tblFacultyAssignments f WHERE f.SubjectId = d.SubjectId AND f.SectionName = p_Section AND f.EmployeeId = p_EmployeeId)
      AND NOT EXISTS (SELECT 1 FROM tblFacultyAdjustments a JOIN tblFacultyAdjustmentDetails t ON t.SerialNo = a.SerialNo WHERE a.BranchId = p_BranchId
        AND a.SemesterId = p_SemesterId AND a.SectionId = p_Section AND a.DOA = p_D AND t.Period = d.Period AND t.EmployeeId <> p_EmployeeId);
  END IF;
  INSERT INTO tmpFacultyDayPeriods SELECT t.Period, t.SubjectId, 0, 1 FROM tblFacultyAdjustments a JOIN tblFacultyAdjustmentDetails t ON t.SerialNo = a.SerialNo
  WHERE a.BranchId = p_BranchId AND a.SemesterId = p_SemesterId AND a.SectionId = p_Section AND a.DOA = p_D AND t.EmployeeId = p_EmployeeId;
END//
DROP PROCEDURE IF EXISTS uspFacultyDay//
CREATE PROCEDURE uspFacultyDay(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DOA VARCHAR(11), IN p_EmployeeId INT, IN p_OnlySubstitutes TINYINT(1),
  OUT p_TableName VARCHAR(50))
BEGIN
  -- the faculty's periods, the class's students, the periods and marks entered that day
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspEnsureClassTable(NULL, p_BranchId, p_SemesterId, p_Section, p_TableName);
  CALL uspFacultyPeriods(p_BranchId, p_SemesterId, p_Section, v_D, p_EmployeeId, p_OnlySubstitutes);
  SELECT m.Period, m.SubjectId, s.ShortForm, s.SubjectName, s.SubjectType, m.BatchId, m.IsAdjusted FROM tmpFacultyDayPeriods m JOIN tblSubjects s ON s.SubjectId = m.SubjectId
  ORDER BY m.Period;
  CALL uspClassStudents(p_BranchId, p_SemesterId, p_Section);
  SELECT StudentId, RollNo, StudentName, BatchId FROM tmpStudentsOnRolls ORDER BY RollNo;
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_AttendancePeriods WHERE DOAttendance = ''', v_D, ''''));
  CALL uspExecSql(CONCAT('SELECT * FROM ', p_TableName, '_Attendance WHERE DOAttendance = ''', v_D, ''' ORDER BY RollNo'));
END//
DROP PROCEDURE IF EXISTS uspGetFacultySubjectsOnDay//
CREATE PROCEDURE uspGetFacultySubjectsOnDay(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DOA VARCHAR(11), IN p_EmployeeId INT)
BEGIN
  DECLARE v_T VARCHAR(50);
  CALL uspFacultyDay(p_BranchId, p_SemesterId, p_Section, p_DOA, p_EmployeeId, 0, v_T);
END//
DROP PROCEDURE IF EXISTS uspGetFacultySubjectsOnDayNew//
CREATE PROCEDURE uspGetFacultySubjectsOnDayNew(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DOA VARCHAR(11), IN p_EmployeeId INT, OUT p_TableName VARCHAR(50))
BEGIN
  CALL uspFacultyDay(p_BranchId, p_SemesterId, p_Section, p_DOA, p_EmployeeId, 0, p_TableName);
END//
DROP PROCEDURE IF EXISTS uspGetFacultySubstituteSubjectsOnDay//
CREATE PROCEDURE uspGetFacultySubstituteSubjectsOnDay(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_DOA VARCHAR(11), IN p_EmployeeId INT,
  OUT p_TableName VARCHAR(50))
BEGIN
  CALL uspFacultyDay(p_BranchId, p_SemesterId, p_Section, p_DOA, p_EmployeeId, 1, p_TableName);
END//
-- the elective subjects a faculty takes in a branch and semester on a day: the slots of every section with its attendance table, and those sections' students
DROP PROCEDURE IF EXISTS uspgetfacultyelectivesubjects//
CREATE PROCEDURE uspgetfacultyelectivesubjects(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_doa VARCHAR(30), IN p_facultyid INT,
  OUT p_tablename VARCHAR(50))
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_doa);
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_Sec INT;
  DECLARE v_T VARCHAR(50);
  DECLARE c CURSOR FOR SELECT DISTINCT f.SectionName FROM tblFacultyAssignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId
    WHERE f.EmployeeId = p_facultyid AND s.BranchId = p_branchid AND s.SemesterId = p_semesterid AND s.SubjectType = 'Z';
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpSectionTables;
  CREATE TEMPORARY TABLE tmpSectionTables (SectionId INT PRIMARY KEY, TableName VARCHAR(50)) ENGINE=MEMORY;
  OPEN c;
  l: LOOP
    FETCH c INTO v_Sec;
    IF v_Done = 1 THEN LEAVE l; END IF;
    CALL uspEnsureClassTable(p_courseid, p_branchid, p_semesterid, v_Sec, v_T);
    INSERT INTO tmpSectionTables VALUES (v_Sec, v_T);
    IF p_tablename IS NULL THEN SET p_tablename = v_T; END IF;
  END LOOP;
  CLOSE c;
  SELECT x.SectionId, x.TableName, d.Period, d.SubjectId, s.ShortForm, s.SubjectName FROM tmpSectionTables x
    JOIN tblTimeTableDetails d ON d.SelectionId = ufnTimeTableId(p_branchid, p_semesterid, x.SectionId, v_D) AND d.DayId = WEEKDAY(v_D) + 1
    JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    JOIN tblFacultyAssignments f ON f.SubjectId = d.SubjectId AND f.SectionName = x.SectionId AND f.EmployeeId = p_facultyid
  WHERE s.SubjectType = 'Z' ORDER BY x.SectionId, d.Period;
  SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId FROM tblRollNumbers r JOIN tmpSectionTables x ON x.SectionId = r.SectionId
  WHERE r.BranchId = p_branchid AND r.SemesterId = p_semesterid ORDER BY r.SectionId, r.RollNo;
END//
DELIMITER ;
