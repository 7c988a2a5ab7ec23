DELIMITER //
-- certificates a check list asks for (CType S students, E employees, B both): CId not given puts one in
DROP PROCEDURE IF EXISTS uspInsertUpdateCertificates//
CREATE PROCEDURE uspInsertUpdateCertificates(IN p_CId INT, IN p_CName VARCHAR(50), IN p_CType CHAR(1))
BEGIN
  DECLARE v_Id, v_Dup, v_Try INT;
  IF IFNULL(p_CId, 0) = 0 THEN
    SET v_Dup = 1, v_Try = 0;
    WHILE v_Dup = 1 AND v_Try < 8 DO
      BEGIN
        DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
        SET v_Dup = 0, v_Try = v_Try + 1;
        SELECT IFNULL(MIN(t.Id + 1), 1) INTO v_Id FROM (SELECT 0 Id UNION ALL SELECT CId FROM tblCertificates) t
          WHERE NOT EXISTS (SELECT 1 FROM tblCertificates u WHERE u.CId = t.Id + 1);
        INSERT INTO tblCertificates (CId, CName, CType) VALUES (v_Id, p_CName, IFNULL(p_CType, 'S'));
      END;
    END WHILE;
    IF v_Dup = 1 THEN
        INSERT INTO tblCertificates (CId, CName, CType) VALUES (v_Id, p_CName, IFNULL(p_CType, 'S'));
    END IF;
  ELSE
    UPDATE tblCertificates SET CName = p_CName, CType = IFNULL(p_CType, CType) WHERE CId = p_CId;
  END IF;
END//
-- certificates of a type (IncludeAll: with those asked of both); no type: all
DROP PROCEDURE IF EXISTS uspGetCertificates//
CREATE PROCEDURE uspGetCertificates(IN p_CType CHAR(1), IN p_IncludeAll TINYINT(1))
BEGIN
  SELECT CId, CName, CType FROM tblCertificates
    WHERE p_CType IS NULL OR CType = p_CType OR (IFNULL(p_IncludeAll, 0) = 1 AND CType = 'B') ORDER BY CName;
END//
DROP PROCEDURE IF EXISTS uspDeleteCertificate//
CREATE PROCEDURE uspDeleteCertificate(IN p_CId INT)
BEGIN
  DELETE FROM tblCertificates WHERE CId = p_CId;
END//
-- a student, the certificates asked of students with what he handed in (SStatus Y), and the originals given back / taken in again
DROP PROCEDURE IF EXISTS uspGetStudentCheckList//
CREATE PROCEDURE uspGetStudentCheckList(IN p_RollNo VARCHAR(15))
BEGIN
  DECLARE v_Id INT;
  SELECT StudentId INTO v_Id FROM tblRollNumbers WHERE RollNo = p_RollNo;
  IF v_Id IS NULL THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, s.SemesterName Semester
    FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId WHERE r.StudentId = v_Id;
  SELECT c.CId, c.CName, IF(l.CId IS NULL, 'N', 'Y') SStatus, l.OriginalZerox, l.DOS,
      (SELECT t.TransactionType FROM tblCheckListOriginalsTransactions t WHERE t.StudentId = v_Id AND t.CId = c.CId ORDER BY t.SerialNo DESC LIMIT 1) LastTransaction
    FROM tblCertificates c LEFT JOIN tblCheckList l ON l.CId = c.CId AND l.StudentId = v_Id WHERE c.CType IN ('S', 'B') ORDER BY c.CName;
  SELECT t.SerialNo, t.CId, c.CName, t.TransactionType, t.TransactionDate, t.Remarks FROM tblCheckListOriginalsTransactions t JOIN tblCertificates c ON c.CId = t.CId
    WHERE t.StudentId = v_Id ORDER BY t.SerialNo;
