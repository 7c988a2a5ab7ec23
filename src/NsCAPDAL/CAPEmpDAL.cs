/*
 * Reads and writes employee records in SQL Server. Each public method replaces the shared CmdEmp
 * with a new SqlCommand, adds parameters through AddParameter, and then calls a private executor.
 * The executor opens a new connection from ConStrng, runs the command and turns any exception into
 * text in ErrorMessage instead of rethrowing it. Write methods return that text, where an empty
 * string means success. Read methods return the DataSet or DataTable left in dsEmp or dtEmp. The
 * command, connection, transaction and results all live in instance fields, so one instance must
 * not serve overlapping calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace NsCAPDAL
{
    public partial class CAPEmpDAL
    {
        /// <summary>
        /// Each executor reassigns this in its using block, so after a call it refers to a
        /// connection that has already been disposed.
        /// </summary>
        private SqlConnection ConEmp;
        /// <summary>
        /// Rebuilt by every public method before AddParameter runs; the executors then set its
        /// type, text, connection and transaction. InsertUpdateEmployee reads an output value from
        /// it after execution.
        /// </summary>
        private SqlCommand CmdEmp;
        /// <summary>
        /// Only ExecuteDataReader writes this; it keeps the last reader it returned.
        /// </summary>
        private SqlDataReader drEmp;
        private SqlDataAdapter daEmp;
        /// <summary>
        /// Written by FillDataSet and both FillDataTable overloads. Several public readers return
        /// this field directly, so it always holds the result of the most recent read.
        /// </summary>
        private DataSet dsEmp;
        /// <summary>
        /// Result of the most recent FillDataTable call; the DataTable-returning public methods
        /// hand this field back.
        /// </summary>
        private DataTable dtEmp;
        /// <summary>
        /// Holds the last transaction begun on this instance. Rollback code checks its Connection
        /// because a committed or rolled-back SqlTransaction reports a null Connection.
        /// </summary>
        private SqlTransaction tranEmp;
        /// <summary>
        /// Empty string means the last operation succeeded. Each executor and transactional method
        /// resets it at its start, so it describes only the latest call.
        /// </summary>
        private string ErrorMessage;
        /// <summary>
        /// Only drops the field reference when there is no connection or it is already closed; it
        /// never closes an open connection itself.
        /// </summary>
        public void Dispose()
        {
            if (ConEmp == null || ConEmp.State == ConnectionState.Closed)
            {
                ConEmp = null;
            }
        }

        #region Sql Statments for Employee
        /// <summary>
        /// Read once, when the instance is constructed, and reused for every connection this
        /// instance opens.
        /// </summary>
        private string ConStrng = General.GetConnectionString();

        public CAPEmpDAL()
        { }

            /// <summary>
            /// Appends to whatever CmdEmp currently is, so callers must create a fresh SqlCommand
            /// first or parameters from the previous call would pile up. A paramSize of 0 leaves
            /// Size unset, which is how the fixed-size types such as SmallInt, TinyInt, Bit and
            /// Real are passed.
            /// </summary>
            private void AddParameter(string paramName, SqlDbType dbType, int paramSize, object paramValue)
        {
            SqlParameter parameter = new SqlParameter();
            parameter.ParameterName = paramName;
            parameter.SqlDbType = dbType;
            if (paramSize > 0)
                parameter.Size = paramSize;
            parameter.Value = paramValue;
            CmdEmp.Parameters.Add(parameter);
        }

        //For Executing procedures without any return values       
        private string SqlCommandExecution(CommandType cmdType, string CommandText)
        {
            // Runs CmdEmp once on its own connection with no transaction, and both returns and
            // stores the error text. Most callers ignore the return value and read ErrorMessage
            // instead.
            ErrorMessage = string.Empty;

            try
            {
                // The using block closes the connection even when ExecuteNonQuery throws, because
                // the catch clauses sit outside it. Output parameter values stay readable on
                // CmdEmp after the connection is gone.
                using (ConEmp = new SqlConnection(ConStrng))
                {
                    ConEmp.Open();
                    CmdEmp.CommandType = cmdType;
                    CmdEmp.CommandText = CommandText;
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.ExecuteNonQuery();
                }
            }
            catch (SqlException SQLEx)
            {
                // Turns a few SQL Server error numbers into short messages. 2627 and 2601 both
                // produce the same "Data already existing" text, and any other number passes the
                // server's own message through.
                switch (SQLEx.Number)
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
                        ErrorMessage = SQLEx.Message;
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            return ErrorMessage;
        }


        //For Executing procedures without any return values with transaction isolation
        private void SqlCommandExecutionWithTransaction(CommandType cmdType, string CommandText)
        {
            // Returns nothing, so the outcome is visible only through ErrorMessage. The commit
            // runs only after ExecuteNonQuery succeeds, and any failure inside rolls back the
            // transaction.
            ErrorMessage = "";
            try
            {
                using (ConEmp = new SqlConnection(ConStrng))
                {
                    try
                    {
                        CmdEmp.CommandType = cmdType;
                        CmdEmp.CommandText = CommandText;
                        CmdEmp.Connection = ConEmp;
                        ConEmp.Open();
                        // The transaction can only start after Open. It must also be assigned to
                        // CmdEmp before execution, because SqlCommand refuses to run on a
                        // connection with a pending local transaction unless its Transaction
                        // property is set.
                        tranEmp = ConEmp.BeginTransaction();
                        CmdEmp.Transaction = tranEmp;
                        CmdEmp.ExecuteNonQuery();
                        tranEmp.Commit();
                    }
                    catch (Exception ex1)
                    {
                        ErrorMessage = ex1.Message;
                        // tranEmp is still set from an earlier call if Open or BeginTransaction
                        // failed here; that finished transaction has no Connection.
                        if (tranEmp != null && tranEmp.Connection != null)
                        {
                            tranEmp.Rollback();
                        }
                    }
                }
            }
            catch (SqlException SQLExec)
            {
                // Reached mainly when creating the connection or the rollback itself throws,
                // because the inner catch handles failures from Open through Commit.
                ErrorMessage = SQLExec.Message;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

        //For Retrieving DataSets
        private DataSet FillDataSet(string CommandText)
        {
            // Always returns a new DataSet, the same object stored in dsEmp, which is why callers
            // may ignore the return value. After a failure the set is empty or partly filled and
            // ErrorMessage holds the text. Parameters must already be on a fresh CmdEmp, and the
            // command timeout is fixed at 60 seconds.
            ErrorMessage = "";
            CmdEmp.CommandText = CommandText;
            CmdEmp.CommandType = CommandType.StoredProcedure;
            CmdEmp.CommandText = CommandText;
            dsEmp = new DataSet();
            using (ConEmp = new SqlConnection(ConStrng))
            {
                CmdEmp.CommandTimeout = 60;
                try
                {
                    ConEmp.Open();
                    // The read runs inside a transaction that is committed after Fill, so the
                    // command must carry tranEmp.
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    // The connection is already open, so Fill leaves it open and the using block
                    // closes it. Fill adds one DataTable per result set in the order the procedure
                    // returns them. GetEmployeeExperienceDetails and GetEmployeeFamilyDetails rely
                    // on those positions.
                    daEmp = new SqlDataAdapter(CmdEmp);
                    daEmp.Fill(dsEmp);
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            // If Open failed, this is an empty DataSet with zero tables.
            return dsEmp;
        }

        //For Retrieving DataTable
        private DataTable FillDataTable(string CommandText)
        {
            // Same flow as FillDataSet but keeps only the first result set. If the procedure
            // returns no result sets, or the failure happens before Fill completes, the caller
            // gets an empty DataTable. If only Commit fails, the filled table is returned while
            // ErrorMessage is also set.
            ErrorMessage = "";
            using (ConEmp = new SqlConnection(ConStrng))
            {
                CmdEmp.CommandType = CommandType.StoredProcedure;
                CmdEmp.CommandText = CommandText;
                CmdEmp.CommandTimeout = 60;
                // The adapter holds a reference to CmdEmp, so the Connection and Transaction
                // assigned later inside the try are still seen by Fill.
                daEmp = new SqlDataAdapter(CmdEmp);
                dtEmp = new DataTable();
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    dsEmp = new DataSet();
                    daEmp.Fill(dsEmp);
                    dtEmp = new DataTable();
                    // A procedure returning two result sets yields only Tables[0]; one returning
                    // none leaves the empty table created on the line above.
                    if (dsEmp.Tables.Count > 0)
                        dtEmp = dsEmp.Tables[0];
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return dtEmp;
        }

        //For Retrieving DataTable
        private DataTable FillDataTable(string CommandText,int CmdTimeOut)
        {
            // Identical to the other overload except that the timeout comes from the caller in
            // seconds. In ADO.NET a value of 0 means no limit, and a negative value throws, which
            // ends up in ErrorMessage.
            ErrorMessage = "";
            using (ConEmp = new SqlConnection(ConStrng))
            {
                CmdEmp.CommandType = CommandType.StoredProcedure;
                CmdEmp.CommandText = CommandText;
                CmdEmp.CommandTimeout = CmdTimeOut;
                daEmp = new SqlDataAdapter(CmdEmp);
                dtEmp = new DataTable();
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    dsEmp = new DataSet();
                    daEmp.Fill(dsEmp);
                    dtEmp = new DataTable();
                    if (dsEmp.Tables.Count > 0)
                        dtEmp = dsEmp.Tables[0];
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return dtEmp;
        }

        //For DataReaders
        private SqlDataReader ExecuteDataReader(string CommandText)
        {
            // Runs whatever CmdEmp already holds as a stored procedure, so its CommandText and an
            // open Connection must be set beforehand. The reader is also kept in drEmp.
            CmdEmp.CommandType = CommandType.StoredProcedure;
            drEmp = CmdEmp.ExecuteReader();
            return drEmp;
        }


        #endregion

        #region Employee Operations

        public string InsertUpdateEmployee(int EmployeeId, char EmployeeType, string EmpoloyeeName, string ShortName,
                                           int DesignationId, int DepartmentId, char Gender, string DOB, string DOJ, string CorrespondenceAddress, string Photo,
                                           string LandLinePhone, string CellPhone, string Email, out int ReturnId, string EmployeeCode, string Certificates,
                                            string DeviceId, string MartialStatus, string DOM, string BankName, string BankAcNo, string PfNo, string PanNo, string AdharCardNo,string IFSCCode,string RTGSNo,int ShiftId)
        {
            // The out parameter must be assigned on every path, so failures report 0.
            ReturnId = 0;
            CmdEmp = new SqlCommand();
            // The int is sent as SmallInt, so a value outside -32768..32767 fails conversion at
            // execution and comes back as error text. The TinyInt parameters below accept only
            // 0..255; for example, DepartmentId 300 would fail the same way.
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@EmployeeType", SqlDbType.Char, 1, EmployeeType);
            AddParameter("@EmpoloyeeName", SqlDbType.VarChar, 100, EmpoloyeeName);
            AddParameter("@ShortName", SqlDbType.Char, 4, ShortName);
            AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@Gender", SqlDbType.Char, 1, Gender);
            AddParameter("@DOB", SqlDbType.VarChar, 11, DOB);
            AddParameter("@DOJ", SqlDbType.VarChar, 11, DOJ);
            AddParameter("@CorrespondenceAddress", SqlDbType.VarChar, 200, CorrespondenceAddress);
            AddParameter("@Photo", SqlDbType.VarChar, 10, Photo);
            AddParameter("@LandLinePhone", SqlDbType.VarChar, 20, LandLinePhone);
            AddParameter("@CellPhone", SqlDbType.VarChar, 15, CellPhone);
            AddParameter("@Email", SqlDbType.VarChar, 75, Email);
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 20, EmployeeCode);
            // From here on, an empty string means no parameter is added at all, rather than an
            // empty value being sent.
            if (Certificates != "")
                AddParameter("@Certificates", SqlDbType.VarChar, 100, Certificates);
            if (DeviceId != "")
                AddParameter("@DeviceId", SqlDbType.VarChar, 10, DeviceId);
            if (DOM != "")
                AddParameter("@DOM", SqlDbType.VarChar, 11, DOM);
            AddParameter("@MartialStatus", SqlDbType.VarChar, 1, MartialStatus);
            if (BankName != "")
                AddParameter("@BankName", SqlDbType.VarChar, 50, BankName);
            if (BankAcNo != "")
                AddParameter("@BankACno", SqlDbType.VarChar, 50, BankAcNo);
            if (PfNo != "")
                AddParameter("@PFNo", SqlDbType.VarChar, 50, PfNo);
            if (PanNo != "")
                AddParameter("@PanNo", SqlDbType.VarChar, 50, PanNo);
            if (AdharCardNo != string.Empty)
                AddParameter("@AdharCardNo", SqlDbType.VarChar, 20, AdharCardNo);
            if (IFSCCode != string.Empty)
                AddParameter("@IFSCCode", SqlDbType.VarChar, 20, IFSCCode);
            if (RTGSNo != string.Empty)
                AddParameter("@RTGSNo", SqlDbType.VarChar, 20, RTGSNo);
            AddParameter("@shiftid", SqlDbType.TinyInt, 0, ShiftId);
            

            // The direction must be set before execution so the procedure's value is written back
            // into this parameter.
            CmdEmp.Parameters["@EmployeeId"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateEmployee");
            // The returned value goes through ToString and int.Parse; for example, an output of 57
            // gives ReturnId 57.
            if (ErrorMessage == string.Empty)
                ReturnId = int.Parse(CmdEmp.Parameters["@EmployeeId"].Value.ToString());
            return ErrorMessage;
        }

        /// <summary>
        /// Saves the degree, SSC and intermediate data through a stored procedure, then bulk-copies
        /// the PG and other qualification tables on a second connection without a transaction. The
        /// procedure's work therefore stays saved even if a copy fails. The caller's DataTables are
        /// modified: every row gets the EmployeeID value.
        /// </summary>
        public string UpdateEmployeeQualifications(int EmployeeId,string DegreeQual,string Branch, int DegreeYOP, double DegreePercent,
                                                   string DegreeRemarks, DataTable dtPGQual, string SSCBoard, int SSCYOP, double SSCPercent,
                                                   string InterBoard, int InterYOP, double InterPercent, DataTable dtOtherQual)
        {
            try
            {
                CmdEmp = new SqlCommand();
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
                AddParameter("@DegreeQual", SqlDbType.VarChar, 10, DegreeQual);
                AddParameter("@Branch", SqlDbType.VarChar, 25, Branch);
                AddParameter("@DegreeYOP", SqlDbType.SmallInt, 0, DegreeYOP);
                AddParameter("@DegreePercent", SqlDbType.Real, 0, DegreePercent);
                AddParameter("@DegreeRemarks", SqlDbType.VarChar, 100, DegreeRemarks);
                AddParameter("@sscboard", SqlDbType.VarChar, 50, SSCBoard);
                AddParameter("@sscyop", SqlDbType.SmallInt, 0, SSCYOP); 
                AddParameter("@sscpercent", SqlDbType.Real, 0, SSCPercent);
                AddParameter("@interboard", SqlDbType.VarChar, 50, InterBoard);
                AddParameter("@interyop", SqlDbType.SmallInt, 0, InterYOP);
                AddParameter("@interpercent", SqlDbType.Real, 0, InterPercent);
                SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateEmployeeDegreeQualification");

                using (ConEmp = new SqlConnection(ConStrng))
                {
                    ConEmp.Open();
                    // Bulk inserts run only for ids above 1; EmployeeId 1, for instance, saves
                    // just the procedure part.
                    if (EmployeeId > 1)
                    {
                        SqlBulkCopy bcp = new SqlBulkCopy(ConEmp);
                        if (dtPGQual != null && dtPGQual.Rows.Count > 0)
                        {
                            //Insert into PG Qualifications
                            foreach (DataRow dr in dtPGQual.Rows)
                                dr["EmployeeID"] = EmployeeId;
                            dtPGQual.AcceptChanges();
                            // Rows are sent in groups of 50, so 120 rows go as 50, 50 and 20. With
                            // no column mappings, SqlBulkCopy matches columns by position, so the
                            // DataTable's column order must follow the destination table.
                            bcp.BatchSize = 50;
                            bcp.BulkCopyTimeout = 30;
                            bcp.DestinationTableName = "tblEmployeesPGQualifications";
                            bcp.WriteToServer(dtPGQual);
                        }
                        // Unlike dtPGQual, this table has no null check, so callers pass an empty
                        // table to skip the step.
                        if (dtOtherQual.Rows.Count > 0)
                        {
                            //Insert into other qualifications
                            foreach (DataRow dr in dtOtherQual.Rows)
                                dr["EmployeeID"] = EmployeeId;
                            dtOtherQual.AcceptChanges();
                            bcp.ColumnMappings.Clear();
                            // This new SqlBulkCopy uses the default BatchSize of 0, which sends
                            // all rows in one batch.
                            bcp = new SqlBulkCopy(ConEmp);
                            bcp.DestinationTableName = "tblEmployeesOtherQualifications";
                            bcp.WriteToServer(dtOtherQual);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Within one transaction, a positive SerialNo deletes that entry and inserts DtExperience
        /// in its place. SerialNo 0 instead gives the first row the next free serial number before
        /// the insert. Afterwards the derived experience columns are recomputed for all of the
        /// employee's rows. Any failure rolls back all of these steps together.
        /// </summary>
        public string UpdateEmployeeExperience(int EmployeeId, DataTable DtExperience, int SerialNo)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;
            AddParameter("@EmployeeId", SqlDbType.Int, 0, EmployeeId);
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    if (SerialNo > 0)
                    {
                        CmdEmp.CommandText = "delete from tblEmployeesExperience where employeeid=@EmployeeId and serialno=@SerialNo";
                        CmdEmp.ExecuteNonQuery();
                    }
                    else
                    {
                        // Existing serials 1, 2 and 3 give 4; with no rows, max is NULL, NULL+1 is
                        // NULL, and isnull turns that into 1.
                        CmdEmp.CommandText = "select isnull(max(serialno)+1,1) from tblEmployeesExperience where employeeid=@EmployeeId";
                        object z = CmdEmp.ExecuteScalar();
                        if (z != null && z != DBNull.Value)
                        {
                            // Only Rows[0] gets the serial, so a new entry is expected as a
                            // one-row table. An empty table throws here and the whole transaction
                            // rolls back.
                            DtExperience.Rows[0]["serialno"] = z;
                            DtExperience.AcceptChanges();
                        }
                    }
                    // Passing tranEmp makes the bulk insert part of the same transaction.
                    // CheckConstraints makes the server enforce check constraints, which a bulk
                    // copy skips by default.
                    SqlBulkCopy bcp = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.CheckConstraints, tranEmp);
                    bcp.DestinationTableName = "tblEmployeesExperience";
                    bcp.WriteToServer(DtExperience);

                    //Update the total teaching and research experience
                    CmdEmp.CommandText = "update tblEmployeesExperience set TeachingExperience=dbo.ufngetyearmonthday(periodfrom,periodto) where employeeid=@EmployeeId" + 
                                            " and periodfrom is not null and periodto is not null and (TeachingExperience<>'' and convert(real,isnull(TeachingExperience,'0'))>0)";
                    // Replaces TeachingExperience with dbo.ufngetyearmonthday(periodfrom,
                    // periodto) only on rows that have both dates and a value converting to a
                    // positive number. Rows holding empty, null or zero keep their value. Text
                    // that cannot convert to real makes the statement fail and rolls everything
                    // back.
                    CmdEmp.ExecuteNonQuery();

                    CmdEmp.CommandText = "update tblEmployeesExperience set ResearchExperience=dbo.ufngetyearmonthday(periodfrom,periodto) where employeeid=@EmployeeId" +
                                         " and periodfrom is not null and periodto is not null and (ResearchExperience<>'' and convert(real,isnull(ResearchExperience,'0'))>0)";
                    // Same rule as above, applied to ResearchExperience.
                    CmdEmp.ExecuteNonQuery();

                    // Reached only after the delete or serial lookup, the bulk insert and both
                    // updates have all succeeded.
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
        /// Passes every value straight to uspSaveEmployeeOtherDetails. The SmallInt fields
        /// EmployeeId, Category and CasteId must fit -32768..32767, or the call returns conversion
        /// error text.
        /// </summary>
        public string UpdateEmployeeOtherDetails(int EmployeeId, string Religion, int Category, string Appointment,
                                                string AppointmentType, string FacultyType, string Payscale, string SalaryMode,
                                                string BloodGroup,string EmergencyContactNo, int CasteId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@Religion", SqlDbType.VarChar, 10, Religion);
            AddParameter("@Category", SqlDbType.SmallInt, 0, Category);
            AddParameter("@Appointment", SqlDbType.Char, 2, Appointment);
            AddParameter("@AppointmentType", SqlDbType.VarChar, 10, AppointmentType);
            AddParameter("@FacultyType", SqlDbType.VarChar, 10, FacultyType);
            AddParameter("@Payscale", SqlDbType.VarChar, 20, Payscale);
            AddParameter("@SalaryMode", SqlDbType.VarChar, 20, SalaryMode);
            AddParameter("@bloodgroup", SqlDbType.VarChar, 5, BloodGroup);
            AddParameter("@emergencycontactno", SqlDbType.VarChar, 30, EmergencyContactNo);
            AddParameter("@casteid", SqlDbType.SmallInt, 0, CasteId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveEmployeeOtherDetails");
            return ErrorMessage;
        }
        /// <summary>
        /// Same transactional replace-or-append pattern as UpdateEmployeeExperience, but with no
        /// recomputation after the bulk insert.
        /// </summary>
        public string UpdateEmployeeFamilyDetails(int EmployeeId, DataTable DtFamilyDetails, int SerialNo)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;
            AddParameter("@EmployeeId", SqlDbType.Int, 0, EmployeeId);
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    if (SerialNo > 0)
                    {
                        CmdEmp.CommandText = "delete from tblEmployeesFamilyDetails where employeeid=@EmployeeId and serialno=@SerialNo";
                        CmdEmp.ExecuteNonQuery();
                    }
                    else
                    {
                        CmdEmp.CommandText = "select isnull(max(serialno)+1,1) from tblEmployeesFamilyDetails where employeeid=@EmployeeId";
                        object z = CmdEmp.ExecuteScalar();
                        if (z != null && z != DBNull.Value)
                        {
                            // Only the first row gets the next serial. For example, family rows
                            // with serials 1 and 2 make the new row 3.
                            DtFamilyDetails.Rows[0]["serialno"] = z;
                            DtFamilyDetails.AcceptChanges();
                        }
                    }
                    SqlBulkCopy bcp = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.CheckConstraints, tranEmp);
                    bcp.DestinationTableName = "tblemployeesfamilydetails";
                    bcp.WriteToServer(DtFamilyDetails);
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
        /// Returns every result set of uspGetEmployeeDetails. The same dsEmp object is also what
        /// FillDataSet returns.
        /// </summary>
        public DataSet GetEmployeeDetails(string EmployeeCode)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 15, EmployeeCode);
            FillDataSet("uspGetEmployeeDetails");          
            return dsEmp;
        }

        /// <summary>
        /// Takes the fifth result set (index 4), so the procedure must return at least five sets.
        /// With four or fewer, or after a failure, the caller gets an empty table.
        /// </summary>
        public DataTable GetEmployeeExperienceDetails(string EmployeeCode)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 15, EmployeeCode);
            FillDataSet("uspGetEmployeeDetails");
            DataTable dt = new DataTable();
            if (dsEmp != null && dsEmp.Tables.Count > 4)
            {
                dt = dsEmp.Tables[4];
            }
            return dt;
        }

        /// <summary>
        /// Takes the seventh result set (index 6). With fewer than seven tables, the caller gets an
        /// empty DataTable.
        /// </summary>
        public DataTable GetEmployeeFamilyDetails(string EmployeeCode)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 15, EmployeeCode);
            FillDataSet("uspGetEmployeeDetails");
            DataTable dt = new DataTable();
            if (dsEmp != null && dsEmp.Tables.Count > 6)
            {
                dt = dsEmp.Tables[6];
            }
            return dt;
        }


        /// <summary>
        /// Deletes right away, with no transaction. A SerialNo that matches nothing deletes zero
        /// rows and still returns an empty string.
        /// </summary>
        public string DeleteEmployeeExperience(int EmployeeId, int SerialNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.Int, 0, EmployeeId);
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.Text, "delete from tblEmployeesExperience where employeeid=@EmployeeId and serialno=@SerialNo");
            return ErrorMessage;
        }

        /// <summary>
        /// Same single-statement delete as DeleteEmployeeExperience, applied to the family details
        /// table.
        /// </summary>
        public string DeleteEmployeeFamilyMember(int EmployeeId, int SerialNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.Int, 0, EmployeeId);
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.Text, "delete from tblEmployeesFamilyDetails where employeeid=@EmployeeId and serialno=@SerialNo");         
            return ErrorMessage;
        }
        public DataSet GetEmployeesByType(char EmployeeType)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeType", SqlDbType.Char, 1, EmployeeType);
            FillDataSet("uspGetEmployeesByType");
            return dsEmp;
        }
        public DataSet GetEmployeesByType(char EmployeeType,bool ForUserCreation)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeType", SqlDbType.Char, 1, EmployeeType);
            AddParameter("@IsForUserCreation", SqlDbType.Bit, 0, ForUserCreation);
            FillDataSet("uspGetEmployeesByType");
            return dsEmp;
        }
        /// <summary>
        /// MonthName is sent as VarChar(5) and DesignationId as TinyInt, so DesignationId must be
        /// 0..255.
        /// </summary>
        public DataSet GeneratePaySlip(int DesignationId, string MonthName)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            AddParameter("@MonthName", SqlDbType.VarChar, 5, MonthName);
            FillDataSet("uspGeneratePaySlipByDesignation");
            return dsEmp;
        }
        public DataSet GetEmployeesList(int DepartmentId)
        {
            CmdEmp = new SqlCommand();
            if (DepartmentId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            FillDataSet("uspGetEmployeesByDepartment");
            return dsEmp;
        }

        public DataTable GetEmployeesListJNTU(int DepartmentId,char ReportType,int DesignationId,char DesignationType)
        {
            CmdEmp = new SqlCommand();
            if (DepartmentId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            AddParameter("@IsJNTUFormat", SqlDbType.Bit, 0, true);
            if(ReportType!='-')
                AddParameter("@ReportType", SqlDbType.Char, 1, ReportType);
            if (DesignationId > 0)
            {
                AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            }
            AddParameter("@EmployeeType", SqlDbType.Char, 1, DesignationType);
            FillDataTable("uspGetEmployeesByDepartment");
            return dtEmp;
        }

        /// <summary>
        /// Each id is sent only when positive; passing 0 for both calls the procedure with no
        /// filters.
        /// </summary>
        public DataSet GetEmployeesList(int DepartmentId, int Designationid)
        {
            CmdEmp = new SqlCommand();
            if (DepartmentId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            if (Designationid > 0)
            {
                AddParameter("@DesignationId", SqlDbType.TinyInt, 0, Designationid);
            }
            FillDataSet("uspGetEmployeesByDepartment");
            return dsEmp;
        }

        public DataTable GetEmployeesList(int DepartmentId, int Designationid, char EmployeeCategory)
        {
            CmdEmp = new SqlCommand();
            if (DepartmentId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            if (Designationid > 0)
            {
                AddParameter("@DesignationId", SqlDbType.TinyInt, 0, Designationid);
            }
            if (EmployeeCategory != ' ')
            {
                AddParameter("@EmployeeType", SqlDbType.Char, 1, EmployeeCategory);
            }
            FillDataTable("uspGetEmployeesByDepartment");
            return dtEmp;
        }

        /// <summary>
        /// Here '0' is the no-category marker, unlike the space used by the three-argument
        /// GetEmployeesList.
        /// </summary>
        public DataTable GetEmployeeList(int DepartmentId, char EmployeeCategory)
        {
            CmdEmp = new SqlCommand();
            if (DepartmentId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            if (EmployeeCategory != '0')
            {
                AddParameter("@EmployeeType", SqlDbType.Char, 1, EmployeeCategory);
            }
            FillDataTable("uspGetEmployeesByDepartment");
            return dtEmp;
        }
        public DataTable GetEmployeeList(int DesignationId)
        {
            CmdEmp = new SqlCommand();
            if (DesignationId > 0)
            {
                AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            }
            FillDataTable("uspGetEmployeesByDesignation");
            return dtEmp;
        }

        /// <summary>
        /// BranchId is always sent, as a TinyInt, so it must be 0..255.
        /// </summary>
        public DataTable GetEmployeesByBranch(int BranchId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            FillDataTable("uspGetEmployeesByBranch");
            return dtEmp;
        }
        public DataTable GetStaffAttendanceReport(int EmployeeId, string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@StaffId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataTable("uspGetStaffAttendanceReport");
            return dtEmp;
        }
        public string DeleteEmployee(int EmployeeId, string DeleteMode,string ResignationDate)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@DeleteMode", SqlDbType.VarChar, 1, DeleteMode);
            if(ResignationDate!=string.Empty)
                AddParameter("@ResignDate", SqlDbType.VarChar, 11, ResignationDate);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteEmployee");
            return ErrorMessage;
        }

        public DataTable GetEmployeeProfile(string EmployeeCode)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmpCode", SqlDbType.VarChar, 10, EmployeeCode);
            FillDataTable("uspGetEmployeeProfile");
            return dtEmp;
        }
        #endregion
    }
}
