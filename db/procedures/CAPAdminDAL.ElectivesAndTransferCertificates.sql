DELIMITER //
DROP PROCEDURE IF EXISTS uspSaveSMTPDetails//
CREATE PROCEDURE uspSaveSMTPDetails(IN p_SMTPAddress VARCHAR(75), IN p_SMTPUserId VARCHAR(100), IN p_SMTPPwd VARCHAR(100), IN p_Module CHAR(1))
BEGIN
  INSERT INTO tblSMTPDetails (Module, SMTPAddress, SMTPUserId, SMTPPassword) VALUES (p_Module, p_SMTPAddress, p_SMTPUserId, p_SMTPPwd)
    ON DUPLICATE KEY UPDATE SMTPAddress = p_SMTPAddress, SMTPUserId = p_SMTPUserId, SMTPPassword = p_SMTPPwd;
END//
DROP PROCEDURE IF EXISTS uspGetSMTPDetails//
CREATE PROCEDURE uspGetSMTPDetails(IN p_Module CHAR(1))
BEGIN
  SELECT SMTPAddress AS SmtpAddress, SMTPUserId AS SmtpUserId, SMTPPassword AS SmtpPassword, Module FROM tblSMTPDetails WHERE Module = p_Module;
END//
-- the electives of a branch's students in a semester go, before the new ones are written
DROP PROCEDURE IF EXISTS uspDeleteElectiveAssignedStudents//
CREATE PROCEDURE uspDeleteElectiveAssignedStudents(IN p_BranchId INT, IN p_SemesterId INT)
BEGIN
  DELETE e FROM tblStudentElectives e JOIN tblStudents s ON s.StudentId = e.StudentId WHERE s.BranchId = p_BranchId AND e.SemesterId = p_SemesterId;
END//
-- the elective areas offered to a batch (every batch when not given) of a branch in a semester
DROP PROCEDURE IF EXISTS uspGetBatchElectives//
CREATE PROCEDURE uspGetBatchElectives(IN p_CourseId INT, IN p_Batch INT, IN p_SemesterId INT, IN p_BranchId INT)
BEGIN
  SELECT e.CourseId, e.Batch, e.BranchId, e.SemesterId, e.ElectiveId, a.ElectiveArea FROM tblMBABatchElectives e JOIN tblMBAElectiveAreas a ON a.ElectiveId = e.ElectiveId
    WHERE e.CourseId = p_CourseId AND (p_Batch IS NULL OR e.Batch = p_Batch) AND e.SemesterId = p_SemesterId AND (IFNULL(p_BranchId, 0) = 0 OR e.BranchId = p_BranchId)
    ORDER BY e.Batch, e.ElectiveId;
