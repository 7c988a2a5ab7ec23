DELIMITER //
-- the header of books lent to a department; the copies are then bulk-copied into tblLibraryDeptIssueDetails (IssueId, AccNo)
DROP PROCEDURE IF EXISTS uspInsertLibraryDeptIssues//
CREATE PROCEDURE uspInsertLibraryDeptIssues(OUT p_IssueId INT, IN p_DepartmentId INT, IN p_DOI VARCHAR(11))
BEGIN
  INSERT INTO tblLibraryDeptIssues (DepartmentId, DOI) VALUES (p_DepartmentId, IFNULL(ufnLenientDate(p_DOI), CURDATE()));
  SET p_IssueId = LAST_INSERT_ID();
END//
-- 0 the copies with the departments (narrowed by department and days lent), 1 how many each department holds
DROP PROCEDURE IF EXISTS uspGetDeptLibraryBooks//
CREATE PROCEDURE uspGetDeptLibraryBooks(IN p_DepartmentId INT, IN p_fromdate DATETIME, IN p_todate DATETIME)
BEGIN
  SELECT i.IssueId, i.DepartmentId, d.DepartmentName, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, x.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, k.Edition
  FROM tblLibraryDeptIssues i JOIN tblDepartments d ON d.DepartmentId = i.DepartmentId JOIN tblLibraryDeptIssueDetails x ON x.IssueId = i.IssueId
    JOIN tblLibraryAccNumbers a ON a.AccNo = x.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
  WHERE (p_DepartmentId IS NULL OR i.DepartmentId = p_DepartmentId) AND (p_fromdate IS NULL OR i.DOI >= DATE(p_fromdate)) AND (p_todate IS NULL OR i.DOI <= DATE(p_todate))
  ORDER BY d.DepartmentName, i.DOI, x.AccNo;
  SELECT i.DepartmentId, d.DepartmentName, COUNT(*) NoOfBooks
  FROM tblLibraryDeptIssues i JOIN tblDepartments d ON d.DepartmentId = i.DepartmentId JOIN tblLibraryDeptIssueDetails x ON x.IssueId = i.IssueId
  WHERE (p_DepartmentId IS NULL OR i.DepartmentId = p_DepartmentId) AND (p_fromdate IS NULL OR i.DOI >= DATE(p_fromdate)) AND (p_todate IS NULL OR i.DOI <= DATE(p_todate))
  GROUP BY i.DepartmentId, d.DepartmentName ORDER BY d.DepartmentName;
END//
-- book-bank members of a class owe the course's 'Book Bank' fee for the year they are in; the unpaid fee of those who left the scheme goes
DROP PROCEDURE IF EXISTS uspSaveStudentsBookBankFee//
CREATE PROCEDURE uspSaveStudentsBookBankFee(IN p_BranchId INT, IN p_SemesterId INT, IN p_SectionId INT)
BEGIN
  DECLARE v_Rev INT;
  SELECT RevenueId INTO v_Rev FROM tblRevenueHeads WHERE RevenueName = 'Book Bank';
  IF v_Rev IS NOT NULL THEN
    DELETE d FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
      WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = p_SectionId AND r.BookBank = 0
        AND d.RevenueId = v_Rev AND d.YearId = s.YearId AND d.AmountPaid = 0;
    INSERT INTO tblFeesDues (StudentId, RollNo, FeeTypeId, RevenueId, YearId, Amount, ActualAmount, BalanceAmount, DueDate, Remarks)
      SELECT r.StudentId, r.RollNo, f.FeeTypeId, v_Rev, s.YearId, f.Amount, f.Amount, f.Amount, NULL, 'Book Bank'
      FROM tblRollNumbers r JOIN tblSemesters s ON s.SemesterId = r.SemesterId
        JOIN tblFeeTypes f ON f.FeeTypeId = (SELECT f2.FeeTypeId FROM tblFeeTypes f2 WHERE f2.CourseId = r.CId AND f2.RevenueId = v_Rev AND f2.YearId IN (0, s.YearId)
          ORDER BY f2.YearId DESC LIMIT 1)
      WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND r.SectionId = p_SectionId AND r.BookBank = 1
        AND NOT EXISTS (SELECT 1 FROM tblFeesDues d WHERE d.StudentId = r.StudentId AND d.RevenueId = v_Rev AND d.YearId = s.YearId);
  END IF;
