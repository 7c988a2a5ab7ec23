DELIMITER //
-- a semester's students (all branches) and subjects, to import university marks
DROP PROCEDURE IF EXISTS uspgetstudentstomarks//
CREATE PROCEDURE uspgetstudentstomarks(IN p_courseid INT, IN p_semesterid INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.BranchId, b.ShortName Branch, r.SectionId, r.Batch FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId
    WHERE r.CId = p_courseid AND r.SemesterId = p_semesterid ORDER BY r.RollNo;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.BranchId, s.Credits, s.IntMaxMarks, s.ExtMaxMarks, s.Regulation
    FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.CourseId = p_courseid AND s.SemesterId = p_semesterid AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation = sm.Regulation)
    ORDER BY s.BranchId, s.DisplayOrder, s.SubjectCode;
END//
-- a student's registration for a semester's exams (its subjects come by SqlBulkCopy); the receipt number is given once for the semesters paid together
DROP PROCEDURE IF EXISTS uspInsertExamRegistration//
CREATE PROCEDURE uspInsertExamRegistration(OUT p_SlNo INT, IN p_StudentId INT, IN p_CourseId INT, IN p_SemesterId INT, IN p_BranchId INT, IN p_RollNo VARCHAR(15),
  IN p_Amount DOUBLE, IN p_FineAmount DOUBLE, INOUT p_ReceiptNo INT, IN p_DOR VARCHAR(11), IN p_UserId INT)
BEGIN
  DECLARE v_Id INT DEFAULT NULLIF(p_StudentId, 0);
  IF v_Id IS NULL THEN SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo; END IF;
  IF v_Id IS NULL OR NOT EXISTS (SELECT 1 FROM tblStudents WHERE StudentId = v_Id) THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  IF IFNULL(p_ReceiptNo, 0) = 0 THEN SELECT IFNULL(MAX(ReceiptNo), 0) + 1 INTO p_ReceiptNo FROM tblExamRegistrations; END IF;
  INSERT INTO tblExamRegistrations (StudentId, RollNo, CourseId, BranchId, SemesterId, Amount, FineAmount, ReceiptNo, DOR, UserId)
    VALUES (v_Id, p_RollNo, p_CourseId, p_BranchId, p_SemesterId, IFNULL(p_Amount, 0), IFNULL(p_FineAmount, 0), p_ReceiptNo, IFNULL(fnToDate(p_DOR), CURDATE()), p_UserId);
  SET p_SlNo = LAST_INSERT_ID();
END//
DROP PROCEDURE IF EXISTS uspDelelteExamRegReceipt//
CREATE PROCEDURE uspDelelteExamRegReceipt(IN p_ReceiptNo INT)
BEGIN
  DELETE FROM tblExamRegistrations WHERE ReceiptNo = p_ReceiptNo AND StudentId IS NOT NULL;
END//
-- a class's bulk registration for an exam month: its SlNo (made once), the next day receipt number of RegDate and the next fee SlNo;
-- the semester's subjects and the students' electives
DROP PROCEDURE IF EXISTS uspSaveBulkRegistration//
CREATE PROCEDURE uspSaveBulkRegistration(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ExamMonth VARCHAR(7),
  INOUT p_SlNo INT, IN p_RegDate VARCHAR(11), OUT p_ReceiptSerialNo INT, OUT p_SlNo1 INT)
