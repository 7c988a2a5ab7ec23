DELIMITER //
-- a class's students with their counsellor, when it is this staff member
DROP PROCEDURE IF EXISTS uspGetStudentsWithCounsStaffAssigned//
CREATE PROCEDURE uspGetStudentsWithCounsStaffAssigned(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_StaffId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, c.StaffId FROM tblRollNumbers r JOIN tblStudentCounselling c ON c.StudentId = r.StudentId
  WHERE r.CId = p_CourseId AND (p_BranchId IS NULL OR r.BranchId = p_BranchId) AND r.SemesterId = p_SemesterId AND (p_SectionId IS NULL OR r.SectionId = p_SectionId)
    AND c.StaffId = p_StaffId ORDER BY r.RollNo;
END//
DROP PROCEDURE IF EXISTS uspsavespecialization//
CREATE PROCEDURE uspsavespecialization(IN p_mode CHAR(1), IN p_serialno INT, IN p_specialization VARCHAR(50))
BEGIN
  IF p_mode = 'I' THEN INSERT INTO tblSpecializations (Specialization) VALUES (p_specialization);
  ELSEIF p_mode = 'U' THEN UPDATE tblSpecializations SET Specialization = p_specialization WHERE SerialNo = p_serialno;
  ELSEIF p_mode = 'D' THEN DELETE FROM tblSpecializations WHERE SerialNo = p_serialno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetspecializations//
CREATE PROCEDURE uspgetspecializations()
BEGIN
  SELECT SerialNo, Specialization FROM tblSpecializations ORDER BY Specialization;
END//
-- classes others asked me to take, not yet accepted
DROP PROCEDURE IF EXISTS uspShowSubstituteRequests//
CREATE PROCEDURE uspShowSubstituteRequests(IN p_EID INT)
BEGIN
  SELECT q.ID Id, DATE_FORMAT(q.ClassDate, '%d-%b-%Y') ClassDate, q.Period, q.SubjectId, s.SubjectName, b.ShortName Branch, m.SemesterName, q.SectionId,
    e.EmployeeCode, e.EmployeeName RequestedBy FROM tblSubstituteFaculty q JOIN tblEmployees e ON e.EmployeeId = q.RequestedBy LEFT JOIN tblSubjects s ON s.SubjectId = q.SubjectId
    LEFT JOIN tblBranches b ON b.BranchId = s.BranchId LEFT JOIN tblSemesters m ON m.SemesterId = s.SemesterId
    WHERE q.EmployeeId = p_EID AND q.Status = 'P' ORDER BY q.ClassDate, q.Period;
END//
DROP PROCEDURE IF EXISTS uspAcceptRequest//
CREATE PROCEDURE uspAcceptRequest(IN p_ID INT, IN p_SubjectId INT)
BEGIN
  UPDATE tblSubstituteFaculty SET Status = 'A', SubstituteSubjectId = NULLIF(p_SubjectId, 0) WHERE ID = p_ID;
END//
DROP PROCEDURE IF EXISTS uspShowEmployeeLeaves//
CREATE PROCEDURE uspShowEmployeeLeaves(IN p_EID INT, IN p_fromdate DATETIME, IN p_todate DATETIME)
BEGIN
  SELECT l.SlNo, l.LeaveId, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate, l.FN, l.AN, l.Reason, l.Status, l.HODRemarks,
    l.PrincipalRemarks, l.Attachments, DATE_FORMAT(l.AppliedOn, '%d-%b-%Y') AppliedOn FROM tblLeaveRequests l
    WHERE l.EmployeeId = p_EID AND (p_fromdate IS NULL OR l.ToDate >= DATE(p_fromdate)) AND (p_todate IS NULL OR l.FromDate <= DATE(p_todate)) ORDER BY l.FromDate DESC;
END//
-- a leave request (T0) and the classes its faculty asked others to take in it (T1)
DROP PROCEDURE IF EXISTS uspGetClassAdjustments//
CREATE PROCEDURE uspGetClassAdjustments(IN p_Slno INT)
BEGIN
  SELECT l.SlNo, e.EmployeeCode, e.EmployeeName, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate, l.Reason, l.Status
    FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId WHERE l.SlNo = p_Slno;
  SELECT q.ID Id, DATE_FORMAT(q.ClassDate, '%d-%b-%Y') ClassDate, q.Period, s.SubjectName, q.SectionId, e.EmployeeCode, e.EmployeeName Substitute,
    CASE q.Status WHEN 'A' THEN 'Accepted' ELSE 'Pending' END Status
    FROM tblLeaveRequests l JOIN tblSubstituteFaculty q ON q.LeaveSlno = l.SlNo OR (q.LeaveSlno IS NULL AND q.RequestedBy = l.EmployeeId AND q.ClassDate BETWEEN l.FromDate AND l.ToDate)
    JOIN tblEmployees e ON e.EmployeeId = q.EmployeeId LEFT JOIN tblSubjects s ON s.SubjectId = q.SubjectId WHERE l.SlNo = p_Slno ORDER BY q.ClassDate, q.Period;
END//
-- a HOD's remarks and decision on leave requests (LIDs a comma list; Status one for all, or a comma list matching LIDs)
DROP PROCEDURE IF EXISTS uspSaveHODRemarks//
CREATE PROCEDURE uspSaveHODRemarks(IN p_EID INT, IN p_LIDs VARCHAR(100), IN p_Remarks VARCHAR(500), IN p_Status VARCHAR(100))
BEGIN
  CALL uspSaveHODComments(p_LIDs, p_Remarks, p_Status, 'H');
END//
-- my classes (timetable periods) between two dates, forenoon (FN, periods 1-4) and/or afternoon (AN, 5 on)
DROP PROCEDURE IF EXISTS uspGetClasses//
CREATE PROCEDURE uspGetClasses(IN p_EID INT, IN p_FDate VARCHAR(11), IN p_TDate VARCHAR(11), IN p_FN CHAR(1), IN p_AN CHAR(1))
BEGIN
  DECLARE v_F DATE DEFAULT ufnPageDate(p_FDate);
  DECLARE v_T DATE DEFAULT IFNULL(ufnPageDate(p_TDate), ufnPageDate(p_FDate));
  WITH RECURSIVE days (D) AS (SELECT v_F UNION ALL SELECT D + INTERVAL 1 DAY FROM days WHERE D < v_T AND D < v_F + INTERVAL 60 DAY)
  SELECT DATE_FORMAT(x.D, '%d-%b-%Y') ClassDate, d.Period, d.SubjectId, s.SubjectName, s.ShortForm, b.ShortName Branch, m.SemesterName, t.SectionId, t.BranchId, t.SemesterId
    FROM days x JOIN tblTimeTableDetails d ON d.DayId = WEEKDAY(x.D) + 1 JOIN tblTimeTable t ON t.SelectionId = d.SelectionId
    JOIN tblFacultyAssignments f ON f.SubjectId = d.SubjectId AND f.SectionName = t.SectionId AND f.EmployeeId = p_EID
    JOIN tblSubjects s ON s.SubjectId = d.SubjectId JOIN tblBranches b ON b.BranchId = t.BranchId JOIN tblSemesters m ON m.SemesterId = t.SemesterId
    WHERE t.SelectionId = ufnTimeTableId(t.BranchId, t.SemesterId, t.SectionId, x.D)
      AND ((p_FN IS NULL AND p_AN IS NULL) OR (p_FN IS NOT NULL AND d.Period <= 4) OR (p_AN IS NOT NULL AND d.Period > 4))
    ORDER BY x.D, d.Period;
END//
DROP PROCEDURE IF EXISTS uspGetDeptStaff//
CREATE PROCEDURE uspGetDeptStaff(IN p_DeptId INT)
BEGIN
  SELECT EmployeeId, EmployeeCode, EmployeeName FROM tblEmployees WHERE Status <> 'R' AND DepartmentId = p_DeptId ORDER BY EmployeeName;
END//
-- classes a faculty asks others to take: Employees, Periods, Subjects, sections (and Dates) comma lists matched by position
DROP PROCEDURE IF EXISTS uspSaveSubstituteRequest//
CREATE PROCEDURE uspSaveSubstituteRequest(IN p_Employees VARCHAR(100), IN p_Periods VARCHAR(100), IN p_Subjects VARCHAR(100), IN p_Date VARCHAR(11),
  IN p_Dates VARCHAR(300), IN p_EID INT, IN p_sections VARCHAR(100))
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT IF(IFNULL(TRIM(p_Employees), '') = '', 0, LENGTH(p_Employees) - LENGTH(REPLACE(p_Employees, ',', '')) + 1);
  WHILE i <= n DO
    INSERT INTO tblSubstituteFaculty (RequestedBy, EmployeeId, ClassDate, Period, SubjectId, SectionId)
      VALUES (p_EID, TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_Employees, ',', i), ',', -1)),
        IFNULL(ufnPageDate(p_Date), ufnPageDate(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_Dates, ',', i), ',', -1)))),
        TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_Periods, ',', i), ',', -1)), TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_Subjects, ',', i), ',', -1)),
        IFNULL(NULLIF(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_sections, ',', i), ',', -1)), ''), 1));
    SET i = i + 1;
  END WHILE;
