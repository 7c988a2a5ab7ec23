DELIMITER //
-- T0 employees, T1 their days (CheckDate dd/MM/yyyy, first and last punch), T2 leaves, T3 holidays
DROP PROCEDURE IF EXISTS uspGetStaffAttendanceMuster//
CREATE PROCEDURE uspGetStaffAttendanceMuster(IN p_EmployeeId INT, IN p_DepartmentId INT, IN p_EmpType VARCHAR(1), IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  DECLARE v_f DATE DEFAULT STR_TO_DATE(p_FromDate, '%d-%b-%Y');
  DECLARE v_t DATE DEFAULT STR_TO_DATE(p_ToDate, '%d-%b-%Y');
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.EmployeeType, e.DepartmentId, d.DepartmentName FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    WHERE e.Status = 'P' AND (p_EmployeeId IS NULL OR e.EmployeeId = p_EmployeeId) AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId)
      AND (p_EmpType IS NULL OR e.EmployeeType = p_EmpType) ORDER BY d.DepartmentName, e.EmployeeCode;
  SELECT c.USERID EmployeeId, DATE_FORMAT(DATE(c.CHECKTIME), '%d/%m/%Y') CheckDate, DATE_FORMAT(MIN(c.CHECKTIME), '%H:%i') InTime, DATE_FORMAT(MAX(c.CHECKTIME), '%H:%i') OutTime
    FROM Checkinout c JOIN tblEmployees e ON e.EmployeeId = c.USERID WHERE DATE(c.CHECKTIME) BETWEEN v_f AND v_t AND (p_EmployeeId IS NULL OR e.EmployeeId = p_EmployeeId)
      AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId) AND (p_EmpType IS NULL OR e.EmployeeType = p_EmpType) GROUP BY c.USERID, DATE(c.CHECKTIME);
  SELECT l.EmployeeId, t.LSName LeaveType, l.FromDate LeaveFrom, l.ToDate LeaveTo FROM tblLeaveRequests l JOIN tblLeaveTypes t ON t.LId = l.LeaveId
    WHERE l.Status NOT IN ('Cancelled', 'Rejected') AND l.FromDate <= v_t AND l.ToDate >= v_f AND (p_EmployeeId IS NULL OR l.EmployeeId = p_EmployeeId);
  SELECT HolidayName, HolidayDate, DATE_ADD(HolidayDate, INTERVAL NoOfDays - 1 DAY) ToDate FROM tblHolidays WHERE HolidayDate <= v_t AND DATE_ADD(HolidayDate, INTERVAL NoOfDays - 1 DAY) >= v_f;
END//
-- SearchBy T title, A author, C accession number
DROP PROCEDURE IF EXISTS uspBookSearchNew//
CREATE PROCEDURE uspBookSearchNew(IN p_SearchBy CHAR(1), IN p_SearchWord VARCHAR(50))
BEGIN
  SELECT n.AccNo, b.SlNo, t.TitleId, t.Title, a.AuthorId, a.AuthorName, n.BookStatus, n.IssueStatus FROM tblLibraryAccNumbers n JOIN tblLibraryBooks b ON b.SlNo = n.SlNo
    JOIN tblLibraryBookTitles t ON t.TitleId = b.TitleId LEFT JOIN tblLibraryBookAuthor a ON a.AuthorId = b.AuthorId
    WHERE CASE p_SearchBy WHEN 'A' THEN a.AuthorName WHEN 'C' THEN n.AccNo ELSE t.Title END LIKE CONCAT('%', p_SearchWord, '%') ORDER BY t.Title, n.AccNumber;
