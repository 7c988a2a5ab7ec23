/*
 * Reads and writes examination marks, credits, result analyses, toppers, maximum marks and
 * invigilation data for the shared CAPAdminDAL class. Each method first replaces the shared CmdCAP
 * with a new SqlCommand, so parameters from an earlier call never carry over. Readers add
 * parameters through AddParameter and hand the command to FillDataSet or SetToDataTable. Writers
 * open their own connection from ConStrng and begin a transaction in tranCAP. Inside it they run a
 * stored procedure or delete statement, bulk copy the supplied DataTables and commit, and they
 * return an empty string on success or the exception message on failure.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// Sends course, branch, marks semester and batch to uspGetExternalMarks and returns the
        /// DsCAP that FillDataSet fills; all four parameters are always sent.
        /// </summary>
        public DataSet GetAluminiMarks(int CourseId, int BranchId, int MarksSemester, int Batch)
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
        /// Saves one import of external marks in a single transaction: uspSaveMarks first, then a
        /// delete of the listed students' failed records for MarksSemester, then bulk copies of
        /// marks, credits and failed students. Any failure rolls back every step and returns the
        /// message; success returns an empty string.
        /// </summary>
        public string InsertExternalMarks(string TableName, DataTable dtMarks, DataTable dtCredits,int SerialNo,string StudentIds, DataTable dtFailedStudents, int MarksSemester, string ColumnNames, char EntryType, int Batch)
        {
            string temp = "";
            // The connection is created and disposed here, so ConCAP refers to a closed connection
            // once the method returns.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;
                    // Batch is sent as @Year only when positive, so the procedure uses its own
                    // default for zero or negative batches.
                    AddParameter("@ShortNames", SqlDbType.VarChar, 500, ColumnNames);
                    AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                    AddParameter("@EntryType", SqlDbType.Char, 1, EntryType);
                    if (Batch > 0)
                    {
                        AddParameter("@Year", SqlDbType.SmallInt, 0, Batch);
                    }
                    CmdCAP.CommandText = "uspSaveMarks";
                    CmdCAP.ExecuteNonQuery();
                    // The same command is reused for the delete below, so the procedure's
                    // parameters are cleared and the type switched to plain text first.
                    CmdCAP.CommandType = System.Data.CommandType.Text;
                    CmdCAP.Parameters.Clear();
                    CmdCAP.CommandType = System.Data.CommandType.Text;
                    // A null StudentIds is treated as empty, and empty entries such as the one
                    // after a trailing comma are dropped, so "12,15," yields two ids.
                    string[] ArrStudentIds = (StudentIds ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    string StrIdParams = "";
                    for (int i = 0; i < ArrStudentIds.Length; i++)
                    {
                        // Each id gets its own parameter, and the list ends with a comma that the
                        // literal 0 below closes; for ids "12,15" the clause reads
                        // In(@StudentId0,@StudentId1,0), and with no ids it becomes In(0).
                        StrIdParams += "@StudentId" + i + ",";
                        CmdCAP.Parameters.AddWithValue("@StudentId" + i, ArrStudentIds[i].Trim());
                    }
                    // MarksSemester is an int, so it is written into the text as a plain number.
                    CmdCAP.CommandText = "Delete From ECAP.dbo.tblFailedStudents Where StudentId In(" + StrIdParams + "0) And Semester=" + MarksSemester;
                    CmdCAP.ExecuteNonQuery();
                    // CheckConstraints and FireTriggers make the bulk inserts obey table
                    // constraints and run insert triggers, which plain bulk copy skips by default.
                    SqlBulkCopy objmark = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers, tranCAP);
                    objmark.DestinationTableName = TableName;
                    objmark.WriteToServer(dtMarks);
                    // The credits table name is derived from the marks table by replacing every
                    // "Marks" with "Credits", so "ExtMarks_R20" becomes "ExtCredits_R20"; the
                    // credits table must follow that naming.
                    objmark.DestinationTableName = TableName.Replace("Marks","Credits");
                    objmark.WriteToServer(dtCredits);
                    objmark.DestinationTableName = "ECAP.dbo.tblFailedStudents";
                    objmark.WriteToServer(dtFailedStudents);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // SqlTransaction.Connection is null once a transaction has committed or rolled
                    // back, so this check skips the rollback when tranCAP is finished, including
                    // one left from an earlier call when Open or BeginTransaction threw.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    temp = ex.Message;
                }
            }
            return temp;
        }
        /// <summary>
        /// Runs uspGetAnalysis for one marks semester with AnalysisType; Section is sent only when
        /// positive, so zero asks for every section. The result is whatever SetToDataTable leaves
        /// behind.
        /// </summary>
        public DataTable GetFacultyAnalysis(int CourseId, int BranchId, int MarksSemester, int CurrentSemester,int Section, char AnalysisType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@CurrentSemester", SqlDbType.TinyInt, 0, CurrentSemester);
            AddParameter("@AnalysisType", SqlDbType.Char, 1, AnalysisType);
            if (Section > 0)
            {
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            }
            CmdCAP.CommandText = "uspGetAnalysis";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Runs uspgetcollegeresultanalysis for an exam held month and year; CourseId is left out
        /// when zero or negative, letting the procedure cover all courses.
        /// </summary>
        public DataTable GetCollegeResultAnalysis(int CourseId, int HeldMonth, int HeldYear)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            }
            AddParameter("@heldmonth", SqlDbType.TinyInt, 0, HeldMonth);
            AddParameter("@heldyear", SqlDbType.SmallInt, 0, HeldYear);
            CmdCAP.CommandText = "uspgetcollegeresultanalysis";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFacultyAnalysis(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, int Section, char AnalysisType, int Batch, out string TableName)
        {
            CmdCAP = new SqlCommand();
            TableName = "";
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            // A marks semester of 0 is still sent (only negatives are left out), while the current
            // semester is sent only when positive.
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
            // The output parameter starts as null with room for 50 characters; the procedure fills
            // it during the SetToDataTable call below.
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetAnalysis";
            SetToDataTable();
            // TableName stays "" when the procedure returns NULL; callers such as
            // SaveFacultyAnalysys need a real name, so they should check for "".
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            return dt;
        }
        /// <summary>
        /// Replaces a stored faculty analysis: it deletes the rows for SemesterId, and for
        /// SectionId when positive, from TableName and bulk loads DtFAnalysis in the same
        /// transaction. A failure keeps the old rows and returns "Error : " followed by the
        /// message.
        /// </summary>
        public string SaveFacultyAnalysys(DataTable DtFAnalysis, string TableName, int SemesterId, int SectionId)
        {
            string temp = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = System.Data.CommandType.Text;
            // TableName and the ids are written straight into the statement text; for TableName
            // "AnalysisT", SemesterId 3 and SectionId 2 the text is "Delete From AnalysisT Where
            // SemesterId=3 And SectionId=2".
            string StrDelQuery = "Delete From " + TableName + " Where SemesterId=" + SemesterId;
            if (SectionId > 0)
            {
                StrDelQuery += " And SectionId=" + SectionId;
            }
            CmdCAP.CommandText = StrDelQuery;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // Default options insert without checking constraints or firing triggers.
                    SqlBulkCopy objmark = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objmark.DestinationTableName = TableName;
                    objmark.WriteToServer(DtFAnalysis);
                    tranCAP.Commit();
                }
                catch (Exception Ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    temp = "Error : " + Ex.Message;
                }
            }
            return temp;
        }
        /// <summary>
        /// Gets external marks from uspGetAllExternalMarks; SemesterId 0 is sent (only negatives
        /// are omitted) and Batch only when positive.
        /// </summary>
        public DataSet GetAllYearsMarks(int CourseId, int BranchId, int SemesterId, int Batch)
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
        /// Same as the four-argument overload but always sends SectionId, including 0.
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
        /// Unlike the other overloads, SemesterId 0 is left out here, so only positive semesters
        /// narrow the result, and no batch is sent.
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

        /// <summary>
        /// Saves marks in two phases. Inside one transaction uspSaveMarks creates or chooses a
        /// marks table and returns its name, and marks, internal marks and credits are bulk copied
        /// into it. Then, if that step succeeded, failed-student rows are written on a separate
        /// connection outside the transaction.
        /// </summary>
        public string SaveJNTUMarks(int CourseId, int BranchId, int CurrentSemesterId, int MarksSemester, DataTable dtMarks, string ShortNames, char ExamType, DataTable dtCredits, DataTable dtInternalMarks, DataTable dtFailed,int Batch)
        {
            string temp = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            // Current semester 0 is sent, negatives are not; MarksSemester always goes as
            // @SemesterId1.
            if (CurrentSemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, CurrentSemesterId);
            }
            AddParameter("@SemesterId1", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@ShortNames", SqlDbType.VarChar, 500, ShortNames);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            // EntryType is fixed at 'R' here, while ImportJNTUSupplyMarks sends 'S'.
            AddParameter("@EntryType", SqlDbType.Char, 1, 'R');
            if (Batch > 0)
            {

                AddParameter("@Year", SqlDbType.SmallInt, 0, Batch);
            }
            // The direction is set after AddParameter, since the procedure writes the table name
            // into this parameter.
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
                    // The output value can be read only after ExecuteNonQuery; DBNull leaves
                    // TableName empty.
                    if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
                    {
                        TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
                    }
                    // An empty name means no table to write into; no Commit runs in that branch,
                    // so the transaction ends uncommitted when the connection is disposed, and the
                    // caller gets "Table not generated".
                    if (TableName != "")
                    {
                        SqlBulkCopy objmark = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        // Rows are sent 60 at a time and each bulk operation may run 30 seconds
                        // before timing out.
                        objmark.BatchSize = 60;
                        objmark.BulkCopyTimeout = 30;
                        objmark.DestinationTableName = TableName;
                        objmark.WriteToServer(dtMarks);
                        // Internal marks go into the same marks table, after the external marks,
                        // and only when there are rows.
                        if (dtInternalMarks.Rows.Count > 0)
                        {
                            objmark.WriteToServer(dtInternalMarks);
                        }
                        // The credits table name comes from the marks table name with "Marks"
                        // replaced by "Credits".
                        TableName = TableName.Replace("Marks", "Credits");
                        objmark.DestinationTableName = TableName;
                        objmark.WriteToServer(dtCredits);
                        objmark.Close();
                        tranCAP.Commit();
                    }
                    else
                    {
                        temp = "Table not generated";
                    }
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    temp = ex.Message;
                }
            }
            // Failed students are saved only when the marks step returned no message and dtFailed
            // has rows.
            if (temp == "" && dtFailed.Rows.Count > 0)
            {
                // This second bulk copy runs without a transaction, so if it fails the marks stay
                // committed while the caller still receives the error text.
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    try
                    {
                        ConCAP.Open();
                        SqlBulkCopy objmark1 = new SqlBulkCopy(ConCAP);
                        objmark1.BatchSize = 60;
                        objmark1.BulkCopyTimeout = 30;
                        objmark1.DestinationTableName = "tblFailedStudents";
                        objmark1.WriteToServer(dtFailed);
                    }
                    catch (Exception ex)
                    {
                        temp = ex.Message;
                    }
                }
            }
            return temp;
        }
        /// <summary>
        /// Imports supplementary marks in one transaction: uspSaveMarks with EntryType 'S' and the
        /// batch year, then the caller's delete statement when non-empty, then bulk copies into
        /// TableName and its Credits counterpart.
        /// </summary>
        public string ImportJNTUSupplyMarks(string TableName, DataTable dtMarks, DataTable dtCredits,string StrDeleteQuery,int Batch)
        {
            string temp = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;
                    AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                    AddParameter("@EntryType", SqlDbType.Char, 1, 'S');
                    AddParameter("@Year", SqlDbType.SmallInt, 0, Batch);

                    CmdCAP.CommandText = "uspSaveMarks";
                    CmdCAP.ExecuteNonQuery();
                    // The parameters are cleared so the text delete below runs without the
                    // procedure's parameters.
                    CmdCAP.Parameters.Clear();
                    if (StrDeleteQuery != "")
                    {
                        CmdCAP.CommandType = System.Data.CommandType.Text;
                        CmdCAP.CommandText = StrDeleteQuery;
                        CmdCAP.ExecuteNonQuery();
                    }
                    // Inserts obey table constraints and fire triggers.
                    SqlBulkCopy objmark = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions. CheckConstraints | SqlBulkCopyOptions.FireTriggers,tranCAP);
                    objmark.DestinationTableName = TableName;
                    objmark.WriteToServer(dtMarks);
                    // Credits go to the table named like TableName with "Marks" replaced by
                    // "Credits".
                    objmark.DestinationTableName = TableName.Replace("Marks", "Credits");
                    objmark.WriteToServer(dtCredits);
                    tranCAP.Commit();
                   }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    temp = ex.Message;
                }
            }
            return temp;
        }
        /// <summary>
        /// Replaces the entire contents of the credits table that matches TableName with DtCredits,
        /// inside one transaction.
        /// </summary>
        public string UpdateCredits(string TableName, DataTable DtCredits)
        {
            string TempMsg = String.Empty;
            // A marks table name is turned into its credits table, so callers may pass either
            // name.
            TableName = TableName.Replace("Marks", "Credits");
            CmdCAP = new SqlCommand();
            // The delete has no WHERE clause and empties the whole credits table before the bulk
            // load; if the load fails, the rollback restores the old rows.
            CmdCAP.CommandText = "Delete From " + TableName;
            CmdCAP.CommandType = System.Data.CommandType.Text;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    SqlBulkCopy objmark = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objmark.DestinationTableName = TableName;
                    objmark.WriteToServer(DtCredits);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    TempMsg = ex.Message;

                }
            }
            return TempMsg;
        }
        /// <summary>
        /// Runs the caller's SQL text through SqlCommandExecution and returns ErrorMessage as that
        /// method leaves it.
        /// </summary>
        public string SaveStudentSupplyMarks(string QueryString)
        {
            CmdCAP = new SqlCommand();
            SqlCommandExecution(System.Data.CommandType.Text, QueryString);
            return ErrorMessage;
        }
        /// <summary>
        /// Saves one student's results subject by subject by calling uspsavestudentmarks once per
        /// entry in ArrSubjectId, all in one transaction. The arrays are parallel: index i in each
        /// belongs to ArrSubjectId[i], so the arrays used must be at least as long as ArrSubjectId.
        /// </summary>
        public string SaveStudentMarks(int StudentId, int HeldMonth, int HeldYear, char ExamSystem, char ExamType, string TableName, int[] ArrSubjectId, int[] ArrIMarks, int[] ArrEMarks, string[] ArrCredits, string[] ArrGrade, string[] ArrResult)
        {
            // ErrorMessage is reset so a message from an earlier call cannot be returned after a
            // successful save.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // Parameters are created once with placeholder values; the loop below only overwrites
            // their values before each call.
            AddParameter("@studentid", SqlDbType.VarChar, 8, StudentId);
            AddParameter("@tablename", SqlDbType.VarChar, 50, TableName);
            AddParameter("@heldmonth", SqlDbType.TinyInt, 0, HeldMonth);
            AddParameter("@heldyear", SqlDbType.SmallInt, 0, HeldYear);
            AddParameter("@examsystem", SqlDbType.Char, 1, ExamSystem);
            AddParameter("@subjectid", SqlDbType.VarChar, 6, "");
            AddParameter("@examtype", SqlDbType.Char, 1, ExamType);
            // ExamSystem 'M' sends internal and external marks, and any other value sends a grade;
            // only the matching parameters exist, so the loop must branch the same way.
            if (ExamSystem == 'M')
            {
                AddParameter("@imarks", SqlDbType.VarChar, 3, "");
                AddParameter("@emarks", SqlDbType.VarChar, 4, "");
            }
            else
            {
                AddParameter("@grade", SqlDbType.VarChar, 3, "");
            }
            AddParameter("@credits", SqlDbType.VarChar, 5, "");
            AddParameter("@result", SqlDbType.Char, 1, "");
            CmdCAP.CommandText = "uspsavestudentmarks";
            CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;
            int i;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    for (i = 0; i < ArrSubjectId.Length; i++)
                    {
                        CmdCAP.Parameters["@subjectid"].Value = ArrSubjectId[i];
                        if (ExamSystem == 'M')
                        {
                            CmdCAP.Parameters["@imarks"].Value = ArrIMarks[i];
                            CmdCAP.Parameters["@emarks"].Value = ArrEMarks[i];
                            CmdCAP.Parameters["@result"].Value = ArrResult[i];
                        }
                        else
                        {
                            CmdCAP.Parameters["@grade"].Value = ArrGrade[i];
                            // Grades "F" and "AB" mark the subject as failed and any other grade
                            // as passed; for grades {"A","AB"} the results sent are 'P' then 'F'.
                            if (ArrGrade[i] == "F" || ArrGrade[i] == "AB")
                                CmdCAP.Parameters["@result"].Value = 'F';
                            else
                                CmdCAP.Parameters["@result"].Value = 'P';

                        }
                        CmdCAP.Parameters["@credits"].Value = ArrCredits[i];
                        CmdCAP.ExecuteNonQuery();
                    }
                    // The commit runs after every subject, so a failure on any subject rolls back
                    // all subjects saved so far.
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
        /// Runs uspgettopperslist for a course and academic batch; branch and section are sent only
        /// when positive, semester when zero or more.
        /// </summary>
        public DataTable GetToppers(int CourseId, int Batch,int BranchId, int SemesterId, int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@acadamicbatch", SqlDbType.SmallInt, 0, Batch);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            if (SemesterId >= 0)
            {
                AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (SectionId > 0)
            {
                AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            }
            CmdCAP.CommandText = "uspgettopperslist";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Saves external marks in one transaction: the caller's DeleteQuery runs first, DtMarks is
        /// bulk copied into TableName, and DtSupplyMarks into tblSupplyMarks. When ExamType is 'S'
        /// it then calls uspMoveStudentMarks for TableName and Batch, so that move commits or rolls
        /// back with the inserts.
        /// </summary>
        public string SaveExternalMarks(DataTable DtMarks, DataTable DtSupplyMarks, string TableName, string DeleteQuery, char ExamType,int Batch)
        {
            ErrorMessage = string.Empty;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    CmdCAP = new SqlCommand();
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = System.Data.CommandType.Text;
                    CmdCAP.CommandText = DeleteQuery;
                    CmdCAP.ExecuteNonQuery();
                    // CheckConstraints makes inserts obey table constraints; rows are sent 100 at
                    // a time.
                    SqlBulkCopy objmark = new SqlBulkCopy(ConCAP,SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    objmark.BatchSize = 100;
                    objmark.DestinationTableName = TableName;
                    objmark.WriteToServer(DtMarks);
                    // Clearing the mappings keeps any mapping set for the marks table from being
                    // applied to tblSupplyMarks.
                    objmark.ColumnMappings.Clear();
                    objmark.DestinationTableName = "tblSupplyMarks";
                    objmark.WriteToServer(DtSupplyMarks);
                    if (ExamType == 'S')
                    {
                        // The command still holds the text delete, so it is cleared and switched
                        // to the stored procedure before the move.
                        CmdCAP.Parameters.Clear();
                        AddParameter("@tablename", SqlDbType.VarChar, 50, TableName);
                        AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
                        CmdCAP.CommandType = System.Data.CommandType.StoredProcedure;
                        CmdCAP.CommandText = "uspMoveStudentMarks";
                        CmdCAP.ExecuteNonQuery();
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
        /// Reads maximum marks for a course and regulation through uspGetMaxMarks.
        /// </summary>
        public DataTable GetRegulationMaxMarks(int CourseId,string Regulation)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);
            CmdCAP.CommandText = "uspGetMaxMarks";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Replaces the maximum marks of one course and regulation: it deletes the matching rows
        /// from tblExternalMaxMarks and bulk loads DtMaxMarks in the same transaction.
        /// </summary>
        public string SaveRegulationMaxMarks(int CourseId, string Regulation, DataTable DtMaxMarks)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = System.Data.CommandType.Text;
            CmdCAP.CommandText = "Delete From tblExternalMaxMarks Where CourseId=" + CourseId + " And Regulation=@Regulation";
            // A null regulation is sent as an empty string, so the delete then matches rows with
            // an empty Regulation.
            CmdCAP.Parameters.AddWithValue("@Regulation", Regulation ?? string.Empty);
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // DtMaxMarks should hold only rows for this course and regulation, since
                    // nothing here filters it before the load.
                    SqlBulkCopy objmark = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objmark.DestinationTableName = "tblExternalMaxMarks";
                    objmark.WriteToServer(DtMaxMarks);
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
        /// Reads invigilation designations through uspGetInvDesignations for DesigId.
        /// </summary>
        public DataTable GetInvDesignations(int DesigId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DesigId", SqlDbType.SmallInt, 0, DesigId);
            CmdCAP.CommandText = "uspGetInvDesignations";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Inserts or updates a designation through uspInsertUpdateInvDesignation; Mode tells the
        /// procedure which action to take, and the amounts are sent as SQL real values.
        /// </summary>
        public string InsertUpdateInvDesignation(char Mode, int DesigId, string Designation, bool Remunerated, char CalculationType, double MinimumAmount, double AmountPerUnit, bool ApplyTA, bool ApplyDA)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@DesigId", SqlDbType.SmallInt, 0, DesigId);
            AddParameter("@Designation", SqlDbType.VarChar, 100, Designation);
            AddParameter("@remunerated", SqlDbType.Bit, 0, Remunerated);
            AddParameter("@calculationtype", SqlDbType.Char, 1, CalculationType);
            AddParameter("@minimumamount", SqlDbType.Real, 0, MinimumAmount);
            AddParameter("@amountperunit", SqlDbType.Real, 0, AmountPerUnit);
            AddParameter("@applyta", SqlDbType.Bit, 0, ApplyTA);
            AddParameter("@applyda", SqlDbType.Bit, 0, ApplyDA);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertUpdateInvDesignation");
            return ErrorMessage;
        }
        /// <summary>
        /// Deletes a designation by sending Mode 'D' to the same procedure used for insert and
        /// update; here DesigId is typed TinyInt.
        /// </summary>
        public string DeleteInvDesignation(int DesigId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@DesigId", SqlDbType.TinyInt, 0, DesigId);
            SqlCommandExecution(System.Data.CommandType.StoredProcedure, "uspInsertUpdateInvDesignation");

            return ErrorMessage;
        }
        /// <summary>
        /// Reads invigilation duties for a month and year; CommandText is set here and FillDataSet
        /// also receives the procedure name.
        /// </summary>
        public DataSet getInvDuties(int month, int year)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetInvDuties";
            AddParameter("@Month", SqlDbType.TinyInt, 0, month);
            AddParameter("@Year", SqlDbType.SmallInt, 0, year);

            FillDataSet("uspGetInvDuties");
            return DsCAP;
        }
        /// <summary>
        /// Reads invigilations for a department and date; the date is passed as text of up to 10
        /// characters, in whatever format the procedure expects.
        /// </summary>
        public DataTable GetInviligations(int DepartmentId, string InvigilationDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            AddParameter("@IDate", SqlDbType.VarChar, 10, InvigilationDate);
            CmdCAP.CommandText = "uspGetInviligations";
            SetToDataTable();
            return dt;
        }
    }
}
