DELIMITER //
-- ids that reach the DAL as TinyInt take the lowest free number, so they stay under 256 (tried again when another session took it)
DROP PROCEDURE IF EXISTS uspInsertBranches//
CREATE PROCEDURE uspInsertBranches(IN p_BranchId INT, IN p_CourseId INT, IN p_BranchName VARCHAR(100), IN p_DepartmentId INT, IN p_ShortName VARCHAR(10), IN p_BranchCode VARCHAR(3))
BEGIN
  DECLARE v_Id, v_Dup, v_Try INT;
  IF IFNULL(p_BranchId, 0) = 0 THEN
    SET v_Dup = 1, v_Try = 0;
    WHILE v_Dup = 1 AND v_Try < 8 DO
      BEGIN
        DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
        SET v_Dup = 0, v_Try = v_Try + 1;
        SELECT IFNULL(MIN(t.BranchId + 1), 1) INTO v_Id FROM (SELECT 0 BranchId UNION ALL SELECT BranchId FROM tblBranches) t
          WHERE NOT EXISTS (SELECT 1 FROM tblBranches u WHERE u.BranchId = t.BranchId + 1);
        INSERT INTO tblBranches (BranchId, CourseId, BranchName, ShortName, BranchCode, DepartmentId)
          VALUES (v_Id, p_CourseId, p_BranchName, p_ShortName, p_BranchCode, NULLIF(p_DepartmentId, 0));
      END;
    END WHILE;
    IF v_Dup = 1 THEN
        INSERT INTO tblBranches (BranchId, CourseId, BranchName, ShortName, BranchCode, DepartmentId)
          VALUES (v_Id, p_CourseId, p_BranchName, p_ShortName, p_BranchCode, NULLIF(p_DepartmentId, 0));
    END IF;
  ELSE
    UPDATE tblBranches SET CourseId = p_CourseId, BranchName = p_BranchName, ShortName = p_ShortName, BranchCode = p_BranchCode,
      DepartmentId = NULLIF(p_DepartmentId, 0) WHERE BranchId = p_BranchId;
  END IF;
END//
-- branches of a course, its semesters, and (ShowSections) each branch's sections
DROP PROCEDURE IF EXISTS uspGetBranchesByCourseId//
CREATE PROCEDURE uspGetBranchesByCourseId(IN p_CourseId INT, IN p_ShowSections TINYINT(1))
BEGIN
  SELECT b.BranchId, b.BranchName, b.ShortName, b.BranchCode, b.CourseId, c.CourseName, b.DepartmentId, d.DepartmentName, b.Sections
    FROM tblBranches b JOIN tblCourses c ON c.CourseId = b.CourseId LEFT JOIN tblDepartments d ON d.DepartmentId = b.DepartmentId
    WHERE b.CourseId = p_CourseId ORDER BY b.BranchName;
  SELECT s.SemesterId, s.SemesterName, s.YearId, y.YearName, s.SemesterNo FROM tblSemesters s JOIN tblYears y ON y.YearId = s.YearId
    WHERE s.CourseId = p_CourseId ORDER BY s.SemesterNo;
  IF p_ShowSections = 1 THEN
    SELECT b.BranchId, x.SectionId, x.SectionName FROM tblBranches b JOIN tblSections x ON x.SectionId <= b.Sections
      WHERE b.CourseId = p_CourseId ORDER BY b.BranchId, x.SectionId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspUpdateBranch//
CREATE PROCEDURE uspUpdateBranch(IN p_BranchId INT, IN p_DepartmentId INT, IN p_Sections INT)
BEGIN
  UPDATE tblBranches SET DepartmentId = NULLIF(p_DepartmentId, 0), Sections = IF(IFNULL(p_Sections, 0) > 0, p_Sections, Sections) WHERE BranchId = p_BranchId;
END//
-- a branch no longer referred to; its per-class tables go with it
DROP PROCEDURE IF EXISTS uspDeleteBranch//
CREATE PROCEDURE uspDeleteBranch(IN p_BranchId INT)
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_Done INT DEFAULT 0;
  DECLARE cur CURSOR FOR SELECT t.TABLE_NAME FROM information_schema.TABLES t JOIN tblClassTables c ON LEFT(t.TABLE_NAME, LENGTH(c.TableName) + 1) = CONCAT(c.TableName, '_')
    WHERE t.TABLE_SCHEMA = DATABASE() AND c.BranchId = p_BranchId;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  DELETE FROM tblBranches WHERE BranchId = p_BranchId;
  OPEN cur;
  l: LOOP
    FETCH cur INTO v_T;
    IF v_Done = 1 THEN LEAVE l; END IF;
    CALL uspExecSql(CONCAT('DROP TABLE IF EXISTS `', v_T, '`'));
  END LOOP;
  CLOSE cur;
  DELETE FROM tblClassTables WHERE BranchId = p_BranchId;
