DELIMITER //
DROP PROCEDURE IF EXISTS uspInsertUpdateLabBatches//
CREATE PROCEDURE uspInsertUpdateLabBatches(IN p_BatchId INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_NoOfBatches INT, IN p_SectionId INT)
BEGIN
  IF IFNULL(p_BatchId, 0) = 0 THEN
    INSERT INTO tblLabBatches (CourseId, BranchId, SemesterId, SectionId, NoOfBatches)
    VALUES (p_CourseId, p_BranchId, p_SemesterId, IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId), p_NoOfBatches);
  ELSE
    UPDATE tblLabBatches SET CourseId = p_CourseId, BranchId = p_BranchId, SemesterId = p_SemesterId,
      SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId), NoOfBatches = p_NoOfBatches WHERE BatchId = p_BatchId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLabBatches//
CREATE PROCEDURE uspGetLabBatches(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT)
BEGIN
  SELECT l.BatchId, l.CourseId, l.BranchId, b.ShortName BranchName, l.SemesterId, s.SemesterName, l.SectionId, x.SectionName, l.NoOfBatches
  FROM tblLabBatches l JOIN tblBranches b ON b.BranchId = l.BranchId JOIN tblSemesters s ON s.SemesterId = l.SemesterId
  LEFT JOIN tblSections x ON x.SectionId = l.SectionId
  WHERE (IFNULL(p_CourseId, 0) = 0 OR l.CourseId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR l.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR l.SemesterId = p_SemesterId) AND (IFNULL(p_SectionId, 0) = 0 OR l.SectionId = p_SectionId)
  ORDER BY b.ShortName, s.SemesterNo, l.SectionId;
END//
DROP PROCEDURE IF EXISTS uspDeleteLabBatch//
CREATE PROCEDURE uspDeleteLabBatch(IN p_BatchId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblLabBatches l JOIN tblRollNumbers r ON r.BranchId = l.BranchId AND r.SemesterId = l.SemesterId AND r.SectionId = l.SectionId
             JOIN tblBatchesDetails d ON d.StudentId = r.StudentId WHERE l.BatchId = p_BatchId) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Students are placed in these batches';
  END IF;
  DELETE FROM tblLabBatches WHERE BatchId = p_BatchId;
END//
DROP PROCEDURE IF EXISTS uspGetCourses//
CREATE PROCEDURE uspGetCourses(IN p_AllCoursesAlso TINYINT(1))
BEGIN
  SELECT CourseId, CourseName, Duration FROM (SELECT 0 CourseId, 'All' CourseName, 0 Duration, 0 o FROM DUAL WHERE p_AllCoursesAlso = 1
    UNION ALL SELECT CourseId, CourseName, Duration, 1 FROM tblCourses) c ORDER BY o, CourseName;
END//
DROP PROCEDURE IF EXISTS uspGetSemesters//
CREATE PROCEDURE uspGetSemesters(IN p_CourseId INT)
BEGIN
  SELECT s.SemesterId, s.SemesterName, s.SemesterNo, s.YearId, y.YearName, s.Regulation FROM tblSemesters s JOIN tblYears y ON y.YearId = s.YearId
  WHERE s.CourseId = p_CourseId ORDER BY s.SemesterNo;
END//
-- the classes running: each course's semesters with their regulation and the students on the rolls
DROP PROCEDURE IF EXISTS uspGetAcademicInstuctionDetails//
CREATE PROCEDURE uspGetAcademicInstuctionDetails()
BEGIN
  SELECT c.CourseId, c.CourseName, s.SemesterId, y.YearName, s.SemesterName, s.Regulation,
    (SELECT CONCAT(FromYear, '-', ToYear) FROM tblAcadamicYear LIMIT 1) AcadamicYear, COUNT(r.StudentId) NoOfStudents
  FROM tblSemesters s JOIN tblCourses c ON c.CourseId = s.CourseId JOIN tblYears y ON y.YearId = s.YearId
  LEFT JOIN tblRollNumbers r ON r.SemesterId = s.SemesterId
  GROUP BY c.CourseId, c.CourseName, s.SemesterId, y.YearName, s.SemesterName, s.Regulation, s.SemesterNo ORDER BY c.CourseName, s.SemesterNo;
