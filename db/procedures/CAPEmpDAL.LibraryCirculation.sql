DELIMITER //
-- an issue of a journal received (SlNo 0: new); JournalId is the journal's title, SubRefNo its subscription
DROP PROCEDURE IF EXISTS uspInsertJournal//
CREATE PROCEDURE uspInsertJournal(IN p_SlNo INT, IN p_DepartmentId INT, IN p_EntryType CHAR(2), IN p_Coverage CHAR(1), IN p_NoOfCopies INT, IN p_Publisher INT,
  IN p_Supplier INT, IN p_Periodicity INT, IN p_JournalDate VARCHAR(11), IN p_Volume VARCHAR(10), IN p_SerialNo VARCHAR(10), IN p_ReceivedBy VARCHAR(50),
  IN p_JournalId INT, IN p_ReceivedDate VARCHAR(11), IN p_Cost DOUBLE, IN p_Accessories CHAR(2), IN p_NoOfAccessories INT, IN p_SubRefNo INT, IN p_Currency VARCHAR(5))
BEGIN
  IF IFNULL(p_SlNo, 0) = 0 THEN
    INSERT INTO tblJournals (SubRefNo, JournalId, DepartmentId, EntryType, Coverage, NoOfCopies, Publisher, Supplier, Periodicity, JournalDate, Volume, SerialNo,
      ReceivedBy, ReceivedDate, Cost, Accessories, NoOfAccessories, Currency)
    VALUES (NULLIF(p_SubRefNo, 0), p_JournalId, NULLIF(p_DepartmentId, 0), p_EntryType, p_Coverage, IFNULL(p_NoOfCopies, 1), NULLIF(p_Publisher, 0), NULLIF(p_Supplier, 0),
      NULLIF(p_Periodicity, 0), ufnLenientDate(p_JournalDate), p_Volume, p_SerialNo, p_ReceivedBy, IFNULL(ufnLenientDate(p_ReceivedDate), CURDATE()), p_Cost, p_Accessories,
      p_NoOfAccessories, p_Currency);
  ELSE
    UPDATE tblJournals SET SubRefNo = NULLIF(p_SubRefNo, 0), JournalId = p_JournalId, DepartmentId = NULLIF(p_DepartmentId, 0), EntryType = p_EntryType, Coverage = p_Coverage,
      NoOfCopies = IFNULL(p_NoOfCopies, 1), Publisher = NULLIF(p_Publisher, 0), Supplier = NULLIF(p_Supplier, 0), Periodicity = NULLIF(p_Periodicity, 0),
      JournalDate = ufnLenientDate(p_JournalDate), Volume = p_Volume, SerialNo = p_SerialNo, ReceivedBy = p_ReceivedBy, ReceivedDate = IFNULL(ufnLenientDate(p_ReceivedDate), ReceivedDate),
      Cost = p_Cost, Accessories = p_Accessories, NoOfAccessories = p_NoOfAccessories, Currency = p_Currency WHERE SlNo = p_SlNo;
  END IF;
END//
-- mode U changes a received issue, D removes it
DROP PROCEDURE IF EXISTS uspUpdateJournal//
CREATE PROCEDURE uspUpdateJournal(IN p_mode CHAR(1), IN p_SlNo INT, IN p_Volume VARCHAR(10), IN p_SerialNo VARCHAR(10), IN p_JournalDate VARCHAR(11),
  IN p_InsertedDate VARCHAR(11), IN p_Accessories VARCHAR(2), IN p_NoOfAcc INT)
BEGIN
  IF p_mode = 'D' THEN DELETE FROM tblJournals WHERE SlNo = p_SlNo;
  ELSE
    UPDATE tblJournals SET Volume = p_Volume, SerialNo = p_SerialNo, JournalDate = ufnLenientDate(p_JournalDate), ReceivedDate = IFNULL(ufnLenientDate(p_InsertedDate), ReceivedDate),
      Accessories = IFNULL(p_Accessories, Accessories), NoOfAccessories = IFNULL(p_NoOfAcc, NoOfAccessories) WHERE SlNo = p_SlNo;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetJournalTitles//
CREATE PROCEDURE uspGetJournalTitles(IN p_SearchWord VARCHAR(100))
BEGIN
  SELECT TitleId, Title FROM tblJournalTitles WHERE IFNULL(p_SearchWord, '') = '' OR Title LIKE CONCAT('%', p_SearchWord, '%') ORDER BY Title;
