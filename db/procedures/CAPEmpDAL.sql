DELIMITER //
-- dates arrive as text: dd-MMM-yyyy (General.DateConversion), dd/MM/yyyy, yyyy-MM-dd or SQL Server's 'Mon d yyyy'; anything else is NULL
DROP FUNCTION IF EXISTS ufnLenientDate//
CREATE FUNCTION ufnLenientDate(p_Text VARCHAR(40)) RETURNS DATE DETERMINISTIC
BEGIN
  DECLARE s VARCHAR(40) DEFAULT TRIM(IFNULL(p_Text, ''));
  DECLARE d DATE;
  DECLARE EXIT HANDLER FOR SQLEXCEPTION RETURN NULL; -- an impossible day (31-Feb) is NULL, not MariaDB's error
  IF s REGEXP '^[0-9]{1,2}[-/ ][A-Za-z]{3}[-/ ][0-9]{4}' THEN
    SET d = STR_TO_DATE(REPLACE(REPLACE(SUBSTRING_INDEX(REPLACE(s, ' ', '-'), '-', 3), '/', '-'), ' ', '-'), '%d-%b-%Y');
  ELSEIF s REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}' THEN SET d = STR_TO_DATE(REGEXP_SUBSTR(s, '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}'), '%Y-%m-%d');
  ELSEIF s REGEXP '^[0-9]{1,2}[-/.][0-9]{1,2}[-/.][0-9]{4}' THEN
    SET d = STR_TO_DATE(REPLACE(REPLACE(SUBSTRING_INDEX(s, ' ', 1), '/', '-'), '.', '-'), '%d-%m-%Y');
  ELSEIF s REGEXP '^[A-Za-z]{3} +[0-9]{1,2},? +[0-9]{4}' THEN
    SET d = STR_TO_DATE(REPLACE(REGEXP_REPLACE(REGEXP_SUBSTR(s, '^[A-Za-z]{3} +[0-9]{1,2},? +[0-9]{4}'), ' +', ' '), ',', ''), '%b %e %Y');
  END IF;
  RETURN IF(DAY(d) = 0 OR MONTH(d) = 0, NULL, d); -- nor is a day 0 (00-Feb)
END//
-- a date with an optional time after it (hh:mm[:ss] [AM|PM])
DROP FUNCTION IF EXISTS ufnDateTime//
CREATE FUNCTION ufnDateTime(p_Text VARCHAR(40)) RETURNS DATETIME DETERMINISTIC
BEGIN
  DECLARE s VARCHAR(40) DEFAULT TRIM(IFNULL(p_Text, ''));
  DECLARE d DATE DEFAULT ufnLenientDate(s);
  DECLARE t VARCHAR(20) DEFAULT REGEXP_SUBSTR(s, '[0-9]{1,2}:[0-9]{2}(:[0-9]{2})?( *[AaPp][Mm])?$');
  IF d IS NULL THEN RETURN NULL; END IF;
  IF t = '' THEN RETURN d; END IF;
  IF t REGEXP '[AaPp][Mm]$' THEN
    RETURN TIMESTAMP(d, TIME(STR_TO_DATE(REGEXP_REPLACE(t, ' *([AaPp][Mm])$', ' \\1'), IF(t REGEXP ':[0-9]{2}:', '%h:%i:%s %p', '%h:%i %p'))));
  END IF;
  RETURN TIMESTAMP(d, TIME(t));
