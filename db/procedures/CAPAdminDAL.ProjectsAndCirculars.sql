DELIMITER //
-- Mode P: the projects of a class (SectionId 0: every section); Mode D: one project, a row for each of its students
DROP PROCEDURE IF EXISTS uspGetAcademicProjects//
CREATE PROCEDURE uspGetAcademicProjects(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_Mode CHAR(1), IN p_ProjectId INT)
BEGIN
  IF p_Mode = 'D' THEN
    SELECT p.ProjectId, p.ProjectName, p.CourseId, p.BranchId, p.SemesterId, p.SectionId, p.GuideId, e.EmployeeName GuideName, p.Batch, p.ProjectType, p.AccNo,
        p.SubmitInLibrary, p.ReportFileExtension, p.AbstractFileExtension, d.StudentId, r.RollNo, IFNULL(r.StudentName, s.FullName) StudentName
      FROM tblProjects p JOIN tblEmployees e ON e.EmployeeId = p.GuideId LEFT JOIN tblProjectDetails d ON d.ProjectId = p.ProjectId
      LEFT JOIN tblStudents s ON s.StudentId = d.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = d.StudentId
      WHERE p.ProjectId = p_ProjectId ORDER BY r.RollNo;
  ELSE
    SELECT p.ProjectId, p.ProjectName, p.GuideId, e.EmployeeName GuideName, p.SectionId, sc.SectionName, p.Batch, p.ProjectType, p.AccNo, p.SubmitInLibrary,
        p.ReportFileExtension, p.AbstractFileExtension, COUNT(d.StudentId) NoOfStudents,
        GROUP_CONCAT(r.RollNo ORDER BY r.RollNo SEPARATOR ', ') RollNos, GROUP_CONCAT(r.StudentName ORDER BY r.RollNo SEPARATOR ', ') Students
      FROM tblProjects p JOIN tblEmployees e ON e.EmployeeId = p.GuideId LEFT JOIN tblSections sc ON sc.SectionId = p.SectionId
      LEFT JOIN tblProjectDetails d ON d.ProjectId = p.ProjectId LEFT JOIN tblRollNumbers r ON r.StudentId = d.StudentId
      WHERE (p_CourseId IS NULL OR p.CourseId = p_CourseId) AND p.BranchId = p_BranchId AND p.SemesterId = p_SemesterId
        AND (IFNULL(p_SectionId, 0) = 0 OR p.SectionId = p_SectionId)
      GROUP BY p.ProjectId ORDER BY p.SectionId, p.ProjectName;
  END IF;
END//
-- a new project (ProjectId 0) or a change; its students are written next by the caller, so a change drops the old ones
DROP PROCEDURE IF EXISTS uspInsertUpdateAcademicProject//
CREATE PROCEDURE uspInsertUpdateAcademicProject(INOUT p_ProjectId INT, IN p_ProjectName VARCHAR(100), IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT,
  IN p_SectionId INT, IN p_GuideId INT, IN p_Batch INT, IN p_SubmitInLibrary TINYINT(1), IN p_projecttype CHAR(1), IN p_accno VARCHAR(20), IN p_ReportFileExtension VARCHAR(5))
BEGIN
  IF IFNULL(p_ProjectId, 0) = 0 THEN
    INSERT INTO tblProjects (ProjectName, CourseId, BranchId, SemesterId, SectionId, GuideId, Batch, SubmitInLibrary, ProjectType, AccNo, ReportFileExtension)
      VALUES (p_ProjectName, p_CourseId, p_BranchId, p_SemesterId, IFNULL(NULLIF(p_SectionId, 0), 1), p_GuideId, p_Batch, IFNULL(p_SubmitInLibrary, 0),
        IFNULL(p_projecttype, 'I'), p_accno, p_ReportFileExtension);
    SET p_ProjectId = LAST_INSERT_ID();
  ELSE
    UPDATE tblProjects SET ProjectName = p_ProjectName, CourseId = p_CourseId, BranchId = p_BranchId, SemesterId = p_SemesterId,
        SectionId = IFNULL(NULLIF(p_SectionId, 0), SectionId), GuideId = p_GuideId, Batch = IFNULL(p_Batch, Batch),
        SubmitInLibrary = IFNULL(p_SubmitInLibrary, SubmitInLibrary), ProjectType = IFNULL(p_projecttype, ProjectType), AccNo = IFNULL(p_accno, AccNo),
        ReportFileExtension = IFNULL(p_ReportFileExtension, ReportFileExtension)
      WHERE ProjectId = p_ProjectId;
    DELETE FROM tblProjectDetails WHERE ProjectId = p_ProjectId;
  END IF;
