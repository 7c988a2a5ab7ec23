/*
 * Builds HTML fragments for reports and receipts as strings: a student's performance sheet
 * (details, attendance, internal marks grouped by internal type, achievements, paper
 * presentations), revenue-head drop-down lists, and printable fee receipts. Data comes from the
 * CAPAdminDAL and CAPStoresDAL calls, and the result is concatenated into StringBuilders with
 * HttpUtility.HtmlEncode applied to database text. ReceiptOnWhitePaper and ReceiptOnWhitePaper_Old
 * each render the same receipt twice, as ORIGINAL and DUPLICATE, by calling ReceiptGeneration.
 * GetBranches and CheckFileExisting are small helpers that return arrays or a flag instead of
 * markup.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;

using System.Web;
using NsCAPDAL;
using iTextSharp.text;

using iTextSharp.text.pdf;

using Newtonsoft.Json;

/// <summary>
/// Functions for Reports
/// </summary>
public partial class General
{

    /// <summary>
    /// Returns one HTML string for a roll number; each bool switches a section on or off, and
    /// AddReportId also controls the outer element id, the trailing utility buttons and the
    /// invalid-roll message. The marks grid is built per internal type from three related tables:
    /// dt9 lists exams per internal type, dtMarks lists subjects, and dtExamTypes holds the marks
    /// per exam and subject. A null data set, or one with fewer than eight tables, yields only the
    /// database error span.
    /// </summary>
    public string StudentPresentPerformance(string RollNo, bool ShowReportHead, bool ShowStudentDetails, bool AddReportId, bool ShowAttendance,bool ShowMarks)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        // The class member objDal is replaced with a fresh CAPAdminDAL on every call, so any later
        // use of objDal in this class sees this instance.
        objDal = new CAPAdminDAL();

        DataSet ds = objDal.ShowStudentPresentPerformance(RollNo);
        // Tables 2 to 7 are read by position below, so this count check guards against an
        // IndexOutOfRangeException when the procedure returns a shorter result.
        if (ds != null && ds.Tables.Count >= 8)
        {
            DataTable dtExamTypes = ds.Tables[2];
            DataTable dtAchievements = ds.Tables[3];
            DataTable dtPresentations = ds.Tables[4];
            DataTable dtStudentDetails = ds.Tables[5];
            DataTable dtMarks = ds.Tables[6];
            DataTable dt9 = ds.Tables[7];
            // With no student row there is nothing to report; the else branch prints the invalid
            // roll message only when AddReportId is set, so otherwise an empty string is returned.
            if (dtStudentDetails.Rows.Count > 0)
            {
                DataRow dr = dtStudentDetails.Rows[0];

                sb.Append("<table width='100%'>");

                sb.Append("<tr><td valign='top' style='background-color:White' " + (AddReportId ? "id='tblReport'" : "") + ">");
                sb.Append("<table width='95%' cellspacing='0' cellpadding='2'>");
                if (ShowReportHead)
                {
                    sb.Append("<tr><td>" + ReportHead("STUDENT PRESENT PERFORMANCE") + "</td></tr>");
                }
                if (ShowStudentDetails)
                {

                    sb.Append("<tr><td align='center'>");
                    sb.Append("<table width='90%' cellspacing='0' cellpadding='2'>");
                    sb.Append("<tr><td style='width:10%' align='right'>RollNo:</td><td style='width:25%' align='left'>" + HttpUtility.HtmlEncode(RollNo) + "</td>");
                    sb.Append("<td style='width:15%' align='right'>Name:</td><td align='left'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td></tr>");
                    sb.Append("<tr><td align='right'>Course:</td><td align='left'>" + HttpUtility.HtmlEncode(dr["CourseName"].ToString()) + "</td>");
                    // Shortens the label for display, for example "Semester 3" becomes "Sem 3".
                    sb.Append("<td align='right'>Semester:</td><td align='left'>" + HttpUtility.HtmlEncode(dr["SemesterName"].ToString().Replace("Semester", "Sem")) + "</td></tr>");

                    // The branch row is left out when the branch name is empty.
                    if (dr["BranchName"].ToString() != "")
                    {
                        sb.Append("<tr><td align='right'>Branch:</td><td align='left' colspan='3'>" + HttpUtility.HtmlEncode(dr["BranchName"].ToString()) + "</td></tr>");
                    }
                    sb.Append("</table>");
                    sb.Append("</td></tr>");
                }

                if (ShowAttendance)
                {
                    sb.Append("<tr><td>");
                    // The attendance section reuses ShowStudentAttendance with only the roll
                    // number and all of its flags false, and embeds its markup in one table row.
                    sb.Append(ShowStudentAttendance(RollNo, string.Empty, string.Empty, false, false, false, false));
                    sb.Append("</td></tr>");
                }

                // bFirstRec is shared across all internal-type sections, so the subject header row
                // is written once, above the first exam that has marks, not once per section.
                bool bFirstRec = true;
                if (ShowMarks)
                {
                    DataRow[] dreFats = dtMarks.Select("SubjectType<>'L'");
                    DataRow[] dreLabs = dtMarks.Select("SubjectType='L'");
                    dreFats = dtMarks.Select("SubjectType<>'O' And SubjectType<>'L'");
                    sb.Append("<tr class='reportHeading2WithBackground'><td align='left'>INTERNAL MARKS</td></tr>");
                    sb.Append("<tr><td>");
                    sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                    // Column count for each section: one cell per non-lab and lab subject plus the
                    // Subject and Total columns, hence colspan iTotalSubjects + 2 below.
                    int iTotalSubjects = dreFats.Length + dreLabs.Length;
                    bFirstRec = true;
                    // The marks grid is built only when the marks table has more than one column;
                    // otherwise the INTERNAL MARKS heading is followed by an empty table.
                    if (dtExamTypes.Columns.Count > 1)
                    {
                        // ToTable with distinct set to true yields one row per unique (internalid,
                        // internaltype) pair, so each internal type becomes one section even when
                        // it has many exams in dt9.
                        DataTable dterexamtype = dt9.DefaultView.ToTable(true, "internalid", "internaltype");
                        foreach (DataRow dre in dterexamtype.Rows)
                        {
                            // The filter is built by string concatenation, so it relies on
                            // internalid being numeric; the rows returned are the exams of this
                            // internal type.
                            DataRow[] drerExamTypes = dt9.Select("internalid=" + dre["internalid"].ToString());

                            // Each section is built in its own builder and copied into sb only
                            // when at least one exam row was written, so types with no marks leave
                            // no heading behind.
                            StringBuilder testsb = new StringBuilder();
                            testsb.Append("<tr class='reportHeading2WithBackground'><td align='left' colspan='" + (iTotalSubjects + 2) + "'>" + HttpUtility.HtmlEncode(dre["internaltype"].ToString()) + "</td></tr>");
                            double[] dSubjTotalMarks;
                            double[] dSubjMaxMarks;
                            dSubjTotalMarks = new double[iTotalSubjects];
                            dSubjMaxMarks = new double[iTotalSubjects];
                            int iTest3idx;
                            iTest3idx = 0;
                            // -1 marks a subject with no recorded mark in any exam of this
                            // section; the section total row prints a blank cell for it instead of
                            // 0/0.
                            for (int i = 0; i < iTotalSubjects; i++)
                            {
                                dSubjMaxMarks[i] = -1;
                            }
                            iTest3idx = 0;
                            foreach (DataRow dreTest3 in drerExamTypes)
                            {
                                DataRow[] drerMarks = dtExamTypes.Select("ExamId=" + dreTest3["ExamId"].ToString());
                                // Exams with no marks at all for this student are skipped
                                // entirely, producing no row.
                                if (drerMarks.Length > 0)
                                {
                                    if (bFirstRec)
                                    {
                                        testsb.Append("<tr class='reportHeading2'><td class='cellBorder' align='center'>Subject</td>");
                                        foreach (DataRow dreFat in dreFats)
                                        {
                                            testsb.Append("<td class='cellBorder' align='center'>" + HttpUtility.HtmlEncode(dreFat["ShortForm"].ToString()) + "</td>");
                                        }
                                        foreach (DataRow dreLab in dreLabs)
                                        {
                                            testsb.Append("<td class='cellBorder' align='center'>" + HttpUtility.HtmlEncode(dreLab["ShortForm"].ToString()) + "</td>");
                                        }
                                        testsb.Append("<td class='cellBorder'>Total</td></tr>");
                                        bFirstRec = false;
                                    }
                                    testsb.Append("<tr><td class='headcellBorder' align='center'>" + HttpUtility.HtmlEncode(dreTest3["ExamName"].ToString()) + "</td>");
                                    double dTestMarksTotal;
                                    double dTemp;
                                    double dMaxMarks;
                                    dTestMarksTotal = 0;
                                    dMaxMarks = 0;

                                    // The index is reset per exam so position i always matches the
                                    // i-th subject column: non-lab subjects first, then labs
                                    // continuing from the same counter.
                                    iTest3idx = 0;
                                    foreach (DataRow dreSubj in dreFats)
                                    {
                                        string strSubShort = dreSubj["ShortForm"].ToString();
                                        drerMarks = dtExamTypes.Select("ExamId=" + dreTest3["ExamId"].ToString() + " And SubjectId=" + dreSubj["SubjectId"].ToString());
                                        // A missing row or a null Marks value is shown as "-" and
                                        // leaves the -1 sentinel untouched; a stored mark switches
                                        // the sentinel to 0 even if the mark turns out negative.
                                        if (drerMarks.Length > 0 && drerMarks[0]["Marks"] != DBNull.Value)
                                        {
                                            if (dSubjMaxMarks[iTest3idx] == -1)
                                            {
                                                dSubjMaxMarks[iTest3idx] = 0;
                                            }
                                            dTemp = Convert.ToDouble(drerMarks[0]["Marks"]);
                                            // A negative mark is shown as "A" and adds nothing to
                                            // totals; a non-negative mark is added to the exam
                                            // total, the subject total and both max-mark sums.
                                            if (dTemp >= 0)
                                            {
                                                // Prints "marks/max" only when maxmarks is positive,
                                                // for example 18/25; with maxmarks 0 only 18 is
                                                // shown.
                                                testsb.Append("<td class='cellBorder' align='center'>" + dTemp + (Convert.ToDouble(drerMarks[0]["maxmarks"]) > 0 ? "/" + drerMarks[0]["maxmarks"].ToString() : string.Empty) + "</td>");
                                                dTestMarksTotal += dTemp;

                                                dSubjTotalMarks[iTest3idx] += dTemp;
                                                dSubjMaxMarks[iTest3idx] += Convert.ToDouble(drerMarks[0]["maxmarks"]);
                                                dMaxMarks += Convert.ToDouble(drerMarks[0]["maxmarks"]);

                                            }
                                            else
                                            {
                                                testsb.Append("<td class='cellBorder' align='center'>A</td>");
                                            }
                                        }
                                        else
                                        {
                                            testsb.Append("<td class='cellBorder' align='center'>-</td>");
                                        }
                                        iTest3idx++;
                                    }
                                    // Lab subjects follow the same rules as the subjects above,
                                    // continuing the column index so their totals land after the
                                    // non-lab columns.
                                    foreach (DataRow dreSubj in dreLabs)
                                    {
                                        dTemp = 0;
                                        string strSubShort = dreSubj["ShortForm"].ToString();
                                        drerMarks = dtExamTypes.Select("ExamId=" + dreTest3["ExamId"].ToString() + " And SubjectId=" + dreSubj["SubjectId"].ToString());
                                        if (drerMarks.Length > 0 && drerMarks[0]["Marks"] != DBNull.Value)
                                        {
                                            if (dSubjMaxMarks[iTest3idx] == -1)
                                            {
                                                dSubjMaxMarks[iTest3idx] = 0;
                                            }
                                            dTemp = Convert.ToDouble(drerMarks[0]["Marks"]);
                                            if (dTemp >= 0)
                                            {
                                                testsb.Append("<td class='cellBorder' align='center'>" + dTemp + (Convert.ToDouble(drerMarks[0]["maxmarks"]) > 0 ? "/" + drerMarks[0]["maxmarks"].ToString() : string.Empty) + "</td>");
                                                dTestMarksTotal += dTemp;

                                                dMaxMarks += Convert.ToDouble(drerMarks[0]["maxmarks"]);
                                                dSubjTotalMarks[iTest3idx] += dTemp;
                                                dSubjMaxMarks[iTest3idx] += Convert.ToDouble(drerMarks[0]["maxmarks"]);
                                            }
                                            else
                                            {
                                                testsb.Append("<td align='center' class='cellBorder'>A</td>");
                                            }
                                        }
                                        else
                                        {
                                            testsb.Append("<td align='center' class='cellBorder'>-</td>");
                                        }
                                        iTest3idx++;
                                    }
                                    // Row total across subjects for this exam, for example 18/25
                                    // and 20/25 give 38/50; the "/max" part is dropped when every
                                    // counted subject had maxmarks 0.
                                    testsb.Append("<td class='cellBorder' align='center'>" + dTestMarksTotal + (dMaxMarks > 0 ? "/" + dMaxMarks : string.Empty) + "</td></tr>");
                                }
                            }
                            // iTest3idx stays 0 only when no exam of this internal type had marks,
                            // since it is advanced once per subject for each exam row written.
                            if (iTest3idx > 0)
                            {
                                testsb.Append("<tr class='reportHeading2'>");
                                testsb.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dre["internaltype"].ToString()) + " total</td>");
                                // One cell per subject: sums over all exams in the section, for
                                // example tests of 18/25 and 20/25 give 38/50; subjects still at
                                // -1 print a non-breaking space.
                                for (iTest3idx = 0; iTest3idx < dSubjTotalMarks.Length; iTest3idx++)
                                {
                                    testsb.Append("<td align='center' class='cellBorder'>");
                                    if (dSubjMaxMarks[iTest3idx] >= 0)
                                    {
                                        testsb.Append(dSubjTotalMarks[iTest3idx].ToString() + "/" + dSubjMaxMarks[iTest3idx]);
                                    }
                                    else
                                    {
                                        testsb.Append("&nbsp;");
                                    }
                                    testsb.Append("</td>");
                                }
                                // The Total column of the section summary is left blank.
                                testsb.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
                                testsb.Append("</tr>");
                                sb.Append(testsb.ToString());
                            }
                        }
                    }
                    sb.Append("</table>");
                    sb.Append("</td></tr>");
                }
                // iRec numbers the rows from 1 and is reset before the presentations list.
                int iRec = 1;
                sb.Append("<tr><td class='reportHeading2WithBackground' align='left'>ACHIEVEMENTS</td></tr>");
                sb.Append("<tr><td>");
                if (dtAchievements.Rows.Count > 0)
                {
                    sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                    sb.Append("<tr class='reportHeading2WithBackground'><td align='left' class='cellBorder'>Sl.No</td><td style='width:15%' class='cellBorder' align='left'>Date</td><td align='left' class='cellBorder'>Description</td></tr>");
                    foreach (DataRow dre in dtAchievements.Rows)
                    {
                        // DOA and Remarks are printed with ToString, so dates appear in whatever
                        // format the current culture gives the stored value.
                        sb.Append("<tr><td class='cellBorder'>" + iRec + "</td><td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dre["DOA"].ToString()) + "</td><td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dre["Remarks"].ToString()) + "</td></tr>");
                        iRec++;
                    }
                    sb.Append("</table>");
                }
                else
                {
                    sb.Append("No achievements...");
                }
                sb.Append("</td></tr>");

                sb.Append("<tr class='reportHeading2WithBackground'><td align='left'>PAPER PRESENTATIONS</td></tr>");
                iRec = 1;
                sb.Append("<tr><td>");
                if (dtPresentations.Rows.Count > 0)
                {
                    sb.Append("<table width='100%' cellspacing='0' cellpadding='2'> ");
                    sb.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder' align='left'>Sl.No</td><td class='cellBorder' align='left'>Date</td><td align='left' class='cellBorder'>Description</td></tr>");
                    foreach (DataRow dre in dtPresentations.Rows)
                    {
                        sb.Append("<tr><td class='cellBorder'>" + iRec + "</td><td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dre["PresentationDate"].ToString()) + "</td><td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dre["Remarks"].ToString()) + "</td></tr>");
                        iRec++;
                    }
                    sb.Append("</table>");
                }
                else
                {
                    sb.Append("No paper presentations...");
                }
                sb.Append("</td></tr>");
                sb.Append("</table>");
                sb.Append("</td></tr></table>");

                if (AddReportId)
                {
                    // Utility buttons are added only in the AddReportId mode, after the closing
                    // tables of the report.
                    sb.Append("</br>" + AppendUtilityButtons(true, string.Empty));

                }
            }
            else
            {
                if (AddReportId)
                {
                    sb.Append("<span class='style24'>Invalid rollnumber</span>");
                }
            }
        }
        else
        {
            sb.Append("<span class='style24'>Sorry, database error</span>");
        }

       
        return sb.ToString();
    }
    /// <summary>
    /// Copies the branch table into two parallel arrays of equal length, matched by index. An empty
    /// table still produces one entry, id 0 with an empty name, so callers always get arrays of
    /// length at least one.
    /// </summary>
    public void GetBranches(DataTable DtBranches, out int[] ArrBranchId, out string[] ArrBranch)
    {
        int iRecs;
        iRecs = DtBranches.Rows.Count;
        bool bFixRec = false;
        if (iRecs == 0)
        {
            iRecs = 1;
            bFixRec = true;
        }
        ArrBranchId = new int[iRecs];
        ArrBranch = new string[iRecs];
        int iPos = 0;
        if (bFixRec)
        {
            ArrBranchId[0] = 0;
            ArrBranch[0] = "";
        }
        else
        {
            foreach (DataRow dre in DtBranches.Rows)
            {
                ArrBranch[iPos] = dre["Branch"].ToString();
                // Convert.ToInt16 throws OverflowException for ids above 32767 and
                // InvalidCastException for DBNull.
                ArrBranchId[iPos] = Convert.ToInt16(dre["BranchId"]);
                iPos++;
            }
        }
    }
    /// <summary>
    /// Returns whether FileName exists in FolderName, which is resolved one level above the current
    /// request's path through Server.MapPath; HttpContext.Current must be non-null. File.Exists
    /// also returns false when the path is invalid or cannot be accessed.
    /// </summary>
    public bool CheckFileExisting(string FolderName, string FileName)
    {
        bool bRet;
        bRet = true;
        string strFilePath;
        strFilePath = HttpContext.Current.Server.MapPath("..//" + FolderName) + "\\" + FileName;
        if (!File.Exists(strFilePath))
        {
            bRet = false;
        }
        return bRet;
    }
    /// <summary>
    /// Builds a select element with id ddlRevenueHead whose first option, value 0, stands for all
    /// revenue heads, followed by one option per row of GetRevenueHeads.
    /// </summary>
    public string ShowRevenueHeads()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        CAPStoresDAL objDal = new CAPStoresDAL();
        DataTable dtRevs=objDal.GetRevenueHeads();

        sb.Append("<select id='ddlRevenueHead'><option value='0'>-All-</option>");

        foreach(DataRow dre in dtRevs.Rows)
        {
            sb.Append("<option value='"+HttpUtility.HtmlEncode(dre["RevenueId"].ToString())+"'>"+HttpUtility.HtmlEncode(dre["RevenueName"].ToString())+"</option>");
        }
        sb.Append("</select>");

        return sb.ToString();
    }
    /// <summary>
    /// Same drop-down as the overload without arguments, but the revenue heads come from the DAL
    /// call that takes the semester id.
    /// </summary>
    public string ShowRevenueHeads(int SemesterId)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        CAPStoresDAL objDal = new CAPStoresDAL();
        DataTable dtRevs = objDal.GetRevenueHeads(SemesterId);

        sb.Append("<select id='ddlRevenueHead'><option value='0'>-All-</option>");

        foreach (DataRow dre in dtRevs.Rows)
        {
            sb.Append("<option value='" + HttpUtility.HtmlEncode(dre["RevenueId"].ToString()) + "'>" + HttpUtility.HtmlEncode(dre["RevenueName"].ToString()) + "</option>");
        }
        sb.Append("</select>");

        return sb.ToString();
    }
    /// <summary>
    /// Renders a receipt twice, ORIGINAL then DUPLICATE, inside a hidden centered div with id
    /// tblReport. When no data set is passed, it is loaded by receipt number and date, and only
    /// then does DueAmount come back from SearchReceipts; a supplied data set leaves it at 0, so no
    /// due line is printed.
    /// </summary>
    public string ReceiptOnWhitePaper_Old(DataSet DsReceiptDetails, string ReceiptNo, string ReceiptDate)
    {
        objDal = new CAPAdminDAL();
       
        double DueAmount = 0;
        if (DsReceiptDetails == null)
        {
            DsReceiptDetails = objDal.SearchReceipts(ReceiptNo, ReceiptDate, string.Empty, out DueAmount);
        }
       
        // The header and student tables must each hold at least one row; an empty table makes
        // Rows[0] throw IndexOutOfRangeException.
        DataRow drReceiptHead = DsReceiptDetails.Tables[0].Rows[0];
        DataRow drStudentDetails = DsReceiptDetails.Tables[1].Rows[0];
        DataTable dtReceiptDetail = DsReceiptDetails.Tables[2];
        // Four fields only; ReceiptGeneration prints the route and halt row only for arrays longer
        // than five, so it is never shown from here. Index 0 holds ReceivedFrom, which is printed
        // under the Roll.No label.
        string[] studentDetails = new string[4];
        studentDetails[0] = drReceiptHead["ReceivedFrom"].ToString();
        studentDetails[1] = drStudentDetails["StudentName"].ToString(); ;
        studentDetails[2] = drStudentDetails["SemesterName"].ToString(); ;
        studentDetails[3] = drStudentDetails["ParentName"].ToString();
        string receipiNo = drReceiptHead["ReceiptNo"].ToString();
        string receiptdt = drReceiptHead["ReceiptDate"].ToString();

        System.Text.StringBuilder sb = new StringBuilder();

        sb.Append("<center><div id='tblReport' style='background-color:White;display:none'>");

        sb.Append(ReceiptGeneration("ORIGINAL", receiptdt, studentDetails, dtReceiptDetail, receipiNo, DueAmount, string.Empty));

        // Pads the gap between the two copies so it shrinks as fee lines grow: 2 fee rows give 4
        // line breaks, and 6 or more give none.
        for (int i = 6 - dtReceiptDetail.Rows.Count; i > 0; i--)
             sb.Append("<br/>");

        sb.Append(ReceiptGeneration("DUPLICATE", receiptdt, studentDetails, dtReceiptDetail, receipiNo, DueAmount, string.Empty));

        sb.Append("</div></center>");

        return sb.ToString();
    }
    /// <summary>
    /// Builds one receipt copy: heading, receipt and student fields, numbered fee lines with a
    /// total, the total in words, the payment modes and signature labels. Payment modes are
    /// collected across all rows, so a receipt paid partly in cash and partly by cheque names both.
    /// </summary>
    string ReceiptGeneration_Old(string ReportName, string payDate, string[] studentDetails, DataTable DtFeeDetails, string receiptNo)
    {
        System.Text.StringBuilder sb = new StringBuilder();

        sb.Append("<table width='95%' border='2px' style='border-collapse:collapse;border-color:Black'>");

        sb.Append("<tr><td>");
        sb.Append(ReportHead(ReportName));
        sb.Append("</td></tr>");
        sb.Append("<tr><td>");
        sb.Append("<table width='90%' cellspacing='0' border='0' cellpadding='0'>");
        sb.Append("<tr align='left'>");
        sb.Append("<td style='width:15%' align='left' class='reportHeading1'>ReceiptNo</td><td style='width:1%'>:</td><td class='reportData1' style='width:40%'>" + HttpUtility.HtmlEncode(receiptNo) + "</td>");
        sb.Append("<td style='width:15%' align='left' class='reportHeading1'>Date</td><td style='width:1%'>:</td><td  class='reportData1'>" + HttpUtility.HtmlEncode(payDate) + "</td>");
        sb.Append("</tr>");
        sb.Append("<tr align='left'><td class='reportHeading1'>Roll.No</td><td>:</td><td class='reportData1'>" + HttpUtility.HtmlEncode(studentDetails[0]) + "</td>");
        sb.Append("<td class='reportHeading1'>Name</td><td>:</td><td class='reportData1'>" + HttpUtility.HtmlEncode(studentDetails[1]) + "</td></tr>");
        sb.Append("<tr align='left'><td class='reportHeading1'>Semester</td><td>:</td><td class='reportData1' align='left'>" + HttpUtility.HtmlEncode(studentDetails[2]) + "</td>");
        if (studentDetails.Length > 3)
        {
            sb.Append("<td align='left' class='reportHeading1'>Father's Name</td><td>:</td><td class='reportData1'>" + HttpUtility.HtmlEncode(studentDetails[3]) + "</td>");
        }
        sb.Append("</tr>");
        
        sb.Append("</table>");
        sb.Append("</td></tr>");
        sb.Append("<tr><td>");
        sb.Append("<table width='80%' cellspacing='0' cellpadding='2'>");
        sb.Append("<tr class='reportHeading1'><td style='width:5%'>Sl.No</td><td style='width:65%' align='left'>Particulars</td><td align='right'>Amount</td></tr>");
        // The total is summed as decimal from double amounts; Convert.ToDecimal keeps at most 15
        // significant digits of each value.
        decimal dTotal=0;;
        int i = 1; 
        StringBuilder sbDDNo = new StringBuilder();
        StringBuilder sbDDDate = new StringBuilder();
        StringBuilder sbBranch=new StringBuilder();
        bool bCACash = false;
        bool bDDPayment = false;
        bool bCHPayment = false;
        bool bFirstDD = false; 
        double dAmount;
        string payMode;
        foreach (DataRow dre in DtFeeDetails.Rows)
        {
            dAmount = Convert.ToDouble(dre["Amount"]);
            sb.Append("<tr class='reportData1' >");
            sb.Append("<td>"+i+"</td>");
            sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(dre["FeeName"].ToString()) + "</td>");
            sb.Append("<td align='right'>" + String.Format("{0:0.00}", dAmount) + "</td>");
            sb.Append("</tr>");
            dTotal += Convert.ToDecimal(dAmount);
            i++;
            // Every row whose DDNo is not "-" adds its number, date and branch, joined with ", "
            // after the first, so the three lists stay aligned by position.
            if (dre["DDNo"].ToString() != "-")
            {
                if (!bFirstDD)
                {
                    sbDDNo.Append(HttpUtility.HtmlEncode(dre["DDNo"].ToString()));
                    sbDDDate.Append(HttpUtility.HtmlEncode(dre["DDDate"].ToString()));
                    sbBranch.Append(HttpUtility.HtmlEncode(dre["Branch"].ToString()));
                    bFirstDD = true;
                }
                else
                {
                    sbDDNo.Append(", " + HttpUtility.HtmlEncode(dre["DDNo"].ToString()));
                    sbDDDate.Append(", " + HttpUtility.HtmlEncode(dre["DDDate"].ToString()));
                    sbBranch.Append(", " + HttpUtility.HtmlEncode(dre["Branch"].ToString()));
                }
            }
            // Each recognised code sets its own flag; codes other than CA, DD and CH set nothing,
            // and the payment line then names no mode.
            payMode = dre["PaymentMode"].ToString().ToUpper();
            if (payMode == "CA")
            { bCACash = true; }
            else if (payMode == "DD")
            { bDDPayment = true; }
            else if (payMode == "CH")
            { bCHPayment = true; }
           
        }
        sb.Append("<tr><td colspan='3'>&nbsp;</td></tr>");
        sb.Append("<tr class='reportHeading1' ><td colspan='2' align='right'>Total</td><td align='right'>"+String.Format("{0:0.00}",dTotal) +"</td></tr>");
        sb.Append("<tr><td colspan='3'>&nbsp;</td></tr>");

        AmountInWords.AmountInWords amntInWords = new AmountInWords.AmountInWords();
        sb.Append("<tr class='reportHeading2'><td colspan='3' align='left'>Rupees in words : " + amntInWords.ConvertIntoWords(dTotal) + "</td></tr>");
        sb.Append("<tr><td colspan='3'>&nbsp;</td></tr>");
        // Example: one cash row and one cheque row write "Cash", then ", Cheque ", then the
        // instrument numbers, dates and branches.
        sb.Append("<tr class='reportHeading2' align='left'><td colspan='3'>Payment inform of ");
        if (bCACash)
        { sb.Append("Cash"); }
        if (bCACash && bDDPayment != false)
        { sb.Append(", Demand Draft "); }
        else if (bDDPayment)
        {
            sb.Append("Demand Draft ");
        }
        if (bCACash || bDDPayment)
        { 
        if (bCHPayment)
        {
            sb.Append(", Cheque ");
        }
        }else if (bCHPayment)
        {
            sb.Append("Cheque ");
        }
        // Instrument details are printed whenever any draft or cheque was seen, using the lists
        // gathered for every row with a DDNo.
        if (bDDPayment||bCHPayment)
        {
            sb.Append(" DD/Cheque No:" + sbDDNo.ToString());
            sb.Append(" Date: " + sbDDDate.ToString() + " payable at:" + sbBranch.ToString());
        }
        sb.Append("</td></tr>");
        sb.Append("<tr><td colspan='3' style='height:50px'>&nbsp;</td></tr>");
        sb.Append("<tr><td colspan='3'>");
        sb.Append("<table width='100%' cellspacing='0' cellpadding='0'>");
        sb.Append("<tr class='reportHeading1'>");
        sb.Append("<td style='width:25%'>Signature of the student</td>");
        sb.Append("<td style='width:25%'>A.O</td>");
        sb.Append("<td style='width:25%'>Principal</td>");
        sb.Append("<td style='width:25%'>Cashier</td>");
        sb.Append("</tr>");
        sb.Append("</table>");
        sb.Append("</td></tr>");
        sb.Append("</table>");
        
        sb.Append("</td></tr>");
      
        sb.Append("</table>");

        return sb.ToString();
    }
    /// <summary>
    /// Lays out a fixed 200mm by 275mm page holding two 135mm bordered boxes, ORIGINAL and
    /// DUPLICATE, each rendered by ReceiptGeneration with identical data. As in the old version,
    /// DueAmount is filled only when the data set is loaded here by receipt number and date.
    /// </summary>
    public string ReceiptOnWhitePaper(DataSet DsReceiptDetails, string ReceiptNo, string ReceiptDate)
    {
        objDal = new CAPAdminDAL();
        double DueAmount = 0;
        if (DsReceiptDetails == null)
        {
            DsReceiptDetails = objDal.SearchReceipts(ReceiptNo, ReceiptDate, string.Empty, out DueAmount);
        }
      
       
        DataRow drReceiptHead = DsReceiptDetails.Tables[0].Rows[0];
        DataRow drStudentDetails = DsReceiptDetails.Tables[1].Rows[0];
        DataTable dtReceiptDetail = DsReceiptDetails.Tables[2];
        // Six fields, so ReceiptGeneration also gets the route number and halt name at indexes 4
        // and 5 and can print the route row.
        string[] studentDetails = new string[6];
        studentDetails[0] = drReceiptHead["ReceivedFrom"].ToString();
        studentDetails[1] = drStudentDetails["StudentName"].ToString(); ;
        studentDetails[2] = drStudentDetails["SemesterName"].ToString(); ;
        studentDetails[3] = drStudentDetails["ParentName"].ToString();
        studentDetails[4] = drStudentDetails["routeno"].ToString();
        studentDetails[5] = drStudentDetails["haltname"].ToString();
        string receipiNo = drReceiptHead["ReceiptNo"].ToString();
        string receiptdt = drReceiptHead["ReceiptDate"].ToString();
        string receiptremarks = drReceiptHead["receiptremarks"].ToString();

        System.Text.StringBuilder sb = new StringBuilder();
        sb.Append("<table border='0px' cellpadding='0' cellspacing='0' style='width:200mm;height:275mm;letter-spacing:0px;table-layout:fixed;'>");
        sb.Append("<tr><td>");
        sb.Append("<div  style='border:1px; border-collapse:collapse;border-color:Black;height:135mm;border-style:solid'>");
        sb.Append(ReceiptGeneration("ORIGINAL", receiptdt, studentDetails, dtReceiptDetail, receipiNo, DueAmount,receiptremarks));
        sb.Append("</div>");
        sb.Append("</td></tr>");
        sb.Append("<tr><td>&nbsp;</td></tr>");
        sb.Append("<tr><td >");
        sb.Append("<div  style='border:1px; border-collapse:collapse;border-color:Black;height:135mm;border-style:solid'>");
        sb.Append(ReceiptGeneration("DUPLICATE", receiptdt, studentDetails, dtReceiptDetail, receipiNo, DueAmount,receiptremarks));
        sb.Append("</div>");
        sb.Append("</td></tr>");
        sb.Append("</table>");
 
        return sb.ToString();
    }
    /// <summary>
    /// Builds one receipt copy as an HTML table. Optional fields depend on the array length: more
    /// than three entries add the father's name, and more than five add a route row when the halt
    /// is neither empty nor "-". Only the first demand-draft row's number, date and branch are
    /// kept, and the payment mode printed is that of the last fee row.
    /// </summary>
    string ReceiptGeneration(string ReportName, string payDate, string[] studentDetails, DataTable DtFeeDetails, string receiptNo, double DueAmount,string ReceiptRemarks)
    {
        System.Text.StringBuilder sb = new StringBuilder();
        sb.Append("<table width='95%' cellpadding='0' cellspacing='0'>");
        sb.Append("<tr><td align='center'>");
        sb.Append(ReportHead(ReportName));
        sb.Append("</td></tr>");
        sb.Append("<tr><td align='center'>");
        sb.Append("<table width='90%' cellspacing='0' border='0' cellpadding='0'>");
        sb.Append("<tr align='left'>");
        sb.Append("<td style='width:15%' align='left' class='reportHeading1'>ReceiptNo</td><td style='width:1%'>:</td><td class='reportData1' style='width:25%'>" + HttpUtility.HtmlEncode(receiptNo) + "</td>");
        sb.Append("<td style='width:20%' align='left' class='reportHeading1'>Date</td><td style='width:1%'>:</td><td  class='reportData1'>" + HttpUtility.HtmlEncode(payDate) + "</td>");
        sb.Append("</tr>");
        sb.Append("<tr align='left'><td class='reportHeading1'>Roll.No</td><td>:</td><td class='reportData1'>" + HttpUtility.HtmlEncode(studentDetails[0]) + "</td>");
        sb.Append("<td class='reportHeading1'>Name</td><td>:</td><td class='reportData1'>" + HttpUtility.HtmlEncode(studentDetails[1]) + "</td></tr>");
        sb.Append("<tr align='left'><td class='reportHeading1'>Semester</td><td>:</td><td class='reportData1' align='left'>" + HttpUtility.HtmlEncode(studentDetails[2]) + "</td>");
        if (studentDetails.Length > 3)
        {
            sb.Append("<td align='left' class='reportHeading1'>Father's Name</td><td>:</td><td class='reportData1'>" + HttpUtility.HtmlEncode(studentDetails[3]) + "</td>");
        }
        sb.Append("</tr>");
        if (studentDetails.Length > 5 && studentDetails[5] != string.Empty && studentDetails[5] != "-")
        {
            sb.Append("<tr>");
            sb.Append("<td align='left' class='reportHeading1'>Route & Halt</td><td>:</td>");
            // The route number is left out when it is "-"; for example route 12 and a halt name
            // print "12, " followed by the halt.
            sb.Append("<td align='left' colspan='4' class='reportData1'>" + (studentDetails[4] != "-" ? HttpUtility.HtmlEncode(studentDetails[4]) + ", " : string.Empty) + HttpUtility.HtmlEncode(studentDetails[5]) + "</td>");
            sb.Append("</tr>");
        }
        sb.Append("</table>");
        sb.Append("</td></tr>");
        sb.Append("<tr><td align='center'>");

        sb.Append("<table width='80%' cellspacing='0' cellpadding='2'>");
        sb.Append("<tr class='reportHeading1'><td style='width:5%'>Sl.No</td><td style='width:65%' align='left'>Particulars</td><td align='right'>Amount</td></tr>");
        decimal dTotal = 0; ;
        int i = 1;
        StringBuilder sbDDNo = new StringBuilder();
        StringBuilder sbDDDate = new StringBuilder();
        StringBuilder sbBranch = new StringBuilder();
        // bFirstDD lets only the first row with a real DDNo fill the instrument number, date and
        // branch; later rows are ignored.
        bool bFirstDD = false;
        double dAmount;
        string payMode=string.Empty;
        foreach (DataRow dre in DtFeeDetails.Rows)
        {
            dAmount = Convert.ToDouble(dre["Amount"]);
            sb.Append("<tr class='reportData1' >");
            sb.Append("<td>" + i + "</td>");
            sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(dre["FeeName"].ToString()) + "</td>");
            sb.Append("<td align='right'>" + String.Format("{0:0.00}", dAmount) + "</td>");
            sb.Append("</tr>");
            dTotal += Convert.ToDecimal(dAmount);
            i++;
            if (dre["DDNo"].ToString() != "-")
            {
                if (!bFirstDD)
                {
                    sbDDNo.Append(HttpUtility.HtmlEncode(dre["DDNo"].ToString()));
                    sbDDDate.Append(HttpUtility.HtmlEncode(dre["DDDate"].ToString()));
                    sbBranch.Append(HttpUtility.HtmlEncode(dre["Branch"].ToString()));
                    bFirstDD = true;
                }
            }
            // Overwritten on each row, so the last row's mode decides the payment text; with no
            // fee rows it stays empty.
            payMode = dre["PaymentMode"].ToString().ToUpper();
            
        }
        sb.Append("<tr><td colspan='3'>&nbsp;</td></tr>");
        sb.Append("<tr class='reportHeading1' ><td colspan='2' align='right'>Total</td><td align='right'>" + String.Format("{0:0.00}", dTotal) + "</td></tr>");
        sb.Append("<tr><td colspan='3'>&nbsp;</td></tr>");
        // The remarks line appears only for a non-empty string; both callers pass either
        // string.Empty or the receipt's stored remarks.
        if (ReceiptRemarks != "")
            sb.Append("<tr><td colspan='3' align='left' valign='top' class='reportData2'>Remarks:" + HttpUtility.HtmlEncode(ReceiptRemarks) + "</td></tr>");

        AmountInWords.AmountInWords amntInWords = new AmountInWords.AmountInWords();
        sb.Append("<tr class='reportHeading2'><td colspan='3' align='left'>Rupees in words : " + amntInWords.ConvertIntoWords(dTotal) + "</td></tr>");
        sb.Append("<tr><td colspan='3'>&nbsp;</td></tr>");
        sb.Append("<tr class='reportHeading2' align='left'><td colspan='3'>Payment in form of ");
        // Maps the payment code to a label: CA Cash, DD Demand Draft, CH Cheque, CN Challan, CR
        // Card, OE On-Line, UP UPI; any other code prints no label.
        if (payMode == "CA")
        { sb.Append("Cash"); }
        else if (payMode == "DD")
        { sb.Append("Demand Draft "); }
        else if (payMode == "CH")
        { sb.Append("Cheque"); }
        else if (payMode == "CN")
        { sb.Append("Challan"); }
        else if (payMode == "CR")
        {
            sb.Append("Card");
        }
        else if (payMode == "OE")
        {
            sb.Append("On-Line");
        }else if(payMode=="UP")
            sb.Append("UPI");
        // Every non-cash code gets a number and date; DD, CH and CN get their own number label,
        // and all other codes, including an empty mode, fall to "Transaction No".
        if (payMode != "CA")
        {
            if (payMode == "DD")
            {
                sb.Append(" DD No:" + sbDDNo.ToString());
            }
            else if (payMode == "CH")
            {
                sb.Append(" Cheque No:" + sbDDNo.ToString());
            }
            else if (payMode == "CN")
            {
                sb.Append(" Challan No:" + sbDDNo.ToString());
            }
            else
            {

                sb.Append(" Transaction No:" + sbDDNo.ToString());
            }
            sb.Append(" Date: " + sbDDDate.ToString());
            // The branch is printed only for the paper instruments: draft, cheque and challan.
            if (payMode == "DD" || payMode == "CH" || payMode == "CN")
                sb.Append(" payable at:" + sbBranch.ToString());
        }
        sb.Append("</td></tr>");
        if (DueAmount > 0)
        {
            // The "#.00" format always keeps two decimals but drops a leading zero, so 1500 prints
            // as 1500.00 and 0.5 as .50.
            sb.Append("<tr class='reportHeading2'><td colspan='3' align='left'>Due Amount:&nbsp;" + DueAmount.ToString("#.00")+"</td></tr>");
        }
        sb.Append("<tr><td colspan='3' style='height:5mm'>&nbsp;</td></tr>");
        sb.Append("<tr><td colspan='3' align='center'>");
        sb.Append("<table width='100%' cellspacing='0' cellpadding='0'>");
        sb.Append("<tr class='reportHeading1'>");
        sb.Append("<td style='width:40%'>Signature of the student</td>");
        sb.Append("<td style='width:20%'>A.O</td>");
        sb.Append("<td style='width:20%'>Principal</td>");
        sb.Append("<td style='width:20%'>Cashier</td>");
        sb.Append("</tr>");
        sb.Append("</table>");
       sb.Append("</td></tr>");
        sb.Append("</table>");

        sb.Append("</td></tr>");

        sb.Append("</table>");

        return sb.ToString();
    }
}
