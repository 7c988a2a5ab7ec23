DELIMITER //
-- a department's workshop: serialno 0 puts one in (its number comes back), else changes it and clears its committees (the DAL writes them again); mode D removes it
DROP PROCEDURE IF EXISTS uspinsertupdateinhouseworkshop//
CREATE PROCEDURE uspinsertupdateinhouseworkshop(IN p_mode CHAR(1), INOUT p_serialno INT, IN p_departmentid INT, IN p_theme VARCHAR(200), IN p_objective VARCHAR(200),
  IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30), IN p_remarks VARCHAR(2000), IN p_noofattended INT)
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblIHWorkshops WHERE SerialNo = p_serialno;
  ELSEIF IFNULL(p_serialno, 0) = 0 THEN
    INSERT INTO tblIHWorkshops (DepartmentId, Theme, Objective, FromDate, ToDate, Remarks, NoOfAttended)
      VALUES (p_departmentid, p_theme, p_objective, fnToDate(p_fromdate), fnToDate(p_todate), p_remarks, IFNULL(p_noofattended, 0));
    SET p_serialno = LAST_INSERT_ID();
  ELSE
    UPDATE tblIHWorkshops SET DepartmentId = p_departmentid, Theme = p_theme, Objective = p_objective, FromDate = fnToDate(p_fromdate), ToDate = fnToDate(p_todate),
      Remarks = p_remarks, NoOfAttended = IFNULL(p_noofattended, 0) WHERE SerialNo = p_serialno;
    DELETE FROM tblihworkshopcomittes WHERE SerialNo = p_serialno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspsaveihworkshopcomittestaff//
CREATE PROCEDURE uspsaveihworkshopcomittestaff(IN p_serialno INT, IN p_comitteno INT, IN p_staffid INT, IN p_designation VARCHAR(50))
BEGIN
  INSERT INTO tblihworkshopstaff (SerialNo, ComitteNo, StaffId, Designation) VALUES (p_serialno, p_comitteno, p_staffid, p_designation);