END//
-- titles subscribed for a department (0: all) with the given periodicity (0: any), entry type and coverage
DROP PROCEDURE IF EXISTS uspSearchJournalTitles//
CREATE PROCEDURE uspSearchJournalTitles(IN p_DeptId INT, IN p_EntryType CHAR(2), IN p_Periodicity INT, IN p_Coverage CHAR(1))
BEGIN
  SELECT DISTINCT t.TitleId, t.Title, s.Periodicity, p.Periodicity PeriodicityName, s.EntryType, s.IndOrForeign Coverage
  FROM tblJournalSubscriptions s JOIN tblJournalTitles t ON t.TitleId = s.TitleId JOIN tblJournalPeriodicities p ON p.PeriodicityId = s.Periodicity
  WHERE (IFNULL(p_DeptId, 0) = 0 OR s.DepartmentId = p_DeptId) AND (IFNULL(p_Periodicity, 0) = 0 OR s.Periodicity = p_Periodicity)
    AND (IFNULL(p_EntryType, '') IN ('', '-') OR s.EntryType = p_EntryType) AND (p_Coverage IS NULL OR s.IndOrForeign = p_Coverage)
  ORDER BY t.Title;
END//
-- 0 the student and whether he may borrow, 1 his books out now with the fine so far, 2 his tickets and how many are used
DROP PROCEDURE IF EXISTS uspGetStudentBookIssues//
CREATE PROCEDURE uspGetStudentBookIssues(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.BranchName, s.SemesterName, r.SectionId, st.BlockBookIssue, r.BookBank, st.Photo
  FROM tblRollNumbers r JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblBranches b ON b.BranchId = r.BranchId LEFT JOIN tblSemesters s ON s.SemesterId = r.SemesterId
  WHERE r.StudentId = v_Id;
  SELECT i.IssueId, i.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, i.Category, i.IssueType, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI,
    DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate, i.Renewals, ufnLibFineDays(i.IssueId, CURDATE()) FineDays, ufnLibFine(i.IssueId, CURDATE()) FineAmount
  FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
  WHERE i.StudentId = v_Id AND i.Status = 'I' ORDER BY i.DOI;
  SELECT IFNULL(l.IssueBooks, 0) + IFNULL(x.NoOfBooks, 0) IssueBooks, IFNULL(l.RefBooks, 0) RefBooks, IFNULL(l.BBBooks, 0) BBBooks, IFNULL(l.WelfareIssueTickets, 0) WelfareIssueTickets,
    (SELECT COUNT(*) FROM tblLibraryIssues i WHERE i.StudentId = v_Id AND i.Status = 'I' AND i.Category = 'G' AND i.IssueType = 'I') UsedIssueBooks,
    (SELECT COUNT(*) FROM tblLibraryIssues i WHERE i.StudentId = v_Id AND i.Status = 'I' AND i.IssueType = 'R') UsedRefBooks,
    (SELECT COUNT(*) FROM tblLibraryIssues i WHERE i.StudentId = v_Id AND i.Status = 'I' AND i.Category = 'B') UsedBBBooks,
    (SELECT COUNT(*) FROM tblLibraryIssues i WHERE i.StudentId = v_Id AND i.Status = 'I' AND i.Category = 'W') UsedWelfareBooks
  FROM tblRollNumbers r LEFT JOIN tblLibraryRules l ON l.CourseId = r.CId AND l.DesignationId = 0 LEFT JOIN tblExtraIssueBooks x ON x.StudentId = r.StudentId AND x.StudentOrStaff = 'S'
  WHERE r.StudentId = v_Id;
END//
-- lends the comma separated copies to a student (else a staff member). Category G general / B book bank / W welfare; issuetypes I or R (reference)
-- per copy; StrDueDate a due date per copy (else the lending period from DOI). Refused: a copy out, lost or a reference copy lent as I, a blocked
-- student, or more books than the course's (designation's) rule allows
DROP PROCEDURE IF EXISTS uspInsertBookIssue//
CREATE PROCEDURE uspInsertBookIssue(IN p_AccNos VARCHAR(100), IN p_StudentId INT, IN p_EmployeeId INT, IN p_Category CHAR(1), IN p_DOI VARCHAR(11),
  IN p_StrDueDate VARCHAR(200), IN p_IssuedBy INT, IN p_issuetypes VARCHAR(50))