END//
-- years.months between two dates, as the experience columns keep it (e.g. 2.05)
DROP FUNCTION IF EXISTS ufngetyearmonthday//
CREATE FUNCTION ufngetyearmonthday(p_From DATE, p_To DATE) RETURNS VARCHAR(20) DETERMINISTIC
BEGIN
  DECLARE m INT DEFAULT TIMESTAMPDIFF(MONTH, p_From, p_To);
  RETURN CONCAT(m DIV 12, '.', LPAD(m MOD 12, 2, '0'));
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateEmployee//
CREATE PROCEDURE uspInsertUpdateEmployee(INOUT p_EmployeeId INT, IN p_EmployeeType CHAR(1), IN p_EmpoloyeeName VARCHAR(100), IN p_ShortName VARCHAR(4),
  IN p_DesignationId INT, IN p_DepartmentId INT, IN p_Gender CHAR(1), IN p_DOB VARCHAR(11), IN p_DOJ VARCHAR(11), IN p_CorrespondenceAddress VARCHAR(200),
  IN p_Photo VARCHAR(10), IN p_LandLinePhone VARCHAR(20), IN p_CellPhone VARCHAR(15), IN p_Email VARCHAR(75), IN p_EmployeeCode VARCHAR(20),
  IN p_Certificates VARCHAR(100), IN p_DeviceId VARCHAR(10), IN p_DOM VARCHAR(11), IN p_MartialStatus VARCHAR(1), IN p_BankName VARCHAR(50),
  IN p_BankACno VARCHAR(50), IN p_PFNo VARCHAR(50), IN p_PanNo VARCHAR(50), IN p_AdharCardNo VARCHAR(20), IN p_IFSCCode VARCHAR(20), IN p_RTGSNo VARCHAR(20),
  IN p_shiftid INT)
BEGIN
  IF IFNULL(p_EmployeeId, 0) = 0 THEN
    INSERT INTO tblEmployees (EmployeeCode, EmployeeName, ShortName, EmployeeType, DesignationId, DepartmentId, Gender, DOB, DOJ, CorrespondenceAddress, Photo,
      LandLinePhone, CellPhone, Email, Certificates, DeviceId, MartialStatus, DOM, BankName, BankAcNo, PFNo, PanNo, AdharCardNo, IFSCCode, RTGSNo, ShiftId)
    VALUES (p_EmployeeCode, p_EmpoloyeeName, p_ShortName, IFNULL(p_EmployeeType, 'T'), NULLIF(p_DesignationId, 0), NULLIF(p_DepartmentId, 0), p_Gender,
      ufnLenientDate(p_DOB), ufnLenientDate(p_DOJ), p_CorrespondenceAddress, p_Photo, p_LandLinePhone, p_CellPhone, p_Email, p_Certificates, p_DeviceId, p_MartialStatus,
      ufnLenientDate(p_DOM), p_BankName, p_BankACno, p_PFNo, p_PanNo, p_AdharCardNo, p_IFSCCode, p_RTGSNo, NULLIF(p_shiftid, 0));
    SET p_EmployeeId = LAST_INSERT_ID();
  ELSE
    UPDATE tblEmployees SET EmployeeCode = p_EmployeeCode, EmployeeName = p_EmpoloyeeName, ShortName = p_ShortName, EmployeeType = IFNULL(p_EmployeeType, EmployeeType),
      DesignationId = NULLIF(p_DesignationId, 0), DepartmentId = NULLIF(p_DepartmentId, 0), Gender = p_Gender, DOB = ufnLenientDate(p_DOB), DOJ = ufnLenientDate(p_DOJ),
      CorrespondenceAddress = p_CorrespondenceAddress, Photo = IFNULL(p_Photo, Photo), LandLinePhone = p_LandLinePhone, CellPhone = p_CellPhone, Email = p_Email,
      Certificates = p_Certificates, DeviceId = p_DeviceId, MartialStatus = p_MartialStatus, DOM = ufnLenientDate(p_DOM), BankName = p_BankName, BankAcNo = p_BankACno,
      PFNo = p_PFNo, PanNo = p_PanNo, AdharCardNo = p_AdharCardNo, IFSCCode = p_IFSCCode, RTGSNo = p_RTGSNo, ShiftId = NULLIF(p_shiftid, 0)
    WHERE EmployeeId = p_EmployeeId;
  END IF;
