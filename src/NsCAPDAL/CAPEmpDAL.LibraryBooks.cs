/*
 * Reads and writes college project records, library fines and extra-issue allowances, book
 * suppliers and library book catalogue entries. Nearly every method puts a new SqlCommand in the
 * shared CmdEmp field, adds parameters through AddParameter, hands the command to
 * SqlCommandExecution, FillDataTable or FillDataSet, and returns ErrorMessage, dtEmp or dsEmp.
 * AddParameter calls must therefore come after the new command is created, and each result stays
 * in its shared field until the next call replaces it. SaveLibraryFine and both InsertUpdateBook
 * overloads instead open their own connection and transaction, roll back on an exception and keep
 * its message. Optional inputs are left off the call entirely when a marker value such as an empty
 * string, zero, '-', 'A' or 'T' is passed.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
namespace NsCAPDAL
{
    public partial class CAPEmpDAL
    {
        #region Projects
        /// <summary>
        /// Sends one project to uspInsertUpdateProject and returns ErrorMessage as
        /// SqlCommandExecution leaves it, so callers test the returned string to detect a failure.
        /// </summary>
        public string InsertUpdateProject(int SlNo, int TeamSize, int CourseId, int BranchId, int Year, string Title, string ProjectGuide, string StudentNames, string Place)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.SmallInt, 0, SlNo);
            AddParameter("@TeamSize", SqlDbType.TinyInt, 0, TeamSize);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@Year", SqlDbType.SmallInt, 0, Year);
            AddParameter("@Title", SqlDbType.VarChar, 100, Title);
            AddParameter("@ProjectGuide", SqlDbType.VarChar, 80, ProjectGuide);
            AddParameter("@StudentNames", SqlDbType.VarChar, 500, StudentNames);
            // An empty Place leaves @Place off the call; a null Place is not equal to "" and is
            // still added.
            if (Place != "")
            {
                AddParameter("@Place", SqlDbType.VarChar, 100, Place);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateProject");
            return (ErrorMessage);
        }
        public DataTable GetProjectsList()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetProjectsList");
            // The table returned is the shared dtEmp field, so a later call on this instance
            // replaces it.
            return (dtEmp);
        }
        public DataTable GetProjectsList(int SlNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.SmallInt, 0, SlNo);
            FillDataTable("uspGetProjectsList");
            return (dtEmp);
        }
        public string DeleteProject(int SlNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.SmallInt, 0, SlNo);
            SqlCommandExecution(CommandType.StoredProcedure,"uspDeleteProject");
            return (ErrorMessage);
        }
        public DataSet GetProjectsList(int CourseId, int Batch,int BranchId,char ProjectType)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@CourseId",SqlDbType.TinyInt, 0,CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId",SqlDbType.TinyInt, 0,BranchId);
            }
            if (Batch > 0)
            {
                AddParameter("@Batch",SqlDbType.SmallInt, 0,Batch);
            }
            // 'A' is the value that means no project-type filter; any other character is passed as
            // the one-character @projecttype.
            if (ProjectType != 'A')
            {
                AddParameter("@projecttype",SqlDbType.Char, 1,ProjectType);
            }
            FillDataSet("uspGetProjectsListByBranch");
            return (dsEmp);
        }
        #endregion

        #region Library
        #region Library issues
        /// <summary>
        /// Takes no parameters and returns whatever rows uspLibraryIssuesDueList produces, through
        /// dtEmp.
        /// </summary>
        public DataTable DueList()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspLibraryIssuesDueList");
            return (dtEmp);
        }
        /// <summary>
        /// Looks dues up by roll number rather than StudentId, and returns a DataSet so the
        /// procedure may yield more than one table.
        /// </summary>
        public DataSet ShowStudentLibraryFines(string RollNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentLibraryDues");
            return (dsEmp);
        }
        /// <summary>
        /// Writes any revised fine amounts and the fine receipt in one transaction, so either all
        /// row updates and the receipt are kept or none are. ReceiptNo is 0 unless the procedure
        /// returns a serial number, and the returned string is empty on success.
        /// </summary>
        public string SaveLibraryFine(int StudentId,string ReceiptDate,double Amount,string Remarks,out int ReceiptNo,int UserId,DataTable DTPayableFines)
        {
            // ErrorMessage is cleared here because this method does not go through
            // SqlCommandExecution, so a message from an earlier call would otherwise be returned.
            ErrorMessage = "";
            ReceiptNo = 0;
            CmdEmp = new SqlCommand();
            // The using block disposes the connection on both paths; the transaction is tied to
            // this connection, so it must begin after Open.
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;

                    // A null table skips the fine updates and only the receipt is saved; each row
                    // must carry fineamount and returnid columns.
                    if (DTPayableFines != null)
                    {
                        CmdEmp.CommandType = CommandType.Text;
                        foreach(DataRow dr in DTPayableFines.Rows)
                        {
                            // Clearing per row stops the previous row's @fineamount and @returnid
                            // from staying on the command and causing a duplicate-parameter error
                            // on the next execution.
                            CmdEmp.Parameters.Clear();
                            CmdEmp.Parameters.AddWithValue("@fineamount", dr["fineamount"]);
                            CmdEmp.Parameters.AddWithValue("@returnid", dr["returnid"]);
                            CmdEmp.CommandText = "update tbllibraryreturns set finepayable=@fineamount where returnid=@returnid";
                            CmdEmp.ExecuteNonQuery();
                        }
                    }

                    // Removes the last row's parameters before the procedure parameters are added
                    // to the same command, which still carries the connection and transaction.
                    CmdEmp.Parameters.Clear();
                    AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
                    // The receipt date travels as text of up to 11 characters, so the procedure
                    // does the date conversion.
                    AddParameter("@DOP", SqlDbType.VarChar, 11, ReceiptDate);
                    AddParameter("@Amount", SqlDbType.Real, 0, Amount);
                    AddParameter("@Remarks",SqlDbType.VarChar, 100, Remarks);
                    // The value 0 only fills the slot; the parameter is switched to output below
                    // and is read back after execution.
                    AddParameter("@SerialNo", SqlDbType.Int, 0, 0);
                    AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);

                    CmdEmp.Parameters["@SerialNo"].Direction = ParameterDirection.Output;
                    CmdEmp.CommandText = "uspSaveLibraryFine";
                    // The loop above set CommandType to Text, so it must be set back to
                    // StoredProcedure before this call.
                    CmdEmp.CommandType = CommandType.StoredProcedure;
                    CmdEmp.ExecuteNonQuery();

                    // The cast to int works because the parameter is declared as SqlDbType.Int; a
                    // DBNull result leaves ReceiptNo at 0.
                    if (CmdEmp.Parameters["@SerialNo"].Value != DBNull.Value)
                    {
                        ReceiptNo = (int)CmdEmp.Parameters["@SerialNo"].Value;
                    }
                    // ReceiptNo is assigned before the commit, so if the commit throws, the caller
                    // can receive a nonzero ReceiptNo together with an error message.
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    // After a successful Commit the transaction's Connection becomes null, so this
                    // check keeps Rollback from being called on a transaction that is already
                    // finished.
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                }
            }
            return (ErrorMessage);
        }
        public DataTable ShowStudentExtraIssueBooks(string RollNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@StudentOrStaff", SqlDbType.Char, 1, 'S');
            FillDataTable("uspGetStudentExtraIssueBooks");
            return (dtEmp);
        }
        /// <summary>
        /// NoOfBooks of zero or less deletes the student's row whatever Mode is; with a positive
        /// count, 'S' inserts a row and 'U' updates the count.
        /// </summary>
        public string SaveStudentExtraBooks(int StudentId, int NoOfBooks, Char Mode)
        {
            CmdEmp = new SqlCommand();
            string qry = "";
            if (NoOfBooks > 0)
            {
                // Any other Mode with a positive count leaves qry empty, and that empty text is
                // still passed to SqlCommandExecution. The values are joined into the SQL text as
                // numbers rather than sent as parameters.
                if (Mode == 'S')
                    qry = "Insert Into tblExtraIssueBooks Values(" + StudentId + "," + NoOfBooks + ",'S')";
                else if (Mode == 'U')
                    qry = "Update tblExtraIssueBooks Set NoOfBooks=" + NoOfBooks + " Where StudentId=" + StudentId;
            }
            else
                qry = "Delete From tblExtraIssueBooks Where StudentId=" + StudentId;
            SqlCommandExecution(CommandType.Text, qry);
            return (ErrorMessage);
        }
        
        #endregion

        #region Books Suppliers
        /// <summary>
        /// Saves a supplier through uspInsertUpdateBooksSuppliers; SupplierFor is always sent,
        /// while MagazineType is optional.
        /// </summary>
        public string InsertUpdateBooksSupplier(int SupplierId, string SupplierName, string Address, string Phone, string EmailId, string ContactPerson, Char SupplierFor, char MagazineType)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SupplierId", SqlDbType.SmallInt, 0, SupplierId);
            AddParameter("@SupplierName", SqlDbType.VarChar, 100, SupplierName);
            AddParameter("@Address", SqlDbType.VarChar, 100, Address);
            AddParameter("@Phone", SqlDbType.VarChar, 15, Phone);
            AddParameter("@EmailId", SqlDbType.VarChar, 75, EmailId);
            AddParameter("@ContactPerson", SqlDbType.VarChar, 50, ContactPerson);
            AddParameter("@SupplierFor", SqlDbType.Char, 1, SupplierFor);
            // '-' means no magazine type, so @MagazineType is left off the call.
            if (MagazineType != '-')
            {
                AddParameter("@MagazineType", SqlDbType.Char, 1, MagazineType);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateBooksSuppliers");
            return (ErrorMessage);
        }
        /// <summary>
        /// The id is sent as TinyInt here, while the insert method sends it as SmallInt, so ids
        /// above 255 overflow this parameter.
        /// </summary>
        public string DeleteBooksSupplier(int SupplierId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteBooksSupplier");
            return (ErrorMessage);
        }
        /// <summary>
        /// All three supplier lookups call uspGetBooksSuppliersList and differ only in which
        /// parameters they add; this one adds none.
        /// </summary>
        public DataTable GetBooksSuppliersList()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetBooksSuppliersList");
            return (dtEmp);            
        }
        public DataTable GetBooksSupplier(int SupplierId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            FillDataTable("uspGetBooksSuppliersList");
            return (dtEmp);
        }
        public DataTable GetBooksSuppliersList(char SupplierFor)
        {
            CmdEmp = new SqlCommand();
            // 'T' means no filter, so GetBooksSuppliersList('T') sends the same call as the
            // parameterless overload.
            if (SupplierFor != 'T')
            {
                AddParameter("@SupplierFor", SqlDbType.Char, 1, SupplierFor);
            }
            FillDataTable("uspGetBooksSuppliersList");
            return (dtEmp);
        }
        #endregion

        #region Library Books
        /// <summary>
        /// Returns the current accession number read from the first column of the first row, or 0
        /// when there is no table or no row; for example, a cell holding 1250 gives 1250.
        /// </summary>
        public int GetCurrentAccNumber(string Prefix)
        {
            CmdEmp = new SqlCommand();
            // An empty prefix leaves @Prefix off, so the procedure runs without a prefix filter.
            if (Prefix != "")
            {
                AddParameter("@Prefix", SqlDbType.VarChar, 4, Prefix);
            }
            FillDataTable("uspGetCurrentAccNo");
            int MaxAccNo = 0;
            if (dtEmp != null)
                if (dtEmp.Rows.Count > 0)
                {
                    // int.Parse works on the cell's text, so a DBNull cell, whose text is empty,
                    // throws FormatException here.
                    MaxAccNo = int.Parse(dtEmp.Rows[0][0].ToString());
                }
            return(MaxAccNo);
        }
        public string InsertUpdateBook(int SlNo, string ClassNo, string Title, int NoOfIssues, int NoOfRefBooks, string Author, 
            string Edition, string Volume, int Year, string Publisher, int SupplierId, string ISBN, string Cost,
            string RackNo, string SubRackNo, string Category, Char Type, string Remarks, int TitleId, int AuthorId, 
            int PublisherId, out int CurrentAccNo,int AccNo,int DepartmentId,string InvoiceNo, string InvoiceDate, 
            string NoOfPages, double Discount, string Size, int Language, int SubjectId, string Prefix, string BookType, 
            int CourseId,string EncloseType,int EncloseItems,string Currency,string CallNo,string StrAuthorIds,
            string StrAuthorNames, bool Suffix, string StrDeptId, int PlaceId, string PlaceName)
        {
            ErrorMessage = string.Empty;
            CurrentAccNo = 0;
            CmdEmp = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.Int, 0, SlNo);
            AddParameter("@ClassNo", SqlDbType.VarChar, 20, ClassNo);
            AddParameter("@Title", SqlDbType.VarChar, 150, Title);
            AddParameter("@NoOfIssueBooks", SqlDbType.SmallInt, 0, NoOfIssues);
            AddParameter("@NoOfRefBooks", SqlDbType.SmallInt, 0, NoOfRefBooks);
            AddParameter("@Author", SqlDbType.VarChar, 30, Author);
            AddParameter("@Edition", SqlDbType.VarChar, 20, Edition);
            AddParameter("@Volume", SqlDbType.VarChar, 20, Volume);
            AddParameter("@Year", SqlDbType.SmallInt, 0, Year);
            AddParameter("@Publisher", SqlDbType.VarChar, 100, Publisher);
            AddParameter("@SupplierId", SqlDbType.SmallInt, 0, SupplierId);
            AddParameter("@ISBN", SqlDbType.VarChar, 20, ISBN);
            AddParameter("@Cost", SqlDbType.VarChar, 30, Cost);
            AddParameter("@RackNo", SqlDbType.VarChar, 10, RackNo);
            AddParameter("@SubRackNo", SqlDbType.VarChar, 10, SubRackNo);
            AddParameter("@Category", SqlDbType.Char, 2, Category);
            AddParameter("@Type", SqlDbType.Char, 1, Type);
            AddParameter("@Remarks", SqlDbType.VarChar, 400, Remarks);
            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);
            AddParameter("@AuthorId", SqlDbType.SmallInt, 0, AuthorId);
            AddParameter("@PublisherId", SqlDbType.SmallInt, 0, PublisherId);
            // Declared with a null value and switched to output a few lines below; it only carries
            // the procedure's result.
            AddParameter("@MaxAccNo", SqlDbType.Int, 0, null);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            // A positive AccNo is sent as @StartAccNo; zero or less leaves it off.
            if (AccNo > 0)
            {
                AddParameter("@StartAccNo", SqlDbType.Int, 0, AccNo);
            }
            CmdEmp.Parameters["@MaxAccNo"].Direction = ParameterDirection.Output;
            AddParameter("@InvoiceNo", SqlDbType.VarChar, 20, InvoiceNo);
            // An empty InvoiceDate leaves @InvoiceDate off rather than sending an empty string as
            // the date.
            if (InvoiceDate != "")
            {
                AddParameter("@InvoiceDate", SqlDbType.VarChar, 11, InvoiceDate);
            }
            AddParameter("@NoOfPages", SqlDbType.VarChar, 20, NoOfPages);
            AddParameter("@Discount", SqlDbType.Real, 0, Discount);
            AddParameter("@SizeAndBindingType", SqlDbType.VarChar, 10, Size);
            AddParameter("@Language", SqlDbType.TinyInt, 0, Language);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            if (Prefix != "")
                AddParameter("@Prefix", SqlDbType.VarChar, 4, Prefix);
            AddParameter("@BookType", SqlDbType.Char, 2, BookType);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // EncloseType of "" or "0" means nothing is enclosed; both enclosure parameters are
            // then left off, so EncloseItems is ignored.
            if (EncloseType != "" && EncloseType!="0")
            {
                AddParameter("@EncloseType",SqlDbType.Char,2,EncloseType);
                AddParameter("@NoOfEncloseItems", SqlDbType.SmallInt, 0, EncloseItems);
            }
            AddParameter("@Currency", SqlDbType.VarChar, 5, Currency);
            AddParameter("@CallNo", SqlDbType.VarChar, 20, CallNo);
            AddParameter("@StrAuthorIds", SqlDbType.VarChar, 50, StrAuthorIds);
            AddParameter("@StrAuthorNames", SqlDbType.VarChar, 200, StrAuthorNames);
            // Suffix is sent as a bit, and this overload is the one of the two that sends it.
            AddParameter("@IsApplySuffix", SqlDbType.Bit, 0, Suffix);
            AddParameter("@StrDeptIds", SqlDbType.VarChar, 50, StrDeptId);
            AddParameter("@placeid", SqlDbType.SmallInt, 0, PlaceId);
            AddParameter("@placename", SqlDbType.VarChar, 50, PlaceName);
            // Builds its own connection and transaction rather than calling SqlCommandExecution,
            // so the output parameter can be read from CmdEmp after the commit.
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.CommandText = "uspInsertUpdateBook";
                    CmdEmp.CommandType = CommandType.StoredProcedure;
                    CmdEmp.ExecuteNonQuery();
                    tranEmp.Commit();
                    // The output value is read only after Commit succeeds; an exception skips it,
                    // leaving CurrentAccNo at 0.
                    if (CmdEmp.Parameters["@MaxAccNo"].Value != DBNull.Value)
                    {
                        CurrentAccNo = Convert.ToInt32(CmdEmp.Parameters["@MaxAccNo"].Value.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // Rollback happens before the message is stored; after Commit the
                    // transaction's Connection is null, which the check uses to skip an already
                    // finished transaction.
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return (ErrorMessage);
        }

        public string InsertUpdateBook(int SlNo, string ClassNo, string Title, string Author,
            string Edition, string Volume, int Year, string Publisher, int SupplierId, string ISBN, string Cost,
            string RackNo, string SubRackNo, string Category, Char Type, string Remarks, int TitleId, int AuthorId,
            int PublisherId, out int CurrentAccNo, string AccNo, int DepartmentId, string InvoiceNo, string InvoiceDate,
            string NoOfPages, double Discount, string Size, int Language, int SubjectId, string Prefix, string BookType,
            int CourseId, string EncloseType, int NoOfItems, string Currency, string CallNo, string StrAuthorIds,
            string StrAuthorNames, string StrDeptIds, int PlaceId, string PlaceName)
        {
            ErrorMessage = string.Empty;
            CurrentAccNo = 0;
            CmdEmp = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.Int, 0, SlNo);
            AddParameter("@ClassNo", SqlDbType.VarChar, 20, ClassNo);
            AddParameter("@Title", SqlDbType.VarChar, 150, Title);
            AddParameter("@Author", SqlDbType.VarChar, 30, Author);
            AddParameter("@Edition", SqlDbType.VarChar, 20, Edition);
            AddParameter("@Volume", SqlDbType.VarChar, 20, Volume);
            AddParameter("@Year", SqlDbType.SmallInt, 0, Year);
            AddParameter("@Publisher", SqlDbType.VarChar, 100, Publisher);
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@ISBN", SqlDbType.VarChar, 20, ISBN);
            AddParameter("@Cost", SqlDbType.VarChar, 30, Cost);
            AddParameter("@RackNo", SqlDbType.VarChar, 10, RackNo);
            AddParameter("@SubRackNo", SqlDbType.VarChar, 10, SubRackNo);
            AddParameter("@Category", SqlDbType.Char, 2, Category);
            // '-' means no type, so @Type is left off the call.
            if (Type != '-')
            {
                AddParameter("@Type", SqlDbType.Char, 1, Type);
            }
            AddParameter("@Remarks", SqlDbType.VarChar, 400, Remarks);
            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);
            AddParameter("@AuthorId", SqlDbType.SmallInt, 0, AuthorId);
            AddParameter("@PublisherId", SqlDbType.SmallInt, 0, PublisherId);
            AddParameter("@MaxAccNo", SqlDbType.Int, 0, null);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            // The output direction is still declared, although this overload never reads the value
            // back.
            CmdEmp.Parameters["@MaxAccNo"].Direction = ParameterDirection.Output;
            AddParameter("@InvoiceNo", SqlDbType.VarChar, 20, InvoiceNo);
            if (InvoiceDate != "")
            {
                AddParameter("@InvoiceDate", SqlDbType.VarChar, 11, InvoiceDate);
            }
            AddParameter("@NoOfPages", SqlDbType.VarChar, 20, NoOfPages);
            AddParameter("@Discount", SqlDbType.Real, 0, Discount);
            AddParameter("@SizeAndBindingType", SqlDbType.VarChar, 10, Size);
            AddParameter("@Language", SqlDbType.SmallInt, 0, Language);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            // The accession number goes through as text of up to 10 characters, as given by the
            // caller.
            AddParameter("@UpdateAccNo", SqlDbType.VarChar, 10, AccNo);
            if (Prefix != "")
                AddParameter("@Prefix", SqlDbType.VarChar, 4, Prefix);
            AddParameter("@BookType", SqlDbType.Char, 2, BookType);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // Unlike the first overload, only an empty EncloseType skips the enclosure parameters;
            // "0" is sent as a type.
            if (EncloseType != "")
            {
                AddParameter("@EncloseType", SqlDbType.Char, 2, EncloseType);
                AddParameter("@NoOfEncloseItems", SqlDbType.SmallInt, 0, NoOfItems);
            }
            AddParameter("@Currency", SqlDbType.VarChar, 5, Currency);
            AddParameter("@CallNo", SqlDbType.VarChar, 20, CallNo);
            AddParameter("@StrAuthorIds", SqlDbType.VarChar, 50, StrAuthorIds);
            AddParameter("@StrAuthorNames", SqlDbType.VarChar, 200, StrAuthorNames);
            AddParameter("@StrDeptIds", SqlDbType.VarChar, 50, StrDeptIds);
            AddParameter("@placeid", SqlDbType.SmallInt, 0, PlaceId);
            AddParameter("@placename", SqlDbType.VarChar, 50, PlaceName);
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.CommandText = "uspInsertUpdateBook";
                    CmdEmp.CommandType = CommandType.StoredProcedure;
                    CmdEmp.ExecuteNonQuery();
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return (ErrorMessage);
        }
        /// <summary>
        /// Imports one book from names rather than ids, sending subject, department, supplier and
        /// course as text, and returns the serial number through SerialNo.
        /// </summary>
        public string ImportBooks(string ClassNo, string Title, string Edition, string Volume, int Year, string Publisher,
            string ISBN, string Cost, string RackNo, string SubRackNo, string Category, string Remarks, string InvoiceNo,
            string InvoiceDate, string NoOfPages, double Discount, string Size, int Language, string Prefix, string BookType,
            string EncloseType, int NoOfItems, string Currency, string CallNo, string StrAuthorNames, string Course, string SubjectName, 
            string DeptName,string SupplierName,out int SerialNo,int IssueBooks,int RefBooks,int StartAccNo, 
            bool Suffix, int DepartmentId, string PublisherPlace,string DepartmentIds)
        {
            SerialNo = 0;
            CmdEmp = new SqlCommand();
            // @SlNo starts as 0 and is switched to InputOutput below, so the procedure receives 0
            // and can send back the new serial number in the same parameter.
            AddParameter("@SlNo", SqlDbType.Int, 0, 0);
            AddParameter("@ClassNo", SqlDbType.VarChar, 20, ClassNo);
            AddParameter("@Title", SqlDbType.VarChar, 150, Title);
            AddParameter("@Edition", SqlDbType.VarChar, 20, Edition);
            AddParameter("@Volume", SqlDbType.VarChar, 20, Volume);
            AddParameter("@Year", SqlDbType.SmallInt, 0, Year);
            AddParameter("@Publisher", SqlDbType.VarChar, 100, Publisher);
            AddParameter("@ISBN", SqlDbType.VarChar, 20, ISBN);
            AddParameter("@Cost", SqlDbType.VarChar, 30, Cost);
            AddParameter("@RackNo", SqlDbType.VarChar, 10, RackNo);
            AddParameter("@SubRackNo", SqlDbType.VarChar, 10, SubRackNo);
            AddParameter("@Category", SqlDbType.Char, 2, Category);
            AddParameter("@Remarks", SqlDbType.VarChar, 400, Remarks);
            AddParameter("@InvoiceNo", SqlDbType.VarChar, 20, InvoiceNo);
            if (InvoiceDate != "")
            {
                AddParameter("@InvoiceDate", SqlDbType.VarChar, 11, InvoiceDate);
            }
            AddParameter("@NoOfPages", SqlDbType.VarChar, 20, NoOfPages);
            AddParameter("@Discount", SqlDbType.Real, 0, Discount);
            AddParameter("@SizeAndBindingType", SqlDbType.VarChar, 10, Size);
            AddParameter("@Language", SqlDbType.TinyInt, 0, Language);
            if (Prefix != "")
                AddParameter("@Prefix", SqlDbType.VarChar, 4, Prefix);
            AddParameter("@BookType", SqlDbType.Char, 2, BookType);
            if (EncloseType != "")
            {
                AddParameter("@EncloseType", SqlDbType.Char, 2, EncloseType);
                AddParameter("@NoOfEncloseItems", SqlDbType.SmallInt, 0, NoOfItems);
            }
            AddParameter("@Currency", SqlDbType.VarChar, 5, Currency);
            AddParameter("@CallNo", SqlDbType.VarChar, 20, CallNo);
            // Author names are allowed up to 500 characters here, against 200 in the
            // InsertUpdateBook overloads.
            AddParameter("@StrAuthorNames", SqlDbType.VarChar, 500, StrAuthorNames);
            AddParameter("@SubjectName", SqlDbType.VarChar, 50, SubjectName);
            AddParameter("@DepartmentName", SqlDbType.VarChar, 50, DeptName);
            AddParameter("@SupplierName", SqlDbType.VarChar, 50, SupplierName);
            AddParameter("@NoOfIssueBooks",SqlDbType.SmallInt,0,IssueBooks);
            AddParameter("@NoOfRefBooks",SqlDbType.SmallInt,0,RefBooks);
            // An empty Course leaves @Course off the call.
            if (Course != "")
            {
                AddParameter("@Course",SqlDbType.VarChar,10,Course);
            }
            AddParameter("@StartAccNo",SqlDbType.Int,0,StartAccNo);
            AddParameter("@IsApplySuffix",SqlDbType.Bit,0,Suffix);
            AddParameter("@departmentid",SqlDbType.TinyInt,0,DepartmentId);
            AddParameter("@publisherplace",SqlDbType.VarChar,50,PublisherPlace);
            AddParameter("@StrDeptIds",SqlDbType.VarChar,100,DepartmentIds);
            CmdEmp.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
            // Runs through SqlCommandExecution, so any failure surfaces only in the returned
            // ErrorMessage.
            SqlCommandExecution(CommandType.StoredProcedure, "uspImportBooks");
            // Reads the value left on CmdEmp after execution; DBNull leaves SerialNo at 0.
            if (CmdEmp.Parameters["@SlNo"].Value != DBNull.Value)
            {
                SerialNo = Convert.ToInt32(CmdEmp.Parameters["@SlNo"].Value);
            }            
            return (ErrorMessage);
        }
        /// <summary>
        /// The caller supplies the complete SQL statement, which is run as plain text with no
        /// parameters added.
        /// </summary>
        public string DeleteLibraryBooksAndAccNos(string DeleteQuery)
        {
            CmdEmp = new SqlCommand();
            SqlCommandExecution(CommandType.Text, DeleteQuery);
            return (ErrorMessage);
        }
        /// <summary>
        /// Deletes one book copy by accession number of up to 10 characters, reporting any failure
        /// in ErrorMessage.
        /// </summary>
        public string DeleteBookByAccNo(string AccNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteLibraryBookByAccNo");
            return (ErrorMessage);
        }
        /// <summary>
        /// Returns the book's details in dtEmp and its issue status through the out parameter;
        /// IsForIssue is passed to the procedure as a bit.
        /// </summary>
        public DataTable GetBookDetails(string AccNo,out Char IssueStatus,bool IsForIssue)
        {
            // An out parameter must be assigned before any return path, which this line ensures
            // before the database call.
            IssueStatus = 'N';
            CmdEmp = new SqlCommand();
            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            // Declared with a null value and set as a one-character output below, so the procedure
            // fills it.
            AddParameter("@IssueStatus", SqlDbType.Char, 1, null);
            AddParameter("@IsForIssue",SqlDbType.Bit,0,IsForIssue);
            CmdEmp.Parameters["@IssueStatus"].Direction = ParameterDirection.Output;
            FillDataTable("uspGetBookDetailsByAccNo");
            // Char.Parse accepts exactly one character, so this relies on the procedure setting
            // @IssueStatus; an empty or DBNull value throws FormatException here.
            IssueStatus = Char.Parse(CmdEmp.Parameters["@IssueStatus"].Value.ToString());
            return (dtEmp);
        }
        /// <summary>
        /// AccNos carries several accession numbers in one string of up to 50 characters, given
        /// together with the borrowing student's id.
        /// </summary>
        public DataSet GetBooksForIssue(string AccNos,int StudentId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@StrAccNos", SqlDbType.VarChar, 50, AccNos);
            AddParameter("@studentid", SqlDbType.Int, 0, StudentId);
            FillDataSet("uspGetBooksForIssue");
            return (dsEmp);
        }
        public DataTable GetBookDetails(string AccNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            AddParameter("@IssueStatus", SqlDbType.Char, 1, null);
            AddParameter("@IsForIssue", SqlDbType.Bit, 0, false);
            CmdEmp.Parameters["@IssueStatus"].Direction = ParameterDirection.Output;
            FillDataTable("uspGetBookDetailsByAccNo");
            return (dtEmp);
        }
        #endregion
        #endregion
    }
}
