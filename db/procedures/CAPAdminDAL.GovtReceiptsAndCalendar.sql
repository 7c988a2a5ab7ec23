DELIMITER //
-- a class's students admitted under a seat type (AdmissionType: the seat type's first letter, or the student's admission type) with their tuition fee due
DROP PROCEDURE IF EXISTS uspGetStudentByAdmissionType//
CREATE PROCEDURE uspGetStudentByAdmissionType(IN p_CourseId INT, IN p_BranchId INT, IN p_SemesterId INT, IN p_AdmissionType CHAR(1))
BEGIN
  SELECT r.StudentId, r.RollNo, r.StudentName, t.SeatType, s.AdmissionType FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId
    LEFT JOIN tblSeatTypes t ON t.SeatTypeId = s.SeatType
  WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND (p_AdmissionType IS NULL OR LEFT(t.SeatType, 1) = p_AdmissionType OR s.AdmissionType = p_AdmissionType)
  ORDER BY r.RollNo;
  SELECT d.StudentId, d.RevenueId, h.RevenueName, d.YearId, d.Amount, d.AmountPaid, d.BalanceAmount FROM tblFeesDues d JOIN tblRollNumbers r ON r.StudentId = d.StudentId
    JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId WHERE r.CId = p_CourseId AND r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId ORDER BY r.RollNo, h.RevenueName;
END//
-- the fee type's amount for each student (comma lists of ids and amounts, in the same order): his due of its head and year set to it
DROP PROCEDURE IF EXISTS uspSaveManagementTutionFee//
CREATE PROCEDURE uspSaveManagementTutionFee(IN p_StrStudentIds VARCHAR(200), IN p_StrAmounts VARCHAR(500), IN p_FeeTypeId INT)
BEGIN
  DECLARE v_R, v_Y INT;
  DECLARE v_Ids VARCHAR(200) DEFAULT TRIM(BOTH ',' FROM REPLACE(p_StrStudentIds, ' ', ''));
  DECLARE v_Amts VARCHAR(500) DEFAULT TRIM(BOTH ',' FROM REPLACE(p_StrAmounts, ' ', ''));
  DECLARE v_S INT;
  DECLARE v_A DOUBLE;
  SELECT RevenueId, YearId INTO v_R, v_Y FROM tblFeeTypes WHERE FeeTypeId = p_FeeTypeId;
  IF v_R IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such fee type'; END IF;
  WHILE v_Ids <> '' DO
    SET v_S = CAST(SUBSTRING_INDEX(v_Ids, ',', 1) AS SIGNED), v_A = CAST(SUBSTRING_INDEX(v_Amts, ',', 1) AS DOUBLE);
    SET v_Ids = IF(LOCATE(',', v_Ids) > 0, SUBSTRING(v_Ids, LOCATE(',', v_Ids) + 1), ''), v_Amts = IF(LOCATE(',', v_Amts) > 0, SUBSTRING(v_Amts, LOCATE(',', v_Amts) + 1), '');
    INSERT INTO tblFeesDues (StudentId, RollNo, FeeTypeId, RevenueId, YearId, Amount, ActualAmount, BalanceAmount)
      SELECT v_S, (SELECT RollNo FROM tblRollNumbers WHERE StudentId = v_S), p_FeeTypeId, v_R, v_Y, v_A, v_A, v_A
    ON DUPLICATE KEY UPDATE Amount = v_A, BalanceAmount = v_A - AmountPaid, FeeTypeId = p_FeeTypeId;
  END WHILE;
END//
-- a government (scholarship) receipt: serialno 0 puts one in (its number comes back), else changes it
DROP PROCEDURE IF EXISTS uspInsertUpdateGovtReceipt//
CREATE PROCEDURE uspInsertUpdateGovtReceipt(INOUT p_SerialNo INT, IN p_RecDate VARCHAR(30), IN p_TotalAmount INT, IN p_RefNo VARCHAR(20), IN p_DDNo VARCHAR(15),
  IN p_DDDate VARCHAR(30), IN p_Bank VARCHAR(30), IN p_ScholarshipType CHAR(1), IN p_userid INT)
