DELIMITER //
-- days a lending is overdue on a day (Sundays left out when the settings say so)
DROP FUNCTION IF EXISTS ufnLibFineDays//
CREATE FUNCTION ufnLibFineDays(p_IssueId INT, p_Date DATE) RETURNS INT READS SQL DATA
BEGIN
  DECLARE v_Due DATE;
  DECLARE d, k INT;
  SELECT DueDate INTO v_Due FROM tblLibraryIssues WHERE IssueId = p_IssueId;
  SET d = GREATEST(IFNULL(DATEDIFF(p_Date, v_Due), 0), 0);
  IF d > 0 AND (SELECT ExcludeSundays FROM tblLibraryFineSettings WHERE Id = 1) = 1 THEN
    SET k = IF(WEEKDAY(v_Due) = 6, 7, 6 - WEEKDAY(v_Due));
    SET d = d - IF(d >= k, (d - k) DIV 7 + 1, 0);
  END IF;
  RETURN d;
END//
-- the fine on a lending returned on a day: book bank and welfare books by the day, others by the three slabs; staff pay none
DROP FUNCTION IF EXISTS ufnLibFine//
CREATE FUNCTION ufnLibFine(p_IssueId INT, p_Date DATE) RETURNS DECIMAL(18,2) READS SQL DATA
BEGIN
  DECLARE d INT DEFAULT ufnLibFineDays(p_IssueId, p_Date);
  DECLARE v_Cat CHAR(1);
  DECLARE v_Student INT;
  SELECT Category, StudentId INTO v_Cat, v_Student FROM tblLibraryIssues WHERE IssueId = p_IssueId;
  IF v_Student IS NULL OR d = 0 THEN RETURN 0; END IF;
  RETURN (SELECT CASE v_Cat WHEN 'B' THEN d * BBFine WHEN 'W' THEN d * SWFine
    ELSE LEAST(d, FinePeriod1) * Period1Fine + GREATEST(LEAST(d, FinePeriod2) - FinePeriod1, 0) * Period2Fine
      + GREATEST(d - GREATEST(FinePeriod2, FinePeriod1), 0) * Period3Fine END FROM tblLibraryFineSettings WHERE Id = 1);
END//
-- a lending's period in days: book bank / welfare categories, staff by teaching or not, students the general period
DROP FUNCTION IF EXISTS ufnLendingDays//
CREATE FUNCTION ufnLendingDays(p_Category CHAR(1), p_EmployeeId INT) RETURNS INT READS SQL DATA
BEGIN
  RETURN (SELECT CASE WHEN p_EmployeeId IS NOT NULL THEN IF((SELECT EmployeeType FROM tblEmployees WHERE EmployeeId = p_EmployeeId) = 'T', TSLPeriod, NTSLPeriod)
    WHEN p_Category = 'B' THEN BBLendingPeriod WHEN p_Category = 'W' THEN SWLendingPeriod ELSE LendingPeriod END FROM tblLibraryFineSettings WHERE Id = 1);
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateProject//
CREATE PROCEDURE uspInsertUpdateProject(IN p_SlNo INT, IN p_TeamSize INT, IN p_CourseId INT, IN p_BranchId INT, IN p_Year INT, IN p_Title VARCHAR(100),
  IN p_ProjectGuide VARCHAR(80), IN p_StudentNames VARCHAR(500), IN p_Place VARCHAR(100))
BEGIN
  IF IFNULL(p_SlNo, 0) = 0 THEN
    INSERT INTO tblLibraryProjects (TeamSize, CourseId, BranchId, Year, Title, ProjectGuide, StudentNames, Place)
      VALUES (p_TeamSize, p_CourseId, NULLIF(p_BranchId, 0), p_Year, p_Title, p_ProjectGuide, p_StudentNames, p_Place);
  ELSE
    UPDATE tblLibraryProjects SET TeamSize = p_TeamSize, CourseId = p_CourseId, BranchId = NULLIF(p_BranchId, 0), Year = p_Year, Title = p_Title,
      ProjectGuide = p_ProjectGuide, StudentNames = p_StudentNames, Place = p_Place WHERE SlNo = p_SlNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetProjectsList//
