/*
 * Reads and writes counselling payments, detained students, banks, exam schedules, exam months and
 * exam registrations in SQL Server. Every method first assigns a new SqlCommand to the shared
 * CmdCAP field. Most then add parameters through AddParameter and pass the command to FillDataSet,
 * SetToDataTable or SqlCommandExecution. The multi-step writes instead open their own connection
 * and transaction, run a procedure or text command, bulk copy a caller's DataTable, and commit; on
 * an exception they roll back and return the message, with an empty string meaning success.
 * Because the command, connection and transaction are instance fields, one instance serves one
 * call at a time.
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
using System.Web.UI.WebControls;
using System.Text;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// SAVE COUNCILING PAYMENTS
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="DDNo"></param>
        /// <param name="DDDate"></param>
        /// <param name="ReceivedDate"></param>
        /// <param name="BankName"></param>
        /// <param name="dtPayments"></param>
        /// <returns></returns>
        public string SaveCouncilingPayments(int SerialNo, string DDNo, string DDDate, string ReceivedDate, string BankName, DataTable dtPayments,int Batch)
        {
            // Cleared first so a successful run returns an empty string; only the catch block
            // below sets it again.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // SerialNo goes in as given and is made InputOutput below, so a caller passing 0 can
            // get back the serial number the procedure assigned.
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@DDNo", SqlDbType.VarChar, 20, DDNo);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate);
            AddParameter("@RecDate", SqlDbType.VarChar, 11, ReceivedDate);
            AddParameter("@BankName", SqlDbType.VarChar, 30, BankName);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            // The direction is changed after AddParameter has created the parameter, looking it up
            // by name in the command's collection.
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;

            CmdCAP.CommandText = "uspSaveCouncilingStudentPayments";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            // The using block disposes the connection on every exit, including after a caught
            // exception. The procedure call and the bulk copy both run on tranCAP, so the header
            // and detail rows commit or roll back together.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    
                    // Runs uspSaveCouncilingStudentPayments first so that, for a new payment, its
                    // output serial is known before the detail rows are written.
                    CmdCAP.ExecuteNonQuery();
                    // Only a new payment (SerialNo 0) has its rows stamped; for an existing serial
                    // the rows are copied with whatever SerialNo they already carry. Example:
                    // caller passes 0, the procedure returns 57, and every row's SerialNo becomes
                    // 57. If the output comes back NULL, the rows are stamped with 0.
                    if (SerialNo == 0)
                    {
                        if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                        {
                            SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                        }
                        foreach (DataRow dr in dtPayments.Rows)
                        {
                            dr["SerialNo"] = SerialNo;
                        }
                        // Commits the stamped values in the caller's table, leaving its rows
                        // marked Unchanged.
                        dtPayments.AcceptChanges();
                    }
                    
                    // With no ColumnMappings, SqlBulkCopy maps columns by ordinal, so dtPayments
                    // must hold its columns in the order of tblCouncilingPaymentDetails.
                    // CheckConstraints and FireTriggers make the server enforce constraints and
                    // run insert triggers, which a default bulk copy skips.
                    using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers, tranCAP))
                    {
                        // A batch size of 1 sends each row as its own batch, so triggers fire once
                        // per row; all the batches still belong to tranCAP.
                        sqlBulkCopy.BatchSize = 1;
                        sqlBulkCopy.DestinationTableName = "tblCouncilingPaymentDetails";
                        sqlBulkCopy.WriteToServer(dtPayments);
                    }

                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // A transaction's Connection becomes null once it has committed or rolled
                    // back. The check therefore skips the rollback when the failure came after
                    // Commit, or when tranCAP still refers to an earlier call's finished
                    // transaction because Open or BeginTransaction threw.
                    if (tranCAP != null && tranCAP.Connection != null) 
                        tranCAP.Rollback();

                    // Failures are reported as the message string, not rethrown, so callers must
                    // test for a non-empty result.
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }
                
        /// <summary>
        /// GET COUNCILING PAYMENTS
        /// </summary>
        /// <param name="Batch"></param>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public DataSet GetCouncilingPayments(int Batch, int CourseId, int BranchId)
        {
            // Course and batch are always sent; branch is an optional filter.
            CmdCAP = new SqlCommand();
            
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // A BranchId of 0 or less leaves the parameter out entirely.
            if (BranchId > 0)
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            
            // FillDataSet runs the named procedure with the parameters gathered on CmdCAP; the
            // result is read from DsCAP.
            FillDataSet("uspGetCouncilingPaymnts");
            return DsCAP;
        }
        
        /// <summary>
        /// UPDATE\DELETE COUNCILING PAYMENTS
        /// </summary>
        /// <param name="StrQry"></param>
        /// <returns></returns>
        public string UpdateDeleteCouncilingPayments(string StrQry)
        {
            CmdCAP = new SqlCommand();
            // StrQry runs as a text command exactly as the caller built it. The returned string is
            // whatever ErrorMessage holds after SqlCommandExecution.
            SqlCommandExecution(CommandType.Text, StrQry);
            return ErrorMessage;            
        }

        /// <summary>
        /// STUDENTS DETAINING
        /// </summary>
        /// <param name="AttendanceDetainees"></param>
        /// <param name="CreditsDetainees"></param>
        /// <param name="BothDetainees"></param>
        /// <returns></returns>
        public string StudentsDetaining(string AttendanceDetainees, string CreditsDetainees, string BothDetainees)
        {
            // Cleared so the method returns an empty string when all statements succeed.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            // Each list becomes its own set of parameters on CmdCAP, which must already exist, as
            // it does from the line above. The A, C and B prefixes keep the names distinct, e.g.
            // @ARollNo0 and @CRollNo0.
            string AttendanceList = AddRollNoParameters(AttendanceDetainees, "A");
            string CreditsList = AddRollNoParameters(CreditsDetainees, "C");
            string BothList = AddRollNoParameters(BothDetainees, "B");
            string StrQry = "";
            // Each returned name list ends with a comma, so appending '0' closes the IN list. For
            // example, "@ARollNo0,@ARollNo1," gives In(@ARollNo0,@ARollNo1,'0'), and an empty list
            // gives In('0'). A null list is not equal to "", so it still runs a statement that
            // matches only '0'.
            if (AttendanceDetainees != "")
            {
                // Copies the matching tblRollNumbers rows into tblDetainedStudents with the
                // literal 'A' selected between AdmissionNo and CId. The C and B statements below
                // differ only in that literal and in their list.
                StrQry = "Insert Into tblDetainedStudents Select StudentId,RollNo,StudentName,BranchId,SemesterId,TotalPercentage,Distinction,SectionId,BookBank,Batch,StudentType,AdmissionNo,'A',CId,AcadamicBatch From  tblRollNumbers Where RollNo In(" + AttendanceList + "'0')";
            }
                     
            // All statements are text and share the roll-number parameters added above. Only
            // CommandText changes between executions.
            CmdCAP.CommandType = CommandType.Text;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // Deletes are gathered here and run only after all three inserts, so each
                    // insert still reads rows that have not yet been removed. A roll number
                    // present in two lists is therefore copied once for each list.
                    StringBuilder  strDel = new StringBuilder();
                    if (StrQry != "")
                    {
                        CmdCAP.CommandText = StrQry;
                        CmdCAP.ExecuteNonQuery();
                        // The trailing space separates this statement from any delete appended
                        // after it in the same batch.
                        strDel.Append("Delete From tblRollNumbers Where RollNo In(" + AttendanceList + "'0') ");  
                    }
                    
                    if (CreditsDetainees != "")
                    {
                        StrQry = "Insert Into tblDetainedStudents Select StudentId,RollNo,StudentName,BranchId,SemesterId,TotalPercentage,Distinction,SectionId,BookBank,Batch,StudentType,AdmissionNo,'C',CId,AcadamicBatch From  tblRollNumbers Where RollNo In(" + CreditsList + "'0')";
                        CmdCAP.CommandText = StrQry;
                        CmdCAP.ExecuteNonQuery();
                        strDel.Append("Delete From tblRollNumbers Where RollNo In(" + CreditsList + "'0') ");  
                    }
                    
                    if (BothDetainees != "")
                    {
                        StrQry = "Insert Into tblDetainedStudents Select StudentId,RollNo,StudentName,BranchId,SemesterId,TotalPercentage,Distinction,SectionId,BookBank,Batch,StudentType,AdmissionNo,'B',CId,AcadamicBatch From  tblRollNumbers Where RollNo In(" + BothList + "'0')";
                        CmdCAP.CommandText = StrQry;
                        CmdCAP.ExecuteNonQuery();
                        // This is always the last delete appended, so it needs no trailing space.
                        strDel.Append("Delete From tblRollNumbers Where RollNo In(" + BothList + "'0')"); 
                    }

                    // All collected deletes run as one batch inside the transaction. When all
                    // three lists are empty, strDel stays empty, ExecuteNonQuery throws on the
                    // empty CommandText, and the method rolls back and returns that message.
                    CmdCAP.CommandText = strDel.ToString();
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

        private string AddRollNoParameters(string RollNos, string Prefix)
        {
            StringBuilder sbNames = new StringBuilder();
            // A null or empty list adds no parameters and yields "", which callers turn into
            // In('0').
            if (string.IsNullOrEmpty(RollNos))
                return "";
            int index = 0;
            foreach (string item in RollNos.Split(','))
            {
                string rollNo = item.Trim();
                // Blank entries, such as those from doubled or trailing commas, are skipped
                // without using an index.
                if (rollNo.Length == 0)
                    continue;
                // Values arriving as SQL literals are unwrapped: 'O''Neil' becomes O'Neil. A lone
                // ' is shorter than two characters after the check and is kept as is.
                if (rollNo.Length >= 2 && rollNo.StartsWith("'") && rollNo.EndsWith("'"))
                    rollNo = rollNo.Substring(1, rollNo.Length - 2).Replace("''", "'");
                // The index increases only for entries that were kept, so the names are
                // consecutive from 0.
                string name = "@" + Prefix + "RollNo" + index++;
                // No size is given, so each parameter's length is taken from its value.
                CmdCAP.Parameters.Add(name, SqlDbType.VarChar).Value = rollNo;
                sbNames.Append(name).Append(",");
            }
            return sbNames.ToString();
        }

        #region BANK

        /// <summary>
        /// GET BANKS
        /// </summary>
        /// <returns></returns>
        public DataTable GetBanks()
        {
            // uspGetBanks takes no parameters.
            CmdCAP = new SqlCommand();
            
            CmdCAP.CommandText = "uspGetBanks";
            // SetToDataTable runs the procedure named in CommandText and fills the table returned
            // below.
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// INSERT BANK
        /// </summary>
        /// <param name="BankName"></param>
        /// <returns></returns>
        public string InsertBank(string BankName)
        {
            CmdCAP = new SqlCommand();
            // The single-character Mode tells uspSaveBank which action to take; insert, update and
            // delete all share this procedure.
            AddParameter("@Mode", SqlDbType.Char, 1, "I");
            AddParameter("@BankName", SqlDbType.VarChar, 100, BankName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveBank");
            return ErrorMessage;
        }

        /// <summary>
        /// UPDATE BANK
        /// </summary>
        /// <param name="BankId"></param>
        /// <param name="BankName"></param>
        /// <returns></returns>
        public string UpdateBank(int BankId, string BankName)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, "U");
            // BankId is sent as TinyInt, so only values 0–255 can be passed.
            AddParameter("@BankId", SqlDbType.TinyInt, 0, BankId);
            AddParameter("@BankName", SqlDbType.VarChar, 100, BankName);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveBank");
            return ErrorMessage;
        }

        /// <summary>
        /// DELETE BANK
        /// </summary>
        /// <param name="BankId"></param>
        /// <returns></returns>
        public string DeleteBank(int BankId)
        {
            CmdCAP = new SqlCommand();
            // Delete sends only the mode and the id; no bank name is needed.
            AddParameter("@Mode", SqlDbType.Char, 1, "D");
            AddParameter("@BankId", SqlDbType.TinyInt, 0, BankId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveBank");
            return ErrorMessage;
        }
        #endregion

        #region EXAM SCHEDULE

        /// <summary>
        /// GET INTERNAL EXAMS
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="SemesterId"></param>
        /// <returns></returns>
        public DataSet GetInternalExams(int CourseId, int SemesterId)
        {
            // Returns every result set of uspGetExamTypes for a course and semester. The overload
            // below calls the same procedure filtered by roll number and returns a single table.
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            FillDataSet("uspGetExamTypes");
            return DsCAP;
        }

        /// <summary>
        /// GET INTERNAL EXAMS
        /// </summary>
        /// <param name="RollNo"></param>
        /// <returns></returns>
        public DataTable GetInternalExams(string RollNo)
        {
            CmdCAP = new SqlCommand();
            // The roll number is declared as VarChar(15).
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspGetExamTypes";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// GET SUBJECTS FOR EXAM SCHEDULING
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="ExamId"></param>
        /// <param name="SubjectIds"></param>
        /// <returns></returns>
        public DataTable GetSubjectsForExamSchedule(int CourseId, int SemesterId, int ExamId, string ExamDate, string FromTime, string ToTime, out string SubjectIds)
        {
            // The out value is set up front so it always has a value, even if the query fails
            // before the output is read.
            SubjectIds = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@ExamDate", SqlDbType.VarChar, 11, ExamDate);
            AddParameter("@FromTime", SqlDbType.VarChar, 10, FromTime);
            AddParameter("@ToTime", SqlDbType.VarChar, 10, ToTime);
            // The output starts as null. Its size of 50 caps how many characters of the subject-id
            // list come back.
            AddParameter("@SubjectIds", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@SubjectIds"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetSubjectsForExamSchedule";
            SetToDataTable();
            // DBNull.ToString() returns an empty string, so a NULL output gives "" rather than
            // throwing.
            SubjectIds = CmdCAP.Parameters["@SubjectIds"].Value.ToString();
            return dt;
        }
       
        /// <summary>
        /// INSERT UPDATE EXAM SCHEDULE
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <param name="ExamId"></param>
        /// <param name="ExamDate"></param>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <param name="dtSubjects"></param>
        /// <returns></returns>
        public string InsertUpdateExamsSchedule(int SerialNo, int ExamId, string ExamDate, string FromTime, string ToTime,string Scheme, DataTable dtSubjects)
        {
            // Cleared so that an empty return means the header and detail rows were both saved.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@ExamDate", SqlDbType.VarChar, 11, ExamDate);
            AddParameter("@FromTime", SqlDbType.VarChar, 10, FromTime);
            AddParameter("@ToTime", SqlDbType.VarChar, 10, ToTime);
            // Scheme is sent only when it is not an empty string.
            if (Scheme != "")
            {
                AddParameter("@Scheme", SqlDbType.VarChar, 5, Scheme);
            }
            // InputOutput lets the procedure replace the caller's serial, for example when a new
            // schedule is created.
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspInsertUpdateExamSchedule";
                    // The header procedure runs before the bulk copy because its output serial is
                    // needed to stamp the subject rows.
                    CmdCAP.ExecuteNonQuery();
                    // Unlike the payment save, the rows are always stamped. A NULL output keeps
                    // the caller's SerialNo; otherwise the returned value is used. Example: caller
                    // passes 0 and gets back 40, so every subject row gets 40.
                    if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                    {
                        SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                    }
                    foreach (DataRow dr in dtSubjects.Rows)
                    {
                        dr["SerialNo"] = SerialNo;
                    }
                    dtSubjects.AcceptChanges();
                    // Default options skip constraint checks and triggers and send all rows in one
                    // batch. Columns map by ordinal, so dtSubjects must follow the column order of
                    // tblExamScheduleDetails.
                    using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP))
                    {
                        sqlBulkCopy.DestinationTableName = "tblExamScheduleDetails";
                        sqlBulkCopy.WriteToServer(dtSubjects);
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
        /// INSERT EXAM SCHEDULE
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="ExamId"></param>
        /// <param name="SectionId"></param>
        /// <param name="Regulation"></param>
        /// <param name="DtSubjects"></param>
        /// <returns></returns>
        public string InsertExamSchedule(int BranchId, int SemesterId, int ExamId, int SectionId, string Regulation, DataTable DtSubjects,
            int month,int year)
        {
            // Cleared so success is reported as an empty string.
            ErrorMessage = string.Empty;

            CmdCAP = new SqlCommand();

            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@ExamId", SqlDbType.SmallInt, 0, ExamId);
            AddParameter("@SectionId", SqlDbType.SmallInt, 0, SectionId);
            AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);
            // Month and year are sent only when positive; 0 leaves each one out.
            if (month > 0)
            {
                AddParameter("@Month", SqlDbType.TinyInt, 0, month);
            }
            if (year > 0)
            {
                AddParameter("@Year", SqlDbType.SmallInt, 0, year);
            }

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // The subjects are bulk loaded into tblExamScheduleTemp before
                    // uspSaveExamSchedule runs, on the same transaction, so they are in place and
                    // visible on it when the procedure executes. A failure in either step rolls
                    // back both.
                    using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP))
                    {
                        sqlBulkCopy.DestinationTableName = "tblExamScheduleTemp";
                        sqlBulkCopy.WriteToServer(DtSubjects);
                    }

                    // The parameters were attached before the connection opened but are only sent
                    // here, when the procedure executes.
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspSaveExamSchedule";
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
              

        /// <summary>
        /// GET EXAM SCHEDULE
        /// </summary>
        /// <param name="ExamId"></param>
        /// <param name="ExamDate"></param>
        /// <param name="FromTime"></param>
        /// <param name="ToTime"></param>
        /// <returns></returns>
        public DataTable GetExamSchedule(int ExamId, string ExamDate, string FromTime, string ToTime, string Scheme)
        {
            CmdCAP = new SqlCommand();
            // The same filters as the schedule save, with ExamDate declared as VarChar(10) here.
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@ExamDate", SqlDbType.VarChar, 10, ExamDate);
            AddParameter("@FromTime", SqlDbType.VarChar, 10, FromTime);
            AddParameter("@ToTime", SqlDbType.VarChar, 10, ToTime);
            // An empty Scheme leaves the parameter out.
            if (Scheme != "")
            {
                AddParameter("@Scheme", SqlDbType.VarChar, 5, Scheme);
            }
            CmdCAP.CommandText = "uspGetExamSchedule";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// DELETE EXAM SCHEDULE
        /// </summary>
        /// <param name="SerialNo"></param>
        /// <returns></returns>
        public string DeleteExamSchedule(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            // The serial number is sent as SmallInt, so it must fit in -32768..32767.
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteExamSchedule");
            return ErrorMessage;
        }

        
        /// <summary>
        /// SITTING ARRANGEMENT REPORT
        /// </summary>
        /// <param name="RoomId"></param>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="ExamId"></param>
        /// <param name="StudentsPerBench"></param>
        /// <param name="NoOfBenches"></param>
        /// <param name="NoOfRows"></param>
        /// <param name="NoOfColumns"></param>
        /// <returns></returns>
        public DataSet ExamSittingArrangement(int RoomId, int CourseId, int BranchId, int SemesterId, int ExamId, 
            int StudentsPerBench,out int NoOfBenches, out int NoOfRows, out int NoOfColumns)
        {
            // The out values start at zero because C# requires them to be assigned before the
            // method returns.
            NoOfBenches = 0; NoOfColumns = 0; NoOfRows = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@RoomId", SqlDbType.TinyInt, 0, RoomId);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@StudentsPerBench", SqlDbType.TinyInt, 0, StudentsPerBench);
            // The three counts go in as null and are switched to Output below so the procedure can
            // return them alongside the result sets.
            AddParameter("@NoOfBenches", SqlDbType.TinyInt, 0, null);
            AddParameter("@NoOfRows", SqlDbType.TinyInt, 0, null);
            AddParameter("@NoOfColumns", SqlDbType.TinyInt, 0, null);
            CmdCAP.Parameters["@NoOfBenches"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@NoOfRows"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@NoOfColumns"].Direction = ParameterDirection.Output;
            FillDataSet("uspSittingArrangement");
            // Each output is read as text and parsed. If the procedure leaves one NULL,
            // DBNull.ToString() gives "", and int.Parse throws a FormatException that this method
            // does not catch. TinyInt limits each count to 0–255.
            NoOfBenches = int.Parse(CmdCAP.Parameters["@NoOfBenches"].Value.ToString());
            NoOfColumns = int.Parse(CmdCAP.Parameters["@NoOfColumns"].Value.ToString());
            NoOfRows = int.Parse(CmdCAP.Parameters["@NoOfRows"].Value.ToString());
            return DsCAP;
        }

        /// <summary>
        /// GET EXAM SCHEDULE REPORT
        /// </summary>
        /// <param name="ExamId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="Scheme"></param>
        /// <returns></returns>
        public DataSet GetExamScheduleReport(int ExamId, int SemesterId, string Scheme)
        {
            CmdCAP = new SqlCommand();
            // This uses the same procedure as GetExamScheduleDetails but returns every result set
            // without a branch filter.
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Scheme", SqlDbType.VarChar, 5, Scheme);
            FillDataSet("uspGetExamScheduleReport");
            return DsCAP;
        }

        /// <summary>
        /// Calls the report procedure with a branch added and returns a single table instead of the
        /// full DataSet.
        /// </summary>
        public DataTable GetExamScheduleDetails(int ExamId, int SemesterId, string Scheme, int BranchId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Scheme", SqlDbType.VarChar, 5, Scheme);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            CmdCAP.CommandText = "uspGetExamScheduleReport";
            SetToDataTable();
            return dt;
        }

        //For Getting the Datatable
        public DataTable GetExamScheduleDetails(int ExamId, int SemesterId, string Scheme, int BranchId, int month, int year)
        {
            // Builds on the branch variant above with optional month and year filters, each sent
            // only when positive.
            CmdCAP = new SqlCommand();
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Scheme", SqlDbType.VarChar, 5, Scheme);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            if (month > 0)
            {
                AddParameter("@Month", SqlDbType.TinyInt, 0, month);
            }
            if (year > 0)
            {
                AddParameter("@Year", SqlDbType.SmallInt, 0, year);
            }
            CmdCAP.CommandText = "uspGetExamScheduleReport";
            SetToDataTable();
            return dt;
        }

        
        #endregion

        #region EXAMS MONTH

        /// <summary>
        /// SAVE EXAM MONTH
        /// </summary>
        /// <param name="DeleteQuery"></param>
        /// <param name="DtExamMonth"></param>
        /// <returns></returns>
        public string SaveExamMonth(string DeleteQuery,DataTable DtExamMonth)
        {
            // Cleared so an empty return means the delete and the reload both committed.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;
            // The caller's DeleteQuery runs as a text command before the new rows are loaded, so
            // the existing rows are removed and then replaced.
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

                    // The delete and the bulk copy share tranCAP, so a failed load also restores
                    // the deleted rows. Columns map by ordinal to tblExamsMonths.
                    using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP))
                    {
                        sqlBulkCopy.DestinationTableName = "tblExamsMonths";
                        sqlBulkCopy.WriteToServer(DtExamMonth);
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
        /// DELETE EXAM MONTH
        /// </summary>
        /// <param name="SemesterId"></param>
        /// <returns></returns>
        public string DeleteExamMonth(int SemesterId)
        {
            CmdCAP = new SqlCommand();
            // The integer is formatted straight into the text; for example, 3 gives "delete from
            // tblExamsMonths where semesterid=3".
            SqlCommandExecution(CommandType.Text, "delete from tblExamsMonths where semesterid=" + SemesterId);
            return ErrorMessage;
        }

        /// <summary>
        /// GET EXAMS MONTH
        /// </summary>
        /// <param name="CourseId"></param>
        /// <returns></returns>
        public DataTable GetExamsMonth(int CourseId)
        {
            CmdCAP = new SqlCommand();
            // The same procedure serves both lookups; this one filters by course and the next by
            // semester, each passing only its own parameter.
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            CmdCAP.CommandText = "uspGetExamsMonth";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// GET EXAMS MONTH ACCORDING TO SEMESTER
        /// </summary>
        /// <param name="SemesterId"></param>
        /// <returns></returns>
        public DataTable GetExamsMonthBySemester(int SemesterId)
        {
            CmdCAP = new SqlCommand();
            // Only the semester id is passed, so uspGetExamsMonth is filtered by semester alone.
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            CmdCAP.CommandText = "uspGetExamsMonth";
            SetToDataTable();
            return dt;
        }
        #endregion

        #region EXAM REGISTRATIONS

        /// <summary>
        /// GET EXAM REGISTRATIONS
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="RegisterSemester"></param>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="ExamType"></param>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public DataTable GetExamRegistrations(int BranchId, int RegisterSemester, string FromDate, string ToDate, char ExamType, out string ErrMsg)
        {
            // The out value must be assigned before any path returns.
            ErrMsg = string.Empty;

            CmdCAP = new SqlCommand();
            if (BranchId > 0)
            {
                // BranchId is sent only when positive.
                AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            }
            // Zero is a valid semester filter here; only a negative value leaves it out.
            if (RegisterSemester >= 0)
            {
                AddParameter("@regsemester", SqlDbType.TinyInt, 0, RegisterSemester);                
            }

            // The date strings are passed into SmallDateTime parameters and converted when the
            // command runs, so they must parse as dates.
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);

            // An ExamType of 'A' leaves the filter out; any other character is sent as a
            // one-character code.
            if (ExamType != 'A')
                AddParameter("@examtype", SqlDbType.Char, 1, ExamType);

            CmdCAP.CommandText = "uspgetexamregistrationbyreceiptno";

            SetToDataTable();
            // ErrMsg copies whatever ErrorMessage holds once SetToDataTable has run.
            ErrMsg = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SectionId"></param>
        /// <returns></returns>
        public DataTable GetExamRegisteredStudents(int CourseId, int BranchId, int SemesterId, int SectionId)
        {
            CmdCAP = new SqlCommand();
            // All four filters are always sent as TinyInt.
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            CmdCAP.CommandText = "uspGetExamRegisteredStudents";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SubjectId"></param>
        /// <param name="SectionId"></param>
        /// <returns></returns>
        public DataTable GetExamRegisteredStudents(int CourseId, int BranchId, int SemesterId, int SubjectId, int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            // SubjectId and SectionId are sent as SmallInt here, while the four-argument overload
            // sends SectionId as TinyInt.
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@SectionId", SqlDbType.SmallInt, 0, SectionId);
            CmdCAP.CommandText = "uspGetExamRegisteredStudents";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SectionId"></param>
        /// <param name="Regulation"></param>
        /// <param name="ExamType"></param>
        /// <returns></returns>
        public DataSet GetExamRegisteredStudents(int CourseId, int BranchId, int SemesterId, int SectionId,
            string Regulation, char ExamType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);

            if (SectionId > 0)
            {
                // SectionId is sent only when positive.
                AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            }

            // An empty Regulation or "0" leaves the filter out; a null string passes both tests
            // and is sent.
            if (Regulation != string.Empty && Regulation != "0")
                AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);

            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            FillDataSet("uspGetExamRegisteredStudents");
            return DsCAP;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS WITH HELD MONTH-YEAR
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="SectionId"></param>
        /// <param name="Regulation"></param>
        /// <param name="ExamType"></param>
        /// <param name="HeldMonthYear"></param>
        /// <returns></returns>
        public DataSet GetExamRegisteredStudents(int CourseId, int BranchId, int SemesterId, int SectionId,
            string Regulation, char ExamType,out string HeldMonthYear)
        {
            HeldMonthYear = string.Empty;

            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);

            if (SectionId > 0)
            {
                AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            }

            if (Regulation != string.Empty && Regulation != "0")
                AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);

            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            // HeldMonthYear starts empty and is made InputOutput so the procedure can return a
            // value of up to 10 characters.
            AddParameter("@HeldMonthYear", SqlDbType.VarChar, 10, string.Empty);
            CmdCAP.Parameters["@HeldMonthYear"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetExamRegisteredStudents");

            // A NULL output leaves HeldMonthYear as the empty string set above.
            if (CmdCAP.Parameters["@HeldMonthYear"].Value != DBNull.Value)
            {
                HeldMonthYear = CmdCAP.Parameters["@HeldMonthYear"].Value.ToString();
            }

            return DsCAP;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS 
        /// </summary>
        /// <returns></returns>
        public DataTable GetExamRegisteredStudents()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetTotalExamRegisteredStudents";
            // CommandType is set explicitly here because the procedure takes no parameters.
            CmdCAP.CommandType = CommandType.StoredProcedure;
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS 
        /// </summary>
        /// <param name="SubjectId"></param>
        /// <param name="ExamType"></param>
        /// <returns></returns>
        public DataTable GetExamRegisteredStudents(int SubjectId, char ExamType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            // The exam type goes through unchanged, including 'A'.
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            CmdCAP.CommandText = "uspGetRegisteredStudentsBySubject";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS 
        /// </summary>
        /// <param name="SubjectId"></param>
        /// <param name="ExamDate"></param>
        /// <returns></returns>
        public DataTable GetExamRegisteredStudents(int SubjectId, string ExamDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            // The exam date is sent as text in @DOE, and ExamType is fixed at 'A' for this lookup.
            AddParameter("@DOE", SqlDbType.VarChar, 20, ExamDate);
            AddParameter("@ExamType", SqlDbType.Char, 1, 'A');
            CmdCAP.CommandText = "uspGetRegisteredStudentsBySubject";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS 
        /// </summary>
        /// <param name="FromDate"></param>
        /// <param name="ToDate"></param>
        /// <param name="ExamType"></param>
        /// <returns></returns>
        public DataSet GetExamRegisteredStudents(string FromDate, string ToDate,char ExamType)
        {
            CmdCAP = new SqlCommand();
            // The text dates are converted to SmallDateTime when the procedure runs.
            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            FillDataSet("uspGetDayExamRegistrations");
            return DsCAP;
        }

        /// <summary>
        /// GET EXAM REGISTERED STUDENTS
        /// </summary>
        /// <param name="CourseId"></param>
        /// <param name="BranchId"></param>
        /// <param name="SemesterId"></param>
        /// <param name="Section"></param>
        /// <param name="MarksSemester"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public DataSet GetExamRegisteredStudents(int CourseId, int BranchId, int SemesterId, int Section, int MarksSemester,
            out string TableName, int Batch, char ExamSystem)
        {
            TableName = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            
            if(SemesterId>=0)
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);

            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);

            if (Batch > 0)
            {
                // A positive Batch is sent as @Year; the integer is converted to text for the
                // VarChar(4) parameter.
                AddParameter("@Year", SqlDbType.VarChar, 4, Batch);
            }

            // TableName comes back as an output of up to 50 characters.
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            AddParameter("@examsystem", SqlDbType.Char, 1, ExamSystem);

            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetStudentsListToExternalMarksEntry");
            // A NULL output leaves TableName as the empty string set at the start.
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = Convert.ToString(CmdCAP.Parameters["@TableName"].Value);
            }
            return DsCAP;
        }
        #endregion
    }
}
