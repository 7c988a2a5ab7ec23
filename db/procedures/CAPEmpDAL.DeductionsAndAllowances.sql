DELIMITER //
DROP PROCEDURE IF EXISTS uspGetEmployeeAssignedCourses//
CREATE PROCEDURE uspGetEmployeeAssignedCourses(IN p_EmployeeId INT)
BEGIN
  SELECT a.SerialNo, a.EmployeeId, e.EmployeeName, a.CourseId, c.CourseName, a.BranchId, b.BranchName, a.SemesterId, s.SemesterName
  FROM tblEmployeeAssignedCourses a JOIN tblEmployees e ON e.EmployeeId = a.EmployeeId LEFT JOIN tblCourses c ON c.CourseId = a.CourseId
    LEFT JOIN tblBranches b ON b.BranchId = a.BranchId LEFT JOIN tblSemesters s ON s.SemesterId = a.SemesterId
  WHERE IFNULL(p_EmployeeId, 0) = 0 OR a.EmployeeId = p_EmployeeId ORDER BY a.SerialNo;
END//
-- log-ins of one employee, or of a department's staff, between two days
DROP PROCEDURE IF EXISTS uspGetLoginTimes//
CREATE PROCEDURE uspGetLoginTimes(IN p_EmployeeId INT, IN p_DeptId INT, IN p_FromDate DATETIME, IN p_ToDate DATETIME)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DepartmentName, DATE_FORMAT(l.LoginTime, '%d-%b-%Y') LoginDate, DATE_FORMAT(l.LoginTime, '%h:%i %p') LoginTime,
    DATE_FORMAT(l.LogoutTime, '%h:%i %p') LogoutTime
  FROM tblLoginTimes l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE (p_EmployeeId IS NULL OR l.EmployeeId = p_EmployeeId) AND (p_DeptId IS NULL OR e.DepartmentId = p_DeptId)
    AND DATE(l.LoginTime) BETWEEN DATE(IFNULL(p_FromDate, '1900-01-01')) AND DATE(IFNULL(p_ToDate, '2999-12-31'))
  ORDER BY l.LoginTime, e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspEmployeeSearch//
CREATE PROCEDURE uspEmployeeSearch(IN p_DeptId INT, IN p_DesigId INT, IN p_SearchWord VARCHAR(20))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.EmployeeType, g.Designation, d.DepartmentName, e.CellPhone, e.Email, e.Status
  FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE (p_DeptId IS NULL OR e.DepartmentId = p_DeptId) AND (p_DesigId IS NULL OR e.DesignationId = p_DesigId)
    AND (IFNULL(p_SearchWord, '') = '' OR e.EmployeeName LIKE CONCAT('%', p_SearchWord, '%') OR e.EmployeeCode LIKE CONCAT('%', p_SearchWord, '%'))
  ORDER BY e.EmployeeName;
END//
-- Mode I/U/D; isAmtOrPercent A an amount, P a percentage; ids reach the DAL as TinyInt, so a new head takes the lowest free number
DROP PROCEDURE IF EXISTS uspInsertUpdateDeductionHeads//
CREATE PROCEDURE uspInsertUpdateDeductionHeads(IN p_Mode CHAR(1), IN p_DeductionId INT, IN p_DeductionHead VARCHAR(50), IN p_isAmtOrPercent VARCHAR(1))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblDeductionHeads WHERE DeductionId = p_DeductionId;
  ELSEIF p_Mode = 'U' OR IFNULL(p_DeductionId, 0) > 0 THEN
    UPDATE tblDeductionHeads SET DeductionHead = p_DeductionHead, IsAmtOrPercent = IFNULL(NULLIF(p_isAmtOrPercent, ''), IsAmtOrPercent) WHERE DeductionId = p_DeductionId;
  ELSE
    INSERT INTO tblDeductionHeads (DeductionId, DeductionHead, IsAmtOrPercent) SELECT IFNULL(MIN(t.Id + 1), 1), p_DeductionHead, IFNULL(NULLIF(p_isAmtOrPercent, ''), 'A')
      FROM (SELECT 0 Id UNION ALL SELECT DeductionId FROM tblDeductionHeads) t WHERE NOT EXISTS (SELECT 1 FROM tblDeductionHeads u WHERE u.DeductionId = t.Id + 1);
  END IF;
