/*
 * Runs the SQL Server reads and writes behind electives, SMTP settings, academic calendar and
 * attendance reports, downloadable resources, transfer and other certificates, news events and
 * student bio ids. Almost every method replaces the shared CmdCAP with a new command, adds
 * parameters through AddParameter, then hands it to SetToDataTable, FillDataSet or
 * SqlCommandExecution and returns whatever the dt, DsCAP or ErrorMessage fields hold afterwards.
 * Methods that replace a set of rows open their own connection into ConCAP, start tranCAP, run a
 * delete or procedure and SqlBulkCopy the caller's DataTable on that same transaction. Because
 * command, connection, transaction and results all live in instance fields, calls on one instance
 * must not overlap.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// Save Students Selected Electives
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="dtStudents"></param>
        /// <returns></returns>

        public string SaveStudentsElectives(int BranchId, int SemesterId, DataTable dtStudents)
        {
            // ErrorMessage is both the status and the return value: it stays empty unless the
            // catch block fills it, so an empty string tells the caller nothing was recorded.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            // These two parameters go only to the delete procedure; the bulk copy below does not
            // use them. Both are sent as TinyInt, so the values must fit 0 to 255.
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);

            CmdCAP.CommandText = "uspDeleteElectiveAssignedStudents";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            // ConCAP is an instance field reassigned to a fresh connection here, and the using
            // block disposes it on every exit, including after a caught exception.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // tranCAP is kept in the shared field so the catch block can reach it; the
                    // command and the bulk copy below are both bound to it.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteNonQuery();
                    // Passing ConCAP and tranCAP puts the copy inside the open transaction; with
                    // default options and no column mappings, dtStudents columns are matched to
                    // tblStudentElectives by position, so their order must follow the table.
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP))
                    {
                        // Rows are sent in batches of 30 but still kept only if Commit runs; for
                        // example 95 rows go as 30, 30, 30 and 5.
                        bulkCopy.BatchSize = 30;
                        bulkCopy.DestinationTableName = "tblStudentElectives";
                        bulkCopy.WriteToServer(dtStudents);
                    }
                    // Commit is the single point where the delete and the copied rows become
                    // permanent; an exception before it leaves both undone through the Rollback
                    // below.
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // tranCAP is a field and is never reset. If Open throws, it may still hold a
                    // finished transaction from an earlier call, whose Connection is null.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    // Nothing is rethrown, including a failed Open, so callers must check the
                    // returned string rather than catch an exception.
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Get Branch Electives
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="Batch"></param>
        /// <param name="SemesterId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public DataTable GetBatchElectives(int CourseId, int Batch, int SemesterId, int BranchId)
        {
            // Sends @Batch as SmallInt, the only difference from the overload below; both call
            // uspGetBatchElectives and return whatever the shared dt field holds after
            // SetToDataTable.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            CmdCAP.CommandText = "uspGetBatchElectives";
            SetToDataTable();
            return dt;
        }

        public DataTable GetBatchElectives(int CourseId, int SemesterId, int BranchId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            CmdCAP.CommandText = "uspGetBatchElectives";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Save Departmentwise Course Elective
        /// </summary>
        /// <param name="QryDelete"></param>
        /// <param name="DtBatchElectives"></param>
        /// <returns></returns>
        public string SaveBatchElectives(string QryDelete, DataTable DtBatchElectives)
        {
            // Empty until the catch block records an exception, and returned as the result.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // QryDelete is caller-built SQL text run as given on the transaction before the copy;
            // whatever it removes comes back through the Rollback if a later step throws.
            CmdCAP.CommandText = QryDelete;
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
                    // With an empty table the copy is skipped but the delete is still committed,
                    // so passing no rows just clears what QryDelete matched. A null table throws
                    // here, which the catch turns into a rollback and an error message.
                    if (DtBatchElectives.Rows.Count > 0)
                    {
                        // Columns map by position into tblMBABatchElectives, and with no BatchSize
                        // set the whole table is sent as one batch.
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP))
                        {
                            bulkCopy.DestinationTableName = "tblMBABatchElectives";
                            bulkCopy.WriteToServer(DtBatchElectives);
                        }
                    }
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Commom to save the Student Mail Id and Faculty Mail Id's
        /// </summary>
        /// <param name="SMTPAddress"></param>
        /// <param name="SMTPUserId"></param>
        /// <param name="SMTPPassword"></param>
        /// <param name="Module"></param>
        /// <returns></returns>
        public string SaveSMTPDetails(string SMTPAddress, string SMTPUserId, string SMTPPassword, char Module)
        {
            CmdCAP = new SqlCommand();
            // Stores the address, user id and password for one Module character through
            // uspSaveSMTPDetails, with declared sizes of 75, 100 and 100; the result is
            // ErrorMessage as SqlCommandExecution leaves it.
            AddParameter("@SMTPAddress", SqlDbType.VarChar, 75, SMTPAddress);
            AddParameter("@SMTPUserId", SqlDbType.VarChar, 100, SMTPUserId);
            AddParameter("@SmTPPwd", SqlDbType.VarChar, 100, SMTPPassword);
            AddParameter("@Module", SqlDbType.Char, 1, Module);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveSMTPDetails");
            return ErrorMessage;
        }
        /// <summary>
        /// Gets Student and faculty Mail Id and passwords
        /// </summary>
        /// <param name="Module"></param>
        /// <returns></returns>
        public DataTable GetSMTPDetails(char Module)
        {
            // Reads the stored SMTP settings for one Module character; the caller gets the shared
            // dt as SetToDataTable leaves it.
            CmdCAP = new SqlCommand();
            AddParameter("@Module", SqlDbType.Char, 1, Module);
            CmdCAP.CommandText = "uspGetSMTPDetails";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Gets students Academic activity/ Status
        /// </summary>
        /// <param name="SectionId"></param>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SubjectId"></param>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <returns></returns>
        public DataSet GetAcademicCalanderDetails(int SectionId, int CourseId, int BranchId, int SemesterId, int SubjectId, string FromDate, string ToDate)
        {
            // Course, branch, semester and section go as TinyInt (0 to 255) and the subject as
            // SmallInt; the result comes back through the shared DsCAP field, so it can hold
            // several tables.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            // An empty FromDate or ToDate leaves @startdate or @enddate off the call instead of
            // sending an empty string. Dates travel as text of up to 11 characters, so their
            // format is whatever the procedure accepts.
            if (FromDate != string.Empty)
            {
                AddParameter("@startdate", SqlDbType.VarChar, 11, FromDate);
            }
            if (ToDate != string.Empty)
            {
                AddParameter("@enddate", SqlDbType.VarChar, 11, ToDate);
            }
            FillDataSet("uspGetAcademicRegisterTables");
            return DsCAP;
        }
        /// <summary>
        /// Gets students Academic activity according to student\student's section.
        /// </summary>
        /// <param name="RollNo"></param>
        /// <param name="SectionId"></param>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <returns></returns>
        public DataSet GetAcademicCalanderDetails_StudentWise(string RollNo, int SectionId, int CourseId, int BranchId, int SemesterId, string FromDate, string ToDate)
        {
            // Same filters as GetAcademicCalanderDetails, but keyed on the student's RollNo of up
            // to 15 characters instead of a subject, against
            // uspGetAcademicRegisterTables_StudentWise.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);

            if (FromDate != string.Empty)
            {
                AddParameter("@startdate", SqlDbType.VarChar, 11, FromDate);
            }

            if (ToDate != string.Empty)
            {
                AddParameter("@enddate", SqlDbType.VarChar, 11, ToDate);
            }
            FillDataSet("uspGetAcademicRegisterTables_StudentWise");
            return DsCAP;
        }

        public DataSet GetAcademicCalanderDetails_StudentWise(string RollNo, int SectionId, int CourseId, int BranchId, int SemesterId, string FromDate, string ToDate, out string ReturnFromDate, out string ReturnToDate)
        {
            // The out values start empty so they are assigned on every path before anything is
            // read back.
            ReturnFromDate = "";
            ReturnToDate = "";

            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);

            if (FromDate != string.Empty)
            {
                AddParameter("@startdate", SqlDbType.VarChar, 11, FromDate);
            }

            if (ToDate != string.Empty)
            {
                AddParameter("@enddate", SqlDbType.VarChar, 11, ToDate);
            }
            // A date that was left out above is sent as null, so the procedure can still return
            // the range it used.
            if (!CmdCAP.Parameters.Contains("@startdate"))
                CmdCAP.Parameters.Add("@startdate", SqlDbType.VarChar, 11).Value = DBNull.Value;
            if (!CmdCAP.Parameters.Contains("@enddate"))
                CmdCAP.Parameters.Add("@enddate", SqlDbType.VarChar, 11).Value = DBNull.Value;
            // After the two checks above both parameters exist, so these lookups by name cannot
            // miss; InputOutput lets the procedure write back the dates it used.
            CmdCAP.Parameters["@startdate"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@enddate"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetAcademicRegisterTables_StudentWise");
            // Read after FillDataSet, when output values are available; a DBNull left by the
            // procedure becomes an empty string through ToString, so no FromDate and a null
            // @startdate give ReturnFromDate = "".
            ReturnFromDate = CmdCAP.Parameters["@startdate"].Value.ToString();
            ReturnToDate = CmdCAP.Parameters["@enddate"].Value.ToString();
            return DsCAP;
        }

        /// <summary>
        /// Gets Resources CourseId,branchid,ResType
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="_ResType"></param>
        public DataTable getResources(int CourseId, int BranchId, int _ResType, int SemesterId)
        {
            // CourseId and BranchId are sent only when above 0, while SemesterId is sent when 0 or
            // above, so -1 leaves the semester out but 0 is passed as a real value. For example
            // (2, 0, 1, 0) sends @CourseId=2, @SemesterId=0 and @ResType=1 with no @BranchId.
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            // @ResType is the one filter that is always sent.
            AddParameter("@ResType", SqlDbType.TinyInt, 0, _ResType);
            CmdCAP.CommandText = "uspGetResources";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Gets Resources CourseId,branchid,ResType
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="_ResType"></param>
        public DataTable getResources(int CourseId, int BranchId, int _ResType, int SemesterId, int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            AddParameter("@ResType", SqlDbType.TinyInt, 0, _ResType);
            // Adds @uploadedby on top of the four-argument filters only when EmployeeId is above
            // 0; it goes as SmallInt, so ids over 32767 do not fit.
            if (EmployeeId > 0)
            {
                AddParameter("@uploadedby", SqlDbType.SmallInt, 0, EmployeeId);
            }
            CmdCAP.CommandText = "uspGetResources";
            SetToDataTable();
            return dt;
        }

        public DataTable getResources(int _StudentId, int _ResType, string _Keyword)
        {
            CmdCAP = new SqlCommand();
            // @StudentId is always sent; @ResType only when above 0 and @Keyword, up to 100
            // characters, only when it is not the empty string.
            AddParameter("@StudentId", SqlDbType.Int, 0, _StudentId);
            if (_ResType > 0)
                AddParameter("@ResType", SqlDbType.TinyInt, 0, _ResType);
            if (_Keyword != "")
                AddParameter("@Keyword", SqlDbType.VarChar, 100, _Keyword);
            CmdCAP.CommandText = "uspGetResourcesByCriteria";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Delete the resource By using resource Id
        /// </summary>
        /// <param name="ResourceId"></param>
        public string DeleteResources(int ResourceId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ResourceId", SqlDbType.Int, 0, ResourceId);
            // The result is ErrorMessage as SqlCommandExecution leaves it.
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteResource");
            return ErrorMessage;
        }

        /// <summary>
        /// Save the Download type Resources
        /// </summary>
        /// <param name="ResTitle"></param>
        /// <param name="ResType"></param>
        /// <param name="UserId"></param>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="FileName"></param>
        /// <param name="ResId"></param>
        /// <param name="SemesterId"></param>
        public string saveResource(string ResTitle, int ResType, string UserId, int CourseId, int BranchId, string FileName, out int ResId, int SemesterId)
        {
            // ResId is an out parameter, so it is assigned 0 first; that same 0 is the value
            // handed to AddParameter for @ResId below.
            ResId = 0;
            CmdCAP = new SqlCommand();

            AddParameter("@ResTitle", SqlDbType.VarChar, 200, ResTitle);
            AddParameter("@ResType", SqlDbType.TinyInt, 0, ResType);
            AddParameter("@UserId", SqlDbType.VarChar, 10, UserId);
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.Int, 0, BranchId);
            AddParameter("@ResId", SqlDbType.Int, 0, ResId);
            AddParameter("@FileName", SqlDbType.VarChar, 50, FileName);
            AddParameter("@SemesterId", SqlDbType.SmallInt, 0, SemesterId);

            // With Output direction the 0 is not sent; the procedure's assignment is read back
            // once the command has run.
            CmdCAP.Parameters["@ResId"].Direction = ParameterDirection.Output;

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveResources");
            // ResId stays 0 if the procedure leaves @ResId null, for example when the command
            // fails.
            if (CmdCAP.Parameters["@ResId"].Value != null && CmdCAP.Parameters["@ResId"].Value != DBNull.Value)
                ResId = Convert.ToInt32(CmdCAP.Parameters["@ResId"].Value);
            return ErrorMessage;
        }
        /// <summary>
        /// Gets the students having the given backlog subject
        /// </summary>
        /// <param name="SubjectId"></param>
        /// <returns></returns>
        public DataTable getStudentsByBacklogSubjectWise(int SubjectId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetStudentsByBacklogSubject";
            // The subject id goes as Int here, while most ids in this class are TinyInt or
            // SmallInt.
            AddParameter("@SubjectId", SqlDbType.Int, 0, SubjectId);
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Gets the tc issue numbers 
        /// </summary>
        /// <param name="strRoleNumber"></param>
        /// <returns></returns>
        public DataTable GetStudentsTcIssueDetails(string strRoleNumber)
        {
            CmdCAP = new SqlCommand();
            // Looks up TC issue details for one roll number of up to 15 characters.
            AddParameter("@RollNo", SqlDbType.VarChar, 15, strRoleNumber);
            CmdCAP.CommandText = "uspGetStudentTCIssueDetails";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Inserts tc issue details based on the rollno
        /// </summary>
        /// <param name="strStudentIds"></param>
        /// <returns></returns>
        public string InsertTCIssueDetails(string strStudentIds)
        {
            CmdCAP = new SqlCommand();
            // Several student ids travel together in one VarChar(500) string; a longer list does
            // not fit the declared size.
            AddParameter("@strStudenIds", SqlDbType.VarChar, 500, strStudentIds);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveStudentTCIssueDetails");
            return ErrorMessage;
        }

        public DataTable GetStudentsDetailsForTcByRolenos(string strRoleNumbers)
        {
            CmdCAP = new SqlCommand();
            // Like GetStudentsByRolenos, several roll numbers share one 500-character string.
            AddParameter("@strRolenos", SqlDbType.VarChar, 500, strRoleNumbers);
            CmdCAP.CommandText = "uspGetStudentDetailsForTcByRollnos";
            SetToDataTable();
            return dt;
        }

        public string InsertTCDetails(int TCNo, string TCDate, string RollNo, string DOLeaving, string DOAppl, bool IsCourseComplete, bool IsNoDues, string ScholarshipName, string Conduct, out int ReturnNo, int RelievedSemester, string TCReason)
        {
            // ReturnNo starts at 0 and keeps it when @TCNo comes back null.
            ReturnNo = 0;
            CmdCAP = new SqlCommand();

            AddParameter("@TCNo", SqlDbType.Int, 0, TCNo);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@TCDate", SqlDbType.VarChar, 12, TCDate);
            AddParameter("@DOLeaving", SqlDbType.VarChar, 12, DOLeaving);
            AddParameter("@DOAppl", SqlDbType.VarChar, 12, DOAppl);
            AddParameter("@IsCourseComplete", SqlDbType.Bit, 0, IsCourseComplete);
            AddParameter("@IsNoDues", SqlDbType.Bit, 0, IsNoDues);
            AddParameter("@SchName", SqlDbType.VarChar, 50, ScholarshipName);
            AddParameter("@Conduct", SqlDbType.VarChar, 50, Conduct);
            AddParameter("@relievedsemester", SqlDbType.TinyInt, 0, RelievedSemester);
            AddParameter("@tcreason", SqlDbType.VarChar, 300, TCReason);

            // InputOutput sends the given TCNo to uspInsertTcDetails and reads back whatever the
            // procedure leaves in it; the dates go as text of up to 12 characters and the two
            // flags as Bit.
            CmdCAP.Parameters["@TCNo"].Direction = ParameterDirection.InputOutput;
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertTcDetails");
            // Only DBNull is checked; any other value is converted with Convert.ToInt32 into
            // ReturnNo.
            if (CmdCAP.Parameters["@TCNo"].Value != DBNull.Value)
            {
                ReturnNo = Convert.ToInt32(CmdCAP.Parameters["@TCNo"].Value);
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Gets the list of resource types
        /// </summary>
        /// <returns></returns>
        public DataTable GetResourceTypes()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetResourceTypes";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Update the certificate SerialNo
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="CertificateType"></param>
        /// <returns></returns>
        public string UpdateCertificateTypeSerialno(int SerialNo, string CertificateType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CertificateType", SqlDbType.VarChar, 50, CertificateType);
            // SerialNo is written into the text as its integer digits while CertificateType stays
            // a parameter matched against shortname; SerialNo 120 gives update tblcertificatetypes
            // set serialno=120 where shortname=@CertificateType, which updates every row with that
            // shortname.
            string QryUpdate = "update tblcertificatetypes set serialno=" + SerialNo + " where shortname=@CertificateType";
            SqlCommandExecution(CommandType.Text, QryUpdate);
            return ErrorMessage;
        }

        /// <summary>
        ///Gets the Students Details By Rollnos
        /// </summary> 
        /// <param name="strRoleNumbers"></param>
        /// <returns></returns>
        public DataTable GetStudentsByRolenos(string strRoleNumbers)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@strRolenos", SqlDbType.VarChar, 500, strRoleNumbers);
            CmdCAP.CommandText = "uspGetStudentDetailsByRollnos";
            SetToDataTable();
            return dt;
        }

        public DataSet GetStudentsByRolenos(string strRoleNumbers, string CertificateType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@strRolenos", SqlDbType.VarChar, 500, strRoleNumbers);
            AddParameter("@certificatetype", SqlDbType.Char, 2, CertificateType);
            FillDataSet("uspGetStudentDetailsByRollnos");
            return DsCAP;
        }
        /// <summary>
        /// Save the Issued certification to students
        /// </summary>
        /// <param name="DtIssuingtudents"></param>
        /// <returns></returns>
        public string SaveStudentIssuedCertificates(DataTable DtIssuingtudents)
        {
            // Cleared and then returned unchanged: no exception is caught here, so a failed copy
            // reaches the caller as an exception rather than as a message.
            ErrorMessage = string.Empty;
            // Built from the connection string alone, so SqlBulkCopy opens its own connection with
            // no transaction of ours around it; columns map by position into
            // tblissuedcertificates.
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConStrng))
            {
                bulkCopy.DestinationTableName = "tblissuedcertificates";
                bulkCopy.WriteToServer(DtIssuingtudents);
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Insert, Update, Delete the , New and Events
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="EventName"></param>
        /// <param name="TranType"></param>
        /// <returns></returns>
        public string InsertUpdateDeleteNewsEvent(int SerialNo, string EventName, string TranType)
        {
            CmdCAP = new SqlCommand();
            // TranType is one character and EventName up to 100; @SerialNo is TinyInt, so its
            // value must fit 0 to 255.
            AddParameter("@TranType", SqlDbType.VarChar, 1, TranType);
            AddParameter("@EventName", SqlDbType.VarChar, 100, EventName);
            AddParameter("@SerialNo", SqlDbType.TinyInt, SerialNo, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateDeleteNewsEvent");
            return ErrorMessage;
        }

        public DataTable GetNewsEvents()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetNewsEvents";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Show the details of the Students
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="Batch"></param>
        /// <param name="Section"></param>
        /// <returns></returns>
        public DataTable ShowStudentsBioIds(int CourseId, int BranchId, int Batch, int Section)
        {
            CmdCAP = new SqlCommand();
            // Course and branch go as TinyInt and batch as SmallInt; @Section is sent only when
            // Section is above 0, so 0 leaves the section filter off the call.
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            if (Section > 0)
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            CmdCAP.CommandText = "uspGetStudentBioIds";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Save the  documents Student Ids
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="Batch"></param>
        /// <param name="Section"></param>
        /// <param name="dtBioIds"></param>
        /// <returns></returns>
        public string SaveStudentBioIds(int CourseId, int BranchId, int SemesterId, int Batch, int Section, DataTable dtBioIds)
        {
            // Empty unless one of the catch blocks records a message, and returned as the result.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            string SavedQry;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    SavedQry = string.Empty;
                    // SemesterId 0 or above selects StudentIds from tblRollNumbers by branch and
                    // semester, ignoring CourseId and Batch; a negative SemesterId uses
                    // tblRollNumbers_alumini keyed by cid, branch and acadamicbatch instead.
                    if (SemesterId >= 0)
                    {
                        // BranchId 5, SemesterId 2 and Section 0 give Delete From tblStudentBioId
                        // Where StudentId In(Select StudentId From tblRollNumbers Where BranchId=5
                        // And SemesterId=2); Section 3 adds And SectionId=3 before the closing
                        // bracket.
                        SavedQry = "Delete From tblStudentBioId Where StudentId In(Select StudentId From tblRollNumbers Where BranchId="
                      + BranchId + " And SemesterId=" + SemesterId + ((Section > 0) ? " And SectionId=" + Section : string.Empty) + ")";
                    }
                    else
                    {
                        // SemesterId -1, CourseId 1, BranchId 5, Batch 12 and Section 0 give a
                        // subquery reading From tblRollNumbers_alumini Where cid=1 and BranchId=5
                        // And acadamicbatch=12.
                        SavedQry = "Delete From tblStudentBioId Where StudentId In(Select StudentId From tblRollNumbers_alumini Where cid="
                     + CourseId + " and BranchId=" + BranchId + " And acadamicbatch=" + Batch + ((Section > 0) ? " And SectionId=" + Section : string.Empty) + ")";
                    }
                    // The delete text is fixed before Open, then the delete and the copy both run
                    // on tranCAP.
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = SavedQry;
                    CmdCAP.ExecuteNonQuery();
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP))
                    {
                        // Rows go in batches of 60 inside the transaction; for example 130 rows
                        // are sent as 60, 60 and 10, and none are kept unless Commit runs.
                        bulkCopy.BatchSize = 60;
                        bulkCopy.DestinationTableName = "tblStudentBioId";
                        bulkCopy.WriteToServer(dtBioIds);
                    }
                    tranCAP.Commit();
                }
                catch (SqlException sex)
                {
                    // A duplicate key (2627) is reported as a duplicate id.
                    if (sex.Number == 2627)
                        ErrorMessage = "Duplicate Id not allowed";
                    else
                        ErrorMessage = sex.Message;
                }
                catch (Exception ex)
                {
                    // Only this catch rolls back explicitly; on the SqlException path above no
                    // Commit runs, so neither the delete nor the copied rows take effect once the
                    // using block closes the connection.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// import the students ids based on the criteria
        /// </summary>
        /// <param name="DtIds"></param>
        /// <returns></returns>
        public string ImportStudentBioIds(DataTable DtIds)
        {
            // Cleared first and returned, empty unless the catch block records an exception.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspimportbioids";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // The rows are copied into tblSchAppNoTemp on tranCAP and uspimportbioids then
                    // runs on the same connection and transaction, so it can read those
                    // uncommitted rows; Commit keeps the copy and the procedure's work together.
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP))
                    {
                        bulkCopy.DestinationTableName = "tblSchAppNoTemp";
                        bulkCopy.WriteToServer(DtIds);
                        CmdCAP.ExecuteNonQuery();
                    }
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // The message is stored before Rollback is tried.
                    ErrorMessage = ex.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Get students Semester Wise Marks
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="CurrentSemesterId"></param>
        /// <param name="MarksSemester"></param>
        /// <param name="ExamType"></param>
        /// <returns></returns>
        public DataSet GetStudentsMarks(int CourseId, int BranchId, int CurrentSemesterId, int MarksSemester, char ExamType, int Batch)
        {
            CmdCAP = new SqlCommand();
            // @SemesterId1 always carries MarksSemester, while @SemesterId takes CurrentSemesterId
            // only when it is 0 or above and @Batch is sent only when above 0; ExamType goes as
            // one character.
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (CurrentSemesterId >= 0)
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, CurrentSemesterId);
            AddParameter("@SemesterId1", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            if (Batch > 0)
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            FillDataSet("uspGetStudentsToPreviousMarks");
            return DsCAP;
        }
        /// <summary>
        ///  Get Subjects Wise Marks
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <returns></returns>
        public DataTable GetSubjectsForMarks(int CourseId, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            // The three ids are written into the SQL text, so CourseId 1, BranchId 4 and
            // SemesterId 3 end it with Where CourseId=1 And BranchId=4 And SemesterId=3;
            // SetToDataTable is given CommandType.Text to run it as plain SQL.
            CmdCAP.CommandText = "Select SubjectId,SubjectCode,SubjectName,Credits,ShortForm,SubjectType From tblJNTUSubjects Where CourseId="
              + CourseId + " And BranchId=" + BranchId + " And SemesterId=" + SemesterId;
            SetToDataTable(CommandType.Text);
            return dt;
        }

        /// <summary>
        /// Gets the students absent for the given number of consecutive days before a date
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SectionId"></param>
        /// <param name="NoOfDays"></param>
        /// <param name="DateBefore"></param>
        /// <param name="OnlyHostel"></param>
        public DataTable getConsNoOfDaysAbsentiesReport(int CourseId, int BranchId, int SemesterId, int SectionId, int NoOfDays, string DateBefore, string OnlyHostel)
        {
            CmdCAP = new SqlCommand();
            // Every filter except OnlyHostel is always sent here, including SemesterId; the
            // procedure is the same one getConsequentNoOfDaysAbsentiesStudents calls.
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.Int, 0, SemesterId);
            AddParameter("@Section", SqlDbType.Int, 0, SectionId);
            AddParameter("@NoOfDays", SqlDbType.Int, 0, NoOfDays);
            AddParameter("@DateBefore", SqlDbType.VarChar, 12, DateBefore);
            // An empty OnlyHostel leaves @OnlyHostel off the call.
            if (OnlyHostel != "")
            {
                AddParameter("@OnlyHostel", SqlDbType.VarChar, 1, OnlyHostel);
            }
            CmdCAP.CommandText = "uspGetConsequentNoOfDaysAbsentiesStudents";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Gets the report of students with consequent no of absents
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SectionId"></param>
        /// <param name="Date"></param>
        /// <param name="OnlyHostel"></param>
        public DataTable getConsequentNoOfDaysAbsentiesStudents(int CourseId, int BranchId, int SemesterId, int SectionId, string Date, int NofDatys, string OnlyHostel)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            // Here @SemesterId is sent only when 0 or above, unlike
            // getConsNoOfDaysAbsentiesReport, which always sends it.
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.Int, 0, SemesterId);
            }
            AddParameter("@Section", SqlDbType.Int, 0, SectionId);
            AddParameter("@NoOfDays", SqlDbType.Int, 0, NofDatys);
            // The one Date value is sent as both @fdate and @DateBefore.
            AddParameter("@fdate", SqlDbType.VarChar, 12, Date);
            AddParameter("@DateBefore", SqlDbType.VarChar, 12, Date);
            if (OnlyHostel != "")
            {
                AddParameter("@OnlyHostel", SqlDbType.VarChar, 1, OnlyHostel);
            }
            CmdCAP.CommandText = "uspGetConsequentNoOfDaysAbsentiesStudents";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Gets Absenties Report
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SectionId"></param>
        /// <param name="PeriodId"></param>
        /// <param name="Date"></param>
        /// <returns></returns>
        public DataTable getAbsentiesReport(int CourseId, int BranchId, int SemesterId, int SectionId, int PeriodId, string Date, string OnlyHostel)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.Int, 0, SemesterId);
            AddParameter("@Section", SqlDbType.Int, 0, SectionId);
            // PeriodId above 0 adds @PeriodId; 0 or below leaves it off. @Date goes as text of up
            // to 12 characters.
            if (PeriodId > 0)
            {
                AddParameter("@PeriodId", SqlDbType.Int, 0, PeriodId);
            }
            AddParameter("@Date", SqlDbType.VarChar, 12, Date);
            if (OnlyHostel != "")
            {
                AddParameter("@OnlyHostel", SqlDbType.VarChar, 1, OnlyHostel);
            }
            CmdCAP.CommandText = "uspGetAbsentiesReport";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Gets  section
        /// </summary>
        /// <returns></returns>
        public DataTable getSections(int BranchId)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspGetSections";
            // BranchId 0 or below sends no @BranchId.
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.Int, 0, BranchId);
            }
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Gets the allocated subjects,students to faculty and store attendance to the faculty subject
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="Section"></param>
        /// <param name="EmployeeId"></param>
        /// <returns></returns>
        public DataSet GetFacultySubjectsAndStudents(int CourseId, int BranchId, int SemesterId, int Section, int EmployeeId, string DOA, out string ReturnString)
        {
            // ReturnString is an out parameter, so it is set before anything can fail.
            ReturnString = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            FillDataSet("uspGetFacultySubjectsAndStudents");
            // ReturnString copies whatever ErrorMessage holds after FillDataSet, so the caller
            // gets both the DataSet and any recorded message.
            ReturnString = ErrorMessage;
            return DsCAP;
        }
    }
}
