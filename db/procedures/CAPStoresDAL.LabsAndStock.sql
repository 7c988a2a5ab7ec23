DELIMITER //
DROP PROCEDURE IF EXISTS uspInsertUpdateExamExpenditures//
CREATE PROCEDURE uspInsertUpdateExamExpenditures(INOUT p_ExpId INT, IN p_ExpAmount DOUBLE, IN p_ExpDate VARCHAR(30), IN p_PayMethod CHAR(2), IN p_BankId INT, IN p_DDNo VARCHAR(20),
  IN p_Branch VARCHAR(50), IN p_DDDate VARCHAR(30), IN p_Narration VARCHAR(200), IN p_PaidTo VARCHAR(50), IN p_PaidFrom CHAR(1))
BEGIN
  IF IFNULL(p_ExpId, 0) > 0 THEN
    UPDATE tblExamExpenditures SET ExpAmount = p_ExpAmount, ExpDate = fnToDate(p_ExpDate), PayMethod = p_PayMethod, BankId = NULLIF(p_BankId, 0), DDNo = NULLIF(p_DDNo, ''),
      Branch = NULLIF(p_Branch, ''), DDDate = fnToDate(p_DDDate), Narration = p_Narration, PaidTo = p_PaidTo, PaidFrom = p_PaidFrom WHERE ExpId = p_ExpId;
  ELSE
    INSERT INTO tblExamExpenditures (ExpAmount, ExpDate, PayMethod, BankId, DDNo, Branch, DDDate, Narration, PaidTo, PaidFrom)
      VALUES (IFNULL(p_ExpAmount, 0), IFNULL(fnToDate(p_ExpDate), CURDATE()), p_PayMethod, NULLIF(p_BankId, 0), NULLIF(p_DDNo, ''), NULLIF(p_Branch, ''), fnToDate(p_DDDate), p_Narration, p_PaidTo, p_PaidFrom);
    SET p_ExpId = LAST_INSERT_ID();
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetExamExpenditures//
CREATE PROCEDURE uspGetExamExpenditures(IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30), IN p_PaidFrom CHAR(1))
BEGIN
  SELECT e.ExpId, e.ExpDate, e.ExpAmount, e.PayMethod, e.BankId, b.BankName, e.DDNo, e.Branch, e.DDDate, e.Narration, e.PaidTo, e.PaidFrom
  FROM tblExamExpenditures e LEFT JOIN tblBanks b ON b.BankId = e.BankId
  WHERE (p_FromDate IS NULL OR e.ExpDate >= DATE(fnDateTime(p_FromDate))) AND (p_ToDate IS NULL OR e.ExpDate <= DATE(fnDateTime(p_ToDate)))
    AND (p_PaidFrom IS NULL OR e.PaidFrom = p_PaidFrom) ORDER BY e.ExpDate, e.ExpId;
END//
DROP PROCEDURE IF EXISTS uspSaveRefundDetails//
CREATE PROCEDURE uspSaveRefundDetails(INOUT p_RefIdOut INT, IN p_ChequeNo VARCHAR(50), IN p_BankId INT, IN p_RefundDate VARCHAR(50), IN p_Narration VARCHAR(150))
BEGIN
  INSERT INTO tblRefunds (ChequeNo, BankId, RefundDate, Narration) VALUES (NULLIF(p_ChequeNo, ''), NULLIF(p_BankId, 0), IFNULL(fnToDate(p_RefundDate), CURDATE()), p_Narration);
  SET p_RefIdOut = LAST_INSERT_ID();
END//
-- cash in hand before a date: every receipt less every payment of the accounts
DROP PROCEDURE IF EXISTS uspGetCarryForwardAmount//
CREATE PROCEDURE uspGetCarryForwardAmount(IN p_date VARCHAR(30))
BEGIN
  SELECT IFNULL((SELECT SUM(Amount) FROM tblAccReceipts WHERE DOP < DATE(fnDateTime(p_date))), 0)
    - IFNULL((SELECT SUM(Amount) FROM tblAccExpenditures WHERE DOP < DATE(fnDateTime(p_date))), 0) CarryForward;
END//
DROP PROCEDURE IF EXISTS uspGetCollegeBanks//
CREATE PROCEDURE uspGetCollegeBanks()
BEGIN
  SELECT a.AccNo, a.BankId, b.BankName, a.Branch, a.AccHolderName, CONCAT(b.BankName, ' - ', a.AccNo) BankAccount
  FROM tblBankAccounts a JOIN tblBanks b ON b.BankId = a.BankId ORDER BY b.BankName, a.AccNo;
