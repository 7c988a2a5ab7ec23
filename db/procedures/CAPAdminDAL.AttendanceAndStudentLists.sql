DELIMITER //
-- the academic year (one row)
DROP PROCEDURE IF EXISTS uspSaveAcadamicYear//
CREATE PROCEDURE uspSaveAcadamicYear(IN p_FromYear INT, IN p_ToYear INT)
BEGIN
  IF p_ToYear <= p_FromYear THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'To year must be after from year'; END IF;
  INSERT INTO tblAcadamicYear (Id, FromYear, ToYear) VALUES (1, p_FromYear, p_ToYear) ON DUPLICATE KEY UPDATE FromYear = p_FromYear, ToYear = p_ToYear;
END//
-- the TCs given to a batch of a course (a branch, or all)
DROP PROCEDURE IF EXISTS uspGetTCIssuesReport//
CREATE PROCEDURE uspGetTCIssuesReport(IN p_CourseId INT, IN p_BranchId INT, IN p_Batch INT)
BEGIN
  SELECT t.TCNo, DATE_FORMAT(t.TCDate, '%d-%b-%Y') TCDate, x.RollNo, x.StudentName, b.ShortName Branch, s.FatherName, DATE_FORMAT(t.DOLeaving, '%d-%b-%Y') DOLeaving,
      t.Conduct, t.TCReason, IF(t.IsCourseComplete = 1, 'Yes', 'No') CourseCompleted, DATE_FORMAT(t.IssuedDate, '%d-%b-%Y') IssuedDate
    FROM tblTCDetails t JOIN tblStudents s ON s.StudentId = t.StudentId
    JOIN (SELECT StudentId, RollNo, StudentName, BranchId, CId, Batch FROM tblRollNumbers
          UNION SELECT StudentId, RollNo, StudentName, BranchId, CId, Batch FROM tblRollNumbers_alumini) x ON x.StudentId = t.StudentId
    JOIN tblBranches b ON b.BranchId = x.BranchId
    WHERE x.CId = p_CourseId AND (p_BranchId IS NULL OR x.BranchId = p_BranchId) AND (IFNULL(p_Batch, 0) = 0 OR x.Batch = p_Batch)
    ORDER BY t.TCNo;
END//
-- Mode I/U: the number of sections of a branch for a batch; D removes it
DROP PROCEDURE IF EXISTS uspInsertUpdateBranchSections//
CREATE PROCEDURE uspInsertUpdateBranchSections(IN p_Mode CHAR(1), IN p_SerialNo INT, IN p_CourseId INT, IN p_Batch INT, IN p_BranchId INT, IN p_NoOfSections INT)
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblBranchSections WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblBranchSections SET CourseId = p_CourseId, Batch = p_Batch, BranchId = p_BranchId, NoOfSections = p_NoOfSections WHERE SerialNo = p_SerialNo;
  ELSE
    INSERT INTO tblBranchSections (CourseId, Batch, BranchId, NoOfSections) VALUES (p_CourseId, p_Batch, p_BranchId, p_NoOfSections);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetBranchSections//
CREATE PROCEDURE uspGetBranchSections(IN p_CourseId INT, IN p_Batch INT, IN p_BranchId INT)
BEGIN
  SELECT x.SerialNo, x.CourseId, x.Batch, x.BranchId, b.BranchName, b.ShortName Branch, x.NoOfSections FROM tblBranchSections x JOIN tblBranches b ON b.BranchId = x.BranchId
    WHERE x.CourseId = p_CourseId AND (p_Batch IS NULL OR x.Batch = p_Batch) AND (p_BranchId IS NULL OR x.BranchId = p_BranchId)
    ORDER BY x.Batch DESC, b.ShortName;
END//
-- the credits of a branch's semesters (one, or all when not given) under the batch's regulation
DROP PROCEDURE IF EXISTS uspGetSemesterCredits//
CREATE PROCEDURE uspGetSemesterCredits(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Batch INT)
BEGIN
  DECLARE v_Reg VARCHAR(15);
  SELECT Regulation INTO v_Reg FROM tblBatchRegulation WHERE CourseId = p_CourseId AND Batch = p_Batch;
  SELECT sm.SemesterId, sm.SemesterName, COUNT(s.SubjectId) NoOfSubjects, IFNULL(SUM(s.Credits), 0) Credits
    FROM tblSemesters sm LEFT JOIN tblSubjects s ON s.SemesterId = sm.SemesterId AND s.BranchId = p_BranchId
      AND (v_Reg IS NULL OR s.Regulation IN (v_Reg, '') OR s.Regulation = sm.Regulation)
    WHERE sm.CourseId = p_CourseId AND (p_SemesterId IS NULL OR sm.SemesterId = p_SemesterId)
    GROUP BY sm.SemesterId, sm.SemesterName ORDER BY sm.SemesterNo;
END//
-- a subject of an internal exam on a date and time: into the exam's time table slot (made when not there)
DROP PROCEDURE IF EXISTS uspImportExamSchedule//
CREATE PROCEDURE uspImportExamSchedule(IN p_ExamDate VARCHAR(11), IN p_FromTime VARCHAR(10), IN p_ToTime VARCHAR(10), IN p_ExamId INT, IN p_Regulation VARCHAR(15),
  IN p_SubjectId INT)
BEGIN
  DECLARE v_Date DATE DEFAULT fnToDate(p_ExamDate);
  DECLARE v_SlNo INT;
  IF v_Date IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid exam date'; END IF;
  SELECT MIN(SerialNo) INTO v_SlNo FROM tblExamSchedule WHERE ExamId = p_ExamId AND ExamDate = v_Date AND FromTime = p_FromTime AND ToTime = p_ToTime
    AND Scheme = '' AND BranchId IS NULL AND Regulation <=> p_Regulation;
  IF v_SlNo IS NULL THEN
    INSERT INTO tblExamSchedule (ExamId, ExamDate, FromTime, ToTime, Scheme, Regulation) VALUES (p_ExamId, v_Date, p_FromTime, p_ToTime, '', p_Regulation);
    SET v_SlNo = LAST_INSERT_ID();
  END IF;
  DELETE d FROM tblExamScheduleDetails d JOIN tblExamSchedule h ON h.SerialNo = d.SerialNo
    WHERE d.SubjectId = p_SubjectId AND h.ExamId = p_ExamId AND h.BranchId IS NULL AND h.SerialNo <> v_SlNo;
  INSERT IGNORE INTO tblExamScheduleDetails (SerialNo, SubjectId) VALUES (v_SlNo, p_SubjectId);
