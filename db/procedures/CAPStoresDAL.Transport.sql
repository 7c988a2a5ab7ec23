DELIMITER //
DROP PROCEDURE IF EXISTS uspInsertUpdateExpenditureType//
CREATE PROCEDURE uspInsertUpdateExpenditureType(IN p_Mode CHAR(1), IN p_ExpHeadId INT, IN p_ExpenditureName VARCHAR(50), IN p_ModuleId INT)
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblExpenditureHeads (ExpHeadId, ExpenditureName, ModuleId) SELECT IFNULL(MAX(ExpHeadId), 0) + 1, p_ExpenditureName, IFNULL(p_ModuleId, 0) FROM tblExpenditureHeads;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblExpenditureHeads WHERE ExpHeadId = p_ExpHeadId;
  ELSE
    UPDATE tblExpenditureHeads SET ExpenditureName = p_ExpenditureName, ModuleId = IFNULL(p_ModuleId, ModuleId) WHERE ExpHeadId = p_ExpHeadId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteExpenditureHead//
CREATE PROCEDURE uspDeleteExpenditureHead(IN p_ExpHeadId INT)
BEGIN
  DELETE FROM tblExpenditureHeads WHERE ExpHeadId = p_ExpHeadId;
END//
DROP PROCEDURE IF EXISTS uspGetExpenditureList//
CREATE PROCEDURE uspGetExpenditureList(IN p_ModuleId INT)
BEGIN
  SELECT ExpHeadId, ExpenditureName, ModuleId FROM tblExpenditureHeads WHERE p_ModuleId IS NULL OR ModuleId = p_ModuleId ORDER BY ExpenditureName;
END//
-- the halts of a route in order, or (ShowDistinctHalts) every halt once
DROP PROCEDURE IF EXISTS uspGetHaltsByRouteId//
CREATE PROCEDURE uspGetHaltsByRouteId(IN p_RouteId INT, IN p_ShowDistinctHalts TINYINT(1))
BEGIN
  IF IFNULL(p_ShowDistinctHalts, 0) = 1 OR p_RouteId IS NULL THEN
    SELECT HaltId, HaltName, Amount FROM tblHalts ORDER BY HaltName;
  ELSE
    SELECT rh.RouteId, rh.HaltId, h.HaltName, rh.Amount, rh.HaltTime, rh.SequenceNo FROM tblRouteHalts rh JOIN tblHalts h ON h.HaltId = rh.HaltId
    WHERE rh.RouteId = p_RouteId ORDER BY rh.SequenceNo, h.HaltName;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetRoutesList//
CREATE PROCEDURE uspGetRoutesList(IN p_haltid INT)
BEGIN
  SELECT r.RouteId, r.RouteNo, r.VehicleId, v.RegNumber, r.StartPoint, r.DriverId, IFNULL(d.DriverName, r.Driver) AS Driver, IFNULL(d.MobileNo, r.MobileNo) AS MobileNo, rh.Amount
  FROM tblRoutes r LEFT JOIN tblVehicles v ON v.VehicleId = r.VehicleId LEFT JOIN tblDrivers d ON d.DriverId = r.DriverId
    LEFT JOIN tblRouteHalts rh ON rh.RouteId = r.RouteId AND rh.HaltId = p_haltid
  WHERE p_haltid IS NULL OR rh.HaltId IS NOT NULL ORDER BY r.RouteNo;
END//
-- the students of a class with their halt (IsSubscribeStudents: only those using the transport)
DROP PROCEDURE IF EXISTS uspGetStudentsByHalt//
CREATE PROCEDURE uspGetStudentsByHalt(IN p_CourseId INT, IN p_SemesterId INT, IN p_BranchId INT, IN p_Section INT, IN p_IsSubscribeStudents TINYINT(1))
BEGIN
  SELECT rn.StudentId, rn.RollNo, rn.StudentName, rn.BranchId, rn.SemesterId, rn.SectionId, sh.RouteId, r.RouteNo, sh.HaltId, h.HaltName, sh.Amount,
    DATE_FORMAT(sh.JoinDate, '%d-%b-%Y') AS JoinDate
  FROM tblRollNumbers rn LEFT JOIN tblStudentHalts sh ON sh.StudentId = rn.StudentId AND sh.Status = 'A'
    LEFT JOIN tblRoutes r ON r.RouteId = sh.RouteId LEFT JOIN tblHalts h ON h.HaltId = sh.HaltId
  WHERE rn.CId = p_CourseId AND (p_SemesterId IS NULL OR rn.SemesterId = p_SemesterId) AND (IFNULL(p_BranchId, 0) = 0 OR rn.BranchId = p_BranchId)
    AND (IFNULL(p_Section, 0) = 0 OR rn.SectionId = p_Section) AND (IFNULL(p_IsSubscribeStudents, 0) = 0 OR sh.StudentId IS NOT NULL)
  ORDER BY rn.RollNo;
