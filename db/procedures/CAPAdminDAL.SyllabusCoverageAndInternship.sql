DELIMITER //
-- topics each faculty covered in a class on a day (tblUnitsCovered); periodcount: periods covered, noofstudents: the class's strength
DROP PROCEDURE IF EXISTS uspGetFacultyTopicsCoveredOnDay//
CREATE PROCEDURE uspGetFacultyTopicsCoveredOnDay(IN p_SearchDate VARCHAR(30), IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_sectionid INT,
  INOUT p_periodcount INT, INOUT p_noofstudents INT)
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_SearchDate);
  DECLARE v_K INT DEFAULT IFNULL(NULLIF(p_sectionid, 0), 1);
  SELECT u.Period, j.SubjectCode, j.SubjectName, e.EmployeeName, u.UnitNo, u.Topics, u.Remarks FROM tblUnitsCovered u JOIN tblSubjects j ON j.SubjectId = u.SubjectId
    LEFT JOIN tblEmployees e ON e.EmployeeId = u.EmployeeId WHERE u.CoveredDate = v_D AND j.BranchId = p_branchid AND j.SemesterId = p_semesterid AND u.SectionId = v_K ORDER BY u.Period;
  SELECT COUNT(DISTINCT u.Period) INTO p_periodcount FROM tblUnitsCovered u JOIN tblSubjects j ON j.SubjectId = u.SubjectId
    WHERE u.CoveredDate = v_D AND j.BranchId = p_branchid AND j.SemesterId = p_semesterid AND u.SectionId = v_K;
  SELECT COUNT(*) INTO p_noofstudents FROM tblRollNumbers WHERE BranchId = p_branchid AND SemesterId = p_semesterid AND SectionId = v_K;
END//
DROP PROCEDURE IF EXISTS uspgetsyllabuscoveragedate//
CREATE PROCEDURE uspgetsyllabuscoveragedate(IN p_courseid INT)
BEGIN
  SELECT d.CourseId, d.BranchId, b.ShortName Branch, d.SemesterId, m.SemesterName Semester, DATE_FORMAT(fnToDate(d.SetDate), '%d-%b-%Y') SetDate FROM tblsyllabuscoveragedate d
    JOIN tblBranches b ON b.BranchId = d.BranchId JOIN tblSemesters m ON m.SemesterId = d.SemesterId WHERE d.CourseId = p_courseid ORDER BY b.ShortName, m.SemesterNo;
END//
DROP PROCEDURE IF EXISTS uspgetattendanceverifydate//
CREATE PROCEDURE uspgetattendanceverifydate(IN p_courseid INT)
BEGIN
  SELECT d.CourseId, d.BranchId, b.ShortName Branch, d.SemesterId, m.SemesterName Semester, DATE_FORMAT(fnToDate(d.SetDate), '%d-%b-%Y') SetDate FROM tblattendanceverifydate d
    JOIN tblBranches b ON b.BranchId = d.BranchId JOIN tblSemesters m ON m.SemesterId = d.SemesterId WHERE d.CourseId = p_courseid ORDER BY b.ShortName, m.SemesterNo;
END//
-- a faculty's subjects with their latest coverage (a head of department: his department's); ishod tells which
DROP PROCEDURE IF EXISTS uspgetfacultysyllabuscoverage//
CREATE PROCEDURE uspgetfacultysyllabuscoverage(IN p_facultyid INT, INOUT p_ishod TINYINT(1))
BEGIN
  DECLARE v_D INT DEFAULT (SELECT MIN(DepartmentId) FROM tblDepartments WHERE HeadOfEmployee = p_facultyid);
  SET p_ishod = v_D IS NOT NULL;
  SELECT f.EmployeeId FacultyId, e.EmployeeName, f.SubjectId, j.SubjectCode, j.SubjectName, b.ShortName Branch, m.SemesterName Semester, f.SectionName SectionId, j.NoOfUnits,
    c.SerialNo, DATE_FORMAT(c.UpToDate, '%d-%b-%Y') UpToDate, c.NopAsPerTT, c.CNopAsOnDate, c.NopEngaged, c.NoUToBeCovered, c.UnitsCovered, c.UCoveredPercent, c.FacultyRemarks, c.HODRemarks, c.BatchId
  FROM tblFacultyAssignments f JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId JOIN tblSubjects j ON j.SubjectId = f.SubjectId JOIN tblBranches b ON b.BranchId = f.BranchId
    JOIN tblSemesters m ON m.SemesterId = f.SemesterId
    LEFT JOIN tblSyllabusCoverage c ON c.SerialNo = (SELECT x.SerialNo FROM tblSyllabusCoverage x WHERE x.SubjectId = f.SubjectId AND x.SectionId = f.SectionName ORDER BY x.UpToDate DESC LIMIT 1)
  WHERE f.EmployeeId = p_facultyid OR (v_D IS NOT NULL AND e.DepartmentId = v_D) ORDER BY e.EmployeeName, b.ShortName, m.SemesterName, j.SubjectCode;
