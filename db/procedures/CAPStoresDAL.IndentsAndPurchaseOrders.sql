DELIMITER //
DROP PROCEDURE IF EXISTS uspInsertUpdateDeptConsumption//
CREATE PROCEDURE uspInsertUpdateDeptConsumption(INOUT p_ConsumptionId INT, IN p_DepartmentId INT)
BEGIN
  IF IFNULL(p_ConsumptionId, 0) > 0 THEN
    UPDATE tbldeptconsumes SET DepartmentId = p_DepartmentId WHERE ConsumptionId = p_ConsumptionId;
    DELETE FROM tbldeptconsumesdetails WHERE ConsumptionId = p_ConsumptionId;
  ELSE
    INSERT INTO tbldeptconsumes (DepartmentId, ConsumedOn) VALUES (p_DepartmentId, CURDATE()); SET p_ConsumptionId = LAST_INSERT_ID();
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetIndents//
CREATE PROCEDURE uspGetIndents()
BEGIN
  SELECT n.IndentId, n.IndentDate, n.IndentType, n.DepartmentId, d.DepartmentName, n.CatId, c.CatName, n.SubCatId, s.SubCatName, n.Status
  FROM tblIndents n LEFT JOIN tblDepartments d ON d.DepartmentId = n.DepartmentId LEFT JOIN tblStoresCategories c ON c.CatId = n.CatId
    LEFT JOIN tblStoresSubCategories s ON s.SubCatId = n.SubCatId ORDER BY n.IndentDate DESC, n.IndentId DESC;
END//
DROP PROCEDURE IF EXISTS uspGetPendingIndents//
CREATE PROCEDURE uspGetPendingIndents()
BEGIN
  SELECT n.IndentId, n.IndentDate, n.IndentType, n.DepartmentId, d.DepartmentName, n.CatId, n.SubCatId,
    (SELECT SUM(x.Quantity - x.IssuedQuantity) FROM tblIndentsDetails x WHERE x.IndentId = n.IndentId) PendingQuantity
  FROM tblIndents n LEFT JOIN tblDepartments d ON d.DepartmentId = n.DepartmentId WHERE n.Status = 'P' ORDER BY n.IndentDate, n.IndentId;
