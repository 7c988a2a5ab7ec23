/*
 * Data access for fee receipts, fee types, fines, due dates, designations, departments, seats and
 * courses. Most methods build a new SqlCommand in the shared CmdCAP field, add parameters, and
 * pass it to a shared helper (SqlCommandExecution, SetToDataTable or FillDataSet); the result is
 * then read back from the ErrorMessage, dt or DsCAP fields. Because the command and results live
 * in instance fields, two interleaved calls on one instance would overwrite each other. The
 * import, fine-replacement and fee-application methods open their own connection and transaction
 * instead. They run deletes, bulk copies and stored procedures in a fixed order, roll back on any
 * exception, and return the exception text in ErrorMessage, or an empty string once committed.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web.UI.WebControls;
namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// Runs uspImportFeeReceipts once per DtMaster row. Each call carries that row's detail
        /// rows, taken from DtDetails where RefNo equals the master's SerialNo, serialized as XML.
        /// All calls share one transaction, so a failure on any receipt undoes every receipt
        /// already sent. On success it returns an empty string; otherwise it returns the failing
        /// receipt label followed by the exception text.
        /// </summary>
        public string ImportFeeReceipts(DataTable DtMaster, DataTable DtDetails, Int32 UserId)
        {
            ErrorMessage = String.Empty;
            CmdCAP = new SqlCommand();
            //Master Parameters
            AddParameter("@ROLLNO", SqlDbType.VarChar, 15, "");
            AddParameter("@DOP", SqlDbType.VarChar, 11, "");
            AddParameter("@PayMethod", SqlDbType.Char, 2, "");
            AddParameter("@DDNo", SqlDbType.VarChar, 20, "");
            AddParameter("@Branch", SqlDbType.VarChar, 50, "");
            AddParameter("@DDDate", SqlDbType.VarChar, 11, "");
            AddParameter("@BankName", SqlDbType.VarChar, 100, "");
            AddParameter("@XMLData", SqlDbType.Text, 0, "");
            AddParameter("@ReceiptNo", SqlDbType.VarChar, 20, "");
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            CmdCAP.CommandText = "uspImportFeeReceipts";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            // The using block disposes the shared ConCAP connection at the end of the import,
            // after any commit or rollback.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    //creating table
                    DataTable tblImport = new DataTable();
                    tblImport.Columns.Add("RefNo", typeof(Int32));
                    tblImport.Columns.Add("FeeTypeId", typeof(Int16));
                    tblImport.Columns.Add("RevenueId", typeof(Int16));
                    tblImport.Columns.Add("PayingAmount", typeof(Double));
                    tblImport.Columns.Add("FineAmount", typeof(Double));
                    tblImport.Columns.Add("YearId", typeof(Int16));
                    // In GetXml output, the DataSet name becomes the root element and the table
                    // name becomes the element for each row, giving DsFees containing TblFees
                    // elements.
                    tblImport.TableName = "TblFees";
                    DataSet DsImport = new DataSet();
                    DsImport.DataSetName = "DsFees";
                    DsImport.Tables.Add(tblImport);
                    foreach (DataRow drow in DtMaster.Rows)
                    {
                        // Set before the row runs, so that if it fails the catch appends the
                        // exception text to this receipt's label, for example "Error in
                        // Receipt.No:105" followed by the message.
                        ErrorMessage = "Error in Receipt.No:" + drow["ReceiptNo"].ToString();
                        CmdCAP.Parameters["@RollNo"].Value = drow["RollNo"];
                        CmdCAP.Parameters["@DOP"].Value = drow["ReceiptDate"];
                        CmdCAP.Parameters["@PayMethod"].Value = drow["PayMode"];
                        CmdCAP.Parameters["@DDNo"].Value = drow["DDNo"];
                        CmdCAP.Parameters["@DDDate"].Value = drow["DDDate"];
                        CmdCAP.Parameters["@Branch"].Value = drow["Branch"];
                        CmdCAP.Parameters["@BankName"].Value = drow["Bank"];
                        CmdCAP.Parameters["@ReceiptNo"].Value = drow["ReceiptNo"];
                        // The filter is built from the master's SerialNo, so a SerialNo of 7
                        // selects details with "RefNo=7". An empty SerialNo leaves "RefNo=", which
                        // Select rejects with an exception, rolling back the whole import.
                        DataRow[] drRows = DtDetails.Select("RefNo=" + drow["SerialNo"]);
                        // The import table is reused across receipts, so clearing it keeps one
                        // receipt's details out of the next receipt's XML.
                        DsImport.Tables[0].Rows.Clear();
                        foreach (DataRow dr in drRows)
                        {
                            DsImport.Tables[0].ImportRow(dr);
                        }
                        // A receipt with no matching details is still sent, with XML that holds no
                        // detail rows.
                        string XMLData = DsImport.GetXml();
                        CmdCAP.Parameters["@XMLData"].Value = XMLData;
                        CmdCAP.ExecuteNonQuery();
                    }
                    // Commit happens only after every master row has executed. ErrorMessage is
                    // then reset because the last iteration left it holding that receipt's label.
                    tranCAP.Commit();
                    ErrorMessage = String.Empty;
                }
                catch (Exception ex)
                {
                    // If Open or BeginTransaction throws, tranCAP may still hold an earlier,
                    // completed transaction whose Connection is null; this check skips the
                    // rollback in that case.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    // Appended rather than assigned, so the receipt label written in the loop
                    // stays in front of the exception text.
                    ErrorMessage += ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// A CourseId or Batch of zero or below leaves that parameter off the command entirely,
        /// rather than sending the value.
        /// </summary>
        public DataSet GetDuesListByYear(Int32 CourseId, Int32 Batch)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            if (Batch > 0)
                AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            FillDataSet("uspgetduesbyyear", 300);
            return DsCAP;
        }
        /// <summary>
        /// Mode is passed through to the same procedure that DeleteDesignation calls with 'D'. A
        /// hierarchy of 0 and a spancontrol of '0' mean "not given": those parameters are omitted
        /// rather than sent.
        /// </summary>
        public string InsertUpdateDesignation(char Mode, Int32 DesigId, string Designation,
            char DesigType, int hierarchy, char spancontrol)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@DesigId", SqlDbType.TinyInt, 0, DesigId);
            AddParameter("@Designation", SqlDbType.VarChar, 50, Designation);
            AddParameter("@DesigType", SqlDbType.Char, 1, DesigType);
            if (hierarchy != 0)
                AddParameter("@Hierarchy", SqlDbType.TinyInt, 0, hierarchy);
            if (!spancontrol.Equals('0'))
            {
                AddParameter("@spancontrol", SqlDbType.Char,1, spancontrol);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDesignation");
            return ErrorMessage;
        }
        /// <summary>
        /// Overload chosen by an integer argument; it looks up by id, while the Char overload below
        /// looks up by designation type.
        /// </summary>
        public DataTable GetDesignations(Int32 DesigId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DesigId", SqlDbType.TinyInt, 0, DesigId);
            CmdCAP.CommandText = "uspGetDesignations";
            SetToDataTable();
            return dt;
        }
        public DataTable GetDesignations(Char DesigType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DesigType", SqlDbType.Char, 1, DesigType);
            CmdCAP.CommandText = "uspGetDesignationsByType";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Reuses the insert/update procedure with Mode 'D'; only the id is sent, so the name and
        /// type parameters are absent.
        /// </summary>
        public string DeleteDesignation(Int32 DesigId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@DesigId", SqlDbType.TinyInt, 0, DesigId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDesignation");
            return ErrorMessage;
        }
        /// <summary>
        /// Binds the drop-down straight from a data reader, then puts a "-Select Department-" item
        /// with value "-1" at index 0. The placeholder is inserted after DataBind because binding
        /// replaces the list's items, and it is only added when binding succeeds.
        /// </summary>
        public string FillDepartments(DropDownList ddlDepartment)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetDepartmentDetails";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.Connection = ConCAP;
            try
            {
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    ConCAP.Open();
                    CmdCAP.Connection = ConCAP;
                    // Sends a database null for the id, whereas GetDepartments sends a specific id
                    // to the same procedure.
                    AddParameter("@DepartmentId", SqlDbType.Int, 10, DBNull.Value);
                    // The reader is consumed by DataBind and closed before the using block
                    // disposes the connection it reads from.
                    DrCAP = CmdCAP.ExecuteReader();
                    ddlDepartment.DataTextField = "DepartmentName";
                    ddlDepartment.DataValueField = "DepartmentID";
                    ddlDepartment.DataSource = DrCAP;
                    ddlDepartment.DataBind();
                    DrCAP.Close();
                }
                ddlDepartment.Items.Insert(0, new ListItem("-Select Department-", "-1"));
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Same procedure as FillDepartments, but with a concrete id and the result returned as a
        /// table instead of bound to a control.
        /// </summary>
        public DataTable GetDepartments(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetDepartmentDetails";
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            SetToDataTable();
            return dt;
        }
        public DataTable GetDepartmentsByCourse(int CourseId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetDepartmentsByCourse";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Mode selects the action inside uspInsertUpdateDepartment; DeleteDepartment calls the
        /// same procedure with 'D'.
        /// </summary>
        public string InsertUpdateDepartment(char Mode, int DeptId, string DeptCode, string DeptName, int HeadOfDesignation, int HeadOfEmployee)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DeptId);
            AddParameter("@DepartmentCode", SqlDbType.VarChar, 20, DeptCode);
            AddParameter("@DepartmentName", SqlDbType.VarChar, 100, DeptName);
            AddParameter("@headofdesignation", SqlDbType.TinyInt, 0, HeadOfDesignation);
            AddParameter("@headofemployee", SqlDbType.SmallInt, 0, HeadOfEmployee);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDepartment");
            return ErrorMessage;
        }
        /// <summary>
        /// Sends only Mode 'D' and the id to the shared insert/update procedure.
        /// </summary>
        public string DeleteDepartment(Int32 DeptId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DeptId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDepartment");
            return ErrorMessage;
        }
        /// <summary>
        /// Mode is passed through to uspInsertUpdateSeats, which DeleteSeatDetails also calls with
        /// 'D' and only SNo.
        /// </summary>
        public string InsertUpdateSeatDetails(Char Mode, Int32 SNo, Int32 CourseId, Int32 BranchId, Int32 ConvenerSeats,
            Int32 ManagementSeats, Char AdmissionType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SNo", SqlDbType.Int, 0, SNo);
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.Int, 0, BranchId);
            AddParameter("@ConvenerSeats", SqlDbType.Int, 0, ConvenerSeats);
            AddParameter("@ManagementSeats", SqlDbType.Int, 0, ManagementSeats);
            AddParameter("@AdmissionType", SqlDbType.Char, 1, AdmissionType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSeats");
            return ErrorMessage;
        }
        public DataTable GetSeatDetails(int CourseId, int BranchId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            CmdCAP.CommandText = "uspGetSeatDetails";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Returns the periods for a course from the shared dt field filled by SetToDataTable.
        /// </summary>
        public DataTable getPeriodsDetails(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspGetPeriodsByCourseId");
            SetToDataTable();
            return dt;
        }
        public string DeleteSeatDetails(Int32 SNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SNo", SqlDbType.Int, 0, SNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateSeats");
            return ErrorMessage;
        }
        /// <summary>
        /// The query aliases SeatTypeId as SeatTypeValue, so the returned table's columns are
        /// SeatTypeValue and SeatType. It runs through the text-command form of SetToDataTable.
        /// </summary>
        public DataTable ShowSeatTypes()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "Select SeatTypeId SeatTypeValue,SeatType From tblSeatTypes";
            SetToDataTable(CommandType.Text);
            return dt;
        }
        /// <summary>
        /// All course names travel in one string parameter of up to 200 characters.
        /// </summary>
        public string InsertCourses(string CourseNames)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseNames", SqlDbType.VarChar, 200, CourseNames);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertCourses");
            return ErrorMessage;
        }
        /// <summary>
        /// The ids to delete travel in one string parameter of up to 50 characters.
        /// </summary>
        public string DeleteCourses(string CourseIds)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseIds", SqlDbType.VarChar, 50, CourseIds);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteCourses");
            return ErrorMessage;
        }
        /// <summary>
        /// A YearId of -1 is turned into 0 before it is sent; every other argument is passed
        /// through unchanged.
        /// </summary>
        public string InsertUpdateFeeTypes(char Mode, Int32 FeetypeId, int CourseId, int Amount, int FinePerDay, int YearId,
            int SeatTypeId, char PaybleBy, int RevenueId, char AdmissionType, int Batch, int ramount)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@FeeTypeId", SqlDbType.Int, 0, FeetypeId);
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            AddParameter("@Amount", SqlDbType.Int, 0, Amount);
            AddParameter("@FinePerDay", SqlDbType.TinyInt, 0, FinePerDay);
            if (YearId == -1)
                YearId = 0;
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            AddParameter("@SeatTypeId", SqlDbType.TinyInt, 0, SeatTypeId);
            AddParameter("@PaybleBy", SqlDbType.Char, 1, PaybleBy);
            AddParameter("@RevenueId", SqlDbType.TinyInt, 0, RevenueId);
            AddParameter("@AdmissionType", SqlDbType.Char, 1, AdmissionType);
            AddParameter("@Batch", SqlDbType.Int, 0, Batch);
            AddParameter("@RAmount", SqlDbType.Int, 0, ramount);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateFeeTypes");
            return ErrorMessage;
        }
        public string DeleteFeeType(int FeeTypeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@FeeTypeId", SqlDbType.Int, 0, FeeTypeId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateFeeTypes");

            return ErrorMessage;
        }
        /// <summary>
        /// The course parameter is sent only for a positive id or exactly -1. For example, 5 and -1
        /// are sent, while 0 and -2 omit the parameter.
        /// </summary>
        public DataTable GetFeeTypes(int CourseId)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0 || CourseId == -1)
                AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            CmdCAP.CommandText = "uspGetFeeTypes";
            SetToDataTable();
            return dt;
        }
        public DataTable GetFeeTypes(int CourseId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            CmdCAP.CommandText = "uspGetFeeTypesBySemester";
            SetToDataTable();
            return dt;
        }
        public DataTable GetFeeTypesByYear(int CourseId, int YearId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            CmdCAP.CommandText = "uspGetFeeTypesBySemester";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// The seat type is sent only when positive; the batch is always sent, even when zero.
        /// </summary>
        public DataTable GetFeeTypesByYear(int CourseId, int YearId, int SeatTypeId,int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            if(SeatTypeId>0)
                AddParameter("@seattypeid", SqlDbType.TinyInt, 0, SeatTypeId);
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            CmdCAP.CommandText = "uspGetFeeTypesBySemester";
            SetToDataTable();
            return dt;
        }
        public DataTable GetFeeTypesByBatch(int CourseId, int Batch,int Year)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@YearId", SqlDbType.SmallInt, 0, Year);
            CmdCAP.CommandText = "uspGetFeeTypes";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Same as the three-argument overload, plus a bit flag; the flag is always sent, so false
        /// is passed explicitly.
        /// </summary>
        public DataTable GetFeeTypesByBatch(int CourseId, int Batch, int Year,bool OnlyRevenueHeads)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@YearId", SqlDbType.SmallInt, 0, Year);
            AddParameter("@onlyrevenueheads", SqlDbType.Bit, 0, OnlyRevenueHeads);
            CmdCAP.CommandText = "uspGetFeeTypes";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Runs a procedure with no parameters and returns the DataSet that FillDataSet leaves in
        /// DsCAP.
        /// </summary>
        public DataSet GetAllFeeDefaulters()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetAllFeeDefaultersNew");
            return DsCAP;
        }
        public DataSet GetFeeTypesAndFines()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetFeeFines");
            return DsCAP;
        }
        /// <summary>
        /// Uses the same procedure as GetFeeTypesAndFines, here with a fee type id, and returns a
        /// single table.
        /// </summary>
        public DataTable GetFeeFines(int FeeTypeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            CmdCAP.CommandText = "uspGetFeeFines";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Replaces fines. It deletes tblFeeFines rows for every fee type id in the comma-separated
        /// list, then bulk copies dtFeeFines, both in one transaction, so a failed copy restores
        /// the deleted rows. With a null or empty list, no parameters are added and the statement
        /// ends in "In()", which SQL Server rejects, so nothing is deleted or copied.
        /// </summary>
        public string InsertUpdateFeeFines(DataTable dtFeeFines, string StrFeeTypeIds)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            List<string> FeeTypeParams = new List<string>();
            if (!String.IsNullOrEmpty(StrFeeTypeIds))
            {
                foreach (string FeeTypeId in StrFeeTypeIds.Split(','))
                {
                    // Count is read before Add, so the names run @FeeTypeId0, @FeeTypeId1, and so
                    // on. For example, "3, 5" yields "In(@FeeTypeId0,@FeeTypeId1)" with the
                    // trimmed values "3" and "5".
                    string ParamName = "@FeeTypeId" + FeeTypeParams.Count;
                    CmdCAP.Parameters.AddWithValue(ParamName, FeeTypeId.Trim());
                    FeeTypeParams.Add(ParamName);
                }
            }
            CmdCAP.CommandText = "Delete From tblFeeFines Where FeeTypeId In(" + String.Join(",", FeeTypeParams) + ")";
            CmdCAP.CommandType = CommandType.Text;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // No column mappings are set, so SqlBulkCopy maps columns by position.
                    // dtFeeFines must therefore list its columns in tblFeeFines order. Passing
                    // tranCAP keeps the copy inside the delete's transaction.
                    SqlBulkCopy sqlBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    sqlBulk.DestinationTableName = "tblFeeFines";
                    sqlBulk.WriteToServer(dtFeeFines);
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// FeeTypeId is an int, so the concatenated text can only be a number; for example, 4 gives
        /// "Where FeeTypeId=4".
        /// </summary>
        public string DeleteFeeFine(int FeeTypeId)
        {
            CmdCAP = new SqlCommand();
            string SqlCmd = "Delete From tblFeeFines Where FeeTypeId=" + FeeTypeId;
            SqlCommandExecution(CommandType.Text,SqlCmd);
            return ErrorMessage;
        }
        /// <summary>
        /// Runs the caller's full statement text as given, without adding any parameters.
        /// </summary>
        public string MapFeeTypesToMainHead(string UpdateQuery)
        {
            CmdCAP = new SqlCommand();
            SqlCommandExecution(CommandType.Text, UpdateQuery);
            return ErrorMessage;
        }
        public DataTable GetSubFeeTypes(int ParentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ParentId", SqlDbType.TinyInt, 0, ParentId);
            CmdCAP.CommandText = "uspGetSubFeeTypes";
            SetToDataTable();
            return dt;
        }
        public DataSet GetDataToImportCommitedFees()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspgetdatatoimportcommitedfees");
            return DsCAP;
        }
        /// <summary>
        /// Stages and applies committed fees in one transaction. It empties tblfeesduestemp, bulk
        /// copies DtFees into it, then runs uspimportcommitfeesfees. Because the staging table is
        /// emptied first, the procedure sees only this call's rows.
        /// </summary>
        public String ImportCommittedFees(DataTable DtFees)
        {
            ErrorMessage = String.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    //Deleting Existing Data
                    CmdCAP.CommandText = "delete from tblfeesduestemp";
                    CmdCAP.ExecuteNonQuery();
                    //Inserting Data
                    SqlBulkCopy sqlBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // Rows go to the server 100 at a time, so 250 rows take three batches. Since
                    // the copy runs inside tranCAP, a failure in any batch rolls back all of them,
                    // along with the delete.
                    sqlBulk.BatchSize = 100;
                    // No column mappings are set, so DtFees columns must match tblfeesduestemp by
                    // position.
                    sqlBulk.DestinationTableName = "tblfeesduestemp";
                    sqlBulk.WriteToServer(DtFees);
                    // Clears any parameters before the command is switched to the stored
                    // procedure, so the procedure runs with none.
                    CmdCAP.Parameters.Clear();
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspimportcommitfeesfees";
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Same staged fee import as the single-table overload. When DtAdvances has rows, it then
        /// stages them in tbltempadvancefees and runs uspadjustadvanceamount in the same
        /// transaction, so the advance adjustment sees the fees just imported. An empty DtAdvances
        /// skips that step; a failure there also undoes the fee import.
        /// </summary>
        public string ImportCommittedFees(DataTable DtFees, DataTable DtAdvances)
        {
            ErrorMessage = String.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = CommandType.Text;
                    CmdCAP.CommandText = "delete from tblfeesduestemp";
                    CmdCAP.ExecuteNonQuery();
                    //Inserting Data
                    SqlBulkCopy sqlBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    sqlBulk.BatchSize = 100;
                    sqlBulk.DestinationTableName = "tblfeesduestemp";
                    sqlBulk.WriteToServer(DtFees);
                    CmdCAP.Parameters.Clear();
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspimportcommitfeesfees";
                    CmdCAP.ExecuteNonQuery();
                    if (DtAdvances.Rows.Count > 0)
                    {
                        // The same SqlBulkCopy is reused with a new destination. With no mappings,
                        // DtAdvances columns are matched to tbltempadvancefees by position.
                        sqlBulk.ColumnMappings.Clear();
                        sqlBulk.DestinationTableName = "tbltempadvancefees";
                        sqlBulk.WriteToServer(DtAdvances);
                        CmdCAP.Parameters.Clear();
                        CmdCAP.CommandType = CommandType.StoredProcedure;
                        CmdCAP.CommandText = "uspadjustadvanceamount";
                        CmdCAP.ExecuteNonQuery();
                    }
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }
        public DataSet GetFeeDueDates(Int32 CourseId,out Boolean Status)
        {
            Status = false;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Status", SqlDbType.Bit, 0, null);
            CmdCAP.Parameters["@Status"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetFeeDueDates");
            // The output value is only readable after the command has run, which is why this
            // follows FillDataSet.
            Status = Convert.ToBoolean(CmdCAP.Parameters["@Status"].Value);
            return DsCAP;
        }
        /// <summary>
        /// The due date is sent as a string of up to 11 characters, the same size used for receipt
        /// dates in ImportFeeReceipts.
        /// </summary>
        public string InsertUpdateFeeDueDate(int SemFeeId, int CourseId, int YearId,int FeeTypeId, string DueDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SemesterFeeId", SqlDbType.TinyInt, 0, SemFeeId);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            AddParameter("@DueDate", SqlDbType.VarChar, 11, DueDate);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateFeeDueDate");
            return ErrorMessage;
        }
        /// <summary>
        /// This overload has no Status output; it sends batch and year to the same procedure and
        /// returns just the table.
        /// </summary>
        public DataTable GetFeeDueDates(int CourseId, int Batch, int Year)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, Year);
            CmdCAP.CommandText = "uspGetFeeDueDates";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Applies fees in one transaction. When DtDueDates has rows, the existing tblSemesterFees
        /// rows for each of their FeeTypeIds are deleted and the new rows are bulk copied in.
        /// uspApplyStudentFees then always runs for the course, batch, year, fee id string and
        /// academic year. Any failure undoes the delete, the copy and the procedure together.
        /// </summary>
        public string ApplyStudentsFees(int CourseId, int Year, int Batch, DataTable DtDueDates, String StrFeeId, int AcadamicYear)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // The 300-second timeout covers the delete and the procedure call. The bulk
                    // copy has its own BulkCopyTimeout, which stays at its 30-second default.
                    CmdCAP.CommandTimeout = 300;
                    if (DtDueDates.Rows.Count > 0)
                    {
                        //Deleting Previous Records
                        StringBuilder SbCmd = new StringBuilder();
                        SbCmd.Append("Delete From tblSemesterFees Where FeeTypeId In(");
                        // Each row's FeeTypeId gets its own parameter, and "0)" closes the
                        // trailing comma. For example, ids 4 and 9 give
                        // "In(@FeeTypeId0,@FeeTypeId1,0)". A repeated id just appears twice in the
                        // list.
                        int ParamIndex = 0;
                        foreach (DataRow dr in DtDueDates.Rows)
                        {
                            string ParamName = "@FeeTypeId" + ParamIndex++;
                            CmdCAP.Parameters.AddWithValue(ParamName, dr["FeeTypeId"]);
                            SbCmd.Append(ParamName + ",");
                        }
                        SbCmd.Append("0)");
                        CmdCAP.CommandType = CommandType.Text;
                        CmdCAP.CommandText = SbCmd.ToString();
                        CmdCAP.ExecuteNonQuery();
                        //End
                        //Inserting
                        SqlBulkCopy sqlBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                        sqlBulk.DestinationTableName = "tblSemesterFees";
                        // No column mappings are set, so DtDueDates columns must be in
                        // tblSemesterFees order.
                        sqlBulk.WriteToServer(DtDueDates);
                        //End
                    }
                    // Removes the @FeeTypeId parameters used by the delete, which would otherwise
                    // also be sent to uspApplyStudentFees.
                    CmdCAP.Parameters.Clear();
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
                    AddParameter("@YearId", SqlDbType.TinyInt, 0, Year);
                    AddParameter("@StrFeeTypes", SqlDbType.VarChar, 500, StrFeeId);
                    AddParameter("@acadamicyear", SqlDbType.SmallInt, 0, AcadamicYear);
                    CmdCAP.CommandText = "uspApplyStudentFees";
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Uses the same rule as GetFeeTypes: the course is sent only when positive or exactly -1;
        /// 0 and other negatives omit it.
        /// </summary>
        public DataTable GetYearDetails(int CourseId)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0 || CourseId == -1)
                AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            CmdCAP.CommandText = "uspGetYearDetails";
            SetToDataTable();
            return dt;
        }

    }
}
