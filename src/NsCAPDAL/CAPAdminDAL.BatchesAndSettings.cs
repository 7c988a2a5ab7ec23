/*
 * Settings, batch, credit and work-order data go to and from SQL Server through stored procedures,
 * plain SQL text and bulk copies. Nearly every method first replaces the shared CmdCAP field with
 * a new command and adds parameters to it. A shared helper then runs the command, and the method
 * reads its result back from the shared dt, DsCAP or ErrorMessage fields. Because this state lives
 * on the instance, each instance should serve one call at a time. The import and student-batch
 * saves open their own connection and transaction, so a delete or check and the bulk copy succeed
 * or fail together.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        #region Subjects import

        /// <summary>
        /// Returns an empty string on success, otherwise the reason for the failure. The rows are
        /// staged into tblsubjectstemp and then checked by uspimportsubjects, all inside one
        /// transaction. The import is kept only when the procedure reports no bad branch and no bad
        /// semester.
        /// </summary>
        public string ImportSubjectsData(int CourseId, string Regulation, DataTable DTSubjects, string SessionId)
        {
            // Reset first because every branch below either leaves this empty or overwrites it,
            // and the caller reads an empty string as success.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@regulation", SqlDbType.VarChar, 15, Regulation);
            AddParameter("@sessionid", SqlDbType.VarChar, 200, SessionId);
            // These start as empty strings and are InputOutput, so the procedure can report
            // problems by overwriting them. Any value it leaves unchanged still reads back as "",
            // which the check below treats as clean.
            AddParameter("@invalidbranch", SqlDbType.VarChar, 500, "");
            AddParameter("@invalidsemester", SqlDbType.VarChar, 500, "");
            CmdCAP.Parameters["@invalidbranch"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@invalidsemester"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspimportsubjects";

            // The command is built before the connection exists, so it is bound to the connection
            // and transaction only after Open and BeginTransaction succeed.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // The bulk copy shares the open transaction, so the staged rows are visible to
                    // the procedure and vanish on rollback. With no column mappings, DataTable
                    // columns go to the destination by position.
                    SqlBulkCopy SqlBulkCopyExamMarks = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    SqlBulkCopyExamMarks.DestinationTableName = "tblsubjectstemp";
                    SqlBulkCopyExamMarks.WriteToServer(DTSubjects);
                    // The procedure must run after the bulk copy, because it reads the staged
                    // rows.
                    CmdCAP.ExecuteNonQuery();
                    // A NULL output turns into "" through DBNull.ToString, so the procedure counts
                    // as having found no problem.
                    string InvalidBranch = CmdCAP.Parameters["@invalidbranch"].Value.ToString();
                    string InValidSem = CmdCAP.Parameters["@invalidsemester"].Value.ToString();
                    // Example: branch output "X" and semester output "" cause a rollback and
                    // return "Invalid branch:X  ". If both are set, the semester text is appended
                    // after the two spaces.
                    if ((InvalidBranch == "") && (InValidSem == ""))
                        tranCAP.Commit();
                    else
                    {
                        tranCAP.Rollback();
                        if (InvalidBranch != "")
                            ErrorMessage = "Invalid branch:" + InvalidBranch + "  ";
                        if (InValidSem != "")
                            ErrorMessage += ("Invalid semester:" + InValidSem);
                    }
                }
                catch (Exception ex)
                {
                    // A committed or rolled-back SqlTransaction has a null Connection, so this
                    // guard skips a second rollback. It also skips a transaction object left over
                    // from an earlier call on this instance.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        #endregion Subjects import

        #region SAP/EmployeeWorkOrder

        /// <summary>
        /// Both strings go to uspUpdateSubjectsGrading whole. The procedure does any pairing of ids
        /// with grades.
        /// </summary>
        public string SaveSubjectsGrading(string SubjectIds, string Grades)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectIds", SqlDbType.VarChar, 100, SubjectIds);
            AddParameter("@Grades", SqlDbType.VarChar, 50, Grades);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateSubjectsGrading");
            return ErrorMessage;
        }

        public DataTable GetEmployeeWorkOrder(string EmployeeCode, out int EndPeriod, string ScheduleDate)
        {
            EndPeriod = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 15, EmployeeCode);
            // Created with a null value and then marked as Output, so it only receives a value and
            // sends none in.
            AddParameter("@EndPeriod", SqlDbType.TinyInt, 0, null);
            if (ScheduleDate != string.Empty)
                AddParameter("@scheduledate", SqlDbType.SmallDateTime, 0, ScheduleDate);
            CmdCAP.Parameters["@EndPeriod"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetEmployeeWorkOrder";
            // SetToDataTable runs the command held in CmdCAP and fills the shared dt, which is
            // returned below.
            SetToDataTable();
            if (CmdCAP.Parameters["@EndPeriod"].Value != DBNull.Value)
                EndPeriod = int.Parse(CmdCAP.Parameters["@EndPeriod"].Value.ToString());
            return dt;
        }

        public DataTable GetEmployeeWorkOrder(int EmployeeId, out int EndPeriod, string ScheduleDate)
        {
            EndPeriod = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@EndPeriod", SqlDbType.TinyInt, 0, null);
            if (ScheduleDate != string.Empty)
                AddParameter("@scheduledate", SqlDbType.SmallDateTime, 0, ScheduleDate);
            CmdCAP.Parameters["@EndPeriod"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetEmployeeWorkOrder";
            SetToDataTable();
            // The output is checked for DBNull before conversion, because Convert.ToInt16 cannot
            // convert DBNull.
            if (CmdCAP.Parameters["@endperiod"].Value != DBNull.Value)
                EndPeriod = Convert.ToInt16(CmdCAP.Parameters["@EndPeriod"].Value);
            return dt;
        }

        public DataTable GetEmployeeWorkOrder(int EmployeeId, string FromDate, string ToDate, char HalfDayType, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@forleaveapply", SqlDbType.Bit, 0, true);
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            if (HalfDayType!='-')
                AddParameter("@halfdaytype", SqlDbType.Char, 1, HalfDayType);
            CmdCAP.CommandText = "uspGetEmployeeWorkOrder_forleaves";
            SetToDataTable();
            // Copied after SetToDataTable so the caller gets that call's error text through the
            // out parameter.
            ErrMsg = ErrorMessage;
            return dt;
        }

        #endregion SAP/EmployeeWorkOrder

        #region BranchAndSemester

        public string GetAcademicYear(int CourseId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@AcademicYear", SqlDbType.VarChar, 10, null);
            CmdCAP.Parameters["@AcademicYear"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "uspGetAcademicYear");
            string OutString = CmdCAP.Parameters["@AcademicYear"].Value.ToString();
            return OutString;
        }

        public DataTable GetBatchAndSemester(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            CmdCAP.CommandText = "uspGetBatchAndSemester";
            SetToDataTable();
            return dt;
        }

        public DataTable GetBatchAndSemester(int CourseId, bool WithNullBatch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@withbatchnull", SqlDbType.Bit, 0, WithNullBatch);
            CmdCAP.CommandText = "uspGetBatchAndSemester";
            SetToDataTable();
            return dt;
        }

        #endregion BranchAndSemester

        #region Configaration

        /// <summary>
        /// Returns the error text from the shared helper, or an empty string when it succeeds.
        /// </summary>
        public string SetAttendanceType(char AttendanceType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@AttendanceType", SqlDbType.Char, 1, AttendanceType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSetAttendanceType");
            return ErrorMessage;
        }

        /// <summary>
        /// Calls the same procedure as SetAttendanceType, but supplies only the output parameter.
        /// </summary>
        public char GetAttendanceType()
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReturnValue", SqlDbType.Char, 1, null);
            CmdCAP.Parameters["@ReturnValue"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "uspSetAttendanceType");
            // A NULL result maps to 'N', so callers always get a character.
            char OutChar = CmdCAP.Parameters["@ReturnValue"].Value == DBNull.Value ? 'N' :
                Convert.ToChar(CmdCAP.Parameters["@ReturnValue"].Value);
            return OutChar;
        }

        public string SetAttendance(byte AttendancePercent)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@AttendancePercent", SqlDbType.TinyInt, 0, AttendancePercent);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSetMaxAttendance");
            return ErrorMessage;
        }

        /// <summary>
        /// Reads back through the same procedure SetAttendance writes with. A NULL result becomes
        /// 0.
        /// </summary>
        public byte GetAttendance()
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReturnValue", SqlDbType.TinyInt, 0, null);
            CmdCAP.Parameters["@ReturnValue"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "uspSetMaxAttendance");
            byte OutByte = CmdCAP.Parameters["@ReturnValue"].Value == DBNull.Value ? 
                byte.Parse("0") : byte.Parse(CmdCAP.Parameters["@ReturnValue"].Value.ToString());
            return OutByte;
        }

        public string SaveRemoteDetails(string IPAddress, string DBName,
            string UserId, string Password)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@IPAddress", SqlDbType.VarChar, 15, IPAddress);
            AddParameter("@DBName", SqlDbType.VarChar, 30, DBName);
            AddParameter("@UserId", SqlDbType.VarChar, 30, UserId);
            AddParameter("@Pwd", SqlDbType.VarChar, 15, Password);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveRemoteDetails");
            return ErrorMessage;
        }

        /// <summary>
        /// Opens a connection of its own and returns the first column of the first row as text, or
        /// "" when there is no row. The reader is closed when the using block disposes the
        /// connection.
        /// </summary>
        public string GetRemoteDBDetails()
        {
            string DBDetails = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetRemoteDetails";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                ConCAP.Open();
                CmdCAP.Connection = ConCAP;
                DrCAP = CmdCAP.ExecuteReader();
                if (DrCAP.Read())
                    DBDetails = DrCAP[0].ToString();
            }
            return DBDetails;
        }

        #endregion Configaration

        #region ModemSettings

        /// <summary>
        /// Returns the raw tilde-separated modem string. On failure it returns the error text in
        /// the same string, so callers cannot tell the two apart by type.
        /// </summary>
        public string GetModemDetails()
        {
            string Modemdetails = "";
            CmdCAP = new SqlCommand();
            AddParameter("@ModemDetails", SqlDbType.VarChar, 20, null);
            CmdCAP.Parameters["@ModemDetails"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "uspGetModemDetails");
            if (ErrorMessage == "")
            {
                if (CmdCAP.Parameters["@ModemDetails"].Value != DBNull.Value)
                    Modemdetails = CmdCAP.Parameters["@ModemDetails"].Value.ToString();
            }
            else
                Modemdetails = ErrorMessage;
            return Modemdetails;
        }

        /// <summary>
        /// Splits the procedure's string on '~' into up to three integers. For example, "3~9600~30"
        /// gives {3, 9600, 30}, and "3~~30" gives {3, 0, 30}. Any missing or empty part stays 0,
        /// and the array stays all zeros when the call fails.
        /// </summary>
        public int[] GetModemData()
        {
            int[] Modemdetails = new int[3];
            string Modems = "";
            CmdCAP = new SqlCommand();
            AddParameter("@ModemDetails", SqlDbType.VarChar, 20, null);
            CmdCAP.Parameters["@ModemDetails"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "uspGetModemDetails");
            if (ErrorMessage == "")
            {
                if (CmdCAP.Parameters["@ModemDetails"].Value != DBNull.Value)
                    Modems = CmdCAP.Parameters["@ModemDetails"].Value.ToString();

                // A NULL output leaves Modems as "", and splitting that gives one empty element,
                // so all three slots stay 0.
                string[] Details = Modems.Split('~');
                // int.Parse throws on non-numeric text. Only empty parts are screened out.
                if ((Details.Length > 0) && (Details[0] != ""))
                    Modemdetails[0] = int.Parse(Details[0]);
                if ((Details.Length > 1) && (Details[1] != ""))
                    Modemdetails[1] = int.Parse(Details[1]);
                if ((Details.Length > 2) && (Details[2] != ""))
                    Modemdetails[2] = int.Parse(Details[2]);
            }
            return Modemdetails;
        }

        public string SaveModemSettings(int PortId, int BaudRate, int Timeout)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@PortId", SqlDbType.SmallInt, 0, PortId);
            AddParameter("@BaudRate", SqlDbType.Int, 0, BaudRate);
            AddParameter("@Timeout", SqlDbType.SmallInt, 0, Timeout);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveModemDetails");
            return ErrorMessage;
        }

        #endregion ModemSettings

        #region Settings

        /// <summary>
        /// Expects seven result tables in a fixed order and joins them into one pipe-separated
        /// string with seven fields. An empty table contributes "-" to its field. The fine and
        /// counter fields are themselves tilde-joined. When DsCAP is null the result is "".
        /// </summary>
        public string GetSettings()
        {
            System.Text.StringBuilder OutString = new System.Text.StringBuilder();
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetSettings");
            if (DsCAP != null)
            {
                //Attendance Details
                if (DsCAP.Tables[0].Rows.Count > 0)
                    OutString.Append(DsCAP.Tables[0].Rows[0]["AttendanceType"].ToString());
                else
                    OutString.Append("-");
                // Each field is followed by "|" except the last, so callers splitting on '|' get
                // exactly seven fields.
                OutString.Append("|");
                if (DsCAP.Tables[1].Rows.Count > 0)
                    OutString.Append(DsCAP.Tables[1].Rows[0]["MaxPercent"].ToString());
                else
                    OutString.Append("-");
                OutString.Append("|");

                if (DsCAP.Tables[2].Rows.Count > 0)
                    OutString.Append(DsCAP.Tables[2].Rows[0][0].ToString());
                else
                    OutString.Append("-");
                OutString.Append("|");

                if (DsCAP.Tables[3].Rows.Count > 0)
                    OutString.Append(DsCAP.Tables[3].Rows[0][0].ToString());
                else
                    OutString.Append("-");
                OutString.Append("|");

                //DB Path
                if (DsCAP.Tables[4].Rows.Count > 0)
                    OutString.Append(DsCAP.Tables[4].Rows[0][0].ToString());
                else
                    OutString.Append("-");
                OutString.Append("|");

                //fine
                if (DsCAP.Tables[5].Rows.Count > 0)
                {
                    DataRow dr = DsCAP.Tables[5].Rows[0];
                    // Fine field order is amount~due day~late fine, matching the order
                    // UpdateAttendanceFine takes them in.
                    OutString.Append(dr["FineAmount"].ToString()+"~"+dr["DueDay"].ToString()+"~"+dr["LateFine"].ToString());
                }
                else
                    OutString.Append("-");
                OutString.Append("|");

                //admissionno,receiptno,examreceiptno,prefix,currentaccno
                if (DsCAP.Tables[6].Rows.Count > 0)
                {
                    DataRow dr = DsCAP.Tables[6].Rows[0];
                    // Five tilde-joined values in the order AdmissionNo, ReceiptNo, ExamReceiptNo,
                    // Prefix, CurrentAccNo.
                    OutString.Append(dr["AdmissionNo"].ToString() + "~" + dr["ReceiptNo"].ToString() + "~" + dr["ExamReceiptNo"].ToString() + 
                        "~" + dr["Prefix"].ToString() + "~" + dr["CurrentAccNo"].ToString());
                }
                else
                    OutString.Append("-");
            }
            return OutString.ToString();
        }

        public string SaveDBPath(string DBPath)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DBPath", SqlDbType.VarChar, 100, DBPath);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveDBPath");
            return ErrorMessage;
        }

        public string UpdateAttendanceFine(int FineAmount,int DueDay,int LateFine)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FineId", SqlDbType.TinyInt, 0, 1);
            AddParameter("@FineType", SqlDbType.VarChar, 20, "Attendance Fine");
            AddParameter("@FineAmount", SqlDbType.SmallInt, 0, FineAmount);
            AddParameter("@DueDay", SqlDbType.TinyInt, 0, DueDay);
            AddParameter("@LateFine", SqlDbType.SmallInt, 0, LateFine);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveFine");
            return ErrorMessage;
        }

        public string SaveFine(int FineId,string FineType)
        {
           CmdCAP = new SqlCommand();
           AddParameter("@FineId", SqlDbType.TinyInt, 0, FineId);
           if (FineId > 0)
               AddParameter("@Mode", SqlDbType.Char, 1, 'U');
           AddParameter("@FineType", SqlDbType.VarChar, 20, FineType);
           SqlCommandExecution(CommandType.StoredProcedure, "uspSaveFine");
           return ErrorMessage;

        }

        /// <summary>
        /// Shares uspSaveFine with the save methods. Mode 'D' selects deletion, and no fine type is
        /// needed.
        /// </summary>
        public string DeleteFine(int FineId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FineId", SqlDbType.TinyInt, 0, FineId);
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveFine");
            return ErrorMessage;
        }

        public DataTable GetFines()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetFines";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Sends only values that are positive, or non-empty for the prefix. Values left out fall
        /// to the procedure's defaults, so zero or "" means "leave unspecified", not "set to zero".
        /// </summary>
        public string SetAdmissionNo(int AdmissionNo, int ReceiptNo, int ExamReceiptNo,
            string ReceiptPrefix,int CurrentAccNo)
        {
            CmdCAP = new SqlCommand();
            if (AdmissionNo > 0)
                AddParameter("@AdmissionNo", SqlDbType.Int, 0, AdmissionNo);
            if (ReceiptNo > 0)
                AddParameter("@ReceiptNo", SqlDbType.Int, 0, ReceiptNo);
            if (ExamReceiptNo > 0)
                AddParameter("@ExamReceiptNo", SqlDbType.Int, 0, ExamReceiptNo);
            if (ReceiptPrefix!=string.Empty)
                AddParameter("@Prefix", SqlDbType.VarChar, 5, ReceiptPrefix);
            if (CurrentAccNo > 0)
                AddParameter("@CurrentAccNo", SqlDbType.Int, 0, CurrentAccNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSetAdmissioNo");
            return ErrorMessage;
        }
        #endregion Settings

        #region BatchRegulation

        /// <summary>
        /// Mode 'I' inserts a row, and any other character updates the row matching CourseId and
        /// Batch. Only Regulation travels as a parameter; the numbers are written into the SQL
        /// text.
        /// </summary>
        public string SaveBatchRegulationAndMarks(char Mode, int CourseId, int Batch, string Regulation,
            int ExternalTheory, int InternalTheory, int TotalTheoryPass, int ExternalTheoryPass,
            int ExternalLab, int InternalLab, int TotalLabPass, int ExternalLabPass,
            int ExternalProject, int InternalProject, int TotalProjectPass, int ExternalProjectPass)
        {
            string SqlText = "";
            if (Mode == 'I')
            {
                // The insert lists no columns, so values must follow the table's column order.
                // Note that each external pass mark comes before its total pass mark, the reverse
                // of the method's argument order.
                SqlText = "Insert Into tblBatchRegulation Values(" + CourseId + "," + Batch + ",@Regulation," +
                    ExternalTheory + "," + InternalTheory + "," + ExternalTheoryPass + "," + TotalTheoryPass + "," +
                    ExternalLab + "," + InternalLab + "," + ExternalLabPass + "," + TotalLabPass + "," +
                    ExternalProject + "," + InternalProject + "," + ExternalProjectPass + "," + TotalProjectPass + ")";
            }
            else
            {
                SqlText = "Update tblBatchRegulation Set Regulation=@Regulation,ExtTheory=" +
                    ExternalTheory + ",IntTheory=" + InternalTheory + ",ExtTheoryPass=" + ExternalTheoryPass +
                    ",TotalTheoryPass=" + TotalTheoryPass + ",ExtLab=" + ExternalLab + ",IntLab=" + InternalLab +
                    ",ExtLabPass=" + ExternalLabPass + ",TotalLabPass=" + TotalLabPass + ",ExtProject=" + ExternalProject +
                    ",IntProject=" + InternalProject + ",ExtProjPass=" + ExternalProjectPass + ",TotalProjPass=" + TotalProjectPass +
                    " Where CourseId=" + CourseId + " And Batch=" + Batch;
            }
            // The command is created after the SQL text is built, so @Regulation is bound to this
            // new command.
            CmdCAP = new SqlCommand();
            AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);
            SqlCommandExecution(CommandType.Text, SqlText);
            return ErrorMessage;
        }

        public DataTable GetBatchRegulationAnExamSystem(int CourseId, int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            CmdCAP.CommandText = "uspGetBatchRegulationAndMarks";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Runs the caller's SQL text unchanged as a text command and returns any error text.
        /// </summary>
        public string UpdateSemesterBatchAndRegulation(string UpdateQuery)
        {
            CmdCAP = new SqlCommand();
            SqlCommandExecution(CommandType.Text, UpdateQuery);
            return ErrorMessage;
        }
        #endregion BatchRegulation

        #region StudentBatches

        /// <summary>
        /// Returns the shared DsCAP that FillDataSet fills. It can hold several result tables from
        /// uspGetBatchList.
        /// </summary>
        public DataSet GetBatchList(byte CourseId, byte BranchId, byte SemesterId, byte BatchId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@BatchId", SqlDbType.TinyInt, 0, BatchId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            FillDataSet("uspGetBatchList");
            return DsCAP;
        }

        /// <summary>
        /// Replaces one batch's student list. uspDeleteBatch clears the batch's existing rows, then
        /// the new rows are bulk-copied, all in one transaction. A failure in either step rolls
        /// back, leaving the old rows in place.
        /// </summary>
        public string SaveBatchStudents(byte CourseId, byte BranchId, byte SemesterId, byte BatchId,
            DataTable dtStudents, int SectionId)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    // A BranchId of 0 leaves @BranchId out, so the procedure's default applies.
                    if(BranchId>0)
                        AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                    AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                    AddParameter("@BatchId", SqlDbType.TinyInt, 0, BatchId);
                    AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspDeleteBatch";
                    CmdCAP.ExecuteNonQuery();
                    SqlBulkCopy SqlBulkCopyExamMarks = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // Rows go in groups of 20, and the copy gives up after 10 seconds. A timeout
                    // throws and rolls back the delete as well.
                    SqlBulkCopyExamMarks.BatchSize = 20;
                    SqlBulkCopyExamMarks.BulkCopyTimeout = 10;
                    SqlBulkCopyExamMarks.DestinationTableName = "tblBatchesDetails";
                    // With no column mappings, dtStudents columns must line up by position with
                    // tblBatchesDetails.
                    SqlBulkCopyExamMarks.WriteToServer(dtStudents);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Removes existing batch rows for the listed students, then bulk-copies the new rows in
        /// one transaction. The try surrounds the using, so a failure to open the connection also
        /// becomes the returned message.
        /// </summary>
        public string SaveBatchStudents(DataTable dtStudents, string StrStudentIds)
        {
            ErrorMessage = "";
            try
            {
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = CommandType.Text;
                    System.Text.StringBuilder SafeStudentIds = new System.Text.StringBuilder();
                    // Each comma-separated token is trimmed and kept only if it parses as an int.
                    // Null input is treated as an empty list.
                    foreach (string StudentId in (StrStudentIds ?? "").Split(','))
                    {
                        int Id;
                        if (int.TryParse(StudentId.Trim(), out Id))
                            SafeStudentIds.Append(Id).Append(",");
                    }
                    // A trailing 0 always closes the list, so the IN clause is never empty. For
                    // example, "5, 7,x" gives "5,7,0", and null gives "0".
                    CmdCAP.CommandText = "Delete From tblBatchesDetails Where StudentId In(" + SafeStudentIds + "0)";
                    CmdCAP.ExecuteNonQuery();
                    SqlBulkCopy SqlBulkCopyExamMarks = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    SqlBulkCopyExamMarks.BatchSize = 20;
                    SqlBulkCopyExamMarks.BulkCopyTimeout = 10;
                    SqlBulkCopyExamMarks.DestinationTableName = "tblBatchesDetails";
                    SqlBulkCopyExamMarks.WriteToServer(dtStudents);
                    tranCAP.Commit();
                }
            }
            catch (Exception ex)
            {
                if (tranCAP != null && tranCAP.Connection != null)
                    tranCAP.Rollback();
                ErrorMessage = ex.Message;
            }
            return ErrorMessage;
        }

        #endregion StudentBatches

        #region Credits

        /// <summary>
        /// Mode is passed straight to uspSaveCredits, which decides between insert and update. The
        /// semester range and course identify the row.
        /// </summary>
        public string InsertUpdateCredits(int CourseId, int FromSemester, int ToSemester, int Credits, char Mode)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@FromSemester", SqlDbType.TinyInt, 0, FromSemester);
            AddParameter("@ToSemester", SqlDbType.TinyInt, 0, ToSemester);
            AddParameter("@NoOfCredits", SqlDbType.SmallInt, 0, Credits);
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveCredits");
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes through the same procedure with mode 'D'. No credit count is sent.
        /// </summary>
        public string DeleteCredits(int CourseId, int FromSemester, int ToSemester)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@FromSemester", SqlDbType.TinyInt, 0, FromSemester);
            AddParameter("@ToSemester", SqlDbType.TinyInt, 0, ToSemester);
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveCredits");
            return ErrorMessage;
        }

        public DataSet GetCredits(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            FillDataSet("uspGetCredits");
            return DsCAP;
        }
        #endregion Credits

        #region TeachingLoad
        /// <summary>
        /// Teaching load filtered by course, branch, semester and section. BranchId is sent as
        /// SmallInt here, while most other methods send it as TinyInt.
        /// </summary>
        public DataTable TeachingDistributionLoad(int CourseId,int BranchId,int SemesterId,int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            CmdCAP.CommandText = "uspGetTeachingLoadByCourse";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Department view. It uses the same procedure as TeachingDistributionLoadByEmployee, and
        /// only the parameter supplied differs.
        /// </summary>
        public DataSet TeachingDistributionLoad(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            FillDataSet("uspGetTeachingLoadByDept");
            return DsCAP;
        }

        public DataSet TeachingDistributionLoadByEmployee(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataSet("uspGetTeachingLoadByDept");
            return DsCAP;
        }
        #endregion TeachingLoad

        public DataTable GetAllStudentsForProjects(int CourseId, int BranchId, int SemesterId, int SectionId,
            bool AllStudents, out string ErrorMsg)
        {
            ErrorMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.VarChar, 10, SectionId);
            AddParameter("@WithoutDetails", SqlDbType.Bit, 0, AllStudents);
            CmdCAP.CommandText = "uspGetStudentsForProjects";
            SetToDataTable();
            // Copied after SetToDataTable so the out parameter carries this call's error text.
            ErrorMsg = ErrorMessage;
            return dt;
        }

    }
}