END//
-- the subjects of a student's class, and his section
DROP PROCEDURE IF EXISTS uspGetStudentSubjects//
CREATE PROCEDURE uspGetStudentSubjects(IN p_RollNo VARCHAR(15), OUT p_Section INT)
BEGIN
  DECLARE v_Branch, v_Sem INT;
  SELECT BranchId, SemesterId, SectionId INTO v_Branch, v_Sem, p_Section FROM tblRollNumbers WHERE RollNo = p_RollNo;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, s.SubjectType, s.Credits FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.BranchId = v_Branch AND s.SemesterId = v_Sem AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation IN ('', sm.Regulation))
    ORDER BY s.DisplayOrder, s.SubjectType DESC, s.SubjectCode;
END//
-- supplementary marks: of one student (RollNo; General.ShowStudentSupplyDetails: the student, his marks, the semesters),
-- or of a batch of a branch now in CurrentSemester for subjects of SearchSemester (General.ShowStudentsSupplyDetails: students, marks, subjects)
DROP PROCEDURE IF EXISTS uspGetStudentsSupplyDetails//
CREATE PROCEDURE uspGetStudentsSupplyDetails(IN p_RollNo VARCHAR(15), IN p_CourseId INT, IN p_BranchId INT, IN p_CurrentSemester INT, IN p_SearchSemester INT, IN p_Batch INT)
BEGIN
  DECLARE v_Id INT;
  IF p_RollNo IS NOT NULL THEN
    SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
    SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName Course, b.BranchName Branch, sm.SemesterName Semester, 'M' examsystem
      FROM tblRollNumbers r JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
      WHERE r.StudentId = v_Id;
    SELECT s.SemesterId, m.SubjectId, s.SubjectCode, s.ShortForm, s.SubjectName, m.HeldMonth, m.HeldYear, m.MarksObtained
      FROM tblSupplyMarks m JOIN tblSubjects s ON s.SubjectId = m.SubjectId WHERE m.StudentId = v_Id ORDER BY s.SemesterId, m.HeldYear, m.HeldMonth, s.SubjectCode;
    SELECT DISTINCT sm.SemesterId, sm.SemesterName, sm.SemesterNo FROM tblSupplyMarks m JOIN tblSubjects s ON s.SubjectId = m.SubjectId
      JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId WHERE m.StudentId = v_Id ORDER BY sm.SemesterNo;
  ELSE
    SELECT r.StudentId, r.RollNo, r.StudentName FROM tblRollNumbers r
      WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND (p_CurrentSemester IS NULL OR r.SemesterId = p_CurrentSemester)
        AND (IFNULL(p_Batch, 0) = 0 OR r.Batch = p_Batch) ORDER BY r.RollNo;
    SELECT m.StudentId, m.SubjectId, s.ShortForm, s.SubjectName, m.HeldMonth, m.HeldYear, m.MarksObtained
      FROM tblSupplyMarks m JOIN tblSubjects s ON s.SubjectId = m.SubjectId JOIN tblRollNumbers r ON r.StudentId = m.StudentId
      WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND (p_CurrentSemester IS NULL OR r.SemesterId = p_CurrentSemester)
        AND (IFNULL(p_Batch, 0) = 0 OR r.Batch = p_Batch) AND (p_SearchSemester IS NULL OR s.SemesterId = p_SearchSemester)
      ORDER BY m.HeldYear, m.HeldMonth, r.RollNo;
    SELECT s.SubjectId, s.SubjectCode, s.ShortForm, s.SubjectName FROM tblSubjects s
      WHERE s.BranchId = p_BranchId AND (p_SearchSemester IS NULL OR s.SemesterId = p_SearchSemester) ORDER BY s.SemesterId, s.DisplayOrder, s.SubjectCode;
  END IF;
END//
-- the regulations (of a course) (General.FillRegulations)
DROP PROCEDURE IF EXISTS uspGetRegulations//
CREATE PROCEDURE uspGetRegulations(IN p_CourseId INT)
BEGIN
  SELECT DISTINCT Regulation FROM (SELECT CourseId, Regulation FROM tblSemesters UNION SELECT CourseId, Regulation FROM tblBatchRegulation
      UNION SELECT CourseId, Regulation FROM tblSubjects) x
    WHERE IFNULL(Regulation, '') <> '' AND (p_CourseId IS NULL OR CourseId = p_CourseId) ORDER BY Regulation;
END//
-- a student leaves (TransferType), recorded once (a second transfer changes the record)
DROP PROCEDURE IF EXISTS uspStudentTransfer//
CREATE PROCEDURE uspStudentTransfer(IN p_RollNo VARCHAR(15), IN p_Remarks VARCHAR(100), IN p_TransferDate VARCHAR(11), IN p_TransferType CHAR(1))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  IF fnToDate(p_TransferDate) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid transfer date'; END IF;
  INSERT INTO tblStudentTransfers (StudentId, RollNo, TransferDate, TransferType, Remarks) VALUES (v_Id, p_RollNo, fnToDate(p_TransferDate), p_TransferType, p_Remarks)
    ON DUPLICATE KEY UPDATE TransferDate = fnToDate(p_TransferDate), TransferType = p_TransferType, Remarks = p_Remarks;
  UPDATE tblStudents SET StudentStatus = p_TransferType WHERE StudentId = v_Id;
