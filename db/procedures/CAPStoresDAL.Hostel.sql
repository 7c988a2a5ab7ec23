DELIMITER //
-- a new indent (IndentId 0) takes the next id; a changed one loses its items, which the caller copies in again
DROP PROCEDURE IF EXISTS uspInsertUpdateIndent//
CREATE PROCEDURE uspInsertUpdateIndent(INOUT p_IndentId INT, IN p_IndentType CHAR(1), IN p_DepartmentId INT, IN p_IndentDate VARCHAR(11), IN p_CatId INT, IN p_SubCatId INT)
BEGIN
  IF IFNULL(p_IndentId, 0) = 0 THEN
    SELECT IFNULL(MAX(IndentId), 0) + 1 INTO p_IndentId FROM tblIndents;
    INSERT INTO tblIndents (IndentId, IndentType, DepartmentId, IndentDate, CatId, SubCatId)
      VALUES (p_IndentId, p_IndentType, p_DepartmentId, IFNULL(fnToDate(p_IndentDate), CURDATE()), p_CatId, p_SubCatId);
  ELSE
    UPDATE tblIndents SET IndentType = IFNULL(p_IndentType, IndentType), DepartmentId = p_DepartmentId, IndentDate = IFNULL(fnToDate(p_IndentDate), IndentDate),
      CatId = IFNULL(p_CatId, CatId), SubCatId = IFNULL(p_SubCatId, SubCatId) WHERE IndentId = p_IndentId;
    DELETE FROM tblIndentsDetails WHERE IndentId = p_IndentId;
    DELETE FROM tblSystemsIndentsDetails WHERE IndentId = p_IndentId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHostelCharges//
CREATE PROCEDURE uspGetHostelCharges(OUT p_CautionDeposit INT, OUT p_RoomCharges INT)
BEGIN
  SELECT CautionDeposit, RoomCharges INTO p_CautionDeposit, p_RoomCharges FROM tblHostelCharges WHERE Id = 1;
END//
DROP PROCEDURE IF EXISTS uspUpdateHostelCharges//
CREATE PROCEDURE uspUpdateHostelCharges(IN p_CautionDeposit INT, IN p_RoomCharges INT)
BEGIN
  INSERT INTO tblHostelCharges (Id, CautionDeposit, RoomCharges) VALUES (1, IFNULL(p_CautionDeposit, 0), IFNULL(p_RoomCharges, 0))
    ON DUPLICATE KEY UPDATE CautionDeposit = VALUES(CautionDeposit), RoomCharges = VALUES(RoomCharges);
END//
-- Mode I new room, U change (oldroomno: its number before, if renamed), D remove; HostelId not given: hostel 1
DROP PROCEDURE IF EXISTS uspInsertUpdateHostelRoom//
CREATE PROCEDURE uspInsertUpdateHostelRoom(IN p_Mode CHAR(1), IN p_RoomNo VARCHAR(4), IN p_ReadingTable INT, IN p_Chair INT, IN p_BedCot INT, IN p_Light INT, IN p_Fan INT,
  IN p_InternetConnection TINYINT(1), IN p_Others VARCHAR(50), IN p_RoomCapacity INT, IN p_HostelId INT, IN p_RoomType INT, IN p_oldroomno VARCHAR(4))
BEGIN
  DECLARE v_Hostel INT DEFAULT IFNULL(NULLIF(p_HostelId, 0), 1);
  IF p_Mode = 'I' THEN
    INSERT INTO tblHostelRooms (HostelId, RoomNo, ReadingTable, Chair, BedCot, Light, Fan, InternetConnection, Others, RoomType, RoomCapacity)
      VALUES (v_Hostel, p_RoomNo, IFNULL(p_ReadingTable, 0), IFNULL(p_Chair, 0), IFNULL(p_BedCot, 0), IFNULL(p_Light, 0), IFNULL(p_Fan, 0), IFNULL(p_InternetConnection, 0),
        p_Others, NULLIF(p_RoomType, 0), IFNULL(p_RoomCapacity, 0));
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblHostelRooms WHERE HostelId = v_Hostel AND RoomNo = p_RoomNo;
  ELSE
    UPDATE tblHostelRooms SET RoomNo = p_RoomNo, ReadingTable = IFNULL(p_ReadingTable, 0), Chair = IFNULL(p_Chair, 0), BedCot = IFNULL(p_BedCot, 0), Light = IFNULL(p_Light, 0),
      Fan = IFNULL(p_Fan, 0), InternetConnection = IFNULL(p_InternetConnection, 0), Others = p_Others, RoomType = IFNULL(NULLIF(p_RoomType, 0), RoomType),
      RoomCapacity = IFNULL(p_RoomCapacity, RoomCapacity) WHERE HostelId = v_Hostel AND RoomNo = IFNULL(NULLIF(p_oldroomno, ''), p_RoomNo);
  END IF;