END//
DROP PROCEDURE IF EXISTS uspgetihworkshops//
CREATE PROCEDURE uspgetihworkshops(IN p_departmentid INT)
BEGIN
  SELECT w.SerialNo, w.DepartmentId, d.DepartmentName, w.Theme, w.Objective, DATE_FORMAT(w.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(w.ToDate, '%d-%b-%Y') ToDate, w.NoOfAttended
  FROM tblIHWorkshops w JOIN tblDepartments d ON d.DepartmentId = w.DepartmentId WHERE IFNULL(p_departmentid, 0) = 0 OR w.DepartmentId = p_departmentid
  ORDER BY w.FromDate DESC, w.SerialNo DESC;
END//
DROP PROCEDURE IF EXISTS uspgetihworkshopdetails//
CREATE PROCEDURE uspgetihworkshopdetails(IN p_serialno INT)
BEGIN
  SELECT w.SerialNo, w.DepartmentId, d.DepartmentName, w.Theme, w.Objective, DATE_FORMAT(w.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(w.ToDate, '%d-%b-%Y') ToDate,
    w.Remarks, w.NoOfAttended FROM tblIHWorkshops w JOIN tblDepartments d ON d.DepartmentId = w.DepartmentId WHERE w.SerialNo = p_serialno;
  SELECT SerialNo, ComitteNo, ComitteName FROM tblihworkshopcomittes WHERE SerialNo = p_serialno ORDER BY ComitteNo;
  SELECT s.SerialNo, s.ComitteNo, s.StaffId, e.EmployeeCode, e.EmployeeName, s.Designation FROM tblihworkshopstaff s JOIN tblEmployees e ON e.EmployeeId = s.StaffId
    WHERE s.SerialNo = p_serialno ORDER BY s.ComitteNo, e.EmployeeName;
  SELECT s.SerialNo, s.ComitteNo, s.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, t.FullName StudentName, s.Designation FROM tblihworkshopstudents s
    JOIN tblStudents t ON t.StudentId = s.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
    WHERE s.SerialNo = p_serialno ORDER BY s.ComitteNo, RollNo;
END//
DROP PROCEDURE IF EXISTS uspgetindustrailtours//
CREATE PROCEDURE uspgetindustrailtours(IN p_departmentid INT)
BEGIN
  SELECT t.SerialNo, t.DepartmentId, t.IndustryName, t.PlaceName, t.SemesterId, m.SemesterName Semester, t.BranchId, b.ShortName Branch,
    DATE_FORMAT(t.StartDate, '%d-%b-%Y') StartDate, t.NoOfDays, t.Organizer, e.EmployeeName OrganizerName
  FROM tblIndustrialTours t LEFT JOIN tblSemesters m ON m.SemesterId = t.SemesterId LEFT JOIN tblBranches b ON b.BranchId = t.BranchId
    LEFT JOIN tblEmployees e ON e.EmployeeId = t.Organizer WHERE IFNULL(p_departmentid, 0) = 0 OR t.DepartmentId = p_departmentid ORDER BY t.StartDate DESC, t.SerialNo DESC;
END//
-- serialno 0 puts a tour in, else changes it; mode D removes it
DROP PROCEDURE IF EXISTS uspsaveindustrailtour//
CREATE PROCEDURE uspsaveindustrailtour(IN p_mode CHAR(1), IN p_serialno INT, IN p_departmentid INT, IN p_industryname VARCHAR(100), IN p_placename VARCHAR(100), IN p_semesterid INT,
  IN p_branchid INT, IN p_startdate VARCHAR(30), IN p_noofdays INT, IN p_organizer INT)
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblIndustrialTours WHERE SerialNo = p_serialno;
  ELSEIF IFNULL(p_serialno, 0) = 0 THEN
    INSERT INTO tblIndustrialTours (DepartmentId, IndustryName, PlaceName, SemesterId, BranchId, StartDate, NoOfDays, Organizer)
      VALUES (p_departmentid, p_industryname, p_placename, p_semesterid, NULLIF(p_branchid, 0), fnToDate(p_startdate), IFNULL(p_noofdays, 1), NULLIF(p_organizer, 0));
  ELSE
    UPDATE tblIndustrialTours SET DepartmentId = p_departmentid, IndustryName = p_industryname, PlaceName = p_placename, SemesterId = p_semesterid, BranchId = NULLIF(p_branchid, 0),
      StartDate = fnToDate(p_startdate), NoOfDays = IFNULL(p_noofdays, 1), Organizer = NULLIF(p_organizer, 0) WHERE SerialNo = p_serialno;
  END IF;
END//
-- a department's branches, and the semesters of their courses
DROP PROCEDURE IF EXISTS uspgetbranchesbydepartment//
CREATE PROCEDURE uspgetbranchesbydepartment(IN p_departmentid INT)
BEGIN
  SELECT b.BranchId, b.BranchName, b.ShortName, b.CourseId, c.CourseName FROM tblBranches b JOIN tblCourses c ON c.CourseId = b.CourseId
    WHERE b.DepartmentId = p_departmentid ORDER BY c.CourseName, b.BranchName;
  SELECT m.SemesterId, m.SemesterName, m.CourseId FROM tblSemesters m WHERE m.CourseId IN (SELECT CourseId FROM tblBranches WHERE DepartmentId = p_departmentid)
    ORDER BY m.CourseId, m.SemesterNo;
END//
DROP PROCEDURE IF EXISTS uspgetvenues//
CREATE PROCEDURE uspgetvenues()
BEGIN
  SELECT VenueId, VenueName FROM tblVenues ORDER BY VenueName;
END//
DROP PROCEDURE IF EXISTS uspgetorganizations//
CREATE PROCEDURE uspgetorganizations()
BEGIN
  SELECT OrganizationId, OrganizationName FROM tblOrganizations ORDER BY OrganizationName;
END//
DROP PROCEDURE IF EXISTS uspgetcomittedesignations//
CREATE PROCEDURE uspgetcomittedesignations()
BEGIN
  SELECT DesignationId, Designation FROM tblComitteDesignations ORDER BY DesignationId;
END//
-- students on the rolls whose name or roll number has the word
DROP PROCEDURE IF EXISTS uspstudentsearchbyname//
CREATE PROCEDURE uspstudentsearchbyname(IN p_searchword VARCHAR(20))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester, r.SectionId FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters m ON m.SemesterId = r.SemesterId
  WHERE r.StudentName LIKE CONCAT('%', p_searchword, '%') OR r.RollNo LIKE CONCAT(p_searchword, '%') ORDER BY r.StudentName LIMIT 100;
END//
DROP PROCEDURE IF EXISTS uspgetresourcespecializations//
CREATE PROCEDURE uspgetresourcespecializations()
BEGIN
  SELECT DISTINCT Specialization FROM tblFacultyResourceVisits ORDER BY Specialization;
END//
-- batches of students (of a course) on the rolls or passed out
DROP PROCEDURE IF EXISTS uspgetbatches//
CREATE PROCEDURE uspgetbatches(IN p_courseid INT)
BEGIN
  SELECT DISTINCT Batch FROM (SELECT Batch, CId FROM tblRollNumbers UNION SELECT Batch, CId FROM tblRollNumbers_alumini) r
    WHERE Batch IS NOT NULL AND (p_courseid IS NULL OR CId = p_courseid) ORDER BY Batch DESC;
END//
-- scholarship amounts of tblSchAppNoTemp (RollNo, ApplicationNo, Amount) taken in for a quarter; application numbers not known, or students the fee head
-- (revenueid) was not charged to, come back and nothing is taken
DROP PROCEDURE IF EXISTS uspimportvidyadeevenaamount//
CREATE PROCEDURE uspimportvidyadeevenaamount(IN p_userid INT, IN p_academicyear INT, IN p_quarterno INT, IN p_revenueid INT, IN p_releasedon VARCHAR(30),
  INOUT p_invalidappnos VARCHAR(500), INOUT p_feenotapplystudents VARCHAR(500))
BEGIN
  SELECT LEFT(IFNULL(GROUP_CONCAT(t.ApplicationNo ORDER BY t.ApplicationNo SEPARATOR ', '), ''), 500) INTO p_invalidappnos FROM tblSchAppNoTemp t
    WHERE NOT EXISTS (SELECT 1 FROM tblScholarApplicationNo a WHERE a.ApplicationNo = t.ApplicationNo);
  SELECT LEFT(IFNULL(GROUP_CONCAT(r.RollNo ORDER BY r.RollNo SEPARATOR ', '), ''), 500) INTO p_feenotapplystudents FROM tblSchAppNoTemp t
    JOIN tblScholarApplicationNo a ON a.ApplicationNo = t.ApplicationNo JOIN tblRollNumbers r ON r.StudentId = a.StudentId
    WHERE NOT EXISTS (SELECT 1 FROM tblFeesDues d WHERE d.StudentId = a.StudentId AND d.RevenueId = p_revenueid);
  IF p_invalidappnos = '' AND p_feenotapplystudents = '' THEN
    INSERT INTO tblVidyaDeevena (StudentId, ApplicationNo, AcademicYear, QuarterNo, RevenueId, Amount, ReleasedOn, UserId)
      SELECT a.StudentId, t.ApplicationNo, p_academicyear, p_quarterno, p_revenueid, IFNULL(t.Amount, 0), fnToDate(p_releasedon), p_userid
      FROM tblSchAppNoTemp t JOIN tblScholarApplicationNo a ON a.ApplicationNo = t.ApplicationNo
    ON DUPLICATE KEY UPDATE Amount = VALUES(Amount), ReleasedOn = VALUES(ReleasedOn), RevenueId = VALUES(RevenueId), UserId = VALUES(UserId);
  END IF;
  DELETE FROM tblSchAppNoTemp;
END//
-- amounts released for a quarter (released between dates when given); isnotpaidlist: students with an application number and nothing released
DROP PROCEDURE IF EXISTS uspgetvidyadevenadetails//
CREATE PROCEDURE uspgetvidyadevenadetails(IN p_academicyear INT, IN p_quarterno INT, IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30), IN p_isnotpaidlist TINYINT(1))
BEGIN
  IF IFNULL(p_isnotpaidlist, 0) = 1 THEN
    SELECT a.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester, a.ApplicationNo FROM tblScholarApplicationNo a JOIN tblRollNumbers r ON r.StudentId = a.StudentId
      JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
    WHERE NOT EXISTS (SELECT 1 FROM tblVidyaDeevena v WHERE v.StudentId = a.StudentId AND v.AcademicYear = p_academicyear AND v.QuarterNo = p_quarterno) ORDER BY r.RollNo;
  ELSE
    SELECT v.SerialNo, v.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester, v.ApplicationNo, v.Amount, h.RevenueName,
      DATE_FORMAT(v.ReleasedOn, '%d-%b-%Y') ReleasedOn
    FROM tblVidyaDeevena v JOIN tblRollNumbers r ON r.StudentId = v.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
      LEFT JOIN tblRevenueHeads h ON h.RevenueId = v.RevenueId
    WHERE v.AcademicYear = p_academicyear AND v.QuarterNo = p_quarterno AND (p_fromdate IS NULL OR v.ReleasedOn BETWEEN fnToDate(p_fromdate) AND fnToDate(p_todate))
    ORDER BY r.RollNo;
  END IF;
END//
DELIMITER ;
