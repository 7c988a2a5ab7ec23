/*
 * Wraps the transport module's stored procedures as methods of the partial CAPStoresDAL class:
 * routes and halts, vehicles and their expenditure, log book, fitness and insurance records, and
 * student subscriptions, dues and defaulters. Every method first replaces the shared CmdCAP with a
 * fresh SqlCommand and adds typed parameters through AddParameter. Reads then pass a procedure
 * name to FillDataTable or FillDataSet and return dt or DsCAP. Most writes call
 * SqlCommandExecution and return ErrorMessage, while the three subscription methods open their own
 * connection from ConStrng and run inside a transaction held in tranCAP. CmdCAP, ConCAP, tranCAP,
 * dt, DsCAP and ErrorMessage are instance fields shared by every method here, so one call must
 * finish and its result be read before the next call on the same instance overwrites them.
 */
namespace NsCAPDAL
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public partial class CAPStoresDAL : IDisposable
    {
        /// <summary>
        /// Sends the id as a TinyInt, which holds only 0 to 255. It returns the shared ErrorMessage
        /// field as it stands after SqlCommandExecution.
        /// </summary>
        public string DeleteExpenditureHead(int ExpHeadId)
        {
            // A new command on each call keeps parameters added by an earlier call off this one.
            // BulkTransportDeSubscription reads its parameters back from CmdCAP.Parameters, so
            // AddParameter places them on whatever command CmdCAP holds at that moment.
            CmdCAP = new SqlCommand();
            AddParameter("@ExpHeadId", SqlDbType.TinyInt, 0, ExpHeadId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteExpenditureHead");
            return ErrorMessage;
        }

        public DataTable GetHaltsByRoute(int RouteId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RouteId", SqlDbType.SmallInt, 0, RouteId);
            FillDataTable("uspGetHaltsByRouteId");
            return dt;
        }

        public DataTable GetRoutesList()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetRoutesList");
            return dt;
        }

        public DataTable GetRoutesByHalt(int HaltId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@haltid", SqlDbType.SmallInt, 0, HaltId);
            FillDataTable("uspGetRoutesList");
            return dt;
        }

        public DataTable GetStudents(int CourseId, int SemesterId, int BranchId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if (Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            FillDataTable("uspGetStudentsByHalt");
            return dt;
        }

        public DataTable GetTransportSubscribeStudents(int CourseId, int BranchId, int SemesterId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@IsSubscribeStudents", SqlDbType.Bit, 0, true);
            FillDataTable("uspGetStudentsByHalt");
            return dt;
        }

        /// <summary>
        /// Returns DsCAP rather than dt, so the caller gets a DataSet that can carry more than one
        /// result table from uspGetVehiclDetails.
        /// </summary>
        public DataSet GetVehicleDetails(int VehicleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            FillDataSet("uspGetVehiclDetails");
            return DsCAP;
        }

        public DataTable GetVehiclesList()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetVehiclesList");
            return dt;
        }

        /// <summary>
        /// Mode is sent as a one-character Char and passed straight to the procedure with
        /// ExpHeadId; this method does not check which Mode values are accepted. Removal goes
        /// through DeleteExpenditureHead and a separate procedure.
        /// </summary>
        public string InsertUpdateExpenditureHead(char Mode, int ExpHeadId, string ExpName, int ModuleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@ExpHeadId", SqlDbType.TinyInt, 0, ExpHeadId);
            AddParameter("@ExpenditureName", SqlDbType.VarChar, 50, ExpName);
            AddParameter("@ModuleId", SqlDbType.TinyInt, 0, ModuleId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateExpenditureType");
            return ErrorMessage;
        }

        public string InsertUpdateRoutesAndHalts(int RouteId, string RouteNo, int VehicleId, string StartPoint, string HaltNames, string StrAmounts, string StrTimes, string DriverName, string MobileNo, string HaltIds)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RouteId", SqlDbType.SmallInt, 0, RouteId);
            AddParameter("@RouteNo", SqlDbType.VarChar, 20, RouteNo);
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@StartPoint", SqlDbType.VarChar, 50, StartPoint);
            AddParameter("@Halts", SqlDbType.VarChar, 1000, HaltNames);
            AddParameter("@HaltAmounts", SqlDbType.VarChar, 100, StrAmounts);
            AddParameter("@HaltTimes", SqlDbType.VarChar, 1000, StrTimes);
            AddParameter("@Driver", SqlDbType.VarChar, 50, DriverName);
            AddParameter("@MobileNo", SqlDbType.VarChar, 15, MobileNo);
            AddParameter("@HaltIds", SqlDbType.VarChar, 1000, HaltIds);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateRouteAndHalts");
            return ErrorMessage;
        }

        /// <summary>
        /// DOP is a date sent as a VarChar of up to 11 characters, like every date in this class,
        /// so its format is whatever the caller builds. VehicleId and Capacity go as TinyInt (0 to
        /// 255) and Cost as Int.
        /// </summary>
        public string InsertUpdateVehicle(int VehicleId, string VehicleNo, string VehicleType, int Cost, string Model, string EngineNo, string ChasisNo, string Make, int Capacity, string DOP, string PurchasedFrom, string BillNo, string DCNo, string rcbookFileName)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@RegNumber", SqlDbType.VarChar, 20, VehicleNo);
            AddParameter("@VehicleType", SqlDbType.VarChar, 50, VehicleType);
            AddParameter("@Cost", SqlDbType.Int, 0, Cost);
            AddParameter("@Model", SqlDbType.VarChar, 30, Model);
            AddParameter("@EngineNumber", SqlDbType.VarChar, 20, EngineNo);
            AddParameter("@ChasisNumber", SqlDbType.VarChar, 20, ChasisNo);
            AddParameter("@Make", SqlDbType.VarChar, 50, Make);
            AddParameter("@Capacity", SqlDbType.TinyInt, 0, Capacity);
            AddParameter("@DOP", SqlDbType.VarChar, 11, DOP);
            AddParameter("@PurchasedFrom", SqlDbType.VarChar, 50, PurchasedFrom);
            AddParameter("@BillNo", SqlDbType.VarChar, 20, BillNo);
            AddParameter("@DCNo", SqlDbType.VarChar, 20, DCNo);
            AddParameter("@rcbookfile", SqlDbType.VarChar, 50, rcbookFileName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateVehicle");
            return ErrorMessage;
        }

        public string InsertVehicleExpenditure(int SlNo, int VehicleId, int ExpHeadId, string BillNo, string BillDate, double BillAmt, string BilledBy, double misCharges, double Qty, string Units, string TranType, string Remarks, string ExpenditureHead)
        {
            CmdCAP = new SqlCommand();
            if (SlNo > 0)
            {
                AddParameter("@SNo", SqlDbType.Int, 0, SlNo);
            }
            AddParameter("@ExpHeadId", SqlDbType.TinyInt, 0, ExpHeadId);
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@BillNumber", SqlDbType.VarChar, 10, BillNo);
            AddParameter("@BillDate", SqlDbType.VarChar, 11, BillDate);
            AddParameter("@BillAmount", SqlDbType.Int, 0, BillAmt);
            AddParameter("@BilledBy", SqlDbType.VarChar, 100, BilledBy);
            AddParameter("@MiscCharges", SqlDbType.Real, 0, misCharges);
            AddParameter("@Qty", SqlDbType.Real, 0, Qty);
            // The check compares against the empty string only. A null Units is not equal to "",
            // so it is still added as a parameter.
            if (Units != "")
            {
                AddParameter("@Units", SqlDbType.VarChar, 20, Units);
            }
            AddParameter("@TranType", SqlDbType.VarChar, 1, TranType);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            AddParameter("@ExpName", SqlDbType.VarChar, 50, ExpenditureHead);
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspInsertUpdateDeleteVehicleExpenditure");
            return ErrorMessage;
        }

        public string DeleteVehicleExpenditure(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@TranType", SqlDbType.Char, 1, "D");
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeleteVehicleExpenditure");
            return ErrorMessage;
        }

        /// <summary>
        /// Both filters are optional. A VehicleId of 0 or less and an empty BillDate each leave
        /// their parameter off, so calling with (0, "") sends no parameters at all. A null BillDate
        /// passes the "" check and is added.
        /// </summary>
        public DataTable getVehicleExpenditure(int VehicleId, string BillDate)
        {
            CmdCAP = new SqlCommand();
            if (VehicleId > 0)
            {
                AddParameter("@VehicleId", SqlDbType.SmallInt, 0, VehicleId);
            }
            if (BillDate != "")
            {
                AddParameter("@BillDate", SqlDbType.VarChar, 11, BillDate);
            }
            FillDataTable("uspGetVehicleExpenditure");
            return dt;
        }

        public string DeleteVehicle(int VehicleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteVehicle");
            return ErrorMessage;
        }

        public DataTable GetExpenditureHeads()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetExpenditureList");
            return dt;
        }

        /// <summary>
        /// Same procedure as the parameterless overload, with the module id sent as a TinyInt.
        /// </summary>
        public DataTable GetExpenditureHeads(int ModuleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ModuleId", SqlDbType.TinyInt, 0, ModuleId);
            FillDataTable("uspGetExpenditureList");
            return dt;
        }

        /// <summary>
        /// All four filters are always sent, with both dates as VarChar strings of up to 11
        /// characters.
        /// </summary>
        public DataSet ExpenditureReport(int VehicleId, int ExpId, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@ExpenditureId", SqlDbType.TinyInt, 0, ExpId);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataSet("uspGetExpenditureReport");
            return DsCAP;
        }

        public string InsertUpdateLogBook(int SerialNo, int VehicleId, string TravelDate, int StartReading, int EndReading, string StartPlace, string Destination)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@TravelDate", SqlDbType.VarChar, 11, TravelDate);
            AddParameter("@StartReading", SqlDbType.Int, 0, StartReading);
            AddParameter("@EndReading", SqlDbType.Int, 0, EndReading);
            AddParameter("@StartPlace", SqlDbType.VarChar, 50, StartPlace);
            AddParameter("@DestPlace", SqlDbType.VarChar, 50, Destination);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLogBook");
            return ErrorMessage;
        }

        public string DeleteLogBook(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@IsDelete", SqlDbType.Bit, 0, true);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLogBook");
            return ErrorMessage;
        }

        /// <summary>
        /// Sends both the vehicle id and the travel date, neither of them optional.
        /// </summary>
        public DataTable GetMeterReadingByDate(int VehicleId, string TravelDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@TravelDate", SqlDbType.VarChar, 11, TravelDate);
            FillDataTable("uspGetVehicleReadingByDate");
            return dt;
        }

        public string InsertUpdateVehicleFitness(int SerialNo, int VehicleId, string FCNo, string ValidFrom, string ValidTo, int Amount)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@FCNo", SqlDbType.VarChar, 20, FCNo);
            AddParameter("@ValidFrom", SqlDbType.VarChar, 11, ValidFrom);
            AddParameter("@validTo", SqlDbType.VarChar, 11, ValidTo);
            AddParameter("@Amount", SqlDbType.SmallInt, 0, Amount);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateVehicleFitness");
            return ErrorMessage;
        }

        public DataTable GetVehicleFitnessList(int VehicleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            FillDataTable("uspGetVehicleFitnessList");
            return dt;
        }

        public string InsertUpdateVehicleInsuranceDetails(int VehicleId, string PolicyNo, string PolicyName, string CompanyName, int PremiumAmount, int MatureAmount, char MatureTerm, string PolicyConditions, string Benifits, string PolicyFromDate, string PolicyToDate, string INSRCode, string INSRName, decimal TotalPremium, decimal TotalVehicleValue, string CertificateNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@PolicyNo", SqlDbType.VarChar, 30, PolicyNo);
            AddParameter("@PolicyName", SqlDbType.VarChar, 50, PolicyName);
            AddParameter("@CompanyName", SqlDbType.VarChar, 50, CompanyName);
            AddParameter("@PremiumAmount", SqlDbType.Int, 0, PremiumAmount);
            AddParameter("@PolicyConditions", SqlDbType.VarChar, 200, PolicyConditions);
            AddParameter("@Benifits", SqlDbType.VarChar, 200, Benifits);
            AddParameter("@MaturityAmount", SqlDbType.Int, 0, MatureAmount);
            AddParameter("@Periodicity", SqlDbType.Char, 1, MatureTerm);
            AddParameter("@PolicyFromDate", SqlDbType.VarChar, 11, PolicyFromDate);
            AddParameter("@PolicyToDate", SqlDbType.VarChar, 11, PolicyToDate);
            AddParameter("@INSRCode", SqlDbType.VarChar, 30, INSRCode);
            AddParameter("@INSRName", SqlDbType.VarChar, 100, INSRName);
            AddParameter("@TotalPremium", SqlDbType.Decimal, 0, TotalPremium);
            AddParameter("@TotalVehValue", SqlDbType.Decimal, 0, TotalVehicleValue);
            AddParameter("@CertificateNo", SqlDbType.VarChar, 30, CertificateNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateVehicleInsurance");
            return ErrorMessage;
        }

        /// <summary>
        /// Calls the same procedure as GetVehicleInsuranceDetails but sends no vehicle id.
        /// </summary>
        public DataTable GetInsuranceVehiclesList()
        {
            CmdCAP = new SqlCommand();
            FillDataTable("uspGetVehicleInsuranceDetails");
            return dt;
        }

        public DataTable GetVehicleInsuranceDetails(int VehicleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            FillDataTable("uspGetVehicleInsuranceDetails");
            return dt;
        }

        /// <summary>
        /// The short overload sends only vehicle, receipt number, date and amount to
        /// uspInsertVehicleInsuranceReceipt.
        /// </summary>
        public string InsertVehicleInsuranceReceipt(int VehicleId, string ReceiptNo, string ReceiptDate, int Amount)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@ReceiptNo", SqlDbType.VarChar, 10, ReceiptNo);
            AddParameter("@ReceiptDate", SqlDbType.VarChar, 11, ReceiptDate);
            AddParameter("@Amount", SqlDbType.Int, 0, Amount);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertVehicleInsuranceReceipt");
            return ErrorMessage;
        }

        public string InsertVehicleInsuranceReceipt(int VehicleId, string ReceiptNo, string ReceiptDate, int Amount, string FromPeriod, string ToPeriod, string PolicyNo, int UserId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@ReceiptNo", SqlDbType.VarChar, 10, ReceiptNo);
            AddParameter("@ReceiptDate", SqlDbType.VarChar, 11, ReceiptDate);
            AddParameter("@Amount", SqlDbType.Int, 0, Amount);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromPeriod);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToPeriod);
            AddParameter("@PolicyNo", SqlDbType.VarChar, 50, PolicyNo);
            AddParameter("@UserId", SqlDbType.Int, 0, UserId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertVehicleInsuranceReceipt");
            return ErrorMessage;
        }

        public DataTable GetInsuranceReceipts(int VehicleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            FillDataTable("uspGetVehicleInsuranceReceipts");
            return dt;
        }

        /// <summary>
        /// Bypasses SqlCommandExecution and manages its own connection and transaction, so it
        /// clears ErrorMessage first. Without that reset, a message from an earlier failed call
        /// would come back after a successful run. An empty return means the command ran and
        /// committed.
        /// </summary>
        public string StudentTransportSubscription(string RollNo, int HaltId, double Amount, string Date, char TransType, int RouteId)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@HaltId", SqlDbType.SmallInt, 0, HaltId);
            AddParameter("@Amount", SqlDbType.Float, 0, Amount);
            AddParameter("@Date", SqlDbType.VarChar, 11, Date);
            AddParameter("@TransType", SqlDbType.Char, 1, TransType);
            AddParameter("@RouteId", SqlDbType.SmallInt, 0, RouteId);
            // Command text and type are set directly here, because none of the execution helpers
            // are used.
            CmdCAP.CommandText = "uspStudentTransportSubscription";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            // The using block disposes the connection on every path, including after a caught
            // exception. ConCAP keeps pointing at that disposed connection after the method
            // returns.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // The transaction must be begun and assigned to the command before
                    // ExecuteNonQuery. SqlClient refuses to run a command on a connection with a
                    // pending transaction unless the command's Transaction property is set.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception exception)
                {
                    ErrorMessage = exception.Message;
                    // tranCAP is a field and can still hold a transaction from an earlier call,
                    // and SqlTransaction.Connection becomes null once a transaction commits or
                    // rolls back. If Open throws, tranCAP is that finished earlier transaction
                    // with a null Connection, so the rollback is skipped. If ExecuteNonQuery
                    // throws, the live transaction is rolled back.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        public string StudentTransportDeSubscription(string RollNo, int RefundAmount, string DeSubscribeOn, string Remarks)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@TransType", SqlDbType.Char, 1, 'D');
            AddParameter("@Amount", SqlDbType.SmallInt, 0, RefundAmount);
            AddParameter("@DeSubDate", SqlDbType.VarChar, 11, DeSubscribeOn);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            CmdCAP.CommandText = "uspStudentTransportSubscription";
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
                    tranCAP.Commit();
                }
                catch (Exception exception)
                {
                    ErrorMessage = exception.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        public string BulkTransportDeSubscription(string[] RollNo, string[] DeSubscribeOn, string[] Remarks)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // These placeholder values create each parameter once, with its type and size, so the
            // loop only has to change values. The loop looks the parameters up by name, and that
            // lookup throws if a name here changes without the loop changing too.
            AddParameter("@RollNo", SqlDbType.VarChar, 15, "");
            AddParameter("@TransType", SqlDbType.Char, 1, 'D');
            AddParameter("@Amount", SqlDbType.SmallInt, 0, 0);
            AddParameter("@DeSubDate", SqlDbType.VarChar, 11, "");
            AddParameter("@Remarks", SqlDbType.VarChar, 200, "");
            CmdCAP.CommandText = "uspStudentTransportSubscription";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // For example, three roll numbers with three dates and three remarks mean
                    // three executions on one transaction, followed by a single Commit.
                    for (int i = 0; i < RollNo.Length; i++)
                    {
                        CmdCAP.Parameters["@RollNo"].Value = RollNo[i];
                        CmdCAP.Parameters["@DeSubDate"].Value = DeSubscribeOn[i];
                        CmdCAP.Parameters["@Remarks"].Value = Remarks[i];
                        CmdCAP.ExecuteNonQuery();
                    }
                    tranCAP.Commit();
                }
                catch (Exception exception)
                {
                    ErrorMessage = exception.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Returns a DataSet, so the dues for one roll number can come back as more than one table.
        /// </summary>
        public DataSet GetStudentTransportDue(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetTransportDueByRollNo");
            return DsCAP;
        }

        /// <summary>
        /// The amount is sent as a SmallInt, which holds at most 32767.
        /// </summary>
        public string InsertTransportReceipt(string RollNo, string ReceiptDate, int Amount)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@ReceiptDate", SqlDbType.VarChar, 11, ReceiptDate);
            AddParameter("@Amount", SqlDbType.SmallInt, 0, Amount);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertTransportReceipt");
            return ErrorMessage;
        }

        /// <summary>
        /// Sends a single date string and nothing else.
        /// </summary>
        public string SetTransportDueDate(string DueDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DueDate", SqlDbType.VarChar, 11, DueDate);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSetTransportDueDate");
            return ErrorMessage;
        }

        public DataSet GetTransportDefaultersList(int CourseId, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SearchBy", SqlDbType.Char, 1, "C");
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            FillDataSet("uspGetTransportDefaultersList");
            return DsCAP;
        }

        public DataTable GetTransportDefaultersListByRoute(int RouteId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SearchBy", SqlDbType.Char, 1, "R");
            AddParameter("@RouteId", SqlDbType.TinyInt, 0, RouteId);
            FillDataTable("uspGetTransportDefaultersList");
            return dt;
        }

        public DataTable GetTransportDefaultersListByVehicle(int VehicleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SearchBy", SqlDbType.Char, 1, "B");
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            FillDataTable("uspGetTransportDefaultersList");
            return dt;
        }

        /// <summary>
        /// A RouteId of 0 or less sends no parameters at all; a positive id goes as a TinyInt.
        /// </summary>
        public DataSet GetRoutesAndHalts(int RouteId)
        {
            CmdCAP = new SqlCommand();
            if (RouteId > 0)
            {
                AddParameter("@RouteId", SqlDbType.TinyInt, 0, RouteId);
            }
            FillDataSet("uspGetRoutesAndHalts");
            return DsCAP;
        }

        public DataTable GetHalts()
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ShowDistinctHalts", SqlDbType.Bit, 0, true);
            FillDataTable("uspGetHaltsByRouteId");
            return dt;
        }

        /// <summary>
        /// The location is passed as it is in a VarChar of up to 50 characters; this method adds no
        /// wildcards.
        /// </summary>
        public DataTable GetHaltSearchResult(string Location)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Location", SqlDbType.VarChar, 50, Location);
            FillDataTable("uspHaltSearch");
            return dt;
        }

        /// <summary>
        /// Takes SearchBy from the caller. The overloads below fix it instead: "C" with course,
        /// branch and semester, "B" with a vehicle id, and "H" with a halt.
        /// </summary>
        public DataSet GetTransportStudentsByRoute(int RouteId, char SearchBy)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RouteId", SqlDbType.SmallInt, 0, RouteId);
            AddParameter("@SearchBy", SqlDbType.Char, 1, SearchBy);
            FillDataSet("uspGetStudentsByBusRoute");
            return DsCAP;
        }

        /// <summary>
        /// Unlike the defaulters list, this always sends all three filters, with the semester as a
        /// SmallInt.
        /// </summary>
        public DataSet GetTransportStudents(int CourseId, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.SmallInt, 0, SemesterId);
            AddParameter("@SearchBy", SqlDbType.Char, 1, "C");
            FillDataSet("uspGetStudentsByBusRoute");
            return DsCAP;
        }

        public DataSet GetTransportStudents(int VehicleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@VehicleId", SqlDbType.TinyInt, 0, VehicleId);
            AddParameter("@SearchBy", SqlDbType.Char, 1, "B");
            FillDataSet("uspGetStudentsByBusRoute");
            return DsCAP;
        }

        /// <summary>
        /// Sends "H" with both the route id and the halt id.
        /// </summary>
        public DataSet GetStudentsByRouteAndHalt(int RouteId, int HaltId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SearchBy", SqlDbType.Char, 1, "H");
            AddParameter("@RouteId", SqlDbType.SmallInt, 0, RouteId);
            AddParameter("@HaltId", SqlDbType.SmallInt, 0, HaltId);
            FillDataSet("uspGetStudentsByBusRoute");
            return DsCAP;
        }

        public DataSet GetTransportStudentsByHalt(int HaltId)
        {
            CmdCAP = new SqlCommand();
            if (HaltId > 0)
            {
                AddParameter("@HaltId", SqlDbType.SmallInt, 0, HaltId);
            }
            AddParameter("@SearchBy", SqlDbType.Char, 1, "H");
            FillDataSet("uspGetStudentsByBusRoute");
            return DsCAP;
        }
    }
}
