DELIMITER //
-- subjects put in tblSubjectsTemp under a session: branches and semesters not of the course are sent back and nothing is kept
DROP PROCEDURE IF EXISTS uspimportsubjects//
CREATE PROCEDURE uspimportsubjects(IN p_courseid INT, IN p_regulation VARCHAR(15), IN p_sessionid VARCHAR(200), INOUT p_invalidbranch VARCHAR(500),
  INOUT p_invalidsemester VARCHAR(500))
BEGIN
  SELECT IFNULL(GROUP_CONCAT(DISTINCT t.Branch), '') INTO p_invalidbranch FROM tblSubjectsTemp t
  WHERE t.SessionId = p_sessionid AND NOT EXISTS (SELECT 1 FROM tblBranches b WHERE b.CourseId = p_courseid AND (b.ShortName = t.Branch OR b.BranchName = t.Branch));
  SELECT IFNULL(GROUP_CONCAT(DISTINCT t.Semester), '') INTO p_invalidsemester FROM tblSubjectsTemp t
  WHERE t.SessionId = p_sessionid AND NOT EXISTS (SELECT 1 FROM tblSemesters s WHERE s.CourseId = p_courseid AND (s.SemesterName = t.Semester OR CAST(s.SemesterNo AS CHAR) = t.Semester));
  IF p_invalidbranch = '' AND p_invalidsemester = '' THEN
    INSERT INTO tblSubjects (SubjectCode, CourseId, BranchId, SemesterId, SubjectName, SubjectType, Credits, ShortForm, Regulation, IntMaxMarks, ExtMaxMarks, TotalIntMaxMarks, TotalMaxMarks)
    SELECT t.SubjectCode, p_courseid, b.BranchId, s.SemesterId, t.SubjectName, IFNULL(t.SubjectType, 'T'), IFNULL(t.Credits, 0), t.ShortForm, IFNULL(p_regulation, ''),
      IFNULL(t.IntMaxMarks, 0), IFNULL(t.ExtMaxMarks, 0), IFNULL(t.IntMaxMarks, 0), IFNULL(t.IntMaxMarks, 0) + IFNULL(t.ExtMaxMarks, 0)
    FROM tblSubjectsTemp t JOIN tblBranches b ON b.CourseId = p_courseid AND (b.ShortName = t.Branch OR b.BranchName = t.Branch)
    JOIN tblSemesters s ON s.CourseId = p_courseid AND (s.SemesterName = t.Semester OR CAST(s.SemesterNo AS CHAR) = t.Semester)
    WHERE t.SessionId = p_sessionid
    ON DUPLICATE KEY UPDATE SubjectName = VALUES(SubjectName), SubjectType = VALUES(SubjectType), Credits = VALUES(Credits), ShortForm = VALUES(ShortForm),
      IntMaxMarks = VALUES(IntMaxMarks), ExtMaxMarks = VALUES(ExtMaxMarks), TotalIntMaxMarks = VALUES(TotalIntMaxMarks), TotalMaxMarks = VALUES(TotalMaxMarks);
  END IF;
  DELETE FROM tblSubjectsTemp WHERE SessionId = p_sessionid;
END//
-- SubjectIds and Grades: comma lists, the n-th grade for the n-th subject
DROP PROCEDURE IF EXISTS uspUpdateSubjectsGrading//
CREATE PROCEDURE uspUpdateSubjectsGrading(IN p_SubjectIds VARCHAR(100), IN p_Grades VARCHAR(50))
BEGIN
  DECLARE i INT DEFAULT 1;
  DECLARE n INT DEFAULT IF(IFNULL(p_SubjectIds, '') = '', 0, LENGTH(p_SubjectIds) - LENGTH(REPLACE(p_SubjectIds, ',', '')) + 1);
  WHILE i <= n DO
    UPDATE tblSubjects SET Grading = NULLIF(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_Grades, ',', i), ',', -1)), '')
    WHERE SubjectId = CAST(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(p_SubjectIds, ',', i), ',', -1)) AS UNSIGNED);
    SET i = i + 1;
  END WHILE;
