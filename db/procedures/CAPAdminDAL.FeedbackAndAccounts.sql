DELIMITER //
-- the feedback windows of the semesters (comma list) are whole: from not after to, and a branch's terms do not overlap
DROP PROCEDURE IF EXISTS uspcheckfeedbacksetting//
CREATE PROCEDURE uspcheckfeedbacksetting(IN p_semesterids VARCHAR(50))
BEGIN
  IF EXISTS (SELECT 1 FROM tblFeedbackSettings WHERE FIND_IN_SET(SemesterId, REPLACE(p_semesterids, ' ', ''))
      AND (fnToDate(FromDate) IS NULL OR fnToDate(ToDate) IS NULL)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid feedback date';
  END IF;
  IF EXISTS (SELECT 1 FROM tblFeedbackSettings WHERE FIND_IN_SET(SemesterId, REPLACE(p_semesterids, ' ', '')) AND fnToDate(FromDate) > fnToDate(ToDate)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'From date must not be after to date';
  END IF;
  IF EXISTS (SELECT 1 FROM tblFeedbackSettings a JOIN tblFeedbackSettings b ON b.BranchId = a.BranchId AND b.SemesterId = a.SemesterId AND b.Term <> a.Term
      AND fnToDate(b.FromDate) <= fnToDate(a.ToDate) AND fnToDate(a.FromDate) <= fnToDate(b.ToDate) WHERE FIND_IN_SET(a.SemesterId, REPLACE(p_semesterids, ' ', ''))) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The feedback terms of a class overlap';
  END IF;
END//
-- a course's feedback windows; or a student's (roll number): those of his class, with Open 1 for the one running today
DROP PROCEDURE IF EXISTS uspGetFeedbackSettings//
CREATE PROCEDURE uspGetFeedbackSettings(IN p_courseid INT, IN p_rollno VARCHAR(15))
BEGIN
  IF p_rollno IS NOT NULL THEN
    SELECT f.BranchId, f.SemesterId, f.Term, DATE_FORMAT(fnToDate(f.FromDate), '%d-%b-%Y') FromDate, DATE_FORMAT(fnToDate(f.ToDate), '%d-%b-%Y') ToDate,
        IF(CURDATE() BETWEEN fnToDate(f.FromDate) AND fnToDate(f.ToDate), 1, 0) Open
      FROM tblFeedbackSettings f JOIN tblRollNumbers r ON r.BranchId = f.BranchId AND r.SemesterId = f.SemesterId WHERE r.RollNo = p_rollno ORDER BY f.Term;
  ELSE
    SELECT f.BranchId, b.ShortName Branch, f.SemesterId, sm.SemesterName Semester, f.Term, DATE_FORMAT(fnToDate(f.FromDate), '%d-%b-%Y') FromDate,
        DATE_FORMAT(fnToDate(f.ToDate), '%d-%b-%Y') ToDate
      FROM tblFeedbackSettings f JOIN tblBranches b ON b.BranchId = f.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = f.SemesterId
      WHERE p_courseid IS NULL OR b.CourseId = p_courseid ORDER BY b.ShortName, f.SemesterId, f.Term;
  END IF;
END//
-- the activities' feedback of a term (ExamId): a row an activity and grade, with how many students gave it
DROP PROCEDURE IF EXISTS uspGetGeneralFeedbackReport//
CREATE PROCEDURE uspGetGeneralFeedbackReport(IN p_ExamId INT)
BEGIN
  SELECT q.QuestionId, q.Question, g.GradeId, g.GradeDesc, g.GradePoints,
      (SELECT COUNT(*) FROM tblActivityFeedback a WHERE a.QuestionId = q.QuestionId AND a.GradeId = g.GradeId AND (IFNULL(p_ExamId, 0) = 0 OR a.TermId = p_ExamId)) NoOfStudents
    FROM tblFeedbackQuestions q CROSS JOIN tblGradeList g
    WHERE q.CategoryId = 2 AND (q.ActiveStatus = 1 OR EXISTS (SELECT 1 FROM tblActivityFeedback a WHERE a.QuestionId = q.QuestionId))
    ORDER BY q.QuestionId, g.GradePoints DESC;
END//
DROP PROCEDURE IF EXISTS uspGetFeedbackCategories//
CREATE PROCEDURE uspGetFeedbackCategories()
BEGIN
  SELECT CategoryId, CategoryName FROM tblFeedbackCategories ORDER BY CategoryId;
END//
-- a class's feedback in a term (ExamId, 0 all), as General's detailed and group feedback reports read it: the faculty and subjects with how many
-- posted (NoOfPosted), the faculty question categories, the faculty questions the class answered in the term (one asked later would count 0 for
-- all), and a row a faculty, subject and question with its points (NoOfPoints)
DROP PROCEDURE IF EXISTS uspGetClassFeedback//
CREATE PROCEDURE uspGetClassFeedback(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_ExamId INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmpFeedback;
  CREATE TEMPORARY TABLE tmpFeedback ENGINE=MEMORY
    SELECT m.SerialNo, m.EmployeeId, m.SubjectId FROM tblStudentFeedbackMaster m JOIN tblRollNumbers r ON r.RollNo = m.RollNo
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_SectionId, 0) = 0 OR IFNULL(m.SectionId, r.SectionId) = p_SectionId)
      AND (IFNULL(p_ExamId, 0) = 0 OR m.TermId = p_ExamId);
  DROP TEMPORARY TABLE IF EXISTS tmpQuestions;
  CREATE TEMPORARY TABLE tmpQuestions ENGINE=MEMORY
    SELECT QuestionId, Question, CategoryId FROM tblFeedbackQuestions WHERE CategoryId <> 2 AND QuestionId IN (SELECT f.QuestionId
      FROM tblStudentFeedback f JOIN tmpFeedback t ON t.SerialNo = f.SerialNo);
  SELECT t.EmployeeId, e.EmployeeName EmpName, t.SubjectId, s.SubjectName, s.ShortForm, d.DepartmentName Department, COUNT(*) NoOfPosted
    FROM tmpFeedback t JOIN tblEmployees e ON e.EmployeeId = t.EmployeeId LEFT JOIN tblSubjects s ON s.SubjectId = t.SubjectId
    LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    GROUP BY t.EmployeeId, t.SubjectId ORDER BY s.DisplayOrder, s.SubjectName, e.EmployeeName;
  SELECT c.CategoryId, c.CategoryName FROM tblFeedbackCategories c WHERE c.CategoryId IN (SELECT CategoryId FROM tmpQuestions) ORDER BY c.CategoryId;
  SELECT QuestionId, Question, CategoryId FROM tmpQuestions ORDER BY CategoryId, QuestionId;
  SELECT t.EmployeeId, t.SubjectId, f.QuestionId, SUM(g.GradePoints) NoOfPoints FROM tmpFeedback t JOIN tblStudentFeedback f ON f.SerialNo = t.SerialNo
    JOIN tblGradeList g ON g.GradeId = f.GradeId WHERE f.QuestionId IN (SELECT QuestionId FROM tmpQuestions)
    GROUP BY t.EmployeeId, t.SubjectId, f.QuestionId;
  DROP TEMPORARY TABLE tmpQuestions;
  DROP TEMPORARY TABLE tmpFeedback;
END//
-- the staff of a department with their feedback in a term (ExamId, 0 all): points scored against the most possible, as a percentage
DROP PROCEDURE IF EXISTS uspGetFeedbackByDept//
CREATE PROCEDURE uspGetFeedbackByDept(IN p_ExamId INT, IN p_DepartmentId INT)
BEGIN
  DECLARE v_Max INT;
  SELECT IFNULL(MAX(GradePoints), 1) INTO v_Max FROM tblGradeList;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, m.SubjectId, s.SubjectName, b.ShortName Branch, sm.SemesterName Semester,
      COUNT(DISTINCT m.SerialNo) NoOfStudents, SUM(g.GradePoints) PointsObtained, COUNT(*) * v_Max MaxPoints,
      ROUND(SUM(g.GradePoints) * 100 / (COUNT(*) * v_Max), 2) Percentage
    FROM tblEmployees e JOIN tblStudentFeedbackMaster m ON m.EmployeeId = e.EmployeeId JOIN tblStudentFeedback f ON f.SerialNo = m.SerialNo
    JOIN tblGradeList g ON g.GradeId = f.GradeId LEFT JOIN tblSubjects s ON s.SubjectId = m.SubjectId
    LEFT JOIN tblBranches b ON b.BranchId = s.BranchId LEFT JOIN tblSemesters sm ON sm.SemesterId = s.SemesterId
    WHERE e.DepartmentId = p_DepartmentId AND (IFNULL(p_ExamId, 0) = 0 OR m.TermId = p_ExamId)
    GROUP BY e.EmployeeId, m.SubjectId ORDER BY e.EmployeeName, s.SubjectName;
END//
-- the students of a class, and how many feedbacks each posted in a term (ExamId, 0 all)
DROP PROCEDURE IF EXISTS uspGetFeedbackStudentsList//
CREATE PROCEDURE uspGetFeedbackStudentsList(IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT, IN p_ExamId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName,
      (SELECT COUNT(*) FROM tblStudentFeedbackMaster m WHERE m.RollNo = r.RollNo AND (IFNULL(p_ExamId, 0) = 0 OR m.TermId = p_ExamId)) NoOfPosted,
      IF(EXISTS (SELECT 1 FROM tblStudentFeedbackMaster m WHERE m.RollNo = r.RollNo AND (IFNULL(p_ExamId, 0) = 0 OR m.TermId = p_ExamId)), 'Posted', 'Not Posted') Status
    FROM tblRollNumbers r WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_SectionId, 0) = 0 OR r.SectionId = p_SectionId)
    ORDER BY r.RollNo;