END//
DROP PROCEDURE IF EXISTS uspUpdateAccIssuedCheques//
CREATE PROCEDURE uspUpdateAccIssuedCheques(IN p_expid INT)
BEGIN
  UPDATE tblAccExpenditures SET ChequeIssued = 1 WHERE SlNo = p_expid;
END//
DROP PROCEDURE IF EXISTS uspUpdateAccReceivedCheques//
CREATE PROCEDURE uspUpdateAccReceivedCheques(IN p_recid INT, IN p_status VARCHAR(10), IN p_remarks VARCHAR(50))
BEGIN
  UPDATE tblAccReceipts SET ChequeStatus = p_status, ChequeRemarks = p_remarks WHERE SlNo = p_recid;
END//
DROP PROCEDURE IF EXISTS uspInsertVehicleExpenditure//
CREATE PROCEDURE uspInsertVehicleExpenditure(IN p_ExpHeadId INT, IN p_VehicleId INT, IN p_BillNumber VARCHAR(10), IN p_BillDate VARCHAR(30), IN p_BillAmount DOUBLE,
  IN p_BilledBy VARCHAR(100), IN p_MiscCharges INT)
BEGIN
  INSERT INTO tblVehicleExpenditure (VehicleId, ExpHeadId, BillNumber, BillDate, BillAmount, BilledBy, MiscCharges)
    VALUES (p_VehicleId, p_ExpHeadId, p_BillNumber, fnToDate(p_BillDate), IFNULL(p_BillAmount, 0), p_BilledBy, IFNULL(p_MiscCharges, 0));
END//

DROP PROCEDURE IF EXISTS uspGetLabsList//
CREATE PROCEDURE uspGetLabsList(IN p_DepartmentId INT)
BEGIN
  SELECT l.LabId, l.LabName, l.DepartmentId, d.DepartmentName FROM tblLabs l JOIN tblDepartments d ON d.DepartmentId = l.DepartmentId
  WHERE IFNULL(p_DepartmentId, 0) = 0 OR l.DepartmentId = p_DepartmentId ORDER BY d.DepartmentName, l.LabName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateLab//
CREATE PROCEDURE uspInsertUpdateLab(IN p_LabId INT, IN p_DepartmentId INT, IN p_LabName VARCHAR(100))
BEGIN
  IF IFNULL(p_LabId, 0) > 0 THEN UPDATE tblLabs SET DepartmentId = p_DepartmentId, LabName = p_LabName WHERE LabId = p_LabId;
  ELSE INSERT INTO tblLabs (DepartmentId, LabName) VALUES (p_DepartmentId, p_LabName); END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteLab//
CREATE PROCEDURE uspDeleteLab(IN p_LabId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblLabEquipment WHERE LabId = p_LabId) OR EXISTS (SELECT 1 FROM tblDeptEquipment WHERE LabId = p_LabId) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: the lab has equipment';
  END IF;
  DELETE FROM tblLabs WHERE LabId = p_LabId;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateDeleteConsumable//
CREATE PROCEDURE uspInsertUpdateDeleteConsumable(IN p_Mode VARCHAR(1), INOUT p_ConsId INT, IN p_ConsName VARCHAR(100), IN p_UnitId INT)
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblConsumables WHERE ConsumableId = p_ConsId;
  ELSEIF IFNULL(p_ConsId, 0) > 0 THEN UPDATE tblConsumables SET ConsumableName = p_ConsName, UnitId = NULLIF(p_UnitId, 0) WHERE ConsumableId = p_ConsId;
  ELSE INSERT INTO tblConsumables (ConsumableName, UnitId) VALUES (p_ConsName, NULLIF(p_UnitId, 0)); SET p_ConsId = LAST_INSERT_ID(); END IF;
END//
DROP PROCEDURE IF EXISTS uspGetEquipmentListForAllDepts//
CREATE PROCEDURE uspGetEquipmentListForAllDepts()
BEGIN
  SELECT e.EquipmentId, e.EquipmentType, e.LabId, l.LabName, l.DepartmentId, d.DepartmentName
  FROM tblLabEquipment e LEFT JOIN tblLabs l ON l.LabId = e.LabId LEFT JOIN tblDepartments d ON d.DepartmentId = l.DepartmentId ORDER BY d.DepartmentName, l.LabName, e.EquipmentType;
