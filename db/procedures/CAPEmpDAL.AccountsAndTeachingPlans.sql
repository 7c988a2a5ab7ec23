DELIMITER //
DROP PROCEDURE IF EXISTS uspAccountTransaction//
CREATE PROCEDURE uspAccountTransaction(IN p_TransType CHAR(1), IN p_TransDate VARCHAR(11), IN p_Amount INT, IN p_Narration VARCHAR(100), IN p_TransName VARCHAR(50))
BEGIN
  INSERT INTO tblAccountTransactions (TransType, TransName, TransDate, Amount, Narration) VALUES (p_TransType, p_TransName, STR_TO_DATE(p_TransDate, '%d-%b-%Y'), p_Amount, p_Narration);
END//
DROP PROCEDURE IF EXISTS uspGetUnClearedBills//
CREATE PROCEDURE uspGetUnClearedBills(IN p_BillType CHAR(1), IN p_DepartmentId INT)
BEGIN
  SELECT b.BillId, b.BillNo, DATE_FORMAT(b.BillDate, '%d-%b-%Y') BillDate, b.PartyName, b.Amount, b.Balance, b.DepartmentId, d.DepartmentName
    FROM tblBills b LEFT JOIN tblDepartments d ON d.DepartmentId = b.DepartmentId
    WHERE b.BillType = p_BillType AND b.Cleared = 0 AND (p_DepartmentId IS NULL OR b.DepartmentId = p_DepartmentId) ORDER BY b.BillDate, b.BillId;
END//
DROP PROCEDURE IF EXISTS uspBillClearing//
CREATE PROCEDURE uspBillClearing(IN p_BillType CHAR(1), IN p_BillId INT)
BEGIN
  UPDATE tblBills SET Cleared = 1, Balance = 0, ClearedDate = CURDATE() WHERE BillId = p_BillId AND BillType = p_BillType;
END//
DROP PROCEDURE IF EXISTS uspGetAllReceipts//
CREATE PROCEDURE uspGetAllReceipts(IN p_ReceiptType CHAR(1), IN p_Month INT, IN p_FeeTypeId INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, OUT p_TotalAmount DOUBLE)
BEGIN
  IF p_ReceiptType = 'F' THEN
    SELECT IFNULL(SUM(d.Amount), 0) INTO p_TotalAmount FROM tblFeesPayments p JOIN tblFeesPaymentDetails d ON d.SlNo = p.SlNo
      JOIN tblRollNumbers r ON r.StudentId = p.StudentId
      WHERE MONTH(p.DOP) = p_Month AND (p_CourseId IS NULL OR r.CId = p_CourseId) AND (p_BranchId IS NULL OR r.BranchId = p_BranchId)
        AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
        AND (p_FeeTypeId IS NULL OR d.RevenueId IN (SELECT RevenueId FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId));
  ELSE
    SELECT IFNULL(SUM(Amount), 0) INTO p_TotalAmount FROM tblAccountTransactions WHERE TransType = p_ReceiptType AND MONTH(TransDate) = p_Month;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetAllPayments//
CREATE PROCEDURE uspGetAllPayments(IN p_PaymentType CHAR(1), IN p_Month INT, OUT p_TotalAmount DOUBLE)
BEGIN
  SELECT IFNULL(SUM(Amount), 0) INTO p_TotalAmount FROM tblAccountTransactions WHERE TransType = p_PaymentType AND MONTH(TransDate) = p_Month;
END//
DROP PROCEDURE IF EXISTS uspGetTotalIncomeAndExpenditure//
CREATE PROCEDURE uspGetTotalIncomeAndExpenditure(IN p_Month INT)
BEGIN
  SELECT TransName, SUM(CASE WHEN TransType = 'R' THEN Amount ELSE 0 END) Income, SUM(CASE WHEN TransType = 'P' THEN Amount ELSE 0 END) Expenditure
    FROM tblAccountTransactions WHERE p_Month IS NULL OR p_Month = 0 OR MONTH(TransDate) = p_Month GROUP BY TransName ORDER BY TransName;
