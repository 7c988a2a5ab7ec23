/*
 * Library report and record-keeping calls for a partial data-access class, each wrapping one
 * stored procedure. Every method creates a new SqlCommand in CmdEmp, adds its parameters through
 * AddParameter, then passes the procedure name to FillDataTable, FillDataSet or
 * SqlCommandExecution and returns the dtEmp, dsEmp or ErrorMessage field that the call leaves
 * behind. Optional filters are left off the command when they hold a sentinel such as 0 or less,
 * '-', ' ' or an empty string, so the procedure runs without them. Output parameters are read back
 * from CmdEmp only after the fill call. SaveLibraryRequisition alone opens its own connection and
 * transaction.
 */
using System;
using System.Data;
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
        public DataTable ShowStudentAccessionHistory(string RollNo,out string StudentName, out string Branch, out string Semester)
        {
            // The three outs start as empty strings and keep that value whenever the procedure
            // returns NULL for the matching output parameter.
            StudentName = "";
            Branch = "";
            Semester = "";
            // A fresh command drops every parameter left from the previous call on this instance;
            // AddParameter adds to whatever CmdEmp holds, as the Parameters lookups below show.
            CmdEmp = new SqlCommand();
            AddParameter("@SearchValue", SqlDbType.VarChar, 15, RollNo);
            // 'S' is the @SearchBy value sent with a roll number; ShowStaffAccessionHistory sends
            // 'E' with an employee id to the same procedure.
            AddParameter("@SearchBy", SqlDbType.Char, 1, 'S');
            // Null placeholders with sizes 100, 15 and 50; these sizes bound how much text each
            // output can carry back.
            AddParameter("@StudentName", SqlDbType.VarChar, 100, null);
            AddParameter("@Branch", SqlDbType.VarChar, 15, null);
            AddParameter("@Semester", SqlDbType.VarChar, 50, null);
            // Direction must be set before FillDataTable runs the command, or the values written
            // by the procedure are not returned into these parameters.
            CmdEmp.Parameters["@StudentName"].Direction = ParameterDirection.Output;
            CmdEmp.Parameters["@Branch"].Direction = ParameterDirection.Output;
            CmdEmp.Parameters["@Semester"].Direction = ParameterDirection.Output;
            FillDataTable("uspGetAccessionNoHistory");
            // Read only after the fill, because output values arrive once the command has run.
            if (CmdEmp.Parameters["@StudentName"].Value != DBNull.Value)
            {
                StudentName = CmdEmp.Parameters["@StudentName"].Value.ToString();
            }
            if (CmdEmp.Parameters["@Branch"].Value != DBNull.Value)
            {
                Branch = CmdEmp.Parameters["@Branch"].Value.ToString();
            }
            if (CmdEmp.Parameters["@Semester"].Value != DBNull.Value)
            {
                Semester = CmdEmp.Parameters["@Semester"].Value.ToString();
            }
            return dtEmp;
        }

        public DataTable ShowStaffAccessionHistory(int EmployeeId,  out string EmployeeCode, out string EmployeeName, char EmployeeType)
        {
            // Both outs stay empty when the procedure returns NULL for them.
            EmployeeCode = "";
            EmployeeName = "";
            CmdEmp = new SqlCommand();
            // EmployeeId goes as SmallInt, so it must lie within -32768 to 32767.
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@SearchBy", SqlDbType.Char, 1, 'E');
            // No @Branch parameter here; the staff search reuses the @StudentName and @Semester
            // outputs for its two results.
            AddParameter("@StudentName", SqlDbType.VarChar, 100, null);
            AddParameter("@Semester", SqlDbType.VarChar, 50, null);
            AddParameter("@employeetype", SqlDbType.Char, 1, EmployeeType);
            CmdEmp.Parameters["@StudentName"].Direction = ParameterDirection.Output;
            CmdEmp.Parameters["@Semester"].Direction = ParameterDirection.Output;
            FillDataTable("uspGetAccessionNoHistory");
            if (CmdEmp.Parameters["@StudentName"].Value != DBNull.Value)
            {
                // @StudentName carries back the employee name and @Semester the employee code, so
                // outputs "A" and "B" give EmployeeName "A" and EmployeeCode "B".
                EmployeeName = CmdEmp.Parameters["@StudentName"].Value.ToString();
            }
            if (CmdEmp.Parameters["@Semester"].Value != DBNull.Value)
            {
                EmployeeCode = CmdEmp.Parameters["@Semester"].Value.ToString();
            }
            return dtEmp;
        }

        public DataTable ShowMissingAccessions()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetMissingAccnos");
            return dtEmp;
        }

        public DataTable ShowUnUsedBooks(int DepartmentId)
        {
            CmdEmp = new SqlCommand();
            // A DepartmentId of 0 or less leaves @DepartmentId off the command; a positive id goes
            // as TinyInt, so it must be at most 255.
            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            // 600 is passed as FillDataTable's second argument; only this method and
            // ShowReceivedBooks, with 200, pass one.
            FillDataTable("uspGetUnUsedBooks", 600);
            return dtEmp;
        }

        public DataTable ShowReferenceBooks(int DepartmentId, int CourseId)
        {
            CmdEmp = new SqlCommand();
            // Each filter is added on its own test: DepartmentId 3 with CourseId 0 sends only
            // @DepartmentId = 3.
            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            if (CourseId > 0)
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            FillDataTable("uspGetReferenceBooks");
            return dtEmp;
        }

        public DataSet GetLibraryGeneralReport()
        {
            CmdEmp = new SqlCommand();
            // Report type 'A' is read as a whole DataSet, while the overload below sends 'C' to
            // the same procedure and reads a single DataTable.
            AddParameter("@reporttype", SqlDbType.Char, 1, 'A');
            FillDataSet("uspGetGeneralLibraryReport");
            return dsEmp;
        }

        public DataTable GetLibraryGeneralReport(int CourseId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@reporttype", SqlDbType.Char, 1, 'C');
            if (CourseId > 0)
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            FillDataTable("uspGetGeneralLibraryReport");
            return dtEmp;
        }

        public DataTable ShowMissiongDepartmentAccNos(char MissingType,int DepartmentId)
        {
            CmdEmp = new SqlCommand();
            // @missingtype is always sent; the department filter only when the id is positive.
            AddParameter("@missingtype", SqlDbType.Char, 1, MissingType);
            if (DepartmentId > 0)
                AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            FillDataTable("uspgetmissingdepartmentaccnos");
            return dtEmp;
        }

        public DataTable ShowBooksByStatus(char BookStatus)
        {
            CmdEmp = new SqlCommand();
            // Shares uspGetReferenceBooks with ShowReferenceBooks but sends only @BookStatus,
            // never the department or course filters.
            AddParameter("@BookStatus", SqlDbType.Char, 1, BookStatus);
            FillDataTable("uspGetReferenceBooks");
            return dtEmp;
        }

        public DataTable ShowLibraryAccessories(string Accessory,int CourseId,int DepartmentId)
        {
            CmdEmp = new SqlCommand();
            // AccType is VarChar(2); the course and department ids go as SmallInt here, not
            // TinyInt as in the other report methods, and the department is named @deptid.
            AddParameter("@AccType", SqlDbType.VarChar, 2, Accessory);
            if (CourseId > 0)
                AddParameter("@courseid", SqlDbType.SmallInt, 0, CourseId);
            if (DepartmentId > 0)
                AddParameter("@deptid", SqlDbType.SmallInt, 0, DepartmentId);
            FillDataTable("uspGetLibraryAccessories");
            return dtEmp;
        }

        public DataTable ShowMasterReport(char ReportFor)
        {
            CmdEmp = new SqlCommand();
            // ReportFor comes from the caller; ShowMasterTitles and ShowAccNosByTitle call the
            // same procedure with 'T'.
            AddParameter("@ReportFor", SqlDbType.Char, 1, ReportFor);
            FillDataTable("uspGetLibraryMasterReport");
            return dtEmp;
        }

        public DataTable ShowMasterTitles(int DepartmentId)
        {
            CmdEmp = new SqlCommand();
            // 'T' with an optional @DepartmentId; ShowAccNosByTitle sends the same 'T' with
            // @titleid instead.
            AddParameter("@ReportFor", SqlDbType.Char, 1, 'T');
            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            FillDataTable("uspGetLibraryMasterReport");
            return dtEmp;
        }

        public DataTable ShowAccNosByTitle(int TitleId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@ReportFor", SqlDbType.Char, 1, 'T');
            // TitleId is always sent, 0 included.
            AddParameter("@titleid", SqlDbType.Int, 0, TitleId);
            FillDataTable("uspGetLibraryMasterReport");
            return dtEmp;
        }

        public DataTable ShowReceivedBooks(int DepartmentId, string FromDate, string ToDate)
        {
            CmdEmp = new SqlCommand();
            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            // Dates go as VarChar(11) text, so the procedure receives the strings exactly as the
            // caller formatted them.
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataTable("uspShowReceivedBooks",200);
            return dtEmp;
        }

        public DataTable ShowBookBankStudents(int CourseId,int BranchId,int SemesterId,int Batch)
        {
            CmdEmp = new SqlCommand();
            // CourseId is always sent, even when it is 0.
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            // Unlike the other ids, SemesterId 0 is still sent; only a negative value leaves
            // @SemesterId off, so -1 omits it and 0 sends 0.
            if (SemesterId >= 0)
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            // Batch goes as SmallInt and only when positive.
            if (Batch > 0)
                AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            FillDataTable("uspGetBookBankStudents");
            return dtEmp;
        }

        public DataSet ShowLibraryNonUsers()
        {
            CmdEmp = new SqlCommand();
            FillDataSet("uspGetLibraryNonusers");
            return dsEmp;
        }

        public DataSet JournalSearch(string EntryType,char Coverage,char JournalType)
        {
            CmdEmp = new SqlCommand();
            // '-' (or "-" for EntryType) marks a filter as unused; any other value, a blank
            // included, is sent.
            if (EntryType != "-")
                AddParameter("@EntryType", SqlDbType.Char, 2, EntryType);
            if (Coverage != '-')
                AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);
            if (JournalType != '-')
                AddParameter("@Type", SqlDbType.Char, 1, JournalType);
            FillDataSet("uspJournalSearch");
            return dsEmp;
        }

        public DataSet GetLibraryDayTransactions(string TransDate)
        {
            CmdEmp = new SqlCommand();
            // TransDate is sent as VarChar(10) text, one character shorter than the other date
            // parameters here.
            AddParameter("@TransDate", SqlDbType.VarChar, 10, TransDate);
            FillDataSet("uspGetLibraryDayTransactions");
            return dsEmp;
        }

        public DataSet GetLibraryBestUser(char ReportType)
        {
            CmdEmp = new SqlCommand();
            // The caller's ReportType is sent under the name @UserType.
            AddParameter("@UserType", SqlDbType.Char, 1, ReportType);
            FillDataSet("uspGetLibraryBestUser");
            return dsEmp;
        }

        public DataTable ShowYearwiseData(int FromYear,int ToYear,string ReportType)
        {
            CmdEmp = new SqlCommand();
            // All three are always sent, so a year of 0 reaches the procedure as 0; the bar-chart
            // variant below omits non-positive years instead.
            AddParameter("@Fromyear", SqlDbType.SmallInt, 0, FromYear);
            AddParameter("@ToYear", SqlDbType.SmallInt, 0, ToYear);
            AddParameter("@ReportType", SqlDbType.Char, 2, ReportType);
            FillDataTable("uspGetLibraryPurchases");
            return dtEmp;
        }

        public DataTable ShowDepartmentwisewiseData()
        {
            CmdEmp = new SqlCommand();
            // Fixed report type "DW" on the same procedure as ShowYearwiseData, with no year
            // range.
            AddParameter("@ReportType", SqlDbType.Char, 2, "DW");
            FillDataTable("uspGetLibraryPurchases");
            return dtEmp;
        }

        /// Bar chart 
        /// bar chart bind 
        public DataTable ShowYearwiseData_BarChart(int FromYear, int ToYear, string ReportType)
        {
            CmdEmp = new SqlCommand();
            // A year of 0 or less leaves that bound off, so FromYear 2000 with ToYear 0 sends only
            // @Fromyear.
            if(FromYear>0)
                AddParameter("@Fromyear", SqlDbType.SmallInt, 0, FromYear);
            if (ToYear > 0)
                AddParameter("@ToYear", SqlDbType.SmallInt, 0, ToYear);
            AddParameter("@ReportType", SqlDbType.Char, 2, ReportType);
            FillDataTable("uspGetLibraryPurchases_Barchart");
            return dtEmp;
        }

        public DataTable ShowDepartmentwisewiseData_BarChart()
        {
            CmdEmp = new SqlCommand();
            // Same "DW" call as ShowDepartmentwisewiseData, against the bar-chart procedure.
            AddParameter("@ReportType", SqlDbType.Char, 2, "DW");
            FillDataTable("uspGetLibraryPurchases_Barchart");
            return dtEmp;
        }
      

        public DataTable GetNewArrivalBooks(string FromDate,string ToDate)
        {
            CmdEmp = new SqlCommand();
            // Unlike the VarChar dates elsewhere, these strings are typed SmallDateTime, so
            // ADO.NET converts them on the client when the command runs and each must parse as a
            // date.
            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            FillDataTable("uspGetLibraryNewArivals");
            return dtEmp;
        }

        public DataTable GetMissingJournals(int SearchYear)
        {
            CmdEmp = new SqlCommand();
            // SearchYear goes as SmallInt and is always sent.
            AddParameter("@searchyear", SqlDbType.SmallInt, 0, SearchYear);
            FillDataTable("uspgetmissingjournals");
            return dtEmp;
        }

        public DataTable GetLibraryBudget(string FromDate,string ToDate)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataTable("uspGetLibBudgets");
            return dtEmp;
        }

        public string SaveLibraryBudget(int SerialNo,float BudgetAmount,string DOB,int DeptId,char DeptType,char Coverage,string Remarks)
        {
            CmdEmp = new SqlCommand();
            // SerialNo 0 sends mode 'I' without @SerialNo; any other value, negative included,
            // sends 'U' with @SerialNo. SaveLibraryExpense tests SerialNo > 0 instead, so -1 gives
            // 'U' here but 'I' there.
            if (SerialNo == 0)
                AddParameter("@Mode", SqlDbType.Char, 1, 'I');
            else
            {
                AddParameter("@Mode", SqlDbType.Char, 1, 'U');
                AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            }
            // A float fits a Real parameter without loss, since both are single precision.
            AddParameter("@BAmount", SqlDbType.Real, 0, BudgetAmount);
            AddParameter("@DOB", SqlDbType.VarChar, 11, DOB);
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            // A space marks DeptType or Coverage as unset here, whereas GetLibBudgetAndExpenses
            // uses '-' for the same two codes.
            if (DeptType != ' ')
                AddParameter("@DeptType", SqlDbType.Char, 1, DeptType);
            if (Coverage != ' ')
                AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);
            AddParameter("@Remarks", SqlDbType.VarChar, 100, Remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveLibBudgetTransactions");
            // Returns whatever ErrorMessage holds after SqlCommandExecution; this method does not
            // clear it itself.
            return ErrorMessage;
        }

        public string DeleteLibraryBudget(int SerialNo)
        {
            CmdEmp = new SqlCommand();
            // Mode 'D' with only @SerialNo, on the same procedure SaveLibraryBudget uses.
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveLibBudgetTransactions");
            return ErrorMessage;
        }

        public DataTable GetLibraryExpenses(string FromDate,string ToDate)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataTable("uspGetLibraryExpenses");
            return dtEmp;
        }

        public string SaveLibraryExpense(int SerialNo, float ExpenseAmount, string DOE, string Remarks, int DeptId, char DeptType, char Coverage)
        {
            CmdEmp = new SqlCommand();
            // Only a positive SerialNo is sent with mode 'U'; 0 or negative sends 'I' and no
            // @SerialNo.
            if (SerialNo > 0)
            {
                AddParameter("@Mode", SqlDbType.Char, 1, 'U');
                AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            }
            else
                AddParameter("@Mode", SqlDbType.Char, 1, 'I');
            AddParameter("@ExpAmount", SqlDbType.Real, 0, ExpenseAmount);
            AddParameter("@DOE", SqlDbType.VarChar, 11, DOE);
            AddParameter("@Remarks", SqlDbType.VarChar, 100, Remarks);
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            if (DeptType != ' ')
                AddParameter("@DeptType", SqlDbType.Char, 1, DeptType);
            if (Coverage != ' ')
                AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);
            // The caller gets ErrorMessage as SqlCommandExecution leaves it, as in
            // SaveLibraryBudget.
            SqlCommandExecution(CommandType.StoredProcedure, "uspLibraryExpenditure");
            return ErrorMessage;
        }

        public string DeleteLibraryExpense(int SerialNo)
        {
            CmdEmp = new SqlCommand();
            // Mode 'D' with only @SerialNo, on the procedure SaveLibraryExpense uses.
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspLibraryExpenditure");
            return ErrorMessage;
        }

        public DataSet GetLibBudgetAndExpenses(string FromDate,string ToDate,out double OpeningBalance,int DeptId,char DeptType,char Coverage)
        {
            // OpeningBalance stays 0 when the procedure leaves its output NULL.
            OpeningBalance = 0;
            CmdEmp = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate",SqlDbType.VarChar,11,ToDate);
            // Added with a null value and switched to Output below, before FillDataSet runs the
            // command.
            AddParameter("@OpeningBalance", SqlDbType.Real, 0, null);
            if (DeptId > 0)
                AddParameter("@DeptId", SqlDbType.TinyInt, 0, DeptId);
            // '-' means no filter for these two codes, while the save methods use ' ' instead.
            if (DeptType != '-')
                AddParameter("@DeptType", SqlDbType.Char, 1, DeptType);
            if (Coverage != '-')
                AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);

            CmdEmp.Parameters["@OpeningBalance"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetLibraryBudgetAndExpense");
            if (CmdEmp.Parameters["@OpeningBalance"].Value != DBNull.Value)
                OpeningBalance = Convert.ToDouble(CmdEmp.Parameters["@OpeningBalance"].Value);
            return dsEmp;
        }       

        public string GetMaxVolumeNo()
        {
            // "0" is returned when dtEmp is null after the fill.
            string str = "0";
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetMaxVolumeNo");
            // Otherwise the first column of the first row is returned as text, whatever its column
            // type.
            if (dtEmp != null)
                str = dtEmp.Rows[0][0].ToString();
            return str;
        }

        public string SaveBackVolume(char Mode, int SerialNo, string VolumeNo, int TitleId,
                                     int SubjectId, string AccNo, string JournalPeriod,
                                     string JournalPeriod1, int FromIsseuNo, int ToIssueNo,
                                     char Coverage, char VolumeType)
        {
            CmdEmp = new SqlCommand();
            // Mode comes from the caller; DeleteBackVolume sends 'D' to the same procedure.
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@VolumeNo", SqlDbType.VarChar, 10, VolumeNo);
            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);
            if (SubjectId > 0)
                AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@AccNo", SqlDbType.VarChar, 10, AccNo);
            // An empty period string leaves that parameter off; a null one is not equal to "" and
            // is still passed to AddParameter.
            if (JournalPeriod != "")
                AddParameter("@JPeriod", SqlDbType.VarChar, 11, JournalPeriod);
            if (JournalPeriod1 != "")
                AddParameter("@JPeriod1", SqlDbType.VarChar, 11, JournalPeriod1);
            // Issue numbers are always sent as SmallInt, 0 included.
            AddParameter("@FromIssue", SqlDbType.SmallInt, 0, FromIsseuNo);
            AddParameter("@ToIssue", SqlDbType.SmallInt, 0, ToIssueNo);
            AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);
            AddParameter("@VolType", SqlDbType.Char, 1, VolumeType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveBackVolume");
            return ErrorMessage;
        }

        public string DeleteBackVolume(int SerialNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveBackVolume");
            return ErrorMessage;
        }

        public DataTable GetBackVolumes()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetBackVolumes");
            return dtEmp;
        }

        public DataTable GetBackVolumes(string SearchInMonth)
        {
            CmdEmp = new SqlCommand();
            // The month string is sent as @SearchPeriod; the parameterless overload calls the same
            // procedure with no parameters.
            AddParameter("@SearchPeriod", SqlDbType.VarChar, 11, SearchInMonth);
            FillDataTable("uspGetBackVolumes");
            return dtEmp;
        }

        public string SaveLibraryEquipment(int EquipmentId, string EquipmentDescription, string EquipSpec, string Supplier, string SupplierNo, string DeptInvoiceNo, bool InUse, string Remarks, string InstallDate)
        {
            CmdEmp = new SqlCommand();
            // A positive EquipmentId is sent as @EquipId and 0 or less omits it; no mode flag is
            // sent, so the presence of @EquipId is the only difference between those calls.
            if (EquipmentId > 0)
                AddParameter("@EquipId", SqlDbType.SmallInt, 0, EquipmentId);
            AddParameter("@EquipDesc", SqlDbType.VarChar, 100, EquipmentDescription);
            AddParameter("@EquipSpec", SqlDbType.VarChar, 50, EquipSpec);
            AddParameter("@Supplier", SqlDbType.VarChar, 50, Supplier);
            AddParameter("@SupplierNo", SqlDbType.VarChar, 20, SupplierNo);
            AddParameter("@DeptInvNo", SqlDbType.VarChar, 20, DeptInvoiceNo);
            AddParameter("@InUse", SqlDbType.Bit, 0, InUse);
            // An empty InstallDate omits the parameter.
            if (InstallDate != "")
                AddParameter("@InstallDate", SqlDbType.VarChar, 11, InstallDate);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveLibraryEquipment");
            return ErrorMessage;
        }

        public DataTable GetLibraryEquipments()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetLibraryEquipment");
            return dtEmp;
        }

        public string DeleteLibraryEquipment(int EquipmentId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EquipId", SqlDbType.SmallInt, 0, EquipmentId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteLibraryEquipment");
            return ErrorMessage;
        }

        public DataTable OPACSearch(char SearchBy, string SearchWord)
        {
            CmdEmp = new SqlCommand();
            // The three OPACSearch overloads share uspOPACSearch and differ in what they send:
            // this one @SearchBy and @SWord, the next @TitleId with optional @accno, the last adds
            // @SlNo and reads a DataSet.
            AddParameter("@SearchBy", SqlDbType.Char, 1, SearchBy);
            AddParameter("@SWord", SqlDbType.VarChar, 50, SearchWord);
            FillDataTable("uspOPACSearch");
            return dtEmp;
        }

        public DataTable OPACSearch(int TitleId, string AccNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);
            // An empty AccNo leaves @accno off, so only the title id is sent.
            if (AccNo != string.Empty)
                AddParameter("@accno",SqlDbType.VarChar,10,AccNo);
            FillDataTable("uspOPACSearch");
            return dtEmp;
        }

        public DataSet OPACSearch(int SlNo,int TitleId, string AccNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.Int, 0, SlNo);
            AddParameter("@TitleId", SqlDbType.SmallInt, 0, TitleId);
            if (AccNo != string.Empty)
                AddParameter("@accno", SqlDbType.VarChar, 10, AccNo);
            FillDataSet("uspOPACSearch");
            return dsEmp;
        }

        public DataTable OPACSearchForJournal(string SearchBy, string SearchWord,char Coverage)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SearchBy", SqlDbType.Char, 2, SearchBy);
            AddParameter("@SearchWord", SqlDbType.VarChar, 50, SearchWord);
            // '-' leaves the coverage filter off.
            if (Coverage != '-')
                AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);
            FillDataTable("uspJournalOPACSearch");
            return dtEmp;
        }

        public DataTable OPACSearchJournalDetails(int JournalId, string EntryType, char Coverage)
        {
            CmdEmp = new SqlCommand();
            // EntryType is sent under @SearchBy, the name OPACSearchForJournal uses for its search
            // field, alongside @JournalId.
            AddParameter("@SearchBy", SqlDbType.Char, 2, EntryType);
            if (Coverage != '-')
                AddParameter("@Coverage", SqlDbType.Char, 1, Coverage);
            AddParameter("@JournalId", SqlDbType.SmallInt, 0, JournalId);
            FillDataTable("uspJournalOPACSearch");
            return dtEmp;
        }

        public DataTable ProjectSearch(string SearchWord)
        {
            CmdEmp = new SqlCommand();
            // SearchWord is VarChar(20); GetProjectDetails calls the same procedure with
            // @ProjectId instead.
            AddParameter("@SearchWord", SqlDbType.VarChar, 20, SearchWord);
            FillDataTable("uspProjectSearch");
            return dtEmp;
        }

        public DataTable GetProjectDetails(int ProjectId)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@ProjectId", SqlDbType.Int, 0, ProjectId);
            FillDataTable("uspProjectSearch");
            return dtEmp;
        }

        public string SaveLibraryRequisition(int SerialNo, int DepartmentId, int EmployeeId, DataTable dtReqDetails)
        {            
            // The caller's table is renamed and attached to a new DataSet, so GetXml emits a ReqDs
            // root with one ReqTable element per row. DataSet.Tables.Add throws if dtReqDetails
            // already belongs to another DataSet, so the caller must pass a table that is not in
            // one.
            dtReqDetails.TableName = "ReqTable";
            DataSet ds = new DataSet();
            ds.Tables.Add(dtReqDetails);
            ds.DataSetName = "ReqDs";
            // Cleared first so a successful save returns an empty string rather than a message
            // left from an earlier call.
            ErrorMessage = "";
            CmdEmp = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            // The whole requisition goes as one XML string. A size of -1 leaves the size to the
            // value, so large detail tables are not cut short.
            AddParameter("@StrDetailsData", SqlDbType.VarChar, -1, ds.GetXml());
            // The command runs here directly, inside a transaction on a connection opened in the
            // using block, rather than through SqlCommandExecution.
            CmdEmp.CommandType = CommandType.StoredProcedure;
            CmdEmp.CommandText = "uspSaveLibrayrRequisition";            
            // The using block disposes the connection on every exit path, including after the
            // catch.
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    // Both Connection and Transaction must be set on the command before
                    // ExecuteNonQuery; SqlClient rejects a command on a connection with a pending
                    // transaction when Transaction is unset.
                    tranEmp = ConEmp.BeginTransaction(); 
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;
                    CmdEmp.ExecuteNonQuery();
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    // Rollback is tried only while the transaction is still tied to a connection;
                    // after a commit or rollback its Connection is null.
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                    // The exception is not rethrown; its message is returned, so callers must test
                    // for a non-empty string.
                    ErrorMessage = ex.Message;
                }
            }            
            return ErrorMessage;
        }

        public DataTable ShowLibraryRequisitions(int DepartmentId)
        {
            CmdEmp = new SqlCommand();
            // DepartmentId is always sent here, 0 included; the parameterless overload sends
            // nothing.
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            FillDataTable("uspGetLibraryRequisitions");
            return dtEmp;

        }

        public DataTable ShowLibraryRequisitions()
        {
            CmdEmp = new SqlCommand();            
            FillDataTable("uspGetLibraryRequisitions");
            return dtEmp;

        }

        public DataSet ShowLibraryRequisitionDetails(int SerialNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            FillDataSet("uspGetLibraryRequisitionDetails");
            return dsEmp;
        }

        public DataSet ShowLibraryRequisitionDetails(int SerialNo,bool IsForPO)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            // Same procedure as the one-argument overload, plus the @IsForPO bit.
            AddParameter("@IsForPO", SqlDbType.Bit, 0, IsForPO);
            FillDataSet("uspGetLibraryRequisitionDetails");
            return dsEmp;
        }

        public string DeleteLibraryRequisition(int SerialNo)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            // Mode goes as the string "D" rather than a char, with only @SerialNo; this delete
            // runs through SqlCommandExecution without the transaction SaveLibraryRequisition
            // opens.
            AddParameter("@Mode", SqlDbType.Char, 1, "D");
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveLibrayrRequisition");            
            return ErrorMessage;
        }
        
    }
}