END//
-- the consumables of a department's equipment, and the equipment each is used in
DROP PROCEDURE IF EXISTS uspGetConsumablesByDept//
CREATE PROCEDURE uspGetConsumablesByDept(IN p_DepartmentId INT)
BEGIN
  SELECT DISTINCT c.ConsumableId, c.ConsumableName, c.UnitId, u.UnitName FROM tblConsumables c LEFT JOIN tblStoresUnits u ON u.UnitId = c.UnitId
    LEFT JOIN tblequipmentwiseconsumables w ON w.ConsumableId = c.ConsumableId LEFT JOIN tblLabEquipment e ON e.EquipmentId = w.EquipmentId LEFT JOIN tblLabs l ON l.LabId = e.LabId
  WHERE p_DepartmentId IS NULL OR l.DepartmentId = p_DepartmentId ORDER BY c.ConsumableName;
  SELECT w.ConsumableId, w.EquipmentId, e.EquipmentType, l.LabName FROM tblequipmentwiseconsumables w JOIN tblLabEquipment e ON e.EquipmentId = w.EquipmentId
    LEFT JOIN tblLabs l ON l.LabId = e.LabId WHERE p_DepartmentId IS NULL OR l.DepartmentId = p_DepartmentId ORDER BY w.ConsumableId, e.EquipmentType;
END//
DROP PROCEDURE IF EXISTS uspGetConsumables//
CREATE PROCEDURE uspGetConsumables(IN p_EquipmentId INT)
BEGIN
  SELECT c.ConsumableId, c.ConsumableName, c.UnitId, u.UnitName,
    (SELECT GROUP_CONCAT(w.EquipmentId ORDER BY w.EquipmentId) FROM tblequipmentwiseconsumables w WHERE w.ConsumableId = c.ConsumableId) EquipmentIds
  FROM tblConsumables c LEFT JOIN tblStoresUnits u ON u.UnitId = c.UnitId
  WHERE p_EquipmentId IS NULL OR EXISTS (SELECT 1 FROM tblequipmentwiseconsumables w WHERE w.ConsumableId = c.ConsumableId AND w.EquipmentId = p_EquipmentId)
  ORDER BY c.ConsumableName;
END//

DROP PROCEDURE IF EXISTS uspGetStoresCategories//
CREATE PROCEDURE uspGetStoresCategories(IN p_Type VARCHAR(1))
BEGIN
  SELECT CatId, CatName, CatType FROM tblStoresCategories WHERE p_Type IS NULL OR CatType = p_Type ORDER BY CatName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateDeleteCategory//
CREATE PROCEDURE uspInsertUpdateDeleteCategory(IN p_CatId INT, IN p_CatName VARCHAR(200), IN p_TranType VARCHAR(1))
BEGIN
  IF p_TranType = 'D' THEN DELETE FROM tblStoresCategories WHERE CatId = p_CatId;
  ELSEIF p_TranType = 'U' OR IFNULL(p_CatId, 0) > 0 THEN UPDATE tblStoresCategories SET CatName = p_CatName WHERE CatId = p_CatId;
  ELSE INSERT INTO tblStoresCategories (CatName) VALUES (p_CatName); END IF;
END//
DROP PROCEDURE IF EXISTS uspGetStoresSubCategories//
CREATE PROCEDURE uspGetStoresSubCategories(IN p_CatId INT)
BEGIN
  SELECT s.SubCatId, s.SubCatName, s.CatId, c.CatName FROM tblStoresSubCategories s JOIN tblStoresCategories c ON c.CatId = s.CatId
  WHERE p_CatId IS NULL OR s.CatId = p_CatId ORDER BY c.CatName, s.SubCatName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateDeleteSubCategory//
CREATE PROCEDURE uspInsertUpdateDeleteSubCategory(IN p_SubCatId INT, IN p_SubCatName VARCHAR(200), IN p_CatId INT, IN p_TranType VARCHAR(1))
BEGIN
  IF p_TranType = 'D' THEN DELETE FROM tblStoresSubCategories WHERE SubCatId = p_SubCatId;
  ELSEIF p_TranType = 'U' OR IFNULL(p_SubCatId, 0) > 0 THEN UPDATE tblStoresSubCategories SET SubCatName = p_SubCatName, CatId = p_CatId WHERE SubCatId = p_SubCatId;
  ELSE INSERT INTO tblStoresSubCategories (SubCatName, CatId) VALUES (p_SubCatName, p_CatId); END IF;
