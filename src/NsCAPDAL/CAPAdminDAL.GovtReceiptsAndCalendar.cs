using System;
using System.Data.SqlClient;
using System.Data;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        ///  This will get the GovtManagementStudents
        /// </summary>
        /// <param name="CourseId">int type</param>
        /// <param name="BranchId">int type</param>
        /// <param name="SemesterId">int type</param>
        /// <param name="ErrMsg">Out parameter</param>
        public DataSet GetManagementStudents(int CourseId, int BranchId, int SemesterId, out string ErrMsg, char AdmissionType)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@AdmissionType", SqlDbType.Char, 1, AdmissionType);
            FillDataSet("uspGetStudentByAdmissionType");
            ErrMsg = ErrorMessage;
            return DsCAP;
        }

        /// <summary>
        /// This Method will saves the Govt Management Students tution Fee 
        /// </summary>
        /// <param name="StrStudentIds">string type</param>
        /// <param name="StrAmounts">string type</param> 
        /// <returns>now be a string</returns>
        public string SaveManagementStudentsTutionFee(string StrStudentIds, string StrAmounts, int FeeTypeId)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@StrStudentIds", SqlDbType.VarChar, 200, StrStudentIds);
            AddParameter("@StrAmounts", SqlDbType.VarChar, 500, StrAmounts);
            AddParameter("@FeeTypeId", SqlDbType.TinyInt, 0, FeeTypeId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveManagementTutionFee");
            return ErrorMessage;
        }

        /// <summary>
        ///   This will Inserts the Data into Govt Tution Fee receipts
        /// </summary>
        /// <param name="SerialNo">Int type</param>
        /// <param name="RecDate">string type</param>
        /// <param name="TotalAmount">Int type</param>
        /// <param name="RefNo">string type</param>
        /// <param name="dtStudents">DataTable type</param>
        /// <param name="DDNo">string type</param>
        /// <param name="DDDate">string type</param>
        /// <param name="Bank">string type</param>
        /// <param name="ScholarshipType">char type</param>
        /// <param name="UserId">int type</param>
        /// <returns>now be a string</returns>
        public string InsertGovtReceipts(int SerialNo, string RecDate, int TotalAmount, string RefNo, DataTable dtStudents, string DDNo, string DDDate, string Bank,
                                        char ScholarshipType, int UserId)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@RecDate", SqlDbType.VarChar, 11, RecDate);
            AddParameter("@TotalAmount", SqlDbType.Int, 0, TotalAmount);
            AddParameter("@RefNo", SqlDbType.VarChar, 20, RefNo);
            AddParameter("@DDNo", SqlDbType.VarChar, 15, DDNo);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate);
            AddParameter("@Bank", SqlDbType.VarChar, 30, Bank);
            AddParameter("@ScholarshipType", SqlDbType.Char, 1, ScholarshipType);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {

                    ConCAP.Open();
                    CmdCAP.Connection = ConCAP;
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Transaction = tranCAP;


                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspInsertUpdateGovtReceipt";
                    CmdCAP.ExecuteNonQuery();
                    if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                    {
                        SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                    }
                    foreach (DataRow row in dtStudents.Rows)
                    {
                        row["SerialNo"] = SerialNo;
                    }
                    dtStudents.AcceptChanges();
                    SqlBulkCopy objbulkcopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers, tranCAP);
                    objbulkcopy.BatchSize = 1;
                    objbulkcopy.DestinationTableName = "tblGovtReceiptDetails";
                    objbulkcopy.WriteToServer(dtStudents);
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
        /// This will update the Govt Receipts
        /// </summary>
        /// <param name="SerialNo">int type</param>
        /// <param name="RecDate">string type</param>
        /// <param name="TotalAmount">int type</param>
        /// <param name="RefNo">string type</param>
        /// <param name="DDNo">string type</param>
        /// <param name="DDDate">string type</param>
        /// <param name="Bank">string type</param>
        /// <param name="UpdateQuery">string type</param>
        /// <param name="DtNewReceipts">Datatable type</param>
        /// <param name="UserId">int type</param>
        /// <returns>now be a string</returns>
        public string UpdateGovtReceipts(int SerialNo, string RecDate, int TotalAmount, string RefNo, string DDNo, string DDDate, string Bank,
                                        string UpdateQuery, DataTable DtNewReceipts, int UserId)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@RecDate", SqlDbType.VarChar, 11, RecDate);
            AddParameter("@TotalAmount", SqlDbType.Int, 0, TotalAmount);
            AddParameter("@RefNo", SqlDbType.VarChar, 20, RefNo);
            AddParameter("@DDNo", SqlDbType.VarChar, 15, DDNo);
            AddParameter("@DDDate", SqlDbType.VarChar, 11, DDDate);
            AddParameter("@Bank", SqlDbType.VarChar, 30, Bank);
            AddParameter("@userid", SqlDbType.SmallInt, 0, UserId);
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    CmdCAP.Connection = ConCAP;
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspInsertUpdateGovtReceipt";

                    CmdCAP.ExecuteNonQuery();

                    if (UpdateQuery != "")
                    {
                        CmdCAP.Parameters.Clear();
                        CmdCAP.CommandType = CommandType.Text;
                        CmdCAP.CommandText = UpdateQuery;
                        CmdCAP.ExecuteNonQuery();
                    }
                    if (DtNewReceipts.Rows.Count > 0)
                    {
                        SqlBulkCopy objbulkcopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.FireTriggers, tranCAP);
                        objbulkcopy.BatchSize = 1;
                        objbulkcopy.DestinationTableName = "tblGovtReceiptDetails";
                        objbulkcopy.WriteToServer(DtNewReceipts);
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
        /// This will get the Govt Receipts
        /// </summary>
        /// <param name="RefNo"> its a string type</param>
        /// <param name="RecDate"> its a string type</param>
        /// <returns>now return type is a datatable</returns>
        public DataTable GetGovtReceipts(string RefNo, string RecDate)
        {
            CmdCAP = new SqlCommand();
            if (RefNo != "")
            {
                AddParameter("@RefNo", SqlDbType.VarChar, 20, RefNo);
            }
            if (RecDate != "")
            {
                AddParameter("@RecvdDate", SqlDbType.VarChar, 10, RecDate);
            }
            CmdCAP.CommandText = "uspGetGovtReceipts";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This is to fetch the List of Proceedings
        /// </summary>
        /// <param name="FromDate">its a string type</param>
        /// <param name="ToDate">its a string type</param>
        /// <returns>now return type is a datatable</returns>
        public DataTable GetProceedingsList(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@reporttype", SqlDbType.Char, 1, 'L');
            if (FromDate != string.Empty)
            {
                AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            }
            if (ToDate != string.Empty)
            {
                ToDate = ToDate + " 11:59 PM";
                AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            }
            CmdCAP.CommandText = "uspGetGovtReceipts";

            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This will get the Govt Receipts
        /// </summary>
        /// <param name="SerialNo">int type</param>
        /// <returns>Naw it returns a datatable</returns>
        public DataTable GetGovtReceiptDetails(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            CmdCAP.CommandText = "uspGetGovtReceiptDetails";

            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// This will get the Govt Recipit Details and used for Generate the Receipts (this method for reprints purpose)
        /// </summary>
        /// <param name="SerialNo">int type</param>
        /// <returns>Reprint of the Govt Receipts</returns>
        public DataTable GetGovtReceiptDetails(int SerialNo, bool ForReceiptGeneration)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.SmallInt, 0, SerialNo);
            AddParameter("@IsForReceiptGeneration", SqlDbType.Bit, 0, ForReceiptGeneration);
            CmdCAP.CommandText = "uspGetGovtReceiptDetails";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This will show the GovtReceipt Reports data
        /// </summary>
        /// <param name="BranchId">int type</param>
        /// <param name="SemesterId">int type</param>
        /// <returns>now it returns a dataset</returns>
        public DataSet ShowGovtReceiptsReport(int BranchId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            FillDataSet("uspGetGovtReceiptsReport");
            return DsCAP;
        }
        /// <summary>
        /// This will show the GovtReceipt Reports data by category
        /// </summary>
        /// <param name="BranchId">int type</param>
        /// <param name="SemesterId">int type</param>
        /// <param name="Category">string type</param>
        /// <returns>now returns a dataset</returns>
        public DataSet ShowGovtReceiptsReport(int BranchId, int SemesterId, string Category)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            if (Category != "-")
            {
                AddParameter("@Category", SqlDbType.VarChar, 10, Category);
            }
            FillDataSet("uspGetGovtReceiptsReport");
            return DsCAP;
        }
        /// <summary>
        /// This will Shows the GovtReceipt Reports
        /// </summary>
        /// <param name="ProceedingNo">string type</param>
        /// <returns>now it returns a datatable</returns>
        public DataTable ShowGovtReceiptsReport(string ProceedingNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@proceedingno", SqlDbType.VarChar, 50, ProceedingNo);
            CmdCAP.CommandText = "uspGetGovtReceiptsReport";
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// This will delete the GovtReceipts
        /// </summary>
        /// <param name="SerialNo">Int type</param>
        /// <param name="StudentId">Int type</param>
        /// <param name="DeleteMasteData">bool type</param>
        /// <param name="YearId">Int type</param>
        /// <returns>now be a string</returns>
        public string DeleteGovtStudentReceipt(int SerialNo, int StudentId, bool DeleteMasteData, int YearId, int FeeTypeId)
        {
            CmdCAP = new SqlCommand();
            string Query = "Delete From tblGovtReceiptDetails Where SerialNo=" + SerialNo + " And StudentId=" + StudentId + " And YearId=" + YearId + " And revenueid=" + FeeTypeId;
            if (DeleteMasteData)
                Query += " Delete From tblGovtReceipts Where SerialNo=" + SerialNo;
            SqlCommandExecution(CommandType.Text, Query);
            return ErrorMessage;
        }

        /// <summary>
        /// This will delete the GovtReceipts
        /// </summary>
        /// <param name="SerialNo">Int type</param>
        /// <returns>now be a string</returns>
        public string DeleteGovtReceipt(int SerialNo)
        {
            CmdCAP = new SqlCommand();
            string Query = "Delete From tblGovtReceipts Where SerialNo=" + SerialNo + " Delete From tblGovtReceiptDetails Where SerialNo=" + SerialNo;
            SqlCommandExecution(CommandType.Text, Query);
            return ErrorMessage;

        }

        /// <summary>
        /// This is to be Insert and Update the calendar
        /// </summary>
        /// <param name="Mode">char type</param>
        /// <param name="HolidayId">Int type</param>
        /// <param name="HolidayName">string type</param>
        /// <param name="HolidayDate">string type</param>
        /// <param name="NoOfDays">Int type</param>
        /// <returns>now be a string</returns>
        public string InsertUpdateHoliDay(char Mode, int HolidayId, string HolidayName, string HolidayDate, int NoOfDays)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@HoliDayId", SqlDbType.Int, 0, HolidayId);
            AddParameter("@HoliDayName", SqlDbType.VarChar, 100, HolidayName);
            AddParameter("@HolidayDate", SqlDbType.VarChar, 11, HolidayDate);
            AddParameter("@NoOfDays", SqlDbType.TinyInt, 0, NoOfDays);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHoliday");
            return ErrorMessage;
        }

        /// <summary>
        /// This will delete the Holiday
        /// </summary>
        /// <param name="HolidayId">Int type</param>
        /// <returns>now be a string</returns>
        public string DeleteHoliDay(int HolidayId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@HoliDayId", SqlDbType.Int, 0, HolidayId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateHoliday");
            return ErrorMessage;
        }

        /// <summary>
        /// This is to be Get the Holidays
        /// </summary>
        /// <returns>now be a Datatable</returns>
        public DataTable GetHolidaysList()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetHolidays";
            SetToDataTable();

            return dt;
        }

        /// <summary>
        /// This is to be Get the Holidays
        /// </summary>
        /// <param name="FromDate">string type</param> 
        /// <param name="ToDate">string type</param> 
        /// <returns>now be a Datatable</returns>
        public DataTable GetHolidaysList(string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@fromdate", SqlDbType.SmallDateTime, 0, FromDate);
            AddParameter("@todate", SqlDbType.SmallDateTime, 0, ToDate);
            CmdCAP.CommandText = "uspGetHolidays";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This is to be Insert the AcademicCalendar
        /// </summary>
        /// <param name="dtCalendar">DataTable type</param>
        /// <param name="semesterIds">string type</param>
        /// <returns>now be a string</returns>
        public string InsertAcademicCalendar(DataTable dtCalendar, string semesterIds)
        {
            ErrorMessage = "";
            foreach (char ch in semesterIds ?? string.Empty)
            {
                if (!char.IsDigit(ch) && ch != ',' && ch != ' ')
                {
                    ErrorMessage = "Invalid semester ids";
                    return ErrorMessage;
                }
            }
            try
            {
                using (ConCAP = new SqlConnection(ConStrng))
                {
                    ConCAP.Open();
                    CmdCAP = new SqlCommand();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = "DELETE FROM tblAcadamicCalender WHERE SemesterID In(" + semesterIds + ")";
                    CmdCAP.CommandType = CommandType.Text;
                    CmdCAP.ExecuteNonQuery();

                    SqlBulkCopy objbulkcopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objbulkcopy.BatchSize = 30;
                    objbulkcopy.BulkCopyTimeout = 15;
                    objbulkcopy.DestinationTableName = "tblAcadamicCalender";
                    objbulkcopy.WriteToServer(dtCalendar);
                    tranCAP.Commit();

                }
            }
            catch (Exception ex)
            {
                if (tranCAP != null && tranCAP.Connection != null)
                    tranCAP.Rollback();
                ErrorMessage = ex.Message;
            }
            return ErrorMessage;
        }

        /// <summary>
        /// This is to be Get the AcademicCalendar
        /// </summary>
        /// <param name="CourseId">int type</param>
        /// <param name="SemesterId">int type</param>
        /// <returns>now be a dataset</returns>
        public DataSet GetAcademicCalender(int CourseId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            if (SemesterId >= 0)
            {
                AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            }
            FillDataSet("uspGetAcademicCalender");
            return DsCAP;
        }

        /// <summary>
        /// This is to be Get the AcademicCalendar report
        /// </summary>
        /// <param name="CourseId">int type</param>
        /// <param name="AcademicYear">int type</param>
        /// <param name="ErrMsg">Out parameter</param>
        /// <returns>now be a datatable</returns>
        public DataTable GetAcademicCalenderReport(int CourseId, int AcademicYear, out string ErrMsg)
        {
            ErrMsg = "";
            CmdCAP = new SqlCommand();
            if (CourseId > 0)
            {
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            }
            if (AcademicYear > 0)
            {
                AddParameter("@academicyear", SqlDbType.SmallInt, 0, AcademicYear);
            }
            CmdCAP.CommandText = "uspgetacademiccalender_previous";

            SetToDataTable();
            ErrMsg = ErrorMessage;
            return dt;
        }

        /// <summary>
        /// This will delete the Academic Calendar
        /// </summary>
        /// <param name="SemesterId">Int type</param>
        /// <returns>now be a string</returns>
        public string DeleteAcademicCalender(int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteAcademicCalender");
            return ErrorMessage;
        }

        public DataTable GetAcademicCalendarByRollNo(string RollNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@RollNo", SqlDbType.VarChar, 10, RollNo);
            CmdCAP.CommandText = "uspGetAcademicCalenderByRollNo";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This is to be Insert Update class rooms
        /// </summary>
        /// <param name="SNo">Int type</param>
        /// <param name="RoomNo">string type</param>
        /// <param name="CourseId">int type</param>
        /// <param name="YearId">int type</param>
        /// <param name="SubjectType">char type</param>
        /// <param name="LabCodes">string type</param>
        /// <param name="Benches">int type</param>
        /// <param name="BenchRows">int type</param>
        /// <param name="BenchColumns">int type</param>
        /// <param name="BranchId">int type</param>
        /// <param name="OldRoomNo">string type</param>
        /// <param name="SectionId">int type</param>
        /// <returns>now be a string</returns>
        public string InsertUpdateClassRoom(int SNo, string RoomNo, int CourseId, int YearId, char SubjectType, string LabCodes,
                                             int Benches, int BenchRows, int BenchColumns, int BranchId, string OldRoomNo, int SectionId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SNo", SqlDbType.Int, 0, SNo);
            AddParameter("@RoomNo", SqlDbType.VarChar, 10, RoomNo);
            AddParameter("@CourseId", SqlDbType.Int, 0, CourseId);
            AddParameter("@YearId", SqlDbType.Int, 0, YearId);
            AddParameter("@SubjectType", SqlDbType.Char, 1, SubjectType);
            AddParameter("@LabCodes", SqlDbType.VarChar, 200, LabCodes);
            AddParameter("@Benches", SqlDbType.Int, 0, Benches);
            AddParameter("@BenchRows", SqlDbType.TinyInt, 0, BenchRows);
            AddParameter("@BenchColumns", SqlDbType.TinyInt, 0, BenchColumns);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@OldRoomNo", SqlDbType.VarChar, 10, OldRoomNo);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, SectionId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateClassRooms");
            return ErrorMessage;

        }

        /// <summary>
        /// This will get the class rooms
        /// </summary>
        /// <param name="SubjectType">char type</param>
        /// <returns>now be a datatable</returns>
        public DataTable GetClassRooms(char SubjectType)
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetClassRooms";
            AddParameter("@SubjectType", SqlDbType.Char, 1, SubjectType);
            CmdCAP.CommandType = CommandType.StoredProcedure;
            SetToDataTable();
            return dt;
        }
        /// <summary>
        /// This will show a lab rooms
        /// </summary>
        /// <returns>a Dataset</returns>
        public DataSet GetLabRooms()
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SubjectType", SqlDbType.Char, 1, 'L');
            CmdCAP.CommandType = CommandType.StoredProcedure;
            FillDataSet("uspGetClassRooms");
            return DsCAP;
        }
        /// <summary>
        /// This will delete the class rooms
        /// </summary>
        /// <param name="RoomId">Int typs</param>
        /// <param name="RoomNo">string type</param>
        /// <returns>now be a string</returns>
        public string DeleteClassRoom(int RoomId, string RoomNo)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SNo", SqlDbType.TinyInt, 0, RoomId);
            AddParameter("@RoomNo", SqlDbType.VarChar, 10, RoomNo);
            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteClassRoom");
            return ErrorMessage;
        }

        /// <summary>
        /// This will checking the Before Period/Section Update
        /// </summary>
        /// <param name="YearIds">string type</param>
        /// <param name="InvalidYearIds">out string</param>
        /// <returns>now be a string</returns>
        public string CheckingBeforePeriodsUpdate(string YearIds, out string InvalidYearIds)
        {
            InvalidYearIds = "";
            CmdCAP = new SqlCommand();

            AddParameter("@YearIds", SqlDbType.VarChar, 20, YearIds);
            CmdCAP.Parameters["@YearIds"].Direction = ParameterDirection.InputOutput;

            SqlCommandExecution(CommandType.StoredProcedure, "uspCheckingBeforePeriodsUpdate");

            InvalidYearIds = CmdCAP.Parameters["@YearIds"].Value.ToString();
            return ErrorMessage;
        }

        /// <summary>
        /// This will get the Periods By Branch
        /// </summary>
        /// <param name="YearId">int type</param>
        /// <param name="BranchId">int type</param>
        /// <returns>This method mainly used for changing Branch Wise Periods</returns>
        public DataSet GetPeriodsByBranch(int YearId, int BranchId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
            FillDataSet("uspGetPeriodsByBranch");
            return DsCAP;
        }


        public string InsertPeriods(int CourseId, string StrYearIds, DataTable dtPeriods, int NoOfPeriods, int BranchId)
        {
            ErrorMessage = string.Empty;
            int SNo;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                try
                {
                    CmdCAP = new SqlCommand();
                    CmdCAP.Transaction = tranCAP;
                    AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                    AddParameter("@YearIds", SqlDbType.VarChar, 50, StrYearIds);
                    AddParameter("@PeriodID", SqlDbType.SmallInt, 0, null);
                    AddParameter("@NoOfPeriods", SqlDbType.TinyInt, 0, NoOfPeriods);
                    AddParameter("@BranchId", SqlDbType.SmallInt, 0, BranchId);
                    CmdCAP.Parameters["@PeriodID"].Direction = ParameterDirection.Output;
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspDeletePeriods";
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.ExecuteScalar();

                    SNo = int.Parse(CmdCAP.Parameters["@PeriodID"].Value.ToString());
                    foreach (DataRow dtRow in dtPeriods.Rows)
                    {
                        dtRow["PeriodID"] = SNo;
                        SNo += 1;
                    }
                    dtPeriods.AcceptChanges();
                    SqlBulkCopy bulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bulkCopy.BatchSize = 10;
                    bulkCopy.BulkCopyTimeout = 15;
                    bulkCopy.DestinationTableName = "tblPeriods";
                    bulkCopy.WriteToServer(dtPeriods);
                    tranCAP.Commit();

                }
                catch (Exception ex)
                {
                    tranCAP.Rollback();
                    ErrorMessage = ex.Message;
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// This is Used for Student Timetable
        /// </summary>
        public DataSet GetPeriodsAndSubjects(int CourseId, int SemesterId, int BranchId, int Section)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            FillDataSet("uspGetPeriods");
            return DsCAP;
        }

        /// <summary>
        /// This is Used for Teaching Staff Timetable
        /// </summary>
        public DataSet GetPeriods(int CourseId, int SemesterId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            FillDataSet("uspGetPeriods");
            return DsCAP;
        }

        public DataSet GetPeriods(int YearId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, 0);
            AddParameter("@YearId", SqlDbType.TinyInt, 0, YearId);
            FillDataSet("uspGetPeriods");
            return DsCAP;
        }


        public string DeletePeriods(string DeleteQuery)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            SqlCommandExecution(CommandType.Text, DeleteQuery);
            return ErrorMessage;
        }

        /// <summary>
        /// This will get the modules for userpermissioons
        /// </summary>
        /// <returns>now be a datatable</returns>
        public DataTable GetModules()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetModules";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This will get the screens for userpermissioons
        /// </summary>
        /// <returns>now be a datatable</returns>
        public DataTable GetScreensByModule(int ModuleId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@ModuleId", SqlDbType.TinyInt, 0, ModuleId);
            CmdCAP.CommandText = "uspGetScreensByModule";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This will get the screens for userpermissioons
        /// </summary>
        /// <returns>now be a datatable</returns>
        public DataTable GetScreensByModule()
        {
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "uspGetScreensByModule";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This is for Save the Screens and Width
        /// </summary>
        /// <returns>now return type is a string</returns>
        public string SaveScreens(DataTable DtScreens)
        {
            ErrorMessage = string.Empty;
            CmdCAP = new SqlCommand();
            CmdCAP.CommandText = "delete from tblscreens";
            CmdCAP.CommandType = CommandType.Text;
            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.ExecuteNonQuery();

                    SqlBulkCopy bufScreens = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    bufScreens.DestinationTableName = "tblscreens";
                    bufScreens.WriteToServer(DtScreens);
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
        /// This will save the user levels with permissions 
        /// </summary>
        /// <param name="LevelId">int type</param>
        /// <param name="LevelName">string type</param>
        /// <param name="ModuleId">Int type</param>
        /// <param name="dtPermissions">Data table type</param>
        /// <returns>now be a string</returns>
        public string InsertUserLevelsAndPermissions(int LevelId, string LevelName, int ModuleId, DataTable dtPermissions)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@LevelId", SqlDbType.TinyInt, 0, LevelId);
            AddParameter("@LevelName", SqlDbType.VarChar, 50, LevelName);
            AddParameter("@ModuleId", SqlDbType.TinyInt, 0, ModuleId);
            CmdCAP.Parameters["@LevelId"].Direction = ParameterDirection.InputOutput;

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();
                    tranCAP = ConCAP.BeginTransaction();
                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;
                    CmdCAP.CommandText = "uspInsertUpdateUserLevel";
                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.ExecuteScalar();

                    if (LevelId == 0)
                    {
                        LevelId = int.Parse(CmdCAP.Parameters["@LevelId"].Value.ToString());
                        foreach (DataRow dtrow in dtPermissions.Rows)
                        {
                            dtrow["@LevelId"] = LevelId;
                        }
                        dtPermissions.AcceptChanges();
                    }
                    SqlBulkCopy objbulkcopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                    objbulkcopy.BatchSize = 50;
                    objbulkcopy.BulkCopyTimeout = 30;
                    objbulkcopy.DestinationTableName = "tblUserLevelsPermissions";
                    objbulkcopy.WriteToServer(dtPermissions);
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
        /// For Save the userlevel
        /// </summary>
        /// <param name="LevelId">int type</param>
        /// <param name="LevelName">string type</param>
        /// <returns>now be a string</returns>
        public string InsertUserLevel(int LevelId, string LevelName)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LevelId", SqlDbType.TinyInt, 0, LevelId);
            AddParameter("@LevelName", SqlDbType.VarChar, 50, LevelName);

            SqlCommandExecution(CommandType.StoredProcedure, "uspInsertUpdateUserLevel");
            return ErrorMessage;
        }

        /// <summary>
        /// For Delete the user level
        /// </summary>
        /// <param name="LevelId">int type</param>
        /// <returns>now be a string</returns>
        public string DeleteUserLevel(int LevelId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@LevelId", SqlDbType.TinyInt, 0, LevelId);

            SqlCommandExecution(CommandType.StoredProcedure, "uspDeleteUserLevel");
            return ErrorMessage;
        }

        /// <summary>
        /// This will get the user courses
        /// </summary>
        /// <param name="EmployeeId">int type</param>
        /// <returns>now be a datatable</returns>
        public DataTable GetUserCourses(int EmployeeId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            CmdCAP.CommandText = "uspGetEmployeeCourses";
            SetToDataTable();
            return dt;
        }

        /// <summary>
        /// This will get the user branches and Semesters
        /// </summary>
        /// <param name="EmployeeId">int type</param>
        /// <returns>now be a dataset</returns>
        public DataSet GetUserBranchesAndSemesters(int EmployeeId, int CourseId)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@CourseId", SqlDbType.SmallInt, 0, CourseId);
            FillDataSet("uspGetEmployeeBranchesAndSemesters");
            return DsCAP;
        }

    }
}