END//
DROP PROCEDURE IF EXISTS UspSaveBookReservation//
CREATE PROCEDURE UspSaveBookReservation(IN p_Mode CHAR(1), IN p_RollNo VARCHAR(15), IN p_EmployeeId INT, IN p_TitleId INT, IN p_AuthorId INT, IN p_Remarks VARCHAR(200), IN p_SlNo INT)
BEGIN
  IF p_Mode = 'I' THEN
    IF EXISTS (SELECT 1 FROM tblBookReservations WHERE TitleId = p_TitleId AND (RollNo = p_RollNo OR EmployeeId = p_EmployeeId)) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1062, MESSAGE_TEXT = 'Duplicate entry: book already reserved';
    END IF;
    INSERT INTO tblBookReservations (RollNo, EmployeeId, TitleId, AuthorId) VALUES (p_RollNo, p_EmployeeId, p_TitleId, NULLIF(p_AuthorId, 0));
  ELSEIF p_Mode = 'U' THEN UPDATE tblBookReservations SET Remarks = p_Remarks WHERE SlNo = p_SlNo;
  ELSE DELETE FROM tblBookReservations WHERE SlNo = p_SlNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS UspGetBookReservations//
CREATE PROCEDURE UspGetBookReservations()
BEGIN
  SELECT r.SlNo, r.RollNo, r.EmployeeId, IFNULL(s.StudentName, e.EmployeeName) Name, r.TitleId, t.Title, r.AuthorId, a.AuthorName, DATE_FORMAT(r.ReservedOn, '%d-%b-%Y') ReservedOn, r.Remarks
    FROM tblBookReservations r JOIN tblLibraryBookTitles t ON t.TitleId = r.TitleId LEFT JOIN tblLibraryBookAuthor a ON a.AuthorId = r.AuthorId
    LEFT JOIN tblRollNumbers s ON s.RollNo = r.RollNo LEFT JOIN tblEmployees e ON e.EmployeeId = r.EmployeeId ORDER BY r.ReservedOn;
END//
DROP PROCEDURE IF EXISTS uspGetBookIssueDetails//
CREATE PROCEDURE uspGetBookIssueDetails(IN p_AccNo VARCHAR(10))
BEGIN
  SELECT n.AccNo, t.Title, n.BookStatus, n.IssueStatus, i.IssueId, i.StudentId, r.RollNo, r.StudentName, i.EmployeeId, e.EmployeeName, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI,
    DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate FROM tblLibraryAccNumbers n JOIN tblLibraryBooks b ON b.SlNo = n.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = b.TitleId
    LEFT JOIN tblLibraryIssues i ON i.AccNo = n.AccNo AND i.Status = 'I' LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
    WHERE n.AccNo = p_AccNo;
END//
DROP PROCEDURE IF EXISTS uspBillClearing2//
CREATE PROCEDURE uspBillClearing2(IN p_BillType CHAR(1), IN p_recid INT, IN p_bal INT, IN p_PayMethod CHAR(2), IN p_BankId VARCHAR(50), IN p_DDNo VARCHAR(20), IN p_Branch VARCHAR(50), IN p_DDDate VARCHAR(11))
BEGIN
  UPDATE tblBills SET Balance = GREATEST(p_bal, 0), Cleared = (p_bal <= 0), ClearedDate = IF(p_bal <= 0, CURDATE(), NULL), PayMethod = p_PayMethod, BankId = p_BankId, DDNo = p_DDNo,
    DDBranch = p_Branch, DDDate = p_DDDate WHERE BillId = p_recid AND BillType = p_BillType;
END//
-- employees of a department and type with their leaves a year by leave type (LId columns)
DROP PROCEDURE IF EXISTS uspGetEmployeesLeaveRules//
CREATE PROCEDURE uspGetEmployeesLeaveRules(IN p_DepartmentId INT, IN p_EmployeeType CHAR(1))
BEGIN
  SELECT LId, LName, LSName FROM tblLeaveTypes ORDER BY LId;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, r.LId, r.NoOfLeaves FROM tblEmployees e LEFT JOIN tblLeaveRulesNew r ON r.EmployeeId = e.EmployeeId
    WHERE e.Status = 'P' AND (p_DepartmentId IS NULL OR p_DepartmentId = 0 OR e.DepartmentId = p_DepartmentId) AND (p_EmployeeType IS NULL OR p_EmployeeType IN ('A', '-') OR e.EmployeeType = p_EmployeeType)
    ORDER BY e.EmployeeCode, r.LId;