END//
DROP PROCEDURE IF EXISTS uspGetIndentsAll//
CREATE PROCEDURE uspGetIndentsAll(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT n.IndentId, n.IndentDate, n.IndentType, n.DepartmentId, d.DepartmentName, n.Status FROM tblIndents n LEFT JOIN tblDepartments d ON d.DepartmentId = n.DepartmentId
  WHERE n.IndentDate BETWEEN fnToDate(p_FromDate) AND fnToDate(p_ToDate) ORDER BY n.IndentDate, n.IndentId;
  SELECT x.IndentId, x.ItemId, i.ItemName, u.UnitName, x.Quantity, x.IssuedQuantity, x.Remarks FROM tblIndentsDetails x JOIN tblIndents n ON n.IndentId = x.IndentId
    LEFT JOIN tblStoresItems i ON i.ItemId = x.ItemId LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE n.IndentDate BETWEEN fnToDate(p_FromDate) AND fnToDate(p_ToDate) ORDER BY x.IndentId, i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspGetIndentsAndDetailsByDept//
CREATE PROCEDURE uspGetIndentsAndDetailsByDept(IN p_DeptId INT)
BEGIN
  SELECT n.IndentId, n.IndentDate, n.Status, x.ItemId, i.ItemName, u.UnitName, x.Quantity, x.IssuedQuantity, x.Remarks
  FROM tblIndents n JOIN tblIndentsDetails x ON x.IndentId = n.IndentId LEFT JOIN tblStoresItems i ON i.ItemId = x.ItemId LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE n.DepartmentId = p_DeptId ORDER BY n.IndentDate DESC, n.IndentId DESC, i.ItemName;
END//
-- a department's indents of a year priced at the items' estimated price, and its budget of that year
DROP PROCEDURE IF EXISTS uspGetIndentsTotalAmountByDept//
CREATE PROCEDURE uspGetIndentsTotalAmountByDept(IN p_DeptId INT, IN p_Year INT)
BEGIN
  SELECT n.DepartmentId, d.DepartmentName, YEAR(n.IndentDate) Year, SUM(x.Quantity * IFNULL(i.EstPrice, 0)) TotalAmount
  FROM tblIndents n JOIN tblIndentsDetails x ON x.IndentId = n.IndentId LEFT JOIN tblStoresItems i ON i.ItemId = x.ItemId LEFT JOIN tblDepartments d ON d.DepartmentId = n.DepartmentId
  WHERE (p_DeptId IS NULL OR n.DepartmentId = p_DeptId) AND (p_Year IS NULL OR YEAR(n.IndentDate) = p_Year) GROUP BY n.DepartmentId, d.DepartmentName, YEAR(n.IndentDate);
  SELECT BudYear, DepartmentId, Amount FROM tblbudgetmaster WHERE (p_DeptId IS NULL OR DepartmentId = p_DeptId) AND (p_Year IS NULL OR BudYear LIKE CONCAT(p_Year, '%'));
END//
-- every line is checked against the stock (an item on several lines by their sum) before any is written: an issue is booked whole or not at all
DROP PROCEDURE IF EXISTS uspSaveIssuesDetails//
CREATE PROCEDURE uspSaveIssuesDetails(IN p_IndentId INT, IN p_StrItemIds VARCHAR(50), IN p_StrQtys VARCHAR(75), IN p_StrRemarks VARCHAR(1000))
BEGIN
  DECLARE i, j, n, v_Item INT DEFAULT 1; DECLARE v_Qty, v_Need DOUBLE; DECLARE v_Rem VARCHAR(200); DECLARE v_Pass INT DEFAULT 1;
  DECLARE v_Ids VARCHAR(50) DEFAULT TRIM(BOTH ',' FROM REPLACE(p_StrItemIds, ' ', ''));
  IF v_Ids <> '' THEN
    SET n = LENGTH(v_Ids) - LENGTH(REPLACE(v_Ids, ',', '')) + 1;
    WHILE v_Pass <= 2 DO
      SET i = 1;
      WHILE i <= n DO
        SET v_Item = SUBSTRING_INDEX(SUBSTRING_INDEX(v_Ids, ',', i), ',', -1), v_Qty = IFNULL(NULLIF(SUBSTRING_INDEX(SUBSTRING_INDEX(p_StrQtys, ',', i), ',', -1), ''), 0),
          v_Rem = NULLIF(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(p_StrRemarks, ''), ',', i), ',', -1), '');
        IF v_Pass = 1 THEN
          SET j = 1, v_Need = 0;
          WHILE j <= n DO
            IF SUBSTRING_INDEX(SUBSTRING_INDEX(v_Ids, ',', j), ',', -1) = v_Item THEN
              SET v_Need = v_Need + IFNULL(NULLIF(SUBSTRING_INDEX(SUBSTRING_INDEX(p_StrQtys, ',', j), ',', -1), ''), 0);
            END IF;
            SET j = j + 1;
          END WHILE;
          IF IFNULL((SELECT Quantity FROM tblStoresStock WHERE ItemId = v_Item), 0) < v_Need THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Quantity not available in the stock';
          END IF;
        ELSE
          INSERT INTO tblStoresIssues (IndentId, ItemId, Quantity, IssueDate, Remarks) VALUES (p_IndentId, v_Item, v_Qty, CURDATE(), v_Rem);
          UPDATE tblIndentsDetails SET IssuedQuantity = IssuedQuantity + v_Qty, Remarks = IFNULL(v_Rem, Remarks) WHERE IndentId = p_IndentId AND ItemId = v_Item;
          UPDATE tblStoresStock SET Quantity = Quantity - v_Qty WHERE ItemId = v_Item;
        END IF;
        SET i = i + 1;
      END WHILE;
      SET v_Pass = v_Pass + 1;
    END WHILE;
  END IF;
  UPDATE tblIndents SET Status = 'I' WHERE IndentId = p_IndentId AND NOT EXISTS (SELECT 1 FROM tblIndentsDetails WHERE IndentId = p_IndentId AND IssuedQuantity < Quantity);
