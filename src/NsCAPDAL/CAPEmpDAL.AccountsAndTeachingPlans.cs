/*
 * Provides the accounts, bank and cash, teaching-plan, attendance-log and staff-report database
 * operations of CAPEmpDAL, mostly by calling stored procedures. Most methods replace the shared
 * CmdEmp with a fresh SqlCommand and add typed parameters through AddParameter. They then pass it
 * to SqlCommandExecution for writes, returning ErrorMessage, or to FillDataTable/FillDataSet for
 * reads, returning dtEmp or dsEmp. An optional filter is usually dropped by leaving its parameter
 * off when the id is zero or below, or when a string holds a marker value. A few methods open
 * their own connection from ConStrng and run several statements plus SqlBulkCopy in one
 * transaction, rolling back and storing the exception message on failure. The command, connection,
 * transaction and result fields are instance state that every call overwrites, so calls on one
 * instance must not overlap.
 */
using System;
using System.Data;
using System.Data.SqlClient;
namespace NsCAPDAL
{
    /// <summary>
    /// Serves User Interface with requested database operations pertaining to Employee attendance management.
    /// </summary>
    
    public partial class CAPEmpDAL
    {
        #region Exam Operations
        /// <summary>
        /// Clears the book-issue block for every student in a course, branch and batch (optionally
        /// one section), then sets it for the given student ids. Both steps run in one transaction,
        /// so the class is never left half reset. Returns an empty string on success or the
        /// exception message.
        /// </summary>
        public string BlockUnBlockBookIssue(int CourseId, int BranchId, int Batch, int SectionId, int[] ArrStudentId)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            // The subquery selects students through tblrollnumbers, so only students with a
            // roll-number row for this course, branch and batch are reset.
            string QueryStr = "update tblstudents set blockbookissue=0 where studentid in" +
                    "(select studentid from tblrollnumbers where cid=" + CourseId + " and branchid=" + BranchId + " and acadamicbatch=" + Batch;
            // A SectionId of zero or below adds no section filter, so the whole batch is reset.
            // For example, SectionId 3 appends " and sectionid=3" before the closing parenthesis.
            if (SectionId > 0)
                QueryStr += " and sectionid=" + SectionId;
            QueryStr += ")";
            CmdEmp.CommandType = CommandType.Text;
            CmdEmp.CommandText = QueryStr;
            using (ConEmp = new SqlConnection(ConStrng))
                try
                {
                    ConEmp.Open();
                    // The transaction must be attached to the command before any ExecuteNonQuery,
                    // because a command on a connection with an open local transaction has to be
                    // enlisted in it.
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp; ;
                    CmdEmp.ExecuteNonQuery();
                    // With an empty array only the reset runs, so every matching student ends up
                    // unblocked. A null array throws here and is handled by the catch, which rolls
                    // back the reset.
                    for (int i = 0; i < ArrStudentId.Length; i++)
                    {
                        if (ArrStudentId[0] > 0)
                        {
                            // The same command object is reused, so it keeps its connection and
                            // transaction and each update commits or rolls back together with the
                            // reset.
                            CmdEmp.CommandText = "update tblstudents set blockbookissue=1 where studentid=" + ArrStudentId[i];
                            CmdEmp.ExecuteNonQuery();
                        }
                    }
                    tranEmp.Commit();

                }
                catch (Exception Ex)
                {
                    // Rollback runs only while the transaction still has a connection. After
                    // Commit or an earlier rollback, Connection is null and a second Rollback
                    // would throw inside the catch.
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = Ex.Message;
                }
            return ErrorMessage;
        }
        #endregion
        #region Accounts Operations
        /// <summary>
        /// Records one account transaction through uspAccountTransaction and returns whatever
        /// ErrorMessage holds after execution.
        /// </summary>
        public string InsertAccountTransaction(char TransType, string TransName, string TransDate, int Amount, string Narration)
        {
            CmdEmp = new SqlCommand();
            this.AddParameter("@TransType", SqlDbType.Char, 1, TransType);
            // The date is sent as text of at most 11 characters rather than as a date type, so its
            // format must be one the database can read.
            this.AddParameter("@TransDate", SqlDbType.VarChar, 11, TransDate);
            this.AddParameter("@Amount", SqlDbType.Int, 0, Amount);
            this.AddParameter("@Narration", SqlDbType.VarChar, 100, Narration);
            this.AddParameter("@TransName", SqlDbType.VarChar, 50, TransName);

            this.SqlCommandExecution(CommandType.StoredProcedure, "uspAccountTransaction");


            return ErrorMessage;
        }
        public DataTable GetUnClearedBills(char BillType, int DepartmentId)
        {
            this.CmdEmp = new SqlCommand();

            this.AddParameter("@BillType", SqlDbType.Char, 1, BillType);
            // Without a positive department id the @DepartmentId parameter is left off entirely,
            // rather than being sent as zero.
            if (DepartmentId > 0)
                this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);

