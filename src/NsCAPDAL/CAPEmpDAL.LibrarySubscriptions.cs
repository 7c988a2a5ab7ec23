/*
 * Runs the library's database work: department book issues and returns, student book-bank flags,
 * merging duplicate titles, publishers and authors, journal subscriptions, and library reports.
 * Most methods follow one pattern: they replace the shared CmdEmp with a new SqlCommand, add
 * parameters through AddParameter, hand off to FillDataTable, FillDataSet or SqlCommandExecution,
 * and return the dtEmp, dsEmp or ErrorMessage field. Every call reassigns the shared command, so
 * calls on one instance must not overlap. Three multi-step writes open their own connection and
 * transaction and run every statement inside it. They return an empty string on success, or the
 * exception text after a guarded rollback. AddInListParameters turns comma-separated values into
 * named parameters for In(...) lists.
 */
#region using
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Text;
#endregion
namespace NsCAPDAL
{
    public partial class CAPEmpDAL
    {
        #region Library

        //Library

        public string SaveDepartmentIssues(int DepartmentId, string DOI, DataTable dtAccNos)
        {

            // Saves an issue header and its accession-number rows as one unit. The header
            // procedure hands back the new IssueId through an output parameter, that id is written
            // into each row of dtAccNos, and the rows are bulk-copied into the detail table in the
            // same transaction.
            ErrorMessage = "";

            CmdEmp = new SqlCommand();

            // @IssueId is sent with no value; the direction set below turns it into the slot the
            // procedure writes the new id into.
            AddParameter("@IssueId", SqlDbType.Int, 0, null);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@DOI", SqlDbType.VarChar, 11, DOI);

            // The direction has to be set before ExecuteNonQuery, or the value read afterwards is
            // not returned from the server.
            CmdEmp.Parameters["@IssueId"].Direction = ParameterDirection.Output;


            using (ConEmp = new SqlConnection(ConStrng))
            {

                try
                {

                    ConEmp.Open();

                    // The header insert and the bulk copy share this transaction, so a failed copy
                    // also undoes the header row.
                    tranEmp = ConEmp.BeginTransaction();

                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;

                    CmdEmp.CommandType = CommandType.StoredProcedure;

                    CmdEmp.CommandText = "uspInsertLibraryDeptIssues";

                    CmdEmp.ExecuteNonQuery();

                    int IssueId = Convert.ToInt32(CmdEmp.Parameters["@IssueId"].Value);

                    // dtAccNos must already contain an IssueId column. Every row gets the same id;
                    // for example, three accession numbers issued together all carry the id just
                    // returned.
                    foreach (DataRow row in dtAccNos.Rows)
                    {
                        row["IssueId"] = IssueId;
                    }

                    dtAccNos.AcceptChanges();

                    // No column mappings are added, so SqlBulkCopy matches columns by position and
                    // dtAccNos must follow the detail table's column order. CheckConstraints and
                    // FireTriggers make the copy respect table constraints and triggers, and
                    // passing tranEmp places it inside the open transaction.
                    SqlBulkCopy sqlCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers, tranEmp);
                    sqlCopy.BatchSize = 1;
                    sqlCopy.DestinationTableName = "tblLibraryDeptIssueDetails";

                    sqlCopy.WriteToServer(dtAccNos);

                    tranEmp.Commit();
                }
                catch (Exception e)
                {
                    // The guard skips rollback when tranEmp is null or already finished, because a
                    // committed or rolled-back transaction has a null Connection. The field can
                    // still hold an earlier call's transaction if Open or BeginTransaction failed.
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    ErrorMessage = e.Message;
                }

                // The return sits inside the using block, so the connection is disposed as the
                // method exits.
                return ErrorMessage;
            }
        }

        /// <summary>
        /// Lists books issued to departments. Each filter is sent only when set: a DepartmentId of
        /// 0 or an empty date leaves that parameter out of the call. Date strings go into
        /// SmallDateTime parameters as given.
        /// </summary>
        public DataSet ShowDepartmentBooks(int DepartmentId, string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();

            if (DepartmentId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }

            if (FromDate != "")
            {
                AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            }

            if (ToDate != "")
            {
                AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            }

            FillDataSet("uspGetDeptLibraryBooks");

            return dsEmp;
        }

