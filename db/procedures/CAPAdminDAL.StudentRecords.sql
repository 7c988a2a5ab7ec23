DELIMITER //
-- a student put in or changed from the short admission forms (three overloads: the union of their parameters);
-- SeatType comes as a letter (first letter of a seat type) or its id; YearId (2 digits) or Batch the year he joined; RollNo puts him on the rolls;
-- the course is the branch's (one overload sends CourseId 1 whatever the branch)
DROP PROCEDURE IF EXISTS uspSaveStudent//
CREATE PROCEDURE uspSaveStudent(IN p_StudentId INT, IN p_Gender CHAR(1), IN p_SName VARCHAR(100), IN p_FName VARCHAR(50), IN p_Occupation VARCHAR(50), IN p_Income DOUBLE,
  IN p_DOB VARCHAR(11), IN p_Religion VARCHAR(20), IN p_PresentAddress VARCHAR(100), IN p_TelePhoneNo VARCHAR(10), IN p_MobileNo VARCHAR(15),
  IN p_PermanentAddress VARCHAR(100), IN p_Photo VARCHAR(15), IN p_Rank INT, IN p_HTNo VARCHAR(20), IN p_SeatType CHAR(1), IN p_Caste VARCHAR(10),
  IN p_ParentEmail VARCHAR(75), IN p_IdentificationMarks VARCHAR(200), IN p_CourseId INT, IN p_BranchId INT, IN p_DOA VARCHAR(11), INOUT p_RetStudentId INT,
  IN p_TenthMarks DOUBLE, IN p_InterMarks DOUBLE, IN p_CasteId INT, IN p_Scholarship TINYINT(1), IN p_AdmissionType CHAR(1), IN p_SemesterId INT, IN p_EmailId VARCHAR(75),
  IN p_EntranceType VARCHAR(10), IN p_BloodGroup VARCHAR(3), IN p_ParentMobileNo VARCHAR(10), IN p_GurdianName VARCHAR(50), IN p_RelationWithGuardian VARCHAR(50),
  IN p_LastStudiedInstitute VARCHAR(100), IN p_AdmissionNo VARCHAR(15), IN p_DMarks DOUBLE, IN p_RollNo VARCHAR(15), IN p_TenthPerc DOUBLE, IN p_InterPerc DOUBLE,
  IN p_HostelId INT, IN p_RoomNo VARCHAR(4), IN p_OutingWith CHAR(1), IN p_UserId INT, IN p_MotherName VARCHAR(50), IN p_Nationality VARCHAR(20), IN p_YearId CHAR(2),
  IN p_FatherName VARCHAR(75), IN p_Batch INT, IN p_SubCaste VARCHAR(30))
