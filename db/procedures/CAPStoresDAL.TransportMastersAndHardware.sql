DELIMITER //
-- each vehicle's spending of the period by head, then its total
DROP PROCEDURE IF EXISTS uspGetAllVehiclesExpenditure//
CREATE PROCEDURE uspGetAllVehiclesExpenditure(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT v.VehicleId, v.RegNumber, h.ExpenditureName, SUM(e.BillAmount + e.MiscCharges) AS Amount
  FROM tblVehicleExpenditure e JOIN tblVehicles v ON v.VehicleId = e.VehicleId JOIN tblExpenditureHeads h ON h.ExpHeadId = e.ExpHeadId
  WHERE e.BillDate BETWEEN IFNULL(fnToDate(p_FromDate), '1900-01-01') AND IFNULL(fnToDate(p_ToDate), '2999-12-31')
  GROUP BY v.VehicleId, v.RegNumber, h.ExpenditureName ORDER BY v.RegNumber, h.ExpenditureName;
  SELECT v.VehicleId, v.RegNumber, SUM(e.BillAmount + e.MiscCharges) AS Total
  FROM tblVehicleExpenditure e JOIN tblVehicles v ON v.VehicleId = e.VehicleId
  WHERE e.BillDate BETWEEN IFNULL(fnToDate(p_FromDate), '1900-01-01') AND IFNULL(fnToDate(p_ToDate), '2999-12-31') GROUP BY v.VehicleId, v.RegNumber ORDER BY v.RegNumber;
END//
DROP PROCEDURE IF EXISTS uspGetTransportDeregisterdStudents//
CREATE PROCEDURE uspGetTransportDeregisterdStudents(IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30))
BEGIN
  SELECT rn.RollNo, rn.StudentName, b.ShortName AS Branch, rn.SemesterId, r.RouteNo, h.HaltName, DATE_FORMAT(sh.JoinDate, '%d-%b-%Y') AS JoinDate,
    DATE_FORMAT(sh.DeSubDate, '%d-%b-%Y') AS DeSubDate, sh.RefundAmount, sh.Remarks
  FROM tblStudentHalts sh JOIN tblRollNumbers rn ON rn.StudentId = sh.StudentId JOIN tblBranches b ON b.BranchId = rn.BranchId
    JOIN tblRoutes r ON r.RouteId = sh.RouteId JOIN tblHalts h ON h.HaltId = sh.HaltId
  WHERE sh.Status = 'D' AND sh.DeSubDate BETWEEN IFNULL(fnToDate(p_FromDate), '1900-01-01') AND IFNULL(fnToDate(p_ToDate), '2999-12-31') ORDER BY sh.DeSubDate, rn.RollNo;
END//
-- the policies with what was paid and when the next premium falls due; then the premiums paid
DROP PROCEDURE IF EXISTS uspGetVehicleInsurancePremiumAndRenewalDetails//
CREATE PROCEDURE uspGetVehicleInsurancePremiumAndRenewalDetails()
BEGIN
  SELECT i.VehicleId, v.RegNumber, i.PolicyNo, i.CompanyName, i.PremiumAmount, i.Periodicity, DATE_FORMAT(i.PolicyFromDate, '%d-%b-%Y') AS PolicyFromDate,
    DATE_FORMAT(i.PolicyToDate, '%d-%b-%Y') AS PolicyToDate, IFNULL(SUM(r.Amount), 0) AS PaidAmount,
    DATE_FORMAT(IFNULL(MAX(r.ToDate), i.PolicyFromDate), '%d-%b-%Y') AS NextDueDate
  FROM tblVehicleInsurance i JOIN tblVehicles v ON v.VehicleId = i.VehicleId LEFT JOIN tblVehicleInsuranceReceipts r ON r.VehicleId = i.VehicleId AND r.PolicyNo = i.PolicyNo
  GROUP BY i.VehicleId, v.RegNumber, i.PolicyNo, i.CompanyName, i.PremiumAmount, i.Periodicity, i.PolicyFromDate, i.PolicyToDate ORDER BY v.RegNumber;
  SELECT r.VehicleId, v.RegNumber, r.PolicyNo, r.ReceiptNo, DATE_FORMAT(r.ReceiptDate, '%d-%b-%Y') AS ReceiptDate, r.Amount, DATE_FORMAT(r.FromDate, '%d-%b-%Y') AS FromDate,
    DATE_FORMAT(r.ToDate, '%d-%b-%Y') AS ToDate FROM tblVehicleInsuranceReceipts r JOIN tblVehicles v ON v.VehicleId = r.VehicleId ORDER BY v.RegNumber, r.ReceiptDate;
