DELIMITER //
DROP PROCEDURE IF EXISTS uspInsertUpdateStationery//
CREATE PROCEDURE uspInsertUpdateStationery(IN p_StationeryId INT, IN p_StationeryType VARCHAR(100))
BEGIN
  IF IFNULL(p_StationeryId, 0) = 0 THEN
    INSERT INTO tblStationeryTypes (StationeryId, StationeryType) SELECT IFNULL(MAX(StationeryId), 0) + 1, p_StationeryType FROM tblStationeryTypes;
  ELSE
    UPDATE tblStationeryTypes SET StationeryType = p_StationeryType WHERE StationeryId = p_StationeryId;
  END IF;
END//
-- Issued: what the department (DepartmentId given, 0 = none) was given of each type
DROP PROCEDURE IF EXISTS uspGetStationeryTypes//
CREATE PROCEDURE uspGetStationeryTypes(IN p_DepartmentId INT, IN p_StationeryId INT)
BEGIN
  SELECT s.StationeryId, s.StationeryType,
    (SELECT IFNULL(SUM(d.Quantity), 0) FROM tblDeptStationeryIssueDetails d JOIN tblDeptStationeryIssues i ON i.IssueId = d.IssueId
      WHERE d.StationeryId = s.StationeryId AND i.DepartmentId = p_DepartmentId) AS Issued
  FROM tblStationeryTypes s WHERE p_StationeryId IS NULL OR s.StationeryId = p_StationeryId ORDER BY s.StationeryType;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateSupplier//
CREATE PROCEDURE uspInsertUpdateSupplier(IN p_SupplierId INT, IN p_SupplierName VARCHAR(100), IN p_Location VARCHAR(50), IN p_Address VARCHAR(200),
  IN p_ContactPerson VARCHAR(100), IN p_Phone VARCHAR(15), IN p_EmailID VARCHAR(50), IN p_Website VARCHAR(50), IN p_Category CHAR(1), IN p_CatId INT, IN p_SubCatId INT, IN p_ItemId INT)
BEGIN
  IF IFNULL(p_SupplierId, 0) = 0 THEN
    INSERT INTO tblSuppliers (SupplierId, SupplierName, Location, Address, ContactPerson, Phone, EmailId, Website, Category, CatId, SubCatId, ItemId)
      SELECT IFNULL(MAX(SupplierId), 0) + 1, p_SupplierName, p_Location, p_Address, p_ContactPerson, p_Phone, p_EmailID, p_Website, p_Category, p_CatId, p_SubCatId, p_ItemId FROM tblSuppliers;
  ELSE
    UPDATE tblSuppliers SET SupplierName = p_SupplierName, Location = p_Location, Address = p_Address, ContactPerson = p_ContactPerson, Phone = p_Phone,
      EmailId = p_EmailID, Website = p_Website, Category = IFNULL(p_Category, Category), CatId = IFNULL(p_CatId, CatId), SubCatId = IFNULL(p_SubCatId, SubCatId),
      ItemId = IFNULL(p_ItemId, ItemId) WHERE SupplierId = p_SupplierId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetSuppliersList//
CREATE PROCEDURE uspGetSuppliersList(IN p_Category CHAR(1), IN p_CatId INT, IN p_SubCatId INT, IN p_ItemId INT)
BEGIN
  SELECT SupplierId, SupplierName, Location, Address, ContactPerson, Phone, EmailId, Website, Category, CatId, SubCatId, ItemId FROM tblSuppliers
  WHERE (p_Category IS NULL OR Category = p_Category) AND (IFNULL(p_CatId, 0) = 0 OR CatId = p_CatId)
    AND (IFNULL(p_SubCatId, 0) = 0 OR SubCatId = p_SubCatId) AND (IFNULL(p_ItemId, 0) = 0 OR ItemId = p_ItemId) ORDER BY SupplierName;
END//
DROP PROCEDURE IF EXISTS uspInsertStationeryIssues//
CREATE PROCEDURE uspInsertStationeryIssues(IN p_DepartmentId INT, IN p_IssueDate VARCHAR(11), OUT p_IssueId INT)
BEGIN
  SELECT IFNULL(MAX(IssueId), 0) + 1 INTO p_IssueId FROM tblDeptStationeryIssues;
  INSERT INTO tblDeptStationeryIssues (IssueId, DepartmentId, IssueDate) VALUES (p_IssueId, p_DepartmentId, IFNULL(fnToDate(p_IssueDate), CURDATE()));
