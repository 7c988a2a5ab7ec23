DELIMITER //
-- best of internals: a course's semesters (or a semester) with each internal type's rule
DROP PROCEDURE IF EXISTS uspGetBestOfInternals//
CREATE PROCEDURE uspGetBestOfInternals(IN p_CourseId INT, IN p_SemesterId INT)
BEGIN
  SELECT s.SemesterId, s.SemesterName, t.InternalId, t.InternalType, b.NoOfBestOfs, b.CalculationType,
      (SELECT COUNT(*) FROM tblInternalExams ie JOIN tblExamNames e ON e.SerialNo = ie.ExamNameId WHERE ie.SemesterId = s.SemesterId AND e.ExamType = t.ExamType) NoOfExams
    FROM tblSemesters s JOIN tblInternalTypes t LEFT JOIN tblBestOfInternals b ON b.SemesterId = s.SemesterId AND b.InternalId = t.InternalId
    WHERE (p_SemesterId IS NOT NULL AND s.SemesterId = p_SemesterId) OR (p_SemesterId IS NULL AND s.CourseId = p_CourseId AND b.SemesterId IS NOT NULL)
    ORDER BY s.SemesterNo, t.InternalId;
END//
-- grades of external marks (of a regulation, or of a batch's regulation)
DROP PROCEDURE IF EXISTS uspgetexternalgrades//
CREATE PROCEDURE uspgetexternalgrades(IN p_courseid INT, IN p_regulation VARCHAR(15), IN p_batch INT)
BEGIN
  DECLARE v_Reg VARCHAR(15) DEFAULT p_regulation;
  IF v_Reg IS NULL AND p_batch IS NOT NULL THEN
    SELECT Regulation INTO v_Reg FROM tblBatchRegulation WHERE CourseId = p_courseid AND Batch = p_batch;
    IF v_Reg IS NULL THEN
      SELECT MAX(NULLIF(sm.Regulation, '')) INTO v_Reg FROM tblRollNumbers r JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId WHERE r.CId = p_courseid AND r.Batch = p_batch;
    END IF;
  END IF;
  SELECT GradeId, CourseId, FromPercent, ToPercent, GradePoints, GradeLetter, GradeDescription, Regulation FROM tblExternalGrades
    WHERE CourseId = p_courseid AND (v_Reg IS NULL OR Regulation = v_Reg) ORDER BY Regulation, FromPercent DESC;
END//
-- a grade (I new, U change; D removes one grade, or all of the regulation when no grade id); ranges of a regulation may not overlap
DROP PROCEDURE IF EXISTS uspsaveexternalgrade//
CREATE PROCEDURE uspsaveexternalgrade(IN p_mode CHAR(1), IN p_gradeid INT, IN p_courseid INT, IN p_frompercent DOUBLE, IN p_topercent DOUBLE, IN p_gradepoints INT,
  IN p_gradeletter VARCHAR(2), IN p_gradedescription VARCHAR(50), IN p_regulation VARCHAR(15))
BEGIN
  IF p_mode IN ('I', 'U') THEN
    IF p_frompercent > p_topercent OR p_frompercent < 0 OR p_topercent > 100 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid percentage range'; END IF;
    IF EXISTS (SELECT 1 FROM tblExternalGrades WHERE CourseId = p_courseid AND Regulation = IFNULL(p_regulation, '') AND GradeId <> IFNULL(p_gradeid, 0)
               AND p_frompercent <= ToPercent AND p_topercent >= FromPercent) THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The percentage range overlaps another grade';
    END IF;
  END IF;
  IF p_mode = 'I' THEN
    INSERT INTO tblExternalGrades (CourseId, FromPercent, ToPercent, GradePoints, GradeLetter, GradeDescription, Regulation)
      VALUES (p_courseid, p_frompercent, p_topercent, p_gradepoints, p_gradeletter, p_gradedescription, IFNULL(p_regulation, ''));
  ELSEIF p_mode = 'U' THEN
    UPDATE tblExternalGrades SET FromPercent = p_frompercent, ToPercent = p_topercent, GradePoints = p_gradepoints, GradeLetter = p_gradeletter,
      GradeDescription = p_gradedescription, Regulation = IFNULL(p_regulation, '') WHERE GradeId = p_gradeid;
  ELSEIF p_mode = 'D' THEN
    DELETE FROM tblExternalGrades WHERE CourseId = p_courseid AND (p_gradeid IS NULL OR GradeId = p_gradeid) AND (p_gradeid IS NOT NULL OR Regulation = IFNULL(p_regulation, ''));
  END IF;
END//
-- a class's subjects, the semester's internal exams and the max marks of each subject in each (a batch's own when set: Batch not null)
DROP PROCEDURE IF EXISTS uspgetsmesterinternalmaxmarks//
CREATE PROCEDURE uspgetsmesterinternalmaxmarks(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT)
BEGIN
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.BranchId = p_branchid AND s.SemesterId = p_semesterid AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation = sm.Regulation) ORDER BY s.DisplayOrder, s.SubjectCode;
  SELECT ie.ExamNameId ExamId, e.ExamName, ie.SequenceOrder, ie.TheoryMaxMarks, ie.LabMaxMarks FROM tblInternalExams ie JOIN tblExamNames e ON e.SerialNo = ie.ExamNameId
    WHERE ie.SemesterId = p_semesterid ORDER BY ie.SequenceOrder;
  SELECT m.SubjectId, m.ExamId, m.MaxMarks, m.Batch FROM tblInternalMaxMarks m JOIN tblSubjects s ON s.SubjectId = m.SubjectId
    WHERE s.BranchId = p_branchid AND s.SemesterId = p_semesterid ORDER BY m.Batch, m.SubjectId, m.ExamId;
END//
-- a class's subjects (those an employee teaches, when one is given who is not an administrator: 0, 1 or a level 1 user see all) into tmpClassSubjects, its students into tmpClassStudents, the max marks of its subjects
-- in its semester's exams into tmpClassMaxMarks; v_T the base name of its per-class tables
DROP PROCEDURE IF EXISTS uspPrepareClassMarks//
CREATE PROCEDURE uspPrepareClassMarks(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_EmployeeId INT, OUT p_Base VARCHAR(50))
BEGIN
  DECLARE v_Sec INT DEFAULT IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  DECLARE v_Reg VARCHAR(15);
  DECLARE v_Batch INT;
  CALL uspGetMarksTableBase(p_CourseId, p_BranchId, p_SemesterId, v_Sec, p_Base);
  SELECT NULLIF(Regulation, '') INTO v_Reg FROM tblSemesters WHERE SemesterId = p_SemesterId;
  SELECT MAX(Batch) INTO v_Batch FROM tblRollNumbers WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = v_Sec;
  DROP TEMPORARY TABLE IF EXISTS tmpClassSubjects, tmpClassStudents, tmpClassMaxMarks;
  CREATE TEMPORARY TABLE tmpClassSubjects AS
    SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.Credits, s.IntMaxMarks, s.ElectiveId, s.DisplayOrder FROM tblSubjects s
      WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (v_Reg IS NULL OR s.Regulation = v_Reg)
        AND (IFNULL(p_EmployeeId, 0) <= 1 OR EXISTS (SELECT 1 FROM tblUsers u WHERE u.EmployeeId = p_EmployeeId AND u.LevelId = 1)
             OR EXISTS (SELECT 1 FROM tblFacultyAssignments f WHERE f.SubjectId = s.SubjectId AND f.EmployeeId = p_EmployeeId AND f.SectionName = v_Sec));
  CREATE TEMPORARY TABLE tmpClassStudents AS
    SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId, IFNULL(NULLIF(st.RoomNo, ''), '-') RoomNo FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId
      WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = v_Sec;
  CREATE TEMPORARY TABLE tmpClassMaxMarks AS
    SELECT s.SubjectId, e.SerialNo ExamId, e.ExamName, COALESCE(
        (SELECT m.MaxMarks FROM tblInternalMaxMarks m WHERE m.SubjectId = s.SubjectId AND m.ExamId = e.SerialNo AND m.Batch = v_Batch),
        (SELECT m.MaxMarks FROM tblInternalMaxMarks m WHERE m.SubjectId = s.SubjectId AND m.ExamId = e.SerialNo AND m.Batch IS NULL),
        IF(s.SubjectType = 'L', ie.LabMaxMarks, ie.TheoryMaxMarks)) MaxMarks
      FROM tmpClassSubjects s JOIN tblInternalExams ie ON ie.SemesterId = p_SemesterId JOIN tblExamNames e ON e.SerialNo = ie.ExamNameId;
END//
-- the electives each student of a class takes (StudentId, ElectiveId the elective subject's id)
DROP PROCEDURE IF EXISTS uspSelectClassElectives//
CREATE PROCEDURE uspSelectClassElectives(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  SELECT r.StudentId, s.SubjectId ElectiveId FROM tblRollNumbers r JOIN tblStudentElectives e ON e.StudentId = r.StudentId AND e.SemesterId = r.SemesterId
    JOIN tblSubjects s ON s.SemesterId = e.SemesterId AND s.BranchId = r.BranchId AND s.ElectiveId = e.ElectiveId AND s.SubjectType = 'Z'
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
END//
-- the final internal marks (tmpFinalMarks: RollNo, SubjectId, Marks) from a class's internal marks (of the listed roll numbers, or all): of each internal
-- type the best N exams (tblBestOfInternals; N all the type's exams when not set) averaged (A) or added (S); the types added; absent (-1, 250) counts 0
DROP PROCEDURE IF EXISTS uspComputeFinalMarks//
CREATE PROCEDURE uspComputeFinalMarks(IN p_Base VARCHAR(50), IN p_SemesterId INT, IN p_RollNumbers VARCHAR(1000))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpIM, tmpFinalMarks;
  CREATE TEMPORARY TABLE tmpIM (RollNo VARCHAR(15), SubjectId INT, ExamId INT, Marks DOUBLE, InternalId INT);
  SET @uspCFM = CONCAT('INSERT INTO tmpIM SELECT m.RollNo, m.SubjectId, m.ExamId, IF(IFNULL(m.Marks, 0) < 0 OR m.Marks = 250, 0, IFNULL(m.Marks, 0)), ',
    'IFNULL(t.InternalId, 0) FROM ', p_Base, '_Marks m JOIN tblExamNames e ON e.SerialNo = m.ExamId LEFT JOIN tblInternalTypes t ON t.ExamType = e.ExamType ',
    'WHERE ? IS NULL OR FIND_IN_SET(m.RollNo, ?)'), @r = p_RollNumbers;
  PREPARE st FROM @uspCFM; EXECUTE st USING @r, @r; DEALLOCATE PREPARE st;
  CREATE TEMPORARY TABLE tmpFinalMarks AS
    SELECT g.RollNo, g.SubjectId, ROUND(SUM(g.v)) Marks FROM (
      SELECT k.RollNo, k.SubjectId, k.InternalId, SUM(IF(k.rn <= k.n, k.Marks, 0)) / IF(k.calc = 'A', k.n, 1) v FROM (
        SELECT i.RollNo, i.SubjectId, i.InternalId, i.Marks, ROW_NUMBER() OVER (PARTITION BY i.RollNo, i.SubjectId, i.InternalId ORDER BY i.Marks DESC) rn,
            IFNULL(b.CalculationType, 'A') calc,
            LEAST(IFNULL(b.NoOfBestOfs, 999), GREATEST(IFNULL(x.cnt, 0), COUNT(*) OVER (PARTITION BY i.RollNo, i.SubjectId, i.InternalId))) n
          FROM tmpIM i LEFT JOIN tblBestOfInternals b ON b.SemesterId = p_SemesterId AND b.InternalId = i.InternalId
          LEFT JOIN (SELECT t.InternalId, COUNT(*) cnt FROM tblInternalExams ie JOIN tblExamNames e ON e.SerialNo = ie.ExamNameId
                     JOIN tblInternalTypes t ON t.ExamType = e.ExamType WHERE ie.SemesterId = p_SemesterId GROUP BY t.InternalId) x ON x.InternalId = i.InternalId) k
        GROUP BY k.RollNo, k.SubjectId, k.InternalId, k.calc, k.n) g
    GROUP BY g.RollNo, g.SubjectId;
  DROP TEMPORARY TABLE tmpIM;
END//
-- a class's final internal marks worked out from its internal marks and saved in <base>_FinalMarks (of the listed roll numbers, or all);
-- returned as RollNo, SubjectId, Marks
DROP PROCEDURE IF EXISTS uspCalculateBestOfInternals//
CREATE PROCEDURE uspCalculateBestOfInternals(IN p_CourseId INT, IN p_Course VARCHAR(10), IN p_BranchId INT, IN p_BranchCode CHAR(2), IN p_SemesterId INT,
  IN p_RollNumbers VARCHAR(1000), IN p_Section INT)
BEGIN
  DECLARE v_Base VARCHAR(50);
  DECLARE v_Sec INT DEFAULT NULLIF(p_Section, 0);
  DECLARE v_Rolls VARCHAR(1000) DEFAULT NULLIF(TRIM(BOTH ',' FROM REPLACE(REPLACE(REPLACE(IFNULL(p_RollNumbers, ''), '''', ''), ' ', ''), '|', ',')), '');
  IF v_Sec IS NULL AND v_Rolls IS NOT NULL THEN SELECT MIN(SectionId) INTO v_Sec FROM tblRollNumbers WHERE FIND_IN_SET(RollNo, v_Rolls); END IF;
  CALL uspGetMarksTableBase(p_CourseId, p_BranchId, p_SemesterId, v_Sec, v_Base);
  CALL uspComputeFinalMarks(v_Base, p_SemesterId, v_Rolls);
  SET @uspCBI = CONCAT('DELETE FROM ', v_Base, '_FinalMarks WHERE ? IS NULL OR FIND_IN_SET(RollNo, ?)'), @r = v_Rolls;
  PREPARE st FROM @uspCBI; EXECUTE st USING @r, @r; DEALLOCATE PREPARE st;
  SET @uspCBI = CONCAT('INSERT INTO ', v_Base, '_FinalMarks (RollNo, SubjectId, Marks) SELECT RollNo, SubjectId, Marks FROM tmpFinalMarks');
  PREPARE st FROM @uspCBI; EXECUTE st; DEALLOCATE PREPARE st;
  SELECT RollNo, SubjectId, Marks FROM tmpFinalMarks ORDER BY RollNo, SubjectId;
  DROP TEMPORARY TABLE tmpFinalMarks;
END//
-- a class's internal marks by course name, branch code, semester number, batch (yy) and section: ExamType F the final marks, else each exam's
DROP PROCEDURE IF EXISTS uspGetMarksReport//
CREATE PROCEDURE uspGetMarksReport(IN p_Course VARCHAR(10), IN p_BranchCode VARCHAR(10), IN p_SemesterId CHAR(1), IN p_Batch CHAR(2), IN p_ExamType CHAR(1), IN p_Section INT)
BEGIN
  DECLARE v_C, v_B, v_S INT;
  DECLARE v_Base VARCHAR(50);
  SELECT c.CourseId, b.BranchId INTO v_C, v_B FROM tblCourses c JOIN tblBranches b ON b.CourseId = c.CourseId
    WHERE c.CourseName = p_Course AND (b.BranchCode = p_BranchCode OR b.ShortName = p_BranchCode) LIMIT 1;
  SELECT SemesterId INTO v_S FROM tblSemesters WHERE CourseId = v_C AND SemesterNo = CAST(p_SemesterId AS UNSIGNED);
  IF v_B IS NULL OR v_S IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such course, branch or semester'; END IF;
  CALL uspGetMarksTableBase(v_C, v_B, v_S, p_Section, v_Base);
  SET @uspGMR = CONCAT('SELECT r.RollNo, r.StudentName, s.SubjectId, s.SubjectCode, s.ShortForm, ',
    IF(p_ExamType = 'F', '0 ExamId, ''Final'' ExamName, m.Marks FROM ', 'm.ExamId, e.ExamName, m.Marks FROM '), v_Base, IF(p_ExamType = 'F', '_FinalMarks m ', '_Marks m '),
    'JOIN tblRollNumbers r ON r.RollNo = m.RollNo JOIN tblSubjects s ON s.SubjectId = m.SubjectId ',
    IF(p_ExamType = 'F', '', 'JOIN tblExamNames e ON e.SerialNo = m.ExamId '),
    'WHERE ? IS NULL OR MOD(r.Batch, 100) = ? ORDER BY r.RollNo, s.DisplayOrder, s.SubjectCode', IF(p_ExamType = 'F', '', ', m.ExamId'));
  SET @b = CAST(NULLIF(TRIM(p_Batch), '') AS UNSIGNED);
  PREPARE st FROM @uspGMR; EXECUTE st USING @b, @b; DEALLOCATE PREPARE st;
END//
-- a student's internal marks of a semester (number; his own semester when not given): each exam's, then the final
DROP PROCEDURE IF EXISTS uspGetMarksReportByStudent//
CREATE PROCEDURE uspGetMarksReportByStudent(IN p_RollNo VARCHAR(15), IN p_SemesterId CHAR(1))
BEGIN
  DECLARE v_C, v_B, v_S, v_Sec INT;
  DECLARE v_Base VARCHAR(50);
  SELECT r.CId, r.BranchId, r.SectionId, IFNULL((SELECT s.SemesterId FROM tblSemesters s WHERE s.CourseId = r.CId AND s.SemesterNo = CAST(NULLIF(p_SemesterId, '') AS UNSIGNED)),
      r.SemesterId) INTO v_C, v_B, v_Sec, v_S FROM tblRollNumbers r WHERE r.RollNo = p_RollNo;
  IF v_B IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  CALL uspGetMarksTableBase(v_C, v_B, v_S, v_Sec, v_Base);
  SET @uspGMRS = CONCAT('SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, m.ExamId, e.ExamName, m.Marks FROM ', v_Base, '_Marks m ',
    'JOIN tblSubjects s ON s.SubjectId = m.SubjectId JOIN tblExamNames e ON e.SerialNo = m.ExamId WHERE m.RollNo = ? ',
    'UNION ALL SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, 0, ''Final'', f.Marks FROM ', v_Base, '_FinalMarks f ',
    'JOIN tblSubjects s ON s.SubjectId = f.SubjectId WHERE f.RollNo = ? ORDER BY SubjectCode, ExamId = 0, ExamId'), @r = p_RollNo;
  PREPARE st FROM @uspGMRS; EXECUTE st USING @r, @r; DEALLOCATE PREPARE st;
END//
-- marks entry of an exam for a class: subjects (with the exam's max marks), students, the max marks, the marks entered, the students' electives;
-- TableName the class's marks table
DROP PROCEDURE IF EXISTS uspGetInternalMarks//
CREATE PROCEDURE uspGetInternalMarks(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ExamId INT, OUT p_TableName VARCHAR(50),
  IN p_EmployeeId INT)
BEGIN
  DECLARE v_Base VARCHAR(50);
  CALL uspPrepareClassMarks(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_EmployeeId, v_Base);
  SET p_TableName = CONCAT(v_Base, '_Marks');
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, IFNULL(m.MaxMarks, 0) MaxMarks
    FROM tmpClassSubjects s LEFT JOIN tmpClassMaxMarks m ON m.SubjectId = s.SubjectId AND m.ExamId = p_ExamId ORDER BY s.DisplayOrder, s.SubjectCode;
  SELECT StudentId, RollNo, StudentName FROM tmpClassStudents ORDER BY RollNo;
  SELECT SubjectId, ExamId, ExamName, MaxMarks FROM tmpClassMaxMarks WHERE ExamId = p_ExamId;
  SET @uspGIM = CONCAT('SELECT m.RollNo, m.ExamId, m.SubjectId, m.Marks FROM ', p_TableName, ' m JOIN tmpClassSubjects s ON s.SubjectId = m.SubjectId ',
    'WHERE m.ExamId = ? ORDER BY m.RollNo, m.SubjectId'), @e = p_ExamId;
  PREPARE st FROM @uspGIM; EXECUTE st USING @e; DEALLOCATE PREPARE st;
  CALL uspSelectClassElectives(p_BranchId, p_SemesterId, p_Section);
  DROP TEMPORARY TABLE tmpClassSubjects, tmpClassStudents, tmpClassMaxMarks;
END//
-- internal marks of a class in several exams (ExamIds a comma list): subjects, students (with hostel room, '-' none), max marks, marks, electives
DROP PROCEDURE IF EXISTS uspGetCumulativeInternalMarks//
CREATE PROCEDURE uspGetCumulativeInternalMarks(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ExamIds VARCHAR(30), IN p_employeeid INT)
BEGIN
  DECLARE v_Base VARCHAR(50);
  DECLARE v_E VARCHAR(30) DEFAULT REPLACE(TRIM(BOTH ',' FROM TRIM(p_ExamIds)), ' ', '');
  CALL uspPrepareClassMarks(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_employeeid, v_Base);
  SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType, IntMaxMarks FROM tmpClassSubjects ORDER BY DisplayOrder, SubjectCode;
  SELECT StudentId, RollNo, StudentName, RoomNo FROM tmpClassStudents ORDER BY RollNo;
  SELECT SubjectId, ExamId, ExamName, MaxMarks FROM tmpClassMaxMarks WHERE FIND_IN_SET(ExamId, v_E) ORDER BY SubjectId, ExamId;
  SET @uspGCIM = CONCAT('SELECT m.RollNo, m.ExamId, m.SubjectId, m.Marks FROM ', v_Base, '_Marks m JOIN tmpClassSubjects s ON s.SubjectId = m.SubjectId ',
    'WHERE FIND_IN_SET(m.ExamId, ?) ORDER BY m.RollNo, m.SubjectId, m.ExamId'), @e = v_E;
  PREPARE st FROM @uspGCIM; EXECUTE st USING @e; DEALLOCATE PREPARE st;
  CALL uspSelectClassElectives(p_BranchId, p_SemesterId, p_Section);
  DROP TEMPORARY TABLE tmpClassSubjects, tmpClassStudents, tmpClassMaxMarks;
END//
-- a class's final internal marks to enter or change: the marks (as saved, DataExists Y, else as worked out from the internals, N), subjects, students;
-- TableName the class's final marks table
DROP PROCEDURE IF EXISTS uspGetFinalMarks//
CREATE PROCEDURE uspGetFinalMarks(IN p_CId INT, IN p_BId INT, IN p_SemId INT, IN p_SecId INT, INOUT p_TableName VARCHAR(50), INOUT p_DataExists VARCHAR(1))
BEGIN
  DECLARE v_Base VARCHAR(50);
  CALL uspPrepareClassMarks(p_CId, p_BId, p_SemId, p_SecId, 0, v_Base);
  SET p_TableName = CONCAT(v_Base, '_FinalMarks');
  SET @uspGFM = CONCAT('SELECT COUNT(*) INTO @n FROM ', p_TableName);
  PREPARE st FROM @uspGFM; EXECUTE st; DEALLOCATE PREPARE st;
  SET p_DataExists = IF(@n > 0, 'Y', 'N');
  IF @n > 0 THEN
    SET @uspGFM = CONCAT('SELECT RollNo, SubjectId, Marks FROM ', p_TableName, ' ORDER BY RollNo, SubjectId');
    PREPARE st FROM @uspGFM; EXECUTE st; DEALLOCATE PREPARE st;
  ELSE
    CALL uspComputeFinalMarks(v_Base, p_SemId, NULL);
    SELECT RollNo, SubjectId, Marks FROM tmpFinalMarks ORDER BY RollNo, SubjectId;
    DROP TEMPORARY TABLE tmpFinalMarks;
  END IF;
  SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType, IntMaxMarks MaxMarks FROM tmpClassSubjects ORDER BY DisplayOrder, SubjectCode;
  SELECT StudentId, RollNo, StudentName FROM tmpClassStudents ORDER BY RollNo;
  DROP TEMPORARY TABLE tmpClassSubjects, tmpClassStudents, tmpClassMaxMarks;
END//
-- a class's internal marks report: subjects, students, the semester's internal exams (with their types), the marks in them, the final
-- marks (saved, else worked out), course mapping and its status (none kept), the students' electives
DROP PROCEDURE IF EXISTS uspGetCumulativeFinalInternalMarks//
CREATE PROCEDURE uspGetCumulativeFinalInternalMarks(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  DECLARE v_Base VARCHAR(50);
  CALL uspPrepareClassMarks(p_CourseId, p_BranchId, p_SemesterId, p_Section, 0, v_Base);
  SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType, IntMaxMarks FROM tmpClassSubjects ORDER BY DisplayOrder, SubjectCode;
  SELECT StudentId, RollNo, StudentName FROM tmpClassStudents ORDER BY RollNo;
  SELECT t.InternalId, t.InternalType, ie.ExamNameId, e.ExamName, ie.SequenceOrder, ie.TheoryMaxMarks, ie.LabMaxMarks
    FROM tblInternalExams ie JOIN tblExamNames e ON e.SerialNo = ie.ExamNameId JOIN tblInternalTypes t ON t.ExamType = e.ExamType
    WHERE ie.SemesterId = p_SemesterId ORDER BY t.InternalId, ie.SequenceOrder;
  SET @uspGCF = CONCAT('SELECT m.RollNo, m.SubjectId, m.ExamId, m.Marks FROM ', v_Base, '_Marks m JOIN tmpClassSubjects s ON s.SubjectId = m.SubjectId ',
    'ORDER BY m.RollNo, m.SubjectId, m.ExamId');
  PREPARE st FROM @uspGCF; EXECUTE st; DEALLOCATE PREPARE st;
  SET @uspGCF = CONCAT('SELECT COUNT(*) INTO @n FROM ', v_Base, '_FinalMarks');
  PREPARE st FROM @uspGCF; EXECUTE st; DEALLOCATE PREPARE st;
  IF @n > 0 THEN
    SET @uspGCF = CONCAT('SELECT RollNo, SubjectId, Marks FROM ', v_Base, '_FinalMarks ORDER BY RollNo, SubjectId');
    PREPARE st FROM @uspGCF; EXECUTE st; DEALLOCATE PREPARE st;
  ELSE
    CALL uspComputeFinalMarks(v_Base, p_SemesterId, NULL);
    SELECT RollNo, SubjectId, Marks FROM tmpFinalMarks ORDER BY RollNo, SubjectId;
    DROP TEMPORARY TABLE tmpFinalMarks;
  END IF;
  SELECT SubjectId, SubjectId MappedSubjectId FROM tmpClassSubjects WHERE 1 = 0;
  SELECT SubjectId, 'N' MappingStatus FROM tmpClassSubjects WHERE 1 = 0;
  CALL uspSelectClassElectives(p_BranchId, p_SemesterId, p_Section);
  DROP TEMPORARY TABLE tmpClassSubjects, tmpClassStudents, tmpClassMaxMarks;
END//
DROP PROCEDURE IF EXISTS uspGetInternalTypes//
CREATE PROCEDURE uspGetInternalTypes()
BEGIN
  SELECT InternalId, InternalType, ExamType FROM tblInternalTypes ORDER BY InternalId;
END//
-- certificate receipts: a student's (of the listed certificate codes, e.g. B,T or 'B','T'), or those issued in a period
DROP PROCEDURE IF EXISTS uspGetStudentCertificates//
CREATE PROCEDURE uspGetStudentCertificates(IN p_RollNo VARCHAR(15), IN p_certificatetypes VARCHAR(100), IN p_fromdate DATETIME, IN p_todate DATETIME)
BEGIN
  DECLARE v_Types VARCHAR(100) DEFAULT NULLIF(REPLACE(REPLACE(p_certificatetypes, '''', ''), ' ', ''), '');
  DECLARE v_Id INT;
  IF p_RollNo IS NOT NULL THEN
    SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
    IF v_Id IS NULL THEN SELECT StudentId INTO v_Id FROM tblRollNumbers_alumini WHERE RollNo = p_RollNo; END IF;
    IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
    SELECT s.StudentId, IFNULL(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, c.CourseName Course, b.ShortName Branch, sm.SemesterName Semester
      FROM tblStudents s JOIN tblCourses c ON c.CourseId = s.CourseId JOIN tblBranches b ON b.BranchId = s.BranchId
      LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
      LEFT JOIN tblSemesters sm ON sm.SemesterId = IFNULL(r.SemesterId, a.SemesterId) WHERE s.StudentId = v_Id;
  END IF;
  SELECT k.SerialNo, k.StudentId, IFNULL(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, b.ShortName Branch, k.Certificate,
      ELT(FIELD(k.Certificate, 'B', 'C', 'T', 'M', 'S', 'D'), 'Bonafide', 'Conduct', 'Transfer', 'Migration', 'Study', 'Duplicate Memo') CertificateName,
      k.Amount, DATE_FORMAT(k.DOP, '%d-%b-%Y') DOP, k.Remarks
    FROM tblCertificateReceipts k JOIN tblStudents s ON s.StudentId = k.StudentId JOIN tblBranches b ON b.BranchId = s.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
    WHERE (v_Id IS NULL OR k.StudentId = v_Id) AND (v_Types IS NULL OR FIND_IN_SET(k.Certificate, v_Types))
      AND (p_fromdate IS NULL OR k.DOP >= DATE(p_fromdate)) AND (p_todate IS NULL OR k.DOP <= p_todate)
    ORDER BY k.DOP, k.SerialNo;
END//
DROP PROCEDURE IF EXISTS uspSaveCertificateReceipt//
CREATE PROCEDURE uspSaveCertificateReceipt(IN p_SerialNo INT, IN p_StudentId INT, IN p_Certificate CHAR(1), IN p_Amount DOUBLE, IN p_DOP VARCHAR(11), IN p_Remarks VARCHAR(100))
BEGIN
  IF fnToDate(p_DOP) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of payment'; END IF;
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblCertificateReceipts (StudentId, Certificate, Amount, DOP, Remarks) VALUES (p_StudentId, p_Certificate, IFNULL(p_Amount, 0), fnToDate(p_DOP), p_Remarks);
  ELSE
    UPDATE tblCertificateReceipts SET StudentId = p_StudentId, Certificate = p_Certificate, Amount = IFNULL(p_Amount, 0), DOP = fnToDate(p_DOP), Remarks = p_Remarks
      WHERE SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteCertificateReceipt//
CREATE PROCEDURE uspDeleteCertificateReceipt(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblCertificateReceipts WHERE SerialNo = p_SerialNo;
END//
-- attendance entered as a month's totals (MonthNYear MM-yyyy) in a class's _AttendanceHeld / _AttendanceAttend tables: the students' classes attended,
-- the classes held, the students, the subjects; TableName the class's base name
DROP PROCEDURE IF EXISTS uspGetPastAttendance//
CREATE PROCEDURE uspGetPastAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_MonthNYear CHAR(7), OUT p_TableName VARCHAR(50),
  OUT p_NoOfBatches INT, IN p_Category VARCHAR(5), IN p_Scholarship TINYINT(1))
BEGIN
  -- the monthly report (ShowMonthlyAttendance) also gives the class's lab batches and may keep to a caste category or the scholars
  DECLARE v_Sec INT DEFAULT IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspCreateAttendanceTables(p_CourseId, p_BranchId, p_SemesterId, v_Sec);
  CALL uspGetClassTableName(p_CourseId, p_BranchId, p_SemesterId, v_Sec, p_TableName);
  SELECT IFNULL(MAX(NoOfBatches), 1) INTO p_NoOfBatches FROM tblLabBatches WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = v_Sec;
  SET @uspGPA = CONCAT('SELECT a.SerialNo, a.RollNo, a.SubjectId, a.ClassesAttended FROM ', p_TableName, '_AttendanceAttend a JOIN ', p_TableName,
    '_AttendanceHeld h ON h.SerialNo = a.SerialNo AND h.SubjectId = a.SubjectId JOIN tblRollNumbers r ON r.RollNo = a.RollNo JOIN tblStudents s ON s.StudentId = r.StudentId',
    ' WHERE h.MonthNYear = ? AND (? IS NULL OR s.Caste = ?) AND (? IS NULL OR s.Scholarship = ?) ORDER BY a.RollNo, a.SubjectId'),
    @m = p_MonthNYear, @c = p_Category, @sc = p_Scholarship;
  PREPARE st FROM @uspGPA; EXECUTE st USING @m, @c, @c, @sc, @sc; DEALLOCATE PREPARE st;
  SET @uspGPA = CONCAT('SELECT SerialNo, MonthNYear, SubjectId, ClassesHeld FROM ', p_TableName, '_AttendanceHeld WHERE MonthNYear = ? ORDER BY SubjectId');
  PREPARE st FROM @uspGPA; EXECUTE st USING @m; DEALLOCATE PREPARE st;
  SELECT r.StudentId, r.RollNo, r.StudentName FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = v_Sec
      AND (p_Category IS NULL OR s.Caste = p_Category) AND (p_Scholarship IS NULL OR s.Scholarship = p_Scholarship) ORDER BY r.RollNo;
  SELECT s.SubjectId, s.SubjectCode, s.ShortForm, s.SubjectType FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation = sm.Regulation) ORDER BY s.DisplayOrder, s.SubjectCode;
END//
-- a month's totals to save: a new SerialNo (0 given), or the month's rows taken away to come again by SqlBulkCopy
DROP PROCEDURE IF EXISTS uspSavePastAttendance//
CREATE PROCEDURE uspSavePastAttendance(IN p_TableName VARCHAR(50), INOUT p_SerialNo INT)
BEGIN
  IF p_TableName NOT REGEXP '^[A-Za-z0-9_]+$' OR NOT EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()
      AND TABLE_NAME = LOWER(CONCAT(p_TableName, '_attendanceheld'))) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid attendance table';
  END IF;
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    SET @uspSPA = CONCAT('SELECT IFNULL(MAX(SerialNo), 0) + 1 INTO @uspSPAn FROM ', p_TableName, '_AttendanceHeld');
    PREPARE st FROM @uspSPA; EXECUTE st; DEALLOCATE PREPARE st;
    SET p_SerialNo = @uspSPAn;
  ELSE
    SET @s = p_SerialNo, @uspSPA = CONCAT('DELETE FROM ', p_TableName, '_AttendanceAttend WHERE SerialNo = ?');
    PREPARE st FROM @uspSPA; EXECUTE st USING @s; DEALLOCATE PREPARE st;
    SET @uspSPA = CONCAT('DELETE FROM ', p_TableName, '_AttendanceHeld WHERE SerialNo = ?');
    PREPARE st FROM @uspSPA; EXECUTE st USING @s; DEALLOCATE PREPARE st;
  END IF;
END//
-- a class's attendance up to a date: the periods held and attended of each subject (day by day, and months entered as totals), each student's
-- total and percentage
DROP PROCEDURE IF EXISTS uspGetCumulativeAttendance//
CREATE PROCEDURE uspGetCumulativeAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_Date VARCHAR(11))
BEGIN
  DECLARE v_Sec INT DEFAULT IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_Date), CURDATE());
  DECLARE v_T VARCHAR(50);
  CALL uspCreateAttendanceTables(p_CourseId, p_BranchId, p_SemesterId, v_Sec);
  CALL uspGetClassTableName(p_CourseId, p_BranchId, p_SemesterId, v_Sec, v_T);
  CALL uspClassStudents(p_BranchId, p_SemesterId, v_Sec);
  CALL uspSlots(v_T, '1900-01-01', v_To, p_BranchId, p_SemesterId, v_Sec);
  DROP TEMPORARY TABLE IF EXISTS tmpCumAtt;
  CREATE TEMPORARY TABLE tmpCumAtt (RollNo VARCHAR(15), SubjectId INT, Held INT, Attended INT);
  INSERT INTO tmpCumAtt SELECT st.RollNo, h.SubjectId, COUNT(*), SUM(IFNULL(m.Status, 'P') <> 'A')
    FROM tmpStudentsOnRolls st JOIN tmpHeldPeriods h ON h.BatchId IN (0, st.BatchId) AND (st.JoinDate IS NULL OR h.DOA >= st.JoinDate)
    LEFT JOIN tmpAttendanceMarks m ON m.RollNo = st.RollNo AND m.DOA = h.DOA AND m.Period = h.Period WHERE h.SubjectId IS NOT NULL GROUP BY st.RollNo, h.SubjectId;
  SET @uspGCA = CONCAT('INSERT INTO tmpCumAtt SELECT st.RollNo, h.SubjectId, h.ClassesHeld, IFNULL(a.ClassesAttended, 0) FROM ', v_T, '_AttendanceHeld h ',
    'JOIN tmpStudentsOnRolls st LEFT JOIN ', v_T, '_AttendanceAttend a ON a.SerialNo = h.SerialNo AND a.RollNo = st.RollNo AND a.SubjectId = h.SubjectId ',
    'WHERE STR_TO_DATE(CONCAT(''01-'', h.MonthNYear), ''%d-%m-%Y'') <= ?'), @d = v_To;
  PREPARE st FROM @uspGCA; EXECUTE st USING @d; DEALLOCATE PREPARE st;
  SELECT s.SubjectId, s.SubjectCode, s.ShortForm, s.SubjectType FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation = sm.Regulation) ORDER BY s.DisplayOrder, s.SubjectCode;
  SELECT StudentId, RollNo, StudentName FROM tmpStudentsOnRolls ORDER BY RollNo;
  SELECT RollNo, SubjectId, SUM(Held) ClassesHeld, SUM(Attended) ClassesAttended FROM tmpCumAtt GROUP BY RollNo, SubjectId ORDER BY RollNo, SubjectId;
  SELECT RollNo, SUM(Held) ClassesHeld, SUM(Attended) ClassesAttended, ROUND(SUM(Attended) * 100 / NULLIF(SUM(Held), 0), 2) Percentage
    FROM tmpCumAtt GROUP BY RollNo ORDER BY RollNo;
  DROP TEMPORARY TABLE IF EXISTS tmpCumAtt, tmpRaw, tmpHeldPeriods, tmpAttendanceMarks, tmpStudentsOnRolls;
END//
DELIMITER ;
