DELIMITER //
-- numbers missing in each prefix's run of accession numbers (removed or never entered)
DROP PROCEDURE IF EXISTS uspGetMissingAccnos//
CREATE PROCEDURE uspGetMissingAccnos()
BEGIN
  WITH RECURSIVE r (Prefix, n, Hi) AS (
    SELECT Prefix, MIN(AccNumber), MAX(AccNumber) FROM tblLibraryAccNumbers GROUP BY Prefix
    UNION ALL SELECT Prefix, n + 1, Hi FROM r WHERE n < Hi)
  SELECT r.Prefix, r.n AccNumber, CONCAT(r.Prefix, r.n) AccNo FROM r
  WHERE NOT EXISTS (SELECT 1 FROM tblLibraryAccNumbers a WHERE a.Prefix = r.Prefix AND a.AccNumber = r.n) ORDER BY r.Prefix, r.n;
END//
-- copies never lent (narrowed by department)
DROP PROCEDURE IF EXISTS uspGetUnUsedBooks//
CREATE PROCEDURE uspGetUnUsedBooks(IN p_DepartmentId INT)
BEGIN
  SELECT a.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, k.Edition, k.CallNo, d.DepartmentName, DATE_FORMAT(a.CreatedDate, '%d-%b-%Y') AccDate
  FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
  WHERE NOT EXISTS (SELECT 1 FROM tblLibraryIssues i WHERE i.AccNo = a.AccNo) AND (p_DepartmentId IS NULL OR k.DepartmentId = p_DepartmentId)
  ORDER BY a.Prefix, a.AccNumber;
END//
-- reference copies (narrowed by department, course), or with BookStatus the copies in that state (B binding, M missing, L lost, W withdrawn, A available)
DROP PROCEDURE IF EXISTS uspGetReferenceBooks//
CREATE PROCEDURE uspGetReferenceBooks(IN p_DepartmentId INT, IN p_CourseId INT, IN p_BookStatus CHAR(1))
BEGIN
  SELECT a.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, k.Edition, k.CallNo, k.RackNo, d.DepartmentName, a.BookType, a.BookStatus
  FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
    LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
  WHERE IF(p_BookStatus IS NULL, a.BookType = 'R', a.BookStatus = p_BookStatus) AND (p_DepartmentId IS NULL OR k.DepartmentId = p_DepartmentId)
    AND (p_CourseId IS NULL OR k.CourseId = p_CourseId)
  ORDER BY a.Prefix, a.AccNumber;
END//
-- A: 0 titles and volumes by category, 1 journals subscribed now, 2 lendings out now; C: titles and volumes by department (narrowed by course)
DROP PROCEDURE IF EXISTS uspGetGeneralLibraryReport//
CREATE PROCEDURE uspGetGeneralLibraryReport(IN p_reporttype CHAR(1), IN p_courseid INT)
BEGIN
  IF p_reporttype = 'C' THEN
    SELECT IFNULL(d.DepartmentName, 'General') DepartmentName, COUNT(DISTINCT k.TitleId) NoOfTitles, COUNT(a.AccNo) NoOfVolumes, SUM(a.BookType = 'R') ReferenceVolumes
    FROM tblLibraryBooks k JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
    WHERE p_courseid IS NULL OR k.CourseId = p_courseid GROUP BY d.DepartmentName ORDER BY d.DepartmentName;
  ELSE
    SELECT IFNULL(k.Category, '') Category, COUNT(DISTINCT k.TitleId) NoOfTitles, COUNT(a.AccNo) NoOfVolumes, SUM(a.BookType = 'R') ReferenceVolumes,
      SUM(a.BookStatus = 'L') LostVolumes FROM tblLibraryBooks k JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo GROUP BY k.Category ORDER BY k.Category;
    SELECT IFNULL(s.IndOrForeign, '') Coverage, COUNT(*) NoOfJournals, SUM(s.Amount) Amount FROM tblJournalSubscriptions s
      WHERE CURDATE() BETWEEN s.FromPeriod AND s.ToPeriod GROUP BY s.IndOrForeign;
    SELECT SUM(StudentId IS NOT NULL) StudentIssues, SUM(EmployeeId IS NOT NULL) StaffIssues, SUM(DueDate < CURDATE()) Overdue FROM tblLibraryIssues WHERE Status = 'I';
  END IF;
END//
-- copies given to departments: missingtype M those now marked missing, N the department's own books not lent to it
DROP PROCEDURE IF EXISTS uspgetmissingdepartmentaccnos//
CREATE PROCEDURE uspgetmissingdepartmentaccnos(IN p_missingtype CHAR(1), IN p_departmentid INT)
BEGIN
  IF p_missingtype = 'N' THEN
    SELECT a.AccNo, t.Title, d.DepartmentName FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
      JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
    WHERE (p_departmentid IS NULL OR k.DepartmentId = p_departmentid) AND NOT EXISTS (SELECT 1 FROM tblLibraryDeptIssueDetails x WHERE x.AccNo = a.AccNo)
    ORDER BY d.DepartmentName, a.Prefix, a.AccNumber;
  ELSE
    SELECT a.AccNo, t.Title, d.DepartmentName, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI FROM tblLibraryDeptIssueDetails x JOIN tblLibraryDeptIssues i ON i.IssueId = x.IssueId
      JOIN tblDepartments d ON d.DepartmentId = i.DepartmentId JOIN tblLibraryAccNumbers a ON a.AccNo = x.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo
      JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    WHERE a.BookStatus = IFNULL(p_missingtype, 'M') AND (p_departmentid IS NULL OR i.DepartmentId = p_departmentid) ORDER BY d.DepartmentName, a.Prefix, a.AccNumber;
  END IF;
