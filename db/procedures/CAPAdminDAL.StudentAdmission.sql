DELIMITER //
DROP PROCEDURE IF EXISTS uspGetNationality//
CREATE PROCEDURE uspGetNationality()
BEGIN
  SELECT NationalityId, Nationality FROM tblNationality ORDER BY NationalityId;
END//
-- a student's admission: StudentId 0 puts him in (the id comes back), else changes him; IsOldStudent Y: a passed-out student (tblStudents_alumini).
-- A roll number given puts him on the rolls; a password given is his log-in.
DROP PROCEDURE IF EXISTS uspInsertUpdateStudent//
CREATE PROCEDURE uspInsertUpdateStudent(INOUT p_StudentId INT, IN p_RollNo VARCHAR(15), IN p_FullName VARCHAR(100), IN p_CourseId INT, IN p_BranchId INT,
  IN p_SemesterId INT, IN p_AdmissionNo VARCHAR(20), IN p_Gender CHAR(1), IN p_BloodGroup VARCHAR(3), IN p_DOB VARCHAR(11), IN p_Caste VARCHAR(10),
  IN p_Nationality VARCHAR(20), IN p_Religion VARCHAR(20), IN p_MotherTongue VARCHAR(50), IN p_IDMarks VARCHAR(100), IN p_EAMCETHTNo VARCHAR(20),
  IN p_EAMCETRank VARCHAR(10), IN p_Category VARCHAR(50), IN p_DOA VARCHAR(11), IN p_SeatType INT, IN p_AdmissionStatus CHAR(1), IN p_TelphoneNo VARCHAR(50),
  IN p_MobileNo VARCHAR(15), IN p_CasteId INT, IN p_Scholarship TINYINT(1), IN p_MailId VARCHAR(75), IN p_EntranceType VARCHAR(10), IN p_LastStudied VARCHAR(100),
  IN p_Distance INT, IN p_BankACNo VARCHAR(30), IN p_RationCardNo VARCHAR(30), IN p_AdharCardNo VARCHAR(30), IN p_PHC CHAR(1), IN p_HostelType CHAR(1),
  IN p_OutingWith CHAR(1), IN p_UserId INT, INOUT p_IsOldStudent CHAR(1), IN p_SurName VARCHAR(50), IN p_StudentName VARCHAR(50), IN p_SectionId INT,
  IN p_agentid INT, IN p_entryfrom CHAR(1), IN p_studentstatus CHAR(1), IN p_subcaste VARCHAR(50), IN p_joinedbatch INT, IN p_studentpassword VARCHAR(100),
  IN p_passportno VARCHAR(20))
