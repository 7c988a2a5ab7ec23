using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Security.Cryptography;
using iTextSharp.text;
using iTextSharp.text.pdf;

public partial class General
{
    /// <summary>
    /// Builds printable HTML payslips for one month: for each department row returned, it renders
    /// one payslip per employee row whose Department matches that department's code. The earnings,
    /// the deductions and a leave/bank column are laid out side by side. Errors are not thrown to
    /// the caller; the exception message is appended to whatever HTML was already built, and that
    /// HTML is returned.
    /// </summary>
    public string GenerateStaffPayslip(int Year, int Month, string DeptId, string DeptName, string EmpId, bool AllowPrint, string EmployeeType)
    {
        var sbPayslip = new StringBuilder();

        try
        {
            // The outer wrapper opened here is closed after the loop, so both the payslip blocks
            // and the 'not yet generated' message sit inside it.
            sbPayslip.Append("<div id='tblReport' style='background-color:White;width:785px; overflow-x:auto; overflow-y:hidden;'>");

            String strTitle = "PAYSLIP FOR THE MONTH OF "+" " + GetMonthName(Month, true) + ", " + Year;

            NsCAPDAL.CAPEmpDAL objEmpDAL = new NsCAPDAL.CAPEmpDAL();
            // Used below as the divisor for loss-of-pay, so the daily rate depends on the calendar
            // month: February 2024 gives 29 and March gives 31.
            int daysInMonth = DateTime.DaysInMonth(Year, Month);
            // The period is sent as Month/Year without zero padding, for example "3/2024".
            // char.Parse throws unless EmployeeType is exactly one character, and that exception
            // lands in the catch below as an error span.
            DataSet ds = objEmpDAL.getPaySlipDetails(Month + "/" + Year, DeptId, EmpId, char.Parse(EmployeeType));
            // Only the first table's row count is checked, yet Tables[1] to Tables[3] are read
            // next, so any non-empty result must carry all four tables.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataSet dsall = ds;
                // dt holds the employee/payslip rows, Glbdt the pay line items, dtPaySlip the
                // departments to iterate, and dtLeaves the leave rows, going by how each is
                // filtered below.
                DataTable dt = dsall.Tables[0];
                DataTable Glbdt = ds.Tables[1];
                DataTable dtPaySlip = ds.Tables[2];
                DataTable dtLeaves = ds.Tables[3];
                // A shared value column lets leave rows and the bank/account rows added later
                // render through the same "lsname"/"leavedetails" pair; it starts as a copy of the
                // "al" value.
                dtLeaves.Columns.Add("leavedetails", System.Type.GetType("System.String"));
                foreach (DataRow r in dtLeaves.Rows)
                {
                    r["leavedetails"] = r["al"];
                }
                dtLeaves.AcceptChanges();

                // Counts the payslips rendered so far; it starts at 1 and drives the page-break
                // choice below.
                int cnt = 1;
                foreach (DataRow drd in dtPaySlip.Rows)
                {
                    DataRow[] drp = dt.Select("Department='" + drd["DepartmentCode"].ToString() + "'");
                    foreach (DataRow dr in drp)
                    {
                        // Line items are selected per payslip and ordered by SeqNo. Column 1 is
                        // read as the item name and column 2 as the amount throughout this method.
                        DataRow[] drEarnings = Glbdt.Select("PayslipId='" + dr["PaySlipId"].ToString() + "' AND Type='E'", "SeqNo ASC");
                        DataRow[] drDeduction = Glbdt.Select("PayslipId='" + dr["PaySlipId"].ToString() + "' AND Type='D'", "SeqNo ASC");
                        DataRow[] drLeaves = dtLeaves.Select("EmployeeId='" + dr["EmployeeId"].ToString() + "'");

                        // Gross earnings, the plain sum of the earning amounts; it is also the
                        // base for the loss-of-pay figure.
                        double payslip = 0;

                        double totalDeductions = 0;
                        double netSalary = 0;

                        for (int i = 0; i < drEarnings.Length; i++)
                        {
                            payslip += Convert.ToDouble(drEarnings[i][2].ToString());

                        }

                        double lopDay = double.Parse(dr["LopDays"].ToString());

                        double noOfDaysPaid = Convert.ToDouble(dr["NoOfDaysPaid"]);

                        double lop = 0;
                        if (noOfDaysPaid > 0)
                        {
                            // The loss-of-pay is the daily rate times the LOP days, rounded half
                            // away from zero. Example: gross 30000, 30 days and 2 LOP days give
                            // 1000 × 2 = 2000. A raw value of 1000.5 rounds to 1001.
                            lop = Math.Round((payslip / daysInMonth) * lopDay, MidpointRounding.AwayFromZero);

                        }
                        else
                        {
                            // With no paid days the whole gross becomes the deduction, which later
                            // drives net pay to zero.
                            lop = payslip;
                        }


                        // Clone copies only the schema, so the per-payslip deduction table starts
                        // empty and the shared Glbdt is never modified.
                        DataTable dtDeductions = Glbdt.Clone();

                        for (int i = 0; i < drDeduction.Length; i++)
                        {
                            dtDeductions.ImportRow(drDeduction[i]);
                        }

                        // LOP is appended after the SeqNo-ordered deductions, so it is always the
                        // last deduction row. It fills columns 1 and 2 by index to match the
                        // name/amount layout.
                        DataRow newrowLOP = dtDeductions.NewRow();
                        newrowLOP[1] = "LOP";
                        newrowLOP[2] = lop;
                        dtDeductions.Rows.Add(newrowLOP);


                        // Per-employee leave rows come first. The four account rows added next
                        // (Bank, A/C No, PAN, PF NO) always follow them in the third column.
                        DataTable dtLeave = dtLeaves.Clone();
                        for (int i = 0; i < drLeaves.Length; i++)
                        {
                            dtLeave.ImportRow(drLeaves[i]);
                        }

                        DataRow newrowBank = dtLeave.NewRow();
                        newrowBank["lsname"] = "Bank";
                        newrowBank["leavedetails"] = dr["BankName"].ToString();
                        dtLeave.Rows.Add(newrowBank);

                        newrowBank = dtLeave.NewRow();
                        newrowBank["lsname"] = "A/C No";
                        newrowBank["leavedetails"] = dr["AccountNo"].ToString();
                        dtLeave.Rows.Add(newrowBank);

                        newrowBank = dtLeave.NewRow();
                        newrowBank["lsname"] = "PAN";
                        newrowBank["leavedetails"] = dr["PAN"].ToString();
                        dtLeave.Rows.Add(newrowBank);

                        newrowBank = dtLeave.NewRow();
                        newrowBank["lsname"] = "PF NO";
                        newrowBank["leavedetails"] = dr["PFNO"].ToString();
                        dtLeave.Rows.Add(newrowBank);

                        // The 2nd, 4th, 6th and later payslips get a page break after them, so
                        // printing places two payslips per page.
                        if (cnt % 2 == 0 && cnt > 1)
                        {
                            sbPayslip.Append(" <div style='page-break-after:always'>");
                        }
                        else
                        {
                            sbPayslip.Append(" <div>");
                        }

                        sbPayslip.Append("<table width='100%' cellspacing='0'><tr><td>" + General.ReportHead("<u>" + strTitle + "</u>") + "</td></tr></table>");

                        sbPayslip.Append("<table width='100%' cellspacing='1' cellpadding='2' border='0' >");
                        sbPayslip.Append("<tr style='background-color:White' >");
                        sbPayslip.Append("<td class='reportHeading2' width='5%'>Id</td>");
                        sbPayslip.Append("<td class='reportHeading2' width='2%'>:</td>");
                        sbPayslip.Append("<td class='reportData1' width='14%' align='left'>" + dr["EmpCode"].ToString() + "</td>");

                        sbPayslip.Append("<td class='reportHeading2' width='6%'>Name</td>");
                        sbPayslip.Append("<td class='reportHeading2'  width='2%'>:</td>");
                        sbPayslip.Append("<td class='reportData1' colspan='4' align='left'>" + dr["EmpName"].ToString() + "</td>");

                        sbPayslip.Append("<td class='reportHeading2'  width='9%'>Category</td>");
                        sbPayslip.Append("<td class='reportHeading2' width='2%'>:</td>");
                        sbPayslip.Append("<td class='reportData1'  width='5%' align='left'>" + dr["EmpType"].ToString() + "</td>");

                        sbPayslip.Append("</tr>");
                        sbPayslip.Append("<tr style='background-color:White' >");
                        sbPayslip.Append("<td  class='reportHeading2'>Dept.</td>");
                        sbPayslip.Append("<td class='reportHeading2'>:</td>");
                        sbPayslip.Append("<td class='reportData1' align='left'>" + drd["DepartmentCode"].ToString() + "</td>");

                        sbPayslip.Append("<td class='reportHeading2'>DOJ</td>");
                        sbPayslip.Append("<td class='reportHeading2'>:</td>");
                        sbPayslip.Append("<td class='reportData1'  width='12%' align='left'>" + dr["Doj"].ToString() + "</td>");


                        sbPayslip.Append("<td class='reportHeading2' width='9%'>Designation</td>");
                        sbPayslip.Append("<td class='reportHeading2' width='2%'>:</td>");
                        sbPayslip.Append("<td class='reportData1'  width='32%' align='left'>" + dr["Designation"].ToString() + "</td>");

                        sbPayslip.Append("<td class='reportHeading2'>LOP Days</td>");
                        sbPayslip.Append("<td class='reportHeading2'>:</td>");
                        sbPayslip.Append("<td class='reportData1' align='left'>" + dr["LopDays"].ToString() + "</td>");

                        sbPayslip.Append("</tr>");
                        sbPayslip.Append("</table><br/>");

                        // The body row count is the longest of the three columns. Example: 5
                        // earnings, 3 deductions plus LOP (4), and 2 leave rows plus 4 account
                        // rows (6) give 6 rows. Shorter columns are padded with blank cells.
                        int i1 = drEarnings.Length;
                        if (dtDeductions.Rows.Count > i1)
                        {
                            i1 = dtDeductions.Rows.Count;
                        }

                        if (dtLeave.Rows.Count > i1)
                        {
                            i1 = dtLeave.Rows.Count;
                        }


                        sbPayslip.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                        sbPayslip.Append("<tr align='left'>");
                        sbPayslip.Append("<td colspan='2' class='cellBorder' style='width:35%' align='center'><b>EARNINGS</b></td>");
                        sbPayslip.Append("<td colspan='2' class='cellBorder' style='width:35%' align='center'><b>DEDUCTIONS</b></td>");
                        sbPayslip.Append("<td colspan='2' class='cellBorder' style='width:30%' align='center'><b>Leave Balance & A/C Det.</b></td>");
                        sbPayslip.Append("</tr>");

                        for (int j = 0; j < i1; j++)
                        {
                            sbPayslip.Append("<tr align='left'>");

                            if (j < drEarnings.Length)
                            {
                                sbPayslip.Append("<td align='left' class='leftBorderPayslip'>");
                                sbPayslip.Append(drEarnings[j][1].ToString());
                                sbPayslip.Append("</td>");

                                sbPayslip.Append("<td align='right' class='rightBorderPayslip'>");
                                sbPayslip.Append(drEarnings[j][2].ToString());
                                sbPayslip.Append("</td>");
                            }
                            else
                            {
                                sbPayslip.Append("<td class='leftBorderPayslip'>&nbsp;</td><td class='rightBorderPayslip'>&nbsp;</td>");
                            }

                            if (j < dtDeductions.Rows.Count)
                            {
                                sbPayslip.Append("<td align='left' class='payslipData'>");
                                sbPayslip.Append(dtDeductions.Rows[j][1].ToString());
                                sbPayslip.Append("</td>");

                                double np1 = 0;

                                // When no days are paid, regular deductions print as 0 and are
                                // left out of the total; only the LOP row keeps its amount. The
                                // total deductions then equal the gross.
                                if (noOfDaysPaid > 0 || dtDeductions.Rows[j][1].ToString() == "LOP")
                                {
                                   np1 = Convert.ToDouble(dtDeductions.Rows[j][2].ToString());
                                }

                                sbPayslip.Append("<td align='right' class='rightBorderPayslip'>");
                                // Left-pads the amount to 8 characters with non-breaking spaces.
                                // For example, 1500 becomes four &nbsp; entities followed by 1500,
                                // which keeps the figures visibly padded in the HTML.
                                sbPayslip.Append(np1.ToString().PadLeft(8, '~').Replace("~", "&nbsp;"));
                                sbPayslip.Append("</td>");
                                // The total collects exactly the values shown, so the displayed
                                // column and the total agree.
                                totalDeductions += np1;
                            }
                            else
                            {
                                sbPayslip.Append("<td>&nbsp;</td><td class='rightBorderPayslip'>&nbsp;</td>");
                            }

                            if (j < dtLeave.Rows.Count)
                            {
                                sbPayslip.Append("<td align='left' class='payslipData'>");
                                sbPayslip.Append(dtLeave.Rows[j]["lsname"].ToString());
                                sbPayslip.Append("</td>");

                                sbPayslip.Append("<td align='right' class='rightBorderPayslip'>");
                                sbPayslip.Append(dtLeave.Rows[j]["leavedetails"].ToString());
                                sbPayslip.Append("</td>");
                            }
                            else
                            {

                                sbPayslip.Append("<td >&nbsp;</td><td class='rightBorderPayslip'>&nbsp;</td>");
                            }

                            sbPayslip.Append("</tr>");
                        }

                        // Net stays 0 whenever deductions reach or exceed the gross, so a negative
                        // net is never printed.
                        if (payslip > totalDeductions)
                            netSalary = payslip - totalDeductions;

                        sbPayslip.Append("<tr align='left'>");
                        sbPayslip.Append("<td align='right' class='leftbottomBorderPayslip'><b>Gross Payble</b></td>");
                        // The amounts use default double formatting with no fixed decimals, so
                        // 2000 prints as "2000" and 1500.5 as "1500.5".
                        sbPayslip.Append("<td class='rightbottomBorderPayslip' align='right'><b>" + payslip.ToString() + "</b></td>");

                        sbPayslip.Append("<td align='right' class='bottomBorderPayslip'><b>Tot Deductions</b></td>");
                        sbPayslip.Append("<td class='rightbottomBorderPayslip' align='right'><b>" + totalDeductions.ToString() + "</b></td>");

                        sbPayslip.Append("<td align='right' class='bottomBorderPayslip'><b>Net</b></td>");
                        sbPayslip.Append("<td class='rightbottomBorderPayslip' align='right'><b>" + netSalary + "</b></td>");


                        sbPayslip.Append("</tr>");
                        sbPayslip.Append("</table><br/><br/>");
                        sbPayslip.Append("<div class='reportData2' style='text-align:left'><b>Authorised Signatory"+" " +":_ _ _ _ _ _ _ _ _ _ _ _ </b></div>");
                         sbPayslip.Append("</div>");
                         // Incremented only after a full payslip is written, so the page-break
                         // parity follows the payslips actually rendered.
                         cnt++;

                    }

                }
              
            }
            else
            {
                sbPayslip.Append("Salary statement not yet generated. Please generate salary statement to view payslip");
            }

            sbPayslip.Append("</div>");
            // The utility-button markup is appended after the wrapper closes. This happens for
            // both the data and the no-data branches.
            sbPayslip.Append(AppendUtilityButtons(AllowPrint, "", true));
            sbPayslip.Append("<br />&nbsp;");
        }
        catch (Exception ex)
        {

            // Any partial payslip HTML built before the failure is kept, and the message follows
            // it.
            sbPayslip.Append("<span class='style24'>" + ex.Message + "</span>");
        }

