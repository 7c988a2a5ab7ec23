/*
 * Reads and writes marks, credits, faculty analysis and student lists in a second SQL Server
 * database. That database's server, catalog and login come from CAPAdminDAL's remote details and
 * are laid over the connection string from General.GetConnectionString. Each public method starts
 * a fresh SqlCommand and adds parameters through AddParameter. Readers then call FillDataSet or
 * FillDataTable. Writers open their own connection and transaction and run uspSaveMarks or a
 * delete, then SqlBulkCopy loads. Every writer returns an empty string on success and a message
 * otherwise. Connection, command, adapter, dataset, table and transaction are fields that each
 * call overwrites, so an instance serves one call at a time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
namespace NsCAPDAL
{
    public class CAPOldData:IDisposable
    {
        /// <summary>
        /// Reassigned by each using block, so it refers to the connection of the most recent call
        /// and is already disposed once that call returns.
        /// </summary>
        SqlConnection ConCAP;
        /// <summary>
        /// Rebuilt at the start of each public method; AddParameter and AddIdListParameters append
        /// to whatever command is here, so it must be created before any parameter is added.
        /// </summary>
        SqlCommand CmdCAP;
        /// <summary>
        /// Shared by all writers; the catch blocks test its Connection, which becomes null once the
        /// transaction is committed or rolled back, so a finished transaction is never rolled back
        /// twice.
        /// </summary>
        SqlTransaction tranCAP;
        SqlDataAdapter DaCAP;
        DataSet DsCAP;
        DataTable dtCAP;
        /// <summary>
        /// Connection string of the remote database; it stays empty unless the constructor received
        /// exactly four parts, in which case every Open on it fails.
        /// </summary>
        string ConStrng = String.Empty;
        /// <summary>
        /// Base string whose other settings (pooling, timeouts and so on) the remote string
        /// inherits; SaveJNTUMarks also uses it directly to write failed students to this database.
        /// </summary>
        string ConDBString = General.GetConnectionString();
        public CAPOldData()
        {
            // the previous years' database, as SaveRemoteDetails keeps it (IPAddress~DBName~UserId~Pwd)
            string[] Remote = new CAPAdminDAL().GetRemoteDBDetails().Split('~');
            if (Remote.Length == 4) ConStrng = new SqlConnectionStringBuilder(ConDBString) { DataSource = Remote[0], InitialCatalog = Remote[1], UserID = Remote[2], Password = Remote[3] }.ToString();
        }
        #region IDisposable Members

        /// <summary>
        /// Drops the reference to the connection only when it is closed; the connections themselves
        /// are already disposed by the using blocks in each method.
        /// </summary>
        public void Dispose()
        {
            if (ConCAP != null)
            {
                if (ConCAP.State == ConnectionState.Closed)
                {
                    ConCAP = null;
                }
            }
        }

        #endregion


        /// <summary>
        /// Runs the stored procedure whose name the caller has put in CmdCAP.CommandText and keeps
        /// the first result table. Any exception is caught, including a failed Open, so the caller
        /// then gets the empty table created first rather than an error.
        /// </summary>
        void FillDataTable()
        {
            // Created before the connection is opened so that a failure returns an empty table,
            // not the result of an earlier call.
            dtCAP = new DataTable();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.Connection = ConCAP;
                    DaCAP = new SqlDataAdapter(CmdCAP);
                    ConCAP.Open();
                    DsCAP = new DataSet();
                    DaCAP.Fill(DsCAP);
                    if (DsCAP.Tables.Count > 0)
                    {
                        // Only the first result set is kept; further tables returned by the
                        // procedure are dropped.
                        dtCAP = DsCAP.Tables[0];
                    }
                }
                catch (Exception )
                {

                    
                }
            } 
        }

        /// <summary>
        /// Adds one typed input parameter to the current CmdCAP. A size of 0 or less leaves Size
        /// unset so the provider infers it from the value. Output string parameters pass 50 here,
        /// because without a size a varchar output value cannot be received.
        /// </summary>
        void AddParameter(string paramName, SqlDbType dbType, int paramSize, object paramValue)
        {
            SqlParameter itrParam = new SqlParameter();
            itrParam.ParameterName = paramName;
            itrParam.SqlDbType = dbType;
            if (paramSize > 0)
            {
                itrParam.Size = paramSize;
            }
            itrParam.Value = paramValue;
            CmdCAP.Parameters.Add(itrParam);
        }

        string AddIdListParameters(string Ids)
        {
            string Placeholders = "";
            if (string.IsNullOrEmpty(Ids))
            {
                return Placeholders;
            }
            int Index = 0;
            foreach (string Id in Ids.Split(','))
            {
                if (Id.Trim() == "")
                {
                    continue;
                }
                string ParamName = "@StudentId" + Index;
                // Values are sent as trimmed strings, so the server converts them to the column's
                // type when comparing.
                CmdCAP.Parameters.AddWithValue(ParamName, Id.Trim());
                Placeholders += ParamName + ",";
                Index++;
            }
            return Placeholders;
        }

        void SetDeleteAllCommand(string TableName)
        {
            CmdCAP.CommandType = CommandType.Text;
            CmdCAP.CommandText =
                "DECLARE @Sql nvarchar(max) = N'DELETE FROM ' + " +
                "CASE WHEN PARSENAME(@TableName, 4) IS NOT NULL THEN QUOTENAME(PARSENAME(@TableName, 4)) + N'.' ELSE N'' END + " +
                "CASE WHEN PARSENAME(@TableName, 4) IS NOT NULL OR PARSENAME(@TableName, 3) IS NOT NULL THEN ISNULL(QUOTENAME(PARSENAME(@TableName, 3)), N'') + N'.' ELSE N'' END + " +
                "CASE WHEN PARSENAME(@TableName, 4) IS NOT NULL OR PARSENAME(@TableName, 3) IS NOT NULL OR PARSENAME(@TableName, 2) IS NOT NULL THEN ISNULL(QUOTENAME(PARSENAME(@TableName, 2)), N'') + N'.' ELSE N'' END + " +
                "QUOTENAME(PARSENAME(@TableName, 1)); " +
                "IF @Sql IS NULL RAISERROR(N'Invalid object name.', 16, 1) ELSE EXEC sp_executesql @Sql;";
            // NVarChar with size 0 lets the length follow the table name, so long names are not
            // cut.
            AddParameter("@TableName", SqlDbType.NVarChar, 0, TableName);
        }

        /// <summary>
        /// Runs the named stored procedure on a new connection and leaves the result sets in DsCAP.
        /// Unlike FillDataTable it catches nothing, so connection or procedure errors reach the
        /// caller. Output parameters are populated once Fill has read all results, which is why
        /// callers read them after this returns.
        /// </summary>
        void FillDataSet(string CommandText)
        {
            CmdCAP.CommandText = CommandText;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            DaCAP = new SqlDataAdapter(CmdCAP);
            DsCAP = new DataSet();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP.Connection = ConCAP;
                ConCAP.Open();  
                DaCAP.Fill(DsCAP);
            }
        }
        /// <summary>
        /// Parameters below their thresholds are not sent at all: semesters are sent from 0 upward,
        /// while Section and Batch must be above 0. Passing -1 for a semester or 0 for Section or
        /// Batch therefore leaves the procedure without that value.
        /// </summary>
        public DataSet GetExternalMarks(int CourseId,int BranchId,int MarksSemester,int CurrentSemester,int Section,int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (MarksSemester >= 0)
            {
                AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            }
            if (CurrentSemester >= 0)
            {
                AddParameter("@CurrentSemester", SqlDbType.TinyInt, 0, CurrentSemester);
            }
            if (Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            FillDataSet("uspGetExternalMarks");
            return DsCAP;
        }

        public DataSet GetExternalMarks(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, int Section, int Batch,out string TableName)
        {
            TableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (MarksSemester >= 0)
            {
                AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            }
            if (CurrentSemester >= 0)
            {
                AddParameter("@CurrentSemester", SqlDbType.TinyInt, 0, CurrentSemester);
            }
            if (Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            AddParameter("@TName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetExternalMarks");
            if (CmdCAP.Parameters["@TName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TName"].Value.ToString();
            }

            return DsCAP;
        }

        /// <summary>
        /// Here MarksSemester is always sent, and CurrentSemester only when above 0, so 0 is
        /// omitted, unlike the overloads that send it from 0 upward.
        /// </summary>
        public DataSet GetExternalMarks(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            if (CurrentSemester > 0)
            {
                AddParameter("@CurrentSemester", SqlDbType.TinyInt, 0, CurrentSemester);
            }
            if (Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            FillDataSet("uspGetExternalMarks");
            return DsCAP;
        }
        public DataSet GetExternalMarks(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, bool ShowAssignedFaculty, out string TableName)
        {
            TableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            if (CurrentSemester >= 0)
            {
                AddParameter("@CurrentSemester", SqlDbType.TinyInt, 0, CurrentSemester);
            }
            AddParameter("@IsShowAssignedFaculty", SqlDbType.Bit, 0, ShowAssignedFaculty);
            AddParameter("@TName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetExternalMarks");
            if (CmdCAP.Parameters["@TName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TName"].Value.ToString();
            }
            
            return DsCAP;
        }
        public DataSet GetExternalMarks(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, bool ShowAssignedFaculty, out string TableName, int Batch)
        {
            TableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            if (CurrentSemester >= 0)
            {
                AddParameter("@CurrentSemester", SqlDbType.TinyInt, 0, CurrentSemester);
            }
            AddParameter("@IsShowAssignedFaculty", SqlDbType.Bit, 0, ShowAssignedFaculty);
            AddParameter("@TName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TName"].Direction = ParameterDirection.Output;
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            FillDataSet("uspGetExternalMarks");
            if (CmdCAP.Parameters["@TName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TName"].Value.ToString();
            }

            return DsCAP;
        }
        /// <summary>
        /// Sends all four values unconditionally to the same procedure as GetExternalMarks. TinyInt
        /// parameters hold 0 to 255 and SmallInt holds the batch year.
        /// </summary>
        public DataSet GetAluminiMarks(int CourseId, int BranchId, int MarksSemester,int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            FillDataSet("uspGetExternalMarks");
            return DsCAP;
        }


        /// <summary>
        /// Saves a marks entry atomically on one connection and transaction. First uspSaveMarks is
        /// given the column names, table name, entry type and optional year. Next, earlier
        /// failed-student rows for these students and this semester are deleted. Finally the three
        /// tables are bulk-loaded. An empty return means committed; otherwise the exception message
        /// is returned after rollback.
        /// </summary>
        public string InsertExternalMarks(string TableName,DataTable dtMarks,DataTable dtCredits,int SerialNo,string StudentIds, 
            DataTable dtFailedStudents,int MarksSemester,string ColumnNames, char EntryType,int Batch)
        {
            string StrResult = "";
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
                    AddParameter("@ShortNames", SqlDbType.VarChar, 500, ColumnNames);
                    AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                    AddParameter("@EntryType", SqlDbType.Char, 1, EntryType);
                    if (Batch > 0)
                    {
                        AddParameter("@Year", SqlDbType.SmallInt, 0, Batch);
                    }
                    CmdCAP.CommandText = "uspSaveMarks";
                    CmdCAP.ExecuteNonQuery();
                    CmdCAP.CommandType = CommandType.Text;
                    // Parameters of uspSaveMarks must be cleared before the delete, because the id
                    // parameters added next share this command.
                    CmdCAP.Parameters.Clear();
        
                    
                    CmdCAP.CommandType = CommandType.Text;
                    // The trailing "0)" closes the list after the last comma AddIdListParameters
                    // leaves, so "12,34" gives In(@StudentId0,@StudentId1,0) and an empty list
                    // gives In(0).
                    CmdCAP.CommandText = "Delete From ECAP.dbo.tblFailedStudents Where StudentId In(" + AddIdListParameters(StudentIds) + "0) And Semester=" + MarksSemester;
                    CmdCAP.ExecuteNonQuery();
                    // CheckConstraints and FireTriggers make the loads behave like ordinary
                    // inserts. Without column mappings SqlBulkCopy maps by position, so each
                    // DataTable's column order must match its destination table.
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers, tranCAP))
                    {
                        bulkCopy.DestinationTableName = TableName;
                        bulkCopy.WriteToServer(dtMarks);
                        // Replace changes every "Marks" in the name, so "tblMarks_CSE" loads
                        // credits into "tblCredits_CSE".
                        bulkCopy.DestinationTableName = TableName.Replace("Marks", "Credits");
                        bulkCopy.WriteToServer(dtCredits);
                        bulkCopy.DestinationTableName = "ECAP.dbo.tblFailedStudents";
                        bulkCopy.WriteToServer(dtFailedStudents);
                    }

                    tranCAP.Commit();

                }
                catch (Exception Ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    StrResult = Ex.Message;
                }
            }
            return StrResult;
        }

        /// <summary>
        /// Sends all arguments except Section, which is sent only when above 0. The rows come back
        /// from uspGetAnalysis through FillDataTable, so any failure yields an empty table.
        /// </summary>
        public DataTable GetFacultyAnalysis(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, int Section,char AnalysisType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@CurrentSemester", SqlDbType.TinyInt, 0, CurrentSemester);
            AddParameter("@AnalysisType", SqlDbType.Char, 1, AnalysisType);
            if(Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            CmdCAP.CommandText = "uspGetAnalysis";
            FillDataTable();
            return dtCAP;
        }

        public DataTable GetFacultyAnalysis(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, int Section, char AnalysisType,int Batch,out string TableName)
        {
            CmdCAP = new SqlCommand();
            TableName = "";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (MarksSemester >= 0)
            {
                AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            }
            if (CurrentSemester > 0)
            {
                AddParameter("@CurrentSemester", SqlDbType.TinyInt, 0, CurrentSemester);
            }
            AddParameter("@AnalysisType", SqlDbType.Char, 1, AnalysisType);
            if (Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetAnalysis";
            FillDataTable();
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }

            return dtCAP;
        }
        /// <summary>
        /// Replaces the whole contents of the named table with DtFAnalysis inside one transaction,
        /// so on failure the old rows remain. Errors are returned with an "Error : " prefix, unlike
        /// the other writers, and callers comparing messages must allow for it.
        /// </summary>
        public string SaveFacultyAnalysys(DataTable DtFAnalysis, string TableName)
        {
            string StrResult = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    // The delete command is set up before Connection and Transaction are attached;
                    // it only needs both by the time ExecuteNonQuery runs.
                    SetDeleteAllCommand(TableName);
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP,SqlBulkCopyOptions.Default, tranCAP))
                    {
                        bulkCopy.DestinationTableName = TableName;
                        bulkCopy.WriteToServer(DtFAnalysis);
                        // Commit runs after WriteToServer and inside the bulk copy block, so a
                        // failed load leaves the delete uncommitted and it is rolled back in the
                        // catch.
                        tranCAP.Commit();
                    }

                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    StrResult = "Error : " + ex.Message;

                }
            }
            return StrResult;
        }
        /// <summary>
        /// Reads from uspGetAllExternalMarks. SemesterId is sent from 0 upward and Batch only above
        /// 0.
        /// </summary>
        public DataSet GetAllYearsMarks(int CourseId,int BranchId,int SemesterId,int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            FillDataSet("uspGetAllExternalMarks");
            return DsCAP; 
        }
        /// <summary>
        /// SectionId is always sent, so 0 reaches the procedure as a value rather than being left
        /// out.
        /// </summary>
        public DataSet GetAllYearsMarks(int CourseId, int BranchId, int SemesterId, int Batch,int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            FillDataSet("uspGetAllExternalMarks");
            return DsCAP; 
        }
        /// <summary>
        /// Here SemesterId is sent only when above 0, so 0 is left out, unlike the other two
        /// overloads.
        /// </summary>
        public DataSet GetAllYearsMarks(int CourseId, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (SemesterId > 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            FillDataSet("uspGetAllExternalMarks");
            return DsCAP;
        }

        public string SaveJNTUMarks(int CourseId, int BranchId, int CurrentSemesterId, int MarksSemester, DataTable dtMarks,
            string ShortNames, char ExamType, DataTable dtCredits, DataTable dtInternalMarks, DataTable dtFailed,int Batch)
        {
            string Result = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.StoredProcedure;
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (CurrentSemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, CurrentSemesterId);
            }
            AddParameter("@SemesterId1", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@ShortNames", SqlDbType.VarChar, 500, ShortNames);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            AddParameter("@EntryType", SqlDbType.Char, 1, 'R');
            if (Batch > 0)
            {
                AddParameter("@Year", SqlDbType.SmallInt, 0, Batch);
            }
      
            // Size 50 was set above, so the output name up to 50 characters can be read back.
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspSaveMarks";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    string TableName = "";
                    if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
                    {
                        TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
                    }
                    // When no name comes back, nothing is committed or rolled back here; the open
                    // transaction is discarded when the using block closes the connection, so the
                    // uspSaveMarks work is undone.
                    if (TableName!="")
                    {
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP))
                        {
                            // Rows are sent in batches of 60 and each WriteToServer call may take
                            // up to 30 seconds.
                            bulkCopy.BatchSize = 60;
                            bulkCopy.BulkCopyTimeout = 30;
                            bulkCopy.DestinationTableName = TableName;
                            bulkCopy.WriteToServer(dtMarks);
                            if (dtInternalMarks.Rows.Count > 0)
                            {
                                // Internal marks go to the same table as dtMarks and must have the
                                // same column layout, since mapping is by position.
                                bulkCopy.WriteToServer(dtInternalMarks);
                            }
                            TableName = TableName.Replace("Marks", "Credits");
                            bulkCopy.DestinationTableName = TableName;
                            bulkCopy.WriteToServer(dtCredits);
                            bulkCopy.Close();
                            tranCAP.Commit();
                        }
                    }
                    else
                    {
                        Result = "Table not generated";
                    }
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    Result= ex.Message;
                }
            }

            if (Result == "" && dtFailed.Rows.Count > 0)
            {
                // ConDBString rather than ConStrng: failed students go to the database of
                // General.GetConnectionString.
                using (ConCAP = new SqlConnection(ConDBString))
                {
                    try
                    {
                        ConCAP.Open();
                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP))
                        {
                            bulkCopy.BatchSize = 60;
                            bulkCopy.BulkCopyTimeout = 30;
                            bulkCopy.DestinationTableName = "tblFailedStudents";
                            bulkCopy.WriteToServer(dtFailed);
                        }
                    }
                    catch (Exception Ex)
                    {

                        Result = Ex.Message;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Imports supplementary marks atomically. uspSaveMarks is called with entry type 'S' and
        /// the year, then StrDeleteQuery runs when it is not "", and then marks and credits are
        /// bulk-loaded. Because the delete runs inside the transaction, its deletions are rolled
        /// back with everything else on failure. A null StrDeleteQuery is not treated as empty: it
        /// reaches ExecuteNonQuery, throws, and the whole import is rolled back with the message
        /// returned.
        /// </summary>
        public string ImportJNTUSupplyMarks(string TableName, DataTable dtMarks, DataTable dtCredits,string StrDeleteQuery, int Batch)
        {
            string StrResult = "";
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
                    AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                    AddParameter("@EntryType", SqlDbType.Char, 1, 'S');
                    AddParameter("@Year", SqlDbType.SmallInt, 0, Batch);

                    CmdCAP.CommandText = "uspSaveMarks";
                    CmdCAP.ExecuteNonQuery();
                    CmdCAP.Parameters.Clear();
         
                    if (StrDeleteQuery != "")
                    {
                        CmdCAP.CommandType = CommandType.Text;
                        CmdCAP.CommandText = StrDeleteQuery;
                        CmdCAP.ExecuteNonQuery();
                    }
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers, tranCAP))
                    {
                        bulkCopy.DestinationTableName = TableName;
                        bulkCopy.WriteToServer(dtMarks);
                        bulkCopy.DestinationTableName = TableName.Replace("Marks", "Credits");
                        bulkCopy.WriteToServer(dtCredits);
                    }
             
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    StrResult = Ex.Message;
                }
            }
            return StrResult;
        }

        /// <summary>
        /// Rebuilds the credits table that pairs with the given marks table: "tblMarks_CSE" becomes
        /// "tblCredits_CSE". All of its rows are deleted and DtCredits is loaded in one
        /// transaction, so a failed load keeps the old credits.
        /// </summary>
        public string UpdateCredits(string TableName, DataTable DtCredits)
        {
            string StrResult = String.Empty;
            TableName = TableName.Replace("Marks", "Credits");
            CmdCAP = new SqlCommand();
            // The delete command only sets text and parameters, so it can be prepared before the
            // connection exists.
            SetDeleteAllCommand(TableName);
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP,SqlBulkCopyOptions.Default, tranCAP))
                    {
                        bulkCopy.DestinationTableName = TableName;
                        bulkCopy.WriteToServer(DtCredits);
                        tranCAP.Commit();
                    }

                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    StrResult = ex.Message;

                }
            }
            return StrResult;

        }

        /// <summary>
        /// CourseId and Batch are always sent; BranchId only when above 0, so 0 asks
        /// uspGetStudentsList without a branch. Errors give an empty table through FillDataTable.
        /// </summary>
        public DataTable GetStudentsList(int Batch,int BranchId, int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            CmdCAP.CommandText = "uspGetStudentsList";
            FillDataTable();
            return dtCAP;
        }



    }
}
