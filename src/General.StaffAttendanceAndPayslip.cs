/*
 * Builds HTML report fragments for staff attendance and payslips from DataSets returned by
 * CAPEmpDAL, using StringBuilder concatenation. GenerateStaffAttendanceRegistr walks departments,
 * then each date in the range, then each employee in that department, and emits one table row per
 * employee per day. It calls AttendanceRegisterProcess to render the first-punch, last-punch,
 * duration and punch-list cells. GenerateStaffPayslip_Old renders one payslip block per employee,
 * with three side-by-side columns: earnings, deductions, and leave plus bank details. Both methods
 * rely on the shared helpers ReportHead, DateConversion, IndianDateFormat and
 * AppendUtilityButtons.
 */
using System;
using System.Drawing.Imaging;
using System.Text;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NsCAPDAL;
using System.Web.Configuration;
using iTextSharp.text;
using iTextSharp.text.pdf;
using AmountInWords;
public partial class General
{

    /// <summary>
    /// Returns the staff register as an HTML string, with rows ordered by department, then date,
    /// then employee. EmployeeId 0 selects every employee and adds code and name columns. When the
    /// DAL returns null or fewer than two tables, nothing is appended and the method returns an
    /// empty string.
    /// </summary>
    public string GenerateStaffAttendanceRegistr(int EmployeeId, int DepartmentId, string EmployeeName, string FromDate, string ToDate)
    {

        StringBuilder _strareport = new StringBuilder();
        // Receives the DAL's out message, and is later overwritten inside the day loop.
        string _message = "";
        objEmp = new CAPEmpDAL();

        // The title is built from the dates exactly as the caller passed them, HTML-encoded,
        // before DateConversion rewrites both parameters below.
        string _sreporttitle = "STAFF REGISTER (" + HttpUtility.HtmlEncode(FromDate) + " To " + HttpUtility.HtmlEncode(ToDate) + " )";

        // From here on, FromDate and ToDate hold the converted form that the DAL call and
        // Convert.ToDateTime consume.
        FromDate = DateConversion(FromDate);
        ToDate = DateConversion(ToDate);

        DataSet dsAttend = objEmp.GetStaffReport(EmployeeId, DepartmentId, FromDate, ToDate, out _message);
        if (dsAttend != null && dsAttend.Tables.Count > 1)
        {
            // The six tables are read by position: shifts, employees, punch records, departments,
            // holidays and leave records. The code depends on the DAL returning them in this
            // order.
            DataTable dtShift = dsAttend.Tables[0];
            DataTable dtEmployee = dsAttend.Tables[1];
            DataTable dtEmyCheckIn = dsAttend.Tables[2];
            DataTable dtDept = dsAttend.Tables[3];
            DataTable dtHoliday = dsAttend.Tables[4];
            DataTable dtLeaveDet = dsAttend.Tables[5];

            DateTime dtFrom = Convert.ToDateTime(FromDate);
            DateTime dtTo = Convert.ToDateTime(ToDate);


            _strareport.Append("<div id='tblReport' style='background-color:White;'>");

            _strareport.Append("<table width='95%' cellspacing='0' cellpadding='2' class='reportTable'>");
            _strareport.Append("<tr><td align='center'>");
            _strareport.Append(ReportHead(_sreporttitle));
            _strareport.Append("</td></tr>");
            
            // The employee-name heading is written only when a non-empty name was passed in.
            if(EmployeeName != "")
                _strareport.Append("<tr><td align='center' class='reportHeading2'>" + HttpUtility.HtmlEncode(EmployeeName) + "</td></tr>");
            
            _strareport.Append("<tr><td><hr/></td></tr>");
            _strareport.Append("<tr><td valign='top'>");
            _strareport.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
            _strareport.Append("<tr class='reportHeading2WithBackground'>");
            _strareport.Append("<td class='cellBorder'>Sl.No</td>");

            _strareport.Append("<td align='center' class='cellBorder'>Date</td>");
            // Emp Code and Emp Name columns appear only in the all-employees view. With them the
            // table has 10 columns, which matches the department heading's colspan of 10 below.
            if (EmployeeId == 0)
            {
                _strareport.Append("<td align='left' class='cellBorder'>Emp Code</td>");
                _strareport.Append("<td align='left' class='cellBorder'>Emp Name</td>");
            }
            _strareport.Append("<td align='center' class='cellBorder'>College Timings</td>");
            _strareport.Append("<td align='center' class='cellBorder'>First In Time</td>");
            _strareport.Append("<td align='center' class='cellBorder'>Last Out Time</td>");
            _strareport.Append("<td align='center' class='cellBorder'>Duration</td>");
            _strareport.Append("<td align='center' class='cellBorder'>Punches</td>");
            _strareport.Append("<td align='center' class='cellBorder'>Remarks</td>");
            _strareport.Append("</tr>");
            DateTime dt = dtFrom;
            int SlNo = 1;
            // Each department gets its own buffer, which is appended to the report only if at
            // least one employee row was written for it.
            foreach (DataRow drDepart in dtDept.Rows)
            {
                // The date loop below leaves dt past dtTo, so dt must be reset for every
                // department or later departments would get no rows.
                dt = dtFrom;
                // Selects this department's employees. The array order fixes which
                // IsAttendRegister slot belongs to each employee.
                DataRow[] drEmployee = dtEmployee.Select("DepartmentId=" + drDepart["DepartmentId"].ToString());

                if (drEmployee.Length > 0)
                {
                    //checked is shift set for slected employees
                    char[] IsAttendRegister = new char[drEmployee.Length];
                    // IsAttendRegister runs parallel to drEmployee. 'T' means the employee's shift
                    // id exists in the shift table and 'F' means it does not. In the date loop, an
                    // 'F' becomes 'A' after its first message row, so that employee is skipped on
                    // every later date.
                    int IsAttendRegisterI = 0;
                    foreach (DataRow drEmployeein in drEmployee)
                    {
                        // Checks only that the shift id appears in the shift table. Whether that
                        // shift has an entry for a given weekday is checked per date further down.
                        if (dtShift.Select("shiftid=" + drEmployeein["shiftid"].ToString()).Length > 0)
                            IsAttendRegister[IsAttendRegisterI] = 'T';
                        else
                            IsAttendRegister[IsAttendRegisterI] = 'F';

                        IsAttendRegisterI += 1;
                    }

                    // Rows are buffered here so that a department with no rendered attendance rows
                    // leaves no trace in the report, not even its heading.
                    StringBuilder sDptPunch = new StringBuilder();
                    bool IsPunchwritten = false;
                    // Only the department heading depends on EmployeeId. The date loop that
                    // follows runs for every department whatever the mode.
                    if (EmployeeId == 0)
                        sDptPunch.Append("<tr><td colspan='10'  align='left' class='cellBorder'><b>Department:" + drDepart["DepartmentName"].ToString() + "</b></td></tr>");
                        // The loop is inclusive of both ends. For example, a range of five days
                        // produces five passes, each visiting every employee of the department.
                        while (dt <= dtTo)
                        {
                            int _isHoliDay = 0;
                            // DayOfWeek casts to 0 for Sunday through 6 for Saturday. This number
                            // is matched against the shift table's dayid column.
                            int dayId = (int)dt.DayOfWeek;

                            // The flag index restarts at 0 for each date because the inner loop
                            // walks drEmployee from its first row again.
                            IsAttendRegisterI = 0;
                            foreach (DataRow drEmployee1 in drEmployee)
                            {
                                // The row background marks Sundays in light green and holidays in
                                // yellow. A holiday matches when the day falls between HoliDayDate
                                // and ToDate, inclusive. The Sunday test compares the day name
                                // produced by the current culture.
                                if (dt.ToString("dddd").ToLower() == "sunday")
                                {
                                    sDptPunch.Append("<tr bgcolor='lightgreen'>");
                                    sDptPunch.Append("<td class='cellBorder'>" + SlNo +"</td>");
                                }
                                else if (dtHoliday.Select("#" + DateConversion(IndianDateFormat(dt)) + "#>=HoliDayDate And #" + DateConversion(IndianDateFormat(dt)) + "#<=ToDate").Length > 0)
                                {
                                    sDptPunch.Append("<tr bgcolor='yellow'>");
                                    sDptPunch.Append("<td class='cellBorder'>" + SlNo + "</td>");
                                }
                                else
                                {
                                    sDptPunch.Append("<tr>");
                                    sDptPunch.Append("<td class='cellBorder'>" + SlNo + "</td>");
                                }
                                // The date cell shows the IndianDateFormat text followed by the
                                // full weekday name.
                                sDptPunch.Append("<td align='left' class='cellBorder'>" + IndianDateFormat(dt) + " "+ dt.ToString("dddd"));

                                // _isHoliDay is set again for every employee on the same date.
                                // Once set, it suppresses the absence and short-duration markings
                                // and adds the holiday name to the remarks cell.
                                if (dtHoliday.Select("#" + DateConversion(IndianDateFormat(dt)) + "#>=HoliDayDate And #" + DateConversion(IndianDateFormat(dt)) + "#<=ToDate").Length > 0)
                                    _isHoliDay = 1;
                                sDptPunch.Append("</td>");

                                // This branch renders a full attendance row for an employee whose
                                // shift exists.
                                if (IsAttendRegister[IsAttendRegisterI] == 'T')
                                {
                                    if (EmployeeId == 0)
                                    {
                                        sDptPunch.Append("<td align='left' class='cellBorder'>" + drEmployee1["EmployeeCode"].ToString() + "</td>");
                                        sDptPunch.Append("<td align='left' class='cellBorder'>" + drEmployee1["EmployeeName"].ToString() + "</td>");
                                    }


                                    // Looks up the shift definition for this weekday. If the shift
                                    // has no entry for the day, a "set shift" message replaces the
                                    // timing cells.
                                    DataRow[] drshift = dtShift.Select("shiftid=" + drEmployee1["shiftid"].ToString() + " and dayid=" + dayId);
                                    if (drshift.Length > 0)
                                    {

                                        // The displayed college timing uses the raw OnDutyTime.
                                        // The late-in allowance is added only afterwards, so it
                                        // affects the late check but not the displayed time.
                                        DateTime OndutyTime = Convert.ToDateTime(drshift[0]["OnDutyTime"]);
                                        sDptPunch.Append("<td class='cellBorder' align='center'>" + OndutyTime.ToString("hh:mm tt") + " to ");
                                        // Example: OnDutyTime 09:00 with LateInAllowance 10 gives
                                        // a 09:10 threshold. A first punch at 09:08 is then on
                                        // time, and one at 09:12 is marked late.
                                        OndutyTime = OndutyTime.AddMinutes(Convert.ToInt16(drshift[0]["LateInAllowance"]));
                                        DateTime OffdutyTime = Convert.ToDateTime(drshift[0]["OffDutyTime"]);
                                        sDptPunch.Append(OffdutyTime.ToString("hh:mm tt") + "</td>");
                                        // Punches are matched by employee code, and CheckDate is
                                        // compared as text against the IndianDateFormat form of
                                        // the day. They are sorted ascending, so
                                        // AttendanceRegisterProcess can treat the first and last
                                        // elements as the first and last punches.
                                        DataRow[] drEmpPunch = dtEmyCheckIn.Select("UserId='" + drEmployee1["Employeecode"].ToString() + "' And CheckDate='" + IndianDateFormat(dt) + "'", "CheckTime Asc");
                                        // Moves the threshold time onto the current date so that
                                        // AttendanceRegisterProcess compares punches against the
                                        // correct day.
                                        DateTime datetoday = Convert.ToDateTime(dt.ToString("dd-MMM-yyyy ") + OndutyTime.ToString("HH:mm"));
                                        // Appends four cells: first in, last out, duration and the
                                        // punch list.
                                        sDptPunch.Append(AttendanceRegisterProcess(drEmpPunch, datetoday, OffdutyTime));

                                    }
                                    else
                                    {
                                        // A single message cell spanning six columns is written in
                                        // place of the timing and punch cells.
                                        sDptPunch.Append("<td class='cellBorder' colspan='6' style='color:Maroon' >Please set shift</td>");
                                    }

                                    //Availing Leave Details
                                    _message = DateConversion(IndianDateFormat(dt));
                                    // Finds a leave record whose LeaveFrom to LeaveTo range,
                                    // inclusive, covers this day. Only the first match is used.
                                    DataRow[] drLeaveAvail = dtLeaveDet.Select("EmployeeId=" + drEmployee1["EmployeeId"].ToString() + " And #" + DateConversion(IndianDateFormat(dt)) + "#>=LeaveFrom And #" + DateConversion(IndianDateFormat(dt)) + "#<=LeaveTo");
                                    if (drLeaveAvail.Length > 0)
                                    {
                                        Int16 _leaveId = Convert.ToInt16(drLeaveAvail[0]["leaveid"]);
                                        // The remarks cell opened here is closed after the
                                        // optional holiday text, at the end of the row.
                                        sDptPunch.Append("<td align='center' class='cellBorder' bgcolor='lightblue'>");
                                        sDptPunch.Append(drLeaveAvail[0]["LeaveType"].ToString());
                                        // A day counts as half-day leave only when ishalfday is
                                        // "F" and the day is the leave's first date, or ishalfday
                                        // is "L" and the day is its last date. Any other day
                                        // inside the leave range shows just the leave type.
                                        if (drLeaveAvail[0]["ishalfday"].ToString() != string.Empty && ((drLeaveAvail[0]["ishalfday"].ToString() == "F" && IndianDateFormat(Convert.ToDateTime(drLeaveAvail[0]["leavefrom"])) == IndianDateFormat(dt)) || (drLeaveAvail[0]["ishalfday"].ToString() == "L" && IndianDateFormat(Convert.ToDateTime(drLeaveAvail[0]["leaveto"])) == IndianDateFormat(dt))))
                                        {
                                            sDptPunch.Append("(HD)");

                                            


                                            // For a half-day leave, the attendance status is
                                            // appended after "(HD)": /P, /HD or /A, decided from
                                            // the day's punch count.
                                            DataRow[] drEmpCheckin = dtEmyCheckIn.Select("Userid='" + drEmployee1["Employeecode"].ToString() + "' And CheckDate='" + IndianDateFormat(dt) + "'");
                                            if (drEmpCheckin.Length > 1)
                                            {
                                                // When the day has no shift entry, the required
                                                // duration is 0. Any two punches then yield /P.
                                                int duration = drshift.Length > 0 ? (int)drshift[0]["duration"] : 0;
                                                DateTime fpunch = DateTime.Parse(drEmpCheckin[0]["CheckTime"].ToString());
                                                TimeSpan ts = DateTime.Parse(drEmpCheckin[(drEmpCheckin.Length - 1)]["CheckTime"].ToString()) - fpunch;

                                                // ts.Hours is the whole-hour component of the
                                                // first-to-last span. For example, 09:00 to 16:45
                                                // gives 7, which is below an 8-hour duration, so the
                                                // result is /HD.
                                                if (ts.Hours >= duration)
                                                    sDptPunch.Append(" /P");
                                                else
                                                    sDptPunch.Append(" /HD");

                                            }
                                            else if (drEmpCheckin.Length == 1)
                                            {
                                                sDptPunch.Append(" /HD");
                                            }
                                            else if (drEmpCheckin.Length == 0)
                                            {
                                                sDptPunch.Append(" /A");
                                            }



                                        }


                                    }
                                    else
                                    {
                                        // With no leave on the day, the status is decided by punch
                                        // count. On Sundays and holidays, an empty cell is written
                                        // instead of a short-duration, single-mark or absence
                                        // warning.
                                        DataRow[] drEmpCheckin = dtEmyCheckIn.Select("Userid='" + drEmployee1["Employeecode"].ToString() + "' And CheckDate='" + IndianDateFormat(dt) + "'");
                                        if (drEmpCheckin.Length > 1)
                                        {
                                            int duration = drshift.Length > 0 ? (int)drshift[0]["duration"] : 0;
                                            DateTime fpunch = DateTime.Parse(drEmpCheckin[0]["CheckTime"].ToString());
                                            TimeSpan ts = DateTime.Parse(drEmpCheckin[(drEmpCheckin.Length - 1)]["CheckTime"].ToString()) - fpunch;

                                            // Uses the same whole-hour comparison as the half-day
                                            // case. For example, 08:55 to 17:10 gives 8 hours,
                                            // which meets an 8-hour shift and is shown as Present.
                                            if (ts.Hours >= duration)
                                            {
                                                sDptPunch.Append("<td  align='center' class='cellBorder'>");
                                                sDptPunch.Append("" + "Present (P)" + "");
                                            }
                                            else if (dt.ToString("dddd").ToLower() != "sunday" && _isHoliDay == 0)
                                            {
                                                // Short days are highlighted in light pink on
                                                // working days only.
                                                sDptPunch.Append("<td  align='center' class='cellBorder' bgcolor='Lightpink'>");
                                                sDptPunch.Append("" + "Duration is less (HD)" + "");
                                            }
                                            else
                                                sDptPunch.Append("<td  align='center' class='cellBorder'>");

                                        }
                                        else if (drEmpCheckin.Length == 1)
                                        {
                                            // A lone punch on a working day is flagged as Single
                                            // Mark, because no duration can be measured from one
                                            // punch.
                                            if (dt.ToString("dddd").ToLower() != "sunday" && _isHoliDay == 0)
                                            {
                                                sDptPunch.Append("<td  align='center' class='cellBorder' bgcolor='Lightpink'>");
                                                sDptPunch.Append("Single Mark");
                                            }
                                            else
                                                sDptPunch.Append("<td  align='center' class='cellBorder'>");
                                        }
                                        else if (drEmpCheckin.Length == 0)
                                        {
                                            // A working day with no punches and no leave is
                                            // reported as Absent.
                                            if (dt.ToString("dddd").ToLower() != "sunday" && _isHoliDay == 0)
                                            {
                                                sDptPunch.Append("<td  align='center' class='cellBorder' bgcolor='Lightpink'>");
                                                sDptPunch.Append("" + "Absent (A)" + "");
                                            }
                                            else
                                                sDptPunch.Append("<td  align='center' class='cellBorder'>");
                                        }
                                    }
                                    // Repeats the holiday range query to fetch the name of the
                                    // first matching holiday.
                                    if (_isHoliDay == 1)
                                    {
                                        sDptPunch.Append(" Holiday: " + dtHoliday.Select("#" + DateConversion(IndianDateFormat(dt)) + "#>=HoliDayDate And #" + DateConversion(IndianDateFormat(dt)) + "#<=ToDate")[0]["Holidayname"]);
                                    }

                                    sDptPunch.Append("</td>");
                                    sDptPunch.Append("</tr>");
                                    // SlNo counts rendered rows across the whole report, not per
                                    // department. It advances only on full attendance rows.
                                    SlNo += 1;
                                    IsAttendRegisterI += 1;
                                    // Marks the department buffer as worth appending.
                                    IsPunchwritten = true;

                                }
                                else
                                {
                                    // 'A' means the "set shift" message has already been written
                                    // for this employee, so every later date skips them.
                                    if (IsAttendRegister[IsAttendRegisterI] == 'A')
                                    {
                                        IsAttendRegisterI += 1;
                                        continue;
                                    }

                                    // For an employee whose shift id is missing from the shift
                                    // table, one message row is written, and only on the first
                                    // date of the range.
                                    sDptPunch.Append("<tr>");
                                    sDptPunch.Append("<td class='cellBorder'>" + SlNo + "</td>");
                                    if (EmployeeId == 0)
                                    {
                                        sDptPunch.Append("<td align='left' class='cellBorder'>" + drEmployee1["EmployeeCode"].ToString() + "</td>");
                                        sDptPunch.Append("<td align='left' class='cellBorder'>" + drEmployee1["EmployeeName"].ToString() + "</td>");
                                    }
                                    sDptPunch.Append("<td class='cellBorder'></td>");
                                    sDptPunch.Append("<td align='left' class='cellBorder' style='color:Maroon' colspan='6'>Please set shif</td>");
                                    sDptPunch.Append("</tr>");

                                    // Setting the flag to 'A' keeps the message from repeating on
                                    // the next dates. The index still advances to keep it aligned
                                    // with drEmployee.
                                    IsAttendRegister[IsAttendRegisterI] = 'A';
                                    IsAttendRegisterI += 1;
                                }


                            }
                            // Advances by one calendar day. The while condition ends the loop
                            // after dtTo.
                            dt = dt.AddDays(1);
                        }
                    // A department whose employees all lack a shift writes nothing, because
                    // IsPunchwritten is only set by full attendance rows.
                    if (IsPunchwritten)
                    {
                        _strareport.Append(sDptPunch.ToString());
                    }
                }
            }


            // Closes the inner data table, then the outer layout row and table.
            _strareport.Append("</table>");
            _strareport.Append("</td></tr></table>");

            _strareport.Append("</div><br/>");

            // The utility-button markup is appended after the report div.
            _strareport.Append(AppendUtilityButtons(true, ""));
        }

        // The result is an empty string when the dataset check above failed.
        return _strareport.ToString();
    }
    /// <summary>
    /// Builds four table cells from one employee's punches for one day. drCheckins must be sorted
    /// by CheckTime ascending, since the first and last elements are taken as entry and exit.
    /// OnDutyTime is the late threshold on that date, while OffDutyTime contributes only its time
    /// of day.
    /// </summary>
    private string AttendanceRegisterProcess(DataRow[] drCheckins, DateTime OnDutyTime, DateTime OffDutyTime)
    {
        string _firstPunch = "-";
        string _lastPunch = "-";
        string _Duration = "";
        DateTime dtFirstPunch = new DateTime();
        DateTime dtLastPunch = new DateTime();
        TimeSpan obTimeSpan;
        int _durMinutes = 0;
        // With zero punches the output is "-", "-", duration 00:00 and an empty punch cell.
        int _CheckinsCount = drCheckins.Length;
        string checkin = "";
        bool _lateIn = false;
        bool _earlyGoing = false;
        if (_CheckinsCount > 0)
            checkin = DateConversion(drCheckins[0]["checkdate"].ToString());
        // A single punch fills only the first-in cell. Last out stays "-" and the duration stays
        // 00:00, but the late-in check still applies.
        if (_CheckinsCount == 1)//Single Punch
        {
            dtFirstPunch = Convert.ToDateTime(checkin + " " + drCheckins[0]["CheckTime"]);
            _firstPunch = dtFirstPunch.ToString("hh:mm:ss");
            // A punch is late only when it falls strictly after the threshold. A punch exactly at
            // OnDutyTime is on time.
            if (!(dtFirstPunch <= OnDutyTime))
                _lateIn = true;
        }
        else if (_CheckinsCount > 1)
        {
            // With several punches, only the first and last are used for times and duration. The
            // middle punches appear only in the punch list.
            dtFirstPunch = Convert.ToDateTime(checkin + " " + drCheckins[0]["CheckTime"]);
            dtLastPunch = Convert.ToDateTime(checkin + " " + drCheckins[(drCheckins.Length - 1)]["CheckTime"]);
            _firstPunch = dtFirstPunch.ToString("hh:mm:ss");
            _lastPunch = dtLastPunch.ToString("hh:mm:ss");
            // OffDutyTime is rebuilt on the last punch's date so that the early-going test
            // compares times of day on that date.
            OffDutyTime = Convert.ToDateTime(dtLastPunch.ToString("dd-MMM-yyyy ") + OffDutyTime.ToString("hh:mm tt"));
            obTimeSpan = dtLastPunch - dtFirstPunch;
            // Days in the span are not counted: only Hours and Minutes contribute. For example,
            // 09:05 to 17:20 gives 8 h 15 m, which is 495 minutes.
            _durMinutes = obTimeSpan.Hours * 60 + obTimeSpan.Minutes;
            if (!(dtFirstPunch <= OnDutyTime))
                _lateIn = true;
            // Leaving before off-duty time colours the last-out cell blue. A late arrival colours
            // the first-in cell red.
            if (dtLastPunch < OffDutyTime)
                _earlyGoing = true;
        }

        // Splits the minutes back into hours and minutes. For example, 495 becomes 8 and 15, which
        // display as "08:15".
        int _LastDurrMin = _durMinutes / 60;
        int _Lastdurr = _durMinutes % 60;
        StringBuilder TotalCheckIns = new StringBuilder();
        // Lists every punch, including those between the first and last, as "hh:mm:ss tt" followed
        // by a comma.
        foreach (DataRow dr in drCheckins)
        {
            TotalCheckIns.Append( Convert.ToDateTime(dr["CheckTime"]).ToString("hh:mm:ss tt") + ", ");
        }
        // Each part is zero-padded to two digits. Hours of 100 or more would show three digits.
        _Duration = _LastDurrMin.ToString().PadLeft(2, '0') + ":" + _Lastdurr.ToString().PadLeft(2, '0') + "";
        // First and last punch times use "hh:mm:ss", a 12-hour clock without AM/PM. The list trims
        // its trailing comma, and the added &nbsp; keeps an empty punch cell from collapsing.
        string strReturn =
             "<td " + ((_lateIn) ? "style='color:Red'" : "") + " class='cellBorder'>" + _firstPunch + "</td><td " + ((_earlyGoing) ? "style='color:Blue'" : "") + " class='cellBorder'>" + _lastPunch +
                               "</td><td class='cellBorder'>" + _Duration.ToString() + "</td>"
                               + "<td class='cellBorder'>" + TotalCheckIns.ToString().Trim().TrimEnd(',') + "&nbsp;</td>";
        return strReturn;
    }

