/*
 * Saves and deletes class attendance for a course, branch, semester and section, along with the
 * labs, electives, extra classes and topics covered on an attendance date. The save methods build
 * DataTables or batched SQL text in memory first. They then open a connection, start a
 * transaction, run deletes or updates, and push the tables with one reused SqlBulkCopy, committing
 * at the end. On failure they roll back and put the exception text in ErrorMessage. The shared
 * CmdCAP, ConCAP, tranCAP, DsCAP and ErrorMessage fields are reassigned by every call, so calls on
 * one instance must not overlap. Most methods return ErrorMessage, which is empty on success,
 * instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;

namespace NsCAPDAL
{
    public partial class CAPAdminDAL : IDisposable
    {
        /// <summary>
        /// Posts one day's faculty-entered attendance in three stages: a procedure call, an
        /// in-memory build, then one transaction. uspSaveAttendanceByFaculty returns a table-name
        /// prefix plus the existing period row (Tables[0]) and student rows (Tables[1]) for the
        /// date. StrPeriods, StrSubjects, StrSubjectTypes, StrStudents, StrBatches and
        /// StrSubjectIds are comma lists with a trailing comma, aligned by period or student index.
        /// StrStatus[j] holds student j's per-period statuses. If the date has no period row, new
        /// rows are bulk-inserted; otherwise an UPDATE batch is built.
        /// </summary>
        public string SaveAttendanceByFaculty(int CourseId, int BranchId, int SemesterId, int Section, string DOA, string StrPeriods, string StrSubjects, string StrStudents, string[] StrStatus, string StrStudentIds, string StrSubjectTypes, string StrBatches, string StrSubjectIds, string[] ArrExtraClassSubjects, string[] ArrECSerialNo, string[] ArrECStudentId, string[] ArrECAttendanceStatus, string[] ArrECNoOfPeriods, string[] ArrECSubjectTypes)
        {
            ErrorMessage = "";
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@DOA", SqlDbType.VarChar, 11, DOA);

            // The output parameter receives the prefix that "_AttendancePeriods" and "_Attendance"
            // are appended to for the two destination tables.
            AddParameter("@TableName", SqlDbType.VarChar, 50, null);
            CmdCAP.Parameters["@TableName"].Direction = ParameterDirection.Output;

            FillDataSet("uspSaveAttendanceByFaculty");

            // A failure in the procedure call skips every write, and the method returns that
            // message unchanged.
            if (ErrorMessage == "")
            {
                string TableName = "";

                if (CmdCAP.Parameters["@TableName"].Value != DBNull.Value)
                {
                    TableName = CmdCAP.Parameters["@TableName"].Value.ToString();
                }

                // Below, dt is used as the period row table (DOAttendance plus one column per
                // period) and dt1 as the student table (RollNo, DOAttendance, period columns).
                if (DsCAP != null)
                {
                    string[] ArrPeriod, ArrSubjects, ArrSubjectTypes, ArrStudents;
                    string[] ArrStudent;

                    DataTable dt = DsCAP.Tables[0];
                    DataTable dt1 = DsCAP.Tables[1];

                    StringBuilder sb;
                    DataRow drow;
                    // Stays 'I' when no period row exists yet for the date; the else branch
                    // switches it to 'U', which later picks bulk insert or the UPDATE batch.
                    char Mode = 'I';
                    string Value = "";
                    int i, j, len;
                    int PeriodCount;
                    string[] ArrBatch;

                    DataTable dt2, dt3;
                    string[] ArrSubjectId;

                    int CounterValue;
                    DataRow[] dr;
                    DataRow drow1;

                    DataTable dtECAttendance;
                    StringBuilder sbECAttendance;
                    bool ExtendedRecord;
                    int EAStudentId, EAPeriod;
                    string[] ECAttendance;
                    DataRow drECAttendance;

                    // Values for the generated UPDATE text are collected here and bound only at
                    // execution time, because CmdCAP.Parameters is cleared first.
                    List<SqlParameter> UpdateParameters = new List<SqlParameter>();
                    List<SqlParameter> ECParameters = new List<SqlParameter>();

                    ArrPeriod = StrPeriods.Split(',');
                    ArrSubjects = StrSubjects.Split(',');
                    ArrSubjectTypes = StrSubjectTypes.Split(',');
                    ArrStudents = StrStudents.Split(',');

                    sb = new StringBuilder();

                    // The trailing comma leaves an empty last element, so len is the real period
                    // count: "Period1,Period3," splits into 3 items and gives len 2.
                    len = ArrPeriod.Length - 1;

                    // No period row for the date means nothing is posted yet, so full rows are
                    // built for bulk insert.
                    if (dt.Rows.Count == 0)
                    {
                        drow = dt.NewRow();

                        drow["DOAttendance"] = DOA;

                        for (i = 0; i < len; i++)
                        {
                            // Lab periods are stored as the marker "-Lab-" and type "Z" periods as
                            // "-SPZ-"; any other type stores the subject text itself.
                            if (ArrSubjectTypes[i] == "L")
                            {
                                drow[ArrPeriod[i]] = "-Lab-";
                            }
                            else if (ArrSubjectTypes[i] == "Z")
                            {
                                drow[ArrPeriod[i]] = "-SPZ-";
                            }
                            else
                            {
                                drow[ArrPeriod[i]] = ArrSubjects[i];
                            }
                        }

                        dt.Rows.Add(drow);

                        drow = dt.Rows[0];

                        // Every column after the first that this save left empty gets "-". The
                        // update path later treats "-", "-Lab-" and "-SPZ-" as free periods that
                        // may still be posted.
                        for (j = 1; j < dt.Columns.Count; j++)
                        {
                            if (drow[j] == DBNull.Value)
                            {
                                drow[j] = "-";
                            }
                        }
                        dt.AcceptChanges();

                        // One row per student, bounded by Length - 1 because of the trailing
                        // comma. StrStatus[j] must line up with ArrStudents[j].
                        for (j = 0; j < ArrStudents.Length - 1; j++)
                        {
                            drow = dt1.NewRow();

                            drow["RollNo"] = ArrStudents[j];
                            drow["DOAttendance"] = DOA;

                            for (i = 0; i < len; i++)
                            {
                                ArrStudent = StrStatus[j].Split(',');

                                // A status of "E" leaves that period column unset in the new
                                // student row.
                                if (ArrStudent[i] != "E")
                                {
                                    drow[ArrPeriod[i]] = ArrStudent[i];
                                }
                            }

                            dt1.Rows.Add(drow);
                        }
                    }
                    else
                    {
                        // A period row already exists, so only its free periods may be filled; one
                        // UPDATE batch is built for the period row and every student.
                        drow = dt.Rows[0];

                        Mode = 'U';

                        // Convert style 106 writes day, month abbreviation and year separated by
                        // spaces, so hyphens in DOA are replaced to make the WHERE comparison
                        // match.
                        DOA = DOA.Replace('-', ' ');

                        UpdateParameters.Add(new SqlParameter("@DOAttendance", DOA));

                        if (len > 0)
                        {
                            sb.Append("Update " + TableName + "_AttendancePeriods Set ");

                            for (i = 0; i < len; i++)
                            {
                                drow[ArrPeriod[i]].ToString();

                                // If a selected period already holds a real subject, the method
                                // returns before any connection is opened, so nothing at all is
                                // saved for the day.
                                if (drow[ArrPeriod[i]] != DBNull.Value && drow[ArrPeriod[i]].ToString() != "-" && drow[ArrPeriod[i]].ToString() != "-Lab-" && drow[ArrPeriod[i]].ToString() != "-SPZ-")
                                {
                                    return "Already attendance posted to " + ArrPeriod[i] + " on " + DOA;
                                }

                                Value = ArrSubjects[i];

                                if (ArrSubjectTypes[i] == "L")
                                {
                                    Value = "-Lab-";
                                }
                                else if (ArrSubjectTypes[i] == "Z")
                                {
                                    Value = "-SPZ-";
                                }

                                // Indexing the name by period keeps every parameter in the batch
                                // unique.
                                UpdateParameters.Add(new SqlParameter("@PeriodValue" + i, Value));

                                // Assignments are comma-separated with no comma after the last:
                                // for len 2 this yields
                                // "Period1=@PeriodValue0,Period3=@PeriodValue1".
                                if (i < len - 1)
                                {
                                    sb.Append(ArrPeriod[i] + "=@PeriodValue" + i + ",");
                                }

                                else
                                {
                                    sb.Append(ArrPeriod[i] + "=@PeriodValue" + i);
                                }
                            }

                            sb.Append(" Where Convert(Varchar(11),DOAttendance,106)=@DOAttendance ");
                        }

                        // Each student adds its own UPDATE to the same batch. @Status{j}_{i} and
                        // @RollNo{j} carry the student index so names don't collide across
                        // statements.
                        for (j = 0; j < ArrStudents.Length - 1; j++)
                        {
                            if (len > 0)
                            {
                                sb.Append("Update " + TableName + "_Attendance Set ");

                                for (i = 0; i < len; i++)
                                {
                                    ArrStudent = StrStatus[j].Split(',');

                                    if (ArrStudent[i] != "E")
                                    {
                                        UpdateParameters.Add(new SqlParameter("@Status" + j + "_" + i, ArrStudent[i]));
                                    }

                                    if (i < len - 1)
                                    {
                                        if (ArrStudent[i] != "E")
                                        {
                                            sb.Append(ArrPeriod[i] + "=@Status" + j + "_" + i + ",");
                                        }
                                        else
                                        {
                                            // For "E", the column is assigned to itself. Its
                                            // stored value stays unchanged, yet the SET list keeps
                                            // one entry per period and its commas line up.
                                            sb.Append(ArrPeriod[i] + "=" + ArrPeriod[i] + ",");
                                        }
                                    }
                                    else
                                    {
                                        if (ArrStudent[i] != "E")
                                        {
                                            sb.Append(ArrPeriod[i] + "=@Status" + j + "_" + i);
                                        }
                                        else
                                        {
                                            sb.Append(ArrPeriod[i] + "=" + ArrPeriod[i]);
                                        }
                                    }
                                }

                                UpdateParameters.Add(new SqlParameter("@RollNo" + j, ArrStudents[j]));

                                sb.Append(" Where Convert(Varchar(11),DOAttendance,106)=@DOAttendance And RollNo=@RollNo" + j + " ");
                            }
                        }
                    }

                    //Labs Attendance

                    dt2 = new DataTable();
                    // No column mappings are added before bulk copy, so SqlBulkCopy maps by
                    // ordinal. The column order here must match tblLabsHeld, and the same holds
                    // for dt3 and dtECAttendance.
                    dt2.Columns.Add("SerialNo", Type.GetType("System.Int32"));
                    dt2.Columns.Add("DOL", Type.GetType("System.DateTime"));
                    dt2.Columns.Add("SubjectId", Type.GetType("System.Int16"));
                    dt2.Columns.Add("SectionId", Type.GetType("System.Byte"));
                    dt2.Columns.Add("BatchId", Type.GetType("System.Byte"));
                    dt2.Columns.Add("NoOfPeriods", Type.GetType("System.Byte"));
                    dt2.Columns.Add("FromPeriod", Type.GetType("System.Byte"));
                    dt2.Columns.Add("ToPeriod", Type.GetType("System.Byte"));

                    //Elective Held

                    dt3 = new DataTable();
                    dt3.Columns.Add("SubjectId", typeof(short));
                    dt3.Columns.Add("HeldDate", typeof(System.DateTime));
                    dt3.Columns.Add("PeriodNo", typeof(byte));
                    dt3.Columns.Add("SectionId", typeof(byte));

                    // Batches and subject ids are indexed by period position, like ArrPeriod and
                    // ArrSubjectTypes.
                    ArrBatch = StrBatches.Split(',');
                    ArrSubjectId = StrSubjectIds.Split(',');

                    // Counts the periods merged into the current lab row. It restarts at 1
                    // whenever a new subject/batch row is created.
                    CounterValue = 1;

                    for (i = 0; i < ArrSubjectTypes.Length - 1; i++)
                    {
                        // The first six characters of the period name are dropped and the rest
                        // must parse as the period number. This runs outside the try block, so a
                        // bad name throws to the caller instead of landing in ErrorMessage.
                        int PerdCount = Convert.ToInt16(ArrPeriod[i].Substring(6)); //This is for getting PeriodNo

                        if (ArrSubjectTypes[i] == "L")
                        {
                            // Lab periods are merged per subject and batch: for subject 12, batch
                            // 1 at periods 5, 6 and 7, one row gets FromPeriod 5, ToPeriod 7 and
                            // NoOfPeriods 3.
                            dr = dt2.Select("SubjectId=" + ArrSubjectId[i] + " And BatchId=" + ArrBatch[i]);

                            if (dr.Length == 0)
                            {
                                drow = dt2.NewRow();
                                drow["DOL"] = DOA;
                                drow["SubjectId"] = ArrSubjectId[i];
                                drow["SectionId"] = Section;
                                drow["BatchId"] = ArrBatch[i];
                                drow["NoOfPeriods"] = 1;
                                drow["FromPeriod"] = PerdCount;
                                drow["ToPeriod"] = PerdCount;
                                dt2.Rows.Add(drow);

                                CounterValue = 1;
                            }
                            else
                            {
                                CounterValue = CounterValue + 1;

                                dr[0]["NoOfPeriods"] = CounterValue;
                                dr[0]["ToPeriod"] = PerdCount;
                                dt2.AcceptChanges();
                            }
                        }
                        else if (ArrSubjectTypes[i] == "Z")
                        {
                            // Each elective period gets its own tblElectiveHeld row, with no
                            // merging.
                            drow1 = dt3.NewRow();
                            drow1["SubjectId"] = ArrSubjectId[i];
                            drow1["HeldDate"] = DOA;
                            drow1["PeriodNo"] = PerdCount;
                            drow1["SectionId"] = Section;
                            dt3.Rows.Add(drow1);
                        }
                    }

                    //ExtraClassAttendance

                    dtECAttendance = new DataTable();
                    dtECAttendance.Columns.Add("SerialNo", Type.GetType("System.Int32"));
                    dtECAttendance.Columns.Add("StudentId", Type.GetType("System.Int32"));
                    dtECAttendance.Columns.Add("AttendStatus", Type.GetType("System.Boolean"));

                    sbECAttendance = new StringBuilder();

                    ExtendedRecord = false;

                    if (ArrECSerialNo.Length > 0)
                    {
                        // EAStudentId walks the extra-class serial numbers and EAPeriod walks the
                        // students, so each class gets one attendance row per student.
                        for (EAStudentId = 0; EAStudentId < ArrECSerialNo.Length; EAStudentId++)
                        {
                            ExtendedRecord = true;

                            // Each class adds its own UPDATE setting HeldStatus=1, bound through
                            // @ECSerialNo{n}.
                            sbECAttendance.Append("Update tblExtraClassWork Set HeldStatus=1 Where SerialNo=@ECSerialNo" + EAStudentId + " ");
                            ECParameters.Add(new SqlParameter("@ECSerialNo" + EAStudentId, ArrECSerialNo[EAStudentId]));

                            for (EAPeriod = 0; EAPeriod < ArrECStudentId.Length; EAPeriod++)
                            {
                                // ArrECAttendanceStatus[student] lists one status per extra class,
                                // in ArrECSerialNo order. Only "P" counts as present: for serials
                                // 41 and 42, "P,A" stores true for 41 and false for 42.
                                ECAttendance = ArrECAttendanceStatus[EAPeriod].Split(',');

                                drECAttendance = dtECAttendance.NewRow();
                                drECAttendance["SerialNo"] = ArrECSerialNo[EAStudentId];
                                drECAttendance["StudentId"] = ArrECStudentId[EAPeriod];

                                if (ECAttendance[EAStudentId] == "P")
                                {
                                    drECAttendance["AttendStatus"] = true;
                                }
                                else
                                {
                                    drECAttendance["AttendStatus"] = false;
                                }

                                dtECAttendance.Rows.Add(drECAttendance);
                            }
                        }
                    }

                    // The connection opens only after every table is built, and all writes below
                    // share one transaction, so a failure in any step undoes them all.
                    using (ConCAP = new SqlConnection(ConStrng))
                    {
                        try
                        {
                            ConCAP.Open();

                            tranCAP = ConCAP.BeginTransaction();

                            // Drops the parameters left from the procedure call before the command
                            // is reused for plain SQL text.
                            CmdCAP.Parameters.Clear();
                            CmdCAP.Connection = ConCAP;
                            CmdCAP.Transaction = tranCAP;
                            CmdCAP.CommandType = CommandType.Text;

                            SqlBulkCopy ObjBulkCopy;

                            // One bulk copy object is tied to the transaction and reused, with its
                            // destination switched per table.
                            ObjBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);

                            ObjBulkCopy.BatchSize = 60;
                            ObjBulkCopy.BulkCopyTimeout = 30;

                            // Both modes are gated on dt1 having rows. In update mode dt1 holds
                            // the rows returned by the procedure, so the UPDATE batch runs only
                            // when the procedure returned student rows.
                            if (dt1.Rows.Count > 0)//Student attendance Report Generation
                            {
                                if (Mode == 'I')
                                {
                                    // The period row is written before the student rows.
                                    ObjBulkCopy.DestinationTableName = TableName + "_AttendancePeriods";

                                    ObjBulkCopy.WriteToServer(dt);

                                    ObjBulkCopy.ColumnMappings.Clear();

                                    ObjBulkCopy.DestinationTableName = TableName + "_Attendance";

                                    ObjBulkCopy.WriteToServer(dt1);
                                }
                                else if (Mode == 'U')
                                {
                                    CmdCAP.CommandText = sb.ToString();

                                    // The text is empty when len is 0, since no SET clause was
                                    // built.
                                    if (CmdCAP.CommandText != "")
                                    {
                                        CmdCAP.Parameters.AddRange(UpdateParameters.ToArray());
                                        CmdCAP.ExecuteNonQuery();
                                        CmdCAP.Parameters.Clear();
                                    }
                                }
                            }

                            //Insert Labs and Elective 

                            PeriodCount = 0;

                            if (dt2.Rows.Count > 0)
                            {
                                // The next serial is read inside the transaction: an empty table
                                // gives 1, and a maximum of 120 gives rows 121, 122 and so on.
                                CmdCAP.CommandText = "Select IsNull(Max(SerialNo)+1,1) From tblLabsHeld";

                                PeriodCount = (int)CmdCAP.ExecuteScalar();

                                foreach (DataRow dr2 in dt2.Rows)
                                {
                                    dr2["SerialNo"] = PeriodCount;
                                    PeriodCount++;
                                }

                                dt2.AcceptChanges();

                                ObjBulkCopy.ColumnMappings.Clear();

                                ObjBulkCopy.DestinationTableName = "tblLabsHeld";

                                ObjBulkCopy.WriteToServer(dt2);
                            }

                            if (dt3.Rows.Count > 0)
                            {
                                ObjBulkCopy.ColumnMappings.Clear();

                                ObjBulkCopy.DestinationTableName = "tblElectiveHeld";

                                ObjBulkCopy.WriteToServer(dt3);
                            }

                            //Insert into ExtraClassAttendance and mark the extra classes as held

                            if (dtECAttendance.Rows.Count > 0)
                            {
                                ObjBulkCopy.ColumnMappings.Clear();

                                ObjBulkCopy.DestinationTableName = "tblExtraClassAttendance";

                                ObjBulkCopy.WriteToServer(dtECAttendance);

                                if (ExtendedRecord)
                                {
                                    CmdCAP.CommandText = sbECAttendance.ToString();
                                    CmdCAP.Parameters.AddRange(ECParameters.ToArray());
                                    CmdCAP.ExecuteNonQuery();
                                }
                            }

                            tranCAP.Commit();
                        }
                        catch (Exception Ex)
                        {
                            // A completed transaction has a null Connection, so this check skips
                            // rollback when the transaction already finished.
                            if (tranCAP != null && tranCAP.Connection != null)
                            {
                                tranCAP.Rollback();
                            }
                            // Only failures from opening the connection onward are caught here.
                            ErrorMessage = Ex.Message;
                        }
                    }
                }
            }

            return ErrorMessage;
        }

        /// <summary>
        /// Replaces one class's attendance for a date using tables prepared by the caller.
        /// TableName names the periods table, and the student table name is derived by swapping
        /// "_attendanceperiods" for "_attendance". When DOA is given, that date's rows are deleted
        /// from both tables and a history row is written before the bulk inserts. When DOA is
        /// empty, rows are only appended.
        /// </summary>
        public string SaveAttendance(DataTable DtHeld, DataTable DtAbsentees, string TableName, string DOA, DataTable DtTopicsCovered, string Mode, int UserId)
        {
            ErrorMessage = string.Empty;
            string SearchDate;
            SqlBulkCopy ObjBulkCopy = null;

            object RetValue;
            int TopicSerialNo;
            StringBuilder SbUnitTopics;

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
                    // Lowercasing lets the lowercase Replace below find the suffix whatever casing
                    // the caller used.
                    TableName = TableName.ToLower();

                    if (DOA != string.Empty)
                    {
                        // The reformatted date is compared with Convert style 103 (dd/mm/yyyy)
                        // text, so it must come out in that form or the deletes match nothing.
                        SearchDate = General.IndianDateFormat(DateTime.Parse(General.DateConversion(DOA)));

                        // Both DELETE statements run as one command in the transaction, so the
                        // period and student rows for the date are cleared together.
                        CmdCAP.CommandText = "Delete From " + TableName + " Where Convert(Varchar(10),DOAttendance,103)='" + SearchDate + "' Delete From " + TableName.ToLower().Replace("_attendanceperiods", "_attendance") + " Where Convert(Varchar(10),DOAttendance,103)='" + SearchDate + "' ";
                        CmdCAP.ExecuteNonQuery();

                        // Logs the change with 'A', the first character of Mode and UserId. An
                        // empty Mode makes Substring throw, which rolls back the deletes.
                        CmdCAP.CommandText = "insert into tblecaphistory values('A',@HistoryMode," + UserId + ",dbo.ufngetindiantime())";
                        CmdCAP.Parameters.AddWithValue("@HistoryMode", Mode.Substring(0, 1));
                        CmdCAP.ExecuteNonQuery();
                    }

                    ObjBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);

                    ObjBulkCopy.BatchSize = 60;

                    ObjBulkCopy.DestinationTableName = TableName;

                    ObjBulkCopy.WriteToServer(DtHeld);

                    ObjBulkCopy.ColumnMappings.Clear();

                    ObjBulkCopy.DestinationTableName = TableName.Replace("_attendanceperiods", "_attendance");

                    ObjBulkCopy.WriteToServer(DtAbsentees);

                    // Topic rows with serialno 0 are new and get numbers from max+1. Other rows
                    // keep their numbers: those rows are deleted, then rewritten from the table.
                    if (DtTopicsCovered.Rows.Count > 0)
                    {
                        CmdCAP.CommandText = "select isnull(max(serialno)+1,1) from " + "tblunitscovered";

                        RetValue = CmdCAP.ExecuteScalar();

                        if (RetValue != null && RetValue != DBNull.Value)
                        {
                            TopicSerialNo = Convert.ToInt32(RetValue);
                            SbUnitTopics = new StringBuilder();
                            // The leading 0 keeps the IN list valid when every row is new. With a
                            // maximum of 57, rows [0, 12, 0] become [58, 12, 59] and the delete
                            // reads "in(0,12)".
                            SbUnitTopics.Append("delete from tblUnitsCovered where serialno in(0");

                            foreach (DataRow dr in DtTopicsCovered.Rows)
                            {
                                if (dr["serialno"].ToString() == "0")
                                {
                                    dr["SerialNo"] = TopicSerialNo;
                                    TopicSerialNo++;
                                }
                                else
                                {
                                    SbUnitTopics.Append("," + dr["serialno"].ToString());
                                }
                            }
                            SbUnitTopics.Append(")");

                            DtTopicsCovered.AcceptChanges();

                            CmdCAP.CommandText = SbUnitTopics.ToString();
                            CmdCAP.ExecuteNonQuery();

                            ObjBulkCopy.ColumnMappings.Clear();

                            ObjBulkCopy.DestinationTableName = "tblUnitsCovered";

                            ObjBulkCopy.WriteToServer(DtTopicsCovered);
                        }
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
        /// Does what SaveAttendance does for several tables in one transaction, using parallel
        /// arrays where index j pairs TableName, DtHeld, DtAbsentees and DtTopicsCovered. No
        /// history row is written here.
        /// </summary>
        public string SaveElectiveAttendance(DataTable[] DtHeld, DataTable[] DtAbsentees, string[] TableName, string DOA, DataTable[] DtTopicsCovered, int[] ArrSectionId)
        {
            ErrorMessage = string.Empty;
            int i, j;
            string SearchDate;

            SqlBulkCopy ObjBulkCopy = null;

            object RetValue;
            int TopicSerialNo;
            StringBuilder sbUnitTopics;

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

                    for (i = 0; i < TableName.Length; i++)
                    {
                        // The caller's array is lowercased in place, so the caller sees the
                        // lowercased names afterwards.
                        TableName[i] = TableName[i].ToLower();
                    }

                    if (DOA != string.Empty)
                    {
                        // Every table's rows for the date are deleted before any insert starts.
                        for (i = 0; i < TableName.Length; i++)
                        {
                            SearchDate = General.IndianDateFormat(DateTime.Parse(General.DateConversion(DOA)));

                            CmdCAP.CommandText = "Delete From " + TableName[i] + " Where Convert(Varchar(10),DOAttendance,103)='" + SearchDate + "' Delete From " + TableName[i].Replace("_attendanceperiods", "_attendance") + " Where Convert(Varchar(10),DOAttendance,103)='" + SearchDate + "' ";
                            CmdCAP.ExecuteNonQuery();
                        }
                    }

                    ObjBulkCopy = new SqlBulkCopy(ConCAP, SqlBulkCopyOptions.Default, tranCAP);

                    ObjBulkCopy.BatchSize = 60;

                    for (j = 0; j < TableName.Length; j++)
                    {
                        ObjBulkCopy.ColumnMappings.Clear();

                        ObjBulkCopy.DestinationTableName = TableName[j];
                        ObjBulkCopy.WriteToServer(DtHeld[j]);

                        ObjBulkCopy.ColumnMappings.Clear();

                        ObjBulkCopy.DestinationTableName = TableName[j].Replace("_attendanceperiods", "_attendance");
                        ObjBulkCopy.WriteToServer(DtAbsentees[j]);

                        // The serial maximum is re-read for each group inside the transaction, so
                        // rows added for earlier groups count. If group 0 added 58 and 59, group 1
                        // starts at 60.
                        if (DtTopicsCovered[j].Rows.Count > 0)
                        {
                            CmdCAP.CommandText = "select isnull(max(serialno)+1,1) from " + "tblunitscovered";

                            RetValue = CmdCAP.ExecuteScalar();

                            if (RetValue != null && RetValue != DBNull.Value)
                            {
                                TopicSerialNo = Convert.ToInt32(RetValue);
                                sbUnitTopics = new StringBuilder();
                                sbUnitTopics.Append("delete from tblUnitsCovered where serialno in(0");

                                foreach (DataRow dr in DtTopicsCovered[j].Rows)
                                {
                                    if (dr["serialno"].ToString() == "0")
                                    {
                                        dr["SerialNo"] = TopicSerialNo;
                                        TopicSerialNo++;
                                    }
                                    else
                                    {
                                        sbUnitTopics.Append("," + dr["serialno"].ToString());
                                    }
                                }
                                sbUnitTopics.Append(")");

                                DtTopicsCovered[j].AcceptChanges();

                                CmdCAP.CommandText = sbUnitTopics.ToString();
                                CmdCAP.ExecuteNonQuery();

                                ObjBulkCopy.ColumnMappings.Clear();

                                ObjBulkCopy.DestinationTableName = "tblUnitsCovered";

                                ObjBulkCopy.WriteToServer(DtTopicsCovered[j]);
                            }
                        }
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
        /// Deletes a class's attendance over a date range through uspdeleteclassattendance, inside
        /// a transaction. The subject and period parameters are sent only when positive; otherwise
        /// they are left out of the call.
        /// </summary>
        public string DeleteClassAttendance(int CourseId, int BranchId, int SemesterId, int SectionId, string FromDate, string ToDate, int SubjectId, int Period, int DeletedBy)
        {
            ErrorMessage = string.Empty;

            CmdCAP = new SqlCommand();

            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@branchid", SqlDbType.SmallInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@sectionid", SqlDbType.TinyInt, 0, SectionId);
            AddParameter("@fromdate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@todate", SqlDbType.VarChar, 11, ToDate);

            if (SubjectId > 0)
            {
                AddParameter("@subjectid", SqlDbType.SmallInt, 0, SubjectId);
            }

            if (Period > 0)
            {
                // The period number is sent as a VarChar(20) parameter.
                AddParameter("@strperiod", SqlDbType.VarChar, 20, Period);
            }
            AddParameter("@deletedby", SqlDbType.SmallInt, 0, DeletedBy);

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();

                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspdeleteclassattendance";
                    CmdCAP.ExecuteNonQuery();

                    tranCAP.Commit();
                }
                catch (Exception E)
                {
                    ErrorMessage = E.Message;

                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Same procedure, but narrowed to one roll number; no class or subject parameters are
        /// sent.
        /// </summary>
        public string DeleteClassAttendance(string RollNo, string FromDate, string ToDate, int Period, int DeletedBy)
        {
            ErrorMessage = string.Empty;

            CmdCAP = new SqlCommand();

            AddParameter("@rollno", SqlDbType.VarChar, 15, RollNo);
            AddParameter("@fromdate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@todate", SqlDbType.VarChar, 11, ToDate);

            if (Period > 0)
            {
                AddParameter("@strperiod", SqlDbType.VarChar, 20, Period);
            }
            AddParameter("@deletedby", SqlDbType.SmallInt, 0, DeletedBy);

            using (ConCAP = new SqlConnection(ConStrng))
            {
                try
                {
                    ConCAP.Open();

                    tranCAP = ConCAP.BeginTransaction();

                    CmdCAP.Connection = ConCAP;
                    CmdCAP.Transaction = tranCAP;

                    CmdCAP.CommandType = CommandType.StoredProcedure;
                    CmdCAP.CommandText = "uspdeleteclassattendance";
                    CmdCAP.ExecuteNonQuery();

                    tranCAP.Commit();
                }
                catch (Exception E)
                {
                    ErrorMessage = E.Message;

                    if (tranCAP != null && tranCAP.Connection != null)
                    {
                        tranCAP.Rollback();
                    }
                }
            }
            return ErrorMessage;
        }

        /// <summary>
        /// Runs usp_attendancecalculateprocess for one class and month, with a 600-second timeout
        /// for the long recalculation. ErrorMessage is not reset here, so the result is whatever
        /// SqlCommandExecution leaves in it.
        /// </summary>
        public string RecalculateMonthlyAttendance(int CourseId, int BranchId, int SemesterId, int Section, string Month, int Year)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@courseid", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@brid", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@semesterid", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@secid", SqlDbType.TinyInt, 0, Section);
            AddParameter("@heldmonth", SqlDbType.VarChar, 2, Month);
            AddParameter("@heldyear", SqlDbType.VarChar, 4, Year);

            CmdCAP.CommandTimeout = 600;

            SqlCommandExecution(CommandType.StoredProcedure, "usp_attendancecalculateprocess");

            return ErrorMessage;
        }

        /// <summary>
        /// Inserts an extra class when SerialNo is 0 and updates it otherwise. The batch parameters
        /// are sent only for a positive BatchId.
        /// </summary>
        public string SaveExtraClassWork(int SerialNo, string ClassOn, int Section, int SubjectId, int NoOfPeriods, int BatchId, int NoOfBatches)
        {

            CmdCAP = new SqlCommand();

            char Mode = (SerialNo == 0) ? 'I' : 'U';
            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@ClassOn", SqlDbType.VarChar, 11, ClassOn);
            AddParameter("@SubjectId", SqlDbType.SmallInt, 0, SubjectId);
            AddParameter("@NoOfPeriods", SqlDbType.TinyInt, 0, NoOfPeriods);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@Mode", SqlDbType.Char, 1, Mode);

            if (BatchId > 0)
            {
                AddParameter("@BatchId", SqlDbType.TinyInt, 0, BatchId);
                AddParameter("@NoOfBatches", SqlDbType.TinyInt, 0, NoOfBatches);
            }

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveExtraClassWork");

            return ErrorMessage;
        }

        /// <summary>
        /// Sets only the command text before SetToDataTable and returns the class's dt field as
        /// that call leaves it.
        /// </summary>
        public DataTable GetExtraClassWorks(int CourseId, int BranchId, int SemesterId, int Section, string ClassOn)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@CourseId", SqlDbType.TinyInt, 0, CourseId);
            AddParameter("@BranchId", SqlDbType.TinyInt, 0, BranchId);
            AddParameter("@SemesterId", SqlDbType.TinyInt, 0, SemesterId);
            AddParameter("@Section", SqlDbType.TinyInt, 0, Section);
            AddParameter("@ClassOn", SqlDbType.VarChar, 10, ClassOn);

            CmdCAP.CommandText = "uspGetExtraClassWorkDetails";

            SetToDataTable();

            return dt;
        }

        /// <summary>
        /// Uses the same procedure as GetExtraClassWorks but sends only the date.
        /// </summary>
        public DataTable GetExtraClassWorkReport(string ClassOn)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@ClassOn", SqlDbType.VarChar, 10, ClassOn);

            CmdCAP.CommandText = "uspGetExtraClassWorkDetails";

            SetToDataTable();

            return dt;
        }

        /// <summary>
        /// Deletes through the same procedure as saving, selected by Mode 'D'.
        /// </summary>
        public string DeleteExtraClassWork(int SerialNo)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@SerialNo", SqlDbType.Int, 0, SerialNo);
            AddParameter("@Mode", SqlDbType.Char, 1, 'D');

            SqlCommandExecution(CommandType.StoredProcedure, "uspSaveExtraClassWork");

            return ErrorMessage;

        }

        /// <summary>
        /// Runs the export procedure for the date range and returns ErrorMessage.
        /// </summary>
        public string ExportBioAttendance(string FromDate,string ToDate)
        {
            CmdCAP = new SqlCommand();

            AddParameter("@FromDate", SqlDbType.VarChar, 11, FromDate);
            AddParameter("@ToDate", SqlDbType.VarChar, 11, ToDate);
            SqlCommandExecution(CommandType.StoredProcedure, "uspExporttBioAttendance");
            return ErrorMessage;
        }
    }
}