END//
-- the students transferred (of a type, or all)
DROP PROCEDURE IF EXISTS uspGetTransferStudents//
CREATE PROCEDURE uspGetTransferStudents(IN p_TransferType CHAR(1))
BEGIN
  SELECT t.StudentId, t.RollNo, IFNULL(r.StudentName, s.FullName) StudentName, b.ShortName Branch, sm.SemesterName Semester,
      DATE_FORMAT(t.TransferDate, '%d-%b-%Y') TransferDate, t.TransferType, t.Remarks
    FROM tblStudentTransfers t JOIN tblStudents s ON s.StudentId = t.StudentId LEFT JOIN tblRollNumbers r ON r.StudentId = t.StudentId
    LEFT JOIN tblBranches b ON b.BranchId = s.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
    WHERE p_TransferType IS NULL OR t.TransferType = p_TransferType ORDER BY t.TransferDate DESC, t.RollNo;
END//
-- the students of a course (a branch, a semester) with their scholarship application numbers
DROP PROCEDURE IF EXISTS uspGetScholarApplicationNo//
CREATE PROCEDURE uspGetScholarApplicationNo(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, a.ApplicationNo FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblScholarApplicationNo a ON a.StudentId = r.StudentId
    WHERE r.CId = p_CourseId AND (p_BranchId IS NULL OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
    ORDER BY r.RollNo;
END//
-- the application numbers written to tblSchAppNoTemp (RollNo, ApplicationNo) become the students' (an empty one clears his)
DROP PROCEDURE IF EXISTS uspSaveScholarApplicationNo//
CREATE PROCEDURE uspSaveScholarApplicationNo()
BEGIN
  IF EXISTS (SELECT 1 FROM tblSchAppNoTemp t WHERE NOT EXISTS (SELECT 1 FROM tblRollNumbers r WHERE r.RollNo = t.RollNo)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No in the list';
  END IF;
  DELETE a FROM tblScholarApplicationNo a JOIN tblRollNumbers r ON r.StudentId = a.StudentId JOIN tblSchAppNoTemp t ON t.RollNo = r.RollNo;
  INSERT INTO tblScholarApplicationNo (StudentId, ApplicationNo)
    SELECT r.StudentId, TRIM(t.ApplicationNo) FROM tblSchAppNoTemp t JOIN tblRollNumbers r ON r.RollNo = t.RollNo WHERE IFNULL(TRIM(t.ApplicationNo), '') <> '';
  DELETE FROM tblSchAppNoTemp;
END//
-- students of a course: of a batch (a branch, a section), or of a year of study (a branch, gender, category, seat type); isallfields adds
-- the personal and contact details
DROP PROCEDURE IF EXISTS uspGetStudentsList//
CREATE PROCEDURE uspGetStudentsList(IN p_CourseId INT, IN p_Batch INT, IN p_BranchId INT, IN p_sectionid INT, IN p_isallfields TINYINT(1), IN p_yearid INT,
  IN p_gender CHAR(1), IN p_category VARCHAR(10), IN p_seattypeid INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, sm.SemesterName Semester, sc.SectionName Section, r.Batch, s.Gender,
      s.Category, s.Caste, st.SeatType, s.FatherName, IFNULL(s.MobileNo, '') MobileNo,
      IF(IFNULL(p_isallfields, 0) = 1, DATE_FORMAT(s.DOB, '%d-%b-%Y'), NULL) DOB, IF(IFNULL(p_isallfields, 0) = 1, s.FatherMobileNo, NULL) FatherMobileNo,
      IF(IFNULL(p_isallfields, 0) = 1, s.MailId, NULL) MailId, IF(IFNULL(p_isallfields, 0) = 1, s.PermanentAddress, NULL) PermanentAddress,
      IF(IFNULL(p_isallfields, 0) = 1, s.AdharCardNo, NULL) AdharCardNo, IF(IFNULL(p_isallfields, 0) = 1, s.BloodGroup, NULL) BloodGroup
    FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId LEFT JOIN tblSections sc ON sc.SectionId = r.SectionId LEFT JOIN tblSeatTypes st ON st.SeatTypeId = s.SeatType
    WHERE r.CId = p_CourseId AND (p_Batch IS NULL OR r.Batch = p_Batch) AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId)
      AND (p_sectionid IS NULL OR r.SectionId = p_sectionid) AND (IFNULL(p_yearid, 0) = 0 OR sm.YearId = p_yearid)
      AND (p_gender IS NULL OR s.Gender = p_gender) AND (p_category IS NULL OR s.Category = p_category OR s.Caste = p_category)
      AND (p_seattypeid IS NULL OR s.SeatType = p_seattypeid)
    ORDER BY b.ShortName, r.RollNo;
END//
-- fee collected by each user between two dates, and the receipts
DROP PROCEDURE IF EXISTS StaffFeeCollection//
CREATE PROCEDURE StaffFeeCollection(IN p_fromDate VARCHAR(11), IN p_toDate VARCHAR(11))
BEGIN
  DECLARE v_From DATE DEFAULT fnToDate(p_fromDate);
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_toDate), fnToDate(p_fromDate));
  SELECT p.UserId, IFNULL(u.UserName, '-') UserName, IFNULL(e.EmployeeName, '-') EmployeeName, COUNT(DISTINCT p.SlNo) NoOfReceipts, SUM(d.Amount + d.FineAmount) Amount
    FROM tblFeesPayments p JOIN tblFeesPaymentDetails d ON d.SlNo = p.SlNo LEFT JOIN tblUsers u ON u.EmployeeId = p.UserId LEFT JOIN tblEmployees e ON e.EmployeeId = p.UserId
    WHERE p.DOP BETWEEN v_From AND v_To GROUP BY p.UserId, u.UserName, e.EmployeeName ORDER BY EmployeeName;
  SELECT p.UserId, p.ReceiptNo, DATE_FORMAT(p.DOP, '%d-%b-%Y') ReceiptDate, p.RollNo, p.PayMethod, SUM(d.Amount + d.FineAmount) Amount
    FROM tblFeesPayments p JOIN tblFeesPaymentDetails d ON d.SlNo = p.SlNo WHERE p.DOP BETWEEN v_From AND v_To
    GROUP BY p.SlNo, p.UserId, p.ReceiptNo, p.DOP, p.RollNo, p.PayMethod ORDER BY p.UserId, p.SlNo;
END//
DROP PROCEDURE IF EXISTS uspgetagents//
CREATE PROCEDURE uspgetagents()
BEGIN
  SELECT a.AgentId, a.AgentCode, a.AgentName, a.AgentAddress, a.ContactNo1, a.ContactNo2, (SELECT COUNT(*) FROM tblStudents s WHERE s.AgentId = a.AgentId) NoOfStudents
    FROM tblAgents a ORDER BY a.AgentName;
END//
-- mode I a new agent, U a change, D removal (not of an agent who brought students)
DROP PROCEDURE IF EXISTS uspinsertupdateagent//
CREATE PROCEDURE uspinsertupdateagent(IN p_mode CHAR(1), IN p_agentid INT, IN p_agentcode VARCHAR(20), IN p_agentname VARCHAR(100), IN p_agentaddress VARCHAR(300),
  IN p_contactno1 VARCHAR(20), IN p_contactno2 VARCHAR(20))
BEGIN
  IF p_mode = 'D' THEN
    IF EXISTS (SELECT 1 FROM tblStudents WHERE AgentId = p_agentid) THEN
      SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: a foreign key constraint fails';
    END IF;
    DELETE FROM tblAgents WHERE AgentId = p_agentid;
  ELSEIF p_mode = 'U' THEN
    UPDATE tblAgents SET AgentCode = p_agentcode, AgentName = p_agentname, AgentAddress = p_agentaddress, ContactNo1 = p_contactno1, ContactNo2 = p_contactno2
      WHERE AgentId = p_agentid;
  ELSE
    INSERT INTO tblAgents (AgentCode, AgentName, AgentAddress, ContactNo1, ContactNo2) VALUES (p_agentcode, p_agentname, p_agentaddress, p_contactno1, p_contactno2);
  END IF;
END//
-- the students an agent brought (each filter left out: all)
DROP PROCEDURE IF EXISTS uspgetagentstudents//
CREATE PROCEDURE uspgetagentstudents(IN p_courseid INT, IN p_batch INT, IN p_branchid INT, IN p_agentid INT)
BEGIN
  SELECT s.StudentId, r.RollNo, IFNULL(r.StudentName, s.FullName) StudentName, b.ShortName Branch, r.Batch, a.AgentId, a.AgentCode, a.AgentName,
      DATE_FORMAT(s.DOA, '%d-%b-%Y') DOA, s.MobileNo
    FROM tblStudents s JOIN tblAgents a ON a.AgentId = s.AgentId LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId JOIN tblBranches b ON b.BranchId = s.BranchId
    WHERE (p_courseid IS NULL OR s.CourseId = p_courseid) AND (p_batch IS NULL OR IFNULL(r.Batch, s.JoinedBatch) = p_batch)
      AND (p_branchid IS NULL OR s.BranchId = p_branchid) AND (p_agentid IS NULL OR s.AgentId = p_agentid)
    ORDER BY a.AgentName, r.RollNo;
END//
-- Attendance reports. A class's attendance for a date range (not given: all of it), from the per-class tables: temporary
-- tmpHeldPeriods (DOA, Period, SubjectId, BatchId), tmpAttendanceMarks (RollNo, DOA, Period, Status), tmpStudentsOnRolls (StudentId, RollNo, StudentName, JoinDate, BatchId);
-- JoinDate also from SaveRejoinDate's tblLateJoinStudents
DROP PROCEDURE IF EXISTS uspLoadClassAttendance//
CREATE PROCEDURE uspLoadClassAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_From DATE, IN p_To DATE)
BEGIN
  DECLARE v_T VARCHAR(50);
  CALL uspEnsureClassTable(p_CourseId, p_BranchId, p_SemesterId, p_SectionId, v_T);
  CALL uspSlots(v_T, IFNULL(p_From, '1900-01-01'), IFNULL(p_To, '2999-12-31'), p_BranchId, p_SemesterId, p_SectionId);
  CALL uspClassStudents(p_BranchId, p_SemesterId, p_SectionId);
  UPDATE tmpStudentsOnRolls st JOIN tblLateJoinStudents j ON j.StudentId = st.StudentId AND j.SemesterId = p_SemesterId SET st.JoinDate = fnToDate(j.JoinDate);