BEGIN
  DECLARE v_Acc VARCHAR(10);
  DECLARE v_Type CHAR(1);
  DECLARE v_Cat CHAR(1) DEFAULT IFNULL(p_Category, 'G');
  DECLARE v_DOI DATE DEFAULT IFNULL(ufnLenientDate(p_DOI), CURDATE());
  DECLARE v_Emp INT DEFAULT IF(p_StudentId IS NULL, p_EmployeeId, NULL);
  DECLARE v_Due DATE;
  DECLARE v_Limit, v_Used INT;
  DECLARE n, v_New, pass INT DEFAULT 0;
  DECLARE v_List VARCHAR(100) DEFAULT REPLACE(TRIM(BOTH ',' FROM IFNULL(p_AccNos, '')), ' ', '');
  DECLARE c INT DEFAULT 1 + LENGTH(v_List) - LENGTH(REPLACE(v_List, ',', ''));
  IF v_List = '' THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No books given'; END IF;
  IF p_StudentId IS NULL AND p_EmployeeId IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No borrower given'; END IF;
  IF (SELECT BlockBookIssue FROM tblStudents WHERE StudentId = p_StudentId) = 1 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Book issue is blocked for this student'; END IF;
  IF p_StudentId IS NOT NULL THEN
    SELECT CASE v_Cat WHEN 'B' THEN l.BBBooks WHEN 'W' THEN l.WelfareIssueTickets ELSE l.IssueBooks + IFNULL(x.NoOfBooks, 0) END INTO v_Limit
      FROM tblRollNumbers r JOIN tblLibraryRules l ON l.CourseId = r.CId AND l.DesignationId = 0
      LEFT JOIN tblExtraIssueBooks x ON x.StudentId = r.StudentId AND x.StudentOrStaff = 'S' WHERE r.StudentId = p_StudentId;
    SELECT COUNT(*) INTO v_Used FROM tblLibraryIssues WHERE StudentId = p_StudentId AND Status = 'I' AND Category = v_Cat AND IssueType = 'I';
  ELSE
    SELECT l.IssueBooks + IFNULL(x.NoOfBooks, 0) INTO v_Limit FROM tblEmployees e JOIN tblLibraryRules l ON l.DesignationId = e.DesignationId AND l.CourseId = 0
      LEFT JOIN tblExtraIssueBooks x ON x.StudentId = e.EmployeeId AND x.StudentOrStaff = 'E' WHERE e.EmployeeId = p_EmployeeId;
    SELECT COUNT(*) INTO v_Used FROM tblLibraryIssues WHERE EmployeeId = p_EmployeeId AND Status = 'I' AND IssueType = 'I';
  END IF;
  -- pass 1 checks every copy, pass 2 lends them, so a refusal leaves nothing half done
  WHILE pass < 2 DO
    SET pass = pass + 1, n = 1;
    WHILE n <= c DO
      SET v_Acc = SUBSTRING_INDEX(SUBSTRING_INDEX(v_List, ',', n), ',', -1);
      SET v_Type = IFNULL(NULLIF(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(p_issuetypes, ''), ',', n), ',', -1)), ''), 'I');
      IF pass = 1 THEN
        IF NOT EXISTS (SELECT 1 FROM tblLibraryAccNumbers WHERE AccNo = v_Acc) THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such accession number'; END IF;
        IF EXISTS (SELECT 1 FROM tblLibraryIssues WHERE AccNo = v_Acc AND Status = 'I')
           OR EXISTS (SELECT 1 FROM tblLibraryAccNumbers WHERE AccNo = v_Acc AND (BookStatus <> 'A' OR (BookType = 'R' AND v_Type <> 'R'))) THEN
          SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Book is not available for issue';
        END IF;
        IF v_Type = 'I' THEN SET v_New = v_New + 1; END IF;
      ELSE
        SET v_Due = ufnLenientDate(TRIM(SUBSTRING_INDEX(SUBSTRING_INDEX(IFNULL(p_StrDueDate, ''), ',', n), ',', -1)));
        IF v_Due IS NULL THEN SET v_Due = DATE_ADD(v_DOI, INTERVAL IF(v_Type = 'R', 1, ufnLendingDays(v_Cat, v_Emp)) DAY); END IF;
        INSERT INTO tblLibraryIssues (AccNo, StudentId, EmployeeId, Category, IssueType, DOI, DueDate, IssuedBy)
          VALUES (v_Acc, p_StudentId, v_Emp, v_Cat, v_Type, v_DOI, v_Due, NULLIF(p_IssuedBy, 0));
        UPDATE tblLibraryAccNumbers SET IssueStatus = 'Y' WHERE AccNo = v_Acc;
      END IF;
      SET n = n + 1;
    END WHILE;
    IF pass = 1 AND v_Used + v_New > v_Limit THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Books exceed the tickets allowed'; END IF;
  END WHILE;
