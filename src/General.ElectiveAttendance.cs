/*
 * Renders HTML attendance reports for classes whose subjects are split into common subjects and
 * elective subjects. Each report reads the DataSet's tables by position: subjects, class held
 * totals, per-student held totals, students, per-student attend counts, and, for the area report
 * only, elective areas. Two methods lay out a whole class with one row per student. The other two
 * lay out a single student, either with one subject per row or as HELD, ATTEND and % rows across
 * subject columns. All four append markup to one StringBuilder in document order, HTML-encode the
 * names and captions they print, and compute percentages as attended over held times 100, shown
 * with the "#.00" format.
 */
using System;
using System.Data;
using System.Text;
using System.Web;


public partial class General
{
    /// <summary>
    /// Builds the class report grouped by elective area. For each row of Tables[5] it writes a
    /// header row with the common subjects followed by that area's subjects, then a row of class
    /// held counts labelled with the area name, then one row per student whose ElectiveId matches
    /// the area. Students whose ElectiveId matches no area row are never listed, and an empty area
    /// table gives an empty grid. The method returns only the "No students !" span when Tables[3]
    /// has no rows.
    /// </summary>
    public string ShowClassAtendanceOfElectives(DataSet DsTables, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowCourseDetails, string CourseName, string Branch, string Semester, string SectionName, bool IncludeReportId)
    {
        StringBuilder sb = new StringBuilder();
        // Columns read from these tables: subjects (SubjectId, ShortName, ElectiveId), class
        // totals (SubjectId, HeldCount), student totals and details (StudentId, SubjectId,
        // HeldCount or AttendCount), students (StudentId, RollNo, StudentName, ElectiveId), and
        // areas (ElectiveId, ElectiveArea).
        DataTable dtClassSub = DsTables.Tables[0];
        DataTable dtClassTotal = DsTables.Tables[1];
        DataTable dtStudAttenTotal = DsTables.Tables[2];
        DataTable dtStudent = DsTables.Tables[3];
        DataTable dtStudAttenDet = DsTables.Tables[4];
        DataTable dtElectedAreas = DsTables.Tables[5];
        // Only the student count is checked here; the other tables may be empty, and each lookup
        // below then falls back to zero or writes nothing.
        if (dtStudent.Rows.Count > 0)
        {
            // The id attribute is written only when IncludeReportId is set; otherwise the div
            // carries only its style.
            sb.Append("<center><div  style='width:800px;background-color:White' " + ((IncludeReportId) ? "id='tblReport'":"") + ">");
            sb.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
            if (IsShowReportHead)
            {
                sb.Append("<tr><td>");
                string title = "ATTENDANCE REPORT";
                // The date range is appended only when FromDate is non-empty, and ToDate is not
                // checked, so an empty ToDate yields a title ending in "- ".
                if (FromDate != "")
                {
                    title += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                }
                // ReportHead receives the plain title text; the dates are HTML-encoded before
                // concatenation.
                sb.Append(ReportHead(title));
                sb.Append("</td></tr>");
            }
            if (IsShowCourseDetails)
            {
                sb.Append("<tr><td>");
                sb.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                sb.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Course</td>");
                sb.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                // Branch and Section rows are omitted when their strings are empty, while Course
                // and Semester rows are always written, even when empty.
                if (Branch != "")
                {
                    sb.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                }
                sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                if (SectionName != "")
                {
                    sb.Append("<tr><td align='right' class='reportHeading2'>Section</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(SectionName) + "</td></tr>");
                }
                sb.Append("</table>");
                sb.Append("</td></tr>");
            }
            sb.Append("<tr><td>");
            sb.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
            // The serial number is set once, outside the area loop, so numbering runs on across
            // area blocks: with 5 students in the first area, the second area's first student is
            // numbered 6.
            int k = 1;
            // Common subjects are those with a null or zero ElectiveId. This array is computed
            // once and repeated at the start of every area block, so those columns appear in each
            // block.
            DataRow[] drsub = dtClassSub.Select("ElectiveId Is Null Or ElectiveId=0");
            foreach(DataRow drArea in dtElectedAreas.Rows)
            {
                // tot is reset for each area, so it sums the class held counts of the common
                // subjects plus only this area's subjects. For example, common subjects held 30
                // and 20 plus an area subject held 12 give 62.
                int tot = 0;
                sb.Append("<tr class='reportHeading2WithBackground'>");
                sb.Append("<td class='cellBorder'>Sl.No</td><td align='left' class='cellBorder'>Roll.No</td><td align='left' class='cellBorder'>Student Name</td>");
                foreach (DataRow dr in drsub)
                {
                    sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortName"].ToString()) + "</td>");
                }
                // The area's subjects follow the common ones, and the later loops visit the two
                // arrays in the same order so data cells line up under these headers.
                DataRow[] drsubArea = dtClassSub.Select("ElectiveId=" + drArea["ElectiveId"].ToString());
                foreach (DataRow dr in drsubArea)
                {
                    sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortName"].ToString()) + "</td>");
                }
                sb.Append("<td class='cellBorder'>TOTAL</td><td class='cellBorder'>%</td>");
                sb.Append("</tr>");
                DataRow[] drCTK = null;
                // Second header row: the area name spans the Sl.No, Roll.No and Name columns, and
                // each subject cell holds the first matching class-total HeldCount, or 0 when the
                // subject has no class-total row.
                sb.Append("<tr class='reportHeading2WithBackground'><td align='left' colspan='3' class='cellBorder'>" + HttpUtility.HtmlEncode(drArea["ElectiveArea"].ToString()) + "</td>");
                foreach (DataRow dr in drsub)
                {
                    drCTK = dtClassTotal.Select("SubjectId=" + dr["SubjectId"].ToString());
                    if (drCTK != null && drCTK.Length > 0)
                    {
                        sb.Append("<td class='cellBorder'>" + drCTK[0]["HeldCount"].ToString() + "</td>");
                        // HeldCount goes through Convert.ToInt16, so a value above 32767 throws
                        // OverflowException instead of being summed.
                        tot += Convert.ToInt16(drCTK[0]["HeldCount"]);
                    }
                    else
                    {
                        sb.Append("<td class='cellBorder'>0</td>");
                    }
                }
                foreach (DataRow dr in drsubArea)
                {
                    drCTK = dtClassTotal.Select("SubjectId=" + dr["SubjectId"].ToString());
                    if (drCTK != null && drCTK.Length > 0)
                    {
                        sb.Append("<td class='cellBorder'>" + drCTK[0]["HeldCount"].ToString() + "</td>");
                        tot += Convert.ToInt16(drCTK[0]["HeldCount"]);
                    }
                    else
                    {
                        sb.Append("<td class='cellBorder'>0</td>");
                    }
                }
                // The % cell of the held-count row is left blank; only student rows carry a
                // percentage.
                sb.Append("<td class='cellBorder'>" + tot + "</td><td class='cellBorder'>&nbsp;</td>");
                sb.Append("</tr>");
                // Students are matched to the area by ElectiveId, so a student appears only in the
                // block of their own area.
                DataRow []drS = dtStudent.Select("ElectiveId=" + drArea["ElectiveId"].ToString());
                foreach (DataRow dr in drS)
                {
                    sb.Append("<tr class='reportData1'>");
                    sb.Append("<td class='cellBorder'>" + k + "</td>");
                    sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td>");
                    sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td>");
                    DataRow[] dr1 = dtStudAttenTotal.Select("StudentId=" + dr["StudentId"].ToString());
                    double totalclasses = 0;
                    // If the student has any row in the per-student totals, isChange is true. Held
                    // counts are then taken from that table subject by subject, starting from
                    // zero; otherwise the class total tot is used as the whole denominator.
                    bool isChange = (dr1.Length > 0);
                    // In the isChange case a subject with no per-student total row adds 0 held,
                    // even if the class total has a count for it. The choice between the two
                    // sources is made once per student, not per subject.
                    totalclasses = (isChange) ? 0 : tot;
                    double totalpresent = 0;
                    DataRow[] drClAttnd = null;
                    double classheld = 0; int attend = 0;
                    foreach (DataRow drSub in drsub)
                    {
                        if (isChange)
                        {
                            // dr1 is replaced with the row for this student and subject, narrowing
                            // the student-wide lookup used to set isChange.
                            dr1 = dtStudAttenTotal.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + drSub["SubjectId"].ToString());
                        }
                        // Only the first detail row for the student and subject is read; with
                        // none, attend stays 0 for this subject.
                        drClAttnd = dtStudAttenDet.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + drSub["SubjectId"].ToString());
                        attend = 0; classheld = 0;
                        if (isChange)
                        {
                            if (dr1.Length > 0)
                            {
                                classheld = Convert.ToDouble(dr1[0]["HeldCount"]);
                            }
                            totalclasses += classheld;
                        }
                        if (drClAttnd.Length > 0)
                        {
                            // AttendCount is converted to Int16, so counts beyond 32767 throw.
                            attend = Convert.ToInt16(drClAttnd[0]["AttendCount"]);
                        }
                        totalpresent += Convert.ToDouble(attend);
                        if (!isChange)
                        {
                            sb.Append("<td class='cellBorder'>" + attend + "</td>");
                        }
                        else
                        {
                            // In isChange mode the cell shows attended and held together,
                            // separated by a single backslash character (the C# escape "\\"). For
                            // example, 9 of 12 prints as 9\12; nowrap keeps the pair on one line.
                            sb.Append("<td class='cellBorder' nowrap='nowrap'>" + attend + "\\" + classheld + "</td>");
                        }
                    }
                    // Elective-area subjects repeat the same per-subject steps as the common
                    // subjects, adding to the same running totals.
                    foreach (DataRow drSub in drsubArea)
                    {
                        if (isChange)
                        {
                            dr1 = dtStudAttenTotal.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + drSub["SubjectId"].ToString());
                        }
                        drClAttnd = dtStudAttenDet.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + drSub["SubjectId"].ToString());
                        attend = 0; classheld = 0;
                        if (isChange)
                        {
                            if (dr1.Length > 0)
                            {
                                classheld = Convert.ToDouble(dr1[0]["HeldCount"]);
                            }
                            totalclasses += classheld;
                        }
                        if (drClAttnd.Length > 0)
                        {
                            attend = Convert.ToInt16(drClAttnd[0]["AttendCount"]);
                        }
                        totalpresent += Convert.ToDouble(attend);
                        if (!isChange)
                        {
                            sb.Append("<td class='cellBorder'>" + attend + "</td>");
                        }
                        else
                        {
                            sb.Append("<td class='cellBorder' nowrap='nowrap'>" + attend + "\\" + classheld + "</td>");
                        }
                    }
                    // The TOTAL cell shows the attended sum alone, or attended\held when the
                    // student has their own held counts. Without them, the held total is the class
                    // figure shown in the row above.
                    if (!isChange)
                    {
                        sb.Append("<td class='cellBorder'>" + totalpresent + "</td>");
                    }
                    else
                    {
                        sb.Append("<td class='cellBorder' nowrap='nowrap'>" + totalpresent + "\\" + totalclasses + "</td>");
                    }
                    double percentage = 0;
                    // The percentage stays 0 when no classes were held, which avoids dividing by
                    // zero. Trace: held 30 and 12 with attended 27 and 9 gives 36 / 42 * 100 =
                    // 85.714…, printed as 85.71.
                    if (totalclasses > 0)
                    {
                        percentage = (totalpresent / totalclasses) * 100;
                    }
                    // With the "#.00" format a zero prints as ".00" with no leading digit, and 100
                    // prints as "100.00".
                    sb.Append("<td class='cellBorder'>" + String.Format("{0:#.00}", percentage) + "</td>");
                    sb.Append("</tr>");
                    k++;
                }
            }
            sb.Append("</table>");
            sb.Append("</td></tr>");
            sb.Append("</table>");
            sb.Append("</div></center>");
            if (IsShowReportHead)
            {
                // The utility buttons follow the report only when the report head is shown, wired
                // to call _onCancelClick().
                sb.Append("</br>" + AppendUtilityButtons(true, "_onCancelClick()"));
            }
        }
        else
        {
            sb.Append("<span class='style24'>No students !</span>");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Builds a class report for a single subject set. Every row of Tables[0] becomes a column,
    /// with no split into common and elective subjects, and only students whose ElectiveId equals
    /// the ElectiveId of the first subject row are listed. There is no area table and no area
    /// label.
    /// </summary>
    public string ShowClassSubjectAtendanceOfElective(DataSet DsTables, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowCourseDetails, string CourseName, string Branch, string Semester, string SectionName, bool IncludeReportId)
    {
        StringBuilder sb = new StringBuilder();
        DataTable dtClassSub = DsTables.Tables[0];
        DataTable dtClassTotal = DsTables.Tables[1];
        DataTable dtStudAttenTotal = DsTables.Tables[2];
        DataTable dtStudent = DsTables.Tables[3];
        DataTable dtStudAttenDet = DsTables.Tables[4];
        // The first subject row is read before the student check, so Tables[0] must have at least
        // one row or an exception is thrown. A null ElectiveId there maps to 0, which then selects
        // students whose ElectiveId is 0.
        int electiveId = (dtClassSub.Rows[0]["ElectiveId"] == DBNull.Value) ? 0 : Convert.ToInt16( dtClassSub.Rows[0]["ElectiveId"]);
        if (dtStudent.Rows.Count > 0)
        {
            sb.Append("<center><div  style='width:800px;background-color:White' " + ((IncludeReportId) ? "id='tblReport'" : "") + ">");
            sb.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
            if (IsShowReportHead)
            {
                sb.Append("<tr><td>");
                string title = "ATTENDANCE REPORT";
                if (FromDate != "")
                {
                    title += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                }
                sb.Append(ReportHead(title));
                sb.Append("</td></tr>");
            }
            if (IsShowCourseDetails)
            {
                sb.Append("<tr><td>");
                sb.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                sb.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Course</td>");
                sb.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                if (Branch != "")
                {
                    sb.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                }
                sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                if (SectionName != "")
                {
                    sb.Append("<tr><td align='right' class='reportHeading2'>Section</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(SectionName) + "</td></tr>");
                }
                sb.Append("</table>");
                sb.Append("</td></tr>");
            }
            sb.Append("<tr><td>");
            sb.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
            sb.Append("<tr class='reportHeading2WithBackground'>");
            sb.Append("<td class='cellBorder'>Sl.No</td><td align='left' class='cellBorder'>Roll.No</td><td align='left' class='cellBorder'>Student Name</td>");
            // Header cells follow the row order of Tables[0], and the held-count row and each
            // student row iterate the same rows in the same order.
            foreach (DataRow dr in dtClassSub.Rows)
            {
                sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortName"].ToString()) + "</td>");
            }
            sb.Append("<td class='cellBorder'>TOTAL</td><td class='cellBorder'>%</td>");
            sb.Append("</tr>");
            int k = 1;
            // tot sums the class held counts of every subject in Tables[0] and is the denominator
            // for students without their own held totals.
            int tot = 0;
            DataRow[] drCTK=null;
            // This row of class-held counts has one blank label cell spanning the first three
            // columns. It follows straight after the header row.
            sb.Append("<tr class='reportHeading2WithBackground'><td align='left' colspan='3' class='cellBorder'>&nbsp;</td>");
            foreach (DataRow dr in dtClassSub.Rows)
            {
                drCTK = dtClassTotal.Select("SubjectId=" + dr["SubjectId"].ToString());
                if (drCTK != null && drCTK.Length > 0)
                {
                    sb.Append("<td class='cellBorder'>" + drCTK[0]["HeldCount"].ToString() + "</td>");
                    // As in the area report, HeldCount passes through Convert.ToInt16 and throws
                    // above 32767.
                    tot+=Convert.ToInt16(drCTK[0]["HeldCount"]);
                }
                else
                {
                    sb.Append("<td class='cellBorder'>0</td>");
                }
            }
            sb.Append("<td class='cellBorder'>" + tot + "</td><td class='cellBorder'>&nbsp;</td>");
            sb.Append("</tr>");
            // Students are chosen by the elective taken from the first subject row, not from the
            // subject rows as a whole. If no student matches, the report is the held-count row
            // alone.
            DataRow[] drStu = dtStudent.Select("ElectiveId=" + electiveId);
            foreach (DataRow dr in drStu)
            {
                sb.Append("<tr class='reportData1'>");
                sb.Append("<td class='cellBorder'>" + k + "</td>");
                sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td>");
                sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td>");
                DataRow[] dr1 = dtStudAttenTotal.Select("StudentId=" + dr["StudentId"].ToString());
                double totalclasses = 0;
                // isChange has the same meaning as in the area report: any per-student total row
                // switches this student to per-subject held counts, and subjects without such a
                // row then count 0 held.
                bool isChange = (dr1.Length > 0);
                totalclasses = (isChange) ? 0 : tot;
                double totalpresent = 0;
                DataRow[] drClAttnd = null;
                double classheld = 0; int attend = 0;
                // Per-subject attendance is written to its own cell, as in the area report, and
                // summed for the total and the %.
                foreach (DataRow drSub in dtClassSub.Rows)
                {
                    if (isChange)
                    {
                        dr1 = dtStudAttenTotal.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + drSub["SubjectId"].ToString());
                    }
                    drClAttnd = dtStudAttenDet.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + drSub["SubjectId"].ToString());
                    attend = 0; classheld = 0;
                    if (isChange)
                    {
                        if (dr1.Length > 0)
                        {
                            classheld = Convert.ToDouble(dr1[0]["HeldCount"]);
                        }
                        totalclasses += classheld;
                    }
                    if (drClAttnd.Length > 0)
                    {
                        attend = Convert.ToInt16(drClAttnd[0]["AttendCount"]);
                    }
                    totalpresent += Convert.ToDouble(attend);
                    if (!isChange)
                    {
                        sb.Append("<td class='cellBorder'>" + attend + "</td>");
                    }
                    else
                    {
                        sb.Append("<td class='cellBorder' nowrap='nowrap'>" + attend + "\\" + classheld + "</td>");
                    }
                }
                // The TOTAL cell shows attended alone, or attended\held when the student's own
                // held counts were summed.
                if (!isChange)
                {
                    sb.Append("<td class='cellBorder'>" + totalpresent + "</td>");
                }
                else
                {
                    sb.Append("<td class='cellBorder' nowrap='nowrap'>" + totalpresent + "\\" + totalclasses + "</td>");
                }
                double percentage = 0;
                // A zero held total leaves the percentage at 0, which the "#.00" format prints as
                // ".00".
                if (totalclasses > 0)
                {
                    percentage = (totalpresent / totalclasses) * 100;
                }
                sb.Append("<td class='cellBorder'>" + String.Format("{0:#.00}", percentage) + "</td>");
                sb.Append("</tr>");
                k++;
            }
            sb.Append("</table>");
            sb.Append("</td></tr>");
            sb.Append("</table>");
            sb.Append("</div></center>");
            if (IsShowReportHead)
            {
                // The utility buttons are appended only alongside the report head, as in the other
                // reports.
                sb.Append("</br>" + AppendUtilityButtons(true, "_onCancelClick()"));
            }
        }
        else
        {
            sb.Append("<span class='style24'>No students !</span>");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Lists one student's attendance with one subject per row: serial number, name, held, attended
    /// and percentage. The common subjects come first, then those of the student's elective,
    /// followed by a TOTAL row. The student is the first row of Tables[3]. Unlike the class
    /// reports, the held count falls back to the class total separately for each subject.
    /// </summary>
    public string ShowStudentAttendanceElectives(DataSet DsTables, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowStudentDetails, bool IncludeReportId, string CourseName, string Branch, string SemesterName)
    {
        StringBuilder sb = new StringBuilder();
        DataTable dtClassSub = DsTables.Tables[0];
        DataTable dtClassTotal = DsTables.Tables[1];
        DataTable dtStudAttenTotal = DsTables.Tables[2];
        DataTable dtStudent = DsTables.Tables[3];
        DataTable dtStudAttenDet = DsTables.Tables[4];
        // There is no check for an empty student table; with no rows, Rows[0] below throws instead
        // of printing a message.
        sb.Append("<center><div style='background-color:White' " + ((IncludeReportId) ? "id='tblReport'" : "") + ">");
        sb.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
        if (IsShowReportHead)
        {
            sb.Append("<tr><td>");
            string title = "ATTENDANCE REPORT";
            if (FromDate != "")
            {
                title += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
            }
            sb.Append(ReportHead(title));
            sb.Append("</td></tr>");
        }

        int studentid = 0;
        // Only the first student row is used. Its StudentId filters every per-student lookup, and
        // its RollNo and Name feed the details block.
        DataRow dr = dtStudent.Rows[0];
        studentid = Convert.ToInt32(dr["StudentId"]);
        // A null ElectiveId on the student maps to 0. The elective-subject query below then
        // matches subjects with ElectiveId 0, which are also the common subjects, so those can be
        // listed twice.
        int electiveId = (dr["ElectiveId"] == DBNull.Value) ? 0 : Convert.ToInt16( dr["ElectiveId"]);
        if (IsShowStudentDetails)
        {
            sb.Append("<tr><td>");
            sb.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
            sb.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>RollNo</td>");
            sb.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td></tr>");
            sb.Append("<tr><td align='right' class='reportHeading2'>Student Name</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td></tr>");
            sb.Append("<tr><td align='right' class='reportHeading2'>Course</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
            if (Branch != "")
            {
                sb.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
            }
            sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(SemesterName)+ "</td></tr>");
            sb.Append("</table>");
            sb.Append("</td></tr>");
        }
        sb.Append("<tr><td>");
        sb.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
        // The header cells carry no cellBorder class, unlike the data rows below.
        sb.Append("<tr class='reportHeading2WithBackground'><td>Sl.No.</td><td>Subject</td><td>Held</td><td>Attend</td><td>%</td></tr>");
        double totalheld = 0.0;
        double totalattend = 0.0;
        double percentage = 0.0;
        double held = 0;
        double attend = 0;
        int k = 1;
        DataRow[] drsub = null;
        DataRow[] drStudAttenDet = null;
        // Common subjects (null or zero ElectiveId) are listed first, and k numbers rows across
        // both subject loops.
        DataRow[] drsubArea = dtClassSub.Select("ElectiveId Is Null Or ElectiveId=0");
        foreach (DataRow drSub in drsubArea)
        {
            held = 0;
            attend = 0;
            percentage = 0;
            sb.Append("<tr class='reportData1'><td class='cellBorder'>" + k + "</td>");
            sb.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(drSub["ShortName"].ToString()) + "</td>");
            // The student's own held total is preferred. When it is missing, the class total for
            // the subject is used, and when both are missing, the cell shows 0 and nothing is
            // added to totalheld.
            drsub = dtStudAttenTotal.Select("StudentId=" + studentid + " And SubjectId=" + drSub["SubjectId"].ToString());
            if (drsub == null || drsub.Length <= 0)
            {
                drsub = dtClassTotal.Select("SubjectId=" + drSub["SubjectId"].ToString());
            }
            if (drsub != null && drsub.Length > 0)
            {
                // The printed held value is the raw column text, while the numeric copy in held
                // drives the sums and the percentage.
                sb.Append("<td class='cellBorder'>" + drsub[0]["HeldCount"].ToString() + "</td>");
                held = Convert.ToDouble(drsub[0]["HeldCount"]);
                totalheld+=held;
            }
            else
            {
                sb.Append("<td class='cellBorder'>0</td>");
            }
            // Attendance comes from the first detail row for this student and subject; none means
            // 0, and nothing is added to totalattend.
            drStudAttenDet = dtStudAttenDet.Select("StudentId=" + studentid + " And SubjectId=" + drSub["SubjectId"].ToString());
            if (drStudAttenDet.Length > 0)
            {
                sb.Append("<td class='cellBorder'>" + drStudAttenDet[0]["AttendCount"].ToString() + "</td>");
                attend =Convert.ToDouble(drStudAttenDet[0]["AttendCount"]);
                totalattend += attend;
            }
            else
            {
                sb.Append("<td class='cellBorder'>0</td>");
            }
            // A subject with no held classes shows a 0 percentage (".00") instead of dividing by
            // zero. For example, 18 attended of 24 held prints 75.00.
            if (held > 0)
            {
                percentage = (attend / held) * 100;
            }
            sb.Append("<td class='cellBorder'>" + String.Format("{0:#.00}", percentage) + "</td>");
            sb.Append("</tr>");
            k++;
        }
        // Subjects of the student's own elective follow the common ones and use the same fallback
        // and percentage steps.
        DataRow[] drsubArea1 = dtClassSub.Select("ElectiveId=" + electiveId);
        foreach (DataRow drSub in drsubArea1)
        {
            held = 0;
            attend = 0;
            percentage = 0;
            sb.Append("<tr class='reportData1'><td class='cellBorder'>" + k + "</td>");
            sb.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(drSub["ShortName"].ToString()) + "</td>");
            drsub = dtStudAttenTotal.Select("StudentId=" + studentid + " And SubjectId=" + drSub["SubjectId"].ToString());
            if (drsub == null || drsub.Length <= 0)
            {
                drsub = dtClassTotal.Select("SubjectId=" + drSub["SubjectId"].ToString());
            }
            if (drsub != null && drsub.Length > 0)
            {
                sb.Append("<td class='cellBorder'>" + drsub[0]["HeldCount"].ToString() + "</td>");
                held = Convert.ToDouble(drsub[0]["HeldCount"]);
                totalheld += held;
            }
            else
            {
                sb.Append("<td class='cellBorder'>0</td>");
            }
            drStudAttenDet = dtStudAttenDet.Select("StudentId=" + studentid + " And SubjectId=" + drSub["SubjectId"].ToString());
            if (drStudAttenDet.Length > 0)
            {
                sb.Append("<td class='cellBorder'>" + drStudAttenDet[0]["AttendCount"].ToString() + "</td>");
                attend = Convert.ToDouble(drStudAttenDet[0]["AttendCount"]);
                totalattend += attend;
            }
            else
            {
                sb.Append("<td class='cellBorder'>0</td>");
            }
            if (held > 0)
            {
                percentage = (attend / held) * 100;
            }
            sb.Append("<td class='cellBorder'>" + String.Format("{0:#.00}", percentage) + "</td>");
            sb.Append("</tr>");
            k++;
        }
        // The overall percentage uses the summed counts, not an average of per-subject
        // percentages. For example, 10 of 10 plus 0 of 30 gives 25.00, not 50.00.
        percentage = 0;
        if (totalheld > 0)
        {
            percentage = (totalattend / totalheld) * 100;
        }
        // TOTAL spans the serial and subject columns, so the held and attended sums sit under the
        // Held and Attend headings.
        sb.Append("<tr class='reportHeading2WithBackground'><td colspan='2' align='right' class='cellBorder'>TOTAL</td>");
        sb.Append("<td class='cellBorder'>" + totalheld + "</td><td>" + totalattend + "</td>");
        sb.Append("<td class='cellBorder'>" + String.Format("{0:#.00}", percentage) + "</td>");
        sb.Append("</tr>");
        sb.Append("</table>");
        sb.Append("</td><tr>");
        sb.Append("</table></div></center>");
        if (IsShowReportHead)
        {
            // As in the other reports, the utility buttons appear only when the report head is
            // shown.
            sb.Append("<br/>" + AppendUtilityButtons(true, "_onCancelClick()"));
        }
        return sb.ToString();
    }
    /// <summary>
    /// Shows one student's attendance transposed: subjects become columns and the rows are HELD,
    /// ATTEND and %. The header lists the common subjects followed by the student's elective
    /// subjects. All three data rows are built in a single pass over the same subject order, with
    /// the same per-subject held fallback as the vertical report.
    /// </summary>
    public string ShowStudentAttendanceHorizontalElectives(DataSet DsTables, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowStudentDetails, bool IncludeReportId, string CourseName, string Branch, string Semester)
    {
        StringBuilder sb = new StringBuilder();
        DataTable dtClassSub = DsTables.Tables[0];
        DataTable dtClassTotal = DsTables.Tables[1];
        DataTable dtStudAttenTotal = DsTables.Tables[2];
        DataTable dtStudent = DsTables.Tables[3];
        DataTable dtStudAttenDet = DsTables.Tables[4];
        // As in the vertical report, the student table is read at Rows[0] without a count check,
        // so an empty table throws.
        sb.Append("<center><div style='background-color:White' " + ((IncludeReportId) ? "id='tblReport'" : "") + ">");
        sb.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
        if (IsShowReportHead)
        {
            sb.Append("<tr><td>");
            string title = "ATTENDANCE REPORT";
            if (FromDate != "")
            {
                title += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
            }
            sb.Append(ReportHead(title));
            sb.Append("</td></tr>");
        }

        int studentid = 0;
        int electiveId = 0;
        DataRow dr = dtStudent.Rows[0];
        studentid = Convert.ToInt32(dr["StudentId"]);
        // A null ElectiveId maps to 0, and subjects with ElectiveId 0 are then selected both as
        // common and as elective columns.
        electiveId = (dr["ElectiveId"] == DBNull.Value) ? 0 : Convert.ToInt16(dr["ElectiveId"]);
        if (IsShowStudentDetails)
        {
            sb.Append("<tr><td>");
            sb.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
            sb.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>RollNo</td>");
            sb.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td></tr>");
            sb.Append("<tr><td align='right' class='reportHeading2'>Student Name</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td></tr>");
            sb.Append("<tr><td align='right' class='reportHeading2'>Course</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
            if (Branch != "")
            {
                sb.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
            }
            sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
            sb.Append("</table>");
            sb.Append("</td></tr>");
        }
        sb.Append("<tr><td>");
        sb.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
        DataRow[] drsub = null;
        DataRow[] drsubdet = null;
        DataRow[] drsubArea = dtClassSub.Select("ElectiveId Is Null Or ElectiveId=0");
        // The header's first cell labels the row-title column, and the subject columns follow in
        // the order the data loops visit them.
        sb.Append("<tr class='reportHeading2WithBackground'><td>Held\\Attend</td>");
        foreach (DataRow drSub in drsubArea)
        {
            sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drSub["ShortName"].ToString()) + "</td>");
        }
        DataRow[] drsubArea1 = dtClassSub.Select("ElectiveId=" + electiveId);
        foreach (DataRow drSub in drsubArea1)
        {
            sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drSub["ShortName"].ToString()) + "</td>");
        }
        sb.Append("<td class='cellBorder'>TOTAL</td><td class='cellBorder'>%</td></tr>");
        double totalheld = 0.0;
        double totalattend = 0.0;
        double percentage = 0.0;
        double held = 0;
        double attend = 0;

        // Separate builders let each subject add a cell to all three rows during one loop. They
        // are appended to the main builder only after the totals are added.
        StringBuilder sbhelds = new StringBuilder();
        StringBuilder sbattends = new StringBuilder();
        StringBuilder sbpercents = new StringBuilder();
        sbhelds.Append("<tr class='reportHeading2'><td class='cellBorder'>HELD</td>");
        sbattends.Append("<tr class='reportHeading2'><td class='cellBorder'>ATTEND</td>");
        sbpercents.Append("<tr class='reportHeading2'><td class='cellBorder'>%</td>");
        foreach (DataRow drSub in drsubArea)
        {
            held = 0; attend = 0; percentage = 0;
            // The student's own held total is preferred, then the class total; with neither, the
            // HELD cell is 0 and totalheld is unchanged.
            drsubdet = dtStudAttenTotal.Select("StudentId=" + studentid + " And SubjectId=" + drSub["SubjectId"].ToString());
            if (drsubdet == null || drsubdet.Length <= 0)
            {
                drsubdet = dtClassTotal.Select("SubjectId=" + drSub["SubjectId"].ToString());
            }
            if (drsubdet != null && drsubdet.Length > 0)
            {
                held = Convert.ToDouble(drsubdet[0]["HeldCount"]);
                // Here the held value is printed from the converted double rather than the raw
                // column text, so the value's string form follows double formatting.
                sbhelds.Append("<td class='cellBorder'>" + held + "</td>");
                totalheld +=held;
            }
            else
            {
                sbhelds.Append("<td class='cellBorder'>0</td>");
            }
            // Only the first detail row is read for the attended count; without one, ATTEND shows
            // 0.
            drsub = dtStudAttenDet.Select("StudentId=" + studentid + " And SubjectId=" + drSub["SubjectId"].ToString());
            if (drsub.Length > 0)
            {
                attend = Convert.ToDouble(drsub[0]["AttendCount"]);
                sbattends.Append("<td class='cellBorder'>" + attend + "</td>");
                totalattend += attend;
            }
            else
            {
                sbattends.Append("<td class='cellBorder'>0</td>");
            }
            // A zero held count leaves this subject's percentage at 0, printed as ".00".
            if (held > 0)
            {
                percentage = (attend / held) * 100;
            }
            sbpercents.Append("<td class='cellBorder'>" + String.Format("{0:#.00}", percentage) + "</td>");
        }
        // Elective subjects repeat the same three-cell step, continuing the running totals after
        // the common subjects.
        foreach (DataRow drSub in drsubArea1)
        {
            held = 0; attend = 0; percentage = 0;
            drsubdet = dtStudAttenTotal.Select("StudentId=" + studentid + " And SubjectId=" + drSub["SubjectId"].ToString());
            if (drsubdet == null || drsubdet.Length <= 0)
            {
                drsubdet = dtClassTotal.Select("SubjectId=" + drSub["SubjectId"].ToString());
            }
            if (drsubdet != null && drsubdet.Length > 0)
            {
                held = Convert.ToDouble(drsubdet[0]["HeldCount"]);
                sbhelds.Append("<td class='cellBorder'>" + held+ "</td>");
                totalheld += held;
            }
            else
            {
                sbhelds.Append("<td class='cellBorder'>0</td>");
            }
            drsub = dtStudAttenDet.Select("StudentId=" + studentid + " And SubjectId=" + drSub["SubjectId"].ToString());
            if (drsub.Length > 0)
            {
                attend = Convert.ToDouble(drsub[0]["AttendCount"]);
                sbattends.Append("<td class='cellBorder'>" + attend + "</td>");
                totalattend += attend;
            }
            else
            {
                sbattends.Append("<td class='cellBorder'>0</td>");
            }
            if (held > 0)
            {
                percentage =(attend / held) * 100;
            }
            sbpercents.Append("<td class='cellBorder'>" + String.Format("{0:#.00}", percentage) + "</td>");
        }
        // The HELD and ATTEND rows end with their summed totals as the last cell.
        sbhelds.Append("<td class='cellBorder'>" + totalheld + "</td></tr>");
        sbattends.Append("<td class='cellBorder'>" + totalattend+ "</td></tr>");
        // The overall percentage is the summed attended over the summed held, written as the cell
        // after the subject cells in the % row. For example, 36 of 42 gives 85.71.
        percentage = 0;
        if (totalheld > 0)
        {
            percentage = (totalattend / totalheld) * 100;
        }
        sbpercents.Append("<td class='cellBorder'>" + String.Format("{0:#.00}", percentage) + "</td>");
        // The rows are emitted in the fixed order HELD, ATTEND, %, below the header row.
        sb.Append(sbhelds.ToString());
        sb.Append(sbattends.ToString());
        sb.Append(sbpercents.ToString());
        sb.Append("</table>");
        sb.Append("</td><tr>");
        sb.Append("</table></div></center>");
        if (IsShowReportHead)
        {
            // The utility buttons are added only when the report head is shown.
            sb.Append("<br/>" + AppendUtilityButtons(true, "_onCancelClick()"));
        }
        return sb.ToString();
    }
}