BEGIN
  IF IFNULL(p_SerialNo, 0) = 0 THEN
    INSERT INTO tblGovtReceipts (RecDate, TotalAmount, RefNo, DDNo, DDDate, Bank, ScholarshipType, UserId)
      VALUES (fnToDate(p_RecDate), IFNULL(p_TotalAmount, 0), p_RefNo, p_DDNo, fnToDate(p_DDDate), p_Bank, p_ScholarshipType, p_userid);
    SET p_SerialNo = LAST_INSERT_ID();
  ELSE
    UPDATE tblGovtReceipts SET RecDate = fnToDate(p_RecDate), TotalAmount = IFNULL(p_TotalAmount, 0), RefNo = p_RefNo, DDNo = p_DDNo, DDDate = fnToDate(p_DDDate), Bank = p_Bank,
      ScholarshipType = IFNULL(p_ScholarshipType, ScholarshipType), UserId = p_userid WHERE SerialNo = p_SerialNo;
  END IF;
END//
-- receipts by proceedings number and/or date; reporttype L: the list of proceedings between dates with their students and amount
DROP PROCEDURE IF EXISTS uspGetGovtReceipts//
CREATE PROCEDURE uspGetGovtReceipts(IN p_RefNo VARCHAR(20), IN p_RecvdDate VARCHAR(30), IN p_reporttype CHAR(1), IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  SELECT g.SerialNo, g.RefNo, DATE_FORMAT(g.RecDate, '%d-%b-%Y') RecDate, g.TotalAmount, g.DDNo, DATE_FORMAT(g.DDDate, '%d-%b-%Y') DDDate, g.Bank, g.ScholarshipType,
    (SELECT COUNT(DISTINCT d.StudentId) FROM tblGovtReceiptDetails d WHERE d.SerialNo = g.SerialNo) NoOfStudents,
    (SELECT IFNULL(SUM(d.Amount), 0) FROM tblGovtReceiptDetails d WHERE d.SerialNo = g.SerialNo) AmountAllotted
  FROM tblGovtReceipts g
  WHERE (p_RefNo IS NULL OR g.RefNo = p_RefNo) AND (p_RecvdDate IS NULL OR g.RecDate = fnToDate(p_RecvdDate))
    AND (p_fromdate IS NULL OR g.RecDate >= fnToDate(p_fromdate)) AND (p_todate IS NULL OR g.RecDate <= fnToDate(p_todate)) ORDER BY g.RecDate DESC, g.SerialNo DESC;
END//
-- the students' shares of a receipt (IsForReceiptGeneration: with the receipt's own details on each row, to print it again)
DROP PROCEDURE IF EXISTS uspGetGovtReceiptDetails//
CREATE PROCEDURE uspGetGovtReceiptDetails(IN p_SerialNo INT, IN p_IsForReceiptGeneration TINYINT(1))
BEGIN
  SELECT d.SerialNo, d.StudentId, COALESCE(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, b.ShortName Branch, d.YearId, d.RevenueId, h.RevenueName, d.Amount,
    g.RefNo, DATE_FORMAT(g.RecDate, '%d-%b-%Y') RecDate, g.TotalAmount, g.DDNo, DATE_FORMAT(g.DDDate, '%d-%b-%Y') DDDate, g.Bank
  FROM tblGovtReceiptDetails d JOIN tblGovtReceipts g ON g.SerialNo = d.SerialNo JOIN tblStudents s ON s.StudentId = d.StudentId JOIN tblBranches b ON b.BranchId = s.BranchId
    LEFT JOIN tblRollNumbers r ON r.StudentId = d.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = d.StudentId LEFT JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
  WHERE d.SerialNo = p_SerialNo ORDER BY RollNo, d.YearId;
END//
-- what the government paid for a class's students (Category: the students' caste category), or the students of a proceedings number
DROP PROCEDURE IF EXISTS uspGetGovtReceiptsReport//
CREATE PROCEDURE uspGetGovtReceiptsReport(IN p_BranchId INT, IN p_SemesterId INT, IN p_Category VARCHAR(10), IN p_proceedingno VARCHAR(50))
BEGIN
  IF p_proceedingno IS NOT NULL THEN
    SELECT g.RefNo, DATE_FORMAT(g.RecDate, '%d-%b-%Y') RecDate, COALESCE(r.RollNo, a.RollNo) RollNo, s.FullName StudentName, b.ShortName Branch, h.RevenueName, d.YearId, d.Amount
    FROM tblGovtReceipts g JOIN tblGovtReceiptDetails d ON d.SerialNo = g.SerialNo JOIN tblStudents s ON s.StudentId = d.StudentId JOIN tblBranches b ON b.BranchId = s.BranchId
      LEFT JOIN tblRollNumbers r ON r.StudentId = d.StudentId LEFT JOIN tblRollNumbers_alumini a ON a.StudentId = d.StudentId LEFT JOIN tblRevenueHeads h ON h.RevenueId = d.RevenueId
    WHERE g.RefNo = p_proceedingno ORDER BY RollNo;
  ELSE
    SELECT r.StudentId, r.RollNo, r.StudentName, s.Category, IFNULL(SUM(d.Amount), 0) AmountReceived FROM tblRollNumbers r JOIN tblStudents s ON s.StudentId = r.StudentId
      LEFT JOIN tblGovtReceiptDetails d ON d.StudentId = r.StudentId
    WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId AND s.Scholarship = 1 AND (p_Category IS NULL OR s.Category = p_Category OR s.Caste = p_Category)
    GROUP BY r.StudentId, r.RollNo, r.StudentName, s.Category ORDER BY r.RollNo;
    SELECT d.StudentId, g.RefNo, DATE_FORMAT(g.RecDate, '%d-%b-%Y') RecDate, d.YearId, d.RevenueId, d.Amount FROM tblGovtReceiptDetails d JOIN tblGovtReceipts g ON g.SerialNo = d.SerialNo
      JOIN tblRollNumbers r ON r.StudentId = d.StudentId WHERE r.BranchId = p_BranchId AND r.SemesterId = p_SemesterId ORDER BY r.RollNo, g.RecDate;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspInsertUpdateHoliday//