END//
DROP PROCEDURE IF EXISTS uspGetPremiumPeriodicity//
CREATE PROCEDURE uspGetPremiumPeriodicity(IN p_PolicyNo VARCHAR(50))
BEGIN
  SELECT i.PolicyNo, i.Periodicity, i.PremiumAmount, DATE_FORMAT(i.PolicyFromDate, '%d-%b-%Y') AS PolicyFromDate, DATE_FORMAT(i.PolicyToDate, '%d-%b-%Y') AS PolicyToDate,
    (SELECT DATE_FORMAT(MAX(ToDate), '%d-%b-%Y') FROM tblVehicleInsuranceReceipts r WHERE r.PolicyNo = i.PolicyNo AND r.VehicleId = i.VehicleId) AS PaidUpTo
  FROM tblVehicleInsurance i WHERE i.PolicyNo = p_PolicyNo;
END//
-- students on each route against the vehicle's capacity; then by class
DROP PROCEDURE IF EXISTS uspGetTransportStrength//
CREATE PROCEDURE uspGetTransportStrength()
BEGIN
  SELECT r.RouteId, r.RouteNo, v.RegNumber, IFNULL(v.Capacity, 0) AS Capacity, COUNT(sh.StudentId) AS Students
  FROM tblRoutes r LEFT JOIN tblVehicles v ON v.VehicleId = r.VehicleId LEFT JOIN tblStudentHalts sh ON sh.RouteId = r.RouteId AND sh.Status = 'A'
  GROUP BY r.RouteId, r.RouteNo, v.RegNumber, v.Capacity ORDER BY r.RouteNo;
  SELECT b.ShortName AS Branch, rn.SemesterId, COUNT(*) AS Students FROM tblStudentHalts sh JOIN tblRollNumbers rn ON rn.StudentId = sh.StudentId
    JOIN tblBranches b ON b.BranchId = rn.BranchId WHERE sh.Status = 'A' GROUP BY b.ShortName, rn.SemesterId ORDER BY b.ShortName, rn.SemesterId;
END//
DROP PROCEDURE IF EXISTS uspSaveHalt//
CREATE PROCEDURE uspSaveHalt(IN p_Mode CHAR(1), IN p_HaltId INT, IN p_HaltName VARCHAR(50), IN p_Amount DOUBLE)
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblHalts (HaltId, HaltName, Amount) SELECT IFNULL(MAX(HaltId), 0) + 1, p_HaltName, IFNULL(p_Amount, 0) FROM tblHalts;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblHalts WHERE HaltId = p_HaltId;
  ELSE
    UPDATE tblHalts SET HaltName = p_HaltName, Amount = IFNULL(p_Amount, 0) WHERE HaltId = p_HaltId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHalts//
CREATE PROCEDURE uspGetHalts()
BEGIN
  SELECT HaltId, HaltName, Amount FROM tblHalts ORDER BY HaltName;
END//
-- StartPoint: the halt the route starts from; a new route's id goes back in RouteId
DROP PROCEDURE IF EXISTS uspSaveRoute//
CREATE PROCEDURE uspSaveRoute(IN p_Mode CHAR(1), INOUT p_RouteId INT, IN p_RouteNo VARCHAR(20), IN p_VehicleId INT, IN p_StartPoint INT, IN p_driverid INT)
BEGIN
  DECLARE v_Start VARCHAR(50) DEFAULT IFNULL((SELECT HaltName FROM tblHalts WHERE HaltId = p_StartPoint), CAST(p_StartPoint AS CHAR));
  IF p_Mode = 'I' THEN
    SELECT IFNULL(MAX(RouteId), 0) + 1 INTO p_RouteId FROM tblRoutes;
    INSERT INTO tblRoutes (RouteId, RouteNo, VehicleId, StartPoint, DriverId) VALUES (p_RouteId, p_RouteNo, NULLIF(p_VehicleId, 0), v_Start, NULLIF(p_driverid, 0));
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblRoutes WHERE RouteId = p_RouteId;
  ELSE
    UPDATE tblRoutes SET RouteNo = p_RouteNo, VehicleId = NULLIF(p_VehicleId, 0), StartPoint = v_Start, DriverId = NULLIF(p_driverid, 0) WHERE RouteId = p_RouteId;
  END IF;
END//
-- moves the route's halts copied into tblRouteHalts_Temp over its old ones
DROP PROCEDURE IF EXISTS uspupdateroutehalts//
CREATE PROCEDURE uspupdateroutehalts(IN p_routeid INT)
BEGIN
  DELETE FROM tblRouteHalts WHERE RouteId = p_routeid AND HaltId NOT IN (SELECT HaltId FROM tblRouteHalts_Temp WHERE RouteId = p_routeid);
  INSERT INTO tblRouteHalts (RouteId, HaltId, Amount, HaltTime, SequenceNo) SELECT RouteId, HaltId, Amount, HaltTime, SequenceNo FROM tblRouteHalts_Temp WHERE RouteId = p_routeid
    ON DUPLICATE KEY UPDATE Amount = VALUES(Amount), HaltTime = VALUES(HaltTime), SequenceNo = VALUES(SequenceNo);
  DELETE FROM tblRouteHalts_Temp WHERE RouteId = p_routeid;