END//
DROP PROCEDURE IF EXISTS uspGetItemWiseStock//
CREATE PROCEDURE uspGetItemWiseStock(IN p_ItemId INT)
BEGIN
  SELECT i.ItemId, i.ItemName, c.CatName, s.SubCatName, u.UnitName, IFNULL(k.Quantity, 0) Stock, i.EstPrice
  FROM tblStoresItems i JOIN tblStoresCategories c ON c.CatId = i.CatId LEFT JOIN tblStoresSubCategories s ON s.SubCatId = i.SubCatId
    LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId LEFT JOIN tblStoresStock k ON k.ItemId = i.ItemId
  WHERE p_ItemId IS NULL OR i.ItemId = p_ItemId ORDER BY i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspGetStockAdjustmentDetails//
CREATE PROCEDURE uspGetStockAdjustmentDetails()
BEGIN
  SELECT a.SerialNo, a.ItemId, i.ItemName, a.OldQuantity, a.ActualQuantity, a.ActualQuantity - a.OldQuantity Difference, a.UserId, a.AdjustedOn
  FROM tblStockAdjustments a JOIN tblStoresItems i ON i.ItemId = a.ItemId ORDER BY a.AdjustedOn DESC, a.SerialNo DESC;
END//
DROP PROCEDURE IF EXISTS uspGetStockRegister//
CREATE PROCEDURE uspGetStockRegister(IN p_CatId INT, IN p_SubCatId INT)
BEGIN
  SELECT i.ItemId, i.ItemName, u.UnitName, IFNULL(o.OpStock, 0) OpeningStock,
    IFNULL((SELECT SUM(d.Quantity) FROM tblReceiptDetails d WHERE d.ItemId = i.ItemId), 0) Received,
    IFNULL((SELECT SUM(x.Quantity) FROM tblStoresIssues x WHERE x.ItemId = i.ItemId), 0) Issued, IFNULL(k.Quantity, 0) Stock
  FROM tblStoresItems i LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId LEFT JOIN tblstoresopstock o ON o.ItemId = i.ItemId LEFT JOIN tblStoresStock k ON k.ItemId = i.ItemId
  WHERE (IFNULL(p_CatId, 0) = 0 OR i.CatId = p_CatId) AND (IFNULL(p_SubCatId, 0) = 0 OR i.SubCatId = p_SubCatId) ORDER BY i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspUpdateStockWithActualStock//
CREATE PROCEDURE uspUpdateStockWithActualStock(IN p_ItemId INT, IN p_ActQty DOUBLE, IN p_UserId VARCHAR(50))
BEGIN
  INSERT INTO tblStockAdjustments (ItemId, OldQuantity, ActualQuantity, UserId) SELECT p_ItemId, IFNULL((SELECT Quantity FROM tblStoresStock WHERE ItemId = p_ItemId), 0), p_ActQty, p_UserId;
  INSERT INTO tblStoresStock (ItemId, Quantity) VALUES (p_ItemId, p_ActQty) ON DUPLICATE KEY UPDATE Quantity = VALUES(Quantity);
END//
DROP PROCEDURE IF EXISTS uspInsertStocks//
CREATE PROCEDURE uspInsertStocks(IN p_ItemId INT, IN p_Qty DOUBLE)
BEGIN
  INSERT INTO tblStoresStock (ItemId, Quantity) VALUES (p_ItemId, p_Qty) ON DUPLICATE KEY UPDATE Quantity = Quantity + VALUES(Quantity);
END//
DROP PROCEDURE IF EXISTS uspGetPurchaseOrderItems//
CREATE PROCEDURE uspGetPurchaseOrderItems(IN p_CatId INT, IN p_SubCatId INT)
BEGIN
  SELECT i.ItemId, i.ItemName, i.CatId, i.SubCatId, i.UnitId, u.UnitName, i.EstPrice FROM tblStoresItems i LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE (p_CatId IS NULL OR i.CatId = p_CatId) AND (p_SubCatId IS NULL OR i.SubCatId = p_SubCatId) ORDER BY i.ItemName;
END//
-- the items a supplier supplies: those of its category / subcategory / item, and those on its purchase orders
DROP PROCEDURE IF EXISTS uspGetStoresItemsBySupplier//
CREATE PROCEDURE uspGetStoresItemsBySupplier(IN p_SupplierId INT)
BEGIN
  SELECT i.ItemId, i.ItemName, i.CatId, i.SubCatId, u.UnitName, i.EstPrice FROM tblStoresItems i LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE p_SupplierId IS NULL OR EXISTS (SELECT 1 FROM tblSuppliers s WHERE s.SupplierId = p_SupplierId AND (s.ItemId = i.ItemId
      OR IFNULL(s.ItemId, 0) = 0 AND (s.SubCatId = i.SubCatId OR IFNULL(s.SubCatId, 0) = 0 AND s.CatId = i.CatId)))
    OR EXISTS (SELECT 1 FROM tblPurchaseOrders p JOIN tblPurchaseOrderDetails d ON d.PurchaseOrderId = p.POId WHERE p.SupplierId = p_SupplierId AND d.ItemId = i.ItemId)
  ORDER BY i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspGetSuppliers//
