/*
 * Data-access methods for hostels, rooms, room types, accounts reports, transport and hostel
 * stores, each driving a SQL Server stored procedure through the shared command field CmdCAP.
 * Every method first replaces CmdCAP with a new SqlCommand so the parameters added next start from
 * an empty command, not one left by an earlier call. Read methods return the dt or DsCAP field
 * filled by FillDataTable or FillDataSet, and write methods return ErrorMessage. The stores
 * methods instead open their own connection and transaction in ConCAP and tranCAP, so a header
 * row, its detail rows and a stock check commit or roll back together. Because these fields are
 * shared instance state, one instance should not run two of these calls at once.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
namespace NsCAPDAL
{
    public partial class CAPStoresDAL : IDisposable
    {
        #region HOSTEL

        public string InsertUpdateHostel(int HostelId, string HostelName, string HostelType)
        {
            CmdCAP = new SqlCommand();
            if (HostelId > 0)
            {
                AddParameter("@HostelId", SqlDbType.Int, 0, HostelId);
            }
            AddParameter("@HostelName", SqlDbType.VarChar, 150, HostelName);
            AddParameter("@HostelType", SqlDbType.VarChar, 25, HostelType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostel");
            return ErrorMessage;
        }

        public string DeleteHostel(int HostelId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@HostelId", SqlDbType.Int, 0, HostelId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteHostel");
            return ErrorMessage;
        }

        public DataTable GetHostelsList()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetHostels");
            return dt;
        }

        public DataTable GetHostelsList(bool WithCapacity)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@WithCapacity", SqlDbType.Bit, 0, WithCapacity);
            FillDataTable("uspGetHostels");
            return dt;
        }

        public DataSet GetHostelsReportData(int HostelId, string RoomType)
        {
            CmdCAP = new SqlCommand();
            if (HostelId > 0)
            {
                AddParameter("@HostelId", SqlDbType.Int, 0, HostelId);
            }
            if (RoomType != "Both")
            {
                AddParameter("@RoomType", SqlDbType.VarChar, 25, RoomType);
            }
            FillDataSet("uspGetHostelsReportData");
            return DsCAP;
        }

        public DataTable GetHostelRoomTypes()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspgethostelroomtypes");
            return dt;
        }

        /// <summary>
        /// Mode 'D' sends only the mode and id; any other mode also sends the room type name and
        /// amount. TypeId is bound as TinyInt, so it must lie in 0 to 255.
        /// </summary>
        public string InsertUpdateHostelRoomType(char Mode, int TypeId, string RoomType, double Amount)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            AddParameter("@typeid", SqlDbType.TinyInt, 0, TypeId);
            if (Mode != 'D')
            {
                AddParameter("@roomtype", SqlDbType.VarChar, 20, RoomType);
                AddParameter("@roomamount", SqlDbType.Decimal, 0, Amount);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspsavehostelroomtype");
            return ErrorMessage;
        }

        public DataTable GetHostelRooms(int HostelId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@HostelId", SqlDbType.Int, 0, HostelId);
            FillDataTable("uspHostelRoomDetails");
            return dt;
        }

        /// <summary>
        /// Every value is always sent, including OldRoomNo beside RoomNo, so the procedure can
        /// match the existing room while RoomNo carries its new number. Both room numbers are bound
        /// with size 4, and the furniture counts and RoomType as TinyInt, which holds 0 to 255.
        /// </summary>
        public string InsertUpdateHostelRoom(char Mode, string RoomNo, int ReadingTables, int Chairs, int BedCots, int Lights, int Fans, bool InternetConnection, string Others, int HostelId, int RoomType, int Occupancy, string OldRoomNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@RoomNo", SqlDbType.VarChar, 4, RoomNo);
            AddParameter("@ReadingTable", SqlDbType.TinyInt, 0, ReadingTables);
            AddParameter("@Chair", SqlDbType.TinyInt, 0, Chairs);
            AddParameter("@BedCot", SqlDbType.TinyInt, 0, BedCots);
            AddParameter("@Light", SqlDbType.TinyInt, 0, Lights);
            AddParameter("@Fan", SqlDbType.TinyInt, 0, Fans);
            AddParameter("@InternetConnection", SqlDbType.Bit, 0, InternetConnection);
            AddParameter("@Others", SqlDbType.VarChar, 50, Others);
            AddParameter("@HostelId", SqlDbType.Int, 0, HostelId);
            AddParameter("@RoomType", SqlDbType.TinyInt, 0, RoomType);
            AddParameter("@RoomCapacity", SqlDbType.Int, 0, Occupancy);
            AddParameter("@oldroomno", SqlDbType.VarChar, 4, OldRoomNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelRoom");
            return ErrorMessage;
        }

        /// <summary>
        /// Runs the supplied text as a plain command with no parameters; the caller provides the
        /// whole statement.
        /// </summary>
        public string UpdateHaltRoute(string UpdateQuery)
        {
            CmdCAP = new SqlCommand();
            SqlCommandExecution(CommandType.Text, UpdateQuery);
            return ErrorMessage;
        }


        #endregion


        #region ACCOUNTS


        public DataSet GetDayBook(int HeadId, string ReportDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, ReportDate);
            if (HeadId > 0)
            {
                AddParameter("@HeadId", SqlDbType.SmallInt, 0, HeadId);
            }
            FillDataSet("uspGetDayBook");
            return DsCAP;
        }

        public DataSet GetDayBook(string ReportDate, out double CashOpeningBalance, out double BankOpeningBalance, out string Error, string ToDate, bool WithNarration)
        {
            // The out values are set first so they stay 0 when the procedure returns NULL balances
            // or the fill fails.
            CashOpeningBalance = 0;
            BankOpeningBalance = 0;
            // SmallDateTime keeps minutes, so appending " 11:59 PM" turns a date-only ToDate into
            // the last minute of that day and includes all of its entries.
            ToDate = ToDate + " 11:59 PM";
            Error = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@ondate", SqlDbType.SmallDateTime, 0, ReportDate);
            // Both balance parameters are seeded with 0 and switched to InputOutput below, so the
            // procedure can write the opening balances back into them.
            AddParameter("@cashopbalance", SqlDbType.Real, 0, 0);
            AddParameter("@bankopbalance", SqlDbType.Real, 0, 0);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@withnarration", SqlDbType.Bit, 0, WithNarration);
            CmdCAP.Parameters["@cashopbalance"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@bankopbalance"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspgetdaybooknew");
            if (CmdCAP.Parameters["@cashopbalance"].Value != DBNull.Value)
            {
                CashOpeningBalance = Convert.ToDouble(CmdCAP.Parameters["@cashopbalance"].Value);
            }
            if (CmdCAP.Parameters["@bankopbalance"].Value != DBNull.Value)
            {
                BankOpeningBalance = Convert.ToDouble(CmdCAP.Parameters["@bankopbalance"].Value);

            }
            Error = ErrorMessage;
            return DsCAP;
        }

        public DataSet GetProfitAndLoss(int HeadId, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate",  SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate",  SqlDbType.SmallDateTime, 0, ToDate);
            if (HeadId > 0)
            {
                AddParameter("@HeadId", SqlDbType.SmallInt, 0, HeadId);
            }
            FillDataSet("uspGetDayBook");
            return DsCAP;
        }

        #endregion


        #region TRANSPORT

        /// <summary>
        /// Both route and halt ids are always sent, including zero values.
        /// </summary>
        public DataTable GetEmployees_TransportSubscribed(int RouteId, int HaltId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RouteId", SqlDbType.Int, 0, RouteId);
            AddParameter("@HaltId", SqlDbType.Int, 0, HaltId);
            FillDataTable("uspGetEmpTransportSubscriptions");
            return dt;
        }

        #endregion


        #region HOSTEL FEE

        public DataTable GetReceipts(string FromDate, string ToDate, string RevenueId, int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            if (RevenueId != string.Empty)
            {
                AddParameter("@headid", SqlDbType.VarChar, 1000, RevenueId);
            }
            if (CourseId > 0)
            {
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            }
            FillDataTable("uspGetAccReceipts");
            return dt;
        }

        public DataTable GetBankTransactions(string BankACNo, string FromDate, string ToDate, out double OPBalance, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            // ErrorMessage is cleared first so a message left by an earlier call is not handed
            // back through ErrMsg.
            ErrorMessage = string.Empty;
            OPBalance = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@bankacno", SqlDbType.VarChar, 50, BankACNo);
            // The bank opening balance goes in as 0 and is made InputOutput so the procedure can
            // return it; a DBNull result leaves OPBalance at 0.
            AddParameter("@bankopbalance", SqlDbType.Real, 0, 0);
            CmdCAP.Parameters["@bankopbalance"].Direction = ParameterDirection.InputOutput;
            FillDataTable("uspgetbanktransactions");
            if (CmdCAP.Parameters["@bankopbalance"].Value != DBNull.Value)
            {
                OPBalance = Convert.ToDouble(CmdCAP.Parameters["@bankopbalance"].Value);
            }
            ErrMsg = ErrorMessage;
            return dt;
        }

        public DataTable GetExpenditureReport(string FromDate, string ToDate, int HeadId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            // HeadId 0 omits @headid; positive ids are bound as SmallInt.
            if (HeadId > 0)
            {
                AddParameter("@headid", SqlDbType.SmallInt, 0, HeadId);
            }
            FillDataTable("uspGetAccountsExpenditures");
            return dt;
        }

        public DataTable GetHostelersClassAttendance(int HostelId, string RoomNo)
        {
            CmdCAP = new SqlCommand();
            // HostelId 0 omits the hostel filter and the RoomNo "-" omits the room filter, so each
            // can be widened independently.
            if (HostelId > 0)
            {
                AddParameter("@hostelid", SqlDbType.SmallInt, 0, HostelId);
            }
            if (RoomNo != "-")
            {
                AddParameter("@roomno", SqlDbType.VarChar, 5, RoomNo);
            }
            FillDataTable("uspgethostelstudentsattendance");
            return dt;
        }

        public DataTable GetHostelStudents(int DeptId)
        {
            CmdCAP = new SqlCommand();
            // The report type is fixed to "E"; DeptId 0 omits @DeptId.
            AddParameter("@ReportType", SqlDbType.VarChar, 5, "E");
            if (DeptId > 0)
            {
                AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            }
            FillDataTable("uspGetHostelFeeDefaulters");
            return dt;
        }

        #endregion


        #region HOSTEL EMPLOYEE

        public DataTable GetEmployees_HostelSubscribed(int HostelId, string RoomId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@HostelId", SqlDbType.Int, 0, HostelId);
            AddParameter("@RoomId", SqlDbType.VarChar, 4, RoomId);
            // The brackets quote the procedure name as a SQL identifier.
            FillDataTable("[uspGetEmpHostelSubscriptions]");
            return dt;
        }

        #endregion


        #region ACADEMY HOSTEL


        public string checkRoomOccupancy(int HostelId, string RoomNo,out int ActOcc,out int CurOcc)
        {
            // Both counts start at 0 and are passed in as the input values of the InputOutput
            // parameters below.
            ActOcc = 0;
            CurOcc = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@RoomNo", SqlDbType.VarChar, 50, RoomNo);
            AddParameter("@HostelId", SqlDbType.SmallInt, 0, HostelId);
            AddParameter("@CurOcc", SqlDbType.Int, 0, CurOcc);
            AddParameter("@ActOcc", SqlDbType.Int, 0, ActOcc);
            CmdCAP.Parameters["@CurOcc"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@ActOcc"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecution(CommandType.StoredProcedure, "uspCheckOccupancy");
            if (CmdCAP.Parameters["@CurOcc"].Value != DBNull.Value)
            {
                // Each returned value goes through Convert.ToInt16, so a count outside -32768 to
                // 32767 throws OverflowException; a DBNull leaves the count at 0.
                CurOcc = Convert.ToInt16(CmdCAP.Parameters["@CurOcc"].Value);
            }
            if (CmdCAP.Parameters["@ActOcc"].Value != DBNull.Value)
            {
                ActOcc = Convert.ToInt16(CmdCAP.Parameters["@ActOcc"].Value);
            }
            return ErrorMessage;
        }

        public DataSet GetIngrediantReceipts(short Supplierid, string Fromdate, string Todate)
        {
            CmdCAP = new SqlCommand();
            if (Supplierid > 0)
            {
                AddParameter("@supplierid", SqlDbType.SmallInt, 0, Supplierid);
            }
            if (Fromdate != string.Empty && Todate != string.Empty)
            {
                AddParameter("@fromdate", SqlDbType.VarChar, 20, Fromdate);
                AddParameter("@todate", SqlDbType.VarChar, 20, Todate);
            }
            FillDataSet("uspgethosteingredientbilldetails");
            return DsCAP;
        }

        public DataSet GetIngrediantIssues(short Ingrediantid, string Fromdate, string Todate)
        {
            CmdCAP = new SqlCommand();
            if (Ingrediantid > 0)
            {
                AddParameter("@itemid", SqlDbType.SmallInt, 0, Ingrediantid);
            }
            if (Fromdate != string.Empty && Todate != string.Empty)
            {
                AddParameter("@fromdate", SqlDbType.VarChar, 20, Fromdate);
                AddParameter("@todate", SqlDbType.VarChar, 20, Todate);
            }
            FillDataSet("uspgethosteingredientissuedetails");
            return DsCAP;
        }

        #region STORES

        //ITEMS RECEIVING
        public string HostelItemsReceiving(int ReceiptId, string ReceiptDate, int SupplierId, string BillNumber, char Itemtype, DataTable dtItems)
        {
            // ErrorMessage is cleared so the return value reflects only this call; on success it
            // stays empty.
            ErrorMessage = string.Empty;
            // A positive ReceiptId updates that receipt ('U'); 0 inserts a new one ('I').
            char Mode = (ReceiptId > 0) ? 'U' : 'I';
            CmdCAP = new SqlCommand();
            AddParameter("@ReceiptId", SqlDbType.Int, 0, ReceiptId);
            AddParameter("@ReceiptDate", SqlDbType.VarChar, 11, ReceiptDate);
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@BillNumber", SqlDbType.VarChar, 10, BillNumber);
            AddParameter("@ItemsType", SqlDbType.Char, 1, Itemtype);
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            // @ReceiptId is InputOutput so an insert can return the id the procedure generates.
            CmdCAP.Parameters["@ReceiptId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspInsertHostelItemReceipt";
            // The connection is opened here rather than through the shared helpers so the header,
            // the bulk copy of detail rows and the stock check share one transaction.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // Only for an insert is the new id read and written into every detail row's
                    // receiptid column, linking them to the header; if the procedure returns
                    // DBNull the rows keep ReceiptId 0. For an update the rows must already carry
                    // their receipt id.
                    if (ReceiptId == 0)
                    {
                        if (CmdCAP.Parameters["@ReceiptId"].Value != DBNull.Value)
                        {
                            ReceiptId = Convert.ToInt32(CmdCAP.Parameters["@ReceiptId"].Value);
                        }
                        foreach (DataRow dr in dtItems.Rows)
                        {
                            dr["receiptid"] = ReceiptId;
                        }
                        // AcceptChanges commits the stamped values as each row's current state
                        // before the copy.
                        dtItems.AcceptChanges();
                    }
                    // The bulk copy joins the open transaction, so a later failure also removes
                    // these rows. With no column mappings, SqlBulkCopy matches columns by
                    // position, so dtItems must follow tblHostelReceiptDetails's column order.
                    SqlBulkCopy objBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objBulk.DestinationTableName = "tblHostelReceiptDetails";
                    objBulk.WriteToServer(dtItems);
                    // After an update, the parameters are cleared and only @mode is sent to the
                    // quantity check; an error raised there is caught below and rolls back the
                    // header and detail rows.
                    if (Mode == 'U')
                    {
                        CmdCAP.Parameters.Clear();
                        AddParameter("@mode", SqlDbType.Char, 1, Mode);
                        CmdCAP.CommandText = "uspcheckhostelavailablequantity";
                        CmdCAP.ExecuteNonQuery();
                    }
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                    // SqlTransaction.Connection is null once a transaction has been committed or
                    // rolled back, so this check skips rollback when the transaction already
                    // finished or, when Open failed, when tranCAP still holds a finished
                    // transaction from an earlier call.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        //ITEMS RECEIVING
        public DataTable GetHostelReceipts(string FromDate, string ToDate)
        {
            // Both dates are always sent as SmallDateTime bounds.
            CmdCAP = new SqlCommand();
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            FillDataTable("uspsearchhostelreceipts");
            return dt;
        }

        public DataTable GetHostelReceiptDetails(int ReceiptId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@receiptid", SqlDbType.Int, 0, ReceiptId);
            FillDataTable("uspgethostelreceiptdetails");
            return dt;
        }

        public DataTable GetHostelGeneralItemsToIssue(int CategoryId)
        {
            CmdCAP = new SqlCommand();
            // The single CategoryId is sent through the text parameter @cateoryids of the same
            // stock register procedure that GetHostelStockRegister calls with a text list.
            AddParameter("@cateoryids", SqlDbType.VarChar, 100,CategoryId);
            FillDataTable("uspgethostelstockregister");
            return dt;
        }

        //ITEMS ISSUE
        public string HostelItemsIssue(int IssueId, string IssueDate, char ItemType, DataTable dtItems)
        {
            // ErrorMessage is cleared so an empty return means success.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // IssueId 0 inserts a new issue ('I'); any other value updates it ('U').
            char Mode = (IssueId == 0) ? 'I' : 'U';
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            AddParameter("@IssueId", SqlDbType.Int, 0, IssueId);
            AddParameter("@IssueDate", SqlDbType.VarChar, 11, IssueDate);
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            // @IssueId is InputOutput so an insert can read back the generated id.
            CmdCAP.Parameters["@IssueId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspInsertHostelItemsIssue";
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
                    // On insert the generated id is stamped into every detail row; if the
                    // procedure returns DBNull, IssueId stays 0 and the check below refuses to
                    // write rows.
                    if(IssueId == 0)
                    {
                        if (CmdCAP.Parameters["@IssueId"].Value != DBNull.Value)
                        {
                            IssueId = Convert.ToInt32(CmdCAP.Parameters["@IssueId"].Value);
                        }
                        foreach (DataRow dr in dtItems.Rows)
                        {
                            dr["IssueId"] = IssueId;
                        }
                        dtItems.AcceptChanges();
                    }                    
                    // Detail rows are bulk copied only under a positive issue id; the copy matches
                    // tblHostelIssueDetails's columns by position and joins the transaction, and
                    // an update is followed by the quantity check with only @mode before
                    // committing.
                    if (IssueId > 0)
                    {
                        SqlBulkCopy objBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        objBulk.DestinationTableName = "tblHostelIssueDetails";
                        objBulk.WriteToServer(dtItems);
                        if (Mode == 'U')
                        {
                            CmdCAP.Parameters.Clear();
                            AddParameter("@mode", SqlDbType.Char, 1, Mode);
                            CmdCAP.CommandText = "uspcheckhostelavailablequantity";
                            CmdCAP.ExecuteNonQuery();
                        }
                        tranCAP.Commit();
                    }
                    else
                    {
                        // No id was produced, so the header insert is rolled back and a fixed
                        // message is returned instead of an exception text.
                        tranCAP.Rollback();
                        ErrorMessage = "Error when generate issue.id";
                    }

                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                    // Rollback runs only while the transaction is still live, since Connection is
                    // null after a commit or rollback.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        //ITEMS ISSUE
        public DataTable GetHostelIssues(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            // Both dates are always sent as SmallDateTime bounds.
            FillDataTable("uspsearchhostelissues");
            return dt;
        }

        public DataTable GetHostelIssueDetails(int IssueId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@issueid", SqlDbType.Int, 0, IssueId);
            FillDataTable("uspgethostelissuedetails");
            return dt;
        }

        public string DeleteHostelIssue(int IssueId, int ItemId)
        {
            // Deletes through the issue save procedure in mode 'D'; ItemId 0 omits @itemid, so the
            // procedure gets no item filter, while a positive id limits the delete to that item.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@IssueId", SqlDbType.Int, 0, IssueId);
            if (ItemId > 0)
            {
                AddParameter("@itemid", SqlDbType.SmallInt, 0, ItemId);
            }
            CmdCAP.CommandText = "uspInsertHostelItemsIssue";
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
                    // The parameters are cleared and only @mode 'D' goes to the quantity check;
                    // the delete and the check share the transaction, so an error from either
                    // undoes both.
                    CmdCAP.Parameters.Clear();
                    AddParameter("@mode", SqlDbType.Char, 1, 'D');
                    CmdCAP.CommandText = "uspcheckhostelavailablequantity";
                    CmdCAP.ExecuteNonQuery();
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

        public string DeleteHostelReceipt(int ReceiptId, int ItemId)
        {
            // Mirrors DeleteHostelIssue for receipts: mode 'D', with @itemid sent only for a
            // positive ItemId.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@receiptid", SqlDbType.Int, 0, ReceiptId);
            if (ItemId > 0)
            {
                AddParameter("@itemid", SqlDbType.SmallInt, 0, ItemId);
            }
            CmdCAP.CommandText = "uspInsertHostelItemReceipt";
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
                    CmdCAP.Parameters.Clear();
                    // Unlike the issue delete, the quantity check here also receives the receipt
                    // id alongside the mode.
                    AddParameter("@receiptid", SqlDbType.Int, 0, ReceiptId);
                    AddParameter("@mode", SqlDbType.Char, 1, 'D');
                    CmdCAP.CommandText = "uspcheckhostelavailablequantity";
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    // The catch returns the exception text and rolls back only a still-active
                    // transaction.
                    ErrorMessage = Ex.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        public DataTable GetHostelStockRegister(string CategoryIds)
        {
            CmdCAP = new SqlCommand();
            // CategoryIds is sent as text of up to 100 characters in the @cateoryids parameter.
            AddParameter("@cateoryids", SqlDbType.VarChar, 100, CategoryIds);
            FillDataTable("uspgethostelstockregister");
            return dt;
        }

        #endregion
        #endregion
    }
}