BEGIN
  DECLARE v_Date DATE DEFAULT fnToDate(p_RegDate);
  IF v_Date IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid registration date'; END IF;
  SET p_SlNo = NULL;
  SELECT MIN(SlNo) INTO p_SlNo FROM tblExamRegistrations WHERE StudentId IS NULL AND CourseId = p_CourseId AND BranchId = p_BranchId AND SemesterId = p_SemesterId
    AND SectionId <=> NULLIF(p_Section, 0) AND ExamMonth <=> p_ExamMonth;
  IF p_SlNo IS NULL THEN
    INSERT INTO tblExamRegistrations (CourseId, BranchId, SemesterId, SectionId, ExamMonth, DOR) VALUES (p_CourseId, p_BranchId, p_SemesterId, NULLIF(p_Section, 0), p_ExamMonth, v_Date);
    SET p_SlNo = LAST_INSERT_ID();
  END IF;
  SELECT IFNULL(MAX(DayReceiptNo), 0) + 1 INTO p_ReceiptSerialNo FROM tblStudentExamFee WHERE STR_TO_DATE(DOR, '%d-%b-%Y') = v_Date;
  SELECT IFNULL(MAX(SlNo), 0) + 1 INTO p_SlNo1 FROM tblStudentExamFee;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectType, s.Regulation, s.ElectiveId FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation = sm.Regulation) AND s.SubjectType <> 'O'
    ORDER BY s.DisplayOrder, s.SubjectCode;
  SELECT r.RollNo, s.SubjectId ElectiveId FROM tblRollNumbers r JOIN tblStudentElectives e ON e.StudentId = r.StudentId AND e.SemesterId = p_SemesterId
    JOIN tblSubjects s ON s.SemesterId = e.SemesterId AND s.BranchId = p_BranchId AND s.ElectiveId = e.ElectiveId AND s.SubjectType = 'Z'
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section);
END//
-- a student on the rolls registers for betterment of a subject of an earlier semester (once a subject)
DROP PROCEDURE IF EXISTS uspCheckAndInsertBetterment//
CREATE PROCEDURE uspCheckAndInsertBetterment(IN p_RollNo VARCHAR(15), IN p_SemesterId INT, IN p_SubjectCode VARCHAR(15), IN p_SubjectId INT)
BEGIN
  DECLARE v_Sub INT DEFAULT NULLIF(p_SubjectId, 0);
  DECLARE v_Branch INT;
  SELECT BranchId INTO v_Branch FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Branch IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  IF v_Sub IS NULL THEN SELECT MIN(SubjectId) INTO v_Sub FROM tblSubjects WHERE SubjectCode = p_SubjectCode AND SemesterId = p_SemesterId AND BranchId = v_Branch; END IF;
  IF v_Sub IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid subject code'; END IF;
  INSERT INTO tblBetterment (RollNo, SemesterId, SubjectId, SubjectCode) SELECT p_RollNo, IFNULL(p_SemesterId, SemesterId), SubjectId, SubjectCode FROM tblSubjects WHERE SubjectId = v_Sub;
END//
-- exam fees
DROP PROCEDURE IF EXISTS uspGetExamFee//
CREATE PROCEDURE uspGetExamFee(IN p_CourseId INT, IN p_ExamType CHAR(1), IN p_SemesterId INT, IN p_BranchId INT)
BEGIN
  SELECT f.SerialNo, f.CourseId, f.BranchId, IFNULL(b.ShortName, 'All') Branch, f.SemesterId, sm.SemesterName Semester, f.ExamType, f.TotalAmount,
      NULLIF(f.FromNo, 0) FromNo, NULLIF(f.ToNo, 0) ToNo
    FROM tblExamFee f JOIN tblSemesters sm ON sm.SemesterId = f.SemesterId LEFT JOIN tblBranches b ON b.BranchId = f.BranchId
    WHERE f.CourseId = p_CourseId AND (p_ExamType IS NULL OR f.ExamType = p_ExamType) AND (p_SemesterId IS NULL OR f.SemesterId = p_SemesterId)
      AND (IFNULL(p_BranchId, 0) = 0 OR f.BranchId IN (0, p_BranchId))
    ORDER BY sm.SemesterNo, f.BranchId, f.FromNo;
END//
DROP PROCEDURE IF EXISTS uspSetExamFee//
CREATE PROCEDURE uspSetExamFee(IN p_SerialNo INT, IN p_Mode CHAR(1), IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_ExamType CHAR(1),
  IN p_TotalAmount DOUBLE, IN p_FromNo INT, IN p_ToNo INT)
BEGIN
  IF p_Mode IN ('S', 'U') AND IFNULL(p_FromNo, 0) > IFNULL(p_ToNo, 0) THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'From No. must not exceed To No.'; END IF;
  IF p_Mode = 'S' THEN
    INSERT INTO tblExamFee (CourseId, BranchId, SemesterId, ExamType, TotalAmount, FromNo, ToNo)
      VALUES (p_CourseId, IFNULL(p_BranchId, 0), p_SemesterId, p_ExamType, p_TotalAmount, IFNULL(p_FromNo, 0), IFNULL(p_ToNo, 0));
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblExamFee SET CourseId = p_CourseId, BranchId = IFNULL(p_BranchId, 0), SemesterId = p_SemesterId, ExamType = p_ExamType, TotalAmount = p_TotalAmount,
      FromNo = IFNULL(p_FromNo, 0), ToNo = IFNULL(p_ToNo, 0) WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'D' THEN DELETE FROM tblExamFee WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- a student's exam time table of an internal exam (ExamId) or of his class's external exams (ExamId 0)
