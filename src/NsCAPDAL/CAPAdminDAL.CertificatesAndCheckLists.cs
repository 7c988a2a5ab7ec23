/*
 * Reads and writes certificate definitions and the per-student and per-employee certificate
 * checklists in SQL Server. Simple reads and single writes each start a new SqlCommand in the
 * shared CmdCAP field and attach parameters through AddParameter. They then hand off to
 * SetToDataTable, FillDataSet or SqlCommandExecution and return the shared dt, DsCAP or
 * ErrorMessage. The two Save methods instead open their own connection and transaction, delete the
 * existing checklist rows and bulk copy the caller's DataTables, so the delete and the copy commit
 * or roll back together. An empty ErrorMessage is returned on success and the exception text on
 * failure.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        public DataTable GetCertificateTypes()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "select shortname,fullname from tblcertificatetypes order by shortname";
            // Passes CommandType.Text because CommandText holds an inline query rather than a
            // procedure name.
            SetToDataTable(CommandType.Text);
            return dt;
        }

        public string InsertUpdateCertificate(int CId, string CName, char CType)
        {
            CmdCAP = new SqlCommand();
            // @CId is sent only for a positive id, so 0 or a negative id reaches
            // uspInsertUpdateCertificates with just the name and type; as a TinyInt the id must
            // fit 0 to 255.
            if (CId > 0)
                AddParameter("@CId", SqlDbType.TinyInt, 0, CId);
            AddParameter("@CName", SqlDbType.VarChar, 50, CName);
            AddParameter("@CType", SqlDbType.Char, 1, CType);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateCertificates");

            return ErrorMessage;
        }

        public DataTable GetCertificates()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetCertificates";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Same procedure as the parameterless overload, narrowed by certificate type and the
        /// IncludeAll flag.
        /// </summary>
        public DataTable GetCertificates(char CType, bool IncludeAll)
        {

            CmdCAP = new SqlCommand();
            AddParameter("@CType", SqlDbType.Char, 1, CType);
            AddParameter("@IncludeAll", SqlDbType.Bit, 0, IncludeAll);
            CmdCAP.CommandText = "uspGetCertificates";
            SetToDataTable();
            return dt;
        }

        public string DeleteCertificate(int CId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CId", SqlDbType.TinyInt, 0, CId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteCertificate");
            return ErrorMessage;
        }

        /**********************************/
        // STUDENT CHECK LIST //

        public DataSet ShowStudentCheckList(string RollNo, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            // FillDataSet fills the shared DsCAP, and ErrorMessage is copied into ErrMsg afterward
            // so callers get both.
            FillDataSet("uspGetStudentCheckList");
            ErrMsg = ErrorMessage; // can add in Com level Also
            return DsCAP;

        }

        /// <summary>
        /// Replaces the checklist of every listed student in one transaction. It deletes their
        /// tblCheckList rows, bulk inserts dtList, then appends DtOriginals rows to
        /// tblchecklistoriginalstransactions with fresh serial numbers, and any exception rolls all
        /// of it back.
        /// </summary>
        public string SaveStudentCheckList(string StudentIds, string CertificateIds, DataTable dtList, DataTable DtOriginals)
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
                    CmdCAP.CommandType = CommandType.Text;

                    // Keeps only the comma-separated tokens that parse as int, each followed by a
                    // comma; for "12, x,7" this yields "12,7,", and the 0 appended below closes
                    // the list as In(12,7,0).
                    string SafeStudentIds = "";
                    if (StudentIds != null)
                    {
                        foreach (string Id in StudentIds.Split(','))
                        {
                            int StudentId;
                            if (int.TryParse(Id.Trim(), out StudentId))
                                SafeStudentIds = SafeStudentIds + StudentId + ",";
                        }
                    }

                    // With null or no valid ids the list is just In(0), so the delete still runs
                    // and only rows with StudentId 0 can match.
                    CmdCAP.CommandText = "Delete From tblCheckList Where StudentId In(" + SafeStudentIds + "0)";
                    CmdCAP.ExecuteNonQuery();

                    SqlBulkCopy objBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // The delete has already run, so an empty dtList leaves the listed students
                    // with no checklist rows.
                    if (dtList.Rows.Count > 0)
                    {
                        objBulk.DestinationTableName = "tblCheckList";

                        objBulk.WriteToServer(dtList);
                    }

                    if (DtOriginals.Rows.Count > 0)
                    {
                        int Sno = 0;
                        // The next serial number is one past the current maximum, or 1 on an empty
                        // table; with a maximum of 41 and three rows, the rows get 42, 43 and 44.
                        CmdCAP.CommandText = "select isnull(max(serialno)+1,1) from tblchecklistoriginalstransactions";
                        object Temp = CmdCAP.ExecuteScalar();

                        if (Temp != null && Temp != DBNull.Value)
                            Sno = Convert.ToInt32(Temp);

                        foreach (DataRow drOrigianls in DtOriginals.Rows)
                        {
                            drOrigianls["serialno"] = Sno;
                            Sno = Sno + 1;
                        }

                        // AcceptChanges marks the caller's table unchanged; the new serial numbers
                        // stay in DtOriginals even if the transaction later rolls back.
                        DtOriginals.AcceptChanges();
                        // The same SqlBulkCopy is reused for a second destination, so its column
                        // mappings are cleared before switching tables.
                        objBulk.ColumnMappings.Clear();
                        objBulk.DestinationTableName = "tblchecklistoriginalstransactions";
                        objBulk.WriteToServer(DtOriginals);
                    }

                    tranCAP.Commit();

                }
                catch (Exception ex)
                {
                    // Connection is null once the transaction has completed, so this skips rolling
                    // back one that was already committed or rolled back.
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }

            return ErrorMessage;
        }

        public DataSet ShowStudentsCheckList(int BranchId, int SemesterId, int Batch)
        {
            CmdCAP = new SqlCommand();

            // BranchId is sent only when positive, while SemesterId is sent for 0 too and dropped
            // only when negative.
            if (BranchId > 0)
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            if (SemesterId >= 0)
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);

            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);

            FillDataSet("uspGetStudentsCheckListReport");

            return DsCAP;
        }
        public DataTable ShowStudentCheckList_Originals(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspGetStudentsCheckListReport";
            SetToDataTable();
            return dt;
        }
        //  EMPLOYEE CHECK LIST


        public DataSet ShowEmployeeCheckList(int EmployeeId, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataSet("uspGetEmployeeCheckList");
            ErrMsg = ErrorMessage; // can add in Com level Also
            return DsCAP;
        }

        public DataSet ShowEmployeeCheckList(string EmployeeCode, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@employeecode", SqlDbType.VarChar, 20, EmployeeCode);
            FillDataSet("uspGetEmployeeCheckList");
            ErrMsg = ErrorMessage; // can add in Com level Also
            return DsCAP;
        }

        /// <summary>
        /// Replaces one employee's checklist in a transaction and, when scanned files are supplied,
        /// saves them through SaveMultipleFiles before deciding whether to commit.
        /// </summary>
        public string SaveEmployeeCheckList(int EmployeeId, DataTable dtList, String[] ArrSourceFiles, String[] ArrDestFiles)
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
                    CmdCAP.CommandType = CommandType.Text;

                    CmdCAP.CommandText = "Delete From tblEmpCheckList Where EmployeeId=" + EmployeeId;
                    CmdCAP.ExecuteNonQuery();


                    SqlBulkCopy objBulk = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objBulk.DestinationTableName = "tblEmpCheckList";
                    // Unlike the student save, dtList is written even when it is empty.
                    objBulk.WriteToServer(dtList);


                    if (ArrSourceFiles != null)
                    {
                        // Every file goes to the same folder name, so DirName holds one repeated
                        // entry per source file.
                        string[] DirName = new string[ArrSourceFiles.Length];

                        for (int i = 0; i < DirName.Length; i++)
                        {
                            DirName[i] = "staffscannedfiles";
                        }

                        // The transaction commits only when SaveMultipleFiles returns an empty
                        // string; otherwise it rolls back and that message is returned to the
                        // caller.
                        ErrorMessage = SaveMultipleFiles(DirName, ArrSourceFiles, ArrDestFiles);

                        if (ErrorMessage == "")
                        {
                            tranCAP.Commit();
                        }
                        else
                        {
                            tranCAP.Rollback();
                        }
                    }

                    else
                    {
                        tranCAP.Commit();
                    }

                }
                catch (Exception e)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                        tranCAP.Rollback();
                    ErrorMessage = e.Message;
                }
            }



            return ErrorMessage;
        }
        public string DeleteStaffCertificates(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            // Runs the delete outside any transaction, removing all tblEmpCheckList rows for the
            // employee.
            SqlCommandExecution(CommandType.Text, "delete from tblEmpCheckList where employeeid=" + EmployeeId);
            return ErrorMessage;
        }
        public DataSet ShowEmployeeCheckList(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            // A DepartmentId of 0 or less sends no @DepartmentId.
            if (DepartmentId > 0)
                AddParameter("@DepartmentId", SqlDbType.SmallInt, 0, DepartmentId);

            FillDataSet("uspGetEmployeeCheckListReport");

            return DsCAP;
        }
    }
}