CREATE PROCEDURE uspInsertUpdateHoliday(IN p_Mode CHAR(1), IN p_HoliDayId INT, IN p_HoliDayName VARCHAR(100), IN p_HolidayDate VARCHAR(30), IN p_NoOfDays INT)
BEGIN
  IF p_Mode = 'D' THEN DELETE FROM tblHolidays WHERE HolidayId = p_HoliDayId;
  ELSEIF p_Mode = 'I' THEN INSERT INTO tblHolidays (HolidayName, HolidayDate, NoOfDays) VALUES (p_HoliDayName, fnToDate(p_HolidayDate), GREATEST(IFNULL(p_NoOfDays, 1), 1));
  ELSE UPDATE tblHolidays SET HolidayName = p_HoliDayName, HolidayDate = fnToDate(p_HolidayDate), NoOfDays = GREATEST(IFNULL(p_NoOfDays, 1), 1) WHERE HolidayId = p_HoliDayId; END IF;
END//
DROP PROCEDURE IF EXISTS uspGetHolidays//
CREATE PROCEDURE uspGetHolidays(IN p_fromdate VARCHAR(30), IN p_todate VARCHAR(30))
BEGIN
  SELECT HolidayId, HolidayName, DATE_FORMAT(HolidayDate, '%d-%b-%Y') HolidayDate, NoOfDays, DATE_FORMAT(HolidayDate + INTERVAL NoOfDays - 1 DAY, '%d-%b-%Y') ToDate
  FROM tblHolidays WHERE (p_fromdate IS NULL OR HolidayDate + INTERVAL NoOfDays - 1 DAY >= fnToDate(p_fromdate)) AND (p_todate IS NULL OR HolidayDate <= fnToDate(p_todate))
  ORDER BY tblHolidays.HolidayDate;