END//
-- T0 leave types (LId, LName), T1 opening (OL) and used (UL) leaves a type, T2 leaves taken (LeaveId = type, LFrom, LTo, NoOfDays);
-- with LId: that type's leaves, OpenLeaves/UsedLeaves; with LeaveType/Month/Year: tblEmployeeLeaves of that month
DROP PROCEDURE IF EXISTS uspGetEmployeeLeavesNew//
CREATE PROCEDURE uspGetEmployeeLeavesNew(IN p_EmployeeId INT, OUT p_AvailLeaves INT, INOUT p_UsedLeaves DOUBLE, IN p_LeaveType CHAR(1), IN p_Month INT, IN p_Year INT,
  IN p_LId INT, OUT p_OpenLeaves DOUBLE, IN p_applyingyear INT)
BEGIN
  DECLARE v_y INT DEFAULT IFNULL(NULLIF(p_applyingyear, 0), IFNULL((SELECT MAX(AcademicYear) FROM tblstaffopeningleaves WHERE EmployeeId = p_EmployeeId), YEAR(CURDATE())));
  IF p_LeaveType IS NOT NULL THEN
    SELECT LeaveId, LeaveType, DATE_FORMAT(LeaveFrom, '%d-%b-%Y') LeaveFrom, DATE_FORMAT(LeaveTo, '%d-%b-%Y') LeaveTo, DATE_FORMAT(PermissionDate, '%d-%b-%Y') PermissionDate, PermissionTime, HalfDayOn
      FROM tblEmployeeLeaves WHERE EmployeeId = p_EmployeeId AND LeaveType = p_LeaveType
        AND ((MONTH(IFNULL(LeaveFrom, PermissionDate)) = p_Month AND YEAR(IFNULL(LeaveFrom, PermissionDate)) = p_Year) OR p_Month IS NULL OR p_Month = 0) ORDER BY IFNULL(LeaveFrom, PermissionDate);
  ELSEIF p_LId IS NOT NULL THEN
    SELECT IFNULL(SUM(OpeningLeaves), 0) INTO p_OpenLeaves FROM tblstaffopeningleaves WHERE EmployeeId = p_EmployeeId AND LId = p_LId AND AcademicYear = v_y;
    SELECT IFNULL(SUM(CASE WHEN FN = 'Y' OR AN = 'Y' THEN 0.5 ELSE DATEDIFF(ToDate, FromDate) + 1 END), 0) INTO p_UsedLeaves FROM tblLeaveRequests
      WHERE EmployeeId = p_EmployeeId AND LeaveId = p_LId AND YEAR(FromDate) = v_y AND Status NOT IN ('Cancelled', 'Rejected');
    SELECT SlNo, LeaveId, DATE_FORMAT(FromDate, '%d-%b-%Y') LFrom, DATE_FORMAT(ToDate, '%d-%b-%Y') LTo, Status, Reason FROM tblLeaveRequests
      WHERE EmployeeId = p_EmployeeId AND LeaveId = p_LId AND YEAR(FromDate) = v_y ORDER BY FromDate;
  ELSE
    SELECT LId, LName, LSName FROM tblLeaveTypes ORDER BY LId;
    SELECT t.LId, t.LName, IFNULL(o.OpeningLeaves, 0) OL, IFNULL(u.Used, 0) UL FROM tblLeaveTypes t
      LEFT JOIN tblstaffopeningleaves o ON o.LId = t.LId AND o.EmployeeId = p_EmployeeId AND o.AcademicYear = v_y
      LEFT JOIN (SELECT LeaveId, SUM(CASE WHEN FN = 'Y' OR AN = 'Y' THEN 0.5 ELSE DATEDIFF(ToDate, FromDate) + 1 END) Used FROM tblLeaveRequests
        WHERE EmployeeId = p_EmployeeId AND YEAR(FromDate) = v_y AND Status NOT IN ('Cancelled', 'Rejected') GROUP BY LeaveId) u ON u.LeaveId = t.LId
      WHERE o.LId IS NOT NULL OR u.LeaveId IS NOT NULL ORDER BY t.LId;
    SELECT SlNo, LeaveId, DATE_FORMAT(FromDate, '%d-%b-%Y') LFrom, DATE_FORMAT(ToDate, '%d-%b-%Y') LTo,
      CASE WHEN FN = 'Y' OR AN = 'Y' THEN 0.5 ELSE DATEDIFF(ToDate, FromDate) + 1 END NoOfDays FROM tblLeaveRequests
      WHERE EmployeeId = p_EmployeeId AND YEAR(FromDate) = v_y AND Status NOT IN ('Cancelled', 'Rejected') ORDER BY FromDate;
    SELECT IFNULL(ROUND(SUM(OpeningLeaves)), 0) INTO p_AvailLeaves FROM tblstaffopeningleaves WHERE EmployeeId = p_EmployeeId AND AcademicYear = v_y;
    SELECT IFNULL(SUM(CASE WHEN FN = 'Y' OR AN = 'Y' THEN 0.5 ELSE DATEDIFF(ToDate, FromDate) + 1 END), 0) INTO p_UsedLeaves FROM tblLeaveRequests
      WHERE EmployeeId = p_EmployeeId AND YEAR(FromDate) = v_y AND Status NOT IN ('Cancelled', 'Rejected');
    SET p_UsedLeaves = ROUND(p_UsedLeaves);
  END IF;
