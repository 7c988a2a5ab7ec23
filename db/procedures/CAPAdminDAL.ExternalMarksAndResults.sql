DELIMITER //
-- a date as the pages write it: dd-MMM-yyyy, yyyy-MM-dd, dd/MM/yyyy or dd-MM-yyyy
DROP FUNCTION IF EXISTS ufnPageDate//
CREATE FUNCTION ufnPageDate(p_Text VARCHAR(30)) RETURNS DATE DETERMINISTIC
BEGIN
  DECLARE v VARCHAR(30) DEFAULT TRIM(p_Text);
  DECLARE d DATE;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION RETURN NULL;
  IF v IS NULL OR v = '' THEN RETURN NULL; END IF;
  IF v REGEXP '^[0-9]{1,2}-[A-Za-z]{3}-[0-9]{4}' THEN SET d = STR_TO_DATE(LEFT(v, 11), '%d-%b-%Y');
  ELSEIF v REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}' THEN SET d = DATE(v);
  ELSEIF v REGEXP '^[0-9]{1,2}/[0-9]{1,2}/[0-9]{4}' THEN SET d = STR_TO_DATE(LEFT(v, 10), '%d/%m/%Y');
  ELSEIF v REGEXP '^[0-9]{1,2}-[0-9]{1,2}-[0-9]{4}' THEN SET d = STR_TO_DATE(LEFT(v, 10), '%d-%m-%Y');
  END IF;
  -- an impossible day (00-Feb-2024) is no date
  RETURN IF(DAY(d) = 0 OR MONTH(d) = 0, NULL, d);
END//
-- the marks table of a course's branch and batch (made with its credits table when missing)
DROP PROCEDURE IF EXISTS uspMarksTable//
CREATE PROCEDURE uspMarksTable(IN p_CourseId INT, IN p_BranchId INT, IN p_Batch INT, IN p_TableName VARCHAR(50), IN p_ShortNames VARCHAR(500), OUT p_Out VARCHAR(50))
BEGIN
  SET p_Out = NULLIF(TRIM(p_TableName), '');
  IF p_Out IS NULL THEN
    SELECT TableName INTO p_Out FROM tblMarksTables WHERE CourseId = p_CourseId AND BranchId = p_BranchId AND Batch = p_Batch;
  END IF;
  IF p_Out IS NULL AND p_CourseId IS NOT NULL AND p_BranchId IS NOT NULL AND p_Batch IS NOT NULL THEN
    SET p_Out = CONCAT('tblExtMarks_', p_CourseId, '_', p_BranchId, '_', p_Batch);
  END IF;
  IF p_Out IS NOT NULL THEN
    IF p_Out NOT REGEXP '^[A-Za-z0-9_]+$' THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid marks table name'; END IF;
    -- CREATE TABLE commits an open transaction in MariaDB: only when a table is missing
    IF NOT EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(p_Out)) THEN
    CALL uspExecSql(CONCAT('CREATE TABLE IF NOT EXISTS ', p_Out, ' (StudentId INT NOT NULL, SemesterId INT NOT NULL, SubjectId INT NOT NULL, MarksType CHAR(1) NOT NULL DEFAULT ''E'',',
      ' Marks DOUBLE NULL, Grade VARCHAR(3) NULL, Credits DOUBLE NULL, Result CHAR(1) NULL, HeldMonth INT NULL, HeldYear INT NULL, PRIMARY KEY (StudentId, SubjectId, MarksType),',
      ' KEY ixSemester (SemesterId)) ENGINE=InnoDB'));
    END IF;
    IF NOT EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(REPLACE(p_Out, 'Marks', 'Credits'))) THEN
    CALL uspExecSql(CONCAT('CREATE TABLE IF NOT EXISTS ', REPLACE(p_Out, 'Marks', 'Credits'), ' (StudentId INT NOT NULL, SemesterId INT NOT NULL, Credits DOUBLE NOT NULL DEFAULT 0,',
      ' SGPA DOUBLE NULL, PRIMARY KEY (StudentId, SemesterId)) ENGINE=InnoDB'));
    END IF;
    IF p_CourseId IS NOT NULL AND p_BranchId IS NOT NULL AND p_Batch IS NOT NULL THEN
      INSERT INTO tblMarksTables (TableName, CourseId, BranchId, Batch, ShortNames) VALUES (p_Out, p_CourseId, p_BranchId, p_Batch, p_ShortNames)
        ON DUPLICATE KEY UPDATE ShortNames = IFNULL(p_ShortNames, ShortNames);
    ELSEIF p_ShortNames IS NOT NULL THEN
      UPDATE tblMarksTables SET ShortNames = p_ShortNames WHERE TableName = p_Out;
    END IF;
  END IF;
