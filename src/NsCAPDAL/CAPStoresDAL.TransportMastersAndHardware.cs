/*
 * Serves the school transport records (halts, routes, drivers, vehicle renewals, student transport
 * lists) and the computer hardware records (items, purchase orders, receipts, installations,
 * defective components, warranties) from stored procedures. Most methods follow one pattern:
 * create a fresh CmdCAP, attach parameters with AddParameter, then pass the command to
 * FillDataTable, FillDataSet or SqlCommandExecution and return the shared dt, DsCAP or
 * ErrorMessage field. The command, connection, transaction and results all live in instance
 * fields, so each method must finish building and running its command before another method on the
 * same instance starts. A few methods open their own connection and transaction so that several
 * steps commit or roll back together. Several methods send row sets to procedures as XML built
 * from a DataTable.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace NsCAPDAL
{
    public partial class CAPStoresDAL : IDisposable
    {
        public DataTable GetTransportStaff(int DepartmentId)
        {
            // A new command is created first because AddParameter attaches to CmdCAP, and
            // parameters left from an earlier call would otherwise be sent as well.
            CmdCAP = new SqlCommand();
            AddParameter("@searchby", SqlDbType.Char, 1, 'E');
            if (DepartmentId > 0)
            {
                AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            }
            FillDataTable("uspGetStudentsByBusRoute");
            return dt;
        }
        /// <summary>
        /// Runs the caller's SQL text exactly as given, inside its own transaction, so a batch of
        /// several statements either commits as a whole or is rolled back as a whole. Returns an
        /// empty string on success or the exception message on failure.
        /// </summary>
        public string UpdateStudentsHalt(string UpdateQuery)
        {
            // ErrorMessage is shared with the other methods, so it is cleared here; otherwise a
            // message from an earlier failed call would come back after a successful one.
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = UpdateQuery;
                    CmdCAP.CommandType = CommandType.Text;
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // SqlTransaction.Connection becomes null once a transaction has been committed
                    // or rolled back, so this test rolls back only a transaction that is still
                    // open. That includes skipping a finished transaction left in tranCAP by an
                    // earlier call when Open fails before a new one begins.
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
        /// The dates go to the procedure as VarChar(11) text, so the procedure does its own
        /// conversion. The returned DataSet can hold more than one result table.
        /// </summary>
        public DataSet ShowAllVehiclesExpenditure(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataSet("uspGetAllVehiclesExpenditure");
            return DsCAP;
        }
        /// <summary>
        /// Takes the same kind of date range, but sent as SmallDateTime, so the strings are
        /// converted when the command runs and a string that cannot be parsed fails at that point.
        /// </summary>
        public DataSet GetTransportDeRegisteredStudentsList(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            FillDataSet("uspGetTransportDeregisterdStudents");
            return DsCAP;
        }
        public DataSet GetVehicleInsuranceRenewalDetails()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetVehicleInsurancePremiumAndRenewalDetails");
            return DsCAP;
        }
        /// <summary>
        /// Looks up the premium periodicity rows for a single policy number of up to 50 characters.
        /// </summary>
        public System.Data.DataTable GetVehiclePremiumPeriodicity(string PolicyNo)
        {
            CmdCAP = new System.Data.SqlClient.SqlCommand();
            AddParameter("@PolicyNo", SqlDbType.VarChar, 50, PolicyNo);
            FillDataTable("uspGetPremiumPeriodicity");
            return dt;
        }
        public DataSet GetTransportStrength()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetTransportStrength");
            return DsCAP;
        }
        /// <summary>
        /// A HaltId of 0 selects mode 'I' and inserts a new halt; any other value, for example 12,
        /// selects 'U' and updates halt 12. DeleteHalt uses the same procedure with mode 'D'. The
        /// result is whatever ErrorMessage holds after SqlCommandExecution.
        /// </summary>
        public string InsertUpdateHalt(int HaltId, string HaltName, double Amount)
        {
            CmdCAP = new SqlCommand();
            char Mode = HaltId == 0 ? 'I' : 'U';
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@HaltId", SqlDbType.SmallInt, 0, HaltId);
            AddParameter("@HaltName", SqlDbType.VarChar, 50, HaltName);
            AddParameter("@Amount", SqlDbType.Float, 0, Amount);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspSaveHalt");
            return ErrorMessage;
        }
        /// <summary>
        /// Sends only the mode and the id, because uspSaveHalt needs nothing else to remove a halt.
        /// </summary>
        public string DeleteHalt(int HaltId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@HaltId", SqlDbType.SmallInt, 0, HaltId);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspSaveHalt");
            return ErrorMessage;
        }
        /// <summary>
        /// Reads the halt list used to fill route and student halt choices.
        /// </summary>
        public DataTable GetHaltNames()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetHalts");
            return dt;
        }
        /// <summary>
        /// Saves a route and its ordered halts in one transaction. The route row is written first,
        /// the halt rows are bulk-copied into a staging table, then uspupdateroutehalts runs for
        /// the route. A failure at any step undoes all three. Returns an empty string on success or
        /// the exception message on failure.
        /// </summary>
        public string InsertUpdateRoute(int RouteId, string RouteNo, int VehicleId, int StartPoint, int DriverId, DataTable DtHalts)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // RouteId 0 means a new route ('I'); any other id updates that route ('U').
            char Mode = RouteId == 0 ? 'I' : 'U';
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@RouteId", SqlDbType.SmallInt, 0, RouteId);
            AddParameter("@RouteNo", SqlDbType.VarChar, 20, RouteNo);
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@StartPoint", SqlDbType.SmallInt, 0, StartPoint);
            AddParameter("@driverid", SqlDbType.SmallInt, 0, DriverId);
            // InputOutput lets the procedure hand back the id it assigns to a new route, which is
            // read after the first execution.
            CmdCAP.Parameters["@RouteId"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspSaveRoute";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            // This method owns the connection and the transaction itself, not SqlCommandExecution,
            // so the route, its halt rows and the final update share one transaction.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // Only a new route needs its id stamped into the halt rows. For an update, the
                    // rows must already carry the existing RouteId.
                    if (RouteId == 0)
                    {
                        // If the procedure returns DBNull, RouteId stays 0 and every halt row is
                        // stamped with 0. Convert.ToInt16 matches the SmallInt parameter type.
                        if (CmdCAP.Parameters["@RouteId"].Value != System.DBNull.Value)
                        {
                            RouteId = Convert.ToInt16(CmdCAP.Parameters["@RouteId"].Value);
                        }
                        foreach (DataRow dr in DtHalts.Rows)
                        {
                            // DtHalts must have a "RouteId" column. A missing column throws, which
                            // rolls back the route insert and returns the message.
                            dr["RouteId"] = RouteId;
                        }
                        //after assiging any value directly to datatable we have to use aceptchanges
                        DtHalts.AcceptChanges();
                    }
                    // The bulk copy joins the same transaction, so the staged rows disappear with
                    // the route if a later step fails. CheckConstraints makes the server enforce
                    // the table's constraints on the copied rows. Without column mappings, columns
                    // are matched by position, so DtHalts must list its columns in the same order
                    // as tblRouteHalts_Temp.
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    bulkCopy.DestinationTableName = "tblRouteHalts_Temp";
                    bulkCopy.WriteToServer(DtHalts);
                    // The route parameters are cleared so they are not sent to
                    // uspupdateroutehalts. The command keeps its connection, its transaction and
                    // its StoredProcedure type, so only the text has to change.
                    CmdCAP.Parameters.Clear();
                    AddParameter("@routeid", System.Data.SqlDbType.SmallInt, 0, RouteId);
                    CmdCAP.CommandText = "uspupdateroutehalts";
                    CmdCAP.ExecuteNonQuery();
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
        /// <summary>
        /// Deletes through the same uspSaveRoute procedure with mode 'D', outside any transaction
        /// opened here.
        /// </summary>
        public string DeleteRoute(int RouteId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@RouteId", SqlDbType.SmallInt, 0, RouteId);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspSaveRoute");
            return ErrorMessage;
        }
        public DataTable GetDriversList()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspgetdrivers");
            return dt;
        }
        /// <summary>
        /// DriverId 0 inserts a driver ('I'); any other id updates that driver ('U'). DeleteDriver
        /// uses the same procedure with mode 'D'.
        /// </summary>
        public string InsertUpdateDriver(int DriverId, int EmployeeId, string Code, string Name,
            string Address, string MobileNo, string DateOfBirth, string DateOfJoin, string LicenceNo, string ValidUpto,
            double Experience)
        {
            CmdCAP = new SqlCommand();
            char Mode = DriverId == 0 ? 'I' : 'U';
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            AddParameter("@driverid", SqlDbType.SmallInt, 0, DriverId);
            AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@drivercode", SqlDbType.VarChar, 20, Code);
            {
                // The name, address, mobile number, birth date and joining date are sent only when
                // EmployeeId is -1. For any other EmployeeId these five parameters are left out,
                // and the matching arguments are ignored.
                if (EmployeeId == -1)
                {
                    AddParameter("@drivername", SqlDbType.VarChar, 100, Name);
                    AddParameter("@correspondaddress", SqlDbType.VarChar, 200, Address);
                    // The mobile number parameter holds 10 characters.
                    AddParameter("@mobileno", SqlDbType.VarChar, 10, MobileNo);
                    AddParameter("@dob", SqlDbType.SmallDateTime, 0, DateOfBirth);
                    AddParameter("@doj", SqlDbType.SmallDateTime, 0, DateOfJoin);
                }
            }
            AddParameter("@licenceno", SqlDbType.VarChar, 20, LicenceNo);
            // The date strings for @dob, @doj and @validupto are converted to SmallDateTime when
            // the command runs.
            AddParameter("@validupto", SqlDbType.SmallDateTime, 0, ValidUpto);
            AddParameter("@experience", SqlDbType.Float, 0, Experience);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspinsertupdatedriver");
            return ErrorMessage;
        }
        public string DeleteDriver(int DriverId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@driverid", SqlDbType.SmallInt, 0, DriverId);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspinsertupdatedriver");
            return ErrorMessage;
        }
        /// <summary>
        /// Head ids are sent as TinyInt, so they must lie between 0 and 255. HeadId 0 inserts a
        /// head; any other id updates that head.
        /// </summary>
        public string InsertUpdateVehicleRenewalHead(int HeadId, string HeadName)
        {
            CmdCAP = new SqlCommand();
            char Mode = HeadId == 0 ? 'I' : 'U';
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            AddParameter("@headid", SqlDbType.TinyInt, 0, HeadId);
            AddParameter("@headname", SqlDbType.VarChar, 50, HeadName);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspsavevehiclerenewalheads");
            return ErrorMessage;
        }
        public string DeleteVehicleRenewalHead(int HeadId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@headid", SqlDbType.TinyInt, 0, HeadId);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspsavevehiclerenewalheads");
            return ErrorMessage;
        }
        /// <summary>
        /// Reads the heads through the same procedure that saves them, selected by mode 'G'.
        /// </summary>
        public DataTable GetVehicleRenewalHeads()
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'G');
            FillDataTable("uspsavevehiclerenewalheads");
            return dt;
        }
        /// <summary>
        /// Returns the renewal history of one head for one vehicle. Both ids must fit TinyInt.
        /// </summary>
        public DataTable GetVehicleRenewalDetails(int VehicleId, int HeadId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@vehicleid", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@headid", SqlDbType.TinyInt, 0, HeadId);
            FillDataTable("uspgetvehiclerenewaldetails");
            return dt;
        }
        /// <summary>
        /// Records one renewal payment in its own transaction. Returns an empty string on success
        /// or the exception message on failure.
        /// </summary>
        public string SaveVehicleRenewalPayment(int VehicleId, int HeadId, string PaymentDate,
            double PayingAmount, string NextRenewalDate, int UserId,string DueDate)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@vehicleid", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@headid", SqlDbType.TinyInt, 0, HeadId);
            AddParameter("@paymentdate", SqlDbType.SmallDateTime, 0, PaymentDate);
            // An empty DueDate leaves @prevduedate out of the call, so the procedure receives no
            // previous due date.
            if (DueDate != string.Empty)
            {
                AddParameter("@prevduedate", SqlDbType.SmallDateTime, 0, DueDate);
            }
            // PayingAmount narrows from double to Real, which keeps about seven significant
            // digits.
            AddParameter("@payingamount", SqlDbType.Real, 0, PayingAmount);
             AddParameter("@nextrenewaldate", SqlDbType.SmallDateTime, 0, NextRenewalDate);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspsavevehiclerenewalentry";
            // The single procedure call is wrapped in a transaction, so any changes the procedure
            // has made before an error are rolled back here.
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
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        public DataSet GetVehicleRenewalRecord()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspgetvehiclerenewalrecord");
            return DsCAP;
        }
        /// <summary>
        /// Removes one renewal entry, picked out by vehicle, head and serial number, in its own
        /// transaction. Returns an empty string or the exception message.
        /// </summary>
        public string DeleteVehicleRenewal(int VehicleId, int HeadId, int SerialNo,
          string RenewedOn, string DueDate, double PreviousAmount)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@vehicleid", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@headid", SqlDbType.TinyInt, 0, HeadId);
            AddParameter("@serialno", SqlDbType.SmallInt, 0, SerialNo);
            // RenewedOn is sent as text of up to 10 characters, not as a date.
            AddParameter("@renewon", SqlDbType.VarChar, 10, RenewedOn);
            // The previous due date and the previous paid amount are sent only as a pair, and only
            // when DueDate is non-empty.
            if(DueDate!=string.Empty)
            {
                AddParameter("@prevduedate", SqlDbType.SmallDateTime, 0, DueDate);
                AddParameter("@prevpaidamt", SqlDbType.Real, 0, PreviousAmount);
            }
            CmdCAP.CommandText = "uspdeletevehiclerenewal";
            CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;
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
        /// Loads the lookup tables needed before a transport import.
        /// </summary>
        public DataSet GetDataToImportTransportStudents()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetDataToTransportDataImport");
            return DsCAP;
        }
        /// <summary>
        /// Bulk-inserts student halt rows into tblstudenthalts within one transaction, so either
        /// every row is kept or none is. Returns an empty string or the exception message.
        /// </summary>
        public string ImportTransportStudents(DataTable DtStudents)
        {
            ErrorMessage = string.Empty;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    // FireTriggers makes the table's insert triggers run for the copied rows; a
                    // bulk copy skips them by default. Columns are matched by position, so
                    // DtStudents must follow the table's column order.
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.FireTriggers, tranCAP);
                    // A batch size of 1 sends each row as its own batch, so 200 rows become 200
                    // round trips. All of them still sit in the one transaction.
                    bulkCopy.BatchSize = 1;
                    bulkCopy.DestinationTableName = "tblstudenthalts";
                    bulkCopy.WriteToServer(DtStudents);                    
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
        public DataTable GetVehicleLog(int VehicleId, string FromDate, string ToDate, char ReportType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@reporttype", SqlDbType.Char, 1, ReportType);
            if (VehicleId > 0)
            {
                AddParameter("@vehicleid", SqlDbType.SmallInt, 0, VehicleId);
            }     
        AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            FillDataTable("uspgetvehiclelogdetails");
            return dt;
        }
        /// <summary>
        /// CourseId is always sent. BranchId, RouteId and HaltId are sent only when greater than
        /// zero.
        /// </summary>
        public DataTable GetTransportSubscribedStudents(int CourseId, int BranchId, int SemesterId,
            int RouteId, int HaltId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            // SemesterId is sent whenever it is zero or more, so 0 is passed on as a real value;
            // only a negative value, such as -1, leaves the parameter out.
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (RouteId > 0)
            {
                AddParameter("@routeid", SqlDbType.SmallInt, 0, RouteId);
            }
            if (HaltId > 0)
            {
                AddParameter("@haltid", SqlDbType.SmallInt, 0, HaltId);
            }
            FillDataTable("uspGetTransportSubscribedStudents");
            return dt;
        }
        public DataTable GetVehicleOccupancy()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspgetvehicleoccupancy");
            return dt;
        }
        /// <summary>
        /// HardwareId 0 inserts an item ('I'); any other id, within the TinyInt range 0 to 255,
        /// updates that item ('U'). DeleteHardwareItem uses the same procedure with mode 'D'.
        /// </summary>
        public string InsertUpdateHardwareItem(int HardwareId, string Name, char ProductType)
        {
            CmdCAP = new SqlCommand();
            char Mode = HardwareId == 0 ? 'I' : 'U';
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@HardwareId", SqlDbType.TinyInt, 0, HardwareId);
            AddParameter("@Name", SqlDbType.VarChar, 50, Name);
            AddParameter("@ProductType", SqlDbType.Char, 1, ProductType);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertUpdateHardwareItem");
            return ErrorMessage;
        }
        public DataTable GetHardwareItems()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetHardwareItems");
            return dt;
        }
        public DataTable GetHardwareItems(char ProductType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ProductType", SqlDbType.Char, 1, ProductType);
            FillDataTable("uspGetHardwareItems");
            return dt;
        }
        public string DeleteHardwareItem(int HardwareId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@HardwareId", SqlDbType.TinyInt, 0, HardwareId);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertUpdateHardwareItem");
            return ErrorMessage;
        }
        public DataTable GetIndentItems(int IndentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
            FillDataTable("uspGetSystemsIndentItems");
            return dt;
        }
        public DataTable GetIndentsForInstallation(int DeptId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DeptId);
            AddParameter("@ItemType", SqlDbType.Char, 1, 'C');
            AddParameter("@IsForIssue", SqlDbType.Bit, 0, true);
            FillDataTable("uspGetIndentsForIssue");
            return dt;
        }
        /// <summary>
        /// Lists the items of one indent that are waiting to be installed.
        /// </summary>
        public DataTable GetItemsForInstallation(int IndentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
            FillDataTable("uspGetSystemItemsForInstallation");
            return dt;
        }
        /// <summary>
        /// Saves a purchase order header together with its item rows, which are passed to the
        /// procedure as a single XML string.
        /// </summary>
        public string InsertSystemsPO(int POId, string PONumber, int DepartmentId, char ProductType,
            int SupplierId, string PODate, DataTable dtItems)
        {
            CmdCAP = new SqlCommand();
            DataSet ds = new DataSet();
            ds.DataSetName = "DsItems";
            // The table and DataSet names become the XML element names the procedure reads. The
            // caller's table is renamed and stays attached to ds. DataSet.Tables.Add throws if
            // dtItems already belongs to another DataSet.
            dtItems.TableName = "TblItems";
            ds.Tables.Add(dtItems);
            AddParameter("@POId", SqlDbType.SmallInt, POId, POId);
            AddParameter("@PONumber", SqlDbType.VarChar, 20, PONumber);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@ProductType", SqlDbType.Char, 1, ProductType);
            AddParameter("@SupplierId", SqlDbType.TinyInt, 0, SupplierId);
            AddParameter("@PODate", SqlDbType.VarChar, 11, PODate);
            // GetXml yields a DsItems root with one TblItems element per row and one child element
            // per column; columns holding DBNull are left out. A size of -1 is the SqlClient
            // convention for varchar(max).
            AddParameter("@XMLData", SqlDbType.VarChar, -1, ds.GetXml());
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertSystemsPO");
            return ErrorMessage;
        }
        public DataTable GetSystemsPOList()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetSystemsPOList");
            return dt;
        }
        /// <summary>
        /// SerialNo 0 records a new defective component ('I'); any other number updates that record
        /// ('U'). DeleteDefectiveComponent uses the same procedure with mode 'D'.
        /// </summary>
        public string InsertUpdateDefectiveComponent(int SerialNo, string ComponentSerialNo,
            string ProblemDescription, string DefunctDate)
        {
            CmdCAP = new SqlCommand();
            char Mode = SerialNo == 0 ? 'I' : 'U';
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@ComponentSerialNo", SqlDbType.VarChar, 20, ComponentSerialNo);
            AddParameter("@ProblemDescription", SqlDbType.VarChar, 100, ProblemDescription);
            // The defunct date goes as VarChar(11) text, and the procedure reads it as
            // @DefunctSince.
            AddParameter("@DefunctSince", SqlDbType.VarChar, 11, DefunctDate);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertDefectiveComponent");
            return ErrorMessage;
        }
        public DataTable GetDefectiveComponents()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetDefectiveComponents");
            return dt;
        }
        public string DeleteDefectiveComponent(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertDefectiveComponent");
            return ErrorMessage;
        }
        /// <summary>
        /// Sends the components being installed for one indent as XML in the same DsItems/TblItems
        /// shape that InsertSystemsPO uses.
        /// </summary>
        public string InsertInstallingComponents(int IndentId, DataTable dtItems)
        {
            DataSet ds = new DataSet();
            ds.DataSetName = "DsItems";
            dtItems.TableName = "TblItems";
            ds.Tables.Add(dtItems);
            CmdCAP = new SqlCommand();
            AddParameter("@IndentId", SqlDbType.SmallInt, 0, IndentId);
            AddParameter("@XMLData", SqlDbType.VarChar, -1, ds.GetXml());
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertInstallingComponents");
            return ErrorMessage;
        }
        /// <summary>
        /// Asks uspCheckWarranty whether a component serial number is under warranty and returns
        /// the bit it sets.
        /// </summary>
        public bool CheckWarranty(string ComponentSerialNo)
        {
            bool WarrantyStatus = true;
            CmdCAP = new SqlCommand();
            AddParameter("@ComponentSerialNo", SqlDbType.VarChar, 20, ComponentSerialNo);
            AddParameter("@WarrantyStatus", SqlDbType.Bit, 0, null);
            // The direction is set to Output so the procedure's value can be read from the
            // parameter after execution.
            CmdCAP.Parameters["@WarrantyStatus"].Direction = ParameterDirection.Output;
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspCheckWarranty");
            // A bit value's ToString gives "True" or "False", which bool.Parse accepts. If the
            // procedure leaves the output as DBNull, the string is empty and bool.Parse throws a
            // FormatException.
            WarrantyStatus = bool.Parse(CmdCAP.Parameters["@WarrantyStatus"].Value.ToString());
            return WarrantyStatus;
        }
        /// <summary>
        /// Stores a one-character status and an action text of up to 50 characters against one
        /// defective component record.
        /// </summary>
        public string UpdateDefectiveComponentStatus(int SerialNo, char Status, string Action)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@Status", SqlDbType.Char, 1, Status);
            AddParameter("@Action", SqlDbType.VarChar, 50, Action);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspUpdateDefectiveComponentAction");
            return ErrorMessage;
        }
        /// <summary>
        /// Amount is sent as SmallInt, so it must fit between -32768 and 32767. The bill date and
        /// the warranty expiry go as VarChar(11) text.
        /// </summary>
        public string InsertRepairedComponentDetails(int SerialNo, string ComponentSerialNo, string ServiceProvider,
            string BillNumber, string BillDate, int Amount, string ContactNo, string Warranty)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@ComponentSerialNo", SqlDbType.VarChar, 20, ComponentSerialNo);
            AddParameter("@ServiceProvider", SqlDbType.VarChar, 50, ServiceProvider);
            AddParameter("@BillNumber", SqlDbType.VarChar, 10, BillNumber);
            AddParameter("@BillDate", SqlDbType.VarChar, 11, BillDate);
            AddParameter("@Amount", SqlDbType.SmallInt, 0, Amount);
            AddParameter("@ContactNo", SqlDbType.VarChar, 15, ContactNo);
            AddParameter("@WarrantyExpiresOn", SqlDbType.VarChar, 11, Warranty);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertRepairedComponentDetails");
            return ErrorMessage;
        }
        /// <summary>
        /// Returns the recorded problem and action for one defective component.
        /// </summary>
        public DataTable GetComponentProblemAndAction(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            FillDataTable("uspGetDefectiveComponentProblemAndAction");
            return dt;
        }
        /// <summary>
        /// Records a bill against a purchase order. The received item rows go as XML in the
        /// DsItems/TblItems shape, and TotalValue narrows to Real.
        /// </summary>
        public string InsertSystemsReceipt(int POId, string BillNumber, string BillDate,
            double TotalValue, DataTable dtItems)
        {
            // The table is renamed before it is added to the DataSet, so that the caller's
            // DataTable carries the TblItems name the XML needs.
            dtItems.TableName = "TblItems";
            DataSet ds = new DataSet();
            ds.DataSetName = "DsItems";
            ds.Tables.Add(dtItems);
            CmdCAP = new SqlCommand();
            AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
            AddParameter("@BillNumber", SqlDbType.VarChar, 10, BillNumber);
            AddParameter("@BillDate", SqlDbType.VarChar, 11, BillDate);
            AddParameter("@TotalValue", SqlDbType.Real, 0, TotalValue);
            AddParameter("@XMLData", SqlDbType.VarChar, -1, ds.GetXml());
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertSystemsReceipts");
            return ErrorMessage;
        }
        public DataTable GetPODetailsForReceipts(int POId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
            FillDataTable("uspGetSystemsPODetails");
            return dt;
        }
        /// <summary>
        /// Returns the items for one warranty type code; the DataSet may hold several tables.
        /// </summary>
        public DataSet GetWarrantyItems(char WarrantyType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@WarrantyType", SqlDbType.Char, 1, WarrantyType);
            FillDataSet("uspGetWarrantyItems");
            return DsCAP;
        }
        /// <summary>
        /// Applies one service provider, contact number and warranty date to many components at
        /// once. Their serial numbers go as XML with a DsNos root and one TblNos element per row.
        /// </summary>
        public string UpdateAMCDetails(string ServiceProviderName, string ContactNumber,
            string WarrantyDate, DataTable dtSerialNo)
        {
            dtSerialNo.TableName = "TblNos";
            DataSet ds = new DataSet();
            ds.DataSetName = "DsNos";
            ds.Tables.Add(dtSerialNo);
            CmdCAP = new SqlCommand();
            AddParameter("@ServiceProvider", SqlDbType.VarChar, 50, ServiceProviderName);
            AddParameter("@ContactNumber", SqlDbType.VarChar, 15, ContactNumber);
            // The warranty date is sent as text of up to 15 characters, not as a date type.
            AddParameter("@WarrantyDate", SqlDbType.VarChar, 15, WarrantyDate);
            AddParameter("@XMLData", SqlDbType.VarChar, -1, ds.GetXml());
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspUpdateAMCDetails");
            return ErrorMessage;
        }
        /// <summary>
        /// Looks up one component by its serial number of up to 20 characters.
        /// </summary>
        public DataTable GetComponentDetails(string SerialNumber)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.VarChar, 20, SerialNumber);
            FillDataTable("uspGetComponentDetails");
            return dt;
        }
    }

}
