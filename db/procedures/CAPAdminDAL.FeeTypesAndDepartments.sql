DELIMITER //
-- one receipt of an imported sheet (the receipt's number as the sheet gives it); lines as in uspInsertUpdateFeePayments
DROP PROCEDURE IF EXISTS uspImportFeeReceipts//
CREATE PROCEDURE uspImportFeeReceipts(IN p_ROLLNO VARCHAR(15), IN p_DOP VARCHAR(30), IN p_PayMethod CHAR(2), IN p_DDNo VARCHAR(20), IN p_Branch VARCHAR(50),
  IN p_DDDate VARCHAR(30), IN p_BankName VARCHAR(100), IN p_XMLData MEDIUMTEXT, IN p_ReceiptNo VARCHAR(20), IN p_userid INT)
BEGIN
  DECLARE v_SlNo INT DEFAULT 0;
  DECLARE v_No VARCHAR(20) DEFAULT p_ReceiptNo;
  CALL uspInsertUpdateFeePayments(v_SlNo, p_ROLLNO, p_DOP, p_PayMethod, NULL, p_DDNo, p_Branch, p_DDDate, p_BankName, p_XMLData, v_No, 1, p_userid, NULL, 'Imported');
END//
-- dues of a course (and batch), one row a student and year of study
DROP PROCEDURE IF EXISTS uspgetduesbyyear//
CREATE PROCEDURE uspgetduesbyyear(IN p_courseid INT, IN p_batch INT)
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName Branch, s.SemesterName Semester, r.Batch, d.YearId, y.YearName,
      SUM(d.Amount) Amount, SUM(d.AmountPaid) AmountPaid, SUM(d.Amount - d.AmountPaid) BalanceAmount
    FROM tblRollNumbers r JOIN tblFeesDues d ON d.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId JOIN tblBranches b ON b.BranchId = r.BranchId
    JOIN tblSemesters s ON s.SemesterId = r.SemesterId LEFT JOIN tblYears y ON y.YearId = d.YearId
    WHERE (p_courseid IS NULL OR r.CId = p_courseid) AND (p_batch IS NULL OR r.Batch = p_batch)
    GROUP BY r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName, s.SemesterName, r.Batch, d.YearId, y.YearName
    HAVING SUM(d.Amount - d.AmountPaid) > 0 ORDER BY c.CourseName, b.ShortName, r.RollNo, d.YearId;
END//
-- designations: I new, U change, D remove
DROP PROCEDURE IF EXISTS uspInsertUpdateDesignation//
CREATE PROCEDURE uspInsertUpdateDesignation(IN p_Mode CHAR(1), IN p_DesigId INT, IN p_Designation VARCHAR(50), IN p_DesigType CHAR(1), IN p_Hierarchy INT,
  IN p_spancontrol CHAR(1))
BEGIN
  DECLARE v_Id, v_Dup, v_Try INT;
  IF p_Mode = 'D' THEN
    DELETE FROM tblDesignations WHERE DesignationId = p_DesigId;
  ELSEIF p_Mode = 'U' OR IFNULL(p_DesigId, 0) > 0 THEN
    UPDATE tblDesignations SET Designation = p_Designation, DesignationType = IFNULL(p_DesigType, DesignationType), Hierarchy = p_Hierarchy, SpanControl = p_spancontrol
      WHERE DesignationId = p_DesigId;
  ELSE
    SET v_Dup = 1, v_Try = 0;
    WHILE v_Dup = 1 AND v_Try < 8 DO
      BEGIN
        DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
        SET v_Dup = 0, v_Try = v_Try + 1;
        SELECT IFNULL(MIN(t.Id + 1), 1) INTO v_Id FROM (SELECT 0 Id UNION ALL SELECT DesignationId FROM tblDesignations) t
          WHERE NOT EXISTS (SELECT 1 FROM tblDesignations u WHERE u.DesignationId = t.Id + 1);
        INSERT INTO tblDesignations (DesignationId, Designation, DesignationType, Hierarchy, SpanControl)
          VALUES (v_Id, p_Designation, IFNULL(p_DesigType, 'T'), p_Hierarchy, p_spancontrol);
      END;
    END WHILE;
    IF v_Dup = 1 THEN
        INSERT INTO tblDesignations (DesignationId, Designation, DesignationType, Hierarchy, SpanControl)
          VALUES (v_Id, p_Designation, IFNULL(p_DesigType, 'T'), p_Hierarchy, p_spancontrol);
    END IF;
  END IF;
END//
-- one designation, or all when DesigId is 0
DROP PROCEDURE IF EXISTS uspGetDesignations//
CREATE PROCEDURE uspGetDesignations(IN p_DesigId INT)
BEGIN
  SELECT DesignationId DesigId, DesignationId, Designation, DesignationType DesigType, Hierarchy, SpanControl FROM tblDesignations
    WHERE IFNULL(p_DesigId, 0) = 0 OR DesignationId = p_DesigId ORDER BY IFNULL(Hierarchy, 255), Designation;
END//
DROP PROCEDURE IF EXISTS uspGetDesignationsByType//
CREATE PROCEDURE uspGetDesignationsByType(IN p_DesigType CHAR(1))
BEGIN
  SELECT DesignationId DesigId, DesignationId, Designation, DesignationType DesigType, Hierarchy, SpanControl FROM tblDesignations
    WHERE p_DesigType IS NULL OR DesignationType = p_DesigType ORDER BY IFNULL(Hierarchy, 255), Designation;
END//
-- one department, or all when DepartmentId is 0 or not given; with its head
DROP PROCEDURE IF EXISTS uspGetDepartmentDetails//
CREATE PROCEDURE uspGetDepartmentDetails(IN p_DepartmentId INT)
BEGIN
  SELECT d.DepartmentId, d.DepartmentCode, d.DepartmentName, d.HeadOfDesignation, g.Designation HeadDesignation, d.HeadOfEmployee, e.EmployeeName HeadName
    FROM tblDepartments d LEFT JOIN tblDesignations g ON g.DesignationId = d.HeadOfDesignation LEFT JOIN tblEmployees e ON e.EmployeeId = d.HeadOfEmployee
    WHERE IFNULL(p_DepartmentId, 0) = 0 OR d.DepartmentId = p_DepartmentId ORDER BY d.DepartmentName;
END//
-- departments that run a branch of the course
DROP PROCEDURE IF EXISTS uspGetDepartmentsByCourse//
CREATE PROCEDURE uspGetDepartmentsByCourse(IN p_CourseId INT)
BEGIN
  SELECT DISTINCT d.DepartmentId, d.DepartmentCode, d.DepartmentName FROM tblDepartments d JOIN tblBranches b ON b.DepartmentId = d.DepartmentId
    WHERE b.CourseId = p_CourseId ORDER BY d.DepartmentName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateDepartment//
CREATE PROCEDURE uspInsertUpdateDepartment(IN p_Mode CHAR(1), IN p_DepartmentId INT, IN p_DepartmentCode VARCHAR(20), IN p_DepartmentName VARCHAR(100),
  IN p_headofdesignation INT, IN p_headofemployee INT)
BEGIN
  DECLARE v_Id, v_Dup, v_Try INT;
  IF p_Mode = 'D' THEN
    DELETE FROM tblDepartments WHERE DepartmentId = p_DepartmentId;
  ELSEIF p_Mode = 'U' OR IFNULL(p_DepartmentId, 0) > 0 THEN
    UPDATE tblDepartments SET DepartmentCode = p_DepartmentCode, DepartmentName = p_DepartmentName, HeadOfDesignation = NULLIF(p_headofdesignation, 0),
      HeadOfEmployee = NULLIF(p_headofemployee, 0) WHERE DepartmentId = p_DepartmentId;
  ELSE
    SET v_Dup = 1, v_Try = 0;
    WHILE v_Dup = 1 AND v_Try < 8 DO
      BEGIN
        DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
        SET v_Dup = 0, v_Try = v_Try + 1;
        SELECT IFNULL(MIN(t.Id + 1), 1) INTO v_Id FROM (SELECT 0 Id UNION ALL SELECT DepartmentId FROM tblDepartments) t
          WHERE NOT EXISTS (SELECT 1 FROM tblDepartments u WHERE u.DepartmentId = t.Id + 1);
        INSERT INTO tblDepartments (DepartmentId, DepartmentCode, DepartmentName, HeadOfDesignation, HeadOfEmployee)
          VALUES (v_Id, p_DepartmentCode, p_DepartmentName, NULLIF(p_headofdesignation, 0), NULLIF(p_headofemployee, 0));
      END;
    END WHILE;
    IF v_Dup = 1 THEN
        INSERT INTO tblDepartments (DepartmentId, DepartmentCode, DepartmentName, HeadOfDesignation, HeadOfEmployee)
          VALUES (v_Id, p_DepartmentCode, p_DepartmentName, NULLIF(p_headofdesignation, 0), NULLIF(p_headofemployee, 0));
    END IF;
  END IF;
END//
-- seats of a branch: I new, U change, D remove
DROP PROCEDURE IF EXISTS uspInsertUpdateSeats//
CREATE PROCEDURE uspInsertUpdateSeats(IN p_Mode CHAR(1), IN p_SNo INT, IN p_CourseId INT, IN p_BranchId INT, IN p_ConvenerSeats INT, IN p_ManagementSeats INT,
  IN p_AdmissionType CHAR(1))
BEGIN
  IF p_Mode = 'D' THEN
    DELETE FROM tblSeats WHERE SNo = p_SNo;
  ELSEIF p_Mode = 'U' OR IFNULL(p_SNo, 0) > 0 THEN
    UPDATE tblSeats SET CourseId = p_CourseId, BranchId = p_BranchId, ConvenerSeats = IFNULL(p_ConvenerSeats, 0), ManagementSeats = IFNULL(p_ManagementSeats, 0),
      AdmissionType = IFNULL(p_AdmissionType, 'R') WHERE SNo = p_SNo;
  ELSE
    INSERT INTO tblSeats (CourseId, BranchId, ConvenerSeats, ManagementSeats, AdmissionType)
      VALUES (p_CourseId, p_BranchId, IFNULL(p_ConvenerSeats, 0), IFNULL(p_ManagementSeats, 0), IFNULL(p_AdmissionType, 'R'));
  END IF;
END//
-- seats of a course's branches (BranchId 0 all), with the students admitted so far
DROP PROCEDURE IF EXISTS uspGetSeatDetails//
CREATE PROCEDURE uspGetSeatDetails(IN p_CourseId INT, IN p_BranchId INT)
BEGIN
  SELECT t.SNo, t.CourseId, c.CourseName, t.BranchId, b.BranchName, b.ShortName, t.ConvenerSeats, t.ManagementSeats, t.ConvenerSeats + t.ManagementSeats TotalSeats,
      t.AdmissionType, (SELECT COUNT(*) FROM tblStudents st WHERE st.BranchId = t.BranchId AND st.AdmissionType = t.AdmissionType) Admitted
    FROM tblSeats t JOIN tblBranches b ON b.BranchId = t.BranchId JOIN tblCourses c ON c.CourseId = t.CourseId
    WHERE t.CourseId = p_CourseId AND (IFNULL(p_BranchId, 0) = 0 OR t.BranchId = p_BranchId) ORDER BY b.BranchName, t.AdmissionType;
END//
-- one semester of a course, on the lowest free id
DROP PROCEDURE IF EXISTS uspAddSemester//
CREATE PROCEDURE uspAddSemester(IN p_CourseId INT, IN p_YearId INT, IN p_No INT, IN p_Name VARCHAR(50))
BEGIN
  DECLARE v_Id, v_Dup, v_Try INT;
  SET v_Dup = 1, v_Try = 0;
  WHILE v_Dup = 1 AND v_Try < 8 DO
    BEGIN
      DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
      SET v_Dup = 0, v_Try = v_Try + 1;
      SELECT IFNULL(MIN(t.Id + 1), 1) INTO v_Id FROM (SELECT 0 Id UNION ALL SELECT SemesterId FROM tblSemesters) t
        WHERE NOT EXISTS (SELECT 1 FROM tblSemesters u WHERE u.SemesterId = t.Id + 1);
      INSERT INTO tblSemesters (SemesterId, CourseId, YearId, SemesterNo, SemesterName) VALUES (v_Id, p_CourseId, p_YearId, p_No, p_Name);
    END;
  END WHILE;
  IF v_Dup = 1 THEN
    INSERT INTO tblSemesters (SemesterId, CourseId, YearId, SemesterNo, SemesterName) VALUES (v_Id, p_CourseId, p_YearId, p_No, p_Name);
  END IF;
END//
-- one year of study of a course, on the lowest free id
DROP PROCEDURE IF EXISTS uspAddYear//
CREATE PROCEDURE uspAddYear(IN p_CourseId INT, IN p_No INT, OUT v_Id INT)
BEGIN
  DECLARE v_Dup, v_Try INT;
  SET v_Dup = 1, v_Try = 0;
  WHILE v_Dup = 1 AND v_Try < 8 DO
    BEGIN
      DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
      SET v_Dup = 0, v_Try = v_Try + 1;
      SELECT IFNULL(MIN(t.Id + 1), 1) INTO v_Id FROM (SELECT 0 Id UNION ALL SELECT YearId FROM tblYears) t
        WHERE NOT EXISTS (SELECT 1 FROM tblYears u WHERE u.YearId = t.Id + 1);
      INSERT INTO tblYears (YearId, CourseId, YearNo, YearName) VALUES (v_Id, p_CourseId, p_No, CONCAT(ELT(p_No, 'I', 'II', 'III', 'IV', 'V'), ' Year'));
    END;
  END WHILE;
  IF v_Dup = 1 THEN
    INSERT INTO tblYears (YearId, CourseId, YearNo, YearName) VALUES (v_Id, p_CourseId, p_No, CONCAT(ELT(p_No, 'I', 'II', 'III', 'IV', 'V'), ' Year'));
  END IF;
END//
-- new courses from a comma list of names, each with its years (I..IV) and two semesters a year
DROP PROCEDURE IF EXISTS uspInsertCourses//
CREATE PROCEDURE uspInsertCourses(IN p_CourseNames VARCHAR(200))
BEGIN
  DECLARE v_Names VARCHAR(201) DEFAULT CONCAT(IFNULL(p_CourseNames, ''), ',');
  DECLARE v_Name VARCHAR(50);
  DECLARE v_Id, v_Year, y, m, v_Dup, v_Try INT;
  WHILE v_Names <> '' DO
    SET v_Name = TRIM(SUBSTRING_INDEX(v_Names, ',', 1)), v_Names = SUBSTRING(v_Names, LOCATE(',', v_Names) + 1);
    IF v_Name <> '' THEN
      SET v_Dup = 1, v_Try = 0;
      WHILE v_Dup = 1 AND v_Try < 8 DO
        BEGIN
          DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
          SET v_Dup = 0, v_Try = v_Try + 1;
          SELECT IFNULL(MIN(t.Id + 1), 1) INTO v_Id FROM (SELECT 0 Id UNION ALL SELECT CourseId FROM tblCourses) t
            WHERE NOT EXISTS (SELECT 1 FROM tblCourses u WHERE u.CourseId = t.Id + 1);
          INSERT INTO tblCourses (CourseId, CourseName, Duration) VALUES (v_Id, v_Name, 4);
        END;
      END WHILE;
      IF v_Dup = 1 THEN
          INSERT INTO tblCourses (CourseId, CourseName, Duration) VALUES (v_Id, v_Name, 4);
      END IF;
      SET y = 1;
      WHILE y <= 4 DO
        CALL uspAddYear(v_Id, y, v_Year);
        SET m = 1;
        WHILE m <= 2 DO
          CALL uspAddSemester(v_Id, v_Year, (y - 1) * 2 + m, CONCAT(ELT(y, 'I', 'II', 'III', 'IV'), '-', ELT(m, 'I', 'II'), ' Sem'));
          SET m = m + 1;
        END WHILE;
        SET y = y + 1;
      END WHILE;
    END IF;
  END WHILE;
END//
-- courses by a comma list of ids; one still used by branches, fees or students is refused
DROP PROCEDURE IF EXISTS uspDeleteCourses//
CREATE PROCEDURE uspDeleteCourses(IN p_CourseIds VARCHAR(50))
BEGIN
  DELETE FROM tblCourses WHERE FIND_IN_SET(CourseId, REPLACE(p_CourseIds, ' ', '')) > 0;
END//
-- fee types: I new, U change, D remove
DROP PROCEDURE IF EXISTS uspInsertUpdateFeeTypes//
CREATE PROCEDURE uspInsertUpdateFeeTypes(IN p_Mode CHAR(1), IN p_FeeTypeId INT, IN p_CourseId INT, IN p_Amount INT, IN p_FinePerDay INT, IN p_YearId INT,
  IN p_SeatTypeId INT, IN p_PaybleBy CHAR(1), IN p_RevenueId INT, IN p_AdmissionType CHAR(1), IN p_Batch INT, IN p_RAmount INT)
BEGIN
  DECLARE v_Id, v_Dup, v_Try INT;
  IF p_Mode = 'D' THEN
    DELETE FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId;
  ELSEIF p_Mode = 'U' OR IFNULL(p_FeeTypeId, 0) > 0 THEN
    UPDATE tblFeeTypes SET CourseId = p_CourseId, Amount = IFNULL(p_Amount, 0), FinePerDay = IFNULL(p_FinePerDay, 0), YearId = IFNULL(p_YearId, 0),
      SeatTypeId = IFNULL(p_SeatTypeId, 0), PaybleBy = p_PaybleBy, RevenueId = p_RevenueId, AdmissionType = IFNULL(p_AdmissionType, 'A'), Batch = IFNULL(p_Batch, 0),
      RAmount = IFNULL(p_RAmount, 0) WHERE FeeTypeId = p_FeeTypeId;
  ELSE
    SET v_Dup = 1, v_Try = 0;
    WHILE v_Dup = 1 AND v_Try < 8 DO
      BEGIN
        DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
        SET v_Dup = 0, v_Try = v_Try + 1;
        SELECT IFNULL(MIN(t.Id + 1), 1) INTO v_Id FROM (SELECT 0 Id UNION ALL SELECT FeeTypeId FROM tblFeeTypes) t
          WHERE NOT EXISTS (SELECT 1 FROM tblFeeTypes u WHERE u.FeeTypeId = t.Id + 1);
        INSERT INTO tblFeeTypes (FeeTypeId, CourseId, RevenueId, Amount, RAmount, FinePerDay, YearId, SeatTypeId, PaybleBy, AdmissionType, Batch)
          VALUES (v_Id, p_CourseId, p_RevenueId, IFNULL(p_Amount, 0), IFNULL(p_RAmount, 0), IFNULL(p_FinePerDay, 0), IFNULL(p_YearId, 0), IFNULL(p_SeatTypeId, 0),
            p_PaybleBy, IFNULL(p_AdmissionType, 'A'), IFNULL(p_Batch, 0));
      END;
    END WHILE;
    IF v_Dup = 1 THEN
        INSERT INTO tblFeeTypes (FeeTypeId, CourseId, RevenueId, Amount, RAmount, FinePerDay, YearId, SeatTypeId, PaybleBy, AdmissionType, Batch)
          VALUES (v_Id, p_CourseId, p_RevenueId, IFNULL(p_Amount, 0), IFNULL(p_RAmount, 0), IFNULL(p_FinePerDay, 0), IFNULL(p_YearId, 0), IFNULL(p_SeatTypeId, 0),
            p_PaybleBy, IFNULL(p_AdmissionType, 'A'), IFNULL(p_Batch, 0));
    END IF;
  END IF;
END//
-- fee types of a course (not given or -1: every course), of a batch and year; OnlyRevenueHeads: the fee heads alone
DROP PROCEDURE IF EXISTS uspGetFeeTypes//
CREATE PROCEDURE uspGetFeeTypes(IN p_CourseId INT, IN p_Batch INT, IN p_YearId INT, IN p_onlyrevenueheads TINYINT(1))
BEGIN
  IF IFNULL(p_onlyrevenueheads, 0) = 1 THEN
    SELECT DISTINCT h.RevenueId, h.RevenueName FeeName FROM tblFeeTypes f JOIN tblRevenueHeads h ON h.RevenueId = f.RevenueId
      WHERE (IFNULL(p_CourseId, -1) = -1 OR f.CourseId = p_CourseId) AND (p_Batch IS NULL OR f.Batch IN (0, p_Batch))
        AND (IFNULL(p_YearId, 0) = 0 OR f.YearId IN (0, p_YearId)) ORDER BY h.RevenueName;
  ELSE
    SELECT f.FeeTypeId, f.CourseId, c.CourseName, f.RevenueId, h.RevenueName FeeName, f.Amount, f.RAmount, f.FinePerDay, f.YearId, IFNULL(y.YearName, 'All Years') YearName,
        f.SeatTypeId, IFNULL(t.SeatType, 'All') SeatType, f.PaybleBy, f.AdmissionType, f.Batch, f.ParentId
      FROM tblFeeTypes f JOIN tblCourses c ON c.CourseId = f.CourseId JOIN tblRevenueHeads h ON h.RevenueId = f.RevenueId LEFT JOIN tblYears y ON y.YearId = f.YearId
      LEFT JOIN tblSeatTypes t ON t.SeatTypeId = f.SeatTypeId
      WHERE (IFNULL(p_CourseId, -1) = -1 OR f.CourseId = p_CourseId) AND (p_Batch IS NULL OR f.Batch IN (0, p_Batch))
        AND (IFNULL(p_YearId, 0) = 0 OR f.YearId IN (0, p_YearId)) ORDER BY c.CourseName, f.Batch, y.YearNo, h.RevenueName;
  END IF;
END//
-- fee types that apply to a semester's (or a year's) students: those of that year and those of every year (YearId 0)
DROP PROCEDURE IF EXISTS uspGetFeeTypesBySemester//
CREATE PROCEDURE uspGetFeeTypesBySemester(IN p_CourseId INT, IN p_SemesterId INT, IN p_YearId INT, IN p_seattypeid INT, IN p_batch INT)
BEGIN
  DECLARE v_Year INT DEFAULT p_YearId;
  IF v_Year IS NULL AND p_SemesterId IS NOT NULL THEN SELECT YearId INTO v_Year FROM tblSemesters WHERE SemesterId = p_SemesterId; END IF;
  SELECT f.FeeTypeId, f.RevenueId, h.RevenueName FeeName, f.Amount, f.RAmount, f.FinePerDay, f.YearId, f.SeatTypeId, f.AdmissionType, f.PaybleBy, f.Batch
    FROM tblFeeTypes f JOIN tblRevenueHeads h ON h.RevenueId = f.RevenueId
    WHERE f.CourseId = p_CourseId AND (v_Year IS NULL OR f.YearId IN (0, v_Year)) AND (p_seattypeid IS NULL OR f.SeatTypeId IN (0, p_seattypeid))
      AND (IFNULL(p_batch, 0) = 0 OR f.Batch IN (0, p_batch)) ORDER BY h.DisplayOrder, h.RevenueName;