BEGIN
  DECLARE v_AdmType CHAR(1) DEFAULT IF(UPPER(IFNULL(p_EntranceType, '')) IN ('ECET', 'LATERAL'), 'L', 'R');
  DECLARE v_Batch INT DEFAULT IFNULL(p_joinedbatch, YEAR(IFNULL(fnToDate(p_DOA), CURDATE())));
  DECLARE v_Section INT DEFAULT IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  IF IFNULL(p_StudentId, 0) > 0 AND NOT EXISTS (SELECT 1 FROM tblStudents WHERE StudentId = p_StudentId)
      AND EXISTS (SELECT 1 FROM tblStudents_alumini WHERE StudentId = p_StudentId) THEN
    SET p_IsOldStudent = 'Y';
  ELSE
    SET p_IsOldStudent = 'N';
  END IF;
  IF p_IsOldStudent = 'Y' THEN
    UPDATE tblStudents_alumini SET FullName = p_FullName, SurName = p_SurName, StudentName = p_StudentName, Gender = p_Gender, BloodGroup = p_BloodGroup,
      DOB = fnToDate(p_DOB), Caste = p_Caste, Nationality = p_Nationality, Religion = p_Religion, MotherTongue = p_MotherTongue, IDMarks = p_IDMarks,
      MobileNo = p_MobileNo, MailId = p_MailId, AdharCardNo = p_AdharCardNo, PassportNo = p_passportno WHERE StudentId = p_StudentId;
  ELSEIF IFNULL(p_StudentId, 0) = 0 THEN
    INSERT INTO tblStudents (AdmissionNo, FullName, SurName, StudentName, CourseId, BranchId, SemesterId, SectionId, Gender, BloodGroup, DOB, Caste, CasteId, SubCaste,
        Nationality, Religion, MotherTongue, IDMarks, EAMCETHTNo, EAMCETRank, Category, DOA, SeatType, AdmissionType, AdmissionStatus, TelephoneNo, MobileNo,
        Scholarship, MailId, EntranceType, LastStudied, Distance, BankACNo, RationCardNo, AdharCardNo, PassportNo, PHC, HostelType, OutingWith, AgentId, EntryFrom,
        StudentStatus, JoinedBatch, UserId)
      VALUES (NULLIF(TRIM(p_AdmissionNo), ''), p_FullName, p_SurName, p_StudentName, p_CourseId, p_BranchId, p_SemesterId, v_Section, p_Gender, p_BloodGroup,
        fnToDate(p_DOB), p_Caste, NULLIF(p_CasteId, 0), p_subcaste, p_Nationality, p_Religion, p_MotherTongue, p_IDMarks, p_EAMCETHTNo, p_EAMCETRank, p_Category,
        fnToDate(p_DOA), NULLIF(p_SeatType, 0), v_AdmType, p_AdmissionStatus, p_TelphoneNo, p_MobileNo, IFNULL(p_Scholarship, 0), p_MailId, p_EntranceType,
        p_LastStudied, p_Distance, p_BankACNo, p_RationCardNo, p_AdharCardNo, p_passportno, p_PHC, p_HostelType, p_OutingWith, NULLIF(p_agentid, 0), p_entryfrom,
        p_studentstatus, p_joinedbatch, p_UserId);
    SET p_StudentId = LAST_INSERT_ID();
    IF p_AdmissionNo REGEXP '^[0-9]+$' THEN INSERT IGNORE INTO tblAdmissionNo (AdmissionNo, StudentId) VALUES (CAST(p_AdmissionNo AS UNSIGNED), p_StudentId); END IF;
  ELSE
    UPDATE tblStudents SET AdmissionNo = NULLIF(TRIM(p_AdmissionNo), ''), FullName = p_FullName, SurName = p_SurName, StudentName = p_StudentName, CourseId = p_CourseId,
      BranchId = p_BranchId, SemesterId = p_SemesterId, SectionId = v_Section, Gender = p_Gender, BloodGroup = p_BloodGroup, DOB = fnToDate(p_DOB), Caste = p_Caste,
      CasteId = NULLIF(p_CasteId, 0), SubCaste = p_subcaste, Nationality = p_Nationality, Religion = p_Religion, MotherTongue = p_MotherTongue, IDMarks = p_IDMarks,
      EAMCETHTNo = p_EAMCETHTNo, EAMCETRank = p_EAMCETRank, Category = p_Category, DOA = fnToDate(p_DOA), SeatType = NULLIF(p_SeatType, 0), AdmissionType = v_AdmType,
      AdmissionStatus = p_AdmissionStatus, TelephoneNo = p_TelphoneNo, MobileNo = p_MobileNo, Scholarship = IFNULL(p_Scholarship, 0), MailId = p_MailId,
      EntranceType = p_EntranceType, LastStudied = p_LastStudied, Distance = p_Distance, BankACNo = p_BankACNo, RationCardNo = p_RationCardNo,
      AdharCardNo = p_AdharCardNo, PassportNo = p_passportno, PHC = IFNULL(p_PHC, PHC), HostelType = IFNULL(p_HostelType, HostelType),
      OutingWith = IFNULL(p_OutingWith, OutingWith), AgentId = NULLIF(p_agentid, 0), EntryFrom = p_entryfrom, StudentStatus = p_studentstatus,
      JoinedBatch = IFNULL(p_joinedbatch, JoinedBatch), UserId = IFNULL(p_UserId, UserId)
      WHERE StudentId = p_StudentId;
    UPDATE tblRollNumbers SET StudentName = p_FullName, AdmissionNo = NULLIF(TRIM(p_AdmissionNo), '') WHERE StudentId = p_StudentId;
  END IF;
  -- a roll number held by another student is refused (duplicate key, 2627); the student's own row is changed in place
  IF p_IsOldStudent = 'N' AND IFNULL(TRIM(p_RollNo), '') <> '' THEN
    IF EXISTS (SELECT 1 FROM tblRollNumbers WHERE StudentId = p_StudentId) THEN
      UPDATE tblRollNumbers SET RollNo = TRIM(p_RollNo), BranchId = p_BranchId, SemesterId = p_SemesterId, SectionId = v_Section, CId = p_CourseId
        WHERE StudentId = p_StudentId;
    ELSE
      INSERT INTO tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, StudentType, AdmissionNo, CId, AcadamicBatch)
        VALUES (p_StudentId, TRIM(p_RollNo), p_FullName, p_BranchId, p_SemesterId, v_Section, v_Batch, v_AdmType, NULLIF(TRIM(p_AdmissionNo), ''), p_CourseId,
          IF(v_AdmType = 'L', v_Batch - 1, v_Batch));
    END IF;
  END IF;
  IF IFNULL(p_studentpassword, '') <> '' THEN
    INSERT INTO tblStudentLogId (StudentId, StudentPassword, ParentPassword) VALUES (p_StudentId, p_studentpassword, p_studentpassword)
      ON DUPLICATE KEY UPDATE StudentPassword = VALUES(StudentPassword);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspUpdateStudentParents//