END//
-- a class's (or a student's, RollNo) attendance, in all or one subject (General's class and student attendance reports):
-- subjects, held counts (a subject and lab batch), held counts of late joiners (from their join date), students, attended counts,
-- batches, open-elective choices, substitute subjects; for a student also his course, branch and semester
DROP PROCEDURE IF EXISTS uspShowAttendance//
CREATE PROCEDURE uspShowAttendance(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11),
  IN p_SubjectId INT, IN p_RollNo VARCHAR(15), OUT p_CourseName VARCHAR(20), OUT p_Branch VARCHAR(20), OUT p_Semester VARCHAR(50), IN p_excludeothersubjects TINYINT(1))
BEGIN
  DECLARE v_Student INT;
  IF p_RollNo IS NOT NULL THEN
    SELECT r.StudentId, r.CId, r.BranchId, r.SemesterId, r.SectionId, LEFT(c.CourseName, 20), LEFT(b.ShortName, 20), sm.SemesterName
      INTO v_Student, p_CourseId, p_BranchId, p_SemesterId, p_SectionId, p_CourseName, p_Branch, p_Semester
      FROM tblRollNumbers r JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters sm ON sm.SemesterId = r.SemesterId
      WHERE r.RollNo = p_RollNo;
    IF v_Student IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  ELSEIF p_SubjectId IS NOT NULL AND (p_BranchId IS NULL OR p_SemesterId IS NULL) THEN
    SELECT CourseId, BranchId, SemesterId INTO p_CourseId, p_BranchId, p_SemesterId FROM tblSubjects WHERE SubjectId = p_SubjectId;
  END IF;
  IF p_CourseId IS NULL THEN SELECT CourseId INTO p_CourseId FROM tblBranches WHERE BranchId = p_BranchId; END IF;
  SET p_SectionId = IF(IFNULL(p_SectionId, 0) = 0, 1, p_SectionId);
  CALL uspLoadClassAttendance(p_CourseId, p_BranchId, p_SemesterId, p_SectionId, fnToDate(p_FromDate), fnToDate(p_ToDate));
  IF v_Student IS NOT NULL THEN DELETE FROM tmpStudentsOnRolls WHERE StudentId <> v_Student; END IF;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm ShortName, s.SubjectType, IFNULL(s.Regulation, '') regulation, s.ElectiveId, s.Credits
    FROM tblSubjects s JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE s.BranchId = p_BranchId AND s.SemesterId = p_SemesterId AND (p_SubjectId IS NULL OR s.SubjectId = p_SubjectId)
      AND (IFNULL(sm.Regulation, '') = '' OR s.Regulation IN ('', sm.Regulation)) AND (IFNULL(p_excludeothersubjects, 0) = 0 OR s.SubjectType <> 'O')
    ORDER BY s.DisplayOrder, s.SubjectType DESC, s.SubjectCode;
  SELECT SubjectId, BatchId, COUNT(DISTINCT DOA, Period) HeldCount FROM tmpHeldPeriods
    WHERE SubjectId IS NOT NULL AND (p_SubjectId IS NULL OR SubjectId = p_SubjectId) GROUP BY SubjectId, BatchId;
  DROP TEMPORARY TABLE IF EXISTS tmpJoin;
  CREATE TEMPORARY TABLE tmpJoin ENGINE=MEMORY SELECT StudentId, JoinDate, BatchId FROM tmpStudentsOnRolls WHERE JoinDate IS NOT NULL;
  SELECT j.StudentId, h.SubjectId, COUNT(DISTINCT h.DOA, h.Period) HeldCount FROM tmpJoin j
    JOIN tmpHeldPeriods h ON h.DOA >= j.JoinDate AND (h.BatchId = 0 OR h.BatchId = j.BatchId)
    WHERE h.SubjectId IS NOT NULL AND (p_SubjectId IS NULL OR h.SubjectId = p_SubjectId) GROUP BY j.StudentId, h.SubjectId;
  SELECT st.StudentId, st.RollNo, st.StudentName, st.BatchId, st.JoinDate joindate, IFNULL(s.HostelId, 0) hostelid,
      IF(s.HostelId IS NULL, '-', CONCAT('Hostel-', s.HostelId)) hostelname, IFNULL(NULLIF(s.RoomNo, ''), '-') roomno,
      IF(r.StudentType = 'L', 1, 0) studenttype, NULL ElectiveId, s.MobileNo, s.FatherMobileNo
    FROM tmpStudentsOnRolls st JOIN tblStudents s ON s.StudentId = st.StudentId JOIN tblRollNumbers r ON r.StudentId = st.StudentId ORDER BY st.RollNo;
  SELECT st.StudentId, h.SubjectId, COUNT(DISTINCT m.DOA, m.Period) AttendCount FROM tmpAttendanceMarks m JOIN tmpStudentsOnRolls st ON st.RollNo = m.RollNo
    JOIN tmpHeldPeriods h ON h.DOA = m.DOA AND h.Period = m.Period AND (h.BatchId = 0 OR h.BatchId = st.BatchId)
    WHERE m.Status = 'P' AND h.SubjectId IS NOT NULL AND (p_SubjectId IS NULL OR h.SubjectId = p_SubjectId) AND (st.JoinDate IS NULL OR m.DOA >= st.JoinDate)
    GROUP BY st.StudentId, h.SubjectId;
  SELECT DISTINCT BatchId FROM tmpStudentsOnRolls ORDER BY BatchId;
  SELECT StudentId studentid, SubjectId electiveid FROM tblsubstitutesubjects WHERE FALSE;
  SELECT x.StudentId studentid, x.SubjectId regulationsubject, x.SubstituteSubjectId substitutesubject FROM tblsubstitutesubjects x
    JOIN tblRollNumbers r ON r.StudentId = x.StudentId WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (v_Student IS NULL OR x.StudentId = v_Student);
  DROP TEMPORARY TABLE IF EXISTS tmpJoin;
