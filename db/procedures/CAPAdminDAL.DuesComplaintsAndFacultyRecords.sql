DELIMITER //
-- a student's fee card: details, years, fee heads a year, receipts, receipt lines, counselling amount, spot payments
DROP PROCEDURE IF EXISTS uspGetStudentFeeCard//
CREATE PROCEDURE uspGetStudentFeeCard(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM (SELECT StudentId, RollNo FROM tblRollNumbers UNION ALL SELECT StudentId, RollNo FROM tblDetainedStudents
    UNION ALL SELECT StudentId, RollNo FROM tblRollNumbers_alumini) r WHERE RollNo = p_RollNo LIMIT 1;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT st.StudentId studentid, IFNULL(r.StudentName, st.FullName) StudentName, b.BranchName Branch, m.SemesterName Semester, IFNULL(t.SeatType, '') SeatType,
    st.Scholarship, '' halt, IF(st.HostelId IS NULL, '', CONCAT(st.HostelId, IFNULL(CONCAT(' / ', st.RoomNo), ''))) hostel, st.Category category,
    st.FatherName fathername, st.MobileNo studentmobile, st.FatherMobileNo fathermobile, st.MotherMobileNo mothermobile
  FROM tblStudents st LEFT JOIN tblRollNumbers r ON r.StudentId = st.StudentId JOIN tblBranches b ON b.BranchId = IFNULL(r.BranchId, st.BranchId)
  LEFT JOIN tblSemesters m ON m.SemesterId = IFNULL(r.SemesterId, st.SemesterId) LEFT JOIN tblSeatTypes t ON t.SeatTypeId = st.SeatType
  WHERE st.StudentId = v_Id;
  SELECT d.YearId, IFNULL(y.YearName, 'General') YearName, SUM(d.Amount) Amount, SUM(d.AmountPaid) AmountPaid, SUM(d.Amount - d.AmountPaid) BalanceAmount
  FROM tblFeesDues d LEFT JOIN tblYears y ON y.YearId = d.YearId WHERE d.StudentId = v_Id GROUP BY d.YearId, y.YearName, y.YearNo ORDER BY IFNULL(y.YearNo, 0);
  SELECT d.YearId, d.RevenueId, h.RevenueName, d.Amount, IFNULL(d.ActualAmount, d.Amount) actualamount,
    (SELECT NULLIF(SUM(rd.Amount), 0) FROM tblRefundDetails rd WHERE rd.FeeDuesSlno = d.SlNo) refundamount
  FROM tblFeesDues d JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId WHERE d.StudentId = v_Id ORDER BY d.YearId, h.RevenueName;
  SELECT SlNo, ReceiptNo receiptno, DOP PaidDate, PayMethod FROM tblFeesPayments WHERE StudentId = v_Id ORDER BY DOP, SlNo;
  SELECT x.RevenueId, x.YearId, x.SlNo RefNo, SUM(x.Amount) Amount FROM tblFeesPaymentDetails x JOIN tblFeesPayments p ON p.SlNo = x.SlNo
  WHERE p.StudentId = v_Id GROUP BY x.RevenueId, x.YearId, x.SlNo ORDER BY x.SlNo;
  SELECT CAST(0 AS DECIMAL(18,2)) Amount FROM DUAL WHERE FALSE;
  SELECT 0 yearid, 0 revenueid, '' refno, '' recdate, CAST(0 AS DECIMAL(18,2)) amount FROM DUAL WHERE FALSE;
END//
-- receipt lines paid between two dates: of a class (CourseId, BranchId, SemesterId, RevenueId) or of fee heads, pay modes and courses (comma lists);
-- the lines, then the total a fee head
DROP PROCEDURE IF EXISTS uspGetFeeCollection//
CREATE PROCEDURE uspGetFeeCollection(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_RevenueId VARCHAR(500), IN p_FromDate VARCHAR(30),
  IN p_ToDate VARCHAR(30), IN p_paymentmodes VARCHAR(50), IN p_courseids VARCHAR(50))
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(fnToDate(p_FromDate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_ToDate), CURDATE());
  DROP TEMPORARY TABLE IF EXISTS tmpCollection;
  CREATE TEMPORARY TABLE tmpCollection AS
  SELECT p.SlNo, p.ReceiptNo, DATE_FORMAT(p.DOP, '%d-%b-%Y') ReceiptDate, p.RollNo, IFNULL(r.StudentName, st.FullName) StudentName, c.CourseName,
    b.ShortName Branch, m.SemesterName Semester, p.PayMethod, x.RevenueId, h.RevenueName, x.YearId, x.Amount, x.FineAmount
  FROM tblFeesPayments p JOIN tblFeesPaymentDetails x ON x.SlNo = p.SlNo JOIN tblRevenueHeads h ON h.RevenueId = x.RevenueId
  JOIN tblStudents st ON st.StudentId = p.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = p.StudentId JOIN tblCourses c ON c.CourseId = st.CourseId
  JOIN tblBranches b ON b.BranchId = IFNULL(r.BranchId, st.BranchId) LEFT JOIN tblSemesters m ON m.SemesterId = IFNULL(r.SemesterId, st.SemesterId)
  WHERE p.DOP BETWEEN v_From AND v_To AND (IFNULL(p_CourseId, 0) = 0 OR st.CourseId = p_CourseId) AND (IFNULL(p_BranchId, 0) = 0 OR b.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR m.SemesterId = p_SemesterId) AND (IFNULL(p_RevenueId, '0') IN ('', '0') OR FIND_IN_SET(x.RevenueId, REPLACE(p_RevenueId, ' ', '')))
    AND (IFNULL(p_paymentmodes, '') = '' OR FIND_IN_SET(TRIM(p.PayMethod), REPLACE(p_paymentmodes, ' ', '')))
    AND (IFNULL(p_courseids, '') IN ('', '0') OR FIND_IN_SET(st.CourseId, REPLACE(p_courseids, ' ', '')));
  SELECT * FROM tmpCollection ORDER BY SlNo, RevenueName;
  SELECT RevenueId, RevenueName, SUM(Amount) Amount, SUM(FineAmount) FineAmount FROM tmpCollection GROUP BY RevenueId, RevenueName ORDER BY RevenueName;
  DROP TEMPORARY TABLE tmpCollection;
END//
-- the collection between two dates a batch and fee head, then a batch and pay mode; the first and last receipt numbers back
DROP PROCEDURE IF EXISTS uspGetDayReportByBatch//
CREATE PROCEDURE uspGetDayReportByBatch(IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30), INOUT p_startreceiptno VARCHAR(75), INOUT p_endreceiptno VARCHAR(75),
  IN p_courseid INT)
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(fnToDate(p_FromDate), CURDATE());
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_ToDate), v_From);
  DROP TEMPORARY TABLE IF EXISTS tmpPaymentLines;
  CREATE TEMPORARY TABLE tmpPaymentLines AS
  SELECT p.SlNo, p.ReceiptNo, p.PayMethod, st.CourseId, c.CourseName, IFNULL(r.Batch, st.JoinedBatch) Batch, x.RevenueId, h.RevenueName, x.Amount + x.FineAmount Amount
  FROM tblFeesPayments p JOIN tblFeesPaymentDetails x ON x.SlNo = p.SlNo JOIN tblRevenueHeads h ON h.RevenueId = x.RevenueId
  JOIN tblStudents st ON st.StudentId = p.StudentId JOIN tblCourses c ON c.CourseId = st.CourseId LEFT JOIN tblRollNumbers r ON r.StudentId = p.StudentId
  WHERE p.DOP BETWEEN v_From AND v_To AND (IFNULL(p_courseid, 0) = 0 OR st.CourseId = p_courseid);
  SELECT MIN(ReceiptNo), MAX(ReceiptNo) INTO p_startreceiptno, p_endreceiptno FROM (SELECT ReceiptNo, SlNo FROM tmpPaymentLines ORDER BY SlNo) t;
  SELECT CourseName, Batch, RevenueId, RevenueName, SUM(Amount) Amount FROM tmpPaymentLines GROUP BY CourseName, Batch, RevenueId, RevenueName ORDER BY CourseName, Batch, RevenueName;
  SELECT CourseName, Batch, PayMethod, SUM(Amount) Amount FROM tmpPaymentLines GROUP BY CourseName, Batch, PayMethod ORDER BY CourseName, Batch, PayMethod;
  DROP TEMPORARY TABLE tmpPaymentLines;