BEGIN
  DECLARE v_Id INT DEFAULT NULLIF(p_StudentId, 0);
  DECLARE v_Course INT DEFAULT IFNULL((SELECT CourseId FROM tblBranches WHERE BranchId = p_BranchId), p_CourseId);
  DECLARE v_Seat INT DEFAULT IF(p_SeatType REGEXP '^[0-9]$', CAST(p_SeatType AS UNSIGNED),
    (SELECT MIN(SeatTypeId) FROM tblSeatTypes WHERE SeatType LIKE CONCAT(p_SeatType, '%')));
  DECLARE v_Type CHAR(1) DEFAULT IFNULL(NULLIF(p_AdmissionType, ''), 'R');
  DECLARE v_Batch INT DEFAULT IFNULL(NULLIF(p_Batch, 0), IF(p_YearId REGEXP '^[0-9]{2}$', 2000 + CAST(p_YearId AS UNSIGNED), YEAR(IFNULL(fnToDate(p_DOA), CURDATE()))));
  DECLARE v_Sem INT DEFAULT IFNULL(p_SemesterId, (SELECT SemesterId FROM tblSemesters WHERE CourseId = v_Course ORDER BY SemesterNo LIMIT 1));
  IF v_Id IS NULL THEN
    INSERT INTO tblStudents (AdmissionNo, FullName, CourseId, BranchId, SemesterId, SectionId, Gender, JoinedBatch, AdmissionType, Scholarship) VALUES
      (NULLIF(TRIM(p_AdmissionNo), ''), p_SName, v_Course, p_BranchId, v_Sem, 1, p_Gender, v_Batch, v_Type, IFNULL(p_Scholarship, 0));
    SET v_Id = LAST_INSERT_ID();
    IF p_AdmissionNo REGEXP '^[0-9]+$' THEN INSERT IGNORE INTO tblAdmissionNo (AdmissionNo, StudentId) VALUES (CAST(p_AdmissionNo AS UNSIGNED), v_Id); END IF;
  END IF;
  UPDATE tblStudents SET FullName = p_SName, Gender = IFNULL(p_Gender, Gender), CourseId = IFNULL(v_Course, CourseId), BranchId = IFNULL(p_BranchId, BranchId),
      SemesterId = IFNULL(v_Sem, SemesterId), FatherName = IFNULL(p_FName, IFNULL(p_FatherName, FatherName)), FatherOccupation = IFNULL(p_Occupation, FatherOccupation),
      AnnualIncome = IFNULL(p_Income, AnnualIncome), DOB = IFNULL(fnToDate(p_DOB), DOB), Religion = IFNULL(p_Religion, Religion),
      CorrespondenceAddress = IFNULL(p_PresentAddress, CorrespondenceAddress), TelephoneNo = IFNULL(p_TelePhoneNo, TelephoneNo), MobileNo = IFNULL(p_MobileNo, MobileNo),
      PermanentAddress = IFNULL(p_PermanentAddress, PermanentAddress), Photo = IFNULL(p_Photo, Photo), EAMCETRank = IFNULL(p_Rank, EAMCETRank),
      EAMCETHTNo = IFNULL(p_HTNo, EAMCETHTNo), SeatType = IFNULL(v_Seat, SeatType), Caste = IFNULL(p_Caste, Caste), FatherEmail = IFNULL(p_ParentEmail, FatherEmail),
      IDMarks = IFNULL(p_IdentificationMarks, IDMarks), DOA = IFNULL(fnToDate(p_DOA), DOA), TenthMarks = IFNULL(p_TenthMarks, TenthMarks),
      InterMarks = IFNULL(p_InterMarks, InterMarks), DegreeMarks = IFNULL(p_DMarks, DegreeMarks), CasteId = IFNULL(p_CasteId, CasteId), SubCaste = IFNULL(p_SubCaste, SubCaste),
      Scholarship = IFNULL(p_Scholarship, Scholarship), AdmissionType = v_Type, MailId = IFNULL(p_EmailId, MailId), EntranceType = IFNULL(p_EntranceType, EntranceType),
      BloodGroup = IFNULL(p_BloodGroup, BloodGroup), FatherMobileNo = IFNULL(p_ParentMobileNo, FatherMobileNo), GuardianName = IFNULL(p_GurdianName, GuardianName),
      GuardianRelation = IFNULL(p_RelationWithGuardian, GuardianRelation), LastStudied = IFNULL(p_LastStudiedInstitute, LastStudied),
      AdmissionNo = IFNULL(NULLIF(TRIM(p_AdmissionNo), ''), AdmissionNo), HostelId = IFNULL(p_HostelId, HostelId), RoomNo = IFNULL(p_RoomNo, RoomNo),
      OutingWith = IFNULL(p_OutingWith, OutingWith), UserId = IFNULL(p_UserId, UserId), MotherName = IFNULL(p_MotherName, MotherName),
      Nationality = IFNULL(p_Nationality, Nationality), JoinedBatch = IFNULL(JoinedBatch, v_Batch)
    WHERE StudentId = v_Id;
  IF p_TenthPerc IS NOT NULL OR p_InterPerc IS NOT NULL THEN
    INSERT INTO tblStudentAcadamicRecord (StudentId, SSCPerc, InterPerc) VALUES (v_Id, p_TenthPerc, p_InterPerc)
      ON DUPLICATE KEY UPDATE SSCPerc = IFNULL(VALUES(SSCPerc), SSCPerc), InterPerc = IFNULL(VALUES(InterPerc), InterPerc);
  END IF;
  IF IFNULL(TRIM(p_RollNo), '') <> '' THEN
    INSERT INTO tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, StudentType, AdmissionNo, CId, AcadamicBatch)
      SELECT StudentId, TRIM(p_RollNo), FullName, BranchId, SemesterId, IFNULL(SectionId, 1), v_Batch, AdmissionType, AdmissionNo, CourseId, v_Batch - IF(AdmissionType = 'L', 1, 0)
      FROM tblStudents WHERE StudentId = v_Id
      ON DUPLICATE KEY UPDATE RollNo = VALUES(RollNo), StudentName = VALUES(StudentName), BranchId = VALUES(BranchId), CId = VALUES(CId);
  ELSE
    UPDATE tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId SET r.StudentName = st.FullName WHERE r.StudentId = v_Id;
  END IF;
  SET p_RetStudentId = v_Id;