END//
-- the batch of the students of a branch's semester (the latest when several)
DROP FUNCTION IF EXISTS ufnBatch//
CREATE FUNCTION ufnBatch(p_BranchId INT, p_SemesterId INT) RETURNS INT READS SQL DATA
BEGIN
  RETURN (SELECT MAX(IFNULL(AcadamicBatch, Batch)) FROM tblRollNumbers WHERE BranchId = p_BranchId AND (p_SemesterId IS NULL OR SemesterId = p_SemesterId));
END//
DROP PROCEDURE IF EXISTS uspSaveMarks//
CREATE PROCEDURE uspSaveMarks(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SemesterId1 INT, IN p_ShortNames VARCHAR(500), INOUT p_TableName VARCHAR(50),
  IN p_ExamType CHAR(1), IN p_EntryType CHAR(1), IN p_Year INT)
BEGIN
  DECLARE v_Batch INT DEFAULT IFNULL(p_Year, ufnBatch(p_BranchId, p_SemesterId));
  DECLARE v_T VARCHAR(50);
  IF p_CourseId IS NULL AND IFNULL(p_TableName, '') <> '' THEN
    SELECT CourseId, BranchId, IFNULL(p_Year, Batch) INTO p_CourseId, p_BranchId, v_Batch FROM tblMarksTables WHERE TableName = p_TableName;
  END IF;
  CALL uspMarksTable(p_CourseId, p_BranchId, v_Batch, p_TableName, p_ShortNames, v_T);
  SET p_TableName = v_T;
  IF v_T IS NOT NULL AND p_SemesterId1 IS NOT NULL AND p_EntryType = 'R' THEN
    CALL uspExecSql(CONCAT('DELETE FROM ', v_T, ' WHERE SemesterId = ', p_SemesterId1));
    CALL uspExecSql(CONCAT('DELETE FROM ', REPLACE(v_T, 'Marks', 'Credits'), ' WHERE SemesterId = ', p_SemesterId1));
  END IF;