END//
-- SerialNo 0: a new event of the date; else the event of that serial is changed
DROP PROCEDURE IF EXISTS uspInsertEvent//
CREATE PROCEDURE uspInsertEvent(IN p_EventDate VARCHAR(30), IN p_EventTime VARCHAR(20), IN p_EventName VARCHAR(100), IN p_SerialNo INT)
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_EventDate);
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid event date'; END IF;
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblEvents (EventDate, SerialNo, EventTime, EventName) SELECT v_D, IFNULL(MAX(SerialNo), 0) + 1, p_EventTime, p_EventName FROM tblEvents WHERE EventDate = v_D;
  ELSE
    UPDATE tblEvents SET EventTime = p_EventTime, EventName = p_EventName WHERE EventDate = v_D AND SerialNo = p_SerialNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteEvent//
CREATE PROCEDURE uspDeleteEvent(IN p_EventDate VARCHAR(30), IN p_SerialNo INT)
BEGIN
  DELETE FROM tblEvents WHERE EventDate = fnToDate(p_EventDate) AND SerialNo = p_SerialNo;
END//
-- the events of a date (no date: those from today on)
DROP PROCEDURE IF EXISTS uspGetEvents//
CREATE PROCEDURE uspGetEvents(IN p_EventDate VARCHAR(30))
BEGIN
  SELECT SerialNo, DATE_FORMAT(EventDate, '%d-%b-%Y') EventDate, EventTime, EventName FROM tblEvents
  WHERE (IFNULL(p_EventDate, '') = '' AND EventDate >= CURDATE()) OR EventDate = fnToDate(p_EventDate) ORDER BY tblEvents.EventDate, SerialNo;
