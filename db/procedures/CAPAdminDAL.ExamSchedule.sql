DELIMITER //
-- an exam's date and time as the code writes it ('05-Mar-2024 10:00 AM', '05/03/2024 14:30', '2024-03-05 10:00:00'); NULL when no date
DROP FUNCTION IF EXISTS fnToDateTime//
CREATE FUNCTION fnToDateTime(p_Value VARCHAR(30)) RETURNS DATETIME DETERMINISTIC
BEGIN
  DECLARE v VARCHAR(30) DEFAULT TRIM(p_Value);
  DECLARE d DATE;
  DECLARE t VARCHAR(20);
  IF v IS NULL OR v = '' THEN RETURN NULL; END IF;
  SET t = TRIM(REGEXP_SUBSTR(v, '[0-9]{1,2}:[0-9]{2}(:[0-9]{2})?( ?[AaPp][Mm])?$'));
  SET d = fnToDate(TRIM(REGEXP_REPLACE(v, '[ T]*[0-9]{1,2}:[0-9]{2}(:[0-9]{2})?( ?[AaPp][Mm])?$', '')));
  IF d IS NULL THEN RETURN NULL; END IF;
  IF t IS NULL OR t = '' THEN RETURN CAST(d AS DATETIME); END IF;
  IF t REGEXP '[AaPp][Mm]$' THEN
    RETURN TIMESTAMP(d, TIME(STR_TO_DATE(REPLACE(UPPER(t), ' ', ''), '%h:%i%p')));
  END IF;
  RETURN TIMESTAMP(d, TIME(t));
END//
-- the base name of a class's per-class tables, its marks tables made where missing (uspCreateMarksTables)
DROP PROCEDURE IF EXISTS uspGetMarksTableBase//
CREATE PROCEDURE uspGetMarksTableBase(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, OUT p_TableName VARCHAR(50))
BEGIN
  CALL uspCreateMarksTables(p_CourseId, p_BranchId, p_SemesterId, p_SectionId, 'M');
  CALL uspGetClassTableName(p_CourseId, p_BranchId, p_SemesterId, p_SectionId, p_TableName);
