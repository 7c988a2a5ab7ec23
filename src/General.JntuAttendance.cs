/*
 * Renders attendance data from the data access layer as HTML fragments returned as strings: a
 * one-student report with subjects across the page, two class-wide listings of each student
 * against each subject, and a monthly summary with a cumulative percentage. Each method turns its
 * date range into query bounds with CreateDates, replaces the shared objDal field with a new
 * CAPAdminDAL, and reads a DataSet whose tables are, by position, subjects, class rows,
 * per-student period rows, students and attendance counts. Classes held for a student and subject
 * come from the per-student period rows when any exist, and otherwise from class rows for that
 * subject in batch 0 or the student's batch. Classes attended come from the first matching
 * attendance row. When loading fails, the method returns a styled span with a message in place of
 * the report.
 */
#region Directives

using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;

using NsCAPDAL;

#endregion

public partial class General
{
    /// <summary>
    /// Builds a report for one student in which subjects are columns and the HELD, ATTEND and %
    /// rows run across them, ending with TOTAL and % columns. A student with a nonzero ElectiveId
    /// is handed to ShowStudentAttendanceHorizontalElectives, which receives the loaded DataSet and
    /// the names, so it does not query again. IncludeReportId adds the tblReport id to the wrapper
    /// div, and IsShowReportHead controls both the heading and the utility buttons.
    /// </summary>
    public string ShowStudentAttendanceHorizontal(string RollNo, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowStudentDetails, bool IncludeReportId)
    {
        StringBuilder str = new StringBuilder();
        // CreateDates turns the raw from and to strings into the two query bounds: Dates[0] is the
        // start and Dates[1] the end.
        string[] Dates = CreateDates(FromDate, ToDate);
        // objDal is a field shared by the class, so each report call replaces whatever instance an
        // earlier call left there.
        objDal = new CAPAdminDAL();

        string CourseName = "";
        string BranchName = "";
        string SemesterName = "";
        // Besides the tables, the query fills the course, branch and semester names used in the
        // details block; the final true argument is passed through unchanged.
        DataSet ds = objDal.GetStudentAttendance(RollNo, Dates[0], Dates[1], out CourseName, out BranchName, out SemesterName, true);
        if (ds != null)
        {
            // A result with fewer than four tables gets the same database error message as a null
            // result.
            if (ds.Tables.Count >= 4)
            {
                // Tables are read by position: 0 subjects, 1 class rows, 2 per-student period
                // rows, 3 students, 4 attendance counts; the variable names follow this mapping,
                // not the index order.
                DataTable dtSubjects = ds.Tables[0];
                DataTable dtPeriods = ds.Tables[2];
                DataTable dtClasses = ds.Tables[1];
                DataTable dtStudents = ds.Tables[3];
                DataTable dtAttendance = ds.Tables[4];

                // An empty student table means the roll number matched nobody, and the method
                // reports an invalid roll number.
                if (dtStudents.Rows.Count > 0)
                {
                    // Only the first student row is used, because the report covers a single roll
                    // number.
                    DataRow drStu = dtStudents.Rows[0];
                    // A null or "0" ElectiveId selects the regular layout built here; any other
                    // value takes the elective path in the else branch.
                    if (drStu["ElectiveId"] == DBNull.Value || drStu["ElectiveId"].ToString() == "0")
                    {
                        // When IncludeReportId is false the div has no id, so a caller that needs
                        // to find the report element must pass true.
                        str.Append("<center><div style='background-color:White' " + ((IncludeReportId) ? "id='tblReport'" : "") + ">");
                        str.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");

                        #region Header

                        if (IsShowReportHead)
                        {
                            str.Append("<tr><td>");
                            string ReportName = "ATTENDANCE REPORT";
                            // With an empty FromDate the title stays plain "ATTENDANCE REPORT" and
                            // ToDate is not shown either; both dates are HTML-encoded because they
                            // come from the caller.
                            if (FromDate != "")
                            {
                                ReportName += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - "+HttpUtility.HtmlEncode(ToDate);
                            }
                            str.Append(ReportHead(ReportName));
                            str.Append("</td></tr>");
                        }

                        #endregion
                        int StudentId = 0;

                        // StudentId is converted to an int so it can be placed directly into the
                        // DataTable.Select filter strings below.
                        StudentId = Convert.ToInt32(drStu["StudentId"]);

                        #region Details

                        if (IsShowStudentDetails)
                        {
                            str.Append("<tr><td>");
                            str.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");

                            str.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>RollNo</td>");
                            str.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(RollNo) + "</td></tr>");
                            str.Append("<tr><td align='right' class='reportHeading2'>Student Name</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(drStu["StudentName"].ToString()) + "</td></tr>");
                            str.Append("<tr><td align='right' class='reportHeading2'>Course</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                            // The branch row is left out when the query returned an empty branch
                            // name.
                            if (BranchName != "")
                            {
                                str.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(BranchName) + "</td></tr>");
                            }
                            str.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(SemesterName) + "</td></tr>");
                            str.Append("</table>");
                            str.Append("</td></tr>");
                        }

                        #endregion

                        #region Attendance Table

                        str.Append("<tr><td>");
                        str.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
                        // The header row holds one column per subject short name, in subject-table
                        // order, followed by TOTAL and %; the data rows below must append their
                        // cells in the same order to stay aligned.
                        str.Append("<tr class='reportHeading2WithBackground'><td>Held\\Attend</td>");

                        foreach (DataRow dr1 in dtSubjects.Rows)
                        {
                            str.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr1["ShortName"].ToString()) + "</td>");
                        }
                        str.Append("<td class='cellBorder'>TOTAL</td><td class='cellBorder'>%</td></tr>");

                        // Totals build up across subjects, and TotalPer is worked out from those
                        // totals rather than averaged from the per-subject percentages.
                        double TotalHeld = 0;
                        double TotalAttended = 0;
                        double TotalPer = 0;
                        // The three data rows are built side by side in one pass over the
                        // subjects, since each subject adds one cell to every row; they are joined
                        // into the table only after the loop.
                        StringBuilder str1 = new StringBuilder();
                        StringBuilder str2 = new StringBuilder();
                        StringBuilder str3 = new StringBuilder();

                        str1.Append("<tr class='reportHeading2'><td class='cellBorder'>HELD</td>");
                        str2.Append("<tr class='reportHeading2'><td class='cellBorder'>ATTEND</td>");
                        str3.Append("<tr class='reportHeading2'><td class='cellBorder'>%</td>");

                        foreach (DataRow dr1 in dtSubjects.Rows)
                        {
                            DataRow[] drTemp = null;
                            double Held = 0;
                            double Attend = 0;

                            // Per-student period rows come first as the source for classes held.
                            drTemp = dtPeriods.Select("StudentId=" + StudentId + " And SubjectId=" + dr1["SubjectId"].ToString());
                            // With no period rows for the student, this falls back to class-wide
                            // rows for the subject, counting sessions held for the whole class
                            // (batchid 0) plus those of the student's own batch.
                            if (drTemp == null || drTemp.Length == 0)
                            {
                                drTemp = dtClasses.Select("SubjectId=" + dr1["SubjectId"].ToString() + " and (batchid=0 or batchid=" + drStu["batchid"].ToString() + ")");
                            }
                            if (drTemp != null && drTemp.Length > 0)
                            {
                                // Several rows can match, so HeldCount is summed; for example,
                                // class rows with 12 and 8 held give 20 in the HELD cell.
                                foreach (DataRow dr in drTemp)
                                {
                                    Held += Convert.ToDouble(dr["HeldCount"]);
                                }
                                str1.Append("<td class='cellBorder'>" + Held + "</td>");
                                TotalHeld += Held;
                            }
                            else
                            {
                                // When neither source has held rows, the cell shows 0 and
                                // TotalHeld stays unchanged.
                                str1.Append("<td class='cellBorder'>0</td>");
                            }
                            // Attendance is looked up apart from the held rows, and only the first
                            // matching row's AttendCount is used; it is added to TotalAttended
                            // even when Held for the subject is zero.
                            DataRow[] drTemp1 = dtAttendance.Select("StudentId=" + StudentId + " And SubjectId=" + dr1["SubjectId"].ToString());
                            if (drTemp1.Length > 0)
                            {
                                Attend = Convert.ToDouble(drTemp1[0]["AttendCount"]);
                                str2.Append("<td class='cellBorder'>" + Attend + "</td>");
                                TotalAttended += Attend;
                            }
                            else
                            {
                                str2.Append("<td class='cellBorder'>0</td>");
                            }

                            // value stays 0 when Held is 0, which avoids a division by zero; Held
                            // 40 and Attend 30 give 30 / 40 * 100 = 75, shown as "75.00".
                            double value = 0;
                            if (Held > 0)
                            {
                                value = Attend / Held * 100;
                            }
                            // The "#.00" format requires no integer digit, so a zero percentage
                            // renders as ".00" and 0.5 as ".50".
                            str3.Append("<td class='cellBorder'>" + value.ToString("#.00") + "</td>");
                        }

                        // The HELD and ATTEND rows close with their totals; the % row gets its
                        // total cell only after TotalPer is computed.
                        str1.Append("<td class='cellBorder'>" + TotalHeld + "</td></tr>");
                        str2.Append("<td class='cellBorder'>" + TotalAttended + "</td></tr>");
                        // Example: subject A at 10 of 20 and subject B at 30 of 30 give 40 / 50 *
                        // 100 = 80, while averaging the two subject percentages would give 75.
                        TotalPer = 0;
                        if (TotalHeld > 0)
                        {
                            TotalPer = TotalAttended / TotalHeld * 100;
                        }

                        str3.Append("<td class='cellBorder'>" + TotalPer.ToString("#.00") + "</td>");

                        // The rows are added in the fixed order HELD, ATTEND, %, right after the
                        // header row.
                        str.Append(str1.ToString());
                        str.Append(str2.ToString());
                        str.Append(str3.ToString());

                        str.Append("</table>");

                        #endregion

                        str.Append("</td><tr>");
                        str.Append("</table></div></center>");


                        #region Utilities

                        // The buttons appear only together with the report head and are wired to
                        // the _onCancelClick() script handler.
                        if (IsShowReportHead)
                        {
                            str.Append("<br/>" + AppendUtilityButtons(true, "_onCancelClick()"));
                        }
                        #endregion
                    }
                    else
                    {
                        // For Electives
                        str.Append(ShowStudentAttendanceHorizontalElectives(ds, FromDate, ToDate, IsShowReportHead, IsShowStudentDetails, IncludeReportId, CourseName, BranchName, SemesterName));
                    }
                }
                else
                {
                    // This branch is reached when the dataset loaded but held no student row for
                    // the roll number.
                    str.Append("<span class='style24'>Invalid roll number!</span>");
                }
            }
            else
            {
                str.Append("<span class='style24'>No attendance tables/Database error !</span>");
            }
        }
        else
        {
            str.Append("<span class='style24'>No attendance tables/Database error !</span>");
        }
        return str.ToString();
    }
    /// <summary>
    /// Lists every student of a class section against every subject whose SubjectType is not 'O',
    /// with one table row per student and subject pair showing classes held and classes present.
    /// The caller supplies the display names for course, branch and semester, and only the numeric
    /// ids go to GetClassAttendance.
    /// </summary>
    public string ShowJNTUClassAttendance(int CourseId, int BranchId, int SemesterId, int SectionId,
            string FromDate, string ToDate, string CourseName, string Branch, string SemesterName)
    {
        StringBuilder str = new StringBuilder();
        string[] Dates = CreateDates(FromDate, ToDate);
        DataSet ds = null;

        objDal = new CAPAdminDAL();
        // The tables follow the same positions as the single-student query: 0 subjects, 1 class
        // rows, 2 per-student periods, 3 students, 4 attendance.
        ds = objDal.GetClassAttendance(CourseId, BranchId, SemesterId, SectionId, Dates[0], Dates[1]);
        if (ds != null)
        {
            if (ds.Tables.Count >= 4)
            {
                DataTable dtSubjects = ds.Tables[0];
                DataTable dtPeriods = ds.Tables[2];
                DataTable dtClasses = ds.Tables[1];
                DataTable dtStudents = ds.Tables[3];
                DataTable dtAttendance = ds.Tables[4];
                // An empty student table returns "No students !" instead of an empty grid.
                if (dtStudents.Rows.Count > 0)
                {
                    str.Append("<center><div id='tblReport' style='background-color:White'>");
                    str.Append("<table width='98%' class='reportTable' cellpadding='2' cellspacing='0'>");
                    // The title holds its own markup, so it is not encoded; only the date strings
                    // added to it are.
                    string ReportName = "STUDENTS ATTENDANCE PARTICULARS <br/>(To be submitted to JNTUK in every fortnight)";
                    if (FromDate != string.Empty)
                    {
                        ReportName += "<br/>From " + HttpUtility.HtmlEncode(FromDate) + " To " + HttpUtility.HtmlEncode(ToDate);
                    }

                    str.Append("<tr class='reportHeading1'><td colspan='4'>" + ReportHead(ReportName) + "</td></tr>");
                    str.Append("<tr class='reportHeading2'><td align='center' colspan='4'></td></tr>");
                    str.Append("<tr class='reportData1'><td style='width:15%' align='right'><b>Course:</b></td><td style='width:35%' align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td>");
                    str.Append("<td style='width:15%' align='right'><b>Semester:</b></td><td  align='left'>" + HttpUtility.HtmlEncode(SemesterName) + "</td></tr>");
                    // The branch row is left out when the caller passes an empty branch name.
                    if (Branch != string.Empty)
                    {
                        str.Append("<tr class='reportData1'><td align='right'><b>Branch:</b></td><td align='left' colspan='2'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                    }
                    str.Append("<tr><td colspan='4'>");
                    str.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
                    str.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'>Sl.No</td><td align='left' class='cellBorder'>Roll.No/H.T.No</td><td align='left' class='cellBorder'>Name of the Student</td>");
                    str.Append("<td align='left' class='cellBorder'>Subject</td><td class='cellBorder'>No.of</br>Classes</br>held</td><td class='cellBorder'>No.of</br>Classes<br/>present</td></tr>");

                    // Sno counts output rows, so it goes up once per student and subject pair; a
                    // class of 3 students with 5 subjects numbers its rows 1 to 15.
                    int Sno = 1;
                    // Subjects of type 'O' are left out of the listing; the filter runs once and
                    // its result is reused for every student.
                    DataRow[] drSubjects = dtSubjects.Select("SubjectType<>'O'");



                    // Students appear in the order of the student table as returned, with no sort
                    // applied here.
                    foreach (DataRow dr in dtStudents.Rows)
                    {
                        foreach (DataRow dr1 in drSubjects)
                        {

                            // Held rows follow the same order as in the single-student report:
                            // per-student periods first, then class rows for batch 0 or the
                            // student's batch.
                            DataRow[] drTemp = dtPeriods.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + dr1["SubjectId"].ToString());
                            if (drTemp.Length == 0)
                            {
                                drTemp = dtClasses.Select("SubjectId=" + dr1["SubjectId"].ToString() + " and (batchid=0 or batchid=" + dr["batchid"].ToString() + ")");

                            }


                            // Only the first matching attendance row counts, and its AttendCount
                            // is printed as its raw string.
                            DataRow[] drTemp1 = dtAttendance.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + dr1["SubjectId"].ToString());

                            str.Append("<tr>");
                            str.Append("<td class='cellBorder'>" + Sno.ToString() + "</td><td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td>");
                            str.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(dr1["ShortName"].ToString()) + "</td>");

                            // Attendance is printed only when some held row was found; without
                            // held rows both cells show zero, even when an attendance row exists.
                            if (drTemp.Length > 0)
                            {

                                // The HeldCount of all matching rows is summed and shown here.
                                str.Append("<td class='cellBorder'>" + drTemp.Sum(r => Convert.ToDouble(r["HeldCount"])) + "</td>");
                                if (drTemp1.Length > 0)
                                {
                                    str.Append("<td class='cellBorder'>" + drTemp1[0]["AttendCount"].ToString() + "</td>");
                                }
                                else
                                {
                                    str.Append("<td class='cellBorder'>0</td>");
                                }
                            }
                            else
                            {
                                str.Append("<td class='cellBorder'>0</td><td class='cellBorder'>0;</td>");
                            }
                            str.Append("</tr>");


                            Sno += 1;
                        }
                    }

                    str.Append("</table>");
                    str.Append("</td></tr>");
                    str.Append("</table>");
                    str.Append("</div></center>");
                    // The utility buttons get an empty handler string here, unlike the
                    // single-student report.
                    str.Append("<br/>" + AppendUtilityButtons(true, ""));
                }
                else
                {
                    str.Append("<span class='style24'>No students !</span>");

                }
            }
            else
            {
                str.Append("<span class='style24'>Sorry, database error !</span>");

            }
        }
        else
        {
            str.Append("<span class='style24'>Sorry, database error !</span>");

        }

        return str.ToString();
    }
    /// <summary>
    /// Gives the same report as ShowJNTUClassAttendance but only for students whose roomno is not
    /// '-', listed in rollno order. The held and attended rules and the row numbering match that
    /// method.
    /// </summary>
    public string ShowHostelersJNTUClassAttendance(int CourseId, int BranchId, int SemesterId, int SectionId,
            string FromDate, string ToDate, string CourseName, string Branch, string SemesterName)
    {
        StringBuilder str = new StringBuilder();
        string[] Dates = CreateDates(FromDate, ToDate);
        DataSet ds = null;

        objDal = new CAPAdminDAL();
        ds = objDal.GetClassAttendance(CourseId, BranchId, SemesterId, SectionId, Dates[0], Dates[1]);
        if (ds != null)
        {
            if (ds.Tables.Count >= 4)
            {
                DataTable dtSubjects = ds.Tables[0];
                DataTable dtPeriods = ds.Tables[2];
                DataTable dtClasses = ds.Tables[1];
                DataTable dtStudents = ds.Tables[3];
                DataTable dtAttendance = ds.Tables[4];
                if (dtStudents.Rows.Count > 0)
                {
                    str.Append("<center><div id='tblReport' style='background-color:White'>");
                    str.Append("<table width='98%' class='reportTable' cellpadding='2' cellspacing='0'>");
                    string ReportName = "STUDENTS ATTENDANCE PARTICULARS <br/>(To be submitted to JNTUK in every fortnight)";
                    if (FromDate != string.Empty)
                    {
                        ReportName += "<br/>From " + HttpUtility.HtmlEncode(FromDate) + " To " + HttpUtility.HtmlEncode(ToDate);
                    }

                    str.Append("<tr class='reportHeading1'><td colspan='4'>" + ReportHead(ReportName) + "</td></tr>");
                    str.Append("<tr class='reportHeading2'><td align='center' colspan='4'></td></tr>");
                    str.Append("<tr class='reportData1'><td style='width:15%' align='right'><b>Course:</b></td><td style='width:35%' align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td>");
                    str.Append("<td style='width:15%' align='right'><b>Semester:</b></td><td  align='left'>" + HttpUtility.HtmlEncode(SemesterName) + "</td></tr>");
                    if (Branch != string.Empty)
                    {
                        str.Append("<tr class='reportData1'><td align='right'><b>Branch:</b></td><td align='left' colspan='2'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                    }
                    str.Append("<tr><td colspan='4'>");
                    str.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
                    str.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'>Sl.No</td><td align='left' class='cellBorder'>Roll.No/H.T.No</td><td align='left' class='cellBorder'>Name of the Student</td>");
                    str.Append("<td align='left' class='cellBorder'>Subject</td><td class='cellBorder'>No.of</br>Classes</br>held</td><td class='cellBorder'>No.of</br>Classes<br/>present</td></tr>");

                    int Sno = 1;
                    DataRow[] drSubjects = dtSubjects.Select("SubjectType<>'O'");
                    // The second Select argument sorts the filtered students by rollno, so the
                    // serial numbers follow roll-number order.
                    DataRow[] drStudents1 = dtStudents.Select("roomno<>'-'", "rollno");
                    foreach (DataRow dr in drStudents1)
                    {
                        foreach (DataRow dr1 in drSubjects)
                        {

                            // Per-student period rows come first, falling back to class rows for
                            // batch 0 or the student's batch when none exist.
                            DataRow[] drTemp = dtPeriods.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + dr1["SubjectId"].ToString());
                            if (drTemp.Length == 0)
                            {
                                drTemp = dtClasses.Select("SubjectId=" + dr1["SubjectId"].ToString() + " and (batchid=0 or batchid=" + dr["batchid"].ToString() + ")");

                            }


                            // Only the first matching attendance row is shown, as its raw
                            // AttendCount string.
                            DataRow[] drTemp1 = dtAttendance.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + dr1["SubjectId"].ToString());

                            str.Append("<tr>");
                            str.Append("<td class='cellBorder'>" + Sno.ToString() + "</td><td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td>");
                            str.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(dr1["ShortName"].ToString()) + "</td>");

                            // With no held rows, both figure cells show zero whatever the
                            // attendance table holds.
                            if (drTemp.Length > 0)
                            {

                                str.Append("<td class='cellBorder'>" + drTemp.Sum(r => Convert.ToDouble(r["HeldCount"])) + "</td>");
                                if (drTemp1.Length > 0)
                                {
                                    str.Append("<td class='cellBorder'>" + drTemp1[0]["AttendCount"].ToString() + "</td>");
                                }
                                else
                                {
                                    str.Append("<td class='cellBorder'>0</td>");
                                }
                            }
                            else
                            {
                                str.Append("<td class='cellBorder'>0</td><td class='cellBorder'>0;</td>");
                            }
                            str.Append("</tr>");


                            // Sno goes up once per student and subject pair, not once per student.
                            Sno += 1;
                        }
                    }

                    str.Append("</table>");
                    str.Append("</td></tr>");
                    str.Append("</table>");
                    str.Append("</div></center>");
                    str.Append("<br/>" + AppendUtilityButtons(true, ""));
                }
                else
                {
                    str.Append("<span class='style24'>No students !</span>");

                }
            }
            else
            {
                str.Append("<span class='style24'>Sorry, database error !</span>");

            }
        }
        else
        {
            str.Append("<span class='style24'>Sorry, database error !</span>");

        }

        return str.ToString();
    }
    /// <summary>
    /// Builds the monthly report. A first query over the given range yields each student's month
    /// figures. A second query from the earliest date to the month's end yields the cumulative percentage, and the two are
    /// joined by roll number.
    /// </summary>
    public string ShowJNTUAClassAttendance(int CourseId, int BranchId, int SemesterId, int SectionId,
            string FromDate, string ToDate, string CourseName, string Branch, string SemesterName)
    {
        StringBuilder str = new StringBuilder();
        // Dates[1], the month end, serves as the end bound for both queries; Dates[0] gives the
        // month name before it is overwritten further down.
        string[] Dates = CreateDates(FromDate, ToDate);
        DataSet ds = null;

        objDal = new CAPAdminDAL();
        ds = objDal.GetClassAttendance(CourseId, BranchId, SemesterId, SectionId, Dates[0], Dates[1]);
        if (ds != null)
        {
            if (ds.Tables.Count >= 4)
            {
                // This in-memory table holds one summary row per student from the first query; the
                // second query only fills TotalPercent, and the HTML is rendered from this table
                // at the end.
                DataTable dt = new DataTable();
                dt.Columns.Add("RollNo", typeof(string));
                dt.Columns.Add("StudentName", typeof(string));
                dt.Columns.Add("Held", typeof(Int16));
                dt.Columns.Add("Attended", typeof(Int16));
                dt.Columns.Add("MonthPercent", typeof(double));
                dt.Columns.Add("TotalPercent", typeof(double));


                DataTable dtSubjects = ds.Tables[0];
                DataTable dtPeriods = ds.Tables[2];
                DataTable dtClasses = ds.Tables[1];
                DataTable dtStudents = ds.Tables[3];
                DataTable dtAttendance = ds.Tables[4];
                if (dtStudents.Rows.Count > 0)
                {
                    string MonthName = string.Empty;

                    // MonthName stays empty when there is no start bound; otherwise DateTime.Parse
                    // reads Dates[0] and formats it as an abbreviated month name, a comma and a
                    // four-digit year.
                    if (Dates[0] != string.Empty)
                    {
                        MonthName = DateTime.Parse(Dates[0]).ToString("MMM, yyyy");
                    }


                    // The subject filter is taken from the first query and reused unchanged for
                    // the cumulative pass below.
                    DataRow[] drSubjects = dtSubjects.Select("SubjectType<>'O'");
                    double Held = 0;
                    double Attended = 0;
                    double Percent = 0;

                    // Held and Attended are reset for each student and summed over every included
                    // subject, so the figures are totals across subjects, not per subject.
                    foreach (DataRow dr in dtStudents.Rows)
                    {
                        Held = 0;
                        Attended = 0;
                        foreach (DataRow dr1 in drSubjects)
                        {

                            // Held rows come from the per-student periods when present, otherwise
                            // from class rows for batch 0 or the student's batch.
                            DataRow[] drTemp = dtPeriods.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + dr1["SubjectId"].ToString());
                            if (drTemp.Length == 0)
                            {
                                drTemp = dtClasses.Select("SubjectId=" + dr1["SubjectId"].ToString() + " and (batchid=0 or batchid=" + dr["batchid"].ToString() + ")");

                            }

                            // Every matching held row adds its HeldCount; when neither source
                            // matches, nothing is added for that subject.
                            foreach (DataRow dr11 in drTemp)
                            {
                                Held += Convert.ToDouble(dr11["HeldCount"]);
                            }


                            // Only the first attendance row's AttendCount is added, whether or not
                            // held rows were found for the subject.
                            DataRow[] drTemp1 = dtAttendance.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + dr1["SubjectId"].ToString());
                            if (drTemp1.Length > 0)
                            {
                                Attended += Convert.ToDouble(drTemp1[0]["AttendCount"]);
                            }

                        }
                        DataRow drNew = dt.NewRow();
                        drNew["RollNo"] = dr["RollNo"];
                        drNew["StudentName"] = dr["StudentName"];
                        drNew["Held"] = Held;
                        drNew["Attended"] = Attended;
                        // Percent is reset so that a student with nothing held gets 0 instead of
                        // the previous student's value; 45 attended of 60 held gives 75.
                        Percent = 0;
                        if (Held > 0)
                        {
                            Percent = Attended / Held * 100;
                        }
                        drNew["MonthPercent"] = Percent;
                        dt.Rows.Add(drNew);

                    }

                    // Moving the start bound back to the earliest date before the second query gives
                    // the cumulative figures up to the end of the reporting month (GetClassAttendance
                    // sends the end bound only with a start bound). This overwrites Dates[0], so the
                    // month start is no longer available after this point.
                    Dates[0] = "01-Jan-1900";
                    // The second query runs through the same objDal instance with the same course,
                    // branch, semester and section ids.
                    ds = objDal.GetClassAttendance(CourseId, BranchId, SemesterId, SectionId, Dates[0], Dates[1]);
                    // If this query returns null or too few tables, TotalPercent stays unset on
                    // every row and the report still renders with the month figures alone.
                    if (ds != null)
                    {
                        if (ds.Tables.Count >= 4)
                        {
                            // The table variables now point at the cumulative result, while
                            // drSubjects still holds the subject rows from the first query.
                            dtSubjects = ds.Tables[0];
                            dtPeriods = ds.Tables[2];
                            dtClasses = ds.Tables[1];
                            dtStudents = ds.Tables[3];
                            dtAttendance = ds.Tables[4];

                            // The cumulative pass repeats the month calculation over the wider
                            // range for each student in the new student table.
                            foreach (DataRow dr in dtStudents.Rows)
                            {
                                Held = 0;
                                Attended = 0;
                                foreach (DataRow dr1 in drSubjects)
                                {

                                    DataRow[] drTemp = dtPeriods.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + dr1["SubjectId"].ToString());
                                    if (drTemp.Length == 0)
                                    {
                                        drTemp = dtClasses.Select("SubjectId=" + dr1["SubjectId"].ToString() + " and (batchid=0 or batchid=" + dr["batchid"].ToString() + ")");
                                    }
                                    foreach (DataRow dr11 in drTemp)
                                    {
                                        Held += Convert.ToDouble(dr11["HeldCount"]);
                                    }
                                    DataRow[] drTemp1 = dtAttendance.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + dr1["SubjectId"].ToString());
                                    if (drTemp1.Length > 0)
                                    {
                                        Attended += Convert.ToDouble(drTemp1[0]["AttendCount"]);
                                    }

                                }
                                // Rows are matched by roll number text; a student found only in
                                // the cumulative result has no row and is skipped, and one found
                                // only in the month result keeps TotalPercent unset.
                                DataRow[] drTemp11 = dt.Select("RollNo='" + dr["RollNo"].ToString() + "'");
                                if (drTemp11.Length > 0)
                                {
                                    Percent = 0;
                                    if (Held > 0)
                                    {
                                        // Example: 180 attended of 240 held across the whole range
                                        // gives a cumulative 75.
                                        Percent = Attended / Held * 100;
                                    }
                                    drTemp11[0]["TotalPercent"] = Percent;
                                }

                            }
                            // AcceptChanges marks the edited rows as unchanged; the rendering
                            // below reads the values directly.
                            dt.AcceptChanges();
                        }
                    }

                    // The first pass added one row per student, so this holds whenever the student
                    // table was non-empty.
                    if (dt.Rows.Count > 0)
                    {
                        int Sno = 1;
                        str.Append("<center><div id='tblReport' style='background-color:White'>");
                        str.Append("<table width='95%' cellpadding='2' cellspacing='0' class='reportTable'>");


                        str.Append("<tr align='left'><td colspan='3' style='height:30px'>&nbsp;</td></tr>");
                        str.Append("<tr align='left'><td colspan='3' class='reportMainHeading' align='center'><u>Monthly Attendance of the Students</u></td></tr>");
                        str.Append("<tr align='left'><td colspan='3' style='height:30px'>&nbsp;</td></tr>");
                        // CollegeName and CollegeCode are class members and are inserted as they
                        // are, unlike the caller-supplied names, which are encoded.
                        str.Append("<tr class='reportData1' align='left'><td style='width:30%'  ><b>College Name</b></td><td style='width1%'>:</td><td>" + CollegeName + "</td></tr>");
                        str.Append("<tr class='reportData1' align='left'><td align='left'><b>College Code</b></td><td>:</td><td align='left'>" + CollegeCode + "</td></tr>");
                        str.Append("<tr class='reportData1' align='left'><td align='left'><b>Course</b></td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                        if (Branch != string.Empty)
                        {
                            str.Append("<tr class='reportData1' align='left'><td><b>Branch</b></td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                        }
                        str.Append("<tr class='reportData1' align='left'><td align='left'><b>Semester</b></td><td>:</td><td>" + HttpUtility.HtmlEncode(SemesterName) + "</td></tr>");
                        str.Append("<tr class='reportData1' align='left'><td align='left'><b>Month Of Reporting</b></td><td>:</td><td align='left'>" + MonthName + "</td></tr>");

                        str.Append("<tr ><td colspan='3'>&nbsp;</td></tr>");
                        str.Append("<tr><td colspan='3'>");
                        str.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
                        str.Append("<tr class='reportHeading2WithBackground'>");
                        // The header spans two rows: the first three columns use rowspan 2, and
                        // "Attendance Particulars" spans the four figure columns of the second
                        // row.
                        str.Append("<td class='cellBorder' rowspan='2'>Sl.No</td>");
                        str.Append("<td class='cellBorder' align='center' rowspan='2'>Admission</br>No.Of the</br>Student</td>");
                        str.Append("<td class='cellBorder' rowspan='2'>Name of the Student</td>");
                        str.Append("<td colspan='4'>Attendance Particulars</td>");
                        str.Append("</tr>");
                        str.Append("<tr class='reportHeading2WithBackground'>");
                        str.Append("<td class='cellBorder'>Classes<br/>Held in<br/>the Month</td>");
                        str.Append("<td class='cellBorder'>Classes<br/>Attended in<br/>the Month</td>");
                        str.Append("<td class='cellBorder'>% of<br/>Attendance</td>");
                        str.Append("<td class='cellBorder'>Cumulative % of<br/>Attendance<br/>up to the reporting<br/>Month</td>");

                        str.Append("</tr>");

                        foreach (DataRow dr in dt.Rows)
                        {
                            str.Append("<tr>");
                            str.Append("<td class='cellBorder'>" + Sno.ToString() + "</td>");
                            str.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td>");
                            str.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td>");
                            // Held and Attended are printed from the summary table's columns as
                            // their default strings.
                            str.Append("<td class='cellBorder'>" + dr["Held"].ToString() + "</td>");
                            str.Append("<td class='cellBorder'>" + dr["Attended"].ToString() + "</td>");
                            // The "{0:0.00}" format always shows at least one integer digit, so 0
                            // renders as "0.00", unlike the "#.00" format in the horizontal
                            // report.
                            str.Append("<td class='cellBorder'>" + string.Format("{0:0.00}", dr["MonthPercent"]) + "</td>");
                            str.Append("<td class='cellBorder'>" + string.Format("{0:0.00}", dr["TotalPercent"]) + "</td>");
                            str.Append("</tr>");

                            Sno += 1;
                        }

                        str.Append("</table>");
                        str.Append("</td></tr>");
                        str.Append("</table>");
                        str.Append("</div></center>");
                        // The utility buttons get an empty handler string, as in the class-wide
                        // listings.
                        str.Append("<br/>" + AppendUtilityButtons(true, ""));
                    }
                }
                else
                {
                    str.Append("<span class='style24'>No students !</span>");

                }
            }
            else
            {
                str.Append("<span class='style24'>Sorry, database error !</span>");

            }
        }
        else
        {
            str.Append("<span class='style24'>Sorry, database error !</span>");

        }

        return str.ToString();
    }

}