END//
-- a course's calendar (of a semester, or all its semesters): the semesters, and their entries
DROP PROCEDURE IF EXISTS uspGetAcademicCalender//
CREATE PROCEDURE uspGetAcademicCalender(IN p_CourseId INT, IN p_semesterid INT)
BEGIN
  SELECT SemesterId, SemesterName FROM tblSemesters WHERE CourseId = p_CourseId AND (p_semesterid IS NULL OR SemesterId = p_semesterid) ORDER BY SemesterNo;
  SELECT a.SemesterId, m.SemesterName, DATE_FORMAT(fnToDate(a.StartDate), '%d-%b-%Y') StartDate, DATE_FORMAT(fnToDate(a.EndDate), '%d-%b-%Y') EndDate, a.InstructionDescription, a.AcademicYear
  FROM tblAcadamicCalender a JOIN tblSemesters m ON m.SemesterId = a.SemesterId WHERE m.CourseId = p_CourseId AND (p_semesterid IS NULL OR a.SemesterId = p_semesterid)
  ORDER BY m.SemesterNo, fnToDate(a.StartDate);
END//
-- calendars of a course (all, when not given) of an academic year (all, when not given)
DROP PROCEDURE IF EXISTS uspgetacademiccalender_previous//
CREATE PROCEDURE uspgetacademiccalender_previous(IN p_CourseId INT, IN p_academicyear INT)
BEGIN
  SELECT c.CourseName, a.SemesterId, m.SemesterName, a.AcademicYear, DATE_FORMAT(fnToDate(a.StartDate), '%d-%b-%Y') StartDate, DATE_FORMAT(fnToDate(a.EndDate), '%d-%b-%Y') EndDate,
    a.InstructionDescription FROM tblAcadamicCalender a JOIN tblSemesters m ON m.SemesterId = a.SemesterId JOIN tblCourses c ON c.CourseId = m.CourseId
  WHERE (p_CourseId IS NULL OR m.CourseId = p_CourseId) AND (p_academicyear IS NULL OR a.AcademicYear = p_academicyear OR (a.AcademicYear IS NULL AND YEAR(fnToDate(a.StartDate)) = p_academicyear))
  ORDER BY c.CourseName, m.SemesterNo, fnToDate(a.StartDate);
END//
DROP PROCEDURE IF EXISTS uspDeleteAcademicCalender//
CREATE PROCEDURE uspDeleteAcademicCalender(IN p_SemesterId INT)
BEGIN
  DELETE FROM tblAcadamicCalender WHERE SemesterId = p_SemesterId;
END//
-- the calendar of the semester a student is in
DROP PROCEDURE IF EXISTS uspGetAcademicCalenderByRollNo//
CREATE PROCEDURE uspGetAcademicCalenderByRollNo(IN p_RollNo VARCHAR(15))
BEGIN
  SELECT DATE_FORMAT(fnToDate(a.StartDate), '%d-%b-%Y') StartDate, DATE_FORMAT(fnToDate(a.EndDate), '%d-%b-%Y') EndDate, a.InstructionDescription
  FROM tblAcadamicCalender a JOIN tblRollNumbers r ON r.SemesterId = a.SemesterId WHERE r.RollNo = p_RollNo ORDER BY fnToDate(a.StartDate);
END//
-- SNo 0 puts a room in, else changes it (a new room number is carried to the timetables that named the old one)
DROP PROCEDURE IF EXISTS uspInsertUpdateClassRooms//
CREATE PROCEDURE uspInsertUpdateClassRooms(IN p_SNo INT, IN p_RoomNo VARCHAR(10), IN p_CourseId INT, IN p_YearId INT, IN p_SubjectType CHAR(1), IN p_LabCodes VARCHAR(200),
  IN p_Benches INT, IN p_BenchRows INT, IN p_BenchColumns INT, IN p_BranchId INT, IN p_OldRoomNo VARCHAR(10), IN p_SectionId INT)
