/*
 * Reads and writes store indents, department consumption, goods receipts, purchase orders, items,
 * units, suppliers, opening stock and budgets in SQL Server, mostly through stored procedures.
 * Nearly every method replaces the shared CmdCAP field with a new SqlCommand and adds parameters
 * through AddParameter. It then calls FillDataTable, FillDataSet or SqlCommandExecution, or runs
 * its own transaction. The header-and-detail saves follow one path: open a connection, run the
 * header procedure, read the new id back from an InputOutput parameter, stamp it on every detail
 * row, bulk copy the rows in the same transaction, then commit. On failure they roll back and
 * return the exception message, and they return an empty string on success. CmdCAP, ConCAP,
 * tranCAP, ErrorMessage, dt and DsCAP are instance fields, so calls on one instance must run one
 * at a time.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPStoresDAL : IDisposable
    {
        /// <summary>
        /// Saves an indent header and its detail rows as one unit. dtIndentItems must have an
        /// IndentId column, and its columns must line up by position with the destination table,
        /// because the bulk copy sets no column mappings. It returns an empty string on success or
        /// the exception message after a rollback.
        /// </summary>
        public string InsertUpdateIndent(int IndentId, int CatId, int SubCatId, char IndentType, int DepartmentId, string IndentDate, DataTable dtIndentItems)
        {
            // Cleared first, so a message left from an earlier call is never returned after a
            // success.
            ErrorMessage = string.Empty;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                // Open and BeginTransaction run outside the try, so a failure here reaches the
                // caller as an exception instead of a returned message.
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                try
                {
                    // A SubCatId of -1 overrides whatever CatId was passed. For example, CatId 4
                    // with SubCatId -1 sends @CatId 1 and @SubCatId -1.
                    if (SubCatId == -1)
                    {
                        CatId = 1;
                    }
                    // A new command drops any parameters left over from an earlier call, and it
                    // must exist before AddParameter runs.
                    CmdCAP = new SqlCommand();
                    // The command must share the transaction, or SqlClient refuses to run it on a
                    // connection that has a pending transaction.
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
                    // TinyInt only holds 0 to 255, so a larger CatId or DepartmentId fails when
                    // the command runs, and the catch then rolls back.
                    AddParameter("@CatId", SqlDbType.TinyInt, 0, CatId);
                    AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
                    AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
                    AddParameter("@IndentDate", SqlDbType.VarChar, 11, IndentDate);
                    AddParameter("@indenttype", SqlDbType.Char, 1, IndentType);
                    // InputOutput lets the procedure hand back the id it used, which matters when
                    // it inserts a new indent.
                    CmdCAP.Parameters["@IndentId"].Direction = ParameterDirection.InputOutput;

                    CmdCAP.CommandText = "uspInsertUpdateIndent";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.Connection = ConCAP;
                    // ExecuteScalar's own return value is discarded; only the output parameter is
                    // read afterwards.
                    CmdCAP.ExecuteScalar();

                    // When the procedure leaves the output as NULL, IndentId keeps the value the
                    // caller passed in.
                    if (CmdCAP.Parameters["@indentid"].Value != System.DBNull.Value)
                    {
                        IndentId = Convert.ToInt32(CmdCAP.Parameters["@IndentId"].Value);
                    }
                    //Update IndentDetails
                    foreach (DataRow dr in dtIndentItems.Rows)
                    {
                        // Every detail row gets the header id before the copy, so the details
                        // point at the header written above.
                        dr["IndentId"] = IndentId;
                    }
                    // AcceptChanges only marks the rows unchanged in memory; nothing is sent to
                    // the database here.
                    dtIndentItems.AcceptChanges();

                    // Passing tranCAP enlists the bulk copy in the same transaction, so a failed
                    // copy also undoes the header procedure.
                    SqlBulkCopy bcp = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // Rows go to the server 50 at a time, but no batch becomes permanent until
                    // Commit, because the copy runs inside the outer transaction.
                    bcp.BatchSize = 50;
                    // Each copy operation is limited to 30 seconds; a timeout throws and leads to
                    // the rollback.
                    bcp.BulkCopyTimeout = 30;
                    // An indent type of 'C' sends the details to a separate table; every other
                    // type goes to tblIndentsDetails.
                    if (IndentType == 'C')
                    {
                        bcp.DestinationTableName = "tblSystemsIndentsDetails";
                    }
                    else
                    {
                        bcp.DestinationTableName = "tblIndentsDetails";

                    }
                    bcp.WriteToServer(dtIndentItems);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // This rolls back both the header procedure and any bulk copied rows.
                    tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            
            return ErrorMessage;

        }

        /// <summary>
        /// Saves a consumption header and its detail rows in one transaction, using the same
        /// header, stamp and bulk copy steps as InsertUpdateIndent. dtConsumptionItems needs a
        /// ConsumptionId column, and its columns must match tbldeptconsumesdetails by position.
        /// </summary>
        public string InsertUpdateDeptConsumption(int ConsumptionId, int DepartmentId, DataTable dtConsumptionItems)
        {
            ErrorMessage = string.Empty;
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    // As in InsertUpdateIndent, a failure in Open or BeginTransaction is thrown to
                    // the caller rather than returned.
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    try
                    {
                        CmdCAP = new SqlCommand();
                        CmdCAP.Transaction = tranCAP;
                        AddParameter("@ConsumptionId", SqlDbType.SmallInt, 0, ConsumptionId);
                        AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);

                        // The procedure's id comes back through this parameter and is written to
                        // every detail row below.
                        CmdCAP.Parameters["@ConsumptionId"].Direction = ParameterDirection.InputOutput;

                        CmdCAP.CommandText = "uspInsertUpdateDeptConsumption";
                        CmdCAP.CommandType = CommandType.StoredProcedure;
                        CmdCAP.Connection = ConCAP;
                        CmdCAP.ExecuteScalar();
                        // If the output comes back as DBNull, ToString gives an empty string and
                        // int.Parse throws, so the catch rolls everything back and returns the
                        // message.
                        ConsumptionId = int.Parse(CmdCAP.Parameters["@ConsumptionId"].Value.ToString());
                        foreach (DataRow dr in dtConsumptionItems.Rows)
                        {
                            dr["ConsumptionId"] = ConsumptionId;
                        }
                        dtConsumptionItems.AcceptChanges();

                        // The bulk copy is enlisted in tranCAP, so the header and the details
                        // commit or roll back together.
                        SqlBulkCopy bcp = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        bcp.BatchSize = 50;
                        bcp.BulkCopyTimeout = 30;
                        bcp.DestinationTableName = "tbldeptconsumesdetails";
                        bcp.WriteToServer(dtConsumptionItems);
                        tranCAP.Commit();
                    }
                    catch (Exception ex)
                    {
                        tranCAP.Rollback();
                        ErrorMessage = ex.Message;
                    }
                }
            return ErrorMessage;

        }

        /// <summary>
        /// Uses no parameters; the fresh command only clears any left over from an earlier call.
        /// </summary>
        public DataTable getPendingIndents()
        {
            CmdCAP = new SqlCommand();
            return FillDataTable("uspGetPendingIndents");
        }
        
        /// <summary>
        /// Both dates are sent as text of up to 11 characters, so the procedure does the parsing;
        /// the result comes back as a DataSet.
        /// </summary>
        public DataSet getIndentsAll(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            return FillDataSet("uspGetIndentsAll");
        }
        
        /// <summary>
        /// This overload takes no date range and calls a different procedure from the one above.
        /// </summary>
        public DataTable getIndentsAll()
        {
            CmdCAP = new SqlCommand();
            return FillDataTable("uspGetIndents");
        }
        
        /// <summary>
        /// DepartmentId is sent as TinyInt, so it must fit in 0 to 255.
        /// </summary>
        public DataTable GetPurchaseOrderList(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            return FillDataTable("uspGetPurchaseOrderList");
        }

        /// <summary>
        /// PurchaseOrderId is sent as SmallInt, so it must fit in -32768 to 32767.
        /// </summary>
        public DataTable GetPurchaseOrderDetails(int PurchaseOrderId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@PurchaseOrderId", SqlDbType.SmallInt, 0, PurchaseOrderId);
            return FillDataTable("uspGetPurchaseOrderDetails");
        }

        /// <summary>
        /// Calls a procedure named without the usp prefix.
        /// </summary>
        public DataTable GetMaxGRNNo()
        {
            CmdCAP = new SqlCommand();
            return FillDataTable("getMaxGrnNo");
        }

        /// <summary>
        /// Saves a goods receipt header and its rows in one transaction. dtReceipts must have a
        /// ReceiptID column and columns ordered like tblReceiptDetails. Unlike the two methods
        /// above, Open sits inside the try, so connection failures come back as the returned
        /// message.
        /// </summary>
        public string InsertUpdateDeptReceipts(int ReceiptId, int POId, string BillNo, int GrnNo, string GrnDate, string DCNo, DataTable dtReceipts, char DeptType, int total, int miscCharges)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            this.AddParameter("@ReceiptId", SqlDbType.SmallInt, 0, ReceiptId);
            this.AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
            this.AddParameter("@BillNo", SqlDbType.VarChar, 20, BillNo);
            this.AddParameter("@GrnNo", SqlDbType.Int, 0, GrnNo);
            this.AddParameter("@GrnDate", SqlDbType.VarChar, 11, GrnDate);
            this.AddParameter("@DCNo", SqlDbType.VarChar, 20, DCNo);
            // Total and miscCharges are whole numbers here, so any fractions are dropped before
            // this call.
            this.AddParameter("@Total", SqlDbType.Int, 0, total);
            this.AddParameter("@MiscCharges", SqlDbType.Int, 0, miscCharges);
            // Parameters are built before the connection opens. If Open throws, tranCAP still
            // holds whatever the field held before, so the catch rolls back only an open one.
            CmdCAP.Parameters["@ReceiptId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspInsertUpdateReceipts";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.Connection = ConCAP;
                    // ExecuteNonQuery is used because only the @ReceiptId output is needed.
                    CmdCAP.ExecuteNonQuery();
                    // A DBNull output makes int.Parse throw, which sends control to the catch and
                    // rolls back.
                    ReceiptId = int.Parse(CmdCAP.Parameters["@ReceiptId"].Value.ToString());
                    foreach (DataRow dr in dtReceipts.Rows)
                    {
                        // Every row is stamped with the receipt id so its details belong to the
                        // header just written.
                        dr["ReceiptID"] = ReceiptId;
                    }
                    dtReceipts.AcceptChanges();

                    SqlBulkCopy bcp = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // The batch size is 20 here; a batch still becomes permanent only at Commit.
                    bcp.BatchSize = 20;
                    bcp.BulkCopyTimeout = 30;
                    bcp.DestinationTableName = "tblReceiptDetails";
                    bcp.WriteToServer(dtReceipts);
                    // Close ends the bulk copy before Commit; the other bulk copies in this class
                    // are not closed explicitly.
                    bcp.Close();
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // tranCAP.Connection is null once a transaction has been committed or rolled
                    // back, so this check rolls back only a transaction that is still open.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Each id filter is sent only when it is greater than zero; a zero or negative id leaves
        /// that parameter off. The date range is always sent. The method returns the shared dt
        /// field, not FillDataTable's return value.
        /// </summary>
        public DataTable GetIssuesByDeptAndItem(int DeptId, int CatId, int SubCatId, int ItemId, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            // For example, DeptId 3 with CatId 0 sends @DeptId but omits @CatID.
            if(DeptId>0)
                AddParameter("@DeptId", SqlDbType.Int,0, DeptId);
            if (CatId > 0)
                AddParameter("@CatID", SqlDbType.Int, 0, CatId);
            if (SubCatId > 0)
                AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            if (ItemId > 0)
                AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            AddParameter("@FromDate", SqlDbType.VarChar,11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataTable("uspGetIssuesByDeptAndItem");
            return dt;
        }

        /// <summary>
        /// TranType is a single character passed on to the procedure, which picks the insert,
        /// update or delete action. The method returns whatever ErrorMessage holds after
        /// SqlCommandExecution.
        /// </summary>
        public string InsertUpdateDeleteUnits(int UnitId, string UnitName, string TranType)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@UnitId", SqlDbType.SmallInt, 0, UnitId);
            this.AddParameter("@UnitName", SqlDbType.VarChar, 200, UnitName);
            this.AddParameter("@TranType", SqlDbType.VarChar,1, TranType);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeleteUnit");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the shared dt field after the fill, so its result is only valid until the next
        /// fill on this instance.
        /// </summary>
        public DataTable getUnits()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetUnits");
            return dt;
        }

        /// <summary>
        /// EstPrice is sent as Real, a single-precision float, so a double with more digits is
        /// rounded.
        /// </summary>
        public string InsertUpdateDeleteItems(int ItemId, string ItemName, int CatId, int SubCatId, int UnitId, string TranType, double EstPrice)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@ItemId",SqlDbType.SmallInt, 0, ItemId);
            this.AddParameter("@ItemName", SqlDbType.VarChar, 200, ItemName);
            // CatId is sent as SmallInt here, but as TinyInt in the indent and purchase order
            // saves.
            this.AddParameter("@CatId", SqlDbType.SmallInt, 0, CatId);
            this.AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            this.AddParameter("@UnitId", SqlDbType.Int, 0, UnitId);
            this.AddParameter("@EstPrice", SqlDbType.Real, 0, EstPrice);
            this.AddParameter("@TranType", SqlDbType.VarChar, 1, TranType);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeleteItem");
            return ErrorMessage;
        }

        /// <summary>
        /// CatId and SubCatId are each sent only when positive, so a zero leaves that filter off.
        /// </summary>
        public DataTable getItems(int CatId, int SubCatId)
        {
            CmdCAP = new SqlCommand();
            if (CatId > 0)
                this.AddParameter("@CatId", SqlDbType.SmallInt, 0, CatId);
            if (SubCatId > 0)
                this.AddParameter("@SubCatId", SqlDbType.SmallInt, 0, SubCatId);
            FillDataTable("uspGetStoresItems");
            return dt;
        }

        /// <summary>
        /// A SupplierId of zero or less calls the procedure with no parameters at all.
        /// </summary>
        public DataTable getItemsBySupplier(int SupplierId)
        {
            CmdCAP = new SqlCommand();
            if (SupplierId >0)
                this.AddParameter("@SupplierId", SqlDbType.SmallInt, 0, SupplierId);
            FillDataTable("uspGetStoresItemsBySupplier");
            return dt;
        }

        /// <summary>
        /// Saves a purchase order header and its item rows in one transaction. DtPOItems needs a
        /// PurchaseOrderId column, and its columns must be ordered like tblPurchaseOrderDetails. It
        /// returns an empty string on success or the exception message after a rollback.
        /// </summary>
        public string InsertUpdatePurchaseOrder(int POId, int DepartmentId, string PONo, int CatId, int SubCatId, int SupplierId, string PODate, DataTable DtPOItems, double TotalAmount, double DiscountAmount, double VATPercent)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            this.AddParameter("@POId", SqlDbType.Int, 0, POId);
            this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            this.AddParameter("@PONo", SqlDbType.VarChar, 10, PONo);
            this.AddParameter("@CategoryId", SqlDbType.TinyInt, 1, CatId);
            this.AddParameter("@SubCatId", SqlDbType.Int, 1, SubCatId);
            // SupplierId is sent as TinyInt, so a supplier id above 255 fails when the command
            // runs and ends in a rollback.
            this.AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            this.AddParameter("@PODate", SqlDbType.VarChar, 11, PODate);
            // The three amounts are sent as Real, so each double loses precision beyond
            // single-precision.
            this.AddParameter("@TotalAmount", SqlDbType.Real, 0, TotalAmount);
            this.AddParameter("@DiscountAmount", SqlDbType.Real, 0, DiscountAmount);
            this.AddParameter("@VatPercent", SqlDbType.Real, 0, VATPercent);
            // @POId is declared as Int here, while other methods send it as SmallInt.
            CmdCAP.Parameters["@POId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspInsertUpdatePurchaseOrder";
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
                    // The id the procedure returns replaces the caller's POId and is written to
                    // every item row.
                    POId = int.Parse(CmdCAP.Parameters["@POId"].Value.ToString());
                    foreach (DataRow dr in DtPOItems.Rows)
                    {
                            dr["PurchaseOrderId"] = POId;
                    }
                    DtPOItems.AcceptChanges();

                    SqlBulkCopy bcp = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // The batch size is 10; partial batches are still undone if the transaction
                    // rolls back.
                    bcp.BatchSize = 10;
                    bcp.BulkCopyTimeout = 30;
                    bcp.DestinationTableName = "tblPurchaseOrderDetails";
                    bcp.WriteToServer(DtPOItems);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // The guard skips Rollback when tranCAP has already completed, as in
                    // InsertUpdateDeptReceipts.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes through a single procedure call with no explicit transaction here; the result is
        /// the shared ErrorMessage.
        /// </summary>
        public string DeletePurchaseOrder(int POId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@POId", SqlDbType.Int, 0, POId);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspDeletePurchaseOrder");
            return ErrorMessage;
        }
        /// <summary>
        /// CatId and DepartmentId are always sent, and SubCatId and ItemId only when positive. The
        /// method returns the shared DsCAP field that FillDataSet leaves behind.
        /// </summary>
        public DataSet GetPOListByCategory(int CatId, int SubCatId, int ItemId, int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CatId", SqlDbType.Int, 0, CatId);
            if (SubCatId > 0)
                this.AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            if(ItemId>0)
                this.AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            this.FillDataSet("uspGetPOListByCategory");
            return DsCAP;
        }

        /// <summary>
        /// Returns DsCAP, which may hold more than one table from the procedure.
        /// </summary>
        public DataSet getPoList(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            this.FillDataSet("uspGetPOListAndPODetails");
            return DsCAP;
        }

        /// <summary>
        /// _Type, up to 15 characters, is passed through to the procedure. SupId and ItemId are
        /// sent only when positive, while the department and dates are always sent.
        /// </summary>
        public DataSet GetPOListBySupplierAndItem(string _Type, int SupId, int ItemId, string FromDate, string ToDate, int DeptId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@Type", SqlDbType.VarChar,15, _Type);
            this.AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            if(SupId>0)
                this.AddParameter("@SupId", SqlDbType.Int, 0, SupId);
            if (ItemId > 0)
                this.AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            this.FillDataSet("uspGetPOListBySupplierAndItem");
            return DsCAP;
        }

        /// <summary>
        /// Has no parameters and returns the shared dt field.
        /// </summary>
        public DataTable GetPos()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetPos");
            return dt;
        }

        public DataTable GetGrnNo(int PoId)
        {
            CmdCAP = new SqlCommand();
            if (PoId > 0)
                AddParameter("@POId", SqlDbType.Int, 0, PoId);
            FillDataTable("uspGetGrnNos");
            return dt;
        }

        public DataSet GetReceitsBySupplierItemAndPo(int SupplierId, int ItemId, int DeptId, int PoId, string FromDate, string ToDate, string _Type)
        {
            CmdCAP = new SqlCommand();
            if (SupplierId > 0)
                this.AddParameter("@SupplierId", SqlDbType.Int, 0, SupplierId);
            if (ItemId > 0)
                this.AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            this.AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            this.AddParameter("@Type", SqlDbType.VarChar, 15, _Type);
            FillDataSet("uspGetPOListBySupplierAndItem");
            return DsCAP;
        }

        public DataTable getEquipmentReportDetails(int DeptId)
        {
            CmdCAP = new SqlCommand();
            if(DeptId>0)
                AddParameter("@deptid", SqlDbType.Int, 0, DeptId);
            FillDataTable("uspGetLabequipmentReportDetails");
            return dt;
        }

        public DataTable getIndentReportDetails(int DeptId)
        {
            CmdCAP = new SqlCommand();
            if(DeptId>0)
                AddParameter("@deptid", SqlDbType.Int, 0, DeptId);
            FillDataTable("uspGetIndentReportDetails");
            return dt;
        }

        public DataSet GetGrnDetails(int PoId, int DeptId)
        {
            CmdCAP = new SqlCommand();
            if (PoId >0)
                AddParameter("@POId", SqlDbType.Int, 0, PoId);
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            FillDataSet("uspGetGrnDetails");
            return DsCAP;
        }

        /// <summary>
        /// CatId is always sent, even when zero, while SubCatId and ItemId are sent only when
        /// positive.
        /// </summary>
        public DataSet GetItemsStocks(int CatId, int SubCatId, int ItemId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CatId",SqlDbType.Int,0, CatId);
            if(SubCatId>0)
                this.AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            if(ItemId>0)
                this.AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            this.FillDataSet("uspGetStocks");
            return DsCAP;
        }

        /// <summary>
        /// DepartmentId is always sent as TinyInt; the category filters are sent only when
        /// positive.
        /// </summary>
        public DataTable GetIndentsForIssue(int DepartmentId, int CatId, int SubCatId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            if(CatId>0)
                this.AddParameter("@CatId", SqlDbType.Int, 0, CatId);
            if(SubCatId>0)
                this.AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            FillDataTable("uspGetIndentsForIssue");
            return dt;
        }

        /// <summary>
        /// IndentId is sent as SmallInt, so it must fit in -32768 to 32767.
        /// </summary>
        public DataTable GetIndentDetails(int IndentId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
            FillDataTable("uspGetIndentsDetails");
            return dt;
        }
        /// <summary>
        /// DeptId is sent as SmallInt here, while other methods send department ids as TinyInt.
        /// </summary>
        public DataTable GetIndentDetailsByDept(int DeptId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@DeptId", SqlDbType.SmallInt, 0, DeptId);
            FillDataTable("uspGetIndentsAndDetailsByDept");
            return dt;
        }

        /// <summary>
        /// The item ids, quantities and remarks arrive as strings of up to 50, 75 and 1000
        /// characters. The procedure splits them, so they must follow the format it expects. The
        /// result is the shared ErrorMessage.
        /// </summary>
        public string IssuesToDepartment(int IndentId, string StrItemIds, string StrItemQtys, string StrRemarks)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
            this.AddParameter("@StrItemIds", SqlDbType.VarChar,50,StrItemIds);
            this.AddParameter("@StrQtys", SqlDbType.VarChar, 75, StrItemQtys);
            this.AddParameter("@StrRemarks", SqlDbType.VarChar, 1000, StrRemarks);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspSaveIssuesDetails");
            return ErrorMessage;
        }

        /// <summary>
        /// Sends every supplier field plus one category, subcategory and item id in a single
        /// procedure call. SupplierId as TinyInt must fit in 0 to 255.
        /// </summary>
        public string InsertUpdateSupplier(int SupplierId, string SupplierName, string Location, string Address, string ContactPerson, string Phone, string EmailId, 
            string Website, int CatId, int SubCatId, int ItemId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            this.AddParameter("@SupplierName", SqlDbType.VarChar, 100, SupplierName);
            this.AddParameter("@Location", SqlDbType.VarChar, 50, Location);
            this.AddParameter("@Address", SqlDbType.VarChar, 200, Address);
            this.AddParameter("@ContactPerson", SqlDbType.VarChar, 100, ContactPerson);
            this.AddParameter("@Phone", SqlDbType.VarChar, 15, Phone);
            this.AddParameter("@EmailID", SqlDbType.VarChar, 50, EmailId);
            this.AddParameter("@Website", SqlDbType.VarChar, 50, Website);
            this.AddParameter("@CatId", SqlDbType.Int, 0, CatId);
            this.AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            this.AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSupplier");
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes by SupplierId through a procedure and returns ErrorMessage.
        /// </summary>
        public string DeleteSupplier(int SupplierId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteSupplier");
            return ErrorMessage;
        }

        /// <summary>
        /// Any of the three filters that is zero or negative is left off the call.
        /// </summary>
        public DataTable GetSuppliers(int CatId, int SubCatId, int ItemId)
        {
            CmdCAP = new SqlCommand();
            if (CatId > 0)
                this.AddParameter("@CatId", SqlDbType.Int, 0, CatId);
            if(SubCatId>0)
                AddParameter("@SubCatId", SqlDbType.Int, 0, SubCatId);
            if(ItemId>0)
                AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            FillDataTable("uspGetSuppliersList");
            return dt;
        }

        public DataTable getPurchaseOrderListOrDetails(int DeptId, string ProdType, int SupId, string Ponumber)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            this.AddParameter("@ProdType", SqlDbType.VarChar, 1, ProdType);
            this.AddParameter("@SupId", SqlDbType.TinyInt, 0, SupId);
            if (Ponumber != "")
                this.AddParameter("@PoNumber", SqlDbType.VarChar, 0, Ponumber);
            return this.FillDataTable("uspGetSystemsPos_OR_PoDetails");
        }

        /// <summary>
        /// StockAsOn is sent as text of up to 10 characters, and the sub-category as SmallInt.
        /// </summary>
        public DataTable GetOpeningStockItems(int SubCategoryId, string StockAsOn)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@subcategoryid", SqlDbType.SmallInt, 0, SubCategoryId);
            this.AddParameter("@stockason", SqlDbType.VarChar, 10, StockAsOn);
            FillDataTable("uspgetstoresopstock");
            return dt;
        }

        /// <summary>
        /// Replaces the opening stock of each item listed in DTItems. Every listed item id has its
        /// rows deleted, and then only rows with opstock greater than zero are bulk copied back.
        /// For example, item 5 with opstock 10 and item 7 with opstock 0 both lose their old rows,
        /// but only item 5 is written again. DTItems must have itemid and opstock columns, ordered
        /// like tblstoresopstock.
        /// </summary>
        public string SaveOpeningStock(DataTable DTItems)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // The starting value 0 is a placeholder; each loop pass overwrites it with the row's
            // itemid.
            AddParameter("@itemid", SqlDbType.Int, 0, 0);
            // CommandType is left at its default, Text, so this SQL runs directly.
            CmdCAP.CommandText = "delete from tblstoresopstock where itemid=@itemid";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // One delete runs per row, all in the same transaction, so a failure undoes
                    // every delete. An empty table deletes and writes nothing, then commits.
                    foreach (DataRow dr in DTItems.Rows)
                    {
                        CmdCAP.Parameters["@itemid"].Value = dr["itemid"];
                        CmdCAP.ExecuteNonQuery();
                    }
                    // No batch size or timeout is set here, so SqlBulkCopy's defaults apply.
                    SqlBulkCopy bcp = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bcp.DestinationTableName = "tblstoresopstock";
                    // Select returns only the matching rows, and this overload copies exactly
                    // those rows.
                    bcp.WriteToServer(DTItems.Select("opstock>0"));
                    tranCAP.Commit();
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

        /// <summary>
        /// An empty Year leaves the filter off; a null Year is not equal to "" and is still sent.
        /// </summary>
        public DataTable GetBudgetDetails(string Year)
        {
            CmdCAP = new SqlCommand();
            if(Year!="")
                AddParameter("@Year", SqlDbType.VarChar, 12,Year);
            FillDataTable("uspGetBudgetDetails");
            return dt;
        } 

        /// <summary>
        /// Replaces all budget rows for BudYear with the rows in dtBudgetDetails, in one
        /// transaction. The rows are not checked to belong to BudYear. If the bulk copy fails, the
        /// delete is rolled back as well.
        /// </summary>
        public string SaveBudgetDetails(string BudYear, DataTable dtBudgetDetails)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            CmdCAP.CommandText = "Delete From tblbudgetmaster Where BudYear=@BudYear";
            // AddWithValue infers the type from the string. A null BudYear becomes an empty
            // string, so the delete then targets rows whose BudYear is empty.
            CmdCAP.Parameters.AddWithValue("@BudYear", BudYear ?? string.Empty);
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    SqlBulkCopy bcp = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // Rows are sent 60 at a time, and all of them become permanent only at Commit.
                    bcp.BatchSize = 60;
                    bcp.BulkCopyTimeout = 30;
                    bcp.DestinationTableName = "tblbudgetmaster";
                    bcp.WriteToServer(dtBudgetDetails);
                    tranCAP.Commit();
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

        /// <summary>
        /// DeptId and Year are each sent only when positive. Year goes as Int, unlike the string
        /// year used in GetBudgetDetails.
        /// </summary>
        public DataSet GetIndentBudgetLimit(int DeptId, int Year)
        {

            CmdCAP = new SqlCommand();
            if (DeptId > 0)
                AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            if (Year > 0)
                AddParameter("@Year", SqlDbType.Int, 0, Year);

            FillDataSet("uspGetIndentsTotalAmountByDept");
            return DsCAP;
        }
    }
}