END//
-- an employee's classes: the timetables in force on p_On (NULL: the latest) for the subjects and sections he teaches (ScheduleType T),
-- and on p_On the periods he takes for others (ScheduleType A); StartTime a time on 1-Jan-1900, EndTime as text (hh:mm AM)
DROP PROCEDURE IF EXISTS uspWorkOrder//
CREATE PROCEDURE uspWorkOrder(IN p_EmployeeId INT, IN p_On DATE)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpWorkOrder;
  CREATE TEMPORARY TABLE tmpWorkOrder AS
  SELECT w.DayID, w.Period, w.SubjectId, s.SubjectCode, s.SubjectName, IFNULL(b.BranchCode, b.ShortName) BranchCode, c.CourseName, m.SemesterName, w.BranchId,
    w.SemesterId, w.SectionId SectionName, w.ScheduleType,
    TIMESTAMP('1900-01-01', IFNULL(p.StartTime, SEC_TO_TIME(32400 + (w.Period - 1) * 3000))) StartTime,
    DATE_FORMAT(TIMESTAMP('1900-01-01', IFNULL(p.EndTime, SEC_TO_TIME(32400 + w.Period * 3000))), '%h:%i %p') EndTime
  FROM (SELECT d.DayId DayID, d.Period, d.SubjectId, t.BranchId, t.SemesterId, t.SectionId, 'T' ScheduleType
        FROM tblTimeTable t JOIN tblTimeTableDetails d ON d.SelectionId = t.SelectionId
        JOIN tblFacultyAssignments f ON f.SubjectId = d.SubjectId AND f.SectionName = t.SectionId AND f.EmployeeId = p_EmployeeId
        WHERE t.SelectionId = ufnTimeTableId(t.BranchId, t.SemesterId, t.SectionId, p_On) AND (p_On IS NULL OR d.DayId = DAYOFWEEK(p_On) - 1)
        UNION SELECT DAYOFWEEK(a.DOA) - 1, x.Period, x.SubjectId, a.BranchId, a.SemesterId, a.SectionId, 'A'
        FROM tblFacultyAdjustments a JOIN tblFacultyAdjustmentDetails x ON x.SerialNo = a.SerialNo WHERE x.EmployeeId = p_EmployeeId AND a.DOA = p_On
        UNION SELECT DAYOFWEEK(sa.AssignmentDate) - 1, sa.Period, sa.SubjectId, IFNULL(sa.BranchId, j.BranchId), IFNULL(sa.SemesterId, j.SemesterId), IFNULL(sa.SectionId, 1), 'A'
        FROM tblFacultySpecialAssignments sa JOIN tblSubjects j ON j.SubjectId = sa.SubjectId WHERE sa.EmployeeId = p_EmployeeId AND sa.AssignmentDate = p_On) w
  JOIN tblSubjects s ON s.SubjectId = w.SubjectId JOIN tblBranches b ON b.BranchId = w.BranchId JOIN tblSemesters m ON m.SemesterId = w.SemesterId
  JOIN tblCourses c ON c.CourseId = b.CourseId LEFT JOIN tblPeriods p ON p.BranchId = w.BranchId AND p.PeriodNo = w.Period AND (p.YearId IS NULL OR p.YearId = m.YearId);
END//
DROP PROCEDURE IF EXISTS uspGetEmployeeWorkOrder//
CREATE PROCEDURE uspGetEmployeeWorkOrder(IN p_EmployeeCode VARCHAR(15), IN p_EmployeeId INT, OUT p_EndPeriod INT, IN p_scheduledate VARCHAR(30))
BEGIN
  DECLARE v_Emp INT DEFAULT IFNULL(p_EmployeeId, (SELECT EmployeeId FROM tblEmployees WHERE EmployeeCode = p_EmployeeCode));
  CALL uspWorkOrder(v_Emp, fnToDate(p_scheduledate));
  SELECT IFNULL(MAX(Period), 0) INTO p_EndPeriod FROM tmpWorkOrder;
  SELECT * FROM tmpWorkOrder ORDER BY DayID, Period, StartTime;
  DROP TEMPORARY TABLE tmpWorkOrder;