END//
-- a leave application (tblLeaveRequests): LId its type; Slno INOUT; IsHalfDay F forenoon / A afternoon; maxsubstituteid gives the next tblSubstituteFaculty ID;
-- from GetEmployeeLeaves' page (no LId): LeaveId is the application, IsDelete removes it
DROP PROCEDURE IF EXISTS uspInsertUpdateEmployeeLeaveNew//
CREATE PROCEDURE uspInsertUpdateEmployeeLeaveNew(INOUT p_Slno INT, IN p_LId INT, IN p_LeaveId INT, IN p_EmployeeId INT, IN p_LeaveFrom VARCHAR(11), IN p_LeaveTo VARCHAR(11),
  IN p_IsHalfDay VARCHAR(1), IN p_leavestatus CHAR(1), INOUT p_maxsubstituteid INT, IN p_leavereason VARCHAR(500), IN p_isnoclasswork TINYINT(1), IN p_fileextension VARCHAR(10),
  IN p_IsDelete TINYINT(1))
BEGIN
  DECLARE v_f DATE DEFAULT STR_TO_DATE(p_LeaveFrom, '%d-%b-%Y');
  DECLARE v_t DATE DEFAULT IFNULL(STR_TO_DATE(p_LeaveTo, '%d-%b-%Y'), STR_TO_DATE(p_LeaveFrom, '%d-%b-%Y'));
  DECLARE v_s VARCHAR(20) DEFAULT CASE p_leavestatus WHEN 'A' THEN 'Approved' WHEN 'C' THEN 'Cancelled' WHEN 'R' THEN 'Rejected' ELSE 'Pending' END;
  SET p_Slno = IFNULL(NULLIF(p_Slno, 0), NULLIF(p_LeaveId, 0));
  IF p_IsDelete = 1 THEN
    DELETE FROM tblLeaveRequests WHERE SlNo = p_Slno;
  ELSE
    IF v_f IS NULL OR v_t < v_f THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid leave dates'; END IF;
    IF EXISTS (SELECT 1 FROM tblLeaveRequests WHERE EmployeeId = p_EmployeeId AND SlNo <> IFNULL(p_Slno, 0) AND Status NOT IN ('Cancelled', 'Rejected') AND FromDate <= v_t AND ToDate >= v_f) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1062, MESSAGE_TEXT = 'Duplicate entry: leave already applied for these dates';
    END IF;
    IF p_Slno IS NULL THEN
      INSERT INTO tblLeaveRequests (EmployeeId, LeaveId, FromDate, ToDate, FN, AN, Reason, Attachments, Status)
        VALUES (p_EmployeeId, IFNULL(p_LId, (SELECT MIN(LId) FROM tblLeaveTypes)), v_f, v_t, IF(p_IsHalfDay = 'F', 'Y', NULL), IF(p_IsHalfDay = 'A', 'Y', NULL), p_leavereason, NULLIF(p_fileextension, ''), v_s);
      SET p_Slno = LAST_INSERT_ID();
    ELSE
      UPDATE tblLeaveRequests SET LeaveId = IFNULL(p_LId, LeaveId), FromDate = v_f, ToDate = v_t, FN = IF(p_IsHalfDay = 'F', 'Y', NULL), AN = IF(p_IsHalfDay = 'A', 'Y', NULL),
        Reason = IFNULL(p_leavereason, Reason), Attachments = IFNULL(NULLIF(p_fileextension, ''), Attachments), Status = IF(p_leavestatus IS NULL, Status, v_s) WHERE SlNo = p_Slno;
    END IF;
    SET p_maxsubstituteid = (SELECT IFNULL(MAX(ID), 0) + 1 FROM tblSubstituteFaculty);
  END IF;