END//
-- 0 the heads; with a designation also 1 its working staff and 2 their standing deductions
DROP PROCEDURE IF EXISTS uspGetDeductionHeads//
CREATE PROCEDURE uspGetDeductionHeads(IN p_DesignationId INT)
BEGIN
  SELECT DeductionId, DeductionHead, IsAmtOrPercent FROM tblDeductionHeads ORDER BY DeductionHead;
  IF p_DesignationId IS NOT NULL THEN
    SELECT EmployeeId, EmployeeCode, EmployeeName FROM tblEmployees WHERE DesignationId = p_DesignationId AND Status = 'P' ORDER BY EmployeeName;
    SELECT s.EmployeeId, s.DeductionId, s.Amount FROM tblSalaryDeductions s JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId
      WHERE e.DesignationId = p_DesignationId AND e.Status = 'P' ORDER BY s.EmployeeId, s.DeductionId;
  END IF;
END//
-- every head with the employee's standing amount (0 where none)
DROP PROCEDURE IF EXISTS uspGetDeductionsByEmployee//
CREATE PROCEDURE uspGetDeductionsByEmployee(IN p_EmployeeId INT)
BEGIN
  SELECT h.DeductionId, h.DeductionHead, IFNULL(s.Amount, 0) Amount, p_EmployeeId EmployeeId
  FROM tblDeductionHeads h LEFT JOIN tblSalaryDeductions s ON s.DeductionId = h.DeductionId AND s.EmployeeId = p_EmployeeId ORDER BY h.DeductionHead;
END//
DROP PROCEDURE IF EXISTS uspDeleteEmployeeDeductions//
CREATE PROCEDURE uspDeleteEmployeeDeductions(IN p_EmployeeId INT)
BEGIN
  DELETE FROM tblSalaryDeductions WHERE EmployeeId = p_EmployeeId;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateAllowance//
CREATE PROCEDURE uspInsertUpdateAllowance(IN p_Mode CHAR(1), IN p_AllowanceId INT, IN p_AllowanceName VARCHAR(50))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblAllowances WHERE AllowanceId = p_AllowanceId;
  ELSEIF p_Mode = 'U' OR IFNULL(p_AllowanceId, 0) > 0 THEN UPDATE tblAllowances SET AllowanceName = p_AllowanceName WHERE AllowanceId = p_AllowanceId;
  ELSE
    INSERT INTO tblAllowances (AllowanceId, AllowanceName) SELECT IFNULL(MIN(t.Id + 1), 1), p_AllowanceName
      FROM (SELECT 0 Id UNION ALL SELECT AllowanceId FROM tblAllowances) t WHERE NOT EXISTS (SELECT 1 FROM tblAllowances u WHERE u.AllowanceId = t.Id + 1);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetAllowances//
CREATE PROCEDURE uspGetAllowances()
BEGIN
  SELECT AllowanceId, AllowanceName FROM tblAllowances ORDER BY AllowanceName;
END//
-- every allowance with what the employee gets in that month (MonthName as the page writes it, e.g. Jan24)
DROP PROCEDURE IF EXISTS uspGetAllowancwsByEmployee//
CREATE PROCEDURE uspGetAllowancwsByEmployee(IN p_EmployeeId INT, IN p_MonthName VARCHAR(5))
BEGIN
  SELECT a.AllowanceId, a.AllowanceName, IFNULL(o.Amount, 0) Amount, p_EmployeeId EmployeeId, p_MonthName MonthName
  FROM tblAllowances a LEFT JOIN tblOtherAllowanceDetails o ON o.AllowanceId = a.AllowanceId AND o.EmployeeId = p_EmployeeId AND o.MonthName = p_MonthName
  ORDER BY a.AllowanceName;
END//
-- a pay head of a designation (SalaryHeadId 0: new, taking the lowest free id as it reaches the DAL as TinyInt)
DROP PROCEDURE IF EXISTS uspInsertUpdateSalaryHead//
CREATE PROCEDURE uspInsertUpdateSalaryHead(IN p_SalaryHeadId INT, IN p_SalaryHead VARCHAR(50), IN p_Amount DOUBLE, IN p_DesignationId INT)
BEGIN
  IF IFNULL(p_SalaryHeadId, 0) > 0 THEN
    UPDATE tblSalaryHeads SET SalaryHead = p_SalaryHead, Amount = IFNULL(p_Amount, 0), DesignationId = p_DesignationId WHERE SalaryHeadId = p_SalaryHeadId;
  ELSE
    INSERT INTO tblSalaryHeads (SalaryHeadId, SalaryHead, Amount, DesignationId) SELECT IFNULL(MIN(t.Id + 1), 1), p_SalaryHead, IFNULL(p_Amount, 0), p_DesignationId
      FROM (SELECT 0 Id UNION ALL SELECT SalaryHeadId FROM tblSalaryHeads) t WHERE NOT EXISTS (SELECT 1 FROM tblSalaryHeads u WHERE u.SalaryHeadId = t.Id + 1);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateLoan//