BEGIN
  IF IFNULL(p_SNo, 0) = 0 THEN
    INSERT INTO tblClassRooms (RoomNo, CourseId, YearId, SubjectType, LabCodes, Benches, BenchRows, BenchColumns, BranchId, SectionId)
      VALUES (p_RoomNo, NULLIF(p_CourseId, 0), NULLIF(p_YearId, 0), IFNULL(p_SubjectType, 'T'), p_LabCodes, IFNULL(p_Benches, 0), p_BenchRows, p_BenchColumns, NULLIF(p_BranchId, 0), NULLIF(p_SectionId, 0));
  ELSE
    UPDATE tblClassRooms SET RoomNo = p_RoomNo, CourseId = NULLIF(p_CourseId, 0), YearId = NULLIF(p_YearId, 0), SubjectType = IFNULL(p_SubjectType, 'T'), LabCodes = p_LabCodes,
      Benches = IFNULL(p_Benches, 0), BenchRows = p_BenchRows, BenchColumns = p_BenchColumns, BranchId = NULLIF(p_BranchId, 0), SectionId = NULLIF(p_SectionId, 0) WHERE SNo = p_SNo;
    IF IFNULL(p_OldRoomNo, '') <> '' AND p_OldRoomNo <> p_RoomNo THEN UPDATE tblTimeTable SET RoomNo = p_RoomNo WHERE RoomNo = p_OldRoomNo; END IF;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetClassRooms//
CREATE PROCEDURE uspGetClassRooms(IN p_SubjectType CHAR(1))
BEGIN
  SELECT r.SNo, r.SNo RoomId, r.RoomNo, r.CourseId, c.CourseName, r.YearId, y.YearName, r.SubjectType, r.LabCodes, r.Benches, r.BenchRows, r.BenchColumns, r.BranchId,
    b.ShortName Branch, r.SectionId FROM tblClassRooms r LEFT JOIN tblCourses c ON c.CourseId = r.CourseId LEFT JOIN tblYears y ON y.YearId = r.YearId
    LEFT JOIN tblBranches b ON b.BranchId = r.BranchId WHERE p_SubjectType IS NULL OR r.SubjectType = p_SubjectType ORDER BY r.RoomNo;
END//
-- a room a timetable names is not removed (as a reference would)
DROP PROCEDURE IF EXISTS uspDeleteClassRoom//
CREATE PROCEDURE uspDeleteClassRoom(IN p_SNo INT, IN p_RoomNo VARCHAR(10))
BEGIN
  IF EXISTS (SELECT 1 FROM tblTimeTable WHERE RoomNo = p_RoomNo) THEN
    SIGNAL SQLSTATE '23000' SET MYSQL_ERRNO = 1451, MESSAGE_TEXT = 'Cannot delete or update a parent row: a foreign key constraint fails (tblTimeTable.RoomNo)';
  END IF;
  DELETE FROM tblClassRooms WHERE SNo = p_SNo OR (IFNULL(p_SNo, 0) = 0 AND RoomNo = p_RoomNo);
END//
-- of the years given (comma list), those whose classes have timetables already (their periods are not to be changed) come back
DROP PROCEDURE IF EXISTS uspCheckingBeforePeriodsUpdate//
CREATE PROCEDURE uspCheckingBeforePeriodsUpdate(INOUT p_YearIds VARCHAR(20))
BEGIN
  SELECT IFNULL(GROUP_CONCAT(DISTINCT m.YearId ORDER BY m.YearId), '') INTO p_YearIds FROM tblTimeTable t JOIN tblSemesters m ON m.SemesterId = t.SemesterId
    WHERE FIND_IN_SET(m.YearId, REPLACE(p_YearIds, ' ', '')) > 0;
END//
-- periods of a year's branch (the branch's own, else the year's common ones), and the years of the branch's course
DROP PROCEDURE IF EXISTS uspGetPeriodsByBranch//
CREATE PROCEDURE uspGetPeriodsByBranch(IN p_YearId INT, IN p_BranchId INT)
BEGIN
  SELECT PeriodId, YearId, BranchId, PeriodNo, TIME_FORMAT(StartTime, '%h:%i %p') StartTime, TIME_FORMAT(EndTime, '%h:%i %p') EndTime FROM tblPeriods
    WHERE BranchId = p_BranchId AND (YearId = p_YearId OR YearId IS NULL) ORDER BY PeriodNo;
  SELECT YearId, YearName FROM tblYears WHERE CourseId = (SELECT CourseId FROM tblBranches WHERE BranchId = p_BranchId) ORDER BY YearNo;