END//
-- serialno 0 puts a coverage in, else changes it
DROP PROCEDURE IF EXISTS uspsavesyllabuscoverage//
CREATE PROCEDURE uspsavesyllabuscoverage(IN p_serialno INT, IN p_subjectid INT, IN p_facultyid INT, IN p_sectionid INT, IN p_uptodate VARCHAR(30), IN p_nopaspertt INT,
  IN p_cnopassondate INT, IN p_nopengaged INT, IN p_noutobecovered DOUBLE, IN p_unitscovered DOUBLE, IN p_ucoveredpercent DOUBLE, IN p_facultyremarks VARCHAR(500),
  IN p_hodremarks VARCHAR(500), IN p_batchid INT)
BEGIN
  IF IFNULL(p_serialno, 0) = 0 THEN
    INSERT INTO tblSyllabusCoverage (SubjectId, FacultyId, SectionId, UpToDate, NopAsPerTT, CNopAsOnDate, NopEngaged, NoUToBeCovered, UnitsCovered, UCoveredPercent, FacultyRemarks,
      HODRemarks, BatchId) VALUES (p_subjectid, p_facultyid, IFNULL(p_sectionid, 1), fnToDate(p_uptodate), p_nopaspertt, p_cnopassondate, p_nopengaged, p_noutobecovered,
      p_unitscovered, p_ucoveredpercent, p_facultyremarks, p_hodremarks, p_batchid);
  ELSE
    UPDATE tblSyllabusCoverage SET UpToDate = fnToDate(p_uptodate), NopAsPerTT = p_nopaspertt, CNopAsOnDate = p_cnopassondate, NopEngaged = p_nopengaged,
      NoUToBeCovered = p_noutobecovered, UnitsCovered = p_unitscovered, UCoveredPercent = p_ucoveredpercent, FacultyRemarks = p_facultyremarks, HODRemarks = p_hodremarks,
      BatchId = p_batchid WHERE SerialNo = p_serialno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateFacultyAdditionalWorkLoad//
CREATE PROCEDURE uspInsertUpdateFacultyAdditionalWorkLoad(IN p_Mode CHAR(1), IN p_SerialNo INT, IN p_EmployeeId INT, IN p_WorkType CHAR(1), IN p_WorkPeriodType CHAR(1),
  IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30), IN p_WorkYear INT, IN p_NameOfWork VARCHAR(100), IN p_WorkDescription VARCHAR(200))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblFacultyAdditionalWork WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'I' THEN
    INSERT INTO tblFacultyAdditionalWork (EmployeeId, WorkType, WorkPeriodType, FromDate, ToDate, WorkYear, NameOfWork, WorkDescription)
      VALUES (p_EmployeeId, p_WorkType, p_WorkPeriodType, fnToDate(p_FromDate), fnToDate(p_ToDate), p_WorkYear, p_NameOfWork, p_WorkDescription);
  ELSE
    UPDATE tblFacultyAdditionalWork SET EmployeeId = p_EmployeeId, WorkType = p_WorkType, WorkPeriodType = p_WorkPeriodType, FromDate = fnToDate(p_FromDate), ToDate = fnToDate(p_ToDate),
      WorkYear = p_WorkYear, NameOfWork = p_NameOfWork, WorkDescription = p_WorkDescription WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- additional work of an employee, or of a department's employees, or all
