DELIMITER //
DROP PROCEDURE IF EXISTS uspInsertUpdateCompany//
CREATE PROCEDURE uspInsertUpdateCompany(IN p_CompanyId INT, IN p_CompanyName VARCHAR(100), IN p_Division VARCHAR(50), IN p_Address VARCHAR(200), IN p_Location VARCHAR(100),
  IN p_ContactPerson VARCHAR(50), IN p_Designation VARCHAR(50), IN p_ContactNumber VARCHAR(10), IN p_EmailId VARCHAR(50), IN p_Profile VARCHAR(300),
  IN p_RecruitmentPolicy VARCHAR(300), IN p_PayScales VARCHAR(50), IN p_Benifits VARCHAR(100), IN p_CompanyType CHAR(1))
BEGIN
  IF IFNULL(p_CompanyId, 0) = 0 THEN
    -- the smallest free id: the DAL sends CompanyId as TinyInt in places
    INSERT INTO tblCompanies (CompanyId, CompanyName, Division, Address, Location, ContactPerson, Designation, ContactNumber, EmailId, Profile, RecruitmentPolicy, PayScales, Benifits, CompanyType)
    VALUES ((SELECT MIN(x) FROM (SELECT 1 x UNION SELECT CompanyId + 1 FROM tblCompanies) f WHERE x NOT IN (SELECT CompanyId FROM tblCompanies)),
      p_CompanyName, IFNULL(p_Division, ''), p_Address, p_Location, p_ContactPerson, p_Designation, p_ContactNumber, p_EmailId, p_Profile, p_RecruitmentPolicy, p_PayScales, p_Benifits, p_CompanyType);
  ELSE
    UPDATE tblCompanies SET CompanyName = p_CompanyName, Division = IFNULL(p_Division, ''), Address = p_Address, Location = p_Location, ContactPerson = p_ContactPerson,
      Designation = p_Designation, ContactNumber = p_ContactNumber, EmailId = p_EmailId, Profile = p_Profile, RecruitmentPolicy = p_RecruitmentPolicy,
      PayScales = p_PayScales, Benifits = p_Benifits, CompanyType = p_CompanyType WHERE CompanyId = p_CompanyId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteCompany//
CREATE PROCEDURE uspDeleteCompany(IN p_CompanyId INT)
BEGIN
  DELETE FROM tblCompanies WHERE CompanyId = p_CompanyId;
END//
-- the companies (of a type), or one company with its letters and the students it recruited
DROP PROCEDURE IF EXISTS uspGetCompanyDetails//
CREATE PROCEDURE uspGetCompanyDetails(IN p_CompanyId INT, IN p_CompanyType CHAR(1))
BEGIN
  SELECT CompanyId, CompanyName, Division, Address, Location, ContactPerson, Designation, ContactNumber, EmailId, Profile, RecruitmentPolicy, PayScales, Benifits, CompanyType,
    IF(Division = '', CompanyName, CONCAT(CompanyName, ' (', Division, ')')) CompanyFullName
  FROM tblCompanies WHERE (p_CompanyId IS NULL OR CompanyId = p_CompanyId) AND (p_CompanyType IS NULL OR CompanyType = p_CompanyType) ORDER BY CompanyName, Division;
  IF p_CompanyId IS NOT NULL THEN
    SELECT SerialNo, Subject, TextBody, DATE_FORMAT(LetterDate, '%d-%b-%Y') LetterDate, CorrespondenceType FROM tblCompanyCorrespondence WHERE CompanyId = p_CompanyId ORDER BY LetterDate DESC, SerialNo DESC;
    SELECT p.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, b.ShortName Branch, p.Designation, p.Location, p.Package, p.RecruitedYear, p.Batch
    FROM tblPlacements p JOIN tblStudents s ON s.StudentId = p.StudentId JOIN tblBranches b ON b.BranchId = p.BranchId
      LEFT JOIN tblRollNumbers r ON r.StudentId = p.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = p.StudentId
    WHERE p.CompanyId = p_CompanyId ORDER BY p.RecruitedYear DESC, RollNo;
  END IF;
END//
-- the students of a branch and year whose tenth, inter and degree percentages reach the given marks (0: no limit); IsSelected: already shortlisted for the company
DROP PROCEDURE IF EXISTS uspGetStudentsForCampusSelection//
CREATE PROCEDURE uspGetStudentsForCampusSelection(IN p_BranchId INT, IN p_DegreePercent INT, IN p_TenthPercent INT, IN p_InterPercent INT, IN p_YearId INT, IN p_CompanyId INT)
BEGIN
  SELECT * FROM (
    SELECT r.StudentId, r.RollNo, r.StudentName, r.BranchId, r.SemesterId, m.SemesterName, r.SectionId, r.Batch,
      ROUND(COALESCE(ar.SSCPerc, s.TenthMarks), 2) TenthPercent, ROUND(COALESCE(ar.InterPerc, s.InterMarks), 2) InterPercent,
      ROUND(COALESCE(r.TotalPercentage, s.DegreeMarks), 2) DegreePercent, s.MobileNo, s.MailId EmailId,
      EXISTS (SELECT 1 FROM tblCampusSelections c WHERE c.CompanyId = p_CompanyId AND c.StudentId = r.StudentId) IsSelected
    FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
      LEFT JOIN tblStudentAcadamicRecord ar ON ar.StudentId = r.StudentId
    WHERE r.BranchId = p_BranchId AND (IFNULL(p_YearId, 0) = 0 OR m.YearId = p_YearId)) x
  WHERE IFNULL(TenthPercent, 0) >= IFNULL(p_TenthPercent, 0) AND IFNULL(InterPercent, 0) >= IFNULL(p_InterPercent, 0) AND IFNULL(DegreePercent, 0) >= IFNULL(p_DegreePercent, 0)
  ORDER BY RollNo;