END//
DROP PROCEDURE IF EXISTS uspShowBalanceSheet//
CREATE PROCEDURE uspShowBalanceSheet()
BEGIN
  SELECT a.AccNo, a.AccHolderName, k.BankName, a.OpeningBalance,
    a.OpeningBalance + IFNULL(SUM(CASE WHEN t.TransType = 'D' THEN t.Amount WHEN t.TransType = 'W' THEN -t.Amount ELSE 0 END), 0) Balance
    FROM tblBankAccounts a JOIN tblBanks k ON k.BankId = a.BankId LEFT JOIN tblBankCashTransactions t ON t.AccNo = a.AccNo GROUP BY a.AccNo, a.AccHolderName, k.BankName, a.OpeningBalance
  UNION ALL
  SELECT NULL, 'Cash', NULL, 0, IFNULL(SUM(CASE WHEN TransType = 'R' THEN Amount WHEN TransType = 'P' THEN -Amount ELSE 0 END), 0) FROM tblBankCashTransactions WHERE AccNo IS NULL;
END//
DROP PROCEDURE IF EXISTS uspsavebankaccount//
CREATE PROCEDURE uspsavebankaccount(IN p_mode CHAR(1), IN p_oldaccno VARCHAR(50), IN p_accno VARCHAR(50), IN p_accholdername VARCHAR(100), IN p_bankid INT, IN p_branch VARCHAR(50),
  IN p_city VARCHAR(50), IN p_opbalance INT, IN p_openingdate VARCHAR(30))
BEGIN
  DECLARE v_d DATE DEFAULT COALESCE(IF(p_openingdate LIKE '____-__-__%', DATE(p_openingdate), STR_TO_DATE(p_openingdate, '%d-%b-%Y')));
  IF p_mode = 'I' THEN
    INSERT INTO tblBankAccounts VALUES (p_accno, p_accholdername, p_bankid, p_branch, p_city, IFNULL(p_opbalance, 0), v_d);
  ELSEIF p_mode = 'U' THEN
    UPDATE tblBankAccounts SET AccNo = p_accno, AccHolderName = p_accholdername, BankId = p_bankid, Branch = p_branch, City = p_city, OpeningBalance = IFNULL(p_opbalance, 0), OpeningDate = v_d
      WHERE AccNo = p_oldaccno;
  ELSE
    DELETE FROM tblBankAccounts WHERE AccNo = p_accno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetbankaccounts//
CREATE PROCEDURE uspgetbankaccounts()
BEGIN
  SELECT a.AccNo, a.AccHolderName, a.BankId, k.BankName, a.Branch, a.City, a.OpeningBalance, DATE_FORMAT(a.OpeningDate, '%d-%b-%Y') OpeningDate
    FROM tblBankAccounts a JOIN tblBanks k ON k.BankId = a.BankId ORDER BY k.BankName, a.AccNo;
END//
DROP PROCEDURE IF EXISTS uspsvaebankcashtransaction//
CREATE PROCEDURE uspsvaebankcashtransaction(IN p_mode CHAR(1), IN p_serialno BIGINT, IN p_accno VARCHAR(50), IN p_transtype CHAR(1), IN p_transdate VARCHAR(30), IN p_amount INT,
  IN p_narration VARCHAR(200), IN p_userid INT)
BEGIN
  DECLARE v_d DATE DEFAULT COALESCE(IF(p_transdate LIKE '____-__-__%', DATE(p_transdate), STR_TO_DATE(p_transdate, '%d-%b-%Y')));
  IF p_mode = 'I' THEN
    INSERT INTO tblBankCashTransactions (AccNo, TransType, TransDate, Amount, Narration, UserId) VALUES (NULLIF(p_accno, '0'), p_transtype, v_d, p_amount, p_narration, p_userid);
  ELSEIF p_mode = 'U' THEN
    UPDATE tblBankCashTransactions SET AccNo = NULLIF(p_accno, '0'), TransType = p_transtype, TransDate = v_d, Amount = p_amount, Narration = p_narration, UserId = p_userid WHERE SerialNo = p_serialno;
  ELSE
    DELETE FROM tblBankCashTransactions WHERE SerialNo = p_serialno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspsearchcashtransactions//