CREATE PROCEDURE uspGetSuppliers()
BEGIN
  SELECT SupplierId, SupplierName, Location, Address, ContactPerson, Phone, EmailId, Website, Category, CatId, SubCatId, ItemId FROM tblSuppliers ORDER BY SupplierName;
END//
-- a department's stock: issued to it less consumed
DROP PROCEDURE IF EXISTS uspGetDepartmentStocks//
CREATE PROCEDURE uspGetDepartmentStocks(IN p_CatId INT, IN p_SubCatId INT, IN p_DeptId INT, IN p_EquipmentId INT)
BEGIN
  SELECT i.ItemId, i.ItemName, u.UnitName,
    IFNULL((SELECT SUM(x.Quantity) FROM tblStoresIssues x JOIN tblIndents n ON n.IndentId = x.IndentId WHERE x.ItemId = i.ItemId AND n.DepartmentId = p_DeptId), 0) Issued,
    IFNULL((SELECT SUM(d.Quantity) FROM tbldeptconsumesdetails d JOIN tbldeptconsumes c ON c.ConsumptionId = d.ConsumptionId WHERE d.ItemId = i.ItemId AND c.DepartmentId = p_DeptId), 0) Consumed,
    IFNULL((SELECT SUM(x.Quantity) FROM tblStoresIssues x JOIN tblIndents n ON n.IndentId = x.IndentId WHERE x.ItemId = i.ItemId AND n.DepartmentId = p_DeptId), 0)
    - IFNULL((SELECT SUM(d.Quantity) FROM tbldeptconsumesdetails d JOIN tbldeptconsumes c ON c.ConsumptionId = d.ConsumptionId WHERE d.ItemId = i.ItemId AND c.DepartmentId = p_DeptId), 0) Stock
  FROM tblStoresItems i LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE (p_CatId IS NULL OR i.CatId = p_CatId) AND (p_SubCatId IS NULL OR i.SubCatId = p_SubCatId)
    AND (p_EquipmentId IS NULL OR EXISTS (SELECT 1 FROM tblequipmentwiseconsumables w JOIN tblConsumables c ON c.ConsumableId = w.ConsumableId
      WHERE w.EquipmentId = p_EquipmentId AND c.ConsumableName = i.ItemName))
    AND EXISTS (SELECT 1 FROM tblStoresIssues x JOIN tblIndents n ON n.IndentId = x.IndentId WHERE x.ItemId = i.ItemId AND n.DepartmentId = p_DeptId)
  ORDER BY i.ItemName;
END//
-- the items a department may indent for, with the central stock, its own stock and what it has already asked for and not received
DROP PROCEDURE IF EXISTS uspGetItemsToPlaceAnIndent//
CREATE PROCEDURE uspGetItemsToPlaceAnIndent(IN p_CatId INT, IN p_SubCatId INT, IN p_DeptId INT, IN p_EquipmentId INT)
BEGIN
  SELECT i.ItemId, i.ItemName, i.CatId, i.SubCatId, u.UnitName, i.EstPrice, IFNULL(k.Quantity, 0) CentralStock,
    IFNULL((SELECT SUM(d.Quantity - d.IssuedQuantity) FROM tblIndentsDetails d JOIN tblIndents n ON n.IndentId = d.IndentId
      WHERE d.ItemId = i.ItemId AND n.DepartmentId = p_DeptId AND n.Status = 'P'), 0) Pending
  FROM tblStoresItems i LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId LEFT JOIN tblStoresStock k ON k.ItemId = i.ItemId
  WHERE (p_CatId IS NULL OR i.CatId = p_CatId) AND (p_SubCatId IS NULL OR i.SubCatId = p_SubCatId)
    AND (p_EquipmentId IS NULL OR EXISTS (SELECT 1 FROM tblequipmentwiseconsumables w JOIN tblConsumables c ON c.ConsumableId = w.ConsumableId
      WHERE w.EquipmentId = p_EquipmentId AND c.ConsumableName = i.ItemName))
  ORDER BY i.ItemName;
  CALL uspGetDepartmentStocks(p_CatId, p_SubCatId, p_DeptId, p_EquipmentId);
END//
DELIMITER ;