END//
-- leave requests waiting for me (T0: of my department when I head one, else those a HOD recommended) and their class arrangements (T1)
DROP PROCEDURE IF EXISTS uspGetFacultyRequests//
CREATE PROCEDURE uspGetFacultyRequests(IN p_EID INT)
BEGIN
  DECLARE v_Dept INT DEFAULT (SELECT MIN(DepartmentId) FROM tblDepartments WHERE HeadOfEmployee = p_EID);
  DROP TEMPORARY TABLE IF EXISTS tmpRequests;
  CREATE TEMPORARY TABLE tmpRequests AS SELECT l.SlNo, l.EmployeeId, l.FromDate, l.ToDate FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE l.EmployeeId <> p_EID AND ((v_Dept IS NOT NULL AND e.DepartmentId = v_Dept AND l.Status = 'Pending') OR (v_Dept IS NULL AND l.Status IN ('Pending', 'Recommended')));
  SELECT l.SlNo, e.EmployeeId, e.EmployeeCode, e.EmployeeName, p.DepartmentCode, l.LeaveId, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate,
    l.FN, l.AN, l.Reason, l.Attachments, l.Status, l.HODRemarks FROM tmpRequests t JOIN tblLeaveRequests l ON l.SlNo = t.SlNo JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    LEFT JOIN tblDepartments p ON p.DepartmentId = e.DepartmentId ORDER BY l.FromDate, e.EmployeeName;
  SELECT t.SlNo, q.ID Id, DATE_FORMAT(q.ClassDate, '%d-%b-%Y') ClassDate, q.Period, q.SubjectId, s.SubjectName, e.EmployeeName Substitute, q.Status
    FROM tmpRequests t JOIN tblSubstituteFaculty q ON q.LeaveSlno = t.SlNo OR (q.LeaveSlno IS NULL AND q.RequestedBy = t.EmployeeId AND q.ClassDate BETWEEN t.FromDate AND t.ToDate)
    JOIN tblEmployees e ON e.EmployeeId = q.EmployeeId LEFT JOIN tblSubjects s ON s.SubjectId = q.SubjectId ORDER BY t.SlNo, q.ClassDate, q.Period;
  DROP TEMPORARY TABLE IF EXISTS tmpRequests;