END//
-- the rooms (of a hostel / the one given; none: all) with how many stay in each
DROP PROCEDURE IF EXISTS uspHostelRoomDetails//
CREATE PROCEDURE uspHostelRoomDetails(IN p_RoomNo VARCHAR(4), IN p_hostelid INT)
BEGIN
  SELECT r.RoomNo, r.HostelId, h.HostelName, r.ReadingTable, r.Chair, r.BedCot, r.Light, r.Fan, r.InternetConnection, r.Others, r.RoomType, t.RoomType AS RoomTypeName,
    r.RoomCapacity, COUNT(s.StudentId) AS Occupied, r.RoomCapacity - COUNT(s.StudentId) AS Vacant
  FROM tblHostelRooms r LEFT JOIN tblHostels h ON h.HostelId = r.HostelId LEFT JOIN tblHostelRoomTypes t ON t.TypeId = r.RoomType
    LEFT JOIN tblHostelStudents s ON s.HostelId = r.HostelId AND s.RoomNo = r.RoomNo AND s.Status = 'A'
  WHERE (IFNULL(p_RoomNo, '') = '' OR r.RoomNo = p_RoomNo) AND (IFNULL(p_hostelid, 0) = 0 OR r.HostelId = p_hostelid)
  GROUP BY r.HostelId, r.RoomNo ORDER BY r.HostelId, LENGTH(r.RoomNo), r.RoomNo;
END//
DROP PROCEDURE IF EXISTS uspDeleteHostelRoom//
CREATE PROCEDURE uspDeleteHostelRoom(IN p_RoomNo VARCHAR(4), IN p_HostelId INT)
BEGIN
  DELETE FROM tblHostelRooms WHERE RoomNo = p_RoomNo AND HostelId = IFNULL(NULLIF(p_HostelId, 0), 1);
END//
-- IsCheckingRequired: refuse a room already full; the caution deposit and first payment are recorded as a payment
DROP PROCEDURE IF EXISTS uspHostelRegistration//
CREATE PROCEDURE uspHostelRegistration(IN p_RollNo VARCHAR(15), IN p_CautionDeposit INT, IN p_AmountBeingPaid INT, IN p_MenuType CHAR(1), IN p_RoomNo VARCHAR(4),
  IN p_IsCheckingRequired TINYINT(1), IN p_JoinDate VARCHAR(11), IN p_UserId INT, IN p_HostelId INT)
BEGIN
  DECLARE v_Id INT;
  DECLARE v_Hostel INT DEFAULT IFNULL(NULLIF(p_HostelId, 0), 1);
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid roll number'; END IF;
  IF IFNULL(p_IsCheckingRequired, 0) = 1 AND (SELECT r.RoomCapacity <= (SELECT COUNT(*) FROM tblHostelStudents s WHERE s.HostelId = r.HostelId AND s.RoomNo = r.RoomNo AND s.Status = 'A')
      FROM tblHostelRooms r WHERE r.HostelId = v_Hostel AND r.RoomNo = p_RoomNo) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Room is full';
  END IF;
  INSERT INTO tblHostelStudents (StudentId, HostelId, RoomNo, MenuType, JoinDate, CautionDeposit, AmountPaid, IsCheckingRequired, UserId, Status)
    VALUES (v_Id, v_Hostel, p_RoomNo, p_MenuType, IFNULL(fnToDate(p_JoinDate), CURDATE()), IFNULL(p_CautionDeposit, 0), IFNULL(p_AmountBeingPaid, 0), IFNULL(p_IsCheckingRequired, 0), p_UserId, 'A');
  UPDATE tblStudents SET HostelId = v_Hostel, RoomNo = p_RoomNo WHERE StudentId = v_Id;
  IF IFNULL(p_CautionDeposit, 0) + IFNULL(p_AmountBeingPaid, 0) > 0 THEN
    INSERT INTO tblHostelFeePayments (StudentId, MonthName, TotalAmount, AmountPaid, CautionDeposit, PaidOn)
      VALUES (v_Id, NULL, IFNULL(p_AmountBeingPaid, 0), IFNULL(p_AmountBeingPaid, 0), IFNULL(p_CautionDeposit, 0), IFNULL(fnToDate(p_JoinDate), CURDATE()));
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateHostelItemCategory//
CREATE PROCEDURE uspInsertUpdateHostelItemCategory(IN p_Mode CHAR(1), IN p_CategoryId INT, IN p_CategoryName VARCHAR(20))
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblHostelItemCategories (CategoryId, CategoryName) SELECT IFNULL(MAX(CategoryId), 0) + 1, p_CategoryName FROM tblHostelItemCategories;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblHostelItemCategories WHERE CategoryId = p_CategoryId;
  ELSE
    UPDATE tblHostelItemCategories SET CategoryName = p_CategoryName WHERE CategoryId = p_CategoryId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHostelItemCategories//
