DELIMITER //
-- a date and time in any form the code writes (dd-MMM-yyyy hh:mm tt, yyyy-MM-dd HH:mm:ss, dd/MM/yyyy ...)
DROP FUNCTION IF EXISTS fnDateTime//
CREATE FUNCTION fnDateTime(p VARCHAR(40)) RETURNS DATETIME DETERMINISTIC
BEGIN
  DECLARE v VARCHAR(40) DEFAULT TRIM(p);
  DECLARE d DATE; DECLARE t VARCHAR(20);
  DECLARE EXIT HANDLER FOR SQLEXCEPTION RETURN NULL; -- an impossible day (31-Feb) is NULL, not MariaDB's error
  IF v IS NULL OR v = '' THEN RETURN NULL; END IF;
  IF v REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}' THEN RETURN CAST(LEFT(v, 19) AS DATETIME); END IF;
  SET d = fnToDate(REGEXP_SUBSTR(v, '^([0-9]{1,2}[-/. ][A-Za-z]{3}[-/. ][0-9]{4}|[0-9]{1,2}[-/.][0-9]{1,2}[-/.][0-9]{4})'));
  IF d IS NULL THEN RETURN NULL; END IF;
  SET t = REGEXP_SUBSTR(v, '[0-9]{1,2}:[0-9]{2}(:[0-9]{2})? ?([AaPp][Mm])?$');
  IF t IS NULL OR t = '' THEN RETURN d; END IF;
  IF t REGEXP '[AaPp][Mm]$' THEN RETURN TIMESTAMP(d, TIME(STR_TO_DATE(REPLACE(UPPER(t), ' ', ''), IF(t REGEXP ':[0-9]{2}:', '%h:%i:%s%p', '%h:%i%p')))); END IF;
  RETURN TIMESTAMP(d, CAST(t AS TIME));
END//
DROP TRIGGER IF EXISTS trgOutingInsert//
CREATE TRIGGER trgOutingInsert BEFORE INSERT ON tblHostelOuting FOR EACH ROW
  SET NEW.ReturnDate = IF(@capRestoring IS NULL, IFNULL(DATE_FORMAT(fnDateTime(NEW.ReturnDate), '%Y-%m-%d %H:%i:%s'), NULLIF(NEW.ReturnDate, '')), NEW.ReturnDate)//
DROP TRIGGER IF EXISTS trgOutingUpdate//
CREATE TRIGGER trgOutingUpdate BEFORE UPDATE ON tblHostelOuting FOR EACH ROW
  SET NEW.ReturnDate = IF(@capRestoring IS NULL, IFNULL(DATE_FORMAT(fnDateTime(NEW.ReturnDate), '%Y-%m-%d %H:%i:%s'), NULLIF(NEW.ReturnDate, '')), NEW.ReturnDate)//

DROP PROCEDURE IF EXISTS uspDeRegisterFromHostel//
CREATE PROCEDURE uspDeRegisterFromHostel(IN p_RollNo VARCHAR(15), IN p_ReturnAmount DOUBLE, IN p_Remarks VARCHAR(200), IN p_deregdate VARCHAR(30))
BEGIN
  DECLARE v_Id INT;
  SELECT r.StudentId INTO v_Id FROM tblRollNumbers r JOIN tblHostelStudents h ON h.StudentId = r.StudentId WHERE r.RollNo = p_RollNo AND h.Status = 'A';
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The student is not staying in the hostel'; END IF;
  INSERT INTO tblHostelDeRegistrations (StudentId, RollNo, DeRegDate, ReturnAmount, Remarks)
    VALUES (v_Id, p_RollNo, IFNULL(DATE(fnDateTime(p_deregdate)), CURDATE()), IFNULL(p_ReturnAmount, 0), p_Remarks);
  UPDATE tblHostelStudents SET Status = 'L' WHERE StudentId = v_Id;
  UPDATE tblStudents SET HostelId = NULL, RoomNo = NULL WHERE StudentId = v_Id;
