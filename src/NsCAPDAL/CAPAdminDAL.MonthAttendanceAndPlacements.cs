/*
 * Saves and deletes monthly and cumulative attendance, manages placement companies, their letters,
 * campus selections and placements, and runs admission, fee and attendance reports, all through
 * SQL Server. Every method builds its work on the shared CmdCAP field, so calls on one instance
 * must not overlap. Most methods start a fresh SqlCommand, add parameters through AddParameter,
 * then hand off to SqlCommandExecution, SetToDataTable or FillDataSet, which leave results in
 * ErrorMessage, dt or DsCAP. The save methods instead open their own connection and transaction in
 * ConCAP and tranCAP. They run deletes or a stored procedure first, then bulk-copy DataTables into
 * the target tables and commit. Any exception rolls back and its message is returned.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL:IDisposable
    {
        /// <summary>
        /// Writes one month of held, attended, lab and lateral attendance in a single transaction
        /// and returns "" on success or the exception message. When dtHeld has rows and SerialNo is
        /// 0 it numbers a new record. When SerialNo is non-zero it first deletes that record's rows
        /// and the month's labs for StrLabSubjectIds. The caller must supply a SerialNo column in
        /// dtHeld, dtAttend and dtLabs and a RefNo column in dtLateral.
        /// </summary>
        public string SaveMonthAttendance(DataTable dtHeld, DataTable dtAttend, DataTable dtLabs, string TableName, DataTable dtLateral, int SerialNo, string StrLabSubjectIds,
                                            int SectionId, int BatchId, int LabMonth, int LabYear)
        {
            // Reset so a message left by an earlier call is not returned after a successful save.
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandType = CommandType.Text;

            // Disposing the connection at the end of the using block also ends any transaction
            // that was never committed.
            using (ConCAP = new SqlConnection(ConStrng))
            {
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                CmdCAP.Transaction = tranCAP;
                CmdCAP.Connection = ConCAP;

                // With no held rows, no attendance serial is assigned and nothing is deleted. The
                // lab, attended and lateral tables are still numbered and written below.
                if (dtHeld.Rows.Count > 0)
                {
                    // Zero marks a new record. Any other value is the existing record, which is
                    // rebuilt by deleting its rows and inserting them again.
                    if (SerialNo == 0)
                    {
                        // IsNull covers an empty table. With no rows the first serial is 1. If the
                        // highest SerialNo is 57, the new one is 58.
                        CmdCAP.CommandText = "Select IsNull(Max(SerialNo)+1,1) From " + TableName + "_AttendanceHeld";                            
                        // Convert.ToInt16 throws OverflowException once the next number passes
                        // 32767. This line runs outside the try block, so the exception leaves the
                        // method instead of being turned into ErrorMessage.
                        SerialNo = Convert.ToInt16(CmdCAP.ExecuteScalar());

                        // Every held and attended row gets the same serial, which links them as
                        // one record.
                        foreach (DataRow dr in dtHeld.Rows)
                        {
                            dr["SerialNo"] = SerialNo;
                        }

                        foreach (DataRow dr in dtAttend.Rows)
                        {
                            dr["SerialNo"] = SerialNo;
                        }

                        // Lateral rows refer to the record through RefNo rather than SerialNo.
                        foreach (DataRow dr in dtLateral.Rows)
                        {
                            dr["RefNo"] = SerialNo;
                        }
                    }
                    else
                    {
                        // The deletes run as one batch: the lateral rows of this record's students,
                        // then attended rows, then held rows. This runs before the try block, so an
                        // exception here leaves the method without the catch. The uncommitted
                        // transaction is then rolled back when the using block disposes the connection.
                        CmdCAP.CommandText = "Delete From tblLateralAttendanceHeld Where RefNo=" + SerialNo + " And RollNo In(Select RollNo From " + TableName +
                                                "_AttendanceAttend Where SerialNo=" + SerialNo + ") Delete From " + TableName + "_AttendanceAttend Where SerialNo=" + SerialNo + " Delete From " +
                                                TableName + "_AttendanceHeld WHere SerialNo=" + SerialNo;
                        CmdCAP.ExecuteNonQuery();

                        // ToSafeIdList leaves a trailing comma, so the appended 0 closes the list.
                        // An empty id string still gives valid SQL, "In(0)". For example, "3, 5"
                        // becomes "In(3,5,0)".
                        CmdCAP.CommandText = "Delete From tblLabsHeld Where SubjectId In(" + ToSafeIdList(StrLabSubjectIds) + "0) And Month(DOL)=" + LabMonth + " And Year(DOL)=" +
                                            LabYear + " And SectionId=" + SectionId + " And BatchId=" + BatchId;
                        CmdCAP.ExecuteNonQuery();
                    }
                }

                // Lab rows are numbered from tblLabsHeld's own sequence, independent of the
                // attendance serial. This overwrites SerialNo, but the attendance rows were
                // already stamped above.
                CmdCAP.CommandText = "Select IsNull(Max(SerialNo)+1,1) From tblLabsHeld";                    
                SerialNo = Convert.ToInt16(CmdCAP.ExecuteScalar());

                // Each lab row gets its own consecutive number. If the highest existing value is
                // 40 and there are three lab rows, they receive 41, 42 and 43.
                foreach (DataRow dr in dtLabs.Rows)
                {
                    dr["SerialNo"] = SerialNo;
                    SerialNo++;
                }

                // AcceptChanges makes the stamped serial numbers the rows' current values and
                // removes any rows marked as deleted before the bulk copy reads the tables.
                dtHeld.AcceptChanges();
                dtAttend.AcceptChanges();
                dtLabs.AcceptChanges();

                try
                {
                    // Passing tranCAP enlists the bulk copy in the same transaction as the
                    // deletes, so the commit or rollback covers everything.
                    SqlBulkCopy BlkCpy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // Rows go to the server 60 at a time. The timeout is in seconds for each
                    // WriteToServer call.
                    BlkCpy.BatchSize = 60;
                    BlkCpy.BulkCopyTimeout = 30;

                    // Held and attended columns are mapped by name, so their column order may
                    // differ from the destination table's, but every column name must exist there.
                    if (dtHeld.Rows.Count > 0)
                    {
                        foreach (DataColumn dc in dtHeld.Columns)
                        {
                            BlkCpy.ColumnMappings.Add(dc.ColumnName, dc.ColumnName);
                        }

                        BlkCpy.DestinationTableName = TableName + "_AttendanceHeld";
                        BlkCpy.WriteToServer(dtHeld);
                    }
                    // Mappings persist on the SqlBulkCopy object, so they are cleared before each
                    // new destination table.
                    BlkCpy.ColumnMappings.Clear();

                    foreach (DataColumn dc in dtAttend.Columns)
                    {
                        BlkCpy.ColumnMappings.Add(dc.ColumnName, dc.ColumnName);
                    }

                    BlkCpy.DestinationTableName = TableName + "_AttendanceAttend";
                    BlkCpy.WriteToServer(dtAttend);
                    BlkCpy.ColumnMappings.Clear();

                    // Without mappings SqlBulkCopy matches columns by position. The column order
                    // in dtLabs, and in dtLateral below, must therefore match the destination
                    // tables.
                    BlkCpy.DestinationTableName = "tblLabsHeld";
                    BlkCpy.WriteToServer(dtLabs);
                    BlkCpy.ColumnMappings.Clear();

                    BlkCpy.DestinationTableName = "tblLateralAttendanceHeld";
                    BlkCpy.WriteToServer(dtLateral);

                    // Commit happens only after all four tables are written. A failure in any
                    // write rolls back the deletes as well.
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // This catch only covers the bulk copy and the commit. Failures in the deletes
                    // or numbering above propagate to the caller instead.
                    tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Turns a comma-separated id string into integers, each followed by a comma. The caller
        /// appends the closing value. Null or empty input gives "".
        /// </summary>
        private static string ToSafeIdList(string Ids)
        {
            StringBuilder SbIds = new StringBuilder();
            if (!string.IsNullOrEmpty(Ids))
            {
                foreach (string StrId in Ids.Split(','))
                {
                    int Id;
                    // Pieces that do not parse as int, such as "x" or an empty piece from ",,",
                    // are skipped. " 7 ,x,9" therefore yields "7,9,".
                    if (int.TryParse(StrId.Trim(), out Id))
                    {
                        SbIds.Append(Id).Append(",");
                    }
                }
            }
            return SbIds.ToString();
        }

        /// <summary>
        /// Removes a section's attendance for one month by calling the cumulative save procedure in
        /// delete mode. Setting DayAttendanceAlso passes the request on to the procedure. The
        /// return value is whatever ErrorMessage holds after SqlCommandExecution.
        /// </summary>
        public string DeleteMonthAttendance(int CourseId, int BranchId, int SemesterId, int Section, int Month, int Year, string MonthAndYear,bool DayAttendanceAlso)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, Section);
            AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            AddParameter("@Year", SqlDbType.SmallInt, 0, Year);
            AddParameter("@DayAttendanceAlso", SqlDbType.Bit, 0, DayAttendanceAlso);
            // Always true here. This flag is the only difference from a call made by
            // SaveCumulativeAttendance.
            AddParameter("@IsDeleteAllAttendance", SqlDbType.Bit, 0, true);

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveCumulativeAttendance");
            return ErrorMessage;
        }

        /// <summary>
        /// Stores cumulative attendance for a date range. The stored procedure runs first and hands
        /// back the record's serial number, which is stamped into the three tables. The tables are
        /// then bulk-copied into tblAttendanceHeld, tblAttendanceAttended and
        /// tblLateralAttendanceHeld. Everything runs in one transaction, and the method returns ""
        /// or the exception message.
        /// </summary>
        public string SaveCumulativeAttendance(int CourseId, int BranchId, int SemesterId, int SectionId, int BatchId, int Month, int Year, string FromDate, string ToDate,                                                DataTable DTHeld, DataTable DTAttend,DataTable DtLateralHeld)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@BatchId", SqlDbType.TinyInt, 0, BatchId);
            AddParameter("@Month", SqlDbType.TinyInt, 0, Month);
            AddParameter("@Year", SqlDbType.SmallInt, 0, Year);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            // The serial starts as null and is read back after the procedure runs, because the
            // parameter is InputOutput.
            AddParameter("@SerialNo", SqlDbType.Int,0,null);
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;

            CmdCAP.CommandText = "uspSaveCumulativeAttendance";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // The procedure must run before the bulk copy because the rows need the serial
                    // it returns.
                    CmdCAP.ExecuteNonQuery();

                    int SerialNo = 0;
                    // If the procedure returns NULL, rows are stamped with 0.
                    if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                    {
                        SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                    }

                    foreach (DataRow dr in DTHeld.Rows)
                    {
                        dr["SerialNo"] = SerialNo;
                    }

                    DTHeld.AcceptChanges();
                    
                    foreach (DataRow dr in DTAttend.Rows)
                    {
                        dr["SerialNo"] = SerialNo;
                    }

                    DTAttend.AcceptChanges();

                    foreach (DataRow dr in DtLateralHeld.Rows)
                    {
                        dr["RefNo"] = SerialNo;
                    }

                    DtLateralHeld.AcceptChanges();                                        

                    // CheckConstraints makes the server enforce table constraints during the copy,
                    // so a violating row makes WriteToServer throw and the catch rolls back. No
                    // mappings are added, so columns are matched by position.
                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    BulkCopy.BatchSize = 60;
                    BulkCopy.DestinationTableName = "tblAttendanceHeld";
                    BulkCopy.WriteToServer(DTHeld);

                    BulkCopy.ColumnMappings.Clear();

                    BulkCopy.DestinationTableName = "tblAttendanceAttended";
                    BulkCopy.WriteToServer(DTAttend);

                    BulkCopy.ColumnMappings.Clear();

                    BulkCopy.DestinationTableName = "tblLateralAttendanceHeld";
                    BulkCopy.WriteToServer(DtLateralHeld);

                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // Open or BeginTransaction can fail before tranCAP is replaced, leaving a
                    // finished transaction from an earlier call. SqlTransaction.Connection is null
                    // once a transaction has completed, so this check skips that case.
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
        /// Sends every company field to uspInsertUpdateCompany. The VarChar sizes set the parameter
        /// length, for example 10 characters for ContactNumber and 300 for Profile and
        /// RecruitmentPolicy.
        /// </summary>
        public string InsertUpdateCompany(int CompanyId, string CompanyName, string Division, string Address, string Location, string ContactPerson, string Designation, 
                                        string ContactNumber, string EmailId, string Profile, string RecruitmentPolicy, string PayScales, string Benifits, char CompanyType)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CompanyId", SqlDbType.SmallInt, 0, CompanyId);
            AddParameter("@CompanyName", SqlDbType.VarChar, 100, CompanyName);
            AddParameter("@Division", SqlDbType.VarChar, 50, Division);
            AddParameter("@Address", SqlDbType.VarChar, 200, Address);
            AddParameter("@Location", SqlDbType.VarChar, 100, Location);
            AddParameter("@ContactPerson", SqlDbType.VarChar, 50, ContactPerson);
            AddParameter("@Designation", SqlDbType.VarChar, 50, Designation);
            AddParameter("@ContactNumber", SqlDbType.VarChar, 10, ContactNumber);
            AddParameter("@EmailId", SqlDbType.VarChar, 50, EmailId);
            AddParameter("@Profile", SqlDbType.VarChar, 300, Profile);
            AddParameter("@RecruitmentPolicy", SqlDbType.VarChar, 300, RecruitmentPolicy);
            AddParameter("@PayScales", SqlDbType.VarChar, 50, PayScales);
            AddParameter("@Benifits", SqlDbType.VarChar, 100, Benifits);
            // The company type is a single character.
            AddParameter("@CompanyType", SqlDbType.Char, 1, CompanyType);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateCompany");            
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes a company by id through uspDeleteCompany and returns ErrorMessage.
        /// </summary>
        public string DeleteCompany(int CompanyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteCompany");
            return ErrorMessage;
        }

        /// <summary>
        /// Calls uspGetCompanyDetails with no parameters and returns the table that SetToDataTable
        /// leaves in dt.
        /// </summary>
        public DataTable GetCompanies()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetCompanyDetails";
            SetToDataTable();
            return dt;
        }

        public DataTable GetCompanies(char CompanyType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CompanyType", SqlDbType.Char, 1, CompanyType);
            CmdCAP.CommandText = "uspGetCompanyDetails";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Uses the same procedure keyed by CompanyId but returns a DataSet, so every result set
        /// the procedure produces is returned.
        /// </summary>
        public DataSet GetCompanyDetails(int CompanyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);            
            FillDataSet("uspGetCompanyDetails");
            return DsCAP;
        }

        /// <summary>
        /// Lists students of a branch and year who meet the given degree, tenth and inter
        /// percentage cut-offs for a company. Each cut-off is sent as TinyInt, which allows 0 to
        /// 255.
        /// </summary>
        public DataTable GetStudentsForCampusSelection(int BranchId, int DegreePercent, int TenthPercent, int InterPercent, int YearId, int CompanyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@DegreePercent", SqlDbType.TinyInt, 0, DegreePercent);
            AddParameter("@TenthPercent", SqlDbType.TinyInt, 0, TenthPercent);
            AddParameter("@InterPercent", SqlDbType.TinyInt, 0, InterPercent);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
            CmdCAP.CommandText = "uspGetStudentsForCampusSelection";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Replaces a company's campus selections for a branch and semester.
        /// uspDeleteScreeningStudents clears the old rows, then dtSelections is bulk-copied into
        /// tblCampusSelections. Both steps share one transaction, so a failed copy leaves the old
        /// selections in place.
        /// </summary>
        public string InsertCampusSelections(DataTable dtSelections,int CompanyId,int BranchId,int SemesterId)
        {
            ErrorMessage = string.Empty;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                CmdCAP = new SqlCommand();
                AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                CmdCAP.CommandText = "uspDeleteScreeningStudents";
                CmdCAP.CommandType = CommandType.StoredProcedure;                    

                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // The delete must run before the copy so that rows being saved again do not
                    // end up duplicated.
                    CmdCAP.ExecuteNonQuery();

                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    BulkCopy.BatchSize = 30;
                    BulkCopy.BulkCopyTimeout = 30;
                    BulkCopy.DestinationTableName = "tblCampusSelections";
                    BulkCopy.WriteToServer(dtSelections);
                    // Close releases the bulk copy before the commit. The transaction itself stays
                    // open until Commit.
                    BulkCopy.Close();
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // Rollback runs only when a transaction is still open.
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
        /// Returns the selection list for one company from uspGetCampusSelectionsList.
        /// </summary>
        public DataSet GetCampusSelectionList(int CompanyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
            FillDataSet("uspGetCampusSelectionsList");
            return DsCAP;
        }

        /// <summary>
        /// Each filter is sent only when set. An omitted parameter falls back to the procedure's
        /// declared default.
        /// </summary>
        public DataSet GetCampusSelectionList(int CompanyId, int CourseId, int BranchId, int SemesterId, int Batch)
        {
           
            CmdCAP = new SqlCommand();
            if (CompanyId > 0)
            {
                AddParameter("@CompanyId", SqlDbType.Int, 0,CompanyId);
            }
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            }

            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.Int, 0, BranchId);
            }
            // SemesterId 0 is still sent. Only negative values leave it out.
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.Int, 0, SemesterId);
            }          

            // Batch is always sent, including 0.
            AddParameter("@Batch",SqlDbType.SmallInt,0,Batch);

            FillDataSet("uspGetCampusStudentsByCompnayId");
            return DsCAP;
        }

        /// <summary>
        /// Replaces the placements of one company, course, branch and batch. uspDeletePlacements
        /// runs first, then dtPlacements is bulk-copied into tblPlacements in the same transaction.
        /// The method returns "" or the exception message.
        /// </summary>
        public string InsertPlacements(int CompanyId,int CourseId,int BranchId,int SemesterId, DataTable dtPlacements,int Batch)
        {
            ErrorMessage = string.Empty;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {                    
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    
                    CmdCAP = new SqlCommand();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                    // A negative SemesterId omits the semester parameter from the delete.
                    if (SemesterId >= 0)
                    {
                        AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                    }
                    AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspDeletePlacements";
                    CmdCAP.ExecuteNonQuery();

                    SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // Rows are copied in batches of 20 with a 20-second timeout, and columns are
                    // matched by position.
                    BulkCopy.BatchSize = 20;
                    BulkCopy.BulkCopyTimeout = 20;
                    BulkCopy.DestinationTableName = "tblPlacements";
                    BulkCopy.WriteToServer(dtPlacements);
                    BulkCopy.Close();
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
        /// Saves a letter to or from a company through uspInsertCompanyCorrespondence. LetterDate
        /// is sent as text of up to 11 characters, and CorrespondenceType as one character.
        /// </summary>
        public string InsertUpdateCompanyCorrespondence(int SerialNo, int CompanyId, string Subject, string TextBody, string LetterDate, char CorrespondenceType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
            AddParameter("@Subject", SqlDbType.VarChar, 100, Subject);
            AddParameter("@TextBody", SqlDbType.VarChar, 300, TextBody);
            AddParameter("@LetterDate", SqlDbType.VarChar, 11, LetterDate);
            AddParameter("@CorrespondenceType", SqlDbType.Char, 1, CorrespondenceType);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertCompanyCorrespondence");
            return ErrorMessage;
        }

        /// <summary>
        /// Lists a company's letters through uspGetCompaniesCorrespondenceList.
        /// </summary>
        public DataTable GetCompanyCorrespondenceList(int CompanyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
            CmdCAP.CommandText = "uspGetCompaniesCorrespondenceList";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Fetches one letter by its serial number.
        /// </summary>
        public DataTable GetCompanyCorrespondenceDetails(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo",SqlDbType.SmallInt,0,SerialNo);
            CmdCAP.CommandText = "uspGetCompanyCorrespondenceDetails";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Filters placed students by batch, with course, branch and company filters added only
        /// when greater than 0. Batch is always sent as text of up to four characters.
        /// </summary>
        public DataSet GetRecruitedStudents(int CourseId, int BranchId, string Batch,int CompanyId)
        {
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            AddParameter("@Batch", SqlDbType.VarChar, 4, Batch);
            if (CompanyId > 0)
            {
                AddParameter("@CompanyId", SqlDbType.SmallInt, 0, CompanyId);
            }
            FillDataSet("uspGetPlacementStudents");
            return DsCAP;
        }

        /// <summary>
        /// Filters placements by company and recruitment year. Either filter is dropped when it is
        /// 0 or less.
        /// </summary>
        public DataSet GetRecruitedStudents(int CompanyId,int RecruitedYear)
        {
            CmdCAP = new SqlCommand();
            if (CompanyId > 0)
            {
                AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
            }
            if (RecruitedYear > 0)
            {
                AddParameter("@RecruitedYear", SqlDbType.SmallInt, 0, RecruitedYear);
            }
            FillDataSet("uspGetPlacementStudentsByCompanyId");
            return DsCAP;
        }

        public DataTable GetStudentOffers(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspGetPlacementStudents";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns a student's day-wise attendance between two dates. The student's name, course,
        /// semester and branch come back through output parameters.
        /// </summary>
        public DataTable GetStudentAttendance(string RollNo, string FromDate,string ToDate, out string StudentName, out string CourseName, out string SemesterName, out string BranchName)
        {
            StudentName = ""; CourseName = ""; SemesterName = ""; BranchName = "";
            
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            AddParameter("@StudentName", SqlDbType.VarChar, 100, null);
            AddParameter("@CourseName", SqlDbType.VarChar, 10, null);
            AddParameter("@SemesterName", SqlDbType.VarChar, 50, null);
            AddParameter("@BranchName", SqlDbType.VarChar, 100, null);
            CmdCAP.Parameters["@StudentName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@CourseName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@SemesterName"].Direction = ParameterDirection.Output;
            CmdCAP.Parameters["@BranchName"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetAttendanceByDay";
            SetToDataTable();
            // Output values are read only after SetToDataTable has run the procedure. A database
            // NULL becomes "" through DBNull.ToString.
            StudentName = CmdCAP.Parameters["@StudentName"].Value.ToString();
            CourseName = CmdCAP.Parameters["@CourseName"].Value.ToString();
            SemesterName = CmdCAP.Parameters["@SemesterName"].Value.ToString();
            BranchName = CmdCAP.Parameters["@BranchName"].Value.ToString();

            return dt;
        }

        /// <summary>
        /// Returns attendance for a whole section over a date range. The course name and branch
        /// code are passed alongside their ids.
        /// </summary>
        public DataSet GetAllStudentsAttendance(int CourseId,int BranchId,int SemesterId,int Section,string FromDate,string ToDate,string CourseName,string BranchCode)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            AddParameter("@Course", SqlDbType.VarChar, 10, CourseName);
            AddParameter("@BranchCode", SqlDbType.VarChar, 10, BranchCode);
            FillDataSet("uspGetAllStudentsAttendance");
            return DsCAP;
        }

        /// <summary>
        /// Lists fee defaulters for one section, seat type and fee type.
        /// </summary>
        public DataSet GetFeeDefaulters(int CourseId, int BranchId, int SemesterId, int Section, char SeatType, int FeeTypeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            FillDataSet("uspGetFeeDefaulters");
            return DsCAP;
        }

        /// <summary>
        /// Lists defaulters across all courses through a separate procedure that takes no
        /// parameters.
        /// </summary>
        public DataSet GetFeeDefaulters()
        {
            CmdCAP = new SqlCommand();            
            FillDataSet("uspGetAllFeeDefaulters");
            return DsCAP;
        }

        /// <summary>
        /// Admissions report. A Gender or AdmissionType of '-' leaves that filter out, and so does
        /// a CasteId of 0 or less. The other filters are always sent.
        /// </summary>
        public DataTable AdmissionsReport(int CourseId, int BranchId, string AdminDate, int SeatType, string Category, int YearCode, char Gender,int CasteId,char AdmissionType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);            
            AddParameter("@AdmissionDate", SqlDbType.VarChar, 11, AdminDate);
            if (AdmissionType != '-')
            {
                AddParameter("@AdmissionType", SqlDbType.Char, 1, AdmissionType);
            }
            AddParameter("@SeatType", SqlDbType.TinyInt, 0, SeatType);
            AddParameter("@Category", SqlDbType.VarChar, 50, Category);
            AddParameter("@YearCode", SqlDbType.SmallInt, 0, YearCode);
            if (Gender != '-')
            {
                AddParameter("@Gender", SqlDbType.Char, 1, Gender);
            }
            if (CasteId > 0)
            {
                AddParameter("@CasteId", SqlDbType.SmallInt, 0, CasteId);
            }
            CmdCAP.CommandText = "uspGetAdmissions";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns the current classroom schedule and copies any ErrorMessage left by
        /// SetToDataTable into strError.
        /// </summary>
        public DataTable GetCurrentSchedule(out string strError)
        {
            strError = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetClassRoomsSchedule";
            SetToDataTable();
            strError = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// Feeds the admissions graph. SeatType and CasteId are sent only when greater than 0,
        /// while Category, BranchId and CourseId are always sent.
        /// </summary>
        public DataTable ComparitiveAnalysis(string Category,int SeatType,int BranchId,int CourseId,int CasteId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Category", SqlDbType.VarChar,50, Category);

            if (SeatType > 0)
            {
                AddParameter("@SeatType", SqlDbType.TinyInt, 0, SeatType);
            }
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (CasteId > 0)
            {
                AddParameter("@CasteId", SqlDbType.SmallInt, 0, CasteId);
            }
            CmdCAP.CommandText = "uspGetAdmissionsGraph";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Placed students for one branch and batch, through the same procedure as the
        /// four-argument overload.
        /// </summary>
        public DataSet GetRecruitedStudents( int BranchId, string Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@Batch", SqlDbType.VarChar, 4, Batch);            
            FillDataSet("uspGetPlacementStudents");
            return DsCAP;
        }
        
        /// <summary>
        /// Admissions report for one batch year through uspRptAdmissions.
        /// </summary>
        public DataTable AdmissionsReport(int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            CmdCAP.CommandText = "uspRptAdmissions";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Returns final-year students of a course. The academic year comes back as text through an
        /// output parameter, and NULL becomes "".
        /// </summary>
        public DataTable GetFinalYearStudentsList(int CourseId, out string AcadamicYear)
        {
            AcadamicYear = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@AcadamicYear", SqlDbType.VarChar, 10, null);
            CmdCAP.Parameters["@AcadamicYear"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetFinalYearStudents";
            SetToDataTable();
            AcadamicYear = CmdCAP.Parameters["@AcadamicYear"].Value.ToString();
            return dt;
        }

        /// <summary>
        /// Fee report filtered by course, branch, semester, fee type, section and seat type.
        /// </summary>
        public DataSet GetFeeReport(int CourseId,int BranchId,int SemesterId,int FeeTypeId,int SeatType,int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            FillDataSet("uspGetFeeReport");
            return DsCAP;
        }
    }
}
