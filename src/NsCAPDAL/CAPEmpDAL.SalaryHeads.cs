/*
 * Data-access methods for staff attendance, library reservations, issues and receipts, leave
 * records and rules, salary heads and payslip statements. Most methods follow one pattern: replace
 * the shared command CmdEmp with a fresh one, attach parameters through AddParameter, pass a
 * stored procedure name to FillDataSet, FillDataTable or SqlCommandExecution, and return the
 * shared dsEmp, dtEmp or ErrorMessage field. The bulk-save methods instead open their own
 * connection, also stored in ConEmp. They run deletes or a header insert followed by SqlBulkCopy
 * under a transaction kept in tranEmp. They catch failures from that work and return the message
 * as text.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace NsCAPDAL
{
public partial class CAPEmpDAL
    {
        /// <summary>
        /// Attendance muster for a date range; a zero or negative EmployeeId or DepartmentId is
        /// left off the command entirely rather than sent as 0.
        /// </summary>
        public DataSet GetStaffAttendanceMaster(int EmployeeId, int DepartmentId, string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();
            if (EmployeeId > 0)
            {
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            }
            if (DepartmentId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            // Dates travel as text of up to 11 characters, so any parsing of FromDate and ToDate
            // happens in the procedure, not here.
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataSet("uspGetStaffAttendanceMuster");
            return dsEmp;

        }
        public DataSet GetStaffAttendanceMaster(int EmployeeId, int DepartmentId, string FromDate, string ToDate,string EmpType)
        {
            CmdEmp = new SqlCommand();
            if (EmployeeId > 0)
            {
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            }
            if (DepartmentId > 0)
            {
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            // An EmpType of "A" is not sent at all, so the procedure sees no @EmpType; any other
            // value, including null, is sent as a one-character parameter.
            if (EmpType != "A")
            {
                AddParameter("@EmpType", SqlDbType.VarChar, 1, EmpType);
            }
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataSet("uspGetStaffAttendanceMuster");
            return dsEmp;
        }
        /// <summary>
        /// Book search where SearchBy is a single-character selector and SearchWord is limited to
        /// 50 characters.
        /// </summary>
        public DataTable BookSearchNew(Char SearchBy, string SearchWord)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SearchBy", SqlDbType.Char, 1, SearchBy);
            AddParameter("@SearchWord", SqlDbType.VarChar, 50, SearchWord);
            FillDataTable("uspBookSearchNew");
            return dtEmp;
        }
        public string SaveBookReservation(int Slno, int EmployeeId, string RollNo, int TitlId, int AuthorId, string Remarks, Char Mode)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            // Insert mode identifies the borrower by roll number when one is given and by employee
            // id otherwise, never both, and names the title and author.
            if (Mode == 'I')
            {
                // A roll number made only of spaces counts as blank, so the employee id is used
                // instead; the untrimmed RollNo is what gets sent.
                if (RollNo.Trim() != "")
                {
                    AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
                }
                else
                {
                    AddParameter("@EmployeeId", SqlDbType.Int, 0, EmployeeId);
                }
                AddParameter("@TitleId", SqlDbType.Int, 0, TitlId);
                AddParameter("@AuthorId", SqlDbType.Int, 0, AuthorId);
            }
            else
            {
                // Every non-insert mode targets an existing reservation by @SlNo; only 'U' also
                // carries remarks, so any other mode sends just the mode and the serial number.
                if (Mode == 'U')
                {
                    AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
                }
                AddParameter("@SlNo", SqlDbType.Int, 0, Slno);
            }
            
 // The result is ErrorMessage as it stands after this execution.
 SqlCommandExecution(CommandType.StoredProcedure, "UspSaveBookReservation");
            return ErrorMessage;
        }
        public DataTable GetBookReservations()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("UspGetBookReservations");
            return dtEmp;
        }
        public DataTable GetBookIssueDetails(string AccNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@AccNo", SqlDbType.VarChar,10, AccNo);
            FillDataTable("uspGetBookIssueDetails");
            return dtEmp;
        }
        /// <summary>
        /// Changes a copy's status and, when it was issued ('I'), first records a return with zero
        /// fine and zero paid amount.
        /// </summary>
        public string UpdateBookStatus(string AccNo, Char BookStatus, Char PreviousStatus)
        {
            CmdEmp = new SqlCommand();
            // The return record must be written before the status update so that a book leaving
            // the issued state always has a matching return entry.
            if (PreviousStatus == 'I')
            {
                AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
                AddParameter("@FineAmount", SqlDbType.SmallInt, 0, 0);
                AddParameter("@PaidAmount", SqlDbType.SmallInt, 0, 0);
                SqlCommandExecution(CommandType.StoredProcedure, "uspInsertBookReturn");
            }
            // CmdEmp still holds the @AccNo, @FineAmount and @PaidAmount parameters from the
            // return step; without clearing, @AccNo would be added a second time to the same
            // command.
            CmdEmp.Parameters.Clear();
            // A null accession number is sent as an empty string instead of a null parameter
            // value.
            AddParameter("@AccNo", SqlDbType.VarChar, 0, AccNo ?? "");
            string strUpadteBookStatus = "Update tblLibraryAccNumbers Set BookStatus='" + BookStatus.ToString() + "'";
            // Statuses B, M, L and W set IssueStatus to Y, A sets it to N, and R marks the copy's
            // BookType as R; any other letter changes only BookStatus. For 'A' the final text is
            // "Update tblLibraryAccNumbers Set BookStatus='A',IssueStatus='N' Where AccNo=@AccNo".
            switch (BookStatus)
            {
                case 'B': strUpadteBookStatus += ",IssueStatus='Y' "; break;
                case 'M': strUpadteBookStatus += ",IssueStatus='Y' "; break;
                case 'L': strUpadteBookStatus += ",IssueStatus='Y' "; break;
                case 'W': strUpadteBookStatus += ",IssueStatus='Y' "; break;
                case 'A': strUpadteBookStatus += ",IssueStatus='N' "; break;
                case 'R': strUpadteBookStatus += ",BookType='R' "; break;
            }
            // The accession number stays a parameter while the status letter is embedded in the
            // text, so only @AccNo is bound.
            strUpadteBookStatus += "Where AccNo=@AccNo";
            SqlCommandExecution(CommandType.Text, strUpadteBookStatus);
            return ErrorMessage;
        }

        /// <summary>
        /// Bulk-loads allowance rows and then records one expenditure entry for them, on a single
        /// connection without a transaction. Rows already copied stay in place if the expenditure
        /// insert fails.
        /// </summary>
        public string InsertEmployeeAllowances(DataTable dtEmpAllowances, string grantType)
        {
            ErrorMessage = string.Empty;
            using (SqlConnection conection = ConEmp = new SqlConnection(ConStrng))
            {
                // BatchSize 20 sends rows to the server in groups of 20, and the 10-second timeout
                // applies to the whole copy.
                SqlBulkCopy bulkInsert = new SqlBulkCopy(conection);
                bulkInsert.BatchSize = 20;
                bulkInsert.BulkCopyTimeout = 10;
                bulkInsert.DestinationTableName = "tblOtherAllowanceDetails";

                try
                {
                    conection.Open();
                    // The DataTable's columns must line up with tblOtherAllowanceDetails, because
                    // no column mappings are set.
                    bulkInsert.WriteToServer(dtEmpAllowances);

                    SqlCommand cmdExpense = new SqlCommand();
                    cmdExpense.Connection = conection;
                    // Looks up a single display string in the form name(code) for one fixed
                    // employee id; the result becomes @PaidTo.
                    cmdExpense.CommandText = " select employeename+'('+employeecode+')' as EName from tblemployees"
	                +	"\twhere employeeid=66";
                    string paidTo = cmdExpense.ExecuteScalar().ToString();

                    AddParameter(cmdExpense, "@ExpId", SqlDbType.Int, 2, 0);
                    // Only the first row's Amount is used for the expenditure amount. An empty
                    // table throws here after the bulk copy, and the exception text is returned.
                    AddParameter(cmdExpense, "@ExpAmount", SqlDbType.Money, 10, dtEmpAllowances.Rows[0]["Amount"].ToString());
                    AddParameter(cmdExpense, "@ExpDate", SqlDbType.VarChar, 11, General.ConvertUTCTimeToIndianTime().ToString("yyyy-MM-dd"));
                    AddParameter(cmdExpense, "@PayMethod", SqlDbType.Char, 2, "CA");
                    AddParameter(cmdExpense, "@BankId", SqlDbType.TinyInt, 1, 0);
                    AddParameter(cmdExpense, "@DDNo", SqlDbType.VarChar, 20, "");
                    AddParameter(cmdExpense, "@Branch", SqlDbType.VarChar, 50, "");
                    AddParameter(cmdExpense, "@DDDate", SqlDbType.VarChar, 11, "");
                    AddParameter(cmdExpense, "@Narration", SqlDbType.VarChar, 200, "Invigilation Amount");
                    AddParameter(cmdExpense, "@PaidTo", SqlDbType.VarChar, 20, paidTo);
                    AddParameter(cmdExpense, "@PaidFrom", SqlDbType.Char, 1, grantType);
                    cmdExpense.CommandText = "uspInsertUpdateExamExpenditures";
                    cmdExpense.CommandType = CommandType.StoredProcedure;
                    // The expenditure is inserted through the same command object that ran the
                    // lookup, now switched to a stored procedure with the parameters added above.
                    cmdExpense.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                }
                // Close runs whether or not the try block failed, because the catch does not
                // rethrow.
                bulkInsert.Close();
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Overload that targets an explicit command instead of the shared CmdEmp, used when a
        /// method builds its own SqlCommand.
        /// </summary>
        private void AddParameter(SqlCommand cmd,string paramName, SqlDbType dbType, int paramSize, object paramValue)
        {
            SqlParameter myParameter = new SqlParameter();
            myParameter.ParameterName = paramName;
            myParameter.SqlDbType = dbType;
            // A size of 0 or less leaves Size unset, so fixed-width types such as Int or Money can
            // be passed with any size argument.
            if (paramSize > 0)
            {
                myParameter.Size = paramSize;
            }
            // A null value is stored as is; the output parameters in this class rely on that.
            myParameter.Value = paramValue;
            cmd.Parameters.Add(myParameter);
        }
        /// <summary>
        /// Reduces a comma-separated id list to the entries that parse as integers so it can be
        /// spliced into an IN clause. Example: " 4, x,9" becomes "4,9", and null becomes an empty
        /// string.
        /// </summary>
        private static string SafeIdList(string ids)
        {
            int id;
            // The out variable id is discarded; it exists only to satisfy int.TryParse.
            return string.Join(",", (ids ?? "").Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out id)));
        }
        /// <summary>
        /// Clears several bills in one call, with data shaped as "recid,balance;recid,balance;...".
        /// Each entry runs uspBillClearing2 separately, with no shared transaction.
        /// </summary>
        public string BillClearing2(string BillType,string data, string PayMethod, string BankId, string DDNo, string Branch, string DDDate)
        {
            string[] strTemp, strTemp2;
            // Empty segments are dropped, so a trailing semicolon or a ";;" produces no extra
            // call.
            strTemp = data.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string strTemp1 in strTemp)
            {
                strTemp2 = strTemp1.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Entries with fewer than two fields are skipped silently; any fields after the
                // second are ignored.
                if (strTemp2.Length >= 2)
                {
                    CmdEmp = new SqlCommand();
                    AddParameter("@BillType", SqlDbType.Char, 1, BillType);
                    // The record id is passed as the raw string; conversion to Int happens when
                    // the command runs.
                    AddParameter("@recid", SqlDbType.Int, 0, strTemp2[0]);
                    // The balance is parsed as a double and truncated toward zero, so "500.75" is
                    // sent as 500 and "-2.9" as -2.
                    AddParameter("@bal", SqlDbType.Int, 0, (int)double.Parse(strTemp2[1]));
                    AddParameter("@PayMethod", SqlDbType.Char, 2, PayMethod);
                    AddParameter("@BankId", SqlDbType.VarChar, 50, BankId);
                    AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
                    AddParameter("@Branch", SqlDbType.VarChar, 50, Branch);
                    AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate);
                    SqlCommandExecution(CommandType.StoredProcedure, "uspBillClearing2");
                }
            }
            // ErrorMessage is not reset in this method, so the returned text comes from whatever
            // the calls in the loop left there.
            return ErrorMessage;
        }

        /// <summary>
        /// Saves a receipt header and its detail rows in one transaction: the header insert returns
        /// the new ReceiptId, which is stamped on every detail row before the rows are bulk-copied.
        /// </summary>
        public string InsertLibraryReceipt(int POId, string ReceiptDate, DataTable dtReceipts, string BillNo, int amount, int misCharges)
        {
            int receiptId = 0;
            ErrorMessage = "";
            using (SqlConnection Con = ConEmp = new SqlConnection(ConStrng))
            {
                Con.Open();
                // Open and BeginTransaction sit outside the try block, so a failure there is
                // thrown to the caller instead of being returned in ErrorMessage.
                tranEmp = Con.BeginTransaction();
                CmdEmp = new SqlCommand();
                CmdEmp.Connection = Con;
                CmdEmp.Transaction = tranEmp;
                AddParameter("@POId", SqlDbType.SmallInt, 0, POId);
                AddParameter("@ReceiptDate", SqlDbType.VarChar, 11, ReceiptDate);
                // Value is null because the procedure fills this parameter; the direction is
                // switched to Output on the next line.
                AddParameter("@ReceiptId", SqlDbType.Int, 0, null);
                CmdEmp.Parameters["@ReceiptId"].Direction = ParameterDirection.Output;
                AddParameter("@BillNo", SqlDbType.VarChar, 10, BillNo);
                AddParameter("@Amount", SqlDbType.Int, 0, amount);
                AddParameter("@MisCharges", SqlDbType.Int, 0, misCharges);
                CmdEmp.CommandType = CommandType.StoredProcedure;
                CmdEmp.CommandText = "uspInsertLibraryReceipt";
                try
                {
                    CmdEmp.ExecuteNonQuery();
                    // The output is read only after ExecuteNonQuery, since the procedure's
                    // assigned value is not available before the command runs.
                    receiptId = int.Parse(CmdEmp.Parameters["@ReceiptId"].Value.ToString());
                    // Every detail row receives the same header id, so dtReceipts must have a
                    // ReceiptId column.
                    foreach (DataRow dr in dtReceipts.Rows)
                    {
                        dr["ReceiptId"] = receiptId;
                    }
                    dtReceipts.AcceptChanges();
                    // Passing tranEmp enlists the bulk copy in the header's transaction; otherwise
                    // the copy would run outside it on the same connection.
                    SqlBulkCopy bulkUpdate = new SqlBulkCopy(Con, SqlBulkCopyOptions.Default, tranEmp);
                    bulkUpdate.BatchSize = 30;
                    bulkUpdate.BulkCopyTimeout = 30;
                    bulkUpdate.DestinationTableName = "tblLibraryReceiptDetails";
                    bulkUpdate.WriteToServer(dtReceipts);
                    // Commit comes only after both the header and the details are written, so a
                    // failed copy leaves no header without details.
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    // Any failure after the transaction started undoes the header insert as well,
                    // and the message is returned instead of thrown.
                    tranEmp.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Leave rules for one department and one employee category, with the category sent as a
        /// single character.
        /// </summary>
        public DataTable GetEmployeesLeaveRules(int DepartmentId, char EmployeeCategory)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@EmployeeType",SqlDbType.Char,1,EmployeeCategory);
            FillDataTable("uspGetEmployeesLeaveRules");
            return dtEmp;
        }
        /// <summary>
        /// Replaces the leave rules of the listed employees: their existing rows are deleted, then
        /// dtLeaveNo is bulk-inserted, in one transaction.
        /// </summary>
        public string SaveEmployeesLeaveRules(string StrEmployeeIds, DataTable dtLeaveNo)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;
            // Only integer entries of StrEmployeeIds reach the IN list; with "3,8" the text ends
            // "In(3,8)".
            CmdEmp.CommandText = "Delete From tblLeaveRulesNew Where EmployeeId In(" + SafeIdList(StrEmployeeIds) + ")";
            using (SqlConnection Con = ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    Con.Open();
                    // tranEmp is an instance field, so a transaction from an earlier call may
                    // still be stored in it if Open fails before this assignment.
                    tranEmp = Con.BeginTransaction();
                    CmdEmp.Connection = Con;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.ExecuteNonQuery();
                    // CheckConstraints makes the bulk insert enforce the table's check and
                    // foreign-key constraints, which a default bulk copy skips.
                    SqlBulkCopy bulkUpdate = new SqlBulkCopy(Con, SqlBulkCopyOptions.CheckConstraints, tranEmp);
                    bulkUpdate.BatchSize = 60;
                    bulkUpdate.BulkCopyTimeout = 30;
                    bulkUpdate.DestinationTableName = "tblLeaveRulesNew";
                    bulkUpdate.WriteToServer(dtLeaveNo);
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    // A committed or rolled-back transaction reports a null Connection, so this
                    // guard avoids calling Rollback on a completed transaction, including one left
                    // over from an earlier call.
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Returns an employee's leave rows and, through the out arguments, the available and used
        /// counts that the procedure reports as output parameters.
        /// </summary>
        public DataTable GetEmployeeLeaves(int EmployeeId, out int ActualLeaves, out int UsedLeaves)
        {
            ActualLeaves = 0;
            UsedLeaves = 0;
            CmdEmp = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            // Both counts start as null outputs; their TinyInt type limits them to 0–255.
            AddParameter("@AvailLeaves", SqlDbType.TinyInt, 0, null);
            AddParameter("@UsedLeaves", SqlDbType.TinyInt, 0, null);
            CmdEmp.Parameters["@AvailLeaves"].Direction = ParameterDirection.Output;
            CmdEmp.Parameters["@UsedLeaves"].Direction = ParameterDirection.Output;
            FillDataTable("uspGetEmployeeLeavesNew");
            // The outputs are read after FillDataTable has run the procedure; the out arguments
            // are set to 0 first so they are assigned even if an exception escapes.
            ActualLeaves = int.Parse(CmdEmp.Parameters["@AvailLeaves"].Value.ToString());
            UsedLeaves = int.Parse(CmdEmp.Parameters["@UsedLeaves"].Value.ToString());
            return dtEmp;
        }
        /// <summary>
        /// Four-argument leave save using uspInsertUpdateEmployeeLeaveNew; the eight-argument
        /// overload below uses a different procedure.
        /// </summary>
        public string InsertUpdateStaffLeave(int LeaveId, int EmployeeId, string LeaveFrom, string LeaveTo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LeaveId", SqlDbType.SmallInt, 0, LeaveId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@LeaveFrom", SqlDbType.VarChar, 11, LeaveFrom);
            AddParameter("@LeaveTo", SqlDbType.VarChar, 11, LeaveTo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateEmployeeLeaveNew");
            return ErrorMessage;
        }
        public string DeleteStaffLeave(int LeaveId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LeaveId", SqlDbType.SmallInt, 0, LeaveId);
            AddParameter("@IsDelete", SqlDbType.Bit, 0, true);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateEmployeeLeaveNew");
            return ErrorMessage;
        }
        /// <summary>
        /// Monthly leave data for all employees; an empty Preview is left off the command, while
        /// any other value, including null, is sent as one character.
        /// </summary>
        public DataSet GetEmployeeLeaves(int Month,int Year, string Preview)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            AddParameter("@Year", SqlDbType.Int, 0, Year);
            if (Preview != "")
            {
                AddParameter("@Preview", SqlDbType.VarChar, 1, Preview);
            }
            FillDataSet("uspGetEmployeeLeavesall");
            return dsEmp;
        }
        public DataSet GetEmployeeLeaves(int Month,int Year)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Month",SqlDbType.SmallInt,0,Month);
            AddParameter("@Year", SqlDbType.Int, 0, Year);
            FillDataSet("uspGetEmployeeLeavesByMonthYear");
            return dsEmp;
        }
        public DataSet getPayslipHeads()
        {
            CmdEmp = new SqlCommand();
            FillDataSet("uspGetPayslipHeads");
            return dsEmp;
        }
        public DataSet getPayslipHeadAmountByEmployee()
        {
            CmdEmp = new SqlCommand();
           FillDataSet("UspGetPayslipHeadAmount");
            return dsEmp;
        }
        public DataTable getEmployeesByDesignation(int DesigId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DesigId",SqlDbType.Int,0,DesigId);
            FillDataTable("uspGetEmployeesByDesig");
            return dtEmp;

        }
        /// <summary>
        /// Rebuilds a designation's salary structure: its salary heads and the salary rows of every
        /// employee holding that designation are deleted, then both tables are bulk-loaded, all in
        /// one transaction.
        /// </summary>
        public string InsertUpdateSalaryHeads(DataTable dtSalaryHeads, DataTable dtEmpSalaryHeads, int DesigId)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;
            // DesigId is an int, so concatenating it produces a plain number, for example "Where
            // DesignationId =5".
            CmdEmp.CommandText = "Delete From tblsalaryheads  Where DesignationId =" + DesigId;
            using (SqlConnection Con = ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    Con.Open();
                    tranEmp = Con.BeginTransaction();
                    CmdEmp.Connection = Con;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.ExecuteNonQuery();
                    // Employee salaries are selected through tblEmployees by designation, so only
                    // employees currently holding DesigId lose their rows.
                    CmdEmp.CommandText = "Delete From tblEmployeeSalary  Where EmployeeId In( Select EmployeeId From tblEmployees Where DesignationId=" + DesigId + ")";
                    CmdEmp.ExecuteNonQuery();
                    // Heads are inserted before employee salaries, and both copies enforce
                    // constraints inside the same transaction.
                    SqlBulkCopy bulkUpdate = new SqlBulkCopy(Con, SqlBulkCopyOptions.CheckConstraints, tranEmp);
                    bulkUpdate.BatchSize = 60;
                    bulkUpdate.BulkCopyTimeout = 30;
                    bulkUpdate.DestinationTableName = "tblsalaryheads";
                    bulkUpdate.WriteToServer(dtSalaryHeads);
                    SqlBulkCopy bulkSalary = new SqlBulkCopy(Con, SqlBulkCopyOptions.CheckConstraints, tranEmp);
                    bulkSalary.BatchSize = 60;
                    bulkSalary.BulkCopyTimeout = 30;
                    bulkSalary.DestinationTableName = "tblEmployeeSalary";
                    bulkSalary.WriteToServer(dtEmpSalaryHeads);
                    // Commit happens only after both deletes and both bulk copies succeed; a
                    // failure at any step rolls back all four.
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        public DataSet GetSalaryHeads(int DesignationId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            FillDataSet("uspGetSalaryHeads");
            return dsEmp;
        }
        public string DeleteSalaryHead(int SalaryHeadId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SalaryHeadId", SqlDbType.TinyInt, 0, SalaryHeadId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteSalaryHead");
            return ErrorMessage;
        }
        /// <summary>
        /// Adds or updates an entry in the salary-head master, with Mode chosen by the caller and
        /// the head name limited to 50 characters.
        /// </summary>
        public string InsertUpdateSalaryHeadsMaster(char Mode, int SalHeadId, string SalHeadName)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SalHeadId", SqlDbType.TinyInt, 0, SalHeadId);
            AddParameter("@SalHeadName", SqlDbType.VarChar, 50, SalHeadName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSalaryHeadsMaster");
            return ErrorMessage;
        }
        public DataTable GetSalaryHeadsMaster()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetSalaryHeadsMaster");
            return dtEmp;
        }
        public DataSet GetEmployeeSalaryHeads(int DesignationId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            FillDataSet("uspGetEmployeeSalaryHeads");
            return dsEmp;
        }
        /// <summary>
        /// Replaces salary rows for the listed employees: a delete and a bulk insert in one
        /// transaction, without constraint checking on the insert.
        /// </summary>
        public string SaveEmployeeSalaryHeads(string StrEmployeeIds, DataTable dtEmpSalaryHeads)
        {
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;
            // A "0" is appended before filtering, so "3,8," becomes "3,8,0" and an empty or null
            // list becomes "0", which keeps the IN list from being empty.
            CmdEmp.CommandText = "Delete From tblEmployeeSalary Where EmployeeId In(" + SafeIdList(StrEmployeeIds + "0") + ")";
            using (SqlConnection Con = ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    Con.Open();
                    tranEmp = Con.BeginTransaction();
                    CmdEmp.Connection = Con;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.ExecuteNonQuery();
                    // SqlBulkCopyOptions.Default skips constraint checks, unlike the
                    // CheckConstraints used in InsertUpdateSalaryHeads.
                    SqlBulkCopy bulkSalary = new SqlBulkCopy(Con, SqlBulkCopyOptions.Default, tranEmp);
                    bulkSalary.BatchSize = 60;
                    bulkSalary.BulkCopyTimeout = 30;
                    bulkSalary.DestinationTableName = "tblEmployeeSalary";
                    bulkSalary.WriteToServer(dtEmpSalaryHeads);
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Leave data for one employee and leave type in a given month, using the same procedure
        /// name as the DataTable overload but a different parameter set.
        /// </summary>
        public DataSet GetEmployeeLeaves(char LeaveType, int EmployeeId,int Month,int Year)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LeaveType", SqlDbType.Char, 1, LeaveType);
            AddParameter("@EmployeeId",SqlDbType.SmallInt,0,EmployeeId);
            AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            AddParameter("@Year", SqlDbType.Int, 0, Year);
            FillDataSet("uspGetEmployeeLeavesNew");
            return dsEmp;
        }
        /// <summary>
        /// Saves any leave kind in one call: full-day dates, a permission date with a time value,
        /// and a half-day marker are all sent together, and the procedure uses them according to
        /// LeaveType.
        /// </summary>
        public string InsertUpdateStaffLeave(int LeaveId, int EmployeeId, Char LeaveType, string LeaveFrom, string LeaveTo, string PermissionDate, int PermissionTime, string HalfDayOn)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LeaveId", SqlDbType.SmallInt, 0, LeaveId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@LeaveType", SqlDbType.Char, 1, LeaveType); 
            AddParameter("@LeaveFrom", SqlDbType.VarChar,11, LeaveFrom);
            AddParameter("@LeaveTo", SqlDbType.VarChar, 11, LeaveTo);
            AddParameter("@PermissionDate", SqlDbType.VarChar, 11, PermissionDate);
            AddParameter("@PermissionTime",SqlDbType.SmallInt,0, PermissionTime);
            // Size 0 leaves the parameter's size unset.
            AddParameter("@HalfDayOn", SqlDbType.VarChar, 0, HalfDayOn);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateEmployeeLeave");
            return ErrorMessage;
        }
        public string DeleteEmployeeLeave(int LeaveId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@LeaveId", SqlDbType.SmallInt, 0, LeaveId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteStaffLeave");
            return ErrorMessage;
        }
        /// <summary>
        /// Salary statement for a month; a department id of "" or "0" is left off the command.
        /// </summary>
        public DataSet getPaySlipDetails(string YearMonth, string DeptId)
        {
            CmdEmp = new SqlCommand();
            // DeptId is passed as a string into an Int parameter, so a non-numeric value fails
            // only when the command runs.
            if (DeptId!="" && DeptId!="0")
            {
                AddParameter("@DeptId", SqlDbType.Int, 0, DeptId);
            }
            AddParameter("@MonthYear", SqlDbType.VarChar, 10, YearMonth);
            FillDataSet("uspGetSalaryStatementDetails");
            return dsEmp;
        }
        /// <summary>
        /// Extends the two-argument statement with employee and employee-type filters, each omitted
        /// when it is left at its blank value.
        /// </summary>
        public DataSet getPaySlipDetails(string YearMonth, string DeptId,string EmpId,char EmployeeType)
        {
            CmdEmp = new SqlCommand();
            if (DeptId != string.Empty && DeptId != "0")
            {
                AddParameter("@DeptId", SqlDbType.Int, 0, DeptId);
            }
            // "", "0" and "-1" all leave the employee filter off, so the statement is not narrowed
            // to one employee.
            if (EmpId != string.Empty && EmpId !="0" && EmpId!="-1")
            {
                AddParameter("@EmpId", SqlDbType.Int, 0, EmpId);
            }
            AddParameter("@MonthYear", SqlDbType.VarChar, 10, YearMonth);
            // An EmployeeType of 'A' sends no @emptype parameter; any other letter is sent as the
            // filter.
            if (EmployeeType != 'A')
            {
                AddParameter("@emptype", SqlDbType.Char, 1, EmployeeType);
            }
            FillDataSet("uspGetSalaryStatementDetails");
            return dsEmp;
        }
    }
}