END//
-- a leave request approved: by the HOD (H: Recommended) or the principal (Approved)
DROP PROCEDURE IF EXISTS uspFacultyRequestApproval//
CREATE PROCEDURE uspFacultyRequestApproval(IN p_ID INT, IN p_Desig CHAR(1))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblLeaveRequests WHERE SlNo = p_ID AND Status IN ('Pending', 'Recommended')) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The request is not waiting for approval';
  END IF;
  UPDATE tblLeaveRequests SET Status = IF(p_Desig = 'H', 'Recommended', 'Approved') WHERE SlNo = p_ID;
END//
-- branches (T0), semesters (T1) and sections (T2) of the classes a faculty teaches in a course
DROP PROCEDURE IF EXISTS uspGetBranchSemesterSections//
CREATE PROCEDURE uspGetBranchSemesterSections(IN p_CourseId INT, IN p_EID INT)
BEGIN
  SELECT DISTINCT b.BranchId, b.BranchName, b.ShortName FROM tblFacultyAssignments f JOIN tblBranches b ON b.BranchId = f.BranchId
    WHERE b.CourseId = p_CourseId AND f.EmployeeId = p_EID ORDER BY b.BranchName;
  SELECT DISTINCT f.BranchId, m.SemesterId, m.SemesterName, m.SemesterNo FROM tblFacultyAssignments f JOIN tblSemesters m ON m.SemesterId = f.SemesterId
    WHERE m.CourseId = p_CourseId AND f.EmployeeId = p_EID ORDER BY m.SemesterNo;
  SELECT DISTINCT f.BranchId, f.SemesterId, f.SectionName SectionId, s.SectionName FROM tblFacultyAssignments f JOIN tblSections s ON s.SectionId = f.SectionName
    JOIN tblBranches b ON b.BranchId = f.BranchId WHERE b.CourseId = p_CourseId AND f.EmployeeId = p_EID ORDER BY f.SectionName;
END//
DROP PROCEDURE IF EXISTS uspGetSemesterSections//
CREATE PROCEDURE uspGetSemesterSections(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT)
BEGIN
  SELECT DISTINCT r.SectionId, s.SectionName FROM tblRollNumbers r JOIN tblSections s ON s.SectionId = r.SectionId
  WHERE r.CId = p_CourseId AND (p_BranchId IS NULL OR r.BranchId = p_BranchId) AND r.SemesterId = p_SemesterId ORDER BY r.SectionId;
END//
-- a class's students (T0) and the subjects the faculty teaches it (T1)
DROP PROCEDURE IF EXISTS uspGetStudentsData//
CREATE PROCEDURE uspGetStudentsData(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_EID INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName FROM tblRollNumbers r WHERE r.CId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId)
    AND r.SemesterId = p_SemesterId AND (IFNULL(p_SectionId, 0) = 0 OR r.SectionId = p_SectionId) ORDER BY r.RollNo;
  SELECT DISTINCT s.SubjectId, s.SubjectCode, s.SubjectName FROM tblFacultyAssignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId
    WHERE f.EmployeeId = p_EID AND f.SemesterId = p_SemesterId AND (IFNULL(p_BranchId, 0) = 0 OR f.BranchId = p_BranchId) AND (IFNULL(p_SectionId, 0) = 0 OR f.SectionName = p_SectionId)
    ORDER BY s.SubjectName;
END//
-- an assignment given to students (a comma list of StudentIds)
DROP PROCEDURE IF EXISTS uspSaveStudentsAssignments//
CREATE PROCEDURE uspSaveStudentsAssignments(IN p_ANumber INT, IN p_Attachments VARCHAR(200), IN p_Students VARCHAR(500), IN p_Assignment VARCHAR(300), IN p_EID INT,
  IN p_SubjectId INT, IN p_DueDate VARCHAR(11))
BEGIN
  INSERT INTO tblStudentAssignments (ANumber, Assignment, EmployeeId, SubjectId, DueDate, Attachments)
    VALUES (p_ANumber, p_Assignment, p_EID, p_SubjectId, ufnPageDate(p_DueDate), NULLIF(p_Attachments, ''));
  INSERT INTO tblStudentAssignmentDetails (ANumber, StudentId) SELECT p_ANumber, StudentId FROM tblStudents WHERE FIND_IN_SET(StudentId, REPLACE(p_Students, ' ', '')) > 0;
END//
DROP PROCEDURE IF EXISTS uspGetStudents//
CREATE PROCEDURE uspGetStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.BranchId, r.SectionId FROM tblRollNumbers r WHERE r.CId = p_CourseId AND (p_BranchId IS NULL OR r.BranchId = p_BranchId)
    AND r.SemesterId = p_SemesterId AND (IFNULL(p_SectionId, 0) = 0 OR r.SectionId = p_SectionId) ORDER BY r.RollNo;
END//
-- a faculty's assignments to a student (T0) and the student's responses (T1)
DROP PROCEDURE IF EXISTS uspGetStudentAssignments//
CREATE PROCEDURE uspGetStudentAssignments(IN p_EID INT, IN p_StudentId INT)
BEGIN
  SELECT a.ANumber, a.Assignment, s.SubjectName, DATE_FORMAT(a.PostedDate, '%d-%b-%Y') PostedDate, DATE_FORMAT(a.DueDate, '%d-%b-%Y') DueDate, a.Attachments, d.Remarks, d.Marks
    FROM tblStudentAssignments a JOIN tblStudentAssignmentDetails d ON d.ANumber = a.ANumber JOIN tblSubjects s ON s.SubjectId = a.SubjectId
    WHERE a.EmployeeId = p_EID AND d.StudentId = p_StudentId ORDER BY a.ANumber DESC;
  SELECT r.RNumber, r.ANumber, r.Attachments, r.Notes, DATE_FORMAT(r.ResponseDate, '%d-%b-%Y') ResponseDate FROM tblStudentAssignmentResponses r
    JOIN tblStudentAssignments a ON a.ANumber = r.ANumber WHERE a.EmployeeId = p_EID AND r.StudentId = p_StudentId ORDER BY r.RNumber;
