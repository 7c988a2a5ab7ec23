using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.IO;

/// <summary>
/// the class <c>CAPEmpDAL</c> is used to exchage the data to remote database (2005) stored procedures
/// the mathods are used to get,assign,insert,update,delete the data
/// </summary>

namespace NsCAPDAL
{
    public partial class CAPEmpDAL
    {
        /// <summary>
        /// This method is used to get the Employee
        /// Leaves
        /// </summary>
        /// <param name="Year"></param>
        /// <returns></returns>
        public DataSet GetEmployeeLeaves(int Year, bool _isDeleteChkd, int DepartmentId)
        {
            //Create the command object
            CmdEmp = new SqlCommand();

            //Add the parameters
            AddParameter("@Year", SqlDbType.Int, 0, Year);
            AddParameter("@IsDeleteChd", SqlDbType.Bit, 0, _isDeleteChkd);
            if (DepartmentId > 0)
                AddParameter("@departmentid", SqlDbType.SmallInt, 0, DepartmentId);

            //Call the proc
            FillDataSet("uspGetEmployeeLeavesToInitialize");
            return dsEmp;
        }

        /// <summary>
        /// This method is used to save the Employee
        /// Leaves
        /// </summary>
        /// <param name="Year"></param>
        /// <param name="_dtLeaveParticulrars"></param>
        /// <param name="DepartmentId"></param>
        /// <returns></returns>
        public string saveEmployeeLeaves(string Year, DataTable _dtLeaveParticulrars, int DepartmentId)
        {
            //Set the Error Message to Empty
            ErrorMessage = "";

            //Create the Command object
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;

            if (DepartmentId == 0)
                CmdEmp.CommandText = "Delete From tblStaffLeaves Where Year=@DelYear";
            else
            {
                CmdEmp.CommandText = "Delete From tblStaffLeaves Where Year=@DelYear"
                    + " and employeeid in(select employeeid from tblemployees where departmentid=@DelDepartmentId)";
                CmdEmp.Parameters.AddWithValue("@DelDepartmentId", DepartmentId);
            }
            CmdEmp.Parameters.AddWithValue("@DelYear", (object)Year ?? DBNull.Value);

            //Create the connection object and open it
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;

                    CmdEmp.ExecuteNonQuery();

                    //Insert the data
                    SqlBulkCopy _bCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                    _bCopy.BatchSize = 60;
                    _bCopy.BulkCopyTimeout = 30;
                    _bCopy.DestinationTableName = "tblStaffLeaves";
                    _bCopy.WriteToServer(_dtLeaveParticulrars);


                    //Insert leaves for consolidated employees
                    CmdEmp.Parameters.Clear();

                    if (DepartmentId > 0)
                        AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);

                    AddParameter("@academicyear", SqlDbType.SmallInt, 0, Year);

                    CmdEmp.CommandType = CommandType.StoredProcedure;
                    CmdEmp.CommandText = "uspsavestaffopeningleaves";
                    CmdEmp.ExecuteNonQuery();

                    tranEmp.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();

