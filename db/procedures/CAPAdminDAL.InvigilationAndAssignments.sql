DELIMITER //
-- a date and subject's invigilators, one call an employee (ECode 0: the date and subject with no staff)
DROP PROCEDURE IF EXISTS uspPostInvDuties//
CREATE PROCEDURE uspPostInvDuties(IN p_EDate VARCHAR(11), IN p_ECode VARCHAR(10), IN p_DesigId INT, IN p_SubjectId INT, IN p_Index INT)
BEGIN
  DECLARE v_D DATE DEFAULT ufnPageDate(p_EDate);
  DECLARE v_E INT DEFAULT NULL;
  DECLARE v_From VARCHAR(10); DECLARE v_To VARCHAR(10);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  IF IFNULL(p_ECode, '0') <> '0' THEN
    SELECT EmployeeId INTO v_E FROM tblEmployees WHERE EmployeeCode = p_ECode;
    IF v_E IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such employee'; END IF;
  END IF;
  SELECT s.FromTime, s.ToTime INTO v_From, v_To FROM tblExamSchedule s JOIN tblExamScheduleDetails d ON d.SerialNo = s.SerialNo
    WHERE d.SubjectId = p_SubjectId AND s.ExamDate = v_D LIMIT 1;
  IF IFNULL(p_Index, 0) = 0 THEN
    DELETE FROM tblInvigilations WHERE InvDate = v_D AND SubjectId = p_SubjectId;
  END IF;
  INSERT INTO tblInvigilations (SerialNo, InvDate, SubjectId, EmployeeId, DesigId, FromTime, ToTime)
    SELECT IFNULL(MAX(SerialNo), 0) + 1, v_D, p_SubjectId, v_E, NULLIF(p_DesigId, 0), v_From, v_To FROM tblInvigilations;
END//
-- staff with no duty at the time of an exam (T0), and those already on duty for its subject (T1)
DROP PROCEDURE IF EXISTS freeStaff//
CREATE PROCEDURE freeStaff(IN p_EDate VARCHAR(11), IN p_FTime VARCHAR(10), IN p_TTime VARCHAR(10), IN p_DAssigned VARCHAR(10), IN p_SubjectId INT)
BEGIN
  DECLARE v_D DATE DEFAULT ufnPageDate(p_EDate);
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DepartmentCode, g.Designation FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
    WHERE e.Status <> 'R' AND NOT EXISTS (SELECT 1 FROM tblInvigilations i WHERE i.EmployeeId = e.EmployeeId AND i.InvDate = v_D
      AND (p_FTime IS NULL OR i.FromTime IS NULL OR (i.FromTime < IFNULL(p_TTime, '99') AND IFNULL(i.ToTime, '99') > p_FTime)))
    AND NOT EXISTS (SELECT 1 FROM tblLeaveRequests l WHERE l.EmployeeId = e.EmployeeId AND l.Status IN ('Approved', 'Recommended', 'Pending') AND v_D BETWEEN l.FromDate AND l.ToDate)
    ORDER BY e.EmployeeName;
  SELECT i.SerialNo, e.EmployeeId, e.EmployeeCode, e.EmployeeName, i.DesigId, d.Designation FROM tblInvigilations i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
    LEFT JOIN tblInvDesignations d ON d.DesigId = i.DesigId WHERE i.InvDate = v_D AND i.SubjectId = p_SubjectId ORDER BY i.SerialNo;
END//
-- an employee's (or a department's) duties between two dates (T0), and their count an employee (T1)
DROP PROCEDURE IF EXISTS uspgetInvDetails//
CREATE PROCEDURE uspgetInvDetails(IN p_DepartmentId INT, IN p_EmployeeId INT, IN p_FDate VARCHAR(11), IN p_TDate VARCHAR(11))
BEGIN
  SELECT i.SerialNo, DATE_FORMAT(i.InvDate, '%d-%b-%Y') InvDate, i.FromTime, i.ToTime, i.RoomNo, s.SubjectName, e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.Designation
    FROM tblInvigilations i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId LEFT JOIN tblInvDesignations d ON d.DesigId = i.DesigId LEFT JOIN tblSubjects s ON s.SubjectId = i.SubjectId
    WHERE (IFNULL(p_DepartmentId, 0) = 0 OR e.DepartmentId = p_DepartmentId) AND (IFNULL(p_EmployeeId, 0) = 0 OR e.EmployeeId = p_EmployeeId)
      AND i.InvDate BETWEEN IFNULL(ufnPageDate(p_FDate), '1900-01-01') AND IFNULL(ufnPageDate(p_TDate), '2999-12-31') ORDER BY i.InvDate, e.EmployeeName;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, COUNT(*) Duties FROM tblInvigilations i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
    WHERE (IFNULL(p_DepartmentId, 0) = 0 OR e.DepartmentId = p_DepartmentId) AND (IFNULL(p_EmployeeId, 0) = 0 OR e.EmployeeId = p_EmployeeId)
      AND i.InvDate BETWEEN IFNULL(ufnPageDate(p_FDate), '1900-01-01') AND IFNULL(ufnPageDate(p_TDate), '2999-12-31')
    GROUP BY e.EmployeeId, e.EmployeeCode, e.EmployeeName ORDER BY e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspgetEmployees//