END//
-- students on scholarship (fee reimbursement): by course, branch, semester, caste category or caste, admission type (entrytype), batch;
-- ShowYearsAlso: their dues a year of study as a second table
DROP PROCEDURE IF EXISTS uspGetScholarshipStudents//
CREATE PROCEDURE uspGetScholarshipStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Caste VARCHAR(10), IN p_CasteId INT,
  IN p_ShowYearsAlso TINYINT(1), IN p_entrytype CHAR(1), IN p_batch INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpScholars;
  CREATE TEMPORARY TABLE tmpScholars AS
    SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName Branch, s.SemesterName Semester, st.Gender, st.Caste, st.CasteId, st.SubCaste,
        st.AdmissionType, r.Batch, st.MobileNo, st.FatherName, st.AnnualIncome, st.BankACNo, st.AdharCardNo
      FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
      JOIN tblSemesters s ON s.SemesterId = r.SemesterId
      WHERE st.Scholarship = 1 AND (p_CourseId IS NULL OR r.CId = p_CourseId) AND (p_BranchId IS NULL OR r.BranchId = p_BranchId)
        AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND (p_Caste IS NULL OR st.Caste = p_Caste) AND (p_CasteId IS NULL OR st.CasteId = p_CasteId)
        AND (p_entrytype IS NULL OR st.AdmissionType = p_entrytype) AND (p_batch IS NULL OR r.Batch = p_batch);
  SELECT * FROM tmpScholars ORDER BY CourseName, Branch, RollNo;
  IF IFNULL(p_ShowYearsAlso, 0) = 1 THEN
    SELECT t.StudentId, t.RollNo, d.YearId, y.YearName, SUM(d.Amount) Amount, SUM(d.RAmount) RAmount, SUM(d.AmountPaid) AmountPaid,
        SUM(d.Amount - d.AmountPaid) BalanceAmount
      FROM tmpScholars t JOIN tblFeesDues d ON d.StudentId = t.StudentId LEFT JOIN tblYears y ON y.YearId = d.YearId
      GROUP BY t.StudentId, t.RollNo, d.YearId, y.YearName ORDER BY t.RollNo, d.YearId;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpScholars;
END//
-- a class's students with their sections (to divide them into sections), and the branch's sections
DROP PROCEDURE IF EXISTS uspGetStudentsByCourseBranchSection//
CREATE PROCEDURE uspGetStudentsByCourseBranchSection(IN p_CourseId INT, IN p_BranchId INT, IN p_SectionId INT, IN p_SemesterId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId, x.SectionName, r.AdmissionNo, r.StudentType FROM tblRollNumbers r LEFT JOIN tblSections x ON x.SectionId = r.SectionId
    WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_SectionId, 0) = 0 OR r.SectionId = p_SectionId)
    ORDER BY r.RollNo;
  SELECT x.SectionId, x.SectionName FROM tblBranches b JOIN tblSections x ON x.SectionId <= b.Sections WHERE b.BranchId = p_BranchId ORDER BY x.SectionId;
