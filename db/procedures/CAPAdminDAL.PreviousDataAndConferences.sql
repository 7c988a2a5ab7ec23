DELIMITER //
DROP PROCEDURE IF EXISTS uspgetexamheldcourses//
CREATE PROCEDURE uspgetexamheldcourses(IN p_heldmonth INT, IN p_heldyear INT)
BEGIN
  SELECT h.CourseId, c.CourseName, h.Batch, h.SemesterId, m.SemesterName, h.ExamType FROM tblExamHeldDetails h JOIN tblCourses c ON c.CourseId = h.CourseId
    JOIN tblSemesters m ON m.SemesterId = h.SemesterId WHERE h.HeldMonth = p_heldmonth AND h.HeldYear = p_heldyear ORDER BY c.CourseName, h.Batch, h.SemesterId;
END//
DROP PROCEDURE IF EXISTS uspsaveexamhelddetails//
CREATE PROCEDURE uspsaveexamhelddetails(IN p_courseid INT, IN p_batch INT, IN p_semesterid INT, IN p_examtype CHAR(1), IN p_heldmonth INT, IN p_heldyear INT)
BEGIN
  INSERT INTO tblExamHeldDetails (CourseId, Batch, SemesterId, ExamType, HeldMonth, HeldYear) VALUES (p_courseid, p_batch, p_semesterid, IFNULL(p_examtype, 'R'), p_heldmonth, p_heldyear);
END//
-- external marks of a batch's semester held in a month and year taken out of its marks table (tblExtMarks_<course>_<branch>_<batch>)
DROP PROCEDURE IF EXISTS uspdeleteexternalmarks//
CREATE PROCEDURE uspdeleteexternalmarks(IN p_courseid INT, IN p_branchid INT, IN p_batch INT, IN p_markssemester INT, IN p_heldmonth INT, IN p_heldyear INT, IN p_userid INT, IN p_examtype CHAR(1))
BEGIN
  DECLARE v_Done, v_Left INT DEFAULT 0;
  DECLARE v_T VARCHAR(50);
  DECLARE v_B INT;
  DECLARE cur CURSOR FOR SELECT m.TableName, m.BranchId FROM tblMarksTables m JOIN information_schema.tables t ON t.table_schema = DATABASE() AND t.table_name = LOWER(m.TableName)
    WHERE m.CourseId = p_courseid AND m.Batch = p_batch;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  SET @stmtArg1 = p_markssemester, @stmtArg2 = p_heldmonth, @stmtArg3 = p_heldyear;
  OPEN cur;
  l: LOOP
    FETCH cur INTO v_T, v_B;
    IF v_Done = 1 THEN LEAVE l; END IF;
    IF v_B = p_branchid THEN
      SET @uspSql = CONCAT('DELETE FROM `', v_T, '` WHERE SemesterId = ? AND HeldMonth = ? AND HeldYear = ?');
      PREPARE st FROM @uspSql; EXECUTE st USING @stmtArg1, @stmtArg2, @stmtArg3; DEALLOCATE PREPARE st;
    ELSE
      SET @uspSql = CONCAT('SELECT COUNT(*) INTO @stmtCount FROM `', v_T, '` WHERE SemesterId = ? AND HeldMonth = ? AND HeldYear = ?');
      PREPARE st FROM @uspSql; EXECUTE st USING @stmtArg1, @stmtArg2, @stmtArg3; DEALLOCATE PREPARE st;
      SET v_Left = v_Left + @stmtCount;
    END IF;
  END LOOP;
  CLOSE cur;
  -- the exam stays held while another branch of the batch has marks of it
  IF v_Left = 0 THEN
    DELETE FROM tblExamHeldDetails WHERE CourseId = p_courseid AND Batch = p_batch AND SemesterId = p_markssemester AND HeldMonth = p_heldmonth AND HeldYear = p_heldyear
      AND (p_examtype IS NULL OR ExamType = p_examtype);
  END IF;