CREATE PROCEDURE uspUpdateStudentParents(IN p_StudentId INT, IN p_FName VARCHAR(50), IN p_FOccupation VARCHAR(50), IN p_FMobileNo VARCHAR(15), IN p_FEmail VARCHAR(75),
  IN p_MName VARCHAR(50), IN p_MOccupation VARCHAR(50), IN p_MMobileNo VARCHAR(15), IN p_Income DOUBLE, IN p_GuardianName VARCHAR(50), IN p_GContactNo VARCHAR(15),
  IN p_GAddress VARCHAR(100), IN p_IsOldStudent CHAR(1), IN p_fatheraadharno VARCHAR(20), IN p_motheraadharno VARCHAR(20))
BEGIN
  IF p_IsOldStudent = 'Y' THEN
    UPDATE tblStudents_alumini SET FatherName = p_FName, FatherOccupation = p_FOccupation, FatherMobileNo = p_FMobileNo, FatherEmail = p_FEmail, MotherName = p_MName,
      MotherOccupation = p_MOccupation, MotherMobileNo = p_MMobileNo, AnnualIncome = p_Income, GuardianName = p_GuardianName, GuardianContactNo = p_GContactNo,
      GuardianAddress = p_GAddress, FatherAadharNo = p_fatheraadharno, MotherAadharNo = p_motheraadharno WHERE StudentId = p_StudentId;
  ELSE
    UPDATE tblStudents SET FatherName = p_FName, FatherOccupation = p_FOccupation, FatherMobileNo = p_FMobileNo, FatherEmail = p_FEmail, MotherName = p_MName,
      MotherOccupation = p_MOccupation, MotherMobileNo = p_MMobileNo, AnnualIncome = p_Income, GuardianName = p_GuardianName, GuardianContactNo = p_GContactNo,
      GuardianAddress = p_GAddress, FatherAadharNo = p_fatheraadharno, MotherAadharNo = p_motheraadharno WHERE StudentId = p_StudentId;
  END IF;
END//
-- permanent (PA) and communication (AC) addresses: ids of state/district/mandal/village, or their names where typed in
DROP PROCEDURE IF EXISTS uspUpdateStudentAddress//
CREATE PROCEDURE uspUpdateStudentAddress(IN p_StudentId INT, IN p_PADoorNo VARCHAR(30), IN p_PAStreet VARCHAR(50), IN p_PAVillage INT, IN p_PAMandal INT,
  IN p_PADistrict INT, IN p_PAState INT, IN p_PAPin VARCHAR(6), IN p_ACDoorNo VARCHAR(30), IN p_ACStreet VARCHAR(50), IN p_ACVillage INT, IN p_ACMandal INT,
  IN p_ACDistrict INT, IN p_ACState INT, IN p_ACPin VARCHAR(6), IN p_CorrespndAddress VARCHAR(200), IN p_PermanentAddress VARCHAR(200), IN p_PAStateName VARCHAR(50),
  IN p_PADistrictName VARCHAR(50), IN p_PAMandalName VARCHAR(50), IN p_PAVillageName VARCHAR(50), IN p_ACStateName VARCHAR(50), IN p_ACDistrictName VARCHAR(50),
  IN p_ACMandalName VARCHAR(50), IN p_ACVillageName VARCHAR(50), IN p_IsOldStudent CHAR(1))
