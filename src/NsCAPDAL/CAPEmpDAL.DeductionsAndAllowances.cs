/*
 * Data-access methods for staff records, salary deductions and allowances, loans, leave, messages,
 * attendance and library settings, all sharing the class's command, connection, transaction and
 * result fields. Most methods replace CmdEmp with a new SqlCommand, attach parameters through
 * AddParameter, then hand the command to FillDataTable, FillDataSet or SqlCommandExecution and
 * return dtEmp, dsEmp or ErrorMessage. Creating a new command at the start of each call keeps
 * parameters from an earlier call off the next one. The bulk-save methods instead open their own
 * connection, may delete old rows inside a transaction, copy a caller-built DataTable with
 * SqlBulkCopy, and report failure as a message rather than an exception.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPEmpDAL
    {
        #region Employees
        /// <summary>
        /// Replaces the whole assigned-course table with the rows in dtEmployee, so the caller must
        /// pass the complete set, not just the new rows. It returns an empty string on success or
        /// the exception message on failure.
        /// </summary>
        public string SaveEmployeeAssignedCourse(DataTable dtEmployee)
        {
            ErrorMessage = "";
            // The command is created before the connection exists and is bound to it once the
            // connection is open.
            CmdEmp = new SqlCommand();
            int SerialNo;
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    // The serial lookup, the delete and the bulk copy all run in one transaction,
                    // so a failed copy rolls back the delete as well.
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    // Next serial is one past the current maximum, or 1 when the table is empty,
                    // because Max over no rows is null. For example, with a maximum of 7 and two
                    // new rows, the rows get 8 and 9.
                    CmdEmp.CommandText = "Select IsNull(Max(SerialNo)+1,1) From tblEmployeeAssignedCourses";
                    CmdEmp.CommandType = CommandType.Text;
                    SerialNo = (int)CmdEmp.ExecuteScalar();
                    // Only rows still carrying serial 0 are treated as new and numbered; rows that
                    // already have a serial keep it.
                    DataRow[] dr = dtEmployee.Select("serialno=0");
                    foreach (DataRow dr1 in dr)
                    {
                        dr1["SerialNo"] = SerialNo;
                        SerialNo++;
                    }
                    // AcceptChanges marks the numbered rows as unchanged before the copy.
                    dtEmployee.AcceptChanges();
                    // Every existing row is removed before the copy, so the table ends up holding
                    // exactly the contents of dtEmployee.
                    CmdEmp.CommandText = "delete from tblEmployeeAssignedCourses";
                    CmdEmp.ExecuteNonQuery();
                    // The copy is enlisted in tranEmp so that it commits or rolls back together
                    // with the delete. With no column mappings, SqlBulkCopy matches columns by
                    // position, so dtEmployee's column order must match the table's.
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                    bulkCopy.DestinationTableName = "tblEmployeeAssignedCourses";
                    bulkCopy.WriteToServer(dtEmployee);
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    // A committed or rolled-back transaction has a null Connection, so this check
                    // skips rollback after Commit. It also skips a transaction left over from an
                    // earlier call when this call failed before BeginTransaction.
                    if (tranEmp != null && tranEmp.Connection != null) tranEmp.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        public DataTable GetEmployeeAssignedCourses(int EmployeeId)
        {
            CmdEmp = new SqlCommand();
            // The employee id is sent as SmallInt, so it must fit in -32768 to 32767.
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataTable("uspGetEmployeeAssignedCourses");
            return dtEmp;
        }
        public string DeleteAssignedCourse(string StrSerialNo)
        {
            CmdEmp = new SqlCommand();
            string StrDelete = "Delete From tblEmployeeAssignedCourses Where SerialNo in(" + AddIdParameters(StrSerialNo, "@SerialNo").TrimEnd(',') + ")";
            SqlCommandExecution(CommandType.Text, StrDelete);
            return ErrorMessage;
        }
        /// <summary>
        /// Only one filter is sent: a positive EmployeeId wins and DepartmentId is ignored.
        /// DepartmentId is used only when EmployeeId is zero or negative, and the date range is
        /// always sent.
        /// </summary>
        public DataTable GetStaffLogins(int DepartmentId, string FromDate, string ToDate, int EmployeeId)
        {
            CmdEmp = new SqlCommand();
            if (EmployeeId > 0)
            {
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            }
            else if (DepartmentId > 0)
            {
                AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            }

            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            FillDataTable("uspGetLoginTimes");
            return dtEmp;
        }
        /// <summary>
        /// Department and designation filters are left off the command when they are zero or less,
        /// so the procedure receives no value for them. The search word is always sent, limited to
        /// 20 characters.
        /// </summary>
        public DataTable EmployeeSearch(int DepartmentId, int DesignationId, string SearchWord)
        {
            CmdEmp = new SqlCommand();
            if (DepartmentId > 0)
            {
                AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            if (DesignationId > 0)
            {
                AddParameter("@DesigId", SqlDbType.TinyInt, 0, DesignationId);
            }
            AddParameter("@SearchWord", SqlDbType.VarChar, 20, SearchWord);
            FillDataTable("uspEmployeeSearch");
            return dtEmp;
        }
        public string DeleteEmployees(string StrEmpIds)
        {
            CmdEmp = new SqlCommand();
            string StrDelete = "Delete From tblEmployees Where EmployeeId In(" + AddIdParameters(StrEmpIds, "@EmpId") + "0) and employeeid>1";
            SqlCommandExecution(CommandType.Text, StrDelete);
            return ErrorMessage;
        }
        private string AddIdParameters(string Ids, string Prefix)
        {
            string ParameterList = "";
            int Index = 0;
            foreach (string Id in (Ids ?? "").Split(','))
            {
                int Value;
                if (int.TryParse(Id.Trim(), out Value))
                {
                    string Name = Prefix + Index;
                    Index++;
                    AddParameter(Name, SqlDbType.Int, 0, Value);
                    ParameterList += Name + ",";
                }
            }
            return ParameterList;
        }
        #endregion Employees

        #region Salary Deductions
        /// <summary>
        /// Mode is passed straight through to the procedure, which also handles deletes when
        /// DeleteDeductionHead sends 'D'. The id goes as TinyInt, so heads are limited to 0 to 255.
        /// </summary>
        public string InsertUpdateDeductionHead(char Mode, int DeductionId, string DeductionHead)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@DeductionId", SqlDbType.TinyInt, 0, DeductionId);
            AddParameter("@DeductionHead", SqlDbType.VarChar, 50, DeductionHead);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeductionHeads");
            return ErrorMessage;
        }
        /// <summary>
        /// Deletion reuses the insert/update procedure with mode 'D', sending only the id.
        /// </summary>
        public string DeleteDeductionHead(int DeductionId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@DeductionId", SqlDbType.TinyInt, 0, DeductionId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeductionHeads");
            return ErrorMessage;
        }
        public DataTable GetDeductionHeads()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetDeductionHeads");
            return dtEmp;
        }
        public DataTable GetDeductionsByEmployee(int EmployeeId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataTable("uspGetDeductionsByEmployee");
            return dtEmp;
        }
        /// <summary>
        /// Replaces one employee's deductions: the existing rows for the employee in the first row
        /// are deleted, then every row of dtEmpDeductions is bulk-copied in the same transaction.
        /// All rows are expected to belong to that employee, because deductions for any other
        /// employee id in the table are added without their old rows being removed.
        /// </summary>
        public string InsertEmployeeDeductions(DataTable dtEmpDeductions)
        {
            ErrorMessage = string.Empty;
            int EmployeeId;
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    // An empty table throws here, before the connection opens, and the error ends
                    // up in ErrorMessage with nothing written.
                    EmployeeId = int.Parse(dtEmpDeductions.Rows[0]["EmployeeId"].ToString());
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    // A new command is created after BeginTransaction so that it carries only the
                    // EmployeeId parameter for the delete procedure.
                    CmdEmp = new SqlCommand();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
                    CmdEmp.CommandText = "uspDeleteEmployeeDeductions";
                    CmdEmp.CommandType = CommandType.StoredProcedure;
                    CmdEmp.ExecuteNonQuery();
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                    // Rows go in batches of 20, and the copy is abandoned after 10 seconds.
                    // Because the copy is enlisted in tranEmp, a timeout or failure rolls back
                    // both the delete and any batches already sent.
                    bulkCopy.BatchSize = 20;
                    bulkCopy.BulkCopyTimeout = 10;
                    bulkCopy.DestinationTableName = "tblSalaryDeductions";
                    bulkCopy.WriteToServer(dtEmpDeductions);
                    tranEmp.Commit();
                    // Close runs only on success; on failure the using block still disposes the
                    // connection the copy was using.
                    bulkCopy.Close();
                }
                catch (Exception Ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }
        #endregion Salary Deductions

        #region Salary Allowances
        /// <summary>
        /// Mode is passed straight through, as for deduction heads, and the same procedure deletes
        /// when DeleteAllowanceHead sends 'D'.
        /// </summary>
        public string InsertUpdateAllowancesHead(char Mode, int AllowanceId, string AllowanceName)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@AllowanceId", SqlDbType.TinyInt, 0, AllowanceId);
            AddParameter("@AllowanceName", SqlDbType.VarChar, 50, AllowanceName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateAllowance");
            return ErrorMessage;
        }
        public string DeleteAllowanceHead(int AllowanceId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@AllowanceId", SqlDbType.TinyInt, 0, AllowanceId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateAllowance");
            return ErrorMessage;
        }
        public DataTable GetAllowances()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetAllowances");
            return dtEmp;
        }
        /// <summary>
        /// MonthName is limited to 5 characters by the VarChar size.
        /// </summary>
        public DataTable GetAllowancesByEmployee(int EmployeeId, string MonthName)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@MonthName", SqlDbType.VarChar, 5, MonthName);
            FillDataTable("uspGetAllowancwsByEmployee");
            return dtEmp;
        }
        /// <summary>
        /// Appends the allowance rows with no transaction and no prior delete, so saving the same
        /// rows twice inserts them twice. With a batch size of 20 and no transaction, batches
        /// already written stay in the table if a later batch fails. Columns are matched by
        /// position, so the DataTable's column order must match the table's.
        /// </summary>
        public string InsertEmployeeAllowances(DataTable dtEmpAllowances)
        {
            ErrorMessage = string.Empty;
            using (ConEmp = new SqlConnection(ConStrng))
            {
                SqlBulkCopy bulkCopy =new SqlBulkCopy(ConEmp);
                bulkCopy.BatchSize = 20;
                bulkCopy.BulkCopyTimeout = 10;
                bulkCopy.DestinationTableName = "tblOtherAllowanceDetails";
                try
                {
                    ConEmp.Open();
                    bulkCopy.WriteToServer(dtEmpAllowances);
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                }
                // Close sits after the catch so that it runs whether or not the copy succeeded.
                bulkCopy.Close();
            }
            return ErrorMessage;
        }
        #endregion Salary Allowances

        #region Salary Head
        /// <summary>
        /// No mode is sent; the procedure alone decides between insert and update from the id.
        /// Amount is sent as Real, which is single precision, so a double with more digits is
        /// rounded.
        /// </summary>
        public string InsertUpdateSalaryHead(int SalaryHeadId, string SalaryHead, double Amount, int DesignationId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SalaryHeadId", SqlDbType.TinyInt, 0, SalaryHeadId);
            AddParameter("@SalaryHead", SqlDbType.VarChar, 50, SalaryHead);
            AddParameter("@Amount", SqlDbType.Real, 0, Amount);
            AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSalaryHead");
            return ErrorMessage;
        }
        #endregion Salary Head

        #region Loans
        /// <summary>
        /// Dates travel as text of up to 11 characters, and RecoveryFrom as up to 5. NoOfEMIs is
        /// TinyInt, so at most 255 instalments, and EMI is SmallInt, so at most 32767 per
        /// instalment.
        /// </summary>
        public string InsertUpdateLoan(int LoanId, int EmployeeId, int LoanAmount, float InterestRate, string LoanDate, string LoanPurpose, int EMI, string RecoveryFrom, int NoOfEMIs)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LoanId", SqlDbType.SmallInt, 0, LoanId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@LoanAmount", SqlDbType.Int, 0, LoanAmount);
            AddParameter("@InterestRate", SqlDbType.Real, 0, InterestRate);
            AddParameter("@LoanDate", SqlDbType.VarChar, 11, LoanDate);
            AddParameter("@LoanPurpose", SqlDbType.VarChar, 50, LoanPurpose);
            AddParameter("@EMI", SqlDbType.SmallInt, 0, EMI);
            AddParameter("@RecoveryFrom", SqlDbType.VarChar, 5, RecoveryFrom);
            AddParameter("@NoOfEMIs", SqlDbType.TinyInt, 0, NoOfEMIs);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLoan");
            return ErrorMessage;
        }
        public DataTable GetLoansList(int EmployeeId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataTable("uspGetLoans");
            return dtEmp;
        }
        public DataSet GetLoanDetails(int LoanId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LoanId", SqlDbType.SmallInt, 0, LoanId);
            FillDataSet("uspGetLoanDetails");
            return dsEmp;
        }
        #endregion Loans

        #region Leaves
        /// <summary>
        /// All leave counts go as TinyInt, so each must lie between 0 and 255. DesignationType is a
        /// single character that goes with DesignationId.
        /// </summary>
        public string InsertUpdateLeaveRule(int LeaveId, int CasualLeaves, int EarnedLeaves, int MedicalLeaves, int Permissions, int DesignationId, char DesignationType)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LeaveId", SqlDbType.TinyInt, 0, LeaveId);
            AddParameter("@Permissions", SqlDbType.TinyInt, 0, Permissions);
            AddParameter("@CasualLeaves", SqlDbType.TinyInt, 0, CasualLeaves);
            AddParameter("@EarnedLeaves", SqlDbType.TinyInt, 0, EarnedLeaves);
            AddParameter("@MedicalLeaves", SqlDbType.TinyInt, 0, MedicalLeaves);
            AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            AddParameter("@DesignationType", SqlDbType.Char, 1, DesignationType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLeaveRules");
            return ErrorMessage;
        }
        public DataTable GetLeaveRules(char DesignationType)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DesigType", SqlDbType.Char, 1, DesignationType);
            FillDataTable("uspGetLeaveRules");
            return dtEmp;
        }
        /// <summary>
        /// Adds a designation filter only when DesigId is positive; with 0 or less it sends the
        /// same parameters as the single-argument overload.
        /// </summary>
        public DataTable GetLeaveRules(char DesignationType, int DesigId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DesigType", SqlDbType.Char, 1, DesignationType);
            if (DesigId > 0)
            {
                AddParameter("@DesigId", SqlDbType.Int, 0, DesigId);
            }
            FillDataTable("uspGetLeaveRules");
            return dtEmp;
        }
        /// <summary>
        /// Returns the leave rows and also reads two counts from output parameters of the same
        /// procedure call. The outputs are set to 0 first so they have a value if the procedure
        /// call throws.
        /// </summary>
        public DataTable GetEmployeeLeaves(char LeaveType, int EmployeeId, int DesignationId, out int ActualLeaves, out int UsedLeaves)
        {
            ActualLeaves = 0;
            UsedLeaves = 0;
            CmdEmp = new SqlCommand();
            AddParameter("@LeaveType", SqlDbType.Char, 1, LeaveType);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            // These two are created with no input value and switched to Output below, so the
            // procedure fills them in.
            AddParameter("@ActualLeaves", SqlDbType.TinyInt, 0, null);
            AddParameter("@UsedLeaves", SqlDbType.TinyInt, 0, null); 
            CmdEmp.Parameters["@ActualLeaves"].Direction = ParameterDirection.Output;
            CmdEmp.Parameters["@UsedLeaves"].Direction = ParameterDirection.Output;
            FillDataTable("uspGetEmployeeLeaves");
            // Outputs are read only after FillDataTable has run the procedure. The procedure must
            // set both outputs: a database null turns into an empty string here, and int.Parse
            // then throws.
            ActualLeaves = int.Parse(CmdEmp.Parameters["@ActualLeaves"].Value.ToString());
            UsedLeaves = int.Parse(CmdEmp.Parameters["@UsedLeaves"].Value.ToString());
            return dtEmp;
        }
        /// <summary>
        /// Leave dates and the permission date travel as text of up to 11 characters, and
        /// PermissionTime goes as SmallInt.
        /// </summary>
        public string InsertUpdateStaffLeave(int LeaveId, int EmployeeId, char LeaveType, string LeaveFrom,string LeaveTo,string PermissionDate,int PermissionTime)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LeaveId", SqlDbType.SmallInt, 0, LeaveId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@LeaveType", SqlDbType.Char, 1, LeaveType);
            AddParameter("@LeaveFrom", SqlDbType.VarChar, 11, LeaveFrom);
            AddParameter("@LeaveTo", SqlDbType.VarChar, 11, LeaveTo);
            AddParameter("@PermissionDate", SqlDbType.VarChar, 11, PermissionDate);
            AddParameter("@PermissionTime", SqlDbType.SmallInt, 0, PermissionTime);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateEmployeeLeave");
            return ErrorMessage;
        }
        public string SaveEmployeeCompensationLeave(int EmployeeId,string WorkedOn)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@WorkedOn", SqlDbType.SmallDateTime, 0, WorkedOn);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveCompensationLeave");
            return ErrorMessage;
        }
        public DataTable GetEmployeeCompensationLeaves(int EmployeeId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataTable("uspGetEmployeeCompLeaves");
            return dtEmp;
        }
        /// <summary>
        /// A row matches when its WorkedOn date, formatted with SQL Server style 103 as dd/mm/yyyy,
        /// equals WorkedOn exactly. The caller must therefore pass that form, with leading zeros,
        /// in 10 characters. EmployeeId is an int, so it is written into the text directly, while
        /// the date goes as a parameter.
        /// </summary>
        public string DeleteEmployeeCompensationLeave(int EmployeeId, string WorkedOn)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@WorkedOn", SqlDbType.VarChar, 10, WorkedOn);
            string SqlDelete = "Delete From tblCompensationLeaves Where EmployeeId=" + EmployeeId + " And Convert(Varchar(10),WorkedOn,103)=@WorkedOn";
            SqlCommandExecution(CommandType.Text, SqlDelete);
            return ErrorMessage;
        }
        #endregion Leaves

        #region In Box
        public DataTable GetEmployeeMessages(string EmployeeCode)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 20, EmployeeCode);
            FillDataTable("uspGetEmployeeInBox");
            return dtEmp;
        }
        /// <summary>
        /// EmployeeIds and DepartmentIds travel as single strings of up to 200 and 50 characters,
        /// and the procedure receives them unsplit.
        /// </summary>
        public string InsertEmployeeMessages(int EmployeeId, string Subject, string MessageDesc, string EmployeeIds, string DepartmentIds)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@Subject", SqlDbType.VarChar, 50, Subject);
            AddParameter("@MessageDesc", SqlDbType.VarChar, 1000, MessageDesc);
            AddParameter("@EmployeeIds", SqlDbType.VarChar, 200, EmployeeIds);
            AddParameter("@DepartmentIds", SqlDbType.VarChar, 50, DepartmentIds);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertMessages");
            return ErrorMessage;
        }
        /// <summary>
        /// MessageIds is sent as a single string of up to 1000 characters rather than split into
        /// parameters as in AddIdParameters.
        /// </summary>
        public string DeleteEmployeeMessage(string MessageIds, int EmployeeId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@MessageId", SqlDbType.VarChar, 1000, MessageIds);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteReceiptentMessage");
            return ErrorMessage;
        }
        #endregion In Box

        #region Parents Correspondence
        /// <summary>
        /// RollNos is passed whole as a string of up to 800 characters, and Content is cut to the
        /// 200-character parameter size. Course, branch and semester go as TinyInt.
        /// </summary>
        public string InsertParentsCorrespondence(string RollNos,char CorrespondType,string Subject,string Content,int CourseId,int BranchId,int SemesterId,string ReceiptentType)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@RollNos", SqlDbType.VarChar, 800, RollNos);
            AddParameter("@CorrespondenceType", SqlDbType.Char, 1, CorrespondType);
            AddParameter("@Subject", SqlDbType.VarChar, 50, Subject);
            AddParameter("@Content", SqlDbType.VarChar, 200, Content);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@ReceiptentType", SqlDbType.VarChar, 10, ReceiptentType);
            SqlCommandExecution(CommandType.StoredProcedure,"uspInsertParentsCorrespondence");
            return ErrorMessage;
        }
        #endregion Parents Correspondence

        #region Message Reply
        public DataSet GetMessageDetails(int MessageId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@MessageId", SqlDbType.SmallInt, 0, MessageId);
            FillDataSet("uspGetMessageDetails");
            return dsEmp;
        }
        /// <summary>
        /// Same procedure as the one-argument overload with an extra EmployeeId; the int is sent
        /// under a VarChar(20) parameter.
        /// </summary>
        public DataSet GetMessageDetails(int MessageId, int EmployeeId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@MessageId", SqlDbType.SmallInt, 0, MessageId);
            AddParameter("@EmployeeId", SqlDbType.VarChar, 20, EmployeeId);
            FillDataSet("uspGetMessageDetails");
            return dsEmp;
        }
        #endregion Message Reply

        #region Staff Attendance
        /// <summary>
        /// Both this overload and StaffAttendanceException call the same procedure with different
        /// parameter sets: this one sends only the code.
        /// </summary>
        public string InsertStaffAttendance(string EmployeeCode)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 10, EmployeeCode);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertStaffAttendance");
            return ErrorMessage;
        }
        /// <summary>
        /// Sends a given time of up to 25 characters and a check type for one employee id to the
        /// procedure InsertStaffAttendance also uses.
        /// </summary>
        public string StaffAttendanceException(int EmployeeId, string AttendanceTime, char CheckType)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@CheckTime", SqlDbType.VarChar, 25, AttendanceTime);
            AddParameter("@CheckType", SqlDbType.Char, 1, CheckType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertStaffAttendance");
            return ErrorMessage;
        }
        /// <summary>
        /// DeleteQuery is run as-is as command text inside the transaction, and then dtAttendance
        /// is bulk-copied into Checkinout. The delete is undone if the copy fails. Columns are
        /// matched by position, so the DataTable's column order must match the table's.
        /// </summary>
        public string InsertStaffAttendance(DataTable dtAttendance,string DeleteQuery)
        {
            ErrorMessage = "";
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    CmdEmp = new SqlCommand();
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.CommandText = DeleteQuery;
                    CmdEmp.CommandType = CommandType.Text;
                    CmdEmp.ExecuteNonQuery();
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                    // Batches of 30 rows with a 10-second limit; a timeout rolls back the delete
                    // along with any batches already sent.
                    bulkCopy.BatchSize = 30;
                    bulkCopy.BulkCopyTimeout = 10;
                    bulkCopy.DestinationTableName = "Checkinout";
                    bulkCopy.WriteToServer(dtAttendance);
                    tranEmp.Commit();
                }
                catch (Exception Ex)
                {
                    // Same guard as the other bulk saves: rollback only when the transaction is
                    // still attached to a connection.
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }
        #endregion Staff Attendance

        #region Library Management
        /// <summary>
        /// Mode is derived from the id: 0 means a new subject ('I'), and any other value means
        /// update ('U'). Deletes go through the same procedure with 'D' in DeleteLibrarySubject.
        /// </summary>
        public string InsertUpdateLibrarySubjects(int SubjectId, string SubjectName,string CallNo)
        {
            char Mode = SubjectId == 0 ? 'I' : 'U';
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@SubjectName", SqlDbType.VarChar, 50, SubjectName);
            AddParameter("@CallNo", SqlDbType.VarChar, 10, CallNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLibrarySubject");
            return ErrorMessage;
        }
        public DataTable GetLibrarySubjects()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetLibrarySubjects");
            return dtEmp;
        }
        public string DeleteLibrarySubject(int SubjectId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLibrarySubject");
            return ErrorMessage;
        }
        public DataSet GetLibraryRules()
        {
            CmdEmp = new SqlCommand();
            FillDataSet("uspGetLibraryRules");
            return dsEmp;
        }
        /// <summary>
        /// A positive SerialNo sends the serial and switches the mode from insert to update.
        /// Otherwise neither is sent and a new rule is inserted. Course and designation are each
        /// sent only when positive, so a rule can be tied to either one alone.
        /// </summary>
        public string UpdateLibraryRules(int SerialNo,int IssueTickets, int RefTickets, int BookBankTickets,int CourseId,int DesignationId,int WelfareIssueTickets)
        {
            CmdEmp = new SqlCommand();
            char Mode = 'I';
            if (SerialNo > 0)
            {
                AddParameter("@SerialNo", SqlDbType.TinyInt, 0, SerialNo);
                Mode = 'U';
            }
            AddParameter("@IssueBooks", SqlDbType.TinyInt, 0, IssueTickets);
            AddParameter("@RefBooks", SqlDbType.TinyInt, 0, RefTickets);
            AddParameter("@BBBooks", SqlDbType.TinyInt, 0, BookBankTickets);
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (DesignationId > 0)
            {
                AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            }
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@WelfareIssueTickets", SqlDbType.TinyInt, 0, WelfareIssueTickets);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateLibraryRules");
            return ErrorMessage;
        }
        /// <summary>
        /// Deletion reuses the rules procedure with mode 'D' and the serial only.
        /// </summary>
        public string DeleteLibraryRule(int SerialNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.TinyInt, 0, SerialNo);
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateLibraryRules");
            return ErrorMessage;
        }
        /// <summary>
        /// Saves every fine and lending setting in one call; each value goes as SmallInt, so it
        /// must lie between -32768 and 32767. ExcludeSundays goes as a Bit.
        /// </summary>
        public string UpdateLibraryFines(int NoOfRenewals, int LendingPeriod, int FinePeriod1, int Period1Fine, int FinePeriod2, int Period2Fine,
            int Period3Fine, int ReplacementCharges, int BookBankLendingPeriod, int BookBankFine, int WelfareLendingPeriod, int WelfareFine,
            int TSLendingPeriod, int NTSLendingPeriod, bool ExcludeSundays)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@NoOfRenewals", SqlDbType.SmallInt, 0, NoOfRenewals);
            AddParameter("@LendingPeriod", SqlDbType.SmallInt, 0, LendingPeriod);
            AddParameter("@FinePeriod1", SqlDbType.SmallInt, 0, FinePeriod1);
            AddParameter("@Period1Fine", SqlDbType.SmallInt, 0, Period1Fine);
            AddParameter("@FinePeriod2", SqlDbType.SmallInt, 0, FinePeriod2);
            AddParameter("@Period2Fine", SqlDbType.SmallInt, 0, Period2Fine);
            AddParameter("@Period3Fine", SqlDbType.SmallInt, 0, Period3Fine);
            AddParameter("@ReplacementCharges", SqlDbType.SmallInt, 0, ReplacementCharges);
            AddParameter("@BBLendingPeriod", SqlDbType.SmallInt, 0, BookBankLendingPeriod);
            AddParameter("@BBFine", SqlDbType.SmallInt, 0, BookBankFine);
            AddParameter("@SWLendingPeriod", SqlDbType.SmallInt, 0, WelfareLendingPeriod);
            AddParameter("@SWFine", SqlDbType.SmallInt, 0, WelfareFine);
            AddParameter("@TSLperiod", SqlDbType.SmallInt, 0, TSLendingPeriod);
            AddParameter("@NTSLPeriod", SqlDbType.SmallInt, 0, NTSLendingPeriod);
            AddParameter("@excludesundays", SqlDbType.Bit, 0, ExcludeSundays);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateLibraryFines");
            return ErrorMessage;
        }
        #endregion 
    }
}