END//
-- a period's time as a grid writes it ('09:00 AM', '9:00AM', '13:30', '13:30:00') as HH:MM:SS; NULL when empty
DROP FUNCTION IF EXISTS fnTime//
CREATE FUNCTION fnTime(p VARCHAR(20)) RETURNS VARCHAR(8) DETERMINISTIC
BEGIN
  DECLARE v VARCHAR(20) DEFAULT UPPER(REPLACE(TRIM(p), ' ', ''));
  IF v IS NULL OR v = '' THEN RETURN NULL; END IF;
  IF v REGEXP '^[0-9]{1,2}:[0-9]{2}(:[0-9]{2})?[AP]M$' THEN RETURN TIME_FORMAT(STR_TO_DATE(v, IF(v REGEXP ':.*:', '%h:%i:%s%p', '%h:%i%p')), '%H:%i:%s'); END IF;
  RETURN TIME_FORMAT(CAST(v AS TIME), '%H:%i:%s');
END//
DROP TRIGGER IF EXISTS trgPeriodsInsert//
CREATE TRIGGER trgPeriodsInsert BEFORE INSERT ON tblPeriods FOR EACH ROW
  SET NEW.StartTime = IF(@capRestoring IS NULL, fnTime(NEW.StartTime), NEW.StartTime), NEW.EndTime = IF(@capRestoring IS NULL, fnTime(NEW.EndTime), NEW.EndTime)//
DROP TRIGGER IF EXISTS trgPeriodsUpdate//
CREATE TRIGGER trgPeriodsUpdate BEFORE UPDATE ON tblPeriods FOR EACH ROW
  SET NEW.StartTime = IF(@capRestoring IS NULL, fnTime(NEW.StartTime), NEW.StartTime), NEW.EndTime = IF(@capRestoring IS NULL, fnTime(NEW.EndTime), NEW.EndTime)//