CREATE PROCEDURE uspInsertUpdateLoan(IN p_LoanId INT, IN p_EmployeeId INT, IN p_LoanAmount INT, IN p_InterestRate DOUBLE, IN p_LoanDate VARCHAR(11),
  IN p_LoanPurpose VARCHAR(50), IN p_EMI INT, IN p_RecoveryFrom VARCHAR(5), IN p_NoOfEMIs INT)
BEGIN
  IF IFNULL(p_LoanId, 0) = 0 THEN
    INSERT INTO tblLoans (EmployeeId, LoanAmount, InterestRate, LoanDate, LoanPurpose, EMI, RecoveryFrom, NoOfEMIs)
      VALUES (p_EmployeeId, p_LoanAmount, IFNULL(p_InterestRate, 0), ufnLenientDate(p_LoanDate), p_LoanPurpose, IFNULL(p_EMI, 0), p_RecoveryFrom, IFNULL(p_NoOfEMIs, 0));
  ELSE
    UPDATE tblLoans SET EmployeeId = p_EmployeeId, LoanAmount = p_LoanAmount, InterestRate = IFNULL(p_InterestRate, 0), LoanDate = ufnLenientDate(p_LoanDate),
      LoanPurpose = p_LoanPurpose, EMI = IFNULL(p_EMI, 0), RecoveryFrom = p_RecoveryFrom, NoOfEMIs = IFNULL(p_NoOfEMIs, 0) WHERE LoanId = p_LoanId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLoans//
CREATE PROCEDURE uspGetLoans(IN p_EmployeeId INT)
BEGIN
  SELECT l.LoanId, l.EmployeeId, e.EmployeeCode, e.EmployeeName, l.LoanAmount, l.InterestRate, DATE_FORMAT(l.LoanDate, '%d-%b-%Y') LoanDate, l.LoanPurpose, l.EMI,
    l.RecoveryFrom, l.NoOfEMIs
  FROM tblLoans l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId WHERE IFNULL(p_EmployeeId, 0) = 0 OR l.EmployeeId = p_EmployeeId ORDER BY l.LoanDate DESC, l.LoanId DESC;
END//
-- the loan, then its instalments (month, EMI, balance after it) counted from RecoveryFrom (e.g. Jan24) or the month after the loan
DROP PROCEDURE IF EXISTS uspGetLoanDetails//
CREATE PROCEDURE uspGetLoanDetails(IN p_LoanId INT)
BEGIN
  DECLARE v_Start DATE;
  SELECT l.LoanId, l.EmployeeId, e.EmployeeCode, e.EmployeeName, l.LoanAmount, l.InterestRate, DATE_FORMAT(l.LoanDate, '%d-%b-%Y') LoanDate, l.LoanPurpose, l.EMI,
    l.RecoveryFrom, l.NoOfEMIs, l.LoanAmount + ROUND(l.LoanAmount * l.InterestRate / 100) TotalPayable
  FROM tblLoans l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId WHERE l.LoanId = p_LoanId;
  SELECT IFNULL(STR_TO_DATE(CONCAT('01', RecoveryFrom), '%d%b%y'), DATE_ADD(DATE_FORMAT(IFNULL(LoanDate, CURDATE()), '%Y-%m-01'), INTERVAL 1 MONTH))
    INTO v_Start FROM tblLoans WHERE LoanId = p_LoanId;
  WITH RECURSIVE n (InstallmentNo) AS (SELECT 1 UNION ALL SELECT InstallmentNo + 1 FROM n WHERE InstallmentNo < 600)
  SELECT n.InstallmentNo, DATE_FORMAT(DATE_ADD(v_Start, INTERVAL n.InstallmentNo - 1 MONTH), '%b%y') MonthName,
    LEAST(l.EMI, l.LoanAmount + ROUND(l.LoanAmount * l.InterestRate / 100) - l.EMI * (n.InstallmentNo - 1)) EMI,
    GREATEST(0, l.LoanAmount + ROUND(l.LoanAmount * l.InterestRate / 100) - l.EMI * n.InstallmentNo) Balance
  FROM tblLoans l JOIN n ON n.InstallmentNo <= l.NoOfEMIs WHERE l.LoanId = p_LoanId AND l.EMI > 0
    AND l.EMI * (n.InstallmentNo - 1) < l.LoanAmount + ROUND(l.LoanAmount * l.InterestRate / 100)
  ORDER BY n.InstallmentNo;
