DELIMITER //
DROP PROCEDURE IF EXISTS uspInsertUpdateHostel//
CREATE PROCEDURE uspInsertUpdateHostel(IN p_HostelId INT, IN p_HostelName VARCHAR(150), IN p_HostelType VARCHAR(25))
BEGIN
  IF IFNULL(p_HostelId, 0) > 0 THEN UPDATE tblHostels SET HostelName = p_HostelName, HostelType = p_HostelType WHERE HostelId = p_HostelId;
  ELSE INSERT INTO tblHostels (HostelName, HostelType) VALUES (p_HostelName, p_HostelType); END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteHostel//
CREATE PROCEDURE uspDeleteHostel(IN p_HostelId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblHostelRooms WHERE HostelId = p_HostelId) OR EXISTS (SELECT 1 FROM tblHostelStudents WHERE HostelId = p_HostelId) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: the hostel has rooms';
  END IF;
  DELETE FROM tblHostels WHERE HostelId = p_HostelId;
END//
DROP PROCEDURE IF EXISTS uspGetHostels//
CREATE PROCEDURE uspGetHostels(IN p_WithCapacity TINYINT(1))
BEGIN
  IF IFNULL(p_WithCapacity, 0) = 1 THEN
    SELECT h.HostelId, h.HostelName, h.HostelType, IFNULL((SELECT SUM(RoomCapacity) FROM tblHostelRooms r WHERE r.HostelId = h.HostelId), 0) Capacity,
      (SELECT COUNT(*) FROM tblHostelStudents s WHERE s.HostelId = h.HostelId AND s.Status = 'A') Occupied
    FROM tblHostels h ORDER BY h.HostelName;
  ELSE
    SELECT HostelId, HostelName, HostelType FROM tblHostels ORDER BY HostelName;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHostelsReportData//
CREATE PROCEDURE uspGetHostelsReportData(IN p_HostelId INT, IN p_RoomType VARCHAR(25))
BEGIN
  SELECT HostelId, HostelName, HostelType FROM tblHostels WHERE p_HostelId IS NULL OR HostelId = p_HostelId ORDER BY HostelName;
  SELECT r.HostelId, h.HostelName, r.RoomNo, t.RoomType, r.RoomCapacity, (SELECT COUNT(*) FROM tblHostelStudents s WHERE s.HostelId = r.HostelId AND s.RoomNo = r.RoomNo AND s.Status = 'A') Occupied,
    r.ReadingTable, r.Chair, r.BedCot, r.Light, r.Fan, r.InternetConnection, r.Others
  FROM tblHostelRooms r JOIN tblHostels h ON h.HostelId = r.HostelId LEFT JOIN tblHostelRoomTypes t ON t.TypeId = r.RoomType
  WHERE (p_HostelId IS NULL OR r.HostelId = p_HostelId) AND (p_RoomType IS NULL OR t.RoomType = p_RoomType) ORDER BY h.HostelName, r.RoomNo;
  SELECT s.HostelId, s.RoomNo, r.RollNo, r.StudentName, b.ShortName Branch, sm.SemesterName Semester FROM tblHostelStudents s JOIN tblRollNumbers r ON r.StudentId = s.StudentId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId LEFT JOIN tblHostelRooms hr ON hr.HostelId = s.HostelId AND hr.RoomNo = s.RoomNo
    LEFT JOIN tblHostelRoomTypes t ON t.TypeId = hr.RoomType
  WHERE s.Status = 'A' AND (p_HostelId IS NULL OR s.HostelId = p_HostelId) AND (p_RoomType IS NULL OR t.RoomType = p_RoomType) ORDER BY s.HostelId, s.RoomNo, r.RollNo;
END//
DROP PROCEDURE IF EXISTS uspgethostelroomtypes//
CREATE PROCEDURE uspgethostelroomtypes()
BEGIN
  SELECT TypeId, RoomType, Amount FROM tblHostelRoomTypes ORDER BY RoomType;
