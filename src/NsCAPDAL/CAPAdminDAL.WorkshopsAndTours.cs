/*
 * Saves and reads in-house workshops, industrial tours, lookup lists, bulk-imported amounts and
 * leave cancellations through stored procedures. Each method replaces the shared command field
 * CmdCAP with a new SqlCommand, adds parameters through AddParameter, then runs it through a
 * helper (SetToDataTable, FillDataSet, SqlCommandExecution…) or on its own connection and
 * transaction. Results come back through the shared fields dt, DsCAP and ErrorMessage, so a value
 * read from them belongs to the latest call on the instance. The three methods that manage their
 * own transaction return ErrorMessage, which stays empty unless a step reports a problem.
 */
using System;
using System.Data;
using System.Data.SqlClient;
namespace NsCAPDAL
{  
    public partial class CAPAdminDAL:IDisposable
    {
        /// <summary>
        /// Saves the workshop header, then, in the same transaction, its committees, committee
        /// students and committee staff, and finally a brochure file once the transaction is
        /// committed.
        /// </summary>
        public string InsertUpdateInHouseWorkshop(Int32 SerialNo, int DepartmentId, string Theme, string Objective, string FromDate, string ToDate, string Description, DataTable DtComittes, DataTable DTComitteStaff, DataTable DTComitteStudents, int NoOfAttended, string FileName)
        {
            // Reset so that text left by an earlier call on this instance is not returned after a
            // successful save.
            ErrorMessage = string.Empty;

            CmdCAP = new SqlCommand();
            this.AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            this.AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            this.AddParameter("@theme", SqlDbType.VarChar, 200, Theme);
            this.AddParameter("@objective", SqlDbType.VarChar, 200, Objective);
            this.AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            this.AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            this.AddParameter("@remarks", SqlDbType.VarChar, 2000, Description);
            this.AddParameter("@noofattended", SqlDbType.SmallInt, 0, NoOfAttended);
            // InputOutput lets the procedure hand back the serial number it assigns when 0 is
            // passed in for a new workshop.
            CmdCAP.Parameters["@serialno"].Direction = ParameterDirection.InputOutput;
            
            CmdCAP.CommandText = "uspinsertupdateinhouseworkshop";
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
                    // For a new workshop every child row is stamped with the returned number, e.g.
                    // 0 in and 17 back gives serialno 17 on all three tables; each table therefore
                    // needs a "serialno" column. The tables belong to the caller, so the caller
                    // also sees the new numbers.
                    if (SerialNo == 0 && CmdCAP.Parameters["@serialno"].Value != DBNull.Value)
                    {
                        //if serino=0 means new workshop added. so the serial no to be set
                        SerialNo = Convert.ToInt32(CmdCAP.Parameters["@serialno"].Value);
                        foreach (DataRow dr in DtComittes.Rows)
                        {
                            dr["serialno"] = SerialNo;
                        }
                        foreach (DataRow dr in DTComitteStaff.Rows)
                        {
                            dr["serialno"] = SerialNo;
                        }
                        foreach (DataRow dr in DTComitteStudents.Rows)
                        {
                            dr["serialno"] = SerialNo;
                        }
                        // AcceptChanges makes the stamped values the rows' accepted state; rows
                        // already marked deleted are removed from the tables at this point.
                        DtComittes.AcceptChanges();
                        DTComitteStaff.AcceptChanges();
                        DTComitteStudents.AcceptChanges();
                    }
                    // Students and staff are written only inside this branch, so an empty
                    // committee table saves neither of them, even when rows are supplied.
                    if (DtComittes.Rows.Count > 0)
                    {
                        // The bulk copy is enlisted in tranCAP, so a later failure also rolls back
                        // these rows. CheckConstraints makes the server enforce constraints during
                        // the insert. With no column mappings, columns are matched by position, so
                        // the table's column order must match the destination.
                        System.Data.SqlClient.SqlBulkCopy BkCpy = new System.Data.SqlClient.SqlBulkCopy(ConCAP, System.Data.SqlClient.SqlBulkCopyOptions.CheckConstraints, tranCAP);
                        BkCpy.DestinationTableName = "tblihworkshopcomittes";
                        BkCpy.WriteToServer(DtComittes);
                        if (DTComitteStudents.Rows.Count > 0)
                        {
                            BkCpy.ColumnMappings.Clear();
                            BkCpy.DestinationTableName = "tblihworkshopstudents";
                            BkCpy.WriteToServer(DTComitteStudents);
                        }
                        if (DTComitteStaff.Rows.Count > 0)
                        {
                            // The same command, still bound to the connection and transaction, is
                            // reused with new parameters. The zero and empty values are
                            // placeholders that each row overwrites before its call.
                            this.CmdCAP.Parameters.Clear();
                            this.AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
                            this.AddParameter("@comitteno", SqlDbType.TinyInt, 0, 0);
                            this.AddParameter("@staffid", SqlDbType.SmallInt, 0, 0);
                            this.AddParameter("@designation", SqlDbType.VarChar, 50, string.Empty);
                            CmdCAP.CommandText = "uspsaveihworkshopcomittestaff";
                            // One procedure call per staff row; any failing call throws into the
                            // catch and undoes the whole save.
                            foreach (DataRow dr in DTComitteStaff.Rows)
                            {
                                this.CmdCAP.Parameters["@comitteno"].Value = dr["comitteno"];
                                this.CmdCAP.Parameters["@staffid"].Value = dr["staffid"];
                                this.CmdCAP.Parameters["@designation"].Value = dr["designation"];
                                this.CmdCAP.ExecuteNonQuery();
                            }
                        }
                    }
                    // The file is saved only after the commit, so a file problem cannot undo the
                    // database rows.
                    tranCAP.Commit();
                    // When a new workshop gets no serial number back, SerialNo stays 0 and no file
                    // is saved.
                    if (FileName != string.Empty && SerialNo > 0)
                    {
                        // The file key is built from the serial number, e.g. 17 gives "wsbro_17".
                        // The helper's result replaces ErrorMessage, so it becomes this method's
                        // return value.
                        ErrorMessage = SaveMultipleFiles(new string[] { "workshopsih" }, new string[] { FileName }, new string[] { "wsbro_" + SerialNo });
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    // Rollback is attempted whenever a transaction is still open; a failure before
                    // BeginTransaction, or after the commit, leaves nothing to undo.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }

            }
            return ErrorMessage;
        }