CREATE PROCEDURE uspsearchcashtransactions(IN p_accno VARCHAR(50), IN p_fdate VARCHAR(30), IN p_tdate VARCHAR(30), IN p_transtype CHAR(1))
BEGIN
  SELECT t.SerialNo, t.AccNo, k.BankName, t.TransType, DATE_FORMAT(t.TransDate, '%d-%b-%Y') TransDate, t.Amount, t.Narration, t.UserId
    FROM tblBankCashTransactions t LEFT JOIN tblBankAccounts a ON a.AccNo = t.AccNo LEFT JOIN tblBanks k ON k.BankId = a.BankId
    WHERE (p_transtype IS NULL OR p_transtype IN ('A', '0') OR t.TransType = p_transtype) AND (p_accno IS NULL OR t.AccNo = p_accno)
      AND (p_fdate IS NULL OR t.TransDate >= COALESCE(IF(p_fdate LIKE '____-__-__%', DATE(p_fdate), STR_TO_DATE(p_fdate, '%d-%b-%Y'))))
      AND (p_tdate IS NULL OR t.TransDate <= COALESCE(IF(p_tdate LIKE '____-__-__%', DATE(p_tdate), STR_TO_DATE(p_tdate, '%d-%b-%Y')))) ORDER BY t.TransDate, t.SerialNo;
END//
DROP PROCEDURE IF EXISTS uspgetcashonhand//
CREATE PROCEDURE uspgetcashonhand()
BEGIN
  SELECT OnDate, Amount FROM tblcashonhand ORDER BY COALESCE(STR_TO_DATE(OnDate, '%d-%b-%Y'), STR_TO_DATE(OnDate, '%Y-%m-%d')) DESC;
END//
DROP PROCEDURE IF EXISTS uspGetAccReceivedCheques//
CREATE PROCEDURE uspGetAccReceivedCheques()
BEGIN
  SELECT SerialNo, ChequeNo, DATE_FORMAT(ChequeDate, '%d-%b-%Y') ChequeDate, BankName, Amount, ReceivedFrom, DATE_FORMAT(ReceivedOn, '%d-%b-%Y') ReceivedOn, Status, Remarks
    FROM tblReceivedCheques WHERE Status = 'P' ORDER BY ChequeDate, SerialNo;
END//
DROP PROCEDURE IF EXISTS uspSaveTeachingPlan//
CREATE PROCEDURE uspSaveTeachingPlan(IN p_EmployeeId INT, IN p_SubjectId INT, IN p_SectionId INT, IN p_ProbableDates VARCHAR(150), IN p_CompletedDates VARCHAR(150), IN p_RemarksStr VARCHAR(2100))
BEGIN
  DELETE FROM tblTeachingPlan WHERE EmployeeId = p_EmployeeId AND SubjectId = p_SubjectId AND SectionId = IFNULL(p_SectionId, 1);
  IF p_ProbableDates IS NOT NULL THEN
    INSERT INTO tblTeachingPlan VALUES (p_EmployeeId, p_SubjectId, IFNULL(p_SectionId, 1), 1, p_ProbableDates, p_CompletedDates, p_RemarksStr);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspSaveUnitTopics//
CREATE PROCEDURE uspSaveUnitTopics(IN p_EmployeeId INT, IN p_SubjectId INT, IN p_CoveredDate VARCHAR(11), IN p_Unit VARCHAR(20), IN p_NoOfPeriods VARCHAR(20), IN p_Topics VARCHAR(1000),
  IN p_SectionId INT, IN p_sessionno INT)
BEGIN
  DECLARE v_d DATE DEFAULT STR_TO_DATE(p_CoveredDate, '%d-%b-%Y');
  DELETE FROM tblUnitsCovered WHERE EmployeeId = p_EmployeeId AND SubjectId = p_SubjectId AND CoveredDate = v_d AND SectionId = IFNULL(p_SectionId, 1) AND IFNULL(Period, 0) = IFNULL(p_sessionno, 0);
  INSERT INTO tblUnitsCovered (SerialNo, EmployeeId, SubjectId, SectionId, CoveredDate, Period, UnitNo, Topics, Remarks)
    SELECT IFNULL(MAX(SerialNo), 0) + 1, p_EmployeeId, p_SubjectId, IFNULL(p_SectionId, 1), v_d, p_sessionno, CAST(p_Unit AS UNSIGNED), LEFT(p_Topics, 500), p_NoOfPeriods FROM tblUnitsCovered;
END//
DROP PROCEDURE IF EXISTS uspDeleteUnitTopic//
CREATE PROCEDURE uspDeleteUnitTopic(IN p_EmployeeId INT, IN p_SubjectId INT, IN p_CoveredDate VARCHAR(11))
BEGIN
  DELETE FROM tblUnitsCovered WHERE EmployeeId = p_EmployeeId AND SubjectId = p_SubjectId AND CoveredDate = STR_TO_DATE(p_CoveredDate, '%d-%b-%Y');