END//
-- books that came with accompanying material of a kind (CD, ...)
DROP PROCEDURE IF EXISTS uspGetLibraryAccessories//
CREATE PROCEDURE uspGetLibraryAccessories(IN p_AccType VARCHAR(2), IN p_courseid INT, IN p_deptid INT)
BEGIN
  SELECT k.SlNo, t.Title, k.Edition, k.EncloseType, k.NoOfEncloseItems, GROUP_CONCAT(a.AccNo ORDER BY a.AccNumber SEPARATOR ', ') AccNos, d.DepartmentName
  FROM tblLibraryBooks k JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
  WHERE (IFNULL(p_AccType, '') IN ('', '0') AND k.EncloseType IS NOT NULL OR k.EncloseType = p_AccType)
    AND (p_courseid IS NULL OR k.CourseId = p_courseid) AND (p_deptid IS NULL OR k.DepartmentId = p_deptid)
  GROUP BY k.SlNo ORDER BY t.Title;
END//
-- ReportFor T titles with their volumes (narrowed by department) or, with titleid, that title's copies; A authors; P publishers; S suppliers; J subjects
DROP PROCEDURE IF EXISTS uspGetLibraryMasterReport//
CREATE PROCEDURE uspGetLibraryMasterReport(IN p_ReportFor CHAR(1), IN p_DepartmentId INT, IN p_titleid INT)
BEGIN
  IF p_ReportFor = 'T' AND p_titleid IS NOT NULL THEN
    SELECT a.AccNo, k.Edition, k.Year, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, a.BookType, a.BookStatus, a.IssueStatus
    FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
      LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher WHERE k.TitleId = p_titleid ORDER BY a.Prefix, a.AccNumber;
  ELSEIF p_ReportFor = 'T' THEN
    SELECT t.TitleId, t.Title, t.CallNo, COUNT(a.AccNo) NoOfVolumes FROM tblLibraryBookTitles t JOIN tblLibraryBooks k ON k.TitleId = t.TitleId
      JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo WHERE p_DepartmentId IS NULL OR k.DepartmentId = p_DepartmentId GROUP BY t.TitleId ORDER BY t.Title;
  ELSEIF p_ReportFor = 'A' THEN
    SELECT au.AuthorId Id, au.AuthorName Name, COUNT(DISTINCT k.SlNo) NoOfBooks FROM tblLibraryBookAuthor au LEFT JOIN tblLibraryBooks k ON k.AuthorId = au.AuthorId
      GROUP BY au.AuthorId ORDER BY au.AuthorName;
  ELSEIF p_ReportFor = 'P' THEN
    SELECT p.PublisherId Id, p.PublisherName Name, COUNT(DISTINCT k.SlNo) NoOfBooks FROM tblLibraryBookPublisher p LEFT JOIN tblLibraryBooks k ON k.Publisher = p.PublisherId
      GROUP BY p.PublisherId ORDER BY p.PublisherName;
  ELSEIF p_ReportFor = 'S' THEN
    SELECT s.SupplierId Id, s.SupplierName Name, COUNT(DISTINCT k.SlNo) NoOfBooks FROM tblBooksSuppliers s LEFT JOIN tblLibraryBooks k ON k.SupplierId = s.SupplierId
      GROUP BY s.SupplierId ORDER BY s.SupplierName;
  ELSE
    SELECT s.SubjectId Id, s.SubjectName Name, COUNT(DISTINCT k.SlNo) NoOfBooks FROM tblLibrarySubjects s LEFT JOIN tblLibraryBooks k ON k.SubjectId = s.SubjectId
      GROUP BY s.SubjectId ORDER BY s.SubjectName;
  END IF;