        /// <summary>
        /// The helper runs CmdCAP, and the result is read from the shared dt field it leaves
        /// behind.
        /// </summary>
        public DataTable GetInHouseWorkshops(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            CmdCAP.CommandText = "uspgetihworkshops";
            SetToDataTable();
            return dt;
        }
        public DataSet GetInHouseWorkshopDetails(Int32 SerialNo)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            // The details come back as a DataSet through the shared DsCAP field, so the procedure
            // may return several result sets.
            FillDataSet("uspgetihworkshopdetails");
            return DsCAP;

        }
        /// <summary>
        /// Deletion reuses the insert/update procedure, sending only the serial number and mode
        /// 'D'.
        /// </summary>
        public string DeleteInHouseWorkshop(Int32 SerialNo)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            this.AddParameter("@mode", SqlDbType.Char, 1, 'D');
            SqlCommandExecution(CommandType.StoredProcedure, "uspinsertupdateinhouseworkshop");
            return ErrorMessage;
        }

        public DataTable GetIndustrailTours(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            CmdCAP.CommandText = "uspgetindustrailtours";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Unlike the workshop save, this goes through the helper's transaction variant and sends
        /// no child rows. SemesterId and NoOfDays are sent as TinyInt, which holds only 0–255.
        /// </summary>
        public string InsertUpdateIndustrailTour(Int32 SerialNo, int DepartmentId, string IndustryName, string Place, int SemesterId, int BranchId, string StartDate, int NoOfDays, int Organizer)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            this.AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            this.AddParameter("@industryname", SqlDbType.VarChar, 100, IndustryName);
            this.AddParameter("@placename", SqlDbType.VarChar, 100, Place);
            this.AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            this.AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            this.AddParameter("@startdate", SqlDbType.SmallDateTime, 0, StartDate);
            this.AddParameter("@noofdays", SqlDbType.TinyInt, 0, NoOfDays);
            this.AddParameter("@organizer", SqlDbType.SmallInt, 0, Organizer);
            SqlCommandExecutionWithTransaction(CommandType.StoredProcedure, "uspsaveindustrailtour");
            return ErrorMessage;

        }

        /// <summary>
        /// Sends the same save procedure only the serial number and mode 'D'.
        /// </summary>
        public string DeleteIndustrailTour(Int32 SerialNo)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            this.AddParameter("@mode", SqlDbType.Char, 1, 'D');
            SqlCommandExecution(CommandType.StoredProcedure, "uspsaveindustrailtour");
            return ErrorMessage;
        }

        public DataSet GetBranchesByDepartment(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            FillDataSet("uspgetbranchesbydepartment");
            return DsCAP;

        }

        public DataTable GetVenues()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetvenues";
            SetToDataTable();
            return dt;
        }

        public DataTable GetOrganizations()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetorganizations";
            SetToDataTable();
            return dt;
        }

        public DataTable GetComitteDesignations()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetcomittedesignations";
            SetToDataTable();
            return dt;
        }

        public DataTable GetStudentsByName(string SearchWord)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@searchword", SqlDbType.VarChar,20,SearchWord);
            CmdCAP.CommandText = "uspstudentsearchbyname";
            SetToDataTable();
            return dt;
        }

        public DataTable GetResourceSpecializations()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetresourcespecializations";
            SetToDataTable();
            return dt;
        }
        public DataTable GetBatches(int CourseId)
        {
          CmdCAP = new SqlCommand();
          if (CourseId > 0)
            {
            this.AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            }
            CmdCAP.CommandText = "uspgetbatches";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Stages the caller's rows in a work table and runs the import procedure over them inside
        /// one transaction. The work is kept only when the procedure reports no problem lists;
        /// otherwise both the staged rows and the procedure's changes are rolled back and an HTML
        /// message is returned.
        /// </summary>
        public string ImportVidyaDeevenaAmount(int AcademicYear, int QuarterNo,int RevenueId, int UserId,string ReleasedOn,
            DataTable DTAmount)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            this.AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);

            this.AddParameter("@academicyear", SqlDbType.SmallInt, 0, AcademicYear);
            this.AddParameter("@quarterno", SqlDbType.TinyInt, 0, QuarterNo);
            this.AddParameter("@revenueid", SqlDbType.TinyInt, 0, RevenueId);
            this.AddParameter("@releasedon", SqlDbType.Date, 0,ReleasedOn);
            // These start empty and are filled by the procedure. ToString on DBNull gives an empty
            // string, so a null output counts as "no problems".
            this.AddParameter("@invalidappnos", SqlDbType.VarChar, 500, "");
            this.AddParameter("@feenotapplystudents", SqlDbType.VarChar, 500, "");
            this.CmdCAP.Parameters["@invalidappnos"].Direction =  ParameterDirection.InputOutput;
            this.CmdCAP.Parameters["@feenotapplystudents"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspimportvidyadeevenaamount";
            CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP; 
                    // The rows are copied before the procedure runs so that it can read them
                    // within the same transaction. With no mappings, DTAmount's columns are
                    // matched by position.
                    System.Data.SqlClient.SqlBulkCopy BkCpy = new System.Data.SqlClient.SqlBulkCopy(ConCAP, System.Data.SqlClient.SqlBulkCopyOptions.Default, tranCAP);
                    BkCpy.DestinationTableName = "tblSchAppNoTemp";
                    BkCpy.WriteToServer(DTAmount);

                    CmdCAP.ExecuteNonQuery();
                    string InvalidApps = CmdCAP.Parameters["@invalidappnos"].Value.ToString();
                    string FeeNotApllyStudents = CmdCAP.Parameters["@feenotapplystudents"].Value.ToString();
                    // The import commits only when both lists are empty. For example, an invalid
                    // list of "A1,A2" with an empty fee list returns only the first block and
                    // rolls back.
                    if (InvalidApps == "" && FeeNotApllyStudents == "")
                    {
                        tranCAP.Commit();
                    }
                    else
                    {
                        if (InvalidApps != "")
                        {
                            // The second block is appended, so when only the fee list is
                            // non-empty, the message starts with "<br/>".
                            ErrorMessage = "<div class='style24'>Following application(s) are not exists in ECAP<br/>"+InvalidApps+"</div>";
                        }
                        if (FeeNotApllyStudents != "")
                        {
                            ErrorMessage += "<br/><div class='style24'>Fee has been not applied to following students<br/>" + FeeNotApllyStudents + "</div>";
                        }
                        tranCAP.Rollback();
                    }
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
        /// An empty FromDate sends neither date, and ToDate is then ignored. A non-empty FromDate
        /// sends both dates, even if ToDate is empty.
        /// </summary>
        public DataTable GetVidyaDeevenaDetails(int AcademicYear, int QuarterNo, string FromDate,string ToDate, bool IsNotPaidList)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@academicyear", SqlDbType.SmallInt, 0, AcademicYear);
            this.AddParameter("@quarterno", SqlDbType.TinyInt, 0, QuarterNo);
            if(FromDate !="")
            {
                this.AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
                this.AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            }
            this.AddParameter("@isnotpaidlist", SqlDbType.Bit, 0, IsNotPaidList);

            CmdCAP.CommandText = "uspgetvidyadevenadetails";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// One parameter is reused for every leave number, and all cancellations share one
        /// transaction, so one failure undoes them all. An empty array commits nothing and returns
        /// "".
        /// </summary>
        public string CancelApprovedLeave(int[] ArrLeaveSlno,char CancelledBy)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@Slno", SqlDbType.Int, 0, 0);
            AddParameter("@cancelledby", SqlDbType.Char, 1, CancelledBy);
            CmdCAP.CommandText = "uspCancelLeave";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    for (int n = 0; n < ArrLeaveSlno.Length;n++ )
                    {
                        CmdCAP.Parameters["@slno"].Value = ArrLeaveSlno[n];
                        CmdCAP.ExecuteNonQuery();
                    }
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// ErrMsg receives whatever ErrorMessage holds after SetToDataTable, because the result
        /// table alone cannot carry an error.
        /// </summary>
        public DataTable ShowApprovedLeaves(string EmployeeCode, Int32 UserId, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@employeecode", SqlDbType.VarChar, 20, EmployeeCode);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            CmdCAP.CommandText = "uspShowApprovedLeaves";
            SetToDataTable();
            ErrMsg = ErrorMessage;
            return dt;
        }
    }
}
