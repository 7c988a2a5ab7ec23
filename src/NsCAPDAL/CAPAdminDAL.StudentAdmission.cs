/*
 * Data-access methods for faculty assignment, student admission records (personal, parent,
 * address, academic and fee details), roll-number generation, lookups and semester promotion.
 * Every method first replaces the shared CmdCAP with a new SqlCommand and attaches parameters
 * through AddParameter. It then either hands the command to a shared runner (SqlCommandExecution,
 * SqlCommandExecutionWithTransaction, FillDataSet or SetToDataTable) or, in two methods, opens its
 * own connection and transaction. Results come back through the instance fields ErrorMessage,
 * DsCAP and dt. Two calls running at once on one instance would therefore overwrite each other's
 * command and results.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {

        /// <summary>
        /// Runs uspInsertFacultyAssigning through SqlCommandExecutionWithTransaction. The subject
        /// and employee selections each travel as one string, capped at 500 and 1000 characters.
        /// The return value is whatever ErrorMessage holds after the run.
        /// </summary>
        public string InsertFacultyAssigning(int BranchId, int SemesterId, String SubjectIds, String EmployeeIds, int Section, String StrSessions, String StrAttendancePermission)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectIds", System.Data.SqlDbType.VarChar, 500, SubjectIds);
            AddParameter("@EmployeeIds", System.Data.SqlDbType.VarChar, 1000, EmployeeIds);
            // Section, BranchId and SemesterId go as TinyInt, so their values have to fit 0–255 to
            // be sent.
            AddParameter("@Section", System.Data.SqlDbType.TinyInt, 0, Section);
            AddParameter("@StrSessions", System.Data.SqlDbType.VarChar, 100, StrSessions);
            AddParameter("@BranchId", System.Data.SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", System.Data.SqlDbType.TinyInt, 0, SemesterId);
            // The procedure's parameter is @strpermissions even though the argument is
            // StrAttendancePermission; the name here must match the procedure's, not the C#
            // argument.
            AddParameter("@strpermissions", System.Data.SqlDbType.VarChar, 100, StrAttendancePermission);
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspInsertFacultyAssigning");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the shared DsCAP field after FillDataSet runs uspGetAssignedFaculty with these
        /// four TinyInt filters.
        /// </summary>
        public DataSet GetAssignedFaculty(int CourseId, int BranchId, int SemesterId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", System.Data.SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", System.Data.SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", System.Data.SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", System.Data.SqlDbType.TinyInt, 0, Section);
            FillDataSet("uspGetAssignedFaculty");
            return DsCAP;
        }

        /// <summary>
        /// Uses an inline statement instead of a stored procedure, but the three ids still travel
        /// as parameters rather than being pasted into the SQL text.
        /// </summary>
        public string DeleteAssignedFaculty(int SubjectId, int EmployeeId,int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", System.Data.SqlDbType.Int, 0, SubjectId);
            AddParameter("@EmployeeId", System.Data.SqlDbType.Int, 0, EmployeeId);
            // The SectionId argument is bound to @SectionName, which the statement compares with
            // the SectionName column as an Int.
            AddParameter("@SectionName", System.Data.SqlDbType.Int, 0, SectionId);
            // All three conditions must match, so only the rows for this subject, employee and
            // section are removed; the same subject and employee in another section stays.
            string strCmd= "Delete From tblFacultyassignments Where SubjectId=@SubjectId And EmployeeId=@EmployeeId And SectionName=@SectionName";
            SqlCommandExecution(CommandType.Text, strCmd);
            return ErrorMessage;
        }

        /// <summary>
        /// Runs through SqlCommandExecution, not the transaction variant used by
        /// InsertFacultyAssigning; subject codes and employee ids are each capped at 200
        /// characters.
        /// </summary>
        public string UpdateTimeTable(int CourseId,int BranchId,int SemesterId,int Section,String SubjectCodes,String EmployeeIds)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", System.Data.SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", System.Data.SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", System.Data.SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", System.Data.SqlDbType.TinyInt, 0, Section);
            AddParameter("@SubjectCodes", System.Data.SqlDbType.VarChar,200, SubjectCodes);
            AddParameter("@EmployeeIds", System.Data.SqlDbType.VarChar,200, EmployeeIds);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateTimeTableEmployeeIds");
            return ErrorMessage;
        }

        /// <summary>
        /// Takes no parameters. The new command only gets the procedure name, and the rows are read
        /// from the shared dt field that SetToDataTable fills.
        /// </summary>
        public DataTable GetNationality()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetNationality";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Inserts or updates a student through uspInsertUpdateStudent and hands back the
        /// procedure's final StudentId and IsOldStudent through the out parameters. It manages its
        /// own connection and transaction so both output values are read before the commit. If
        /// execution throws, ReturnId stays 0, IsOldStudent stays 'N' and the exception text is
        /// returned.
        /// </summary>
        public string InsertUpdateStudentPersonalData(int StudentId, string RollNo, String FullName, int CourseId, int BranchId,
            int SemesterId, string AdmissionNo, Char Gender, string BloodGroup, string DOB, string Caste, string Nationality, 
            string Religion, string MotherTongue, string IDMarks, string EAMCETHTNo, string EAMCETRank, string Category, string DOA,
            int SeatType, Char AdmissionStatus, string TelphoneNo, string MobileNo, int CasteId, bool Scholarship, string MailId, 
            string EntranceType, string LastStudied, int Distance, string BankACNo, string RationCardNo, string AdharCardNo, 
            Char PHC, Char HostelType,Char OutingWith,int UserId, out int ReturnId, out char IsOldStudent, string SurName,
            string StudentName,int SectionId, int AgentId, char EntryFrom, char StudentStatus, string SubCaste, 
            int JoinedBatch, string StudentPassword,string PassportNo)
        {
            // Cleared first because the success path below never writes ErrorMessage; without
            // this, a caller could see a previous call's error after a successful save.
            ErrorMessage = string.Empty;
            // Defaults kept when the procedure returns NULL for an output. The 'N' is also the
            // value sent in as @IsOldStudent.
            ReturnId = 0;
            IsOldStudent = 'N';
            
            CmdCAP = new SqlCommand();

            // The incoming StudentId is sent as input and is switched to InputOutput further down,
            // so the procedure can replace it with the id it ends up with.
            AddParameter("@StudentId", System.Data.SqlDbType.Int, 0, StudentId);
            AddParameter("@RollNo", System.Data.SqlDbType.VarChar, 15, RollNo);
            AddParameter("@FullName", System.Data.SqlDbType.VarChar, 100, FullName);
            AddParameter("@CourseId", System.Data.SqlDbType.TinyInt, 0, CourseId);
            // BranchId goes as SmallInt here, while the other methods in this file send it as
            // TinyInt.
            AddParameter("@BranchId", System.Data.SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", System.Data.SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@AdmissionNo", System.Data.SqlDbType.VarChar, 20, AdmissionNo);
            AddParameter("@Gender", System.Data.SqlDbType.Char,1,Gender);
            AddParameter("@BloodGroup", System.Data.SqlDbType.VarChar, 3, BloodGroup);
            // An empty DOB leaves @DOB out of the call entirely instead of sending an empty
            // string. A null DOB is not equal to "" and is still added.
            if (DOB != "")
            {
                AddParameter("@DOB", System.Data.SqlDbType.VarChar, 11, DOB);
            }
            AddParameter("@Caste", System.Data.SqlDbType.VarChar, 10, Caste);
            AddParameter("@Nationality", System.Data.SqlDbType.VarChar, 20, Nationality);
            AddParameter("@Religion", System.Data.SqlDbType.VarChar, 20, Religion);
            AddParameter("@MotherTongue", System.Data.SqlDbType.VarChar, 50, MotherTongue);
            AddParameter("@IDMarks", System.Data.SqlDbType.VarChar, 100, IDMarks);
            AddParameter("@EAMCETHTNo", System.Data.SqlDbType.VarChar, 20, EAMCETHTNo);
            AddParameter("@EAMCETRank", System.Data.SqlDbType.VarChar, 10, EAMCETRank);
            AddParameter("@Category", System.Data.SqlDbType.VarChar, 50, Category);
            AddParameter("@DOA", System.Data.SqlDbType.VarChar, 11, DOA);
            AddParameter("@SeatType", System.Data.SqlDbType.TinyInt, 0, SeatType);
            AddParameter("@AdmissionStatus", System.Data.SqlDbType.Char, 1, AdmissionStatus);
            AddParameter("@TelphoneNo", System.Data.SqlDbType.VarChar, 50, TelphoneNo);
            AddParameter("@MobileNo", System.Data.SqlDbType.VarChar, 15, MobileNo);
            AddParameter("@CasteId", System.Data.SqlDbType.SmallInt, 0, CasteId);
            AddParameter("@Scholarship", System.Data.SqlDbType.Bit, 0, Scholarship);
            AddParameter("@MailId", System.Data.SqlDbType.VarChar, 75, MailId);
            AddParameter("@EntranceType", System.Data.SqlDbType.VarChar, 10, EntranceType);
            AddParameter("@LastStudied", System.Data.SqlDbType.VarChar, 100, LastStudied);
            AddParameter("@Distance", System.Data.SqlDbType.SmallInt, 0, Distance);
            AddParameter("@BankACNo", System.Data.SqlDbType.VarChar, 30, BankACNo);
            AddParameter("@RationCardNo", System.Data.SqlDbType.VarChar, 30, RationCardNo);
            AddParameter("@AdharCardNo", System.Data.SqlDbType.VarChar, 30, AdharCardNo);

            // '-' marks PHC as not supplied and omits the parameter; any other character is sent.
            if (PHC != '-')
            {
                AddParameter("@PHC", System.Data.SqlDbType.Char, 1, PHC);
            }

            // OutingWith is sent only together with HostelType. When HostelType is '-', the
            // OutingWith argument is dropped even if it holds a value.
            if (HostelType != '-')
            {
                AddParameter("@HostelType", System.Data.SqlDbType.Char, 1, HostelType);
                AddParameter("@OutingWith", System.Data.SqlDbType.Char, 1, OutingWith);
            }

            // A UserId of 0 or less omits @UserId; positive values must fit SmallInt (up to
            // 32767).
            if (UserId > 0)
            {
                AddParameter("@UserId", System.Data.SqlDbType.SmallInt, 0, UserId);
            }

            // Always sends 'N' here because IsOldStudent was reset above; the real value comes
            // back through the InputOutput direction.
            AddParameter("@IsOldStudent", System.Data.SqlDbType.Char, 1, IsOldStudent);
            AddParameter("@SurName", System.Data.SqlDbType.VarChar, 50, SurName);
            AddParameter("@StudentName", System.Data.SqlDbType.VarChar, 50, StudentName);
            // Directions are changed after the parameters exist, looked up by the exact names used
            // in AddParameter; a name mismatch makes the indexer throw.
            CmdCAP.Parameters["@StudentId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@IsOldStudent"].Direction = ParameterDirection.InputOutput;
            AddParameter("@SectionId", System.Data.SqlDbType.TinyInt, 0, SectionId);

            AddParameter("@agentid", System.Data.SqlDbType.SmallInt, 0, AgentId);
            AddParameter("@entryfrom", System.Data.SqlDbType.Char, 1, EntryFrom);
            AddParameter("@studentstatus", System.Data.SqlDbType.Char, 1, StudentStatus);
            AddParameter("@subcaste", System.Data.SqlDbType.VarChar, 50, SubCaste);
            // Joined batch 0 or less omits @joinedbatch.
            if (JoinedBatch > 0)
            {
                AddParameter("@joinedbatch", System.Data.SqlDbType.SmallInt, 0, JoinedBatch);
            }
            // An empty password omits @studentpassword. Otherwise the value sent is the result of
            // General.EncryptFromBase64String, not the raw argument.
            if (StudentPassword != "")
            {
                AddParameter("@studentpassword",System.Data.SqlDbType.VarChar,100,General.EncryptFromBase64String(StudentPassword));
            }
            AddParameter("@passportno", System.Data.SqlDbType.VarChar,20, PassportNo);

            CmdCAP.CommandText = "uspInsertUpdateStudent";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            // The using block disposes the connection stored in the shared ConCAP field, even when
            // execution fails.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // The command joins this transaction, so the save and anything the procedure
                    // writes either commit together or roll back together.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // The DBNull checks keep the defaults when an output comes back NULL;
                    // Convert.ToInt32 and Convert.ToChar would throw on DBNull.
                    if (CmdCAP.Parameters["@StudentId"].Value != DBNull.Value)
                    {
                        ReturnId =Convert.ToInt32(CmdCAP.Parameters["@StudentId"].Value);
                    }
                    if (CmdCAP.Parameters["@IsOldStudent"].Value != DBNull.Value)
                    {
                        IsOldStudent = Convert.ToChar(CmdCAP.Parameters["@IsOldStudent"].Value);
                    }
                    // Commit happens only after both outputs are read; any exception above skips
                    // it and goes to the rollback.
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    // tranCAP is an instance field and may still hold an earlier, finished
                    // transaction when Open fails. A finished SqlTransaction reports a null
                    // Connection, so this check avoids rolling that one back.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Saves parent and guardian details through uspUpdateStudentParents. An exception from
        /// SqlCommandExecution is turned into its message in ErrorMessage, so the caller always
        /// gets a string back. AnnualIncome is sent as Float.
        /// </summary>
        public string UpdateParentDetails(int StudentId, string FatherName, string FatherOccupation, string FatherMobileNo, string FatherEmail, string MotherName, string MotherOccupation, string MotherMobileNo, string GuardianName, string GuardianContactNo, string GuardianAddress, double AnnualIncome,char IsOldStudent,string  FatherAadharNo,string MotherAadharNo)
        {
            CmdCAP = new SqlCommand();
            
            AddParameter("@StudentId", System.Data.SqlDbType.Int, 0, StudentId);
            AddParameter("@FName", System.Data.SqlDbType.VarChar, 50, FatherName);
            AddParameter("@FOccupation", System.Data.SqlDbType.VarChar, 50, FatherOccupation);
            AddParameter("@FMobileNo", System.Data.SqlDbType.VarChar,15, FatherMobileNo);
            AddParameter("@FEmail", System.Data.SqlDbType.VarChar, 75, FatherEmail);
            
            AddParameter("@MName", System.Data.SqlDbType.VarChar, 50, MotherName);
            AddParameter("@MOccupation", System.Data.SqlDbType.VarChar, 50, MotherOccupation);
            AddParameter("@MMobileNo", System.Data.SqlDbType.VarChar,15, MotherMobileNo);

            AddParameter("@Income", System.Data.SqlDbType.Float, 0, AnnualIncome);

            AddParameter("@GuardianName", System.Data.SqlDbType.VarChar, 50, GuardianName);
            AddParameter("@GContactNo", System.Data.SqlDbType.VarChar, 15, GuardianContactNo);
            AddParameter("@GAddress", System.Data.SqlDbType.VarChar, 100, GuardianAddress);

            // IsOldStudent is input only here, for example the character
            // InsertUpdateStudentPersonalData handed back.
            AddParameter("@IsOldStudent", System.Data.SqlDbType.Char, 1, IsOldStudent);
            AddParameter("@fatheraadharno", System.Data.SqlDbType.VarChar, 20, FatherAadharNo);
            AddParameter("@motheraadharno", System.Data.SqlDbType.VarChar, 20, MotherAadharNo);

            try
            {
                SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateStudentParents");
            }
            catch (Exception ex)
            {
                ErrorMessage=ex.Message;
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Sends two parallel address groups, the PA* and AC* fields. Each group has a door number,
        /// street, four location ids, a pin and four optional location names, plus the two full
        /// address strings.
        /// </summary>
        public string UpdateStudentAddress(int StudentId, string PADoorNo, string PAStreet, int PAStateId, int PADistrictId, int PAMandalId,
            int PAVillageId, string PAPin, string ACDoorNo, string ACStreet, int ACStateId, int ACDistrictId, int ACMandalId, int ACVillageId,
            string ACPin, string PAStateName, string PADistrictName, string PAMandalName, string PAVillageName, string ACStateName,
            string ACDistrictName, string ACMandalName, string ACVillageName, string PermanentAddress, string CommunicationAddress, char IsOldStudent)
        {
            CmdCAP = new SqlCommand();
            
            AddParameter("@StudentId", System.Data.SqlDbType.Int, 0, StudentId);

            AddParameter("@PADoorNo", System.Data.SqlDbType.VarChar, 30, PADoorNo);
            AddParameter("@PAStreet", System.Data.SqlDbType.VarChar, 50, PAStreet);
            AddParameter("@PAVillage", System.Data.SqlDbType.Int, 0, PAVillageId);
            AddParameter("@PAMandal", System.Data.SqlDbType.Int, 0, PAMandalId);
            AddParameter("@PADistrict", System.Data.SqlDbType.Int, 0, PADistrictId);
            AddParameter("@PAState", System.Data.SqlDbType.Int, 0, PAStateId);
            // Pins are capped at six characters for both groups.
            AddParameter("@PAPin", System.Data.SqlDbType.VarChar, 6, PAPin);

            AddParameter("@ACDoorNo", System.Data.SqlDbType.VarChar, 30, ACDoorNo);
            AddParameter("@ACStreet", System.Data.SqlDbType.VarChar, 50, ACStreet);
            AddParameter("@ACVillage", System.Data.SqlDbType.Int, 0, ACVillageId);
            AddParameter("@ACMandal", System.Data.SqlDbType.Int, 0, ACMandalId);
            AddParameter("@ACDistrict", System.Data.SqlDbType.Int, 0, ACDistrictId);
            AddParameter("@ACState", System.Data.SqlDbType.Int, 0, ACStateId);
            AddParameter("@ACPin", System.Data.SqlDbType.VarChar, 6, ACPin);

            // CommunicationAddress is bound to @CorrespndAddress; the spelling must match the
            // procedure's parameter.
            AddParameter("@CorrespndAddress", System.Data.SqlDbType.VarChar, 200, CommunicationAddress);
            AddParameter("@PermanentAddress", System.Data.SqlDbType.VarChar, 200, PermanentAddress);

            // Each name is sent only when it is non-empty, while the matching id above is always
            // sent. For example, PAStateId 5 with PAStateName "" sends @PAState = 5 and no
            // @PAStateName.
            if (PAStateName != "")
            {
                AddParameter("@PAStateName", System.Data.SqlDbType.VarChar, 50, PAStateName);
            }

            if (PADistrictName != "")
            {
                AddParameter("@PADistrictName", System.Data.SqlDbType.VarChar, 50, PADistrictName);
            }

            if(PAMandalName!="")
            {
            AddParameter("@PAMandalName", System.Data.SqlDbType.VarChar, 50, PAMandalName);
            }
            
            if(PAVillageName!="")
            {
            AddParameter("@PAVillageName", System.Data.SqlDbType.VarChar, 50, PAVillageName);
            }
            
            if(ACStateName!="")
            {
            AddParameter("@ACStateName", System.Data.SqlDbType.VarChar, 50, ACStateName);
            }
            
            if(ACDistrictName!="")
            {
            AddParameter("@ACDistrictName", System.Data.SqlDbType.VarChar, 50, ACDistrictName);
            }
            
            if (ACMandalName != "")
            {
                AddParameter("@ACMandalName", System.Data.SqlDbType.VarChar, 50, ACMandalName);
            }
            
            if (ACVillageName != "")
            {
                AddParameter("@ACVillageName", System.Data.SqlDbType.VarChar, 50, ACVillageName);
            }

            AddParameter("@IsOldStudent", System.Data.SqlDbType.Char, 1, IsOldStudent);
            // No local try/catch here, unlike UpdateParentDetails; the returned ErrorMessage is
            // whatever SqlCommandExecution leaves in it.
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateStudentAddress");
            
            return ErrorMessage;
        }

        /// <summary>
        /// Sends academic history in four groups under the T*, I*, D* and G* parameter prefixes.
        /// Every numeric field follows one rule: only values greater than zero are sent, so 0 means
        /// not supplied. Board, hall-ticket and institute strings are always sent.
        /// </summary>
        public string UpdateStudentAcadamicRecord(int StudentId, string SSCHTNo, string SSCBoard, int SSCYOP, string SSCLastStudy, int SSCTotalMarks,
            double SSCObtained, double SSCPercent, string InterHTNo, string InterBoard, int InterYOP, string InterLastStudy, int InterTotalMarks,
            double InterObtained, double InterPercent, string DHTNo, string DBoard, int DYOP, string DLastStudy, int DTotalMarks, double DObtained, 
            string GHTNo, string GBoard, int GYOP, string GLastStudy, int GTotalMarks, double GObtained,char IsOldStudent,
            double TenthGradePoints, double InterGradePoints, string TenthGrade, string InterGrade)
        {
            CmdCAP = new SqlCommand();
            
            AddParameter("@StudentId", System.Data.SqlDbType.Int, 0, StudentId);

            AddParameter("@THTNo", System.Data.SqlDbType.VarChar, 20, SSCHTNo);
            AddParameter("@TBoard", System.Data.SqlDbType.VarChar, 50, SSCBoard);
            // For example, SSCTotalMarks 600 with SSCObtained 0 sends @TTotalMarks = 600 and no
            // @TObtained.
            if (SSCYOP > 0)
            {
                AddParameter("@TYOP", System.Data.SqlDbType.SmallInt, 0, SSCYOP);
            }
            if (SSCTotalMarks > 0)
            {
                AddParameter("@TTotalMarks", System.Data.SqlDbType.SmallInt, 0, SSCTotalMarks);
            }
            if (SSCObtained > 0)
            {
                AddParameter("@TObtained", System.Data.SqlDbType.Float, 0, SSCObtained);
            }
            // The percentage is forwarded as given, not computed here from obtained over total.
            // For 540 out of 600, the caller must pass 90 itself.
            if (SSCPercent > 0)
            {
                AddParameter("@SSCPerc", System.Data.SqlDbType.Float, 0, SSCPercent);
            }
            AddParameter("@TInstitute", System.Data.SqlDbType.VarChar, 75, SSCLastStudy);

            AddParameter("@IHTNo", System.Data.SqlDbType.VarChar, 20, InterHTNo);
            AddParameter("@IBoard", System.Data.SqlDbType.VarChar, 50, InterBoard);
            if (InterYOP > 0)
            {
                AddParameter("@IYOP", System.Data.SqlDbType.SmallInt, 0, InterYOP);
            }
            if (InterTotalMarks > 0)
            {
                AddParameter("@ITotalMarks", System.Data.SqlDbType.SmallInt, 0, InterTotalMarks);
            }
            if (InterObtained > 0)
            {
                AddParameter("@IObtained", System.Data.SqlDbType.Float, 0, InterObtained);
            }
            if (InterPercent > 0)
            {
                AddParameter("@InterPerc", System.Data.SqlDbType.Float, 0, InterPercent);
            }
            AddParameter("@IInstitute", System.Data.SqlDbType.VarChar, 75, InterLastStudy);


            // The D and G groups have no percentage parameter, only year, total and obtained under
            // the same greater-than-zero rule.
            AddParameter("@DHTNo", System.Data.SqlDbType.VarChar, 20, DHTNo);
            AddParameter("@DBoard", System.Data.SqlDbType.VarChar, 50, DBoard);
            if (DYOP > 0)
            {
                AddParameter("@DYOP", System.Data.SqlDbType.SmallInt, 0, DYOP);
            }
            if (DTotalMarks > 0)
            {
                AddParameter("@DTotalMarks", System.Data.SqlDbType.SmallInt, 0, DTotalMarks);
            }
            if (DObtained > 0)
            {
                AddParameter("@DObtained", System.Data.SqlDbType.Float, 0, DObtained);
            }
            AddParameter("@DInstitute", System.Data.SqlDbType.VarChar, 75, DLastStudy);

            AddParameter("@GHTNo", System.Data.SqlDbType.VarChar, 20, GHTNo);
            AddParameter("@GBoard", System.Data.SqlDbType.VarChar, 50, GBoard);
            if (GYOP > 0)
            {
                AddParameter("@GYOP", System.Data.SqlDbType.SmallInt, 0, GYOP);
            }
            if (GTotalMarks > 0)
            {
                AddParameter("@GTotalMarks", System.Data.SqlDbType.SmallInt, 0, GTotalMarks);
            }
            if (GObtained > 0)
            {
                AddParameter("@GObtained", System.Data.SqlDbType.Float, 0, GObtained);
            }
            AddParameter("@GInstitute", System.Data.SqlDbType.VarChar, 75, GLastStudy);

            // IsOldStudent is sent as input only.
            AddParameter("@IsOldStudent", System.Data.SqlDbType.Char, 1, IsOldStudent);

            // Grade points follow the same greater-than-zero rule; the grade letters below are
            // always sent, capped at two characters.
            if (TenthGradePoints > 0)
            {
                AddParameter("@TGradePoints", System.Data.SqlDbType.Float, 0, TenthGradePoints);
            }

            if (InterGradePoints > 0)
            {
                AddParameter("@IGradePoints", System.Data.SqlDbType.Float, 0, InterGradePoints);
            }

            AddParameter("@tgradeletter", System.Data.SqlDbType.VarChar, 2, TenthGrade);
            AddParameter("@igradeletter", System.Data.SqlDbType.VarChar, 2, InterGrade);

            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateStudentAcadamicRecord");

            return ErrorMessage;
        }

        /// <summary>
        /// Records an admission fee receipt through uspInsertUpdateAdmissionFee. ReceiptDate
        /// travels as an 11-character string, not a date type, and an exception becomes the
        /// returned message. BankId must fit TinyInt.
        /// </summary>
        public string InsertAdmissionFee(int StudentId, int BankId, string ReceiptNo, string ReceiptDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StudentId", System.Data.SqlDbType.Int, 0, StudentId);
            AddParameter("@BankId", System.Data.SqlDbType.TinyInt, 0, BankId);
            AddParameter("@ReceiptNo", System.Data.SqlDbType.VarChar, 50, ReceiptNo);
            AddParameter("@ReceiptDate", System.Data.SqlDbType.VarChar, 11, ReceiptDate);
            
            try
            {
                SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateAdmissionFee");
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Lookup by numeric id; returns the shared DsCAP that FillDataSet fills from
        /// uspGetStudentDetails.
        /// </summary>
        public DataSet GetStudentDetails(int StudentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StudentId", System.Data.SqlDbType.Int, 0, StudentId);
            FillDataSet("uspGetStudentDetails");
            return DsCAP;
        }

        public DataTable GetStudentDetails(string AdmOrRollNo, out string ErrorStr)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@SearchWord", System.Data.SqlDbType.VarChar, 15, AdmOrRollNo);
            CmdCAP.CommandText = "uspGetStudent";
            SetToDataTable();
            ErrorStr = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// Runs uspGenerateRollNos and exposes the resulting rows through dtRollNos, which is the
        /// same object as the shared dt field. YearCode is sent as a two-character Char and
        /// AdmissionType as one character.
        /// </summary>
        public string GenerateRollNos(int CourseId, int BranchId, string YearCode, out DataTable dtRollNos,int SemesterId,
            char AdmissionType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", System.Data.SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", System.Data.SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@YearCode", System.Data.SqlDbType.Char,2, YearCode);
            AddParameter("@SemesterId", System.Data.SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@AdmissionType", System.Data.SqlDbType.Char, 1, AdmissionType);
            CmdCAP.CommandText = "uspGenerateRollNos";
            SetToDataTable();
            dtRollNos = dt;
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the shared dt filled by uspGetStudentsListForPromotions for the given course,
        /// branch, semester and section.
        /// </summary>
        public DataTable GetStudentsForPromotions(int CourseId, int BranchId, int SemesterId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", System.Data.SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", System.Data.SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", System.Data.SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", System.Data.SqlDbType.TinyInt, 0, Section);
            CmdCAP.CommandText = "uspGetStudentsListForPromotions";
            SetToDataTable();
            return dt;
        }

        public string StudentsPromotion(int CourseId, int SemesterId, int BranchId, int Section,DataTable dtDetainedStudents,
            bool IsFirstTimeCall, out string TableName, out int NoOfSections,bool IsCheckWithNetYearStudents,int AcadamicYear)
        {
            // These resets matter because success leaves ErrorMessage untouched, and later calls
            // never assign the out values after this point.
            ErrorMessage = "";
            TableName = "";
            NoOfSections = 1;
            CmdCAP = new SqlCommand();
            // Raises the timeout from SqlCommand's 30-second default to 180 seconds for this
            // procedure only.
            CmdCAP.CommandTimeout = 180;
            AddParameter("@CourseId", System.Data.SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", System.Data.SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@BranchId", System.Data.SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@Section", System.Data.SqlDbType.TinyInt, 0, Section);
            AddParameter("@IsFirstTimeCall", System.Data.SqlDbType.Bit, 0,IsFirstTimeCall);
            AddParameter("@IsCheckWithNextSemesterStudents", System.Data.SqlDbType.Bit, 0, IsCheckWithNetYearStudents);
            AddParameter("@acadamicyear", System.Data.SqlDbType.SmallInt, 0, AcadamicYear);
            if (IsFirstTimeCall)
            {
                // Output parameters are created with a null value and then switched to Output;
                // they exist only on first-time calls.
                AddParameter("@NewAttendanceTable", System.Data.SqlDbType.VarChar, 50,null);
                AddParameter("@NoOfSections", System.Data.SqlDbType.TinyInt,0,null);
                CmdCAP.Parameters["@NewAttendanceTable"].Direction = ParameterDirection.Output;
                CmdCAP.Parameters["@NoOfSections"].Direction = ParameterDirection.Output;
            }
            // The detained list is sent only when the table has rows, so an empty table omits
            // @DetainedStudentsList. A null table would throw here.
            if (dtDetainedStudents.Rows.Count > 0)
            {
                // Renaming the table and wrapping it in a DataSet named DsStudents sets the XML
                // element names GetXml produces: DsStudents at the root, with one TblStudents
                // element per row. The caller's table keeps the new name afterwards.
                dtDetainedStudents.TableName = "TblStudents";
                DataSet ds=new DataSet();
                ds.DataSetName="DsStudents";
                ds.Tables.Add(dtDetainedStudents);
                AddParameter("@DetainedStudentsList", System.Data.SqlDbType.Text, 0, ds.GetXml());
                // Detaches the table from the temporary DataSet. A DataTable can belong to only
                // one DataSet, and Add above would throw if it were still attached to another.
                ds.Tables.Remove(dtDetainedStudents);
            }
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = "uspStudentsPromotion";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.ExecuteNonQuery();
                    // Outputs are read only on first-time calls because only then were they added.
                    // A NULL leaves the defaults, and NoOfSections is read through Convert.ToInt16
                    // into the int out value.
                    if (IsFirstTimeCall)
                    {
                        if (CmdCAP.Parameters["@NewAttendanceTable"].Value != DBNull.Value)
                        {
                            TableName = CmdCAP.Parameters["@NewAttendanceTable"].Value.ToString();
                        }
                        if (CmdCAP.Parameters["@NoOfSections"].Value != DBNull.Value)
                        {
                            NoOfSections = Convert.ToInt16(CmdCAP.Parameters["@NoOfSections"].Value);
                        }
                      
                    }
                    tranCAP.Commit();
                }
                catch(Exception ex)
                {
                    // Rolls back before capturing the message, with the same Connection check that
                    // skips a transaction already finished.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                   ErrorMessage= ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Fetches display details for a roll number through five output parameters of
        /// uspGetStudentInformation. The initial assignments only satisfy the out rules; every
        /// value is overwritten once the command has run.
        /// </summary>
        public string GetStudentInformation(string RollNo, out string CourseName, out string BranchName, out string SemesterName, out string StudentName, out char StudentType)
        {
            CourseName = "";
            BranchName = "";
            SemesterName = "";
            StudentType = '-';

            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", System.Data.SqlDbType.VarChar, 15, RollNo);
            AddParameter("@CourseName", System.Data.SqlDbType.VarChar, 10,null);
            AddParameter("@BranchName", System.Data.SqlDbType.VarChar, 100, null);
            AddParameter("@SemesterName", System.Data.SqlDbType.VarChar, 50, null);
            AddParameter("@StudentName", System.Data.SqlDbType.VarChar, 100, null);
            AddParameter("@studenttype", System.Data.SqlDbType.Char, 1, null);
            CmdCAP.Parameters["@CourseName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@BranchName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@SemesterName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@StudentName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@studenttype"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "uspGetStudentInformation");
            // Outputs are read without DBNull checks. A NULL name becomes "" through
            // DBNull.ToString(), but a NULL @studenttype makes Convert.ToChar throw.
            CourseName = CmdCAP.Parameters["@CourseName"].Value.ToString();
            BranchName = CmdCAP.Parameters["@BranchName"].Value.ToString();
            SemesterName = CmdCAP.Parameters["@SemesterName"].Value.ToString();
            StudentName = CmdCAP.Parameters["@StudentName"].Value.ToString();
            StudentType = Convert.ToChar(CmdCAP.Parameters["@studenttype"].Value);
            return ErrorMessage;
         }
        

    }
}