END//
-- 0 the staff member, 1 his books out now, 2 his tickets
DROP PROCEDURE IF EXISTS uspGetStaffBookIssues//
CREATE PROCEDURE uspGetStaffBookIssues(IN p_EmployeeCode VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  SELECT EmployeeId INTO v_Id FROM tblEmployees WHERE EmployeeCode = p_EmployeeCode;
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, d.DepartmentName, g.Designation, e.EmployeeType, e.Status, e.Photo
  FROM tblEmployees e LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId WHERE e.EmployeeId = v_Id;
  SELECT i.IssueId, i.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, i.IssueType, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate, i.Renewals
  FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
  WHERE i.EmployeeId = v_Id AND i.Status = 'I' ORDER BY i.DOI;
  SELECT IFNULL(l.IssueBooks, 0) + IFNULL(x.NoOfBooks, 0) IssueBooks, IFNULL(l.RefBooks, 0) RefBooks,
    (SELECT COUNT(*) FROM tblLibraryIssues i WHERE i.EmployeeId = v_Id AND i.Status = 'I' AND i.IssueType = 'I') UsedIssueBooks
  FROM tblEmployees e LEFT JOIN tblLibraryRules l ON l.DesignationId = e.DesignationId AND l.CourseId = 0
    LEFT JOIN tblExtraIssueBooks x ON x.StudentId = e.EmployeeId AND x.StudentOrStaff = 'E' WHERE e.EmployeeId = v_Id;
END//
-- with IssueId: that lending with its fine as of today (one table); else 0 the copy, 1 its lending now (borrower, dates, fine),
-- and for the cross-check 2 its last lendings
DROP PROCEDURE IF EXISTS uspGetIssueBookDetails//
CREATE PROCEDURE uspGetIssueBookDetails(IN p_AccNo VARCHAR(10), IN p_IssueId INT, IN p_StudentType CHAR(1), IN p_forcrosscheck TINYINT(1))
BEGIN
  IF IFNULL(p_IssueId, 0) > 0 THEN
    SELECT i.IssueId, i.AccNo, t.Title, IF(i.StudentId IS NULL, 'E', 'S') IssueTo, IFNULL(i.StudentId, i.EmployeeId) Id, IFNULL(r.RollNo, e.EmployeeCode) RollNo,
      IFNULL(r.StudentName, e.EmployeeName) Name, i.Category, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate, i.Renewals,
      ufnLibFineDays(i.IssueId, CURDATE()) FineDays, ufnLibFine(i.IssueId, CURDATE()) FineAmount, i.Status
    FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
      LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
    WHERE i.IssueId = p_IssueId AND (p_StudentType IS NULL OR (p_StudentType = 'S') = (i.StudentId IS NOT NULL));
  ELSE
    SELECT a.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, k.Edition, k.Category, a.BookType, a.BookStatus, k.CallNo, k.RackNo
    FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
      LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
    WHERE a.AccNo = p_AccNo;
    SELECT i.IssueId, i.AccNo, IF(i.StudentId IS NULL, 'E', 'S') IssueTo, IFNULL(i.StudentId, i.EmployeeId) Id, IFNULL(r.RollNo, e.EmployeeCode) RollNo,
      IFNULL(r.StudentName, e.EmployeeName) Name, b.BranchName, i.Category, i.IssueType, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate,
      i.Renewals, ufnLibFineDays(i.IssueId, CURDATE()) FineDays, ufnLibFine(i.IssueId, CURDATE()) FineAmount
    FROM tblLibraryIssues i LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId LEFT JOIN tblBranches b ON b.BranchId = r.BranchId
      LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
    WHERE i.AccNo = p_AccNo AND i.Status = 'I';
    IF IFNULL(p_forcrosscheck, 0) = 1 THEN
      SELECT i.IssueId, IFNULL(r.RollNo, e.EmployeeCode) RollNo, IFNULL(r.StudentName, e.EmployeeName) Name, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI,
        DATE_FORMAT(x.DOR, '%d-%b-%Y') DOR, i.Status
      FROM tblLibraryIssues i LEFT JOIN tblLibraryReturns x ON x.IssueId = i.IssueId LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId
        LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
      WHERE i.AccNo = p_AccNo ORDER BY i.DOI DESC, i.IssueId DESC LIMIT 5;
    END IF;
  END IF;
END//
-- the copies (comma separated) out now, with the fine if returned on ReturnDate (else today)
DROP PROCEDURE IF EXISTS uspGetIssueBooks//
CREATE PROCEDURE uspGetIssueBooks(IN p_StrAccNo VARCHAR(100), IN p_ReturnDate VARCHAR(11))
BEGIN
  DECLARE v_Date DATE DEFAULT IFNULL(ufnLenientDate(p_ReturnDate), CURDATE());
  SELECT i.IssueId, i.AccNo, t.Title, IF(i.StudentId IS NULL, 'E', 'S') IssueTo, IFNULL(i.StudentId, i.EmployeeId) Id, IFNULL(r.RollNo, e.EmployeeCode) RollNo,
    IFNULL(r.StudentName, e.EmployeeName) Name, DATE_FORMAT(i.DOI, '%d-%b-%Y') DOI, DATE_FORMAT(i.DueDate, '%d-%b-%Y') DueDate,
    ufnLibFineDays(i.IssueId, v_Date) FineDays, ufnLibFine(i.IssueId, v_Date) FineAmount
  FROM tblLibraryIssues i JOIN tblLibraryAccNumbers a ON a.AccNo = i.AccNo JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblRollNumbers r ON r.StudentId = i.StudentId LEFT JOIN tblEmployees e ON e.EmployeeId = i.EmployeeId
  WHERE i.Status = 'I' AND FIND_IN_SET(i.AccNo, REPLACE(p_StrAccNo, ' ', '')) > 0 ORDER BY i.AccNo;
END//
DROP PROCEDURE IF EXISTS uspGetLibraryFine//
CREATE PROCEDURE uspGetLibraryFine(IN p_StudentId INT, IN p_IssueId INT, IN p_ReturnDate DATETIME, OUT p_FineAmount DOUBLE, OUT p_FineDays INT)
BEGIN
  SET p_FineDays = ufnLibFineDays(p_IssueId, IFNULL(DATE(p_ReturnDate), CURDATE()));
  SET p_FineAmount = ufnLibFine(p_IssueId, IFNULL(DATE(p_ReturnDate), CURDATE()));
END//
-- a copy comes back: its lending now (by IssueId, else by AccNo) is closed with the fine charged and paid; DOR defaults to today
DROP PROCEDURE IF EXISTS uspInsertBookReturn//
CREATE PROCEDURE uspInsertBookReturn(IN p_StudentId INT, IN p_EmployeeId INT, IN p_AccNo VARCHAR(10), IN p_FineAmount DOUBLE, IN p_PaidAmount DOUBLE,
  IN p_IssueDate VARCHAR(11), IN p_IssueId INT, IN p_DOR VARCHAR(11), IN p_UserId INT)
BEGIN
  DECLARE v_Issue INT;
  DECLARE v_Acc VARCHAR(10);
  SELECT IssueId, AccNo INTO v_Issue, v_Acc FROM tblLibraryIssues
    WHERE Status = 'I' AND ((IFNULL(p_IssueId, 0) > 0 AND IssueId = p_IssueId) OR (IFNULL(p_IssueId, 0) = 0 AND AccNo = p_AccNo)) LIMIT 1;
  IF v_Issue IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Book is not issued'; END IF;
  UPDATE tblLibraryIssues SET Status = 'R' WHERE IssueId = v_Issue;
  INSERT INTO tblLibraryReturns (IssueId, AccNo, StudentId, EmployeeId, DOI, DOR, FineAmount, PaidAmount, UserId)
    SELECT i.IssueId, i.AccNo, i.StudentId, i.EmployeeId, i.DOI, IFNULL(ufnLenientDate(p_DOR), CURDATE()), IFNULL(p_FineAmount, 0), IFNULL(p_PaidAmount, 0), NULLIF(p_UserId, 0)
    FROM tblLibraryIssues i WHERE i.IssueId = v_Issue;
  UPDATE tblLibraryAccNumbers SET IssueStatus = 'N' WHERE AccNo = v_Acc AND BookStatus = 'A';
END//
DROP PROCEDURE IF EXISTS uspSaveBulkBookReturn//
CREATE PROCEDURE uspSaveBulkBookReturn(IN p_AccNo VARCHAR(10), IN p_FineAmount DOUBLE, IN p_PaidAmount DOUBLE, IN p_IssueDate VARCHAR(11), IN p_IssueId INT,
  IN p_StudentId INT, IN p_EmployeeId INT, IN p_DOR VARCHAR(11), IN p_UserId INT)
BEGIN
  CALL uspInsertBookReturn(NULLIF(p_StudentId, 0), NULLIF(p_EmployeeId, 0), p_AccNo, p_FineAmount, p_PaidAmount, p_IssueDate, p_IssueId, p_DOR, p_UserId);
END//
-- a lending renewed from RenewalDate (else today) for another lending period, up to the renewals allowed; the fine due so far is kept with it
DROP PROCEDURE IF EXISTS uspInsertBookRenewal//
CREATE PROCEDURE uspInsertBookRenewal(IN p_IssueId INT, IN p_FineAmount DOUBLE, IN p_RenewalDate VARCHAR(11), IN p_FinePaid DOUBLE, IN p_userid INT)
BEGIN
  DECLARE v_Date DATE DEFAULT IFNULL(ufnLenientDate(p_RenewalDate), CURDATE());
  IF NOT EXISTS (SELECT 1 FROM tblLibraryIssues WHERE IssueId = p_IssueId AND Status = 'I') THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Book is not issued'; END IF;
  IF (SELECT i.Renewals FROM tblLibraryIssues i WHERE i.IssueId = p_IssueId) >= (SELECT NoOfRenewals FROM tblLibraryFineSettings WHERE Id = 1) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No more renewals allowed';
  END IF;
  INSERT INTO tblLibraryRenewals (IssueId, RenewalDate, OldDueDate, FineAmount, FinePaid, UserId)
    SELECT IssueId, v_Date, DueDate, IFNULL(p_FineAmount, 0), IFNULL(p_FinePaid, IFNULL(p_FineAmount, 0)), NULLIF(p_userid, 0) FROM tblLibraryIssues WHERE IssueId = p_IssueId;
  UPDATE tblLibraryIssues SET Renewals = Renewals + 1, DueDate = DATE_ADD(v_Date, INTERVAL ufnLendingDays(Category, IF(StudentId IS NULL, EmployeeId, NULL)) DAY)
    WHERE IssueId = p_IssueId;
END//
DROP PROCEDURE IF EXISTS uspInsertBulkBookRenewal//
CREATE PROCEDURE uspInsertBulkBookRenewal(IN p_FineAmount DOUBLE, IN p_IssueId INT, IN p_StudentId INT, IN p_FinePaid DOUBLE, IN p_RenewalDate VARCHAR(11), IN p_userid INT)
BEGIN
  CALL uspInsertBookRenewal(p_IssueId, p_FineAmount, p_RenewalDate, p_FinePaid, p_userid);
END//
-- a copy lost by its borrower: the lending closes as lost; a copy replaced stays in stock, else it is marked lost
DROP PROCEDURE IF EXISTS uspInsertLostBook//
CREATE PROCEDURE uspInsertLostBook(IN p_StudentId INT, IN p_EmployeeId INT, IN p_IssueId INT, IN p_AccNo VARCHAR(10), IN p_ReplacementStatus TINYINT(1),
  IN p_FineAmount INT, IN p_ReplacementCharges INT, IN p_AmountBeingPaid INT)
BEGIN
  DECLARE v_Issue INT;
  SELECT IssueId INTO v_Issue FROM tblLibraryIssues WHERE Status = 'I' AND AccNo = p_AccNo AND (IFNULL(p_IssueId, 0) = 0 OR IssueId = p_IssueId) LIMIT 1;
  IF v_Issue IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Book is not issued'; END IF;
  INSERT INTO tblLostBooks (IssueId, AccNo, StudentId, EmployeeId, ReplacementStatus, FineAmount, ReplacementCharges, AmountPaid, LostDate)
    VALUES (v_Issue, p_AccNo, p_StudentId, p_EmployeeId, IFNULL(p_ReplacementStatus, 0), IFNULL(p_FineAmount, 0), IFNULL(p_ReplacementCharges, 0), IFNULL(p_AmountBeingPaid, 0), CURDATE());
  UPDATE tblLibraryIssues SET Status = 'L' WHERE IssueId = v_Issue;
  UPDATE tblLibraryAccNumbers SET BookStatus = IF(IFNULL(p_ReplacementStatus, 0) = 1, 'A', 'L'), IssueStatus = IF(IFNULL(p_ReplacementStatus, 0) = 1, 'N', 'Y')
    WHERE AccNo = p_AccNo;
END//
-- titles found: SearchBy T title, A author, P publisher, S subject (or CallNo), I ISBN, N accession number, D department (SearchWord its id),
-- C course (CourseId); category narrows; each with its copies and those in
DROP PROCEDURE IF EXISTS uspBookSearch//
CREATE PROCEDURE uspBookSearch(IN p_SearchBy CHAR(1), IN p_SearchWord VARCHAR(50), IN p_category CHAR(2), IN p_CallNo VARCHAR(10), IN p_CourseId INT)
BEGIN
  DECLARE w VARCHAR(52) DEFAULT CONCAT('%', IFNULL(p_SearchWord, ''), '%');
  SELECT k.SlNo, k.TitleId, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, k.Edition, k.Year, k.CallNo, k.Category, k.ISBN,
    s.SubjectName, d.DepartmentName, COUNT(a.AccNo) NoOfCopies, SUM(a.IssueStatus = 'N' AND a.BookStatus = 'A') Available,
    GROUP_CONCAT(a.AccNo ORDER BY a.AccNumber SEPARATOR ', ') AccNos
  FROM tblLibraryBooks k JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId JOIN tblLibraryAccNumbers a ON a.SlNo = k.SlNo
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
    LEFT JOIN tblLibrarySubjects s ON s.SubjectId = k.SubjectId LEFT JOIN tblDepartments d ON d.DepartmentId = k.DepartmentId
  WHERE (p_category IS NULL OR k.Category = p_category) AND (p_CourseId IS NULL OR k.CourseId = p_CourseId) AND (p_CallNo IS NULL OR k.CallNo LIKE CONCAT(p_CallNo, '%'))
    AND CASE p_SearchBy WHEN 'T' THEN t.Title LIKE w WHEN 'A' THEN IFNULL(k.StrAuthorNames, au.AuthorName) LIKE w WHEN 'P' THEN p.PublisherName LIKE w
      WHEN 'S' THEN (s.SubjectName LIKE w OR k.CallNo LIKE w OR t.Title LIKE w) WHEN 'I' THEN k.ISBN LIKE w
      WHEN 'N' THEN k.SlNo IN (SELECT SlNo FROM tblLibraryAccNumbers WHERE AccNo = p_SearchWord)
      WHEN 'D' THEN (IFNULL(p_SearchWord, '0') IN ('', '0') OR k.DepartmentId = p_SearchWord OR FIND_IN_SET(p_SearchWord, k.StrDeptIds) > 0)
      WHEN 'C' THEN TRUE ELSE t.Title LIKE w END
  GROUP BY k.SlNo ORDER BY t.Title, k.Edition;
END//
DROP PROCEDURE IF EXISTS uspGetBookTitlesByCallNo//
CREATE PROCEDURE uspGetBookTitlesByCallNo(IN p_CallNo VARCHAR(20), IN p_Title VARCHAR(75))
BEGIN
  SELECT t.TitleId, t.Title, t.CallNo, t.SubjectId, s.SubjectName, t.StrDeptIds FROM tblLibraryBookTitles t LEFT JOIN tblLibrarySubjects s ON s.SubjectId = t.SubjectId
  WHERE (IFNULL(p_CallNo, '') = '' OR t.CallNo LIKE CONCAT(p_CallNo, '%')) AND (IFNULL(p_Title, '') = '' OR t.Title LIKE CONCAT('%', p_Title, '%')) ORDER BY t.Title;
END//
DROP PROCEDURE IF EXISTS uspGetBookAuthors//
CREATE PROCEDURE uspGetBookAuthors(IN p_Author VARCHAR(20))
BEGIN
  SELECT AuthorId, AuthorName FROM tblLibraryBookAuthor WHERE IFNULL(p_Author, '') = '' OR AuthorName LIKE CONCAT('%', p_Author, '%') ORDER BY AuthorName;
END//
DROP PROCEDURE IF EXISTS uspGetBookPublishers//
CREATE PROCEDURE uspGetBookPublishers(IN p_Publisher VARCHAR(20))
BEGIN
  SELECT p.PublisherId, p.PublisherName, p.PlaceId, pl.PlaceName FROM tblLibraryBookPublisher p LEFT JOIN tblPublisherPlaces pl ON pl.PlaceId = p.PlaceId
  WHERE IFNULL(p_Publisher, '') = '' OR p.PublisherName LIKE CONCAT('%', p_Publisher, '%') ORDER BY p.PublisherName;
END//
-- a purchase order: its lines come as the DataSet's XML (<PODs><POTable><Title/><Author/><Publisher/><Edition/><Quantity/><Cost/></POTable>...);
-- the requisition it answers is marked ordered
DROP PROCEDURE IF EXISTS uspInserLibraryPO//
CREATE PROCEDURE uspInserLibraryPO(IN p_PONumber VARCHAR(20), IN p_PODate VARCHAR(11), IN p_Remarks VARCHAR(200), IN p_PODetailsXML TEXT, IN p_SupplierId INT,
  IN p_SubjectId INT, IN p_RequisitionId INT)
BEGIN
  DECLARE v_Id INT;
  DECLARE n INT DEFAULT 1;
  DECLARE c INT DEFAULT ExtractValue(p_PODetailsXML, 'count(/PODs/POTable)');
  IF c = 0 THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No books in the order'; END IF;
  INSERT INTO tblLibraryPO (PONumber, PODate, Remarks, SupplierId, SubjectId, RequisitionId)
    VALUES (p_PONumber, IFNULL(ufnLenientDate(p_PODate), CURDATE()), p_Remarks, NULLIF(p_SupplierId, 0), NULLIF(p_SubjectId, 0), NULLIF(p_RequisitionId, 0));
  SET v_Id = LAST_INSERT_ID();
  WHILE n <= c DO
    INSERT INTO tblLibraryPODetails (POId, Title, Author, Publisher, Edition, Quantity, Cost)
      VALUES (v_Id, ExtractValue(p_PODetailsXML, CONCAT('/PODs/POTable[', n, ']/Title')), NULLIF(ExtractValue(p_PODetailsXML, CONCAT('/PODs/POTable[', n, ']/Author')), ''),
        NULLIF(ExtractValue(p_PODetailsXML, CONCAT('/PODs/POTable[', n, ']/Publisher')), ''), NULLIF(ExtractValue(p_PODetailsXML, CONCAT('/PODs/POTable[', n, ']/Edition')), ''),
        IFNULL(NULLIF(ExtractValue(p_PODetailsXML, CONCAT('/PODs/POTable[', n, ']/Quantity')), ''), 1),
        IFNULL(NULLIF(ExtractValue(p_PODetailsXML, CONCAT('/PODs/POTable[', n, ']/Cost')), ''), 0));
    SET n = n + 1;
  END WHILE;
  UPDATE tblLibraryRequisitions SET Status = 'O' WHERE SerialNo = p_RequisitionId;
END//
DROP PROCEDURE IF EXISTS uspGetLibraryPOList//
CREATE PROCEDURE uspGetLibraryPOList()
BEGIN
  SELECT o.POId, o.PONumber, DATE_FORMAT(o.PODate, '%d-%b-%Y') PODate, o.SupplierId, s.SupplierName, o.Remarks, o.RequisitionId,
    (SELECT SUM(d.Quantity) FROM tblLibraryPODetails d WHERE d.POId = o.POId) Ordered,
    (SELECT IFNULL(SUM(x.Quantity), 0) FROM tblLibraryReceipts r JOIN tblLibraryReceiptDetails x ON x.ReceiptId = r.ReceiptId WHERE r.POId = o.POId) Received
  FROM tblLibraryPO o LEFT JOIN tblBooksSuppliers s ON s.SupplierId = o.SupplierId ORDER BY o.PODate DESC, o.POId DESC;
END//
DROP PROCEDURE IF EXISTS uspGetLibraryPODetails//
CREATE PROCEDURE uspGetLibraryPODetails(IN p_POId INT)
BEGIN
  SELECT d.PODetailId, d.POId, d.Title, d.Author, d.Publisher, d.Edition, d.Quantity, d.Cost,
    (SELECT IFNULL(SUM(x.Quantity), 0) FROM tblLibraryReceiptDetails x WHERE x.PODetailId = d.PODetailId) Received,
    d.Quantity - (SELECT IFNULL(SUM(x.Quantity), 0) FROM tblLibraryReceiptDetails x WHERE x.PODetailId = d.PODetailId) Pending
  FROM tblLibraryPODetails d WHERE d.POId = p_POId ORDER BY d.PODetailId;
END//
-- the header of books received against an order; its lines are then bulk-copied (ReceiptId, PODetailId, Quantity, Cost)
DROP PROCEDURE IF EXISTS uspInsertLibraryReceipt//
CREATE PROCEDURE uspInsertLibraryReceipt(IN p_POId INT, IN p_ReceiptDate VARCHAR(11), OUT p_ReceiptId INT, IN p_BillNo VARCHAR(10), IN p_Amount INT, IN p_MisCharges INT)
BEGIN
  INSERT INTO tblLibraryReceipts (POId, ReceiptDate, BillNo, Amount, MisCharges) VALUES (p_POId, IFNULL(ufnLenientDate(p_ReceiptDate), CURDATE()), p_BillNo, p_Amount, p_MisCharges);
  SET p_ReceiptId = LAST_INSERT_ID();
END//
-- the copies of a title (narrowed by author, publisher), or (IsOnlyAccNos) every accession number
DROP PROCEDURE IF EXISTS uspGetAccNos//
CREATE PROCEDURE uspGetAccNos(IN p_TitleId INT, IN p_AuthorId INT, IN p_PublisherId INT, IN p_IsOnlyAccNos TINYINT(1))
BEGIN
  IF IFNULL(p_IsOnlyAccNos, 0) = 1 THEN
    SELECT AccNo FROM tblLibraryAccNumbers ORDER BY Prefix, AccNumber;
  ELSE
    SELECT a.AccNo, a.SlNo, k.Edition, k.Year, IFNULL(k.StrAuthorNames, au.AuthorName) Author, p.PublisherName Publisher, a.BookType, a.BookStatus, a.IssueStatus
    FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
      LEFT JOIN tblLibraryBookPublisher p ON p.PublisherId = k.Publisher
    WHERE k.TitleId = p_TitleId AND (p_AuthorId IS NULL OR k.AuthorId = p_AuthorId) AND (p_PublisherId IS NULL OR k.Publisher = p_PublisherId)
    ORDER BY a.Prefix, a.AccNumber;
  END IF;
END//
-- copies numbered FromAccNo..ToAccNo under a prefix, or those in the comma separated list (labels, stock checking)
DROP PROCEDURE IF EXISTS uspAccNoSearch//
CREATE PROCEDURE uspAccNoSearch(IN p_FromAccNo INT, IN p_ToAccNo INT, IN p_Prefix VARCHAR(4), IN p_accnos VARCHAR(5000))
BEGIN
  SELECT a.AccNo, t.Title, IFNULL(k.StrAuthorNames, au.AuthorName) Author, k.CallNo, k.Edition, k.RackNo, a.BookType, a.BookStatus, a.IssueStatus
  FROM tblLibraryAccNumbers a JOIN tblLibraryBooks k ON k.SlNo = a.SlNo JOIN tblLibraryBookTitles t ON t.TitleId = k.TitleId
    LEFT JOIN tblLibraryBookAuthor au ON au.AuthorId = k.AuthorId
  WHERE IF(IFNULL(p_accnos, '') <> '', FIND_IN_SET(a.AccNo, REPLACE(p_accnos, ' ', '')) > 0,
    a.Prefix = IFNULL(p_Prefix, '') AND a.AccNumber BETWEEN IFNULL(p_FromAccNo, 0) AND IFNULL(NULLIF(p_ToAccNo, 0), 2147483647))
  ORDER BY a.Prefix, a.AccNumber;
END//
DELIMITER ;
