/*
 * Builds the HTML fee card for one student from the seven tables the data layer returns, and
 * separately lists the month names for a year. ShowStudentFeeCard walks the distinct years of the
 * balance table, and within each year every revenue in name order. For each revenue it gathers the
 * payments from the computation table, a counselling amount and spot payments, then writes one fee
 * row that spans a table row per payment. It then writes a totals row per year, grand totals and
 * the balance in words. A scratch table of year, receipt and revenue keys already placed is shared
 * across the whole walk, so a receipt is shown once per revenue and year.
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

public partial class General
{
    /// <summary>
    /// Shows the student fee card.
    /// </summary>
    /// <param name="RollNo">The roll number of the student</param>
    /// <param name="ShowReportHead">if set to <c>true</c> [show report head].</param>
    /// <param name="ShowStudentDetails">if set to <c>true</c> [show student details].</param>
    /// <param name="AddReportId">if set to <c>true</c> [add report id].</param>
    /// <returns></returns>
    public string ShowStudentFeeCard(string RollNo, bool ShowReportHead, bool ShowStudentDetails, bool AddReportId)
    {
        // The whole card, or the error message, is collected in this builder and returned as one
        // HTML string.
        StringBuilder sb = new StringBuilder();
        NsCAPDAL.CAPAdminDAL capAdminDAL = new NsCAPDAL.CAPAdminDAL();
        string message;
        // The data layer reports failure through message; any non-empty value skips every table
        // access below and shows the message instead, so the dataset is only read when message is
        // empty.
        DataSet dsReport = capAdminDAL.ShowStudentFeeCard(RollNo, out message);
        if (message == "")
        {
            DataTable dtStudentDetails, dtBalance, dtRevenues, dtPaidDetails, dtComputationRevenue, dtCouncilingAmount;
            // Tables are taken by position, so the card depends on the data layer returning them
            // in this order: student details, balance, revenues, paid details, computation
            // revenue, counselling amount and spot payments.
            dtStudentDetails = dsReport.Tables[0];
            dtBalance = dsReport.Tables[1];
            dtRevenues = dsReport.Tables[2];
            dtPaidDetails = dsReport.Tables[3];
            dtComputationRevenue = dsReport.Tables[4];
            dtCouncilingAmount = dsReport.Tables[5];
            DataTable dtSpotPayments = dsReport.Tables[6];
            //
            DataTable dtYears = dtBalance.DefaultView.ToTable(true, "YearId");
            // Only the first student row is read, and an empty details table would throw here.
            DataRow drStudent = dtStudentDetails.Rows[0];

            sb.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
            // When AddReportId is set, this cell gets the id tblReport, and the utility buttons
            // are appended after the finished table.
            sb.Append("<tr><td valign='top' " + (AddReportId ? " id='tblReport'" : "") + " style='background-color:White;'>");
            sb.Append("<table width='95%' cellpadding='2' cellspacing='0'>");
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
                // Database text is HTML-encoded before insertion, and the photo path is
                // attribute-encoded because it sits inside the src attribute.
                sb.Append("<tr align='left'><td class='reportHeading2' style='width:15%' align='left'>Roll.No</td><td style='width:1%'>:</td><td style='width:20%' class='reportData2' align='left'>" + HttpUtility.HtmlEncode(RollNo) + "</td>");
                sb.Append("<td class='reportHeading2' style='width:10%' align='left'>Name</td><td style='width:1%'>:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(drStudent["StudentName"].ToString()) + "</td><td rowspan='4'></td>");
                sb.Append("<td rowspan='4' align='center'><img src='" + HttpUtility.HtmlAttributeEncode(RetunStudentPhotoPath(RollNo, drStudent["studentid"].ToString())) + "' alt='' width='105' height='105'/></td>");
                sb.Append("</tr>");
                sb.Append("<tr align='left'><td class='reportHeading2' align='left'>Branch</td><td>:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(drStudent["Branch"].ToString()) + "</td>");
                sb.Append("<td class='reportHeading2' align='left'>Semester</td><td>:</td><td class='reportData2' align='left'>" + HttpUtility.HtmlEncode(drStudent["Semester"].ToString()) + "</td></tr>");
                string sSeatType = drStudent["SeatType"].ToString();
                bool bScholarship = false;
                // A null Scholarship value is shown as No; otherwise the stored value is converted
                // to a boolean.
                if (drStudent["Scholarship"] != DBNull.Value)
                    bScholarship = Convert.ToBoolean(drStudent["Scholarship"]);
                sb.Append("<tr align='left'><td class='reportHeading2'>Seat</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(sSeatType) + "</td>");
                sb.Append("<td class='reportHeading2'>Reimbursement</td><td>:</td><td class='reportData2'>" + (bScholarship ? "Yes" : "No") + "</td></tr>");
                // The third detail row shows Halt when a halt value exists, else Hostel, else only
                // Category followed by blank cells, so at most one of halt or hostel is displayed.
                if (drStudent["halt"].ToString() != string.Empty)
                {
                    sb.Append("<tr align='left'><td class='reportHeading2'>Halt</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(drStudent["halt"].ToString()) + "</td>");
                    sb.Append("<td class='reportHeading2'>Category</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(drStudent["category"].ToString()) + "</td></tr>");
                }
                else if (drStudent["hostel"].ToString() != string.Empty)
                {
                    sb.Append("<tr align='left'><td class='reportHeading2'>Hostel</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(drStudent["hostel"].ToString()) + "</td>");
                    sb.Append("<td class='reportHeading2'>Category</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(drStudent["category"].ToString()) + "</td></tr>");
                }
                else
                {
                    sb.Append("<tr align='left'><td class='reportHeading2'>Category</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(drStudent["category"].ToString()) + "</td>");
                    sb.Append("<td class='reportHeading2'></td><td></td><td class='reportData2'></td></tr>");
                }
                sb.Append("<tr><td align='left' class='reportHeading2'>Father Name</td><td>:</td><td colspan='4' align='left' class='reportData2'>" + HttpUtility.HtmlEncode(drStudent["fathername"].ToString()) + "</td></tr>");
                sb.Append("<tr align='left'><td class='reportHeading2'>Student Mobile</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(drStudent["studentmobile"].ToString()) + "</td>");
                // The parent mobile falls back to the mother's number only when the father's
                // number is an empty string.
                sb.Append("<td class='reportHeading2'>Parent Mobile</td><td>:</td><td class='reportData2'>" + HttpUtility.HtmlEncode(drStudent["fathermobile"].ToString() != string.Empty ? drStudent["fathermobile"].ToString() : drStudent["mothermobile"].ToString()) + "</td></tr>");
                sb.Append("</table>");
                sb.Append("</td></tr>");
            }

            sb.Append("<tr><td>");
            sb.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
            sb.Append("<tr align='left' class='reportHeading2WithBackground'>");
            sb.Append("<td class='cellBorder'>Sl.No</td>");
            sb.Append("<td class='cellBorder'>Fee</td>");
            sb.Append("<td align='right' class='cellBorder'>Fee Amount</td>");
            sb.Append("<td align='right' class='cellBorder'>Concession</td>");
            sb.Append("<td align='right' class='cellBorder'>Payable</td>");
            sb.Append("<td align='right' class='cellBorder'>Paid</td>");
            sb.Append("<td class='cellBorder'>Rec.No(s)</td>");
            sb.Append("<td class='cellBorder'>Rec.Date(s)</td>");
            sb.Append("<td align='right' class='cellBorder'>Due</td>");
            sb.Append("<td align='right' class='cellBorder'>Excess Paid</td>");
            sb.Append("<td align='right' class='cellBorder'>Refund</td>");
            sb.Append("</tr>");
            // iSlNo numbers fee rows continuously across all years rather than restarting each
            // year.
            int iSlNo = 1;
            // Grand totals, fed from the per-year totals at the end of each year, except refunds,
            // which are added per fee.
            double dTotalPayments = 0, dTotalRevenueAmount = 0, dTotalConcession = 0, dTotalActualAmnt = 0, dExcessPaid = 0, dTotalDues = 0, dTotalRefundAmnt = 0;
            // iRepeat is 1 only while the first year is processed; it gates the counselling amount
            // so it is shown at most once on the card.
            int iRepeat = 1;
            // dtPaidEntries records each YearId, ReceiptNo and RevenueId already placed on the
            // card. Computation payments use their RefNo as ReceiptNo, and 'C' marks the
            // counselling entry. It lives outside the year loop, so its entries persist across
            // years.
            DataTable dtPaidEntries = new DataTable();
            dtPaidEntries.Columns.Add("YearId", typeof(byte));
            dtPaidEntries.Columns.Add("ReceiptNo", typeof(string));
            dtPaidEntries.Columns.Add("RevenueId", typeof(short));
            foreach (DataRow drYear in dtYears.Rows)
            {
                Int16 iYearId = Convert.ToInt16(drYear["YearId"]);
                // Revenues for this year, sorted by RevenueName, which sets the display order of
                // the fee rows.
                DataRow[] drCurYearRevenues = dtRevenues.Select("YearId=" + drYear["YearId"].ToString(), "RevenueName");
                DataRow[] drYRow = dtBalance.Select("YearId=" + drYear["YearId"].ToString());
                // drYRow cannot be empty, because dtYears was built from this same table; row 0
                // therefore supplies the year name.
                string sYearName = drYRow[0]["YearName"].ToString();
                double dTotalRevenueAmtForYear = 0, dTotalPaymentsForYear = 0, dTotalConcessionForYear = 0, dTotalActualAmntForYear = 0, dTotalDueForYear = 0, dTotalExcessAmntForYear = 0, dTotalRefundAmntForYear = 0;
                // A year without revenues writes no heading or fee rows, but still gets a totals
                // row of zeros below.
                if (drCurYearRevenues.Length > 0)
                {
                    sb.Append("<tr class='reportHeading2WithBackground'><td colspan='11' align='left'>" + HttpUtility.HtmlEncode(sYearName) + "</td></tr>");
                    foreach (DataRow drRevenueForYear in drCurYearRevenues)
                    {
                        string sRevenueName = drRevenueForYear["RevenueName"].ToString();
                        double dRevenueAmnt = Convert.ToDouble(drRevenueForYear["Amount"]);
                        double dActualAmnt = Convert.ToDouble(drRevenueForYear["actualamount"]);
                        DataRow[] drPaidDetailsForRevenuePerYear = dtComputationRevenue.Select("RevenueId=" + drRevenueForYear["RevenueId"].ToString() + " And YearId=" + iYearId);
                        DataRow rNew = null;
                        // Spot payments are counted in advance so the arrays reserve a slot for
                        // each of them; a counselling slot, if needed, is added later by resizing.
                        DataRow[] drpaidamnt = dtSpotPayments.Select("yearid=" + drYear["yearid"].ToString() + " and revenueid=" + drRevenueForYear["revenueid"].ToString());
                        double dSubTotal = 0;
                        int iTotRows = drPaidDetailsForRevenuePerYear.Length + drpaidamnt.Length;
                        // Four parallel arrays with one index per displayed payment: reference,
                        // amount, date, and a source code of G for computation, C for counselling
                        // or S for spot. iInx is the next free slot.
                        string[] sPaidRef = new string[iTotRows];
                        double[] dPaidAmount = new double[iTotRows];
                        string[] sPaidDate = new string[iTotRows];
                        char[] cPaidCha = new char[iTotRows];
                        int iInx = 0;
                        foreach (DataRow drPaidDetail in drPaidDetailsForRevenuePerYear)
                        {
                            // A RefNo already recorded for this year and revenue is skipped, so a
                            // receipt that appears in several computation rows is listed and
                            // summed only once.
                            DataRow[] drFound = dtPaidEntries.Select("YearId=" + iYearId + " And ReceiptNo='" + drPaidDetail["RefNo"].ToString() + "' ANd RevenueId=" + drRevenueForYear["RevenueId"].ToString());
                            if (drFound.Length == 0)
                            {
                                rNew = dtPaidEntries.NewRow();
                                rNew["YearId"] = iYearId;
                                rNew["ReceiptNo"] = drPaidDetail["RefNo"].ToString();
                                rNew["RevenueId"] = drRevenueForYear["RevenueId"].ToString();
                                dtPaidEntries.Rows.Add(rNew);
                                // The RefNo is matched against the SlNo of a paid-details row,
                                // which supplies the printed receipt number and the date in Indian
                                // format. Without a match those two cells stay empty, but the
                                // amount is still counted.
                                DataRow[] drFeeRecNos = dtPaidDetails.Select("SlNo=" + drPaidDetail["RefNo"].ToString());
                                if (drFeeRecNos.Length > 0)
                                {
                                    sPaidRef[iInx] = drFeeRecNos[0]["receiptno"].ToString();
                                    sPaidDate[iInx] = IndianDateFormat(Convert.ToDateTime(drFeeRecNos[0]["PaidDate"]));
                                }
                                dSubTotal += Convert.ToDouble(drPaidDetail["Amount"]);
                                dPaidAmount[iInx] = Convert.ToDouble(drPaidDetail["Amount"]);
                                cPaidCha[iInx] = 'G';
                                iInx++;
                            }
                        }
                        double dCouncilingAmount = 0;
                        double dManualAmount = 0;
                        // Counselling applies only to the revenue whose id is 10.
                        if (drRevenueForYear["RevenueId"].ToString() == "10")
                        {
                            DataRow[] drFoundCounciling = dtPaidEntries.Select("YearId=" + iYearId + " And ReceiptNo='C' And RevenueId=10");
                            if (drFoundCounciling.Length == 0)
                            {
                                // Example: if years 1 and 2 both carry revenue 10, only the first
                                // year processed takes the Amount from the first counselling row,
                                // while the second year gets 0. An empty counselling table gives 0
                                // in every year.
                                if (iRepeat == 1 && dtCouncilingAmount.Rows.Count > 0)
                                {
                                    dCouncilingAmount = Convert.ToDouble(dtCouncilingAmount.Rows[0]["Amount"]);
                                    rNew = dtPaidEntries.NewRow();
                                    rNew["YearId"] = iYearId;
                                    rNew["ReceiptNo"] = "C";
                                    rNew["RevenueId"] = 10;
                                    dtPaidEntries.Rows.Add(rNew);
                                }
                            }
                        }

                        // Spot amounts are summed only when no 'S' key for this year and revenue
                        // is present in dtPaidEntries.
                        DataRow[] drManualFound = dtPaidEntries.Select("YearId=" + iYearId + " And ReceiptNo='S' And RevenueId=" + drRevenueForYear["RevenueId"].ToString());
                        if (drManualFound.Length == 0)
                        {
                            // Compute returns DBNull when no spot row matches, which leaves
                            // dManualAmount at 0.
                            object computedAmount = dtSpotPayments.Compute("Sum(Amount)", "YearId=" + drYear["YearId"].ToString() + " And RevenueId=" + drRevenueForYear["RevenueId"].ToString());
                            if (computedAmount != null && computedAmount != DBNull.Value)
                                dManualAmount = Convert.ToDouble(computedAmount);
                        }


                        // The counselling payment is appended after the computation payments, in
                        // one extra slot labelled Counciling with a dash for its date.
                        if (dCouncilingAmount > 0)
                        {
                            iTotRows++;
                            Array.Resize(ref sPaidRef, iTotRows);
                            Array.Resize(ref sPaidDate, iTotRows);
                            Array.Resize(ref dPaidAmount, iTotRows);
                            Array.Resize(ref cPaidCha, iTotRows);
                            dSubTotal += dCouncilingAmount;
                            sPaidRef[iInx] = "Counciling";
                            sPaidDate[iInx] = "-";
                            dPaidAmount[iInx] = dCouncilingAmount;
                            cPaidCha[iInx] = 'C';
                            iInx++;
                        }
                        // Spot rows fill their reserved slots in table order and are added to the
                        // subtotal once, through their sum. They are listed only when that sum is
                        // positive.
                        if (dManualAmount > 0)
                        {
                            DataRow[] drManual = dtSpotPayments.Select("yearid=" + drYear["yearid"].ToString() + " and revenueid=" + drRevenueForYear["revenueid"].ToString());
                            foreach (DataRow drNew in drManual)
                            {
                                sPaidRef[iInx] = drNew["refno"].ToString();
                                sPaidDate[iInx] = drNew["recdate"].ToString();
                                dPaidAmount[iInx] = Convert.ToDouble(drNew["amount"]);
                                cPaidCha[iInx] = 'S';
                                iInx++;
                            }
                            dSubTotal += dManualAmount;
                        }
                        // A null refund amount is treated as 0.
                        double dRefundAmnt = drRevenueForYear["refundamount"] != DBNull.Value ? Convert.ToDouble(drRevenueForYear["refundamount"]) : 0;
                        // sPaidRef.Length equals iTotRows at this point, so this tests whether any
                        // payment slot was reserved.
                        if (sPaidRef.Length > 0)
                        {
                            // Spot payments are shaded red to set them apart from receipts and
                            // counselling.
                            string bckColorStyle = cPaidCha[0] == 'S' ? "style='background-color:#ff6666;'" : "";
                            sb.Append("<tr align='left'>");
                            // Serial, fee, amount, concession and payable cells span all payment
                            // rows. A fee with three payments therefore occupies three table rows,
                            // and only the paid, receipt and date cells vary between them.
                            sb.Append("<td class='cellBorder' rowspan='" + iTotRows + "'>" + iSlNo + "</td>");
                            sb.Append("<td class='cellBorder' rowspan='" + iTotRows + "'>" + HttpUtility.HtmlEncode(sRevenueName) + "</td>");
                            // The format 0,0.00 groups thousands and keeps at least two integer
                            // digits, so 1234.5 prints as 1,234.50 and 5 as 05.00.
                            sb.Append("<td class='cellBorder' rowspan='" + iTotRows + "' align='right'>" + string.Format("{0:0,0.00}", dActualAmnt) + "</td>");
                            // Concession is the actual amount minus the payable Amount. For
                            // example, an actual amount of 50,000 with an Amount of 40,000 shows a
                            // concession of 10,000 and 40,000 payable.
                            sb.Append("<td class='cellBorder' rowspan='" + iTotRows + "' align='right'>" + string.Format("{0:0,0.00}", (dActualAmnt - dRevenueAmnt)) + "</td>");
                            sb.Append("<td align='right' class='cellBorder' rowspan='" + iTotRows + "'>" + string.Format("{0:0,0.00}", dRevenueAmnt) + "</td>");
                            // Individual paid amounts use the default double formatting, not the
                            // grouped two-decimal format.
                            sb.Append("<td align='right' class='cellBorder' valign='top' " + bckColorStyle + ">" + dPaidAmount[0] + "</td>");
                            sb.Append("<td class='cellBorder' valign='top' " + bckColorStyle + ">" + HttpUtility.HtmlEncode(sPaidRef[0]) + "</td>");
                            sb.Append("<td class='cellBorder' valign='top' " + bckColorStyle + ">" + HttpUtility.HtmlEncode(sPaidDate[0]) + "</td>");

                            // At most one of Due and Excess Paid shows a value. With 40,000
                            // payable and payments of 30,000, Due is 10,000; with payments of
                            // 45,000, Excess Paid is 5,000; equal amounts leave both blank.
                            sb.Append("<td align='right' class='cellBorder' rowspan='" + iTotRows + "'>" + (dSubTotal < dRevenueAmnt ? string.Format("{0:0,0.00}", (dRevenueAmnt - dSubTotal)) : "&nbsp;") + "</td>");
                            sb.Append("<td align='right' class='cellBorder' rowspan='" + iTotRows + "'>" + (dSubTotal > dRevenueAmnt ? string.Format("{0:0,0.00}", (dSubTotal - dRevenueAmnt)) : "&nbsp;") + "</td>");
                            sb.Append("<td align='right' class='cellBorder' rowspan='" + iTotRows + "'>" + (dRefundAmnt > 0 ? IndianCultureAmount(dRefundAmnt, false) : "&nbsp;") + "</td>");
                            sb.Append("</tr>");
                            // Rows after the first carry only the three payment cells; the
                            // remaining columns are covered by the rowspans above.
                            iInx = 1;
                            for (; iInx < sPaidRef.Length; iInx++)
                            {
                                bckColorStyle = cPaidCha[iInx] == 'S' ? "style='background-color:#ff6666;'" : "";
                                sb.Append("<tr>");
                                sb.Append("<td align='right' class='cellBorder' valign='top' " + bckColorStyle + ">" + dPaidAmount[iInx] + "</td>");
                                sb.Append("<td class='cellBorder' valign='top' " + bckColorStyle + ">" + HttpUtility.HtmlEncode(sPaidRef[iInx]) + "</td>");
                                sb.Append("<td class='cellBorder' valign='top' " + bckColorStyle + ">" + HttpUtility.HtmlEncode(sPaidDate[iInx]) + "</td>");
                                sb.Append("</tr>");
                            }
                        }
                        else
                        {
                            // Used when the fee has no payment slot at all: a single row with
                            // blank payment cells. dSubTotal is 0 here, so Due equals the payable
                            // amount.
                            sb.Append("<tr align='left'>");
                            sb.Append("<td class='cellBorder'>" + iSlNo + "</td>");
                            sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(sRevenueName) + "</td>");
                            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", dActualAmnt) + "</td>");
                            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", (dActualAmnt - dRevenueAmnt)) + "</td>");
                            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", dRevenueAmnt) + "</td>");
                            sb.Append("<td align='right' class='cellBorder' valign='top'>&nbsp;</td>");
                            sb.Append("<td class='cellBorder' valign='top'>&nbsp;</td>");
                            sb.Append("<td class='cellBorder' valign='top'>&nbsp;</td>");
                            sb.Append("<td align='right' class='cellBorder'>" + (dSubTotal < dRevenueAmnt ? string.Format("{0:0,0.00}", (dRevenueAmnt - dSubTotal)) : "&nbsp;") + "</td>");
                            sb.Append("<td align='right' class='cellBorder'>" + (dSubTotal > dRevenueAmnt ? string.Format("{0:0,0.00}", (dSubTotal - dRevenueAmnt)) : "&nbsp;") + "</td>");
                            sb.Append("<td align='right' class='cellBorder'>" + (dRefundAmnt > 0 ? IndianCultureAmount(dRefundAmnt, false) : "&nbsp;") + "</td>");
                            sb.Append("</tr>");
                        }
                        // Year sums add excess only when the fee is overpaid and due only when it
                        // is underpaid, so an exact payment adds 0 to both.
                        dTotalExcessAmntForYear += (dSubTotal > dRevenueAmnt ? dSubTotal - dRevenueAmnt : 0);
                        dTotalRefundAmntForYear += dRefundAmnt;
                        dTotalPaymentsForYear += dSubTotal;
                        dTotalActualAmntForYear += dActualAmnt;
                        dTotalRevenueAmtForYear += dRevenueAmnt;
                        // Refunds go straight into the grand total here, while the other grand
                        // totals are added from the year totals after the revenue loop.
                        dTotalRefundAmnt += dRefundAmnt;
                        dTotalDueForYear += (dSubTotal <= dRevenueAmnt ? dRevenueAmnt - dSubTotal : 0);
                        
                        iSlNo++;
                    }
                }
                // Runs for every year, including one with no revenues, whose totals are all zero.
                dTotalActualAmnt += dTotalActualAmntForYear;
                dTotalPayments += dTotalPaymentsForYear;
                dTotalRevenueAmount += dTotalRevenueAmtForYear;
                dTotalDues += dTotalDueForYear;
                dExcessPaid += dTotalExcessAmntForYear;
                dTotalConcession += dTotalConcessionForYear;
                sb.Append("<tr class='reportHeading2WithBackground'>");
                // The year name is upper-cased for the totals label, for example a year named
                // First year gives FIRST YEAR TOTALS.
                sb.Append("<td colspan='2' align='right' class='cellBorder'>" + HttpUtility.HtmlEncode(sYearName.ToUpper()) + " TOTALS</td>");
                sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", dTotalActualAmntForYear) + "</td>");
                sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", (dTotalActualAmntForYear - dTotalRevenueAmtForYear)) + "</td>");
                sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", dTotalRevenueAmtForYear) + "</td>");
                sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", dTotalPaymentsForYear) + "</td>");
                sb.Append("<td class='cellBorder'>&nbsp;</td><td class='cellBorder'>&nbsp;</td>");
                // The Due total shows the sum of the year's dues and the year's concession
                // accumulator.
                sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", (dTotalDueForYear + dTotalConcessionForYear)) + "</td>");
                sb.Append("<td class='cellBorder' align='right'>" + string.Format("{0:0,0.00}", dTotalExcessAmntForYear) + "</td>");
                sb.Append("<td class='cellBorder' align='right'>" + string.Format("{0:0,0.00}", dTotalRefundAmntForYear) + "</td>");
                sb.Append("</tr>");
                // After the first year iRepeat exceeds 1, which closes the counselling branch for
                // all later years.
                iRepeat++;
            }
            sb.Append("<tr class='reportHeading2WithBackground'>");
            sb.Append("<td colspan='2' align='right' class='cellBorder'>GRAND TOTALS</td>");
            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", dTotalActualAmnt) + "</td>");
            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", (dTotalActualAmnt - dTotalRevenueAmount)) + "</td>");
            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", dTotalRevenueAmount) + "</td>");
            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", dTotalPayments) + "</td>");
            sb.Append("<td class='cellBorder'>&nbsp;</td><td class='cellBorder'>&nbsp;</td>");
            sb.Append("<td align='right' class='cellBorder'>" + string.Format("{0:0,0.00}", (dTotalDues + dTotalConcession)) + "</td>");
            sb.Append("<td class='cellBorder' align='right'>" + string.Format("{0:0,0.00}", dExcessPaid) + "</td>");
            sb.Append("<td class='cellBorder' align='right'>" + string.Format("{0:0,0.00}", dTotalRefundAmnt) + "</td>");
            sb.Append("</tr>");

            AmountInWords.AmountInWords words = new AmountInWords.AmountInWords();
            // The balance in words comes from the total dues only, so excess payments on other
            // fees are not netted against it. For example, dues of 10,000 and an excess of 5,000
            // elsewhere still give a balance of 10,000.
            decimal dBalanceAmount = Convert.ToDecimal(dTotalDues);
            sb.Append("<tr class='reportHeading1'><td class='cellBorder' colspan='2'>Balance</td><td align='right' colspan='9' class='cellBorder'>" + words.ConvertIntoWords(dBalanceAmount) + "</td>");
            sb.Append("</tr>");
            sb.Append("</table></td></tr>");
            sb.Append("</table>");
            sb.Append("</td></tr>");
            sb.Append("</table>");
            if (AddReportId)
            {
                // The buttons receive a script string that clears _divreport and calls
                // ResizeIFrame.
                sb.Append("<br/>" + AppendUtilityButtons(true, "_divreport.innerHTML='';ResizeIFrame()"));
            }
        }
        else
        {
            //print error message
            sb.Append("<span class='style24'>" + message + "</span>");
        }
        // Either the full card or the error span is returned, and an empty string never results.
        return sb.ToString();
    }

    /// <summary>
    /// Returns the month names of the given year up to the current month
    /// </summary>
    /// <param name="Year">The year</param>
    /// <returns>returns the month names</returns>
    public string[] GetMonthsForYear(int Year)
    {
        // The current year, month and day are each read from a separate Indian-time call.
        int CurYear = ConvertUTCTimeToIndianTime().Year;
        int MaxMonths = ConvertUTCTimeToIndianTime().Month;
        // Past years return all twelve months. For the current year, or any later year, the
        // current month is counted only from the 24th day onward.
        if (Year < CurYear)
            MaxMonths = 12;
        else if (ConvertUTCTimeToIndianTime().Day < 24)
            MaxMonths--;
        // Example: on 10 March of the current year, MaxMonths is 3 minus 1, giving 2 and the names
        // for January and February; on 25 March it stays 3. Before the 24th of January the array
        // is empty.
        string[] months = new string[MaxMonths];
        for (int mInx = 1; mInx <= MaxMonths; mInx++)
        {
            // Months are passed to GetMonthName as 1-based numbers and stored at the zero-based
            // index one lower.
            months[mInx - 1] = GetMonthName(mInx, true);
        }
        return months;
    }
}
