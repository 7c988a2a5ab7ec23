DELIMITER //
-- feedback questions: Mode I new, U change, D remove
DROP PROCEDURE IF EXISTS uspInsertUpdateQuestion//
CREATE PROCEDURE uspInsertUpdateQuestion(IN p_QuestionId INT, IN p_Question VARCHAR(150), IN p_CategoryId INT, IN p_activestatus TINYINT(1), IN p_Mode CHAR(1))
BEGIN
  DECLARE v_Id, v_Dup, v_Try INT;
  IF p_Mode = 'D' THEN
    DELETE FROM tblFeedbackQuestions WHERE QuestionId = p_QuestionId;
  ELSEIF p_Mode = 'U' THEN
    UPDATE tblFeedbackQuestions SET Question = p_Question, CategoryId = p_CategoryId, ActiveStatus = IFNULL(p_activestatus, ActiveStatus) WHERE QuestionId = p_QuestionId;
  ELSE
    SET v_Dup = 1, v_Try = 0;
    WHILE v_Dup = 1 AND v_Try < 8 DO
      BEGIN
        DECLARE CONTINUE HANDLER FOR 1062 SET v_Dup = 1;
        SET v_Dup = 0, v_Try = v_Try + 1;
        SELECT IFNULL(MIN(t.Id + 1), 1) INTO v_Id FROM (SELECT 0 Id UNION ALL SELECT QuestionId FROM tblFeedbackQuestions) t
          WHERE NOT EXISTS (SELECT 1 FROM tblFeedbackQuestions u WHERE u.QuestionId = t.Id + 1);
        INSERT INTO tblFeedbackQuestions (QuestionId, Question, CategoryId, ActiveStatus) VALUES (v_Id, p_Question, p_CategoryId, IFNULL(p_activestatus, 1));
      END;
    END WHILE;
    IF v_Dup = 1 THEN
        INSERT INTO tblFeedbackQuestions (QuestionId, Question, CategoryId, ActiveStatus) VALUES (v_Id, p_Question, p_CategoryId, IFNULL(p_activestatus, 1));
    END IF;
  END IF;
END//
-- questions, all or by active status or category
DROP PROCEDURE IF EXISTS uspGetQuestions//
CREATE PROCEDURE uspGetQuestions(IN p_activestatus TINYINT(1), IN p_CategoryId INT)
BEGIN
  SELECT q.QuestionId, q.Question, q.CategoryId, c.CategoryName, q.ActiveStatus FROM tblFeedbackQuestions q JOIN tblFeedbackCategories c ON c.CategoryId = q.CategoryId
    WHERE (p_activestatus IS NULL OR q.ActiveStatus = p_activestatus) AND (p_CategoryId IS NULL OR q.CategoryId = p_CategoryId) ORDER BY q.CategoryId, q.QuestionId;
END//
DROP PROCEDURE IF EXISTS uspGetGradeList//
CREATE PROCEDURE uspGetGradeList()
BEGIN
  SELECT GradeId, GradeDesc, GradePoints FROM tblGradeList ORDER BY GradePoints DESC;
END//
-- the subjects of a student's class with the faculty who teach them to his section, and whether he has given feedback on them
-- (in the term ExamId when given)
DROP PROCEDURE IF EXISTS uspGetSubjectsAndFacultiesByRollNo//
CREATE PROCEDURE uspGetSubjectsAndFacultiesByRollNo(IN p_RollNo VARCHAR(15), IN p_ExamId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblRollNumbers WHERE RollNo = p_RollNo) THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Invalid Roll No'; END IF;
  SELECT s.SubjectId, s.SubjectCode, s.SubjectName, s.ShortForm, e.EmployeeId, e.EmployeeName, r.SectionId,
      IF(EXISTS (SELECT 1 FROM tblStudentFeedbackMaster m WHERE m.RollNo = r.RollNo AND m.EmployeeId = f.EmployeeId AND m.SubjectId = f.SubjectId
        AND (p_ExamId IS NULL OR m.TermId = p_ExamId)), 'Y', 'N') FeedbackGiven
    FROM tblRollNumbers r JOIN tblFacultyAssignments f ON f.BranchId = r.BranchId AND f.SemesterId = r.SemesterId AND f.SectionName = r.SectionId
    JOIN tblSubjects s ON s.SubjectId = f.SubjectId JOIN tblEmployees e ON e.EmployeeId = f.EmployeeId
    WHERE r.RollNo = p_RollNo ORDER BY s.SubjectName;
