DELIMITER //
-- a room on an exam day's session (M before noon, A after): its capacity (rows x columns of benches), the plan there is and its last seat taken
DROP PROCEDURE IF EXISTS uspCheckRoomAvailability//
CREATE PROCEDURE uspCheckRoomAvailability(IN p_RoomNo VARCHAR(10), IN p_DOE VARCHAR(30), IN p_WhichSession CHAR(1), OUT p_RoomCapacity INT, OUT p_RowIndex INT,
  OUT p_ColIndex INT, OUT p_SerialNo INT)
BEGIN
  DECLARE v_Day DATE DEFAULT fnToDate(LEFT(TRIM(p_DOE), 11));
  SELECT IF(IFNULL(BenchRows, 0) * IFNULL(BenchColumns, 0) > 0, BenchRows * BenchColumns, Benches) INTO p_RoomCapacity FROM tblClassRooms WHERE RoomNo = p_RoomNo LIMIT 1;
  IF p_RoomCapacity IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such room'; END IF;
  SELECT SerialNo INTO p_SerialNo FROM tblSeatingPlan WHERE RoomNo = p_RoomNo AND DATE(DOE) = v_Day
    AND (p_WhichSession IS NULL OR IF(HOUR(DOE) < 12, 'M', 'A') = p_WhichSession) ORDER BY DOE LIMIT 1;
  IF p_SerialNo IS NOT NULL THEN
    SELECT MAX(RowIndex) INTO p_RowIndex FROM tblSeatingPlanDetails WHERE SerialNo = p_SerialNo;
    SELECT MAX(ColIndex) INTO p_ColIndex FROM tblSeatingPlanDetails WHERE SerialNo = p_SerialNo AND RowIndex = p_RowIndex;
  END IF;
END//
-- the seats of a room's plan at an exam's date and time (etime hh:mm AM/PM, or any time of the day when not given)
DROP PROCEDURE IF EXISTS uspShowSeatingPlan//
CREATE PROCEDURE uspShowSeatingPlan(IN p_RoomNo VARCHAR(10), IN p_DOE DATETIME, IN p_etime VARCHAR(10), OUT p_Regulation VARCHAR(15), OUT p_NameOfExam VARCHAR(100),
  OUT p_SubjectName VARCHAR(200))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpSeats;
  CREATE TEMPORARY TABLE tmpSeats AS
    SELECT p.SerialNo, p.Regulation, p.DOE, d.RowIndex, d.ColIndex, d.RollNo, d.SubjectId FROM tblSeatingPlan p JOIN tblSeatingPlanDetails d ON d.SerialNo = p.SerialNo
      WHERE p.RoomNo = p_RoomNo AND DATE(p.DOE) = DATE(p_DOE)
        AND (NULLIF(TRIM(p_etime), '') IS NULL OR TIME(p.DOE) = TIME(STR_TO_DATE(REPLACE(UPPER(p_etime), ' ', ''), '%h:%i%p')));
  SELECT MAX(Regulation) INTO p_Regulation FROM tmpSeats;
  SELECT GROUP_CONCAT(DISTINCT CONCAT(c.CourseName, ' ', sm.SemesterName) ORDER BY sm.SemesterNo SEPARATOR ', '),
      LEFT(GROUP_CONCAT(DISTINCT s.SubjectName ORDER BY s.SubjectName SEPARATOR ', '), 200) INTO p_NameOfExam, p_SubjectName
    FROM tmpSeats t JOIN tblSubjects s ON s.SubjectId = t.SubjectId JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId JOIN tblCourses c ON c.CourseId = s.CourseId;
  SELECT t.SerialNo, t.RowIndex, t.ColIndex, t.RollNo, r.StudentName, b.ShortName Branch, s.SubjectId, s.SubjectCode, s.ShortForm,
      DATE_FORMAT(t.DOE, '%d-%b-%Y %h:%i %p') DOE
    FROM tmpSeats t LEFT JOIN tblRollNumbers r ON r.RollNo = t.RollNo LEFT JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSubjects s ON s.SubjectId = t.SubjectId ORDER BY t.RowIndex, t.ColIndex;
  DROP TEMPORARY TABLE tmpSeats;
