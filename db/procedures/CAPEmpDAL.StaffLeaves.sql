DELIMITER //
-- T0 leave types, T1 employees of the department with the year's opening leaves a type (IsDeleteChd: also those already given)
DROP PROCEDURE IF EXISTS uspGetEmployeeLeavesToInitialize//
CREATE PROCEDURE uspGetEmployeeLeavesToInitialize(IN p_Year INT, IN p_IsDeleteChd TINYINT(1), IN p_departmentid INT)
BEGIN
  SELECT LId, LName, LSName FROM tblLeaveTypes ORDER BY LId;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, s.LId, s.NoOfLeaves FROM tblEmployees e LEFT JOIN tblStaffLeaves s ON s.EmployeeId = e.EmployeeId AND s.Year = p_Year
    WHERE e.Status = 'P' AND (p_departmentid IS NULL OR p_departmentid = 0 OR e.DepartmentId = p_departmentid)
      AND (p_IsDeleteChd = 1 OR NOT EXISTS (SELECT 1 FROM tblStaffLeaves x WHERE x.EmployeeId = e.EmployeeId AND x.Year = p_Year)) ORDER BY e.EmployeeCode, s.LId;
END//
-- a grant (tblStaffLeaves) opens its balance at once
DROP TRIGGER IF EXISTS trgStaffLeavesIns//
CREATE TRIGGER trgStaffLeavesIns AFTER INSERT ON tblStaffLeaves FOR EACH ROW
  INSERT INTO tblstaffopeningleaves (AcademicYear, EmployeeId, LId, OpeningLeaves) SELECT NEW.Year, NEW.EmployeeId, NEW.LId, NEW.NoOfLeaves FROM DUAL WHERE @capRestoring IS NULL
    ON DUPLICATE KEY UPDATE OpeningLeaves = NEW.NoOfLeaves//
-- the year's grants and opening balances of the department / employee: the grants put in before this transaction go (the 4-argument saveEmployeeLeaves
-- calls this before it copies the new ones in), and the balances become the grants left (the 3-argument one calls it after its copy)
DROP PROCEDURE IF EXISTS uspsavestaffopeningleaves//
CREATE PROCEDURE uspsavestaffopeningleaves(IN p_departmentid INT, IN p_academicyear INT, IN p_employeeid INT)
BEGIN
  DELETE s FROM tblStaffLeaves s JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId WHERE s.Year = p_academicyear
    AND (p_departmentid IS NULL OR p_departmentid = 0 OR e.DepartmentId = p_departmentid) AND (p_employeeid IS NULL OR s.EmployeeId = p_employeeid)
    AND EXISTS (SELECT 1 FROM mysql.transaction_registry r WHERE r.transaction_id = s.RowStart);
  DELETE o FROM tblstaffopeningleaves o JOIN tblEmployees e ON e.EmployeeId = o.EmployeeId WHERE o.AcademicYear = p_academicyear
    AND (p_departmentid IS NULL OR p_departmentid = 0 OR e.DepartmentId = p_departmentid) AND (p_employeeid IS NULL OR o.EmployeeId = p_employeeid);
  INSERT INTO tblstaffopeningleaves (AcademicYear, EmployeeId, LId, OpeningLeaves) SELECT s.Year, s.EmployeeId, s.LId, s.NoOfLeaves FROM tblStaffLeaves s JOIN tblEmployees e ON e.EmployeeId = s.EmployeeId
    WHERE s.Year = p_academicyear AND (p_departmentid IS NULL OR p_departmentid = 0 OR e.DepartmentId = p_departmentid) AND (p_employeeid IS NULL OR s.EmployeeId = p_employeeid);
END//
DROP PROCEDURE IF EXISTS uspDeleteLeaveRule//
CREATE PROCEDURE uspDeleteLeaveRule(IN p_DesigId INT)
BEGIN
  DELETE FROM tblLeaveRules WHERE DesigId = p_DesigId;