END//
-- the classes an employee leaves on the days of a leave (halfdaytype F: the forenoon periods, A: the afternoon ones)
DROP PROCEDURE IF EXISTS uspGetEmployeeWorkOrder_forleaves//
CREATE PROCEDURE uspGetEmployeeWorkOrder_forleaves(IN p_EmployeeId INT, IN p_forleaveapply TINYINT(1), IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30),
  IN p_halfdaytype CHAR(1))
BEGIN
  DECLARE v_From DATE DEFAULT fnToDate(p_fromdate);
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_todate), fnToDate(p_fromdate));
  CALL uspWorkOrder(p_EmployeeId, NULL);
  SELECT DATE_FORMAT(d.ClassDate, '%d-%b-%Y') ClassDate, w.* FROM
    (WITH RECURSIVE ds (ClassDate) AS (SELECT v_From UNION ALL SELECT ClassDate + INTERVAL 1 DAY FROM ds WHERE ClassDate < v_To) SELECT ClassDate FROM ds) d
  JOIN tmpWorkOrder w ON w.DayID = DAYOFWEEK(d.ClassDate) - 1
  WHERE IFNULL(p_halfdaytype, '-') NOT IN ('F', 'A') OR (p_halfdaytype = 'F' AND TIME(w.StartTime) < '12:30:00') OR (p_halfdaytype = 'A' AND TIME(w.StartTime) >= '12:30:00')
  ORDER BY d.ClassDate, w.Period;
  DROP TEMPORARY TABLE tmpWorkOrder;
