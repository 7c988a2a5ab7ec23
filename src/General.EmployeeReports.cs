/*
 * Builds three HTML report fragments as strings: an employee's leave balances and dated leave
 * usage, a month-by-month salary statement for each matching employee with earnings, deductions
 * and loss-of-pay totals, and a faculty member's attendance, marks, achievements and
 * research-paper tables. Each method creates its own data-access object, fetches one DataSet,
 * reads its tables by position and appends markup to a local StringBuilder that it returns, so no
 * state is shared between methods or between calls. The leave report returns an empty string when
 * data is missing, while the other two return a short message span instead.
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
using System.Globalization;
using System.IO.Ports;
using Newtonsoft.Json;
using NsCAPDAL;
using System.Data.SqlClient;
/// <summary>
/// Summary description for General
/// </summary>
public partial class General
{

    #region Report Codes


    /// <summary>
    /// Renders two nested tables inside one outer table: per-leave-type balances (opening, used,
    /// available) followed by the dated leave usage grouped by leave type. ShowReportHead only adds
    /// the ReportHead row at the top; the rest of the layout is the same either way.
    /// </summary>
    public string ShowEmployeeLeaveHistory(int EmployeeId, bool ShowReportHead)
    {
        StringBuilder outstr = new StringBuilder();

        // Leave tables are read by position: 0 is the leave master (LId, LName), 1 is the
        // employee's balance rows (LId, OL, UL) and 2 is the used-leave dates (LeaveId, LFrom,
        // LTo, NoOfDays).
        CAPEmpDAL obj = new CAPEmpDAL();
        DataSet ds = obj.GetEmployeeLeaves(EmployeeId);
        // A null DataSet, or one with fewer than three tables, skips every Append, so the caller
        // receives an empty string rather than an error message.
        if (ds != null)
        {
            if (ds.Tables.Count >= 3)
            {
                DataTable dtleavemaster = ds.Tables[0];
                DataTable dtEmpLeaveHistory = ds.Tables[1];
                DataTable dtEmpLeaveDates = ds.Tables[2];
                // Select() with no filter returns every balance row as an array, in table order.
                DataRow[] drs = dtEmpLeaveHistory.Select();
                // The serial number only advances for balance rows that found a leave type, so
                // numbering stays consecutive when a row's LId has no master entry.
                int i = 1;
                outstr.Append("<center><div id='tblReport' style='background-color:White'>");
                outstr.Append("<table width='95%' cellpadding='2' cellspacing='0'>");
                if (ShowReportHead)
                {
                    outstr.Append("<tr><td>" + ReportHead("LEAVES HISTORY") + "</td></tr>");
                }
                // With no balance rows the balance sub-table is left out, but the spacer row and
                // the dates sub-table are still emitted.
                if (drs.Length > 0)
                {
                    outstr.Append("<tr><td align='center'><table width='75%' cellspacing='0' cellpadding='2'>");
                    outstr.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'>Sl.No</td><td align='left' class='cellBorder'>Leave Type</td><td colspan='3' class='cellBorder'>Leaves History</td></tr>");
                    outstr.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder' colspan='2'>&nbsp;</td><td class='cellBorder'>Opening</td><td class='cellBorder'>Used</td><td class='cellBorder'>Available</td></tr>");
                    foreach (DataRow dr in drs)
                    {
                        // The LId value is put straight into a filter expression; a row with no
                        // matching master entry is silently skipped.
                        DataRow[] drmaster = dtleavemaster.Select("LId=" + dr["LId"].ToString());
                        if (drmaster.Length > 0)
                        {
                            double opening = Convert.ToDouble(dr["OL"]);
                            double used = Convert.ToDouble(dr["UL"]);
                            outstr.Append("<tr><td class='cellBorder'>" + i + "</td>");
                            outstr.Append("<td class='cellBorder' align='left'>" + drmaster[0]["LName"].ToString() + "</td>");
                            // The "#.00" format drops a zero integer part, so 0.5 prints as ".50"
                            // and 0 as ".00", while Available uses "0.00". For example, opening 12
                            // and used 4.5 print "12.00", "4.50" and "7.50".
                            outstr.Append("<td class='cellBorder'>" + opening.ToString("#.00") + "</td>");
                            outstr.Append("<td class='cellBorder'>" + used.ToString("#.00") + "</td>");
                            outstr.Append("<td class='cellBorder'>" + string.Format("{0:0.00}", (opening - used)) + "</td>");
                            outstr.Append("</tr>");
                            i++;
                        }
                    }
                    outstr.Append("</table></td></tr>");
                }

                outstr.Append("<tr><td>&nbsp;</td></tr>");
                // The dates section depends only on table 2 having rows, independent of whether
                // any balances were shown.
                if (dtEmpLeaveDates.Rows.Count > 0)
                {
                    //this is in seperate loop because this should be displayed leave type wise
                    i = 1;
                    // The serial number restarts at 1 here and then runs on across all leave-type
                    // groups instead of restarting inside each group.
                    outstr.Append("<tr><td align='center'><table width='75%' cellspacing='0' cellpadding='2'>");
                    outstr.Append("<tr class='reportHeading2WithBackground' ><td align='left' colspan='4'>Used Leaves History</td></tr>");
                    outstr.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'>Sl.No</td><td  class='cellBorder'>From Date</td><td class='cellBorder'>To Date</td><td class='cellBorder' align='right'>No.Of.Days</td></tr>");
                    // Walking the master rows groups dates under each leave type in master order;
                    // types with no dates get no heading, and date rows whose LeaveId is not in
                    // the master are never shown.
                    foreach (DataRow dr in dtleavemaster.Rows)
                    {
                        DataRow[] drtemp = dtEmpLeaveDates.Select("LeaveId=" + dr["LId"].ToString());
                        if (drtemp.Length > 0)
                        {
                            outstr.Append("<tr><td class='cellBorder' colspan='4' align='left'><b>" + dr["LName"].ToString() + "</b></td></tr>");
                            foreach (DataRow dtemp in drtemp)
                            {
                                outstr.Append("<tr>");
                                outstr.Append("<td class='cellBorder'>" + i + "</td>");
                                // Dates are printed with ToString, so their text depends on the
                                // column's type and the current culture.
                                outstr.Append("<td class='cellBorder'>" + dtemp["LFrom"].ToString() + "</td>");
                                outstr.Append("<td class='cellBorder'>" + dtemp["LTo"].ToString() + "</td>");
                                outstr.Append("<td class='cellBorder' align='right'>" + dtemp["NoOfDays"].ToString() + "</td>");
                                outstr.Append("</tr>");
                                i++;
                            }
                        }
                    }
                    outstr.Append("</table></td></tr>");
                }
                outstr.Append("</table>");
                outstr.Append("</div></center>");
            }
        }

        return outstr.ToString();
    }



    /// <summary>
    /// Builds one salary table per distinct employee returned for the filters, with one row per
    /// payslip month, a column for every earning and deduction head, and a totals row.
    /// ShowEmplyoeeDetails adds the scrolling wrapper, a tax-statement heading, the personal
    /// details block, page breaks between employees and the utility buttons at the end.
    /// </summary>
    public string ShowSalarySummary(int DepartmentId, int DesignationId, string EmployeeCode, string FromDate, string ToDate, bool ShowEmplyoeeDetails)
    {
        StringBuilder outStr = new StringBuilder();


        CAPEmpDAL objBL = new CAPEmpDAL();
        // Only FromDate is tested; when it is non-empty both dates go through DateConversion, so
        // ToDate is expected to be supplied as well.
        if (FromDate != "")
        {
            FromDate = DateConversion(FromDate);
            ToDate = DateConversion(ToDate);
        }
        else
        {

            // A blank FromDate selects the April-to-March financial year that contains the current
            // date. In February of year Y the month is below 4, giving 01-Apr-(Y-1) to 31-Mar-Y;
            // in June of year Y it gives 01-Apr-Y to 31-Mar-(Y+1).
            int CurrentYear = ConvertUTCTimeToIndianTime().Year;
            if (ConvertUTCTimeToIndianTime().Month < 4)
            {
                FromDate = "01-Apr-" + Convert.ToString(CurrentYear - 1);
                ToDate = "31-Mar-" + CurrentYear.ToString();
            }
            else
            {
                FromDate = "01-Apr-" + CurrentYear.ToString();
                ToDate = "31-Mar-" + Convert.ToString(CurrentYear + 1);
            }
        }

        // Table 0 holds one row per payslip with the employee fields, PayslipId, PayslipMonth,
        // noofdayspaid and lopdays; table 1 holds the payslip lines with PayslipId, HeadName, type
        // and Amount.
        DataSet dsPayslips = objBL.GetSalarySummary(DepartmentId, DesignationId, EmployeeCode, FromDate, ToDate, '-');
        // A null result or fewer than two tables produces only the error span.
        if (dsPayslips != null && dsPayslips.Tables.Count >= 2)
        {
            {
                DataTable dtPayslips, dtEarnings;
                dtPayslips = dsPayslips.Tables[0];
                dtEarnings = dsPayslips.Tables[1];
                // Distinct EmpCode and EmpName pairs drive the outer loop, giving one statement
                // per employee.
                DataTable dtCustomEmployees = dtPayslips.DefaultView.ToTable(true, "EmpCode", "EmpName");
                // Distinct head names with their type fix the column set for every employee, so a
                // head an employee never received still gets a column with blank cells.
                DataTable dtEarningheads = dtEarnings.DefaultView.ToTable(true, "HeadName", "type");
                if (ShowEmplyoeeDetails)
                {
                    outStr.Append("<div id='tblReport' style='background-color:White;width:1000px;overflow-x:scroll'>");
                }

                // Only types 'E' and 'D' become columns; lines of any other type are never read.
                DataRow[] drearnings = dtEarningheads.Select("type='E'");
                DataRow[] drdeductions = dtEarningheads.Select("type='D'");
                foreach (DataRow drEmp in dtCustomEmployees.Rows)
                {
                    if (ShowEmplyoeeDetails)
                    {
                        outStr.Append("<div style='page-break-after:always;width:1000px;overflow-scroll'>");
                    }
                    outStr.Append("<table width='95%' cellpadding='2' cellspacing='0' class='reportTable'>");
                    if (ShowEmplyoeeDetails)
                    {
                        // Substring(3) drops the leading day and dash, so the default "01-Apr-"
                        // and "31-Mar-" values show as "Apr-" and "Mar-" followed by the year.
                        outStr.Append("<tr><td>" + ReportHead("INCOME TAX STATEMENT FOR THE YEAR " + FromDate.Substring(3) + " to " + ToDate.Substring(3)) + "</td></tr>");
                    }
                    // Taking [0] relies on the employee having at least one payslip row, which
                    // holds because the employee list was drawn from this same table.
                    DataRow drEmpdetails = dtPayslips.Select("empcode='" + drEmp["empcode"].ToString() + "'")[0];
                    if (ShowEmplyoeeDetails)
                    {
                        outStr.Append("<tr><td valign='top'>");
                        outStr.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
                        outStr.Append("<tr>");
                        outStr.Append("<td style='width:15%' align='left'>Name of Employee</td>");
                        outStr.Append("<td style='width:1%'>:</td>");
                        outStr.Append("<td style='width:45%' align='left'>" + drEmpdetails["empname"].ToString() + "</td>");
                        outStr.Append("<td style='width:15%' align='left'>Date of Joining</td>");
                        outStr.Append("<td style='width:1%'>:</td>");
                        outStr.Append("<td align='left'>" + drEmpdetails["doj"].ToString() + "</td>");
                        outStr.Append("</tr>");
                        outStr.Append("<tr>");
                        outStr.Append("<td align='left'>Designation</td>");
                        outStr.Append("<td>:</td>");
                        outStr.Append("<td align='left'>" + drEmpdetails["desig"].ToString() + "</td>");
                        outStr.Append("<td align='left'>Date of Birth</td>");
                        outStr.Append("<td>:</td>");
                        outStr.Append("<td align='left'>" + drEmpdetails["dob"].ToString() + "</td>");
                        outStr.Append("</tr>");
                        outStr.Append("<tr>");
                        outStr.Append("<td align='left'>Department</td>");
                        outStr.Append("<td>:</td>");
                        outStr.Append("<td align='left'>" + drEmpdetails["dept"].ToString() + "</td>");
                        outStr.Append("<td align='left'>PAN Number</td>");
                        outStr.Append("<td>:</td>");
                        outStr.Append("<td align='left'>" + drEmpdetails["panno"].ToString() + "</td>");
                        outStr.Append("</tr>");
                        outStr.Append("<tr>");
                        outStr.Append("<td align='left'>Father Name</td>");
                        outStr.Append("<td>:</td>");
                        outStr.Append("<td align='left'>" + drEmpdetails["fathername"].ToString() + "</td>");
                        outStr.Append("<td align='left'>Bank A/C No</td>");
                        outStr.Append("<td>:</td>");
                        outStr.Append("<td align='left'>" + drEmpdetails["accno"].ToString() + "</td>");
                        outStr.Append("</tr>");
                        outStr.Append("</table>");
                        outStr.Append("</td></tr>");
                    }
                    outStr.Append("<tr><td valign='top'>");
                    outStr.Append("<table width='100%' cellpadding='4' cellspacing='0'>");

                    outStr.Append("<tr class='reportHeading2WithBackground'>");
                    outStr.Append("<td class='headcellBorder' align='center'>Sl.No</td>");
                    outStr.Append("<td class='headcellBorder' align='center'>Month</td>");
                    // Header cells follow the order of drearnings and drdeductions, and the data
                    // cells below use the same arrays in the same order so the columns line up.
                    foreach (DataRow drearning in drearnings)
                    {
                        outStr.Append("<td class='headcellBorder' align='center'>" + drearning["HeadName"].ToString() + "</td>");
                    }
                    outStr.Append("<td class='headcellBorder' align='center'>Gross</td>");
                    foreach (DataRow drdeduction in drdeductions)
                    {
                        outStr.Append("<td class='headcellBorder' align='center'>" + drdeduction["HeadName"].ToString() + "</td>");
                    }
                    outStr.Append("<td class='headcellBorder' align='center'>LOP</td>");
                    outStr.Append("<td class='headcellBorder'>Total Ded</td>");
                    outStr.Append("<td class='headcellBorder'>Net Salary</td>");
                    outStr.Append("</tr>");

                    // A new DateTimeFormatInfo is culture-invariant, so GetMonthName returns
                    // English names (1 gives January); a month value outside 1 to 13 throws.
                    DateTimeFormatInfo info = new DateTimeFormatInfo();
                    //default decl
                    double[] eacnearnings = new double[drearnings.Length];
                    // These arrays hold running per-head totals over all of this employee's
                    // months, indexed by j in step with drearnings and drdeductions; they are
                    // recreated for each employee.
                    double[] eacndeductions = new double[drdeductions.Length];

                    //get all the payslips of the current employee
                    DataRow[] dreachpayslips = dtPayslips.Select("EmpCode='" + drEmpdetails["EmpCode"].ToString() + "'", "PayslipMonth");
                    // Payslips are ordered by the PayslipMonth column. rowearning is the month's
                    // gross and is later reused for the totals row; dblnetsalary accumulates each
                    // month's total deductions including LOP and is what the totals row shows
                    // under Total Ded.
                    int j = 0;
                    double rowearning = 0;
                    int i = 0;
                    double totalnetearnings;
                    double totalnetdeductions;
                    double totallopamount = 0;
                    double dblnetsalary = 0;
                    foreach (DataRow drpayslip in dreachpayslips)
                    {
                        i++;
                        int month = Convert.ToInt16(drpayslip["PayslipMonth"]);
                        // noofdayspaid chooses the LOP rule below, and lopdays is the number of
                        // days charged.
                        double totaldays = Convert.ToDouble(drpayslip["noofdayspaid"]);
                        double lopdays = Convert.ToDouble(drpayslip["lopdays"]);

                        outStr.Append("<tr><td class='cellBorder'>");
                        outStr.Append(i);//slno
                        outStr.Append("</td>");
                        outStr.Append("<td class='cellBorder'>");
                        outStr.Append(info.GetMonthName(month));
                        outStr.Append("</td>");

                        //  data for month starts
                        //earnings
                        rowearning = 0;
                        j = 0;
                        totalnetearnings = 0;
                        foreach (DataRow drearning in drearnings)
                        {
                            // Each cell looks up the line for this payslip and head, doubling
                            // apostrophes so the head name stays valid inside the quoted filter.
                            // Only the first match is used, and a missing line leaves a blank cell
                            // and adds nothing to the totals.
                            DataRow[] drre = dtEarnings.Select("PayslipId=" + drpayslip["PayslipId"].ToString() + " And HeadName='" + drearning["HeadName"].ToString().Replace("'", "''") + "'");

                            outStr.Append("<td class='cellBorder' align='right'>&nbsp;");
                            if (drre.Length > 0)
                            {
                                double earningamount = Convert.ToDouble(drre[0]["Amount"]);
                                outStr.Append(string.Format("{0:0.00}", drre[0]["Amount"]));
                                rowearning += earningamount;
                                eacnearnings[j] = eacnearnings[j] + earningamount;
                                totalnetearnings = totalnetearnings + earningamount;
                            }
                            j++;
                            outStr.Append("</td>");
                        }
                        // With "#.00", a month whose gross is zero prints ".00".
                        outStr.Append("<td align='right' class='cellBorder'>" + rowearning.ToString("#.00") + "</td>");

                        // Deductions repeat the earnings pattern but do not add to gross; they
                        // build this month's total deductions and the per-head totals.
                        j = 0;
                        double lopamount = 0;
                        totalnetdeductions = 0;
                        foreach (DataRow drdeduction in drdeductions)
                        {
                            DataRow[] drre = dtEarnings.Select("PayslipId=" + drpayslip["PayslipId"].ToString() + " And HeadName='" + drdeduction["HeadName"].ToString().Replace("'", "''") + "'");

                            outStr.Append("<td class='cellBorder' align='right'>&nbsp;");
                            if (drre.Length > 0)
                            {
                                double deductionamount = Convert.ToDouble(drre[0]["Amount"]);
                                outStr.Append(string.Format("{0:0.00}", drre[0]["Amount"]));
                                eacndeductions[j] = eacndeductions[j] + deductionamount;
                                totalnetdeductions += deductionamount;
                            }
                            j++;
                            outStr.Append("</td>");
                        }
                        // With paid days, LOP is gross / 30 × lopdays, rounded to a whole amount
                        // away from zero and added to the deductions. For example, gross 25000 and
                        // 1 LOP day give 833.33, rounded to 833. With zero paid days, LOP is the
                        // whole gross and replaces the month's total deductions, so net salary
                        // prints 0.00.
                        if (totaldays > 0)
                        {
                            lopamount = Math.Round((totalnetearnings / 30) * lopdays, MidpointRounding.AwayFromZero);
                            totallopamount += lopamount;
                            totalnetdeductions += lopamount;
                        }
                        else
                        {
                            lopamount = totalnetearnings;
                            totallopamount += lopamount;
                            totalnetdeductions = lopamount;
                        }
                        // Accumulates this month's Total Ded, including LOP, for the totals row.
                        dblnetsalary += totalnetdeductions;
                        outStr.Append("<td class='cellBorder' align='right'>" + string.Format("{0:0.00}", lopamount) + "</td>");
                        outStr.Append("<td class='cellBorder' align='right'>" + string.Format("{0:0.00}", totalnetdeductions) + "</td>");
                        // Net salary for the month is gross minus total deductions, including LOP.
                        outStr.Append("<td class='cellBorder' align='right'>" + string.Format("{0:0.00}", (totalnetearnings - totalnetdeductions)) + "</td>");

                        outStr.Append("</tr>");


                        //data for month ends
                    }
                    // The totals row recomputes gross from the per-head earning totals. For
                    // example, two months of 30000 gross, with deductions of 2000 and then 2000
                    // plus 1000 LOP, give a total gross of 60000, Total Ded of 5000 and Net of
                    // 55000.
                    rowearning = 0;
                    outStr.Append("<tr class='reportHeading2WithBackground'><td align='right' colspan='2'>Total</td>");
                    j = 0;
                    for (; j < eacnearnings.Length; j++)
                    {
                        outStr.Append("<td align='right' class='cellBorder'>" + eacnearnings[j].ToString("#.00") + "</td>");

                        rowearning += eacnearnings[j];
                    }
                    outStr.Append("<td align='right' class='cellBorder'>" + rowearning.ToString("#.00") + "</td>");
                    j = 0;
                    for (; j < eacndeductions.Length; j++)
                    {
                        outStr.Append("<td align='right' class='cellBorder'>" + eacndeductions[j].ToString("#.00") + "</td>");
                    }
                    outStr.Append("<td align='right' class='cellBorder'>" + totallopamount.ToString("#.00") + "</td>");
                    outStr.Append("<td align='right' class='cellBorder'>" + dblnetsalary.ToString("#.00") + "</td>");
                    outStr.Append("<td align='right' class='cellBorder'>" + (rowearning - dblnetsalary).ToString("#.00") + "</td>");
                    //the whole row data for an employee ends                    

                    outStr.Append("</tr>");//end tr for emp data

                    outStr.Append("</table>");
                    outStr.Append("</td></tr>");
                    outStr.Append("</table>");
                    // Closes the per-employee page-break div opened at the top of the loop.
                    if (ShowEmplyoeeDetails)
                    {
                        outStr.Append("</div><br/>");
                    }
                }
                // The outer wrapper is closed and the utility buttons are appended once, after all
                // employees have been rendered.
                if (ShowEmplyoeeDetails)
                {
                    outStr.Append("</div>");
                    outStr.Append("<br/>");
                    outStr.Append(AppendUtilityButtons(true, "onCancelClick()"));
                }
            }
        }
        else
        {
            outStr.Append("<span class='style24'>Sorry, database error !</span>");
        }
        return outStr.ToString();
    }


    /// <summary>
    /// Renders attendance, marks, achievements and research papers from tables 0 to 3 of one
    /// DataSet, with each later section appearing only if its table exists. ShowReportHead switches
    /// between a wrapping div with h1 headings and bare h4 headings.
    /// </summary>
    public string ShowFacultyPerformance(int EmployeeId, bool ShowReportHead)
    {
        CAPAdminDAL objBL = new CAPAdminDAL();
        StringBuilder outStr = new StringBuilder();
        DataSet ds = objBL.GetFacultyPerformance(EmployeeId);
        if (ds != null)
        {
            // Table 0 (attendance) is required; a DataSet with no tables produces only the error
            // span.
            int tblcount = ds.Tables.Count;
            if (tblcount > 0)
            {
                DataRow dr;
                int rowcount = ds.Tables[0].Rows.Count;
                if (ShowReportHead)
                {
                    outStr.Append("<div id='tblReport' style='background-color:White'>");
                    outStr.Append("<h1>Attendance</h1>");
                }
                else
                {
                    outStr.Append("<h4>Attendance</h4>");
                }
                outStr.Append("<table width='100%' cellspacing='0' cellpadding='1' style='background-color:White'>");
                // unconductedRow holds TotalClasses and anotherinteger holds ClassesTaken for the
                // current row.
                int i, anotherinteger, unconductedRow;
                if (rowcount > 0)
                {
                    outStr.Append("<tr class='reportHeading2WithoutBackground'>");
                    outStr.Append("<td align='left' class='cellBorder'>Subject Code</td>");
                    outStr.Append("<td class='cellBorder'>Semester/Branch</td>");
                    outStr.Append("<td align='right' class='cellBorder'>Total Classes</td>");
                    outStr.Append("<td align='right' class='cellBorder'>Classes Taken</td>");
                    outStr.Append("<td align='right' class='cellBorder'>Not Taken</td>");
                    outStr.Append("</tr>");
                    for (i = 0; i < rowcount; i++)
                    {
                        dr = ds.Tables[0].Rows[i];
                        // int.Parse throws on an empty or null cell, since DBNull.ToString() gives
                        // an empty string.
                        unconductedRow = int.Parse(dr["TotalClasses"].ToString());
                        anotherinteger = int.Parse(dr["ClassesTaken"].ToString());
                        outStr.Append("<tr><td align='left' class='cellBorder'>" + dr["SubjectCode"].ToString() + "</td>");
                        outStr.Append("<td align='left' class='cellBorder'>" + dr["SemesterAndBranch"].ToString() + "</td>");
                        // Zero counts print as "-". Not Taken is total minus taken, for example 40
                        // - 35 = 5, and also prints "-" whenever the total is zero, regardless of
                        // how many classes were taken.
                        outStr.Append("<td align='right' class='cellBorder'>" + (unconductedRow == 0 ? "-" : unconductedRow.ToString()) + "</td>");
                        outStr.Append("<td align='right' class='cellBorder'>" + (anotherinteger == 0 ? "-" : anotherinteger.ToString()) + "</td>");
                        outStr.Append("<td align='right' class='cellBorder'>" + (unconductedRow == 0 ? "-" : Convert.ToString(unconductedRow - anotherinteger)) + "</td></tr>");
                    }
                }
                else
                {
                    outStr.Append("<tr><td align='left'><span class='profileSubHead'>No attendance </span></td></tr>");
                }
                outStr.Append("</table>");
                int j, k, l;
                // The marks section is emitted only when a second table exists, and shows an
                // empty-state row when that table has no rows.
                if (tblcount > 1)
                {
                    rowcount = ds.Tables[1].Rows.Count;
                    if (ShowReportHead)
                    {
                        outStr.Append("<h1>Marks</h1>");
                    }
                    else
                    {
                        outStr.Append("<h4>Marks</h4>");
                    }
                    outStr.Append("<table width='100%' cellpadding='2' cellspacing='0'  style='background-color:White'>");
                    if (rowcount > 0)
                    {
                        outStr.Append("<tr class='reportHeading2WithoutBackground'>");
                        outStr.Append("<td align='left' class='cellBorder'>Course/Branch, Semester</td>");
                        outStr.Append("<td align='left' class='cellBorder'>Batch</td>");
                        outStr.Append("<td align='left' class='cellBorder'>Subject</td>");
                        outStr.Append("<td align='center' class='cellBorder'>Appeared<br/>Students</td>");
                        outStr.Append("<td align='center' class='cellBorder'>Passed<br/>Students</td>");
                        outStr.Append("<td align='center' class='cellBorder'>Top Marks</td>");
                        outStr.Append("</tr>");
                        for (j = 0; j < rowcount; j++)
                        {
                            dr = ds.Tables[1].Rows[j];
                            outStr.Append("<tr>");
                            // The branch is appended with a slash only when non-empty, so course
                            // C, branch B and semester S print "C/B, S", and with no branch they
                            // print "C, S".
                            outStr.Append("<td align='left' class='cellBorder'>" + dr["coursename"].ToString() + (dr["branch"].ToString() != string.Empty ? ("/" + dr["branch"].ToString()) : string.Empty) + ", " + dr["semestername"].ToString() + "</td>");
                            outStr.Append("<td align='left' class='cellBorder'>" + dr["batch"].ToString() + "</td>");
                            outStr.Append("<td align='left' class='cellBorder'>" + dr["SubjectCode"].ToString() + "</td>");
                            outStr.Append("<td align='center' class='cellBorder'>" + dr["AppearedStudents"].ToString() + "</td>");
                            outStr.Append("<td align='center' class='cellBorder'>" + dr["PassStudents"].ToString() + "</td>");
                            outStr.Append("<td align='center' class='cellBorder'>" + dr["TopMarks"].ToString() + "</td>");
                            outStr.Append("</tr>");
                        }
                    }
                    else
                    {
                        outStr.Append("<tr><td align='left'><span class='profileSubHead'>No marks data </span></td></tr>");
                    }
                    outStr.Append("</table>");
                }
                // The achievements section appears only when a third table is present and numbers
                // its rows from 1.
                if (tblcount > 2)
                {
                    if (ShowReportHead)
                    {
                        outStr.Append("<h1>Achievements</h1>");
                    }
                    else
                    {
                        outStr.Append("<h4>Achievements</h4>");
                    }
                    outStr.Append("<table width='100%' cellpadding='2' cellspacing='0'  style='background-color:White'>");
                    if (ds.Tables[2].Rows.Count > 0)
                    {
                        outStr.Append("<tr class='reportHeading2WithoutBackground'>");
                        outStr.Append("<td align='left' class='cellBorder'>Sl.No</td>");
                        outStr.Append("<td align='left' class='cellBorder'>Date</td>");
                        outStr.Append("<td align='left' class='cellBorder'>Achievement</td>");
                        outStr.Append("</tr>");
                        k = 1;
                        foreach (DataRow dra in ds.Tables[2].Rows)
                        {
                            outStr.Append("<tr>");
                            outStr.Append("<td class='cellBorder'>" + k + "</td>");
                            // The date and description are HTML-encoded so characters such as <
                            // and & display as text, while the other sections insert their values
                            // as they are.
                            outStr.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dra["achievedate"].ToString()) + "</td>");
                            outStr.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dra["achievementdescription"].ToString()) + "</td>");
                            outStr.Append("</tr>");
                            k++;
                        }
                    }
                    else
                    {
                        outStr.Append("<tr><td align='left'><span class='profileSubHead'>No achievements </span></td></tr>");
                    }
                    outStr.Append("</table>");
                }
                // The research papers section appears only when a fourth table is present and
                // encodes only the description column.
                if (tblcount > 3)
                {
                    if (ShowReportHead)
                    {
                        outStr.Append("<h1>Research Papers</h1>");
                    }
                    else
                    {
                        outStr.Append("<h4>Research Papers</h4>");
                    }
                    outStr.Append("<table width='100%' cellpadding='2' cellspacing='0'  style='background-color:White'>");
                    if (ds.Tables[3].Rows.Count > 0)
                    {
                        outStr.Append("<tr class='reportHeading2WithoutBackground'>");
                        outStr.Append("<td align='left' class='cellBorder'>Sl.No</td>");
                        outStr.Append("<td align='left' class='cellBorder'>Type</td>");
                        outStr.Append("<td align='left' class='cellBorder'>Date</td>");
                        outStr.Append("<td align='left' class='cellBorder'>Description</td>");
                        outStr.Append("</tr>");
                        l = 1;
                        foreach (DataRow drb in ds.Tables[3].Rows)
                        {
                            outStr.Append("<tr>");
                            outStr.Append("<td class='cellBorder'>" + l + "</td>");
                            outStr.Append("<td align='left' class='cellBorder'>" + drb["researchtype"].ToString() + "</td>");
                            outStr.Append("<td align='left' class='cellBorder'>" + drb["researchdate"].ToString() + "</td>");
                            outStr.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drb["researchdescription"].ToString()) + "</td>");
                            outStr.Append("</tr>");
                            l++;
                        }
                    }
                    else
                    {
                        outStr.Append("<tr><td align='left'><span class='profileSubHead'>No achievements </span></td></tr>");
                    }
                    outStr.Append("</table>");
                }
                // Closes the wrapper div that is opened only when ShowReportHead is true.
                if (ShowReportHead)
                {
                    outStr.Append("</div>");
                }
            }
            else
            {
                outStr.Append("<span class='style24'>Sorry, error occured while getting data !</span>");
            }
        }
        else
        {
            // A null DataSet yields this prompt about incomplete employee details instead of any
            // report.
            outStr.Append("<span class='style24'>You have partially entered employee details, enter full details</span>");
        }
        return outStr.ToString();
    }    

    #endregion
}