END//
-- counselling fees: the DD (its students' amounts come by SqlBulkCopy into tblCouncilingPaymentDetails)
DROP PROCEDURE IF EXISTS uspSaveCouncilingStudentPayments//
CREATE PROCEDURE uspSaveCouncilingStudentPayments(INOUT p_SerialNo INT, IN p_DDNo VARCHAR(20), IN p_DDDate VARCHAR(11), IN p_RecDate VARCHAR(11),
  IN p_BankName VARCHAR(30), IN p_Batch INT)
BEGIN
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblCouncilingPayments (DDNo, DDDate, RecDate, BankName, Batch) VALUES (p_DDNo, fnToDate(p_DDDate), fnToDate(p_RecDate), p_BankName, p_Batch);
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblCouncilingPayments SET DDNo = p_DDNo, DDDate = fnToDate(p_DDDate), RecDate = fnToDate(p_RecDate), BankName = p_BankName, Batch = p_Batch
      WHERE SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetCouncilingPaymnts//
CREATE PROCEDURE uspGetCouncilingPaymnts(IN p_Batch INT, IN p_CourseId INT, IN p_BranchId INT)
BEGIN
  SELECT p.SerialNo, p.DDNo, DATE_FORMAT(p.DDDate, '%d-%b-%Y') DDDate, DATE_FORMAT(p.RecDate, '%d-%b-%Y') RecDate, p.BankName, p.Batch,
      d.StudentId, IFNULL(r.RollNo, s.AdmissionNo) RollNo, IFNULL(r.StudentName, s.FullName) StudentName, b.BranchId, b.ShortName Branch, d.Amount
    FROM tblCouncilingPayments p JOIN tblCouncilingPaymentDetails d ON d.SerialNo = p.SerialNo JOIN tblStudents s ON s.StudentId = d.StudentId
    JOIN tblBranches b ON b.BranchId = s.BranchId LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId
    WHERE p.Batch = p_Batch AND s.CourseId = p_CourseId AND (p_BranchId IS NULL OR s.BranchId = p_BranchId) ORDER BY p.SerialNo, RollNo;
  SELECT b.BranchId, b.ShortName Branch, COUNT(*) NoOfStudents, SUM(d.Amount) Amount
    FROM tblCouncilingPayments p JOIN tblCouncilingPaymentDetails d ON d.SerialNo = p.SerialNo JOIN tblStudents s ON s.StudentId = d.StudentId
    JOIN tblBranches b ON b.BranchId = s.BranchId
    WHERE p.Batch = p_Batch AND s.CourseId = p_CourseId AND (p_BranchId IS NULL OR s.BranchId = p_BranchId) GROUP BY b.BranchId, b.ShortName ORDER BY b.ShortName;
END//
-- banks
DROP PROCEDURE IF EXISTS uspGetBanks//
CREATE PROCEDURE uspGetBanks()
BEGIN
  SELECT BankId, BankName FROM tblBanks ORDER BY BankName;
END//
DROP PROCEDURE IF EXISTS uspSaveBank//
CREATE PROCEDURE uspSaveBank(IN p_Mode CHAR(1), IN p_BankId INT, IN p_BankName VARCHAR(100))
BEGIN
  DECLARE v_Dup, v_Try INT DEFAULT 0;
  IF p_Mode = 'I' THEN
    -- the smallest free id (the page sends it as TinyInt); tried again when another took it at the same time
    REPEAT
      BEGIN
        DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
        SET v_Dup = 0, v_Try = v_Try + 1;
        INSERT INTO tblBanks (BankId, BankName) SELECT IFNULL(MIN(t.Id + 1), 1), TRIM(p_BankName) FROM (SELECT 0 Id UNION ALL SELECT BankId FROM tblBanks) t
          WHERE NOT EXISTS (SELECT 1 FROM tblBanks u WHERE u.BankId = t.Id + 1);
      END;
    UNTIL v_Dup = 0 OR v_Try >= 5 OR EXISTS (SELECT 1 FROM tblBanks WHERE BankName = TRIM(p_BankName)) END REPEAT;
    IF v_Dup = 1 THEN INSERT INTO tblBanks (BankName) VALUES (TRIM(p_BankName)); END IF;
  ELSEIF p_Mode = 'U' THEN UPDATE tblBanks SET BankName = TRIM(p_BankName) WHERE BankId = p_BankId;
  ELSEIF p_Mode = 'D' THEN
    IF EXISTS (SELECT 1 FROM tblFeesPayments WHERE BankId = p_BankId) OR EXISTS (SELECT 1 FROM tblAdmissionFee WHERE BankId = p_BankId) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'The bank is used by fee receipts';
    END IF;
    DELETE FROM tblBanks WHERE BankId = p_BankId;
  END IF;
END//
-- the internal exams of a semester (or of a student's semester); ExamId is the exam name's id
DROP PROCEDURE IF EXISTS uspGetExamTypes//
CREATE PROCEDURE uspGetExamTypes(IN p_CourseId INT, IN p_SemesterId INT, IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Sem INT DEFAULT p_SemesterId;
  IF p_RollNo IS NOT NULL THEN SELECT SemesterId INTO v_Sem FROM tblRollNumbers WHERE RollNo = p_RollNo; END IF;
  SELECT e.SerialNo ExamId, e.ExamName, e.ExamType, t.InternalId, t.InternalType, MIN(ie.SequenceOrder) SequenceOrder,
      MAX(ie.TheoryMaxMarks) TheoryMaxMarks, MAX(ie.LabMaxMarks) LabMaxMarks
    FROM tblInternalExams ie JOIN tblExamNames e ON e.SerialNo = ie.ExamNameId JOIN tblSemesters s ON s.SemesterId = ie.SemesterId
    LEFT JOIN tblInternalTypes t ON t.ExamType = e.ExamType
    WHERE (v_Sem IS NOT NULL AND ie.SemesterId = v_Sem) OR (v_Sem IS NULL AND p_RollNo IS NULL AND s.CourseId = p_CourseId)
    GROUP BY e.SerialNo, e.ExamName, e.ExamType, t.InternalId, t.InternalType ORDER BY SequenceOrder, e.SerialNo;
END//
-- exam time table
DROP PROCEDURE IF EXISTS uspGetSubjectsForExamSchedule//
CREATE PROCEDURE uspGetSubjectsForExamSchedule(IN p_CourseId INT, IN p_SemesterId INT, IN p_ExamId INT, IN p_ExamDate VARCHAR(11), IN p_FromTime VARCHAR(10),
  IN p_ToTime VARCHAR(10), OUT p_SubjectIds VARCHAR(500))
BEGIN
  SELECT GROUP_CONCAT(d.SubjectId ORDER BY d.SubjectId) INTO p_SubjectIds FROM tblExamSchedule h JOIN tblExamScheduleDetails d ON d.SerialNo = h.SerialNo
    WHERE h.ExamId = p_ExamId AND h.ExamDate = fnToDate(p_ExamDate) AND h.FromTime = p_FromTime AND h.ToTime = p_ToTime;
  SET p_SubjectIds = IFNULL(p_SubjectIds, '');
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.BranchId, b.ShortName Branch, s.Regulation,
      (SELECT DATE_FORMAT(MIN(h.ExamDate), '%d-%b-%Y') FROM tblExamSchedule h JOIN tblExamScheduleDetails d ON d.SerialNo = h.SerialNo
        WHERE h.ExamId = p_ExamId AND d.SubjectId = s.SubjectId) ScheduledOn
    FROM tblSubjects s JOIN tblBranches b ON b.BranchId = s.BranchId
    WHERE s.CourseId = p_CourseId AND s.SemesterId = p_SemesterId ORDER BY b.ShortName, s.DisplayOrder, s.SubjectCode;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateExamSchedule//
CREATE PROCEDURE uspInsertUpdateExamSchedule(INOUT p_SerialNo INT, IN p_ExamId INT, IN p_ExamDate VARCHAR(11), IN p_FromTime VARCHAR(10), IN p_ToTime VARCHAR(10),
  IN p_Scheme VARCHAR(5))
BEGIN
  DECLARE v_Date DATE DEFAULT fnToDate(p_ExamDate);
  IF v_Date IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid exam date'; END IF;
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    SELECT MIN(SerialNo) INTO p_SerialNo FROM tblExamSchedule WHERE ExamId = p_ExamId AND ExamDate = v_Date AND FromTime = p_FromTime AND ToTime = p_ToTime
      AND Scheme = IFNULL(p_Scheme, '') AND BranchId IS NULL;
  END IF;
  IF p_SerialNo IS NULL THEN
    INSERT INTO tblExamSchedule (ExamId, ExamDate, FromTime, ToTime, Scheme) VALUES (p_ExamId, v_Date, p_FromTime, p_ToTime, IFNULL(p_Scheme, ''));
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblExamSchedule SET ExamId = p_ExamId, ExamDate = v_Date, FromTime = p_FromTime, ToTime = p_ToTime, Scheme = IFNULL(p_Scheme, '') WHERE SerialNo = p_SerialNo;
    DELETE FROM tblExamScheduleDetails WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- a class's external exam time table from the rows put in tblExamScheduleTemp (SubjectId, ExamDate, FromTime, ToTime)
DROP PROCEDURE IF EXISTS uspSaveExamSchedule//
CREATE PROCEDURE uspSaveExamSchedule(IN p_BranchId INT, IN p_SemesterId INT, IN p_ExamId INT, IN p_SectionId INT, IN p_Regulation VARCHAR(15),
  IN p_Month INT, IN p_Year INT)
BEGIN
  DECLARE done INT DEFAULT 0;
  DECLARE v_Date VARCHAR(11);
  DECLARE v_From, v_To VARCHAR(10);
  DECLARE cur CURSOR FOR SELECT DISTINCT ExamDate, FromTime, ToTime FROM tblExamScheduleTemp;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = 1;
  IF EXISTS (SELECT 1 FROM tblExamScheduleTemp WHERE fnToDate(ExamDate) IS NULL) THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid exam date'; END IF;
  DELETE FROM tblExamSchedule WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND ExamId = p_ExamId AND SectionId <=> NULLIF(p_SectionId, 0)
    AND ExamMonth <=> p_Month AND ExamYear <=> p_Year;
  OPEN cur;
  rd: LOOP
    FETCH cur INTO v_Date, v_From, v_To;
    IF done THEN LEAVE rd; END IF;
    INSERT INTO tblExamSchedule (ExamId, ExamDate, FromTime, ToTime, BranchId, SemesterId, SectionId, Regulation, ExamMonth, ExamYear)
      VALUES (p_ExamId, fnToDate(v_Date), v_From, v_To, p_BranchId, p_SemesterId, NULLIF(p_SectionId, 0), p_Regulation, p_Month, p_Year);
    INSERT IGNORE INTO tblExamScheduleDetails (SerialNo, SubjectId)
      SELECT LAST_INSERT_ID(), SubjectId FROM tblExamScheduleTemp WHERE ExamDate = v_Date AND FromTime = v_From AND ToTime = v_To;
  END LOOP;
  CLOSE cur;
  DELETE FROM tblExamScheduleTemp;
END//
DROP PROCEDURE IF EXISTS uspGetExamSchedule//
CREATE PROCEDURE uspGetExamSchedule(IN p_ExamId INT, IN p_ExamDate VARCHAR(11), IN p_FromTime VARCHAR(10), IN p_ToTime VARCHAR(10), IN p_Scheme VARCHAR(5))
BEGIN
  SELECT h.SerialNo, h.ExamId, e.ExamName, DATE_FORMAT(h.ExamDate, '%d-%b-%Y') ExamDate, h.FromTime, h.ToTime, h.Scheme,
      GROUP_CONCAT(s.SubjectCode ORDER BY s.SubjectCode SEPARATOR ', ') SubjectCodes, GROUP_CONCAT(s.SubjectName ORDER BY s.SubjectCode SEPARATOR ', ') Subjects,
      GROUP_CONCAT(s.SubjectId ORDER BY s.SubjectCode) SubjectIds
    FROM tblExamSchedule h LEFT JOIN tblExamNames e ON e.SerialNo = h.ExamId LEFT JOIN tblExamScheduleDetails d ON d.SerialNo = h.SerialNo
    LEFT JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    WHERE h.ExamId = p_ExamId AND h.BranchId IS NULL AND (NULLIF(p_ExamDate, '') IS NULL OR h.ExamDate = fnToDate(p_ExamDate))
      AND (NULLIF(p_FromTime, '') IS NULL OR h.FromTime = p_FromTime) AND (NULLIF(p_ToTime, '') IS NULL OR h.ToTime = p_ToTime)
      AND (p_Scheme IS NULL OR h.Scheme = p_Scheme)
    GROUP BY h.SerialNo, h.ExamId, e.ExamName, h.ExamDate, h.FromTime, h.ToTime, h.Scheme ORDER BY h.ExamDate, h.FromTime;
END//
DROP PROCEDURE IF EXISTS uspDeleteExamSchedule//
CREATE PROCEDURE uspDeleteExamSchedule(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblExamSchedule WHERE SerialNo = p_SerialNo;
END//
-- the time table of an exam for a semester (a branch, an exam month): one row a subject
DROP PROCEDURE IF EXISTS uspGetExamScheduleReport//
CREATE PROCEDURE uspGetExamScheduleReport(IN p_ExamId INT, IN p_SemesterId INT, IN p_Scheme VARCHAR(5), IN p_BranchId INT, IN p_Month INT, IN p_Year INT)
BEGIN
  SELECT h.SerialNo, DATE_FORMAT(h.ExamDate, '%d-%b-%Y') ExamDate, DAYNAME(h.ExamDate) ExamDay, h.FromTime, h.ToTime, s.SubjectId, s.SubjectCode,
      s.SubjectName, s.ShortForm, b.BranchId, b.ShortName Branch, sm.SemesterName Semester, e.ExamName
    FROM tblExamSchedule h JOIN tblExamScheduleDetails d ON d.SerialNo = h.SerialNo JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    JOIN tblBranches b ON b.BranchId = s.BranchId JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId LEFT JOIN tblExamNames e ON e.SerialNo = h.ExamId
    WHERE h.ExamId = p_ExamId AND s.SemesterId = p_SemesterId AND (NULLIF(p_Scheme, '') IS NULL OR h.Scheme = p_Scheme)
      AND (IFNULL(p_BranchId, 0) = 0 OR s.BranchId = p_BranchId) AND (p_Month IS NULL OR h.ExamMonth = p_Month) AND (p_Year IS NULL OR h.ExamYear = p_Year)
    ORDER BY h.ExamDate, h.FromTime, b.ShortName, s.SubjectCode;
END//
-- benches of a room for a class's internal exam: students in roll number order, StudentsPerBench a bench
DROP PROCEDURE IF EXISTS uspSittingArrangement//
CREATE PROCEDURE uspSittingArrangement(IN p_RoomId INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_ExamId INT, IN p_StudentsPerBench INT,
  OUT p_NoOfBenches INT, OUT p_NoOfRows INT, OUT p_NoOfColumns INT)
BEGIN
  DECLARE v_Per INT DEFAULT GREATEST(IFNULL(p_StudentsPerBench, 1), 1);
  SELECT Benches, BenchRows, BenchColumns INTO p_NoOfBenches, p_NoOfRows, p_NoOfColumns FROM tblClassRooms WHERE SNo = p_RoomId;
  IF p_NoOfBenches IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such room'; END IF;
  SELECT SNo RoomId, RoomNo, Benches, BenchRows, BenchColumns FROM tblClassRooms WHERE SNo = p_RoomId;
  SELECT t.StudentId, t.RollNo, t.StudentName, t.SectionId, (t.n - 1) DIV v_Per + 1 BenchNo, ((t.n - 1) DIV v_Per) DIV GREATEST(p_NoOfColumns, 1) + 1 RowNo,
      ((t.n - 1) DIV v_Per) MOD GREATEST(p_NoOfColumns, 1) + 1 ColumnNo, (t.n - 1) MOD v_Per + 1 SeatNo
    FROM (SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId, ROW_NUMBER() OVER (ORDER BY r.RollNo) n FROM tblRollNumbers r
          WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId) t
    WHERE t.n <= p_NoOfBenches * v_Per ORDER BY t.n;
END//
-- exam month of each semester
DROP PROCEDURE IF EXISTS uspGetExamsMonth//
CREATE PROCEDURE uspGetExamsMonth(IN p_courseid INT, IN p_semesterid INT)
BEGIN
  SELECT s.SemesterId, s.SemesterName, m.ExamMonth, IF(m.ExamMonth IS NULL, NULL, DATE_FORMAT(MAKEDATE(2000, 1) + INTERVAL m.ExamMonth - 1 MONTH, '%b')) MonthName
    FROM tblSemesters s LEFT JOIN tblExamsMonths m ON m.SemesterId = s.SemesterId
    WHERE (p_semesterid IS NULL AND s.CourseId = p_courseid) OR s.SemesterId = p_semesterid ORDER BY s.SemesterNo;
END//
-- exam registrations: receipts taken in a period (a student's receipt, or a bulk registration's day receipt)
DROP PROCEDURE IF EXISTS uspgetexamregistrationbyreceiptno//
CREATE PROCEDURE uspgetexamregistrationbyreceiptno(IN p_branchid INT, IN p_regsemester INT, IN p_fromdate DATETIME, IN p_todate DATETIME, IN p_examtype CHAR(1))
BEGIN
  SELECT * FROM (
    SELECT CAST(r.ReceiptNo AS CHAR(20)) ReceiptNo, r.DOR DORDate, DATE_FORMAT(r.DOR, '%d-%b-%Y') DOR, r.RollNo, rn.StudentName, b.ShortName Branch,
        sm.SemesterName Semester, r.SemesterId, r.Amount, r.FineAmount, r.Amount + r.FineAmount TotalAmount, r.SlNo
      FROM tblExamRegistrations r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
      LEFT JOIN tblRollNumbers rn ON rn.StudentId = r.StudentId
      WHERE r.StudentId IS NOT NULL AND (p_branchid IS NULL OR r.BranchId = p_branchid) AND (p_regsemester IS NULL OR r.SemesterId = p_regsemester)
        AND r.DOR BETWEEN DATE(p_fromdate) AND DATE(p_todate)
        AND (p_examtype IS NULL OR EXISTS (SELECT 1 FROM tblExamRegistrationsDetails d WHERE d.SlNo = r.SlNo AND d.ExamType = p_examtype))
    UNION ALL
    SELECT CONCAT(REPLACE(f.DOR, '-', ' '), '/', f.DayReceiptNo), STR_TO_DATE(f.DOR, '%d-%b-%Y'), f.DOR, f.RollNo, rn.StudentName, b.ShortName, sm.SemesterName,
        r.SemesterId, f.Amount, f.FineAmount, f.Amount + f.FineAmount, r.SlNo
      FROM tblStudentExamFee f JOIN tblExamRegistrations r ON r.SlNo = f.RefSerialNo JOIN tblBranches b ON b.BranchId = r.BranchId
      JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId LEFT JOIN tblRollNumbers rn ON rn.RollNo = f.RollNo
      WHERE (p_branchid IS NULL OR r.BranchId = p_branchid) AND (p_regsemester IS NULL OR r.SemesterId = p_regsemester)
        AND STR_TO_DATE(f.DOR, '%d-%b-%Y') BETWEEN DATE(p_fromdate) AND DATE(p_todate)
        AND (p_examtype IS NULL OR EXISTS (SELECT 1 FROM tblExamRegistrationsDetails d WHERE d.SlNo = r.SlNo AND d.RollNo = f.RollNo AND d.ExamType = p_examtype))
  ) t ORDER BY DORDate, ReceiptNo, RollNo;
END//
-- students registered for a class's exams (a subject's, of a regulation, of an exam type: A all); HeldMonthYear the exam month (MM-yyyy)
DROP PROCEDURE IF EXISTS uspGetExamRegisteredStudents//
CREATE PROCEDURE uspGetExamRegisteredStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_SubjectId INT,
  IN p_Regulation VARCHAR(15), IN p_ExamType CHAR(1), INOUT p_HeldMonthYear VARCHAR(10))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpExamReg;
  CREATE TEMPORARY TABLE tmpExamReg AS
    SELECT d.SlNo, d.RollNo, d.SubjectId, d.Regulation, d.ExamType, r.ExamMonth, r.DOR FROM tblExamRegistrationsDetails d
      JOIN tblExamRegistrations r ON r.SlNo = d.SlNo LEFT JOIN tblRollNumbers rn ON rn.RollNo = d.RollNo
      WHERE r.CourseId = p_CourseId AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId
        AND (IFNULL(p_SectionId, 0) = 0 OR rn.SectionId = p_SectionId) AND (p_SubjectId IS NULL OR d.SubjectId = p_SubjectId)
        AND (p_Regulation IS NULL OR d.Regulation = p_Regulation) AND (IFNULL(p_ExamType, 'A') = 'A' OR d.ExamType = p_ExamType);
  SELECT IFNULL(MAX(ExamMonth), DATE_FORMAT(MAX(DOR), '%m-%Y')) INTO p_HeldMonthYear FROM tmpExamReg;
  SELECT rn.StudentId, t.RollNo, IFNULL(rn.StudentName, '') StudentName, rn.SectionId, COUNT(*) NoOfSubjects,
      GROUP_CONCAT(s.SubjectCode ORDER BY s.SubjectCode SEPARATOR ', ') SubjectCodes, MIN(t.ExamType) ExamType
    FROM tmpExamReg t JOIN tblSubjects s ON s.SubjectId = t.SubjectId LEFT JOIN tblRollNumbers rn ON rn.RollNo = t.RollNo
    GROUP BY rn.StudentId, t.RollNo, rn.StudentName, rn.SectionId ORDER BY t.RollNo;
  SELECT t.RollNo, t.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, t.Regulation, t.ExamType
    FROM tmpExamReg t JOIN tblSubjects s ON s.SubjectId = t.SubjectId ORDER BY t.RollNo, s.DisplayOrder, s.SubjectCode;
  DROP TEMPORARY TABLE tmpExamReg;
END//
DROP PROCEDURE IF EXISTS uspGetTotalExamRegisteredStudents//
CREATE PROCEDURE uspGetTotalExamRegisteredStudents()
BEGIN
  SELECT c.CourseName Course, b.BranchId, b.ShortName Branch, sm.SemesterId, sm.SemesterName Semester,
      COUNT(DISTINCT IF(d.ExamType = 'R', d.RollNo, NULL)) Regular, COUNT(DISTINCT IF(d.ExamType <> 'R', d.RollNo, NULL)) Supplementary,
      COUNT(DISTINCT d.RollNo) Total
    FROM tblExamRegistrationsDetails d JOIN tblExamRegistrations r ON r.SlNo = d.SlNo JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId JOIN tblCourses c ON c.CourseId = r.CourseId
    GROUP BY c.CourseName, b.BranchId, b.ShortName, sm.SemesterId, sm.SemesterName ORDER BY c.CourseName, b.ShortName, sm.SemesterNo;
END//
-- students registered for a subject (ExamType A all); with DOE, those not yet seated in a seating plan of that day
DROP PROCEDURE IF EXISTS uspGetRegisteredStudentsBySubject//
CREATE PROCEDURE uspGetRegisteredStudentsBySubject(IN p_SubjectId INT, IN p_ExamType CHAR(1), IN p_DOE VARCHAR(20))
BEGIN
  DECLARE v_Day DATE DEFAULT fnToDate(p_DOE);
  SELECT DISTINCT d.RollNo, rn.StudentId, rn.StudentName, b.ShortName Branch, d.ExamType, d.Regulation, s.SubjectCode, s.SubjectName
    FROM tblExamRegistrationsDetails d JOIN tblExamRegistrations r ON r.SlNo = d.SlNo JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblRollNumbers rn ON rn.RollNo = d.RollNo
    WHERE d.SubjectId = p_SubjectId AND (IFNULL(p_ExamType, 'A') = 'A' OR d.ExamType = p_ExamType)
      AND (v_Day IS NULL OR NOT EXISTS (SELECT 1 FROM tblSeatingPlan p JOIN tblSeatingPlanDetails sd ON sd.SerialNo = p.SerialNo
                                         WHERE DATE(p.DOE) = v_Day AND sd.RollNo = d.RollNo))
    ORDER BY d.RollNo;
END//
-- registrations a day in a period: the day's totals, then its receipts
DROP PROCEDURE IF EXISTS uspGetDayExamRegistrations//
CREATE PROCEDURE uspGetDayExamRegistrations(IN p_FromDate DATETIME, IN p_ToDate DATETIME, IN p_ExamType CHAR(1))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpDayReg;
  CREATE TEMPORARY TABLE tmpDayReg AS
    SELECT r.DOR, CAST(r.ReceiptNo AS CHAR(20)) ReceiptNo, r.RollNo, r.BranchId, r.SemesterId, r.Amount, r.FineAmount FROM tblExamRegistrations r
      WHERE r.StudentId IS NOT NULL AND r.DOR BETWEEN DATE(p_FromDate) AND DATE(p_ToDate)
        AND (IFNULL(p_ExamType, 'A') = 'A' OR EXISTS (SELECT 1 FROM tblExamRegistrationsDetails d WHERE d.SlNo = r.SlNo AND d.ExamType = p_ExamType))
    UNION ALL
    SELECT STR_TO_DATE(f.DOR, '%d-%b-%Y'), CONCAT(REPLACE(f.DOR, '-', ' '), '/', f.DayReceiptNo), f.RollNo, r.BranchId, r.SemesterId, f.Amount, f.FineAmount
      FROM tblStudentExamFee f JOIN tblExamRegistrations r ON r.SlNo = f.RefSerialNo
      WHERE STR_TO_DATE(f.DOR, '%d-%b-%Y') BETWEEN DATE(p_FromDate) AND DATE(p_ToDate)
        AND (IFNULL(p_ExamType, 'A') = 'A' OR EXISTS (SELECT 1 FROM tblExamRegistrationsDetails d WHERE d.SlNo = r.SlNo AND d.RollNo = f.RollNo AND d.ExamType = p_ExamType));
  SELECT DATE_FORMAT(DOR, '%d-%b-%Y') DOR, COUNT(*) NoOfReceipts, SUM(Amount) Amount, SUM(FineAmount) FineAmount, SUM(Amount + FineAmount) TotalAmount
    FROM tmpDayReg GROUP BY DOR ORDER BY DOR;
  SELECT DATE_FORMAT(t.DOR, '%d-%b-%Y') DOR, t.ReceiptNo, t.RollNo, rn.StudentName, b.ShortName Branch, sm.SemesterName Semester, t.Amount, t.FineAmount,
      t.Amount + t.FineAmount TotalAmount
    FROM tmpDayReg t JOIN tblBranches b ON b.BranchId = t.BranchId JOIN tblSemesters sm ON sm.SemesterId = t.SemesterId
    LEFT JOIN tblRollNumbers rn ON rn.RollNo = t.RollNo ORDER BY t.DOR, t.ReceiptNo;
  DROP TEMPORARY TABLE tmpDayReg;
END//
-- the table of a branch's batch's external marks (registered in tblMarksTables, made where missing by uspMarksTable)
DROP PROCEDURE IF EXISTS uspGetExternalMarksTable//
CREATE PROCEDURE uspGetExternalMarksTable(IN p_CourseId INT, IN p_BranchId INT, IN p_Batch INT, OUT p_TableName VARCHAR(50))
BEGIN
  CALL uspMarksTable(p_CourseId, p_BranchId, p_Batch, NULL, NULL, p_TableName);
END//
-- external marks entry: a class's students (a batch's when Year is given), the marks semester's subjects, the marks entered in it;
-- TableName the batch's external marks table
DROP PROCEDURE IF EXISTS uspGetStudentsListToExternalMarksEntry//
CREATE PROCEDURE uspGetStudentsListToExternalMarksEntry(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_MarksSemester INT,
  IN p_Year VARCHAR(4), OUT p_TableName VARCHAR(50), IN p_examsystem CHAR(1))
BEGIN
  DECLARE v_Batch INT DEFAULT CAST(NULLIF(TRIM(p_Year), '') AS UNSIGNED);
  DECLARE v_Sem INT DEFAULT IFNULL(p_MarksSemester, p_SemesterId);
  DECLARE v_Reg VARCHAR(15);
  IF v_Batch IS NULL THEN
    SELECT MAX(Batch) INTO v_Batch FROM tblRollNumbers WHERE CId = p_CourseId AND BranchId = p_BranchId AND (p_SemesterId IS NULL OR SemesterId = p_SemesterId);
  END IF;
  CALL uspGetExternalMarksTable(p_CourseId, p_BranchId, v_Batch, p_TableName);
  SELECT NULLIF(Regulation, '') INTO v_Reg FROM tblBatchRegulation WHERE CourseId = p_CourseId AND Batch = v_Batch;
  IF v_Reg IS NULL THEN SELECT NULLIF(Regulation, '') INTO v_Reg FROM tblSemesters WHERE SemesterId = v_Sem; END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpExtStudents;
  CREATE TEMPORARY TABLE tmpExtStudents AS SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId, r.Batch FROM tblRollNumbers r
    WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
      AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section) AND (NULLIF(TRIM(p_Year), '') IS NULL OR r.Batch = v_Batch);
  SELECT StudentId, RollNo, StudentName, SectionId, Batch, IFNULL(p_examsystem, 'M') ExamSystem FROM tmpExtStudents ORDER BY RollNo;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.Credits, s.IntMaxMarks, s.ExtMaxMarks, s.ExtPassMarks, s.TotalPassMarks
    FROM tblSubjects s WHERE s.BranchId = p_BranchId AND s.SemesterId = v_Sem AND (v_Reg IS NULL OR s.Regulation = v_Reg) ORDER BY s.DisplayOrder, s.SubjectCode;
  IF p_TableName IS NOT NULL THEN
    SET @uspSLEM = CONCAT('SELECT t.RollNo, m.* FROM ', p_TableName, ' m JOIN tmpExtStudents t ON t.StudentId = m.StudentId WHERE m.SemesterId = ? ORDER BY t.RollNo, m.SubjectId'), @s = v_Sem;
    PREPARE st FROM @uspSLEM; EXECUTE st USING @s; DEALLOCATE PREPARE st;
  ELSE
    SELECT RollNo, StudentId FROM tmpExtStudents WHERE 1 = 0;
  END IF;
  DROP TEMPORARY TABLE tmpExtStudents;
END//
DELIMITER ;