END//
-- a date as the code writes it (dd-MMM-yyyy, dd/MM/yyyy, dd-MM-yyyy, yyyy-MM-dd, dd MMM yyyy); NULL when empty or impossible (31-Feb, day 0)
DROP FUNCTION IF EXISTS fnToDate//
CREATE FUNCTION fnToDate(p_Date VARCHAR(30)) RETURNS DATE DETERMINISTIC
BEGIN
  DECLARE v VARCHAR(30) DEFAULT TRIM(p_Date);
  DECLARE d DATE;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION RETURN NULL;
  IF v IS NULL OR v = '' THEN RETURN NULL; END IF;
  IF v REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}' THEN SET d = STR_TO_DATE(REGEXP_SUBSTR(v, '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}'), '%Y-%m-%d');
  ELSEIF v REGEXP '^[0-9]{1,2}[-/. ][A-Za-z]{3}[-/. ][0-9]{4}' THEN SET d = STR_TO_DATE(REGEXP_REPLACE(REGEXP_SUBSTR(v, '^[0-9]{1,2}[-/. ][A-Za-z]{3}[-/. ][0-9]{4}'), '[/. ]', '-'), '%d-%b-%Y');
  ELSEIF v REGEXP '^[0-9]{1,2}[-/.][0-9]{1,2}[-/.][0-9]{4}' THEN SET d = STR_TO_DATE(REGEXP_REPLACE(REGEXP_SUBSTR(v, '^[0-9]{1,2}[-/.][0-9]{1,2}[-/.][0-9]{4}'), '[/.]', '-'), '%d-%m-%Y');
  END IF;
  RETURN IF(DAY(d) = 0 OR MONTH(d) = 0, NULL, d);
END//
-- due dates of tblFeesDues kept as yyyy-mm-dd text whatever form they are written in; when one SET moves DueDate and sets Permission=DueDate
-- (UpdateStudentFees), Permission keeps the earlier due date, as SQL Server's SET reads the row as it was
DROP TRIGGER IF EXISTS trgFeesDuesInsert//
CREATE TRIGGER trgFeesDuesInsert BEFORE INSERT ON tblFeesDues FOR EACH ROW
b: BEGIN
  IF @capRestoring IS NOT NULL THEN LEAVE b; END IF;
  SET NEW.DueDate = IFNULL(DATE_FORMAT(fnToDate(NEW.DueDate), '%Y-%m-%d'), NULLIF(NEW.DueDate, '')),
    NEW.Permission = IFNULL(DATE_FORMAT(fnToDate(NEW.Permission), '%Y-%m-%d'), NULLIF(NEW.Permission, ''));
END//
DROP TRIGGER IF EXISTS trgFeesDuesUpdate//
CREATE TRIGGER trgFeesDuesUpdate BEFORE UPDATE ON tblFeesDues FOR EACH ROW
b: BEGIN
  IF @capRestoring IS NOT NULL THEN LEAVE b; END IF;
  SET NEW.DueDate = IFNULL(DATE_FORMAT(fnToDate(NEW.DueDate), '%Y-%m-%d'), NULLIF(NEW.DueDate, '')),
    NEW.Permission = IFNULL(DATE_FORMAT(fnToDate(NEW.Permission), '%Y-%m-%d'), NULLIF(NEW.Permission, ''));
  IF NOT (NEW.DueDate <=> OLD.DueDate) AND NEW.Permission <=> NEW.DueDate AND NOT (NEW.Permission <=> OLD.Permission) THEN
    SET NEW.Permission = OLD.DueDate;
  END IF;
END//
-- the base name of a class's per-class tables for the current academic year, registered in tblClassTables
DROP PROCEDURE IF EXISTS uspGetClassTableName//
CREATE PROCEDURE uspGetClassTableName(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, OUT p_TableName VARCHAR(50))
BEGIN
  DECLARE v_Year INT;
  SELECT IFNULL((SELECT MAX(FromYear) FROM tblAcadamicYear), YEAR(CURDATE())) INTO v_Year;
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  INSERT IGNORE INTO tblClassTables (CourseId, BranchId, SemesterId, SectionId, AcadamicYear)
    VALUES (IFNULL(p_CourseId, (SELECT CourseId FROM tblBranches WHERE BranchId = p_BranchId)), p_BranchId, p_SemesterId, p_SectionId, v_Year);
  IF ROW_COUNT() > 0 THEN
    UPDATE tblClassTables SET TableName = CONCAT('tblclass', ClassTableId) WHERE ClassTableId = LAST_INSERT_ID();
  END IF;
  SELECT TableName INTO p_TableName FROM tblClassTables WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = p_SectionId AND AcadamicYear = v_Year;
END//
DROP PROCEDURE IF EXISTS uspExecSql//
CREATE PROCEDURE uspExecSql(IN p_Sql TEXT)
BEGIN
  SET @uspExecSql = p_Sql;
  PREPARE st FROM @uspExecSql; EXECUTE st; DEALLOCATE PREPARE st;
