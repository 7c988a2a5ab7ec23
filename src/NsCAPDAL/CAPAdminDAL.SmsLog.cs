/*
 * Selects students for SMS sending, logs sent messages, and reports on the SMS log by admin,
 * student and staff. Most methods start a new CmdCAP, add parameters via AddParameter and call
 * SetToDataTable, FillDataSet or SqlCommandExecution, returning the shared dt, DsCAP or
 * ErrorMessage. The log reports all call uspGetSMSLog, where @ReportFor picks A, S or E and
 * @ReportType picks G for a group listing or S for one code. SaveSMSLog is the only method here
 * that opens its own connection, and it bulk copies the caller's table without a transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// Both this and ShowStudents read uspGetStudentsToSendSMS, one by class and exam filters,
        /// the other by a single roll number.
        /// </summary>
        public DataTable SendMarksSMS(int CourseId, int BranchId, int SemesterId, int Section, int ExamId)
        {
            // A new SqlCommand on each call keeps parameters from an earlier call from reaching
            // this procedure.
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);

            CmdCAP.CommandText = "uspGetStudentsToSendSMS";

            SetToDataTable();

            return dt;
        }

        public DataTable ShowStudents(string RollNo)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspGetStudentsToSendSMS";
            SetToDataTable();

            return dt;
        }

        /// <summary>
        /// Bulk copies dtLog into tblSMSLog and returns an empty string on success or the exception
        /// message on failure.
        /// </summary>
        public string SaveSMSLog(DataTable dtLog)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // No transaction is passed, so rows already sent before a failure stay in
                    // tblSMSLog.
                    SqlBulkCopy objBulk = new SqlBulkCopy(ConCAP);
                    // Rows go in batches of 200, and the copy may run up to 300 seconds before
                    // timing out.
                    objBulk.BatchSize = 200;
                    objBulk.BulkCopyTimeout = 300;
                    objBulk.DestinationTableName = "tblSMSLog";
                    objBulk.WriteToServer(dtLog);

                }
                catch (Exception ex)
                {                    
                    ErrorMessage = ex.Message;
                }
            }

            return ErrorMessage; 
        }


        //***************************** Reports Section ******************** //


        public DataSet ShowSMSLog(string SendDate, string ToDate)
        {
            // Group listing for ReportFor A across the date range, returned as a DataSet through
            // FillDataSet.
            CmdCAP = new SqlCommand();

            AddParameter("@ReportFor", SqlDbType.Char, 1, 'A');
            AddParameter("@ReportType", SqlDbType.Char, 1, 'G');
            AddParameter("@SendDate", SqlDbType.SmallDateTime, 0, SendDate);
            AddParameter("@ToDate", System.Data.SqlDbType.SmallDateTime, 0, ToDate);
            FillDataSet("uspGetSMSLog");

            return DsCAP;
        }

        public DataTable ShowSMSLog(string SendDate, string Code, string ToDate)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@ReportFor", SqlDbType.Char, 1, 'A');
            AddParameter("@ReportType", SqlDbType.Char, 1, 'S');
            AddParameter("@SendDate", SqlDbType.SmallDateTime, 0, SendDate);
            AddParameter("@ToDate", System.Data.SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@Code", SqlDbType.VarChar, 20, Code);

            CmdCAP.CommandText = "uspGetSMSLog";
            SetToDataTable();
            return dt;

        }

        /*----------------------------------------
         *  SMS Log of Students 
         * ---------------------------------------- */
        public DataTable ShowSMSLogbyStudent(string SendDate, int CourseId, int BranchId, int SemesterId, string ToDate)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@ReportFor", SqlDbType.Char, 1, 'S');
            AddParameter("@ReportType", SqlDbType.Char, 1, 'G');
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // BranchId is sent only when positive; SemesterId is sent for 0 and above.
            if(BranchId > 0)
               AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            if(SemesterId >= 0)
                AddParameter("@SemesterId", System.Data.SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SendDate", SqlDbType.SmallDateTime, 0, SendDate);
            AddParameter("@ToDate", System.Data.SqlDbType.SmallDateTime, 0, ToDate);

            CmdCAP.CommandText = "uspGetSMSLog";
            SetToDataTable();

            return dt;
        }

        public DataTable ShowSMSLogbyStudent(string SendDate, string RollNo, string ToDate)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@ReportFor", SqlDbType.Char, 1, 'S');
            AddParameter("@ReportType", SqlDbType.Char, 1, 'S');
            AddParameter("@Code", SqlDbType.VarChar, 20, RollNo);
            AddParameter("@SendDate", SqlDbType.SmallDateTime, 0, SendDate);
            AddParameter("@ToDate", System.Data.SqlDbType.SmallDateTime, 0, ToDate);

            CmdCAP.CommandText = "uspGetSMSLog";
            SetToDataTable();

            return dt;
        }

        /*----------------------------------------
         *  SMS Log of Employees 
         * ---------------------------------------- */
        public DataTable ShowSMSLogbyStaff(string SendDate, int DepartmentId, string ToDate)
        {
            CmdCAP = new SqlCommand();


            AddParameter("@ReportFor", SqlDbType.Char, 1, 'E');
            AddParameter("@ReportType", SqlDbType.Char, 1, 'G');
            // A DepartmentId of 0 or below sends no @DepartmentId.
            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@SendDate", SqlDbType.SmallDateTime, 0, SendDate);
            AddParameter("@ToDate", System.Data.SqlDbType.SmallDateTime, 0, ToDate);

            CmdCAP.CommandText = "uspGetSMSLog";
            SetToDataTable();

            return dt;
        }

        public DataTable ShowSMSLogbyStaff(string SendDate, string EmployeeCode, string ToDate)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@ReportFor", SqlDbType.Char, 1, 'E');
            AddParameter("@ReportType", SqlDbType.Char, 1, 'S');
            AddParameter("@Code", SqlDbType.VarChar, 20, EmployeeCode);
            AddParameter("@SendDate", SqlDbType.SmallDateTime, 0, SendDate);
            AddParameter("@ToDate", System.Data.SqlDbType.SmallDateTime, 0, ToDate);

            CmdCAP.CommandText = "uspGetSMSLog";
            SetToDataTable();

            return dt;
        }

        /* ***************Sr Dean Academics Reports****************** */


        // Give == ReportBy - Department ID or User Group ID

        // ReportType	: c-Count, D-Details

        public DataTable GetSMSSentCount(char ReportBy, string FromDate, string ToDate)
        {
            // SmallDateTime holds minutes, so appending 11:59 PM makes @todate run to the last
            // minute of the given day; a date D is sent as "D 11:59 PM".
            ToDate = ToDate + " 11:59 PM";
            CmdCAP = new SqlCommand();

            AddParameter("@reportby", SqlDbType.Char, 1, ReportBy);
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            // Report type C asks for counts; the details overload below sends D instead.
            AddParameter("@reporttype", SqlDbType.Char, 1, 'C');
            
            CmdCAP.CommandText = "uspgetsmscountbydepartment";

            SetToDataTable();

            return dt;


        }

        public DataTable GetSMSSentDetails(char ReportBy, string FromDate, string ToDate, int SenderId)
        {
            ToDate = ToDate + " 11:59 PM";
            CmdCAP = new SqlCommand();

            AddParameter("@reportby", SqlDbType.Char, 1, ReportBy);
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@reporttype", SqlDbType.Char, 1, 'D');
            AddParameter("@primaryid", SqlDbType.SmallInt, 0, SenderId);

            CmdCAP.CommandText = "uspgetsmscountbydepartment";

            SetToDataTable();

            return dt;


        }

        public string SaveSMSLog_AttendanceMarks(char SMSFor, int BranchId, int SemesterId, int SectionId, int ExamId, int UserId, string DateOfAttendnace)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SMSFor", SqlDbType.Char, 1, SMSFor);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            if (ExamId > 0)
                AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, UserId);
            if (DateOfAttendnace != string.Empty)
                AddParameter("@DateOfAttendance", SqlDbType.VarChar, 11, DateOfAttendnace);

            SqlCommandExecution(CommandType.StoredProcedure, "uspinsertSMSLog");

            return ErrorMessage;
        }

        /// <summary>
        /// Two overloads read send status, either by exam (omitted when ExamId is 0 or less) or by
        /// attendance date.
        /// </summary>
        public DataTable ShowSMSSendStatus(char SMSFor, int BranchId, int SemesterId, int SectionId, int ExamId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SMSFor", SqlDbType.Char, 1, SMSFor);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            if (ExamId > 0)
                AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);

            CmdCAP.CommandText = "uspGetSMSSendStatus";
            SetToDataTable();

            return dt;

        }

        public DataTable ShowSMSSendStatus(char SMSFor, int BranchId, int SemesterId, int SectionId, string DateOfAttendance)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SMSFor", SqlDbType.Char, 1, SMSFor);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@DateOfAttendance", SqlDbType.VarChar, 11, DateOfAttendance);

            CmdCAP.CommandText = "uspGetSMSSendStatus";
            SetToDataTable();

            return dt;
        }

        /// <summary>
        /// DeleteQuery runs as a text command exactly as passed, so the caller supplies the whole
        /// statement.
        /// </summary>
        public string DeleteSMSLogs(string DeleteQuery)
        {
            CmdCAP = new SqlCommand();
            SqlCommandExecution(CommandType.Text, DeleteQuery);
            return ErrorMessage;
        }
    }
}