END//
DROP PROCEDURE IF EXISTS uspgetdrivers//
CREATE PROCEDURE uspgetdrivers()
BEGIN
  SELECT d.DriverId, d.EmployeeId, d.DriverCode, IFNULL(e.EmployeeName, d.DriverName) AS DriverName, d.Address, d.MobileNo, DATE_FORMAT(d.DOB, '%d-%b-%Y') AS DOB,
    DATE_FORMAT(d.DOJ, '%d-%b-%Y') AS DOJ, d.LicenceNo, DATE_FORMAT(d.ValidUpto, '%d-%b-%Y') AS ValidUpto, d.Experience
  FROM tblDrivers d LEFT JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId ORDER BY DriverName;
END//
-- employeeid -1: a driver who is not on the staff, whose name, address, mobile and dates are given
DROP PROCEDURE IF EXISTS uspinsertupdatedriver//
CREATE PROCEDURE uspinsertupdatedriver(IN p_mode CHAR(1), IN p_driverid INT, IN p_employeeid INT, IN p_drivercode VARCHAR(20), IN p_drivername VARCHAR(100),
  IN p_correspondaddress VARCHAR(200), IN p_mobileno VARCHAR(10), IN p_dob VARCHAR(30), IN p_doj VARCHAR(30), IN p_licenceno VARCHAR(20), IN p_validupto VARCHAR(30), IN p_experience DOUBLE)
BEGIN
  IF p_mode = 'I' THEN
    INSERT INTO tblDrivers (DriverId, EmployeeId, DriverCode, DriverName, Address, MobileNo, DOB, DOJ, LicenceNo, ValidUpto, Experience)
      SELECT IFNULL(MAX(DriverId), 0) + 1, NULLIF(p_employeeid, -1), p_drivercode, p_drivername, p_correspondaddress, p_mobileno, fnToDate(p_dob), fnToDate(p_doj), p_licenceno,
        fnToDate(p_validupto), p_experience FROM tblDrivers;
  ELSEIF p_mode = 'D' THEN
    DELETE FROM tblDrivers WHERE DriverId = p_driverid;
  ELSE
    UPDATE tblDrivers SET EmployeeId = NULLIF(p_employeeid, -1), DriverCode = p_drivercode, DriverName = p_drivername, Address = p_correspondaddress, MobileNo = p_mobileno,
      DOB = fnToDate(p_dob), DOJ = fnToDate(p_doj), LicenceNo = p_licenceno, ValidUpto = fnToDate(p_validupto), Experience = p_experience WHERE DriverId = p_driverid;
  END IF;
END//
-- mode G lists the heads
DROP PROCEDURE IF EXISTS uspsavevehiclerenewalheads//
CREATE PROCEDURE uspsavevehiclerenewalheads(IN p_mode CHAR(1), IN p_headid INT, IN p_headname VARCHAR(50))
BEGIN
  IF p_mode = 'I' THEN
    INSERT INTO tblVehicleRenewalHeads (HeadId, HeadName) SELECT IFNULL(MAX(HeadId), 0) + 1, p_headname FROM tblVehicleRenewalHeads;
  ELSEIF p_mode = 'U' THEN
    UPDATE tblVehicleRenewalHeads SET HeadName = p_headname WHERE HeadId = p_headid;
  ELSEIF p_mode = 'D' THEN
    DELETE FROM tblVehicleRenewalHeads WHERE HeadId = p_headid;
  ELSE
    SELECT HeadId, HeadName FROM tblVehicleRenewalHeads ORDER BY HeadName;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetvehiclerenewaldetails//
CREATE PROCEDURE uspgetvehiclerenewaldetails(IN p_vehicleid INT, IN p_headid INT)
BEGIN
  SELECT r.SerialNo, r.VehicleId, r.HeadId, h.HeadName, DATE_FORMAT(r.RenewedOn, '%d-%b-%Y') AS RenewedOn, r.PaidAmount, DATE_FORMAT(r.PrevDueDate, '%d-%b-%Y') AS PrevDueDate,
    DATE_FORMAT(r.NextRenewalDate, '%d-%b-%Y') AS NextRenewalDate
  FROM tblVehicleRenewals r JOIN tblVehicleRenewalHeads h ON h.HeadId = r.HeadId
  WHERE r.VehicleId = p_vehicleid AND (IFNULL(p_headid, 0) = 0 OR r.HeadId = p_headid) ORDER BY r.RenewedOn DESC, r.SerialNo DESC;