END//
-- without a search: 0 titles, 1 publishers, 2 authors; with one (SearchBy T/P/A): those matching, each with how many books use it
DROP PROCEDURE IF EXISTS uspGetBookTitlesAndPublishers//
CREATE PROCEDURE uspGetBookTitlesAndPublishers(IN p_SearchBy CHAR(1), IN p_SearchWord VARCHAR(50))
BEGIN
  DECLARE w VARCHAR(52) DEFAULT CONCAT('%', IFNULL(p_SearchWord, ''), '%');
  IF p_SearchBy IS NULL OR p_SearchBy = 'T' THEN
    SELECT t.TitleId, t.Title, t.CallNo, t.SubjectId, t.StrDeptIds, (SELECT COUNT(*) FROM tblLibraryBooks k WHERE k.TitleId = t.TitleId) NoOfBooks
    FROM tblLibraryBookTitles t WHERE t.Title LIKE w ORDER BY t.Title;
  END IF;
  IF p_SearchBy IS NULL OR p_SearchBy = 'P' THEN
    SELECT p.PublisherId, p.PublisherName, (SELECT COUNT(*) FROM tblLibraryBooks k WHERE k.Publisher = p.PublisherId) NoOfBooks
    FROM tblLibraryBookPublisher p WHERE p.PublisherName LIKE w ORDER BY p.PublisherName;
  END IF;
  IF p_SearchBy IS NULL OR p_SearchBy = 'A' THEN
    SELECT a.AuthorId, a.AuthorName, (SELECT COUNT(*) FROM tblLibraryBooks k WHERE k.AuthorId = a.AuthorId) NoOfBooks
    FROM tblLibraryBookAuthor a WHERE a.AuthorName LIKE w ORDER BY a.AuthorName;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspUpdateBookTitle//
CREATE PROCEDURE uspUpdateBookTitle(IN p_TitleId INT, IN p_Title VARCHAR(150), IN p_CallNo VARCHAR(20), IN p_SubjectId INT, IN p_StrDeptIds VARCHAR(50))
BEGIN
  UPDATE tblLibraryBookTitles SET Title = p_Title, CallNo = p_CallNo, SubjectId = IFNULL(p_SubjectId, SubjectId), StrDeptIds = IFNULL(p_StrDeptIds, StrDeptIds)
  WHERE TitleId = p_TitleId;
END//
DROP PROCEDURE IF EXISTS uspUpdateBooksAuthor//
CREATE PROCEDURE uspUpdateBooksAuthor(IN p_AuthorId INT, IN p_AuthorName VARCHAR(75))
BEGIN
  UPDATE tblLibraryBookAuthor SET AuthorName = p_AuthorName WHERE AuthorId = p_AuthorId;
END//
DROP PROCEDURE IF EXISTS uspUpdateBooksPublisher//
CREATE PROCEDURE uspUpdateBooksPublisher(IN p_PublisherId INT, IN p_PublisherName VARCHAR(75))
BEGIN
  UPDATE tblLibraryBookPublisher SET PublisherName = p_PublisherName WHERE PublisherId = p_PublisherId;
END//
DROP PROCEDURE IF EXISTS uspGetJournalPeriodicities//
CREATE PROCEDURE uspGetJournalPeriodicities()
BEGIN
  SELECT PeriodicityId, Periodicity, IssuesPerYear FROM tblJournalPeriodicities ORDER BY IssuesPerYear DESC;
END//
-- a journal's subscription (SerialNo: change it); title, supplier and publisher by id, else by name (added when new)
DROP PROCEDURE IF EXISTS uspSaveJournalSubscription//
CREATE PROCEDURE uspSaveJournalSubscription(IN p_SerialNo INT, IN p_TitleId INT, IN p_Title VARCHAR(100), IN p_Periodicity INT, IN p_FromPeriod VARCHAR(11),
  IN p_ToPeriod VARCHAR(11), IN p_SupplierId INT, IN p_SupplierName VARCHAR(75), IN p_Amount DOUBLE, IN p_EntryType CHAR(2), IN p_SubNo VARCHAR(15), IN p_PublisherId INT,
  IN p_Publisher VARCHAR(75), IN p_GenOrTech CHAR(1), IN p_IndOrForeign CHAR(1), IN p_ChequeNo VARCHAR(20), IN p_ChequeDate VARCHAR(11), IN p_DepartmentId INT,
  IN p_Currency VARCHAR(5), IN p_PayMode CHAR(1), IN p_InFavourOf VARCHAR(200), IN p_MailingAddress VARCHAR(200))
