/*
 * Reads and writes exam registration, exam fee and seating plan data through SQL Server stored
 * procedures. The read methods set parameters on a new CmdCAP, hand it to the class's FillDataSet,
 * SetToDataTable or SqlCommandExecution helpers, then copy any output parameters into out
 * arguments. Results come back through the shared DsCAP, dt and ErrorMessage fields, so one call's
 * results must be read before the next call on the same instance overwrites them. The write
 * methods open their own connection and transaction, call a header procedure to get a serial
 * number, stamp it on detail rows, and bulk-copy those rows inside the same transaction. They
 * commit only when every step succeeds; on any exception they roll back and return the exception
 * text, and they return an empty string on success.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        public DataSet GetExamRegisteredStudents(int CourseId,int BranchId,int SemesterId,int Section,int MarksSemester,
            out string TableName, int Batch)
        {
            TableName = "";

            CmdCAP =new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }

            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@MarksSemester", SqlDbType.TinyInt, 0, MarksSemester);
            if (Batch > 0)
            {
                // The integer batch goes to a four-character VarChar parameter, so a batch of 2021
                // is sent as the text of that year.
                AddParameter("@Year", SqlDbType.VarChar, 4, Batch);
            }
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);

            // Must be set before FillDataSet runs so the procedure can write the value back.
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;

            FillDataSet("uspGetStudentsListToExternalMarksEntry");

            // TableName stays empty when the procedure leaves the output null.
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = Convert.ToString(CmdCAP.Parameters["@TableName"].Value);
            }

            return DsCAP;
 
        }

        public DataSet GetStudentsToImportUniversityMarks(int CourseId, int SemesterId) 
        {
            CmdCAP = new SqlCommand();

            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
          
            // Unlike the other reads in this file, this passes a second argument (150) to
            // FillDataSet.
            FillDataSet("uspgetstudentstomarks",150);

            return DsCAP;
        }
        

        /// <summary>
        /// Registers one student for several semesters under one receipt. ArrSemesterId, ArrAmount,
        /// dtDetails and FineAmount are parallel arrays read at the same index. Each must hold at
        /// least ArrSemesterId.Length entries, or the index error is caught and everything rolls
        /// back. For each semester, uspInsertExamRegistration writes a header and returns its SlNo,
        /// and that semester's detail table is then bulk-copied with that SlNo. ReceiptNo is not
        /// reset in the catch, so callers should check the returned message before trusting it.
        /// </summary>
        public string InsertExamRegistration(int StudentId, int CourseId, int BranchId, string RollNo, out int ReceiptNo,
            string RegDate, int[] ArrSemesterId, string[] ArrAmount, DataTable[] dtDetails, string[] FineAmount, int UserId)
        {
            ErrorMessage = "";
            ReceiptNo = 0;

            CmdCAP = new SqlCommand();
            // Output only; the procedure returns the new header serial here for each semester.
            AddParameter("@SlNo", SqlDbType.SmallInt, 0, null);
            AddParameter("@StudentId", SqlDbType.Int, 0, StudentId);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            // Zero placeholders for @SemesterId, @Amount and @FineAmount; the loop sets the real
            // values on each pass.
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, 0);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@Amount", SqlDbType.SmallInt, 0, 0);
            AddParameter("@FineAmount", SqlDbType.Real, 0, 0);

            AddParameter("@ReceiptNo", SqlDbType.Int, 0, 0);
            AddParameter("@DOR", SqlDbType.VarChar, 11, RegDate);
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);


            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.Output;
            // InputOutput lets the first call send 0 and get a new receipt back, and later calls
            // send that receipt back in.
            CmdCAP.Parameters["@ReceiptNo"].Direction = ParameterDirection.InputOutput;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // One transaction covers every header call and bulk copy, so a failure in any
                    // semester undoes all of them.
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = "uspInsertExamRegistration";
                    CmdCAP.CommandType = CommandType.StoredProcedure;

                    // The bulk copy is built on the same connection and transaction, so its rows
                    // commit or roll back together with the headers.
                    SqlBulkCopy objbulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objbulk.BatchSize = 50;
                    objbulk.BulkCopyTimeout = 30;

                    for (int i = 0; i < ArrSemesterId.Length; i++)
                    {
                        CmdCAP.Parameters["@SemesterId"].Value = Convert.ToInt16(ArrSemesterId[i]);
                        // Amounts arrive as strings; a non-numeric value throws here and the whole
                        // registration rolls back.
                        CmdCAP.Parameters["@Amount"].Value = Convert.ToDouble(ArrAmount[i]);
                        CmdCAP.Parameters["@ReceiptNo"].Value = ReceiptNo;
                        CmdCAP.Parameters["@fineamount"].Value = FineAmount[i];

                        // The scalar result is ignored; only the output parameters are read.
                        CmdCAP.ExecuteScalar();

                        // If the procedure leaves @SlNo null, the value's text is empty and
                        // int.Parse throws, which rolls back the transaction.
                        int SlNo = int.Parse(CmdCAP.Parameters["@SlNo"].Value.ToString());
                        // Only the first receipt returned is kept. For example, with semesters 3
                        // and 5, the first call gets receipt 1201, and 1201 is then sent on the
                        // call for semester 5.
                        if (ReceiptNo == 0 && CmdCAP.Parameters["@ReceiptNo"].Value != DBNull.Value)
                        {
                            ReceiptNo = Convert.ToInt32(CmdCAP.Parameters["@ReceiptNo"].Value);
                        }

                        // The caller's table is changed in place and must have an SlNo column.
                        DataTable tblEr = dtDetails[i];

                        foreach (DataRow dr in tblEr.Rows)
                        {
                            dr["SlNo"] = SlNo;
                        }

                        // Accepts the in-memory SlNo edits on the caller's table before it is
                        // copied.
                        tblEr.AcceptChanges();

                        // No column mappings are added, so columns map by position and the detail
                        // table's column order must match tblExamRegistrationsDetails.
                        objbulk.DestinationTableName = "tblExamRegistrationsDetails";
                        objbulk.WriteToServer(tblEr);
                    }

                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // Rolls back only while the transaction is still attached to a connection; a
                    // committed or completed transaction has a null Connection.
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
                finally
                {
                }
            }

            // An empty string means success; otherwise this is the exception message.
            return ErrorMessage;
        }

        

        public string DeleteExamRegistrationReceipt(int ReceiptNo) 
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ReceiptNo", SqlDbType.Int, 0, ReceiptNo);

            // Returns whatever ErrorMessage SqlCommandExecution leaves behind.
            SqlCommandExecution(CommandType.StoredProcedure, "uspDelelteExamRegReceipt");

            return ErrorMessage;
        }

        /// <summary>
        /// Registers many roll numbers for one course, branch, semester and section in a single
        /// transaction. uspSaveBulkRegistration returns the regulation subjects and the electives,
        /// plus three outputs: SlNo (the header serial), ReceiptSerialNo (the next day receipt
        /// number) and SlNo1 (the next fee row serial). Each roll number that has no detail rows
        /// under SlNo yet gets one fee row and its subject rows; both sets are then bulk-copied.
        /// ArrReturnReceiptNo lines up with ArrRollNo, and ArrReceiptNo must be at least as long as
        /// ArrRollNo.
        /// </summary>
        public string InsertBulkRegistration(int CourseId, int BranchId, int SemesterId, int Section, string RegDate,
            string ExamMonth, string[] ArrRollNo, string[] ArrReceiptNo, double Amount, out string[] ArrReturnReceiptNo,
            double FineAmount, int  UserId)
        {
            ErrorMessage = "";
            // Sized to match ArrRollNo so each roll number gets a result at the same index.
            ArrReturnReceiptNo = new string[ArrRollNo.Length];

            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ExamMonth", SqlDbType.VarChar, 7, ExamMonth);

            // Sent as 0 and read back as the header serial that links every duplicate check and
            // subject row in this call.
            AddParameter("@SlNo", SqlDbType.Int, 0, 0);
            AddParameter("@RegDate", SqlDbType.VarChar, 10, RegDate);
            AddParameter("@ReceiptSerialNo", SqlDbType.SmallInt, 0, null);
            AddParameter("@SlNo1", SqlDbType.Int, 0, null);

            
            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@ReceiptSerialNo"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@SlNo1"].Direction = ParameterDirection.Output;

            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspSaveBulkRegistration";

            int SlNo = 0;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    int SlNo1;
                    int ReceiptSerialNo;

                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    // The adapter runs the procedure inside the transaction. The procedure must
                    // return at least two result sets, or reading Tables[1] throws and the work
                    // rolls back.
                    SqlDataAdapter adap = new SqlDataAdapter(CmdCAP);
                    DataTable dtRegulation = new DataTable();
                    DataTable tblElectives = new DataTable();

                    DataSet DS = new DataSet();
                    adap.Fill(DS);
                    if (DS != null)
                    {
                        dtRegulation = DS.Tables[0];
                        tblElectives = DS.Tables[1];
                    }


                    if (CmdCAP.Parameters["@SlNo"].Value != null)
                    {
                        SlNo = Convert.ToInt32(CmdCAP.Parameters["@SlNo"].Value);
                    }

                    // Both counters default to 0 when the procedure returns null.
                    ReceiptSerialNo = 0;

                    if (CmdCAP.Parameters["@ReceiptSerialNo"].Value != DBNull.Value)
                    {
                        ReceiptSerialNo = Convert.ToInt16(CmdCAP.Parameters["@ReceiptSerialNo"].Value);
                    }

                    SlNo1 = 0;
                    if (CmdCAP.Parameters["@SlNo1"].Value != DBNull.Value)
                    {
                        SlNo1 = Convert.ToInt32(CmdCAP.Parameters["@SlNo1"].Value);
                    }

                    // Fee rows for tblStudentExamFee. No mappings are set, so this column order
                    // must match the destination table.
                    DataTable tblEr = new DataTable();
                    tblEr.Columns.Add("SlNo", System.Type.GetType("System.Int32"));
                    tblEr.Columns.Add("RollNo", System.Type.GetType("System.String"));
                    tblEr.Columns.Add("RefSerialNo", System.Type.GetType("System.Int32"));
                    tblEr.Columns.Add("Amount", System.Type.GetType("System.Double"));
                    tblEr.Columns.Add("FineAmount", System.Type.GetType("System.Double"));
                    tblEr.Columns.Add("DayReceiptNo", System.Type.GetType("System.Int16"));
                    tblEr.Columns.Add("DOR", System.Type.GetType("System.String"));
                    tblEr.Columns.Add("PostedBy", typeof(System.Int16));

                    // Keeps the caller's date with slashes turned into spaces for receipt text, so
                    // dd/MM/yyyy becomes "dd MM yyyy". RegDate itself is then converted for the
                    // DOR column.
                    string strOrgRegDate = RegDate.Replace('/', ' ');
                    RegDate =  General.DateConversion(RegDate);

                    // Subject rows for tblExamRegistrationsDetails, in that table's column order.
                    DataTable tblEs = new DataTable();
                    tblEs.Columns.Add("SlNo", System.Type.GetType("System.Int32"));
                    tblEs.Columns.Add("RollNo", System.Type.GetType("System.String"));
                    tblEs.Columns.Add("SubjectID", System.Type.GetType("System.Int16"));
                    tblEs.Columns.Add("Regulation", System.Type.GetType("System.String"));
                    tblEs.Columns.Add("examtype", typeof(System.Char));

                    // Removes the procedure's parameters so the same command, still in the
                    // transaction, can run the plain-text duplicate check.
                    CmdCAP.Parameters.Clear();
                    CmdCAP.CommandType = CommandType.Text;
                    
                    for (int i = 0; i < ArrRollNo.Length; i++)
                    {
                        // Counts detail rows already stored under this header for the roll number.
                        // Only a count of zero lets the student be added.
                        CmdCAP.CommandText = "select count(rollno) from tblexamregistrationsdetails where slno=@SlNo and rollno=@RollNo";
                        CmdCAP.Parameters.Clear();
                        CmdCAP.Parameters.AddWithValue("@SlNo", SlNo);
                        // A null roll number is queried as an empty string.
                        CmdCAP.Parameters.AddWithValue("@RollNo", (object)ArrRollNo[i] ?? string.Empty);

                        object countObj = CmdCAP.ExecuteScalar();
                        // A null or DBNull count is treated like an existing registration, and the
                        // student gets "~".
                        if (countObj != null && countObj != DBNull.Value &&  Convert.ToInt16(countObj) == 0)
                        {
                            DataRow drEr = tblEr.NewRow();
                            // Fee rows take consecutive serials from SlNo1. For example, if SlNo1
                            // starts at 500 and there are three new students, their rows get 500,
                            // 501 and 502.
                            drEr["SlNo"] = SlNo1;
                            drEr["RollNo"] = ArrRollNo[i];
                            drEr["RefSerialNo"] = SlNo;

                            drEr["Amount"] = Amount;
                            drEr["FineAmount"] = FineAmount;

                            // "0" asks for a generated receipt. For example, with ReceiptSerialNo
                            // 12, the first two such students get "dd MM yyyy/12" and "dd MM
                            // yyyy/13". Any other value is stored as DayReceiptNo and must convert
                            // to Int16, or the call rolls back.
                            if (ArrReceiptNo[i] == "0")
                            {
                                drEr["DayReceiptNo"] = ReceiptSerialNo;
                                ArrReturnReceiptNo[i] = strOrgRegDate + "/" + ReceiptSerialNo.ToString();
                                ReceiptSerialNo++;
                            }
                            else
                            {
                                drEr["DayReceiptNo"] = ArrReceiptNo[i];
                                ArrReturnReceiptNo[i] = ArrReceiptNo[i];
                            }
                            

                            drEr["DOR"] = RegDate;
                            drEr["PostedBy"] = UserId;
                            tblEr.Rows.Add(drEr);
                            SlNo1++;

                            // Each regulation subject becomes a detail row for this student. A
                            // subject of type "Z" is added only when tblElectives has a row for
                            // this roll number whose ElectiveId equals the subject's id.
                            foreach (DataRow dr in dtRegulation.Rows)
                            {
                                if (dr["electiveid"] != DBNull.Value)
                                {
                                    short electiveid = Convert.ToInt16(dr["electiveid"]);
                                }

                                bool InsertChecking = true;
                                if (dr["subjecttype"].ToString() == "Z")
                                {
                                    // Doubling single quotes keeps the filter expression valid for
                                    // roll numbers that contain an apostrophe.
                                    DataRow[] drElective = tblElectives.Select("RollNo='" + (ArrRollNo[i] ?? string.Empty).Replace("'", "''") + "' And ElectiveId=" + dr["subjectid"]);
                                    if (drElective.Length == 0)
                                    {
                                        InsertChecking = false;
                                    }
                                }

                                if (InsertChecking)
                                {
                                    DataRow drEs = tblEs.NewRow();

                                    drEs["SlNo"] = SlNo;
                                    drEs["RollNo"] = ArrRollNo[i];
                                    drEs["SubjectId"] = dr["SubjectId"];
                                    drEs["Regulation"] = dr["Regulation"];
                                    // Every row added by bulk registration is marked with exam
                                    // type "R".
                                    drEs["examtype"] = "R";

                                    tblEs.Rows.Add(drEs);

                                    
                                }
                            }
                        }
                        else
                        {
                            // "~" marks a roll number that was skipped as already registered.
                            ArrReturnReceiptNo[i] = "~";
                        }
                    }

                    // Both tables are written only after the loop, so all roll numbers commit
                    // together. Empty tables are still written when every student was skipped.
                    SqlBulkCopy objbulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objbulk.BatchSize = 60;
                    objbulk.BulkCopyTimeout = 10;

                    objbulk.DestinationTableName = "tblStudentExamFee";
                    objbulk.WriteToServer(tblEr);

                    // Mapping stays by position for the second destination table.
                    objbulk.ColumnMappings.Clear();
                    objbulk.DestinationTableName = "tblExamRegistrationsDetails";
                    objbulk.WriteToServer(tblEs);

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
                finally
                {

                }
            }

            return ErrorMessage;
        }

        /// <summary>
        /// Passes the roll number, semester and subject to uspCheckAndInsertBetterment and returns
        /// the helper's ErrorMessage.
        /// </summary>
        public string InsertBetterment(string RollNo, int SemesterId, string SubjectCode, int SubjectId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SubjectCode", SqlDbType.VarChar, 10, SubjectCode);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspCheckAndInsertBetterment");

            return ErrorMessage;
        }

        public DataTable GetExamFee(int CourseId, char ExamType, int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);

            // SetToDataTable runs the command and the result is read from the shared dt field.
            CmdCAP.CommandText = "uspGetExamFee";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// One procedure serves insert and update. A SerialNo of zero or less sends mode 'S', and a
        /// positive SerialNo sends 'U' to change that row. For example, SerialNo 0 creates a fee
        /// row and SerialNo 7 updates row 7.
        /// </summary>
        public string InsertUpdateExamFee(int SerialNo, int CourseId, int BranchId, int SemesterId, char ExamType,
            double TotalAmount, int FromNo, int ToNo)
        {
            CmdCAP = new SqlCommand();

            char Mode = 'S';
            if (SerialNo > 0)
            {
                Mode = 'U';
            }

            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@Mode", SqlDbType.Char, 1,Mode);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@ExamType",SqlDbType.Char,1,ExamType);
            AddParameter("@TotalAmount",SqlDbType.Real,0,TotalAmount);
            // The range bounds are sent only for exam type 'S'; for other types the procedure gets
            // no @FromNo or @ToNo.
            if (ExamType == 'S')
            {
                AddParameter("@FromNo", SqlDbType.TinyInt, 0, FromNo);
                AddParameter("@ToNo", SqlDbType.TinyInt, 0, ToNo);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspSetExamFee");
            return ErrorMessage;
 
        }

        /// <summary>
        /// Uses the same procedure as InsertUpdateExamFee with mode 'D' and only the serial number.
        /// </summary>
        public string DeleteExamFee(int SerialNo) 
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');

            SqlCommandExecution(CommandType.StoredProcedure, "uspSetExamFee");
            return ErrorMessage;
        }

        public DataSet GetExamScheduleByRollNo(string RollNo, int ExamId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            // Returns the filled DsCAP for the roll number and exam.
            FillDataSet("uspGetExamScheduleByRollNo");

            return DsCAP;
 
        }

        public DataSet GetExamFeeDueList(int CourseId, int BranchId, int SemesterId, char ExamType, out string ErrMsg)
        {
            ErrMsg = "";
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);

            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }

            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            AddParameter("@ExamType", SqlDbType.Char, 1, ExamType);

            FillDataSet("uspGetExamFeeDues");

            ErrMsg = ErrorMessage;

            return DsCAP;
        }

        /// <summary>
        /// Takes no parameters; the procedure supplies all the import data in DsCAP.
        /// </summary>
        public DataSet GetDataForExamRegistrations()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspgetdatatoimportexamregistrations");
            return DsCAP;
        }

        /// <summary>
        /// Imports registrations in one transaction. Each row of DtStudentAndSemester (studentid,
        /// courseid, semesterid, branchid, rollno, amount) gets a header from
        /// uspInsertExamRegistration. Its matching rows from DtSubjectDetails (same studentid and
        /// semesterid, with subjectid, regulation and examtype) are then bulk-copied under the
        /// returned SlNo. Any failure rolls back every student.
        /// </summary>
        public string ImportExamRegistrations(DataTable DtStudentAndSemester, DataTable DtSubjectDetails, int UserId)
        {
            ErrorMessage = string.Empty;

            // Reused buffer in tblExamRegistrationsDetails column order, refilled for each
            // student.
            DataTable dtExamReg = new DataTable();
            dtExamReg.Columns.Add("SlNo",typeof(int));
            dtExamReg.Columns.Add("RollNo", typeof(string));
            dtExamReg.Columns.Add("SubjectID", typeof(Int16));
            dtExamReg.Columns.Add("Regulation", typeof(string));
            dtExamReg.Columns.Add("examtype", typeof(char));


            CmdCAP = new SqlCommand();
            AddParameter("@SlNo", SqlDbType.SmallInt, 0, null);
            AddParameter("@StudentId", SqlDbType.Int, 0, 0);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, 0);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, 0);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, 0);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, string.Empty);
            AddParameter("@Amount", SqlDbType.SmallInt, 0, 0);

            AddParameter("@ReceiptNo", SqlDbType.Int, 0, 0);
            // The registration date is today's date from General.ConvertUTCTimeToIndianTime,
            // formatted as dd-MMM-yyyy for the 11-character parameter.
            AddParameter("@DOR", SqlDbType.VarChar, 11, General.ConvertUTCTimeToIndianTime().ToString("dd-MMM-yyyy"));
            AddParameter("@UserId", SqlDbType.SmallInt, 0, UserId);



            CmdCAP.Parameters["@SlNo"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@ReceiptNo"].Direction = ParameterDirection.InputOutput;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = "uspInsertExamRegistration";
                    CmdCAP.CommandType = CommandType.StoredProcedure;

                    SqlBulkCopy objbulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objbulk.BatchSize = 50;
                    objbulk.BulkCopyTimeout = 30;

                    foreach (DataRow stuRows in DtStudentAndSemester.Rows)
                    {   
                        CmdCAP.Parameters["@slno"].Value = 0;
                        CmdCAP.Parameters["@studentid"].Value = stuRows["studentid"];
                        CmdCAP.Parameters["@courseid"].Value = stuRows["courseid"];
                        CmdCAP.Parameters["@semesterid"].Value = stuRows["semesterid"];
                        CmdCAP.Parameters["@branchid"].Value = stuRows["branchid"];
                        CmdCAP.Parameters["@rollno"].Value = stuRows["rollno"];
                        // ReceiptNo goes back to 0 for every student, so each student gets a
                        // separate receipt rather than sharing one as in InsertExamRegistration.
                        CmdCAP.Parameters["@receiptno"].Value = 0;
                        CmdCAP.Parameters["@amount"].Value = stuRows["amount"];
                    
                        CmdCAP.ExecuteNonQuery();

                        // When the procedure returns no serial, this student's subject rows are
                        // not copied.
                        if (CmdCAP.Parameters["@slno"].Value != DBNull.Value)
                        {
                            int SlNo = Convert.ToInt32(CmdCAP.Parameters["@SlNo"].Value);
                            // Clearing first makes each bulk copy send only the current student's
                            // rows.
                            dtExamReg.Rows.Clear();

                            // The filter is built from the row's values, so the ids must format as
                            // plain numbers for the expression to parse.
                            DataRow[] dr = DtSubjectDetails.Select("studentid=" + stuRows["studentid"].ToString() +
                                " and semesterid=" + stuRows["semesterid"].ToString());

                            foreach (DataRow dt in dr)
                            {
                                DataRow drNew = dtExamReg.NewRow();
                                drNew["SlNo"] = SlNo;
                                drNew["RollNo"] = stuRows["rollno"];
                                drNew["SubjectID"] = dt["subjectid"];
                                drNew["Regulation"] = dt["regulation"];
                                drNew["examtype"] = dt["examtype"];
                                dtExamReg.Rows.Add(drNew);
                            }

                            objbulk.DestinationTableName = "tblExamRegistrationsDetails";
                            objbulk.WriteToServer(dtExamReg);
                        }
                    }

                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
                finally
                {
                }
            }

            return ErrorMessage;
            



        }

        /// <summary>
        /// Reads students for marks import with exam type fixed to 'E'. The procedure's outputs
        /// fill the max-mark and table-name out arguments, which stay 0 or empty when they come
        /// back null.
        /// </summary>
        public DataSet GetStudentsToImportMarks(int CourseId, int BranchId, int CurrentSemesterId, 
            int MarksSemester, out int TheoryMaxMarks, out int LabMaxMarks, out string TableName) 
        {
            TheoryMaxMarks = 0;
            LabMaxMarks = 0;
            TableName = "";

            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, CurrentSemesterId);
            // The current semester and the semester whose marks are wanted go as two separate
            // parameters.
            AddParameter("@SemesterId1", SqlDbType.TinyInt, 0, MarksSemester);
            AddParameter("@ExamType", SqlDbType.Char, 1, 'E');

            AddParameter("@TheoryMaxMarks", SqlDbType.SmallInt, 0, null);
            AddParameter("@LabMaxMarks", SqlDbType.SmallInt, 0,null);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);

            CmdCAP.Parameters["@TheoryMaxMarks"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@LabMaxMarks"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;

            FillDataSet("uspGetStudentsToPreviousMarks");

            if (CmdCAP.Parameters["@TheoryMaxMarks"].Value != DBNull.Value)
            {
                TheoryMaxMarks = Convert.ToInt16(CmdCAP.Parameters["@TheoryMaxMarks"].Value);
            }

            if (CmdCAP.Parameters["@LabMaxMarks"].Value != DBNull.Value)
            {
                LabMaxMarks = Convert.ToInt16(CmdCAP.Parameters["@LabMaxMarks"].Value);
            }

            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }



            return DsCAP;
        }

        /// <summary>
        /// Lists students for one class section and returns, through out arguments, the fee amount
        /// and exam month-year the procedure works out for RegDate. errorMessage copies the
        /// helper's ErrorMessage after the fill.
        /// </summary>
        public DataSet ShowStudentsForExamRegistration(int CourseId, int BranchId, int SemesterId, int Section, 
            out double Amount, out string ExamMonthYear, out string errorMessage, string RegDate)
        {
            Amount = 0;
            ExamMonthYear = "";
            errorMessage="";

            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@Amount", SqlDbType.Real, 0, null);
            // Fixed-length Char(7), so a shorter value comes back padded with spaces.
            AddParameter("@ExamMonthYear", SqlDbType.Char, 7, null);
            AddParameter("@RegDate", SqlDbType.VarChar, 11, RegDate);

            CmdCAP.Parameters["@Amount"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@ExamMonthYear"].Direction = ParameterDirection.Output;


            FillDataSet("uspShowStudentsForExamRegistration");


            if (CmdCAP.Parameters["@Amount"].Value != DBNull.Value)
            {
                Amount = Convert.ToDouble(CmdCAP.Parameters["@Amount"].Value);
            }

            if (CmdCAP.Parameters["@ExamMonthYear"].Value != DBNull.Value)
            {
                ExamMonthYear = CmdCAP.Parameters["@ExamMonthYear"].Value.ToString();
            }

            errorMessage = ErrorMessage;
            return DsCAP;
        }

        /// <summary>
        /// Returns the subjects a roll number can register for on the given date. IncludeRegular is
        /// passed through as a bit flag, and the fine comes back as a SmallInt output converted to
        /// double.
        /// </summary>
        public DataSet GetSubjectsForExamRegistration(string RollNo, string DOR,bool IncludeRegular,out double FineAmount)
        {
            FineAmount = 0;

            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@RegDate", SqlDbType.VarChar, 11, DOR);
            AddParameter("@FineAmount", SqlDbType.SmallInt, 0, 0);
            AddParameter("@IncludeRegular", SqlDbType.Bit, 0, IncludeRegular);

            CmdCAP.Parameters["@FineAmount"].Direction = ParameterDirection.Output;

            FillDataSet("uspGetSubjectsForExamReg");


            if (CmdCAP.Parameters["@FineAmount"].Value != DBNull.Value)
            {
                FineAmount = Convert.ToDouble(CmdCAP.Parameters["@FineAmount"].Value);
            }


            return DsCAP;
        }


        /// <summary>
        /// Saves one room's seating rows. With MaxSerialNo 0, uspSaveSeatingPlan creates a header
        /// and its new SerialNo is stamped on every row. With any other value, no procedure runs
        /// and that value is stamped instead, so the rows are added to the existing plan. Rows go
        /// to tblSeatingPlanDetails in the same transaction, and SerialNo reports the serial used.
        /// </summary>
        public string SaveSeatingPlan(string RoomNo, string DOE, DataTable dtSeatingPlan,out int SerialNo,
            int MaxSerialNo, string Regulation) 
        {
            SerialNo = 0;
            ErrorMessage = "";

            CmdCAP = new SqlCommand();

            // Parameters and procedure text are set only when a new header is needed; otherwise
            // the command is used only for its connection and transaction.
            if (MaxSerialNo == 0)
            {
                AddParameter("@SerialNo", SqlDbType.Int, 0, null);
                AddParameter("@RoomNo", SqlDbType.VarChar, 10, RoomNo);
                AddParameter("@DOE", SqlDbType.VarChar, 20, DOE);
                AddParameter("@Regulation", SqlDbType.VarChar, 15, Regulation);
                CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.Output;



                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "uspSaveSeatingPlan";
            }


            using (ConCAP = new SqlConnection(ConStrng))
            {
                try 
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    int SlNo=MaxSerialNo;

                    if (MaxSerialNo == 0)
                    {
                        CmdCAP.ExecuteNonQuery();
                        if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                        {
                            SlNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                        }
                    }


                    // If the header call returns no serial, SlNo stays 0, the rows keep their
                    // existing SerialNo values, and SerialNo stays 0.
                    if (SlNo > 0)
                    {
                        SerialNo = SlNo;
                        foreach (DataRow dr in dtSeatingPlan.Rows)
                        {
                            dr["SerialNo"] = SlNo;
                        }
                        dtSeatingPlan.AcceptChanges();
                    }

                    // CheckConstraints makes the server enforce check constraints during the copy;
                    // a violation throws and the header insert rolls back too.
                    SqlBulkCopy objbulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    objbulk.BatchSize = 30;


                    objbulk.DestinationTableName = "tblSeatingPlanDetails";
                    objbulk.WriteToServer(dtSeatingPlan);

                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    if (tranCAP != null && tranCAP.Connection != null) tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
                finally
                {
                }
            }

            return ErrorMessage;
        }


        /// <summary>
        /// Runs the caller's text as a command through SqlCommandExecution and returns its
        /// ErrorMessage.
        /// </summary>
        public string SaveSeatingPlanDetails(string QueryString)
        {
            CmdCAP = new SqlCommand();

            SqlCommandExecution(CommandType.Text, QueryString);
            return ErrorMessage;
        }
    }
}