        return sbPayslip.ToString();
    }

    /// <summary>
    /// Renders an exam-fee receipt as an HTML table. When PaidFrom is 'C', a college copy and a
    /// student copy sit side by side at 105mm each; for any other value, one student copy spans
    /// 210mm. The header comes from the first row. The fee lines come from one entry per distinct
    /// semester/exam type, and the grand total is printed in figures and in words.
    /// </summary>
    public static string GenerateExamFeeReceipt(int ReceiptNo, char PaidFrom)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        NsCAPDAL.CAPAdminDAL objAdminDAL = new NsCAPDAL.CAPAdminDAL();

        DataTable dt = objAdminDAL.GetExamFeeReceiptDetails(ReceiptNo);
        // A null table and an empty table produce different plain-text messages rather than
        // receipt markup.
        if (dt != null)
        {
            if (dt.Rows.Count > 0)
            {
                DataView dv = dt.DefaultView;

                // Passing true gives distinct combinations of the three columns, so a semester
                // with several subject rows yields one fee line.
                DataTable dtSem = dv.ToTable(true, "semesterid", "examsemester", "examtype");
                // Date, roll number, course, branch and name are taken from the first row only, so
                // they must be the same on every row of the receipt.
                DataRow dr = dt.Rows[0];

                sb.Append("<table width='100%' cellpadding='2' cellspacing='0'>");

                string[] copy = (PaidFrom == 'C') ? new string[] { "COLLEGE COPY", "STUDENT COPY" } : new string[] { "STUDENT COPY" };

                sb.Append("<tr>");

                for (int j = 0; j < copy.Length; j++)
                {
                    sb.Append("<td valign='top'>");
                    sb.Append("<div style='width:" + ((PaidFrom == 'C') ? "105mm" : "210mm") + "'>");
                    sb.Append("<table width='100%' cellspacing='0' cellpadding='2' class='reportTable'>");
                    sb.Append("<tr><td valign='top' rowspan='3'><img src='" + GetImagePath("collegeimages", "logo_small.gif") + "' border='0' /></td>");
                    sb.Append("<td class='reportHeading2' align='center'>" + CollegeName + "</td>");
                    sb.Append("</tr>");

                    sb.Append("<tr><td class='reportHeading2' align='center'>" + CollegeAddress + "</td></tr>");
                    sb.Append("<tr><td class='reportHeading2' align='center'>" + copy[j] + "</td></tr>");
                    sb.Append("<tr><td class='reportHeading2' align='center' colspan='2'>" + "ORIGINAL" + "</td></tr>");
                    sb.Append("<tr><td colspan='2'><hr class='hrdotted'/>&nbsp;</td></tr>");
                    sb.Append("<tr><td colspan='2' valign='top'>");

                    sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                    sb.Append("<tr>"); sb.Append("<td align='left' class='reportHeading2'>No</td><td style='width:1%'>:</td><td class='reportData2' align='left'>" + ReceiptNo + "</td>");
                    sb.Append("</tr>");
                    sb.Append("<tr align='left'>"); sb.Append("<td class='reportHeading2'>Date</td><td>:</td><td class='reportData2'>" + dr["dor"].ToString() + "</td>"); sb.Append("</tr>");
                    sb.Append("<tr align='left'>"); sb.Append("<td class='reportHeading2'>Roll.No</td><td>:</td><td class='reportData2' align='left'>" + dr["rollno"].ToString() + ", " + dr["coursename"].ToString() + ", " + dr["branch"].ToString() + "</td></tr>");
                    sb.Append("<tr><td class='reportHeading2' align='left'>Name</td><td>:</td><td class='reportData2' align='left'>" + dr["studentname"].ToString() + "</td></tr>");
                    sb.Append("</table></td></tr>");
                    sb.Append("<tr><td colspan='2'><hr class='hrdotted'/></td></tr>");
                    sb.Append("<tr><td colspan='2' valign='top'>");

                    sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                    sb.Append("<tr class='reportHeading2'>");
                    sb.Append("<td style='width:3%'>Sl.No</td>");
                    sb.Append("<td  align='left'>Particulars</td>");
                    sb.Append("<td align='right' style='width:10%'>Amount</td>");

                    sb.Append("</tr>");
                    sb.Append("<tr><td colspan='3'><hr class='hrdotted'/></td></tr>");

                    // An empty filter keeps all rows. Sorting by examtype then semesterid puts fee
                    // lines of the same type together.
                    DataRow[] drSems = dtSem.Select("", "examtype,semesterid");
                    int slno = 1;
                    double totalAmount = 0;
                    double totalCondonation = 0;
                    double totalfine = 0;
                    foreach (DataRow dr1 in drSems)
                    {
                        double amount = 0;
                        double condonation = 0;
                        double fine = 0;
                        // The semesterid is inserted unquoted, which makes it a numeric
                        // comparison. Only the first matching row's amount, condonation and fine
                        // are used, so each semester contributes its fee once, however many
                        // subject rows it has.
                        DataRow[] drAmt = dt.Select("semesterid=" + dr1["semesterid"].ToString());
                        amount = Convert.ToDouble(drAmt[0]["amount"]);
                        condonation = Convert.ToDouble(drAmt[0]["condonation"]);
                        fine = Convert.ToDouble(drAmt[0]["fine"]);

                        // Exam type "R" prints the semester as Regular. Any other type lists the
                        // short forms of all subject rows for that semester instead.
                        if (dr1["examtype"].ToString() == "R")
                        {
                            sb.Append("<tr class='reportData2' >");
                            sb.Append("<td>" + slno + "</td>");
                            sb.Append("<td align='left'>" + dr1["examsemester"].ToString() + "- Regular" + "</td>");
                            sb.Append("<td align='right'>" + amount + "</td>");
                            sb.Append("</tr>");
                        }
                        else
                        {
                            System.Text.StringBuilder sbsubjs = new System.Text.StringBuilder();

                            foreach (DataRow drsubj in drAmt)
                            {
                                sbsubjs.Append(drsubj["shortform"].ToString() + ", ");
                            }

                            sb.Append("<tr class='reportData2' >");
                            sb.Append("<td>" + slno + "</td>");
                            // The joined list ends in ", ". Trim removes the trailing space and
                            // TrimEnd removes the comma, so "M1, PHY, " becomes "M1, PHY".
                            sb.Append("<td align='left'>" + dr1["examsemester"].ToString() + "- " + sbsubjs.ToString().Trim().TrimEnd(',') + "</td>");
                            sb.Append("<td align='right'>" + amount + "</td>");
                            sb.Append("</tr>");
                        }

                        totalAmount += amount;
                        totalCondonation += condonation;
                        totalfine += fine;
                        slno++;
                    }

                    sb.Append("</table></td></tr>");
                    sb.Append("<tr><td colspan='2'><hr class='hrdotted'/></td></tr>");
                    // The "Amount" line shows the fee sum before the extra charges, with two
                    // decimals; 1250 prints as "1250.00".
                    sb.Append("<tr class='reportData2' ><td align='left'>Amount</td><td align='right'>" + String.Format("{0:0.00}", totalAmount) + "</td></tr>");

                    // Condonation and late fee each get their own line, and are added into the
                    // grand total only when greater than zero.
                    if (totalCondonation > 0)
                    {
                        sb.Append("<tr class='reportData2' ><td align='left'>Addl Charges</td><td align='right'>" + String.Format("{0:0.00}", totalCondonation) + "</td></tr>");
                        totalAmount = totalAmount + totalCondonation;
                    }
                    if (totalfine > 0)
                    {
                        totalAmount = totalAmount + totalfine;
                        sb.Append("<tr class='reportData2'><td align='left'>Late Fee</td><td align='right'>" + String.Format("{0:0.00}", totalfine) + "</td></tr>");
                    }

                    sb.Append("<tr class='reportHeading2' ><td align='left'>Grand Total</td><td align='right'>" + String.Format("{0:0.00}", totalAmount) + "</td></tr>");

                    AmountInWords.AmountInWords objAmtWords = new AmountInWords.AmountInWords();
                    // The grand total is converted to decimal for the words line, so the words
                    // describe the same figure shown in "Grand Total".
                    sb.Append("<tr class='reportHeading2'><td colspan='2' align='right'>" + objAmtWords.ConvertIntoWords(Convert.ToDecimal(totalAmount)) + "</td></tr>");

                    sb.Append("</table>");
                    sb.Append("</div>");
                    sb.Append("</td>");
                    // With 'C', j is 0 or 1, so the 8mm spacer cell follows each of the two
                    // copies. With one copy, no spacer is added.
                    if (j != 2 && PaidFrom == 'C')
                    {
                        sb.Append("<td style='width:8mm'>&nbsp;</td>");
                    }
                }

                sb.Append("</tr>");

                sb.Append("</table>");

            }
            else
            {
                sb.Append("Invalid receipt.no");
            }
        }
        else
        {
            sb.Append("Error while getting receipt details");
        }


        return sb.ToString();
    }

    /// <summary>
    /// Deletes the files in a virtual folder whose names start with FileSearch. For example, "rpt_"
    /// matches "rpt_12.pdf". It returns an empty string on success, or when the folder does not
    /// exist, and an error message otherwise. Files deleted before a failure stay deleted.
    /// </summary>
    public static string DeleteFilesInFolder(string DirectoryName, string FileSearch)
    {
        string Error = string.Empty;
        try
        {
            // Every "ajax\" segment is removed from the mapped physical path before it is used.
            string newPath = HttpContext.Current.Server.MapPath(DirectoryName).Replace(@"ajax\", "");
            if (Directory.Exists(newPath))
            {
                foreach (string file in Directory.GetFiles(newPath, FileSearch + "*.*"))
                {
                    System.IO.File.Delete(file);
                }
            }
        }
        catch (Exception ex)
        {
            Error = "Error while file deleting " + ex.Message;
        }
        return Error;
    }

    /// <summary>
    /// Returns an HTML select of staff in a department. Present staff (type P) are listed first,
    /// then resigned or retired staff (type R). A DepartmentId of zero or less, or a null result,
    /// yields a select with no options.
    /// </summary>
    public static string LoadStaffDropDown(int DepartmentId)
    {
        System.Text.StringBuilder sbstaff = new System.Text.StringBuilder();
        sbstaff.Append("<select id='ddlstaff'>");

        if (DepartmentId > 0)
        {
            var objempdal = new NsCAPDAL.CAPEmpDAL();
            var dtEmployees = objempdal.GetEmployeesListJNTU(DepartmentId, 'A', 0, '-');
            if (dtEmployees != null)
            {
                sbstaff.Append("<option value='0'>-Select-</option>");
                // P ->Present staff 
                var drps = dtEmployees.Select("emptype='P'");
                // The optgroup is closed immediately, so it renders only as a label. The options
                // that follow are siblings of it, not children.
                sbstaff.Append("<optgroup label='Present Staff'></optgroup>");
                foreach (DataRow dr in drps)
                {
                    sbstaff.Append("<option value='" + dr["employeeid"].ToString() + "'>" + dr["employeename"].ToString() + "</option>");

                }
                //Resigned
                sbstaff.Append("<optgroup label='Resigned/Retired Staff'></optgroup>");
                drps = dtEmployees.Select("emptype='R'");
                foreach (DataRow dr in drps)
                {
                    sbstaff.Append("<option value='" + dr["employeeid"].ToString() + "'>" + dr["employeename"].ToString() + "</option>");

                }
            }
        }

        sbstaff.Append("</select>");
        return sbstaff.ToString();


    }

    /// <summary>
    /// For logins above level 1, presets the department dropdown to the session's DepartmentId. A
    /// missing LevelId, or level 1 or lower, leaves the current selection untouched. When LevelId
    /// is above 1, Session["DepartmentId"] must be present, since ToString is called on it.
    /// </summary>
    public static void SetStaffDepartment(DropDownList DepartmentControl)
    {

        if (HttpContext.Current.Session["LevelId"] != null)
        {
            var LoginLevel = Convert.ToInt16(HttpContext.Current.Session["LevelId"]);
            if (LoginLevel > 1)
            {
                // If no item has that value, FindByValue returns null and IndexOf gives -1, which
                // clears the selection instead of throwing.
                DepartmentControl.SelectedIndex = DepartmentControl.Items.IndexOf(DepartmentControl.Items.FindByValue(HttpContext.Current.Session["DepartmentId"].ToString()));
            }
        }
    }

    public static class Cultures
    {
        /// <summary>
        /// A shared Indian English culture, resolved once in the static constructor. GetCultureInfo
        /// returns a cached read-only instance.
        /// </summary>
        public static readonly System.Globalization.CultureInfo India;

        static Cultures()
        {
            India = System.Globalization.CultureInfo.GetCultureInfo("en-IN");
        }
    }

    /// <summary>
    /// Decrypts a Base64 string produced on the client side. The same literal supplies both the key
    /// and the IV, and its UTF-8 byte length has to be a size Rijndael accepts (16, 24 or 32
    /// bytes). Input that is not valid Base64 throws a FormatException from here. A failure during
    /// decryption comes back as the "keyError" string instead.
    /// </summary>
    public static string DecryptJSStringAES(string cipherText)
    {

        var key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_");
        var iv = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_");

        var encrypted = Convert.FromBase64String(cipherText);
        var decriptedFromJavascript = DecryptStringFromBytes(encrypted, key, iv);
        return decriptedFromJavascript;
    }


    /// <summary>
    /// Null or empty inputs throw before any cipher work. All other decryption failures, such as a
    /// wrong key or bad padding, are turned into the string "keyError", so callers must test for
    /// that value rather than catch an exception.
    /// </summary>
    private static string DecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
    {
        if (cipherText == null || cipherText.Length <= 0)
        { throw new ArgumentNullException("cipherText"); }
        if (key == null || key.Length <= 0)
        { throw new ArgumentNullException("key"); }
        if (iv == null || iv.Length <= 0)
        { throw new ArgumentNullException("key"); }

        string plaintext = null;

        using (var rijAlg = new RijndaelManaged())
        {
            //Settings
            rijAlg.Mode = CipherMode.CBC;
            // CBC with PKCS7 must match the settings used to encrypt, or the padding check fails
            // and the result becomes "keyError". FeedbackSize only matters for feedback modes such
            // as CFB, not CBC.
            rijAlg.Padding = PaddingMode.PKCS7;
            rijAlg.FeedbackSize = 128;

            rijAlg.Key = key;
            rijAlg.IV = iv;

            // Create a decrytor to perform the stream transform.
            var decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

            try
            {
                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // StreamReader decodes the plaintext bytes as UTF-8 by default, which
                        // matches the UTF-8 encoding used on the encrypt side.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            catch
            {
                plaintext = "keyError";
            }
        }

        return plaintext;
    }

    /// <summary>
    /// The encrypting counterpart to DecryptStringFromBytes, using the same mode, padding, key and
    /// IV rules. It returns the raw cipher bytes, not Base64.
    /// </summary>
    private static byte[] EncryptStringToBytes(string plainText, byte[] key, byte[] iv)
    {
        if (plainText == null || plainText.Length <= 0)
        { throw new ArgumentNullException("plainText"); }

        if (key == null || key.Length <= 0)
        { throw new ArgumentNullException("key"); }

        if (iv == null || iv.Length <= 0)
        { throw new ArgumentNullException("key"); }



        byte[] encrypted;

        using (var rijAlg = new RijndaelManaged())
        {
            //Settings
            rijAlg.Mode = CipherMode.CBC;
            rijAlg.Padding = PaddingMode.PKCS7;
            rijAlg.FeedbackSize = 128;

            rijAlg.Key = key;
            rijAlg.IV = iv;

            // Create an encryptor to perform the stream transform.
            var encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);


            // Create the streams used for encryption.
            using (var msEncrypt = new MemoryStream())
            {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        //Write all data to the stream
                        swEncrypt.Write(plainText);
                    }
                    // This read happens after the StreamWriter is disposed. Disposing it also
                    // closes the CryptoStream and writes the final padded block. Reading the
                    // MemoryStream before that point would lose the last block. ToArray still
                    // works on a closed MemoryStream.
                    encrypted = msEncrypt.ToArray();
                }
            }
        }

        return encrypted;
    }
}

