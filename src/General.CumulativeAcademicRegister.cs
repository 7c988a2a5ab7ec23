/*
 * Builds an HTML academic register for one student: a grid with one row per calendar day and one
 * column per period, with each cell coloured as holiday, absent, not entered or no class work.
 * ShowStudentAcadamicRegister_Cumulative fetches a DataSet from CAPAdminDAL, which also hands back
 * the effective date range through out parameters. It then walks that range day by day, looking up
 * event, period master, settings and timetable rows to fill each cell, and keeps running counts
 * that end up in a hidden input. CreateDates normalises a from/to date pair through DateConversion
 * and fills a missing end date from the start date's month.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using NsCAPDAL;


    public partial class General
    {
        public string ShowStudentAcadamicRegister_Cumulative(string RollNo, int Section, int Course, string CourseName, int Branch, string BranchName, int Semester, string SemesterName, string StudentName, bool AllowPrint, string FromDate, string ToDate)
        {
            // The whole report is built as one string; when the DAL result fails the table check,
            // only an error span is returned.
            StringBuilder mstr = new StringBuilder();
            objDal = new NsCAPDAL.CAPAdminDAL();
            string FD = "";
            string TD = "";

            // FD and TD receive the date range the DAL actually used, and the day loop below runs
            // over those rather than over FromDate and ToDate.
            DataSet ds = objDal.GetAcademicCalanderDetails_StudentWise(RollNo, Section, Course, Branch, Semester, FromDate, ToDate, out FD, out TD);
            if (ds != null && ds.Tables.Count >= 6)
            {
                // Tables are read by position, so the DAL must return them in this order; indexes
                // 3 and 4 are not read here.
                DataTable dtStudent = ds.Tables[0];
                DataTable dtAttend = ds.Tables[1];
                DataTable dtNotEnter = ds.Tables[2];
                DataTable dtExam = ds.Tables[5];
                DataTable dtSelectionPeriodWise = ds.Tables[6];
                DataTable dtSelectionNoPeriod = ds.Tables[7];
                DataTable dtPeriodMaster = ds.Tables[8];
                DataTable dtSettings = ds.Tables[9];
                DataTable dtEvents = ds.Tables[10];

                DateTime CalendarFromDate;
                // DateTime.Parse uses the current culture, and an FD it cannot parse throws a
                // FormatException.
                CalendarFromDate = DateTime.Parse(FD);
                DateTime CalendarToDate = DateTime.Parse(TD);

                // Only the first student row is read, so at least one row must exist.
                DataRow drStudent = dtStudent.Rows[0];
                int TotalPeriods = 0;
                // The column count is the larger of the highest period in the timetable table and
                // in dtNotEnter. For example, maxima of 6 and 8 give 8 hour columns. On an empty
                // table Compute yields DBNull, which leaves the count unchanged; if both are
                // empty, the grid has only a Date column.
                object objHourCount = dtSelectionNoPeriod.Compute("max(period)", "");
                if (objHourCount != null && objHourCount != System.DBNull.Value)
                {
                    TotalPeriods = Convert.ToInt16(objHourCount);
                }
                objHourCount = dtNotEnter.Compute("max(period)", "");
                if (objHourCount != null && objHourCount != System.DBNull.Value)
                {
                    if (Convert.ToInt16(objHourCount) > TotalPeriods)
                    {
                        TotalPeriods = Convert.ToInt16(objHourCount);
                    }
                }
                mstr.Append("<div id='tblReport' style='background-color:White;width:1000px;overflow-x:scroll'>");
                mstr.Append("<center>");
                mstr.Append("<table width='95%' cellpadding='2' cellspacing='0'>");
                mstr.Append("<tr><td colspan='3'>" + ReportHead("ACADEMIC REGISTER") + "</td></tr>");
                mstr.Append("<tr>");
                mstr.Append("<td align='right' style='width:10%' class='reportHeading2'>Roll.No</td>");
                mstr.Append("<td align='left' class='reportData2' style='width:40%'>:&nbsp;" + HttpUtility.HtmlEncode(drStudent["RollNo"].ToString()) + "</td>");
                mstr.Append("<td><div style='width:30px;height:15px;background-color:Green;float:left'></div><div style='float:left' class='reportData2'>&nbsp;Holiday</div></td>");
                mstr.Append("</tr>");
                mstr.Append("<tr>");
                mstr.Append("<td align='right' class='reportHeading2'>Student Name</td>");
                mstr.Append("<td align='left' class='reportData2'>:&nbsp;" + HttpUtility.HtmlEncode(StudentName) + "</td>");
                mstr.Append("<td><div style='width:30px;height:15px;background-color:Yellow;float:left'></div><div style='float:left' class='reportData2'>&nbsp;Absent</div></td>");
                mstr.Append("</tr>");
                mstr.Append("<tr>");
                mstr.Append("<td align='right' class='reportHeading2'>Semester</td>");
                mstr.Append("<td align='left' class='reportData2'>:&nbsp;" + HttpUtility.HtmlEncode(SemesterName) + "</td>");
                mstr.Append("<td><div style='width:30px;height:15px;background-color:Red;float:left'></div><div style='float:left' class='reportData2'>&nbsp;Not Entered</div></td>");
                mstr.Append("</tr>");
                // With a branch name the No Class Work legend sits on the Branch row, and
                // otherwise the check further down puts it on the Date Range row, so it appears
                // once either way.
                if (BranchName != string.Empty)
                {
                    mstr.Append("<tr>");
                    mstr.Append("<td align='right' class='reportHeading2'>Branch</td>");
                    mstr.Append("<td align='left' class='reportData2'>:&nbsp;" + HttpUtility.HtmlEncode(BranchName) + "</td>");
                    mstr.Append("<td><div style='width:30px;height:15px;background-color:Purple;float:left'></div><div style='float:left' class='reportData2'>&nbsp;No Class Work</div></td>");
                    mstr.Append("</tr>");
                }
                mstr.Append("<tr>");
                mstr.Append("<td align='right' class='reportHeading2'>Date Range</td>");
                mstr.Append("<td align='left' class='reportData2'>:&nbsp;" + IndianDateFormat(CalendarFromDate) + " to " + IndianDateFormat(CalendarToDate) + "</td>");
                mstr.Append("<td>");
                if (BranchName == "")
                {
                    mstr.Append("<div style='width:30px;height:15px;background-color:Purple;float:left'></div><div style='float:left' class='reportData2'>&nbsp;No Class Work</div>");
                }
                mstr.Append("</td>");
                mstr.Append("</tr>");
                mstr.Append("<tr>");
                // These spans get no content from the server; the totals are emitted only in the
                // hidden input at the end.
                mstr.Append("<td align='center' class='reportHeading2'>Total Held:<span id='spnheld'></span></td>");
                mstr.Append("<td align='center' class='reportHeading2'>Total Attend:<span id='spnattend'></span></td>");
                mstr.Append("<td align='center' class='reportHeading2'>Total Absent:<span id='spnpercent'></span></td>");
                mstr.Append("</tr>");
                mstr.Append("<tr><td colspan='3'>&nbsp;</td></tr>");
                // i is shared by the header loop and by each day's period loop, and it is reset to
                // 1 for every day.
                int i = 1;

                int TotalAttend = 0;
                int TotalAbsent = 0;
                mstr.Append("<tr><td colspan='3'>");
                mstr.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
                mstr.Append("<tr class='reportHeading2WithBackground'>");
                mstr.Append("<td align='center' class='headcellBorder'>Date</td>");
                for (; i <= TotalPeriods; i++)
                {
                    mstr.Append("<td class='headcellBorder' align='center'>" + i + " Hour</td>");
                }
                mstr.Append("</tr>");
                DataRow[] selrows;
                // The range is inclusive, so both end dates get a row.
                while (CalendarFromDate <= CalendarToDate)
                {
                    // FormatDate is used inside # date literals against date-typed columns, while
                    // CurrentDate is compared as text against doa, so doa must hold the same text
                    // format.
                    string FormatDate = DateConversion(IndianDateFormat(CalendarFromDate));
                    string CurrentDate = IndianDateFormat(CalendarFromDate);
                    Boolean IsHoliday = false;
                    // A day counts as a holiday if it is a Sunday or falls inside any event's
                    // fromdate to todate span, with both ends included.
                    selrows = dtEvents.Select("#" + FormatDate + "#>=fromdate and #" + FormatDate + "#<=todate");
                    if (CalendarFromDate.DayOfWeek == DayOfWeek.Sunday || selrows.Length > 0)
                    {
                        IsHoliday = true;
                    }
                    int SerialNo = 0;
                    int SelectionID = 0;
                    // SerialNo stays 0 when the period master has no row for this date.
                    selrows = dtPeriodMaster.Select("doa='" + CurrentDate + "'");
                    if (selrows.Length > 0)
                    {
                        SerialNo = Convert.ToInt32(selrows[0]["serialno"]);
                    }
                    // Sorting wef descending and taking the first row picks the latest selection
                    // in force on this day. For example, selections effective on day 1 and day 15
                    // of a month give day 20 the day 15 selection.
                    selrows = dtSelectionPeriodWise.Select("wef<=#" + FormatDate + "#", "wef desc");
                    if (selrows.Length > 0)
                    {
                        SelectionID = Convert.ToInt32(selrows[0]["selectionid"]);
                    }
                    i = 1;
                    int DayID = (int)CalendarFromDate.DayOfWeek;
                    mstr.Append("<tr>");
                    mstr.Append("<td align='center' class='cellBorder'>" + CurrentDate + "</td>");
                    // With neither a selection nor a serial number, the whole row is painted
                    // purple and nothing is counted.
                    if (SelectionID > 0 || SerialNo > 0)
                    {
                        for (; i <= TotalPeriods; i++)
                        {
                            string PeriodData = "";
                            string BgColor = "";
                            Boolean IsDetails = false;
                            // Settings for the day's serial number take precedence over the
                            // timetable. An empty shortform falls back to remarks and marks the
                            // cell as details, and such a cell is never counted: it ends green on
                            // a holiday with no text, otherwise purple.
                            if (SerialNo > 0)
                            {
                                selrows = dtSettings.Select("serialno=" + SerialNo + " and periodid=" + i);
                                if (selrows.Length > 0)
                                {
                                    PeriodData = selrows[0]["shortform"].ToString();
                                    if (PeriodData == "")
                                    {
                                        PeriodData = selrows[0]["remarks"].ToString();
                                        IsDetails = true;
                                    }
                                }
                            }
                            // The timetable fallback is skipped on holidays, so a holiday cell
                            // shows only settings text.
                            if (!IsHoliday && PeriodData == "")
                            {
                                selrows = dtSelectionNoPeriod.Select("selectionid=" + SelectionID + " and dayid=" + DayID + " and period=" + i);
                                if (selrows.Length > 0)
                                {
                                    PeriodData = selrows[0]["shortform"].ToString();
                                }
                            }
                            // Colours are decided in order: a holiday with no text is green, and
                            // timetable or shortform text is checked against dtNotEnter. Anything
                            // else, such as a working day with no text or a details cell, is
                            // purple.
                            if (PeriodData == "" && IsHoliday != false)
                            {
                                BgColor = "Green";
                            }
                            else if (PeriodData != "" && !IsDetails)
                            {
                                // A period with no dtNotEnter row for this date is red and adds to
                                // neither total.
                                selrows = dtNotEnter.Select("doa='" + CurrentDate + "' and period=" + i);
                                if (selrows.Length == 0)
                                {
                                    BgColor = "Red";
                                }
                                else
                                {
                                    // TotalAttend counts every cell that has a dtNotEnter row,
                                    // including those that turn yellow below.
                                    TotalAttend += 1;
                                    // A row in dtAttend for this date and period colours the cell
                                    // yellow and adds one to TotalAbsent. Having no dtAttend
                                    // row leaves the cell uncoloured and is not added to TotalAbsent.
                                    selrows = dtAttend.Select("doa='" + CurrentDate + "' and period=" + i);
                                    if (selrows.Length > 0)
                                    {
                                        BgColor = "Yellow";
                                        TotalAbsent += 1;
                                    }
                                }
                            }
                            else
                            {
                                BgColor = "Purple";
                            }
                            // Cell text is HTML-encoded because it comes from settings or
                            // timetable data.
                            mstr.Append("<td class='cellBorder' style='background-color:" + BgColor + "' align='center'>" + HttpUtility.HtmlEncode(PeriodData) + "</td>");
                        }
                    }
                    else
                    {
                        for (; i <= TotalPeriods; i++)
                        {
                            mstr.Append("<td class='cellBorder' style='background-color:Purple' align='center'></td>");
                        }
                    }
                    mstr.Append("</tr>");
                    CalendarFromDate = CalendarFromDate.AddDays(1);
                }
                mstr.Append("</table>");
                mstr.Append("</td></tr>");
                mstr.Append("</table>");
                mstr.Append("</center>");
                mstr.Append("</div>");
                // The totals are packed as TotalAttend|TotalAbsent, so 40 counted cells with 3
                // yellow ones give 40|3.
                mstr.Append("<input type='hidden' value='" + TotalAttend + "|" + TotalAbsent + "' id='hdnvalues'/>");
                // The script passed in clears divAttendance and calls ResizeIFrame.
                mstr.Append("<br/>" + AppendUtilityButtons(true, "$('#divAttendance').html('');ResizeIFrame();"));
            }
            else
            {
                // This message is the whole output when the DataSet is null or has too few tables.
                mstr.Append("<span class='style24'>Sorry, Invalid roll.no/database error..");
            }
            return mstr.ToString();
        }
        public string[] CreateDates(string FromDate, string ToDate)
        {
            string[] _Val = new string[2];
            // FromDate is converted first, so Convert.ToDateTime below parses the converted form.
            if (FromDate != "")
            {
                FromDate = DateConversion(FromDate);
            }
            if (FromDate != "" && ToDate == "")
            {
                DateTime f = Convert.ToDateTime(FromDate);
                int days = 0;
                DateTime utc = ConvertUTCTimeToIndianTime();
                // Only the month is compared, not the year. When it matches, the end day is
                // today's day in Indian time; otherwise it is the last day of the start date's
                // month, for example 29 for a February in a leap year.
                if (utc.Month == f.Month)
                {
                    days = ConvertUTCTimeToIndianTime().Day;
                }
                else
                {
                    days = DateTime.DaysInMonth(f.Year, f.Month);
                }
                // The end date is assembled as day, month and year, and the '/' in the format
                // string is replaced by the current culture's date separator. The result is then
                // passed through DateConversion like a supplied ToDate.
                ToDate = days + f.ToString("/MM/") + f.Year;
            }
            if (ToDate != "")
            {
                ToDate = DateConversion(ToDate);
            }
            // Returns the pair as from and to; an empty input stays empty unless FromDate alone
            // was given, in which case ToDate is derived.
            _Val[0] = FromDate;
            _Val[1] = ToDate;
            return _Val;
        }

    }