END//
-- a caste (no ParentId or 0) or a sub-caste of ParentId; a new one when CasteId is not given
DROP PROCEDURE IF EXISTS uspInsertUpdateCaste//
CREATE PROCEDURE uspInsertUpdateCaste(IN p_CasteId INT, IN p_CasteName VARCHAR(50), IN p_ParentId INT)
BEGIN
  IF IFNULL(p_ParentId, 0) > 0 AND NOT EXISTS (SELECT 1 FROM tblCastes WHERE CasteId = p_ParentId AND ParentId = 0) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1452, MESSAGE_TEXT = 'No such caste';
  END IF;
  IF p_CasteId IS NULL THEN
    INSERT INTO tblCastes (CasteName, ParentId) VALUES (p_CasteName, IFNULL(p_ParentId, 0));
  ELSE
    UPDATE tblCastes SET CasteName = p_CasteName, ParentId = IFNULL(p_ParentId, ParentId) WHERE CasteId = p_CasteId;
  END IF;
END//
-- a caste with sub-castes, students or staff is kept
DROP PROCEDURE IF EXISTS uspDeleteCaste//
CREATE PROCEDURE uspDeleteCaste(IN p_CasteId INT)
BEGIN
  IF EXISTS (SELECT 1 FROM tblCastes WHERE ParentId = p_CasteId) OR EXISTS (SELECT 1 FROM tblStudents WHERE CasteId = p_CasteId)
      OR EXISTS (SELECT 1 FROM tblEmployees WHERE CasteId = p_CasteId) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: a foreign key constraint fails';
  END IF;
  DELETE FROM tblCastes WHERE CasteId = p_CasteId;