CREATE PROCEDURE uspgetEmployees(IN p_DepartmentId INT)
BEGIN
  SELECT EmployeeId, EmployeeCode, EmployeeName, CONCAT(EmployeeCode, ' - ', EmployeeName) CodeName FROM tblEmployees
  WHERE Status <> 'R' AND (IFNULL(p_DepartmentId, 0) = 0 OR DepartmentId = p_DepartmentId) ORDER BY EmployeeName;
END//
-- the sets seated in a room at an exam: each set's roll numbers and how many students it holds
DROP PROCEDURE IF EXISTS uspgetBenches//
CREATE PROCEDURE uspgetBenches(IN p_date VARCHAR(20), IN p_time VARCHAR(15), IN p_room VARCHAR(10))
BEGIN
  SELECT p.SerialNo, p.SetId, p.SubjectId, s.SubjectCode, s.SubjectName, b.ShortName Branch, p.FromRollNo, p.ToRollNo,
    (SELECT COUNT(*) FROM tblRollNumbers r WHERE r.BranchId = p.BranchId AND r.RollNo BETWEEN p.FromRollNo AND p.ToRollNo) Students
    FROM tblSeatingPlanSets p JOIN tblSubjects s ON s.SubjectId = p.SubjectId JOIN tblBranches b ON b.BranchId = p.BranchId
    WHERE p.EDate = ufnPageDate(p_date) AND p.RoomNo = p_room ORDER BY p.SetId, p.FromRollNo;
END//
-- students registered for a subject's exam and not yet seated on its date
DROP PROCEDURE IF EXISTS uspShowRegistrations//
CREATE PROCEDURE uspShowRegistrations(IN p_courseId INT, IN p_branchId INT, IN p_semesterId INT, IN p_regulation VARCHAR(15), IN p_subjectId INT, IN p_doe VARCHAR(11))
BEGIN
  SELECT DISTINCT d.RollNo, IFNULL(r.StudentName, '') StudentName, d.ExamType FROM tblExamRegistrationsDetails d JOIN tblExamRegistrations g ON g.SlNo = d.SlNo
    LEFT JOIN tblRollNumbers r ON r.RollNo = d.RollNo
    WHERE d.SubjectId = p_subjectId AND (p_courseId IS NULL OR g.CourseId = p_courseId) AND (IFNULL(p_branchId, 0) = 0 OR g.BranchId = p_branchId)
      AND (p_regulation IS NULL OR p_regulation = '' OR IFNULL(d.Regulation, '') = p_regulation)
      AND NOT EXISTS (SELECT 1 FROM tblSeatingPlanSets p WHERE p.SubjectId = d.SubjectId AND p.EDate = ufnPageDate(p_doe) AND d.RollNo BETWEEN p.FromRollNo AND p.ToRollNo)
    ORDER BY d.RollNo;
END//
DROP PROCEDURE IF EXISTS uspInsertSeatingPlan//
CREATE PROCEDURE uspInsertSeatingPlan(IN p_EDate VARCHAR(11), IN p_Room VARCHAR(10), IN p_courseId INT, IN p_branchid INT, IN p_semesterId INT, IN p_regulation VARCHAR(15),
  IN p_subjectId INT, IN p_setId INT, IN p_frollno VARCHAR(15), IN p_trollno VARCHAR(15))
BEGIN
  IF ufnPageDate(p_EDate) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  INSERT INTO tblSeatingPlanSets (EDate, RoomNo, CourseId, BranchId, SemesterId, Regulation, SubjectId, SetId, FromRollNo, ToRollNo)
    VALUES (ufnPageDate(p_EDate), p_Room, p_courseId, p_branchid, p_semesterId, p_regulation, p_subjectId, IFNULL(p_setId, 1), p_frollno, p_trollno);
END//
DROP PROCEDURE IF EXISTS checkseatingplan//
CREATE PROCEDURE checkseatingplan(IN p_edate VARCHAR(11), IN p_room VARCHAR(10), IN p_regulation VARCHAR(15), IN p_subjectid INT)
BEGIN
  SELECT SerialNo, RoomNo, SubjectId, SetId, FromRollNo, ToRollNo FROM tblSeatingPlanSets
  WHERE EDate = ufnPageDate(p_edate) AND RoomNo = p_room AND SubjectId = p_subjectid AND (p_regulation IS NULL OR IFNULL(Regulation, '') = p_regulation) ORDER BY SetId;
END//
DROP PROCEDURE IF EXISTS uspDeleteSPlan//
CREATE PROCEDURE uspDeleteSPlan(IN p_edate VARCHAR(11), IN p_room VARCHAR(10), IN p_subjectId INT)
BEGIN
  DELETE FROM tblSeatingPlanSets WHERE EDate = ufnPageDate(p_edate) AND RoomNo = p_room AND SubjectId = p_subjectId;