/// <summary>
/// An iTextSharp page-event handler that draws an admission-register heading at the top of every
/// page after the first. The heading includes the academic year from AcdYear, the page number, and
/// a report head read from the session.
/// </summary>
public class ITextEvents : PdfPageEventHelper
{
    // PdfTemplate object is a form of XObject that is needed below  
    // PdfContentByte represents a layer that provides methods  
    //to draw vector graphics and place texts and images  
    PdfContentByte cb;
    // References to two PdfTemplate objects  
    PdfTemplate headerTemplate;
    PdfTemplate footerTemplate;
    // Create an object for the font  
    BaseFont bf;

    // A private string member field with public properties  
    string _header;
    /// <summary>
    /// The heading prints this year followed by the last two digits of the next year, so 2023 gives
    /// "2023 - 24". Substring(2, 2) needs at least a four-digit next year.
    /// </summary>
    int acdyear;
    string adminregisterhead;
    int pageno;

    public string Header
    {
        get { return _header; }
        set { _header = value; }
    }

    public int AcdYear
    {
        get { return acdyear; }
        set { acdyear = value; }
    }

    public string AdminRegisterHead
    {
        get { return adminregisterhead; }
        set { adminregisterhead = value; }
    }

    public int PageNo
    {
        get { return pageno; }
        set { pageno = value; }
    }