END//
DROP PROCEDURE IF EXISTS uspOtherItemsIssues//
CREATE PROCEDURE uspOtherItemsIssues(IN p_DepartmentId INT, IN p_IssueDate VARCHAR(11), OUT p_IssueId INT)
BEGIN
  SELECT IFNULL(MAX(IssueId), 0) + 1 INTO p_IssueId FROM tblDeptOtherItemsIssues;
  INSERT INTO tblDeptOtherItemsIssues (IssueId, DepartmentId, IssueDate) VALUES (p_IssueId, p_DepartmentId, IFNULL(fnToDate(p_IssueDate), CURDATE()));
END//
-- indents not yet fully issued (IsForIssue: computer indents waiting for installation)
DROP PROCEDURE IF EXISTS uspGetIndentsForIssue//
CREATE PROCEDURE uspGetIndentsForIssue(IN p_DepartmentId INT, IN p_ItemType CHAR(1), IN p_IsForIssue TINYINT(1), IN p_CatId INT, IN p_SubCatId INT)
BEGIN
  SELECT i.IndentId, DATE_FORMAT(i.IndentDate, '%d-%b-%Y') AS IndentDate, i.DepartmentId, d.DepartmentName, i.IndentType, i.Status
  FROM tblIndents i LEFT JOIN tblDepartments d ON d.DepartmentId = i.DepartmentId
  WHERE i.Status = 'P' AND (IFNULL(p_DepartmentId, 0) = 0 OR i.DepartmentId = p_DepartmentId) AND (p_ItemType IS NULL OR i.IndentType = p_ItemType)
    AND (IFNULL(p_CatId, 0) = 0 OR i.CatId = p_CatId) AND (IFNULL(p_SubCatId, 0) = 0 OR i.SubCatId = p_SubCatId)
  ORDER BY i.IndentDate, i.IndentId;
END//
DROP PROCEDURE IF EXISTS uspGetIndentsDetails//
CREATE PROCEDURE uspGetIndentsDetails(IN p_IndentId INT, IN p_ItemType CHAR(1))
BEGIN
  DECLARE v_Type CHAR(1);
  DECLARE v_Stores INT;
  -- the stores' indents (CAPStoresDAL.6: a category, no item type asked) name tblStoresItems' items
  SELECT IFNULL(p_ItemType, IndentType), p_ItemType IS NULL AND CatId IS NOT NULL INTO v_Type, v_Stores FROM tblIndents WHERE IndentId = p_IndentId;
  IF v_Stores THEN
    SELECT d.IndentId, d.ItemId, i.ItemName, d.Quantity, d.IssuedQuantity, d.Quantity - d.IssuedQuantity AS Pending, d.Remarks
    FROM tblIndentsDetails d LEFT JOIN tblStoresItems i ON i.ItemId = d.ItemId WHERE d.IndentId = p_IndentId ORDER BY ItemName;
  ELSEIF v_Type = 'C' THEN
    SELECT d.IndentId, d.HardwareId AS ItemId, h.Name AS ItemName, d.Quantity, d.IssuedQuantity, d.Quantity - d.IssuedQuantity AS Pending, d.Specification AS Remarks
    FROM tblSystemsIndentsDetails d LEFT JOIN tblHardwareItems h ON h.HardwareId = d.HardwareId WHERE d.IndentId = p_IndentId ORDER BY ItemName;
  ELSE
    SELECT d.IndentId, d.ItemId, IF(v_Type = 'S', s.StationeryType, it.ItemName) AS ItemName, d.Quantity, d.IssuedQuantity, d.Quantity - d.IssuedQuantity AS Pending, d.Remarks
    FROM tblIndentsDetails d LEFT JOIN tblStationeryTypes s ON s.StationeryId = d.ItemId LEFT JOIN tblItems it ON it.ItemId = d.ItemId AND it.ItemType = v_Type
    WHERE d.IndentId = p_IndentId ORDER BY ItemName;
  END IF;
