/*
 * Exam administration data access covering seating plans, exam papers and questions, internal
 * attendance, exam names, due dates, internal-exam assignments and maximum marks, through stored
 * procedures or short parameterised statements. Every public method first puts a new SqlCommand
 * into the shared CmdCAP field and adds parameters with AddParameter. It then hands off to
 * SqlCommandExecution, SetToDataTable or FillDataSet, or runs the command itself, and reads
 * results from output parameters, the shared dt or DsCAP fields, or ErrorMessage. Multi-step
 * writes open their own SqlConnection and run their steps in one transaction, usually a delete or
 * header save followed by a SqlBulkCopy. On failure they roll back and copy the exception message
 * into ErrorMessage. Because CmdCAP, dt, DsCAP, ConCAP and tranCAP are instance fields, read a
 * call's results before the next call on the same object replaces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

namespace NsCAPDAL
{
    /// <summary>
    /// Data Access class
    /// </summary>
    public partial class CAPAdminDAL:IDisposable
    {
        #region Functions

        /// <summary>
        /// Asks uspCheckRoomAvailability about a room for a date and session, and answers only
        /// through the four out values and the returned ErrorMessage. Each out value starts at 0
        /// and stays 0 when the procedure leaves its output parameter NULL, so a NULL cannot be
        /// told apart from a real 0. DOE travels as text of up to 11 characters, so its format is
        /// whatever the caller supplies.
        /// </summary>
        public string CheckRoomAvailabilityForSeatingPlan(string RoomNo, string DOE, char WhichSession, out int RoomCapacity, out int RowIndex, out int ColIndex, out int SerialNo)
        {
            RoomCapacity = 0;
            RowIndex = 0;
            ColIndex = 0;
            SerialNo = 0;

            CmdCAP = new SqlCommand();

            AddParameter("@RoomNo", SqlDbType.VarChar, 10, RoomNo);
            AddParameter("@DOE", SqlDbType.VarChar, 11, DOE);
            AddParameter("@WhichSession", SqlDbType.Char, 1, WhichSession);
            AddParameter("@RoomCapacity", SqlDbType.SmallInt, 0, null);
            AddParameter("@RowIndex", SqlDbType.SmallInt, 0, null);
            AddParameter("@ColIndex", SqlDbType.SmallInt, 0, null);
            AddParameter("@SerialNo", SqlDbType.Int, 0, null);
            // The result parameters are created with null values and switched to Output here; they
            // must be on CmdCAP before execution so their values can be read back afterwards.
            CmdCAP.Parameters["@RoomCapacity"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@RowIndex"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@ColIndex"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.Output;
            SqlCommandExecution(CommandType.StoredProcedure, "uspCheckRoomAvailability");

            if (CmdCAP.Parameters["@RoomCapacity"].Value != DBNull.Value)
            {
                // SmallInt results are read as Int16 and widened to int; SerialNo is a full Int,
                // hence the Int32 conversion below.
                RoomCapacity = Convert.ToInt16(CmdCAP.Parameters["@RoomCapacity"].Value);
            }
            if (CmdCAP.Parameters["@RowIndex"].Value != DBNull.Value)
            {
                RowIndex = Convert.ToInt16(CmdCAP.Parameters["@RowIndex"].Value);
            }
            if (CmdCAP.Parameters["@ColIndex"].Value != DBNull.Value)
            {
                ColIndex = Convert.ToInt16(CmdCAP.Parameters["@ColIndex"].Value);
            }
            if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
            {
                SerialNo = Convert.ToInt32( CmdCAP.Parameters["@SerialNo"].Value);
            }

            return ErrorMessage;
        }

        /// <summary>
        /// Loads the seating plan for a room at the date and time held in DOE. The three header
        /// strings come back through out values that stay empty when the procedure returns NULL.
        /// </summary>
        public DataTable GetSeatingPlan(string RoomNo, DateTime DOE, out string Regulation, out string NameOfExam, out string SubjectName)
        {

            Regulation = "";
            NameOfExam = "";
            SubjectName = "";

            CmdCAP = new SqlCommand();

            AddParameter("@RoomNo", SqlDbType.VarChar, 10, RoomNo);
            AddParameter("@DOE", SqlDbType.SmallDateTime, 0, DOE);
            // The time part is sent separately as 12-hour text; for example a DOE at 14:30 gives
            // "02:30 PM".
            AddParameter("@etime", SqlDbType.VarChar, 10, DOE.ToString("hh:mm tt"));
            AddParameter("@Regulation", SqlDbType.VarChar, 15, null);
            AddParameter("@NameOfExam", SqlDbType.VarChar, 100, null);
            AddParameter("@SubjectName", SqlDbType.VarChar, 100, null);

            CmdCAP.Parameters["@Regulation"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@NameOfExam"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@SubjectName"].Direction = ParameterDirection.Output;


            // Only CommandText is set here; SetToDataTable runs CmdCAP, and the output parameters
            // are read only after it returns, before dt is handed back.
            CmdCAP.CommandText = "uspShowSeatingPlan";
            SetToDataTable();

            if (CmdCAP.Parameters["@Regulation"].Value != DBNull.Value)
            {
                Regulation = CmdCAP.Parameters["@Regulation"].Value.ToString();
            }
            if (CmdCAP.Parameters["@NameOfExam"].Value != DBNull.Value)
            {
                NameOfExam = CmdCAP.Parameters["@NameOfExam"].Value.ToString();
            }
            if (CmdCAP.Parameters["@SubjectName"].Value != DBNull.Value)
            {
                SubjectName = CmdCAP.Parameters["@SubjectName"].Value.ToString();
            }

            return dt;
        }

        /// <summary>
        /// Same lookup as the other overload, but the exam time arrives as ready-made text instead
        /// of being formatted from DOE, and SubjectName may be up to 200 characters.
        /// </summary>
        public DataTable GetSeatingPlan(string RoomNo, DateTime DOE,out string Regulation, out string NameOfExam, out string SubjectName,string ExamTIme)
        {

            Regulation = "";
            NameOfExam = "";
            SubjectName = "";

            CmdCAP = new SqlCommand();

            AddParameter("@RoomNo", SqlDbType.VarChar, 10, RoomNo);
            AddParameter("@DOE", SqlDbType.SmallDateTime, 0, DOE);
            AddParameter("@Regulation", SqlDbType.VarChar, 15, null);
            AddParameter("@NameOfExam", SqlDbType.VarChar, 100, null);
            AddParameter("@SubjectName", SqlDbType.VarChar, 200, null);
            AddParameter("@etime", SqlDbType.VarChar,10, ExamTIme);

            CmdCAP.Parameters["@Regulation"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@NameOfExam"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@SubjectName"].Direction = ParameterDirection.Output;
            

            CmdCAP.CommandText = "uspShowSeatingPlan";
            SetToDataTable();

            if (CmdCAP.Parameters["@Regulation"].Value != DBNull.Value)
            {
                Regulation = CmdCAP.Parameters["@Regulation"].Value.ToString();
            }
            if (CmdCAP.Parameters["@NameOfExam"].Value != DBNull.Value)
            {
                NameOfExam = CmdCAP.Parameters["@NameOfExam"].Value.ToString();
            }
            if (CmdCAP.Parameters["@SubjectName"].Value != DBNull.Value)
            {
                SubjectName = CmdCAP.Parameters["@SubjectName"].Value.ToString();
            }
            // Strips surrounding spaces and any trailing commas from the list-like values, e.g.
            // "Maths, Physics, " becomes "Maths, Physics"; the other overload returns them
            // untrimmed.
            NameOfExam = NameOfExam.Trim().TrimEnd(',');
            SubjectName = SubjectName.Trim().TrimEnd(',');
            return dt;
        }

        /// <summary>
        /// Removes one seating plan entry by serial number, such as the one
        /// CheckRoomAvailabilityForSeatingPlan reports, and returns ErrorMessage.
        /// </summary>
        public string DeleteSeatingPlan(int SerialNo)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteSeatingPlan");
            return ErrorMessage;

        }

        /// <summary>
        /// Fills DsCAP from uspGetDistinctStudents for a course, branch, batch and section, with
        /// flags for backlog students and first-time passes.
        /// </summary>
        public DataSet GetDistinctStudents(int CourseId, int BranchId, int Batch, int Section, bool IncludeBacklog, string Gender, bool FirstTimePassedOnly)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@IncludeBacklog", SqlDbType.Bit,0, IncludeBacklog);

            // "A" stands for all genders: the @gender parameter is then not sent at all, so no
            // gender value reaches the procedure.
            if (Gender != "A")
            {
                AddParameter("@gender", SqlDbType.Char, 1, Gender);
            }
            AddParameter("@firsttimepassedonly", SqlDbType.Bit, 0,FirstTimePassedOnly);
            FillDataSet("uspGetDistinctStudents");
            return DsCAP;

        }

        /// <summary>
        /// Replaces one exam's marks for a class with the rows of dtExcelMarks. It first asks
        /// uspGetTableName for a base table name. Then, in one transaction, it runs uspDeleteMarks
        /// and bulk-copies the new rows into that table, so the old marks are gone only if the new
        /// ones land too.
        /// </summary>
        public string ImportMarks(int CourseId, int BranchId, int SemesterId, int Section, int ExamId, DataTable dtExcelMarks)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;

            SqlCommandExecution(CommandType.StoredProcedure, "uspGetTableName");
            // The transactional part runs only when the name lookup left no error message;
            // otherwise that message is returned as it is.
            if (ErrorMessage == "")
            {
                string StrTableName = "";
                if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
                {
                    StrTableName = CmdCAP.Parameters["@TableName"].Value.ToString();
                }
                // Clearing the lookup parameters lets CmdCAP be reused for uspDeleteMarks with
                // only @TableName and @ExamId.
                CmdCAP.Parameters.Clear();

                // The destination is the looked-up name plus "_Marks", e.g. "X" becomes "X_Marks";
                // if the lookup returned NULL the name is just "_Marks".
                StrTableName += "_Marks";
                AddParameter("@TableName", SqlDbType.VarChar, 50, StrTableName);
                AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);

                // A connection is opened here rather than going through SqlCommandExecution
                // because the delete and the bulk copy must share one transaction; the using block
                // closes it on every path.
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    
                    CmdCAP.CommandText = "uspDeleteMarks";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    
                    try
                    {
                        CmdCAP.ExecuteNonQuery();

                        SqlBulkCopy BulkData;
                        // Passing tranCAP puts the bulk copy in the same transaction as the
                        // delete. With no ColumnMappings, SqlBulkCopy matches columns by position,
                        // so dtExcelMarks must list its columns in the table's order. Rows go in
                        // batches of 60 with a 30-second timeout; 150 rows are sent as 60, 60 and
                        // 30, all committed or rolled back together.
                        BulkData = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        BulkData.BatchSize = 60;
                        BulkData.BulkCopyTimeout = 30;
                        BulkData.DestinationTableName = StrTableName;
                        BulkData.WriteToServer(dtExcelMarks);

                        tranCAP.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the delete, the copy or the commit undoes the whole
                        // import and is reported through ErrorMessage rather than thrown.
                        tranCAP.Rollback();
                        ErrorMessage = ex.Message;
                    }
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Returns, in dt, the exam due dates and fines that uspGetExamDueDate gives for a course
        /// and year.
        /// </summary>
        public DataTable GetExamDueDateAndFine(int CourseId, int YearId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);

            CmdCAP.CommandText = "uspGetExamDueDate";
            SetToDataTable();

            return dt;
        }

        /// <summary>
        /// Replaces all due-date rows for a course and year by running a parameterised DELETE and a
        /// bulk copy of dtDates into tblExamDueDates in one transaction. ErrorMessage is cleared
        /// first so an earlier message cannot be returned after a successful save.
        /// </summary>
        public string SaveExamDueDateAndFine(int CourseId, int YearId,DataTable dtDates)
        {

            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            CmdCAP.CommandType = CommandType.Text;
            CmdCAP.CommandText = "Delete From tblExamDueDates Where CourseId=@CourseId" +
                " And YearId=@YearId";
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            AddParameter("@YearId", SqlDbType.Int, 0, YearId);

            using (ConCAP = new SqlConnection(ConStrng))
            {
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                try
                {
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteNonQuery();

                    SqlBulkCopy BulkData;

                    // With default options and no column mappings, dtDates columns are copied to
                    // tblExamDueDates by position, using the default batch size and timeout.
                    BulkData = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkData.DestinationTableName = "tblExamDueDates";
                    BulkData.WriteToServer(dtDates);

                    tranCAP.Commit();

                }
                catch (Exception ex)
                {
                    // SqlTransaction.Connection becomes null once the transaction has been
                    // committed or rolled back, so this check skips Rollback when the transaction
                    // has already finished.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();

                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
            
        }

        /// <summary>
        /// Deletes the due-date rows for a course and year with the same statement
        /// SaveExamDueDateAndFine uses, but as a single command with no bulk insert.
        /// </summary>
        public string DeleteExamDueDate(int courseId, int yearId)
        {

            CmdCAP = new SqlCommand();

            string sql = "Delete From tblExamDueDates Where CourseId=@CourseId" +
               " And YearId=@YearId";
            AddParameter("@CourseId", SqlDbType.Int, 0, courseId);
            AddParameter("@YearId", SqlDbType.Int, 0, yearId);

            SqlCommandExecution(CommandType.Text, sql);
            return ErrorMessage;
        }

        /// <summary>
        /// Lists invigilation duties between two dates into DsCAP. A department or employee id of
        /// zero or less leaves that parameter out, so the search is not narrowed by it. The dates
        /// arrive as strings for SmallDateTime parameters, so they must be text the provider can
        /// convert.
        /// </summary>
        public DataSet ShowInvigilations(int DepartmentId, int EmployeeId, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();

            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            if (EmployeeId > 0)
                AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            FillDataSet("uspShowInvigilations");
            return DsCAP;
        }

        /// <summary>
        /// Creates an exam paper header through uspSaveExampaper and, when that yields a serial
        /// number, stores the first question through uspSaveExampaperDetails. Both run in one
        /// transaction, so a header never commits while that question fails. ErrorMessage is
        /// cleared at the start and returned at the end.
        /// </summary>
        public string InsertUpdateExamPaper(string ExamDate, int ExamId, int SubjectId, string Question, string QuestionAndMarks)
        {
            ErrorMessage = "";
            int SerialNo = 0;
            CmdCAP = new SqlCommand();

            // The 0 is never sent because the parameter is made Output-only below; the procedure
            // supplies the serial number.
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@ExamDate", SqlDbType.VarChar, 11, ExamDate);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.Output;

            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspSaveExampaper";

            using (ConCAP = new SqlConnection(ConStrng))
            {
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                try
                {
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteNonQuery();

                    if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                    {
                        SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                    }

                    // A NULL or non-positive serial number skips the question insert, and the
                    // header save alone is committed.
                    if (SerialNo > 0)
                    {
                        CmdCAP.Parameters.Clear();

                        AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
                        // QuestionNo 0 with Mode 'I' is the same combination
                        // InsertUpdateExamQuestion sends when its QuestionNo is 0.
                        AddParameter("@QuestionNo", SqlDbType.TinyInt, 0, 0);
                        AddParameter("@Question", SqlDbType.VarChar, 500, Question);
                        AddParameter("@QNMarks", SqlDbType.VarChar, 20, QuestionAndMarks);
                        AddParameter("@Mode", SqlDbType.Char, 1, 'I');

                        CmdCAP.CommandText = "uspSaveExampaperDetails";

                        CmdCAP.ExecuteNonQuery();

                       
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
        /// Writes one question of the exam paper identified by SerialNo. QuestionNo 0 sends Mode
        /// 'I'; any other number sends 'U' together with that number, and ParentId is passed along
        /// unchanged.
        /// </summary>
        public string InsertUpdateExamQuestion(int SerialNo, int QuestionNo, string Question, string QuestionAndMarks,int ParentId)
        {
            CmdCAP = new SqlCommand();
            
            char Mode = (QuestionNo == 0) ? 'I' : 'U';

            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@QuestionNo", SqlDbType.TinyInt, 0, QuestionNo);
            AddParameter("@Question", SqlDbType.VarChar, 500, Question);
            AddParameter("@QNMarks", SqlDbType.VarChar, 20, QuestionAndMarks);
            AddParameter("@ParentId", SqlDbType.SmallInt, 0, ParentId);
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveExampaperDetails");

            return ErrorMessage;
        }

        /// <summary>
        /// Sends Mode 'D' for one question to the same procedure that InsertUpdateExamQuestion
        /// uses.
        /// </summary>
        public string DeleteExamQuestion(int SerialNo,int QuestionNo)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@QuestionNo", SqlDbType.SmallInt, 0, QuestionNo);
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveExampaperDetails");

            return ErrorMessage;
        }

        /// <summary>
        /// Loads the questions for an exam and subject into dt and returns the paper's date text
        /// and serial number as out values, which stay empty and 0 when the procedure returns NULL.
        /// That serial number is the one InsertUpdateExamQuestion and DeleteExamQuestion take.
        /// </summary>
        public DataTable GetExamPaperDetails(int ExamId, int SubjectId,out string ExamDate, out int SerialNo)
        {
            ExamDate = "";
            SerialNo = 0;

            CmdCAP = new SqlCommand();

            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@ExamDate", SqlDbType.VarChar, 10, null);
            AddParameter("@SerialNo", SqlDbType.Int, 0, null);

            CmdCAP.Parameters["@ExamDate"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.Output;

            CmdCAP.CommandText = "uspGetExamPaperDetails";
            SetToDataTable();

            if (CmdCAP.Parameters["@ExamDate"].Value != DBNull.Value)
            {
                ExamDate = CmdCAP.Parameters["@ExamDate"].Value.ToString();
            }
            if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
            {
                SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
            }
            return dt;
        }

        /// <summary>
        /// Fills DsCAP with internal attendance for a branch, semester, section and exam; a
        /// SubjectId of zero or less leaves the subject parameter out.
        /// </summary>
        public DataSet GetInternalAttendance(int BranchId, int SemesterId, int SectionId, int SubjectId, int ExamId)
        {
            CmdCAP = new SqlCommand();
            
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (SubjectId > 0)
            {
                AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            }
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
       
            FillDataSet("uspGetInternalAttendance");
            return DsCAP;
        }

        public string SaveInternalAttendance(int SerialNo, string ExamDate, int ExamId, int SubjectId,int SectionId, DataTable DtStudents)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@ExamDate", SqlDbType.VarChar, 11, ExamDate);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;

            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspSaveInternalAttendance";

            using (ConCAP = new SqlConnection(ConStrng))
            {
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                try
                {
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteNonQuery();

                    if (SerialNo == 0)
                    {
                        // The header number is read as Int16 to match the SmallInt parameter, so
                        // it cannot exceed 32767. DtStudents needs a SerialNo column for this
                        // loop.
                        SerialNo =Convert.ToInt16( CmdCAP.Parameters["@SerialNo"].Value);
                        foreach (DataRow dr in DtStudents.Rows)
                        {
                            dr["SerialNo"] = SerialNo;
                        }
                        // AcceptChanges marks the stamped rows as unchanged; the plain
                        // WriteToServer(DataTable) overload does not filter on row state, so they
                        // are still copied.
                        DtStudents.AcceptChanges();
                    }

                    // An empty student table skips the copy, so only the header is saved and
                    // committed.
                    if (DtStudents.Rows.Count > 0)
                    {
                        SqlBulkCopy BulkData;
                        BulkData = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        // Batches of 30 with a 10-second timeout; as with the other bulk copies
                        // here, columns are matched by position.
                        BulkData.BatchSize = 30;
                        BulkData.BulkCopyTimeout = 10;
                        BulkData.DestinationTableName = "tblInternalAttendanceDetails";
                        BulkData.WriteToServer(DtStudents);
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
        /// Saves an exam name: SerialNo 0 sends Mode 'I', any other value sends 'U' for that serial
        /// number. SerialNo goes as TinyInt, so it must lie between 0 and 255.
        /// </summary>
        public string SaveExamName(int SerialNo,string ExamName,char ExamType)
        {
            CmdCAP = new SqlCommand();
            char Mode = (SerialNo == 0) ? 'I' : 'U';

            CmdCAP = new SqlCommand();
            
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SerialNo", SqlDbType.TinyInt, 0, SerialNo);
            AddParameter("@ExamName", SqlDbType.VarChar, 30, ExamName);
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveExamName");
            return ErrorMessage;
        }

        /// <summary>
        /// Sends Mode 'D' for one exam name to the same uspSaveExamName procedure.
        /// </summary>
        public string DeleteExamName(int SerialNo)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SerialNo", SqlDbType.TinyInt, 0, SerialNo);

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveExamName");
            return ErrorMessage;
        }

        /// <summary>
        /// Loads the rows uspGetExamNames returns into dt; no parameters are sent.
        /// </summary>
        public DataTable GetExamNames()
        {
            CmdCAP = new SqlCommand();
        
            CmdCAP.CommandText = "uspGetExamNames";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Fills DsCAP from uspGetSemestersExams for one course.
        /// </summary>
        public DataSet GetSemestersAndExams(int CourseId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);

            FillDataSet("uspGetSemestersExams");
            return DsCAP;
        }

        /// <summary>
        /// Replaces the internal-exam rows for the listed semesters and exam names, then calls
        /// uspsaveinternalmaxmarks, all in one transaction. The DELETE removes every
        /// tblInternalExams row whose SemesterId and examnameid both appear in the comma lists.
        /// dtExamTypes is then bulk-copied in, and the procedure receives the same two lists as raw
        /// text.
        /// </summary>
        public string SaveSemesterInternalExams(DataTable dtExamTypes,string StrSemesterIds,string StrExamIds)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            CmdCAP.CommandType = CommandType.Text;
            // Each id becomes its own parameter, so the statement text holds only parameter names;
            // e.g. StrSemesterIds "3,4," produces "In(@SemesterId0,@SemesterId1)" with values 3
            // and 4.
            CmdCAP.CommandText = "Delete From tblInternalExams Where SemesterId In(" + AddInListParameters("@SemesterId", StrSemesterIds) +
                ") and examnameid in(" + AddInListParameters("@ExamNameId", StrExamIds) + ")";

            using (ConCAP = new SqlConnection(ConStrng))
            {
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                try
                {
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteNonQuery();

                    SqlBulkCopy BulkData;

                    // CheckConstraints makes the server enforce table constraints during the copy,
                    // so a violating row fails the whole save and leads to the rollback.
                    BulkData = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    BulkData.BatchSize = 10;
                    BulkData.BulkCopyTimeout = 5;
                    BulkData.DestinationTableName = "tblInternalExams";
                    BulkData.WriteToServer(dtExamTypes);

                    // The IN-list parameters belong to the DELETE; clearing them before reusing
                    // CmdCAP means the procedure receives only its two list parameters.
                    CmdCAP.Parameters.Clear();
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspsaveinternalmaxmarks";

                    AddParameter("@semesterids", SqlDbType.VarChar, 100, StrSemesterIds);
                    AddParameter("@strexamids", SqlDbType.VarChar, 100, StrExamIds);
                    CmdCAP.ExecuteNonQuery();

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

        private string AddInListParameters(string Prefix, string StrIds)
        {
            string[] Ids = StrIds.Trim().TrimEnd(',').Split(',');
            List<string> ParameterNames = new List<string>();

            for (int i = 0; i < Ids.Length; i++)
            {
                string ParameterName = Prefix + i;
                // The value is the trimmed text; it is converted to Int only when the command
                // executes, so a non-numeric piece fails at that point.
                AddParameter(ParameterName, SqlDbType.Int, 0, Ids[i].Trim());
                ParameterNames.Add(ParameterName);
            }
            return string.Join(",", ParameterNames);
        }

        /// <summary>
        /// Deletes all internal-exam rows for one semester, whatever the exam name, as a single
        /// command outside any explicit transaction.
        /// </summary>
        public string DeleteSemesterInternalExams(int SemesterId)
        {
            CmdCAP = new SqlCommand();

            string sql = "Delete From tblInternalExams Where SemesterId=@SemesterId";
            AddParameter("@SemesterId", SqlDbType.Int, 0, SemesterId);

            SqlCommandExecution(CommandType.Text, sql);
            return ErrorMessage;
        }

        /// <summary>
        /// Loads seating plan details for a subject into dt and returns the exam date through DOE.
        /// </summary>
        public DataTable GetSeatingPlanBySubjectId(int SubjectId, out DateTime DOE)
        {
            // DOE starts as DateTime.MinValue and keeps that value when the procedure returns NULL
            // for @DOEx.
            DOE = new DateTime();

            CmdCAP = new SqlCommand();

            AddParameter("@SubjectId", SqlDbType.Int,1,SubjectId);
            AddParameter("@DOEx", SqlDbType.DateTime,50, DOE);

            CmdCAP.Parameters["@DOEx"].Direction = ParameterDirection.Output;

            CmdCAP.CommandText = "uspGetSeatingPlanDetailsBySubject";
            SetToDataTable();

            if (CmdCAP.Parameters["@DOEx"].Value != DBNull.Value)
            {
                DOE = Convert.ToDateTime(CmdCAP.Parameters["@DOEx"].Value);
            }

            return dt;
        }
        
        public DataSet GetMaxMarksBySemester(int CourseId, int SemesterId, int BranchId, int MarksSemester,out int NoOfElectives)
        {
            NoOfElectives = 0;
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@NoOfElectives", SqlDbType.TinyInt, 0, null);

            CmdCAP.Parameters["@NoOfElectives"].Direction = ParameterDirection.Output;

            FillDataSet("uspGetBatchMaxMarks");

            if (CmdCAP.Parameters["@NoOfElectives"].Value != DBNull.Value)
            {
                NoOfElectives = Convert.ToInt16( CmdCAP.Parameters["@NoOfElectives"].Value);
            }

            return DsCAP;
        }

        /// <summary>
        /// Sends only course and semester to the same procedure, and the result comes back through
        /// dt instead of a DataSet.
        /// </summary>
        public DataTable GetMaxMarksBySemester(int CourseId, int SemesterId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            CmdCAP.CommandText = "uspGetBatchMaxMarks";
            SetToDataTable();

            return dt;
        }

        public DataSet GetMaxMarksByBatch(int CourseId, int Batch,int BranchId,int MarksSemester)
        {
            CmdCAP = new SqlCommand();
        
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);

            FillDataSet("uspGetBatchMaxMarks");

            return DsCAP;
        }

        /// <summary>
        /// Sends only course and batch, and the result comes back through dt.
        /// </summary>
        public DataTable GetMaxMarksByBatch(int CourseId, int Batch)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            CmdCAP.CommandText = "uspGetBatchMaxMarks";
            SetToDataTable();

            return dt;
        }

        #endregion

    }
}