BEGIN
  DECLARE v_Title INT DEFAULT p_TitleId;
  DECLARE v_Sup INT DEFAULT p_SupplierId;
  DECLARE v_Pub INT DEFAULT p_PublisherId;
  DECLARE v_From DATE DEFAULT ufnLenientDate(p_FromPeriod);
  DECLARE v_To DATE DEFAULT ufnLenientDate(p_ToPeriod);
  IF v_From IS NULL OR v_To IS NULL OR v_To < v_From THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid subscription period'; END IF;
  IF v_Title IS NULL THEN
    SELECT TitleId INTO v_Title FROM tblJournalTitles WHERE Title = TRIM(p_Title);
    IF v_Title IS NULL THEN INSERT INTO tblJournalTitles (Title) VALUES (TRIM(p_Title)); SET v_Title = LAST_INSERT_ID(); END IF;
  END IF;
  IF v_Sup IS NULL AND IFNULL(TRIM(p_SupplierName), '') <> '' THEN
    SELECT SupplierId INTO v_Sup FROM tblBooksSuppliers WHERE SupplierName = TRIM(p_SupplierName);
    IF v_Sup IS NULL THEN CALL uspInsertUpdateBooksSuppliers(0, TRIM(p_SupplierName), NULL, NULL, NULL, NULL, 'J', NULL);
      SELECT SupplierId INTO v_Sup FROM tblBooksSuppliers WHERE SupplierName = TRIM(p_SupplierName); END IF;
  END IF;
  IF v_Pub IS NULL AND IFNULL(TRIM(p_Publisher), '') <> '' THEN
    SELECT PublisherId INTO v_Pub FROM tblLibraryBookPublisher WHERE PublisherName = TRIM(p_Publisher);
    IF v_Pub IS NULL THEN INSERT INTO tblLibraryBookPublisher (PublisherName) VALUES (TRIM(p_Publisher)); SET v_Pub = LAST_INSERT_ID(); END IF;
  END IF;
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblJournalSubscriptions (TitleId, Periodicity, FromPeriod, ToPeriod, SupplierId, Amount, EntryType, SubNo, PublisherId, GenOrTech, IndOrForeign,
      ChequeNo, ChequeDate, DepartmentId, Currency, PayMode, InFavourOf, MailingAddress)
    VALUES (v_Title, p_Periodicity, v_From, v_To, v_Sup, IFNULL(p_Amount, 0), p_EntryType, p_SubNo, v_Pub, p_GenOrTech, p_IndOrForeign, p_ChequeNo, ufnLenientDate(p_ChequeDate),
      NULLIF(p_DepartmentId, 0), p_Currency, p_PayMode, p_InFavourOf, p_MailingAddress);
  ELSE
    UPDATE tblJournalSubscriptions SET TitleId = v_Title, Periodicity = p_Periodicity, FromPeriod = v_From, ToPeriod = v_To, SupplierId = v_Sup, Amount = IFNULL(p_Amount, 0),
      EntryType = p_EntryType, SubNo = p_SubNo, PublisherId = v_Pub, GenOrTech = p_GenOrTech, IndOrForeign = p_IndOrForeign, ChequeNo = p_ChequeNo,
      ChequeDate = ufnLenientDate(p_ChequeDate), DepartmentId = NULLIF(p_DepartmentId, 0), Currency = p_Currency, PayMode = p_PayMode, InFavourOf = p_InFavourOf,
      MailingAddress = p_MailingAddress WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- subscriptions: SearchBy none = running now, C by coverage, M ending in a month (MMyyyy, Mon-yy or Monyy), D ending within NoOfDays,
-- Y begun in a year (and department), A by coverage and journal type (G/T)
DROP PROCEDURE IF EXISTS uspGetJournalsSubscriptions//
CREATE PROCEDURE uspGetJournalsSubscriptions(IN p_SearchBy CHAR(1), IN p_Coverage CHAR(1), IN p_SearchMonth VARCHAR(6), IN p_NoOfDays INT, IN p_subscriptionyear INT,
  IN p_departmentid INT, IN p_SType CHAR(1))
