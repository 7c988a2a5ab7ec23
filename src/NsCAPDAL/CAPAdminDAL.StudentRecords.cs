/*
 * Student records are read and written here, each method building a fresh CmdCAP command with
 * AddParameter and running a stored procedure or SQL text through the class's execution helpers.
 * Reads return the shared dt or DsCAP field as left by SetToDataTable or FillDataSet, and writes
 * return the shared ErrorMessage string. Many methods send an optional field or filter only when
 * its value is positive, non-empty or not a '-' placeholder, so the procedure receives no such
 * parameter at all instead of a zero or blank. The command, results and ErrorMessage are instance
 * fields shared by every method here, so each call starts from whatever the previous call left,
 * except where a method resets a field itself, as DeleteStudent does with ErrorMessage.
 */
#region Namespaces

using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using AmountInWords;


#endregion
namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        #region StudentsInformation
        public string GetStudentInformation(string RollNo,out string CourseName,out string Branch,out string SemesterName,out string StudentName,out int StudentId)
        {
            // Out parameters must be assigned on every path, and these blanks and 0 are what the
            // caller gets when no student is found.
            CourseName = ""; Branch = ""; SemesterName = ""; StudentId = 0; StudentName = "";
            // A new command is needed so parameters from an earlier call are not still in the
            // collection when these names are added again.
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            // Output parameters are added with a null value. Their sizes cap what comes back: a
            // course name longer than 10 characters would not fit.
            AddParameter("@CourseName", SqlDbType.VarChar, 10, null);
            AddParameter("@Branch", SqlDbType.VarChar, 10, null);
            AddParameter("@SemesterName", SqlDbType.VarChar, 50, null);
            AddParameter("@StudentName", SqlDbType.VarChar,100, null);
            AddParameter("@StudentId", SqlDbType.Int, 0, null);
            CmdCAP.Parameters["@CourseName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@Branch"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@SemesterName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@StudentName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@StudentId"].Direction = ParameterDirection.Output;
           
            SqlCommandExecution(CommandType.StoredProcedure,"uspGetStudentInformation");
            // A DBNull @StudentId is treated as "no match". The other outputs are read only inside
            // this branch, so their values are never converted when no row was found.
            if (CmdCAP.Parameters["@StudentId"].Value != DBNull.Value)
            {
                StudentId = Convert.ToInt32(CmdCAP.Parameters["@StudentId"].Value);
                CourseName = CmdCAP.Parameters["@CourseName"].Value.ToString();
                Branch = CmdCAP.Parameters["@Branch"].Value.ToString();
                SemesterName = CmdCAP.Parameters["@SemesterName"].Value.ToString();
                StudentName = CmdCAP.Parameters["@StudentName"].Value.ToString();
            }
            return ErrorMessage;
        }
        

        /// <summary>
        /// Geting Admissionnumber of type admissionnumber 
        /// </summary>
        public int GetAdmissionNo()
        {
            // Defaults to 1 so a query that yields no row still returns a usable number.
            int AdNo=1;
           CmdCAP = new SqlCommand();                                      
            // The SQL adds one to the highest stored number, and IsNull turns an empty table into
            // 1. For example, a highest AdmissionNo of 41 gives 42. The number is only computed
            // here; nothing is written to tblAdmissionNo.
            CmdCAP.CommandText = "Select IsNull(Max(AdmissionNo)+1,1) From tblAdmissionNo";
            SetToDataTable(CommandType.Text);
            if (dt != null && dt.Rows.Count > 0)
            {
                AdNo = Convert.ToInt32(dt.Rows[0][0]);
            }
            return AdNo;
        }

      
        public string SaveStudent(int StudentId, string StudentName, char Gender, string FatherName, string Occupation, double Income, string DOB, string Religion,
            string PresentAddress, string PhoneNo, string MobileNo, string PermanentAddress, string Photo, int EAMCETRank, string HallTicketNo, char SeatType, string Caste, string ParentEmail,
            string IdentificationMarks, byte CourseId, int BranchId, string DOA, out long returnStudentId,int TenthMarks,int InterMarks,int CasteId,bool Scholarship,char AdmissionType,int SemesterId,
            string EmailId,string EntranceType,string BloodGroup, string ParentMobileNo, string GuardianName, string GuardianRelation, string LastStudiedInstitute, string AdmissionNo, double DiplomaOrDegreeMarks,
            double TenthPerc, double InterPerc, string RollNo,int HostelId,string RoomNo,char OutingWith,int UserId,string MotherName,string Nationality)
        {

            CmdCAP = new SqlCommand();
            // A StudentId of 0 or less sends no @StudentId. The same value still goes into
            // @RetStudentId below.
            if (StudentId > 0)
            {
                AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            }
            AddParameter("@Gender", SqlDbType.Char, 1, Gender);
            AddParameter("@SName", SqlDbType.VarChar, 100, StudentName);
            AddParameter("@FName", SqlDbType.VarChar, 50, FatherName);
            AddParameter("@Occupation", SqlDbType.VarChar, 50, Occupation);
            if (Income > 0)
            {
                AddParameter("@Income", SqlDbType.Float, 0, Income);
            }
            // DOB is sent as text of up to 11 characters, not as a date type, so its format is
            // whatever the caller passes.
            if (DOB != "")
            {
                AddParameter("@DOB", SqlDbType.VarChar, 11, DOB);
            }
            AddParameter("@Religion", SqlDbType.VarChar, 20, Religion);
            AddParameter("@PresentAddress", SqlDbType.VarChar, 100, PresentAddress);
            AddParameter("@TelePhoneNo", SqlDbType.VarChar, 10, PhoneNo);
            AddParameter("@MobileNo", SqlDbType.VarChar, 15, MobileNo);
            AddParameter("@PermanentAddress", SqlDbType.VarChar, 100, PermanentAddress);
            AddParameter("@Photo", SqlDbType.VarChar, 15, Photo);
            if (EAMCETRank > 0)
            {
                AddParameter("@Rank", SqlDbType.Int, 0, EAMCETRank);
            }
            AddParameter("@HTNo", SqlDbType.VarChar, 20, HallTicketNo);
            AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            AddParameter("@Caste", SqlDbType.VarChar,10, Caste);
            AddParameter("@ParentEmail", SqlDbType.VarChar, 75, ParentEmail);
            AddParameter("@IdentificationMarks", SqlDbType.VarChar, 200, IdentificationMarks);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            // @RetStudentId is sent with the incoming StudentId and is switched to InputOutput
            // further down, so the procedure can both read it and return the saved id.
            AddParameter("@RetStudentId", SqlDbType.Int, 0, StudentId);
            // TenthMarks and InterMarks are ints but are sent as Float, and they are always sent,
            // even when 0, unlike the percentage fields below.
            AddParameter("@TenthMarks", SqlDbType.Float, 0, TenthMarks);
            AddParameter("@InterMarks", SqlDbType.Float, 0, InterMarks);
            if (CasteId > 0)
            {
                AddParameter("@CasteId", SqlDbType.SmallInt, 0, CasteId);
            }
            AddParameter("@Scholarship", SqlDbType.Bit, 0, Scholarship);
            AddParameter("@AdmissionType", SqlDbType.Char, 1, AdmissionType);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@EmailId", SqlDbType.VarChar, 75, EmailId);
            AddParameter("@EntranceType", SqlDbType.VarChar, 10, EntranceType);
            AddParameter("@BloodGroup", SqlDbType.VarChar, 3, BloodGroup);
            AddParameter("@ParentMobileNo", SqlDbType.VarChar, 10, ParentMobileNo);
            AddParameter("@GurdianName", SqlDbType.VarChar, 50, GuardianName);
            AddParameter("@RelationWithGuardian", SqlDbType.VarChar, 50, GuardianRelation);
            AddParameter("@LastStudiedInstitute", SqlDbType.VarChar, 100, LastStudiedInstitute);
            if (AdmissionNo != "")
            {
                AddParameter("@AdmissionNo", SqlDbType.VarChar, 15, AdmissionNo);
            }
            if (DiplomaOrDegreeMarks > 0)
            {
                AddParameter("@DMarks", SqlDbType.Real, 0, DiplomaOrDegreeMarks);
            }
            if (RollNo != "")
            {
                AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            }
            if (TenthPerc > 0)
            {
                AddParameter("@TenthPerc", SqlDbType.Real, 0, TenthPerc);
            }
            if (InterPerc > 0)
            {
                AddParameter("@InterPerc", SqlDbType.Real, 0, InterPerc);
            }
            // The four hostel values are sent together and only when HostelId is positive. A
            // RoomNo, OutingWith or UserId given with HostelId 0 is therefore dropped.
            if (HostelId > 0)
            {
                AddParameter("@HostelId", SqlDbType.SmallInt, 0, HostelId);
                AddParameter("@RoomNo", SqlDbType.VarChar, 4, RoomNo);
                AddParameter("@OutingWith", SqlDbType.Char, 1, OutingWith);
                AddParameter("@UserId", SqlDbType.Int, 0, UserId);
            }
            AddParameter("@MotherName", SqlDbType.VarChar, 50, MotherName);
            AddParameter("@Nationality", SqlDbType.VarChar, 20, Nationality);
            // The direction must be set after the parameter exists and before execution, or the
            // value written by the procedure would not be read back.
            CmdCAP.Parameters["@RetStudentId"].Direction = ParameterDirection.InputOutput;          
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStudent");
            // The returned id is read as long, although the parameter is declared as Int.
            returnStudentId = Convert.ToInt64(CmdCAP.Parameters["@RetStudentId"].Value);
            return ErrorMessage;
        }
        /// <summary>
        /// A short form of the save that posts only name, gender, branch, semester, batch and an
        /// optional father's name to uspSaveStudent. CourseId is always sent as 1, and no student
        /// id is read back.
        /// </summary>
        public string SaveStudent(int StudentId, string StudentName, char Gender, int BranchId, int SemesterId, string Batch,string FatherName)
        {

            CmdCAP = new SqlCommand();
            if (StudentId > 0)
            {
                AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            }
            AddParameter("@Gender", SqlDbType.Char, 1, Gender);
            AddParameter("@SName", SqlDbType.VarChar, 100, StudentName);            
            // CourseId is fixed at 1 for every record saved through this overload.
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, 1);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            // Batch is sent as @YearId, a two-character value.
            AddParameter("@YearId", SqlDbType.Char, 2, Batch);           
            // FatherName goes under @FatherName, not @FName as in the full save, and only when it
            // is non-empty.
            if ( FatherName!= "")
            {
                AddParameter("@FatherName", SqlDbType.VarChar, 75, FatherName);
            }
           
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStudent");
           
            return ErrorMessage;
        }
        public string ImportStudent(int StudentId, string StudentName, char Gender, string FatherName, string Occupation, double Income, string DOB, string Religion,
          string PresentAddress, string PhoneNo, string MobileNo, string PermanentAddress, string Photo, int EAMCETRank, string HallTicketNo, char SeatType, string Caste, string ParentEmail,
          string IdentificationMarks, int CourseId, int BranchId, string DOA, out long returnStudentId, int TenthMarks, int InterMarks, int CasteId, bool Scholarship, char AdmissionType, int SemesterId,
          string EmailId, string EntranceType, string BloodGroup, string ParentMobileNo, string GuardianName, string GuardianRelation, string LastStudiedInstitute, string RollNo, int Batch,string SubCaste,double DegreeMarks)
        {

            CmdCAP = new SqlCommand();
            if (StudentId > 0)
            {
                AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            }
            AddParameter("@Gender", SqlDbType.Char, 1, Gender);
            AddParameter("@SName", SqlDbType.VarChar, 100, StudentName);
            AddParameter("@FName", SqlDbType.VarChar, 50, FatherName);
            AddParameter("@Occupation", SqlDbType.VarChar, 50, Occupation);
            if (Income > 0)
            {
                AddParameter("@Income", SqlDbType.Float, 0, Income);
            }
            if (DOB != "")
            {
                AddParameter("@DOB", SqlDbType.VarChar, 11, DOB);
            }
            AddParameter("@Religion", SqlDbType.VarChar, 20, Religion);
            AddParameter("@PresentAddress", SqlDbType.VarChar, 100, PresentAddress);
            AddParameter("@TelePhoneNo", SqlDbType.VarChar, 10, PhoneNo);
            AddParameter("@MobileNo", SqlDbType.VarChar, 15, MobileNo);
            AddParameter("@PermanentAddress", SqlDbType.VarChar, 100, PermanentAddress);
            AddParameter("@Photo", SqlDbType.VarChar, 15, Photo);
            if (EAMCETRank > 0)
            {
                AddParameter("@Rank", SqlDbType.Int, 0, EAMCETRank);
            }
            AddParameter("@HTNo", SqlDbType.VarChar, 20, HallTicketNo);
            AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            AddParameter("@Caste", SqlDbType.VarChar, 10, Caste);
            AddParameter("@ParentEmail", SqlDbType.VarChar, 75, ParentEmail);
            AddParameter("@IdentificationMarks", SqlDbType.VarChar, 200, IdentificationMarks);
            // CourseId is an int here but is sent as TinyInt, so it must fit 0 to 255.
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            AddParameter("@RetStudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@TenthMarks", SqlDbType.Float, 0, TenthMarks);
            AddParameter("@InterMarks", SqlDbType.Float, 0, InterMarks);
            if (CasteId > 0)
            {
                AddParameter("@CasteId", SqlDbType.SmallInt, 0, CasteId);
            }
            AddParameter("@Scholarship", SqlDbType.Bit, 0, Scholarship);
            AddParameter("@AdmissionType", SqlDbType.Char, 1, AdmissionType);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@EmailId", SqlDbType.VarChar, 75, EmailId);
            AddParameter("@EntranceType", SqlDbType.VarChar, 10, EntranceType);
            AddParameter("@BloodGroup", SqlDbType.VarChar, 3, BloodGroup);
            AddParameter("@ParentMobileNo", SqlDbType.VarChar, 10, ParentMobileNo);
            AddParameter("@GurdianName", SqlDbType.VarChar, 50, GuardianName);
            AddParameter("@RelationWithGuardian", SqlDbType.VarChar, 50, GuardianRelation);
            AddParameter("@LastStudiedInstitute", SqlDbType.VarChar, 100, LastStudiedInstitute);
            if (RollNo != "")
            {
                AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            }
            // Batch is always sent, so a batch of 0 reaches the procedure as 0.
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            if (SubCaste != "")
            {
                AddParameter("@SubCaste", SqlDbType.VarChar, 30, SubCaste);
            }
            // DegreeMarks fills the same @DMarks parameter that DiplomaOrDegreeMarks fills in the
            // full SaveStudent.
            if (DegreeMarks > 0)
            {
                AddParameter("@DMarks", SqlDbType.Real, 0, DegreeMarks);
            }
            CmdCAP.Parameters["@RetStudentId"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStudent");
            returnStudentId = Convert.ToInt64(CmdCAP.Parameters["@RetStudentId"].Value);
            return ErrorMessage;
        }

        /// <summary>
        /// Deletion of students with sutdent type 
        /// </summary>
        public String DeleteStudents(String StudentIds, Char StudentType)
        {
            // Deletes a comma-separated list of student ids in one statement, from the alumni
            // table when StudentType is 'A' and from tblStudents otherwise. Rows whose id appears
            // in tblfeespayments are kept.
            CmdCAP = new SqlCommand();
            String strSql = "";
            StringBuilder SafeIds = new StringBuilder();
            // Each piece is trimmed and kept only if it parses as a long, so text in the list
            // never reaches the SQL. A null list is treated as empty.
            foreach (String Id in (StudentIds ?? "").Split(','))
            {
                long ParsedId;
                if (long.TryParse(Id.Trim(), out ParsedId))
                {
                    // Every kept id is followed by a comma, and a trailing 0 is appended in the
                    // SQL to close the list. For example, "12, x,7" becomes "12,7," and then
                    // In(12,7,0), and an empty list becomes In(0).
                    SafeIds.Append(ParsedId).Append(",");
                }
            }
            // Any type other than 'A' goes to tblStudents, including unexpected characters.
            if (StudentType != 'A')
            {
                // The not-in clause skips students with fee payments, so fewer rows than requested
                // may be deleted, and no count is returned.
                strSql = "Delete From tblStudents Where StudentId In(" + SafeIds + "0) and studentid not in(select studentid from tblfeespayments)";
            }
            else
            {
                strSql = "Delete From tblStudents_alumini Where StudentId In(" + SafeIds + "0) and studentid not in(select studentid from tblfeespayments)";
            }
            SqlCommandExecution(CommandType.Text, strSql);
            return ErrorMessage;

        }


        /// <summary>
        /// To Get Students with scholarship
        /// </summary>
        public DataTable GetScholarshipStudents(int CourseId, int BranchId, int SemesterId, string Category, int CasteId)
        {
            // SemesterId is always sent here, while CourseId, BranchId, Category (as @Caste) and
            // CasteId are sent only when set, so an unset filter leaves that column unfiltered as
            // far as this code controls.
            CmdCAP = new SqlCommand();
            if (CourseId> 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (Category != "")
            {
                AddParameter("@Caste", SqlDbType.VarChar, 10, Category);
            }
            if (CasteId > 0)
            {
                AddParameter("@CasteId", SqlDbType.SmallInt, 0, CasteId);
            }
            CmdCAP.CommandText = "uspGetScholarshipStudents";
            SetToDataTable();
            return dt;
        }



        /// <summary>
        /// Gets students with scholarship
        /// </summary>
        public DataTable GetScholarshipStudents(int CourseId,int BranchId,int SemesterId)
        {
            // Here all three filters are optional, and a SemesterId of 0 is left out, unlike the
            // DataSet overloads where 0 is still sent.
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId > 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            CmdCAP.CommandText = "uspGetScholarshipStudents";
            SetToDataTable();
            return dt;
        }

        public DataSet GetScholarshipStudents(int CourseId, int BranchId, int SemesterId,bool ShowYears)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            // The test is >= 0, so semester 0 is sent as a value and only a negative SemesterId
            // drops the filter.
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            AddParameter("@ShowYearsAlso", SqlDbType.Bit, 0, ShowYears);
            FillDataSet("uspGetScholarshipStudents");
            return DsCAP;
        }



        /// <summary>
        /// Get Students with Scholarship 
        /// </summary>
        public DataSet GetScholarshipStudents(int CourseId, int BranchId, int SemesterId, bool ShowYears,string Category,char EntryType)
        {
            // Adds category and entry-type filters to the DataSet form. "-" and "" for Category,
            // and '-' for EntryType, mean "no filter" and send no parameter.
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            AddParameter("@ShowYearsAlso", SqlDbType.Bit, 0, ShowYears);
            if (Category != "" && Category!="-")
            {
                AddParameter("@Caste", SqlDbType.VarChar,10, Category);
            }
            if (EntryType != '-')
            {
                AddParameter("@entrytype", SqlDbType.Char, 1, EntryType);
            }
            FillDataSet("uspGetScholarshipStudents");
            return DsCAP;
        }

        /// <summary>
        /// Get students sorted with Given filter values
        /// </summary>
        public DataSet GetScholarshipStudents(int CourseId, int BranchId, int SemesterId, bool ShowYears, string Category, char EntryType,int Batch)
        {
            // Same as the six-argument form plus an optional batch filter, sent only when Batch is
            // positive.
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            AddParameter("@ShowYearsAlso", SqlDbType.Bit, 0, ShowYears);
            if (Category != "" && Category != "-")
            {
                AddParameter("@Caste", SqlDbType.VarChar, 10, Category);
            }
            if (EntryType != '-')
            {
                AddParameter("@entrytype", SqlDbType.Char, 1, EntryType);
            }
            if (Batch > 0)
            {
                AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            }
            FillDataSet("uspGetScholarshipStudents");
            return DsCAP;
        }

        /// <summary>
        /// Get Students related to sections wise
        /// </summary>
        public DataSet GetStudentsForSections(int CourseId, int BranchId,int SectionId, out string Error,int SemesterId)
        {
            // All four ids are always sent, and any execution error is copied to Error as well as
            // being left in ErrorMessage.
            Error = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            FillDataSet("uspGetStudentsByCourseBranchSection");
            Error = ErrorMessage;
            return DsCAP;
        }


        /// <summary>
        /// Calls uspGetHostelFees with no parameters and returns its DataSet as is.
        /// </summary>
        public DataSet GetHostelScholarshipStudents()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetHostelFees");
            return DsCAP;
        }
       
    
        /// <summary>
        /// Runs the caller's SQL text unchanged as a text command, so the statement itself decides
        /// what is updated. Only ErrorMessage is returned.
        /// </summary>
        public String UpdateStudentsSection(String StrQry)
        {
            CmdCAP = new SqlCommand();
            SqlCommandExecution(CommandType.Text, StrQry);
            return ErrorMessage;
        }

    
        /// <summary>
        /// To Get Students Address
        /// </summary>
        public DataTable  GetParentsAddress(int BranchId, int SemesterId,int Section)
        {
            // Selects parent addresses by branch and semester. Section is optional and dropped
            // when 0 or less.
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            CmdCAP.CommandText = "uspShowParentsAddress";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Uses the same procedure as the other address lookups but filters by course, branch and
        /// batch instead of semester. Only Section is optional.
        /// </summary>
        public DataTable GetParentsAddress(int CourseId, int BranchId, int Batch, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@batch", SqlDbType.SmallInt,0, Batch);
            if (Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            CmdCAP.CommandText = "uspShowParentsAddress";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Single-student form of the parent address lookup, passing only the roll number.
        /// </summary>
        public DataTable GetParentsAddress(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@rollno",SqlDbType.VarChar,15,RollNo);
            CmdCAP.CommandText = "uspShowParentsAddress";
            SetToDataTable();
            return dt; 
        }

        public DataTable GetStudentAddresses(string RollNo)
        {
            // Reads a student's own contact details by roll number.
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo",SqlDbType.VarChar,15,RollNo);
            CmdCAP.CommandText = "uspGetStudentAddresses";
            SetToDataTable();
            return dt;
        }

        public string ChangeStudentAddresses(string RollNo, string MobileNo, string EmailId)
        {
            // Sends all three values unconditionally, so a blank mobile number or e-mail is passed
            // as blank rather than left out.
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo",SqlDbType.VarChar,15,RollNo);
            AddParameter("@MobileNo",SqlDbType.VarChar,10,MobileNo);
            AddParameter("@EmailId",SqlDbType.VarChar,75,EmailId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspChangeStudentAddresses");
            return ErrorMessage;
        }


        /// <summary>
        /// Deletes one student through uspDeleteStudent inside its own connection and transaction
        /// instead of the shared execution helpers, so a failure is rolled back and its message is
        /// returned.
        /// </summary>
        public string DeleteStudent(String RollNo, int StudentId, String StudentType, int DeletedBy)
        {
            // Cleared first so a message left by an earlier call is not reported when this delete
            // succeeds.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@studenttype", SqlDbType.Char, 1, StudentType);
            AddParameter("@deletedby", SqlDbType.SmallInt, 0, DeletedBy);
            AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspDeleteStudent";
            // The using block disposes the connection on every path, including after a rollback.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    // After a commit or rollback the transaction's Connection is null, so this
                    // check avoids a second rollback. It also guards against the case where Open
                    // or BeginTransaction failed and tranCAP is not a live transaction.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    // Only the exception message is kept. The exception is not rethrown, so
                    // callers must check the returned string.
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }

        public string UpdateRollNos(string StudentIds, string RollNos, int CourseId, int BranchId,int SemesterId)
        {
            // Student ids and roll numbers go as two strings of up to 2000 characters each, and
            // matching one list to the other is left to uspUpdateRollNos.
            CmdCAP = new SqlCommand();
            AddParameter("@StudentIds", SqlDbType.VarChar, 2000, StudentIds);
            AddParameter("@RollNos", SqlDbType.VarChar, 2000, RollNos);
            AddParameter("@CourseId",SqlDbType.TinyInt,0,CourseId);
            AddParameter("@BranchId",SqlDbType.SmallInt,0,BranchId);
            // SemesterId is sent as SmallInt here, while most other methods send it as TinyInt.
            AddParameter("@SemesterId",SqlDbType.SmallInt,0,SemesterId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateRollNos");
            return ErrorMessage; 
        }

    

        public DataSet GetDetainedStudents(int CourseId)
        {
            // CourseId is always sent, even when 0.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            FillDataSet("uspGetDetainedStudents");
            return DsCAP;
        }

        /// <summary>
        /// Both filters are optional here and are dropped when 0 or less.
        /// </summary>
        public DataTable GetDetainedStudents(int CourseId,int Batch)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@courseid",SqlDbType.TinyInt,0,CourseId);
            }
            if (Batch > 0)
            {
                AddParameter("@batch",SqlDbType.SmallInt,0,Batch);
            }
            CmdCAP.CommandText="uspGetDetainedStudents";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns the rejoined students from uspgetrejoinedstudents, with no filters.
        /// </summary>
        public DataTable GetRejoinedStudents()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetrejoinedstudents";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// CourseId and DetainedBy are always sent. BranchId and Batch are dropped when not
        /// positive, while SemesterId is sent for 0 and dropped only when negative.
        /// </summary>
        public DataSet GetDetainedStudents(int CourseId, int BranchId, int SemesterId, char DetainedBy,int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            }
            AddParameter("@DetainedBy", SqlDbType.Char, 1, DetainedBy);
            if (Batch > 0)
            {
                AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            }
            FillDataSet("uspGetDetainedStudents");
            return DsCAP;
        }
       
        /// <summary>
        /// Promotes detained students in one call: ids, target semesters and join dates each go as
        /// a string of up to 500 characters, and the run uses the transactional helper, so the
        /// updates succeed or fail together as far as that helper ensures.
        /// </summary>
        public string PromoteDetainedStudents(string StrStudentIds, string StrSemesterIds,string StrJoinDates,int UserId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StrStudentIds", SqlDbType.VarChar, 500, StrStudentIds);
            AddParameter("@StrSemesterIds", SqlDbType.VarChar, 500, StrSemesterIds);
            AddParameter("@StrJoinDates", SqlDbType.VarChar, 500, StrJoinDates);
            // UserId is sent as SmallInt, so it must fit that range.
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspPromoteDetainedStudents");
            
            return ErrorMessage;
        }

        /// <summary>
        /// Get Students that are taken councelling
        /// </summary>
      public DataTable GetCouncilingStudents(int CourseId, int Batch,int BranchId)
        {
            // All three values are always sent, so a 0 reaches the procedure as 0 rather than as a
            // missing filter. BranchId is sent as TinyInt here.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            CmdCAP.CommandText="uspGetCouncilingStudents";
            SetToDataTable();
            return dt; 
        }
        #endregion
    }
}
