/*
 * Reads and writes a class's daily attendance and faculty period adjustments through stored
 * procedures, sharing the partial class's command, connection, transaction and DataSet fields.
 * Every method first replaces CmdCAP with a new command and then adds parameters through
 * AddParameter, so no parameters carry over from an earlier call. The read methods pass a
 * procedure name to FillDataSet, return DsCAP, and copy back any output parameters such as a table
 * name or a batch count. The three transactional writes open their own connection and run several
 * steps on one transaction: a procedure that yields a serial number, then an insert or bulk copy,
 * and in two of them a recalculation procedure. They commit only when every step succeeds, and
 * they report failure through the returned ErrorMessage text instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL: IDisposable
    {
        public string UpdateDayAttendanceHeld(string TableName, string DOA, string InsertQuery, int NoOfPeriods, int CourseId, int BranchId, int SemesterId, int Section)
        {
            ErrorMessage = "";
            try
            {
                ConCAP = new SqlConnection(ConStrng);
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                CmdCAP = new SqlCommand();
                CmdCAP.Connection = ConCAP;
                CmdCAP.Transaction = tranCAP;
                CmdCAP.CommandType = CommandType.StoredProcedure;

                // Convert.ToDateTime parses with the current culture, so DOA must be in a format
                // that culture accepts. A parse failure here is caught and rolls back the
                // transaction already begun. DayOfWeek runs from Sunday as 0 to Saturday as 6,
                // which fits the TinyInt @DayId. MM-yyyy gives a two-digit month, a hyphen and a
                // four-digit year: exactly the seven characters of @MonthNYear.
                DateTime DtDate = Convert.ToDateTime(DOA);
                int DayId = (int)DtDate.DayOfWeek;
                string MonthNYear = DtDate.ToString("MM-yyyy");
                AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                // The date is re-sent in a fixed day/month/year layout of ten characters, so the
                // procedure gets the same layout whatever format DOA arrived in.
                AddParameter("@DOA", SqlDbType.VarChar, 10, DtDate.ToString("dd/MM/yyyy"));
                AddParameter("@NoOfPeriods", SqlDbType.TinyInt, 0, NoOfPeriods);
                AddParameter("@MonthNYear", SqlDbType.Char, 7, MonthNYear);
                // Sent as null and marked as output a few lines below, so the procedure supplies
                // the value.
                AddParameter("@SerialNo", SqlDbType.Int, 0, null);
                AddParameter("@IsStudentException", SqlDbType.Bit, 0, false);
                AddParameter("@DayId", SqlDbType.TinyInt, 0, DayId);
                CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.Output;
                CmdCAP.CommandText = "uspUpdateStudentMonthlyAttendance";
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.ExecuteNonQuery();
                long SerialNo = 0;
                // If the procedure returns a null serial, 0 is kept and is still passed to the
                // recalculation step.
                if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                {
                    SerialNo = Convert.ToInt64(CmdCAP.Parameters["@SerialNo"].Value);
                }
                // The parameters must be cleared before the command is reused for InsertQuery,
                // which runs with none. The recalculation parameters are then added to this same
                // command, which still carries the connection and transaction.
                CmdCAP.Parameters.Clear();
                CmdCAP.CommandType = CommandType.Text;
                CmdCAP.CommandText = InsertQuery;
                CmdCAP.ExecuteNonQuery();

                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                // Unlike the first step, this step sends the raw DOA string in an 11-character
                // field rather than the reformatted date.
                AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
                AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
                AddParameter("@Mode", SqlDbType.Char, 1, 'U');
                // This path sends false. UpdateStudentDayAttendance runs the same two procedures
                // with true.
                AddParameter("@IsStudentException", SqlDbType.Bit, 0, false);
                CmdCAP.Connection = ConCAP;
                CmdCAP.Transaction = tranCAP;
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "uspCalculateClassesHeldAndAttend";
                CmdCAP.ExecuteNonQuery();
                // The commit comes only after all three steps, so a failure in any of them leaves
                // none applied.
                tranCAP.Commit();
            }
            catch (Exception Ex)
            {
                ErrorMessage = Ex.Message;
                // A SqlTransaction's Connection becomes null after Commit or Rollback. This check
                // therefore skips a transaction that has already ended, such as one left in the
                // shared field by an earlier call when this call failed before BeginTransaction.
                if (tranCAP != null && tranCAP.Connection != null)
                {
                    tranCAP.Rollback();
                }
            }
            finally
            {
                if (ConCAP != null)
                {
                    ConCAP.Dispose();
                }
            }
            return ErrorMessage;
        }

        public DataSet GetStudentsDayAttendance(int CourseId, int BranchId, int SemesterId, int Section, string DOA, out string TableName)
        {
            TableName = "";
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 10, DOA);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetStudentsDayAttendance");
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            return DsCAP;
        }

        public DataSet GetStudentsDayAttendance(int CourseId, int BranchId, int SemesterId, int Section, string FromDate, string ToDate)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            AddParameter("@IsForGeneralReport", SqlDbType.Bit, 0, true);
            FillDataSet("uspGetStudentsDayAttendance");
            return DsCAP;
        }

        /// <summary>
        /// Saves per-student attendance for one date on one transaction. The monthly procedure runs
        /// with IsStudentException set and returns a serial, dtAttendance is bulk-copied into the
        /// table TableName plus _Attendance, and then the recalculation procedure runs with that
        /// serial. Returns an empty string on success, or the message after a rollback.
        /// </summary>
        public string UpdateStudentDayAttendance(string TableName, string DOA, DataTable dtAttendance, int CourseId, int BranchId, int SemesterId, int Section, int NoOfPeriods)
        {
            ErrorMessage = "";
            try
            {
                // The date is parsed before the connection opens, so an unparsable DOA fails
                // before any database work starts.
                DateTime DtDate = DateTime.Parse(DOA);
                int DayId=(int)DtDate.DayOfWeek;
                string MonthNYear=DtDate.ToString("MM-yyyy");

                ConCAP = new SqlConnection(ConStrng);
                CmdCAP = new SqlCommand();
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();                
                CmdCAP.Connection=ConCAP;
                CmdCAP.Transaction = tranCAP;
                AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                AddParameter("@DOA", SqlDbType.VarChar, 10, DtDate.ToString("dd/MM/yyyy"));
                AddParameter("@NoOfPeriods", SqlDbType.TinyInt, 0, NoOfPeriods);
                AddParameter("@MonthNYear", SqlDbType.Char, 7, MonthNYear);
                AddParameter("@SerialNo", SqlDbType.Int, 0, null);
                // Unlike UpdateDayAttendanceHeld, this call also sends the class identifiers to
                // the monthly procedure.
                AddParameter("@IsStudentException", SqlDbType.Bit, 0, 1);
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
                AddParameter("@DayId", SqlDbType.TinyInt, 0, DayId);
                CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.Output;
                CmdCAP.CommandText = "uspUpdateStudentMonthlyAttendance";
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.ExecuteNonQuery();
                long SerialNo = 0;
                if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                {
                    SerialNo = Convert.ToInt64(CmdCAP.Parameters["@SerialNo"].Value);
                }
                //-- for updating the attendance
                SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                // Rows are sent in batches of 60 with a 30-second timeout. Every batch shares
                // tranCAP, so a failure in any batch is rolled back together with the earlier
                // steps.
                BulkCopy.BatchSize = 60;
                BulkCopy.BulkCopyTimeout = 30;
                // The destination is derived from TableName: with TableName X, the rows go into
                // X_Attendance. No column mappings are set, so dtAttendance's columns map to that
                // table by ordinal position.
                BulkCopy.DestinationTableName = TableName + "_Attendance";
                BulkCopy.WriteToServer(dtAttendance);

                CmdCAP.Parameters.Clear();
                // The new command has no connection or transaction, so both are set again below
                // before it runs inside the open transaction.
                CmdCAP = new SqlCommand();
                AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
                AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
                AddParameter("@TableName", SqlDbType.VarChar, 50, TableName);
                AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
                AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
                AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
                AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
                AddParameter("@Mode", SqlDbType.Char, 1, 'U');
                // True here matches the flag sent to the monthly step above.
                AddParameter("@IsStudentException", SqlDbType.Bit, 0, true);
                CmdCAP.Connection = ConCAP;
                CmdCAP.Transaction = tranCAP;
                CmdCAP.CommandType = CommandType.StoredProcedure;
                CmdCAP.CommandText = "uspCalculateClassesHeldAndAttend";
                CmdCAP.ExecuteNonQuery();
                tranCAP.Commit();
            }
            catch(Exception Ex)
            {
                // The rollback happens before the message is recorded. The Connection check skips
                // a transaction that has already completed.
                if (tranCAP != null && tranCAP.Connection != null)
                {
                    tranCAP.Rollback();
                }
                ErrorMessage = Ex.Message;
            }
            finally
            {
                if (ConCAP != null)
                {
                    ConCAP.Dispose();
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Returns the DsCAP that FillDataSet fills from uspGetDetailsToFacultyAdjustments for the
        /// class and date, without requesting the batch count.
        /// </summary>
        public DataSet GetDetailsToFacultyAdjustments(int CourseId, int BranchId, int SemesterId, int Section, string DOA)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            FillDataSet("uspGetDetailsToFacultyAdjustments");
            return DsCAP;
        }

        public DataSet GetDetailsToFacultyAdjustments(int CourseId, int BranchId, int SemesterId, int Section, string DOA, out int NoOfBatches)
        {
            NoOfBatches = 1;
            CmdCAP = new SqlCommand();
            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            AddParameter("@NoOfBatches", SqlDbType.TinyInt, 0, null);
            CmdCAP.Parameters["@NoOfBatches"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetDetailsToFacultyAdjustments");
            if (CmdCAP.Parameters["@NoOfBatches"].Value != DBNull.Value)
            {
                NoOfBatches = Convert.ToInt16( CmdCAP.Parameters["@NoOfBatches"].Value);
            }
            return DsCAP;
        }

        public string SaveFacultyAdjustment(int SerialNo, int BranchId, int SemesterId, int Section, string DOA, DataTable dtSubjects, string StrPeriods, bool IsLabAdjustment)
        {
            ErrorMessage = "";
            char Mode = 'I';
            CmdCAP = new SqlCommand();
            // A positive SerialNo selects mode U, while 0 or a negative value selects I. For
            // example, a new adjustment passed with 0 runs in mode I; if the procedure writes back
            // 42, every subject row below is stamped 42.
            if (SerialNo > 0)
            {
                Mode = 'U';
            }
            AddParameter("@StrPeriods", SqlDbType.VarChar, 50, StrPeriods);
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt,0, SemesterId);
            AddParameter("@SectionId", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            AddParameter("@IsLabAdjustment", SqlDbType.Bit, 0, IsLabAdjustment);
            // InputOutput lets the existing serial go in for an update and the procedure's serial
            // come back for an insert.
            CmdCAP.Parameters["@SerialNo"].Direction = ParameterDirection.InputOutput;
            CmdCAP.CommandText = "uspSaveFacultyAdjustment";
            CmdCAP.CommandType = CommandType.StoredProcedure;

            // The parameters are built outside the try block; only the connection and database
            // work below is guarded, rolled back on failure and reported as text.
            try
            {
                ConCAP = new SqlConnection(ConStrng);
                ConCAP.Open();
                tranCAP = ConCAP.BeginTransaction();
                CmdCAP.Connection = ConCAP;
                CmdCAP.Transaction = tranCAP;
                CmdCAP.ExecuteNonQuery();
                if (CmdCAP.Parameters["@SerialNo"].Value != DBNull.Value)
                {
                    SerialNo = Convert.ToInt32(CmdCAP.Parameters["@SerialNo"].Value);
                }
                // When dtSubjects has no rows, there is nothing to stamp or copy, and only the
                // header procedure's work is committed.
                foreach (DataRow DrSubjects in dtSubjects.Rows)
                {
                    DrSubjects["SerialNo"] = SerialNo;
                }
                // AcceptChanges marks the stamped rows Unchanged and removes any rows marked
                // Deleted before the copy.
                dtSubjects.AcceptChanges();
                SqlBulkCopy BulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);
                // No column mappings are set, so dtSubjects' columns map to this table by ordinal
                // position.
                BulkCopy.DestinationTableName = "tblFacultyAdjustmentDetails";
                BulkCopy.WriteToServer(dtSubjects);
                tranCAP.Commit();
            }
            catch(Exception Ex)
            {
                if (tranCAP != null && tranCAP.Connection != null)
                {
                    tranCAP.Rollback();
                }
                ErrorMessage = Ex.Message;
            }
            finally
            {
                if (ConCAP != null)
                {
                    ConCAP.Dispose();
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Deletes through the same procedure in mode D, passing only the serial and the lab flag.
        /// It runs through SqlCommandExecution rather than the explicit transaction used by the
        /// save path, and returns whatever ErrorMessage holds afterwards.
        /// </summary>
        public string DeleteFacultyAdjustment(int SerialNo, bool IsLabAdjustment)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');
            AddParameter("@IsLabAdjustment",SqlDbType.Bit,0,IsLabAdjustment);
            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveFacultyAdjustment");
            return ErrorMessage;
        }

        /// <summary>
        /// Lists the adjustments for a date alone, with no class or faculty filter.
        /// </summary>
        public DataSet ShowFacultySubjectsOnDay(string DateOn)
        {
            CmdCAP = new SqlCommand();
            AddParameter("@DateOn", SqlDbType.VarChar, 11, DateOn);
            FillDataSet("uspGetDayFacultyAdjustments");
            return DsCAP;
        }

        /// <summary>
        /// Filters by class section and employee. ErrorMessage is cleared first, so returnMessage
        /// carries only what is set during this call's FillDataSet.
        /// </summary>
        public DataSet ShowFacultySubjectsOnDay(int BranchId, int SemesterId, int Section, string DOA, int EmployeeId, out string returnMessage)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            FillDataSet("uspGetFacultySubjectsOnDay");
            returnMessage = ErrorMessage;
            return DsCAP;
        }

        public DataSet ShowFacultySubjectsOnDay(int BranchId, int SemesterId, int Section, string DOA, int EmployeeId, out string returnMessage,out string TableName)
        {
            ErrorMessage = string.Empty;
            TableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetFacultySubjectsOnDayNew");
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            returnMessage = ErrorMessage;
            return DsCAP;
        }

        /// <summary>
        /// Substitute counterpart of the previous overload, with the same parameters and outputs;
        /// only the procedure called differs.
        /// </summary>
        public DataSet ShowFacultySubstituteSubjectsOnDay(int BranchId, int SemesterId, int Section, string DOA, int EmployeeId, out string returnMessage, out string TableName)
        {
            ErrorMessage = string.Empty;
            TableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);
            AddParameter("@EmployeeId", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;
            FillDataSet("uspGetFacultySubstituteSubjectsOnDay");
            if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
            }
            returnMessage = ErrorMessage;
            return DsCAP;
        }


        public DataSet ShowFacultyElectiveSubjectsOnDay(int CourseId, int BranchId, int SemesterId, string DOA, int EmployeeId, out string  returnMessage, out string TableName)
        {
            
            ErrorMessage = string.Empty;
            TableName = string.Empty;
            CmdCAP = new SqlCommand();
            AddParameter("@courseid",SqlDbType.TinyInt,0,CourseId);
            AddParameter("@branchid", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@doa", SqlDbType.SmallDateTime, 0, DOA);
            AddParameter("@facultyid", SqlDbType.SmallInt, 0, EmployeeId);
            AddParameter("@tablename", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@tablename"].Direction = ParameterDirection.Output;
            FillDataSet("uspgetfacultyelectivesubjects");
            if (CmdCAP.Parameters["@tablename"].Value != DBNull.Value)
            {
                TableName = CmdCAP.Parameters["@tablename"].Value.ToString();
            }
            returnMessage = ErrorMessage;
            return DsCAP;
        }


    }
}