END//
DROP PROCEDURE IF EXISTS uspGetSubjectAssignments//
CREATE PROCEDURE uspGetSubjectAssignments(IN p_StudentId INT, IN p_SubjectId INT)
BEGIN
  SELECT a.ANumber, a.Assignment, e.EmployeeName, DATE_FORMAT(a.PostedDate, '%d-%b-%Y') PostedDate, DATE_FORMAT(a.DueDate, '%d-%b-%Y') DueDate, a.Attachments, d.Remarks, d.Marks,
    (SELECT COUNT(*) FROM tblStudentAssignmentResponses r WHERE r.ANumber = a.ANumber AND r.StudentId = d.StudentId) Responses
    FROM tblStudentAssignments a JOIN tblStudentAssignmentDetails d ON d.ANumber = a.ANumber JOIN tblEmployees e ON e.EmployeeId = a.EmployeeId
    WHERE d.StudentId = p_StudentId AND a.SubjectId = p_SubjectId ORDER BY a.ANumber DESC;
END//
-- staff leave requests: a report by dates, department, staff and status (0 all, 1 pending, 2 recommended, 3 approved, 4 rejected, 5 cancelled)
DROP PROCEDURE IF EXISTS uspStaffLeavesReport//
CREATE PROCEDURE uspStaffLeavesReport(IN p_EID INT, IN p_FDate VARCHAR(11), IN p_TDate VARCHAR(11), IN p_DID INT, IN p_StaffId INT, IN p_StatusId INT)
BEGIN
  DECLARE v_S VARCHAR(20) DEFAULT ELT(p_StatusId, 'Pending', 'Recommended', 'Approved', 'Rejected', 'Cancelled');
  SELECT l.SlNo, e.EmployeeCode, e.EmployeeName, p.DepartmentCode, l.LeaveId, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate,
    DATEDIFF(l.ToDate, l.FromDate) + 1 Days, l.Reason, l.Status, l.HODRemarks, l.PrincipalRemarks
    FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId LEFT JOIN tblDepartments p ON p.DepartmentId = e.DepartmentId
    WHERE l.ToDate >= IFNULL(ufnPageDate(p_FDate), '1900-01-01') AND l.FromDate <= IFNULL(ufnPageDate(p_TDate), '2999-12-31')
      AND (p_DID IS NULL OR e.DepartmentId = p_DID) AND (p_StaffId IS NULL OR e.EmployeeId = p_StaffId) AND (v_S IS NULL OR l.Status = v_S)
    ORDER BY l.FromDate, e.EmployeeName;
  SELECT e.EmployeeCode, e.EmployeeName, COUNT(*) Requests, SUM(DATEDIFF(l.ToDate, l.FromDate) + 1) Days
    FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE l.ToDate >= IFNULL(ufnPageDate(p_FDate), '1900-01-01') AND l.FromDate <= IFNULL(ufnPageDate(p_TDate), '2999-12-31')
      AND (p_DID IS NULL OR e.DepartmentId = p_DID) AND (p_StaffId IS NULL OR e.EmployeeId = p_StaffId) AND (v_S IS NULL OR l.Status = v_S)
    GROUP BY e.EmployeeCode, e.EmployeeName ORDER BY e.EmployeeName;
END//
-- an employee's leave requests of the academic year (AcademicYear: its first year)
DROP PROCEDURE IF EXISTS uspShowLeaveHistory//
CREATE PROCEDURE uspShowLeaveHistory(IN p_EID INT, IN p_employeeid INT, INOUT p_academicyear INT)
BEGIN
  SET p_academicyear = IFNULL((SELECT FromYear FROM tblAcadamicYear WHERE Id = 1), YEAR(CURDATE()));
  SELECT l.SlNo, l.LeaveId, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate, DATEDIFF(l.ToDate, l.FromDate) + 1 Days,
    l.FN, l.AN, l.Reason, l.Status, l.HODRemarks, l.PrincipalRemarks FROM tblLeaveRequests l
    WHERE l.EmployeeId = IFNULL(p_EID, p_employeeid) ORDER BY l.FromDate DESC;
END//
-- a leave request; LevelType: H when I head the applicant's department, P another approver, - my own
DROP PROCEDURE IF EXISTS uspGetLeaveDetails//
CREATE PROCEDURE uspGetLeaveDetails(IN p_EID INT, IN p_LID INT, IN p_Type CHAR(1), INOUT p_leveltype CHAR(1))
BEGIN
  DECLARE v_Emp INT; DECLARE v_Dept INT;
  SELECT l.EmployeeId, e.DepartmentId INTO v_Emp, v_Dept FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId WHERE l.SlNo = p_LID;
  SET p_leveltype = CASE WHEN v_Emp IS NULL OR v_Emp = p_EID THEN '-' WHEN EXISTS (SELECT 1 FROM tblDepartments WHERE DepartmentId = v_Dept AND HeadOfEmployee = p_EID) THEN 'H' ELSE 'P' END;
  SELECT l.SlNo, e.EmployeeId, e.EmployeeCode, e.EmployeeName, l.LeaveId, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate,
    l.FN, l.AN, l.Reason, l.Attachments, l.Status, l.HODRemarks, l.PrincipalRemarks FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId WHERE l.SlNo = p_LID;
END//
-- requests of mine overlapping the dates: Result 1 and Serialno the first of them, else 0; the overlapping requests
DROP PROCEDURE IF EXISTS uspCheckLeave//
CREATE PROCEDURE uspCheckLeave(IN p_EID INT, IN p_LeaveId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11), IN p_FN CHAR(1), IN p_AN CHAR(1),
  INOUT p_Serialno INT, INOUT p_Result INT)