END//
DROP PROCEDURE IF EXISTS uspsavehostelroomtype//
CREATE PROCEDURE uspsavehostelroomtype(IN p_mode CHAR(1), IN p_typeid INT, IN p_roomtype VARCHAR(20), IN p_roomamount DECIMAL(18,2))
BEGIN
  IF p_mode = 'D' THEN
    IF EXISTS (SELECT 1 FROM tblHostelRooms WHERE RoomType = p_typeid) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: rooms are of this type';
    END IF;
    DELETE FROM tblHostelRoomTypes WHERE TypeId = p_typeid;
  ELSEIF p_mode = 'U' THEN UPDATE tblHostelRoomTypes SET RoomType = p_roomtype, Amount = IFNULL(p_roomamount, 0) WHERE TypeId = p_typeid;
  ELSE INSERT INTO tblHostelRoomTypes (RoomType, Amount) VALUES (p_roomtype, IFNULL(p_roomamount, 0)); END IF;
END//

-- day book and profit and loss of the heads: credits are the receipts of a revenue head, debits the payments of the expenditure head of that id;
-- the third table is each head's balance before FromDate. FromDate alone: that day; with ToDate: the range
DROP PROCEDURE IF EXISTS uspGetDayBook//
CREATE PROCEDURE uspGetDayBook(IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30), IN p_HeadId INT)
BEGIN
  DECLARE v_From DATE DEFAULT DATE(fnDateTime(p_FromDate));
  DECLARE v_To DATE DEFAULT IFNULL(DATE(fnDateTime(p_ToDate)), DATE(fnDateTime(p_FromDate)));
  SELECT d.RevenueId HeadId, h.RevenueName HeadName, a.DOP, a.ReceiptNo, CONCAT(IFNULL(NULLIF(a.ReceivedFrom, ''), '-'), IFNULL(CONCAT(' (', NULLIF(a.Narration, ''), ')'), '')) Person, d.Amount
  FROM tblAccReceipts a JOIN tblAccReceiptDetails d ON d.SlNo = a.SlNo LEFT JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
  WHERE a.DOP BETWEEN v_From AND v_To AND (p_HeadId IS NULL OR d.RevenueId = p_HeadId) ORDER BY a.DOP, a.SlNo;
  SELECT e.ExpenditureId HeadId, x.ExpenditureName HeadName, e.DOP, e.VoucherNo, CONCAT(IFNULL(NULLIF(e.PaidTo, ''), '-'), IFNULL(CONCAT(' (', NULLIF(e.Narration, ''), ')'), '')) Person, e.Amount
  FROM tblAccExpenditures e LEFT JOIN tblExpenditureHeads x ON x.ExpHeadId = e.ExpenditureId
  WHERE e.DOP BETWEEN v_From AND v_To AND (p_HeadId IS NULL OR e.ExpenditureId = p_HeadId) ORDER BY e.DOP, e.SlNo;
  -- revenue heads (credits) and expenditure heads (debits) are numbered apart, so a head's number names one of each: its opening takes only the
  -- side(s) whose rows the report lists for it (an expenditure head's ledger of payments is not opened with an earlier receipt of the revenue head of that number)
  SELECT t.HeadId, SUM(t.Amount) OPBalAmount FROM (
    SELECT d.RevenueId HeadId, d.Amount FROM tblAccReceipts a JOIN tblAccReceiptDetails d ON d.SlNo = a.SlNo WHERE a.DOP < v_From
      AND (EXISTS (SELECT 1 FROM tblAccReceipts a2 JOIN tblAccReceiptDetails d2 ON d2.SlNo = a2.SlNo WHERE d2.RevenueId = d.RevenueId AND a2.DOP BETWEEN v_From AND v_To)
        OR NOT EXISTS (SELECT 1 FROM tblAccExpenditures e2 WHERE e2.ExpenditureId = d.RevenueId AND e2.DOP BETWEEN v_From AND v_To))
    UNION ALL SELECT e.ExpenditureId, -e.Amount FROM tblAccExpenditures e WHERE e.DOP < v_From
      AND (EXISTS (SELECT 1 FROM tblAccExpenditures e2 WHERE e2.ExpenditureId = e.ExpenditureId AND e2.DOP BETWEEN v_From AND v_To)
        OR NOT EXISTS (SELECT 1 FROM tblAccReceipts a2 JOIN tblAccReceiptDetails d2 ON d2.SlNo = a2.SlNo WHERE d2.RevenueId = e.ExpenditureId AND a2.DOP BETWEEN v_From AND v_To))
    UNION ALL SELECT p_HeadId, 0 FROM DUAL WHERE p_HeadId IS NOT NULL) t
  WHERE p_HeadId IS NULL OR t.HeadId = p_HeadId GROUP BY t.HeadId ORDER BY t.HeadId;
END//
-- the day book of cash and bank: receipts and payments from ondate to todate; opening balances of cash (PayMethod CA) and bank (the rest) before ondate
DROP PROCEDURE IF EXISTS uspgetdaybooknew//
CREATE PROCEDURE uspgetdaybooknew(IN p_ondate VARCHAR(30), INOUT p_cashopbalance DOUBLE, INOUT p_bankopbalance DOUBLE, IN p_todate VARCHAR(30), IN p_withnarration TINYINT(1))
BEGIN
  DECLARE v_From DATE DEFAULT DATE(fnDateTime(p_ondate));
  DECLARE v_To DATE DEFAULT IFNULL(DATE(fnDateTime(p_todate)), DATE(fnDateTime(p_ondate)));
  SELECT IFNULL(SUM(IF(t.Cash, t.Amount, 0)), 0), IFNULL(SUM(IF(t.Cash, 0, t.Amount)), 0) INTO p_cashopbalance, p_bankopbalance FROM (
    SELECT IFNULL(PayMethod, 'CA') = 'CA' Cash, Amount FROM tblAccReceipts WHERE DOP < v_From
    UNION ALL SELECT IFNULL(PayMethod, 'CA') = 'CA', -Amount FROM tblAccExpenditures WHERE DOP < v_From) t;
  SELECT a.DOP, a.ReceiptNo, h.RevenueName HeadName, a.ReceivedFrom Person, a.PayMethod, a.DDNo, d.Amount, IF(IFNULL(p_withnarration, 0) = 1, a.Narration, NULL) Narration
  FROM tblAccReceipts a JOIN tblAccReceiptDetails d ON d.SlNo = a.SlNo LEFT JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
  WHERE a.DOP BETWEEN v_From AND v_To ORDER BY a.DOP, a.SlNo;
  SELECT e.DOP, e.VoucherNo, x.ExpenditureName HeadName, e.PaidTo Person, e.PayMethod, e.DDNo, e.Amount, IF(IFNULL(p_withnarration, 0) = 1, e.Narration, NULL) Narration
  FROM tblAccExpenditures e LEFT JOIN tblExpenditureHeads x ON x.ExpHeadId = e.ExpenditureId
  WHERE e.DOP BETWEEN v_From AND v_To ORDER BY e.DOP, e.SlNo;
END//
DROP PROCEDURE IF EXISTS uspGetAccReceipts//
CREATE PROCEDURE uspGetAccReceipts(IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30), IN p_headid VARCHAR(1000), IN p_courseid INT)
BEGIN
  SELECT a.SlNo, a.ReceiptNo, a.DOP, d.RevenueId, h.RevenueName, d.Amount, a.ReceivedFrom, r.StudentName, a.PayMethod, a.DDNo, a.DDDate, b.BankName, a.Narration
  FROM tblAccReceipts a JOIN tblAccReceiptDetails d ON d.SlNo = a.SlNo LEFT JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    LEFT JOIN tblRollNumbers r ON r.StudentId = a.StudentId LEFT JOIN tblBanks b ON b.BankId = a.BankId
  WHERE a.DOP BETWEEN DATE(fnDateTime(p_fromdate)) AND DATE(fnDateTime(p_todate))
    AND (p_headid IS NULL OR p_headid = '' OR FIND_IN_SET(d.RevenueId, REPLACE(p_headid, ' ', ''))) AND (p_courseid IS NULL OR r.CId = p_courseid)
  ORDER BY a.DOP, a.SlNo;