BEGIN
  IF p_IsOldStudent = 'Y' THEN
    UPDATE tblStudents_alumini SET PADoorNo = p_PADoorNo, PAStreet = p_PAStreet, PAVillageId = NULLIF(p_PAVillage, 0), PAMandalId = NULLIF(p_PAMandal, 0),
      PADistrictId = NULLIF(p_PADistrict, 0), PAStateId = NULLIF(p_PAState, 0), PAPin = p_PAPin, ACDoorNo = p_ACDoorNo, ACStreet = p_ACStreet,
      ACVillageId = NULLIF(p_ACVillage, 0), ACMandalId = NULLIF(p_ACMandal, 0), ACDistrictId = NULLIF(p_ACDistrict, 0), ACStateId = NULLIF(p_ACState, 0), ACPin = p_ACPin,
      CorrespondenceAddress = p_CorrespndAddress, PermanentAddress = p_PermanentAddress, PAStateName = p_PAStateName, PADistrictName = p_PADistrictName,
      PAMandalName = p_PAMandalName, PAVillageName = p_PAVillageName, ACStateName = p_ACStateName, ACDistrictName = p_ACDistrictName, ACMandalName = p_ACMandalName,
      ACVillageName = p_ACVillageName WHERE StudentId = p_StudentId;
  ELSE
    UPDATE tblStudents SET PADoorNo = p_PADoorNo, PAStreet = p_PAStreet, PAVillageId = NULLIF(p_PAVillage, 0), PAMandalId = NULLIF(p_PAMandal, 0),
      PADistrictId = NULLIF(p_PADistrict, 0), PAStateId = NULLIF(p_PAState, 0), PAPin = p_PAPin, ACDoorNo = p_ACDoorNo, ACStreet = p_ACStreet,
      ACVillageId = NULLIF(p_ACVillage, 0), ACMandalId = NULLIF(p_ACMandal, 0), ACDistrictId = NULLIF(p_ACDistrict, 0), ACStateId = NULLIF(p_ACState, 0), ACPin = p_ACPin,
      CorrespondenceAddress = p_CorrespndAddress, PermanentAddress = p_PermanentAddress, PAStateName = p_PAStateName, PADistrictName = p_PADistrictName,
      PAMandalName = p_PAMandalName, PAVillageName = p_PAVillageName, ACStateName = p_ACStateName, ACDistrictName = p_ACDistrictName, ACMandalName = p_ACMandalName,
      ACVillageName = p_ACVillageName WHERE StudentId = p_StudentId;
  END IF;