BEGIN
  DECLARE v_Month DATE DEFAULT IFNULL(STR_TO_DATE(CONCAT('01', p_SearchMonth), '%d%m%Y'), IFNULL(STR_TO_DATE(CONCAT('01', REPLACE(p_SearchMonth, '-', '')), '%d%b%y'),
    STR_TO_DATE(CONCAT('01', REPLACE(p_SearchMonth, '-', '')), '%d%b%Y')));
  SELECT s.SerialNo, s.TitleId, t.Title, s.Periodicity PeriodicityId, p.Periodicity, DATE_FORMAT(s.FromPeriod, '%d-%b-%Y') FromPeriod, DATE_FORMAT(s.ToPeriod, '%d-%b-%Y') ToPeriod,
    s.SupplierId, su.SupplierName, s.Amount, s.EntryType, s.SubNo, s.PublisherId, pu.PublisherName, s.GenOrTech, s.IndOrForeign, s.ChequeNo,
    DATE_FORMAT(s.ChequeDate, '%d-%b-%Y') ChequeDate, s.DepartmentId, d.DepartmentName, s.Currency, s.PayMode, s.InFavourOf, s.MailingAddress,
    DATEDIFF(s.ToPeriod, CURDATE()) DaysLeft
  FROM tblJournalSubscriptions s JOIN tblJournalTitles t ON t.TitleId = s.TitleId JOIN tblJournalPeriodicities p ON p.PeriodicityId = s.Periodicity
    LEFT JOIN tblBooksSuppliers su ON su.SupplierId = s.SupplierId LEFT JOIN tblLibraryBookPublisher pu ON pu.PublisherId = s.PublisherId
    LEFT JOIN tblDepartments d ON d.DepartmentId = s.DepartmentId
  WHERE CASE IFNULL(p_SearchBy, '')
      WHEN 'C' THEN s.IndOrForeign = p_Coverage
      WHEN 'M' THEN DATE_FORMAT(s.ToPeriod, '%Y%m') = DATE_FORMAT(v_Month, '%Y%m')
      WHEN 'D' THEN s.ToPeriod BETWEEN CURDATE() AND DATE_ADD(CURDATE(), INTERVAL IFNULL(p_NoOfDays, 30) DAY)
      WHEN 'Y' THEN YEAR(s.FromPeriod) = p_subscriptionyear AND (p_departmentid IS NULL OR s.DepartmentId = p_departmentid)
      WHEN 'A' THEN (p_Coverage IS NULL OR p_Coverage IN ('-', 'A') OR s.IndOrForeign = p_Coverage) AND (p_SType IS NULL OR p_SType IN ('-', 'A') OR s.GenOrTech = p_SType)
      ELSE CURDATE() BETWEEN s.FromPeriod AND s.ToPeriod END
  ORDER BY t.Title, s.FromPeriod;