END//
-- a college bank account's deposits (credits) and withdrawals and payments from it (debits), with the balance before fromdate
DROP PROCEDURE IF EXISTS uspgetbanktransactions//
CREATE PROCEDURE uspgetbanktransactions(IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30), IN p_bankacno VARCHAR(50), INOUT p_bankopbalance DOUBLE)
BEGIN
  DECLARE v_From DATE DEFAULT DATE(fnDateTime(p_fromdate)); DECLARE v_To DATE DEFAULT DATE(fnDateTime(p_todate));
  SELECT IFNULL((SELECT OpeningBalance FROM tblBankAccounts WHERE AccNo = p_bankacno), 0)
    + IFNULL((SELECT SUM(IF(TransType = 'D', Amount, -Amount)) FROM tblBankCashTransactions WHERE AccNo = p_bankacno AND TransDate < v_From), 0)
    - IFNULL((SELECT SUM(Amount) FROM tblAccExpenditures WHERE BankId = p_bankacno AND IFNULL(PayMethod, 'CA') <> 'CA' AND DOP < v_From), 0) INTO p_bankopbalance;
  SELECT t.TransDate, t.Particulars, t.Credit, t.Debit FROM (
    SELECT TransDate, IFNULL(Narration, IF(TransType = 'D', 'Deposit', 'Withdrawal')) Particulars, IF(TransType = 'D', Amount, 0) Credit, IF(TransType = 'D', 0, Amount) Debit, SerialNo Seq
    FROM tblBankCashTransactions WHERE AccNo = p_bankacno AND TransDate BETWEEN v_From AND v_To
    UNION ALL SELECT DOP, CONCAT(IFNULL(PaidTo, ''), IFNULL(CONCAT(' - ', DDNo), '')), 0, Amount, SlNo FROM tblAccExpenditures
    WHERE BankId = p_bankacno AND IFNULL(PayMethod, 'CA') <> 'CA' AND DOP BETWEEN v_From AND v_To) t ORDER BY t.TransDate, t.Seq;