END//
-- StrItemIds, StrQtys, StrRemarks: comma-separated, one entry an item, in the same order
DROP PROCEDURE IF EXISTS uspUpdateIndentDetails//
CREATE PROCEDURE uspUpdateIndentDetails(IN p_IndentId INT, IN p_ItemType CHAR(1), IN p_StrItemIds VARCHAR(50), IN p_StrQtys VARCHAR(75), IN p_StrRemarks VARCHAR(1000))
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT IF(IFNULL(p_StrItemIds, '') = '', 0, LENGTH(p_StrItemIds) - LENGTH(REPLACE(p_StrItemIds, ',', '')) + 1);
  WHILE i <= n DO
    IF p_ItemType = 'C' THEN
      UPDATE tblSystemsIndentsDetails SET IssuedQuantity = IssuedQuantity + CAST(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_StrQtys, ',', i), ',', -1)) AS SIGNED)
      WHERE IndentId = p_IndentId AND HardwareId = CAST(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_StrItemIds, ',', i), ',', -1)) AS SIGNED);
    ELSE
      UPDATE tblIndentsDetails SET IssuedQuantity = IssuedQuantity + CAST(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_StrQtys, ',', i), ',', -1)) AS SIGNED),
        Remarks = NULLIF(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(p_StrRemarks, ''), ',', i), ',', -1)), '')
      WHERE IndentId = p_IndentId AND ItemId = CAST(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_StrItemIds, ',', i), ',', -1)) AS SIGNED);
    END IF;
    SET i = i + 1;
  END WHILE;
  UPDATE tblIndents SET Status = 'I' WHERE IndentId = p_IndentId
    AND NOT EXISTS (SELECT 1 FROM tblIndentsDetails WHERE IndentId = p_IndentId AND IssuedQuantity < Quantity)
    AND NOT EXISTS (SELECT 1 FROM tblSystemsIndentsDetails WHERE IndentId = p_IndentId AND IssuedQuantity < Quantity);
END//
-- a new PO (POId 0) takes the next id; a changed one loses its items, which the caller copies in again
DROP PROCEDURE IF EXISTS uspInsertUpdatePurchaseOrder//
CREATE PROCEDURE uspInsertUpdatePurchaseOrder(INOUT p_POId INT, IN p_DepartmentId INT, IN p_PONo VARCHAR(10), IN p_Category CHAR(1), IN p_SupplierId INT, IN p_PODate VARCHAR(11),
  IN p_CategoryId INT, IN p_SubCatId INT, IN p_TotalAmount DOUBLE, IN p_DiscountAmount DOUBLE, IN p_VatPercent DOUBLE)
BEGIN
  IF IFNULL(p_POId, 0) = 0 THEN
    SELECT IFNULL(MAX(POId), 0) + 1 INTO p_POId FROM tblPurchaseOrders;
    INSERT INTO tblPurchaseOrders (POId, DepartmentId, PONo, Category, SupplierId, PODate, CategoryId, SubCatId, TotalAmount, DiscountAmount, VatPercent)
      VALUES (p_POId, p_DepartmentId, p_PONo, p_Category, p_SupplierId, IFNULL(fnToDate(p_PODate), CURDATE()), p_CategoryId, p_SubCatId, p_TotalAmount, p_DiscountAmount, p_VatPercent);
  ELSE
    UPDATE tblPurchaseOrders SET DepartmentId = p_DepartmentId, PONo = p_PONo, Category = IFNULL(p_Category, Category), SupplierId = p_SupplierId,
      PODate = IFNULL(fnToDate(p_PODate), PODate), CategoryId = IFNULL(p_CategoryId, CategoryId), SubCatId = IFNULL(p_SubCatId, SubCatId),
      TotalAmount = IFNULL(p_TotalAmount, TotalAmount), DiscountAmount = IFNULL(p_DiscountAmount, DiscountAmount), VatPercent = IFNULL(p_VatPercent, VatPercent) WHERE POId = p_POId;
    DELETE FROM tblPurchaseOrderDetails WHERE PurchaseOrderId = p_POId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetPOListByCategory//
