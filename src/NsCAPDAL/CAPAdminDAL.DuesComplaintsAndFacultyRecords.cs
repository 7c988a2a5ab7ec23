/*
 * Fee-due and fee-collection reports, day reports with receipt ranges, events, disciplinary
 * actions, complaints and suggestions, faculty special assignments, achievements and research
 * papers are read and written here through SQL Server stored procedures and a few plain SQL
 * statements. Most methods follow one pattern: replace the shared CmdCAP with a new SqlCommand,
 * add parameters through AddParameter, then call FillDataSet, SetToDataTable or
 * SqlCommandExecution. Results come back through the shared DsCAP, dt and ErrorMessage fields
 * rather than locals, so calls on one instance must run one after another. Optional filters are
 * usually left off the command when their value is zero, negative or empty.
 * InsertFacultySpecialAssignments opens its own connection and transaction so that it can replace
 * one employee's assignments for a date in a single step.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        #region Fee Due Methods

        /// <summary>
        /// All overloads of ShowStudentsDuesList call uspGetStudentFeesDues and return DsCAP as
        /// filled by FillDataSet; they differ only in which parameters they send. This one adds a
        /// seat-type letter, a caste filter and a scholarship flag.
        /// </summary>
        public DataSet ShowStudentsDuesList(int CourseId, int SemesterId, int BranchId, int FeeTypeId, Char SeatType, int YearId, string Caste, bool IsScholars)
        {
            // A fresh command is needed on every call; otherwise parameters added by an earlier
            // call on this instance would still be attached.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // The branch is sent only when positive. For 0 or less the parameter is left out of
            // the call entirely.
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            // A FeeTypeId of exactly 10 is sent alone. Any other value also sends
            // @IsExceptTutionFee = 1. For example, 3 sends @FeeTypeId = 3 plus the flag, while 0
            // sends only the flag.
            if (FeeTypeId == 10) AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            else
            {
                if (FeeTypeId > 0) AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
                AddParameter("@IsExceptTutionFee", SqlDbType.Bit, 0, true);
            }
            // Both 'A' and '0' leave the seat type out. Any other character is passed on as a
            // one-character value.
            if (SeatType != 'A' && SeatType != '0') AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            // Only the exact empty string skips the caste filter. A null Caste is not equal to ""
            // and is still added.
            if (Caste != "") AddParameter("@Caste", SqlDbType.VarChar, 20, Caste);
            AddParameter("@Scholarship", SqlDbType.Bit, 0, IsScholars);

            FillDataSet("uspGetStudentFeesDues");
            return DsCAP;
        }

        public DataSet ShowStudentsDuesList(int CourseId, int SemesterId, int BranchId, int FeeTypeId, Char SeatType, int YearId, string Caste)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (FeeTypeId == 10) AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            else
            {
                if (FeeTypeId > 0) AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
                AddParameter("@IsExceptTutionFee", SqlDbType.Bit, 0, true);
            }
            if (SeatType != 'A' && SeatType != '0') AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            if (Caste != "") AddParameter("@Caste", SqlDbType.VarChar, 20, Caste);
            FillDataSet("uspGetStudentFeesDues");
            return DsCAP;
        }

        public DataSet ShowStudentsDuesList(int CourseId, int BranchId, int SemesterId, int SeatTypeId, int FeeTypeId, int YearId, bool Scholarship, bool IncludeDetainedStudents)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (FeeTypeId == 10) AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            else
            {
                AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
                AddParameter("@IsExceptTutionFee", SqlDbType.Bit, 0, true);
            }
            AddParameter("@SeatTypeId", SqlDbType.TinyInt, 0, SeatTypeId);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            AddParameter("@Scholarship", SqlDbType.Bit, 0, Scholarship);
            AddParameter("@includedetained", SqlDbType.Bit, 0, IncludeDetainedStudents);

            // The same FeeTypeId and Scholarship values are also passed under @strfeetypes and
            // @excludescholars. The procedure therefore receives each value under both names.
            AddParameter("@strfeetypes", SqlDbType.VarChar, 500, FeeTypeId);
            AddParameter("@excludescholars", SqlDbType.Bit, 0, Scholarship);

            FillDataSet("uspGetStudentFeesDues");
            return DsCAP;
        }

        public DataSet ShowStudentsDuesList(int CourseId, int SemesterId, int BranchId, int FeeTypeId, int SeatTypeId, int YearId, bool IncludeDetainedStudents)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (FeeTypeId == 10) AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            else
            {
                if (FeeTypeId > 0) AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
                AddParameter("@IsExceptTutionFee", SqlDbType.Bit, 0, true);
            }
            AddParameter("@SeatTypeId", SqlDbType.TinyInt, 0, SeatTypeId);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            AddParameter("@includedetained", SqlDbType.Bit, 0, IncludeDetainedStudents);
            FillDataSet("uspGetStudentFeesDues");
            return DsCAP;
        }

        /// <summary>
        /// This overload takes fee types as one string instead of a single id. It adds batch,
        /// section and a total-due-only switch; most of its numeric filters are dropped when not
        /// positive.
        /// </summary>
        public DataSet ShowStudentsDuesList(int CourseId, int SemesterId, int BranchId, string FeeTypeIds, int SeatTypeId, int Batch, int YearId, int SectionId, bool IncludeDetainedStudents, bool ExcludeScholars, bool TotalDueStudentsOnly)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // The test is greater than -1, so semester 0 is still sent. Only negative values omit
            // it.
            if (SemesterId > -1) AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            // The comparison is an exact string match. "10" sends the list alone, while a list
            // such as "10,3" takes the else branch and also sets @IncludeTutionFee.
            if (FeeTypeIds == "10") AddParameter("@strfeetypes", SqlDbType.VarChar, 500, FeeTypeIds);
            else
            {
                AddParameter("@strfeetypes", SqlDbType.VarChar, 500, FeeTypeIds);
                AddParameter("@IncludeTutionFee", SqlDbType.Bit, 0, true);
            }
            if (SeatTypeId > 0) AddParameter("@SeatTypeId", SqlDbType.TinyInt, 0, SeatTypeId);
            if (Batch > 0) AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            if (YearId > 0) AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            if (SectionId > 0) AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@includedetained", SqlDbType.Bit, 0, IncludeDetainedStudents);
            AddParameter("@excludescholars", SqlDbType.Bit, 0, ExcludeScholars);
            AddParameter("@istotalduestudents", SqlDbType.Bit, 0, TotalDueStudentsOnly);
            FillDataSet("uspGetStudentFeesDues");
            return DsCAP;
        }

        /// <summary>
        /// ErrorMessage is cleared first so that ErrMsg reports only what happened during this
        /// fill. ErrMsg then receives whatever FillDataSet left in ErrorMessage.
        /// </summary>
        public DataSet ShowStudentFeeCard(string RollNo, out string ErrMsg)
        {
            ErrorMessage = "";
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentFeeCard");
            ErrMsg = ErrorMessage;
            return DsCAP;
        }

        public DataSet ShowFeeCollection(int CourseId, int BranchId, int SemesterId, int RevenueId, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0) AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            // Semester 0 is sent here as a real value; only negative ids leave the filter out.
            if (SemesterId >= 0) AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (RevenueId > 0) AddParameter("@RevenueId", SqlDbType.TinyInt, 0, RevenueId);
            // Dates travel as strings of up to 11 characters, and are not converted to date types
            // on this side.
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataSet("uspGetFeeCollection");
            return DsCAP;
        }

        /// <summary>
        /// This overload passes revenue ids, payment modes and course ids as strings, each limited
        /// by the sizes given here. It sends no branch or semester.
        /// </summary>
        public DataSet ShowFeeCollection(string RevenueId, string FromDate, string ToDate, string ModeOfPayment, string CourseIds)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RevenueId", SqlDbType.VarChar, 500, RevenueId);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            AddParameter("@paymentmodes", SqlDbType.VarChar, 50, ModeOfPayment);
            AddParameter("@courseids", SqlDbType.VarChar, 50, CourseIds);
            FillDataSet("uspGetFeeCollection");
            return DsCAP;
        }

        public DataSet ShowDayReport(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataSet("uspGetDayReportByBatch");
            return DsCAP;
        }

        /// <summary>
        /// The first and last receipt numbers of the report come back through two InputOutput
        /// parameters, alongside the DataSet.
        /// </summary>
        public DataSet ShowDayReport(string FromDate, string ToDate, out string StartReceiptNo, out string EndReceiptNo, int CourseId)
        {
            // The out values start empty, so a caller still gets "" when the procedure returns
            // NULL for either number.
            StartReceiptNo = string.Empty;
            EndReceiptNo = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            AddParameter("@startreceiptno", SqlDbType.VarChar, 75, string.Empty);
            AddParameter("@endreceiptno", SqlDbType.VarChar, 75, string.Empty);
            if (CourseId > 0) AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            // The direction must be set before FillDataSet runs; otherwise the values written by
            // the procedure would not be copied back into these parameters.
            CmdCAP.Parameters["@startreceiptno"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@endreceiptno"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetDayReportByBatch");
            // A DBNull result is skipped, so the empty string set above stands. Any other value is
            // turned into text with ToString.
            if (CmdCAP.Parameters["@startreceiptno"].Value != DBNull.Value) StartReceiptNo = CmdCAP.Parameters["@startreceiptno"].Value.ToString();
            if (CmdCAP.Parameters["@endreceiptno"].Value != DBNull.Value) EndReceiptNo = CmdCAP.Parameters["@endreceiptno"].Value.ToString();
            return DsCAP;
        }
        #endregion

        #region Events

        /// <summary>
        /// Like the other write methods here, it returns the ErrorMessage field as
        /// SqlCommandExecution leaves it, rather than a success flag.
        /// </summary>
        public string InsertEvent(string EventDate, string EventTime, string EventName, int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EventDate", SqlDbType.VarChar, 11, EventDate);
            AddParameter("@EventTime", SqlDbType.VarChar, 20, EventTime);
            AddParameter("@EventName", SqlDbType.VarChar, 100, EventName);
            AddParameter("@SerialNo", SqlDbType.TinyInt, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertEvent");
            return ErrorMessage;
        }

        public string DeleteEvent(string EventDate, int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EventDate", SqlDbType.VarChar, 11, EventDate);
            AddParameter("@SerialNo", SqlDbType.TinyInt, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteEvent");
            return ErrorMessage;
        }

        /// <summary>
        /// Only the procedure name is set here. SetToDataTable runs CmdCAP and leaves the rows in
        /// the shared dt field, which is returned.
        /// </summary>
        public DataTable GetEvents(string EventDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EventDate", SqlDbType.VarChar, 11, EventDate);
            CmdCAP.CommandText = "uspGetEvents";
            SetToDataTable();
            return dt;
        }
        #endregion

        #region DisciplinaryActions

        public string InsertDesciplinaryAction(string Complaint, string ComplaintDate, string Complaintant, string Code, bool isForStudent)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ComplaintDate", SqlDbType.VarChar, 11, ComplaintDate);
            AddParameter("@Complaint", SqlDbType.VarChar, 500, Complaint);
            AddParameter("@Complaintant", SqlDbType.VarChar, 50, Complaintant);
            if (isForStudent) AddParameter("@RollNumber", SqlDbType.VarChar, 15, Code);
            else AddParameter("@EmployeeCode", SqlDbType.VarChar, 20, Code);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertDesciplinaryAction");
            return ErrorMessage;
        }

        /// <summary>
        /// The search type is fixed to 'C' here, and the record is looked up by roll number or
        /// employee code, depending on isForStudent.
        /// </summary>
        public DataSet GetDesciplainaryActions(bool isForStudent, string Code)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@searchtype", SqlDbType.Char, 1, 'C');
            if (isForStudent) AddParameter("@RollNumber", SqlDbType.VarChar, 15, Code);
            else AddParameter("@EmployeeCode", SqlDbType.VarChar, 20, Code);
            FillDataSet("uspGetDesciplinaryActions");
            return DsCAP;
        }

        /// <summary>
        /// This list overload passes the caller's search type. It adds each filter only when set:
        /// ids when positive, semester when 0 or more, and dates when not empty.
        /// </summary>
        public DataTable GetDesciplainaryActions(char SearchType, int CourseId, int BranchId, int SemesterId, string FromDate, string ToDate, int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@searchtype", SqlDbType.Char, 1, SearchType);
            if (CourseId > 0) AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            // Branch is typed SmallInt here, while the other methods send it as TinyInt.
            if (BranchId > 0) AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            if (SemesterId >= 0) AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            if (DepartmentId > 0) AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            // The date strings are bound as SmallDateTime parameters, so they must be in a form
            // the provider can turn into a date.
            if (FromDate != string.Empty) AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            if (ToDate != string.Empty) AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            CmdCAP.CommandText = "uspGetDesciplinaryActions";
            SetToDataTable();
            return dt;
        }

        public string UpdateDesciplinaryAction(int ComplaintId, string ActionTaken)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ComplaintId", SqlDbType.SmallInt, 0, ComplaintId);
            AddParameter("@ActionTaken", SqlDbType.VarChar, 500, ActionTaken);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateDesciplinaryAction");
            return ErrorMessage;
        }

        public string DeleteDesciplinaryAction(int ComplaintId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@complaintid", SqlDbType.Int, 0, ComplaintId);
            string DelQry = "delete from tblDesciplinaryActions where complaintid=@complaintid";
            SqlCommandExecution(CommandType.Text, DelQry);
            return ErrorMessage;
        }
        #endregion

        #region StudentComplaintsAndSuggestions

        public string SaveStudentComplaint(int StudentId, string Complaint)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@TransDescription", SqlDbType.VarChar, 500, Complaint);
            AddParameter("@TransType", SqlDbType.Char, 1, 'C');
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveComplaint");
            return ErrorMessage;
        }

        public string SaveEmployeeComplaint(int EmployeeId, string Complaint)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.Int, 0, EmployeeId);
            AddParameter("@TransDescription", SqlDbType.VarChar, 500, Complaint);
            AddParameter("@TransType", SqlDbType.Char, 1, 'C');
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveComplaint");
            return ErrorMessage;
        }

        public string SaveStudentSuggestion(int StudentId, string Suggestion)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@TransDescription", SqlDbType.VarChar, 500, Suggestion);
            AddParameter("@TransType", SqlDbType.Char, 1, 'S');
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveComplaint");
            return ErrorMessage;
        }

        public string SaveEmployeeSuggestion(int EmployeeId, string Suggestion)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.Int, 0, EmployeeId);
            AddParameter("@TransDescription", SqlDbType.VarChar, 500, Suggestion);
            AddParameter("@TransType", SqlDbType.Char, 1, 'S');
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveComplaint");
            return ErrorMessage;
        }

        /// <summary>
        /// The three readers below share uspGetComplaintsAndSuggestions, and each sends a single
        /// kind of filter: a student id, an employee id, or a date range.
        /// </summary>
        public DataSet GetStudentComplaintsAndSuggestions(int StudentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            FillDataSet("uspGetComplaintsAndSuggestions");
            return DsCAP;
        }

        public DataSet GetEmployeeComplaintsAndSuggestions(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataSet("uspGetComplaintsAndSuggestions");
            return DsCAP;
        }

        public DataSet GetAllCompalintsAndSuggestions(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            FillDataSet("uspGetComplaintsAndSuggestions");
            return DsCAP;
        }

        /// <summary>
        /// The caller's text is run as-is as a text command, with no parameters added.
        /// </summary>
        public string DeleteComplaintOrSuggestion(string DeleteQuery)
        {
            CmdCAP = new SqlCommand();
            SqlCommandExecution(CommandType.Text, DeleteQuery);
            return ErrorMessage;
        }
        #endregion

        #region Faculty Special Assignments
        /// <summary>
        /// Employee and date are always sent here. The next overload makes the employee optional
        /// and can filter by department instead.
        /// </summary>
        public DataTable GetSpecialAssignmentsByDateAndEmployee(int EmployeeId, string AssignmentDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@AssignmentDate", SqlDbType.SmallDateTime, 0, AssignmentDate);
            CmdCAP.CommandText = "uspGetSpecialAssignmentsByDateAndEmployee";
            SetToDataTable();
            return dt;
        }

        public DataTable GetSpecialAssignments(int DepartmentId, int EmployeeId, string AssignmentDate)
        {
            CmdCAP = new SqlCommand();
            if (EmployeeId > 0) AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            if (DepartmentId > 0) AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@AssignmentDate", SqlDbType.SmallDateTime, 0, AssignmentDate);
            CmdCAP.CommandText = "uspGetSpecialAssignmentsByDateAndEmployee";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// The employee's existing assignments for the date are deleted, and the rows in
        /// dtAssignments are then bulk-inserted, all inside one transaction. If any step fails, the
        /// delete is undone along with the insert. The method returns "" on success or the
        /// exception message.
        /// </summary>
        public string InsertFacultySpecialAssignments(int EmployeeId, string AssignmentDate, DataTable dtAssignments)
        {
            ErrorMessage = "";
            // A dedicated connection is opened here because SqlBulkCopy and the delete must share
            // one open connection and transaction. The using block closes it on every path.
            using (ConCAP = new SqlConnection(this.ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
                    AddParameter("@AssignmentDate", SqlDbType.VarChar, 11, AssignmentDate);
                    CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspDeleteFacultySpecialAssignments";
                    CmdCAP.ExecuteNonQuery();
                    // CheckConstraints makes the server enforce table constraints during the copy.
                    // With no column mappings, the columns of dtAssignments are matched to
                    // tblFacultySpecialAssignments by position.
                    SqlBulkCopy copy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    // Rows are sent 10 at a time, and the copy times out after 10 seconds.
                    copy.BatchSize = 10;
                    copy.BulkCopyTimeout = 10;
                    copy.DestinationTableName = "tblFacultySpecialAssignments";
                    copy.WriteToServer(dtAssignments);
                    tranCAP.Commit();

                }
                catch (Exception Ex)
                {
                    // A transaction's Connection becomes null once it is committed or rolled back.
                    // The check therefore avoids calling Rollback on a finished transaction.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = Ex.Message;
                }
            }
            return ErrorMessage;
        }
        #endregion

        #region Faculty Performance
        public DataSet GetFacultyPerformance(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataSet("uspGetFacultyPerformance");
            return DsCAP;
        }

        /// <summary>
        /// A single procedure handles both insert and update. Which action it takes is decided
        /// inside uspInsertUpdateFacultyAchievement from the SerialNo passed.
        /// </summary>
        public string InsertUpdateFacultyAchievement(int SerialNo, int EmployeeId, string Description, string DateOfAchievement)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@Description", SqlDbType.VarChar, 200, Description);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DateOfAchievement);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateFacultyAchievement");
            return ErrorMessage;
        }

        /// <summary>
        /// The three GetFacultyAchievements overloads call the same procedure, looking up the
        /// faculty member by code, by id, or by id plus year.
        /// </summary>
        public DataTable GetFacultyAchievements(string EmployeeCode)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 10, EmployeeCode);
            CmdCAP.CommandText = "uspGetFacultyAchievements";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFacultyAchievements(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            CmdCAP.CommandText = "uspGetFacultyAchievements";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFacultyAchievements(int EmployeeId, int AchievementYear)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@AchievementYear", SqlDbType.SmallInt, 0, AchievementYear);
            CmdCAP.CommandText = "uspGetFacultyAchievements";
            SetToDataTable();
            return dt;
        }

        public string DeleteFacultyAchievement(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteFacultyAchievement");
            return ErrorMessage;
        }

        /// <summary>
        /// The department filter is added only when positive. The date and the time range are
        /// always sent as strings.
        /// </summary>
        public DataSet GetLeaserFaculty(int DepartmentId, string StrDate, string FromTime, string ToTime)
        {
            CmdCAP = new SqlCommand();
            if (DepartmentId > 0) AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@StrDate", SqlDbType.VarChar, 11, StrDate);
            AddParameter("@FromTime", SqlDbType.VarChar, 10, FromTime);
            AddParameter("@ToTime", SqlDbType.VarChar, 10, ToTime);
            FillDataSet("uspGetLeaserFaculty");
            return DsCAP;
        }

        /// <summary>
        /// The paper row is saved first. Only if that succeeds is the attached certificate file
        /// stored, under a name built from the paper's serial number.
        /// </summary>
        public string InsertUpdateFacultyResearchPaper(int SerialNo, int EmployeeId, string PaperTitle, string Journal, string IndexFactor, string DateOfIndex, string PublicationDate, string Url, string Volume, char TypeOfPaper, string FileName)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@papertitle", SqlDbType.VarChar, 100, PaperTitle);
            AddParameter("@journal", SqlDbType.VarChar, 100, Journal);
            AddParameter("@indexfactor", SqlDbType.VarChar, 50, IndexFactor);
            if (DateOfIndex != string.Empty) AddParameter("@doi", SqlDbType.SmallDateTime, 0, DateOfIndex);
            AddParameter("@dop", SqlDbType.SmallDateTime, 0, PublicationDate);
            AddParameter("@url", SqlDbType.VarChar, 100, Url);
            AddParameter("@volume", SqlDbType.VarChar, 20, Volume);
            AddParameter("@typeofpaper", SqlDbType.Char, 1, TypeOfPaper);
            // SerialNo is made InputOutput so that, on an insert, the procedure can return the new
            // number in the same parameter.
            CmdCAP.Parameters["@serialno"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateFacultyResearchPaper");
            if (ErrorMessage == string.Empty)
            {
                // For an update the caller's SerialNo is kept. For an insert (0) the value written
                // back is read and used, unless it is DBNull.
                if (SerialNo == 0)
                    if (CmdCAP.Parameters["@serialno"].Value != DBNull.Value) SerialNo = Convert.ToInt32(CmdCAP.Parameters["@serialno"].Value);
                string[] DocFolders = new string[1] { "RPCertificats" };
                string[] FileNames = new string[1] { FileName };
                // The stored file is named from the serial number; for example, paper 42 becomes
                // "RP_42" in the "RPCertificats" folder.
                string[] LocalFileNames = new string[1] { "RP_" + SerialNo };
                // ErrorMessage is replaced by the result of the file save, so the caller sees a
                // file error even though the row was already written.
                this.ErrorMessage = SaveMultipleFiles(DocFolders, FileNames, LocalFileNames);
            }
            return ErrorMessage;
        }

        public DataTable GetFacultyResearchPapers(string EmployeeCode)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeCode", SqlDbType.VarChar, 10, EmployeeCode);
            CmdCAP.CommandText = "uspGetFacultyResearchPapers";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFacultyResearchPapers(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            CmdCAP.CommandText = "uspGetFacultyResearchPapers";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFacultyResearchPapers(int EmployeeId, int ResearchYear)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@RYear", SqlDbType.SmallInt, 0, ResearchYear);
            CmdCAP.CommandText = "uspGetFacultyResearchPapers";
            SetToDataTable();
            return dt;
        }

        public string DeleteFacultyResearchPaper(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteFacultyResearchPaper");
            return ErrorMessage;
        }
        #endregion
    }
}