            this.FillDataTable("uspGetUnClearedBills");

            return dtEmp;
        }
        /// <summary>
        /// Marks one bill of the given type as cleared. BillId travels as SmallInt, so ids above
        /// 32767 cannot be passed.
        /// </summary>
        public string BillClearing(char BillType, int BillId)
        {
            this.CmdEmp = new SqlCommand();

            this.AddParameter("@BillType", SqlDbType.Char, 1, BillType);

            this.AddParameter("@BillId", SqlDbType.SmallInt, 0, BillId);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspBillClearing");

            return ErrorMessage;
        }
        /// <summary>
        /// Totals receipts for a month through uspGetAllReceipts. Fee type, course, branch and
        /// semester are each sent only when positive, and all of them are TinyInt, so values must
        /// fit 0 to 255.
        /// </summary>
        public double GetReceiptsAmount(char ReceiptType, int Month, int FeeTypeId, int CourseId, int BranchId, int SemesterId)
        {
            this.CmdEmp = new SqlCommand();
            
            this.AddParameter("@ReceiptType", SqlDbType.Char, 1, ReceiptType);
            this.AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            if (FeeTypeId > 0)
                this.AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            if (CourseId > 0)
                this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
                this.AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (SemesterId > 0)
                this.AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            // The output parameter is added with a null value and must be switched to Output
            // before execution. Otherwise the procedure's total would not be copied back into
            // Parameters.
            this.AddParameter("@TotalAmount", SqlDbType.Float, 0, null);
            this.CmdEmp.Parameters["@TotalAmount"].Direction = ParameterDirection.Output;
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspGetAllReceipts");
            // The value is read back through its string form. If the procedure returns SQL NULL,
            // ToString gives an empty string and double.Parse throws FormatException to the
            // caller.
            double TotalAmount = double.Parse(CmdEmp.Parameters["@TotalAmount"].Value.ToString());
            return TotalAmount;
        }
        public double GetReceiptsAmount(char ReceiptType, int Month, int CourseId, int BranchId, int SemesterId)
        {
            this.CmdEmp = new SqlCommand();
            
            this.AddParameter("@ReceiptType", SqlDbType.Char, 1, ReceiptType);
            this.AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            if (CourseId > 0)
                this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
                this.AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (SemesterId > 0)
                this.AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            this.AddParameter("@TotalAmount", SqlDbType.Float, 0, null);
            this.CmdEmp.Parameters["@TotalAmount"].Direction = ParameterDirection.Output;
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspGetAllReceipts");
            double TotalAmount = double.Parse(CmdEmp.Parameters["@TotalAmount"].Value.ToString());
            return TotalAmount;
        }
        /// <summary>
        /// This overload sends only receipt type and month, so the course, branch, semester and
        /// fee-type filters are all absent.
        /// </summary>
        public double GetReceiptsAmount(char ReceiptType, int Month)
        {
            this.CmdEmp = new SqlCommand();
           
            this.AddParameter("@ReceiptType", SqlDbType.Char, 1, ReceiptType);
            this.AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            this.AddParameter("@TotalAmount", SqlDbType.Float, 0, null);
            this.CmdEmp.Parameters["@TotalAmount"].Direction = ParameterDirection.Output;
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspGetAllReceipts");
            double TotalAmount = double.Parse(CmdEmp.Parameters["@TotalAmount"].Value.ToString());
            return TotalAmount;
        }
        /// <summary>
        /// Mirrors the two-argument receipt total but reads uspGetAllPayments. A NULL total raises
        /// FormatException in the same way.
        /// </summary>
        public double GetPaymentsAmount(char PaymentType, int Month)
        {
            this.CmdEmp = new SqlCommand();
            
            this.AddParameter("@PaymentType", SqlDbType.Char, 1, PaymentType);
            this.AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            this.AddParameter("@TotalAmount", SqlDbType.Float, 0, null);
            this.CmdEmp.Parameters["@TotalAmount"].Direction = ParameterDirection.Output;
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspGetAllPayments");
            double TotalAmount = double.Parse(CmdEmp.Parameters["@TotalAmount"].Value.ToString());
            return TotalAmount;
        }
        /// <summary>
        /// Reads income and expenditure figures for one month.
        /// </summary>
        public DataTable GetTotalIncomeExpenditure(int Month)
        {
            this.CmdEmp = new SqlCommand();
           
            this.AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            this.FillDataTable("uspGetTotalIncomeAndExpenditure");
            return this.dtEmp;
        }
        public DataTable GetBalanceSheet()
        {
            this.CmdEmp = new SqlCommand();
           
            this.FillDataTable("uspShowBalanceSheet");
            return this.dtEmp;
        }
        public string InsertUpdateBankAccount(string AccountNo, string AccHolderName, int BankId, string Branch, string City, int OpeningBalance, string OpeningDate, string OldAccNo)
        {
            this.CmdEmp = new SqlCommand();
          
            if (OldAccNo == string.Empty)
                this.AddParameter("@mode", SqlDbType.Char, 1, 'I');
            else
            {
                this.AddParameter("@mode", SqlDbType.Char, 1, 'U');
                this.AddParameter("@oldaccno", SqlDbType.VarChar, 50, OldAccNo);
            }
            this.AddParameter("@accno", SqlDbType.VarChar, 50, AccountNo);
            this.AddParameter("@accholdername", SqlDbType.VarChar, 100, AccHolderName);
            this.AddParameter("@bankid", SqlDbType.TinyInt, 0, BankId);
            this.AddParameter("@branch", SqlDbType.VarChar, 50, Branch);
            this.AddParameter("@city", SqlDbType.VarChar, 50, City);
            this.AddParameter("@opbalance", SqlDbType.Int, 0, OpeningBalance);
            // The opening date is passed as a string into a SmallDateTime parameter, so it must
            // parse as a date when the command executes.
            this.AddParameter("@openingdate", SqlDbType.SmallDateTime, 0, OpeningDate);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspsavebankaccount");

            return ErrorMessage;
        }
        /// <summary>
        /// Uses the same procedure as insert and update, with mode 'D' and only the account number.
        /// </summary>
        public string DeleteBankAccount(string AccountNo)
        {
            this.CmdEmp = new SqlCommand();
           
            this.AddParameter("@mode", SqlDbType.Char, 1, 'D');
            this.AddParameter("@accno", SqlDbType.VarChar, 50, AccountNo);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspsavebankaccount");

            return ErrorMessage;
        }
        public DataTable GetBankAccounts()
        {
            this.CmdEmp = new SqlCommand();
            
            this.FillDataTable("uspgetbankaccounts");

            return this.dtEmp;
        }
        /// <summary>
        /// SerialNo 0 means a new row (mode 'I'), and any other value updates that serial number
        /// (mode 'U'). The serial number is sent in both modes.
        /// </summary>
        public string InsertUpdateBankCashTransaction(int SerialNo, string AccountNo, char TransactionType, string TransactionDate, int Amount, string Narration, int UserId)
        {
            this.CmdEmp = new SqlCommand();
            
            char mode = (SerialNo == 0) ? 'I' : 'U';
            this.AddParameter("@mode", SqlDbType.Char, 1, mode);
            this.AddParameter("@serialno", SqlDbType.BigInt, 0, SerialNo);
            this.AddParameter("@accno", SqlDbType.VarChar, 50, AccountNo);
            this.AddParameter("@transtype", SqlDbType.Char, 1, TransactionType);
            this.AddParameter("@transdate", SqlDbType.SmallDateTime, 0, TransactionDate);
            this.AddParameter("@amount", SqlDbType.Int, 0, Amount);
            this.AddParameter("@narration", SqlDbType.VarChar, 200, Narration);
            this.AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);

            this.SqlCommandExecution(CommandType.StoredProcedure, "uspsvaebankcashtransaction");
            return ErrorMessage;
        }
        /// <summary>
        /// Deletes by serial number through the same procedure, using mode 'D'.
        /// </summary>
        public string DeleteBankCashTransaction(int SerialNo)
        {
            this.CmdEmp = new SqlCommand();
            
            this.AddParameter("@mode", SqlDbType.Char, 1, 'D');
            this.AddParameter("@serialno", SqlDbType.BigInt, 0, SerialNo);

            this.SqlCommandExecution(CommandType.StoredProcedure, "uspsvaebankcashtransaction");

            return ErrorMessage;
        }
        /// <summary>
        /// The account number "0" means no account filter, and an empty from or to date leaves that
        /// bound off. A null date is not equal to string.Empty, so it is still sent. The
        /// transaction type is sent in every case.
        /// </summary>
        public DataTable GetBankCashTransactions(char TransactionType, string AccountNo, string FromDate, string ToDate)
        {
            this.CmdEmp = new SqlCommand();
           
            if (AccountNo != "0")
                this.AddParameter("@accno", SqlDbType.VarChar, 50, AccountNo);
            if (FromDate != string.Empty)
                this.AddParameter("@fdate", SqlDbType.SmallDateTime, 0, FromDate);
            if (ToDate != string.Empty)
                this.AddParameter("@tdate", SqlDbType.SmallDateTime, 0, ToDate);
            this.AddParameter("@transtype", SqlDbType.Char, 1, TransactionType);
            this.FillDataTable("uspsearchcashtransactions");

            return this.dtEmp;
        }
        public DataTable GetCashOnHand()
        {
            this.CmdEmp = new SqlCommand();
          
            this.FillDataTable("uspgetcashonhand");

            return this.dtEmp;
        }

        /// <summary>
        /// Inserts one cash-on-hand row with a parameterised text command instead of a procedure.
        /// </summary>
        public string InsertCashOnHand(int Amount, string OnDate)
        {
            this.CmdEmp = new SqlCommand();
            this.AddParameter("@OnDate", SqlDbType.VarChar, 30, OnDate);
            this.AddParameter("@Amount", SqlDbType.Int, 0, Amount);
       
            // The VALUES list has no column list, so the two values go into the table's columns in
            // their declared order, date first and amount second.
            string QryStr = "insert into tblcashonhand values(@OnDate,@Amount)";

            this.SqlCommandExecution(CommandType.Text, QryStr);

            return ErrorMessage;
        }
        public DataTable GetReceivedCheques()
        {
            this.CmdEmp = new SqlCommand();
            
            this.FillDataTable("uspGetAccReceivedCheques");
            return this.dtEmp;
        }
        /// <summary>
        /// Runs the caller's SQL text exactly as given, with no parameters, and returns
        /// ErrorMessage.
        /// </summary>
        public string UpdateReceivedChequesDetails(string UpdateQuery)
        {
            this.CmdEmp = new SqlCommand();
         
            this.SqlCommandExecution(CommandType.Text, UpdateQuery);

            return ErrorMessage;
        }
        #endregion

        #region Teaching Plan Operations
        /// <summary>
        /// Saves a teaching plan whose probable dates, completed dates and remarks each arrive
        /// packed into one string. The lengths are 150, 150 and 2100 characters.
        /// </summary>
        public string SaveTeachingPlan(int EmployeeId, int SubjectId, string ProbableDates, string CompleteDates, string Descriptions)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@ProbableDates", SqlDbType.VarChar, 150, ProbableDates);
            AddParameter("@CompletedDates", SqlDbType.VarChar, 150, CompleteDates);
            AddParameter("@RemarksStr", SqlDbType.VarChar, 2100, Descriptions);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspSaveTeachingPlan");
            return ErrorMessage;
        }
        /// <summary>
        /// Saves a teaching plan from a table of rows. In one transaction it runs
        /// uspSaveTeachingPlan for the employee, subject and section and then bulk copies dtPlan
        /// into tblTeachingPlan. If either step fails, both are rolled back.
        /// </summary>
        public string SaveTeachingPlan(int EmployeeId, int SubjectId, int SectionId, DataTable dtPlan)
        {
            ErrorMessage = "";
            using (ConEmp = new SqlConnection(ConStrng))
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    // The command is created after the connection opens and is bound to this
                    // method's own connection and transaction, not to the helper methods.
                    this.CmdEmp = new SqlCommand();
                    AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
                    AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
                    AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);

                    this.CmdEmp.Connection = ConEmp;
                    this.CmdEmp.Transaction = tranEmp;
                    this.CmdEmp.CommandText = "uspSaveTeachingPlan";
                    this.CmdEmp.CommandType = CommandType.StoredProcedure;
                    this.CmdEmp.ExecuteNonQuery();

                    // The bulk copy receives the same transaction, so its rows are committed or
                    // rolled back together with the procedure call. With no column mappings,
                    // dtPlan's columns are matched to the table by position.
                    SqlBulkCopy Bcp = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                    Bcp.BatchSize = 10;
                    // The timeout is 5 seconds. A copy that runs longer throws, and the catch
                    // rolls back the procedure call as well.
                    Bcp.BulkCopyTimeout = 5;
                    Bcp.DestinationTableName = "tblTeachingPlan";
                    Bcp.WriteToServer(dtPlan);
                    tranEmp.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = Ex.Message;
                }
            return ErrorMessage;

        }
        /// <summary>
        /// Records the topics covered in one session: date, unit, number of periods as text, and
        /// topics up to 1000 characters. SectionId and SessionNo are TinyInt.
        /// </summary>
        public string SaveUnitTopic(int EmployeeId, int SubjectId, string SubjectDate, string UnitNo, string NoOfPeriods, string TopicsCovered, int SectionId, int SessionNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@CoveredDate", SqlDbType.VarChar, 11, SubjectDate);
            AddParameter("@Unit", SqlDbType.VarChar, 20, UnitNo);
            AddParameter("@NoOfPeriods", SqlDbType.VarChar, 20, NoOfPeriods);
            AddParameter("@Topics", SqlDbType.VarChar, 1000, TopicsCovered);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@sessionno", SqlDbType.TinyInt, 0, SessionNo);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspSaveUnitTopics");
            return ErrorMessage;
        }
        /// <summary>
        /// Removes covered topics by employee, subject and date only. Section and session are not
        /// sent.
        /// </summary>
        public string DeleteUnitTopic(int EmployeeId, int SubjectId, string SubjectDate)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@CoveredDate", SqlDbType.VarChar, 11, SubjectDate);

            this.SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteUnitTopic");
            return ErrorMessage;
        }
        public DataTable getTeachingPlan(int EmployeeId, int SubjectId, int SectionId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            this.FillDataTable("uspGetFacultyTeachingPlan");
            return dtEmp;
        }
        public DataTable getUnitsCovered(int EmployeeId, int SubjectId, int SectionId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            this.FillDataTable("uspGetFacultyTeachingUnits");
            return dtEmp;
        }
        /// <summary>
        /// Each GetUnitsCoveredForRemarksEntry overload calls uspGetFacultyTeachingUnits with a
        /// different parameter set. This one adds only the remarks-entry bit, set to true.
        /// </summary>
        public DataTable GetUnitsCoveredForRemarksEntry(int EmployeeId, int SubjectId, int SectionId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@IsForRamarksEntry", SqlDbType.Bit, 0, true);
            this.FillDataTable("uspGetFacultyTeachingUnits");
            return dtEmp;
        }
        /// <summary>
        /// This overload sends the entry date, up to 10 characters, without the remarks-entry bit.
        /// </summary>
        public DataTable GetUnitsCoveredForRemarksEntry(int EmployeeId, int SubjectId, int SectionId, string EntryDate)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@EntryDate", SqlDbType.VarChar, 10, EntryDate);
            this.FillDataTable("uspGetFacultyTeachingUnits");
            return dtEmp;
        }
        /// <summary>
        /// This overload sends the entry date together with the check-in-attendance bit and the
        /// session number.
        /// </summary>
        public DataTable GetUnitsCoveredForRemarksEntry(int EmployeeId, int SubjectId, int SectionId, string EntryDate,bool CheckinAttendance, int SessionNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@EntryDate", SqlDbType.VarChar, 10, EntryDate);
            AddParameter("@ischeckinattendance", SqlDbType.Bit, 0, CheckinAttendance);
            AddParameter("@sessionno", SqlDbType.TinyInt, 0, SessionNo);
            this.FillDataTable("uspGetFacultyTeachingUnits");
            return dtEmp;
        }
        /// <summary>
        /// Executes caller-built SQL text as-is and returns ErrorMessage.
        /// </summary>
        public string UpdateUnitsCoveredRemarks(string StrQry)
        {
            CmdEmp = new SqlCommand();
            this.SqlCommandExecution(CommandType.Text, StrQry);
            return this.ErrorMessage;
        }
        /// <summary>
        /// Reads topics covered on one day. The date is passed as text of up to 10 characters.
        /// </summary>
        public DataTable getUnitsCovered(string Date)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SearchDate", SqlDbType.VarChar, 10, Date);
            this.FillDataTable("uspGetFacultyTopicsCoveredOnDay");
            return dtEmp;
        }
        /// <summary>
        /// This is one of the few readers that catches exceptions itself. On failure it returns
        /// null and puts the message in Error, so callers must check for null before using the
        /// table.
        /// </summary>
        public DataTable GetEmployeeSubjects(int EmployeeId, out string Error)
        {
            Error = "";
            try
            {
                CmdEmp = new SqlCommand();
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
                this.FillDataTable("uspGetFacultySubjects");
                return dtEmp;
            }
            catch (Exception Ex)
            {
                Error = Ex.Message;
                return null;
            }
        }
        public DataTable GetSubjectsAndFaculties(int CourseId, int BranchId, int SemesterId, int SectionId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            // The SectionId argument is sent under the name @Section.
            AddParameter("@Section", SqlDbType.TinyInt, 0, SectionId);
            this.FillDataTable("uspGetSubjectsAndFaculties");
            return dtEmp;
        }
        public DataTable GetFacultyTeachingSubjects(int EmployeeId)
        {
            this.CmdEmp = new SqlCommand();
            this.AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            this.FillDataTable("uspGetFacultyTeachingSubjects");
            return this.dtEmp;
        }
        #endregion

        #region Attendance Download Operations
        /// <summary>
        /// Reads LastDownLoad from tblDownloadDate with ExecuteScalar. On any error the message
        /// goes to ErrMsg and the default DateTime (year 1) is returned.
        /// </summary>
        public DateTime GetLastDownloadDate(out string ErrMsg)
        {
            ErrMsg = "";
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;
            CmdEmp.CommandText = "Select LastDownLoad From tblDownloadDate";
            DateTime Dt = new DateTime();
            using (ConEmp = new SqlConnection(ConStrng))
                try
                {
                    ConEmp.Open();
                    CmdEmp.Connection = ConEmp;
                    // ExecuteScalar returns the first column of the first row, so with several
                    // rows only one is read. With no rows it returns null.
                    object Output = CmdEmp.ExecuteScalar();
                    // Convert.ToDateTime turns null into DateTime.MinValue, so an empty table
                    // gives year 1 with no error. A NULL column value arrives as DBNull, throws,
                    // and ends in the catch.
                    Dt = Convert.ToDateTime(Output);
                }
                catch (Exception Ex)
                {
                    ErrMsg = Ex.Message;
                }

            return Dt;
        }
        /// <summary>
        /// Sets LastDownLoad to MaxDate and appends the downloaded log rows to Checkinout in one
        /// transaction, so the stored date never moves without the rows being added.
        /// </summary>
        public string DownloadAttendanceRecords(string MaxDate, DataTable dtLog)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;
            // The UPDATE has no WHERE clause, so it sets every row of tblDownloadDate.
            CmdEmp.CommandText = "Update tblDownloadDate Set LastDownLoad=@MaxDate";
            // A null MaxDate is sent as DBNull, which stores NULL, and GetLastDownloadDate then
            // fails to convert it.
            CmdEmp.Parameters.AddWithValue("@MaxDate", (object)MaxDate ?? DBNull.Value);
            using (ConEmp = new SqlConnection(ConStrng))
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.ExecuteNonQuery();
                    // The copy runs in batches of 100 rows with a 30-second timeout, inside the
                    // same transaction, so a timeout also undoes the date update.
                    SqlBulkCopy Bcp = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                    Bcp.BatchSize = 100;
                    Bcp.BulkCopyTimeout = 30;
                    Bcp.DestinationTableName = "Checkinout";
                    Bcp.WriteToServer(dtLog);
                    tranEmp.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = Ex.Message;
                }

            return ErrorMessage;
        }
        /// <summary>
        /// Like the two-argument overload, but before copying it deletes existing Checkinout rows
        /// according to LastDownLoadDate. The delete, the date update and the copy all commit or
        /// roll back together.
        /// </summary>
        public string DownloadAttendanceRecords(string MaxDate, DataTable dtLog, DateTime LastDownLoadDate)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;
            CmdEmp.CommandText = "Update tblDownloadDate Set LastDownLoad=@MaxDate";
            CmdEmp.Parameters.AddWithValue("@MaxDate", (object)MaxDate ?? DBNull.Value);
            using (ConEmp = new SqlConnection(ConStrng))
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.ExecuteNonQuery();
                    //Delete the records after lastdownload date..
                    if (LastDownLoadDate.Year > 2000)
                    {
                        // MaxDate is parsed with the current culture. A string that does not parse
                        // throws here and rolls back the date update.
                        DateTime MaxDownLoadTime = Convert.ToDateTime(MaxDate);
                        // MaxDate's day is compared with the day of UtcNow plus 330 minutes. If
                        // they match, every row on the calendar day of LastDownLoadDate is
                        // deleted. Otherwise only rows later than LastDownLoadDate's exact time
                        // are deleted. For example, if the last download was at 09:15 on day D,
                        // the first branch also removes D's rows before 09:15, while the second
                        // removes only rows after 09:15. The '/' and MMM in these format strings
                        // follow the thread culture, so the SQL literals depend on it.
                        if (MaxDownLoadTime.ToString("dd/MM/yyyy") == DateTime.UtcNow.AddMinutes(330).ToString("dd/MM/yyyy"))
                            CmdEmp.CommandText = "delete from Checkinout where convert(varchar(10),checktime,103)='" + LastDownLoadDate.ToString("dd/MM/yyyy") + "'";
                        else
                            CmdEmp.CommandText = "delete from Checkinout where checktime>convert(smalldatetime,'" + LastDownLoadDate.ToString("dd/MMM/yyyy hh:mm:ss tt") + "')";
                    }
                    else
                        CmdEmp.CommandText = "delete from Checkinout";
                    // The delete runs before the copy in the same transaction. If the copy fails,
                    // the rollback restores the deleted rows.
                    CmdEmp.ExecuteNonQuery();
                    //Copy the Downloaded Logs
                    SqlBulkCopy Bcp = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                    Bcp.BatchSize = 100;
                    Bcp.BulkCopyTimeout = 30;
                    Bcp.DestinationTableName = "Checkinout";
                    Bcp.WriteToServer(dtLog);
                    tranEmp.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = Ex.Message;
                }

            return ErrorMessage;
        }
        #endregion
        #region Staff Reports
        /// <summary>
        /// Fills a DataSet from uspGetStaffReport. Employee and department filters are sent only
        /// when positive, and both dates are always sent as text of up to 11 characters.
        /// </summary>
        public DataSet GetStaffReport(int EmployeeId, int DepartmentId, string FromDate, string ToDate, out string ErrorMsg)
        {
            ErrorMsg = "";
            CmdEmp = new SqlCommand();
            if (EmployeeId > 0)
                this.AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            if (DepartmentId > 0)
                this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            this.FillDataSet("uspGetStaffReport");
            // ErrorMsg is copied from ErrorMessage after the fill, so it reflects this call only
            // if FillDataSet sets ErrorMessage.
            ErrorMsg = this.ErrorMessage;
            return dsEmp;
        }
        /// <summary>
        /// Uses the same optional employee and department filters as the staff report. The leave
        /// type is sent only when positive, so zero returns every leave type.
        /// </summary>
        public DataTable GetStaffLeaveRegister(int EmployeeId, int DepartmentId, string FromDate, string ToDate, int Leavetype)
        {
            CmdEmp = new SqlCommand();
            if (EmployeeId > 0)
                this.AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            if (DepartmentId > 0)
                this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            if(Leavetype>0)
            this.AddParameter("@leavetypeid", SqlDbType.SmallInt, 0, Leavetype);

            
            this.FillDataTable("uspGetEmployeeLeaveRegister");
            return dtEmp;
        }
        /// <summary>
        /// Uses the same filtering as the leave register, but has no leave-type parameter.
        /// </summary>
        public DataTable GetStaffPermissionsRegister(int EmployeeId, int DepartmentId, string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();
            if (EmployeeId > 0)
                this.AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            if (DepartmentId > 0)
                this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            this.FillDataTable("uspGetEmployeePermissionRegister");
            return dtEmp;
        }
        #endregion
    }
}