END//
-- per-class attendance tables: the day's periods (subject of each period), each student's mark per period (P/A),
-- and month-wise classes held / attended per subject
DROP PROCEDURE IF EXISTS uspCreateAttendanceTables//
CREATE PROCEDURE uspCreateAttendanceTables(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT)
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_P VARCHAR(1000) DEFAULT '';
  DECLARE v_A VARCHAR(1000) DEFAULT '';
  DECLARE i INT DEFAULT 1;
  IF NOT EXISTS (SELECT 1 FROM tblBranches WHERE BranchId = p_BranchId) OR NOT EXISTS (SELECT 1 FROM tblSemesters WHERE SemesterId = p_SemesterId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such branch or semester';
  END IF;
  CALL uspGetClassTableName(p_CourseId, p_BranchId, p_SemesterId, p_SectionId, v_T);
  WHILE i <= 10 DO
    SET v_P = CONCAT(v_P, ', Period', i, ' VARCHAR(50) NULL'), v_A = CONCAT(v_A, ', Period', i, ' CHAR(1) NULL'), i = i + 1;
  END WHILE;
  CALL uspExecSql(CONCAT('CREATE TABLE IF NOT EXISTS ', v_T, '_AttendancePeriods (DOAttendance DATE NOT NULL PRIMARY KEY', v_P, ') ENGINE=InnoDB'));
  CALL uspExecSql(CONCAT('CREATE TABLE IF NOT EXISTS ', v_T, '_Attendance (RollNo VARCHAR(15) NOT NULL, DOAttendance DATE NOT NULL', v_A,
    ', PRIMARY KEY (RollNo, DOAttendance)) ENGINE=InnoDB'));
  CALL uspExecSql(CONCAT('CREATE TABLE IF NOT EXISTS ', v_T, '_AttendanceHeld (SerialNo INT NOT NULL, MonthNYear CHAR(7) NULL, SubjectId INT NOT NULL,',
    ' ClassesHeld INT NOT NULL DEFAULT 0, PRIMARY KEY (SerialNo, SubjectId)) ENGINE=InnoDB'));
  CALL uspExecSql(CONCAT('CREATE TABLE IF NOT EXISTS ', v_T, '_AttendanceAttend (SerialNo INT NOT NULL, RollNo VARCHAR(15) NOT NULL, SubjectId INT NOT NULL,',
    ' ClassesAttended INT NOT NULL DEFAULT 0, PRIMARY KEY (SerialNo, RollNo, SubjectId)) ENGINE=InnoDB'));
  UPDATE tblClassTables SET HasAttendance = 1 WHERE TableName = v_T;
END//
-- per-class marks tables: internal exam marks, and final (awarded) marks; CreateType M marks, A attendance, B both
DROP PROCEDURE IF EXISTS uspCreateMarksTables//
CREATE PROCEDURE uspCreateMarksTables(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_CreateType CHAR(1))
BEGIN
  DECLARE v_T VARCHAR(50);
  IF NOT EXISTS (SELECT 1 FROM tblBranches WHERE BranchId = p_BranchId) OR NOT EXISTS (SELECT 1 FROM tblSemesters WHERE SemesterId = p_SemesterId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such branch or semester';
  END IF;
  CALL uspGetClassTableName(p_CourseId, p_BranchId, p_SemesterId, p_SectionId, v_T);
  IF IFNULL(p_CreateType, 'M') IN ('M', 'B') THEN
    CALL uspExecSql(CONCAT('CREATE TABLE IF NOT EXISTS ', v_T, '_Marks (RollNo VARCHAR(15) NOT NULL, ExamId INT NOT NULL, SubjectId INT NOT NULL, Marks DOUBLE NULL,',
      ' PRIMARY KEY (RollNo, ExamId, SubjectId)) ENGINE=InnoDB'));
    CALL uspExecSql(CONCAT('CREATE TABLE IF NOT EXISTS ', v_T, '_FinalMarks (RollNo VARCHAR(15) NOT NULL, SubjectId INT NOT NULL, Marks DOUBLE NULL,',
      ' PRIMARY KEY (RollNo, SubjectId)) ENGINE=InnoDB'));
    UPDATE tblClassTables SET HasMarks = 1 WHERE TableName = v_T;
  END IF;
  IF p_CreateType IN ('A', 'B') THEN CALL uspCreateAttendanceTables(p_CourseId, p_BranchId, p_SemesterId, p_SectionId); END IF;
END//
-- a student's fees still to pay (the payment screen)
DROP PROCEDURE IF EXISTS uspGetFeeTypesByRollNo//
CREATE PROCEDURE uspGetFeeTypesByRollNo(IN p_RegNo VARCHAR(50))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RegNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName Branch, s.SemesterName Semester, r.SectionId
    FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE r.StudentId = v_Id;
  SELECT d.SlNo, d.FeeTypeId, d.RevenueId, h.RevenueName FeeName, d.YearId, y.YearName, d.Amount, d.AmountPaid, d.Amount - d.AmountPaid BalanceAmount,
      DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate, IFNULL(ft.FinePerDay, 0) FinePerDay,
      IF(d.DueDate < CURDATE(), DATEDIFF(CURDATE(), IFNULL(GREATEST(d.DueDate, d.Permission), d.DueDate)), 0) * IFNULL(ft.FinePerDay, 0) FineAmount
    FROM tblFeesDues d JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    LEFT JOIN tblFeeTypes ft ON ft.FeeTypeId = d.FeeTypeId
    WHERE d.StudentId = v_Id AND d.Amount - d.AmountPaid > 0 ORDER BY d.YearId, h.DisplayOrder, h.RevenueName;
END//
-- the lines of a receipt (XML of DataSet DsFees: RevenueId, YearId, PayingAmount or Amount, FineAmount, optional SlNo of the due) put on the receipt and paid off the dues
DROP PROCEDURE IF EXISTS uspApplyReceiptLines//
CREATE PROCEDURE uspApplyReceiptLines(IN p_SlNo INT, IN p_StudentId INT, IN p_XML MEDIUMTEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT IFNULL(ExtractValue(p_XML, 'count(/*/*)'), 0);
  DECLARE v_Rev, v_Year, v_Due INT;
  DECLARE v_Amt, v_Fine DOUBLE;
  WHILE i <= n DO
    SET v_Rev = NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/RevenueId')), '');
    SET v_Year = IFNULL(NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/YearId')), ''), 0);
    SET v_Amt = IFNULL(NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/PayingAmount')), ''), NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/Amount')), ''));
    SET v_Fine = IFNULL(NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/FineAmount')), ''), 0);
    SET v_Due = NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/SlNo')), '');
    IF v_Rev IS NULL AND v_Due IS NOT NULL THEN SELECT RevenueId, YearId INTO v_Rev, v_Year FROM tblFeesDues WHERE SlNo = v_Due; END IF;
    IF v_Rev IS NULL THEN
      SET v_Rev = (SELECT RevenueId FROM tblFeeTypes WHERE FeeTypeId = NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/FeeTypeId')), ''));
    END IF;
    IF v_Due IS NULL THEN
      SELECT MIN(SlNo) INTO v_Due FROM tblFeesDues WHERE StudentId = p_StudentId AND RevenueId = v_Rev AND YearId = v_Year AND Amount > AmountPaid;
    END IF;
    IF v_Due IS NULL THEN SELECT MIN(SlNo) INTO v_Due FROM tblFeesDues WHERE StudentId = p_StudentId AND RevenueId = v_Rev AND YearId = v_Year; END IF;
    -- a fee type of every year (YearId 0, as the fee types list gives it) pays the student's due of that fee type or head, the earliest unpaid first
    IF v_Due IS NULL AND v_Year = 0 THEN
      SELECT SlNo INTO v_Due FROM tblFeesDues WHERE StudentId = p_StudentId
        AND (FeeTypeId = NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/FeeTypeId')), '') OR RevenueId = v_Rev)
        ORDER BY Amount <= AmountPaid, YearId, SlNo LIMIT 1;
      IF v_Due IS NOT NULL THEN SELECT RevenueId, YearId INTO v_Rev, v_Year FROM tblFeesDues WHERE SlNo = v_Due; END IF;
    END IF;
    IF IFNULL(v_Amt, 0) > 0 OR v_Fine > 0 THEN
      INSERT INTO tblFeesPaymentDetails (SlNo, RevenueId, YearId, DueSlNo, Amount, FineAmount) VALUES (p_SlNo, v_Rev, v_Year, v_Due, IFNULL(v_Amt, 0), v_Fine);
      UPDATE tblFeesDues SET BalanceAmount = Amount - AmountPaid - IFNULL(v_Amt, 0), AmountPaid = AmountPaid + IFNULL(v_Amt, 0) WHERE SlNo = v_Due;
    END IF;
    SET i = i + 1, v_Due = NULL, v_Rev = NULL;
  END WHILE;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateFeePayments//
CREATE PROCEDURE uspInsertUpdateFeePayments(INOUT p_SlNo INT, IN p_RollNo VARCHAR(15), IN p_DOP VARCHAR(11), IN p_PayMethod CHAR(2), IN p_BankId INT,
  IN p_DDNo VARCHAR(20), IN p_Branch VARCHAR(50), IN p_DDDate VARCHAR(11), IN p_BankName VARCHAR(100), IN p_XMLData MEDIUMTEXT, INOUT p_ReceiptNo VARCHAR(20),
  IN p_IsCollegeReceipt TINYINT(1), IN p_UserId INT, IN p_groupid INT, IN p_receiptremarks VARCHAR(200))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  IF IFNULL(TRIM(p_ReceiptNo), '') = '' THEN
    SELECT IFNULL(MAX(CAST(ReceiptNo AS UNSIGNED)), 0) + 1 INTO p_ReceiptNo FROM tblFeesPayments WHERE ReceiptNo REGEXP '^[0-9]+$';
  END IF;
  INSERT INTO tblFeesPayments (ReceiptNo, StudentId, RollNo, DOP, PayMethod, BankId, DDNo, Branch, DDDate, BankName, IsCollegeReceipt, GroupId, ReceiptRemarks, UserId)
    VALUES (p_ReceiptNo, v_Id, p_RollNo, IFNULL(fnToDate(p_DOP), CURDATE()), p_PayMethod, NULLIF(p_BankId, 0), p_DDNo, p_Branch, fnToDate(p_DDDate), p_BankName,
      IFNULL(p_IsCollegeReceipt, 1), p_groupid, p_receiptremarks, p_UserId);
  SET p_SlNo = LAST_INSERT_ID();
  CALL uspApplyReceiptLines(p_SlNo, v_Id, p_XMLData);
END//
-- the dues of one fee head for a class (to adjust them); Section 0 all sections
DROP PROCEDURE IF EXISTS uspGetStudentsFees//
CREATE PROCEDURE uspGetStudentsFees(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_FeeTypeId INT, IN p_YearId INT, IN p_SeatType INT)
BEGIN
  SELECT d.SlNo, r.StudentId, r.RollNo, r.StudentName, r.SectionId, h.RevenueName FeeName, y.YearName, d.Amount, d.ActualAmount, d.RAmount, d.AmountPaid,
      d.Amount - d.AmountPaid BalanceAmount, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate, DATE_FORMAT(d.Permission, '%d-%b-%Y') Permission, d.Remarks
    FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblFeesDues d ON d.StudentId = r.StudentId
    JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section)
      AND (d.FeeTypeId = p_FeeTypeId OR (d.FeeTypeId IS NULL AND d.RevenueId = p_FeeTypeId))
      AND (p_YearId IS NULL OR d.YearId = p_YearId) AND (p_SeatType IS NULL OR st.SeatType = p_SeatType)
    ORDER BY r.RollNo;
END//
-- students whose due date was put off (Permission holds the first due date) and whose new due date has not passed by PermissionDate
DROP PROCEDURE IF EXISTS uspGetDueDatePermission//
CREATE PROCEDURE uspGetDueDatePermission(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_permissiondate VARCHAR(10))
BEGIN
  SELECT d.SlNo, r.RollNo, r.StudentName, b.ShortName Branch, s.SemesterName Semester, h.RevenueName FeeName, y.YearName, d.Amount, d.AmountPaid,
      d.Amount - d.AmountPaid BalanceAmount, DATE_FORMAT(d.Permission, '%d-%b-%Y') DueDate, DATE_FORMAT(d.DueDate, '%d-%b-%Y') PermissionDate, d.Remarks
    FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE d.Permission IS NOT NULL AND d.Amount > d.AmountPaid AND r.CId = p_courseid AND (p_branchid IS NULL OR r.BranchId = p_branchid)
      AND (p_semesterid IS NULL OR r.SemesterId = p_semesterid) AND (p_permissiondate IS NULL OR d.DueDate >= fnToDate(p_permissiondate))
    ORDER BY r.RollNo;
END//
-- a student's payments, refunds due (paid over the fee) and dues: General.StudentPaymentsAndDues
DROP PROCEDURE IF EXISTS uspGetStudentFeePayments//
CREATE PROCEDURE uspGetStudentFeePayments(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName Branch, s.SemesterName Semester
    FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE r.StudentId = v_Id;
  SELECT h.RevenueName FeeName, y.YearName, p.ReceiptNo, DATE_FORMAT(p.DOP, '%Y-%m-%d') PaidDate, pd.Amount + pd.FineAmount Amount
    FROM tblFeesPayments p JOIN tblFeesPaymentDetails pd ON pd.SlNo = p.SlNo JOIN tblRevenueHeads h ON h.RevenueId = pd.RevenueId LEFT JOIN tblYears y ON y.YearId = pd.YearId
    WHERE p.StudentId = v_Id ORDER BY p.DOP, p.SlNo;
  SELECT h.RevenueName FeeName, y.YearName, d.Amount, d.AmountPaid, d.AmountPaid - d.Amount RefundAmount
    FROM tblFeesDues d JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE d.StudentId = v_Id AND d.AmountPaid > d.Amount ORDER BY d.YearId, h.RevenueName;
  SELECT h.RevenueName FeeName, y.YearName, d.Amount, d.AmountPaid, d.Amount - d.AmountPaid BalanceAmount
    FROM tblFeesDues d JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE d.StudentId = v_Id AND d.Amount > d.AmountPaid ORDER BY d.YearId, h.RevenueName;
END//
-- a student's dues, all of them or (IsToCurrentYear) up to his present year
DROP PROCEDURE IF EXISTS uspGetStudentFees//
CREATE PROCEDURE uspGetStudentFees(IN p_RollNo VARCHAR(15), IN p_IsToCurrentYear TINYINT(1))
BEGIN
  DECLARE v_Id, v_YearNo INT;
  SELECT r.StudentId, y.YearNo INTO v_Id, v_YearNo FROM tblRollNumbers r JOIN tblSemesters s ON s.SemesterId = r.SemesterId JOIN tblYears y ON y.YearId = s.YearId
    WHERE r.RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName Branch, s.SemesterName Semester, st.SeatType, st.Scholarship
    FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    WHERE r.StudentId = v_Id;
  SELECT d.SlNo, d.FeeTypeId, d.RevenueId, h.RevenueName FeeName, d.YearId, y.YearName, d.Amount, d.RAmount, d.AmountPaid, d.Amount - d.AmountPaid BalanceAmount,
      DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate, d.Remarks
    FROM tblFeesDues d JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE d.StudentId = v_Id AND (IFNULL(p_IsToCurrentYear, 0) = 0 OR IFNULL(y.YearNo, 0) <= v_YearNo)
    ORDER BY d.YearId, h.DisplayOrder, h.RevenueName;
END//
-- students who owe fees, with the numbers to remind them (and their parents) on
DROP PROCEDURE IF EXISTS uspGetFeeRemainders//
CREATE PROCEDURE uspGetFeeRemainders(IN p_courseid INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_excludescholars TINYINT(1), IN p_revenueids VARCHAR(500))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, s.SemesterName Semester, st.MobileNo, st.FatherMobileNo ParentMobileNo, st.MailId,
      SUM(d.Amount - d.AmountPaid) BalanceAmount,
      GROUP_CONCAT(CONCAT(h.RevenueName, ':', d.Amount - d.AmountPaid) ORDER BY h.RevenueName SEPARATOR ', ') Dues
    FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters s ON s.SemesterId = r.SemesterId JOIN tblFeesDues d ON d.StudentId = r.StudentId JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    WHERE d.Amount > d.AmountPaid AND (p_courseid IS NULL OR r.CId = p_courseid) AND (p_BranchId IS NULL OR r.BranchId = p_BranchId)
      AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND NOT (IFNULL(p_excludescholars, 0) = 1 AND st.Scholarship = 1)
      AND (p_revenueids IS NULL OR FIND_IN_SET(d.RevenueId, REPLACE(p_revenueids, ' ', '')) > 0)
    GROUP BY r.StudentId, r.RollNo, r.StudentName, b.ShortName, s.SemesterName, st.MobileNo, st.FatherMobileNo, st.MailId
    ORDER BY r.RollNo;
END//
-- students on the rolls and (IncludeDetained) the detained ones, with the class they are in
DROP PROCEDURE IF EXISTS uspDuesStudents//
CREATE PROCEDURE uspDuesStudents(IN p_IncludeDetained TINYINT(1))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpDuesStudents;
  CREATE TEMPORARY TABLE tmpDuesStudents AS
    SELECT StudentId, RollNo, StudentName, CId, BranchId, SemesterId, SectionId, Batch, 'N' Detained FROM tblRollNumbers
    UNION ALL SELECT d.StudentId, d.RollNo, d.StudentName, d.CId, d.BranchId, d.SemesterId, d.SectionId, d.Batch, 'Y' FROM tblDetainedStudents d
      WHERE IFNULL(p_IncludeDetained, 0) = 1 AND NOT EXISTS (SELECT 1 FROM tblRollNumbers r WHERE r.StudentId = d.StudentId);
END//
-- dues list: one row a student and fee head; with Batch, also the semester and year that batch is in now
DROP PROCEDURE IF EXISTS uspGetDuesList//
CREATE PROCEDURE uspGetDuesList(IN p_CourseId INT, IN p_RevenueId INT, IN p_Batch INT, OUT p_SemesterId INT, OUT p_YearId INT, IN p_includedetained TINYINT(1))
BEGIN
  CALL uspDuesStudents(p_includedetained);
  IF p_Batch IS NOT NULL THEN
    SELECT r.SemesterId, s.YearId INTO p_SemesterId, p_YearId FROM tblRollNumbers r JOIN tblSemesters s ON s.SemesterId = r.SemesterId
      WHERE r.Batch = p_Batch AND (p_CourseId IS NULL OR r.CId = p_CourseId) GROUP BY r.SemesterId, s.YearId ORDER BY COUNT(*) DESC LIMIT 1;
  END IF;
  SELECT t.StudentId, t.RollNo, t.StudentName, c.CourseName, b.ShortName Branch, s.SemesterName Semester, t.Batch, t.Detained, d.RevenueId, h.RevenueName FeeName,
      d.YearId, y.YearName, d.Amount, d.AmountPaid, d.Amount - d.AmountPaid BalanceAmount, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate
    FROM tmpDuesStudents t JOIN tblFeesDues d ON d.StudentId = t.StudentId JOIN tblCourses c ON c.CourseId = t.CId JOIN tblBranches b ON b.BranchId = t.BranchId
    JOIN tblSemesters s ON s.SemesterId = t.SemesterId JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE d.Amount > d.AmountPaid AND (p_CourseId IS NULL OR t.CId = p_CourseId) AND (p_RevenueId IS NULL OR d.RevenueId = p_RevenueId)
      AND (p_Batch IS NULL OR t.Batch = p_Batch)
    ORDER BY c.CourseName, b.ShortName, t.RollNo, d.YearId, h.RevenueName;
  SELECT DISTINCT h.RevenueId, h.RevenueName FeeName FROM tmpDuesStudents t JOIN tblFeesDues d ON d.StudentId = t.StudentId JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    WHERE d.Amount > d.AmountPaid AND (p_CourseId IS NULL OR t.CId = p_CourseId) AND (p_RevenueId IS NULL OR d.RevenueId = p_RevenueId)
      AND (p_Batch IS NULL OR t.Batch = p_Batch) ORDER BY h.RevenueName;
  DROP TEMPORARY TABLE IF EXISTS tmpDuesStudents;
END//
-- every student who owes, with what he owes in all
DROP PROCEDURE IF EXISTS uspgetalldues//
CREATE PROCEDURE uspgetalldues(IN p_excludescholar TINYINT(1))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName Branch, s.SemesterName Semester, SUM(d.Amount) Amount, SUM(d.AmountPaid) AmountPaid,
      SUM(d.Amount - d.AmountPaid) BalanceAmount
    FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblFeesDues d ON d.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    WHERE d.Amount > d.AmountPaid AND NOT (IFNULL(p_excludescholar, 0) = 1 AND st.Scholarship = 1)
    GROUP BY r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName, s.SemesterName ORDER BY c.CourseName, b.ShortName, r.RollNo;
END//
-- dues of a course in short: one row a branch and semester
DROP PROCEDURE IF EXISTS uspgetabstractbranchdues//
CREATE PROCEDURE uspgetabstractbranchdues(IN p_courseid INT)
BEGIN
  SELECT b.BranchId, b.BranchName, b.ShortName Branch, s.SemesterId, s.SemesterName Semester, COUNT(DISTINCT r.StudentId) NoOfStudents,
      SUM(d.Amount) Amount, SUM(d.AmountPaid) AmountPaid, SUM(d.Amount - d.AmountPaid) BalanceAmount
    FROM tblRollNumbers r JOIN tblFeesDues d ON d.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    WHERE r.CId = p_courseid AND d.Amount > d.AmountPaid
    GROUP BY b.BranchId, b.BranchName, b.ShortName, s.SemesterId, s.SemesterName, s.SemesterNo ORDER BY b.BranchName, s.SemesterNo;
END//
-- dues charged in an academic year: C one row a course and fee head; D one row a student and fee head, of one year of study,
-- AmountSearchBy D still due, P paid up, other all
DROP PROCEDURE IF EXISTS uspgetdueslistbyacadamicyear//
CREATE PROCEDURE uspgetdueslistbyacadamicyear(IN p_courseid INT, IN p_acadamciyear INT, IN p_revenuheads VARCHAR(500), IN p_reporttype CHAR(1), IN p_yearid INT,
  IN p_amountsearchby CHAR(1))
BEGIN
  IF IFNULL(p_reporttype, 'C') = 'C' THEN
    SELECT c.CourseId, c.CourseName, h.RevenueId, h.RevenueName FeeName, COUNT(*) NoOfStudents, SUM(d.Amount) Amount, SUM(d.AmountPaid) AmountPaid,
        SUM(d.Amount - d.AmountPaid) BalanceAmount
      FROM tblFeesDues d JOIN tblStudents st ON st.StudentId = d.StudentId JOIN tblCourses c ON c.CourseId = st.CourseId JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
      WHERE d.AcadamicYear = p_acadamciyear AND (p_courseid IS NULL OR st.CourseId = p_courseid)
        AND (p_revenuheads IS NULL OR FIND_IN_SET(d.RevenueId, REPLACE(p_revenuheads, ' ', '')) > 0)
      GROUP BY c.CourseId, c.CourseName, h.RevenueId, h.RevenueName ORDER BY c.CourseName, h.RevenueName;
  ELSE
    SELECT d.SlNo, st.StudentId, IFNULL(r.RollNo, d.RollNo) RollNo, st.FullName StudentName, c.CourseName, b.ShortName Branch, h.RevenueName FeeName, y.YearName,
        d.Amount, d.AmountPaid, d.Amount - d.AmountPaid BalanceAmount
      FROM tblFeesDues d JOIN tblStudents st ON st.StudentId = d.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = d.StudentId
      JOIN tblCourses c ON c.CourseId = st.CourseId JOIN tblBranches b ON b.BranchId = IFNULL(r.BranchId, st.BranchId)
      JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
      WHERE d.AcadamicYear = p_acadamciyear AND (p_courseid IS NULL OR st.CourseId = p_courseid)
        AND (p_revenuheads IS NULL OR FIND_IN_SET(d.RevenueId, REPLACE(p_revenuheads, ' ', '')) > 0)
        AND (IFNULL(p_yearid, 0) = 0 OR d.YearId = p_yearid)
        AND (p_amountsearchby IS NULL OR p_amountsearchby NOT IN ('D', 'P') OR (p_amountsearchby = 'D' AND d.Amount > d.AmountPaid)
          OR (p_amountsearchby = 'P' AND d.Amount <= d.AmountPaid))
      ORDER BY c.CourseName, b.ShortName, RollNo, h.RevenueName;
  END IF;
END//
-- changes made to dues (UpdateStudentFees, InsertUpdateStudentFee); AdjustmentType: the kind of change the screen names
DROP PROCEDURE IF EXISTS uspGetFeeAdjustments//
CREATE PROCEDURE uspGetFeeAdjustments(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_FeeTypeId INT, IN p_SeatType INT, IN p_adjustmenttype CHAR(1))
BEGIN
  SELECT a.SlNo, r.RollNo, r.StudentName, b.ShortName Branch, s.SemesterName Semester, h.RevenueName FeeName, y.YearName, d.ActualAmount, a.AdjustedAmount,
      a.ConcessionAmount, d.Amount, DATE_FORMAT(a.DueDatePermission, '%d-%b-%Y') DueDatePermission, a.AdjustmentType, a.UpdatedUser,
      DATE_FORMAT(a.UpdatedDate, '%d-%b-%Y') UpdatedDate, d.Remarks
    FROM tblFeeAdjustmentsHistory a JOIN tblFeesDues d ON d.SlNo = a.SlNo JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblStudents st ON st.StudentId = r.StudentId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE r.CId = p_CourseId AND (p_BranchId IS NULL OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
      AND (p_FeeTypeId IS NULL OR d.FeeTypeId = p_FeeTypeId OR (d.FeeTypeId IS NULL AND d.RevenueId = p_FeeTypeId))
      AND (p_SeatType IS NULL OR st.SeatType = p_SeatType) AND (p_adjustmenttype IS NULL OR a.AdjustmentType = p_adjustmenttype)
    ORDER BY a.UpdatedDate, r.RollNo;
END//
-- dues taken off students (DeleteStudentFeesDues, InsertUpdateStudentFee 'D'); TransactionType as they were recorded
DROP PROCEDURE IF EXISTS uspgetfeesdeletedhistory//
CREATE PROCEDURE uspgetfeesdeletedhistory(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_revenueid INT, IN p_seattype INT, IN p_transactiontype CHAR(1))
BEGIN
  SELECT x.SlNo, x.RollNo, st.FullName StudentName, b.ShortName Branch, s.SemesterName Semester, h.RevenueName FeeName, y.YearName, x.Amount, x.Remarks,
      x.DeletedBy, DATE_FORMAT(x.DeletedDate, '%d-%b-%Y') DeletedDate, x.TransactionType
    FROM tblDeletedStudentFees x JOIN tblStudents st ON st.StudentId = x.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = x.StudentId
    LEFT JOIN tblBranches b ON b.BranchId = IFNULL(r.BranchId, st.BranchId) LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    LEFT JOIN tblRevenueHeads h ON h.RevenueId = x.RevenueId LEFT JOIN tblYears y ON y.YearId = x.YearId
    WHERE st.CourseId = p_courseid AND (p_branchid IS NULL OR IFNULL(r.BranchId, st.BranchId) = p_branchid) AND (p_semesterid IS NULL OR r.SemesterId = p_semesterid)
      AND (p_revenueid IS NULL OR x.RevenueId = p_revenueid) AND (p_seattype IS NULL OR st.SeatType = p_seattype)
      AND (p_transactiontype IS NULL OR x.TransactionType = p_transactiontype)
    ORDER BY x.DeletedDate, x.RollNo;
END//
-- a student, his dues, and the fee heads and years a due can be added for
DROP PROCEDURE IF EXISTS uspGetStudentFeesToAdjust//
CREATE PROCEDURE uspGetStudentFeesToAdjust(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id, v_Course INT;
  SELECT StudentId, CId INTO v_Id, v_Course FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SELECT StudentId, CId INTO v_Id, v_Course FROM tblDetainedStudents WHERE RollNo = p_RollNo LIMIT 1; END IF;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT st.StudentId, p_RollNo RollNo, st.FullName StudentName, b.BranchName Branch, s.SemesterName Semester, st.SeatType, st.Scholarship
    FROM tblStudents st JOIN tblBranches b ON b.BranchId = st.BranchId LEFT JOIN tblRollNumbers r ON r.StudentId = st.StudentId
    LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE st.StudentId = v_Id;
  SELECT d.SlNo, d.FeeTypeId, d.RevenueId, h.RevenueName FeeName, d.YearId, y.YearName, d.Amount, d.ActualAmount, d.RAmount, d.AmountPaid,
      d.Amount - d.AmountPaid BalanceAmount, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate, DATE_FORMAT(d.Permission, '%d-%b-%Y') Permission, d.Remarks,
      d.IsDetainedYearFee, d.AcadamicYear, d.AdjustmentType
    FROM tblFeesDues d JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE d.StudentId = v_Id ORDER BY d.YearId, h.RevenueName;
  SELECT RevenueId, RevenueName FeeName FROM tblRevenueHeads ORDER BY DisplayOrder, RevenueName;
  SELECT YearId, YearName FROM tblYears WHERE CourseId = v_Course ORDER BY YearNo;
END//
-- puts in (I), changes (U) or takes off (D) one due of a student
DROP PROCEDURE IF EXISTS uspInsertUpdateStudentFee//
CREATE PROCEDURE uspInsertUpdateStudentFee(IN p_Mode CHAR(1), IN p_SlNo INT, IN p_StudentId INT, IN p_RollNo VARCHAR(15), IN p_RevenueId INT, IN p_YearId INT,
  IN p_Amount INT, IN p_DueDate VARCHAR(11), IN p_Permission VARCHAR(11), IN p_Remarks VARCHAR(100), IN p_IsDetainedYearFee TINYINT(1), IN p_userid INT,
  IN p_acadamicyear INT, IN p_reimburse INT, IN p_adjustmenttype CHAR(1), IN p_actualamount INT)
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblFeesDues (StudentId, RollNo, RevenueId, YearId, Amount, ActualAmount, RAmount, BalanceAmount, DueDate, Permission, Remarks, IsDetainedYearFee,
        AcadamicYear, AdjustmentType, UserId)
      VALUES (IFNULL(NULLIF(p_StudentId, 0), (SELECT StudentId FROM tblRollNumbers WHERE RollNo = p_RollNo)), p_RollNo, p_RevenueId, IFNULL(p_YearId, 0), p_Amount,
        IFNULL(NULLIF(p_actualamount, 0), p_Amount), IFNULL(p_reimburse, 0), p_Amount, fnToDate(p_DueDate), fnToDate(p_Permission), p_Remarks,
        IFNULL(p_IsDetainedYearFee, 0), p_acadamicyear, p_adjustmenttype, p_userid);
  ELSEIF p_Mode = 'U' THEN
    INSERT INTO tblFeeAdjustmentsHistory (SlNo, AdjustedAmount, DueDatePermission, UpdatedUser, UpdatedDate, AdjustmentType, ConcessionAmount)
      SELECT SlNo, p_Amount, fnToDate(p_DueDate), p_userid, NOW(), p_adjustmenttype, IFNULL(NULLIF(p_actualamount, 0), ActualAmount) - p_Amount
      FROM tblFeesDues WHERE SlNo = p_SlNo;
    UPDATE tblFeesDues SET RevenueId = IFNULL(p_RevenueId, RevenueId), YearId = IFNULL(p_YearId, YearId), Amount = p_Amount,
        ActualAmount = IFNULL(NULLIF(p_actualamount, 0), ActualAmount), RAmount = IFNULL(p_reimburse, RAmount), BalanceAmount = p_Amount - AmountPaid,
        Permission = IF(p_Permission IS NULL, Permission, fnToDate(p_Permission)), DueDate = IF(p_DueDate IS NULL, DueDate, fnToDate(p_DueDate)),
        Remarks = p_Remarks, IsDetainedYearFee = IFNULL(p_IsDetainedYearFee, IsDetainedYearFee), AcadamicYear = IFNULL(p_acadamicyear, AcadamicYear),
        AdjustmentType = p_adjustmenttype, UserId = p_userid
      WHERE SlNo = p_SlNo;
  ELSEIF p_Mode = 'D' THEN
    IF EXISTS (SELECT 1 FROM tblFeesDues WHERE SlNo = p_SlNo AND AmountPaid > 0) THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Fee is paid against this due, it can''t be deleted';
    END IF;
    INSERT INTO tblDeletedStudentFees (SlNo, StudentId, RollNo, RevenueId, YearId, Amount, Remarks, DeletedBy, DeletedDate, TransactionType)
      SELECT SlNo, StudentId, IFNULL(p_RollNo, RollNo), RevenueId, YearId, Amount, IFNULL(p_Remarks, Remarks), p_userid, NOW(), 'D' FROM tblFeesDues WHERE SlNo = p_SlNo;
    DELETE FROM tblFeesDues WHERE SlNo = p_SlNo;
  END IF;
END//
-- what ImportFeeReceipts checks a sheet against: students, fee heads, fee types, the receipts already in
DROP PROCEDURE IF EXISTS uspGetDataToImportReceipts//
CREATE PROCEDURE uspGetDataToImportReceipts()
BEGIN
  SELECT StudentId, RollNo, StudentName, CId CourseId, BranchId, SemesterId FROM tblRollNumbers ORDER BY RollNo;
  SELECT RevenueId, RevenueName FROM tblRevenueHeads ORDER BY RevenueName;
  SELECT f.FeeTypeId, f.RevenueId, h.RevenueName FeeName, f.CourseId, f.YearId, f.Batch FROM tblFeeTypes f JOIN tblRevenueHeads h ON h.RevenueId = f.RevenueId;
  SELECT ReceiptNo FROM tblFeesPayments ORDER BY SlNo;
END//
DELIMITER ;