END//
-- a student's attendance day by day: a row a day and period held for him, with the subject and his mark (P/A, - not marked)
DROP PROCEDURE IF EXISTS uspgetstudentdaywiseattendance//
CREATE PROCEDURE uspgetstudentdaywiseattendance(IN p_rollno VARCHAR(15))
BEGIN
  DECLARE v_Id, v_C, v_B, v_S, v_Sec INT;
  SELECT StudentId, CId, BranchId, SemesterId, SectionId INTO v_Id, v_C, v_B, v_S, v_Sec FROM tblRollNumbers WHERE RollNo = p_rollno;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  CALL uspLoadClassAttendance(v_C, v_B, v_S, v_Sec, NULL, NULL);
  DELETE FROM tmpStudentsOnRolls WHERE StudentId <> v_Id;
  DROP TEMPORARY TABLE IF EXISTS tmpStudentPeriodMarks;
  CREATE TEMPORARY TABLE tmpStudentPeriodMarks ENGINE=MEMORY SELECT DOA, Period, Status FROM tmpAttendanceMarks WHERE RollNo = p_rollno;
  SELECT DATE_FORMAT(h.DOA, '%d-%b-%Y') DOAttendance, DAYNAME(h.DOA) DayName, h.Period, h.SubjectId, IFNULL(s.ShortForm, h.Val) Subject, IFNULL(m.Status, '-') Status
    FROM tmpHeldPeriods h JOIN tmpStudentsOnRolls st ON h.BatchId = 0 OR h.BatchId = st.BatchId LEFT JOIN tblSubjects s ON s.SubjectId = h.SubjectId
    LEFT JOIN tmpStudentPeriodMarks m ON m.DOA = h.DOA AND m.Period = h.Period
    ORDER BY h.DOA, h.Period;
  SELECT COUNT(*) Held, SUM(IFNULL(m.Status, '') = 'P') Attended FROM tmpHeldPeriods h JOIN tmpStudentsOnRolls st ON h.BatchId = 0 OR h.BatchId = st.BatchId
    LEFT JOIN tmpStudentPeriodMarks m ON m.DOA = h.DOA AND m.Period = h.Period;
  DROP TEMPORARY TABLE tmpStudentPeriodMarks;