END//
DROP PROCEDURE IF EXISTS uspGetHostelDeregisterdStudents//
CREATE PROCEDURE uspGetHostelDeregisterdStudents(IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30))
BEGIN
  SELECT d.SerialNo, d.RollNo, s.FullName StudentName, b.ShortName Branch, h.HostelId, hs.HostelName, h.RoomNo, h.JoinDate, d.DeRegDate, d.ReturnAmount, d.Remarks
  FROM tblHostelDeRegistrations d JOIN tblStudents s ON s.StudentId = d.StudentId JOIN tblBranches b ON b.BranchId = s.BranchId
    LEFT JOIN tblHostelStudents h ON h.StudentId = d.StudentId LEFT JOIN tblHostels hs ON hs.HostelId = h.HostelId
  WHERE (p_FromDate IS NULL OR d.DeRegDate >= DATE(fnDateTime(p_FromDate))) AND (p_ToDate IS NULL OR d.DeRegDate <= DATE(fnDateTime(p_ToDate)))
  ORDER BY d.DeRegDate, d.RollNo;
END//
DROP PROCEDURE IF EXISTS uspUpdateRoomAllotment//
CREATE PROCEDURE uspUpdateRoomAllotment(IN p_StudentIds VARCHAR(8000), IN p_RoomNo VARCHAR(50), IN p_HostelId INT)
BEGIN
  UPDATE tblHostelStudents SET RoomNo = p_RoomNo, HostelId = p_HostelId WHERE FIND_IN_SET(StudentId, REPLACE(p_StudentIds, ' ', '')) AND Status = 'A';
  UPDATE tblStudents SET RoomNo = p_RoomNo, HostelId = p_HostelId WHERE FIND_IN_SET(StudentId, REPLACE(p_StudentIds, ' ', ''));
END//
-- outings: TransType O outing / L leave; ReportType C students out now, A all of a student, else outings in the date range
DROP PROCEDURE IF EXISTS uspGetHostelOutings//
CREATE PROCEDURE uspGetHostelOutings(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_TransType CHAR(1), IN p_rollno VARCHAR(15),
  IN p_ReportType CHAR(1), IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30), IN p_gender CHAR(1))