END//
-- the record before admission: T tenth, I intermediate, D diploma, G graduation (a value not given stays empty)
DROP PROCEDURE IF EXISTS uspUpdateStudentAcadamicRecord//
CREATE PROCEDURE uspUpdateStudentAcadamicRecord(IN p_StudentId INT, IN p_THTNo VARCHAR(20), IN p_TBoard VARCHAR(50), IN p_TYOP INT, IN p_TTotalMarks INT,
  IN p_TObtained DOUBLE, IN p_SSCPerc DOUBLE, IN p_TInstitute VARCHAR(75), IN p_IHTNo VARCHAR(20), IN p_IBoard VARCHAR(50), IN p_IYOP INT, IN p_ITotalMarks INT,
  IN p_IObtained DOUBLE, IN p_InterPerc DOUBLE, IN p_IInstitute VARCHAR(75), IN p_DHTNo VARCHAR(20), IN p_DBoard VARCHAR(50), IN p_DYOP INT, IN p_DTotalMarks INT,
  IN p_DObtained DOUBLE, IN p_DInstitute VARCHAR(75), IN p_GHTNo VARCHAR(20), IN p_GBoard VARCHAR(50), IN p_GYOP INT, IN p_GTotalMarks INT, IN p_GObtained DOUBLE,
  IN p_GInstitute VARCHAR(75), IN p_IsOldStudent CHAR(1), IN p_TGradePoints DOUBLE, IN p_IGradePoints DOUBLE, IN p_tgradeletter VARCHAR(2), IN p_igradeletter VARCHAR(2))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblStudents WHERE StudentId = p_StudentId) AND NOT EXISTS (SELECT 1 FROM tblStudents_alumini WHERE StudentId = p_StudentId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such student';
  END IF;
  REPLACE INTO tblStudentAcadamicRecord (StudentId, THTNo, TBoard, TYOP, TTotalMarks, TObtained, SSCPerc, TInstitute, TGradePoints, TGradeLetter, IHTNo, IBoard, IYOP,
      ITotalMarks, IObtained, InterPerc, IInstitute, IGradePoints, IGradeLetter, DHTNo, DBoard, DYOP, DTotalMarks, DObtained, DInstitute, GHTNo, GBoard, GYOP, GTotalMarks,
      GObtained, GInstitute)
    VALUES (p_StudentId, p_THTNo, p_TBoard, p_TYOP, p_TTotalMarks, p_TObtained, p_SSCPerc, p_TInstitute, p_TGradePoints, p_tgradeletter, p_IHTNo, p_IBoard, p_IYOP,
      p_ITotalMarks, p_IObtained, p_InterPerc, p_IInstitute, p_IGradePoints, p_igradeletter, p_DHTNo, p_DBoard, p_DYOP, p_DTotalMarks, p_DObtained, p_DInstitute,
      p_GHTNo, p_GBoard, p_GYOP, p_GTotalMarks, p_GObtained, p_GInstitute);
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateAdmissionFee//
CREATE PROCEDURE uspInsertUpdateAdmissionFee(IN p_StudentId INT, IN p_BankId INT, IN p_ReceiptNo VARCHAR(50), IN p_ReceiptDate VARCHAR(11))
BEGIN
  INSERT INTO tblAdmissionFee (StudentId, BankId, ReceiptNo, ReceiptDate) VALUES (p_StudentId, NULLIF(p_BankId, 0), p_ReceiptNo, fnToDate(p_ReceiptDate))
    ON DUPLICATE KEY UPDATE BankId = VALUES(BankId), ReceiptNo = VALUES(ReceiptNo), ReceiptDate = VALUES(ReceiptDate);
END//
-- everything kept on a student: his admission (with the class he is in now), his record before admission, his admission fee
DROP PROCEDURE IF EXISTS uspGetStudentDetails//
CREATE PROCEDURE uspGetStudentDetails(IN p_StudentId INT)
BEGIN
  DECLARE v_Old CHAR(1) DEFAULT IF(EXISTS (SELECT 1 FROM tblStudents WHERE StudentId = p_StudentId), 'N', 'Y');
  IF v_Old = 'N' THEN
    SELECT st.*, DATE_FORMAT(st.DOB, '%d-%b-%Y') DateOfBirth, DATE_FORMAT(st.DOA, '%d-%b-%Y') DateOfAdmission, r.RollNo, r.SemesterId CurrentSemesterId,
        r.SectionId CurrentSectionId, r.Batch, c.CourseName, b.BranchName, b.ShortName Branch, s.SemesterName, t.SeatType SeatTypeName, 'N' IsOldStudent
      FROM tblStudents st JOIN tblCourses c ON c.CourseId = st.CourseId JOIN tblBranches b ON b.BranchId = st.BranchId LEFT JOIN tblRollNumbers r ON r.StudentId = st.StudentId
      LEFT JOIN tblSemesters s ON s.SemesterId = IFNULL(r.SemesterId, st.SemesterId) LEFT JOIN tblSeatTypes t ON t.SeatTypeId = st.SeatType
      WHERE st.StudentId = p_StudentId;
  ELSE
    SELECT st.*, DATE_FORMAT(st.DOB, '%d-%b-%Y') DateOfBirth, DATE_FORMAT(st.DOA, '%d-%b-%Y') DateOfAdmission, r.RollNo, r.SemesterId CurrentSemesterId,
        r.SectionId CurrentSectionId, r.Batch, c.CourseName, b.BranchName, b.ShortName Branch, s.SemesterName, t.SeatType SeatTypeName, 'Y' IsOldStudent
      FROM tblStudents_alumini st LEFT JOIN tblCourses c ON c.CourseId = st.CourseId LEFT JOIN tblBranches b ON b.BranchId = st.BranchId
      LEFT JOIN tblRollNumbers_alumini r ON r.StudentId = st.StudentId LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId
      LEFT JOIN tblSeatTypes t ON t.SeatTypeId = st.SeatType WHERE st.StudentId = p_StudentId;
  END IF;
  SELECT * FROM tblStudentAcadamicRecord WHERE StudentId = p_StudentId;
  SELECT StudentId, BankId, ReceiptNo, DATE_FORMAT(ReceiptDate, '%d-%b-%Y') ReceiptDate FROM tblAdmissionFee WHERE StudentId = p_StudentId;
END//
-- a student by roll number or admission number (on the rolls, detained or passed out)
DROP PROCEDURE IF EXISTS uspGetStudent//
CREATE PROCEDURE uspGetStudent(IN p_SearchWord VARCHAR(15))
BEGIN
  SELECT st.StudentId, r.RollNo, st.AdmissionNo, st.FullName StudentName, st.CourseId, c.CourseName, st.BranchId, b.BranchName, r.SemesterId, s.SemesterName, r.SectionId,
      'N' IsOldStudent
    FROM tblStudents st JOIN tblCourses c ON c.CourseId = st.CourseId JOIN tblBranches b ON b.BranchId = st.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = st.StudentId LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    WHERE r.RollNo = p_SearchWord OR st.AdmissionNo = p_SearchWord
      OR st.StudentId IN (SELECT StudentId FROM tblDetainedStudents WHERE RollNo = p_SearchWord)
  UNION ALL
  SELECT st.StudentId, r.RollNo, st.AdmissionNo, st.FullName, st.CourseId, c.CourseName, st.BranchId, b.BranchName, r.SemesterId, s.SemesterName, r.SectionId, 'Y'
    FROM tblStudents_alumini st LEFT JOIN tblCourses c ON c.CourseId = st.CourseId LEFT JOIN tblBranches b ON b.BranchId = st.BranchId
    LEFT JOIN tblRollNumbers_alumini r ON r.StudentId = st.StudentId LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    WHERE r.RollNo = p_SearchWord OR st.AdmissionNo = p_SearchWord;
END//
-- roll numbers for the admitted students of a branch who have none: YearCode + branch code + serial (lateral entries: serial after an L);
-- in order of admission number; they go on the rolls in the semester given
DROP PROCEDURE IF EXISTS uspGenerateRollNos//
CREATE PROCEDURE uspGenerateRollNos(IN p_CourseId INT, IN p_BranchId INT, IN p_YearCode CHAR(2), IN p_SemesterId INT, IN p_AdmissionType CHAR(1))
BEGIN
  DECLARE v_Prefix VARCHAR(12);
  DECLARE v_Type CHAR(1) DEFAULT IFNULL(NULLIF(p_AdmissionType, ''), 'R');
  DECLARE v_Last INT;
  SELECT CONCAT(p_YearCode, IFNULL(NULLIF(BranchCode, ''), LEFT(ShortName, 3)), IF(v_Type = 'L', 'L', '')) INTO v_Prefix FROM tblBranches WHERE BranchId = p_BranchId;
  IF v_Prefix IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such branch'; END IF;
  SELECT IFNULL(MAX(CAST(SUBSTRING(RollNo, LENGTH(v_Prefix) + 1) AS UNSIGNED)), 0) INTO v_Last FROM tblRollNumbers
    WHERE RollNo LIKE CONCAT(v_Prefix, '%') AND SUBSTRING(RollNo, LENGTH(v_Prefix) + 1) REGEXP '^[0-9]+$';
  INSERT INTO tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, StudentType, AdmissionNo, CId, AcadamicBatch)
    SELECT StudentId, CONCAT(v_Prefix, LPAD(v_Last + ROW_NUMBER() OVER (ORDER BY AdmissionNo IS NULL, LENGTH(AdmissionNo), AdmissionNo, StudentId), IF(v_Type = 'L', 2, 3), '0')),
        FullName, BranchId, p_SemesterId, IFNULL(SectionId, 1), 2000 + CAST(p_YearCode AS UNSIGNED), AdmissionType, AdmissionNo, CourseId,
        2000 + CAST(p_YearCode AS UNSIGNED) - IF(AdmissionType = 'L', 1, 0)
      FROM tblStudents st WHERE st.CourseId = p_CourseId AND st.BranchId = p_BranchId AND st.AdmissionType = v_Type
        AND NOT EXISTS (SELECT 1 FROM tblRollNumbers r WHERE r.StudentId = st.StudentId)
        AND NOT EXISTS (SELECT 1 FROM tblDetainedStudents d WHERE d.StudentId = st.StudentId)
        AND NOT EXISTS (SELECT 1 FROM tblRollNumbers_alumini a WHERE a.StudentId = st.StudentId);
  SELECT r.StudentId, r.RollNo, r.StudentName, r.AdmissionNo, r.SectionId FROM tblRollNumbers r
    WHERE r.BranchId = p_BranchId AND r.RollNo LIKE CONCAT(v_Prefix, '%') ORDER BY r.RollNo;