END//
-- each student's attendance in all subjects of his class
DROP PROCEDURE IF EXISTS uspshowstudenttotalattendance//
CREATE PROCEDURE uspshowstudenttotalattendance(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_sectionid INT)
BEGIN
  CALL uspLoadClassAttendance(p_courseid, p_branchid, p_semesterid, p_sectionid, NULL, NULL);
  DROP TEMPORARY TABLE IF EXISTS tmpTot;
  CREATE TEMPORARY TABLE tmpTot ENGINE=MEMORY SELECT st.StudentId, COUNT(DISTINCT h.DOA, h.Period) Held FROM tmpStudentsOnRolls st
    JOIN tmpHeldPeriods h ON h.SubjectId IS NOT NULL AND (h.BatchId = 0 OR h.BatchId = st.BatchId) AND (st.JoinDate IS NULL OR h.DOA >= st.JoinDate) GROUP BY st.StudentId;
  SELECT st.StudentId, st.RollNo, st.StudentName, IFNULL(t.Held, 0) Held, IFNULL(a.Attended, 0) Attended,
      ROUND(IF(IFNULL(t.Held, 0) = 0, 0, IFNULL(a.Attended, 0) * 100 / t.Held), 2) Percentage
    FROM tmpStudentsOnRolls st LEFT JOIN tmpTot t ON t.StudentId = st.StudentId
    LEFT JOIN (SELECT m.RollNo, COUNT(DISTINCT m.DOA, m.Period) Attended FROM tmpAttendanceMarks m WHERE m.Status = 'P' GROUP BY m.RollNo) a ON a.RollNo = st.RollNo
    ORDER BY st.RollNo;
  DROP TEMPORARY TABLE tmpTot;
END//
-- the sections to report on (temporary tmpReportSections): the one given, or every section of the branch's semester that has students
DROP PROCEDURE IF EXISTS uspSections//
CREATE PROCEDURE uspSections(IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpReportSections;
  CREATE TEMPORARY TABLE tmpReportSections (SectionId INT PRIMARY KEY) ENGINE=MEMORY;
  IF IFNULL(p_Section, 0) > 0 THEN INSERT INTO tmpReportSections VALUES (p_Section);
  ELSE INSERT INTO tmpReportSections SELECT DISTINCT SectionId FROM tblRollNumbers WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId;
  END IF;
END//
-- a class's students absent on a date (in a period, or in any period held): their absent periods; OnlyHostel H/Y hostellers, D/N day scholars
DROP PROCEDURE IF EXISTS uspGetAbsentiesReport//
CREATE PROCEDURE uspGetAbsentiesReport(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_PeriodId INT, IN p_Date VARCHAR(12),
  IN p_OnlyHostel VARCHAR(1))
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_Date);
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_Sec INT;
  DECLARE c CURSOR FOR SELECT SectionId FROM tmpReportSections ORDER BY SectionId;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  CALL uspSections(p_BranchId, p_SemesterId, p_Section);
  DROP TEMPORARY TABLE IF EXISTS tmpSectionAbsentees;
  CREATE TEMPORARY TABLE tmpSectionAbsentees (StudentId INT, SectionId INT, Periods VARCHAR(100), NoOfPeriods INT) ENGINE=MEMORY;
  OPEN c;
  l: LOOP
    FETCH c INTO v_Sec;
    IF v_Done = 1 THEN LEAVE l; END IF;
    CALL uspLoadClassAttendance(p_CourseId, p_BranchId, p_SemesterId, v_Sec, v_D, v_D);
    DROP TEMPORARY TABLE IF EXISTS tmpPeriodMarks;
    CREATE TEMPORARY TABLE tmpPeriodMarks ENGINE=MEMORY SELECT RollNo, Period, Status FROM tmpAttendanceMarks;
    INSERT INTO tmpSectionAbsentees
      SELECT st.StudentId, v_Sec, GROUP_CONCAT(DISTINCT h.Period ORDER BY h.Period), COUNT(DISTINCT h.Period) FROM tmpStudentsOnRolls st
        JOIN tmpHeldPeriods h ON (h.BatchId = 0 OR h.BatchId = st.BatchId) AND (IFNULL(p_PeriodId, 0) = 0 OR h.Period = p_PeriodId)
        LEFT JOIN tmpPeriodMarks m ON m.RollNo = st.RollNo AND m.Period = h.Period
        WHERE IFNULL(m.Status, 'A') = 'A' GROUP BY st.StudentId;
  END LOOP;
  CLOSE c;
  SELECT r.StudentId, r.RollNo, r.StudentName, sc.SectionName Section, a.Periods AbsentPeriods, a.NoOfPeriods, s.MobileNo, s.FatherMobileNo,
      IFNULL(s.HostelId, 0) HostelId, IFNULL(NULLIF(s.RoomNo, ''), '-') RoomNo
    FROM tmpSectionAbsentees a JOIN tblRollNumbers r ON r.StudentId = a.StudentId JOIN tblStudents s ON s.StudentId = a.StudentId LEFT JOIN tblSections sc ON sc.SectionId = a.SectionId
    WHERE IFNULL(p_OnlyHostel, '') = '' OR (p_OnlyHostel IN ('H', 'Y') AND s.HostelId IS NOT NULL) OR (p_OnlyHostel IN ('D', 'N') AND s.HostelId IS NULL)
    ORDER BY a.SectionId, r.RollNo;
  DROP TEMPORARY TABLE IF EXISTS tmpSectionAbsentees, tmpPeriodMarks;
END//
-- students absent the whole of each of the last NoOfDays days attendance was held up to a date (DateBefore, or fdate)
DROP PROCEDURE IF EXISTS uspGetConsequentNoOfDaysAbsentiesStudents//
CREATE PROCEDURE uspGetConsequentNoOfDaysAbsentiesStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_NoOfDays INT,
  IN p_DateBefore VARCHAR(12), IN p_fdate VARCHAR(12), IN p_OnlyHostel VARCHAR(1))