END//
DROP PROCEDURE IF EXISTS uspgetemployeeleavehistory//
CREATE PROCEDURE uspgetemployeeleavehistory(IN p_employeeid INT)
BEGIN
  SELECT l.SlNo, l.LeaveId LId, t.LName, t.LSName, DATE_FORMAT(l.FromDate, '%d-%b-%Y') LeaveFrom, DATE_FORMAT(l.ToDate, '%d-%b-%Y') LeaveTo,
    CASE WHEN l.FN = 'Y' OR l.AN = 'Y' THEN 0.5 ELSE DATEDIFF(l.ToDate, l.FromDate) + 1 END NoOfDays, l.Reason, l.Status, DATE_FORMAT(l.AppliedOn, '%d-%b-%Y') AppliedOn
    FROM tblLeaveRequests l JOIN tblLeaveTypes t ON t.LId = l.LeaveId WHERE l.EmployeeId = p_employeeid ORDER BY l.FromDate DESC;
END//
DROP PROCEDURE IF EXISTS uspupdatecompensationleavestatus//
CREATE PROCEDURE uspupdatecompensationleavestatus(IN p_employeeid INT, IN p_leaveslno INT)
BEGIN
  UPDATE tblCompensationLeaves c JOIN tblLeaveRequests l ON l.SlNo = p_leaveslno SET c.AvailedOn = l.FromDate
    WHERE c.EmployeeId = p_employeeid AND c.AvailedOn IS NULL AND c.WorkedOn = (SELECT MIN(WorkedOn) FROM (SELECT WorkedOn FROM tblCompensationLeaves WHERE EmployeeId = p_employeeid AND AvailedOn IS NULL) x)
      AND EXISTS (SELECT 1 FROM tblLeaveTypes t WHERE t.LId = l.LeaveId AND t.LSName IN ('CO', 'COL', 'CL-C'));
END//
-- T0 leaves between the dates (dd-MMM-yyyy), T1 leave types
DROP PROCEDURE IF EXISTS uspGetEmployeeLeaveDetails//
CREATE PROCEDURE uspGetEmployeeLeaveDetails(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT l.SlNo, l.EmployeeId, e.EmployeeCode, e.EmployeeName, l.LeaveId, t.LSName, DATE_FORMAT(l.FromDate, '%d-%b-%Y') LeaveFrom, DATE_FORMAT(l.ToDate, '%d-%b-%Y') LeaveTo,
    CASE WHEN l.FN = 'Y' OR l.AN = 'Y' THEN 0.5 ELSE DATEDIFF(l.ToDate, l.FromDate) + 1 END NoOfDays, l.Status FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    JOIN tblLeaveTypes t ON t.LId = l.LeaveId WHERE l.FromDate <= STR_TO_DATE(p_ToDate, '%d-%b-%Y') AND l.ToDate >= STR_TO_DATE(p_FromDate, '%d-%b-%Y') ORDER BY e.EmployeeCode, l.FromDate;
  SELECT LId, LName, LSName FROM tblLeaveTypes ORDER BY LId;
END//
-- T0 leave types, T1 employees' opening and used leaves a type for the year
DROP PROCEDURE IF EXISTS uspGetEmployeeConsLeaveDetails//
CREATE PROCEDURE uspGetEmployeeConsLeaveDetails(IN p_Year INT, IN p_DeptId INT, IN p_EmpType VARCHAR(1))
BEGIN
  SELECT LId, LName, LSName FROM tblLeaveTypes ORDER BY LId;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, o.LId, o.OpeningLeaves OL, IFNULL((SELECT SUM(CASE WHEN l.FN = 'Y' OR l.AN = 'Y' THEN 0.5 ELSE DATEDIFF(l.ToDate, l.FromDate) + 1 END)
      FROM tblLeaveRequests l WHERE l.EmployeeId = e.EmployeeId AND l.LeaveId = o.LId AND YEAR(l.FromDate) = p_Year AND l.Status NOT IN ('Cancelled', 'Rejected')), 0) UL
    FROM tblEmployees e JOIN tblstaffopeningleaves o ON o.EmployeeId = e.EmployeeId AND o.AcademicYear = p_Year
    WHERE (p_DeptId IS NULL OR p_DeptId = 0 OR e.DepartmentId = p_DeptId) AND (p_EmpType IS NULL OR p_EmpType IN ('A', '-', '') OR e.EmployeeType = p_EmpType) ORDER BY e.EmployeeCode, o.LId;
END//
DROP PROCEDURE IF EXISTS uspGetLOPStaffList//
CREATE PROCEDURE uspGetLOPStaffList(IN p_DeptId INT, IN p_LOPDate VARCHAR(10))
BEGIN
  DECLARE v_d DATE DEFAULT COALESCE(STR_TO_DATE(p_LOPDate, '%d/%m/%Y'), STR_TO_DATE(p_LOPDate, '%d-%b-%Y'), STR_TO_DATE(p_LOPDate, '%Y-%m-%d'));
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, l.NoOfDays, IF(l.EmployeeId IS NULL, 0, 1) IsLOP FROM tblEmployees e LEFT JOIN tblLOPStaff l ON l.EmployeeId = e.EmployeeId AND l.LOPDate = v_d
    WHERE e.Status = 'P' AND (p_DeptId IS NULL OR p_DeptId = 0 OR e.DepartmentId = p_DeptId) ORDER BY e.EmployeeCode;
END//
DROP PROCEDURE IF EXISTS uspGetStaffDayPunches//
CREATE PROCEDURE uspGetStaffDayPunches(IN p_DepartmentId INT, IN p_DateOfPunch VARCHAR(10), IN p_EmpType CHAR(1))
BEGIN
  DECLARE v_d DATE DEFAULT COALESCE(STR_TO_DATE(p_DateOfPunch, '%d/%m/%Y'), STR_TO_DATE(p_DateOfPunch, '%d-%b-%Y'), STR_TO_DATE(p_DateOfPunch, '%Y-%m-%d'));
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, DATE_FORMAT(MIN(c.CHECKTIME), '%H:%i') InTime, DATE_FORMAT(MAX(c.CHECKTIME), '%H:%i') OutTime, COUNT(c.CHECKTIME) Punches
    FROM tblEmployees e LEFT JOIN Checkinout c ON c.USERID = e.EmployeeId AND DATE(c.CHECKTIME) = v_d
    WHERE e.Status = 'P' AND (p_DepartmentId IS NULL OR p_DepartmentId = 0 OR e.DepartmentId = p_DepartmentId) AND (p_EmpType IS NULL OR p_EmpType IN ('A', '-') OR e.EmployeeType = p_EmpType)
    GROUP BY e.EmployeeId, e.EmployeeCode, e.EmployeeName ORDER BY e.EmployeeCode;
END//
-- T0 payslips of the year (April-March of SearchYear) or between the dates, T1 their lines (HeadName, type E/D)
DROP PROCEDURE IF EXISTS uspGetMonthlySalaryReport//
CREATE PROCEDURE uspGetMonthlySalaryReport(IN p_DepartmentId INT, IN p_DesignationId INT, IN p_EmployeeCode VARCHAR(20), IN p_SearchYear INT, IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30),
  IN p_emptype CHAR(1))