END//
-- a complaint against a student (RollNumber) or an employee (EmployeeCode)
DROP PROCEDURE IF EXISTS uspInsertDesciplinaryAction//
CREATE PROCEDURE uspInsertDesciplinaryAction(IN p_ComplaintDate VARCHAR(30), IN p_Complaint VARCHAR(500), IN p_Complaintant VARCHAR(50), IN p_RollNumber VARCHAR(15),
  IN p_EmployeeCode VARCHAR(20))
BEGIN
  DECLARE v_St INT; DECLARE v_Emp INT;
  IF p_RollNumber IS NOT NULL THEN
    SELECT StudentId INTO v_St FROM tblRollNumbers WHERE RollNo = p_RollNumber;
    IF v_St IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  ELSE
    SELECT EmployeeId INTO v_Emp FROM tblEmployees WHERE EmployeeCode = p_EmployeeCode;
    IF v_Emp IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid employee code'; END IF;
  END IF;
  INSERT INTO tblDesciplinaryActions (ComplaintDate, Complaint, Complaintant, StudentId, EmployeeId)
  VALUES (IFNULL(fnToDate(p_ComplaintDate), CURDATE()), p_Complaint, p_Complaintant, v_St, v_Emp);
END//
-- searchtype C: a student's (RollNumber) or an employee's (EmployeeCode) details, then his complaints;
-- S: students' complaints (course, branch, semester), E: employees' (department), between two dates
DROP PROCEDURE IF EXISTS uspGetDesciplinaryActions//
CREATE PROCEDURE uspGetDesciplinaryActions(IN p_searchtype CHAR(1), IN p_RollNumber VARCHAR(15), IN p_EmployeeCode VARCHAR(20), IN p_courseid INT, IN p_branchid INT,
  IN p_semesterid INT, IN p_departmentid INT, IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  DECLARE v_St INT; DECLARE v_Emp INT;
  DECLARE v_From DATE DEFAULT IFNULL(fnToDate(p_fromdate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_todate), '9999-12-31');
  IF p_searchtype = 'C' THEN
    IF p_RollNumber IS NOT NULL THEN
      SELECT StudentId INTO v_St FROM tblRollNumbers WHERE RollNo = p_RollNumber;
      SELECT r.StudentId, r.RollNo Code, r.StudentName Name, b.ShortName Branch, m.SemesterName Semester FROM tblRollNumbers r
      JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters m ON m.SemesterId = r.SemesterId WHERE r.StudentId = v_St;
    ELSE
      SELECT EmployeeId INTO v_Emp FROM tblEmployees WHERE EmployeeCode = p_EmployeeCode;
      SELECT e.EmployeeId, e.EmployeeCode Code, e.EmployeeName Name, d.DepartmentName Department, g.Designation FROM tblEmployees e
      LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId WHERE e.EmployeeId = v_Emp;
    END IF;
    SELECT ComplaintId, DATE_FORMAT(ComplaintDate, '%d-%b-%Y') ComplaintDate, Complaintant Complainant, Complaint, ActionTaken, DATE_FORMAT(ActionDate, '%d-%b-%Y') ActionDate
    FROM tblDesciplinaryActions WHERE (v_St IS NOT NULL AND StudentId = v_St) OR (v_Emp IS NOT NULL AND EmployeeId = v_Emp) ORDER BY tblDesciplinaryActions.ComplaintDate, ComplaintId;
  ELSEIF p_searchtype = 'E' THEN
    SELECT a.ComplaintId, DATE_FORMAT(a.ComplaintDate, '%d-%b-%Y') ComplaintDate, e.EmployeeCode, e.EmployeeName, d.DepartmentName Department,
      a.Complaintant Complainant, a.Complaint, a.ActionTaken, DATE_FORMAT(a.ActionDate, '%d-%b-%Y') ActionDate
    FROM tblDesciplinaryActions a JOIN tblEmployees e ON e.EmployeeId = a.EmployeeId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    WHERE a.ComplaintDate BETWEEN v_From AND v_To AND (p_departmentid IS NULL OR e.DepartmentId = p_departmentid) ORDER BY a.ComplaintDate, a.ComplaintId;
  ELSE
    SELECT a.ComplaintId, DATE_FORMAT(a.ComplaintDate, '%d-%b-%Y') ComplaintDate, r.RollNo, r.StudentName, b.ShortName Branch, m.SemesterName Semester,
      a.Complaintant Complainant, a.Complaint, a.ActionTaken, DATE_FORMAT(a.ActionDate, '%d-%b-%Y') ActionDate
    FROM tblDesciplinaryActions a JOIN tblRollNumbers r ON r.StudentId = a.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters m ON m.SemesterId = r.SemesterId
    WHERE a.ComplaintDate BETWEEN v_From AND v_To AND (p_courseid IS NULL OR r.CId = p_courseid) AND (p_branchid IS NULL OR r.BranchId = p_branchid)
      AND (p_semesterid IS NULL OR r.SemesterId = p_semesterid) ORDER BY a.ComplaintDate, a.ComplaintId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspUpdateDesciplinaryAction//
CREATE PROCEDURE uspUpdateDesciplinaryAction(IN p_ComplaintId INT, IN p_ActionTaken VARCHAR(500))
BEGIN
  UPDATE tblDesciplinaryActions SET ActionTaken = p_ActionTaken, ActionDate = CURDATE() WHERE ComplaintId = p_ComplaintId;
END//
-- TransType C: a complaint, S: a suggestion, of a student or an employee
DROP PROCEDURE IF EXISTS uspSaveComplaint//
CREATE PROCEDURE uspSaveComplaint(IN p_StudentId INT, IN p_EmployeeId INT, IN p_TransDescription VARCHAR(500), IN p_TransType CHAR(1))
BEGIN
  INSERT INTO tblComplaints (StudentId, EmployeeId, TransType, TransDescription) VALUES (p_StudentId, p_EmployeeId, p_TransType, p_TransDescription);
END//
-- a student's or an employee's complaints, then suggestions; with neither: everyone's between two dates
DROP PROCEDURE IF EXISTS uspGetComplaintsAndSuggestions//
CREATE PROCEDURE uspGetComplaintsAndSuggestions(IN p_StudentId INT, IN p_EmployeeId INT, IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpComplaints;
  CREATE TEMPORARY TABLE tmpComplaints AS
  SELECT c.TransId, c.TransType, DATE_FORMAT(c.TransDate, '%d-%b-%Y') TransDate, c.TransDescription, c.StudentId, c.EmployeeId,
    IFNULL(r.RollNo, e.EmployeeCode) Code, IFNULL(IFNULL(r.StudentName, st.FullName), e.EmployeeName) Name, IF(c.StudentId IS NULL, 'Staff', 'Student') PostedBy
  FROM tblComplaints c LEFT JOIN tblStudents st ON st.StudentId = c.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = c.StudentId
  LEFT JOIN tblEmployees e ON e.EmployeeId = c.EmployeeId
  WHERE (p_StudentId IS NOT NULL AND c.StudentId = p_StudentId) OR (p_EmployeeId IS NOT NULL AND c.EmployeeId = p_EmployeeId)
    OR (p_StudentId IS NULL AND p_EmployeeId IS NULL AND DATE(c.TransDate) BETWEEN IFNULL(fnToDate(p_FromDate), '1900-01-01') AND IFNULL(fnToDate(p_ToDate), '9999-12-31'));
  SELECT * FROM tmpComplaints WHERE TransType = 'C' ORDER BY TransId;
  SELECT * FROM tmpComplaints WHERE TransType = 'S' ORDER BY TransId;
  DROP TEMPORARY TABLE tmpComplaints;
END//
-- the special assignments of a date: of an employee, or of a department's employees
DROP PROCEDURE IF EXISTS uspGetSpecialAssignmentsByDateAndEmployee//
CREATE PROCEDURE uspGetSpecialAssignmentsByDateAndEmployee(IN p_EmployeeId INT, IN p_departmentid INT, IN p_AssignmentDate VARCHAR(30))
BEGIN
  SELECT a.EmployeeId, e.EmployeeCode, e.EmployeeName, DATE_FORMAT(a.AssignmentDate, '%d-%b-%Y') AssignmentDate, a.Period, a.FromTime, a.ToTime,
    a.SubjectId, s.SubjectCode, s.SubjectName, a.BranchId, a.SemesterId, a.SectionId, a.AssignmentDescription
  FROM tblFacultySpecialAssignments a JOIN tblEmployees e ON e.EmployeeId = a.EmployeeId LEFT JOIN tblSubjects s ON s.SubjectId = a.SubjectId
  WHERE a.AssignmentDate = fnToDate(p_AssignmentDate) AND (p_EmployeeId IS NULL OR a.EmployeeId = p_EmployeeId)
    AND (p_departmentid IS NULL OR e.DepartmentId = p_departmentid) ORDER BY e.EmployeeName, a.Period;
END//
DROP PROCEDURE IF EXISTS uspDeleteFacultySpecialAssignments//
CREATE PROCEDURE uspDeleteFacultySpecialAssignments(IN p_EmployeeId INT, IN p_AssignmentDate VARCHAR(30))
BEGIN
  DELETE FROM tblFacultySpecialAssignments WHERE EmployeeId = p_EmployeeId AND AssignmentDate = fnToDate(p_AssignmentDate);
END//
-- ShowFacultyPerformance: a teacher's subjects with classes planned (Sessions) and held; the marks of his classes; achievements; research papers
DROP PROCEDURE IF EXISTS uspGetFacultyPerformance//
CREATE PROCEDURE uspGetFacultyPerformance(IN p_EmployeeId INT)
BEGIN
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_Sub, v_Sec INT; DECLARE v_T VARCHAR(50); DECLARE v_Att, v_Marks TINYINT;
  DECLARE cur CURSOR FOR SELECT w.SubjectId, w.SectionId, w.TableName, w.HasAttendance, w.HasMarks FROM tmpPerf w;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  DROP TEMPORARY TABLE IF EXISTS tmpPerf;
  CREATE TEMPORARY TABLE tmpPerf AS
  SELECT f.SubjectId, f.SectionName SectionId, s.SubjectCode, CONCAT(m.SemesterName, ' / ', b.ShortName, ', Sec-', IFNULL(x.SectionName, f.SectionName)) SemesterAndBranch,
    c.CourseName coursename, b.ShortName branch, m.SemesterName semestername, (SELECT MAX(r.Batch) FROM tblRollNumbers r WHERE r.BranchId = s.BranchId
      AND r.SemesterId = s.SemesterId AND r.SectionId = f.SectionName) batch, s.Sessions TotalClasses, 0 ClassesTaken, 0 AppearedStudents, 0 PassStudents,
    CAST(NULL AS DOUBLE) TopMarks, IF(s.TotalIntPassMarks > 0, s.TotalIntPassMarks, s.IntPassMarks) PassMarks,
    (SELECT t.TableName FROM tblClassTables t WHERE t.BranchId = s.BranchId AND t.SemesterId = s.SemesterId AND t.SectionId = f.SectionName ORDER BY t.AcadamicYear DESC LIMIT 1) TableName,
    (SELECT t.HasAttendance FROM tblClassTables t WHERE t.BranchId = s.BranchId AND t.SemesterId = s.SemesterId AND t.SectionId = f.SectionName ORDER BY t.AcadamicYear DESC LIMIT 1) HasAttendance,
    (SELECT t.HasMarks FROM tblClassTables t WHERE t.BranchId = s.BranchId AND t.SemesterId = s.SemesterId AND t.SectionId = f.SectionName ORDER BY t.AcadamicYear DESC LIMIT 1) HasMarks
  FROM tblFacultyAssignments f JOIN tblSubjects s ON s.SubjectId = f.SubjectId JOIN tblBranches b ON b.BranchId = s.BranchId JOIN tblCourses c ON c.CourseId = s.CourseId
  JOIN tblSemesters m ON m.SemesterId = s.SemesterId LEFT JOIN tblSections x ON x.SectionId = f.SectionName WHERE f.EmployeeId = p_EmployeeId;
  OPEN cur;
  l: LOOP
    FETCH cur INTO v_Sub, v_Sec, v_T, v_Att, v_Marks;
    IF v_Done = 1 THEN LEAVE l; END IF;
    IF v_Att = 1 THEN
      CALL uspExecSql(CONCAT('SELECT IFNULL(SUM(ClassesHeld), 0) INTO @subjectClassesHeld FROM ', v_T, '_AttendanceHeld WHERE SubjectId = ', v_Sub));
      UPDATE tmpPerf SET ClassesTaken = @subjectClassesHeld WHERE SubjectId = v_Sub AND SectionId = v_Sec;
    END IF;
    IF v_Marks = 1 THEN
      CALL uspExecSql(CONCAT('SELECT COUNT(Marks), MAX(Marks) INTO @subjectAppeared, @subjectTop FROM ', v_T, '_FinalMarks WHERE SubjectId = ', v_Sub));
      CALL uspExecSql(CONCAT('SELECT COUNT(*) INTO @subjectPassed FROM ', v_T, '_FinalMarks f, tmpPerf p WHERE f.SubjectId = ', v_Sub,
        ' AND p.SubjectId = ', v_Sub, ' AND p.SectionId = ', v_Sec, ' AND f.Marks >= p.PassMarks'));
      UPDATE tmpPerf SET AppearedStudents = @subjectAppeared, PassStudents = @subjectPassed, TopMarks = @subjectTop WHERE SubjectId = v_Sub AND SectionId = v_Sec;
    END IF;
  END LOOP;
  CLOSE cur;
  SELECT SubjectId, SubjectCode, SemesterAndBranch, TotalClasses, ClassesTaken FROM tmpPerf ORDER BY SemesterAndBranch, SubjectCode;
  SELECT coursename, branch, semestername, batch, SubjectCode, AppearedStudents, PassStudents, TopMarks FROM tmpPerf WHERE AppearedStudents > 0
  ORDER BY coursename, branch, semestername, SubjectCode;
  SELECT SerialNo, DATE_FORMAT(DOA, '%d-%b-%Y') achievedate, Description achievementdescription FROM tblFacultyAchievements WHERE EmployeeId = p_EmployeeId ORDER BY DOA;
  SELECT SerialNo, CASE TypeOfPaper WHEN 'J' THEN 'Journal' WHEN 'C' THEN 'Conference' WHEN 'B' THEN 'Book' ELSE TypeOfPaper END researchtype,
    DATE_FORMAT(DOP, '%d-%b-%Y') researchdate,
    CONCAT_WS(', ', PaperTitle, NULLIF(Journal, ''), IF(IFNULL(Volume, '') = '', NULL, CONCAT('Vol. ', Volume)), NULLIF(IndexFactor, '')) researchdescription
  FROM tblFacultyResearchPapers WHERE EmployeeId = p_EmployeeId ORDER BY DOP;
  DROP TEMPORARY TABLE tmpPerf;
END//
-- SerialNo 0: a new achievement; else that one changed
DROP PROCEDURE IF EXISTS uspInsertUpdateFacultyAchievement//
CREATE PROCEDURE uspInsertUpdateFacultyAchievement(IN p_SerialNo INT, IN p_EmployeeId INT, IN p_Description VARCHAR(200), IN p_DOA VARCHAR(30))
BEGIN
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblFacultyAchievements (EmployeeId, Description, DOA) VALUES (p_EmployeeId, p_Description, fnToDate(p_DOA));
  ELSE
    UPDATE tblFacultyAchievements SET EmployeeId = p_EmployeeId, Description = p_Description, DOA = fnToDate(p_DOA) WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- an employee's achievements (by code or id), of a year if given
DROP PROCEDURE IF EXISTS uspGetFacultyAchievements//
CREATE PROCEDURE uspGetFacultyAchievements(IN p_EmployeeCode VARCHAR(10), IN p_EmployeeId INT, IN p_AchievementYear INT)
BEGIN
  SELECT a.SerialNo, a.EmployeeId, e.EmployeeCode, e.EmployeeName, a.Description, DATE_FORMAT(a.DOA, '%d-%b-%Y') DOA
  FROM tblFacultyAchievements a JOIN tblEmployees e ON e.EmployeeId = a.EmployeeId
  WHERE (p_EmployeeId IS NULL OR a.EmployeeId = p_EmployeeId) AND (p_EmployeeCode IS NULL OR e.EmployeeCode = p_EmployeeCode)
    AND (p_EmployeeId IS NOT NULL OR p_EmployeeCode IS NOT NULL) AND (IFNULL(p_AchievementYear, 0) = 0 OR YEAR(a.DOA) = p_AchievementYear)
  ORDER BY a.DOA, a.SerialNo;
END//
DROP PROCEDURE IF EXISTS uspDeleteFacultyAchievement//
CREATE PROCEDURE uspDeleteFacultyAchievement(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblFacultyAchievements WHERE SerialNo = p_SerialNo;
END//
-- teachers (of a department) free on a date between two times: no class of theirs overlaps and no leave; then the busy ones with their class
DROP PROCEDURE IF EXISTS uspGetLeaserFaculty//
CREATE PROCEDURE uspGetLeaserFaculty(IN p_DepartmentId INT, IN p_StrDate VARCHAR(30), IN p_FromTime VARCHAR(10), IN p_ToTime VARCHAR(10))
BEGIN
  DECLARE v_D DATE DEFAULT IFNULL(fnToDate(p_StrDate), CURDATE());
  DECLARE v_From TIME DEFAULT IFNULL(TIME(STR_TO_DATE(p_FromTime, '%h:%i %p')), TIME(p_FromTime));
  DECLARE v_To TIME DEFAULT IFNULL(TIME(STR_TO_DATE(p_ToTime, '%h:%i %p')), TIME(p_ToTime));
  DROP TEMPORARY TABLE IF EXISTS tmpBusy;
  CREATE TEMPORARY TABLE tmpBusy AS
  SELECT f.EmployeeId, d.Period, s.SubjectCode, b.ShortName Branch, m.SemesterName Semester, t.SectionId,
    IFNULL(p.StartTime, SEC_TO_TIME(32400 + (d.Period - 1) * 3000)) StartTime, IFNULL(p.EndTime, SEC_TO_TIME(32400 + d.Period * 3000)) EndTime
  FROM tblTimeTable t JOIN tblTimeTableDetails d ON d.SelectionId = t.SelectionId JOIN tblFacultyAssignments f ON f.SubjectId = d.SubjectId AND f.SectionName = t.SectionId
  JOIN tblSubjects s ON s.SubjectId = d.SubjectId JOIN tblBranches b ON b.BranchId = t.BranchId JOIN tblSemesters m ON m.SemesterId = t.SemesterId
  LEFT JOIN tblPeriods p ON p.BranchId = t.BranchId AND p.PeriodNo = d.Period AND (p.YearId IS NULL OR p.YearId = m.YearId)
  WHERE t.SelectionId = ufnTimeTableId(t.BranchId, t.SemesterId, t.SectionId, v_D) AND d.DayId = DAYOFWEEK(v_D) - 1;
  DELETE FROM tmpBusy WHERE NOT (StartTime < v_To AND EndTime > v_From);
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DepartmentName Department, g.Designation, e.CellPhone
  FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
  WHERE e.EmployeeType = 'T' AND e.Status = 'P' AND (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId)
    AND NOT EXISTS (SELECT 1 FROM tmpBusy x WHERE x.EmployeeId = e.EmployeeId)
    AND NOT EXISTS (SELECT 1 FROM tblEmployeeLeaves l WHERE l.EmployeeId = e.EmployeeId AND v_D BETWEEN l.LeaveFrom AND IFNULL(l.LeaveTo, l.LeaveFrom))
  ORDER BY e.EmployeeName;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, x.Period, x.SubjectCode, x.Branch, x.Semester, x.SectionId,
    TIME_FORMAT(x.StartTime, '%h:%i %p') StartTime, TIME_FORMAT(x.EndTime, '%h:%i %p') EndTime
  FROM tmpBusy x JOIN tblEmployees e ON e.EmployeeId = x.EmployeeId
  WHERE p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId ORDER BY e.EmployeeName, x.Period;
  DROP TEMPORARY TABLE tmpBusy;
END//
-- SerialNo 0: a new paper, its number back; else that paper changed
DROP PROCEDURE IF EXISTS uspInsertUpdateFacultyResearchPaper//
CREATE PROCEDURE uspInsertUpdateFacultyResearchPaper(INOUT p_SerialNo INT, IN p_EmployeeId INT, IN p_papertitle VARCHAR(100), IN p_journal VARCHAR(100),
  IN p_indexfactor VARCHAR(50), IN p_doi VARCHAR(30), IN p_dop VARCHAR(30), IN p_url VARCHAR(100), IN p_volume VARCHAR(20), IN p_typeofpaper CHAR(1))
BEGIN
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblFacultyResearchPapers (EmployeeId, PaperTitle, Journal, IndexFactor, DOI, DOP, Url, Volume, TypeOfPaper)
    VALUES (p_EmployeeId, p_papertitle, p_journal, p_indexfactor, fnToDate(p_doi), fnToDate(p_dop), p_url, p_volume, IFNULL(p_typeofpaper, 'J'));
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblFacultyResearchPapers SET EmployeeId = p_EmployeeId, PaperTitle = p_papertitle, Journal = p_journal, IndexFactor = p_indexfactor, DOI = fnToDate(p_doi),
      DOP = fnToDate(p_dop), Url = p_url, Volume = p_volume, TypeOfPaper = IFNULL(p_typeofpaper, 'J') WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- an employee's research papers (by code or id), published in a year if given
DROP PROCEDURE IF EXISTS uspGetFacultyResearchPapers//
CREATE PROCEDURE uspGetFacultyResearchPapers(IN p_EmployeeCode VARCHAR(10), IN p_EmployeeId INT, IN p_RYear INT)
BEGIN
  SELECT r.SerialNo, r.EmployeeId, e.EmployeeCode, e.EmployeeName, r.PaperTitle, r.Journal, r.IndexFactor, DATE_FORMAT(r.DOI, '%d-%b-%Y') DOI,
    DATE_FORMAT(r.DOP, '%d-%b-%Y') DOP, r.Url, r.Volume, r.TypeOfPaper
  FROM tblFacultyResearchPapers r JOIN tblEmployees e ON e.EmployeeId = r.EmployeeId
  WHERE (p_EmployeeId IS NULL OR r.EmployeeId = p_EmployeeId) AND (p_EmployeeCode IS NULL OR e.EmployeeCode = p_EmployeeCode)
    AND (p_EmployeeId IS NOT NULL OR p_EmployeeCode IS NOT NULL) AND (IFNULL(p_RYear, 0) = 0 OR YEAR(r.DOP) = p_RYear)
  ORDER BY r.DOP, r.SerialNo;
END//
DROP PROCEDURE IF EXISTS uspDeleteFacultyResearchPaper//
CREATE PROCEDURE uspDeleteFacultyResearchPaper(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblFacultyResearchPapers WHERE SerialNo = p_SerialNo;
END//
DELIMITER ;
