DELIMITER //
DROP PROCEDURE IF EXISTS UspDeletePaySlipDetails//
CREATE PROCEDURE UspDeletePaySlipDetails(IN p_DeptId INT, IN p_MonthYear VARCHAR(10))
BEGIN
  DELETE FROM tblPaySlipMaster WHERE YearMonth = p_MonthYear AND (p_DeptId IS NULL OR EmpCode IN (SELECT EmployeeCode FROM tblEmployees WHERE DepartmentId = p_DeptId));
END//
DROP PROCEDURE IF EXISTS UspSavePaySlipDetails//
CREATE PROCEDURE UspSavePaySlipDetails(OUT p_PaySlipId INT, IN p_YearMonth VARCHAR(10), IN p_EmpCode VARCHAR(20), IN p_EmpName VARCHAR(100), IN p_EmpType VARCHAR(20), IN p_Department VARCHAR(100),
  IN p_DOJ VARCHAR(100), IN p_Designation VARCHAR(100), IN p_LopDays DOUBLE, IN p_NoOfDaysPaid DOUBLE)
BEGIN
  INSERT INTO tblPaySlipMaster (YearMonth, EmpCode, EmpName, EmpType, Department, DOJ, Designation, LopDays, NoOfDaysPaid)
    VALUES (p_YearMonth, p_EmpCode, p_EmpName, p_EmpType, p_Department, p_DOJ, p_Designation, IFNULL(p_LopDays, 0), IFNULL(p_NoOfDaysPaid, 0));
  SET p_PaySlipId = LAST_INSERT_ID();
END//
DROP PROCEDURE IF EXISTS uspGetDeductionCriteriaDetails//
CREATE PROCEDURE uspGetDeductionCriteriaDetails(IN p_DeductionId INT)
BEGIN
  SELECT c.Id, c.DeductionId, h.DeductionHead, c.FromAmt, c.ToAmt, c.DedAmt, c.DedPer FROM tblDeductionCriteria c JOIN tblDeductionHeads h ON h.DeductionId = c.DeductionId
    WHERE p_DeductionId IS NULL OR p_DeductionId = 0 OR c.DeductionId = p_DeductionId ORDER BY c.DeductionId, c.FromAmt;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateDeductionMaster//
CREATE PROCEDURE uspInsertUpdateDeductionMaster(IN p_Mode CHAR(1), IN p_Id INT, IN p_FromAmt DOUBLE, IN p_ToAmt DOUBLE, IN p_DedAmt DOUBLE, IN p_DedPer DOUBLE, IN p_DeductionId INT)
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblDeductionCriteria WHERE Id = p_Id;
  ELSE
    IF p_ToAmt < p_FromAmt THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'To amount is less than from amount'; END IF;
    IF p_Mode = 'U' THEN UPDATE tblDeductionCriteria SET FromAmt = p_FromAmt, ToAmt = p_ToAmt, DedAmt = IFNULL(p_DedAmt, 0), DedPer = IFNULL(p_DedPer, 0), DeductionId = p_DeductionId WHERE Id = p_Id;
    ELSE INSERT INTO tblDeductionCriteria (Id, DeductionId, FromAmt, ToAmt, DedAmt, DedPer) SELECT IFNULL(MIN(t.Id + 1), 1), p_DeductionId, p_FromAmt, p_ToAmt, IFNULL(p_DedAmt, 0), IFNULL(p_DedPer, 0)
      FROM (SELECT 0 Id UNION ALL SELECT Id FROM tblDeductionCriteria) t WHERE NOT EXISTS (SELECT 1 FROM tblDeductionCriteria u WHERE u.Id = t.Id + 1);
    END IF;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeesRelaxDaysByDepartment//
CREATE PROCEDURE uspGetEmployeesRelaxDaysByDepartment(IN p_DepartmentId INT, IN p_EmployeeType CHAR(1))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, IFNULL(r.RelaxDays, 0) RelaxDays FROM tblEmployees e LEFT JOIN tblEmployeesRelaxationDays r ON r.EmployeeId = e.EmployeeId
    WHERE e.Status = 'P' AND (p_DepartmentId IS NULL OR p_DepartmentId = 0 OR e.DepartmentId = p_DepartmentId) AND (p_EmployeeType IS NULL OR p_EmployeeType IN ('A', '-') OR e.EmployeeType = p_EmployeeType)
    ORDER BY e.EmployeeCode;