CREATE PROCEDURE uspGetHostelItemCategories()
BEGIN
  SELECT CategoryId, CategoryName FROM tblHostelItemCategories ORDER BY CategoryName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateHostelGeneralItem//
CREATE PROCEDURE uspInsertUpdateHostelGeneralItem(IN p_Mode CHAR(1), IN p_ItemId INT, IN p_ItemName VARCHAR(30), IN p_CategoryId INT, IN p_ItemRate DOUBLE, IN p_ItemUnits VARCHAR(10),
  IN p_CurrentStock DOUBLE, IN p_ReOrderLevel INT)
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblHostelGeneralItems (ItemId, ItemName, CategoryId, ItemRate, ItemUnits, CurrentStock, ReOrderLevel)
      SELECT IFNULL(MAX(ItemId), 0) + 1, p_ItemName, p_CategoryId, IFNULL(p_ItemRate, 0), p_ItemUnits, IFNULL(p_CurrentStock, 0), IFNULL(p_ReOrderLevel, 0) FROM tblHostelGeneralItems;
  ELSEIF p_Mode = 'D' THEN
    IF EXISTS (SELECT 1 FROM tblHostelIssueDetails d JOIN tblHostelIssues i ON i.IssueId = d.IssueId WHERE i.ItemType = 'G' AND d.ItemId = p_ItemId)
      OR EXISTS (SELECT 1 FROM tblHostelReceiptDetails d JOIN tblHostelReceipts r ON r.ReceiptId = d.ReceiptId WHERE r.ItemsType = 'G' AND d.ItemId = p_ItemId) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Item in use';
    END IF;
    DELETE FROM tblHostelGeneralItems WHERE ItemId = p_ItemId;
  ELSE
    UPDATE tblHostelGeneralItems SET ItemName = p_ItemName, CategoryId = p_CategoryId, ItemRate = IFNULL(p_ItemRate, 0), ItemUnits = p_ItemUnits,
      CurrentStock = IFNULL(p_CurrentStock, CurrentStock), ReOrderLevel = IFNULL(p_ReOrderLevel, 0) WHERE ItemId = p_ItemId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHostelGeneralItems//
CREATE PROCEDURE uspGetHostelGeneralItems(IN p_CategoryId INT)
BEGIN
  SELECT g.ItemId, g.ItemName, g.CategoryId, c.CategoryName, g.ItemRate, g.ItemUnits, g.CurrentStock, g.ReOrderLevel, IF(g.CurrentStock <= g.ReOrderLevel, 1, 0) AS ToReOrder
  FROM tblHostelGeneralItems g JOIN tblHostelItemCategories c ON c.CategoryId = g.CategoryId WHERE IFNULL(p_CategoryId, 0) = 0 OR g.CategoryId = p_CategoryId ORDER BY g.ItemName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateHostelSpecialMenuItem//
CREATE PROCEDURE uspInsertUpdateHostelSpecialMenuItem(IN p_Mode CHAR(1), IN p_ItemId INT, IN p_ItemName VARCHAR(30), IN p_ItemType CHAR(1), IN p_ItemRate DOUBLE, IN p_ItemUnits VARCHAR(10),
  IN p_CurrentStock DOUBLE, IN p_ReOrderLevel INT)
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblHostelSpecialMenuItems (ItemId, ItemName, ItemType, ItemRate, ItemUnits, CurrentStock, ReOrderLevel)
      SELECT IFNULL(MAX(ItemId), 0) + 1, p_ItemName, p_ItemType, IFNULL(p_ItemRate, 0), p_ItemUnits, IFNULL(p_CurrentStock, 0), IFNULL(p_ReOrderLevel, 0) FROM tblHostelSpecialMenuItems;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblHostelSpecialMenuItems WHERE ItemId = p_ItemId;
  ELSE
    UPDATE tblHostelSpecialMenuItems SET ItemName = p_ItemName, ItemType = p_ItemType, ItemRate = IFNULL(p_ItemRate, 0), ItemUnits = p_ItemUnits,
      CurrentStock = IFNULL(p_CurrentStock, CurrentStock), ReOrderLevel = IFNULL(p_ReOrderLevel, 0) WHERE ItemId = p_ItemId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHostelSpecialMenuItems//