CREATE PROCEDURE uspGetPOListByCategory(IN p_Category CHAR(1), IN p_DepartmentId INT, IN p_CatId INT, IN p_SubCatId INT, IN p_ItemId INT)
BEGIN
  SELECT p.POId, p.PONo, DATE_FORMAT(p.PODate, '%d-%b-%Y') AS PODate, p.SupplierId, s.SupplierName, p.DepartmentId, p.Category,
    (SELECT IFNULL(SUM(Quantity * Rate), 0) FROM tblPurchaseOrderDetails WHERE PurchaseOrderId = p.POId) AS POValue
  FROM tblPurchaseOrders p JOIN tblSuppliers s ON s.SupplierId = p.SupplierId
  WHERE (p_Category IS NULL OR p.Category = p_Category) AND (IFNULL(p_DepartmentId, 0) = 0 OR p.DepartmentId = p_DepartmentId)
    AND (IFNULL(p_CatId, 0) = 0 OR p.CategoryId = p_CatId) AND (IFNULL(p_SubCatId, 0) = 0 OR p.SubCatId = p_SubCatId)
    AND (IFNULL(p_ItemId, 0) = 0 OR EXISTS (SELECT 1 FROM tblPurchaseOrderDetails d WHERE d.PurchaseOrderId = p.POId AND d.ItemId = p_ItemId))
  ORDER BY p.PODate DESC, p.POId DESC;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateLabEquipment//
CREATE PROCEDURE uspInsertUpdateLabEquipment(IN p_Mode CHAR(1), IN p_EquipmentId INT, IN p_EquipmentType VARCHAR(100), IN p_InstallDate VARCHAR(11), IN p_ContactName VARCHAR(75),
  IN p_Phone VARCHAR(20), IN p_Mobile VARCHAR(20), IN p_LastService VARCHAR(11), IN p_NextService VARCHAR(11), IN p_Remarks VARCHAR(200), IN p_LabId INT)
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblLabEquipment (EquipmentId, EquipmentType, InstallDate, ContactName, Phone, Mobile, LastService, NextService, Remarks, LabId)
      SELECT IFNULL(MAX(EquipmentId), 0) + 1, p_EquipmentType, fnToDate(p_InstallDate), p_ContactName, p_Phone, p_Mobile, fnToDate(p_LastService), fnToDate(p_NextService),
        p_Remarks, IFNULL(p_LabId, 0) FROM tblLabEquipment;
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblLabEquipment SET EquipmentType = p_EquipmentType, InstallDate = fnToDate(p_InstallDate), ContactName = p_ContactName, Phone = p_Phone, Mobile = p_Mobile,
      LastService = fnToDate(p_LastService), NextService = fnToDate(p_NextService), Remarks = p_Remarks, LabId = IFNULL(p_LabId, LabId) WHERE EquipmentId = p_EquipmentId;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblLabEquipment WHERE EquipmentId = p_EquipmentId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdatedDeptEquipment//
CREATE PROCEDURE uspInsertUpdatedDeptEquipment(IN p_EquipmentID INT, IN p_DepartmentID INT, IN p_LabId INT, IN p_Quantity INT, IN p_CalibratedOn VARCHAR(11), IN p_Remarks VARCHAR(200))
BEGIN
  INSERT INTO tblDeptEquipment (EquipmentId, DepartmentId, LabId, Quantity, CalibratedOn, Remarks)
    VALUES (p_EquipmentID, p_DepartmentID, IFNULL(p_LabId, 0), IFNULL(p_Quantity, 0), fnToDate(p_CalibratedOn), p_Remarks)
    ON DUPLICATE KEY UPDATE Quantity = VALUES(Quantity), CalibratedOn = VALUES(CalibratedOn), Remarks = VALUES(Remarks);
END//
DROP PROCEDURE IF EXISTS uspGetEquipmentList//
CREATE PROCEDURE uspGetEquipmentList(IN p_LabId INT, IN p_EquipmentId INT, IN p_DepartmentId INT)
BEGIN
  SELECT e.EquipmentId, e.EquipmentType, DATE_FORMAT(e.InstallDate, '%d-%b-%Y') AS InstallDate, e.ContactName, e.Phone, e.Mobile,
    DATE_FORMAT(e.LastService, '%d-%b-%Y') AS LastService, DATE_FORMAT(e.NextService, '%d-%b-%Y') AS NextService, e.Remarks, e.LabId,
    (SELECT IFNULL(SUM(Quantity), 0) FROM tblDeptEquipment d WHERE d.EquipmentId = e.EquipmentId AND (IFNULL(p_DepartmentId, 0) = 0 OR d.DepartmentId = p_DepartmentId)) AS Quantity
  FROM tblLabEquipment e
  WHERE (p_LabId IS NULL OR e.LabId = p_LabId) AND (p_EquipmentId IS NULL OR e.EquipmentId = p_EquipmentId)
    AND (IFNULL(p_DepartmentId, 0) = 0 OR EXISTS (SELECT 1 FROM tblDeptEquipment d WHERE d.EquipmentId = e.EquipmentId AND d.DepartmentId = p_DepartmentId))
  ORDER BY e.EquipmentType;
