/*
 * Reads and writes academic records (screen visibility, exam sessions, check-ins, past marks,
 * attendance, lesson plans, timetables, college strength) and faculty development and in-house
 * conference entries in SQL Server. Most methods follow one pattern: build a fresh SqlCommand in
 * the shared CmdCAP field, attach typed parameters with AddParameter, run it through a shared
 * helper, then return the dt, DsCAP or ErrorMessage field. Each call overwrites those fields, so
 * calls on one instance must run one after another, and a result must be taken before the next
 * call. The marks import and the in-house conference save open their own connection and
 * transaction so that bulk copies and procedure calls commit or roll back together. Save methods
 * that take file names write the files only after the database step succeeds, naming them from the
 * record's serial number.
 */
#region
using System;
using System.Data;
using System.Data.SqlClient;
#endregion

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// Returns the isshow flag of one screen row. When the query finds no row, the result stays
        /// false.
        /// </summary>
        public bool GetStudentScreenPermission(int ScreenId)
        {
            bool res = false;
            CmdCAP = new SqlCommand();
            AddParameter("@screenid", SqlDbType.Int, 0, ScreenId);
            CmdCAP.CommandText = "select isshow from tblstudentscreens where screenid=@screenid";
            // Text command type is passed because CommandText is an inline query. The no-argument
            // SetToDataTable calls below are used where CommandText names a stored procedure.
            SetToDataTable(CommandType.Text);
            if (dt != null && dt.Rows.Count > 0)
            {
                res = Convert.ToBoolean(dt.Rows[0]["isshow"]);
            }
            return res;
        }

        public DataTable GetExamHeldCoursesByMonthYear(int HeldMonth, int HeldYear)
        {
            CmdCAP = new SqlCommand();
            // Month and year go as TinyInt and SmallInt, so a month must fit 0 to 255 and a year
            // must be 32767 or less for the conversion to succeed.
            AddParameter("@heldmonth", SqlDbType.TinyInt, 0, HeldMonth);
            AddParameter("@heldyear", SqlDbType.SmallInt, 0, HeldYear);
            CmdCAP.CommandText = "uspgetexamheldcourses";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Deletes external marks for one course, branch, batch, semester and exam session through
        /// the transaction helper. An empty return string means no error was recorded; otherwise it
        /// carries the message.
        /// </summary>
        public string DeleteExternalMarks(int CourseId, int BranchId, int MarksSemester, int Batch, int HeldMonth, int HeldYear, int UserId, char ExamType)
        {
            // Reset first so that a message left by an earlier call on this instance is not
            // returned as this call's result.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@markssemester", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@heldmonth", SqlDbType.TinyInt, 0, HeldMonth);
            AddParameter("@heldyear", SqlDbType.SmallInt, 0, HeldYear);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            AddParameter("@examtype", SqlDbType.Char, 1, ExamType);
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspdeleteexternalmarks");
            return ErrorMessage;
        }

        public DataSet GetStudentsCheckins(int CourseId, int BranchId, int SemesterId, int SectionId, string FromDate, string ToDate)
        {
            // Appending the time makes the upper bound cover the whole last day. A date-only value
            // becomes that day at 11:59 PM, the last minute SmallDateTime can hold for it, so
            // check-ins late that evening are included.
            ToDate += " 11:59 PM";
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            // Filters are optional here. Branch and section are sent only when positive, while
            // semester is still sent at zero and left out only when negative, so 0 is a real
            // semester filter.
            if (BranchId > 0)
            {
                AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (SectionId > 0)
            {
                AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            }
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            FillDataSet("uspgetstudentcheckins");
            return DsCAP;
        }

        /// <summary>
        /// Records the month and year an exam of the given type was held for a course, batch and
        /// semester. It runs through SqlCommandExecution rather than the transaction helper and
        /// returns ErrorMessage, empty when nothing failed.
        /// </summary>
        public string SaveExamHeldMonthYear(int CourseId, int Batch, int SemesterId, char ExamType, int HeldMonth, int HeldYear)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@examtype", SqlDbType.Char, 1, ExamType);
            AddParameter("@heldmonth", SqlDbType.TinyInt, 0, HeldMonth);
            AddParameter("@heldyear", SqlDbType.SmallInt, 0, HeldYear);
            SqlCommandExecution(CommandType.StoredProcedure, "uspsaveexamhelddetails");
            return ErrorMessage;
        }

        public DataTable GetExamFeeReceiptDetails(int ReceiptNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@receiptno", SqlDbType.Int, 0, ReceiptNo);
            CmdCAP.CommandText = "uspgetexamregistrationdetails";
            SetToDataTable();
            return dt;
        }

        public DataTable GetBatchAndSemestersByAcademicYear(int CourseId, int AcademicYear, int BranchId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@academicyear", SqlDbType.SmallInt, 0, AcademicYear);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            CmdCAP.CommandText = "uspgetbatchandsemesterbyacademicyear";
            SetToDataTable();
            return dt;
        }

        public DataSet GetAlumniFeedback(int CourseId, int BranchId, int Batch, int ForTheSemester, int SectionId, int TermId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, ForTheSemester);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@termid", SqlDbType.TinyInt, 0, TermId);
            FillDataSet("uspgetclassfeedback_alumni", 300);
            return DsCAP;
        }

        public DataSet GetPreviousInternalMarks(int CourseId, int BranchId, int Batch, int MarksSemester, int PresentSemester, int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@markssemester", SqlDbType.TinyInt, 0, MarksSemester);
            // As in the check-in query, a present semester of 0 is still sent; only a negative
            // value drops the filter.
            if (PresentSemester >= 0)
            {
                AddParameter("@currentsemesterid", SqlDbType.TinyInt, 0, PresentSemester);
            }
            if (SectionId > 0)
            {
                AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            }
            FillDataSet("uspgetpreviousinternalmarks");
            return DsCAP;
        }

        /// <summary>
        /// Returns the table and also hands back ErrorMessage through the ErrMsg out parameter.
        /// </summary>
        public DataTable GetBatchPastAttendance(int CourseId, int BranchId, int AttendanceSemester, int Batch, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            // Batch is declared as a four-character VarChar rather than a number, so the integer
            // reaches the procedure as text.
            AddParameter("@batch", SqlDbType.VarChar, 4, Batch);
            AddParameter("@attendsemester", SqlDbType.TinyInt, 0, AttendanceSemester);
            CmdCAP.CommandText = "uspgetbatchattendance";
            SetToDataTable();
            // Copies whatever ErrorMessage holds after SetToDataTable runs. ErrMsg was set empty
            // first, so the out parameter is assigned on every path.
            ErrMsg = ErrorMessage;
            return dt;
        }

        public DataTable GetPerviousLessonPlan(string TableName, int SubjectId, int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@lptable", SqlDbType.VarChar, 50, TableName);
            AddParameter("@subjectid", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            CmdCAP.CommandText = "uspgetlplan_previous";
            SetToDataTable();
            return dt;
        }

        public DataSet GetPreviousTimeTable(int CourseId, int BranchId, int SemesterId, int SectionId, int AcademicYear)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@academicyear", SqlDbType.SmallInt, 0, AcademicYear);
            FillDataSet("uspgetprevioustimetable");
            return DsCAP;
        }

        /// <summary>
        /// Stages the marks rows and lets a stored procedure import them, all in one transaction.
        /// The return is empty on success; otherwise it holds either the invalid roll numbers
        /// reported by the procedure or an exception message.
        /// </summary>
        public string ImportPreviousInternalMarks(int CourseId, int BranchId, int MarksSemester, int UserId, DataTable DTMarks)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@markssemester", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            // Declared InputOutput with an empty start value so the procedure can fill it with up
            // to 500 characters of rejected roll numbers.
            AddParameter("@invalidrollnos", SqlDbType.VarChar, 500, "");
            CmdCAP.Parameters["@invalidrollnos"].Direction = ParameterDirection.InputOutput;

            CmdCAP.CommandText = "uspimportprevioussemimarks";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // The bulk copy runs inside the same transaction as the procedure call, so the
                    // procedure sees the staged rows in tbltempdata before commit, and a rollback
                    // removes both. With default options and no column mappings, DTMarks columns
                    // are matched to tbltempdata by position, so their order must match.
                    SqlBulkCopy SBC = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    SBC.DestinationTableName = "tbltempdata";
                    SBC.WriteToServer(DTMarks);

                    CmdCAP.ExecuteNonQuery();
                    ErrorMessage = CmdCAP.Parameters["@invalidrollnos"].Value.ToString();

                    // Any reported invalid roll number rolls back the whole import, including the
                    // staged rows, so nothing is partly saved.
                    if (ErrorMessage == "")
                    {
                        tranCAP.Commit();
                    }
                    else
                    {
                        tranCAP.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    // Rollback is attempted only while the transaction is still active. After
                    // Commit or Rollback its Connection is null, so the check avoids a second
                    // completion.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }

            return ErrorMessage;
        }

        /// <summary>
        /// Returns the whole data set for one academic year. The overload below calls the same
        /// procedure with extra filters and returns only a table.
        /// </summary>
        public DataSet GetPreviousCollegeStrength(int AcademicYear, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@academicyear", SqlDbType.VarChar, 4, AcademicYear);
            FillDataSet("uspgetcollegestrength_previousay");
            ErrMsg = ErrorMessage;
            return DsCAP;
        }

        public DataTable GetPreviousCollegeStrength(int AcademicYear, int SemesterId, char Gender, int BranchId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@academicyear", SqlDbType.VarChar, 4, AcademicYear);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            // A gender of '-' means no gender filter, so the parameter is left out; any other
            // character is sent as is.
            if (Gender != '-')
            {
                AddParameter("@gender", SqlDbType.Char, 1, Gender);
            }
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            CmdCAP.CommandText = "uspgetcollegestrength_previousay";
            SetToDataTable();
            return dt;
        }
        #region Faculty Development

        /// <summary>
        /// Inserts when SerialNo is 0 and updates otherwise, then stores the paper and certificate
        /// files under names built from the record's serial number. Returns empty on success,
        /// otherwise the database or file error text.
        /// </summary>
        public string InsertUpdateFacultyConference(int SerialNo, int FacultyId, string Theme, string FromDate, string ToDate, int OrganizedBy, string Organization, int VenueId, string VenueName, string Title, char ConferenceType, string[] SourceFileNames, string[] FolderNames)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, SerialNo == 0 ? 'I' : 'U');
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, FacultyId);
            AddParameter("@theme", SqlDbType.VarChar, 200, Theme);
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@organizedby", SqlDbType.SmallInt, 0, OrganizedBy);
            AddParameter("@organization", SqlDbType.VarChar, 100, Organization);
            AddParameter("@venueid", SqlDbType.SmallInt, 0, VenueId);
            AddParameter("@venue", SqlDbType.VarChar, 100, VenueName);
            AddParameter("@title", SqlDbType.VarChar, 100, Title);
            AddParameter("@conferencetype", SqlDbType.Char, 1, ConferenceType);
            // InputOutput lets the procedure hand back the key of a newly inserted row in the same
            // parameter.
            CmdCAP.Parameters["@serialno"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspinsertupdatefacultyconference");

            // The new key is read back only on a successful insert. On update the caller's
            // SerialNo is kept, and on a failed insert SerialNo stays 0, so no files are written.
            if (ErrorMessage == string.Empty && SerialNo == 0 && CmdCAP.Parameters["@serialno"].Value != DBNull.Value)
            {
                SerialNo = Convert.ToInt32(CmdCAP.Parameters["@serialno"].Value);
            }

            if (ErrorMessage == string.Empty && SerialNo > 0)
            {
                // For serial 42 the names are CN42_paper and CN42_cert. The paper comes first and
                // the certificate second, so SourceFileNames and FolderNames are expected in that
                // same order.
                string[] Names = new string[2] { "CN" + SerialNo + "_paper", "CN" + SerialNo + "_cert" };

                // Files are written after the transaction helper finishes. A file error therefore
                // replaces the empty ErrorMessage but leaves the saved row in place.
                ErrorMessage = SaveMultipleFiles(FolderNames, SourceFileNames, Names);
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes through the same procedure as insert and update, selected by mode 'D'. Only the
        /// key is sent, and no transaction helper is used.
        /// </summary>
        public string DeleteFacultyConference(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspinsertupdatefacultyconference");
            return ErrorMessage;
        }

        public DataTable GetFacultyConferences(int FacultyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, FacultyId);
            CmdCAP.CommandText = "uspgetfacultyconferences";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Saves a resource visit and then its invitation and permission files. The file names are
        /// not sent to the database by this call; they are only passed to SaveMultipleFiles.
        /// </summary>
        public string InsertUpdateFacultyResourceVisit(int SerialNo, int FacultyId, string Specialization, string Organization, string Place, string VisitDate, string InvitationFileName, string PermissionFileName)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            char Mode = SerialNo == 0 ? 'I' : 'U';
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, FacultyId);
            AddParameter("@specialization", SqlDbType.VarChar, 100, Specialization);
            AddParameter("@visitdate", SqlDbType.SmallDateTime, 0, VisitDate);
            AddParameter("@organization", SqlDbType.VarChar, 100, Organization);
            AddParameter("@place", SqlDbType.VarChar, 100, Place);
            CmdCAP.Parameters["@serialno"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspinsertupdatefacultyresourcevisit");

            // Unlike the conference and workshop saves, the returned key is read whenever it is
            // not DBNull: on update as well as insert, and even when ErrorMessage is set.
            if (CmdCAP.Parameters["@serialno"].Value != DBNull.Value)
            {
                SerialNo = Convert.ToInt32(CmdCAP.Parameters["@serialno"].Value);
            }
            if (ErrorMessage == string.Empty && SerialNo > 0)
            {
                // Both files go to the same folder. For serial 7 they are saved as RV7_inv and
                // RV7_per.
                string[] Folders = new string[2] { "resourcevisits", "resourcevisits" };
                string[] Files = new string[2] { InvitationFileName, PermissionFileName };
                string[] SaveFiles = new string[2] { "RV" + SerialNo + "_inv", "RV" + SerialNo + "_per" };
                this.ErrorMessage = SaveMultipleFiles(Folders, Files, SaveFiles);
            }
            return ErrorMessage;
        }

        public DataTable GetFacultyResourceVisits(int FacultyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, FacultyId);
            CmdCAP.CommandText = "uspgetfacultyresourcevisits";
            SetToDataTable();
            return dt;
        }

        public string DeleteFacultyResourceVisit(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspinsertupdatefacultyresourcevisit");
            return ErrorMessage;
        }
        /// <summary>
        /// Uses the same insert-or-update flow as the conference save, with one certificate file
        /// instead of two.
        /// </summary>
        public string InsertUpdateFacultyWorkshop(int SerialNo, int FacultyId, string Theme, string FromDate, string ToDate, int OrganizedBy, string Organization, int VenueId, string VenueName, char WorkshopType, string FileName)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, SerialNo == 0 ? 'I' : 'U');
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, FacultyId);
            AddParameter("@theme", SqlDbType.VarChar, 200, Theme);
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@organizedby", SqlDbType.SmallInt, 0, OrganizedBy);
            AddParameter("@organization", SqlDbType.VarChar, 100, Organization);
            AddParameter("@venueid", SqlDbType.SmallInt, 0, VenueId);
            AddParameter("@venue", SqlDbType.VarChar, 100, VenueName);
            AddParameter("@workshoptype", SqlDbType.Char, 1, WorkshopType);
            CmdCAP.Parameters["@serialno"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspinsertupdatefacultyworkshop");

            if (ErrorMessage == string.Empty && SerialNo == 0 && CmdCAP.Parameters["@serialno"].Value != DBNull.Value)
            {
                SerialNo = Convert.ToInt32(CmdCAP.Parameters["@serialno"].Value);
            }
            if (ErrorMessage == string.Empty && SerialNo > 0)
            {
                string[] Folder = new string[1] { "workshops" };
                string[] File = new string[1] { FileName };
                // For serial 15 the certificate is saved as wscert_15 in the workshops folder.
                string[] Name = new string[1] { "wscert_" + SerialNo };
                ErrorMessage = SaveMultipleFiles(Folder, File, Name);
            }
            return ErrorMessage;
        }

        public string DeleteFacultyWorkshop(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspinsertupdatefacultyworkshop");
            return ErrorMessage;
        }

        public DataTable GetFacultyWorkshops(int FacultyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, FacultyId);
            CmdCAP.CommandText = "uspgetfacultyworkshops";
            SetToDataTable();
            return dt;
        }
        #endregion

        #region In House Conference

        /// <summary>
        /// Saves an in-house conference with its committees, committee staff, committee students
        /// and papers in one transaction, then stores one file. SerialNo 0 inserts a new conference
        /// whose key is copied into every child row. A non-zero SerialNo means the child tables
        /// must already carry it in their serialno column. Returns empty on success, otherwise the
        /// exception or file error text.
        /// </summary>
        public string InsertUpdateInHouseConference(int SerialNo, int DepartmentId, string Title, string Theme, string Objective, string FromDate, string ToDate, string Description, DataTable DtComittes, DataTable DTComitteStaff, DataTable DTComitteStudents, int NoOfAttended, int NoOfPresentaions, string FileName, DataTable DTPapers)
        {

            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@title", SqlDbType.VarChar, 100, Title);
            AddParameter("@theme", SqlDbType.VarChar, 200, Theme);
            AddParameter("@objective", SqlDbType.VarChar, 200, Objective);
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@remarks", SqlDbType.VarChar, 2000, Description);
            AddParameter("@noofattended", SqlDbType.SmallInt, 0, NoOfAttended);
            AddParameter("@noofpresentaions", SqlDbType.SmallInt, 0, NoOfPresentaions);
            CmdCAP.Parameters["@serialno"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspinsertupdateinhouseconference";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // The main row goes first because every child row written afterwards in the
                    // same transaction needs its returned key.
                    CmdCAP.ExecuteNonQuery();
                    if (SerialNo == 0 && CmdCAP.Parameters["@serialno"].Value != DBNull.Value)
                    {
                        SerialNo = Convert.ToInt32(CmdCAP.Parameters["@serialno"].Value);

                        #region Set SerialNo on Comittees, Comitte Members, Comitte Students dataTables

                        // Every child table must have a serialno column. The new key is stamped
                        // into each row so that the bulk copies below link the rows to the
                        // conference just inserted.
                        foreach (DataRow dr in DtComittes.Rows)
                        {
                            dr["serialno"] = SerialNo;
                        }
                        foreach (DataRow dr in DTComitteStaff.Rows)
                        {
                            dr["serialno"] = SerialNo;
                        }
                        foreach (DataRow dr in DTComitteStudents.Rows)
                        {
                            dr["serialno"] = SerialNo;
                        }
                        foreach (DataRow dr in DTPapers.Rows)
                        {
                            dr["serialno"] = SerialNo;
                        }
                        // AcceptChanges makes the stamped key part of each row's current,
                        // unchanged state.
                        DtComittes.AcceptChanges();
                        DTComitteStaff.AcceptChanges();
                        DTComitteStudents.AcceptChanges();
                        DTPapers.AcceptChanges();
                        #endregion
                    }

                    // One bulk copy object, bound to the open transaction, is reused for each
                    // child table. CheckConstraints makes the server apply check constraints on
                    // the destination tables. No column mappings are added, so each DataTable's
                    // column order must match its destination table.
                    SqlBulkCopy SBC = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);

                    if (DtComittes.Rows.Count > 0)
                    {
                        SBC.DestinationTableName = "tblihconferencecomittes";
                        SBC.WriteToServer(DtComittes);

                        // Students and staff are written only when at least one committee row
                        // exists. With no committees, both tables are skipped even if they have
                        // rows.
                        if (DTComitteStudents.Rows.Count > 0)
                        {
                            SBC.ColumnMappings.Clear();
                            SBC.DestinationTableName = "tblihconferencestudents";
                            SBC.WriteToServer(DTComitteStudents);
                        }
                        if (DTComitteStaff.Rows.Count > 0)
                        {
                            // CmdCAP is reused for the staff rows. Clearing the parameters drops
                            // the conference parameters, while the command's connection and
                            // transaction stay set. The zero and empty values are placeholders
                            // replaced for each row.
                            CmdCAP.Parameters.Clear();
                            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
                            AddParameter("@comitteno", SqlDbType.TinyInt, 0, 0);
                            AddParameter("@staffid", SqlDbType.SmallInt, 0, 0);
                            AddParameter("@designation", SqlDbType.VarChar, 50, string.Empty);
                            CmdCAP.CommandText = "uspsaveihconferencecomittestaff";
                            // Staff rows go one at a time through a procedure rather than a bulk
                            // copy. Each row needs comitteno, staffid and designation columns.
                            foreach (DataRow dr in DTComitteStaff.Rows)
                            {
                                CmdCAP.Parameters["@comitteno"].Value = dr["comitteno"];
                                CmdCAP.Parameters["@staffid"].Value = dr["staffid"];
                                CmdCAP.Parameters["@designation"].Value = dr["designation"];
                                CmdCAP.ExecuteNonQuery();
                            }
                        }
                    }
                    // Papers are written whether or not any committee exists.
                    if (DTPapers.Rows.Count > 0)
                    {
                        SBC.ColumnMappings.Clear();
                        SBC.DestinationTableName = "tblihnconferencepapers";
                        SBC.WriteToServer(DTPapers);
                    }
                    // Commit happens before the file is saved, so the database rows stay even if
                    // saving the file fails.
                    tranCAP.Commit();

                    // An empty FileName skips the file step. For serial 3 the file is saved as
                    // cnih_3 in the conferencesih folder.
                    if (FileName != string.Empty && SerialNo > 0)
                    {
                        string[] Folder = new string[1] { "conferencesih" };
                        string[] File = new string[1] { FileName };
                        string[] Name = new string[1] { "cnih_" + SerialNo };
                        ErrorMessage = SaveMultipleFiles(Folder, File, Name);
                    }

                }
                catch (Exception ex)
                {
                    this.ErrorMessage = ex.Message;
                    // After a commit the transaction's Connection is null, so an exception raised
                    // while saving the file does not try a second rollback; only the message is
                    // kept.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return this.ErrorMessage;
        }

        public DataTable GetInHouseConferences(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            CmdCAP.CommandText="uspgetihconferences";
            SetToDataTable();
            return dt;
        }

        public DataSet GetInHouseConferenceDetails(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            FillDataSet("uspgetihconferencedetails");
            return DsCAP;
        }

        public string DeleteInHouseConference(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            SqlCommandExecution(CommandType.StoredProcedure, "uspinsertupdateinhouseconference");
            return ErrorMessage;
        }

        /// <summary>
        /// Removes one paper, matched by both the conference serial number and the paper number,
        /// using an inline parameterized delete.
        /// </summary>
        public string DeleteInHouseConferencePaper(int SerialNo, int PaperNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@paperno", SqlDbType.Int, 0, PaperNo);
            SqlCommandExecution(CommandType.Text, "delete from tblihnconferencepapers where serialno=@serialno and paperno=@paperno");
            return ErrorMessage;
        }

        #endregion

    }
}