END//
-- students' punches (biometric ids of tblStudentBioId) between two times
DROP PROCEDURE IF EXISTS uspgetstudentcheckins//
CREATE PROCEDURE uspgetstudentcheckins(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_sectionid INT, IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  DECLARE v_F DATE DEFAULT DATE(fnToDateTime(p_fromdate));
  DECLARE v_T DATE DEFAULT DATE(fnToDateTime(p_todate)) + INTERVAL 1 DAY;
  SELECT r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester, r.SectionId, DATE_FORMAT(k.CHECKTIME, '%d-%b-%Y') CheckDate,
    DATE_FORMAT(k.CHECKTIME, '%h:%i %p') CheckTime, k.CHECKTYPE CheckType
  FROM Checkinout k JOIN tblStudentBioId i ON i.BioId = CAST(k.USERID AS CHAR) JOIN tblRollNumbers r ON r.StudentId = i.StudentId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId
  WHERE r.CId = p_courseid AND (p_branchid IS NULL OR r.BranchId = p_branchid) AND (p_semesterid IS NULL OR r.SemesterId = p_semesterid)
    AND (p_sectionid IS NULL OR r.SectionId = p_sectionid) AND k.CHECKTIME >= v_F AND k.CHECKTIME < v_T ORDER BY r.RollNo, k.CHECKTIME;
END//
-- an exam fee receipt: each semester paid for (a supplementary one with its subjects)
DROP PROCEDURE IF EXISTS uspgetexamregistrationdetails//
CREATE PROCEDURE uspgetexamregistrationdetails(IN p_receiptno INT)
BEGIN
  SELECT DATE_FORMAT(g.DOR, '%d-%b-%Y') dor, g.RollNo rollno, c.CourseName coursename, b.ShortName branch, s.FullName studentname, g.SemesterId semesterid,
    m.SemesterName examsemester, IF(d.SlNo IS NULL, 'R', d.ExamType) examtype, g.Amount amount, 0 condonation, g.FineAmount fine, j.ShortForm shortform, j.SubjectCode subjectcode
  FROM tblExamRegistrations g JOIN tblStudents s ON s.StudentId = g.StudentId JOIN tblCourses c ON c.CourseId = g.CourseId JOIN tblBranches b ON b.BranchId = g.BranchId
    JOIN tblSemesters m ON m.SemesterId = g.SemesterId LEFT JOIN tblExamRegistrationsDetails d ON d.SlNo = g.SlNo AND d.ExamType <> 'R'
    LEFT JOIN tblSubjects j ON j.SubjectId = d.SubjectId
  WHERE g.ReceiptNo = p_receiptno AND g.StudentId IS NOT NULL ORDER BY g.SemesterId, j.SubjectCode;
END//
-- the batch in each semester of a course in an academic year (Batch = the year - year of study + 1)
DROP PROCEDURE IF EXISTS uspgetbatchandsemesterbyacademicyear//
CREATE PROCEDURE uspgetbatchandsemesterbyacademicyear(IN p_courseid INT, IN p_academicyear INT, IN p_branchid INT)
BEGIN
  SELECT p_academicyear - y.YearNo + 1 Batch, m.SemesterId, m.SemesterName, y.YearId, y.YearName,
    (SELECT COUNT(*) FROM tblRollNumbers r WHERE r.CId = p_courseid AND r.Batch = p_academicyear - y.YearNo + 1 AND (IFNULL(p_branchid, 0) = 0 OR r.BranchId = p_branchid)) Strength
  FROM tblSemesters m JOIN tblYears y ON y.YearId = m.YearId WHERE m.CourseId = p_courseid ORDER BY m.SemesterNo;
END//
-- feedback of a class's students now passed out: their classes' subjects and faculty, and the average grade points per question
DROP PROCEDURE IF EXISTS uspgetclassfeedback_alumni//
CREATE PROCEDURE uspgetclassfeedback_alumni(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_sectionid INT, IN p_batch INT, IN p_termid INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpFb;
  CREATE TEMPORARY TABLE tmpFb AS SELECT f.SerialNo, f.SubjectId, f.EmployeeId FROM tblStudentFeedbackMaster f JOIN tblRollNumbers_alumini a ON a.RollNo = f.RollNo
    JOIN tblSubjects j ON j.SubjectId = f.SubjectId
    WHERE a.CId = p_courseid AND a.BranchId = p_branchid AND a.Batch = p_batch AND j.SemesterId = p_semesterid
      AND (IFNULL(p_sectionid, 0) = 0 OR f.SectionId = p_sectionid) AND (IFNULL(p_termid, 0) = 0 OR f.TermId = p_termid);
  SELECT t.SubjectId, j.SubjectCode, j.SubjectName, t.EmployeeId, e.EmployeeName, COUNT(*) NoOfStudents FROM tmpFb t JOIN tblSubjects j ON j.SubjectId = t.SubjectId
    LEFT JOIN tblEmployees e ON e.EmployeeId = t.EmployeeId GROUP BY t.SubjectId, j.SubjectCode, j.SubjectName, t.EmployeeId, e.EmployeeName ORDER BY j.SubjectCode;
  SELECT t.SubjectId, t.EmployeeId, q.QuestionId, q.Question, ROUND(AVG(g.GradePoints), 2) AvgPoints FROM tmpFb t JOIN tblStudentFeedback s ON s.SerialNo = t.SerialNo
    JOIN tblFeedbackQuestions q ON q.QuestionId = s.QuestionId JOIN tblGradeList g ON g.GradeId = s.GradeId
    GROUP BY t.SubjectId, t.EmployeeId, q.QuestionId, q.Question ORDER BY t.SubjectId, q.QuestionId;
END//
-- internal marks of a past semester of a batch (imported by uspimportprevioussemimarks): subjects, students, marks
DROP PROCEDURE IF EXISTS uspgetpreviousinternalmarks//
CREATE PROCEDURE uspgetpreviousinternalmarks(IN p_courseid INT, IN p_branchid INT, IN p_batch INT, IN p_markssemester INT, IN p_currentsemesterid INT, IN p_sectionid INT)
BEGIN
  SELECT SubjectId, SubjectCode, SubjectName, SubjectType, IntMaxMarks FROM tblSubjects WHERE BranchId = p_branchid AND SemesterId = p_markssemester ORDER BY DisplayOrder, SubjectCode;
  SELECT StudentId, RollNo, StudentName, SectionId FROM tblRollNumbers WHERE CId = p_courseid AND BranchId = p_branchid AND Batch = p_batch
    AND (p_currentsemesterid IS NULL OR SemesterId = p_currentsemesterid) AND (p_sectionid IS NULL OR SectionId = p_sectionid) ORDER BY RollNo;
  SELECT p.StudentId, r.RollNo, p.SubjectId, p.Marks FROM tblPreviousInternalMarks p JOIN tblRollNumbers r ON r.StudentId = p.StudentId
    WHERE p.SemesterId = p_markssemester AND r.BranchId = p_branchid AND r.Batch = p_batch AND (p_sectionid IS NULL OR r.SectionId = p_sectionid) ORDER BY r.RollNo, p.SubjectId;
END//
-- rows of tbltempdata (RollNo, SubjectCode, Marks) into tblPreviousInternalMarks; roll numbers not of the branch come back in invalidrollnos and nothing is taken
DROP PROCEDURE IF EXISTS uspimportprevioussemimarks//
CREATE PROCEDURE uspimportprevioussemimarks(IN p_courseid INT, IN p_branchid INT, IN p_markssemester INT, IN p_userid INT, INOUT p_invalidrollnos VARCHAR(500))
BEGIN
  SELECT LEFT(IFNULL(GROUP_CONCAT(DISTINCT t.RollNo ORDER BY t.RollNo), ''), 500) INTO p_invalidrollnos FROM tbltempdata t
    WHERE NOT EXISTS (SELECT 1 FROM tblRollNumbers r WHERE r.RollNo = t.RollNo AND r.BranchId = p_branchid AND r.CId = p_courseid)
       OR NOT EXISTS (SELECT 1 FROM tblSubjects j WHERE j.SubjectCode = t.SubjectCode AND j.BranchId = p_branchid AND j.SemesterId = p_markssemester);
  IF p_invalidrollnos = '' THEN
    REPLACE INTO tblPreviousInternalMarks (StudentId, SubjectId, SemesterId, Marks, UserId)
      SELECT r.StudentId, MIN(j.SubjectId), p_markssemester, NULLIF(t.Marks, ''), p_userid FROM tbltempdata t JOIN tblRollNumbers r ON r.RollNo = t.RollNo
      JOIN tblSubjects j ON j.SubjectCode = t.SubjectCode AND j.BranchId = p_branchid AND j.SemesterId = p_markssemester GROUP BY r.StudentId, t.SubjectCode, t.Marks;
  END IF;
  DELETE FROM tbltempdata;
END//
-- a class's attendance of a past semester (monthly totals of tblCumulativeAttendance) per student
DROP PROCEDURE IF EXISTS uspgetbatchattendance//
CREATE PROCEDURE uspgetbatchattendance(IN p_courseid INT, IN p_branchid INT, IN p_batch VARCHAR(4), IN p_attendsemester INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId, IFNULL(SUM(h.ClassesHeld), 0) ClassesHeld, IFNULL(SUM(a.ClassesAttended), 0) ClassesAttended,
    ROUND(IFNULL(SUM(a.ClassesAttended), 0) * 100 / NULLIF(SUM(h.ClassesHeld), 0), 2) Percentage
  FROM tblRollNumbers r LEFT JOIN tblCumulativeAttendance c ON c.BranchId = r.BranchId AND c.SemesterId = p_attendsemester AND c.SectionId = r.SectionId
    LEFT JOIN tblAttendanceHeld h ON h.SerialNo = c.SerialNo LEFT JOIN tblAttendanceAttended a ON a.SerialNo = h.SerialNo AND a.SubjectId = h.SubjectId AND a.RollNo = r.RollNo
  WHERE r.BranchId = p_branchid AND r.CId = p_courseid AND r.Batch = CAST(p_batch AS SIGNED) GROUP BY r.StudentId, r.RollNo, r.StudentName, r.SectionId ORDER BY r.RollNo;
END//
-- a subject's lesson plan rows for a section from the named (earlier year's) lesson plan table
DROP PROCEDURE IF EXISTS uspgetlplan_previous//
CREATE PROCEDURE uspgetlplan_previous(IN p_lptable VARCHAR(50), IN p_subjectid INT, IN p_sectionid INT)
BEGIN
  IF EXISTS (SELECT 1 FROM information_schema.columns WHERE table_schema = DATABASE() AND table_name = LOWER(p_lptable) AND column_name = 'SubjectId') THEN
    SET @stmtArg1 = p_subjectid, @stmtArg2 = IFNULL(p_sectionid, 1);
    IF EXISTS (SELECT 1 FROM information_schema.columns WHERE table_schema = DATABASE() AND table_name = LOWER(p_lptable) AND column_name = 'SectionId') THEN
      SET @uspSql = CONCAT('SELECT * FROM `', p_lptable, '` WHERE SubjectId = ? AND SectionId = ?');
      PREPARE st FROM @uspSql; EXECUTE st USING @stmtArg1, @stmtArg2; DEALLOCATE PREPARE st;
    ELSE
      SET @uspSql = CONCAT('SELECT * FROM `', p_lptable, '` WHERE SubjectId = ?');
      PREPARE st FROM @uspSql; EXECUTE st USING @stmtArg1; DEALLOCATE PREPARE st;
    END IF;
  ELSE
    SELECT NULL SubjectId, NULL UnitNo, NULL Topic FROM DUAL WHERE 1 = 0;
  END IF;
END//
-- a class's timetable in an academic year (from June): the timetables and their slots
DROP PROCEDURE IF EXISTS uspgetprevioustimetable//
CREATE PROCEDURE uspgetprevioustimetable(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_sectionid INT, IN p_academicyear INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpTt;
  CREATE TEMPORARY TABLE tmpTt AS SELECT SelectionId, DATE_FORMAT(WEF, '%d-%b-%Y') WEF, RoomNo FROM tblTimeTable
    WHERE BranchId = p_branchid AND SemesterId = p_semesterid AND SectionId = IFNULL(NULLIF(p_sectionid, 0), 1)
      AND IFNULL(WEF, DATE(CreatedDate)) BETWEEN MAKEDATE(p_academicyear, 1) + INTERVAL 5 MONTH AND MAKEDATE(p_academicyear + 1, 1) + INTERVAL 5 MONTH - INTERVAL 1 DAY;
  SELECT * FROM tmpTt ORDER BY SelectionId;
  SELECT d.SelectionId, d.DayId, d.Period, d.SubjectId, j.SubjectCode, j.ShortForm, j.SubjectName, d.BatchId FROM tblTimeTableDetails d JOIN tblSubjects j ON j.SubjectId = d.SubjectId
    WHERE d.SelectionId IN (SELECT SelectionId FROM tblTimeTable WHERE BranchId = p_branchid AND SemesterId = p_semesterid AND SectionId = IFNULL(NULLIF(p_sectionid, 0), 1)
      AND IFNULL(WEF, DATE(CreatedDate)) BETWEEN MAKEDATE(p_academicyear, 1) + INTERVAL 5 MONTH AND MAKEDATE(p_academicyear + 1, 1) + INTERVAL 5 MONTH - INTERVAL 1 DAY)
    ORDER BY d.SelectionId, d.DayId, d.Period;
END//
-- the college's strength in an earlier academic year (a batch is in year AY - Batch + 1): by course, branch and year; or the students of a semester
DROP PROCEDURE IF EXISTS uspgetcollegestrength_previousay//
CREATE PROCEDURE uspgetcollegestrength_previousay(IN p_academicyear VARCHAR(4), IN p_semesterid INT, IN p_gender CHAR(1), IN p_branchid INT)
BEGIN
  DECLARE v_AY INT DEFAULT CAST(p_academicyear AS SIGNED);
  DROP TEMPORARY TABLE IF EXISTS tmpPastStrength;
  CREATE TEMPORARY TABLE tmpPastStrength AS
    SELECT r.StudentId, r.RollNo, r.StudentName, r.BranchId, r.CId, r.Batch, s.Gender, y.YearId, y.YearName, y.YearNo
    FROM (SELECT StudentId, RollNo, StudentName, BranchId, CId, Batch FROM tblRollNumbers UNION ALL SELECT StudentId, RollNo, StudentName, BranchId, CId, Batch FROM tblRollNumbers_alumini) r
      JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblYears y ON y.CourseId = r.CId AND y.YearNo = v_AY - r.Batch + 1;
  IF p_semesterid IS NULL THEN
    SELECT c.CourseName, b.ShortName Branch, t.YearName, t.Batch, SUM(t.Gender = 'M') Boys, SUM(t.Gender = 'F') Girls, COUNT(*) Total
      FROM tmpPastStrength t JOIN tblCourses c ON c.CourseId = t.CId JOIN tblBranches b ON b.BranchId = t.BranchId
      GROUP BY c.CourseName, b.ShortName, t.YearNo, t.YearName, t.Batch ORDER BY c.CourseName, b.ShortName, t.YearNo;
  ELSE
    SELECT t.StudentId, t.RollNo, t.StudentName, t.Gender, b.ShortName Branch, t.Batch FROM tmpPastStrength t JOIN tblBranches b ON b.BranchId = t.BranchId
      WHERE t.YearId = (SELECT YearId FROM tblSemesters WHERE SemesterId = p_semesterid) AND (p_gender IS NULL OR t.Gender = p_gender)
        AND (IFNULL(p_branchid, 0) = 0 OR t.BranchId = p_branchid) ORDER BY t.RollNo;
  END IF;
END//
-- an organization / venue by id, or by name (added when new)
DROP FUNCTION IF EXISTS ufnOrganization//
CREATE FUNCTION ufnOrganization(p_Id INT, p_Name VARCHAR(100)) RETURNS INT MODIFIES SQL DATA
BEGIN
  IF IFNULL(p_Id, 0) > 0 THEN RETURN p_Id; END IF;
  IF IFNULL(TRIM(p_Name), '') = '' THEN RETURN NULL; END IF;
  INSERT IGNORE INTO tblOrganizations (OrganizationName) VALUES (TRIM(p_Name));
  RETURN (SELECT OrganizationId FROM tblOrganizations WHERE OrganizationName = TRIM(p_Name));
END//
DROP FUNCTION IF EXISTS ufnVenue//
CREATE FUNCTION ufnVenue(p_Id INT, p_Name VARCHAR(100)) RETURNS INT MODIFIES SQL DATA
BEGIN
  IF IFNULL(p_Id, 0) > 0 THEN RETURN p_Id; END IF;
  IF IFNULL(TRIM(p_Name), '') = '' THEN RETURN NULL; END IF;
  INSERT IGNORE INTO tblVenues (VenueName) VALUES (TRIM(p_Name));
  RETURN (SELECT VenueId FROM tblVenues WHERE VenueName = TRIM(p_Name));
END//
DROP PROCEDURE IF EXISTS uspinsertupdatefacultyconference//
CREATE PROCEDURE uspinsertupdatefacultyconference(IN p_mode CHAR(1), INOUT p_serialno INT, IN p_facultyid INT, IN p_theme VARCHAR(200), IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30),
  IN p_organizedby INT, IN p_organization VARCHAR(100), IN p_venueid INT, IN p_venue VARCHAR(100), IN p_title VARCHAR(100), IN p_conferencetype CHAR(1))
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblFacultyConferences WHERE SerialNo = p_serialno;
  ELSEIF p_mode = 'I' THEN
    INSERT INTO tblFacultyConferences (FacultyId, Theme, FromDate, ToDate, OrganizedBy, VenueId, Title, ConferenceType)
      VALUES (p_facultyid, p_theme, fnToDate(p_fromdate), fnToDate(p_todate), ufnOrganization(p_organizedby, p_organization), ufnVenue(p_venueid, p_venue), p_title, p_conferencetype);
    SET p_serialno = LAST_INSERT_ID();
  ELSE
    UPDATE tblFacultyConferences SET Theme = p_theme, FromDate = fnToDate(p_fromdate), ToDate = fnToDate(p_todate), OrganizedBy = ufnOrganization(p_organizedby, p_organization),
      VenueId = ufnVenue(p_venueid, p_venue), Title = p_title, ConferenceType = p_conferencetype WHERE SerialNo = p_serialno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetfacultyconferences//
CREATE PROCEDURE uspgetfacultyconferences(IN p_facultyid INT)
BEGIN
  SELECT f.SerialNo, f.FacultyId, e.EmployeeName, f.Theme, f.Title, DATE_FORMAT(f.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(f.ToDate, '%d-%b-%Y') ToDate,
    f.OrganizedBy, o.OrganizationName Organization, f.VenueId, v.VenueName Venue, f.ConferenceType
  FROM tblFacultyConferences f JOIN tblEmployees e ON e.EmployeeId = f.FacultyId LEFT JOIN tblOrganizations o ON o.OrganizationId = f.OrganizedBy
    LEFT JOIN tblVenues v ON v.VenueId = f.VenueId WHERE f.FacultyId = p_facultyid ORDER BY f.FromDate DESC, f.SerialNo DESC;
END//
DROP PROCEDURE IF EXISTS uspinsertupdatefacultyresourcevisit//
CREATE PROCEDURE uspinsertupdatefacultyresourcevisit(IN p_mode CHAR(1), INOUT p_serialno INT, IN p_facultyid INT, IN p_specialization VARCHAR(100), IN p_visitdate VARCHAR(30),
  IN p_organization VARCHAR(100), IN p_place VARCHAR(100))
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblFacultyResourceVisits WHERE SerialNo = p_serialno;
  ELSEIF p_mode = 'I' THEN
    INSERT INTO tblFacultyResourceVisits (FacultyId, Specialization, VisitDate, Organization, Place) VALUES (p_facultyid, p_specialization, fnToDate(p_visitdate), p_organization, p_place);
    SET p_serialno = LAST_INSERT_ID();
  ELSE
    UPDATE tblFacultyResourceVisits SET Specialization = p_specialization, VisitDate = fnToDate(p_visitdate), Organization = p_organization, Place = p_place WHERE SerialNo = p_serialno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetfacultyresourcevisits//
CREATE PROCEDURE uspgetfacultyresourcevisits(IN p_facultyid INT)
BEGIN
  SELECT SerialNo, FacultyId, Specialization, DATE_FORMAT(VisitDate, '%d-%b-%Y') VisitDate, Organization, Place FROM tblFacultyResourceVisits
    WHERE FacultyId = p_facultyid ORDER BY VisitDate DESC, SerialNo DESC;
END//
DROP PROCEDURE IF EXISTS uspinsertupdatefacultyworkshop//
CREATE PROCEDURE uspinsertupdatefacultyworkshop(IN p_mode CHAR(1), INOUT p_serialno INT, IN p_facultyid INT, IN p_theme VARCHAR(200), IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30),
  IN p_organizedby INT, IN p_organization VARCHAR(100), IN p_venueid INT, IN p_venue VARCHAR(100), IN p_workshoptype CHAR(1))
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblFacultyWorkshops WHERE SerialNo = p_serialno;
  ELSEIF p_mode = 'I' THEN
    INSERT INTO tblFacultyWorkshops (FacultyId, Theme, FromDate, ToDate, OrganizedBy, VenueId, WorkshopType)
      VALUES (p_facultyid, p_theme, fnToDate(p_fromdate), fnToDate(p_todate), ufnOrganization(p_organizedby, p_organization), ufnVenue(p_venueid, p_venue), p_workshoptype);
    SET p_serialno = LAST_INSERT_ID();
  ELSE
    UPDATE tblFacultyWorkshops SET Theme = p_theme, FromDate = fnToDate(p_fromdate), ToDate = fnToDate(p_todate), OrganizedBy = ufnOrganization(p_organizedby, p_organization),
      VenueId = ufnVenue(p_venueid, p_venue), WorkshopType = p_workshoptype WHERE SerialNo = p_serialno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspgetfacultyworkshops//
CREATE PROCEDURE uspgetfacultyworkshops(IN p_facultyid INT)
BEGIN
  SELECT f.SerialNo, f.FacultyId, f.Theme, DATE_FORMAT(f.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(f.ToDate, '%d-%b-%Y') ToDate, f.OrganizedBy, o.OrganizationName Organization,
    f.VenueId, v.VenueName Venue, f.WorkshopType
  FROM tblFacultyWorkshops f LEFT JOIN tblOrganizations o ON o.OrganizationId = f.OrganizedBy LEFT JOIN tblVenues v ON v.VenueId = f.VenueId
  WHERE f.FacultyId = p_facultyid ORDER BY f.FromDate DESC, f.SerialNo DESC;
END//
-- a department's conference: serialno 0 puts one in (its number comes back), else changes it and clears its committees and papers (the DAL writes them again); mode D removes it
DROP PROCEDURE IF EXISTS uspinsertupdateinhouseconference//
CREATE PROCEDURE uspinsertupdateinhouseconference(IN p_mode CHAR(1), INOUT p_serialno INT, IN p_departmentid INT, IN p_title VARCHAR(100), IN p_theme VARCHAR(200),
  IN p_objective VARCHAR(200), IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30), IN p_remarks VARCHAR(2000), IN p_noofattended INT, IN p_noofpresentaions INT)
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblIHConferences WHERE SerialNo = p_serialno;
  ELSEIF IFNULL(p_serialno, 0) = 0 THEN
    INSERT INTO tblIHConferences (DepartmentId, Title, Theme, Objective, FromDate, ToDate, Remarks, NoOfAttended, NoOfPresentations)
      VALUES (p_departmentid, p_title, p_theme, p_objective, fnToDate(p_fromdate), fnToDate(p_todate), p_remarks, IFNULL(p_noofattended, 0), IFNULL(p_noofpresentaions, 0));
    SET p_serialno = LAST_INSERT_ID();
  ELSE
    UPDATE tblIHConferences SET DepartmentId = p_departmentid, Title = p_title, Theme = p_theme, Objective = p_objective, FromDate = fnToDate(p_fromdate), ToDate = fnToDate(p_todate),
      Remarks = p_remarks, NoOfAttended = IFNULL(p_noofattended, 0), NoOfPresentations = IFNULL(p_noofpresentaions, 0) WHERE SerialNo = p_serialno;
    DELETE FROM tblihconferencecomittes WHERE SerialNo = p_serialno;
    DELETE FROM tblihnconferencepapers WHERE SerialNo = p_serialno;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspsaveihconferencecomittestaff//
CREATE PROCEDURE uspsaveihconferencecomittestaff(IN p_serialno INT, IN p_comitteno INT, IN p_staffid INT, IN p_designation VARCHAR(50))
BEGIN
  INSERT INTO tblihconferencestaff (SerialNo, ComitteNo, StaffId, Designation) VALUES (p_serialno, p_comitteno, p_staffid, p_designation);
END//
DROP PROCEDURE IF EXISTS uspgetihconferences//
CREATE PROCEDURE uspgetihconferences(IN p_departmentid INT)
BEGIN
  SELECT c.SerialNo, c.DepartmentId, d.DepartmentName, c.Title, c.Theme, c.Objective, DATE_FORMAT(c.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(c.ToDate, '%d-%b-%Y') ToDate,
    c.NoOfAttended, c.NoOfPresentations FROM tblIHConferences c JOIN tblDepartments d ON d.DepartmentId = c.DepartmentId
  WHERE IFNULL(p_departmentid, 0) = 0 OR c.DepartmentId = p_departmentid ORDER BY c.FromDate DESC, c.SerialNo DESC;
END//
-- a conference, its committees, their staff and students, and its papers
DROP PROCEDURE IF EXISTS uspgetihconferencedetails//
CREATE PROCEDURE uspgetihconferencedetails(IN p_serialno INT)
BEGIN
  SELECT c.SerialNo, c.DepartmentId, d.DepartmentName, c.Title, c.Theme, c.Objective, DATE_FORMAT(c.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(c.ToDate, '%d-%b-%Y') ToDate,
    c.Remarks, c.NoOfAttended, c.NoOfPresentations FROM tblIHConferences c JOIN tblDepartments d ON d.DepartmentId = c.DepartmentId WHERE c.SerialNo = p_serialno;
  SELECT SerialNo, ComitteNo, ComitteName FROM tblihconferencecomittes WHERE SerialNo = p_serialno ORDER BY ComitteNo;
  SELECT s.SerialNo, s.ComitteNo, s.StaffId, e.EmployeeCode, e.EmployeeName, s.Designation FROM tblihconferencestaff s JOIN tblEmployees e ON e.EmployeeId = s.StaffId
    WHERE s.SerialNo = p_serialno ORDER BY s.ComitteNo, e.EmployeeName;
  SELECT s.SerialNo, s.ComitteNo, s.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, t.FullName StudentName, s.Designation FROM tblihconferencestudents s
    JOIN tblStudents t ON t.StudentId = s.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = s.StudentId
    WHERE s.SerialNo = p_serialno ORDER BY s.ComitteNo, RollNo;
  SELECT SerialNo, PaperNo, PaperTitle, PresentedBy, Institution FROM tblihnconferencepapers WHERE SerialNo = p_serialno ORDER BY PaperNo;
END//
DELIMITER ;
