DELIMITER //
-- a class's attendance day by day from a date (NoOfDays days when ToDate is left out): the days with periods held, the students' totals, a student's day
DROP PROCEDURE IF EXISTS uspGetStudentsMasterAttendance//
CREATE PROCEDURE uspGetStudentsMasterAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30),
  IN p_NoOfDays INT, OUT p_NoOfWorkingDays INT)
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_From DATE DEFAULT IFNULL(fnToDate(p_FromDate), CURDATE());
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_ToDate), DATE_ADD(v_From, INTERVAL GREATEST(IFNULL(p_NoOfDays, 1), 1) - 1 DAY));
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspLatestClassTable(p_BranchId, p_SemesterId, p_Section, v_T);
  DROP TEMPORARY TABLE IF EXISTS tmpStudentDays;
  CREATE TEMPORARY TABLE tmpStudentDays (RollNo VARCHAR(15) NOT NULL, DOA DATE NOT NULL, Held INT NOT NULL, Attended INT NOT NULL, PRIMARY KEY (RollNo, DOA)) ENGINE=MEMORY;
  IF v_T IS NOT NULL THEN
    CALL uspSlots(v_T, v_From, v_To, p_BranchId, p_SemesterId, p_Section);
    INSERT INTO tmpStudentDays SELECT m.RollNo, m.DOA, COUNT(DISTINCT m.Period), COUNT(DISTINCT IF(m.Status = 'P', m.Period, NULL))
      FROM tmpAttendanceMarks m JOIN tmpHeldPeriods h ON h.DOA = m.DOA AND h.Period = m.Period WHERE m.Status IN ('P', 'A') GROUP BY m.RollNo, m.DOA;
    SELECT COUNT(DISTINCT DOA) INTO p_NoOfWorkingDays FROM tmpHeldPeriods;
    SELECT DATE_FORMAT(DOA, '%d-%b-%Y') DOA, DAYNAME(DOA) DayName, COUNT(DISTINCT Period) Held FROM tmpHeldPeriods GROUP BY DOA ORDER BY tmpHeldPeriods.DOA;
  ELSE
    SET p_NoOfWorkingDays = 0;
    SELECT NULL DOA, NULL DayName, NULL Held FROM DUAL WHERE 1 = 0;
  END IF;
  SELECT r.RollNo, r.StudentName, COUNT(d.DOA) Days, IFNULL(SUM(d.Attended > 0), 0) DaysPresent, IFNULL(SUM(d.Held), 0) Held, IFNULL(SUM(d.Attended), 0) Attended,
    ROUND(IF(IFNULL(SUM(d.Held), 0) = 0, 0, SUM(d.Attended) * 100 / SUM(d.Held)), 2) Percentage
  FROM tblRollNumbers r LEFT JOIN tmpStudentDays d ON d.RollNo = r.RollNo
  WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = p_Section GROUP BY r.RollNo, r.StudentName ORDER BY r.RollNo;
  SELECT RollNo, DATE_FORMAT(DOA, '%d-%b-%Y') DOA, Held, Attended FROM tmpStudentDays ORDER BY RollNo, tmpStudentDays.DOA;
END//
-- the students of a class under 75% of the classes held so far
DROP PROCEDURE IF EXISTS uspGetShortageAttendance//
CREATE PROCEDURE uspGetShortageAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  CALL uspClassAttendanceTotals(p_BranchId, p_SemesterId, p_Section, NULL, NULL);
  SELECT a.RollNo, IFNULL(r.StudentName, a.RollNo) StudentName, a.Held, a.Attended, ROUND(a.Attended * 100 / a.Held, 2) Percentage, s.MobileNo, s.FatherMobileNo
  FROM (SELECT RollNo, SUM(Held) Held, SUM(Attended) Attended FROM tmpAtt GROUP BY RollNo) a LEFT JOIN tblRollNumbers r ON r.RollNo = a.RollNo
    LEFT JOIN tblStudents s ON s.StudentId = r.StudentId
  WHERE a.Held > 0 AND a.Attended * 100 / a.Held < 75 ORDER BY a.RollNo;
END//
-- a class's attendance between two dates (a subject's only when SubjectId is given): subjects, students, student by subject; NoOfBatches: its lab batches
DROP PROCEDURE IF EXISTS uspGetClassAtendance//
CREATE PROCEDURE uspGetClassAtendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11),
  OUT p_NoOfBatches INT, IN p_SubjectId INT)
BEGIN
  SET p_NoOfBatches = IFNULL((SELECT NoOfBatches FROM tblLabBatches WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId
    AND SectionId = IF(IFNULL(p_Section, 0) = 0, 1, p_Section) LIMIT 1), 1);
  CALL uspClassAttendanceTotals(p_BranchId, p_SemesterId, p_Section, fnToDate(p_FromDate), fnToDate(p_ToDate));
  CALL uspAttendanceSets(p_BranchId, p_SemesterId, NULLIF(p_SubjectId, 0));
END//
-- one student's attendance subject by subject between two dates (or in a month 'mm-yyyy'; left out: all so far), after his particulars
DROP PROCEDURE IF EXISTS uspStudentAttendance//
CREATE PROCEDURE uspStudentAttendance(IN p_RollNo VARCHAR(15), IN p_From DATE, IN p_To DATE, IN p_Detailed TINYINT(1))
BEGIN
  DECLARE v_Id, v_C, v_B, v_S, v_Sec INT;
  DECLARE v_T VARCHAR(50);
  CALL uspStudent(p_RollNo, v_Id, v_C, v_B, v_S, v_Sec);
  SELECT p_RollNo RollNo, s.FullName StudentName, c.CourseName Course, b.BranchName Branch, m.SemesterName Semester, k.SectionName Section,
    DATE_FORMAT(p_From, '%d-%b-%Y') FromDate, DATE_FORMAT(IFNULL(p_To, CURDATE()), '%d-%b-%Y') ToDate
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = v_C JOIN tblBranches b ON b.BranchId = v_B JOIN tblSemesters m ON m.SemesterId = v_S
    LEFT JOIN tblSections k ON k.SectionId = v_Sec WHERE s.StudentId = v_Id;
  CALL uspClassAttendanceTotals(v_B, v_S, v_Sec, p_From, p_To);
  SELECT j.SubjectId, j.SubjectCode, j.ShortForm, j.SubjectName, IFNULL(a.Held, 0) Held, IFNULL(a.Attended, 0) Attended,
    ROUND(IF(IFNULL(a.Held, 0) = 0, 0, a.Attended * 100 / a.Held), 2) Percentage
  FROM tblSubjects j LEFT JOIN tmpAtt a ON a.SubjectId = j.SubjectId AND a.RollNo = p_RollNo
  WHERE j.BranchId = v_B AND j.SemesterId = v_S ORDER BY j.DisplayOrder, j.SubjectId;
  IF IFNULL(p_Detailed, 0) = 1 THEN
    CALL uspLatestClassTable(v_B, v_S, v_Sec, v_T);
    IF v_T IS NOT NULL THEN CALL uspSlots(v_T, IFNULL(p_From, '2000-01-01'), IFNULL(p_To, CURDATE()), v_B, v_S, v_Sec); END IF;
    SELECT DATE_FORMAT(m.DOA, '%d-%b-%Y') DOA, m.Period, IFNULL(j.ShortForm, h.Val) Subject, m.Status
    FROM tmpAttendanceMarks m JOIN tmpHeldPeriods h ON h.DOA = m.DOA AND h.Period = m.Period LEFT JOIN tblSubjects j ON j.SubjectId = h.SubjectId
    WHERE m.RollNo = p_RollNo AND m.Status IN ('P', 'A') AND v_T IS NOT NULL ORDER BY m.DOA, m.Period;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetStudentMonthlyAttendance//
CREATE PROCEDURE uspGetStudentMonthlyAttendance(IN p_RollNo VARCHAR(15), IN p_MonthNYear CHAR(7), IN p_DetailedAttendanceAlso TINYINT(1))
BEGIN
  DECLARE v_F DATE DEFAULT STR_TO_DATE(CONCAT('01-', p_MonthNYear), '%d-%m-%Y');
  CALL uspStudentAttendance(p_RollNo, v_F, IF(v_F IS NULL, NULL, LAST_DAY(v_F)), p_DetailedAttendanceAlso);
END//
DROP PROCEDURE IF EXISTS uspGetStudentAttendance//
CREATE PROCEDURE uspGetStudentAttendance(IN p_RollNo VARCHAR(15), IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  CALL uspStudentAttendance(p_RollNo, fnToDate(p_FromDate), fnToDate(p_ToDate), 0);
END//
-- a subject's attendance in a section in a month ('mm-yyyy'; left out: all so far): the subject, its students, student by subject
DROP PROCEDURE IF EXISTS uspGetSubjectMonthlyAttendance//
CREATE PROCEDURE uspGetSubjectMonthlyAttendance(IN p_SubjectId INT, IN p_Section INT, IN p_MonthNYear CHAR(7))
BEGIN
  DECLARE v_B, v_S INT;
  DECLARE v_F DATE DEFAULT STR_TO_DATE(CONCAT('01-', p_MonthNYear), '%d-%m-%Y');
  SELECT BranchId, SemesterId INTO v_B, v_S FROM tblSubjects WHERE SubjectId = p_SubjectId;
  CALL uspClassAttendanceTotals(v_B, v_S, p_Section, v_F, IF(v_F IS NULL, NULL, LAST_DAY(v_F)));
  CALL uspAttendanceSets(v_B, v_S, p_SubjectId);
END//
-- the periods of a subject held between two dates, and each student's mark in them
DROP PROCEDURE IF EXISTS uspGetAttendanceOnDay//
CREATE PROCEDURE uspGetAttendanceOnDay(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_SubjectId INT, IN p_FromDate VARCHAR(11),
  IN p_ToDate VARCHAR(11))
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_From DATE DEFAULT IFNULL(fnToDate(p_FromDate), CURDATE());
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  CALL uspLatestClassTable(p_BranchId, p_SemesterId, p_SectionId, v_T);
  IF v_T IS NULL THEN
    SELECT NULL DOA, NULL Period FROM DUAL WHERE 1 = 0;
    SELECT NULL RollNo, NULL StudentName, NULL DOA, NULL Period, NULL Status FROM DUAL WHERE 1 = 0;
  ELSE
    CALL uspSlots(v_T, v_From, IFNULL(fnToDate(p_ToDate), v_From), p_BranchId, p_SemesterId, p_SectionId);
    SELECT DATE_FORMAT(DOA, '%d-%b-%Y') DOA, Period, BatchId FROM tmpHeldPeriods WHERE SubjectId = p_SubjectId OR IFNULL(p_SubjectId, 0) = 0 ORDER BY tmpHeldPeriods.DOA, Period;
    SELECT m.RollNo, IFNULL(r.StudentName, m.RollNo) StudentName, DATE_FORMAT(m.DOA, '%d-%b-%Y') DOA, m.Period, m.Status
    FROM tmpAttendanceMarks m JOIN tmpHeldPeriods h ON h.DOA = m.DOA AND h.Period = m.Period LEFT JOIN tblRollNumbers r ON r.RollNo = m.RollNo
    WHERE (h.SubjectId = p_SubjectId OR IFNULL(p_SubjectId, 0) = 0) AND m.Status IN ('P', 'A') ORDER BY m.RollNo, m.DOA, m.Period;
  END IF;
END//
-- the admission register: one student (RollNo; the columns ShowStudentDetails prints) or the students of a course (branch 0: all) who joined in a year,
-- EntryType R regular / L lateral (else all)
DROP PROCEDURE IF EXISTS uspGetAdmissionRegister//
CREATE PROCEDURE uspGetAdmissionRegister(IN p_CourseId INT, IN p_BranchId INT, IN p_EntryType VARCHAR(10), IN p_Year INT, IN p_RollNo VARCHAR(15))
BEGIN
  SELECT s.StudentId, COALESCE(r.RollNo, d.RollNo, a.RollNo) RollNo, s.AdmissionNo, s.FullName StudentName, s.Gender, DATE_FORMAT(s.DOB, '%d-%b-%Y') DOB,
    DATE_FORMAT(s.DOA, '%d-%b-%Y') DOA, c.CourseName, b.BranchName Branch, m.SemesterName, s.Nationality, s.Religion, s.MotherTongue, s.BloodGroup,
    s.EntranceType, s.EAMCETRank, s.EAMCETHTNo EAMCETHallTicketNumber, s.TelephoneNo LandlineNumber, s.MobileNo MobileNumber, t.SeatType, s.AdmissionType,
    IFNULL(s.AdmissionStatus, IF(s.AdmissionType = 'L', 'L', 'D')) AdmissionStatus, s.Caste, k.CasteName, s.Scholarship, s.MailId EmailId,
    s.LastStudied LastStudiedInstitute, s.Distance DistanceFromRes, s.BankACNo, s.RationCardNo, s.AdharCardNo, s.PHC, s.IDMarks IdentificationMarks,
    s.PADoorNo, s.PAStreet, s.PAVillageName PVillage, s.PAMandalName PMandal, s.PADistrictName PDistrict, s.PAStateName PState, s.PAPin,
    s.ACDoorNo, s.ACStreet, s.ACVillageName AVillage, s.ACMandalName AMandal, s.ACDistrictName ADistrict, s.ACStateName AState, s.ACPin,
    ar.THTNo, ar.TBoard, ar.TYOP, ar.TInstitute TInstitution, ar.TTotalMarks, ar.TObtained, ar.IHTNo, ar.IBoard, ar.IYOP, ar.IInstitute IInstitution,
    ar.ITotalMarks, ar.IObtained, ar.DHTNo, ar.DBoard, ar.DYOP, ar.DInstitute DInstitution, ar.DTotalMarks, ar.DObtained,
    ar.GHTNo, ar.GBoard, ar.GYOP, ar.GInstitute GInstitution, ar.GTotalMarks, ar.GObtained,
    s.FatherName, s.FatherOccupation, s.AnnualIncome, s.FatherEmail FatherEmailID, s.FatherMobileNo FatherMobileNumber, s.MotherName, s.MotherOccupation,
    NULL MotherLandlineNumber, s.MotherMobileNo MotherMobileNumber, NULL MotherEmailID, s.GuardianName LocalGuardianName, s.GuardianAddress LocalAddress,
    s.GuardianContactNo GuardianContactNumber, s.GuardianContactNo GuardianMobileNumber, COALESCE(r.Batch, d.Batch, a.Batch) Batch
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = s.CourseId JOIN tblBranches b ON b.BranchId = s.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblDetainedStudents d ON d.StudentId = s.StudentId AND r.StudentId IS NULL
    LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
    LEFT JOIN tblSemesters m ON m.SemesterId = COALESCE(r.SemesterId, d.SemesterId, a.SemesterId, s.SemesterId)
    LEFT JOIN tblSeatTypes t ON t.SeatTypeId = s.SeatType LEFT JOIN tblCastes k ON k.CasteId = s.CasteId LEFT JOIN tblStudentAcadamicRecord ar ON ar.StudentId = s.StudentId
  WHERE (p_RollNo IS NOT NULL AND (r.RollNo = p_RollNo OR d.RollNo = p_RollNo OR a.RollNo = p_RollNo))
     OR (p_RollNo IS NULL AND (IFNULL(p_CourseId, 0) = 0 OR s.CourseId = p_CourseId) AND (p_BranchId IS NULL OR s.BranchId = p_BranchId)
         AND (IFNULL(p_Year, 0) = 0 OR IFNULL(COALESCE(r.Batch, d.Batch, a.Batch), IFNULL(s.JoinedBatch, YEAR(s.DOA))) = p_Year)
         AND (IFNULL(p_EntryType, '') NOT IN ('R', 'L') OR s.AdmissionType = p_EntryType))
  ORDER BY b.BranchName, RollNo, s.FullName;
END//
-- a student's profile: particulars (as the register), his dues, offers and achievements; IsCurrentStudent 0 when he is no longer on the rolls
DROP PROCEDURE IF EXISTS uspShowStudentProfile//
CREATE PROCEDURE uspShowStudentProfile(IN p_RollNo VARCHAR(15), OUT p_IsCurrentStudent TINYINT(1))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  SET p_IsCurrentStudent = v_Id IS NOT NULL;
  IF v_Id IS NULL THEN
    SELECT StudentId INTO v_Id FROM (SELECT StudentId FROM tblDetainedStudents WHERE RollNo = p_RollNo UNION ALL SELECT StudentId FROM tblRollNumbers_alumini WHERE RollNo = p_RollNo) x LIMIT 1;
  END IF;
  CALL uspGetAdmissionRegister(NULL, NULL, NULL, NULL, p_RollNo);
  SELECT h.RevenueName FeeName, y.YearName, d.Amount, d.AmountPaid, d.Amount - d.AmountPaid Balance, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate
  FROM tblFeesDues d JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId WHERE d.StudentId = v_Id ORDER BY d.YearId, h.DisplayOrder;
  SELECT k.CompanyName, p.Designation, IFNULL(p.Location, k.Location) Location, p.Package, p.RecruitedYear
  FROM tblPlacements p JOIN tblCompanies k ON k.CompanyId = p.CompanyId WHERE p.StudentId = v_Id ORDER BY p.RecruitedYear;
  SELECT DATE_FORMAT(DOA, '%d-%b-%Y') DOA, Remarks FROM tblStudentAchievements WHERE StudentId = v_Id ORDER BY tblStudentAchievements.DOA;
END//
-- search by a word in roll numbers, names, admission numbers, phone numbers (SearchBy S: students only, all of them;
-- else students and staff, 20 rows from startindex (1 the first), totalrows: how many matched)
DROP PROCEDURE IF EXISTS UspGetGeneralSearch//
CREATE PROCEDURE UspGetGeneralSearch(IN p_SearchWord VARCHAR(100), IN p_startindex INT, INOUT p_totalrows INT, IN p_SearchBy CHAR(1))
BEGIN
  DECLARE v_W VARCHAR(102) DEFAULT CONCAT('%', TRIM(IFNULL(p_SearchWord, '')), '%');
  DECLARE v_Start INT DEFAULT GREATEST(IFNULL(p_startindex, 1), 1);
  DROP TEMPORARY TABLE IF EXISTS tmpSearch;
  CREATE TEMPORARY TABLE tmpSearch (RowNo INT AUTO_INCREMENT PRIMARY KEY, SearchType VARCHAR(10), Id INT, Code VARCHAR(20), Name VARCHAR(100), Details VARCHAR(200),
    MobileNo VARCHAR(20), Status VARCHAR(20)) ENGINE=MEMORY;
  INSERT INTO tmpSearch (SearchType, Id, Code, Name, Details, MobileNo, Status)
  SELECT 'Student', s.StudentId, COALESCE(r.RollNo, d.RollNo, a.RollNo), s.FullName, CONCAT(c.CourseName, ' ', b.ShortName, IFNULL(CONCAT(', ', m.SemesterName), '')),
    s.MobileNo, IF(r.StudentId IS NOT NULL, 'Studying', IF(d.StudentId IS NOT NULL, 'Detained', IF(a.StudentId IS NOT NULL, 'Passed out', 'Admitted')))
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = s.CourseId JOIN tblBranches b ON b.BranchId = s.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblDetainedStudents d ON d.StudentId = s.StudentId AND r.StudentId IS NULL
    LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId LEFT JOIN tblSemesters m ON m.SemesterId = COALESCE(r.SemesterId, d.SemesterId, a.SemesterId)
  WHERE r.RollNo LIKE v_W OR d.RollNo LIKE v_W OR a.RollNo LIKE v_W OR s.FullName LIKE v_W OR s.AdmissionNo LIKE v_W OR s.MobileNo LIKE v_W OR s.FatherName LIKE v_W
  ORDER BY s.FullName;
  IF IFNULL(p_SearchBy, '') <> 'S' THEN
    INSERT INTO tmpSearch (SearchType, Id, Code, Name, Details, MobileNo, Status)
    SELECT 'Staff', e.EmployeeId, e.EmployeeCode, e.EmployeeName, IFNULL(t.DepartmentName, ''), e.CellPhone, IF(e.Status = 'W', 'Working', 'Left')
    FROM tblEmployees e LEFT JOIN tblDepartments t ON t.DepartmentId = e.DepartmentId
    WHERE e.EmployeeCode LIKE v_W OR e.EmployeeName LIKE v_W OR e.CellPhone LIKE v_W ORDER BY e.EmployeeName;
    SELECT COUNT(*) INTO p_totalrows FROM tmpSearch;
    SELECT RowNo, SearchType, Id, Code, Name, Details, MobileNo, Status FROM tmpSearch WHERE RowNo BETWEEN v_Start AND v_Start + 19 ORDER BY RowNo;
  ELSE
    SELECT COUNT(*) INTO p_totalrows FROM tmpSearch;
    SELECT RowNo, Id StudentId, Code RollNo, Name StudentName, Details, MobileNo, Status FROM tmpSearch ORDER BY RowNo;
  END IF;
END//
-- the students who joined in a year, branch by branch and caste category (Caste), then the categories' totals
DROP PROCEDURE IF EXISTS uspGetCategoryStudents//
CREATE PROCEDURE uspGetCategoryStudents(IN p_AdmissionYear INT, IN p_CourseId INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpCat;
  CREATE TEMPORARY TABLE tmpCat ENGINE=MEMORY
  SELECT c.CourseName Course, b.BranchId, b.ShortName Branch, IFNULL(NULLIF(s.Caste, ''), 'Others') Category, SUM(s.Gender = 'M') Boys, SUM(s.Gender = 'F') Girls, COUNT(*) Total
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = s.CourseId JOIN tblBranches b ON b.BranchId = s.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
  WHERE (IFNULL(p_CourseId, 0) = 0 OR s.CourseId = p_CourseId) AND IFNULL(IFNULL(r.Batch, a.Batch), IFNULL(s.JoinedBatch, YEAR(s.DOA))) = p_AdmissionYear
  GROUP BY c.CourseName, b.BranchId, b.ShortName, IFNULL(NULLIF(s.Caste, ''), 'Others');
  SELECT * FROM tmpCat ORDER BY Course, Branch, Category;
  SELECT Category, SUM(Boys) Boys, SUM(Girls) Girls, SUM(Total) Total FROM tmpCat GROUP BY Category ORDER BY Category;
END//
-- the students on the rolls: course, branch and year (by caste category too when asked), then the courses' totals
DROP PROCEDURE IF EXISTS uspGetCollegeStrength//
CREATE PROCEDURE uspGetCollegeStrength(IN p_IsByCasteCategory TINYINT(1))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpCollegeStrength;
  CREATE TEMPORARY TABLE tmpCollegeStrength ENGINE=MEMORY
  SELECT c.CourseId, c.CourseName Course, b.BranchId, b.ShortName Branch, y.YearNo, y.YearName,
    IF(IFNULL(p_IsByCasteCategory, 0) = 1, IFNULL(NULLIF(s.Caste, ''), 'Others'), '') Category, SUM(s.Gender = 'M') Boys, SUM(s.Gender = 'F') Girls, COUNT(*) Total
  FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters m ON m.SemesterId = r.SemesterId JOIN tblYears y ON y.YearId = m.YearId
  GROUP BY c.CourseId, c.CourseName, b.BranchId, b.ShortName, y.YearNo, y.YearName, IF(IFNULL(p_IsByCasteCategory, 0) = 1, IFNULL(NULLIF(s.Caste, ''), 'Others'), '');
  SELECT Course, Branch, YearName, Category, Boys, Girls, Total, CourseId, BranchId, YearNo FROM tmpCollegeStrength ORDER BY Course, Branch, YearNo, Category;
  SELECT Course, SUM(Boys) Boys, SUM(Girls) Girls, SUM(Total) Total FROM tmpCollegeStrength GROUP BY CourseId, Course ORDER BY Course;
END//
-- scholarship students whose fees are still due: by course, branch and batch (searchby B) or by category (C); academicyear: the dues' academic year
DROP PROCEDURE IF EXISTS uspGetScholarshipDefaulters//
CREATE PROCEDURE uspGetScholarshipDefaulters(IN p_CourseId INT, IN p_BranchId INT, IN p_Category VARCHAR(10), IN p_searchby CHAR(1), IN p_batch INT, IN p_academicyear INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName Course, b.ShortName Branch, r.Batch, s.Caste Category, SUM(d.Amount) Amount, SUM(d.AmountPaid) AmountPaid,
    SUM(d.Amount - d.AmountPaid) Balance, s.MobileNo
  FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblFeesDues d ON d.StudentId = r.StudentId
  WHERE s.Scholarship = 1 AND d.Amount > d.AmountPaid AND (p_Category IS NULL OR s.Caste = p_Category) AND (p_academicyear IS NULL OR d.AcadamicYear = p_academicyear)
    AND (IFNULL(p_searchby, 'B') <> 'B' OR ((IFNULL(p_CourseId, 0) = 0 OR r.CId = p_CourseId) AND (p_BranchId IS NULL OR r.BranchId = p_BranchId)
      AND (IFNULL(p_batch, 0) = 0 OR r.Batch = p_batch)))
  GROUP BY r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName, r.Batch, s.Caste, s.MobileNo ORDER BY Course, Branch, r.RollNo;
END//
-- students' fees due, a fee at a time (or a student at a time when istotalduestudents), then a student's totals. FeeTypeId / strfeetypes (a list):
-- a fee type or revenue head; IsExceptTutionFee: all but the tuition fee (head 10), IncludeTutionFee: it too; SeatType / SeatTypeId, Caste (category),
-- Scholarship: scholars only, excludescholars: none; includedetained: the detained students too
DROP PROCEDURE IF EXISTS uspGetStudentFeesDues//
CREATE PROCEDURE uspGetStudentFeesDues(IN p_CourseId INT, IN p_SemesterId INT, IN p_BranchId INT, IN p_FeeTypeId INT, IN p_SeatType VARCHAR(5), IN p_Batch INT, IN p_YearId INT,
  IN p_IsExceptTutionFee TINYINT(1), IN p_Caste VARCHAR(20), IN p_Scholarship TINYINT(1), IN p_SeatTypeId INT, IN p_includedetained TINYINT(1), IN p_strfeetypes VARCHAR(500),
  IN p_excludescholars TINYINT(1), IN p_IncludeTutionFee TINYINT(1), IN p_sectionid INT, IN p_istotalduestudents TINYINT(1))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpFeesDue;
  CREATE TEMPORARY TABLE tmpFeesDue ENGINE=MEMORY
  SELECT x.StudentId, x.RollNo, x.StudentName, b.ShortName Branch, m.SemesterName Semester, x.SectionId, h.RevenueName FeeName, y.YearName, d.Amount, d.AmountPaid,
    d.Amount - d.AmountPaid Balance, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate, s.MobileNo, x.Detained
  FROM (SELECT StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, CId, 0 Detained FROM tblRollNumbers
        UNION ALL SELECT StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, CId, 1 FROM tblDetainedStudents WHERE p_includedetained = 1) x
    JOIN tblStudents s ON s.StudentId = x.StudentId JOIN tblFeesDues d ON d.StudentId = x.StudentId JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    JOIN tblBranches b ON b.BranchId = x.BranchId JOIN tblSemesters m ON m.SemesterId = x.SemesterId LEFT JOIN tblYears y ON y.YearId = d.YearId
  WHERE d.Amount > d.AmountPaid AND (IFNULL(p_CourseId, 0) = 0 OR x.CId = p_CourseId) AND (p_SemesterId IS NULL OR x.SemesterId = p_SemesterId)
    AND (p_BranchId IS NULL OR x.BranchId = p_BranchId) AND (IFNULL(p_sectionid, 0) = 0 OR x.SectionId = p_sectionid)
    AND (IFNULL(p_Batch, 0) = 0 OR x.Batch = p_Batch) AND (IFNULL(p_YearId, 0) = 0 OR d.YearId = p_YearId)
    AND (IFNULL(p_FeeTypeId, 0) = 0 OR d.FeeTypeId = p_FeeTypeId OR d.RevenueId = IFNULL((SELECT RevenueId FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId), p_FeeTypeId))
    AND (IFNULL(p_strfeetypes, '') IN ('', '0') OR FIND_IN_SET(d.FeeTypeId, p_strfeetypes) OR FIND_IN_SET(d.RevenueId, p_strfeetypes)
      OR (p_IncludeTutionFee = 1 AND d.RevenueId = 10))
    AND NOT (IFNULL(p_IsExceptTutionFee, 0) = 1 AND d.RevenueId = 10)
    AND (IFNULL(p_SeatType, '') IN ('', '0', 'A') OR s.SeatType = p_SeatType) AND (IFNULL(p_SeatTypeId, 0) = 0 OR s.SeatType = p_SeatTypeId)
    AND (p_Caste IS NULL OR s.Caste = p_Caste) AND NOT (IFNULL(p_Scholarship, 0) = 1 AND s.Scholarship = 0) AND NOT (IFNULL(p_excludescholars, 0) = 1 AND s.Scholarship = 1);
  IF IFNULL(p_istotalduestudents, 0) = 1 THEN
    SELECT StudentId, RollNo, StudentName, Branch, Semester, SectionId, SUM(Amount) Amount, SUM(AmountPaid) AmountPaid, SUM(Balance) Balance, MobileNo, Detained
    FROM tmpFeesDue GROUP BY StudentId, RollNo, StudentName, Branch, Semester, SectionId, MobileNo, Detained ORDER BY RollNo;
  ELSE
    SELECT * FROM tmpFeesDue ORDER BY RollNo, YearName, FeeName;
  END IF;
  SELECT COUNT(DISTINCT StudentId) NoOfStudents, IFNULL(SUM(Amount), 0) TotalAmount, IFNULL(SUM(AmountPaid), 0) TotalPaid, IFNULL(SUM(Balance), 0) TotalBalance FROM tmpFeesDue;
END//
-- backlogs: a student's (particulars, then the subjects he has still to pass; SemesterId: of that semester only)
DROP PROCEDURE IF EXISTS uspGetStudentBacklogs//
CREATE PROCEDURE uspGetStudentBacklogs(IN p_RollNo VARCHAR(15), IN p_SemesterId INT)
BEGIN
  DECLARE v_Id, v_C, v_B, v_S, v_Sec INT;
  CALL uspStudent(p_RollNo, v_Id, v_C, v_B, v_S, v_Sec);
  SELECT v_Id StudentId, p_RollNo RollNo, s.FullName StudentName, c.CourseName Course, b.BranchName Branch, m.SemesterName Semester
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = v_C JOIN tblBranches b ON b.BranchId = v_B JOIN tblSemesters m ON m.SemesterId = v_S WHERE s.StudentId = v_Id;
  SELECT f.SubjectId, j.SubjectCode, j.SubjectName, j.ShortForm, f.Semester SemesterId, m.SemesterName
  FROM tblFailedStudents f JOIN tblSubjects j ON j.SubjectId = f.SubjectId LEFT JOIN tblSemesters m ON m.SemesterId = f.Semester
  WHERE f.StudentId = v_Id AND (p_SemesterId IS NULL OR f.Semester = p_SemesterId) ORDER BY f.Semester, j.DisplayOrder, j.SubjectCode;
END//
-- the students with backlogs: of a class (Section 0 all), of a branch (left out: all) in the subjects of ShowSemester, of a batch; a row a student, then the subjects
DROP PROCEDURE IF EXISTS uspGetStudentsBacklogs//
CREATE PROCEDURE uspGetStudentsBacklogs(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ShowSemester INT, IN p_Batch INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpBack;
  CREATE TEMPORARY TABLE tmpBack ENGINE=MEMORY
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester, f.SubjectId, j.SubjectCode, j.SubjectName, f.Semester SubjectSemesterId,
    fm.SemesterName SubjectSemester
  FROM tblFailedStudents f JOIN tblRollNumbers r ON r.StudentId = f.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
    JOIN tblSubjects j ON j.SubjectId = f.SubjectId LEFT JOIN tblSemesters fm ON fm.SemesterId = f.Semester
  WHERE (IFNULL(p_CourseId, 0) = 0 OR r.CId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
    AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section) AND (p_ShowSemester IS NULL OR f.Semester = p_ShowSemester) AND (p_Batch IS NULL OR r.Batch = p_Batch);
  SELECT StudentId, RollNo, StudentName, Branch, Semester, COUNT(*) NoOfBacklogs, GROUP_CONCAT(SubjectCode ORDER BY SubjectSemesterId, SubjectCode SEPARATOR ', ') Subjects
  FROM tmpBack GROUP BY StudentId, RollNo, StudentName, Branch, Semester ORDER BY Branch, RollNo;
  SELECT RollNo, SubjectId, SubjectCode, SubjectName, SubjectSemesterId, SubjectSemester FROM tmpBack ORDER BY RollNo, SubjectSemesterId, SubjectCode;
END//
-- for entering a student's backlogs: his particulars, then the subjects of his course and branch up to his semester, Failed when on record
DROP PROCEDURE IF EXISTS uspGetDetailsForBacklogs//
CREATE PROCEDURE uspGetDetailsForBacklogs(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id, v_C, v_B, v_S, v_Sec INT;
  CALL uspStudent(p_RollNo, v_Id, v_C, v_B, v_S, v_Sec);
  SELECT v_Id StudentId, p_RollNo RollNo, s.FullName StudentName, v_C CourseId, v_B BranchId, v_S SemesterId, c.CourseName Course, b.BranchName Branch, m.SemesterName Semester
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = v_C JOIN tblBranches b ON b.BranchId = v_B JOIN tblSemesters m ON m.SemesterId = v_S WHERE s.StudentId = v_Id;
  SELECT j.SubjectId, j.SubjectCode, j.SubjectName, j.ShortForm, j.SemesterId, m.SemesterName, f.StudentId IS NOT NULL Failed
  FROM tblSubjects j JOIN tblSemesters m ON m.SemesterId = j.SemesterId LEFT JOIN tblFailedStudents f ON f.StudentId = v_Id AND f.SubjectId = j.SubjectId
  WHERE j.BranchId = v_B AND m.SemesterNo <= (SELECT SemesterNo FROM tblSemesters WHERE SemesterId = v_S) ORDER BY m.SemesterNo, j.DisplayOrder, j.SubjectCode;
END//
-- a student's internal marks in the class tables of his branch (all of them or one semester): tmpSM (SemesterId, ExamId, SubjectId, Marks), tmpSF final marks
DROP PROCEDURE IF EXISTS uspStudentMarks//
CREATE PROCEDURE uspStudentMarks(IN p_RollNo VARCHAR(15), IN p_BranchId INT, IN p_SemesterId INT)
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_S INT;
  DECLARE v_Done INT DEFAULT 0;
  DECLARE cur CURSOR FOR SELECT c.TableName, c.SemesterId FROM tblClassTables c WHERE c.BranchId = p_BranchId AND (p_SemesterId IS NULL OR c.SemesterId = p_SemesterId)
    AND EXISTS (SELECT 1 FROM information_schema.TABLES t WHERE t.TABLE_SCHEMA = DATABASE() AND t.TABLE_NAME = LOWER(CONCAT(c.TableName, '_marks')));
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  DROP TEMPORARY TABLE IF EXISTS tmpSM, tmpSF;
  CREATE TEMPORARY TABLE tmpSM (SemesterId INT, ExamId INT, SubjectId INT, Marks DOUBLE, PRIMARY KEY (ExamId, SubjectId)) ENGINE=MEMORY;
  CREATE TEMPORARY TABLE tmpSF (SemesterId INT, SubjectId INT PRIMARY KEY, Marks DOUBLE) ENGINE=MEMORY;
  OPEN cur;
  rd: LOOP
    FETCH cur INTO v_T, v_S;
    IF v_Done = 1 THEN LEAVE rd; END IF;
    SET @reportArg = p_RollNo;
    SET @reportSql = CONCAT('INSERT IGNORE INTO tmpSM SELECT ', v_S, ', ExamId, SubjectId, Marks FROM ', v_T, '_Marks WHERE RollNo = ?');
    PREPARE st FROM @reportSql; EXECUTE st USING @reportArg; DEALLOCATE PREPARE st;
    IF EXISTS (SELECT 1 FROM information_schema.TABLES t WHERE t.TABLE_SCHEMA = DATABASE() AND t.TABLE_NAME = LOWER(CONCAT(v_T, '_finalmarks'))) THEN
      SET @reportSql = CONCAT('INSERT IGNORE INTO tmpSF SELECT ', v_S, ', SubjectId, Marks FROM ', v_T, '_FinalMarks WHERE RollNo = ?');
      PREPARE st FROM @reportSql; EXECUTE st USING @reportArg; DEALLOCATE PREPARE st;
    END IF;
  END LOOP;
  CLOSE cur;
END//
-- a class's marks in one internal exam (tmpMk: RollNo, SubjectId, Marks) from its latest marks table
DROP PROCEDURE IF EXISTS uspClassMarks//
CREATE PROCEDURE uspClassMarks(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ExamIds VARCHAR(100))
BEGIN
  DECLARE v_T VARCHAR(50);
  SET v_T = (SELECT c.TableName FROM tblClassTables c WHERE c.BranchId = p_BranchId AND c.SemesterId = p_SemesterId AND c.SectionId = IF(IFNULL(p_Section, 0) = 0, 1, p_Section)
    AND EXISTS (SELECT 1 FROM information_schema.TABLES t WHERE t.TABLE_SCHEMA = DATABASE() AND t.TABLE_NAME = LOWER(CONCAT(c.TableName, '_marks')))
    ORDER BY c.AcadamicYear DESC LIMIT 1);
  DROP TEMPORARY TABLE IF EXISTS tmpMk;
  CREATE TEMPORARY TABLE tmpMk (RollNo VARCHAR(15), ExamId INT, SubjectId INT, Marks DOUBLE, PRIMARY KEY (RollNo, ExamId, SubjectId)) ENGINE=MEMORY;
  IF v_T IS NOT NULL THEN
    SET @reportExamIds = IFNULL(p_ExamIds, '');
    SET @reportSql = CONCAT('INSERT IGNORE INTO tmpMk SELECT RollNo, ExamId, SubjectId, Marks FROM ', v_T, '_Marks WHERE ? = '''' OR FIND_IN_SET(ExamId, ?)');
    PREPARE st FROM @reportSql; EXECUTE st USING @reportExamIds, @reportExamIds; DEALLOCATE PREPARE st;
  END IF;
END//
-- the maximum marks of a subject in an internal exam: the batch's own, the semester's, or the exam's theory/lab maximum
DROP FUNCTION IF EXISTS ufnMaxMarks//
CREATE FUNCTION ufnMaxMarks(p_SubjectId INT, p_ExamId INT) RETURNS DOUBLE READS SQL DATA
BEGIN
  RETURN IFNULL((SELECT MaxMarks FROM tblInternalMaxMarks WHERE SubjectId = p_SubjectId AND ExamId = p_ExamId ORDER BY Batch IS NULL DESC LIMIT 1),
    IFNULL((SELECT IF(s.SubjectType = 'L', e.LabMaxMarks, e.TheoryMaxMarks) FROM tblSubjects s JOIN tblInternalExams e ON e.SemesterId = s.SemesterId AND e.ExamNameId = p_ExamId
            WHERE s.SubjectId = p_SubjectId LIMIT 1), 0));
END//
-- ranks in an internal exam: the exam and class, the students with a column of marks a subject (its short form), the totals best first, the subjects
DROP PROCEDURE IF EXISTS uspGenerateRank//
CREATE PROCEDURE uspGenerateRank(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ExamId INT)
BEGIN
  DECLARE v_Cols TEXT;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspClassMarks(p_BranchId, p_SemesterId, p_Section, p_ExamId);
  SELECT (SELECT ExamName FROM tblExamNames WHERE SerialNo = p_ExamId) ExamName, b.BranchName, m.SemesterName, k.SectionName
  FROM tblBranches b JOIN tblSemesters m ON m.SemesterId = p_SemesterId LEFT JOIN tblSections k ON k.SectionId = p_Section WHERE b.BranchId = p_BranchId;
  SELECT GROUP_CONCAT(CONCAT(', MAX(IF(m.SubjectId = ', SubjectId, ', CAST(ROUND(GREATEST(m.Marks, 0)) AS SIGNED), NULL)) `', REPLACE(IFNULL(ShortForm, SubjectCode), '`', ''), '`')
    ORDER BY DisplayOrder, SubjectId SEPARATOR '') INTO v_Cols FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId;
  SET @reportSql = CONCAT('SELECT r.RollNo, r.StudentName', IFNULL(v_Cols, ''), ' FROM tblRollNumbers r LEFT JOIN tmpMk m ON m.RollNo = r.RollNo',
    ' WHERE r.BranchId = ? AND r.SemesterId = ? AND r.SectionId = ? GROUP BY r.RollNo, r.StudentName ORDER BY r.RollNo');
  SET @reportBranch = p_BranchId, @reportSemester = p_SemesterId, @reportSection = p_Section;
  PREPARE st FROM @reportSql; EXECUTE st USING @reportBranch, @reportSemester, @reportSection; DEALLOCATE PREPARE st;
  SELECT r.RollNo, CAST(ROUND(IFNULL(SUM(GREATEST(m.Marks, 0)), 0)) AS SIGNED) TotalMarks FROM tblRollNumbers r LEFT JOIN tmpMk m ON m.RollNo = r.RollNo
  WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = p_Section GROUP BY r.RollNo ORDER BY TotalMarks DESC, r.RollNo;
  SELECT SubjectId, REPLACE(IFNULL(ShortForm, SubjectCode), '`', '') ShortForm, SubjectName FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId
  ORDER BY DisplayOrder, SubjectId;
END//
-- progress reports of a class (or of one student, RollNo) in internal exams (ExamId, or ExamIds a list): students, subjects, exams, marks with their maximum,
-- attendance up to a date (left out: today)
DROP PROCEDURE IF EXISTS uspGenerateProgressReport//
CREATE PROCEDURE uspGenerateProgressReport(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_ExamId INT, IN p_ExamIds VARCHAR(30),
  IN p_UpToDate VARCHAR(11), IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  DECLARE v_E VARCHAR(100) DEFAULT IFNULL(NULLIF(p_ExamIds, ''), IFNULL(p_ExamId, ''));
  IF p_RollNo IS NOT NULL THEN CALL uspStudent(p_RollNo, v_Id, p_CourseId, p_BranchId, p_SemesterId, p_Section); END IF;
  SET p_Section = IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  CALL uspClassMarks(p_BranchId, p_SemesterId, p_Section, v_E);
  CALL uspClassAttendanceTotals(p_BranchId, p_SemesterId, p_Section, NULL, fnToDate(p_UpToDate));
  SELECT r.StudentId, r.RollNo, r.StudentName, s.FatherName, s.CorrespondenceAddress Address, s.MobileNo, s.FatherMobileNo, c.CourseName Course, b.BranchName Branch,
    m.SemesterName Semester, k.SectionName Section
  FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters m ON m.SemesterId = r.SemesterId LEFT JOIN tblSections k ON k.SectionId = r.SectionId
  WHERE (p_RollNo IS NOT NULL AND r.RollNo = p_RollNo) OR (p_RollNo IS NULL AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = p_Section)
  ORDER BY r.RollNo;
  SELECT SubjectId, SubjectCode, IFNULL(ShortForm, SubjectCode) ShortForm, SubjectName, SubjectType FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId
  ORDER BY DisplayOrder, SubjectId;
  SELECT SerialNo ExamId, ExamName, ExamType FROM tblExamNames WHERE FIND_IN_SET(SerialNo, v_E) ORDER BY FIND_IN_SET(SerialNo, v_E);
  SELECT m.RollNo, m.ExamId, m.SubjectId, m.Marks, ufnMaxMarks(m.SubjectId, m.ExamId) MaxMarks FROM tmpMk m
  WHERE p_RollNo IS NULL OR m.RollNo = p_RollNo ORDER BY m.RollNo, m.ExamId, m.SubjectId;
  SELECT a.RollNo, a.SubjectId, a.Held, a.Attended, ROUND(IF(a.Held = 0, 0, a.Attended * 100 / a.Held), 2) Percentage FROM tmpAtt a
  WHERE p_RollNo IS NULL OR a.RollNo = p_RollNo ORDER BY a.RollNo, a.SubjectId;
END//
-- a student's present semester: particulars and attendance by subject (as uspGetStudentAttendance), his internal marks (ExamId, SubjectId, Marks, maxmarks),
-- achievements, paper presentations, particulars, the semester's subjects, its internal exams with their type
DROP PROCEDURE IF EXISTS uspGetStudentPresentPerformance//
CREATE PROCEDURE uspGetStudentPresentPerformance(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id, v_C, v_B, v_S, v_Sec INT;
  CALL uspStudent(p_RollNo, v_Id, v_C, v_B, v_S, v_Sec);
  CALL uspStudentAttendance(p_RollNo, NULL, NULL, 0);
  CALL uspStudentMarks(p_RollNo, v_B, v_S);
  SELECT m.ExamId, m.SubjectId, m.Marks, ufnMaxMarks(m.SubjectId, m.ExamId) maxmarks FROM tmpSM m ORDER BY m.ExamId, m.SubjectId;
  SELECT DATE_FORMAT(DOA, '%d-%b-%Y') DOA, Remarks FROM tblStudentAchievements WHERE StudentId = v_Id AND (SemesterId IS NULL OR SemesterId = v_S) ORDER BY tblStudentAchievements.DOA;
  SELECT DATE_FORMAT(PresentationDate, '%d-%b-%Y') PresentationDate, Remarks FROM tblStudentPresentations WHERE StudentId = v_Id AND (SemesterId IS NULL OR SemesterId = v_S)
  ORDER BY tblStudentPresentations.PresentationDate;
  SELECT v_Id StudentId, s.FullName StudentName, c.CourseName, m.SemesterName, b.BranchName
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = v_C JOIN tblBranches b ON b.BranchId = v_B JOIN tblSemesters m ON m.SemesterId = v_S WHERE s.StudentId = v_Id;
  SELECT SubjectId, IFNULL(ShortForm, SubjectCode) ShortForm, SubjectName, SubjectType FROM tblSubjects WHERE BranchId = v_B AND SemesterId = v_S ORDER BY DisplayOrder, SubjectId;
  SELECT t.InternalId internalid, t.InternalType internaltype, x.ExamId, n.ExamName
  FROM (SELECT ExamNameId ExamId, SequenceOrder FROM tblInternalExams WHERE SemesterId = v_S
        UNION SELECT DISTINCT ExamId, 99 FROM tmpSM WHERE ExamId NOT IN (SELECT ExamNameId FROM tblInternalExams WHERE SemesterId = v_S)) x
    JOIN tblExamNames n ON n.SerialNo = x.ExamId JOIN tblInternalTypes t ON t.ExamType = n.ExamType ORDER BY t.InternalId, x.SequenceOrder, x.ExamId;
END//
-- a student's earlier semesters: particulars with tenth and inter marks, the semesters, their subjects, backlogs a semester, marks a subject (the
-- external results of his course, branch and batch (tblMarksTables: internal I and external E rows); without them the final internal marks,
-- result F while a backlog), internal exam marks, then the attendance of each semester ('attended\held' a subject). examsystem G when the course
-- has external grades, else M; MarksTableName: his batch's external marks table
DROP PROCEDURE IF EXISTS uspGetStudentPastPerformance//
CREATE PROCEDURE uspGetStudentPastPerformance(IN p_RollNo VARCHAR(15), INOUT p_MarksTableName VARCHAR(50), INOUT p_examsystem CHAR(1))
BEGIN
  DECLARE v_Id, v_C, v_B, v_S, v_Sec, v_No, v_Sem, v_Batch INT;
  DECLARE v_Cols TEXT;
  DECLARE v_Done INT DEFAULT 0;
  DECLARE cur CURSOR FOR SELECT SemesterId FROM tmpSems ORDER BY SemesterNo;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  CALL uspStudent(p_RollNo, v_Id, v_C, v_B, v_S, v_Sec);
  SELECT SemesterNo INTO v_No FROM tblSemesters WHERE SemesterId = v_S;
  SET v_Batch = (SELECT IFNULL(AcadamicBatch, Batch) FROM (SELECT AcadamicBatch, Batch FROM tblRollNumbers WHERE StudentId = v_Id
    UNION ALL SELECT AcadamicBatch, Batch FROM tblRollNumbers_alumini WHERE StudentId = v_Id) x LIMIT 1);
  SET p_examsystem = IF(EXISTS (SELECT 1 FROM tblExternalGrades WHERE CourseId = v_C), 'G', 'M');
  SET p_MarksTableName = (SELECT t.TableName FROM tblMarksTables t WHERE t.CourseId = v_C AND t.BranchId = v_B AND t.Batch = v_Batch
    AND EXISTS (SELECT 1 FROM information_schema.TABLES i WHERE i.TABLE_SCHEMA = DATABASE() AND i.TABLE_NAME = LOWER(t.TableName)) LIMIT 1);
  DROP TEMPORARY TABLE IF EXISTS tmpSems, tmpExt;
  CREATE TEMPORARY TABLE tmpSems ENGINE=MEMORY SELECT SemesterId, SemesterName, SemesterNo FROM tblSemesters WHERE CourseId = v_C AND SemesterNo < v_No;
  CREATE TEMPORARY TABLE tmpExt (SemesterId INT, SubjectId INT PRIMARY KEY, IMarks DOUBLE, EMarks DOUBLE, Credits DOUBLE, Grade VARCHAR(3), Result CHAR(1)) ENGINE=MEMORY;
  IF p_MarksTableName IS NOT NULL THEN
    SET @reportSql = CONCAT('INSERT INTO tmpExt SELECT MAX(SemesterId), SubjectId, MAX(IF(MarksType = ''I'', Marks, NULL)), MAX(IF(MarksType = ''E'', Marks, NULL)),',
      ' MAX(IF(MarksType = ''E'', Credits, NULL)), MAX(IF(MarksType = ''E'', Grade, NULL)), MAX(IF(MarksType = ''E'', Result, NULL)) FROM ', p_MarksTableName,
      ' WHERE StudentId = ? GROUP BY SubjectId'), @reportArg = v_Id;
    PREPARE st FROM @reportSql; EXECUTE st USING @reportArg; DEALLOCATE PREPARE st;
  END IF;
  CALL uspStudentMarks(p_RollNo, v_B, NULL);
  SELECT s.FullName StudentName, c.CourseName Course, b.BranchName Branch, m.SemesterName Semester, v_C CourseId, v_B BranchId, v_S SemesterId, v_Batch Batch,
    IF(ar.TTotalMarks IS NULL, '', CONCAT(IFNULL(ar.TObtained, ''), '/', ar.TTotalMarks)) TMarks, ROUND(COALESCE(ar.SSCPerc, s.TenthMarks), 2) TPercent,
    IF(ar.ITotalMarks IS NULL, '', CONCAT(IFNULL(ar.IObtained, ''), '/', ar.ITotalMarks)) IMarks, ROUND(COALESCE(ar.InterPerc, s.InterMarks), 2) IPercent
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = v_C JOIN tblBranches b ON b.BranchId = v_B JOIN tblSemesters m ON m.SemesterId = v_S
    LEFT JOIN tblStudentAcadamicRecord ar ON ar.StudentId = s.StudentId WHERE s.StudentId = v_Id;
  SELECT SemesterId, SemesterName FROM tmpSems ORDER BY SemesterNo;
  SELECT j.SubjectId, j.SubjectType, j.Credits credits, IFNULL(j.ShortForm, j.SubjectCode) ShortForm, j.Regulation regulation, j.SemesterId, j.SubjectName, j.TotalMaxMarks
  FROM tblSubjects j JOIN tblSemesters m ON m.SemesterId = j.SemesterId WHERE j.BranchId = v_B AND m.SemesterNo < v_No ORDER BY m.SemesterNo, j.DisplayOrder, j.SubjectId;
  SELECT m.SemesterId, m.SemesterName, (SELECT COUNT(*) FROM tblFailedStudents f WHERE f.StudentId = v_Id AND f.Semester = m.SemesterId) NoOfBacklogs
  FROM tblSemesters m WHERE m.CourseId = v_C AND m.SemesterNo < v_No ORDER BY m.SemesterNo;
  SELECT x.SemesterId, x.SubjectId, x.ShortForm, x.totalmaxmarks, x.subjectcredits, x.IMarks, x.EMarks, x.Credits, x.grade,
    (SELECT g.GradePoints FROM tblExternalGrades g WHERE g.CourseId = v_C AND g.Regulation = x.Regulation AND g.GradeLetter = x.grade LIMIT 1) gradepoints, x.result
  FROM (SELECT j.SemesterId, j.SubjectId, IFNULL(j.ShortForm, j.SubjectCode) ShortForm, j.TotalMaxMarks totalmaxmarks, j.Credits subjectcredits, j.Regulation,
          COALESCE(e.IMarks, sf.Marks) IMarks, e.EMarks, IFNULL(e.Credits, IF(f.StudentId IS NULL, j.Credits, 0)) Credits,
          IFNULL(e.Result, IF(f.StudentId IS NULL, 'P', 'F')) result,
          IFNULL(e.Grade, (SELECT g.GradeLetter FROM tblExternalGrades g WHERE g.CourseId = v_C AND g.Regulation = j.Regulation AND j.TotalMaxMarks > 0
            AND (IFNULL(sf.Marks, 0) + 0) * 100 / j.TotalMaxMarks BETWEEN g.FromPercent AND g.ToPercent LIMIT 1)) grade
        FROM tblSubjects j JOIN tblSemesters m ON m.SemesterId = j.SemesterId LEFT JOIN tmpExt e ON e.SubjectId = j.SubjectId
          LEFT JOIN tmpSF sf ON sf.SubjectId = j.SubjectId LEFT JOIN tblFailedStudents f ON f.StudentId = v_Id AND f.SubjectId = j.SubjectId
        WHERE j.BranchId = v_B AND m.SemesterNo < v_No AND (e.SubjectId IS NOT NULL OR sf.SubjectId IS NOT NULL OR f.StudentId IS NOT NULL)) x
  ORDER BY x.SemesterId, x.SubjectId;
  SELECT m.ExamId examid, n.ExamName examname, m.SemesterId semesterid, m.SubjectId subjectid, IFNULL(j.ShortForm, j.SubjectCode) shortform, m.Marks marks
  FROM tmpSM m JOIN tmpSems s ON s.SemesterId = m.SemesterId JOIN tblExamNames n ON n.SerialNo = m.ExamId JOIN tblSubjects j ON j.SubjectId = m.SubjectId
  ORDER BY m.SemesterId, m.ExamId, j.DisplayOrder, m.SubjectId;
  OPEN cur;
  rd: LOOP
    FETCH cur INTO v_Sem;
    IF v_Done = 1 THEN LEAVE rd; END IF;
    CALL uspClassAttendanceTotals(v_B, v_Sem, v_Sec, NULL, NULL);
    SET v_Cols = NULL;
    SELECT GROUP_CONCAT(CONCAT(', MAX(IF(a.SubjectId = ', SubjectId, ', CONCAT(a.Attended, ''\\\\'', a.Held), NULL)) `', REPLACE(IFNULL(ShortForm, SubjectCode), '`', ''), '`')
      ORDER BY DisplayOrder, SubjectId SEPARATOR '') INTO v_Cols FROM tblSubjects WHERE BranchId = v_B AND SemesterId = v_Sem;
    SET @reportSql = CONCAT('SELECT ? RollNo', IFNULL(v_Cols, ''), ' FROM tmpAtt a WHERE a.RollNo = ? HAVING COUNT(*) > 0'), @reportArg = p_RollNo;
    PREPARE st FROM @reportSql; EXECUTE st USING @reportArg, @reportArg; DEALLOCATE PREPARE st;
    SET v_Done = 0;
  END LOOP;
  CLOSE cur;
END//
DELIMITER ;