END//
-- students whose dues are past their due date, with the fine run up
DROP PROCEDURE IF EXISTS uspGetAllFeeDefaultersNew//
CREATE PROCEDURE uspGetAllFeeDefaultersNew()
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, c.CourseName, b.ShortName Branch, s.SemesterName Semester, st.MobileNo, st.FatherMobileNo ParentMobileNo,
      h.RevenueName FeeName, y.YearName, d.Amount - d.AmountPaid BalanceAmount, DATE_FORMAT(d.DueDate, '%d-%b-%Y') DueDate,
      DATEDIFF(CURDATE(), d.DueDate) DaysOverDue, DATEDIFF(CURDATE(), d.DueDate) * IFNULL(f.FinePerDay, 0) Fine
    FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId JOIN tblStudents st ON st.StudentId = r.StudentId JOIN tblCourses c ON c.CourseId = r.CId
    JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    LEFT JOIN tblYears y ON y.YearId = d.YearId LEFT JOIN tblFeeTypes f ON f.FeeTypeId = d.FeeTypeId
    WHERE d.Amount > d.AmountPaid AND d.DueDate < CURDATE() ORDER BY c.CourseName, b.ShortName, r.RollNo, d.DueDate;
END//
-- fines of one fee type; not given: the fee types and all their fines
DROP PROCEDURE IF EXISTS uspGetFeeFines//
CREATE PROCEDURE uspGetFeeFines(IN p_FeeTypeId INT)
BEGIN
  IF p_FeeTypeId IS NULL THEN
    SELECT f.FeeTypeId, h.RevenueName FeeName, c.CourseName, IFNULL(y.YearName, 'All Years') YearName, f.Batch, f.Amount, f.FinePerDay
      FROM tblFeeTypes f JOIN tblRevenueHeads h ON h.RevenueId = f.RevenueId JOIN tblCourses c ON c.CourseId = f.CourseId LEFT JOIN tblYears y ON y.YearId = f.YearId
      ORDER BY c.CourseName, h.RevenueName;
    SELECT FeeTypeId, FromDay, ToDay, Fine FROM tblFeeFines ORDER BY FeeTypeId, FromDay;
  ELSE
    SELECT FeeTypeId, FromDay, ToDay, Fine FROM tblFeeFines WHERE FeeTypeId = p_FeeTypeId ORDER BY FromDay;
  END IF;