END//
DROP PROCEDURE IF EXISTS uspDeleteScreeningStudents//
CREATE PROCEDURE uspDeleteScreeningStudents(IN p_CompanyId INT, IN p_BranchId INT, IN p_SemesterId INT)
BEGIN
  DELETE FROM tblCampusSelections WHERE CompanyId = p_CompanyId AND BranchId = p_BranchId AND SemesterId = p_SemesterId;
END//
-- the students shortlisted for a company
DROP PROCEDURE IF EXISTS uspGetCampusSelectionsList//
CREATE PROCEDURE uspGetCampusSelectionsList(IN p_CompanyId INT)
BEGIN
  SELECT c.CompanyId, c.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, b.ShortName Branch, m.SemesterName Semester,
    ROUND(COALESCE(ar.SSCPerc, s.TenthMarks), 2) TenthPercent, ROUND(COALESCE(ar.InterPerc, s.InterMarks), 2) InterPercent,
    ROUND(COALESCE(r.TotalPercentage, a.TotalPercentage, s.DegreeMarks), 2) DegreePercent, s.MobileNo, s.MailId EmailId
  FROM tblCampusSelections c JOIN tblStudents s ON s.StudentId = c.StudentId JOIN tblBranches b ON b.BranchId = c.BranchId
    LEFT JOIN tblSemesters m ON m.SemesterId = c.SemesterId LEFT JOIN tblStudentAcadamicRecord ar ON ar.StudentId = c.StudentId
    LEFT JOIN tblRollNumbers r ON r.StudentId = c.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = c.StudentId
  WHERE c.CompanyId = p_CompanyId ORDER BY b.ShortName, RollNo;
END//
-- the shortlisted students (filters left out: all) with what the company offered them, for entering placements
DROP PROCEDURE IF EXISTS uspGetCampusStudentsByCompnayId//
CREATE PROCEDURE uspGetCampusStudentsByCompnayId(IN p_CompanyId INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Batch INT)
BEGIN
  SELECT c.CompanyId, k.CompanyName, c.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, b.ShortName Branch, c.SemesterId,
    IFNULL(r.Batch, a.Batch) Batch, p.StudentId IS NOT NULL IsPlaced, p.Designation, p.Location, p.Package, p.RecruitedYear
  FROM tblCampusSelections c JOIN tblCompanies k ON k.CompanyId = c.CompanyId JOIN tblStudents s ON s.StudentId = c.StudentId JOIN tblBranches b ON b.BranchId = c.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = c.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = c.StudentId
    LEFT JOIN tblPlacements p ON p.CompanyId = c.CompanyId AND p.StudentId = c.StudentId
  WHERE (p_CompanyId IS NULL OR c.CompanyId = p_CompanyId) AND (p_CourseId IS NULL OR b.CourseId = p_CourseId) AND (p_BranchId IS NULL OR c.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR c.SemesterId = p_SemesterId) AND (IFNULL(p_Batch, 0) = 0 OR IFNULL(r.Batch, a.Batch) = p_Batch)
  ORDER BY k.CompanyName, b.ShortName, RollNo;
END//
DROP PROCEDURE IF EXISTS uspDeletePlacements//
CREATE PROCEDURE uspDeletePlacements(IN p_CompanyId INT, IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Batch INT)
BEGIN
  DELETE FROM tblPlacements WHERE CompanyId = p_CompanyId AND CourseId = p_CourseId AND BranchId = p_BranchId
    AND (p_SemesterId IS NULL OR SemesterId = p_SemesterId) AND (IFNULL(p_Batch, 0) = 0 OR Batch = p_Batch);
END//
DROP PROCEDURE IF EXISTS uspInsertCompanyCorrespondence//
CREATE PROCEDURE uspInsertCompanyCorrespondence(IN p_SerialNo INT, IN p_CompanyId INT, IN p_Subject VARCHAR(100), IN p_TextBody VARCHAR(300), IN p_LetterDate VARCHAR(11),
  IN p_CorrespondenceType CHAR(1))
BEGIN
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblCompanyCorrespondence (CompanyId, Subject, TextBody, LetterDate, CorrespondenceType) VALUES (p_CompanyId, p_Subject, p_TextBody, fnToDate(p_LetterDate), p_CorrespondenceType);
  ELSE
    UPDATE tblCompanyCorrespondence SET CompanyId = p_CompanyId, Subject = p_Subject, TextBody = p_TextBody, LetterDate = fnToDate(p_LetterDate),
      CorrespondenceType = p_CorrespondenceType WHERE SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetCompaniesCorrespondenceList//
CREATE PROCEDURE uspGetCompaniesCorrespondenceList(IN p_CompanyId INT)
BEGIN
  SELECT c.SerialNo, c.CompanyId, k.CompanyName, c.Subject, DATE_FORMAT(c.LetterDate, '%d-%b-%Y') LetterDate, c.CorrespondenceType,
    CASE c.CorrespondenceType WHEN 'S' THEN 'Sent' WHEN 'R' THEN 'Received' ELSE '' END CorrespondenceTypeName
  FROM tblCompanyCorrespondence c JOIN tblCompanies k ON k.CompanyId = c.CompanyId
  WHERE IFNULL(p_CompanyId, 0) = 0 OR c.CompanyId = p_CompanyId ORDER BY c.LetterDate DESC, c.SerialNo DESC;