END//
-- a room's plan on a date: the sets (T0) and the students seated (T1)
DROP PROCEDURE IF EXISTS uspGetSeatingPlan//
CREATE PROCEDURE uspGetSeatingPlan(IN p_edate VARCHAR(11), IN p_time VARCHAR(10), IN p_room VARCHAR(10))
BEGIN
  SELECT p.SerialNo, p.SetId, p.SubjectId, s.SubjectCode, s.SubjectName, b.ShortName Branch, m.SemesterName, p.Regulation, p.FromRollNo, p.ToRollNo
    FROM tblSeatingPlanSets p JOIN tblSubjects s ON s.SubjectId = p.SubjectId JOIN tblBranches b ON b.BranchId = p.BranchId JOIN tblSemesters m ON m.SemesterId = p.SemesterId
    WHERE p.EDate = ufnPageDate(p_edate) AND p.RoomNo = p_room ORDER BY p.SetId, p.FromRollNo;
  SELECT p.SetId, p.SubjectId, r.RollNo, r.StudentName FROM tblSeatingPlanSets p JOIN tblRollNumbers r ON r.BranchId = p.BranchId AND r.RollNo BETWEEN p.FromRollNo AND p.ToRollNo
    WHERE p.EDate = ufnPageDate(p_edate) AND p.RoomNo = p_room ORDER BY p.SetId, r.RollNo;
END//
DROP PROCEDURE IF EXISTS GetCourseBranches//
CREATE PROCEDURE GetCourseBranches(IN p_CourseId INT)
BEGIN
  SELECT BranchId, BranchName, ShortName FROM tblBranches WHERE CourseId = p_CourseId ORDER BY BranchName;
END//
-- a branch's external exam time table
DROP PROCEDURE IF EXISTS GetExamsDetails//
CREATE PROCEDURE GetExamsDetails(IN p_CourseId INT, IN p_BranchId INT)
BEGIN
  SELECT s.SerialNo, DATE_FORMAT(s.ExamDate, '%d-%b-%Y') ExamDate, s.FromTime, s.ToTime, d.SubjectId, j.SubjectCode, j.SubjectName, m.SemesterName, s.Regulation
    FROM tblExamSchedule s JOIN tblExamScheduleDetails d ON d.SerialNo = s.SerialNo JOIN tblSubjects j ON j.SubjectId = d.SubjectId JOIN tblSemesters m ON m.SemesterId = j.SemesterId
    WHERE j.CourseId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR j.BranchId = p_BranchId) ORDER BY s.ExamDate, s.FromTime, j.SubjectCode;
END//
-- designations below an employee's (by hierarchy), to give work to
DROP PROCEDURE IF EXISTS uspshowDesignations//
CREATE PROCEDURE uspshowDesignations(IN p_EmployeeId INT)
BEGIN
  DECLARE v_H INT DEFAULT (SELECT g.Hierarchy FROM tblEmployees e JOIN tblDesignations g ON g.DesignationId = e.DesignationId WHERE e.EmployeeId = p_EmployeeId);
  SELECT DesignationId, Designation FROM tblDesignations WHERE v_H IS NULL OR Hierarchy IS NULL OR Hierarchy > v_H ORDER BY Hierarchy, Designation;
END//
-- work an employee gave (T0; to one employee when ECode is given)
DROP PROCEDURE IF EXISTS uspShowAssignments//
CREATE PROCEDURE uspShowAssignments(IN p_ECode VARCHAR(10), IN p_EId INT)
BEGIN
  SELECT a.AssignmentNo, a.Assignment, DATE_FORMAT(a.AssignedDate, '%d-%b-%Y') AssignedDate, a.Attachments, e.EmployeeCode, e.EmployeeName, d.Status,
    CASE d.Status WHEN 'C' THEN 'Completed' ELSE 'Pending' END StatusName, d.Remarks
    FROM tblStaffAssignments a JOIN tblStaffAssignmentDetails d ON d.AssignmentNo = a.AssignmentNo JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId
    WHERE a.AssignedBy = p_EId AND (p_ECode IS NULL OR e.EmployeeCode = p_ECode) ORDER BY a.AssignmentNo DESC, e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspShowDesignationStaff//
CREATE PROCEDURE uspShowDesignationStaff(IN p_strDesig VARCHAR(200))
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, g.Designation FROM tblEmployees e JOIN tblDesignations g ON g.DesignationId = e.DesignationId
  WHERE e.Status <> 'R' AND FIND_IN_SET(e.DesignationId, REPLACE(p_strDesig, ' ', '')) > 0 ORDER BY g.Designation, e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspGetmaxassignmentnumber//
CREATE PROCEDURE uspGetmaxassignmentnumber()
BEGIN
  SELECT IFNULL(MAX(AssignmentNo), 0) AssignmentNo FROM tblStaffAssignments;
END//
-- a new piece of work for the employees (a comma list of their codes)
DROP PROCEDURE IF EXISTS uspSaveStaffAssignments//
CREATE PROCEDURE uspSaveStaffAssignments(IN p_Employees VARCHAR(300), IN p_Assignment VARCHAR(200), IN p_Employee INT, IN p_Attachments VARCHAR(300))
BEGIN
  DECLARE v_No INT;
  IF NOT EXISTS (SELECT 1 FROM tblEmployees WHERE FIND_IN_SET(EmployeeCode, REPLACE(p_Employees, ' ', '')) > 0) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such employee';
  END IF;
  SELECT IFNULL(MAX(AssignmentNo), 0) + 1 INTO v_No FROM tblStaffAssignments FOR UPDATE;
  INSERT INTO tblStaffAssignments (AssignmentNo, Assignment, AssignedBy, Attachments) VALUES (v_No, p_Assignment, p_Employee, NULLIF(p_Attachments, ''));
  INSERT INTO tblStaffAssignmentDetails (AssignmentNo, EmployeeId) SELECT v_No, EmployeeId FROM tblEmployees WHERE FIND_IN_SET(EmployeeCode, REPLACE(p_Employees, ' ', '')) > 0;
