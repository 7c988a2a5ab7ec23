/*
 * Builds HTML fee-card markup for one student roll number from a seven-table DataSet returned by
 * CAPAdminDAL.ShowStudentFeeCard, in two layouts. Each method checks the DAL's error text,
 * optionally adds a report heading and a student details block, then walks the distinct fee years
 * and lists each year's payable heads sorted by name, with paid amounts, receipt numbers, dates
 * and dues, followed by per-year and grand totals. A local ledger table records which receipt and
 * counselling entries have already been counted, so the same payment is not added twice. The
 * second layout adds Excess Paid and Refund columns and folds counselling and scholarship credits
 * into every head's paid column, while the first applies those credits only to RevenueId 10 heads
 * that have no receipts. Both return the finished markup as a string, or an encoded error span
 * when the DAL reports an error.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using NsCAPDAL;
using System.Text;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Net.NetworkInformation;
using System.Security.Cryptography;


public partial class General
{
    #region StudentFeeCard_May4_16
    /// <summary>
    /// Returns the seven-column fee card as an HTML string. When AddReportId is true, the wrapper
    /// div gets id tblReport and utility buttons follow it. ShowReportHead and ShowStudentDetails
    /// each add one optional row above the fee grid.
    /// </summary>
    public string ShowStudentFeeCard_Old_Old(string RollNo, bool ShowReportHead, bool ShowStudentDetails, bool AddReportId)
    {
        StringBuilder sb = new StringBuilder();
        CAPAdminDAL objAdmin = new CAPAdminDAL();
        string sqlError = "";
        // The DAL reports failure through sqlError. Any non-empty text skips all table access and
        // returns an encoded error span instead, so ds is read only when sqlError is empty.
        DataSet ds = objAdmin.ShowStudentFeeCard(RollNo, out sqlError);
        if (sqlError == "")
        {
            // The DataSet must hold at least seven tables in this order: student details, all fee
            // heads with year names, payable amount per head, receipt headers, receipt amounts per
            // head, a table whose first Amount is shown as the Counciling payment, and scholarship
            // amounts. Indexing throws if fewer tables come back.
            DataTable dtStudentDetails = ds.Tables[0];
            DataTable dtAllFeeHeads = ds.Tables[1];
            DataTable dtFeeHead_Amount = ds.Tables[2];
            DataTable dtReceiptsInfo = ds.Tables[3];
            DataTable dtReceiptAmounts = ds.Tables[4];
            DataTable dtDD = ds.Tables[5];
            DataTable dtSchl = ds.Tables[6];
            DataView dv = dtAllFeeHeads.DefaultView;
            // ToTable(true, ...) keeps only distinct YearId values, so each year is processed
            // once, in the order it first appears in the fee-head view.
            DataTable dtYears = dv.ToTable(true, new String[] { "YearId" });
            // The student details table needs at least one row, and only the first row is read.
            DataRow dr = dtStudentDetails.Rows[0];
            sb.Append("<div " + (AddReportId ? " id='tblReport'" : "") + " style='background-color:White;'>");
            sb.Append("<table width='95%' border='1' style='border-collapse:collapse'>");
            if (ShowReportHead)
            {
                sb.Append("<tr><td>");
                sb.Append(ReportHead("STUDENT FEE CARD"));
                sb.Append("</td></tr>");
            }
            if (ShowStudentDetails)
            {
                sb.Append("<tr><td align='center'>");
                sb.Append("<table width='80%' cellspacing='0' cellpadding='2'>");
                sb.Append("<tr align='left'><td class='reportHeading2' style='width:10%'>Roll.No</td><td style='width:1%'>:</td><td style='width:15%' class='reportData2'>" + HttpUtility.HtmlEncode(RollNo) + "</td>");
                sb.Append("<td class='reportHeading2' style='width:10%'>Name</td><td style='width:1%'>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td><td rowspan='2'></td>");
                General objGeneral = new General();
                sb.Append("<td rowspan='2'>" + AppendStudentPhoto(RollNo) + "</td>");
                sb.Append("</tr>");
                sb.Append("<tr align='left'><td class='reportHeading2'>Branch</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["Branch"].ToString()) + "</td>");
                sb.Append("<td class='reportHeading2'>Semester</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["Semester"].ToString()) + "</td></tr>");
                string seatType = dr["SeatType"].ToString();
                bool Scholarship = false;
                // A DBNull Scholarship column leaves the flag false, which prints No. Otherwise
                // Convert.ToBoolean decides the value.
                if (dr["Scholarship"] != DBNull.Value)
                {
                    Scholarship = Convert.ToBoolean(dr["Scholarship"]);
                }
                sb.Append("<tr align='left'><td class='reportHeading2'>Seat</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(seatType) + "</td>");
                sb.Append("<td class='reportHeading2'>Scholarship</td><td>:</td><td class='reportData2'>" + (Scholarship ? "Yes" : "No") + "</td></tr>");
                sb.Append("</table>");
                sb.Append("</td></tr>");
            }
            sb.Append("<tr><td>");
            sb.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
            sb.Append("<tr align='left' class='reportHeading2WithBackground'><td class='cellBorder'>Sl.No</td><td class='cellBorder'>Fee</td>");
            sb.Append("<td align='right' class='cellBorder'>Payable</td><td align='right' class='cellBorder'>Paid</td><td class='cellBorder'>Rec.No(s)</td><td class='cellBorder'>Rec.Date(s)</td><td align='right' class='cellBorder'>Due</td></tr>");
            // count numbers fee rows across all years, so serial numbers continue from one year to
            // the next. counter counts every year, including years with no payable heads, and
            // limits the counselling credit to the first year.
            int count = 1;
            double grandTotal = 0, grandTotalAmt = 0, grandBal = 0; int counter = 1;
            // dt is a ledger of (YearId, ReceiptNo, RevenueId) entries already counted. A receipt
            // RefNo that appears twice for the same head and year is added only once, and the
            // marker ReceiptNo 'C' records that the counselling amount has been applied for that
            // year.
            DataTable dt = new DataTable();
            dt.Columns.Add("YearId", typeof(byte));
            dt.Columns.Add("ReceiptNo", typeof(string));
            dt.Columns.Add("RevenueId", typeof(short));
            foreach (DataRow dr_dtyears in dtYears.Rows)
            {
                int yearId = Convert.ToInt16(dr_dtyears["YearId"]);
                // Payable heads of the year come from dtFeeHead_Amount, sorted by RevenueName. The
                // year's name is taken from the first matching fee-head row, which always exists
                // because dtYears was built from that same table.
                DataRow[] dr_Hs = dtFeeHead_Amount.Select("YearId=" + dr_dtyears["YearId"].ToString(), "RevenueName");
                DataRow[] dr_DetailsOfYear = dtAllFeeHeads.Select("YearId=" + dr_dtyears["YearId"].ToString());
                string yearName = dr_DetailsOfYear[0]["YearName"].ToString();
                // A year with no payable heads writes no heading, rows or year total, but it still
                // advances counter below.
                if (dr_Hs.Length > 0)
                {
                    double yrTotal = 0, yrAmt = 0, yrbal = 0;
                    sb.Append("<tr class='reportHeading2WithBackground'><td colspan='7' align='left'>" + HttpUtility.HtmlEncode(yearName) + "</td></tr>");
                    foreach (DataRow dr_hs_count in dr_Hs)
                    {
                        string feeHeadName = dr_hs_count["RevenueName"].ToString();
                        double feeheadAmount = Convert.ToDouble(dr_hs_count["Amount"]);
                        // These are the receipt lines for this head in this year. When there are
                        // none, the else branch below tries the counselling and scholarship
                        // credits instead.
                        DataRow[] dr_YR = dtReceiptAmounts.Select("RevenueId=" + dr_hs_count["RevenueId"].ToString() + " And YearId=" + yearId);
                        DataRow drD = null;
                        DataRow[] drDC = null;
                        if (dr_YR.Length > 0)
                        {
                            string recNo = "";
                            string recDate = "";
                            string Paidamount = "";
                            double totalpaid = 0;
                            foreach (DataRow dr4 in dr_YR)
                            {
                                // The ledger lookup keys on year, RefNo and head. A second row
                                // with the same RefNo for this head is skipped entirely, so it is
                                // neither listed nor summed.
                                DataRow[] drAC = dt.Select("YearId=" + yearId + " And ReceiptNo='" + dr4["RefNo"].ToString() + "' ANd RevenueId=" + dr_hs_count["RevenueId"].ToString());
                                if (drAC.Length == 0)
                                {
                                    drD = dt.NewRow();
                                    drD["YearId"] = yearId;
                                    drD["ReceiptNo"] = dr4["RefNo"].ToString();
                                    drD["RevenueId"] = dr_hs_count["RevenueId"].ToString();
                                    dt.Rows.Add(drD);
                                    // RefNo links to dtReceiptsInfo.SlNo to get the printed
                                    // receipt number and paid date. When no header matches, the
                                    // amount is still counted, but no number or date is listed.
                                    DataRow[] drR = dtReceiptsInfo.Select("SlNo=" + dr4["RefNo"].ToString());
                                    if (drR.Length > 0)
                                    {
                                        recNo = recNo + HttpUtility.HtmlEncode(drR[0]["ReceiptNo"].ToString()) + ", ";
                                        // Dates print as day-month-year with dashes, and each one
                                        // is followed by a separator that is trimmed from the last
                                        // entry when the row is written.
                                        recDate = recDate + Convert.ToDateTime(drR[0]["PaidDate"]).ToString("dd-MM-yyyy") + ", ";
                                    }
                                    // The 0,0.00 format groups thousands and keeps two decimals:
                                    // 1234.5 gives 1,234.50, and 5 gives 05.00. Each amount is
                                    // followed by ': ', which is removed from the last amount when
                                    // the cell is written.
                                    Paidamount = Paidamount + string.Format("{0:0,0.00}", dr4["Amount"]) + ": ";
                                    totalpaid = totalpaid + Convert.ToDouble(dr4["Amount"]);
                                    // yrAmt sums the paid amounts for the year total. It grows
                                    // only with receipts that pass the ledger check.
                                    yrAmt = yrAmt + Convert.ToDouble(dr4["Amount"]);
                                }
                            }
                            // yrTotal runs across heads; the excess test compares this head's
                            // payment with this head's payable alone.
                            yrTotal = yrTotal + feeheadAmount;
                            // Overpayment on a head is carried in yrbal and later added to the
                            // year's Due total. Example: a payable of 1000 with 1200 paid adds
                            // 200.
                            if (totalpaid > feeheadAmount)
                            {
                                yrbal = yrbal + (totalpaid - feeheadAmount);
                            }
                            sb.Append("<tr align='left'>");
                            sb.Append("<td class='cellBorder'>" + count + "</td>");
                            sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(feeHeadName) + "</td>");
                            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", feeheadAmount) + "</td>");
                            // These Substring calls run only when a value was added. If every
                            // RefNo was already in the ledger, Paidamount is empty and the cell is
                            // left blank. If a receipt has no match in dtReceiptsInfo, recNo and
                            // recDate can also be empty.
                            sb.Append("<td align='right' class='cellBorder'>" + (Paidamount.Length >= 2 ? Paidamount.Substring(0, Paidamount.Length - 2) : "") + "</td>");
                            sb.Append("<td class='cellBorder'>" + (recNo.Length >= 2 ? recNo.Substring(0, recNo.Length - 2) : "") + "</td>");
                            sb.Append("<td class='cellBorder'>" + (recDate.Length >= 2 ? recDate.Substring(0, recDate.Length - 2) : "") + "</td>");
                            // Due shows only the shortfall. A fully paid or overpaid head gets a
                            // blank cell.
                            sb.Append("<td align='right' class='cellBorder'>" + (totalpaid < feeheadAmount ? string.Format("{0:0,0.00}", (feeheadAmount - totalpaid)) : "&nbsp;") + "</td>");
                            sb.Append("</tr>");
                        }
                        else
                        {
                            // Only RevenueId 10 can receive a counselling or scholarship credit in
                            // this layout. Every other head without receipts shows its full
                            // payable amount as due.
                            double Chalan_Amt = 0, Schl_Amt = 0;
                            if (dr_hs_count["RevenueId"].ToString() == "10")
                            {
                                drDC = dt.Select(("YearId=" + yearId + " And ReceiptNo='C' And RevenueId=10"));
                                // The counselling amount is applied once, and only when all of
                                // these hold: the loop is on the first year in dtYears, no 'C'
                                // ledger entry exists for that year, and dtDD has a row. A second
                                // RevenueId 10 head in the same year finds the 'C' entry and falls
                                // through to the scholarship check.
                                if (drDC.Length == 0 && counter == 1)
                                {
                                    if (dtDD.Rows.Count > 0)
                                    {
                                        Chalan_Amt = Convert.ToDouble(dtDD.Rows[0]["Amount"]);
                                        drD = dt.NewRow();
                                        drD["YearId"] = yearId;
                                        drD["ReceiptNo"] = "C";
                                        drD["RevenueId"] = 10;
                                        dt.Rows.Add(drD);
                                    }
                                }
                                // Scholarship is considered only when no counselling amount was
                                // applied. Compute sums Amount over every scholarship row of the
                                // year regardless of head, and a DBNull sum, which means no rows,
                                // leaves Schl_Amt at 0.
                                if (Chalan_Amt == 0)
                                {
                                    DataRow[] drS = dt.Select(("YearId=" + yearId + " And ReceiptNo='S' And RevenueId=" + dr_hs_count["RevenueId"].ToString()));
                                    if (drS.Length == 0)
                                    {
                                        object total = dtSchl.Compute("Sum(Amount)", ("YearId=" + dr_dtyears["YearId"].ToString()));
                                        if (total != null && total != DBNull.Value)
                                        {
                                            Schl_Amt = Convert.ToDouble(total);
                                        }
                                    }
                                }
                            }
                            sb.Append("<tr align='left' >");
                            sb.Append("<td class='cellBorder'>" + count + "</td>");
                            sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(feeHeadName) + "</td>");
                            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", feeheadAmount) + "</td>");
                            if (Chalan_Amt > 0)
                            {
                                sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", Chalan_Amt) + "</td>");
                                sb.Append("<td class='cellBorder'>Counciling</td>");
                                sb.Append("<td class='cellBorder'>-</td>");
                                // A credit equal to the payable prints 0.00 as due. Only a credit
                                // larger than the payable leaves the cell blank.
                                sb.Append("<td align='right' class='cellBorder'>" + (Chalan_Amt <= feeheadAmount ? string.Format("{0:0,0.00}", (feeheadAmount - Chalan_Amt)) : "&nbsp;") + "</td>");
                                yrAmt = yrAmt + Chalan_Amt;
                            }
                            else if (Schl_Amt > 0)
                            {
                                sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", Schl_Amt) + "</td>");
                                sb.Append("<td class='cellBorder'>Scholarship</td>");
                                sb.Append("<td class='cellBorder'>-</td>");
                                sb.Append("<td align='right' class='cellBorder'>" + (Schl_Amt <= feeheadAmount ? string.Format("{0:0,0.00}", (feeheadAmount - Schl_Amt)) : "&nbsp;") + "</td>");
                                yrAmt = yrAmt + Schl_Amt;
                            }
                            else
                            {
                                // With no receipts and no credit, the paid, number and date cells
                                // stay blank and the whole payable amount is shown as due.
                                sb.Append("<td align='right' class='cellBorder'>&nbsp;</td>");
                                sb.Append("<td class='cellBorder'>&nbsp;</td>");
                                sb.Append("<td class='cellBorder'>&nbsp;</td>");
                                sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", feeheadAmount) + "</td>");
                            }
                            sb.Append("</tr>");
                            // Payable is added to the year total whichever branch ran, so yrTotal
                            // is the sum of the year's payable amounts.
                            yrTotal = yrTotal + feeheadAmount;
                        }
                        count = count + 1;
                    }
                    grandTotal = grandTotal + yrAmt;
                    grandTotalAmt = grandTotalAmt + yrTotal;
                    grandBal = grandBal + yrbal;
                    sb.Append("<tr class='reportHeading2WithBackground'><td colspan='2' align='right' class='cellBorder'>" + HttpUtility.HtmlEncode(yearName.ToUpper()) + " TOTALS</td><td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", yrTotal) + "</td>");
                    // The year's Due cell appears only when payable exceeds paid, and it then adds
                    // back the overpayments. Example: heads of 1000 and 500, with 1200 paid
                    // against the first and nothing against the second, give yrTotal 1500, yrAmt
                    // 1200 and yrbal 200. Due then shows 300 + 200 = 500, the second head's
                    // shortfall.
                    sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", yrAmt) + "</td><td>&nbsp;</td><td>&nbsp;</td><td align='right'>" + ((yrTotal - yrAmt) > 0 ? string.Format("{0:0,0.00}", ((yrTotal - yrAmt) + yrbal)) : "&nbsp;") + "</td>");
                    sb.Append("</tr>");
                }
                counter = counter + 1;
            }
            sb.Append("<tr class='reportHeading2WithBackground'><td colspan='2' align='right' class='cellBorder'>GRAND TOTALS</td><td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", grandTotalAmt) + "</td>");
            // Grand totals follow the same rule as the year totals, using the summed year figures.
            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", grandTotal) + "</td><td>&nbsp;</td><td>&nbsp;</td><td align='right'>" + ((grandTotalAmt - grandTotal) > 0 ? string.Format("{0:0,0.00}", ((grandTotalAmt - grandTotal) + grandBal)) : "&nbsp;") + "</td>");
            sb.Append("</tr>");
            // The Balance row appears only when total payable exceeds total paid. It spells out
            // that raw difference, without adding grandBal, using AmountInWords.ConvertIntoWords.
            if ((grandTotalAmt - grandTotal) > 0)
            {
                AmountInWords.AmountInWords aw = new AmountInWords.AmountInWords();
                decimal bal = Convert.ToDecimal(grandTotalAmt - grandTotal);
                sb.Append("<tr class='reportHeading1'><td class='cellBorder'>Balance</td><td align='right' colspan='6' class='cellBorder'>" + (aw.ConvertIntoWords(bal)) + "</td></tr>");
            }
            sb.Append("</table></td></tr>");
            sb.Append("</table>");
            sb.Append("</div>");
            if (AddReportId)
            {
                // Buttons are added only with AddReportId. The script text passed along empties
                // _divreport and calls ResizeIFrame.
                sb.Append("<br/>" + AppendUtilityButtons(true, "_divreport.innerHTML='';ResizeIFrame()"));
            }
        }
        else
        {
            // The DAL error text is HTML-encoded before it is shown.
            sb.Append("<span class='style24'>" + HttpUtility.HtmlEncode(sqlError) + "</span>");
        }
        return sb.ToString();
    }
    #endregion
    /// <summary>
    /// Builds the nine-column layout. Besides Payable, Paid and Due, it shows Excess Paid and
    /// Refund, and it folds counselling and scholarship credits into each head's paid lists. The
    /// report sits in a one-cell outer table, and that cell carries id tblReport when AddReportId
    /// is true.
    /// </summary>
    public string ShowStudentFeeCard_Old(string RollNo, bool ShowReportHead, bool ShowStudentDetails, bool AddReportId)
    {
        StringBuilder sb = new StringBuilder();
        CAPAdminDAL objAdmin = new CAPAdminDAL();
        string sqlError = "";
        DataSet ds = objAdmin.ShowStudentFeeCard(RollNo, out sqlError);
        // Same contract as the first layout: a non-empty sqlError skips the tables and returns
        // only an encoded error span.
        if (sqlError == "")
        {
            DataTable dtStudentDetails = ds.Tables[0];
            DataTable dtAllFeeHeads = ds.Tables[1];
            DataTable dtFeeHead_Amount = ds.Tables[2];
            DataTable dtReceiptsInfo = ds.Tables[3];
            DataTable dtReceiptAmounts = ds.Tables[4];
            DataTable dtDD = ds.Tables[5];
            DataTable dtSchl = ds.Tables[6];
            DataView dv = dtAllFeeHeads.DefaultView;
            DataTable dtYears = dv.ToTable(true, new String[] { "YearId" });
            // The first student row supplies the name, branch, semester, seat, scholarship flag,
            // halt, hostel, category, mobile numbers and the studentid used for the photo.
            DataRow dr = dtStudentDetails.Rows[0];
            sb.Append("<table width='100%'>");
            sb.Append("<tr><td valign='top' " + (AddReportId ? " id='tblReport'" : "") + " style='background-color:White;'>");
            sb.Append("<table width='95%' border='1' style='border-collapse:collapse'>");
            if (ShowReportHead)
            {
                sb.Append("<tr><td>");
                sb.Append(ReportHead("STUDENT FEE CARD"));
                sb.Append("</td></tr>");
            }
            if (ShowStudentDetails)
            {
                sb.Append("<tr><td align='center'>");
                sb.Append("<table width='90%' cellspacing='0' cellpadding='2'>");
                sb.Append("<tr align='left'><td class='reportHeading2' style='width:15%' align='left'>Roll.No</td><td style='width:1%'>:</td><td style='width:25%' class='reportData2' align='left'>" + HttpUtility.HtmlEncode(RollNo) + "</td>");
                sb.Append("<td class='reportHeading2' style='width:15%' align='left'>Name</td><td style='width:1%'>:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td><td rowspan='4'></td>");
                General objGeneral = new General();
                // The photo path comes from RetunStudentPhotoPath, given the roll number and
                // studentid, and is attribute-encoded before it goes into src. The image is fixed
                // at 105 by 105 and spans four rows.
                sb.Append("<td rowspan='4'><img src='" + HttpUtility.HtmlAttributeEncode(RetunStudentPhotoPath(RollNo, dr["studentid"].ToString())) + "' alt='' width='105' height='105'/></td>");
                sb.Append("</tr>");
                sb.Append("<tr align='left'><td class='reportHeading2' align='left'>Branch</td><td>:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(dr["Branch"].ToString()) + "</td>");
                sb.Append("<td class='reportHeading2' align='left'>Semester</td><td>:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(dr["Semester"].ToString()) + "</td></tr>");
                string seatType = dr["SeatType"].ToString();
                bool Scholarship = false;
                if (dr["Scholarship"] != DBNull.Value)
                {
                    Scholarship = Convert.ToBoolean(dr["Scholarship"]);
                }
                sb.Append("<tr align='left'><td class='reportHeading2'>Seat</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(seatType) + "</td>");
                sb.Append("<td class='reportHeading2'>Scholarship</td><td>:</td><td class='reportData2'>" + (Scholarship ? "Yes" : "No") + "</td></tr>");
                // Halt takes priority over hostel: when halt is non-empty, the hostel value is not
                // shown. Category appears in whichever row is written. DBNull.ToString() returns
                // an empty string, so a null column counts as missing.
                if (dr["halt"].ToString() != string.Empty)
                {
                    sb.Append("<tr align='left'><td class='reportHeading2'>Halt</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["halt"].ToString()) + "</td>");
                    sb.Append("<td class='reportHeading2'>Category</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["category"].ToString()) + "</td></tr>");
                }
                else if (dr["hostel"].ToString() != string.Empty)
                {
                    sb.Append("<tr align='left'><td class='reportHeading2'>Hostel</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["hostel"].ToString()) + "</td>");
                    sb.Append("<td class='reportHeading2'>Category</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["category"].ToString()) + "</td></tr>");
                }
                else
                {
                    sb.Append("<tr align='left'><td class='reportHeading2'>Category</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["category"].ToString()) + "</td>");
                    sb.Append("<td class='reportHeading2'></td><td></td><td class='reportData2'></td></tr>");
                }
                sb.Append("<tr align='left'><td class='reportHeading2'>Student Mobile</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["studentmobile"].ToString()) + "</td>");
                // Parent Mobile shows fathermobile, falling back to mothermobile only when
                // fathermobile is empty.
                sb.Append("<td class='reportHeading2'>Parent Mobile</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(dr["fathermobile"].ToString() != string.Empty ? dr["fathermobile"].ToString() : dr["mothermobile"].ToString()) + "</td></tr>");
                sb.Append("</table>");
                sb.Append("</td></tr>");
            }
            sb.Append("<tr><td>");
            sb.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
            sb.Append("<tr align='left' class='reportHeading2WithBackground'>");
            sb.Append("<td class='cellBorder'>Sl.No</td>");
            sb.Append("<td class='cellBorder'>Fee</td>");
            sb.Append("<td align='right' class='cellBorder'>Payable</td>");
            sb.Append("<td align='right' class='cellBorder'>Paid</td>");
            sb.Append("<td class='cellBorder'>Rec.No(s)</td>");
            sb.Append("<td class='cellBorder'>Rec.Date(s)</td>");
            sb.Append("<td align='right' class='cellBorder'>Due</td>");
            sb.Append("<td align='right' class='cellBorder'>Excess Paid</td>");
            sb.Append("<td align='right' class='cellBorder'>Refund</td>");
            sb.Append("</tr>");
            int count = 1;
            double grandTotal = 0, grandTotalAmt = 0, grandBal = 0, grandAdjAmt = 0, grandExcess = 0, grandRefund = 0; int counter = 1;
            // This is the same ledger as in the first layout: one entry per year, receipt
            // reference and head already counted, plus 'C' for the counselling credit.
            DataTable dt = new DataTable();
            dt.Columns.Add("YearId", typeof(byte));
            dt.Columns.Add("ReceiptNo", typeof(string));
            dt.Columns.Add("RevenueId", typeof(short));
            foreach (DataRow dr_dtyears in dtYears.Rows)
            {
                int yearId = Convert.ToInt16(dr_dtyears["YearId"]);
                DataRow[] dr_Hs = dtFeeHead_Amount.Select("YearId=" + dr_dtyears["YearId"].ToString(), "RevenueName");
                DataRow[] dr_DetailsOfYear = dtAllFeeHeads.Select("YearId=" + dr_dtyears["YearId"].ToString());
                string yearName = dr_DetailsOfYear[0]["YearName"].ToString();
                // Year accumulators are reset for every year, including years with no heads, whose
                // total row still prints with zeros. Here yrTotal sums paid amounts and yrAdjAmt
                // sums payable amounts, which is the reverse of yrTotal's meaning in the first
                // layout.
                double yrTotal = 0, yrAmt = 0, yrbal = 0, yrAdjAmt = 0, yrExcess = 0, yrRefund = 0;
                if (dr_Hs.Length > 0)
                {
                    sb.Append("<tr class='reportHeading2WithBackground'><td colspan='9' align='left'>" + HttpUtility.HtmlEncode(yearName) + "</td></tr>");
                    foreach (DataRow dr_hs_count in dr_Hs)
                    {
                        string feeHeadName = dr_hs_count["RevenueName"].ToString();
                        double feeheadAmount = Convert.ToDouble(dr_hs_count["Amount"]);
                        DataRow[] dr_YR = dtReceiptAmounts.Select("RevenueId=" + dr_hs_count["RevenueId"].ToString() + " And YearId=" + yearId);
                        DataRow drD = null;
                        DataRow[] drDC = null;
                        // Receipts are gathered for every head. Each entry ends in <br/>, so the
                        // Paid, receipt number and date cells stack one value per line.
                        string recNo = ""; string recDate = ""; string Paidamount = ""; double totalpaid = 0;
                        foreach (DataRow dr4 in dr_YR)
                        {
                            // A repeated RefNo for the same head and year is skipped, so it is
                            // neither listed nor summed.
                            DataRow[] drAC = dt.Select("YearId=" + yearId + " And ReceiptNo='" + dr4["RefNo"].ToString() + "' ANd RevenueId=" + dr_hs_count["RevenueId"].ToString());
                            if (drAC.Length == 0)
                            {
                                drD = dt.NewRow(); drD["YearId"] = yearId; drD["ReceiptNo"] = dr4["RefNo"].ToString(); drD["RevenueId"] = dr_hs_count["RevenueId"].ToString();
                                dt.Rows.Add(drD);
                                DataRow[] drR = dtReceiptsInfo.Select("SlNo=" + dr4["RefNo"].ToString());
                                if (drR.Length > 0)
                                {
                                    recNo = recNo + HttpUtility.HtmlEncode(drR[0]["ReceiptNo"].ToString()) + "<br/>";
                                    recDate = recDate + Convert.ToDateTime(drR[0]["PaidDate"]).ToString("dd-MM-yyyy") + "<br/>";
                                }
                                Paidamount = Paidamount + string.Format("{0:0,0.00}", dr4["Amount"]) + "<br/>";
                                totalpaid = totalpaid + Convert.ToDouble(dr4["Amount"]);
                            }
                        }
                        double Chalan_Amt = 0, Schl_Amt = 0;
                        // The counselling credit follows the same rules as in the first layout:
                        // RevenueId 10, first year of dtYears only, no 'C' ledger entry yet, and a
                        // row in dtDD. Unlike the first layout, it is added even when the head
                        // already has receipts.
                        if (dr_hs_count["RevenueId"].ToString() == "10")
                        {
                            drDC = dt.Select(("YearId=" + yearId + " And ReceiptNo='C' And RevenueId=10"));
                            if (drDC.Length == 0 && counter == 1)
                            {
                                if (dtDD.Rows.Count > 0)
                                {
                                    Chalan_Amt = Convert.ToDouble(dtDD.Rows[0]["Amount"]);
                                    drD = dt.NewRow();
                                    drD["YearId"] = yearId;
                                    drD["ReceiptNo"] = "C";
                                    drD["RevenueId"] = 10;
                                    dt.Rows.Add(drD);
                                }
                            }
                        }
                        // Scholarship is looked up for every head here, and the sum covers only
                        // dtSchl rows with this year and this head. A DBNull sum leaves Schl_Amt
                        // at 0.
                        DataRow[] drS = dt.Select(("YearId=" + yearId + " And ReceiptNo='S' And RevenueId=" + dr_hs_count["RevenueId"].ToString()));
                        if (drS.Length == 0)
                        {
                            object total = dtSchl.Compute("Sum(Amount)", "YearId=" + dr_dtyears["YearId"].ToString() + " And RevenueId=" + dr_hs_count["RevenueId"].ToString());
                            if (total != null && total != DBNull.Value)
                            {
                                Schl_Amt = Convert.ToDouble(total);
                            }
                        }

                        if (Chalan_Amt > 0)
                        {
                            recNo = recNo + "Counciling" + "<br/>";
                            recDate = recDate + "-" + "<br/>";
                            // The #.00 format prints the counselling amount without thousands
                            // grouping, so 2500 becomes 2500.00, while receipt amounts above use
                            // 0,0.00 and show 2,500.00.
                            Paidamount = Paidamount + Chalan_Amt.ToString("#.00") + "<br/>";
                            totalpaid = totalpaid + Chalan_Amt;
                        }
                        if (Schl_Amt > 0)
                        {
                            // Each scholarship row is listed with its refno, recdate and amount as
                            // stored, HTML-encoded. The amount added to totalpaid is the Compute
                            // sum from above, not a re-sum of these rows.
                            DataRow[] drQ = dtSchl.Select("yearid=" + dr_dtyears["yearid"].ToString() + " and revenueid=" + dr_hs_count["revenueid"].ToString());
                            foreach (DataRow drR in drQ)
                            {
                                recNo = recNo + HttpUtility.HtmlEncode(drR["refno"].ToString()) + "<br/>";
                                recDate = recDate + HttpUtility.HtmlEncode(drR["recdate"].ToString()) + "<br/>";
                                Paidamount = Paidamount + HttpUtility.HtmlEncode(drR["amount"].ToString()) + "<br/>";
                            }
                            totalpaid = totalpaid + Schl_Amt;
                        }
                        sb.Append("<tr align='left'>");
                        sb.Append("<td class='cellBorder'>" + count + "</td>");
                        sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(feeHeadName) + "</td>");
                        sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", feeheadAmount) + "</td>");
                        // The paid, number and date cells are filled only when at least one
                        // receipt number, counselling entry or scholarship entry was listed.
                        // Receipt amounts without a dtReceiptsInfo match, on their own, leave all
                        // three cells blank.
                        if (recNo.Length>0)
                        {
                            sb.Append("<td align='right' class='cellBorder' valign='top'>" + Paidamount.Trim().TrimEnd(':') + "</td>");
                            sb.Append("<td class='cellBorder' valign='top'>" + recNo.Trim().TrimEnd(',') + "</td>");
                            sb.Append("<td class='cellBorder' valign='top'>" + recDate.Trim().TrimEnd(',') + "</td>");
                        }
                        else
                        {
                            sb.Append("<td class='cellBorder'>&nbsp;</td>");
                            sb.Append("<td class='cellBorder'>&nbsp;</td>");
                            sb.Append("<td class='cellBorder'>&nbsp;</td>");
                        }
                        // A DBNull refundamount counts as 0, and a zero refund leaves the Refund
                        // cell blank.
                        double refundAmt = dr_hs_count["refundamount"]!=DBNull.Value? Convert.ToDouble(dr_hs_count["refundamount"]):0;
                        // Due and Excess Paid never both show for a head. A shortfall goes in Due,
                        // an overpayment goes in Excess Paid, and equal amounts leave both blank.
                        // These amounts are formatted by IndianCultureAmount with false as the
                        // second argument.
                        sb.Append("<td align='right' class='cellBorder'>" + (totalpaid < feeheadAmount ? IndianCultureAmount(feeheadAmount - totalpaid, false) : "&nbsp;")+ "</td>");
                        sb.Append("<td align='right' class='cellBorder'>" + (totalpaid > feeheadAmount ? IndianCultureAmount(totalpaid - feeheadAmount, false) : "&nbsp;") + "</td>");
                        sb.Append("<td align='right' class='cellBorder'>" + (refundAmt > 0 ? IndianCultureAmount(refundAmt, false) : "&nbsp;") + "</td>");
                        sb.Append("</tr>");
                        yrExcess += totalpaid > feeheadAmount ? totalpaid - feeheadAmount : 0;
                        yrRefund += refundAmt;
                        grandRefund += refundAmt;                        
                        yrTotal = yrTotal + totalpaid;
                        yrAdjAmt = yrAdjAmt + feeheadAmount;
                        // Example: heads of 1000 and 500, with 1200 and 0 paid, give yrTotal 1200,
                        // yrAdjAmt 1500, yrExcess 200 and yrbal 500. The excess is reported
                        // separately and is not netted against the due.
                        yrbal = yrbal + (totalpaid <= feeheadAmount ? feeheadAmount - totalpaid : 0);
                        count = count + 1;
                    }
                }
                // Year figures feed the grand totals even for years with no heads, where every
                // figure is zero.
                grandTotal = grandTotal + yrTotal;
                grandTotalAmt = grandTotalAmt + yrAdjAmt;
                grandBal = grandBal + yrbal;
                grandExcess += yrExcess;
                grandAdjAmt += yrAmt;
                sb.Append("<tr class='reportHeading2WithBackground'><td colspan='2' align='right' class='cellBorder'>" + HttpUtility.HtmlEncode(yearName.ToUpper()) + " TOTALS</td>");
                sb.Append("<td align='right' class='cellBorder'>" + IndianCultureAmount(yrAdjAmt, false) + "</td>");
                sb.Append("<td align='right' class='cellBorder'>" + IndianCultureAmount(yrTotal, false) + "</td><td class='cellBorder'>&nbsp;</td><td class='cellBorder'>&nbsp;</td>");
                // The year's Due and Excess Paid cells always print, even at zero. Only Refund is
                // blanked when it is zero.
                sb.Append("<td align='right' class='cellBorder'>" + IndianCultureAmount(yrbal + yrAmt, false) + "</td>");
                sb.Append("<td class='cellBorder' align='right'>" + IndianCultureAmount(yrExcess, false) + "</td>");
                sb.Append("<td class='cellBorder' align='right'>" + (yrRefund > 0 ? IndianCultureAmount(yrRefund, false) : "&nbsp;") + "</td>");                
                sb.Append("</tr>");
                counter = counter + 1;
            }
            sb.Append("<tr class='reportHeading2WithBackground'><td colspan='2' align='right' class='cellBorder'>GRAND TOTALS</td>");
            // The grand row uses grandTotalAmt for payable and grandTotal for paid, matching the
            // year columns above.
            sb.Append("<td align='right' class='cellBorder'>" + IndianCultureAmount(grandTotalAmt, false) + "</td>");
            sb.Append("<td align='right' class='cellBorder'>" + IndianCultureAmount(grandTotal, false) + "</td><td class='cellBorder'>&nbsp;</td><td class='cellBorder'>&nbsp;</td>");
            sb.Append("<td align='right' class='cellBorder'>" + IndianCultureAmount(grandBal + grandAdjAmt, false) + "</td>");
            sb.Append("<td class='cellBorder' align='right'>" + IndianCultureAmount(grandExcess, false) + "</td>");
            sb.Append("<td class='cellBorder' align='right'>" + (grandRefund > 0 ? IndianCultureAmount(grandRefund, false) : "&nbsp;") + "</td>");              
            sb.Append("</tr>");
            {
                AmountInWords.AmountInWords aw = new AmountInWords.AmountInWords();
                decimal bal = Convert.ToDecimal(grandBal);
                sb.Append("<tr class='reportHeading1'><td class='cellBorder'>Balance</td><td align='right' colspan='8' class='cellBorder'>" + (aw.ConvertIntoWords(bal)) + "</td>");
                sb.Append("</tr>");
                sb.Append("</table></td></tr>");
                sb.Append("</table>");
                sb.Append("</td></tr>");
                sb.Append("</table>");
                if (AddReportId)
                {
                    // The script text passed here empties #divReport through jQuery and calls
                    // ResizeIFrame.
                    sb.Append("<br/>" + AppendUtilityButtons(true, "$('#divReport').html('');ResizeIFrame()"));
                }
            }
        }
        else
        {
            // The DAL error text is HTML-encoded before it is shown, as in the first layout.
            sb.Append("<span class='style24'>" + HttpUtility.HtmlEncode(sqlError) + "</span>");
        }
        return sb.ToString();
    }
}