CREATE PROCEDURE uspGetHostelSpecialMenuItems(IN p_ItemType CHAR(1))
BEGIN
  SELECT ItemId, ItemName, ItemType, ItemRate, ItemUnits, CurrentStock, ReOrderLevel FROM tblHostelSpecialMenuItems WHERE p_ItemType IS NULL OR ItemType = p_ItemType ORDER BY ItemName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateHostelSupplier//
CREATE PROCEDURE uspInsertUpdateHostelSupplier(IN p_Mode CHAR(1), IN p_SupplierId INT, IN p_SupplierName VARCHAR(50), IN p_Address VARCHAR(100), IN p_ContactNo VARCHAR(15), IN p_ContactPerson VARCHAR(50))
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblHostelSuppliers (SupplierId, SupplierName, Address, ContactNo, ContactPerson)
      SELECT IFNULL(MAX(SupplierId), 0) + 1, p_SupplierName, p_Address, p_ContactNo, p_ContactPerson FROM tblHostelSuppliers;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblHostelSuppliers WHERE SupplierId = p_SupplierId;
  ELSE
    UPDATE tblHostelSuppliers SET SupplierName = p_SupplierName, Address = p_Address, ContactNo = p_ContactNo, ContactPerson = p_ContactPerson WHERE SupplierId = p_SupplierId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHostelSuppliers//
CREATE PROCEDURE uspGetHostelSuppliers(IN p_SupplierId INT)
BEGIN
  SELECT SupplierId, SupplierName, Address, ContactNo, ContactPerson FROM tblHostelSuppliers WHERE p_SupplierId IS NULL OR SupplierId = p_SupplierId ORDER BY SupplierName;
END//
-- mode I (or none) a new issue whose id goes back; U changes the date and drops the items (copied in again); D takes item itemid off the issue (all items: the issue)
DROP PROCEDURE IF EXISTS uspInsertHostelItemsIssue//
CREATE PROCEDURE uspInsertHostelItemsIssue(IN p_mode CHAR(1), INOUT p_IssueId INT, IN p_IssueDate VARCHAR(11), IN p_ItemType CHAR(1), IN p_itemid INT)
BEGIN
  IF p_mode = 'D' THEN
    DELETE FROM tblHostelIssueDetails WHERE IssueId = p_IssueId AND (IFNULL(p_itemid, 0) = 0 OR ItemId = p_itemid);
    DELETE FROM tblHostelIssues WHERE IssueId = p_IssueId AND NOT EXISTS (SELECT 1 FROM tblHostelIssueDetails WHERE IssueId = p_IssueId);
  ELSEIF p_mode = 'U' AND IFNULL(p_IssueId, 0) > 0 THEN
    UPDATE tblHostelIssues SET IssueDate = IFNULL(fnToDate(p_IssueDate), IssueDate), ItemType = IFNULL(p_ItemType, ItemType) WHERE IssueId = p_IssueId;
    DELETE FROM tblHostelIssueDetails WHERE IssueId = p_IssueId;
  ELSE
    INSERT INTO tblHostelIssues (IssueDate, ItemType) VALUES (IFNULL(fnToDate(p_IssueDate), CURDATE()), p_ItemType);
    SET p_IssueId = LAST_INSERT_ID();
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertHostelItemReceipt//
CREATE PROCEDURE uspInsertHostelItemReceipt(IN p_mode CHAR(1), INOUT p_ReceiptId INT, IN p_ReceiptDate VARCHAR(11), IN p_SupplierId INT, IN p_BillNumber VARCHAR(10), IN p_ItemsType CHAR(1),
  IN p_itemid INT)