END//
-- M/yyyy: the month's applications; T0 leaves by employee (Preview given: approved only), T1 leave types
DROP PROCEDURE IF EXISTS uspGetEmployeeLeavesall//
CREATE PROCEDURE uspGetEmployeeLeavesall(IN p_Month INT, IN p_Year INT, IN p_Preview VARCHAR(1))
BEGIN
  SELECT l.SlNo, l.EmployeeId, e.EmployeeCode, e.EmployeeName, l.LeaveId, t.LSName, DATE_FORMAT(l.FromDate, '%d-%b-%Y') LeaveFrom, DATE_FORMAT(l.ToDate, '%d-%b-%Y') LeaveTo,
    CASE WHEN l.FN = 'Y' OR l.AN = 'Y' THEN 0.5 ELSE DATEDIFF(l.ToDate, l.FromDate) + 1 END NoOfDays, l.Status
    FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId JOIN tblLeaveTypes t ON t.LId = l.LeaveId
    WHERE MONTH(l.FromDate) = p_Month AND YEAR(l.FromDate) = p_Year AND l.Status NOT IN ('Cancelled', 'Rejected') AND (p_Preview IS NULL OR l.Status = 'Approved') ORDER BY e.EmployeeCode, l.FromDate;
  SELECT LId, LName, LSName FROM tblLeaveTypes ORDER BY LId;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeeLeavesByMonthYear//
CREATE PROCEDURE uspGetEmployeeLeavesByMonthYear(IN p_Month INT, IN p_Year INT)
BEGIN
  SELECT l.EmployeeId, e.EmployeeCode, e.EmployeeName, l.LeaveType, DATE_FORMAT(l.LeaveFrom, '%d-%b-%Y') LeaveFrom, DATE_FORMAT(l.LeaveTo, '%d-%b-%Y') LeaveTo,
    DATE_FORMAT(l.PermissionDate, '%d-%b-%Y') PermissionDate, l.PermissionTime, l.HalfDayOn FROM tblEmployeeLeaves l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE MONTH(IFNULL(l.LeaveFrom, l.PermissionDate)) = p_Month AND YEAR(IFNULL(l.LeaveFrom, l.PermissionDate)) = p_Year ORDER BY e.EmployeeCode, IFNULL(l.LeaveFrom, l.PermissionDate);
END//
DROP PROCEDURE IF EXISTS uspGetPayslipHeads//
CREATE PROCEDURE uspGetPayslipHeads()
BEGIN
  SELECT SalHeadId, SalHeadName, IsAmtOrPercent FROM tblSalaryHeadsMaster ORDER BY SalHeadId;
  SELECT DeductionId, DeductionHead, IsAmtOrPercent FROM tblDeductionHeads ORDER BY DeductionId;