END//
-- degree, school and intermediate; the PG and other qualifications are then bulk-copied afresh, so the old ones go here
DROP PROCEDURE IF EXISTS uspInsertUpdateEmployeeDegreeQualification//
CREATE PROCEDURE uspInsertUpdateEmployeeDegreeQualification(IN p_EmployeeId INT, IN p_DegreeQual VARCHAR(10), IN p_Branch VARCHAR(25), IN p_DegreeYOP INT,
  IN p_DegreePercent DOUBLE, IN p_DegreeRemarks VARCHAR(100), IN p_sscboard VARCHAR(50), IN p_sscyop INT, IN p_sscpercent DOUBLE, IN p_interboard VARCHAR(50),
  IN p_interyop INT, IN p_interpercent DOUBLE)
BEGIN
  INSERT INTO tblEmployeesQualifications (EmployeeId, DegreeQual, Branch, DegreeYOP, DegreePercent, DegreeRemarks, SSCBoard, SSCYOP, SSCPercent, InterBoard, InterYOP, InterPercent)
    VALUES (p_EmployeeId, p_DegreeQual, p_Branch, p_DegreeYOP, p_DegreePercent, p_DegreeRemarks, p_sscboard, p_sscyop, p_sscpercent, p_interboard, p_interyop, p_interpercent)
    ON DUPLICATE KEY UPDATE DegreeQual = VALUES(DegreeQual), Branch = VALUES(Branch), DegreeYOP = VALUES(DegreeYOP), DegreePercent = VALUES(DegreePercent),
      DegreeRemarks = VALUES(DegreeRemarks), SSCBoard = VALUES(SSCBoard), SSCYOP = VALUES(SSCYOP), SSCPercent = VALUES(SSCPercent), InterBoard = VALUES(InterBoard),
      InterYOP = VALUES(InterYOP), InterPercent = VALUES(InterPercent);
  DELETE FROM tblEmployeesPGQualifications WHERE EmployeeId = p_EmployeeId;
  DELETE FROM tblEmployeesOtherQualifications WHERE EmployeeId = p_EmployeeId;
END//
DROP PROCEDURE IF EXISTS uspSaveEmployeeOtherDetails//
CREATE PROCEDURE uspSaveEmployeeOtherDetails(IN p_EmployeeId INT, IN p_Religion VARCHAR(10), IN p_Category INT, IN p_Appointment CHAR(2), IN p_AppointmentType VARCHAR(10),
  IN p_FacultyType VARCHAR(10), IN p_Payscale VARCHAR(20), IN p_SalaryMode VARCHAR(20), IN p_bloodgroup VARCHAR(5), IN p_emergencycontactno VARCHAR(30), IN p_casteid INT)
BEGIN
  UPDATE tblEmployees SET Religion = p_Religion, Category = p_Category, Appointment = p_Appointment, AppointmentType = p_AppointmentType, FacultyType = p_FacultyType,
    PayScale = p_Payscale, SalaryMode = p_SalaryMode, BloodGroup = p_bloodgroup, EmergencyContactNo = p_emergencycontactno, CasteId = NULLIF(p_casteid, 0)
  WHERE EmployeeId = p_EmployeeId;