BEGIN
  IF p_mode = 'D' THEN
    DELETE FROM tblHostelReceiptDetails WHERE ReceiptId = p_ReceiptId AND (IFNULL(p_itemid, 0) = 0 OR ItemId = p_itemid);
    DELETE FROM tblHostelReceipts WHERE ReceiptId = p_ReceiptId AND NOT EXISTS (SELECT 1 FROM tblHostelReceiptDetails WHERE ReceiptId = p_ReceiptId);
  ELSEIF p_mode = 'U' AND IFNULL(p_ReceiptId, 0) > 0 THEN
    UPDATE tblHostelReceipts SET ReceiptDate = IFNULL(fnToDate(p_ReceiptDate), ReceiptDate), SupplierId = p_SupplierId, BillNumber = p_BillNumber,
      ItemsType = IFNULL(p_ItemsType, ItemsType) WHERE ReceiptId = p_ReceiptId;
    DELETE FROM tblHostelReceiptDetails WHERE ReceiptId = p_ReceiptId;
  ELSE
    INSERT INTO tblHostelReceipts (ReceiptDate, SupplierId, BillNumber, ItemsType) VALUES (IFNULL(fnToDate(p_ReceiptDate), CURDATE()), p_SupplierId, p_BillNumber, p_ItemsType);
    SET p_ReceiptId = LAST_INSERT_ID();
  END IF;
END//
-- the stock of the hostel's items follows their issues and receipts (ItemType G general items, else special menu items);
-- not while a restore copies the tables back (@capRestoring, db/master.sql): the stock is copied as it was
DROP PROCEDURE IF EXISTS uspMoveHostelStock//
CREATE PROCEDURE uspMoveHostelStock(IN p_ItemType CHAR(1), IN p_ItemId INT, IN p_Quantity DOUBLE)
BEGIN
  IF @capRestoring IS NOT NULL THEN DO 0;
  ELSEIF p_ItemType = 'G' THEN UPDATE tblHostelGeneralItems SET CurrentStock = CurrentStock + p_Quantity WHERE ItemId = p_ItemId;
  ELSE UPDATE tblHostelSpecialMenuItems SET CurrentStock = CurrentStock + p_Quantity WHERE ItemId = p_ItemId; END IF;