BEGIN
  DECLARE v_F DATE DEFAULT ufnPageDate(p_FromDate);
  DECLARE v_T DATE DEFAULT IFNULL(ufnPageDate(p_ToDate), ufnPageDate(p_FromDate));
  SET p_Serialno = (SELECT MIN(SlNo) FROM tblLeaveRequests WHERE EmployeeId = p_EID AND Status NOT IN ('Rejected', 'Cancelled') AND FromDate <= v_T AND ToDate >= v_F);
  SET p_Result = IF(p_Serialno IS NULL, 0, 1);
  SELECT SlNo, LeaveId, DATE_FORMAT(FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(ToDate, '%d-%b-%Y') ToDate, FN, AN, Status FROM tblLeaveRequests
    WHERE EmployeeId = p_EID AND Status NOT IN ('Rejected', 'Cancelled') AND FromDate <= v_T AND ToDate >= v_F ORDER BY SlNo;
END//
-- a request withdrawn before approval (cancelledby given: an approved one cancelled by E employee / A admin)
DROP PROCEDURE IF EXISTS uspCancelLeave//
CREATE PROCEDURE uspCancelLeave(IN p_Slno INT, IN p_cancelledby CHAR(1))
BEGIN
  IF p_cancelledby IS NULL THEN
    DELETE FROM tblLeaveRequests WHERE SlNo = p_Slno AND Status = 'Pending';
  ELSE
    UPDATE tblLeaveRequests SET Status = 'Cancelled', CancelledBy = p_cancelledby WHERE SlNo = p_Slno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspCancelApprovedLeaves//
CREATE PROCEDURE uspCancelApprovedLeaves(IN p_Slnos VARCHAR(100))
BEGIN
  UPDATE tblLeaveRequests SET Status = 'Cancelled', CancelledBy = 'A' WHERE FIND_IN_SET(SlNo, REPLACE(p_Slnos, ' ', '')) > 0 AND Status IN ('Approved', 'Recommended');
END//
DROP PROCEDURE IF EXISTS uspCancelApprovedLeave//
CREATE PROCEDURE uspCancelApprovedLeave(IN p_Slno INT)
BEGIN
  UPDATE tblLeaveRequests SET Status = 'Cancelled', CancelledBy = 'E' WHERE SlNo = p_Slno AND Status IN ('Approved', 'Recommended');
END//
-- the courses a faculty teaches in
DROP PROCEDURE IF EXISTS uspShowEmployeeCourses//
CREATE PROCEDURE uspShowEmployeeCourses(IN p_EID INT)
BEGIN
  SELECT DISTINCT c.CourseId, c.CourseName FROM tblFacultyAssignments f JOIN tblBranches b ON b.BranchId = f.BranchId JOIN tblCourses c ON c.CourseId = b.CourseId
  WHERE f.EmployeeId = p_EID ORDER BY c.CourseName;
END//
-- a faculty's assignments of a subject in a class (T0) and the class's students (T1)
DROP PROCEDURE IF EXISTS uspGetStudentsAssignments//
CREATE PROCEDURE uspGetStudentsAssignments(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_SubjectId INT, IN p_EID INT)
BEGIN
  SELECT a.ANumber, a.Assignment, DATE_FORMAT(a.PostedDate, '%d-%b-%Y') PostedDate, DATE_FORMAT(a.DueDate, '%d-%b-%Y') DueDate, a.Attachments,
    (SELECT COUNT(*) FROM tblStudentAssignmentDetails d WHERE d.ANumber = a.ANumber) Students,
    (SELECT COUNT(DISTINCT r.StudentId) FROM tblStudentAssignmentResponses r WHERE r.ANumber = a.ANumber) Responded
    FROM tblStudentAssignments a WHERE a.EmployeeId = p_EID AND a.SubjectId = p_SubjectId
      AND EXISTS (SELECT 1 FROM tblStudentAssignmentDetails d JOIN tblRollNumbers r ON r.StudentId = d.StudentId WHERE d.ANumber = a.ANumber
        AND (IFNULL(p_SectionId, 0) = 0 OR r.SectionId = p_SectionId))
    ORDER BY a.ANumber DESC;
  SELECT r.StudentId, r.RollNo, r.StudentName FROM tblRollNumbers r WHERE r.CId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId)
    AND r.SemesterId = p_SemesterId AND (IFNULL(p_SectionId, 0) = 0 OR r.SectionId = p_SectionId) ORDER BY r.RollNo;
END//
-- assignments (a comma list); one a student has responded to stays (547)
DROP PROCEDURE IF EXISTS uspDeleteStudentsAssigments//
CREATE PROCEDURE uspDeleteStudentsAssigments(IN p_ANumbers VARCHAR(100))
BEGIN
  DELETE FROM tblStudentAssignmentDetails WHERE FIND_IN_SET(ANumber, REPLACE(p_ANumbers, ' ', '')) > 0;
  DELETE FROM tblStudentAssignments WHERE FIND_IN_SET(ANumber, REPLACE(p_ANumbers, ' ', '')) > 0;
END//
DROP PROCEDURE IF EXISTS uspGetAssignmentDetails//
CREATE PROCEDURE uspGetAssignmentDetails(IN p_ANumber INT)
BEGIN
  SELECT a.ANumber, a.Assignment, a.SubjectId, s.SubjectName, e.EmployeeName, DATE_FORMAT(a.PostedDate, '%d-%b-%Y') PostedDate, DATE_FORMAT(a.DueDate, '%d-%b-%Y') DueDate,
    a.Attachments FROM tblStudentAssignments a JOIN tblSubjects s ON s.SubjectId = a.SubjectId JOIN tblEmployees e ON e.EmployeeId = a.EmployeeId WHERE a.ANumber = p_ANumber;