-- clears the periods of the years (comma list) of a branch (all the course's branches when 0) before the DAL writes them again; PeriodID: the next id
DROP PROCEDURE IF EXISTS uspDeletePeriods//
CREATE PROCEDURE uspDeletePeriods(IN p_CourseId INT, IN p_YearIds VARCHAR(50), OUT p_PeriodID INT, IN p_NoOfPeriods INT, IN p_BranchId INT)
BEGIN
  DELETE FROM tblPeriods WHERE FIND_IN_SET(YearId, REPLACE(p_YearIds, ' ', '')) > 0
    AND (BranchId = p_BranchId OR (IFNULL(p_BranchId, 0) = 0 AND BranchId IN (SELECT BranchId FROM tblBranches WHERE CourseId = p_CourseId)));
  SELECT IFNULL(MAX(PeriodId), 0) + 1 INTO p_PeriodID FROM tblPeriods;
END//
-- periods of a year (by YearId, or the year of a semester; a branch's own when given) and, for a class, its subjects
DROP PROCEDURE IF EXISTS uspGetPeriods//
CREATE PROCEDURE uspGetPeriods(IN p_CourseId INT, IN p_SemesterId INT, IN p_BranchId INT, IN p_Section INT, IN p_YearId INT)
BEGIN
  DECLARE v_Y INT DEFAULT IFNULL(p_YearId, (SELECT YearId FROM tblSemesters WHERE SemesterId = p_SemesterId));
  SELECT p.PeriodId, p.YearId, p.BranchId, p.PeriodNo, TIME_FORMAT(p.StartTime, '%h:%i %p') StartTime, TIME_FORMAT(p.EndTime, '%h:%i %p') EndTime FROM tblPeriods p
    WHERE (p.YearId = v_Y OR (v_Y IS NULL AND p.BranchId IN (SELECT BranchId FROM tblBranches WHERE CourseId = p_CourseId)))
      AND (p_BranchId IS NULL OR p.BranchId = p_BranchId) ORDER BY p.BranchId, p.PeriodNo;
  IF p_BranchId IS NOT NULL THEN
    SELECT SubjectId, SubjectCode, SubjectName, ShortForm, SubjectType FROM tblSubjects WHERE BranchId = p_BranchId AND SemesterId = p_SemesterId ORDER BY DisplayOrder, SubjectCode;
  END IF;
END//
DROP PROCEDURE IF EXISTS uspGetModules//
CREATE PROCEDURE uspGetModules()
BEGIN
  SELECT ModuleId, ModuleName, DisplayOrder FROM tblModules ORDER BY IFNULL(DisplayOrder, 999), ModuleName;
END//
DROP PROCEDURE IF EXISTS uspGetScreensByModule//
CREATE PROCEDURE uspGetScreensByModule(IN p_ModuleId INT)
BEGIN
  SELECT s.ScreenId, s.ModuleId, m.ModuleName, s.ScreenName, s.LinkPage, s.DisplayOrder FROM tblScreens s JOIN tblModules m ON m.ModuleId = s.ModuleId
    WHERE p_ModuleId IS NULL OR s.ModuleId = p_ModuleId ORDER BY IFNULL(m.DisplayOrder, 999), m.ModuleName, IFNULL(s.DisplayOrder, 999), s.ScreenName;
END//
-- a level by name (LevelId 0 puts one in, its id comes back); with ModuleId, the level's permissions on the module's screens are cleared for the DAL to write again
DROP PROCEDURE IF EXISTS uspInsertUpdateUserLevel//
CREATE PROCEDURE uspInsertUpdateUserLevel(INOUT p_LevelId INT, IN p_LevelName VARCHAR(50), IN p_ModuleId INT)
BEGIN
  IF p_LevelName IS NOT NULL THEN
    IF IFNULL(p_LevelId, 0) = 0 THEN INSERT INTO tblUserLevels (LevelName) VALUES (p_LevelName); SET p_LevelId = LAST_INSERT_ID();
    ELSE UPDATE tblUserLevels SET LevelName = p_LevelName WHERE LevelId = p_LevelId; END IF;
  END IF;
  IF p_ModuleId IS NOT NULL THEN
    DELETE FROM tblUserLevelPermissions WHERE LevelId = p_LevelId AND ScreenId IN (SELECT ScreenId FROM tblScreens WHERE ModuleId = p_ModuleId);
  END IF;
END//
-- a level its users have is not removed (their foreign key refuses it)
DROP PROCEDURE IF EXISTS uspDeleteUserLevel//
CREATE PROCEDURE uspDeleteUserLevel(IN p_LevelId INT)
BEGIN
  DELETE FROM tblUserLevels WHERE LevelId = p_LevelId;
END//
-- courses an employee is given (all, when he is given none)
DROP PROCEDURE IF EXISTS uspGetEmployeeCourses//
CREATE PROCEDURE uspGetEmployeeCourses(IN p_EmployeeId INT)
BEGIN
  SELECT c.CourseId, c.CourseName FROM tblCourses c
  WHERE c.CourseId IN (SELECT CourseId FROM tblEmployeeAssignedCourses WHERE EmployeeId = p_EmployeeId)
     OR NOT EXISTS (SELECT 1 FROM tblEmployeeAssignedCourses WHERE EmployeeId = p_EmployeeId) ORDER BY c.CourseName;
END//
-- branches and semesters of a course an employee is given (a row with no branch / semester: all of them; no rows at all: the whole course)
DROP PROCEDURE IF EXISTS uspGetEmployeeBranchesAndSemesters//
CREATE PROCEDURE uspGetEmployeeBranchesAndSemesters(IN p_EmployeeId INT, IN p_CourseId INT)
BEGIN
  DECLARE v_All INT DEFAULT NOT EXISTS (SELECT 1 FROM tblEmployeeAssignedCourses WHERE EmployeeId = p_EmployeeId);
  SELECT b.BranchId, b.BranchName, b.ShortName FROM tblBranches b WHERE b.CourseId = p_CourseId
    AND (v_All OR EXISTS (SELECT 1 FROM tblEmployeeAssignedCourses a WHERE a.EmployeeId = p_EmployeeId AND a.CourseId = p_CourseId AND IFNULL(a.BranchId, b.BranchId) = b.BranchId))
    ORDER BY b.BranchName;
  SELECT m.SemesterId, m.SemesterName FROM tblSemesters m WHERE m.CourseId = p_CourseId
    AND (v_All OR EXISTS (SELECT 1 FROM tblEmployeeAssignedCourses a WHERE a.EmployeeId = p_EmployeeId AND a.CourseId = p_CourseId AND IFNULL(a.SemesterId, m.SemesterId) = m.SemesterId))
    ORDER BY m.SemesterNo;
END//
DELIMITER ;