DROP PROCEDURE IF EXISTS uspGetExamScheduleByRollNo//
CREATE PROCEDURE uspGetExamScheduleByRollNo(IN p_RollNo VARCHAR(15), IN p_ExamId INT)
BEGIN
  DECLARE v_Branch, v_Sem, v_Sec INT;
  SELECT BranchId, SemesterId, SectionId INTO v_Branch, v_Sem, v_Sec FROM tblRollNumbers WHERE RollNo = p_RollNo;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, sm.SemesterName Semester, e.ExamName
    FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
    LEFT JOIN tblExamNames e ON e.SerialNo = p_ExamId WHERE r.RollNo = p_RollNo;
  SELECT DATE_FORMAT(h.ExamDate, '%d-%b-%Y') ExamDate, DAYNAME(h.ExamDate) ExamDay, h.FromTime, h.ToTime, s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm
    FROM tblExamSchedule h JOIN tblExamScheduleDetails d ON d.SerialNo = h.SerialNo JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    WHERE s.BranchId = v_Branch AND s.SemesterId = v_Sem AND (h.SectionId IS NULL OR h.SectionId = v_Sec)
      AND ((IFNULL(p_ExamId, 0) > 0 AND h.ExamId = p_ExamId) OR (IFNULL(p_ExamId, 0) = 0 AND h.BranchId IS NOT NULL))
    ORDER BY h.ExamDate, h.FromTime;
END//
-- students on the rolls of a semester not registered for its exams, with the fee due
DROP PROCEDURE IF EXISTS uspGetExamFeeDues//
CREATE PROCEDURE uspGetExamFeeDues(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_ExamType CHAR(1))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, sm.SemesterName Semester, r.SemesterId,
      IFNULL((SELECT f.TotalAmount FROM tblExamFee f WHERE f.CourseId = r.CId AND f.SemesterId = r.SemesterId AND f.ExamType = IFNULL(p_ExamType, 'R')
              AND f.BranchId IN (0, r.BranchId) ORDER BY f.BranchId DESC, f.FromNo LIMIT 1), 0) Amount
    FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
    WHERE r.CId = p_CourseId AND (p_BranchId IS NULL OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
      AND NOT EXISTS (SELECT 1 FROM tblExamRegistrationsDetails d JOIN tblExamRegistrations g ON g.SlNo = d.SlNo
                      WHERE d.RollNo = r.RollNo AND g.SemesterId = r.SemesterId AND d.ExamType = IFNULL(p_ExamType, 'R'))
    ORDER BY b.ShortName, sm.SemesterNo, r.RollNo;
END//
-- to import registrations: students on the rolls not registered for their semester (with the regular fee), and their subjects
DROP PROCEDURE IF EXISTS uspgetdatatoimportexamregistrations//
CREATE PROCEDURE uspgetdatatoimportexamregistrations()
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpImportReg;
  CREATE TEMPORARY TABLE tmpImportReg AS
    SELECT r.StudentId, r.CId CourseId, r.SemesterId, r.BranchId, r.RollNo, IFNULL((SELECT f.TotalAmount FROM tblExamFee f WHERE f.CourseId = r.CId
        AND f.SemesterId = r.SemesterId AND f.ExamType = 'R' AND f.BranchId IN (0, r.BranchId) ORDER BY f.BranchId DESC LIMIT 1), 0) Amount
      FROM tblRollNumbers r WHERE NOT EXISTS (SELECT 1 FROM tblExamRegistrations g WHERE g.StudentId = r.StudentId AND g.SemesterId = r.SemesterId);
  SELECT StudentId, CourseId, SemesterId, BranchId, RollNo, Amount FROM tmpImportReg ORDER BY RollNo;
  SELECT t.StudentId, t.SemesterId, s.SubjectId, s.Regulation, 'R' ExamType FROM tmpImportReg t JOIN tblSemesters sm ON sm.SemesterId = t.SemesterId
    JOIN tblSubjects s ON s.BranchId = t.BranchId AND s.SemesterId = t.SemesterId AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation = sm.Regulation)
    WHERE s.SubjectType <> 'Z' OR EXISTS (SELECT 1 FROM tblStudentElectives e WHERE e.StudentId = t.StudentId AND e.SemesterId = t.SemesterId AND e.ElectiveId = s.ElectiveId)
    ORDER BY t.StudentId, s.DisplayOrder;
  DROP TEMPORARY TABLE tmpImportReg;
END//
-- a class to register in bulk: the fee (regular, of the branch or of all branches), the exam month (MM-yyyy) and the students (Registered Y when done)
DROP PROCEDURE IF EXISTS uspShowStudentsForExamRegistration//
CREATE PROCEDURE uspShowStudentsForExamRegistration(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, OUT p_Amount DOUBLE,
  OUT p_ExamMonthYear CHAR(7), IN p_RegDate VARCHAR(11))