END//
-- no ParentId: the castes; a ParentId: its sub-castes
DROP PROCEDURE IF EXISTS uspGetCastes//
CREATE PROCEDURE uspGetCastes(IN p_ParentId INT)
BEGIN
  SELECT CasteId, CasteName, ParentId FROM tblCastes WHERE ParentId = IFNULL(p_ParentId, 0) ORDER BY CasteName;
END//
-- students of a class owing a fee type (0 all) whose due date has passed; SeatType a seat type id, A or 0 all
DROP PROCEDURE IF EXISTS uspGetFeeDefaultersNew//
CREATE PROCEDURE uspGetFeeDefaultersNew(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_SeatType CHAR(1), IN p_FeeTypeId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, sc.SectionName Section, st.SeatType, h.RevenueName FeeName, y.YearName, d.Amount, d.AmountPaid,
      d.Amount - d.AmountPaid Balance, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate, IFNULL(s.MobileNo, s.FatherMobileNo) MobileNo
    FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblStudents s ON s.StudentId = d.StudentId
    JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId LEFT JOIN tblYears y ON y.YearId = d.YearId
    LEFT JOIN tblSections sc ON sc.SectionId = r.SectionId LEFT JOIN tblSeatTypes st ON st.SeatTypeId = s.SeatType
    WHERE r.CId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
      AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section)
      AND (IFNULL(p_SeatType, 'A') IN ('A', '0') OR s.SeatType = p_SeatType)
      AND (IFNULL(p_FeeTypeId, 0) = 0 OR d.FeeTypeId = p_FeeTypeId OR d.RevenueId = (SELECT RevenueId FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId))
      AND d.Amount - d.AmountPaid > 0 AND IFNULL(d.DueDate, CURDATE()) <= CURDATE()
    ORDER BY r.RollNo, d.YearId, h.RevenueName;
  SELECT COUNT(DISTINCT r.StudentId) NoOfStudents, IFNULL(SUM(d.Amount - d.AmountPaid), 0) TotalBalance
    FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblStudents s ON s.StudentId = d.StudentId
    WHERE r.CId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId)
      AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section)
      AND (IFNULL(p_SeatType, 'A') IN ('A', '0') OR s.SeatType = p_SeatType)
      AND (IFNULL(p_FeeTypeId, 0) = 0 OR d.FeeTypeId = p_FeeTypeId OR d.RevenueId = (SELECT RevenueId FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId))
      AND d.Amount - d.AmountPaid > 0 AND IFNULL(d.DueDate, CURDATE()) <= CURDATE();
END//
-- to enter a class's dues of an earlier year (YearId): the students, the course's fee types of that year, and the dues they have for it
DROP PROCEDURE IF EXISTS uspGetPreviousFeeDues//
CREATE PROCEDURE uspGetPreviousFeeDues(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_Section INT, IN p_YearId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName FROM tblRollNumbers r
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section) ORDER BY r.RollNo;
  SELECT MIN(f.FeeTypeId) FeeTypeId, f.RevenueId, h.RevenueName FeeName FROM tblFeeTypes f JOIN tblRevenueHeads h ON h.RevenueId = f.RevenueId
    WHERE f.CourseId = p_CourseId AND f.YearId IN (0, p_YearId) GROUP BY f.RevenueId, h.RevenueName ORDER BY MIN(h.DisplayOrder), h.RevenueName;
  SELECT d.StudentId, d.FeeTypeId, d.RevenueId, d.Amount, d.AmountPaid FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (IFNULL(p_Section, 0) = 0 OR r.SectionId = p_Section) AND d.YearId = p_YearId
      AND d.IsDetainedYearFee = 0;
END//
-- the dues entered in tblFeeDues become the students' dues of that year (a due already there takes the new amount)
DROP PROCEDURE IF EXISTS uspSavePreviousDues//
CREATE PROCEDURE uspSavePreviousDues(IN p_DueYear INT)
BEGIN
  INSERT INTO tblFeesDues (StudentId, RollNo, FeeTypeId, RevenueId, YearId, Amount, ActualAmount, BalanceAmount)
    SELECT d.StudentId, r.RollNo, d.FeeTypeId, f.RevenueId, d.DuesYear, d.Amount, d.ActualAmount, d.Amount
    FROM tblFeeDues d JOIN tblFeeTypes f ON f.FeeTypeId = d.FeeTypeId LEFT JOIN tblRollNumbers r ON r.StudentId = d.StudentId
    WHERE d.DuesYear = p_DueYear
  ON DUPLICATE KEY UPDATE Amount = VALUES(Amount), ActualAmount = VALUES(ActualAmount), BalanceAmount = VALUES(Amount) - AmountPaid;
