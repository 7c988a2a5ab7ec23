/*
 * Stores and reads class attendance, lab sessions, attendance fines, exam-fee receipts and
 * substitute subjects through stored procedures, text batches and SqlBulkCopy. Every method works
 * through the instance fields CmdCAP, ConCAP, tranCAP and ErrorMessage, and each call replaces
 * them, so calls on one instance must run one at a time. The write methods build CmdCAP's
 * parameters first and then open a new connection inside a using block. They run all their steps
 * in one transaction on tranCAP, commit at the end, and on any exception roll back and return the
 * exception message; an empty string means success. The read methods set parameters, call the
 * shared FillDataSet or SetToDataTable helper, and copy output parameters into out arguments.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        #region Transfer campus attendance updation

        /// <summary>
        /// Returns "" after committing, or the exception message after rolling back. The procedure
        /// call, the lab reconciliation, the optional elective delete and the bulk copies all share
        /// one transaction, so a failure at any step leaves nothing written.
        /// </summary>
        public string UpdateOnLineAttendance(string TableName, DataTable dtAttendance, DataTable dtAttendancePeriods,
                                DataTable dtLabsHeld, int CourseId, int SemesterId, string DOA, int BranchId, int Section,
                                string MonthNYear, int DayId, int NoOfPeriods, DataTable DtElectives, string DeleteElectives)
        {
            ErrorMessage = "";
            // Parameters are added before any connection exists; the connection and transaction
            // are attached to the command once they are opened below.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 10, DOA);
            AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
            AddParameter("@MonthYear", SqlDbType.Char, 7, MonthNYear);
            AddParameter("@NoOfPeriods", SqlDbType.TinyInt, 0, NoOfPeriods);
            AddParameter("@DayId", SqlDbType.TinyInt, 0, DayId);
            // @LabHeldSerialNo is output only; it is read after the fill and gives the first
            // serial number for lab rows inserted below.
            AddParameter("@LabHeldSerialNo", SqlDbType.Int, 0, null);
            CmdCAP.Parameters["@LabHeldSerialNo"].Direction = ParameterDirection.Output;

            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // Everything after this point, including the SqlBulkCopy calls, is enlisted in
                    // this transaction.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = "uspUpdateOnlineAttendanceProcess";
                    DataTable dtLabList = new DataTable();
                    // Filling through the adapter runs the procedure and keeps its result set as
                    // dtLabList, the lab rows already stored for the day. The submitted labs are
                    // compared against these rows.
                    SqlDataAdapter da = new SqlDataAdapter(CmdCAP);
                    da.Fill(dtLabList);
                    // DOA is converted only after the procedure has received the caller's string;
                    // the converted value is used only as @LabDOA in the lab batch.
                    DOA = General.DateConversion(DOA);

                    //manageing labs start
                    bool LabsChanged = false;
                    // When the submitted day has lab rows, they are reconciled against dtLabList.
                    // Otherwise the existing labs are shortened by the periods that are no longer
                    // marked as lab.
                    if (dtLabsHeld.Rows.Count > 0)
                    {
                        int Lbid = 0;
                        // A DBNull output leaves Lbid at 0.
                        if (CmdCAP.Parameters["@LabHeldSerialNo"].Value != DBNull.Value)
                        {
                            Lbid = Convert.ToInt32(CmdCAP.Parameters["@LabHeldSerialNo"].Value);
                        }
                        StringBuilder Strquery = new StringBuilder();
                        foreach (DataRow Drow in dtLabsHeld.Rows)
                        {
                            // Convert.ToInt16 throws on values outside the short range; the catch
                            // block then rolls back the whole call.
                            int SubjectId = Convert.ToInt16(Drow["SubjectId"]);
                            int BatchId = Convert.ToInt16(Drow["BatchId"]);
                            int FromPeriod = Convert.ToInt16(Drow["FromPeriod"]);
                            int ToPeriod = Convert.ToInt16(Drow["ToPeriod"]);
                            int LabPeriods = Convert.ToInt16(Drow["NoOfPeriods"]);
                            DataRow[] DR = null;
                            // An existing row matches when its period range encloses the submitted
                            // one: FromPeriod at or after the row's FromPeriod and ToPeriod at or
                            // before its ToPeriod. For example, submitted periods 3–4 match a
                            // stored 2–5 but not a stored 3–3. A batch other than 100 matches
                            // stored rows of its own batch or of batch 100.
                            if (BatchId != 100)
                            {
                                DR = dtLabList.Select("(BatchId=" + BatchId + " Or BatchId=100) And (" + FromPeriod + ">=FromPeriod And " +
                                                        ToPeriod + "<=ToPeriod)");
                            }
                            else
                            {
                                // Batch 100 matches enclosing rows of any batch.
                                DR = dtLabList.Select(FromPeriod + ">=FromPeriod And " + ToPeriod + "<=ToPeriod");
                            }
                            if (DR.Length > 0)
                            {
                                // Only the first match's subject is compared. If it differs, or
                                // the submitted batch is 100, every matched row is deleted and one
                                // new row is inserted.
                                if (DR[0]["SubjectId"].ToString() != SubjectId.ToString() || BatchId == 100)
                                {
                                    string Aids = string.Empty;
                                    foreach (DataRow DR1 in DR)
                                    {
                                        Aids = Aids + DR1["SerialNo"].ToString() + ",";
                                    }
                                    // Aids ends with a comma, so the trailing 0 closes the list;
                                    // for example, serials 12 and 15 give "In(12,15,0)".
                                    Strquery.Append(" Delete From tblLabsHeld Where SerialNo In(" + Aids + "0)");
                                    // The insert has no column list, so its values must follow the
                                    // table's column order: serial, date, subject, section, batch,
                                    // periods, from-period and to-period.
                                    Strquery.Append(" Insert Into tblLabsHeld Values(" + Lbid + ",@LabDOA," + SubjectId + "," + Section + "," + BatchId +
                                                     "," + LabPeriods + "," + FromPeriod + "," + ToPeriod + ")");
                                    // Each insert takes the next serial. For example, output 40
                                    // gives 40 and then 41 for two inserts in the same batch.
                                    Lbid++;
                                    LabsChanged = true;
                                }
                                else if (DR[0]["BatchId"].ToString() != BatchId.ToString())
                                {
                                    // Same subject but a different batch: only the first matching
                                    // row has its batch changed.
                                    Strquery.Append("Update tblLabsHeld Set BatchId=" + BatchId + " Where SerialNo=" + DR[0]["SerialNo"].ToString());
                                    LabsChanged = true;
                                }
                            }
                            else
                            {
                                // No stored lab encloses the submitted range, so it is inserted as
                                // a new row.
                                Strquery.Append(" Insert Into tblLabsHeld Values(" + Lbid + ",@LabDOA," + SubjectId + "," + Section + "," + BatchId +
                                                     "," + LabPeriods + "," + FromPeriod + "," + ToPeriod + ")");
                                Lbid++;
                                LabsChanged = true;
                            }
                        }
                        // The batch runs only when at least one statement was appended. The
                        // procedure parameters are cleared so that only @LabDOA goes with the text
                        // batch.
                        if (LabsChanged)
                        {
                            CmdCAP.Parameters.Clear();
                            CmdCAP.Parameters.AddWithValue("@LabDOA", (object)DOA ?? DBNull.Value);
                            CmdCAP.CommandText = Strquery.ToString();
                            CmdCAP.CommandType = CommandType.Text;
                            CmdCAP.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // With no labs submitted, only the first row of dtAttendancePeriods is
                        // checked, through its Period1, Period2, … columns.
                        DataRow DR = dtAttendancePeriods.Rows[0];
                        StringBuilder Lstrqry = new StringBuilder();
                        foreach (DataRow Drlb in dtLabList.Rows)
                        {
                            int pr = 0;
                            int PrTo = 0;
                            // Stored labs with a null FromPeriod or ToPeriod are skipped.
                            if (Drlb["FromPeriod"] != DBNull.Value && Drlb["ToPeriod"] != DBNull.Value)
                            {
                                pr = Convert.ToInt16(Drlb["FromPeriod"]);
                                PrTo = Convert.ToInt16(Drlb["ToPeriod"]);
                                for (; pr <= PrTo; pr++)
                                {
                                    // Each period in a stored lab's range whose cell no longer
                                    // reads "-Lab-" lowers that lab's NoOfPeriods by one. For
                                    // example, a lab over periods 3–5 with period 4 now holding
                                    // another subject loses one period.
                                    if (DR["Period" + pr].ToString() != "-Lab-")
                                    {
                                        Lstrqry.Append(" Update tblLabsHeld Set NoOfPeriods=NoOfPeriods-1 Where SerialNo=" + Drlb["SerialNo"].ToString());
                                        LabsChanged = true;
                                    }
                                }
                            }
                        }
                        // The parameters are cleared whether or not anything changed, so the later
                        // elective text runs without the procedure's parameters.
                        CmdCAP.Parameters.Clear();
                        if (LabsChanged)
                        {
                            // Labs whose count has dropped to 0 are removed in the same batch.
                            Lstrqry.Append(" Delete From tblLabsHeld Where NoOfPeriods=0");
                            CmdCAP.CommandText = Lstrqry.ToString();
                            CmdCAP.CommandType = CommandType.Text;
                            CmdCAP.ExecuteNonQuery();
                        }
                    }
                    //Manageing LabsHeld End

                    if (DeleteElectives != string.Empty)
                    {
                        // DeleteElectives is SQL text supplied by the caller and is run as-is
                        // inside the transaction.
                        CmdCAP.CommandText = DeleteElectives;
                        CmdCAP.CommandType = CommandType.Text;
                        CmdCAP.ExecuteNonQuery();
                    }

                    // One SqlBulkCopy is reused for up to three tables, with 60 rows per batch and
                    // a 30-second timeout per write.
                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkCopy.BatchSize = 60;
                    BulkCopy.BulkCopyTimeout = 30;
                    // The destination names are built from TableName plus a suffix. With no column
                    // mappings, SqlBulkCopy maps the DataTable's columns to the table's columns by
                    // position.
                    BulkCopy.DestinationTableName = TableName + "_AttendancePeriods";
                    BulkCopy.WriteToServer(dtAttendancePeriods);

                    // Clearing the mappings before each new destination keeps the positional
                    // default for every table.
                    BulkCopy.ColumnMappings.Clear();
                    BulkCopy.DestinationTableName = TableName + "_Attendance";
                    BulkCopy.WriteToServer(dtAttendance);

                    // The elective rows are optional; an empty table skips this copy.
                    if (DtElectives.Rows.Count > 0)
                    {
                        BulkCopy.ColumnMappings.Clear();
                        BulkCopy.DestinationTableName = "tblElectiveHeld";
                        BulkCopy.WriteToServer(DtElectives);
                    }

                    // The commit happens only after every step above has succeeded.
                    tranCAP.Commit();
                }
                catch (Exception e)
                {
                    // After a commit or rollback, SqlTransaction.Connection returns null, so this
                    // guard skips a transaction that has already finished.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = e.Message;
                }
            }
            return ErrorMessage;
        }

        #endregion

        #region export students to central server

        public string ExportStudentsAttendance(int CourseId, int BranchId, int SemesterId, int Section, string AttendanceDates, DataTable dtAttendance)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();


                    // The command is created inside the try, after the transaction, so a failure
                    // while building it is also caught and rolled back.
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                    AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                    AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
                    // AttendanceDates is a '|'-separated list of up to 1000 characters; it is
                    // passed whole here and split again below.
                    AddParameter("@AttendanceDates", SqlDbType.VarChar, 1000, AttendanceDates);
                    AddParameter("@TableName", SqlDbType.VarChar, 50, null);
                    CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
                    CmdCAP.CommandText = "uspExportStudentsAttendance";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.ExecuteNonQuery();


                    string TableName = "";
                    // An empty or DBNull name skips the copy and the recalculation, but the
                    // procedure's own work is still committed.
                    if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
                    {
                        TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
                    }

                    if (TableName != "")
                    {
                        // The copy uses 60-row batches and a 60-second timeout, and maps columns
                        // by position because no mappings are set.
                        SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        BulkCopy.BatchSize = 60;
                        BulkCopy.BulkCopyTimeout = 60;
                        BulkCopy.DestinationTableName = TableName + "_Attendance";
                        BulkCopy.WriteToServer(dtAttendance);

                         //loop for classes held and classes attended calculation
                        String[] Dates = AttendanceDates.Split(Convert.ToChar('|'));
                        // The parameters are rebuilt for the recalculation procedure. CommandType
                        // is still StoredProcedure from the first call.
                        CmdCAP.Parameters.Clear();
                        AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                        AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                        AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                        AddParameter("@DOA", SqlDbType.VarChar, 11, "");
                        AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                        AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
                        AddParameter("@Mode", SqlDbType.Char, 1,'I');
                        // The loop stops one short of the end because the date list ends with '|'.
                        // For example, "a|b|" splits into three parts, and only "a" and "b" are
                        // processed.
                        for (int i = 0; i < Dates.Length - 1; i++)
                        {
                            // Only @DOA changes on each pass; the other parameters stay fixed for
                            // every date.
                            CmdCAP.Parameters["@DOA"].Value = Dates[i];
                            CmdCAP.CommandText = "uspCalculateClassesHeldAndAttend";
                            CmdCAP.ExecuteNonQuery();
                        }//end of loop
                    }
                    // The commit covers the export procedure, the bulk copy and every
                    // recalculation together.
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        public int CheckAttendanceExisting(string TableName, string DOA)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@TableName", SqlDbType.VarChar, 100, TableName);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            AddParameter("@RowCount", SqlDbType.TinyInt, 0, null);
            CmdCAP.Parameters["@RowCount"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "uspCheckAttendanceExistence");

            // If the output is DBNull, ToString gives an empty string, and int.Parse rejects it
            // with a FormatException.
            int ReturnValue = int.Parse(CmdCAP.Parameters["@RowCount"].Value.ToString());
            return ReturnValue;
        }
        #endregion

        #region Student Fines

        /// <summary>
        /// Fills DsCAP from uspGetAbsenteesOnDay and returns the fine amount and due day through
        /// out parameters. Both stay 0 when the procedure leaves them DBNull.
        /// </summary>
        public DataSet GetAbsenteesOnDay(int CourseId, int BranchId, int SemesterId, int Section, int Month, int Year,
                                            out double FineAmount, out String errorMsg, string StrMonth, out int DueDay)
        {
            CmdCAP = new SqlCommand();
            // The out values are set before the call, so they hold defaults even if the fill
            // yields nothing.
            FineAmount = 0;
            DueDay = 0;
            errorMsg = "";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            // Month and year are sent as unpadded strings; for example, month 3 becomes "3", not
            // "03".
            AddParameter("@Month", SqlDbType.VarChar, 2, Month.ToString());
            AddParameter("@Year", SqlDbType.VarChar, 4, Year.ToString());
            // @FineAmount is a SmallInt output and is widened to double below.
            AddParameter("@FineAmount", SqlDbType.SmallInt, 0, null);
            AddParameter("@StrMonth", SqlDbType.VarChar, 3, StrMonth);
            AddParameter("@DueDay", SqlDbType.TinyInt, 0, 0);
            CmdCAP.Parameters["@FineAmount"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@DueDay"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetAbsenteesOnDay");
            if (CmdCAP.Parameters["@FineAmount"].Value != DBNull.Value)
            {
                FineAmount = Convert.ToDouble(CmdCAP.Parameters["@FineAmount"].Value);
            }
            if (CmdCAP.Parameters["@DueDay"].Value != DBNull.Value)
            {
                DueDay = Convert.ToInt16(CmdCAP.Parameters["@DueDay"].Value);
            }
            // errorMsg is copied from ErrorMessage after the fill.
            errorMsg = ErrorMessage;
            return DsCAP;
        }

        /// <summary>
        /// Replaces the fine rows of the listed students: it deletes their rows and then bulk
        /// inserts dtStudentFines in one transaction. Returns "" or the exception message.
        /// </summary>
        public string SaveStudentAttendanceFines(DataTable dtStudentFines, string StrStudentIds)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // SanitizeIdList keeps only integer entries, each followed by a comma, and the
            // appended 0 closes the list. For example, "5,9," becomes "In(5,9,0)", and an empty
            // list becomes "In(0)".
            CmdCAP.CommandText = "Delete From tblStudentFines Where StudentId In(" + SanitizeIdList(StrStudentIds) + "0)";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.CommandType = CommandType.Text;

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();

                    // The insert shares the delete's transaction, so a failed copy restores the
                    // deleted rows. Batches are 30 rows with a 10-second timeout.
                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkCopy.BatchSize = 30;
                    BulkCopy.BulkCopyTimeout = 10;
                    BulkCopy.DestinationTableName = "tblStudentFines";
                    BulkCopy.WriteToServer(dtStudentFines);

                    tranCAP.Commit();

                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Fills DsCAP with the fine details for one roll number and copies ErrorMessage into
        /// ErrMsg.
        /// </summary>
        public DataSet GetStudentAttendanceFine(string RollNo, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentAttendanceFine");
            ErrMsg = ErrorMessage;
            return DsCAP;
        }

        /// <summary>
        /// Creates a fine receipt through uspSaveAttendanceFineReceipt, then stamps that receipt
        /// number, the payment date and each month's late fine onto the student's fine rows, all in
        /// one transaction.
        /// </summary>
        public string SaveAttendanceFineReceipt(string RollNo, string StrMonths, int StudentId, out int ReceiptNo, double Amount, string StrFines, int UserId)
        {
            ErrorMessage = "";
            ReceiptNo = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            // @ReceiptNo is sent as an empty string and returned by the procedure; the returned
            // value is converted to an int below.
            AddParameter("@ReceiptNo", SqlDbType.VarChar, 10, "");
            AddParameter("@Amount", SqlDbType.Real, 0, Amount);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            CmdCAP.Parameters["@ReceiptNo"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandType = CommandType.StoredProcedure;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = "uspSaveAttendanceFineReceipt";
                    CmdCAP.ExecuteNonQuery();
                    if (CmdCAP.Parameters["@ReceiptNo"].Value != DBNull.Value)
                    {
                        ReceiptNo = Convert.ToInt32(CmdCAP.Parameters["@ReceiptNo"].Value);
                    }
                    // StrMonths is comma-separated and ends with a comma; StrFines is
                    // '-'-separated and read in parallel, so it needs at least as many entries as
                    // there are months.
                    string[] Months = StrMonths.Split(',');
                    string[] Fines = StrFines.Split('-');

                    StringBuilder sb = new StringBuilder();
                    List<SqlParameter> FineParameters = new List<SqlParameter>();
                    // The payment date is formatted as dd-MMM-yyyy under the current culture.
                    string DOP = General.ConvertUTCTimeToIndianTime().ToString("dd-MMM-yyyy");
                    // Each month adds one UPDATE with its own numbered parameters; for example,
                    // months "a,b," give @MonthNYear0/@LateFine0 and @MonthNYear1/@LateFine1.
                    // @DOP, @FineReceiptNo and @StudentId are shared by all of them.
                    for (int i = 0; i < Months.Length - 1; i++)
                    {
                        sb.Append(" Update tblStudentFines Set DOP=@DOP,ReceiptNo=@FineReceiptNo,LateFine=@LateFine" + i +
                                      " Where StudentId=@StudentId And MonthNYear=@MonthNYear" + i);
                        FineParameters.Add(new SqlParameter("@LateFine" + i, Fines[i]));
                        FineParameters.Add(new SqlParameter("@MonthNYear" + i, Months[i]));
                    }

                    // The procedure parameters are cleared before the text batch, so only the
                    // parameters named in the batch are sent.
                    CmdCAP.Parameters.Clear();
                    CmdCAP.Parameters.AddWithValue("@DOP", DOP);
                    CmdCAP.Parameters.AddWithValue("@FineReceiptNo", ReceiptNo);
                    CmdCAP.Parameters.AddWithValue("@StudentId", StudentId);
                    CmdCAP.Parameters.AddRange(FineParameters.ToArray());
                    CmdCAP.CommandType = CommandType.Text;
                    CmdCAP.CommandText = sb.ToString();
                    // With no month entries the batch text is empty; executing an empty
                    // CommandText throws, and the receipt is rolled back as well.
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        public DataTable ShowAttendanceFineReport(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FineId", SqlDbType.TinyInt, 0, 1);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            CmdCAP.CommandText = "uspGetStudentFines";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns the exam fee rows for one roll number through SetToDataTable and the dt field.
        /// </summary>
        public DataTable GetStudentExamFees(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspGetStudentExamFee";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Records a cash exam-fee receipt through uspInsertUpdateAccReceipts, then deletes the
        /// student's registration-amount rows for the listed semesters. Both steps share one
        /// transaction.
        /// </summary>
        public string SaveExamFeeReceipt( int StudentId, string StrSemIds, string DOP, string RollNo, double Amount, out string ReceiptNo, int UserId)
        {
            ErrorMessage = "";
            ReceiptNo = "";
            CmdCAP = new SqlCommand();
            // The fixed values are @SlNo 0, @RevenueId 4, pay method "CA" and blank bank and draft
            // fields.
            AddParameter("@SlNo", SqlDbType.Int, 0, 0);
            AddParameter("@RevenueId", SqlDbType.TinyInt, 0, 4);
            AddParameter("@Amount", SqlDbType.Int, 0, Amount);
            AddParameter("@DOP", SqlDbType.VarChar, 11, DOP );
            AddParameter("@PayMethod", SqlDbType.Char, 2, "CA");
            AddParameter("@BankId", SqlDbType.TinyInt, 0, 0);
                AddParameter("@DDNo", SqlDbType.VarChar, 20, "");
                AddParameter("@Branch", SqlDbType.VarChar, 50, "");
                AddParameter("@DDDate", SqlDbType.VarChar, 10, "");
            AddParameter("@Narration", SqlDbType.VarChar, 100, "Exam Fee (" + RollNo + ")" );
            AddParameter("@ReceivedFrom", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@ReceiptNo", SqlDbType.VarChar, 10, null);
            AddParameter("@IsCollegeReceipt", SqlDbType.Bit, 0, true );
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);

            // @SlNo is InputOutput and @ReceiptNo is Output; only the receipt number is read back.
            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@ReceiptNo"].Direction = ParameterDirection.Output;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspInsertUpdateAccReceipts";

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    if (CmdCAP.Parameters["@ReceiptNo"].Value != DBNull.Value)
                    {
                        ReceiptNo = CmdCAP.Parameters["@ReceiptNo"].Value.ToString();
                    }
                    // A missing receipt number ends the call with a rollback and a fixed message
                    // instead of an exception.
                    if (ReceiptNo != "")
                    {
                        CmdCAP.Parameters.Clear();
                        CmdCAP.CommandType = CommandType.Text;
                        // The appended -1 closes the list after SanitizeIdList's trailing comma;
                        // for example, "2,4" becomes "In(2,4,-1)".
                        CmdCAP.CommandText = "Delete From tblExamRegistrationAmount Where StudentId=" + StudentId + 
                                             " And SemesterId In("+ SanitizeIdList(StrSemIds) + "-1)";
                        CmdCAP.ExecuteNonQuery();

                        tranCAP.Commit();
                    }
                    else
                    {
                        ErrorMessage = "Receipt.No generation failed";
                        if (tranCAP != null && tranCAP.Connection != null)
                            tranCAP.Rollback();
                    }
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

        public DataSet ShowStudentsToAttendanceOnLine(int CourseId, int BranchId, int SemesterId, int Section, string DOA, 
                                                            out string TableName, out string ErrMsg,int EmployeeId)
        {
            ErrMsg = string.Empty;
            TableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, Section);
            // DOA is a string bound to a SmallDateTime parameter, so the string is converted when
            // the command runs.
            AddParameter("@DOA", SqlDbType.SmallDateTime, 0, DOA);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            AddParameter("@employeeid",SqlDbType.SmallInt,0,EmployeeId);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetStudentsToOnlineAttendance");
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            ErrMsg = ErrorMessage;
            return DsCAP;
        }

        /// <summary>
        /// Splits on commas and keeps each entry that parses as an int after trimming, writing it
        /// back with a trailing comma. Other entries are dropped. For example, " 3,x,7" gives
        /// "3,7,", and null or empty input gives "". Callers append a closing value after the
        /// result.
        /// </summary>
        private static string SanitizeIdList(string Ids)
        {
            StringBuilder sb = new StringBuilder();
            if (Ids != null)
            {
                foreach (string Id in Ids.Split(','))
                {
                    int Value;
                    if (int.TryParse(Id.Trim(), out Value))
                        sb.Append(Value).Append(',');
                }
            }
            return sb.ToString();
        }
        #endregion

        #region Substitute subject
        /// <summary>
        /// Fills DsCAP from uspgetsubstitutesubjects for one course, branch and semester.
        /// </summary>
        public DataSet GetStudentsForSubjectSubstitute(int CourseId, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            FillDataSet("uspgetsubstitutesubjects");
            return DsCAP;
        }
        /// <summary>
        /// Runs the caller's DeleteQuery text, then bulk inserts DTStudentSubjects into
        /// tblsubstitutesubjects when it has rows, in one transaction. The copy uses SqlBulkCopy's
        /// default batch size and timeout. Returns "" or the exception message.
        /// </summary>
        public string SaveStudentsSubstituteSubjects(string DeleteQuery , DataTable DTStudentSubjects)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = DeleteQuery;
            CmdCAP.CommandType = CommandType.Text;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    if (DTStudentSubjects.Rows.Count > 0)
                    {
                        SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        BulkCopy.DestinationTableName = "tblsubstitutesubjects";
                        BulkCopy.WriteToServer(DTStudentSubjects);
                    }
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                }
            }
            return ErrorMessage;
        }

        public DataSet GetDayAttendanceHeld(int CourseId, int BranchId, int SemesterId, int Section,
                                                            string DOA, out string TableName)
        {
            TableName = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 10, DOA);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetAttendanceForFacultyAdjustment");
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            return DsCAP;
        }

        #endregion
    }
}
