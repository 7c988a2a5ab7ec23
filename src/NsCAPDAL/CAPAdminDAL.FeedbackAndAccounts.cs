/*
 * Data-access methods for feedback settings and reports, caste lists, database backup and restore,
 * fee dues, account receipts and expenditures, and MBA specializations. Most methods follow one
 * pattern: build a new SqlCommand in the shared CmdCAP field, add parameters, then hand it to a
 * shared helper (FillDataSet, SetToDataTable or SqlCommandExecution). Results come back through
 * the shared DsCAP, dt and ErrorMessage fields. A few methods open their own connection because
 * they run several statements in one transaction: SaveFeedbackSettings, UpdateFeedbackSetting and
 * SavePreviousDues. The backup and restore methods also open their own connection, using the
 * master connection string. Because the command, connection, transaction and results live in
 * instance fields, each call replaces the previous call's state, so one instance serves one call
 * at a time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        #region "User Feedback Methods"

        public DataSet GetStudentFeedback(int EmployeeId, int SubjectId, int TermId, int SectionId, out int NoOfPosted)
        {
            NoOfPosted = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            // A TermId of zero or less sends no @TermId at all, so the procedure runs without that
            // parameter.
            if (TermId > 0)
            {
                AddParameter("@TermId", SqlDbType.TinyInt, 0, TermId);
            }
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@noofposted", SqlDbType.SmallInt, 0, 0);
            // The direction is set after AddParameter, so the initial 0 goes in and whatever the
            // procedure writes can be read back from the same parameter.
            CmdCAP.Parameters["@noofposted"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetStudentFeedback");
            // If the procedure leaves the value null, NoOfPosted keeps its starting 0. Otherwise
            // the Int16 result is widened into the int out parameter.
            if (CmdCAP.Parameters["@noofposted"].Value != DBNull.Value)
            {
                NoOfPosted = Convert.ToInt16(CmdCAP.Parameters["@noofposted"].Value);
            }
            return DsCAP;
        }

        /// <summary>
        /// Replaces feedback settings as one unit. The caller's DeleteQuery runs first, then
        /// DtSettings is bulk-copied into tblfeedbacksettings, then uspcheckfeedbacksetting runs
        /// for Semesterids. All three commit together, or all roll back.
        /// </summary>
        public string SaveFeedbackSettings(string DeleteQuery, DataTable DtSettings, string Semesterids)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = DeleteQuery;
                    CmdCAP.ExecuteNonQuery();
                    // The bulk copy is given the same transaction, so its rows are undone with the
                    // delete if a later step fails. With no column mappings, SqlBulkCopy matches
                    // DtSettings columns to the table by position.
                    SqlBulkCopy bulkInsert = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bulkInsert.DestinationTableName = "tblfeedbacksettings";
                    bulkInsert.WriteToServer(DtSettings);
                    // The same command object is reused. CommandType switches from text to stored
                    // procedure, and Clear drops any parameters before @semesterids is added.
                    CmdCAP.CommandText = "uspcheckfeedbacksetting";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.Parameters.Clear();
                    AddParameter("@semesterids", SqlDbType.VarChar, 50, Semesterids);
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    // A completed or broken transaction reports a null Connection, so this check
                    // skips Rollback when there is nothing left to undo.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = Ex.Message;
                }
            }
            // Returns an empty string after a commit, or the exception message after a failure.
            return ErrorMessage;
        }

        /// <summary>
        /// Both overloads call uspGetFeedbackSettings. This one keys the lookup by course, the next
        /// one by a student's roll number.
        /// </summary>
        public DataTable GetFeedbackSettings(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.SmallInt, 0, CourseId);
            CmdCAP.CommandText = "uspGetFeedbackSettings";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFeedbackSettings(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspGetFeedbackSettings";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// The three integers are joined into the text of the delete, so each call removes only the
        /// rows matching that branch, semester and term. The result string is whatever
        /// SqlCommandExecution leaves in ErrorMessage.
        /// </summary>
        public string DeleteFeedbackSetting(int BranchId, int SemesterId, int Term)
        {
            CmdCAP = new SqlCommand();
            string strQry = "delete from tblfeedbacksettings where branchid=" + BranchId + " and semesterid=" + SemesterId + " and term=" + Term;
            SqlCommandExecution(CommandType.Text, strQry);
            return ErrorMessage;
        }

        /// <summary>
        /// Changes the date window of one branch, semester and term setting, then reruns
        /// uspcheckfeedbacksetting. Both steps share one transaction, so either both commit or both
        /// roll back.
        /// </summary>
        public string UpdateFeedbackSetting(int BranchId, int SemesterId, int Term, string FromDate, string ToDate)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            CmdCAP.CommandText = "update tblfeedbacksettings set fromdate=@fromdate,todate=@todate where branchid=" + BranchId + " and semesterid=" + SemesterId + " and term=" + Term;
            // The cast to object lets ?? pick between a string and DBNull. A null FromDate is
            // stored as SQL NULL rather than being left unset.
            CmdCAP.Parameters.AddWithValue("@fromdate", (object)FromDate ?? DBNull.Value);
            CmdCAP.Parameters.AddWithValue("@todate", (object)ToDate ?? DBNull.Value);
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // The date parameters must be removed before the procedure call, or they would
                    // be sent along with @semesterids.
                    CmdCAP.Parameters.Clear();
                    // The single SemesterId is passed as the @semesterids varchar, in the same
                    // place where SaveFeedbackSettings passes its Semesterids string.
                    AddParameter("@semesterids", SqlDbType.VarChar, 0, SemesterId);
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspcheckfeedbacksetting";                    
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        public DataTable GetGeneralActivityFeedbackReport(int ExamId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            CmdCAP.CommandText = "uspGetGeneralFeedbackReport";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFeedbackCategories()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetFeedbackCategories";
            SetToDataTable();
            return dt;
        }

        public DataSet GetClassFeedback(int CourseId, int BranchId, int SemesterId, int SectionId, int ExamId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            // This is the only method here that passes a second argument, 300, to FillDataSet.
            FillDataSet("uspGetClassFeedback", 300);
            return DsCAP;
        }

        public DataTable GetFeedbackByDepartment(int DepartmentId, int ExamId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            CmdCAP.CommandText = "uspGetFeedbackByDept";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFeedbackStudentsList(int BranchId, int SemesterId, int SectionId, int ExamId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.SmallInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.SmallInt, 0, SectionId);
            AddParameter("@ExamId", SqlDbType.SmallInt, 0, ExamId);
            CmdCAP.CommandText = "uspGetFeedbackStudentsList";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFeedbackActivities()
        {
            CmdCAP = new SqlCommand();      
            CmdCAP.CommandText = "select * from tblGeneralActivities";
            // A plain text query, so the SetToDataTable overload is told CommandType.Text. The
            // other reads here call it without an argument.
            SetToDataTable(CommandType.Text);
            return dt;
        }

        #endregion

        public string InsertUpdateCaste(int CasteId, string CasteName)
        {
            CmdCAP = new SqlCommand();
            if (CasteId > 0)
            {
                AddParameter("@CasteId", SqlDbType.SmallInt, 0, CasteId);
            }

            AddParameter("@CasteName", SqlDbType.VarChar, 30, CasteName);
           

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateCaste");

            return ErrorMessage;
        }

        public string InsertUpdateCaste(int CasteId, string CasteName,int ParentId)
        {
            CmdCAP = new SqlCommand();
            if (CasteId > 0)
            {
                AddParameter("@CasteId", SqlDbType.SmallInt, 0, CasteId);
            }
            AddParameter("@CasteName", SqlDbType.VarChar, 50, CasteName);
            AddParameter("@ParentId", SqlDbType.SmallInt, 0, ParentId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateCaste");

            return ErrorMessage;
        }

        public string DeleteCaste(int CasteId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CasteId", SqlDbType.SmallInt, 0, CasteId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteCaste");

            return ErrorMessage;
        }

        public DataTable GetCastes()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetCastes";
            SetToDataTable();
            return dt;
        }

        public DataTable GetCastes(int ParentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ParentId", SqlDbType.SmallInt, 0, ParentId);
            CmdCAP.CommandText = "uspGetCastes";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Runs uspDBBackUp over the master connection with a 180-second timeout. Every "ecapdb" in
        /// the path (case-sensitive) is replaced by the real database name. For example, with a
        /// database named College, "D:\bk\ecapdb.bak" becomes "D:\bk\College.bak", and "College" is
        /// also returned through DBName.
        /// </summary>
        public string DatabaseBackUp(string BackUpPath, out string DBName)
        {
            ErrorMessage = "";
            DBName = string.Empty;
            using (ConCAP = new SqlConnection(conMaster))
            {
                // This connection is never opened. SqlConnection.Database returns the catalog
                // named in ConStrng without connecting, which gives the name of the application
                // database.
                IDbConnection con = new SqlConnection(ConStrng);
                DBName = con.Database;
                BackUpPath = BackUpPath.Replace("ecapdb", DBName);
                CmdCAP = new SqlCommand();
                CmdCAP.Connection = ConCAP;
                AddParameter("@DBPath", SqlDbType.VarChar, 120, BackUpPath);
                AddParameter("@dbname", SqlDbType.VarChar, 50, DBName);
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "uspDBBackUp";
                CmdCAP.CommandTimeout = 180;
                try
                {
                    ConCAP.Open();
                    CmdCAP.ExecuteNonQuery();
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Restores from FilePath through the master connection. Any failure comes back as the
        /// exception message, and an empty string means the procedure ran.
        /// </summary>
        public string RestoreDatabase(string FilePath)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(conMaster))
            {
                CmdCAP = new SqlCommand();
                CmdCAP.Connection = ConCAP;
                AddParameter("@DBPath", SqlDbType.VarChar, 120, FilePath);
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "uspDBRestore";
                try
                {
                    ConCAP.Open();
                    CmdCAP.ExecuteNonQuery();
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }

        public string LibraryDataBackUp(string Path)
        {
            ErrorMessage = "";
            // This local variable hides the ConStrng field, so library backup and restore use
            // the master connection instead of the class one.
            string ConStrng = conMaster;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP = new SqlCommand();
                CmdCAP.Connection = ConCAP;
                AddParameter("@DBPath", SqlDbType.VarChar, 100, Path);
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "uspLibraryBackUp";
                try
                {
                    ConCAP.Open();
                    CmdCAP.ExecuteNonQuery();
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Follows the same pattern as LibraryDataBackUp, with a 120-character path parameter where
        /// the backup uses 100.
        /// </summary>
        public string LibraryDataRestore(string FilePath)
        {
            ErrorMessage = "";
            string ConStrng = conMaster;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP = new SqlCommand();
                CmdCAP.Connection = ConCAP;
                AddParameter("@DBPath", SqlDbType.VarChar, 120, FilePath);
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "uspLibraryDBRestore";
                try
                {
                    ConCAP.Open();
                    CmdCAP.ExecuteNonQuery();
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// SeatType goes as a single Char. The other filters are TinyInt, so their values must fit
        /// 0 to 255.
        /// </summary>
        public DataSet GetFeeDefaultersNew(int CourseId, int BranchId, int SemesterId, int Section, char SeatType, int FeeTypeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            FillDataSet("uspGetFeeDefaultersNew");
            return DsCAP;
        }

        public DataSet GetPreviousFeeDues(int CourseId, int BranchId, int SemesterId, int Section, int YearId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            FillDataSet("uspGetPreviousFeeDues");
            return DsCAP;
        }

        /// <summary>
        /// Rebuilds the previous-dues table in one transaction: delete every row, insert one row
        /// per student and fee, then run uspSavePreviousDues. ArrAmount[i] belongs to
        /// ArrStudentId[i] and is a '$'-separated string with one entry per ArrFeeId, where "-"
        /// means no due. For example, with ArrFeeId {3, 5}, the string "1200$-" inserts only
        /// FeeTypeId 3 with amount "1200".
        /// </summary>
        public string SavePreviousDues(int[] ArrStudentId, int DuesYear, int[] ArrFeeId, string[] ArrAmount)
        {
            // This local hides the field, so the result reaches the caller only through the return
            // value.
            string ErrorMessage = "";
            ConCAP = new SqlConnection(ConStrng);
            CmdCAP = new SqlCommand();
            CmdCAP.Connection = ConCAP;
            // The connection opens before the try block, so a failure to open reaches the caller
            // as an exception instead of a returned message.
            ConCAP.Open();
            tranCAP = ConCAP.BeginTransaction();
            CmdCAP.Transaction = tranCAP;
            try
            {
                // This clears every row in tblFeeDues, whatever its DuesYear, before the new rows
                // go in.
                CmdCAP.CommandText = "delete from tblFeeDues";
                CmdCAP.ExecuteNonQuery();
                int iCount = 0;
                // iCount advances for every entry, including skipped ids of zero or less, so it
                // stays the matching index into ArrAmount.
                foreach (int StudentId in ArrStudentId)
                {
                    if (StudentId > 0)
                    {
                        string[] vals = ArrAmount[iCount].Split('$');
                        // The loop follows ArrFeeId.Length. An amount string with fewer '$' parts
                        // throws IndexOutOfRangeException, and the whole transaction rolls back.
                        for (int j = 0; j < ArrFeeId.Length; j++)
                        {
                            if (vals[j] != "-")
                            {
                                CmdCAP.CommandText = " insert into tblFeeDues(StudentId, DuesYear, FeeTypeId, Amount,ActualAmount ) values(@StudentId, @DuesYear, @FeeTypeId, @Amount, @ActualAmount)";
                                CmdCAP.Parameters.Clear();
                                // The student id is sent as its string form, and the same amount
                                // text fills both Amount and ActualAmount.
                                CmdCAP.Parameters.AddWithValue("@StudentId", StudentId.ToString());
                                CmdCAP.Parameters.AddWithValue("@DuesYear", DuesYear);
                                CmdCAP.Parameters.AddWithValue("@FeeTypeId", ArrFeeId[j]);
                                CmdCAP.Parameters.AddWithValue("@Amount", vals[j]);
                                CmdCAP.Parameters.AddWithValue("@ActualAmount", vals[j]);
                                CmdCAP.ExecuteNonQuery();
                            }
                        }
                    }
                    iCount++;
                }
                // CmdCAP still holds the connection and transaction, so the procedure runs inside
                // the same unit as the inserts.
                CmdCAP.Parameters.Clear();
                AddParameter("@DueYear", SqlDbType.TinyInt, 0, DuesYear);
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "uspSavePreviousDues";
                CmdCAP.ExecuteNonQuery();
                tranCAP.Commit();
            }
            catch (Exception Ex)
            {
                // Any failure in the delete, the inserts or the procedure undoes all of them. The
                // finally block closes the connection either way.
                tranCAP.Rollback();
                ErrorMessage = Ex.Message;
            }
            finally
            {
                ConCAP.Close();
            }
            return ErrorMessage;
        }

        /// <summary>
        /// The date is passed as text of up to 10 characters, not as a date type.
        /// </summary>
        public DataTable GetAggregateReceiptsReport(string ReceiptDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReceiptDate", SqlDbType.VarChar, 10, ReceiptDate);
            CmdCAP.CommandText = "uspGetAggregateReceipts";
            SetToDataTable();
            return dt;
        }

        public DataSet GetFeeParticularsOnDay(string ReceiptDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReceiptDate", SqlDbType.VarChar, 10, ReceiptDate);
            FillDataSet("uspGetDayFeeparticulars");
            return DsCAP;
        }

        /// <summary>
        /// FromDate and ToDate are strings placed in SmallDateTime parameters, so SqlClient
        /// converts them when the command runs. RollNo and ReceiptNo are skipped only when they
        /// equal the empty string.
        /// </summary>
        public DataTable GetAccountTransactions(char TransType, string FromDate, string ToDate, string RollNo, string ReceiptNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@TransType", SqlDbType.Char, 1, TransType);
            AddParameter("@TransDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@TransToDate", SqlDbType.SmallDateTime, 0, ToDate);
            if (RollNo != string.Empty)
            {
                AddParameter("@RollNo", SqlDbType.VarChar, 50, RollNo);
            }
            if (ReceiptNo != string.Empty)
            {
                AddParameter("@ReceiptNo", SqlDbType.VarChar, 20, ReceiptNo);
            }
            CmdCAP.CommandText = "uspGetAccountTransactions";
            SetToDataTable();            
            return dt;
        }

        public string UpdateAccountReceipt(int SerialNo, int RefId, double Amount, string TransDate, string Paymethod, int BankId, string DDNo, string Branch, string DDDate, string Narration, int FeeSerialNo, string TransType, int UserId, string UpdateReason)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@Amount", SqlDbType.Float, 0, Amount);
            AddParameter("@TransDate", SqlDbType.VarChar, 11, TransDate);
            AddParameter("@PayMethod", SqlDbType.VarChar, 2, Paymethod);
            AddParameter("@BankId", SqlDbType.TinyInt, 0, BankId);
            AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
            AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate);
            AddParameter("@Narration", SqlDbType.VarChar, 200, Narration);
            AddParameter("@RefId", SqlDbType.Int, 0, RefId);
            if (FeeSerialNo > 0)
            {
                AddParameter("@FeeSerialNo", SqlDbType.TinyInt, 0, FeeSerialNo);
            }
            AddParameter("@TransTableType", SqlDbType.VarChar, 2, TransType);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            AddParameter("@updatereason", SqlDbType.VarChar, 100, UpdateReason);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateAccountReceipt");
            return ErrorMessage;
        }

        public string UpdateAccountExpenditure(int SlNo, double Amount, string TransDate, string PayMethod, int BankId, string DDNo, string Branch, string DDDate, string Narration, char TransType, int RefId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.Int, 0, SlNo);
            AddParameter("@Amount", SqlDbType.Int, 0, Amount);
            AddParameter("@TransDate", SqlDbType.VarChar, 11, TransDate);
            AddParameter("@PayMethod", SqlDbType.Char, 2, PayMethod);
            AddParameter("@BankId", SqlDbType.TinyInt, 0, BankId);
            AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
            AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate);
            AddParameter("@Narration", SqlDbType.VarChar, 200, Narration);
            AddParameter("@TransTableType", SqlDbType.Char, 1, TransType);
            AddParameter("@RefId", SqlDbType.Int, 0, RefId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateAccountExpenditure");
            return ErrorMessage;
        }

        public string DeleteAccountReceipt(int SerialNo, string TransType, int RefId, int FeeSlNo, int UserId, string DeleteReason)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@RefId", SqlDbType.Int, 0, RefId);
            if (FeeSlNo > 0)
            {
                AddParameter("@FeeSlNo", SqlDbType.TinyInt, 0, FeeSlNo);
            }
            AddParameter("@TransType", SqlDbType.VarChar, 2, TransType);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            AddParameter("@deletereason", SqlDbType.VarChar, 100, DeleteReason);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteAccountReceipt");
            return ErrorMessage;
        }

        public string DeleteAccountExpenditure(int SerialNo, int RefId, char TransType, int UserId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@RefId", SqlDbType.Int, 0, RefId);
            AddParameter("@TransType", SqlDbType.Char, 1, TransType);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteAccountExpenditure");
            return ErrorMessage;
        }

        public DataTable GetAccountTransactionsHistory(char TransactionType, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@TransType", SqlDbType.Char, 1, TransactionType);            
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            CmdCAP.CommandText = "uspGetAccountsHistoryTracking";
            SetToDataTable();            
            return dt;
        }

        public DataSet GetAccountTransactionsHistory(char TransactionType, string FromDate, string ToDate, bool IsByEmployee)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@TransType", SqlDbType.Char, 1, TransactionType);            
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            AddParameter("@IsByEmployee", SqlDbType.Bit, 0, true);
            FillDataSet("uspGetAccountsHistoryTracking");
            return DsCAP;
        }

        public DataSet SearchReceipts(string ReceiptNo, string FromDate, string ToDate, out double DueAmount)
        {
            DueAmount = 0;
            CmdCAP = new SqlCommand();
            if (ReceiptNo != string.Empty)
            {
                AddParameter("@ReceiptNo", SqlDbType.VarChar, 20, ReceiptNo);
            }
            if (FromDate != string.Empty)
            {
                AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
                if (ToDate != string.Empty)
                {
                    AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
                }
            }
            AddParameter("@dueamount", SqlDbType.Real, 0, 0);
            CmdCAP.Parameters["@dueamount"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspSearchReceipts");
            if (CmdCAP.Parameters["@dueamount"].Value != DBNull.Value)
            {
                DueAmount = Convert.ToDouble(CmdCAP.Parameters["@dueamount"].Value);
            }
            return DsCAP;
        }

        public DataTable GetMBAElectiveAreas()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetMBAElectiveAreas";
            SetToDataTable();
            return dt;
        }

        public string SaveMBASpecialization(int SerialNo, string Specialization, int ElectiveId, int SequenceId)
        {
            CmdCAP = new SqlCommand();
            if (SerialNo > 0)
            {
                AddParameter("@SerialNo", SqlDbType.TinyInt, 0, SerialNo);
            }
            AddParameter("@Specialization", SqlDbType.VarChar, 75, Specialization);
            AddParameter("@ElectiveId", SqlDbType.TinyInt, 0, ElectiveId);
            AddParameter("@SequenceId", SqlDbType.TinyInt, 0, SequenceId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveMBASpecialization");
            return ErrorMessage;
        }

        public DataTable GetMBASpecializations(int ElectiveId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ElectiveId", SqlDbType.TinyInt, 0, ElectiveId);
            CmdCAP.CommandText = "uspGetMBASpecializations";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Deletes by SerialNo through uspDeleteSpecialization. The result comes back in
        /// ErrorMessage, set by SqlCommandExecution.
        /// </summary>
        public string DeleteMBASpecialization(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.TinyInt, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteSpecialization");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the DataSet filled by uspGetStudentsElectives for one course, batch, branch and
        /// semester.
        /// </summary>
        public DataSet GetStudentsElectives(int CourseId, int Batch, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            FillDataSet("uspGetStudentsElectives");
            return DsCAP;
        }
    }
}
