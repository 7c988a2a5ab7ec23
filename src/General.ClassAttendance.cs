/*
 * Builds HTML report fragments for student counseling, complaints, a staff member's daily schedule
 * and class attendance, plus a fixed table of subject type codes. Each report method replaces the
 * shared objDal field with a new CAPAdminDAL, fetches a DataSet or DataTable, and writes markup
 * into a StringBuilder, returning an empty string when the expected tables are missing.
 * GetClassAttendance turns the attendance data into one row per batch heading and per student,
 * with one column per subject, and sets the shared attendancecolindex field. ShowClassAtendance
 * must call it first, because it reads that index to decide which columns to render.
 */
using System;
using System.Linq;
using System.Web;
using NsCAPDAL;
using System.Data;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI;

public partial class General
{
    /// <summary>
    /// Returns an empty string when the DAL gives no DataSet or fewer than two tables; otherwise
    /// the result is always a complete table, either grouped counseling rows or a single "No
    /// counseling data" row.
    /// </summary>
    public string ShowStudentCounselings(int StudentId)
    {
        StringBuilder strContent = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataSet ds = objDal.GetStudentCounselings(StudentId, true);
        if (ds != null && ds.Tables.Count >= 2)
        {
            // Table 0 holds every counseling entry and table 1 the staff members; the two are
            // joined in memory below through staffid and employeeid rather than by the query.
            DataTable dtCounselings = ds.Tables[0];
            DataTable dtEmployees = ds.Tables[1];
            strContent.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
            if (dtCounselings.Rows.Count > 0)
            {

                strContent.Append("<tr class='reportHeading2WithBackground'>");
                strContent.Append("<td class='headcellBorder'>Sl.No</td>");

                strContent.Append("<td class='headcellBorder'>Date</td>");

                strContent.Append("<td align='left' class='headcellBorder'>Staff Query</td>");
                strContent.Append("<td align='left' class='headcellBorder'>Student Response</td>");

                strContent.Append("</tr>");
                // Rows are grouped under each employee heading, so a counseling whose staffid
                // matches no employee row is never shown, and an employee with no counselings
                // still gets a heading with no rows beneath it.
                foreach (DataRow dRow in dtEmployees.Rows)
                {
                    strContent.Append("<tr>");
                    strContent.Append("<td align='left' colspan='4'><strong>Employee Code, Name:&nbsp;");
                    strContent.Append(HttpUtility.HtmlEncode(dRow["employeecode"].ToString() + ", " + dRow["employeename"].ToString()));
                    strContent.Append("</strong></td>");
                    strContent.Append("</tr>");
                    // The serial number restarts at 1 for each employee, so two staff with three
                    // entries each are numbered 1–3 and 1–3.
                    int sl = 1;
                    // DataTable.Select builds a filter expression from the employee id, such as
                    // "staffid=12", so employeeid must render as a number for the expression to
                    // parse.
                    DataRow[] drows = dtCounselings.Select("staffid=" + dRow["employeeid"].ToString());
                    foreach (DataRow dr in drows)
                    {
                        strContent.Append("<tr>");

                        strContent.Append("<td class='cellBorder'>" + sl + "</td>");

                        // The date is written exactly as the column's ToString gives it, so its
                        // format follows the current culture when the column holds a DateTime.
                        strContent.Append("<td class='cellBorder'>" + dr["CouDate"].ToString() + "</td>");
                        strContent.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["staffcomments"].ToString()) + "</td>");
                        strContent.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["stdComments"].ToString()) + "</td>");
                        strContent.Append("</tr>");
                        sl++;
                    }

                }
            }
            else
            {
                strContent.Append("<tr><td class='style24'>No counseling data !</td></tr>");
            }

            strContent.Append("</table>");
        }

        return strContent.ToString();
    }

    /// <summary>
    /// Reads only table 1 of the DataSet, so the DAL must return at least two tables; with fewer,
    /// or a null DataSet, the method returns an empty string.
    /// </summary>
    public string ShowStudentDisciplinaryAction(string RollNo)
    {
        StringBuilder strContent = new StringBuilder();

        objDal = new CAPAdminDAL();
        DataSet ds = objDal.GetDesciplainaryActions(true, RollNo);
        if (ds != null && ds.Tables.Count > 1)
        {
            DataTable dt = ds.Tables[1];
            if (dt.Rows.Count > 0)
            {
                strContent.Append("<table width='100%' cellpadding='2' cellspacing='0'>");

                strContent.Append("<tr class='reportHeading2WithBackground'>");
                strContent.Append("<td class='headcellBorder'>Sl.No</td>");
                strContent.Append("<td class='headcellBorder' align='left'>Date</td>");

                strContent.Append("<td class='headcellBorder' align='left'>Complaint By</td>");
                strContent.Append("<td class='headcellBorder' align='left'>Description</td>");
                strContent.Append("<td class='headcellBorder' align='left'>Action Taken</td>");
                strContent.Append("</tr>");

                // The serial counter numbers complaints in the order the DAL returned them.
                int sl = 1;
                foreach (DataRow dr in dt.Rows)
                {
                    strContent.Append("<tr>");

                    strContent.Append("<td class='cellBorder'>" + sl + "</td>");
                    strContent.Append("<td class='cellBorder' align='left'>" + dr["ComplaintDate"].ToString() + "</td>");
                    strContent.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["Complainant"].ToString()) + "</td>");
                    strContent.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["Complaint"].ToString()) + "</td>");
                    // The trailing &nbsp; keeps the Action Taken cell from being empty when no
                    // action is recorded.
                    strContent.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["ActionTaken"].ToString()) + "&nbsp;</td>");
                    strContent.Append("</tr>");
                    sl++;
                }
                strContent.Append("</table>");
            }
            else
            {
                // A span, not a table, is returned when there are no complaint rows, so callers
                // get different markup for the empty case.
                strContent.Append("<span>No complaints !</span>");
            }
        }
        return strContent.ToString();
    }

    /// <summary>
    /// WorkDate must parse with DateTime.Parse under the current culture, since it picks the
    /// weekday used to match timetable rows; ForReport switches the CSS classes, wraps the output
    /// in a div with id tblReport, uses the date instead of "TODAY" in the heading, and appends
    /// utility buttons.
    /// </summary>
    public string GenerateEmployeeSchedule(int EmployeeId, string WorkDate, bool ForReport)
    {
        StringBuilder strContent = new StringBuilder();
        int totalSchedules;
        objDal = new CAPAdminDAL();
        // totalSchedules comes back through the out parameter and, together with the row count,
        // decides whether the class work part is worth rendering.
        DataTable dtEmployeeWorkTimings = objDal.GetEmployeeWorkOrder(EmployeeId, out totalSchedules, WorkDate);
        DataTable dtScheduleAssignments = objDal.GetSpecialAssignmentsByDateAndEmployee(EmployeeId, WorkDate);

        if (dtEmployeeWorkTimings != null && dtScheduleAssignments != null)
        {
            // Special assignments are the rows with no subject but with a description; rows tied
            // to a subject are left out of this section.
            DataRow[] dr = dtScheduleAssignments.Select("subjectid is null and AssignmentDescription is not null");
            // Content is built when the timetable has rows and a positive schedule total, or when
            // at least one special assignment exists, so a day with only special assignments still
            // renders.
            if ((dtEmployeeWorkTimings.Rows.Count > 0 && totalSchedules > 0) || dr.Length > 0)
            {
                #region ForReport
                if (ForReport)
                {
                    strContent.Append("<div id='tblReport' "
                   + "style='background-color:White'>");
                }
                #endregion
                strContent.Append("<table width='100%' cellspacing='0' cellpadding='2' " + (ForReport ? "" : "class='table'") + ">");
                if (dtEmployeeWorkTimings.Rows.Count > 0)
                {
                    // ToTable(true, ...) keeps one row per distinct period, start time and end
                    // time, and Select with an empty filter and "starttime" as sort orders the
                    // slots by start time, so each slot appears once even when several classes
                    // share it.
                    DataRow[] drs = dtEmployeeWorkTimings.DefaultView.ToTable(true, "period", "starttime", "endtime").Select("", "starttime");
                    // DayOfWeek is cast to its enum number, Sunday 0 through Saturday 6, and that
                    // number must match the DayID values in the timetable rows.
                    DateTime date = DateTime.Parse(WorkDate);
                    int dayid = (int)date.DayOfWeek;
                    
                    strContent.Append("<tr class='"+(ForReport?"reportHeading2WithBackground":"card-header bg-info text-white")+"'>");
                    strContent.Append("<td align='left' colspan='2'>" + (ForReport ? WorkDate : "TODAY") + " CLASS WORK</td>");
                    strContent.Append("</tr>");
                    strContent.Append("<tr><td valign='top'>");
                    strContent.Append("<table width='100%' cellpadding='2' cellspacing='0' id='tblschedule'>");
                    foreach (DataRow r in drs)
                    {
                        strContent.Append("<tr>");
                        // The start time is shown in 12-hour form, for example 14:05 as "02:05
                        // PM", while the end time keeps its raw string form.
                        strContent.Append("<td align='left' "+ (ForReport ? "class='cellBorder'" : "") + ">Period-" + r["period"].ToString() + "<br/>" + Convert.ToDateTime(r["starttime"]).ToString("hh:mm tt") + "- " + r["endtime"].ToString() + "</td>");
                        // Rows with scheduletype 'A' for the slot are looked for first; the start
                        // time is compared as a #date# literal and the end time as a quoted
                        // string, so both must match their column types' string forms.
                        DataRow[] rows = dtEmployeeWorkTimings.Select("DayID=" + dayid + " AND Period=" + r["period"].ToString() + " and scheduletype='A' and starttime=#" + r["starttime"].ToString() + "# and endtime='" + r["endtime"].ToString() + "'");
                        strContent.Append("<td align='center' "+(ForReport?"class='cellBorder'":"")+">");
                        // Only when no 'A' row matches the slot does the 'T' schedule fill it, so
                        // 'A' entries take priority over 'T' for the same day, period and times.
                        if (rows.Length == 0)
                        {
                            rows = dtEmployeeWorkTimings.Select("DayID="+dayid+" AND Period="+r["period"].ToString()+" and scheduletype='T' and starttime=#"+r["starttime"].ToString() + "# and endtime='" + r["endtime"].ToString() + "'");

                        }
                        // i counts the classes written into this cell so a rule is placed between
                        // entries but not after the last; three matching rows give two <hr/>
                        // separators.
                        int i = 0;
                        foreach (DataRow row in rows)
                        {
                            strContent.Append(row["SubjectCode"].ToString()+ " (" + row["BranchCode"].ToString() +")<br/>");
                            // sectionname is converted with Convert.ToInt16, so it must hold a
                            // number that fits in a short before GetSectionName is called.
                            strContent.Append(row["SemesterName"].ToString() + ", Sec-" + GetSectionName(Convert.ToInt16(row["sectionname"])));
                            if (i < rows.Length - 1)
                            {
                                strContent.Append("<hr/>");
                            }
                            i++;
                        }
                        strContent.Append("</td>");
                        strContent.Append("</tr>");
                    }
                    strContent.Append("</table>");
                    strContent.Append("</td></tr>");
                    strContent.Append("<tr><td>&nbsp;</td></tr>");
                }
                // The special assignments block is added after the timetable, inside the same
                // outer table.
                if (dr.Length > 0)
                {
                    strContent.Append("<tr class='"+(ForReport?"reportHeading2WithBackground":"gvHeaderStyle")+"'><td align='left'>SPECIAL ASSIGNMENTS</td></tr>");
                    strContent.Append("<tr><td valign='top'>");
                    strContent.Append("<table width='100%' cellpadding='2' cellspacing='0' "+(!ForReport?"class='popupTable'":"")+">");
                    if (ForReport)
                    {
                        strContent.Append("<tr class='reportHeading2WithBackground'>");
                        strContent.Append("<td class='headcellBorder'>Period</td><td align='center' class='headcellBorder'>Time</td><td class='headcellBorder'>Assignment Description</td>");
                        strContent.Append("</tr>");
                    }
                    else
                    {
                        strContent.Append("<tr class='gvHeaderStyle'>");
                        strContent.Append("<td>Period</td><td align='center'>Time</td><td>Assignment Description</td>");
                        strContent.Append("</tr>");
                    }
                    foreach (DataRow r in dr)
                    {
                        strContent.Append("<tr>");
                        // Period "0" is labelled "Other"; any other value is joined with no space,
                        // so period 3 shows as "Period3".
                        strContent.Append("<td "+(ForReport?"class='cellBorder'":"")+">" + (r["Period"].ToString()=="0"?"Other":"Period"+r["Period"].ToString()) + "</td>");
                        // ToTime is read only when FromTime is not DBNull; an assignment with no
                        // start time gets an empty time cell.
                        strContent.Append("<td align='center'"+(ForReport?"class='cellBorder'":"")+">" + (r["FromTime"] != DBNull.Value ? (r["FromTime"].ToString() + "-" + r["ToTime"].ToString()) : "") + "</td>");
                        strContent.Append("<td "+(ForReport?"class='cellBorder'":"")+">" + HttpUtility.HtmlEncode(r["AssignmentDescription"].ToString()) + "</td>");
                        strContent.Append("</tr>");
                    }
                    strContent.Append("</table>");
                    strContent.Append("</td></tr>");
                }
            }
            // The outer table and, for reports, the div are closed here, after both sections.
            strContent.Append("</table>");
            #region ForReport
            if (ForReport)
            {
                strContent.Append("</div>");
                // AppendUtilityButtons is given true and an empty string here; ShowClassAtendance
                // passes a cancel handler name instead.
                strContent.Append("<br/>" + AppendUtilityButtons(true, ""));
            }
            #endregion
        }
        return strContent.ToString();
    }

    /// <summary>
    /// Builds a fresh in-memory lookup of one-character subject type codes and their descriptions
    /// on each call; the rows are added in a fixed order and nothing is read from the database.
    /// </summary>
    public static DataTable GetSubjectTypes()
    {
        DataTable dtSubjectTypes = new DataTable();
        // The code column is typed char, so the codes are stored as single characters rather than
        // strings.
        dtSubjectTypes.Columns.Add("SubjectType", typeof(char));
        dtSubjectTypes.Columns.Add("TypeDescription", typeof(string));
        DataRow drSubjectType = dtSubjectTypes.NewRow();
        drSubjectType["SubjectType"] = 'T';
        drSubjectType["TypeDescription"] = "Theory";
        dtSubjectTypes.Rows.Add(drSubjectType);
        drSubjectType = dtSubjectTypes.NewRow();
        drSubjectType["SubjectType"] = 'L';
        drSubjectType["TypeDescription"] = "Lab";
        dtSubjectTypes.Rows.Add(drSubjectType);
        drSubjectType = dtSubjectTypes.NewRow();
        drSubjectType["SubjectType"] = 'M';
        drSubjectType["TypeDescription"] = "Mini-Project";
        dtSubjectTypes.Rows.Add(drSubjectType);
        drSubjectType = dtSubjectTypes.NewRow();
        drSubjectType["SubjectType"] = 'P';
        drSubjectType["TypeDescription"] = "Project";
        dtSubjectTypes.Rows.Add(drSubjectType);
        drSubjectType = dtSubjectTypes.NewRow();
        drSubjectType["SubjectType"] = 'V';
        drSubjectType["TypeDescription"] = "Viva";
        dtSubjectTypes.Rows.Add(drSubjectType);
        drSubjectType = dtSubjectTypes.NewRow();
        drSubjectType["SubjectType"] = 'S';
        drSubjectType["TypeDescription"] = "Seminar";
        dtSubjectTypes.Rows.Add(drSubjectType);
        drSubjectType = dtSubjectTypes.NewRow();
        drSubjectType["SubjectType"] = 'P';
        drSubjectType["TypeDescription"] = "Project";
        dtSubjectTypes.Rows.Add(drSubjectType);
        drSubjectType = dtSubjectTypes.NewRow();
        drSubjectType["SubjectType"] = 'Z';
        drSubjectType["TypeDescription"] = "Elective";
        dtSubjectTypes.Rows.Add(drSubjectType);
        // Codes also appear in the attendance logic below: 'L' drives batch-wise lab counts and
        // 'Z' marks electives that count only for students registered for them.
        return dtSubjectTypes;
    }
    #region Attendance

    /// <summary>
    /// Returns a table whose first five columns describe the student, followed by one column per
    /// subject, then Total and Percent. Batch heading rows have an empty rollno, which
    /// ShowClassAtendance uses to style them. The DataSet is read by index up to table 7, so the
    /// DAL must return at least eight tables in the order used below.
    /// </summary>
    public DataTable GetClassAttendance(int CourseId, int BranchId, int SemesterId, int SectionId, int SubjectId, string FromDate, string ToDate, bool ExcludeOtherSubjects)
    {
        DataTable dtAttendance = new DataTable();
        dtAttendance.Columns.Add("rollno", typeof(string));
        dtAttendance.Columns.Add("studentname", typeof(string));
        dtAttendance.Columns.Add("hostelid", typeof(short));
        dtAttendance.Columns.Add("roomno", typeof(string));
        dtAttendance.Columns.Add("studenttype",typeof(byte));
        // After the five fixed columns this is 5; ShowClassAtendance renders columns from this
        // index onward, so any fixed column added above it is hidden from the report.
        attendancecolindex = dtAttendance.Columns.Count;
        // dates[0] and dates[1] are passed to the DAL as the range bounds and are also parsed
        // below when they are not empty.
        string[] dates = CreateDates(FromDate, ToDate);
        DataSet ds = null;
        objDal = new CAPAdminDAL();
        // SubjectId 0 requests attendance for all subjects of the class; a positive id asks the
        // subject-specific query, which also enables the open elective check below.
        if (SubjectId == 0)
        {
            
            ds = objDal.GetClassAttendance(CourseId, BranchId, SemesterId, SectionId, dates[0], dates[1]);
        }
        else
        {
            ds = objDal.GetClassSubjectAttendance(CourseId, BranchId, SemesterId, SectionId, dates[0], dates[1], SubjectId);
        }
        
        if (ds != null && ds.Tables.Count >= 4)
        {
            // A bound left empty keeps DateTime's default value, DateTime.MinValue, which affects
            // the join-date test for each student.
            DateTime fromdate = new DateTime();
            DateTime todate = new DateTime();
            if (dates[0] != string.Empty)
            {
                fromdate = Convert.ToDateTime(dates[0]);
            }
            if (dates[1] != string.Empty)
            {
                todate = Convert.ToDateTime(dates[1]);
            }

            DataTable dtSubjects = ds.Tables[0];
            DataTable dtHeldCounts = ds.Tables[1];
            DataTable dtStudentHeldCounts = ds.Tables[2];
            DataTable dtStudents = ds.Tables[3];
            // Table 4 holds each student's attended count per subject, table 6 the open elective
            // choices (studentid, electiveid), and table 7 the substitutions (studentid,
            // regulationsubject, substitutesubject).
            DataTable dtCourseAttendance = ds.Tables[4];
            DataTable dtBatches = ds.Tables[5];
            DataTable dtFinalAttendance = ds.Tables[6];
            DataTable dtElectives = ds.Tables[7];
            // Either table having rows switches totals to the "attended\held" form and percentages
            // to the per-student held count.
            bool isFinalAttendance = dtFinalAttendance.Rows.Count > 0 ? true : false;
            bool isMobileAttendance = dtElectives.Rows.Count > 0 ? true : false;
            // isOE becomes true only when a specific subject is requested and its type is 'Z';
            // then only students with an elective row for that subject are listed.
            bool isOE = false;
            if (SubjectId > 0)
            {                 
                DataRow[] dRow = dtSubjects.Select("subjectid=" + SubjectId);
                if (dRow.Length > 0)
                {
                    if (dRow[0]["subjecttype"].ToString().ToUpper() == "Z")
                    {
                        isOE = true;
                    }
                }
            }
            DataRow[] drElectives;
            // A subject named as regulationsubject by any student's substitution is marked
            // "SUBST", so later each student either keeps or loses that subject column depending
            // on their own substitution rows.
            foreach (DataRow dRow in dtSubjects.Rows)
            {
                drElectives = dtElectives.Select("regulationsubject=" + dRow["subjectid"].ToString());
                if (drElectives.Length > 0)
                {
                    dRow["regulation"] = "SUBST";
                }
            }
            // AcceptChanges only commits the "SUBST" edits inside the DataTable; nothing is
            // written back to the database.
            dtSubjects.AcceptChanges();
            #region Attendance Table
            #region Columns and Totals
            DataRow[] drs = null;
            // The sort by subjecttype descending fixes the subject column order; for example,
            // types Z, T and L give elective columns first, then theory, then lab.
            if (ExcludeOtherSubjects)
            {
                drs = dtSubjects.Select("subjecttype<>'O'", "subjecttype desc");
            }
            else
            {
                // Comparing against an empty string keeps every subject with a non-empty type;
                // rows with a null type are dropped too, because the comparison is not true for
                // null.
                drs = dtSubjects.Select("subjecttype<>''", "subjecttype desc");
            }
            foreach (DataRow r in drs)
            {
                // ShortName becomes the column name, so two subjects with the same short name, or
                // one named Total or Percent, would make Columns.Add throw.
                dtAttendance.Columns.Add(r["ShortName"].ToString(), typeof(string));
            }
            dtAttendance.Columns.Add("Total", typeof(string));
            // Percent is typed double although a formatted string is stored below; the column
            // converts it back, so "75.00" is kept as 75 and rendered as "75".
            dtAttendance.Columns.Add("Percent", typeof(double));
            //Batch-wise Totals
            foreach (DataRow dr in dtStudents.DefaultView.ToTable(true, "BatchId").Select("batchid>0", "batchid"))
            {
                // Only batches with an id above zero are listed, in ascending id order, so
                // students whose BatchId is 0 or less get no rows at all.
                int batchtotal = 0;
                DataRow r = dtAttendance.NewRow();
                // The empty rollno marks this row as a batch heading for ShowClassAtendance, which
                // then spans the name across three cells.
                r["rollno"] = string.Empty;
                r["studentname"] = "Batch-" + dr["BatchId"].ToString();
                foreach (DataRow sRow in drs)
                {
                    DataRow[] sRows = null;
                    // Lab held counts are taken per batch, adding the rows for this batch and the
                    // rows with batchid 0; for example, held rows of 2 for batch 0, 10 for batch 1
                    // and 9 for batch 2 give batch 1 a count of 12. Other types add every row for
                    // the subject.
                    if (sRow["SubjectType"].ToString() == "L")
                    {
                        sRows = dtHeldCounts.Select("SubjectId=" + sRow["SubjectId"].ToString() + " And (BatchId=" + dr["BatchId"].ToString() + " or batchid=0)");
                    }
                    else
                    {
                        sRows = dtHeldCounts.Select("SubjectId=" + sRow["SubjectId"].ToString());                    
                    }
                    if (sRows != null && sRows.Length>0)
                    {
                        int banksum = 0;
                        foreach (DataRow r1 in sRows)
                        {
                            banksum += Convert.ToInt16(r1["HeldCount"]);
                        }
                        r[sRow["shortname"].ToString()] = banksum;
                        #region Batch Total
                        // Elective ('Z') counts still appear in their column but are kept out of
                        // batchtotal, because only students registered for an elective attend it.
                        if (sRow["subjecttype"].ToString() != "Z")
                        {
                            batchtotal += banksum;
                        }
                        #endregion
                    }
                    else
                    {
                        r[sRow["shortname"].ToString()] = 0;
                    }
                }
                
                #region Final Attendance
                // With open elective data present the batch total shows "-", because each
                // student's own total is built from their own electives.
                r["total"] = (!isFinalAttendance ? batchtotal.ToString() : "-");
                #endregion
                dtAttendance.Rows.Add(r);
                #region Student-Wise from Period Attendance
                // Students of the batch are ordered by studenttype first and then by roll number.
                DataRow[] sRows1 = dtStudents.Select("BatchId=" + dr["BatchId"].ToString(), "studenttype,rollno");
                foreach (DataRow sRow in sRows1)
                {
                    bool isStudentAllowed = true;
                    if (isOE)
                    {
                        // When a single open elective is requested, a student without an elective
                        // row for it is left out of the report entirely.
                        DataRow[] dtMobileAttendanceRows = dtFinalAttendance.Select("studentid=" + sRow["studentid"].ToString() + " and electiveid=" + SubjectId);
                        if (dtMobileAttendanceRows.Length == 0)
                        {
                            isStudentAllowed = false;
                        }
                    }
                    if (isStudentAllowed)
                    {
                        DateTime joindate = new DateTime();
                        bool isJoinStudent = false;
                        // A student whose join date falls after both bounds gets "-" in every
                        // subject and in Total. For example, a range of 1–30 June and a join date
                        // of 5 July. When ToDate is empty, todate is MinValue and only the
                        // FromDate test matters.
                        if (dates[0] != string.Empty && sRow["joindate"] != DBNull.Value)
                        {
                            joindate = Convert.ToDateTime(sRow["joindate"]);
                            if (joindate > fromdate && joindate > todate)
                            {
                                isJoinStudent = true;
                            }
                        }                        
                        r = dtAttendance.NewRow();
                        r["rollno"] = sRow["rollno"];
                        r["studentname"] = sRow["studentname"];
                        r["hostelid"] = sRow["hostelid"];
                        r["roomno"] = sRow["roomno"];
                        r["studenttype"] = sRow["studenttype"];
                        // The presence of any per-student held row switches this student to
                        // per-student mode, where every cell shows "attended\held".
                        DataRow[] studentHeldRows = dtStudentHeldCounts.Select("StudentId=" + sRow["StudentId"].ToString());
                        double grandheldcount = 0;
                        bool IsCourseButAttendance = (studentHeldRows.Length > 0 ? true : false);
                        // In per-student mode the held total starts at 0 and grows subject by
                        // subject; otherwise it starts from the batch total, and only valid
                        // electives are added to it.
                        grandheldcount = (IsCourseButAttendance ? 0 : batchtotal);
                        
                        double total = 0;
                        foreach (DataRow sRow1 in drs)
                        {
                            string shortName = sRow1["shortname"].ToString();
                            DataRow[] ap = null;
                            bool isAttendanceAllowed = true;
                            // For a "SUBST" subject, a student who has a substitution row for it
                            // loses that column (shown "-"); for a subject marked "SS", a student
                            // needs a row naming it as substitutesubject to keep it.
                            if (sRow1["regulation"].ToString().ToUpper() == "SUBST")
                            {
                                ap = dtElectives.Select("studentid=" + sRow["studentid"].ToString() + " and regulationsubject=" + sRow1["subjectid"].ToString());
                                if (ap.Length > 0)
                                {
                                    isAttendanceAllowed = false;
                                }
                            }
                            else if (sRow1["regulation"].ToString().ToUpper() == "SS")
                            {
                                ap = dtElectives.Select("studentid=" + sRow["studentid"].ToString() + " and substitutesubject=" + sRow1["subjectid"].ToString());
                                if (ap.Length == 0)
                                {
                                    isAttendanceAllowed = false;
                                }
                            }
                            if (isAttendanceAllowed)
                            {
                                char subjectType = Convert.ToChar(sRow1["subjecttype"]);

                                if (IsCourseButAttendance)
                                {
                                    // Re-selects the per-student held rows for this subject; the
                                    // array from the whole-student lookup is replaced here, so
                                    // each subject reads only its own row.
                                    studentHeldRows = dtStudentHeldCounts.Select("StudentId=" + sRow["StudentId"].ToString() + " And SubjectId=" + sRow1["SubjectId"].ToString());
                                }
                                DataRow[] dtCourseRows = dtCourseAttendance.Select("StudentId=" + sRow["StudentId"].ToString() + " And SubjectId=" + sRow1["SubjectId"].ToString());
                                bool isValidElective = false;
                                // An elective counts for a student only when table 6 links that
                                // student to this subject id.
                                if (subjectType == 'Z')
                                {
                                    #region OE
                                    ap = dtFinalAttendance.Select("studentid=" + sRow["studentid"].ToString() + " and electiveid=" + sRow1["subjectid"].ToString());
                                    if (ap.Length > 0)
                                    {
                                        isValidElective = true;
                                        
                                    }
                                    #endregion
                                }
                                int sum = 0;
                                double heldcount = 0;
                                if (IsCourseButAttendance)
                                {
                                    if (subjectType != 'Z' || (subjectType == 'Z' && isValidElective != false))
                                    {
                                        #region Batch strength calc based on class/lab attendance
                                        
                                        // The student's own held count for the subject is used
                                        // when present; otherwise the class held rows for batch 0
                                        // and the student's batch are added up, as for labs in the
                                        // heading row.
                                        if (studentHeldRows.Length > 0)
                                        {
                                            heldcount = Convert.ToDouble(studentHeldRows[0]["HeldCount"]);
                                        }
                                        else
                                        {
                                            studentHeldRows = dtHeldCounts.Select("subjectid=" + sRow1["subjectid"].ToString() + " and (batchid=0 or batchid=" + sRow["batchid"].ToString() + ")");
                                            foreach (DataRow heldrow in studentHeldRows)
                                            {
                                                heldcount += Convert.ToDouble(heldrow["HeldCount"]);
                                            }
                                        }

                                        grandheldcount += heldcount;
                                        #endregion
                                    }
                                }
                                else if (isValidElective)
                                {
                                    // Outside per-student mode a valid elective adds only the
                                    // first held row for the subject, not a batch-wise sum.
                                    ap = dtHeldCounts.Select("subjectid=" + sRow1["subjectid"].ToString());
                                    if (ap.Length > 0)
                                    {
                                        heldcount = Convert.ToDouble(ap[0]["heldcount"]);
                                    }
                                    grandheldcount += heldcount;
                                }
                                
                                // The first course row supplies AttendCount; with no row, or for
                                // an elective the student did not choose, the attended count stays
                                // 0.
                                if (dtCourseRows.Length > 0)
                                {
                                    //subjecttype='Z' is an optional subject not valid 
                                    //subjecttype='Z' and isValidElective==true (for OE selected in chart) 

                                    if (subjectType != 'Z' || (subjectType == 'Z' && isValidElective != false))
                                    {
                                        // Convert.ToInt16 means an AttendCount above 32767 would
                                        // throw an OverflowException.
                                        sum = Convert.ToInt16(dtCourseRows[0]["AttendCount"]);
                                    }                           
                                }
                                
                                total += Convert.ToDouble(sum);
                                // For a student who joined after the range, the cell shows "-"
                                // although the attended count was still added to total above.
                                if (!isJoinStudent)
                                {
                                    // The "\\" literal writes one backslash, so 8 attended out of
                                    // 10 held shows as "8\10".
                                    if (IsCourseButAttendance)
                                    {
                                        if (subjectType != 'Z' || (subjectType == 'Z' && isValidElective != false))
                                            r[shortName] = sum.ToString() + "\\" + heldcount;
                                        else
                                            r[shortName] = "-";
                                    }
                                    else
                                    {
                                        // Outside per-student mode a cell shows only the attended
                                        // count, and an elective the student did not choose shows
                                        // "-".
                                        if (subjectType == 'Z')
                                        {
                                            if (isValidElective) 
                                            {
                                                r[shortName] = sum.ToString();
                                            }
                                            else
                                                r[shortName] = "-";
                                        }
                                        else
                                        {
                                            r[shortName] = sum.ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    r[shortName] = "-";
                                }
                            }
                            else
                            {
                                r[shortName] = "-";
                            }
                        }
                        #region Total and Percentage
                        if (!isJoinStudent)
                        {
                            // Any of the three flags switches Total to "attended\held" against
                            // grandheldcount; otherwise only the attended number is shown.
                            if (IsCourseButAttendance || isFinalAttendance || isMobileAttendance)
                            {
                                r["total"] = total.ToString() + "\\" + grandheldcount;
                            }
                            else
                            {
                                r["total"] = total;
                            }
                            double percentage = 0;
                            // The per-student denominator is used only when it is above zero; with
                            // a zero held total the code falls back to batchtotal.
                            if ((IsCourseButAttendance || isFinalAttendance || isMobileAttendance) && grandheldcount > 0)
                            {
                                // When attended exceeds the denominator, the percentage stays 0
                                // rather than going above 100. For example, 45 of 60 gives 75,
                                // while 65 of 60 gives 0.
                                if (total <= grandheldcount)
                                {
                                    percentage = ((total / grandheldcount) * 100);
                                }
                            }
                            else
                            {
                                if (batchtotal > 0 && total <= batchtotal)
                                {
                                    percentage = ((total / batchtotal) * 100);
                                }
                            }
                            // The "#.00" format gives ".00" for 0, which the double column still
                            // stores as 0; the Percent cell is left null for join-after-range
                            // students.
                            r["percent"] = percentage.ToString("#.00");
                        }
                        else
                        {
                            r["total"] = "-";
                        }
                        #endregion
                        // Every listed student gets a row, even when all subject cells are "-".
                        dtAttendance.Rows.Add(r);
                    }
                }
                #endregion

                #endregion

            }
            #endregion
        }

        return dtAttendance;
    }

    /// <summary>
    /// Renders the attendance table as HTML inside a fixed-width scrolling div. The course heading
    /// fields are written as given, except the section, which comes from GetSectionName(SectionId).
    /// IncludeReportId adds the tblReport id that the utility buttons markup can target.
    /// </summary>
    public string ShowClassAtendance(int CourseId, int BranchId, int SemesterId, int SectionId, int SubjectId, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowCourseDetails, string CourseName, string Branch, string Semester, string SectionName, bool IncludeReportId, bool ExcludeOtherSubjects)
    {
        StringBuilder strContent2 = new StringBuilder();
        // This call must come before the column loops, because it sets attendancecolindex, which
        // they read.
        DataTable dtAttendance = GetClassAttendance(CourseId, BranchId, SemesterId, SectionId,SubjectId, FromDate, ToDate, ExcludeOtherSubjects);
        strContent2.Append("<center><div  style='width:1000px;overflow-x:scroll;background-color:White' " + (IncludeReportId ? "id='tblReport'" : "")+">");
        strContent2.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
        if (IsShowReportHead)
        {
            strContent2.Append("<tr><td>");
            string ReportHead1 = "ATTENDANCE REPORT";
            // The period is added to the heading only when FromDate is not empty, for example
            // "ATTENDANCE REPORT FOR THE PERIOD OF 01/06 - 30/06".
            if (FromDate != "")
            {
                ReportHead1 += " FOR THE PERIOD OF " + FromDate + " - " + ToDate;
            }
            strContent2.Append(ReportHead(ReportHead1));
            strContent2.Append("</td></tr>");
        }
        if (IsShowCourseDetails)
        {
            strContent2.Append("<tr><td>");
            strContent2.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
            strContent2.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Course</td>");
            strContent2.Append("<td style='width:1%'>:</td><td align='left'>" + CourseName + "</td></tr>");
            // An empty Branch omits its row, while Course, Semester and Section rows are always
            // written.
            if (Branch != "")
            {
                strContent2.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td >:</td><td align='left'>" + Branch + "</td></tr>");
            }
            strContent2.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td >:</td><td align='left'>" + Semester + "</td></tr>");
            strContent2.Append("<tr><td align='right' class='reportHeading2'>Section</td><td >:</td><td align='left'>" + GetSectionName(SectionId) + "</td></tr>");

            strContent2.Append("</table>");
            strContent2.Append("</td></tr>");
        }
        strContent2.Append("<tr><td>");
        strContent2.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
        strContent2.Append("<tr class='reportHeading2WithBackground'>");
        strContent2.Append("<td class='cellBorder'>Sl.No</td>");
        strContent2.Append("<td align='left' class='cellBorder'>Roll.No</td>");
        strContent2.Append("<td align='left' class='cellBorder'>Student Name</td>");
        // Columns before attendancecolindex (roll number, name, hostel, room and student type) are
        // skipped; Sl.No, Roll.No and Student Name are written by hand above and per row below.
        for (int i = attendancecolindex; i < dtAttendance.Columns.Count; i++)
        {
            strContent2.Append("<td class='cellBorder' align='center'>" + dtAttendance.Columns[i].ColumnName + "</td>");
        }
        strContent2.Append("</tr>");
        // The serial number advances only for student rows, so batch headings do not use up
        // numbers.
        int sryno = 1;
        foreach (DataRow dr in dtAttendance.Rows)
        {
            // An empty rollno marks a batch heading row, which gets the heading background and a
            // three-column label instead of serial, roll and name cells.
            strContent2.Append("<tr " + (dr["rollno"].ToString() == string.Empty ? "class='reportHeading2WithBackground'" : string.Empty) + ">");
            if (dr["rollno"].ToString() != string.Empty)
            {
                strContent2.Append("<td class='cellBorder'>" + sryno + "</td>");
                strContent2.Append("<td class='cellBorder' align='left'>" + dr["rollno"].ToString() + "</td>");
                strContent2.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["studentname"].ToString()) + "</td>");
                sryno++;
            }
            else
            {
                strContent2.Append("<td class='cellBorder' colspan='3' align='left'>" + dr["studentname"].ToString() + "</td>");
            }
            // Each remaining cell is written with ToString, so subject values appear exactly as
            // GetClassAttendance stored them, such as "8\10" or "-".
            for (int i = attendancecolindex; i < dtAttendance.Columns.Count; i++)
            {
                strContent2.Append("<td class='cellBorder' align='center'>" + dr[i].ToString() + "</td>");
            }

            strContent2.Append("</tr>");
        }
        strContent2.Append("</table>");
        strContent2.Append("</td></tr>");
        strContent2.Append("</table>");
        strContent2.Append("</div></center>");
        // Buttons are appended only together with the report heading, passing "_onCancelClick()"
        // to AppendUtilityButtons.
        if (IsShowReportHead)
        {
            strContent2.Append("</br>" + AppendUtilityButtons(true, "_onCancelClick()"));
        }
        return strContent2.ToString();
    }
    #endregion
}