END//
DROP PROCEDURE IF EXISTS uspGetBranchesByCourse//
CREATE PROCEDURE uspGetBranchesByCourse(IN p_Course VARCHAR(10))
BEGIN
  SELECT b.BranchId, b.BranchName, b.ShortName, b.BranchCode, b.CourseId, b.DepartmentId, b.Sections FROM tblBranches b JOIN tblCourses c ON c.CourseId = b.CourseId
  WHERE c.CourseName = p_Course OR CAST(c.CourseId AS CHAR) = p_Course ORDER BY b.BranchName;
END//
DROP PROCEDURE IF EXISTS uspGetBranchesByCourseAndDepartment//
CREATE PROCEDURE uspGetBranchesByCourseAndDepartment(IN p_CourseId INT, IN p_DepartmentId INT)
BEGIN
  SELECT BranchId, BranchName, ShortName, BranchCode, CourseId, DepartmentId, Sections FROM tblBranches
  WHERE CourseId = p_CourseId AND (IFNULL(p_DepartmentId, 0) = 0 OR DepartmentId = p_DepartmentId) ORDER BY BranchName;
END//
-- the subjects of a class: of the regulation asked, else of the batch's regulation (Batch), else of the semester's; IsAll: every regulation
DROP PROCEDURE IF EXISTS uspGetSubjects//
CREATE PROCEDURE uspGetSubjects(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_IsAll TINYINT(1), IN p_Regulation VARCHAR(15), IN p_Batch INT)
BEGIN
  DECLARE v_Reg VARCHAR(15) DEFAULT p_Regulation;
  IF v_Reg IS NULL AND p_Batch IS NOT NULL THEN SELECT Regulation INTO v_Reg FROM tblBatchRegulation WHERE CourseId = p_CourseId AND Batch = p_Batch; END IF;
  IF v_Reg IS NULL THEN SELECT NULLIF(Regulation, '') INTO v_Reg FROM tblSemesters WHERE SemesterId = p_SemesterId; END IF;
  IF IFNULL(p_IsAll, 0) = 1 THEN SET v_Reg = NULL; END IF;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.Credits, s.Sessions, s.NoOfUnits, s.LabId, s.Regulation, s.ElectiveId,
    s.IntMaxMarks, s.IntPassMarks, s.TotalIntMaxMarks, s.TotalIntPassMarks, s.ExtMaxMarks, s.ExtPassMarks, s.TotalMaxMarks, s.TotalPassMarks,
    s.DisplayOrder, s.Grading, s.CourseId, s.BranchId, s.SemesterId
  FROM tblSubjects s WHERE s.CourseId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR s.BranchId = p_BranchId) AND s.SemesterId = p_SemesterId
    AND (v_Reg IS NULL OR s.Regulation = v_Reg)
  ORDER BY s.DisplayOrder, s.SubjectId;
