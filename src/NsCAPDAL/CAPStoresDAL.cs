/*
 * Wraps stored procedure calls for stationery, suppliers, purchase orders, receipts, lab
 * equipment, experiments, store items and student halts behind public methods that return either a
 * DataTable or an error string, where an empty string means success. Most public methods create a
 * new SqlCommand in the shared CmdCAP field, append parameters through AddParameter, then hand off
 * to SqlCommandExecution or FillDataTable, which open a fresh connection for that one call.
 * Header-plus-detail saves instead run a header procedure, stamp the id it returns into every row
 * of the caller's DataTable and bulk copy those rows, all under one transaction. Because command,
 * connection, transaction and result all live in fields, calls on one instance must run one at a
 * time.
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
        #region Variables
        /// <summary>
        /// Reassigned by each helper in a using block, so between calls it refers to a connection
        /// that has already been closed; Dispose only looks at it.
        /// </summary>
        SqlConnection ConCAP;
        /// <summary>
        /// Shared command: public methods replace it with a new SqlCommand before AddParameter
        /// appends to it, and the helper that runs it then sets text, type, connection and
        /// transaction. Calling AddParameter before that assignment throws on a null command.
        /// </summary>
        SqlCommand CmdCAP;
        SqlDataReader DrCAP;
        SqlDataAdapter DaCAP;
        DataSet DsCAP;
        DataTable dt;
        /// <summary>
        /// Set by each transactional path. The rollback checks test its Connection, which becomes
        /// null once the transaction is committed or rolled back, so a finished or stale
        /// transaction is not rolled back again.
        /// </summary>
        SqlTransaction tranCAP;
        /// <summary>
        /// Result text of the last call: reset to empty at the start and filled with an exception
        /// message on failure. The string-returning methods hand this value back.
        /// </summary>
        String ErrorMessage;
        /// <summary>
        /// Read once per instance, when the field initializer runs at construction.
        /// </summary>
        private string ConStrng = General.GetConnectionString();
        #endregion Variables   
        /// <summary>
        /// Drops the connection reference only when it is null or closed, and leaves an open
        /// connection as it is. Because the helpers close their connections through using, the
        /// field is cleared after any call that has finished.
        /// </summary>
        public void Dispose()
        {
            if (ConCAP == null || ConCAP.State == ConnectionState.Closed)
            {
                ConCAP = null;
            }
        }
        #region Constructor
        public CAPStoresDAL()
        {

        }
        #endregion Constructor

        #region Maintenance
        /// <summary>
        /// Sends both values to one procedure. The returned ErrorMessage is whatever
        /// SqlCommandExecution set, which is empty on success. TinyInt holds 0 to 255.
        /// </summary>
        public string InsertUpdateStationery(int StationeryId, string StationeryType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StationeryId", SqlDbType.TinyInt, 0, StationeryId);
            AddParameter("@StationeryType", SqlDbType.VarChar, 100, StationeryType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateStationery");
            return ErrorMessage;
        }
        /// <summary>
        /// The department comes from the web session, so this needs a current HttpContext with a
        /// session. A missing key sends 0, and a stored value that is not a boxed int fails the
        /// cast before any query runs.
        /// </summary>
        public DataTable GetStationeryItems()
        {
            int DepartmentId = 0;
            if (HttpContext.Current.Session["DepartmentID"] != null)
            {
                DepartmentId = (int)HttpContext.Current.Session["DepartmentID"];
            }
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            return FillDataTable("uspGetStationeryTypes");
        }
        public DataTable GetStationeryItems(int StationeryId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StationeryId", SqlDbType.TinyInt, 0, StationeryId);
            return FillDataTable("uspGetStationeryTypes");
        }
        /// <summary>
        /// Sends nine values to one procedure. Each VarChar size sets the declared parameter
        /// length, and Category travels as a single Char.
        /// </summary>
        public string InsertUpdateSupplier(int SupplierId, string SupplierName, string Location, string Address, string ContactPerson, string Phone, string EmailId, string Website, char Category)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@SupplierName", SqlDbType.VarChar, 100, SupplierName);
            AddParameter("@Location", SqlDbType.VarChar, 50, Location);
            AddParameter("@Address", SqlDbType.VarChar, 200, Address);
            AddParameter("@ContactPerson", SqlDbType.VarChar, 100, ContactPerson);
            AddParameter("@Phone", SqlDbType.VarChar, 15, Phone);
            AddParameter("@EmailID", SqlDbType.VarChar, 50, EmailId);
            AddParameter("@Website", SqlDbType.VarChar, 50, Website);
            AddParameter("@Category", SqlDbType.Char, 1, Category);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSupplier");
            return ErrorMessage;
        }
        /// <summary>
        /// FillDataTable stores its result in dt, so returning dt gives the same table it produced,
        /// which is empty on failure.
        /// </summary>
        public DataTable GetSuppliers(char Category)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Category", SqlDbType.Char, 1, Category);
            FillDataTable("uspGetSuppliersList");
            return dt;
        }
        #endregion Maintenance
        #region Stationery
        public string InsertStationeryIssues(string IssueDate, DataTable dtItems, int DepartmentId)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@IssueDate", SqlDbType.VarChar, 11, IssueDate);
            // Declared with a null value because it is output only; the procedure fills it.
            AddParameter("@IssueId", SqlDbType.SmallInt, 0, null);
            CmdCAP.Parameters["@IssueId"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspInsertStationeryIssues";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            int IssueId = 0;
            // The transactional methods open their own connection here, rather than going through
            // SqlCommandExecution, so the command and the bulk copy can share tranCAP.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.ExecuteNonQuery();
                    // If the procedure leaves the output as DBNull, ToString yields an empty
                    // string and int.Parse throws, which rolls back the header.
                    IssueId = int.Parse(CmdCAP.Parameters["@IssueId"].Value.ToString());
                    // dtItems must have an IssueId column. If it does not, the indexer throws and
                    // the whole save is rolled back.
                    foreach (DataRow dr in dtItems.Rows)
                    {
                        dr["IssueId"] = IssueId;
                    }
                    // Accepting changes makes the stamped ids the rows' current values before the
                    // copy.
                    dtItems.AcceptChanges();

                    // Passing tranCAP ties the copy to the header's transaction, and FireTriggers
                    // lets insert triggers on the detail table run during the copy. With no column
                    // mappings, columns are matched by position, so dtItems must follow the
                    // destination table's column order.
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.FireTriggers, tranCAP);
                    // Sends twenty rows per batch. Every batch still sits in the one outer
                    // transaction, so the catch's rollback also undoes batches that were already
                    // sent.
                    bulkCopy.BatchSize = 20;
                    bulkCopy.BulkCopyTimeout = 30;
                    //The name of the destination table on the server. 
                    bulkCopy.DestinationTableName = "tblDeptStationeryIssueDetails";

                    //write the data in the "dataTable"
                    bulkCopy.WriteToServer(dtItems);
                    tranCAP.Commit();
                    bulkCopy.Close();
                }
                catch (Exception ex)
                {
                    // After Commit the transaction's Connection is null, so a failure after
                    // committing, such as in bulkCopy.Close, is reported without a second
                    // rollback.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Sends both filters to one read procedure; ItemType is a single Char code chosen by the
        /// caller.
        /// </summary>
        public DataTable GetIndentsForIssue(int DepartmentId, char ItemType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            FillDataTable("uspGetIndentsForIssue");
            return dt;
        }
        /// <summary>
        /// Lists one indent's lines for the given item type through FillDataTable; the result is
        /// empty if the call fails.
        /// </summary>
        public DataTable GetIndentDetails(int IndentId, char ItemType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            FillDataTable("uspGetIndentsDetails");
            return dt;
        }
        /// <summary>
        /// Item ids, quantities and remarks arrive as three prebuilt strings that are passed to the
        /// procedure without change; their format is set by the caller and the procedure.
        /// </summary>
        public string IssuesToDepartment(int IndentId, char ItemType, string StrItemIds, string StrQtys, string StrRemarks)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            AddParameter("@StrItemIds", SqlDbType.VarChar, 50, StrItemIds);
            AddParameter("@StrQtys", SqlDbType.VarChar, 75, StrQtys);
            AddParameter("@StrRemarks", SqlDbType.VarChar, 1000, StrRemarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateIndentDetails");
            return ErrorMessage;
        }
        #endregion Stationery
        #region Central Stores
        public string InsertUpdatePurchaseOrder(int POId, int DepartmentId, string PONo, char Category, int SupplierId, string PODate, DataTable DtPOItems)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@PONo", SqlDbType.VarChar, 10, PONo);
            AddParameter("@Category", SqlDbType.Char, 1, Category);
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@PODate", SqlDbType.VarChar, 11, PODate);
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
                    POId = int.Parse(CmdCAP.Parameters["@POId"].Value.ToString());
                    foreach (DataRow dr in DtPOItems.Rows)
                    {
                        dr["PurchaseOrderId"] = POId;
                    }
                    DtPOItems.AcceptChanges();
                    // With Default options and no mappings, columns match by position and no
                    // triggers on the detail table run. Ten rows go per batch.
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bulkCopy.BatchSize = 10;
                    bulkCopy.BulkCopyTimeout = 30;
                    bulkCopy.DestinationTableName = "tblPurchaseOrderDetails";
                    bulkCopy.WriteToServer(DtPOItems);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // Rolls back only while the transaction is still live; the message then
                    // replaces the empty ErrorMessage set at the start.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Filters purchase orders by category and department through FillDataTable.
        /// </summary>
        public DataTable GetPOListByCategory(char Category, int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Category", SqlDbType.Char, 1, Category);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            FillDataTable("uspGetPOListByCategory");
            return dt;
        }
        #endregion Central Stores

        #region EquipmentType
        /// <summary>
        /// The mode follows the id: 0 becomes 'I' and any other value becomes 'U'. For example,
        /// EquipmentId 12 sends 'U' with 12 to the shared procedure, which DeleteEquipmentType
        /// calls with 'D'.
        /// </summary>
        public string InsertUpdateEquipmentType(int EquipmentId, string EquipmentType, string InstallDate,
            string ContactName, string ContactPhone, string MobileNo, string LastService, string NextService, string Remarks, int LabId)
        {
            char Mode = EquipmentId == 0 ? 'I' : 'U';
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@EquipmentId", SqlDbType.SmallInt, 0, EquipmentId);
            AddParameter("@EquipmentType", SqlDbType.VarChar, 100, EquipmentType);
            // An exactly empty date leaves the parameter out of the call altogether. A null string
            // is not equal to "" and is still added.
            if (InstallDate != "")
            {
                AddParameter("@InstallDate", SqlDbType.VarChar, 11, InstallDate);
            }
            AddParameter("@ContactName", SqlDbType.VarChar, 75, ContactName);
            AddParameter("@Phone", SqlDbType.VarChar, 20, ContactPhone);
            AddParameter("@Mobile", SqlDbType.VarChar, 20, MobileNo);
            // The same omission applies to both service dates, each on its own.
            if (LastService != "")
            {
                AddParameter("@LastService", SqlDbType.VarChar, 11, LastService);
            }
            if (NextService != "")
            {
                AddParameter("@NextService", SqlDbType.VarChar, 11, NextService);
            }
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLabEquipment");
            return ErrorMessage;
        }
        /// <summary>
        /// Only the mode and the id are sent; the other parameters of the shared procedure are left
        /// out.
        /// </summary>
        public string DeleteEquipmentType(int EquipmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            // The id is declared SmallInt here, as in the insert/update call.
            AddParameter("@EquipmentId", SqlDbType.SmallInt, 0, EquipmentId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLabEquipment");
            return ErrorMessage;
        }
        /// <summary>
        /// Records one department's holding of an equipment item. CalibratedOn is passed as text
        /// limited to 11 characters, like the other dates in this class.
        /// </summary>
        public string InsertUpdateDeptEquipment(int EquipmentId, int DepartmentId, int LabId, int Quantity, string CalibratedOn, string Remarks)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EquipmentID", SqlDbType.SmallInt, 0, EquipmentId);
            AddParameter("@DepartmentID", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            AddParameter("@Quantity", SqlDbType.SmallInt, 0, Quantity);
            AddParameter("@CalibratedOn", SqlDbType.VarChar, 11, CalibratedOn);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdatedDeptEquipment");
            return ErrorMessage;
        }
        #endregion EquipmentType

        #region Receipt
        public string InsertUpdateDeptReceipts(int ReceiptId, int POId, string BillNo, string BillDate, string DCNo, string DCDate, DataTable dtReceipts, char DeptType)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@ReceiptId", SqlDbType.SmallInt, 0, ReceiptId);
            AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
            AddParameter("@BillNo", SqlDbType.VarChar, 20, BillNo);
            AddParameter("@BillDate", SqlDbType.VarChar, 11, BillDate);
            AddParameter("@DCNo", SqlDbType.VarChar, 20, DCNo);
            AddParameter("@DCDate", SqlDbType.VarChar, 11, DCDate);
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
                    CmdCAP.ExecuteNonQuery();
                    ReceiptId = int.Parse(CmdCAP.Parameters["@ReceiptId"].Value.ToString());
                    foreach (DataRow dr in dtReceipts.Rows)
                    {
                        dr["ReceiptID"] = ReceiptId;
                    }
                    dtReceipts.AcceptChanges();
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bulkCopy.BatchSize = 20;
                    bulkCopy.BulkCopyTimeout = 30;
                    bulkCopy.DestinationTableName = "tblReceiptDetails";
                    bulkCopy.WriteToServer(dtReceipts);
                    bulkCopy.Close();
                    if (DeptType == 'C')
                    {
                        DataSet ReceiptsDs = new DataSet();
                        ReceiptsDs.DataSetName = "ReceiptsDs";
                        // Renaming the caller's table and adding it to the set changes it:
                        // afterwards it is named ReceiptsTable and belongs to ReceiptsDs. A table
                        // that already belongs to another DataSet cannot be added, so that case
                        // throws and rolls back the whole receipt.
                        dtReceipts.TableName = "ReceiptsTable";
                        ReceiptsDs.Tables.Add(dtReceipts);
                        // GetXml wraps the rows in a root element named after the set and gives
                        // one element per row, named after the table, with each column as a child
                        // element. For example:
                        // <ReceiptsDs><ReceiptsTable><ReceiptID>7</ReceiptID>...</ReceiptsTable></ReceiptsDs>.
                        string XmlItemList = ReceiptsDs.GetXml();
                        // Clearing drops the header parameters. The command keeps its connection,
                        // transaction and StoredProcedure type, so only the text and the
                        // parameters change.
                        CmdCAP.Parameters.Clear();
                        AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
                        // The transaction type is the fixed code 'R' on this path.
                        AddParameter("@TransType", SqlDbType.Char, 1, 'R');
                        // Size 0 leaves Size unset for the Text parameter, so the whole XML string
                        // is sent.
                        AddParameter("@XMLData", SqlDbType.Text, 0, XmlItemList);
                        CmdCAP.CommandText = "uspUpdateCentralStoresStock";
                        CmdCAP.ExecuteNonQuery();
                    }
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
        #endregion Receipt
        #region Experiment

        /// <summary>
        /// EquipmentIds is one string of at most 20 characters that is passed straight through; the
        /// procedure decides how to read it.
        /// </summary>
        public string InsertUpdateExperiments(int ExperimentId, int LabId, string Experiment, string Description, string EquipmentIds)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ExperimentId", SqlDbType.SmallInt, 0, ExperimentId);
            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            AddParameter("@Experiment", SqlDbType.VarChar, 50, Experiment);
            AddParameter("@Description", SqlDbType.VarChar, 200, Description);
            AddParameter("@EquipmentIds", SqlDbType.VarChar, 20, EquipmentIds);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLabExperiment");
            return ErrorMessage;
        }
        /// <summary>
        /// Lists the experiments for one lab through FillDataTable.
        /// </summary>
        public DataTable GetExperimentsByLab(int LabId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            FillDataTable("uspGetExperimentsByLab");
            return dt;
        }
        /// <summary>
        /// Errors come back as the text that SqlCommandExecution picks for their SQL error number.
        /// </summary>
        public string DeleteExperiment(int ExperimentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ExperimentId", SqlDbType.SmallInt, 0, ExperimentId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteExperiment");
            return ErrorMessage;
        }
        #endregion Experiment
        #region Otheritems
        /// <summary>
        /// Does the same session lookup as GetStationeryItems, against the other-items procedure.
        /// </summary>
        public DataTable GetOtherItems()
        {
            int DepartmentId = 0;
            if (HttpContext.Current.Session["DepartmentID"] != null)
            {
                DepartmentId = (int)HttpContext.Current.Session["DepartmentID"];
            }
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            return FillDataTable("uspGetOtherTypes");
        }
        /// <summary>
        /// Mirrors InsertStationeryIssues step for step, differing only in the header procedure and
        /// the detail table, and it also fires triggers during the copy.
        /// </summary>
        public string InsertOtherItemsIssues(string IssueDate, DataTable dtItems, int DepartmentId)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@IssueDate", SqlDbType.VarChar, 11, IssueDate);
            AddParameter("@IssueId", SqlDbType.SmallInt, 0, null);
            CmdCAP.Parameters["@IssueId"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspOtherItemsIssues";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            int IssueId = 0;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.ExecuteNonQuery();
                    IssueId = int.Parse(CmdCAP.Parameters["@IssueId"].Value.ToString());
                    foreach (DataRow dr in dtItems.Rows)
                    {
                        dr["IssueId"] = IssueId;
                    }
                    dtItems.AcceptChanges();

                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.FireTriggers, tranCAP);
                    bulkCopy.BatchSize = 20;
                    bulkCopy.BulkCopyTimeout = 30;
                    //The name of the destination table on the server. 
                    bulkCopy.DestinationTableName = "tblDeptOtherItemsIssueDetails";

                    //write the data in the "dataTable"
                    bulkCopy.WriteToServer(dtItems);
                    tranCAP.Commit();
                    bulkCopy.Close();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        #endregion Otheritems
        #region CENTRAL STORES
        #region FURNITURE

        /// <summary>
        /// The caller picks the mode. ItemType separates the kinds of item that share this
        /// procedure, and DeleteFurniture calls the same procedure with mode 'D'.
        /// </summary>
        public string InsertUpdateFurniture(int ItemId, string ItemName, char Mode, char Itemtype)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@ItemId", SqlDbType.TinyInt, 0, ItemId);
            AddParameter("@ItemName", SqlDbType.VarChar, 100, ItemName);
            AddParameter("@ItemType", SqlDbType.Char, 1, Itemtype);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateItem");
            return ErrorMessage;
        }
        /// <summary>
        /// The delete goes through the same procedure with mode 'D' and needs the item type as well
        /// as the id.
        /// </summary>
        public string DeleteFurniture(int ItemId, char ItemType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@ItemId", SqlDbType.TinyInt, 0, ItemId);
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateItem");
            return ErrorMessage;
        }
        /// <summary>
        /// Uses the same procedure and parameter as GetItemsByItemType below.
        /// </summary>
        public DataTable GetFurnitureTypes(char ItemType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            FillDataTable("uspGetItemsByType");
            return dt;
        }
        #endregion FURNITURE
        #endregion CENTRAL STORES
        #region subroutines
        /// <summary>
        /// Builds a parameter and appends it to CmdCAP, so CmdCAP must already hold the command
        /// being prepared. A size of 0 leaves Size at its default, which is how the fixed-width
        /// types are declared here.
        /// </summary>
        private void AddParameter(string paramName,
             SqlDbType dbType, int paramSize, object paramValue)
        {
            SqlParameter param = new SqlParameter();
            param.ParameterName = paramName;
            param.SqlDbType = dbType;
            if (paramSize > 0)
                param.Size = paramSize;
            param.Value = paramValue;
            CmdCAP.Parameters.Add(param);

        }
        /// <summary>
        /// Runs whatever CmdCAP was prepared with, on a new connection that the using block closes
        /// on exit, even when the call fails. The result is both returned and kept in ErrorMessage,
        /// which the public wrappers return.
        /// </summary>
        public string SqlCommandExecution(CommandType cmdType, String CommandText)
        {
            ErrorMessage = String.Empty;
            try
            {
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    CmdCAP.CommandType = cmdType;
                    CmdCAP.CommandText = CommandText;
                    CmdCAP.Connection = ConCAP;
                    ConCAP.Open();
                    CmdCAP.ExecuteNonQuery();
                }
            }
            catch (SqlException SQLex)
            {
                // Four SQL error numbers map to fixed user-facing texts, two of them to the same
                // text; any other SQL error passes its own message through.
                switch (SQLex.Number)
                {
                    case 18456:
                        ErrorMessage = "Database login fail";
                        break;
                    case 547:
                        ErrorMessage = "Can't be deleted as it is using by other tables";
                        break;
                    case 2627:
                        ErrorMessage = "Data already existing";
                        break;
                    case 2601:
                        ErrorMessage = "Data already existing";
                        break;
                    default:
                        ErrorMessage = SQLex.Message;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception that is not a SqlException passes its message through unchanged.
                ErrorMessage = ex.Message;
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Unlike SqlCommandExecution, this replaces CmdCAP with a new, empty command, so any
        /// parameters added beforehand are not sent; it fits only commands that need no parameters.
        /// </summary>
        public string SqlCommandExecution2(CommandType cmdType, String CommandText)
        {
            ErrorMessage = String.Empty;
            try
            {
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    CmdCAP = new SqlCommand();
                    CmdCAP.CommandType = cmdType;
                    CmdCAP.CommandText = CommandText;
                    CmdCAP.Connection = ConCAP;
                    ConCAP.Open();
                    CmdCAP.ExecuteNonQuery();
                }
            }
            catch (SqlException SQLex)
            {
                switch (SQLex.Number)
                {
                    case 18456:
                        ErrorMessage = "Database login fail";
                        break;
                    case 547:
                        ErrorMessage = "Can't be deleted as it is using by other tables";
                        break;
                    case 2627:
                        ErrorMessage = "Data already existing";
                        break;
                    case 2601:
                        ErrorMessage = "Data already existing";
                        break;
                    default:
                        ErrorMessage = SQLex.Message;
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Runs the prepared CmdCAP inside its own transaction and reports only through
        /// ErrorMessage, since it returns nothing. The inner catch records the failure and rolls
        /// back. The outer catches get exceptions thrown outside it, such as from the rollback
        /// itself.
        /// </summary>
        private void SqlCommandExecutionWithTransaction(CommandType cmdType, String CommandText)
        {
            ErrorMessage = "";
            try
            {
                using (ConCAP = new SqlConnection(ConStrng))
                {

                    try
                    {
                        CmdCAP.CommandType = cmdType;
                        CmdCAP.CommandText = CommandText;
                        CmdCAP.Connection = ConCAP;
                        ConCAP.Open();
                        tranCAP = ConCAP.BeginTransaction();
                        CmdCAP.Transaction = tranCAP;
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
            }
            catch (SqlException sqlex)
            {
                ErrorMessage = sqlex.Message;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }
        /// <summary>
        /// Fills every result set of the procedure into a new DsCAP, inside a transaction that
        /// exists only for this read. On failure ErrorMessage holds the reason, and the returned
        /// set holds whatever Fill had added, which may be nothing.
        /// </summary>
        private DataSet FillDataSet(String CommandText)
        {
            ErrorMessage = "";
            CmdCAP.CommandText = CommandText;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = CommandText;
            DsCAP = new DataSet();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    DaCAP = new SqlDataAdapter(CmdCAP);
                    DaCAP.Fill(DsCAP);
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
            return DsCAP;
        }
        /// <summary>
        /// On failure this returns an empty table and ErrorMessage holds the reason.
        /// </summary>
        private DataTable FillDataTable(String CommandText)
        {
            ErrorMessage = "";
            // Created before the try, so a failure still returns a valid empty table.
            dt = new DataTable();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = CommandText;
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    DsCAP = new DataSet();
                    DaCAP = new SqlDataAdapter(CmdCAP);
                    DaCAP.Fill(DsCAP);
                    // Only the first result set is kept. A procedure that returns none makes
                    // Tables[0] throw, which leaves the empty table created above as the result.
                    dt = DsCAP.Tables[0];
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
            return dt;
        }
        private SqlDataReader ExecuteDataReader(String CommandText)
        {
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = CommandText;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.Connection = ConCAP;
                ConCAP.Open();
                DrCAP = CmdCAP.ExecuteReader();
                return DrCAP;
            }
        }

        #endregion subroutines

        #region Haltsheet

        /// <summary>
        /// Lists the items of one type through FillDataTable.
        /// </summary>
        public DataTable GetItemsByItemType(char ItemType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            FillDataTable("uspGetItemsByType");
            return dt;
        }
        #endregion Haltsheet
        #region Fixed assets
        #region Equipments

        /// <summary>
        /// Lists the equipment for one lab through FillDataTable.
        /// </summary>
        public DataTable GetEquipmentList(int LabId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            FillDataTable("uspGetEquipmentList");
            return dt;
        }
        public DataTable GetEquipmentDetails(int EquipmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EquipmentId", SqlDbType.SmallInt, 0, EquipmentId);
            FillDataTable("uspGetEquipmentList");
            return dt;
        }
        #endregion Equipments
        #endregion Fixed assets
        #region STUDENT HALT GENERATION

        #region ADD NEW HALT
        public string AssignHaltToStudents(int HaltId, int RouteId, DataTable dtHalts)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    // Here the command is built after the transaction begins, so it is attached to
                    // tranCAP directly rather than by a helper.
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspCheckVehicleCapacity";
                    AddParameter("@HaltId", SqlDbType.SmallInt, 0, HaltId);
                    AddParameter("@RouteId", SqlDbType.SmallInt, 0, RouteId);
                    AddParameter("@NewStudents", SqlDbType.SmallInt, 0, dtHalts.Rows.Count);
                    CmdCAP.ExecuteNonQuery();

                    // dtHalts is copied as given, with no id stamped and with its columns matched
                    // by position to the destination table.
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.FireTriggers, tranCAP);
                    // Sends one row per batch. All batches still commit or roll back together with
                    // the capacity check.
                    bulkCopy.BatchSize = 1;
                    bulkCopy.BulkCopyTimeout = 30;
                    //The name of the destination table on the server. 
                    bulkCopy.DestinationTableName = "tblStudentHalts";

                    //write the data in the "dataTable"
                    bulkCopy.WriteToServer(dtHalts);
                    tranCAP.Commit();
                    bulkCopy.Close();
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
        #endregion ADD NEW HALT
        #endregion STUDENT HALT GENERATION

    }
}