CREATE PROCEDURE uspGetProjectsList(IN p_SlNo INT)
BEGIN
  SELECT p.SlNo, p.TeamSize, p.CourseId, c.CourseName, p.BranchId, b.BranchName, p.Year, p.Title, p.ProjectGuide, p.StudentNames, p.Place
  FROM tblLibraryProjects p LEFT JOIN tblCourses c ON c.CourseId = p.CourseId LEFT JOIN tblBranches b ON b.BranchId = p.BranchId
  WHERE p_SlNo IS NULL OR p.SlNo = p_SlNo ORDER BY p.Year DESC, p.Title;
END//
DROP PROCEDURE IF EXISTS uspDeleteProject//
CREATE PROCEDURE uspDeleteProject(IN p_SlNo INT)
BEGIN
  DELETE FROM tblLibraryProjects WHERE SlNo = p_SlNo;
END//
-- projecttype I done in the college (no Place), O done outside; Batch is the year
DROP PROCEDURE IF EXISTS uspGetProjectsListByBranch//
CREATE PROCEDURE uspGetProjectsListByBranch(IN p_CourseId INT, IN p_BranchId INT, IN p_Batch INT, IN p_projecttype CHAR(1))
BEGIN
  SELECT p.SlNo, p.Title, p.ProjectGuide, p.StudentNames, p.TeamSize, p.Place, p.Year, b.BranchName, c.CourseName
  FROM tblLibraryProjects p LEFT JOIN tblCourses c ON c.CourseId = p.CourseId LEFT JOIN tblBranches b ON b.BranchId = p.BranchId
  WHERE p.CourseId = p_CourseId AND (p_BranchId IS NULL OR p.BranchId = p_BranchId) AND (p_Batch IS NULL OR p.Year = p_Batch)
    AND (p_projecttype IS NULL OR (p_projecttype = 'O') = (IFNULL(p.Place, '') <> ''))
  ORDER BY b.BranchName, p.Year, p.Title;
END//
-- books out past their due date
DROP PROCEDURE IF EXISTS uspLibraryIssuesDueList//
CREATE PROCEDURE uspLibraryIssuesDueList()
BEGIN
  SELECT i.IssueId, i.AccNo, t.Title, IF(i.StudentId IS NULL, 'E', 'S') IssueTo, IFNULL(r.RollNo, e.EmployeeCode) RollNo, IFNULL(r.StudentName, e.EmployeeName) Name,
    r.BranchId, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate, DATEDIFF(CURDATE(), i.DueDate) OverdueDays,
    ufnLibFine(i.IssueId, CURDATE()) FineAmount, IFNULL(e.CellPhone, '') Phone
  FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
  WHERE i.Status = 'I' AND i.DueDate < CURDATE() ORDER BY i.DueDate, Name;