END//
-- an assignment's students: Type 1 those who responded, 2 those who did not, else all
DROP PROCEDURE IF EXISTS uspGetAssignedStudents//
CREATE PROCEDURE uspGetAssignedStudents(IN p_ANumber INT, IN p_Type INT)
BEGIN
  SELECT d.StudentId, r.RollNo, r.StudentName, d.Remarks, d.Marks, x.RNumber, x.Attachments, x.Notes, DATE_FORMAT(x.ResponseDate, '%d-%b-%Y') ResponseDate
    FROM tblStudentAssignmentDetails d JOIN tblRollNumbers r ON r.StudentId = d.StudentId
    LEFT JOIN tblStudentAssignmentResponses x ON x.RNumber = (SELECT MAX(y.RNumber) FROM tblStudentAssignmentResponses y WHERE y.ANumber = d.ANumber AND y.StudentId = d.StudentId)
    WHERE d.ANumber = p_ANumber AND (IFNULL(p_Type, 0) NOT IN (1, 2) OR (p_Type = 1 AND x.RNumber IS NOT NULL) OR (p_Type = 2 AND x.RNumber IS NULL)) ORDER BY r.RollNo;
END//
-- remarks and marks of an assignment's students (a comma list): each his own (strRemarks '~'-separated, strMarks comma-separated, by position) or one for all
DROP PROCEDURE IF EXISTS uspSaveAssignmentRemarks//
CREATE PROCEDURE uspSaveAssignmentRemarks(IN p_ANumber INT, IN p_StudentIds VARCHAR(500), IN p_strRemarks VARCHAR(2000), IN p_strMarks VARCHAR(200),
  IN p_Remarks VARCHAR(200), IN p_Marks INT)
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT IF(IFNULL(TRIM(p_StudentIds), '') = '', 0, LENGTH(p_StudentIds) - LENGTH(REPLACE(p_StudentIds, ',', '')) + 1);
  IF p_strRemarks IS NULL AND p_Remarks IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No remarks given'; END IF;
  WHILE i <= n DO
    UPDATE tblStudentAssignmentDetails SET
      Remarks = IF(p_strRemarks IS NULL, p_Remarks, TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_strRemarks, '~', i), '~', -1))),
      Marks = IF(p_strRemarks IS NULL, p_Marks, NULLIF(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_strMarks, ',', i), ',', -1)), ''))
      WHERE ANumber = p_ANumber AND StudentId = TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_StudentIds, ',', i), ',', -1));
    SET i = i + 1;
  END WHILE;
END//
-- classes others took for me: a report by dates, department and staff (T0), and a count by substitute (T1)
DROP PROCEDURE IF EXISTS uspSubstituteRequestsReport//
CREATE PROCEDURE uspSubstituteRequestsReport(IN p_EID INT, IN p_FDate VARCHAR(11), IN p_TDate VARCHAR(11), IN p_DID INT, IN p_StaffId INT)
BEGIN
  SELECT q.ID Id, DATE_FORMAT(q.ClassDate, '%d-%b-%Y') ClassDate, q.Period, s.SubjectName, q.SectionId, a.EmployeeCode RequestedByCode, a.EmployeeName RequestedBy,
    e.EmployeeCode, e.EmployeeName Substitute, CASE q.Status WHEN 'A' THEN 'Accepted' ELSE 'Pending' END Status
    FROM tblSubstituteFaculty q JOIN tblEmployees a ON a.EmployeeId = q.RequestedBy JOIN tblEmployees e ON e.EmployeeId = q.EmployeeId LEFT JOIN tblSubjects s ON s.SubjectId = q.SubjectId
    WHERE q.ClassDate BETWEEN IFNULL(ufnPageDate(p_FDate), '1900-01-01') AND IFNULL(ufnPageDate(p_TDate), '2999-12-31')
      AND (p_DID IS NULL OR a.DepartmentId = p_DID) AND (p_StaffId IS NULL OR q.RequestedBy = p_StaffId OR q.EmployeeId = p_StaffId) ORDER BY q.ClassDate, q.Period;
  SELECT e.EmployeeCode, e.EmployeeName, COUNT(*) Classes, SUM(q.Status = 'A') Accepted FROM tblSubstituteFaculty q JOIN tblEmployees a ON a.EmployeeId = q.RequestedBy
    JOIN tblEmployees e ON e.EmployeeId = q.EmployeeId
    WHERE q.ClassDate BETWEEN IFNULL(ufnPageDate(p_FDate), '1900-01-01') AND IFNULL(ufnPageDate(p_TDate), '2999-12-31')
      AND (p_DID IS NULL OR a.DepartmentId = p_DID) AND (p_StaffId IS NULL OR q.RequestedBy = p_StaffId OR q.EmployeeId = p_StaffId)
    GROUP BY e.EmployeeCode, e.EmployeeName ORDER BY e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspShowDepartments//
CREATE PROCEDURE uspShowDepartments()
BEGIN
  SELECT DepartmentId, DepartmentCode, DepartmentName FROM tblDepartments ORDER BY DepartmentName;
END//
DROP PROCEDURE IF EXISTS uspShowAllStaff//
CREATE PROCEDURE uspShowAllStaff(IN p_DID INT)
BEGIN
  SELECT EmployeeId, EmployeeCode, EmployeeName, DepartmentId FROM tblEmployees WHERE Status <> 'R' AND (p_DID IS NULL OR DepartmentId = p_DID) ORDER BY EmployeeName;