END//
DROP PROCEDURE IF EXISTS uspGetVehiclesList//
CREATE PROCEDURE uspGetVehiclesList()
BEGIN
  SELECT VehicleId, RegNumber, VehicleType, Capacity, Make, Model FROM tblVehicles ORDER BY RegNumber;
END//
-- the vehicle; its fitness certificates; its insurance policies; its routes
DROP PROCEDURE IF EXISTS uspGetVehiclDetails//
CREATE PROCEDURE uspGetVehiclDetails(IN p_VehicleId INT)
BEGIN
  SELECT VehicleId, RegNumber, VehicleType, Cost, Model, EngineNumber, ChasisNumber, Make, Capacity, DATE_FORMAT(DOP, '%d-%b-%Y') AS DOP, PurchasedFrom, BillNo, DCNo,
    RCBookFile FROM tblVehicles WHERE VehicleId = p_VehicleId;
  SELECT SerialNo, FCNo, DATE_FORMAT(ValidFrom, '%d-%b-%Y') AS ValidFrom, DATE_FORMAT(ValidTo, '%d-%b-%Y') AS ValidTo, Amount FROM tblVehicleFitness WHERE VehicleId = p_VehicleId ORDER BY ValidFrom;
  SELECT PolicyNo, PolicyName, CompanyName, PremiumAmount, DATE_FORMAT(PolicyFromDate, '%d-%b-%Y') AS PolicyFromDate, DATE_FORMAT(PolicyToDate, '%d-%b-%Y') AS PolicyToDate
    FROM tblVehicleInsurance WHERE VehicleId = p_VehicleId;
  SELECT RouteId, RouteNo, StartPoint FROM tblRoutes WHERE VehicleId = p_VehicleId ORDER BY RouteNo;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateVehicle//
CREATE PROCEDURE uspInsertUpdateVehicle(IN p_VehicleId INT, IN p_RegNumber VARCHAR(20), IN p_VehicleType VARCHAR(50), IN p_Cost INT, IN p_Model VARCHAR(30), IN p_EngineNumber VARCHAR(20),
  IN p_ChasisNumber VARCHAR(20), IN p_Make VARCHAR(50), IN p_Capacity INT, IN p_DOP VARCHAR(11), IN p_PurchasedFrom VARCHAR(50), IN p_BillNo VARCHAR(20), IN p_DCNo VARCHAR(20), IN p_rcbookfile VARCHAR(50))
BEGIN
  IF IFNULL(p_VehicleId, 0) = 0 THEN
    INSERT INTO tblVehicles (VehicleId, RegNumber, VehicleType, Cost, Model, EngineNumber, ChasisNumber, Make, Capacity, DOP, PurchasedFrom, BillNo, DCNo, RCBookFile)
      SELECT IFNULL(MAX(VehicleId), 0) + 1, p_RegNumber, p_VehicleType, p_Cost, p_Model, p_EngineNumber, p_ChasisNumber, p_Make, IFNULL(p_Capacity, 0), fnToDate(p_DOP),
        p_PurchasedFrom, p_BillNo, p_DCNo, p_rcbookfile FROM tblVehicles;
  ELSE
    UPDATE tblVehicles SET RegNumber = p_RegNumber, VehicleType = p_VehicleType, Cost = p_Cost, Model = p_Model, EngineNumber = p_EngineNumber, ChasisNumber = p_ChasisNumber,
      Make = p_Make, Capacity = IFNULL(p_Capacity, 0), DOP = fnToDate(p_DOP), PurchasedFrom = p_PurchasedFrom, BillNo = p_BillNo, DCNo = p_DCNo,
      RCBookFile = IFNULL(NULLIF(p_rcbookfile, ''), RCBookFile) WHERE VehicleId = p_VehicleId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteVehicle//
CREATE PROCEDURE uspDeleteVehicle(IN p_VehicleId INT)
BEGIN
  DELETE FROM tblVehicles WHERE VehicleId = p_VehicleId;
