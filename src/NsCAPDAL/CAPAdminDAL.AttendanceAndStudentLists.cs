/*
 * Data-access methods for attendance, branch sections, exam schedules, supply marks, student
 * lists, transfers and agents, all working through the shared CmdCAP command and the result fields
 * of CAPAdminDAL. Each public method first replaces CmdCAP with a new SqlCommand, then calls
 * AddParameter (which adds to CmdCAP, as the later reads of CmdCAP.Parameters show), and only then
 * runs it through SetToDataTable, FillDataSet or SqlCommandExecution. Results are read back from
 * the instance fields dt, DsCAP and ErrorMessage, so each call overwrites what the previous one
 * left there. Many filters are sent only when meaningful: several ids only above zero, semesters
 * at zero or more, and 'A', "" or "-" meaning no filter. Three save methods instead open their own
 * connection from ConStrng and run a SqlBulkCopy together with plain commands inside one
 * transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// Reads only the first row of tblAcadamicYear. Both outputs stay 0 when the query yields
        /// no table or no rows, so callers can treat 0 as "no academic year saved".
        /// </summary>
        public void GetAcadamicYear(out int FromYear, out int ToYear)
        {
            FromYear = 0;
            ToYear = 0;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "Select FromYear,ToYear From tblAcadamicYear";
            // The Text command type is passed explicitly because CommandText here is an inline
            // query rather than a procedure name, unlike the methods that call the parameterless
            // overload.
            this.SetToDataTable(CommandType.Text);
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                // Convert.ToInt16 limits the stored years to the Int16 range; the result is
                // widened to int for the out parameters.
                FromYear = Convert.ToInt16(dt.Rows[0]["FromYear"]);
                ToYear = Convert.ToInt16(dt.Rows[0]["ToYear"]);
            }
        }

        /// <summary>
        /// Returns ErrorMessage as SqlCommandExecution leaves it, so callers test for an empty
        /// string rather than catch exceptions.
        /// </summary>
        public string SaveAcadamicYear(int FromYear, int ToYear)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@FromYear", SqlDbType.SmallInt, 0, FromYear);
            this.AddParameter("@ToYear", SqlDbType.SmallInt, 0, ToYear);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspSaveAcadamicYear");
            return this.ErrorMessage;
        }

        /// <summary>
        /// The branch filter is omitted for BranchId of 0 or less, while course and batch are
        /// always sent.
        /// </summary>
        public DataTable GetTCIssuesReport(int CourseId,int BranchId,int Batch)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                this.AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            this.AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            CmdCAP.CommandText = "uspGetTCIssuesReport";
            this.SetToDataTable();
            return dt;
        }

        /// <summary>
        /// FromDate decides whether a date range is sent at all: when it is "", neither date is
        /// added, so a ToDate given alone is ignored. The same uspShowAttendance procedure also
        /// serves the subject-wise and student-wise methods below, told apart only by which
        /// parameters are present.
        /// </summary>
        public DataSet GetClassAttendance(int CourseId, int BranchId, int SemesterId, int SectionId, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            this.AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            this.AddParameter("@SemesterId", SqlDbType.SmallInt, 0, SemesterId);
            this.AddParameter("@SectionId", SqlDbType.SmallInt, 0, SectionId);
            if (FromDate != "")
            {
                this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
                this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            }
            // The 180 is passed as FillDataSet's second argument here and in the other
            // uspShowAttendance calls, while most methods use the one-argument overload.
            this.FillDataSet("uspShowAttendance", 180);
            return DsCAP;
        }

        /// <summary>
        /// Course and branch are sent only above zero, but SemesterId is sent when it is 0 or more,
        /// so semester 0 counts as a real value and only a negative number leaves it out. Section
        /// and subject are always sent.
        /// </summary>
        public DataSet GetClassSubjectAttendance(int CourseId, int BranchId, int SemesterId, int SectionId, string FromDate, string ToDate, int SubjectId)
        {
            CmdCAP = new SqlCommand();
            if(CourseId > 0)
            {
                this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if(BranchId > 0)
            {
                this.AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if(SemesterId >= 0)
            {
                this.AddParameter("@SemesterId", SqlDbType.SmallInt, 0, SemesterId);
            }
            this.AddParameter("@SectionId", SqlDbType.SmallInt, 0, SectionId);
            if (FromDate != "")
            {
                this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
                this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            }
            this.AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            this.FillDataSet("uspShowAttendance", 180);
            return DsCAP;
        }

        /// <summary>
        /// The three out strings start as "" so they hold a value even when the procedure returns
        /// nothing for them. The procedure fills the attendance DataSet and also reports the
        /// student's course, branch and semester through output parameters.
        /// </summary>
        public DataSet GetStudentAttendance(string RollNo, string FromDate, string ToDate,out string CourseName,out string Branch,out string Semester,bool ExcludeOtherSubjects)
        {
            CourseName = "";
            Branch = "";
            Semester = "";
            CmdCAP = new SqlCommand();
            this.AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            if (FromDate != "")
            {
                this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
                this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            }
            // The output parameters are added with a null value and switched to Output below;
            // their sizes (20, 20 and 50) cap how much text the procedure can return in each.
            this.AddParameter("@CourseName", SqlDbType.VarChar, 20, null);
            this.AddParameter("@Branch", SqlDbType.VarChar, 20, null);
            this.AddParameter("@Semester", SqlDbType.VarChar, 50, null);
            this.AddParameter("@excludeothersubjects", SqlDbType.Bit, 0, ExcludeOtherSubjects);
            CmdCAP.Parameters["@CourseName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@Branch"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@Semester"].Direction = ParameterDirection.Output;
             this.FillDataSet("uspShowAttendance",180);
            // Output values are read only after FillDataSet returns, once the command has run. A
            // DBNull leaves the matching out string at "" instead of the text "".
            if (CmdCAP.Parameters["@CourseName"].Value != DBNull.Value)
            {
                CourseName = CmdCAP.Parameters["@CourseName"].Value.ToString();
            }
            if (CmdCAP.Parameters["@Branch"].Value != DBNull.Value)
            {
                Branch = CmdCAP.Parameters["@Branch"].Value.ToString();
            }
            if (CmdCAP.Parameters["@Semester"].Value != DBNull.Value)
            {
                Semester = CmdCAP.Parameters["@Semester"].Value.ToString();
            }
            return DsCAP;
        }

        /// <summary>
        /// Same date rule as the class methods: both dates are sent only when FromDate is not "".
        /// Here the subject is always sent together with the roll number.
        /// </summary>
        public DataSet GetStudentSubjectAttendance(string RollNo, string FromDate, string ToDate, int SubjectId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            if (FromDate != "")
            {
                this.AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
                this.AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            }
            this.AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            this.FillDataSet("uspShowAttendance", 180);
            return DsCAP;
        }

        /// <summary>
        /// ReturnMessage is copied from ErrorMessage right after the fill, so it carries any error
        /// text the fill left there.
        /// </summary>
        public DataSet GetStudentDaywiseAttendance(string RollNo, out string ReturnMessage)
        {
            ReturnMessage = string.Empty;
            CmdCAP = new SqlCommand();
            this.AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
            this.FillDataSet("uspgetstudentdaywiseattendance");
            ReturnMessage = ErrorMessage;
            return DsCAP;
        }

        /// <summary>
        /// All four filters are always sent here, with no skipping of zero or negative values.
        /// </summary>
        public DataTable ShowStudentsTotalAttendance(int CourseId, int BranchId, int SemesterId,int SectionId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@courseid", SqlDbType.TinyInt,0 , CourseId);
            this.AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            this.AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            this.AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            CmdCAP.CommandText = "uspshowstudenttotalattendance";
            this.SetToDataTable();
            return dt;
        }

        /// <summary>
        /// The mode is derived from SerialNo: 0 or less means insert ('I'), anything above means
        /// update ('U'). For example SerialNo 0 gives 'I' and SerialNo 5 gives 'U'; SerialNo is
        /// sent in both cases.
        /// </summary>
        public string SaveBranchSections(int SerialNo, int CourseId, int Batch, int BranchId, int NoOfSections)
        {
            CmdCAP = new SqlCommand();
            char Mode = 'I';
            if (SerialNo > 0)
            {
                Mode = 'U';
            }
            this.AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            this.AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            this.AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            this.AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            this.AddParameter("@NoOfSections", SqlDbType.TinyInt, 0, NoOfSections);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateBranchSections");
            return this.ErrorMessage;
        }

        /// <summary>
        /// Uses the same procedure as SaveBranchSections with mode 'D', sending only the serial
        /// number that identifies the row.
        /// </summary>
        public string DeleteBranchSections(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            this.AddParameter("@SerialNo",SqlDbType.SmallInt, 0,SerialNo);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateBranchSections");
            return this.ErrorMessage;
        }

        /// <summary>
        /// Course is always sent; batch and branch are added only when above zero, so 0 for either
        /// widens the result to all batches or branches.
        /// </summary>
        public DataTable GetBranchSections(int CourseId,int BranchId,int Batch)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (Batch > 0)
            {
                this.AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            if (BranchId > 0)
            {
                this.AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            CmdCAP.CommandText = "uspGetBranchSections";
            this.SetToDataTable();
            return dt;
        }

        /// <summary>
        /// SemesterId is sent only when 0 or more, so a negative value asks for credits of every
        /// semester.
        /// </summary>
        public DataTable GetSemesterCredits(int CourseId,int BranchId,int SemesterId,int Batch)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            this.AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            if (SemesterId >= 0)
            {
                this.AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            this.AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            CmdCAP.CommandText = "uspGetSemesterCredits";
            this.SetToDataTable();
            return dt;
        }
        
        /// <summary>
        /// Runs uspImportExamSchedule once per row of DtSubjects, which must have columns "EDate"
        /// and "SubjectId". The parameters are created once and only their values change per row,
        /// so the same CmdCAP is reused across all executions.
        /// </summary>
        public string ImportExamSchedule(int ExamId, string FromTime, string ToTime, string Regulation, DataTable DtSubjects)
        {
            CmdCAP = new SqlCommand();
            // @ExamDate and @SubjectId start with placeholder values ("" and null) and are
            // overwritten from each row before every execution.
            this.AddParameter("@ExamDate", SqlDbType.VarChar, 11, "");
            this.AddParameter("@FromTime",SqlDbType.VarChar,10,FromTime);
            this.AddParameter("@ToTime",SqlDbType.VarChar,10,ToTime);
            this.AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            // Regulation is sent only when not "", for every row alike.
            if (Regulation != "")
            {
                this.AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);
            }
            this.AddParameter("@SubjectId", SqlDbType.SmallInt, 0, null);
            foreach (DataRow dr in DtSubjects.Rows)
            {
                CmdCAP.Parameters["@ExamDate"].Value = dr["EDate"];
                CmdCAP.Parameters["@SubjectId"].Value = dr["SubjectId"];
                this.SqlCommandExecution(CommandType.StoredProcedure, "uspImportExamSchedule");
                // Stops at the first row whose execution leaves ErrorMessage non-empty. Rows
                // before it have already been sent in separate executions and rows after it are
                // not sent; with an empty table nothing is executed.
                if (ErrorMessage != "")
                {
                    break;
                }
            }
            return this.ErrorMessage;
        }

        /// <summary>
        /// Builds one Text batch: it first deletes the late-join records of the listed roll
        /// numbers, then, when JoinDate is not "", re-inserts them with the new date. With JoinDate
        /// "" the call only clears the records.
        /// </summary>
        public string SaveRejoinDate(string StrRollNos, string JoinDate)
        {
            CmdCAP = new SqlCommand();
            // The roll numbers become named parameters on CmdCAP, so this must come after the new
            // SqlCommand is created; RollNoParams holds only parameter names such as
            // "@RollNo0,@RollNo1", which are spliced into both IN lists.
            string RollNoParams = this.AddRollNoParameters(StrRollNos);
            string Str = "";
            Str = "Delete From tblLateJoinStudents Where StudentId In(Select StudentId From tblRollNumbers Where RollNo In(" + RollNoParams + "))";
            if (JoinDate != "")
            {
                this.AddParameter("@JoinDate", SqlDbType.VarChar, 11, JoinDate);
                // The insert takes StudentId and SemesterId from tblRollNumbers and stamps every
                // selected student with the same @JoinDate.
                Str = Str + " Insert Into tblLateJoinStudents Select StudentId,SemesterId,@JoinDate From tblRollNumbers Where RollNo In("  + RollNoParams + ")";
            }
            this.SqlCommandExecution(CommandType.Text, Str);
            return ErrorMessage;
        }

        private string AddRollNoParameters(string StrRollNos)
        {
            string names = "";
            int index = 0;
            foreach (string part in StrRollNos.Split(','))
            {
                string rollNo = part.Trim();
                // A value wrapped in single quotes is unwrapped and doubled quotes inside it
                // become one, so both quoted SQL-style lists and bare lists are accepted. A quoted
                // roll number that contains a comma is still split at that comma.
                if (rollNo.Length >= 2 && rollNo[0] == '\'' && rollNo[rollNo.Length - 1] == '\'')
                {
                    rollNo = rollNo.Substring(1, rollNo.Length - 2).Replace("''", "'");
                }
                // Empty entries, such as those from ",," or a trailing comma, are skipped without
                // using up an index, so parameter numbers stay consecutive.
                if (rollNo == "")
                {
                    continue;
                }
                string name = "@RollNo" + index++;
                this.AddParameter(name, SqlDbType.VarChar, 15, rollNo);
                names += (names == "" ? "" : ",") + name;
            }
            return names;
        }

        /// <summary>
        /// Turns a comma-separated list into integers each followed by a comma, e.g. "3, 17,,"
        /// gives "3,17,". The trailing comma is left for the caller to close the list.
        /// </summary>
        private static string ToIntegerList(string Values)
        {
            string result = "";
            foreach (string part in Values.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // RemoveEmptyEntries drops "" entries but not whitespace-only ones like " ", so
                // those are skipped here.
                if (part.Trim() == "")
                {
                    continue;
                }
                // Each entry is parsed as a long with the invariant culture, so anything that is
                // not an integer throws a FormatException, and values beyond the long range throw
                // an OverflowException, instead of reaching the SQL text.
                result += long.Parse(part.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + ",";
            }
            return result;
        }

        /// <summary>
        /// Report date, department, course, report type and period go to
        /// uspGetAttendanceNotPostedFaculty. Department, course and period are sent only above
        /// zero, while the report type is always sent.
        /// </summary>
        public DataSet GetAttendanceNotPostedFaculty(string DateOfAttendance,int DepartmentId,int CourseId, out string ErrMsg,char ReportType,int Period)
        {
            ErrMsg = string.Empty;
            CmdCAP = new SqlCommand();
            // The date string is bound to a SmallDateTime parameter, so it must be a form the
            // provider can convert to a date.
            this.AddParameter("@ReportDate", SqlDbType.SmallDateTime, 0, DateOfAttendance);
            if (DepartmentId > 0)
            {
                this.AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            }
            if (CourseId > 0)
            {
                this.AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            }
            this.AddParameter("@reporttype", SqlDbType.Char, 1, ReportType);
            if (Period > 0)
            {
                this.AddParameter("@periodid", SqlDbType.TinyInt, 0, Period);
            }
            this.FillDataSet("uspGetAttendanceNotPostedFaculty");
            ErrMsg = ErrorMessage;
            return this.DsCAP;
        }

        public DataSet GetAttendanceNotPostedFaculty(string DateOfAttendance, int CourseId,int BranchId,int SemesterId,int SectionId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            CmdCAP = new SqlCommand();
            this.AddParameter("@ReportDate", SqlDbType.SmallDateTime, 0, DateOfAttendance);
            if (CourseId > 0)
            {
                this.AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                this.AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                this.AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (SectionId > 0)
            {
                this.AddParameter("@section", SqlDbType.TinyInt, 0, SectionId);
            }
            this.AddParameter("@reporttype", SqlDbType.Char, 1, 'D');
            this.FillDataSet("uspGetAttendanceNotPostedFaculty");
            ErrMsg = ErrorMessage;
            return this.DsCAP;
        }

        /// <summary>
        /// Runs an optional setup query and then bulk-copies DtStudentsAttendance into TableName on
        /// its own connection, both inside one transaction, so a failed copy also undoes the setup
        /// query. Any exception is caught and returned as the message instead of being thrown.
        /// </summary>
        public string SaveStudentsPreviousAttendance(string TableName, DataTable DtStudentsAttendance, string CreateQuery)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            // CommandText is set even when CreateQuery is "", but the command is executed only
            // when it is non-empty.
            CmdCAP.CommandText = CreateQuery;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    if (CreateQuery != "")
                    {
                        CmdCAP.ExecuteNonQuery();
                    }
                    // No column mappings are set, so SqlBulkCopy maps DataTable columns to the
                    // destination by position; the column order of DtStudentsAttendance must match
                    // TableName. Default options mean constraints are not checked, unlike the two
                    // other bulk saves.
                    SqlBulkCopy copyAttendance = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // Rows are sent to the server in batches of 60, all within the same
                    // transaction.
                    copyAttendance.BatchSize = 60;
                    copyAttendance.DestinationTableName = TableName;
                    copyAttendance.WriteToServer(DtStudentsAttendance);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // SqlTransaction.Connection is null once a transaction has been committed or
                    // rolled back, so this check avoids rolling back one that has already ended,
                    // including one left in tranCAP by an earlier call when Open fails.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }
            return this.ErrorMessage;
        }

        public DataTable ShowStudentSubjects(string RollNo,out int Section)
        {
            Section = 1;
            CmdCAP = new SqlCommand();
            this.AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);    
            this.AddParameter("@Section", SqlDbType.TinyInt, 0, 0);
            CmdCAP.Parameters["@Section"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetStudentSubjects";
            this.SetToDataTable();
            if (CmdCAP.Parameters["@Section"].Value != DBNull.Value)
            {
                Section = Convert.ToInt16(CmdCAP.Parameters["@Section"].Value);
            }
            return dt;
        }

        /// <summary>
        /// Replaces supply marks in one transaction: it deletes the existing rows for the given
        /// students, subjects, month and year, then bulk-copies DtFailedStudents into
        /// tblSupplyMarks. Either both steps are kept or, on any exception, both are rolled back
        /// and the message is returned.
        /// </summary>
        public string SaveFailedStudentsDetails(string StrStudentId,string StrSubjectId,int HeldMonth,int HeldYear,DataTable DtFailedStudents)
        {
            ErrorMessage = "";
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
                    // ToIntegerList leaves a trailing comma, which the appended 0 and -1 close, so
                    // the IN lists stay valid even when a list is empty: "" becomes In(0) and
                    // In(-1). A non-numeric id throws here inside the try, so nothing is deleted
                    // or copied. HeldMonth and HeldYear are ints, so only digits enter the text.
                    CmdCAP.CommandText = "Delete From tblSupplyMarks Where StudentId In(" + ToIntegerList(StrStudentId) + "0) And SubjectId In(" + ToIntegerList(StrSubjectId) + "-1)  And HeldMonth=" + HeldMonth + " And HeldYear=" + HeldYear;
                    CmdCAP.ExecuteNonQuery();
                    // CheckConstraints makes the server enforce table constraints on the copied
                    // rows. With no column mappings, columns map by position, so DtFailedStudents
                    // must follow tblSupplyMarks' column order.
                    SqlBulkCopy sqlCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    sqlCopy.DestinationTableName = "tblSupplyMarks";
                    sqlCopy.WriteToServer(DtFailedStudents);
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
            return this.ErrorMessage;
        }

        /// <summary>
        /// Single-student form of the supply-details query, filtering by roll number only;
        /// GetStudentsSupplyDetails below uses the same procedure with class filters.
        /// </summary>
        public DataSet GetStudentSupplyDetails(string RollNo)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            this.FillDataSet("uspGetStudentsSupplyDetails");
            return DsCAP;
        }

        /// <summary>
        /// Course, branch and batch are always sent. The current and searched semesters are each
        /// sent only when 0 or more, so -1 leaves either one unfiltered.
        /// </summary>
        public DataSet GetStudentsSupplyDetails(int CourseId,int BranchId,int CurrentSemesterId,int SearchSemesterId,int Batch)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt,0, CourseId);
            this.AddParameter("@BranchId", SqlDbType.SmallInt,0, BranchId);
            if (CurrentSemesterId >= 0)
            {
                this.AddParameter("@CurrentSemester", SqlDbType.TinyInt,0, CurrentSemesterId);
            }
            if (SearchSemesterId >= 0)
            {
                this.AddParameter("@SearchSemester", SqlDbType.TinyInt,0, SearchSemesterId);
            }
            this.AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            this.FillDataSet("uspGetStudentsSupplyDetails");
            return DsCAP;
        }

        public DataTable GetRegulations()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetRegulations";
            this.SetToDataTable();
            return this.dt;
        }

        /// <summary>
        /// Same procedure as the parameterless overload, narrowed to one course.
        /// </summary>
        public DataTable GetRegulations(int CourseId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            CmdCAP.CommandText = "uspGetRegulations";
            this.SetToDataTable();
            return this.dt;
        }

        /// <summary>
        /// Sends a roll number, remarks, transfer date and transfer type to uspStudentTransfer;
        /// returns ErrorMessage, which is "" unless the execution reported an error.
        /// </summary>
        public string StudentTransfer(string RollNo, string Remarks, string TransferDate, char TransferType)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            this.AddParameter("@Remarks", SqlDbType.VarChar, 100, Remarks);
            this.AddParameter("@TransferDate", SqlDbType.VarChar, 11, TransferDate);
            this.AddParameter("@TransferType", SqlDbType.Char, 1, TransferType);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspStudentTransfer");
            return this.ErrorMessage;
        }

        /// <summary>
        /// A TransferType of 'A' sends no type, so the procedure runs unfiltered; any other
        /// character is passed through as the filter.
        /// </summary>
        public DataTable TransferStudentsList(char TransferType)
        {
            CmdCAP = new SqlCommand();
            if (TransferType != 'A')
            {
                this.AddParameter("@TransferType", SqlDbType.Char, 1, TransferType);
            }
            CmdCAP.CommandText = "uspGetTransferStudents";
            this.SetToDataTable();
            return this.dt;
        }

        /// <summary>
        /// Course is always sent; branch only above zero and semester only at 0 or more.
        /// </summary>
        public DataTable GetScholarApplicationNo(int CourseId,int BranchId,int SemesterId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                this.AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                this.AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            CmdCAP.CommandText = "uspGetScholarApplicationNo";
            this.SetToDataTable();
            return this.dt;
        }

        /// <summary>
        /// Stages DtApplicationNo in tblSchAppNoTemp and then runs uspSaveScholarApplicationNo on
        /// the same connection and transaction. The order matters: the procedure runs after the
        /// copy, inside the transaction, so it can read the staged rows, and if it fails the staged
        /// rows are rolled back with everything else.
        /// </summary>
        public string SaveScholarApplicationNo(DataTable DtApplicationNo)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspSaveScholarApplicationNo";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // CheckConstraints is on and rows go in batches of 50. With no column
                    // mappings, DtApplicationNo's columns must line up by position with
                    // tblSchAppNoTemp.
                    SqlBulkCopy copyContacts = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    copyContacts.BatchSize = 50;
                    copyContacts.DestinationTableName = "tblSchAppNoTemp";
                    copyContacts.WriteToServer(DtApplicationNo);
                    CmdCAP.ExecuteNonQuery();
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
            return this.ErrorMessage;
        }

        /// <summary>
        /// Student list by course and batch, with the branch sent only above zero; the other
        /// overloads below call the same procedure with other filters.
        /// </summary>
        public DataTable GetStudentsList(int Batch,int BranchId,int CourseId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            this.AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            if (BranchId > 0)
            {
                this.AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            CmdCAP.CommandText = "uspGetStudentsList";
            this.SetToDataTable();
            return this.dt;
        }

        /// <summary>
        /// Filters by course, branch and year, which are always sent; a Gender of 'A' leaves the
        /// gender filter out.
        /// </summary>
        public DataTable GetStudentsList(int CourseId,int BranchId,int YearId, char Gender)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            this.AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            this.AddParameter("@yearid", SqlDbType.TinyInt, 0, YearId);
            if (Gender != 'A')
            {
                this.AddParameter("@gender", SqlDbType.Char, 1, Gender);
            }
            CmdCAP.CommandText = "uspGetStudentsList";
            this.SetToDataTable();
            return this.dt;
        }

        public DataTable GetStudentsList(int Batch, int BranchId, int CourseId,int SectionId,bool IsAllFields)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            this.AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            if (BranchId > 0)
            {
                this.AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            if (SectionId > 0)
            {
                this.AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            }
            this.AddParameter("@isallfields", SqlDbType.Bit, 0, IsAllFields);
            CmdCAP.CommandText = "uspGetStudentsList";
            this.SetToDataTable();
            return this.dt;
        }

        /// <summary>
        /// Extends the gender overload: Category is skipped when it is "" or "-", and SeatTypeId
        /// when it is 0 or less.
        /// </summary>
        public DataTable GetStudentsList(int CourseId, int BranchId, int YearId, char Gender,string Category,int SeatTypeId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            this.AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            this.AddParameter("@yearid", SqlDbType.TinyInt, 0, YearId);
            if (Gender != 'A')
            {
                this.AddParameter("@gender", SqlDbType.Char, 1, Gender);
            }
            if (Category != "" && Category != "-")
            {
                this.AddParameter("@category", SqlDbType.VarChar, 10, Category);
            }
            if (SeatTypeId > 0)
            {
                this.AddParameter("@seattypeid", SqlDbType.TinyInt, 0, SeatTypeId);
            }
            CmdCAP.CommandText = "uspGetStudentsList";
            this.SetToDataTable();
            return this.dt;
        }

        /// <summary>
        /// Both dates are always sent, as VarChar(11), to the StaffFeeCollection procedure.
        /// </summary>
        public DataSet StaffFeeCollection(string fromDate, string toDate)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@fromDate", SqlDbType.VarChar, 11, fromDate);
            this.AddParameter("@toDate", SqlDbType.VarChar, 11, toDate);
            this.FillDataSet("StaffFeeCollection");
            return this.DsCAP;
        }

        /// <summary>
        /// Runs the caller's SQL text unchanged with no parameters, so the caller must pass a
        /// complete statement; the result is only the error message.
        /// </summary>
        public string UpdateStudentsStatus(string UpdateQuery)
        {
            CmdCAP = new SqlCommand();
            this.SqlCommandExecution(CommandType.Text, UpdateQuery);
            return ErrorMessage;
        }

        /// <summary>
        /// ErrorMessage is cleared first, so ErrMsg reports only what this call's fill sets. Course
        /// and branch are sent only above zero and semester at 0 or more, while both dates are
        /// always sent.
        /// </summary>
        public DataSet GetDailyAttendance(int CourseId, int BranchId, int SemesterId, string FromDate, string ToDate, out string ErrMsg)
        {
            this.ErrorMessage = string.Empty;
            ErrMsg = string.Empty;
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                this.AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId>0)
            {
                this.AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                this.AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            }
            this.AddParameter("@fromdate", SqlDbType.VarChar, 11, FromDate);
            this.AddParameter("@todate", SqlDbType.VarChar, 11, ToDate);
            this.FillDataSet("uspgetdailyattendance");
            ErrMsg = this.ErrorMessage;
            return this.DsCAP;
        }

        public string UpdateLicEndDate(string CurDate)
        {
            this.CmdCAP = new SqlCommand();
            this.AddParameter("@CurDate", SqlDbType.VarChar, 11, CurDate);
            // The update has no WHERE clause, so LicenseEndDate is set on every row of tbllicense.
            this.SqlCommandExecution(CommandType.Text, "update tbllicense set LicenseEndDate=@CurDate");
            return this.ErrorMessage;
        }

        public DataTable GetAgents()
        {
            this.CmdCAP = new SqlCommand();
            this.CmdCAP.CommandText = "uspgetagents";
            this.SetToDataTable();
            return this.dt;
        }

        /// <summary>
        /// AgentId 0 gives insert mode 'I'; any other value, negative ones included, gives update
        /// mode 'U'. All contact fields are sent in both modes.
        /// </summary>
        public string InsertUpdateAgent(int AgentId, string AgentCode, string AgentName, string AgentAddress, string ContactNo1, string ContactNo2)
        {
            CmdCAP = new SqlCommand();
            char Mode = (AgentId == 0) ? 'I' : 'U';
            this.AddParameter("@mode", SqlDbType.Char, 1, Mode);
            this.AddParameter("@agentid", SqlDbType.SmallInt, 0, AgentId);
            this.AddParameter("@agentcode", SqlDbType.VarChar, 20, AgentCode);
            this.AddParameter("@agentname", SqlDbType.VarChar, 100, AgentName);
            this.AddParameter("@agentaddress", SqlDbType.VarChar, 300, AgentAddress);
            this.AddParameter("@contactno1", SqlDbType.VarChar, 20, ContactNo1);
            this.AddParameter("@contactno2", SqlDbType.VarChar, 20, ContactNo2);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspinsertupdateagent");
            return this.ErrorMessage;
        }

        /// <summary>
        /// Same procedure as InsertUpdateAgent with mode 'D', sending only the agent id.
        /// </summary>
        public string DeleteAgent(int AgentId)
        {
            CmdCAP = new SqlCommand();
            this.AddParameter("@mode", SqlDbType.Char, 1, 'D');
            this.AddParameter("@agentid", SqlDbType.SmallInt, 0, AgentId);
            this.SqlCommandExecution(CommandType.StoredProcedure, "uspinsertupdateagent");
            return this.ErrorMessage;
        }

        /// <summary>
        /// Every filter is optional and sent only above zero; with all four at 0 the procedure is
        /// called with no parameters at all.
        /// </summary>
        public DataTable GetAgentStudents(int CourseId, int Batch, int BranchId, int AgentId)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                this.AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            }
            if (Batch > 0)
            {
                this.AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            }
            if (BranchId > 0)
            {
                this.AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            }
            if (AgentId > 0)
            {
                this.AddParameter("@agentid", SqlDbType.SmallInt, 0, AgentId);
            }
            this.CmdCAP.CommandText = "uspgetagentstudents";
            this.SetToDataTable();
            return dt;
        }
    }
}
