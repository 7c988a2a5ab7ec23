/*
 * Renders school records as HTML fragments for the partial General class: a weekly timetable grid
 * with its subject and faculty allocation list, and a student's job offers, outings and
 * internships. The two timetable methods read a four-table DataSet supplied by the caller. They
 * first derive break columns from gaps between period times, then fill one row per weekday from
 * lecture rows looked up by day and period. The student methods fetch their own rows through the
 * NsCAPDAL data access classes, and the offers and internship methods reassign the shared objDal
 * field. Text taken from data or parameters is mostly passed through HttpUtility.HtmlEncode before
 * it is appended.
 */
using System;
using System.Web;
using System.Net.Mail;
using System.Data;
using NsCAPDAL;
using System.Text;
using System.Web.Security;
using System.Security.Cryptography;
using System.IO.Ports;

public partial class General
{
    /// <summary>
    /// Returns TimeTable as HTML
    /// </summary>
    public string ShowTimeTable(DataSet DsTables, string CourseName, string Branch, string Semester, int SectionId, string WEF)
    {
        // DsTables is read by index: 0 holds period rows (Period, StartTime, EndTime), 1 subject
        // rows (SubjectId, ShortForm, SubjectType, SubjectName), 2 lecture slots (DayId, Period,
        // SubjectId, BatchId) and 3 faculty rows (SubjectId, EmployeeName). CourseName decides
        // whether the course header, the setup hints and the signature block appear.
        StringBuilder sb = new StringBuilder();

        // With fewer than four tables only the database error message is produced. This check is
        // what lets Tables[3] be read further down without another test.
        if (DsTables.Tables.Count >= 4)
        {
            DataTable dtTimeTable = DsTables.Tables[0];
            DataTable dtSubjects = DsTables.Tables[1];
            DataTable dtLectures = DsTables.Tables[2];

            // periodsCount also sets the grid width. Each weekday row walks period numbers 1
            // through periodsCount, so the Period values are expected to run 1..N with N equal to
            // the number of period rows.
            int periodsCount = dtTimeTable.Rows.Count;
            int subjectsCount = dtSubjects.Rows.Count;


            // Both lists must be non-empty to draw anything. Otherwise setup hints are shown only
            // when CourseName is set, and an empty CourseName yields an empty string.
            if (periodsCount > 0 && subjectsCount > 0)
            {
                sb.Append("<center><div id='tblReport' style='background-color:White'>");
                sb.Append("<table width='95%' cellspacing='0' cellpadding='2'>");                
                // ReportHead supplies the title block, placed in one cell spanning the three
                // header columns.
                sb.Append("<tr><td colspan='3'>" + ReportHead("TIME TABLE") + "</td></tr>");

                // The descriptive header rows are printed only for a named course. Inside it,
                // Branch and Section are each optional.
                if (CourseName != "")
                {
                    sb.Append("<tr><td class='reportHeading2' align='right' style='width:46%'><b>Course</b></td><td style='width:1%'>:</td><td align='left' class='reportData2'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                    if (Branch != "")
                    {
                        sb.Append("<tr><td class='reportHeading2' align='right'><b>Branch</b></td><td >:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                    }
                    sb.Append("<tr><td class='reportHeading2' align='right'><b>Semester</b></td><td >:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                    // A SectionId of 0 or 1 prints no Section row, so only a second or later
                    // section is labelled. Being an int, it is appended without encoding.
                    if(SectionId > 1)
                    {
                        sb.Append("<tr><td class='reportHeading2' align='right'><b>Section</b></td><td >:</td><td class='reportData2' align='left'>" + SectionId + "</td></tr>");
                    }
                    sb.Append("<tr><td class='reportHeading2' align='right'><b>w.e.f</b></td><td>:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(WEF) + "</td></tr>");
                }
                sb.Append("</table>");

                // The second table is the timetable grid. Its header row is built next from the
                // period rows, with an extra column for every break.
                sb.Append("<table  width='95%'  cellpadding='2' cellspacing='0' >");
                sb.Append("<tr class='reportHeading2WithBackground'><td style='width:8%' class='cellBorder'>Day of week</td>");

                // EndTime carries the previous period's end across iterations, so the gap to the
                // next StartTme can be measured. breakperiod remembers the number of the period
                // before that gap.
                string StartTme = "";
                string EndTime = "";
                int breakperiod = 0;

                // dtBreak is an in-memory list of period numbers after which a break column
                // appears. Each weekday row queries it with Select so its blank break cells line
                // up with the header.
                DataTable dtBreak = new DataTable();
                dtBreak.Columns.Add("BreakPeriod", System.Type.GetType("System.Byte"));


                // Rows are taken in table order, so the gap check relies on periods arriving
                // sorted by time.
                foreach (DataRow row in dtTimeTable.Rows)
                {
                    StartTme = row["StartTime"].ToString();
                    if (EndTime != "")
                    {
                        // Example: period 3 ends at 11:00 and period 4 starts at 11:15. The
                        // difference is 15 minutes, so 3 is stored in dtBreak and a header cell
                        // "11:00<br/>11:15" is emitted before period 4. A zero or negative gap
                        // adds nothing. Only the Hours and Minutes parts are tested, so a gap of
                        // seconds alone does not count. DateTime.Parse throws if a time string
                        // cannot be parsed.
                        TimeSpan ts = DateTime.Parse(StartTme) - DateTime.Parse(EndTime);
                        if (ts.Hours > 0 || ts.Minutes > 0)
                        {
                            DataRow newRow = dtBreak.NewRow();
                            newRow["BreakPeriod"] = breakperiod;
                            dtBreak.Rows.Add(newRow);
                            sb.Append("<td style='width:8%' class='cellBorder'>" + EndTime + "<br/>" + StartTme + "</td>");
                        }
                    }
                    // The period header cell stacks the number, start and end time with line
                    // breaks.
                    sb.Append("<td style='width:10%' class='cellBorder'>Period " + row["Period"].ToString() + "<br/>" + row["StartTime"].ToString() + "<br/>" + row["EndTime"].ToString() + "</td>");
                    EndTime = row["EndTime"].ToString();
                    // The stored number ties the next detected gap to this period. Convert.ToInt16
                    // throws if Period is not numeric.
                    breakperiod = Convert.ToInt16(row["Period"]);
                }
                sb.Append("</tr>");

                // Without any lecture slots, the grid body, allocation table, signatures and
                // buttons are all skipped, leaving only what was built so far.
                if (dtLectures.Rows.Count > 0)
                {
                    // DayId values 1 through 6 map to Mon through Sat via index i - 1. Lecture
                    // rows with any other DayId never get a row.
                    string[] dayOfWeek = new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
                    DataView view = dtLectures.DefaultView;
                    // ToTable with distinct set to true yields one row per BatchId value.
                    // batchCount is therefore the number of different batches in the lecture
                    // slots, not the largest batch number.
                    DataTable dtBatchs = view.ToTable(true, "BatchId");
                    int batchCount = dtBatchs.Rows.Count;
                    for (byte i = 1; i < 7; i++)
                    {
                        // Each weekday row starts with its short day label.
                        sb.Append("<tr><td class='cellBorder'>" + dayOfWeek[i - 1] + "</td>");
                        // j is incremented at the top of the loop, so the body sees periods
                        // 1..periodsCount. A final pass with j = periodsCount + 1 writes no period
                        // cell and only runs the break check.
                        int j = 0;
                        while (j <= periodsCount)
                        {
                            j++;
                            if (j <= periodsCount)
                            {
                                // This selects every lecture row for this day and period. Several
                                // rows appear when batches share the slot.
                                DataRow[] drArr = dtLectures.Select("DayId=" + i + " And Period=" + j);
                                int drArrCount = drArr.Length;
                                if (drArrCount > 0)
                                {
                                    // The first matching row decides the subject type and the
                                    // default text. The quoted filter compares SubjectId as a
                                    // string.
                                    string subjId = drArr[0]["SubjectId"].ToString();
                                    DataRow[] drSub = dtSubjects.Select("SubjectId='" + subjId + "'");
                                    if (drSub.Length > 0)
                                    {
                                        string disSub = drSub[0]["ShortForm"].ToString();
                                        // Lab subjects ("L") show one entry per batch that has a
                                        // slot in this period, separated by a backslash. The short
                                        // form is looked up from the SubjectId of the matching
                                        // batch's own slot, so each batch shows its own short
                                        // form. When the last
                                        // batch has no slot, the text ends with a trailing
                                        // separator.
                                        if (drSub[0]["SubjectType"].ToString() == "L")
                                        {
                                            // cnt is used directly as the BatchId, so batches are
                                            // expected to be numbered 1..batchCount. Example with
                                            // two batches, where batch 1 takes PL1 and batch 2
                                            // takes PL2: the text becomes "PL1\PL2". cnt is
                                            // incremented before the separator test, so no
                                            // separator follows the entry for batch number
                                            // batchCount.
                                            int cnt = 1;
                                            disSub = string.Empty;
                                            while (cnt <= batchCount)
                                            {
                                                drSub = dtLectures.Select("DayId=" + i + " And Period=" + j + " And BatchId=" + cnt);
                                                cnt++;
                                                if (drSub.Length > 0)
                                                {
                                                    // This filter leaves SubjectId unquoted, so it is
                                                    // compared as a number.
                                                    drSub = dtSubjects.Select("SubjectId=" + drSub[0]["SubjectId"].ToString());
                                                    if (drSub.Length > 0)
                                                    {
                                                        disSub += drSub[0]["ShortForm"].ToString();
                                                        if (cnt <= batchCount)
                                                        {
                                                            disSub += "\\";
                                                        }
                                                    }
                                                }
                                            }                                          
                                        }
                                        else if (drArr.Length > 1)
                                        {
                                            // For a non-lab slot with more than one row, the cell
                                            // shows the short form of the second row in place of
                                            // the first.
                                            subjId = drArr[1]["SubjectId"].ToString();
                                            drSub = dtSubjects.Select("SubjectId='" + subjId + "'");
                                            if (drSub.Length > 0)
                                            {
                                                disSub = drSub[0]["ShortForm"].ToString();
                                            }
                                        }
                                        // HtmlEncode escapes the joined text before it enters the
                                        // cell.
                                        sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(disSub) + "</td>");
                                    }
                                    else
                                    {
                                        // A SubjectId with no matching subject row leaves the cell
                                        // blank, while a period with no lecture at all shows "--".
                                        sb.Append("<td class='cellBorder'>&nbsp;</td>");
                                    }
                                }
                                else
                                {
                                    sb.Append("<td class='cellBorder'>--</td>");
                                }
                            }

                            // The break check follows each period cell. A break recorded after
                            // period k therefore produces its blank column right after k, the same
                            // place where the header put the break cell.
                            DataRow[] drbreak = dtBreak.Select("BreakPeriod=" + j);
                            if (drbreak.Length > 0)
                            {
                                sb.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                        }
                        sb.Append("</tr>");

                    }

                    // The allocation table lists every subject row, whether or not that subject
                    // has slots in the grid.
                    sb.Append("</table><br/>");
                    sb.Append("<div align='center' class='reportMainHeading' style='height:20px'>Allocation of Subjects</div>");

                    // Tables[3] exists because of the table-count check at the top of the method.
                    DataTable dtEmployees = DsTables.Tables[3];
                    sb.Append("<table width='95%' cellspacing='0' cellpadding='2'>");
                    sb.Append("<tr class='reportHeading2WithBackground' style='height:30px'><td align='left' style='width:15%' class='cellBorder'>Subject Code</td>");
                    sb.Append("<td align='left' style='width:35%' class='cellBorder'>Subject</td><td align='left' style='width:35%' class='cellBorder'>Name of Faculty</td><td align='left' class='cellBorder'>Faculty Initials</td></tr>");
                    foreach (DataRow row in dtSubjects.Rows)
                    {
                        // Faculty rows are matched to the subject by an unquoted numeric SubjectId
                        // filter.
                        DataRow[] drEmployees = dtEmployees.Select("SubjectId=" + row["SubjectId"].ToString());
                        sb.Append("<tr><td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(row["ShortForm"].ToString()) + "</td>");
                        sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(row["SubjectName"].ToString()) + "</td>");
                        if (drEmployees.Length > 0)
                        {
                            // Names are joined with commas and the trailing comma is cut off. For
                            // example, "A,B," becomes "A,B".
                            string empNames = "";
                            foreach (DataRow r in drEmployees)
                            {
                                empNames += r["EmployeeName"].ToString() + ",";
                            }

                            if (empNames != "")
                            {
                                empNames = empNames.Substring(0, empNames.Length - 1);
                            }
                            sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(empNames) + "</td>");
                            // The Faculty Initials column is always left blank.
                            sb.Append("<td align='left' class='cellBorder'>&nbsp;</td>");
                        }
                        else
                        {
                            sb.Append("<td class='cellBorder'>&nbsp;</td><td class='cellBorder'>&nbsp;</td>");
                        }
                        sb.Append("</tr>");
                    }
                    sb.Append("</table>");

                    // The signature block for the in-charge, vice principal and principal is added
                    // only for a named course, framed by 100px spacer rows.
                    if (CourseName != "")
                    {
                        sb.Append("<table width='95%'>");
                        sb.Append("<tr style='height:100px'><td colspan='3' ></td></tr>");
                        sb.Append("<tr style='height:30px' class='reportMainHeading'><td align='left'>Time Table In-Charge<br/>Cum HOD</td>");
                        sb.Append("<td style='width:33px' align='center'>Vice Principal</td><td align='right'>Principal</td></tr>");
                        sb.Append("<tr style='height:100px'><td colspan='3'></td></tr>");
                        sb.Append("</table>");
                    }

                    sb.Append("</div></center>");

                    // AppendUtilityButtons adds its output after the closing center tag, called
                    // with true and an empty string.
                    sb.Append(AppendUtilityButtons(true, ""));
                }
            }
            else if (CourseName != "")
            {
                // Each missing list gets its own hint, linking to the admin page where that list
                // is entered. Both hints can appear together.
                if (periodsCount == 0)
                {
                    sb.Append("No periods entered. Click <a href='../Admin/periodmaster.aspx' targe='capIFrame' class='spanLink'>here</a> to add periods<br/>");
                }

                if (subjectsCount == 0)
                {
                    sb.Append("No subjects entered. Click <a href='../Admin/subjects.aspx' targe='capIFrame' class='spanLink'>here</a> to add subjects<br/>");
                }
            }
        }
        else
        {
            // This is reached only when the DataSet has fewer than four tables.
            sb.Append("<span class='spanLink'>Database error, please contact administrator</span>");
        }
        // Every path returns a string, which may be empty.
        return sb.ToString();
    }

    /// <summary>
    /// Returns TimeTable as HTML
    /// </summary>
    public string ShowTimeTable_Old(DataSet DsTables, string CourseName, string Branch, string Semester, int SectionId, string WEF)
    {
        // Uses the same inputs, table roles, header, break detection and allocation table as
        // ShowTimeTable. Lab slots are rendered differently: consecutive periods where batch 1
        // keeps the same subject merge into one cell with a colspan, and shared slots are labelled
        // per batch.
        StringBuilder sb = new StringBuilder();

        if (DsTables.Tables.Count >= 4)
        {
            DataTable dtTimeTable = DsTables.Tables[0];
            DataTable dtSubjects = DsTables.Tables[1];
            DataTable dtLectures = DsTables.Tables[2];

            int periodsCount = dtTimeTable.Rows.Count;
            int subjectsCount = dtSubjects.Rows.Count;


            if (periodsCount > 0 && subjectsCount > 0)
            {
                // Here the report div is not wrapped in a center element.
                sb.Append("<div id='tblReport' style='background-color:White'>");
                sb.Append("<table width='95%' cellspacing='0' cellpadding='2'>");                
                sb.Append("<tr><td colspan='3'>" + ReportHead("TIME TABLE") + "</td></tr>");

                if (CourseName != "")
                {
                    sb.Append("<tr><td class='reportHeading2' align='right' style='width:46%'><b>Course</b></td><td style='width:1%'>:</td><td align='left' class='reportData2'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                    if (Branch != "")
                    {
                        sb.Append("<tr><td class='reportHeading2' align='right'><b>Branch</b></td><td >:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                    }
                    sb.Append("<tr><td class='reportHeading2' align='right'><b>Semester</b></td><td >:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                    if(SectionId > 1)
                    {
                        sb.Append("<tr><td class='reportHeading2' align='right'><b>Section</b></td><td >:</td><td class='reportData2' align='left'>" + SectionId + "</td></tr>");
                    }
                    sb.Append("<tr><td class='reportHeading2' align='right'><b>w.e.f</b></td><td>:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(WEF) + "</td></tr>");
                }
                sb.Append("</table>");

                sb.Append("<table  width='95%'  cellpadding='2' cellspacing='0' >");
                sb.Append("<tr class='reportHeading2WithBackground'><td style='width:8%' class='cellBorder'>Day of week</td>");

                string StartTme = "";
                string EndTime = "";
                int breakperiod = 0;

                DataTable dtBreak = new DataTable();
                dtBreak.Columns.Add("BreakPeriod", System.Type.GetType("System.Byte"));


                // A positive gap between one period's end and the next start records the earlier
                // period number in dtBreak and adds a break header column, as in ShowTimeTable.
                foreach (DataRow row in dtTimeTable.Rows)
                {
                    StartTme = row["StartTime"].ToString();
                    if (EndTime != "")
                    {
                        TimeSpan ts = DateTime.Parse(StartTme) - DateTime.Parse(EndTime);
                        if (ts.Hours > 0 || ts.Minutes > 0)
                        {
                            DataRow newRow = dtBreak.NewRow();
                            newRow["BreakPeriod"] = breakperiod;
                            dtBreak.Rows.Add(newRow);
                            sb.Append("<td style='width:8%' class='cellBorder'>" + EndTime + "<br/>" + StartTme + "</td>");
                        }
                    }
                    sb.Append("<td style='width:10%' class='cellBorder'>Period " + row["Period"].ToString() + "<br/>" + row["StartTime"].ToString() + "<br/>" + row["EndTime"].ToString() + "</td>");
                    EndTime = row["EndTime"].ToString();
                    breakperiod = Convert.ToInt16(row["Period"]);
                }
                sb.Append("</tr>");

                if (dtLectures.Rows.Count > 0)
                {
                    string[] dayOfWeek = new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
                    // The weekday loop matches ShowTimeTable, except that a merged lab cell can
                    // advance j by several periods within one pass.
                    for (byte i = 1; i < 7; i++)
                    {
                        sb.Append("<tr><td class='cellBorder'>" + dayOfWeek[i - 1] + "</td>");
                        int j = 0;
                        while (j <= periodsCount)
                        {
                            j++;
                            if (j <= periodsCount)
                            {
                                DataRow[] drArr = dtLectures.Select("DayId=" + i + " And Period=" + j);
                                int drArrCount = drArr.Length;
                                if (drArrCount > 0)
                                {
                                    string subjId = drArr[0]["SubjectId"].ToString();
                                    DataRow[] drSub = dtSubjects.Select("SubjectId='" + subjId + "'");
                                    if (drSub.Length > 0)
                                    {
                                        // Non-lab cells and single-row lab cells keep this first
                                        // short form as their text.
                                        string disSub = drSub[0]["ShortForm"].ToString();
                                        if (drSub[0]["SubjectType"].ToString() == "L")
                                        {
                                            // Merging follows batch 1 only. If batch 1 has no slot
                                            // in this lab period, the cell shows a single "-".
                                            drArr = dtLectures.Select("DayId=" + i + " And Period=" + j + " And BatchId=1");
                                            if (drArr.Length > 0)
                                            {
                                                subjId = drArr[0]["SubjectId"].ToString();
                                                // colspan counts grid columns covered: one per
                                                // merged period, plus one for the first break column
                                                // found after a merged period. same_j keeps the
                                                // starting period for the batch text built below.
                                                int colspan = 1;
                                                int same_j = j;
                                                DataRow[] dr = dtBreak.Select("BreakPeriod=" + j);
                                                bool flag_break = false;
                                                if (dr.Length > 0)
                                                {
                                                    colspan++;
                                                    flag_break = true;
                                                }
                                                j++;
                                                // Example: batch 1 has subject 12 in periods 2, 3
                                                // and 4 and subject 15 in period 5, with a break
                                                // after period 3. Period 2 gives colspan 1, period 3
                                                // adds 1 and its break adds 1, period 4 adds 1, and
                                                // period 5 differs. j steps back to 4 and the cell
                                                // spans 4 columns. Only one break is counted because
                                                // flag_break stays set.
                                                for (; j <= periodsCount; j++)
                                                {
                                                    drArr = dtLectures.Select("DayId=" + i + " And Period=" + j + " And BatchId=1");
                                                    if (drArr.Length > 0)
                                                    {
                                                        if (drArr[0]["SubjectId"].ToString() != subjId)
                                                        {
                                                            // Stepping j back leaves it on the last merged
                                                            // period, so the outer loop's increment resumes at
                                                            // the first period not covered. If the loop instead
                                                            // runs past periodsCount, j ends at periodsCount + 1
                                                            // and the outer loop stops after this pass.
                                                            j--;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            colspan++;
                                                            if (!flag_break)
                                                            {
                                                                dr = dtBreak.Select("BreakPeriod=" + j);
                                                                if (dr.Length > 0)
                                                                {
                                                                    colspan++;
                                                                    flag_break = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        j--;
                                                        break;
                                                    }
                                                }

                                                // drArrCount is the number of rows in the starting
                                                // slot. With more than one, the text is rebuilt by
                                                // looking up batch numbers 1..drArrCount at period
                                                // same_j. Example: batch 1 on PL1 and batch 2 on PL2
                                                // give "Batch-1(PL1), Batch-2(PL2), ".
                                                if (drArrCount > 1)
                                                {
                                                    disSub = "";
                                                    for (int l = 1; l <= drArrCount; l++)
                                                    {
                                                        drArr = dtLectures.Select("DayId=" + i + " And Period=" + same_j + " And BatchId=" + l);
                                                        if (drArr.Length > 0)
                                                        {
                                                            disSub += "Batch-" + l;
                                                            // This subject filter is unquoted, so SubjectId is
                                                            // compared as a number.
                                                            DataRow[] dr1 = dtSubjects.Select("SubjectId=" + drArr[0]["SubjectId"].ToString());
                                                            if (dr1.Length > 0)
                                                            {
                                                                disSub += "(" + dr1[0]["ShortForm"].ToString() + "), ";
                                                            }
                                                        }
                                                    }
                                                }
                                                // With a single row in the starting slot, the merged
                                                // cell keeps the first subject's short form.
                                                sb.Append("<td colspan='" + colspan + "' class='cellBorder'>" + HttpUtility.HtmlEncode(disSub) + "</td>");
                                            }
                                            else
                                            {
                                                // A lab period without a batch 1 slot shows one
                                                // dash, unlike the "--" used when the period has no
                                                // lecture rows.
                                                sb.Append("<td class='cellBorder'>-</td>");
                                            }
                                        }
                                        else
                                        {
                                            // Non-lab slots with two or more rows show the first
                                            // two short forms joined as "A \ B". Rows beyond the
                                            // second are not shown.
                                            if (drArr.Length > 1)
                                            {
                                                subjId = drArr[1]["SubjectId"].ToString();
                                                drSub = dtSubjects.Select("SubjectId='" + subjId + "'");
                                                if (drSub.Length > 0)
                                                {
                                                    disSub = disSub + " \\ " + drSub[0]["ShortForm"].ToString();
                                                }
                                            }
                                            sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(disSub) + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        sb.Append("<td class='cellBorder'>&nbsp;</td>");
                                    }
                                }
                                else
                                {
                                    sb.Append("<td class='cellBorder'>--</td>");
                                }
                            }

                            // After a merged span, j holds the span's last period, so this checks
                            // for a break after that period.
                            DataRow[] drbreak = dtBreak.Select("BreakPeriod=" + j);
                            if (drbreak.Length > 0)
                            {
                                sb.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                        }
                        sb.Append("</tr>");

                    }

                    // A blank row is appended beneath the weekday rows before the grid closes.
                    sb.Append("<tr><td colspan='" + periodsCount + 1 + "' class='cellBorder'>&nbsp;</td></tr>");

                    sb.Append("</table><div align='center' class='reportMainHeading' style='height:20px'>Allocation of Subjects</div>");

                    // The allocation table, faculty name joining and signature block below match
                    // ShowTimeTable.
                    DataTable dtEmployees = DsTables.Tables[3];
                    sb.Append("<table width='95%' cellspacing='0' cellpadding='2'>");
                    sb.Append("<tr class='reportHeading2WithBackground' style='height:30px'><td align='left' style='width:15%' class='cellBorder'>Subject Code</td>");
                    sb.Append("<td align='left' style='width:35%' class='cellBorder'>Subject</td><td align='left' style='width:35%' class='cellBorder'>Name of Faculty</td><td align='left' class='cellBorder'>Faculty Initials</td></tr>");
                    foreach (DataRow row in dtSubjects.Rows)
                    {
                        DataRow[] drEmployees = dtEmployees.Select("SubjectId=" + row["SubjectId"].ToString());
                        sb.Append("<tr><td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(row["ShortForm"].ToString()) + "</td>");
                        sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(row["SubjectName"].ToString()) + "</td>");
                        if (drEmployees.Length > 0)
                        {
                            string empNames = "";
                            foreach (DataRow r in drEmployees)
                            {
                                empNames += r["EmployeeName"].ToString() + ",";
                            }

                            if (empNames != "")
                            {
                                empNames = empNames.Substring(0, empNames.Length - 1);
                            }
                            sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(empNames) + "</td>");
                            sb.Append("<td align='left' class='cellBorder'>&nbsp;</td>");
                        }
                        else
                        {
                            sb.Append("<td class='cellBorder'>&nbsp;</td><td class='cellBorder'>&nbsp;</td>");
                        }
                        sb.Append("</tr>");
                    }
                    sb.Append("</table>");

                    if (CourseName != "")
                    {
                        sb.Append("<table width='95%'>");
                        sb.Append("<tr style='height:100px'><td colspan='3' ></td></tr>");
                        sb.Append("<tr style='height:30px' class='reportMainHeading'><td align='left'>Time Table In-Charge<br/>Cum HOD</td>");
                        sb.Append("<td style='width:33px' align='center'>Vice Principal</td><td align='right'>Principal</td></tr>");
                        sb.Append("<tr style='height:100px'><td colspan='3'></td></tr>");
                        sb.Append("</table>");
                    }


                    sb.Append("</div>");

                    sb.Append(AppendUtilityButtons(true, ""));
                }
            }
            else if (CourseName != "")
            {
                if (periodsCount == 0)
                {
                    sb.Append("No periods entered. Click <a href='../Admin/periodmaster.aspx' targe='capIFrame' class='spanLink'>here</a> to add periods<br/>");
                }

                if (subjectsCount == 0)
                {
                    sb.Append("No subjects entered. Click <a href='../Admin/subjects.aspx' targe='capIFrame' class='spanLink'>here</a> to add subjects<br/>");
                }
            }
        }
        else
        {
            sb.Append("<span class='spanLink'>Database error, please contact administrator</span>");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns Student Offers as HTML
    /// </summary>
    public string ShowStudentOfferes(string RollNo)
    {
        // Offers are fetched by RollNo through a new CAPAdminDAL stored in the shared objDal
        // field, replacing any instance it held before.
        StringBuilder sb = new StringBuilder();
        objDal = new NsCAPDAL.CAPAdminDAL();
        DataTable dtOffers = objDal.GetStudentOffers(RollNo);

        // A null table or a table with no rows yields an empty string, with no message.
        if (dtOffers != null && dtOffers.Rows.Count > 0)
        {
            sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
            sb.Append("<tr><td colspan='4' class='reportHeading2WithBackground' align='left'>Offers</td></tr>");

            // The four header columns match the four cells per row: company, designation, location
            // and recruited year. Each cell value is prefixed by a non-breaking space.
            sb.Append("<tr align='left' class='reportHeading2WithBackground' ><td class='cellBorder'>Company Name</td><td class='cellBorder'>Designation</td>");
            sb.Append("<td>Location</td><td>Recruited Year</td></tr>");

            foreach (DataRow dr in dtOffers.Rows)
            {
                sb.Append("<tr align='left'>");
                sb.Append("<td class='cellBorder'>&nbsp;" + HttpUtility.HtmlEncode(dr["CompanyName"].ToString()) + "</td>");
                sb.Append("<td class='cellBorder'>&nbsp;" + HttpUtility.HtmlEncode(dr["Designation"].ToString()) + "</td>");
                sb.Append("<td class='cellBorder'>&nbsp;" + HttpUtility.HtmlEncode(dr["Location"].ToString()) + "</td>");
                sb.Append("<td class='cellBorder'>&nbsp;" + HttpUtility.HtmlEncode(dr["RecruitedYear"].ToString()) + "</td>");

                sb.Append("</tr>");
            }
            sb.Append("</table>");

        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns Student Outings as HTML
    /// </summary>
    public string ShowStudentOutings(string RollNo)
    {
        // This method uses its own local CAPStoresDAL rather than objDal. The 'A' argument is
        // passed to GetStudentOutings unchanged.
        StringBuilder sb = new StringBuilder();
        NsCAPDAL.CAPStoresDAL objstoredal = new NsCAPDAL.CAPStoresDAL();
        DataTable dtOutings = objstoredal.GetStudentOutings(RollNo, 'A');
        // A null table is reported as a database error, while an empty table gets "No outings".
        // Unlike the offers and internship methods, this one always returns visible text.
        if (dtOutings != null)
        {
            if (dtOutings.Rows.Count > 0)
            {
                sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                sb.Append("<tr class='reportHeading2WithBackground'>");
                sb.Append("<td>Sl.No</td>");
                sb.Append("<td>Outing Date</td>");
                sb.Append("<td>Expected Return</td>");
                sb.Append("<td>Permission.By</td>");
                sb.Append("<td>Remarks</td>");
                sb.Append("<td>Returned On</td>");
                sb.Append("</tr>");
                int i = 1;
                string style;
                foreach (DataRow dr in dtOutings.Rows)
                {
                    // style is reset for each row so a highlight does not carry over to the next
                    // outing.
                    style = string.Empty;
                    // A row turns bold red when the student returned after ExpectedReturn, or has
                    // not returned and the time from ConvertUTCTimeToIndianTime is already past
                    // it. Example: expected 18:00 and returned 18:30 turns red; not returned with
                    // the current time at 17:00 stays plain.
                    if (dr["ReturnDate"] != DBNull.Value)
                    {
                        if (Convert.ToDateTime(dr["ReturnDate"]) > Convert.ToDateTime(dr["ExpectedReturn"]))
                        {
                            style = "style='color:Red;font-weight:bold'";
                        }
                    }
                    else
                    {
                        if (ConvertUTCTimeToIndianTime() > Convert.ToDateTime(dr["ExpectedReturn"]))
                        {
                            style = "style='color:Red;font-weight:bold'";
                        }
                    }

                    sb.Append("<tr align='left' " + style + ">");
                    // i is the running serial number, starting at 1 and advanced once per row.
                    sb.Append("<td class='cellBorder'>" + i + "</td>");
                    // Dates print as day.month.year with 12-hour time and AM/PM. OutingDate and
                    // ExpectedReturn must hold values, because Convert.ToDateTime does not accept
                    // DBNull.
                    sb.Append("<td class='cellBorder'>" + Convert.ToDateTime(dr["OutingDate"]).ToString("dd.MM.yyyy hh:mm tt") + "</td>");
                    sb.Append("<td class='cellBorder'>" + Convert.ToDateTime(dr["ExpectedReturn"]).ToString("dd.MM.yyyy hh:mm tt") + "</td>");
                    sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["PermittedBy"].ToString()) + "</td>");
                    sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["Remarks"].ToString()) + "</td>");
                    sb.Append("<td class='cellBorder'>");
                    if (dr["ReturnDate"] != DBNull.Value)
                    {
                        // ToString never returns null, so the ?? fallback never applies. A null
                        // ReturnDate is handled by the check above, which leaves the cell as just
                        // &nbsp;.
                        sb.Append(Convert.ToDateTime(dr["ReturnDate"]).ToString("dd.MM.yyyy hh:mm tt") ?? "");
                    }
                    // The trailing non-breaking space keeps the Returned On cell from being empty
                    // when there is no return date.
                    sb.Append("&nbsp;</td>");
                    sb.Append("</tr>");
                    i++;
                }
                sb.Append("</table>");
            }
            else
            {
                sb.Append("<span class='style24'>No outings</span>");
            }
        }
        else
        {
            sb.Append("<span class='style24'>Sorry, database error !</span>");
        }
        return sb.ToString();

    }

    /// <summary>
    /// Renders a student's internships as a numbered five-column table built from the second table
    /// returned by GetStudentInternship. A null DataSet, fewer than two tables or no internship
    /// rows give an empty string.
    /// </summary>
    public string ShowStudentInternship(string RollNo)
    {
        StringBuilder sb = new StringBuilder();
        
        // Like ShowStudentOfferes, this replaces the shared objDal field with a new CAPAdminDAL
        // before querying.
        objDal = new NsCAPDAL.CAPAdminDAL();
        DataSet dsInternship = objDal.GetStudentInternship(RollNo);
        if (dsInternship != null && dsInternship.Tables.Count >= 2)
        {
            DataTable dtBasicDetails = dsInternship.Tables[0];
            // Only Tables[1] feeds the output. Each of its rows supplies SemesterName, Title,
            // CompanyName and Remarks, numbered from 1 by i.
            DataTable dtInternship = dsInternship.Tables[1];
            if (dtInternship.Rows.Count > 0)
            {
                sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                sb.Append("<tr><td colspan='5' class='reportHeading2WithBackground' align='left'>INTERNSHIP DETAILS</td></tr>");

                sb.Append("<tr align='left' class='reportHeading2WithBackground' ><td class='cellBorder'>Sl.No</td><td class='cellBorder'>Semester</td><td class='cellBorder'>Title</td><td class='cellBorder'>Company Name</td><td class='cellBorder'>Remarks</td></tr>");
                int i = 1;
                foreach (DataRow dr in dtInternship.Rows)
                {
                    sb.Append("<tr align='left'>");
                    sb.Append("<td class='cellBorder'>" + i + "</td>");
                    sb.Append("<td class='cellBorder'>&nbsp;" + HttpUtility.HtmlEncode(dr["SemesterName"].ToString()) + "</td>");
                    sb.Append("<td class='cellBorder'>&nbsp;" + HttpUtility.HtmlEncode(dr["Title"].ToString()) + "</td>");
                    sb.Append("<td class='cellBorder'>&nbsp;" + HttpUtility.HtmlEncode(dr["CompanyName"].ToString()) + "</td>");
                    sb.Append("<td class='cellBorder'>&nbsp;" + HttpUtility.HtmlEncode(dr["Remarks"].ToString()) + "</td>");
                    sb.Append("</tr>");
                    i++;
                }
                sb.Append("</table>");

            }
        }
        return sb.ToString();

    }
}
