/*
 * Reads and saves internal and external marks, best-of-internal settings, certificate receipts and
 * past attendance through stored procedures, bulk copies and text commands. Most read methods put
 * a new SqlCommand in the shared CmdCAP field, add parameters through AddParameter and name a
 * procedure. They then call SetToDataTable or FillDataSet and return the shared dt or DsCAP field,
 * after reading any output parameters. Save methods either call SqlCommandExecution and return
 * ErrorMessage, or open their own connection in ConCAP and run a delete and a SqlBulkCopy inside
 * one transaction held in tranCAP. Transactional saves catch failures and return the message
 * instead of throwing, so an empty string means success. Every AddParameter call comes after
 * CmdCAP has been replaced, because parameters belong to that command.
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
        /// <summary>
        /// Returns the batch's max-marks table and also reports the elective count through an
        /// output parameter. NoOfElectives stays 0 when the procedure leaves that output as DBNull.
        /// </summary>
        public DataTable GetMaxMarksByBatch(int CourseId, int Batch, int MarksSemester, out int NoOfElectives)
        {
            NoOfElectives = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId",SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch",SqlDbType.SmallInt, 0, Batch);
            AddParameter("@MarksSemester", SqlDbType.TinyInt,0, MarksSemester);
            // Sent with a null value and switched to Output on the next line. The procedure's
            // value can be read only after SetToDataTable has run the command.
            AddParameter("@NoOfElectives", SqlDbType.TinyInt, 0, null);
            CmdCAP.Parameters["@NoOfElectives"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetBatchMaxMarks";
            SetToDataTable();
            if (CmdCAP.Parameters["@NoOfElectives"].Value != System.DBNull.Value)
            {
                // The TinyInt output fits in a short, and the short widens to int for the out
                // parameter. A returned 3 ends up as NoOfElectives = 3.
                NoOfElectives =Convert.ToInt16(CmdCAP.Parameters["@NoOfElectives"].Value);
            }
            return dt;
        }

        /// <summary>
        /// Same procedure as GetSemesterBestOfs, filtered by course instead of by semester. Which
        /// parameter is sent decides the filter.
        /// </summary>
        public DataTable GetBestOfInternalSemesters(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            CmdCAP.CommandText = "uspGetBestOfInternals";
            SetToDataTable();
            return dt;
        }
        public DataTable GetSemesterBestOfs(int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            CmdCAP.CommandText = "uspGetBestOfInternals";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Runs the caller's delete text and the insert of the new rows in one transaction, so the
        /// old rows are removed only if the new ones are stored. The return value is ErrorMessage,
        /// which is empty on success.
        /// </summary>
        public string SaveBestOfInternals(string DeleteQuery, DataTable DtBestOfInternals)
        {
            ErrorMessage = string.Empty;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {

                    ConCAP.Open();
                    // The transaction is stored in the shared tranCAP field so the catch block can
                    // roll it back.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // DeleteQuery is executed exactly as given, as plain SQL text on the
                    // transaction's connection.
                    CmdCAP.CommandText = DeleteQuery;
                    CmdCAP.CommandType = CommandType.Text;
                    CmdCAP.ExecuteNonQuery();
                    // With an empty table only the delete runs, which clears the best-of rows
                    // without replacing them.
                    if (DtBestOfInternals.Rows.Count > 0)
                    {
                        // The bulk copy must be given tranCAP because it shares the open
                        // connection. A connection with an active transaction does not accept a
                        // command outside that transaction.
                        SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        sbc.DestinationTableName = "tblBestOfInternals";
                        sbc.WriteToServer(DtBestOfInternals);
                    }
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // A committed or rolled-back SqlTransaction reports a null Connection. This
                    // check skips Rollback in that case and when no transaction exists.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = ex.Message;
                }
            }
            // The using block has already disposed the connection here, whether the work succeeded
            // or failed.
            return ErrorMessage;
        }


        /// <summary>
        /// Grades scoped by course and regulation. The regulation is capped at 15 characters by the
        /// parameter size.
        /// </summary>
        public DataTable GetExternalGrades(int CourseId, string Regulation)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@regulation", SqlDbType.VarChar, 15, Regulation);
            CmdCAP.CommandText = "uspgetexternalgrades";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Same procedure as the regulation overload, filtered by batch instead. C# chooses this
        /// overload when the second argument is an int.
        /// </summary>
        public DataTable GetExternalGrades(int CourseId, int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            CmdCAP.CommandText = "uspgetexternalgrades";
            SetToDataTable();
            return dt;
        }


        /// <summary>
        /// One procedure handles both insert and update. The mode character tells it which one.
        /// </summary>
        public string InsertUpdateExternalGrade(int GradeId, int CourseId, double FromPercent, double ToPercent, int GradePoints, string GradeLetter, string GradeDescription, string Regulation)
        {
            CmdCAP = new SqlCommand();
            // GradeId 0 selects insert ('I'). An existing id such as 12 selects update ('U'), with
            // 12 sent as @gradeid.
            var _mode = (GradeId == 0) ? 'I' : 'U';
            AddParameter("@mode",SqlDbType.Char, 1, _mode);
            AddParameter("@gradeid", SqlDbType.SmallInt, 0, GradeId);
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@frompercent", SqlDbType.Real, 0, FromPercent);
            AddParameter("@topercent", SqlDbType.Real, 0, ToPercent);
            AddParameter("@gradepoints", SqlDbType.SmallInt, 0, GradePoints);
            AddParameter("@gradeletter", SqlDbType.VarChar, 2, GradeLetter);
            AddParameter("@gradedescription", SqlDbType.VarChar, 50, GradeDescription);
            AddParameter("@regulation",SqlDbType.VarChar, 15, Regulation);
            SqlCommandExecution(CommandType.StoredProcedure, "uspsaveexternalgrade");
            return ErrorMessage;
        }

        public string DeleteExternalGrade(int GradeId, int CourseId, string Regulation)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            if (GradeId > 0)
            {
                AddParameter("@gradeid", SqlDbType.SmallInt, 0, GradeId);
            }
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@regulation", SqlDbType.VarChar, 15, Regulation);
            SqlCommandExecution(CommandType.StoredProcedure, "uspsaveexternalgrade");
            return ErrorMessage;
        }

        /// <summary>
        /// Returns a DataSet, which can hold more than one result table from the procedure.
        /// </summary>
        public DataSet GetSemesterInternalMaxMarks(int CourseId, int SemesterId, int BranchId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            FillDataSet("uspgetsmesterinternalmaxmarks");
            return DsCAP;
        }

        /// <summary>
        /// Replaces the max marks for one branch and semester. Only rows with a non-null batch are
        /// deleted before the bulk insert.
        /// </summary>
        public string SaveSemesterInternalMaxMarks(int BranchId, int SemesterId, DataTable DtMaxMarks)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            // BranchId and SemesterId are ints, so they are concatenated into the text as plain
            // digits. Branch 4 and semester 2 give "where branchid=4 and t2.semesterid=2 and batch
            // is not null".
            CmdCAP.CommandText = "delete t1 from tblinternalmaxmarks t1 inner join tbljntusubjects t2 on t1.subjectid=t2.subjectid inner join tblsemesters t3 on t2.semesterid=t3.semesterid and t2.regulation=t3.regulation " +
                "where branchid=" + BranchId + " and t2.semesterid=" + SemesterId + " and batch is not null";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {

                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // No row-count check here. An empty DtMaxMarks writes nothing, so the commit
                    // leaves only the deletion in place.
                    SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    sbc.DestinationTableName = "tblinternalmaxmarks";
                    sbc.WriteToServer(DtMaxMarks);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // The message is captured before Rollback, so it survives even if the rollback
                    // itself throws.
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
        /// Deletes one exam's marks, bulk-inserts the new marks and, for the last internal,
        /// recalculates best-of-internals. All three steps run in one transaction.
        /// </summary>
        public string InsertInternalMarks(string TableName, DataTable dtMarks, int ExamId, int CourseId, string Course, int BranchId, string BranchCode, int SemesterId, string RollNumbers, bool isLastInternal)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {

                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@TableName", SqlDbType.VarChar, 100, TableName);
                    AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
                    // The delete is keyed by the RollNo of the first row only, so dtMarks needs at
                    // least one row. An empty table throws inside the try block, which rolls back
                    // and returns the message.
                    AddParameter("@RollNo", SqlDbType.VarChar, 15, dtMarks.Rows[0]["RollNo"].ToString());
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspDeleteMarks";
                    CmdCAP.ExecuteNonQuery();
                    // Rows go into the table named by TableName. Columns are matched by position
                    // because no mappings are added.
                    SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    sbc.DestinationTableName = TableName;
                    sbc.BulkCopyTimeout = 30;
                    // Rows are sent in batches of 50 with a 30-second timeout. A failure in any
                    // batch still rolls back the whole transaction.
                    sbc.BatchSize = 50;
                    sbc.WriteToServer(dtMarks);
                    // When isLastInternal is true, the best-of calculation runs on the same
                    // transaction and sees the rows just inserted.
                    if (isLastInternal)
                    {
                        // The delete parameters are cleared first so they are not sent to the
                        // second procedure. CommandType stays StoredProcedure from the earlier
                        // setting.
                        CmdCAP.Parameters.Clear();
                        AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                        AddParameter("@Course", SqlDbType.VarChar, 10, Course);
                        AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                        AddParameter("@BranchCode", SqlDbType.Char, 2, BranchCode);
                        AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                        AddParameter("@RollNumbers", SqlDbType.VarChar, 1000, RollNumbers);
                        // RollNumbers travels as a single string of up to 1000 characters,
                        // limiting the recalculation to those students.
                        CmdCAP.CommandText = "uspCalculateBestOfInternals";
                        CmdCAP.ExecuteNonQuery();
                    }
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }


        /// <summary>
        /// The semester and exam type are sent as single characters, and Batch as a two-character
        /// Char value.
        /// </summary>
        public DataTable GetMarksReport(string Course, string BranchCode, string Batch, char SemId, char ExamType, int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Course", SqlDbType.VarChar, 10, Course);
            AddParameter("@BranchCode", SqlDbType.VarChar, 10, BranchCode);
            AddParameter("@SemesterId", SqlDbType.Char, 1, SemId);
            AddParameter("@Batch", SqlDbType.Char, 2, Batch);
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            AddParameter("@Section", SqlDbType.TinyInt, 0, SectionId);
            CmdCAP.CommandText = "uspGetMarksReport";
            SetToDataTable();
            return dt;
        }


        /// <summary>
        /// The roll number is capped at 10 characters here, while the marks-saving methods allow
        /// 15.
        /// </summary>
        public DataTable GetStudentsMarksReport(string RollNo, char SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 10, RollNo);
            AddParameter("@SemesterId", SqlDbType.Char, 1, SemesterId);
            CmdCAP.CommandText = "uspGetMarksReportByStudent";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns the marks DataSet and, through TableName, the table name reported by
        /// uspGetInternalMarks. Callers can pass that name back to SaveInternalMarks or
        /// InsertInternalMarks. TableName stays empty when the output is DBNull.
        /// </summary>
        public DataSet GetInternalMarks(int CourseId, int BranchId, int SemesterId, int Section, int ExamId, out string TableName)
        {
            TableName = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            // The direction is set after AddParameter because AddParameter gives no direction
            // argument.
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetInternalMarks");
            if (CmdCAP.Parameters["@TableName"].Value != System.DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            return DsCAP;
        }

        /// <summary>
        /// Get Cumulative Internal Marks of an Employee assigned Courses.
        /// </summary>
        public DataSet GetInternalMarks(int CourseId, int BranchId, int SemesterId, int Section, string ExamIds, int EmployeeId)
        {

            // ExamIds carries several exam ids in one string of up to 30 characters, for the
            // cumulative view.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ExamIds", SqlDbType.VarChar, 30, ExamIds);
            // An EmployeeId of 0 or less leaves @employeeid out, so the procedure runs without an
            // employee filter.
            if (EmployeeId > 0)
            {
                AddParameter("@employeeid", SqlDbType.SmallInt, 0, EmployeeId);
            }
            FillDataSet("uspGetCumulativeInternalMarks");
            return DsCAP;
        }

        public DataSet GetInternalMarks(int CourseId, int BranchId, int SemesterId, int Section, int ExamId, out string TableName, int EmployeeId)
        {
            TableName = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            AddParameter("@EmployeeId", SqlDbType.SmallInt,0,EmployeeId);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetInternalMarks");
            if (CmdCAP.Parameters["@TableName"].Value != System.DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            return DsCAP;
        }
        /// <summary>
        /// Save or update Internal marks
        /// </summary>
        /// <param name="TableName">Table name</param>
        /// <param name="ExamId">Exam Id</param>
        /// <param name="dtMarks">Marks data including updated marks</param>
        /// <returns>Returns error message if any.</returns>
        public string SaveInternalMarks(string TableName,int ExamId, DataTable dtMarks)
        {
            // Replaces all rows for one ExamId in the caller-named table. The bulk copy maps
            // columns by name, and failures come back as "Error : " followed by the message.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@TableName", SqlDbType.VarChar, 100, TableName);
                    // Looks the name up in sys.tables. The result is the existing table's name in
                    // the quotename form [schema].[name], or null when the name matches no table.
                    CmdCAP.CommandText = "select quotename(schema_name(schema_id)) + '.' + quotename(name) from sys.tables where object_id = object_id(@TableName)";
                    CmdCAP.CommandType = CommandType.Text;
                    object quotedTableName = CmdCAP.ExecuteScalar();
                    CmdCAP.Parameters.Clear();
                    // An unknown table name raises ArgumentException, which the catch block below
                    // turns into a returned message after rollback.
                    if (quotedTableName == null || quotedTableName == System.DBNull.Value)
                    {
                        throw new ArgumentException("Invalid table name '" + TableName + "'.");
                    }
                    // Only the quoted name from the lookup is placed in the text. ExamId is an
                    // int, so exam 3 gives "... Where ExamId=3".
                    CmdCAP.CommandText = "Delete From " + quotedTableName.ToString() + " Where ExamId="+ExamId;
                    CmdCAP.CommandType = CommandType.Text;
                    CmdCAP.ExecuteNonQuery();
                    SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    sbc.BatchSize = 60;
                    sbc.BulkCopyTimeout = 30;
                    // Each source column maps to the destination column with the same name, so
                    // column order does not matter. Every column in dtMarks must exist in the
                    // target table.
                    foreach (DataColumn dc in dtMarks.Columns)
                    {
                        sbc.ColumnMappings.Add(dc.ColumnName, dc.ColumnName);
                    }
                    // The destination is the TableName passed in, not the quoted name from the
                    // lookup.
                    sbc.DestinationTableName = TableName;
                    sbc.WriteToServer(dtMarks);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = "Error : " + ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Like SaveBestOfInternals, but for marks tables. DtMarks goes to the caller-named table
        /// after the caller's delete text runs.
        /// </summary>
        public string SaveInternalMarks(string TableName, DataTable DtMarks, string DeleteQuery)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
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
                    if (DtMarks.Rows.Count > 0)
                    {
                        // With CheckConstraints, the table's check constraints are enforced during
                        // the insert. One violating row fails the write, and the whole transaction
                        // is rolled back.
                        SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                        sbc.BatchSize = 60;
                        sbc.DestinationTableName = TableName;
                        sbc.WriteToServer(DtMarks);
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
        /// Get Final marks of students
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SectionId"></param>
        /// <returns>
        /// Final Internal marks & Term Marks in first table.
        /// Student count in second table
        /// </returns>
        public DataSet GetFinalMarks(int CourseId, int BranchId, int SemesterId, int SectionId, out string TableName, out string isDataExist,out string ErrMsg)
        {
            // Both message fields are reset first, so ErrMsg reflects only this call.
            ErrMsg = string.Empty;
            ErrorMessage = string.Empty;
            TableName = "";
            isDataExist = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SecId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            AddParameter("@DataExists", SqlDbType.VarChar, 1, null);
            // InputOutput parameters that start as null. The procedure's values are read back
            // after FillDataSet.
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@DataExists"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetFinalMarks");
            ErrMsg = ErrorMessage;
            // A non-empty ErrorMessage after FillDataSet is treated as failure, and TableName and
            // isDataExist are then left empty.
            if (ErrMsg == "")
            {
                if (CmdCAP.Parameters["@TableName"].Value != System.DBNull.Value)
                {
                    TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
                }
                if (CmdCAP.Parameters["@DataExists"].Value != System.DBNull.Value)
                {
                    isDataExist = CmdCAP.Parameters["@DataExists"].Value.ToString();
                }
            }
            return DsCAP;
        }

        public DataSet GetFinalMarks(int CourseId, int BranchId, int SemesterId, int SectionId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, SectionId);
            FillDataSet("uspGetCumulativeFinalInternalMarks");
            ErrMsg = ErrorMessage;
            return DsCAP;
        }
      

        /// <summary>
        /// Runs the same procedure as the isLastInternal step of InsertInternalMarks, scoped by
        /// section instead of roll numbers. The DataSet holds whatever result tables the procedure
        /// returns.
        /// </summary>
        public DataSet CalculateBestOfInternals(int CourseId, int BranchId, int SemesterId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            FillDataSet("uspCalculateBestOfInternals");
            return DsCAP;
        }
        /// <summary>
        /// No parameters are added, so the procedure runs with none.
        /// </summary>
        public DataTable GetInternalTypes()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetInternalTypes";
            SetToDataTable();
            return dt;
        }

        public DataSet GetStudentCertificateReceipts(string RollNo, string CertiticateTypes)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            if (CertiticateTypes != "-")
            {
                AddParameter("@certificatetypes", SqlDbType.VarChar, 100, CertiticateTypes);
            }
            FillDataSet("uspGetStudentCertificates");
            return DsCAP;
        }

        public DataTable GetIssuedCertificates(string FromDate, string ToDate, string CertiticateTypes)
        {
            CmdCAP = new SqlCommand();
            // The dates travel as strings converted to SmallDateTime, which has minute precision.
            // Appending " 11:59 PM" to a date-only ToDate therefore includes records up to the
            // last minute of that day.
            ToDate += " 11:59 PM";
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            if (CertiticateTypes != "-")
            {
                AddParameter("@certificatetypes", SqlDbType.VarChar, 100, CertiticateTypes);
            }
            CmdCAP.CommandText = "uspGetStudentCertificates";
            SetToDataTable();
            return dt;
        }

        public string SaveCertificateReceipt(int SerialNo, int StudentId, double Amount, char Certificate, string DOP, string Remarks)
        {
            CmdCAP = new SqlCommand();
            if (SerialNo > 0)
            {
                AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            }
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@Certificate", SqlDbType.Char,1, Certificate);
            AddParameter("@Amount", SqlDbType.Float, 0, Amount);
            AddParameter("@DOP", SqlDbType.VarChar, 11, DOP);
            AddParameter("@Remarks", SqlDbType.VarChar, 100, Remarks);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveCertificateReceipt");
            return ErrorMessage;

        }

        /// <summary>
        /// Removes a receipt by serial number, and the result comes back through ErrorMessage.
        /// </summary>
        public string DeleteCertificateReceipt(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteCertificateReceipt");
            return ErrorMessage;
        }

    #region Attendance
        /// <summary>
        /// Get Past Attendance Data
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="Section"></param>
        /// <param name="MonthNYear"></param>
        /// <returns>
        /// Past Attendance data in first table, 
        /// Past Attendance required details in second table. 
        /// </returns>
        public DataSet GetMonthlyAttendance(int CourseId, int BranchId, int SemesterId, int Section, string MonthNYear, out string TableName)
        {
            // TableName stays empty unless the procedure returns a non-null @TableName.
            TableName = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            // The month-and-year value is a fixed-length Char(7).
            AddParameter("@MonthNYear", SqlDbType.Char, 7, MonthNYear);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetPastAttendance");
            if (CmdCAP.Parameters["@TableName"].Value != System.DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            return DsCAP;
        }


        /// <summary>
        /// Get Cumulative Attendance
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="Section"></param>
        /// <param name="Date"></param>
        public DataSet GetMonthlyAttendance(int CourseId, int BranchId, int SemesterId, int Section, string Date)
        {
            // This overload returns cumulative figures up to a date sent as a string of up to 10
            // characters. It names the section parameter @SectionId, unlike the past-attendance
            // overload.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, Section);
            AddParameter("@Date", SqlDbType.VarChar, 10, Date);
            FillDataSet("uspGetCumulativeAttendance");
            return DsCAP;
        }

        /// <summary>
        /// Save past Attendance
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="dtAttendance"></param>
        /// <param name="MonthNYear"></param>
        /// <param name="SerialNo"></param>
        /// <param name="dtHeld"></param>
        /// <returns>
        /// Error Message if any.
        /// </returns>
        public string SavePastAttendance(string TableName, DataTable dtAttendance, string MonthNYear, int SerialNo, DataTable dtHeld)
        {
            // Registers the entry through uspSavePastAttendance and stamps the SerialNo it returns
            // onto the held and attendance rows. It then bulk-inserts both tables in one
            // transaction.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // TableName is the base name. The bulk copies below append suffixes to it to
                    // reach the held and attend tables.
                    AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                    AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
                    // InputOutput lets the procedure replace the SerialNo sent in, and the value
                    // it returns is used for every row.
                    CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;
                    CmdCAP.CommandText = "uspSavePastAttendance";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.ExecuteNonQuery();
                    // If the procedure sets @SerialNo to 42, dtHeld's first row and every
                    // attendance row get SerialNo 42. A DBNull here makes Convert throw, which
                    // rolls back the transaction.
                    SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                    // dtHeld needs at least one row. Only its first row is stamped.
                    dtHeld.Rows[0]["SerialNo"] = SerialNo;
                    dtHeld.AcceptChanges();
                    foreach (DataRow dr in dtAttendance.Rows)
                    {
                        dr["SerialNo"] = SerialNo;
                    }
                    dtAttendance.AcceptChanges();
                    SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    sbc.BulkCopyTimeout = 30;
                    sbc.BatchSize = 50;
                    // With TableName "X", the held rows go to "X_AttendanceHeld" first and the
                    // attendance rows then go to "X_AttendanceAttend".
                    sbc.DestinationTableName = TableName + "_AttendanceHeld";
                    sbc.WriteToServer(dtHeld);
                    // The same SqlBulkCopy is reused by changing its destination between the two
                    // writes.
                    sbc.DestinationTableName = TableName + "_AttendanceAttend";
                    sbc.WriteToServer(dtAttendance);
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
    #endregion

    }
}