DROP PROCEDURE IF EXISTS uspGetFacultyAdditionalWork//
CREATE PROCEDURE uspGetFacultyAdditionalWork(IN p_EmployeeId INT, IN p_DepartmentId INT)
BEGIN
  SELECT w.SerialNo, w.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DepartmentName, w.WorkType, w.WorkPeriodType, DATE_FORMAT(w.FromDate, '%d-%b-%Y') FDate,
    DATE_FORMAT(w.ToDate, '%d-%b-%Y') TDate, w.WorkYear, w.NameOfWork, w.WorkDescription
  FROM tblFacultyAdditionalWork w JOIN tblEmployees e ON e.EmployeeId = w.EmployeeId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
  WHERE (p_EmployeeId IS NULL OR w.EmployeeId = p_EmployeeId) AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId)
  ORDER BY e.EmployeeName, IFNULL(w.FromDate, MAKEDATE(w.WorkYear, 1)) DESC, w.SerialNo DESC;
END//
-- mode I/U/D a state, district, mandal or village; one with places under it, or students' addresses in it, is not removed (as a reference would)
DROP PROCEDURE IF EXISTS uspsavelocation//
CREATE PROCEDURE uspsavelocation(IN p_Mode CHAR(1), IN p_LocationId INT, IN p_LocationName VARCHAR(50), IN p_LocationType CHAR(1), IN p_ParentId INT)
BEGIN
  IF p_Mode = 'D' THEN
    IF EXISTS (SELECT 1 FROM tblLocations WHERE ParentId = p_LocationId) OR EXISTS (SELECT 1 FROM tblStudents WHERE p_LocationId IN (PAVillageId, PAMandalId, PADistrictId, PAStateId,
      ACVillageId, ACMandalId, ACDistrictId, ACStateId)) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: a foreign key constraint fails (tblLocations)';
    END IF;
    DELETE FROM tblLocations WHERE LocationId = p_LocationId;
  ELSEIF p_Mode = 'I' THEN
    INSERT INTO tblLocations (LocationId, LocationName, LocationType, ParentId)
      SELECT IFNULL(MAX(LocationId), 0) + 1, TRIM(p_LocationName), p_LocationType, IFNULL(p_ParentId, 0) FROM tblLocations;
  ELSE
    UPDATE tblLocations SET LocationName = TRIM(p_LocationName) WHERE LocationId = p_LocationId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLocations//
CREATE PROCEDURE uspGetLocations(IN p_LocationType CHAR(1), IN p_ParentId INT)
BEGIN
  SELECT LocationId, LocationName, LocationType, ParentId FROM tblLocations WHERE LocationType = p_LocationType AND (p_ParentId IS NULL OR ParentId = p_ParentId) ORDER BY LocationName;
