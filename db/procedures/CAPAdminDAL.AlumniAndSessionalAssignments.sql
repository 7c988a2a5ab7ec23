DELIMITER //
-- students absent on a date in the per-class attendance tables (of a course, or all): tmpAbsentees (RollNo, class, periods absent and their numbers)
DROP PROCEDURE IF EXISTS uspAbsentees//
CREATE PROCEDURE uspAbsentees(IN p_Date DATE, IN p_CourseId INT)
BEGIN
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_T VARCHAR(50);
  DECLARE v_B, v_S, v_K INT;
  DECLARE cur CURSOR FOR SELECT c.TableName, c.BranchId, c.SemesterId, c.SectionId FROM tblClassTables c JOIN information_schema.tables t
    ON t.table_schema = DATABASE() AND t.table_name = LOWER(CONCAT(c.TableName, '_attendance')) WHERE p_CourseId IS NULL OR c.CourseId = p_CourseId;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  DECLARE CONTINUE HANDLER FOR 1146 BEGIN END;
  DROP TEMPORARY TABLE IF EXISTS tmpAbsentees;
  CREATE TEMPORARY TABLE tmpAbsentees (RollNo VARCHAR(15), BranchId INT, SemesterId INT, SectionId INT, AbsentPeriods INT, Periods VARCHAR(30));
  IF p_Date IS NULL THEN SET v_Done = 1; END IF;
  OPEN cur;
  l: LOOP
    FETCH cur INTO v_T, v_B, v_S, v_K;
    IF v_Done = 1 THEN LEAVE l; END IF;
    CALL uspExecSql(CONCAT('INSERT INTO tmpAbsentees SELECT RollNo, ', v_B, ', ', v_S, ', ', v_K, ', (Period1<=>''A'')+(Period2<=>''A'')+(Period3<=>''A'')+(Period4<=>''A'')',
      '+(Period5<=>''A'')+(Period6<=>''A'')+(Period7<=>''A'')+(Period8<=>''A'')+(Period9<=>''A'')+(Period10<=>''A''), CONCAT_WS('','', IF(Period1=''A'',1,NULL), IF(Period2=''A'',2,NULL),',
      ' IF(Period3=''A'',3,NULL), IF(Period4=''A'',4,NULL), IF(Period5=''A'',5,NULL), IF(Period6=''A'',6,NULL), IF(Period7=''A'',7,NULL), IF(Period8=''A'',8,NULL),',
      ' IF(Period9=''A'',9,NULL), IF(Period10=''A'',10,NULL)) FROM ', v_T, '_Attendance WHERE DOAttendance = ''', p_Date, ''''));
  END LOOP;
  CLOSE cur;
  DELETE FROM tmpAbsentees WHERE IFNULL(AbsentPeriods, 0) = 0;
END//
DROP PROCEDURE IF EXISTS uspgetdayabsentees_cumulative//
CREATE PROCEDURE uspgetdayabsentees_cumulative(IN p_strdate VARCHAR(30), IN p_noofabsentfperiods INT, IN p_courseid INT)
BEGIN
  CALL uspAbsentees(fnToDate(p_strdate), p_courseid);
  SELECT a.RollNo, r.StudentName, c.CourseName Course, b.ShortName Branch, m.SemesterName Semester, k.SectionName Section, a.AbsentPeriods, a.Periods,
    s.MobileNo, s.FatherMobileNo
  FROM tmpAbsentees a JOIN tblRollNumbers r ON r.RollNo = a.RollNo JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = a.BranchId
    JOIN tblCourses c ON c.CourseId = b.CourseId JOIN tblSemesters m ON m.SemesterId = a.SemesterId LEFT JOIN tblSections k ON k.SectionId = a.SectionId
  WHERE a.AbsentPeriods >= IFNULL(p_noofabsentfperiods, 1) ORDER BY c.CourseName, b.ShortName, a.SemesterId, a.SectionId, a.RollNo;
END//
-- a faculty's classes (subjects assigned) and the absentees of those classes on a date
DROP PROCEDURE IF EXISTS uspgetfacultydashboarddata//
CREATE PROCEDURE uspgetfacultydashboarddata(IN p_employeeid INT, IN p_doa VARCHAR(30))
BEGIN
  SELECT f.SubjectId, j.SubjectCode, j.SubjectName, f.BranchId, b.ShortName Branch, f.SemesterId, m.SemesterName Semester, f.SectionName SectionId, k.SectionName Section
  FROM tblFacultyAssignments f JOIN tblSubjects j ON j.SubjectId = f.SubjectId JOIN tblBranches b ON b.BranchId = f.BranchId JOIN tblSemesters m ON m.SemesterId = f.SemesterId
    LEFT JOIN tblSections k ON k.SectionId = f.SectionName WHERE f.EmployeeId = p_employeeid ORDER BY b.ShortName, f.SemesterId, f.SectionName;
  CALL uspAbsentees(IFNULL(fnToDate(p_doa), CURDATE()), NULL);
  SELECT a.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester, k.SectionName Section, a.AbsentPeriods, a.Periods
  FROM tmpAbsentees a JOIN tblRollNumbers r ON r.RollNo = a.RollNo JOIN tblBranches b ON b.BranchId = a.BranchId JOIN tblSemesters m ON m.SemesterId = a.SemesterId
    LEFT JOIN tblSections k ON k.SectionId = a.SectionId
  WHERE EXISTS (SELECT 1 FROM tblFacultyAssignments f WHERE f.EmployeeId = p_employeeid AND f.BranchId = a.BranchId AND f.SemesterId = a.SemesterId AND f.SectionName = a.SectionId)
  ORDER BY b.ShortName, a.SemesterId, a.SectionId, a.RollNo;
END//
-- a department (the HOD's own when not given): strength of its classes, its staff, leave requests waiting
DROP PROCEDURE IF EXISTS uspgethoddashboard//
CREATE PROCEDURE uspgethoddashboard(IN p_employeeid INT, IN p_departmentid INT)
BEGIN
  DECLARE v_D INT DEFAULT IFNULL(p_departmentid, (SELECT DepartmentId FROM tblEmployees WHERE EmployeeId = p_employeeid));
  SELECT b.BranchId, b.ShortName Branch, m.SemesterId, m.SemesterName Semester, COUNT(*) Strength
  FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
  WHERE b.DepartmentId = v_D GROUP BY b.BranchId, b.ShortName, m.SemesterId, m.SemesterName ORDER BY b.ShortName, m.SemesterId;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, g.Designation FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
  WHERE e.DepartmentId = v_D AND e.Status = 'P' ORDER BY e.EmployeeName;
  SELECT l.SlNo, e.EmployeeName, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate, l.Reason, l.Status
  FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId WHERE e.DepartmentId = v_D AND l.Status = 'Pending' ORDER BY l.FromDate;
END//
-- students of a class absent in a period on a date
DROP PROCEDURE IF EXISTS uspGetAbsentStudents//
CREATE PROCEDURE uspGetAbsentStudents(IN p_Date VARCHAR(30), IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Period INT, IN p_Section INT)
BEGIN
  CALL uspAbsentees(fnToDate(p_Date), p_CourseId);
  SELECT a.RollNo, r.StudentName, s.MobileNo, s.FatherMobileNo, a.AbsentPeriods
  FROM tmpAbsentees a JOIN tblRollNumbers r ON r.RollNo = a.RollNo JOIN tblStudents s ON s.StudentId = r.StudentId
  WHERE a.BranchId = p_BranchId AND a.SemesterId = p_SemesterId AND a.SectionId = IF(IFNULL(p_Section, 0) = 0, 1, p_Section)
    AND (IFNULL(p_Period, 0) = 0 OR FIND_IN_SET(p_Period, a.Periods) > 0) ORDER BY a.RollNo;
END//
-- the attachment of an assignment (Type A: a subject's sessional assignment; R: a student's response) to name its file
DROP PROCEDURE IF EXISTS uspGetStudentsAssigmentsAttachments//
CREATE PROCEDURE uspGetStudentsAssigmentsAttachments(IN p_Number INT, IN p_Type VARCHAR(2))
BEGIN
  IF p_Type = 'R' THEN
    SELECT RNumber Number, Attachments, CONCAT('resp_', RNumber, IFNULL(Attachments, '')) FileName FROM tblStudentAssignmentResponses WHERE RNumber = p_Number;
  ELSE
    SELECT Id Number, Attachments, CONCAT('Assig_', Id, IFNULL(Attachments, '')) FileName FROM tblSubjectInternalAssignments WHERE Id = p_Number;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetcertificatesbycourse//
CREATE PROCEDURE uspgetcertificatesbycourse(IN p_Courseid INT)
BEGIN
  SELECT w.CourseId, c.CId, c.CName, c.CType FROM tblCoursesWithCertificates w JOIN tblCertificates c ON c.CId = w.CId WHERE w.CourseId = p_Courseid ORDER BY c.CName;
END//
DROP PROCEDURE IF EXISTS USPDeleteCertificatesWithCourses//
CREATE PROCEDURE USPDeleteCertificatesWithCourses(IN p_Courseid INT)
BEGIN
  DELETE FROM tblCoursesWithCertificates WHERE CourseId = p_Courseid;
END//
DROP PROCEDURE IF EXISTS USPInsertUpdateResourceTypes//
CREATE PROCEDURE USPInsertUpdateResourceTypes(IN p_ResourceId INT, IN p_ResourceTypeName VARCHAR(30))
BEGIN
  IF IFNULL(p_ResourceId, 0) = 0 THEN INSERT INTO tblResourceTypes (ResourceType) VALUES (p_ResourceTypeName);
  ELSE UPDATE tblResourceTypes SET ResourceType = p_ResourceTypeName WHERE ResourceTypeId = p_ResourceId; END IF;
END//
DROP PROCEDURE IF EXISTS USPDeleteResourceType//
CREATE PROCEDURE USPDeleteResourceType(IN p_ResourceTypeid INT)
BEGIN
  DELETE FROM tblResourceTypes WHERE ResourceTypeId = p_ResourceTypeid;
END//
-- a student (on the rolls or passed out), the certificates his course asks for with what he handed in, and the originals given back / taken again
DROP PROCEDURE IF EXISTS USPGetCertficatesByRollnumbers//
CREATE PROCEDURE USPGetCertficatesByRollnumbers(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_S INT DEFAULT COALESCE((SELECT StudentId FROM tblRollNumbers WHERE RollNo = p_RollNo), (SELECT StudentId FROM tblRollNumbers_alumini WHERE RollNo = p_RollNo));
  DECLARE v_C INT DEFAULT (SELECT CourseId FROM tblStudents WHERE StudentId = v_S);
  SELECT s.StudentId, p_RollNo RollNo, s.FullName StudentName, s.CourseId, c.CourseName, b.BranchName, s.FatherName
    FROM tblStudents s JOIN tblCourses c ON c.CourseId = s.CourseId JOIN tblBranches b ON b.BranchId = s.BranchId WHERE s.StudentId = v_S;
  SELECT c.CId, c.CName, l.OriginalZerox, l.DOS, IF(l.CId IS NULL, 0, 1) Submitted
    FROM tblCertificates c LEFT JOIN tblCheckList l ON l.CId = c.CId AND l.StudentId = v_S
    WHERE c.CId IN (SELECT CId FROM tblCoursesWithCertificates WHERE CourseId = v_C) OR l.CId IS NOT NULL ORDER BY c.CName;
  SELECT t.SerialNo, t.CId, c.CName, t.TransactionType, t.TransactionDate, t.Remarks FROM tblCheckListOriginalsTransactions t JOIN tblCertificates c ON c.CId = t.CId
    WHERE t.StudentId = v_S ORDER BY t.SerialNo;
END//
-- the SMS gateway's user id, sender id and password (mode I sets them on row rowid; S shows them)
DROP PROCEDURE IF EXISTS uspupdatesmslogindetils//
CREATE PROCEDURE uspupdatesmslogindetils(IN p_mode CHAR(1), IN p_rowid INT, IN p_userid VARCHAR(10), IN p_senderid VARCHAR(10), IN p_password VARCHAR(10))
BEGIN
  IF p_mode = 'I' THEN
    UPDATE tblSMSLoginDetails SET uidparamvalue = p_userid, sidparamvalue = p_senderid, pwdparamvalue = p_password WHERE Id = IFNULL(p_rowid, 1);
    IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM tblSMSLoginDetails WHERE Id = IFNULL(p_rowid, 1)) THEN
      INSERT INTO tblSMSLoginDetails (Id, smsurl, uidparamvalue, sidparamvalue, pwdparamvalue) VALUES (IFNULL(p_rowid, 1), '', p_userid, p_senderid, p_password);
    END IF;
  ELSE
    SELECT Id rowid, uidparamvalue userid, sidparamvalue senderid, pwdparamvalue password, smsurl FROM tblSMSLoginDetails ORDER BY Id;
  END IF;
END//
-- a batch's students who took (taken 1) or did not take (0) their transfer certificate
DROP PROCEDURE IF EXISTS uspgettctakenandnottekenstudents//
CREATE PROCEDURE uspgettctakenandnottekenstudents(IN p_courseid INT, IN p_branchid INT, IN p_batch INT, IN p_taken TINYINT(1), IN p_byAlltradisid INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, r.Batch, t.TCNo, DATE_FORMAT(t.TCDate, '%d-%b-%Y') TCDate, DATE_FORMAT(t.IssuedDate, '%d-%b-%Y') IssuedDate
  FROM (SELECT StudentId, RollNo, StudentName, BranchId, Batch, CId FROM tblRollNumbers UNION ALL SELECT StudentId, RollNo, StudentName, BranchId, Batch, CId FROM tblRollNumbers_alumini) r
    JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblTCDetails t ON t.StudentId = r.StudentId
  WHERE r.Batch = p_batch AND (p_courseid IS NULL OR r.CId = p_courseid) AND (p_branchid IS NULL OR r.BranchId = p_branchid)
    AND (t.StudentId IS NOT NULL) = (IFNULL(p_taken, 1) = 1) ORDER BY b.ShortName, r.RollNo;
END//
-- units and periods each subject of the classes covered (tblUnitsCovered) between dates
DROP PROCEDURE IF EXISTS uspgetsyllabuscoverage//
CREATE PROCEDURE uspgetsyllabuscoverage(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_sectionid INT, IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  SELECT j.SubjectId, j.SubjectCode, j.SubjectName, b.ShortName Branch, m.SemesterName Semester, u.SectionId, e.EmployeeName, j.NoOfUnits, MAX(u.UnitNo) UnitsCovered,
    COUNT(*) PeriodsEngaged, DATE_FORMAT(MAX(u.CoveredDate), '%d-%b-%Y') LastCoveredOn
  FROM tblUnitsCovered u JOIN tblSubjects j ON j.SubjectId = u.SubjectId JOIN tblBranches b ON b.BranchId = j.BranchId JOIN tblSemesters m ON m.SemesterId = j.SemesterId
    LEFT JOIN tblEmployees e ON e.EmployeeId = u.EmployeeId
  WHERE (p_courseid IS NULL OR j.CourseId = p_courseid) AND (p_branchid IS NULL OR j.BranchId = p_branchid) AND (p_semesterid IS NULL OR j.SemesterId = p_semesterid)
    AND (p_sectionid IS NULL OR u.SectionId = p_sectionid) AND (p_fromdate IS NULL OR u.CoveredDate BETWEEN fnToDate(p_fromdate) AND fnToDate(p_todate))
  GROUP BY j.SubjectId, j.SubjectCode, j.SubjectName, b.ShortName, m.SemesterName, u.SectionId, e.EmployeeName, j.NoOfUnits ORDER BY b.ShortName, m.SemesterName, u.SectionId, j.SubjectCode;
END//
-- the names alumni histories pick from (MasterType C company, D designation, H higher course, L college, P place)
DROP PROCEDURE IF EXISTS uspgetalumnihistorymasters//
CREATE PROCEDURE uspgetalumnihistorymasters()
BEGIN
  SELECT MasterId, MasterType, MasterName FROM tblAlumniMasters ORDER BY MasterType, MasterName;
END//
DROP FUNCTION IF EXISTS ufnAlumniMaster//
CREATE FUNCTION ufnAlumniMaster(p_Id INT, p_Type CHAR(1), p_Name VARCHAR(100)) RETURNS INT MODIFIES SQL DATA
BEGIN
  IF IFNULL(p_Id, 0) > 0 THEN RETURN p_Id; END IF;
  IF IFNULL(TRIM(p_Name), '') = '' THEN RETURN NULL; END IF;
  INSERT IGNORE INTO tblAlumniMasters (MasterType, MasterName) VALUES (p_Type, TRIM(p_Name));
  RETURN (SELECT MasterId FROM tblAlumniMasters WHERE MasterType = p_Type AND MasterName = TRIM(p_Name));
END//
DROP PROCEDURE IF EXISTS uspAlumniRows//
CREATE PROCEDURE uspAlumniRows()
BEGIN
  SELECT h.SerialNo, h.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName Branch, r.Batch, h.PresentStatus,
    IF(h.PresentStatus = 'W', 'Working', 'Studying') Status, h.CompanyId, mc.MasterName CompanyName, h.DesignationId, md.MasterName Designation, h.Experience, h.Package,
    h.AlmCourseId, mh.MasterName HigherCourse, h.CollegeId, ml.MasterName CollegeName, h.LocationId, mp.MasterName LocationName, DATE_FORMAT(h.JoinDate, '%d-%b-%Y') JoinDate
  FROM tmpAlumni h JOIN tmpRolls r ON r.StudentId = h.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblAlumniMasters mc ON mc.MasterId = h.CompanyId LEFT JOIN tblAlumniMasters md ON md.MasterId = h.DesignationId
    LEFT JOIN tblAlumniMasters mh ON mh.MasterId = h.AlmCourseId LEFT JOIN tblAlumniMasters ml ON ml.MasterId = h.CollegeId LEFT JOIN tblAlumniMasters mp ON mp.MasterId = h.LocationId
  ORDER BY r.RollNo, h.JoinDate DESC, h.SerialNo DESC;
END//
DROP PROCEDURE IF EXISTS uspAlumniRolls//
CREATE PROCEDURE uspAlumniRolls()
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpRolls;
  CREATE TEMPORARY TABLE tmpRolls AS SELECT StudentId, RollNo, StudentName, BranchId, Batch, CId FROM tblRollNumbers_alumini
    UNION SELECT StudentId, RollNo, StudentName, BranchId, Batch, CId FROM tblRollNumbers WHERE StudentId NOT IN (SELECT StudentId FROM tblRollNumbers_alumini);
END//
-- a student's details and what he has done since (latest first)
DROP PROCEDURE IF EXISTS uspgetstudentalumnihistory//
CREATE PROCEDURE uspgetstudentalumnihistory(IN p_rollno VARCHAR(15))
BEGIN
  CALL uspAlumniRolls();
  SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.BranchName, r.Batch, s.MobileNo, s.MailId
    FROM tmpRolls r JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblStudents s ON s.StudentId = r.StudentId WHERE r.RollNo = p_rollno;
  DROP TEMPORARY TABLE IF EXISTS tmpAlumni;
  CREATE TEMPORARY TABLE tmpAlumni AS SELECT h.* FROM tblAlumniHistory h JOIN tmpRolls r ON r.StudentId = h.StudentId WHERE r.RollNo = p_rollno;
  CALL uspAlumniRows();
END//
-- alumni working (W: by company, experience and package ranges) or studying (S: by higher course and college), of a course, batch, branch, place
DROP PROCEDURE IF EXISTS uspgetalumnihistory//
CREATE PROCEDURE uspgetalumnihistory(IN p_presentstatus CHAR(1), IN p_courseid INT, IN p_batch INT, IN p_branchid INT, IN p_locationid INT, IN p_companyid INT,
  IN p_startexperience DOUBLE, IN p_endexperience DOUBLE, IN p_startsalary DOUBLE, IN p_endsalary DOUBLE, IN p_almcourseid INT, IN p_collegeid INT)
BEGIN
  CALL uspAlumniRolls();
  DROP TEMPORARY TABLE IF EXISTS tmpAlumni;
  CREATE TEMPORARY TABLE tmpAlumni AS SELECT h.* FROM tblAlumniHistory h JOIN tmpRolls r ON r.StudentId = h.StudentId
  WHERE h.SerialNo = (SELECT x.SerialNo FROM tblAlumniHistory x WHERE x.StudentId = h.StudentId ORDER BY x.JoinDate DESC, x.SerialNo DESC LIMIT 1)
    AND h.PresentStatus = p_presentstatus AND (p_courseid IS NULL OR r.CId = p_courseid) AND (p_batch IS NULL OR r.Batch = p_batch)
    AND (p_branchid IS NULL OR r.BranchId = p_branchid) AND (IFNULL(p_locationid, 0) = 0 OR h.LocationId = p_locationid)
    AND (IFNULL(p_companyid, 0) = 0 OR h.CompanyId = p_companyid) AND (IFNULL(p_almcourseid, 0) = 0 OR h.AlmCourseId = p_almcourseid)
    AND (IFNULL(p_collegeid, 0) = 0 OR h.CollegeId = p_collegeid)
    AND (IFNULL(p_endexperience, 0) = 0 OR IFNULL(h.Experience, 0) BETWEEN IFNULL(p_startexperience, 0) AND p_endexperience)
    AND (IFNULL(p_endsalary, 0) = 0 OR IFNULL(h.Package, 0) BETWEEN IFNULL(p_startsalary, 0) AND p_endsalary);
  CALL uspAlumniRows();
END//
-- mode I/U puts in or changes a history (a name given with id 0 is added to the masters); D removes it
DROP PROCEDURE IF EXISTS uspinsertupdatealumnihistory//
CREATE PROCEDURE uspinsertupdatealumnihistory(IN p_mode CHAR(1), IN p_serialno INT, IN p_studentid INT, IN p_presentstatus CHAR(1), IN p_companyid INT, IN p_companyname VARCHAR(100),
  IN p_designationid INT, IN p_designation VARCHAR(50), IN p_experience DOUBLE, IN p_package DOUBLE, IN p_courseid INT, IN p_coursename VARCHAR(50), IN p_collegeid INT,
  IN p_collegename VARCHAR(100), IN p_locationid INT, IN p_locationname VARCHAR(100), IN p_joindate VARCHAR(30), IN p_userid INT)
BEGIN
  DECLARE v_Co, v_De, v_Hc, v_Cl, v_Lo INT;
  IF p_mode = 'D' THEN DELETE FROM tblAlumniHistory WHERE SerialNo = p_serialno;
  ELSE
    IF p_presentstatus = 'W' THEN SET v_Co = ufnAlumniMaster(p_companyid, 'C', p_companyname), v_De = ufnAlumniMaster(p_designationid, 'D', p_designation);
    ELSE SET v_Hc = ufnAlumniMaster(p_courseid, 'H', p_coursename), v_Cl = ufnAlumniMaster(p_collegeid, 'L', p_collegename); END IF;
    SET v_Lo = ufnAlumniMaster(p_locationid, 'P', p_locationname);
    IF p_mode = 'I' THEN
      INSERT INTO tblAlumniHistory (StudentId, PresentStatus, CompanyId, DesignationId, Experience, Package, AlmCourseId, CollegeId, LocationId, JoinDate, UserId)
        VALUES (p_studentid, p_presentstatus, v_Co, v_De, p_experience, p_package, v_Hc, v_Cl, v_Lo, fnToDate(p_joindate), p_userid);
    ELSE
      UPDATE tblAlumniHistory SET PresentStatus = p_presentstatus, CompanyId = v_Co, DesignationId = v_De, Experience = p_experience, Package = p_package, AlmCourseId = v_Hc,
        CollegeId = v_Cl, LocationId = v_Lo, JoinDate = fnToDate(p_joindate), UserId = p_userid WHERE SerialNo = p_serialno;
    END IF;
  END IF;
END//
-- days of holidays between two dates
DROP PROCEDURE IF EXISTS uspgetnoofholidays//
CREATE PROCEDURE uspgetnoofholidays(IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30), INOUT p_noofdays INT)
BEGIN
  DECLARE v_F DATE DEFAULT fnToDate(p_fromdate);
  DECLARE v_T DATE DEFAULT fnToDate(p_todate);
  SELECT IFNULL(SUM(GREATEST(0, DATEDIFF(LEAST(v_T, DATE_ADD(HolidayDate, INTERVAL NoOfDays - 1 DAY)), GREATEST(v_F, HolidayDate)) + 1)), 0) INTO p_noofdays
    FROM tblHolidays WHERE HolidayDate <= v_T AND DATE_ADD(HolidayDate, INTERVAL NoOfDays - 1 DAY) >= v_F;
END//
DROP PROCEDURE IF EXISTS uspgetsubjectinternalassignments//
CREATE PROCEDURE uspgetsubjectinternalassignments(IN p_subjectid INT, IN p_internalid INT, IN p_sectionid INT)
BEGIN
  SELECT a.Id, a.Id ANumber, a.Assignment, DATE_FORMAT(a.DueDate, '%d-%b-%Y') DueDate, a.Attachments, a.FacultyId, e.EmployeeName FacultyName,
    DATE_FORMAT(a.PostedDate, '%d-%b-%Y') PostedDate, (SELECT COUNT(*) FROM tblStudentsAssignmentsDetails d WHERE d.ANumber = a.Id) NoOfStudents
  FROM tblSubjectInternalAssignments a LEFT JOIN tblEmployees e ON e.EmployeeId = a.FacultyId
  WHERE a.SubjectId = p_subjectid AND a.InternalId = p_internalid AND a.SectionId = IFNULL(p_sectionid, 1) ORDER BY a.Id;
  SELECT r.StudentId, r.RollNo, r.StudentName FROM tblRollNumbers r JOIN tblSubjects j ON j.BranchId = r.BranchId AND j.SemesterId = r.SemesterId
  WHERE j.SubjectId = p_subjectid AND r.SectionId = IFNULL(p_sectionid, 1) ORDER BY r.RollNo;
END//
-- mode I gives the new assignment's number in id; D removes it with its students
DROP PROCEDURE IF EXISTS uspsavesubjectinternalassignment//
CREATE PROCEDURE uspsavesubjectinternalassignment(IN p_mode CHAR(1), INOUT p_id INT, IN p_assignment VARCHAR(500), IN p_facultyid INT, IN p_subjectid INT, IN p_duedate VARCHAR(30),
  IN p_internalid INT, IN p_attachments VARCHAR(200), IN p_sectionid INT)
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblSubjectInternalAssignments WHERE Id = p_id;
  ELSEIF p_mode = 'I' THEN
    INSERT INTO tblSubjectInternalAssignments (SubjectId, FacultyId, InternalId, SectionId, Assignment, DueDate, Attachments)
      VALUES (p_subjectid, p_facultyid, p_internalid, IFNULL(p_sectionid, 1), p_assignment, fnToDate(p_duedate), NULLIF(p_attachments, ''));
    SET p_id = LAST_INSERT_ID();
  ELSE
    UPDATE tblSubjectInternalAssignments SET Assignment = p_assignment, DueDate = fnToDate(p_duedate), Attachments = IFNULL(NULLIF(p_attachments, ''), Attachments) WHERE Id = p_id;
    DELETE FROM tblStudentsAssignmentsDetails WHERE ANumber = p_id;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetsubjectassignmentdetails//
CREATE PROCEDURE uspgetsubjectassignmentdetails(IN p_anumber INT)
BEGIN
  SELECT d.ANumber, d.StudentId, r.RollNo, r.StudentName, d.Marks, d.Remarks FROM tblStudentsAssignmentsDetails d JOIN tblRollNumbers r ON r.StudentId = d.StudentId
  WHERE d.ANumber = p_anumber ORDER BY r.RollNo;
END//
-- a subject's class students with their marks of an internal exam (tablename: the class's marks table's base name)
DROP PROCEDURE IF EXISTS uspgetsessionalmarks//
CREATE PROCEDURE uspgetsessionalmarks(IN p_subjectid INT, IN p_section INT, IN p_sessionalid INT, INOUT p_tablename VARCHAR(50))
BEGIN
  DECLARE v_B, v_S INT;
  SELECT BranchId, SemesterId INTO v_B, v_S FROM tblSubjects WHERE SubjectId = p_subjectid;
  SET p_tablename = (SELECT TableName FROM tblClassTables WHERE BranchId = v_B AND SemesterId = v_S AND SectionId = IFNULL(NULLIF(p_section, 0), 1) ORDER BY AcadamicYear DESC LIMIT 1);
  DROP TEMPORARY TABLE IF EXISTS tmpSessionalMarks;
  CREATE TEMPORARY TABLE tmpSessionalMarks (RollNo VARCHAR(15) PRIMARY KEY, Marks DOUBLE);
  IF p_tablename IS NOT NULL AND EXISTS (SELECT 1 FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = LOWER(CONCAT(p_tablename, '_marks'))) THEN
    CALL uspExecSql(CONCAT('INSERT INTO tmpSessionalMarks SELECT RollNo, Marks FROM ', p_tablename, '_Marks WHERE SubjectId = ', p_subjectid, ' AND ExamId = ', IFNULL(p_sessionalid, 0)));
  END IF;
  SELECT r.StudentId, r.RollNo, r.StudentName, m.Marks FROM tblRollNumbers r LEFT JOIN tmpSessionalMarks m ON m.RollNo = r.RollNo
  WHERE r.BranchId = v_B AND r.SemesterId = v_S AND r.SectionId = IFNULL(NULLIF(p_section, 0), 1) ORDER BY r.RollNo;
END//
DELIMITER ;