END//
-- a day's fee receipts by fee head
DROP PROCEDURE IF EXISTS uspGetAggregateReceipts//
CREATE PROCEDURE uspGetAggregateReceipts(IN p_ReceiptDate VARCHAR(11))
BEGIN
  SELECT d.RevenueId, h.RevenueName FeeName, COUNT(DISTINCT p.SlNo) NoOfReceipts, SUM(d.Amount) Amount, SUM(d.FineAmount) FineAmount,
      SUM(d.Amount + d.FineAmount) TotalAmount
    FROM tblFeesPayments p JOIN tblFeesPaymentDetails d ON d.SlNo = p.SlNo JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    WHERE p.DOP = fnToDate(p_ReceiptDate) GROUP BY d.RevenueId, h.RevenueName ORDER BY MIN(h.DisplayOrder), h.RevenueName;
END//
-- a day's fee receipts: the receipts, the fee heads paid that day, and a row a receipt and head
DROP PROCEDURE IF EXISTS uspGetDayFeeparticulars//
CREATE PROCEDURE uspGetDayFeeparticulars(IN p_ReceiptDate VARCHAR(11))
BEGIN
  DECLARE v_D DATE DEFAULT fnToDate(p_ReceiptDate);
  SELECT p.SlNo, p.ReceiptNo, p.RollNo, r.StudentName, b.ShortName Branch, p.PayMethod, SUM(d.Amount + d.FineAmount) Amount
    FROM tblFeesPayments p JOIN tblFeesPaymentDetails d ON d.SlNo = p.SlNo LEFT JOIN tblRollNumbers r ON r.StudentId = p.StudentId
    LEFT JOIN tblBranches b ON b.BranchId = r.BranchId
    WHERE p.DOP = v_D GROUP BY p.SlNo ORDER BY p.SlNo;
  SELECT DISTINCT d.RevenueId, h.RevenueName FeeName FROM tblFeesPayments p JOIN tblFeesPaymentDetails d ON d.SlNo = p.SlNo
    JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId WHERE p.DOP = v_D ORDER BY h.RevenueName;
  SELECT p.SlNo, p.ReceiptNo, d.RevenueId, SUM(d.Amount + d.FineAmount) Amount FROM tblFeesPayments p JOIN tblFeesPaymentDetails d ON d.SlNo = p.SlNo
    WHERE p.DOP = v_D GROUP BY p.SlNo, p.ReceiptNo, d.RevenueId;
END//
-- fee receipts by number and/or date range (FromDate alone: that day): the receipts (ReceivedFrom: the roll number), the student of the first,
-- its fee lines; dueamount: what that student still owes (General.ReceiptOnWhitePaper)
DROP PROCEDURE IF EXISTS uspSearchReceipts//
CREATE PROCEDURE uspSearchReceipts(IN p_ReceiptNo VARCHAR(20), IN p_FromDate DATETIME, IN p_ToDate DATETIME, INOUT p_dueamount DOUBLE)
BEGIN
  DECLARE v_SlNo INT; DECLARE v_Student INT;
  DROP TEMPORARY TABLE IF EXISTS tmpFeeReceipts;
  CREATE TEMPORARY TABLE tmpFeeReceipts ENGINE=MEMORY SELECT SlNo FROM tblFeesPayments
    WHERE (p_ReceiptNo IS NULL OR ReceiptNo = p_ReceiptNo) AND (p_FromDate IS NULL OR DOP BETWEEN DATE(p_FromDate) AND DATE(IFNULL(p_ToDate, p_FromDate)));
  SELECT MIN(SlNo) INTO v_SlNo FROM tmpFeeReceipts;
  SELECT StudentId INTO v_Student FROM tblFeesPayments WHERE SlNo = v_SlNo;
  SELECT p.SlNo, p.ReceiptNo, DATE_FORMAT(p.DOP, '%d-%b-%Y') ReceiptDate, p.RollNo ReceivedFrom, p.StudentId, p.PayMethod, IFNULL(p.ReceiptRemarks, '') receiptremarks,
      (SELECT SUM(d.Amount + d.FineAmount) FROM tblFeesPaymentDetails d WHERE d.SlNo = p.SlNo) Amount
    FROM tblFeesPayments p JOIN tmpFeeReceipts t ON t.SlNo = p.SlNo ORDER BY p.SlNo;
  -- a student off the rolls (detained) keeps the receipt's roll number and his last class
  SELECT s.StudentId, IFNULL(r.RollNo, (SELECT RollNo FROM tblFeesPayments WHERE SlNo = v_SlNo)) RollNo, IFNULL(r.StudentName, s.FullName) StudentName,
      sm.SemesterName, b.ShortName Branch, IFNULL(s.FatherName, '') ParentName, '-' routeno, '-' haltname
    FROM tblStudents s LEFT JOIN tblRollNumbers r ON r.StudentId = s.StudentId
    LEFT JOIN tblSemesters sm ON sm.SemesterId = COALESCE(r.SemesterId, (SELECT MAX(x.SemesterId) FROM tblDetainedStudents x WHERE x.StudentId = s.StudentId), s.SemesterId)
    LEFT JOIN tblBranches b ON b.BranchId = IFNULL(r.BranchId, s.BranchId) WHERE s.StudentId = v_Student;
  SELECT d.RevenueId, CONCAT(h.RevenueName, IF(y.YearName IS NULL, '', CONCAT(' (', y.YearName, ')'))) FeeName, d.Amount + d.FineAmount Amount,
      IFNULL(NULLIF(p.DDNo, ''), '-') DDNo, IFNULL(DATE_FORMAT(p.DDDate, '%d-%b-%Y'), '') DDDate, IFNULL(p.Branch, '') Branch, IFNULL(p.PayMethod, 'CA') PaymentMode
    FROM tblFeesPaymentDetails d JOIN tblFeesPayments p ON p.SlNo = d.SlNo JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    LEFT JOIN tblYears y ON y.YearId = d.YearId WHERE d.SlNo = v_SlNo ORDER BY h.DisplayOrder, h.RevenueName;
  SELECT IFNULL(SUM(Amount - AmountPaid), 0) INTO p_dueamount FROM tblFeesDues WHERE StudentId = v_Student AND Amount - AmountPaid > 0;
  DROP TEMPORARY TABLE tmpFeeReceipts;