END//
DROP PROCEDURE IF EXISTS uspsavevehiclerenewalentry//
CREATE PROCEDURE uspsavevehiclerenewalentry(IN p_vehicleid INT, IN p_headid INT, IN p_paymentdate VARCHAR(30), IN p_prevduedate VARCHAR(30), IN p_payingamount DOUBLE,
  IN p_nextrenewaldate VARCHAR(30), IN p_userid INT)
BEGIN
  INSERT INTO tblVehicleRenewals (VehicleId, HeadId, RenewedOn, PaidAmount, PrevDueDate, NextRenewalDate, UserId)
    VALUES (p_vehicleid, p_headid, IFNULL(fnToDate(p_paymentdate), CURDATE()), IFNULL(p_payingamount, 0), fnToDate(p_prevduedate), fnToDate(p_nextrenewaldate), p_userid);
END//
-- each vehicle's latest renewal of each head; then every renewal
DROP PROCEDURE IF EXISTS uspgetvehiclerenewalrecord//
CREATE PROCEDURE uspgetvehiclerenewalrecord()
BEGIN
  SELECT v.VehicleId, v.RegNumber, h.HeadId, h.HeadName, DATE_FORMAT(r.RenewedOn, '%d-%b-%Y') AS RenewedOn, r.PaidAmount, DATE_FORMAT(r.NextRenewalDate, '%d-%b-%Y') AS NextRenewalDate
  FROM tblVehicleRenewals r JOIN tblVehicles v ON v.VehicleId = r.VehicleId JOIN tblVehicleRenewalHeads h ON h.HeadId = r.HeadId
  WHERE r.SerialNo = (SELECT MAX(SerialNo) FROM tblVehicleRenewals x WHERE x.VehicleId = r.VehicleId AND x.HeadId = r.HeadId) ORDER BY v.RegNumber, h.HeadName;
  SELECT r.SerialNo, v.RegNumber, h.HeadName, DATE_FORMAT(r.RenewedOn, '%d-%b-%Y') AS RenewedOn, r.PaidAmount, DATE_FORMAT(r.NextRenewalDate, '%d-%b-%Y') AS NextRenewalDate
  FROM tblVehicleRenewals r JOIN tblVehicles v ON v.VehicleId = r.VehicleId JOIN tblVehicleRenewalHeads h ON h.HeadId = r.HeadId ORDER BY v.RegNumber, h.HeadName, r.RenewedOn;
END//
DROP PROCEDURE IF EXISTS uspdeletevehiclerenewal//
CREATE PROCEDURE uspdeletevehiclerenewal(IN p_vehicleid INT, IN p_headid INT, IN p_serialno INT, IN p_renewon VARCHAR(10), IN p_prevduedate VARCHAR(30), IN p_prevpaidamt DOUBLE)
BEGIN
  DELETE FROM tblVehicleRenewals WHERE SerialNo = p_serialno AND VehicleId = p_vehicleid AND HeadId = p_headid;
END//
-- what an import of students' halts is matched against: students, routes, halts of routes
DROP PROCEDURE IF EXISTS uspGetDataToTransportDataImport//
CREATE PROCEDURE uspGetDataToTransportDataImport()
BEGIN
  SELECT StudentId, RollNo FROM tblRollNumbers ORDER BY RollNo;
  SELECT RouteId, RouteNo FROM tblRoutes ORDER BY RouteNo;
  SELECT rh.RouteId, rh.HaltId, h.HaltName, rh.Amount FROM tblRouteHalts rh JOIN tblHalts h ON h.HaltId = rh.HaltId ORDER BY rh.RouteId, rh.SequenceNo;