END//
-- copies entered between the days (narrowed by department)
DROP PROCEDURE IF EXISTS uspShowReceivedBooks//
CREATE PROCEDURE uspShowReceivedBooks(IN p_DepartmentId INT, IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT a.AccNo, DATE_FORMAT(a.CreatedDate, '%d-%b-%Y') ReceivedDate, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, k.Edition,
    k.Cost, k.InvoiceNo, su.SupplierName, d.DepartmentName
  FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
    LEFT JOIN tblBooksSuppliers su ON su.SupplierId = k.SupplierId LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
  WHERE DATE(a.CreatedDate) BETWEEN IFNULL(ufnLenientDate(p_FromDate), '1900-01-01') AND IFNULL(ufnLenientDate(p_ToDate), '2999-12-31')
    AND (p_DepartmentId IS NULL OR k.DepartmentId = p_DepartmentId)
  ORDER BY a.Prefix, a.AccNumber;
END//
-- book-bank members (course; branch, semester, joining batch when given)
DROP PROCEDURE IF EXISTS uspGetBookBankStudents//
CREATE PROCEDURE uspGetBookBankStudents(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_batch INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName, s.SemesterName, r.SectionId, r.Batch,
    (SELECT COUNT(*) FROM tblLibraryIssues i WHERE i.StudentId = r.StudentId AND i.Status = 'I' AND i.Category = 'B') BooksOut
  FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId
  WHERE r.BookBank = 1 AND (IFNULL(p_CourseId, 0) = 0 OR r.CId = p_CourseId) AND (p_BranchId IS NULL OR r.BranchId = p_BranchId)
    AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND (p_batch IS NULL OR r.Batch = p_batch)
  ORDER BY b.BranchName, r.RollNo;
END//
-- 0 students, 1 working staff who never borrowed
DROP PROCEDURE IF EXISTS uspGetLibraryNonusers//
CREATE PROCEDURE uspGetLibraryNonusers()
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName, s.SemesterName FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE NOT EXISTS (SELECT 1 FROM tblLibraryIssues i WHERE i.StudentId = r.StudentId) ORDER BY b.BranchName, r.RollNo;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DepartmentName FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    WHERE e.Status = 'P' AND NOT EXISTS (SELECT 1 FROM tblLibraryIssues i WHERE i.EmployeeId = e.EmployeeId) ORDER BY d.DepartmentName, e.EmployeeName;
END//
-- 0 journals subscribed now (entry type, coverage N/I, type G/T), 1 the issues received of them
DROP PROCEDURE IF EXISTS uspJournalSearch//
CREATE PROCEDURE uspJournalSearch(IN p_EntryType CHAR(2), IN p_Coverage CHAR(1), IN p_Type CHAR(1))
BEGIN
  SELECT s.SerialNo, s.TitleId, t.Title, p.Periodicity, s.EntryType, s.IndOrForeign Coverage, s.GenOrTech, su.SupplierName, d.DepartmentName,
    DATE_FORMAT(s.FromPeriod, '%d-%b-%Y') FromPeriod, DATE_FORMAT(s.ToPeriod, '%d-%b-%Y') ToPeriod
  FROM tblJournalSubscriptions s JOIN tblJournalTitles t ON t.TitleId = s.TitleId JOIN tblJournalPeriodicities p ON p.PeriodicityId = s.Periodicity
    LEFT JOIN tblBooksSuppliers su ON su.SupplierId = s.SupplierId LEFT JOIN tblDepartments d ON d.DepartmentId = s.DepartmentId
  WHERE CURDATE() BETWEEN s.FromPeriod AND s.ToPeriod AND (p_EntryType IS NULL OR s.EntryType = p_EntryType) AND (p_Coverage IS NULL OR s.IndOrForeign = p_Coverage)
    AND (p_Type IS NULL OR s.GenOrTech = p_Type)
  ORDER BY t.Title;
  SELECT j.SlNo, j.SubRefNo, t.Title, j.Volume, j.SerialNo, DATE_FORMAT(j.JournalDate, '%d-%b-%Y') JournalDate, DATE_FORMAT(j.ReceivedDate, '%d-%b-%Y') ReceivedDate
  FROM tblJournals j JOIN tblJournalSubscriptions s ON s.SerialNo = j.SubRefNo JOIN tblJournalTitles t ON t.TitleId = j.JournalId
  WHERE CURDATE() BETWEEN s.FromPeriod AND s.ToPeriod AND (p_EntryType IS NULL OR s.EntryType = p_EntryType) AND (p_Coverage IS NULL OR s.IndOrForeign = p_Coverage)
    AND (p_Type IS NULL OR s.GenOrTech = p_Type)
  ORDER BY t.Title, j.JournalDate;
END//
-- a day's 0 lendings, 1 returns, 2 renewals, 3 fines collected
DROP PROCEDURE IF EXISTS uspGetLibraryDayTransactions//
CREATE PROCEDURE uspGetLibraryDayTransactions(IN p_TransDate VARCHAR(10))
BEGIN
  DECLARE v_Day DATE DEFAULT IFNULL(ufnLenientDate(p_TransDate), CURDATE());
  SELECT i.IssueId, i.AccNo, t.Title, IFNULL(r.RollNo, e.EmployeeCode) RollNo, IFNULL(r.StudentName, e.EmployeeName) Name, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate
  FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
  WHERE i.DOI = v_Day ORDER BY i.IssueId;
  SELECT x.ReturnId, x.AccNo, t.Title, IFNULL(r.RollNo, e.EmployeeCode) RollNo, IFNULL(r.StudentName, e.EmployeeName) Name, x.FineAmount, x.PaidAmount
  FROM tblLibraryReturns x JOIN tblLibraryAccNumbers a ON a.AccNo = x.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblRollNumbers r ON r.StudentId = x.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = x.EmployeeId
  WHERE x.DOR = v_Day ORDER BY x.ReturnId;
  SELECT n.RenewalId, i.AccNo, IFNULL(r.RollNo, e.EmployeeCode) RollNo, IFNULL(r.StudentName, e.EmployeeName) Name, n.FineAmount, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate
  FROM tblLibraryRenewals n JOIN tblLibraryIssues i ON i.IssueId = n.IssueId LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId
    LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
  WHERE n.RenewalDate = v_Day ORDER BY n.RenewalId;
  SELECT f.SerialNo ReceiptNo, r.RollNo, r.StudentName Name, f.Amount, f.Remarks FROM tblLibraryFinePayments f JOIN tblRollNumbers r ON r.StudentId = f.StudentId
  WHERE f.DOP = v_Day ORDER BY f.SerialNo;
END//
-- the ten who borrowed most: UserType S students, E staff
DROP PROCEDURE IF EXISTS uspGetLibraryBestUser//
CREATE PROCEDURE uspGetLibraryBestUser(IN p_UserType CHAR(1))
BEGIN
  IF p_UserType = 'E' THEN
    SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DepartmentName, COUNT(*) NoOfBooks FROM tblLibraryIssues i JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
      LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId GROUP BY e.EmployeeId ORDER BY NoOfBooks DESC, e.EmployeeName LIMIT 10;
  ELSE
    SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName, COUNT(*) NoOfBooks FROM tblLibraryIssues i JOIN tblRollNumbers r ON r.StudentId = i.StudentId
      JOIN tblBranches b ON b.BranchId = r.BranchId GROUP BY r.StudentId ORDER BY NoOfBooks DESC, r.RollNo LIMIT 10;
  END IF;
END//
-- books bought: DW by department, else by year (FromYear..ToYear; CW splits each year by category)
DROP PROCEDURE IF EXISTS uspGetLibraryPurchases//
CREATE PROCEDURE uspGetLibraryPurchases(IN p_Fromyear INT, IN p_ToYear INT, IN p_ReportType CHAR(2))
BEGIN
  IF p_ReportType = 'DW' THEN
    SELECT IFNULL(d.DepartmentName, 'General') DepartmentName, COUNT(DISTINCT k.TitleId) NoOfTitles, COUNT(a.AccNo) NoOfVolumes
    FROM tblLibraryBooks k JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
    GROUP BY d.DepartmentName ORDER BY d.DepartmentName;
  ELSE
    SELECT YEAR(IFNULL(k.InvoiceDate, k.CreatedDate)) PurchaseYear, IF(p_ReportType = 'CW', IFNULL(k.Category, ''), '') Category, COUNT(DISTINCT k.TitleId) NoOfTitles,
      COUNT(a.AccNo) NoOfVolumes, SUM(CAST(IFNULL(NULLIF(k.Cost, ''), '0') AS DECIMAL(18,2))) TotalCost
    FROM tblLibraryBooks k JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo
    WHERE YEAR(IFNULL(k.InvoiceDate, k.CreatedDate)) BETWEEN IFNULL(NULLIF(p_Fromyear, 0), 1900) AND IFNULL(NULLIF(p_ToYear, 0), 2999)
    GROUP BY PurchaseYear, Category ORDER BY PurchaseYear, Category;
  END IF;
END//
-- the same figures, one label and one value a bar
DROP PROCEDURE IF EXISTS uspGetLibraryPurchases_Barchart//
CREATE PROCEDURE uspGetLibraryPurchases_Barchart(IN p_Fromyear INT, IN p_ToYear INT, IN p_ReportType CHAR(2))
BEGIN
  IF p_ReportType = 'DW' THEN
    SELECT IFNULL(d.DepartmentName, 'General') Label, COUNT(a.AccNo) Value FROM tblLibraryBooks k JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo
      LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId GROUP BY d.DepartmentName ORDER BY d.DepartmentName;
  ELSE
    SELECT CAST(YEAR(IFNULL(k.InvoiceDate, k.CreatedDate)) AS CHAR) Label, COUNT(a.AccNo) Value FROM tblLibraryBooks k JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo
    WHERE YEAR(IFNULL(k.InvoiceDate, k.CreatedDate)) BETWEEN IFNULL(p_Fromyear, 1900) AND IFNULL(p_ToYear, 2999) GROUP BY Label ORDER BY Label;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLibraryNewArivals//
CREATE PROCEDURE uspGetLibraryNewArivals(IN p_FromDate DATETIME, IN p_ToDate DATETIME)
BEGIN
  SELECT k.SlNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, k.Edition, k.CallNo, COUNT(a.AccNo) NoOfCopies,
    DATE_FORMAT(MIN(a.CreatedDate), '%d-%b-%Y') ReceivedDate
  FROM tblLibraryBooks k JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
  WHERE DATE(a.CreatedDate) BETWEEN DATE(IFNULL(p_FromDate, '1900-01-01')) AND DATE(IFNULL(p_ToDate, '2999-12-31'))
  GROUP BY k.SlNo ORDER BY MIN(a.CreatedDate) DESC, t.Title;
END//
-- subscriptions running in a year with the issues expected by now (periodicity) and those received
DROP PROCEDURE IF EXISTS uspgetmissingjournals//
CREATE PROCEDURE uspgetmissingjournals(IN p_searchyear INT)
BEGIN
  SELECT s.SerialNo, t.Title, p.Periodicity, DATE_FORMAT(s.FromPeriod, '%d-%b-%Y') FromPeriod, DATE_FORMAT(s.ToPeriod, '%d-%b-%Y') ToPeriod, su.SupplierName,
    FLOOR(p.IssuesPerYear * (DATEDIFF(LEAST(s.ToPeriod, CURDATE()), s.FromPeriod) + 1) / 365) Expected,
    (SELECT COUNT(*) FROM tblJournals j WHERE j.SubRefNo = s.SerialNo) Received,
    GREATEST(FLOOR(p.IssuesPerYear * (DATEDIFF(LEAST(s.ToPeriod, CURDATE()), s.FromPeriod) + 1) / 365) - (SELECT COUNT(*) FROM tblJournals j WHERE j.SubRefNo = s.SerialNo), 0) Missing
  FROM tblJournalSubscriptions s JOIN tblJournalTitles t ON t.TitleId = s.TitleId JOIN tblJournalPeriodicities p ON p.PeriodicityId = s.Periodicity
    LEFT JOIN tblBooksSuppliers su ON su.SupplierId = s.SupplierId
  WHERE p_searchyear BETWEEN YEAR(s.FromPeriod) AND YEAR(s.ToPeriod) AND s.FromPeriod <= CURDATE() ORDER BY t.Title;
END//
DROP PROCEDURE IF EXISTS uspGetLibBudgets//
CREATE PROCEDURE uspGetLibBudgets(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT b.SerialNo, b.BAmount, DATE_FORMAT(b.DOB, '%d-%b-%Y') DOB, b.DeptId, IFNULL(d.DepartmentName, 'General') DepartmentName, b.DeptType, b.Coverage, b.Remarks
  FROM tblLibraryBudgets b LEFT JOIN tblDepartments d ON d.DepartmentId = b.DeptId
  WHERE b.DOB BETWEEN IFNULL(ufnLenientDate(p_FromDate), '1900-01-01') AND IFNULL(ufnLenientDate(p_ToDate), '2999-12-31') ORDER BY b.DOB, b.SerialNo;
END//
-- Mode I/U/D of a budget sanctioned to the library (DeptId 0: general)
DROP PROCEDURE IF EXISTS uspSaveLibBudgetTransactions//
CREATE PROCEDURE uspSaveLibBudgetTransactions(IN p_Mode CHAR(1), IN p_SerialNo INT, IN p_BAmount DOUBLE, IN p_DOB VARCHAR(11), IN p_DeptId INT, IN p_DeptType CHAR(1),
  IN p_Coverage CHAR(1), IN p_Remarks VARCHAR(100))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblLibraryBudgets WHERE SerialNo = p_SerialNo;
  ELSEIF ufnLenientDate(p_DOB) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date';
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblLibraryBudgets SET BAmount = p_BAmount, DOB = ufnLenientDate(p_DOB), DeptId = IFNULL(p_DeptId, 0), DeptType = p_DeptType, Coverage = p_Coverage, Remarks = p_Remarks
      WHERE SerialNo = p_SerialNo;
  ELSE
    INSERT INTO tblLibraryBudgets (BAmount, DOB, DeptId, DeptType, Coverage, Remarks) VALUES (p_BAmount, ufnLenientDate(p_DOB), IFNULL(p_DeptId, 0), p_DeptType, p_Coverage, p_Remarks);
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLibraryExpenses//
CREATE PROCEDURE uspGetLibraryExpenses(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11))
BEGIN
  SELECT x.SerialNo, x.ExpAmount, DATE_FORMAT(x.DOE, '%d-%b-%Y') DOE, x.Remarks, x.DeptId, IFNULL(d.DepartmentName, 'General') DepartmentName, x.DeptType, x.Coverage
  FROM tblLibraryExpenditure x LEFT JOIN tblDepartments d ON d.DepartmentId = x.DeptId
  WHERE x.DOE BETWEEN IFNULL(ufnLenientDate(p_FromDate), '1900-01-01') AND IFNULL(ufnLenientDate(p_ToDate), '2999-12-31') ORDER BY x.DOE, x.SerialNo;
END//
DROP PROCEDURE IF EXISTS uspLibraryExpenditure//
CREATE PROCEDURE uspLibraryExpenditure(IN p_Mode CHAR(1), IN p_SerialNo INT, IN p_ExpAmount DOUBLE, IN p_DOE VARCHAR(11), IN p_Remarks VARCHAR(100), IN p_DeptId INT,
  IN p_DeptType CHAR(1), IN p_Coverage CHAR(1))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblLibraryExpenditure WHERE SerialNo = p_SerialNo;
  ELSEIF ufnLenientDate(p_DOE) IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid date';
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblLibraryExpenditure SET ExpAmount = p_ExpAmount, DOE = ufnLenientDate(p_DOE), Remarks = p_Remarks, DeptId = IFNULL(p_DeptId, 0), DeptType = p_DeptType, Coverage = p_Coverage
      WHERE SerialNo = p_SerialNo;
  ELSE
    INSERT INTO tblLibraryExpenditure (ExpAmount, DOE, Remarks, DeptId, DeptType, Coverage) VALUES (p_ExpAmount, ufnLenientDate(p_DOE), p_Remarks, IFNULL(p_DeptId, 0), p_DeptType, p_Coverage);
  END IF;
END//
-- OpeningBalance: budgets less expenses before FromDate; then the budgets and expenses between the days, a row each, in date order
DROP PROCEDURE IF EXISTS uspGetLibraryBudgetAndExpense//
CREATE PROCEDURE uspGetLibraryBudgetAndExpense(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(11), OUT p_OpeningBalance DOUBLE, IN p_DeptId INT, IN p_DeptType CHAR(1),
  IN p_Coverage CHAR(1))
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(ufnLenientDate(p_FromDate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(ufnLenientDate(p_ToDate), '2999-12-31');
  SET p_OpeningBalance = (SELECT IFNULL(SUM(BAmount), 0) FROM tblLibraryBudgets WHERE DOB < v_From AND (p_DeptId IS NULL OR DeptId = p_DeptId)
      AND (p_DeptType IS NULL OR DeptType = p_DeptType) AND (p_Coverage IS NULL OR Coverage = p_Coverage))
    - (SELECT IFNULL(SUM(ExpAmount), 0) FROM tblLibraryExpenditure WHERE DOE < v_From AND (p_DeptId IS NULL OR DeptId = p_DeptId)
      AND (p_DeptType IS NULL OR DeptType = p_DeptType) AND (p_Coverage IS NULL OR Coverage = p_Coverage));
  SELECT DATE_FORMAT(t.TDate, '%d-%b-%Y') TransDate, t.Particulars, t.Budget, t.Expense, IFNULL(d.DepartmentName, 'General') DepartmentName FROM (
    SELECT DOB TDate, IFNULL(Remarks, 'Budget') Particulars, BAmount Budget, 0 Expense, DeptId, DeptType, Coverage, SerialNo, 0 k FROM tblLibraryBudgets
    UNION ALL SELECT DOE, IFNULL(Remarks, 'Expense'), 0, ExpAmount, DeptId, DeptType, Coverage, SerialNo, 1 FROM tblLibraryExpenditure) t
    LEFT JOIN tblDepartments d ON d.DepartmentId = t.DeptId
  WHERE t.TDate BETWEEN v_From AND v_To AND (p_DeptId IS NULL OR t.DeptId = p_DeptId) AND (p_DeptType IS NULL OR t.DeptType = p_DeptType)
    AND (p_Coverage IS NULL OR t.Coverage = p_Coverage)
  ORDER BY t.TDate, t.k, t.SerialNo;
END//
DROP PROCEDURE IF EXISTS uspGetMaxVolumeNo//
CREATE PROCEDURE uspGetMaxVolumeNo()
BEGIN
  SELECT IFNULL(MAX(CAST(VolumeNo AS UNSIGNED)), 0) MaxVolumeNo FROM tblBackVolumes WHERE VolumeNo REGEXP '^[0-9]+$';
END//
-- Mode I/U/D of a bound back volume of a journal (periods JPeriod..JPeriod1, issues FromIssue..ToIssue)
DROP PROCEDURE IF EXISTS uspSaveBackVolume//
CREATE PROCEDURE uspSaveBackVolume(IN p_Mode CHAR(1), IN p_SerialNo INT, IN p_VolumeNo VARCHAR(10), IN p_TitleId INT, IN p_SubjectId INT, IN p_AccNo VARCHAR(10),
  IN p_JPeriod VARCHAR(11), IN p_JPeriod1 VARCHAR(11), IN p_FromIssue INT, IN p_ToIssue INT, IN p_Coverage CHAR(1), IN p_VolType CHAR(1))
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblBackVolumes WHERE SerialNo = p_SerialNo;
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblBackVolumes SET VolumeNo = p_VolumeNo, TitleId = p_TitleId, SubjectId = p_SubjectId, AccNo = p_AccNo, JPeriod = ufnLenientDate(p_JPeriod), JPeriod1 = ufnLenientDate(p_JPeriod1),
      FromIssue = p_FromIssue, ToIssue = p_ToIssue, Coverage = p_Coverage, VolType = p_VolType WHERE SerialNo = p_SerialNo;
  ELSE
    INSERT INTO tblBackVolumes (VolumeNo, TitleId, SubjectId, AccNo, JPeriod, JPeriod1, FromIssue, ToIssue, Coverage, VolType)
      VALUES (p_VolumeNo, p_TitleId, p_SubjectId, p_AccNo, ufnLenientDate(p_JPeriod), ufnLenientDate(p_JPeriod1), p_FromIssue, p_ToIssue, p_Coverage, p_VolType);
  END IF;
END//
-- back volumes, or those covering a month (SearchPeriod a day of it)
DROP PROCEDURE IF EXISTS uspGetBackVolumes//
CREATE PROCEDURE uspGetBackVolumes(IN p_SearchPeriod VARCHAR(11))
BEGIN
  DECLARE v_Day DATE DEFAULT ufnLenientDate(p_SearchPeriod);
  SELECT v.SerialNo, v.VolumeNo, v.TitleId, t.Title, v.SubjectId, s.SubjectName, v.AccNo, DATE_FORMAT(v.JPeriod, '%d-%b-%Y') JPeriod, DATE_FORMAT(v.JPeriod1, '%d-%b-%Y') JPeriod1,
    v.FromIssue, v.ToIssue, v.Coverage, v.VolType
  FROM tblBackVolumes v JOIN tblJournalTitles t ON t.TitleId = v.TitleId LEFT JOIN tblLibrarySubjects s ON s.SubjectId = v.SubjectId
  WHERE p_SearchPeriod IS NULL OR (DATE_FORMAT(v_Day, '%Y%m') BETWEEN DATE_FORMAT(v.JPeriod, '%Y%m') AND DATE_FORMAT(IFNULL(v.JPeriod1, v.JPeriod), '%Y%m'))
  ORDER BY t.Title, v.JPeriod;
END//
DROP PROCEDURE IF EXISTS uspSaveLibraryEquipment//
CREATE PROCEDURE uspSaveLibraryEquipment(IN p_EquipId INT, IN p_EquipDesc VARCHAR(100), IN p_EquipSpec VARCHAR(50), IN p_Supplier VARCHAR(50), IN p_SupplierNo VARCHAR(20),
  IN p_DeptInvNo VARCHAR(20), IN p_InUse TINYINT(1), IN p_InstallDate VARCHAR(11), IN p_Remarks VARCHAR(200))
BEGIN
  IF p_EquipId IS NULL THEN
    INSERT INTO tblLibraryEquipment (EquipDesc, EquipSpec, Supplier, SupplierNo, DeptInvNo, InUse, InstallDate, Remarks)
      VALUES (p_EquipDesc, p_EquipSpec, p_Supplier, p_SupplierNo, NULLIF(p_DeptInvNo, ''), IFNULL(p_InUse, 1), ufnLenientDate(p_InstallDate), p_Remarks);
  ELSE
    UPDATE tblLibraryEquipment SET EquipDesc = p_EquipDesc, EquipSpec = p_EquipSpec, Supplier = p_Supplier, SupplierNo = p_SupplierNo, DeptInvNo = NULLIF(p_DeptInvNo, ''),
      InUse = IFNULL(p_InUse, 1), InstallDate = ufnLenientDate(p_InstallDate), Remarks = p_Remarks WHERE EquipId = p_EquipId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLibraryEquipment//
CREATE PROCEDURE uspGetLibraryEquipment()
BEGIN
  SELECT EquipId, EquipDesc, EquipSpec, Supplier, SupplierNo, DeptInvNo, InUse, DATE_FORMAT(InstallDate, '%d-%b-%Y') InstallDate, Remarks FROM tblLibraryEquipment ORDER BY EquipDesc;
END//
DROP PROCEDURE IF EXISTS uspDeleteLibraryEquipment//
CREATE PROCEDURE uspDeleteLibraryEquipment(IN p_EquipId INT)
BEGIN
  DELETE FROM tblLibraryEquipment WHERE EquipId = p_EquipId;
END//
-- the public catalogue: titles found (SearchBy T title, A author, P publisher, S subject, K any word); with TitleId the copies of the title
-- (one copy with accno); with SlNo 0 the book entry and 1 its copies
DROP PROCEDURE IF EXISTS uspOPACSearch//
CREATE PROCEDURE uspOPACSearch(IN p_SearchBy CHAR(1), IN p_SWord VARCHAR(50), IN p_TitleId INT, IN p_accno VARCHAR(10), IN p_SlNo INT)
BEGIN
  DECLARE w VARCHAR(52) DEFAULT CONCAT('%', IFNULL(p_SWord, ''), '%');
  IF p_SlNo IS NOT NULL THEN
    SELECT k.SlNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, pl.PlaceName Place, k.Edition, k.Volume, k.Year, k.ISBN, k.CallNo,
      k.ClassNo, k.NoOfPages, k.RackNo, k.SubRackNo, s.SubjectName
    FROM tblLibraryBooks k JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
      LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher LEFT JOIN tblPublisherPlaces pl ON pl.PlaceId = k.PlaceId
      LEFT JOIN tblLibrarySubjects s ON s.SubjectId = k.SubjectId
    WHERE k.SlNo = p_SlNo;
    SELECT a.AccNo, a.BookType, IF(EXISTS (SELECT 1 FROM tblLibraryIssues i WHERE i.AccNo = a.AccNo AND i.Status = 'I'), 'Issued',
      IF(a.BookStatus = 'A', 'Available', 'Not available')) Availability,
      (SELECT DATE_FORMAT(i.DueDate, '%d-%b-%Y') FROM tblLibraryIssues i WHERE i.AccNo = a.AccNo AND i.Status = 'I' LIMIT 1) DueDate
    FROM tblLibraryAccNumbers a WHERE a.SlNo = p_SlNo AND (p_accno IS NULL OR a.AccNo = p_accno) ORDER BY a.AccNumber;
  ELSEIF p_TitleId IS NOT NULL THEN
    SELECT k.SlNo, a.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, k.Edition, k.Year, k.CallNo, k.RackNo, a.BookType,
      IF(EXISTS (SELECT 1 FROM tblLibraryIssues i WHERE i.AccNo = a.AccNo AND i.Status = 'I'), 'Issued', IF(a.BookStatus = 'A', 'Available', 'Not available')) Availability
    FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
      LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
    WHERE k.TitleId = p_TitleId AND (p_accno IS NULL OR a.AccNo = p_accno) ORDER BY a.Prefix, a.AccNumber;
  ELSE
    SELECT t.TitleId, t.Title, GROUP_CONCAT(DISTINCT IFNULL(k.StrAuthorNames, au.AuthorName) SEPARATOR '; ') Author, GROUP_CONCAT(DISTINCT p.PublisherName SEPARATOR '; ') Publisher,
      t.CallNo, COUNT(a.AccNo) NoOfCopies, SUM(a.IssueStatus = 'N' AND a.BookStatus = 'A') Available
    FROM tblLibraryBookTitles t JOIN tblLibraryBooks k ON k.TitleId = t.TitleId JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo
      LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
      LEFT JOIN tblLibrarySubjects s ON s.SubjectId = k.SubjectId
    WHERE CASE p_SearchBy WHEN 'A' THEN IFNULL(k.StrAuthorNames, au.AuthorName) LIKE w WHEN 'P' THEN p.PublisherName LIKE w WHEN 'S' THEN s.SubjectName LIKE w
      WHEN 'K' THEN CONCAT_WS(' ', t.Title, k.StrAuthorNames, au.AuthorName, p.PublisherName, s.SubjectName) LIKE w ELSE t.Title LIKE w END
    GROUP BY t.TitleId ORDER BY t.Title;
  END IF;
END//
-- journals in the catalogue: titles subscribed (SearchBy TI title, else an entry type), or with JournalId the issues received of that journal
DROP PROCEDURE IF EXISTS uspJournalOPACSearch//
CREATE PROCEDURE uspJournalOPACSearch(IN p_SearchBy CHAR(2), IN p_SearchWord VARCHAR(50), IN p_Coverage CHAR(1), IN p_JournalId INT)
BEGIN
  IF p_JournalId IS NOT NULL THEN
    SELECT j.SlNo, t.Title, j.Volume, j.SerialNo, DATE_FORMAT(j.JournalDate, '%d-%b-%Y') JournalDate, DATE_FORMAT(j.ReceivedDate, '%d-%b-%Y') ReceivedDate, j.NoOfCopies
    FROM tblJournals j JOIN tblJournalTitles t ON t.TitleId = j.JournalId
    WHERE j.JournalId = p_JournalId AND (p_SearchBy IS NULL OR j.EntryType = p_SearchBy) AND (p_Coverage IS NULL OR j.Coverage = p_Coverage)
    ORDER BY j.JournalDate DESC;
  ELSE
    SELECT t.TitleId JournalId, t.Title, p.Periodicity, s.EntryType, s.IndOrForeign Coverage, pu.PublisherName Publisher,
      (SELECT COUNT(*) FROM tblJournals j WHERE j.JournalId = t.TitleId) IssuesReceived
    FROM tblJournalTitles t JOIN tblJournalSubscriptions s ON s.SerialNo = (SELECT MAX(s2.SerialNo) FROM tblJournalSubscriptions s2 WHERE s2.TitleId = t.TitleId)
      JOIN tblJournalPeriodicities p ON p.PeriodicityId = s.Periodicity LEFT JOIN tblLibraryBookPublisher pu ON pu.PublisherId = s.PublisherId
    WHERE (p_Coverage IS NULL OR s.IndOrForeign = p_Coverage)
      AND IF(IFNULL(p_SearchBy, 'TI') = 'TI', t.Title LIKE CONCAT('%', IFNULL(p_SearchWord, ''), '%'), s.EntryType = p_SearchBy AND t.Title LIKE CONCAT('%', IFNULL(p_SearchWord, ''), '%'))
    ORDER BY t.Title;
  END IF;
END//
-- a department's request for books (SerialNo 0: new; Mode D removes it); the books come as the DataSet's XML
-- (<ReqDs><ReqTable><Title/><Author/><Publisher/><Edition/><NoOfCopies/></ReqTable>...)
DROP PROCEDURE IF EXISTS uspSaveLibrayrRequisition//
CREATE PROCEDURE uspSaveLibrayrRequisition(IN p_SerialNo INT, IN p_DeptId INT, IN p_EmployeeId INT, IN p_StrDetailsData MEDIUMTEXT, IN p_Mode CHAR(1))
BEGIN
  DECLARE v_Id INT DEFAULT IFNULL(p_SerialNo, 0);
  DECLARE n INT DEFAULT 1;
  DECLARE c INT DEFAULT IFNULL(ExtractValue(p_StrDetailsData, 'count(/ReqDs/ReqTable)'), 0);
  IF p_Mode = 'D' THEN
    DELETE FROM tblLibraryRequisitions WHERE SerialNo = v_Id;
  ELSE
    IF c = 0 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No books in the requisition'; END IF;
    IF v_Id = 0 THEN
      INSERT INTO tblLibraryRequisitions (DeptId, EmployeeId, ReqDate) VALUES (p_DeptId, NULLIF(p_EmployeeId, 0), CURDATE());
      SET v_Id = LAST_INSERT_ID();
    ELSE
      UPDATE tblLibraryRequisitions SET DeptId = p_DeptId, EmployeeId = NULLIF(p_EmployeeId, 0) WHERE SerialNo = v_Id;
      DELETE FROM tblLibraryRequisitionDetails WHERE SerialNo = v_Id;
    END IF;
    WHILE n <= c DO
      INSERT INTO tblLibraryRequisitionDetails (SerialNo, Title, Author, Publisher, Edition, NoOfCopies)
        VALUES (v_Id, ExtractValue(p_StrDetailsData, CONCAT('/ReqDs/ReqTable[', n, ']/Title')), NULLIF(ExtractValue(p_StrDetailsData, CONCAT('/ReqDs/ReqTable[', n, ']/Author')), ''),
          NULLIF(ExtractValue(p_StrDetailsData, CONCAT('/ReqDs/ReqTable[', n, ']/Publisher')), ''), NULLIF(ExtractValue(p_StrDetailsData, CONCAT('/ReqDs/ReqTable[', n, ']/Edition')), ''),
          IFNULL(NULLIF(ExtractValue(p_StrDetailsData, CONCAT('/ReqDs/ReqTable[', n, ']/NoOfCopies')), ''), 1));
      SET n = n + 1;
    END WHILE;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetLibraryRequisitions//
CREATE PROCEDURE uspGetLibraryRequisitions(IN p_DeptId INT)
BEGIN
  SELECT r.SerialNo, r.DeptId, d.DepartmentName, r.EmployeeId, e.EmployeeName, DATE_FORMAT(r.ReqDate, '%d-%b-%Y') ReqDate, r.Status,
    (SELECT SUM(x.NoOfCopies) FROM tblLibraryRequisitionDetails x WHERE x.SerialNo = r.SerialNo) NoOfCopies
  FROM tblLibraryRequisitions r LEFT JOIN tblDepartments d ON d.DepartmentId = r.DeptId LEFT JOIN tblEmployees e ON e.EmployeeId = r.EmployeeId
  WHERE p_DeptId IS NULL OR r.DeptId = p_DeptId ORDER BY r.ReqDate DESC, r.SerialNo DESC;
END//
-- 0 the requisition, 1 its books (IsForPO: in the order's columns Title, Author, Publisher, Edition, Quantity, Cost)
DROP PROCEDURE IF EXISTS uspGetLibraryRequisitionDetails//
CREATE PROCEDURE uspGetLibraryRequisitionDetails(IN p_SerialNo INT, IN p_IsForPO TINYINT(1))
BEGIN
  SELECT r.SerialNo, r.DeptId, d.DepartmentName, r.EmployeeId, e.EmployeeName, DATE_FORMAT(r.ReqDate, '%d-%b-%Y') ReqDate, r.Status
  FROM tblLibraryRequisitions r LEFT JOIN tblDepartments d ON d.DepartmentId = r.DeptId LEFT JOIN tblEmployees e ON e.EmployeeId = r.EmployeeId WHERE r.SerialNo = p_SerialNo;
  IF IFNULL(p_IsForPO, 0) = 1 THEN
    SELECT Title, Author, Publisher, Edition, NoOfCopies Quantity, 0 Cost FROM tblLibraryRequisitionDetails WHERE SerialNo = p_SerialNo ORDER BY DetailId;
  ELSE
    SELECT DetailId, Title, Author, Publisher, Edition, NoOfCopies FROM tblLibraryRequisitionDetails WHERE SerialNo = p_SerialNo ORDER BY DetailId;
  END IF;
END//
DELIMITER ;