END//
-- T0 heads, T1 employees (TorN: employee type), T2 their amounts
DROP PROCEDURE IF EXISTS uspGetEmployeeSalaryHeadsByDept//
CREATE PROCEDURE uspGetEmployeeSalaryHeadsByDept(IN p_DepartmentId INT, IN p_TorN VARCHAR(1))
BEGIN
  SELECT SalHeadId SalaryHeadId, SalHeadName SalaryHead, IsAmtOrPercent FROM tblSalaryHeadsMaster ORDER BY SalHeadId;
  SELECT EmployeeId, EmployeeCode, EmployeeName, DesignationId FROM tblEmployees WHERE Status = 'P' AND (p_DepartmentId IS NULL OR DepartmentId = p_DepartmentId) AND (p_TorN IS NULL OR EmployeeType = p_TorN)
    ORDER BY EmployeeCode;
  SELECT s.EmployeeId, s.SalaryHeadId, s.Amount FROM tblEmployeeSalary s JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId
    WHERE e.Status = 'P' AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId) AND (p_TorN IS NULL OR e.EmployeeType = p_TorN) ORDER BY s.EmployeeId, s.SalaryHeadId;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeeDeductionHeadsByDept//
CREATE PROCEDURE uspGetEmployeeDeductionHeadsByDept(IN p_DepartmentId INT, IN p_TorN VARCHAR(1))
BEGIN
  SELECT DeductionId, DeductionHead, IsAmtOrPercent FROM tblDeductionHeads ORDER BY DeductionId;
  SELECT EmployeeId, EmployeeCode, EmployeeName, DesignationId FROM tblEmployees WHERE Status = 'P' AND (p_DepartmentId IS NULL OR DepartmentId = p_DepartmentId) AND (p_TorN IS NULL OR EmployeeType = p_TorN)
    ORDER BY EmployeeCode;
  SELECT s.EmployeeId, s.DeductionId, s.Amount FROM tblEmployeeSalaryDeductions s JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId
    WHERE e.Status = 'P' AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId) AND (p_TorN IS NULL OR e.EmployeeType = p_TorN) ORDER BY s.EmployeeId, s.DeductionId;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeesByEmployeeCodes//