END//
-- 0 the student, 1 returned lendings with fine still due (fineamount: what is payable now), 2 receipts paid, 3 books out now with the fine so far
DROP PROCEDURE IF EXISTS uspGetStudentLibraryDues//
CREATE PROCEDURE uspGetStudentLibraryDues(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName, s.SemesterName FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId
    LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE r.StudentId = v_Id;
  SELECT x.ReturnId returnid, x.IssueId, x.AccNo, t.Title, DATE_FORMAT(x.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(x.DOR, '%d-%b-%Y') DOR, x.FineAmount ChargedFine,
    IFNULL(x.FinePayable, x.FineAmount) - x.PaidAmount fineamount, x.PaidAmount
  FROM tblLibraryReturns x JOIN tblLibraryAccNumbers a ON a.AccNo = x.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
  WHERE x.StudentId = v_Id AND IFNULL(x.FinePayable, x.FineAmount) > x.PaidAmount ORDER BY x.DOR;
  SELECT SerialNo ReceiptNo, DATE_FORMAT(DOP, '%d-%b-%Y') DOP, Amount, Remarks FROM tblLibraryFinePayments WHERE StudentId = v_Id ORDER BY SerialNo;
  SELECT i.IssueId, i.AccNo, t.Title, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate, ufnLibFine(i.IssueId, CURDATE()) FineAmount
  FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
  WHERE i.StudentId = v_Id AND i.Status = 'I' ORDER BY i.DOI;
END//
-- a fine receipt; the amount settles the oldest dues first; SerialNo is the receipt number
DROP PROCEDURE IF EXISTS uspSaveLibraryFine//
CREATE PROCEDURE uspSaveLibraryFine(IN p_StudentId INT, IN p_DOP VARCHAR(11), IN p_Amount DOUBLE, IN p_Remarks VARCHAR(100), OUT p_SerialNo INT, IN p_userid INT)
BEGIN
  DECLARE v_Rem DECIMAL(18,2) DEFAULT p_Amount;
  DECLARE v_Ret INT;
  DECLARE v_Due DECIMAL(18,2);
  IF IFNULL(p_Amount, 0) <= 0 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Amount must be more than zero'; END IF;
  INSERT INTO tblLibraryFinePayments (StudentId, DOP, Amount, Remarks, UserId) VALUES (p_StudentId, IFNULL(ufnLenientDate(p_DOP), CURDATE()), p_Amount, p_Remarks, p_userid);
  SET p_SerialNo = LAST_INSERT_ID();
  pay: LOOP
    SET v_Ret = NULL;
    SELECT ReturnId, IFNULL(FinePayable, FineAmount) - PaidAmount INTO v_Ret, v_Due FROM tblLibraryReturns
      WHERE StudentId = p_StudentId AND IFNULL(FinePayable, FineAmount) > PaidAmount ORDER BY DOR, ReturnId LIMIT 1;
    IF v_Ret IS NULL OR v_Rem <= 0 THEN LEAVE pay; END IF;
    UPDATE tblLibraryReturns SET PaidAmount = PaidAmount + LEAST(v_Rem, v_Due) WHERE ReturnId = v_Ret;
    SET v_Rem = v_Rem - LEAST(v_Rem, v_Due);
  END LOOP;
END//
-- the borrower (student by roll number, S, or staff by code) and the extra books he may take
DROP PROCEDURE IF EXISTS uspGetStudentExtraIssueBooks//
CREATE PROCEDURE uspGetStudentExtraIssueBooks(IN p_RollNo VARCHAR(15), IN p_StudentOrStaff CHAR(1))
BEGIN
  IF IFNULL(p_StudentOrStaff, 'S') = 'S' THEN
    SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName, s.SemesterName, IFNULL(x.NoOfBooks, 0) NoOfBooks, IF(x.StudentId IS NULL, 'S', 'U') Mode
    FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId
      LEFT JOIN tblExtraIssueBooks x ON x.StudentId = r.StudentId AND x.StudentOrStaff = 'S'
    WHERE r.RollNo = p_RollNo;
  ELSE
    SELECT e.EmployeeId StudentId, e.EmployeeCode RollNo, e.EmployeeName StudentName, d.DepartmentName BranchName, g.Designation SemesterName,
      IFNULL(x.NoOfBooks, 0) NoOfBooks, IF(x.StudentId IS NULL, 'S', 'U') Mode
    FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId
      LEFT JOIN tblExtraIssueBooks x ON x.StudentId = e.EmployeeId AND x.StudentOrStaff = 'E'
    WHERE e.EmployeeCode = p_RollNo;
  END IF;
END//
-- SupplierFor B books / J journals; ids reach the DAL as TinyInt, so a new supplier takes the lowest free number
DROP PROCEDURE IF EXISTS uspInsertUpdateBooksSuppliers//
CREATE PROCEDURE uspInsertUpdateBooksSuppliers(IN p_SupplierId INT, IN p_SupplierName VARCHAR(100), IN p_Address VARCHAR(100), IN p_Phone VARCHAR(15),
  IN p_EmailId VARCHAR(75), IN p_ContactPerson VARCHAR(50), IN p_SupplierFor CHAR(1), IN p_MagazineType CHAR(1))
BEGIN
  IF IFNULL(p_SupplierId, 0) = 0 THEN
    INSERT INTO tblBooksSuppliers (SupplierId, SupplierName, Address, Phone, EmailId, ContactPerson, SupplierFor, MagazineType)
      SELECT IFNULL(MIN(t.Id + 1), 1), p_SupplierName, p_Address, p_Phone, p_EmailId, p_ContactPerson, IFNULL(p_SupplierFor, 'B'), p_MagazineType
      FROM (SELECT 0 Id UNION ALL SELECT SupplierId FROM tblBooksSuppliers) t WHERE NOT EXISTS (SELECT 1 FROM tblBooksSuppliers u WHERE u.SupplierId = t.Id + 1);
  ELSE
    UPDATE tblBooksSuppliers SET SupplierName = p_SupplierName, Address = p_Address, Phone = p_Phone, EmailId = p_EmailId, ContactPerson = p_ContactPerson,
      SupplierFor = IFNULL(p_SupplierFor, SupplierFor), MagazineType = p_MagazineType WHERE SupplierId = p_SupplierId;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspDeleteBooksSupplier//
CREATE PROCEDURE uspDeleteBooksSupplier(IN p_SupplierId INT)
BEGIN
  DELETE FROM tblBooksSuppliers WHERE SupplierId = p_SupplierId;
END//
DROP PROCEDURE IF EXISTS uspGetBooksSuppliersList//
CREATE PROCEDURE uspGetBooksSuppliersList(IN p_SupplierId INT, IN p_SupplierFor CHAR(1))
BEGIN
  SELECT SupplierId, SupplierName, Address, Phone, EmailId, ContactPerson, SupplierFor, MagazineType FROM tblBooksSuppliers
  WHERE (p_SupplierId IS NULL OR SupplierId = p_SupplierId) AND (p_SupplierFor IS NULL OR SupplierFor = p_SupplierFor) ORDER BY SupplierName;
END//
-- the highest accession number used under a prefix (none: numbers without a prefix)
DROP PROCEDURE IF EXISTS uspGetCurrentAccNo//
CREATE PROCEDURE uspGetCurrentAccNo(IN p_Prefix VARCHAR(4))
BEGIN
  SELECT IFNULL(MAX(AccNumber), 0) MaxAccNo FROM tblLibraryAccNumbers WHERE Prefix = IFNULL(p_Prefix, '');
END//
-- a title bought (SlNo 0, or found by UpdateAccNo: new) or its particulars changed. Title, author, publisher and place are taken by id, else by
-- name (added when new). A new entry makes NoOfIssueBooks issue copies and NoOfRefBooks reference copies numbered from StartAccNo (else after
-- the prefix's highest), Prefix before the number (after it with IsApplySuffix); MaxAccNo gives the last number made
DROP PROCEDURE IF EXISTS uspInsertUpdateBook//
CREATE PROCEDURE uspInsertUpdateBook(IN p_SlNo INT, IN p_ClassNo VARCHAR(20), IN p_Title VARCHAR(150), IN p_NoOfIssueBooks INT, IN p_NoOfRefBooks INT,
  IN p_Author VARCHAR(75), IN p_Edition VARCHAR(20), IN p_Volume VARCHAR(20), IN p_Year INT, IN p_Publisher VARCHAR(100), IN p_SupplierId INT, IN p_ISBN VARCHAR(20),
  IN p_Cost VARCHAR(30), IN p_RackNo VARCHAR(10), IN p_SubRackNo VARCHAR(10), IN p_Category CHAR(2), IN p_Type CHAR(1), IN p_Remarks VARCHAR(400), IN p_TitleId INT,
  IN p_AuthorId INT, IN p_PublisherId INT, OUT p_MaxAccNo INT, IN p_DepartmentId INT, IN p_StartAccNo INT, IN p_InvoiceNo VARCHAR(20), IN p_InvoiceDate VARCHAR(11),
  IN p_NoOfPages VARCHAR(20), IN p_Discount DOUBLE, IN p_SizeAndBindingType VARCHAR(10), IN p_Language INT, IN p_SubjectId INT, IN p_UpdateAccNo VARCHAR(10),
  IN p_Prefix VARCHAR(4), IN p_BookType CHAR(2), IN p_CourseId INT, IN p_EncloseType CHAR(2), IN p_NoOfEncloseItems INT, IN p_Currency VARCHAR(5), IN p_CallNo VARCHAR(20),
  IN p_StrAuthorIds VARCHAR(50), IN p_StrAuthorNames VARCHAR(500), IN p_IsApplySuffix TINYINT(1), IN p_StrDeptIds VARCHAR(100), IN p_placeid INT, IN p_placename VARCHAR(50))
BEGIN
  DECLARE v_Sl INT DEFAULT IFNULL(p_SlNo, 0);
  DECLARE v_Title, v_Author, v_Pub, v_Place, n, i INT;
  DECLARE v_Pre VARCHAR(4) DEFAULT IFNULL(p_Prefix, '');
  IF v_Sl = 0 AND IFNULL(p_UpdateAccNo, '') <> '' THEN SELECT SlNo INTO v_Sl FROM tblLibraryAccNumbers WHERE AccNo = p_UpdateAccNo; END IF;
  SET v_Title = NULLIF(p_TitleId, 0);
  IF v_Title IS NULL THEN
    SELECT TitleId INTO v_Title FROM tblLibraryBookTitles WHERE Title = TRIM(p_Title);
    IF v_Title IS NULL THEN
      INSERT INTO tblLibraryBookTitles (Title, CallNo, SubjectId, StrDeptIds) VALUES (TRIM(p_Title), p_CallNo, NULLIF(p_SubjectId, 0), p_StrDeptIds);
      SET v_Title = LAST_INSERT_ID();
    END IF;
  END IF;
  SET v_Author = NULLIF(p_AuthorId, 0);
  IF v_Author IS NULL AND IFNULL(TRIM(IFNULL(p_Author, SUBSTRING_INDEX(p_StrAuthorNames, ',', 1))), '') <> '' THEN
    SELECT AuthorId INTO v_Author FROM tblLibraryBookAuthor WHERE AuthorName = TRIM(IFNULL(p_Author, SUBSTRING_INDEX(p_StrAuthorNames, ',', 1)));
    IF v_Author IS NULL THEN
      INSERT INTO tblLibraryBookAuthor (AuthorName) VALUES (TRIM(IFNULL(p_Author, SUBSTRING_INDEX(p_StrAuthorNames, ',', 1))));
      SET v_Author = LAST_INSERT_ID();
    END IF;
  END IF;
  SET v_Place = NULLIF(p_placeid, 0);
  IF v_Place IS NULL AND IFNULL(TRIM(p_placename), '') <> '' THEN
    SELECT PlaceId INTO v_Place FROM tblPublisherPlaces WHERE PlaceName = TRIM(p_placename);
    IF v_Place IS NULL THEN INSERT INTO tblPublisherPlaces (PlaceName) VALUES (TRIM(p_placename)); SET v_Place = LAST_INSERT_ID(); END IF;
  END IF;
  SET v_Pub = NULLIF(p_PublisherId, 0);
  IF v_Pub IS NULL AND IFNULL(TRIM(p_Publisher), '') <> '' THEN
    SELECT PublisherId INTO v_Pub FROM tblLibraryBookPublisher WHERE PublisherName = TRIM(p_Publisher);
    IF v_Pub IS NULL THEN INSERT INTO tblLibraryBookPublisher (PublisherName, PlaceId) VALUES (TRIM(p_Publisher), v_Place); SET v_Pub = LAST_INSERT_ID(); END IF;
  END IF;
  IF v_Sl > 0 THEN
    UPDATE tblLibraryBooks SET ClassNo = p_ClassNo, TitleId = v_Title, AuthorId = v_Author, Publisher = v_Pub, Edition = p_Edition, Volume = p_Volume, Year = p_Year,
      SupplierId = NULLIF(p_SupplierId, 0), ISBN = p_ISBN, Cost = p_Cost, RackNo = p_RackNo, SubRackNo = p_SubRackNo, Category = p_Category, Type = IFNULL(p_Type, Type),
      Remarks = p_Remarks, DepartmentId = NULLIF(p_DepartmentId, 0), InvoiceNo = p_InvoiceNo, InvoiceDate = ufnLenientDate(p_InvoiceDate), NoOfPages = p_NoOfPages,
      Discount = p_Discount, SizeAndBindingType = p_SizeAndBindingType, Language = p_Language, SubjectId = NULLIF(p_SubjectId, 0), BookType = p_BookType,
      CourseId = NULLIF(p_CourseId, 0), EncloseType = p_EncloseType, NoOfEncloseItems = p_NoOfEncloseItems, Currency = p_Currency, CallNo = p_CallNo,
      StrAuthorIds = p_StrAuthorIds, StrAuthorNames = p_StrAuthorNames, StrDeptIds = p_StrDeptIds, PlaceId = v_Place
    WHERE SlNo = v_Sl;
    SELECT MAX(AccNumber) INTO p_MaxAccNo FROM tblLibraryAccNumbers WHERE SlNo = v_Sl;
  ELSE
    SET n = IFNULL(p_NoOfIssueBooks, 0) + IFNULL(p_NoOfRefBooks, 0);
    IF n <= 0 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No copies given'; END IF;
    SET i = IFNULL(NULLIF(p_StartAccNo, 0), (SELECT IFNULL(MAX(AccNumber), 0) + 1 FROM tblLibraryAccNumbers WHERE Prefix = v_Pre));
    INSERT INTO tblLibraryBooks (ClassNo, TitleId, AuthorId, Publisher, Edition, Volume, Year, SupplierId, ISBN, Cost, RackNo, SubRackNo, Category, Type, Remarks,
      DepartmentId, InvoiceNo, InvoiceDate, NoOfPages, Discount, SizeAndBindingType, Language, SubjectId, BookType, CourseId, EncloseType, NoOfEncloseItems,
      Currency, CallNo, StrAuthorIds, StrAuthorNames, StrDeptIds, PlaceId)
    VALUES (p_ClassNo, v_Title, v_Author, v_Pub, p_Edition, p_Volume, p_Year, NULLIF(p_SupplierId, 0), p_ISBN, p_Cost, p_RackNo, p_SubRackNo, p_Category, p_Type, p_Remarks,
      NULLIF(p_DepartmentId, 0), p_InvoiceNo, ufnLenientDate(p_InvoiceDate), p_NoOfPages, p_Discount, p_SizeAndBindingType, p_Language, NULLIF(p_SubjectId, 0), p_BookType,
      NULLIF(p_CourseId, 0), p_EncloseType, p_NoOfEncloseItems, p_Currency, p_CallNo, p_StrAuthorIds, p_StrAuthorNames, p_StrDeptIds, v_Place);
    SET v_Sl = LAST_INSERT_ID();
    SET n = i + n;
    WHILE i < n DO
      INSERT INTO tblLibraryAccNumbers (AccNo, SlNo, Prefix, AccNumber, BookType)
        VALUES (IF(IFNULL(p_IsApplySuffix, 0) = 1, CONCAT(i, v_Pre), CONCAT(v_Pre, i)), v_Sl, v_Pre, i, IF(n - i <= IFNULL(p_NoOfRefBooks, 0), 'R', 'I'));
      SET i = i + 1;
    END WHILE;
    SET p_MaxAccNo = n - 1;
    SELECT v_Sl INTO @bookSlNo;
  END IF;
END//
-- a row of an imported book list: subject, supplier and publisher place by name (added when new), department and course by name
DROP PROCEDURE IF EXISTS uspImportBooks//
CREATE PROCEDURE uspImportBooks(INOUT p_SlNo INT, IN p_ClassNo VARCHAR(20), IN p_Title VARCHAR(150), IN p_Edition VARCHAR(20), IN p_Volume VARCHAR(20), IN p_Year INT,
  IN p_Publisher VARCHAR(100), IN p_ISBN VARCHAR(20), IN p_Cost VARCHAR(30), IN p_RackNo VARCHAR(10), IN p_SubRackNo VARCHAR(10), IN p_Category CHAR(2),
  IN p_Remarks VARCHAR(400), IN p_InvoiceNo VARCHAR(20), IN p_InvoiceDate VARCHAR(11), IN p_NoOfPages VARCHAR(20), IN p_Discount DOUBLE, IN p_SizeAndBindingType VARCHAR(10),
  IN p_Language INT, IN p_Prefix VARCHAR(4), IN p_BookType CHAR(2), IN p_EncloseType CHAR(2), IN p_NoOfEncloseItems INT, IN p_Currency VARCHAR(5), IN p_CallNo VARCHAR(20),
  IN p_StrAuthorNames VARCHAR(500), IN p_SubjectName VARCHAR(50), IN p_DepartmentName VARCHAR(50), IN p_SupplierName VARCHAR(50), IN p_NoOfIssueBooks INT,
  IN p_NoOfRefBooks INT, IN p_Course VARCHAR(10), IN p_StartAccNo INT, IN p_IsApplySuffix TINYINT(1), IN p_departmentid INT, IN p_publisherplace VARCHAR(50),
  IN p_StrDeptIds VARCHAR(100))
BEGIN
  DECLARE v_Subject, v_Supplier, v_Dept, v_Course, v_Max INT;
  IF IFNULL(TRIM(p_SubjectName), '') <> '' THEN
    SELECT SubjectId INTO v_Subject FROM tblLibrarySubjects WHERE SubjectName = TRIM(p_SubjectName);
    IF v_Subject IS NULL THEN INSERT INTO tblLibrarySubjects (SubjectName) VALUES (TRIM(p_SubjectName)); SET v_Subject = LAST_INSERT_ID(); END IF;
  END IF;
  IF IFNULL(TRIM(p_SupplierName), '') <> '' THEN
    SELECT SupplierId INTO v_Supplier FROM tblBooksSuppliers WHERE SupplierName = TRIM(p_SupplierName);
    IF v_Supplier IS NULL THEN CALL uspInsertUpdateBooksSuppliers(0, TRIM(p_SupplierName), NULL, NULL, NULL, NULL, 'B', NULL);
      SELECT SupplierId INTO v_Supplier FROM tblBooksSuppliers WHERE SupplierName = TRIM(p_SupplierName); END IF;
  END IF;
  SET v_Dept = NULLIF(p_departmentid, 0);
  IF v_Dept IS NULL THEN SELECT DepartmentId INTO v_Dept FROM tblDepartments WHERE DepartmentName = TRIM(p_DepartmentName) OR DepartmentCode = TRIM(p_DepartmentName) LIMIT 1; END IF;
  SELECT CourseId INTO v_Course FROM tblCourses WHERE CourseName = TRIM(p_Course) LIMIT 1;
  SET @bookSlNo = NULL;
  CALL uspInsertUpdateBook(0, p_ClassNo, p_Title, p_NoOfIssueBooks, p_NoOfRefBooks, NULL, p_Edition, p_Volume, p_Year, p_Publisher, v_Supplier, p_ISBN, p_Cost,
    p_RackNo, p_SubRackNo, p_Category, NULL, p_Remarks, NULL, NULL, NULL, v_Max, v_Dept, p_StartAccNo, p_InvoiceNo, p_InvoiceDate, p_NoOfPages, p_Discount,
    p_SizeAndBindingType, p_Language, v_Subject, NULL, p_Prefix, p_BookType, v_Course, p_EncloseType, p_NoOfEncloseItems, p_Currency, p_CallNo, NULL, p_StrAuthorNames,
    p_IsApplySuffix, p_StrDeptIds, NULL, p_publisherplace);
  SET p_SlNo = @bookSlNo;
END//
-- a copy goes (refused while its lendings are on record); its title entry goes with the last copy
DROP PROCEDURE IF EXISTS uspDeleteLibraryBookByAccNo//
CREATE PROCEDURE uspDeleteLibraryBookByAccNo(IN p_AccNo VARCHAR(10))
BEGIN
  DECLARE v_Sl INT;
  SELECT SlNo INTO v_Sl FROM tblLibraryAccNumbers WHERE AccNo = p_AccNo;
  DELETE FROM tblLibraryAccNumbers WHERE AccNo = p_AccNo;
  IF v_Sl IS NOT NULL AND NOT EXISTS (SELECT 1 FROM tblLibraryAccNumbers WHERE SlNo = v_Sl) THEN DELETE FROM tblLibraryBooks WHERE SlNo = v_Sl; END IF;
END//
-- a copy's particulars; IssueStatus: I out on loan, R reference copy (when asked for issue), else its BookStatus (A available, B, M, L, W); N no such copy
DROP PROCEDURE IF EXISTS uspGetBookDetailsByAccNo//
CREATE PROCEDURE uspGetBookDetailsByAccNo(IN p_AccNo VARCHAR(10), OUT p_IssueStatus CHAR(1), IN p_IsForIssue TINYINT(1))
BEGIN
  SET p_IssueStatus = 'N';
  SELECT CASE WHEN EXISTS (SELECT 1 FROM tblLibraryIssues i WHERE i.AccNo = a.AccNo AND i.Status = 'I') THEN 'I'
    WHEN IFNULL(p_IsForIssue, 0) = 1 AND a.BookType = 'R' THEN 'R' ELSE a.BookStatus END INTO p_IssueStatus
  FROM tblLibraryAccNumbers a WHERE a.AccNo = p_AccNo;
  SELECT a.AccNo, a.SlNo, k.TitleId, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, k.AuthorId, p.PublisherName Publisher, k.Publisher PublisherId,
    k.Edition, k.Volume, k.Year, k.ISBN, k.Cost, k.RackNo, k.SubRackNo, k.Category, k.BookType, a.BookType CopyType, a.BookStatus, a.IssueStatus, k.CallNo, k.ClassNo,
    k.DepartmentId, d.DepartmentName, k.SubjectId, s.SubjectName, k.SupplierId, k.InvoiceNo, DATE_FORMAT(k.InvoiceDate, '%d-%b-%Y') InvoiceDate, k.NoOfPages,
    k.Remarks, k.Currency, k.EncloseType, k.NoOfEncloseItems, p_IssueStatus IssueState
  FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
    LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId LEFT JOIN tblLibrarySubjects s ON s.SubjectId = k.SubjectId
  WHERE a.AccNo = p_AccNo;
END//
-- 0 the copies asked for, each with whether it can go out; 1 the student's lendings now; 2 his tickets (course rule and extra books)
DROP PROCEDURE IF EXISTS uspGetBooksForIssue//
CREATE PROCEDURE uspGetBooksForIssue(IN p_StrAccNos VARCHAR(100), IN p_studentid INT)
BEGIN
  SELECT a.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, k.Category, a.BookType, a.BookStatus,
    IF(EXISTS (SELECT 1 FROM tblLibraryIssues i WHERE i.AccNo = a.AccNo AND i.Status = 'I'), 'I', IF(a.BookType = 'R', 'R', a.BookStatus)) IssueStatus
  FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
  WHERE FIND_IN_SET(a.AccNo, REPLACE(p_StrAccNos, ' ', '')) > 0;
  SELECT i.IssueId, i.AccNo, t.Title, i.Category, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate
  FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
  WHERE i.StudentId = p_studentid AND i.Status = 'I' ORDER BY i.DOI;
  SELECT r.StudentId, IFNULL(l.IssueBooks, 0) + IFNULL(x.NoOfBooks, 0) IssueBooks, IFNULL(l.RefBooks, 0) RefBooks, IFNULL(l.BBBooks, 0) BBBooks,
    IFNULL(l.WelfareIssueTickets, 0) WelfareIssueTickets, s.BlockBookIssue
  FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId LEFT JOIN tblLibraryRules l ON l.CourseId = r.CId AND l.DesignationId = 0
    LEFT JOIN tblExtraIssueBooks x ON x.StudentId = r.StudentId AND x.StudentOrStaff = 'S'
  WHERE r.StudentId = p_studentid;
END//
DELIMITER ;