END//
-- fee types mapped under a main fee type (MapFeeTypesToMainHead sets ParentId)
DROP PROCEDURE IF EXISTS uspGetSubFeeTypes//
CREATE PROCEDURE uspGetSubFeeTypes(IN p_ParentId INT)
BEGIN
  SELECT f.FeeTypeId, f.RevenueId, h.RevenueName FeeName, f.Amount, f.YearId, f.Batch, f.ParentId FROM tblFeeTypes f JOIN tblRevenueHeads h ON h.RevenueId = f.RevenueId
    WHERE f.ParentId = p_ParentId ORDER BY h.RevenueName;
END//
-- what a sheet of committed fees is checked against: students, fee heads, years
DROP PROCEDURE IF EXISTS uspgetdatatoimportcommitedfees//
CREATE PROCEDURE uspgetdatatoimportcommitedfees()
BEGIN
  SELECT StudentId, RollNo, StudentName, CId CourseId, BranchId, SemesterId FROM tblRollNumbers ORDER BY RollNo;
  SELECT RevenueId, RevenueName FROM tblRevenueHeads ORDER BY RevenueName;
  SELECT YearId, CourseId, YearNo, YearName FROM tblYears ORDER BY CourseId, YearNo;
END//
-- tblFeesDuesTemp (bulk-copied) into the students' dues: a due already there takes the new amount
DROP PROCEDURE IF EXISTS uspimportcommitfeesfees//
CREATE PROCEDURE uspimportcommitfeesfees()
BEGIN
  IF EXISTS (SELECT 1 FROM tblFeesDuesTemp t WHERE NOT EXISTS (SELECT 1 FROM tblRollNumbers r WHERE r.RollNo = t.RollNo)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Roll No not found in the sheet';
  END IF;
  INSERT INTO tblFeesDues (StudentId, RollNo, RevenueId, YearId, Amount, ActualAmount, BalanceAmount, DueDate, AcadamicYear)
    SELECT r.StudentId, t.RollNo, t.RevenueId, t.YearId, t.Amount, t.Amount, t.Amount, t.DueDate, t.AcadamicYear FROM tblFeesDuesTemp t JOIN tblRollNumbers r ON r.RollNo = t.RollNo
    ON DUPLICATE KEY UPDATE Amount = VALUES(Amount), ActualAmount = VALUES(ActualAmount), BalanceAmount = VALUES(Amount) - tblFeesDues.AmountPaid,
      DueDate = IFNULL(VALUES(DueDate), tblFeesDues.DueDate), AcadamicYear = IFNULL(VALUES(AcadamicYear), tblFeesDues.AcadamicYear);
  DELETE FROM tblFeesDuesTemp;
END//
-- advances (tblTempAdvanceFees, bulk-copied) paid off the students' dues, oldest due first
DROP PROCEDURE IF EXISTS uspadjustadvanceamount//
CREATE PROCEDURE uspadjustadvanceamount()
BEGIN
  DECLARE v_Done INT DEFAULT 0;
  DECLARE v_Roll VARCHAR(15);
  DECLARE v_Left DOUBLE;
  DECLARE cur CURSOR FOR SELECT RollNo, SUM(Amount) FROM tblTempAdvanceFees GROUP BY RollNo;
  DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_Done = 1;
  OPEN cur;
  l: LOOP
    FETCH cur INTO v_Roll, v_Left;
    IF v_Done = 1 THEN LEAVE l; END IF;
    UPDATE tblFeesDues d JOIN (SELECT SlNo, Amount - AmountPaid Bal, SUM(Amount - AmountPaid) OVER (ORDER BY YearId, SlNo) - (Amount - AmountPaid) Before_
        FROM tblFeesDues WHERE RollNo = v_Roll AND Amount > AmountPaid) x ON x.SlNo = d.SlNo
      SET d.BalanceAmount = d.Amount - d.AmountPaid - LEAST(x.Bal, v_Left - x.Before_), d.AmountPaid = d.AmountPaid + LEAST(x.Bal, v_Left - x.Before_)
      WHERE v_Left > x.Before_;
  END LOOP;
  CLOSE cur;
  DELETE FROM tblTempAdvanceFees;
END//
-- due dates of a course's fee types (batch, year); Status: the course has due dates set
DROP PROCEDURE IF EXISTS uspGetFeeDueDates//
CREATE PROCEDURE uspGetFeeDueDates(IN p_CourseId INT, OUT p_Status TINYINT(1), IN p_Batch INT, IN p_YearId INT)
BEGIN
  SET p_Status = EXISTS (SELECT 1 FROM tblSemesterFees WHERE CourseId = p_CourseId);
  SELECT sf.SemesterFeeId, f.FeeTypeId, f.RevenueId, h.RevenueName FeeName, f.Amount, y.YearId, y.YearName, IFNULL(sf.Batch, f.Batch) Batch,
      DATE_FORMAT(sf.DueDate, '%d-%b-%Y') DueDate
    FROM tblFeeTypes f JOIN tblRevenueHeads h ON h.RevenueId = f.RevenueId JOIN tblYears y ON y.CourseId = f.CourseId AND f.YearId IN (0, y.YearId)
    LEFT JOIN tblSemesterFees sf ON sf.FeeTypeId = f.FeeTypeId AND sf.YearId = y.YearId AND (p_Batch IS NULL OR sf.Batch = p_Batch)
    WHERE f.CourseId = p_CourseId AND (p_Batch IS NULL OR f.Batch IN (0, p_Batch)) AND (p_YearId IS NULL OR y.YearId = p_YearId)
    ORDER BY y.YearNo, h.RevenueName;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateFeeDueDate//
CREATE PROCEDURE uspInsertUpdateFeeDueDate(IN p_SemesterFeeId INT, IN p_CourseId INT, IN p_YearId INT, IN p_FeeTypeId INT, IN p_DueDate VARCHAR(11))
BEGIN
  IF IFNULL(p_SemesterFeeId, 0) = 0 THEN
    INSERT INTO tblSemesterFees (CourseId, YearId, FeeTypeId, DueDate, Batch) SELECT p_CourseId, p_YearId, p_FeeTypeId, fnToDate(p_DueDate), NULLIF(Batch, 0)
      FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId;
  ELSE
    UPDATE tblSemesterFees SET DueDate = fnToDate(p_DueDate), YearId = IFNULL(p_YearId, YearId) WHERE SemesterFeeId = p_SemesterFeeId;
  END IF;
END//
-- charges the listed fee types (comma list) to the students of a course and batch in that year, with the due dates set; a due already charged stays
DROP PROCEDURE IF EXISTS uspApplyStudentFees//
CREATE PROCEDURE uspApplyStudentFees(IN p_CourseId INT, IN p_Batch INT, IN p_YearId INT, IN p_StrFeeTypes VARCHAR(500), IN p_acadamicyear INT)
BEGIN
  INSERT IGNORE INTO tblFeesDues (StudentId, RollNo, FeeTypeId, RevenueId, YearId, Amount, ActualAmount, RAmount, BalanceAmount, DueDate, AcadamicYear)
    SELECT r.StudentId, r.RollNo, f.FeeTypeId, f.RevenueId, p_YearId, f.Amount, f.Amount, IF(st.Scholarship = 1, f.RAmount, 0), f.Amount,
        (SELECT MAX(sf.DueDate) FROM tblSemesterFees sf WHERE sf.FeeTypeId = f.FeeTypeId AND sf.YearId = p_YearId), p_acadamicyear
      FROM tblFeeTypes f JOIN tblRollNumbers r ON r.CId = f.CourseId JOIN tblStudents st ON st.StudentId = r.StudentId
      WHERE FIND_IN_SET(f.FeeTypeId, REPLACE(p_StrFeeTypes, ' ', '')) > 0 AND f.CourseId = p_CourseId AND r.Batch = p_Batch AND f.YearId IN (0, p_YearId)
        AND f.SeatTypeId IN (0, IFNULL(st.SeatType, 0)) AND f.AdmissionType IN ('A', st.AdmissionType);
END//
-- the periods (timings) of a course's branches; tblPeriods is CAPAdminDAL.GovtReceiptsAndCalendar.cs's table
DROP PROCEDURE IF EXISTS uspGetPeriodsByCourseId//
CREATE PROCEDURE uspGetPeriodsByCourseId(IN p_CourseId INT)
BEGIN
  SELECT p.*, b.BranchName, b.ShortName Branch FROM tblPeriods p JOIN tblBranches b ON b.BranchId = p.BranchId WHERE b.CourseId = p_CourseId
    ORDER BY b.BranchName, p.PeriodNo;
END//
-- years of study of a course (not given or -1: all); IsIncludeBatch: the batch now in each year
DROP PROCEDURE IF EXISTS uspGetYearDetails//
CREATE PROCEDURE uspGetYearDetails(IN p_CourseId INT, IN p_IsIncludeBatch TINYINT(1))
BEGIN
  IF IFNULL(p_IsIncludeBatch, 0) = 1 THEN
    SELECT y.YearId, y.YearName, y.CourseId, y.YearNo,
        (SELECT MAX(r.Batch) FROM tblRollNumbers r JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE s.YearId = y.YearId) Batch
      FROM tblYears y WHERE IFNULL(p_CourseId, -1) = -1 OR y.CourseId = p_CourseId ORDER BY y.CourseId, y.YearNo;
  ELSE
    SELECT y.YearId, y.YearName, y.CourseId, y.YearNo FROM tblYears y WHERE IFNULL(p_CourseId, -1) = -1 OR y.CourseId = p_CourseId ORDER BY y.CourseId, y.YearNo;
  END IF;
END//
DELIMITER ;