CREATE PROCEDURE uspGetEmployeesByEmployeeCodes(IN p_EmployeeCodes VARCHAR(500))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.EmployeeType, e.DepartmentId, d.DepartmentCode, d.DepartmentName, g.Designation, DATE_FORMAT(e.DOJ, '%d-%b-%Y') DOJ
    FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
    WHERE FIND_IN_SET(e.EmployeeCode, REPLACE(REPLACE(p_EmployeeCodes, '''', ''), ' ', '')) > 0 ORDER BY e.EmployeeCode;
END//
-- Is_Std_OR_Emp S students, E staff, not given both
DROP PROCEDURE IF EXISTS uspGetStudentStaffDetailsByBirthDate//
CREATE PROCEDURE uspGetStudentStaffDetailsByBirthDate(IN p_Month INT, IN p_Day INT, IN p_Is_Std_OR_Emp CHAR(1))
BEGIN
  IF p_Is_Std_OR_Emp IS NULL OR p_Is_Std_OR_Emp = 'S' THEN
    SELECT s.StudentId, r.RollNo, s.FullName Name, s.DOB FROM tblStudents s JOIN tblRollNumbers r ON r.StudentId = s.StudentId WHERE MONTH(s.DOB) = p_Month AND DAY(s.DOB) = p_Day ORDER BY r.RollNo;
  END IF;
  IF p_Is_Std_OR_Emp IS NULL OR p_Is_Std_OR_Emp = 'E' THEN
    SELECT EmployeeId, EmployeeCode, EmployeeName Name, CellPhone, DOB FROM tblEmployees WHERE Status = 'P' AND MONTH(DOB) = p_Month AND DAY(DOB) = p_Day ORDER BY EmployeeCode;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetGreetingViewStatus//
CREATE PROCEDURE uspGetGreetingViewStatus(IN p_Number VARCHAR(25))
BEGIN
  SELECT Number, ViewedOn FROM tblGreetingViewStatus WHERE Number = p_Number AND ViewedOn = CURDATE();
END//
DROP PROCEDURE IF EXISTS uspInsertGreetingViewStatus//
CREATE PROCEDURE uspInsertGreetingViewStatus(IN p_Number VARCHAR(25))
BEGIN
  INSERT INTO tblGreetingViewStatus VALUES (p_Number, CURDATE());
END//
-- T0 employees, T1 their pay heads, T2 their deductions
DROP PROCEDURE IF EXISTS uspGetEmployeesSalaryDetails//
CREATE PROCEDURE uspGetEmployeesSalaryDetails(IN p_StrEmployeeIds VARCHAR(200))
BEGIN
  DECLARE v_ids VARCHAR(200) DEFAULT REPLACE(p_StrEmployeeIds, ' ', '');
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.EmployeeType, d.DepartmentCode, g.Designation, DATE_FORMAT(e.DOJ, '%d-%b-%Y') DOJ, e.BankName, e.BankAcNo, e.PanNo, e.PFNo
    FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
    WHERE FIND_IN_SET(e.EmployeeId, v_ids) > 0 ORDER BY e.EmployeeCode;
  SELECT s.EmployeeId, s.SalaryHeadId, IFNULL(h.SalaryHead, m.SalHeadName) HeadName, s.Amount FROM tblEmployeeSalary s LEFT JOIN tblSalaryHeads h ON h.SalaryHeadId = s.SalaryHeadId
    LEFT JOIN tblSalaryHeadsMaster m ON m.SalHeadId = s.SalaryHeadId WHERE FIND_IN_SET(s.EmployeeId, v_ids) > 0 ORDER BY s.EmployeeId, s.SalaryHeadId;
  SELECT s.EmployeeId, s.DeductionId, h.DeductionHead HeadName, s.Amount FROM tblEmployeeSalaryDeductions s JOIN tblDeductionHeads h ON h.DeductionId = s.DeductionId
    WHERE FIND_IN_SET(s.EmployeeId, v_ids) > 0 ORDER BY s.EmployeeId, s.DeductionId;
END//
-- a chapter is saved when ChapterName is given, else ChapterId is removed
DROP PROCEDURE IF EXISTS uspSaveDeleteLPChapters//
CREATE PROCEDURE uspSaveDeleteLPChapters(IN p_EmployeeId INT, IN p_SectionId INT, IN p_SubjectId INT, IN p_UnitId INT, IN p_ChapterName VARCHAR(300), IN p_ChapterId INT)
BEGIN
  IF p_ChapterId IS NOT NULL THEN DELETE FROM tblLPChapters WHERE ChapterId = p_ChapterId;
  ELSE INSERT INTO tblLPChapters (EmployeeId, SectionId, SubjectId, UnitId, ChapterName) VALUES (p_EmployeeId, p_SectionId, p_SubjectId, p_UnitId, p_ChapterName);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLPChapters//
CREATE PROCEDURE uspGetLPChapters(IN p_EmployeeId INT, IN p_SectionId INT, IN p_SubjectId INT, IN p_UnitId INT)
BEGIN
  SELECT ChapterId, ChapterName, UnitId FROM tblLPChapters WHERE SubjectId = p_SubjectId AND SectionId = p_SectionId AND (p_UnitId IS NULL OR p_UnitId = 0 OR UnitId = p_UnitId) ORDER BY UnitId, ChapterId;
END//
DROP PROCEDURE IF EXISTS uspSaveDeleteLPParts//
CREATE PROCEDURE uspSaveDeleteLPParts(IN p_EmployeeId INT, IN p_SectionId INT, IN p_SubjectId INT, IN p_UnitId INT, IN p_ChapterId INT, IN p_PartName VARCHAR(300), IN p_PartId INT)
BEGIN
  IF p_PartId IS NOT NULL THEN DELETE FROM tblLPParts WHERE PartId = p_PartId;
  ELSE INSERT INTO tblLPParts (ChapterId, EmployeeId, SectionId, SubjectId, UnitId, PartName) VALUES (p_ChapterId, p_EmployeeId, p_SectionId, p_SubjectId, p_UnitId, p_PartName);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLPParts//
CREATE PROCEDURE uspGetLPParts(IN p_EmployeeId INT, IN p_SectionId INT, IN p_SubjectId INT, IN p_UnitId INT, IN p_ChapterId INT)
BEGIN
  SELECT PartId, PartName, ChapterId FROM tblLPParts WHERE ChapterId = p_ChapterId ORDER BY PartId;
END//
-- one session's plan, or a row for each session of the subject (its planned Sessions) with its plan if made
DROP PROCEDURE IF EXISTS uspGetLPDetails//
CREATE PROCEDURE uspGetLPDetails(IN p_SectionId INT, IN p_SubjectId INT, IN p_SessionId INT, IN p_IsForReport TINYINT(1))
BEGIN
  DECLARE v_n INT;
  IF p_SessionId IS NOT NULL THEN
    SELECT l.*, c.SerialNo, DATE_FORMAT(c.ConductedOn, '%d-%b-%Y') ConductedOn, c.Verified, c.Remarks FROM tblLessonPlan l
      LEFT JOIN tblSessionConduct c ON c.SubjectId = l.SubjectId AND c.SectionId = l.SectionId AND c.SessionId = l.SessionId
      WHERE l.SubjectId = p_SubjectId AND (p_SectionId IS NULL OR l.SectionId = p_SectionId) AND l.SessionId = p_SessionId ORDER BY l.SectionId;
  ELSE
    SET v_n = GREATEST(IFNULL((SELECT Sessions FROM tblSubjects WHERE SubjectId = p_SubjectId), 0), IFNULL((SELECT MAX(SessionId) FROM tblLessonPlan WHERE SubjectId = p_SubjectId), 0));
    WITH RECURSIVE n (s) AS (SELECT 1 FROM DUAL WHERE v_n >= 1 UNION ALL SELECT s + 1 FROM n WHERE s < v_n)
    SELECT n.s SessionId, l.*, c.SerialNo, DATE_FORMAT(c.ConductedOn, '%d-%b-%Y') ConductedOn, c.Verified, c.Remarks FROM n
      LEFT JOIN tblLessonPlan l ON l.SubjectId = p_SubjectId AND l.SessionId = n.s AND (p_SectionId IS NULL OR l.SectionId = p_SectionId)
      LEFT JOIN tblSessionConduct c ON c.SubjectId = p_SubjectId AND c.SessionId = n.s AND c.SectionId = IFNULL(p_SectionId, l.SectionId) ORDER BY n.s, l.SectionId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateSessionConduct//
CREATE PROCEDURE uspInsertUpdateSessionConduct(IN p_SerialNo INT, IN p_SubjectId INT, IN p_FacultyId INT, IN p_SessionId INT, IN p_SectionId INT, IN p_ConductedOn VARCHAR(11),
  IN p_VerifiedBy TINYINT(1), IN p_Remarks VARCHAR(100))
BEGIN
  IF p_SubjectId IS NULL THEN UPDATE tblSessionConduct SET Verified = IFNULL(p_VerifiedBy, 0), Remarks = p_Remarks WHERE SerialNo = p_SerialNo;
  ELSEIF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblSessionConduct (SubjectId, FacultyId, SessionId, SectionId, ConductedOn, Verified) VALUES (p_SubjectId, p_FacultyId, p_SessionId, p_SectionId, STR_TO_DATE(p_ConductedOn, '%d-%b-%Y'), 0);
  ELSE UPDATE tblSessionConduct SET FacultyId = p_FacultyId, SessionId = p_SessionId, SectionId = p_SectionId, ConductedOn = STR_TO_DATE(p_ConductedOn, '%d-%b-%Y') WHERE SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteLPDetails//
CREATE PROCEDURE uspDeleteLPDetails(IN p_SubjectId INT, IN p_SessionId INT, IN p_sectionid INT)
BEGIN
  DELETE FROM tblLessonPlan WHERE SubjectId = p_SubjectId AND SessionId = p_SessionId AND SectionId = p_sectionid;
END//
DROP PROCEDURE IF EXISTS uspGetConductedSessions//
CREATE PROCEDURE uspGetConductedSessions(IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_ConductedOn VARCHAR(10))
BEGIN
  SELECT c.SerialNo, c.SubjectId, s.SubjectName, c.FacultyId, e.EmployeeName, c.SessionId, DATE_FORMAT(c.ConductedOn, '%d-%b-%Y') ConductedOn, c.Verified, c.Remarks
    FROM tblSessionConduct c JOIN tblSubjects s ON s.SubjectId = c.SubjectId LEFT JOIN tblEmployees e ON e.EmployeeId = c.FacultyId
    WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND c.SectionId = p_SectionId
      AND (p_ConductedOn IS NULL OR p_ConductedOn = '' OR c.ConductedOn = COALESCE(STR_TO_DATE(p_ConductedOn, '%d/%m/%Y'), STR_TO_DATE(p_ConductedOn, '%d-%b-%Y'))) ORDER BY s.SubjectName, c.SessionId;
END//
DROP PROCEDURE IF EXISTS uspCopyLessonPlan//
CREATE PROCEDURE uspCopyLessonPlan(IN p_FromSubject INT, IN p_ToSubject INT, IN p_fromsectionid INT, IN p_tosectionid INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpLP;
  CREATE TEMPORARY TABLE tmpLP AS SELECT * FROM tblLessonPlan WHERE SubjectId = IFNULL(p_FromSubject, p_ToSubject) AND SectionId = IFNULL(p_fromsectionid, 1);
  UPDATE tmpLP SET SubjectId = p_ToSubject, SectionId = IFNULL(p_tosectionid, 1);
  DELETE FROM tblLessonPlan WHERE SubjectId = p_ToSubject AND SectionId = IFNULL(p_tosectionid, 1);
  INSERT INTO tblLessonPlan SELECT * FROM tmpLP;
  DROP TEMPORARY TABLE tmpLP;
END//
-- session plan: Topics and probable date (StrPDate, dd/MM/yyyy) a session, with NoOfSessions one row a session 1..N; facultynames who planned it
DROP PROCEDURE IF EXISTS uspGetLPlan//
CREATE PROCEDURE uspGetLPlan(IN p_SubjectId INT, IN p_EmployeeId INT, IN p_NoOfSessions INT, IN p_SectionId INT, IN p_IsForReport TINYINT(1), INOUT p_facultynames VARCHAR(500),
  IN p_isforimport TINYINT(1))
BEGIN
  SET p_facultynames = (SELECT GROUP_CONCAT(DISTINCT e.EmployeeName ORDER BY e.EmployeeName SEPARATOR ', ') FROM tblLPlan l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE l.SubjectId = p_SubjectId AND l.SectionId = p_SectionId);
  IF p_NoOfSessions IS NULL THEN
    SELECT l.SubjectId, l.EmployeeId, l.SectionId, l.SessionNo, l.UnitNo UntNo, l.Topics, DATE_FORMAT(l.PDate, '%d/%m/%Y') StrPDate, l.PDate, e.EmployeeName
      FROM tblLPlan l LEFT JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
      WHERE l.SubjectId = p_SubjectId AND l.SectionId = p_SectionId AND (p_IsForReport = 1 OR p_EmployeeId IS NULL OR p_isforimport = 1 OR l.EmployeeId = p_EmployeeId) ORDER BY l.SessionNo;
  ELSE
    WITH RECURSIVE n (s) AS (SELECT 1 FROM DUAL WHERE p_NoOfSessions >= 1 UNION ALL SELECT s + 1 FROM n WHERE s < p_NoOfSessions)
    SELECT p_SubjectId SubjectId, IFNULL(l.EmployeeId, p_EmployeeId) EmployeeId, p_SectionId SectionId, n.s SessionNo, l.UnitNo UntNo, l.Topics, DATE_FORMAT(l.PDate, '%d/%m/%Y') StrPDate,
      l.PDate, e.EmployeeName FROM n LEFT JOIN tblLPlan l ON l.SubjectId = p_SubjectId AND l.SectionId = p_SectionId AND l.SessionNo = n.s AND (p_EmployeeId IS NULL OR l.EmployeeId = p_EmployeeId)
      LEFT JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId ORDER BY n.s;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetlessonplannotuploadedstaff//
CREATE PROCEDURE uspgetlessonplannotuploadedstaff(IN p_courseid INT, IN p_semesterid INT, IN p_branchid INT)
BEGIN
  SELECT DISTINCT e.EmployeeId, e.EmployeeCode, e.EmployeeName, s.SubjectId, s.SubjectName, b.ShortName Branch, f.SemesterId, f.SectionName SectionId
    FROM tblFacultyAssignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId JOIN tblBranches b ON b.BranchId = f.BranchId
    WHERE s.CourseId = p_courseid AND (p_branchid IS NULL OR f.BranchId = p_branchid) AND (p_semesterid IS NULL OR f.SemesterId = p_semesterid)
      AND NOT EXISTS (SELECT 1 FROM tblLPlan l WHERE l.SubjectId = f.SubjectId AND l.SectionId = f.SectionName)
      AND NOT EXISTS (SELECT 1 FROM tblLessonPlan l WHERE l.SubjectId = f.SubjectId AND l.SectionId = f.SectionName) ORDER BY b.ShortName, e.EmployeeName;
END//
DELIMITER ;