END//
-- the reviews a guide has made of his projects
DROP PROCEDURE IF EXISTS uspGetProjectReviews//
CREATE PROCEDURE uspGetProjectReviews(IN p_GuideId INT)
BEGIN
  SELECT v.ReviewId, v.ProjectId, p.ProjectName, b.ShortName Branch, sm.SemesterName Semester, DATE_FORMAT(v.DOR, '%d-%b-%Y') DOR, v.PercComplete, v.Remarks
    FROM tblProjectReviews v JOIN tblProjects p ON p.ProjectId = v.ProjectId JOIN tblBranches b ON b.BranchId = p.BranchId
    LEFT JOIN tblSemesters sm ON sm.SemesterId = p.SemesterId
    WHERE p.GuideId = p_GuideId ORDER BY v.DOR DESC, p.ProjectName;
END//
-- the projects a guide has, with the last review
DROP PROCEDURE IF EXISTS uspGetProjectsByEmployeId//
CREATE PROCEDURE uspGetProjectsByEmployeId(IN p_GuideId INT)
BEGIN
  SELECT p.ProjectId, p.ProjectName, p.CourseId, p.BranchId, b.ShortName Branch, p.SemesterId, sm.SemesterName Semester, p.SectionId, sc.SectionName, p.Batch,
      p.ProjectType, (SELECT COUNT(*) FROM tblProjectDetails d WHERE d.ProjectId = p.ProjectId) NoOfStudents,
      (SELECT MAX(v.PercComplete) FROM tblProjectReviews v WHERE v.ProjectId = p.ProjectId) PercComplete,
      (SELECT DATE_FORMAT(MAX(v.DOR), '%d-%b-%Y') FROM tblProjectReviews v WHERE v.ProjectId = p.ProjectId) LastReviewDate
    FROM tblProjects p JOIN tblBranches b ON b.BranchId = p.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = p.SemesterId
    LEFT JOIN tblSections sc ON sc.SectionId = p.SectionId
    WHERE p.GuideId = p_GuideId ORDER BY p.ProjectName;
END//
-- mode I puts a review in, U changes it, D removes it
DROP PROCEDURE IF EXISTS uspInsertUpdateDeleteProjectReview//
CREATE PROCEDURE uspInsertUpdateDeleteProjectReview(IN p_ReviewId INT, IN p_ProjectId INT, IN p_GuideId INT, IN p_DOR VARCHAR(11), IN p_PercComplete INT,
  IN p_Remarks VARCHAR(200), IN p_mode CHAR(1))
BEGIN
  IF p_mode = 'D' THEN
    DELETE FROM tblProjectReviews WHERE ReviewId = p_ReviewId;
  ELSEIF p_mode = 'U' THEN
    UPDATE tblProjectReviews SET DOR = fnToDate(p_DOR), PercComplete = p_PercComplete, Remarks = p_Remarks WHERE ReviewId = p_ReviewId;
  ELSE
    IF fnToDate(p_DOR) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid review date'; END IF;
    INSERT INTO tblProjectReviews (ProjectId, GuideId, DOR, PercComplete, Remarks) VALUES (p_ProjectId, p_GuideId, fnToDate(p_DOR), p_PercComplete, p_Remarks);
  END IF;