END//
-- the serial number of a feedback about to be posted: with a roll number, employee and subject the feedback's master row is put in
-- (in the term whose feedback window of his class is open today; refused when he has posted it in that term already); without, the next free
-- number (the caller posts the master rows)
DROP PROCEDURE IF EXISTS uspCheckStudentFeedBack//
CREATE PROCEDURE uspCheckStudentFeedBack(IN p_EmployeeId INT, IN p_SubjectId INT, IN p_RollNo VARCHAR(15), OUT p_SerialNo INT)
BEGIN
  DECLARE v_Term INT;
  SELECT IFNULL(MAX(SerialNo), 0) + 1 INTO p_SerialNo FROM tblStudentFeedbackMaster;
  IF p_RollNo IS NOT NULL THEN
    SELECT MIN(f.Term) INTO v_Term FROM tblFeedbackSettings f JOIN tblRollNumbers r ON r.BranchId = f.BranchId AND r.SemesterId = f.SemesterId
      WHERE r.RollNo = p_RollNo AND CURDATE() BETWEEN fnToDate(f.FromDate) AND fnToDate(f.ToDate);
    IF EXISTS (SELECT 1 FROM tblStudentFeedbackMaster WHERE RollNo = p_RollNo AND EmployeeId = p_EmployeeId AND SubjectId = p_SubjectId AND TermId <=> v_Term) THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Feedback already given';
    END IF;
    INSERT INTO tblStudentFeedbackMaster (SerialNo, RollNo, EmployeeId, SubjectId, SectionId, TermId, PostedDate)
      SELECT p_SerialNo, p_RollNo, p_EmployeeId, p_SubjectId, SectionId, v_Term, NOW() FROM tblRollNumbers WHERE RollNo = p_RollNo;
  END IF;
END//
-- feedback on an employee's subject, a section (0 all) and term (not given: all): the questions, the grades, and one row an answer
-- (QuestionId, GradeId, TermId); NoOfPosted the feedbacks posted: General.ShowFeedbackReport
DROP PROCEDURE IF EXISTS uspGetStudentFeedback//
CREATE PROCEDURE uspGetStudentFeedback(IN p_EmployeeId INT, IN p_SubjectId INT, IN p_TermId INT, IN p_SectionId INT, INOUT p_noofposted INT)
BEGIN
  SELECT COUNT(*) INTO p_noofposted FROM tblStudentFeedbackMaster m WHERE m.EmployeeId = p_EmployeeId AND m.SubjectId = p_SubjectId
    AND (IFNULL(p_SectionId, 0) = 0 OR m.SectionId = p_SectionId) AND (p_TermId IS NULL OR m.TermId = p_TermId);
  -- the faculty questions only (category 2 is the activities')
  SELECT QuestionId, Question FROM tblFeedbackQuestions WHERE CategoryId <> 2 AND (ActiveStatus = 1 OR QuestionId IN (SELECT f.QuestionId FROM tblStudentFeedback f
      JOIN tblStudentFeedbackMaster m ON m.SerialNo = f.SerialNo WHERE m.EmployeeId = p_EmployeeId AND m.SubjectId = p_SubjectId))
    ORDER BY CategoryId, QuestionId;
  SELECT GradeId, GradeDesc, GradePoints FROM tblGradeList ORDER BY GradePoints DESC;
  SELECT f.QuestionId, f.GradeId, IFNULL(m.TermId, 1) TermId, m.SectionId FROM tblStudentFeedback f JOIN tblStudentFeedbackMaster m ON m.SerialNo = f.SerialNo
    WHERE m.EmployeeId = p_EmployeeId AND m.SubjectId = p_SubjectId AND (IFNULL(p_SectionId, 0) = 0 OR m.SectionId = p_SectionId)
      AND (p_TermId IS NULL OR m.TermId = p_TermId);
END//
DELIMITER ;