END//
DROP PROCEDURE IF EXISTS uspGetFacultyTeachingPlan//
CREATE PROCEDURE uspGetFacultyTeachingPlan(IN p_EmployeeId INT, IN p_SubjectId INT, IN p_SectionId INT)
BEGIN
  SELECT UnitNo, ProbableDates, CompletedDates, Remarks FROM tblTeachingPlan
    WHERE EmployeeId = p_EmployeeId AND SubjectId = p_SubjectId AND (p_SectionId IS NULL OR SectionId = p_SectionId) ORDER BY UnitNo;
END//
DROP PROCEDURE IF EXISTS uspGetFacultyTeachingUnits//
CREATE PROCEDURE uspGetFacultyTeachingUnits(IN p_EmployeeId INT, IN p_SubjectId INT, IN p_SectionId INT, IN p_IsForRamarksEntry TINYINT(1), IN p_EntryDate VARCHAR(10),
  IN p_ischeckinattendance TINYINT(1), IN p_sessionno INT)
BEGIN
  DECLARE v_d DATE DEFAULT COALESCE(STR_TO_DATE(p_EntryDate, '%d/%m/%Y'), STR_TO_DATE(p_EntryDate, '%d-%b-%Y'), STR_TO_DATE(p_EntryDate, '%Y-%m-%d'));
  SELECT SerialNo, DATE_FORMAT(CoveredDate, '%d-%b-%Y') CoveredDate, UnitNo Unit, Remarks NoOfPeriods, Topics, Period SessionNo
    FROM tblUnitsCovered WHERE EmployeeId = p_EmployeeId AND SubjectId = p_SubjectId AND (p_SectionId IS NULL OR SectionId = p_SectionId)
      AND (p_EntryDate IS NULL OR CoveredDate = v_d) AND (p_sessionno IS NULL OR p_sessionno = 0 OR Period = p_sessionno) ORDER BY CoveredDate, Period;
END//
DROP PROCEDURE IF EXISTS uspGetFacultySubjects//
CREATE PROCEDURE uspGetFacultySubjects(IN p_EmployeeId INT)
BEGIN
  SELECT f.SubjectId, CONCAT(s.SubjectName, ' (', b.ShortName, ')') Subject, f.SectionName SectionId, f.SectionName, c.SectionName Section, f.BranchId, f.SemesterId
    FROM tblFacultyAssignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId JOIN tblBranches b ON b.BranchId = f.BranchId LEFT JOIN tblSections c ON c.SectionId = f.SectionName
    WHERE f.EmployeeId = p_EmployeeId ORDER BY s.SubjectName, f.SectionName;