END//
-- whole pieces of work (a comma list), or one employee's part of them
DROP PROCEDURE IF EXISTS uspDeleteAssignments//
CREATE PROCEDURE uspDeleteAssignments(IN p_Assignments VARCHAR(200), IN p_ECode VARCHAR(10))
BEGIN
  IF p_ECode IS NULL THEN
    DELETE FROM tblStaffAssignments WHERE FIND_IN_SET(AssignmentNo, REPLACE(p_Assignments, ' ', '')) > 0;
  ELSE
    DELETE d FROM tblStaffAssignmentDetails d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId
      WHERE e.EmployeeCode = p_ECode AND FIND_IN_SET(d.AssignmentNo, REPLACE(p_Assignments, ' ', '')) > 0;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspChangeStatusforAssignments//
CREATE PROCEDURE uspChangeStatusforAssignments(IN p_Assignments VARCHAR(200), IN p_ECode VARCHAR(10))
BEGIN
  UPDATE tblStaffAssignmentDetails d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId SET d.Status = 'C', d.CompletedDate = NOW()
    WHERE (p_ECode IS NULL OR e.EmployeeCode = p_ECode) AND FIND_IN_SET(d.AssignmentNo, REPLACE(p_Assignments, ' ', '')) > 0;
END//
DROP PROCEDURE IF EXISTS uspGetStaff//
CREATE PROCEDURE uspGetStaff(IN p_DeptId INT)
BEGIN
  SELECT EmployeeId, EmployeeCode, EmployeeName FROM tblEmployees WHERE Status <> 'R' AND (IFNULL(p_DeptId, 0) = 0 OR DepartmentId = p_DeptId) ORDER BY EmployeeName;
END//
-- work given to an employee between two dates
DROP PROCEDURE IF EXISTS uspGetAssignments//
CREATE PROCEDURE uspGetAssignments(IN p_EID INT, IN p_FDate VARCHAR(11), IN p_TDate VARCHAR(11))
BEGIN
  SELECT a.AssignmentNo, a.Assignment, DATE_FORMAT(a.AssignedDate, '%d-%b-%Y') AssignedDate, b.EmployeeName AssignedBy, d.Status,
    CASE d.Status WHEN 'C' THEN 'Completed' ELSE 'Pending' END StatusName, d.Remarks, a.Attachments
    FROM tblStaffAssignmentDetails d JOIN tblStaffAssignments a ON a.AssignmentNo = d.AssignmentNo JOIN tblEmployees b ON b.EmployeeId = a.AssignedBy
    WHERE d.EmployeeId = p_EID AND DATE(a.AssignedDate) BETWEEN IFNULL(ufnPageDate(p_FDate), '1900-01-01') AND IFNULL(ufnPageDate(p_TDate), '2999-12-31')
    ORDER BY a.AssignmentNo DESC;
END//
-- work an employee gave: a report by employee and department
DROP PROCEDURE IF EXISTS uspGetStaffAssignments//
CREATE PROCEDURE uspGetStaffAssignments(IN p_EId INT, IN p_EmpId INT, IN p_DID INT)
BEGIN
  SELECT a.AssignmentNo, a.Assignment, DATE_FORMAT(a.AssignedDate, '%d-%b-%Y') AssignedDate, e.EmployeeCode, e.EmployeeName, p.DepartmentCode,
    CASE d.Status WHEN 'C' THEN 'Completed' ELSE 'Pending' END Status, DATE_FORMAT(d.CompletedDate, '%d-%b-%Y') CompletedDate,
    (SELECT COUNT(*) FROM tblStaffResponses r WHERE r.AssignmentNo = d.AssignmentNo AND r.EmployeeId = d.EmployeeId) Responses
    FROM tblStaffAssignments a JOIN tblStaffAssignmentDetails d ON d.AssignmentNo = a.AssignmentNo JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId
    LEFT JOIN tblDepartments p ON p.DepartmentId = e.DepartmentId
    WHERE a.AssignedBy = p_EId AND (p_EmpId IS NULL OR d.EmployeeId = p_EmpId) AND (p_DID IS NULL OR e.DepartmentId = p_DID) ORDER BY a.AssignmentNo DESC, e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspShowAssignedStaff//