BEGIN
  DECLARE v_D DATE DEFAULT IFNULL(fnToDate(p_DateBefore), fnToDate(p_fdate));
  DECLARE v_N INT DEFAULT GREATEST(IFNULL(p_NoOfDays, 1), 1);
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_Sec INT;
  DECLARE c CURSOR FOR SELECT SectionId FROM tmpReportSections ORDER BY SectionId;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  IF p_SemesterId IS NULL THEN SELECT MIN(SemesterId) INTO p_SemesterId FROM tblRollNumbers WHERE BranchId = p_BranchId; END IF;
  CALL uspSections(p_BranchId, p_SemesterId, p_Section);
  DROP TEMPORARY TABLE IF EXISTS tmpSectionAbsentees;
  CREATE TEMPORARY TABLE tmpSectionAbsentees (StudentId INT, SectionId INT, FromDate DATE, ToDate DATE) ENGINE=MEMORY;
  OPEN c;
  l: LOOP
    FETCH c INTO v_Sec;
    IF v_Done = 1 THEN LEAVE l; END IF;
    CALL uspLoadClassAttendance(p_CourseId, p_BranchId, p_SemesterId, v_Sec, DATE_SUB(v_D, INTERVAL 120 DAY), v_D);
    DROP TEMPORARY TABLE IF EXISTS tmpAttendanceDays, tmpPresent;
    CREATE TEMPORARY TABLE tmpAttendanceDays ENGINE=MEMORY SELECT DISTINCT DOA FROM tmpHeldPeriods ORDER BY DOA DESC LIMIT v_N;
    SELECT COUNT(*), MIN(DOA), MAX(DOA) INTO @daysCount, @daysFrom, @daysTo FROM tmpAttendanceDays;
    CREATE TEMPORARY TABLE tmpPresent ENGINE=MEMORY SELECT DISTINCT RollNo FROM tmpAttendanceMarks WHERE Status = 'P' AND DOA >= @daysFrom;
    IF @daysCount = v_N THEN
      INSERT INTO tmpSectionAbsentees SELECT st.StudentId, v_Sec, @daysFrom, @daysTo FROM tmpStudentsOnRolls st
        WHERE NOT EXISTS (SELECT 1 FROM tmpPresent p WHERE p.RollNo = st.RollNo) AND (st.JoinDate IS NULL OR st.JoinDate <= @daysFrom);
    END IF;
  END LOOP;
  CLOSE c;
  SELECT r.StudentId, r.RollNo, r.StudentName, sc.SectionName Section, DATE_FORMAT(a.FromDate, '%d-%b-%Y') FromDate, DATE_FORMAT(a.ToDate, '%d-%b-%Y') ToDate,
      v_N NoOfDays, s.MobileNo, s.FatherMobileNo, IFNULL(s.HostelId, 0) HostelId
    FROM tmpSectionAbsentees a JOIN tblRollNumbers r ON r.StudentId = a.StudentId JOIN tblStudents s ON s.StudentId = a.StudentId LEFT JOIN tblSections sc ON sc.SectionId = a.SectionId
    WHERE IFNULL(p_OnlyHostel, '') = '' OR (p_OnlyHostel IN ('H', 'Y') AND s.HostelId IS NOT NULL) OR (p_OnlyHostel IN ('D', 'N') AND s.HostelId IS NULL)
    ORDER BY a.SectionId, r.RollNo;
  DROP TEMPORARY TABLE IF EXISTS tmpSectionAbsentees, tmpAttendanceDays, tmpPresent;
END//
-- a course's classes day by day between two dates: strength, students present in at least one period, absent the whole day, and the percentage
DROP PROCEDURE IF EXISTS uspgetdailyattendance//
CREATE PROCEDURE uspgetdailyattendance(IN p_courseid INT, IN p_branchid INT, IN p_semesterid INT, IN p_fromdate VARCHAR(11), IN p_todate VARCHAR(11))
BEGIN
  DECLARE v_From DATE DEFAULT fnToDate(p_fromdate);
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_todate), fnToDate(p_fromdate));
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_C, v_B, v_S, v_Sec INT;
  DECLARE c CURSOR FOR SELECT DISTINCT r.CId, r.BranchId, r.SemesterId, r.SectionId FROM tblRollNumbers r
    WHERE (p_courseid IS NULL OR r.CId = p_courseid) AND (p_branchid IS NULL OR r.BranchId = p_branchid) AND (p_semesterid IS NULL OR r.SemesterId = p_semesterid)
    ORDER BY r.BranchId, r.SemesterId, r.SectionId;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  IF v_From IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid from date'; END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpDaily;
  CREATE TEMPORARY TABLE tmpDaily (DOA DATE, BranchId INT, SemesterId INT, SectionId INT, Strength INT, Present INT) ENGINE=MEMORY;
  OPEN c;
  l: LOOP
    FETCH c INTO v_C, v_B, v_S, v_Sec;
    IF v_Done = 1 THEN LEAVE l; END IF;
    IF EXISTS (SELECT 1 FROM tblClassTables WHERE BranchId = v_B AND SemesterId = v_S AND SectionId = v_Sec AND HasAttendance = 1) THEN
      CALL uspLoadClassAttendance(v_C, v_B, v_S, v_Sec, v_From, v_To);
      DROP TEMPORARY TABLE IF EXISTS tmpAttendanceDays;
      CREATE TEMPORARY TABLE tmpAttendanceDays ENGINE=MEMORY SELECT DOA, COUNT(DISTINCT RollNo) Present FROM tmpAttendanceMarks WHERE Status = 'P' GROUP BY DOA;
      INSERT INTO tmpDaily SELECT h.DOA, v_B, v_S, v_Sec, (SELECT COUNT(*) FROM tmpStudentsOnRolls), IFNULL(MAX(d.Present), 0)
        FROM tmpHeldPeriods h LEFT JOIN tmpAttendanceDays d ON d.DOA = h.DOA GROUP BY h.DOA;
    END IF;
  END LOOP;
  CLOSE c;
  SELECT DATE_FORMAT(d.DOA, '%d-%b-%Y') DOAttendance, d.BranchId, b.ShortName Branch, d.SemesterId, sm.SemesterName Semester, sc.SectionName Section,
      d.Strength, d.Present, d.Strength - d.Present Absent, ROUND(IF(d.Strength = 0, 0, d.Present * 100 / d.Strength), 2) Percentage
    FROM tmpDaily d JOIN tblBranches b ON b.BranchId = d.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = d.SemesterId LEFT JOIN tblSections sc ON sc.SectionId = d.SectionId
    ORDER BY d.DOA, b.ShortName, d.SemesterId, d.SectionId;
  SELECT d.BranchId, b.ShortName Branch, d.SemesterId, d.SectionId, COUNT(*) NoOfDays, ROUND(AVG(IF(d.Strength = 0, 0, d.Present * 100 / d.Strength)), 2) AveragePercentage
    FROM tmpDaily d JOIN tblBranches b ON b.BranchId = d.BranchId GROUP BY d.BranchId, b.ShortName, d.SemesterId, d.SectionId ORDER BY b.ShortName, d.SemesterId, d.SectionId;
  DROP TEMPORARY TABLE IF EXISTS tmpDaily, tmpAttendanceDays;