END//
DROP PROCEDURE IF EXISTS uspGetAccountsExpenditures//
CREATE PROCEDURE uspGetAccountsExpenditures(IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30), IN p_headid INT)
BEGIN
  SELECT e.SlNo, e.VoucherNo, e.DOP, e.ExpenditureId, IF(e.ExpenditureId = 255, 'Fee Refund', x.ExpenditureName) ExpenditureName, e.Amount, e.PaidTo, e.PayMethod, e.BankId, e.DDNo,
    e.DDDate, e.Narration, e.ChequeIssued
  FROM tblAccExpenditures e LEFT JOIN tblExpenditureHeads x ON x.ExpHeadId = e.ExpenditureId
  WHERE e.DOP BETWEEN DATE(fnDateTime(p_FromDate)) AND DATE(fnDateTime(p_ToDate)) AND (p_headid IS NULL OR e.ExpenditureId = p_headid)
  ORDER BY e.DOP, e.SlNo;
END//
-- hostel students of a hostel / room, their class and today's attendance percentage is not kept here: the class and room are listed
DROP PROCEDURE IF EXISTS uspgethostelstudentsattendance//
CREATE PROCEDURE uspgethostelstudentsattendance(IN p_hostelid INT, IN p_roomno VARCHAR(5))
BEGIN
  SELECT s.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, sm.SemesterName Semester, r.SectionId, h.HostelName, s.RoomNo
  FROM tblHostelStudents s JOIN tblRollNumbers r ON r.StudentId = s.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId LEFT JOIN tblHostels h ON h.HostelId = s.HostelId
  WHERE s.Status = 'A' AND (p_hostelid IS NULL OR s.HostelId = p_hostelid) AND (p_roomno IS NULL OR s.RoomNo = p_roomno) ORDER BY s.HostelId, s.RoomNo, r.RollNo;