                    //Set the Error Message
                    ErrorMessage = Ex.Message;
                }
            }

            //Return the error message
            return ErrorMessage;
        }

        /// <summary>
        /// This method is used to get the leave rules
        /// </summary>
        /// <param name="DesignationType"></param>
        /// <param name="DesigId"></param>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public DataTable GetLeaveRules(char DesignationType, int DesigId, out string ErrMsg)
        {
            //Set the Error Message to Empty
            ErrMsg = "";
            //Create the Command object
            CmdEmp = new SqlCommand();

            AddParameter("@DesigType", SqlDbType.Char, 1, DesignationType);

            if (DesigId > 0)
                AddParameter("@DesigId", SqlDbType.Int, 0, DesigId);


            //Call the proc
            FillDataTable("uspGetLeaveRules");
            ErrMsg = ErrorMessage;
            return dtEmp;
        }

        /// <summary>
        /// This method is used to insert to the
        /// leave rules
        /// </summary>
        /// <param name="DesignationId"></param>
        /// <param name="DesignationType"></param>
        /// <param name="_dtEmpLeaveRules"></param>
        /// <returns></returns>
        public string InsertUpdateLeaveRule(int DesignationId, char DesignationType, DataTable _dtEmpLeaveRules)
        {
            //Set the Error Message to Empty
            ErrorMessage = "";

            //Create the Command object
            CmdEmp = new SqlCommand();
            CmdEmp.CommandType = CommandType.Text;

            if (DesignationId > 0)
            {
                CmdEmp.CommandText = "Delete From tblLeaveRules Where DesigId=@DelDesigId AND DesigType=@DelDesigType";
                CmdEmp.Parameters.AddWithValue("@DelDesigId", DesignationId);
            }
            else
                CmdEmp.CommandText = "Delete From tblLeaveRules Where DesigType=@DelDesigType";
            CmdEmp.Parameters.AddWithValue("@DelDesigType", DesignationType.ToString());

            //Create the connection object and open it
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;

                    CmdEmp.ExecuteNonQuery();

                    //Insert the data
                    SqlBulkCopy _bCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.CheckConstraints, tranEmp);
                    _bCopy.BatchSize = 60;
                    _bCopy.BulkCopyTimeout = 30;
                    _bCopy.DestinationTableName = "tblLeaveRules";

                    _bCopy.WriteToServer(_dtEmpLeaveRules);
                    tranEmp.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();

                    //Set the Error Message
                    ErrorMessage = Ex.Message;
                }
            }

            //Return the error message
            return ErrorMessage;
        }

        /// <summary>
        /// this method used to delete the existings 
        /// leaverules designation wise
        /// </summary>
        /// <param name="DesigId"></param>
        /// <returns></returns>
        public string DeleteLeaveRule(int DesigId)
        {
            //create the command object
            CmdEmp = new SqlCommand();
            AddParameter("@DesigId", SqlDbType.TinyInt, 0, DesigId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteLeaveRule");
            return ErrorMessage;
        }
        /// <summary>
        /// This method is used to get the Employee 
        /// Leave Particulrs 
        /// </summary>
        /// <param name="EmployeeId"></param>
        /// <param name="LeaveId"></param>
        /// <returns></returns>
        public DataTable GetEmployeeLeaves(int EmployeeId, int LeaveId, out double OpenLeaves, out double UsedLeaves, int ApplyingYear)
        {
            OpenLeaves = 0;
            UsedLeaves = 0;

            //Create the Command object
            CmdEmp = new SqlCommand();

            //Add parameters
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@LId", SqlDbType.SmallInt, 0, LeaveId);

            //Add out parameters
            AddParameter("@OpenLeaves", SqlDbType.Real, 0, null);
            AddParameter("@UsedLeaves", SqlDbType.Real, 0, null);
            AddParameter("@applyingyear", SqlDbType.SmallInt, 0, ApplyingYear);

            CmdEmp.Parameters["@OpenLeaves"].Direction = ParameterDirection.Output;
            CmdEmp.Parameters["@UsedLeaves"].Direction = ParameterDirection.Output;

            FillDataTable("uspGetEmployeeLeavesnew");

            //Get the out values
            OpenLeaves = double.Parse(CmdEmp.Parameters["@OpenLeaves"].Value.ToString());
            UsedLeaves = double.Parse(CmdEmp.Parameters["@UsedLeaves"].Value.ToString());

            return dtEmp;
        }
        /// <summary>
        /// This method is to get the Employee Leaves
        /// </summary>
        /// <param name="EmployeeId"></param>
        /// <returns></returns>
        public DataSet GetEmployeeLeaves(int EmployeeId)
        {
            //Create the command object
            CmdEmp = new SqlCommand();

            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);

            FillDataSet("uspGetEmployeeLeavesnew");
            return dsEmp;
        }


        /// <summary>
        /// This method is used to get
        /// employee leave history
        /// </summary>
        /// <param name="EmployeeId"></param>
        /// <returns></returns>
        public DataTable GetEmployeeLeaveHistory(int EmployeeId)
        {
            //Create the command object
            CmdEmp = new SqlCommand();

            AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);


            FillDataTable("uspgetemployeeleavehistory");
            return dtEmp;
        }
        /// <summary>
        /// This method is used to insert the Employee Leave 
        /// </summary>
        /// <param name="Slno"></param>
        /// <param name="EmployeeId"></param>
        /// <param name="LeaveId"></param>
        /// <param name="DTSubstituteFaculty"></param>
        /// <returns></returns>
        public string InsertUpdateStaffLeave(int Slno, int EmployeeId, int LeaveId
            , string LeaveFrom, string LeaveTo, string IsHalfDay, char LeaveStatus, DataTable DTSubstituteFaculty,
            string LeaveReason, string FileName, bool NoClassWork)
        {
            //Set the Error Message to Empty
            ErrorMessage = string.Empty;
            //Create the Command object
            CmdEmp = new SqlCommand();

            //Add the main parameters
            AddParameter("@Slno", SqlDbType.Int, 0, Slno);
            AddParameter("@LId", SqlDbType.Int, 0, LeaveId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@LeaveFrom", SqlDbType.VarChar, 11, LeaveFrom);
            AddParameter("@LeaveTo", SqlDbType.VarChar, 11, LeaveTo);
            if (IsHalfDay != "" && IsHalfDay != "-")
                AddParameter("@IsHalfDay", SqlDbType.VarChar, 1, IsHalfDay);
            AddParameter("@leavestatus", SqlDbType.Char, 1, LeaveStatus);
            AddParameter("@maxsubstituteid", SqlDbType.Int, 0, 0);
            AddParameter("@leavereason", SqlDbType.VarChar, 500, LeaveReason);
            AddParameter("@isnoclasswork", SqlDbType.Bit, 0, NoClassWork);
            if (FileName != "")
            {
                string FilePath = HttpContext.Current.Server.MapPath("tempphotos//" + FileName).Replace("ajax\\", "");
                AddParameter("@fileextension", SqlDbType.VarChar, 10, Path.GetExtension(FilePath));
            }
            CmdEmp.Parameters["@Slno"].Direction = ParameterDirection.InputOutput;
            CmdEmp.Parameters["@maxsubstituteid"].Direction = ParameterDirection.InputOutput;
            CmdEmp.CommandType = CommandType.StoredProcedure;
            //Create the connection object and open it
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;

                    CmdEmp.CommandText = "uspInsertUpdateEmployeeLeaveNew";

                    CmdEmp.ExecuteNonQuery();

                    //Get the Serial number
                    if (CmdEmp.Parameters["@slno"].Value != DBNull.Value)
                        Slno = Convert.ToInt32(CmdEmp.Parameters["@slno"].Value);

                    int SubstituteId = 0;
                    if (CmdEmp.Parameters["@maxsubstituteid"].Value != DBNull.Value)
                        SubstituteId = Convert.ToInt32(CmdEmp.Parameters["@maxsubstituteid"].Value);

                    bool IsSubstituteIdsGenerate = true;
                    if (DTSubstituteFaculty != null && DTSubstituteFaculty.Rows.Count > 0)
                    {
                        //Check if the substitute id is generated and valid
                        if (SubstituteId > 0)
                        {
                            //Assign the leave slno and substitute Id to the substitute faculty table
                            foreach (DataRow _dr in DTSubstituteFaculty.Rows)
                            {
                                _dr["ID"] = SubstituteId;
                                _dr["leaveslno"] = Slno;
                                SubstituteId = SubstituteId + 1;
                            }

                            // Insert
                            SqlBulkCopy _bCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                            _bCopy.DestinationTableName = "tblSubstituteFaculty";
                            _bCopy.WriteToServer(DTSubstituteFaculty);
                        }
                        else
                        {
                            IsSubstituteIdsGenerate = false;
                        }
                    }

                    if (IsSubstituteIdsGenerate && LeaveId == 1000)
                    {
                        if (Slno > 0)
                        {
                            CmdEmp.Parameters.Clear();
                            AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
                            AddParameter("@leaveslno", SqlDbType.Int, 0, Slno);
                            CmdEmp.CommandText = "uspupdatecompensationleavestatus";
                            CmdEmp.ExecuteNonQuery();
                        }
                        else
                        {
                            ErrorMessage = "Invalid leave serialno.";
                        }
                    }
                    if (IsSubstituteIdsGenerate && FileName != "")
                        ErrorMessage = SaveMultipleFiles(new string[] { "leaveattachments" }, new string[] { FileName },
                            new string[] { "doc_" + Slno.ToString() });

                    if (IsSubstituteIdsGenerate)
                    {
                        if (ErrorMessage == "")
                            tranEmp.Commit();
                        else
                            tranEmp.Rollback();
                    }
                    else
                    {
                        ErrorMessage = "Substituteid generation problem";
                        tranEmp.Rollback();
                    }
                }
                catch (Exception Ex)
                {
                    //Set the Error Message
                    ErrorMessage = Ex.Message;

                    if (tranEmp != null && tranEmp.Connection != null)
                        tranEmp.Rollback();
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// This method is used to get the Employee
        /// Leaves
        /// </summary>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <returns></returns>
        public DataSet GetEmployeeLeaves(string FromDate, string ToDate)
        {
            //Create the command object
            CmdEmp = new SqlCommand();
            FromDate = General.DateConversion(FromDate);
            ToDate = General.DateConversion(ToDate);
            AddParameter("@FromDate", SqlDbType.VarChar, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 0, ToDate);

            FillDataSet("uspGetEmployeeLeaveDetails");
            return dsEmp;
        }
        /// <summary>
        /// This method is used to get the consolidated Employees
        /// Leaves
        /// </summary>
        /// <param name="Year"></param>
        /// <param name="DeptId"></param>
        /// <param name="EmpType"></param>
        /// <returns></returns>
        public DataSet GetEmployeeConsLeaves(int Year, int DeptId, string EmpType)
        {
            //Create the command object
            CmdEmp = new SqlCommand();

            AddParameter("@Year", SqlDbType.Int, 0, Year);

            if (DeptId > 0)
                AddParameter("@DeptId", SqlDbType.Int, 0, DeptId);
            AddParameter("@EmpType", SqlDbType.VarChar, 1, EmpType);

            FillDataSet("uspGetEmployeeConsLeaveDetails");
            return dsEmp;
        }
        /// <summary>
        /// this method is used to delete the employeeleaves
        /// depends on the slno field
        /// </summary>
        /// <param name="Slno"></param>
        /// <returns></returns>
        public string DeleteEmployeeLeave(int Slno, int EmployeeId, int LeaveId)
        {
            //create the command object
            CmdEmp = new SqlCommand();

            if (Slno > 0)
                AddParameter("@Slno", SqlDbType.Int, 0, Slno);
            AddParameter("@LId", SqlDbType.Int, 0, LeaveId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteStaffLeave");
            return ErrorMessage;
        }
        /// <summary>
        /// this method is used to get the employee list
        /// for capturing loss of pay for a particular date
        /// </summary>
        /// <param name="departmentid"></param>
        /// <param name="LOPDate"></param>
        /// <returns></returns>
        public DataTable GetLOPStaffList(int DepartmentId, string LOPDate)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@LOPDate", SqlDbType.VarChar, 10, LOPDate);

            FillDataTable("uspGetLOPStaffList");
            return dtEmp;
        }
        /// <summary>
        /// this method is used to save the LOP Employees
        /// </summary>
        /// <param name="DeleteQuery"></param>
        /// <param name="DtLOPStaff"></param>
        /// <returns></returns>
        public string SaveLOPStaff(string DeleteQuery, DataTable DtLOPStaff)
        {
            ErrorMessage = string.Empty;
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    CmdEmp = new SqlCommand();
                    tranEmp = ConEmp.BeginTransaction();
                    CmdEmp.Connection = ConEmp;
                    CmdEmp.Transaction = tranEmp;

                    CmdEmp.CommandText = DeleteQuery;
                    CmdEmp.CommandType = CommandType.Text;
                    //Delete the existing data
                    CmdEmp.ExecuteNonQuery();

                    //insert the lop employees
                    if (DtLOPStaff.Rows.Count > 0)
                    {
                        SqlBulkCopy _bCopy = new SqlBulkCopy(ConEmp, SqlBulkCopyOptions.Default, tranEmp);
                        _bCopy.DestinationTableName = "tblLOPStaff";
                        _bCopy.WriteToServer(DtLOPStaff);
                    }
                    tranEmp.Commit();
                }
                catch (Exception ex)
                {
                    if (tranEmp != null && tranEmp.Connection != null)
                    {
                        tranEmp.Rollback();
                    }
                    //add to the error message
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// this method is used to get the employee day punches
        /// for capturing loss of pay for a particular date
        /// </summary>
        /// <param name="DepartmentId"></param>
        /// <param name="DateOfPunch"></param>
        /// <returns></returns>
        public DataTable GetStaffDayPunches(int DepartmentId, string DateOfPunch, char EmpoyeeType)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@DateOfPunch", SqlDbType.VarChar, 10, DateOfPunch);
            AddParameter("@EmpType", SqlDbType.Char, 1, EmpoyeeType);

            FillDataTable("uspGetStaffDayPunches", 60);
            return dtEmp;
        }
        /// <summary>
        /// This method is used to get the
        /// employee monthly salaryreport
        /// </summary>
        /// <param name="DepartmentId"></param>
        /// <param name="DesignationId"></param>
        /// <param name="EmployeeCode"></param>
        /// <param name="Year"></param>
        /// <param name="EmployeeType"></param>
        /// <returns></returns>
        public DataSet GetSalarySummary(int DepartmentId, int DesignationId, string EmployeeCode
            , int Year, char EmployeeType)
        {
            CmdEmp = new SqlCommand();

            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            if (DesignationId > 0)
                AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            if (EmployeeCode != string.Empty)
                AddParameter("@EmployeeCode", SqlDbType.VarChar, 20, EmployeeCode);

            AddParameter("@SearchYear", SqlDbType.SmallInt, 0, Year);
            AddParameter("@emptype", SqlDbType.Char, 1, EmployeeType);

            FillDataSet("uspGetMonthlySalaryReport");
            return dsEmp;
        }
        /// <summary>
        /// This method is used to get the
        /// employee monthly salaryreport
        /// </summary>
        /// <param name="DepartmentId"></param>
        /// <param name="DesignationId"></param>
        /// <param name="EmployeeCode"></param>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="EmployeeType"></param>
        /// <returns></returns>
        public DataSet GetSalarySummary(int DepartmentId, int DesignationId, string EmployeeCode
            , string FromDate, string ToDate, char EmployeeType)
        {
            CmdEmp = new SqlCommand();

            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            if (DesignationId > 0)
                AddParameter("@DesignationId", SqlDbType.TinyInt, 0, DesignationId);
            if (EmployeeCode != string.Empty)
                AddParameter("@EmployeeCode", SqlDbType.VarChar, 20, EmployeeCode);

            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@emptype", SqlDbType.Char, 1, EmployeeType);

            FillDataSet("uspGetMonthlySalaryReport");
            return dsEmp;
        }
        /// <summary>
        /// this method is to get the employees which are
        /// not subscribed for bustransport
        /// </summary>
        /// <param name="DepartmentId"></param>
        /// <param name="DesignationId"></param>
        /// <param name="NewSubscriptionIds"></param>
        public DataTable getEmployeesNotSubScribedForTransport(int DepartmentId, int DesignationId, string NewSubscriptionIds)
        {
            CmdEmp = new SqlCommand();

            if (DepartmentId > 0)
                AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            if (DesignationId > 0)
                AddParameter("@DesigId", SqlDbType.TinyInt, 0, DesignationId);
            AddParameter("@NewEmpIds", SqlDbType.VarChar, 50, NewSubscriptionIds);
            FillDataTable("uspGet_Tran_Not_Subscribed_Employees");
            return dtEmp;

        }

        /// <summary>
        ///this method is to post the employees subscriptions to db
        /// </summary>
        /// <param name="_dtEmpSubscriptions"></param>
        /// <returns></returns>
        public string InsertEmployeeSubscriptions(DataTable _dtEmpSubscriptions)
        {
            ErrorMessage = string.Empty;
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    SqlBulkCopy _bCopy = new SqlBulkCopy(ConEmp);
                    _bCopy.BulkCopyTimeout = 10;
                    _bCopy.DestinationTableName = "tblEmployeeHalts";
                    _bCopy.WriteToServer(_dtEmpSubscriptions);
                    _bCopy.Close();
                }
                catch (Exception Ex)
                {
                    //Set the Error Message
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// this method is to unsubscribe the employe bus transport
        /// depends on the emp ids
        /// </summary>
        /// <param name="strEmpIds"></param>
        /// <returns></returns>
        public string UnsubscribeEmployees(string strEmpIds, string Route, string Halt, string Remarks)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmpIds", SqlDbType.VarChar, 200, strEmpIds);
            AddParameter("@Halt", SqlDbType.VarChar, 150, Halt);
            AddParameter("@Route", SqlDbType.VarChar, 150, Route);
            AddParameter("@Remarks", SqlDbType.VarChar, 250, Remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUnsubscribeEmployees");
            return ErrorMessage;
        }

        /// <summary>
        /// this method is to get the book types
        /// </summary>
        /// <returns></returns>
        public DataTable getBookTypes()
        {
            CmdEmp = new SqlCommand();
            FillDataTable("uspGetBookCategories");
            return dtEmp;
        }

        /// <summary>
        /// this method is to get the book search results
        /// </summary>
        /// <param name="TitleSearchCri"></param>
        /// <param name="TitleSearchStr"></param>
        /// <param name="AuthorSearchCri"></param>
        /// <param name="AuthorSearchStr"></param>
        /// <param name="PublisherSearchCri"></param>
        /// <param name="PublisherSearchStr"></param>
        /// <param name="CallNoSearchCri"></param>
        /// <param name="CallNoSearchStr"></param>
        /// <param name="AccessSearchCri"></param>
        /// <param name="AccessSearchStr"></param>
        /// <param name="Category"></param>
        /// <param name="StartRecord"></param>
        /// <param name="MaxRecord"></param>
        /// <returns></returns>
        public DataTable getBookSearchNew(int TitleSearchCri, string TitleSearchStr
            , int AuthorSearchCri, string AuthorSearchStr, int PublisherSearchCri,
            string PublisherSearchStr, int CallNoSearchCri, string
            CallNoSearchStr, int AccessSearchCri, string AccessSearchStr,
            string Category, int StartRecord, int MaxRecord)
        {
            //Create the command object
            CmdEmp = new SqlCommand();

            AddParameter("@TitleSearchCri", SqlDbType.Int, 0, TitleSearchCri);
            if (TitleSearchStr != string.Empty)
                AddParameter("@TitleSearchStr", SqlDbType.VarChar, 500, TitleSearchStr);
            AddParameter("@AuthorSearchCri", SqlDbType.Int, 0, AuthorSearchCri);
            if (AuthorSearchStr != string.Empty)
                AddParameter("@AuthorSearchStr", SqlDbType.VarChar, 500, AuthorSearchStr);
            AddParameter("@PublisherSearchCri", SqlDbType.Int, 0, PublisherSearchCri);
            if (PublisherSearchStr != string.Empty)
                AddParameter("@PublisherSearchStr", SqlDbType.VarChar, 500, PublisherSearchStr);
            AddParameter("@CallNoSearchCri", SqlDbType.Int, 0, CallNoSearchCri);
            if (CallNoSearchStr != string.Empty)
                AddParameter("@CallNoSearchStr", SqlDbType.VarChar, 500, CallNoSearchStr);
            AddParameter("@AccessSearchCri", SqlDbType.Int, 0, AccessSearchCri);
            if (AccessSearchStr != string.Empty)
                AddParameter("@AccessSearchStr", SqlDbType.VarChar, 500, AccessSearchStr);
            if (Category != string.Empty)
                AddParameter("@Category", SqlDbType.VarChar, 10, Category);

            FillDataSet("uspGetBookSearchResultsNew", StartRecord, MaxRecord, "tblReports");
            return dsEmp.Tables[0];
        }

        /// <summary>
        /// this method is to get the book search results
        /// </summary>
        /// <param name="ColumnId"></param>
        /// <param name="TitleSearchStr"></param>
        /// <param name="Category"></param>
        /// <param name="StartRecord"></param>
        /// <param name="MaxRecord"></param>
        /// <returns></returns>
        public DataTable getBookSearchNew(int ColumnId, string TitleSearchStr,
            string Category, int StartRecord, int MaxRecord)
        {
            //Create the command object
            CmdEmp = new SqlCommand();

            AddParameter("@ColumnId", SqlDbType.Int, 0, ColumnId);
            if (TitleSearchStr != string.Empty)
                AddParameter("@SearchStr", SqlDbType.VarChar, 500, TitleSearchStr);

            if (Category != string.Empty)
                AddParameter("@Category", SqlDbType.VarChar, 10, Category);
            FillDataSet("uspGetBookSearchResults_opac", StartRecord, MaxRecord, "tblReports");

            return dsEmp.Tables[0];
        }
        /// <summary>
        /// This method is to fill the dataset
        /// </summary>
        /// <param name="CommandText"></param>
        /// <param name="startRecord"></param>
        /// <param name="maxRecords"></param>
        /// <param name="srcTable"></param>
        private void FillDataSet(string CommandText, int startRecord, int maxRecords, string srcTable)
        {
            //Set the Error Message to Empty
            ErrorMessage = "";

            //Set the Command Text and the command type
            CmdEmp.CommandText = CommandText;
            CmdEmp.CommandType = CommandType.StoredProcedure;

            //Set the dataadapter
            daEmp = new SqlDataAdapter(CmdEmp);
            dsEmp = new DataSet();

            //Create the connection object and open it
            using (ConEmp = new SqlConnection(ConStrng))
            {
                CmdEmp.Connection = ConEmp;
                try
                {
                    ConEmp.Open();
                    daEmp.Fill(dsEmp, startRecord, maxRecords, srcTable);
                }
                catch (SqlException SqlExp)
                {
                    ErrorMessage = SqlExp.Message;
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                }
            }
        }

        /// <summary>
        /// this method is to get the employees which are
        /// not subscribed for hostel temporary
        /// </summary>
        /// <param name="DepartmentId"></param>
        /// <param name="DesignationId"></param>
        public DataTable getEmployeesNotSubScribedForHostel(int DepartmentId, int DesignationId)
        {
            CmdEmp = new SqlCommand();

            if (DepartmentId > 0)
                AddParameter("@DeptId", SqlDbType.TinyInt, 0, DepartmentId);
            if (DesignationId > 0)
                AddParameter("@DesigId", SqlDbType.TinyInt, 0, DesignationId);
            FillDataTable("[uspGet_Hostel_Not_Subscribed_Employees]");
            return dtEmp;
        }

        /// <summary>
        ///this method is to post the employees subscriptions to db
        /// </summary>
        /// <param name="_dtEmpSubscriptions"></param>
        /// <returns></returns>
        public string InsertEmployeeSubscriptions_Hostel(int HostelId, string RoomNo, DataTable _dtEmpSubscriptions)
        {
            ErrorMessage = string.Empty;
            using (ConEmp = new SqlConnection(ConStrng))
            {
                try
                {
                    ConEmp.Open();
                    SqlBulkCopy _bCopy = new SqlBulkCopy(ConEmp);
                    _bCopy.BulkCopyTimeout = 10;
                    _bCopy.DestinationTableName = "tblEmpHostelRegistration";
                    _bCopy.WriteToServer(_dtEmpSubscriptions);
                    _bCopy.Close();
                }
                catch (Exception Ex)
                {
                    //Set the Error Message
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// this method is to unsubscribe the employee hostel
        /// depends on the emp ids
        /// </summary>
        /// <param name="strEmpIds"></param>
        /// <returns></returns>
        public string UnsubscribeEmployees_Hostel(string strEmpIds, string Hostel, string Room, string Remarks)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EmpIds", SqlDbType.VarChar, 200, strEmpIds);
            AddParameter("@Hostel", SqlDbType.VarChar, 150, Hostel);
            AddParameter("@Room", SqlDbType.VarChar, 150, Room);
            AddParameter("@Remarks", SqlDbType.VarChar, 250, Remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "[uspUnsubscribeEmployees_Hostel]");
            return ErrorMessage;
        }


        /// <summary>
        /// this method is used to show the employee details
        /// against departmentid
        /// </summary>
        /// <param name="departmentid"></param>
        /// <returns></returns>
        public DataTable showEmployees(int departmentid)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@DID", SqlDbType.TinyInt, 0, departmentid);
            FillDataTable("uspShowEmployees");
            return dtEmp;
        }

        /// <summary>
        /// this method is used to show the employee details
        /// against employeeid
        /// </summary>
        /// <param name="employeeid"></param>
        /// <returns></returns>
        public DataSet GetEmployees(int employeeid, out string userlevel)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, employeeid);
            AddParameter("@UserLevel", SqlDbType.VarChar, 20, null);
            CmdEmp.Parameters["@UserLevel"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetEmployeesList");
            userlevel = CmdEmp.Parameters["@UserLevel"].Value.ToString();
            return dsEmp;
        }

        /// <summary>
        /// this is used to update employee rejoins
        /// </summary>
        /// <param name="EmployeeCode"></param>
        /// <param name="JoinDate"></param>
        /// <returns></returns>
        public string StaffRejoin(string EmployeeCode, string JoinDate)
        {
            CmdEmp = new SqlCommand();
            AddParameter("@employeecode", SqlDbType.VarChar, 20, EmployeeCode);
            AddParameter("@joindate", SqlDbType.SmallDateTime, 0, JoinDate);
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspstaffrejoin");
            return ErrorMessage;
        }

        /// <summary>
        /// This method is used to get the
        /// employee increments
        /// </summary>
        /// <param name="EmployeeCode"></param>
        /// <returns></returns>
        public DataTable GetEmployeeIncrements(string EmployeeCode)
        {
            CmdEmp = new SqlCommand();
            //add parameters
            AddParameter("@employeecode", SqlDbType.VarChar, 20, EmployeeCode);

            FillDataTable("uspGetIncrementDetails");
            return dtEmp;
        }

        /// <summary>
        /// This method is used to get the
        /// employee increments
        /// </summary>
        /// <param name="IncrementMonth"></param>
        /// <param name="IncrementYear"></param>
        /// <returns></returns>
        public DataTable GetEmployeeIncrements(int IncrementMonth, int IncrementYear)
        {
            CmdEmp = new SqlCommand();
            //add parameters
            AddParameter("@incmonth", SqlDbType.TinyInt, 0, IncrementMonth);
            AddParameter("@incyear", SqlDbType.SmallInt, 0, IncrementYear);

            FillDataTable("uspGetIncrementDetails");
            return dtEmp;
        }

        /// <summary>
        /// this method is used to capture increments for employees
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="EmployeeId"></param>
        /// <param name="MonthAndYear"></param>
        /// <param name="IncrementAmount"></param>
        /// <returns></returns>
        public string InsertUpdateEmployeeIncrement(int SerialNo, int EmployeeId, string MonthAndYear, int IncrementAmount)
        {
            //set the error message as empty
            ErrorMessage = string.Empty;
            CmdEmp = new SqlCommand();

            //add the parameters
            AddParameter("@mode", SqlDbType.Char, 1, SerialNo == 0 ? 'I' : 'U');
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@monthyear", SqlDbType.SmallDateTime, 0, MonthAndYear);
            AddParameter("@amount", SqlDbType.Int, 0, IncrementAmount);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertIncrement");
            return ErrorMessage;
        }
    }
}