END//
-- the last review of each project of a department's branches
DROP PROCEDURE IF EXISTS uspRecentReviewsByDepartmentId//
CREATE PROCEDURE uspRecentReviewsByDepartmentId(IN p_DepartmentId INT)
BEGIN
  SELECT p.ProjectId, p.ProjectName, b.ShortName Branch, sm.SemesterName Semester, sc.SectionName, e.EmployeeName GuideName,
      DATE_FORMAT(v.DOR, '%d-%b-%Y') DOR, v.PercComplete, v.Remarks
    FROM tblProjects p JOIN tblBranches b ON b.BranchId = p.BranchId JOIN tblEmployees e ON e.EmployeeId = p.GuideId
    LEFT JOIN tblSemesters sm ON sm.SemesterId = p.SemesterId LEFT JOIN tblSections sc ON sc.SectionId = p.SectionId
    JOIN tblProjectReviews v ON v.ProjectId = p.ProjectId AND v.DOR = (SELECT MAX(x.DOR) FROM tblProjectReviews x WHERE x.ProjectId = p.ProjectId)
    WHERE b.DepartmentId = p_DepartmentId ORDER BY v.DOR DESC, p.ProjectName;
END//
-- the reviews of one project (EmployeeId 0: whoever made them)
DROP PROCEDURE IF EXISTS uspProjectReviewDetails//
CREATE PROCEDURE uspProjectReviewDetails(IN p_EmployeeId INT, IN p_ProjectId INT)
BEGIN
  SELECT v.ReviewId, v.ProjectId, p.ProjectName, v.GuideId, e.EmployeeName GuideName, DATE_FORMAT(v.DOR, '%d-%b-%Y') DOR, v.PercComplete, v.Remarks
    FROM tblProjectReviews v JOIN tblProjects p ON p.ProjectId = v.ProjectId JOIN tblEmployees e ON e.EmployeeId = v.GuideId
    WHERE v.ProjectId = p_ProjectId AND (IFNULL(p_EmployeeId, 0) = 0 OR v.GuideId = p_EmployeeId) ORDER BY v.DOR;
END//
-- FileType R: the project report's file, A: the abstract's
DROP PROCEDURE IF EXISTS uspUpdateProjectFileExtension//
CREATE PROCEDURE uspUpdateProjectFileExtension(IN p_ProjectId INT, IN p_FileExtension VARCHAR(5), IN p_FileType CHAR(1))
BEGIN
  IF p_FileType = 'A' THEN UPDATE tblProjects SET AbstractFileExtension = p_FileExtension WHERE ProjectId = p_ProjectId;
  ELSE UPDATE tblProjects SET ReportFileExtension = p_FileExtension WHERE ProjectId = p_ProjectId;
  END IF;