END//
DROP PROCEDURE IF EXISTS uspGetEmpHostelSubscriptions//
CREATE PROCEDURE uspGetEmpHostelSubscriptions(IN p_HostelId INT, IN p_RoomId VARCHAR(4))
BEGIN
  SELECT g.EmployeeId, e.EmployeeCode, e.EmployeeName, g.HostelId, h.HostelName, g.RoomNo, g.FromDate, g.Status
  FROM tblEmpHostelRegistration g JOIN tblEmployees e ON e.EmployeeId = g.EmployeeId LEFT JOIN tblHostels h ON h.HostelId = g.HostelId
  WHERE g.Status = 'A' AND (IFNULL(p_HostelId, 0) = 0 OR g.HostelId = p_HostelId) AND (IFNULL(p_RoomId, '') IN ('', '0', '-') OR g.RoomNo = p_RoomId)
  ORDER BY g.HostelId, g.RoomNo, e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspGetEmpTransportSubscriptions//
CREATE PROCEDURE uspGetEmpTransportSubscriptions(IN p_RouteId INT, IN p_HaltId INT)
BEGIN
  SELECT g.EmployeeId, e.EmployeeCode, e.EmployeeName, g.Route, g.Halt, g.FromDate, g.Status
  FROM tblEmployeeHalts g JOIN tblEmployees e ON e.EmployeeId = g.EmployeeId
  WHERE g.Status = 'A' AND (IFNULL(p_RouteId, 0) = 0 OR g.Route IN (SELECT RouteNo FROM tblRoutes WHERE RouteId = p_RouteId) OR g.Route = CAST(p_RouteId AS CHAR))
    AND (IFNULL(p_HaltId, 0) = 0 OR g.Halt IN (SELECT HaltName FROM tblHalts WHERE HaltId = p_HaltId) OR g.Halt = CAST(p_HaltId AS CHAR))
  ORDER BY g.Route, g.Halt, e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspCheckOccupancy//
CREATE PROCEDURE uspCheckOccupancy(IN p_RoomNo VARCHAR(50), IN p_HostelId INT, INOUT p_CurOcc INT, INOUT p_ActOcc INT)
BEGIN
  SELECT IFNULL((SELECT RoomCapacity FROM tblHostelRooms WHERE HostelId = p_HostelId AND RoomNo = p_RoomNo), 0) INTO p_ActOcc;
  SELECT (SELECT COUNT(*) FROM tblHostelStudents WHERE HostelId = p_HostelId AND RoomNo = p_RoomNo AND Status = 'A')
    + (SELECT COUNT(*) FROM tblEmpHostelRegistration WHERE HostelId = p_HostelId AND RoomNo = p_RoomNo AND Status = 'A') INTO p_CurOcc;