END//
-- study material: of a course/branch/semester and type (a filter not given: all; material for all courses or branches (0) is always in), by whom uploaded
DROP PROCEDURE IF EXISTS uspGetResources//
CREATE PROCEDURE uspGetResources(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_ResType INT, IN p_uploadedby INT)
BEGIN
  SELECT r.ResourceId, r.ResTitle, r.ResType, t.ResourceType, r.UploadedBy, r.CourseId, r.BranchId, b.ShortName Branch, r.SemesterId, sm.SemesterName Semester,
      r.FileName, DATE_FORMAT(r.UploadedDate, '%d-%b-%Y') UploadedDate
    FROM tblResources r JOIN tblResourceTypes t ON t.ResourceTypeId = r.ResType LEFT JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
    WHERE (p_CourseId IS NULL OR r.CourseId IN (0, p_CourseId)) AND (p_BranchId IS NULL OR r.BranchId IN (0, p_BranchId))
      AND (p_SemesterId IS NULL OR r.SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND (IFNULL(p_ResType, 0) = 0 OR r.ResType = p_ResType)
      AND (p_uploadedby IS NULL OR r.UploadedBy = p_uploadedby)
    ORDER BY r.UploadedDate DESC, r.ResourceId DESC;
END//
-- the material a student may see (his course, branch and semester), of a type, whose title holds a keyword
DROP PROCEDURE IF EXISTS uspGetResourcesByCriteria//
CREATE PROCEDURE uspGetResourcesByCriteria(IN p_StudentId INT, IN p_ResType INT, IN p_Keyword VARCHAR(100))
BEGIN
  SELECT r.ResourceId, r.ResTitle, r.ResType, t.ResourceType, r.FileName, r.SemesterId, DATE_FORMAT(r.UploadedDate, '%d-%b-%Y') UploadedDate
    FROM tblResources r JOIN tblResourceTypes t ON t.ResourceTypeId = r.ResType JOIN tblRollNumbers n ON n.StudentId = p_StudentId
    WHERE r.CourseId IN (0, n.CId) AND r.BranchId IN (0, n.BranchId) AND (r.SemesterId IS NULL OR r.SemesterId = n.SemesterId)
      AND (p_ResType IS NULL OR r.ResType = p_ResType) AND (p_Keyword IS NULL OR r.ResTitle LIKE CONCAT('%', p_Keyword, '%'))
    ORDER BY r.UploadedDate DESC, r.ResourceId DESC;
END//
DROP PROCEDURE IF EXISTS uspDeleteResource//
CREATE PROCEDURE uspDeleteResource(IN p_ResourceId INT)
BEGIN
  DELETE FROM tblResources WHERE ResourceId = p_ResourceId;
END//
DROP PROCEDURE IF EXISTS uspSaveResources//
CREATE PROCEDURE uspSaveResources(IN p_ResTitle VARCHAR(200), IN p_ResType INT, IN p_UserId VARCHAR(10), IN p_CourseId INT, IN p_BranchId INT, OUT p_ResId INT,
  IN p_FileName VARCHAR(50), IN p_SemesterId INT)
BEGIN
  INSERT INTO tblResources (ResTitle, ResType, UploadedBy, CourseId, BranchId, SemesterId, FileName)
    VALUES (p_ResTitle, p_ResType, p_UserId, IFNULL(p_CourseId, 0), IFNULL(p_BranchId, 0), IF(p_SemesterId < 0, NULL, p_SemesterId), p_FileName);
  SET p_ResId = LAST_INSERT_ID();
END//
DROP PROCEDURE IF EXISTS uspGetResourceTypes//
CREATE PROCEDURE uspGetResourceTypes()
BEGIN
  SELECT ResourceTypeId, ResourceType FROM tblResourceTypes ORDER BY ResourceTypeId;
END//
-- the students who still have to pass a subject
DROP PROCEDURE IF EXISTS uspGetStudentsByBacklogSubject//
CREATE PROCEDURE uspGetStudentsByBacklogSubject(IN p_SubjectId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, sm.SemesterName Semester, sc.SectionName Section, s.SubjectCode, s.SubjectName,
      IFNULL(st.MobileNo, st.FatherMobileNo) MobileNo
    FROM tblFailedStudents f JOIN tblRollNumbers r ON r.StudentId = f.StudentId JOIN tblStudents st ON st.StudentId = f.StudentId
    JOIN tblSubjects s ON s.SubjectId = f.SubjectId JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
    LEFT JOIN tblSections sc ON sc.SectionId = r.SectionId
    WHERE f.SubjectId = p_SubjectId ORDER BY r.RollNo;
END//
-- a student's transfer certificate, if he has one
DROP PROCEDURE IF EXISTS uspGetStudentTCIssueDetails//
CREATE PROCEDURE uspGetStudentTCIssueDetails(IN p_RollNo VARCHAR(15))
BEGIN
  SELECT t.TCNo, t.StudentId, t.RollNo, IFNULL(r.StudentName, s.FullName) StudentName, DATE_FORMAT(t.TCDate, '%d-%b-%Y') TCDate,
      DATE_FORMAT(t.DOLeaving, '%d-%b-%Y') DOLeaving, DATE_FORMAT(t.DOAppl, '%d-%b-%Y') DOAppl, t.IsCourseComplete, t.IsNoDues, t.SchName, t.Conduct,
      t.RelievedSemester, t.TCReason, DATE_FORMAT(t.IssuedDate, '%d-%b-%Y') IssuedDate, IF(t.IssuedDate IS NULL, 0, 1) IsIssued
    FROM tblTCDetails t JOIN tblStudents s ON s.StudentId = t.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = t.StudentId
    WHERE t.RollNo = p_RollNo;
END//
-- the TCs of these students (comma list of ids) are handed over today
DROP PROCEDURE IF EXISTS uspSaveStudentTCIssueDetails//
CREATE PROCEDURE uspSaveStudentTCIssueDetails(IN p_strStudenIds VARCHAR(500))
BEGIN
  UPDATE tblTCDetails SET IssuedDate = CURDATE() WHERE FIND_IN_SET(StudentId, REPLACE(p_strStudenIds, ' ', '')) AND IssuedDate IS NULL;
END//
-- what a TC prints for the students of a comma list of roll numbers (quoted or not)
DROP PROCEDURE IF EXISTS uspGetStudentDetailsForTcByRollnos//
CREATE PROCEDURE uspGetStudentDetailsForTcByRollnos(IN p_strRolenos VARCHAR(500))
BEGIN
  SELECT s.StudentId, r.RollNo, IFNULL(r.StudentName, s.FullName) StudentName, s.FatherName, s.MotherName, DATE_FORMAT(s.DOB, '%d-%b-%Y') DOB, s.Gender,
      s.Nationality, s.Religion, s.Caste, s.SubCaste, DATE_FORMAT(s.DOA, '%d-%b-%Y') DOA, s.AdmissionNo, c.CourseName, b.BranchName, sm.SemesterName Semester,
      r.Batch, t.TCNo, DATE_FORMAT(t.TCDate, '%d-%b-%Y') TCDate, DATE_FORMAT(t.DOLeaving, '%d-%b-%Y') DOLeaving, DATE_FORMAT(t.DOAppl, '%d-%b-%Y') DOAppl,
      t.IsCourseComplete, t.IsNoDues, t.SchName, t.Conduct, t.RelievedSemester, rs.SemesterName RelievedSemesterName, t.TCReason
    FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId LEFT JOIN tblTCDetails t ON t.StudentId = r.StudentId
    LEFT JOIN tblSemesters rs ON rs.SemesterId = t.RelievedSemester
    WHERE FIND_IN_SET(r.RollNo, REPLACE(REPLACE(p_strRolenos, '''', ''), ' ', '')) ORDER BY r.RollNo;
END//
-- a student's TC: TCNo 0 takes the next number; his TC written again keeps its number
DROP PROCEDURE IF EXISTS uspInsertTcDetails//
CREATE PROCEDURE uspInsertTcDetails(INOUT p_TCNo INT, IN p_RollNo VARCHAR(15), IN p_TCDate VARCHAR(12), IN p_DOLeaving VARCHAR(12), IN p_DOAppl VARCHAR(12),
  IN p_IsCourseComplete TINYINT(1), IN p_IsNoDues TINYINT(1), IN p_SchName VARCHAR(50), IN p_Conduct VARCHAR(50), IN p_relievedsemester INT, IN p_tcreason VARCHAR(300))
BEGIN
  DECLARE v_Id INT; DECLARE v_Old INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  IF fnToDate(p_TCDate) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid TC date'; END IF;
  SELECT TCNo INTO v_Old FROM tblTCDetails WHERE StudentId = v_Id;
  IF IFNULL(p_TCNo, 0) = 0 THEN SET p_TCNo = IFNULL(v_Old, (SELECT IFNULL(MAX(TCNo), 0) + 1 FROM tblTCDetails)); END IF;
  IF v_Old IS NOT NULL THEN
    UPDATE tblTCDetails SET TCNo = p_TCNo, TCDate = fnToDate(p_TCDate), DOLeaving = fnToDate(p_DOLeaving), DOAppl = fnToDate(p_DOAppl),
        IsCourseComplete = IFNULL(p_IsCourseComplete, 0), IsNoDues = IFNULL(p_IsNoDues, 0), SchName = p_SchName, Conduct = p_Conduct,
        RelievedSemester = p_relievedsemester, TCReason = p_tcreason WHERE StudentId = v_Id;
  ELSE
    INSERT INTO tblTCDetails (TCNo, StudentId, RollNo, TCDate, DOLeaving, DOAppl, IsCourseComplete, IsNoDues, SchName, Conduct, RelievedSemester, TCReason)
      VALUES (p_TCNo, v_Id, p_RollNo, fnToDate(p_TCDate), fnToDate(p_DOLeaving), fnToDate(p_DOAppl), IFNULL(p_IsCourseComplete, 0), IFNULL(p_IsNoDues, 0),
        p_SchName, p_Conduct, p_relievedsemester, p_tcreason);
  END IF;
END//
-- students of a comma list of roll numbers; with a certificate type also the certificates of that type they were given
DROP PROCEDURE IF EXISTS uspGetStudentDetailsByRollnos//
CREATE PROCEDURE uspGetStudentDetailsByRollnos(IN p_strRolenos VARCHAR(500), IN p_certificatetype CHAR(2))
BEGIN
  SELECT s.StudentId, r.RollNo, IFNULL(r.StudentName, s.FullName) StudentName, s.FatherName, s.Gender, DATE_FORMAT(s.DOB, '%d-%b-%Y') DOB, c.CourseName,
      b.BranchName, b.ShortName Branch, sm.SemesterName Semester, r.Batch, DATE_FORMAT(s.DOA, '%d-%b-%Y') DOA, s.AdmissionNo
    FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
    WHERE FIND_IN_SET(r.RollNo, REPLACE(REPLACE(p_strRolenos, '''', ''), ' ', '')) ORDER BY r.RollNo;
  IF p_certificatetype IS NOT NULL THEN
    SELECT i.StudentId, r.RollNo, i.CertificateType, i.SerialNo, DATE_FORMAT(i.IssuedDate, '%d-%b-%Y') IssuedDate
      FROM tblIssuedCertificates i JOIN tblRollNumbers r ON r.StudentId = i.StudentId
      WHERE i.CertificateType = TRIM(p_certificatetype) AND FIND_IN_SET(r.RollNo, REPLACE(REPLACE(p_strRolenos, '''', ''), ' ', '')) ORDER BY r.RollNo, i.IssuedDate;
  END IF;
END//
-- TranType I puts a news item in, U changes it, D removes it
DROP PROCEDURE IF EXISTS uspInsertUpdateDeleteNewsEvent//
CREATE PROCEDURE uspInsertUpdateDeleteNewsEvent(IN p_TranType VARCHAR(1), IN p_EventName VARCHAR(100), IN p_SerialNo INT)
BEGIN
  IF p_TranType = 'D' THEN DELETE FROM tblNewsEvents WHERE SerialNo = p_SerialNo;
  ELSEIF p_TranType = 'U' THEN UPDATE tblNewsEvents SET EventDesc = p_EventName WHERE SerialNo = p_SerialNo;
  ELSE INSERT INTO tblNewsEvents (EventDesc) VALUES (p_EventName);
  END IF;
END//
-- the news, newest first (General.getNewsAndEvents)
DROP PROCEDURE IF EXISTS uspGetNewsEvents//
CREATE PROCEDURE uspGetNewsEvents()
BEGIN
  SELECT SerialNo, EventDesc, DATE_FORMAT(PostedDate, '%d-%b-%Y') PostedDate FROM tblNewsEvents ORDER BY SerialNo DESC;
END//
-- the students of a batch of a branch (section not given: all) with their bio ids, from the rolls or, once passed out, the alumni rolls
DROP PROCEDURE IF EXISTS uspGetStudentBioIds//
CREATE PROCEDURE uspGetStudentBioIds(IN p_courseid INT, IN p_BranchId INT, IN p_batch INT, IN p_Section INT)
BEGIN
  SELECT x.StudentId, x.RollNo, x.StudentName, x.SectionId, b.BioId FROM (
      SELECT StudentId, RollNo, StudentName, SectionId FROM tblRollNumbers WHERE CId = p_courseid AND BranchId = p_BranchId AND IFNULL(AcadamicBatch, Batch) = p_batch
      UNION SELECT StudentId, RollNo, StudentName, SectionId FROM tblRollNumbers_alumini WHERE CId = p_courseid AND BranchId = p_BranchId AND IFNULL(AcadamicBatch, Batch) = p_batch) x
    LEFT JOIN tblStudentBioId b ON b.StudentId = x.StudentId
    WHERE p_Section IS NULL OR x.SectionId = p_Section ORDER BY x.RollNo;
END//
-- the bio ids written to tblSchAppNoTemp (RollNo, ApplicationNo: the bio id) become the students' ids
DROP PROCEDURE IF EXISTS uspimportbioids//
CREATE PROCEDURE uspimportbioids()
BEGIN
  IF EXISTS (SELECT 1 FROM tblSchAppNoTemp t WHERE NOT EXISTS (SELECT 1 FROM tblRollNumbers r WHERE r.RollNo = t.RollNo)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No in the list';
  END IF;
  DELETE b FROM tblStudentBioId b JOIN tblRollNumbers r ON r.StudentId = b.StudentId JOIN tblSchAppNoTemp t ON t.RollNo = r.RollNo;
  INSERT INTO tblStudentBioId (StudentId, BioId) SELECT r.StudentId, TRIM(t.ApplicationNo) FROM tblSchAppNoTemp t JOIN tblRollNumbers r ON r.RollNo = t.RollNo;
  DELETE FROM tblSchAppNoTemp;
END//
-- the sections of a branch (its Sections; not given: as many as the branches have)
DROP PROCEDURE IF EXISTS uspGetSections//
CREATE PROCEDURE uspGetSections(IN p_BranchId INT)
BEGIN
  SELECT SectionId, SectionName FROM tblSections
    WHERE SectionId <= IFNULL((SELECT GREATEST(b.Sections, IFNULL((SELECT MAX(NoOfSections) FROM tblBranchSections x WHERE x.BranchId = b.BranchId), 0))
      FROM tblBranches b WHERE b.BranchId = p_BranchId), (SELECT IFNULL(MAX(Sections), 1) FROM tblBranches))
    ORDER BY SectionId;
END//
-- the academic register of a class (a subject, 0 all) between two dates (not given: the whole semester): the students, the periods each missed,
-- the periods held a date and subject, the semester's internal exams, the marks in them, the subjects; a date as dd-mm-yyyy text
DROP PROCEDURE IF EXISTS uspRegister//
CREATE PROCEDURE uspRegister(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_SubjectId INT, IN p_RollNo VARCHAR(15),
  INOUT p_startdate VARCHAR(11), INOUT p_enddate VARCHAR(11))
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_Marks INT;
  IF p_RollNo IS NOT NULL THEN
    SELECT CId, BranchId, SemesterId, SectionId INTO p_CourseId, p_BranchId, p_SemesterId, p_Section FROM tblRollNumbers WHERE RollNo = p_RollNo;
    IF p_BranchId IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  END IF;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section), p_SubjectId = NULLIF(p_SubjectId, 0);
  CALL uspLoadClassAttendance(p_CourseId, p_BranchId, p_SemesterId, p_Section, fnToDate(p_startdate), fnToDate(p_enddate));
  IF p_RollNo IS NOT NULL THEN DELETE FROM tmpStudentsOnRolls WHERE RollNo <> p_RollNo; END IF;
  SELECT DATE_FORMAT(IFNULL(fnToDate(p_startdate), MIN(DOA)), '%d-%b-%Y'), DATE_FORMAT(IFNULL(fnToDate(p_enddate), MAX(DOA)), '%d-%b-%Y') INTO p_startdate, p_enddate FROM tmpHeldPeriods;
  SELECT st.StudentId, st.RollNo, st.StudentName, st.BatchId, p_Section SectionId FROM tmpStudentsOnRolls st ORDER BY st.RollNo;
  DROP TEMPORARY TABLE IF EXISTS tmpHeldSubjectPeriods;
  CREATE TEMPORARY TABLE tmpHeldSubjectPeriods ENGINE=MEMORY SELECT DOA, Period, SubjectId, BatchId FROM tmpHeldPeriods WHERE SubjectId IS NOT NULL AND (p_SubjectId IS NULL OR SubjectId = p_SubjectId);
  SELECT st.RollNo, DATE_FORMAT(h.DOA, '%d-%m-%Y') DOA, h.SubjectId, h.Period PeriodNo FROM tmpHeldPeriods h JOIN tmpStudentsOnRolls st ON h.BatchId = 0 OR h.BatchId = st.BatchId
    LEFT JOIN tmpAttendanceMarks m ON m.RollNo = st.RollNo AND m.DOA = h.DOA AND m.Period = h.Period
    WHERE h.SubjectId IS NOT NULL AND (p_SubjectId IS NULL OR h.SubjectId = p_SubjectId) AND IFNULL(m.Status, 'A') <> 'P' ORDER BY h.DOA, h.Period;
  SELECT DATE_FORMAT(h.DOA, '%d-%m-%Y') DOA, h.SubjectId, h.Period PeriodNo, 1 NoOfPeriods, h.BatchId FROM tmpHeldSubjectPeriods h
    WHERE p_RollNo IS NULL OR h.BatchId = 0 OR h.BatchId = (SELECT MAX(BatchId) FROM tmpStudentsOnRolls) ORDER BY h.DOA, h.Period;
  SELECT e.ExamNameId ExamId, n.ExamName FROM tblInternalExams e JOIN tblExamNames n ON n.SerialNo = e.ExamNameId WHERE e.SemesterId = p_SemesterId ORDER BY e.SequenceOrder;
  CALL uspGetClassTableName(p_CourseId, p_BranchId, p_SemesterId, p_Section, v_T);
  SELECT COUNT(*) INTO v_Marks FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = LOWER(CONCAT(v_T, '_marks'));
  IF v_Marks > 0 THEN
    CALL uspExecSql(CONCAT('SELECT m.RollNo, m.ExamId, m.SubjectId, m.Marks FROM ', v_T, '_Marks m WHERE ', IF(p_RollNo IS NULL, '1 = 1', CONCAT('m.RollNo = ', QUOTE(p_RollNo))),
      IF(p_SubjectId IS NULL, '', CONCAT(' AND m.SubjectId = ', p_SubjectId))));
  ELSE
    SELECT RollNo, 0 ExamId, 0 SubjectId, 0.0 Marks FROM tmpStudentsOnRolls WHERE FALSE;
  END IF;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (p_SubjectId IS NULL OR s.SubjectId = p_SubjectId)
      AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation IN ('', sm.Regulation)) ORDER BY s.DisplayOrder, s.SubjectType DESC, s.SubjectCode;
  DROP TEMPORARY TABLE IF EXISTS tmpHeldSubjectPeriods;
END//
DROP PROCEDURE IF EXISTS uspGetAcademicRegisterTables//
CREATE PROCEDURE uspGetAcademicRegisterTables(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_SubjectId INT,
  IN p_startdate VARCHAR(11), IN p_enddate VARCHAR(11))
BEGIN
  CALL uspRegister(p_CourseId, p_BranchId, p_SemesterId, p_Section, p_SubjectId, NULL, p_startdate, p_enddate);
END//
-- a student's academic register (General.ShowStudentAcadamicRegister); startdate and enddate come back as the range used
DROP PROCEDURE IF EXISTS uspGetAcademicRegisterTables_StudentWise//
CREATE PROCEDURE uspGetAcademicRegisterTables_StudentWise(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_RollNo VARCHAR(15),
  INOUT p_startdate VARCHAR(11), INOUT p_enddate VARCHAR(11))
BEGIN
  CALL uspRegister(p_CourseId, p_BranchId, p_SemesterId, p_Section, NULL, p_RollNo, p_startdate, p_enddate);
END//
-- attendance entry by a faculty for a class on a day: his subjects in the class, its students, the day's time table periods of his subjects,
-- and the periods already posted that day
DROP PROCEDURE IF EXISTS uspGetFacultySubjectsAndStudents//
CREATE PROCEDURE uspGetFacultySubjectsAndStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_EmployeeId INT, IN p_DOA VARCHAR(11))
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_DOA);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date of attendance'; END IF;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspLoadClassAttendance(p_CourseId, p_BranchId, p_SemesterId, p_Section, v_D, v_D);
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType FROM tblFacultyAssignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId
    WHERE f.EmployeeId = p_EmployeeId AND f.BranchId = p_BranchId AND f.SemesterId = p_SemesterId AND f.SectionName = p_Section ORDER BY s.DisplayOrder, s.SubjectCode;
  SELECT StudentId, RollNo, StudentName, BatchId FROM tmpStudentsOnRolls ORDER BY RollNo;
  SELECT d.Period, d.SubjectId, s.ShortForm, d.BatchId FROM tblTimeTableDetails d JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    JOIN tblFacultyAssignments f ON f.SubjectId = d.SubjectId AND f.EmployeeId = p_EmployeeId AND f.SectionName = p_Section
    WHERE d.SelectionId = ufnTimeTableId(p_BranchId, p_SemesterId, p_Section, v_D) AND d.DayId = WEEKDAY(v_D) + 1 ORDER BY d.Period;
  SELECT h.Period, h.Val, h.SubjectId, h.BatchId FROM tmpHeldPeriods h ORDER BY h.Period;
END//
DELIMITER ;