    /// <summary>
    /// DocumentException and IOException from the base call are swallowed, so document opening
    /// continues without them.
    /// </summary>
    public override void OnOpenDocument(PdfWriter writer, Document document)
    {

        try
        {
            base.OnOpenDocument(writer, document);

        }
        catch (iTextSharp.text.DocumentException)
        {
        }
        catch (System.IO.IOException)
        {
        }

    }
    private DateTime PrintTime = DateTime.Now;
    /// <summary>
    /// Rebuilds the heading table on each new page. The cells fill a 2-column grid in order: the
    /// title and the page number, then the session report head and a blank cell, then a blank row
    /// spanning both columns.
    /// </summary>
    public override void OnStartPage(PdfWriter writer, Document document)
    {
        base.OnStartPage(writer, document);


        //Header phrase
        iTextSharp.text.Font pgfont = FontFactory.GetFont("Helvetica Neue", 8, iTextSharp.text.Font.NORMAL, iTextSharp.text.BaseColor.Black);
        iTextSharp.text.Font normalFont = FontFactory.GetFont("Helvetica Neue", 10, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);

        // The column widths are relative, 1000 : 190.16, inside a locked total of 1190.16 points,
        // so the title column gets about 84% of the width.
        PdfPTable pageheading = new PdfPTable(new float[] { 1000, 190.16F });
        pageheading.TotalWidth = 1190.16F;
        pageheading.LockedWidth = true;
        pageheading.DefaultCell.HorizontalAlignment = Element.ALIGN_TOP;

        // cell height 15px

        PdfPCell pageHeadingColumn = new PdfPCell(new Phrase("COLLEGE ADMISSION REGISTER FOR THE ACADEMIC YEAR " + this.AcdYear + " - " + (this.AcdYear + 1).ToString().Substring(2, 2), normalFont));
        pageHeadingColumn.Border = 0;
        pageHeadingColumn.FixedHeight = 15;
        pageHeadingColumn.HorizontalAlignment = Element.ALIGN_CENTER;

        pageheading.AddCell(pageHeadingColumn);


        // writer.PageNumber is the number of the page now being started.
        pageHeadingColumn = new PdfPCell(new Phrase("Page No.: " + writer.PageNumber, pgfont));
        pageHeadingColumn.Border = 0;
        pageHeadingColumn.FixedHeight = 15;
        pageHeadingColumn.HorizontalAlignment = Element.ALIGN_CENTER;
        pageheading.AddCell(pageHeadingColumn);

        // Session["arreporthead"] must be set before the PDF is written; a null value makes
        // ToString throw on every page.
        pageHeadingColumn = new PdfPCell(new Phrase(System.Web.HttpContext.Current.Session["arreporthead"].ToString(), normalFont));
        pageHeadingColumn.Border = 0;
        pageHeadingColumn.FixedHeight = 15;
        pageHeadingColumn.HorizontalAlignment = Element.ALIGN_CENTER;

        pageheading.AddCell(pageHeadingColumn);


        pageHeadingColumn = new PdfPCell(new Phrase("", pgfont));
        pageHeadingColumn.Border = 0;
        pageHeadingColumn.HorizontalAlignment = Element.ALIGN_CENTER;
        pageheading.AddCell(pageHeadingColumn);


        pageHeadingColumn = new PdfPCell(new Phrase(""));
        pageHeadingColumn.Border = 0;
        pageHeadingColumn.HorizontalAlignment = Element.ALIGN_LEFT;
        pageHeadingColumn.VerticalAlignment = Element.ALIGN_MIDDLE;
        pageHeadingColumn.Colspan = 2;
        pageheading.AddCell(pageHeadingColumn);



        // Page 1 gets no heading even though the table is built. Later pages get it at x = 29.2,
        // drawn 55 points above the document's top margin on the direct content layer.
        if (writer.PageNumber > 1)
        {
            pageheading.WriteSelectedRows(0, -1, 29.2F, document.Top + 55, writer.DirectContent);
        }
    }

    /// <summary>
    /// Builds an absolute image URL from the http scheme, the request's Host header, the
    /// application path, the folder and the file name, so the link follows whichever host name the
    /// request came in on.
    /// </summary>
    public static string GetImagePath(string ImageDirectoryName, string ImageName)
    {
       return "http://" + HttpContext.Current.Request.ServerVariables["HTTP_HOST"] + HttpContext.Current.Request.ApplicationPath + "/" + ImageDirectoryName + "/" + ImageName;
    }
    /// <summary>
    /// Empty override: nothing is drawn when a page ends, so any footer must come from elsewhere.
    /// </summary>
    public override void OnEndPage(PdfWriter writer, Document document) { }

    public override void OnCloseDocument(PdfWriter writer, Document document)
    {
        base.OnCloseDocument(writer, document);

    }
}