END//
-- students by the place of their address (AType P permanent, else correspondence), of a course and batch; and their number by village
DROP PROCEDURE IF EXISTS uspGetStudentLocations//
CREATE PROCEDURE uspGetStudentLocations(IN p_StateId INT, IN p_DistId INT, IN p_MandalId INT, IN p_VillId INT, IN p_AType VARCHAR(1), IN p_courseid INT, IN p_batch INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpLoc;
  CREATE TEMPORARY TABLE tmpLoc AS
    SELECT s.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName Branch, r.Batch, s.MobileNo,
      IF(IFNULL(p_AType, 'P') = 'P', s.PAStateId, s.ACStateId) StateId, IF(IFNULL(p_AType, 'P') = 'P', s.PADistrictId, s.ACDistrictId) DistId,
      IF(IFNULL(p_AType, 'P') = 'P', s.PAMandalId, s.ACMandalId) MandalId, IF(IFNULL(p_AType, 'P') = 'P', s.PAVillageId, s.ACVillageId) VillId
    FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    WHERE (p_courseid IS NULL OR r.CId = p_courseid) AND (p_batch IS NULL OR r.Batch = p_batch);
  DELETE FROM tmpLoc WHERE (p_StateId IS NOT NULL AND IFNULL(StateId, 0) <> p_StateId) OR (p_DistId IS NOT NULL AND IFNULL(DistId, 0) <> p_DistId)
    OR (p_MandalId IS NOT NULL AND IFNULL(MandalId, 0) <> p_MandalId) OR (p_VillId IS NOT NULL AND IFNULL(VillId, 0) <> p_VillId);
  SELECT t.*, ls.LocationName State, ld.LocationName District, lm.LocationName Mandal, lv.LocationName Village FROM tmpLoc t
    LEFT JOIN tblLocations ls ON ls.LocationId = t.StateId LEFT JOIN tblLocations ld ON ld.LocationId = t.DistId LEFT JOIN tblLocations lm ON lm.LocationId = t.MandalId
    LEFT JOIN tblLocations lv ON lv.LocationId = t.VillId ORDER BY t.RollNo;
  SELECT t.VillId, l.LocationName Village, COUNT(*) NoOfStudents FROM tmpLoc t LEFT JOIN tblLocations l ON l.LocationId = t.VillId GROUP BY t.VillId, l.LocationName ORDER BY l.LocationName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateLeaveTypes//
CREATE PROCEDURE uspInsertUpdateLeaveTypes(IN p_Mode CHAR(1), IN p_LId INT, IN p_LName VARCHAR(150), IN p_LSName VARCHAR(10), IN p_HODLimit INT, IN p_LType CHAR(1),
  IN p_IncPH CHAR(1), IN p_chkLE CHAR(1), IN p_ChkUpload CHAR(1))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblLeaveTypes WHERE LId = p_LId;
  ELSEIF p_Mode = 'I' THEN
    INSERT INTO tblLeaveTypes (LName, LSName, HODLimit, LType, IncPH, ChkLE, ChkUpload) VALUES (p_LName, p_LSName, IFNULL(p_HODLimit, 0), p_LType, p_IncPH, p_chkLE, p_ChkUpload);
  ELSE
    UPDATE tblLeaveTypes SET LName = p_LName, LSName = p_LSName, HODLimit = IFNULL(p_HODLimit, 0), LType = p_LType, IncPH = p_IncPH, ChkLE = p_chkLE, ChkUpload = p_ChkUpload
      WHERE LId = p_LId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLeaveTypes//
CREATE PROCEDURE uspGetLeaveTypes(IN p_LId INT)
BEGIN
  SELECT LId, LName, LSName, HODLimit, LType, IncPH, ChkLE, ChkUpload FROM tblLeaveTypes WHERE p_LId IS NULL OR LId = p_LId ORDER BY LName;
END//
-- mode I puts an internship in (its number comes back in SerialNo), U changes it and clears its students (the DAL writes them again), D removes it
DROP PROCEDURE IF EXISTS uspSaveInternship//
CREATE PROCEDURE uspSaveInternship(IN p_Mode CHAR(1), INOUT p_SerialNo INT, IN p_Title VARCHAR(100), IN p_Remarks VARCHAR(200), IN p_CourseId INT, IN p_BranchId INT,
  IN p_SemesterId INT, IN p_Batch INT, IN p_CompanyId INT)
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblInternships WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'I' THEN
    INSERT INTO tblInternships (Title, Remarks, CourseId, BranchId, SemesterId, Batch, CompanyId) VALUES (p_Title, p_Remarks, p_CourseId, p_BranchId, p_SemesterId, p_Batch, NULLIF(p_CompanyId, 0));
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblInternships SET Title = p_Title, Remarks = p_Remarks, CourseId = p_CourseId, BranchId = p_BranchId, SemesterId = p_SemesterId, Batch = p_Batch,
      CompanyId = NULLIF(p_CompanyId, 0) WHERE SerialNo = p_SerialNo;
    DELETE FROM tblInternshipDetails WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- the students of an internship (SerialNo), or of a class and batch with whether each is in one of the class's internships
DROP PROCEDURE IF EXISTS uspGetInternshipStudents//
CREATE PROCEDURE uspGetInternshipStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Batch INT, IN p_SerialNo INT)
BEGIN
  IF p_SerialNo IS NOT NULL THEN
    SELECT d.SerialNo, d.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, COALESCE(r.StudentName, a.StudentName) StudentName FROM tblInternshipDetails d
      LEFT JOIN tblRollNumbers r ON r.StudentId = d.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = d.StudentId WHERE d.SerialNo = p_SerialNo ORDER BY RollNo;
  ELSE
    SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId,
      (SELECT GROUP_CONCAT(i.Title SEPARATOR ', ') FROM tblInternshipDetails d JOIN tblInternships i ON i.SerialNo = d.SerialNo WHERE d.StudentId = r.StudentId AND i.SemesterId = p_SemesterId) Internships
    FROM tblRollNumbers r WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND (p_Batch IS NULL OR r.Batch = p_Batch) ORDER BY r.RollNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspSearchInternship//
CREATE PROCEDURE uspSearchInternship(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Batch INT, IN p_CompanyId INT, IN p_Title VARCHAR(20),
  IN p_SearchIncludeWithCourse TINYINT(1))