END//
DROP PROCEDURE IF EXISTS uspGetCompanyCorrespondenceDetails//
CREATE PROCEDURE uspGetCompanyCorrespondenceDetails(IN p_SerialNo INT)
BEGIN
  SELECT c.SerialNo, c.CompanyId, k.CompanyName, c.Subject, c.TextBody, DATE_FORMAT(c.LetterDate, '%d-%b-%Y') LetterDate, c.CorrespondenceType
  FROM tblCompanyCorrespondence c JOIN tblCompanies k ON k.CompanyId = c.CompanyId WHERE c.SerialNo = p_SerialNo;
END//
-- recruited students: by course, branch, batch (the student's year of joining) and company, or one student's offers (RollNo)
DROP PROCEDURE IF EXISTS uspGetPlacementStudents//
CREATE PROCEDURE uspGetPlacementStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_Batch VARCHAR(4), IN p_CompanyId INT, IN p_RollNo VARCHAR(15))
BEGIN
  SELECT p.CompanyId, k.CompanyName, p.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, b.BranchName, b.ShortName Branch,
    IFNULL(r.Batch, a.Batch) Batch, p.Designation, IFNULL(p.Location, k.Location) Location, p.Package, p.RecruitedYear
  FROM tblPlacements p JOIN tblCompanies k ON k.CompanyId = p.CompanyId JOIN tblStudents s ON s.StudentId = p.StudentId JOIN tblBranches b ON b.BranchId = p.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = p.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = p.StudentId
  WHERE (p_RollNo IS NULL OR r.RollNo = p_RollNo OR a.RollNo = p_RollNo) AND (p_CourseId IS NULL OR p.CourseId = p_CourseId)
    AND (IFNULL(p_BranchId, 0) = 0 OR p.BranchId = p_BranchId) AND (IFNULL(p_CompanyId, 0) = 0 OR p.CompanyId = p_CompanyId)
    AND (IFNULL(p_Batch, '') IN ('', '0') OR IFNULL(r.Batch, a.Batch) = p_Batch OR p.Batch = p_Batch)
  ORDER BY p.RecruitedYear DESC, k.CompanyName, RollNo;
END//
DROP PROCEDURE IF EXISTS uspGetPlacementStudentsByCompanyId//
CREATE PROCEDURE uspGetPlacementStudentsByCompanyId(IN p_CompanyId INT, IN p_RecruitedYear INT)
BEGIN
  SELECT p.CompanyId, k.CompanyName, p.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, b.ShortName Branch, IFNULL(r.Batch, a.Batch) Batch,
    p.Designation, IFNULL(p.Location, k.Location) Location, p.Package, p.RecruitedYear
  FROM tblPlacements p JOIN tblCompanies k ON k.CompanyId = p.CompanyId JOIN tblStudents s ON s.StudentId = p.StudentId JOIN tblBranches b ON b.BranchId = p.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = p.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = p.StudentId
  WHERE (p_CompanyId IS NULL OR p.CompanyId = p_CompanyId) AND (p_RecruitedYear IS NULL OR p.RecruitedYear = p_RecruitedYear)
  ORDER BY k.CompanyName, b.ShortName, RollNo;
END//
-- the latest class table (of tblClassTables) of a class that has attendance tables
DROP PROCEDURE IF EXISTS uspLatestClassTable//
CREATE PROCEDURE uspLatestClassTable(IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, OUT p_T VARCHAR(50))
BEGIN
  SET p_T = (SELECT c.TableName FROM tblClassTables c WHERE c.BranchId = p_BranchId AND c.SemesterId = p_SemesterId AND c.SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId)
    AND EXISTS (SELECT 1 FROM information_schema.TABLES t WHERE t.TABLE_SCHEMA = DATABASE() AND t.TABLE_NAME = LOWER(CONCAT(c.TableName, '_attendanceheld')))
    ORDER BY c.AcadamicYear DESC LIMIT 1);
