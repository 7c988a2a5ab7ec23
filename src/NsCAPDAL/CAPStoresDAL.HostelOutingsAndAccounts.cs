/*
 * Runs the database work for hostel de-registration, room allotment, outings and hostel data
 * import, and for the accounts side: revenue and expenditure heads, receipts, expenditures and
 * exam-cell grants. Most methods first put a new SqlCommand in the shared CmdCAP field and add
 * parameters to it through AddParameter. They then either hand it to the shared helpers
 * FillDataTable, FillDataSet or SqlCommandExecution, or open their own connection and transaction.
 * Reads come back through the shared fields dt and DsCAP, and writes return the ErrorMessage
 * field. Because CmdCAP, ConCAP, tranCAP, dt, DsCAP and ErrorMessage are instance fields, one call
 * must finish before another starts on the same object.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace NsCAPDAL
{
    public partial class CAPStoresDAL : IDisposable
    {
        /// <summary>
        /// De-registers one student through uspDeRegisterFromHostel inside its own transaction and
        /// returns the caught exception's message, or an empty string when the commit succeeds.
        /// DeRegDate is a string bound to a SmallDateTime parameter, so a date that will not
        /// convert fails when the command runs and is reported through ErrorMessage.
        /// </summary>
        public String DeRegisterFromHostel(String RollNo, Double ReturnAmount, String Remarks, String DeRegDate)
        {
            // Cleared first so that a message left by an earlier call on this object is not
            // returned as this call's result.
            ErrorMessage = String.Empty;

            CmdCAP = new SqlCommand();

            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@ReturnAmount", SqlDbType.Real, 0, ReturnAmount);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            AddParameter("@deregdate", SqlDbType.SmallDateTime, 0, DeRegDate);

            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspDeRegisterFromHostel";


            // The using block disposes the connection on every exit path, including after the
            // catch below.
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
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    // tranCAP is a field and may still hold a transaction from an earlier call,
                    // for example when Open throws before BeginTransaction runs. A committed or
                    // rolled-back transaction has a null Connection, so this check rolls back only
                    // a transaction that is still open.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// De-registers many students with one command in one transaction, changing only the
        /// parameter values for each index. Any failure rolls back every row already sent. The
        /// arrays are matched by position and the loop runs to RollNo.Length, so Remarks and
        /// DeSubDate need at least that many entries. A shorter array throws inside the try and
        /// rolls everything back. For example, three roll numbers give three executions and one
        /// commit.
        /// </summary>
        public String BulkHostelDeSubscription(String[] RollNo, String[] DeSubDate, String[] Remarks)
        {
            ErrorMessage = String.Empty;

            int i;
            CmdCAP = new SqlCommand();

            // The parameters are created once with placeholder values and refilled in the loop.
            // ReturnAmount is never reassigned, so every row is sent with 0.
            AddParameter("@RollNo", SqlDbType.VarChar, 15, "");
            AddParameter("@Remarks", SqlDbType.VarChar, 200, "");
            AddParameter("@ReturnAmount", SqlDbType.Int, 0, 0);
            AddParameter("@deregdate", SqlDbType.SmallDateTime, 0, null);

            CmdCAP.CommandText = "uspDeRegisterFromHostel";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // With an empty RollNo array the loop does not run, and an empty transaction
                    // is committed.
                    for (i = 0; i < RollNo.Length; i++)
                    {
                        CmdCAP.Parameters["@rollno"].Value = RollNo[i];
                        CmdCAP.Parameters["@Remarks"].Value = Remarks[i];
                        CmdCAP.Parameters["@deregdate"].Value = DeSubDate[i];

                        CmdCAP.ExecuteNonQuery();
                    }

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

        /// <summary>
        /// Fetches the students de-registered between two dates through FillDataSet and returns
        /// whatever that helper left in DsCAP.
        /// </summary>
        public DataSet GetHostelDeRegisteredStudentsList(String FromDate, String ToDate)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);

            FillDataSet("uspGetHostelDeregisterdStudents");

            return DsCAP;
        }

        /// <summary>
        /// StudentIds travels as a single VarChar(8000) value, and one RoomNo and HostelId go with
        /// it. How the value is split, if it is, is up to uspUpdateRoomAllotment. The method
        /// returns ErrorMessage as SqlCommandExecution leaves it.
        /// </summary>
        public String UpdateRoomAllotment(String StudentIds, String RoomNo, Int32 HostelId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@StudentIds", SqlDbType.VarChar, 8000, StudentIds);
            AddParameter("@RoomNo", SqlDbType.VarChar, 50, RoomNo);
            AddParameter("@HostelId", SqlDbType.SmallInt, 0, HostelId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateRoomAllotment");

            return ErrorMessage;
        }


        public DataTable GetHostelOutings(Int32 CourseId, Int32 BranchId, Int32 SemesterId, Int32 SectionId, Char TransactionType, String RollNo)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@TransType", SqlDbType.Char, 1, TransactionType);
            if (RollNo != String.Empty)
            {
                AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
            }

            FillDataTable("uspGetHostelOutings");

            return dt;
        }

        /// <summary>
        /// Report overload of the same procedure. Filters are left out instead of sent as
        /// sentinels: a BranchId of 0 or less omits the branch, and 'A' for Gender omits the
        /// gender. SemesterId is omitted only when it is negative, so a semester of 0 is still
        /// sent.
        /// </summary>
        public DataTable GetHostelOutings(Int32 CourseId, Int32 BranchId, Int32 SemesterId, String FromDate, String ToDate, Char ReportType, Char Gender)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            AddParameter("@ReportType", SqlDbType.Char, 1, ReportType);
            // Report type 'C' sends no date range at all. Every other type sends both dates.
            if (ReportType != 'C')
            {
                // SmallDateTime keeps minute precision, so appending 11:59 PM to a bare date makes
                // the upper bound cover that whole last day. This assumes ToDate holds only a
                // date; a string that already has a time would not convert.
                ToDate = ToDate + " 11:59 PM";
                AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
                AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            }
            if (Gender != 'A')
            {
                AddParameter("@gender", SqlDbType.Char, 1, Gender);
            }

            FillDataTable("uspGetHostelOutings");

            return dt;
        }

        /// <summary>
        /// Per-student variant: it calls the same uspGetHostelOutings with only the roll number and
        /// the report type.
        /// </summary>
        public DataTable GetStudentOutings(String RollNo, Char ReportType)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@ReportType", SqlDbType.Char, 1, ReportType);

            FillDataTable("uspGetHostelOutings");

            return dt;
        }

        /// <summary>
        /// Gives each row a SerialNo that continues after the current highest one, then
        /// bulk-inserts the table into tblHostelOuting. For example, if the table's maximum is 41
        /// and three rows come in, they get 42, 43 and 44. On an empty table IsNull turns the null
        /// Max into 1, so the rows get 1, 2 and 3. The read and the insert run on one connection
        /// without a transaction.
        /// </summary>
        public String SaveHostelOutings(DataTable DtOutingsList)
        {
            ErrorMessage = String.Empty;

            CmdCAP = new SqlCommand();

            CmdCAP.CommandText = "Select IsNull(Max(SerialNo)+1,1) From tblHostelOuting";
            CmdCAP.CommandType = CommandType.Text;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    CmdCAP.Connection = ConCAP;

                    Int32 i = Convert.ToInt32(CmdCAP.ExecuteScalar());

                    foreach (DataRow dr in DtOutingsList.Rows)
                    {
                        // The incoming DataTable must already have a SerialNo column, or this
                        // assignment throws and is reported through ErrorMessage.
                        dr["SerialNo"] = i;
                        i++;
                    }

                    // AcceptChanges commits the SerialNo edits and removes any rows marked
                    // Deleted, so those rows are not copied.
                    DtOutingsList.AcceptChanges();

                    // No column mappings are set, so SqlBulkCopy matches columns by position. The
                    // DataTable's column order has to line up with tblHostelOuting.
                    SqlBulkCopy bc = new SqlBulkCopy(ConCAP);
                    bc.DestinationTableName = "tblHostelOuting";
                    bc.WriteToServer(DtOutingsList);
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                }
            }

            return ErrorMessage;
        }

        /// <summary>
        /// The integer SerialNo is joined into the statement text, which SqlCommandExecution then
        /// runs as plain text.
        /// </summary>
        public String DeleteHostelOuting(Int32 SerialNo)
        {
            CmdCAP = new SqlCommand();

            String Query = "Delete From tblHostelOuting Where SerialNo=" + SerialNo;

            SqlCommandExecution(CommandType.Text, Query);

            return ErrorMessage;
        }

        public String UpdateHostelOutingReturn(Int32 SerialNo, String ReturnDate)
        {
            CmdCAP = new SqlCommand();

            // ReturnDate is bound as a VarChar(30) and converted by SQL Server when it is assigned
            // to the column. SerialNo is joined into the text as in the delete.
            AddParameter("@ReturnDate", SqlDbType.VarChar, 30, ReturnDate);

            String Query = "Update tblHostelOuting Set ReturnDate=@ReturnDate Where SerialNo=" + SerialNo;

            SqlCommandExecution(CommandType.Text, Query);

            return ErrorMessage;
        }

        /// <summary>
        /// Reads the data set used for the hostel export through uspGetDataToHostelDataImport and
        /// returns DsCAP as FillDataSet leaves it.
        /// </summary>
        public DataSet GetDataToExportHostelStudents()
        {
            CmdCAP = new SqlCommand();

            FillDataSet("uspGetDataToHostelDataImport");

            return DsCAP;
        }

        /// <summary>
        /// In one transaction, bulk-copies the registrations, then optionally stages the receipts
        /// and runs uspimporthostelreceipts. Either all of it commits or the rollback undoes all of
        /// it. The procedure runs only after tblTempHostelReceipts has been filled in the same
        /// transaction, so it reads rows that are still uncommitted.
        /// </summary>
        public String ExportHostelData(DataTable DtRegistrations, DataTable DtReceipts, String UserSessionId, Int32 UserId)
        {
            ErrorMessage = String.Empty;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();

                    // tranCAP is passed to the bulk copy because SqlBulkCopy on a connection with
                    // an open local transaction must be enlisted in it. Without it, WriteToServer
                    // throws.
                    SqlBulkCopy bc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bc.DestinationTableName = "tblHostelRegistration";
                    bc.WriteToServer(DtRegistrations);

                    // When there are no receipts, only the registrations are written and
                    // committed, and the procedure is not run.
                    if (DtReceipts.Rows.Count > 0)
                    {
                        // The command is recreated here, after the connection and transaction
                        // exist, and the AddParameter calls below must follow it so that they
                        // attach to this command.
                        CmdCAP = new SqlCommand();
                        CmdCAP.Connection = ConCAP;
                        CmdCAP.Transaction = tranCAP;

                        AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
                        AddParameter("@sessionid", SqlDbType.VarChar, 100, UserSessionId);

                        CmdCAP.CommandText = "uspimporthostelreceipts";
                        CmdCAP.CommandType = CommandType.StoredProcedure;

                        // The same SqlBulkCopy is reused for a second table. Clearing the mappings
                        // leaves the receipts to be matched by column position against
                        // tblTempHostelReceipts.
                        bc.ColumnMappings.Clear();
                        bc.DestinationTableName = "tblTempHostelReceipts";
                        bc.WriteToServer(DtReceipts);

                        CmdCAP.ExecuteNonQuery();
                    }

                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // The same guard as in DeRegisterFromHostel: only a transaction still tied to
                    // a connection is rolled back.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }

            return ErrorMessage;
        }

        #region ACCOUNTS

        /// <summary>
        /// Returns the revenue head groups through FillDataTable in the shared dt.
        /// </summary>
        public DataTable GetRevenueHeadGroups()
        {
            CmdCAP = new SqlCommand();

            FillDataTable("uspGetRevenueHeadGroups");

            return dt;
        }

        /// <summary>
        /// Runs the caller's SQL text unchanged through SqlCommandExecution. Whatever statements
        /// the caller builds are exactly what executes.
        /// </summary>
        public String SaveRevenueHeadsGroup(String Query)
        {
            CmdCAP = new SqlCommand();

            SqlCommandExecution(CommandType.Text, Query);

            return ErrorMessage;
        }

        /// <summary>
        /// Mode, the head id and the other fields are handed straight to
        /// uspInsertUpdateRevenueType. RevHeadId and DisplayOrder are bound as TinyInt, so only
        /// values from 0 to 255 convert; anything else fails when the command runs.
        /// </summary>
        public String InsertUpdateRevenueHead(Char Mode, Int32 RevHeadId, String RevName, Char HeadType, String BankAccountNo, Int32 DisplayOrder)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@RevHeadId", SqlDbType.TinyInt, 0, RevHeadId);
            AddParameter("@RevenueName", SqlDbType.VarChar, 50, RevName);
            AddParameter("@HeadType", SqlDbType.Char, 1, HeadType);
            AddParameter("@accountno", SqlDbType.VarChar, 50, BankAccountNo);
            AddParameter("@displayorder", SqlDbType.TinyInt, 0, DisplayOrder);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateRevenueType");

            return ErrorMessage;
        }

        public DataTable GetRevenueAllHeads()
        {
            CmdCAP = new SqlCommand();

            FillDataTable("uspGetRevenueList");

            return dt;
        }

        public DataTable GetRevenueHeads()
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SearchType", SqlDbType.Char, 1, 'R');
            FillDataTable("uspGetRevenueList");

            return dt;
        }

        public DataTable GetRevenueHeads(Int32 SemesterId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            FillDataTable("uspGetRevenueList");

            return dt;
        }

        /// <summary>
        /// Deletes a revenue head through uspDeleteRevenueHead with the same TinyInt limit on the
        /// id.
        /// </summary>
        public String DeleteRevenueHead(Int32 RevHeadId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@RevHeadId", SqlDbType.TinyInt, 0, RevHeadId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteRevenueHead");

            return ErrorMessage;
        }

        /// <summary>
        /// Like SaveRevenueHeadsGroup, this executes caller-built SQL text as it is.
        /// </summary>
        public String MapRevenueHeads(String QueryString)
        {
            CmdCAP = new SqlCommand();

            SqlCommandExecution(CommandType.Text, QueryString);

            return ErrorMessage;
        }

        #region EXPENDITURE

        /// <summary>
        /// Adds or updates an expenditure head; Mode is passed through for the procedure to act on.
        /// </summary>
        public String InsertUpdateAccExpenditureHead(Char Mode, Int32 ExpHeadId, String ExpName)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@ExpHeadId", SqlDbType.TinyInt, 0, ExpHeadId);
            AddParameter("@ExpenditureName", SqlDbType.VarChar, 50, ExpName);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateAccExpenditureType");

            return ErrorMessage;
        }

        public DataTable GetAccExpenditureHeads()
        {
            CmdCAP = new SqlCommand();

            // The brackets only quote the procedure name; it is still looked up as
            // uspGetExpenditureList.
            FillDataTable("[uspGetExpenditureList]");

            return dt;
        }

        public String DeleteAccExpenditureHead(Int32 ExpHeadId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@ExpHeadId", SqlDbType.TinyInt, 0, ExpHeadId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteAccExpenditureHead");

            return ErrorMessage;
        }

        /// <summary>
        /// Returns the bank list in dt for the bank choices used by the receipt, expenditure and
        /// grant methods.
        /// </summary>
        public DataTable GetBanks()
        {
            CmdCAP = new SqlCommand();

            FillDataTable("uspGetBanks");

            return dt;
        }

        /// <summary>
        /// Records a receipt through SqlCommandExecution and reads the output parameters back from
        /// CmdCAP afterwards. This relies on that helper running this same command. Dates are sent
        /// as yyyy-MM-dd strings in VarChar(11), and RevenueId is sent as VarChar.
        /// </summary>
        public String InsertAccReceiptDetails(Int32 RevenueId, Int32 Amount, DateTime DOP, String PayMethod, Int32 BankId, String DDNo,
                                                String Branch, DateTime DDDate, String Narration, String ReceivedFrom, out Int32 SlNo, out String ReceiptNo)
        {
            SlNo = 0;
            ReceiptNo = "";

            CmdCAP = new SqlCommand();

            AddParameter("@SlNo", SqlDbType.Int, 4, 0);
            AddParameter("@RevenueId", SqlDbType.VarChar, 50, RevenueId);
            AddParameter("@Amount", SqlDbType.Int, 4, Amount);
            AddParameter("@DOP", SqlDbType.VarChar, 11, DOP.ToString("yyyy-MM-dd"));
            AddParameter("@PayMethod", SqlDbType.Char, 2, PayMethod);
            AddParameter("@BankId", SqlDbType.TinyInt, 0, BankId);
            AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
            AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate.ToString("yyyy-MM-dd"));
            AddParameter("@Narration", SqlDbType.VarChar, 200, Narration);
            AddParameter("@ReceivedFrom", SqlDbType.VarChar, 50, ReceivedFrom);
            AddParameter("@ReceiptNo", SqlDbType.VarChar, 10, "");

            // @SlNo goes in as 0 and comes back as the procedure's serial. @ReceiptNo is output
            // only, so its empty initial value is not sent.
            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@ReceiptNo"].Direction = ParameterDirection.Output;

            //No Receipt Number For Hall Ticket Fee & Exam Fee Revenue Ids
            if (RevenueId == 2 || RevenueId == 3)
            {
                // For revenue ids 2 and 3, IsCollegeReceipt is 0; every other id sends 1.
                AddParameter("@IsCollegeReceipt", SqlDbType.Bit, 0, 0);
            }
            else
            {
                AddParameter("@IsCollegeReceipt", SqlDbType.Bit, 0, 1);
            }

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateAccReceipts");

            SlNo = int.Parse(CmdCAP.Parameters["@SlNo"].Value.ToString());

            // A null receipt number, as the ids with IsCollegeReceipt 0 may produce, leaves
            // ReceiptNo as the empty string set at the top.
            if (CmdCAP.Parameters["@ReceiptNo"].Value != DBNull.Value)
            {
                ReceiptNo = CmdCAP.Parameters["@ReceiptNo"].Value.ToString();
            }

            return ErrorMessage;
        }

        public String InsertAccReceiptDetails(Int32 RevenueId, Int32 Amount, DateTime DOP, String PayMethod, Int32 BankId, String DDNo,
                                                String Branch, DateTime DDDate, String Narration, String ReceivedFrom, out Int32 SlNo,
                                                out String ReceiptNo, out String StudentName, out String StudentBranch, out String Semester, Int32 UserId,
                                                String StrRevenueId, String StrAmount, Int32 GroupId, Char ReceivedBy)
        {
            ErrorMessage = String.Empty;

            SlNo = 0;
            ReceiptNo = "";
            StudentName = "";
            StudentBranch = "";
            Semester = "";

            CmdCAP = new SqlCommand();

            AddParameter("@SlNo", SqlDbType.Int, 4, 0);
            AddParameter("@RevenueId", SqlDbType.VarChar, 50, RevenueId);
            AddParameter("@Amount", SqlDbType.Int, 4, Amount);
            AddParameter("@DOP", SqlDbType.VarChar, 11, DOP.ToString("yyyy-MM-dd"));
            AddParameter("@PayMethod", SqlDbType.Char, 2, PayMethod);
            AddParameter("@BankId", SqlDbType.TinyInt, 0, BankId);
            AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
            AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate.ToString("yyyy-MM-dd"));
            AddParameter("@Narration", SqlDbType.VarChar, 200, Narration);
            AddParameter("@ReceivedFrom", SqlDbType.VarChar, 50, ReceivedFrom);
            AddParameter("@ReceiptNo", SqlDbType.VarChar, 20, String.Empty);
            // These start as null because they are output-only; the procedure fills them.
            AddParameter("@StudentName", SqlDbType.VarChar, 50, null);
            AddParameter("@StudentBranch", SqlDbType.VarChar, 10, null);
            AddParameter("@Semester", SqlDbType.VarChar, 30, null);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);

            AddParameter("@IsDirectReceipt", SqlDbType.Bit, 0, true);

            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@ReceiptNo"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@StudentName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@StudentBranch"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@Semester"].Direction = ParameterDirection.Output;

            // Added after the direction changes above, which matters only because those lines look
            // parameters up by name.
            AddParameter("@IsCollegeReceipt", SqlDbType.Bit, 0, 1);
            AddParameter("@StrRevenueId", SqlDbType.VarChar, 100, StrRevenueId);
            AddParameter("@StrAmount", SqlDbType.VarChar, 200, StrAmount);
            if (GroupId > 0)
            {
                AddParameter("@groupid", SqlDbType.TinyInt, 0, GroupId);
            }
            AddParameter("@receivedby", SqlDbType.Char, 1, ReceivedBy);

            CmdCAP.CommandText = "uspInsertUpdateAccReceipts";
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

                    // If @SlNo comes back null, ToString gives an empty string and int.Parse
                    // throws. The catch then rolls back the receipt and returns the message.
                    SlNo = int.Parse(CmdCAP.Parameters["@SlNo"].Value.ToString());

                    // All outputs are read before Commit. On any failure the out values keep the
                    // empty defaults set at the top.
                    if (CmdCAP.Parameters["@ReceiptNo"].Value != DBNull.Value)
                    {
                        ReceiptNo = CmdCAP.Parameters["@ReceiptNo"].Value.ToString();
                    }
                    if (CmdCAP.Parameters["@StudentName"].Value != DBNull.Value)
                    {
                        StudentName = CmdCAP.Parameters["@StudentName"].Value.ToString();
                    }
                    if (CmdCAP.Parameters["@StudentBranch"].Value != DBNull.Value)
                    {
                        StudentBranch = CmdCAP.Parameters["@StudentBranch"].Value.ToString();
                    }
                    if (CmdCAP.Parameters["@Semester"].Value != DBNull.Value)
                    {
                        Semester = CmdCAP.Parameters["@Semester"].Value.ToString();
                    }

                    tranCAP.Commit();
                }
                catch (Exception ex1)
                {
                    ErrorMessage = ex1.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        public String InsertAccExpenditureDetails_Old(Int32 ExpenditureId, Int32 Amount, DateTime DOP, String PayMethod, String BankId, String DDNo,
                                                    String Branch, DateTime DDDate, String Narration, String PaidTo,out Int32 SlNo,Int32 UserId)
        {
            SlNo = 0;

            CmdCAP = new SqlCommand();

            AddParameter("@SlNo", SqlDbType.Int, 4, 0);
            AddParameter("@ExpenditureId", SqlDbType.VarChar, 50, ExpenditureId);
            AddParameter("@Amount", SqlDbType.Int, 4, Amount);
            AddParameter("@DOP", SqlDbType.VarChar, 11, DOP.ToString("yyyy-MM-dd"));
            AddParameter("@PayMethod", SqlDbType.Char, 2, PayMethod);
            AddParameter("@BankId", SqlDbType.VarChar, 50, BankId);
            AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
            AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate.ToString("yyyy-MM-dd"));
            AddParameter("@Narration", SqlDbType.VarChar, 200, Narration);
            AddParameter("@PaidTo", SqlDbType.VarChar, 50, PaidTo);
            AddParameter("@UserId", SqlDbType.Int, 0, UserId);

            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateAccExpenditures");

            SlNo = int.Parse(CmdCAP.Parameters["@SlNo"].Value.ToString());

            return ErrorMessage;
        }

        /// <summary>
        /// Current expenditure insert, run in its own transaction. DOP and DDDate are strings
        /// passed unchanged into VarChar(11), so the caller formats them. For cash ("CA"), the
        /// bank, draft number, branch and draft date are left out, and the procedure's defaults
        /// apply.
        /// </summary>
        public String InsertAccExpenditureDetails(Int32 ExpenditureId, Int32 Amount, String DOP, String PayMethod, String BankId, String DDNo,
                                                    String Branch, String DDDate, String Narration, String PaidTo, out Int32 SlNo,Int32 UserId,
                                                    out String VoucherNo)
        {
            ErrorMessage = String.Empty;
            SlNo = 0;
            VoucherNo = String.Empty;

            CmdCAP = new SqlCommand();

            AddParameter("@SlNo", SqlDbType.Int, 0, 0);
            AddParameter("@ExpenditureId", SqlDbType.VarChar, 50, ExpenditureId);
            AddParameter("@Amount", SqlDbType.Int,8, Amount);
            AddParameter("@DOP", SqlDbType.VarChar, 11, DOP);
            AddParameter("@PayMethod", SqlDbType.Char, 2, PayMethod);
            if (PayMethod != "CA")
            {
                AddParameter("@BankId", SqlDbType.VarChar, 50, BankId);
                AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
                AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
                AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate);
            }
            AddParameter("@Narration", SqlDbType.VarChar, 200, Narration);
            AddParameter("@PaidTo", SqlDbType.VarChar, 50, PaidTo);
            AddParameter("@UserId", SqlDbType.Int, 0, UserId);
            AddParameter("@voucherno", SqlDbType.VarChar, 20, String.Empty);

            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
            // @voucherno is InputOutput and starts empty; the procedure's value is read back after
            // execution.
            CmdCAP.Parameters["@voucherno"].Direction = ParameterDirection.InputOutput;

            CmdCAP.CommandType = CommandType.StoredProcedure;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // CommandText is set after the connection and transaction are attached; only
                    // its being set before ExecuteNonQuery matters.
                    CmdCAP.CommandText = "uspInsertUpdateAccExpenditures";
                    CmdCAP.ExecuteNonQuery();

                    // Unlike the older methods, both outputs are checked for null here. A null
                    // serial or voucher leaves 0 or the empty string rather than throwing.
                    if (CmdCAP.Parameters["@SlNo"].Value != DBNull.Value)
                    {
                        SlNo = int.Parse(CmdCAP.Parameters["@SlNo"].Value.ToString());
                    }
                    if (CmdCAP.Parameters["@voucherno"].Value != DBNull.Value)
                    {
                        VoucherNo = CmdCAP.Parameters["@voucherno"].Value.ToString();
                    }
                    
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }

                    ErrorMessage = ex.Message;
                }
            }


            return ErrorMessage;
        }
        #endregion

        #region EXAM CELL GRANTS

        public String InsertExamGrantsDetails(Int32 GrantAmount, DateTime GrantDate, String PayMethod, Int32 BankId, String DDNo,
                                                String Branch, DateTime DDDate, String Narration, String ReceivedFrom, out Int32 GrantId)
        {
            GrantId = 0;
            CmdCAP = new SqlCommand();

            AddParameter("@GrantId", SqlDbType.Int, 4, 0);
            AddParameter("@GrantAmount", SqlDbType.Int, 4, GrantAmount);
            AddParameter("@GrantDate", SqlDbType.VarChar, 11, GrantDate.ToString("yyyy-MM-dd"));
            AddParameter("@PayMethod", SqlDbType.Char, 2, PayMethod);
            AddParameter("@BankId", SqlDbType.TinyInt, 0, BankId);
            AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
            AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate.ToString("yyyy-MM-dd"));
            AddParameter("@Narration", SqlDbType.VarChar, 200, Narration);
            AddParameter("@ReceivedFrom", SqlDbType.Char, 1, ReceivedFrom);

            CmdCAP.Parameters["@GrantId"].Direction = ParameterDirection.InputOutput;

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateExamGrants");

            GrantId = int.Parse(CmdCAP.Parameters["@GrantId"].Value.ToString());

            return ErrorMessage;
        }

        public DataTable GetExamCellGrant(String FromDate, String ToDate, Char ReceivedFrom)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            if (ReceivedFrom != 'B')
            {
                AddParameter("@RecFrom", SqlDbType.Char, 1, ReceivedFrom);
            }
            FillDataTable("uspGetExamGrants");

            return dt;
        }

        /// <summary>
        /// Calls the same procedure with no parameters, leaving every filter to the procedure's
        /// defaults.
        /// </summary>
        public DataTable GetExamCellGrant()
        {
            CmdCAP = new SqlCommand();
 
            FillDataTable("uspGetExamGrants");

            return dt;
        }
        #endregion

        #endregion
    }
}
