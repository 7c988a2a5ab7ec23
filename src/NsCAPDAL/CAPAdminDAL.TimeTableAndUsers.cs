/*
 * Wraps SQL Server stored procedures, bulk copies and a few inline statements for timetables,
 * users, screen permissions, password settings and attendance. Every method builds a fresh
 * SqlCommand in the shared CmdCAP field, fills it through AddParameter and hands it to a shared
 * runner (FillDataSet, SetToDataTable or SqlCommandExecution); results come back through the
 * shared DsCAP, dt and ErrorMessage fields. Because CmdCAP, ConCAP, tranCAP, dt and DsCAP live on
 * the instance, each call replaces the previous call's state, and output parameters must be read
 * before the next call. Multi-step writes open their own connection and transaction, run a
 * procedure, stamp the returned key into a DataTable, bulk copy it and commit, or roll back and
 * return the exception message.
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
using System.Collections.Generic;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        #region Time Table
        /// <summary>
        /// Creates or reuses a timetable header through uspInsertTimeTable, then bulk inserts its
        /// detail rows under the same transaction so header and details commit or fail together.
        /// Returns an empty string on success, otherwise the exception message.
        /// </summary>
        public string InsertTimeTable(int SelectionId, int CourseId, int BranchId, int SemesterId, int Section, DataTable dtTimeTable)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();

            AddParameter("@SelectionId", SqlDbType.SmallInt, 0, SelectionId);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);   
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            // InputOutput lets the procedure send back the header key it used, which is then
            // written into every detail row.
            CmdCAP.Parameters["@SelectionId"].Direction = ParameterDirection.InputOutput;

            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspInsertTimeTable";            
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // The transaction is opened before the procedure runs so the bulk copy below
                    // joins it; SqlBulkCopy outside this transaction would commit on its own.
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteScalar();
                    // If the procedure leaves @SelectionId as DBNull, ToString gives an empty
                    // string and int.Parse throws, which lands in the catch and rolls everything
                    // back.
                    SelectionId = int.Parse(CmdCAP.Parameters["@SelectionId"].Value.ToString());

                    // Every row gets the same key, e.g. if the procedure returned 12, each row's
                    // SelectionId column becomes 12 regardless of what the caller put there.
                    foreach (DataRow dr in dtTimeTable.Rows)
                    {
                        dr["SelectionId"] = SelectionId;
                    }

                    dtTimeTable.AcceptChanges();
                    // No ColumnMappings are set, so SqlBulkCopy maps columns by ordinal position;
                    // dtTimeTable's column order must match tblTimeTableDetails.
                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkCopy.BatchSize = 50;
                    BulkCopy.BulkCopyTimeout = 30;
                    BulkCopy.DestinationTableName = "tblTimeTableDetails";
                    BulkCopy.WriteToServer(dtTimeTable);
                    BulkCopy.Close();

                    tranCAP.Commit();
                }
                catch (System.Exception ex)
                {
                    // After Commit the transaction's Connection is null, so this check skips
                    // Rollback when the failure happens after commit or before a transaction
                    // exists on this connection.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }

            return ErrorMessage;
        }

        public DataSet GetTimeTable(int CourseId, int SemesterId,int BranchId,int Section, int DayId, string TableName)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DayId", SqlDbType.TinyInt, 0, DayId);
            AddParameter("@TableName", SqlDbType.VarChar, 100, (TableName));
            AddParameter("@SelectionId", SqlDbType.SmallInt, 0,null);
            CmdCAP.Parameters["@SelectionId"].Direction = ParameterDirection.Output;
               
            FillDataSet("uspGetTimeTable");

            return DsCAP;
        }

        public DataSet GetTimeTable(int CourseId, int SemesterId, int BranchId, int Section, out int SelectionId)
        {
            SelectionId = 0;
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@TableName", SqlDbType.VarChar, 100, "");
            AddParameter("@SelectionId", SqlDbType.SmallInt, 0, null);
            CmdCAP.Parameters["@SelectionId"].Direction = ParameterDirection.Output;

            FillDataSet("uspGetTimeTable");

            // An output left as DBNull turns into an empty string, so SelectionId stays 0 when the
            // procedure finds no header.
            string ObjVal=CmdCAP.Parameters["@SelectionId"].Value.ToString();
            if (ObjVal != "")
            {
                SelectionId = int.Parse(ObjVal);
            }
            return DsCAP;
        }

        /// <summary>
        /// Looks the timetable up by a student's roll number instead of by course, branch, semester
        /// and section.
        /// </summary>
        public DataSet GetTimeTable(string RollNo)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetTimeTableRollNo");
            return DsCAP;
        }

        /// <summary>
        /// SubjectCodes travels as one string of at most 500 characters; how it is split is left to
        /// uspUpdateTimeTable.
        /// </summary>
        public string UpdateTimeTable(int SelectionId, string SubjectCodes)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SelectionId", SqlDbType.SmallInt, 0, SelectionId);
            AddParameter("@SubjectCodes", SqlDbType.VarChar, 500, SubjectCodes);

            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateTimeTable");

            return ErrorMessage;
        }

        /// <summary>
        /// Returns timetable details plus two scalars from output parameters: the with-effect-from
        /// date, formatted by General.IndianDateFormat, and the room number.
        /// </summary>
        public DataSet GetTimeTableDetails(int CourseId, int BranchId, int SemesterId, int Section, out string WEF, out string RoomNo)
        {
            WEF = string.Empty;
            RoomNo = string.Empty; 
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@WEF", SqlDbType.SmallDateTime, 0, null);
            AddParameter("@roomno", SqlDbType.VarChar, 10, string.Empty);
            CmdCAP.Parameters["@WEF"].Direction = ParameterDirection.Output;
            // @roomno is InputOutput with an empty input, so it always sends a value and can
            // receive up to 10 characters back.
            CmdCAP.Parameters["@roomno"].Direction = ParameterDirection.InputOutput;   

            FillDataSet("uspGetTimeTableDetails");

            // Both outputs are checked for DBNull first; when the procedure leaves them unset WEF
            // and RoomNo keep the empty strings assigned at the top.
            if (CmdCAP.Parameters["@WEF"].Value != System.DBNull.Value)
            {
                WEF = General.IndianDateFormat(Convert.ToDateTime(CmdCAP.Parameters["@WEF"].Value));
            }

            if (CmdCAP.Parameters["@roomno"].Value != System.DBNull.Value)
            {
                RoomNo = CmdCAP.Parameters["@roomno"].Value.ToString();
            }            
            return DsCAP;
        }

        /// <summary>
        /// Same procedure as the overload above, but with a caller-supplied WEF date as a filter
        /// and nothing read back.
        /// </summary>
        public DataSet GetTimeTableDetails(int CourseId, int BranchId, int SemesterId, int Section, string WEF)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            // An empty WEF omits the parameter entirely, so the procedure sees no @WEF at all; a
            // non-empty string is converted to smalldatetime when the command runs, so an
            // unparsable date fails then.
            if (WEF != "")
            {
                AddParameter("@WEF", SqlDbType.SmallDateTime, 0, WEF);
                CmdCAP.Parameters["@WEF"].Direction = ParameterDirection.InputOutput;
            }
           
            FillDataSet("uspGetTimeTableDetails");

            return DsCAP;
        }

        public string SaveTimeTable(int SerialNo,int CourseId, int BranchId,int SemesterId,DataTable dtTimeTable,
            int BatchId, int Section, string StrQry, string WEF, int LastPeriod)
        {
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
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                  
                    AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                    AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                    AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
                    // WEF and BatchId are sent only when set (non-empty, greater than zero),
                    // leaving the procedure to handle their absence.
                    if (WEF != string.Empty)
                    {
                        AddParameter("@WEF", SqlDbType.SmallDateTime, 0, WEF);
                    }

                    if (BatchId > 0)
                    {
                        AddParameter("@BatchId", SqlDbType.TinyInt, 0, BatchId);
                    }

                    // This must come after AddParameter for @SerialNo; the procedure writes back
                    // the key that the rows below are stamped with.
                    CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;                 

                    // For SerialNo 7, StrQry "DayId=2" and LastPeriod 6 this builds "Delete From
                    // tblTimeTableDetails Where (SelectionId=7 And (DayId=2)) delete from
                    // tblTimeTableDetails where selectionid=7 and period>6", removing the rows
                    // being replaced and any periods past the new last one.
                    if (SerialNo > 0)
                    {
                        StrQry = "Delete From tblTimeTableDetails Where (SelectionId=" + SerialNo + " And (" + StrQry.ToString() + ")) " +
                            "delete from tblTimeTableDetails where selectionid=" + SerialNo + " and period>" + LastPeriod;
                        AddParameter("@StrQry", SqlDbType.VarChar, 1000, StrQry);
                    }
                    CmdCAP.CommandText = "uspSaveTimeTable";
                    CmdCAP.ExecuteNonQuery();
                    // A DBNull result gives an empty string here, int.Parse throws, and the catch
                    // rolls back the header change.
                    SerialNo = int.Parse(CmdCAP.Parameters["@SerialNo"].Value.ToString());

                    foreach (DataRow dr in dtTimeTable.Rows)
                    {
                        dr["SelectionId"] = SerialNo;
                    }

                    dtTimeTable.AcceptChanges();
                    // Columns are mapped by ordinal, so dtTimeTable must match tblTimeTableDetails
                    // column for column; timeout and batch size are both 10.
                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkCopy.BulkCopyTimeout = 10;
                    BulkCopy.BatchSize = 10;
                    BulkCopy.DestinationTableName = "tblTimeTableDetails";
                    BulkCopy.WriteToServer(dtTimeTable);                    

                    tranCAP.Commit();
                }
                catch (System.Exception ex)
                {
                    // Rolls back only while the transaction still holds its connection, then
                    // reports the message instead of throwing.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the schedule of one lab; LabId must fit in a tinyint (0 to 255).
        /// </summary>
        public DataSet GetLabSchedule(int LabId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@LabId", SqlDbType.TinyInt, 0, LabId);
            FillDataSet("uspGetLabSchedule");
            return DsCAP;
        }

        public DataSet GetDayTimeTable(int CourseId, int DayId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // A DayId of 0 or less sends no @DayId, so the result is for the whole course rather
            // than one day.
            if (DayId > 0)
            {
                AddParameter("@DayId", SqlDbType.TinyInt, 0, DayId);
            }
            FillDataSet("uspGetDayTimeTable");
            return DsCAP;
        }

        public string DeleteTimeTable(int SelectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SelectionId", SqlDbType.Int, 0, SelectionId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteTimeTable");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the list of with-effect-from dates for one class. ErrorMessage is cleared before
        /// SetToDataTable so ErrMsg only carries an error raised by this call.
        /// </summary>
        public DataTable GetTimeTableWEFDates(int CourseId, int BranchId, int SemesterId, int SectionId, out string ErrMsg)
        {
            ErrorMessage = string.Empty;
            ErrMsg = string.Empty;
            CmdCAP = new SqlCommand();

            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            CmdCAP.CommandText = "uspgettimetablewefdates";

            SetToDataTable();
            ErrMsg = ErrorMessage;
            return dt;
        }
        #endregion
        #region Users
        /// <summary>
        /// Returns the user levels; no parameters are sent.
        /// </summary>
        public DataTable GetUserLevels()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetUserLevels";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Replaces user rows: deletes every tblUsers row whose EmployeeID is in EmpIds, then bulk
        /// inserts dtUsers, both in one transaction.
        /// </summary>
        public string InsertUser(DataTable dtUsers,string EmpIds)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                // Open and BeginTransaction sit outside the try, so a connection failure throws to
                // the caller instead of being returned as a message.
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();

                CmdCAP = new SqlCommand();

                CmdCAP.Connection = ConCAP;
                CmdCAP.Transaction = tranCAP;
                // For EmpIds "'101', '102'" this adds @EmpId0 = "101" and @EmpId1 = "102",
                // trimming spaces and single quotes. A null or empty EmpIds still yields one
                // parameter with an empty string.
                string[] Ids = (EmpIds ?? string.Empty).Split(',');
                List<string> IdParams = new List<string>();
                for (int i = 0; i < Ids.Length; i++)
                {
                    string ParamName = "@EmpId" + i;
                    CmdCAP.Parameters.AddWithValue(ParamName, Ids[i].Trim().Trim('\''));
                    IdParams.Add(ParamName);
                }
                // The IN list holds parameter names only, e.g. "IN(@EmpId0,@EmpId1)"; the id
                // values stay in the parameters.
                CmdCAP.CommandText = "DELETE FROM tblUsers WHERE EmployeeID IN(" + string.Join(",", IdParams) + ")";
                CmdCAP.CommandType = CommandType.Text;
                try
                {
                    CmdCAP.ExecuteNonQuery();

                    // dtUsers is mapped by column position onto tblUsers; the delete above runs
                    // first so reinserted employees are not duplicated.
                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkCopy.BatchSize = 20;
                    BulkCopy.BulkCopyTimeout = 10;                    
                    BulkCopy.DestinationTableName = "tblUsers";
                    BulkCopy.WriteToServer(dtUsers);
                    
                    tranCAP.Commit();
                }

                catch (System.Exception ex)
                {
                    // The transaction always exists here because it was begun before the try, so
                    // Rollback is called without a null check.
                    tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        public DataTable GetEmployeesWithLevels(bool flag, char EmployeeType, string SearchName,int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Flag", SqlDbType.Bit, 0, flag);
            AddParameter("@EmployeeType", SqlDbType.Char, 1, EmployeeType);
            AddParameter("@empname", SqlDbType.VarChar, 50, SearchName);
            if (DepartmentId > 0)
            {
                AddParameter("@deptid", SqlDbType.TinyInt, 0, DepartmentId);
            }
            CmdCAP.CommandText = "uspGetEmployeesWithLevels";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Sets password, level and user name for one employee; EmployeeId must fit a smallint and
        /// UserName 20 characters.
        /// </summary>
        public string UpdateUserPassword(int EmployeeId, string Password,int LevelId,string UserName)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@Password", SqlDbType.VarChar, 50, Password);
            AddParameter("@LevelId", SqlDbType.TinyInt, 0, LevelId);
            AddParameter("@UserName", SqlDbType.VarChar, 20, UserName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateUserPassword");
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes one user by employee id through uspDeleteUser and returns ErrorMessage.
        /// </summary>
        public string DeleteUser(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteUser");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the error text as the result and the matched user details through dtDetails,
        /// which is the shared dt field filled by SetToDataTable.
        /// </summary>
        public string CheckLogIn(string UserId, string Password, out DataTable dtDetails)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@UserName", SqlDbType.VarChar, 50, UserId);
            AddParameter("@Password", SqlDbType.VarChar, 50, Password);
            CmdCAP.CommandText = "uspCheckLogIn";
            SetToDataTable();
            dtDetails = dt;
            return ErrorMessage;
        }

        /// <summary>
        /// Reads the SMS gateway settings with an inline query, so the CommandType.Text overload of
        /// SetToDataTable is used instead of the default.
        /// </summary>
        public DataTable GetSMSDetails()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "SELECT smsurl,uidparamname,uidparamvalue,pwdparamname,pwdparamvalue,sidparamname,sidparamvalue,mobileparamname,msgparamname,otherparams,balancelink from tblsmslogindetails";
            SetToDataTable(CommandType.Text);
            return dt;
        }

        /// <summary>
        /// ErrorMessage is cleared first so ErrMsg reflects only this login check; LoginType is
        /// sent as a single character.
        /// </summary>
        public DataTable CheckStudentLogIn(string RollNo, string Password, out string ErrMsg,char LoginType)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@Password", SqlDbType.VarChar, 50, Password);
            AddParameter("@logintype", SqlDbType.Char, 1, LoginType);
            CmdCAP.CommandText = "uspCheckStudentLogIn";
            SetToDataTable();
            ErrMsg = ErrorMessage;
            return dt;
        }
        #endregion
        #region Screen Permissions
        /// <summary>
        /// Returns the modules a user can open; UserId must fit a smallint.
        /// </summary>
        public DataTable GetUserModules(int UserId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            CmdCAP.CommandText = "uspGetModulesByUser"; 
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns the screens a user can open inside one module.
        /// </summary>
        public DataTable GetUserScreensByModule(int UserId, int ModuleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            AddParameter("@ModuleId", SqlDbType.TinyInt, 0, ModuleId);
            CmdCAP.CommandText = "uspGetUserScreens";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns the permission rows for one user on one screen.
        /// </summary>
        public DataTable GetUserPermissions(int UserId, int ScreenId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);
            AddParameter("@ScreenId", SqlDbType.SmallInt, 0, ScreenId);
            CmdCAP.CommandText = "uspUserPermissions";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Finds the screen record whose link page matches, letting a page look up its own screen
        /// id by path.
        /// </summary>
        public DataTable GetScreenDetailsByLinkPage(string LinkPage)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LinkPage", SqlDbType.VarChar, 100, LinkPage);
            CmdCAP.CommandText = "uspGetScreenIdByLinkPage";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns the permissions set for one module and user level as a DataSet through
        /// FillDataSet.
        /// </summary>
        public DataSet GetPermissionsByModuleAndLevel(int ModuleId,int LevelId)
        {
            CmdCAP = new SqlCommand();
            
            AddParameter("@ModuleId", SqlDbType.TinyInt, 0, ModuleId);
            AddParameter("@LevelId", SqlDbType.TinyInt, 0, LevelId);
            FillDataSet("uspGetUserLevelPermissions");            
            return DsCAP;
        }
        #endregion
        #region Settings       
        /// <summary>
        /// Changes a password only through uspChangePassword, which receives the old one too; CType
        /// selects the kind of account as one character.
        /// </summary>
        public string ChangePassword(string UserCode,string OldPassword,string NewPassword,char CType)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@UserCode", SqlDbType.VarChar, 50, UserCode);            
            AddParameter("@OldPassword", SqlDbType.VarChar, 75, OldPassword);
            AddParameter("@Password", SqlDbType.VarChar, 75, NewPassword);
            AddParameter("@CType", SqlDbType.Char, 1, CType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspChangePassword");
            return ErrorMessage;
        }

        /// <summary>
        /// Sets a student's password: updates the existing tblStudentLogId row or inserts one. A
        /// null password is sent as DBNull.
        /// </summary>
        public string ResetStudentPassword(int StudentId,string StudentPassword)
        {
            CmdCAP = new SqlCommand();
            string st;

            CmdCAP.Parameters.AddWithValue("@StudentId", StudentId);
            CmdCAP.Parameters.AddWithValue("@StudentPassword", (object)StudentPassword ?? DBNull.Value);
            // The insert lists no columns, so tblStudentLogId must have exactly three columns in
            // the order StudentId, then two password columns; both get the same value.
            st = "if Exists(Select StudentId From tblStudentLogId Where StudentId=@StudentId) " +
                " Update tblStudentLogId Set StudentPassword=@StudentPassword" + 
                " Where StudentId=@StudentId Else " + 
                " Insert Into tblStudentLogId Values(@StudentId,@StudentPassword,@StudentPassword)";
            SqlCommandExecution(CommandType.Text, st);
            return ErrorMessage;
        }       

        /// <summary>
        /// Checks management login credentials; the outcome is reported only through ErrorMessage
        /// set by SqlCommandExecution.
        /// </summary>
        public string CheckChairmanCredentials(string LoginId,string Password)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LoginId", SqlDbType.VarChar, 11, LoginId);
            AddParameter("@Pwd", SqlDbType.VarChar, 50, Password);
            SqlCommandExecution(CommandType.StoredProcedure, "uspCheckMgmtLogin");
            return ErrorMessage;
        }

        /// <summary>
        /// Updates the management login id and password; LoginId is limited to 11 characters, the
        /// password to 50.
        /// </summary>
        public string UpdateChairmanCredentials(string LoginId, string Password)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LoginId", SqlDbType.VarChar, 11, LoginId);
            AddParameter("@Pwd", SqlDbType.VarChar, 50, Password);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateMgmtCredentials");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the stored management login details through the shared dt field.
        /// </summary>
        public DataTable GetChairmanCredentials()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspMgmtDetails"; 
            SetToDataTable();
            return dt;
        }
        
        /// <summary>
        /// Returns the list of screens that can be granted to students.
        /// </summary>
        public DataTable GetStudentScreens()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetstudentscreens";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Runs the caller's SQL text as given; nothing is added or parameterized here, and the
        /// outcome comes back as ErrorMessage.
        /// </summary>
        public string UpdateStudentScreenPermissions(string Query)
        {
            CmdCAP = new SqlCommand();            
            SqlCommandExecution(CommandType.Text, Query);
            return ErrorMessage;
        }
        #endregion
        #region Attendance
        /// <summary>
        /// Loads a class's students and periods for one day and date, and returns through output
        /// parameters the number of periods and the attendance table prefix.
        /// </summary>
        public DataSet getStudentsAndPeriods(int CourseId, int BranchId, int SemesterId, int Section, int DayId, string DOA, out int NoOfPeriods, out string TableName)
        {
            NoOfPeriods = 0;
            TableName = "";
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.Int, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.Int, 0, SemesterId);
            AddParameter("@Section", SqlDbType.Int, 0, Section);
            AddParameter("@DayId", SqlDbType.Int, 0, DayId);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            // Both outputs start as null and are read after FillDataSet, so they depend on the
            // procedure having run on this CmdCAP.
            AddParameter("@NoOfPeriods", SqlDbType.TinyInt, 0, null);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@NoOfPeriods"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;

            FillDataSet("uspGetStudentDetailsAndPeriods");

            // DBNull outputs leave the defaults 0 and empty string; the tinyint is converted
            // through Int16 and widened to int.
            if (CmdCAP.Parameters["@NoOfPeriods"].Value != System.DBNull.Value)
            {
                NoOfPeriods = Convert.ToInt16(CmdCAP.Parameters["@NoOfPeriods"].Value);
            }
            if (CmdCAP.Parameters["@TableName"].Value != System.DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            return DsCAP;
        }

        /// <summary>
        /// Writes one day's attendance into a pair of tables named from TableName, then
        /// recalculates classes held and attended, all in one transaction.
        /// </summary>
        public string InsertAttendance(string TableName, DataTable dtAttendance, DataTable dtAttendancePeriods,
            int CourseId, int SemesterId, string DOA,int BranchId,int Section)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    // Section 0 is treated as section 1 before it is sent to the recalculation
                    // procedure.
                    if (Section == 0)
                    {
                        Section = 1;
                    }
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    // One SqlBulkCopy is reused for both tables by changing DestinationTableName;
                    // with a prefix of "Cse" the rows go to Cse_AttendancePeriods and
                    // Cse_Attendance, mapped by column position.
                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkCopy.BatchSize = 100;
                    BulkCopy.BulkCopyTimeout = 30;

                    BulkCopy.DestinationTableName = TableName + "_AttendancePeriods";
                    BulkCopy.WriteToServer(dtAttendancePeriods);                    

                    BulkCopy.DestinationTableName = TableName + "_Attendance";
                    BulkCopy.WriteToServer(dtAttendance);
                    
                    BulkCopy.Close();

                    CmdCAP = new SqlCommand();

                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                    AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                    AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
                    AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                    AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
                    // Mode 'I' is passed to uspCalculateClassesHeldAndAttend; it runs on the same
                    // connection and transaction so totals and raw rows commit or roll back
                    // together.
                    AddParameter("@Mode", SqlDbType.Char, 1, 'I');
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspCalculateClassesHeldAndAttend";
                    CmdCAP.ExecuteNonQuery();

                    tranCAP.Commit();
                }

                catch (System.Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Like InsertAttendance it bulk inserts period and attendance rows, but also adds labs
        /// held and electives held, and does not call the recalculation procedure.
        /// </summary>
        public string InsertOnLineAttendance(string TableName, DataTable dtAttendance, DataTable dtAttendancePeriods,
          DataTable dtLabsHeld, int CourseId, int SemesterId, string DOA, int BranchId, int Section, DataTable DtElectives)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    // Section 0 becomes 1 here as in InsertAttendance, but Section is not sent
                    // anywhere further in this method.
                    if (Section == 0)
                    {
                        Section = 1;
                    }
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkCopy.BatchSize = 100;
                    BulkCopy.BulkCopyTimeout = 30;

                    BulkCopy.DestinationTableName = TableName + "_AttendancePeriods";
                    BulkCopy.WriteToServer(dtAttendancePeriods);

                    BulkCopy.DestinationTableName = TableName + "_Attendance";
                    BulkCopy.WriteToServer(dtAttendance);

                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // Lab rows get consecutive serial numbers starting after the current maximum
                    // in tblLabsHeld, read inside the same transaction; if the maximum is 40,
                    // three rows get 41, 42 and 43, and an empty table starts at 1.
                    if (dtLabsHeld.Rows.Count > 0)
                    {
                        CmdCAP.CommandType = CommandType.Text;
                        CmdCAP.CommandText = "Select IsNull(Max(SerialNo)+1,1) From tblLabsHeld";
                        int SerialNo = Convert.ToInt32(CmdCAP.ExecuteScalar());

                        foreach (DataRow dr in dtLabsHeld.Rows)
                        {
                            dr["SerialNo"] = SerialNo;
                            SerialNo++;
                        }

                        dtLabsHeld.AcceptChanges();
                        // No mappings were added, so clearing keeps the copy mapping by column
                        // position for tblLabsHeld.
                        BulkCopy.ColumnMappings.Clear();
                        BulkCopy.DestinationTableName = "tblLabsHeld";
                        BulkCopy.WriteToServer(dtLabsHeld);
                    }

                    // DtElectives must not be null; a null table throws here, which rolls back
                    // everything written so far.
                    if (DtElectives.Rows.Count > 0)
                    {
                        BulkCopy.ColumnMappings.Clear();
                        BulkCopy.DestinationTableName = "tblElectiveHeld";
                        BulkCopy.WriteToServer(DtElectives);
                    }

                    // Commit happens before BulkCopy.Close; the commit covers periods, attendance,
                    // labs and electives together.
                    tranCAP.Commit();
                    BulkCopy.Close();
                }

                catch (System.Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        #endregion
    }
}
