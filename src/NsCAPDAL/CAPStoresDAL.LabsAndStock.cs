/*
 * Wraps the database calls for exam expenditures, fee refunds, cheque status, goods receipts,
 * vehicle bills, department labs and consumables, and store categories, items and stock. Each
 * method builds a fresh shared CmdCAP and adds parameters with AddParameter. It then either hands
 * off to SqlCommandExecution, FillDataTable or FillDataSet, or opens its own connection on
 * ConStrng. The multi-step writers (refunds, department receipts, consumable links) run every step
 * on one connection inside tranCAP, roll back on any exception and return the exception text
 * through ErrorMessage. Because CmdCAP, ConCAP, tranCAP, dt and DsCAP are shared members,
 * overlapping calls on one instance would overwrite each other's command and results.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace NsCAPDAL
{
    public partial class CAPStoresDAL : IDisposable
    {
        #region Expenditures

        /// <summary>
        /// Inserts one exam expenditure through uspInsertUpdateExamExpenditures. The new id comes
        /// back through ExpId, and the returned string is whatever ErrorMessage holds after
        /// SqlCommandExecution.
        /// </summary>
        public string InsertExamExpenditureDetails(int ExpAmount,DateTime ExpDate,string PayMethod, int BankId,
            string DDNo, string Branch, DateTime DDDate, string Narration, string PaidTo,string PaidFrom, out int ExpId)
        {
            // An out parameter must be assigned on every path, so zero stands until the
            // procedure's value is read back.
            ExpId = 0;   
            CmdCAP = new SqlCommand();
            // @ExpId goes in as 0 and is switched to InputOutput below, so the procedure both
            // receives it and writes the new id into it.
            AddParameter("@ExpId",SqlDbType.Int,4,0);
            AddParameter("@ExpAmount",SqlDbType.Int,4,ExpAmount);
            // Both dates are sent as text in four-digit-year, two-digit-month, two-digit-day form.
            // That is ten characters, which fits the VarChar(11) slot, and the time of day is
            // dropped.
            AddParameter("@ExpDate",SqlDbType.VarChar,11,ExpDate.ToString("yyyy-MM-dd"));
            AddParameter("@PayMethod",SqlDbType.Char,2,PayMethod);
            AddParameter("@BankId",SqlDbType.TinyInt,0,BankId);
            AddParameter("@DDNo",SqlDbType.VarChar,20,DDNo);
            AddParameter("@Branch",SqlDbType.VarChar,50,Branch);
            AddParameter("@DDDate",SqlDbType.VarChar,11,DDDate.ToString("yyyy-MM-dd"));
            AddParameter("@Narration",SqlDbType.VarChar,200,Narration);
            AddParameter("@PaidTo",SqlDbType.VarChar,50,PaidTo);
            AddParameter("@PaidFrom", SqlDbType.VarChar, 1, PaidFrom);
            // The direction must be set before execution; otherwise the value read back would
            // remain the input 0.
            CmdCAP.Parameters["@ExpId"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecution(CommandType.StoredProcedure,"uspInsertUpdateExamExpenditures");
            // If the procedure leaves @ExpId as DBNull, ToString gives an empty string and
            // int.Parse throws.
            ExpId = int.Parse(CmdCAP.Parameters["@ExpId"].Value.ToString());
            return ErrorMessage;
        }
        /// <summary>
        /// Fetches exam-cell expenditures between two dates. The date strings are bound to
        /// SmallDateTime parameters, so they must convert to dates when the command runs.
        /// </summary>
        public DataTable GetExamCellExpenditure(string FromDate,string ToDate, char PaidFrom)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate",SqlDbType.SmallDateTime,0,FromDate);
            AddParameter("@ToDate",SqlDbType.SmallDateTime,0,ToDate);
            // Any PaidFrom other than 'B' adds a @PaidFrom filter. 'B' leaves that parameter off
            // the call entirely.
            if (PaidFrom != 'B')
            {
                AddParameter("@PaidFrom", SqlDbType.Char, 1, PaidFrom);
            }
            // FillDataTable runs the procedure on CmdCAP, and the method then returns the shared
            // dt field.
            FillDataTable("uspGetExamExpenditures");
            return dt;
        }
        #endregion
        #region Refund

       /// <summary>
       /// Runs the caller's UpdateQuery, then writes one accounts expenditure per refund row, all
       /// in a single transaction. It returns an empty string on success or the exception message.
       /// </summary>
       public string SaveRefundFee_Old(string RollNo,double Amount,string Narration, string UpdateQuery,int UserId,int StudentId,            
            DataTable DtRefundFees)
        {
            // Reset so that a message left by an earlier call is not returned after a successful
            // run.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // UpdateQuery runs as plain text with no parameters of its own, so it must be a
            // complete statement.
            CmdCAP.CommandType = CommandType.Text;
            CmdCAP.CommandText = UpdateQuery;
            // ConCAP is assigned in the using statement, so the connection is disposed when the
            // block exits, whether or not a commit happened.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    #region Handle Transaction

                    ConCAP.Open();
                    // The transaction is attached to the command before the first execution.
                    // SqlClient refuses to run a command on a connection with a pending
                    // transaction unless the command carries it.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();

                    #endregion

                    #region Save Expenditure

                    // Payment date is today's date from General.ConvertUTCTimeToIndianTime,
                    // formatted as day, three-letter month and four-digit year. That is 2+1+3+1+4
                    // = 11 characters, exactly the VarChar(11) size of @DOP.
                    string doq = General.ConvertUTCTimeToIndianTime().Date.ToString("dd-MMM-yyyy");
                    //Parameters for each refund fee
                    AddParameter("@SlNo", SqlDbType.Int, 0, 0);
                    // @ExpenditureId is a fixed 255 for every refund row.
                    AddParameter("@ExpenditureId", SqlDbType.TinyInt, 0, 255);
                    AddParameter("@Amount", SqlDbType.Real, 0, 0);
                    AddParameter("@DOP", SqlDbType.VarChar, 11, doq);
                    AddParameter("@PayMethod", SqlDbType.Char, 2, "CA");
                    AddParameter("@BankId", SqlDbType.VarChar, 50,"0");
                    AddParameter("@DDNo", SqlDbType.VarChar, 20, "");
                    AddParameter("@Branch", SqlDbType.VarChar, 50, "");
                    AddParameter("@DDDate", SqlDbType.VarChar, 11, "");
                    AddParameter("@PaidTo", SqlDbType.VarChar, 50, RollNo);
                    AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
                    AddParameter("@Narration", SqlDbType.VarChar, 100, string.Empty);
                    AddParameter("@refundslno", SqlDbType.Int, 0, 0);
                    CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
                    // The same command that ran the text query is switched to the stored
                    // procedure; the parameters added above now go with that call.
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspInsertUpdateAccExpenditures";
                    // Parameters are built once, and only three values change per row. Each row of
                    // DtRefundFees must have RefundAmount, Narration and SerialNo columns. An
                    // empty table runs no inserts, so only the update query is committed.
                    foreach (DataRow dr in DtRefundFees.Rows)
                    {
                        CmdCAP.Parameters["@Amount"].Value = dr["RefundAmount"];
                        CmdCAP.Parameters["@Narration"].Value = dr["Narration"];
                        CmdCAP.Parameters["@refundslno"].Value = dr["SerialNo"];
                        CmdCAP.ExecuteNonQuery();
                    }

                    #endregion

                    // Commit happens only after every row succeeded. A failure on any row lands in
                    // the catch, and the update query is undone with it.
                    tranCAP.Commit();
                   
                }
                catch (Exception e)
                {
                    // Rollback runs only while the transaction still has a connection. After a
                    // commit or rollback, Transaction.Connection is null and the guard skips it.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    // Failures are returned as text rather than rethrown, so callers must check
                    // the string.
                    ErrorMessage = e.Message;
                    
                }
            }
            return ErrorMessage;
        }
        #endregion 
       /// <summary>
       /// In one transaction, runs UpdateQuery, creates a refund header with uspSaveRefundDetails,
       /// writes one accounts expenditure per refund row, and bulk-copies the row links into
       /// tblRefundDetails. It returns an empty string on success or the exception message.
       /// </summary>
       public string SaveRefundFee(string RollNo, double Amount, string Narrations, string UpdateQuery, int UserId, int StudentId, DataTable DtRefundFees, 
           string PMode, string ChqNo, int BankId, string ChqDate, string RefundDate, string Narration)
       {
           ErrorMessage = "";
           CmdCAP = new SqlCommand();
           CmdCAP.CommandType = CommandType.Text;
           CmdCAP.CommandText = UpdateQuery;
           using (ConCAP = new SqlConnection(ConStrng))
           {
               try
               {
                   #region Handle Transaction

                   ConCAP.Open();
                   tranCAP = ConCAP.BeginTransaction();
                   CmdCAP.Connection = ConCAP;
                   CmdCAP.Transaction = tranCAP;
                   // Cleared so the text query runs with no parameters attached.
                   CmdCAP.Parameters.Clear();
                   CmdCAP.ExecuteNonQuery();

                   #endregion
                   #region Add Refund Details
                   // An empty RefundDate falls back to today's date from
                   // General.ConvertUTCTimeToIndianTime in dd-MMM-yyyy form. Any other value is
                   // passed through unchanged to both the header and the expenditures.
                   string doq = RefundDate;
                   if (RefundDate == string.Empty)
                   {
                       doq = General.ConvertUTCTimeToIndianTime().Date.ToString("dd-MMM-yyyy");
                   }
                   CmdCAP.Parameters.Clear();
                   
                   // @RefIdOut carries the new refund header id back once uspSaveRefundDetails has
                   // run.
                   AddParameter("@RefIdOut", SqlDbType.Int, 0, 0);
                   CmdCAP.Parameters["@RefIdOut"].Direction = ParameterDirection.InputOutput;
                   
                   // Cash ("CA") sends neither cheque number nor bank. Any other mode sends the
                   // cheque number, and the bank only when BankId is positive; for example, a
                   // non-cash mode with BankId 0 sends @ChequeNo alone.
                   if (PMode != "CA")
                   {
                       AddParameter("@ChequeNo", SqlDbType.VarChar, 50, ChqNo);
                       if (BankId > 0)
                       {
                           AddParameter("@BankId", SqlDbType.TinyInt, 0, BankId);
                       }
                   }
                   AddParameter("@RefundDate", SqlDbType.VarChar, 50, doq);
                   AddParameter("@Narration", SqlDbType.VarChar, 150, Narration);
                   
                   CmdCAP.CommandType = CommandType.StoredProcedure;
                   CmdCAP.CommandText = "uspSaveRefundDetails";
                   CmdCAP.ExecuteNonQuery();
                   // The header id is read back here and stamped into every refund row below.
                   // Convert.ToInt32 throws on a DBNull output, which would roll the whole
                   // transaction back.
                   int RefNo = Convert.ToInt32(CmdCAP.Parameters["@RefIdOut"].Value);
                   #endregion
                   #region Save Expenditure

                   
                   //Parameters for each refund fee
                   CmdCAP.Parameters.Clear();
                   // Unlike the cash-only path above, these parameters carry the chosen pay mode,
                   // the cheque number and date, and the same date used for the header.
                   AddParameter("@SlNo", SqlDbType.Int, 0, 0);
                   AddParameter("@ExpenditureId", SqlDbType.TinyInt, 0, 255);
                   AddParameter("@Amount", SqlDbType.Real, 0, 0);
                   AddParameter("@DOP", SqlDbType.VarChar, 11, doq);
                   AddParameter("@PayMethod", SqlDbType.Char, 2, PMode);
                   // BankId is sent for every mode here, including cash, bound as a VarChar.
                   AddParameter("@BankId", SqlDbType.VarChar, 50, BankId);
                   AddParameter("@DDNo", SqlDbType.VarChar, 50, ChqNo);
                   AddParameter("@Branch", SqlDbType.VarChar, 50, string.Empty);
                   AddParameter("@DDDate", SqlDbType.VarChar, 11, ChqDate);
                   AddParameter("@PaidTo", SqlDbType.VarChar, 50, RollNo);
                   AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
                   AddParameter("@Narration", SqlDbType.VarChar, 100, Narration);
                   AddParameter("@refundslno", SqlDbType.Int, 0, 0);
                   CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
                   CmdCAP.CommandType = CommandType.StoredProcedure;
                   CmdCAP.CommandText = "uspInsertUpdateAccExpenditures";
                   foreach (DataRow dr in DtRefundFees.Rows)
                   {
                       CmdCAP.Parameters["@Amount"].Value = dr["RefundAmount"];
                        // Every expenditure row uses the single Narration argument; the per-row
                        // narration column is not read.
                        CmdCAP.Parameters["@Narration"].Value = Narration;
                       CmdCAP.Parameters["@refundslno"].Value = dr["SerialNo"];
                       // Writes the header id into the caller's table, which needs a RefNo column.
                       // These values stay in DtRefundFees even if the transaction later rolls
                       // back.
                       dr["RefNo"] = RefNo;
                       CmdCAP.ExecuteNonQuery();
                   }

                   DtRefundFees.AcceptChanges();
                   CmdCAP.Parameters.Clear();
                   // The bulk copy joins the same connection and transaction, so its rows commit
                   // or roll back together with the inserts above.
                   SqlBulkCopy bcopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                   bcopy.BatchSize = 20;
                   bcopy.BulkCopyTimeout = 30;
                   bcopy.DestinationTableName = "tblRefundDetails";
                   // With explicit mappings, only three columns are copied: RefNo to RefNo,
                   // SerialNo to FeeDuesSlno, and RefundAmount to Amount. Any other columns in the
                   // table are ignored.
                   bcopy.ColumnMappings.Add("RefNo", "RefNo");
                   bcopy.ColumnMappings.Add("SerialNo", "FeeDuesSlno");
                   bcopy.ColumnMappings.Add("RefundAmount", "Amount");
                   bcopy.WriteToServer(DtRefundFees);

                   #endregion

                   tranCAP.Commit();

               }
               catch (Exception e)
               {
                   if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                   ErrorMessage = e.Message;

               }
           }
           return ErrorMessage;
       }
        #region Common Functions

        public double GetOpeningBalance(DateTime date)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@date", SqlDbType.DateTime, 0, date);
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetCarryForwardAmount";
            double returnValue=0;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.Connection = ConCAP;
                ConCAP.Open();
                returnValue =  Convert.ToDouble(CmdCAP.ExecuteScalar());
            }
            return returnValue;
        }
        /// <summary>
        /// Runs whatever SQL text it is given, with the default Text command type, and returns the
        /// first column of the first row. It returns null when there are no rows, and errors
        /// propagate to the caller.
        /// </summary>
        public object GetValue(string st)
        {
            CmdCAP = new SqlCommand();
            //set command text
            CmdCAP.CommandText = st;
            object returnValue=null;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.Connection = ConCAP;
                ConCAP.Open();
                returnValue = CmdCAP.ExecuteScalar();
                
            }
            return returnValue;

        }
        /// <summary>
        /// Runs SQL text and binds the resulting reader to the dropdown. DataBind must stay inside
        /// the using block because it reads the rows while the connection is still open. Text and
        /// value fields come from the dropdown's own settings.
        /// </summary>
        public void FillDropDown(string st, DropDownList ddl)
        {
            CmdCAP = new SqlCommand();

            CmdCAP.CommandText = st;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.Connection = ConCAP;
                ConCAP.Open();
                DrCAP = CmdCAP.ExecuteReader();
                ddl.DataSource = DrCAP;
                ddl.DataBind();
            }
        }
        #endregion
        #region Common Functions
        /// <summary>
        /// Lists college banks through uspGetCollegeBanks and returns the shared dt afterwards.
        /// </summary>
        public DataTable GetCollegeBanks()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetCollegeBanks");
            return dt;
        }


        #endregion

        #region Cheques
        /// <summary>
        /// Passes the expenditure id to uspUpdateAccIssuedCheques; the result is ErrorMessage as
        /// left by SqlCommandExecution.
        /// </summary>
        public string UpdateIssuedCheques(int expid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@expid", SqlDbType.Int, 0, expid);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateAccIssuedCheques");
            return ErrorMessage;
        }

        /// <summary>
        /// Sends status and remarks for one received cheque; status is sized VarChar(10) and
        /// remarks VarChar(50).
        /// </summary>
        public string UpdateReceivedCheques(int recid, string status, string remarks)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@recid", SqlDbType.Int, 0, recid);
            AddParameter("@status", SqlDbType.VarChar, 10, status);
            AddParameter("@remarks", SqlDbType.VarChar, 50, remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateAccReceivedCheques");
            return ErrorMessage;
        }
        #endregion

        #region Purchase room related goods

        /// <summary>
        /// Saves a receipt header and its item rows in one transaction. For DeptType 'C', it also
        /// sends the rows as XML to uspUpdateCentralStoresStock. ReceiptId goes in and the
        /// procedure's value comes back as InputOutput.
        /// </summary>
        public string InsertUpdateDeptReceipts(int ReceiptId,int POId,string BillNo,string BillDate,string DCNo,
            string DCDate,DataTable dtReceipts,char DeptType,int total, int miscCharges)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@ReceiptId", SqlDbType.SmallInt, 0, ReceiptId);
            AddParameter("@POId",SqlDbType.SmallInt,0,POId);
            AddParameter("@BillNo",SqlDbType.VarChar,20,BillNo);
            AddParameter("@BillDate",SqlDbType.VarChar,11,BillDate);
            AddParameter("@DCNo",SqlDbType.VarChar,20,DCNo);
            AddParameter("@DCDate",SqlDbType.VarChar,11,DCDate);
            AddParameter("@Total",SqlDbType.Int,0,total);
            AddParameter("@MiscCharges",SqlDbType.Int,0,miscCharges);
            CmdCAP.Parameters["@ReceiptId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspInsertUpdateReceipts";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    #region Inserting into Receipts

                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.ExecuteNonQuery();
                    // From here on, ReceiptId holds the value the procedure wrote back, not the
                    // argument passed in.
                    ReceiptId = int.Parse(CmdCAP.Parameters["@ReceiptId"].Value.ToString());
                    // Every row of dtReceipts gets that id, so the table must have a ReceiptID
                    // column.
                    foreach (DataRow dr in dtReceipts.Rows)
                    {
                        dr["ReceiptID"] = ReceiptId;
                    }
                    dtReceipts.AcceptChanges(); ;
                    // No column mappings are given, so SqlBulkCopy copies columns by ordinal
                    // position. dtReceipts must therefore list its columns in tblReceiptDetails
                    // order. The copy shares tranCAP.
                    SqlBulkCopy bcopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bcopy.BatchSize = 20;
                    bcopy.BulkCopyTimeout = 30;
                    bcopy.DestinationTableName = "tblReceiptDetails";
                    bcopy.WriteToServer(dtReceipts);
                    bcopy.Close();

                    #endregion

                    // Only 'C' touches central stores stock; any other DeptType commits right
                    // after the detail rows.
                    if (DeptType == 'C')
                    {
                        // Packs the rows as XML with root element ReceiptsDs and one ReceiptsTable
                        // element per row. Adding the caller's table renames it, and the add
                        // throws if the table already belongs to another DataSet.
                        DataSet dsP = new DataSet();
                        dsP.DataSetName = "ReceiptsDs";
                        dtReceipts.TableName = "ReceiptsTable";
                        dsP.Tables.Add(dtReceipts);
                        string xmlP = dsP.GetXml();
                        // Clears the header parameters. The command type is still StoredProcedure
                        // from above, with the same connection and transaction.
                        CmdCAP.Parameters.Clear();
                        AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
                        // TransType is always 'R' from this method.
                        AddParameter("@TransType", SqlDbType.Char, 1,'R');
                        AddParameter("@XMLData", SqlDbType.Text, 0, xmlP);
                        CmdCAP.CommandText = "uspUpdateCentralStoresStock";
                        CmdCAP.ExecuteNonQuery();
                    }
                    tranCAP.Commit();
                }
                catch (Exception e)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = e.Message;
                }
            }

            return ErrorMessage;
        }
        #endregion
        #region Systems purchased goods

        /// <summary>
        /// Inserts a systems-purchase receipt in one procedure call, with the item rows passed as
        /// XML (root DsItems, one TblItems element per row). The caller's table is renamed and
        /// attached to the new DataSet.
        /// </summary>
        public string InsertSystemsReceipt(int POId,string BillNumber,string BillDate,
            double TotalValue,DataTable dtItems,string MisCharges)
        {
            dtItems.TableName = "TblItems";
            DataSet ds = new DataSet();
            ds.DataSetName = "DsItems";
            ds.Tables.Add(dtItems);
            CmdCAP = new SqlCommand();
            AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
            AddParameter("@BillNumber", SqlDbType.VarChar, 10, BillNumber);
            AddParameter("@BillDate", SqlDbType.VarChar, 11, BillDate);
            AddParameter("@TotalValue", SqlDbType.Real, 0, TotalValue);
            // A size of -1 binds the XML as varchar(max), so long item lists are not cut off.
            AddParameter("@XMLData", SqlDbType.VarChar, -1, ds.GetXml());
            // MisCharges arrives as a string but is bound to an Int parameter, so it must convert
            // to an integer when the command runs.
            AddParameter("@MisCharges", SqlDbType.Int, 0, MisCharges);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertSystemsReceipts");
            return ErrorMessage;
        }

        #endregion

        #region Transport expenditure
        /// <summary>
        /// Records a vehicle bill against an expense head through uspInsertVehicleExpenditure.
        /// VehicleId and ExpHeadId are TinyInt, so only 0 to 255 fit.
        /// </summary>
        public string InsertVehicleExpenditure(int VehicleId,int ExpHeadId,string BillNo,string BillDate,
            double BillAmt,string BilledBy,int misCharges)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ExpHeadId", SqlDbType.TinyInt, 0, ExpHeadId);
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@BillNumber", SqlDbType.VarChar, 10, BillNo);
            AddParameter("@BillDate", SqlDbType.VarChar, 11, BillDate);
            AddParameter("@BillAmount", SqlDbType.Real, 0, BillAmt);
            AddParameter("@BilledBy", SqlDbType.VarChar, 100, BilledBy);
            AddParameter("@MiscCharges", SqlDbType.Int, 0, misCharges);
            
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertVehicleExpenditure");
            return ErrorMessage;
        }
        #endregion

        #region Department Lab Details
        
        /// <summary>
        /// Returns FillDataTable's result directly instead of reading the dt field.
        /// </summary>
        public DataTable GetLabsByDepartment(int DepartmentId)
        {
            
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
           
            return FillDataTable("uspGetLabsList");
        }

        /// <summary>
        /// Saves a consumable through uspInsertUpdateDeleteConsumable in the mode given by
        /// TranMode, then replaces its equipment links with exactly the ids in EquipmentIds, all in
        /// one transaction.
        /// </summary>
        public string InsertUpdateDeleteConsumables(int ConsumableId,string ConsumableName,int UnitId,string[] EquipmentIds,string TranMode)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.VarChar, 1, TranMode);
            AddParameter("@ConsId", SqlDbType.Int, 0, ConsumableId);
            AddParameter("@ConsName", SqlDbType.VarChar, 100, ConsumableName);
            AddParameter("@UnitId", SqlDbType.Int, 0, UnitId);
            CmdCAP.Parameters["@ConsId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspInsertUpdateDeleteConsumable";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.ExecuteNonQuery();
                    // The procedure writes the consumable id back into @ConsId, so new records get
                    // their generated id here.
                    ConsumableId = int.Parse(CmdCAP.Parameters["@ConsId"].Value.ToString());

                    // This local table shadows the dt field. Its two Int16 columns convert the
                    // string ids on assignment, so a non-numeric id, or any id above 32767, throws
                    // and rolls back.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("equipmentid", typeof(Int16));
                    dt.Columns.Add("consumableid", typeof(Int16));
                    DataRow dr = null;
                    // One row per array entry; duplicate ids give duplicate rows, and an empty
                    // array gives none.
                    for (int i = 0; i < EquipmentIds.Length; i++)
                    {
                        dr = dt.NewRow();
                        dr["equipmentid"] = EquipmentIds[i];
                        dr["consumableid"] = ConsumableId;
                        dt.Rows.Add(dr);
                    }
                    dt.AcceptChanges();
                    // Puts the final id back into @ConsId for the delete below.
                    CmdCAP.Parameters["@ConsId"].Value = ConsumableId;
                    // Removes every existing link for this consumable before the insert, so an
                    // empty EquipmentIds leaves the consumable with no links. The other parameters
                    // stay attached, but the statement uses only @ConsId.
                    CmdCAP.CommandText = "Delete from tblequipmentwiseconsumables where ConsumableId=@ConsId";
                    CmdCAP.CommandType = CommandType.Text;
                    CmdCAP.ExecuteNonQuery();


                    // CheckConstraints makes the server enforce table constraints during the bulk
                    // insert. With no mappings, columns match by position: equipmentid first, then
                    // consumableid.
                    SqlBulkCopy bcopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    bcopy.BatchSize = 20;
                    bcopy.BulkCopyTimeout = 30;
                    bcopy.DestinationTableName = "tblequipmentwiseconsumables";
                    bcopy.WriteToServer(dt);
                    tranCAP.Commit();
                    bcopy.Close();

                }
                catch (Exception e)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = e.Message;

                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Deletes through the same procedure with mode 'D'. This method doesn't touch
        /// tblequipmentwiseconsumables itself.
        /// </summary>
        public string DeleteConsumable(int ConsumableId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char , 1, 'D');
            AddParameter("@ConsId", SqlDbType.Int, 0, ConsumableId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeleteConsumable");
            return ErrorMessage;
        }
        /// <summary>
        /// Inserts or updates a lab through uspInsertUpdateLab; LabId and DepartmentId are TinyInt.
        /// </summary>
        public string InsertUpdateLab(int LabId,int DepartmentId,string LabName)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@LabName", SqlDbType.VarChar, 100, LabName);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLab");
            return ErrorMessage;
        }

        public DataTable GetEquipmentListForAllDepartments()
        {
            CmdCAP = new SqlCommand();
            FillDataTable( "uspGetEquipmentListForAllDepts");
            return dt;
        }
        public DataSet GetConsumablesByDept(int DeptId)
        {
            CmdCAP = new SqlCommand();
            if (DeptId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DeptId);
                
            }
            FillDataSet("uspGetConsumablesByDept");
            return DsCAP;
        }
        
        public string DeleteLab(int LabId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteLab");
            return ErrorMessage;
        }

        /// <summary>
        /// DepartmentId is always sent, bound as TinyInt.
        /// </summary>
        public DataTable GetEquipmentListByDepartment(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            FillDataTable("uspGetEquipmentList");
            return dt;
        }
        /// <summary>
        /// An EquipmentId of 0 or less omits the filter. Positive values are bound as TinyInt, so
        /// they must be at most 255.
        /// </summary>
        public DataTable GetConsumables(int EquipmentId)
        {
            CmdCAP = new SqlCommand();
            if (EquipmentId > 0)
            {
                AddParameter("@EquipmentId", SqlDbType.TinyInt, 0, EquipmentId);
            }
            FillDataTable("uspGetConsumables");
            return dt;
        }

        #endregion

        #region Methods for Purchases from department

        public DataTable getSubCategories(int CatId)
        {
            CmdCAP = new SqlCommand();
            if (CatId > 0)
            {
                AddParameter("@CatId", SqlDbType.SmallInt, 0, CatId);
            }
            FillDataTable("uspGetStoresSubCategories");
            return dt;
        }
        /// <summary>
        /// Insert, update or delete is chosen by the one-character TranType passed to
        /// uspInsertUpdateDeleteSubCategory.
        /// </summary>
        public string InsertUpdateDeleteSubCategory(int SubCatId,string SubCatName,int CatId, string TranType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            AddParameter("@SubCatName", SqlDbType.VarChar, 200, SubCatName);
            AddParameter("@CatId", SqlDbType.SmallInt, 200, CatId);
            AddParameter("@TranType", SqlDbType.VarChar, 1, TranType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeleteSubCategory");

            return ErrorMessage;
        }
        /// <summary>
        /// Same pattern as the subcategory call, through uspInsertUpdateDeleteCategory.
        /// </summary>
        public string InsertUpdateDeleteCategory(int CatId, string CatName, string TranType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CatId", SqlDbType.SmallInt, 0, CatId);
            AddParameter("@CatName", SqlDbType.VarChar, 200, CatName);
            AddParameter("@TranType", SqlDbType.VarChar, 1, TranType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeleteCategory");

            return ErrorMessage;
        }
        public DataTable getCategories()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetStoresCategories");
            return dt;
        }
        public DataTable getCategories(string _Type)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Type", SqlDbType.VarChar, 1, _Type);
            FillDataTable("uspGetStoresCategories");
            return dt;
        }
        public DataTable getItemWiseStock(int ItemId )
        {
            CmdCAP = new SqlCommand();
            if (ItemId > 0)
            {
                AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            }
            FillDataTable("uspGetItemWiseStock");
            return dt;
        }
        public DataTable getStockAdjustmentsDetails()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetStockAdjustmentDetails");
            return dt;
        }
        /// <summary>
        /// Both ids are always sent, even when zero, unlike the optional filters elsewhere here.
        /// </summary>
        public DataTable getStockRegister(int CatId,int SubCatId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CatId", SqlDbType.Int, 0, CatId);
            AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            FillDataTable("uspGetStockRegister");
            return dt;
        }
        /// <summary>
        /// Sends the counted quantity for an item as a single-precision Real, together with the
        /// user id as text.
        /// </summary>
        public string UpdateStockWithActualStock(int ItemId, double ActQty, string UserId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            AddParameter("@ActQty", SqlDbType.Real, 0, ActQty);
            AddParameter("@UserId", SqlDbType.VarChar, 50, UserId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateStockWithActualStock");
            return ErrorMessage;
        }
        /// <summary>
        /// Passes an item and quantity to uspInsertStocks; Qty is bound as Real.
        /// </summary>
        public string SaveStocks(int ItemId, double Qty)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            AddParameter("@Qty", SqlDbType.Real, 0, Qty);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertStocks");
            return ErrorMessage;
        }
        public DataTable GetItemsByType(int CatId,int SubCatId)
        {
            CmdCAP = new SqlCommand();
            if (CatId > 0)
            {
                AddParameter("@CatId", SqlDbType.Int, 0, CatId);
            }
            if (SubCatId > 0)
            {
                AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            }
            FillDataTable("uspGetPurchaseOrderItems");
            return dt;
        }
        public DataTable GetItemsBySupplier(int SupplierId)
        {
            CmdCAP = new SqlCommand();
            if (SupplierId > 0)
            {
                AddParameter("@SupplierId", SqlDbType.Int, 0, SupplierId);
            }
            FillDataTable("uspGetStoresItemsBySupplier");
            return dt;
        }
        /// <summary>
        /// DeptId is always sent, while CatId, SubCatId and EquipmentId are added only when
        /// positive. Returns DsCAP after FillDataSet.
        /// </summary>
        public DataSet getItemsToPlaceIndent(int CatId, int SubCatId, int EquipmentId, int DeptId)
        {
            CmdCAP = new SqlCommand();
            if (CatId > 0)
            {
                AddParameter("@CatId", SqlDbType.Int, 0, CatId);
            }
            if (SubCatId > 0)
            {
                AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            }
            AddParameter("@DeptId", SqlDbType.Int, 0, DeptId);
            if (EquipmentId > 0)
            {
                AddParameter("@EquipmentId", SqlDbType.Int, 0, EquipmentId);
            }
            FillDataSet("uspGetItemsToPlaceAnIndent");
            return DsCAP;
        }
        /// <summary>
        /// Same filter rules as getItemsToPlaceIndent, against uspGetDepartmentStocks.
        /// </summary>
        public DataSet getDeptStocks(int CatId, int SubCatId, int EquipmentId,int DeptId)
        {
            CmdCAP = new SqlCommand();
            if (CatId > 0)
            {
                AddParameter("@CatId", SqlDbType.Int, 0, CatId);
            }
            if (SubCatId > 0)
            {
                AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            }
            AddParameter("@DeptId", SqlDbType.Int, 0, DeptId);
            if (EquipmentId > 0)
            {
                AddParameter("@EquipmentId", SqlDbType.Int, 0, EquipmentId);
            }
            FillDataSet("uspGetDepartmentStocks");
            return DsCAP;
        }
        /// <summary>
        /// Lists suppliers and returns the shared dt after FillDataTable.
        /// </summary>
        public DataTable GetSuppliers()
        {
           CmdCAP = new SqlCommand();
            FillDataTable("uspGetSuppliers");
            return dt;
        }

        #endregion
    }
}
