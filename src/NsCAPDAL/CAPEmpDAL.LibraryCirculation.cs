/*
 * Wraps the library's stored procedures for journal receipts, book issue, return, renewal and
 * loss, catalogue searches, purchase orders and goods receipts. Most methods follow one pattern:
 * they replace the shared CmdEmp with a new SqlCommand, attach parameters through AddParameter,
 * and pass the procedure name to SqlCommandExecution, FillDataTable or FillDataSet. They then
 * return ErrorMessage, dtEmp or dsEmp, which are shared members rather than locals. Optional
 * inputs are left off the command entirely when the caller passes a sentinel such as "-", "", ' '
 * or a non-positive id. The bulk return, bulk renewal and receipt methods instead open their own
 * connection and run every row inside one SqlTransaction, so the rows commit or roll back
 * together.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPEmpDAL
    {
        #region "Library Transaction"

        /// <summary>
        /// Records a received journal issue. Numeric ids go out as TinyInt or SmallInt, so
        /// DepartmentId, NoOfCopies and Periodicity must lie in 0–255, and SlNo, Publisher,
        /// Supplier and JournalId in -32768–32767. Cost is narrowed to a single-precision Real.
        /// Dates travel as text of up to 11 characters, leaving their parsing to the procedure.
        /// </summary>
        public string InsertJournal(int SlNo, int DepartmentId, string EntrType, char Coverage, int NoOfCopies, int Publisher,
         int Supplier, int Periodicity, string JournalDate, string Volume, string SerialNo, string ReceivedBy, int JournalId,
         string ReceivedDate, double Cost, string Accessories, int NoOfAccessories, int SubscriptionRefNo,string Currency)
        {
            // A new command is needed on every call: AddParameter builds on CmdEmp, so reusing the
            // previous command would carry its parameters into this procedure.
            CmdEmp = new SqlCommand();

            AddParameter("@SlNo", SqlDbType.SmallInt, 0, SlNo);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@EntryType", SqlDbType.Char, 2, EntrType);
            AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);
            AddParameter("@NoOfCopies", SqlDbType.TinyInt, 0, NoOfCopies);
            AddParameter("@Publisher", SqlDbType.SmallInt, 0, Publisher);
            AddParameter("@Supplier", SqlDbType.SmallInt, 0, Supplier);
            AddParameter("@Periodicity", SqlDbType.TinyInt, 0, Periodicity);
            AddParameter("@JournalDate", SqlDbType.VarChar, 11, JournalDate);
            AddParameter("@Volume", SqlDbType.VarChar, 10, Volume);
            AddParameter("@SerialNo", SqlDbType.VarChar, 10, SerialNo);
            AddParameter("@ReceivedBy", SqlDbType.VarChar, 50, ReceivedBy);
            AddParameter("@JournalId", SqlDbType.SmallInt, 0, JournalId);
            AddParameter("@ReceivedDate", SqlDbType.VarChar, 11, ReceivedDate);
            AddParameter("@Cost", SqlDbType.Real, 0, Cost);
            // Accessories of "-" means none, and both accessory parameters are then left off
            // together. For example, ("-", 3) sends no count even though 3 was given.
            if (Accessories != "-")
            {
                AddParameter("@Accessories", SqlDbType.Char, 2, Accessories);
                AddParameter("@NoOfAccessories", SqlDbType.TinyInt, 0, NoOfAccessories);
            }
            AddParameter("@SubRefNo", SqlDbType.Int, 0, SubscriptionRefNo);
            AddParameter("@Currency", SqlDbType.VarChar, 5, Currency);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertJournal");

            return ErrorMessage;
        }
        
        public string UpdateJournal(int SlNo, string Volume, string SerialNumber, string JournalDate, string ReceivedDate, 
            string Accessories, int NoOfAccessories)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@mode", SqlDbType.Char, 1, 'U');
            AddParameter("@SlNo", SqlDbType.Int, 0, SlNo);
            AddParameter("@Volume", SqlDbType.VarChar, 10, Volume);
            AddParameter("@SerialNo", SqlDbType.VarChar, 10, SerialNumber);
            AddParameter("@JournalDate", SqlDbType.VarChar, 11, JournalDate);
            if (ReceivedDate != "")
                AddParameter("@InsertedDate", SqlDbType.VarChar, 11, ReceivedDate);
            if (Accessories != "-")
                AddParameter("@Accessories", SqlDbType.VarChar, 2, Accessories);
            if (NoOfAccessories > 0)
                AddParameter("@NoOfAcc", SqlDbType.SmallInt, 0, NoOfAccessories);

            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateJournal");

            return ErrorMessage;
        }

        /// <summary>
        /// Deletion reuses uspUpdateJournal with mode 'D' and only the row number, so the same
        /// procedure handles both edits and removal.
        /// </summary>
        public string DeleteJournal(int SlNo)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SlNo", SqlDbType.Int, 0, SlNo);

            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateJournal");

            return ErrorMessage;
        }

        /// <summary>
        /// Looks up journal titles matching SearchWord (up to 100 characters) and returns the table
        /// FillDataTable leaves in dtEmp.
        /// </summary>
        public DataTable GetJournalTitles(string SearchWord)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@SearchWord",SqlDbType.VarChar, 100, SearchWord);

            FillDataTable("uspGetJournalTitles");

            return dtEmp;
        }

        /// <summary>
        /// Filters titles by department, entry type and periodicity; Coverage '-' leaves the
        /// coverage filter off. The two-argument overload below calls the same procedure without
        /// entry type or coverage.
        /// </summary>
        public DataTable SearchJournalTitles(int DepartmentId, string EntryType, int Periodicity, char Coverage)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@EntryType", SqlDbType.Char, 2, EntryType);
            AddParameter("@Periodicity", SqlDbType.TinyInt, 0, Periodicity);
            if (Coverage != '-')
                AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);

            FillDataTable("uspSearchJournalTitles");

            return dtEmp;
        }

        public DataTable SearchJournalTitles(int DepartmentId, int Periodicity)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@Periodicity", SqlDbType.TinyInt, 0, Periodicity);
            FillDataTable("uspSearchJournalTitles");

            return dtEmp;
        }

        /// <summary>
        /// Fetches a student's issues by roll number as a DataSet, so the procedure may return
        /// several result sets.
        /// </summary>
        public DataSet GetStudentBookIssues(string RollNo)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);

            FillDataSet("uspGetStudentBookIssues");

            return dsEmp;
        }

        /// <summary>
        /// Issues books. A positive StudentId is sent and EmployeeId is then ignored; only when
        /// StudentId is zero or less is a positive EmployeeId sent, and if both are non-positive
        /// neither is sent. Category ' ' and empty dates are omitted. AccNos and DueDate each
        /// travel as one string of up to 100 and 200 characters, with their layout agreed with the
        /// procedure.
        /// </summary>
        public string BookIssue(string AccNos, int StudentId, int EmployeeId, char Category, string IssueDate,
            string DueDate, int IssuedBy,string IssueTypes)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@AccNos", SqlDbType.VarChar,100, AccNos);
            if (StudentId > 0)
                AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            else if (EmployeeId > 0)
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            if (Category != ' ')
                AddParameter("@Category", SqlDbType.Char, 1, Category);
            if (IssueDate != "")
                AddParameter("@DOI", SqlDbType.VarChar, 11, IssueDate);
            if (DueDate != "")
                AddParameter("@StrDueDate", SqlDbType.VarChar, 200, DueDate);
            AddParameter("@IssuedBy", SqlDbType.SmallInt, 0, IssuedBy);
            AddParameter("@issuetypes", SqlDbType.VarChar, 50, IssueTypes);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertBookIssue");

            return ErrorMessage;
        }

        /// <summary>
        /// Staff counterpart of GetStudentBookIssues, keyed by employee code instead of roll
        /// number.
        /// </summary>
        public DataSet GetStaffBookIssues(string EmployeeCode)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@EmployeeCode", SqlDbType.VarChar, 15, EmployeeCode);

            FillDataSet("uspGetStaffBookIssues");

            return dsEmp;
        }

        /// <summary>
        /// This method is used to get details of the book accession no passed and the issuing person
        /// </summary>
        /// <param name="AccNo">Accession Number</param>
        public DataTable GetIssueBookDetails(string AccNo, int IssueId, char StudentCategory)
        {
            // The lookups on uspGetIssueBookDetails differ only in which parameters they set. This
            // one adds the issue id and student type, the next drops the type, and later ones send
            // only the accession number or add @forcrosscheck.
            CmdEmp = new SqlCommand();

            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            AddParameter("@IssueId", SqlDbType.Int, 0, IssueId);
            AddParameter("@StudentType", SqlDbType.Char, 1, StudentCategory);

            FillDataTable("uspGetIssueBookDetails");

            return dtEmp;
        }

        public DataTable GetIssueBookDetails(string AccNo, int IssueId)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            AddParameter("@IssueId", SqlDbType.Int, 0, IssueId);

            FillDataTable("uspGetIssueBookDetails");

            return dtEmp;
        }

        public DataSet GetIssueBookDetails(string AccNo, out string ErrMsg)
        {
            // Cleared first so ErrMsg reports only this call: a message left by an earlier call is
            // not passed back unless FillDataSet sets one again.
            ErrorMessage = "";
            CmdEmp = new SqlCommand();

            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);

            FillDataSet("uspGetIssueBookDetails");

            ErrMsg = ErrorMessage;
            return dsEmp;
        }

        public DataTable GetIssueBookDetails(string AccNo)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);

            FillDataSet("uspGetIssueBookDetails");

            // The procedure can return more than one result set; this overload hands back the
            // second (index 1) when there is one.
            if (dsEmp.Tables.Count > 1)
                dtEmp = dsEmp.Tables[1];

            return dtEmp;
        }

        public DataSet BookCrossCheck(string AccNo)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            AddParameter("@forcrosscheck", SqlDbType.Bit, 0, true);

            FillDataSet("uspGetIssueBookDetails");

            return dsEmp;
        }

        /// <summary>
        /// Lists books for a string of accession numbers (up to 100 characters); an empty
        /// ReturnDate is not sent.
        /// </summary>
        public DataTable GetIssueBooks(string StrAccNo,string ReturnDate)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@StrAccNo", SqlDbType.VarChar, 100, StrAccNo);
            if (ReturnDate != "")
                AddParameter("@ReturnDate", SqlDbType.VarChar, 11, ReturnDate);

            FillDataTable("uspGetIssueBooks");

            return dtEmp;
        }

        public string GetLibraryFine(int StudentId, int IssueId, string ReturnDate, out double FineAmount, out int FineDays)
        {
            // Both outputs are zeroed first, so they hold 0 whenever the call fails or the
            // procedure returns NULL.
            FineAmount = 0;
            FineDays = 0;
            CmdEmp = new SqlCommand();

            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@IssueId", SqlDbType.Int, 0, IssueId);
            // ReturnDate is text but declared SmallDateTime, so it must be a string SqlClient can
            // convert to a date.
            AddParameter("@ReturnDate", SqlDbType.SmallDateTime, 0, ReturnDate);
            AddParameter("@FineAmount", SqlDbType.Real, 0, 0);
            AddParameter("@FineDays", SqlDbType.SmallInt, 0, 0);

            // The Output direction is set after adding, so the zero values above are only
            // placeholders that the procedure overwrites.
            CmdEmp.Parameters["@FineAmount"].Direction = ParameterDirection.Output;
            CmdEmp.Parameters["@FineDays"].Direction = ParameterDirection.Output;

            SqlCommandExecution(CommandType.StoredProcedure, "uspGetLibraryFine");

            // Outputs are read only when no error message was recorded. A DBNull output keeps its
            // zero; for example, a NULL days value returns FineDays = 0 alongside an empty
            // message.
            if (ErrorMessage == "")
            {
                if (CmdEmp.Parameters["@FineAmount"].Value != DBNull.Value)
                    FineAmount = Convert.ToDouble(CmdEmp.Parameters["@FineAmount"].Value);
                if (CmdEmp.Parameters["@FineDays"].Value != DBNull.Value)
                    FineDays = Convert.ToInt16(CmdEmp.Parameters["@FineDays"].Value);
            }
            return ErrorMessage;
        }

        public string BookReturn(int Id, string AccNo, int FineAmount, int PaidAmount, string IssueDate, int IssueId, bool ForStudent,
          string ReturnDate,int UserId)
        {
            CmdEmp = new SqlCommand();
            if (ForStudent)
                AddParameter("@StudentId", SqlDbType.Int, 0, Id);
            else
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, Id);
            
            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            AddParameter("@FineAmount", SqlDbType.SmallInt, 0, FineAmount);
            AddParameter("@PaidAmount", SqlDbType.SmallInt, 0, PaidAmount);
            AddParameter("@IssueDate", SqlDbType.VarChar, 11, IssueDate);
            AddParameter("@IssueId", SqlDbType.Int, 0, IssueId);
            if (ReturnDate != "")
                AddParameter("@DOR", SqlDbType.VarChar, 11, ReturnDate);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertBookReturn");

            return ErrorMessage;
        }

        /// <summary>
        /// Returns many books in one transaction. The arrays are parallel: index i of AccNo,
        /// FineAmount, PaidAmount, IssueDate, IssueId, IssueTo and ArrId together describe one
        /// book. The loop is driven by AccNo.Length, so any shorter array raises an exception that
        /// rolls the whole batch back. An empty AccNo commits an empty transaction and returns "".
        /// </summary>
        public string SaveBulkBookReturn(string[] AccNo, string[] FineAmount, string[] PaidAmount, string[] IssueDate,
           int[] IssueId, string[] IssueTo, int[] ArrId, string ReturnDate, int UserId)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();

            // Parameters are declared once with placeholder values; the loop only swaps values, so
            // the same command runs once per book.
            AddParameter("@AccNo", SqlDbType.VarChar, 10, "");
            AddParameter("@FineAmount", SqlDbType.Real, 0, 0);
            AddParameter("@PaidAmount", SqlDbType.Real, 0, 0);
            AddParameter("@IssueDate", SqlDbType.VarChar, 11, "");
            AddParameter("@IssueId", SqlDbType.Int, 0, 0);
            AddParameter("@StudentId", SqlDbType.Int, 0, 0);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, 0);

            if (ReturnDate != "")
                AddParameter("@DOR", SqlDbType.VarChar, 11, ReturnDate);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            CmdEmp.CommandText = "uspSaveBulkBookReturn";
            CmdEmp.CommandType = CommandType.StoredProcedure;
            // The connection is opened here, rather than through SqlCommandExecution, so that
            // every row shares one transaction.
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    for (int i = 0; i < AccNo.Length; i++)
                    {
                        CmdEmp.Parameters["@AccNo"].Value = AccNo[i];
                        CmdEmp.Parameters["@FineAmount"].Value = FineAmount[i];
                        CmdEmp.Parameters["@PaidAmount"].Value = PaidAmount[i];
                        // Non-empty dates go through General.DateConversion, and the result is
                        // written back into the caller's IssueDate array, so the caller sees the
                        // converted values after the call.
                        if (IssueDate[i] != "")
                            IssueDate[i] = General.DateConversion(IssueDate[i]);
                        CmdEmp.Parameters["@IssueDate"].Value = IssueDate[i];
                        CmdEmp.Parameters["@IssueId"].Value = IssueId[i];
                        // Both ids are reset on each pass so an id from the previous book cannot
                        // stay set. IssueTo "S" then fills the student id and any other value
                        // fills the employee id; for example, IssueTo {"S","E"} with ArrId {12,7}
                        // sends StudentId 12, then EmployeeId 7.
                        CmdEmp.Parameters["@StudentId"].Value = 0;
                        CmdEmp.Parameters["@EmployeeId"].Value = 0;

                        if (IssueTo[i] == "S")
                            CmdEmp.Parameters["@StudentId"].Value = ArrId[i];
                        else
                            CmdEmp.Parameters["@EmployeeId"].Value = ArrId[i];

                        CmdEmp.ExecuteNonQuery();
                    }

                    // Commits only after every row has run; one failed row means none are saved.
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    // Rollback runs only on a live transaction. If Open failed, tranEmp may be
                    // null or a transaction an earlier call already finished, whose Connection is
                    // null after commit or rollback.
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();

                    // The exception becomes the returned message, so callers check for a non-empty
                    // string rather than catching.
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Renews a single issue, recording FineAmount as a SmallInt.
        /// </summary>
        public string BookRenewal(int IssueId, int FineAmount)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@IssueId", SqlDbType.Int, 0, IssueId);
            AddParameter("@FineAmount", SqlDbType.SmallInt, 0, FineAmount);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertBookRenewal");

            return ErrorMessage;
        }

        /// <summary>
        /// Bulk renewal in one transaction, following the same pattern as SaveBulkBookReturn.
        /// ArrIssueId sets the count, and ArrFine, ArrStudentId and ArrFinePaid must have at least
        /// as many entries. Fine strings are assigned to Real parameters, so they must hold numeric
        /// text. Any failure rolls back every renewal and returns its message.
        /// </summary>
        public string SaveBulkBookRenewal(int[] ArrIssueId, string[] ArrFine, int[] ArrStudentId, string RenewalDate, 
            string[] ArrFinePaid, int UserId)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();

            AddParameter("@FineAmount", SqlDbType.Real, 0, 0);
            AddParameter("@IssueId", SqlDbType.Int, 0, 0);
            AddParameter("@StudentId", SqlDbType.Int, 0, 0);
            AddParameter("@FinePaid", SqlDbType.Real, 0, 0);
            
            // RenewalDate and the user id are set once and apply to every row in the batch.
            if (RenewalDate != "")
                AddParameter("@RenewalDate", SqlDbType.VarChar, 11, RenewalDate);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            CmdEmp.CommandText = "uspInsertBulkBookRenewal";
            CmdEmp.CommandType = CommandType.StoredProcedure;
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    for (int i = 0; i < ArrIssueId.Length; i++)
                    {
                        CmdEmp.Parameters["@FineAmount"].Value = ArrFine[i];
                        CmdEmp.Parameters["@IssueId"].Value = ArrIssueId[i];
                        CmdEmp.Parameters["@StudentId"].Value = ArrStudentId[i];
                        CmdEmp.Parameters["@FinePaid"].Value = ArrFinePaid[i];

                        CmdEmp.ExecuteNonQuery();
                    }

                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();

                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Records a lost book with its fine, replacement charge and amount paid, all as SmallInt.
        /// ForStudent chooses the student or employee id parameter, as in BookReturn.
        /// </summary>
        public string InsertLostBook(int Id, int IssueId, string AccNo, bool ReplacementStatus,int FineAmount, 
            int ReplacementCharges,int AmountBeingPaid, bool ForStudent)
        {
            CmdEmp = new SqlCommand();

            if (ForStudent)
                AddParameter("@StudentId", SqlDbType.Int, 0, Id);
            else
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, Id);
           
            // IssueId is sent as Int, the same as in the other issue methods.
            AddParameter("@IssueId", SqlDbType.Int, 0, IssueId);
            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            AddParameter("@ReplacementStatus", SqlDbType.Bit, 0, ReplacementStatus);
            AddParameter("@FineAmount", SqlDbType.SmallInt, 0, FineAmount);
            AddParameter("@ReplacementCharges", SqlDbType.SmallInt, 0, ReplacementCharges);
            AddParameter("@AmountBeingPaid", SqlDbType.SmallInt, 0, AmountBeingPaid);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertLostBook");

            return ErrorMessage;
        }

        /// <summary>
        /// Searches books by the mode in SearchBy; Category "-" drops the category filter.
        /// </summary>
        public DataTable BookSearch(char SearchBy,string SearchWord,string Category)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@SearchBy", SqlDbType.Char, 1, SearchBy);
            AddParameter("@SearchWord", SqlDbType.VarChar, 50, SearchWord);
            if (Category != "-")
                AddParameter("@category", SqlDbType.Char, 2, Category);

            FillDataTable("uspBookSearch");

            return dtEmp;
        }

        /// <summary>
        /// Fixes SearchBy to 'S' and adds a call number filter unless CallNo is "0".
        /// </summary>
        public DataTable BookSearch(string CallNo, string SearchWord)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@SearchBy", SqlDbType.Char, 1, 'S');
            AddParameter("@SearchWord", SqlDbType.VarChar, 50, SearchWord);
            if (CallNo != "0")
                AddParameter("@CallNo", SqlDbType.VarChar, 10, CallNo);

            FillDataTable("uspBookSearch");

            return dtEmp;
        }

        public DataTable BookSearch(char SearchBy, int DepartmentId,int CourseId,string Category)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SearchBy", SqlDbType.Char, 1, SearchBy);
            AddParameter("@SearchWord", SqlDbType.VarChar, 50, DepartmentId);
            if(CourseId > 0)
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (Category != "-")
                AddParameter("@category", SqlDbType.Char, 2, Category);

            FillDataTable("uspBookSearch");
            return dtEmp;
        }

        /// <summary>
        /// Without a title, only the call number is sent; the overload below adds a title of up to
        /// 75 characters.
        /// </summary>
        public DataTable SearchBookTitle(string CallNo)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@CallNo", SqlDbType.VarChar, 20, CallNo);

            FillDataTable("uspGetBookTitlesByCallNo");

            return dtEmp;
        }

        public DataTable SearchBookTitle(string CallNo,string Title)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@CallNo", SqlDbType.VarChar, 20, CallNo);
            AddParameter("@Title", SqlDbType.VarChar, 75, Title);

            FillDataTable("uspGetBookTitlesByCallNo");

            return dtEmp;
        }

        /// <summary>
        /// The parameterless overload calls the procedure with no filter; the next one narrows by
        /// author text of up to 20 characters.
        /// </summary>
        public DataTable SearchBookAuthor()
        {
            CmdEmp = new SqlCommand();

            FillDataTable("uspGetBookAuthors");

            return dtEmp;
        }
        public DataTable SearchBookAuthor(string Author)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@Author", SqlDbType.VarChar, 20,Author);

            FillDataTable("uspGetBookAuthors");

            return dtEmp;
        }

        /// <summary>
        /// The parameterless overload calls the procedure with no filter; the next one narrows by
        /// publisher text of up to 20 characters.
        /// </summary>
        public DataTable SearchBookPublisher()
        {
            CmdEmp = new SqlCommand();

            FillDataTable("uspGetBookPublishers");

            return dtEmp;
        }

        public DataTable SearchBookPublisher(string Publisher)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@Publisher", SqlDbType.VarChar, 20, Publisher);

            FillDataTable("uspGetBookPublishers");

            return dtEmp;
        }

        /// <summary>
        /// Saves a purchase order with its detail lines packed as XML. The caller's table is
        /// renamed "POTable" and placed in a DataSet named "PODs", so GetXml yields a PODs root
        /// with one POTable element per row and one child element per column. Adding the table
        /// throws ArgumentException if it already belongs to another DataSet, so the same DataTable
        /// cannot be passed in twice; that exception is not caught here.
        /// </summary>
        public string InsertLibraryPurchaseOrder(string PONumber, string PODate, string Remarks, DataTable dtDetails,int SupplierId,
            int SubjectId)
        {
            dtDetails.TableName = "POTable";
            DataSet ds = new DataSet();
            ds.Tables.Add(dtDetails);
            ds.DataSetName = "PODs";
            
            CmdEmp = new SqlCommand();
            AddParameter("@PONumber", SqlDbType.VarChar, 20, PONumber);
            AddParameter("@PODate", SqlDbType.VarChar, 11, PODate);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            AddParameter("@PODetailsXML", SqlDbType.Text, 0, ds.GetXml());
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@SubjectId", SqlDbType.TinyInt, 0, SubjectId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInserLibraryPO");

            return ErrorMessage;
        }

        /// <summary>
        /// Same as the overload above, also sending RequisitionId as an Int.
        /// </summary>
        public string InsertLibraryPurchaseOrder(string PONumber, string PODate, string Remarks, DataTable dtDetails, int SupplierId,
            int SubjectId, int RequisitionId)
        {
            dtDetails.TableName = "POTable";
            DataSet ds = new DataSet();
            ds.Tables.Add(dtDetails);
            ds.DataSetName = "PODs";

            CmdEmp = new SqlCommand();
            AddParameter("@PONumber", SqlDbType.VarChar, 20, PONumber);
            AddParameter("@PODate", SqlDbType.VarChar, 11, PODate);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            AddParameter("@PODetailsXML", SqlDbType.Text, 0, ds.GetXml());
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@SubjectId", SqlDbType.TinyInt, 0, SubjectId);
            AddParameter("@RequisitionId", SqlDbType.Int, 0, RequisitionId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInserLibraryPO");

            return ErrorMessage;
        }
        /// <summary>
        /// Lists purchase orders; GetLibraryPODetails then fetches one order's lines by its
        /// SmallInt id.
        /// </summary>
        public DataTable GetLibraryPOList()
        {
            CmdEmp = new SqlCommand();

            FillDataTable("uspGetLibraryPOList");

            return dtEmp;
        }
        public DataTable GetLibraryPODetails(int POId)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
            
            FillDataTable("uspGetLibraryPODetails");

            return dtEmp;
        }

        public string InsertLibraryReceipt(int POId, string ReceiptDate, DataTable dtReceipts,string BillNo)
        {
            int ReceiptId=0;
            ErrorMessage = "";

            using (ConEmp = new SqlConnection(ConStrng))
            {
                ConEmp.Open();
                tranEmp = ConEmp.BeginTransaction();
                CmdEmp=new SqlCommand();
                CmdEmp.Connection = ConEmp;
                CmdEmp.Transaction = tranEmp;
                AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
                AddParameter("@ReceiptDate", SqlDbType.VarChar, 11, ReceiptDate);
                // Declared Output with a null input value; the procedure supplies the id.
                AddParameter("@ReceiptId", SqlDbType.SmallInt, 0, null);
                CmdEmp.Parameters["@ReceiptId"].Direction = ParameterDirection.Output;
                AddParameter("@BillNo", SqlDbType.VarChar, 10, BillNo);
                CmdEmp.CommandType = CommandType.StoredProcedure;
                CmdEmp.CommandText = "uspInsertLibraryReceipt";
                try
                {
                    CmdEmp.ExecuteNonQuery();

                    // The id is parsed from its string form. A NULL output gives "", so int.Parse
                    // throws and the header insert is rolled back.
                    ReceiptId = int.Parse(CmdEmp.Parameters["@ReceiptId"].Value.ToString());
                    // dtReceipts must have a ReceiptId column, and this change is made to the
                    // caller's own table.
                    foreach (DataRow dr in dtReceipts.Rows)
                        dr["ReceiptId"] = ReceiptId;

                    dtReceipts.AcceptChanges();
                    // The bulk copy joins the same connection and transaction, so a failure here
                    // also undoes the header insert. No column mappings are set, so columns match
                    // by position and dtReceipts must follow the destination table's column order.
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                    // Rows go to the server 30 at a time, and the copy is allowed 30 seconds.
                    bulkCopy.BatchSize = 30;
                    bulkCopy.BulkCopyTimeout = 30;
                    bulkCopy.DestinationTableName = "tblLibraryReceiptDetails";
                    bulkCopy.WriteToServer(dtReceipts);

                    tranEmp.Commit();

                }
                catch (Exception ex)
                {
                    tranEmp.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Lists the accession numbers of a title, adding author and publisher filters only when
        /// their ids are positive.
        /// </summary>
        public DataTable GetAccNos(int TitleId,int AuthorId, int PublisherId)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);
            if(AuthorId > 0)
                AddParameter("@AuthorId", SqlDbType.SmallInt, 0, AuthorId);
            if(PublisherId >0)
                AddParameter("@PublisherId", SqlDbType.SmallInt, 0, PublisherId);

            FillDataTable("uspGetAccNos");

            return dtEmp;
        }

        public DataTable GetAccNos()
        {
            CmdEmp = new SqlCommand();
           
            AddParameter("@IsOnlyAccNos", SqlDbType.Bit, 0, true);

            FillDataTable("uspGetAccNos");

            return dtEmp;
        }

        /// <summary>
        /// Searches an accession number range. Prefix (up to 4 characters) and accnos (up to 5000)
        /// are sent only when non-empty.
        /// </summary>
        public DataTable AccessionNoSearch(int FromAccession, int ToAccessionNo, string Prefix, string accnos)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@FromAccNo",SqlDbType.Int, 0, FromAccession);
            AddParameter("@ToAccNo", SqlDbType.Int, 0, ToAccessionNo);
            if(Prefix != "")
            AddParameter("@Prefix", SqlDbType.VarChar, 4, Prefix);
            if (accnos != string.Empty)
                AddParameter("@accnos", SqlDbType.VarChar, 5000, accnos);
            FillDataTable("uspAccNoSearch");

            return dtEmp;
        }
        #endregion
    }
}