BEGIN
  DECLARE v_f DATE DEFAULT IFNULL(COALESCE(IF(p_fromdate LIKE '____-__-__%', DATE(p_fromdate), STR_TO_DATE(p_fromdate, '%d-%b-%Y'))), MAKEDATE(IFNULL(p_SearchYear, YEAR(CURDATE())), 1) + INTERVAL 3 MONTH);
  DECLARE v_t DATE DEFAULT IFNULL(COALESCE(IF(p_todate LIKE '____-__-__%', DATE(p_todate), STR_TO_DATE(p_todate, '%d-%b-%Y'))), MAKEDATE(IFNULL(p_SearchYear, YEAR(CURDATE())) + 1, 1) + INTERVAL 3 MONTH - INTERVAL 1 DAY);
  DROP TEMPORARY TABLE IF EXISTS tmpSal;
  CREATE TEMPORARY TABLE tmpSal AS SELECT m.PaySlipId PayslipId, m.EmpCode, m.EmpName, m.DOJ doj, m.Designation desig, DATE_FORMAT(e.DOB, '%d-%b-%Y') dob, m.Department dept, e.PanNo panno,
      CAST(NULL AS CHAR(100)) fathername, e.BankAcNo accno, MONTH(STR_TO_DATE(CONCAT('1/', m.YearMonth), '%d/%c/%Y')) PayslipMonth, m.NoOfDaysPaid noofdayspaid, m.LopDays lopdays, m.YearMonth
    FROM tblPaySlipMaster m JOIN tblEmployees e ON e.EmployeeCode = m.EmpCode
    WHERE STR_TO_DATE(CONCAT('1/', m.YearMonth), '%d/%c/%Y') BETWEEN DATE_FORMAT(v_f, '%Y-%m-01') AND v_t
      AND (p_DepartmentId IS NULL OR p_DepartmentId = 0 OR e.DepartmentId = p_DepartmentId) AND (p_DesignationId IS NULL OR p_DesignationId = 0 OR e.DesignationId = p_DesignationId)
      AND (p_EmployeeCode IS NULL OR p_EmployeeCode IN ('', '0') OR e.EmployeeCode = p_EmployeeCode) AND (p_emptype IS NULL OR p_emptype IN ('-', 'A') OR e.EmployeeType = p_emptype);
  SELECT * FROM tmpSal ORDER BY EmpCode, STR_TO_DATE(CONCAT('1/', YearMonth), '%d/%c/%Y');
  SELECT d.PayslipId, d.HeadName, d.Amount, d.Type type, d.SeqNo FROM tblPaySlipDetails d WHERE d.PayslipId IN (SELECT PayslipId FROM tmpSal) ORDER BY d.Type DESC, d.SeqNo;
  DROP TEMPORARY TABLE IF EXISTS tmpSal;