BEGIN
  DECLARE v_Date DATE DEFAULT IFNULL(fnToDate(p_RegDate), CURDATE());
  DECLARE v_Month INT;
  SELECT TotalAmount INTO p_Amount FROM tblExamFee WHERE CourseId = p_CourseId AND SemesterId = p_SemesterId AND ExamType = 'R' AND BranchId IN (0, p_BranchId)
    ORDER BY BranchId DESC LIMIT 1;
  SET p_Amount = IFNULL(p_Amount, 0);
  SELECT ExamMonth INTO v_Month FROM tblExamsMonths WHERE SemesterId = p_SemesterId;
  SET p_ExamMonthYear = DATE_FORMAT(IF(v_Month IS NULL, v_Date, MAKEDATE(YEAR(v_Date) + IF(v_Month < MONTH(v_Date), 1, 0), 1) + INTERVAL v_Month - 1 MONTH), '%m-%Y');
  SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId,
      IF(EXISTS (SELECT 1 FROM tblStudentExamFee f JOIN tblExamRegistrations g ON g.SlNo = f.RefSerialNo WHERE f.RollNo = r.RollNo AND g.SemesterId = p_SemesterId
                 AND g.ExamMonth = p_ExamMonthYear) OR EXISTS (SELECT 1 FROM tblExamRegistrations g WHERE g.StudentId = r.StudentId AND g.SemesterId = p_SemesterId),
         'Y', 'N') Registered
    FROM tblRollNumbers r WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section)
    ORDER BY r.RollNo;
END//
-- a student's registration form: the student, the subjects he may register (his semester's as R when IncludeRegular, his backlogs as S),
-- the fee of each semester; FineAmount as RegDate falls against the exam due dates of his year
DROP PROCEDURE IF EXISTS uspGetSubjectsForExamReg//
CREATE PROCEDURE uspGetSubjectsForExamReg(IN p_RollNo VARCHAR(15), IN p_RegDate VARCHAR(11), OUT p_FineAmount INT, IN p_IncludeRegular TINYINT(1))
BEGIN
  DECLARE v_Id, v_Course, v_Branch, v_Sem, v_Year INT;
  DECLARE v_Date DATE DEFAULT IFNULL(fnToDate(p_RegDate), CURDATE());
  SELECT r.StudentId, r.CId, r.BranchId, r.SemesterId, sm.YearId INTO v_Id, v_Course, v_Branch, v_Sem, v_Year
    FROM tblRollNumbers r JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId WHERE r.RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT IFNULL((SELECT FineAmount FROM tblExamDueDates WHERE CourseId = v_Course AND YearId = v_Year AND DueDate >= v_Date ORDER BY DueDate LIMIT 1),
                (SELECT MAX(FineAmount) FROM tblExamDueDates WHERE CourseId = v_Course AND YearId = v_Year)) INTO p_FineAmount;
  SET p_FineAmount = IFNULL(p_FineAmount, 0);
  SELECT r.StudentId, r.RollNo, r.StudentName, r.CId CourseId, r.BranchId, r.SemesterId, b.ShortName Branch, sm.SemesterName Semester
    FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId WHERE r.StudentId = v_Id;
  SELECT * FROM (
    SELECT s.SemesterId, sm.SemesterName Semester, s.SubjectId, s.SubjectCode, s.SubjectName, s.SubjectType, s.Regulation, 'R' ExamType, sm.SemesterNo, s.DisplayOrder
      FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
      WHERE p_IncludeRegular = 1 AND s.BranchId = v_Branch AND s.SemesterId = v_Sem AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation = sm.Regulation)
        AND (s.SubjectType <> 'Z' OR EXISTS (SELECT 1 FROM tblStudentElectives e WHERE e.StudentId = v_Id AND e.SemesterId = s.SemesterId AND e.ElectiveId = s.ElectiveId))
    UNION ALL
    SELECT s.SemesterId, sm.SemesterName, s.SubjectId, s.SubjectCode, s.SubjectName, s.SubjectType, s.Regulation, 'S', sm.SemesterNo, s.DisplayOrder
      FROM tblFailedStudents f JOIN tblSubjects s ON s.SubjectId = f.SubjectId JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId WHERE f.StudentId = v_Id
  ) t ORDER BY SemesterNo, ExamType, DisplayOrder, SubjectCode;
  SELECT t.SemesterId, t.ExamType, t.NoOfSubjects, IFNULL((SELECT f.TotalAmount FROM tblExamFee f WHERE f.CourseId = v_Course AND f.SemesterId = t.SemesterId
        AND f.ExamType = t.ExamType AND f.BranchId IN (0, v_Branch) AND (t.ExamType = 'R' OR t.NoOfSubjects BETWEEN f.FromNo AND f.ToNo)
        ORDER BY f.BranchId DESC LIMIT 1), 0) Amount
    FROM (SELECT v_Sem SemesterId, 'R' ExamType, 0 NoOfSubjects FROM DUAL WHERE p_IncludeRegular = 1
          UNION ALL SELECT s.SemesterId, 'S', COUNT(*) FROM tblFailedStudents f JOIN tblSubjects s ON s.SubjectId = f.SubjectId WHERE f.StudentId = v_Id GROUP BY s.SemesterId) t;