BEGIN
  SELECT i.SerialNo, i.Title, i.Remarks, i.CourseId, c.CourseName, i.BranchId, b.ShortName Branch, i.SemesterId, m.SemesterName, i.Batch, i.CompanyId, k.CompanyName,
    (SELECT COUNT(*) FROM tblInternshipDetails d WHERE d.SerialNo = i.SerialNo) NoOfStudents
  FROM tblInternships i JOIN tblCourses c ON c.CourseId = i.CourseId JOIN tblBranches b ON b.BranchId = i.BranchId JOIN tblSemesters m ON m.SemesterId = i.SemesterId
    LEFT JOIN tblCompanies k ON k.CompanyId = i.CompanyId
  WHERE (p_CompanyId IS NULL OR i.CompanyId = p_CompanyId) AND (IFNULL(p_Title, '') = '' OR i.Title LIKE CONCAT('%', p_Title, '%'))
    AND (IFNULL(p_SearchIncludeWithCourse, 0) = 0 OR ((p_CourseId IS NULL OR i.CourseId = p_CourseId) AND (p_BranchId IS NULL OR i.BranchId = p_BranchId)
      AND (p_SemesterId IS NULL OR i.SemesterId = p_SemesterId) AND (p_Batch IS NULL OR i.Batch = p_Batch)))
  ORDER BY i.SerialNo DESC;
END//
-- internships of a course's batch: the internships, and their students
DROP PROCEDURE IF EXISTS uspGetIntershipReport//
CREATE PROCEDURE uspGetIntershipReport(IN p_Batch INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_CompanyId INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpInt;
  CREATE TEMPORARY TABLE tmpInt AS SELECT SerialNo FROM tblInternships WHERE Batch = p_Batch AND CourseId = p_CourseId AND (p_BranchId IS NULL OR BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR SemesterId = p_SemesterId) AND (p_CompanyId IS NULL OR CompanyId = p_CompanyId);
  SELECT i.SerialNo, i.Title, i.Remarks, b.ShortName Branch, m.SemesterName, i.Batch, k.CompanyName FROM tblInternships i JOIN tmpInt t ON t.SerialNo = i.SerialNo
    JOIN tblBranches b ON b.BranchId = i.BranchId JOIN tblSemesters m ON m.SemesterId = i.SemesterId LEFT JOIN tblCompanies k ON k.CompanyId = i.CompanyId ORDER BY b.ShortName, m.SemesterNo, i.Title;
  SELECT d.SerialNo, d.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, COALESCE(r.StudentName, a.StudentName) StudentName FROM tblInternshipDetails d
    JOIN tblInternships i ON i.SerialNo = d.SerialNo AND i.SerialNo IN (SELECT SerialNo FROM tblInternships WHERE Batch = p_Batch AND CourseId = p_CourseId
      AND (p_BranchId IS NULL OR BranchId = p_BranchId) AND (p_SemesterId IS NULL OR SemesterId = p_SemesterId) AND (p_CompanyId IS NULL OR CompanyId = p_CompanyId))
    LEFT JOIN tblRollNumbers r ON r.StudentId = d.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = d.StudentId ORDER BY d.SerialNo, RollNo;
END//
-- a student's details and his internships (General.ShowStudentInternship reads the second table)
DROP PROCEDURE IF EXISTS uspGetStudentInternship//
CREATE PROCEDURE uspGetStudentInternship(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_S INT DEFAULT COALESCE((SELECT StudentId FROM tblRollNumbers WHERE RollNo = p_RollNo), (SELECT StudentId FROM tblRollNumbers_alumini WHERE RollNo = p_RollNo));
  SELECT s.StudentId, p_RollNo RollNo, s.FullName StudentName, c.CourseName, b.BranchName FROM tblStudents s JOIN tblCourses c ON c.CourseId = s.CourseId
    JOIN tblBranches b ON b.BranchId = s.BranchId WHERE s.StudentId = v_S;
  SELECT i.SerialNo, m.SemesterName, i.Title, k.CompanyName, i.Remarks FROM tblInternshipDetails d JOIN tblInternships i ON i.SerialNo = d.SerialNo
    JOIN tblSemesters m ON m.SemesterId = i.SemesterId LEFT JOIN tblCompanies k ON k.CompanyId = i.CompanyId WHERE d.StudentId = v_S ORDER BY m.SemesterNo, i.SerialNo;
END//
DELIMITER ;