END//
-- the academic year the students of a semester are in (their batch and the semester's year of study), else the college's current one
DROP PROCEDURE IF EXISTS uspGetAcademicYear//
CREATE PROCEDURE uspGetAcademicYear(IN p_CourseId INT, IN p_SemesterId INT, OUT p_AcademicYear VARCHAR(10))
BEGIN
  DECLARE v_From INT;
  SELECT MAX(r.Batch) + y.YearNo - 1 INTO v_From FROM tblRollNumbers r JOIN tblSemesters s ON s.SemesterId = r.SemesterId JOIN tblYears y ON y.YearId = s.YearId
  WHERE r.SemesterId = p_SemesterId GROUP BY y.YearNo;
  IF v_From IS NULL THEN SELECT FromYear INTO v_From FROM tblAcadamicYear ORDER BY Id LIMIT 1; END IF;
  SET p_AcademicYear = CONCAT(v_From, '-', v_From + 1);
END//
-- each semester of a course with the batch (year of joining) studying in it; withbatchnull: semesters with nobody on the rolls too
DROP PROCEDURE IF EXISTS uspGetBatchAndSemester//
CREATE PROCEDURE uspGetBatchAndSemester(IN p_CourseId INT, IN p_withbatchnull TINYINT(1))
BEGIN
  SELECT s.SemesterId, s.SemesterName, s.SemesterNo, s.YearId, MAX(r.Batch) Batch, s.Regulation
  FROM tblSemesters s LEFT JOIN tblRollNumbers r ON r.SemesterId = s.SemesterId
  WHERE s.CourseId = p_CourseId GROUP BY s.SemesterId, s.SemesterName, s.SemesterNo, s.YearId, s.Regulation
  HAVING IFNULL(p_withbatchnull, 0) = 1 OR MAX(r.Batch) IS NOT NULL ORDER BY s.SemesterNo;
END//
-- given a value: set it; always: the value in force back
DROP PROCEDURE IF EXISTS uspSetAttendanceType//
CREATE PROCEDURE uspSetAttendanceType(IN p_AttendanceType CHAR(1), OUT p_ReturnValue CHAR(1))
BEGIN
  IF p_AttendanceType IS NOT NULL THEN
    INSERT INTO tblSettings (Id, AttendanceType) VALUES (1, p_AttendanceType) ON DUPLICATE KEY UPDATE AttendanceType = p_AttendanceType;
  END IF;
  SELECT AttendanceType INTO p_ReturnValue FROM tblSettings WHERE Id = 1;
END//
DROP PROCEDURE IF EXISTS uspSetMaxAttendance//
CREATE PROCEDURE uspSetMaxAttendance(IN p_AttendancePercent INT, OUT p_ReturnValue INT)
BEGIN
  IF p_AttendancePercent IS NOT NULL THEN
    INSERT INTO tblSettings (Id, MaxPercent) VALUES (1, p_AttendancePercent) ON DUPLICATE KEY UPDATE MaxPercent = p_AttendancePercent;
  END IF;
  SELECT MaxPercent INTO p_ReturnValue FROM tblSettings WHERE Id = 1;
END//
DROP PROCEDURE IF EXISTS uspSaveRemoteDetails//
CREATE PROCEDURE uspSaveRemoteDetails(IN p_IPAddress VARCHAR(15), IN p_DBName VARCHAR(30), IN p_UserId VARCHAR(30), IN p_Pwd VARCHAR(15))
BEGIN
  INSERT INTO tblSettings (Id, IPAddress, DBName, DBUserId, DBPwd) VALUES (1, p_IPAddress, p_DBName, p_UserId, p_Pwd)
  ON DUPLICATE KEY UPDATE IPAddress = p_IPAddress, DBName = p_DBName, DBUserId = p_UserId, DBPwd = p_Pwd;
END//
-- the remote database as IPAddress~DBName~UserId~Pwd
DROP PROCEDURE IF EXISTS uspGetRemoteDetails//
CREATE PROCEDURE uspGetRemoteDetails()
BEGIN
  SELECT CONCAT_WS('~', IPAddress, DBName, DBUserId, DBPwd) RemoteDetails FROM tblSettings WHERE Id = 1 AND IPAddress IS NOT NULL;
END//
-- the modem as PortId~BaudRate~Timeout
DROP PROCEDURE IF EXISTS uspGetModemDetails//
CREATE PROCEDURE uspGetModemDetails(OUT p_ModemDetails VARCHAR(20))
BEGIN
  SELECT CONCAT(PortId, '~', BaudRate, '~', Timeout) INTO p_ModemDetails FROM tblModemSettings WHERE Id = 1;
END//
DROP PROCEDURE IF EXISTS uspSaveModemDetails//
CREATE PROCEDURE uspSaveModemDetails(IN p_PortId INT, IN p_BaudRate INT, IN p_Timeout INT)
BEGIN
  INSERT INTO tblModemSettings (Id, PortId, BaudRate, Timeout) VALUES (1, p_PortId, p_BaudRate, p_Timeout)
  ON DUPLICATE KEY UPDATE PortId = p_PortId, BaudRate = p_BaudRate, Timeout = p_Timeout;
END//
-- GetSettings: attendance type, minimum attendance, remote database, modem, backup path, attendance fine, next numbers (a table each; no row: not set)
DROP PROCEDURE IF EXISTS uspGetSettings//
CREATE PROCEDURE uspGetSettings()
BEGIN
  SELECT AttendanceType FROM tblSettings WHERE Id = 1 AND AttendanceType IS NOT NULL;
  SELECT MaxPercent FROM tblSettings WHERE Id = 1 AND MaxPercent IS NOT NULL;
  SELECT CONCAT_WS('~', IPAddress, DBName, DBUserId, DBPwd) RemoteDetails FROM tblSettings WHERE Id = 1 AND IPAddress IS NOT NULL;
  SELECT CONCAT(PortId, '~', BaudRate, '~', Timeout) ModemDetails FROM tblModemSettings WHERE Id = 1;
  SELECT DBPath FROM tblSettings WHERE Id = 1 AND DBPath IS NOT NULL;
  SELECT FineAmount, DueDay, LateFine FROM tblFines WHERE FineId = 1;
  SELECT AdmissionNo, ReceiptNo, ExamReceiptNo, Prefix, CurrentAccNo FROM tblSettings
  WHERE Id = 1 AND COALESCE(AdmissionNo, ReceiptNo, ExamReceiptNo, Prefix, CurrentAccNo) IS NOT NULL;
END//
DROP PROCEDURE IF EXISTS uspSaveDBPath//
CREATE PROCEDURE uspSaveDBPath(IN p_DBPath VARCHAR(100))
BEGIN
  INSERT INTO tblSettings (Id, DBPath) VALUES (1, p_DBPath) ON DUPLICATE KEY UPDATE DBPath = p_DBPath;
END//
-- Mode U: rename, D: delete; none: FineId 0 a new fine, else put in or change the fine with its amounts (the attendance fine, FineId 1)
DROP PROCEDURE IF EXISTS uspSaveFine//
CREATE PROCEDURE uspSaveFine(IN p_FineId INT, IN p_Mode CHAR(1), IN p_FineType VARCHAR(20), IN p_FineAmount INT, IN p_DueDay INT, IN p_LateFine INT)
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblFines WHERE FineId = p_FineId;
  ELSEIF p_Mode = 'U' THEN UPDATE tblFines SET FineType = p_FineType WHERE FineId = p_FineId;
  ELSEIF IFNULL(p_FineId, 0) = 0 THEN
    INSERT INTO tblFines (FineId, FineType) SELECT GREATEST(IFNULL(MAX(FineId), 0) + 1, 2), p_FineType FROM tblFines;
  ELSE
    INSERT INTO tblFines (FineId, FineType, FineAmount, DueDay, LateFine) VALUES (p_FineId, p_FineType, IFNULL(p_FineAmount, 0), IFNULL(p_DueDay, 0), IFNULL(p_LateFine, 0))
    ON DUPLICATE KEY UPDATE FineType = p_FineType, FineAmount = IFNULL(p_FineAmount, FineAmount), DueDay = IFNULL(p_DueDay, DueDay), LateFine = IFNULL(p_LateFine, LateFine);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetFines//
CREATE PROCEDURE uspGetFines()
BEGIN
  SELECT FineId, FineType, FineAmount, DueDay, LateFine FROM tblFines ORDER BY FineId;
END//
-- the next admission, receipt and exam receipt numbers, the receipt prefix and the current account number; a value not given stays
DROP PROCEDURE IF EXISTS uspSetAdmissioNo//
CREATE PROCEDURE uspSetAdmissioNo(IN p_AdmissionNo INT, IN p_ReceiptNo INT, IN p_ExamReceiptNo INT, IN p_Prefix VARCHAR(5), IN p_CurrentAccNo INT)
BEGIN
  INSERT INTO tblSettings (Id, AdmissionNo, ReceiptNo, ExamReceiptNo, Prefix, CurrentAccNo) VALUES (1, p_AdmissionNo, p_ReceiptNo, p_ExamReceiptNo, p_Prefix, p_CurrentAccNo)
  ON DUPLICATE KEY UPDATE AdmissionNo = IFNULL(p_AdmissionNo, AdmissionNo), ReceiptNo = IFNULL(p_ReceiptNo, ReceiptNo),
    ExamReceiptNo = IFNULL(p_ExamReceiptNo, ExamReceiptNo), Prefix = IFNULL(p_Prefix, Prefix), CurrentAccNo = IFNULL(p_CurrentAccNo, CurrentAccNo);
END//
DROP PROCEDURE IF EXISTS uspGetBatchRegulationAndMarks//
CREATE PROCEDURE uspGetBatchRegulationAndMarks(IN p_CourseId INT, IN p_Batch INT)
BEGIN
  SELECT CourseId, Batch, Regulation, ExtTheory, IntTheory, ExtTheoryPass, TotalTheoryPass, ExtLab, IntLab, ExtLabPass, TotalLabPass,
    ExtProject, IntProject, ExtProjPass, TotalProjPass FROM tblBatchRegulation
  WHERE CourseId = p_CourseId AND (IFNULL(p_Batch, 0) = 0 OR Batch = p_Batch) ORDER BY Batch;
END//
-- the students of a class with their lab batch (BatchId NULL: in none; InBatch: in the batch asked), then the class's number of batches
DROP PROCEDURE IF EXISTS uspGetBatchList//
CREATE PROCEDURE uspGetBatchList(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_BatchId INT, IN p_Section INT)
BEGIN
  DECLARE v_Sec INT DEFAULT IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  SELECT r.StudentId, r.RollNo, r.StudentName, d.BatchId, IFNULL(d.BatchId = p_BatchId, 0) InBatch
  FROM tblRollNumbers r LEFT JOIN tblBatchesDetails d ON d.StudentId = r.StudentId
  WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = v_Sec ORDER BY r.RollNo;
  SELECT BatchId, NoOfBatches FROM tblLabBatches WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId AND SectionId = v_Sec;
END//
-- takes the students of a class (BranchId NULL: every branch of the course) out of a lab batch
DROP PROCEDURE IF EXISTS uspDeleteBatch//
CREATE PROCEDURE uspDeleteBatch(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_BatchId INT, IN p_SectionId INT)
BEGIN
  DELETE d FROM tblBatchesDetails d JOIN tblRollNumbers r ON r.StudentId = d.StudentId
  WHERE r.CId = p_CourseId AND (p_BranchId IS NULL OR r.BranchId = p_BranchId) AND r.SemesterId = p_SemesterId
    AND r.SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId) AND d.BatchId = p_BatchId;
