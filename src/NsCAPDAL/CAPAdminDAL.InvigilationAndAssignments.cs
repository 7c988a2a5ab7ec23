/*
 * Reads and writes exam invigilation duties, seating plans, staff assignments and their responses,
 * substitute faculty, seat types, fee lookups and student counselling records, mostly by calling
 * named stored procedures on SQL Server. Nearly every method puts a fresh SqlCommand in the shared
 * CmdCAP field, adds parameters with AddParameter, then hands the command to SetToDataTable,
 * FillDataSet or SqlCommandExecution and returns the shared dt, DsCAP or ErrorMessage field.
 * SaveInvigilations and postInvDuties instead open their own connection and transaction, so that
 * several statements commit or roll back together. All methods write the same command, connection,
 * transaction and result fields, so calls on one instance must not overlap, and a returned table
 * or set should be taken before the next call.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Web.UI;
using System.Windows;
using System.Web;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL: IDisposable
    {
        #region ExamInvigilations

        /// <summary>
        /// Runs an optional update statement and then bulk-inserts the new invigilation rows, both
        /// in one transaction, and returns the exception message on failure or an empty string on
        /// success. dtNew must have a SerialNo column, and its columns must line up with
        /// tblInvigilations, because SqlBulkCopy maps columns by position when no mappings are set.
        /// </summary>
        public string SaveInvigilations(string UpdateQuery, DataTable dtNew)
        {
            // Cleared here so that a message left by an earlier call is not returned after a
            // successful run.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            CmdCAP.CommandText = UpdateQuery;
            
            // The using block closes the connection even when the catch below handles an
            // exception. CmdCAP and tranCAP still point at it afterwards, so they must not be
            // reused without being set up again.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // The update and the bulk copy share this transaction, so a failed insert also
                    // undoes the update.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // An empty UpdateQuery skips the update, and only the inserts run.
                    if (UpdateQuery != "")
                    {
                        CmdCAP.ExecuteNonQuery();
                    }

                    // With no new rows, no serial number is read and no bulk copy runs; the update
                    // alone is committed.
                    if (dtNew.Rows.Count > 0)
                    {
                        // The same command object, which is already enlisted in the transaction,
                        // now fetches the next serial. IsNull turns the Max of an empty table into
                        // 1. For example, if the highest SerialNo is 41 and dtNew holds three
                        // rows, they get 42, 43 and 44.
                        CmdCAP.CommandText = "Select IsNull(Max(SerialNo)+1,1) From tblInvigilations";
                        int Num = Convert.ToInt32(CmdCAP.ExecuteScalar());
                        foreach (DataRow dr in dtNew.Rows)
                        {
                            dr["SerialNo"] = Num;
                            Num++;
                        }
                        // Commits the new SerialNo values into the rows of dtNew. The caller's
                        // table therefore holds the assigned numbers even if the insert later
                        // fails.
                        dtNew.AcceptChanges();

                        // Passing tranCAP enlists the bulk copy in the open transaction.
                        // SqlBulkCopy refuses to run on a connection that has a pending local
                        // transaction unless that transaction is passed in.
                        SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        // Rows go to the server in batches of 60. The 30-second timeout covers the
                        // whole copy operation.
                        bulkCopy.BatchSize = 60;
                        bulkCopy.BulkCopyTimeout = 30;
                        bulkCopy.DestinationTableName = "tblInvigilations";
                        bulkCopy.WriteToServer(dtNew);
                    }
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // A transaction's Connection becomes null once it has been committed or rolled
                    // back. This check therefore skips a finished transaction still held in
                    // tranCAP from an earlier call, which is what the field holds if Open or
                    // BeginTransaction fails here.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    // Only the message text reaches the caller; the exception object itself is
                    // discarded.
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes one invigilation row by serial number through SqlCommandExecution and returns
        /// ErrorMessage as that helper leaves it. SerialNo is an int, so the concatenated text
        /// contains only digits and possibly a minus sign.
        /// </summary>
        public string DeleteInvigilationDetails(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            string query = "Delete From tblInvigilations Where SerialNo=" + SerialNo;
            SqlCommandExecution(CommandType.Text, query);
            return ErrorMessage;
        }

        #endregion

        #region Exam Invigilations

        /// <summary>
        /// CourseId is sent as TinyInt, so only values from 0 to 255 fit; a larger value fails when
        /// the command runs.
        /// </summary>
        public DataTable GetCourseBranches(int CourseId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "GetCourseBranches";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Both ids are sent as TinyInt, limiting each to the range 0 to 255.
        /// </summary>
        public DataTable GetExamsDetails(int CourseId, int BranchId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "GetExamsDetails";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// The date, the two times and dAssigned are passed as strings of up to 10 characters, in
        /// whatever text format freeStaff expects. SubjectId travels as SmallInt. The result is the
        /// shared DsCAP after FillDataSet runs.
        /// </summary>
        public DataSet GetFreeStaff(string examDate, string fromTime, string toTime, string dAssigned, int subjectId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "freeStaff";
            AddParameter("EDate", SqlDbType.VarChar, 10, examDate);
            AddParameter("FTime", SqlDbType.VarChar, 10, fromTime);
            AddParameter("TTime", SqlDbType.VarChar, 10, toTime);
            AddParameter("DAssigned", SqlDbType.VarChar, 10,dAssigned);
            AddParameter("SubjectId", SqlDbType.SmallInt, 0, subjectId);
            FillDataSet("freeStaff");
            return DsCAP;
        }

        /// <summary>
        /// Records invigilation duties for one exam date and subject in one transaction, with one
        /// procedure call per employee code. ECode and Desig are parallel arrays: Desig[i] is the
        /// value for ECode[i], so Desig needs at least as many items as ECode. If Desig is shorter,
        /// an exception is thrown inside the try, and every call made so far is rolled back.
        /// </summary>
        public string postInvDuties(string EDate, int SubjectId, string[] ECode, int[] Desig)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // @ECode, @DesigId and @Index get placeholder values here and are overwritten before
            // each execution. This lets one command serve every row.
            AddParameter("@EDate", SqlDbType.VarChar, 10, EDate);
            AddParameter("@ECode", SqlDbType.VarChar, 10, "");
            AddParameter("@DesigId", SqlDbType.TinyInt, 0, 0);
            AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
            AddParameter("@Index", SqlDbType.Int, 0, 0);

            CmdCAP.CommandText = "uspPostInvDuties";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // Parameters were added before the connection existed; they remain on CmdCAP
                    // when it is attached to this connection and transaction.
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // A first code of "0" selects a single call with code, designation and index
                    // all set to 0, and the rest of the array is ignored. An empty ECode array
                    // throws at this index, and the error comes back as the returned message.
                    if (ECode[0] == "0")
                    {
                        CmdCAP.Parameters["@ECode"].Value = 0;
                        CmdCAP.Parameters["@DesigId"].Value = 0;
                        CmdCAP.Parameters["@Index"].Value = 0;
                        CmdCAP.ExecuteNonQuery();
                    }
                    else
                    {
                        // @Index carries each entry's position. For example, ECode {"A","B"} with
                        // Desig {3,5} runs the procedure twice, first with (A, 3, 0) and then with
                        // (B, 5, 1).
                        for (int i = 0; i < ECode.Length; i++)
                        {
                            CmdCAP.Parameters["@ECode"].Value = ECode[i];
                            CmdCAP.Parameters["@DesigId"].Value = Desig[i];
                            CmdCAP.Parameters["@Index"].Value = i;
                            CmdCAP.ExecuteNonQuery();
                        }
                    }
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
        /// DeptId is sent as TinyInt and EmpId as SmallInt. Both dates travel as text of up to 10
        /// characters, and the results come back in the shared DsCAP.
        /// </summary>
        public System.Data.DataSet ShowInvDetails(int DeptId, int EmpId, string fromDate, string toDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt,0,DeptId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmpId);
            AddParameter("@FDate", SqlDbType.VarChar, 10, fromDate);
            AddParameter("@TDate", SqlDbType.VarChar, 10, toDate);
            CmdCAP.CommandText = "uspgetInvDetails";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            FillDataSet("uspgetInvDetails");
            return DsCAP;
       }

        /// <summary>
        /// Lists the result of uspgetEmployees for one department, whose id must fit TinyInt.
        /// </summary>
        public DataTable getEmployees(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            CmdCAP.CommandText = "uspgetEmployees";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            SetToDataTable();
            return dt;
        }

        public DataTable getBenches(string date, string time, string room)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@date", SqlDbType.VarChar, 20, date);
            AddParameter("@time", SqlDbType.VarChar, 15, time);
            AddParameter("@room", SqlDbType.VarChar, 10, room);
            SqlCommandExecution(CommandType.StoredProcedure, "uspgetBenches");
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Course, branch and semester ids are TinyInt, the subject is SmallInt, and regulation and
        /// doe are text; all six are always sent.
        /// </summary>
        public DataTable getRegistrations(int course, int branch, int semester, string regulation, int subject, string doe)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseId", SqlDbType.TinyInt, 0, course);
            AddParameter("@branchId", SqlDbType.TinyInt, 0, branch);
            AddParameter("@semesterId", SqlDbType.TinyInt, 0, semester);
            AddParameter("@regulation", SqlDbType.VarChar, 15, regulation);
            AddParameter("@subjectId", SqlDbType.SmallInt, 0, subject);
            AddParameter("@doe", SqlDbType.VarChar,10,doe);
            SqlCommandExecution(CommandType.StoredProcedure, "uspShowRegistrations");
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Passes all ten values to uspInsertSeatingPlan. The date allows 11 characters, and
        /// frollno and trollno are text of up to 15 characters. Returns ErrorMessage as left by
        /// SqlCommandExecution.
        /// </summary>
        public string insertSeatingPlan(string date, string room, int courseid, int branchid, int semesterid, string regulation, int subjectid, int setid, string frollno, string trollno)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EDate", SqlDbType.VarChar, 11, date);
            AddParameter("@Room", SqlDbType.VarChar, 10, room);
            AddParameter("@courseId", SqlDbType.TinyInt, 0, courseid);
            AddParameter("@branchid", SqlDbType.TinyInt, 0, branchid);
            AddParameter("semesterId", SqlDbType.TinyInt, 0, semesterid);
            AddParameter("@regulation", SqlDbType.VarChar, 15, regulation);
            AddParameter("@subjectId", SqlDbType.SmallInt, 0, subjectid);
            AddParameter("@setId", SqlDbType.TinyInt, 0, setid);
            AddParameter("@frollno", SqlDbType.VarChar, 15, frollno);
            AddParameter("@trollno", SqlDbType.VarChar, 15, trollno);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertSeatingPlan");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the rows that checkseatingplan gives for one exam date, room, regulation and
        /// subject, through the shared dt.
        /// </summary>
        public DataTable checkSeatingPlan(string date, string room, string regulation, int subjectid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@edate", SqlDbType.VarChar, 11, date);
            AddParameter("@room", SqlDbType.VarChar, 10, room);
            AddParameter("@regulation", SqlDbType.VarChar, 15, regulation);
            AddParameter("@subjectid", SqlDbType.SmallInt, 0, subjectid);

            SqlCommandExecution(CommandType.StoredProcedure, "checkseatingplan");
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Removes seating plan data for one date, room and subject via uspDeleteSPlan, and returns
        /// ErrorMessage.
        /// </summary>
        public string deleteSeatingPlanforSubject(string date, string room, int subjectid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@edate", SqlDbType.VarChar, 11, date);
            AddParameter("@room", SqlDbType.VarChar, 10, room);
            AddParameter("@subjectId", SqlDbType.SmallInt, 0, subjectid);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteSPlan");

            return ErrorMessage;
        }

        /// <summary>
        /// Runs uspGetSeatingPlan for a date, time and room, and returns the shared DsCAP.
        /// </summary>
        public DataSet showSeatingPlan(string date, string time, string room)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@edate", SqlDbType.VarChar, 11, date);
            AddParameter("@time", SqlDbType.VarChar, 10, time);
            AddParameter("@room", SqlDbType.VarChar, 10, room);

            FillDataSet("uspGetSeatingPlan");
            return DsCAP;
        }

        #endregion

        #region Assignments

        /// <summary>
        /// Sends the employee id as SmallInt, so ids above 32767 do not fit.
        /// </summary>
        public DataTable showDesignations(int employeeid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, employeeid);
            CmdCAP.CommandText = "uspshowDesignations";
            SetToDataTable();
            return dt;
        }

        public DataTable showAssignments(string ecode, int eid)
        {
            CmdCAP = new SqlCommand();
            if (ecode != null)
            {
                AddParameter("@ECode", SqlDbType.VarChar, 10, ecode);
            }
            AddParameter("@EId", SqlDbType.SmallInt, 0, eid);
            SqlCommandExecution(CommandType.StoredProcedure, "uspShowAssignments");
            SetToDataTable();
            
            return dt;
        }

        /// <summary>
        /// desig is one string of up to 200 characters, in whatever list form
        /// uspShowDesignationStaff reads.
        /// </summary>
        public DataTable showStaff(string desig)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@strDesig", SqlDbType.VarChar, 200, desig);

            SqlCommandExecution(CommandType.StoredProcedure, "uspShowDesignationStaff");
            SetToDataTable();

            return dt;
        }

        /// <summary>
        /// Takes no parameters and returns whatever uspGetmaxassignmentnumber yields in the shared
        /// dt.
        /// </summary>
        public DataTable getmaxassignmentnumber()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetmaxassignmentnumber";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// employees and attachments are each a single string of up to 300 characters, and eid is
        /// sent as SmallInt. ErrorMessage is cleared first, so an empty result means the helper
        /// reported no error.
        /// </summary>
        public string saveAssignments(string employees, string assignment, int eid, string attachments)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@Employees", SqlDbType.VarChar, 300, employees);
            AddParameter("@Assignment", SqlDbType.VarChar, 200, assignment);
            AddParameter("@Employee", SqlDbType.SmallInt, 0, eid);
            AddParameter("@Attachments", SqlDbType.VarChar, 300, attachments);

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStaffAssignments");
            return ErrorMessage;
        }

        public string deleteAssignments(string dassignments, string ecode)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@Assignments", SqlDbType.VarChar, 200, dassignments);
            if (ecode != null)
            {
                AddParameter("@ECode", SqlDbType.VarChar, 10, ecode);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteAssignments");
            
            return ErrorMessage;
        }

        public string changeStatus(string assignments, string ecode)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@Assignments", SqlDbType.VarChar, 200, assignments);
            AddParameter("@ECode", SqlDbType.VarChar, 10, ecode);

            SqlCommandExecution(CommandType.StoredProcedure, "uspChangeStatusforAssignments");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the staff list from uspGetStaff for one department id, which must fit TinyInt.
        /// </summary>
        public System.Data.DataTable GetStaff(int deptid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, deptid);
            CmdCAP.CommandText = "uspGetStaff";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Both dates are text of up to 11 characters; eid is SmallInt.
        /// </summary>
        public DataTable getAssignments(int eid, string fdate, string tdate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@FDate", SqlDbType.VarChar, 11, fdate);
            AddParameter("@TDate", SqlDbType.VarChar, 11, tdate);
            CmdCAP.CommandText = "uspGetAssignments";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// A zero empid or did leaves that parameter out, so 0 from the caller means no filter on
        /// that value; eid is always sent.
        /// </summary>
        public DataTable getAssignmentsReport(int eid, int empid, int did)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EId", SqlDbType.SmallInt, 0, eid);
            if (empid != 0)
            {
                AddParameter("@EmpId", SqlDbType.SmallInt, 0, empid);
            }

            if (did != 0)
            {
                AddParameter("@DID", SqlDbType.TinyInt, 0, did);
            }
            CmdCAP.CommandText = "uspGetStaffAssignments";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// aid is sent as Int here, a wider type than the SmallInt used for employee ids.
        /// </summary>
        public DataTable showAssignedStaff(int aid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@AID", SqlDbType.Int, 0, aid);
            CmdCAP.CommandText = "uspShowAssignedStaff";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// staff is one string of up to 200 characters naming the staff to remove from assignment
        /// aid. ErrorMessage is reset first.
        /// </summary>
        public string deleteAssignedStaff(string staff, int aid)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@Staff", SqlDbType.VarChar, 200, staff);
            AddParameter("@AID", SqlDbType.Int, 0, aid);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteAssignedStaff");

            return ErrorMessage;
        }

        /// <summary>
        /// Sends astaff and aid to uspChangeStatusforStaff, and returns the cleared or newly set
        /// ErrorMessage.
        /// </summary>
        public string ModifyStatus(string astaff, int aid)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@AStaff", SqlDbType.VarChar, 200, astaff);
            AddParameter("@AID", SqlDbType.Int, 0, aid);

            SqlCommandExecution(CommandType.StoredProcedure, "uspChangeStatusforStaff");

            return ErrorMessage;
        }

        /// <summary>
        /// Filters responses by assignment id and employee code, and returns them in DsCAP.
        /// </summary>
        public DataSet getResponses(int aid, string ecode)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@AID", SqlDbType.Int, 0, aid);
            AddParameter("@ECode", SqlDbType.VarChar, 10, ecode);
            CmdCAP.CommandText = "uspGetResponses";
            FillDataSet("uspGetResponses");
            return DsCAP;
        }

        /// <summary>
        /// remarks is limited to 200 characters as a VarChar parameter.
        /// </summary>
        public string saveAssignerRemarks(int aid, string ecode, string remarks)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@AID", SqlDbType.Int, 0, aid);
            AddParameter("@ECode", SqlDbType.VarChar, 10, ecode);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, remarks);

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveAssignerRemarks");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the uspShowSelfAssignments rows for one employee id, sent as SmallInt.
        /// </summary>
        public DataTable showSelfAssignments(int eid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            SqlCommandExecution(CommandType.StoredProcedure, "uspShowSelfAssignments");
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Filters by assignment and employee id, and fills DsCAP through FillDataSet with the
        /// procedure name.
        /// </summary>
        public DataSet showResponses(int aid, int eid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@AID", SqlDbType.Int, 0, aid);
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            FillDataSet("uspShowResponses");
            return DsCAP;
        }

        /// <summary>
        /// Takes no parameters; whatever uspGetMaxResponseId returns is handed back in the shared
        /// dt.
        /// </summary>
        public DataTable getMaxResponseID()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetMaxResponseId";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// rid is supplied by the caller, and all three ids go as Int. The response text may be up
        /// to 200 characters and the attachment list up to 300.
        /// </summary>
        public string saveResponse(int rid, int eid, int aid, string response, string strattachments)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RID", SqlDbType.Int, 0, rid);
            AddParameter("@EID", SqlDbType.Int, 0, eid);
            AddParameter("@AID", SqlDbType.Int, 0, aid);
            AddParameter("@Response", SqlDbType.VarChar, 200, response);
            AddParameter("@Attachments", SqlDbType.VarChar, 300, strattachments);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStaffReponses");

            return ErrorMessage;
        }

        /// <summary>
        /// Looks up the attachments of one response by its id.
        /// </summary>
        public DataTable getResponseAttachments(int rid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RID", SqlDbType.Int, 0, rid);
            CmdCAP.CommandText = "uspGetResponseAttachments";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Looks up the attachments of one assignment by its id.
        /// </summary>
        public DataTable getAttachments(int aid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@AID", SqlDbType.Int, 0, aid);
            CmdCAP.CommandText = "uspGetAttachments";
            SetToDataTable();
            return dt;
        }

        #endregion

        #region AdjustFaculty

        /// <summary>
        /// Sends one subject id as SmallInt to uspFillSubjects.
        /// </summary>
        public DataTable fillSubjects(int subjectid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, subjectid);
            SqlCommandExecution(CommandType.StoredProcedure, "uspFillSubjects");
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Period is always sent. employeeid and departmentid are added only when above zero, so a
        /// zero or negative value drops that filter. This overload shares its name with
        /// showStaff(string) but calls a different procedure.
        /// </summary>
        public DataTable showStaff(int employeeid, int period, int departmentid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Period", SqlDbType.TinyInt, 0, period);
            if (employeeid > 0)
            {
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, employeeid);
            }

            if (departmentid > 0)
            {
                AddParameter("@DeptId", SqlDbType.TinyInt, 0, departmentid);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspShowStaff");
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Both the subject and the period are always sent; period must fit TinyInt.
        /// </summary>
        public DataTable showAdjustedStaff(int subjectid, int period)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, subjectid);
            AddParameter("@Period", SqlDbType.TinyInt, 0, period);
            CmdCAP.CommandText = "uspShowAdjustedStaff";
            SetToDataTable();
            return dt;
        }

        public string saveSubstituteFaculty(int period, string empcode, int newemployeeid, int oldsubjectid, int newsubjectid, int sno)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Period", SqlDbType.TinyInt, 0, period);
            AddParameter("@newEmployeeId", SqlDbType.SmallInt, 0, newemployeeid);
            AddParameter("@oldEmpCode", SqlDbType.VarChar, 20, empcode);
            AddParameter("@oldSubjectId", SqlDbType.SmallInt, 0, oldsubjectid);
            AddParameter("@newSubjectId", SqlDbType.SmallInt, 0, newsubjectid);
            if (sno > 0)
            {
                AddParameter("@SNo", SqlDbType.Int, 0, sno);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveSubstituteFaculty");
            return ErrorMessage;
        }

        /// <summary>
        /// Runs uspGetFacultyAbsentees for one employee id and returns DsCAP.
        /// </summary>
        public DataSet getFacultyAbsentees(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataSet("uspGetFacultyAbsentees");
            return DsCAP;
        }

        #endregion

        #region SetTypes

        /// <summary>
        /// Seat type ids are TinyInt, so only 0 to 255 fit.
        /// </summary>
        public string DeleteSeatType(int STypeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SeatTypeID", SqlDbType.TinyInt, 0, STypeId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteSeatType");
            return ErrorMessage;
        }

        /// <summary>
        /// The full name takes up to 100 characters and the short name up to 10.
        /// </summary>
        public string updateSeatType(int STypeId, string SeatType,string sname)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SeatType", SqlDbType.VarChar, 100, SeatType);
            AddParameter("@SeatTypeID", SqlDbType.TinyInt, 0, STypeId);
            AddParameter("@SName", SqlDbType.VarChar, 10, sname);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateSeatType");
            return ErrorMessage;
        }

        /// <summary>
        /// Sends the same two text values as updateSeatType, but without an id.
        /// </summary>
        public string insertSeatType(string SeatType, string sname)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SeatType", System.Data.SqlDbType.VarChar, 100, SeatType);
            AddParameter("@SName", SqlDbType.VarChar, 10, sname);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertSeatType");
            return ErrorMessage;
        }

        /// <summary>
        /// Lists every row GetSeatTypes returns; no parameters are sent.
        /// </summary>
        public DataTable GetSeatTypes()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "GetSeatTypes";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            SetToDataTable();
            return dt;
        }

        #endregion

        #region Fees Management

        /// <summary>
        /// Year is added only when positive, so 0 asks the procedure for results without a year
        /// filter. AdmnType is a single char sent as Char(1), and Batch is a full Int while the
        /// other ids are TinyInt.
        /// </summary>
        public DataTable getFeeTypesByBatch(int CourseId, int Batch, int Year,int SeatType, char AdmnType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", System.Data.SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", System.Data.SqlDbType.Int, 0, Batch);
            if (Year > 0)
            {
                AddParameter("@Year", System.Data.SqlDbType.TinyInt, 0, Year);
            }
            AddParameter("@SeatType", System.Data.SqlDbType.TinyInt, 0, SeatType);
            AddParameter("@AdmnType", System.Data.SqlDbType.Char, 1, AdmnType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspGetFeeTypesByBatch");
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Sends one course id and returns the year rows in dt.
        /// </summary>
        public DataTable getCourseYears(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspgetCourseYears");
            SetToDataTable();
            return dt;
        }

        #endregion

        #region Counselling

        /// <summary>
        /// The table is the return value, so the error text goes out through Error, copied from
        /// ErrorMessage after SetToDataTable runs.
        /// </summary>
        public DataTable getCounsellingStudentsByEmployee(int StaffId, out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            AddParameter("@StaffId", SqlDbType.Int, 0, StaffId);
            CmdCAP.CommandText = "uspGetCounStudentsByEmployeeId";
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// Each id is added only when above zero, so a caller can filter by staff, by student, by
        /// both, or by neither.
        /// </summary>
        public DataTable getCounsellingComments(int StaffId, int StdId, out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            if (StaffId > 0)
            {
                AddParameter("@StaffId", SqlDbType.Int, 0, StaffId);
            }
            if (StdId > 0)
            {
                AddParameter("@StdId", SqlDbType.Int, 0, StdId);
            }
            CmdCAP.CommandText = "uspGetCounsellingComments";
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        public DataSet GetStudentCounselings(int StudentId,bool ForProfile)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StdId", SqlDbType.Int, 0, StudentId);
            AddParameter("@forprofile", SqlDbType.Bit, 0, ForProfile);
            FillDataSet("uspGetCounsellingComments");
            return DsCAP;
        }

        /// <summary>
        /// Comments and student comments may each be up to 500 characters. CommentDate is text of
        /// up to 12 characters, and CommentId is always sent.
        /// </summary>
        public string InsertUpdateComments(int CommentId, int StudentId, int Staffid, string Comments, string StdComments, string CommentDate)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CommentId", SqlDbType.Int, 0, CommentId);
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@StaffId", SqlDbType.Int, 0, Staffid);
            AddParameter("@Comments", SqlDbType.VarChar, 500, Comments);
            // Only an exactly empty string skips @StdComments; a null value passes this test and
            // is added.
            if (StdComments != string.Empty)
            {
                AddParameter("@StdComments", SqlDbType.VarChar, 500, StdComments);
            }
            AddParameter("@CommentDate", SqlDbType.VarChar, 12, CommentDate);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateComments");
            
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes by comment id and returns ErrorMessage after clearing it.
        /// </summary>
        public string DeleteComments(int CommentId)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CommentId", SqlDbType.Int, 0, CommentId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteComments");

            return ErrorMessage;
        }

        /// <summary>
        /// Error sits before SemesterId in the signature, so callers pass the out argument in the
        /// middle. All four filters are always sent; BranchId goes as SmallInt.
        /// </summary>
        public DataTable getStudentsWithNoCounsStaffAssigned(int CourseId,int BranchId,int SectionId,out string Error,
            int SemesterId)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            CmdCAP.CommandText = "uspGetStudentsWithNoCounsStaffAssigned";
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        public DataSet getCounsellingReportByStudent(int CourseId,int BranchId,int SectionId,out string Error,
            int SemesterId,int StudentId)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SecId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@SemId", SqlDbType.TinyInt, 0, SemesterId);
            if (StudentId > 0)
            {
                AddParameter("@StdId", SqlDbType.Int, 0, StudentId);
            }
            FillDataSet("uspGetCounsellingDetailsByCourse");
            Error = ErrorMessage;
            return DsCAP;
        }

        /// <summary>
        /// Sends the employee id as SmallInt, and copies ErrorMessage to Error after FillDataSet.
        /// </summary>
        public DataSet getCounsellingReportByEmployee(int EmployeeId,out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            AddParameter("@EmpId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataSet("uspGetCounsellingDetailsByEmployee");
            Error = ErrorMessage;
            return DsCAP;
        }
        
        #endregion
    }
}