END//
-- Halts, HaltAmounts, HaltTimes, HaltIds: comma-separated, one entry a halt in route order; a halt id of 0 or none names a halt made if new
DROP PROCEDURE IF EXISTS uspInsertUpdateRouteAndHalts//
CREATE PROCEDURE uspInsertUpdateRouteAndHalts(IN p_RouteId INT, IN p_RouteNo VARCHAR(20), IN p_VehicleId INT, IN p_StartPoint VARCHAR(50), IN p_Halts VARCHAR(1000),
  IN p_HaltAmounts VARCHAR(100), IN p_HaltTimes VARCHAR(1000), IN p_Driver VARCHAR(50), IN p_MobileNo VARCHAR(15), IN p_HaltIds VARCHAR(1000))
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT IF(IFNULL(p_Halts, '') = '', 0, LENGTH(p_Halts) - LENGTH(REPLACE(p_Halts, ',', '')) + 1);
  DECLARE v_Name VARCHAR(50);
  DECLARE v_Id INT;
  DECLARE v_Amt DOUBLE;
  IF IFNULL(p_RouteId, 0) = 0 THEN
    SELECT IFNULL(MAX(RouteId), 0) + 1 INTO p_RouteId FROM tblRoutes;
    INSERT INTO tblRoutes (RouteId, RouteNo, VehicleId, StartPoint, Driver, MobileNo) VALUES (p_RouteId, p_RouteNo, NULLIF(p_VehicleId, 0), p_StartPoint, p_Driver, p_MobileNo);
  ELSE
    UPDATE tblRoutes SET RouteNo = p_RouteNo, VehicleId = NULLIF(p_VehicleId, 0), StartPoint = p_StartPoint, Driver = p_Driver, MobileNo = p_MobileNo WHERE RouteId = p_RouteId;
    DELETE FROM tblRouteHalts WHERE RouteId = p_RouteId;
  END IF;
  WHILE i <= n DO
    SET v_Name = TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_Halts, ',', i), ',', -1));
    SET v_Id = CAST(NULLIF(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(p_HaltIds, ''), ',', i), ',', -1)), '') AS SIGNED);
    SET v_Amt = CAST(NULLIF(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(p_HaltAmounts, ''), ',', i), ',', -1)), '') AS DOUBLE);
    IF IFNULL(v_Id, 0) = 0 THEN
      SET v_Id = (SELECT HaltId FROM tblHalts WHERE HaltName = v_Name);
      IF v_Id IS NULL THEN
        SELECT IFNULL(MAX(HaltId), 0) + 1 INTO v_Id FROM tblHalts;
        INSERT INTO tblHalts (HaltId, HaltName, Amount) VALUES (v_Id, v_Name, IFNULL(v_Amt, 0));
      END IF;
    END IF;
    INSERT INTO tblRouteHalts (RouteId, HaltId, Amount, HaltTime, SequenceNo)
      VALUES (p_RouteId, v_Id, IFNULL(v_Amt, 0), NULLIF(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(p_HaltTimes, ''), ',', i), ',', -1)), ''), i);
    SET i = i + 1;
  END WHILE;
END//
-- TranType I new, U change, D remove; a head given only by name (ExpName) is made if new
DROP PROCEDURE IF EXISTS uspInsertUpdateDeleteVehicleExpenditure//
CREATE PROCEDURE uspInsertUpdateDeleteVehicleExpenditure(IN p_SNo INT, IN p_ExpHeadId INT, IN p_VehicleId INT, IN p_BillNumber VARCHAR(10), IN p_BillDate VARCHAR(11), IN p_BillAmount INT,
  IN p_BilledBy VARCHAR(100), IN p_MiscCharges DOUBLE, IN p_Qty DOUBLE, IN p_Units VARCHAR(20), IN p_TranType VARCHAR(1), IN p_Remarks VARCHAR(200), IN p_ExpName VARCHAR(50))
BEGIN
  IF p_TranType = 'D' THEN
    DELETE FROM tblVehicleExpenditure WHERE SNo = p_SNo;
  ELSE
    IF IFNULL(p_ExpHeadId, 0) = 0 AND IFNULL(p_ExpName, '') <> '' THEN
      SET p_ExpHeadId = (SELECT MIN(ExpHeadId) FROM tblExpenditureHeads WHERE ExpenditureName = p_ExpName);
      IF p_ExpHeadId IS NULL THEN
        SELECT IFNULL(MAX(ExpHeadId), 0) + 1 INTO p_ExpHeadId FROM tblExpenditureHeads;
        INSERT INTO tblExpenditureHeads (ExpHeadId, ExpenditureName, ModuleId) VALUES (p_ExpHeadId, p_ExpName, 0);
      END IF;
    END IF;
    IF p_TranType = 'U' OR IFNULL(p_SNo, 0) > 0 THEN
      UPDATE tblVehicleExpenditure SET ExpHeadId = p_ExpHeadId, VehicleId = p_VehicleId, BillNumber = p_BillNumber, BillDate = fnToDate(p_BillDate), BillAmount = IFNULL(p_BillAmount, 0),
        BilledBy = p_BilledBy, MiscCharges = IFNULL(p_MiscCharges, 0), Qty = IFNULL(p_Qty, 0), Units = p_Units, Remarks = p_Remarks WHERE SNo = p_SNo;
    ELSE
      INSERT INTO tblVehicleExpenditure (VehicleId, ExpHeadId, BillNumber, BillDate, BillAmount, BilledBy, MiscCharges, Qty, Units, Remarks)
        VALUES (p_VehicleId, p_ExpHeadId, p_BillNumber, fnToDate(p_BillDate), IFNULL(p_BillAmount, 0), p_BilledBy, IFNULL(p_MiscCharges, 0), IFNULL(p_Qty, 0), p_Units, p_Remarks);
    END IF;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetVehicleExpenditure//