END//
DROP PROCEDURE IF EXISTS uspDeleteSeatingPlan//
CREATE PROCEDURE uspDeleteSeatingPlan(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblSeatingPlan WHERE SerialNo = p_SerialNo;
END//
-- a batch's students (each once): gender M/F or all, with or without those who have backlogs; FirstTimePassedOnly: none failed
DROP PROCEDURE IF EXISTS uspGetDistinctStudents//
CREATE PROCEDURE uspGetDistinctStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_batch INT, IN p_Section INT, IN p_IncludeBacklog TINYINT(1), IN p_gender CHAR(1),
  IN p_firsttimepassedonly TINYINT(1))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, st.Gender, b.ShortName Branch, sm.SemesterName Semester, r.SectionId, r.Batch,
      (SELECT COUNT(*) FROM tblFailedStudents f WHERE f.StudentId = r.StudentId) Backlogs
    FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
    WHERE r.CId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) AND (IFNULL(p_batch, 0) = 0 OR r.Batch = p_batch)
      AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section) AND (p_gender IS NULL OR st.Gender = p_gender)
      AND ((IFNULL(p_IncludeBacklog, 1) = 1 AND IFNULL(p_firsttimepassedonly, 0) = 0) OR NOT EXISTS (SELECT 1 FROM tblFailedStudents f WHERE f.StudentId = r.StudentId))
    ORDER BY r.RollNo;
END//
-- the base name of a class's marks tables (made where missing): the marks are in <base>_Marks
DROP PROCEDURE IF EXISTS uspGetTableName//
CREATE PROCEDURE uspGetTableName(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, OUT p_TableName VARCHAR(50))
BEGIN
  CALL uspGetMarksTableBase(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_TableName);
END//
-- removes an exam's marks (of one student when RollNo is given) from a class's marks table
DROP PROCEDURE IF EXISTS uspDeleteMarks//
CREATE PROCEDURE uspDeleteMarks(IN p_TableName VARCHAR(100), IN p_ExamId INT, IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_T VARCHAR(100) DEFAULT REPLACE(REPLACE(SUBSTRING_INDEX(p_TableName, '.', -1), '[', ''), ']', '');
  IF v_T NOT REGEXP '^[A-Za-z0-9_]+_marks$' OR NOT EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(v_T)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid marks table';
  END IF;
  SET @uspDeleteMarks = CONCAT('DELETE FROM ', v_T, ' WHERE ExamId = ? AND (? IS NULL OR RollNo = ?)'), @e = p_ExamId, @r = p_RollNo;
  PREPARE st FROM @uspDeleteMarks; EXECUTE st USING @e, @r, @r; DEALLOCATE PREPARE st;
END//
-- exam registration last dates of a course year and their fines
DROP PROCEDURE IF EXISTS uspGetExamDueDate//
CREATE PROCEDURE uspGetExamDueDate(IN p_CourseId INT, IN p_YearId INT)
BEGIN
  SELECT d.CourseId, d.YearId, y.YearName, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate, d.FineAmount FROM tblExamDueDates d JOIN tblYears y ON y.YearId = d.YearId
    WHERE d.CourseId = p_CourseId AND (p_YearId IS NULL OR d.YearId = p_YearId) ORDER BY y.YearNo, d.DueDate;
END//
-- invigilation duties (tblInvigilations) between two dates, of a department or an employee: the duties, then their count an employee
DROP PROCEDURE IF EXISTS uspShowInvigilations//
CREATE PROCEDURE uspShowInvigilations(IN p_DepartmentId INT, IN p_EmployeeId INT, IN p_FromDate DATETIME, IN p_ToDate DATETIME)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpInvDuties;
  CREATE TEMPORARY TABLE tmpInvDuties AS
    SELECT i.SerialNo, i.InvDate, i.FromTime, i.ToTime, i.RoomNo, s.SubjectCode, s.SubjectName, e.EmployeeId, e.EmployeeCode, e.EmployeeName, dp.DepartmentCode, d.Designation
      FROM tblInvigilations i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId LEFT JOIN tblDepartments dp ON dp.DepartmentId = e.DepartmentId
      LEFT JOIN tblInvDesignations d ON d.DesigId = i.DesigId LEFT JOIN tblSubjects s ON s.SubjectId = i.SubjectId
      WHERE i.InvDate BETWEEN DATE(p_FromDate) AND DATE(p_ToDate) AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId)
        AND (p_EmployeeId IS NULL OR e.EmployeeId = p_EmployeeId);
  SELECT SerialNo, DATE_FORMAT(InvDate, '%d-%b-%Y') InvDate, FromTime, ToTime, RoomNo, SubjectCode, SubjectName, EmployeeId, EmployeeCode, EmployeeName, DepartmentCode,
      Designation FROM tmpInvDuties ORDER BY tmpInvDuties.InvDate, FromTime, EmployeeName;
  SELECT EmployeeId, EmployeeCode, EmployeeName, DepartmentCode, COUNT(*) Duties FROM tmpInvDuties GROUP BY EmployeeId, EmployeeCode, EmployeeName, DepartmentCode
    ORDER BY EmployeeName;
  DROP TEMPORARY TABLE tmpInvDuties;
