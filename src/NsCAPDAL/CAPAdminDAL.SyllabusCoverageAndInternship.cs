/*
 * Data access for syllabus coverage, attendance verification dates, faculty extra workload,
 * locations, leave types, student internships and external marks. Each method makes one call to a
 * SQL Server stored procedure or to SQL text. Every method first replaces the shared CmdCAP with a
 * new SqlCommand, AddParameter then attaches parameters to it, and a helper (FillDataSet,
 * SetToDataTable or SqlCommandExecution) runs it; output parameters are read from CmdCAP only
 * after that run. CmdCAP, ConCAP, tranCAP, DsCAP and ErrorMessage are instance fields shared by
 * all methods, so calls on one instance must not overlap. Three methods open their own connection
 * and return an empty string on success or the exception message on failure; optional filters are
 * sent only when their value passes a check, leaving the procedure's own default for any parameter
 * left out.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        #region SyllabusCoverage
        /// <summary>
        /// Returns the shared DsCAP filled from uspGetFacultyTopicsCoveredOnDay for one date and
        /// class group. It also passes back the period and student counts that the procedure writes
        /// into two InputOutput parameters. SearchDate goes as text of at most 10 characters, so
        /// the procedure decides how that text is read as a date.
        /// </summary>
        public DataSet GetDayClassWork(string SearchDate, int CourseId, int BranchId, int SemesterId, int SectionId, out int NoOfPeriods, out int NoOfStudents)
        {
            // Defaults, so the out values are 0 when the procedure returns NULL for either count.
            NoOfPeriods = 0;
            NoOfStudents = 0;
            CmdCAP = new SqlCommand();

            // Types and sizes must match the procedure's declared parameters; for example,
            // CourseId goes as TinyInt, so a value above 255 cannot be sent.
            AddParameter("@SearchDate", SqlDbType.VarChar, 10, SearchDate);
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            // Both counts are sent as 0 and typed TinyInt, so the values read back fall in 0 to
            // 255. The Direction must be set before FillDataSet runs, or the returned values are
            // not copied back.
            AddParameter("@periodcount", SqlDbType.TinyInt, 0, 0);
            AddParameter("@noofstudents", SqlDbType.TinyInt, 0, 0);
            CmdCAP.Parameters["@periodcount"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@noofstudents"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetFacultyTopicsCoveredOnDay");

            // Read only after FillDataSet has executed the command; a DBNull leaves the default of
            // 0.
            if (CmdCAP.Parameters["@periodcount"].Value != System.DBNull.Value)
            {
                NoOfPeriods = Convert.ToInt16(CmdCAP.Parameters["@periodcount"].Value);
            }
            if (CmdCAP.Parameters["@noofstudents"].Value != System.DBNull.Value)
            {
                NoOfStudents = Convert.ToInt16(CmdCAP.Parameters["@noofstudents"].Value);
            }
            return DsCAP;
        }
     
        /// <summary>
        /// Replaces date rows in one transaction: the caller's DeleteQuery runs first as plain
        /// text, then DtBranchSemDate is bulk copied to the table chosen by SetFor. If either step
        /// throws, the transaction is rolled back, so the delete is undone too, and the exception
        /// message is returned. An empty string means both steps committed.
        /// </summary>
        public String SaveSyllabusCoverageDate(string DeleteQuery, DataTable DtBranchSemDate, char SetFor)
        {
            // Cleared first because the field still holds the message from any earlier call.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = DeleteQuery;
            CmdCAP.CommandType = CommandType.Text;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    // The delete command and the bulk copy are both tied to this transaction, so
                    // old rows are never removed unless the new ones are written as well.
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // No column mappings are added, so columns of DtBranchSemDate are matched to
                    // the destination by position and must follow that table's column order.
                    SqlBulkCopy bcp = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    // 'C' writes coverage dates; any other character, not just one specific
                    // letter, writes to the attendance verification table.
                    if (SetFor == 'C')
                    {
                        bcp.DestinationTableName = "tblsyllabuscoveragedate";
                    }
                    else
                    {
                        bcp.DestinationTableName = "tblattendanceverifydate";
                    }                 
                    bcp.WriteToServer(DtBranchSemDate);         
                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                    // The Connection check skips rollback once the transaction has already
                    // finished. This also covers a tranCAP left over from an earlier call when
                    // Open itself fails.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Reads the coverage dates for one course through SetToDataTable, after the command text
        /// is set just above.
        /// </summary>
        public DataTable GetSyllabusCoverageDate(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            CmdCAP.CommandText = "uspgetsyllabuscoveragedate";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Runs the caller's complete SQL text as given, with no parameters, and returns
        /// ErrorMessage as SqlCommandExecution leaves it.
        /// </summary>
        public string DeleteSyllabusCoverageDate(string DeleteQuery)
        {
            CmdCAP = new SqlCommand();
            SqlCommandExecution(CommandType.Text, DeleteQuery);
            return ErrorMessage;
        }

        public DataTable GetSyllabusCoverage(int FacultyId, out bool IsHOD)
        {
            IsHOD = false;
            CmdCAP = new SqlCommand();
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, FacultyId);
            AddParameter("@ishod", SqlDbType.Bit, 0, false);
            CmdCAP.Parameters["@ishod"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspgetfacultysyllabuscoverage";
            SetToDataTable();
            // Valid only after SetToDataTable has run the command.
            if (CmdCAP.Parameters["@ishod"].Value != System.DBNull.Value)
            {
                IsHOD = System.Convert.ToBoolean(CmdCAP.Parameters["@ishod"].Value);
            }
            return dt;
        }

        public string SaveSyllabusCoverageFacultyRemarks(int SerialNo, int SubjectId, int FacultyId, int SectionId, string UpToDate, int NopAsPerTT, int CumulativeNop, int NopEngaged, double UnitsTobeCovered, Double CoveredUnits, Double CoveredPercent, string FacultyRemarks, string HODRemarks,int Batchid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@subjectid", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, FacultyId);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@uptodate", SqlDbType.SmallDateTime, 0, UpToDate);
            AddParameter("@nopaspertt", SqlDbType.SmallInt, 0, NopAsPerTT);
            AddParameter("@cnopassondate", SqlDbType.SmallInt, 0, CumulativeNop);
            AddParameter("@nopengaged", SqlDbType.SmallInt, 0, NopEngaged);
            AddParameter("@noutobecovered", SqlDbType.Real, 0, UnitsTobeCovered);
            AddParameter("@unitscovered", SqlDbType.Real, 0, CoveredUnits);
            AddParameter("@ucoveredpercent", SqlDbType.Real, 0, CoveredPercent);
            AddParameter("@facultyremarks", SqlDbType.VarChar, 500, FacultyRemarks);
            AddParameter("@hodremarks", SqlDbType.VarChar, 500, HODRemarks);
            AddParameter("@batchid", SqlDbType.TinyInt, 0, Batchid);
            SqlCommandExecution(CommandType.StoredProcedure, "uspsavesyllabuscoverage");
            return ErrorMessage;
        }
        #endregion

        #region Attendance
        /// <summary>
        /// Same shape as GetSyllabusCoverageDate, filtered by course only, but it calls
        /// uspgetattendanceverifydate.
        /// </summary>
        public DataTable GetAttendanceVerifyDate(int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            CmdCAP.CommandText = "uspgetattendanceverifydate";
            SetToDataTable();
            return dt;
        }

        #endregion

        #region Faculty and Alumni workload
        /// <summary>
        /// Inserts or updates one additional work entry through
        /// uspInsertUpdateFacultyAdditionalWorkLoad. DeleteFacultyAdditionalWork calls the same
        /// procedure with Mode 'D'.
        /// </summary>
        public string SaveFacultyAdditionalWork(int SerialNo, int EmployeeId, char WorkType, char WorkPeriodType, string FromDate, string ToDate, int WorkYear, string NameOfWork, string WorkDescription)
        {
            CmdCAP = new SqlCommand();
            // SerialNo 0 means a new entry (Mode 'I'); any other value updates that entry (Mode
            // 'U').
            char Mode = 'I'; if (SerialNo != 0) { Mode = 'U'; }
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@WorkType", SqlDbType.Char, 1, WorkType);
            AddParameter("@WorkPeriodType", SqlDbType.Char, 1, WorkPeriodType);
            // Dates go only as a pair: if either one is empty, neither is sent. For example, a
            // filled FromDate with an empty ToDate leaves both out. WorkYear below is likewise
            // sent only when it is positive.
            if (FromDate != "" && ToDate != "")
            {
                AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
                AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            }
            if (WorkYear > 0)
            {
                AddParameter("@WorkYear", SqlDbType.SmallInt, 0, WorkYear);
            }
            AddParameter("@NameOfWork", SqlDbType.VarChar, 100, NameOfWork);
            AddParameter("@WorkDescription", SqlDbType.VarChar, 200, WorkDescription);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateFacultyAdditionalWorkLoad");
            return ErrorMessage;
        }

        public string DeleteFacultyAdditionalWork(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateFacultyAdditionalWorkLoad");
            return ErrorMessage;
        }

        public DataTable GetFacultyAdditionalWork()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetFacultyAdditionalWork";
            SetToDataTable();
            return dt;
        }

        public DataTable GetFacultyAdditionalWork(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            CmdCAP.CommandText = "uspGetFacultyAdditionalWork";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// DepartmentId is typed TinyInt, so the value must fit 0 to 255.
        /// </summary>
        public DataTable GetFacultyAdditionalWorkByDepartment(int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DepartmentId", SqlDbType.TinyInt, 0, DepartmentId);
            CmdCAP.CommandText = "uspGetFacultyAdditionalWork";
            SetToDataTable();
            return dt;
        }
        #endregion

        #region Locations
        /// <summary>
        /// Mode is chosen by the caller here, unlike in the work-load save. DeleteLocation reuses
        /// uspsavelocation with 'D'.
        /// </summary>
        public string InsertUpdateLocation(char Mode, int LocationId, string LocationName, char LocationType, int ParentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@LocationId", SqlDbType.Int, 0, LocationId);
            AddParameter("@LocationName", SqlDbType.VarChar, 50, LocationName);
            AddParameter("@LocationType", SqlDbType.Char, 1, LocationType);
            // A ParentId of 0 or less is left out, so the procedure receives no @ParentId for that
            // location.
            if (ParentId > 0)
            {
                AddParameter("@ParentId", SqlDbType.Int, 0, ParentId);
            }
            SqlCommandExecution(CommandType.StoredProcedure, "uspsavelocation");
            return ErrorMessage;
        }

        /// <summary>
        /// Appends every row of DtLocations to tblLocations in one bulk copy, numbering LocationId
        /// on the client from the current maximum. Each row's LocationId is overwritten in place,
        /// so afterwards the caller's table holds the assigned ids. No transaction is opened here.
        /// </summary>
        public string ImportLocations(DataTable DtLocations)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    CmdCAP.CommandType = CommandType.Text;
                    // IsNull makes the first id 1 for an empty table; otherwise it is the highest
                    // id plus 1. For example, a maximum of 41 gives the imported rows 42, 43, 44
                    // and so on.
                    CmdCAP.CommandText = "Select IsNull(Max(LocationId)+1,1) From tblLocations";
                    CmdCAP.Connection = ConCAP;
                    object MaxValue = CmdCAP.ExecuteScalar();
                    int ReferenceId = 0;
                    // If no value came back, numbering would start at 0.
                    if (MaxValue != null)
                    {
                        ReferenceId = Convert.ToInt32(MaxValue);
                    }

                    // DtLocations must have a LocationId column; rows are numbered in their
                    // current order.
                    foreach (DataRow Row in DtLocations.Rows)
                    {
                        Row["LocationId"] = ReferenceId;
                        ReferenceId++;
                    }

                    // Columns are mapped by position, so DtLocations must follow the column order
                    // of tblLocations.
                    SqlBulkCopy bcp = new SqlBulkCopy(ConCAP);               
                    bcp.DestinationTableName = "tblLocations";                 

                    bcp.WriteToServer(DtLocations);
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        public string DeleteLocation(int LocationId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@LocationId", SqlDbType.Int, 0, LocationId);           
            SqlCommandExecution(CommandType.StoredProcedure, "uspsavelocation");
            return ErrorMessage;
        }

        public DataTable GetLocations(char LocationType, int ParentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LocationType", SqlDbType.Char, 1, LocationType);
            if (ParentId > 0)
            {
                AddParameter("@ParentId", SqlDbType.Int, 0, ParentId);
            }            
            CmdCAP.CommandText = "uspGetLocations";
            SetToDataTable();
            return dt;
        }
        
        /// <summary>
        /// Every filter is optional: ids are sent only when above 0, and AType, at most one
        /// character, only when it is not empty. A call with all zeros and an empty AType therefore
        /// sends no parameters to uspGetStudentLocations.
        /// </summary>
        public DataSet getStudentLocations(int StateId, int DistId, int MandalId, int VillId, string AType, int CourseId, int Batch)
        {
            CmdCAP = new SqlCommand();
            if (StateId > 0)
            {
                AddParameter("@StateId", SqlDbType.Int, 0, StateId);
            }

            if (DistId > 0)
            {
                AddParameter("@DistId", SqlDbType.Int, 0, DistId);
            }

            if (MandalId > 0)
            {
                AddParameter("@MandalId", SqlDbType.Int, 0, MandalId);
            }

            if (VillId > 0)
            {
                AddParameter("@VillId", SqlDbType.Int, 0, VillId);
            }

            if (AType != "")
            {
                AddParameter("@AType", SqlDbType.VarChar, 1, AType);
            }
            if (CourseId > 0)
            {
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            }
            if (Batch > 0)
            {
                AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            }
            CmdCAP.CommandText = "";
            FillDataSet("uspGetStudentLocations");
            return DsCAP;
        }
        #endregion

        #region Leave Types        
        /// <summary>
        /// Inserts or updates a leave type in uspInsertUpdateLeaveTypes; DeleteLeaveType uses the
        /// same procedure with 'D'. Mode comes from the caller, the single-character flags are
        /// passed unchanged, and LSName holds at most 10 characters.
        /// </summary>
        public string InsertUpdateLeaveType(char Mode, int LId, string LName, string LSName, int hodlimit, char LType, char IncPH, char chkle, char upload)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@LId", SqlDbType.Int, 0, LId);
            AddParameter("@LName", SqlDbType.VarChar, 150, LName);
            AddParameter("@LSName", SqlDbType.VarChar, 10, LSName);
            AddParameter("@HODLimit", SqlDbType.TinyInt, 0, hodlimit);     
            AddParameter("@LType", SqlDbType.Char, 1, LType);
            AddParameter("@IncPH", SqlDbType.Char, 1, IncPH);
            AddParameter("@chkLE", SqlDbType.Char, 1, chkle);
            AddParameter("@ChkUpload", SqlDbType.Char, 1, upload);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLeaveTypes");
            return ErrorMessage;
        }

        public DataTable GetLeaveTypes(int LId)
        {
            CmdCAP = new SqlCommand();
            if (LId > 0)
            {
                AddParameter("@LId", SqlDbType.TinyInt, 0, LId);
            }
            CmdCAP.CommandText = "uspGetLeaveTypes";
            SetToDataTable();
            return dt;
        }

        public string DeleteLeaveType(int LId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@LId", SqlDbType.TinyInt, 0, LId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateLeaveTypes");
            return ErrorMessage;
        }
        #endregion

        #region StudentInternship
        /// <summary>
        /// Saves an internship header and its student rows in one transaction: uspSaveInternship
        /// writes the header, then DtStudents is bulk copied into tblInternshipDetails. On an
        /// insert, the new SerialNo comes back through the InputOutput parameter and is stamped on
        /// every student row before the copy, so header and details share one key. If anything
        /// throws, both steps are rolled back and the message is returned; an empty string means
        /// committed.
        /// </summary>
        public string SaveStudentInternship(int SerialNo, string Title, string Remarks, int CourseId, int BranchId, int SemesterId, int Batch, DataTable DtStudents,int CompanyId)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // SerialNo 0 inserts a new internship; any other value updates the existing one.
            char Mode = 'I'; if (SerialNo != 0) { Mode = 'U'; }
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@Title", SqlDbType.VarChar, 100, Title);
            AddParameter("@Remarks", SqlDbType.VarChar, 200, Remarks);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@CompanyId",SqlDbType.TinyInt,0,CompanyId);
            // Set to InputOutput so the procedure can hand the generated number back in the same
            // parameter.
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandType = CommandType.StoredProcedure;
            CmdCAP.CommandText = "uspSaveInternship";
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    // On an update, rows are copied as given, so their SerialNo column must
                    // already hold the existing number.
                    if (Mode == 'I')
                    {
                        // If the procedure returns NULL, SerialNo stays 0 and the rows are stamped
                        // with 0.
                        if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                        {
                            SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                        }

                        foreach (DataRow dr in DtStudents.Rows)
                        {
                            dr["SerialNo"] = SerialNo;
                        }
                        DtStudents.AcceptChanges();
                    }

                    // CheckConstraints makes the server enforce constraints on
                    // tblInternshipDetails during the copy, so a row that breaks one fails the
                    // whole transaction. Columns map by position.
                    SqlBulkCopy bcp = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    bcp.DestinationTableName = "tblInternshipDetails";
                    bcp.WriteToServer(DtStudents);

                    tranCAP.Commit();
                }
                catch (Exception ex)
                {
                    // The transaction is rolled back before the message is stored; the Connection
                    // check skips a transaction that has already finished.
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
        /// Uses the save procedure with Mode 'D' through SqlCommandExecution, not the transactional
        /// path above.
        /// </summary>
        public string DeleteInternshipDetails(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveInternship");
            return ErrorMessage;
        }

        /// <summary>
        /// Two overloads call one procedure: this one selects students by class group, and the
        /// other by an existing SerialNo.
        /// </summary>
        public DataTable ShowStudentsForInternship(int CourseId, int BranchId, int SemesterId, int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            CmdCAP.CommandText = "uspGetInternshipStudents";
            SetToDataTable();
            return dt;
        }

        public DataTable ShowStudentsForInternship(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            CmdCAP.CommandText = "uspGetInternshipStudents";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// BranchId, Batch and CompanyId are sent only when above 0, but SemesterId is sent from 0
        /// up. So 0 is a real filter value, and a negative number such as -1 leaves it out.
        /// </summary>
        public DataTable SearchInternshipByCourse(int CourseId, int BranchId, int SemesterId, int Batch,int CompanyId, string Title)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }  
            if (SemesterId >=0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }        
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            if (CompanyId > 0)
            {
                AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
            }
            // Title is always sent, and the 20-character size cuts a longer input string down to
            // 20 characters.
            AddParameter("@Title", SqlDbType.VarChar, 20, Title);
            // Set to true here and false in SearchInternship, which sends no course filters; the
            // flag lets one procedure serve both searches.
            AddParameter("@SearchIncludeWithCourse", SqlDbType.Bit, 0, true);
            CmdCAP.CommandText = "uspSearchInternship";
            SetToDataTable();
            return dt;
        }

        public DataTable SearchInternship(int CompanyId, string Title)
        {
            CmdCAP = new SqlCommand();
            if (CompanyId > 0)
            {
                AddParameter("@CompanyId", SqlDbType.TinyInt, 0, CompanyId);
            }
            AddParameter("@Title", SqlDbType.VarChar, 20, Title);
            AddParameter("@SearchIncludeWithCourse", SqlDbType.Bit, 0, false);
            CmdCAP.CommandText = "uspSearchInternship";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Follows the same filter rules as SearchInternshipByCourse: Batch and CourseId are always
        /// sent, SemesterId from 0 up, and BranchId and CompanyId only when above 0.
        /// </summary>
        public DataSet ShowInternshipReport(int Batch, int CourseId, int BranchId, int SemesterId,int CompanyId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            } 
            if (SemesterId >=0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (CompanyId > 0)
            {
                AddParameter("@CompanyId", SqlDbType.SmallInt, 0, CompanyId);
            }
            FillDataSet("uspGetIntershipReport");
            return DsCAP;
        }

        /// <summary>
        /// Internship data for one student, selected by a roll number of up to 15 characters.
        /// </summary>
        public DataSet GetStudentInternship(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentInternship");
            return DsCAP;
        }
        #endregion

        #region External Marks
        /// <summary>
        /// Six overloads all call uspGetExternalMarks and differ only in the parameters they add.
        /// In this one, MarksSemester and CurrentSemester are sent when 0 or more, and Section and
        /// Batch only when above 0. BranchId is TinyInt here, so it must fit 0 to 255.
        /// </summary>
        public DataSet GetExternalMarks(int CourseId, int BranchId, int MarksSemester,int CurrentSemester, int Section, int Batch)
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

        public DataSet GetExternalMarks(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, int Section, int Batch,int SubjectId)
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
            if (SubjectId > 0)
            {
                AddParameter("@subjectid", SqlDbType.SmallInt, 0, SubjectId);
            }
            FillDataSet("uspGetExternalMarks");
            return DsCAP;
        }
        #endregion

        #region
       public DataSet GetExternalMarks(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, int Section, int Batch, out string TableName)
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
            // The Output direction must be set before FillDataSet runs, and the value is read only
            // afterwards.
            AddParameter("@TName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetExternalMarks");
            if (CmdCAP.Parameters["@TName"].Value != System.DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TName"].Value.ToString();
            }
            return DsCAP;
        }

        /// <summary>
        /// Here MarksSemester is always sent and CurrentSemester only when above 0. Unlike the
        /// other overloads, a CurrentSemester of 0 is therefore left out rather than sent.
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
            TableName =  string.Empty;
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
            if (CmdCAP.Parameters["@TName"].Value != System.DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TName"].Value.ToString();
            }
            return DsCAP;
        }

        public DataSet GetExternalMarks(int CourseId, int BranchId, int MarksSemester, int CurrentSemester, bool ShowAssignedFaculty, out string TableName,int Batch)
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
            if (CmdCAP.Parameters["@TName"].Value != System.DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TName"].Value.ToString();
            }
            return DsCAP;
        }
        #endregion
    }

}