END//
-- students of a class on the rolls (studenttype D: the detained); searchby H: hostellers (hostel, room), T: day scholars by bus
DROP PROCEDURE IF EXISTS uspGetAllStudentsByCourseBranch//
CREATE PROCEDURE uspGetAllStudentsByCourseBranch(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_studenttype CHAR(1),
  IN p_searchby CHAR(1), IN p_hostelid INT, IN p_roomno VARCHAR(4), IN p_routeid INT, IN p_haltid INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.BranchId, b.ShortName BranchName, r.SemesterId, m.SemesterName, r.SectionId, r.Batch, r.StudentType,
    st.AdmissionNo, st.Gender, st.MobileNo, st.FatherName, st.FatherMobileNo, st.HostelType, st.HostelId, st.RoomNo
  FROM (SELECT StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, StudentType, CId FROM tblRollNumbers WHERE IFNULL(p_studenttype, 'R') <> 'D'
        UNION ALL SELECT StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, StudentType, CId FROM tblDetainedStudents WHERE p_studenttype = 'D') r
  JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
  WHERE (IFNULL(p_CourseId, 0) = 0 OR r.CId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section)
    AND (IFNULL(p_searchby, '-') <> 'H' OR (st.HostelId IS NOT NULL AND (p_hostelid IS NULL OR st.HostelId = p_hostelid) AND (p_roomno IS NULL OR st.RoomNo = p_roomno)))
    AND (IFNULL(p_searchby, '-') <> 'T' OR st.HostelId IS NULL)
  ORDER BY r.RollNo;
END//
DROP PROCEDURE IF EXISTS usp_CheckTimeTableExistence//
CREATE PROCEDURE usp_CheckTimeTableExistence(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, OUT p_Flag TINYINT(1))
BEGIN
  SET p_Flag = EXISTS (SELECT 1 FROM tblTimeTable WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = IF(IFNULL(p_Section, 0) = 0, 1, p_Section));
END//
DROP PROCEDURE IF EXISTS uspGetAllLabSubjects//
CREATE PROCEDURE uspGetAllLabSubjects()
BEGIN
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.BranchId, b.ShortName BranchName, s.SemesterId, m.SemesterName, s.Regulation
  FROM tblSubjects s JOIN tblBranches b ON b.BranchId = s.BranchId JOIN tblSemesters m ON m.SemesterId = s.SemesterId
  WHERE s.SubjectType = 'L' ORDER BY b.ShortName, m.SemesterNo, s.SubjectName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateCollegeDetails//
CREATE PROCEDURE uspInsertUpdateCollegeDetails(IN p_CollegeName VARCHAR(100), IN p_CollegeAddress VARCHAR(200), IN p_ContactNumber VARCHAR(15),
  IN p_WebSite VARCHAR(50), IN p_EMailId VARCHAR(50), IN p_AffiliatedTo VARCHAR(50), IN p_CollegeCode VARCHAR(3), IN p_ShortName VARCHAR(10),
  IN p_ApprovedBy VARCHAR(50), IN p_UniversityPlace VARCHAR(50), IN p_SubHeading VARCHAR(100))
BEGIN
  INSERT INTO tblCollegeDetails (Id, CollegeName, CollegeAddress, ContactNumber, WebSite, EMailId, AffiliatedTo, CollegeCode, ShortName, ApprovedBy, UniversityPlace, SubHeading)
  VALUES (1, p_CollegeName, p_CollegeAddress, p_ContactNumber, p_WebSite, p_EMailId, p_AffiliatedTo, p_CollegeCode, p_ShortName, p_ApprovedBy, p_UniversityPlace, p_SubHeading)
  ON DUPLICATE KEY UPDATE CollegeName = VALUES(CollegeName), CollegeAddress = VALUES(CollegeAddress), ContactNumber = VALUES(ContactNumber),
    WebSite = VALUES(WebSite), EMailId = VALUES(EMailId), AffiliatedTo = VALUES(AffiliatedTo), CollegeCode = VALUES(CollegeCode),
    ShortName = VALUES(ShortName), ApprovedBy = VALUES(ApprovedBy), UniversityPlace = VALUES(UniversityPlace), SubHeading = VALUES(SubHeading);
END//
DROP PROCEDURE IF EXISTS uspGetCollegeDetails//
CREATE PROCEDURE uspGetCollegeDetails()
BEGIN
  SELECT CollegeName, CollegeAddress, ContactNumber, WebSite, EMailId, AffiliatedTo, CollegeCode, ShortName, ApprovedBy, UniversityPlace, SubHeading
  FROM tblCollegeDetails WHERE Id = 1;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateSubject//
CREATE PROCEDURE uspInsertUpdateSubject(IN p_SubjectId INT, IN p_SubjectCode VARCHAR(15), IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT,
  IN p_SubjectName VARCHAR(100), IN p_SubjectType CHAR(1), IN p_Credits DECIMAL(5,2), IN p_Sessions INT, IN p_ShortForm VARCHAR(20), IN p_NoOfUnits INT,
  IN p_LabId INT, IN p_Regulation VARCHAR(15), IN p_ElectiveId INT, IN p_intmaxmarks INT, IN p_intpassmarks INT, IN p_totalintmaxmarks INT,
  IN p_totalintpassmarks INT, IN p_extmaxmarks INT, IN p_extpassmarks INT, IN p_totalmaxmarks INT, IN p_totalpassmarks INT, IN p_displayorder INT)
BEGIN
  IF IFNULL(p_SubjectId, 0) = 0 THEN
    INSERT INTO tblSubjects (SubjectCode, CourseId, BranchId, SemesterId, SubjectName, SubjectType, Credits, Sessions, ShortForm, NoOfUnits, LabId, Regulation,
      ElectiveId, IntMaxMarks, IntPassMarks, TotalIntMaxMarks, TotalIntPassMarks, ExtMaxMarks, ExtPassMarks, TotalMaxMarks, TotalPassMarks, DisplayOrder)
    VALUES (p_SubjectCode, p_CourseId, p_BranchId, p_SemesterId, p_SubjectName, IFNULL(p_SubjectType, 'T'), IFNULL(p_Credits, 0), IFNULL(p_Sessions, 0),
      p_ShortForm, IFNULL(p_NoOfUnits, 0), NULLIF(p_LabId, 0), IFNULL(p_Regulation, ''), p_ElectiveId, IFNULL(p_intmaxmarks, 0), IFNULL(p_intpassmarks, 0),
      IFNULL(p_totalintmaxmarks, 0), IFNULL(p_totalintpassmarks, 0), IFNULL(p_extmaxmarks, 0), IFNULL(p_extpassmarks, 0), IFNULL(p_totalmaxmarks, 0),
      IFNULL(p_totalpassmarks, 0), IFNULL(p_displayorder, 0));
  ELSE
    UPDATE tblSubjects SET SubjectCode = p_SubjectCode, CourseId = p_CourseId, BranchId = p_BranchId, SemesterId = p_SemesterId, SubjectName = p_SubjectName,
      SubjectType = IFNULL(p_SubjectType, 'T'), Credits = IFNULL(p_Credits, 0), Sessions = IFNULL(p_Sessions, 0), ShortForm = p_ShortForm,
      NoOfUnits = IFNULL(p_NoOfUnits, 0), LabId = NULLIF(p_LabId, 0), Regulation = IFNULL(p_Regulation, ''), ElectiveId = p_ElectiveId,
      IntMaxMarks = IFNULL(p_intmaxmarks, 0), IntPassMarks = IFNULL(p_intpassmarks, 0), TotalIntMaxMarks = IFNULL(p_totalintmaxmarks, 0),
      TotalIntPassMarks = IFNULL(p_totalintpassmarks, 0), ExtMaxMarks = IFNULL(p_extmaxmarks, 0), ExtPassMarks = IFNULL(p_extpassmarks, 0),
      TotalMaxMarks = IFNULL(p_totalmaxmarks, 0), TotalPassMarks = IFNULL(p_totalpassmarks, 0), DisplayOrder = IFNULL(p_displayorder, 0)
    WHERE SubjectId = p_SubjectId;
  END IF;
END//
-- a subject in a timetable or taught by a faculty is refused as a foreign key would refuse it
DROP PROCEDURE IF EXISTS uspDeleteSubject//
CREATE PROCEDURE uspDeleteSubject(IN p_SubjectId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblTimeTableDetails WHERE SubjectId = p_SubjectId) OR EXISTS (SELECT 1 FROM tblFacultyAssignments WHERE SubjectId = p_SubjectId) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'The subject is in use';
  END IF;
  DELETE FROM tblSubjects WHERE SubjectId = p_SubjectId;
END//
DELIMITER ;