END//
-- 0 employee, 1 degree/school/inter, 2 PG, 3 other qualifications, 4 experience, 5 other details, 6 family
DROP PROCEDURE IF EXISTS uspGetEmployeeDetails//
CREATE PROCEDURE uspGetEmployeeDetails(IN p_EmployeeCode VARCHAR(20))
BEGIN
  DECLARE v_Id INT;
  SELECT EmployeeId INTO v_Id FROM tblEmployees WHERE EmployeeCode = p_EmployeeCode;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.ShortName, e.EmployeeType, e.DesignationId, g.Designation, e.DepartmentId, d.DepartmentName, e.Gender,
    DATE_FORMAT(e.DOB, '%d-%b-%Y') DOB, DATE_FORMAT(e.DOJ, '%d-%b-%Y') DOJ, e.CorrespondenceAddress, e.Photo, e.LandLinePhone, e.CellPhone, e.Email, e.Certificates,
    e.DeviceId, e.MartialStatus, DATE_FORMAT(e.DOM, '%d-%b-%Y') DOM, e.BankName, e.BankAcNo, e.PFNo, e.PanNo, e.AdharCardNo, e.IFSCCode, e.RTGSNo, e.ShiftId,
    e.Status, DATE_FORMAT(e.ResignDate, '%d-%b-%Y') ResignDate
  FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE e.EmployeeId = v_Id;
  SELECT DegreeQual, Branch, DegreeYOP, DegreePercent, DegreeRemarks, SSCBoard, SSCYOP, SSCPercent, InterBoard, InterYOP, InterPercent
    FROM tblEmployeesQualifications WHERE EmployeeId = v_Id;
  SELECT EmployeeId, Qualification, Specialization, University, YOP, Percentage, Remarks FROM tblEmployeesPGQualifications WHERE EmployeeId = v_Id;
  SELECT EmployeeId, Qualification, Institution, YOP, Remarks FROM tblEmployeesOtherQualifications WHERE EmployeeId = v_Id;
  SELECT EmployeeId, SerialNo, Organization, Designation, DATE_FORMAT(PeriodFrom, '%d-%b-%Y') PeriodFrom, DATE_FORMAT(PeriodTo, '%d-%b-%Y') PeriodTo,
    TeachingExperience, ResearchExperience, IndustryExperience, Remarks FROM tblEmployeesExperience WHERE EmployeeId = v_Id ORDER BY SerialNo;
  SELECT Religion, Category, Appointment, AppointmentType, FacultyType, PayScale, SalaryMode, BloodGroup, EmergencyContactNo, CasteId FROM tblEmployees WHERE EmployeeId = v_Id;
  SELECT EmployeeId, SerialNo, MemberName, Relation, DATE_FORMAT(DOB, '%d-%b-%Y') DOB, Occupation, Phone FROM tblEmployeesFamilyDetails WHERE EmployeeId = v_Id ORDER BY SerialNo;
END//
-- working employees of a type (A or NULL: all); for user creation only those without a log-in yet
DROP PROCEDURE IF EXISTS uspGetEmployeesByType//
CREATE PROCEDURE uspGetEmployeesByType(IN p_EmployeeType CHAR(1), IN p_IsForUserCreation TINYINT(1))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.EmployeeType, e.DesignationId, g.Designation, e.DepartmentId, d.DepartmentName
  FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE e.Status = 'P' AND (IFNULL(p_EmployeeType, 'A') IN ('A', '-', ' ', '') OR e.EmployeeType = p_EmployeeType)
    AND (IFNULL(p_IsForUserCreation, 0) = 0 OR NOT EXISTS (SELECT 1 FROM tblUsers u WHERE u.EmployeeId = e.EmployeeId))
  ORDER BY e.EmployeeName;
END//
-- employees (present only, unless the JNTU format asks for ReportType A all / P present / R resigned);
-- the JNTU list adds emptype (P/R) and the particulars the university's staff list asks for
DROP PROCEDURE IF EXISTS uspGetEmployeesByDepartment//
CREATE PROCEDURE uspGetEmployeesByDepartment(IN p_DepartmentId INT, IN p_DesignationId INT, IN p_EmployeeType CHAR(1), IN p_IsJNTUFormat TINYINT(1), IN p_ReportType CHAR(1))
BEGIN
  IF IFNULL(p_IsJNTUFormat, 0) = 0 THEN
    SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.ShortName, e.EmployeeType, e.DesignationId, g.Designation, e.DepartmentId, d.DepartmentName,
      e.Gender, e.CellPhone, e.Email, DATE_FORMAT(e.DOJ, '%d-%b-%Y') DOJ
    FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    WHERE e.Status = 'P' AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId) AND (p_DesignationId IS NULL OR e.DesignationId = p_DesignationId)
      AND (p_EmployeeType IS NULL OR p_EmployeeType IN ('-', 'A') OR e.EmployeeType = p_EmployeeType)
    ORDER BY IFNULL(g.Hierarchy, 255), e.EmployeeName;
  ELSE
    SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.Status emptype, g.Designation, d.DepartmentName, e.Gender, DATE_FORMAT(e.DOB, '%d-%b-%Y') DOB,
      DATE_FORMAT(e.DOJ, '%d-%b-%Y') DOJ, DATE_FORMAT(e.ResignDate, '%d-%b-%Y') ResignDate, q.DegreeQual, q.Branch, q.DegreeYOP,
      (SELECT GROUP_CONCAT(p.Qualification ORDER BY p.YOP SEPARATOR ', ') FROM tblEmployeesPGQualifications p WHERE p.EmployeeId = e.EmployeeId) PGQualifications,
      e.PanNo, e.AdharCardNo, e.CellPhone, e.Email, e.EmployeeType
    FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
      LEFT JOIN tblEmployeesQualifications q ON q.EmployeeId = e.EmployeeId
    WHERE (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId) AND (p_DesignationId IS NULL OR e.DesignationId = p_DesignationId)
      AND (p_EmployeeType IS NULL OR p_EmployeeType IN ('-', 'A') OR e.EmployeeType = p_EmployeeType)
      AND (p_ReportType IS NULL OR p_ReportType = 'A' OR e.Status = p_ReportType)
    ORDER BY e.Status, IFNULL(g.Hierarchy, 255), e.EmployeeName;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeesByDesignation//
