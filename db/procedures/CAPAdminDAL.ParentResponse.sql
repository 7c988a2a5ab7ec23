DELIMITER //
-- what a student's parents answered to a letter (SerialNo)
DROP PROCEDURE IF EXISTS uspUpdateParentResponse//
CREATE PROCEDURE uspUpdateParentResponse(IN p_SerialNo INT, IN p_StudentId INT, IN p_ParentResponse VARCHAR(200), IN p_Remarks VARCHAR(200))
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblParentsCorrespondenceStudents WHERE SerialNo = p_SerialNo AND StudentId = p_StudentId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The letter was not sent to this student';
  END IF;
  UPDATE tblParentsCorrespondenceStudents SET ParentResponse = p_ParentResponse, Remarks = p_Remarks WHERE SerialNo = p_SerialNo AND StudentId = p_StudentId;
END//
DELIMITER ;