CREATE PROCEDURE uspShowAssignedStaff(IN p_AID INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.Status, CASE d.Status WHEN 'C' THEN 'Completed' ELSE 'Pending' END StatusName, d.Remarks,
    (SELECT COUNT(*) FROM tblStaffResponses r WHERE r.AssignmentNo = d.AssignmentNo AND r.EmployeeId = d.EmployeeId) Responses
    FROM tblStaffAssignmentDetails d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId WHERE d.AssignmentNo = p_AID ORDER BY e.EmployeeName;
END//
-- staff (a comma list of codes) taken off a piece of work; one who has responded stays (547)
DROP PROCEDURE IF EXISTS uspDeleteAssignedStaff//
CREATE PROCEDURE uspDeleteAssignedStaff(IN p_Staff VARCHAR(200), IN p_AID INT)
BEGIN
  DELETE d FROM tblStaffAssignmentDetails d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId
    WHERE d.AssignmentNo = p_AID AND FIND_IN_SET(e.EmployeeCode, REPLACE(p_Staff, ' ', '')) > 0;
END//
DROP PROCEDURE IF EXISTS uspChangeStatusforStaff//
CREATE PROCEDURE uspChangeStatusforStaff(IN p_AStaff VARCHAR(200), IN p_AID INT)
BEGIN
  UPDATE tblStaffAssignmentDetails d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId SET d.Status = 'C', d.CompletedDate = NOW()
    WHERE d.AssignmentNo = p_AID AND FIND_IN_SET(e.EmployeeCode, REPLACE(p_AStaff, ' ', '')) > 0;
END//
-- an employee's responses to a piece of work (T0) and the work with the assigner's remarks (T1)
DROP PROCEDURE IF EXISTS uspGetResponses//
CREATE PROCEDURE uspGetResponses(IN p_AID INT, IN p_ECode VARCHAR(10))
BEGIN
  SELECT r.ResponseId, r.Response, r.Attachments, DATE_FORMAT(r.ResponseDate, '%d-%b-%Y') ResponseDate FROM tblStaffResponses r JOIN tblEmployees e ON e.EmployeeId = r.EmployeeId
    WHERE r.AssignmentNo = p_AID AND e.EmployeeCode = p_ECode ORDER BY r.ResponseId;
  SELECT a.AssignmentNo, a.Assignment, a.Attachments, DATE_FORMAT(a.AssignedDate, '%d-%b-%Y') AssignedDate, e.EmployeeCode, e.EmployeeName, d.Status, d.Remarks
    FROM tblStaffAssignments a JOIN tblStaffAssignmentDetails d ON d.AssignmentNo = a.AssignmentNo JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId
    WHERE a.AssignmentNo = p_AID AND e.EmployeeCode = p_ECode;
END//
DROP PROCEDURE IF EXISTS uspSaveAssignerRemarks//
CREATE PROCEDURE uspSaveAssignerRemarks(IN p_AID INT, IN p_ECode VARCHAR(10), IN p_Remarks VARCHAR(200))
BEGIN
  UPDATE tblStaffAssignmentDetails d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId SET d.Remarks = p_Remarks WHERE d.AssignmentNo = p_AID AND e.EmployeeCode = p_ECode;
END//
-- work given to me
DROP PROCEDURE IF EXISTS uspShowSelfAssignments//
CREATE PROCEDURE uspShowSelfAssignments(IN p_EID INT)
BEGIN
  SELECT a.AssignmentNo, a.Assignment, a.Attachments, DATE_FORMAT(a.AssignedDate, '%d-%b-%Y') AssignedDate, b.EmployeeName AssignedBy, d.Status,
    CASE d.Status WHEN 'C' THEN 'Completed' ELSE 'Pending' END StatusName, d.Remarks
    FROM tblStaffAssignmentDetails d JOIN tblStaffAssignments a ON a.AssignmentNo = d.AssignmentNo JOIN tblEmployees b ON b.EmployeeId = a.AssignedBy
    WHERE d.EmployeeId = p_EID ORDER BY a.AssignmentNo DESC;
END//
-- a piece of work given to me (T0) and my responses (T1)
DROP PROCEDURE IF EXISTS uspShowResponses//
CREATE PROCEDURE uspShowResponses(IN p_AID INT, IN p_EID INT)
BEGIN
  SELECT a.AssignmentNo, a.Assignment, a.Attachments, DATE_FORMAT(a.AssignedDate, '%d-%b-%Y') AssignedDate, b.EmployeeName AssignedBy, d.Status, d.Remarks
    FROM tblStaffAssignments a JOIN tblStaffAssignmentDetails d ON d.AssignmentNo = a.AssignmentNo JOIN tblEmployees b ON b.EmployeeId = a.AssignedBy
    WHERE a.AssignmentNo = p_AID AND d.EmployeeId = p_EID;
  SELECT ResponseId, Response, Attachments, DATE_FORMAT(ResponseDate, '%d-%b-%Y') ResponseDate FROM tblStaffResponses WHERE AssignmentNo = p_AID AND EmployeeId = p_EID ORDER BY ResponseId;
END//
DROP PROCEDURE IF EXISTS uspGetMaxResponseId//
CREATE PROCEDURE uspGetMaxResponseId()
BEGIN
  SELECT IFNULL(MAX(ResponseId), 0) ResponseId FROM tblStaffResponses;
END//
DROP PROCEDURE IF EXISTS uspSaveStaffReponses//
CREATE PROCEDURE uspSaveStaffReponses(IN p_RID INT, IN p_EID INT, IN p_AID INT, IN p_Response VARCHAR(200), IN p_Attachments VARCHAR(300))
BEGIN
  INSERT INTO tblStaffResponses (ResponseId, AssignmentNo, EmployeeId, Response, Attachments) VALUES (p_RID, p_AID, p_EID, p_Response, NULLIF(p_Attachments, ''));
END//
DROP PROCEDURE IF EXISTS uspGetResponseAttachments//
CREATE PROCEDURE uspGetResponseAttachments(IN p_RID INT)
BEGIN
  SELECT ResponseId, Attachments FROM tblStaffResponses WHERE ResponseId = p_RID;
END//
DROP PROCEDURE IF EXISTS uspGetAttachments//
CREATE PROCEDURE uspGetAttachments(IN p_AID INT)
BEGIN
  SELECT AssignmentNo, Attachments FROM tblStaffAssignments WHERE AssignmentNo = p_AID;
END//
-- the subjects of the class a subject belongs to
DROP PROCEDURE IF EXISTS uspFillSubjects//
CREATE PROCEDURE uspFillSubjects(IN p_SubjectId INT)
BEGIN
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm FROM tblSubjects s JOIN tblSubjects o ON o.BranchId = s.BranchId AND o.SemesterId = s.SemesterId
  WHERE o.SubjectId = p_SubjectId ORDER BY s.DisplayOrder, s.SubjectName;
END//
-- staff free in a period today (no class of theirs in their timetables, no substitution taken)
DROP PROCEDURE IF EXISTS uspShowStaff//
CREATE PROCEDURE uspShowStaff(IN p_Period INT, IN p_EmployeeId INT, IN p_DeptId INT)
BEGIN
  DECLARE v_D DATE DEFAULT CURDATE();
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, p.DepartmentCode FROM tblEmployees e LEFT JOIN tblDepartments p ON p.DepartmentId = e.DepartmentId
  WHERE e.Status <> 'R' AND (p_EmployeeId IS NULL OR e.EmployeeId <> p_EmployeeId) AND (p_DeptId IS NULL OR e.DepartmentId = p_DeptId)
    AND NOT EXISTS (SELECT 1 FROM tblFacultyAssignments f JOIN tblTimeTableDetails d ON d.SubjectId = f.SubjectId JOIN tblTimeTable t ON t.SelectionId = d.SelectionId
      AND t.SectionId = f.SectionName WHERE f.EmployeeId = e.EmployeeId AND d.Period = p_Period AND d.DayId = WEEKDAY(v_D) + 1
      AND t.SelectionId = ufnTimeTableId(t.BranchId, t.SemesterId, t.SectionId, v_D))
    AND NOT EXISTS (SELECT 1 FROM tblClassSubstitutes c WHERE c.NewEmployeeId = e.EmployeeId AND c.ADate = v_D AND c.Period = p_Period)
  ORDER BY e.EmployeeName;
END//
DROP PROCEDURE IF EXISTS uspShowAdjustedStaff//
CREATE PROCEDURE uspShowAdjustedStaff(IN p_SubjectId INT, IN p_Period INT)
BEGIN
  SELECT c.SNo, c.Period, c.OldSubjectId, e.EmployeeId, e.EmployeeCode, e.EmployeeName, c.NewSubjectId, s.SubjectName NewSubject FROM tblClassSubstitutes c
    JOIN tblEmployees e ON e.EmployeeId = c.NewEmployeeId LEFT JOIN tblSubjects s ON s.SubjectId = c.NewSubjectId
    WHERE c.ADate = CURDATE() AND c.OldSubjectId = p_SubjectId AND (p_Period IS NULL OR c.Period = p_Period);
END//
-- today's period of an absent faculty's subject given to another (SNo: a substitution to change)
DROP PROCEDURE IF EXISTS uspSaveSubstituteFaculty//
CREATE PROCEDURE uspSaveSubstituteFaculty(IN p_Period INT, IN p_newEmployeeId INT, IN p_oldEmpCode VARCHAR(20), IN p_oldSubjectId INT, IN p_newSubjectId INT, IN p_SNo INT)
BEGIN
  DECLARE v_Old INT DEFAULT (SELECT EmployeeId FROM tblEmployees WHERE EmployeeCode = p_oldEmpCode);
  IF p_SNo IS NULL THEN
    INSERT INTO tblClassSubstitutes (ADate, Period, OldEmployeeId, OldSubjectId, NewEmployeeId, NewSubjectId)
      VALUES (CURDATE(), p_Period, v_Old, p_oldSubjectId, p_newEmployeeId, NULLIF(p_newSubjectId, 0));
  ELSE
    UPDATE tblClassSubstitutes SET Period = p_Period, NewEmployeeId = p_newEmployeeId, NewSubjectId = NULLIF(p_newSubjectId, 0) WHERE SNo = p_SNo;
  END IF;
END//
-- faculty on leave today with their periods today (T0), and the substitutions made today (T1); of a HOD's department when EmployeeId heads one
DROP PROCEDURE IF EXISTS uspGetFacultyAbsentees//
CREATE PROCEDURE uspGetFacultyAbsentees(IN p_EmployeeId INT)
BEGIN
  DECLARE v_D DATE DEFAULT CURDATE();
  DECLARE v_Dept INT DEFAULT (SELECT MIN(DepartmentId) FROM tblDepartments WHERE HeadOfEmployee = p_EmployeeId);
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.Period, d.SubjectId, s.SubjectName, b.ShortName Branch, m.SemesterName, t.SectionId
    FROM tblLeaveRequests l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    JOIN tblFacultyAssignments f ON f.EmployeeId = e.EmployeeId JOIN tblTimeTableDetails d ON d.SubjectId = f.SubjectId
    JOIN tblTimeTable t ON t.SelectionId = d.SelectionId AND t.SectionId = f.SectionName JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    JOIN tblBranches b ON b.BranchId = t.BranchId JOIN tblSemesters m ON m.SemesterId = t.SemesterId
    WHERE l.Status IN ('Approved', 'Recommended', 'Pending') AND v_D BETWEEN l.FromDate AND l.ToDate AND d.DayId = WEEKDAY(v_D) + 1
      AND t.SelectionId = ufnTimeTableId(t.BranchId, t.SemesterId, t.SectionId, v_D) AND (v_Dept IS NULL OR e.DepartmentId = v_Dept)
    ORDER BY d.Period, e.EmployeeName;
  SELECT c.SNo, c.Period, c.OldSubjectId, o.EmployeeCode OldEmployeeCode, o.EmployeeName OldEmployeeName, n.EmployeeId, n.EmployeeCode, n.EmployeeName, c.NewSubjectId
    FROM tblClassSubstitutes c JOIN tblEmployees n ON n.EmployeeId = c.NewEmployeeId LEFT JOIN tblEmployees o ON o.EmployeeId = c.OldEmployeeId
    WHERE c.ADate = v_D AND (v_Dept IS NULL OR o.DepartmentId = v_Dept) ORDER BY c.Period;
END//
-- seat types: one used by a student or a fee stays (547)
DROP PROCEDURE IF EXISTS uspDeleteSeatType//
CREATE PROCEDURE uspDeleteSeatType(IN p_SeatTypeID INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblStudents WHERE SeatType = p_SeatTypeID) OR EXISTS (SELECT 1 FROM tblFeeTypes WHERE SeatTypeId = p_SeatTypeID) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'The seat type is in use';
  END IF;
  DELETE FROM tblSeatTypes WHERE SeatTypeId = p_SeatTypeID;
END//
DROP PROCEDURE IF EXISTS uspUpdateSeatType//
CREATE PROCEDURE uspUpdateSeatType(IN p_SeatType VARCHAR(100), IN p_SeatTypeID INT, IN p_SName VARCHAR(10))
BEGIN
  UPDATE tblSeatTypes SET SeatType = p_SeatType, ShortName = p_SName WHERE SeatTypeId = p_SeatTypeID;
END//
DROP PROCEDURE IF EXISTS uspInsertSeatType//
CREATE PROCEDURE uspInsertSeatType(IN p_SeatType VARCHAR(100), IN p_SName VARCHAR(10))
BEGIN
  INSERT INTO tblSeatTypes (SeatType, ShortName) VALUES (p_SeatType, p_SName);
END//
DROP PROCEDURE IF EXISTS GetSeatTypes//
CREATE PROCEDURE GetSeatTypes()
BEGIN
  SELECT SeatTypeId, SeatType, ShortName FROM tblSeatTypes ORDER BY SeatTypeId;
END//
-- the fees charged to a batch's students of a seat type and admission type (a year's, or every year's)
DROP PROCEDURE IF EXISTS uspGetFeeTypesByBatch//
CREATE PROCEDURE uspGetFeeTypesByBatch(IN p_CourseId INT, IN p_Batch INT, IN p_Year INT, IN p_SeatType INT, IN p_AdmnType CHAR(1))
BEGIN
  SELECT f.FeeTypeId, f.RevenueId, r.RevenueName, f.Amount, f.RAmount, f.FinePerDay, f.YearId, IFNULL(y.YearName, 'Every Year') YearName, f.SeatTypeId, f.AdmissionType, f.Batch
    FROM tblFeeTypes f JOIN tblRevenueHeads r ON r.RevenueId = f.RevenueId LEFT JOIN tblYears y ON y.YearId = f.YearId
    WHERE f.CourseId = p_CourseId AND f.Batch IN (0, IFNULL(p_Batch, 0)) AND (p_Year IS NULL OR f.YearId IN (0, p_Year))
      AND f.SeatTypeId IN (0, IFNULL(p_SeatType, 0)) AND f.AdmissionType IN ('A', IFNULL(p_AdmnType, 'A'))
    ORDER BY f.YearId, r.DisplayOrder, r.RevenueName;
END//
DROP PROCEDURE IF EXISTS uspgetCourseYears//
CREATE PROCEDURE uspgetCourseYears(IN p_CourseId INT)
BEGIN
  SELECT YearId, YearNo, YearName FROM tblYears WHERE CourseId = p_CourseId ORDER BY YearNo;
END//
DROP PROCEDURE IF EXISTS uspGetCounStudentsByEmployeeId//
CREATE PROCEDURE uspGetCounStudentsByEmployeeId(IN p_StaffId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName, t.SectionName FROM tblStudentCounselling c JOIN tblRollNumbers r ON r.StudentId = c.StudentId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId LEFT JOIN tblSections t ON t.SectionId = r.SectionId
    WHERE c.StaffId = p_StaffId ORDER BY r.RollNo;
END//
-- counselling notes (of a counsellor and/or a student) (T0) and the staff who wrote them (T1)
DROP PROCEDURE IF EXISTS uspGetCounsellingComments//
CREATE PROCEDURE uspGetCounsellingComments(IN p_StaffId INT, IN p_StdId INT, IN p_forprofile TINYINT(1))
BEGIN
  SELECT c.CommentId, c.StudentId, r.RollNo, r.StudentName, c.StaffId, DATE_FORMAT(c.CommentDate, '%d-%b-%Y') CouDate, c.StaffComments, c.StdComments
    FROM tblCounsellingComments c LEFT JOIN tblRollNumbers r ON r.StudentId = c.StudentId
    WHERE (p_StaffId IS NULL OR c.StaffId = p_StaffId) AND (p_StdId IS NULL OR c.StudentId = p_StdId) ORDER BY c.CommentDate, c.CommentId;
  SELECT DISTINCT e.EmployeeId, e.EmployeeCode, e.EmployeeName FROM tblCounsellingComments c JOIN tblEmployees e ON e.EmployeeId = c.StaffId
    WHERE (p_StaffId IS NULL OR c.StaffId = p_StaffId) AND (p_StdId IS NULL OR c.StudentId = p_StdId) ORDER BY e.EmployeeName;
END//
-- a counsellor's note (CommentId 0: a new one); the student's response kept when not given
DROP PROCEDURE IF EXISTS uspInsertUpdateComments//
CREATE PROCEDURE uspInsertUpdateComments(IN p_CommentId INT, IN p_StudentId INT, IN p_StaffId INT, IN p_Comments VARCHAR(500), IN p_StdComments VARCHAR(500), IN p_CommentDate VARCHAR(12))
BEGIN
  IF IFNULL(p_CommentId, 0) = 0 THEN
    INSERT INTO tblCounsellingComments (StudentId, StaffId, StaffComments, StdComments, CommentDate)
      VALUES (p_StudentId, p_StaffId, p_Comments, p_StdComments, IFNULL(ufnPageDate(p_CommentDate), CURDATE()));
  ELSE
    UPDATE tblCounsellingComments SET StaffComments = IFNULL(p_Comments, StaffComments), StdComments = IFNULL(p_StdComments, StdComments),
      CommentDate = IFNULL(ufnPageDate(p_CommentDate), CommentDate) WHERE CommentId = p_CommentId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteComments//
CREATE PROCEDURE uspDeleteComments(IN p_CommentId INT)
BEGIN
  DELETE FROM tblCounsellingComments WHERE CommentId = p_CommentId;
END//
DROP PROCEDURE IF EXISTS uspGetStudentsWithNoCounsStaffAssigned//
CREATE PROCEDURE uspGetStudentsWithNoCounsStaffAssigned(IN p_CourseId INT, IN p_BranchId INT, IN p_SectionId INT, IN p_SemesterId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName FROM tblRollNumbers r
  WHERE r.CId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) AND r.SemesterId = p_SemesterId AND (IFNULL(p_SectionId, 0) = 0 OR r.SectionId = p_SectionId)
    AND NOT EXISTS (SELECT 1 FROM tblStudentCounselling c WHERE c.StudentId = r.StudentId) ORDER BY r.RollNo;
END//
-- a class's (or a student's) counsellors (T0) and counselling notes (T1)
DROP PROCEDURE IF EXISTS uspGetCounsellingDetailsByCourse//
CREATE PROCEDURE uspGetCounsellingDetailsByCourse(IN p_CId INT, IN p_BId INT, IN p_SecId INT, IN p_SemId INT, IN p_StdId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, e.EmployeeId, e.EmployeeCode, e.EmployeeName FROM tblRollNumbers r
    LEFT JOIN tblStudentCounselling c ON c.StudentId = r.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = c.StaffId
    WHERE r.CId = p_CId AND (IFNULL(p_BId, 0) = 0 OR r.BranchId = p_BId) AND r.SemesterId = p_SemId AND (IFNULL(p_SecId, 0) = 0 OR r.SectionId = p_SecId)
      AND (p_StdId IS NULL OR r.StudentId = p_StdId) ORDER BY r.RollNo;
  SELECT m.CommentId, m.StudentId, r.RollNo, m.StaffId, e.EmployeeName, DATE_FORMAT(m.CommentDate, '%d-%b-%Y') CouDate, m.StaffComments, m.StdComments
    FROM tblCounsellingComments m JOIN tblRollNumbers r ON r.StudentId = m.StudentId JOIN tblEmployees e ON e.EmployeeId = m.StaffId
    WHERE r.CId = p_CId AND (IFNULL(p_BId, 0) = 0 OR r.BranchId = p_BId) AND r.SemesterId = p_SemId AND (IFNULL(p_SecId, 0) = 0 OR r.SectionId = p_SecId)
      AND (p_StdId IS NULL OR r.StudentId = p_StdId) ORDER BY r.RollNo, m.CommentDate, m.CommentId;
END//
-- a counsellor's students (T0) and notes (T1)
DROP PROCEDURE IF EXISTS uspGetCounsellingDetailsByEmployee//
CREATE PROCEDURE uspGetCounsellingDetailsByEmployee(IN p_EmpId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName, r.SectionId,
    (SELECT COUNT(*) FROM tblCounsellingComments x WHERE x.StudentId = r.StudentId AND x.StaffId = c.StaffId) Counsellings
    FROM tblStudentCounselling c JOIN tblRollNumbers r ON r.StudentId = c.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
    WHERE c.StaffId = p_EmpId ORDER BY r.RollNo;
  SELECT x.CommentId, x.StudentId, r.RollNo, DATE_FORMAT(x.CommentDate, '%d-%b-%Y') CouDate, x.StaffComments, x.StdComments FROM tblCounsellingComments x
    JOIN tblRollNumbers r ON r.StudentId = x.StudentId WHERE x.StaffId = p_EmpId ORDER BY r.RollNo, x.CommentDate, x.CommentId;
END//
DELIMITER ;