        public string ReturnDepartmentBooks(string StrAccNos)
        {
            CmdEmp = new SqlCommand();
            string AccNoParams = AddInListParameters(StrAccNos, "@AccNo");
            string Query = "Delete From tblLibraryDeptIssueDetails Where AccNo In(" + AccNoParams + ")";

            SqlCommandExecution(CommandType.Text, Query);

            return ErrorMessage;
        }

        #endregion

        #region Book Bank

        /// <summary>
        /// Sets the BookBank flag for one branch, semester and section, then runs the fee
        /// procedure, all in one transaction. An empty StudentdIds sets the whole section to 0 when
        /// AllUnChecked is true and to 1 otherwise. A non-empty list clears the section and then
        /// sets 1 for each listed student.
        /// </summary>
        public string SaveBookbankStudents(int BranchId, int SemesterId, int Section, string StudentdIds, bool AllUnChecked)
        {
            ErrorMessage = "";

            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;

            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();

                    tranEmp = ConEmp.BeginTransaction();

                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;

                    if (StudentdIds == "")
                    {
                        if (AllUnChecked)
                        {
                            CmdEmp.CommandText = "Update tblRollNumbers Set BookBank=0 Where BranchId=" + BranchId + " And SemesterId=" + SemesterId + " And SectionId=" + Section;
                        }
                        else
                        {
                            CmdEmp.CommandText = "Update tblRollNumbers Set BookBank=1 Where BranchId=" + BranchId + " And SemesterId=" + SemesterId + " And SectionId=" + Section;
                        }

                        CmdEmp.ExecuteNonQuery();
                    }
                    else
                    {

                        // Clearing the whole section first means any student missing from the list
                        // ends up at 0.
                        CmdEmp.CommandText = "Update tblRollNumbers Set BookBank=0 Where BranchId=" + BranchId + " And SemesterId=" + SemesterId + " And SectionId=" + Section;

                        CmdEmp.ExecuteNonQuery();

                        string[] StrStudentIds = StudentdIds.Split(',');

                        StringBuilder strStuIds = new StringBuilder();

                        // The loop stops before the last element, so the list is expected to end
                        // with a comma. For example, "5,8," splits into "5", "8" and "", and
                        // yields two updates bound to @StudentId0 and @StudentId1.
                        for (int i = 0; i < StrStudentIds.Length - 1; i++)
                        {
                            // All per-student updates are joined into one batch and sent with a
                            // single ExecuteNonQuery.
                            strStuIds.Append(" Update tblRollNumbers Set BookBank=1 Where StudentId=@StudentId" + i);
                            CmdEmp.Parameters.AddWithValue("@StudentId" + i, StrStudentIds[i].Trim());
                        }

                        CmdEmp.CommandText = strStuIds.ToString();

                        CmdEmp.ExecuteNonQuery();

                    }


                    // Removes the @StudentId parameters so the procedure receives only the branch,
                    // semester and section.
                    CmdEmp.Parameters.Clear();
                    AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                    AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                    AddParameter("@SectionId", SqlDbType.TinyInt, 0, Section);

                    CmdEmp.CommandType = CommandType.StoredProcedure;
                    CmdEmp.CommandText = "uspSaveStudentsBookBankFee";

                    CmdEmp.ExecuteNonQuery();

                    tranEmp.Commit();
                }
                catch (Exception e)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    ErrorMessage = e.Message;
                }

                return ErrorMessage;
            }
        }

        #endregion

        #region Book Titles


        /// <summary>
        /// Calls the procedure with no parameters and returns the whole DataSet. The overload below
        /// calls the same procedure with a search type and word and returns one table.
        /// </summary>
        public DataSet GetBookTitlesAndPublishers()
        {
            CmdEmp = new SqlCommand();

            FillDataSet("uspGetBookTitlesAndPublishers");

            return dsEmp;
        }

        public DataTable GetBookTitlesAndPublishers(char SearchType, string SearchWord)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@SearchBy", SqlDbType.Char, 1, SearchType);
            AddParameter("@SearchWord", SqlDbType.VarChar, 50, SearchWord);

            FillDataTable("uspGetBookTitlesAndPublishers");

            return dtEmp;
        }

        /// <summary>
        /// Merges duplicates into the record PrimaryKeyId: 'T' acts on titles, 'P' on publishers
        /// and 'A' on authors. When PrimaryKeyId is positive, books pointing at any duplicate are
        /// first repointed to it, and then the duplicate rows are deleted. Both steps share one
        /// transaction and one parameter list.
        /// </summary>
        public string DeleteDuplicateTitles(char TransactionType, int PrimaryKeyId, string StrDuplicateIds)
        {

            ErrorMessage = "";

            CmdEmp = new SqlCommand();

            CmdEmp.CommandType = CommandType.Text;


            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();

                    tranEmp = ConEmp.BeginTransaction();

                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;

                    string Try = "";

                    // The @DuplicateId parameters are added once and stay on CmdEmp, so the update
                    // and the delete below both bind to them.
                    string DuplicateIdParams = AddInListParameters(StrDuplicateIds, "@DuplicateId");

                    // For 'P' with PrimaryKeyId 4 and "7,9", books with Publisher 7 or 9 get
                    // Publisher 4, and then publishers 7 and 9 are deleted. A PrimaryKeyId of 0
                    // skips this step and only deletes.
                    if (PrimaryKeyId > 0)
                    {
                        if (TransactionType == 'T')
                        {
                            Try = "Update tblLibraryBooks Set TitleId=" + PrimaryKeyId + " Where TitleId In(" + DuplicateIdParams + ")";
                        }
                        else if (TransactionType == 'P')
                        {
                            Try = "Update tblLibraryBooks Set Publisher=" + PrimaryKeyId + " Where Publisher In(" + DuplicateIdParams + ")";
                        }
                        else if (TransactionType == 'A')
                        {
                            Try = "Update tblLibraryBooks Set AuthorId=" + PrimaryKeyId + " Where AuthorId In(" + DuplicateIdParams + ")";
                        }

                        CmdEmp.CommandText = Try;

                        CmdEmp.ExecuteNonQuery();
                    }


                    if (TransactionType == 'T')
                    {
                        Try = "Delete From tblLibraryBookTitles Where TitleId In(" + DuplicateIdParams + ")";
                    }
                    else if (TransactionType == 'P')
                    {
                        Try = "Delete From tblLibraryBookPublisher  Where PublisherId In(" + DuplicateIdParams + ")";
                    }
                    else if (TransactionType == 'A')
                    {
                        Try = "Delete From tblLibraryBookAuthor  Where AuthorId In(" + DuplicateIdParams + ")";
                    }

                    CmdEmp.CommandText = Try;

                    CmdEmp.ExecuteNonQuery();

                    tranEmp.Commit();
                }
                catch (SqlException sqlexc)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }

                    // One server error number is replaced with a fixed message saying the record
                    // is still referenced. Any other SqlException keeps the server's own text.
                    if (sqlexc.Number == 547)
                    {
                        ErrorMessage = "can't be deleted as it is using by other tables";
                    }
                    else
                    {
                        ErrorMessage = sqlexc.Message;
                    }

                }
                catch (Exception e)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }

                    ErrorMessage = e.Message;
                }


            }
            // Unlike the other transactional methods, the return comes after the using block, once
            // the connection has been disposed.
            return ErrorMessage;
        }

        private string AddInListParameters(string StrValues, string Prefix)
        {
            StringBuilder ParamNames = new StringBuilder();
            string[] Values = StrValues.Split(',');

            for (int i = 0; i < Values.Length; i++)
            {
                if (Values[i].Trim() == "")
                {
                    continue;
                }

                if (ParamNames.Length > 0)
                {
                    ParamNames.Append(",");
                }

                ParamNames.Append(Prefix + i);
                // AddWithValue receives the trimmed text, so values are bound as strings rather
                // than numbers.
                CmdEmp.Parameters.AddWithValue(Prefix + i, Values[i].Trim());
            }

            return ParamNames.ToString();
        }

        /// <summary>
        /// Sends SubjectId only when positive and StrDeptIds only when not empty, so the procedure
        /// gets no value for whichever one is left out.
        /// </summary>
        public string UpdateBookTitle(int TitleId, string BookTitle, string CallNo, int SubjectId, string StrDeptIds)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);
            AddParameter("@Title", SqlDbType.VarChar, 150, BookTitle);
            AddParameter("@CallNo", SqlDbType.VarChar, 20, CallNo);

            if (SubjectId > 0)
            {
                AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            }

            if (StrDeptIds != string.Empty)
            {
                AddParameter("@StrDeptIds", SqlDbType.VarChar, 50, StrDeptIds);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateBookTitle");

            return ErrorMessage;
        }

        /// <summary>
        /// Renames an author through the procedure; the publisher method below has the same shape
        /// with a publisher id and name.
        /// </summary>
        public string UpdateBookAuthor(int AuthorId, string AuthorName)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@AuthorId", SqlDbType.SmallInt, 0, AuthorId);
            AddParameter("@AuthorName", SqlDbType.VarChar, 75, AuthorName);

            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateBooksAuthor");

            return ErrorMessage;
        }

        public string UpdateBookPublisher(int PublisherId, string PublisherName)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@PublisherId", SqlDbType.SmallInt, 0, PublisherId);
            AddParameter("@PublisherName", SqlDbType.VarChar, 75, PublisherName);

            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateBooksPublisher");

            return ErrorMessage;
        }
        #endregion

        #region Journal

        /// <summary>
        /// Fetches the periodicity list with no parameters.
        /// </summary>
        public DataTable GetPeriodicities()
        {
            CmdEmp = new SqlCommand();

            FillDataTable("uspGetJournalPeriodicities");

            return dtEmp;
        }

        /// <summary>
        /// Builds the subscription save call. For title, supplier and publisher, a positive id is
        /// sent and otherwise the typed name, never both. SerialNo is sent only when positive, and
        /// the cheque number and date are left out when empty.
        /// </summary>
        public string SaveSubscription(int SerialNo, int TitleId, string Title, int Periodicity, int SupplierId, string FromPeriod, string ToPeriod, double Amount, string SupplierName, string EntryType, string SubscriptionNo, int PublisherId, string PublisherName, char GeneralOrTechnical, char IndianOrForeign, string ChequNo, string ChequeDate, int DepartmentId, string Currency, char PayMode, string InFavourOf, string MailingAddress)
        {
            CmdEmp = new SqlCommand();

            if (SerialNo > 0)
            {
                AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            }

            if (TitleId > 0)
            {
                AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);
            }
            else
            {
                AddParameter("@Title", SqlDbType.VarChar, 100, Title);
            }

            AddParameter("@Periodicity", SqlDbType.TinyInt, 0, Periodicity);
            AddParameter("@FromPeriod", SqlDbType.VarChar, 11, FromPeriod);
            AddParameter("@ToPeriod", SqlDbType.VarChar, 11, ToPeriod);

            if (SupplierId > 0)
            {
                AddParameter("@SupplierId", SqlDbType.SmallInt, 0, SupplierId);
            }
            else
            {
                AddParameter("@SupplierName", SqlDbType.VarChar, 75, SupplierName);
            }

            // Amount arrives as a double but goes out as SQL Real, which is single precision, so
            // digits beyond that precision are rounded.
            AddParameter("@Amount", SqlDbType.Real, 0, Amount);
            AddParameter("@EntryType", SqlDbType.Char, 2, EntryType);
            AddParameter("@SubNo", SqlDbType.VarChar, 15, SubscriptionNo);

            if (PublisherId > 0)
            {
                AddParameter("@PublisherId", SqlDbType.SmallInt, 0, PublisherId);
            }
            else
            {
                AddParameter("@Publisher", SqlDbType.VarChar, 75, PublisherName);
            }

            AddParameter("@GenOrTech", SqlDbType.Char, 1, GeneralOrTechnical);
            AddParameter("@IndOrForeign", SqlDbType.Char, 1, IndianOrForeign);

            if (ChequNo != "")
            {
                AddParameter("@ChequeNo", SqlDbType.VarChar, 20, ChequNo);
            }

            if (ChequeDate != "")
            {
                AddParameter("@ChequeDate", SqlDbType.VarChar, 11, ChequeDate);
            }

            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@Currency", SqlDbType.VarChar, 5, Currency);
            AddParameter("@PayMode", SqlDbType.Char, 1, PayMode);
            AddParameter("@InFavourOf", SqlDbType.VarChar, 200, InFavourOf);

            AddParameter("@MailingAddress", SqlDbType.VarChar, 200, MailingAddress);


            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveJournalSubscription");

            return ErrorMessage;
        }


        public DataTable GetSubscriptions()
        {
            CmdEmp = new SqlCommand();

            FillDataTable("uspGetJournalsSubscriptions");

            return dtEmp;
        }

        /// <summary>
        /// A char argument binds here by exact match, while an int argument goes to the NoOfDays
        /// overload.
        /// </summary>
        public DataTable GetSubscriptions(char Coverage)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);

            AddParameter("@SearchBy", SqlDbType.Char, 1, 'C');


            FillDataTable("uspGetJournalsSubscriptions");

            return dtEmp;
        }

        public DataTable GetSubscriptions(string SearchMonth)
        {
            CmdEmp = new SqlCommand();

            // The month value must fit in six characters.
            AddParameter("@SearchMonth", SqlDbType.VarChar, 6, SearchMonth);

            AddParameter("@SearchBy", SqlDbType.Char, 1, 'M');

            FillDataTable("uspGetJournalsSubscriptions");

            return dtEmp;
        }

        public DataTable GetSubscriptions(int NoOfDays)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@NoOfDays", SqlDbType.SmallInt, 0, NoOfDays);

            AddParameter("@SearchBy", SqlDbType.Char, 1, 'D');


            FillDataTable("uspGetJournalsSubscriptions");

            return dtEmp;
        }

        /// <summary>
        /// Year is always sent; the department is added only when positive.
        /// </summary>
        public DataTable GetSubscriptions(int SubscriptionYear, int DepartmentId)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@SearchBy", SqlDbType.Char, 1, 'Y');

            AddParameter("@subscriptionyear", SqlDbType.SmallInt, 0, SubscriptionYear);

            if (DepartmentId > 0)
            {
                AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            }

            FillDataTable("uspGetJournalsSubscriptions");

            return dtEmp;
        }

        /// <summary>
        /// Calls uspSearchSubscription with TransType 'N' and returns one table. GetJournal sends
        /// the same three filters with 'U' and returns the whole DataSet.
        /// </summary>
        public DataTable GetSubscriptions(int DepartmentId, int Periodicity, int TitleId)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);

            AddParameter("@Periodicity", SqlDbType.TinyInt, 0, Periodicity);

            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);

            AddParameter("@TransType", SqlDbType.Char, 1, 'N');

            FillDataTable("uspSearchSubscription");

            return dtEmp;
        }

        public DataTable GetSubscriptions(int DepartmentId, int Periodicity, int TitleId, string EntryType, char Coverage)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);

            AddParameter("@EntryType", SqlDbType.Char, 2, EntryType);

            AddParameter("@Periodicity", SqlDbType.TinyInt, 0, Periodicity);
            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);


            FillDataTable("uspSearchSubscriptionAndJournal");

            return dtEmp;
        }

        public DataTable GetSubscriptions(char Coverage, char JournalType)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);
            AddParameter("@SType", SqlDbType.Char, 1, JournalType);
            AddParameter("@SearchBy", SqlDbType.Char, 1, 'A');


            FillDataTable("uspGetJournalsSubscriptions");

            return dtEmp;
        }

        /// <summary>
        /// Uses the same procedure as the overload above, keyed only by the subscription serial
        /// number.
        /// </summary>
        public DataTable GetJournalsBySubscription(int SlNo)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@SubSlNo", SqlDbType.Int, 0, SlNo);


            FillDataTable("uspSearchSubscriptionAndJournal");

            return dtEmp;
        }

        public DataSet GetJournal(int DepartmentId, int Periodicity, int TitleId)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);

            AddParameter("@Periodicity", SqlDbType.TinyInt, 0, Periodicity);

            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);

            AddParameter("@TransType", SqlDbType.Char, 1, 'U');

            FillDataSet("uspSearchSubscription");

            return dsEmp;
        }

        /// <summary>
        /// Deletes one subscription by serial number through the procedure and returns
        /// ErrorMessage.
        /// </summary>
        public string DeleteSubscription(int SerialNo)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteJournalSubscription");

            return ErrorMessage;
        }

        #endregion

        #region Department issues

        /// <summary>
        /// Looks up issue details for one accession number of up to 20 characters.
        /// </summary>
        public DataTable GetDeptIssueBookDetails(string AccNo)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@AccNo", SqlDbType.VarChar, 20, AccNo);

            FillDataTable("uspGetDeptIssueBookDetails");

            return dtEmp;
        }

        #endregion

        #region Library


        /// <summary>
        /// TranType selects what the procedure deletes, and Id is its key, sent as Int.
        /// </summary>
        public string DeleteBookTitleAuthor(char TranType, int Id)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@TranType", SqlDbType.Char, 1, TranType);

            AddParameter("@PrimaryId", SqlDbType.Int, 0, Id);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteBookTitle");

            return ErrorMessage;
        }

        public DataTable ShowEntryTypes(char BookOrJournalType)
        {
            CmdEmp = new SqlCommand();

            if (BookOrJournalType != 'A')
            {
                AddParameter("@BookOrJournal", SqlDbType.Char, 1, BookOrJournalType);
            }

            FillDataTable("uspGetEntryTypes");

            return dtEmp;
        }

        public DataTable GetPublisherPlaces()
        {
            CmdEmp = new SqlCommand();

            FillDataTable("uspgetpublisherplaces");

            return dtEmp;
        }

        /// <summary>
        /// Each date is sent only when not empty, independently of the other, while both flags are
        /// always sent.
        /// </summary>
        public DataSet GetIssuesReport(string FromDate, string ToDate, bool IncludeReturns, bool ConsiderDueDate)
        {
            CmdEmp = new SqlCommand();

            if (FromDate != string.Empty)
            {
                AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            }

            if (ToDate != string.Empty)
            {
                AddParameter("@ToDate", SqlDbType.VarChar, 20, ToDate);
            }

            AddParameter("@IsIncludeReturns", SqlDbType.Bit, 0, IncludeReturns);
            AddParameter("@ConsiderDueDate", SqlDbType.Bit, 0, ConsiderDueDate);


            FillDataSet("uspGetIssuesReport");

            return dsEmp;
        }

        /// <summary>
        /// Same date handling as the issues report, with no flags.
        /// </summary>
        public DataSet GetReturnsReport(string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();

            if (FromDate != string.Empty)
            {
                AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            }

            if (ToDate != string.Empty)
            {
                AddParameter("@ToDate", SqlDbType.VarChar, 20, ToDate);
            }



            FillDataSet("uspGetReturnsReport");

            return dsEmp;
        }

        public DataTable GetPurchasesReport(string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 20, ToDate);


            FillDataTable("uspGetLibraryReceipts");

            return dtEmp;
        }

        public DataTable GetPurchasesReport(string FromDate, string ToDate, bool AccNosOnly)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 20, ToDate);
            AddParameter("@accnosonly", SqlDbType.Bit, 0, AccNosOnly);

            FillDataTable("uspGetLibraryReceipts");

            return dtEmp;
        }

        public DataTable GetPurchasesReport(string FromDate, string ToDate, int DepartmentId)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 20, ToDate);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);


            FillDataTable("uspGetLibraryReceipts");

            return dtEmp;
        }

        public DataTable GetPurchasesReportByInvoice(string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 20, ToDate);
            AddParameter("@GroupByInvoiceNo", SqlDbType.Bit, 0, true);

            FillDataTable("uspGetLibraryReceipts");

            return dtEmp;
        }

        /// <summary>
        /// Dates are sent only as a pair; if either one is empty, neither is sent.
        /// </summary>
        public DataTable GetFinesReport(string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();

            if (FromDate != string.Empty && ToDate != string.Empty)
            {
                AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
                AddParameter("@ToDate", SqlDbType.VarChar, 20, ToDate);
            }

            FillDataTable("uspGetFinesReport");

            return dtEmp;
        }

        public DataTable GetLibraryFinesPaidReport(string FromDate, string ToDate, string RollNo, string AccNo)
        {
            CmdEmp = new SqlCommand();

            if (FromDate != string.Empty && ToDate != string.Empty)
            {
                AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
                AddParameter("@ToDate", SqlDbType.VarChar, 20, ToDate);
            }

            if (RollNo != string.Empty)
            {
                AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
            }

            if (AccNo != string.Empty)
            {
                AddParameter("@accno", SqlDbType.VarChar, 10, AccNo);
            }

            AddParameter("@isfinespaid", SqlDbType.Bit, 0, true);


            FillDataTable("uspGetFinesReport");

            return dtEmp;
        }

        /// <summary>
        /// Returns the first page plus the total count. It asks for rows 1 to NoOfRecordsPerPage,
        /// so 25 per page asks for rows 1 to 25. A Category of "-" means no category filter.
        /// </summary>
        public DataTable ShowAccessionRegister(int NoOfRecordsPerPage, out double NoOfRecords, string Category)
        {
            NoOfRecords = 0;

            CmdEmp = new SqlCommand();

            AddParameter("@StartIndex", SqlDbType.Int, 0, 1);
            AddParameter("@EndIndex", SqlDbType.Int, 0, NoOfRecordsPerPage);
            AddParameter("@NoOfRecords", SqlDbType.Int, 0, null);

            if (Category != "-")
            {
                AddParameter("@category", SqlDbType.Char, 2, Category);
            }

            // With InputOutput and a null input, the procedure can write the total back. The total
            // is read from CmdEmp after the fill, so FillDataTable has to run this same command
            // object.
            CmdEmp.Parameters["@NoOfRecords"].Direction = ParameterDirection.InputOutput;

            FillDataTable("uspShowAccessionRegister");

            // If the procedure leaves the total null, NoOfRecords stays 0.
            if (CmdEmp.Parameters["@NoOfRecords"].Value != System.DBNull.Value)
            {
                NoOfRecords = Convert.ToDouble(CmdEmp.Parameters["@NoOfRecords"].Value);
            }

            return dtEmp;
        }

        /// <summary>
        /// Fetches a later page by explicit bounds without asking for the count. At 25 per page,
        /// page 3 would be rows 51 to 75.
        /// </summary>
        public DataTable ShowAccessionRegister(int StartIndex, int EndIndex, string Category)
        {
            CmdEmp = new SqlCommand();

            AddParameter("@StartIndex", SqlDbType.Int, 0, StartIndex);
            AddParameter("@EndIndex", SqlDbType.Int, 0, EndIndex);

            if (Category != "-")
            {
                AddParameter("@category", SqlDbType.Char, 2, Category);
            }

            FillDataTable("uspShowAccessionRegister");

            return dtEmp;
        }

        /// <summary>
        /// Sends no bounds, only the optional category.
        /// </summary>
        public DataTable ShowAccessionRegister(string Category)
        {
            CmdEmp = new SqlCommand();

            if (Category != "-")
            {
                AddParameter("@category", SqlDbType.Char, 2, Category);
            }

            FillDataTable("uspShowAccessionRegister", 150);

            return dtEmp;
        }

        public DataTable ShowAccessionHistory(string AccNo, int StartIndex, int EndIndex, out double TotalRows)
        {

            TotalRows = 0;

            CmdEmp = new SqlCommand();

            AddParameter("@SearchValue", SqlDbType.VarChar, 10, AccNo);
            AddParameter("@SearchBy", SqlDbType.Char, 1, 'A');
            AddParameter("@startindex", SqlDbType.Int, 0, StartIndex);
            AddParameter("@endindex", SqlDbType.Int, 0, EndIndex);
            AddParameter("@totalrows", SqlDbType.Int, 0, 0);


            CmdEmp.Parameters["@totalrows"].Direction = ParameterDirection.InputOutput;

            FillDataTable("uspGetAccessionNoHistory");

            if (CmdEmp.Parameters["@totalrows"].Value != DBNull.Value)
            {
                TotalRows = Convert.ToDouble(CmdEmp.Parameters["@totalrows"].Value);
            }

            return dtEmp;
        }

        #endregion
    }
}