END//
DROP PROCEDURE IF EXISTS UspGetPayslipHeadAmount//
CREATE PROCEDURE UspGetPayslipHeadAmount()
BEGIN
  SELECT s.EmployeeId, e.EmployeeCode, s.SalaryHeadId, h.SalaryHead, s.Amount FROM tblEmployeeSalary s JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId
    LEFT JOIN tblSalaryHeads h ON h.SalaryHeadId = s.SalaryHeadId ORDER BY e.EmployeeCode, s.SalaryHeadId;
  SELECT d.EmployeeId, e.EmployeeCode, d.DeductionId, h.DeductionHead, d.Amount FROM tblEmployeeSalaryDeductions d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId
    JOIN tblDeductionHeads h ON h.DeductionId = d.DeductionId ORDER BY e.EmployeeCode, d.DeductionId;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeesByDesig//
CREATE PROCEDURE uspGetEmployeesByDesig(IN p_DesigId INT)
BEGIN
  SELECT EmployeeId, EmployeeCode, EmployeeName, DepartmentId FROM tblEmployees WHERE DesignationId = p_DesigId AND Status = 'P' ORDER BY EmployeeCode;
END//
-- T0 the designation's heads, T1 its employees, T2 their amounts a head
DROP PROCEDURE IF EXISTS uspGetSalaryHeads//
CREATE PROCEDURE uspGetSalaryHeads(IN p_DesignationId INT)
BEGIN
  SELECT SalaryHeadId, SalaryHead, Amount, DesignationId FROM tblSalaryHeads WHERE DesignationId = p_DesignationId ORDER BY SalaryHeadId;
  SELECT EmployeeId, EmployeeCode, EmployeeName FROM tblEmployees WHERE DesignationId = p_DesignationId AND Status = 'P' ORDER BY EmployeeCode;
  SELECT s.EmployeeId, s.SalaryHeadId, s.Amount FROM tblEmployeeSalary s JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId WHERE e.DesignationId = p_DesignationId ORDER BY s.EmployeeId, s.SalaryHeadId;
END//
DROP PROCEDURE IF EXISTS uspDeleteSalaryHead//
CREATE PROCEDURE uspDeleteSalaryHead(IN p_SalaryHeadId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblEmployeeSalary WHERE SalaryHeadId = p_SalaryHeadId) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: the head is in employees'' salaries';
  END IF;
  DELETE FROM tblSalaryHeads WHERE SalaryHeadId = p_SalaryHeadId;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateSalaryHeadsMaster//
CREATE PROCEDURE uspInsertUpdateSalaryHeadsMaster(IN p_Mode CHAR(1), IN p_SalHeadId INT, IN p_SalHeadName VARCHAR(50), IN p_isAmtOrPercent VARCHAR(1))
BEGIN
  IF p_Mode = 'I' THEN INSERT INTO tblSalaryHeadsMaster (SalHeadName, IsAmtOrPercent) VALUES (p_SalHeadName, IFNULL(NULLIF(p_isAmtOrPercent, ''), 'A'));
  ELSEIF p_Mode = 'U' THEN UPDATE tblSalaryHeadsMaster SET SalHeadName = p_SalHeadName, IsAmtOrPercent = IFNULL(NULLIF(p_isAmtOrPercent, ''), IsAmtOrPercent) WHERE SalHeadId = p_SalHeadId;
  ELSE
    IF EXISTS (SELECT 1 FROM tblSalaryHeads h JOIN tblSalaryHeadsMaster m ON m.SalHeadName = h.SalaryHead WHERE m.SalHeadId = p_SalHeadId) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: the head is in designations'' pay';
    END IF;
    DELETE FROM tblSalaryHeadsMaster WHERE SalHeadId = p_SalHeadId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetSalaryHeadsMaster//