END//
-- one rule a designation (DesignationId 0: the rule for the whole type T/N); a new rule takes the lowest free id (TinyInt)
DROP PROCEDURE IF EXISTS uspInsertUpdateLeaveRules//
CREATE PROCEDURE uspInsertUpdateLeaveRules(IN p_LeaveId INT, IN p_Permissions INT, IN p_CasualLeaves INT, IN p_EarnedLeaves INT, IN p_MedicalLeaves INT,
  IN p_DesignationId INT, IN p_DesignationType CHAR(1))
BEGIN
  IF IFNULL(p_LeaveId, 0) > 0 THEN
    UPDATE tblLeaveRules SET Permissions = IFNULL(p_Permissions, 0), CasualLeaves = IFNULL(p_CasualLeaves, 0), EarnedLeaves = IFNULL(p_EarnedLeaves, 0),
      MedicalLeaves = IFNULL(p_MedicalLeaves, 0), DesigId = NULLIF(p_DesignationId, 0), DesigType = p_DesignationType WHERE LeaveId = p_LeaveId;
  ELSE
    INSERT INTO tblLeaveRules (LeaveId, DesigId, DesigType, CasualLeaves, EarnedLeaves, MedicalLeaves, Permissions)
      SELECT IFNULL(MIN(t.Id + 1), 1), NULLIF(p_DesignationId, 0), p_DesignationType, IFNULL(p_CasualLeaves, 0), IFNULL(p_EarnedLeaves, 0), IFNULL(p_MedicalLeaves, 0), IFNULL(p_Permissions, 0)
      FROM (SELECT 0 Id UNION ALL SELECT LeaveId FROM tblLeaveRules) t WHERE NOT EXISTS (SELECT 1 FROM tblLeaveRules u WHERE u.LeaveId = t.Id + 1);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLeaveRules//
CREATE PROCEDURE uspGetLeaveRules(IN p_DesigType CHAR(1), IN p_DesigId INT)
BEGIN
  SELECT r.LeaveId, r.DesigId, IFNULL(g.Designation, 'All') Designation, r.DesigType, r.CasualLeaves, r.EarnedLeaves, r.MedicalLeaves, r.Permissions
  FROM tblLeaveRules r LEFT JOIN tblDesignations g ON g.DesignationId = r.DesigId
  WHERE (p_DesigType IS NULL OR r.DesigType = p_DesigType) AND (p_DesigId IS NULL OR r.DesigId = p_DesigId) ORDER BY Designation;
