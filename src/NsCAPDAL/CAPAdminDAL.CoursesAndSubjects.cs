/*
 * Wraps the stored procedures for courses, branches, semesters, years, subjects, lab batches,
 * students and college details around one shared command object. The data methods first replace
 * CmdCAP with a fresh SqlCommand and add typed parameters through AddParameter. They then hand off
 * to one private executor: SqlCommandExecution for writes, SetToDataTable or FillDataSet for
 * reads, SetToDataTableCollection for every result set, or a data reader bound straight to a
 * DropDownList. Results come back through shared fields (dt, dtc, DsCAP) and failures through
 * ErrorMessage, which most executors clear first. Each call must therefore finish, and its result
 * be read, before the next call reuses those fields.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        // Public Data Methods

        public string InsertUpdateLabBatches(int BatchId, int CourseId, int BranchId, int SemesterId, int NoOfBatches, int SectionId)
        {
            // A new command is needed on every call because AddParameter appends to
            // CmdCAP.Parameters, and a reused command would still carry the previous call's
            // parameters.
            CmdCAP = new SqlCommand();
            // BatchId, CourseId, SemesterId, NoOfBatches and SectionId are sent as TinyInt, so
            // they must fit 0–255, while BranchId is SmallInt.
            AddParameter("@BatchId", SqlDbType.TinyInt, 0, BatchId);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@NoOfBatches", SqlDbType.TinyInt, 0, NoOfBatches);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            // SqlCommandExecution catches its own errors and reports them only through
            // ErrorMessage, which it clears first. An empty return string therefore means the
            // procedure ran without an exception.
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLabBatches");
            return ErrorMessage;

        }

        /// <summary>
        /// Returns the batches for one course, branch, semester and section as the first result set
        /// of uspGetLabBatches. On failure the table is empty and ErrorMessage holds the reason.
        /// </summary>
        public DataTable GetLabBatches(int CourseId, int BranchId, int SemesterId, int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            // Only the name is set here; SetToDataTable forces CommandType.StoredProcedure itself.
            CmdCAP.CommandText = "uspGetLabBatches";
            SetToDataTable();
            return dt;
            
        }
        /// <summary>
        /// Same error contract as InsertUpdateLabBatches. A delete blocked by rows in other tables
        /// surfaces as DisplayCustomError's message for SQL error 547.
        /// </summary>
        public string DeleteLabBatch(int BatchId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@BatchId", SqlDbType.TinyInt, 0, BatchId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteLabBatch");
            return ErrorMessage;
        }


        // Private Data Methods

        void SetToDataTableCollection()
        {
            // Opens its own connection and fills every result set of the stored procedure into
            // DsCAP, then exposes them as dtc. Unlike the other readers it uses no transaction and
            // no try/catch, and it neither clears nor sets ErrorMessage. Any failure therefore
            // propagates to the caller as an exception.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.CommandType = CommandType.StoredProcedure;
                // A 60-second timeout replaces the default of a new SqlCommand.
                // FillDataSet(string) and SetToDataTable(CommandType) leave the timeout as it
                // already is on the command.
                CmdCAP.CommandTimeout = 60;
                CmdCAP.Connection = ConCAP;
                DaCAP = new SqlDataAdapter(CmdCAP);
                ConCAP.Open();
                DsCAP = new DataSet();
                DaCAP.Fill(DsCAP);
                dtc = DsCAP.Tables;
            }
        }


        /// <summary>
        /// Runs CmdCAP as a stored procedure and keeps only its first result set in dt. Opening the
        /// connection and starting the transaction happen outside the try, so a connection failure
        /// propagates instead of landing in ErrorMessage.
        /// </summary>
        void SetToDataTable()
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandTimeout = 60;
                DaCAP = new SqlDataAdapter(CmdCAP);
                ConCAP.Open();
                // The read runs inside a transaction that is committed once Fill succeeds. The
                // command must be enlisted in it, because SqlClient rejects a command without its
                // transaction on a connection that has one open.
                tranCAP = ConCAP.BeginTransaction();
                CmdCAP.Connection = ConCAP;
                CmdCAP.Transaction = tranCAP;
                DsCAP = new DataSet();
                // dt starts as an empty table, so callers receive an empty DataTable rather than
                // null when the procedure returns no result set or when Fill throws.
                dt = new DataTable();
                try
                {
                    DaCAP.Fill(DsCAP);
                    // Only Tables[0] is kept; any further result sets are dropped. Callers that
                    // need them use FillDataSet or SetToDataTableCollection.
                    if (DsCAP.Tables.Count > 0)
                        dt = DsCAP.Tables[0];
                    tranCAP.Commit();
                }
                catch (SqlException ex)
                {
                    // A completed transaction has a null Connection. This check skips Rollback
                    // once the transaction has already committed or rolled back, where calling it
                    // would throw.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    // SQL errors go through DisplayCustomError so known error numbers reach the
                    // caller as short messages. Other exceptions keep their own text.
                    DisplayCustomError(ex);
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
        }
        /// <summary>
        /// Variant that lets the caller choose the command type and fills dt directly, so with
        /// several result sets only the first is loaded. Here opening the connection is inside the
        /// try, so connection failures end up in ErrorMessage.
        /// </summary>
        void SetToDataTable(CommandType cmdType)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.CommandType = cmdType;
                dt = new DataTable();
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    DaCAP = new SqlDataAdapter(CmdCAP);
                    DaCAP.Fill(dt);
                    tranCAP.Commit();
                }
                catch (SqlException ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    DisplayCustomError(ex);
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
        }

        /// <summary>
        /// Builds one typed parameter and appends it to the current CmdCAP. A paramSize of 0 leaves
        /// Size unset, which suits fixed-size types. For VarChar and Char the given size caps the
        /// value sent; for example, a 12-character course name passed with size 10 reaches the
        /// procedure as 10 characters.
        /// </summary>
        private void AddParameter(string paramName, SqlDbType dbType, int paramSize, object paramValue)
        {
            SqlParameter dbParam = new SqlParameter();

            dbParam.ParameterName = paramName;
            dbParam.SqlDbType = dbType;
            if (paramSize > 0)
                dbParam.Size = paramSize;
            dbParam.Value = paramValue;

            CmdCAP.Parameters.Add(dbParam);
        }
        /// <summary>
        /// Runs a non-query with no transaction. Any failure, including a connection failure,
        /// becomes ErrorMessage instead of an exception. CmdCAP is left in place afterwards, so
        /// output parameters can still be read from it, as TimeTableExistenceChecking does.
        /// </summary>
        private void SqlCommandExecution(CommandType cmdType, string CommandText)
        {
            ErrorMessage = "";
            try
            {
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    CmdCAP.CommandType = cmdType;
                    CmdCAP.CommandText = CommandText;
                CmdCAP.Connection = ConCAP;
                    ConCAP.Open();
                    CmdCAP.ExecuteNonQuery();
                }
            }
            catch (SqlException ex) { DisplayCustomError(ex); }
            catch (Exception ex) { ErrorMessage = ex.Message; }
        }
        /// <summary>
        /// Same as SqlCommandExecution, but the execution is wrapped in a transaction that is
        /// rolled back on failure.
        /// </summary>
        private void SqlCommandExecutionWithTransaction(CommandType cmdType, string CommandText)
        {
            ErrorMessage = "";
            try
            {
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    try
                    {
                        CmdCAP.CommandType = cmdType;
                        CmdCAP.CommandText = CommandText;
                        CmdCAP.Connection = ConCAP;
                        ConCAP.Open();
                        tranCAP = ConCAP.BeginTransaction();
                        CmdCAP.Transaction = tranCAP;
                        CmdCAP.ExecuteNonQuery();
                        tranCAP.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Because this inner catch takes every exception, a SQL error raised here
                        // reaches ErrorMessage as the raw message, not through DisplayCustomError.
                        // The outer handlers only see failures outside this block, such as a
                        // Rollback that itself throws.
                        ErrorMessage = ex.Message;
                        if (tranCAP != null && tranCAP.Connection != null)
                            tranCAP.Rollback();
                    }
                }
            }
            catch (SqlException ex) { DisplayCustomError(ex); }
            catch (Exception ex) { ErrorMessage = ex.Message; }
        }
        /// <summary>
        /// Fills all result sets of the named stored procedure into a new DsCAP inside a committed
        /// transaction. On failure it rolls back, sets ErrorMessage, and leaves DsCAP as a new
        /// DataSet. The command timeout is whatever CmdCAP already has.
        /// </summary>
        void FillDataSet(string CommandText)
        {
            ErrorMessage = "";
            CmdCAP.CommandText = CommandText;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            DaCAP = new SqlDataAdapter(CmdCAP);
            DsCAP = new DataSet();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    DaCAP.Fill(DsCAP);
                    tranCAP.Commit();
                }
                catch (SqlException ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    DisplayCustomError(ex);
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
        }
        /// <summary>
        /// Same as FillDataSet(string), but first sets the command timeout in seconds, for
        /// procedures that may run longer than the default.
        /// </summary>
        void FillDataSet(string CommandText, int CmdTimeOut)
        {
            ErrorMessage = "";
            CmdCAP.CommandText = CommandText;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            DaCAP = new SqlDataAdapter(CmdCAP);
            DsCAP = new DataSet();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.CommandTimeout = CmdTimeOut;
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    DaCAP.Fill(DsCAP);
                    tranCAP.Commit();
                }
                catch (SqlException ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    DisplayCustomError(ex);
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
        }

        /// <summary>
        /// Maps well-known SQL Server error numbers to short messages: 18456 is a login failure,
        /// 547 a constraint conflict, and 2627 or 2601 a unique-key or unique-index violation. Any
        /// other error keeps the server's own message.
        /// </summary>
        private void DisplayCustomError(SqlException sqlex)
        {
            switch (sqlex.Number)
            {
                case 18456: ErrorMessage = "Database login fail"; break;
                case 547: ErrorMessage = "Can't be deleted as it is using by other tables"; break;
                case 2627: ErrorMessage = "Duplicate data not allowed.."; break;
                case 2601: ErrorMessage = "Duplicate data not allowed"; break;
                default: ErrorMessage = sqlex.Message; break;
            }
        }

        /// <summary>
        /// Returns every result set of uspGetCourses as a DataTableCollection. Errors surface as
        /// exceptions, not through ErrorMessage (see SetToDataTableCollection).
        /// </summary>
        public DataTableCollection GetCourses(bool AllCoursesAlso)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetCourses";
            AddParameter("@AllCoursesAlso", SqlDbType.Bit, 0, AllCoursesAlso);
            SetToDataTableCollection();
            return dtc;
        }

        /// <summary>
        /// Here CourseId is sent as Int, not TinyInt as in the batch and subject methods. Setting
        /// CommandType here is redundant, because SetToDataTable sets it again.
        /// </summary>
        public DataTable getSemesters(int CourseId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetSemesters";
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            SetToDataTable();
            return dt;
        }

        public DataTable BindAcademicInstuctionsToGridViewOnLoad()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetAcademicInstuctionDetails";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Looks up branches by course name rather than by id. The name is sent as VarChar(10).
        /// </summary>
        public DataTable GetBranchesByCourse(string Course)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetBranchesByCourse";
            AddParameter("@Course", SqlDbType.VarChar, 10, Course);
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Both ids go as Int. The parameter order does not matter, because stored-procedure
        /// parameters are matched by name.
        /// </summary>
        public DataTable GetSelectedBranchesByCourseAndDept(int DeptId, int CourseId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetBranchesByCourseAndDepartment";
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            AddParameter("@DepartmentId", SqlDbType.Int, 0, DeptId);
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Only prepares an empty stored-procedure command and executes nothing. Any exception from
        /// that preparation goes to GLOBAL_ERROR_STRING, which GetErrorMessage exposes, not to
        /// ErrorMessage.
        /// </summary>
        public void InsertData()
        {
            try
            {
                CmdCAP = new SqlCommand();
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "";
            }
            catch (Exception ex)
            {
                GLOBAL_ERROR_STRING = ex.Message;
            }
        }

        /// <summary>
        /// Binds the branches for a course straight from a live SqlDataReader. DataBind must run
        /// while the connection is open, so everything stays inside the using block. The result
        /// must contain BranchName and BranchID columns. There is no error handling, so failures
        /// propagate to the page.
        /// </summary>
        public void FillBranchesToDropDown(int CourseId, DropDownList ddlBranch)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetBranchesByCourseId";
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.Connection = ConCAP;
                ConCAP.Open();
                DrCAP = CmdCAP.ExecuteReader();
                ddlBranch.DataTextField = "BranchName";
                ddlBranch.DataValueField = "BranchID";
                ddlBranch.DataSource = DrCAP;
                ddlBranch.DataBind();
                // The reader is closed before the using block disposes the connection; a reader
                // can only be read once, so it cannot be bound again.
                DrCAP.Close();
            }
        }
        /// <summary>
        /// Same reader-binding pattern as FillBranchesToDropDown, using uspgetyeardetails, whose
        /// result must provide YearName and YearID.
        /// </summary>
        public void FillYearsToDropDown(int CourseId, DropDownList ddlYear)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspgetyeardetails";
            AddParameter("@CourseID", SqlDbType.Int, 0, CourseId);
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.Connection = ConCAP;
                ConCAP.Open();
                DrCAP = CmdCAP.ExecuteReader();
                ddlYear.DataTextField = "YearName";
                ddlYear.DataValueField = "YearID";
                ddlYear.DataSource = DrCAP;
                ddlYear.DataBind();
                DrCAP.Close();
            }
        }

        /// <summary>
        /// Same procedure as FillYearsToDropDown, but it returns a DataTable instead of binding a
        /// control.
        /// </summary>
        public DataTable GetYearsByCourseId(int CourseId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetyeardetails";
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            SetToDataTable();
            return dt;
        }
        public DataTable GetYearsByCourseId(int CourseId, bool IncludeBatch)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetyeardetails";
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            AddParameter("@IsIncludeBatch", SqlDbType.Bit, 0, IncludeBatch);
            SetToDataTable();
            return dt;
        }


        /// <summary>
        /// Reads and writes GLOBAL_ERROR_STRING, which is separate from the ErrorMessage set by the
        /// executors in this file. In this file only InsertData writes it.
        /// </summary>
        public string GetErrorMessage
        {
            get { return GLOBAL_ERROR_STRING; }
            set { GLOBAL_ERROR_STRING = value; }
        }

        /// <summary>
        /// Uses FillDataSet so that all result sets of uspGetBranchesByCourseId come back in DsCAP.
        /// FillBranchesToDropDown calls the same procedure but binds only its first result through
        /// a reader.
        /// </summary>
        public DataSet GetBranchesAndSemestersByCourseId(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            FillDataSet("uspGetBranchesByCourseId");
            return DsCAP;
        }
        public DataSet GetBranchesAndSemestersByCourseId(int CourseId, bool ShowSections)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@ShowSections", SqlDbType.Bit, 0, ShowSections);
            FillDataSet("uspGetBranchesByCourseId");
            return DsCAP;
        }

        /// <summary>
        /// Four overloads call uspGetSubjects with the same three TinyInt keys and differ only in
        /// the optional filter they add. Any parameter not added is left for the procedure to
        /// default.
        /// </summary>
        public DataTable GetSubjects(int CourseId, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetSubjects";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            SetToDataTable();
            return dt;
        }
        public DataTable GetSubjects(int CourseId, int BranchId, int SemesterId,bool IsAll)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetSubjects";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@IsAll", SqlDbType.Bit, 0, IsAll);
            SetToDataTable();
            return dt;
        }
        public DataTable GetSubjects(int CourseId, int BranchId, int SemesterId, string Regulation)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetSubjects";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (Regulation != "0" && Regulation != "00")
                AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);
            else
                AddParameter("@IsAll", SqlDbType.Bit, 0, true);
            SetToDataTable();
            return dt;
        }

        public DataTable GetSubjects(int CourseId, int BranchId, int SemesterId, int Batch)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetSubjects";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            // Batch is the only filter here sent as SmallInt.
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            SetToDataTable();
            return dt;
        }

        public DataTable GetStudentsByCourseBranch(int CourseId, int BranchId, int SemesterId, int Section, char StudentType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (SemesterId >= 0) AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (Section > 0) AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@studenttype", SqlDbType.Char, 1, StudentType);
            CmdCAP.CommandText = "uspGetAllStudentsByCourseBranch";
            SetToDataTable();
            return dt;
        }
        public DataTable GetStudentsByCourseBranch(int CourseId, int BranchId, int SemesterId, char SearchBy)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0) AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.Int, 0, SemesterId);
            if (SearchBy != '-')
                AddParameter("@searchby", SqlDbType.Char, 1, SearchBy);
            CmdCAP.CommandText = "uspGetAllStudentsByCourseBranch";
            SetToDataTable();
            return dt;
        }
        public DataTable GetStudentsByCourseBranch(int CourseId, int BranchId, int SemesterId, char SearchBy, int HostelId, string RoomNo, int RouteId, int HaltId)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0) AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.Int, 0, SemesterId);
            AddParameter("@studenttype", SqlDbType.Char, 1, 'R');
            if (SearchBy != '-') AddParameter("@searchby", SqlDbType.Char, 1, SearchBy);
            if (SearchBy == 'H')
            {
                if (HostelId > 0) AddParameter("@hostelid", SqlDbType.SmallInt, 0, HostelId);
                if (RoomNo != "0") AddParameter("@roomno", SqlDbType.VarChar, 4, RoomNo);
            }
            else if (SearchBy == 'T')
            {
                if (RouteId > 0) AddParameter("@routeid", SqlDbType.SmallInt, 0, RouteId);
                if (HaltId > 0) AddParameter("@haltid", SqlDbType.SmallInt, 0, HaltId);
            }
            CmdCAP.CommandText = "uspGetAllStudentsByCourseBranch";
            SetToDataTable();
            return dt;
        }
        public bool TimeTableExistenceChecking(int CourseId, int BranchId, int SemesterId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            // The value starts as null because @Flag is only read back. Its direction must be set
            // to Output before execution, or the procedure's value is not returned.
            AddParameter("@Flag", SqlDbType.Bit, 0, null);
            CmdCAP.Parameters["@Flag"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "usp_CheckTimeTableExistence");
            // The bit arrives as a bool whose ToString is "True" or "False", which bool.Parse
            // turns back into the result. It can be read here because SqlCommandExecution keeps
            // CmdCAP after running.
            return bool.Parse(CmdCAP.Parameters["@Flag"].Value.ToString());
        }

        public DataTable GetAllLabSubjects()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetAllLabSubjects";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Inserts or updates the college record through uspInsertUpdateCollegeDetails. Each string
        /// is capped at its declared size, for example CollegeCode at 3 characters and
        /// CollegeAddress at 200. An empty return means no error was caught.
        /// </summary>
        public string InsertCollegeDetails(string CollegeName, string CollegeAddress, string ContactNumber, string Website, string EmailId, string AffiliatedTo,
            string CollegeCode, string ShortName, string ApprovedBy, string UniversityPlace, string SubHeading)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CollegeName", SqlDbType.VarChar, 100, CollegeName);
            AddParameter("@CollegeAddress", SqlDbType.VarChar, 200, CollegeAddress);
            AddParameter("@ContactNumber", SqlDbType.VarChar, 15, ContactNumber);
            AddParameter("@WebSite", SqlDbType.VarChar, 50, Website);
            AddParameter("@EMailId", SqlDbType.VarChar, 50, EmailId);
            AddParameter("@AffiliatedTo", SqlDbType.VarChar, 50, AffiliatedTo);
            AddParameter("@CollegeCode", SqlDbType.VarChar, 3, CollegeCode);
            AddParameter("@ShortName", SqlDbType.VarChar, 10, ShortName);
            AddParameter("@ApprovedBy", SqlDbType.VarChar, 50, ApprovedBy);
            AddParameter("@UniversityPlace", SqlDbType.VarChar, 50, UniversityPlace);
            AddParameter("@subheading", SqlDbType.VarChar, 100, SubHeading);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateCollegeDetails");
            return ErrorMessage;
        }

        public DataTable GetCollegeDetails()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetCollegeDetails";
            SetToDataTable();
            return dt;
        }

        public string InsertUpdateSubject(int SubjectId, string SubjectCode, int CourseId, int BranchId, int SemesterId, string SubjectName,
                  char SubjectType, decimal Credits, int Sessions, string ShortForm, int NoOfUnits, int LabId, string Regulation, int ElectiveId,
                  int InternalMaxMarks, int InternalPassMarks, int TotalInternalMaxMarks, int TotalInternalPassMarks, int ExternalMaxMarks,
                  int ExternalPassMarks, int TotalMaxMarks, int TotalPassMarks, int DisplayOrder)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@SubjectCode", SqlDbType.VarChar, 15, SubjectCode);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SubjectName", SqlDbType.VarChar, 100, SubjectName);
            AddParameter("@SubjectType", SqlDbType.Char, 1, SubjectType);
            AddParameter("@Credits", SqlDbType.Decimal, 0, Credits);
            AddParameter("@Sessions", SqlDbType.TinyInt, 0, Sessions);
            AddParameter("@ShortForm", SqlDbType.VarChar, 20, ShortForm);
            AddParameter("@NoOfUnits", SqlDbType.TinyInt, 0, NoOfUnits);
            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);
            AddParameter("@intmaxmarks", SqlDbType.SmallInt, 0, InternalMaxMarks);
            AddParameter("@intpassmarks", SqlDbType.SmallInt, 0, InternalPassMarks);
            AddParameter("@totalintmaxmarks", SqlDbType.SmallInt, 0, TotalInternalMaxMarks);
            AddParameter("@totalintpassmarks", SqlDbType.SmallInt, 0, TotalInternalPassMarks);
            AddParameter("@extmaxmarks", SqlDbType.SmallInt, 0, ExternalMaxMarks);
            AddParameter("@extpassmarks", SqlDbType.SmallInt, 0, ExternalPassMarks);
            AddParameter("@totalmaxmarks", SqlDbType.SmallInt, 0, TotalMaxMarks);
            AddParameter("@totalpassmarks", SqlDbType.SmallInt, 0, TotalPassMarks);
            AddParameter("@displayorder", SqlDbType.SmallInt, 0, DisplayOrder);
            // ElectiveId is sent only when positive. With 0 or below the parameter is omitted, so
            // the subject is saved with no elective.
            if (ElectiveId > 0) AddParameter("@ElectiveId", SqlDbType.SmallInt, 0, ElectiveId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSubject");
            return ErrorMessage;
        }

        /// <summary>
        /// If the subject is still referenced by other tables, the delete fails with SQL error 547
        /// and returns DisplayCustomError's message for it.
        /// </summary>
        public string DeleteSubject(int SubjectId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteSubject");
            return ErrorMessage;
        }

    }
}