END//
-- an issue takes no more than the stock holds (the issue's lines are copied in one transaction, so a short line refuses the whole issue)
DROP TRIGGER IF EXISTS trgHostelIssueIns//
CREATE TRIGGER trgHostelIssueIns AFTER INSERT ON tblHostelIssueDetails FOR EACH ROW
BEGIN
  DECLARE v_Type CHAR(1) DEFAULT (SELECT ItemType FROM tblHostelIssues WHERE IssueId = NEW.IssueId);
  CALL uspMoveHostelStock(v_Type, NEW.ItemId, -NEW.Quantity);
  IF @capRestoring IS NULL AND IF(v_Type = 'G', (SELECT CurrentStock FROM tblHostelGeneralItems WHERE ItemId = NEW.ItemId),
      (SELECT CurrentStock FROM tblHostelSpecialMenuItems WHERE ItemId = NEW.ItemId)) < 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Quantity not available in the stock';
  END IF;
END//
DROP TRIGGER IF EXISTS trgHostelIssueDel//
CREATE TRIGGER trgHostelIssueDel AFTER DELETE ON tblHostelIssueDetails FOR EACH ROW
  CALL uspMoveHostelStock((SELECT ItemType FROM tblHostelIssues WHERE IssueId = OLD.IssueId), OLD.ItemId, OLD.Quantity)//
DROP TRIGGER IF EXISTS trgHostelReceiptIns//
CREATE TRIGGER trgHostelReceiptIns AFTER INSERT ON tblHostelReceiptDetails FOR EACH ROW
  CALL uspMoveHostelStock((SELECT ItemsType FROM tblHostelReceipts WHERE ReceiptId = NEW.ReceiptId), NEW.ItemId, NEW.Quantity)//
DROP TRIGGER IF EXISTS trgHostelReceiptDel//
CREATE TRIGGER trgHostelReceiptDel AFTER DELETE ON tblHostelReceiptDetails FOR EACH ROW
  CALL uspMoveHostelStock((SELECT ItemsType FROM tblHostelReceipts WHERE ReceiptId = OLD.ReceiptId), OLD.ItemId, -OLD.Quantity)//
-- each student staying in the hostel gets the month's bill (MonthName mm-yy): room charges (of the room's type, else the hostel's) and the charges given, each a student's share
DROP PROCEDURE IF EXISTS uspGenerateHostelMonthlyBill//
CREATE PROCEDURE uspGenerateHostelMonthlyBill(IN p_Month CHAR(2), IN p_Year INT, IN p_ElectricityCharges INT, IN p_WaterCharges INT, IN p_MiscCharges INT)
BEGIN
  DECLARE v_Month VARCHAR(5) DEFAULT CONCAT(LPAD(p_Month, 2, '0'), '-', RIGHT(p_Year, 2));
  DECLARE v_Room INT DEFAULT IFNULL((SELECT RoomCharges FROM tblHostelCharges WHERE Id = 1), 0);
  INSERT INTO tblHostelMonthlyBills (StudentId, MonthName, RoomCharges, ElectricityCharges, WaterCharges, MiscCharges, TotalAmount)
    SELECT s.StudentId, v_Month, IFNULL(ROUND(t.Amount), v_Room), IFNULL(p_ElectricityCharges, 0), IFNULL(p_WaterCharges, 0), IFNULL(p_MiscCharges, 0),
      IFNULL(ROUND(t.Amount), v_Room) + IFNULL(p_ElectricityCharges, 0) + IFNULL(p_WaterCharges, 0) + IFNULL(p_MiscCharges, 0)
    FROM tblHostelStudents s JOIN tblHostelRooms r ON r.HostelId = s.HostelId AND r.RoomNo = s.RoomNo LEFT JOIN tblHostelRoomTypes t ON t.TypeId = r.RoomType
    WHERE s.Status = 'A' AND s.JoinDate <= LAST_DAY(STR_TO_DATE(CONCAT(p_Year, '-', p_Month, '-01'), '%Y-%m-%d'))
  ON DUPLICATE KEY UPDATE RoomCharges = VALUES(RoomCharges), ElectricityCharges = VALUES(ElectricityCharges), WaterCharges = VALUES(WaterCharges),
    MiscCharges = VALUES(MiscCharges), TotalAmount = VALUES(TotalAmount);
END//
-- the student's bills (of the month given, else all) with what was paid against each
DROP PROCEDURE IF EXISTS uspGetHostelFeeDueByRollNo//
CREATE PROCEDURE uspGetHostelFeeDueByRollNo(IN p_RollNo VARCHAR(15), IN p_MonthName VARCHAR(5))
BEGIN
  SELECT rn.RollNo, rn.StudentName, b.MonthName, b.RoomCharges, b.ElectricityCharges, b.WaterCharges, b.MiscCharges, b.TotalAmount,
    IFNULL((SELECT SUM(AmountPaid) FROM tblHostelFeePayments p WHERE p.StudentId = b.StudentId AND p.MonthName = b.MonthName), 0) AS PaidAmount,
    b.TotalAmount - IFNULL((SELECT SUM(AmountPaid) FROM tblHostelFeePayments p WHERE p.StudentId = b.StudentId AND p.MonthName = b.MonthName), 0) AS DueAmount
  FROM tblHostelMonthlyBills b JOIN tblRollNumbers rn ON rn.StudentId = b.StudentId
  WHERE rn.RollNo = p_RollNo AND (IFNULL(p_MonthName, '') = '' OR b.MonthName = p_MonthName) ORDER BY RIGHT(b.MonthName, 2), LEFT(b.MonthName, 2);
END//
-- XMLData: DataSet.GetXml of rows with ItemId and ItemRate
DROP PROCEDURE IF EXISTS uspUpdateItemRates//
CREATE PROCEDURE uspUpdateItemRates(IN p_ItemType CHAR(1), IN p_XMLData TEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT ExtractValue(p_XMLData, 'count(/*/*)');
  WHILE i <= n DO
    IF p_ItemType = 'G' THEN
      UPDATE tblHostelGeneralItems SET ItemRate = ExtractValue(p_XMLData, '/*/*[$i]/ItemRate') WHERE ItemId = ExtractValue(p_XMLData, '/*/*[$i]/ItemId');
    ELSE
      UPDATE tblHostelSpecialMenuItems SET ItemRate = ExtractValue(p_XMLData, '/*/*[$i]/ItemRate') WHERE ItemId = ExtractValue(p_XMLData, '/*/*[$i]/ItemId');
    END IF;
    SET i = i + 1;
  END WHILE;
END//
DROP PROCEDURE IF EXISTS uspGetItemUnits//
CREATE PROCEDURE uspGetItemUnits()
BEGIN
  SELECT ItemUnits FROM tblHostelGeneralItems WHERE IFNULL(ItemUnits, '') <> '' UNION SELECT ItemUnits FROM tblHostelSpecialMenuItems WHERE IFNULL(ItemUnits, '') <> '' ORDER BY ItemUnits;
END//
DROP PROCEDURE IF EXISTS uspInsertHostelFeePayment//
CREATE PROCEDURE uspInsertHostelFeePayment(IN p_RollNo VARCHAR(15), IN p_MonthName VARCHAR(5), IN p_TotalAmount INT, IN p_AmountBeingPaid INT, IN p_PayingCautionDeposit INT)
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid roll number'; END IF;
  INSERT INTO tblHostelFeePayments (StudentId, MonthName, TotalAmount, AmountPaid, CautionDeposit, PaidOn)
    VALUES (v_Id, NULLIF(p_MonthName, ''), IFNULL(p_TotalAmount, 0), IFNULL(p_AmountBeingPaid, 0), IFNULL(p_PayingCautionDeposit, 0), CURDATE());
  IF IFNULL(p_PayingCautionDeposit, 0) > 0 THEN UPDATE tblHostelStudents SET CautionDeposit = CautionDeposit + p_PayingCautionDeposit WHERE StudentId = v_Id; END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHostelPayments//
CREATE PROCEDURE uspGetHostelPayments(IN p_RollNo VARCHAR(15))
BEGIN
  SELECT rn.RollNo, rn.StudentName, s.HostelId, s.RoomNo, DATE_FORMAT(s.JoinDate, '%d-%b-%Y') AS JoinDate, s.CautionDeposit
  FROM tblRollNumbers rn LEFT JOIN tblHostelStudents s ON s.StudentId = rn.StudentId WHERE rn.RollNo = p_RollNo;
  SELECT p.ReceiptId, p.MonthName, p.TotalAmount, p.AmountPaid, p.CautionDeposit, DATE_FORMAT(p.PaidOn, '%d-%b-%Y') AS PaidOn, p.Cleared
  FROM tblHostelFeePayments p JOIN tblRollNumbers rn ON rn.StudentId = p.StudentId WHERE rn.RollNo = p_RollNo ORDER BY p.ReceiptId;
END//
DROP PROCEDURE IF EXISTS uspGetHostelUnClearedBills//
CREATE PROCEDURE uspGetHostelUnClearedBills()
BEGIN
  SELECT p.ReceiptId, rn.RollNo, rn.StudentName, p.MonthName, p.TotalAmount, p.AmountPaid, p.CautionDeposit, DATE_FORMAT(p.PaidOn, '%d-%b-%Y') AS PaidOn
  FROM tblHostelFeePayments p JOIN tblRollNumbers rn ON rn.StudentId = p.StudentId WHERE p.Cleared = 0 ORDER BY p.ReceiptId;
END//
-- ReceiptIds: comma-separated
DROP PROCEDURE IF EXISTS uspHostelBillsClearing//
CREATE PROCEDURE uspHostelBillsClearing(IN p_ReceiptIds TEXT)
BEGIN
  UPDATE tblHostelFeePayments SET Cleared = 1 WHERE FIND_IN_SET(ReceiptId, REPLACE(p_ReceiptIds, ' ', '')) > 0;
END//
DROP PROCEDURE IF EXISTS uspGetAvaibleHostelRooms//
CREATE PROCEDURE uspGetAvaibleHostelRooms()
BEGIN
  SELECT r.HostelId, r.RoomNo, r.RoomCapacity, COUNT(s.StudentId) AS Occupied, r.RoomCapacity - COUNT(s.StudentId) AS Vacant
  FROM tblHostelRooms r LEFT JOIN tblHostelStudents s ON s.HostelId = r.HostelId AND s.RoomNo = r.RoomNo AND s.Status = 'A'
  GROUP BY r.HostelId, r.RoomNo, r.RoomCapacity HAVING Vacant > 0 ORDER BY r.HostelId, LENGTH(r.RoomNo), r.RoomNo;
END//
-- ReportType D: students of a room / hostel who owe on their bills; C: the same by class; S (and any other): the students staying, by room, hostel, class or roll number
-- (DeptId: of the branch's department); TotalCapacity and Occupied: of the rooms chosen
DROP PROCEDURE IF EXISTS uspGetHostelFeeDefaulters//
CREATE PROCEDURE uspGetHostelFeeDefaulters(IN p_ReportType VARCHAR(5), IN p_RoomNo VARCHAR(4), IN p_HostelId INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT,
  IN p_RollNo VARCHAR(15), OUT p_TotalCapacity INT, OUT p_Occupied INT, IN p_DeptId INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpHostelers;
  CREATE TEMPORARY TABLE tmpHostelers AS
  SELECT rn.StudentId, rn.RollNo, rn.StudentName, b.ShortName AS Branch, rn.SemesterId, rn.SectionId, s.HostelId, s.RoomNo, s.MenuType, DATE_FORMAT(s.JoinDate, '%d-%b-%Y') AS JoinDate,
    s.CautionDeposit, st.MobileNo, st.FatherName,
    IFNULL((SELECT SUM(TotalAmount) FROM tblHostelMonthlyBills mb WHERE mb.StudentId = s.StudentId), 0) AS BillAmount,
    IFNULL((SELECT SUM(AmountPaid) FROM tblHostelFeePayments p WHERE p.StudentId = s.StudentId AND p.MonthName IS NOT NULL), 0) AS PaidAmount
  FROM tblHostelStudents s JOIN tblRollNumbers rn ON rn.StudentId = s.StudentId JOIN tblBranches b ON b.BranchId = rn.BranchId JOIN tblStudents st ON st.StudentId = s.StudentId
  WHERE s.Status = 'A' AND (p_RoomNo IS NULL OR s.RoomNo = p_RoomNo) AND (IFNULL(p_HostelId, 0) = 0 OR s.HostelId = p_HostelId)
    AND (p_CourseId IS NULL OR rn.CId = p_CourseId) AND (p_BranchId IS NULL OR rn.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR rn.SemesterId = p_SemesterId)
    AND (p_RollNo IS NULL OR rn.RollNo = p_RollNo) AND (IFNULL(p_DeptId, 0) = 0 OR b.DepartmentId = p_DeptId);
  IF p_ReportType IN ('D', 'C') THEN
    SELECT *, BillAmount - PaidAmount AS DueAmount FROM tmpHostelers WHERE BillAmount > PaidAmount ORDER BY HostelId, RoomNo, RollNo;
  ELSE
    SELECT *, BillAmount - PaidAmount AS DueAmount FROM tmpHostelers ORDER BY HostelId, LENGTH(RoomNo), RoomNo, RollNo;
  END IF;
  SELECT IFNULL(SUM(RoomCapacity), 0) INTO p_TotalCapacity FROM tblHostelRooms WHERE (p_RoomNo IS NULL OR RoomNo = p_RoomNo) AND (IFNULL(p_HostelId, 0) = 0 OR HostelId = p_HostelId);
  SELECT COUNT(*) INTO p_Occupied FROM tblHostelStudents WHERE Status = 'A' AND (p_RoomNo IS NULL OR RoomNo = p_RoomNo) AND (IFNULL(p_HostelId, 0) = 0 OR HostelId = p_HostelId);
  DROP TEMPORARY TABLE tmpHostelers;
END//
-- the hostel's students of a class, then their count by room; or (studentorstaffname) those whose name has the text
DROP PROCEDURE IF EXISTS uspGetHostelStudentsByCourse//
CREATE PROCEDURE uspGetHostelStudentsByCourse(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_studentorstaffname VARCHAR(50))
BEGIN
  SELECT rn.RollNo, rn.StudentName, b.ShortName AS Branch, rn.SemesterId, s.HostelId, h.HostelName, s.RoomNo, s.MenuType, DATE_FORMAT(s.JoinDate, '%d-%b-%Y') AS JoinDate
  FROM tblHostelStudents s JOIN tblRollNumbers rn ON rn.StudentId = s.StudentId JOIN tblBranches b ON b.BranchId = rn.BranchId LEFT JOIN tblHostels h ON h.HostelId = s.HostelId
  WHERE s.Status = 'A' AND (p_CourseId IS NULL OR rn.CId = p_CourseId) AND (p_BranchId IS NULL OR rn.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR rn.SemesterId = p_SemesterId)
    AND (p_studentorstaffname IS NULL OR rn.StudentName LIKE CONCAT('%', p_studentorstaffname, '%')) ORDER BY rn.RollNo;
  IF p_studentorstaffname IS NULL THEN
    SELECT s.HostelId, s.RoomNo, COUNT(*) AS Students FROM tblHostelStudents s JOIN tblRollNumbers rn ON rn.StudentId = s.StudentId
    WHERE s.Status = 'A' AND (p_CourseId IS NULL OR rn.CId = p_CourseId) AND (p_BranchId IS NULL OR rn.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR rn.SemesterId = p_SemesterId)
    GROUP BY s.HostelId, s.RoomNo ORDER BY s.HostelId, s.RoomNo;
  END IF;
END//
DELIMITER ;
