/*
 * Data-access methods for academic projects and their reviews, student achievements and
 * presentations, staff working hours, contact groups, circulars and parent correspondence. Most
 * methods follow one pattern: replace the shared CmdCAP with a new command, attach parameters
 * through AddParameter, then run it with SetToDataTable, SqlCommandExecution or FillDataSet and
 * hand back the shared dt, DsCAP or ErrorMessage field. Four save methods instead open their own
 * connection and transaction, run a procedure or query, bulk-copy a DataTable inside the same
 * transaction, and commit or roll back as one unit. Because each call overwrites CmdCAP, ConCAP,
 * tranCAP and the result fields, calls on one instance must run one at a time, and results should
 * be copied out before the next call.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        #region Academic Project Mangement
        /// <summary>
        /// Returns the project list for one course, branch, semester and section by calling
        /// uspGetAcademicProjects in mode 'P'. GetProjectDetails calls the same procedure in mode
        /// 'D'. All four ids go out as TinyInt, so each must fit in 0–255.
        /// </summary>
        public DataTable GetProjects(int CourseId, int BranchId, int SemesterId, int SectionId, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@Mode", SqlDbType.Char, 1, 'P');
            CmdCAP.CommandText = "uspGetAcademicProjects";
            // The rows and error text are read from the shared dt and ErrorMessage fields after
            // SetToDataTable runs, so both belong to this call only until the next call on the
            // instance.
            SetToDataTable();
            ErrMsg = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// Fetches one project through the same procedure as GetProjects, switched by mode 'D'.
        /// </summary>
        public DataTable GetProjectDetails(int projectId, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            // The id is sent as Int, the same type used for project ids elsewhere.
            AddParameter("@ProjectId", SqlDbType.Int, 0, projectId);
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            CmdCAP.CommandText = "uspGetAcademicProjects";
            SetToDataTable();
            ErrMsg = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// Saves a project header and its detail rows as one unit: the procedure stores the header,
        /// its id is written into every detail row, and the rows are bulk-copied into
        /// tblProjectDetails on the same transaction. Returns an empty string on success or the
        /// exception message on failure.
        /// </summary>
        public string InsertUpdateAcademicProject(int projectId, string ProjectName, int CourseId, int BranchId, int SemesterId, int SectionId, int GuideId, DataTable dtProjectDetails, string StrStudentIds, char ProjectType, string AccNo)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // ConCAP is reassigned here, so this call owns a fresh connection that the using block
            // disposes even when an exception is caught.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // The header save and the bulk copy share this transaction, so a failed copy
                    // also undoes the header row.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@ProjectId", SqlDbType.Int, 0, projectId);
                    AddParameter("@ProjectName", SqlDbType.VarChar, 100, ProjectName);
                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                    AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                    AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
                    AddParameter("@GuideId", SqlDbType.SmallInt, 0, GuideId);
                    AddParameter("@projecttype", SqlDbType.Char, 1, ProjectType);
                    // When AccNo is empty, no @accno parameter is sent at all.
                    if (AccNo != string.Empty)
                    {
                        AddParameter("@accno", SqlDbType.VarChar, 20, AccNo);
                    }
                    // InputOutput lets the procedure write back the id it saved under. For
                    // example, if it returns 57, every detail row below gets ProjectId 57.
                    CmdCAP.Parameters["@ProjectId"].Direction = ParameterDirection.InputOutput;
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspInsertUpdateAcademicProject";
                    CmdCAP.ExecuteNonQuery();
                    // If the procedure leaves the parameter as DBNull, Convert.ToInt32 throws
                    // InvalidCastException, and the catch block rolls everything back.
                    int AcademicpProjectId = Convert.ToInt32(CmdCAP.Parameters["@ProjectId"].Value);
                    // dtProjectDetails must have a ProjectId column; a missing column or a null
                    // table throws here and is caught like any other failure.
                    foreach (DataRow dr in dtProjectDetails.Rows)
                    {
                        dr["ProjectId"] = AcademicpProjectId;
                    }
                    dtProjectDetails.AcceptChanges();
                    //SqlBulkCopy for Academic ProjectDetails
                    SqlBulkCopy bcProjectDetails = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bcProjectDetails.DestinationTableName = "tblProjectDetails";
                    bcProjectDetails.BulkCopyTimeout = 30;
                    // Rows are sent 50 at a time: 120 rows go as batches of 50, 50 and 20, and the
                    // copy fails if it runs longer than 30 seconds.
                    bcProjectDetails.BatchSize = 50;
                    bcProjectDetails.WriteToServer(dtProjectDetails);
                    // Commit happens only after both the procedure and the bulk copy succeed.
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // tranCAP is a shared field, so it can still hold an earlier, finished
                    // transaction, for example when Open fails before BeginTransaction runs. A
                    // finished SqlTransaction reports a null Connection, so this check skips
                    // rolling back something that is already complete.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    // Failures are returned as text rather than thrown, and callers treat an empty
                    // string as success.
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        public string InsertUpdateAcademicProject(int projectId, string ProjectName, int CourseId, int BranchId, int SemesterId, int SectionId, int GuideId, DataTable dtProjectDetails, int BatchId,string ReportFileExtension, out int ReturnId, char ProjectType, string AccNo)
        {
            ErrorMessage = string.Empty;
            ReturnId = 0;
            CmdCAP = new SqlCommand();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@ProjectId", SqlDbType.Int, 0, projectId);
                    AddParameter("@ProjectName", SqlDbType.VarChar, 100, ProjectName);
                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                    AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                    AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
                    AddParameter("@GuideId", SqlDbType.SmallInt, 0, GuideId);
                    AddParameter("@Batch", SqlDbType.SmallInt, 0, BatchId);
                    // This overload always marks the project as submitted to the library; the
                    // other overload sends no such flag.
                    AddParameter("@SubmitInLibrary", SqlDbType.Bit, 0, true);
                    AddParameter("@projecttype", SqlDbType.Char, 1, ProjectType);
                    if (AccNo != string.Empty)
                    {
                        AddParameter("@accno", SqlDbType.VarChar, 20, AccNo);
                    }
                    // The extension parameter is sent only when it is non-empty and is limited to
                    // 5 characters, for example ".docx".
                    if (ReportFileExtension != "")
                    {
                        AddParameter("@ReportFileExtension", SqlDbType.VarChar, 5, ReportFileExtension);
                    }
                    CmdCAP.Parameters["@ProjectId"].Direction = ParameterDirection.InputOutput;
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspInsertUpdateAcademicProject";
                    CmdCAP.ExecuteNonQuery();
                    int AcademicpProjectId = Convert.ToInt32(CmdCAP.Parameters["@ProjectId"].Value);
                    foreach (DataRow dr in dtProjectDetails.Rows)
                    {
                        dr["ProjectId"] = AcademicpProjectId;
                    }
                    dtProjectDetails.AcceptChanges();
                    //SqlBulkCopy for Academic ProjectDetails
                    SqlBulkCopy bcProjectDetails = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bcProjectDetails.DestinationTableName = "tblProjectDetails";
                    bcProjectDetails.BulkCopyTimeout = 30;
                    bcProjectDetails.BatchSize = 50;
                    bcProjectDetails.WriteToServer(dtProjectDetails);
                    tranCAP.Commit();
                    // ReturnId is set only after the commit, so it stays 0 whenever any step
                    // fails.
                    ReturnId = AcademicpProjectId;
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
        /// Sets SubmitInLibrary=1 for each project id in a comma-separated string, then reports the
        /// ErrorMessage left by SqlCommandExecution.
        /// </summary>
        public string UpdateProjectsStatus(string StrProjectIds)
        {
            CmdCAP = new SqlCommand();
            string SafeProjectIds = string.Empty;
            if (!string.IsNullOrEmpty(StrProjectIds))
            {
                // Each piece is trimmed and kept only if it parses as a long. For example, " 12,
                // x,7" becomes "12,7," because "x" is dropped.
                foreach (string StrId in StrProjectIds.Split(','))
                {
                    long Id;
                    if (long.TryParse(StrId.Trim(), out Id))
                    {
                        SafeProjectIds += Id + ",";
                    }
                }
            }
            // The trailing 0 closes the list after the last comma, so "12,7," yields In(12,7,0),
            // and an empty or all-invalid input yields In(0).
            string Query = "Update tblProjects Set SubmitInLibrary=1 Where ProjectId In(" + SafeProjectIds + "0)";
            SqlCommandExecution(CommandType.Text, Query);
            return ErrorMessage;
        }

        public DataTable GetProjectReviews(int EmployeeId, out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetProjectReviews";
            AddParameter("@GuideId", SqlDbType.SmallInt, 0, EmployeeId);
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        public DataTable GetProjectsByGuideId(int EmployeeId, out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetProjectsByEmployeId";
            AddParameter("@GuideId", SqlDbType.SmallInt, 0, EmployeeId);
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// A single procedure inserts, updates or deletes a review, depending on the one-character
        /// Mode passed in. The date travels as text of up to 11 characters, and the completion
        /// percentage as a TinyInt.
        /// </summary>
        public string InsertUpdateDeleteProjectReview(int ReviewId, int ProjectId, int EmployeeId, string DateOfReview, int PercCompete, string Remarks, char Mode)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReviewId", SqlDbType.SmallInt, 0, ReviewId);
            AddParameter("@ProjectId", SqlDbType.SmallInt, 0, ProjectId);
            AddParameter("@GuideId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@DOR", SqlDbType.VarChar, 11, DateOfReview);
            AddParameter("@PercComplete", SqlDbType.TinyInt, 0, PercCompete);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeleteProjectReview");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns recent reviews for one department; the department id must fit a TinyInt.
        /// </summary>
        public DataTable GetRecentProjectByDeptId( int DepartmentId, out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspRecentReviewsByDepartmentId";
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        public DataTable GetProjectReviews(int EmployeeId, int ProjectId, out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspProjectReviewDetails";
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@ProjectId", SqlDbType.SmallInt, 0, ProjectId);
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// Stores a file extension of up to 5 characters for a project. FileType is passed through
        /// as a one-character code.
        /// </summary>
        public string UpdateProjectFileExtension(int ProjectId, string FileExtension, char FileType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ProjectId", System.Data.SqlDbType.SmallInt, 0, ProjectId);
            AddParameter("@FileExtension", System.Data.SqlDbType.VarChar, 5, FileExtension);
            AddParameter("@FileType", System.Data.SqlDbType.Char, 1, FileType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspUpdateProjectFileExtension");
            return ErrorMessage;
        }
       /// <summary>
       /// Returns only the table; no error text is handed back to the caller.
       /// </summary>
       public DataTable ProjectSearch(string SearchWord, string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SearchWord", System.Data.SqlDbType.VarChar, 50, SearchWord);
            AddParameter("@RollNo", System.Data.SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspProjectSearch";
            SetToDataTable();
            return dt;
        }
        #endregion

        #region Student Achievements
        /// <summary>
        /// Saves one achievement row, identified by SerialNo, for a roll number. The date is sent
        /// as text of up to 11 characters.
        /// </summary>
        public string InsertUpdateStudentAchievement(int SerialNo, string RollNo, string DOA, string Remarks)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", System.Data.SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@RollNo", System.Data.SqlDbType.VarChar, 15, RollNo);
            AddParameter("@DOA", System.Data.SqlDbType.VarChar, 11, DOA);
            AddParameter("@Remarks", System.Data.SqlDbType.VarChar, 200, Remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateStudentAchievement");
            return ErrorMessage;
        }

        /// <summary>
        /// Reads achievements by calling uspGetStudentAchievements in mode 'A'; the error text
        /// comes back through Error.
        /// </summary>
        public DataTable getStudentAchievements(string RollNo, out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@mode", SqlDbType.Char, 1, 'A');
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetStudentAchievements";
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        public DataTable getStudentAchievements(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@mode", SqlDbType.Char, 1, 'A');
            AddParameter("@AllSemesters", SqlDbType.Bit, 0, true);
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetStudentAchievements";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Removes the achievement with the given serial number.
        /// </summary>
        public string deleteStudentAchievement(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", System.Data.SqlDbType.SmallInt, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteStudentAchievement");
            return ErrorMessage;
        }
        #endregion

        #region Student Presentation
        /// <summary>
        /// Saves one presentation row keyed by PPId. The date is sent as text of up to 11
        /// characters.
        /// </summary>
        public string InsertUpdateStudentPresentation(int PPId, string RollNo, string PresentationDate, string Remarks)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@PPId", System.Data.SqlDbType.SmallInt, 0, PPId);
            AddParameter("@RollNo", System.Data.SqlDbType.VarChar, 15, RollNo);
            AddParameter("@PresentationDate", System.Data.SqlDbType.VarChar, 11, PresentationDate);
            AddParameter("@Remarks", System.Data.SqlDbType.VarChar, 200, Remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateStudentPresentation");
            return ErrorMessage;
        }

        /// <summary>
        /// Presentations are read from the same procedure as achievements; mode 'P' instead of 'A'
        /// selects them.
        /// </summary>
        public DataTable getStudentPresentations(string RollNo, out string Error)
        {
            Error = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@mode", SqlDbType.Char, 1, 'P');
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetStudentAchievements";
            SetToDataTable();
            Error = ErrorMessage;
            return dt;
        }

        public DataTable getStudentPresentations(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@mode", SqlDbType.Char, 1, 'P');
            AddParameter("@AllSemesters", SqlDbType.Bit, 0, true);
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetStudentAchievements";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Removes the presentation with the given PPId.
        /// </summary>
        public string deleteStudentPresentation(int PPId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@PPId", System.Data.SqlDbType.SmallInt, 0, PPId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteStudentPresentation");
            return ErrorMessage;
        }
        #endregion
        
        /// <summary>
        /// Builds a report filtered by course and by any optional filters that are set; ReportType
        /// chooses the report kind.
        /// </summary>
        public DataTable GetStudentsAchievementsOrPresentation(int CourseId,int BranchId,int SemesterId,int SectionId,int Batch,string FromDate
                                                               ,string ToDate,char ReportType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            // BranchId, SectionId and Batch are sent only when greater than 0, so passing 0 leaves
            // that filter out.
            if (BranchId > 0)
            {
                AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            }
            // SemesterId uses >= 0, so semester 0 is still sent and only a negative value such as
            // -1 leaves it out.
            if (SemesterId >= 0)
            {
                AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (SectionId > 0)
            {
                AddParameter("@section", SqlDbType.TinyInt, 0, SectionId);
            }
            if (Batch > 0)
            {
                AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            }
            AddParameter("@reporttype", SqlDbType.Char, 1, ReportType );
            // The dates are strings bound to SmallDateTime parameters. They are converted when the
            // command runs, so text that cannot be parsed, or a date outside 1900-01-01 to
            // 2079-06-06, fails at that point.
            if(FromDate!=string.Empty)
            {
                AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            }
            if(ToDate!=string.Empty)
            {
                AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            }
            CmdCAP.CommandText = "uspgetachievements";
            SetToDataTable();
            return dt;
        }

        #region Staff Working Hours
        /// <summary>
        /// Replaces staff working hours in one transaction: the caller's DeleteQuery runs first,
        /// then DtWorkingHours is bulk-copied into tblStaffWorkingHours. If the copy fails, the
        /// deletion is rolled back too.
        /// </summary>
        public string SaveStaffWorkingHours(string DeleteQuery,DataTable DtWorkingHours)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            // DeleteQuery is executed as raw SQL text exactly as the caller passes it.
            CmdCAP.CommandText = DeleteQuery;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    //SqlBulkCopy for Staff WorkingHours
                    SqlBulkCopy bcWH = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bcWH.DestinationTableName = "tblStaffWorkingHours";
                    bcWH.WriteToServer(DtWorkingHours);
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
        /// Returns all staff working-hour rows; no parameters are sent.
        /// </summary>
        public DataTable GetStaffWorkingHours()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetStaffWorkingHours";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Deletes one shift's hours for one day by calling the save procedure in mode 'D'.
        /// </summary>
        public string DeleteShiftTime(int ShiftId,int DayId)
        {
             CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@shiftid", SqlDbType.TinyInt, 0, ShiftId);
            AddParameter("@dayid", SqlDbType.TinyInt, 0, DayId);
             SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStaffWorkingHours");
            return ErrorMessage;
        }
        #endregion

        #region Groups And Members
        /// <summary>
        /// Saves a group. GroupId is sent only when it is greater than 0, so a call with 0 sends
        /// just the name.
        /// </summary>
        public string InsertUpdateGroup(int GroupId, string GroupName)
        {
            CmdCAP = new SqlCommand();
            if (GroupId > 0)
            {
                AddParameter("@GroupId", System.Data.SqlDbType.SmallInt, 0, GroupId);
            }
            AddParameter("@GroupName", System.Data.SqlDbType.VarChar, 50, GroupName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateGroupMember");
            return ErrorMessage;
        }

        public string InsertUpdateMember(int MemberId, string MemberName, int GroupId, string MobileNo)
        {
            CmdCAP = new SqlCommand();
            if (MemberId > 0)
            {
                AddParameter("@GroupId", System.Data.SqlDbType.SmallInt, 0, MemberId);
            }
            AddParameter("@GroupName", System.Data.SqlDbType.VarChar, 50, MemberName);
            AddParameter("@ParentId", System.Data.SqlDbType.SmallInt, 0, GroupId);
            AddParameter("@Mobile", System.Data.SqlDbType.VarChar, 15, MobileNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateGroupMember");
            return ErrorMessage;
        }

        public string DeleteGroupMember(int GroupId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@GroupId", SqlDbType.SmallInt, 0, GroupId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteGroupMember");
            return ErrorMessage;
        }

        public DataTable GetGroups()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetGroupMembers";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Passing a group id to the same procedure returns that group's members.
        /// </summary>
        public DataTable GetMembers(int GroupId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@GroupId", System.Data.SqlDbType.SmallInt, 0, GroupId);
            CmdCAP.CommandText = "uspGetGroupMembers";
            SetToDataTable();
            return dt;
        }
        #endregion

        #region Circulars
        /// <summary>
        /// Saves a circular and returns its serial number through ReturnSlNo. This stays 0 when the
        /// procedure writes back DBNull.
        /// </summary>
        public string InsertUpdateCircular(int SerialNo, string Subject, string Body, string CircularDate,
            char CircularFrom, string CircularTo, char CircularType, int DepartmentId, out int ReturnSlNo,string FileExtension, char EmployeeType)
        {
            CmdCAP = new SqlCommand();
            ReturnSlNo = 0;
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@Subject", System.Data.SqlDbType.VarChar, 100, Subject);
            AddParameter("@Description", System.Data.SqlDbType.VarChar, 500, Body);
            AddParameter("@CicularDate", System.Data.SqlDbType.VarChar, 11, CircularDate);
            AddParameter("@Cicular_From", System.Data.SqlDbType.Char, 1, CircularFrom);
            AddParameter("@Circular_To", System.Data.SqlDbType.VarChar, 100, CircularTo);
            AddParameter("@Circular_Type", System.Data.SqlDbType.Char, 1, CircularType);
            AddParameter("@DepartmentId", System.Data.SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@FileExtension", System.Data.SqlDbType.VarChar, 10, FileExtension);
            // 'A' means no @employeetype parameter is sent; any other character is passed through.
            if (EmployeeType != 'A')
            {
                AddParameter("@employeetype", SqlDbType.Char, 1, EmployeeType);
            }
            // @SerialNo is both input and output. After SqlCommandExecution it is read back from
            // CmdCAP, so nothing may replace CmdCAP in between.
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateCircular");
            if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
            {
                ReturnSlNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
            }
            return ErrorMessage;
        }

        public DataTable GetCirculars(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", System.Data.SqlDbType.SmallInt, 0, SerialNo);
            CmdCAP.CommandText = "uspGetCirculars";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Fetches circulars for a date, with the circular type chosen from the web session. With
        /// no DepartmentId in the session, 'S' is sent. With a DepartmentId and a UserId other than
        /// "1", 'E' is sent. For UserId "1", no type is sent.
        /// </summary>
        public DataTable GetCirculars(string CircularDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CircularDate", SqlDbType.VarChar, 10, CircularDate);
            if (HttpContext.Current.Session["DepartmentId"] == null)
            {
                AddParameter("@CircularType", SqlDbType.Char, 1, 'S');
            }
            else if (HttpContext.Current.Session["DepartmentId"] != null && HttpContext.Current.Session["UserId"].ToString() != "1")
            {
                AddParameter("@CircularType", SqlDbType.Char, 1, 'E');
            }
            CmdCAP.CommandText = "uspGetCirculars";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Same session-based choice of circular type as the date overload, but with no date
        /// filter.
        /// </summary>
        public DataTable GetCirculars()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetCirculars";
            if (HttpContext.Current.Session["DepartmentId"] == null)
            {
                AddParameter("@CircularType", System.Data.SqlDbType.Char, 1, 'S');
            }
            else if (HttpContext.Current.Session["DepartmentId"] != null && HttpContext.Current.Session["UserId"].ToString() != "1")
            {
                AddParameter("@CircularType", SqlDbType.Char, 1, 'E');
            }
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// A non-empty RollNo selects student circulars ('S') for that roll number; otherwise
        /// department circulars ('E') are fetched by DepartmentId. A null RollNo is not equal to
        /// string.Empty, so it also takes the student branch.
        /// </summary>
        public DataTable GetCirculars(string RollNo,int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            if (RollNo != string.Empty)
            {
                AddParameter("@RollNo", System.Data.SqlDbType.VarChar, 15, RollNo );
                AddParameter("@CircularType", SqlDbType.Char, 1, 'S');
            }
            else
            {
                AddParameter("@DeptId", System.Data.SqlDbType.TinyInt, 0, DepartmentId);
                AddParameter("@CircularType", SqlDbType.Char, 1, 'E');
            }
            CmdCAP.CommandText = "uspGetCirculars";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Fetches circulars addressed to one employee.
        /// </summary>
        public DataTable GetEmployeeCirculars(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
            CmdCAP.CommandText = "uspGetCirculars";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Deletes the circular with the given serial number.
        /// </summary>
        public string DeleteCircular(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", System.Data.SqlDbType.SmallInt, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteCircular");
            return ErrorMessage;
        }

        public string UpdateCircularFileExtension(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            // Blanks the stored extension. The integer serial number is concatenated into the SQL
            // text.
            string Query = "Update tblCirculars Set FileExtension='' Where SerialNo=" + SerialNo;
            SqlCommandExecution(CommandType.Text, Query);
            return ErrorMessage;
        }

        public string UpdateCircularReadStatus(int SerialNo,int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            // Marks one circular as read for one employee, matching on both the serial number and
            // the employee id.
            string Query = "Update tblcirculardetails Set readstatus=1 Where SerialNo=" + SerialNo + " and employeeid=" + EmployeeId;
            SqlCommandExecution(CommandType.Text, Query);
            return ErrorMessage;
        }
        #endregion

        #region Parent Correspondence
        /// <summary>
        /// Saves a parent correspondence and the students it was sent to, in one transaction. The
        /// procedure returns the serial number, which is stamped into every row of dtStudents
        /// before those rows are bulk-copied into tblParentsCorrespondenceStudents.
        /// </summary>
        public string SaveParentCorrespondence(int SerialNo, char SendMode, string Subject, string Body, string SendDate,
            DataTable dtStudents, string RefNo)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    // Here the command is created inside the try block, so a failure while
                    // building parameters is also caught and rolled back.
                    CmdCAP = new SqlCommand();
                    AddParameter("@SerialNo", System.Data.SqlDbType.SmallInt, 0, SerialNo);
                    AddParameter("@SendMode", System.Data.SqlDbType.Char, 1, SendMode);
                    AddParameter("@Subject", System.Data.SqlDbType.VarChar, 100, Subject);
                    AddParameter("@Content", System.Data.SqlDbType.VarChar, 200, Body);
                    AddParameter("@SendDate", System.Data.SqlDbType.VarChar, 20, SendDate);
                    AddParameter("@RefNo", System.Data.SqlDbType.VarChar, 10, RefNo);
                    CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;
                    CmdCAP.CommandText = "uspSaveParentsCorrespondence";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    int Id = 0;
                    if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                    {
                        // Convert.ToInt16 accepts values only up to 32767. A larger returned
                        // serial number throws OverflowException, which the catch block turns into
                        // a rollback.
                        Id = Convert.ToInt16(CmdCAP.Parameters["@SerialNo"].Value);
                    }
                    // A DBNull or non-positive serial number means nothing usable was saved. The
                    // transaction is rolled back and a fixed message is returned instead of an
                    // exception message.
                    if (Id > 0)
                    {
                        foreach (DataRow dr in dtStudents.Rows)
                        {
                            dr["SerialNo"] = Id;
                        }
                        dtStudents.AcceptChanges();
                        //SqlBulkCopy for Parents Correspondence students
                        SqlBulkCopy bcStudents = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        // Students are sent 60 rows per batch with a 30-second timeout, and
                        // columns are matched by position.
                        bcStudents.BatchSize = 60;
                        bcStudents.BulkCopyTimeout = 30;
                        bcStudents.DestinationTableName = "tblParentsCorrespondenceStudents";
                        bcStudents.WriteToServer(dtStudents);
                        tranCAP.Commit();
                    }
                    else
                    {
                        tranCAP.Rollback();
                        ErrorMessage = "Database error !";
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
        /// Returns a DataSet rather than a table, so the procedure can return several result sets
        /// for one roll number. The error text is copied out through ErrMsg.
        /// </summary>
        public DataSet GetParentsCorrespondenceDetails(string RollNo, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetParentsCorrespondenceDetails");
            ErrMsg = ErrorMessage;
            return DsCAP;
        }
        #endregion
    }
}