END//
-- question paper of an exam's subject
DROP PROCEDURE IF EXISTS uspSaveExampaper//
CREATE PROCEDURE uspSaveExampaper(OUT p_SerialNo INT, IN p_ExamDate VARCHAR(11), IN p_ExamId INT, IN p_SubjectId INT)
BEGIN
  SELECT SerialNo INTO p_SerialNo FROM tblExamPapers WHERE ExamId = p_ExamId AND SubjectId = p_SubjectId;
  IF p_SerialNo IS NULL THEN
    INSERT INTO tblExamPapers (ExamId, SubjectId, ExamDate) VALUES (p_ExamId, p_SubjectId, fnToDate(p_ExamDate));
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblExamPapers SET ExamDate = fnToDate(p_ExamDate) WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- a question of a paper: I adds it as the next number, U changes it, D removes it with its sub-questions
DROP PROCEDURE IF EXISTS uspSaveExampaperDetails//
CREATE PROCEDURE uspSaveExampaperDetails(IN p_SerialNo INT, IN p_QuestionNo INT, IN p_Question VARCHAR(500), IN p_QNMarks VARCHAR(20), IN p_ParentId INT, IN p_Mode CHAR(1))
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblExamPaperDetails (SerialNo, QuestionNo, Question, QNMarks, ParentId)
      SELECT p_SerialNo, IFNULL(MAX(QuestionNo), 0) + 1, p_Question, p_QNMarks, NULLIF(p_ParentId, 0) FROM tblExamPaperDetails WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblExamPaperDetails SET Question = p_Question, QNMarks = p_QNMarks, ParentId = NULLIF(p_ParentId, 0) WHERE SerialNo = p_SerialNo AND QuestionNo = p_QuestionNo;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblExamPaperDetails WHERE SerialNo = p_SerialNo AND (QuestionNo = p_QuestionNo OR ParentId = p_QuestionNo);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetExamPaperDetails//
CREATE PROCEDURE uspGetExamPaperDetails(IN p_SubjectId INT, IN p_ExamId INT, OUT p_ExamDate VARCHAR(10), OUT p_SerialNo INT)
BEGIN
  SELECT SerialNo, DATE_FORMAT(ExamDate, '%d/%m/%Y') INTO p_SerialNo, p_ExamDate FROM tblExamPapers WHERE ExamId = p_ExamId AND SubjectId = p_SubjectId;
  SELECT QuestionNo, Question, QNMarks, IFNULL(ParentId, 0) ParentId FROM tblExamPaperDetails WHERE SerialNo = p_SerialNo ORDER BY IFNULL(ParentId, QuestionNo), QuestionNo;