BEGIN
  SELECT o.SerialNo, o.RollNo, r.StudentName, b.ShortName Branch, sm.SemesterName Semester, o.TransType, o.OutingDate, o.ExpectedReturn, o.PermittedBy, o.Remarks,
    CAST(o.ReturnDate AS DATETIME) ReturnDate
  FROM tblHostelOuting o LEFT JOIN tblRollNumbers r ON r.RollNo = o.RollNo LEFT JOIN tblStudents s ON s.StudentId = r.StudentId
    LEFT JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
  WHERE (p_rollno IS NULL OR p_rollno = '' OR o.RollNo = p_rollno)
    AND (p_CourseId IS NULL OR p_CourseId = 0 OR r.CId = p_CourseId) AND (p_BranchId IS NULL OR p_BranchId = 0 OR r.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
    AND (p_SectionId IS NULL OR p_SectionId = 0 OR r.SectionId = p_SectionId) AND (p_TransType IS NULL OR o.TransType = p_TransType)
    AND (p_gender IS NULL OR s.Gender = p_gender)
    AND (p_ReportType IS NULL OR p_ReportType = 'A' OR p_ReportType = 'C' AND o.ReturnDate IS NULL
      OR p_ReportType NOT IN ('A', 'C') AND o.OutingDate >= fnDateTime(p_FromDate) AND o.OutingDate <= fnDateTime(p_ToDate))
    AND (p_TransType IS NULL OR p_ReportType IS NOT NULL OR o.ReturnDate IS NULL)
  ORDER BY o.OutingDate DESC, o.RollNo;
END//
DROP PROCEDURE IF EXISTS uspGetDataToHostelDataImport//
CREATE PROCEDURE uspGetDataToHostelDataImport()
BEGIN
  SELECT StudentId, HostelId, RoomNo, MenuType, JoinDate, CautionDeposit, AmountPaid FROM tblHostelStudents WHERE Status = 'A' ORDER BY StudentId;
  SELECT p.StudentId, p.MonthName, p.TotalAmount, p.AmountPaid, p.CautionDeposit, p.PaidOn FROM tblHostelFeePayments p
    JOIN tblHostelStudents h ON h.StudentId = p.StudentId AND h.Status = 'A' ORDER BY p.ReceiptId;
END//
DROP PROCEDURE IF EXISTS uspimporthostelreceipts//
CREATE PROCEDURE uspimporthostelreceipts(IN p_userid INT, IN p_sessionid VARCHAR(100))
BEGIN
  INSERT INTO tblHostelStudents (StudentId, HostelId, RoomNo, MenuType, JoinDate, CautionDeposit, AmountPaid, UserId)
    SELECT g.StudentId, g.HostelId, g.RoomNo, g.MenuType, g.JoinDate, g.CautionDeposit, g.AmountPaid, p_userid FROM tblHostelRegistration g
    JOIN tblStudents s ON s.StudentId = g.StudentId
    ON DUPLICATE KEY UPDATE HostelId = VALUES(HostelId), RoomNo = VALUES(RoomNo), MenuType = VALUES(MenuType), Status = 'A';
  INSERT INTO tblHostelFeePayments (StudentId, MonthName, TotalAmount, AmountPaid, CautionDeposit, PaidOn)
    SELECT t.StudentId, t.MonthName, t.TotalAmount, t.AmountPaid, t.CautionDeposit, t.PaidOn FROM tblTempHostelReceipts t JOIN tblStudents s ON s.StudentId = t.StudentId;
  DELETE FROM tblTempHostelReceipts;
  DELETE FROM tblHostelRegistration;
END//

DROP PROCEDURE IF EXISTS uspGetRevenueHeadGroups//
CREATE PROCEDURE uspGetRevenueHeadGroups()
BEGIN
  SELECT g.GroupId, g.GroupName, (SELECT COUNT(*) FROM tblRevenueHeads h WHERE h.GroupId = g.GroupId) Heads FROM tblRevenueHeadGroups g ORDER BY g.GroupName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateRevenueType//
CREATE PROCEDURE uspInsertUpdateRevenueType(IN p_Mode CHAR(1), IN p_RevHeadId INT, IN p_RevenueName VARCHAR(50), IN p_HeadType CHAR(1), IN p_accountno VARCHAR(50), IN p_displayorder INT)
BEGIN
  IF p_Mode = 'U' THEN
    UPDATE tblRevenueHeads SET RevenueName = p_RevenueName, HeadType = p_HeadType, AccountNo = NULLIF(p_accountno, ''), DisplayOrder = p_displayorder WHERE RevenueId = p_RevHeadId;
  ELSE
    INSERT INTO tblRevenueHeads (RevenueName, HeadType, AccountNo, DisplayOrder) VALUES (p_RevenueName, p_HeadType, NULLIF(p_accountno, ''), p_displayorder);
  END IF;
END//
-- all heads; SearchType R: the heads money is received under (not the exam-cell heads 2 and 3); SemesterId: the fee heads of that semester's year
DROP PROCEDURE IF EXISTS uspGetRevenueList//
CREATE PROCEDURE uspGetRevenueList(IN p_SearchType CHAR(1), IN p_SemesterId INT)
BEGIN
  SELECT h.RevenueId, h.RevenueName, h.HeadType, h.AccountNo, h.DisplayOrder, h.GroupId, g.GroupName
  FROM tblRevenueHeads h LEFT JOIN tblRevenueHeadGroups g ON g.GroupId = h.GroupId
  WHERE (p_SearchType IS NULL OR p_SearchType <> 'R' OR h.RevenueId NOT IN (2, 3))
    AND (p_SemesterId IS NULL OR EXISTS (SELECT 1 FROM tblFeeTypes f JOIN tblSemesters s ON s.CourseId = f.CourseId
      WHERE s.SemesterId = p_SemesterId AND f.RevenueId = h.RevenueId AND f.YearId IN (0, s.YearId)))
  ORDER BY IFNULL(h.DisplayOrder, 255), h.RevenueName;
END//
DROP PROCEDURE IF EXISTS uspDeleteRevenueHead//
CREATE PROCEDURE uspDeleteRevenueHead(IN p_RevHeadId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblAccReceiptDetails WHERE RevenueId = p_RevHeadId) OR EXISTS (SELECT 1 FROM tblAccReceipts WHERE RevenueId = p_RevHeadId) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: the revenue head has receipts';
  END IF;
  DELETE FROM tblRevenueHeads WHERE RevenueId = p_RevHeadId;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateAccExpenditureType//
CREATE PROCEDURE uspInsertUpdateAccExpenditureType(IN p_Mode CHAR(1), IN p_ExpHeadId INT, IN p_ExpenditureName VARCHAR(50))
BEGIN
  IF p_Mode = 'U' THEN
    UPDATE tblExpenditureHeads SET ExpenditureName = p_ExpenditureName WHERE ExpHeadId = p_ExpHeadId;
  ELSE
    INSERT INTO tblExpenditureHeads (ExpHeadId, ExpenditureName, ModuleId)
      SELECT IFNULL(MIN(t.ExpHeadId + 1), 1), p_ExpenditureName, 0 FROM (SELECT 0 ExpHeadId UNION ALL SELECT ExpHeadId FROM tblExpenditureHeads) t
      WHERE t.ExpHeadId < 254 AND NOT EXISTS (SELECT 1 FROM tblExpenditureHeads x WHERE x.ExpHeadId = t.ExpHeadId + 1);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteAccExpenditureHead//
CREATE PROCEDURE uspDeleteAccExpenditureHead(IN p_ExpHeadId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblAccExpenditures WHERE ExpenditureId = p_ExpHeadId) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: the expenditure head has payments';
  END IF;
  DELETE FROM tblExpenditureHeads WHERE ExpHeadId = p_ExpHeadId;
END//
-- a receipt of the accounts: one head (RevenueId, Amount) or several (StrRevenueId, StrAmount: comma lists); ReceivedFrom a roll number gives the student's
-- name, branch and semester; a college receipt gets the next receipt number
DROP PROCEDURE IF EXISTS uspInsertUpdateAccReceipts//
CREATE PROCEDURE uspInsertUpdateAccReceipts(INOUT p_SlNo INT, IN p_RevenueId VARCHAR(50), IN p_Amount INT, IN p_DOP VARCHAR(30), IN p_PayMethod CHAR(2), IN p_BankId INT,
  IN p_DDNo VARCHAR(20), IN p_Branch VARCHAR(50), IN p_DDDate VARCHAR(30), IN p_Narration VARCHAR(200), IN p_ReceivedFrom VARCHAR(50), OUT p_ReceiptNo VARCHAR(20),
  OUT p_StudentName VARCHAR(50), OUT p_StudentBranch VARCHAR(10), OUT p_Semester VARCHAR(30), IN p_UserId INT, IN p_IsDirectReceipt TINYINT(1),
  IN p_IsCollegeReceipt TINYINT(1), IN p_StrRevenueId VARCHAR(100), IN p_StrAmount VARCHAR(200), IN p_groupid INT, IN p_receivedby CHAR(1))
BEGIN
  DECLARE v_StudentId INT; DECLARE i INT DEFAULT 1; DECLARE n INT; DECLARE v_Rev VARCHAR(20); DECLARE v_Total INT DEFAULT 0;
  DECLARE v_Ids VARCHAR(100) DEFAULT TRIM(BOTH ',' FROM REPLACE(IFNULL(p_StrRevenueId, ''), ' ', ''));
  DECLARE v_Amts VARCHAR(200) DEFAULT TRIM(BOTH ',' FROM REPLACE(IFNULL(p_StrAmount, ''), ' ', ''));
  SELECT r.StudentId, LEFT(r.StudentName, 50), b.ShortName, s.SemesterName INTO v_StudentId, p_StudentName, p_StudentBranch, p_Semester
    FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE r.RollNo = p_ReceivedFrom;
  IF v_Ids = '' THEN SET v_Ids = p_RevenueId, v_Amts = p_Amount; END IF;
  IF IFNULL(p_SlNo, 0) > 0 THEN
    UPDATE tblAccReceipts SET RevenueId = SUBSTRING_INDEX(v_Ids, ',', 1), Amount = p_Amount, DOP = fnToDate(p_DOP), PayMethod = p_PayMethod, BankId = NULLIF(p_BankId, 0),
      DDNo = NULLIF(p_DDNo, ''), Branch = NULLIF(p_Branch, ''), DDDate = fnToDate(p_DDDate), Narration = p_Narration, ReceivedFrom = p_ReceivedFrom, StudentId = v_StudentId
      WHERE SlNo = p_SlNo;
    DELETE FROM tblAccReceiptDetails WHERE SlNo = p_SlNo;
    SELECT ReceiptNo INTO p_ReceiptNo FROM tblAccReceipts WHERE SlNo = p_SlNo;
  ELSE
    IF IFNULL(p_IsCollegeReceipt, 1) = 1 THEN
      SELECT CAST(IFNULL(MAX(CAST(ReceiptNo AS UNSIGNED)), 0) + 1 AS CHAR) INTO p_ReceiptNo FROM tblAccReceipts WHERE ReceiptNo REGEXP '^[0-9]+$' FOR UPDATE;
    END IF;
    INSERT INTO tblAccReceipts (ReceiptNo, RevenueId, Amount, DOP, PayMethod, BankId, DDNo, Branch, DDDate, Narration, ReceivedFrom, StudentId, IsCollegeReceipt, GroupId, ReceivedBy, UserId)
      VALUES (p_ReceiptNo, SUBSTRING_INDEX(v_Ids, ',', 1), IFNULL(p_Amount, 0), IFNULL(fnToDate(p_DOP), CURDATE()), p_PayMethod, NULLIF(p_BankId, 0), NULLIF(p_DDNo, ''), NULLIF(p_Branch, ''),
        fnToDate(p_DDDate), p_Narration, p_ReceivedFrom, v_StudentId, IFNULL(p_IsCollegeReceipt, 1), p_groupid, p_receivedby, p_UserId);
    SET p_SlNo = LAST_INSERT_ID();
  END IF;
  SET n = LENGTH(v_Ids) - LENGTH(REPLACE(v_Ids, ',', '')) + 1;
  WHILE i <= n DO
    SET v_Rev = SUBSTRING_INDEX(SUBSTRING_INDEX(v_Ids, ',', i), ',', -1);
    INSERT INTO tblAccReceiptDetails (SlNo, RevenueId, Amount) VALUES (p_SlNo, v_Rev, IFNULL(NULLIF(SUBSTRING_INDEX(SUBSTRING_INDEX(v_Amts, ',', i), ',', -1), ''), 0))
      ON DUPLICATE KEY UPDATE Amount = tblAccReceiptDetails.Amount + VALUES(Amount);
    SET i = i + 1;
  END WHILE;
  SELECT SUM(Amount) INTO v_Total FROM tblAccReceiptDetails WHERE SlNo = p_SlNo;
  IF IFNULL(p_Amount, 0) = 0 THEN UPDATE tblAccReceipts SET Amount = v_Total WHERE SlNo = p_SlNo; END IF;
END//
-- a payment of the accounts; a new one gets the next voucher number; a fee refund (ExpenditureId 255) names the due it refunds (refundslno)
DROP PROCEDURE IF EXISTS uspInsertUpdateAccExpenditures//
CREATE PROCEDURE uspInsertUpdateAccExpenditures(INOUT p_SlNo INT, IN p_ExpenditureId VARCHAR(50), IN p_Amount DOUBLE, IN p_DOP VARCHAR(30), IN p_PayMethod CHAR(2),
  IN p_BankId VARCHAR(50), IN p_DDNo VARCHAR(50), IN p_Branch VARCHAR(50), IN p_DDDate VARCHAR(30), IN p_Narration VARCHAR(200), IN p_PaidTo VARCHAR(50), IN p_UserId INT,
  INOUT p_voucherno VARCHAR(20), IN p_refundslno INT)
BEGIN
  -- a refund's lines are sent one after another with the SlNo the previous one gave back: each is a new payment
  IF IFNULL(p_SlNo, 0) > 0 AND IFNULL(p_refundslno, 0) = 0 THEN
    UPDATE tblAccExpenditures SET ExpenditureId = p_ExpenditureId, Amount = p_Amount, DOP = fnToDate(p_DOP), PayMethod = p_PayMethod, BankId = NULLIF(p_BankId, '0'),
      DDNo = NULLIF(p_DDNo, ''), Branch = NULLIF(p_Branch, ''), DDDate = fnToDate(p_DDDate), Narration = p_Narration, PaidTo = p_PaidTo WHERE SlNo = p_SlNo;
    SELECT VoucherNo INTO p_voucherno FROM tblAccExpenditures WHERE SlNo = p_SlNo;
  ELSE
    SELECT CAST(IFNULL(MAX(CAST(VoucherNo AS UNSIGNED)), 0) + 1 AS CHAR) INTO p_voucherno FROM tblAccExpenditures WHERE VoucherNo REGEXP '^[0-9]+$' FOR UPDATE;
    INSERT INTO tblAccExpenditures (VoucherNo, ExpenditureId, Amount, DOP, PayMethod, BankId, DDNo, Branch, DDDate, Narration, PaidTo, UserId, RefundSlNo)
      VALUES (p_voucherno, p_ExpenditureId, IFNULL(p_Amount, 0), IFNULL(fnToDate(p_DOP), CURDATE()), p_PayMethod, NULLIF(NULLIF(p_BankId, '0'), ''), NULLIF(p_DDNo, ''),
        NULLIF(p_Branch, ''), fnToDate(p_DDDate), p_Narration, p_PaidTo, p_UserId, NULLIF(p_refundslno, 0));
    SET p_SlNo = LAST_INSERT_ID();
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateExamGrants//
CREATE PROCEDURE uspInsertUpdateExamGrants(INOUT p_GrantId INT, IN p_GrantAmount INT, IN p_GrantDate VARCHAR(30), IN p_PayMethod CHAR(2), IN p_BankId INT, IN p_DDNo VARCHAR(20),
  IN p_Branch VARCHAR(50), IN p_DDDate VARCHAR(30), IN p_Narration VARCHAR(200), IN p_ReceivedFrom CHAR(1))
BEGIN
  IF IFNULL(p_GrantId, 0) > 0 THEN
    UPDATE tblExamGrants SET GrantAmount = p_GrantAmount, GrantDate = fnToDate(p_GrantDate), PayMethod = p_PayMethod, BankId = NULLIF(p_BankId, 0), DDNo = NULLIF(p_DDNo, ''),
      Branch = NULLIF(p_Branch, ''), DDDate = fnToDate(p_DDDate), Narration = p_Narration, ReceivedFrom = p_ReceivedFrom WHERE GrantId = p_GrantId;
  ELSE
    INSERT INTO tblExamGrants (GrantAmount, GrantDate, PayMethod, BankId, DDNo, Branch, DDDate, Narration, ReceivedFrom)
      VALUES (p_GrantAmount, IFNULL(fnToDate(p_GrantDate), CURDATE()), p_PayMethod, NULLIF(p_BankId, 0), NULLIF(p_DDNo, ''), NULLIF(p_Branch, ''), fnToDate(p_DDDate), p_Narration, p_ReceivedFrom);
    SET p_GrantId = LAST_INSERT_ID();
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetExamGrants//
CREATE PROCEDURE uspGetExamGrants(IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30), IN p_RecFrom CHAR(1))
BEGIN
  SELECT g.GrantId, g.GrantDate, g.GrantAmount, g.PayMethod, g.BankId, b.BankName, g.DDNo, g.Branch, g.DDDate, g.Narration, g.ReceivedFrom
  FROM tblExamGrants g LEFT JOIN tblBanks b ON b.BankId = g.BankId
  WHERE (p_FromDate IS NULL OR g.GrantDate >= DATE(fnDateTime(p_FromDate))) AND (p_ToDate IS NULL OR g.GrantDate <= DATE(fnDateTime(p_ToDate)))
    AND (p_RecFrom IS NULL OR g.ReceivedFrom = p_RecFrom)
  ORDER BY g.GrantDate, g.GrantId;
END//
DELIMITER ;