END//
-- goods received against a stores purchase order (no central Category) add to the stock issues take from; a receipt's lines taken away take it off again
-- (@capRestoring: set by a restore's copy, db/master.sql, which gives back the stock as it was)
DROP TRIGGER IF EXISTS trgReceiptDetailIns//
CREATE TRIGGER trgReceiptDetailIns AFTER INSERT ON tblReceiptDetails FOR EACH ROW
  IF @capRestoring IS NULL AND EXISTS (SELECT 1 FROM tblReceipts r JOIN tblPurchaseOrders p ON p.POId = r.POId WHERE r.ReceiptId = NEW.ReceiptID AND p.Category IS NULL)
    AND EXISTS (SELECT 1 FROM tblStoresItems WHERE ItemId = NEW.ItemId) THEN
    INSERT INTO tblStoresStock (ItemId, Quantity) VALUES (NEW.ItemId, NEW.Quantity) ON DUPLICATE KEY UPDATE Quantity = Quantity + VALUES(Quantity);
  END IF//
DROP TRIGGER IF EXISTS trgReceiptDetailDel//
CREATE TRIGGER trgReceiptDetailDel AFTER DELETE ON tblReceiptDetails FOR EACH ROW
  IF @capRestoring IS NULL AND EXISTS (SELECT 1 FROM tblReceipts r JOIN tblPurchaseOrders p ON p.POId = r.POId WHERE r.ReceiptId = OLD.ReceiptID AND p.Category IS NULL) THEN
    UPDATE tblStoresStock SET Quantity = Quantity - OLD.Quantity WHERE ItemId = OLD.ItemId;
  END IF//
DROP PROCEDURE IF EXISTS uspGetIssuesByDeptAndItem//
CREATE PROCEDURE uspGetIssuesByDeptAndItem(IN p_DeptId INT, IN p_CatID INT, IN p_SubCatId INT, IN p_ItemId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT x.IssueDate, x.IndentId, n.DepartmentId, d.DepartmentName, x.ItemId, i.ItemName, u.UnitName, x.Quantity, x.Remarks
  FROM tblStoresIssues x JOIN tblIndents n ON n.IndentId = x.IndentId LEFT JOIN tblDepartments d ON d.DepartmentId = n.DepartmentId
    JOIN tblStoresItems i ON i.ItemId = x.ItemId LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE (p_DeptId IS NULL OR n.DepartmentId = p_DeptId) AND (p_CatID IS NULL OR i.CatId = p_CatID) AND (p_SubCatId IS NULL OR i.SubCatId = p_SubCatId)
    AND (p_ItemId IS NULL OR x.ItemId = p_ItemId) AND x.IssueDate BETWEEN fnToDate(p_FromDate) AND fnToDate(p_ToDate)
  ORDER BY x.IssueDate, d.DepartmentName, i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspGetUnits//
CREATE PROCEDURE uspGetUnits()
BEGIN
  SELECT UnitId, UnitName FROM tblStoresUnits ORDER BY UnitName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateDeleteUnit//
CREATE PROCEDURE uspInsertUpdateDeleteUnit(IN p_UnitId INT, IN p_UnitName VARCHAR(200), IN p_TranType VARCHAR(1))
BEGIN
  IF p_TranType = 'D' THEN DELETE FROM tblStoresUnits WHERE UnitId = p_UnitId;
  ELSEIF p_TranType = 'U' OR IFNULL(p_UnitId, 0) > 0 THEN UPDATE tblStoresUnits SET UnitName = p_UnitName WHERE UnitId = p_UnitId;
  ELSE INSERT INTO tblStoresUnits (UnitName) VALUES (p_UnitName); END IF;
END//
DROP PROCEDURE IF EXISTS uspGetStoresItems//
CREATE PROCEDURE uspGetStoresItems(IN p_CatId INT, IN p_SubCatId INT)
BEGIN
  SELECT i.ItemId, i.ItemName, i.CatId, c.CatName, i.SubCatId, s.SubCatName, i.UnitId, u.UnitName, i.EstPrice
  FROM tblStoresItems i JOIN tblStoresCategories c ON c.CatId = i.CatId LEFT JOIN tblStoresSubCategories s ON s.SubCatId = i.SubCatId LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE (p_CatId IS NULL OR i.CatId = p_CatId) AND (p_SubCatId IS NULL OR i.SubCatId = p_SubCatId) ORDER BY c.CatName, i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateDeleteItem//
CREATE PROCEDURE uspInsertUpdateDeleteItem(IN p_ItemId INT, IN p_ItemName VARCHAR(200), IN p_CatId INT, IN p_SubCatId INT, IN p_UnitId INT, IN p_EstPrice DOUBLE, IN p_TranType VARCHAR(1))
BEGIN
  IF p_TranType = 'D' THEN
    IF EXISTS (SELECT 1 FROM tblIndentsDetails WHERE ItemId = p_ItemId) OR EXISTS (SELECT 1 FROM tblPurchaseOrderDetails WHERE ItemId = p_ItemId) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: the item is on indents or purchase orders';
    END IF;
    DELETE FROM tblStoresItems WHERE ItemId = p_ItemId;
  ELSEIF p_TranType = 'U' OR IFNULL(p_ItemId, 0) > 0 THEN
    UPDATE tblStoresItems SET ItemName = p_ItemName, CatId = p_CatId, SubCatId = NULLIF(p_SubCatId, 0), UnitId = NULLIF(p_UnitId, 0), EstPrice = IFNULL(p_EstPrice, 0) WHERE ItemId = p_ItemId;
  ELSE
    INSERT INTO tblStoresItems (ItemName, CatId, SubCatId, UnitId, EstPrice) VALUES (p_ItemName, p_CatId, NULLIF(p_SubCatId, 0), NULLIF(p_UnitId, 0), IFNULL(p_EstPrice, 0));
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteSupplier//
CREATE PROCEDURE uspDeleteSupplier(IN p_SupplierId INT)
BEGIN
  DELETE FROM tblSuppliers WHERE SupplierId = p_SupplierId;
END//
DROP PROCEDURE IF EXISTS uspDeletePurchaseOrder//
CREATE PROCEDURE uspDeletePurchaseOrder(IN p_POId INT)
BEGIN
  DELETE FROM tblPurchaseOrders WHERE POId = p_POId;
END//
DROP PROCEDURE IF EXISTS uspGetPurchaseOrderList//
CREATE PROCEDURE uspGetPurchaseOrderList(IN p_DepartmentId INT)
BEGIN
  SELECT p.POId, p.PONo, p.PODate, p.SupplierId, s.SupplierName, p.CategoryId, p.SubCatId, p.TotalAmount, p.DiscountAmount, p.VatPercent
  FROM tblPurchaseOrders p LEFT JOIN tblSuppliers s ON s.SupplierId = p.SupplierId WHERE IFNULL(p_DepartmentId, 0) = 0 OR p.DepartmentId = p_DepartmentId ORDER BY p.PODate DESC, p.POId DESC;
END//
DROP PROCEDURE IF EXISTS uspGetPurchaseOrderDetails//
CREATE PROCEDURE uspGetPurchaseOrderDetails(IN p_PurchaseOrderId INT)
BEGIN
  SELECT d.PurchaseOrderId, d.ItemId, i.ItemName, u.UnitName, d.Quantity, d.Rate, d.Quantity * d.Rate Amount,
    IFNULL((SELECT SUM(rd.Quantity) FROM tblReceiptDetails rd JOIN tblReceipts r ON r.ReceiptId = rd.ReceiptID WHERE r.POId = d.PurchaseOrderId AND rd.ItemId = d.ItemId), 0) Received
  FROM tblPurchaseOrderDetails d LEFT JOIN tblStoresItems i ON i.ItemId = d.ItemId LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE d.PurchaseOrderId = p_PurchaseOrderId ORDER BY i.ItemName;
END//
DROP PROCEDURE IF EXISTS getMaxGrnNo//
CREATE PROCEDURE getMaxGrnNo()
BEGIN
  SELECT IFNULL(MAX(GrnNo), 0) + 1 GrnNo FROM tblReceipts;
END//
DROP PROCEDURE IF EXISTS uspGetPOListAndPODetails//
CREATE PROCEDURE uspGetPOListAndPODetails(IN p_DepartmentId INT)
BEGIN
  CALL uspGetPurchaseOrderList(p_DepartmentId);
  SELECT d.PurchaseOrderId, d.ItemId, i.ItemName, u.UnitName, d.Quantity, d.Rate, d.Quantity * d.Rate Amount
  FROM tblPurchaseOrderDetails d JOIN tblPurchaseOrders p ON p.POId = d.PurchaseOrderId LEFT JOIN tblStoresItems i ON i.ItemId = d.ItemId LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE IFNULL(p_DepartmentId, 0) = 0 OR p.DepartmentId = p_DepartmentId ORDER BY d.PurchaseOrderId, i.ItemName;
END//
-- purchase orders (Type starting R: the goods received against them) of a supplier / item in a date range
DROP PROCEDURE IF EXISTS uspGetPOListBySupplierAndItem//
CREATE PROCEDURE uspGetPOListBySupplierAndItem(IN p_Type VARCHAR(15), IN p_DeptId INT, IN p_SupId INT, IN p_SupplierId INT, IN p_ItemId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  DECLARE v_Sup INT DEFAULT IFNULL(p_SupId, p_SupplierId);
  IF p_Type LIKE 'R%' THEN
    SELECT r.ReceiptId, r.GrnNo, r.GrnDate, r.BillNo, r.BillDate, p.POId, p.PONo, s.SupplierName, rd.ItemId, i.ItemName, rd.Quantity, rd.Rate, rd.Quantity * rd.Rate Amount
    FROM tblReceipts r JOIN tblReceiptDetails rd ON rd.ReceiptID = r.ReceiptId JOIN tblPurchaseOrders p ON p.POId = r.POId LEFT JOIN tblSuppliers s ON s.SupplierId = p.SupplierId
      LEFT JOIN tblStoresItems i ON i.ItemId = rd.ItemId
    WHERE (IFNULL(p_DeptId, 0) = 0 OR p.DepartmentId = p_DeptId) AND (v_Sup IS NULL OR p.SupplierId = v_Sup) AND (p_ItemId IS NULL OR rd.ItemId = p_ItemId)
      AND IFNULL(r.GrnDate, r.BillDate) BETWEEN fnToDate(p_FromDate) AND fnToDate(p_ToDate) ORDER BY IFNULL(r.GrnDate, r.BillDate), r.ReceiptId;
  ELSE
    SELECT p.POId, p.PONo, p.PODate, s.SupplierName, d.ItemId, i.ItemName, d.Quantity, d.Rate, d.Quantity * d.Rate Amount
    FROM tblPurchaseOrders p JOIN tblPurchaseOrderDetails d ON d.PurchaseOrderId = p.POId LEFT JOIN tblSuppliers s ON s.SupplierId = p.SupplierId LEFT JOIN tblStoresItems i ON i.ItemId = d.ItemId
    WHERE (IFNULL(p_DeptId, 0) = 0 OR p.DepartmentId = p_DeptId) AND (v_Sup IS NULL OR p.SupplierId = v_Sup) AND (p_ItemId IS NULL OR d.ItemId = p_ItemId)
      AND p.PODate BETWEEN fnToDate(p_FromDate) AND fnToDate(p_ToDate) ORDER BY p.PODate, p.POId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetPos//
CREATE PROCEDURE uspGetPos()
BEGIN
  SELECT POId, PONo, PODate, DepartmentId, SupplierId FROM tblPurchaseOrders ORDER BY PODate DESC, POId DESC;
END//
DROP PROCEDURE IF EXISTS uspGetGrnNos//
CREATE PROCEDURE uspGetGrnNos(IN p_POId INT)
BEGIN
  SELECT ReceiptId, GrnNo, GrnDate, POId FROM tblReceipts WHERE GrnNo IS NOT NULL AND (p_POId IS NULL OR POId = p_POId) ORDER BY GrnNo;
END//
DROP PROCEDURE IF EXISTS uspGetGrnDetails//
CREATE PROCEDURE uspGetGrnDetails(IN p_POId INT, IN p_DeptId INT)
BEGIN
  SELECT r.ReceiptId, r.GrnNo, r.GrnDate, r.BillNo, r.DCNo, r.Total, r.MiscCharges, p.POId, p.PONo, s.SupplierName
  FROM tblReceipts r JOIN tblPurchaseOrders p ON p.POId = r.POId LEFT JOIN tblSuppliers s ON s.SupplierId = p.SupplierId
  WHERE (p_POId IS NULL OR r.POId = p_POId) AND (IFNULL(p_DeptId, 0) = 0 OR p.DepartmentId = p_DeptId) ORDER BY r.GrnNo;
  SELECT rd.ReceiptID, rd.ItemId, i.ItemName, u.UnitName, rd.Quantity, rd.Rate, rd.Quantity * rd.Rate Amount
  FROM tblReceiptDetails rd JOIN tblReceipts r ON r.ReceiptId = rd.ReceiptID JOIN tblPurchaseOrders p ON p.POId = r.POId LEFT JOIN tblStoresItems i ON i.ItemId = rd.ItemId
    LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE (p_POId IS NULL OR r.POId = p_POId) AND (IFNULL(p_DeptId, 0) = 0 OR p.DepartmentId = p_DeptId) ORDER BY rd.ReceiptID, i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspGetStocks//
CREATE PROCEDURE uspGetStocks(IN p_CatId INT, IN p_SubCatId INT, IN p_ItemId INT)
BEGIN
  SELECT i.ItemId, i.ItemName, c.CatName, s.SubCatName, u.UnitName, IFNULL(k.Quantity, 0) Stock, i.EstPrice, IFNULL(k.Quantity, 0) * i.EstPrice Value
  FROM tblStoresItems i JOIN tblStoresCategories c ON c.CatId = i.CatId LEFT JOIN tblStoresSubCategories s ON s.SubCatId = i.SubCatId
    LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId LEFT JOIN tblStoresStock k ON k.ItemId = i.ItemId
  WHERE (IFNULL(p_CatId, 0) = 0 OR i.CatId = p_CatId) AND (p_SubCatId IS NULL OR i.SubCatId = p_SubCatId) AND (p_ItemId IS NULL OR i.ItemId = p_ItemId)
  ORDER BY c.CatName, i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspGetLabequipmentReportDetails//
CREATE PROCEDURE uspGetLabequipmentReportDetails(IN p_deptid INT)
BEGIN
  SELECT de.DepartmentId, d.DepartmentName, de.LabId, l.LabName, de.EquipmentId, e.EquipmentType, de.Quantity, de.CalibratedOn, de.Remarks
  FROM tblDeptEquipment de JOIN tblLabEquipment e ON e.EquipmentId = de.EquipmentId LEFT JOIN tblLabs l ON l.LabId = de.LabId
    LEFT JOIN tblDepartments d ON d.DepartmentId = de.DepartmentId
  WHERE p_deptid IS NULL OR de.DepartmentId = p_deptid ORDER BY d.DepartmentName, l.LabName, e.EquipmentType;
END//
-- the indents of a department (or of all) with their items, asked for and issued
DROP PROCEDURE IF EXISTS uspGetIndentReportDetails//
CREATE PROCEDURE uspGetIndentReportDetails(IN p_deptid INT)
BEGIN
  SELECT n.DepartmentId, d.DepartmentName, n.IndentId, n.IndentDate, n.Status, x.ItemId, i.ItemName, u.UnitName, x.Quantity, x.IssuedQuantity, x.Remarks
  FROM tblIndents n JOIN tblIndentsDetails x ON x.IndentId = n.IndentId LEFT JOIN tblDepartments d ON d.DepartmentId = n.DepartmentId
    LEFT JOIN tblStoresItems i ON i.ItemId = x.ItemId LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE p_deptid IS NULL OR n.DepartmentId = p_deptid ORDER BY d.DepartmentName, n.IndentDate, n.IndentId, i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspGetSystemsPos_OR_PoDetails//
CREATE PROCEDURE uspGetSystemsPos_OR_PoDetails(IN p_DeptId INT, IN p_ProdType VARCHAR(1), IN p_SupId INT, IN p_PoNumber VARCHAR(20))
BEGIN
  IF p_PoNumber IS NULL THEN
    SELECT p.POId, p.PONumber, p.PODate, p.ProductType, p.SupplierId, s.SupplierName FROM tblSystemsPO p LEFT JOIN tblSuppliers s ON s.SupplierId = p.SupplierId
    WHERE (IFNULL(p_DeptId, 0) = 0 OR p.DepartmentId = p_DeptId) AND (IFNULL(p_ProdType, '') = '' OR p.ProductType = p_ProdType)
      AND (IFNULL(p_SupId, 0) = 0 OR p.SupplierId = p_SupId) ORDER BY p.PODate DESC, p.POId DESC;
  ELSE
    SELECT p.POId, p.PONumber, p.PODate, d.HardwareId, h.Name, d.Quantity, d.Rate, d.Quantity * d.Rate Amount
    FROM tblSystemsPO p JOIN tblSystemsPODetails d ON d.POId = p.POId LEFT JOIN tblHardwareItems h ON h.HardwareId = d.HardwareId
    WHERE p.PONumber = p_PoNumber ORDER BY h.Name;
  END IF;
END//
-- the items of a subcategory with their opening stock as on a date (SaveOpeningStock copies these rows back into tblstoresopstock)
DROP PROCEDURE IF EXISTS uspgetstoresopstock//
CREATE PROCEDURE uspgetstoresopstock(IN p_subcategoryid INT, IN p_stockason VARCHAR(10))
BEGIN
  SELECT i.ItemId itemid, IFNULL(o.OpStock, 0) opstock, IFNULL(o.StockAsOn, fnToDate(p_stockason)) stockason, i.ItemName itemname, u.UnitName unitname
  FROM tblStoresItems i LEFT JOIN tblstoresopstock o ON o.ItemId = i.ItemId LEFT JOIN tblStoresUnits u ON u.UnitId = i.UnitId
  WHERE IFNULL(p_subcategoryid, 0) = 0 OR i.SubCatId = p_subcategoryid ORDER BY i.ItemName;
END//
DROP PROCEDURE IF EXISTS uspGetBudgetDetails//
CREATE PROCEDURE uspGetBudgetDetails(IN p_Year VARCHAR(12))
BEGIN
  SELECT IFNULL(p_Year, b.BudYear) BudYear, d.DepartmentId, IFNULL(b.Amount, 0) Amount, d.DepartmentName
  FROM tblDepartments d LEFT JOIN tblbudgetmaster b ON b.DepartmentId = d.DepartmentId AND (p_Year IS NULL OR b.BudYear = p_Year)
  WHERE p_Year IS NOT NULL OR b.BudYear IS NOT NULL ORDER BY BudYear, d.DepartmentName;
END//
DELIMITER ;