END//
-- reporttype D: the trips; any other: each vehicle's distance in the period
DROP PROCEDURE IF EXISTS uspgetvehiclelogdetails//
CREATE PROCEDURE uspgetvehiclelogdetails(IN p_reporttype CHAR(1), IN p_vehicleid INT, IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  IF p_reporttype = 'D' THEN
    SELECT l.SerialNo, v.RegNumber, DATE_FORMAT(l.TravelDate, '%d-%b-%Y') AS TravelDate, l.StartPlace, l.DestPlace, l.StartReading, l.EndReading, l.EndReading - l.StartReading AS Distance
    FROM tblVehicleLogBook l JOIN tblVehicles v ON v.VehicleId = l.VehicleId
    WHERE (p_vehicleid IS NULL OR l.VehicleId = p_vehicleid) AND l.TravelDate BETWEEN IFNULL(fnToDate(p_fromdate), '1900-01-01') AND IFNULL(fnToDate(p_todate), '2999-12-31')
    ORDER BY v.RegNumber, l.TravelDate, l.StartReading;
  ELSE
    SELECT v.VehicleId, v.RegNumber, COUNT(*) AS Trips, MIN(l.StartReading) AS StartReading, MAX(l.EndReading) AS EndReading, SUM(l.EndReading - l.StartReading) AS Distance
    FROM tblVehicleLogBook l JOIN tblVehicles v ON v.VehicleId = l.VehicleId
    WHERE (p_vehicleid IS NULL OR l.VehicleId = p_vehicleid) AND l.TravelDate BETWEEN IFNULL(fnToDate(p_fromdate), '1900-01-01') AND IFNULL(fnToDate(p_todate), '2999-12-31')
    GROUP BY v.VehicleId, v.RegNumber ORDER BY v.RegNumber;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetTransportSubscribedStudents//
CREATE PROCEDURE uspGetTransportSubscribedStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_routeid INT, IN p_haltid INT)
BEGIN
  SELECT rn.StudentId, rn.RollNo, rn.StudentName, b.ShortName AS Branch, rn.SemesterId, rn.SectionId, r.RouteId, r.RouteNo, h.HaltId, h.HaltName, sh.Amount,
    DATE_FORMAT(sh.JoinDate, '%d-%b-%Y') AS JoinDate
  FROM tblStudentHalts sh JOIN tblRollNumbers rn ON rn.StudentId = sh.StudentId JOIN tblBranches b ON b.BranchId = rn.BranchId
    JOIN tblRoutes r ON r.RouteId = sh.RouteId JOIN tblHalts h ON h.HaltId = sh.HaltId
  WHERE sh.Status = 'A' AND (IFNULL(p_CourseId, 0) = 0 OR rn.CId = p_CourseId) AND (p_BranchId IS NULL OR rn.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR rn.SemesterId = p_SemesterId) AND (p_routeid IS NULL OR sh.RouteId = p_routeid) AND (p_haltid IS NULL OR sh.HaltId = p_haltid)
  ORDER BY rn.RollNo;
END//
DROP PROCEDURE IF EXISTS uspgetvehicleoccupancy//
CREATE PROCEDURE uspgetvehicleoccupancy()
BEGIN
  SELECT v.VehicleId, v.RegNumber, v.Capacity, COUNT(sh.StudentId) AS Occupied, v.Capacity - COUNT(sh.StudentId) AS Vacant
  FROM tblVehicles v LEFT JOIN tblRoutes r ON r.VehicleId = v.VehicleId LEFT JOIN tblStudentHalts sh ON sh.RouteId = r.RouteId AND sh.Status = 'A'
  GROUP BY v.VehicleId, v.RegNumber, v.Capacity ORDER BY v.RegNumber;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateHardwareItem//
CREATE PROCEDURE uspInsertUpdateHardwareItem(IN p_Mode CHAR(1), IN p_HardwareId INT, IN p_Name VARCHAR(50), IN p_ProductType CHAR(1))
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblHardwareItems (HardwareId, Name, ProductType) SELECT IFNULL(MAX(HardwareId), 0) + 1, p_Name, p_ProductType FROM tblHardwareItems;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblHardwareItems WHERE HardwareId = p_HardwareId;
  ELSE
    UPDATE tblHardwareItems SET Name = p_Name, ProductType = p_ProductType WHERE HardwareId = p_HardwareId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHardwareItems//
CREATE PROCEDURE uspGetHardwareItems(IN p_ProductType CHAR(1))
BEGIN
  SELECT HardwareId, Name, ProductType FROM tblHardwareItems WHERE p_ProductType IS NULL OR ProductType = p_ProductType ORDER BY Name;
END//
DROP PROCEDURE IF EXISTS uspGetSystemsIndentItems//
CREATE PROCEDURE uspGetSystemsIndentItems(IN p_IndentId INT)
BEGIN
  SELECT d.IndentId, d.HardwareId, h.Name, d.Quantity, d.Specification, d.IssuedQuantity FROM tblSystemsIndentsDetails d JOIN tblHardwareItems h ON h.HardwareId = d.HardwareId
  WHERE d.IndentId = p_IndentId ORDER BY h.Name;
END//
-- received components, not yet installed, of the items the indent asks for
DROP PROCEDURE IF EXISTS uspGetSystemItemsForInstallation//
CREATE PROCEDURE uspGetSystemItemsForInstallation(IN p_IndentId INT)
BEGIN
  SELECT c.ComponentSerialNo, c.HardwareId, h.Name, DATE_FORMAT(c.WarrantyUpto, '%d-%b-%Y') AS WarrantyUpto
  FROM tblSystemComponents c JOIN tblHardwareItems h ON h.HardwareId = c.HardwareId JOIN tblSystemsIndentsDetails d ON d.HardwareId = c.HardwareId AND d.IndentId = p_IndentId
  WHERE c.IndentId IS NULL ORDER BY h.Name, c.ComponentSerialNo;