END//
DROP PROCEDURE IF EXISTS uspGet_Tran_Not_Subscribed_Employees//
CREATE PROCEDURE uspGet_Tran_Not_Subscribed_Employees(IN p_DeptId INT, IN p_DesigId INT, IN p_NewEmpIds VARCHAR(50))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName FROM tblEmployees e WHERE e.Status = 'P' AND (p_DeptId IS NULL OR p_DeptId = 0 OR e.DepartmentId = p_DeptId)
    AND (p_DesigId IS NULL OR p_DesigId = 0 OR e.DesignationId = p_DesigId) AND NOT EXISTS (SELECT 1 FROM tblEmployeeHalts h WHERE h.EmployeeId = e.EmployeeId AND h.Status = 'A')
    AND FIND_IN_SET(e.EmployeeId, REPLACE(IFNULL(p_NewEmpIds, ''), ' ', '')) = 0 ORDER BY e.EmployeeCode;
END//
DROP PROCEDURE IF EXISTS uspUnsubscribeEmployees//
CREATE PROCEDURE uspUnsubscribeEmployees(IN p_EmpIds VARCHAR(200), IN p_Halt VARCHAR(150), IN p_Route VARCHAR(150), IN p_Remarks VARCHAR(250))
BEGIN
  UPDATE tblEmployeeHalts SET Status = 'U', ToDate = CURDATE(), Remarks = p_Remarks WHERE Status = 'A' AND FIND_IN_SET(EmployeeId, REPLACE(p_EmpIds, ' ', '')) > 0
    AND (p_Route IS NULL OR p_Route = '' OR Route = p_Route) AND (p_Halt IS NULL OR p_Halt = '' OR Halt = p_Halt);
