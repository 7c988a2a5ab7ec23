/*
 * Hostel, store and indent data access, where each method fills the shared SqlCommand field CmdCAP
 * through AddParameter and runs one stored procedure. Most methods hand the command to
 * SqlCommandExecution, SqlCommandExecutionWithTransaction, FillDataTable or FillDataSet, then
 * return ErrorMessage, dt or DsCAP as those helpers leave them. InsertUpdateIndent,
 * HostelItemsIssue and HostelItemsReceiving open their own connection and transaction instead.
 * Each runs a header procedure that hands back a new id through an InputOutput parameter, writes
 * that id into every row of the caller's DataTable and bulk-copies the rows to a detail table, so
 * header and details commit or roll back together. CmdCAP, ConCAP, tranCAP, ErrorMessage, dt and
 * DsCAP are instance fields that every call overwrites, so one instance must run one call at a
 * time, and each method must create CmdCAP before it adds parameters.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPStoresDAL : IDisposable
    {
        #region Indent Operations

        /// <summary>
        /// Saves an indent header and its item rows as one unit and returns an empty string on
        /// success or the exception text on failure. dtIndentItems must already hold every detail
        /// column, including IndentId, in the order of the destination table.
        /// </summary>
        public string InsertUpdateIndent(int IndentId, char IndentType, int DepartmentId, string IndentDate, DataTable dtIndentItems)
        {
            // Cleared first so a message left by an earlier call on this instance is not returned
            // as this call's failure.
            ErrorMessage = string.Empty;

            // The using block disposes the connection at the end, so ConCAP still points at a
            // closed connection after the method returns.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                // This outer try has only an empty finally, so an exception from Open or
                // BeginTransaction is not caught here and reaches the caller instead of becoming
                // ErrorMessage.
                try
                {
                    ConCAP.Open();
                    // One transaction covers both the header procedure and the bulk copy, so a
                    // failed detail insert also undoes the header row.
                    tranCAP = ConCAP.BeginTransaction();
                    //********* insert into master table
                    #region "Insert into master table"
                    try
                    {
                        CmdCAP = new SqlCommand();
                        // SqlClient refuses to execute a command on a connection with a pending
                        // local transaction unless the command is enlisted in it, so this
                        // assignment must stay.
                        CmdCAP.Transaction = tranCAP;
                        // The id travels as SmallInt, so it must fit in -32768..32767. An id
                        // outside that range fails when the command executes, and the catch below
                        // rolls back.
                        AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
                        AddParameter("@IndentType", SqlDbType.Char, 1, IndentType);
                        AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
                        AddParameter("@IndentDate", SqlDbType.VarChar, 11, IndentDate);
                        // InputOutput lets the procedure write back the id it used or created.
                        // That value, not the argument, is what the item rows receive.
                        CmdCAP.Parameters["@IndentId"].Direction = ParameterDirection.InputOutput;
                        CmdCAP.CommandText = "uspInsertUpdateIndent";
                        CmdCAP.CommandType = CommandType.StoredProcedure;
                        CmdCAP.Connection = ConCAP;
                        CmdCAP.ExecuteScalar();
                        // If the procedure leaves the id NULL, DBNull.ToString() gives "" and
                        // int.Parse throws. The catch then rolls back and returns the parse
                        // message.
                        IndentId = int.Parse(CmdCAP.Parameters["@IndentId"].Value.ToString());
                        //***** if successfull then update all row in dt with indentid 
                        foreach (DataRow row in dtIndentItems.Rows)
                        {
                            // Every row gets the same header id. A table without an IndentId
                            // column throws here, which also ends in a rollback.
                            row["IndentId"] = IndentId;
                        }
                        // Marks the edited rows Unchanged before the copy. The bulk copy reads
                        // current values either way.
                        dtIndentItems.AcceptChanges();
                        //***** insert into detail table
                        SqlBulkCopy objBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        // Rows go in batches of 50, so 120 rows make three round trips of 50, 50
                        // and 20. Because the copy runs inside tranCAP, a failure in the third
                        // batch still rolls back the first two. The copy may take up to 30
                        // seconds.
                        objBulkCopy.BatchSize = 50;
                        objBulkCopy.BulkCopyTimeout = 30;
                        // Only 'C' sends the rows to the systems indent detail table. Every other
                        // IndentType value uses the general one.
                        if (IndentType == 'C')
                            objBulkCopy.DestinationTableName = "tblSystemsIndentsDetails";
                        else
                            objBulkCopy.DestinationTableName = "tblIndentsDetails";
                        #endregion
                        // With no ColumnMappings, SqlBulkCopy matches DataTable columns to table
                        // columns by position, so reordering columns in the caller's table shifts
                        // data into the wrong fields.
                        objBulkCopy.WriteToServer(dtIndentItems);
                        // Commit happens only after the header procedure and the whole bulk copy
                        // have succeeded.
                        tranCAP.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rolls back the header and any copied batches. The exception text becomes
                        // the return value instead of being rethrown.
                        tranCAP.Rollback();
                        ErrorMessage = ex.Message;
                    }
                }
                finally
                {
                }
            }
            return ErrorMessage;
        }



        #endregion

        #region Hostel

        /// <summary>
        /// Reads the current caution deposit and room charge from two output parameters. Each stays
        /// 0 when the procedure returns NULL for it.
        /// </summary>
        public void GetHostelCharges(out int CautionDeposit, out int RoomCharge)
        {
            CautionDeposit = 0;
            RoomCharge = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@CautionDeposit", SqlDbType.Int, 0, null);
            AddParameter("@RoomCharges", SqlDbType.SmallInt, 0, null);
            CmdCAP.Parameters["@CautionDeposit"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@RoomCharges"].Direction = ParameterDirection.Output;
            // Output values are read only after the helper has executed the command, and only from
            // CmdCAP, so nothing may replace CmdCAP in between.
            SqlCommandExecution(CommandType.StoredProcedure, "uspGetHostelCharges");
            // A NULL output gives DBNull, whose ToString() is "", so this check skips parsing and
            // leaves the default of 0.
            if (CmdCAP.Parameters["@CautionDeposit"].Value.ToString() != "")
            {
                CautionDeposit = Int32.Parse(CmdCAP.Parameters["@CautionDeposit"].Value.ToString());
            }
            if (CmdCAP.Parameters["@RoomCharges"].Value.ToString() != "")
            {
                RoomCharge = Int32.Parse(CmdCAP.Parameters["@RoomCharges"].Value.ToString());
            }
        }
        /// <summary>
        /// RoomCharge is sent as SmallInt, so values above 32767 do not fit. The return value is
        /// whatever ErrorMessage holds after the helper runs.
        /// </summary>
        public string UpdateHostelCharges(int CautionDeposit, int RoomCharge)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CautionDeposit", SqlDbType.Int, 0, CautionDeposit);
            AddParameter("@RoomCharges", SqlDbType.SmallInt, 0, RoomCharge);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateHostelCharges");
            return ErrorMessage;
        }


        #region Hostel rooms
        /// <summary>
        /// Mode goes to the procedure unchanged, and the procedure chooses the operation from it.
        /// The furniture and fitting counts are TinyInt, so each must be 0..255, and RoomNo is at
        /// most 4 characters.
        /// </summary>
        public string InsertUpdateHostelRoom(char Mode, string RoomNo, int ReadingTables, int Chairs, int BedCots, int Lights, int Fans, bool InternetConnection, string Others, int RoomCapacity)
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
            AddParameter("@RoomCapacity", SqlDbType.SmallInt, 0, RoomCapacity);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelRoom");
            return ErrorMessage;
        }
        /// <summary>
        /// HostelId is sent as TinyInt here, so only 0..255 fits in this call.
        /// </summary>
        public DataTable GetHostelRoomDetails(string RoomNo, int HostelId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RoomNo", SqlDbType.VarChar, 4, RoomNo);
            AddParameter("@hostelid", SqlDbType.TinyInt, 0, HostelId);
            FillDataTable("uspHostelRoomDetails");
            return dt;
        }

        /// <summary>
        /// Calls the same procedure as GetHostelRoomDetails but adds no parameters, so it relies on
        /// the procedure accepting RoomNo and hostelid as absent.
        /// </summary>
        public DataTable GetHostelRooms()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspHostelRoomDetails");
            return dt;
        }

        public string DeleteHostelRoom(string roomNo, int HostelId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RoomNo", SqlDbType.VarChar, 4, roomNo);
            AddParameter("@HostelId", SqlDbType.SmallInt, 0, HostelId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteHostelRoom");
            return ErrorMessage;
        }
        #endregion

        #region Hostel Registration
        /// <summary>
        /// Unlike the other single-procedure writes here, this one runs through the transactional
        /// helper, so the procedure's work is committed or rolled back as one unit on the helper's
        /// side.
        /// </summary>
        public string InsertHostelRegistration(string RollNo, int CautionDeposit, int AmountBeingPaid, char MenuType, string RoomNo, bool IsCheckingRequired, string JoinDate, int UserId, int HostelId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@CautionDeposit", SqlDbType.Int, 0, CautionDeposit);
            AddParameter("@AmountBeingPaid", SqlDbType.Int, 0, AmountBeingPaid);
            AddParameter("@MenuType", SqlDbType.Char, 1, MenuType);
            AddParameter("@RoomNo", SqlDbType.VarChar, 4, RoomNo);
            AddParameter("@IsCheckingRequired", SqlDbType.Bit, 0, IsCheckingRequired);
            AddParameter("@JoinDate", SqlDbType.VarChar, 11, JoinDate);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            AddParameter("@HostelId", SqlDbType.SmallInt, 0, HostelId);
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspHostelRegistration");
            return ErrorMessage;
        }
        #endregion

        # region Hostel item category
        /// <summary>
        /// Insert and update share one procedure. CategoryId 0 sends Mode 'I', so a new category is
        /// created, while any other id, for example 7, sends 'U' for that category.
        /// DeleteHostelItemCategory reuses the same procedure with 'D'.
        /// </summary>
        public string InsertHostelItemCategory(int CategoryId, string CategoryName)
        {
            CmdCAP = new SqlCommand();
            char Mode = 'U';
            if (CategoryId == 0)
                Mode = 'I';
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@CategoryId", SqlDbType.TinyInt, 0, CategoryId);
            AddParameter("@CategoryName", SqlDbType.VarChar, 20, CategoryName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelItemCategory");
            return ErrorMessage;
        }
        /// <summary>
        /// Sends only Mode 'D' and the id to the shared insert/update procedure, which leaves
        /// CategoryName for the procedure to treat as absent.
        /// </summary>
        public string DeleteHostelItemCategory(int CategoryId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@CategoryId", SqlDbType.TinyInt, 0, CategoryId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelItemCategory");
            return ErrorMessage;
        }
        public DataTable GetHostelItemCategories()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetHostelItemCategories");
            return dt;
        }
        #endregion

        #region Hostel General Items
        /// <summary>
        /// ItemId 0 selects insert and any other id selects update, as with categories. ItemRate
        /// and CurrentStock are doubles sent as Real (single precision), so only about seven
        /// significant digits reach the database.
        /// </summary>
        public string InsertUpdateHostelGenralItem(int ItemId, string ItemName, int CategoryId, double ItemRate, string ItemUnits, double CurrentStock, int ReOrderLevel)
        {
            char Mode = ItemId == 0 ? 'I' : 'U';
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@ItemId", SqlDbType.SmallInt, 0, ItemId);
            AddParameter("@ItemName", SqlDbType.VarChar, 30, ItemName);
            AddParameter("@CategoryId", SqlDbType.TinyInt, 0, CategoryId);
            AddParameter("@ItemRate", SqlDbType.Real, 0, ItemRate);
            AddParameter("@ItemUnits", SqlDbType.VarChar, 10, ItemUnits);
            AddParameter("@CurrentStock", SqlDbType.Real, 0, CurrentStock);
            AddParameter("@ReOrderLevel", SqlDbType.SmallInt, 0, ReOrderLevel);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelGeneralItem");
            return ErrorMessage;
        }
        public DataTable GetHostelGeneralItems(int CategoryId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CategoryId", SqlDbType.TinyInt, 0, CategoryId);
            FillDataTable("uspGetHostelGeneralItems");
            return dt;
        }
        /// <summary>
        /// Deletes through the shared insert/update procedure with Mode 'D'. The procedure receives
        /// no name, rate or stock values.
        /// </summary>
        public string DeleteHostelGeneralItem(int ItemId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@ItemId", SqlDbType.TinyInt, 0, ItemId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelGeneralItem");
            return ErrorMessage;
        }

        #endregion

        #region hostel special items
        /// <summary>
        /// Follows the same 0-means-insert rule as the general items. ItemType is stored with the
        /// item and is the same code that GetHostelSpecialMenuItem filters on.
        /// </summary>
        public string InsertUpdateHostelSpecialMenuItem(int ItemId, string ItemName, char ItemType, double ItemRate, string ItemUnits, double CurrentStock, int ReOrderLevel)
        {
            char Mode = ItemId == 0 ? 'I' : 'U';
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@ItemId", SqlDbType.Int, 0, ItemId);
            AddParameter("@ItemName", SqlDbType.VarChar, 30, ItemName);
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            AddParameter("@ItemRate", SqlDbType.Real, 0, ItemRate);
            AddParameter("@ItemUnits", SqlDbType.VarChar, 10, ItemUnits);
            AddParameter("@CurrentStock", SqlDbType.Real, 0, CurrentStock);
            AddParameter("@ReOrderLevel", SqlDbType.SmallInt, 0, ReOrderLevel);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelSpecialMenuItem");
            return ErrorMessage;
        }
        /// <summary>
        /// Returns only the special menu items whose type matches ItemType.
        /// </summary>
        public DataTable GetHostelSpecialMenuItem(char ItemType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            FillDataTable("uspGetHostelSpecialMenuItems");
            return dt;
        }
        /// <summary>
        /// Deletes through the shared special-item procedure with Mode 'D' and the item id.
        /// </summary>
        public string DeleteHostelSpecialMenuItem(int ItemId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@ItemId", SqlDbType.TinyInt, 0, ItemId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelSpecialMenuItem");
            return ErrorMessage;
        }


        #endregion
        #region hostel suppliers
        /// <summary>
        /// SupplierId 0 sends 'I' and any other id sends 'U'. The id is TinyInt, so existing ids
        /// must be 0..255.
        /// </summary>
        public string InsertUpdateHostelSupplier(int SupplierId, string SupplierName, string Address, string ContactNo, string ContactPerson)
        {
            CmdCAP = new SqlCommand();
            char mode = SupplierId == 0 ? 'I' : 'U';
            AddParameter("@Mode", SqlDbType.Char, 1, mode);
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@SupplierName", SqlDbType.VarChar, 50, SupplierName);
            AddParameter("@Address", SqlDbType.VarChar, 100, Address);
            AddParameter("@ContactNo", SqlDbType.VarChar, 15, ContactNo);
            AddParameter("@ContactPerson", SqlDbType.VarChar, 50, ContactPerson);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelSupplier");
            return ErrorMessage;
        }
        /// <summary>
        /// Adds the supplier filter only for ids above 0. For 0 or a negative id the parameter is
        /// omitted, and the procedure runs with its own handling of a missing id.
        /// </summary>
        public DataTable GetHostelSuppliersList(int SupplierId)
        {
            CmdCAP = new SqlCommand();
            if (SupplierId > 0)
            {
                AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            }
            FillDataTable("uspGetHostelSuppliers");
            return dt;
        }
        /// <summary>
        /// Deletes through the shared supplier procedure with Mode 'D'.
        /// </summary>
        public string DeleteHostelSupplier(int SupplierId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHostelSupplier");
            return ErrorMessage;
        }

        #endregion

        /// <summary>
        /// Records an issue header and its item rows in one transaction. Unlike InsertUpdateIndent,
        /// the command is built before the connection exists, and the catch covers Open and
        /// BeginTransaction as well.
        /// </summary>
        public string HostelItemsIssue(string IssueDate, char ItemType, DataTable dtItems)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // The id starts as 0 on input. The procedure must overwrite it with the new positive
            // issue id.
            AddParameter("@IssueId", SqlDbType.Int, 0, 0);
            AddParameter("@IssueDate", SqlDbType.VarChar, 11, IssueDate);
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            CmdCAP.Parameters["@IssueId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspInsertHostelItemsIssue";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    // The command is attached to the new connection and its transaction only here,
                    // because the connection did not exist when the parameters were added.
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    int IssueId = 0;
                    // A NULL id is treated as 0, which the next check turns into a rollback
                    // instead of a parse error.
                    if (CmdCAP.Parameters["@IssueId"].Value != DBNull.Value)
                    {
                        IssueId = Convert.ToInt32(CmdCAP.Parameters["@IssueId"].Value);
                    }
                    // Any id of 0 or less means the header was not created. The transaction is
                    // rolled back, and a fixed message is returned in place of an exception text.
                    if (IssueId > 0)
                    {
                        foreach (DataRow row in dtItems.Rows)
                        {
                            // dtItems must contain an IssueId column, and every row receives the
                            // new id before the copy.
                            row["IssueId"] = IssueId;
                        }
                        dtItems.AcceptChanges();
                        // No BatchSize is set, so all rows go in a single batch with the default
                        // 30-second timeout. Columns are matched to tblHostelIssueDetails by
                        // position.
                        SqlBulkCopy objBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        objBulkCopy.DestinationTableName = "tblHostelIssueDetails";
                        objBulkCopy.WriteToServer(dtItems);
                        tranCAP.Commit();
                    }
                    else
                    {
                        tranCAP.Rollback();
                        ErrorMessage = "Error when generate issue.id";
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    // tranCAP is a field, so if Open fails it can still hold an earlier call's
                    // transaction. A transaction's Connection is null once it has been committed
                    // or rolled back, so this check avoids a second Rollback that would throw
                    // inside the catch.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
                finally
                {

                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Works like HostelItemsIssue but writes a receipt header with supplier and bill number,
        /// then copies the rows to tblHostelReceiptDetails. dtItems needs a ReceiptId column.
        /// </summary>
        public string HostelItemsReceiving(string ReceiptDate, int SupplierId, string BillNumber, char Itemtype, DataTable dtItems)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@ReceiptId", SqlDbType.Int, 0, 0);
            AddParameter("@ReceiptDate", SqlDbType.VarChar, 11, ReceiptDate);
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@BillNumber", SqlDbType.VarChar, 10, BillNumber);
            AddParameter("@ItemsType", SqlDbType.Char, 1, Itemtype);
            // The procedure must return a positive receipt id here, otherwise the whole receipt is
            // rolled back.
            CmdCAP.Parameters["@ReceiptId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspInsertHostelItemReceipt";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    int ReceiptId = 0;
                    if (CmdCAP.Parameters["@ReceiptId"].Value != DBNull.Value)
                    {
                        ReceiptId = Convert.ToInt32(CmdCAP.Parameters["@ReceiptId"].Value);
                    }
                    if (ReceiptId > 0)
                    {
                        // Every item row takes the new receipt id; its columns must follow the
                        // order of tblHostelReceiptDetails.
                        foreach (DataRow row in dtItems.Rows)
                            row["ReceiptId"] = ReceiptId;
                        // The rows' edits are not accepted first, but the bulk copy reads their
                        // current values, so the new ReceiptId still reaches the server.
                        SqlBulkCopy objBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        objBulkCopy.DestinationTableName = "tblHostelReceiptDetails";
                        objBulkCopy.WriteToServer(dtItems);
                        tranCAP.Commit();
                    }
                    else
                    {
                        tranCAP.Rollback();
                        ErrorMessage = "Error when generate receipt.id";
                    }
                }
                catch (Exception ex)
                {
                    // The message is recorded before the guarded rollback, so the original error
                    // is returned even when no rollback is possible.
                    ErrorMessage = ex.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
                finally
                {

                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Month is Char(2), so a one-character value is padded to two. Each charge is SmallInt and
        /// must not exceed 32767.
        /// </summary>
        public string GenerateHostelMonthlyBill(string Month, int Year, int ElectricityCharges, int WaterCharges, int MiscCharges)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Month", SqlDbType.Char, 2, Month);
            AddParameter("@Year", SqlDbType.SmallInt, 0, Year);
            AddParameter("@ElectricityCharges", SqlDbType.SmallInt, 0, ElectricityCharges);
            AddParameter("@WaterCharges", SqlDbType.SmallInt, 0, WaterCharges);
            AddParameter("@MiscCharges", SqlDbType.SmallInt, 0, MiscCharges);
            SqlCommandExecution(CommandType.StoredProcedure, "uspGenerateHostelMonthlyBill");
            return ErrorMessage;

        }

        /// <summary>
        /// Returns what the procedure reports as due for one roll number and month. MonthName is
        /// capped at 5 characters.
        /// </summary>
        public DataTable GetHostelDueAmountByRollNo(string RollNo, string MonthName)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@MonthName", SqlDbType.VarChar, 5, MonthName);
            FillDataTable("uspGetHostelFeeDueByRollNo");
            return dt;
        }

        /// <summary>
        /// GetXml serialises the whole DataSet, every table and row, into one XML string that the
        /// procedure reads from a single Text parameter. Table and column names in dsItems
        /// therefore become element names the procedure must expect.
        /// </summary>
        public string UpdateHostelItemRates(char ItemType, DataSet dsItems)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ItemType", SqlDbType.Char, 1, ItemType);
            // Text carries no length limit of its own, so large rate lists still fit in one call.
            AddParameter("@XMLData", SqlDbType.Text, 0, dsItems.GetXml());
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateItemRates");
            return ErrorMessage;
        }

        public DataTable GetItemUnits()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetItemUnits");
            return dt;
        }

        /// <summary>
        /// All three amounts are SmallInt, so a total above 32767 does not fit this call.
        /// </summary>
        public string InsertHostelFeePayment(string RollNo, string MonthName, int TotalAmount, int AmountBeingPaid, int CautionDeposit)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@MonthName", SqlDbType.VarChar, 5, MonthName);
            AddParameter("@TotalAmount", SqlDbType.SmallInt, 0, TotalAmount);
            AddParameter("@AmountBeingPaid", SqlDbType.SmallInt, 0, AmountBeingPaid);
            AddParameter("@PayingCautionDeposit", SqlDbType.SmallInt, 0, CautionDeposit);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertHostelFeePayment");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the procedure's list of bills that have not been cleared.
        /// </summary>
        public DataTable GetUnClearedHostelBills()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetHostelUnClearedBills");
            return dt;
        }

        public string ClearHostelBills(string ReceiptIds)
        {
            CmdCAP = new SqlCommand();
            // The ids go as one delimited string. The parameter size follows the length of the
            // list.
            AddParameter("@ReceiptIds", SqlDbType.VarChar, 0, ReceiptIds);
            SqlCommandExecution(CommandType.StoredProcedure, "uspHostelBillsClearing");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the procedure's list of rooms that are available.
        /// </summary>
        public DataTable GetAvailableHostelRooms()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetAvaibleHostelRooms");
            return dt;
        }
        /// <summary>
        /// ReportType 'D' asks the shared report procedure for defaulters. RoomNo "0" means every
        /// room and HostelId 0 means every hostel, so in those cases the filter parameter is not
        /// sent.
        /// </summary>
        public DataTable GetHostelDefaultersList(string RoomNo, int HostelId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReportType", SqlDbType.Char, 1, 'D');
            if (RoomNo != "0")
            {
                AddParameter("@RoomNo", SqlDbType.VarChar, 4, RoomNo);
            }
            if (HostelId > 0)
            {
                AddParameter("@HostelId", SqlDbType.SmallInt, 0, HostelId);
            }
            FillDataTable("uspGetHostelFeeDefaulters");
            return dt;
        }
        /// <summary>
        /// Course-based defaulter report ('C'). CourseId is always sent, BranchId only above 0, and
        /// SemesterId from 0 upward, so 0 is a real semester filter and only a negative value such
        /// as -1 drops it.
        /// </summary>
        public DataTable GetHostelDefaultersList(int CourseId, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReportType", SqlDbType.Char, 1, 'C');
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            FillDataTable("uspGetHostelFeeDefaulters");
            return dt;
        }
        /// <summary>
        /// Student report ('S') from the same procedure. Here "-", not "0", is the value that
        /// leaves out the room filter.
        /// </summary>
        public DataTable GetHostelStudents(string RoomNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReportType", SqlDbType.Char, 1, 'S');
            if (RoomNo != "-")
            {
                AddParameter("@RoomNo", SqlDbType.VarChar, 4, RoomNo);
            }
            FillDataTable("uspGetHostelFeeDefaulters");
            return dt;
        }
        /// <summary>
        /// Builds the student list used for cards. Each filter is added only when set: branch above
        /// 0, semester 0 or more, hostel above 0, and a room other than "" or "0".
        /// </summary>
        public DataTable GetHostelStudents_GenerateCards(int CourseId, int BranchId, int SemesterId, int HostelId, string RoomNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReportType", SqlDbType.Char, 1, 'S');
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            if (SemesterId >= 0)
                AddParameter("@SemesterId", SqlDbType.SmallInt, 0, SemesterId);
            if (HostelId > 0)
                AddParameter("@HostelId", SqlDbType.SmallInt, 0, HostelId);
            if (RoomNo != string.Empty && RoomNo != "0")
                AddParameter("@RoomNo", SqlDbType.VarChar, 4, RoomNo);
            FillDataTable("uspGetHostelFeeDefaulters");
            return dt;
        }
        /// <summary>
        /// A non-empty RollNo replaces all course filters, so only the roll number is sent. Null is
        /// not equal to string.Empty and also takes the roll-number branch.
        /// </summary>
        public DataTable GetHostelStudents(int CourseId, int BranchId, int SemesterId, string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReportType", SqlDbType.Char, 1, 'S');
            if (RollNo == string.Empty)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                if (BranchId > 0)
                {
                    AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
                }
                if (SemesterId >= 0)
                {
                    AddParameter("@SemesterId", SqlDbType.SmallInt, 0, SemesterId);
                }
            }
            else
            {
                AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
            }
            FillDataTable("uspGetHostelFeeDefaulters");
            return dt;
        }
        /// <summary>
        /// Returns the student report as a DataSet and also passes back room capacity and occupancy
        /// through two SmallInt output parameters. Both stay 0 when the procedure returns NULL.
        /// </summary>
        public DataSet GetHostelStudents(string RoomNo, out int TotalCapacity, out int Occupied, int HostelId)
        {
            TotalCapacity = 0;
            Occupied = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@ReportType", SqlDbType.Char, 1, 'S');
            if (RoomNo != "0")
            {
                AddParameter("@RoomNo", SqlDbType.VarChar, 4, RoomNo);
            }
            AddParameter("@TotalCapacity", SqlDbType.SmallInt, 0, 0);
            AddParameter("@Occupied", SqlDbType.SmallInt, 0, 0);
            if (HostelId > 0)
            {
                AddParameter("@HostelId", SqlDbType.SmallInt, 0, HostelId);
            }
            CmdCAP.Parameters["@TotalCapacity"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@Occupied"].Direction = ParameterDirection.Output;
            // Output parameter values become readable once the results have been read, so the two
            // reads must come after FillDataSet.
            FillDataSet("uspGetHostelFeeDefaulters");
            if (CmdCAP.Parameters["@TotalCapacity"].Value != DBNull.Value)
            {
                // Convert.ToInt16 matches the SmallInt output, so the value always fits before it
                // widens to int.
                TotalCapacity = Convert.ToInt16(CmdCAP.Parameters["@TotalCapacity"].Value);
            }
            if (CmdCAP.Parameters["@Occupied"].Value != DBNull.Value)
            {
                Occupied = Convert.ToInt16(CmdCAP.Parameters["@Occupied"].Value);
            }
            return DsCAP;
        }
        /// <summary>
        /// This overload sends no ReportType and calls a different procedure from the other
        /// GetHostelStudents overloads. The semester filter again starts at 0.
        /// </summary>
        public DataSet GetHostelStudents(int CourseId, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            FillDataSet("uspGetHostelStudentsByCourse");
            return DsCAP;
        }
        /// <summary>
        /// Reuses the course-based procedure with only a name parameter, so the course, branch and
        /// semester filters are left to the procedure's handling of absent values.
        /// </summary>
        public DataTable GetHostelersList(string SearchName)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@studentorstaffname", SqlDbType.VarChar, 50, SearchName);
            FillDataTable("uspGetHostelStudentsByCourse");
            return dt;
        }


        /// <summary>
        /// Returns the payments for one roll number and copies ErrorMessage into ErrMsg, so callers
        /// learn of a failure without reading the shared field.
        /// </summary>
        public DataSet GetHostelFeePayments(string RollNo, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetHostelPayments");
            ErrMsg = ErrorMessage;
            return DsCAP;
        }

        #endregion
    }
}