END//
-- a new receipt (ReceiptId 0) takes the next id; a changed one loses its items, which the caller copies in again
DROP PROCEDURE IF EXISTS uspInsertUpdateReceipts//
CREATE PROCEDURE uspInsertUpdateReceipts(INOUT p_ReceiptId INT, IN p_POId INT, IN p_BillNo VARCHAR(20), IN p_BillDate VARCHAR(11), IN p_DCNo VARCHAR(20), IN p_DCDate VARCHAR(11),
  IN p_GrnNo INT, IN p_GrnDate VARCHAR(11), IN p_Total INT, IN p_MiscCharges INT)
BEGIN
  IF IFNULL(p_ReceiptId, 0) = 0 THEN
    SELECT IFNULL(MAX(ReceiptId), 0) + 1 INTO p_ReceiptId FROM tblReceipts;
    INSERT INTO tblReceipts (ReceiptId, POId, BillNo, BillDate, DCNo, DCDate, GrnNo, GrnDate, Total, MiscCharges)
      VALUES (p_ReceiptId, p_POId, p_BillNo, fnToDate(p_BillDate), p_DCNo, fnToDate(p_DCDate), p_GrnNo, fnToDate(p_GrnDate), p_Total, p_MiscCharges);
  ELSE
    UPDATE tblReceipts SET POId = p_POId, BillNo = p_BillNo, BillDate = fnToDate(p_BillDate), DCNo = p_DCNo, DCDate = fnToDate(p_DCDate), GrnNo = p_GrnNo,
      GrnDate = fnToDate(p_GrnDate), Total = p_Total, MiscCharges = p_MiscCharges WHERE ReceiptId = p_ReceiptId;
    DELETE FROM tblReceiptDetails WHERE ReceiptID = p_ReceiptId;
  END IF;