END//
DROP PROCEDURE IF EXISTS uspGetSubjectsAndFaculties//
CREATE PROCEDURE uspGetSubjectsAndFaculties(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, e.EmployeeId, e.EmployeeName FROM tblSubjects s
    LEFT JOIN tblFacultyAssignments f ON f.SubjectId = s.SubjectId AND f.SectionName = IFNULL(p_Section, 1) LEFT JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
    WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (p_CourseId IS NULL OR s.CourseId = p_CourseId) ORDER BY s.DisplayOrder, s.SubjectName;
END//
DROP PROCEDURE IF EXISTS uspGetFacultyTeachingSubjects//
CREATE PROCEDURE uspGetFacultyTeachingSubjects(IN p_EmployeeId INT)
BEGIN
  SELECT DISTINCT f.SubjectId, s.SubjectName, s.SubjectCode, f.BranchId, b.BranchName, f.SemesterId, f.SectionName SectionId
    FROM tblFacultyAssignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId JOIN tblBranches b ON b.BranchId = f.BranchId WHERE f.EmployeeId = p_EmployeeId ORDER BY s.SubjectName;
END//
-- T0 shifts, T1 employees, T2 punches (UserId = employee code, CheckDate dd/MM/yyyy, CheckTime HH:mm:ss), T3 departments, T4 holidays, T5 leaves
DROP PROCEDURE IF EXISTS uspGetStaffReport//
CREATE PROCEDURE uspGetStaffReport(IN p_EmployeeId INT, IN p_DepartmentId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  DECLARE v_f DATE DEFAULT STR_TO_DATE(p_FromDate, '%d-%b-%Y');
  DECLARE v_t DATE DEFAULT STR_TO_DATE(p_ToDate, '%d-%b-%Y');
  -- shift times are kept as the shift page saves them, '04:00 PM'
  SELECT ShiftId, DayId, TIMESTAMP('2000-01-01', STR_TO_DATE(OnDutyTime, '%h:%i %p')) OnDutyTime, TIMESTAMP('2000-01-01', STR_TO_DATE(OffDutyTime, '%h:%i %p')) OffDutyTime,
    LateInAllowance, Duration FROM tblStaffWorkingHours;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.DepartmentId, IFNULL(e.ShiftId, 1) ShiftId FROM tblEmployees e
    WHERE e.Status = 'P' AND (p_EmployeeId IS NULL OR e.EmployeeId = p_EmployeeId) AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId) ORDER BY e.EmployeeCode;
  SELECT e.EmployeeCode UserId, DATE_FORMAT(c.CHECKTIME, '%d/%m/%Y') CheckDate, DATE_FORMAT(c.CHECKTIME, '%H:%i:%s') CheckTime FROM Checkinout c JOIN tblEmployees e ON e.EmployeeId = c.USERID
    WHERE DATE(c.CHECKTIME) BETWEEN v_f AND v_t AND (p_EmployeeId IS NULL OR e.EmployeeId = p_EmployeeId) AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId);
  SELECT DepartmentId, DepartmentName FROM tblDepartments WHERE DepartmentId IN (SELECT DepartmentId FROM tblEmployees
    WHERE (p_EmployeeId IS NULL OR EmployeeId = p_EmployeeId) AND (p_DepartmentId IS NULL OR DepartmentId = p_DepartmentId)) ORDER BY DepartmentName;
  SELECT HolidayName, HolidayDate, DATE_ADD(HolidayDate, INTERVAL NoOfDays - 1 DAY) ToDate FROM tblHolidays WHERE HolidayDate <= v_t AND DATE_ADD(HolidayDate, INTERVAL NoOfDays - 1 DAY) >= v_f;
  SELECT l.EmployeeId, l.LeaveId, t.LSName LeaveType, l.FromDate LeaveFrom, l.ToDate LeaveTo, CASE WHEN l.FN = 'Y' THEN 'F' WHEN l.AN = 'Y' THEN 'A' ELSE '' END IsHalfDay
    FROM tblLeaveRequests l JOIN tblLeaveTypes t ON t.LId = l.LeaveId JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE l.Status NOT IN ('Cancelled', 'Rejected') AND l.FromDate <= v_t AND l.ToDate >= v_f AND (p_EmployeeId IS NULL OR l.EmployeeId = p_EmployeeId)
      AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId);
END//
DROP PROCEDURE IF EXISTS uspGetEmployeeLeaveRegister//
CREATE PROCEDURE uspGetEmployeeLeaveRegister(IN p_EmployeeId INT, IN p_DepartmentId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11), IN p_leavetypeid INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, t.LName LeaveType, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate,
    CASE WHEN l.FN = 'Y' OR l.AN = 'Y' THEN 0.5 ELSE DATEDIFF(l.ToDate, l.FromDate) + 1 END NoOfDays, l.Status
    FROM tblLeaveRequests l JOIN tblLeaveTypes t ON t.LId = l.LeaveId JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE l.Status NOT IN ('Cancelled', 'Rejected') AND l.FromDate <= STR_TO_DATE(p_ToDate, '%d-%b-%Y') AND l.ToDate >= STR_TO_DATE(p_FromDate, '%d-%b-%Y')
      AND (p_EmployeeId IS NULL OR l.EmployeeId = p_EmployeeId) AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId)
      AND (p_leavetypeid IS NULL OR l.LeaveId = p_leavetypeid) ORDER BY e.EmployeeCode, l.FromDate;
END//
DROP PROCEDURE IF EXISTS uspGetEmployeePermissionRegister//
CREATE PROCEDURE uspGetEmployeePermissionRegister(IN p_EmployeeId INT, IN p_DepartmentId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, DATE_FORMAT(l.PermissionDate, '%d-%b-%Y') PermissionDate, l.PermissionTime
    FROM tblEmployeeLeaves l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE l.LeaveType = 'P' AND l.PermissionDate BETWEEN STR_TO_DATE(p_FromDate, '%d-%b-%Y') AND STR_TO_DATE(p_ToDate, '%d-%b-%Y')
      AND (p_EmployeeId IS NULL OR l.EmployeeId = p_EmployeeId) AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId) ORDER BY e.EmployeeCode, l.PermissionDate;
END//
DELIMITER ;
INSERT INTO tblDownloadDate (LastDownLoad) SELECT '2000-01-01' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM tblDownloadDate);