END//
-- Mode I: put in, U: change the credits, D: remove
DROP PROCEDURE IF EXISTS uspSaveCredits//
CREATE PROCEDURE uspSaveCredits(IN p_CourseId INT, IN p_FromSemester INT, IN p_ToSemester INT, IN p_NoOfCredits INT, IN p_Mode CHAR(1))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblCredits WHERE CourseId = p_CourseId AND FromSemester = p_FromSemester AND ToSemester = p_ToSemester;
  ELSEIF p_Mode = 'U' THEN UPDATE tblCredits SET NoOfCredits = p_NoOfCredits WHERE CourseId = p_CourseId AND FromSemester = p_FromSemester AND ToSemester = p_ToSemester;
  ELSE INSERT INTO tblCredits (CourseId, FromSemester, ToSemester, NoOfCredits) VALUES (p_CourseId, p_FromSemester, p_ToSemester, p_NoOfCredits);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetCredits//
CREATE PROCEDURE uspGetCredits(IN p_CourseId INT)
BEGIN
  SELECT c.CourseId, c.FromSemester, f.SemesterName FromSemesterName, c.ToSemester, t.SemesterName ToSemesterName, c.NoOfCredits
  FROM tblCredits c LEFT JOIN tblSemesters f ON f.SemesterId = c.FromSemester LEFT JOIN tblSemesters t ON t.SemesterId = c.ToSemester
  WHERE c.CourseId = p_CourseId ORDER BY f.SemesterNo, t.SemesterNo;
  SELECT SemesterId, SemesterName, SemesterNo FROM tblSemesters WHERE CourseId = p_CourseId ORDER BY SemesterNo;