END//
-- TransType N: the subscriptions a received issue can be booked against (running on a department's title); U: 0 those subscriptions,
-- 1 the issues received against them
DROP PROCEDURE IF EXISTS uspSearchSubscription//
CREATE PROCEDURE uspSearchSubscription(IN p_DepartmentId INT, IN p_Periodicity INT, IN p_TitleId INT, IN p_TransType CHAR(1))
BEGIN
  SELECT s.SerialNo, s.TitleId, t.Title, s.Periodicity PeriodicityId, p.Periodicity, DATE_FORMAT(s.FromPeriod, '%d-%b-%Y') FromPeriod, DATE_FORMAT(s.ToPeriod, '%d-%b-%Y') ToPeriod,
    s.SupplierId, su.SupplierName, s.PublisherId, pu.PublisherName, s.EntryType, s.IndOrForeign Coverage, s.GenOrTech, s.Amount, s.Currency, s.SubNo, s.DepartmentId
  FROM tblJournalSubscriptions s JOIN tblJournalTitles t ON t.TitleId = s.TitleId JOIN tblJournalPeriodicities p ON p.PeriodicityId = s.Periodicity
    LEFT JOIN tblBooksSuppliers su ON su.SupplierId = s.SupplierId LEFT JOIN tblLibraryBookPublisher pu ON pu.PublisherId = s.PublisherId
  WHERE (IFNULL(p_DepartmentId, 0) = 0 OR s.DepartmentId = p_DepartmentId) AND (IFNULL(p_Periodicity, 0) = 0 OR s.Periodicity = p_Periodicity)
    AND (IFNULL(p_TitleId, 0) = 0 OR s.TitleId = p_TitleId) AND (p_TransType <> 'N' OR CURDATE() BETWEEN s.FromPeriod AND s.ToPeriod)
  ORDER BY s.FromPeriod DESC;
  IF p_TransType = 'U' THEN
    SELECT j.SlNo, j.SubRefNo, j.JournalId, t.Title, j.Volume, j.SerialNo, DATE_FORMAT(j.JournalDate, '%d-%b-%Y') JournalDate, DATE_FORMAT(j.ReceivedDate, '%d-%b-%Y') ReceivedDate,
      j.ReceivedBy, j.NoOfCopies, j.Cost, j.Accessories, j.NoOfAccessories
    FROM tblJournals j JOIN tblJournalSubscriptions s ON s.SerialNo = j.SubRefNo JOIN tblJournalTitles t ON t.TitleId = j.JournalId
    WHERE (IFNULL(p_DepartmentId, 0) = 0 OR s.DepartmentId = p_DepartmentId) AND (IFNULL(p_Periodicity, 0) = 0 OR s.Periodicity = p_Periodicity)
      AND (IFNULL(p_TitleId, 0) = 0 OR s.TitleId = p_TitleId)
    ORDER BY j.JournalDate DESC, j.SlNo DESC;
  END IF;
END//
-- issues received: against one subscription (SubSlNo), or by department, entry type, periodicity and title (0 / empty: any)
DROP PROCEDURE IF EXISTS uspSearchSubscriptionAndJournal//
CREATE PROCEDURE uspSearchSubscriptionAndJournal(IN p_DeptId INT, IN p_EntryType CHAR(2), IN p_Periodicity INT, IN p_TitleId INT, IN p_SubSlNo INT)
BEGIN
  SELECT j.SlNo, j.SubRefNo, j.JournalId, t.Title, j.EntryType, j.Coverage, j.Volume, j.SerialNo, DATE_FORMAT(j.JournalDate, '%d-%b-%Y') JournalDate,
    DATE_FORMAT(j.ReceivedDate, '%d-%b-%Y') ReceivedDate, j.ReceivedBy, j.NoOfCopies, j.Cost, j.Currency, j.Accessories, j.NoOfAccessories, d.DepartmentName
  FROM tblJournals j JOIN tblJournalTitles t ON t.TitleId = j.JournalId LEFT JOIN tblDepartments d ON d.DepartmentId = j.DepartmentId
  WHERE IF(p_SubSlNo IS NOT NULL, j.SubRefNo = p_SubSlNo,
    (IFNULL(p_DeptId, 0) = 0 OR j.DepartmentId = p_DeptId) AND (IFNULL(p_EntryType, '') IN ('', '-') OR j.EntryType = p_EntryType)
    AND (IFNULL(p_Periodicity, 0) = 0 OR j.Periodicity = p_Periodicity) AND (IFNULL(p_TitleId, 0) = 0 OR j.JournalId = p_TitleId))
  ORDER BY j.JournalDate DESC, j.SlNo DESC;
END//
DROP PROCEDURE IF EXISTS uspDeleteJournalSubscription//
CREATE PROCEDURE uspDeleteJournalSubscription(IN p_SerialNo INT)
BEGIN
  DELETE FROM tblJournalSubscriptions WHERE SerialNo = p_SerialNo;
END//
DROP PROCEDURE IF EXISTS uspGetDeptIssueBookDetails//
CREATE PROCEDURE uspGetDeptIssueBookDetails(IN p_AccNo VARCHAR(20))
BEGIN
  SELECT x.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, i.IssueId, i.DepartmentId, d.DepartmentName, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI
  FROM tblLibraryDeptIssueDetails x JOIN tblLibraryDeptIssues i ON i.IssueId = x.IssueId JOIN tblDepartments d ON d.DepartmentId = i.DepartmentId
    JOIN tblLibraryAccNumbers a ON a.AccNo = x.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
  WHERE x.AccNo = p_AccNo;
END//
-- TranType T a title, A an author, P a publisher (refused while a book refers to it)
DROP PROCEDURE IF EXISTS uspDeleteBookTitle//
CREATE PROCEDURE uspDeleteBookTitle(IN p_TranType CHAR(1), IN p_PrimaryId INT)
BEGIN
  IF p_TranType = 'T' THEN DELETE FROM tblLibraryBookTitles WHERE TitleId = p_PrimaryId;
  ELSEIF p_TranType = 'A' THEN DELETE FROM tblLibraryBookAuthor WHERE AuthorId = p_PrimaryId;
  ELSEIF p_TranType = 'P' THEN DELETE FROM tblLibraryBookPublisher WHERE PublisherId = p_PrimaryId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetEntryTypes//
CREATE PROCEDURE uspGetEntryTypes(IN p_BookOrJournal CHAR(1))
BEGIN
  SELECT EntryType, EntryTypeName, BookOrJournal FROM tblEntryTypes WHERE p_BookOrJournal IS NULL OR BookOrJournal = p_BookOrJournal ORDER BY EntryTypeName;
END//
DROP PROCEDURE IF EXISTS uspgetpublisherplaces//
CREATE PROCEDURE uspgetpublisherplaces()
BEGIN
  SELECT PlaceId, PlaceName FROM tblPublisherPlaces ORDER BY PlaceName;
END//
-- 0 lendings made between the days (by due date with ConsiderDueDate), only those still out unless returns are included; 1 the count by borrower type
DROP PROCEDURE IF EXISTS uspGetIssuesReport//
CREATE PROCEDURE uspGetIssuesReport(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(20), IN p_IsIncludeReturns TINYINT(1), IN p_ConsiderDueDate TINYINT(1))
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(ufnLenientDate(p_FromDate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(ufnLenientDate(p_ToDate), '2999-12-31');
  DROP TEMPORARY TABLE IF EXISTS tmpIssues;
  CREATE TEMPORARY TABLE tmpIssues AS
    SELECT i.IssueId, i.AccNo, t.Title, IF(i.StudentId IS NULL, 'E', 'S') IssueTo, IFNULL(r.RollNo, e.EmployeeCode) RollNo, IFNULL(r.StudentName, e.EmployeeName) Name,
      IFNULL(b.BranchName, d.DepartmentName) BranchName, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate,
      CASE i.Status WHEN 'I' THEN 'Issued' WHEN 'R' THEN 'Returned' ELSE 'Lost' END Status, i.DOI IssueDate
    FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
      LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId LEFT JOIN tblBranches b ON b.BranchId = r.BranchId
      LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    WHERE IF(IFNULL(p_ConsiderDueDate, 0) = 1, i.DueDate, i.DOI) BETWEEN v_From AND v_To AND (IFNULL(p_IsIncludeReturns, 0) = 1 OR i.Status = 'I');
  SELECT IssueId, AccNo, Title, IssueTo, RollNo, Name, BranchName, DOI, DueDate, Status FROM tmpIssues ORDER BY IssueDate, IssueId;
  SELECT IF(IssueTo = 'S', 'Students', 'Staff') IssuedTo, COUNT(*) NoOfBooks FROM tmpIssues GROUP BY IssueTo;
  DROP TEMPORARY TABLE IF EXISTS tmpIssues;
END//
-- 0 books returned between the days with their fines, 1 the totals
DROP PROCEDURE IF EXISTS uspGetReturnsReport//
CREATE PROCEDURE uspGetReturnsReport(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(20))
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(ufnLenientDate(p_FromDate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(ufnLenientDate(p_ToDate), '2999-12-31');
  SELECT x.ReturnId, x.AccNo, t.Title, IF(x.StudentId IS NULL, 'E', 'S') IssueTo, IFNULL(r.RollNo, e.EmployeeCode) RollNo, IFNULL(r.StudentName, e.EmployeeName) Name,
    DATE_FORMAT(x.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(x.DOR, '%d-%b-%Y') DOR, x.FineAmount, x.PaidAmount
  FROM tblLibraryReturns x JOIN tblLibraryAccNumbers a ON a.AccNo = x.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblRollNumbers r ON r.StudentId = x.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = x.EmployeeId
  WHERE x.DOR BETWEEN v_From AND v_To ORDER BY x.DOR, x.ReturnId;
  SELECT COUNT(*) NoOfBooks, IFNULL(SUM(FineAmount), 0) FineAmount, IFNULL(SUM(PaidAmount), 0) PaidAmount FROM tblLibraryReturns WHERE DOR BETWEEN v_From AND v_To;
END//
-- books bought between the days (invoice date, else the day entered): by title (narrowed by department), by invoice, or their accession numbers only
DROP PROCEDURE IF EXISTS uspGetLibraryReceipts//
CREATE PROCEDURE uspGetLibraryReceipts(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(20), IN p_accnosonly TINYINT(1), IN p_DepartmentId INT, IN p_GroupByInvoiceNo TINYINT(1))
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(ufnLenientDate(p_FromDate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(ufnLenientDate(p_ToDate), '2999-12-31');
  IF IFNULL(p_accnosonly, 0) = 1 THEN
    SELECT a.AccNo, t.Title FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    WHERE IFNULL(k.InvoiceDate, DATE(k.CreatedDate)) BETWEEN v_From AND v_To ORDER BY a.Prefix, a.AccNumber;
  ELSEIF IFNULL(p_GroupByInvoiceNo, 0) = 1 THEN
    SELECT k.InvoiceNo, DATE_FORMAT(MIN(k.InvoiceDate), '%d-%b-%Y') InvoiceDate, su.SupplierName, COUNT(DISTINCT k.SlNo) NoOfTitles, COUNT(a.AccNo) NoOfVolumes,
      SUM(CAST(IFNULL(NULLIF(k.Cost, ''), '0') AS DECIMAL(18,2))) TotalCost
    FROM tblLibraryBooks k JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo LEFT JOIN tblBooksSuppliers su ON su.SupplierId = k.SupplierId
    WHERE IFNULL(k.InvoiceDate, DATE(k.CreatedDate)) BETWEEN v_From AND v_To GROUP BY k.InvoiceNo, su.SupplierName ORDER BY MIN(k.InvoiceDate), k.InvoiceNo;
  ELSE
    SELECT k.SlNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, k.Edition, k.InvoiceNo, DATE_FORMAT(k.InvoiceDate, '%d-%b-%Y') InvoiceDate,
      su.SupplierName, d.DepartmentName, COUNT(a.AccNo) NoOfVolumes, k.Cost, GROUP_CONCAT(a.AccNo ORDER BY a.AccNumber SEPARATOR ', ') AccNos
    FROM tblLibraryBooks k JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo
      LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
      LEFT JOIN tblBooksSuppliers su ON su.SupplierId = k.SupplierId LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
    WHERE IFNULL(k.InvoiceDate, DATE(k.CreatedDate)) BETWEEN v_From AND v_To AND (IFNULL(p_DepartmentId, 0) = 0 OR k.DepartmentId = p_DepartmentId)
    GROUP BY k.SlNo ORDER BY k.InvoiceDate, t.Title;
  END IF;
END//
-- fines charged on returns between the days (narrowed by roll number, accession number); isfinespaid: the fine receipts and what was paid at return
DROP PROCEDURE IF EXISTS uspGetFinesReport//
CREATE PROCEDURE uspGetFinesReport(IN p_FromDate VARCHAR(11), IN p_ToDate VARCHAR(20), IN p_rollno VARCHAR(15), IN p_accno VARCHAR(10), IN p_isfinespaid TINYINT(1))
BEGIN
  DECLARE v_From DATE DEFAULT IFNULL(ufnLenientDate(p_FromDate), '1900-01-01');
  DECLARE v_To DATE DEFAULT IFNULL(ufnLenientDate(p_ToDate), '2999-12-31');
  IF IFNULL(p_isfinespaid, 0) = 0 THEN
    SELECT x.ReturnId, x.AccNo, IFNULL(r.RollNo, e.EmployeeCode) RollNo, IFNULL(r.StudentName, e.EmployeeName) Name, DATE_FORMAT(x.DOI, '%d-%b-%Y') DOI,
      DATE_FORMAT(x.DOR, '%d-%b-%Y') DOR, x.FineAmount, x.PaidAmount, IFNULL(x.FinePayable, x.FineAmount) - x.PaidAmount Balance
    FROM tblLibraryReturns x LEFT JOIN tblRollNumbers r ON r.StudentId = x.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = x.EmployeeId
    WHERE x.FineAmount > 0 AND x.DOR BETWEEN v_From AND v_To AND (p_rollno IS NULL OR r.RollNo = p_rollno) AND (p_accno IS NULL OR x.AccNo = p_accno)
    ORDER BY x.DOR, x.ReturnId;
  ELSE
    SELECT 'R' PaidAt, CAST(f.SerialNo AS CHAR) ReceiptNo, r.RollNo, r.StudentName Name, '' AccNo, DATE_FORMAT(f.DOP, '%d-%b-%Y') PaidOn, f.Amount, f.Remarks, f.DOP PaidDate
    FROM tblLibraryFinePayments f JOIN tblRollNumbers r ON r.StudentId = f.StudentId
    WHERE f.DOP BETWEEN v_From AND v_To AND (p_rollno IS NULL OR r.RollNo = p_rollno) AND p_accno IS NULL
    UNION ALL
    SELECT 'B', '', IFNULL(r.RollNo, e.EmployeeCode), IFNULL(r.StudentName, e.EmployeeName), x.AccNo, DATE_FORMAT(x.DOR, '%d-%b-%Y'), x.PaidAmount, 'Paid at return', x.DOR
    FROM tblLibraryReturns x LEFT JOIN tblRollNumbers r ON r.StudentId = x.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = x.EmployeeId
    WHERE x.PaidAmount > 0 AND x.DOR BETWEEN v_From AND v_To AND (p_rollno IS NULL OR r.RollNo = p_rollno) AND (p_accno IS NULL OR x.AccNo = p_accno)
      AND NOT EXISTS (SELECT 1 FROM tblLibraryFinePayments f WHERE f.StudentId = x.StudentId)
    ORDER BY PaidDate;
  END IF;
END//
-- the accession register, row StartIndex..EndIndex (none: all) in accession order; NoOfRecords gives the count
DROP PROCEDURE IF EXISTS uspShowAccessionRegister//
CREATE PROCEDURE uspShowAccessionRegister(IN p_StartIndex INT, IN p_EndIndex INT, INOUT p_NoOfRecords INT, IN p_category CHAR(2))
BEGIN
  SELECT COUNT(*) INTO p_NoOfRecords FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo WHERE p_category IS NULL OR k.Category = p_category;
  SELECT * FROM (
    SELECT ROW_NUMBER() OVER (ORDER BY a.Prefix, a.AccNumber) RowNo, a.AccNo, DATE_FORMAT(a.CreatedDate, '%d-%b-%Y') AccDate, t.Title,
      IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, pl.PlaceName Place, k.Edition, k.Volume, k.Year, k.NoOfPages, k.Cost,
      su.SupplierName, k.InvoiceNo, DATE_FORMAT(k.InvoiceDate, '%d-%b-%Y') InvoiceDate, k.CallNo, k.ClassNo, k.Category, a.BookType, a.BookStatus, k.Remarks
    FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
      LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
      LEFT JOIN tblPublisherPlaces pl ON pl.PlaceId = k.PlaceId LEFT JOIN tblBooksSuppliers su ON su.SupplierId = k.SupplierId
    WHERE p_category IS NULL OR k.Category = p_category) r
  WHERE p_StartIndex IS NULL OR r.RowNo BETWEEN p_StartIndex AND IFNULL(p_EndIndex, 2147483647) ORDER BY r.RowNo;
END//
-- lendings of a copy (SearchBy A, paged, totalrows the count), of a student by roll number (S: name, branch and semester out), or of a staff member
-- (E: his name in StudentName and code in Semester out)
DROP PROCEDURE IF EXISTS uspGetAccessionNoHistory//
CREATE PROCEDURE uspGetAccessionNoHistory(IN p_SearchValue VARCHAR(15), IN p_SearchBy CHAR(1), IN p_startindex INT, IN p_endindex INT, INOUT p_totalrows INT,
  OUT p_StudentName VARCHAR(100), OUT p_Branch VARCHAR(15), OUT p_Semester VARCHAR(50), IN p_EmployeeId INT, IN p_employeetype CHAR(1))
BEGIN
  DECLARE v_Student INT;
  IF p_SearchBy = 'S' THEN
    SELECT r.StudentId, r.StudentName, b.ShortName, s.SemesterName INTO v_Student, p_StudentName, p_Branch, p_Semester
      FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE r.RollNo = p_SearchValue;
  ELSEIF p_SearchBy = 'E' THEN
    SELECT EmployeeName, EmployeeCode INTO p_StudentName, p_Semester FROM tblEmployees WHERE EmployeeId = p_EmployeeId;
  END IF;
  SELECT COUNT(*) INTO p_totalrows FROM tblLibraryIssues i
    WHERE CASE p_SearchBy WHEN 'S' THEN i.StudentId = v_Student WHEN 'E' THEN i.EmployeeId = p_EmployeeId ELSE i.AccNo = p_SearchValue END;
  SELECT * FROM (
    SELECT ROW_NUMBER() OVER (ORDER BY i.DOI DESC, i.IssueId DESC) RowNo, i.IssueId, i.AccNo, t.Title, IFNULL(r.RollNo, e.EmployeeCode) RollNo,
      IFNULL(r.StudentName, e.EmployeeName) Name, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate, DATE_FORMAT(x.DOR, '%d-%b-%Y') DOR,
      IFNULL(x.FineAmount, 0) FineAmount, i.Renewals, CASE i.Status WHEN 'I' THEN 'Issued' WHEN 'R' THEN 'Returned' ELSE 'Lost' END Status
    FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
      LEFT JOIN tblLibraryReturns x ON x.IssueId = i.IssueId LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
    WHERE CASE p_SearchBy WHEN 'S' THEN i.StudentId = v_Student WHEN 'E' THEN i.EmployeeId = p_EmployeeId ELSE i.AccNo = p_SearchValue END) h
  WHERE p_startindex IS NULL OR h.RowNo BETWEEN p_startindex AND IFNULL(p_endindex, 2147483647) ORDER BY h.RowNo;
END//
DELIMITER ;