END//
-- the students of a class, to be promoted (or detained)
DROP PROCEDURE IF EXISTS uspGetStudentsListForPromotions//
CREATE PROCEDURE uspGetStudentsListForPromotions(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId, x.SectionName, r.TotalPercentage, r.Distinction, r.StudentType, r.Batch
    FROM tblRollNumbers r LEFT JOIN tblSections x ON x.SectionId = r.SectionId
    WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section)
    ORDER BY r.SectionId, r.RollNo;
END//
-- moves a class (Section 0: every section) to the next semester of the course; the students in DetainedStudentsList
-- (XML DsStudents/TblStudents: StudentId, optional DetainedBy A/C/B) are taken off the rolls as detained; after the last semester the class passes out.
-- IsCheckWithNextSemesterStudents: refused while the next semester still holds students of the branch.
-- First call: NewAttendanceTable is the base name of the new semester's section-1 tables, NoOfSections the branch's sections.
DROP PROCEDURE IF EXISTS uspStudentsPromotion//
CREATE PROCEDURE uspStudentsPromotion(IN p_CourseId INT, IN p_SemesterId INT, IN p_BranchId INT, IN p_Section INT, IN p_IsFirstTimeCall TINYINT(1),
  IN p_IsCheckWithNextSemesterStudents TINYINT(1), IN p_acadamicyear INT, OUT p_NewAttendanceTable VARCHAR(50), OUT p_NoOfSections INT, IN p_DetainedStudentsList MEDIUMTEXT)