END//
-- students of a class now, or of a batch (also those passed out)
DROP PROCEDURE IF EXISTS uspStudents//
CREATE PROCEDURE uspStudents(IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_Batch INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpBatchStudents;
  CREATE TEMPORARY TABLE tmpBatchStudents (StudentId INT PRIMARY KEY, RollNo VARCHAR(15), StudentName VARCHAR(100), SectionId INT, Batch INT);
  INSERT IGNORE INTO tmpBatchStudents SELECT StudentId, RollNo, StudentName, SectionId, IFNULL(AcadamicBatch, Batch) FROM tblRollNumbers
    WHERE BranchId = p_BranchId AND (p_Batch IS NULL OR IFNULL(AcadamicBatch, Batch) = p_Batch) AND (p_Batch IS NOT NULL OR p_SemesterId IS NULL OR SemesterId = p_SemesterId)
    AND (p_SectionId IS NULL OR p_SectionId = 0 OR SectionId = p_SectionId);
  IF p_Batch IS NOT NULL THEN
    INSERT IGNORE INTO tmpBatchStudents SELECT StudentId, RollNo, StudentName, SectionId, IFNULL(AcadamicBatch, Batch) FROM tblRollNumbers_alumini
      WHERE BranchId = p_BranchId AND IFNULL(AcadamicBatch, Batch) = p_Batch AND (p_SectionId IS NULL OR p_SectionId = 0 OR SectionId = p_SectionId);
  END IF;
END//
-- subjects of a semester (T0), the students (T1), their marks (T2) and credits (T3), the subjects' faculty (T4, when asked)
DROP PROCEDURE IF EXISTS uspGetExternalMarks//
CREATE PROCEDURE uspGetExternalMarks(IN p_CourseId INT, IN p_BranchId INT, IN p_MarksSemester INT, IN p_CurrentSemester INT, IN p_Section INT, IN p_Batch INT,
  IN p_IsShowAssignedFaculty TINYINT(1), IN p_SubjectId INT, OUT p_TName VARCHAR(50))
BEGIN
  DECLARE v_Batch INT DEFAULT IFNULL(p_Batch, ufnBatch(p_BranchId, IFNULL(p_CurrentSemester, p_MarksSemester)));
  SELECT TableName INTO p_TName FROM tblMarksTables WHERE CourseId = p_CourseId AND BranchId = p_BranchId AND Batch = v_Batch;
  CALL uspStudents(p_BranchId, IFNULL(p_CurrentSemester, p_MarksSemester), p_Section, p_Batch);
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.Credits, s.IntMaxMarks, s.ExtMaxMarks, s.ExtPassMarks, s.TotalPassMarks, s.SemesterId
    FROM tblSubjects s JOIN tblSemesters m ON m.SemesterId = s.SemesterId
    WHERE s.BranchId = p_BranchId AND (p_MarksSemester IS NULL OR s.SemesterId = p_MarksSemester) AND (p_SubjectId IS NULL OR s.SubjectId = p_SubjectId)
      AND (IFNULL(m.Regulation, '') = '' OR s.Regulation = '' OR s.Regulation = m.Regulation)
    ORDER BY s.SemesterId, s.DisplayOrder, s.SubjectId;
  SELECT StudentId, RollNo, StudentName, SectionId, Batch FROM tmpBatchStudents ORDER BY RollNo;
  IF p_TName IS NULL THEN
    SELECT NULL StudentId, NULL SemesterId, NULL SubjectId, NULL MarksType, NULL Marks, NULL Grade, NULL Credits, NULL Result, NULL HeldMonth, NULL HeldYear FROM DUAL WHERE FALSE;
    SELECT NULL StudentId, NULL SemesterId, NULL Credits, NULL SGPA FROM DUAL WHERE FALSE;
  ELSE
    CALL uspExecSql(CONCAT('SELECT m.StudentId, m.SemesterId, m.SubjectId, m.MarksType, m.Marks, m.Grade, m.Credits, m.Result, m.HeldMonth, m.HeldYear FROM ', p_TName,
      ' m JOIN tmpBatchStudents t ON t.StudentId = m.StudentId WHERE ', IFNULL(CONCAT('m.SemesterId = ', p_MarksSemester), 'TRUE'),
      IFNULL(CONCAT(' AND m.SubjectId = ', p_SubjectId), ''), ' ORDER BY t.RollNo, m.SubjectId, m.MarksType'));
    CALL uspExecSql(CONCAT('SELECT c.StudentId, c.SemesterId, c.Credits, c.SGPA FROM ', REPLACE(p_TName, 'Marks', 'Credits'),
      ' c JOIN tmpBatchStudents t ON t.StudentId = c.StudentId WHERE ', IFNULL(CONCAT('c.SemesterId = ', p_MarksSemester), 'TRUE'), ' ORDER BY t.RollNo'));
  END IF;
  IF p_IsShowAssignedFaculty = 1 THEN
    SELECT f.SubjectId, f.SectionName SectionId, e.EmployeeId, e.EmployeeCode, e.EmployeeName FROM tblFacultyAssignments f JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
      WHERE f.BranchId = p_BranchId AND f.SemesterId = p_MarksSemester ORDER BY f.SubjectId, f.SectionName;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpBatchStudents;
END//
-- every semester's marks of a batch up to a semester: subjects (T0), students (T1), marks (T2), credits (T3)
DROP PROCEDURE IF EXISTS uspGetAllExternalMarks//
CREATE PROCEDURE uspGetAllExternalMarks(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Batch INT, IN p_SectionId INT)
BEGIN
  DECLARE v_Batch INT DEFAULT IFNULL(p_Batch, ufnBatch(p_BranchId, p_SemesterId));
  DECLARE v_T VARCHAR(50);
  DECLARE v_No INT DEFAULT (SELECT SemesterNo FROM tblSemesters WHERE SemesterId = p_SemesterId);
  SELECT TableName INTO v_T FROM tblMarksTables WHERE CourseId = p_CourseId AND BranchId = p_BranchId AND Batch = v_Batch;
  CALL uspStudents(p_BranchId, NULL, p_SectionId, v_Batch);
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.Credits, s.ExtMaxMarks, s.SemesterId, m.SemesterName
    FROM tblSubjects s JOIN tblSemesters m ON m.SemesterId = s.SemesterId
    WHERE s.BranchId = p_BranchId AND (v_No IS NULL OR m.SemesterNo <= v_No) ORDER BY m.SemesterNo, s.DisplayOrder, s.SubjectId;
  SELECT StudentId, RollNo, StudentName, SectionId, Batch FROM tmpBatchStudents ORDER BY RollNo;
  IF v_T IS NULL THEN
    SELECT NULL StudentId, NULL SemesterId, NULL SubjectId, NULL MarksType, NULL Marks, NULL Grade, NULL Credits, NULL Result FROM DUAL WHERE FALSE;
    SELECT NULL StudentId, NULL SemesterId, NULL Credits, NULL SGPA FROM DUAL WHERE FALSE;
  ELSE
    CALL uspExecSql(CONCAT('SELECT m.StudentId, m.SemesterId, m.SubjectId, m.MarksType, m.Marks, m.Grade, m.Credits, m.Result FROM ', v_T,
      ' m JOIN tmpBatchStudents t ON t.StudentId = m.StudentId ORDER BY t.RollNo, m.SemesterId, m.SubjectId, m.MarksType'));
    CALL uspExecSql(CONCAT('SELECT c.StudentId, c.SemesterId, c.Credits, c.SGPA FROM ', REPLACE(v_T, 'Marks', 'Credits'),
      ' c JOIN tmpBatchStudents t ON t.StudentId = c.StudentId ORDER BY t.RollNo, c.SemesterId'));
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpBatchStudents;
END//
-- results of a semester's subjects: by faculty (AnalysisType F) or by subject (any other); TableName: where SaveFacultyAnalysys keeps them
DROP PROCEDURE IF EXISTS uspGetAnalysis//
CREATE PROCEDURE uspGetAnalysis(IN p_CourseId INT, IN p_BranchId INT, IN p_MarksSemester INT, IN p_CurrentSemester INT, IN p_Section INT, IN p_AnalysisType CHAR(1),
  IN p_Batch INT, OUT p_TableName VARCHAR(50))
BEGIN
  DECLARE v_Batch INT DEFAULT IFNULL(p_Batch, ufnBatch(p_BranchId, IFNULL(p_CurrentSemester, p_MarksSemester)));
  DECLARE v_T VARCHAR(50);
  SET p_TableName = 'tblFacultyAnalysis';
  SELECT TableName INTO v_T FROM tblMarksTables WHERE CourseId = p_CourseId AND BranchId = p_BranchId AND Batch = v_Batch;
  CALL uspStudents(p_BranchId, NULL, p_Section, v_Batch);
  DROP TEMPORARY TABLE IF EXISTS tmpSubjectResults;
  CREATE TEMPORARY TABLE tmpSubjectResults (StudentId INT, SubjectId INT, Result CHAR(1), SectionId INT);
  IF v_T IS NOT NULL THEN
    CALL uspExecSql(CONCAT('INSERT INTO tmpSubjectResults SELECT m.StudentId, m.SubjectId, m.Result, t.SectionId FROM ', v_T,
      ' m JOIN tmpBatchStudents t ON t.StudentId = m.StudentId WHERE m.MarksType = ''E''', IFNULL(CONCAT(' AND m.SemesterId = ', p_MarksSemester), '')));
  END IF;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, IFNULL(MIN(f.EmployeeId), 0) EmployeeId, IFNULL(MIN(e.EmployeeName), '') EmployeeName,
    COUNT(DISTINCT x.StudentId) Appeared, COUNT(DISTINCT CASE WHEN x.Result = 'P' THEN x.StudentId END) Passed,
    ROUND(100 * COUNT(DISTINCT CASE WHEN x.Result = 'P' THEN x.StudentId END) / NULLIF(COUNT(DISTINCT x.StudentId), 0), 2) PassPercent
    FROM tblSubjects s LEFT JOIN tmpSubjectResults x ON x.SubjectId = s.SubjectId
    LEFT JOIN tblFacultyAssignments f ON f.SubjectId = s.SubjectId AND (p_Section IS NULL OR f.SectionName = p_Section)
    LEFT JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
    WHERE s.BranchId = p_BranchId AND (p_MarksSemester IS NULL OR s.SemesterId = p_MarksSemester)
    GROUP BY s.SubjectId, s.SubjectCode, s.SubjectName
    ORDER BY CASE WHEN p_AnalysisType = 'F' THEN IFNULL(MIN(e.EmployeeName), '') ELSE '' END, s.SubjectId;
  DROP TEMPORARY TABLE IF EXISTS tmpSubjectResults;
  DROP TEMPORARY TABLE IF EXISTS tmpBatchStudents;
END//
-- all marks tables' external results of an exam held in a month: by branch and semester
DROP PROCEDURE IF EXISTS uspgetcollegeresultanalysis//
CREATE PROCEDURE uspgetcollegeresultanalysis(IN p_courseid INT, IN p_heldmonth INT, IN p_heldyear INT)
BEGIN
  DECLARE v_Sql TEXT DEFAULT NULL;
  SELECT GROUP_CONCAT(CONCAT('SELECT ', CourseId, ' CourseId, ', BranchId, ' BranchId, StudentId, SemesterId, Result FROM ', TableName,
    ' WHERE MarksType = ''E'' AND HeldMonth = ', p_heldmonth, ' AND HeldYear = ', p_heldyear) SEPARATOR ' UNION ALL ')
    INTO v_Sql FROM tblMarksTables WHERE p_courseid IS NULL OR CourseId = p_courseid;
  DROP TEMPORARY TABLE IF EXISTS tmpResults;
  CREATE TEMPORARY TABLE tmpResults (CourseId INT, BranchId INT, StudentId INT, SemesterId INT, Result CHAR(1));
  IF v_Sql IS NOT NULL THEN CALL uspExecSql(CONCAT('INSERT INTO tmpResults ', v_Sql)); END IF;
  SELECT c.CourseName, b.BranchName, b.ShortName, m.SemesterName, r.BranchId, r.SemesterId, COUNT(DISTINCT r.StudentId) Appeared,
    COUNT(DISTINCT r.StudentId) - COUNT(DISTINCT CASE WHEN r.Result = 'F' THEN r.StudentId END) Passed,
    ROUND(100 * (COUNT(DISTINCT r.StudentId) - COUNT(DISTINCT CASE WHEN r.Result = 'F' THEN r.StudentId END)) / COUNT(DISTINCT r.StudentId), 2) PassPercent
    FROM tmpResults r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblCourses c ON c.CourseId = r.CourseId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
    GROUP BY c.CourseName, b.BranchName, b.ShortName, m.SemesterName, r.BranchId, r.SemesterId ORDER BY c.CourseName, b.BranchName, r.SemesterId;
  DROP TEMPORARY TABLE IF EXISTS tmpResults;
END//
-- one student's marks of a subject in an exam (ExamSystem M marks / G grades)
DROP PROCEDURE IF EXISTS uspsavestudentmarks//
CREATE PROCEDURE uspsavestudentmarks(IN p_studentid VARCHAR(8), IN p_tablename VARCHAR(50), IN p_heldmonth INT, IN p_heldyear INT, IN p_examsystem CHAR(1),
  IN p_subjectid VARCHAR(6), IN p_examtype CHAR(1), IN p_imarks VARCHAR(3), IN p_emarks VARCHAR(4), IN p_grade VARCHAR(3), IN p_credits VARCHAR(5), IN p_result CHAR(1))
BEGIN
  DECLARE v_Sem INT DEFAULT (SELECT SemesterId FROM tblSubjects WHERE SubjectId = p_subjectid);
  DECLARE v_T VARCHAR(50);
  IF v_Sem IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such subject'; END IF;
  CALL uspMarksTable(NULL, NULL, NULL, p_tablename, NULL, v_T);
  SET @resStudent = p_studentid, @resSemester = v_Sem, @resSubject = p_subjectid, @resInternal = NULLIF(p_imarks, ''), @resExternal = NULLIF(p_emarks, ''), @resGrade = NULLIF(p_grade, ''),
      @resCredits = NULLIF(p_credits, ''), @resResult = NULLIF(p_result, ''), @resMonth = p_heldmonth, @resYear = p_heldyear;
  IF p_examsystem = 'M' THEN
    SET @resSql = CONCAT('INSERT INTO ', v_T, ' (StudentId, SemesterId, SubjectId, MarksType, Marks, HeldMonth, HeldYear) VALUES (?, ?, ?, ''I'', ?, ?, ?)',
      ' ON DUPLICATE KEY UPDATE Marks = VALUES(Marks), HeldMonth = VALUES(HeldMonth), HeldYear = VALUES(HeldYear)');
    PREPARE st FROM @resSql; EXECUTE st USING @resStudent, @resSemester, @resSubject, @resInternal, @resMonth, @resYear; DEALLOCATE PREPARE st;
  END IF;
  SET @resSql = CONCAT('INSERT INTO ', v_T, ' (StudentId, SemesterId, SubjectId, MarksType, Marks, Grade, Credits, Result, HeldMonth, HeldYear) VALUES (?, ?, ?, ''E'', ?, ?, ?, ?, ?, ?)',
    ' ON DUPLICATE KEY UPDATE Marks = VALUES(Marks), Grade = VALUES(Grade), Credits = VALUES(Credits), Result = VALUES(Result), HeldMonth = VALUES(HeldMonth), HeldYear = VALUES(HeldYear)');
  PREPARE st FROM @resSql; EXECUTE st USING @resStudent, @resSemester, @resSubject, @resExternal, @resGrade, @resCredits, @resResult, @resMonth, @resYear; DEALLOCATE PREPARE st;
  IF p_result = 'F' THEN
    INSERT IGNORE INTO tblFailedStudents (StudentId, SubjectId, Semester) VALUES (p_studentid, p_subjectid, v_Sem);
  ELSE
    DELETE FROM tblFailedStudents WHERE StudentId = p_studentid AND SubjectId = p_subjectid;
  END IF;
END//
-- supplementary marks passed (tblSupplyMarks, at least the subject's external pass marks) moved into the batch's marks table
DROP PROCEDURE IF EXISTS uspMoveStudentMarks//
CREATE PROCEDURE uspMoveStudentMarks(IN p_tablename VARCHAR(50), IN p_batch INT)
BEGIN
  DECLARE v_T VARCHAR(50);
  CALL uspMarksTable(NULL, NULL, NULL, p_tablename, NULL, v_T);
  DROP TEMPORARY TABLE IF EXISTS tmpSupply;
  CREATE TEMPORARY TABLE tmpSupply AS
    SELECT x.StudentId, x.SubjectId, s.SemesterId, x.MarksObtained, x.HeldMonth, x.HeldYear FROM tblSupplyMarks x JOIN tblSubjects s ON s.SubjectId = x.SubjectId
    WHERE x.MarksObtained >= s.ExtPassMarks AND x.MarksObtained >= 0
      AND (x.HeldYear * 100 + x.HeldMonth) = (SELECT MAX(y.HeldYear * 100 + y.HeldMonth) FROM tblSupplyMarks y WHERE y.StudentId = x.StudentId AND y.SubjectId = x.SubjectId);
  CALL uspExecSql(CONCAT('INSERT INTO ', v_T, ' (StudentId, SemesterId, SubjectId, MarksType, Marks, Result, HeldMonth, HeldYear)',
    ' SELECT p.StudentId, p.SemesterId, p.SubjectId, ''E'', p.MarksObtained, ''P'', p.HeldMonth, p.HeldYear FROM tmpSupply p JOIN ', v_T,
    ' o ON o.StudentId = p.StudentId AND o.SubjectId = p.SubjectId AND o.MarksType = ''E'' AND o.Result = ''F''',
    ' ON DUPLICATE KEY UPDATE Marks = VALUES(Marks), Result = ''P'', HeldMonth = VALUES(HeldMonth), HeldYear = VALUES(HeldYear)'));
  CALL uspExecSql(CONCAT('DELETE f FROM tblFailedStudents f JOIN ', v_T, ' m ON m.StudentId = f.StudentId AND m.SubjectId = f.SubjectId AND m.MarksType = ''E'' AND m.Result = ''P'''));
  DROP TEMPORARY TABLE IF EXISTS tmpSupply;
END//
-- the best students of a batch by their marks (in a semester when given)
DROP PROCEDURE IF EXISTS uspgettopperslist//
CREATE PROCEDURE uspgettopperslist(IN p_courseid INT, IN p_acadamicbatch INT, IN p_BranchId INT, IN p_semesterid INT, IN p_sectionid INT)
BEGIN
  DECLARE v_Sql TEXT DEFAULT NULL;
  SELECT GROUP_CONCAT(CONCAT('SELECT ', BranchId, ' BranchId, StudentId, SemesterId, Marks, Result FROM ', TableName,
    IFNULL(CONCAT(' WHERE SemesterId = ', p_semesterid), '')) SEPARATOR ' UNION ALL ')
    INTO v_Sql FROM tblMarksTables WHERE CourseId = p_courseid AND Batch = p_acadamicbatch AND (p_BranchId IS NULL OR BranchId = p_BranchId);
  DROP TEMPORARY TABLE IF EXISTS tmpResults;
  CREATE TEMPORARY TABLE tmpResults (BranchId INT, StudentId INT, SemesterId INT, Marks DOUBLE, Result CHAR(1));
  IF v_Sql IS NOT NULL THEN CALL uspExecSql(CONCAT('INSERT INTO tmpResults ', v_Sql)); END IF;
  SELECT r.StudentId, IFNULL(n.RollNo, a.RollNo) RollNo, IFNULL(n.StudentName, a.StudentName) StudentName, b.ShortName Branch, IFNULL(n.SectionId, a.SectionId) SectionId,
    SUM(GREATEST(IFNULL(r.Marks, 0), 0)) TotalMarks, SUM(r.Result = 'F') Backlogs
    FROM tmpResults r JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblRollNumbers n ON n.StudentId = r.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = r.StudentId
    WHERE p_sectionid IS NULL OR IFNULL(n.SectionId, a.SectionId) = p_sectionid
    GROUP BY r.StudentId, RollNo, StudentName, b.ShortName, SectionId ORDER BY Backlogs, TotalMarks DESC, RollNo;
  DROP TEMPORARY TABLE IF EXISTS tmpResults;
END//
DROP PROCEDURE IF EXISTS uspGetMaxMarks//
CREATE PROCEDURE uspGetMaxMarks(IN p_CourseId INT, IN p_Regulation VARCHAR(15))
BEGIN
  SELECT CourseId, Regulation, SubjectType, MaxMarks, PassMarks FROM tblExternalMaxMarks WHERE CourseId = p_CourseId AND Regulation = IFNULL(p_Regulation, '') ORDER BY SubjectType;
END//
DROP PROCEDURE IF EXISTS uspGetInvDesignations//
CREATE PROCEDURE uspGetInvDesignations(IN p_DesigId INT)
BEGIN
  SELECT DesigId, Designation, Remunerated, CalculationType, MinimumAmount, AmountPerUnit, ApplyTA, ApplyDA FROM tblInvDesignations
  WHERE IFNULL(p_DesigId, 0) = 0 OR DesigId = p_DesigId ORDER BY Designation;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateInvDesignation//
CREATE PROCEDURE uspInsertUpdateInvDesignation(IN p_Mode CHAR(1), IN p_DesigId INT, IN p_Designation VARCHAR(100), IN p_remunerated TINYINT(1), IN p_calculationtype CHAR(1),
  IN p_minimumamount DOUBLE, IN p_amountperunit DOUBLE, IN p_applyta TINYINT(1), IN p_applyda TINYINT(1))
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblInvDesignations (Designation, Remunerated, CalculationType, MinimumAmount, AmountPerUnit, ApplyTA, ApplyDA)
      VALUES (p_Designation, IFNULL(p_remunerated, 0), p_calculationtype, IFNULL(p_minimumamount, 0), IFNULL(p_amountperunit, 0), IFNULL(p_applyta, 0), IFNULL(p_applyda, 0));
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblInvDesignations SET Designation = p_Designation, Remunerated = IFNULL(p_remunerated, 0), CalculationType = p_calculationtype,
      MinimumAmount = IFNULL(p_minimumamount, 0), AmountPerUnit = IFNULL(p_amountperunit, 0), ApplyTA = IFNULL(p_applyta, 0), ApplyDA = IFNULL(p_applyda, 0)
      WHERE DesigId = p_DesigId;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblInvDesignations WHERE DesigId = p_DesigId;
  END IF;
END//
-- a month's duties (T0) and each employee's remuneration (T1): per duty (U) at least the minimum, or the fixed amount (F)
DROP PROCEDURE IF EXISTS uspGetInvDuties//
CREATE PROCEDURE uspGetInvDuties(IN p_Month INT, IN p_Year INT)
BEGIN
  SELECT i.SerialNo, DATE_FORMAT(i.InvDate, '%d-%b-%Y') InvDate, i.FromTime, i.ToTime, i.RoomNo, i.SubjectId, s.SubjectName, e.EmployeeId, e.EmployeeCode, e.EmployeeName,
    d.DesigId, d.Designation FROM tblInvigilations i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId LEFT JOIN tblInvDesignations d ON d.DesigId = i.DesigId
    LEFT JOIN tblSubjects s ON s.SubjectId = i.SubjectId
    WHERE MONTH(i.InvDate) = p_Month AND YEAR(i.InvDate) = p_Year ORDER BY i.InvDate, e.EmployeeName;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.Designation, COUNT(*) Duties,
    CASE WHEN d.Remunerated = 0 OR d.DesigId IS NULL THEN 0 WHEN d.CalculationType = 'F' THEN d.MinimumAmount
      ELSE GREATEST(d.MinimumAmount, COUNT(*) * d.AmountPerUnit) END Amount, d.ApplyTA, d.ApplyDA
    FROM tblInvigilations i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId LEFT JOIN tblInvDesignations d ON d.DesigId = i.DesigId
    WHERE MONTH(i.InvDate) = p_Month AND YEAR(i.InvDate) = p_Year
    GROUP BY e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DesigId, d.Designation, d.Remunerated, d.CalculationType, d.MinimumAmount, d.AmountPerUnit, d.ApplyTA, d.ApplyDA
    ORDER BY e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspGetInviligations//
CREATE PROCEDURE uspGetInviligations(IN p_DepartmentId INT, IN p_IDate VARCHAR(11))
BEGIN
  SELECT i.SerialNo, DATE_FORMAT(i.InvDate, '%d-%b-%Y') InvDate, i.FromTime, i.ToTime, i.RoomNo, i.SubjectId, s.SubjectName, e.EmployeeId, e.EmployeeCode, e.EmployeeName,
    i.DesigId, d.Designation FROM tblInvigilations i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId LEFT JOIN tblInvDesignations d ON d.DesigId = i.DesigId
    LEFT JOIN tblSubjects s ON s.SubjectId = i.SubjectId
    WHERE i.InvDate = ufnPageDate(p_IDate) AND (IFNULL(p_DepartmentId, 0) = 0 OR e.DepartmentId = p_DepartmentId) ORDER BY i.FromTime, e.EmployeeName;
END//
DELIMITER ;