END//
-- hostel students on scholarship, with their hostel dues
DROP PROCEDURE IF EXISTS uspGetHostelFees//
CREATE PROCEDURE uspGetHostelFees()
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName Branch, s.SemesterName Semester, st.HostelType, st.HostelId, st.RoomNo, st.Caste,
      IFNULL((SELECT SUM(d.Amount - d.AmountPaid) FROM tblFeesDues d JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
        WHERE d.StudentId = r.StudentId AND h.RevenueName LIKE '%hostel%'), 0) HostelDues
    FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    WHERE st.Scholarship = 1 AND (st.HostelType IS NOT NULL OR st.HostelId IS NOT NULL) ORDER BY c.CourseName, b.ShortName, r.RollNo;
END//
-- parents' addresses (for letters): of a class (Section not given: all), of a course's batch, or of one roll number
DROP PROCEDURE IF EXISTS uspShowParentsAddress//
CREATE PROCEDURE uspShowParentsAddress(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_courseid INT, IN p_batch INT, IN p_rollno VARCHAR(15))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, s.SemesterName Semester, r.SectionId, st.FatherName, st.MotherName, st.GuardianName,
      st.PADoorNo, st.PAStreet, st.PAVillageName, st.PAMandalName, st.PADistrictName, st.PAStateName, st.PAPin, st.PermanentAddress,
      st.CorrespondenceAddress, st.FatherMobileNo, st.MobileNo, st.TelephoneNo
    FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    WHERE (p_rollno IS NULL OR r.RollNo = p_rollno) AND (p_BranchId IS NULL OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
      AND (p_Section IS NULL OR r.SectionId = p_Section) AND (p_courseid IS NULL OR r.CId = p_courseid) AND (p_batch IS NULL OR r.Batch = p_batch)
      AND (p_rollno IS NOT NULL OR p_BranchId IS NOT NULL OR p_courseid IS NOT NULL)
    ORDER BY r.RollNo;
END//
DROP PROCEDURE IF EXISTS uspGetStudentAddresses//
CREATE PROCEDURE uspGetStudentAddresses(IN p_RollNo VARCHAR(15))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, st.MobileNo, st.MailId EmailId, st.FatherMobileNo, st.FatherEmail, st.PermanentAddress, st.CorrespondenceAddress
    FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId WHERE r.RollNo = p_RollNo;
END//
DROP PROCEDURE IF EXISTS uspChangeStudentAddresses//
CREATE PROCEDURE uspChangeStudentAddresses(IN p_RollNo VARCHAR(15), IN p_MobileNo VARCHAR(10), IN p_EmailId VARCHAR(75))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblRollNumbers WHERE RollNo = p_RollNo) THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  UPDATE tblStudents st JOIN tblRollNumbers r ON r.StudentId = st.StudentId SET st.MobileNo = p_MobileNo, st.MailId = p_EmailId WHERE r.RollNo = p_RollNo;
END//
-- a student taken off the books (studenttype A: a passed-out one); refused while he has paid fees
DROP PROCEDURE IF EXISTS uspDeleteStudent//
CREATE PROCEDURE uspDeleteStudent(IN p_StudentId INT, IN p_studenttype CHAR(1), IN p_deletedby INT, IN p_rollno VARCHAR(15))
BEGIN
  DECLARE v_Id INT DEFAULT IFNULL(NULLIF(p_StudentId, 0), (SELECT StudentId FROM tblRollNumbers WHERE RollNo = p_rollno));
  IF EXISTS (SELECT 1 FROM tblFeesPayments WHERE StudentId = v_Id) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Fees are paid by the student, he can''t be deleted';
  END IF;
  IF p_studenttype = 'A' THEN
    DELETE FROM tblRollNumbers_alumini WHERE StudentId = v_Id;
    DELETE FROM tblStudents_alumini WHERE StudentId = v_Id;
  ELSE
    INSERT INTO tblDeletedStudentFees (SlNo, StudentId, RollNo, RevenueId, YearId, Amount, Remarks, DeletedBy, DeletedDate, TransactionType)
      SELECT SlNo, StudentId, IFNULL(RollNo, p_rollno), RevenueId, YearId, Amount, 'Student deleted', p_deletedby, NOW(), 'S' FROM tblFeesDues WHERE StudentId = v_Id;
    DELETE FROM tblFeesDues WHERE StudentId = v_Id;
    DELETE FROM tblStudents WHERE StudentId = v_Id;
  END IF;
  DELETE FROM tblStudentAcadamicRecord WHERE StudentId = v_Id;