END//
-- a class's attendance between two dates, a student and subject (temporary tmpAtt: RollNo, SubjectId, Held, Attended): the periods marked day by day
-- (uspSlots), the months entered as totals (SaveMonthAttendance: held rows with MonthNYear 'mm-yyyy', months without day rows) and the months
-- entered cumulatively (tblCumulativeAttendance);
-- a lateral-entry student's held classes of a month come from tblLateralAttendanceHeld. tmpClass: the class's students now.
DROP PROCEDURE IF EXISTS uspClassAttendanceTotals//
CREATE PROCEDURE uspClassAttendanceTotals(IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_From DATE, IN p_To DATE)
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_F DATE;
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId), p_From = IFNULL(p_From, '2000-01-01'), p_To = IFNULL(p_To, CURDATE());
  SET v_F = DATE_SUB(p_From, INTERVAL DAY(p_From) - 1 DAY);
  DROP TEMPORARY TABLE IF EXISTS tmpAtt, tmpClass;
  CREATE TEMPORARY TABLE tmpAtt (RollNo VARCHAR(15) NOT NULL, SubjectId INT NOT NULL, Held INT NOT NULL DEFAULT 0, Attended INT NOT NULL DEFAULT 0,
    PRIMARY KEY (RollNo, SubjectId)) ENGINE=MEMORY;
  CREATE TEMPORARY TABLE tmpClass (RollNo VARCHAR(15) NOT NULL PRIMARY KEY) ENGINE=MEMORY;
  INSERT INTO tmpClass SELECT RollNo FROM tblRollNumbers WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = p_SectionId;
  CALL uspLatestClassTable(p_BranchId, p_SemesterId, p_SectionId, v_T);
  IF v_T IS NOT NULL THEN
    CALL uspSlots(v_T, p_From, p_To, p_BranchId, p_SemesterId, p_SectionId);
    INSERT INTO tmpAtt (RollNo, SubjectId, Held, Attended)
    SELECT m.RollNo, h.SubjectId, COUNT(DISTINCT m.DOA, m.Period), COUNT(DISTINCT IF(m.Status = 'P', CONCAT(m.DOA, '/', m.Period), NULL))
    FROM tmpAttendanceMarks m JOIN tmpHeldPeriods h ON h.DOA = m.DOA AND h.Period = m.Period
      LEFT JOIN tblRollNumbers r ON r.RollNo = m.RollNo LEFT JOIN tblBatchesDetails bd ON bd.StudentId = r.StudentId
    WHERE h.SubjectId IS NOT NULL AND m.Status IN ('P', 'A') AND (h.BatchId = 0 OR bd.BatchId IS NULL OR bd.BatchId = h.BatchId)
    GROUP BY m.RollNo, h.SubjectId;
    CALL uspExecSql(CONCAT('INSERT INTO tmpAtt (RollNo, SubjectId, Held, Attended) SELECT s.RollNo, h.SubjectId, IFNULL(l.ClassesHeld, h.ClassesHeld), IFNULL(a.ClassesAttended, 0) FROM ',
      v_T, '_AttendanceHeld h JOIN (SELECT SerialNo, RollNo FROM ', v_T, '_AttendanceAttend UNION SELECT x.SerialNo, c.RollNo FROM (SELECT DISTINCT SerialNo FROM ', v_T,
      '_AttendanceHeld) x JOIN tmpClass c) s ON s.SerialNo = h.SerialNo LEFT JOIN ', v_T, '_AttendanceAttend a ON a.SerialNo = h.SerialNo AND a.RollNo = s.RollNo AND a.SubjectId = h.SubjectId',
      ' LEFT JOIN tblLateralAttendanceHeld l ON l.RefNo = h.SerialNo AND l.RollNo = s.RollNo AND l.SubjectId = h.SubjectId',
      ' WHERE STR_TO_DATE(CONCAT(''01-'', h.MonthNYear), ''%d-%m-%Y'') BETWEEN ''', v_F, ''' AND ''', p_To, '''',
      ' AND NOT EXISTS (SELECT 1 FROM ', v_T, '_AttendancePeriods p WHERE DATE_FORMAT(p.DOAttendance, ''%m-%Y'') = h.MonthNYear)',
      ' ON DUPLICATE KEY UPDATE Held = tmpAtt.Held + VALUES(Held), Attended = tmpAtt.Attended + VALUES(Attended)'));
  END IF;
  INSERT INTO tmpAtt (RollNo, SubjectId, Held, Attended)
  SELECT s.RollNo, h.SubjectId, IFNULL(l.ClassesHeld, h.ClassesHeld), IFNULL(a.ClassesAttended, 0)
  FROM tblCumulativeAttendance c JOIN tblAttendanceHeld h ON h.SerialNo = c.SerialNo
    JOIN (SELECT SerialNo, RollNo FROM tblAttendanceAttended UNION SELECT c2.SerialNo, k.RollNo FROM tblCumulativeAttendance c2 JOIN tmpClass k WHERE c2.BatchId = 0) s ON s.SerialNo = c.SerialNo
    LEFT JOIN tblAttendanceAttended a ON a.SerialNo = c.SerialNo AND a.RollNo = s.RollNo AND a.SubjectId = h.SubjectId
    LEFT JOIN tblLateralAttendanceHeld l ON l.RefNo = c.SerialNo AND l.RollNo = s.RollNo AND l.SubjectId = h.SubjectId
  WHERE c.BranchId = p_BranchId AND c.SemesterId = p_SemesterId AND c.SectionId = p_SectionId
    AND MAKEDATE(c.YearNo, 1) + INTERVAL (c.MonthNo - 1) MONTH BETWEEN v_F AND p_To
  ON DUPLICATE KEY UPDATE Held = tmpAtt.Held + VALUES(Held), Attended = tmpAtt.Attended + VALUES(Attended);
END//
-- where a student studies now (or studied last)
DROP PROCEDURE IF EXISTS uspStudent//
CREATE PROCEDURE uspStudent(IN p_RollNo VARCHAR(15), OUT p_StudentId INT, OUT p_CourseId INT, OUT p_BranchId INT, OUT p_SemesterId INT, OUT p_SectionId INT)
BEGIN
  SELECT StudentId, CId, BranchId, SemesterId, SectionId INTO p_StudentId, p_CourseId, p_BranchId, p_SemesterId, p_SectionId FROM tblRollNumbers WHERE RollNo = p_RollNo LIMIT 1;
  IF p_StudentId IS NULL THEN
    SELECT StudentId, CId, BranchId, SemesterId, SectionId INTO p_StudentId, p_CourseId, p_BranchId, p_SemesterId, p_SectionId
    FROM (SELECT StudentId, CId, BranchId, SemesterId, SectionId FROM tblDetainedStudents WHERE RollNo = p_RollNo
          UNION ALL SELECT StudentId, CId, BranchId, SemesterId, SectionId FROM tblRollNumbers_alumini WHERE RollNo = p_RollNo) x LIMIT 1;
  END IF;
END//
-- a month's attendance (or all of a class's attendance of a month, with the day attendance too) taken away, or the month's cumulative record of a class
-- (and lab batch) put in afresh: its SerialNo goes back for the held, attended and lateral rows
DROP PROCEDURE IF EXISTS uspSaveCumulativeAttendance//
CREATE PROCEDURE uspSaveCumulativeAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_BatchId INT, IN p_Month INT, IN p_Year INT,
  IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11), INOUT p_SerialNo INT, IN p_DayAttendanceAlso TINYINT(1), IN p_IsDeleteAllAttendance TINYINT(1))
BEGIN
  DECLARE v_T VARCHAR(50);
  DECLARE v_M CHAR(7) DEFAULT CONCAT(LPAD(p_Month, 2, '0'), '-', p_Year);
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  IF IFNULL(p_IsDeleteAllAttendance, 0) = 1 THEN
    DELETE l FROM tblLateralAttendanceHeld l JOIN tblCumulativeAttendance c ON c.SerialNo = l.RefNo JOIN tblRollNumbers r ON r.RollNo = l.RollNo AND r.BranchId = c.BranchId
    WHERE c.BranchId = p_BranchId AND c.SemesterId = p_SemesterId AND c.SectionId = p_SectionId AND c.MonthNo = p_Month AND c.YearNo = p_Year;
    DELETE FROM tblCumulativeAttendance WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = p_SectionId AND MonthNo = p_Month AND YearNo = p_Year;
    CALL uspLatestClassTable(p_BranchId, p_SemesterId, p_SectionId, v_T);
    IF v_T IS NOT NULL THEN
      CALL uspExecSql(CONCAT('DELETE a FROM ', v_T, '_AttendanceAttend a JOIN ', v_T, '_AttendanceHeld h ON h.SerialNo = a.SerialNo WHERE h.MonthNYear = ''', v_M, ''''));
      CALL uspExecSql(CONCAT('DELETE FROM ', v_T, '_AttendanceHeld WHERE MonthNYear = ''', v_M, ''''));
      IF IFNULL(p_DayAttendanceAlso, 0) = 1 THEN
        CALL uspExecSql(CONCAT('DELETE FROM ', v_T, '_Attendance WHERE MONTH(DOAttendance) = ', p_Month, ' AND YEAR(DOAttendance) = ', p_Year));
        CALL uspExecSql(CONCAT('DELETE FROM ', v_T, '_AttendancePeriods WHERE MONTH(DOAttendance) = ', p_Month, ' AND YEAR(DOAttendance) = ', p_Year));
      END IF;
    END IF;
  ELSE
    SET p_BatchId = IFNULL(p_BatchId, 0);
    SELECT SerialNo INTO p_SerialNo FROM tblCumulativeAttendance
    WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = p_SectionId AND BatchId = p_BatchId AND MonthNo = p_Month AND YearNo = p_Year;
    IF p_SerialNo IS NOT NULL THEN
      DELETE FROM tblLateralAttendanceHeld WHERE RefNo = p_SerialNo;
      DELETE FROM tblCumulativeAttendance WHERE SerialNo = p_SerialNo;
    END IF;
    INSERT INTO tblCumulativeAttendance (CourseId, BranchId, SemesterId, SectionId, BatchId, MonthNo, YearNo, FromDate, ToDate)
    VALUES (p_CourseId, p_BranchId, p_SemesterId, p_SectionId, p_BatchId, p_Month, p_Year, fnToDate(p_FromDate), fnToDate(p_ToDate));
    SET p_SerialNo = LAST_INSERT_ID();
  END IF;
END//
-- one student's attendance day by day: a row a day, the period columns 'subject:P/A' (subject the short form)
DROP PROCEDURE IF EXISTS uspGetAttendanceByDay//
CREATE PROCEDURE uspGetAttendanceByDay(IN p_RollNo VARCHAR(15), IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11), OUT p_StudentName VARCHAR(100), OUT p_CourseName VARCHAR(10),
  OUT p_SemesterName VARCHAR(50), OUT p_BranchName VARCHAR(100))
BEGIN
  DECLARE v_Id, v_C, v_B, v_S, v_Sec INT;
  DECLARE v_T VARCHAR(50);
  CALL uspStudent(p_RollNo, v_Id, v_C, v_B, v_S, v_Sec);
  SELECT s.FullName, LEFT(c.CourseName, 10), m.SemesterName, b.BranchName INTO p_StudentName, p_CourseName, p_SemesterName, p_BranchName
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = v_C JOIN tblBranches b ON b.BranchId = v_B JOIN tblSemesters m ON m.SemesterId = v_S WHERE s.StudentId = v_Id;
  CALL uspLatestClassTable(v_B, v_S, v_Sec, v_T);
  IF v_T IS NOT NULL THEN
    CALL uspSlots(v_T, IFNULL(fnToDate(p_FromDate), '2000-01-01'), IFNULL(fnToDate(p_ToDate), CURDATE()), v_B, v_S, v_Sec);
    SELECT DATE_FORMAT(m.DOA, '%d-%b-%Y') DOA, DAYNAME(m.DOA) DayName,
      MAX(IF(m.Period = 1, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period1, MAX(IF(m.Period = 2, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period2,
      MAX(IF(m.Period = 3, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period3, MAX(IF(m.Period = 4, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period4,
      MAX(IF(m.Period = 5, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period5, MAX(IF(m.Period = 6, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period6,
      MAX(IF(m.Period = 7, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period7, MAX(IF(m.Period = 8, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period8,
      MAX(IF(m.Period = 9, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period9, MAX(IF(m.Period = 10, CONCAT(IFNULL(j.ShortForm, h.Val), ':', m.Status), NULL)) Period10,
      COUNT(DISTINCT m.Period) Held, COUNT(DISTINCT IF(m.Status = 'P', m.Period, NULL)) Attended
    FROM tmpAttendanceMarks m JOIN tmpHeldPeriods h ON h.DOA = m.DOA AND h.Period = m.Period LEFT JOIN tblSubjects j ON j.SubjectId = h.SubjectId
    WHERE m.RollNo = p_RollNo AND m.Status IN ('P', 'A') GROUP BY m.DOA ORDER BY m.DOA;
  ELSE
    SELECT NULL DOA, NULL DayName, NULL Held, NULL Attended FROM DUAL WHERE 1 = 0;
  END IF;
END//
-- a class's attendance between two dates: the heading, its subjects with classes held, its students' totals, and each student's by subject
DROP PROCEDURE IF EXISTS uspGetAllStudentsAttendance//
CREATE PROCEDURE uspGetAllStudentsAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11),
  IN p_Course VARCHAR(10), IN p_BranchCode VARCHAR(10))
BEGIN
  CALL uspClassAttendanceTotals(p_BranchId, p_SemesterId, p_Section, fnToDate(p_FromDate), fnToDate(p_ToDate));
  SELECT p_Course Course, p_BranchCode BranchCode, (SELECT SemesterName FROM tblSemesters WHERE SemesterId = p_SemesterId) Semester,
    (SELECT SectionName FROM tblSections WHERE SectionId = IF(IFNULL(p_Section, 0) = 0, 1, p_Section)) Section, p_FromDate FromDate, p_ToDate ToDate;
  CALL uspAttendanceSets(p_BranchId, p_SemesterId, NULL);
END//
-- the three sets the class reports share, from tmpAtt: subjects (held), students (totals), student by subject
DROP PROCEDURE IF EXISTS uspAttendanceSets//
CREATE PROCEDURE uspAttendanceSets(IN p_BranchId INT, IN p_SemesterId INT, IN p_SubjectId INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpSum;
  CREATE TEMPORARY TABLE tmpSum ENGINE=MEMORY SELECT RollNo, SUM(Held) Held, SUM(Attended) Attended FROM tmpAtt WHERE p_SubjectId IS NULL OR SubjectId = p_SubjectId GROUP BY RollNo;
  SELECT s.SubjectId, s.SubjectCode, s.ShortForm, s.SubjectName, s.SubjectType, IFNULL((SELECT MAX(a.Held) FROM tmpAtt a WHERE a.SubjectId = s.SubjectId), 0) Held
  FROM tblSubjects s WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (p_SubjectId IS NULL OR s.SubjectId = p_SubjectId) ORDER BY s.DisplayOrder, s.SubjectId;
  SELECT k.RollNo, IFNULL(r.StudentName, k.RollNo) StudentName, IFNULL(bd.BatchId, 0) BatchId, IFNULL(t.Held, 0) Held, IFNULL(t.Attended, 0) Attended,
    ROUND(IF(IFNULL(t.Held, 0) = 0, 0, t.Attended * 100 / t.Held), 2) Percentage
  FROM (SELECT RollNo FROM tmpClass UNION SELECT RollNo FROM tmpSum) k LEFT JOIN tmpSum t ON t.RollNo = k.RollNo
    LEFT JOIN tblRollNumbers r ON r.RollNo = k.RollNo LEFT JOIN tblBatchesDetails bd ON bd.StudentId = r.StudentId ORDER BY k.RollNo;
  SELECT a.RollNo, a.SubjectId, j.ShortForm, a.Held, a.Attended, ROUND(IF(a.Held = 0, 0, a.Attended * 100 / a.Held), 2) Percentage
  FROM tmpAtt a LEFT JOIN tblSubjects j ON j.SubjectId = a.SubjectId WHERE p_SubjectId IS NULL OR a.SubjectId = p_SubjectId ORDER BY a.RollNo, j.DisplayOrder, a.SubjectId;
END//
-- the dues of a class not paid by their due date (SeatType 0/A/'' and FeeTypeId 0: all); FeeTypeId matches the due's fee type or its revenue head
DROP PROCEDURE IF EXISTS uspGetFeeDefaulters//
CREATE PROCEDURE uspGetFeeDefaulters(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_SeatType VARCHAR(5), IN p_FeeTypeId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester, h.RevenueName FeeName, y.YearName, d.Amount, d.AmountPaid,
    d.Amount - d.AmountPaid Balance, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate, DATEDIFF(CURDATE(), d.DueDate) DaysDelayed, s.MobileNo, s.FatherMobileNo
  FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblStudents s ON s.StudentId = d.StudentId JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId LEFT JOIN tblYears y ON y.YearId = d.YearId
  WHERE d.Amount > d.AmountPaid AND d.DueDate < CURDATE() AND (IFNULL(p_CourseId, 0) = 0 OR r.CId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section)
    AND (IFNULL(p_SeatType, '') IN ('', '0', 'A') OR s.SeatType = p_SeatType)
    AND (IFNULL(p_FeeTypeId, 0) = 0 OR d.FeeTypeId = p_FeeTypeId OR d.RevenueId = (SELECT RevenueId FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId))
  ORDER BY r.RollNo, d.YearId, h.DisplayOrder;
END//
-- every student with dues past their date: a row a student with the sum he owes
DROP PROCEDURE IF EXISTS uspGetAllFeeDefaulters//
CREATE PROCEDURE uspGetAllFeeDefaulters()
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName Course, b.ShortName Branch, m.SemesterName Semester, r.SectionId,
    SUM(d.Amount) Amount, SUM(d.AmountPaid) AmountPaid, SUM(d.Amount - d.AmountPaid) Balance, DATE_FORMAT(MIN(d.DueDate), '%d-%b-%Y') DueDate, s.MobileNo
  FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblStudents s ON s.StudentId = d.StudentId JOIN tblCourses c ON c.CourseId = r.CId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
  WHERE d.Amount > d.AmountPaid AND d.DueDate < CURDATE()
  GROUP BY r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName, m.SemesterName, r.SectionId, s.MobileNo ORDER BY c.CourseName, b.ShortName, r.RollNo;
END//
-- a fee's dues, paid and balance a student (filters left out or 0: all; SemesterId, SeatType, YearId of the due, Batch the year of joining), then the totals
DROP PROCEDURE IF EXISTS uspGetFeeReport//
CREATE PROCEDURE uspGetFeeReport(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_FeeTypeId INT, IN p_Section INT, IN p_SeatType VARCHAR(5), IN p_YearId INT,
  IN p_Batch INT, IN p_excludescholars TINYINT(1))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpFee;
  CREATE TEMPORARY TABLE tmpFee ENGINE=MEMORY
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester, r.SectionId, SUM(d.Amount) Amount, SUM(d.AmountPaid) AmountPaid,
    SUM(d.Amount - d.AmountPaid) Balance
  FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblStudents s ON s.StudentId = d.StudentId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
  WHERE (IFNULL(p_CourseId, 0) = 0 OR r.CId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
    AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section) AND (IFNULL(p_SeatType, '') IN ('', '0', 'A') OR s.SeatType = p_SeatType)
    AND (IFNULL(p_YearId, 0) = 0 OR d.YearId = p_YearId) AND (IFNULL(p_Batch, 0) = 0 OR r.Batch = p_Batch) AND NOT (IFNULL(p_excludescholars, 0) = 1 AND s.Scholarship = 1)
    AND (IFNULL(p_FeeTypeId, 0) = 0 OR d.FeeTypeId = p_FeeTypeId OR d.RevenueId = (SELECT RevenueId FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId))
  GROUP BY r.StudentId, r.RollNo, r.StudentName, b.ShortName, m.SemesterName, r.SectionId;
  SELECT * FROM tmpFee ORDER BY RollNo;
  SELECT COUNT(*) NoOfStudents, IFNULL(SUM(Amount), 0) TotalAmount, IFNULL(SUM(AmountPaid), 0) TotalPaid, IFNULL(SUM(Balance), 0) TotalBalance FROM tmpFee;
END//
-- admitted students (AdmissionDate: admitted on or before; YearCode: the year of joining; 0, '', '-' or 'All': no filter)
DROP PROCEDURE IF EXISTS uspGetAdmissions//
CREATE PROCEDURE uspGetAdmissions(IN p_CourseId INT, IN p_BranchId INT, IN p_AdmissionDate VARCHAR(11), IN p_AdmissionType CHAR(1), IN p_SeatType INT, IN p_Category VARCHAR(50),
  IN p_YearCode INT, IN p_Gender CHAR(1), IN p_CasteId INT)
BEGIN
  SELECT s.StudentId, COALESCE(r.RollNo, a.RollNo, '') RollNo, s.AdmissionNo, s.FullName StudentName, s.Gender, c.CourseName Course, b.ShortName Branch,
    DATE_FORMAT(s.DOA, '%d-%b-%Y') DOA, t.SeatType, s.Caste Category, k.CasteName, s.AdmissionType, s.EAMCETRank, s.MobileNo, IFNULL(r.Batch, a.Batch) Batch
  FROM tblStudents s JOIN tblCourses c ON c.CourseId = s.CourseId JOIN tblBranches b ON b.BranchId = s.BranchId LEFT JOIN tblSeatTypes t ON t.SeatTypeId = s.SeatType
    LEFT JOIN tblCastes k ON k.CasteId = s.CasteId LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
  WHERE (IFNULL(p_CourseId, 0) = 0 OR s.CourseId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR s.BranchId = p_BranchId)
    AND (fnToDate(p_AdmissionDate) IS NULL OR s.DOA <= fnToDate(p_AdmissionDate)) AND (IFNULL(p_AdmissionType, '-') IN ('-', 'A', '') OR s.AdmissionType = p_AdmissionType)
    AND (IFNULL(p_SeatType, 0) = 0 OR s.SeatType = p_SeatType) AND (IFNULL(p_Category, '') IN ('', '-', '0', 'All') OR s.Caste = p_Category OR s.Category = p_Category)
    AND (IFNULL(p_YearCode, 0) = 0 OR IFNULL(IFNULL(r.Batch, a.Batch), IFNULL(s.JoinedBatch, YEAR(s.DOA))) = p_YearCode)
    AND (p_Gender IS NULL OR s.Gender = p_Gender) AND (p_CasteId IS NULL OR s.CasteId = p_CasteId)
  ORDER BY c.CourseName, b.ShortName, RollNo, s.FullName;
END//
-- admissions year by year for comparison (the year of joining): students, boys, girls, lateral entries
DROP PROCEDURE IF EXISTS uspGetAdmissionsGraph//
CREATE PROCEDURE uspGetAdmissionsGraph(IN p_Category VARCHAR(50), IN p_SeatType INT, IN p_BranchId INT, IN p_CourseId INT, IN p_CasteId INT)
BEGIN
  SELECT x.Batch, COUNT(*) NoOfStudents, SUM(x.Gender = 'M') Boys, SUM(x.Gender = 'F') Girls, SUM(x.AdmissionType = 'L') Lateral
  FROM (SELECT IFNULL(IFNULL(r.Batch, a.Batch), IFNULL(s.JoinedBatch, YEAR(s.DOA))) Batch, s.Gender, s.AdmissionType
        FROM tblStudents s LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
        WHERE (IFNULL(p_CourseId, 0) = 0 OR s.CourseId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR s.BranchId = p_BranchId)
          AND (p_SeatType IS NULL OR s.SeatType = p_SeatType) AND (IFNULL(p_Category, '') IN ('', '-', '0', 'All') OR s.Caste = p_Category OR s.Category = p_Category)
          AND (p_CasteId IS NULL OR s.CasteId = p_CasteId)) x
  WHERE x.Batch IS NOT NULL GROUP BY x.Batch ORDER BY x.Batch;
END//
-- a batch's admissions branch by branch against the seats sanctioned
DROP PROCEDURE IF EXISTS uspRptAdmissions//
CREATE PROCEDURE uspRptAdmissions(IN p_Batch INT)
BEGIN
  SELECT c.CourseName Course, b.BranchId, b.BranchName, b.ShortName Branch,
    IFNULL((SELECT SUM(ConvenerSeats + ManagementSeats) FROM tblSeats t WHERE t.BranchId = b.BranchId AND t.AdmissionType = 'R'), 0) Sanctioned,
    COUNT(x.StudentId) Admitted, IFNULL(SUM(x.AdmissionType <> 'L'), 0) Regular, IFNULL(SUM(x.AdmissionType = 'L'), 0) Lateral,
    IFNULL(SUM(x.Gender = 'M'), 0) Boys, IFNULL(SUM(x.Gender = 'F'), 0) Girls
  FROM tblBranches b JOIN tblCourses c ON c.CourseId = b.CourseId
    LEFT JOIN (SELECT s.StudentId, s.BranchId, s.Gender, s.AdmissionType FROM tblStudents s LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId
               LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
               WHERE IFNULL(IFNULL(r.Batch, a.Batch), IFNULL(s.JoinedBatch, YEAR(s.DOA))) = p_Batch) x ON x.BranchId = b.BranchId
  GROUP BY c.CourseName, b.BranchId, b.BranchName, b.ShortName HAVING Admitted > 0 OR Sanctioned > 0 ORDER BY c.CourseName, b.BranchName;
END//
-- the students in the last year of a course, and the academic year
DROP PROCEDURE IF EXISTS uspGetFinalYearStudents//
CREATE PROCEDURE uspGetFinalYearStudents(IN p_CourseId INT, OUT p_AcadamicYear VARCHAR(10))
BEGIN
  SELECT CONCAT(FromYear, '-', ToYear) INTO p_AcadamicYear FROM tblAcadamicYear ORDER BY Id LIMIT 1;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, b.BranchName, m.SemesterName Semester, r.SectionId, r.Batch, s.Gender, s.MobileNo, s.MailId EmailId,
    ROUND(r.TotalPercentage, 2) Percentage
  FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters m ON m.SemesterId = r.SemesterId JOIN tblYears y ON y.YearId = m.YearId
  WHERE r.CId = p_CourseId AND y.YearNo = (SELECT MAX(y2.YearNo) FROM tblYears y2 WHERE y2.CourseId = p_CourseId)
  ORDER BY b.ShortName, r.SectionId, r.RollNo;
END//
-- what each class has now: its timetable's slot of this day and period (period times of tblPeriods, of the class's year or of all), room, subject
DROP PROCEDURE IF EXISTS uspGetClassRoomsSchedule//
CREATE PROCEDURE uspGetClassRoomsSchedule()
BEGIN
  DECLARE v_Day INT DEFAULT WEEKDAY(CURDATE()) + 1;
  SELECT t.RoomNo, c.CourseName Course, b.ShortName Branch, m.SemesterName Semester, k.SectionName Section, p.PeriodNo Period,
    TIME_FORMAT(p.StartTime, '%H:%i') StartTime, TIME_FORMAT(p.EndTime, '%H:%i') EndTime, j.ShortForm Subject, j.SubjectName, d.BatchId
  FROM tblTimeTable t JOIN tblTimeTableDetails d ON d.SelectionId = t.SelectionId JOIN tblSemesters m ON m.SemesterId = t.SemesterId
    JOIN tblPeriods p ON p.BranchId = t.BranchId AND p.PeriodNo = d.Period AND (p.YearId IS NULL OR p.YearId = m.YearId)
    JOIN tblCourses c ON c.CourseId = t.CourseId JOIN tblBranches b ON b.BranchId = t.BranchId
    JOIN tblSections k ON k.SectionId = t.SectionId JOIN tblSubjects j ON j.SubjectId = d.SubjectId
  WHERE d.DayId = v_Day AND CURTIME() BETWEEN p.StartTime AND p.EndTime
    AND t.SelectionId = (SELECT t2.SelectionId FROM tblTimeTable t2 WHERE t2.BranchId = t.BranchId AND t2.SemesterId = t.SemesterId AND t2.SectionId = t.SectionId
                         AND IFNULL(t2.WEF, '2000-01-01') <= CURDATE() ORDER BY t2.WEF DESC LIMIT 1)
  ORDER BY t.RoomNo, c.CourseName, b.ShortName, t.SectionId;
END//
DELIMITER ;