    /// <summary>
    /// Renders printable payslips for one month, one block per employee, grouped by department.
    /// EmployeeType "A" includes all employee types, and any other value filters on emptype. When
    /// no payslip rows exist, a message is written in place of the payslips.
    /// </summary>
    public string GenerateStaffPayslip_Old(int Year, int Month, string DeptId, string DeptName, string EmpId, bool AllowPrint, string EmployeeType)
    {
        StringBuilder _strareport = new StringBuilder();
        // The fixed 785px width with horizontal scrolling keeps the three-column payslip layout
        // intact on narrow screens.
        _strareport.Append("<div id='tblReport' style='background-color:White;width:785px; overflow-x:auto; overflow-y:hidden;'>");
        string strMonth = GetMonthName(Month, true);
        string strTitle = "PAYSLIP FOR THE MONTH OF  " + strMonth + ", " + Year;
        
        
        CAPEmpDAL oDAL = new CAPEmpDAL(); 
        int days_month = DateTime.DaysInMonth(Year, Month);
        // The period is sent as month and year joined by a slash, without zero padding. char.Parse
        // throws a FormatException unless EmployeeType is exactly one character.
        DataSet dsPayslip = oDAL.getPaySlipDetails(Month + "/" + Year, DeptId, EmpId, char.Parse(EmployeeType));

        // Table 0 must contain rows. Tables 1 to 3 are then read by position without further count
        // checks.
        if (dsPayslip != null && dsPayslip.Tables.Count > 0 && dsPayslip.Tables[0].Rows.Count > 0)
        {
            DataTable dtHeads = null, dtDepts = null, dtEmployeeAttendLeave = null;
            System.Data.DataView view = dsPayslip.Tables[1].DefaultView;

            dtHeads = view.ToTable(true, new string[] { "HeadName", "Type", "SeqNo" });
            DataRow[] Earnings;
            Earnings = dtHeads.Select("Type='E'", "SeqNo ASC");
            DataRow[] Deductions = dtHeads.Select("Type='D'", "SeqNo ASC");

            // Table 2 supplies the department order and table 3 the leave balances, which are
            // keyed by EmployeeId.
            dtDepts = dsPayslip.Tables[2];
            dtEmployeeAttendLeave = dsPayslip.Tables[3];
            // Counts rendered payslips so that every second one ends with a page break, giving two
            // payslips per printed page.
            int _roundLoop = 1;
            foreach (DataRow drDept in dtDepts.Rows)
            {
                DataRow[] drPayrow = null;
                // "A" selects every payslip in the department. Any other value must also match the
                // row's emptype.
                if (EmployeeType == "A")
                {
                    drPayrow = dsPayslip.Tables[0].Select("Department='" + drDept["DepartmentCode"].ToString() + "'");
                }
                else
                {
                    drPayrow = dsPayslip.Tables[0].Select("Department='" + drDept["DepartmentCode"].ToString() + "' and emptype='" + EmployeeType + "'");
                }
                foreach (DataRow drPaypell in drPayrow)
                {
                    // Earnings, deductions and the net row are fetched per payslip, in SeqNo
                    // order. Columns 1 and 2 of these rows are then read by position as the head
                    // label and the amount.
                    Earnings = dsPayslip.Tables[1].Select("PayslipId='" + drPaypell["PaySlipId"].ToString() + "' AND Type='E'", "SeqNo ASC");
                    Deductions = dsPayslip.Tables[1].Select("PayslipId='" + drPaypell["PaySlipId"].ToString() + "' AND Type='D'", "SeqNo ASC");
                    DataRow[] NetPayAmountRow = dsPayslip.Tables[1].Select("PayslipId='" + drPaypell["PaySlipId"].ToString() + "' AND Type='N'");
                    // Leave balances are matched on EmployeeId, compared as text.
                    DataRow[] EmpLeaveDetails = dtEmployeeAttendLeave.Select("EmployeeId='" + drPaypell["EmployeeId"].ToString() + "'");

                    // totalrows equalises the three columns. Earnings need n rows, deductions need
                    // n+1 to fit the LOP row, and the leave column needs n+4 to fit the four bank
                    // rows. For example, 5 earnings, 6 deductions and 1 leave give max(5, 7, 5) =
                    // 7.
                    int totalrows = Earnings.Length;
                    if (Deductions.Length + 1 > totalrows)
                        totalrows = Deductions.Length + 1;
                    if (EmpLeaveDetails.Length + 4 > totalrows)
                        totalrows = EmpLeaveDetails.Length + 4;

                    double dGrossPayble = 0, dTotalDeduction = 0, dNetPayment = 0;
                    // Even-numbered payslips, such as the 2nd and 4th, close with
                    // page-break-after.
                    if (_roundLoop % 2 == 0 && _roundLoop > 1)
                        _strareport.Append(" <div style='page-break-after:always'>");
                    else
                        _strareport.Append(" <div>");

                    _strareport.Append("<table width='100%' cellspacing='0'><tr><td>" + ReportHead("<u>" + strTitle + "</u>") + "</td></tr></table>");
                    _strareport.Append("<table width='100%' cellspacing='1' cellpadding='2' border='0' >");
                    _strareport.Append("<tr style='background-color:White' >");
                    _strareport.Append("<td class='reportHeading1' width='5%'>Id</td>");
                    _strareport.Append("<td class='reportHeading1' width='2%'>:</td>");
                    _strareport.Append("<td class='reportHeading1' width='14%' align='left'>" + drPaypell["EmpCode"].ToString() + "</td>");
                    _strareport.Append("<td class='reportHeading1' width='6%'>Name</td>");
                    _strareport.Append("<td class='reportHeading1'  width='2%'>:</td>");
                    _strareport.Append("<td class='reportHeading1' colspan='4' align='left'>" + drPaypell["EmpName"].ToString() + "</td>");
                    _strareport.Append("<td class='reportHeading1'  width='9%'>Category</td>");
                    _strareport.Append("<td class='reportHeading1' width='2%'>:</td>");
                    _strareport.Append("<td class='reportHeading1'  width='5%' align='left'>" + drPaypell["EmpType"].ToString() + "</td>");
                    _strareport.Append("</tr>");
                    _strareport.Append("<tr style='background-color:White' >");
                    _strareport.Append("<td  class='reportHeading1'>Dept.</td>");
                    _strareport.Append("<td class='reportHeading1'>:</td>");
                    _strareport.Append("<td class='reportHeading1' align='left'>" + drDept["DepartmentCode"].ToString() + "</td>");
                    _strareport.Append("<td class='reportHeading1'>DOJ</td>");
                    _strareport.Append("<td class='reportHeading1'>:</td>");
                    _strareport.Append("<td class='reportHeading1'  width='12%' align='left'>" + drPaypell["Doj"].ToString() + "</td>");
                    _strareport.Append("<td class='reportHeading1' width='9%'>Designation</td>");
                    _strareport.Append("<td class='reportHeading1' width='2%'>:</td>");
                    _strareport.Append("<td class='reportHeading1'  width='32%' align='left'>" + drPaypell["Designation"].ToString() + "</td>");
                    _strareport.Append("<td class='reportHeading1'>LOP Days</td>");
                    _strareport.Append("<td class='reportHeading1'>:</td>");
                    _strareport.Append("<td class='reportHeading1' align='left'>" + drPaypell["LopDays"].ToString() + "</td>");
                    _strareport.Append("</tr>");
                    _strareport.Append("</table>");
                    _strareport.Append("<table width='100%' cellspacing='0' cellpadding='1' class='reportData1'>");

                    _strareport.Append("<tr align='left'>");

                    //-------------------------EARNINGS------------------------//
                    _strareport.Append("<td valign='top'>");
                    _strareport.Append("<table width='100%' cellspacing='0' cellpadding='2' class='reportData1'>");
                    _strareport.Append("<tr align='left'>");
                    _strareport.Append("<td colspan='2' class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'>EARNINGS</td>");
                    _strareport.Append("</tr>");

                    // Writes exactly totalrows rows and pads with blank cells once the earnings
                    // run out, so the Gross Payble row aligns with the other columns' totals.
                    for (int i = 0; i < totalrows; i++)
                    {
                        _strareport.Append("<tr align='left'>");
                        if (i < Earnings.Length)
                        {
                            _strareport.Append("<td align='left'>");
                            _strareport.Append(Earnings[i][1].ToString());
                            _strareport.Append("</td>");
                            _strareport.Append("<td align='right'>");
                            _strareport.Append(Earnings[i][2].ToString());
                            _strareport.Append("</td>");

                            // Gross is the sum of the earning amounts, each parsed from its string
                            // form with the current culture.
                            dGrossPayble += Convert.ToDouble(Earnings[i][2].ToString());
                        }
                        else
                        {
                            _strareport.Append("<td colspan='2'>&nbsp;</td>");
                        }
                        _strareport.Append("</tr>");
                    }
                    //Gross Payble Row
                    _strareport.Append("<tr align='left'>");
                    _strareport.Append("<td class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'>Gross Payble</td>");
                    _strareport.Append("<td align='right' class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'>" + dGrossPayble.ToString() + "</td>");
                    _strareport.Append("</tr>");

                    _strareport.Append("</table>");
                    _strareport.Append("</td>");
                    //-------------------------EARNINGS------------------------//

                    _strareport.Append("<td valign='top'>&nbsp;</td>");

                    //-------------------------DEDUCTIONS------------------------//
                    _strareport.Append("<td valign='top'>");

                    _strareport.Append("<table width='100%' cellspacing='0' cellpadding='2' class='reportData1'>");
                    _strareport.Append("<tr align='left'>");
                    _strareport.Append("<td colspan='2' class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'>DEDUCTIONS</td>");
                    _strareport.Append("</tr>");

                    // When NoOfDaysPaid is 0 or less, every listed deduction is shown as 0 and the
                    // whole gross becomes LOP.
                    double NoOfDaysPaid = Convert.ToDouble(drPaypell["NoOfDaysPaid"]);
                    // Stops one row short of totalrows because the LOP row fills the last slot.
                    // For example, with totalrows 7, six deduction rows are written and LOP
                    // becomes the seventh.
                    for (int i = 0; i < totalrows - 1; i++)
                    {
                        _strareport.Append("<tr align='left'>");
                        if (i < Deductions.Length)
                        {
                            _strareport.Append("<td align='left'>");
                            _strareport.Append(Deductions[i][1].ToString());
                            _strareport.Append("</td>");
                            double sDifference = 0;
                            // sDifference stays 0 unless days were paid, so no deduction amounts
                            // count toward the total in that case.
                            if (NoOfDaysPaid > 0)
                                sDifference = Convert.ToDouble(Deductions[i][2].ToString());
                            _strareport.Append("<td align='right'>");
                            // Left-pads to 8 characters with '~' and then swaps each '~' for
                            // &nbsp;. For example, "1200" becomes four &nbsp; followed by 1200,
                            // which lines up the amounts.
                            _strareport.Append(sDifference.ToString().PadLeft(8,'~').Replace("~", "&nbsp;"));
                            _strareport.Append("</td>");

                            dTotalDeduction += sDifference;
                        }
                        else
                        {
                            _strareport.Append("<td colspan='2'>&nbsp;</td>");
                        }
                        _strareport.Append("</tr>");
                    }
                    //LOP Row
                    double _noofLOP = double.Parse(drPaypell["LopDays"].ToString());
                    // LOP is gross divided by the calendar days of the month, times the LOP days,
                    // with midpoints rounded away from zero. For example, 30000 over 30 days with
                    // 2 LOP days gives 2000, and 45 over 30 days with 1 LOP day gives 1.5, which
                    // rounds to 2.
                    double dtempLOP = 0;
                    if (NoOfDaysPaid > 0)
                        dtempLOP = Math.Round((dGrossPayble / days_month) * _noofLOP, MidpointRounding.AwayFromZero);
                    else
                        dtempLOP = dGrossPayble;
                    

                    _strareport.Append("<tr align='left'>");
                    _strareport.Append("<td align='left'>");
                    _strareport.Append("LOP");
                    _strareport.Append("</td>");
                    _strareport.Append("<td align='right'>");
                    _strareport.Append(dtempLOP);
                    _strareport.Append("</td>");
                    _strareport.Append("</tr>");
                    // Total deductions are the listed deductions plus LOP.
                    dTotalDeduction += dtempLOP;
                    //End of LOP

                    //Total Deduction
                    _strareport.Append("<tr align='left'>");
                    _strareport.Append("<td class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'>Tot Deductions </td>");
                    _strareport.Append("<td class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;' align='right'>" + dTotalDeduction.ToString() + "</td>");
                    _strareport.Append("</tr>");

                    _strareport.Append("</table>");

                    _strareport.Append("</td>");
                    //-------------------------End of DEDUCTIONS------------------------//
                    _strareport.Append("<td valign='top'>&nbsp;</td>");

                    //-------------------------Leave Balance------------------------//
                    _strareport.Append("<td valign='top'>");
                    _strareport.Append("<table width='100%' cellspacing='0' cellpadding='2' class='reportData1' >");
                    _strareport.Append("<tr align='left'>");
                    _strareport.Append("<td colspan='3'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'><b>Leave Balance & A/C Det.</b></td>");
                    // Leave lines fill totalrows - 4 rows, then the four bank and ID rows follow,
                    // so this column ends on the same row count as the other two.
                    if (EmpLeaveDetails != null && EmpLeaveDetails.Length > 0)
                    {
                        // Leave balances beyond totalrows - 4 are not shown. Given how totalrows
                        // is computed, that count is always at least the number of leave rows.
                        for (int i = 0; i < totalrows - 4; i++)
                        {
                            _strareport.Append("<tr align='left'>");
                            if (i < EmpLeaveDetails.Length)
                            {
                                _strareport.Append("<td colspan='3'>" + EmpLeaveDetails[i]["LSName"].ToString() + " : " + EmpLeaveDetails[i]["AL"].ToString() + "</td>");
                            }
                            else
                            {
                                _strareport.Append("<td colspan='3'>&nbsp;</td>");
                            }
                            _strareport.Append("</tr>");
                        }
                        // The bank, account, PAN and PF rows come after the leave lines when
                        // balances exist.
                        _strareport.Append("<tr align='left'>");
                        _strareport.Append("<td colspan='3'>Bank : " + drPaypell["BankName"].ToString() + "</td>");
                        _strareport.Append("</tr>");
                        _strareport.Append("<tr align='left'>");
                        _strareport.Append("<td colspan='3' >A/C No : " + drPaypell["AccountNo"].ToString() + "</td>");
                        _strareport.Append("</tr>");
                        _strareport.Append("<tr align='left'>");
                        _strareport.Append("<td colspan='3' >PAN : " + drPaypell["PAN"].ToString() + "</td>");
                        _strareport.Append("</tr>");
                        _strareport.Append("<tr align='left'>");
                        _strareport.Append("<td colspan='3'>PF NO : " + drPaypell["PFNO"].ToString() + "</td>");
                        _strareport.Append("</tr>");
                    }
                    else
                    {
                        _strareport.Append("<tr align='left'>");
                        _strareport.Append("<td colspan='3'>Bank : " + drPaypell["BankName"].ToString() + "</td>");
                        _strareport.Append("</tr>");
                        _strareport.Append("<tr align='left'>");
                        _strareport.Append("<td colspan='3' >A/C No : " + drPaypell["AccountNo"].ToString() + "</td>");
                        _strareport.Append("</tr>");
                        _strareport.Append("<tr align='left'>");
                        _strareport.Append("<td colspan='3' >PAN : " + drPaypell["PAN"].ToString() + "</td>");
                        _strareport.Append("</tr>");
                        _strareport.Append("<tr align='left'>");
                        _strareport.Append("<td colspan='3'>PF NO : " + drPaypell["PFNO"].ToString() + "</td>");
                        _strareport.Append("</tr>");
                        // Without leave balances, the four detail rows come first and the blank
                        // padding follows, keeping the Net row aligned.
                        for (int i = 0; i < totalrows - 4; i++)
                        {
                            _strareport.Append("<tr align='left'>");
                            _strareport.Append("<td colspan='3'>&nbsp;</td>");
                            _strareport.Append("</tr>");
                        }
                    }
                    // Net is computed locally as gross minus total deductions and is floored at 0.
                    // The NetPayAmountRow fetched above is not used for it.
                    if (dGrossPayble > dTotalDeduction)
                        dNetPayment = dGrossPayble - dTotalDeduction;

                    _strareport.Append("<tr align='left'>");
                    _strareport.Append("<td class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'>Net </td>");
                    _strareport.Append("<td class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'>&nbsp;</td>");
                    _strareport.Append("<td class='reportHeading1'  style='border-top-width:1px; border-top-style:solid; border-top-color:#000000;border-bottom-width:1px; border-bottom-style:solid; border-bottom-color:#000000;'>" + dNetPayment.ToString() + "</td>");
                    _strareport.Append("</tr>");

                    _strareport.Append("</table>");
                    _strareport.Append("</td>");
                    //-------------------------End of Leave Balance------------------------//

                    _strareport.Append("</tr>");
                    // Blank spacer rows and a signature line follow each payslip.
                    _strareport.Append("<tr><td colspan='5'>&nbsp;</td></tr>");
                    _strareport.Append("<tr><td colspan='5'>&nbsp;</td></tr>");
                    _strareport.Append("<tr><td colspan='5' height='40'>Authorised Signatory :_ _ _ _ _ _ _ _ _ _ _ _ </td></tr>");
                    _strareport.Append("<tr><td colspan='5'>&nbsp;</td></tr>");
                    _strareport.Append("<tr><td colspan='5'>&nbsp;</td></tr>");

                    _strareport.Append("</table>");
                    _strareport.Append("</table>");
                    _strareport.Append("</div>");
                    // Increments after each payslip so that the next one's page-break decision
                    // uses the correct parity.
                    _roundLoop += 1;
                }
            }
        }
        else
        {
            // Written when no payslip rows are returned for the selection.
            _strareport.Append("Salary statement not yet generated. Please generate salary statement to view payslip");
        }
        // Closes the outer scrolling div opened at the start, whether payslips were found or not.
        _strareport.Append("</div>");
        // AllowPrint and the extra flag are passed straight through to AppendUtilityButtons.
        _strareport.Append(AppendUtilityButtons(AllowPrint, "",true));

        _strareport.Append("<br />&nbsp;");
        return _strareport.ToString();
    }
}