END//
-- roll numbers given by hand: comma lists of student ids and roll numbers, in one order
DROP PROCEDURE IF EXISTS uspUpdateRollNos//
CREATE PROCEDURE uspUpdateRollNos(IN p_StudentIds VARCHAR(2000), IN p_RollNos VARCHAR(2000), IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT)
BEGIN
  DECLARE v_Ids VARCHAR(2001) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_StudentIds, '')), ',');
  DECLARE v_Nos VARCHAR(2001) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_RollNos, '')), ',');
  DECLARE v_Id INT;
  DECLARE v_No VARCHAR(15);
  WHILE v_Ids <> ',' AND v_Ids <> '' DO
    SET v_Id = CAST(TRIM(SUBSTRING_INDEX(v_Ids, ',', 1)) AS UNSIGNED), v_No = TRIM(SUBSTRING_INDEX(v_Nos, ',', 1));
    SET v_Ids = SUBSTRING(v_Ids, LOCATE(',', v_Ids) + 1), v_Nos = SUBSTRING(v_Nos, LOCATE(',', v_Nos) + 1);
    IF v_No <> '' THEN
      INSERT INTO tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, StudentType, AdmissionNo, CId, AcadamicBatch)
        SELECT StudentId, v_No, FullName, p_BranchId, p_SemesterId, IFNULL(SectionId, 1), JoinedBatch, AdmissionType, AdmissionNo, p_CourseId,
            JoinedBatch - IF(AdmissionType = 'L', 1, 0)
          FROM tblStudents WHERE StudentId = v_Id
        ON DUPLICATE KEY UPDATE RollNo = VALUES(RollNo);
      UPDATE tblFeesDues SET RollNo = v_No WHERE StudentId = v_Id;
    END IF;
  END WHILE;
END//
-- detained students (DetainedBy A attendance, C credits, B both); the course's semesters to take them back in come second
DROP PROCEDURE IF EXISTS uspGetDetainedStudents//
CREATE PROCEDURE uspGetDetainedStudents(IN p_CourseId INT, IN p_batch INT, IN p_branchid INT, IN p_semesterid INT, IN p_DetainedBy CHAR(1))
BEGIN
  SELECT d.StudentId, d.RollNo, d.StudentName, d.CId CourseId, c.CourseName, d.BranchId, b.ShortName Branch, d.SemesterId, s.SemesterName Semester, d.SectionId,
      d.DetainedBy, d.Batch, d.AcadamicBatch, d.StudentType
    FROM tblDetainedStudents d JOIN tblCourses c ON c.CourseId = d.CId JOIN tblBranches b ON b.BranchId = d.BranchId JOIN tblSemesters s ON s.SemesterId = d.SemesterId
    WHERE NOT EXISTS (SELECT 1 FROM tblRollNumbers r WHERE r.StudentId = d.StudentId) AND (p_CourseId IS NULL OR d.CId = p_CourseId)
      AND (p_batch IS NULL OR d.Batch = p_batch) AND (p_branchid IS NULL OR d.BranchId = p_branchid) AND (p_semesterid IS NULL OR d.SemesterId = p_semesterid)
      AND (p_DetainedBy IS NULL OR p_DetainedBy = '-' OR d.DetainedBy = p_DetainedBy)
    ORDER BY c.CourseName, b.ShortName, d.RollNo;
  SELECT SemesterId, SemesterName, SemesterNo FROM tblSemesters WHERE p_CourseId IS NULL OR CourseId = p_CourseId ORDER BY CourseId, SemesterNo;
END//
DROP PROCEDURE IF EXISTS uspgetrejoinedstudents//
CREATE PROCEDURE uspgetrejoinedstudents()
BEGIN
  SELECT j.SerialNo, j.StudentId, j.RollNo, r.StudentName, b.ShortName Branch, ds.SemesterName DetainedSemester, js.SemesterName JoinedSemester,
      DATE_FORMAT(j.JoinDate, '%d-%b-%Y') JoinDate
    FROM tblRejoinedStudents j LEFT JOIN tblRollNumbers r ON r.StudentId = j.StudentId LEFT JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSemesters ds ON ds.SemesterId = j.DetainedSemesterId JOIN tblSemesters js ON js.SemesterId = j.JoinedSemesterId
    ORDER BY j.JoinDate DESC, j.RollNo;
