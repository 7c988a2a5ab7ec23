/*
 * Wraps stored procedures and table writes for attendance, dashboards, certificates, resource
 * types, SMS login details, alumni history and subject sessional assignments. Each method returns
 * a DataSet, a DataTable, a message string or a count. Every public method first puts a new
 * SqlCommand into the shared CmdCAP field and adds parameters through AddParameter. It then either
 * hands the command to FillDataSet, SetToDataTable or SqlCommandExecution and returns the shared
 * DsCAP, dt or ErrorMessage field, or opens its own connection and transaction. The transactional
 * writers run a delete or procedure and then bulk-copy DataTable rows inside that one transaction,
 * so a failure undoes both. Because command, connection, transaction and results live in instance
 * fields, calls on one instance must not overlap.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.IO;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL:IDisposable
    {
        #region Public Functions
        /// <summary>
        /// Sends one report date and an absent-period threshold to uspgetdayabsentees_cumulative
        /// and returns DsCAP as it stands after FillDataSet. The date is sent as text of up to 10
        /// characters, so the caller decides its format.
        /// </summary>
        public DataSet GetDayAbsentees_Cumulative(string ReportDate, int NoOfPeriodsForAbsentCount, int CourseId)
        {
            // A fresh command replaces the shared CmdCAP so that parameters from the previous call
            // don't carry over into this one.
            CmdCAP = new SqlCommand();

            AddParameter("@strdate", SqlDbType.VarChar, 10, ReportDate);
            AddParameter("@noofabsentfperiods", SqlDbType.TinyInt, 0, NoOfPeriodsForAbsentCount);

            // A CourseId of 0 or less leaves @courseid out, so the procedure uses whatever default
            // it declares. For example, 0 omits the parameter and 3 sends 3.
            if (CourseId > 0)
                AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);


            FillDataSet("uspgetdayabsentees_cumulative", 300);

            return DsCAP;
        }

        /// <summary>
        /// Always sends both the faculty id (SmallInt) and the absence date (text), then returns
        /// DsCAP after FillDataSet.
        /// </summary>
        public DataSet GetFacultyDashBoardData(int FacultyId, string AbsenteesOn)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@employeeid", SqlDbType.SmallInt, 0, FacultyId);
            AddParameter("@doa", SqlDbType.VarChar, 10, AbsenteesOn);
            

            FillDataSet("uspgetfacultydashboarddata");

            return DsCAP;
        }
        
        public DataSet GetHODDashBoardData(int FacultyId, int DepartmentId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@employeeid", SqlDbType.SmallInt, 0, FacultyId);
            if (DepartmentId > 0)
                AddParameter("@departmentid", SqlDbType.TinyInt, 0, DepartmentId);

            FillDataSet("uspgethoddashboard");

            return DsCAP;
        }
        /// <summary>
        /// Unlike the DataSet readers, this sets CommandText directly, calls SetToDataTable and
        /// returns the shared dt. All six filters are always sent as TinyInt, so each value must
        /// fit in 0 to 255. The date goes as text of up to 11 characters.
        /// </summary>
        public DataTable showAbsentStudents(string date,int cid,int bid,int sid,int period,int section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Date", SqlDbType.VarChar, 11, date);
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, cid);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, bid);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, sid);
            AddParameter("@Period", SqlDbType.TinyInt, 0, period);
            AddParameter("@Section", SqlDbType.TinyInt, 0, section);
            CmdCAP.CommandText = "uspGetAbsentStudents";
            SetToDataTable();
            return dt;
        }
        
        /// <summary>
        /// Sends the number and a two-character type code, then returns dt after SetToDataTable.
        /// </summary>
        public DataTable getStudentsAssigmentsAttachments(int id,string type)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Number", SqlDbType.Int, 0, id);
            AddParameter("@Type", SqlDbType.VarChar, 2, type);
            CmdCAP.CommandText = "uspGetStudentsAssigmentsAttachments";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// AllCoursesAlso travels as a Bit, so 0 is sent as false and any other value as true.
        /// </summary>
        public DataTable BindCoursestoDDLOnPageLoad(int AllCoursesAlso)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@AllCoursesAlso", SqlDbType.Bit, 0, AllCoursesAlso);           
            CmdCAP.CommandText = "uspgetcourses";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// IncludeAll is converted to a Bit the same way: 0 is false and any non-zero value is
        /// true.
        /// </summary>
        public DataTable BindCertificatesOnPageLoad(int IncludeAll)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@IncludeAll", SqlDbType.Bit, 0, IncludeAll);
            CmdCAP.CommandText = "uspGetCertificates";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// The course id goes as TinyInt, so it must lie in 0 to 255.
        /// </summary>
        public DataTable GetCertificatesByCourse(int courseid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Courseid", SqlDbType.TinyInt, 0, courseid);
            CmdCAP.CommandText = "uspgetcertificatesbycourse";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Runs USPDeleteCertificatesWithCourses through SetToDataTable, so the returned dt holds
        /// whatever rows that procedure selects back.
        /// </summary>
        public DataTable DeleteCertificateswithCourses(int courseid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Courseid", SqlDbType.TinyInt, 0, courseid);
            CmdCAP.CommandText = "USPDeleteCertificatesWithCourses";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Takes no parameters. It returns dt after SetToDataTable runs uspGetResourceTypes.
        /// </summary>
        public DataTable BindResouces()
        {
            CmdCAP = new SqlCommand();

            CmdCAP.CommandText = "uspGetResourceTypes";

            SetToDataTable();

            return dt;
        }

        /// <summary>
        /// Returns ErrorMessage as SqlCommandExecution leaves it. Throughout this file, an empty
        /// ErrorMessage is the success signal.
        /// </summary>
        public string InsertUpdateResourceTypes(int Resourceid, string ResourceType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ResourceId", SqlDbType.TinyInt, 0, Resourceid);
            AddParameter("@ResourceTypeName", SqlDbType.VarChar, 30, ResourceType);

            SqlCommandExecution(CommandType.StoredProcedure, "USPInsertUpdateResourceTypes");
            return ErrorMessage;
        }
        public string DeleteExistingResouce(int Resourceid)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ResourceTypeid", SqlDbType.TinyInt, 0, Resourceid);


            SqlCommandExecution(CommandType.StoredProcedure, "USPDeleteResourceType");
            return ErrorMessage;
        }
        /// <summary>
        /// The roll number is capped by a VarChar(15) parameter. The method returns DsCAP after
        /// FillDataSet.
        /// </summary>
        public DataSet GetStudentCertificates(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("USPGetCertficatesByRollnumbers");

            return DsCAP;
        }

        /// <summary>
        /// Replaces course–certificate links in one transaction: DeleteQuery runs first, then
        /// DtDetails is bulk-copied into tblCoursesWithCertificates. If either step fails, both are
        /// rolled back.
        /// </summary>
        public string InsertUpdateCourseCertificates(DataTable DtDetails, string DeleteQuery)
        {            
            // ErrorMessage is a shared field returned at the end. Without this reset, a message
            // from an earlier call would come back after a successful write.
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();

            // DeleteQuery is executed verbatim as command text in the same transaction as the bulk
            // copy. The caller must supply a complete statement that clears the rows about to be
            // replaced.
            CmdCAP.CommandText = DeleteQuery;            
                    CmdCAP.CommandType = CommandType.Text;

            using (ConCAP = new SqlConnection(ConStrng))
            {
              
                try
                {            
                    ConCAP.Open();
                    //start a transaction
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    // With an empty DtDetails the delete still commits. Passing no rows therefore
                    // applies DeleteQuery without inserting anything.
                    CmdCAP.ExecuteNonQuery();

                        //bulk copy instance
                       
                    if (DtDetails.Rows.Count > 0)
                    {
                            // No column mappings are added, so SqlBulkCopy maps columns by ordinal
                            // position. DtDetails columns must be in the same order as those of
                            // tblCoursesWithCertificates.
                            SqlBulkCopy sbc = new SqlBulkCopy(ConCAP,SqlBulkCopyOptions.Default, tranCAP);
                            sbc.DestinationTableName = "tblCoursesWithCertificates";
                            //write the data
                            sbc.WriteToServer(DtDetails);
                           
                    }
                    
                    //commit the transaction
                    tranCAP.Commit();
                }
                catch (Exception e)
                {
                    // A SqlTransaction's Connection is null once it has committed or rolled back,
                    // so this skips Rollback on a finished transaction. Because tranCAP is shared,
                    // it may still hold an earlier call's transaction if Open failed.
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    // Only the exception's message is kept and returned. The exception is not
                    // rethrown.
                    ErrorMessage = e.Message;
                }
            }
            return ErrorMessage;

        }

        /// <summary>
        /// Like InsertUpdateCourseCertificates, but with two targets. After the delete, DtDetails
        /// goes to tblchecklist, and DTTransactions gets consecutive serial numbers and goes to
        /// tblchecklistoriginalstransactions, all in one transaction.
        /// </summary>
        public string InsertUpdateStudentCertificates(DataTable DtDetails, string DeleteQuery,DataTable DTTransactions)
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
                    //start a transaction
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();

                    //bulk copy instance

                    if (DtDetails.Rows.Count > 0)
                    {
                        // Maps by ordinal position as well, so DtDetails columns must match
                        // tblchecklist in order.
                        SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        sbc.DestinationTableName = "tblchecklist";
                        //write the data
                        sbc.WriteToServer(DtDetails);

                        //get serial number for originals
                         CmdCAP.CommandText = "select isnull(max(serialno)+1,1) from tblchecklistoriginalstransactions";
                         // The same command, still bound to the open transaction, is reused with
                         // new text. isnull turns an empty table into 1; otherwise the result is
                         // max+1. For example, a highest serialno of 41 returns 42.
                         object SerialNo = CmdCAP.ExecuteScalar();
                         // The transaction rows are written only when a number comes back. The
                         // checklist rows above are committed in either case.
                         if (SerialNo != null && SerialNo != DBNull.Value)
                         {
                             int IntSerial = Convert.ToInt32(SerialNo);
                             // Numbers the rows consecutively from the fetched value: with 42 and
                             // three rows, they get 42, 43 and 44. DTTransactions must have a
                             // serialno column.
                             foreach (DataRow dr in DTTransactions.Rows)
                             {
                                 dr["serialno"] = IntSerial;
                                 IntSerial = IntSerial + 1;
                             }
                             DTTransactions.AcceptChanges();

                             //update transaction for originals
                             sbc.ColumnMappings.Clear();
                             // The same SqlBulkCopy is reused for a second table. Clearing the
                             // mappings first keeps it on ordinal mapping against
                             // tblchecklistoriginalstransactions.
                             sbc.DestinationTableName = "tblchecklistoriginalstransactions";
                             sbc.WriteToServer(DTTransactions);
                         }

                    }

                    //commit the transaction
                    tranCAP.Commit();
                }
                catch (Exception e)
                {
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                    ErrorMessage = e.Message;
                }
            }
            return ErrorMessage;

        }

        public string DeleteStudentCertificates(int StudentId)
        {
            CmdCAP = new SqlCommand();

            // Builds the delete text by concatenation. StudentId is an int, so for 12 the command
            // is "delete from tblchecklist where studentid=12".
            SqlCommandExecution(CommandType.Text, "delete from tblchecklist where studentid=" + StudentId);
            
            return ErrorMessage;
        }
        /// <summary>
        /// Calls uspupdatesmslogindetils in mode 'I'. The three text values are declared as
        /// VarChar(10) and the row id as TinyInt.
        /// </summary>
        public string updatesmsloginpwddetails(short rowid, string USERID, string SENDERID, string PASSWORD)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@mode", SqlDbType.Char, 1, 'I');
            AddParameter("@rowid", SqlDbType.TinyInt, 0, rowid);
            AddParameter("@userid", SqlDbType.VarChar, 10, USERID);
            AddParameter("@senderid", SqlDbType.VarChar, 10, SENDERID);
            AddParameter("@password", SqlDbType.VarChar, 10, PASSWORD);
            SqlCommandExecution(CommandType.StoredProcedure, "uspupdatesmslogindetils");
            
            return ErrorMessage;
        }

        /// <summary>
        /// Uses the same procedure as updatesmsloginpwddetails, but in mode 'S' with no other
        /// parameters, and returns DsCAP.
        /// </summary>
        public DataSet getloginpwddetails()
        {
            CmdCAP = new SqlCommand();

            AddParameter("@mode", SqlDbType.Char, 0, 'S');           
            FillDataSet("uspupdatesmslogindetils");

            return DsCAP;
        }
        /// <summary>
        /// Course and branch are sent only when positive, while batch, taken status and the radio
        /// value are always sent. Takenstatus goes as a Bit, so any non-zero value becomes true.
        /// </summary>
        public DataSet GetStudentTakenNottakenList(Int16 Batch, Int16 Courseid, Int16 Branchid, Int16 Takenstatus,Int16 Selectedradiovalue)
        {
            CmdCAP = new SqlCommand();
            if (Courseid > 0)
            {
                AddParameter("@courseid", SqlDbType.SmallInt, 0, Courseid);
            }
            
            if (Branchid > 0)
            {
                AddParameter("@branchid", SqlDbType.SmallInt, 0, Branchid);
            }
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            AddParameter("@taken", SqlDbType.Bit, 0, Takenstatus);
            AddParameter("@byAlltradisid", SqlDbType.TinyInt, 0, Selectedradiovalue);
            FillDataSet("uspgettctakenandnottekenstudents");

            return DsCAP;
        }
        /// <summary>
        /// Builds an optional filter set for uspgetsyllabuscoverage and returns DsCAP. Each
        /// parameter left out lets the procedure apply its own default.
        /// </summary>
        public DataSet Getsyllabuscoverage(int Courseid, int Branchid, int Semesterid, int Sectionid,string Fromdate,string Todate)
        {
            CmdCAP = new SqlCommand();
            if (Courseid > 0)
            {
                AddParameter("@courseid", SqlDbType.SmallInt, 0, Courseid);
            }            
            if (Branchid > 0)
            {
                AddParameter("@branchid", SqlDbType.SmallInt, 0, Branchid);
            }
            // Semester uses > -1, so semester 0 is a real value that gets sent, while a course,
            // branch or section of 0 is omitted. For example, Semesterid 0 adds @semesterid=0 and
            // -1 leaves it out.
            if (Semesterid > -1)
            {
                AddParameter("@semesterid", SqlDbType.SmallInt, 0, Semesterid);
            }            
            if (Sectionid > 0)
            {
                AddParameter("@sectionid", SqlDbType.SmallInt, 0, Sectionid);
            }
            // The date range is all-or-nothing. Both bounds must be non-empty, so a from-date with
            // an empty to-date sends neither.
            if (Fromdate != string.Empty && Todate != string.Empty)
            {
                AddParameter("@fromdate", SqlDbType.VarChar,20, Fromdate);
                AddParameter("@todate", SqlDbType.VarChar, 20, Todate);
            }
           
            FillDataSet("uspgetsyllabuscoverage");

            return DsCAP;
        }

        /// <summary>
        /// Takes no parameters. It returns dt after SetToDataTable runs uspgetalumnihistorymasters.
        /// </summary>
        public DataTable GetAlumniMasters()
        {
            CmdCAP = new SqlCommand();            
            CmdCAP.CommandText = "uspgetalumnihistorymasters";
            SetToDataTable();
            return dt;
        }
        public DataSet GetAlumniHistory(string RollNo, out string ErrMsg) 
        {

            // Clearing ErrorMessage before FillDataSet means ErrMsg, copied from it afterwards,
            // never reports a message left by an earlier call.
            ErrorMessage = string.Empty;
            ErrMsg = string.Empty;

            CmdCAP = new SqlCommand();
            AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
           
            FillDataSet("uspgetstudentalumnihistory");

            ErrMsg = ErrorMessage;
            return DsCAP;

        }

        /// <summary>
        /// Searches alumni history and returns dt. Course, batch and branch are sent only when
        /// positive. Location, company, higher course and college are sent when 0 or more, so
        /// passing -1 omits those and 0 is sent.
        /// </summary>
        public DataTable GetAlumniHistory(char PresentStatus, int CourseId, int Batch, int BranchId, int CompanyId, int LocationId, int HigherCourseId,int CollegeId,double StartExperience,double EndExperience,
                                           double StartSalary,double EndSalary)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@presentstatus", SqlDbType.Char, 1, PresentStatus);
            if(CourseId>0)
            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            if(Batch>0)
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            if (BranchId > 0)
                AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            if (LocationId >= 0)
                AddParameter("@locationid", SqlDbType.SmallInt, 0, LocationId);

            // Status 'W' selects the company, experience and salary filters. Any other status
            // sends higher course and college instead. The four range bounds are always sent
            // together as Real.
            if (PresentStatus == 'W')
            {
                if (CompanyId >= 0)
                    AddParameter("@companyid", SqlDbType.SmallInt, 0, CompanyId);
                
                AddParameter("@startexperience", SqlDbType.Real, 0, StartExperience);
                AddParameter("@endexperience", SqlDbType.Real, 0, EndExperience);
                AddParameter("@startsalary", SqlDbType.Real, 0, StartSalary);
                AddParameter("@endsalary", SqlDbType.Real, 0, EndSalary);
            }
            else
            {
                if (HigherCourseId >= 0)
                    AddParameter("@almcourseid", SqlDbType.SmallInt, 0, HigherCourseId);

                if (CollegeId >= 0)
                    AddParameter("@collegeid", SqlDbType.SmallInt, 0, CollegeId);
            }
            

            CmdCAP.CommandText = "uspgetalumnihistory";

            SetToDataTable();
            return dt;
        }

        public string InsertUpdateAlumniHistory(int SerialNo, int StudentId, char PresentStatus,int CompanyId, string CompanyName, int DesignationId, string Designation,
                                    double Experience, double Package, int CourseId, string CourseName,int CollegeId,string CollegeName, 
                                    int LocationId, string LocationName, string JoinDate,int UserId)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            // The mode comes from SerialNo: 0 inserts and anything else updates. For example, 0
            // gives 'I' and 17 gives 'U'.
            char Mode = SerialNo == 0 ? 'I' : 'U';
            AddParameter("@mode", SqlDbType.Char, 1, Mode);
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            AddParameter("@studentid", SqlDbType.Int, 0, StudentId);
            AddParameter("@presentstatus", SqlDbType.Char, 1, PresentStatus);
            // For status 'W', each id is always sent, and its free-text name is added only when
            // that id is 0. For example, CompanyId 0 sends both @companyid=0 and @companyname.
            if (PresentStatus == 'W')
            {
                AddParameter("@companyid", SqlDbType.SmallInt, 0, CompanyId);
                if (CompanyId == 0)
                {
                    AddParameter("@companyname", SqlDbType.VarChar, 100, CompanyName);
                }
                AddParameter("@designationid", SqlDbType.SmallInt, 0, DesignationId);
                if (DesignationId == 0)
                {
                    AddParameter("@designation", SqlDbType.VarChar, 50, Designation);
                }

                AddParameter("@experience", SqlDbType.Real, 0, Experience);
                AddParameter("@package", SqlDbType.Real, 0, Package);

            }
            else if (PresentStatus == 'S')
            {
                // Status 'S' follows the same pattern for course and college. A status other than
                // 'W' or 'S' sends neither block, only location, join date and user.
                AddParameter("@courseid", SqlDbType.SmallInt, 0, CourseId);
                if (CourseId == 0)
                {
                    AddParameter("@coursename", SqlDbType.VarChar, 50, CourseName);
                }
                AddParameter("@collegeid", SqlDbType.SmallInt, 0, CollegeId);
                if (CollegeId == 0)
                {
                    AddParameter("@collegename", SqlDbType.VarChar, 100, CollegeName);
                }
            }
            // Location is sent for every status, with its name added only when LocationId is 0.
            AddParameter("@locationid", SqlDbType.SmallInt, 0, LocationId);
            if (LocationId == 0)
            {
                AddParameter("@locationname", SqlDbType.VarChar,100, LocationName);
            }
            // JoinDate is a string bound to a SmallDateTime parameter. An unconvertible value
            // raises an exception when the command runs, which the catch below turns into
            // ErrorMessage.
            AddParameter("@joindate", SqlDbType.SmallDateTime, 0, JoinDate);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
             
                
            CmdCAP.CommandText = "uspinsertupdatealumnihistory";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            


            // Runs the single procedure in its own transaction. The message is recorded before the
            // rollback is attempted.
            using (ConCAP = new SqlConnection(ConStrng))
            {

                try
                {
                    ConCAP.Open();
                    //start a transaction
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.ExecuteNonQuery();
                    //commit the transaction
                    tranCAP.Commit();
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
            
        }

        public string DeleteAlumniHistory(int SerialNo)
        {
            CmdCAP = new SqlCommand();            
            // Delete goes through the same procedure as InsertUpdateAlumniHistory, with mode 'D'
            // and only the serial number.
            AddParameter("@mode", SqlDbType.Char,1,'D');
            AddParameter("@serialno", SqlDbType.Int, 0, SerialNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspinsertupdatealumnihistory");
            
            return ErrorMessage;
        }
        /// <summary>
        /// Asks uspgetnoofholidays for the count between two dates and returns it, or 0 when
        /// nothing comes back.
        /// </summary>
        public int GetNoOfHolidays(string FromDate, string ToDate)
        {
            int NoOfDays = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime,0,ToDate);
            AddParameter("@noofdays", SqlDbType.Int,0,0);
            // Seeded with 0 and switched to InputOutput so that the procedure can write the count
            // back into this parameter.
            CmdCAP.Parameters["@noofdays"].Direction = ParameterDirection.InputOutput;

            SqlCommandExecution(CommandType.StoredProcedure, "uspgetnoofholidays");
            // Reads the shared CmdCAP after SqlCommandExecution returns, so it relies on that
            // helper having run this same command. A DBNull result leaves the count at 0.
            if (CmdCAP.Parameters["@noofdays"].Value != DBNull.Value)
            {
                NoOfDays = Convert.ToInt32(CmdCAP.Parameters["@noofdays"].Value);
            }
            return NoOfDays;
        }

        /// <summary>
        /// Always sends subject, sessional and section. Section goes as TinyInt. The method returns
        /// DsCAP.
        /// </summary>
        public DataSet GetSubjectSessionalAssignments(int SubjectId,int InternalId,int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@subjectid", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@internalid", SqlDbType.SmallInt, 0, InternalId);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            FillDataSet("uspgetsubjectinternalassignments");

            return DsCAP;
        }

        /// <summary>
        /// Saves an assignment with uspsavesubjectinternalassignment, bulk-copies its student rows
        /// into tblStudentsAssignmentsDetails and moves any attached file. All three steps succeed
        /// or the database part rolls back.
        /// </summary>
        public string InsertUpdateSubjectSessionalAssignment(int Id, int SubjectId, int FacultyId, int InternalId, int SectionId, string Assignment, string DueDate,string FileName,DataTable DTStudents)
        {
            ErrorMessage = string.Empty;


            string Extention = string.Empty;
            string SourceFile;
            // Only the file's extension is stored in @attachments. For "ajax\notes.pdf" the mapped
            // path ends in notes.pdf and Extention becomes ".pdf". With no file it stays empty.
            if (FileName != string.Empty)
            {
                SourceFile = HttpContext.Current.Server.MapPath("tempphotos//") + FileName.Replace("ajax\\", "");
                Extention = Path.GetExtension(SourceFile);

            }
           
            CmdCAP = new SqlCommand();
            // Id 0 means insert ('I'); any other Id updates that assignment ('U').
            AddParameter("@mode", SqlDbType.Char,1, Id == 0 ? 'I' : 'U');
            AddParameter("@id", SqlDbType.Int,0, Id);
            AddParameter("@assignment", SqlDbType.VarChar,500, Assignment);
            AddParameter("@facultyid", SqlDbType.SmallInt,0, FacultyId);
            AddParameter("@subjectid", SqlDbType.SmallInt,0, SubjectId);
            AddParameter("@duedate", SqlDbType.SmallDateTime,0, DueDate);
            AddParameter("@internalid", SqlDbType.TinyInt, 0, InternalId);
            AddParameter("@attachments", SqlDbType.VarChar, 200, Extention);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            // @id is InputOutput so that an insert can return the new assignment number in it.
            CmdCAP.Parameters["@id"].Direction = ParameterDirection.InputOutput;
           
                CmdCAP.CommandText = "uspsavesubjectinternalassignment";
            CmdCAP.CommandType = CommandType.StoredProcedure;
            
            using (ConCAP = new SqlConnection(ConStrng))
            {

                try
                {
                    
                    ConCAP.Open();

                    //start a transaction
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteNonQuery();
                    //get assignmentno
                    if (Id == 0)
                    {
                        // On insert, the returned id replaces 0 and is stamped into each student
                        // row's anumber column, which links the copied rows to the new assignment.
                        // If it comes back DBNull, Id stays 0 and the rows get 0.
                        if (CmdCAP.Parameters["@id"].Value != DBNull.Value)
                        {
                            Id = Convert.ToInt32(CmdCAP.Parameters["@id"].Value);
                        }

                        //save students
                        foreach (DataRow dr in DTStudents.Rows)
                        {
                            dr["anumber"] = Id;
                        }

                        DTStudents.AcceptChanges();
                    }

                   
                        // Runs for inserts and updates alike. On update the rows are copied as
                        // given, so the caller must already have set anumber. CheckConstraints
                        // makes the server enforce table constraints during the copy, and rows go
                        // in batches of 60.
                        SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                        sbc.BatchSize = 60;
                        sbc.DestinationTableName = "tblStudentsAssignmentsDetails";
                        sbc.WriteToServer(DTStudents);
                   

                    // The file is moved after the rows are written but before the commit, and an
                    // error from SaveMultipleFiles rolls back the assignment and its rows. For
                    // example, Id 15 with notes.pdf becomes Assignments/Assig_15.pdf.
                    if (FileName != string.Empty && FileName != string.Empty)
                        ErrorMessage = SaveMultipleFiles(new string[] { "Assignments" }, new string[] { FileName }, new string[] { "Assig_" + Id.ToString() });

                    
                    if (ErrorMessage == string.Empty)
                    {
                        //commit the transaction
                        tranCAP.Commit();
                    }
                    else
                    {
                        tranCAP.Rollback();
                    }
                    
                    
                   
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }
        /// <summary>
        /// Returns dt with the detail rows of one assignment number.
        /// </summary>
        public DataTable GetSubjectAssignmentDetails(int AssignmentNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@anumber", SqlDbType.Int,0, AssignmentNo);            
            CmdCAP.CommandText = "uspgetsubjectassignmentdetails";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// Replaces every detail row of one assignment. The delete and the bulk copy of DTMarks
        /// share a transaction, so a failed copy restores the old rows. An empty DTMarks commits
        /// with the rows removed.
        /// </summary>
        public string SaveSubjectAssignmentMarks(int AssignmentNo, DataTable DTMarks)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();

            // For AssignmentNo 15 the command is "delete from tblStudentsAssignmentsDetails where
            // anumber=15". DTMarks rows must carry the same anumber to replace them.
            CmdCAP.CommandText = "delete from tblStudentsAssignmentsDetails where anumber=" + AssignmentNo;
            CmdCAP.CommandType = CommandType.Text;

            using (ConCAP = new SqlConnection(ConStrng))
            {

                try
                {

                    ConCAP.Open();

                    //start a transaction
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    
                    CmdCAP.ExecuteNonQuery();

                    SqlBulkCopy sbc = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints, tranCAP);
                    sbc.BatchSize = 60;
                    sbc.DestinationTableName = "tblStudentsAssignmentsDetails";
                    sbc.WriteToServer(DTMarks);
                    
    
                        //commit the transaction
                    tranCAP.Commit();
                  



                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Records a student's response through uspSaveStudentResponse and moves the attached file
        /// under the returned response number. The file move and the database write commit or roll
        /// back together.
        /// </summary>
        public string SaveStudentsResponse(int ANumber, string RollNo, string FileName, string Remarks)
        {
            ErrorMessage = "";


            string Extention = string.Empty;
            string SourceFile;
            if (FileName != string.Empty)
            {
                SourceFile = HttpContext.Current.Server.MapPath("tempphotos//") + FileName.Replace("ajax\\", "");
                Extention = Path.GetExtension(SourceFile);

            }

            CmdCAP = new SqlCommand();
            AddParameter("@ANumber", SqlDbType.Int,0, ANumber);
            AddParameter("@RollNo", SqlDbType.VarChar,15, RollNo);
            // @RNumber starts at 0 and is read back as the new response number once the procedure
            // runs.
            AddParameter("@RNumber", SqlDbType.Int,0, 0);
            AddParameter("@Attachments", SqlDbType.VarChar,200, Extention);
            AddParameter("@Notes", SqlDbType.VarChar,200, Remarks);

            CmdCAP.Parameters["@rnumber"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspSaveStudentResponse";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            using (ConCAP = new SqlConnection(ConStrng))
            {

                try
                {

                    ConCAP.Open();

                    //start a transaction
                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteNonQuery();

                    
                    //save attachments
                    int RNumber = 0;
                    if (CmdCAP.Parameters["@rnumber"].Value != DBNull.Value)
                    {
                         RNumber = Convert.ToInt32(CmdCAP.Parameters["@rnumber"].Value);
                    }
                    // The file is saved only for a positive response number. An empty FileName
                    // makes SaveMultipleFiles skip the entry and return empty, so the commit still
                    // happens. For example, RNumber 8 with answer.docx becomes
                    // responses/resp_8.docx.
                    if (ErrorMessage == string.Empty && RNumber > 0)
                        ErrorMessage = SaveMultipleFiles(new string[] { "responses" }, new string[] { FileName }, new string[] { "resp_"+RNumber.ToString() });

                    // A non-empty message from the file step rolls back the response row as well.
                    if (ErrorMessage == string.Empty)
                    {
                        //commit the transaction
                        tranCAP.Commit();
                    }
                    else
                    {
                        tranCAP.Rollback();
                    }



                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        public DataSet GetSessionalMarks(int SubjectId,int Sectionid,int SessionalId,out string TableName,out string ErrMsg)
        {
            ErrMsg = string.Empty;
            TableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@subjectid", SqlDbType.SmallInt,0, SubjectId);
            AddParameter("@section", SqlDbType.TinyInt,0, Sectionid);
            AddParameter("@sessionalid", SqlDbType.TinyInt,0, SessionalId);
            AddParameter("@tablename", SqlDbType.VarChar, 50, string.Empty);
            // Seeded with an empty string and sized 50, so the name written back is capped at 50
            // characters.
            CmdCAP.Parameters["@tablename"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspgetsessionalmarks");


            if (CmdCAP.Parameters["@tablename"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@tablename"].Value.ToString();
            }

            ErrMsg = ErrorMessage;
            return DsCAP;
        }

        public string DeleteSubjectAssignment(int AssignmentNo)
        {
            
            CmdCAP = new SqlCommand();
            // Deletes through the save procedure with mode 'D', sending only @id.
            AddParameter("@mode", SqlDbType.Char, 1, 'D');
            AddParameter("@id", SqlDbType.Int, 0, AssignmentNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspsavesubjectinternalassignment");
            return ErrorMessage;
            
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Moves uploaded temp files to their destinations. The three arrays are parallel by index
        /// and DestinationFolder's length drives the loop, so the other two must be at least as
        /// long. Returns empty when every entry succeeds or is skipped.
        /// </summary>
        private string SaveMultipleFiles(string[] DestinationFolder, string[] SourceFileName, string[] DestinationFileName)
        {
            string ErrMsg = string.Empty;
            try
            {
                for (int i = 0; i < DestinationFolder.Length; i++)
                {
                    // Entries with an empty source or destination name are skipped and are not
                    // treated as errors.
                    if (SourceFileName[i] != string.Empty && DestinationFileName[i] != string.Empty)
                    {
                        // The "ajax\" segment is stripped from the mapped path, so
                        // "ajax\notes.pdf" resolves to a file named notes.pdf inside tempphotos.
                        string SourceFilePath = HttpContext.Current.Server.MapPath("tempphotos//" + SourceFileName[i]).Replace("ajax\\", "");
                        string Extention = Path.GetExtension(SourceFilePath);
                        if (File.Exists(SourceFilePath))
                        {
                            // The destination is the mapped folder plus the new base name. The
                            // source's extension is appended when copying.
                            string DestinationFileNameWithPath = HttpContext.Current.Server.MapPath(DestinationFolder[i] + "//" + DestinationFileName[i]).Replace("ajax\\", "");
                            // Copying overwrites any existing file with that name, and deleting
                            // the temp file afterwards makes this a move.
                            File.Copy(SourceFilePath, DestinationFileNameWithPath + Extention, true);
                            File.Delete(SourceFilePath);
                        }
                        else
                        {
                            // A missing source sets the message, but the loop continues, so with
                            // several entries only the last message survives.
                            ErrMsg = "File doesn't exists";
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception ends the loop and returns a prefixed message. Entries already
                // moved stay at their destinations.
                ErrMsg = "Error while file saving:" + e.Message;
            }
            return ErrMsg;
        }
        #endregion
    }
}