END//
-- approved leaves of an employee (by id, or by code), or of all when none is given
DROP PROCEDURE IF EXISTS uspShowApprovedLeaves//
CREATE PROCEDURE uspShowApprovedLeaves(IN p_EID INT, IN p_employeecode VARCHAR(20), IN p_userid INT)
BEGIN
  SELECT l.SlNo, e.EmployeeCode, e.EmployeeName, l.LeaveId, DATE_FORMAT(l.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(l.ToDate, '%d-%b-%Y') ToDate,
    DATEDIFF(l.ToDate, l.FromDate) + 1 Days, l.Reason, l.Status FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE l.Status = 'Approved' AND (p_EID IS NULL OR l.EmployeeId = p_EID) AND (IFNULL(p_employeecode, '') = '' OR e.EmployeeCode = p_employeecode) ORDER BY l.FromDate DESC;
END//
-- decisions on leave requests (LIds a comma list; Status one for all or a comma list by position): Desig H the HOD's, else the principal's
DROP PROCEDURE IF EXISTS uspSaveHODComments//
CREATE PROCEDURE uspSaveHODComments(IN p_LIds VARCHAR(100), IN p_Remarks VARCHAR(1000), IN p_Status VARCHAR(500), IN p_Desig CHAR(1))
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE v_S VARCHAR(20);
  DECLARE n INT DEFAULT IF(IFNULL(TRIM(p_LIds), '') = '', 0, LENGTH(p_LIds) - LENGTH(REPLACE(p_LIds, ',', '')) + 1);
  WHILE i <= n DO
    SET v_S = TRIM(IF(LOCATE(',', IFNULL(p_Status, '')) > 0, SUBSTRING_INDEX(SUBSTRING_INDEX(p_Status, ',', i), ',', -1), p_Status));
    SET v_S = CASE WHEN v_S IN ('A', 'Approved', 'Approve') THEN IF(p_Desig = 'H', 'Recommended', 'Approved') WHEN v_S IN ('R', 'Rejected', 'Reject') THEN 'Rejected'
      WHEN v_S IN ('Recommended', 'Pending', 'Cancelled') THEN v_S ELSE NULL END;
    UPDATE tblLeaveRequests SET Status = IFNULL(v_S, Status), HODRemarks = IF(p_Desig = 'H', p_Remarks, HODRemarks), PrincipalRemarks = IF(p_Desig = 'H', PrincipalRemarks, p_Remarks)
      WHERE SlNo = TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_LIds, ',', i), ',', -1));
    SET i = i + 1;
  END WHILE;
END//
DROP PROCEDURE IF EXISTS uspSaveAttachments//
CREATE PROCEDURE uspSaveAttachments(IN p_SerialNo INT, IN p_Attachments VARCHAR(500))
BEGIN
  UPDATE tblLeaveRequests SET Attachments = p_Attachments WHERE SlNo = p_SerialNo;
END//
-- a leave request (LID the kind of leave); one overlapping a request still standing is refused
DROP PROCEDURE IF EXISTS uspSaveReason//
CREATE PROCEDURE uspSaveReason(IN p_LID INT, IN p_EID INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11), IN p_FN CHAR(1), IN p_AN CHAR(1), IN p_Reason VARCHAR(1000),
  IN p_Attachments VARCHAR(500))
BEGIN
  DECLARE v_F DATE DEFAULT ufnPageDate(p_FromDate);
  DECLARE v_T DATE DEFAULT IFNULL(ufnPageDate(p_ToDate), ufnPageDate(p_FromDate));
  IF v_F IS NULL OR v_T < v_F THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid dates'; END IF;
  IF EXISTS (SELECT 1 FROM tblLeaveRequests WHERE EmployeeId = p_EID AND Status NOT IN ('Rejected', 'Cancelled') AND FromDate <= v_T AND ToDate >= v_F) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1062, MESSAGE_TEXT = 'A leave request for these dates stands';
  END IF;
  INSERT INTO tblLeaveRequests (EmployeeId, LeaveId, FromDate, ToDate, FN, AN, Reason, Attachments) VALUES (p_EID, p_LID, v_F, v_T, p_FN, p_AN, p_Reason, NULLIF(p_Attachments, ''));
END//
-- a student's assignments (by roll number)
DROP PROCEDURE IF EXISTS uspGetAssignmentsForStudent//
CREATE PROCEDURE uspGetAssignmentsForStudent(IN p_RollNo VARCHAR(15))
BEGIN
  SELECT a.ANumber, a.Assignment, s.SubjectName, e.EmployeeName, DATE_FORMAT(a.PostedDate, '%d-%b-%Y') PostedDate, DATE_FORMAT(a.DueDate, '%d-%b-%Y') DueDate, a.Attachments,
    (SELECT COUNT(*) FROM tblStudentAssignmentResponses x WHERE x.ANumber = a.ANumber AND x.StudentId = d.StudentId) Responses
    FROM tblRollNumbers r JOIN tblStudentAssignmentDetails d ON d.StudentId = r.StudentId JOIN tblStudentAssignments a ON a.ANumber = d.ANumber
    JOIN tblSubjects s ON s.SubjectId = a.SubjectId JOIN tblEmployees e ON e.EmployeeId = a.EmployeeId WHERE r.RollNo = p_RollNo ORDER BY a.ANumber DESC;
END//
DROP PROCEDURE IF EXISTS uspGetNextResponseNumber//
CREATE PROCEDURE uspGetNextResponseNumber()
BEGIN
  SELECT IFNULL(MAX(RNumber), 0) + 1 RNumber FROM tblStudentAssignmentResponses;
END//
-- a student's response to an assignment given to him (RNumber 0: the next number, sent back)
DROP PROCEDURE IF EXISTS uspSaveStudentResponse//
CREATE PROCEDURE uspSaveStudentResponse(IN p_ANumber INT, IN p_RollNo VARCHAR(15), INOUT p_RNumber INT, IN p_Attachments VARCHAR(200), IN p_Notes VARCHAR(200))
BEGIN
  DECLARE v_S INT DEFAULT (SELECT StudentId FROM tblRollNumbers WHERE RollNo = p_RollNo);
  IF IFNULL(p_RNumber, 0) = 0 THEN SELECT IFNULL(MAX(RNumber), 0) + 1 INTO p_RNumber FROM tblStudentAssignmentResponses; END IF;
  INSERT INTO tblStudentAssignmentResponses (RNumber, ANumber, StudentId, Attachments, Notes) VALUES (p_RNumber, p_ANumber, v_S, NULLIF(p_Attachments, ''), p_Notes);