CREATE PROCEDURE uspGetVehicleExpenditure(IN p_VehicleId INT, IN p_BillDate VARCHAR(11))
BEGIN
  SELECT e.SNo, e.VehicleId, v.RegNumber, e.ExpHeadId, h.ExpenditureName, e.BillNumber, DATE_FORMAT(e.BillDate, '%d-%b-%Y') AS BillDate, e.BillAmount, e.BilledBy,
    e.MiscCharges, e.Qty, e.Units, e.Remarks, e.BillAmount + e.MiscCharges AS Total
  FROM tblVehicleExpenditure e JOIN tblVehicles v ON v.VehicleId = e.VehicleId JOIN tblExpenditureHeads h ON h.ExpHeadId = e.ExpHeadId
  WHERE (p_VehicleId IS NULL OR e.VehicleId = p_VehicleId) AND (p_BillDate IS NULL OR e.BillDate = fnToDate(p_BillDate)) ORDER BY e.BillDate, e.SNo;
END//
-- the bills of the period (vehicle / head 0 = all), then their total by head
DROP PROCEDURE IF EXISTS uspGetExpenditureReport//
CREATE PROCEDURE uspGetExpenditureReport(IN p_VehicleId INT, IN p_ExpenditureId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT e.SNo, v.RegNumber, h.ExpenditureName, e.BillNumber, DATE_FORMAT(e.BillDate, '%d-%b-%Y') AS BillDate, e.BillAmount, e.MiscCharges, e.Qty, e.Units, e.BilledBy, e.Remarks
  FROM tblVehicleExpenditure e JOIN tblVehicles v ON v.VehicleId = e.VehicleId JOIN tblExpenditureHeads h ON h.ExpHeadId = e.ExpHeadId
  WHERE (IFNULL(p_VehicleId, 0) = 0 OR e.VehicleId = p_VehicleId) AND (IFNULL(p_ExpenditureId, 0) = 0 OR e.ExpHeadId = p_ExpenditureId)
    AND e.BillDate BETWEEN IFNULL(fnToDate(p_FromDate), '1900-01-01') AND IFNULL(fnToDate(p_ToDate), '2999-12-31') ORDER BY e.BillDate, e.SNo;
  SELECT h.ExpenditureName, SUM(e.BillAmount + e.MiscCharges) AS Amount
  FROM tblVehicleExpenditure e JOIN tblExpenditureHeads h ON h.ExpHeadId = e.ExpHeadId
  WHERE (IFNULL(p_VehicleId, 0) = 0 OR e.VehicleId = p_VehicleId) AND (IFNULL(p_ExpenditureId, 0) = 0 OR e.ExpHeadId = p_ExpenditureId)
    AND e.BillDate BETWEEN IFNULL(fnToDate(p_FromDate), '1900-01-01') AND IFNULL(fnToDate(p_ToDate), '2999-12-31') GROUP BY h.ExpenditureName ORDER BY h.ExpenditureName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateLogBook//
CREATE PROCEDURE uspInsertUpdateLogBook(IN p_SerialNo INT, IN p_VehicleId INT, IN p_TravelDate VARCHAR(11), IN p_StartReading INT, IN p_EndReading INT, IN p_StartPlace VARCHAR(50),
  IN p_DestPlace VARCHAR(50), IN p_IsDelete TINYINT(1))
BEGIN
  IF IFNULL(p_IsDelete, 0) = 1 THEN
    DELETE FROM tblVehicleLogBook WHERE SerialNo = p_SerialNo;
  ELSEIF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblVehicleLogBook (VehicleId, TravelDate, StartReading, EndReading, StartPlace, DestPlace)
      VALUES (p_VehicleId, fnToDate(p_TravelDate), p_StartReading, p_EndReading, p_StartPlace, p_DestPlace);
  ELSE
    UPDATE tblVehicleLogBook SET VehicleId = p_VehicleId, TravelDate = fnToDate(p_TravelDate), StartReading = p_StartReading, EndReading = p_EndReading,
      StartPlace = p_StartPlace, DestPlace = p_DestPlace WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- the trips of the day; LastReading: the end reading of the vehicle's last trip before that day
DROP PROCEDURE IF EXISTS uspGetVehicleReadingByDate//
CREATE PROCEDURE uspGetVehicleReadingByDate(IN p_VehicleId INT, IN p_TravelDate VARCHAR(11))
BEGIN
  SELECT l.SerialNo, l.VehicleId, DATE_FORMAT(l.TravelDate, '%d-%b-%Y') AS TravelDate, l.StartReading, l.EndReading, l.EndReading - l.StartReading AS Distance, l.StartPlace, l.DestPlace,
    (SELECT MAX(EndReading) FROM tblVehicleLogBook p WHERE p.VehicleId = p_VehicleId AND p.TravelDate < fnToDate(p_TravelDate)) AS LastReading
  FROM tblVehicleLogBook l WHERE l.VehicleId = p_VehicleId AND l.TravelDate = fnToDate(p_TravelDate) ORDER BY l.StartReading;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateVehicleFitness//
CREATE PROCEDURE uspInsertUpdateVehicleFitness(IN p_SerialNo INT, IN p_VehicleId INT, IN p_FCNo VARCHAR(20), IN p_ValidFrom VARCHAR(11), IN p_validTo VARCHAR(11), IN p_Amount INT)
BEGIN
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblVehicleFitness (VehicleId, FCNo, ValidFrom, ValidTo, Amount) VALUES (p_VehicleId, p_FCNo, fnToDate(p_ValidFrom), fnToDate(p_validTo), IFNULL(p_Amount, 0));
  ELSE
    UPDATE tblVehicleFitness SET VehicleId = p_VehicleId, FCNo = p_FCNo, ValidFrom = fnToDate(p_ValidFrom), ValidTo = fnToDate(p_validTo), Amount = IFNULL(p_Amount, 0) WHERE SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetVehicleFitnessList//
CREATE PROCEDURE uspGetVehicleFitnessList(IN p_VehicleId INT)
BEGIN
  SELECT f.SerialNo, f.VehicleId, v.RegNumber, f.FCNo, DATE_FORMAT(f.ValidFrom, '%d-%b-%Y') AS ValidFrom, DATE_FORMAT(f.ValidTo, '%d-%b-%Y') AS ValidTo, f.Amount
  FROM tblVehicleFitness f JOIN tblVehicles v ON v.VehicleId = f.VehicleId WHERE IFNULL(p_VehicleId, 0) = 0 OR f.VehicleId = p_VehicleId ORDER BY f.ValidFrom DESC;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateVehicleInsurance//
CREATE PROCEDURE uspInsertUpdateVehicleInsurance(IN p_VehicleId INT, IN p_PolicyNo VARCHAR(30), IN p_PolicyName VARCHAR(50), IN p_CompanyName VARCHAR(50), IN p_PremiumAmount INT,
  IN p_PolicyConditions VARCHAR(200), IN p_Benifits VARCHAR(200), IN p_MaturityAmount INT, IN p_Periodicity CHAR(1), IN p_PolicyFromDate VARCHAR(11), IN p_PolicyToDate VARCHAR(11),
  IN p_INSRCode VARCHAR(30), IN p_INSRName VARCHAR(100), IN p_TotalPremium DECIMAL(18,2), IN p_TotalVehValue DECIMAL(18,2), IN p_CertificateNo VARCHAR(30))
BEGIN
  INSERT INTO tblVehicleInsurance (VehicleId, PolicyNo, PolicyName, CompanyName, PremiumAmount, PolicyConditions, Benifits, MaturityAmount, Periodicity, PolicyFromDate, PolicyToDate,
    INSRCode, INSRName, TotalPremium, TotalVehValue, CertificateNo)
  VALUES (p_VehicleId, p_PolicyNo, p_PolicyName, p_CompanyName, p_PremiumAmount, p_PolicyConditions, p_Benifits, p_MaturityAmount, p_Periodicity, fnToDate(p_PolicyFromDate),
    fnToDate(p_PolicyToDate), p_INSRCode, p_INSRName, p_TotalPremium, p_TotalVehValue, p_CertificateNo)
  ON DUPLICATE KEY UPDATE PolicyName = VALUES(PolicyName), CompanyName = VALUES(CompanyName), PremiumAmount = VALUES(PremiumAmount), PolicyConditions = VALUES(PolicyConditions),
    Benifits = VALUES(Benifits), MaturityAmount = VALUES(MaturityAmount), Periodicity = VALUES(Periodicity), PolicyFromDate = VALUES(PolicyFromDate), PolicyToDate = VALUES(PolicyToDate),
    INSRCode = VALUES(INSRCode), INSRName = VALUES(INSRName), TotalPremium = VALUES(TotalPremium), TotalVehValue = VALUES(TotalVehValue), CertificateNo = VALUES(CertificateNo);
END//
DROP PROCEDURE IF EXISTS uspGetVehicleInsuranceDetails//
CREATE PROCEDURE uspGetVehicleInsuranceDetails(IN p_VehicleId INT)
BEGIN
  SELECT i.VehicleId, v.RegNumber, i.PolicyNo, i.PolicyName, i.CompanyName, i.PremiumAmount, i.PolicyConditions, i.Benifits, i.MaturityAmount, i.Periodicity,
    DATE_FORMAT(i.PolicyFromDate, '%d-%b-%Y') AS PolicyFromDate, DATE_FORMAT(i.PolicyToDate, '%d-%b-%Y') AS PolicyToDate, i.INSRCode, i.INSRName, i.TotalPremium,
    i.TotalVehValue, i.CertificateNo
  FROM tblVehicleInsurance i JOIN tblVehicles v ON v.VehicleId = i.VehicleId WHERE p_VehicleId IS NULL OR i.VehicleId = p_VehicleId ORDER BY v.RegNumber, i.PolicyFromDate;
END//
DROP PROCEDURE IF EXISTS uspInsertVehicleInsuranceReceipt//
CREATE PROCEDURE uspInsertVehicleInsuranceReceipt(IN p_VehicleId INT, IN p_ReceiptNo VARCHAR(10), IN p_ReceiptDate VARCHAR(11), IN p_Amount INT, IN p_FromDate VARCHAR(11),
  IN p_ToDate VARCHAR(11), IN p_PolicyNo VARCHAR(50), IN p_UserId INT)
BEGIN
  INSERT INTO tblVehicleInsuranceReceipts (VehicleId, ReceiptNo, ReceiptDate, Amount, FromDate, ToDate, PolicyNo, UserId)
    VALUES (p_VehicleId, p_ReceiptNo, fnToDate(p_ReceiptDate), IFNULL(p_Amount, 0), fnToDate(p_FromDate), fnToDate(p_ToDate), p_PolicyNo, p_UserId);
END//
DROP PROCEDURE IF EXISTS uspGetVehicleInsuranceReceipts//
CREATE PROCEDURE uspGetVehicleInsuranceReceipts(IN p_VehicleId INT)
BEGIN
  SELECT SerialNo, VehicleId, ReceiptNo, DATE_FORMAT(ReceiptDate, '%d-%b-%Y') AS ReceiptDate, Amount, DATE_FORMAT(FromDate, '%d-%b-%Y') AS FromDate,
    DATE_FORMAT(ToDate, '%d-%b-%Y') AS ToDate, PolicyNo FROM tblVehicleInsuranceReceipts WHERE VehicleId = p_VehicleId ORDER BY ReceiptDate, SerialNo;
END//
-- TransType D desubscribes (Amount: the refund), any other subscribes the student to the halt of the route (Amount: the fare)
DROP PROCEDURE IF EXISTS uspStudentTransportSubscription//
CREATE PROCEDURE uspStudentTransportSubscription(IN p_RollNo VARCHAR(15), IN p_HaltId INT, IN p_Amount DOUBLE, IN p_Date VARCHAR(11), IN p_TransType CHAR(1), IN p_RouteId INT,
  IN p_DeSubDate VARCHAR(11), IN p_Remarks VARCHAR(200))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid roll number'; END IF;
  IF p_TransType = 'D' THEN
    UPDATE tblStudentHalts SET Status = 'D', DeSubDate = IFNULL(fnToDate(p_DeSubDate), CURDATE()), RefundAmount = p_Amount, Remarks = p_Remarks WHERE StudentId = v_Id;
  ELSE
    INSERT INTO tblStudentHalts (StudentId, RouteId, HaltId, Amount, JoinDate, Status) VALUES (v_Id, p_RouteId, p_HaltId, IFNULL(p_Amount, 0), IFNULL(fnToDate(p_Date), CURDATE()), 'A')
      ON DUPLICATE KEY UPDATE RouteId = VALUES(RouteId), HaltId = VALUES(HaltId), Amount = VALUES(Amount), JoinDate = VALUES(JoinDate), Status = 'A', DeSubDate = NULL,
        RefundAmount = NULL, Remarks = NULL;
  END IF;
END//
-- the student and his halt; his fare, paid and due; his receipts
DROP PROCEDURE IF EXISTS uspGetTransportDueByRollNo//
CREATE PROCEDURE uspGetTransportDueByRollNo(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  SELECT rn.StudentId, rn.RollNo, rn.StudentName, b.BranchName, rn.SemesterId, r.RouteNo, h.HaltName, sh.Status, DATE_FORMAT(sh.JoinDate, '%d-%b-%Y') AS JoinDate
  FROM tblRollNumbers rn JOIN tblBranches b ON b.BranchId = rn.BranchId LEFT JOIN tblStudentHalts sh ON sh.StudentId = rn.StudentId
    LEFT JOIN tblRoutes r ON r.RouteId = sh.RouteId LEFT JOIN tblHalts h ON h.HaltId = sh.HaltId WHERE rn.StudentId = v_Id;
  SELECT IFNULL(sh.Amount, 0) AS Amount, IFNULL(p.Paid, 0) AS Paid, IFNULL(sh.Amount, 0) - IFNULL(p.Paid, 0) AS Due,
    (SELECT DATE_FORMAT(DueDate, '%d-%b-%Y') FROM tblTransportSettings WHERE Id = 1) AS DueDate
  FROM (SELECT v_Id AS StudentId) s LEFT JOIN tblStudentHalts sh ON sh.StudentId = s.StudentId
    LEFT JOIN (SELECT StudentId, SUM(Amount) AS Paid FROM tblTransportReceipts WHERE StudentId = v_Id GROUP BY StudentId) p ON p.StudentId = s.StudentId WHERE v_Id IS NOT NULL;
  SELECT ReceiptNo, DATE_FORMAT(ReceiptDate, '%d-%b-%Y') AS ReceiptDate, Amount FROM tblTransportReceipts WHERE StudentId = v_Id ORDER BY ReceiptNo;
END//
DROP PROCEDURE IF EXISTS uspInsertTransportReceipt//
CREATE PROCEDURE uspInsertTransportReceipt(IN p_RollNo VARCHAR(15), IN p_ReceiptDate VARCHAR(11), IN p_Amount INT)
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid roll number'; END IF;
  INSERT INTO tblTransportReceipts (StudentId, ReceiptDate, Amount) VALUES (v_Id, IFNULL(fnToDate(p_ReceiptDate), CURDATE()), IFNULL(p_Amount, 0));
END//
DROP PROCEDURE IF EXISTS uspSetTransportDueDate//
CREATE PROCEDURE uspSetTransportDueDate(IN p_DueDate VARCHAR(11))
BEGIN
  INSERT INTO tblTransportSettings (Id, DueDate) VALUES (1, fnToDate(p_DueDate)) ON DUPLICATE KEY UPDATE DueDate = VALUES(DueDate);
END//
-- students using the transport whose fare is not fully paid; SearchBy C a class, R a route, B a vehicle
DROP PROCEDURE IF EXISTS uspGetTransportDefaultersList//
CREATE PROCEDURE uspGetTransportDefaultersList(IN p_SearchBy CHAR(1), IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_RouteId INT, IN p_VehicleId INT)
BEGIN
  SELECT rn.RollNo, rn.StudentName, b.ShortName AS Branch, rn.SemesterId, r.RouteNo, h.HaltName, sh.Amount, IFNULL(p.Paid, 0) AS Paid, sh.Amount - IFNULL(p.Paid, 0) AS Due
  FROM tblStudentHalts sh JOIN tblRollNumbers rn ON rn.StudentId = sh.StudentId JOIN tblBranches b ON b.BranchId = rn.BranchId
    JOIN tblRoutes r ON r.RouteId = sh.RouteId JOIN tblHalts h ON h.HaltId = sh.HaltId
    LEFT JOIN (SELECT StudentId, SUM(Amount) AS Paid FROM tblTransportReceipts GROUP BY StudentId) p ON p.StudentId = sh.StudentId
  WHERE sh.Status = 'A' AND sh.Amount > IFNULL(p.Paid, 0)
    AND (p_SearchBy <> 'C' OR (rn.CId = p_CourseId AND (p_BranchId IS NULL OR rn.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR rn.SemesterId = p_SemesterId)))
    AND (p_SearchBy <> 'R' OR sh.RouteId = p_RouteId) AND (p_SearchBy <> 'B' OR r.VehicleId = p_VehicleId)
  ORDER BY r.RouteNo, rn.RollNo;
END//
-- the routes (all, or the one given), then their halts
DROP PROCEDURE IF EXISTS uspGetRoutesAndHalts//
CREATE PROCEDURE uspGetRoutesAndHalts(IN p_RouteId INT)
BEGIN
  SELECT r.RouteId, r.RouteNo, r.VehicleId, v.RegNumber, r.StartPoint, r.DriverId, IFNULL(d.DriverName, r.Driver) AS Driver, IFNULL(d.MobileNo, r.MobileNo) AS MobileNo
  FROM tblRoutes r LEFT JOIN tblVehicles v ON v.VehicleId = r.VehicleId LEFT JOIN tblDrivers d ON d.DriverId = r.DriverId
  WHERE p_RouteId IS NULL OR r.RouteId = p_RouteId ORDER BY r.RouteNo;
  SELECT rh.RouteId, rh.HaltId, h.HaltName, rh.Amount, rh.HaltTime, rh.SequenceNo FROM tblRouteHalts rh JOIN tblHalts h ON h.HaltId = rh.HaltId
  WHERE p_RouteId IS NULL OR rh.RouteId = p_RouteId ORDER BY rh.RouteId, rh.SequenceNo;
END//
DROP PROCEDURE IF EXISTS uspHaltSearch//
CREATE PROCEDURE uspHaltSearch(IN p_Location VARCHAR(50))
BEGIN
  SELECT h.HaltId, h.HaltName, r.RouteId, r.RouteNo, rh.Amount, rh.HaltTime, v.RegNumber
  FROM tblHalts h JOIN tblRouteHalts rh ON rh.HaltId = h.HaltId JOIN tblRoutes r ON r.RouteId = rh.RouteId LEFT JOIN tblVehicles v ON v.VehicleId = r.VehicleId
  WHERE h.HaltName LIKE CONCAT('%', IFNULL(p_Location, ''), '%') ORDER BY h.HaltName, r.RouteNo;
END//
-- students using the transport by SearchBy: R a route, C a class, B a vehicle, H a halt (of a route if given); then their count by halt.
-- E: the transport staff (drivers) of a department (all if none)
DROP PROCEDURE IF EXISTS uspGetStudentsByBusRoute//
CREATE PROCEDURE uspGetStudentsByBusRoute(IN p_RouteId INT, IN p_SearchBy CHAR(1), IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_VehicleId INT, IN p_HaltId INT,
  IN p_departmentid INT)
BEGIN
  IF p_SearchBy = 'E' THEN
    SELECT d.DriverId, d.DriverCode, IFNULL(e.EmployeeName, d.DriverName) AS DriverName, d.MobileNo, d.LicenceNo, DATE_FORMAT(d.ValidUpto, '%d-%b-%Y') AS ValidUpto, e.DepartmentId,
      (SELECT GROUP_CONCAT(RouteNo) FROM tblRoutes WHERE DriverId = d.DriverId) AS Routes
    FROM tblDrivers d LEFT JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId WHERE p_departmentid IS NULL OR e.DepartmentId = p_departmentid ORDER BY DriverName;
  ELSE
    DROP TEMPORARY TABLE IF EXISTS tmpBusStudents;
    CREATE TEMPORARY TABLE tmpBusStudents AS
    SELECT rn.StudentId, rn.RollNo, rn.StudentName, b.ShortName AS Branch, rn.SemesterId, rn.SectionId, r.RouteId, r.RouteNo, v.RegNumber, sh.HaltId, h.HaltName, sh.Amount,
      DATE_FORMAT(sh.JoinDate, '%d-%b-%Y') AS JoinDate
    FROM tblStudentHalts sh JOIN tblRollNumbers rn ON rn.StudentId = sh.StudentId JOIN tblBranches b ON b.BranchId = rn.BranchId
      JOIN tblRoutes r ON r.RouteId = sh.RouteId JOIN tblHalts h ON h.HaltId = sh.HaltId LEFT JOIN tblVehicles v ON v.VehicleId = r.VehicleId
    WHERE sh.Status = 'A' AND (p_SearchBy <> 'R' OR sh.RouteId = p_RouteId)
      AND (p_SearchBy <> 'C' OR (rn.CId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR rn.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR rn.SemesterId = p_SemesterId)))
      AND (p_SearchBy <> 'B' OR r.VehicleId = p_VehicleId)
      AND (p_SearchBy <> 'H' OR ((p_HaltId IS NULL OR sh.HaltId = p_HaltId) AND (p_RouteId IS NULL OR sh.RouteId = p_RouteId)));
    SELECT * FROM tmpBusStudents ORDER BY RouteNo, HaltName, RollNo;
    SELECT RouteNo, HaltName, COUNT(*) AS Students FROM tmpBusStudents GROUP BY RouteNo, HaltName ORDER BY RouteNo, HaltName;
    DROP TEMPORARY TABLE tmpBusStudents;
  END IF;
END//
DELIMITER ;