END//
-- XMLData: DataSet.GetXml of the receipt's rows (<ReceiptsDs><ReceiptsTable><ItemId/><Quantity/>...); TransType R adds to the stock, I takes from it
DROP PROCEDURE IF EXISTS uspUpdateCentralStoresStock//
CREATE PROCEDURE uspUpdateCentralStoresStock(IN p_POId INT, IN p_TransType CHAR(1), IN p_XMLData TEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT ExtractValue(p_XMLData, 'count(/*/*)');
  DECLARE v_Cat VARCHAR(10);
  SELECT IFNULL(Category, CAST(CategoryId AS CHAR)) INTO v_Cat FROM tblPurchaseOrders WHERE POId = p_POId;
  WHILE i <= n DO
    INSERT INTO tblCentralStoresStock (Category, ItemId, Stock)
      VALUES (IFNULL(v_Cat, '-'), ExtractValue(p_XMLData, '/*/*[$i]/ItemId'), IF(p_TransType = 'I', -1, 1) * ExtractValue(p_XMLData, '/*/*[$i]/Quantity'))
      ON DUPLICATE KEY UPDATE Stock = Stock + VALUES(Stock);
    SET i = i + 1;
  END WHILE;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateLabExperiment//
CREATE PROCEDURE uspInsertUpdateLabExperiment(IN p_ExperimentId INT, IN p_LabId INT, IN p_Experiment VARCHAR(50), IN p_Description VARCHAR(200), IN p_EquipmentIds VARCHAR(20))
BEGIN
  IF IFNULL(p_ExperimentId, 0) = 0 THEN
    INSERT INTO tblLabExperiments (ExperimentId, LabId, Experiment, Description, EquipmentIds)
      SELECT IFNULL(MAX(ExperimentId), 0) + 1, p_LabId, p_Experiment, p_Description, p_EquipmentIds FROM tblLabExperiments;
  ELSE
    UPDATE tblLabExperiments SET LabId = p_LabId, Experiment = p_Experiment, Description = p_Description, EquipmentIds = p_EquipmentIds WHERE ExperimentId = p_ExperimentId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetExperimentsByLab//
CREATE PROCEDURE uspGetExperimentsByLab(IN p_LabId INT)
BEGIN
  SELECT x.ExperimentId, x.LabId, x.Experiment, x.Description, x.EquipmentIds,
    (SELECT GROUP_CONCAT(e.EquipmentType ORDER BY e.EquipmentType SEPARATOR ', ') FROM tblLabEquipment e WHERE FIND_IN_SET(e.EquipmentId, x.EquipmentIds)) AS Equipments
  FROM tblLabExperiments x WHERE p_LabId IS NULL OR x.LabId = p_LabId ORDER BY x.Experiment;
END//
DROP PROCEDURE IF EXISTS uspDeleteExperiment//
CREATE PROCEDURE uspDeleteExperiment(IN p_ExperimentId INT)
BEGIN
  DELETE FROM tblLabExperiments WHERE ExperimentId = p_ExperimentId;
END//
-- other items (ItemType O) and what the department was given of each
DROP PROCEDURE IF EXISTS uspGetOtherTypes//
CREATE PROCEDURE uspGetOtherTypes(IN p_DepartmentId INT)
BEGIN
  SELECT t.ItemId, t.ItemName,
    (SELECT IFNULL(SUM(d.Quantity), 0) FROM tblDeptOtherItemsIssueDetails d JOIN tblDeptOtherItemsIssues i ON i.IssueId = d.IssueId
      WHERE d.ItemId = t.ItemId AND i.DepartmentId = p_DepartmentId) AS Issued
  FROM tblItems t WHERE t.ItemType = 'O' ORDER BY t.ItemName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateItem//
CREATE PROCEDURE uspInsertUpdateItem(IN p_Mode CHAR(1), IN p_ItemId INT, IN p_ItemName VARCHAR(100), IN p_ItemType CHAR(1))
BEGIN
  IF p_Mode = 'I' OR (p_Mode IS NULL AND IFNULL(p_ItemId, 0) = 0) THEN
    INSERT INTO tblItems (ItemId, ItemType, ItemName) SELECT IFNULL(MAX(ItemId), 0) + 1, p_ItemType, p_ItemName FROM tblItems WHERE ItemType = p_ItemType;
  ELSEIF p_Mode = 'D' THEN
    IF EXISTS (SELECT 1 FROM tblIndentsDetails d JOIN tblIndents i ON i.IndentId = d.IndentId WHERE i.IndentType = p_ItemType AND d.ItemId = p_ItemId)
      OR (p_ItemType = 'O' AND EXISTS (SELECT 1 FROM tblDeptOtherItemsIssueDetails WHERE ItemId = p_ItemId)) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Item in use';
    END IF;
    DELETE FROM tblItems WHERE ItemId = p_ItemId AND (p_ItemType IS NULL OR ItemType = p_ItemType);
  ELSE
    UPDATE tblItems SET ItemName = p_ItemName WHERE ItemId = p_ItemId AND ItemType = p_ItemType;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetItemsByType//
CREATE PROCEDURE uspGetItemsByType(IN p_ItemType CHAR(1))
BEGIN
  SELECT ItemId, ItemName, ItemType FROM tblItems WHERE p_ItemType IS NULL OR ItemType = p_ItemType ORDER BY ItemName;
END//
-- refuses students beyond the capacity of the route's vehicle
DROP PROCEDURE IF EXISTS uspCheckVehicleCapacity//
CREATE PROCEDURE uspCheckVehicleCapacity(IN p_HaltId INT, IN p_RouteId INT, IN p_NewStudents INT)
BEGIN
  DECLARE v_Cap INT;
  DECLARE v_Used INT;
  SELECT v.Capacity INTO v_Cap FROM tblRoutes r JOIN tblVehicles v ON v.VehicleId = r.VehicleId WHERE r.RouteId = p_RouteId;
  SELECT COUNT(*) INTO v_Used FROM tblStudentHalts WHERE RouteId = p_RouteId AND Status = 'A';
  IF v_Cap IS NOT NULL AND v_Used + IFNULL(p_NewStudents, 0) > v_Cap THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Vehicle capacity exceeded';
  END IF;
END//
DELIMITER ;