BEGIN
  DECLARE v_Next INT;
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT IFNULL(ExtractValue(p_DetainedStudentsList, 'count(/*/*)'), 0);
  SELECT n2.SemesterId INTO v_Next FROM tblSemesters s JOIN tblSemesters n2 ON n2.CourseId = s.CourseId AND n2.SemesterNo = s.SemesterNo + 1 WHERE s.SemesterId = p_SemesterId;
  IF IFNULL(p_IsCheckWithNextSemesterStudents, 0) = 1 AND v_Next IS NOT NULL
      AND EXISTS (SELECT 1 FROM tblRollNumbers WHERE BranchId = p_BranchId AND SemesterId = v_Next) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Students are still in the next semester; promote them first';
  END IF;
  WHILE i <= n DO
    INSERT INTO tblDetainedStudents SELECT StudentId, RollNo, StudentName, BranchId, SemesterId, TotalPercentage, Distinction, SectionId, BookBank, Batch, StudentType,
        AdmissionNo, IFNULL(NULLIF(ExtractValue(p_DetainedStudentsList, CONCAT('/*/*[', i, ']/DetainedBy')), ''), 'A'), CId, AcadamicBatch
      FROM tblRollNumbers WHERE StudentId = ExtractValue(p_DetainedStudentsList, CONCAT('/*/*[', i, ']/StudentId')) AND BranchId = p_BranchId AND SemesterId = p_SemesterId;
    DELETE FROM tblRollNumbers WHERE StudentId = ExtractValue(p_DetainedStudentsList, CONCAT('/*/*[', i, ']/StudentId')) AND BranchId = p_BranchId
      AND SemesterId = p_SemesterId;
    SET i = i + 1;
  END WHILE;
  IF v_Next IS NULL THEN
    INSERT INTO tblRollNumbers_alumini SELECT * FROM tblRollNumbers
      WHERE CId = p_CourseId AND BranchId = p_BranchId AND SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR SectionId = p_Section);
    DELETE FROM tblRollNumbers WHERE CId = p_CourseId AND BranchId = p_BranchId AND SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR SectionId = p_Section);
  ELSE
    UPDATE tblRollNumbers SET SemesterId = v_Next, TotalPercentage = NULL, Distinction = NULL
      WHERE CId = p_CourseId AND BranchId = p_BranchId AND SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR SectionId = p_Section);
    IF IFNULL(p_IsFirstTimeCall, 0) = 1 THEN
      CALL uspGetClassTableName(p_CourseId, p_BranchId, v_Next, 1, p_NewAttendanceTable);
    END IF;
  END IF;
  IF IFNULL(p_IsFirstTimeCall, 0) = 1 THEN SELECT Sections INTO p_NoOfSections FROM tblBranches WHERE BranchId = p_BranchId; END IF;
END//
-- where a roll number studies: studenttype C on the rolls, D detained, A passed out, '-' not found
DROP PROCEDURE IF EXISTS uspGetStudentInformation//
CREATE PROCEDURE uspGetStudentInformation(IN p_RollNo VARCHAR(15), OUT p_CourseName VARCHAR(10), OUT p_BranchName VARCHAR(100), OUT p_SemesterName VARCHAR(50),
  OUT p_StudentName VARCHAR(100), OUT p_studenttype CHAR(1), OUT p_Branch VARCHAR(10), OUT p_StudentId INT)
BEGIN
  SET p_studenttype = '-';
  SELECT LEFT(c.CourseName, 10), b.BranchName, b.ShortName, s.SemesterName, r.StudentName, r.StudentId, 'C'
    INTO p_CourseName, p_BranchName, p_Branch, p_SemesterName, p_StudentName, p_StudentId, p_studenttype
    FROM tblRollNumbers r JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
    WHERE r.RollNo = p_RollNo;
  IF p_StudentId IS NULL THEN
    SELECT LEFT(c.CourseName, 10), b.BranchName, b.ShortName, s.SemesterName, r.StudentName, r.StudentId, 'D'
      INTO p_CourseName, p_BranchName, p_Branch, p_SemesterName, p_StudentName, p_StudentId, p_studenttype
      FROM tblDetainedStudents r JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
      WHERE r.RollNo = p_RollNo ORDER BY s.SemesterNo DESC LIMIT 1;
  END IF;
  IF p_StudentId IS NULL THEN
    SELECT LEFT(c.CourseName, 10), b.BranchName, b.ShortName, s.SemesterName, r.StudentName, r.StudentId, 'A'
      INTO p_CourseName, p_BranchName, p_Branch, p_SemesterName, p_StudentName, p_StudentId, p_studenttype
      FROM tblRollNumbers_alumini r LEFT JOIN tblCourses c ON c.CourseId = r.CId LEFT JOIN tblBranches b ON b.BranchId = r.BranchId
      LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE r.RollNo = p_RollNo;
  END IF;
END//
-- who teaches which subject to a section: aligned comma lists of subject ids, employee ids, sessions and attendance permissions;
-- the section's earlier assignment of a listed subject is replaced
DROP PROCEDURE IF EXISTS uspInsertFacultyAssigning//
CREATE PROCEDURE uspInsertFacultyAssigning(IN p_SubjectIds VARCHAR(500), IN p_EmployeeIds VARCHAR(1000), IN p_Section INT, IN p_StrSessions VARCHAR(100),
  IN p_BranchId INT, IN p_SemesterId INT, IN p_strpermissions VARCHAR(100))
