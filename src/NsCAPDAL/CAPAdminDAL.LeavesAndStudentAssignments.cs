/*
 * Database calls for leave requests and approvals, substitute and class-adjustment requests,
 * counsellor assignment and student assignments, all built around the shared command field CmdCAP.
 * Every method starts by replacing CmdCAP with a new SqlCommand and adding parameters through
 * AddParameter. Most then hand off to one of three helpers: SetToDataTable followed by a return of
 * dt, FillDataSet followed by a return of DsCAP, or SqlCommandExecution followed by a return of
 * ErrorMessage as the error text. SaveCounsAssignedStudents and approveFacultyRequest instead open
 * their own connection and transaction. Because CmdCAP, dt, DsCAP, ErrorMessage, ConCAP and
 * tranCAP are instance fields, calls on one instance must run one at a time, and each result is
 * read from whatever field the last call left. Most optional filters are left out of the parameter
 * list rather than sent with a placeholder value.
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
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// Optional filters: BranchId and SectionId are sent only when positive, so SecId = 0 lists
        /// every section.
        /// </summary>
        public DataTable getStudentsWithCounsStaffAssigned(int CId, int BId, int SId, int SecId, int StaffId)
        {
            // Replacing CmdCAP drops any parameters left from an earlier call. AddParameter then
            // fills this new command, so the new command must exist before the first AddParameter.
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.Int, 0, CId);
            if (BId > 0)
            {
                AddParameter("@BranchId", SqlDbType.Int, 0, BId);
            }
            AddParameter("@SemesterId", SqlDbType.Int, 0, SId);
            if (SecId > 0)
            {
                AddParameter("@SectionId", SqlDbType.Int,0, SecId);
            }
            AddParameter("@StaffId", SqlDbType.Int, 0, StaffId);
            CmdCAP.CommandText = "uspGetStudentsWithCounsStaffAssigned";

            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Replaces one staff member's counselling rows for one class. The matching rows are
        /// deleted and the rows of dtAssignedStudents are then bulk-inserted. Both steps run under
        /// one transaction, so either both take effect or neither does. The method returns an empty
        /// string on success. Failures inside the try block come back as the exception text instead
        /// of being thrown.
        /// </summary>
        public string SaveCounsAssignedStudents(DataTable dtAssignedStudents,int StaffId, int CourseId, int BranchId, int SemesterId, int Section)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // This is set explicitly because this command is inline SQL rather than a stored
            // procedure name.
            CmdCAP.CommandType = CommandType.Text;
            // The subquery limits the delete to students whose tblrollnumbers row matches all four
            // class ids. Rows this staff member holds for other classes are left untouched. All
            // five values are bound as parameters, not spliced into the text.
            CmdCAP.CommandText = "delete from tblStudentCounselling where StaffId=@StaffId and studentid in(select studentid from tblrollnumbers where cid=@CourseId and branchid=@BranchId and semesterid=@SemesterId and sectionid=@SectionId)";
            CmdCAP.Parameters.Add("@StaffId", SqlDbType.Int).Value = StaffId;
            CmdCAP.Parameters.Add("@CourseId", SqlDbType.Int).Value = CourseId;
            CmdCAP.Parameters.Add("@BranchId", SqlDbType.Int).Value = BranchId;
            CmdCAP.Parameters.Add("@SemesterId", SqlDbType.Int).Value = SemesterId;
            CmdCAP.Parameters.Add("@SectionId", SqlDbType.Int).Value = Section;

            // The using block disposes the connection even after a failure, and disposing it also
            // ends any transaction still open on it. ConCAP keeps referring to the disposed
            // connection afterwards.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    // A command run on a connection that has a pending local transaction must have
                    // its Transaction set, or SqlClient throws instead of executing.
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // With an empty table only the delete runs, which clears this staff member's
                    // assignments for the whole class.
                    if (dtAssignedStudents.Rows.Count > 0)
                    {
                        // With no ColumnMappings, SqlBulkCopy matches columns by position, so
                        // dtAssignedStudents must hold its columns in the same order as
                        // tblStudentCounselling. CheckConstraints makes the server enforce table
                        // constraints during the copy, which bulk copy otherwise skips. Passing
                        // tranCAP puts the insert in the same transaction as the delete.
                        SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                        // Rows go to the server 60 at a time. A failure in a later batch still
                        // undoes the earlier ones, because every batch runs inside tranCAP.
                        sbc.BatchSize = 60;
                        sbc.DestinationTableName = "tblStudentCounselling";
                        sbc.WriteToServer(dtAssignedStudents);
                    }
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // SqlTransaction.Connection becomes null once the transaction has been
                    // committed or rolled back. This check therefore skips Rollback after Commit
                    // has already run. It also skips Rollback when tranCAP still holds a finished
                    // transaction from an earlier call because Open or BeginTransaction failed
                    // here.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        public string InsertUpdateSpecialization(char Mode, int SerialNo, string Specialization)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            // SerialNo goes out as SmallInt, so it must stay within -32768 to 32767. Mode is a
            // single character whose meaning is decided by uspsavespecialization.
            AddParameter("@serialno", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@specialization", SqlDbType.VarChar, 50, Specialization);
            SqlCommandExecution(CommandType.StoredProcedure, "uspsavespecialization");
            return ErrorMessage;
        }

        public DataTable GetSpecializations()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspgetspecializations";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This overload takes only the employee id and returns one table. The five-argument
        /// overload further down reads a report procedure into a DataSet instead.
        /// </summary>
        public DataTable showSubstituteRequests(int eid)
        {
            CmdCAP = new SqlCommand();

            // Employee ids go out as SmallInt here and in most methods below, so ids above 32767
            // don't fit.
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            CmdCAP.CommandText = "uspShowSubstituteRequests";

            SetToDataTable();
            return dt;
        }

        public string acceptRequest(int ID, int SubjectId)
        {
            CmdCAP = new SqlCommand();
            ErrorMessage = "";

            AddParameter("@ID", SqlDbType.Int, 0, ID);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspAcceptRequest");

            return ErrorMessage;
        }

        public DataTable showEmployeeLeaves(int eid, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            // Dates are sent only as a pair. If either FromDate or ToDate is empty, neither is
            // added, so a one-sided range can't be requested.
            if (FromDate != string.Empty && ToDate != string.Empty)
            {
                AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
                AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            }
            CmdCAP.CommandText = "uspShowEmployeeLeaves";

            SetToDataTable();
            return dt;            
        }

        public DataSet showClassAdjustments(int slno)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@Slno", SqlDbType.Int, 0, slno);
             CmdCAP.CommandText = "uspGetClassAdjustments";

             FillDataSet("uspGetClassAdjustments");
            return DsCAP;
        }

        /// <summary>
        /// All four values go out as single parameters. Any list of leave ids or statuses packed
        /// into lids or strstatus has to fit in 100 characters, and the remarks in 500.
        /// </summary>
        public string saveHODRemarks(int eid, string lids, string hodremarks, string strstatus)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@LIDs", SqlDbType.VarChar, 100, lids);
            AddParameter("@Remarks", SqlDbType.VarChar, 500, hodremarks);
            AddParameter("@Status", SqlDbType.VarChar, 100, strstatus);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveHODRemarks");            

            return ErrorMessage;
        }

        public DataTable getClasses(int eid, string fromdate, string todate, string fn, string an)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@FDate", SqlDbType.VarChar, 11, fromdate);
            // todate, fn and an have Equals called on them, so none of them may be null. fromdate
            // is always sent.
            if (!todate.Equals(""))
            {
                AddParameter("TDate", SqlDbType.VarChar, 11, todate);
            }
            // A "0" in fn or an leaves that half-day flag out, and any other single character is
            // sent as is. For example, fn "1" with an "0" sends only @FN.
            if (!fn.Equals("0"))
            {
                AddParameter("@FN", SqlDbType.Char, 1, fn);
            }
            if (!an.Equals("0"))
            {
                AddParameter("@AN", SqlDbType.Char, 1, an);
            }
            CmdCAP.CommandText = "uspGetClasses";
            SetToDataTable();
            return dt;
        }    
        
        public DataTable showDeptStaff(int deptid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DeptId", SqlDbType.TinyInt, 0, deptid);
            CmdCAP.CommandText = "uspGetDeptStaff";

            SetToDataTable();
            return dt;
        }

        public string saveSubstitureRequest(string stremployees, string strperiods, string strsubjects, string date, string strdates, int eid, string strsections)
        {
            ErrorMessage = "";

            CmdCAP = new SqlCommand();
            AddParameter("@Employees", SqlDbType.VarChar, 100, stremployees);
            AddParameter("@Periods", SqlDbType.VarChar, 100, strperiods);
            AddParameter("@Subjects", SqlDbType.VarChar, 100, strsubjects);
            // Exactly one date form is sent. A non-null date sends the single @Date value. A null
            // date sends strdates instead, up to 300 characters. The employee, period, subject and
            // section lists are each one VarChar(100) string.
            if (date != null)
            {
            AddParameter("@Date", SqlDbType.VarChar, 11, date);
            }
            else
            {
                AddParameter("Dates", SqlDbType.VarChar, 300, strdates);
            }
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@sections", SqlDbType.VarChar, 100, strsections);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveSubstituteRequest");            
            
            return ErrorMessage;
        }

        public DataSet getFacultyRequests(int eid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            CmdCAP.CommandText = "uspGetFacultyRequests";

            FillDataSet("uspGetFacultyRequests");

            return DsCAP;
        }

        /// <summary>
        /// Runs uspFacultyRequestApproval in its own connection and transaction, committing only if
        /// the procedure finishes without an exception. It returns an empty string or the exception
        /// text.
        /// </summary>
        public string approveFacultyRequest(int id, char desig)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@ID", SqlDbType.Int, 0, id);
            AddParameter("@Desig", SqlDbType.Char, 1, desig);
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspFacultyRequestApproval";
                    CmdCAP.ExecuteNonQuery();
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // This is the same guard as in SaveCounsAssignedStudents: Rollback is skipped
                    // once the transaction has already completed.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = ex.Message;                     
                }
            }
            return ErrorMessage;
        }

        public DataSet fillBranchSemesterSections(int courseid, int eid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, courseid);
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            SqlCommandExecution(CommandType.StoredProcedure, "uspGetBranchSemesterSections");
            FillDataSet("uspGetBranchSemesterSections");

            return DsCAP;
        }

        public DataTable getSections(int courseid, int branchid, int semesterid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, courseid);
            // Branch is optional here by the positive-only rule. Course and semester are TinyInt,
            // so values outside 0 to 255 don't fit.
            if(branchid > 0){            
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, branchid);
            }
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, semesterid);
            CmdCAP.CommandText = "uspGetSemesterSections";

            SetToDataTable();
            return dt;
        }

        public DataSet getStudents(int courseid, int branchid, int semesterid, int sectionid, int eid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, courseid);
            // Here BranchId is always sent. A -1 is turned into 0 first, because a TinyInt
            // parameter can't hold a negative value. For example, branchid -1 goes out as 0 and
            // branchid 3 as 3.
            if (branchid == -1)
            {
                branchid = 0;
            }
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, branchid);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, semesterid);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, sectionid);
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            FillDataSet("uspGetStudentsData");

            return DsCAP;
        }

        public string saveStudentsAssignments(int anumber, string strattachments, string strstudents, string assignment, int eid, int subjectid, string duedate)
        {
            ErrorMessage = "";
            
            CmdCAP = new SqlCommand();

            // The attachment and student lists are each packed into one string, limited to 200 and
            // 500 characters. The assignment text is limited to 300 characters.
            AddParameter("@ANumber", SqlDbType.Int, 0, anumber);
            AddParameter("@Attachments", SqlDbType.VarChar, 200, strattachments);
            AddParameter("@Students", SqlDbType.VarChar, 500, strstudents);
            AddParameter("@Assignment", SqlDbType.VarChar, 300, assignment);
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, subjectid);
            // The due date travels as VarChar(11) text, not a date type, so its format must be one
            // the procedure can read.
            AddParameter("@DueDate", SqlDbType.VarChar, 11, duedate);

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStudentsAssignments");

            return ErrorMessage;
        }

        public DataTable getStudentsDetails(int courseid, int branchid, int semesterid, int sectionid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, courseid);             
            // Here 0 is the value that leaves BranchId out. Any other value, -1 included, is sent.
            if(branchid!=0){
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, branchid);
            }
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, semesterid);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, sectionid);            
            CmdCAP.CommandText = "uspGetStudents";

            SetToDataTable();
            return dt;
        }

        public DataSet showStudentAssignments(int eid, int studentid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@StudentId", SqlDbType.Int, 0, studentid);
            CmdCAP.CommandText = "uspGetStudentAssignments";
           
            FillDataSet("uspGetStudentAssignments");

            return DsCAP;
        }

        public DataTable showSubjectAssignments(int studentid,int subjectid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StudentId", SqlDbType.Int, 0, studentid);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, subjectid);
            CmdCAP.CommandText = "uspGetSubjectAssignments";

            SetToDataTable();
            return dt;
        }

        public DataSet showStaffLeaves(int eid, string fdate, string tdate, int deptid, int staffid, int statusid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            // The date range is always sent. deptid and staffid use -1 to leave their filter out,
            // and statusid is always sent as TinyInt.
            AddParameter("@FDate", SqlDbType.VarChar, 11, fdate);
            AddParameter("@TDate", SqlDbType.VarChar, 11, tdate);
            if(deptid != -1)
            {
                AddParameter("@DID", SqlDbType.SmallInt, 0, deptid);
            }
            if(staffid != -1)
            {
                AddParameter("@StaffId", SqlDbType.SmallInt, 0, staffid);
            }
            AddParameter("@StatusId", SqlDbType.TinyInt, 0, statusid);

            FillDataSet("uspStaffLeavesReport");
            return DsCAP;
        }

        public DataTable showLeaves(int eid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            CmdCAP.CommandText = "uspShowLeaveHistory";

            SetToDataTable();
            return dt;
        }

        public DataTable getLeaveDetails(int eid, int lid, string type, out char LevelType)
        {
            // LevelType starts as '-' for two reasons: an out parameter must be assigned, and this
            // value is also sent as the input of the two-way @leveltype parameter.
            LevelType = '-';
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@LID", SqlDbType.Int, 0, lid);
            AddParameter("@Type", SqlDbType.Char, 1, type);
            AddParameter("@leveltype", SqlDbType.Char, 1, LevelType);
            // The direction must be set before SetToDataTable runs the command, or no value is
            // copied back into the parameter.
            CmdCAP.Parameters["@leveltype"].Direction = ParameterDirection.InputOutput; 
            CmdCAP.CommandText = "uspGetLeaveDetails";

            SetToDataTable();
            // A NULL from the procedure leaves LevelType at '-'. Any other value is converted to a
            // char.
            if (CmdCAP.Parameters["@leveltype"].Value != DBNull.Value)
            {
                LevelType = Convert.ToChar(CmdCAP.Parameters["@leveltype"].Value);
            }
            return dt;
        }

        public DataSet checkLeave(int eid,int leaveid,string fromdate,string todate,string fn,string an, out int slno, out int result)
        {
            // Both out values start at 0 and stay 0 whenever the procedure leaves the matching
            // parameter NULL.
            slno = 0;
            result = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@LeaveId", SqlDbType.Int, 0, leaveid);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, fromdate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, todate);
            AddParameter("@FN", SqlDbType.Char, 1, fn);
            AddParameter("@AN", SqlDbType.Char, 1, an);
            AddParameter("@Serialno", SqlDbType.Int,0,null);
            AddParameter("@Result", SqlDbType.Int, 0, null);
            // @Serialno and @Result are made two-way so that uspCheckLeave can write slno and
            // result back. The procedure's return value gets its own RetVal parameter.
            CmdCAP.Parameters["@Serialno"].Direction = ParameterDirection.InputOutput;            
            SqlParameter retval = CmdCAP.Parameters.Add("RetVal", SqlDbType.Int);
            retval.Direction = ParameterDirection.ReturnValue;
            CmdCAP.Parameters["@Result"].Direction = ParameterDirection.InputOutput;
            retval.Direction = ParameterDirection.ReturnValue;
            FillDataSet("uspCheckLeave");
            // Output values are only available after FillDataSet has run the command. Reading them
            // earlier would return the null inputs.
            if (CmdCAP.Parameters["@Serialno"].Value != DBNull.Value)
            {
                slno = Convert.ToInt32(CmdCAP.Parameters["@Serialno"].Value);
            }
            if (CmdCAP.Parameters["@Result"].Value != DBNull.Value)
            {
               result=Convert.ToInt32(CmdCAP.Parameters["@Result"].Value);
            }
            return DsCAP;
        }

        public string cancelLeave(int slno)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            AddParameter("@Slno", SqlDbType.Int, 0, slno);
            SqlCommandExecution(CommandType.StoredProcedure, "uspCancelLeave");
            return ErrorMessage;
        }

        /// <summary>
        /// Several serial numbers go out together as one VarChar(100) string. cancelApprovedLeave
        /// below takes a single number instead.
        /// </summary>
        public string cancelApprovedLeaves(string serialnos)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            AddParameter("@Slnos", SqlDbType.VarChar,100, serialnos);
            SqlCommandExecution(CommandType.StoredProcedure, "uspCancelApprovedLeaves");
            return ErrorMessage;
        }

        public DataTable GetEmployeeCourses(int eid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            CmdCAP.CommandText = "uspShowEmployeeCourses";

            SetToDataTable();
            return dt;
        }

        public DataSet getStudentsAssignments(int courseid, int branchid, int semesterid, int sectionid, int subjectid, int eid)
        {
            CmdCAP = new SqlCommand();
            // All six filters are always sent here. BranchId has no optional case, unlike most
            // other methods in this class.
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, courseid);    
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, branchid);
                        
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, semesterid);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, sectionid);
            AddParameter("SubjectId", SqlDbType.SmallInt, 0, subjectid);
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);            
            CmdCAP.CommandText = "uspGetStudentsAssignments";

            FillDataSet("uspGetStudentsAssignments");

            return DsCAP;
        }

        public string deleteStudentsAssigments(string anumbers)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // Assignment numbers to delete are packed into one VarChar(100) string.
            AddParameter("@ANumbers", SqlDbType.VarChar, 100, anumbers);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteStudentsAssigments");

            return ErrorMessage;
        }

        public DataTable showAssignmentDetails(int anumber)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ANumber", SqlDbType.Int, 0, anumber);
            CmdCAP.CommandText = "uspGetAssignmentDetails";

            SetToDataTable();
            return dt;
        }

        public DataTable showAssignedStudents(int anumber, int type)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ANumber", SqlDbType.Int, 0, anumber);
            AddParameter("@Type", SqlDbType.TinyInt, 0, type);
            CmdCAP.CommandText = "uspGetAssignedStudents";
            SetToDataTable();
            return dt;
        }

        public string SaveAssignmentRemarks(int _anumber, string strstudents, string strremarks, string strmarks, string remarks, string marks)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            // Two independent blocks follow. Per-student remarks and marks go as the packed
            // @strRemarks and @strMarks when strremarks is non-empty. One shared remark and mark
            // go as @Remarks and @Marks when remarks is non-empty. Both blocks, one of them or
            // neither may be sent. strremarks and remarks must not be null.
            AddParameter("@ANumber", SqlDbType.Int, 0, _anumber);
            AddParameter("@StudentIds", SqlDbType.VarChar, 500, strstudents);
            if (!strremarks.Equals(""))
            {
                AddParameter("@strRemarks", SqlDbType.VarChar , 2000,strremarks);
                AddParameter("@strMarks", SqlDbType.VarChar, 200, strmarks);
            }
            if (!remarks.Equals(""))
            {
                AddParameter("@Remarks", SqlDbType.VarChar, 200, remarks);
                // marks is parsed before any database call, so non-numeric text throws
                // FormatException straight to the caller rather than coming back in ErrorMessage.
                // The value is then sent as TinyInt, which holds only 0 to 255: "15" passes as 15,
                // while "300" parses but does not fit.
                int s = Convert.ToInt16(marks);
                AddParameter("@Marks", SqlDbType.TinyInt, 0, s);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveAssignmentRemarks");

            return ErrorMessage;
        }        

        public DataSet showSubstituteRequests(int eid, string fdate, string tdate, int deptid, int staffid)
        {
            CmdCAP = new SqlCommand();

            // The date range is always sent. deptid and staffid use -1 to leave their filter out,
            // the same rule as showStaffLeaves.
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@FDate", SqlDbType.VarChar, 11, fdate);
            AddParameter("@TDate", SqlDbType.VarChar, 11, tdate);
            if (deptid != -1)
            {
                AddParameter("@DID", SqlDbType.SmallInt, 0, deptid);
            }
            if (staffid != -1)
            {
                AddParameter("@StaffId", SqlDbType.SmallInt, 0, staffid);
            }
            CmdCAP.CommandText = "uspSubstituteRequestsReport";
            FillDataSet("uspSubstituteRequestsReport");
            return DsCAP;
        }

        public DataTable showDepartments()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspShowDepartments";
            SetToDataTable();
            return dt;
        }

        public DataTable showAllStaff(int deptid)
        {
            CmdCAP = new SqlCommand();
            // -1 leaves @DID out. Any other value goes out as TinyInt, so it must be within 0 to
            // 255.
            if(deptid != -1)
            {
            AddParameter("@DID", SqlDbType.TinyInt, 0, deptid);
            }
            CmdCAP.CommandText = "uspShowAllStaff";

            SetToDataTable();
            return dt;
        }

        public DataTable showApprovedLeaves(int eid)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            CmdCAP.CommandText = "uspShowApprovedLeaves";

            SetToDataTable();
            return dt; 
        }

        public string saveHODComments(string lids, string hodremarks, string status,char desig)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            // desig is the only single-character value. The leave ids, remarks and status go as
            // strings of up to 100, 1000 and 500 characters.
            AddParameter("@LIds", SqlDbType.VarChar, 100, lids);
            AddParameter("@Remarks", SqlDbType.VarChar, 1000, hodremarks);
            AddParameter("@Status", SqlDbType.VarChar, 500,status);
            AddParameter("@Desig", SqlDbType.Char, 1, desig);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveHODComments");

            return ErrorMessage;
        }

        /// <summary>
        /// Returns nothing, so a caller gets no error text back from this method the way it does
        /// from the string-returning savers.
        /// </summary>
        public void saveAttachments(int serialno, string attachments)
        {            
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, serialno);
            AddParameter("@Attachments", SqlDbType.VarChar, 500, attachments);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveAttachments");            
        }

        public string saveRequest(int leaveid, int eid, string fromdate, string todate, string fn, string an, string reason, string attachments)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // fn and an go as single characters, and the reason and attachments as strings of up
            // to 1000 and 500 characters.
            AddParameter("@LID", SqlDbType.Int, 0, leaveid);
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, fromdate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, todate);
            AddParameter("@FN", SqlDbType.Char, 1, fn);
            AddParameter("@AN", SqlDbType.Char, 1, an);
            AddParameter("@Reason", SqlDbType.VarChar, 1000, reason);
            AddParameter("@Attachments", SqlDbType.VarChar, 500, attachments);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveReason");

            return ErrorMessage;
        }

        public DataTable showAssignmentsForStudent(string rollno)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, rollno);
            CmdCAP.CommandText = "uspGetAssignmentsForStudent";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns the procedure's table as is. Reading a number out of it is left to the caller.
        /// </summary>
        public DataTable getNextResponseNumber()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetNextResponseNumber";
            SetToDataTable();
            return dt;
        }

        public string saveStudentsResponses(int anumber, string rollno, int rnumber, string strattachments, string remarks)
        {
            ErrorMessage = ""; 
            CmdCAP = new SqlCommand();
            AddParameter("@ANumber", SqlDbType.Int, 0, anumber);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, rollno);
            // rnumber is supplied by the caller rather than produced here.
            AddParameter("@RNumber", SqlDbType.Int, 0, rnumber);
            AddParameter("@Attachments", SqlDbType.VarChar, 200, strattachments);
            AddParameter("@Notes", SqlDbType.VarChar, 200, remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStudentResponse");
            return ErrorMessage;
        }

        public DataTable getStudentAssignmentsReport(string rollno)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, rollno);
            CmdCAP.CommandText = "uspGetStudentAssignmentsReport";
            SetToDataTable();
            return dt;
        }

        public DataTable ShowSubjects(string Date, int CourseId, int BranchId, int SemesterId, string Regulation)
        {
            CmdCAP = new SqlCommand();
            // CommandText is set before the parameters here. The order doesn't matter, since
            // nothing runs until SetToDataTable.
            CmdCAP.CommandText = "uspShowSubjects";
            AddParameter("@EDate", SqlDbType.VarChar, 11, Date);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // BranchId is optional by the positive-only rule. The regulation goes as VarChar(5).
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }            
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Regulation", SqlDbType.VarChar,5, Regulation);
            SetToDataTable();
            return dt;
        }

        public DataTable getMaxStudentsAssignmentNumber()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetMaxStudentsAssignmentNumber";
            SetToDataTable();
            return dt;
        }
       
        public string cancelApprovedLeave(int slno)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@Slno", SqlDbType.Int, 0, slno);
            SqlCommandExecution(CommandType.StoredProcedure, "uspCancelApprovedLeave");
            return ErrorMessage;
        }

        /// <summary>
        /// This differs from ShowSubjects only by letter case. It takes a student id and calls a
        /// different procedure.
        /// </summary>
        public DataTable showSubjects(int studentid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StudentId", SqlDbType.Int, 0, studentid);
            CmdCAP.CommandText = "uspGetSubjectsbyStudent";
            SetToDataTable();
            return dt;
        }

        public DataTable getSubjects(int subjectid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, subjectid);
            CmdCAP.CommandText = "uspfillSubjects";
            SetToDataTable();
            return dt;
        }

        public DataSet getDailyAbsentees(int eid, string date, int courseid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EID", SqlDbType.SmallInt, 0, eid);
            AddParameter("@ADate", SqlDbType.VarChar, 11, date);
            // courseid is optional by the positive-only rule. The date is sent as VarChar(11)
            // text.
            if (courseid > 0)
            {
                AddParameter("@courseid", SqlDbType.TinyInt, 0, courseid);
            }
            CmdCAP.CommandText = "uspGetDailyAbsentees";
            FillDataSet("uspGetDailyAbsentees", 300);

            return DsCAP;
        }
    }
}