END//
-- attendance at an internal exam: the class's students with their status (P when not taken), and the attendance taken (of a subject or of all)
DROP PROCEDURE IF EXISTS uspGetInternalAttendance//
CREATE PROCEDURE uspGetInternalAttendance(IN p_BranchId INT, IN p_SemesterId INT, IN p_SubjectId INT, IN p_ExamId INT, IN p_SectionId INT)
BEGIN
  DECLARE v_Serial INT;
  DECLARE v_Sec INT DEFAULT IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  SELECT SerialNo INTO v_Serial FROM tblInternalAttendance WHERE SubjectId = p_SubjectId AND ExamId = p_ExamId AND SectionId = v_Sec;
  SELECT r.StudentId, r.RollNo, r.StudentName, IFNULL(d.Status, 'P') Status, IFNULL(v_Serial, 0) SerialNo
    FROM tblRollNumbers r LEFT JOIN tblInternalAttendanceDetails d ON d.SerialNo = v_Serial AND d.StudentId = r.StudentId
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = v_Sec ORDER BY r.RollNo;
  SELECT a.SerialNo, a.SubjectId, s.SubjectCode, s.ShortForm, DATE_FORMAT(a.ExamDate, '%d-%b-%Y') ExamDate, a.SectionId,
      (SELECT COUNT(*) FROM tblInternalAttendanceDetails d WHERE d.SerialNo = a.SerialNo AND d.Status = 'A') Absentees,
      (SELECT COUNT(*) FROM tblInternalAttendanceDetails d WHERE d.SerialNo = a.SerialNo) Students
    FROM tblInternalAttendance a JOIN tblSubjects s ON s.SubjectId = a.SubjectId
    WHERE a.ExamId = p_ExamId AND a.SectionId = v_Sec AND s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (p_SubjectId IS NULL OR a.SubjectId = p_SubjectId)
    ORDER BY s.DisplayOrder, s.SubjectCode;