END//
-- LeaveType C casual, E earned, M medical (days this year), P permissions (this month); ActualLeaves from the designation's rule
-- (else the type's), UsedLeaves what the employee took; the rows are those leaves
DROP PROCEDURE IF EXISTS uspGetEmployeeLeaves//
CREATE PROCEDURE uspGetEmployeeLeaves(IN p_LeaveType CHAR(1), IN p_EmployeeId INT, IN p_DesignationId INT, OUT p_ActualLeaves INT, OUT p_UsedLeaves INT)
BEGIN
  DECLARE v_Type CHAR(1);
  DECLARE v_Desig INT;
  SELECT e.EmployeeType, IFNULL(NULLIF(p_DesignationId, 0), e.DesignationId) INTO v_Type, v_Desig FROM tblEmployees e WHERE e.EmployeeId = p_EmployeeId;
  SELECT CASE p_LeaveType WHEN 'C' THEN r.CasualLeaves WHEN 'E' THEN r.EarnedLeaves WHEN 'M' THEN r.MedicalLeaves ELSE r.Permissions END INTO p_ActualLeaves
    FROM tblLeaveRules r WHERE r.DesigId = v_Desig OR (r.DesigId IS NULL AND r.DesigType = v_Type) ORDER BY r.DesigId IS NULL LIMIT 1;
  SET p_ActualLeaves = IFNULL(p_ActualLeaves, 0);
  IF p_LeaveType = 'P' THEN
    SELECT COUNT(*) INTO p_UsedLeaves FROM tblEmployeeLeaves WHERE EmployeeId = p_EmployeeId AND LeaveType = 'P'
      AND DATE_FORMAT(PermissionDate, '%Y%m') = DATE_FORMAT(CURDATE(), '%Y%m');
  ELSE
    SELECT IFNULL(SUM(DATEDIFF(LeaveTo, LeaveFrom) + 1), 0) INTO p_UsedLeaves FROM tblEmployeeLeaves WHERE EmployeeId = p_EmployeeId AND LeaveType = p_LeaveType
      AND YEAR(LeaveFrom) = YEAR(CURDATE());
  END IF;
  SELECT LeaveId, EmployeeId, LeaveType, DATE_FORMAT(LeaveFrom, '%d-%b-%Y') LeaveFrom, DATE_FORMAT(LeaveTo, '%d-%b-%Y') LeaveTo,
    IF(LeaveType = 'P', 0, DATEDIFF(LeaveTo, LeaveFrom) + 1) NoOfDays, DATE_FORMAT(PermissionDate, '%d-%b-%Y') PermissionDate, PermissionTime
  FROM tblEmployeeLeaves WHERE EmployeeId = p_EmployeeId AND LeaveType = p_LeaveType
    AND YEAR(IFNULL(LeaveFrom, PermissionDate)) = YEAR(CURDATE()) ORDER BY IFNULL(LeaveFrom, PermissionDate);
END//
-- a leave (LeaveFrom..LeaveTo) or, for LeaveType P, a permission of PermissionTime minutes on PermissionDate; overlapping leaves are refused
DROP PROCEDURE IF EXISTS uspInsertUpdateEmployeeLeave//
CREATE PROCEDURE uspInsertUpdateEmployeeLeave(IN p_LeaveId INT, IN p_EmployeeId INT, IN p_LeaveType CHAR(1), IN p_LeaveFrom VARCHAR(11), IN p_LeaveTo VARCHAR(11),
  IN p_PermissionDate VARCHAR(11), IN p_PermissionTime INT, IN p_HalfDayOn VARCHAR(11))
BEGIN
  DECLARE v_From DATE DEFAULT ufnLenientDate(p_LeaveFrom);
  DECLARE v_To DATE DEFAULT IFNULL(ufnLenientDate(p_LeaveTo), ufnLenientDate(p_LeaveFrom));
  IF p_LeaveType <> 'P' AND (v_From IS NULL OR v_To < v_From) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid leave dates';
  END IF;
  IF p_LeaveType <> 'P' AND EXISTS (SELECT 1 FROM tblEmployeeLeaves WHERE EmployeeId = p_EmployeeId AND LeaveType <> 'P' AND LeaveId <> IFNULL(p_LeaveId, 0)
      AND LeaveFrom <= v_To AND LeaveTo >= v_From) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Leave already applied for these days';
  END IF;
  IF IFNULL(p_LeaveId, 0) = 0 THEN
    INSERT INTO tblEmployeeLeaves (EmployeeId, LeaveType, LeaveFrom, LeaveTo, PermissionDate, PermissionTime, HalfDayOn)
      VALUES (p_EmployeeId, p_LeaveType, IF(p_LeaveType = 'P', NULL, v_From), IF(p_LeaveType = 'P', NULL, v_To), IF(p_LeaveType = 'P', ufnLenientDate(p_PermissionDate), NULL),
        IF(p_LeaveType = 'P', p_PermissionTime, NULL), NULLIF(p_HalfDayOn, ''));
  ELSE
    UPDATE tblEmployeeLeaves SET LeaveType = p_LeaveType, LeaveFrom = IF(p_LeaveType = 'P', NULL, v_From), LeaveTo = IF(p_LeaveType = 'P', NULL, v_To),
      PermissionDate = IF(p_LeaveType = 'P', ufnLenientDate(p_PermissionDate), NULL), PermissionTime = IF(p_LeaveType = 'P', p_PermissionTime, NULL),
      HalfDayOn = NULLIF(p_HalfDayOn, '') WHERE LeaveId = p_LeaveId AND EmployeeId = p_EmployeeId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspSaveCompensationLeave//
CREATE PROCEDURE uspSaveCompensationLeave(IN p_EmployeeId INT, IN p_WorkedOn DATETIME)
BEGIN
  INSERT INTO tblCompensationLeaves (EmployeeId, WorkedOn) VALUES (p_EmployeeId, DATE(p_WorkedOn));
END//
-- WorkedOn as dd/MM/yyyy: DeleteEmployeeCompensationLeave matches it in that form
DROP PROCEDURE IF EXISTS uspGetEmployeeCompLeaves//
CREATE PROCEDURE uspGetEmployeeCompLeaves(IN p_EmployeeId INT)
BEGIN
  SELECT EmployeeId, DATE_FORMAT(WorkedOn, '%d/%m/%Y') WorkedOn, DAYNAME(WorkedOn) WorkedDay, DATE_FORMAT(AvailedOn, '%d/%m/%Y') AvailedOn
  FROM tblCompensationLeaves WHERE EmployeeId = p_EmployeeId ORDER BY tblCompensationLeaves.WorkedOn DESC;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeeInBox//
CREATE PROCEDURE uspGetEmployeeInBox(IN p_EmployeeCode VARCHAR(20))
BEGIN
  SELECT m.MessageId, m.Subject, s.EmployeeName SentBy, DATE_FORMAT(m.MessageDate, '%d-%b-%Y %h:%i %p') MessageDate, r.IsRead
  FROM tblMessageRecipients r JOIN tblEmployees e ON e.EmployeeId = r.EmployeeId JOIN tblMessages m ON m.MessageId = r.MessageId
    JOIN tblEmployees s ON s.EmployeeId = m.EmployeeId
  WHERE e.EmployeeCode = p_EmployeeCode ORDER BY m.MessageDate DESC, m.MessageId DESC;
END//
-- to the listed employees and every working employee of the listed departments (comma separated ids)
DROP PROCEDURE IF EXISTS uspInsertMessages//
CREATE PROCEDURE uspInsertMessages(IN p_EmployeeId INT, IN p_Subject VARCHAR(50), IN p_MessageDesc VARCHAR(1000), IN p_EmployeeIds VARCHAR(200), IN p_DepartmentIds VARCHAR(50))
BEGIN
  DECLARE v_Id INT;
  INSERT INTO tblMessages (EmployeeId, Subject, MessageDesc) VALUES (p_EmployeeId, p_Subject, p_MessageDesc);
  SET v_Id = LAST_INSERT_ID();
  INSERT INTO tblMessageRecipients (MessageId, EmployeeId)
    SELECT v_Id, e.EmployeeId FROM tblEmployees e
    WHERE FIND_IN_SET(e.EmployeeId, REPLACE(IFNULL(p_EmployeeIds, ''), ' ', '')) > 0
       OR (e.Status = 'P' AND FIND_IN_SET(e.DepartmentId, REPLACE(IFNULL(p_DepartmentIds, ''), ' ', '')) > 0);
END//
DROP PROCEDURE IF EXISTS uspDeleteReceiptentMessage//
CREATE PROCEDURE uspDeleteReceiptentMessage(IN p_MessageId VARCHAR(1000), IN p_EmployeeId INT)
BEGIN
  DELETE FROM tblMessageRecipients WHERE EmployeeId = p_EmployeeId AND FIND_IN_SET(MessageId, REPLACE(p_MessageId, ' ', '')) > 0;
END//
-- the message and its recipients; the reader's copy is marked read
DROP PROCEDURE IF EXISTS uspGetMessageDetails//
CREATE PROCEDURE uspGetMessageDetails(IN p_MessageId INT, IN p_EmployeeId INT)
BEGIN
  UPDATE tblMessageRecipients SET IsRead = 1 WHERE MessageId = p_MessageId AND EmployeeId = p_EmployeeId;
  SELECT m.MessageId, m.Subject, m.MessageDesc, m.EmployeeId SenderId, s.EmployeeName SentBy, s.EmployeeCode SenderCode, DATE_FORMAT(m.MessageDate, '%d-%b-%Y %h:%i %p') MessageDate
  FROM tblMessages m JOIN tblEmployees s ON s.EmployeeId = m.EmployeeId WHERE m.MessageId = p_MessageId;
  SELECT r.EmployeeId, e.EmployeeCode, e.EmployeeName, r.IsRead FROM tblMessageRecipients r JOIN tblEmployees e ON e.EmployeeId = r.EmployeeId
  WHERE r.MessageId = p_MessageId ORDER BY e.EmployeeName;
END//
-- a letter/SMS (CorrespondenceType) to the parents of the listed roll numbers, or of the whole class when none is listed
DROP PROCEDURE IF EXISTS uspInsertParentsCorrespondence//
CREATE PROCEDURE uspInsertParentsCorrespondence(IN p_RollNos VARCHAR(800), IN p_CorrespondenceType CHAR(1), IN p_Subject VARCHAR(50), IN p_Content VARCHAR(200),
  IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_ReceiptentType VARCHAR(10))
BEGIN
  INSERT INTO tblParentsCorrespondence (StudentId, CorrespondenceType, Subject, Content, CourseId, BranchId, SemesterId, ReceiptentType)
    SELECT r.StudentId, p_CorrespondenceType, p_Subject, p_Content, r.CId, r.BranchId, r.SemesterId, p_ReceiptentType FROM tblRollNumbers r
    WHERE IF(IFNULL(TRIM(p_RollNos), '') = '', (p_CourseId IS NULL OR r.CId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId)
      AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId), FIND_IN_SET(r.RollNo, REPLACE(REPLACE(p_RollNos, '''', ''), ' ', '')) > 0);
END//
-- by EmployeeCode: a punch now (in if the first today, else out); by EmployeeId: a punch entered by hand at CheckTime of CheckType I/O
DROP PROCEDURE IF EXISTS uspInsertStaffAttendance//
CREATE PROCEDURE uspInsertStaffAttendance(IN p_EmployeeCode VARCHAR(10), IN p_EmployeeId INT, IN p_CheckTime VARCHAR(25), IN p_CheckType CHAR(1))
BEGIN
  DECLARE v_Id INT;
  DECLARE v_Time DATETIME;
  IF p_EmployeeCode IS NOT NULL THEN
    SELECT EmployeeId INTO v_Id FROM tblEmployees WHERE EmployeeCode = p_EmployeeCode;
    IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such employee'; END IF;
    INSERT INTO Checkinout (USERID, CHECKTIME, CHECKTYPE)
      SELECT v_Id, NOW(), IF(EXISTS (SELECT 1 FROM Checkinout WHERE USERID = v_Id AND DATE(CHECKTIME) = CURDATE()), 'O', 'I');
  ELSE
    SET v_Time = ufnDateTime(p_CheckTime);
    IF v_Time IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid attendance time'; END IF;
    INSERT INTO Checkinout (USERID, CHECKTIME, CHECKTYPE) VALUES (p_EmployeeId, v_Time, IFNULL(p_CheckType, 'I'))
      ON DUPLICATE KEY UPDATE CHECKTYPE = VALUES(CHECKTYPE);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateLibrarySubject//
CREATE PROCEDURE uspInsertUpdateLibrarySubject(IN p_Mode CHAR(1), IN p_SubjectId INT, IN p_SubjectName VARCHAR(50), IN p_CallNo VARCHAR(10))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblLibrarySubjects WHERE SubjectId = p_SubjectId;
  ELSEIF p_Mode = 'U' THEN UPDATE tblLibrarySubjects SET SubjectName = p_SubjectName, CallNo = p_CallNo WHERE SubjectId = p_SubjectId;
  ELSE INSERT INTO tblLibrarySubjects (SubjectName, CallNo) VALUES (p_SubjectName, p_CallNo);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLibrarySubjects//
CREATE PROCEDURE uspGetLibrarySubjects()
BEGIN
  SELECT SubjectId, SubjectName, CallNo FROM tblLibrarySubjects ORDER BY SubjectName;
END//
-- 0 tickets of students by course, 1 tickets of staff by designation, 2 lending periods and fines
DROP PROCEDURE IF EXISTS uspGetLibraryRules//
CREATE PROCEDURE uspGetLibraryRules()
BEGIN
  SELECT r.SerialNo, r.CourseId, c.CourseName, r.IssueBooks, r.RefBooks, r.BBBooks, r.WelfareIssueTickets
    FROM tblLibraryRules r JOIN tblCourses c ON c.CourseId = r.CourseId WHERE r.DesignationId = 0 ORDER BY c.CourseName;
  SELECT r.SerialNo, r.DesignationId, g.Designation, r.IssueBooks, r.RefBooks, r.BBBooks, r.WelfareIssueTickets
    FROM tblLibraryRules r JOIN tblDesignations g ON g.DesignationId = r.DesignationId WHERE r.CourseId = 0 ORDER BY g.Designation;
  SELECT NoOfRenewals, LendingPeriod, FinePeriod1, Period1Fine, FinePeriod2, Period2Fine, Period3Fine, ReplacementCharges, BBLendingPeriod, BBFine,
    SWLendingPeriod, SWFine, TSLPeriod, NTSLPeriod, ExcludeSundays FROM tblLibraryFineSettings WHERE Id = 1;
END//
-- Mode I/U/D; a rule is for a course (students) or a designation (staff); SerialNo reaches the DAL as TinyInt
DROP PROCEDURE IF EXISTS uspUpdateLibraryRules//
CREATE PROCEDURE uspUpdateLibraryRules(IN p_SerialNo INT, IN p_IssueBooks INT, IN p_RefBooks INT, IN p_BBBooks INT, IN p_CourseId INT, IN p_DesignationId INT,
  IN p_Mode CHAR(1), IN p_WelfareIssueTickets INT)
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblLibraryRules WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblLibraryRules SET IssueBooks = IFNULL(p_IssueBooks, 0), RefBooks = IFNULL(p_RefBooks, 0), BBBooks = IFNULL(p_BBBooks, 0), CourseId = IFNULL(p_CourseId, 0),
      DesignationId = IFNULL(p_DesignationId, 0), WelfareIssueTickets = IFNULL(p_WelfareIssueTickets, 0) WHERE SerialNo = p_SerialNo;
  ELSE
    INSERT INTO tblLibraryRules (SerialNo, IssueBooks, RefBooks, BBBooks, CourseId, DesignationId, WelfareIssueTickets)
      SELECT IFNULL(MIN(t.Id + 1), 1), IFNULL(p_IssueBooks, 0), IFNULL(p_RefBooks, 0), IFNULL(p_BBBooks, 0), IFNULL(p_CourseId, 0), IFNULL(p_DesignationId, 0), IFNULL(p_WelfareIssueTickets, 0)
      FROM (SELECT 0 Id UNION ALL SELECT SerialNo FROM tblLibraryRules) t WHERE NOT EXISTS (SELECT 1 FROM tblLibraryRules u WHERE u.SerialNo = t.Id + 1);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspUpdateLibraryFines//
CREATE PROCEDURE uspUpdateLibraryFines(IN p_NoOfRenewals INT, IN p_LendingPeriod INT, IN p_FinePeriod1 INT, IN p_Period1Fine INT, IN p_FinePeriod2 INT, IN p_Period2Fine INT,
  IN p_Period3Fine INT, IN p_ReplacementCharges INT, IN p_BBLendingPeriod INT, IN p_BBFine INT, IN p_SWLendingPeriod INT, IN p_SWFine INT, IN p_TSLperiod INT,
  IN p_NTSLPeriod INT, IN p_excludesundays TINYINT(1))
BEGIN
  INSERT INTO tblLibraryFineSettings (Id, NoOfRenewals, LendingPeriod, FinePeriod1, Period1Fine, FinePeriod2, Period2Fine, Period3Fine, ReplacementCharges,
    BBLendingPeriod, BBFine, SWLendingPeriod, SWFine, TSLPeriod, NTSLPeriod, ExcludeSundays)
  VALUES (1, p_NoOfRenewals, p_LendingPeriod, p_FinePeriod1, p_Period1Fine, p_FinePeriod2, p_Period2Fine, p_Period3Fine, p_ReplacementCharges, p_BBLendingPeriod, p_BBFine,
    p_SWLendingPeriod, p_SWFine, p_TSLperiod, p_NTSLPeriod, IFNULL(p_excludesundays, 0))
  ON DUPLICATE KEY UPDATE NoOfRenewals = VALUES(NoOfRenewals), LendingPeriod = VALUES(LendingPeriod), FinePeriod1 = VALUES(FinePeriod1), Period1Fine = VALUES(Period1Fine),
    FinePeriod2 = VALUES(FinePeriod2), Period2Fine = VALUES(Period2Fine), Period3Fine = VALUES(Period3Fine), ReplacementCharges = VALUES(ReplacementCharges),
    BBLendingPeriod = VALUES(BBLendingPeriod), BBFine = VALUES(BBFine), SWLendingPeriod = VALUES(SWLendingPeriod), SWFine = VALUES(SWFine), TSLPeriod = VALUES(TSLPeriod),
    NTSLPeriod = VALUES(NTSLPeriod), ExcludeSundays = VALUES(ExcludeSundays);
END//
DELIMITER ;