END//
-- detained students back on the rolls: comma lists of student ids, the semesters they join and the dates they join on
DROP PROCEDURE IF EXISTS uspPromoteDetainedStudents//
CREATE PROCEDURE uspPromoteDetainedStudents(IN p_StrStudentIds VARCHAR(500), IN p_StrSemesterIds VARCHAR(500), IN p_StrJoinDates VARCHAR(500), IN p_userid INT)
BEGIN
  DECLARE v_Ids VARCHAR(501) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_StrStudentIds, '')), ',');
  DECLARE v_Sems VARCHAR(501) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_StrSemesterIds, '')), ',');
  DECLARE v_Dates VARCHAR(501) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_StrJoinDates, '')), ',');
  DECLARE v_Id, v_Sem INT;
  DECLARE v_Date VARCHAR(20);
  WHILE v_Ids <> ',' AND v_Ids <> '' DO
    SET v_Id = CAST(TRIM(SUBSTRING_INDEX(v_Ids, ',', 1)) AS UNSIGNED), v_Sem = CAST(TRIM(SUBSTRING_INDEX(v_Sems, ',', 1)) AS UNSIGNED),
      v_Date = TRIM(SUBSTRING_INDEX(v_Dates, ',', 1));
    SET v_Ids = SUBSTRING(v_Ids, LOCATE(',', v_Ids) + 1), v_Sems = SUBSTRING(v_Sems, LOCATE(',', v_Sems) + 1), v_Dates = SUBSTRING(v_Dates, LOCATE(',', v_Dates) + 1);
    IF NOT EXISTS (SELECT 1 FROM tblRollNumbers WHERE StudentId = v_Id) THEN
      INSERT INTO tblRejoinedStudents (StudentId, RollNo, DetainedSemesterId, JoinedSemesterId, JoinDate, UserId)
        SELECT StudentId, RollNo, SemesterId, v_Sem, IFNULL(fnToDate(v_Date), CURDATE()), p_userid FROM tblDetainedStudents WHERE StudentId = v_Id LIMIT 1;
      INSERT INTO tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, BookBank, Batch, StudentType, AdmissionNo, CId, AcadamicBatch)
        SELECT StudentId, RollNo, StudentName, BranchId, v_Sem, SectionId, BookBank, Batch, StudentType, AdmissionNo, CId, IFNULL(AcadamicBatch, Batch) + 1
          FROM tblDetainedStudents WHERE StudentId = v_Id LIMIT 1;
      DELETE FROM tblDetainedStudents WHERE StudentId = v_Id;
    END IF;
  END WHILE;
END//
-- students admitted through the entrance counselling (with an entrance hall ticket or rank), of a course's batch and branch (0 all)
DROP PROCEDURE IF EXISTS uspGetCouncilingStudents//
CREATE PROCEDURE uspGetCouncilingStudents(IN p_CourseId INT, IN p_Batch INT, IN p_BranchId INT)
BEGIN
  SELECT st.StudentId, r.RollNo, st.FullName StudentName, b.ShortName Branch, st.EntranceType, st.EAMCETHTNo, st.EAMCETRank, t.SeatType, st.Caste,
      DATE_FORMAT(st.DOA, '%d-%b-%Y') DOA
    FROM tblStudents st JOIN tblBranches b ON b.BranchId = st.BranchId LEFT JOIN tblRollNumbers r ON r.StudentId = st.StudentId
    LEFT JOIN tblSeatTypes t ON t.SeatTypeId = st.SeatType
    WHERE st.CourseId = p_CourseId AND IFNULL(r.Batch, st.JoinedBatch) = p_Batch AND (IFNULL(p_BranchId, 0) = 0 OR st.BranchId = p_BranchId)
      AND (IFNULL(st.EAMCETHTNo, '') <> '' OR IFNULL(st.EAMCETRank, '') <> '')
    ORDER BY b.ShortName, st.EAMCETRank + 0;
END//
DELIMITER ;