END//
-- the attendance's header (made once a subject, exam and section); the students' rows taken before are removed, as they come again by SqlBulkCopy
DROP PROCEDURE IF EXISTS uspSaveInternalAttendance//
CREATE PROCEDURE uspSaveInternalAttendance(INOUT p_SerialNo INT, IN p_SubjectId INT, IN p_ExamId INT, IN p_ExamDate VARCHAR(11), IN p_SectionId INT)
BEGIN
  DECLARE v_Sec INT DEFAULT IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    SELECT SerialNo INTO p_SerialNo FROM tblInternalAttendance WHERE SubjectId = p_SubjectId AND ExamId = p_ExamId AND SectionId = v_Sec;
  END IF;
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblInternalAttendance (SubjectId, ExamId, ExamDate, SectionId) VALUES (p_SubjectId, p_ExamId, fnToDate(p_ExamDate), v_Sec);
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblInternalAttendance SET ExamDate = fnToDate(p_ExamDate) WHERE SerialNo = p_SerialNo;
    DELETE FROM tblInternalAttendanceDetails WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- exam names (ExamType: the internal type's code, tblInternalTypes)
DROP PROCEDURE IF EXISTS uspSaveExamName//
CREATE PROCEDURE uspSaveExamName(IN p_Mode CHAR(1), IN p_SerialNo INT, IN p_ExamName VARCHAR(30), IN p_ExamType CHAR(1))
BEGIN
  DECLARE v_Dup, v_Try INT DEFAULT 0;
  IF p_Mode = 'I' THEN
    -- the smallest free id (the pages send it as TinyInt); tried again when another took it at the same time
    REPEAT
      BEGIN
        DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
        SET v_Dup = 0, v_Try = v_Try + 1;
        INSERT INTO tblExamNames (SerialNo, ExamName, ExamType) SELECT IFNULL(MIN(t.Id + 1), 1), TRIM(p_ExamName), IFNULL(p_ExamType, 'M')
          FROM (SELECT 0 Id UNION ALL SELECT SerialNo FROM tblExamNames) t WHERE NOT EXISTS (SELECT 1 FROM tblExamNames u WHERE u.SerialNo = t.Id + 1);
      END;
    UNTIL v_Dup = 0 OR v_Try >= 5 OR EXISTS (SELECT 1 FROM tblExamNames WHERE ExamName = TRIM(p_ExamName)) END REPEAT;
    IF v_Dup = 1 THEN INSERT INTO tblExamNames (ExamName, ExamType) VALUES (TRIM(p_ExamName), IFNULL(p_ExamType, 'M')); END IF;
  ELSEIF p_Mode = 'U' THEN UPDATE tblExamNames SET ExamName = TRIM(p_ExamName), ExamType = IFNULL(p_ExamType, ExamType) WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'D' THEN DELETE FROM tblExamNames WHERE SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetExamNames//
CREATE PROCEDURE uspGetExamNames()
BEGIN
  SELECT e.SerialNo, e.SerialNo ExamId, e.ExamName, e.ExamType, t.InternalId, t.InternalType FROM tblExamNames e LEFT JOIN tblInternalTypes t ON t.ExamType = e.ExamType
    ORDER BY e.SerialNo;
END//
-- a course's semesters, the exam names, and the internal exams each semester has
DROP PROCEDURE IF EXISTS uspGetSemestersExams//
CREATE PROCEDURE uspGetSemestersExams(IN p_CourseId INT)
BEGIN
  SELECT SemesterId, SemesterName, SemesterNo FROM tblSemesters WHERE CourseId = p_CourseId ORDER BY SemesterNo;
  SELECT e.SerialNo ExamNameId, e.ExamName, e.ExamType, t.InternalType FROM tblExamNames e LEFT JOIN tblInternalTypes t ON t.ExamType = e.ExamType ORDER BY e.SerialNo;
  SELECT ie.SemesterId, ie.ExamNameId, e.ExamName, ie.SequenceOrder, ie.TheoryMaxMarks, ie.LabMaxMarks
    FROM tblInternalExams ie JOIN tblSemesters s ON s.SemesterId = ie.SemesterId JOIN tblExamNames e ON e.SerialNo = ie.ExamNameId
    WHERE s.CourseId = p_CourseId ORDER BY s.SemesterNo, ie.SequenceOrder;
END//
-- max marks of the listed semesters' subjects in the listed exams, as the semesters' exams give them (theory or lab max marks)
DROP PROCEDURE IF EXISTS uspsaveinternalmaxmarks//
CREATE PROCEDURE uspsaveinternalmaxmarks(IN p_semesterids VARCHAR(100), IN p_strexamids VARCHAR(100))
BEGIN
  DECLARE v_S VARCHAR(100) DEFAULT REPLACE(TRIM(BOTH ',' FROM TRIM(p_semesterids)), ' ', '');
  DECLARE v_E VARCHAR(100) DEFAULT REPLACE(TRIM(BOTH ',' FROM TRIM(p_strexamids)), ' ', '');
  DELETE m FROM tblInternalMaxMarks m JOIN tblSubjects s ON s.SubjectId = m.SubjectId
    WHERE m.Batch IS NULL AND FIND_IN_SET(s.SemesterId, v_S) AND FIND_IN_SET(m.ExamId, v_E);
  INSERT INTO tblInternalMaxMarks (SubjectId, ExamId, MaxMarks, Batch)
    SELECT s.SubjectId, ie.ExamNameId, IF(s.SubjectType = 'L', ie.LabMaxMarks, ie.TheoryMaxMarks), NULL
      FROM tblInternalExams ie JOIN tblSubjects s ON s.SemesterId = ie.SemesterId
      WHERE FIND_IN_SET(ie.SemesterId, v_S) AND FIND_IN_SET(ie.ExamNameId, v_E);
END//
-- where a subject's students sit (its latest exam day); DOEx that date and time
DROP PROCEDURE IF EXISTS uspGetSeatingPlanDetailsBySubject//
CREATE PROCEDURE uspGetSeatingPlanDetailsBySubject(IN p_SubjectId INT, OUT p_DOEx DATETIME)
BEGIN
  SELECT MAX(p.DOE) INTO p_DOEx FROM tblSeatingPlan p JOIN tblSeatingPlanDetails d ON d.SerialNo = p.SerialNo WHERE d.SubjectId = p_SubjectId;
  SELECT p.SerialNo, p.RoomNo, d.RowIndex, d.ColIndex, d.RollNo, r.StudentName, DATE_FORMAT(p.DOE, '%d-%b-%Y %h:%i %p') DOE
    FROM tblSeatingPlan p JOIN tblSeatingPlanDetails d ON d.SerialNo = p.SerialNo LEFT JOIN tblRollNumbers r ON r.RollNo = d.RollNo
    WHERE d.SubjectId = p_SubjectId AND p.DOE = p_DOEx ORDER BY d.RollNo;
END//
-- max marks of a batch's semester (the batch's regulation, else its subjects' max marks): external and internal of each kind of subject,
-- the semester's subjects, and NoOfElectives the elective groups (each student takes one subject of a group)
DROP PROCEDURE IF EXISTS uspGetBatchMaxMarks//
CREATE PROCEDURE uspGetBatchMaxMarks(IN p_CourseId INT, IN p_SemesterId INT, IN p_MarksSemester INT, IN p_BranchId INT, IN p_Batch INT, OUT p_NoOfElectives INT)
BEGIN
  DECLARE v_Batch INT DEFAULT NULLIF(p_Batch, 0);
  DECLARE v_Sem INT;
  DECLARE v_Reg VARCHAR(15);
  SELECT SemesterId INTO v_Sem FROM tblSemesters WHERE CourseId = p_CourseId AND (SemesterId = IFNULL(p_MarksSemester, p_SemesterId) OR SemesterNo = p_MarksSemester)
    ORDER BY SemesterId = IFNULL(p_MarksSemester, p_SemesterId) DESC LIMIT 1;
  IF v_Batch IS NULL THEN
    SELECT MAX(Batch) INTO v_Batch FROM tblRollNumbers WHERE CId = p_CourseId AND SemesterId = p_SemesterId AND (IFNULL(p_BranchId, 0) = 0 OR BranchId = p_BranchId);
  END IF;
  SELECT Regulation INTO v_Reg FROM tblBatchRegulation WHERE CourseId = p_CourseId AND Batch = v_Batch;
  IF v_Reg IS NULL THEN SELECT NULLIF(Regulation, '') INTO v_Reg FROM tblSemesters WHERE SemesterId = v_Sem; END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpBatchSubjects;
  CREATE TEMPORARY TABLE tmpBatchSubjects AS SELECT SubjectId, SubjectCode, ShortForm, SubjectType, ElectiveId, IntMaxMarks, ExtMaxMarks FROM tblSubjects
    WHERE CourseId = p_CourseId AND SemesterId = v_Sem AND (IFNULL(p_BranchId, 0) = 0 OR BranchId = p_BranchId) AND (v_Reg IS NULL OR Regulation = v_Reg);
  SELECT COUNT(DISTINCT IFNULL(ElectiveId, SubjectId)) INTO p_NoOfElectives FROM tmpBatchSubjects WHERE SubjectType = 'Z';
  SELECT v_Batch Batch, v_Reg Regulation, IFNULL(br.ExtTheory, x.ExtTheory) ExtTheory, IFNULL(br.IntTheory, x.IntTheory) IntTheory,
      IFNULL(br.ExtLab, x.ExtLab) ExtLab, IFNULL(br.IntLab, x.IntLab) IntLab, IFNULL(br.ExtProject, x.ExtProject) ExtProject, IFNULL(br.IntProject, x.IntProject) IntProject,
      x.ExtMiniProj, x.IntMiniProj, x.ExtViva, x.IntViva, x.ExtSeminar, x.IntSeminar
    FROM (SELECT COUNT(*) n, MAX(IF(SubjectType IN ('T', 'Z'), ExtMaxMarks, NULL)) ExtTheory, MAX(IF(SubjectType IN ('T', 'Z'), IntMaxMarks, NULL)) IntTheory,
            MAX(IF(SubjectType = 'L', ExtMaxMarks, NULL)) ExtLab, MAX(IF(SubjectType = 'L', IntMaxMarks, NULL)) IntLab,
            MAX(IF(SubjectType = 'P', ExtMaxMarks, NULL)) ExtProject, MAX(IF(SubjectType = 'P', IntMaxMarks, NULL)) IntProject,
            MAX(IF(SubjectType = 'M', ExtMaxMarks, NULL)) ExtMiniProj, MAX(IF(SubjectType = 'M', IntMaxMarks, NULL)) IntMiniProj,
            MAX(IF(SubjectType = 'V', ExtMaxMarks, NULL)) ExtViva, MAX(IF(SubjectType = 'V', IntMaxMarks, NULL)) IntViva,
            MAX(IF(SubjectType = 'S', ExtMaxMarks, NULL)) ExtSeminar, MAX(IF(SubjectType = 'S', IntMaxMarks, NULL)) IntSeminar FROM tmpBatchSubjects) x
    LEFT JOIN tblBatchRegulation br ON br.CourseId = p_CourseId AND br.Batch = v_Batch
    WHERE x.n > 0 OR br.CourseId IS NOT NULL;
  SELECT SubjectId, SubjectCode, ShortForm, SubjectType, IntMaxMarks, ExtMaxMarks FROM tmpBatchSubjects ORDER BY SubjectId;
  DROP TEMPORARY TABLE tmpBatchSubjects;
END//
DELIMITER ;
