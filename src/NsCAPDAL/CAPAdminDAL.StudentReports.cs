using System;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    #region CAPAdminDAL
    /// <summary>
    /// Dal contains all the methods for Admin portal
    /// </summary>
    public partial class CAPAdminDAL : IDisposable
    {
        #region Public Functions
        /// <summary>
        /// Function to get fee report for given course and branch
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="FeeTypeId">Fee type Id</param>
        /// <param name="SeatType">Sseat Type</param>
        /// <param name="Section">Section</param>
        /// <param name="YearId">Year Id</param>
        /// <param name="Batch">Batch</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GetFeeReport(int CourseId, int BranchId, int SemesterId, int FeeTypeId, int SeatType, int Section, int YearId, int Batch, bool ExcludeScholar)
        {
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
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@SeatType", SqlDbType.TinyInt, 0, SeatType);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            AddParameter("@excludescholars", SqlDbType.Bit, 0, ExcludeScholar);
            FillDataSet("uspGetFeeReport");
            return DsCAP;
        }
        /// <summary>
        /// Function to show student's master attendance from given date
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="NoOfDays">No of Days</param>
        /// <param name="NoOfWorkingDays">No Of WOrking Days Output Parameter</param>
        /// <returns>Datatable containing result</returns>
        public DataTable ShowStudentMasterAttendance(int CourseId, int BranchId, int SemesterId, int Section, string FromDate, string ToDate, int NoOfDays, out int NoOfWorkingDays)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@FromDate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@ToDate", SqlDbType.SmallDateTime, 0, ToDate);
            AddParameter("@NoOfDays", SqlDbType.TinyInt, 0, NoOfDays);
            AddParameter("@NoOfWorkingDays", SqlDbType.SmallInt, 0, 0);
            CmdCAP.Parameters["@NoOfWorkingDays"].Direction = ParameterDirection.Output;
            CmdCAP.CommandText = "uspGetStudentsMasterAttendance";
            SetToDataTable();
            NoOfWorkingDays = Convert.ToInt16(CmdCAP.Parameters["@NoOfWorkingDays"].Value);
            return dt;
        }
        /// <summary>
        /// Fundtion to show monthly attendance batch wise
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="MonthNYear">MonthNYear</param>
        /// <param name="NoOfBatches">No of Batches Output Parameter</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowMonthlyAttendance(int CourseId, int BranchId, int SemesterId, int Section, string MonthNYear, out int NoOfBatches)
        {
            NoOfBatches = 1;//1 batch should appear in batch wise attendance because report will be generated atleast if that batch exist
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            if (MonthNYear != "-")
            {
                AddParameter("@MonthNYear", SqlDbType.Char, 7, MonthNYear);
            }
            AddParameter("@NoOfBatches", SqlDbType.TinyInt, 0, null);
            CmdCAP.Parameters["@NoOfBatches"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetPastAttendance");
            if (CmdCAP.Parameters["@NoOfBatches"].Value != DBNull.Value)
            {
                NoOfBatches = Convert.ToInt16(CmdCAP.Parameters["@NoOfBatches"].Value);
            }
            return DsCAP;
        }
        /// <summary>
        /// Fundtion to show monthly attendance batch wise
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="MonthNYear">MonthNYear</param>
        /// <param name="NoOfBatches">No of Batches Output Parameter</param>
        /// <param name="Category">Cast Category Filter</param>
        /// <param name="Scholarship">Scholarship Filter</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowMonthlyAttendance(int CourseId, int BranchId, int SemesterId, int Section, string MonthNYear, out int NoOfBatches, string Category, bool Scholarship)
        {
            NoOfBatches = 1;//1 batch should appear in batch wise attendance because report will be generated atleast if that batch exist
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            if (MonthNYear != "-")
            {
                AddParameter("@MonthNYear", SqlDbType.Char, 7, MonthNYear);
            }
            AddParameter("@NoOfBatches", SqlDbType.TinyInt, 0, null);
            if (Category != "-")
            {
                AddParameter("@Category", SqlDbType.VarChar, 5, Category);
            }
            if (Scholarship)
            {
                AddParameter("@Scholarship", SqlDbType.Bit, 0, Scholarship);
            }
            CmdCAP.Parameters["@NoOfBatches"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetPastAttendance");
            if (CmdCAP.Parameters["@NoOfBatches"].Value != DBNull.Value)
            {
                NoOfBatches = Convert.ToInt16(CmdCAP.Parameters["@NoOfBatches"].Value);
            }
            return DsCAP;
        }
        /// <summary>
        /// Function to show students who have attendance deficIency
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowShortageAttendance(int CourseId, int BranchId, int SemesterId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            FillDataSet("uspGetShortageAttendance");
            return DsCAP;
        }
        /// <summary>
        /// Function to ShowStudent Present Performance by roll number
        /// </summary>
        /// <param name="RollNo">Roll Number</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentPresentPerformance(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentPresentPerformance");
            return DsCAP;
        }
        /// <summary>
        /// Function to show student past performance by Roll Number
        /// </summary>
        /// <param name="RollNo">Rollnumber</param>
        /// <param name="ExamSystem">Output parameter</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentPastPerformance(string RollNo, out char ExamSystem)
        {
            ExamSystem = 'M';
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@examsystem", SqlDbType.Char, 1, string.Empty);
            CmdCAP.Parameters["@examsystem"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetStudentPastPerformance");
            if (CmdCAP.Parameters["@examsystem"].Value != DBNull.Value)
            {
                ExamSystem = Convert.ToChar(CmdCAP.Parameters["@examsystem"].Value);
            }
            return DsCAP;
        }
        /// <summary>
        /// Function to show student past performance by Roll Number
        /// </summary>
        /// <param name="RollNo">RollNumber</param>
        /// <param name="MarksTableName">Output parameter</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentPastPerformance(string RollNo, out string MarksTableName)
        {
            MarksTableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@MarksTableName", SqlDbType.VarChar, 50, string.Empty);
            CmdCAP.Parameters["@MarksTableName"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetStudentPastPerformance");
            if (CmdCAP.Parameters["@MarksTableName"].Value != DBNull.Value)
            {
                MarksTableName = CmdCAP.Parameters["@MarksTableName"].Value.ToString();
            }
            return DsCAP;
        }
        /// <summary>
        /// Function to show student past performance by roll number
        /// </summary>
        /// <param name="RollNo">Roll Number</param>
        /// <param name="MarksTableName">MArks Table Name</param>
        /// <param name="ExamSystem">Exam System Paramater</param>
        /// <returns></returns>
        public DataSet ShowStudentPastPerformance(string RollNo, out string MarksTableName, out char ExamSystem)
        {
            MarksTableName = string.Empty;
            ExamSystem = 'M';
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@MarksTableName", SqlDbType.VarChar, 50, string.Empty);
            AddParameter("@examsystem", SqlDbType.Char, 1, string.Empty);
            CmdCAP.Parameters["@MarksTableName"].Direction = ParameterDirection.InputOutput;
            CmdCAP.Parameters["@examsystem"].Direction = ParameterDirection.InputOutput;
            FillDataSet("uspGetStudentPastPerformance");
            if (CmdCAP.Parameters["@MarksTableName"].Value != DBNull.Value)
            {
                MarksTableName = CmdCAP.Parameters["@MarksTableName"].Value.ToString();
            }
            if (CmdCAP.Parameters["@examsystem"].Value != DBNull.Value)
            {
                ExamSystem = Convert.ToChar(CmdCAP.Parameters["@examsystem"].Value);
            }
            return DsCAP;
        }
        /// <summary>
        /// Function to show student profile
        /// </summary>
        /// <param name="RollNo">RollNumber</param>
        /// <param name="IsCurrentStudent">Output parameter taking status based on existence</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentProfile(string RollNo, out bool IsCurrentStudent)
        {
            IsCurrentStudent = true;
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@IsCurrentStudent", SqlDbType.Bit, 0, null);
            CmdCAP.Parameters["@IsCurrentStudent"].Direction = ParameterDirection.Output;
            FillDataSet("uspShowStudentProfile");
            if (CmdCAP.Parameters["@IsCurrentStudent"].Value != DBNull.Value)
            {
                IsCurrentStudent = Convert.ToBoolean(CmdCAP.Parameters["@IsCurrentStudent"].Value);
            }
            return DsCAP;
        }
        /// <summary>
        /// Function to Generate Progress Report
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="ExamId">Exam Id</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GenerateProgressReport(int CourseId, int BranchId, int SemesterId, int Section, int ExamId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            FillDataSet("uspGenerateProgressReport");
            return DsCAP;
        }
        /// <summary>
        /// Function to Generate Progress Report
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="ExamIds">Exam Id's</param>
        /// <param name="UpToDate">UTo Date</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GenerateProgressReport(int CourseId, int BranchId, int SemesterId, int Section, string ExamIds, string UpToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ExamIds", SqlDbType.VarChar, 30, ExamIds);
            if (UpToDate != "")
            {
                AddParameter("@UpToDate", SqlDbType.VarChar, 11, UpToDate);
            }
            FillDataSet("uspGenerateProgressReport");
            return DsCAP;
        }
        /// <summary>
        /// Function to Generate Progress Report
        /// </summary>
        /// <param name="RollNo">Roll Number</param>
        /// <param name="ExamIds">Exam IDs</param>
        /// <param name="UpToDate">Up to Date</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GenerateProgressReport(string RollNo, string ExamIds, string UpToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ExamIds", SqlDbType.VarChar, 30, ExamIds);
            AddParameter("@UpToDate", SqlDbType.VarChar, 11, UpToDate);
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGenerateProgressReport");
            return DsCAP;
        }
        /// <summary>
        /// Function to show class attendance
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="NoOfBatches">Parameter of No of Batches</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowClassAttendance(int CourseId, int BranchId, int SemesterId, int Section, string FromDate, string ToDate, out int NoOfBatches)
        {
            NoOfBatches = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            AddParameter("@NoOfBatches", SqlDbType.SmallInt, 0, null);
            CmdCAP.Parameters["@NoOfBatches"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetClassAtendance", 300);
            if (CmdCAP.Parameters["@NoOfBatches"].Value != DBNull.Value)
            {
                NoOfBatches = Convert.ToInt16(CmdCAP.Parameters["@NoOfBatches"].Value);
            }
            return DsCAP;
        }
        /// <summary>
        /// Function to show student's attendance for given month
        /// </summary>
        /// <param name="RollNo">Roll Number</param>
        /// <param name="MonthNYear">Month And Year</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentAttendance(string RollNo, string MonthNYear)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            if (MonthNYear != "")
            {
                AddParameter("@MonthNYear", SqlDbType.Char, 7, MonthNYear);
            }
            FillDataSet("uspGetStudentMonthlyAttendance");
            return DsCAP;
        }
        /// <summary>
        /// Function to show student attendance by roll no
        /// </summary>
        /// <param name="RollNo">RollNo</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentAttendance(string RollNo, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataSet("uspGetStudentAttendance");
            return DsCAP;
        }
        /// <summary>
        /// Function to show student's attendance for given month
        /// </summary>
        /// <param name="RollNo">Roll Number</param>
        /// <param name="MonthNYear">Month And Year</param>
        /// <param name="DetailedAttendanceAlso">Boolean to display detailed attendance</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentAttendance(string RollNo, string MonthNYear, bool DetailedAttendanceAlso)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@MonthNYear", SqlDbType.Char, 7, MonthNYear);
            AddParameter("@DetailedAttendanceAlso", SqlDbType.Bit, 0, DetailedAttendanceAlso);
            FillDataSet("uspGetStudentMonthlyAttendance");
            return DsCAP;
        }
        /// <summary>
        /// Function to show subject attendance
        /// </summary>
        /// <param name="SubjectId">Subject Id</param>
        /// <param name="Section">Section</param>
        /// <param name="MonthNYear">Month And Year</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowSubjectAttendance(int SubjectId, int Section, string MonthNYear)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            if (MonthNYear != "")
            {
                AddParameter("@MonthNYear", SqlDbType.Char, 7, MonthNYear);
            }
            FillDataSet("uspGetSubjectMonthlyAttendance");
            return DsCAP;
        }
        /// <summary>
        /// Function to show attendance on given period by basis of subject
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <param name="SubjectId">Subject Id</param>
        /// <param name="NoOfBatches">No of Batches Output Parameter</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowSubjectAttendance(int CourseId, int BranchId, int SemesterId, int Section, string FromDate, string ToDate, int SubjectId, out int NoOfBatches)
        {
            NoOfBatches = 0;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            AddParameter("@NoOfBatches", SqlDbType.SmallInt, 0, null);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            CmdCAP.Parameters["@NoOfBatches"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetClassAtendance");
            if (CmdCAP.Parameters["@NoOfBatches"].Value != DBNull.Value)
            {
                NoOfBatches = Convert.ToInt16(CmdCAP.Parameters["@NoOfBatches"].Value);
            }
            return DsCAP;
        }
        /// <summary>
        /// Function to show attendance of given day
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="SubjectId">Subject Id</param>
        /// <param name="FromDate">From Date</param>
        /// <param name="ToDate">To Date</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowSubjectAttendance(int CourseId, int BranchId, int SemesterId, int Section, int SubjectId, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, Section);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            FillDataSet("uspGetAttendanceOnDay");
            return DsCAP;
        }
        /// <summary>
        /// Function to GenerateStudent rank by using following details..
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="ExamId">Exam Id</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GenerateStudentRank(int CourseId, int BranchId, int SemesterId, int Section, int ExamId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ExamId", SqlDbType.TinyInt, 0, ExamId);
            FillDataSet("uspGenerateRank");
            return DsCAP;
        }
        /// <summary>
        /// Function to Show Student Backlogs by Using Roll No
        /// </summary>
        /// <param name="RollNo">RollNumber</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentBacklogs(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetStudentBacklogs");
            return DsCAP;
        }
        /// <summary>
        /// Function to Show Student Backlogs by Using Roll No
        /// </summary>
        /// <param name="RollNo"></param>
        /// <param name="SemesterId"></param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentBacklogs(string RollNo, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            FillDataSet("uspGetStudentBacklogs");
            return DsCAP;
        }
        /// <summary>
        /// Function to show students backlogs
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="SemesterId">Semester Id</param>
        /// <param name="Section">Section</param>
        /// <param name="ShowSemester">Show Semester Filter</param>
        /// <param name="Batch">Batch Filter</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentsBacklogs(int CourseId, int BranchId, int SemesterId, int Section, int ShowSemester, int Batch)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            if (SemesterId >= 0)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            if (ShowSemester >= 0)
            {
                AddParameter("@ShowSemester", SqlDbType.TinyInt, 0, ShowSemester);
            }
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            FillDataSet("uspGetStudentsBacklogs");
            return DsCAP;
        }
        /// <summary>
        /// Function to show students backlogs
        /// </summary>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="BacklogSemester">Backlog Semester</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowSemesterBacklogs(int BranchId, int BacklogSemester)
        {
            CmdCAP = new SqlCommand();
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            AddParameter("@ShowSemester", SqlDbType.TinyInt, 0, BacklogSemester);
            FillDataSet("uspGetStudentsBacklogs");
            return DsCAP;
        }
        /// <summary>
        /// Function to show details to backlogs entry
        /// </summary>
        /// <param name="RollNo">Roll Number</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowDetailsToBacklogsEntry(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            FillDataSet("uspGetDetailsForBacklogs");
            return DsCAP;
        }
        /// <summary>
        /// Function to save student backlogs subject wise
        /// </summary>
        /// <param name="DeleteQuery">Delete Query</param>
        /// <param name="DtBackLogs">Backlogs Data Table</param>
        /// <returns>string bened with error message</returns>
        public string SaveStudentBacklogs(string DeleteQuery, DataTable DtBackLogs)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = DeleteQuery;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandType = CommandType.Text;
                    CmdCAP.ExecuteNonQuery();
                    if (DtBackLogs.Rows.Count > 0)
                    {
                        SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                        bulkCopy.BatchSize = 10;
                        bulkCopy.DestinationTableName = "tblFailedStudents";
                        bulkCopy.WriteToServer(DtBackLogs);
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
        /// Function to Get Search Results based on search word
        /// </summary>
        /// <param name="SearchWord">Search Word</param>
        /// <param name="StartRow">Start Row Number</param>
        /// <param name="TotalRows">Total Rows output Parameter</param>
        /// <returns>Datatable containing result</returns>
        public DataTable GetSearchResults(string SearchWord, int StartRow, out int TotalRows)
        {
            TotalRows = 0;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "UspGetGeneralSearch";
            AddParameter("@SearchWord", SqlDbType.VarChar, 100, SearchWord);
            AddParameter("@startindex", SqlDbType.Int, 0, StartRow);
            AddParameter("@totalrows", SqlDbType.Int, 0, 0);
            CmdCAP.Parameters["@totalrows"].Direction = ParameterDirection.InputOutput;
            SetToDataTable();
            if (CmdCAP.Parameters["@totalrows"].Value != DBNull.Value)
            {
                TotalRows = Convert.ToInt32(CmdCAP.Parameters["@totalrows"].Value);
            }
            return dt;
        }
        /// <summary>
        /// Function to Students Search for given word
        /// </summary>
        /// <param name="SearchWord">Search Word</param>
        /// <returns>Datatable containing result</returns>
        public DataTable StudentsSearch(string SearchWord)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "UspGetGeneralSearch";
            AddParameter("@SearchWord", SqlDbType.VarChar, 100, SearchWord);
            AddParameter("@SearchBy", SqlDbType.Char, 1, "S");
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Function to get students cast category wise
        /// </summary>
        /// <param name="AdmissionYear">AdmissionYear</param>
        /// <param name="CourseId">Course ID</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GetCategoryStudents(int AdmissionYear, int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@AdmissionYear", SqlDbType.SmallInt, 0, AdmissionYear);
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.SmallInt, 0, CourseId);
            }
            FillDataSet("uspGetCategoryStudents");
            return DsCAP;
        }
        /// <summary>
        /// Function to get admission register for given conditions
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="Year">Year</param>
        /// <param name="EntryType">Entry Type</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GetAdmissionRegister(int CourseId, int BranchId, int Year, string EntryType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            }
            AddParameter("@EntryType", SqlDbType.VarChar, 10, EntryType);
            AddParameter("@Year", SqlDbType.SmallInt, 0, Year);
            FillDataSet("uspGetAdmissionRegister");
            return DsCAP;
        }
        /// <summary>
        /// Function to get admission register about specified student
        /// </summary>
        /// <param name="RollNo">Roll Number</param>
        /// <returns>Datatable containing result</returns>
        public DataTable GetAdmissionRegister(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 15, RollNo);
            CmdCAP.CommandText = "uspGetAdmissionRegister";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// Function to get collefe strength branch wise detailed breakup
        /// </summary>
        /// <param name="IsByCasteWise">Is By Caste Wise</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GetCollegeStrength(bool IsByCasteWise)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@IsByCasteCategory", SqlDbType.Bit, 0, IsByCasteWise);
            FillDataSet("uspGetCollegeStrength");
            return DsCAP;
        }
        /// <summary>
        /// Function to get collefe strength branch wise detailed breakup
        /// </summary>
        /// <returns>Dataset containing result</returns>
        public DataSet GetCollegeStrength()
        {
            CmdCAP = new SqlCommand();
            FillDataSet("uspGetCollegeStrength");
            return DsCAP;
        }
        /// <summary>
        /// Function to get scholarship defaulters
        /// </summary>
        /// <param name="CourseId">Course Id</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="Batch">Batch</param>
        /// <param name="Category">Category</param>
        /// <param name="AcademicYear">Academic Year</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GetScholarshipDefaulters(int CourseId, int BranchId, int Batch, string Category, int AcademicYear)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            if (Category != "" && Category != "-")
            {
                AddParameter("@Category", SqlDbType.VarChar, 10, Category);
            }
            AddParameter("@searchby", SqlDbType.Char, 1, 'B');
            AddParameter("@batch", SqlDbType.SmallInt, 0, Batch);
            if (AcademicYear > 0)
            {
                AddParameter("@academicyear", SqlDbType.SmallInt, 0, AcademicYear);
            }
            FillDataSet("uspGetScholarshipDefaulters");
            return DsCAP;
        }
        /// <summary>
        /// Function to get scholarship defaulters
        /// </summary>
        /// <param name="Category">Category</param>
        /// <param name="AcademicYear">Academic Year</param>
        /// <returns>Dataset containing result</returns>
        public DataSet GetScholarshipDefaulters(string Category, int AcademicYear)
        {
            CmdCAP = new SqlCommand();
            if (Category != "" && Category != "-")
            {
                AddParameter("@Category", SqlDbType.VarChar, 10, Category);
            }
            AddParameter("@searchby", SqlDbType.Char, 1, 'C');
            if (AcademicYear > 0)
            {
                AddParameter("@academicyear", SqlDbType.SmallInt, 0, AcademicYear);
            }
            FillDataSet("uspGetScholarshipDefaulters");
            return DsCAP;
        }
        /// <summary>
        /// Function to get list of student's Fees due
        /// </summary>
        /// <param name="CourseId">Course ID</param>
        /// <param name="SemesterId">Semester ID</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="FeeTypeId">Fee Type Id</param>
        /// <param name="SeatType">Seat Type</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentsDuesList(int CourseId, int SemesterId, int BranchId, int FeeTypeId, char SeatType)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (SemesterId > -1)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            if (FeeTypeId > 0)
            {
                AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            }
            if (SeatType != 'A' && SeatType != '0')
            {
                AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            }
            FillDataSet("uspGetStudentFeesDues");
            return DsCAP;
        }
        /// <summary>
        /// Function to get list of student's Fees due
        /// </summary>
        /// <param name="CourseId">Course ID</param>
        /// <param name="SemesterId">Semester ID</param>
        /// <param name="BranchId">Branch Id</param>
        /// <param name="FeeTypeId">Fee Type Id</param>
        /// <param name="SeatType">Seat Type</param>
        /// <param name="Batch">Batch</param>
        /// <param name="YearId">Year Id</param>
        /// <returns>Dataset containing result</returns>
        public DataSet ShowStudentsDuesList(int CourseId, int SemesterId, int BranchId, int FeeTypeId, char SeatType, int Batch, int YearId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (SemesterId > -1)
            {
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            }
            if (BranchId > 0)
            {
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            }
            if (FeeTypeId > 0)
            {
                AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);
            }
            if (SeatType != 'A' && SeatType != '0')
            {
                AddParameter("@SeatType", SqlDbType.Char, 1, SeatType);
            }
            if (Batch > 0)
            {
                AddParameter("@Batch", SqlDbType.SmallInt, 0, Batch);
            }
            if (YearId > 0)
            {
                AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            }
            FillDataSet("uspGetStudentFeesDues");
            return DsCAP;
        }
        #endregion
    }
    #endregion
}