END//
-- XMLData: <DsItems><TblItems><HardwareId/><Quantity/><Rate/></TblItems>...</DsItems>
DROP PROCEDURE IF EXISTS uspInsertSystemsPO//
CREATE PROCEDURE uspInsertSystemsPO(IN p_POId INT, IN p_PONumber VARCHAR(20), IN p_DepartmentId INT, IN p_ProductType CHAR(1), IN p_SupplierId INT, IN p_PODate VARCHAR(11), IN p_XMLData MEDIUMTEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT ExtractValue(p_XMLData, 'count(/*/*)');
  IF IFNULL(p_POId, 0) = 0 THEN
    SELECT IFNULL(MAX(POId), 0) + 1 INTO p_POId FROM tblSystemsPO;
    INSERT INTO tblSystemsPO (POId, PONumber, DepartmentId, ProductType, SupplierId, PODate)
      VALUES (p_POId, p_PONumber, p_DepartmentId, p_ProductType, p_SupplierId, IFNULL(fnToDate(p_PODate), CURDATE()));
  ELSE
    UPDATE tblSystemsPO SET PONumber = p_PONumber, DepartmentId = p_DepartmentId, ProductType = p_ProductType, SupplierId = p_SupplierId,
      PODate = IFNULL(fnToDate(p_PODate), PODate) WHERE POId = p_POId;
    DELETE FROM tblSystemsPODetails WHERE POId = p_POId;
  END IF;
  WHILE i <= n DO
    INSERT INTO tblSystemsPODetails (POId, HardwareId, Quantity, Rate)
      VALUES (p_POId, ExtractValue(p_XMLData, '/*/*[$i]/HardwareId'), ExtractValue(p_XMLData, '/*/*[$i]/Quantity'), IFNULL(NULLIF(ExtractValue(p_XMLData, '/*/*[$i]/Rate'), ''), 0));
    SET i = i + 1;
  END WHILE;
END//
DROP PROCEDURE IF EXISTS uspGetSystemsPOList//
CREATE PROCEDURE uspGetSystemsPOList()
BEGIN
  SELECT p.POId, p.PONumber, DATE_FORMAT(p.PODate, '%d-%b-%Y') AS PODate, p.DepartmentId, d.DepartmentName, p.ProductType, p.SupplierId, s.SupplierName
  FROM tblSystemsPO p LEFT JOIN tblDepartments d ON d.DepartmentId = p.DepartmentId LEFT JOIN tblSuppliers s ON s.SupplierId = p.SupplierId ORDER BY p.PODate DESC, p.POId DESC;
END//
DROP PROCEDURE IF EXISTS uspGetSystemsPODetails//
CREATE PROCEDURE uspGetSystemsPODetails(IN p_POId INT)
BEGIN
  SELECT d.POId, d.HardwareId, h.Name, d.Quantity, d.Rate,
    (SELECT COUNT(*) FROM tblSystemComponents c WHERE c.POId = d.POId AND c.HardwareId = d.HardwareId) AS Received
  FROM tblSystemsPODetails d JOIN tblHardwareItems h ON h.HardwareId = d.HardwareId WHERE d.POId = p_POId ORDER BY h.Name;
END//
-- XMLData: <DsItems><TblItems><HardwareId/><ComponentSerialNo/><WarrantyUpto/></TblItems>...</DsItems>, one row a component received
DROP PROCEDURE IF EXISTS uspInsertSystemsReceipts//
CREATE PROCEDURE uspInsertSystemsReceipts(IN p_POId INT, IN p_BillNumber VARCHAR(10), IN p_BillDate VARCHAR(11), IN p_TotalValue DOUBLE, IN p_XMLData MEDIUMTEXT, IN p_MisCharges INT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT ExtractValue(p_XMLData, 'count(/*/*)');
  DECLARE v_Id INT;
  INSERT INTO tblSystemsReceipts (POId, BillNumber, BillDate, TotalValue, MisCharges) VALUES (p_POId, p_BillNumber, fnToDate(p_BillDate), p_TotalValue, p_MisCharges);
  SET v_Id = LAST_INSERT_ID();
  WHILE i <= n DO
    INSERT INTO tblSystemComponents (ComponentSerialNo, HardwareId, POId, ReceiptId, WarrantyUpto)
      VALUES (ExtractValue(p_XMLData, '/*/*[$i]/ComponentSerialNo'), ExtractValue(p_XMLData, '/*/*[$i]/HardwareId'), p_POId, v_Id,
        fnToDate(ExtractValue(p_XMLData, '/*/*[$i]/WarrantyUpto')));
    SET i = i + 1;
  END WHILE;
END//
DROP PROCEDURE IF EXISTS uspGetComponentDetails//
CREATE PROCEDURE uspGetComponentDetails(IN p_SerialNo VARCHAR(20))
BEGIN
  SELECT c.ComponentSerialNo, c.HardwareId, h.Name, p.PONumber, s.SupplierName, r.BillNumber, DATE_FORMAT(r.BillDate, '%d-%b-%Y') AS BillDate,
    DATE_FORMAT(c.WarrantyUpto, '%d-%b-%Y') AS WarrantyUpto, c.WarrantyType, c.ServiceProvider, c.ContactNumber, c.IndentId, DATE_FORMAT(c.InstalledOn, '%d-%b-%Y') AS InstalledOn
  FROM tblSystemComponents c JOIN tblHardwareItems h ON h.HardwareId = c.HardwareId LEFT JOIN tblSystemsPO p ON p.POId = c.POId
    LEFT JOIN tblSuppliers s ON s.SupplierId = p.SupplierId LEFT JOIN tblSystemsReceipts r ON r.ReceiptId = c.ReceiptId
  WHERE c.ComponentSerialNo = p_SerialNo;
END//
-- XMLData: <DsItems><TblItems><ComponentSerialNo/></TblItems>...</DsItems>: the components installed for the indent
DROP PROCEDURE IF EXISTS uspInsertInstallingComponents//
CREATE PROCEDURE uspInsertInstallingComponents(IN p_IndentId INT, IN p_XMLData MEDIUMTEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT ExtractValue(p_XMLData, 'count(/*/*)');
  WHILE i <= n DO
    UPDATE tblSystemComponents SET IndentId = p_IndentId, InstalledOn = CURDATE() WHERE ComponentSerialNo = ExtractValue(p_XMLData, '/*/*[$i]/ComponentSerialNo') AND IndentId IS NULL;
    SET i = i + 1;
  END WHILE;
  UPDATE tblSystemsIndentsDetails d SET IssuedQuantity = (SELECT COUNT(*) FROM tblSystemComponents c WHERE c.IndentId = p_IndentId AND c.HardwareId = d.HardwareId)
    WHERE d.IndentId = p_IndentId;
  UPDATE tblIndents SET Status = 'I' WHERE IndentId = p_IndentId AND NOT EXISTS (SELECT 1 FROM tblSystemsIndentsDetails WHERE IndentId = p_IndentId AND IssuedQuantity < Quantity);
END//
DROP PROCEDURE IF EXISTS uspCheckWarranty//
CREATE PROCEDURE uspCheckWarranty(IN p_ComponentSerialNo VARCHAR(20), OUT p_WarrantyStatus TINYINT(1))
BEGIN
  SELECT IFNULL(MAX(WarrantyUpto >= CURDATE()), 0) INTO p_WarrantyStatus FROM tblSystemComponents WHERE ComponentSerialNo = p_ComponentSerialNo;
END//
DROP PROCEDURE IF EXISTS uspInsertDefectiveComponent//
CREATE PROCEDURE uspInsertDefectiveComponent(IN p_Mode CHAR(1), IN p_SerialNo INT, IN p_ComponentSerialNo VARCHAR(20), IN p_ProblemDescription VARCHAR(100), IN p_DefunctSince VARCHAR(11))
BEGIN
  IF p_Mode = 'I' THEN
    INSERT INTO tblDefectiveComponents (SerialNo, ComponentSerialNo, ProblemDescription, DefunctSince)
      SELECT IFNULL(MAX(SerialNo), 0) + 1, p_ComponentSerialNo, p_ProblemDescription, fnToDate(p_DefunctSince) FROM tblDefectiveComponents;
  ELSEIF p_Mode = 'D' THEN
    DELETE FROM tblDefectiveComponents WHERE SerialNo = p_SerialNo;
  ELSE
    UPDATE tblDefectiveComponents SET ComponentSerialNo = p_ComponentSerialNo, ProblemDescription = p_ProblemDescription, DefunctSince = fnToDate(p_DefunctSince) WHERE SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetDefectiveComponents//
CREATE PROCEDURE uspGetDefectiveComponents()
BEGIN
  SELECT d.SerialNo, d.ComponentSerialNo, h.Name, d.ProblemDescription, DATE_FORMAT(d.DefunctSince, '%d-%b-%Y') AS DefunctSince, d.Status, d.Action,
    IF(c.WarrantyUpto >= CURDATE(), 1, 0) AS UnderWarranty
  FROM tblDefectiveComponents d JOIN tblSystemComponents c ON c.ComponentSerialNo = d.ComponentSerialNo JOIN tblHardwareItems h ON h.HardwareId = c.HardwareId
  ORDER BY d.DefunctSince, d.SerialNo;
END//
DROP PROCEDURE IF EXISTS uspUpdateDefectiveComponentAction//
CREATE PROCEDURE uspUpdateDefectiveComponentAction(IN p_SerialNo INT, IN p_Status CHAR(1), IN p_Action VARCHAR(50))
BEGIN
  UPDATE tblDefectiveComponents SET Status = p_Status, Action = p_Action WHERE SerialNo = p_SerialNo;
END//
DROP PROCEDURE IF EXISTS uspInsertRepairedComponentDetails//
CREATE PROCEDURE uspInsertRepairedComponentDetails(IN p_SerialNo INT, IN p_ComponentSerialNo VARCHAR(20), IN p_ServiceProvider VARCHAR(50), IN p_BillNumber VARCHAR(10), IN p_BillDate VARCHAR(11),
  IN p_Amount INT, IN p_ContactNo VARCHAR(15), IN p_WarrantyExpiresOn VARCHAR(11))
BEGIN
  UPDATE tblDefectiveComponents SET Status = 'R', ServiceProvider = p_ServiceProvider, BillNumber = p_BillNumber, BillDate = fnToDate(p_BillDate), Amount = p_Amount,
    ContactNo = p_ContactNo, WarrantyExpiresOn = fnToDate(p_WarrantyExpiresOn) WHERE SerialNo = p_SerialNo;
  IF fnToDate(p_WarrantyExpiresOn) IS NOT NULL THEN
    UPDATE tblSystemComponents SET WarrantyUpto = fnToDate(p_WarrantyExpiresOn) WHERE ComponentSerialNo = p_ComponentSerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetDefectiveComponentProblemAndAction//
CREATE PROCEDURE uspGetDefectiveComponentProblemAndAction(IN p_SerialNo INT)
BEGIN
  SELECT SerialNo, ComponentSerialNo, ProblemDescription, DATE_FORMAT(DefunctSince, '%d-%b-%Y') AS DefunctSince, Status, Action, ServiceProvider, BillNumber,
    DATE_FORMAT(BillDate, '%d-%b-%Y') AS BillDate, Amount, ContactNo, DATE_FORMAT(WarrantyExpiresOn, '%d-%b-%Y') AS WarrantyExpiresOn
  FROM tblDefectiveComponents WHERE SerialNo = p_SerialNo;
END//
-- WarrantyType W: components under the supplier's warranty, A: under an AMC; first those still covered, then those whose cover has run out
DROP PROCEDURE IF EXISTS uspGetWarrantyItems//
CREATE PROCEDURE uspGetWarrantyItems(IN p_WarrantyType CHAR(1))
BEGIN
  SELECT c.ComponentSerialNo, h.Name, DATE_FORMAT(c.WarrantyUpto, '%d-%b-%Y') AS WarrantyUpto, c.ServiceProvider, c.ContactNumber
  FROM tblSystemComponents c JOIN tblHardwareItems h ON h.HardwareId = c.HardwareId
  WHERE (p_WarrantyType IS NULL OR c.WarrantyType = p_WarrantyType) AND c.WarrantyUpto >= CURDATE() ORDER BY c.WarrantyUpto;
  SELECT c.ComponentSerialNo, h.Name, DATE_FORMAT(c.WarrantyUpto, '%d-%b-%Y') AS WarrantyUpto, c.ServiceProvider, c.ContactNumber
  FROM tblSystemComponents c JOIN tblHardwareItems h ON h.HardwareId = c.HardwareId
  WHERE (p_WarrantyType IS NULL OR c.WarrantyType = p_WarrantyType) AND (c.WarrantyUpto IS NULL OR c.WarrantyUpto < CURDATE()) ORDER BY c.WarrantyUpto;
END//
-- XMLData: <DsNos><TblNos><ComponentSerialNo/></TblNos>...</DsNos>: the components put under the AMC
DROP PROCEDURE IF EXISTS uspUpdateAMCDetails//
CREATE PROCEDURE uspUpdateAMCDetails(IN p_ServiceProvider VARCHAR(50), IN p_ContactNumber VARCHAR(15), IN p_WarrantyDate VARCHAR(15), IN p_XMLData MEDIUMTEXT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT ExtractValue(p_XMLData, 'count(/*/*)');
  WHILE i <= n DO
    UPDATE tblSystemComponents SET WarrantyType = 'A', ServiceProvider = p_ServiceProvider, ContactNumber = p_ContactNumber, WarrantyUpto = fnToDate(p_WarrantyDate)
      WHERE ComponentSerialNo = ExtractValue(p_XMLData, '/*/*[$i]/ComponentSerialNo');
    SET i = i + 1;
  END WHILE;
END//
DELIMITER ;
