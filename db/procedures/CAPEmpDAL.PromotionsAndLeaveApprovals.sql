DELIMITER //
-- reporttype P present staff, R resigned, A all
DROP PROCEDURE IF EXISTS uspgetstafflist//
CREATE PROCEDURE uspgetstafflist(IN p_departmentid INT, IN p_designationid INT, IN p_reporttype CHAR(1), IN p_employeetype CHAR(1))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.EmployeeType, d.DepartmentName, g.Designation, DATE_FORMAT(e.DOJ, '%d-%b-%Y') DOJ, e.CellPhone, e.Email, e.Status
    FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
    WHERE (p_departmentid IS NULL OR e.DepartmentId = p_departmentid) AND (p_designationid IS NULL OR e.DesignationId = p_designationid)
      AND (p_reporttype IS NULL OR p_reporttype NOT IN ('P', 'R') OR e.Status = p_reporttype) AND (p_employeetype IS NULL OR p_employeetype = 'A' OR e.EmployeeType = p_employeetype)
    ORDER BY d.DepartmentName, e.EmployeeCode;
END//
DROP PROCEDURE IF EXISTS uspgetemployeesforpromotion//
CREATE PROCEDURE uspgetemployeesforpromotion(IN p_departmentid INT, IN p_designationid INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, e.DesignationId, g.Designation FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
    WHERE e.Status = 'P' AND (p_departmentid IS NULL OR p_departmentid = 0 OR e.DepartmentId = p_departmentid) AND (p_designationid IS NULL OR p_designationid = 0 OR e.DesignationId = p_designationid)
    ORDER BY e.EmployeeCode;
END//
DROP PROCEDURE IF EXISTS uspgetpromotiondetails//
CREATE PROCEDURE uspgetpromotiondetails(IN p_employeeid INT)
BEGIN
  SELECT p.SerialNo, p.EmployeeId, o.Designation OldDesignation, n.Designation NewDesignation, DATE_FORMAT(p.PromotionDate, '%d-%b-%Y') PromotionDate, p.Remarks
    FROM tblemployeepromotion p LEFT JOIN tblDesignations o ON o.DesignationId = p.OldDesignationId JOIN tblDesignations n ON n.DesignationId = p.NewDesignationId
    WHERE p.EmployeeId = p_employeeid ORDER BY p.PromotionDate DESC, p.SerialNo DESC;
END//
-- the promotion goes and the employee takes back the designation he had before it
DROP PROCEDURE IF EXISTS uspdeleteemployeepromotion//
CREATE PROCEDURE uspdeleteemployeepromotion(IN p_serialno INT)
BEGIN
  UPDATE tblEmployees e JOIN tblemployeepromotion p ON p.EmployeeId = e.EmployeeId SET e.DesignationId = IFNULL(p.OldDesignationId, e.DesignationId)
    WHERE p.SerialNo = p_serialno AND e.DesignationId = p.NewDesignationId;
  DELETE FROM tblemployeepromotion WHERE SerialNo = p_serialno;
END//
DROP PROCEDURE IF EXISTS uspgetstaffleaveyears//
CREATE PROCEDURE uspgetstaffleaveyears()
BEGIN
  SELECT DISTINCT Year FROM (SELECT Year FROM tblStaffLeaves UNION SELECT AcademicYear FROM tblstaffopeningleaves) y ORDER BY Year DESC;
END//
-- opening, used and available leaves a type of the department's staff for the year
DROP PROCEDURE IF EXISTS uspgetstaffleavestoadjust//
CREATE PROCEDURE uspgetstaffleavestoadjust(IN p_academicyear INT, IN p_departmentid INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, o.LId, t.LSName, o.OpeningLeaves, IFNULL((SELECT SUM(CASE WHEN l.FN = 'Y' OR l.AN = 'Y' THEN 0.5 ELSE DATEDIFF(l.ToDate, l.FromDate) + 1 END)
      FROM tblLeaveRequests l WHERE l.EmployeeId = e.EmployeeId AND l.LeaveId = o.LId AND YEAR(l.FromDate) = p_academicyear AND l.Status NOT IN ('Cancelled', 'Rejected')), 0) UsedLeaves
    FROM tblstaffopeningleaves o JOIN tblEmployees e ON e.EmployeeId = o.EmployeeId JOIN tblLeaveTypes t ON t.LId = o.LId
    WHERE o.AcademicYear = p_academicyear AND (p_departmentid IS NULL OR p_departmentid = 0 OR e.DepartmentId = p_departmentid) ORDER BY e.EmployeeCode, o.LId;
END//
-- approveby: H head of the department, P the principal (no department head above); leaves pending for that approver
DROP PROCEDURE IF EXISTS usppendingleavestoapprove//
CREATE PROCEDURE usppendingleavestoapprove(IN p_employeeid INT, INOUT p_approveby CHAR(1))
BEGIN
  DECLARE v_h INT; DECLARE v_dept INT;
  SELECT g.Hierarchy, e.DepartmentId INTO v_h, v_dept FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId WHERE e.EmployeeId = p_employeeid;
  SET p_approveby = CASE WHEN v_h <= 1 THEN 'P' ELSE 'H' END;
  SELECT l.SlNo, l.EmployeeId, e.EmployeeCode, e.EmployeeName, t.LName, DATE_FORMAT(l.FromDate, '%d-%b-%Y') LeaveFrom, DATE_FORMAT(l.ToDate, '%d-%b-%Y') LeaveTo,
    CASE WHEN l.FN = 'Y' OR l.AN = 'Y' THEN 0.5 ELSE DATEDIFF(l.ToDate, l.FromDate) + 1 END NoOfDays, l.Reason, l.Status
    FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId JOIN tblLeaveTypes t ON t.LId = l.LeaveId
    WHERE l.Status = 'Pending' AND l.EmployeeId <> p_employeeid AND (p_approveby = 'P' OR e.DepartmentId = v_dept) ORDER BY l.FromDate;
END//
-- an approved leave's substitutes become faculty adjustments of its classes
DROP PROCEDURE IF EXISTS uspsavefacultyadjustment_onleave//
CREATE PROCEDURE uspsavefacultyadjustment_onleave(IN p_leaveslno INT)
BEGIN
  UPDATE tblSubstituteFaculty SET Status = 'A' WHERE LeaveSlno = p_leaveslno AND EXISTS (SELECT 1 FROM tblLeaveRequests WHERE SlNo = p_leaveslno AND Status = 'Approved');
END//
-- a leave's substitutes (bulk-copied without RequestedBy) are asked by the faculty on leave
DROP TRIGGER IF EXISTS trgSubstituteFacultyBy//
CREATE TRIGGER trgSubstituteFacultyBy BEFORE INSERT ON tblSubstituteFaculty FOR EACH ROW
  SET NEW.RequestedBy = IFNULL(NEW.RequestedBy, IF(@capRestoring IS NULL, (SELECT EmployeeId FROM tblLeaveRequests WHERE SlNo = NEW.LeaveSlno), NULL))//
DROP PROCEDURE IF EXISTS uspgetsubstitutedetails//
CREATE PROCEDURE uspgetsubstitutedetails(IN p_leaveslno INT)
BEGIN
  SELECT f.ID, f.LeaveSlno, DATE_FORMAT(f.ClassDate, '%d-%b-%Y') ClassDate, f.Period, f.SubjectId, s.SubjectName, f.EmployeeId, e.EmployeeName, f.Status
    FROM tblSubstituteFaculty f JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId LEFT JOIN tblSubjects s ON s.SubjectId = f.SubjectId WHERE f.LeaveSlno = p_leaveslno ORDER BY f.ClassDate, f.Period;
END//
-- T0 employees, T1 their days in the period (first and last punch, minutes between)
DROP PROCEDURE IF EXISTS uspgetstaffworkdurationdata//
CREATE PROCEDURE uspgetstaffworkdurationdata(IN p_departmentid INT, IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  DECLARE v_f DATE DEFAULT IF(p_fromdate LIKE '____-__-__%', DATE(p_fromdate), STR_TO_DATE(p_fromdate, '%d-%b-%Y'));
  DECLARE v_t DATE DEFAULT IF(p_todate LIKE '____-__-__%', DATE(p_todate), STR_TO_DATE(p_todate, '%d-%b-%Y'));
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DepartmentName FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    WHERE e.Status = 'P' AND (p_departmentid IS NULL OR e.DepartmentId = p_departmentid) ORDER BY e.EmployeeCode;
  SELECT c.USERID EmployeeId, DATE_FORMAT(DATE(c.CHECKTIME), '%d-%b-%Y') WorkDate, DATE_FORMAT(MIN(c.CHECKTIME), '%H:%i') InTime, DATE_FORMAT(MAX(c.CHECKTIME), '%H:%i') OutTime,
    TIMESTAMPDIFF(MINUTE, MIN(c.CHECKTIME), MAX(c.CHECKTIME)) Duration FROM Checkinout c JOIN tblEmployees e ON e.EmployeeId = c.USERID
    WHERE DATE(c.CHECKTIME) BETWEEN v_f AND v_t AND (p_departmentid IS NULL OR e.DepartmentId = p_departmentid) GROUP BY c.USERID, DATE(c.CHECKTIME) ORDER BY c.USERID, DATE(c.CHECKTIME);
END//
DELIMITER ;
