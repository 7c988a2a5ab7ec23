/*
 * Manages feedback questions, and records and reads student feedback on subjects and faculty.
 * Question writes go through one procedure whose @Mode parameter selects insert, update or delete,
 * and reads reuse uspGetQuestions with different filters. The two InsertStudentFeedback overloads
 * open their own connection and transaction and get a serial number from uspCheckStudentFeedBack
 * through an output parameter. They stamp that number onto the caller's DataTables and bulk copy
 * them before committing. Reads and single writes share the CmdCAP, dt, DsCAP and ErrorMessage
 * fields with the rest of the class, and each begins by replacing CmdCAP with a new command.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        public string InsertUpdateFeedbackQuestion(int QuestionId, string Question, int CategoryId, bool ActiveStatus)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@QuestionId", SqlDbType.TinyInt, 0, QuestionId);
            AddParameter("@Question", SqlDbType.VarChar, 150, Question);
            AddParameter("@CategoryId", SqlDbType.TinyInt, 0, CategoryId);
            AddParameter("@activestatus", SqlDbType.Bit, 0, ActiveStatus);
            // QuestionId 0 means insert and a positive id means update; a negative id adds no
            // @Mode at all.
            if (QuestionId == 0)
                AddParameter("@Mode", SqlDbType.Char, 1, 'I');
            else if (QuestionId > 0)
                AddParameter("@Mode", SqlDbType.Char, 1, 'U');

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateQuestion");

            return ErrorMessage;
        }

        public string DeleteFeedbackQuestion(int QuestionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@QuestionId", SqlDbType.TinyInt, 0, QuestionId);
            // Deletion shares uspInsertUpdateQuestion, selected by mode D with only the id.
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateQuestion");
            return ErrorMessage;
        }


        /// <summary>
        /// These overloads differ only in which filter parameter, if any, reaches uspGetQuestions.
        /// </summary>
        public DataTable GetFeedbackQuestions()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetQuestions";
            SetToDataTable();
            return dt;
        }
        public DataTable GetFeedbackQuestions(bool ActiveStatus)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@activestatus", SqlDbType.Bit, 0, ActiveStatus);
            CmdCAP.CommandText = "uspGetQuestions";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFeedbackQuestions(int CategoryId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CategoryId", SqlDbType.TinyInt, 0, CategoryId);
            CmdCAP.CommandText = "uspGetQuestions";
            SetToDataTable();
            return dt;
        }
        

        public DataTable GetGradeList()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetGradeList";
            SetToDataTable();
            return dt;

        }

        /// <summary>
        /// Copies ErrorMessage into ErrMsg after the read so the caller sees both the table and any
        /// error.
        /// </summary>
        public DataTable GetSubjectsAndFacultiesByRollNo(string RollNo, int ExamId, out string ErrMsg)
        {
            ErrMsg = string.Empty;
            
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            CmdCAP.CommandText = "uspGetSubjectsAndFacultiesByRollNo";
            SetToDataTable();
            ErrMsg = ErrorMessage;
            return dt;

        }

        public DataTable GetSubjectsAndFacultiesByRollNo(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspGetSubjectsAndFacultiesByRollNo";
            SetToDataTable();
            return dt;

        }

        

        /// <summary>
        /// Records one student's answers for one subject and employee. The procedure returns a
        /// serial number, every row in dtFeedback gets that same number, and the rows are bulk
        /// copied into tblStudentFeedback in a single transaction.
        /// </summary>
        public string InsertStudentFeedback(string RollNo, int EmployeeId, int SubjectId, DataTable dtFeedback)
        {
            ErrorMessage = "";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                                        
                    AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);

                    AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);

                    AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
                    // @SerialNo is an output parameter filled by uspCheckStudentFeedBack; when it
                    // comes back as DBNull, the rows keep serial number 0.
                    AddParameter("@SerialNo", SqlDbType.Int, 0, null);

                    CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.Output;
                   
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspCheckStudentFeedBack";
                    CmdCAP.ExecuteNonQuery();
                    int Sno = 0;
                    if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                    {
                        Sno = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                    }

                    foreach (DataRow drFeedback in dtFeedback.Rows)
                    {
                        drFeedback["SerialNo"] = Sno;
                    }
                    // AcceptChanges keeps the stamped serial numbers in the caller's table even if
                    // the copy fails and rolls back.
                    dtFeedback.AcceptChanges();
                    SqlBulkCopy objBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // Rows go in batches of 20, and the copy times out after 10 seconds.
                    objBulk.BatchSize = 20;
                    objBulk.BulkCopyTimeout = 10;
                    objBulk.DestinationTableName = "tblStudentFeedback";


                    objBulk.WriteToServer(dtFeedback);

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
        /// Saves several feedback forms at once. The caller links each master row to its detail
        /// rows through negative placeholder serial numbers -1, -2 and so on, which this method
        /// swaps for real ones before bulk copying all three tables in one transaction.
        /// </summary>
        public string InsertStudentFeedback(DataTable DtFeedbackMaster, DataTable DtFeedbackDetails, DataTable DtActivity)
        {
            ErrorMessage = "";

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;


                    // Here @SerialNo is the only parameter, and its returned value is cast
                    // straight to int, so a non-null result must be an Int32.
                    AddParameter("@SerialNo", SqlDbType.Int, 0, 0);

                    CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.Output;

                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspCheckStudentFeedBack";
                    CmdCAP.ExecuteNonQuery();
                    int Sno = 0;
                    if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                    {
                        Sno = (int)CmdCAP.Parameters["@SerialNo"].Value;
                    }


                    // TempSNo walks the placeholders while Sno walks the real numbers; with Sno
                    // 100 and two master rows, rows tagged -1 become 100 and rows tagged -2 become
                    // 101, in both master and detail tables.
                    int TempSNo = -1;

                    // The loop runs once per master row, and each pass handles the placeholder in
                    // TempSNo, so placeholders must run consecutively from -1.
                    foreach (DataRow drFBMasterRow in DtFeedbackMaster.Rows)
                    {
                        DataRow[] drarFbMaster = DtFeedbackMaster.Select("SerialNo=" + TempSNo);
                        DataRow[] drarFbDetail = DtFeedbackDetails.Select("SerialNo=" + TempSNo);

                        foreach (DataRow drFBMaster in drarFbMaster)
                        {
                            drFBMaster["SerialNo"] = Sno;
                        }


                        foreach (DataRow drFBDetails in drarFbDetail)
                        {
                            drFBDetails["SerialNo"] = Sno;                           
                        }

                        TempSNo = TempSNo - 1;
                        Sno = Sno + 1;
                    } 

                   DtFeedbackMaster.AcceptChanges();
                   DtFeedbackDetails.AcceptChanges();
                 
                    SqlBulkCopy objBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objBulk.BatchSize = 20;
                    objBulk.BulkCopyTimeout = 10;
                    objBulk.DestinationTableName = "tblStudentFeedbackMaster";
                    objBulk.WriteToServer(DtFeedbackMaster);

                    // Column mappings are cleared before each new destination so the one
                    // SqlBulkCopy can be reused.
                    objBulk.ColumnMappings.Clear();
                    objBulk.DestinationTableName = "tblStudentFeedback";
                    objBulk.WriteToServer(DtFeedbackDetails);


                    objBulk.ColumnMappings.Clear();
                    objBulk.DestinationTableName = "tblActivityFeedback";
                    // DtActivity is copied as given; its rows are not renumbered.
                    objBulk.WriteToServer(DtActivity);

                    tranCAP.Commit();
                   
                }
                catch (Exception ex)
                {
                    // Connection becomes null after commit or rollback, so this check avoids
                    // rolling back a finished transaction.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }

            return ErrorMessage;
        }


        public DataSet GetStudentFeedback(int EmployeeId, int SubjectId, int TermId, int SectionId)
        {
            CmdCAP = new SqlCommand();
           
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);

            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);

            // @TermId is omitted for 0 or less, and @noofposted is always sent as 0.
            if (TermId > 0)
                AddParameter("@TermId", SqlDbType.TinyInt, 0, TermId);
            
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);

            AddParameter("@noofposted", SqlDbType.SmallInt, 0, 0);

            FillDataSet("uspGetStudentFeedback");

            return DsCAP;
        }
    }
}