END//
-- the subjects of a class, who teaches each and its periods a week in the timetable in force
DROP PROCEDURE IF EXISTS uspGetTeachingLoadByCourse//
CREATE PROCEDURE uspGetTeachingLoadByCourse(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  DECLARE v_Sec INT DEFAULT IF(IFNULL(p_Section, 0) = 0, 1, p_Section);
  DECLARE v_Tt INT DEFAULT ufnTimeTableId(p_BranchId, p_SemesterId, v_Sec, NULL);
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.SubjectType, e.EmployeeId, e.EmployeeCode, e.EmployeeName,
    (SELECT COUNT(*) FROM tblTimeTableDetails d WHERE d.SelectionId = v_Tt AND d.SubjectId = s.SubjectId) PeriodsPerWeek
  FROM tblSubjects s LEFT JOIN tblFacultyAssignments f ON f.SubjectId = s.SubjectId AND f.SectionName = v_Sec LEFT JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
  WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId ORDER BY s.DisplayOrder, s.SubjectId, e.EmployeeName;
END//
-- the teachers of a department (or one employee) with their periods a week, then what each teaches
DROP PROCEDURE IF EXISTS uspGetTeachingLoadByDept//
CREATE PROCEDURE uspGetTeachingLoadByDept(IN p_DepartmentId INT, IN p_EmployeeId INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpLoad;
  CREATE TEMPORARY TABLE tmpLoad AS
  SELECT e.EmployeeId, s.SubjectId, s.SubjectCode, s.SubjectName, c.CourseName, IFNULL(b.BranchCode, b.ShortName) BranchCode, m.SemesterName, f.SectionName SectionId,
    (SELECT COUNT(*) FROM tblTimeTableDetails d WHERE d.SelectionId = ufnTimeTableId(s.BranchId, s.SemesterId, f.SectionName, NULL) AND d.SubjectId = s.SubjectId) Periods
  FROM tblEmployees e JOIN tblFacultyAssignments f ON f.EmployeeId = e.EmployeeId JOIN tblSubjects s ON s.SubjectId = f.SubjectId
  JOIN tblBranches b ON b.BranchId = s.BranchId JOIN tblCourses c ON c.CourseId = s.CourseId JOIN tblSemesters m ON m.SemesterId = s.SemesterId
  WHERE (p_EmployeeId IS NULL OR e.EmployeeId = p_EmployeeId) AND (IFNULL(p_DepartmentId, 0) = 0 OR e.DepartmentId = p_DepartmentId);
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, IFNULL(SUM(l.Periods), 0) TotalPeriods
  FROM tblEmployees e LEFT JOIN tmpLoad l ON l.EmployeeId = e.EmployeeId
  WHERE e.EmployeeType = 'T' AND e.Status = 'P' AND (p_EmployeeId IS NULL OR e.EmployeeId = p_EmployeeId) AND (IFNULL(p_DepartmentId, 0) = 0 OR e.DepartmentId = p_DepartmentId)
  GROUP BY e.EmployeeId, e.EmployeeCode, e.EmployeeName ORDER BY e.EmployeeName;
  SELECT * FROM tmpLoad ORDER BY EmployeeId, CourseName, BranchCode, SemesterName, SubjectCode;
  DROP TEMPORARY TABLE tmpLoad;
END//
-- students of a class of a year (SectionId 0: every section) for project groups; WithoutDetails 0: only those in no project yet
DROP PROCEDURE IF EXISTS uspGetStudentsForProjects//
CREATE PROCEDURE uspGetStudentsForProjects(IN p_CourseId INT, IN p_BranchId INT, IN p_YearId INT, IN p_SectionId VARCHAR(10), IN p_WithoutDetails TINYINT(1))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.SemesterId, r.SectionId, p.ProjectId, p.ProjectName
  FROM tblRollNumbers r JOIN tblSemesters s ON s.SemesterId = r.SemesterId
  LEFT JOIN tblProjectDetails d ON d.StudentId = r.StudentId LEFT JOIN tblProjects p ON p.ProjectId = d.ProjectId AND p.SemesterId = r.SemesterId
  WHERE r.CId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) AND s.YearId = p_YearId
    AND (IFNULL(p_SectionId, '0') IN ('0', '') OR FIND_IN_SET(r.SectionId, p_SectionId)) AND (IFNULL(p_WithoutDetails, 0) = 1 OR p.ProjectId IS NULL)
  ORDER BY r.RollNo;
END//
DELIMITER ;
