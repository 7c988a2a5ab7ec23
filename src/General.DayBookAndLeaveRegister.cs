/*
 * Builds HTML report fragments for the General partial class: a day book or profit-and-loss
 * report, and a staff leave register. Each method gets its data from a data-access object
 * (CAPStoresDAL or CAPEmpDAL), walks the rows while appending table markup to a StringBuilder, and
 * returns the finished string. Both methods use helpers defined elsewhere in the class
 * (DateConversion, ReportHead, AppendUtilityButtons, ConvertUTCTimeToIndianTime) and the shared
 * objEmp field. Text taken from data rows or parameters is HTML-encoded before it is inserted, and
 * amounts are mostly formatted with thousands separators and two decimals.
 */
using System;
using System.Data;
using System.Text;
using System.Web.Security;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data.SqlClient;

using Newtonsoft.Json;
using NsCAPDAL;
public partial class General
{
    /// <summary>
    /// Renders either a day book ('D') or a profit-and-loss view ('P'); independently of that,
    /// HeadId above zero gives a transaction list for one head, while zero or less gives one
    /// summary row per entry of ArrHeadId, which reads ArrHeadName at the same index, so that array
    /// must be at least as long. Returns an empty string when no tables come back.
    /// </summary>
    public string GenerateDayBookReport(int HeadId, string HeadName, string FromDate, string ToDate, int[] ArrHeadId, string[] ArrHeadName, bool ShowReportHead, bool ShowCredits, bool ShowDebits, char ReportType)
    {
        StringBuilder buf = new StringBuilder();
        // FromDate is converted before both queries and before it is written into the heading, so
        // the heading shows the converted form.
        FromDate = DateConversion(FromDate);
        NsCAPDAL.CAPStoresDAL objStore = new NsCAPDAL.CAPStoresDAL();
        DataSet ds = new DataSet();
        string reportFor = string.Empty;
        // Any other ReportType leaves ds as an empty DataSet with no tables, so the check below
        // fails and the method returns an empty string.
        if (ReportType == 'D')
        {
            ds = objStore.GetDayBook(HeadId, FromDate);
            reportFor = HttpUtility.HtmlEncode(HeadName.ToUpper()) + "&nbsp;DAY TRANSACTIONS ON " + HttpUtility.HtmlEncode(FromDate);
        }
         else if (ReportType == 'P')
        {
            // An empty ToDate is passed to GetProfitAndLoss as it is, and the heading then ends in
            // a bare dash.
            if (ToDate != string.Empty)
            {
                ToDate = DateConversion(ToDate);
            }
            ds = objStore.GetProfitAndLoss(HeadId, FromDate, ToDate);
            reportFor = HttpUtility.HtmlEncode(HeadName.ToUpper()) +  "&nbsp;PROFIT & LOSS FOR DATE RANGE " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
        }

        if (ds != null && ds.Tables.Count > 1)
        {
            // By use below, the rows of Tables[0] are added as credits, the rows of Tables[1] are
            // subtracted as debits, and Tables[2] supplies OPBalAmount opening balances.
            DataTable dt = ds.Tables[0];
            //Credit
            DataTable dtOthers = ds.Tables[1];
            //Debit
            DataTable dtOB = ds.Tables[2];

            buf.Append("<div id='tblReport' style='background-color:White'>");
            buf.Append("<table width='95%' cellpadding='2' cellspacing='0'>");

            // With ShowReportHead the heading goes through ReportHead and the utility buttons are
            // added at the end; without it, a plain heading row is written with an empty 75px
            // cell.
            if (ShowReportHead)
            {
                buf.Append("<tr><td colspan='2'>" + ReportHead(reportFor) + "</td></tr>");
            }
            else
            {
                buf.Append("<tr class='reportHeading2WithBackground'><td>" + reportFor + "</td>");
                buf.Append("<td align='center' style='width:75px'></td></tr>");
            }

            buf.Append("<tr><td colspan='2'><table width='75%' cellspacing='0' cellpadding='2'>");
            AmountInWords.AmountInWords objAmt = new AmountInWords.AmountInWords();
            double amt, totalCredit, totalDebit, amount = 0.0;
            int i;
            // When both transaction tables are empty, the inner table stays empty, without even an
            // opening balance row.
            if (HeadId > 0)
            {
                if (dt.Rows.Count > 0 || dtOthers.Rows.Count > 0)
                {
                    int colSpan;
                    // Counts the serial and particulars columns plus one per shown amount column;
                    // with both shown colSpan is 4, so the balance labels span 3 cells and the
                    // figure fills the fourth.
                    colSpan = 2;
                    if (ShowCredits)
                    {
                        colSpan++;
                    }
                    if (ShowDebits)
                    {
                        colSpan++;
                    }
                    // dtOB must hold at least one row here, because Rows[0] is read without a
                    // check.
                    amount = Convert.ToDouble(dtOB.Rows[0]["OPBalAmount"]);
                    buf.Append("<tr class='reportHeading2WithBackground'><td align='left' colspan='" + Convert.ToString(colSpan - 1) + "' class='cellBorder'>Opening Balance</td><td align='right' class='cellBorder'>" + String.Format("{0:0,0.00}", amount) + "</td></tr>");
                    buf.Append("<tr class='reportHeading2WithBackground'><td colspan='" + Convert.ToString(colSpan) + "' class='cellBorder' align='right'>" + objAmt.ConvertIntoWords(Convert.ToDecimal(amount)) + "</td></tr>");
                    buf.Append("<tr class='reportHeading2WithBackground'>");
                    buf.Append("<td class='cellBorder'>&nbsp;</td>");
                    buf.Append("<td class='cellBorder' align='left'>Particulars</td>");
                    if (ShowCredits)
                    {
                        buf.Append("<td class='cellBorder' align='right'>Credit</td>");
                    }
                    if (ShowDebits)
                    {
                        buf.Append("<td class='cellBorder' align='right'>Debit</td>");
                    }
                    buf.Append("</tr>");
                    // The serial number i carries on from the credit rows into the debit rows,
                    // giving one continuous numbering.
                    i = 1;
                    totalCredit = 0.0;
                    totalDebit = 0.0;
                    if (ShowCredits)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            amt = Convert.ToDouble(dr["Amount"]);
                            buf.Append("<tr>");
                            buf.Append("<td class='cellBorder'>" + i + "</td>");
                            buf.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["Person"].ToString()) + "</td>");
                            // When debits are also shown, each credit row gets a 0.00 debit cell
                            // so that its columns line up with the header.
                            buf.Append("<td align'right' class='cellBorder' align='right'>" + String.Format("{0:0,0.00}", amt) + "</td>");
                            if (ShowDebits)
                            {
                                buf.Append("<td align'right' class='cellBorder' align='right'>0.00</td>");
                            }
                            buf.Append("</tr>");
                            i++;
                            totalCredit = totalCredit + amt;
                        }
                    }
                    // Closing balance = opening + credits − debits, counting only the shown
                    // columns. For example, opening 1,000.00, credits 500.00 and 250.00 and a
                    // debit of 300.00 give 1,450.00; with ShowCredits off, totalCredit stays 0 and
                    // the closing balance would be 700.00.
                    amount = amount + totalCredit;
                    if (ShowDebits)
                    {
                        foreach (DataRow dr in dtOthers.Rows)
                        {
                            amt = Convert.ToDouble(dr["Amount"]);
                            buf.Append("<tr>");
                            buf.Append("<td class='cellBorder'>" + i + "</td>");
                            buf.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(dr["Person"].ToString()) + "</td>");
                            if (ShowCredits)
                            {
                                buf.Append("<td align'right' class='cellBorder' align='right'>0.00</td>");
                            }
                            buf.Append("<td align'right' class='cellBorder' align='right'>" + String.Format("{0:0,0.00}", amt) + "</td>");
                            buf.Append("<td align'right' class='cellBorder'></td>");
                            buf.Append("</tr>");
                            i++;
                            totalDebit = totalDebit + amt;
                        }
                    }
                    amount = amount - totalDebit;
                    buf.Append("<tr class='reportHeading2WithBackground'><td align='left' colspan='2' class='cellBorder'>Day Total</td>");
                    if (ShowCredits)
                    {
                        buf.Append("<td align='right' class='cellBorder'>" + String.Format("{0:0,0.00}", totalCredit) + "</td>");
                    }
                    if (ShowDebits)
                    {
                        buf.Append("<td align='right' class='cellBorder'>" + String.Format("{0:0,0.00}", totalDebit) + "</td>");
                    }
                    buf.Append("</tr>");

                    buf.Append("<tr class='reportHeading2WithBackground'><td align='left' colspan='" + Convert.ToString(colSpan - 1) + "' class='cellBorder'>Closing Balance</td><td align='right' class='cellBorder'>" + String.Format("{0:0,0.00}", amount) + "</td></tr>");
                    // The amount is written in words only when the balance is zero or more; a
                    // negative balance gets a blank row instead.
                    if (amount >= 0)
                    {
                        buf.Append("<tr class='reportHeading2WithBackground'><td colspan='" + Convert.ToString(colSpan) + "' class='cellBorder' align='right'>" + objAmt.ConvertIntoWords(Convert.ToDecimal(amount)) + "</td></tr>");
                    }
                    else
                    {
                        buf.Append("<tr class='reportHeading2WithBackground'><td colspan='" + Convert.ToString(colSpan) + "' class='cellBorder' align='right'>&nbsp;</td></tr>");
                    }
                }
            }
            else
            {
                // Summary layout: one row per head with opening balance, credit, debit and closing
                // balance, followed by a grand total row.
                buf.Append("<tr class='reportHeading2WithBackground'>");
                buf.Append("<td>Sl.No</td><td align='left'>Particulars</td>");
                buf.Append("<td align='right'>Opening Balance</td>");
                buf.Append("<td align='right'>Credit</td>");
                buf.Append("<td align='right'>Debit</td>");
                buf.Append("<td align='right'>Closing Balance</td>");
                double totalAmount = 0.0;
                double totalCredits = 0.0;
                double totalDebits = 0.0;
                int count = 1;
                for (i = 0; i < ArrHeadId.Length; i++)
                {
                    // Compute returns DBNull when no row matches the HeadId filter; the null
                    // checks further down then leave that head's balance unchanged.
                    Object cre = dt.Compute("Sum(Amount)", "HeadId=" + ArrHeadId[i]);
                    Object deb = dtOthers.Compute("Sum(Amount)", "HeadId=" + ArrHeadId[i]);
                    // A head with no opening-balance row starts from 0.
                    DataRow[] drs = dtOB.Select("HeadId=" + ArrHeadId[i]);
                    amount = 0.0;
                    if (drs.Length > 0)
                    {
                        amount = Convert.ToDouble(drs[0]["OPBalAmount"]);
                    }
                    totalAmount += amount;
                    buf.Append("<tr>");
                    buf.Append("<td class='cellBorder'>" + count + "</td>");
                    buf.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(ArrHeadName[i]) + "</td>");
                    // The name is JavaScript-escaped and then attribute-encoded because it sits in
                    // a single-quoted script argument inside a double-quoted onclick attribute.
                    string headNameArg = HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(ArrHeadName[i]));
                    buf.Append("<td class='cellBorder' align='right'>" + String.Format("{0:0,0.00}", amount) + "</td>");
                    // Each figure is a link that calls onShowClick with the head's id and name;
                    // the last two flags are true,false on the credit link and false,true on the
                    // debit link.
                    buf.Append("<td class='cellBorder' align='right'>&nbsp;<span class='spanLink' onclick=\"onShowClick(true," + ArrHeadId[i] + ",'" + headNameArg + "',true,false)\"><u>" + String.Format("{0:0,0.00}", cre) + "</u></span></td>");
                    buf.Append("<td class='cellBorder' align='right'>&nbsp;<span class='spanLink' onclick=\"onShowClick(true," + ArrHeadId[i] + ",'" + headNameArg + "',false,true)\"><u>" + String.Format("{0:0,0.00}", deb) + "</u></span></td>");
                    if (cre != null && cre != DBNull.Value)
                    {
                        amount += Convert.ToDouble(cre);
                        totalCredits += Convert.ToDouble(cre);
                    }
                    if (deb != null && deb != DBNull.Value)
                    {
                        amount -= Convert.ToDouble(deb);
                        totalDebits += Convert.ToDouble(deb);
                    }
                    // Per-head closing = opening + credits − debits; for example, 200.00 + 50.00 −
                    // 80.00 = 170.00.
                    buf.Append("<td class='cellBorder' align='right'>" + String.Format("{0:0,0.00}", amount) + "</td>");
                    buf.Append("</tr>");
                    count++;
                }
                buf.Append("<tr class='reportHeading2WithBackground'>");
                buf.Append("<td colspan='2' align='right'>Grand Total</td>");
                // The grand totals use formats without thousands separators, and "#.00" prints a
                // zero total as ".00".
                buf.Append("<td class='cellBorder' align='right'>" + String.Format("{0:0.00}", totalAmount) + "</td>");
                buf.Append("<td align='right' class='cellBorder'>" + totalCredits.ToString("#.00") + "</td>");
                buf.Append("<td align='right' class='cellBorder'>" + totalDebits.ToString("#.00") + "</td>");
                // The grand closing balance equals the sum of the per-head closing balances,
                // because each is opening + credits − debits.
                buf.Append("<td align='right' class='cellBorder'>" + String.Format("{0:0.00}", totalAmount + (totalCredits - totalDebits)) + "</td>");
                buf.Append("</tr>");
            }
            buf.Append("</table></td></tr>");
            buf.Append("</table>");
            buf.Append("</div>");

            if (ShowReportHead)
            {
                // The script passed to the buttons clears _divreport and _divdetails and then
                // calls ResizeIFrame.
                buf.Append("<br/>" + AppendUtilityButtons(true, "_divreport.innerHTML='';_divdetails.innerHTML='';ResizeIFrame();"));
            }
        }

        return buf.ToString();
    }

    /// <summary>
    /// Lists one employee's leave entries between two dates, optionally limited to LeaveId, passing
    /// 0 as the second query argument.
    /// </summary>
    public string ShowStaffLeaveRegister(int EmployeeId, string FromDate, string ToDate, string EmployeeName, string DepartmentName, int LeaveId)
    {
        StringBuilder buf = new StringBuilder();

        objEmp = new NsCAPDAL.CAPEmpDAL();

        // An empty FromDate switches to year-to-date in Indian time, from 01-Jan of the current
        // year up to today in dd-MMM-yyyy; any supplied ToDate is replaced in that case.
        if (FromDate == string.Empty)
        {
            FromDate = "01-Jan-" + ConvertUTCTimeToIndianTime().ToString("yyyy");
            ToDate = ConvertUTCTimeToIndianTime().ToString("dd-MMM-yyyy");
        }

        DataTable dt = objEmp.GetStaffLeaveRegister(EmployeeId, 0, FromDate, ToDate, LeaveId);
        // A null table shows an error message; an empty table still shows the headings with no
        // rows.
        if (dt != null)
        {
            buf.Append("<div id='tblReport' style='background-color:White'>");
            buf.Append("<table width='95%' cellspacing='0' cellpadding='2'>");
            string repHead;
            repHead = "STAFF LEAVE REGISTER ( " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate) + " )";
            buf.Append("<tr><td colspan='3'>" + ReportHead(repHead) + "</td></tr>");
            if (EmployeeName != string.Empty)
            {
                // The name must be at least 15 characters long. Characters from index 15 onward
                // come first, then a comma, then the trimmed first 14 characters, and the
                // character at index 14 is dropped. For example, a 14-character padded code, a
                // separator and then a name gives "name, code".
                EmployeeName = EmployeeName.Substring(15) + ", " + EmployeeName.Substring(0, 14).Trim();
                buf.Append("<tr><td  class='reportHeading2' align='right' style='width:50%'>Employee</td><td style='width:1%'>: </td><td align='left' class='reportData2'>" + HttpUtility.HtmlEncode(EmployeeName) + " (" + HttpUtility.HtmlEncode(DepartmentName) + ")</td></tr>");
            }
            buf.Append("<tr><td colspan='3'>");
            buf.Append("<table cellspacing='0' cellpadding='2' width='100%'>");
            buf.Append("<tr class='reportHeading2WithBackground'>");
            buf.Append("<td class='cellBorder'>Sl.No</td><td class='cellBorder' align='left'>Leave Type</td><td class='cellBorder'>From</td>");
            buf.Append("<td class='cellBorder'>To</td><td class='cellBorder'>No.Of<br/>Days</td></tr>");
            {
                // The bare block limits the scope of the serial counter i to this loop.
                int i = 1;
                foreach (DataRow dr in dt.Rows)
                {
                    buf.Append("<tr><td class='cellBorder'>" + i + "</td>");
                    buf.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["LeaveType"].ToString()) + "</td>");
                    buf.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["FromDate"].ToString()) + "</td>");
                    buf.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ToDate"].ToString()) + "</td>");
                    buf.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dr["NoOfDays"].ToString()) + "</td></tr>");
                    i++;
                }
            }
            buf.Append("</table></td></tr>");
            buf.Append("</table></div>");
            // Here the utility buttons are always added, with an empty script argument.
            buf.Append(AppendUtilityButtons(true, string.Empty));
        }
        else
        {
            buf.Append("<span class='style24'>Sorry, database error !</span>");
        }

        return buf.ToString();
    }

}