BEGIN
  DECLARE v_S VARCHAR(501) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_SubjectIds, '')), ',');
  DECLARE v_E VARCHAR(1001) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_EmployeeIds, '')), ',');
  DECLARE v_X VARCHAR(101) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_StrSessions, '')), ',');
  DECLARE v_P VARCHAR(101) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_strpermissions, '')), ',');
  DECLARE v_Sub, v_Emp INT;
  DECLARE v_Section INT DEFAULT IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  WHILE v_S <> ',' AND v_S <> '' DO
    SET v_Sub = CAST(TRIM(SUBSTRING_INDEX(v_S, ',', 1)) AS UNSIGNED), v_Emp = CAST(TRIM(SUBSTRING_INDEX(v_E, ',', 1)) AS UNSIGNED);
    DELETE FROM tblFacultyAssignments WHERE SubjectId = v_Sub AND SectionName = v_Section;
    IF v_Emp > 0 THEN
      INSERT INTO tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId, Sessions, AttendancePermission)
        VALUES (v_Sub, v_Emp, v_Section, p_BranchId, p_SemesterId, NULLIF(TRIM(SUBSTRING_INDEX(v_X, ',', 1)), ''), NULLIF(TRIM(SUBSTRING_INDEX(v_P, ',', 1)), ''));
    END IF;
    SET v_S = SUBSTRING(v_S, LOCATE(',', v_S) + 1), v_E = SUBSTRING(v_E, LOCATE(',', v_E) + 1);
    SET v_X = IF(LOCATE(',', v_X) > 0, SUBSTRING(v_X, LOCATE(',', v_X) + 1), ''), v_P = IF(LOCATE(',', v_P) > 0, SUBSTRING(v_P, LOCATE(',', v_P) + 1), '');
  END WHILE;
END//
-- a section's faculty assignments, the class's subjects, and the teaching staff to choose from
DROP PROCEDURE IF EXISTS uspGetAssignedFaculty//
CREATE PROCEDURE uspGetAssignedFaculty(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  SELECT f.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, f.EmployeeId, e.EmployeeName, f.SectionName, f.Sessions, f.AttendancePermission
    FROM tblFacultyAssignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
    WHERE f.BranchId = p_BranchId AND f.SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR f.SectionName = p_Section) ORDER BY s.SubjectName, f.SectionName;
  SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId ORDER BY SubjectName;
  SELECT e.EmployeeId, e.EmployeeName, e.DepartmentId FROM tblEmployees e WHERE e.EmployeeType = 'T' AND e.ResignDate IS NULL ORDER BY e.EmployeeName;
END//
-- the faculty of a section's subjects given by subject code (aligned comma lists of codes and employee ids)
DROP PROCEDURE IF EXISTS uspUpdateTimeTableEmployeeIds//
CREATE PROCEDURE uspUpdateTimeTableEmployeeIds(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_SubjectCodes VARCHAR(200),
  IN p_EmployeeIds VARCHAR(200))
BEGIN
  DECLARE v_C VARCHAR(201) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_SubjectCodes, '')), ',');
  DECLARE v_E VARCHAR(201) DEFAULT CONCAT(TRIM(TRAILING ',' FROM IFNULL(p_EmployeeIds, '')), ',');
  DECLARE v_Sub, v_Emp INT;
  DECLARE v_Section INT DEFAULT IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  WHILE v_C <> ',' AND v_C <> '' DO
    SET v_Sub = (SELECT MIN(SubjectId) FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId
      AND SubjectCode = TRIM(SUBSTRING_INDEX(v_C, ',', 1)));
    SET v_Emp = CAST(TRIM(SUBSTRING_INDEX(v_E, ',', 1)) AS UNSIGNED);
    IF v_Sub IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such subject code in the class'; END IF;
    DELETE FROM tblFacultyAssignments WHERE SubjectId = v_Sub AND SectionName = v_Section;
    IF v_Emp > 0 THEN
      INSERT INTO tblFacultyAssignments (SubjectId, EmployeeId, SectionName, BranchId, SemesterId) VALUES (v_Sub, v_Emp, v_Section, p_BranchId, p_SemesterId);
    END IF;
    SET v_C = SUBSTRING(v_C, LOCATE(',', v_C) + 1), v_E = IF(LOCATE(',', v_E) > 0, SUBSTRING(v_E, LOCATE(',', v_E) + 1), '');
  END WHILE;
END//
DELIMITER ;