END//
-- called by CAPAdminDAL.ProjectSearch (SearchWord, RollNo: the academic projects whose title, account number, guide or a student's
-- name or roll number holds the word; a roll number limits them to his branch) and by CAPEmpDAL.ProjectSearch / GetProjectDetails
-- (no RollNo: the library's project reports by a word, or one by ProjectId)
DROP PROCEDURE IF EXISTS uspProjectSearch//
CREATE PROCEDURE uspProjectSearch(IN p_SearchWord VARCHAR(50), IN p_RollNo VARCHAR(15), IN p_ProjectId INT)
BEGIN
  DECLARE v_Word VARCHAR(52) DEFAULT CONCAT('%', IFNULL(p_SearchWord, ''), '%');
  IF p_RollNo IS NULL THEN
    SELECT p.SlNo ProjectId, p.Title, p.ProjectGuide, p.StudentNames, p.TeamSize, p.Place, p.Year, c.CourseName, b.BranchName
      FROM tblLibraryProjects p LEFT JOIN tblCourses c ON c.CourseId = p.CourseId LEFT JOIN tblBranches b ON b.BranchId = p.BranchId
      WHERE IF(p_ProjectId IS NOT NULL, p.SlNo = p_ProjectId, CONCAT_WS(' ', p.Title, p.ProjectGuide, p.StudentNames) LIKE v_Word)
      ORDER BY p.Year DESC, p.Title;
  ELSE
    SELECT p.ProjectId, p.ProjectName, b.ShortName Branch, sm.SemesterName Semester, p.Batch, e.EmployeeName GuideName, p.ProjectType, p.AccNo,
        p.SubmitInLibrary, p.ReportFileExtension, p.AbstractFileExtension,
        (SELECT GROUP_CONCAT(r.RollNo ORDER BY r.RollNo SEPARATOR ', ') FROM tblProjectDetails d JOIN tblRollNumbers r ON r.StudentId = d.StudentId WHERE d.ProjectId = p.ProjectId) RollNos
      FROM tblProjects p JOIN tblBranches b ON b.BranchId = p.BranchId JOIN tblEmployees e ON e.EmployeeId = p.GuideId
      LEFT JOIN tblSemesters sm ON sm.SemesterId = p.SemesterId
      WHERE (p.ProjectName LIKE v_Word OR p.AccNo LIKE v_Word OR e.EmployeeName LIKE v_Word
          OR EXISTS (SELECT 1 FROM tblProjectDetails d JOIN tblRollNumbers r ON r.StudentId = d.StudentId WHERE d.ProjectId = p.ProjectId AND (r.RollNo LIKE v_Word OR r.StudentName LIKE v_Word)))
        AND (p_RollNo = '' OR p.BranchId = (SELECT BranchId FROM tblRollNumbers WHERE RollNo = p_RollNo))
      ORDER BY p.ProjectName;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateStudentAchievement//
CREATE PROCEDURE uspInsertUpdateStudentAchievement(IN p_SerialNo INT, IN p_RollNo VARCHAR(15), IN p_DOA VARCHAR(11), IN p_Remarks VARCHAR(200))
BEGIN
  DECLARE v_Id INT; DECLARE v_Sem INT;
  SELECT StudentId, SemesterId INTO v_Id, v_Sem FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  IF fnToDate(p_DOA) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblStudentAchievements (StudentId, SemesterId, DOA, Remarks) VALUES (v_Id, v_Sem, fnToDate(p_DOA), p_Remarks);
  ELSE
    UPDATE tblStudentAchievements SET StudentId = v_Id, DOA = fnToDate(p_DOA), Remarks = p_Remarks WHERE SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateStudentPresentation//
CREATE PROCEDURE uspInsertUpdateStudentPresentation(IN p_PPId INT, IN p_RollNo VARCHAR(15), IN p_PresentationDate VARCHAR(11), IN p_Remarks VARCHAR(200))
BEGIN
  DECLARE v_Id INT; DECLARE v_Sem INT;
  SELECT StudentId, SemesterId INTO v_Id, v_Sem FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  IF fnToDate(p_PresentationDate) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  IF IFNULL(p_PPId, 0) = 0 THEN
    INSERT INTO tblStudentPresentations (StudentId, SemesterId, PresentationDate, Remarks) VALUES (v_Id, v_Sem, fnToDate(p_PresentationDate), p_Remarks);
  ELSE
    UPDATE tblStudentPresentations SET StudentId = v_Id, PresentationDate = fnToDate(p_PresentationDate), Remarks = p_Remarks WHERE PPId = p_PPId;
  END IF;
END//
-- mode A: a student's achievements, P: his presentations; those of his present semester unless AllSemesters
DROP PROCEDURE IF EXISTS uspGetStudentAchievements//
CREATE PROCEDURE uspGetStudentAchievements(IN p_RollNo VARCHAR(15), IN p_mode CHAR(1), IN p_AllSemesters TINYINT(1))
BEGIN
  IF p_mode = 'P' THEN
    SELECT a.PPId, a.PPId SerialNo, r.RollNo, r.StudentName, sm.SemesterName Semester, DATE_FORMAT(a.PresentationDate, '%d-%b-%Y') PresentationDate, a.Remarks
      FROM tblStudentPresentations a JOIN tblRollNumbers r ON r.StudentId = a.StudentId LEFT JOIN tblSemesters sm ON sm.SemesterId = a.SemesterId
      WHERE r.RollNo = p_RollNo AND (IFNULL(p_AllSemesters, 0) = 1 OR a.SemesterId = r.SemesterId) ORDER BY a.PresentationDate;
  ELSE
    SELECT a.SerialNo, r.RollNo, r.StudentName, sm.SemesterName Semester, DATE_FORMAT(a.DOA, '%d-%b-%Y') DOA, a.Remarks
      FROM tblStudentAchievements a JOIN tblRollNumbers r ON r.StudentId = a.StudentId LEFT JOIN tblSemesters sm ON sm.SemesterId = a.SemesterId
      WHERE r.RollNo = p_RollNo AND (IFNULL(p_AllSemesters, 0) = 1 OR a.SemesterId = r.SemesterId) ORDER BY a.DOA;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteStudentAchievement//
CREATE PROCEDURE uspDeleteStudentAchievement(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblStudentAchievements WHERE SerialNo = p_SerialNo;
END//
DROP PROCEDURE IF EXISTS uspDeleteStudentPresentation//
CREATE PROCEDURE uspDeleteStudentPresentation(IN p_PPId INT)
BEGIN
  DELETE FROM tblStudentPresentations WHERE PPId = p_PPId;
END//
-- report type A: achievements, P: presentations, of the students of a course; each filter left out means all
DROP PROCEDURE IF EXISTS uspgetachievements//
CREATE PROCEDURE uspgetachievements(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_section INT, IN p_batch INT, IN p_reporttype CHAR(1),
  IN p_fromdate DATETIME, IN p_todate DATETIME)
BEGIN
  SELECT r.RollNo, r.StudentName, b.ShortName Branch, sm.SemesterName Semester, sc.SectionName Section, DATE_FORMAT(a.ADate, '%d-%b-%Y') EventDate, a.Remarks
    FROM (SELECT StudentId, SemesterId, DOA ADate, Remarks FROM tblStudentAchievements WHERE IFNULL(p_reporttype, 'A') <> 'P'
          UNION ALL SELECT StudentId, SemesterId, PresentationDate, Remarks FROM tblStudentPresentations WHERE p_reporttype = 'P') a
    JOIN tblRollNumbers r ON r.StudentId = a.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSemesters sm ON sm.SemesterId = a.SemesterId LEFT JOIN tblSections sc ON sc.SectionId = r.SectionId
    WHERE r.CId = p_courseid AND (p_branchid IS NULL OR r.BranchId = p_branchid) AND (p_semesterid IS NULL OR a.SemesterId = p_semesterid)
      AND (p_section IS NULL OR r.SectionId = p_section) AND (p_batch IS NULL OR r.Batch = p_batch)
      AND (p_fromdate IS NULL OR a.ADate >= DATE(p_fromdate)) AND (p_todate IS NULL OR a.ADate <= DATE(p_todate))
    ORDER BY b.ShortName, r.RollNo, a.ADate;
END//
-- mode D removes one shift's day
DROP PROCEDURE IF EXISTS uspSaveStaffWorkingHours//
CREATE PROCEDURE uspSaveStaffWorkingHours(IN p_mode CHAR(1), IN p_shiftid INT, IN p_dayid INT)
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblStaffWorkingHours WHERE ShiftId = p_shiftid AND DayId = p_dayid; END IF;
END//
DROP PROCEDURE IF EXISTS uspGetStaffWorkingHours//
CREATE PROCEDURE uspGetStaffWorkingHours()
BEGIN
  SELECT ShiftId, DayId, ELT(DayId + 1, 'Sunday', 'Monday', 'Tuesday', 'Wednesday', 'Thursday', 'Friday', 'Saturday') DayName, OnDutyTime, OffDutyTime,
      LateInAllowance, Duration
    FROM tblStaffWorkingHours ORDER BY ShiftId, DayId;
END//
-- a group (no ParentId) or a member of group ParentId; a new one when GroupId is not given
DROP PROCEDURE IF EXISTS uspInsertUpdateGroupMember//
CREATE PROCEDURE uspInsertUpdateGroupMember(IN p_GroupId INT, IN p_GroupName VARCHAR(50), IN p_ParentId INT, IN p_Mobile VARCHAR(15))
BEGIN
  SET p_ParentId = NULLIF(p_ParentId, 0);
  IF EXISTS (SELECT 1 FROM tblGroupMembers WHERE GroupName = p_GroupName AND ParentId <=> p_ParentId AND GroupId <> IFNULL(p_GroupId, 0)) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1062, MESSAGE_TEXT = 'Duplicate entry';
  END IF;
  IF IFNULL(p_GroupId, 0) = 0 THEN
    INSERT INTO tblGroupMembers (GroupName, ParentId, Mobile) VALUES (p_GroupName, p_ParentId, p_Mobile);
  ELSE
    UPDATE tblGroupMembers SET GroupName = p_GroupName, ParentId = IFNULL(p_ParentId, ParentId), Mobile = IFNULL(p_Mobile, Mobile) WHERE GroupId = p_GroupId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteGroupMember//
CREATE PROCEDURE uspDeleteGroupMember(IN p_GroupId INT)
BEGIN
  DELETE FROM tblGroupMembers WHERE GroupId = p_GroupId;
END//
-- no GroupId: the groups, with their number of members; a GroupId: its members
DROP PROCEDURE IF EXISTS uspGetGroupMembers//
CREATE PROCEDURE uspGetGroupMembers(IN p_GroupId INT)
BEGIN
  IF p_GroupId IS NULL THEN
    SELECT g.GroupId, g.GroupName, (SELECT COUNT(*) FROM tblGroupMembers m WHERE m.ParentId = g.GroupId) NoOfMembers
      FROM tblGroupMembers g WHERE g.ParentId IS NULL ORDER BY g.GroupName;
  ELSE
    SELECT GroupId MemberId, GroupName MemberName, Mobile MobileNo, ParentId GroupId FROM tblGroupMembers WHERE ParentId = p_GroupId ORDER BY GroupName;
  END IF;
END//
-- a new circular (SerialNo 0) or a change; a staff circular is sent to the staff of the departments in Circular_To (all when empty) of the employee type
DROP PROCEDURE IF EXISTS uspInsertUpdateCircular//
CREATE PROCEDURE uspInsertUpdateCircular(INOUT p_SerialNo INT, IN p_Subject VARCHAR(100), IN p_Description VARCHAR(500), IN p_CicularDate VARCHAR(11),
  IN p_Cicular_From CHAR(1), IN p_Circular_To VARCHAR(100), IN p_Circular_Type CHAR(1), IN p_DepartmentId INT, IN p_FileExtension VARCHAR(10), IN p_employeetype CHAR(1))
BEGIN
  DECLARE v_To VARCHAR(100) DEFAULT REPLACE(TRIM(BOTH ',' FROM IFNULL(p_Circular_To, '')), ' ', '');
  IF fnToDate(p_CicularDate) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid circular date'; END IF;
  IF v_To IN ('0', 'All', 'A') THEN SET v_To = ''; END IF;
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblCirculars (Subject, Description, CircularDate, CircularFrom, CircularTo, CircularType, DepartmentId, FileExtension, EmployeeType)
      VALUES (p_Subject, p_Description, fnToDate(p_CicularDate), p_Cicular_From, v_To, IFNULL(p_Circular_Type, 'S'), NULLIF(p_DepartmentId, 0),
        NULLIF(p_FileExtension, ''), p_employeetype);
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblCirculars SET Subject = p_Subject, Description = p_Description, CircularDate = fnToDate(p_CicularDate), CircularFrom = p_Cicular_From,
        CircularTo = v_To, CircularType = IFNULL(p_Circular_Type, CircularType), DepartmentId = NULLIF(p_DepartmentId, 0),
        FileExtension = IFNULL(NULLIF(p_FileExtension, ''), FileExtension), EmployeeType = p_employeetype
      WHERE SerialNo = p_SerialNo;
    DELETE FROM tblCircularDetails WHERE SerialNo = p_SerialNo
      AND EmployeeId NOT IN (SELECT EmployeeId FROM tblEmployees WHERE Status <> 'R' AND (v_To = '' OR FIND_IN_SET(DepartmentId, v_To))
        AND (p_employeetype IS NULL OR EmployeeType = p_employeetype));
  END IF;
  IF IFNULL(p_Circular_Type, 'S') = 'E' THEN
    INSERT IGNORE INTO tblCircularDetails (SerialNo, EmployeeId)
      SELECT p_SerialNo, EmployeeId FROM tblEmployees WHERE Status <> 'R' AND (v_To = '' OR FIND_IN_SET(DepartmentId, v_To))
        AND (p_employeetype IS NULL OR EmployeeType = p_employeetype);
  END IF;
END//
-- circulars: one (SerialNo), those of a day or later (CircularDate), of a type (S students, E staff), those a student (RollNo: his branch)
-- or a department (DeptId) gets, or those sent to an employee (with whether he read them); newest first
DROP PROCEDURE IF EXISTS uspGetCirculars//
CREATE PROCEDURE uspGetCirculars(IN p_SerialNo INT, IN p_CircularDate VARCHAR(11), IN p_CircularType CHAR(1), IN p_RollNo VARCHAR(15), IN p_DeptId INT, IN p_employeeid INT)
BEGIN
  DECLARE v_Branch INT;
  IF p_RollNo IS NOT NULL THEN SELECT BranchId INTO v_Branch FROM tblRollNumbers WHERE RollNo = p_RollNo; END IF;
  SELECT c.SerialNo, c.Subject, c.Description, DATE_FORMAT(c.CircularDate, '%d-%b-%Y') CircularDate, c.CircularFrom, c.CircularTo, c.CircularType,
      c.DepartmentId, dp.DepartmentName, c.FileExtension, c.EmployeeType, d.ReadStatus
    FROM tblCirculars c LEFT JOIN tblDepartments dp ON dp.DepartmentId = c.DepartmentId
    LEFT JOIN tblCircularDetails d ON d.SerialNo = c.SerialNo AND d.EmployeeId = p_employeeid
    WHERE (p_SerialNo IS NULL OR c.SerialNo = p_SerialNo) AND (p_CircularType IS NULL OR c.CircularType = p_CircularType)
      AND (IFNULL(p_CircularDate, '') = '' OR c.CircularDate >= fnToDate(p_CircularDate))
      AND (p_RollNo IS NULL OR (v_Branch IS NOT NULL AND (c.CircularTo = '' OR FIND_IN_SET(v_Branch, c.CircularTo))))
      AND (p_DeptId IS NULL OR p_DeptId = 0 OR c.CircularTo = '' OR FIND_IN_SET(p_DeptId, c.CircularTo))
      AND (p_employeeid IS NULL OR d.EmployeeId IS NOT NULL)
    ORDER BY c.CircularDate DESC, c.SerialNo DESC;
END//
DROP PROCEDURE IF EXISTS uspDeleteCircular//
CREATE PROCEDURE uspDeleteCircular(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblCirculars WHERE SerialNo = p_SerialNo;
END//
-- a letter to parents (SerialNo 0: a new one); the caller then writes the students it went to
DROP PROCEDURE IF EXISTS uspSaveParentsCorrespondence//
CREATE PROCEDURE uspSaveParentsCorrespondence(INOUT p_SerialNo INT, IN p_SendMode CHAR(1), IN p_Subject VARCHAR(100), IN p_Content VARCHAR(200),
  IN p_SendDate VARCHAR(20), IN p_RefNo VARCHAR(10))
BEGIN
  DECLARE v_Date DATETIME DEFAULT IFNULL(fnToDate(p_SendDate), NOW());
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblParentsLetters (SendMode, Subject, Content, SendDate, RefNo) VALUES (p_SendMode, p_Subject, p_Content, v_Date, p_RefNo);
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblParentsLetters SET SendMode = p_SendMode, Subject = p_Subject, Content = p_Content, SendDate = v_Date, RefNo = p_RefNo WHERE SerialNo = p_SerialNo;
    DELETE FROM tblParentsCorrespondenceStudents WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- the letters sent to a student's parents, with their response
DROP PROCEDURE IF EXISTS uspGetParentsCorrespondenceDetails//
CREATE PROCEDURE uspGetParentsCorrespondenceDetails(IN p_RollNo VARCHAR(15))
BEGIN
  SELECT l.SerialNo, l.RefNo, l.Subject, l.Content, DATE_FORMAT(l.SendDate, '%d-%b-%Y') SendDate, l.SendMode,
      CASE l.SendMode WHEN 'P' THEN 'Post' WHEN 'E' THEN 'E-Mail' WHEN 'S' THEN 'SMS' WHEN 'C' THEN 'Courier' ELSE l.SendMode END SendModeName,
      s.StudentId, r.RollNo, r.StudentName, s.ParentResponse, s.Remarks
    FROM tblParentsLetters l JOIN tblParentsCorrespondenceStudents s ON s.SerialNo = l.SerialNo JOIN tblRollNumbers r ON r.StudentId = s.StudentId
    WHERE r.RollNo = p_RollNo ORDER BY l.SendDate DESC, l.SerialNo DESC;
END//
DELIMITER ;