END//
-- the periods of a day's time tables whose attendance is not posted, with the faculty who take them (a department, course, class or period;
-- each not given: all); then a row a faculty with how many
DROP PROCEDURE IF EXISTS uspGetAttendanceNotPostedFaculty//
CREATE PROCEDURE uspGetAttendanceNotPostedFaculty(IN p_ReportDate DATETIME, IN p_DepartmentId INT, IN p_courseid INT, IN p_reporttype CHAR(1), IN p_periodid INT,
  IN p_branchid INT, IN p_semesterid INT, IN p_section INT)
BEGIN
  DECLARE v_D DATE DEFAULT DATE(p_ReportDate);
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_C, v_B, v_S, v_Sec, v_Id INT;
  DECLARE v_T VARCHAR(50);
  DECLARE c CURSOR FOR SELECT DISTINCT t.CourseId, t.BranchId, t.SemesterId, t.SectionId FROM tblTimeTable t
    WHERE (p_courseid IS NULL OR t.CourseId = p_courseid) AND (p_branchid IS NULL OR t.BranchId = p_branchid)
      AND (p_semesterid IS NULL OR t.SemesterId = p_semesterid) AND (p_section IS NULL OR t.SectionId = p_section);
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  IF v_D IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  DROP TEMPORARY TABLE IF EXISTS tmpSlots, tmpPosted;
  CREATE TEMPORARY TABLE tmpSlots (BranchId INT, SemesterId INT, SectionId INT, Period INT, SubjectId INT) ENGINE=MEMORY;
  CREATE TEMPORARY TABLE tmpPosted (BranchId INT, SemesterId INT, SectionId INT, Period INT) ENGINE=MEMORY;
  OPEN c;
  l: LOOP
    FETCH c INTO v_C, v_B, v_S, v_Sec;
    IF v_Done = 1 THEN LEAVE l; END IF;
    SET v_Id = ufnTimeTableId(v_B, v_S, v_Sec, v_D);
    INSERT INTO tmpSlots SELECT v_B, v_S, v_Sec, d.Period, d.SubjectId FROM tblTimeTableDetails d
      WHERE d.SelectionId = v_Id AND d.DayId = WEEKDAY(v_D) + 1 AND (IFNULL(p_periodid, 0) = 0 OR d.Period = p_periodid);
    CALL uspEnsureClassTable(v_C, v_B, v_S, v_Sec, v_T);
    CALL uspSlots(v_T, v_D, v_D, v_B, v_S, v_Sec);
    INSERT INTO tmpPosted SELECT DISTINCT v_B, v_S, v_Sec, Period FROM tmpHeldPeriods;
  END LOOP;
  CLOSE c;
  DROP TEMPORARY TABLE IF EXISTS tmpUnpostedPeriods;
  CREATE TEMPORARY TABLE tmpUnpostedPeriods ENGINE=MEMORY
    SELECT DISTINCT x.BranchId, x.SemesterId, x.SectionId, x.Period, x.SubjectId, f.EmployeeId FROM tmpSlots x
      JOIN tblFacultyAssignments f ON f.SubjectId = x.SubjectId AND f.SectionName = x.SectionId
      JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
    WHERE (IFNULL(p_DepartmentId, 0) = 0 OR e.DepartmentId = p_DepartmentId)
      AND NOT EXISTS (SELECT 1 FROM tmpPosted p WHERE p.BranchId = x.BranchId AND p.SemesterId = x.SemesterId AND p.SectionId = x.SectionId AND p.Period = x.Period);
  SELECT d.EmployeeId, e.EmployeeCode, e.EmployeeName, e.CellPhone, dp.DepartmentName, b.ShortName Branch, sm.SemesterName Semester, sc.SectionName Section,
      d.Period, s.ShortForm Subject, s.SubjectName, DATE_FORMAT(v_D, '%d-%b-%Y') ReportDate
    FROM tmpUnpostedPeriods d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId LEFT JOIN tblDepartments dp ON dp.DepartmentId = e.DepartmentId
    JOIN tblBranches b ON b.BranchId = d.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = d.SemesterId LEFT JOIN tblSections sc ON sc.SectionId = d.SectionId
    JOIN tblSubjects s ON s.SubjectId = d.SubjectId
    ORDER BY e.EmployeeName, b.ShortName, d.SemesterId, d.SectionId, d.Period;
  SELECT d.EmployeeId, e.EmployeeName, dp.DepartmentName, COUNT(*) NoOfPeriods FROM tmpUnpostedPeriods d JOIN tblEmployees e ON e.EmployeeId = d.EmployeeId
    LEFT JOIN tblDepartments dp ON dp.DepartmentId = e.DepartmentId GROUP BY d.EmployeeId, e.EmployeeName, dp.DepartmentName ORDER BY e.EmployeeName;
  DROP TEMPORARY TABLE IF EXISTS tmpSlots, tmpPosted, tmpUnpostedPeriods;
END//
DELIMITER ;