END//
-- the mess stores: receipts from suppliers and issues, with their items (G general items, else special menu items)
DROP PROCEDURE IF EXISTS uspsearchhostelreceipts//
CREATE PROCEDURE uspsearchhostelreceipts(IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  SELECT r.ReceiptId, r.ReceiptDate, r.SupplierId, s.SupplierName, r.BillNumber, r.ItemsType,
    (SELECT IFNULL(SUM(d.Quantity * IFNULL(d.Rate, 0)), 0) FROM tblHostelReceiptDetails d WHERE d.ReceiptId = r.ReceiptId) Amount
  FROM tblHostelReceipts r LEFT JOIN tblHostelSuppliers s ON s.SupplierId = r.SupplierId
  WHERE (p_fromdate IS NULL OR r.ReceiptDate >= DATE(fnDateTime(p_fromdate))) AND (p_todate IS NULL OR r.ReceiptDate <= DATE(fnDateTime(p_todate)))
  ORDER BY r.ReceiptDate, r.ReceiptId;
END//
DROP PROCEDURE IF EXISTS uspgethostelreceiptdetails//
CREATE PROCEDURE uspgethostelreceiptdetails(IN p_receiptid INT)
BEGIN
  SELECT d.ReceiptId, d.ItemId, IFNULL(g.ItemName, m.ItemName) ItemName, IFNULL(g.ItemUnits, m.ItemUnits) ItemUnits, d.Quantity, d.Rate, d.Quantity * IFNULL(d.Rate, 0) Amount
  FROM tblHostelReceiptDetails d JOIN tblHostelReceipts r ON r.ReceiptId = d.ReceiptId
    LEFT JOIN tblHostelGeneralItems g ON r.ItemsType = 'G' AND g.ItemId = d.ItemId LEFT JOIN tblHostelSpecialMenuItems m ON r.ItemsType <> 'G' AND m.ItemId = d.ItemId
  WHERE d.ReceiptId = p_receiptid ORDER BY ItemName;
END//
DROP PROCEDURE IF EXISTS uspsearchhostelissues//
CREATE PROCEDURE uspsearchhostelissues(IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  SELECT i.IssueId, i.IssueDate, i.ItemType, (SELECT COUNT(*) FROM tblHostelIssueDetails d WHERE d.IssueId = i.IssueId) Items,
    (SELECT IFNULL(SUM(d.Quantity * IFNULL(d.Rate, 0)), 0) FROM tblHostelIssueDetails d WHERE d.IssueId = i.IssueId) Amount
  FROM tblHostelIssues i
  WHERE (p_fromdate IS NULL OR i.IssueDate >= DATE(fnDateTime(p_fromdate))) AND (p_todate IS NULL OR i.IssueDate <= DATE(fnDateTime(p_todate)))
  ORDER BY i.IssueDate, i.IssueId;
END//
DROP PROCEDURE IF EXISTS uspgethostelissuedetails//
CREATE PROCEDURE uspgethostelissuedetails(IN p_issueid INT)
BEGIN
  SELECT d.IssueId, d.ItemId, IFNULL(g.ItemName, m.ItemName) ItemName, IFNULL(g.ItemUnits, m.ItemUnits) ItemUnits, d.Quantity, d.Rate, d.Quantity * IFNULL(d.Rate, 0) Amount
  FROM tblHostelIssueDetails d JOIN tblHostelIssues i ON i.IssueId = d.IssueId
    LEFT JOIN tblHostelGeneralItems g ON i.ItemType = 'G' AND g.ItemId = d.ItemId LEFT JOIN tblHostelSpecialMenuItems m ON i.ItemType <> 'G' AND m.ItemId = d.ItemId
  WHERE d.IssueId = p_issueid ORDER BY ItemName;
END//
DROP PROCEDURE IF EXISTS uspgethosteingredientbilldetails//
CREATE PROCEDURE uspgethosteingredientbilldetails(IN p_supplierid INT, IN p_fromdate VARCHAR(20), IN p_todate VARCHAR(20))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpHostelReceipts;
  CREATE TEMPORARY TABLE tmpHostelReceipts AS SELECT r.ReceiptId, r.ReceiptDate, r.SupplierId, s.SupplierName, r.BillNumber, r.ItemsType
    FROM tblHostelReceipts r LEFT JOIN tblHostelSuppliers s ON s.SupplierId = r.SupplierId
    WHERE (p_supplierid IS NULL OR r.SupplierId = p_supplierid) AND (p_fromdate IS NULL OR r.ReceiptDate BETWEEN DATE(fnDateTime(p_fromdate)) AND DATE(fnDateTime(p_todate)));
  SELECT * FROM tmpHostelReceipts ORDER BY ReceiptDate, ReceiptId;
  SELECT d.ReceiptId, d.ItemId, IFNULL(g.ItemName, m.ItemName) ItemName, IFNULL(g.ItemUnits, m.ItemUnits) ItemUnits, d.Quantity, d.Rate, d.Quantity * IFNULL(d.Rate, 0) Amount
  FROM tmpHostelReceipts r JOIN tblHostelReceiptDetails d ON d.ReceiptId = r.ReceiptId
    LEFT JOIN tblHostelGeneralItems g ON r.ItemsType = 'G' AND g.ItemId = d.ItemId LEFT JOIN tblHostelSpecialMenuItems m ON r.ItemsType <> 'G' AND m.ItemId = d.ItemId
  ORDER BY d.ReceiptId, ItemName;
  DROP TEMPORARY TABLE tmpHostelReceipts;
END//
DROP PROCEDURE IF EXISTS uspgethosteingredientissuedetails//
CREATE PROCEDURE uspgethosteingredientissuedetails(IN p_itemid INT, IN p_fromdate VARCHAR(20), IN p_todate VARCHAR(20))
BEGIN
  SELECT i.IssueId, i.IssueDate, i.ItemType, d.ItemId, IFNULL(g.ItemName, m.ItemName) ItemName, IFNULL(g.ItemUnits, m.ItemUnits) ItemUnits, d.Quantity, d.Rate,
    d.Quantity * IFNULL(d.Rate, 0) Amount
  FROM tblHostelIssues i JOIN tblHostelIssueDetails d ON d.IssueId = i.IssueId
    LEFT JOIN tblHostelGeneralItems g ON i.ItemType = 'G' AND g.ItemId = d.ItemId LEFT JOIN tblHostelSpecialMenuItems m ON i.ItemType <> 'G' AND m.ItemId = d.ItemId
  WHERE (p_itemid IS NULL OR d.ItemId = p_itemid) AND (p_fromdate IS NULL OR i.IssueDate BETWEEN DATE(fnDateTime(p_fromdate)) AND DATE(fnDateTime(p_todate)))
  ORDER BY i.IssueDate, i.IssueId, ItemName;
  SELECT d.ItemId, IFNULL(g.ItemName, m.ItemName) ItemName, SUM(d.Quantity) Quantity, SUM(d.Quantity * IFNULL(d.Rate, 0)) Amount
  FROM tblHostelIssues i JOIN tblHostelIssueDetails d ON d.IssueId = i.IssueId
    LEFT JOIN tblHostelGeneralItems g ON i.ItemType = 'G' AND g.ItemId = d.ItemId LEFT JOIN tblHostelSpecialMenuItems m ON i.ItemType <> 'G' AND m.ItemId = d.ItemId
  WHERE (p_itemid IS NULL OR d.ItemId = p_itemid) AND (p_fromdate IS NULL OR i.IssueDate BETWEEN DATE(fnDateTime(p_fromdate)) AND DATE(fnDateTime(p_todate)))
  GROUP BY d.ItemId, ItemName ORDER BY ItemName;
END//
-- the stock of the general items of the categories given (comma list; empty or 0: all): received, issued and in hand
DROP PROCEDURE IF EXISTS uspgethostelstockregister//
CREATE PROCEDURE uspgethostelstockregister(IN p_cateoryids VARCHAR(100))
BEGIN
  SELECT g.ItemId, g.ItemName, g.CategoryId, c.CategoryName, g.ItemUnits, g.ItemRate, g.ReOrderLevel,
    IFNULL((SELECT SUM(d.Quantity) FROM tblHostelReceiptDetails d JOIN tblHostelReceipts r ON r.ReceiptId = d.ReceiptId WHERE r.ItemsType = 'G' AND d.ItemId = g.ItemId), 0) Received,
    IFNULL((SELECT SUM(d.Quantity) FROM tblHostelIssueDetails d JOIN tblHostelIssues i ON i.IssueId = d.IssueId WHERE i.ItemType = 'G' AND d.ItemId = g.ItemId), 0) Issued,
    g.CurrentStock
  FROM tblHostelGeneralItems g LEFT JOIN tblHostelItemCategories c ON c.CategoryId = g.CategoryId
  WHERE IFNULL(p_cateoryids, '') IN ('', '0') OR FIND_IN_SET(g.CategoryId, REPLACE(p_cateoryids, ' ', ''))
  ORDER BY c.CategoryName, g.ItemName;
END//
-- after a receipt or issue is changed or removed: no item may be left with less than nothing in stock
DROP PROCEDURE IF EXISTS uspcheckhostelavailablequantity//
CREATE PROCEDURE uspcheckhostelavailablequantity(IN p_mode CHAR(1), IN p_receiptid INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblHostelGeneralItems WHERE CurrentStock < 0) OR EXISTS (SELECT 1 FROM tblHostelSpecialMenuItems WHERE CurrentStock < 0) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Quantity not available in the stock';
  END IF;
END//
DELIMITER ;