END//
-- check lists of a branch's (0 all) semester (not given: all) for a batch: students, certificates, what each handed in;
-- with a roll number: that student's originals given back / taken in
DROP PROCEDURE IF EXISTS uspGetStudentsCheckListReport//
CREATE PROCEDURE uspGetStudentsCheckListReport(IN p_BranchId INT, IN p_SemesterId INT, IN p_batch INT, IN p_rollno VARCHAR(15))
BEGIN
  IF p_rollno IS NOT NULL THEN
    SELECT t.SerialNo, r.RollNo, r.StudentName, t.CId, c.CName, t.TransactionType, IF(t.TransactionType = 'R', 'Returned', 'Taken') TransactionName,
        t.TransactionDate, t.Remarks
      FROM tblCheckListOriginalsTransactions t JOIN tblRollNumbers r ON r.StudentId = t.StudentId JOIN tblCertificates c ON c.CId = t.CId
      WHERE r.RollNo = p_rollno ORDER BY t.SerialNo;
  ELSE
    DROP TEMPORARY TABLE IF EXISTS tmpCheckStudents;
    CREATE TEMPORARY TABLE tmpCheckStudents AS SELECT r.StudentId, r.RollNo, r.StudentName, b.ShortName Branch, s.SemesterName Semester
      FROM tblRollNumbers r JOIN tblBranches b ON b.BranchId = r.BranchId JOIN tblSemesters s ON s.SemesterId = r.SemesterId
      WHERE (p_BranchId IS NULL OR r.BranchId = p_BranchId) AND (p_SemesterId IS NULL OR r.SemesterId = p_SemesterId) AND (p_batch IS NULL OR r.Batch = p_batch);
    SELECT * FROM tmpCheckStudents ORDER BY RollNo;
    SELECT CId, CName FROM tblCertificates WHERE CType IN ('S', 'B') ORDER BY CName;
    SELECT l.StudentId, l.CId, l.OriginalZerox, l.DOS FROM tblCheckList l JOIN tmpCheckStudents t ON t.StudentId = l.StudentId;
    DROP TEMPORARY TABLE IF EXISTS tmpCheckStudents;
  END IF;
END//
-- an employee (by id or code) and the certificates asked of employees, with what he handed in: General.LoadEmployeeCheckList
DROP PROCEDURE IF EXISTS uspGetEmployeeCheckList//
CREATE PROCEDURE uspGetEmployeeCheckList(IN p_EmployeeId INT, IN p_employeecode VARCHAR(20))
BEGIN
  DECLARE v_Id INT DEFAULT IFNULL(p_EmployeeId, (SELECT EmployeeId FROM tblEmployees WHERE EmployeeCode = p_employeecode));
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, g.Designation, d.DepartmentName
    FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    WHERE e.EmployeeId = v_Id;
  SELECT c.CId, c.CName, IF(l.CId IS NULL, 'N', 'Y') SStatus, IFNULL(l.OriginalZerox, '') OriginalZerox, IFNULL(l.DOS, '') DOS, IFNULL(l.FileFullName, '') FileFullName
    FROM tblCertificates c LEFT JOIN tblEmpCheckList l ON l.CId = c.CId AND l.EmployeeId = v_Id WHERE c.CType IN ('E', 'B') ORDER BY c.CName;
END//
-- check lists of a department's (not given: all) employees: employees, certificates, what each handed in
DROP PROCEDURE IF EXISTS uspGetEmployeeCheckListReport//
CREATE PROCEDURE uspGetEmployeeCheckListReport(IN p_DepartmentId INT)
BEGIN
  SELECT e.EmployeeId, e.EmployeeCode, e.EmployeeName, g.Designation, d.DepartmentName
    FROM tblEmployees e LEFT JOIN tblDesignations g ON g.DesignationId = e.DesignationId LEFT JOIN tblDepartments d ON d.DepartmentId = e.DepartmentId
    WHERE (p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId) AND e.ResignDate IS NULL ORDER BY d.DepartmentName, e.EmployeeName;
  SELECT CId, CName FROM tblCertificates WHERE CType IN ('E', 'B') ORDER BY CName;
  SELECT l.EmployeeId, l.CId, l.OriginalZerox, l.DOS, l.FileFullName FROM tblEmpCheckList l JOIN tblEmployees e ON e.EmployeeId = l.EmployeeId
    WHERE p_DepartmentId IS NULL OR e.DepartmentId = p_DepartmentId;
END//
DELIMITER ;