END//
DROP PROCEDURE IF EXISTS uspGet_Hostel_Not_Subscribed_Employees//
CREATE PROCEDURE uspGet_Hostel_Not_Subscribed_Employees(IN p_DeptId INT, IN p_DesigId INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName FROM tblEmployees e WHERE e.Status = 'P' AND (p_DeptId IS NULL OR p_DeptId = 0 OR e.DepartmentId = p_DeptId)
    AND (p_DesigId IS NULL OR p_DesigId = 0 OR e.DesignationId = p_DesigId) AND NOT EXISTS (SELECT 1 FROM tblEmpHostelRegistration h WHERE h.EmployeeId = e.EmployeeId AND h.Status = 'A')
    ORDER BY e.EmployeeCode;
END//
DROP PROCEDURE IF EXISTS uspUnsubscribeEmployees_Hostel//
CREATE PROCEDURE uspUnsubscribeEmployees_Hostel(IN p_EmpIds VARCHAR(200), IN p_Hostel VARCHAR(150), IN p_Room VARCHAR(150), IN p_Remarks VARCHAR(250))
BEGIN
  UPDATE tblEmpHostelRegistration SET Status = 'U', ToDate = CURDATE(), Remarks = p_Remarks WHERE Status = 'A' AND FIND_IN_SET(EmployeeId, REPLACE(p_EmpIds, ' ', '')) > 0
    AND (p_Room IS NULL OR p_Room = '' OR RoomNo = p_Room)
    AND (p_Hostel IS NULL OR p_Hostel IN ('', '0') OR CAST(HostelId AS CHAR) = p_Hostel OR HostelId IN (SELECT HostelId FROM tblHostels WHERE HostelName = p_Hostel));
END//
DROP PROCEDURE IF EXISTS uspGetBookCategories//
CREATE PROCEDURE uspGetBookCategories()
BEGIN
  SELECT DISTINCT Category FROM tblLibraryBooks WHERE Category IS NOT NULL ORDER BY Category;
END//
-- criteria 1 begins with, 2 contains, 3 exact; an empty string is no filter
DROP PROCEDURE IF EXISTS uspGetBookSearchResultsNew//
CREATE PROCEDURE uspGetBookSearchResultsNew(IN p_TitleSearchCri INT, IN p_TitleSearchStr VARCHAR(500), IN p_AuthorSearchCri INT, IN p_AuthorSearchStr VARCHAR(500), IN p_PublisherSearchCri INT,
  IN p_PublisherSearchStr VARCHAR(500), IN p_CallNoSearchCri INT, IN p_CallNoSearchStr VARCHAR(500), IN p_AccessSearchCri INT, IN p_AccessSearchStr VARCHAR(500), IN p_Category VARCHAR(10))
BEGIN
  SELECT n.AccNo, t.Title, a.AuthorName, p.PublisherName, IFNULL(b.CallNo, t.CallNo) CallNo, b.Edition, b.Category, n.BookStatus, n.IssueStatus
    FROM tblLibraryAccNumbers n JOIN tblLibraryBooks b ON b.SlNo = n.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = b.TitleId
    LEFT JOIN tblLibraryBookAuthor a ON a.AuthorId = b.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = b.Publisher
    WHERE (p_TitleSearchStr IS NULL OR t.Title LIKE CASE p_TitleSearchCri WHEN 1 THEN CONCAT(p_TitleSearchStr, '%') WHEN 3 THEN p_TitleSearchStr ELSE CONCAT('%', p_TitleSearchStr, '%') END)
      AND (p_AuthorSearchStr IS NULL OR a.AuthorName LIKE CASE p_AuthorSearchCri WHEN 1 THEN CONCAT(p_AuthorSearchStr, '%') WHEN 3 THEN p_AuthorSearchStr ELSE CONCAT('%', p_AuthorSearchStr, '%') END)
      AND (p_PublisherSearchStr IS NULL OR p.PublisherName LIKE CASE p_PublisherSearchCri WHEN 1 THEN CONCAT(p_PublisherSearchStr, '%') WHEN 3 THEN p_PublisherSearchStr ELSE CONCAT('%', p_PublisherSearchStr, '%') END)
      AND (p_CallNoSearchStr IS NULL OR IFNULL(b.CallNo, t.CallNo) LIKE CASE p_CallNoSearchCri WHEN 1 THEN CONCAT(p_CallNoSearchStr, '%') WHEN 3 THEN p_CallNoSearchStr ELSE CONCAT('%', p_CallNoSearchStr, '%') END)
      AND (p_AccessSearchStr IS NULL OR n.AccNo LIKE CASE p_AccessSearchCri WHEN 1 THEN CONCAT(p_AccessSearchStr, '%') WHEN 3 THEN p_AccessSearchStr ELSE CONCAT('%', p_AccessSearchStr, '%') END)
      AND (p_Category IS NULL OR p_Category IN ('', '0', 'A') OR b.Category = p_Category) ORDER BY t.Title, n.AccNumber;
END//
-- ColumnId 1 title, 2 author, 3 publisher, 4 call number, else accession number
DROP PROCEDURE IF EXISTS uspGetBookSearchResults_opac//
CREATE PROCEDURE uspGetBookSearchResults_opac(IN p_ColumnId INT, IN p_SearchStr VARCHAR(500), IN p_Category VARCHAR(10))
BEGIN
  SELECT n.AccNo, t.Title, a.AuthorName, p.PublisherName, IFNULL(b.CallNo, t.CallNo) CallNo, b.Edition, b.Category, n.BookStatus, n.IssueStatus
    FROM tblLibraryAccNumbers n JOIN tblLibraryBooks b ON b.SlNo = n.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = b.TitleId
    LEFT JOIN tblLibraryBookAuthor a ON a.AuthorId = b.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = b.Publisher
    WHERE (p_SearchStr IS NULL OR CASE p_ColumnId WHEN 1 THEN t.Title WHEN 2 THEN a.AuthorName WHEN 3 THEN p.PublisherName WHEN 4 THEN IFNULL(b.CallNo, t.CallNo) ELSE n.AccNo END
      LIKE CONCAT('%', p_SearchStr, '%')) AND (p_Category IS NULL OR p_Category IN ('', '0', 'A') OR b.Category = p_Category) ORDER BY t.Title, n.AccNumber;
END//
DROP PROCEDURE IF EXISTS uspShowEmployees//
CREATE PROCEDURE uspShowEmployees(IN p_DID INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, g.Designation, e.CellPhone, e.Email FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
    WHERE e.Status = 'P' AND (p_DID IS NULL OR p_DID = 0 OR e.DepartmentId = p_DID) ORDER BY e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeesList//
CREATE PROCEDURE uspGetEmployeesList(IN p_EID INT, OUT p_UserLevel VARCHAR(20))
BEGIN
  SET p_UserLevel = (SELECT CASE WHEN g.Hierarchy IS NULL THEN 'Staff' WHEN g.Hierarchy <= 1 THEN 'Principal' WHEN g.Hierarchy = 2 THEN 'HOD' ELSE 'Staff' END
    FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId WHERE e.EmployeeId = p_EID);
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.DepartmentId, d.DepartmentName, g.Designation FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
    WHERE e.Status = 'P' AND e.DepartmentId = (SELECT DepartmentId FROM tblEmployees WHERE EmployeeId = p_EID) ORDER BY e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspstaffrejoin//
CREATE PROCEDURE uspstaffrejoin(IN p_employeecode VARCHAR(20), IN p_joindate VARCHAR(30))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblEmployees WHERE EmployeeCode = p_employeecode) THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such employee'; END IF;
  UPDATE tblEmployees SET Status = 'P', ResignDate = NULL, DOJ = COALESCE(IF(p_joindate LIKE '____-__-__%', DATE(p_joindate), STR_TO_DATE(p_joindate, '%d-%b-%Y')), DOJ) WHERE EmployeeCode = p_employeecode;
END//
DROP PROCEDURE IF EXISTS uspGetIncrementDetails//
CREATE PROCEDURE uspGetIncrementDetails(IN p_employeecode VARCHAR(20), IN p_incmonth INT, IN p_incyear INT)
BEGIN
  SELECT i.SerialNo, i.EmployeeId, e.EmployeeCode, e.EmployeeName, DATE_FORMAT(i.IncMonthYear, '%b-%Y') MonthYear, i.Amount FROM tblEmployeeIncrements i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
    WHERE (p_employeecode IS NULL OR e.EmployeeCode = p_employeecode) AND (p_incmonth IS NULL OR MONTH(i.IncMonthYear) = p_incmonth) AND (p_incyear IS NULL OR YEAR(i.IncMonthYear) = p_incyear)
    ORDER BY e.EmployeeCode, i.IncMonthYear;
END//
DROP PROCEDURE IF EXISTS uspInsertIncrement//
CREATE PROCEDURE uspInsertIncrement(IN p_mode CHAR(1), IN p_serialno INT, IN p_employeeid INT, IN p_monthyear VARCHAR(30), IN p_amount INT)
BEGIN
  DECLARE v_d DATE DEFAULT DATE_FORMAT(COALESCE(IF(p_monthyear LIKE '____-__-__%', DATE(p_monthyear), STR_TO_DATE(p_monthyear, '%d-%b-%Y'))), '%Y-%m-01');
  IF p_mode = 'I' THEN INSERT INTO tblEmployeeIncrements (EmployeeId, IncMonthYear, Amount) VALUES (p_employeeid, v_d, p_amount);
  ELSEIF p_mode = 'U' THEN UPDATE tblEmployeeIncrements SET EmployeeId = p_employeeid, IncMonthYear = v_d, Amount = p_amount WHERE SerialNo = p_serialno;
  ELSE DELETE FROM tblEmployeeIncrements WHERE SerialNo = p_serialno;
  END IF;
END//
DELIMITER ;