END//
DROP PROCEDURE IF EXISTS uspGetMBAElectiveAreas//
CREATE PROCEDURE uspGetMBAElectiveAreas()
BEGIN
  SELECT ElectiveId, ElectiveArea FROM tblMBAElectiveAreas ORDER BY ElectiveId;
END//
DROP PROCEDURE IF EXISTS uspSaveMBASpecialization//
CREATE PROCEDURE uspSaveMBASpecialization(IN p_SerialNo INT, IN p_Specialization VARCHAR(75), IN p_ElectiveId INT, IN p_SequenceId INT)
BEGIN
  IF p_SerialNo IS NULL THEN
    INSERT INTO tblMBASpecializations (Specialization, ElectiveId, SequenceId) VALUES (p_Specialization, p_ElectiveId, IFNULL(p_SequenceId, 0));
  ELSE
    UPDATE tblMBASpecializations SET Specialization = p_Specialization, ElectiveId = p_ElectiveId, SequenceId = IFNULL(p_SequenceId, SequenceId) WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- an elective area's specialisations (0: every area's)
DROP PROCEDURE IF EXISTS uspGetMBASpecializations//
CREATE PROCEDURE uspGetMBASpecializations(IN p_ElectiveId INT)
BEGIN
  SELECT s.SerialNo, s.Specialization, s.ElectiveId, a.ElectiveArea, s.SequenceId FROM tblMBASpecializations s JOIN tblMBAElectiveAreas a ON a.ElectiveId = s.ElectiveId
    WHERE IFNULL(p_ElectiveId, 0) = 0 OR s.ElectiveId = p_ElectiveId ORDER BY s.ElectiveId, s.SequenceId, s.Specialization;