CREATE PROCEDURE uspGetEmployeesByDesignation(IN p_DesignationId INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.DesignationId, g.Designation, e.DepartmentId, d.DepartmentName
  FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE e.Status = 'P' AND (p_DesignationId IS NULL OR e.DesignationId = p_DesignationId) ORDER BY e.EmployeeName;
END//
-- staff of the department the branch belongs to (0: all)
DROP PROCEDURE IF EXISTS uspGetEmployeesByBranch//
CREATE PROCEDURE uspGetEmployeesByBranch(IN p_BranchId INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, g.Designation, e.DepartmentId, d.DepartmentName
  FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE e.Status = 'P' AND (IFNULL(p_BranchId, 0) = 0 OR e.DepartmentId = (SELECT b.DepartmentId FROM tblBranches b WHERE b.BranchId = p_BranchId))
  ORDER BY e.EmployeeName;
END//
-- a day a row: first punch in, last punch out and the hours between, from the attendance log (USERID = EmployeeId)
DROP PROCEDURE IF EXISTS uspGetStaffAttendanceReport//
CREATE PROCEDURE uspGetStaffAttendanceReport(IN p_StaffId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT DATE_FORMAT(DATE(c.CHECKTIME), '%d-%b-%Y') AttendanceDate, DAYNAME(c.CHECKTIME) DayName, DATE_FORMAT(MIN(c.CHECKTIME), '%h:%i %p') InTime,
    IF(COUNT(*) > 1, DATE_FORMAT(MAX(c.CHECKTIME), '%h:%i %p'), '') OutTime, TIME_FORMAT(TIMEDIFF(MAX(c.CHECKTIME), MIN(c.CHECKTIME)), '%H:%i') WorkedHours, COUNT(*) Punches
  FROM Checkinout c WHERE c.USERID = p_StaffId AND DATE(c.CHECKTIME) BETWEEN ufnLenientDate(p_FromDate) AND ufnLenientDate(p_ToDate)
  GROUP BY DATE(c.CHECKTIME), DAYNAME(c.CHECKTIME) ORDER BY DATE(c.CHECKTIME);
END//
-- DeleteMode D removes the employee (refused while referred to); R marks resigned/retired on ResignDate; P takes him back
DROP PROCEDURE IF EXISTS uspDeleteEmployee//
CREATE PROCEDURE uspDeleteEmployee(IN p_EmployeeId INT, IN p_DeleteMode VARCHAR(1), IN p_ResignDate VARCHAR(11))
BEGIN
  IF p_DeleteMode = 'D' THEN
    DELETE FROM tblEmployees WHERE EmployeeId = p_EmployeeId AND EmployeeId > 1;
  ELSE
    UPDATE tblEmployees SET Status = IFNULL(p_DeleteMode, 'R'), ResignDate = IF(IFNULL(p_DeleteMode, 'R') = 'P', NULL, IFNULL(ufnLenientDate(p_ResignDate), CURDATE()))
      WHERE EmployeeId = p_EmployeeId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeeProfile//
CREATE PROCEDURE uspGetEmployeeProfile(IN p_EmpCode VARCHAR(20))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.EmployeeType, g.Designation, d.DepartmentName, e.Gender, DATE_FORMAT(e.DOB, '%d-%b-%Y') DOB,
    DATE_FORMAT(e.DOJ, '%d-%b-%Y') DOJ, e.CorrespondenceAddress, e.Photo, e.CellPhone, e.Email, e.BloodGroup, q.DegreeQual, q.Branch,
    (SELECT GROUP_CONCAT(p.Qualification ORDER BY p.YOP SEPARATOR ', ') FROM tblEmployeesPGQualifications p WHERE p.EmployeeId = e.EmployeeId) PGQualifications,
    (SELECT COUNT(*) FROM tblEmployeesExperience x WHERE x.EmployeeId = e.EmployeeId) ExperienceEntries, e.Status
  FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    LEFT JOIN tblEmployeesQualifications q ON q.EmployeeId = e.EmployeeId
  WHERE e.EmployeeCode = p_EmpCode;
END//
-- a month's pay of the designation's working staff (MonthName as the allowances keep it, e.g. Mar24): 0 each employee with his pay heads,
-- other allowances, standing deductions and net; 1 the designation's pay heads; 2 the allowances and 3 the deductions by employee
DROP PROCEDURE IF EXISTS uspGeneratePaySlipByDesignation//
CREATE PROCEDURE uspGeneratePaySlipByDesignation(IN p_DesignationId INT, IN p_MonthName VARCHAR(5))
BEGIN
  DECLARE v_Heads DECIMAL(18,2) DEFAULT (SELECT IFNULL(SUM(Amount), 0) FROM tblSalaryHeads WHERE DesignationId = p_DesignationId);
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, g.Designation, d.DepartmentName, e.BankName, e.BankAcNo, e.PFNo, p_MonthName MonthName, v_Heads PayHeads,
    (SELECT IFNULL(SUM(o.Amount), 0) FROM tblOtherAllowanceDetails o WHERE o.EmployeeId = e.EmployeeId AND o.MonthName = p_MonthName) Allowances,
    (SELECT IFNULL(SUM(s.Amount), 0) FROM tblSalaryDeductions s WHERE s.EmployeeId = e.EmployeeId) Deductions,
    v_Heads + (SELECT IFNULL(SUM(o.Amount), 0) FROM tblOtherAllowanceDetails o WHERE o.EmployeeId = e.EmployeeId AND o.MonthName = p_MonthName)
      - (SELECT IFNULL(SUM(s.Amount), 0) FROM tblSalaryDeductions s WHERE s.EmployeeId = e.EmployeeId) NetPay
  FROM tblEmployees e JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE e.DesignationId = p_DesignationId AND e.Status = 'P' ORDER BY e.EmployeeName;
  SELECT SalaryHeadId, SalaryHead, Amount FROM tblSalaryHeads WHERE DesignationId = p_DesignationId ORDER BY SalaryHeadId;
  SELECT o.EmployeeId, a.AllowanceName, o.Amount FROM tblOtherAllowanceDetails o JOIN tblAllowances a ON a.AllowanceId = o.AllowanceId
    JOIN tblEmployees e ON e.EmployeeId = o.EmployeeId WHERE e.DesignationId = p_DesignationId AND e.Status = 'P' AND o.MonthName = p_MonthName ORDER BY o.EmployeeId, a.AllowanceName;
  SELECT s.EmployeeId, h.DeductionHead, s.Amount FROM tblSalaryDeductions s JOIN tblDeductionHeads h ON h.DeductionId = s.DeductionId
    JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId WHERE e.DesignationId = p_DesignationId AND e.Status = 'P' ORDER BY s.EmployeeId, h.DeductionHead;
END//
DELIMITER ;