CREATE PROCEDURE uspGetSalaryHeadsMaster()
BEGIN
  SELECT SalHeadId, SalHeadName, IsAmtOrPercent FROM tblSalaryHeadsMaster ORDER BY SalHeadName;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeeSalaryHeads//
CREATE PROCEDURE uspGetEmployeeSalaryHeads(IN p_DesignationId INT)
BEGIN
  CALL uspGetSalaryHeads(p_DesignationId);
END//
DROP PROCEDURE IF EXISTS uspDeleteStaffLeave//
CREATE PROCEDURE uspDeleteStaffLeave(IN p_LeaveId INT, IN p_Slno INT, IN p_LId INT, IN p_EmployeeId INT)
BEGIN
  IF p_Slno IS NOT NULL THEN
    DELETE FROM tblSubstituteFaculty WHERE LeaveSlno = p_Slno;
    DELETE FROM tblLeaveRequests WHERE SlNo = p_Slno AND (p_EmployeeId IS NULL OR EmployeeId = p_EmployeeId);
  ELSE
    DELETE FROM tblEmployeeLeaves WHERE LeaveId = p_LeaveId;
  END IF;
END//
-- T0 payslips (Department = department code), T1 their lines, T2 departments, T3 leave balances (EmployeeId, lsname, al)
DROP PROCEDURE IF EXISTS uspGetSalaryStatementDetails//
CREATE PROCEDURE uspGetSalaryStatementDetails(IN p_DeptId INT, IN p_EmpId INT, IN p_MonthYear VARCHAR(10), IN p_emptype CHAR(1))
BEGIN
  DECLARE v_y INT DEFAULT CAST(SUBSTRING_INDEX(p_MonthYear, '/', -1) AS UNSIGNED);
  DROP TEMPORARY TABLE IF EXISTS tmpSlips;
  CREATE TEMPORARY TABLE tmpSlips AS SELECT m.PaySlipId, e.EmployeeId, m.EmpCode, m.EmpName, m.EmpType, m.Department, m.DOJ Doj, m.Designation, m.LopDays, m.NoOfDaysPaid,
      e.BankName, e.BankAcNo AccountNo, e.PanNo PAN, e.PFNo PFNO FROM tblPaySlipMaster m JOIN tblEmployees e ON e.EmployeeCode = m.EmpCode
    WHERE m.YearMonth = p_MonthYear AND (p_DeptId IS NULL OR e.DepartmentId = p_DeptId) AND (p_EmpId IS NULL OR e.EmployeeId = p_EmpId) AND (p_emptype IS NULL OR e.EmployeeType = p_emptype);
  SELECT * FROM tmpSlips ORDER BY Department, EmpCode;
  SELECT d.PayslipId, d.HeadName, d.Amount, d.Type, d.SeqNo FROM tblPaySlipDetails d WHERE d.PayslipId IN (SELECT PaySlipId FROM tmpSlips) ORDER BY d.PayslipId, d.Type, d.SeqNo;
  SELECT DISTINCT Department DepartmentCode FROM tmpSlips ORDER BY Department;
  SELECT o.EmployeeId, t.LSName lsname, o.OpeningLeaves - IFNULL((SELECT SUM(CASE WHEN l.FN = 'Y' OR l.AN = 'Y' THEN 0.5 ELSE DATEDIFF(l.ToDate, l.FromDate) + 1 END) FROM tblLeaveRequests l
      WHERE l.EmployeeId = o.EmployeeId AND l.LeaveId = o.LId AND YEAR(l.FromDate) = o.AcademicYear AND l.Status NOT IN ('Cancelled', 'Rejected')), 0) al
    FROM tblstaffopeningleaves o JOIN tblLeaveTypes t ON t.LId = o.LId WHERE o.AcademicYear = v_y AND o.EmployeeId IN (SELECT EmployeeId FROM tmpSlips) ORDER BY o.EmployeeId, t.LId;
  DROP TEMPORARY TABLE IF EXISTS tmpSlips;
END//
DELIMITER ;