END//
-- a room's seating plan at an exam's date and time (the one there is, or a new one); its seats come by SqlBulkCopy
DROP PROCEDURE IF EXISTS uspSaveSeatingPlan//
CREATE PROCEDURE uspSaveSeatingPlan(OUT p_SerialNo INT, IN p_RoomNo VARCHAR(10), IN p_DOE VARCHAR(30), IN p_Regulation VARCHAR(15))
BEGIN
  DECLARE v_DOE DATETIME DEFAULT fnToDateTime(p_DOE);
  IF v_DOE IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of exam'; END IF;
  SELECT SerialNo INTO p_SerialNo FROM tblSeatingPlan WHERE RoomNo = p_RoomNo AND DOE = v_DOE;
  IF p_SerialNo IS NULL THEN
    INSERT INTO tblSeatingPlan (RoomNo, DOE, Regulation) VALUES (p_RoomNo, v_DOE, p_Regulation);
    SET p_SerialNo = LAST_INSERT_ID();
  END IF;
END//
-- marks of an earlier semester (SemesterId1) of a branch's students now in SemesterId (or of a batch): the students, the subjects, the marks entered
-- (I internal / E external); the theory and lab max marks; TableName the batch's external marks table
DROP PROCEDURE IF EXISTS uspGetStudentsToPreviousMarks//
CREATE PROCEDURE uspGetStudentsToPreviousMarks(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SemesterId1 INT, IN p_ExamType CHAR(1), IN p_Batch INT,
  OUT p_TheoryMaxMarks INT, OUT p_LabMaxMarks INT, OUT p_TableName VARCHAR(50))
BEGIN
  DECLARE v_Batch INT DEFAULT NULLIF(p_Batch, 0);
  IF v_Batch IS NULL THEN SELECT MAX(Batch) INTO v_Batch FROM tblRollNumbers WHERE CId = p_CourseId AND BranchId = p_BranchId AND SemesterId = p_SemesterId; END IF;
  CALL uspGetExternalMarksTable(p_CourseId, p_BranchId, v_Batch, p_TableName);
  SELECT IFNULL(MAX(IF(SubjectType = 'L', NULL, IF(p_ExamType = 'I', IntMaxMarks, ExtMaxMarks))), 0), IFNULL(MAX(IF(SubjectType = 'L', IF(p_ExamType = 'I', IntMaxMarks, ExtMaxMarks), NULL)), 0)
    INTO p_TheoryMaxMarks, p_LabMaxMarks FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId1;
  DROP TEMPORARY TABLE IF EXISTS tmpPrevStudents;
  CREATE TEMPORARY TABLE tmpPrevStudents AS SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId, r.Batch FROM tblRollNumbers r
    WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND (p_Batch IS NULL OR r.Batch = p_Batch);
  SELECT StudentId, RollNo, StudentName, SectionId, Batch FROM tmpPrevStudents ORDER BY RollNo;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.Credits, s.IntMaxMarks, s.ExtMaxMarks FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId1 AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation = sm.Regulation) ORDER BY s.DisplayOrder, s.SubjectCode;
  IF p_TableName IS NOT NULL THEN
    SET @uspGSPM = CONCAT('SELECT t.RollNo, m.* FROM ', p_TableName, ' m JOIN tmpPrevStudents t ON t.StudentId = m.StudentId WHERE m.SemesterId = ? ',
      'AND (? IS NULL OR m.MarksType = ?) ORDER BY t.RollNo, m.SubjectId'), @s = p_SemesterId1, @t = IF(p_ExamType IN ('I', 'E'), p_ExamType, NULL);
    PREPARE st FROM @uspGSPM; EXECUTE st USING @s, @t, @t; DEALLOCATE PREPARE st;
  ELSE
    SELECT RollNo, StudentId FROM tmpPrevStudents WHERE 1 = 0;
  END IF;
  DROP TEMPORARY TABLE tmpPrevStudents;
END//
DELIMITER ;
