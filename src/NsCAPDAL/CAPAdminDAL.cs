/*
 * Provides admin data access for branches, per-section marks and attendance tables, and student
 * fee dues, payments, adjustments and deletions in SQL Server. Most methods build a fresh
 * SqlCommand in the shared CmdCAP field, add typed parameters through AddParameter, and hand it to
 * SqlCommandExecution, FillDataSet or SetToDataTable. They then return the shared ErrorMessage,
 * DsCAP or dt. Optional filters are added only when a value passes a sentinel check, so the
 * procedure gets no value for them. Multi-step writes open their own connection and transaction,
 * commit after the last step, and otherwise roll back and return the exception message. Because
 * every call overwrites the same fields, one instance must serve one call at a time.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;

namespace NsCAPDAL {

    public partial class CAPAdminDAL: IDisposable {

        /// <summary>
        /// Per-instance ADO.NET state shared by every method. Each call replaces CmdCAP and reads
        /// its result back from DsCAP, dt or ErrorMessage, so overlapping calls on one instance
        /// would clobber each other.
        /// </summary>
        SqlConnection ConCAP;
        SqlCommand CmdCAP;
        SqlDataReader DrCAP;
        SqlDataAdapter DaCAP;
        DataSet DsCAP;
        DataTableCollection dtc;
        DataTable dt;
        /// <summary>
        /// Holds the transaction of the method that is running. The catch blocks test its
        /// Connection, which is cleared once the transaction is committed or rolled back, so they
        /// only roll back one that is still pending.
        /// </summary>
        SqlTransaction tranCAP;

        /// <summary>
        /// Returned by the write methods. An empty string means success; otherwise it holds the
        /// caught exception's message.
        /// </summary>
        string ErrorMessage;
        string GLOBAL_ERROR_STRING;
        /// <summary>
        /// Both connection strings are read by field initializers, so they are resolved when the
        /// instance is constructed. If the "ConMaster" entry is missing, the indexer returns null
        /// and ToString throws during construction.
        /// </summary>
        string ConStrng = General.GetConnectionString();
        string conMaster = General.DecryptFromBase64String(System.Configuration.ConfigurationManager.ConnectionStrings["ConMaster"].ToString(), "KEY_HERE");

        public CAPAdminDAL() { }

        /// <summary>
        /// Drops the connection reference only when it is already null or closed. An open
        /// connection is left as it is, and nothing is closed here.
        /// </summary>
        public void Dispose() {
            if (ConCAP == null || ConCAP.State == ConnectionState.Closed)
                ConCAP = null;
        }
        /// <summary>
        /// Insert a Course Branch
        /// </summary>
        /// <param name="CourseId">Course Identity</param>
        /// <param name="BranchName">Name of the Branch</param>
        /// <param name="ShortName">Short name of the branch</param>
        /// <returns>ErrorMessage</returns>
        public string InsertUpdateBranch(int BranchId, string BranchName, string ShortName, int CourseId, int DepartmentId) {
            // ShortName also drives the three-character @BranchCode. "CSE-A" (length 5) is cut to
            // "CSE", and "AB C" is cut to "AB " and trimmed to "AB". A name of three characters or
            // fewer, such as "EC ", is passed untrimmed. A null ShortName throws at the Length
            // check before anything executes.
            CmdCAP = new SqlCommand();
            // TinyInt holds 0 to 255, so ids above that fail when the command executes rather than
            // here.
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchName", SqlDbType.VarChar, 100, BranchName);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@ShortName", SqlDbType.VarChar, 10, ShortName);
            var tmpShortName = ShortName;
            if (tmpShortName.Length > 3)
                tmpShortName = tmpShortName.Substring(0, 3).Trim();
            AddParameter("@BranchCode", SqlDbType.VarChar, 3, tmpShortName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertBranches");
            return ErrorMessage;
        }
        /// <summary>
        /// Get Course Branches
        /// </summary>
        /// <param name="CourseId">Course Identity</param>
        /// <returns>Data Set containing branches details</returns>
        public DataSet GetBranches(int CourseId) {
            // The branch list is read from DsCAP after FillDataSet runs. That shared field is
            // replaced by the next fill on this instance.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            FillDataSet("uspGetBranchesByCourseId");
            return DsCAP;
        }

        /// <summary>
        /// Update Branch Details
        /// </summary>
        /// <param name="BranchId">Branch Identity</param>
        /// <param name="DepartmentId">Department Identity</param>
        /// <param name="Sections">No of Sections</param>
        /// <returns>Error Message</returns>
        public string UpdateBranch(int BranchId, int DepartmentId, int Sections) {
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@Sections", SqlDbType.TinyInt, 0, Sections);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateBranch");
            return ErrorMessage;
        }
        /// <summary>
        /// Delete Branch Details
        /// </summary>
        /// <param name="BranchId">Branch Identity</param>
        /// <returns>Error Message</returns>
        public string DeleteBranch(int BranchId) {
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteBranch");
            return ErrorMessage;
        }

        public string CreateMarksTables(int CourseId, int BranchId, int SemesterId, int SectionId) {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@CreateType", SqlDbType.Char, 1, 'M');
            SqlCommandExecution(CommandType.StoredProcedure, "uspCreateMarksTables");
            return ErrorMessage;
        }

        /// <summary>
        /// Same four section ids as CreateMarksTables, sent to uspCreateAttendanceTables. Any
        /// failure comes back through ErrorMessage.
        /// </summary>
        public string CreateAttendanceTables(int CourseId, int BranchId, int SemesterId, int SectionId) {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspCreateAttendanceTables");
            return ErrorMessage;
        }
        public DataSet getFeePaymentDeatails(string rollno)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RegNo", SqlDbType.VarChar, 50, rollno);
            FillDataSet("uspGetFeeTypesByRollNo");
            return DsCAP;
        }


        /// <summary>
        /// Records one payment. The fee rows in dtFees travel to the procedure as a single XML text
        /// parameter, and the receipt number the procedure returns is passed back through SlNo.
        /// </summary>
        public string InsertFeePaymentDetails(string RollNo, string DOP, string PayMethod, int BankId, string DDNo, string Branch, string DDDate, string BankName, out string SlNo, DataTable dtFees,string ReceiptNo,bool IsCollegeReceipt,int UserId, int GroupId,string ReceiptRemarks)
        {
            ErrorMessage = string.Empty;
            // Wrapping dtFees in a DataSet named "DsFees" makes GetXml emit a <DsFees> root with
            // one element per row. Adding a table that already belongs to another DataSet throws
            // here, outside the try block, so that exception reaches the caller.
            DataSet FeesData = new DataSet();
            FeesData.DataSetName = "DsFees";
            FeesData.Tables.Add(dtFees);
            // SlNo stays empty unless the procedure call succeeds.
            SlNo = "";
            CmdCAP = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.Int, 0, 0);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@DOP", SqlDbType.VarChar, 11, DOP);
            AddParameter("@PayMethod", SqlDbType.Char, 2, PayMethod);
            AddParameter("@BankId", SqlDbType.TinyInt,0, BankId);
            AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
            AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate);
            AddParameter("@BankName", SqlDbType.VarChar, 100, BankName);
            var xmldata = FeesData.GetXml();
            AddParameter("@XMLData", SqlDbType.Text, 0, FeesData.GetXml());
            AddParameter("@ReceiptNo", SqlDbType.VarChar, 20, ReceiptNo);
            AddParameter("@IsCollegeReceipt", SqlDbType.Bit, 0, IsCollegeReceipt);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            // @SlNo goes in as 0 and @ReceiptNo as the caller's value. Both are InputOutput so the
            // procedure can hand back values, and only @ReceiptNo's returned value is copied to
            // SlNo.
            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@ReceiptNo"].Direction = ParameterDirection.InputOutput;
            // @groupid is sent only for a positive GroupId; otherwise the call omits it entirely.
            if (GroupId > 0)
            {
                AddParameter("@groupid", SqlDbType.TinyInt, 0, GroupId);
            }
            AddParameter("@receiptremarks", SqlDbType.VarChar, 200, ReceiptRemarks);
            CmdCAP.CommandText = "uspInsertUpdateFeePayments";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
              
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // The output value is read before Commit. If the read or the commit throws,
                    // the catch rolls back and SlNo keeps its empty value.
                    SlNo = CmdCAP.Parameters["@ReceiptNo"].Value.ToString();
                    tranCAP.Commit();

                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            
            return ErrorMessage;
        }
        public DataTable GetStudentFees(int BranchId, int SemesterId, int Section, int FeeTypeId, int SeatType, int YearId) {
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@FeeTypeId", SqlDbType.SmallInt, 0, FeeTypeId);
            if (YearId > 0)
                AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            if (SeatType != 0)
                AddParameter("@SeatType", SqlDbType.TinyInt, 0, SeatType);
            CmdCAP.CommandText = "uspGetStudentsFees";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This method is used to update the student fees
        /// </summary>
        public string UpdateStudentFees(string StrSerialNos, string StrAmounts, string StrDates, string StrRemarks,int UserId,char AdjustmentType) {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            // Its column order must match tblFeeAdjustmentsHistory, because SqlBulkCopy without
            // column mappings copies by ordinal position.
            DataTable dtFeeAdjustmentHistory = new DataTable();
            dtFeeAdjustmentHistory.Columns.Add("SlNo",typeof(System.Int32));
            dtFeeAdjustmentHistory.Columns.Add("AdjustedAmount", typeof(System.Int32));
            dtFeeAdjustmentHistory.Columns.Add("DueDatePermission", typeof(DateTime));
            dtFeeAdjustmentHistory.Columns.Add("UpdatedUser", typeof(short));
            dtFeeAdjustmentHistory.Columns.Add("UpdatedDate", typeof(System.DateTime));
            dtFeeAdjustmentHistory.Columns.Add("adjustmenttype",typeof(char));
            dtFeeAdjustmentHistory.Columns.Add("concessionamount", typeof(int));
            
            using (ConCAP = new SqlConnection(ConStrng)) {
                try {
                    
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    string[] SerialNos = StrSerialNos.Split(',');
                    string[] Amounts = StrAmounts.Split(',');
                    string[] DueDates = StrDates.Split(',');
                    string[] Remarks = StrRemarks.Split('~');
                    StringBuilder QueryBuilder = new StringBuilder();
                    // The loop stops one short of the split length, so the lists are expected to
                    // end with a separator. "11,12," splits into "11", "12" and "" and gives two
                    // rows; a list without the trailing comma silently drops its last entry.
                    for (int i = 0; i < (SerialNos.Length - 1); i++) {
                        DataRow dr = dtFeeAdjustmentHistory.NewRow();
                        dr["SlNo"] = SerialNos[i];
                        bool IsChk = false;
                        // Each row appends its own UPDATE to the same batch. Suffixing every
                        // parameter with the row index, as in @Amount0 and @Amount1, keeps the
                        // names unique within the single command.
                        QueryBuilder.Append(" Update tblFeesDues Set ");
                        // "-" leaves the amount untouched. A positive value, such as 4500, sets
                        // Amount to 4500 and caps ramount at 4500 when ramount was higher. Zero or
                        // a negative value zeroes Amount, BalanceAmount and ramount.
                        if (Amounts[i] != "-") {
                            if (Convert.ToDouble(Amounts[i]) > 0) {
                                QueryBuilder.Append("Amount=@Amount" + i + ",ramount=case when @Amount" + i + "<ramount then @Amount" + i + " else ramount end");
                                CmdCAP.Parameters.AddWithValue("@Amount" + i, Convert.ToDouble(Amounts[i]));
                            }
                            else
                                QueryBuilder.Append("Amount=0,BalanceAmount=0,ramount=0");
                            dr["AdjustedAmount"] = Amounts[i];
                            IsChk = true;
                        }
                        // An empty or "-" due date leaves the date alone. Otherwise the date is
                        // converted with General.DateConversion and stored back into the array, so
                        // the parameter and the history row get the same converted value.
                        if (DueDates[i] != "" && DueDates[i] != "-") {
                            if (IsChk)
                                QueryBuilder.Append(",");
                            DueDates[i] = General.DateConversion(DueDates[i]);
                            // In a SQL Server UPDATE, right-hand column references read the row's
                            // values from before the update. So Permission receives the previous
                            // DueDate while DueDate takes the new one.
                            QueryBuilder.Append("DueDate=@DueDate" + i + ",Permission=DueDate");
                            CmdCAP.Parameters.AddWithValue("@DueDate" + i, DueDates[i]);
                            dr["DueDatePermission"] = DueDates[i];
                        }
                        // Remarks and the SlNo filter are written for every row, so each statement
                        // updates exactly the dues row named by its serial number.
                        QueryBuilder.Append(",Remarks=@Remarks" + i);
                        CmdCAP.Parameters.AddWithValue("@Remarks" + i, Remarks[i]);
                        QueryBuilder.Append(" Where SlNo=@SlNo" + i);
                        // Convert.ToInt32 throws on a non-numeric serial. The exception is caught
                        // below, so the whole batch is rolled back and nothing is written.
                        CmdCAP.Parameters.AddWithValue("@SlNo" + i, Convert.ToInt32(SerialNos[i]));
                        dr["UpdatedUser"] =UserId;
                        // concessionamount is deliberately left null on each new row; the
                        // statement after the bulk copy fills it in.
                        dr["UpdatedDate"] = General.ConvertUTCTimeToIndianTime();
                        dr["adjustmenttype"] = AdjustmentType;
                        dtFeeAdjustmentHistory.Rows.Add(dr);
                    }
                    CmdCAP.CommandText = QueryBuilder.ToString();
                    // The whole batch runs once, after the loop, inside the transaction opened
                    // above.
                    CmdCAP.ExecuteNonQuery();
                    SqlBulkCopy sqlBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    sqlBulk.DestinationTableName = "tblFeeAdjustmentsHistory";
                    sqlBulk.WriteToServer(dtFeeAdjustmentHistory);
                    // Fills the null concession on the rows just logged as the dues row's
                    // actualamount minus the adjusted amount, for example 50000 - 45000 = 5000.
                    // Because it runs in the same transaction, a failure here also undoes the
                    // updates and the log rows.
                    CmdCAP.CommandText = "update tblFeeAdjustmentsHistory set concessionamount=t2.actualamount-t1.adjustedamount from tblFeeAdjustmentsHistory t1 inner join tblfeesdues t2 on t1.slno=t2.slno where concessionamount is null";
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception ex) {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Delete the multiple studentsfees with their serial numbers
        /// </summary>
        public string DeleteStudentFeesDues(string StrSerialNos,DataTable DtStudents) {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            StringBuilder InClause = new StringBuilder();
            // A null list is treated as empty. Entries that do not parse as integers are skipped,
            // and the index still advances, so "5, x,7" yields @SlNo0 and @SlNo2.
            string[] SerialNos = (StrSerialNos ?? string.Empty).Split(',');
            for (int i = 0; i < SerialNos.Length; i++) {
                int SerialNo;
                if (int.TryParse(SerialNos[i].Trim(), out SerialNo)) {
                    InClause.Append("@SlNo" + i + ",");
                    CmdCAP.Parameters.AddWithValue("@SlNo" + i, SerialNo);
                }
            }
            // Every appended parameter ends with a comma, and the trailing 0 closes the list.
            // "5,7" becomes In(@SlNo0,@SlNo1,0), and an empty or unparseable list becomes In(0).
            CmdCAP.CommandText = "Delete From tblFeesDues Where SlNo In(" + InClause.ToString() + "0)";
            using (ConCAP = new SqlConnection(ConStrng)) {
                try {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // DtStudents is copied by column ordinal, so its columns must line up with
                    // tbldeletedstudentfees.
                    SqlBulkCopy sqlBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    sqlBulk.DestinationTableName = "tbldeletedstudentfees";
                    sqlBulk.WriteToServer(DtStudents);
                    tranCAP.Commit();
                }
                catch (Exception ex) {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// This method is used to get unclosed due date permission for selected datetime
        /// </summary>
        /// <param name="CourseId">CourseId</param>
        /// <param name="BranchId">BranchId</param>
        /// <param name="SemesterId">SemesterId</param>
        /// <param name="PermissionDate">DueDate</param>
        public DataTable ShowDueDatePermissionStudents(int CourseId, int BranchId, int SemesterId, string PermissionDate) {
            // @courseid is always sent. @branchid is sent only when positive and @semesterid when
            // zero or more, so 0 is a real semester and a negative value means any. An empty date
            // omits @permissiondate.
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
                AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            if (SemesterId >= 0)
                AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            if (PermissionDate != string.Empty)
                AddParameter("@permissiondate", SqlDbType.VarChar, 10, PermissionDate);
            CmdCAP.CommandText = "uspGetDueDatePermission";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This method is used to show the student fees payment details
        /// </summary>
        public DataSet ShowStudentFeepayments(string RollNo,out string ErrMsg) {
            // ErrMsg receives whatever ErrorMessage holds after the fill.
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentFeePayments");
            ErrMsg = ErrorMessage;
            return DsCAP;
        }
        /// <summary>
        /// This method is used to get the student dues based on RollNo
        /// </summary>
        public DataSet GetStudentFees(string RollNo) {
            // Same procedure as the overload below, called without @IsToCurrentYear.
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentFees");
            return DsCAP;
        }

        public DataSet GetStudentFees(string RollNo, bool CurrentYearOnly) {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@IsToCurrentYear", SqlDbType.Bit, 0, CurrentYearOnly);
            FillDataSet("uspGetStudentFees");
            return DsCAP;
        }

        public DataSet GetFeeRemainders(int CourseId, int BranchId, int SemesterId, bool ExcludeScholars,string RevenueIds) {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (SemesterId >= 0)
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@excludescholars", SqlDbType.Bit, 0, ExcludeScholars);
            if(RevenueIds!="")
                AddParameter("@revenueids", SqlDbType.VarChar, 500, RevenueIds);
            FillDataSet("uspGetFeeRemainders");
            return DsCAP;
        }
        /// <summary>
        /// This method is used to get the Dues of students
        /// </summary>
        /// <param name="CourseId">CourseId</param>
        public DataSet GetDuesList(int CourseId) {
            // A CourseId of 0 or less omits the course filter, so the procedure gets no @CourseId.
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            FillDataSet("uspGetDuesList", 300);
            return DsCAP;
        }
        /// <summary>
        /// This method is used to get the Dues of students
        /// </summary>
        /// <param name="CourseId">CourseId</param>
        public DataSet GetDuesList(int CourseId,int RevenueId,bool IncludeDetainedStudents) {
            // Same as the single-argument overload, plus an optional @RevenueId when positive and
            // an always-sent @includedetained flag.
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (RevenueId > 0)
                AddParameter("@RevenueId", SqlDbType.TinyInt, 0, RevenueId);
            AddParameter("@includedetained", SqlDbType.Bit, 0, IncludeDetainedStudents);
            FillDataSet("uspGetDuesList", 300);
            return DsCAP;
        }

        /// <summary>
        /// Also reports the semester and year the procedure settles on, through two output
        /// parameters.
        /// </summary>
        public DataSet GetDuesList(int CourseId, int RevenueId, int Batch, out int SemesterId, out int YearId, bool IncludeDetainedStudents) {
            // The outs default to 0 and keep that value when the procedure returns NULL for them.
            SemesterId = 0;
            YearId = 0;
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (RevenueId > 0)
                AddParameter("@RevenueId", SqlDbType.TinyInt, 0, RevenueId);
            if (Batch > 0)
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, 0);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, 0);
            // Output values are read from CmdCAP after FillDataSet returns. This relies on the
            // fill running this same CmdCAP object.
            CmdCAP.Parameters["@SemesterId"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@YearId"].Direction = ParameterDirection.Output;
            AddParameter("@includedetained", SqlDbType.Bit, 0, IncludeDetainedStudents);
            FillDataSet("uspGetDuesList", 300);
            if (CmdCAP.Parameters["@SemesterId"].Value != DBNull.Value)
                SemesterId = Convert.ToInt16(CmdCAP.Parameters["@SemesterId"].Value);
            if (CmdCAP.Parameters["@YearId"].Value != DBNull.Value)
                YearId = Convert.ToInt16(CmdCAP.Parameters["@YearId"].Value);
            return DsCAP;
        }
        /// <summary>
        /// This method is used to get the Dues of students
        /// </summary>
        /// <param name="ExcludeScholar">ExcludeScholar</param>
        public DataSet GetDuesList(bool ExcludeScholar) {
            // Calls a different procedure, uspgetalldues, filtered only by the scholar flag.
            CmdCAP = new SqlCommand();
            AddParameter("@excludescholar", SqlDbType.Bit, 0, ExcludeScholar);
            FillDataSet("uspgetalldues", 300);
            return DsCAP;
        }
        /// <summary>
        /// This method is used to get the Dues of students on the basis of courseid
        /// </summary>
        /// <param name="CourseId">Course Identity</param>
        public DataTable GetBranchAbstractDuesList(int CourseId)
        {
            // The course id is always sent here, with no sentinel check, and the table comes back
            // through the shared dt field.
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            CmdCAP.CommandText = "uspgetabstractbranchdues";
            SetToDataTable();
            return dt;
        }

        public DataTable GetDuesByAcadamicYear(int CourseId,int AcadamicYear,string RevenueIds) {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@acadamciyear", SqlDbType.SmallInt, 0, AcadamicYear);
            if(RevenueIds!=string.Empty)
                AddParameter("@revenuheads", SqlDbType.VarChar, 500, RevenueIds);
            AddParameter("@reporttype", SqlDbType.Char, 1, 'C');
            CmdCAP.CommandText = "uspgetdueslistbyacadamicyear";
            SetToDataTable();
            return dt;
        }

        public DataTable GetDuesByAcadamicYear(int CourseId, int AcadamicYear, string RevenueIds,int YearId, char SearchBy) {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@acadamciyear", SqlDbType.SmallInt, 0, AcadamicYear);
            if (RevenueIds != string.Empty)
                AddParameter("@revenuheads", SqlDbType.VarChar, 500, RevenueIds);
            AddParameter("@reporttype", SqlDbType.Char, 1, 'D');
            AddParameter("@yearid", SqlDbType.TinyInt, 0, YearId);
            AddParameter("@amountsearchby", SqlDbType.Char, 1, SearchBy);
            CmdCAP.CommandText = "uspgetdueslistbyacadamicyear";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// BranchId, FeeTypeId and SeatType filter only when positive. SemesterId filters for 0 and
        /// above, and an AdjustmentType of '-' means every adjustment type.
        /// </summary>
        public DataTable ShowFeeAdjustments(int CourseId, int BranchId, int SemesterId, int FeeTypeId, int SeatType,char AdjustmentType) {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if(SemesterId>-1)
                AddParameter("@SemesterId",SqlDbType.TinyInt,0,SemesterId);
            if (FeeTypeId > 0)
                AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            if (SeatType > 0)
                AddParameter("@SeatType", SqlDbType.TinyInt, 1, SeatType);
            if (AdjustmentType != '-')
                AddParameter("@adjustmenttype", SqlDbType.Char, 1, AdjustmentType);
            CmdCAP.CommandText = "uspGetFeeAdjustments";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Optional filters follow the same rules as ShowFeeAdjustments. The transaction type
        /// character is always sent.
        /// </summary>
        public DataSet GetFeeDeletedHistory(int CourseId, int BranchId, int SemesterId, int RevenueId, int SeatType, char TransactionType) {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
                AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            if (SemesterId >= 0)
                AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            if (RevenueId > 0)
                AddParameter("@revenueid", SqlDbType.TinyInt, 0, RevenueId);
            if (SeatType > 0)
                AddParameter("@seattype", SqlDbType.TinyInt, 0, SeatType);
            AddParameter("@transactiontype", SqlDbType.Char, 1, TransactionType);
            FillDataSet("uspgetfeesdeletedhistory");
            return DsCAP;
        }
        /// <summary>
        /// Returns the dues for one roll number in the shape used by the adjustment screen, through
        /// DsCAP.
        /// </summary>
        public DataSet GetStudentFeesToAdjust(string RollNo){
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentFeesToAdjust");
            return DsCAP;
        }
        /// <summary>
        /// Inserts or updates a single dues row in its own transaction. Mode is passed through
        /// unchanged, so its meaning is up to the procedure.
        /// </summary>
        public string InsertUpdateStudentFee(char Mode,int SerialNo,int StudentId,string RollNo,int RevenueId,
                                        int YearId,int Amount,string DueDate,string Permission,string Remarks,
                                        bool IsDetainedYearFee,int UserId,int AcadamicYear,int Reimburse,char AdjustmentType,int ActualAmount){
            CmdCAP = new SqlCommand();
            ErrorMessage = string.Empty;
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SlNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@RevenueId", SqlDbType.TinyInt, 0, RevenueId);
            AddParameter("@YearId", SqlDbType.SmallInt, 0, YearId);
            AddParameter("@Amount", SqlDbType.Int, 0, Amount);
            // An empty DueDate or Permission omits that parameter rather than sending an empty
            // string. Non-empty values must fit in 11 characters.
            if (DueDate != string.Empty)
                AddParameter("@DueDate", SqlDbType.VarChar, 11, DueDate);
            if (Permission != string.Empty)
                AddParameter("@Permission", SqlDbType.VarChar, 11, Permission);
            AddParameter("@Remarks", SqlDbType.VarChar, 100, Remarks);
            AddParameter("@IsDetainedYearFee", SqlDbType.Bit, 0, IsDetainedYearFee);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            AddParameter("@acadamicyear", SqlDbType.SmallInt, 0, AcadamicYear);
            AddParameter("@reimburse", SqlDbType.Int, 0, Reimburse);
            AddParameter("@adjustmenttype", SqlDbType.Char, 1, AdjustmentType);
            AddParameter("@actualamount", SqlDbType.Int, 0, ActualAmount);
            using (ConCAP = new SqlConnection(ConStrng)) {
                try {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = "uspInsertUpdateStudentFee";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.ExecuteNonQuery();
                    // Commit is the last step, so a failure anywhere in the call rolls everything
                    // back and returns the exception message.
                    tranCAP.Commit();
                }
                catch (Exception ex) {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Takes no parameters; the result set comes back through DsCAP.
        /// </summary>
        public DataSet GetDataToImportReceipts() {
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetDataToImportReceipts");
            return DsCAP;
        }
    }
}
