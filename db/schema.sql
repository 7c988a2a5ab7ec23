-- core
CREATE TABLE IF NOT EXISTS tblCourses (CourseId INT AUTO_INCREMENT PRIMARY KEY, CourseName VARCHAR(50) NOT NULL, Duration INT NOT NULL DEFAULT 4,
  UNIQUE KEY uqCourseName (CourseName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDepartments (DepartmentId INT AUTO_INCREMENT PRIMARY KEY, DepartmentCode VARCHAR(20) NOT NULL, DepartmentName VARCHAR(100) NOT NULL,
  HeadOfDesignation INT NULL, HeadOfEmployee INT NULL, UNIQUE KEY uqDepartmentCode (DepartmentCode), UNIQUE KEY uqDepartmentName (DepartmentName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblBranches (BranchId INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, BranchName VARCHAR(100) NOT NULL, ShortName VARCHAR(10) NOT NULL,
  BranchCode VARCHAR(3) NULL, DepartmentId INT NULL, Sections INT NOT NULL DEFAULT 1,
  UNIQUE KEY uqBranchName (CourseId, BranchName), UNIQUE KEY uqBranchShortName (CourseId, ShortName),
  CONSTRAINT fkBranchCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId),
  CONSTRAINT fkBranchDepartment FOREIGN KEY (DepartmentId) REFERENCES tblDepartments (DepartmentId)) ENGINE=InnoDB;
-- YearId: a year of study of a course (I Year, II Year, ...); rows made by uspInsertCourses
CREATE TABLE IF NOT EXISTS tblYears (YearId INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, YearNo INT NOT NULL, YearName VARCHAR(20) NOT NULL,
  UNIQUE KEY uqCourseYear (CourseId, YearNo), CONSTRAINT fkYearCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId) ON DELETE CASCADE) ENGINE=InnoDB;
-- SemesterId: global id (0 is a real id); rows made by uspInsertCourses; Regulation: the regulation it runs under
CREATE TABLE IF NOT EXISTS tblSemesters (SemesterId INT NOT NULL PRIMARY KEY, CourseId INT NOT NULL, YearId INT NOT NULL, SemesterNo INT NOT NULL,
  SemesterName VARCHAR(50) NOT NULL, Regulation VARCHAR(10) NULL DEFAULT '', UNIQUE KEY uqCourseSemester (CourseId, SemesterNo),
  CONSTRAINT fkSemesterCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId) ON DELETE CASCADE,
  CONSTRAINT fkSemesterYear FOREIGN KEY (YearId) REFERENCES tblYears (YearId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSections (SectionId INT NOT NULL PRIMARY KEY, SectionName VARCHAR(5) NOT NULL, UNIQUE KEY uqSectionName (SectionName)) ENGINE=InnoDB;
INSERT IGNORE INTO tblSections VALUES (1,'A'),(2,'B'),(3,'C'),(4,'D'),(5,'E'),(6,'F'),(7,'G'),(8,'H');
-- the current academic year (one row)
CREATE TABLE IF NOT EXISTS tblAcadamicYear (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, FromYear INT NOT NULL, ToYear INT NOT NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSeatTypes (SeatTypeId INT AUTO_INCREMENT PRIMARY KEY, SeatType VARCHAR(30) NOT NULL, UNIQUE KEY uqSeatType (SeatType)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblNationality (NationalityId INT AUTO_INCREMENT PRIMARY KEY, Nationality VARCHAR(30) NOT NULL, UNIQUE KEY uqNationality (Nationality)) ENGINE=InnoDB;
INSERT IGNORE INTO tblNationality (NationalityId, Nationality) VALUES (1,'Indian'),(2,'NRI'),(3,'Foreign National');
-- seats sanctioned per branch (convener/management) for an admission type (R regular, L lateral)
CREATE TABLE IF NOT EXISTS tblSeats (SNo INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, BranchId INT NOT NULL, ConvenerSeats INT NOT NULL DEFAULT 0,
  ManagementSeats INT NOT NULL DEFAULT 0, AdmissionType CHAR(1) NOT NULL DEFAULT 'R', UNIQUE KEY uqSeats (BranchId, AdmissionType),
  CONSTRAINT fkSeatsBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStudents (StudentId INT AUTO_INCREMENT PRIMARY KEY, AdmissionNo VARCHAR(20) NULL, FullName VARCHAR(100) NOT NULL,
  SurName VARCHAR(50) NULL, StudentName VARCHAR(50) NULL, CourseId INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NULL, SectionId INT NULL,
  Gender CHAR(1) NULL, BloodGroup VARCHAR(3) NULL, DOB DATE NULL, Caste VARCHAR(10) NULL, CasteId INT NULL, SubCaste VARCHAR(50) NULL,
  Nationality VARCHAR(20) NULL, Religion VARCHAR(20) NULL, MotherTongue VARCHAR(50) NULL, IDMarks VARCHAR(200) NULL, EAMCETHTNo VARCHAR(20) NULL,
  EAMCETRank VARCHAR(10) NULL, Category VARCHAR(50) NULL, DOA DATE NULL, SeatType INT NULL, AdmissionType CHAR(1) NOT NULL DEFAULT 'R',
  AdmissionStatus CHAR(1) NULL, TelephoneNo VARCHAR(50) NULL, MobileNo VARCHAR(15) NULL, Scholarship TINYINT(1) NOT NULL DEFAULT 0,
  MailId VARCHAR(75) NULL, EntranceType VARCHAR(10) NULL, LastStudied VARCHAR(100) NULL, Distance INT NULL, BankACNo VARCHAR(30) NULL,
  RationCardNo VARCHAR(30) NULL, AdharCardNo VARCHAR(30) NULL, PassportNo VARCHAR(20) NULL, PHC CHAR(1) NULL, HostelType CHAR(1) NULL,
  OutingWith CHAR(1) NULL, HostelId INT NULL, RoomNo VARCHAR(4) NULL, AgentId INT NULL, EntryFrom CHAR(1) NULL, StudentStatus CHAR(1) NULL,
  JoinedBatch INT NULL, Photo VARCHAR(15) NULL, TenthMarks DOUBLE NULL, InterMarks DOUBLE NULL, DegreeMarks DOUBLE NULL,
  FatherName VARCHAR(75) NULL, FatherOccupation VARCHAR(50) NULL, FatherMobileNo VARCHAR(15) NULL, FatherEmail VARCHAR(75) NULL,
  FatherAadharNo VARCHAR(20) NULL, MotherName VARCHAR(50) NULL, MotherOccupation VARCHAR(50) NULL, MotherMobileNo VARCHAR(15) NULL,
  MotherAadharNo VARCHAR(20) NULL, AnnualIncome DOUBLE NULL, GuardianName VARCHAR(50) NULL, GuardianRelation VARCHAR(50) NULL,
  GuardianContactNo VARCHAR(15) NULL, GuardianAddress VARCHAR(100) NULL,
  PADoorNo VARCHAR(30) NULL, PAStreet VARCHAR(50) NULL, PAVillageId INT NULL, PAMandalId INT NULL, PADistrictId INT NULL, PAStateId INT NULL,
  PAPin VARCHAR(6) NULL, PAVillageName VARCHAR(50) NULL, PAMandalName VARCHAR(50) NULL, PADistrictName VARCHAR(50) NULL, PAStateName VARCHAR(50) NULL,
  ACDoorNo VARCHAR(30) NULL, ACStreet VARCHAR(50) NULL, ACVillageId INT NULL, ACMandalId INT NULL, ACDistrictId INT NULL, ACStateId INT NULL,
  ACPin VARCHAR(6) NULL, ACVillageName VARCHAR(50) NULL, ACMandalName VARCHAR(50) NULL, ACDistrictName VARCHAR(50) NULL, ACStateName VARCHAR(50) NULL,
  PermanentAddress VARCHAR(200) NULL, CorrespondenceAddress VARCHAR(200) NULL, BlockBookIssue TINYINT(1) NOT NULL DEFAULT 0,
  UserId INT NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uqAdmissionNo (AdmissionNo), KEY ixStudentBranch (BranchId),
  CONSTRAINT fkStudentCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId),
  CONSTRAINT fkStudentBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId)) ENGINE=InnoDB;
-- the student's school/college record before admission (T tenth, I inter, D diploma, G graduation); also of passed-out students (tblStudents_alumini)
CREATE TABLE IF NOT EXISTS tblStudentAcadamicRecord (StudentId INT NOT NULL PRIMARY KEY,
  THTNo VARCHAR(20) NULL, TBoard VARCHAR(50) NULL, TYOP INT NULL, TTotalMarks INT NULL, TObtained DOUBLE NULL, SSCPerc DOUBLE NULL, TInstitute VARCHAR(75) NULL,
  TGradePoints DOUBLE NULL, TGradeLetter VARCHAR(2) NULL,
  IHTNo VARCHAR(20) NULL, IBoard VARCHAR(50) NULL, IYOP INT NULL, ITotalMarks INT NULL, IObtained DOUBLE NULL, InterPerc DOUBLE NULL, IInstitute VARCHAR(75) NULL,
  IGradePoints DOUBLE NULL, IGradeLetter VARCHAR(2) NULL,
  DHTNo VARCHAR(20) NULL, DBoard VARCHAR(50) NULL, DYOP INT NULL, DTotalMarks INT NULL, DObtained DOUBLE NULL, DInstitute VARCHAR(75) NULL,
  GHTNo VARCHAR(20) NULL, GBoard VARCHAR(50) NULL, GYOP INT NULL, GTotalMarks INT NULL, GObtained DOUBLE NULL, GInstitute VARCHAR(75) NULL) ENGINE=InnoDB;
-- the students now on the rolls: one row a student, where he studies now.
-- CId course, Batch year of joining, AcadamicBatch the batch he studies with, StudentType R regular / L lateral entry
CREATE TABLE IF NOT EXISTS tblRollNumbers (StudentId INT NOT NULL PRIMARY KEY, RollNo VARCHAR(15) NOT NULL, StudentName VARCHAR(100) NOT NULL,
  BranchId INT NOT NULL, SemesterId INT NOT NULL, TotalPercentage DOUBLE NULL, Distinction VARCHAR(20) NULL, SectionId INT NOT NULL DEFAULT 1,
  BookBank TINYINT(1) NOT NULL DEFAULT 0, Batch INT NULL, StudentType CHAR(1) NOT NULL DEFAULT 'R', AdmissionNo VARCHAR(20) NULL, CId INT NOT NULL,
  AcadamicBatch INT NULL, UNIQUE KEY uqRollNo (RollNo), KEY ixRollClass (BranchId, SemesterId, SectionId),
  CONSTRAINT fkRollStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkRollBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId),
  CONSTRAINT fkRollSemester FOREIGN KEY (SemesterId) REFERENCES tblSemesters (SemesterId),
  CONSTRAINT fkRollCourse FOREIGN KEY (CId) REFERENCES tblCourses (CourseId)) ENGINE=InnoDB;
-- students taken off the rolls for shortage (DetainedBy A attendance, C credits, B both); same columns as tblRollNumbers
CREATE TABLE IF NOT EXISTS tblDetainedStudents (StudentId INT NOT NULL, RollNo VARCHAR(15) NOT NULL, StudentName VARCHAR(100) NOT NULL,
  BranchId INT NOT NULL, SemesterId INT NOT NULL, TotalPercentage DOUBLE NULL, Distinction VARCHAR(20) NULL, SectionId INT NOT NULL DEFAULT 1,
  BookBank TINYINT(1) NOT NULL DEFAULT 0, Batch INT NULL, StudentType CHAR(1) NOT NULL DEFAULT 'R', AdmissionNo VARCHAR(20) NULL, DetainedBy CHAR(1) NULL,
  CId INT NOT NULL, AcadamicBatch INT NULL, KEY ixDetainedStudent (StudentId),
  CONSTRAINT fkDetainedStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- passed-out students
CREATE TABLE IF NOT EXISTS tblStudents_alumini LIKE tblStudents;
CREATE TABLE IF NOT EXISTS tblRollNumbers_alumini (StudentId INT NOT NULL PRIMARY KEY, RollNo VARCHAR(15) NOT NULL, StudentName VARCHAR(100) NOT NULL,
  BranchId INT NOT NULL, SemesterId INT NOT NULL, TotalPercentage DOUBLE NULL, Distinction VARCHAR(20) NULL, SectionId INT NOT NULL DEFAULT 1,
  BookBank TINYINT(1) NOT NULL DEFAULT 0, Batch INT NULL, StudentType CHAR(1) NOT NULL DEFAULT 'R', AdmissionNo VARCHAR(20) NULL, CId INT NOT NULL,
  AcadamicBatch INT NULL, UNIQUE KEY uqAluminiRollNo (RollNo)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblAdmissionNo (AdmissionNo INT NOT NULL PRIMARY KEY, StudentId INT NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblAdmissionFee (StudentId INT NOT NULL PRIMARY KEY, BankId INT NULL, ReceiptNo VARCHAR(50) NULL, ReceiptDate DATE NULL,
  CONSTRAINT fkAdmissionFeeStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- Fees. RevenueId: the head a fee is accounted under; its name is the fee's name.
CREATE TABLE IF NOT EXISTS tblRevenueHeads (RevenueId INT AUTO_INCREMENT PRIMARY KEY, RevenueName VARCHAR(50) NOT NULL, HeadType CHAR(1) NULL,
  AccountNo VARCHAR(50) NULL, DisplayOrder INT NULL, GroupId INT NULL, UNIQUE KEY uqRevenueName (RevenueName)) ENGINE=InnoDB;
-- heads 2 and 3 are fixed: the hall ticket and exam fees, paid without a college receipt number (InsertAccReceiptDetails) and left out of the heads' list
INSERT IGNORE INTO tblRevenueHeads (RevenueId, RevenueName) VALUES (2,'Hall Ticket Fee'),(3,'Exam Fee');
-- a fee to be charged: course, year (0 every year), seat type (0 all), admission type (A all), batch; ParentId maps a sub fee to its main fee type
CREATE TABLE IF NOT EXISTS tblFeeTypes (FeeTypeId INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, RevenueId INT NOT NULL, Amount INT NOT NULL DEFAULT 0,
  RAmount INT NOT NULL DEFAULT 0, FinePerDay INT NOT NULL DEFAULT 0, YearId INT NOT NULL DEFAULT 0, SeatTypeId INT NOT NULL DEFAULT 0, PaybleBy CHAR(1) NULL,
  AdmissionType CHAR(1) NOT NULL DEFAULT 'A', Batch INT NOT NULL DEFAULT 0, ParentId INT NULL,
  UNIQUE KEY uqFeeType (CourseId, RevenueId, YearId, SeatTypeId, AdmissionType, Batch),
  CONSTRAINT fkFeeTypeCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId),
  CONSTRAINT fkFeeTypeRevenue FOREIGN KEY (RevenueId) REFERENCES tblRevenueHeads (RevenueId)) ENGINE=InnoDB;
-- fine slabs of a fee type (written by SqlBulkCopy: FeeTypeId, FromDay, ToDay, Fine)
CREATE TABLE IF NOT EXISTS tblFeeFines (FeeTypeId INT NOT NULL, FromDay INT NOT NULL, ToDay INT NOT NULL, Fine INT NOT NULL, PRIMARY KEY (FeeTypeId, FromDay),
  CONSTRAINT fkFeeFineType FOREIGN KEY (FeeTypeId) REFERENCES tblFeeTypes (FeeTypeId) ON DELETE CASCADE) ENGINE=InnoDB;
-- due dates of fee types for a course year and batch (written by SqlBulkCopy: SemesterFeeId, CourseId, YearId, FeeTypeId, DueDate, Batch)
CREATE TABLE IF NOT EXISTS tblSemesterFees (SemesterFeeId INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, YearId INT NOT NULL, FeeTypeId INT NOT NULL,
  DueDate DATE NULL, Batch INT NULL, UNIQUE KEY uqSemesterFee (FeeTypeId, YearId, Batch),
  CONSTRAINT fkSemesterFeeType FOREIGN KEY (FeeTypeId) REFERENCES tblFeeTypes (FeeTypeId) ON DELETE CASCADE) ENGINE=InnoDB;
-- what a student owes: one row a fee head and year. DueDate and Permission (the due date before it was put off) are yyyy-mm-dd text:
-- UpdateStudentFees' given SQL writes dd-MMM-yyyy text into them, which triggers (db/procedures/CAPAdminDAL.sql) turn into yyyy-mm-dd
CREATE TABLE IF NOT EXISTS tblFeesDues (SlNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, RollNo VARCHAR(15) NULL, FeeTypeId INT NULL,
  RevenueId INT NOT NULL, YearId INT NOT NULL DEFAULT 0, Amount DOUBLE NOT NULL DEFAULT 0, ActualAmount DOUBLE NULL, RAmount DOUBLE NOT NULL DEFAULT 0,
  AmountPaid DOUBLE NOT NULL DEFAULT 0, BalanceAmount DOUBLE NOT NULL DEFAULT 0, DueDate VARCHAR(30) NULL, Permission VARCHAR(30) NULL, Remarks VARCHAR(100) NULL,
  IsDetainedYearFee TINYINT(1) NOT NULL DEFAULT 0, AcadamicYear INT NULL, AdjustmentType CHAR(1) NULL, UserId INT NULL,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, UNIQUE KEY uqDue (StudentId, RevenueId, YearId, IsDetainedYearFee),
  CONSTRAINT fkDueStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkDueRevenue FOREIGN KEY (RevenueId) REFERENCES tblRevenueHeads (RevenueId)) ENGINE=InnoDB;
-- written by SqlBulkCopy in UpdateStudentFees (SlNo, AdjustedAmount, DueDatePermission, UpdatedUser, UpdatedDate, AdjustmentType, ConcessionAmount)
CREATE TABLE IF NOT EXISTS tblFeeAdjustmentsHistory (SlNo INT NOT NULL, AdjustedAmount INT NULL, DueDatePermission DATETIME NULL, UpdatedUser INT NULL,
  UpdatedDate DATETIME NULL, AdjustmentType CHAR(1) NULL, ConcessionAmount INT NULL, KEY ixAdjustmentSlNo (SlNo)) ENGINE=InnoDB;
-- dues removed by DeleteStudentFeesDues (SqlBulkCopy: SlNo, StudentId, RollNo, RevenueId, YearId, Amount, Remarks, DeletedBy, DeletedDate, TransactionType)
CREATE TABLE IF NOT EXISTS tblDeletedStudentFees (SlNo INT NOT NULL, StudentId INT NOT NULL, RollNo VARCHAR(15) NULL, RevenueId INT NULL, YearId INT NULL,
  Amount DOUBLE NULL, Remarks VARCHAR(100) NULL, DeletedBy INT NULL, DeletedDate DATETIME NULL, TransactionType CHAR(1) NULL) ENGINE=InnoDB;
-- committed fees to import (SqlBulkCopy: RollNo, RevenueId, YearId, Amount, DueDate, AcadamicYear) and advances (RollNo, Amount)
CREATE TABLE IF NOT EXISTS tblFeesDuesTemp (RollNo VARCHAR(15) NOT NULL, RevenueId INT NOT NULL, YearId INT NOT NULL, Amount DOUBLE NOT NULL, DueDate DATE NULL,
  AcadamicYear INT NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblTempAdvanceFees (RollNo VARCHAR(15) NOT NULL, Amount DOUBLE NOT NULL) ENGINE=InnoDB;
-- fee receipts: one row a receipt, its fee lines in tblFeesPaymentDetails
CREATE TABLE IF NOT EXISTS tblFeesPayments (SlNo INT AUTO_INCREMENT PRIMARY KEY, ReceiptNo VARCHAR(20) NOT NULL, StudentId INT NOT NULL, RollNo VARCHAR(15) NOT NULL,
  DOP DATE NOT NULL, PayMethod CHAR(2) NULL, BankId INT NULL, DDNo VARCHAR(20) NULL, Branch VARCHAR(50) NULL, DDDate DATE NULL, BankName VARCHAR(100) NULL,
  IsCollegeReceipt TINYINT(1) NOT NULL DEFAULT 1, GroupId INT NULL, ReceiptRemarks VARCHAR(200) NULL, UserId INT NULL,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, UNIQUE KEY uqReceiptNo (ReceiptNo), KEY ixPaymentStudent (StudentId),
  CONSTRAINT fkPaymentStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblFeesPaymentDetails (SlNo INT NOT NULL, RevenueId INT NOT NULL, YearId INT NOT NULL DEFAULT 0, DueSlNo INT NULL,
  Amount DOUBLE NOT NULL DEFAULT 0, FineAmount DOUBLE NOT NULL DEFAULT 0, RefundAmount DOUBLE NOT NULL DEFAULT 0, KEY ixPaymentDetail (SlNo),
  CONSTRAINT fkPaymentDetail FOREIGN KEY (SlNo) REFERENCES tblFeesPayments (SlNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- check lists: certificates a student/employee hands in
CREATE TABLE IF NOT EXISTS tblCertificateTypes (ShortName VARCHAR(10) NOT NULL PRIMARY KEY, FullName VARCHAR(50) NOT NULL) ENGINE=InnoDB;
INSERT IGNORE INTO tblCertificateTypes VALUES ('O','Original'),('X','Xerox'),('A','Attested');
-- CType: S student, E employee, B both
CREATE TABLE IF NOT EXISTS tblCertificates (CId INT AUTO_INCREMENT PRIMARY KEY, CName VARCHAR(50) NOT NULL, CType CHAR(1) NOT NULL DEFAULT 'S',
  UNIQUE KEY uqCertificate (CType, CName)) ENGINE=InnoDB;
-- SqlBulkCopy (as the employees' list): StudentId, CId, OriginalZerox (O original, Z xerox), DOS (dd-MMM-yyyy text)
CREATE TABLE IF NOT EXISTS tblCheckList (StudentId INT NOT NULL, CId INT NOT NULL, OriginalZerox CHAR(1) NULL, DOS VARCHAR(11) NULL,
  PRIMARY KEY (StudentId, CId), CONSTRAINT fkCheckListStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkCheckListCertificate FOREIGN KEY (CId) REFERENCES tblCertificates (CId)) ENGINE=InnoDB;
-- originals given back to the student and taken in again (SqlBulkCopy: SerialNo, StudentId, CId, TransactionType R returned / T taken, TransactionDate dd-MMM-yyyy text, Remarks)
CREATE TABLE IF NOT EXISTS tblCheckListOriginalsTransactions (SerialNo INT NOT NULL PRIMARY KEY, StudentId INT NOT NULL, CId INT NOT NULL, TransactionType CHAR(1) NOT NULL,
  TransactionDate VARCHAR(11) NULL, Remarks VARCHAR(100) NULL, CONSTRAINT fkOriginalsStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- SqlBulkCopy from General.EmployeeCheckListSave: EmployeeId, CId, OriginalZerox (O original, Z xerox, S scan), DOS (dd-MMM-yyyy text), FileFullName
CREATE TABLE IF NOT EXISTS tblEmpCheckList (EmployeeId INT NOT NULL, CId INT NOT NULL, OriginalZerox CHAR(1) NULL, DOS VARCHAR(11) NULL, FileFullName VARCHAR(100) NULL,
  PRIMARY KEY (EmployeeId, CId), CONSTRAINT fkEmpCheckListCertificate FOREIGN KEY (CId) REFERENCES tblCertificates (CId)) ENGINE=InnoDB;
-- feedback
CREATE TABLE IF NOT EXISTS tblFeedbackCategories (CategoryId INT AUTO_INCREMENT PRIMARY KEY, CategoryName VARCHAR(50) NOT NULL, UNIQUE KEY uqFeedbackCategory (CategoryName)) ENGINE=InnoDB;
INSERT IGNORE INTO tblFeedbackCategories VALUES (1,'Teaching'),(2,'Activities');
CREATE TABLE IF NOT EXISTS tblFeedbackQuestions (QuestionId INT AUTO_INCREMENT PRIMARY KEY, Question VARCHAR(150) NOT NULL, CategoryId INT NOT NULL,
  ActiveStatus TINYINT(1) NOT NULL DEFAULT 1, UNIQUE KEY uqQuestion (Question),
  CONSTRAINT fkQuestionCategory FOREIGN KEY (CategoryId) REFERENCES tblFeedbackCategories (CategoryId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblGradeList (GradeId INT NOT NULL PRIMARY KEY, GradeDesc VARCHAR(20) NOT NULL, GradePoints INT NOT NULL) ENGINE=InnoDB;
-- the feedback scale the code reads (General.GetGradesTable: Excellent 4, Good 3, Average 2, Poor 1)
INSERT IGNORE INTO tblGradeList VALUES (1,'Excellent',4),(2,'Good',3),(3,'Average',2),(4,'Poor',1);
-- one row a feedback a student posts (SqlBulkCopy: SerialNo, RollNo, EmployeeId, SubjectId, SectionId, TermId, PostedDate)
CREATE TABLE IF NOT EXISTS tblStudentFeedbackMaster (SerialNo INT NOT NULL PRIMARY KEY, RollNo VARCHAR(15) NOT NULL, EmployeeId INT NOT NULL, SubjectId INT NOT NULL,
  SectionId INT NULL, TermId INT NULL, PostedDate DATETIME NULL) ENGINE=InnoDB;
-- its answers (SqlBulkCopy: SerialNo, QuestionId, GradeId)
CREATE TABLE IF NOT EXISTS tblStudentFeedback (SerialNo INT NOT NULL, QuestionId INT NOT NULL, GradeId INT NOT NULL, PRIMARY KEY (SerialNo, QuestionId)) ENGINE=InnoDB;
-- answers on the college's activities (SqlBulkCopy: RollNo, QuestionId, GradeId, TermId, PostedDate)
CREATE TABLE IF NOT EXISTS tblActivityFeedback (RollNo VARCHAR(15) NOT NULL, QuestionId INT NOT NULL, GradeId INT NOT NULL, TermId INT NULL, PostedDate DATETIME NULL) ENGINE=InnoDB;
-- the per-class tables (attendance, marks) made by uspCreateAttendanceTables / uspCreateMarksTables (db/procedures/CAPAdminDAL.sql):
-- TableName is the base name; the tables are <TableName>_AttendancePeriods, _Attendance, _AttendanceHeld, _AttendanceAttend, _Marks, _FinalMarks.
-- uspGetClassTableName gives (and registers) the base name of a class for the current academic year: tblclass<ClassTableId>, never used again;
-- uspDeleteBranch drops a deleted branch's tables.
CREATE TABLE IF NOT EXISTS tblClassTables (ClassTableId INT NOT NULL AUTO_INCREMENT, CourseId INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NOT NULL,
  SectionId INT NOT NULL, AcadamicYear INT NOT NULL, TableName VARCHAR(50) NULL, HasAttendance TINYINT(1) NOT NULL DEFAULT 0, HasMarks TINYINT(1) NOT NULL DEFAULT 0,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, PRIMARY KEY (BranchId, SemesterId, SectionId, AcadamicYear), UNIQUE KEY uqClassTableId (ClassTableId),
  UNIQUE KEY uqClassTableName (TableName)) ENGINE=InnoDB;
-- who teaches a subject to a section (SectionName: the section's id); Sessions and AttendancePermission as the screen sends them
CREATE TABLE IF NOT EXISTS tblFacultyAssignments (SubjectId INT NOT NULL, EmployeeId INT NOT NULL, SectionName INT NOT NULL DEFAULT 1, BranchId INT NOT NULL, SemesterId INT NOT NULL,
  Sessions VARCHAR(10) NULL, AttendancePermission VARCHAR(10) NULL, PRIMARY KEY (SubjectId, EmployeeId, SectionName), KEY ixFacultyClass (BranchId, SemesterId, SectionName),
  KEY ixFacultyEmployee (EmployeeId)) ENGINE=InnoDB;
-- detained students taken back on the rolls (PromoteDetainedStudents)
CREATE TABLE IF NOT EXISTS tblRejoinedStudents (SerialNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, RollNo VARCHAR(15) NOT NULL, DetainedSemesterId INT NULL,
  JoinedSemesterId INT NOT NULL, JoinDate DATE NULL, UserId INT NULL, CONSTRAINT fkRejoinedStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- staff records, allowances and deductions, library books, issues, journals
CREATE TABLE IF NOT EXISTS tblDesignations (
  DesignationId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Designation VARCHAR(50) NOT NULL,
  DesignationType CHAR(1) NOT NULL DEFAULT 'T',
  Hierarchy INT NULL,
  SpanControl CHAR(1) NULL,
  UNIQUE KEY uqDesignation (Designation)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployees (
  EmployeeId INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  EmployeeCode VARCHAR(20) NOT NULL,
  EmployeeName VARCHAR(100) NOT NULL,
  ShortName VARCHAR(4) NULL,
  EmployeeType CHAR(1) NOT NULL DEFAULT 'T',
  DesignationId INT NULL,
  DepartmentId INT NULL,
  Gender CHAR(1) NULL,
  DOB DATE NULL,
  DOJ DATE NULL,
  CorrespondenceAddress VARCHAR(200) NULL,
  Photo VARCHAR(10) NULL,
  LandLinePhone VARCHAR(20) NULL,
  CellPhone VARCHAR(15) NULL,
  Email VARCHAR(75) NULL,
  Certificates VARCHAR(100) NULL,
  DeviceId VARCHAR(10) NULL,
  MartialStatus VARCHAR(1) NULL,
  DOM DATE NULL,
  BankName VARCHAR(50) NULL,
  BankAcNo VARCHAR(50) NULL,
  PFNo VARCHAR(50) NULL,
  PanNo VARCHAR(50) NULL,
  AdharCardNo VARCHAR(20) NULL,
  IFSCCode VARCHAR(20) NULL,
  RTGSNo VARCHAR(20) NULL,
  ShiftId INT NULL,
  Religion VARCHAR(10) NULL,
  Category INT NULL,
  Appointment CHAR(2) NULL,
  AppointmentType VARCHAR(10) NULL,
  FacultyType VARCHAR(10) NULL,
  PayScale VARCHAR(20) NULL,
  SalaryMode VARCHAR(20) NULL,
  BloodGroup VARCHAR(5) NULL,
  EmergencyContactNo VARCHAR(30) NULL,
  CasteId INT NULL,
  Status CHAR(1) NOT NULL DEFAULT 'P',
  ResignDate DATE NULL,
  UNIQUE KEY uqEmployeeCode (EmployeeCode),
  KEY ixEmpDept (DepartmentId),
  CONSTRAINT fkEmpDesignation FOREIGN KEY (DesignationId) REFERENCES tblDesignations (DesignationId),
  CONSTRAINT fkEmpDepartment FOREIGN KEY (DepartmentId) REFERENCES tblDepartments (DepartmentId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeesQualifications (
  EmployeeId INT NOT NULL PRIMARY KEY,
  DegreeQual VARCHAR(10) NULL, Branch VARCHAR(25) NULL, DegreeYOP INT NULL, DegreePercent DECIMAL(6,2) NULL, DegreeRemarks VARCHAR(100) NULL,
  SSCBoard VARCHAR(50) NULL, SSCYOP INT NULL, SSCPercent DECIMAL(6,2) NULL,
  InterBoard VARCHAR(50) NULL, InterYOP INT NULL, InterPercent DECIMAL(6,2) NULL,
  CONSTRAINT fkEmpQualEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeesPGQualifications (
  EmployeeId INT NOT NULL, Qualification VARCHAR(20) NOT NULL, Specialization VARCHAR(50) NULL, University VARCHAR(100) NULL, YOP INT NULL, Percentage DECIMAL(6,2) NULL, Remarks VARCHAR(100) NULL,
  KEY ixPGQualEmp (EmployeeId),
  CONSTRAINT fkPGQualEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeesOtherQualifications (
  EmployeeId INT NOT NULL, Qualification VARCHAR(50) NOT NULL, Institution VARCHAR(100) NULL, YOP INT NULL, Remarks VARCHAR(100) NULL,
  KEY ixOthQualEmp (EmployeeId),
  CONSTRAINT fkOthQualEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeesExperience (
  EmployeeId INT NOT NULL, SerialNo INT NOT NULL, Organization VARCHAR(100) NULL, Designation VARCHAR(50) NULL,
  PeriodFrom DATE NULL, PeriodTo DATE NULL, TeachingExperience VARCHAR(20) NULL, ResearchExperience VARCHAR(20) NULL, IndustryExperience VARCHAR(20) NULL, Remarks VARCHAR(100) NULL,
  PRIMARY KEY (EmployeeId, SerialNo),
  CONSTRAINT fkExpEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeesFamilyDetails (
  EmployeeId INT NOT NULL, SerialNo INT NOT NULL, MemberName VARCHAR(100) NOT NULL, Relation VARCHAR(20) NULL, DOB DATE NULL, Occupation VARCHAR(50) NULL, Phone VARCHAR(20) NULL,
  PRIMARY KEY (EmployeeId, SerialNo),
  CONSTRAINT fkFamEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeeAssignedCourses (
  SerialNo INT NOT NULL PRIMARY KEY, EmployeeId INT NOT NULL, CourseId INT NOT NULL, BranchId INT NULL, SemesterId INT NULL,
  KEY ixAssCrsEmp (EmployeeId), CONSTRAINT fkAssCrsEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDeductionHeads (
  DeductionId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, DeductionHead VARCHAR(50) NOT NULL, IsAmtOrPercent CHAR(1) NOT NULL DEFAULT 'A', UNIQUE KEY uqDeductionHead (DeductionHead)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSalaryDeductions (
  EmployeeId INT NOT NULL, DeductionId INT NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (EmployeeId, DeductionId),
  CONSTRAINT fkSalDedEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkSalDedHead FOREIGN KEY (DeductionId) REFERENCES tblDeductionHeads (DeductionId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblAllowances (
  AllowanceId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, AllowanceName VARCHAR(50) NOT NULL, UNIQUE KEY uqAllowanceName (AllowanceName)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblOtherAllowanceDetails (
  EmployeeId INT NOT NULL, AllowanceId INT NOT NULL, MonthName VARCHAR(5) NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (EmployeeId, AllowanceId, MonthName),
  CONSTRAINT fkOthAllEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkOthAllHead FOREIGN KEY (AllowanceId) REFERENCES tblAllowances (AllowanceId)
) ENGINE=InnoDB;
-- pay heads of a designation with their monthly amounts (SqlBulkCopy in InsertUpdateSalaryHeads: SalaryHeadId, SalaryHead, Amount, DesignationId)
CREATE TABLE IF NOT EXISTS tblSalaryHeads (
  SalaryHeadId INT NOT NULL PRIMARY KEY, SalaryHead VARCHAR(50) NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0, DesignationId INT NOT NULL,
  UNIQUE KEY uqSalaryHead (DesignationId, SalaryHead), CONSTRAINT fkSalaryHeadDesig FOREIGN KEY (DesignationId) REFERENCES tblDesignations (DesignationId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLoans (
  LoanId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, LoanAmount INT NOT NULL, InterestRate DECIMAL(6,2) NOT NULL DEFAULT 0,
  LoanDate DATE NULL, LoanPurpose VARCHAR(50) NULL, EMI INT NOT NULL DEFAULT 0, RecoveryFrom VARCHAR(5) NULL, NoOfEMIs INT NOT NULL DEFAULT 0,
  KEY ixLoanEmp (EmployeeId), CONSTRAINT fkLoanEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLeaveRules (
  LeaveId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, DesigId INT NULL, DesigType CHAR(1) NOT NULL,
  CasualLeaves INT NOT NULL DEFAULT 0, EarnedLeaves INT NOT NULL DEFAULT 0, MedicalLeaves INT NOT NULL DEFAULT 0, Permissions INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqLeaveRule (DesigType, DesigId),
  CONSTRAINT fkLeaveRuleDesig FOREIGN KEY (DesigId) REFERENCES tblDesignations (DesignationId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeeLeaves (
  LeaveId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, LeaveType CHAR(1) NOT NULL,
  LeaveFrom DATE NULL, LeaveTo DATE NULL, PermissionDate DATE NULL, PermissionTime INT NULL, HalfDayOn VARCHAR(11) NULL, AppliedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ixEmpLeaveEmp (EmployeeId), CONSTRAINT fkEmpLeaveEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblCompensationLeaves (
  EmployeeId INT NOT NULL, WorkedOn DATE NOT NULL, AvailedOn DATE NULL,
  PRIMARY KEY (EmployeeId, WorkedOn), CONSTRAINT fkCompLeaveEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblMessages (
  MessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, Subject VARCHAR(50) NOT NULL, MessageDesc VARCHAR(1000) NULL,
  MessageDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CONSTRAINT fkMsgEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblMessageRecipients (
  MessageId INT NOT NULL, EmployeeId INT NOT NULL, IsRead TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (MessageId, EmployeeId), KEY ixMsgRcpEmp (EmployeeId),
  CONSTRAINT fkMsgRcpMsg FOREIGN KEY (MessageId) REFERENCES tblMessages (MessageId) ON DELETE CASCADE,
  CONSTRAINT fkMsgRcpEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)
) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblParentsCorrespondence (
  CorrespondenceId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, CorrespondenceType CHAR(1) NOT NULL, Subject VARCHAR(50) NULL,
  Content VARCHAR(200) NULL, CourseId INT NULL, BranchId INT NULL, SemesterId INT NULL, ReceiptentType VARCHAR(10) NULL,
  SentOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, KEY ixParCorStu (StudentId)
) ENGINE=InnoDB;
-- staff log-ins to the site (to be written when a log-in succeeds); read by uspGetLoginTimes
CREATE TABLE IF NOT EXISTS tblLoginTimes (LoginId INT AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, LoginTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  LogoutTime DATETIME NULL, KEY ixLoginTimesEmp (EmployeeId, LoginTime), CONSTRAINT fkLoginTimesEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS Checkinout (
  USERID INT NOT NULL, CHECKTIME DATETIME NOT NULL, CHECKTYPE CHAR(1) NOT NULL DEFAULT 'I', VERIFYCODE INT NULL, SENSORID VARCHAR(5) NULL,
  PRIMARY KEY (USERID, CHECKTIME)
) ENGINE=InnoDB;
-- project reports kept in the library (ProjectType I in-house / O outside, by Place)
CREATE TABLE IF NOT EXISTS tblLibraryProjects (
  SlNo INT NOT NULL AUTO_INCREMENT PRIMARY KEY, TeamSize INT NULL, CourseId INT NOT NULL, BranchId INT NULL, Year INT NULL,
  Title VARCHAR(100) NOT NULL, ProjectGuide VARCHAR(80) NULL, StudentNames VARCHAR(500) NULL, Place VARCHAR(100) NULL,
  UNIQUE KEY uqLibProject (CourseId, BranchId, Year, Title)
) ENGINE=InnoDB;
-- library: books, copies (accession numbers), issues, returns, fines
CREATE TABLE IF NOT EXISTS tblLibrarySubjects (SubjectId INT AUTO_INCREMENT PRIMARY KEY, SubjectName VARCHAR(50) NOT NULL, CallNo VARCHAR(10) NULL,
  UNIQUE KEY uqLibSubjectName (SubjectName)) ENGINE=InnoDB;
-- SupplierFor B books, J journals; MagazineType for journal suppliers
CREATE TABLE IF NOT EXISTS tblBooksSuppliers (SupplierId INT AUTO_INCREMENT PRIMARY KEY, SupplierName VARCHAR(100) NOT NULL, Address VARCHAR(100) NULL, Phone VARCHAR(15) NULL,
  EmailId VARCHAR(75) NULL, ContactPerson VARCHAR(50) NULL, SupplierFor CHAR(1) NOT NULL DEFAULT 'B', MagazineType CHAR(1) NULL, UNIQUE KEY uqBooksSupplier (SupplierName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryBookTitles (TitleId INT AUTO_INCREMENT PRIMARY KEY, Title VARCHAR(150) NOT NULL, CallNo VARCHAR(20) NULL, SubjectId INT NULL,
  StrDeptIds VARCHAR(50) NULL, UNIQUE KEY uqBookTitle (Title), CONSTRAINT fkBookTitleSubject FOREIGN KEY (SubjectId) REFERENCES tblLibrarySubjects (SubjectId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryBookAuthor (AuthorId INT AUTO_INCREMENT PRIMARY KEY, AuthorName VARCHAR(75) NOT NULL, UNIQUE KEY uqBookAuthor (AuthorName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblPublisherPlaces (PlaceId INT AUTO_INCREMENT PRIMARY KEY, PlaceName VARCHAR(50) NOT NULL, UNIQUE KEY uqPublisherPlace (PlaceName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryBookPublisher (PublisherId INT AUTO_INCREMENT PRIMARY KEY, PublisherName VARCHAR(100) NOT NULL, PlaceId INT NULL,
  UNIQUE KEY uqBookPublisher (PublisherName)) ENGINE=InnoDB;
-- one row a title bought (edition, invoice); its copies in tblLibraryAccNumbers. Category: GN general, BB book bank, SW student welfare
CREATE TABLE IF NOT EXISTS tblLibraryBooks (SlNo INT AUTO_INCREMENT PRIMARY KEY, ClassNo VARCHAR(20) NULL, TitleId INT NOT NULL, AuthorId INT NULL, Publisher INT NULL,
  Edition VARCHAR(20) NULL, Volume VARCHAR(20) NULL, Year INT NULL, SupplierId INT NULL, ISBN VARCHAR(20) NULL, Cost VARCHAR(30) NULL, RackNo VARCHAR(10) NULL,
  SubRackNo VARCHAR(10) NULL, Category CHAR(2) NULL, Type CHAR(1) NULL, Remarks VARCHAR(400) NULL, DepartmentId INT NULL, InvoiceNo VARCHAR(20) NULL,
  InvoiceDate DATE NULL, NoOfPages VARCHAR(20) NULL, Discount DOUBLE NULL, SizeAndBindingType VARCHAR(10) NULL, Language INT NULL, SubjectId INT NULL,
  BookType CHAR(2) NULL, CourseId INT NULL, EncloseType CHAR(2) NULL, NoOfEncloseItems INT NULL, Currency VARCHAR(5) NULL, CallNo VARCHAR(20) NULL,
  StrAuthorIds VARCHAR(50) NULL, StrAuthorNames VARCHAR(500) NULL, StrDeptIds VARCHAR(100) NULL, PlaceId INT NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ixLibBookTitle (TitleId),
  CONSTRAINT fkLibBookTitle FOREIGN KEY (TitleId) REFERENCES tblLibraryBookTitles (TitleId),
  CONSTRAINT fkLibBookAuthor FOREIGN KEY (AuthorId) REFERENCES tblLibraryBookAuthor (AuthorId),
  CONSTRAINT fkLibBookPublisher FOREIGN KEY (Publisher) REFERENCES tblLibraryBookPublisher (PublisherId),
  CONSTRAINT fkLibBookSupplier FOREIGN KEY (SupplierId) REFERENCES tblBooksSuppliers (SupplierId)) ENGINE=InnoDB;
-- a copy. BookType I issue / R reference; BookStatus A available, B binding, M missing, L lost, W withdrawn; IssueStatus Y out / N in
CREATE TABLE IF NOT EXISTS tblLibraryAccNumbers (AccNo VARCHAR(10) NOT NULL PRIMARY KEY, SlNo INT NOT NULL, Prefix VARCHAR(4) NOT NULL DEFAULT '', AccNumber INT NOT NULL,
  BookType CHAR(1) NOT NULL DEFAULT 'I', BookStatus CHAR(1) NOT NULL DEFAULT 'A', IssueStatus CHAR(1) NOT NULL DEFAULT 'N', CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ixAccNoBook (SlNo), KEY ixAccNoNumber (Prefix, AccNumber),
  CONSTRAINT fkAccNoBook FOREIGN KEY (SlNo) REFERENCES tblLibraryBooks (SlNo)) ENGINE=InnoDB;
-- lending: Status I out, R returned, L lost; Category G general, B book bank, W welfare; IssueType I issue / R reference (overnight)
CREATE TABLE IF NOT EXISTS tblLibraryIssues (IssueId INT AUTO_INCREMENT PRIMARY KEY, AccNo VARCHAR(10) NOT NULL, StudentId INT NULL, EmployeeId INT NULL,
  Category CHAR(1) NOT NULL DEFAULT 'G', IssueType CHAR(1) NOT NULL DEFAULT 'I', DOI DATE NOT NULL, DueDate DATE NOT NULL, IssuedBy INT NULL,
  Status CHAR(1) NOT NULL DEFAULT 'I', Renewals INT NOT NULL DEFAULT 0, KEY ixIssueAccNo (AccNo, Status), KEY ixIssueStudent (StudentId), KEY ixIssueEmployee (EmployeeId),
  CONSTRAINT fkIssueAccNo FOREIGN KEY (AccNo) REFERENCES tblLibraryAccNumbers (AccNo),
  CONSTRAINT fkIssueStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId),
  CONSTRAINT fkIssueEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryReturns (ReturnId INT AUTO_INCREMENT PRIMARY KEY, IssueId INT NULL, AccNo VARCHAR(10) NOT NULL, StudentId INT NULL, EmployeeId INT NULL,
  DOI DATE NULL, DOR DATE NOT NULL, FineAmount DECIMAL(18,2) NOT NULL DEFAULT 0, PaidAmount DECIMAL(18,2) NOT NULL DEFAULT 0, FinePayable DECIMAL(18,2) NULL, UserId INT NULL,
  KEY ixReturnStudent (StudentId), KEY ixReturnIssue (IssueId), CONSTRAINT fkReturnIssue FOREIGN KEY (IssueId) REFERENCES tblLibraryIssues (IssueId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryRenewals (RenewalId INT AUTO_INCREMENT PRIMARY KEY, IssueId INT NOT NULL, RenewalDate DATE NOT NULL, OldDueDate DATE NULL,
  FineAmount DECIMAL(18,2) NOT NULL DEFAULT 0, FinePaid DECIMAL(18,2) NOT NULL DEFAULT 0, UserId INT NULL,
  CONSTRAINT fkRenewalIssue FOREIGN KEY (IssueId) REFERENCES tblLibraryIssues (IssueId)) ENGINE=InnoDB;
-- fine receipts
CREATE TABLE IF NOT EXISTS tblLibraryFinePayments (SerialNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, DOP DATE NOT NULL, Amount DECIMAL(18,2) NOT NULL,
  Remarks VARCHAR(100) NULL, UserId INT NULL, KEY ixFinePayStudent (StudentId), CONSTRAINT fkFinePayStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLostBooks (LostId INT AUTO_INCREMENT PRIMARY KEY, IssueId INT NULL, AccNo VARCHAR(10) NOT NULL, StudentId INT NULL, EmployeeId INT NULL,
  ReplacementStatus TINYINT(1) NOT NULL DEFAULT 0, FineAmount DECIMAL(18,2) NOT NULL DEFAULT 0, ReplacementCharges DECIMAL(18,2) NOT NULL DEFAULT 0,
  AmountPaid DECIMAL(18,2) NOT NULL DEFAULT 0, LostDate DATE NOT NULL, CONSTRAINT fkLostAccNo FOREIGN KEY (AccNo) REFERENCES tblLibraryAccNumbers (AccNo)) ENGINE=InnoDB;
-- given SQL inserts positionally: StudentId, NoOfBooks, StudentOrStaff
CREATE TABLE IF NOT EXISTS tblExtraIssueBooks (StudentId INT NOT NULL PRIMARY KEY, NoOfBooks INT NOT NULL, StudentOrStaff CHAR(1) NOT NULL DEFAULT 'S') ENGINE=InnoDB;
-- tickets per course (students) or designation (staff); 0 = not that kind
CREATE TABLE IF NOT EXISTS tblLibraryRules (SerialNo INT AUTO_INCREMENT PRIMARY KEY, IssueBooks INT NOT NULL DEFAULT 0, RefBooks INT NOT NULL DEFAULT 0, BBBooks INT NOT NULL DEFAULT 0,
  CourseId INT NOT NULL DEFAULT 0, DesignationId INT NOT NULL DEFAULT 0, WelfareIssueTickets INT NOT NULL DEFAULT 0, UNIQUE KEY uqLibraryRule (CourseId, DesignationId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryFineSettings (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, NoOfRenewals INT NOT NULL DEFAULT 2, LendingPeriod INT NOT NULL DEFAULT 14,
  FinePeriod1 INT NOT NULL DEFAULT 7, Period1Fine INT NOT NULL DEFAULT 1, FinePeriod2 INT NOT NULL DEFAULT 14, Period2Fine INT NOT NULL DEFAULT 2, Period3Fine INT NOT NULL DEFAULT 5,
  ReplacementCharges INT NOT NULL DEFAULT 0, BBLendingPeriod INT NOT NULL DEFAULT 180, BBFine INT NOT NULL DEFAULT 1, SWLendingPeriod INT NOT NULL DEFAULT 180,
  SWFine INT NOT NULL DEFAULT 1, TSLPeriod INT NOT NULL DEFAULT 30, NTSLPeriod INT NOT NULL DEFAULT 30, ExcludeSundays TINYINT(1) NOT NULL DEFAULT 0) ENGINE=InnoDB;
INSERT IGNORE INTO tblLibraryFineSettings (Id) VALUES (1);
-- issues to departments (SqlBulkCopy: IssueId, AccNo)
CREATE TABLE IF NOT EXISTS tblLibraryDeptIssues (IssueId INT AUTO_INCREMENT PRIMARY KEY, DepartmentId INT NOT NULL, DOI DATE NOT NULL,
  CONSTRAINT fkDeptIssueDept FOREIGN KEY (DepartmentId) REFERENCES tblDepartments (DepartmentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryDeptIssueDetails (IssueId INT NOT NULL, AccNo VARCHAR(10) NOT NULL, PRIMARY KEY (AccNo), KEY ixDeptIssueDet (IssueId),
  CONSTRAINT fkDeptIssueDetIssue FOREIGN KEY (IssueId) REFERENCES tblLibraryDeptIssues (IssueId),
  CONSTRAINT fkDeptIssueDetAccNo FOREIGN KEY (AccNo) REFERENCES tblLibraryAccNumbers (AccNo)) ENGINE=InnoDB;
-- journals
CREATE TABLE IF NOT EXISTS tblJournalPeriodicities (PeriodicityId INT NOT NULL PRIMARY KEY, Periodicity VARCHAR(20) NOT NULL, IssuesPerYear INT NOT NULL) ENGINE=InnoDB;
INSERT IGNORE INTO tblJournalPeriodicities VALUES (1,'Daily',365),(2,'Weekly',52),(3,'Fortnightly',26),(4,'Monthly',12),(5,'Bi-Monthly',6),(6,'Quarterly',4),(7,'Half-Yearly',2),(8,'Yearly',1);
-- BookOrJournal B / J
CREATE TABLE IF NOT EXISTS tblEntryTypes (EntryType CHAR(2) NOT NULL PRIMARY KEY, EntryTypeName VARCHAR(30) NOT NULL, BookOrJournal CHAR(1) NOT NULL) ENGINE=InnoDB;
INSERT IGNORE INTO tblEntryTypes VALUES ('BK','Book','B'),('CD','CD / DVD','B'),('PR','Project Report','B'),('JL','Journal','J'),('MG','Magazine','J'),('NP','News Paper','J');
CREATE TABLE IF NOT EXISTS tblJournalTitles (TitleId INT AUTO_INCREMENT PRIMARY KEY, Title VARCHAR(100) NOT NULL, UNIQUE KEY uqJournalTitle (Title)) ENGINE=InnoDB;
-- GenOrTech G/T (journal type), IndOrForeign N national / I international (coverage)
CREATE TABLE IF NOT EXISTS tblJournalSubscriptions (SerialNo INT AUTO_INCREMENT PRIMARY KEY, TitleId INT NOT NULL, Periodicity INT NOT NULL, FromPeriod DATE NOT NULL,
  ToPeriod DATE NOT NULL, SupplierId INT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0, EntryType CHAR(2) NULL, SubNo VARCHAR(15) NULL, PublisherId INT NULL,
  GenOrTech CHAR(1) NULL, IndOrForeign CHAR(1) NULL, ChequeNo VARCHAR(20) NULL, ChequeDate DATE NULL, DepartmentId INT NULL, Currency VARCHAR(5) NULL,
  PayMode CHAR(1) NULL, InFavourOf VARCHAR(200) NULL, MailingAddress VARCHAR(200) NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CONSTRAINT fkSubTitle FOREIGN KEY (TitleId) REFERENCES tblJournalTitles (TitleId),
  CONSTRAINT fkSubPeriodicity FOREIGN KEY (Periodicity) REFERENCES tblJournalPeriodicities (PeriodicityId),
  CONSTRAINT fkSubSupplier FOREIGN KEY (SupplierId) REFERENCES tblBooksSuppliers (SupplierId),
  CONSTRAINT fkSubPublisher FOREIGN KEY (PublisherId) REFERENCES tblLibraryBookPublisher (PublisherId)) ENGINE=InnoDB;
-- journal issues received
CREATE TABLE IF NOT EXISTS tblJournals (SlNo INT AUTO_INCREMENT PRIMARY KEY, SubRefNo INT NULL, JournalId INT NOT NULL, DepartmentId INT NULL, EntryType CHAR(2) NULL,
  Coverage CHAR(1) NULL, NoOfCopies INT NOT NULL DEFAULT 1, Publisher INT NULL, Supplier INT NULL, Periodicity INT NULL, JournalDate DATE NULL, Volume VARCHAR(10) NULL,
  SerialNo VARCHAR(10) NULL, ReceivedBy VARCHAR(50) NULL, ReceivedDate DATE NULL, Cost DECIMAL(18,2) NULL, Accessories CHAR(2) NULL, NoOfAccessories INT NULL,
  Currency VARCHAR(5) NULL, CONSTRAINT fkJournalTitle FOREIGN KEY (JournalId) REFERENCES tblJournalTitles (TitleId),
  CONSTRAINT fkJournalSub FOREIGN KEY (SubRefNo) REFERENCES tblJournalSubscriptions (SerialNo)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblBackVolumes (SerialNo INT AUTO_INCREMENT PRIMARY KEY, VolumeNo VARCHAR(10) NOT NULL, TitleId INT NOT NULL, SubjectId INT NULL, AccNo VARCHAR(10) NOT NULL,
  JPeriod DATE NULL, JPeriod1 DATE NULL, FromIssue INT NULL, ToIssue INT NULL, Coverage CHAR(1) NULL, VolType CHAR(1) NULL, UNIQUE KEY uqBackVolumeAccNo (AccNo),
  CONSTRAINT fkBackVolTitle FOREIGN KEY (TitleId) REFERENCES tblJournalTitles (TitleId)) ENGINE=InnoDB;
-- purchase: requisitions, orders, receipts
CREATE TABLE IF NOT EXISTS tblLibraryRequisitions (SerialNo INT AUTO_INCREMENT PRIMARY KEY, DeptId INT NOT NULL, EmployeeId INT NULL, ReqDate DATE NOT NULL,
  Status CHAR(1) NOT NULL DEFAULT 'P') ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryRequisitionDetails (DetailId INT AUTO_INCREMENT PRIMARY KEY, SerialNo INT NOT NULL, Title VARCHAR(150) NOT NULL, Author VARCHAR(100) NULL,
  Publisher VARCHAR(100) NULL, Edition VARCHAR(20) NULL, NoOfCopies INT NOT NULL DEFAULT 1,
  CONSTRAINT fkReqDetReq FOREIGN KEY (SerialNo) REFERENCES tblLibraryRequisitions (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryPO (POId INT AUTO_INCREMENT PRIMARY KEY, PONumber VARCHAR(20) NOT NULL, PODate DATE NOT NULL, Remarks VARCHAR(200) NULL,
  SupplierId INT NULL, SubjectId INT NULL, RequisitionId INT NULL, UNIQUE KEY uqPONumber (PONumber),
  CONSTRAINT fkLibPOSupplier FOREIGN KEY (SupplierId) REFERENCES tblBooksSuppliers (SupplierId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryPODetails (PODetailId INT AUTO_INCREMENT PRIMARY KEY, POId INT NOT NULL, Title VARCHAR(150) NOT NULL, Author VARCHAR(100) NULL,
  Publisher VARCHAR(100) NULL, Edition VARCHAR(20) NULL, Quantity INT NOT NULL DEFAULT 1, Cost DECIMAL(18,2) NOT NULL DEFAULT 0,
  CONSTRAINT fkLibPODetPO FOREIGN KEY (POId) REFERENCES tblLibraryPO (POId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryReceipts (ReceiptId INT AUTO_INCREMENT PRIMARY KEY, POId INT NOT NULL, ReceiptDate DATE NOT NULL, BillNo VARCHAR(10) NULL,
  Amount INT NULL, MisCharges INT NULL, CONSTRAINT fkLibRcptPO FOREIGN KEY (POId) REFERENCES tblLibraryPO (POId)) ENGINE=InnoDB;
-- SqlBulkCopy: ReceiptId, PODetailId, Quantity, Cost
CREATE TABLE IF NOT EXISTS tblLibraryReceiptDetails (ReceiptId INT NOT NULL, PODetailId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, Cost DECIMAL(18,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (ReceiptId, PODetailId), CONSTRAINT fkLibRcptDetRcpt FOREIGN KEY (ReceiptId) REFERENCES tblLibraryReceipts (ReceiptId),
  CONSTRAINT fkLibRcptDetPO FOREIGN KEY (PODetailId) REFERENCES tblLibraryPODetails (PODetailId)) ENGINE=InnoDB;
-- budgets and expenses: DeptType G general / D department, Coverage N national / I international
CREATE TABLE IF NOT EXISTS tblLibraryBudgets (SerialNo INT AUTO_INCREMENT PRIMARY KEY, BAmount DECIMAL(18,2) NOT NULL, DOB DATE NOT NULL, DeptId INT NOT NULL DEFAULT 0,
  DeptType CHAR(1) NULL, Coverage CHAR(1) NULL, Remarks VARCHAR(100) NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryExpenditure (SerialNo INT AUTO_INCREMENT PRIMARY KEY, ExpAmount DECIMAL(18,2) NOT NULL, DOE DATE NOT NULL, Remarks VARCHAR(100) NULL,
  DeptId INT NOT NULL DEFAULT 0, DeptType CHAR(1) NULL, Coverage CHAR(1) NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLibraryEquipment (EquipId INT AUTO_INCREMENT PRIMARY KEY, EquipDesc VARCHAR(100) NOT NULL, EquipSpec VARCHAR(50) NULL, Supplier VARCHAR(50) NULL,
  SupplierNo VARCHAR(20) NULL, DeptInvNo VARCHAR(20) NULL, InUse TINYINT(1) NOT NULL DEFAULT 1, InstallDate DATE NULL, Remarks VARCHAR(200) NULL,
  UNIQUE KEY uqLibEquipInv (DeptInvNo)) ENGINE=InnoDB;
-- projects, circulars, accounts transactions, feedback settings, news, SMTP, sections, agents
-- mail server settings a module sends from (Module A admin, ...); SMTPPassword as the page stores it (encrypted)
CREATE TABLE IF NOT EXISTS tblSMTPDetails (Module CHAR(1) NOT NULL PRIMARY KEY, SMTPAddress VARCHAR(75) NOT NULL, SMTPUserId VARCHAR(100) NOT NULL, SMTPPassword VARCHAR(100) NULL) ENGINE=InnoDB;
-- academic projects of a class (ProjectType I in-house / O outside), their students and the guide's reviews
CREATE TABLE IF NOT EXISTS tblProjects (ProjectId INT AUTO_INCREMENT PRIMARY KEY, ProjectName VARCHAR(100) NOT NULL, CourseId INT NOT NULL, BranchId INT NOT NULL,
  SemesterId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1, GuideId INT NOT NULL, Batch INT NULL, SubmitInLibrary TINYINT(1) NOT NULL DEFAULT 0,
  ProjectType CHAR(1) NOT NULL DEFAULT 'I', AccNo VARCHAR(20) NULL, ReportFileExtension VARCHAR(5) NULL, AbstractFileExtension VARCHAR(5) NULL,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, UNIQUE KEY uqProject (BranchId, SemesterId, SectionId, ProjectName),
  CONSTRAINT fkProjectBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId),
  CONSTRAINT fkProjectGuide FOREIGN KEY (GuideId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- SqlBulkCopy: ProjectId, StudentId
CREATE TABLE IF NOT EXISTS tblProjectDetails (ProjectId INT NOT NULL, StudentId INT NOT NULL, PRIMARY KEY (ProjectId, StudentId),
  CONSTRAINT fkProjDetProject FOREIGN KEY (ProjectId) REFERENCES tblProjects (ProjectId) ON DELETE CASCADE,
  CONSTRAINT fkProjDetStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblProjectReviews (ReviewId INT AUTO_INCREMENT PRIMARY KEY, ProjectId INT NOT NULL, GuideId INT NOT NULL, DOR DATE NOT NULL,
  PercComplete INT NOT NULL DEFAULT 0, Remarks VARCHAR(200) NULL, UNIQUE KEY uqProjectReview (ProjectId, DOR),
  CONSTRAINT fkReviewProject FOREIGN KEY (ProjectId) REFERENCES tblProjects (ProjectId),
  CONSTRAINT fkReviewGuide FOREIGN KEY (GuideId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- a student's achievements and paper presentations (SemesterId: the semester he was in)
CREATE TABLE IF NOT EXISTS tblStudentAchievements (SerialNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, SemesterId INT NULL, DOA DATE NOT NULL,
  Remarks VARCHAR(200) NOT NULL, CONSTRAINT fkAchieveStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStudentPresentations (PPId INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, SemesterId INT NULL, PresentationDate DATE NOT NULL,
  Remarks VARCHAR(200) NOT NULL, CONSTRAINT fkPresentStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- staff shifts: a row a shift and week day (DayId 0 Sunday .. 6 Saturday); times as "09:00 AM"; LateInAllowance minutes, Duration hours
-- SqlBulkCopy: ShiftId, DayId, OnDutyTime, OffDutyTime, LateInAllowance, Duration
CREATE TABLE IF NOT EXISTS tblStaffWorkingHours (ShiftId INT NOT NULL, DayId INT NOT NULL, OnDutyTime VARCHAR(10) NOT NULL, OffDutyTime VARCHAR(10) NOT NULL,
  LateInAllowance INT NOT NULL DEFAULT 0, Duration INT NOT NULL DEFAULT 0, PRIMARY KEY (ShiftId, DayId)) ENGINE=InnoDB;
-- SMS groups (ParentId NULL) and their members (ParentId the group)
CREATE TABLE IF NOT EXISTS tblGroupMembers (GroupId INT AUTO_INCREMENT PRIMARY KEY, GroupName VARCHAR(50) NOT NULL, ParentId INT NULL, Mobile VARCHAR(15) NULL,
  CONSTRAINT fkGroupMemberParent FOREIGN KEY (ParentId) REFERENCES tblGroupMembers (GroupId)) ENGINE=InnoDB;
-- circulars: CircularType S to students (CircularTo: branch ids, empty for all) / E to staff (CircularTo: department ids, empty for all;
-- EmployeeType T/N, NULL for all); CircularFrom: who issues it (P principal, D department, ...); FileExtension of the attached file
CREATE TABLE IF NOT EXISTS tblCirculars (SerialNo INT AUTO_INCREMENT PRIMARY KEY, Subject VARCHAR(100) NOT NULL, Description VARCHAR(500) NULL,
  CircularDate DATE NOT NULL, CircularFrom CHAR(1) NULL, CircularTo VARCHAR(100) NULL, CircularType CHAR(1) NOT NULL DEFAULT 'S', DepartmentId INT NULL,
  FileExtension VARCHAR(10) NULL, EmployeeType CHAR(1) NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP) ENGINE=InnoDB;
-- the staff a circular goes to, and whether each has read it
CREATE TABLE IF NOT EXISTS tblCircularDetails (SerialNo INT NOT NULL, EmployeeId INT NOT NULL, ReadStatus TINYINT(1) NOT NULL DEFAULT 0, PRIMARY KEY (SerialNo, EmployeeId),
  CONSTRAINT fkCircularDetail FOREIGN KEY (SerialNo) REFERENCES tblCirculars (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- letters to parents (SendMode P post / E mail / S SMS) and the students each went to (SqlBulkCopy: SerialNo, StudentId), with the parent's response
CREATE TABLE IF NOT EXISTS tblParentsLetters (SerialNo INT AUTO_INCREMENT PRIMARY KEY, SendMode CHAR(1) NOT NULL, Subject VARCHAR(100) NOT NULL, Content VARCHAR(200) NULL,
  SendDate DATETIME NOT NULL, RefNo VARCHAR(10) NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblParentsCorrespondenceStudents (SerialNo INT NOT NULL, StudentId INT NOT NULL, ParentResponse VARCHAR(200) NULL, Remarks VARCHAR(200) NULL,
  PRIMARY KEY (SerialNo, StudentId), CONSTRAINT fkParLetter FOREIGN KEY (SerialNo) REFERENCES tblParentsLetters (SerialNo) ON DELETE CASCADE,
  CONSTRAINT fkParLetterStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId)) ENGINE=InnoDB;
-- when students may post feedback: a window a branch, semester and term (SqlBulkCopy: BranchId, SemesterId, Term, FromDate, ToDate);
-- the dates as the given SQL writes them (text): read through fnToDate
CREATE TABLE IF NOT EXISTS tblFeedbackSettings (BranchId INT NOT NULL, SemesterId INT NOT NULL, Term INT NOT NULL, FromDate VARCHAR(20) NOT NULL, ToDate VARCHAR(20) NOT NULL,
  PRIMARY KEY (BranchId, SemesterId, Term), CONSTRAINT fkFeedbackSettingBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId)) ENGINE=InnoDB;
-- the college activities students give feedback on: the feedback questions of the Activities category (2)
CREATE OR REPLACE VIEW tblGeneralActivities AS SELECT QuestionId ActivityId, Question ActivityName FROM tblFeedbackQuestions WHERE CategoryId = 2 AND ActiveStatus = 1;
-- castes and their sub-castes (ParentId: the caste; 0 for a caste)
CREATE TABLE IF NOT EXISTS tblCastes (CasteId INT AUTO_INCREMENT PRIMARY KEY, CasteName VARCHAR(50) NOT NULL, ParentId INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqCaste (ParentId, CasteName)) ENGINE=InnoDB;
-- previous years' dues as entered (the whole table is replaced on each save), then put into tblFeesDues by uspSavePreviousDues
CREATE TABLE IF NOT EXISTS tblFeeDues (StudentId INT NOT NULL, DuesYear INT NOT NULL, FeeTypeId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, ActualAmount DOUBLE NULL) ENGINE=InnoDB;
-- MBA elective areas, their specialisations, the areas offered to a batch in a semester (SqlBulkCopy: CourseId, Batch, BranchId, SemesterId, ElectiveId)
-- and the areas each student takes (SqlBulkCopy: StudentId, SemesterId, ElectiveId)
CREATE TABLE IF NOT EXISTS tblMBAElectiveAreas (ElectiveId INT AUTO_INCREMENT PRIMARY KEY, ElectiveArea VARCHAR(50) NOT NULL, UNIQUE KEY uqElectiveArea (ElectiveArea)) ENGINE=InnoDB;
INSERT IGNORE INTO tblMBAElectiveAreas VALUES (1,'Finance'),(2,'Marketing'),(3,'Human Resources'),(4,'Systems'),(5,'Operations');
CREATE TABLE IF NOT EXISTS tblMBASpecializations (SerialNo INT AUTO_INCREMENT PRIMARY KEY, Specialization VARCHAR(75) NOT NULL, ElectiveId INT NOT NULL, SequenceId INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqSpecialization (ElectiveId, Specialization), CONSTRAINT fkSpecializationArea FOREIGN KEY (ElectiveId) REFERENCES tblMBAElectiveAreas (ElectiveId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblMBABatchElectives (CourseId INT NOT NULL, Batch INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NOT NULL, ElectiveId INT NOT NULL,
  PRIMARY KEY (Batch, BranchId, SemesterId, ElectiveId), CONSTRAINT fkBatchElectiveArea FOREIGN KEY (ElectiveId) REFERENCES tblMBAElectiveAreas (ElectiveId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStudentElectives (StudentId INT NOT NULL, SemesterId INT NOT NULL, ElectiveId INT NOT NULL, PRIMARY KEY (StudentId, SemesterId, ElectiveId),
  CONSTRAINT fkStudentElectiveStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkStudentElectiveArea FOREIGN KEY (ElectiveId) REFERENCES tblMBAElectiveAreas (ElectiveId)) ENGINE=InnoDB;
-- study material uploaded for a course, branch and semester (CourseId/BranchId 0: all)
CREATE TABLE IF NOT EXISTS tblResourceTypes (ResourceTypeId INT AUTO_INCREMENT PRIMARY KEY, ResourceType VARCHAR(50) NOT NULL, UNIQUE KEY uqResourceType (ResourceType)) ENGINE=InnoDB;
INSERT IGNORE INTO tblResourceTypes VALUES (1,'Lecture Notes'),(2,'Question Papers'),(3,'Syllabus'),(4,'Lab Manuals'),(5,'E-Books'),(6,'Videos'),(7,'Others');
CREATE TABLE IF NOT EXISTS tblResources (ResourceId INT AUTO_INCREMENT PRIMARY KEY, ResTitle VARCHAR(200) NOT NULL, ResType INT NOT NULL, UploadedBy VARCHAR(10) NULL,
  CourseId INT NOT NULL DEFAULT 0, BranchId INT NOT NULL DEFAULT 0, SemesterId INT NULL, FileName VARCHAR(50) NULL, UploadedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CONSTRAINT fkResourceType FOREIGN KEY (ResType) REFERENCES tblResourceTypes (ResourceTypeId)) ENGINE=InnoDB;
-- transfer certificates (TCNo given or the next number), and when each was handed over
CREATE TABLE IF NOT EXISTS tblTCDetails (TCNo INT NOT NULL PRIMARY KEY, StudentId INT NOT NULL, RollNo VARCHAR(15) NOT NULL, TCDate DATE NOT NULL, DOLeaving DATE NULL,
  DOAppl DATE NULL, IsCourseComplete TINYINT(1) NOT NULL DEFAULT 0, IsNoDues TINYINT(1) NOT NULL DEFAULT 0, SchName VARCHAR(50) NULL, Conduct VARCHAR(50) NULL,
  RelievedSemester INT NULL, TCReason VARCHAR(300) NULL, IssuedDate DATE NULL, UNIQUE KEY uqTCStudent (StudentId),
  CONSTRAINT fkTCStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId)) ENGINE=InnoDB;
-- certificates handed to students (SqlBulkCopy: StudentId, CertificateType (tblCertificateTypes.ShortName), SerialNo, IssuedDate)
CREATE TABLE IF NOT EXISTS tblIssuedCertificates (StudentId INT NOT NULL, CertificateType VARCHAR(10) NOT NULL, SerialNo INT NULL, IssuedDate DATETIME NULL,
  KEY ixIssuedCertificate (StudentId, CertificateType), CONSTRAINT fkIssuedCertStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- the news and events the home page scrolls
CREATE TABLE IF NOT EXISTS tblNewsEvents (SerialNo INT AUTO_INCREMENT PRIMARY KEY, EventDesc VARCHAR(100) NOT NULL, PostedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP) ENGINE=InnoDB;
-- students' biometric device ids (SqlBulkCopy: StudentId, BioId)
CREATE TABLE IF NOT EXISTS tblStudentBioId (StudentId INT NOT NULL PRIMARY KEY, BioId VARCHAR(20) NOT NULL, UNIQUE KEY uqBioId (BioId),
  CONSTRAINT fkBioIdStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- rows to import, by SqlBulkCopy (RollNo, then the value: a bio id, a scholarship application number, ...; Amount where one goes with it)
CREATE TABLE IF NOT EXISTS tblSchAppNoTemp (RollNo VARCHAR(20) NOT NULL, ApplicationNo VARCHAR(30) NULL, Amount DOUBLE NULL) ENGINE=InnoDB;
-- students' scholarship application numbers
CREATE TABLE IF NOT EXISTS tblScholarApplicationNo (StudentId INT NOT NULL PRIMARY KEY, ApplicationNo VARCHAR(30) NOT NULL, UNIQUE KEY uqScholarAppNo (ApplicationNo),
  CONSTRAINT fkScholarAppStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- sections of a branch for a batch (else the branch's Sections)
CREATE TABLE IF NOT EXISTS tblBranchSections (SerialNo INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, Batch INT NOT NULL, BranchId INT NOT NULL, NoOfSections INT NOT NULL,
  UNIQUE KEY uqBranchSections (BranchId, Batch), CONSTRAINT fkBranchSectionsBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId)) ENGINE=InnoDB;
-- students who joined a semester late, from JoinDate (the given SQL writes it as text: read through fnToDate)
CREATE TABLE IF NOT EXISTS tblLateJoinStudents (StudentId INT NOT NULL, SemesterId INT NOT NULL, JoinDate VARCHAR(20) NOT NULL, PRIMARY KEY (StudentId, SemesterId),
  CONSTRAINT fkLateJoinStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- students transferred out (TransferType as the screen sends it, e.g. T transfer, D discontinued)
CREATE TABLE IF NOT EXISTS tblStudentTransfers (StudentId INT NOT NULL PRIMARY KEY, RollNo VARCHAR(15) NOT NULL, TransferDate DATE NOT NULL, TransferType CHAR(1) NOT NULL,
  Remarks VARCHAR(100) NULL, CONSTRAINT fkTransferStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- admission agents (tblStudents.AgentId)
CREATE TABLE IF NOT EXISTS tblAgents (AgentId INT AUTO_INCREMENT PRIMARY KEY, AgentCode VARCHAR(20) NOT NULL, AgentName VARCHAR(100) NOT NULL, AgentAddress VARCHAR(300) NULL,
  ContactNo1 VARCHAR(20) NULL, ContactNo2 VARCHAR(20) NULL, UNIQUE KEY uqAgentCode (AgentCode)) ENGINE=InnoDB;
-- the licence's end date (one row; the given SQL writes it as text)
CREATE TABLE IF NOT EXISTS tblLicense (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, LicenseEndDate VARCHAR(20) NULL) ENGINE=InnoDB;
INSERT IGNORE INTO tblLicense (Id, LicenseEndDate) VALUES (1, NULL);
-- supplementary exam marks of failed students (SqlBulkCopy: StudentId, SubjectId, HeldMonth, HeldYear, MarksObtained; -1 absent, -2 not available)
CREATE TABLE IF NOT EXISTS tblSupplyMarks (StudentId INT NOT NULL, SubjectId INT NOT NULL, HeldMonth INT NOT NULL, HeldYear INT NOT NULL, MarksObtained DOUBLE NULL,
  PRIMARY KEY (StudentId, SubjectId, HeldMonth, HeldYear), CONSTRAINT fkSupplyStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- the certificate types' last serial numbers (UpdateCertificateTypeSerialno): an invisible column added to the table, so its inserts stay as they are
ALTER TABLE tblCertificateTypes ADD COLUMN IF NOT EXISTS SerialNo INT NOT NULL DEFAULT 0 INVISIBLE;
-- changes and removals made through the accounts transactions screen to fee receipts and to tblAccReceipts / tblAccExpenditures
-- (TransType R receipt / E expenditure; TransTableType F fee receipt, A account receipt, E expenditure; Action U changed / D deleted)
CREATE TABLE IF NOT EXISTS tblAccountsHistory (SerialNo INT AUTO_INCREMENT PRIMARY KEY, TransType CHAR(1) NOT NULL, TransTableType VARCHAR(2) NOT NULL, SlNo INT NOT NULL,
  RefNo VARCHAR(20) NULL, Particulars VARCHAR(100) NULL, Action CHAR(1) NOT NULL, OldAmount DOUBLE NULL, NewAmount DOUBLE NULL, OldDate DATE NULL, NewDate DATE NULL,
  Reason VARCHAR(100) NULL, UserId INT NULL, ActionDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, KEY ixAccHistoryDate (ActionDate)) ENGINE=InnoDB;
-- log-in and permissions, timetable, attendance entry
-- user levels (1 the administrator: sees every screen)
CREATE TABLE IF NOT EXISTS tblUserLevels (LevelId INT AUTO_INCREMENT PRIMARY KEY, LevelName VARCHAR(30) NOT NULL, UNIQUE KEY uqLevelName (LevelName)) ENGINE=InnoDB;
INSERT IGNORE INTO tblUserLevels VALUES (1,'Administrator'),(2,'Principal'),(3,'HOD'),(4,'Faculty'),(5,'Office');
-- staff log-ins (SqlBulkCopy from InsertUser: EmployeeId, UserName, Password, LevelId)
CREATE TABLE IF NOT EXISTS tblUsers (EmployeeId INT NOT NULL PRIMARY KEY, UserName VARCHAR(20) NOT NULL, Password VARCHAR(75) NOT NULL, LevelId INT NOT NULL,
  UNIQUE KEY uqUserName (UserName), CONSTRAINT fkUserEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE,
  CONSTRAINT fkUserLevel FOREIGN KEY (LevelId) REFERENCES tblUserLevels (LevelId)) ENGINE=InnoDB;
-- student (StudentPassword) and parent (ParentPassword) log-ins
CREATE TABLE IF NOT EXISTS tblStudentLogId (StudentId INT NOT NULL PRIMARY KEY, StudentPassword VARCHAR(75) NULL, ParentPassword VARCHAR(75) NULL,
  CONSTRAINT fkLogIdStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- the management (chairman) log-in: one row
CREATE TABLE IF NOT EXISTS tblMgmtLogin (LoginId VARCHAR(11) NOT NULL PRIMARY KEY, Pwd VARCHAR(50) NOT NULL) ENGINE=InnoDB;
-- the SMS HTTPS gateway: address and parameter names/values (one row)
CREATE TABLE IF NOT EXISTS tblSMSLoginDetails (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, smsurl VARCHAR(200) NOT NULL, uidparamname VARCHAR(30) NULL, uidparamvalue VARCHAR(50) NULL,
  pwdparamname VARCHAR(30) NULL, pwdparamvalue VARCHAR(50) NULL, sidparamname VARCHAR(30) NULL, sidparamvalue VARCHAR(50) NULL, mobileparamname VARCHAR(30) NULL,
  msgparamname VARCHAR(30) NULL, otherparams VARCHAR(200) NULL, balancelink VARCHAR(300) NULL) ENGINE=InnoDB;
-- screens of the site by module, and what each level may do on them
CREATE TABLE IF NOT EXISTS tblModules (ModuleId INT AUTO_INCREMENT PRIMARY KEY, ModuleName VARCHAR(50) NOT NULL, DisplayOrder INT NULL, UNIQUE KEY uqModuleName (ModuleName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblScreens (ScreenId INT AUTO_INCREMENT PRIMARY KEY, ModuleId INT NOT NULL, ScreenName VARCHAR(75) NOT NULL, LinkPage VARCHAR(100) NOT NULL,
  DisplayOrder INT NULL, UNIQUE KEY uqLinkPage (LinkPage), CONSTRAINT fkScreenModule FOREIGN KEY (ModuleId) REFERENCES tblModules (ModuleId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblUserLevelPermissions (LevelId INT NOT NULL, ScreenId INT NOT NULL, IsAdd TINYINT(1) NOT NULL DEFAULT 1, IsEdit TINYINT(1) NOT NULL DEFAULT 1,
  IsDelete TINYINT(1) NOT NULL DEFAULT 1, PRIMARY KEY (LevelId, ScreenId),
  CONSTRAINT fkPermissionLevel FOREIGN KEY (LevelId) REFERENCES tblUserLevels (LevelId) ON DELETE CASCADE,
  CONSTRAINT fkPermissionScreen FOREIGN KEY (ScreenId) REFERENCES tblScreens (ScreenId) ON DELETE CASCADE) ENGINE=InnoDB;
-- screens a student log-in may see
CREATE TABLE IF NOT EXISTS tblStudentScreens (ScreenId INT NOT NULL PRIMARY KEY, ScreenName VARCHAR(75) NOT NULL, LinkPage VARCHAR(100) NULL, IsShow TINYINT(1) NOT NULL DEFAULT 1) ENGINE=InnoDB;
-- a class's timetable from a date (WEF); its slots in tblTimeTableDetails (SqlBulkCopy: SelectionId, DayId 1 Mon..6 Sat, Period, SubjectId, BatchId 0 whole class)
CREATE TABLE IF NOT EXISTS tblTimeTable (SelectionId INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NOT NULL,
  SectionId INT NOT NULL DEFAULT 1, WEF DATE NULL, RoomNo VARCHAR(10) NULL, BatchId INT NULL, SubjectCodes VARCHAR(500) NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uqTimeTableWEF (BranchId, SemesterId, SectionId, WEF), CONSTRAINT fkTimeTableCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId),
  CONSTRAINT fkTimeTableBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId),
  CONSTRAINT fkTimeTableSemester FOREIGN KEY (SemesterId) REFERENCES tblSemesters (SemesterId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblTimeTableDetails (SelectionId INT NOT NULL, DayId INT NOT NULL, Period INT NOT NULL, SubjectId INT NOT NULL, BatchId INT NOT NULL DEFAULT 0,
  PRIMARY KEY (SelectionId, DayId, Period, BatchId, SubjectId), KEY ixTimeTableSubject (SubjectId),
  CONSTRAINT fkTimeTableDetail FOREIGN KEY (SelectionId) REFERENCES tblTimeTable (SelectionId) ON DELETE CASCADE) ENGINE=InnoDB;
-- labs held (SqlBulkCopy: SerialNo, DOL, SubjectId, SectionId, BatchId 100 all batches, NoOfPeriods, FromPeriod, ToPeriod)
CREATE TABLE IF NOT EXISTS tblLabsHeld (SerialNo INT NOT NULL PRIMARY KEY, DOL DATE NOT NULL, SubjectId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1, BatchId INT NOT NULL DEFAULT 0,
  NoOfPeriods INT NOT NULL DEFAULT 1, FromPeriod INT NULL, ToPeriod INT NULL, KEY ixLabsHeldDate (DOL, SectionId)) ENGINE=InnoDB;
-- elective (specialisation) periods held (SqlBulkCopy: SubjectId, HeldDate, PeriodNo, SectionId)
CREATE TABLE IF NOT EXISTS tblElectiveHeld (SubjectId INT NOT NULL, HeldDate DATE NOT NULL, PeriodNo INT NOT NULL, SectionId INT NOT NULL DEFAULT 1,
  PRIMARY KEY (SubjectId, HeldDate, PeriodNo, SectionId)) ENGINE=InnoDB;
-- extra classes planned for a class, and who attended them (SqlBulkCopy: SerialNo, StudentId, AttendStatus)
CREATE TABLE IF NOT EXISTS tblExtraClassWork (SerialNo INT AUTO_INCREMENT PRIMARY KEY, ClassOn DATE NOT NULL, SubjectId INT NOT NULL, NoOfPeriods INT NOT NULL DEFAULT 1,
  SectionId INT NOT NULL DEFAULT 1, BatchId INT NULL, NoOfBatches INT NULL, HeldStatus TINYINT(1) NOT NULL DEFAULT 0,
  UNIQUE KEY uqExtraClass (ClassOn, SubjectId, SectionId, BatchId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblExtraClassAttendance (SerialNo INT NOT NULL, StudentId INT NOT NULL, AttendStatus TINYINT(1) NOT NULL DEFAULT 0, PRIMARY KEY (SerialNo, StudentId),
  CONSTRAINT fkExtraClassAttendance FOREIGN KEY (SerialNo) REFERENCES tblExtraClassWork (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- topics a faculty covered in a period (SqlBulkCopy: SerialNo, EmployeeId, SubjectId, SectionId, CoveredDate, Period, UnitNo, Topics, Remarks)
CREATE TABLE IF NOT EXISTS tblUnitsCovered (SerialNo INT NOT NULL PRIMARY KEY, EmployeeId INT NULL, SubjectId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1, CoveredDate DATE NULL,
  Period INT NULL, UnitNo INT NULL, Topics VARCHAR(500) NULL, Remarks VARCHAR(200) NULL, KEY ixUnitsSubject (SubjectId, SectionId)) ENGINE=InnoDB;
-- who changed what and when (HistoryType A attendance; HistoryMode I insert, U update, D delete)
CREATE TABLE IF NOT EXISTS tblecaphistory (HistoryType CHAR(1) NOT NULL, HistoryMode CHAR(1) NULL, UserId INT NULL, HistoryDate DATETIME NOT NULL, KEY ixHistoryDate (HistoryDate)) ENGINE=InnoDB;
-- faculty adjustments: another faculty takes periods of a class on a day (details by SqlBulkCopy: SerialNo, Period, SubjectId, EmployeeId)
CREATE TABLE IF NOT EXISTS tblFacultyAdjustments (SerialNo INT AUTO_INCREMENT PRIMARY KEY, BranchId INT NOT NULL, SemesterId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1,
  DOA DATE NOT NULL, StrPeriods VARCHAR(50) NULL, IsLabAdjustment TINYINT(1) NOT NULL DEFAULT 0,
  CONSTRAINT fkAdjustmentBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblFacultyAdjustmentDetails (SerialNo INT NOT NULL, Period INT NOT NULL, SubjectId INT NOT NULL, EmployeeId INT NOT NULL, PRIMARY KEY (SerialNo, Period, SubjectId),
  CONSTRAINT fkAdjustmentDetail FOREIGN KEY (SerialNo) REFERENCES tblFacultyAdjustments (SerialNo) ON DELETE CASCADE,
  CONSTRAINT fkAdjustmentEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- a student's substitute for a subject of his class (SqlBulkCopy: StudentId, SubjectId, SubstituteSubjectId)
CREATE TABLE IF NOT EXISTS tblsubstitutesubjects (StudentId INT NOT NULL, SubjectId INT NOT NULL, SubstituteSubjectId INT NOT NULL, PRIMARY KEY (StudentId, SubjectId),
  CONSTRAINT fkSubstituteStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- attendance fines a month (SqlBulkCopy: StudentId, MonthNYear, AbsentDays, FineAmount, LateFine, DOP, ReceiptNo); DOP as the code writes it (dd-MMM-yyyy)
CREATE TABLE IF NOT EXISTS tblStudentFines (StudentId INT NOT NULL, MonthNYear VARCHAR(10) NOT NULL, AbsentDays INT NOT NULL DEFAULT 0, FineAmount DOUBLE NOT NULL DEFAULT 0,
  LateFine DOUBLE NOT NULL DEFAULT 0, DOP VARCHAR(11) NULL, ReceiptNo INT NULL, PRIMARY KEY (StudentId, MonthNYear),
  CONSTRAINT fkFineStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblAttendanceFineReceipts (ReceiptNo INT NOT NULL PRIMARY KEY, StudentId INT NOT NULL, RollNo VARCHAR(15) NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0,
  DOP DATE NOT NULL, UserId INT NULL, CONSTRAINT fkFineReceiptStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId)) ENGINE=InnoDB;
-- exam fees a student owes a semester (cleared when SaveExamFeeReceipt takes them)
CREATE TABLE IF NOT EXISTS tblExamRegistrationAmount (StudentId INT NOT NULL, SemesterId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, PRIMARY KEY (StudentId, SemesterId),
  CONSTRAINT fkExamAmountStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- staff biometric attendance a day, from the device's punches (ExportBioAttendance)
CREATE TABLE IF NOT EXISTS tblBioAttendance (EmployeeId INT NOT NULL, AttendanceDate DATE NOT NULL, InTime DATETIME NULL, OutTime DATETIME NULL, Punches INT NOT NULL DEFAULT 0,
  PRIMARY KEY (EmployeeId, AttendanceDate), CONSTRAINT fkBioAttendanceEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE) ENGINE=InnoDB;
-- placements, student search, profile and performance reports
-- companies that recruit (CompanyType as the page sends it, e.g. S software / C core)
CREATE TABLE IF NOT EXISTS tblCompanies (CompanyId INT AUTO_INCREMENT PRIMARY KEY, CompanyName VARCHAR(100) NOT NULL, Division VARCHAR(50) NOT NULL DEFAULT '',
  Address VARCHAR(200) NULL, Location VARCHAR(100) NULL, ContactPerson VARCHAR(50) NULL, Designation VARCHAR(50) NULL, ContactNumber VARCHAR(10) NULL,
  EmailId VARCHAR(50) NULL, Profile VARCHAR(300) NULL, RecruitmentPolicy VARCHAR(300) NULL, PayScales VARCHAR(50) NULL, Benifits VARCHAR(100) NULL,
  CompanyType CHAR(1) NULL, UNIQUE KEY uqCompany (CompanyName, Division)) ENGINE=InnoDB;
-- letters sent to (S) or received from (R) a company
CREATE TABLE IF NOT EXISTS tblCompanyCorrespondence (SerialNo INT AUTO_INCREMENT PRIMARY KEY, CompanyId INT NOT NULL, Subject VARCHAR(100) NOT NULL,
  TextBody VARCHAR(300) NULL, LetterDate DATE NULL, CorrespondenceType CHAR(1) NULL,
  CONSTRAINT fkCorrespondenceCompany FOREIGN KEY (CompanyId) REFERENCES tblCompanies (CompanyId)) ENGINE=InnoDB;
-- students shortlisted for a company's campus drive (SqlBulkCopy in InsertCampusSelections: CompanyId, StudentId, BranchId, SemesterId)
CREATE TABLE IF NOT EXISTS tblCampusSelections (CompanyId INT NOT NULL, StudentId INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NOT NULL,
  PRIMARY KEY (CompanyId, StudentId), CONSTRAINT fkSelectionCompany FOREIGN KEY (CompanyId) REFERENCES tblCompanies (CompanyId),
  CONSTRAINT fkSelectionStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- students recruited (SqlBulkCopy in InsertPlacements: CompanyId, StudentId, Designation, Location, Package, RecruitedYear, CourseId, BranchId, SemesterId, Batch)
CREATE TABLE IF NOT EXISTS tblPlacements (CompanyId INT NOT NULL, StudentId INT NOT NULL, Designation VARCHAR(50) NULL, Location VARCHAR(100) NULL,
  Package DECIMAL(18,2) NULL, RecruitedYear INT NULL, CourseId INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NULL, Batch INT NULL,
  PRIMARY KEY (CompanyId, StudentId), KEY ixPlacementStudent (StudentId),
  CONSTRAINT fkPlacementCompany FOREIGN KEY (CompanyId) REFERENCES tblCompanies (CompanyId),
  CONSTRAINT fkPlacementStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- classes held for a lateral-entry student before he joined (SqlBulkCopy: RefNo the month's SerialNo, RollNo, SubjectId, ClassesHeld)
CREATE TABLE IF NOT EXISTS tblLateralAttendanceHeld (RefNo INT NOT NULL, RollNo VARCHAR(15) NOT NULL, SubjectId INT NOT NULL, ClassesHeld INT NOT NULL DEFAULT 0,
  KEY ixLateralRef (RefNo)) ENGINE=InnoDB;
-- attendance entered as a month's totals (uspSaveCumulativeAttendance gives the SerialNo; SqlBulkCopy of held: SerialNo, SubjectId, ClassesHeld;
-- attended: SerialNo, RollNo, SubjectId, ClassesAttended)
CREATE TABLE IF NOT EXISTS tblCumulativeAttendance (SerialNo INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NULL, BranchId INT NOT NULL, SemesterId INT NOT NULL,
  SectionId INT NOT NULL DEFAULT 1, BatchId INT NOT NULL DEFAULT 0, MonthNo INT NOT NULL, YearNo INT NOT NULL, FromDate DATE NULL, ToDate DATE NULL,
  UNIQUE KEY uqCumulativeMonth (BranchId, SemesterId, SectionId, BatchId, MonthNo, YearNo)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblAttendanceHeld (SerialNo INT NOT NULL, SubjectId INT NOT NULL, ClassesHeld INT NOT NULL DEFAULT 0, PRIMARY KEY (SerialNo, SubjectId),
  CONSTRAINT fkHeldCumulative FOREIGN KEY (SerialNo) REFERENCES tblCumulativeAttendance (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblAttendanceAttended (SerialNo INT NOT NULL, RollNo VARCHAR(15) NOT NULL, SubjectId INT NOT NULL, ClassesAttended INT NOT NULL DEFAULT 0,
  PRIMARY KEY (SerialNo, RollNo, SubjectId), CONSTRAINT fkAttendedCumulative FOREIGN KEY (SerialNo) REFERENCES tblCumulativeAttendance (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- backlogs: subjects a student has still to pass (SqlBulkCopy: StudentId, SubjectId, Semester the SemesterId of the subject)
CREATE TABLE IF NOT EXISTS tblFailedStudents (StudentId INT NOT NULL, SubjectId INT NOT NULL, Semester INT NOT NULL, PRIMARY KEY (StudentId, SubjectId),
  KEY ixFailedSemester (Semester), CONSTRAINT fkFailedStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- complaints, events, faculty achievements, college set-up, settings
CREATE TABLE IF NOT EXISTS tblCollegeDetails (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, CollegeName VARCHAR(100) NULL, CollegeAddress VARCHAR(200) NULL,
  ContactNumber VARCHAR(15) NULL, WebSite VARCHAR(50) NULL, EMailId VARCHAR(50) NULL, AffiliatedTo VARCHAR(50) NULL, CollegeCode VARCHAR(3) NULL,
  ShortName VARCHAR(10) NULL, ApprovedBy VARCHAR(50) NULL, UniversityPlace VARCHAR(50) NULL, SubHeading VARCHAR(100) NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblModemSettings (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, PortId INT NOT NULL, BaudRate INT NOT NULL, Timeout INT NOT NULL) ENGINE=InnoDB;
-- subjects of a branch and semester under a regulation; SubjectType T theory, L lab, M mini-project, P project, V viva, S seminar, Z elective
CREATE TABLE IF NOT EXISTS tblSubjects (SubjectId INT AUTO_INCREMENT PRIMARY KEY, SubjectCode VARCHAR(15) NOT NULL, CourseId INT NOT NULL, BranchId INT NOT NULL,
  SemesterId INT NOT NULL, SubjectName VARCHAR(100) NOT NULL, SubjectType CHAR(1) NOT NULL DEFAULT 'T', Credits DECIMAL(5,2) NOT NULL DEFAULT 0,
  Sessions INT NOT NULL DEFAULT 0, ShortForm VARCHAR(20) NULL, NoOfUnits INT NOT NULL DEFAULT 0, LabId INT NULL, Regulation VARCHAR(15) NOT NULL DEFAULT '',
  ElectiveId INT NULL, IntMaxMarks INT NOT NULL DEFAULT 0, IntPassMarks INT NOT NULL DEFAULT 0, TotalIntMaxMarks INT NOT NULL DEFAULT 0,
  TotalIntPassMarks INT NOT NULL DEFAULT 0, ExtMaxMarks INT NOT NULL DEFAULT 0, ExtPassMarks INT NOT NULL DEFAULT 0, TotalMaxMarks INT NOT NULL DEFAULT 0,
  TotalPassMarks INT NOT NULL DEFAULT 0, DisplayOrder INT NOT NULL DEFAULT 0, Grading VARCHAR(5) NULL,
  UNIQUE KEY uqSubjectCode (BranchId, SemesterId, Regulation, SubjectCode), KEY ixSubjectClass (BranchId, SemesterId),
  CONSTRAINT fkSubjectCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId),
  CONSTRAINT fkSubjectBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId),
  CONSTRAINT fkSubjectSemester FOREIGN KEY (SemesterId) REFERENCES tblSemesters (SemesterId)) ENGINE=InnoDB;
-- subjects to import (SqlBulkCopy: Branch short name, Semester name, SubjectCode, SubjectName, ShortForm, SubjectType, Credits, IntMaxMarks, ExtMaxMarks, SessionId)
CREATE TABLE IF NOT EXISTS tblSubjectsTemp (Branch VARCHAR(100) NULL, Semester VARCHAR(50) NULL, SubjectCode VARCHAR(15) NULL, SubjectName VARCHAR(100) NULL,
  ShortForm VARCHAR(20) NULL, SubjectType CHAR(1) NULL, Credits DECIMAL(5,2) NULL, IntMaxMarks INT NULL, ExtMaxMarks INT NULL, SessionId VARCHAR(200) NULL) ENGINE=InnoDB;
-- lab batches of a class, and the batch (1..NoOfBatches) of each student (SqlBulkCopy: StudentId, BatchId)
CREATE TABLE IF NOT EXISTS tblLabBatches (BatchId INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NOT NULL,
  SectionId INT NOT NULL DEFAULT 1, NoOfBatches INT NOT NULL, UNIQUE KEY uqLabBatch (BranchId, SemesterId, SectionId),
  CONSTRAINT fkLabBatchBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId),
  CONSTRAINT fkLabBatchSemester FOREIGN KEY (SemesterId) REFERENCES tblSemesters (SemesterId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblBatchesDetails (StudentId INT NOT NULL PRIMARY KEY, BatchId INT NOT NULL,
  CONSTRAINT fkBatchStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- pass marks of a course's batch (positional INSERT in SaveBatchRegulationAndMarks)
CREATE TABLE IF NOT EXISTS tblBatchRegulation (CourseId INT NOT NULL, Batch INT NOT NULL, Regulation VARCHAR(15) NOT NULL, ExtTheory INT NOT NULL DEFAULT 0,
  IntTheory INT NOT NULL DEFAULT 0, ExtTheoryPass INT NOT NULL DEFAULT 0, TotalTheoryPass INT NOT NULL DEFAULT 0, ExtLab INT NOT NULL DEFAULT 0,
  IntLab INT NOT NULL DEFAULT 0, ExtLabPass INT NOT NULL DEFAULT 0, TotalLabPass INT NOT NULL DEFAULT 0, ExtProject INT NOT NULL DEFAULT 0,
  IntProject INT NOT NULL DEFAULT 0, ExtProjPass INT NOT NULL DEFAULT 0, TotalProjPass INT NOT NULL DEFAULT 0, PRIMARY KEY (CourseId, Batch),
  CONSTRAINT fkBatchRegulationCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId)) ENGINE=InnoDB;
-- credits a student needs to go from one semester to another
CREATE TABLE IF NOT EXISTS tblCredits (CourseId INT NOT NULL, FromSemester INT NOT NULL, ToSemester INT NOT NULL, NoOfCredits INT NOT NULL,
  PRIMARY KEY (CourseId, FromSemester, ToSemester), CONSTRAINT fkCreditCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEvents (EventDate DATE NOT NULL, SerialNo INT NOT NULL, EventTime VARCHAR(20) NULL, EventName VARCHAR(100) NOT NULL,
  PRIMARY KEY (EventDate, SerialNo), UNIQUE KEY uqEvent (EventDate, EventName)) ENGINE=InnoDB;
-- complaints against a student (StudentId) or an employee (EmployeeId) and the action taken
CREATE TABLE IF NOT EXISTS tblDesciplinaryActions (ComplaintId INT AUTO_INCREMENT PRIMARY KEY, ComplaintDate DATE NOT NULL, Complaint VARCHAR(500) NOT NULL,
  Complaintant VARCHAR(50) NULL, StudentId INT NULL, EmployeeId INT NULL, ActionTaken VARCHAR(500) NULL, ActionDate DATE NULL,
  CONSTRAINT fkDesciplinaryStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkDesciplinaryEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE) ENGINE=InnoDB;
-- complaints (TransType C) and suggestions (S) a student or an employee sends
CREATE TABLE IF NOT EXISTS tblComplaints (TransId INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NULL, EmployeeId INT NULL, TransType CHAR(1) NOT NULL,
  TransDescription VARCHAR(500) NOT NULL, TransDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CONSTRAINT fkComplaintStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkComplaintEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE) ENGINE=InnoDB;
-- an employee's work on a date besides the timetable: a class taken for another (SubjectId and class) or a described duty
-- (SqlBulkCopy: EmployeeId, AssignmentDate, Period (0 other), FromTime, ToTime, SubjectId, BranchId, SemesterId, SectionId, AssignmentDescription)
CREATE TABLE IF NOT EXISTS tblFacultySpecialAssignments (EmployeeId INT NOT NULL, AssignmentDate DATE NOT NULL, Period INT NOT NULL DEFAULT 0,
  FromTime VARCHAR(10) NULL, ToTime VARCHAR(10) NULL, SubjectId INT NULL, BranchId INT NULL, SemesterId INT NULL, SectionId INT NULL,
  AssignmentDescription VARCHAR(200) NULL, KEY ixSpecialAssignment (EmployeeId, AssignmentDate),
  CONSTRAINT fkSpecialAssignmentEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE,
  CONSTRAINT fkSpecialAssignmentSubject FOREIGN KEY (SubjectId) REFERENCES tblSubjects (SubjectId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblFacultyAchievements (SerialNo INT AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, Description VARCHAR(200) NOT NULL,
  DOA DATE NOT NULL, UNIQUE KEY uqAchievement (EmployeeId, DOA, Description),
  CONSTRAINT fkAchievementEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE) ENGINE=InnoDB;
-- TypeOfPaper: J journal, C conference, B book chapter
CREATE TABLE IF NOT EXISTS tblFacultyResearchPapers (SerialNo INT AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, PaperTitle VARCHAR(100) NOT NULL,
  Journal VARCHAR(100) NULL, IndexFactor VARCHAR(50) NULL, DOI DATE NULL, DOP DATE NULL, Url VARCHAR(100) NULL, Volume VARCHAR(20) NULL,
  TypeOfPaper CHAR(1) NOT NULL DEFAULT 'J', UNIQUE KEY uqResearchPaper (EmployeeId, PaperTitle),
  CONSTRAINT fkResearchPaperEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE) ENGINE=InnoDB;
-- the college's settings (one row): attendance type and minimum percent, remote database, backup path, next admission/receipt numbers
CREATE TABLE IF NOT EXISTS tblSettings (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, AttendanceType CHAR(1) NULL, MaxPercent INT NULL, DBPath VARCHAR(100) NULL,
  IPAddress VARCHAR(15) NULL, DBName VARCHAR(30) NULL, DBUserId VARCHAR(30) NULL, DBPwd VARCHAR(15) NULL, AdmissionNo INT NULL, ReceiptNo INT NULL,
  ExamReceiptNo INT NULL, Prefix VARCHAR(5) NULL, CurrentAccNo INT NULL) ENGINE=InnoDB;
-- fines (FineId 1: the attendance fine, with its amount, due day of the month and late fine)
CREATE TABLE IF NOT EXISTS tblFines (FineId INT NOT NULL PRIMARY KEY, FineType VARCHAR(20) NOT NULL, FineAmount INT NOT NULL DEFAULT 0, DueDay INT NOT NULL DEFAULT 0,
  LateFine INT NOT NULL DEFAULT 0, UNIQUE KEY uqFineType (FineType)) ENGINE=InnoDB;
-- exams and marks
-- the given SQL (SaveSemesterInternalMaxMarks, GetSubjectsForMarks) names the subjects tbljntusubjects: tblSubjects under that name
CREATE OR REPLACE VIEW tblJNTUSubjects AS SELECT * FROM tblSubjects;
CREATE TABLE IF NOT EXISTS tblBanks (BankId INT AUTO_INCREMENT PRIMARY KEY, BankName VARCHAR(100) NOT NULL, UNIQUE KEY uqBankName (BankName)) ENGINE=InnoDB;
-- counselling (convener) fees received by DD for a batch's students (details by SqlBulkCopy: SerialNo, StudentId, Amount)
CREATE TABLE IF NOT EXISTS tblCouncilingPayments (SerialNo INT AUTO_INCREMENT PRIMARY KEY, DDNo VARCHAR(20) NOT NULL, DDDate DATE NULL, RecDate DATE NULL,
  BankName VARCHAR(30) NULL, Batch INT NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblCouncilingPaymentDetails (SerialNo INT NOT NULL, StudentId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, PRIMARY KEY (SerialNo, StudentId),
  CONSTRAINT fkCounPayment FOREIGN KEY (SerialNo) REFERENCES tblCouncilingPayments (SerialNo) ON DELETE CASCADE,
  CONSTRAINT fkCounStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- internal exams: types (an exam name's ExamType is a type's code), exam names, the exams of a semester
-- (SqlBulkCopy: SemesterId, ExamNameId, SequenceOrder, TheoryMaxMarks, LabMaxMarks). The ExamId of marks is the exam name's SerialNo.
CREATE TABLE IF NOT EXISTS tblInternalTypes (InternalId INT NOT NULL PRIMARY KEY, InternalType VARCHAR(30) NOT NULL, ExamType CHAR(1) NOT NULL,
  UNIQUE KEY uqInternalExamType (ExamType)) ENGINE=InnoDB;
INSERT IGNORE INTO tblInternalTypes VALUES (1,'Mid Exams','M'),(2,'Assignments','A'),(3,'Quiz','Q'),(4,'Lab Internals','L');
CREATE TABLE IF NOT EXISTS tblExamNames (SerialNo INT AUTO_INCREMENT PRIMARY KEY, ExamName VARCHAR(30) NOT NULL, ExamType CHAR(1) NOT NULL DEFAULT 'M',
  UNIQUE KEY uqExamName (ExamName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblInternalExams (SemesterId INT NOT NULL, ExamNameId INT NOT NULL, SequenceOrder INT NOT NULL DEFAULT 1, TheoryMaxMarks DOUBLE NOT NULL DEFAULT 0,
  LabMaxMarks DOUBLE NOT NULL DEFAULT 0, PRIMARY KEY (SemesterId, ExamNameId),
  CONSTRAINT fkInternalExamSemester FOREIGN KEY (SemesterId) REFERENCES tblSemesters (SemesterId) ON DELETE CASCADE,
  CONSTRAINT fkInternalExamName FOREIGN KEY (ExamNameId) REFERENCES tblExamNames (SerialNo)) ENGINE=InnoDB;
-- a subject's max marks in an internal exam: Batch NULL as its semester's exams give (uspsaveinternalmaxmarks), else a batch's own
-- (SqlBulkCopy: SubjectId, ExamId, MaxMarks, Batch)
CREATE TABLE IF NOT EXISTS tblInternalMaxMarks (SubjectId INT NOT NULL, ExamId INT NOT NULL, MaxMarks DOUBLE NOT NULL DEFAULT 0, Batch INT NULL,
  UNIQUE KEY uqInternalMaxMarks (SubjectId, ExamId, Batch),
  CONSTRAINT fkInternalMaxSubject FOREIGN KEY (SubjectId) REFERENCES tblSubjects (SubjectId) ON DELETE CASCADE) ENGINE=InnoDB;
-- how a semester's internals of a type make the final internal marks: the best NoOfBestOfs exams, averaged (A) or added (S)
-- (SqlBulkCopy: SemesterId, InternalId, NoOfBestOfs, CalculationType); a type without a row: the average of its exams
CREATE TABLE IF NOT EXISTS tblBestOfInternals (SemesterId INT NOT NULL, InternalId INT NOT NULL, NoOfBestOfs INT NOT NULL DEFAULT 1, CalculationType CHAR(1) NOT NULL DEFAULT 'A',
  PRIMARY KEY (SemesterId, InternalId), CONSTRAINT fkBestOfSemester FOREIGN KEY (SemesterId) REFERENCES tblSemesters (SemesterId) ON DELETE CASCADE,
  CONSTRAINT fkBestOfType FOREIGN KEY (InternalId) REFERENCES tblInternalTypes (InternalId)) ENGINE=InnoDB;
-- grades of external marks by percentage, per course and regulation
CREATE TABLE IF NOT EXISTS tblExternalGrades (GradeId INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, FromPercent DOUBLE NOT NULL, ToPercent DOUBLE NOT NULL,
  GradePoints INT NOT NULL DEFAULT 0, GradeLetter VARCHAR(2) NOT NULL, GradeDescription VARCHAR(50) NULL, Regulation VARCHAR(15) NOT NULL DEFAULT '',
  UNIQUE KEY uqExternalGrade (CourseId, Regulation, GradeLetter),
  CONSTRAINT fkExternalGradeCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId) ON DELETE CASCADE) ENGINE=InnoDB;
-- the month a semester's external exams are held (SqlBulkCopy: SemesterId, ExamMonth 1-12)
CREATE TABLE IF NOT EXISTS tblExamsMonths (SemesterId INT NOT NULL PRIMARY KEY, ExamMonth INT NOT NULL,
  CONSTRAINT fkExamMonthSemester FOREIGN KEY (SemesterId) REFERENCES tblSemesters (SemesterId) ON DELETE CASCADE) ENGINE=InnoDB;
-- last dates of exam registration of a course year and the fine after each (SqlBulkCopy: CourseId, YearId, DueDate, FineAmount)
CREATE TABLE IF NOT EXISTS tblExamDueDates (CourseId INT NOT NULL, YearId INT NOT NULL, DueDate DATE NOT NULL, FineAmount DOUBLE NOT NULL DEFAULT 0,
  PRIMARY KEY (CourseId, YearId, DueDate), CONSTRAINT fkExamDueYear FOREIGN KEY (YearId) REFERENCES tblYears (YearId) ON DELETE CASCADE) ENGINE=InnoDB;
-- exam fee of a semester (BranchId 0 all branches): ExamType R regular, S supplementary (for FromNo..ToNo subjects)
CREATE TABLE IF NOT EXISTS tblExamFee (SerialNo INT AUTO_INCREMENT PRIMARY KEY, CourseId INT NOT NULL, BranchId INT NOT NULL DEFAULT 0, SemesterId INT NOT NULL,
  ExamType CHAR(1) NOT NULL DEFAULT 'R', TotalAmount DOUBLE NOT NULL DEFAULT 0, FromNo INT NOT NULL DEFAULT 0, ToNo INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqExamFee (CourseId, BranchId, SemesterId, ExamType, FromNo),
  CONSTRAINT fkExamFeeCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId) ON DELETE CASCADE) ENGINE=InnoDB;
-- exam registrations: a student's semester (StudentId set; ReceiptNo shared by the semesters paid together) or a class's
-- bulk registration (StudentId NULL; each student's fee in tblStudentExamFee); the subjects registered (SqlBulkCopy: SlNo, RollNo, SubjectID,
-- Regulation, ExamType R regular / S supplementary / B betterment)
CREATE TABLE IF NOT EXISTS tblExamRegistrations (SlNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NULL, RollNo VARCHAR(15) NULL, CourseId INT NOT NULL,
  BranchId INT NOT NULL, SemesterId INT NOT NULL, SectionId INT NULL, ExamMonth VARCHAR(7) NULL, Amount DOUBLE NOT NULL DEFAULT 0,
  FineAmount DOUBLE NOT NULL DEFAULT 0, ReceiptNo INT NULL, DOR DATE NULL, UserId INT NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ixExamRegReceipt (ReceiptNo), KEY ixExamRegStudent (StudentId),
  CONSTRAINT fkExamRegStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblExamRegistrationsDetails (SlNo INT NOT NULL, RollNo VARCHAR(15) NOT NULL, SubjectId INT NOT NULL, Regulation VARCHAR(15) NULL,
  ExamType CHAR(1) NOT NULL DEFAULT 'R', PRIMARY KEY (SlNo, RollNo, SubjectId), KEY ixExamRegSubject (SubjectId),
  CONSTRAINT fkExamRegDetail FOREIGN KEY (SlNo) REFERENCES tblExamRegistrations (SlNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- a student's fee in a bulk registration (SqlBulkCopy: SlNo, RollNo, RefSerialNo the registration, Amount, FineAmount, DayReceiptNo, DOR dd-MMM-yyyy, PostedBy)
CREATE TABLE IF NOT EXISTS tblStudentExamFee (SlNo INT NOT NULL PRIMARY KEY, RollNo VARCHAR(15) NOT NULL, RefSerialNo INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0,
  FineAmount DOUBLE NOT NULL DEFAULT 0, DayReceiptNo INT NULL, DOR VARCHAR(11) NULL, PostedBy INT NULL, KEY ixExamFeeRef (RefSerialNo),
  CONSTRAINT fkStudentExamFeeReg FOREIGN KEY (RefSerialNo) REFERENCES tblExamRegistrations (SlNo) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblBetterment (RollNo VARCHAR(15) NOT NULL, SemesterId INT NOT NULL, SubjectId INT NOT NULL, SubjectCode VARCHAR(15) NULL,
  PostedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, PRIMARY KEY (RollNo, SubjectId),
  CONSTRAINT fkBettermentSubject FOREIGN KEY (SubjectId) REFERENCES tblSubjects (SubjectId) ON DELETE CASCADE) ENGINE=InnoDB;
-- exam time table: a slot of an internal exam (ExamId, Scheme) or of a class's external exam (BranchId .. ExamYear); its subjects
-- (SqlBulkCopy: SerialNo, SubjectId); uspSaveExamSchedule takes the rows of tblExamScheduleTemp (SqlBulkCopy: SubjectId, ExamDate, FromTime, ToTime)
CREATE TABLE IF NOT EXISTS tblExamSchedule (SerialNo INT AUTO_INCREMENT PRIMARY KEY, ExamId INT NOT NULL, ExamDate DATE NOT NULL, FromTime VARCHAR(10) NOT NULL,
  ToTime VARCHAR(10) NOT NULL, Scheme VARCHAR(5) NOT NULL DEFAULT '', BranchId INT NULL, SemesterId INT NULL, SectionId INT NULL, Regulation VARCHAR(15) NULL,
  ExamMonth INT NULL, ExamYear INT NULL, KEY ixExamScheduleSlot (ExamId, ExamDate)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblExamScheduleDetails (SerialNo INT NOT NULL, SubjectId INT NOT NULL, PRIMARY KEY (SerialNo, SubjectId), KEY ixScheduleSubject (SubjectId),
  CONSTRAINT fkScheduleDetail FOREIGN KEY (SerialNo) REFERENCES tblExamSchedule (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblExamScheduleTemp (SubjectId INT NOT NULL, ExamDate VARCHAR(11) NOT NULL, FromTime VARCHAR(10) NOT NULL, ToTime VARCHAR(10) NOT NULL) ENGINE=InnoDB;
-- seating plan of a room at an exam's date and time (seats by SqlBulkCopy: SerialNo, RowIndex, ColIndex, RollNo, SubjectId)
CREATE TABLE IF NOT EXISTS tblSeatingPlan (SerialNo INT AUTO_INCREMENT PRIMARY KEY, RoomNo VARCHAR(10) NOT NULL, DOE DATETIME NOT NULL, Regulation VARCHAR(15) NULL,
  UNIQUE KEY uqSeatingPlan (RoomNo, DOE)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSeatingPlanDetails (SerialNo INT NOT NULL, RowIndex INT NOT NULL, ColIndex INT NOT NULL, RollNo VARCHAR(15) NOT NULL, SubjectId INT NULL,
  PRIMARY KEY (SerialNo, RowIndex, ColIndex), UNIQUE KEY uqSeatRollNo (SerialNo, RollNo),
  CONSTRAINT fkSeatingPlanDetail FOREIGN KEY (SerialNo) REFERENCES tblSeatingPlan (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- question papers of internal exams, and their questions (ParentId: the question a sub-question belongs to)
CREATE TABLE IF NOT EXISTS tblExamPapers (SerialNo INT AUTO_INCREMENT PRIMARY KEY, ExamId INT NOT NULL, SubjectId INT NOT NULL, ExamDate DATE NULL,
  UNIQUE KEY uqExamPaper (ExamId, SubjectId), CONSTRAINT fkExamPaperSubject FOREIGN KEY (SubjectId) REFERENCES tblSubjects (SubjectId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblExamPaperDetails (SerialNo INT NOT NULL, QuestionNo INT NOT NULL, Question VARCHAR(500) NOT NULL, QNMarks VARCHAR(20) NULL, ParentId INT NULL,
  PRIMARY KEY (SerialNo, QuestionNo), CONSTRAINT fkExamPaperDetail FOREIGN KEY (SerialNo) REFERENCES tblExamPapers (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- attendance at an internal exam of a subject (students by SqlBulkCopy: SerialNo, StudentId, Status P present / A absent)
CREATE TABLE IF NOT EXISTS tblInternalAttendance (SerialNo INT AUTO_INCREMENT PRIMARY KEY, SubjectId INT NOT NULL, ExamId INT NOT NULL, ExamDate DATE NULL,
  SectionId INT NOT NULL DEFAULT 1, UNIQUE KEY uqInternalAttendance (SubjectId, ExamId, SectionId),
  CONSTRAINT fkInternalAttSubject FOREIGN KEY (SubjectId) REFERENCES tblSubjects (SubjectId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblInternalAttendanceDetails (SerialNo INT NOT NULL, StudentId INT NOT NULL, Status CHAR(1) NOT NULL DEFAULT 'P', PRIMARY KEY (SerialNo, StudentId),
  CONSTRAINT fkInternalAttDetail FOREIGN KEY (SerialNo) REFERENCES tblInternalAttendance (SerialNo) ON DELETE CASCADE,
  CONSTRAINT fkInternalAttStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- certificates paid for and issued to a student (Certificate: B bonafide, C conduct, T transfer, M migration, S study, D duplicate memo, O other)
CREATE TABLE IF NOT EXISTS tblCertificateReceipts (SerialNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, Certificate CHAR(1) NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0,
  DOP DATE NOT NULL, Remarks VARCHAR(100) NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, KEY ixCertificateDOP (DOP),
  CONSTRAINT fkCertificateReceiptStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- results, invigilation, counselling, assignments, faculty requests and leaves
-- external marks of a course's branch and batch: uspSaveMarks registers (and makes) tblExtMarks_<course>_<branch>_<batch> with its
-- tblExtCredits_<..> (SqlBulkCopy: StudentId, SemesterId, SubjectId, MarksType I internal / E external, Marks (-1 absent), Grade, Credits, Result P/F,
-- HeldMonth, HeldYear; credits: StudentId, SemesterId, Credits, SGPA)
CREATE TABLE IF NOT EXISTS tblMarksTables (TableName VARCHAR(50) NOT NULL PRIMARY KEY, CourseId INT NOT NULL, BranchId INT NOT NULL, Batch INT NOT NULL,
  ShortNames VARCHAR(500) NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, UNIQUE KEY uqMarksTable (CourseId, BranchId, Batch)) ENGINE=InnoDB;
-- external max and pass marks of a course's regulation by subject type (SqlBulkCopy: CourseId, Regulation, SubjectType, MaxMarks, PassMarks)
CREATE TABLE IF NOT EXISTS tblExternalMaxMarks (CourseId INT NOT NULL, Regulation VARCHAR(15) NOT NULL, SubjectType CHAR(1) NOT NULL, MaxMarks INT NOT NULL DEFAULT 0,
  PassMarks INT NOT NULL DEFAULT 0, PRIMARY KEY (CourseId, Regulation, SubjectType)) ENGINE=InnoDB;
-- results of a class's subjects by faculty (SqlBulkCopy: SemesterId, SectionId, SubjectId, EmployeeId, Appeared, Passed, PassPercent)
CREATE TABLE IF NOT EXISTS tblFacultyAnalysis (SemesterId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1, SubjectId INT NOT NULL, EmployeeId INT NULL,
  Appeared INT NOT NULL DEFAULT 0, Passed INT NOT NULL DEFAULT 0, PassPercent DOUBLE NULL, PRIMARY KEY (SemesterId, SectionId, SubjectId)) ENGINE=InnoDB;
-- invigilation: duties and their remuneration (CalculationType U per unit / F fixed)
CREATE TABLE IF NOT EXISTS tblInvDesignations (DesigId INT AUTO_INCREMENT PRIMARY KEY, Designation VARCHAR(100) NOT NULL, Remunerated TINYINT(1) NOT NULL DEFAULT 0,
  CalculationType CHAR(1) NULL, MinimumAmount DOUBLE NOT NULL DEFAULT 0, AmountPerUnit DOUBLE NOT NULL DEFAULT 0, ApplyTA TINYINT(1) NOT NULL DEFAULT 0,
  ApplyDA TINYINT(1) NOT NULL DEFAULT 0, UNIQUE KEY uqInvDesignation (Designation)) ENGINE=InnoDB;
-- (SqlBulkCopy: SerialNo, InvDate, SubjectId, EmployeeId, DesigId, FromTime, ToTime, RoomNo); EmployeeId NULL: a date and subject posted with no staff
CREATE TABLE IF NOT EXISTS tblInvigilations (SerialNo INT NOT NULL PRIMARY KEY, InvDate DATE NOT NULL, SubjectId INT NULL, EmployeeId INT NULL, DesigId INT NULL,
  FromTime VARCHAR(10) NULL, ToTime VARCHAR(10) NULL, RoomNo VARCHAR(10) NULL, UNIQUE KEY uqInvigilation (InvDate, EmployeeId, SubjectId),
  CONSTRAINT fkInvEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkInvDesignation FOREIGN KEY (DesigId) REFERENCES tblInvDesignations (DesigId)) ENGINE=InnoDB;
-- roll numbers FromRollNo..ToRollNo of a class seated in a room for a subject's exam, as set SetId
CREATE TABLE IF NOT EXISTS tblSeatingPlanSets (SerialNo INT AUTO_INCREMENT PRIMARY KEY, EDate DATE NOT NULL, RoomNo VARCHAR(10) NOT NULL, CourseId INT NOT NULL,
  BranchId INT NOT NULL, SemesterId INT NOT NULL, Regulation VARCHAR(15) NULL, SubjectId INT NOT NULL, SetId INT NOT NULL DEFAULT 1, FromRollNo VARCHAR(15) NOT NULL,
  ToRollNo VARCHAR(15) NOT NULL, UNIQUE KEY uqSeatingPlanSet (EDate, RoomNo, SubjectId, SetId)) ENGINE=InnoDB;
ALTER TABLE tblSeatTypes ADD COLUMN IF NOT EXISTS ShortName VARCHAR(10) NULL INVISIBLE;
CREATE TABLE IF NOT EXISTS tblSpecializations (SerialNo INT AUTO_INCREMENT PRIMARY KEY, Specialization VARCHAR(50) NOT NULL, UNIQUE KEY uqSpecialization (Specialization)) ENGINE=InnoDB;
-- work a superior gives to staff (Status P pending / C completed), and the staff's responses
CREATE TABLE IF NOT EXISTS tblStaffAssignments (AssignmentNo INT NOT NULL PRIMARY KEY, Assignment VARCHAR(200) NOT NULL, AssignedBy INT NOT NULL,
  AssignedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, Attachments VARCHAR(300) NULL,
  CONSTRAINT fkStaffAssignmentBy FOREIGN KEY (AssignedBy) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStaffAssignmentDetails (AssignmentNo INT NOT NULL, EmployeeId INT NOT NULL, Status CHAR(1) NOT NULL DEFAULT 'P', Remarks VARCHAR(200) NULL,
  CompletedDate DATETIME NULL, PRIMARY KEY (AssignmentNo, EmployeeId),
  CONSTRAINT fkStaffAssignmentDetail FOREIGN KEY (AssignmentNo) REFERENCES tblStaffAssignments (AssignmentNo) ON DELETE CASCADE,
  CONSTRAINT fkStaffAssignmentEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStaffResponses (ResponseId INT NOT NULL PRIMARY KEY, AssignmentNo INT NOT NULL, EmployeeId INT NOT NULL, Response VARCHAR(200) NOT NULL,
  Attachments VARCHAR(300) NULL, ResponseDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CONSTRAINT fkStaffResponseDetail FOREIGN KEY (AssignmentNo, EmployeeId) REFERENCES tblStaffAssignmentDetails (AssignmentNo, EmployeeId)) ENGINE=InnoDB;
-- a period of an absent faculty's subject given to another on a date
CREATE TABLE IF NOT EXISTS tblClassSubstitutes (SNo INT AUTO_INCREMENT PRIMARY KEY, ADate DATE NOT NULL, Period INT NOT NULL, OldEmployeeId INT NULL, OldSubjectId INT NOT NULL,
  NewEmployeeId INT NOT NULL, NewSubjectId INT NULL, UNIQUE KEY uqClassSubstitute (ADate, Period, OldSubjectId),
  CONSTRAINT fkSubstituteNewEmployee FOREIGN KEY (NewEmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- a student's counsellor (one a student; SqlBulkCopy: StudentId, StaffId) and the counselling notes
CREATE TABLE IF NOT EXISTS tblStudentCounselling (StudentId INT NOT NULL PRIMARY KEY, StaffId INT NOT NULL, KEY ixCounsellingStaff (StaffId),
  CONSTRAINT fkCounsellingStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkCounsellingStaff FOREIGN KEY (StaffId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblCounsellingComments (CommentId INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, StaffId INT NOT NULL, StaffComments VARCHAR(500) NOT NULL,
  StdComments VARCHAR(500) NULL, CommentDate DATE NOT NULL, KEY ixCommentStudent (StudentId),
  CONSTRAINT fkCommentStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkCommentStaff FOREIGN KEY (StaffId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- faculty leave requests (LeaveId the kind of leave; Status Pending, Recommended by the HOD, Approved, Rejected, Cancelled) and the classes
-- a faculty asks others to take (Status P pending, A accepted)
CREATE TABLE IF NOT EXISTS tblLeaveRequests (SlNo INT AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, LeaveId INT NOT NULL, FromDate DATE NOT NULL, ToDate DATE NOT NULL,
  FN CHAR(1) NULL, AN CHAR(1) NULL, Reason VARCHAR(1000) NULL, Attachments VARCHAR(500) NULL, Status VARCHAR(20) NOT NULL DEFAULT 'Pending', HODRemarks VARCHAR(1000) NULL,
  PrincipalRemarks VARCHAR(1000) NULL, CancelledBy CHAR(1) NULL, AppliedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, KEY ixLeaveRequestEmp (EmployeeId, FromDate),
  CONSTRAINT fkLeaveRequestEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- assignments a faculty gives to students of a subject, the students', their remarks and marks, and the students' responses
CREATE TABLE IF NOT EXISTS tblStudentAssignments (ANumber INT NOT NULL PRIMARY KEY, Assignment VARCHAR(300) NOT NULL, EmployeeId INT NOT NULL, SubjectId INT NOT NULL,
  DueDate DATE NULL, Attachments VARCHAR(200) NULL, PostedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CONSTRAINT fkStudentAssignmentEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkStudentAssignmentSubject FOREIGN KEY (SubjectId) REFERENCES tblSubjects (SubjectId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStudentAssignmentDetails (ANumber INT NOT NULL, StudentId INT NOT NULL, Remarks VARCHAR(200) NULL, Marks INT NULL, PRIMARY KEY (ANumber, StudentId),
  CONSTRAINT fkStudentAssignmentDetail FOREIGN KEY (ANumber) REFERENCES tblStudentAssignments (ANumber) ON DELETE CASCADE,
  CONSTRAINT fkStudentAssignmentStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStudentAssignmentResponses (RNumber INT NOT NULL PRIMARY KEY, ANumber INT NOT NULL, StudentId INT NOT NULL, Attachments VARCHAR(200) NULL,
  Notes VARCHAR(200) NULL, ResponseDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CONSTRAINT fkStudentResponseDetail FOREIGN KEY (ANumber, StudentId) REFERENCES tblStudentAssignmentDetails (ANumber, StudentId)) ENGINE=InnoDB;
-- SMS log: one row a message, written by SqlBulkCopy in the column order of SMSProcess's table
CREATE TABLE IF NOT EXISTS tblSMSLog (Code VARCHAR(20) NULL, ReceipName VARCHAR(100) NULL, MobileNo VARCHAR(15) NOT NULL,
  SendingMessage VARCHAR(1000) NOT NULL, SendStatus TINYINT(1) NOT NULL DEFAULT 0, DOS DATETIME NOT NULL, SendBy INT NULL,
  SMSLogId INT AUTO_INCREMENT PRIMARY KEY, KEY ixSMSLogDOS (DOS)) ENGINE=InnoDB;
-- attendance (A) and marks (M) SMS sent for a class, on a date or for an exam
CREATE TABLE IF NOT EXISTS tblSMSSendStatus (SendStatusId INT AUTO_INCREMENT PRIMARY KEY, SMSFor CHAR(1) NOT NULL, BranchId INT NOT NULL,
  SemesterId INT NOT NULL, SectionId INT NOT NULL, ExamId INT NULL, DateOfAttendance DATE NULL, EmployeeId INT NOT NULL, SentOn DATETIME NOT NULL,
  CONSTRAINT fkSMSSendBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId)) ENGINE=InnoDB;
-- certificates, alumni, conferences, workshops, internships, locations, academic calendar, periods, class rooms
-- certificates asked of a course's students (SqlBulkCopy: CourseId, CId)
CREATE TABLE IF NOT EXISTS tblCoursesWithCertificates (CourseId INT NOT NULL, CId INT NOT NULL, PRIMARY KEY (CourseId, CId),
  CONSTRAINT fkCourseCertCourse FOREIGN KEY (CourseId) REFERENCES tblCourses (CourseId) ON DELETE CASCADE,
  CONSTRAINT fkCourseCertCertificate FOREIGN KEY (CId) REFERENCES tblCertificates (CId)) ENGINE=InnoDB;
-- alumni: names the history refers to (MasterType C company, D designation, H higher course, L college, P place), and what each does now (W working / S studying)
CREATE TABLE IF NOT EXISTS tblAlumniMasters (MasterId INT AUTO_INCREMENT PRIMARY KEY, MasterType CHAR(1) NOT NULL, MasterName VARCHAR(100) NOT NULL,
  UNIQUE KEY uqAlumniMaster (MasterType, MasterName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblAlumniHistory (SerialNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, PresentStatus CHAR(1) NOT NULL, CompanyId INT NULL,
  DesignationId INT NULL, Experience DOUBLE NULL, Package DOUBLE NULL, AlmCourseId INT NULL, CollegeId INT NULL, LocationId INT NULL, JoinDate DATE NULL, UserId INT NULL,
  CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, KEY ixAlumniStudent (StudentId),
  CONSTRAINT fkAlumniCompany FOREIGN KEY (CompanyId) REFERENCES tblAlumniMasters (MasterId), CONSTRAINT fkAlumniDesignation FOREIGN KEY (DesignationId) REFERENCES tblAlumniMasters (MasterId),
  CONSTRAINT fkAlumniCourse FOREIGN KEY (AlmCourseId) REFERENCES tblAlumniMasters (MasterId), CONSTRAINT fkAlumniCollege FOREIGN KEY (CollegeId) REFERENCES tblAlumniMasters (MasterId),
  CONSTRAINT fkAlumniLocation FOREIGN KEY (LocationId) REFERENCES tblAlumniMasters (MasterId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHolidays (HolidayId INT AUTO_INCREMENT PRIMARY KEY, HolidayName VARCHAR(100) NOT NULL, HolidayDate DATE NOT NULL, NoOfDays INT NOT NULL DEFAULT 1,
  UNIQUE KEY uqHolidayDate (HolidayDate)) ENGINE=InnoDB;
-- a faculty's assignments for an internal (sessional) exam of a subject and section; students' marks (SqlBulkCopy: ANumber, StudentId, Marks, Remarks)
CREATE TABLE IF NOT EXISTS tblSubjectInternalAssignments (Id INT AUTO_INCREMENT PRIMARY KEY, SubjectId INT NOT NULL, FacultyId INT NOT NULL, InternalId INT NOT NULL,
  SectionId INT NOT NULL DEFAULT 1, Assignment VARCHAR(500) NOT NULL, DueDate DATE NULL, Attachments VARCHAR(200) NULL, PostedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ixSubjectAssignment (SubjectId, InternalId, SectionId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStudentsAssignmentsDetails (ANumber INT NOT NULL, StudentId INT NOT NULL, Marks DOUBLE NULL, Remarks VARCHAR(200) NULL, PRIMARY KEY (ANumber, StudentId),
  CONSTRAINT fkSubjectAssignmentDetail FOREIGN KEY (ANumber) REFERENCES tblSubjectInternalAssignments (Id) ON DELETE CASCADE) ENGINE=InnoDB;
-- the month and year a batch's semester exam (R regular / S supplementary) was held
CREATE TABLE IF NOT EXISTS tblExamHeldDetails (CourseId INT NOT NULL, Batch INT NOT NULL, SemesterId INT NOT NULL, ExamType CHAR(1) NOT NULL DEFAULT 'R', HeldMonth INT NOT NULL,
  HeldYear INT NOT NULL, PRIMARY KEY (CourseId, Batch, SemesterId, ExamType, HeldMonth, HeldYear)) ENGINE=InnoDB;
-- internal marks of past semesters imported (rows by SqlBulkCopy into tbltempdata: RollNo, SubjectCode, Marks)
CREATE TABLE IF NOT EXISTS tbltempdata (RollNo VARCHAR(15) NULL, SubjectCode VARCHAR(15) NULL, Marks VARCHAR(10) NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblPreviousInternalMarks (StudentId INT NOT NULL, SubjectId INT NOT NULL, SemesterId INT NOT NULL, Marks DOUBLE NULL, UserId INT NULL,
  PRIMARY KEY (StudentId, SubjectId), CONSTRAINT fkPrevMarksStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- faculty development: venues and organizations named, conferences (ConferenceType as the page sends it), resource-person visits, workshops
CREATE TABLE IF NOT EXISTS tblVenues (VenueId INT AUTO_INCREMENT PRIMARY KEY, VenueName VARCHAR(100) NOT NULL, UNIQUE KEY uqVenueName (VenueName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblOrganizations (OrganizationId INT AUTO_INCREMENT PRIMARY KEY, OrganizationName VARCHAR(100) NOT NULL, UNIQUE KEY uqOrganizationName (OrganizationName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblFacultyConferences (SerialNo INT AUTO_INCREMENT PRIMARY KEY, FacultyId INT NOT NULL, Theme VARCHAR(200) NOT NULL, FromDate DATE NULL, ToDate DATE NULL,
  OrganizedBy INT NULL, VenueId INT NULL, Title VARCHAR(100) NULL, ConferenceType CHAR(1) NULL, UNIQUE KEY uqFacultyConference (FacultyId, Theme, FromDate),
  CONSTRAINT fkConferenceFaculty FOREIGN KEY (FacultyId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkConferenceOrganization FOREIGN KEY (OrganizedBy) REFERENCES tblOrganizations (OrganizationId),
  CONSTRAINT fkConferenceVenue FOREIGN KEY (VenueId) REFERENCES tblVenues (VenueId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblFacultyResourceVisits (SerialNo INT AUTO_INCREMENT PRIMARY KEY, FacultyId INT NOT NULL, Specialization VARCHAR(100) NOT NULL, VisitDate DATE NULL,
  Organization VARCHAR(100) NULL, Place VARCHAR(100) NULL, UNIQUE KEY uqResourceVisit (FacultyId, VisitDate, Organization),
  CONSTRAINT fkResourceVisitFaculty FOREIGN KEY (FacultyId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblFacultyWorkshops (SerialNo INT AUTO_INCREMENT PRIMARY KEY, FacultyId INT NOT NULL, Theme VARCHAR(200) NOT NULL, FromDate DATE NULL, ToDate DATE NULL,
  OrganizedBy INT NULL, VenueId INT NULL, WorkshopType CHAR(1) NULL, UNIQUE KEY uqFacultyWorkshop (FacultyId, Theme, FromDate),
  CONSTRAINT fkWorkshopFaculty FOREIGN KEY (FacultyId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkWorkshopOrganization FOREIGN KEY (OrganizedBy) REFERENCES tblOrganizations (OrganizationId),
  CONSTRAINT fkWorkshopVenue FOREIGN KEY (VenueId) REFERENCES tblVenues (VenueId)) ENGINE=InnoDB;
-- designations of committee members
CREATE TABLE IF NOT EXISTS tblComitteDesignations (DesignationId INT AUTO_INCREMENT PRIMARY KEY, Designation VARCHAR(50) NOT NULL, UNIQUE KEY uqComitteDesignation (Designation)) ENGINE=InnoDB;
INSERT IGNORE INTO tblComitteDesignations VALUES (1,'Chairman'),(2,'Convener'),(3,'Co-ordinator'),(4,'Member');
-- conferences a department holds: committees (SqlBulkCopy: SerialNo, ComitteNo, ComitteName), their students (SerialNo, ComitteNo, StudentId, Designation),
-- staff (uspsaveihconferencecomittestaff) and papers presented (SerialNo, PaperNo, PaperTitle, PresentedBy, Institution)
CREATE TABLE IF NOT EXISTS tblIHConferences (SerialNo INT AUTO_INCREMENT PRIMARY KEY, DepartmentId INT NOT NULL, Title VARCHAR(100) NOT NULL, Theme VARCHAR(200) NULL,
  Objective VARCHAR(200) NULL, FromDate DATE NULL, ToDate DATE NULL, Remarks VARCHAR(2000) NULL, NoOfAttended INT NOT NULL DEFAULT 0, NoOfPresentations INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqIHConference (DepartmentId, Title, FromDate), CONSTRAINT fkIHConferenceDepartment FOREIGN KEY (DepartmentId) REFERENCES tblDepartments (DepartmentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblihconferencecomittes (SerialNo INT NOT NULL, ComitteNo INT NOT NULL, ComitteName VARCHAR(100) NOT NULL, PRIMARY KEY (SerialNo, ComitteNo),
  CONSTRAINT fkIHConferenceComitte FOREIGN KEY (SerialNo) REFERENCES tblIHConferences (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblihconferencestudents (SerialNo INT NOT NULL, ComitteNo INT NOT NULL, StudentId INT NOT NULL, Designation VARCHAR(50) NULL,
  PRIMARY KEY (SerialNo, ComitteNo, StudentId), CONSTRAINT fkIHConferenceStudentComitte FOREIGN KEY (SerialNo, ComitteNo) REFERENCES tblihconferencecomittes (SerialNo, ComitteNo) ON DELETE CASCADE,
  CONSTRAINT fkIHConferenceStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblihconferencestaff (SerialNo INT NOT NULL, ComitteNo INT NOT NULL, StaffId INT NOT NULL, Designation VARCHAR(50) NULL,
  PRIMARY KEY (SerialNo, ComitteNo, StaffId), CONSTRAINT fkIHConferenceStaffComitte FOREIGN KEY (SerialNo, ComitteNo) REFERENCES tblihconferencecomittes (SerialNo, ComitteNo) ON DELETE CASCADE,
  CONSTRAINT fkIHConferenceStaff FOREIGN KEY (StaffId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblihnconferencepapers (SerialNo INT NOT NULL, PaperNo INT NOT NULL, PaperTitle VARCHAR(200) NOT NULL, PresentedBy VARCHAR(100) NULL,
  Institution VARCHAR(100) NULL, PRIMARY KEY (SerialNo, PaperNo), CONSTRAINT fkIHConferencePaper FOREIGN KEY (SerialNo) REFERENCES tblIHConferences (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- workshops a department holds, the same way
CREATE TABLE IF NOT EXISTS tblIHWorkshops (SerialNo INT AUTO_INCREMENT PRIMARY KEY, DepartmentId INT NOT NULL, Theme VARCHAR(200) NOT NULL, Objective VARCHAR(200) NULL,
  FromDate DATE NULL, ToDate DATE NULL, Remarks VARCHAR(2000) NULL, NoOfAttended INT NOT NULL DEFAULT 0, UNIQUE KEY uqIHWorkshop (DepartmentId, Theme, FromDate),
  CONSTRAINT fkIHWorkshopDepartment FOREIGN KEY (DepartmentId) REFERENCES tblDepartments (DepartmentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblihworkshopcomittes (SerialNo INT NOT NULL, ComitteNo INT NOT NULL, ComitteName VARCHAR(100) NOT NULL, PRIMARY KEY (SerialNo, ComitteNo),
  CONSTRAINT fkIHWorkshopComitte FOREIGN KEY (SerialNo) REFERENCES tblIHWorkshops (SerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblihworkshopstudents (SerialNo INT NOT NULL, ComitteNo INT NOT NULL, StudentId INT NOT NULL, Designation VARCHAR(50) NULL,
  PRIMARY KEY (SerialNo, ComitteNo, StudentId), CONSTRAINT fkIHWorkshopStudentComitte FOREIGN KEY (SerialNo, ComitteNo) REFERENCES tblihworkshopcomittes (SerialNo, ComitteNo) ON DELETE CASCADE,
  CONSTRAINT fkIHWorkshopStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblihworkshopstaff (SerialNo INT NOT NULL, ComitteNo INT NOT NULL, StaffId INT NOT NULL, Designation VARCHAR(50) NULL,
  PRIMARY KEY (SerialNo, ComitteNo, StaffId), CONSTRAINT fkIHWorkshopStaffComitte FOREIGN KEY (SerialNo, ComitteNo) REFERENCES tblihworkshopcomittes (SerialNo, ComitteNo) ON DELETE CASCADE,
  CONSTRAINT fkIHWorkshopStaff FOREIGN KEY (StaffId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblIndustrialTours (SerialNo INT AUTO_INCREMENT PRIMARY KEY, DepartmentId INT NOT NULL, IndustryName VARCHAR(100) NOT NULL, PlaceName VARCHAR(100) NULL,
  SemesterId INT NULL, BranchId INT NULL, StartDate DATE NULL, NoOfDays INT NOT NULL DEFAULT 1, Organizer INT NULL, UNIQUE KEY uqIndustrialTour (BranchId, SemesterId, IndustryName, StartDate),
  CONSTRAINT fkTourDepartment FOREIGN KEY (DepartmentId) REFERENCES tblDepartments (DepartmentId), CONSTRAINT fkTourBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId),
  CONSTRAINT fkTourOrganizer FOREIGN KEY (Organizer) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- scholarship (Vidya Deevena) amounts released to students a quarter, taken in from tblSchAppNoTemp (RollNo, ApplicationNo, Amount)
CREATE TABLE IF NOT EXISTS tblVidyaDeevena (SerialNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, ApplicationNo VARCHAR(30) NULL, AcademicYear INT NOT NULL, QuarterNo INT NOT NULL,
  RevenueId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, ReleasedOn DATE NULL, UserId INT NULL, UNIQUE KEY uqVidyaDeevena (StudentId, AcademicYear, QuarterNo),
  CONSTRAINT fkVidyaDeevenaStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- dates up to which syllabus coverage / attendance is verified for a class (SqlBulkCopy: CourseId, BranchId, SemesterId, SetDate as the page writes it)
CREATE TABLE IF NOT EXISTS tblsyllabuscoveragedate (CourseId INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NOT NULL, SetDate VARCHAR(30) NULL, PRIMARY KEY (BranchId, SemesterId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblattendanceverifydate (CourseId INT NOT NULL, BranchId INT NOT NULL, SemesterId INT NOT NULL, SetDate VARCHAR(30) NULL, PRIMARY KEY (BranchId, SemesterId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSyllabusCoverage (SerialNo INT AUTO_INCREMENT PRIMARY KEY, SubjectId INT NOT NULL, FacultyId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1, UpToDate DATE NULL,
  NopAsPerTT INT NULL, CNopAsOnDate INT NULL, NopEngaged INT NULL, NoUToBeCovered DOUBLE NULL, UnitsCovered DOUBLE NULL, UCoveredPercent DOUBLE NULL,
  FacultyRemarks VARCHAR(500) NULL, HODRemarks VARCHAR(500) NULL, BatchId INT NULL, UNIQUE KEY uqSyllabusCoverage (SubjectId, SectionId, UpToDate)) ENGINE=InnoDB;
-- work a faculty does besides teaching (WorkType D department / C college / S society; WorkPeriodType P from-to dates / A a year)
CREATE TABLE IF NOT EXISTS tblFacultyAdditionalWork (SerialNo INT AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, WorkType CHAR(1) NOT NULL, WorkPeriodType CHAR(1) NOT NULL,
  FromDate DATE NULL, ToDate DATE NULL, WorkYear INT NULL, NameOfWork VARCHAR(100) NOT NULL, WorkDescription VARCHAR(200) NULL,
  CONSTRAINT fkAdditionalWorkEmployee FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId) ON DELETE CASCADE) ENGINE=InnoDB;
-- states (S), districts (D), mandals (M), villages (V); ParentId the place above (0 for a state). SqlBulkCopy: LocationId, LocationName, LocationType, ParentId
CREATE TABLE IF NOT EXISTS tblLocations (LocationId INT NOT NULL PRIMARY KEY, LocationName VARCHAR(50) NOT NULL, LocationType CHAR(1) NOT NULL, ParentId INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqLocation (LocationType, ParentId, LocationName)) ENGINE=InnoDB;
-- kinds of staff leave (LType, IncPH include public holidays, ChkLE, ChkUpload as the page sends them)
CREATE TABLE IF NOT EXISTS tblLeaveTypes (LId INT AUTO_INCREMENT PRIMARY KEY, LName VARCHAR(150) NOT NULL, LSName VARCHAR(10) NOT NULL, HODLimit INT NOT NULL DEFAULT 0,
  LType CHAR(1) NULL, IncPH CHAR(1) NULL, ChkLE CHAR(1) NULL, ChkUpload CHAR(1) NULL, UNIQUE KEY uqLeaveName (LName), UNIQUE KEY uqLeaveShortName (LSName)) ENGINE=InnoDB;
-- internships of a class's students (SqlBulkCopy: SerialNo, StudentId)
CREATE TABLE IF NOT EXISTS tblInternships (SerialNo INT AUTO_INCREMENT PRIMARY KEY, Title VARCHAR(100) NOT NULL, Remarks VARCHAR(200) NULL, CourseId INT NOT NULL, BranchId INT NOT NULL,
  SemesterId INT NOT NULL, Batch INT NULL, CompanyId INT NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  CONSTRAINT fkInternshipBranch FOREIGN KEY (BranchId) REFERENCES tblBranches (BranchId), CONSTRAINT fkInternshipCompany FOREIGN KEY (CompanyId) REFERENCES tblCompanies (CompanyId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblInternshipDetails (SerialNo INT NOT NULL, StudentId INT NOT NULL, PRIMARY KEY (SerialNo, StudentId),
  CONSTRAINT fkInternshipDetail FOREIGN KEY (SerialNo) REFERENCES tblInternships (SerialNo) ON DELETE CASCADE,
  CONSTRAINT fkInternshipStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- fees the government pays for scholarship students, by proceedings (RefNo); what each student's share paid (SqlBulkCopy: SerialNo, StudentId, YearId, RevenueId, Amount)
CREATE TABLE IF NOT EXISTS tblGovtReceipts (SerialNo INT AUTO_INCREMENT PRIMARY KEY, RecDate DATE NOT NULL, TotalAmount INT NOT NULL DEFAULT 0, RefNo VARCHAR(20) NOT NULL, DDNo VARCHAR(15) NULL,
  DDDate DATE NULL, Bank VARCHAR(30) NULL, ScholarshipType CHAR(1) NULL, UserId INT NULL, UNIQUE KEY uqGovtRefNo (RefNo)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblGovtReceiptDetails (SerialNo INT NOT NULL, StudentId INT NOT NULL, YearId INT NOT NULL DEFAULT 0, RevenueId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0,
  PRIMARY KEY (SerialNo, StudentId, YearId, RevenueId), CONSTRAINT fkGovtReceiptDetail FOREIGN KEY (SerialNo) REFERENCES tblGovtReceipts (SerialNo) ON DELETE CASCADE,
  CONSTRAINT fkGovtReceiptStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- a semester's academic calendar (SqlBulkCopy: SemesterId, StartDate, EndDate, InstructionDescription, AcademicYear; dates as the page writes them)
CREATE TABLE IF NOT EXISTS tblAcadamicCalender (SemesterId INT NOT NULL, StartDate VARCHAR(30) NOT NULL, EndDate VARCHAR(30) NULL, InstructionDescription VARCHAR(200) NOT NULL,
  AcademicYear INT NULL, KEY ixCalenderSemester (SemesterId)) ENGINE=InnoDB;
-- class rooms and labs (SubjectType T class room / L lab; LabCodes the lab subjects' codes)
CREATE TABLE IF NOT EXISTS tblClassRooms (SNo INT AUTO_INCREMENT PRIMARY KEY, RoomNo VARCHAR(10) NOT NULL, CourseId INT NULL, YearId INT NULL, SubjectType CHAR(1) NOT NULL DEFAULT 'T',
  LabCodes VARCHAR(200) NULL, Benches INT NOT NULL DEFAULT 0, BenchRows INT NULL, BenchColumns INT NULL, BranchId INT NULL, SectionId INT NULL, UNIQUE KEY uqRoomNo (RoomNo)) ENGINE=InnoDB;
-- period timings of a year's branch (SqlBulkCopy: PeriodId, YearId, BranchId, PeriodNo, StartTime, EndTime); times come as a grid writes them
-- ('09:00 AM', '13:30') and are kept as HH:MM:SS text (trgPeriods*)
CREATE TABLE IF NOT EXISTS tblPeriods (PeriodId INT AUTO_INCREMENT PRIMARY KEY, YearId INT NULL, BranchId INT NOT NULL, PeriodNo INT NOT NULL, StartTime VARCHAR(11) NULL, EndTime VARCHAR(11) NULL,
  UNIQUE KEY uqPeriod (BranchId, YearId, PeriodNo)) ENGINE=InnoDB;
-- the name SaveUserLevelsAndPermissions' SqlBulkCopy gives tblUserLevelPermissions
CREATE OR REPLACE VIEW tblUserLevelsPermissions AS SELECT * FROM tblUserLevelPermissions;
-- bank and cash, salary heads and payslips, lesson plans, staff leaves, increments and promotions
CREATE TABLE IF NOT EXISTS tblAccountTransactions (TransId INT AUTO_INCREMENT PRIMARY KEY, TransType CHAR(1) NOT NULL, TransName VARCHAR(50) NOT NULL, TransDate DATE NOT NULL,
  Amount INT NOT NULL DEFAULT 0, Narration VARCHAR(100) NULL, KEY ixAccTransDate (TransType, TransDate)) ENGINE=InnoDB;
-- bills to clear (BillType P payable / R receivable), paid in part by BillClearing2
CREATE TABLE IF NOT EXISTS tblBills (BillId INT AUTO_INCREMENT PRIMARY KEY, BillType CHAR(1) NOT NULL, DepartmentId INT NULL, BillNo VARCHAR(20) NULL, BillDate DATE NULL,
  PartyName VARCHAR(100) NULL, Amount INT NOT NULL DEFAULT 0, Balance INT NOT NULL DEFAULT 0, Cleared TINYINT(1) NOT NULL DEFAULT 0, ClearedDate DATE NULL,
  PayMethod CHAR(2) NULL, BankId VARCHAR(50) NULL, DDNo VARCHAR(20) NULL, DDBranch VARCHAR(50) NULL, DDDate VARCHAR(11) NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblBankAccounts (AccNo VARCHAR(50) NOT NULL PRIMARY KEY, AccHolderName VARCHAR(100) NOT NULL, BankId INT NOT NULL, Branch VARCHAR(50) NULL,
  City VARCHAR(50) NULL, OpeningBalance INT NOT NULL DEFAULT 0, OpeningDate DATE NULL,
  CONSTRAINT fkBankAccBank FOREIGN KEY (BankId) REFERENCES tblBanks (BankId)) ENGINE=InnoDB;
-- TransType D deposit / W withdrawal (bank), R / P cash received / paid (AccNo NULL)
CREATE TABLE IF NOT EXISTS tblBankCashTransactions (SerialNo BIGINT AUTO_INCREMENT PRIMARY KEY, AccNo VARCHAR(50) NULL, TransType CHAR(1) NOT NULL, TransDate DATE NOT NULL,
  Amount INT NOT NULL DEFAULT 0, Narration VARCHAR(200) NULL, UserId INT NULL,
  CONSTRAINT fkBankCashAcc FOREIGN KEY (AccNo) REFERENCES tblBankAccounts (AccNo) ON UPDATE CASCADE) ENGINE=InnoDB;
-- given SQL: insert into tblcashonhand values(@OnDate,@Amount)
CREATE TABLE IF NOT EXISTS tblcashonhand (OnDate VARCHAR(30) NOT NULL, Amount INT NOT NULL DEFAULT 0) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblReceivedCheques (SerialNo INT AUTO_INCREMENT PRIMARY KEY, ChequeNo VARCHAR(20) NOT NULL, ChequeDate DATE NULL, BankName VARCHAR(100) NULL,
  Amount INT NOT NULL DEFAULT 0, ReceivedFrom VARCHAR(100) NULL, ReceivedOn DATE NULL, Status CHAR(1) NOT NULL DEFAULT 'P', ClearedOn DATE NULL, Remarks VARCHAR(200) NULL) ENGINE=InnoDB;
-- a faculty's teaching plan of a subject (SqlBulkCopy: EmployeeId, SubjectId, SectionId, UnitNo, ProbableDates, CompletedDates, Remarks)
CREATE TABLE IF NOT EXISTS tblTeachingPlan (EmployeeId INT NOT NULL, SubjectId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1, UnitNo INT NOT NULL DEFAULT 1,
  ProbableDates VARCHAR(150) NULL, CompletedDates VARCHAR(150) NULL, Remarks VARCHAR(2100) NULL, KEY ixTeachingPlan (EmployeeId, SubjectId, SectionId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDownloadDate (LastDownLoad DATETIME NULL) ENGINE=InnoDB;
-- opening leaves granted a year (SqlBulkCopy: Year, EmployeeId, LId, NoOfLeaves) and the balances carried (SqlBulkCopy: AcademicYear, EmployeeId, LId, OpeningLeaves)
-- (tblStaffLeaves is versioned by transaction, so uspsavestaffopeningleaves can tell the grants this transaction put in: RowStart not yet in mysql.transaction_registry)
CREATE TABLE IF NOT EXISTS tblStaffLeaves (Year INT NOT NULL, EmployeeId INT NOT NULL, LId INT NOT NULL, NoOfLeaves DECIMAL(6,2) NOT NULL DEFAULT 0,
  RowStart BIGINT UNSIGNED GENERATED ALWAYS AS ROW START INVISIBLE, RowEnd BIGINT UNSIGNED GENERATED ALWAYS AS ROW END INVISIBLE, PERIOD FOR SYSTEM_TIME (RowStart, RowEnd),
  PRIMARY KEY (Year, EmployeeId, LId), CONSTRAINT fkStaffLeavesEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkStaffLeavesType FOREIGN KEY (LId) REFERENCES tblLeaveTypes (LId)) ENGINE=InnoDB WITH SYSTEM VERSIONING;
CREATE TABLE IF NOT EXISTS tblstaffopeningleaves (AcademicYear INT NOT NULL, EmployeeId INT NOT NULL, LId INT NOT NULL, OpeningLeaves DECIMAL(6,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (AcademicYear, EmployeeId, LId), CONSTRAINT fkOpenLeavesEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkOpenLeavesType FOREIGN KEY (LId) REFERENCES tblLeaveTypes (LId)) ENGINE=InnoDB;
-- leaves a year by employee and leave type (SqlBulkCopy: EmployeeId, LId, NoOfLeaves)
CREATE TABLE IF NOT EXISTS tblLeaveRulesNew (EmployeeId INT NOT NULL, LId INT NOT NULL, NoOfLeaves DECIMAL(6,2) NOT NULL DEFAULT 0, PRIMARY KEY (EmployeeId, LId),
  CONSTRAINT fkLeaveRulesNewEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId), CONSTRAINT fkLeaveRulesNewType FOREIGN KEY (LId) REFERENCES tblLeaveTypes (LId)) ENGINE=InnoDB;
-- the one store of substitute requests: classes of a faculty (RequestedBy) taken by another (EmployeeId), Status P asked / A accepted;
-- a leave's substitutes by SqlBulkCopy (ID, LeaveSlno, ClassDate, Period, SubjectId, EmployeeId, Status: the first seven columns, RequestedBy
-- then taken from the leave by trigger trgSubstituteFacultyBy), or asked without a leave (uspSaveSubstituteRequest: no LeaveSlno)
CREATE TABLE IF NOT EXISTS tblSubstituteFaculty (ID INT AUTO_INCREMENT PRIMARY KEY, LeaveSlno INT NULL, ClassDate DATE NULL, Period INT NULL, SubjectId INT NULL, EmployeeId INT NOT NULL,
  Status CHAR(1) NOT NULL DEFAULT 'P', RequestedBy INT NULL, SectionId INT NOT NULL DEFAULT 1, SubstituteSubjectId INT NULL, RequestedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY ixSubstLeave (LeaveSlno), UNIQUE KEY uqSubstituteRequest (RequestedBy, ClassDate, Period),
  CONSTRAINT fkSubstFacEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId),
  CONSTRAINT fkSubstituteRequestBy FOREIGN KEY (RequestedBy) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- the same requests under their other name
CREATE OR REPLACE VIEW tblSubstituteRequests AS SELECT ID Id, RequestedBy, EmployeeId, ClassDate, Period, SubjectId, SectionId, Status, SubstituteSubjectId, RequestedOn,
  LeaveSlno FROM tblSubstituteFaculty;
-- loss of pay days (SqlBulkCopy: EmployeeId, LOPDate, NoOfDays)
CREATE TABLE IF NOT EXISTS tblLOPStaff (EmployeeId INT NOT NULL, LOPDate DATE NOT NULL, NoOfDays DECIMAL(4,2) NOT NULL DEFAULT 1, PRIMARY KEY (EmployeeId, LOPDate),
  CONSTRAINT fkLOPStaffEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- pay: head names, each employee's heads and deductions (SqlBulkCopy: EmployeeId, SalaryHeadId/DeductionId, Amount), deduction slabs
CREATE TABLE IF NOT EXISTS tblSalaryHeadsMaster (SalHeadId INT AUTO_INCREMENT PRIMARY KEY, SalHeadName VARCHAR(50) NOT NULL, IsAmtOrPercent CHAR(1) NOT NULL DEFAULT 'A',
  UNIQUE KEY uqSalHeadName (SalHeadName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeeSalary (EmployeeId INT NOT NULL, SalaryHeadId INT NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0, PRIMARY KEY (EmployeeId, SalaryHeadId),
  CONSTRAINT fkEmpSalaryEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeeSalaryDeductions (EmployeeId INT NOT NULL, DeductionId INT NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0, PRIMARY KEY (EmployeeId, DeductionId),
  CONSTRAINT fkEmpSalDedEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId), CONSTRAINT fkEmpSalDedHead FOREIGN KEY (DeductionId) REFERENCES tblDeductionHeads (DeductionId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDeductionCriteria (Id INT AUTO_INCREMENT PRIMARY KEY, DeductionId INT NOT NULL, FromAmt DOUBLE NOT NULL DEFAULT 0, ToAmt DOUBLE NOT NULL DEFAULT 0,
  DedAmt DOUBLE NOT NULL DEFAULT 0, DedPer DOUBLE NOT NULL DEFAULT 0, UNIQUE KEY uqDedCriteria (DeductionId, FromAmt),
  CONSTRAINT fkDedCriteriaHead FOREIGN KEY (DeductionId) REFERENCES tblDeductionHeads (DeductionId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeesRelaxationDays (EmployeeId INT NOT NULL PRIMARY KEY, RelaxDays INT NOT NULL DEFAULT 0,
  CONSTRAINT fkRelaxDaysEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- payslips of a month (YearMonth as the code writes it, M/yyyy) and their lines (SqlBulkCopy: PayslipId, HeadName, Amount, Type E/D, SeqNo)
CREATE TABLE IF NOT EXISTS tblPaySlipMaster (PaySlipId INT AUTO_INCREMENT PRIMARY KEY, YearMonth VARCHAR(10) NOT NULL, EmpCode VARCHAR(20) NOT NULL, EmpName VARCHAR(100) NOT NULL,
  EmpType VARCHAR(20) NULL, Department VARCHAR(100) NULL, DOJ VARCHAR(100) NULL, Designation VARCHAR(100) NULL, LopDays DOUBLE NOT NULL DEFAULT 0, NoOfDaysPaid DOUBLE NOT NULL DEFAULT 0,
  UNIQUE KEY uqPaySlip (YearMonth, EmpCode)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblPaySlipDetails (PayslipId INT NOT NULL, HeadName VARCHAR(50) NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0, Type CHAR(1) NOT NULL, SeqNo INT NOT NULL DEFAULT 0,
  KEY ixPaySlipDet (PayslipId), CONSTRAINT fkPaySlipDet FOREIGN KEY (PayslipId) REFERENCES tblPaySlipMaster (PaySlipId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblGreetingViewStatus (Number VARCHAR(25) NOT NULL, ViewedOn DATE NOT NULL, PRIMARY KEY (Number, ViewedOn)) ENGINE=InnoDB;
-- lesson plans: chapters and parts of a unit, a session's plan (SqlBulkCopy into tblLessonPlan in this column order; BL/JL/IL: book, journal and web references), sessions held
CREATE TABLE IF NOT EXISTS tblLPChapters (ChapterId INT AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, SectionId INT NOT NULL, SubjectId INT NOT NULL, UnitId INT NOT NULL,
  ChapterName VARCHAR(300) NOT NULL, UNIQUE KEY uqLPChapter (SubjectId, SectionId, UnitId, ChapterName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLPParts (PartId INT AUTO_INCREMENT PRIMARY KEY, ChapterId INT NOT NULL, EmployeeId INT NOT NULL, SectionId INT NOT NULL, SubjectId INT NOT NULL, UnitId INT NOT NULL,
  PartName VARCHAR(300) NOT NULL, UNIQUE KEY uqLPPart (ChapterId, PartName), CONSTRAINT fkLPPartChapter FOREIGN KEY (ChapterId) REFERENCES tblLPChapters (ChapterId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLessonPlan (SubjectId INT NOT NULL, SessionId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1, FacultyId INT NULL, Unit VARCHAR(50) NULL, Chapter VARCHAR(300) NULL,
  Part VARCHAR(300) NULL, Introduction VARCHAR(1000) NULL, KA VARCHAR(500) NULL, KB VARCHAR(500) NULL, KC VARCHAR(500) NULL, KD VARCHAR(500) NULL, KE VARCHAR(500) NULL, KF VARCHAR(500) NULL,
  VA VARCHAR(500) NULL, HO VARCHAR(500) NULL, PP VARCHAR(500) NULL,
  BL1_Sec1 VARCHAR(200) NULL, BL1_Sec2 VARCHAR(200) NULL, BL1_Sec3 VARCHAR(200) NULL, BL1Pages VARCHAR(50) NULL, BL2_Sec1 VARCHAR(200) NULL, BL2_Sec2 VARCHAR(200) NULL, BL2_Sec3 VARCHAR(200) NULL, BL2Pages VARCHAR(50) NULL, JL1_Sec1 VARCHAR(200) NULL, JL1_Sec2 VARCHAR(200) NULL, JL1_Sec3 VARCHAR(200) NULL, JL1Pages VARCHAR(50) NULL,
  JL2_Sec1 VARCHAR(200) NULL, JL2_Sec2 VARCHAR(200) NULL, JL2_Sec3 VARCHAR(200) NULL, JL2Pages VARCHAR(50) NULL, IL1_Sec1 VARCHAR(200) NULL, IL1_Sec2 VARCHAR(200) NULL, IL1_Sec3 VARCHAR(200) NULL, IL1Pages VARCHAR(50) NULL, IL2_Sec1 VARCHAR(200) NULL, IL2_Sec2 VARCHAR(200) NULL, IL2_Sec3 VARCHAR(200) NULL, IL2Pages VARCHAR(50) NULL, CRQA VARCHAR(500) NULL, CRQB VARCHAR(500) NULL, CRQC VARCHAR(500) NULL, CRQD VARCHAR(500) NULL, CRQE VARCHAR(500) NULL,
  CRQF VARCHAR(500) NULL, CRQG VARCHAR(500) NULL, CRQH VARCHAR(500) NULL, CRQI VARCHAR(500) NULL, HomeWork VARCHAR(500) NULL, PreparedBy VARCHAR(100) NULL, UpdatedBy VARCHAR(100) NULL,
  KEY ixLessonPlan (SubjectId, SectionId, SessionId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSessionConduct (SerialNo INT AUTO_INCREMENT PRIMARY KEY, SubjectId INT NOT NULL, FacultyId INT NOT NULL, SessionId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1,
  ConductedOn DATE NOT NULL, Verified TINYINT(1) NOT NULL DEFAULT 0, Remarks VARCHAR(100) NULL, UNIQUE KEY uqSessionConduct (SubjectId, SectionId, SessionId)) ENGINE=InnoDB;
-- session-wise plan (SqlBulkCopy: SubjectId, EmployeeId, SectionId, SessionNo, UnitNo, Topics, PDate)
CREATE TABLE IF NOT EXISTS tblLPlan (SubjectId INT NOT NULL, EmployeeId INT NOT NULL, SectionId INT NOT NULL DEFAULT 1, SessionNo INT NOT NULL, UnitNo VARCHAR(20) NULL, Topics VARCHAR(1000) NULL,
  PDate DATE NULL, KEY ixLPlan (SubjectId, SectionId, SessionNo)) ENGINE=InnoDB;
-- transport and hostel subscriptions of staff (SqlBulkCopy: EmployeeId, Route, Halt, FromDate / EmployeeId, HostelId, RoomNo, FromDate)
CREATE TABLE IF NOT EXISTS tblEmployeeHalts (EmployeeId INT NOT NULL, Route VARCHAR(150) NULL, Halt VARCHAR(150) NULL, FromDate DATE NULL, Status CHAR(1) NOT NULL DEFAULT 'A',
  ToDate DATE NULL, Remarks VARCHAR(250) NULL, KEY ixEmpHalts (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmpHostelRegistration (EmployeeId INT NOT NULL, HostelId INT NOT NULL, RoomNo VARCHAR(150) NULL, FromDate DATE NULL, Status CHAR(1) NOT NULL DEFAULT 'A',
  ToDate DATE NULL, Remarks VARCHAR(250) NULL, KEY ixEmpHostel (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblEmployeeIncrements (SerialNo INT AUTO_INCREMENT PRIMARY KEY, EmployeeId INT NOT NULL, IncMonthYear DATE NOT NULL, Amount INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqIncrement (EmployeeId, IncMonthYear), CONSTRAINT fkIncrementEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
-- SqlBulkCopy: SerialNo, EmployeeId, OldDesignationId, NewDesignationId, PromotionDate, Remarks
CREATE TABLE IF NOT EXISTS tblemployeepromotion (SerialNo INT NOT NULL PRIMARY KEY, EmployeeId INT NOT NULL, OldDesignationId INT NULL, NewDesignationId INT NOT NULL, PromotionDate DATE NULL,
  Remarks VARCHAR(200) NULL, CONSTRAINT fkPromotionEmp FOREIGN KEY (EmployeeId) REFERENCES tblEmployees (EmployeeId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblBookReservations (SlNo INT AUTO_INCREMENT PRIMARY KEY, RollNo VARCHAR(15) NULL, EmployeeId INT NULL, TitleId INT NOT NULL, AuthorId INT NULL,
  ReservedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, Remarks VARCHAR(200) NULL) ENGINE=InnoDB;
-- hostel outings and mess, revenue and expenditure heads, accounts receipts and expenditures, day book, labs and consumables
CREATE TABLE IF NOT EXISTS tblHostels (HostelId INT AUTO_INCREMENT PRIMARY KEY, HostelName VARCHAR(150) NOT NULL, HostelType VARCHAR(25) NULL,
  UNIQUE KEY uqHostelName (HostelName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelRoomTypes (TypeId INT AUTO_INCREMENT PRIMARY KEY, RoomType VARCHAR(20) NOT NULL, Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
  UNIQUE KEY uqHostelRoomType (RoomType)) ENGINE=InnoDB;
-- outings and leaves of hostel students (TransType O outing / L leave); SqlBulkCopy: SerialNo, RollNo, TransType, OutingDate, ExpectedReturn,
-- PermittedBy, Remarks, ReturnDate; ReturnDate is kept as yyyy-mm-dd hh:mm:ss text (the given SQL writes it as text)
CREATE TABLE IF NOT EXISTS tblHostelOuting (SerialNo INT NOT NULL PRIMARY KEY, RollNo VARCHAR(15) NOT NULL, TransType CHAR(1) NOT NULL DEFAULT 'O',
  OutingDate DATETIME NOT NULL, ExpectedReturn DATETIME NOT NULL, PermittedBy VARCHAR(50) NULL, Remarks VARCHAR(200) NULL, ReturnDate VARCHAR(30) NULL,
  KEY ixOutingRollNo (RollNo), KEY ixOutingDate (OutingDate)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblRevenueHeadGroups (GroupId INT AUTO_INCREMENT PRIMARY KEY, GroupName VARCHAR(50) NOT NULL, UNIQUE KEY uqRevenueGroup (GroupName)) ENGINE=InnoDB;
-- receipts of the accounts (RevenueId: the first head; a receipt of several heads has its lines in tblAccReceiptDetails)
CREATE TABLE IF NOT EXISTS tblAccReceipts (SlNo INT AUTO_INCREMENT PRIMARY KEY, ReceiptNo VARCHAR(20) NULL, RevenueId INT NOT NULL, Amount INT NOT NULL DEFAULT 0,
  DOP DATE NOT NULL, PayMethod CHAR(2) NULL, BankId INT NULL, DDNo VARCHAR(20) NULL, Branch VARCHAR(50) NULL, DDDate DATE NULL, Narration VARCHAR(200) NULL,
  ReceivedFrom VARCHAR(50) NULL, StudentId INT NULL, IsCollegeReceipt TINYINT(1) NOT NULL DEFAULT 1, GroupId INT NULL, ReceivedBy CHAR(1) NULL, UserId INT NULL,
  ChequeStatus VARCHAR(10) NULL, ChequeRemarks VARCHAR(50) NULL, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uqAccReceiptNo (ReceiptNo), KEY ixAccReceiptDate (DOP)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblAccReceiptDetails (SlNo INT NOT NULL, RevenueId INT NOT NULL, Amount INT NOT NULL DEFAULT 0, PRIMARY KEY (SlNo, RevenueId),
  KEY ixAccReceiptHead (RevenueId), CONSTRAINT fkAccReceiptDetail FOREIGN KEY (SlNo) REFERENCES tblAccReceipts (SlNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- payments of the accounts (ExpenditureId 255: fee refund, RefundSlNo the due refunded); BankId is the college bank account paid from
CREATE TABLE IF NOT EXISTS tblAccExpenditures (SlNo INT AUTO_INCREMENT PRIMARY KEY, VoucherNo VARCHAR(20) NULL, ExpenditureId INT NOT NULL, Amount INT NOT NULL DEFAULT 0,
  DOP DATE NOT NULL, PayMethod CHAR(2) NULL, BankId VARCHAR(50) NULL, DDNo VARCHAR(50) NULL, Branch VARCHAR(50) NULL, DDDate DATE NULL, Narration VARCHAR(200) NULL,
  PaidTo VARCHAR(50) NULL, UserId INT NULL, RefundSlNo INT NULL, ChequeIssued TINYINT(1) NOT NULL DEFAULT 0, CreatedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UNIQUE KEY uqAccVoucherNo (VoucherNo), KEY ixAccExpDate (DOP), KEY ixAccExpHead (ExpenditureId)) ENGINE=InnoDB;
-- grants the exam cell receives (ReceivedFrom U university / C college)
CREATE TABLE IF NOT EXISTS tblExamGrants (GrantId INT AUTO_INCREMENT PRIMARY KEY, GrantAmount INT NOT NULL DEFAULT 0, GrantDate DATE NOT NULL, PayMethod CHAR(2) NULL,
  BankId INT NULL, DDNo VARCHAR(20) NULL, Branch VARCHAR(50) NULL, DDDate DATE NULL, Narration VARCHAR(200) NULL, ReceivedFrom CHAR(1) NULL) ENGINE=InnoDB;
-- fee refunds paid (details by SqlBulkCopy with mappings: RefNo, FeeDuesSlno, Amount)
CREATE TABLE IF NOT EXISTS tblRefunds (RefId INT AUTO_INCREMENT PRIMARY KEY, ChequeNo VARCHAR(50) NULL, BankId INT NULL, RefundDate DATE NULL, Narration VARCHAR(150) NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblRefundDetails (RefNo INT NOT NULL, FeeDuesSlno INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, KEY ixRefundNo (RefNo),
  CONSTRAINT fkRefundDetail FOREIGN KEY (RefNo) REFERENCES tblRefunds (RefId) ON DELETE CASCADE) ENGINE=InnoDB;
-- hostel students' leaving (the stay in tblHostelStudents is marked L)
CREATE TABLE IF NOT EXISTS tblHostelDeRegistrations (SerialNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, RollNo VARCHAR(15) NOT NULL, DeRegDate DATE NULL,
  ReturnAmount DOUBLE NOT NULL DEFAULT 0, Remarks VARCHAR(200) NULL, CONSTRAINT fkHDeRegStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
-- hostel data brought from another database (ExportHostelData: SqlBulkCopy of the two tables of uspGetDataToHostelDataImport); uspimporthostelreceipts moves them in
CREATE TABLE IF NOT EXISTS tblHostelRegistration (StudentId INT NOT NULL, HostelId INT NOT NULL, RoomNo VARCHAR(4) NOT NULL, MenuType CHAR(1) NULL, JoinDate DATE NULL,
  CautionDeposit INT NOT NULL DEFAULT 0, AmountPaid INT NOT NULL DEFAULT 0) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblTempHostelReceipts (StudentId INT NOT NULL, MonthName VARCHAR(5) NULL, TotalAmount INT NOT NULL DEFAULT 0, AmountPaid INT NOT NULL DEFAULT 0,
  CautionDeposit INT NOT NULL DEFAULT 0, PaidOn DATE NOT NULL) ENGINE=InnoDB;
-- exam cell payments (PaidFrom U university grant / C college)
CREATE TABLE IF NOT EXISTS tblExamExpenditures (ExpId INT AUTO_INCREMENT PRIMARY KEY, ExpAmount DOUBLE NOT NULL DEFAULT 0, ExpDate DATE NOT NULL, PayMethod CHAR(2) NULL, BankId INT NULL,
  DDNo VARCHAR(20) NULL, Branch VARCHAR(50) NULL, DDDate DATE NULL, Narration VARCHAR(200) NULL, PaidTo VARCHAR(50) NULL, PaidFrom CHAR(1) NULL) ENGINE=InnoDB;
-- laboratories of departments and the consumables their equipment (tblLabEquipment) uses (SqlBulkCopy: equipmentid, consumableid)
CREATE TABLE IF NOT EXISTS tblLabs (LabId INT AUTO_INCREMENT PRIMARY KEY, DepartmentId INT NOT NULL, LabName VARCHAR(100) NOT NULL, UNIQUE KEY uqLabName (DepartmentId, LabName),
  CONSTRAINT fkLabDepartment FOREIGN KEY (DepartmentId) REFERENCES tblDepartments (DepartmentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStoresUnits (UnitId INT AUTO_INCREMENT PRIMARY KEY, UnitName VARCHAR(200) NOT NULL, UNIQUE KEY uqUnitName (UnitName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblConsumables (ConsumableId INT AUTO_INCREMENT PRIMARY KEY, ConsumableName VARCHAR(100) NOT NULL, UnitId INT NULL, UNIQUE KEY uqConsumableName (ConsumableName),
  CONSTRAINT fkConsumableUnit FOREIGN KEY (UnitId) REFERENCES tblStoresUnits (UnitId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblequipmentwiseconsumables (EquipmentId INT NOT NULL, ConsumableId INT NOT NULL, PRIMARY KEY (EquipmentId, ConsumableId),
  CONSTRAINT fkEquipConsumable FOREIGN KEY (ConsumableId) REFERENCES tblConsumables (ConsumableId) ON DELETE CASCADE) ENGINE=InnoDB;
-- the categorised stores (CatType: the kind of goods, e.g. G general, L lab); items, their stock and the adjustments of it to a counted stock
CREATE TABLE IF NOT EXISTS tblStoresCategories (CatId INT AUTO_INCREMENT PRIMARY KEY, CatName VARCHAR(200) NOT NULL, CatType CHAR(1) NULL, UNIQUE KEY uqStoresCatName (CatName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStoresSubCategories (SubCatId INT AUTO_INCREMENT PRIMARY KEY, SubCatName VARCHAR(200) NOT NULL, CatId INT NOT NULL, UNIQUE KEY uqStoresSubCat (CatId, SubCatName),
  CONSTRAINT fkSubCatCat FOREIGN KEY (CatId) REFERENCES tblStoresCategories (CatId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStoresItems (ItemId INT AUTO_INCREMENT PRIMARY KEY, ItemName VARCHAR(200) NOT NULL, CatId INT NOT NULL, SubCatId INT NULL, UnitId INT NULL,
  EstPrice DOUBLE NOT NULL DEFAULT 0, UNIQUE KEY uqStoresItem (CatId, ItemName), CONSTRAINT fkItemCat FOREIGN KEY (CatId) REFERENCES tblStoresCategories (CatId),
  CONSTRAINT fkItemSubCat FOREIGN KEY (SubCatId) REFERENCES tblStoresSubCategories (SubCatId), CONSTRAINT fkItemUnit FOREIGN KEY (UnitId) REFERENCES tblStoresUnits (UnitId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStoresStock (ItemId INT NOT NULL PRIMARY KEY, Quantity DOUBLE NOT NULL DEFAULT 0,
  CONSTRAINT fkStockItem FOREIGN KEY (ItemId) REFERENCES tblStoresItems (ItemId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblStockAdjustments (SerialNo INT AUTO_INCREMENT PRIMARY KEY, ItemId INT NOT NULL, OldQuantity DOUBLE NOT NULL DEFAULT 0, ActualQuantity DOUBLE NOT NULL DEFAULT 0,
  UserId VARCHAR(50) NULL, AdjustedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP, CONSTRAINT fkAdjItem FOREIGN KEY (ItemId) REFERENCES tblStoresItems (ItemId) ON DELETE CASCADE) ENGINE=InnoDB;
-- opening stock (SqlBulkCopy of uspgetstoresopstock's rows: itemid, opstock, stockason, itemname, unitname)
CREATE TABLE IF NOT EXISTS tblstoresopstock (ItemId INT NOT NULL PRIMARY KEY, OpStock DOUBLE NOT NULL DEFAULT 0, StockAsOn DATE NULL, ItemName VARCHAR(200) NULL, UnitName VARCHAR(200) NULL) ENGINE=InnoDB;
-- budgets of departments a year (SqlBulkCopy of uspGetBudgetDetails's rows: BudYear, DepartmentId, Amount, DepartmentName)
CREATE TABLE IF NOT EXISTS tblbudgetmaster (BudYear VARCHAR(12) NOT NULL, DepartmentId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, DepartmentName VARCHAR(100) NULL,
  PRIMARY KEY (BudYear, DepartmentId)) ENGINE=InnoDB;
-- items issued to departments against indents, and what departments consumed (details by SqlBulkCopy: ConsumptionId, ItemId, Quantity)
CREATE TABLE IF NOT EXISTS tblStoresIssues (SerialNo INT AUTO_INCREMENT PRIMARY KEY, IndentId INT NOT NULL, ItemId INT NOT NULL, Quantity DOUBLE NOT NULL DEFAULT 0,
  IssueDate DATE NOT NULL, Remarks VARCHAR(200) NULL, KEY ixStoresIssueIndent (IndentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tbldeptconsumes (ConsumptionId INT AUTO_INCREMENT PRIMARY KEY, DepartmentId INT NOT NULL, ConsumedOn DATE NOT NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tbldeptconsumesdetails (ConsumptionId INT NOT NULL, ItemId INT NOT NULL, Quantity DOUBLE NOT NULL DEFAULT 0, PRIMARY KEY (ConsumptionId, ItemId),
  CONSTRAINT fkConsumeDet FOREIGN KEY (ConsumptionId) REFERENCES tbldeptconsumes (ConsumptionId) ON DELETE CASCADE) ENGINE=InnoDB;

-- stores, transport, hostel rooms and bills
CREATE TABLE IF NOT EXISTS tblStationeryTypes (StationeryId INT NOT NULL PRIMARY KEY, StationeryType VARCHAR(100) NOT NULL, UNIQUE KEY uqStationeryType (StationeryType)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblItems (ItemId INT NOT NULL, ItemType CHAR(1) NOT NULL, ItemName VARCHAR(100) NOT NULL, PRIMARY KEY (ItemId, ItemType), UNIQUE KEY uqItemName (ItemType, ItemName)) ENGINE=InnoDB;
-- Category: S stationery, F furniture, O other items, C computers; CatId/SubCatId/ItemId: what a supplier of the categorised stores supplies
CREATE TABLE IF NOT EXISTS tblSuppliers (SupplierId INT NOT NULL PRIMARY KEY, SupplierName VARCHAR(100) NOT NULL, Location VARCHAR(50) NULL, Address VARCHAR(200) NULL,
  ContactPerson VARCHAR(100) NULL, Phone VARCHAR(15) NULL, EmailId VARCHAR(50) NULL, Website VARCHAR(50) NULL, Category CHAR(1) NULL, CatId INT NULL, SubCatId INT NULL, ItemId INT NULL,
  UNIQUE KEY uqSupplierName (SupplierName)) ENGINE=InnoDB;
-- issues of stationery / other items to departments: the detail rows are bulk-copied (IssueId, item, quantity)
CREATE TABLE IF NOT EXISTS tblDeptStationeryIssues (IssueId INT NOT NULL PRIMARY KEY, DepartmentId INT NOT NULL, IssueDate DATE NOT NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDeptStationeryIssueDetails (IssueId INT NOT NULL, StationeryId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, PRIMARY KEY (IssueId, StationeryId),
  CONSTRAINT fkStatIssue FOREIGN KEY (IssueId) REFERENCES tblDeptStationeryIssues (IssueId) ON DELETE CASCADE,
  CONSTRAINT fkStatIssueItem FOREIGN KEY (StationeryId) REFERENCES tblStationeryTypes (StationeryId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDeptOtherItemsIssues (IssueId INT NOT NULL PRIMARY KEY, DepartmentId INT NOT NULL, IssueDate DATE NOT NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDeptOtherItemsIssueDetails (IssueId INT NOT NULL, ItemId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, PRIMARY KEY (IssueId, ItemId),
  CONSTRAINT fkOtherIssue FOREIGN KEY (IssueId) REFERENCES tblDeptOtherItemsIssues (IssueId) ON DELETE CASCADE) ENGINE=InnoDB;
-- indents of departments (IndentType S stationery, F furniture, O others, C computers); details bulk-copied (IndentId, item, quantity, ...)
CREATE TABLE IF NOT EXISTS tblIndents (IndentId INT NOT NULL PRIMARY KEY, IndentType CHAR(1) NULL, DepartmentId INT NOT NULL, IndentDate DATE NOT NULL, CatId INT NULL, SubCatId INT NULL,
  Status CHAR(1) NOT NULL DEFAULT 'P') ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblIndentsDetails (IndentId INT NOT NULL, ItemId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, IssuedQuantity INT NOT NULL DEFAULT 0, Remarks VARCHAR(200) NULL,
  PRIMARY KEY (IndentId, ItemId), CONSTRAINT fkIndentDet FOREIGN KEY (IndentId) REFERENCES tblIndents (IndentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSystemsIndentsDetails (IndentId INT NOT NULL, HardwareId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, Specification VARCHAR(200) NULL,
  IssuedQuantity INT NOT NULL DEFAULT 0, PRIMARY KEY (IndentId, HardwareId), CONSTRAINT fkSysIndentDet FOREIGN KEY (IndentId) REFERENCES tblIndents (IndentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblPurchaseOrders (POId INT NOT NULL PRIMARY KEY, DepartmentId INT NOT NULL, PONo VARCHAR(10) NOT NULL, Category CHAR(1) NULL, SupplierId INT NOT NULL,
  PODate DATE NOT NULL, CategoryId INT NULL, SubCatId INT NULL, TotalAmount DOUBLE NULL, DiscountAmount DOUBLE NULL, VatPercent DOUBLE NULL, UNIQUE KEY uqPONo (PONo),
  CONSTRAINT fkPOSupplier FOREIGN KEY (SupplierId) REFERENCES tblSuppliers (SupplierId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblPurchaseOrderDetails (PurchaseOrderId INT NOT NULL, ItemId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, Rate DOUBLE NOT NULL DEFAULT 0,
  PRIMARY KEY (PurchaseOrderId, ItemId), CONSTRAINT fkPODet FOREIGN KEY (PurchaseOrderId) REFERENCES tblPurchaseOrders (POId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblReceipts (ReceiptId INT NOT NULL PRIMARY KEY, POId INT NOT NULL, BillNo VARCHAR(20) NULL, BillDate DATE NULL, DCNo VARCHAR(20) NULL, DCDate DATE NULL,
  GrnNo INT NULL, GrnDate DATE NULL, Total INT NULL, MiscCharges INT NULL, CONSTRAINT fkReceiptPO FOREIGN KEY (POId) REFERENCES tblPurchaseOrders (POId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblReceiptDetails (ReceiptID INT NOT NULL, ItemId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, Rate DOUBLE NOT NULL DEFAULT 0, PRIMARY KEY (ReceiptID, ItemId),
  CONSTRAINT fkReceiptDet FOREIGN KEY (ReceiptID) REFERENCES tblReceipts (ReceiptId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblCentralStoresStock (Category VARCHAR(10) NOT NULL, ItemId INT NOT NULL, Stock INT NOT NULL DEFAULT 0, PRIMARY KEY (Category, ItemId)) ENGINE=InnoDB;
-- laboratory equipment and experiments
CREATE TABLE IF NOT EXISTS tblLabEquipment (EquipmentId INT NOT NULL PRIMARY KEY, EquipmentType VARCHAR(100) NOT NULL, InstallDate DATE NULL, ContactName VARCHAR(75) NULL,
  Phone VARCHAR(20) NULL, Mobile VARCHAR(20) NULL, LastService DATE NULL, NextService DATE NULL, Remarks VARCHAR(200) NULL, LabId INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqLabEquipment (LabId, EquipmentType)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDeptEquipment (EquipmentId INT NOT NULL, DepartmentId INT NOT NULL, LabId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, CalibratedOn DATE NULL,
  Remarks VARCHAR(200) NULL, PRIMARY KEY (EquipmentId, DepartmentId, LabId), CONSTRAINT fkDeptEquipment FOREIGN KEY (EquipmentId) REFERENCES tblLabEquipment (EquipmentId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblLabExperiments (ExperimentId INT NOT NULL PRIMARY KEY, LabId INT NOT NULL, Experiment VARCHAR(50) NOT NULL, Description VARCHAR(200) NULL,
  EquipmentIds VARCHAR(20) NULL, UNIQUE KEY uqLabExperiment (LabId, Experiment)) ENGINE=InnoDB;
-- transport
CREATE TABLE IF NOT EXISTS tblVehicles (VehicleId INT NOT NULL PRIMARY KEY, RegNumber VARCHAR(20) NOT NULL, VehicleType VARCHAR(50) NULL, Cost INT NULL, Model VARCHAR(30) NULL,
  EngineNumber VARCHAR(20) NULL, ChasisNumber VARCHAR(20) NULL, Make VARCHAR(50) NULL, Capacity INT NOT NULL DEFAULT 0, DOP DATE NULL, PurchasedFrom VARCHAR(50) NULL,
  BillNo VARCHAR(20) NULL, DCNo VARCHAR(20) NULL, RCBookFile VARCHAR(50) NULL, UNIQUE KEY uqRegNumber (RegNumber)) ENGINE=InnoDB;
-- ModuleId: which module's expenditure (e.g. 1 transport)
CREATE TABLE IF NOT EXISTS tblExpenditureHeads (ExpHeadId INT NOT NULL PRIMARY KEY, ExpenditureName VARCHAR(50) NOT NULL, ModuleId INT NOT NULL DEFAULT 0,
  UNIQUE KEY uqExpenditureName (ModuleId, ExpenditureName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblVehicleExpenditure (SNo INT AUTO_INCREMENT PRIMARY KEY, VehicleId INT NOT NULL, ExpHeadId INT NOT NULL, BillNumber VARCHAR(10) NULL, BillDate DATE NULL,
  BillAmount INT NOT NULL DEFAULT 0, BilledBy VARCHAR(100) NULL, MiscCharges DOUBLE NOT NULL DEFAULT 0, Qty DOUBLE NOT NULL DEFAULT 0, Units VARCHAR(20) NULL, Remarks VARCHAR(200) NULL,
  CONSTRAINT fkVExpVehicle FOREIGN KEY (VehicleId) REFERENCES tblVehicles (VehicleId), CONSTRAINT fkVExpHead FOREIGN KEY (ExpHeadId) REFERENCES tblExpenditureHeads (ExpHeadId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblVehicleLogBook (SerialNo INT AUTO_INCREMENT PRIMARY KEY, VehicleId INT NOT NULL, TravelDate DATE NOT NULL, StartReading INT NOT NULL DEFAULT 0,
  EndReading INT NOT NULL DEFAULT 0, StartPlace VARCHAR(50) NULL, DestPlace VARCHAR(50) NULL, CONSTRAINT fkLogVehicle FOREIGN KEY (VehicleId) REFERENCES tblVehicles (VehicleId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblVehicleFitness (SerialNo INT AUTO_INCREMENT PRIMARY KEY, VehicleId INT NOT NULL, FCNo VARCHAR(20) NOT NULL, ValidFrom DATE NULL, ValidTo DATE NULL,
  Amount INT NOT NULL DEFAULT 0, UNIQUE KEY uqFCNo (FCNo), CONSTRAINT fkFitVehicle FOREIGN KEY (VehicleId) REFERENCES tblVehicles (VehicleId)) ENGINE=InnoDB;
-- Periodicity of the premium: M monthly, Q quarterly, H half-yearly, Y yearly
CREATE TABLE IF NOT EXISTS tblVehicleInsurance (VehicleId INT NOT NULL, PolicyNo VARCHAR(30) NOT NULL, PolicyName VARCHAR(50) NULL, CompanyName VARCHAR(50) NULL, PremiumAmount INT NULL,
  PolicyConditions VARCHAR(200) NULL, Benifits VARCHAR(200) NULL, MaturityAmount INT NULL, Periodicity CHAR(1) NULL, PolicyFromDate DATE NULL, PolicyToDate DATE NULL,
  INSRCode VARCHAR(30) NULL, INSRName VARCHAR(100) NULL, TotalPremium DECIMAL(18,2) NULL, TotalVehValue DECIMAL(18,2) NULL, CertificateNo VARCHAR(30) NULL, PRIMARY KEY (VehicleId, PolicyNo),
  CONSTRAINT fkInsVehicle FOREIGN KEY (VehicleId) REFERENCES tblVehicles (VehicleId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblVehicleInsuranceReceipts (SerialNo INT AUTO_INCREMENT PRIMARY KEY, VehicleId INT NOT NULL, ReceiptNo VARCHAR(10) NOT NULL, ReceiptDate DATE NULL,
  Amount INT NOT NULL DEFAULT 0, FromDate DATE NULL, ToDate DATE NULL, PolicyNo VARCHAR(50) NULL, UserId INT NULL, UNIQUE KEY uqInsReceipt (VehicleId, ReceiptNo),
  CONSTRAINT fkInsRecVehicle FOREIGN KEY (VehicleId) REFERENCES tblVehicles (VehicleId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHalts (HaltId INT NOT NULL PRIMARY KEY, HaltName VARCHAR(50) NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, UNIQUE KEY uqHaltName (HaltName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblDrivers (DriverId INT NOT NULL PRIMARY KEY, EmployeeId INT NULL, DriverCode VARCHAR(20) NOT NULL, DriverName VARCHAR(100) NULL, Address VARCHAR(200) NULL,
  MobileNo VARCHAR(15) NULL, DOB DATE NULL, DOJ DATE NULL, LicenceNo VARCHAR(20) NULL, ValidUpto DATE NULL, Experience DOUBLE NULL, UNIQUE KEY uqDriverCode (DriverCode)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblRoutes (RouteId INT NOT NULL PRIMARY KEY, RouteNo VARCHAR(20) NOT NULL, VehicleId INT NULL, StartPoint VARCHAR(50) NULL, DriverId INT NULL,
  Driver VARCHAR(50) NULL, MobileNo VARCHAR(15) NULL, UNIQUE KEY uqRouteNo (RouteNo), CONSTRAINT fkRouteVehicle FOREIGN KEY (VehicleId) REFERENCES tblVehicles (VehicleId),
  CONSTRAINT fkRouteDriver FOREIGN KEY (DriverId) REFERENCES tblDrivers (DriverId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblRouteHalts (RouteId INT NOT NULL, HaltId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, HaltTime VARCHAR(10) NULL, SequenceNo INT NOT NULL DEFAULT 0,
  PRIMARY KEY (RouteId, HaltId), CONSTRAINT fkRHRoute FOREIGN KEY (RouteId) REFERENCES tblRoutes (RouteId), CONSTRAINT fkRHHalt FOREIGN KEY (HaltId) REFERENCES tblHalts (HaltId)) ENGINE=InnoDB;
-- InsertUpdateRoute bulk-copies the route's halts here (RouteId, HaltId, Amount, HaltTime, SequenceNo); uspupdateroutehalts moves them to tblRouteHalts
CREATE TABLE IF NOT EXISTS tblRouteHalts_Temp (RouteId INT NOT NULL, HaltId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0, HaltTime VARCHAR(10) NULL, SequenceNo INT NOT NULL DEFAULT 0) ENGINE=InnoDB;
-- a student's transport: bulk-copied (StudentId, RouteId, HaltId, Amount) by AssignHaltToStudents and ImportTransportStudents; Status A active, D desubscribed
CREATE TABLE IF NOT EXISTS tblStudentHalts (StudentId INT NOT NULL PRIMARY KEY, RouteId INT NOT NULL, HaltId INT NOT NULL, Amount DOUBLE NOT NULL DEFAULT 0,
  JoinDate DATE NULL, Status CHAR(1) NOT NULL DEFAULT 'A', DeSubDate DATE NULL, RefundAmount INT NULL, Remarks VARCHAR(200) NULL,
  CONSTRAINT fkSHStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkSHRoute FOREIGN KEY (RouteId) REFERENCES tblRoutes (RouteId), CONSTRAINT fkSHHalt FOREIGN KEY (HaltId) REFERENCES tblHalts (HaltId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblTransportReceipts (ReceiptNo INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, ReceiptDate DATE NOT NULL, Amount INT NOT NULL DEFAULT 0,
  CONSTRAINT fkTRStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblTransportSettings (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, DueDate DATE NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblVehicleRenewalHeads (HeadId INT NOT NULL PRIMARY KEY, HeadName VARCHAR(50) NOT NULL, UNIQUE KEY uqRenewalHead (HeadName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblVehicleRenewals (SerialNo INT AUTO_INCREMENT PRIMARY KEY, VehicleId INT NOT NULL, HeadId INT NOT NULL, RenewedOn DATE NOT NULL, PaidAmount DOUBLE NOT NULL DEFAULT 0,
  PrevDueDate DATE NULL, NextRenewalDate DATE NULL, UserId INT NULL, CONSTRAINT fkRenVehicle FOREIGN KEY (VehicleId) REFERENCES tblVehicles (VehicleId),
  CONSTRAINT fkRenHead FOREIGN KEY (HeadId) REFERENCES tblVehicleRenewalHeads (HeadId)) ENGINE=InnoDB;
-- computer systems: hardware items (ProductType H hardware, S software, ...), their POs, receipts, components by serial number, defects
CREATE TABLE IF NOT EXISTS tblHardwareItems (HardwareId INT NOT NULL PRIMARY KEY, Name VARCHAR(50) NOT NULL, ProductType CHAR(1) NOT NULL, UNIQUE KEY uqHardware (ProductType, Name)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSystemsPO (POId INT NOT NULL PRIMARY KEY, PONumber VARCHAR(20) NOT NULL, DepartmentId INT NOT NULL, ProductType CHAR(1) NULL, SupplierId INT NULL,
  PODate DATE NOT NULL, UNIQUE KEY uqSystemsPONumber (PONumber)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSystemsPODetails (POId INT NOT NULL, HardwareId INT NOT NULL, Quantity INT NOT NULL DEFAULT 0, Rate DOUBLE NOT NULL DEFAULT 0, PRIMARY KEY (POId, HardwareId),
  CONSTRAINT fkSysPODet FOREIGN KEY (POId) REFERENCES tblSystemsPO (POId) ON DELETE CASCADE, CONSTRAINT fkSysPOHw FOREIGN KEY (HardwareId) REFERENCES tblHardwareItems (HardwareId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblSystemsReceipts (ReceiptId INT AUTO_INCREMENT PRIMARY KEY, POId INT NOT NULL, BillNumber VARCHAR(10) NULL, BillDate DATE NULL, TotalValue DOUBLE NULL, MisCharges INT NULL,
  CONSTRAINT fkSysRecPO FOREIGN KEY (POId) REFERENCES tblSystemsPO (POId) ON DELETE CASCADE) ENGINE=InnoDB;
-- WarrantyType W under the supplier's warranty, A under an AMC
CREATE TABLE IF NOT EXISTS tblSystemComponents (ComponentSerialNo VARCHAR(20) NOT NULL PRIMARY KEY, HardwareId INT NOT NULL, POId INT NULL, ReceiptId INT NULL, WarrantyUpto DATE NULL,
  WarrantyType CHAR(1) NOT NULL DEFAULT 'W', ServiceProvider VARCHAR(50) NULL, ContactNumber VARCHAR(15) NULL, IndentId INT NULL, InstalledOn DATE NULL,
  CONSTRAINT fkCompHw FOREIGN KEY (HardwareId) REFERENCES tblHardwareItems (HardwareId), CONSTRAINT fkCompReceipt FOREIGN KEY (ReceiptId) REFERENCES tblSystemsReceipts (ReceiptId) ON DELETE CASCADE) ENGINE=InnoDB;
-- Status P pending, S sent for repair, R repaired, D discarded
CREATE TABLE IF NOT EXISTS tblDefectiveComponents (SerialNo INT NOT NULL PRIMARY KEY, ComponentSerialNo VARCHAR(20) NOT NULL, ProblemDescription VARCHAR(100) NULL, DefunctSince DATE NULL,
  Status CHAR(1) NOT NULL DEFAULT 'P', Action VARCHAR(50) NULL, ServiceProvider VARCHAR(50) NULL, BillNumber VARCHAR(10) NULL, BillDate DATE NULL, Amount INT NULL, ContactNo VARCHAR(15) NULL,
  WarrantyExpiresOn DATE NULL, CONSTRAINT fkDefComp FOREIGN KEY (ComponentSerialNo) REFERENCES tblSystemComponents (ComponentSerialNo) ON DELETE CASCADE) ENGINE=InnoDB;
-- hostel
CREATE TABLE IF NOT EXISTS tblHostelCharges (Id INT NOT NULL DEFAULT 1 PRIMARY KEY, CautionDeposit INT NOT NULL DEFAULT 0, RoomCharges INT NOT NULL DEFAULT 0) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelRooms (HostelId INT NOT NULL DEFAULT 1, RoomNo VARCHAR(4) NOT NULL, ReadingTable INT NOT NULL DEFAULT 0, Chair INT NOT NULL DEFAULT 0, BedCot INT NOT NULL DEFAULT 0,
  Light INT NOT NULL DEFAULT 0, Fan INT NOT NULL DEFAULT 0, InternetConnection TINYINT(1) NOT NULL DEFAULT 0, Others VARCHAR(50) NULL, RoomType INT NULL, RoomCapacity INT NOT NULL DEFAULT 0,
  PRIMARY KEY (HostelId, RoomNo)) ENGINE=InnoDB;
-- MenuType V veg, N non-veg; Status A staying, L left
CREATE TABLE IF NOT EXISTS tblHostelStudents (StudentId INT NOT NULL PRIMARY KEY, HostelId INT NOT NULL, RoomNo VARCHAR(4) NOT NULL, MenuType CHAR(1) NULL, JoinDate DATE NULL,
  CautionDeposit INT NOT NULL DEFAULT 0, AmountPaid INT NOT NULL DEFAULT 0, IsCheckingRequired TINYINT(1) NOT NULL DEFAULT 0, UserId INT NULL, Status CHAR(1) NOT NULL DEFAULT 'A',
  CONSTRAINT fkHSStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE,
  CONSTRAINT fkHSRoom FOREIGN KEY (HostelId, RoomNo) REFERENCES tblHostelRooms (HostelId, RoomNo)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelItemCategories (CategoryId INT NOT NULL PRIMARY KEY, CategoryName VARCHAR(20) NOT NULL, UNIQUE KEY uqHostelItemCategory (CategoryName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelGeneralItems (ItemId INT NOT NULL PRIMARY KEY, ItemName VARCHAR(30) NOT NULL, CategoryId INT NOT NULL, ItemRate DOUBLE NOT NULL DEFAULT 0, ItemUnits VARCHAR(10) NULL,
  CurrentStock DOUBLE NOT NULL DEFAULT 0, ReOrderLevel INT NOT NULL DEFAULT 0, UNIQUE KEY uqHostelGeneralItem (ItemName),
  CONSTRAINT fkHGICategory FOREIGN KEY (CategoryId) REFERENCES tblHostelItemCategories (CategoryId)) ENGINE=InnoDB;
-- ItemType: the special menu's kind of item (e.g. N non-veg, S snacks)
CREATE TABLE IF NOT EXISTS tblHostelSpecialMenuItems (ItemId INT NOT NULL PRIMARY KEY, ItemName VARCHAR(30) NOT NULL, ItemType CHAR(1) NOT NULL, ItemRate DOUBLE NOT NULL DEFAULT 0, ItemUnits VARCHAR(10) NULL,
  CurrentStock DOUBLE NOT NULL DEFAULT 0, ReOrderLevel INT NOT NULL DEFAULT 0, UNIQUE KEY uqHostelSpecialItem (ItemType, ItemName)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelSuppliers (SupplierId INT NOT NULL PRIMARY KEY, SupplierName VARCHAR(50) NOT NULL, Address VARCHAR(100) NULL, ContactNo VARCHAR(15) NULL, ContactPerson VARCHAR(50) NULL,
  UNIQUE KEY uqHostelSupplier (SupplierName)) ENGINE=InnoDB;
-- issues from / receipts into the hostel stores; ItemType G general items, else a special menu's item type; details bulk-copied (IssueId|ReceiptId, ItemId, Quantity, Rate)
CREATE TABLE IF NOT EXISTS tblHostelIssues (IssueId INT AUTO_INCREMENT PRIMARY KEY, IssueDate DATE NOT NULL, ItemType CHAR(1) NOT NULL) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelIssueDetails (IssueId INT NOT NULL, ItemId INT NOT NULL, Quantity DOUBLE NOT NULL DEFAULT 0, Rate DOUBLE NULL, PRIMARY KEY (IssueId, ItemId),
  CONSTRAINT fkHIssue FOREIGN KEY (IssueId) REFERENCES tblHostelIssues (IssueId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelReceipts (ReceiptId INT AUTO_INCREMENT PRIMARY KEY, ReceiptDate DATE NOT NULL, SupplierId INT NOT NULL, BillNumber VARCHAR(10) NULL, ItemsType CHAR(1) NOT NULL,
  CONSTRAINT fkHRSupplier FOREIGN KEY (SupplierId) REFERENCES tblHostelSuppliers (SupplierId)) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelReceiptDetails (ReceiptId INT NOT NULL, ItemId INT NOT NULL, Quantity DOUBLE NOT NULL DEFAULT 0, Rate DOUBLE NULL, PRIMARY KEY (ReceiptId, ItemId),
  CONSTRAINT fkHReceipt FOREIGN KEY (ReceiptId) REFERENCES tblHostelReceipts (ReceiptId) ON DELETE CASCADE) ENGINE=InnoDB;
-- monthly bills (MonthName mm-yy) and payments; a payment is Cleared when the accounts clear it
CREATE TABLE IF NOT EXISTS tblHostelMonthlyBills (StudentId INT NOT NULL, MonthName VARCHAR(5) NOT NULL, RoomCharges INT NOT NULL DEFAULT 0, ElectricityCharges INT NOT NULL DEFAULT 0,
  WaterCharges INT NOT NULL DEFAULT 0, MiscCharges INT NOT NULL DEFAULT 0, TotalAmount INT NOT NULL DEFAULT 0, PRIMARY KEY (StudentId, MonthName),
  CONSTRAINT fkHBStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
CREATE TABLE IF NOT EXISTS tblHostelFeePayments (ReceiptId INT AUTO_INCREMENT PRIMARY KEY, StudentId INT NOT NULL, MonthName VARCHAR(5) NULL, TotalAmount INT NOT NULL DEFAULT 0,
  AmountPaid INT NOT NULL DEFAULT 0, CautionDeposit INT NOT NULL DEFAULT 0, PaidOn DATE NOT NULL, Cleared TINYINT(1) NOT NULL DEFAULT 0,
  CONSTRAINT fkHPStudent FOREIGN KEY (StudentId) REFERENCES tblStudents (StudentId) ON DELETE CASCADE) ENGINE=InnoDB;