END//
DROP PROCEDURE IF EXISTS uspDeleteSpecialization//
CREATE PROCEDURE uspDeleteSpecialization(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblMBASpecializations WHERE SerialNo = p_SerialNo;
END//
-- a batch's students (of a branch), the elective areas offered to it in the semester, and the areas each student takes
DROP PROCEDURE IF EXISTS uspGetStudentsElectives//
CREATE PROCEDURE uspGetStudentsElectives(IN p_CourseId INT, IN p_Batch INT, IN p_BranchId INT, IN p_SemesterId INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, r.SectionId FROM tblRollNumbers r
    WHERE r.CId = p_CourseId AND r.Batch = p_Batch AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) ORDER BY r.RollNo;
  SELECT e.ElectiveId, a.ElectiveArea FROM tblMBABatchElectives e JOIN tblMBAElectiveAreas a ON a.ElectiveId = e.ElectiveId
    WHERE e.Batch = p_Batch AND (IFNULL(p_BranchId, 0) = 0 OR e.BranchId = p_BranchId) AND e.SemesterId = p_SemesterId ORDER BY e.ElectiveId;
  SELECT se.StudentId, se.ElectiveId, a.ElectiveArea FROM tblStudentElectives se JOIN tblRollNumbers r ON r.StudentId = se.StudentId
    JOIN tblMBAElectiveAreas a ON a.ElectiveId = se.ElectiveId
    WHERE r.CId = p_CourseId AND r.Batch = p_Batch AND (IFNULL(p_BranchId, 0) = 0 OR r.BranchId = p_BranchId) AND se.SemesterId = p_SemesterId;
END//
-- Accounts transactions. Receipts (TransType R): fee receipt lines (TransTableType F; FeeSerialNo the line's number in its receipt, RefId the student)
-- and account receipts (A; RefId the revenue head); expenditures (E; RefId the expenditure head); between two dates, of a roll number /
-- receiver, of a receipt or voucher number
DROP PROCEDURE IF EXISTS uspGetAccountTransactions//
CREATE PROCEDURE uspGetAccountTransactions(IN p_TransType CHAR(1), IN p_TransDate DATETIME, IN p_TransToDate DATETIME, IN p_RollNo VARCHAR(50), IN p_ReceiptNo VARCHAR(20))
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(DATE(p_TransDate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(DATE(p_TransToDate), IFNULL(DATE(p_TransDate), '2999-12-31'));
  SELECT * FROM (
    SELECT 'F' TransTableType, p.SlNo, p.StudentId RefId, ROW_NUMBER() OVER (PARTITION BY d.SlNo ORDER BY d.RevenueId, d.YearId) FeeSerialNo, p.ReceiptNo,
        p.DOP, p.RollNo, r.StudentName Name, h.RevenueName Particulars, d.Amount + d.FineAmount Amount, p.PayMethod, p.BankId, p.DDNo, p.Branch, p.DDDate,
        p.ReceiptRemarks Narration
      FROM tblFeesPayments p JOIN tblFeesPaymentDetails d ON d.SlNo = p.SlNo JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
      LEFT JOIN tblRollNumbers r ON r.StudentId = p.StudentId
      WHERE IFNULL(p_TransType, 'R') IN ('R', 'A', 'F') AND p.DOP BETWEEN v_From AND v_To AND (p_RollNo IS NULL OR p.RollNo = p_RollNo)
        AND (p_ReceiptNo IS NULL OR p.ReceiptNo = p_ReceiptNo)
    UNION ALL
    SELECT 'A', a.SlNo, a.RevenueId, NULL, a.ReceiptNo, a.DOP, a.ReceivedFrom, a.ReceivedFrom, h.RevenueName, a.Amount, a.PayMethod, a.BankId, a.DDNo, a.Branch,
        a.DDDate, a.Narration
      FROM tblAccReceipts a JOIN tblRevenueHeads h ON h.RevenueId = a.RevenueId
      WHERE IFNULL(p_TransType, 'R') IN ('R', 'A') AND a.DOP BETWEEN v_From AND v_To AND (p_RollNo IS NULL OR a.ReceivedFrom = p_RollNo)
        AND (p_ReceiptNo IS NULL OR a.ReceiptNo = p_ReceiptNo)
    UNION ALL
    SELECT 'E', e.SlNo, e.ExpenditureId, NULL, e.VoucherNo, e.DOP, e.PaidTo, e.PaidTo, IFNULL(x.ExpenditureName, CAST(e.ExpenditureId AS CHAR)), e.Amount, e.PayMethod,
        e.BankId, e.DDNo, e.Branch, e.DDDate, e.Narration
      FROM tblAccExpenditures e LEFT JOIN tblExpenditureHeads x ON x.ExpHeadId = e.ExpenditureId
      WHERE IFNULL(p_TransType, 'E') IN ('E', 'P', 'A') AND e.DOP BETWEEN v_From AND v_To AND (p_RollNo IS NULL OR e.PaidTo = p_RollNo)
        AND (p_ReceiptNo IS NULL OR e.VoucherNo = p_ReceiptNo)) t
  ORDER BY t.DOP, t.TransTableType, t.SlNo, t.FeeSerialNo;
END//
-- a fee receipt's line (its number in the receipt) and the due it paid (temporary values @lineRevenue, @lineYear, @lineAmount, @lineDue, @lineStudent)
DROP PROCEDURE IF EXISTS uspFeeLine//
CREATE PROCEDURE uspFeeLine(IN p_SlNo INT, IN p_Line INT)
BEGIN
  SET @lineRevenue = NULL, @lineYear = NULL, @lineAmount = NULL, @lineDue = NULL, @lineStudent = NULL;
  SELECT RevenueId, YearId, Amount, DueSlNo INTO @lineRevenue, @lineYear, @lineAmount, @lineDue FROM
    (SELECT RevenueId, YearId, Amount, DueSlNo, ROW_NUMBER() OVER (ORDER BY RevenueId, YearId) rn FROM tblFeesPaymentDetails WHERE SlNo = p_SlNo) x WHERE rn = p_Line;
  SELECT StudentId INTO @lineStudent FROM tblFeesPayments WHERE SlNo = p_SlNo;
END//
-- what a fee receipt line paid changes by p_Delta on the student's due
DROP PROCEDURE IF EXISTS uspApplyToDue//
CREATE PROCEDURE uspApplyToDue(IN p_Delta DOUBLE)
BEGIN
  -- MariaDB applies SET left to right: BalanceAmount reads the AmountPaid already raised
  UPDATE tblFeesDues SET AmountPaid = AmountPaid + p_Delta, BalanceAmount = Amount - AmountPaid
    WHERE IF(@lineDue IS NOT NULL, SlNo = @lineDue, StudentId = @lineStudent AND RevenueId = @lineRevenue AND YearId = @lineYear AND IsDetainedYearFee = 0);
END//
-- a receipt changed: a fee receipt (F: its date, payment, remarks, and the amount of line FeeSerialNo, the due following) or an account receipt (A)
DROP PROCEDURE IF EXISTS uspUpdateAccountReceipt//
CREATE PROCEDURE uspUpdateAccountReceipt(IN p_SlNo INT, IN p_Amount DOUBLE, IN p_TransDate VARCHAR(11), IN p_PayMethod VARCHAR(2), IN p_BankId INT, IN p_DDNo VARCHAR(20),
  IN p_Branch VARCHAR(50), IN p_DDDate VARCHAR(11), IN p_Narration VARCHAR(200), IN p_RefId INT, IN p_FeeSerialNo INT, IN p_TransTableType VARCHAR(2), IN p_UserId INT,
  IN p_updatereason VARCHAR(100))
BEGIN
  DECLARE v_Date DATE DEFAULT fnToDate(p_TransDate);
  DECLARE v_OldDate DATE; DECLARE v_Old DOUBLE; DECLARE v_No VARCHAR(20);
  IF v_Date IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  IF p_TransTableType = 'F' THEN
    SELECT DOP, ReceiptNo INTO v_OldDate, v_No FROM tblFeesPayments WHERE SlNo = p_SlNo;
    IF v_No IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such receipt'; END IF;
    UPDATE tblFeesPayments SET DOP = v_Date, PayMethod = p_PayMethod, BankId = NULLIF(p_BankId, 0), DDNo = p_DDNo, Branch = p_Branch, DDDate = fnToDate(p_DDDate),
        ReceiptRemarks = p_Narration WHERE SlNo = p_SlNo;
    IF p_FeeSerialNo IS NOT NULL THEN
      CALL uspFeeLine(p_SlNo, p_FeeSerialNo);
      IF @lineRevenue IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such fee in the receipt'; END IF;
      SET v_Old = @lineAmount;
      UPDATE tblFeesPaymentDetails SET Amount = p_Amount WHERE SlNo = p_SlNo AND RevenueId = @lineRevenue AND YearId = @lineYear;
      CALL uspApplyToDue(p_Amount - v_Old);
    END IF;
  ELSE
    SELECT Amount, DOP, ReceiptNo INTO v_Old, v_OldDate, v_No FROM tblAccReceipts WHERE SlNo = p_SlNo;
    IF v_OldDate IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such receipt'; END IF;
    UPDATE tblAccReceipts SET Amount = p_Amount, DOP = v_Date, PayMethod = p_PayMethod, BankId = NULLIF(p_BankId, 0), DDNo = p_DDNo, Branch = p_Branch,
        DDDate = fnToDate(p_DDDate), Narration = p_Narration, RevenueId = IFNULL(NULLIF(p_RefId, 0), RevenueId) WHERE SlNo = p_SlNo;
  END IF;
  INSERT INTO tblAccountsHistory (TransType, TransTableType, SlNo, RefNo, Action, OldAmount, NewAmount, OldDate, NewDate, Reason, UserId)
    VALUES ('R', IFNULL(p_TransTableType, 'A'), p_SlNo, v_No, 'U', v_Old, IF(v_Old IS NULL, NULL, p_Amount), v_OldDate, v_Date, p_updatereason, p_UserId);
END//
DROP PROCEDURE IF EXISTS uspUpdateAccountExpenditure//
CREATE PROCEDURE uspUpdateAccountExpenditure(IN p_SlNo INT, IN p_Amount INT, IN p_TransDate VARCHAR(11), IN p_PayMethod CHAR(2), IN p_BankId INT, IN p_DDNo VARCHAR(20),
  IN p_Branch VARCHAR(50), IN p_DDDate VARCHAR(11), IN p_Narration VARCHAR(200), IN p_TransTableType CHAR(1), IN p_RefId INT)
BEGIN
  DECLARE v_Date DATE DEFAULT fnToDate(p_TransDate);
  DECLARE v_OldDate DATE; DECLARE v_Old DOUBLE; DECLARE v_No VARCHAR(20);
  IF v_Date IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date'; END IF;
  SELECT Amount, DOP, VoucherNo INTO v_Old, v_OldDate, v_No FROM tblAccExpenditures WHERE SlNo = p_SlNo;
  IF v_OldDate IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such expenditure'; END IF;
  UPDATE tblAccExpenditures SET Amount = p_Amount, DOP = v_Date, PayMethod = p_PayMethod, BankId = NULLIF(p_BankId, 0), DDNo = p_DDNo, Branch = p_Branch,
      DDDate = fnToDate(p_DDDate), Narration = p_Narration, ExpenditureId = IFNULL(NULLIF(p_RefId, 0), ExpenditureId) WHERE SlNo = p_SlNo;
  INSERT INTO tblAccountsHistory (TransType, TransTableType, SlNo, RefNo, Action, OldAmount, NewAmount, OldDate, NewDate)
    VALUES ('E', IFNULL(p_TransTableType, 'E'), p_SlNo, v_No, 'U', v_Old, p_Amount, v_OldDate, v_Date);
END//
-- a receipt removed: a fee receipt's line (FeeSlNo; the receipt goes with its last line) or the whole fee receipt (F), the dues it paid
-- owed again; or an account receipt (A)
DROP PROCEDURE IF EXISTS uspDeleteAccountReceipt//
CREATE PROCEDURE uspDeleteAccountReceipt(IN p_SlNo INT, IN p_RefId INT, IN p_FeeSlNo INT, IN p_TransType VARCHAR(2), IN p_UserId INT, IN p_deletereason VARCHAR(100))
BEGIN
  DECLARE v_Old DOUBLE; DECLARE v_OldDate DATE; DECLARE v_No VARCHAR(20); DECLARE v_Lines INT;
  IF p_TransType = 'F' THEN
    SELECT DOP, ReceiptNo INTO v_OldDate, v_No FROM tblFeesPayments WHERE SlNo = p_SlNo;
    IF v_No IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such receipt'; END IF;
    SELECT COUNT(*), SUM(Amount + FineAmount) INTO v_Lines, v_Old FROM tblFeesPaymentDetails WHERE SlNo = p_SlNo;
    IF p_FeeSlNo IS NOT NULL THEN
      CALL uspFeeLine(p_SlNo, p_FeeSlNo);
      IF @lineRevenue IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such fee in the receipt'; END IF;
      SET v_Old = @lineAmount;
      CALL uspApplyToDue(-@lineAmount);
      DELETE FROM tblFeesPaymentDetails WHERE SlNo = p_SlNo AND RevenueId = @lineRevenue AND YearId = @lineYear;
      IF v_Lines = 1 THEN DELETE FROM tblFeesPayments WHERE SlNo = p_SlNo; END IF;
    ELSE
      WHILE v_Lines > 0 DO
        CALL uspFeeLine(p_SlNo, v_Lines);
        CALL uspApplyToDue(-@lineAmount);
        SET v_Lines = v_Lines - 1;
      END WHILE;
      DELETE FROM tblFeesPayments WHERE SlNo = p_SlNo;
    END IF;
  ELSE
    SELECT Amount, DOP, ReceiptNo INTO v_Old, v_OldDate, v_No FROM tblAccReceipts WHERE SlNo = p_SlNo;
    IF v_OldDate IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such receipt'; END IF;
    DELETE FROM tblAccReceipts WHERE SlNo = p_SlNo;
  END IF;
  INSERT INTO tblAccountsHistory (TransType, TransTableType, SlNo, RefNo, Action, OldAmount, OldDate, Reason, UserId)
    VALUES ('R', IFNULL(p_TransType, 'A'), p_SlNo, v_No, 'D', v_Old, v_OldDate, p_deletereason, p_UserId);
END//
DROP PROCEDURE IF EXISTS uspDeleteAccountExpenditure//
CREATE PROCEDURE uspDeleteAccountExpenditure(IN p_SlNo INT, IN p_RefId INT, IN p_TransType CHAR(1), IN p_UserId INT)
BEGIN
  DECLARE v_Old DOUBLE; DECLARE v_OldDate DATE; DECLARE v_No VARCHAR(20);
  SELECT Amount, DOP, VoucherNo INTO v_Old, v_OldDate, v_No FROM tblAccExpenditures WHERE SlNo = p_SlNo;
  IF v_OldDate IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such expenditure'; END IF;
  DELETE FROM tblAccExpenditures WHERE SlNo = p_SlNo;
  INSERT INTO tblAccountsHistory (TransType, TransTableType, SlNo, RefNo, Action, OldAmount, OldDate, UserId)
    VALUES ('E', IFNULL(p_TransType, 'E'), p_SlNo, v_No, 'D', v_Old, v_OldDate, p_UserId);
END//
-- the changes and removals made to receipts (R) or expenditures (E; A or not given: both) between two dates; IsByEmployee: first a row a user
DROP PROCEDURE IF EXISTS uspGetAccountsHistoryTracking//
CREATE PROCEDURE uspGetAccountsHistoryTracking(IN p_TransType CHAR(1), IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11), IN p_IsByEmployee TINYINT(1))
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(fnToDate(p_FromDate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(fnToDate(p_ToDate), '2999-12-31');
  IF IFNULL(p_IsByEmployee, 0) = 1 THEN
    SELECT h.UserId, IFNULL(e.EmployeeName, '-') EmployeeName, SUM(h.Action = 'U') NoOfChanges, SUM(h.Action = 'D') NoOfDeletions
      FROM tblAccountsHistory h LEFT JOIN tblEmployees e ON e.EmployeeId = h.UserId
      WHERE (IFNULL(p_TransType, 'A') = 'A' OR h.TransType = p_TransType) AND DATE(h.ActionDate) BETWEEN v_From AND v_To
      GROUP BY h.UserId, e.EmployeeName ORDER BY EmployeeName;
  END IF;
  SELECT h.SerialNo, h.TransType, h.TransTableType, h.SlNo, h.RefNo, IF(h.Action = 'U', 'Changed', 'Deleted') Action, h.OldAmount, h.NewAmount,
      DATE_FORMAT(h.OldDate, '%d-%b-%Y') OldDate, DATE_FORMAT(h.NewDate, '%d-%b-%Y') NewDate, h.Reason, h.UserId, IFNULL(e.EmployeeName, '-') EmployeeName,
      DATE_FORMAT(h.ActionDate, '%d-%b-%Y %h:%i %p') ActionDate
    FROM tblAccountsHistory h LEFT JOIN tblEmployees e ON e.EmployeeId = h.UserId
    WHERE (IFNULL(p_TransType, 'A') = 'A' OR h.TransType = p_TransType) AND DATE(h.ActionDate) BETWEEN v_From AND v_To
    ORDER BY h.UserId, h.ActionDate;
END//
DELIMITER ;