END//
-- a student's assignments with remarks and marks
DROP PROCEDURE IF EXISTS uspGetStudentAssignmentsReport//
CREATE PROCEDURE uspGetStudentAssignmentsReport(IN p_RollNo VARCHAR(15))
BEGIN
  SELECT s.SubjectName, a.ANumber, a.Assignment, DATE_FORMAT(a.PostedDate, '%d-%b-%Y') PostedDate, DATE_FORMAT(a.DueDate, '%d-%b-%Y') DueDate, d.Remarks, d.Marks,
    (SELECT COUNT(*) FROM tblStudentAssignmentResponses x WHERE x.ANumber = a.ANumber AND x.StudentId = d.StudentId) Responses
    FROM tblRollNumbers r JOIN tblStudentAssignmentDetails d ON d.StudentId = r.StudentId JOIN tblStudentAssignments a ON a.ANumber = d.ANumber
    JOIN tblSubjects s ON s.SubjectId = a.SubjectId WHERE r.RollNo = p_RollNo ORDER BY s.SubjectName, a.ANumber;
END//
-- the subjects of a class with an external exam on a date
DROP PROCEDURE IF EXISTS uspShowSubjects//
CREATE PROCEDURE uspShowSubjects(IN p_EDate VARCHAR(11), IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Regulation VARCHAR(15))
BEGIN
  SELECT DISTINCT j.SubjectId, j.SubjectCode, j.SubjectName, j.BranchId, s.FromTime, s.ToTime FROM tblExamSchedule s JOIN tblExamScheduleDetails d ON d.SerialNo = s.SerialNo
    JOIN tblSubjects j ON j.SubjectId = d.SubjectId
    WHERE s.ExamDate = ufnPageDate(p_EDate) AND j.CourseId = p_CourseId AND (p_BranchId IS NULL OR j.BranchId = p_BranchId) AND j.SemesterId = p_SemesterId
      AND (IFNULL(p_Regulation, '') = '' OR j.Regulation = p_Regulation) ORDER BY j.SubjectCode;
END//
DROP PROCEDURE IF EXISTS uspGetMaxStudentsAssignmentNumber//
CREATE PROCEDURE uspGetMaxStudentsAssignmentNumber()
BEGIN
  SELECT IFNULL(MAX(ANumber), 0) ANumber FROM tblStudentAssignments;
END//
-- the subjects of a student's present class
DROP PROCEDURE IF EXISTS uspGetSubjectsbyStudent//
CREATE PROCEDURE uspGetSubjectsbyStudent(IN p_StudentId INT)
BEGIN
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName FROM tblRollNumbers r JOIN tblSubjects s ON s.BranchId = r.BranchId AND s.SemesterId = r.SemesterId
  WHERE r.StudentId = p_StudentId ORDER BY s.DisplayOrder, s.SubjectName;
END//
-- students absent on a date (marked A in some period of their class's attendance): the list (T0) and a count by class (T1)
DROP PROCEDURE IF EXISTS uspGetDailyAbsentees//
CREATE PROCEDURE uspGetDailyAbsentees(IN p_EID INT, IN p_ADate VARCHAR(11), IN p_courseid INT)
BEGIN
  DECLARE v_D DATE DEFAULT ufnPageDate(p_ADate);
  DECLARE v_Sql TEXT DEFAULT NULL;
  DECLARE v_A VARCHAR(500) DEFAULT 'CONCAT_WS('''', Period1, Period2, Period3, Period4, Period5, Period6, Period7, Period8, Period9, Period10)';
  SELECT GROUP_CONCAT(CONCAT('SELECT RollNo, ', v_A, ' Marks FROM ', c.TableName, '_Attendance WHERE DOAttendance = ''', v_D, '''') SEPARATOR ' UNION ALL ') INTO v_Sql
    FROM tblClassTables c JOIN information_schema.TABLES t ON t.TABLE_SCHEMA = DATABASE() AND t.TABLE_NAME = LOWER(CONCAT(c.TableName, '_Attendance'))
    WHERE c.HasAttendance = 1 AND (p_courseid IS NULL OR c.CourseId = p_courseid);
  DROP TEMPORARY TABLE IF EXISTS tmpDayMarks;
  CREATE TEMPORARY TABLE tmpDayMarks (RollNo VARCHAR(15), Marks VARCHAR(20));
  IF v_Sql IS NOT NULL THEN CALL uspExecSql(CONCAT('INSERT INTO tmpDayMarks ', v_Sql)); END IF;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName, r.SectionId, s.MobileNo, s.FatherMobileNo,
    LENGTH(a.Marks) - LENGTH(REPLACE(a.Marks, 'A', '')) AbsentPeriods FROM tmpDayMarks a JOIN tblRollNumbers r ON r.RollNo = a.RollNo
    JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
    WHERE a.Marks LIKE '%A%' AND (p_courseid IS NULL OR r.CId = p_courseid) ORDER BY b.ShortName, r.SemesterId, r.SectionId, r.RollNo;
  SELECT b.ShortName Branch, m.SemesterName, r.SectionId, COUNT(*) Absentees FROM tmpDayMarks a JOIN tblRollNumbers r ON r.RollNo = a.RollNo
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
    WHERE a.Marks LIKE '%A%' AND (p_courseid IS NULL OR r.CId = p_courseid) GROUP BY b.ShortName, m.SemesterName, r.SectionId ORDER BY b.ShortName, m.SemesterName, r.SectionId;
  DROP TEMPORARY TABLE IF EXISTS tmpDayMarks;
END//
DELIMITER ;
