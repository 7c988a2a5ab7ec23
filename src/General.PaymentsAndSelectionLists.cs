/*
 * Builds HTML fragments as strings for a college administration web UI: a printable fee receipt, a
 * student's payments, refunds and dues report, and the dropdown lists for subjects, lab batches,
 * internal exams, departments, branches and semesters, plus a news ticker and a subject max-marks
 * and credits total. Most builders fetch rows through a CAPAdminDAL instance, loop over the
 * returned tables and append markup to a StringBuilder. Database text goes through HtmlText before
 * it is written into markup. The list builders assign the class-level objDal field on every call,
 * so concurrent calls on one General instance share and replace that field. ShowBranchAndYear and
 * ShowEmployeeBranchAndYear return two selects joined by a "~" that the caller splits on.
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
using AmountInWords;
using System.Web.Mail;
using NsCAPDAL;
using System.Net.Mail;
public partial class General
{
    public string ReceiptGeneration(string RollNo, string StudentName, string Semester, string Branch, string[] arrFeeNames, string[] arrAmounts, string ReceiptNo, string DOP)
    {
        StringBuilder SBlnk = new StringBuilder();
        // Running sum of the listed fee amounts. It feeds both the numeric total row and the
        // amount-in-words row.
        double totalAmount = 0;
        SBlnk.Append("<div id='tblReport'  style='display:none'>");
        SBlnk.Append("<table width='100%' cellspacing='2' cellpadding='2'>");
        // Three blank rows of top margin above the student details.
        for (int i = 0; i < 3; i++)
        {
            SBlnk.Append("<tr><td colspan='4'>&nbsp;</td></tr>");
        }
       
            string studentname = StudentName;
            // Each header row pairs a left value in column 2 with a right value in column 4.
            // Columns 1 and 3 stay empty, so the values sit in fixed positions on the printed
            // form.
            SBlnk.Append("<tr class='receiptData'><td style='width:15%'></td><td  align='left' style='width:50%'>" + HtmlText(studentname) + "</td><td style=width:25%'></td><td align='left'>"+HtmlText(ReceiptNo)+"</td></tr>");
            SBlnk.Append("<tr class='receiptData'><td></td><td align='left'>"+HtmlText(RollNo)+"</td><td></td><td align='left'>"+HtmlText(Branch)+"</td></tr>");
            SBlnk.Append("<tr class='receiptData'><td></td><td align='left'>"+HtmlText(Semester)+"</td><td></td><td align='left'>"+HtmlText(DOP)+"</td></tr>");
        SBlnk.Append("<tr><td colspan='4'>&nbsp;</td></tr>");
        SBlnk.Append("<tr><td colspan='4'>&nbsp;</td></tr>");
       
        SBlnk.Append("<tr><td colspan='4'>");
        SBlnk.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
        // Sizing row that sets the five column widths of the inner fee table: serial number,
        // spacer, fee name, amount and spacer.
        SBlnk.Append("<tr><td style='width:5%'></td><td style='width:5%'>&nbsp;</td><td style='width:45%'></td><td style='width:30%'></td><td>&nbsp;</td></tr>");
        
        //Content
        int i1 = 0;
        // The loop condition is i1 < Length-1, so rows are written for indices 0 through Length-2
        // and the final entry of arrFeeNames is not rendered. When the loop ends, i1 holds the
        // number of rows written.
        for (i1 = 0; i1 < arrFeeNames.Length-1; i1++)
        {
            double amount = Convert.ToDouble(arrAmounts[i1]);
            SBlnk.Append("<tr class='receiptData'>");
            SBlnk.Append("<td align='center'>" + Convert.ToString(i1 + 1) + "</td><td>&nbsp;</td>");
            SBlnk.Append("<td align='left'>" + HtmlText(arrFeeNames[i1]) + "</td>");
            // The "#.00" format always shows two decimals but drops a leading zero. For example,
            // 1500 gives "1500.00" and 0 gives ".00".
            SBlnk.Append("<td align='right'>" + amount.ToString("#.00") + "</td><td>&nbsp;</td>");
            SBlnk.Append("</tr>");
            totalAmount += amount;
        }

        //Fill remaining rows
        i1 = 11 - i1;
        // i1 now holds 11 minus the rows written, which pads the fee area to eleven rows. For
        // example, 4 fees give 7 blank rows. With more than 11 fees the count is negative and no
        // padding is added.
        for (; i1 > 0; i1--)
        {
            SBlnk.Append("<tr><td colspan='5'>&nbsp;</td></tr>");
        }
        SBlnk.Append("<tr class='reportData1'><td colspan='3'></td><td align='right'>" + totalAmount.ToString("#.00") + "</td><td>&nbsp;</td></tr>");
        SBlnk.Append("</table>");
        SBlnk.Append("</td></tr>");

        AmountInWords.AmountInWords converter = new AmountInWords.AmountInWords();
        // The double total is converted to decimal for the AmountInWords library, and its text is
        // placed in a left-floated div after a 30% empty spacer.
        SBlnk.Append("<tr class='reportData1'><td colspan='5'><div style='width:30%;float:left'></div><div style='float:left;text-align:left'>" + converter.ConvertIntoWords(Convert.ToDecimal(totalAmount)) + "</div></td></tr>");


        SBlnk.Append("</table></td></tr>");
        SBlnk.Append("</table>");

        SBlnk.Append("</div>");
        return SBlnk.ToString();
    }
    /// <summary>
    /// Renders a student's fee history from one DAL call. It expects exactly four tables: student
    /// info, payments, refunds and dues. A non-empty info string from the DAL is treated as an
    /// error message and shown instead. If the DataSet is null or has any other table count, the
    /// result is an empty string. With IncludeReportHead the tables are wrapped in a report div
    /// with a heading and narrowed to 90% width.
    /// </summary>
    public string StudentPaymentsAndDues(string RollNumber, bool IncludeReportHead)
    {
        StringBuilder SBlnk = new StringBuilder();
        CAPAdminDAL objDal = new CAPAdminDAL();
        string info = "";
        DataSet MyDataSet = objDal.ShowStudentFeepayments(RollNumber, out info);
        if (info == "")
        {
            if (MyDataSet != null && MyDataSet.Tables.Count == 4)
            {
                // Reads the first row unconditionally, so an empty info table throws here instead
                // of rendering.
                DataRow rdrInfo = MyDataSet.Tables[0].Rows[0];
                int Width = 100;
                if (IncludeReportHead)
                {
                    SBlnk.Append("<div id='tblReport' style='background-color:White'>");
                    SBlnk.Append(ReportHead("STUDENT FEES PAYMENT DETAILS", new string[] { "RollNo", "Name", "Branch", "Semester" }, new string[] { RollNumber, rdrInfo["StudentName"].ToString(), rdrInfo["Branch"].ToString(), rdrInfo["Semester"].ToString() }));
                    Width = 90;
                }
                SBlnk.Append("<table  border='1' cellspacing='0' cellpadding='2' width='" + Width + "%'>");
                SBlnk.Append("<tr class='reportHeading1' align='left'><td style='width:5%'>Sl.No</td><td style='width:25%'>Fee Type</td>");
                SBlnk.Append("<td style='width:25%'>Year</td><td style='width:15%'>Receipt.No</td><td style='width:10%'>Date</td><td align='right'>Amount</td>");
                SBlnk.Append("</tr>");
                int sno = 1;
                double Total = 0;
                // Keeps only payments with a positive amount and sorts them by PaidDate through
                // the DataTable.Select filter and sort expressions.
                DataRow[] Payments = MyDataSet.Tables[1].Select("Amount>0", "PaidDate");
                foreach (DataRow dr in Payments)
                {
                    SBlnk.Append("<tr class='reportData1' align='left'>");
                    SBlnk.Append("<td>" + sno + "</td>");
                    SBlnk.Append("<td>" + HtmlText(dr["FeeName"].ToString()) + "</td>");
                    SBlnk.Append("<td>" + HtmlText(dr["YearName"].ToString()) + "</td>");
                    SBlnk.Append("<td>" + HtmlText(dr["ReceiptNo"].ToString()) + "</td>");
                    SBlnk.Append("<td>" + HtmlText(dr["PaidDate"].ToString()) + "</td>");
                    double amount = Convert.ToDouble(dr["Amount"]);
                    Total += amount;
                    SBlnk.Append("<td align='right'>" + amount.ToString("#.00") + "</td>");
                    SBlnk.Append("</tr>");
                    sno++;
                }
                // "{0:0,0.00}" adds group separators and two decimals. For example, 12345.5 gives
                // "12,345.50".
                SBlnk.Append("<tr class='reportHeading1'><td align='right' colspan='5'>Total</td><td align='right'>" + string.Format("{0:0,0.00}",Total) + "</td></tr>");
                SBlnk.Append("</table>");
                DataTable RefundDetails = MyDataSet.Tables[2];
                
                //If refunds found...
                if (RefundDetails.Rows.Count > 0)
                {

                    SBlnk.Append("<br/><table width='" + Width + "%' border='1' cellspacing='0'>");
                    SBlnk.Append("<tr class='reportHeading1' align='left'><td colspan='6'>Refund.Amount(s)</td></tr>");

                    SBlnk.Append("<tr class='reportHeading1'><td style='width:5%'>Sl.No</td><td style='width:25%' align='left'>Fee Name</td><td style='width:25%' align='left'>Year</td>");
                    SBlnk.Append("<td style='width:15%' align='right'>Commit.Amount</td><td align='right' style='width:10%'>Paid Amount</td><td align='right'>Refund.Amount</td></tr>");
                    foreach (DataRow dr in RefundDetails.Rows)
                    {
                        SBlnk.Append("<tr class='reportData1'>");
                        // sno is not reset here, so refund serial numbers continue from the last
                        // payment number. For example, after 3 payments the first refund is
                        // numbered 4.
                        SBlnk.Append("<td>" + sno + "</td>");
                        SBlnk.Append("<td align='left'>" + HtmlText(dr["FeeName"].ToString()) + "</td>");
                        SBlnk.Append("<td align='left'>" + HtmlText(dr["YearName"].ToString()) + "</td>");
                        double tValue = Convert.ToDouble(dr["Amount"]);
                        SBlnk.Append("<td align='right'>" + tValue.ToString("#.00") + "</td>");
                        tValue = Convert.ToDouble(dr["AmountPaid"]);
                        SBlnk.Append("<td align='right'>" + tValue.ToString("#.00") + "</td>");
                        tValue = Convert.ToDouble(dr["RefundAmount"]);
                        SBlnk.Append("<td align='right'>" + tValue.ToString("#.00") + "</td>");
                        SBlnk.Append("</tr>");
                        sno++;
                    }
                    SBlnk.Append("</table>");


                }
                DataTable DuesDetails = MyDataSet.Tables[3];
                if (DuesDetails.Rows.Count > 0)
                {
                    SBlnk.Append("<br/><table width='" + Width + "%'  border='1' cellspacing='0'>");
                    SBlnk.Append("<tr class='reportHeading1'><td colspan='6' align='left'>FEE DUES</td></tr>");
                    SBlnk.Append("<tr class='reportHeading1'><td style='width:5%'>Sl.No</td>");
                    SBlnk.Append("<td style='width:30%' align='left'>Fee Name</td><td style='width:20%' align='left'>Year</td>");
                    SBlnk.Append("<td style='width:15%' align='right'>Commit.Amount</td><td style='width:15%' align='right'>Paid.Amount</td><td align='right'>Balance</td></tr>");
                    // The dues section restarts numbering at 1 and reuses Total as the balance
                    // sum, after the payments total has already been written.
                    sno = 1;
                    Total = 0;
                    double tCommit = 0, tPaid = 0;
                    foreach (DataRow dr in DuesDetails.Rows)
                    {
                        SBlnk.Append("<tr class='reportData1'>");
                        SBlnk.Append("<td>" + sno + "</td>");
                        SBlnk.Append("<td align='left'>" + HtmlText(dr["FeeName"].ToString()) + "</td>");
                        SBlnk.Append("<td align='left'>" + HtmlText(dr["YearName"].ToString()) + "</td>");
                        SBlnk.Append("<td align='right'>" + string.Format("{0:0.00}", dr["Amount"]) + "</td>");
                        SBlnk.Append("<td align='right'>" + string.Format("{0:0.00}", dr["AmountPaid"]) + "</td>");
                        SBlnk.Append("<td align='right'>" + string.Format("{0:0.00}", dr["BalanceAmount"]) + "</td>");
                        tCommit += Convert.ToDouble(dr["Amount"]);
                        tPaid += Convert.ToDouble(dr["AmountPaid"]);
                        Total += Convert.ToDouble(dr["BalanceAmount"]);
                        SBlnk.Append("</tr>");
                        sno++;

                    }
                    SBlnk.Append("<tr class='reportHeading1'><td colspan='3' align='right'>Totals</td>");
                    SBlnk.Append("<td align='right'>" + string.Format("{0:0,0.00}", tCommit) + "</td>");
                    SBlnk.Append("<td align='right'>" + string.Format("{0:0,0.00}", tPaid) + "</td>");
                    SBlnk.Append("<td align='right'>" + string.Format("{0:0,0.00}", Total) + "</td></tr>");
                    SBlnk.Append("</table>");

                }

                //Show close and print buttons when reportHead=true only
                if (IncludeReportHead)
                {
                    SBlnk.Append("</div>");
                    // After all sections, sno is greater than 1 exactly when at least one payment,
                    // refund or due row was written, so the close and print buttons appear only
                    // for a non-empty report. The script passed in clears divReport and resizes
                    // the iframe when the report is closed.
                    if (sno > 1)
                    {
                        SBlnk.Append("<br/>" + AppendUtilityButtons(true, "divReport.innerHTML='';ResizeIFrame();"));
                    }
                }
            }
        }
        else
        {
            SBlnk.Append("<span class='style24'>" + info + "</span>");
        }
        return SBlnk.ToString();
    }
    /// <summary>
    /// Converts any value, including a DataRow cell, to a string and HTML-encodes it, so characters
    /// such as &amp;, &lt; and &gt; cannot break the surrounding markup. Convert.ToString gives an
    /// empty string for null.
    /// </summary>
    private static string HtmlText(object value)
    {
        return HttpUtility.HtmlEncode(Convert.ToString(value));
    }
    /// <summary>
    /// Formats the first day of the given month in year 1900 with the current culture. For example,
    /// 3 gives "Mar" or "March" in an English culture. A month outside 1–12 makes the DateTime
    /// constructor throw ArgumentOutOfRangeException.
    /// </summary>
    public static string GetMonthName(int month, bool abbrev)
    {
        DateTime dt = new DateTime(1900, month, 1);
        if (abbrev) return dt.ToString("MMM");
        else return dt.ToString("MMMM");
    }
    /// <summary>
    /// Builds the ddlSubject select. Each option's value is SubjectId, its title is SubjectType and
    /// its text is either SubjectName or ShortForm. When CourseId is 0 or less, no lookup is made
    /// and the select holds only the optional "-Select-" placeholder, or nothing.
    /// </summary>
    public string ShowSubjects(int CourseId, int BranchId, int SemesterId, bool TextAsSubjectName,bool IsDefaultSelect)
    {
        StringBuilder sbSubject = new StringBuilder();
        //Code to show subjects
        objDal = new CAPAdminDAL();
        sbSubject.Append("<select id='ddlSubject'>");
        if (IsDefaultSelect)
            sbSubject.Append("<option value='0'>-Select-</option>");
        if (CourseId > 0)
        {
            DataTable Subjects = objDal.GetSubjects(CourseId, BranchId, SemesterId);
            foreach (DataRow rdrSubject in Subjects.Rows)
            {
                sbSubject.Append("<option value='" + HtmlText(rdrSubject["SubjectId"]) + "' title='" + HtmlText(rdrSubject["SubjectType"]) + "'>");
                if (TextAsSubjectName)
                {
                    sbSubject.Append(HtmlText(rdrSubject["SubjectName"].ToString()));
                }
                else
                {
                    sbSubject.Append(HtmlText(rdrSubject["ShortForm"].ToString()));
                }
                sbSubject.Append("</option>");
            }
        }
        sbSubject.Append("</select>");
        return sbSubject.ToString();
    }
    /// <summary>
    /// Same as the plain overload, but adds an onchange handler inserted into single quotes, so the
    /// handler text must not contain a single quote. The placeholder reads "-Select Subject-".
    /// </summary>
    public string ShowSubjects(int CourseId, int BranchId, int SemesterId, bool TextAsSubjectName, string OnChangeMethod, bool IsDefaultSelect)
    {
        StringBuilder sbSubject = new StringBuilder();
        //Code to show subjects
        objDal = new CAPAdminDAL();
        sbSubject.Append("<select id='ddlSubject' onchange='" + OnChangeMethod + "'>");
        if (IsDefaultSelect)
            sbSubject.Append("<option value='0'>-Select Subject-</option>");
        if (CourseId > 0)
        {
            DataTable Subjects = objDal.GetSubjects(CourseId, BranchId, SemesterId);
            foreach (DataRow rdrSubject in Subjects.Rows)
            {
                sbSubject.Append("<option value='" + HtmlText(rdrSubject["SubjectId"]) + "' title='"+HtmlText(rdrSubject["SubjectType"])+"'>");
                if (TextAsSubjectName)
                {
                    sbSubject.Append(HtmlText(rdrSubject["SubjectName"].ToString()));
                }
                else
                {
                    sbSubject.Append(HtmlText(rdrSubject["ShortForm"].ToString()));
                }
                sbSubject.Append("</option>");
            }
        }
        sbSubject.Append("</select>");
        return sbSubject.ToString();
    }
    /// <summary>
    /// Same as the onchange overload, but passes Regulation through to the DAL subject query to
    /// narrow the list. The placeholder reads "-Select-".
    /// </summary>
    public string ShowSubjects(int CourseId, int BranchId, int SemesterId, bool TextAsSubjectName, string OnChangeMethod,bool IsDefaultSelect, string Regulation)
    {
        StringBuilder sbSubject = new StringBuilder();
        //Code to show subjects
        objDal = new CAPAdminDAL();
        sbSubject.Append("<select id='ddlSubject' onchange='" + OnChangeMethod + "'>");
        if (IsDefaultSelect)
            sbSubject.Append("<option value='0'>-Select-</option>");
        if (CourseId > 0)
        {
            DataTable Subjects = objDal.GetSubjects(CourseId, BranchId, SemesterId,Regulation);
            foreach (DataRow rdrSubject in Subjects.Rows)
            {
                sbSubject.Append("<option value='" + HtmlText(rdrSubject["SubjectId"]) + "' title='" + HtmlText(rdrSubject["SubjectType"]) + "'>");
                if (TextAsSubjectName)
                {
                    sbSubject.Append(HtmlText(rdrSubject["SubjectName"].ToString()));
                }
                else
                {
                    sbSubject.Append(HtmlText(rdrSubject["ShortForm"].ToString()));
                }
                sbSubject.Append("</option>");
            }
        }
        sbSubject.Append("</select>");
        return sbSubject.ToString();
    }
    /// <summary>
    /// Renders a ddlBatch select only when the lab section has more than one batch. The result is
    /// an empty string when there are no rows or just one batch, and an error text when the DAL
    /// returns null. Options are numbered 1..NoOfBatches, with -1 for the placeholder, whose label
    /// is DefaultValue wrapped in dashes.
    /// </summary>
    public string ShowBatches(int CourseId, int BranchId, int SemesterId, int Section,string DefaultValue)
    {
        StringBuilder sbBatch = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetLabBatches(CourseId,BranchId,SemesterId,Section);
        if (dt != null)
        {
            if (dt.Rows.Count > 0)
            {
                // Only the first row's NoOfBatches is used. Convert.ToInt16 throws when the value
                // exceeds the short range.
                int NoOfBatches = Convert.ToInt16(dt.Rows[0]["NoOfBatches"]);
                if (NoOfBatches > 1)
                {
                    sbBatch.Append("<select id='ddlBatch'><option value='-1'>-" + DefaultValue + "-</option>");
                    for (int i = 1; i <= NoOfBatches; i++)
                    {
                        sbBatch.Append("<option value='" + i + "'>Batch " + i + "</option>");
                    }
                    sbBatch.Append("</select>");
                }
            }
        }
        else
        {
            sbBatch.Append("Sorry, error while getting batches..");
        }
        return sbBatch.ToString();
    }
    /// <summary>
    /// Same as the other ShowBatches overload, but adds an onchange handler inside single quotes on
    /// the ddlBatch select.
    /// </summary>
    public string ShowBatches(int CourseId, int BranchId, int SemesterId, int Section, string DefaultValue,string OnChangeMethod)
    {
        StringBuilder sbBatch = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetLabBatches(CourseId, BranchId, SemesterId, Section);
        if (dt != null)
        {
            if (dt.Rows.Count > 0)
            {
                int NoOfBatches = Convert.ToInt16(dt.Rows[0]["NoOfBatches"]);
                if (NoOfBatches > 1)
                {
                    sbBatch.Append("<select id='ddlBatch' onchange='"+OnChangeMethod+"'><option value='-1'>-" + DefaultValue + "-</option>");
                    for (int i = 1; i <= NoOfBatches; i++)
                    {
                        sbBatch.Append("<option value='" + i + "'>Batch " + i + "</option>");
                    }
                    sbBatch.Append("</select>");
                }
            }
        }
        else
        {
            sbBatch.Append("Sorry, error while getting batches..");
        }
        return sbBatch.ToString();
    }
    /// <summary>
    /// Builds the ddlExam select with a -1 "Select" placeholder. Options are added only when
    /// CourseId is positive and the DAL returns a DataSet. Indexing Tables[0] assumes the set has
    /// at least one table.
    /// </summary>
    public string ShowInternalExams(int CourseId,int SemesterId)
    {
        StringBuilder sbExam = new StringBuilder();
        //Following code block is to get the exams internal
        sbExam.Append("<select id='ddlExam'><option value='-1'>Select</option>");
        if (CourseId > 0)
        {
            DataSet ds = new DataSet();
            objDal = new CAPAdminDAL();
            ds = objDal.GetInternalExams(CourseId,SemesterId);
            if (ds != null)
            {
                if (ds.Tables[0] != null)
                {
                    foreach (DataRow rdr in ds.Tables[0].Rows)
                    {
                        sbExam.Append("<option value='" + HtmlText(rdr["ExamId"]) + "'>" + HtmlText(rdr["ExamName"]) + "</option>");
                    }
                }
            }
        }
        sbExam.Append("</select>");
        return sbExam.ToString();

    }
    /// <summary>
    /// Same as the two-argument overload, but adds an onchange handler inside single quotes.
    /// </summary>
    public string ShowInternalExams(int CourseId, int SemesterId,string OnChangeMethod)
    {
        StringBuilder sbExam = new StringBuilder();
        //Following code block is to get the exams internal
        sbExam.Append("<select id='ddlExam' onchange='"+OnChangeMethod+"'><option value='-1'>Select</option>");
        if (CourseId > 0)
        {
            DataSet ds = new DataSet();
            objDal = new CAPAdminDAL();
            ds = objDal.GetInternalExams(CourseId, SemesterId);
            if (ds != null)
            {
                if (ds.Tables[0] != null)
                {
                    foreach (DataRow rdr in ds.Tables[0].Rows)
                    {
                        sbExam.Append("<option value='" + HtmlText(rdr["ExamId"]) + "'>" + HtmlText(rdr["ExamName"]) + "</option>");
                    }
                }
            }
        }
        sbExam.Append("</select>");
        return sbExam.ToString();

    }
    /// <summary>
    /// Returns a builder holding the ddlDept select, where value 0 means all departments. When
    /// CourseId is 0 or less, or the table is null, only the "-All-" option is present.
    /// </summary>
    public StringBuilder ShowDepartmentsByCourse(int CourseId)
    {
        StringBuilder SBMarks = new StringBuilder();
        SBMarks.Append("<select id='ddlDept'><option value='0'>-All-</option>");
        if (CourseId > 0)
        {
            objDal = new CAPAdminDAL();
            DataTable Dept = objDal.GetDepartmentsByCourse(CourseId);
            if (Dept != null)
            {
                foreach (DataRow rdr in Dept.Rows)
                {
                    SBMarks.Append("<option value='" + HtmlText(rdr["DepartmentId"]) + "'>");
                    SBMarks.Append(HtmlText(rdr["DepartmentName"]) + "</option>");
                }
            }
        }
        SBMarks.Append("</select>");
        return SBMarks;
    }
    /// <summary>
    /// Writes the ddlBranch select, where 0 means all, then "~", then the ddlSemester select, where
    /// -1 means all, from tables 0 and 1 of one DataSet. When the DataSet is null the builder is
    /// empty and contains no "~", so a caller splitting on it gets a single empty part.
    /// </summary>
    public StringBuilder ShowBranchAndYear(int CourseId)
    {
        StringBuilder SBMarks = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataSet ds = objDal.GetBranches(CourseId);
        if (ds != null)
        {
            DataTable dtBranches = ds.Tables[0];
            DataTable dtSemesters = ds.Tables[1];
            SBMarks.Append("<select id='ddlBranch'><option value='0'>-All-</option>");
            foreach (DataRow rdr in dtBranches.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["BranchId"]) + "'>" + HtmlText(rdr["BranchName"]) + "</option>");
            }
            SBMarks.Append("</select>~");
            SBMarks.Append("<select id='ddlSemester'><option value='-1'>-All-</option>");
            foreach (DataRow rdr in dtSemesters.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["SemesterId"]) + "'>" + HtmlText(rdr["SemesterName"]) + "</option>");
            }
            SBMarks.Append("</select>");
        }
        return SBMarks;
    }
    /// <summary>
    /// Same as the one-argument overload, but suffixes both ids with "_" plus IdExtension. For
    /// example, "2" gives ddlBranch_2 and ddlSemester_2, so several pairs can exist on one page.
    /// </summary>
    public StringBuilder ShowBranchAndYear( int CourseId,string IdExtension)
    {
        StringBuilder SBMarks = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataSet ds = objDal.GetBranches(CourseId);
        if (ds != null)
        {
            DataTable dtBranches = ds.Tables[0];
            DataTable dtSemesters = ds.Tables[1];
            SBMarks.Append("<select id='ddlBranch_"+IdExtension+"'><option value='0'>-All-</option>");
            foreach (DataRow rdr in dtBranches.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["BranchId"]) + "'>" + HtmlText(rdr["BranchName"]) + "</option>");
            }
            SBMarks.Append("</select>~");
            SBMarks.Append("<select id='ddlSemester_" + IdExtension + "'><option value='-1'>-All-</option>");
            
                foreach (DataRow rdr in dtSemesters.Rows)
                {
                    SBMarks.Append("<option value='" + HtmlText(rdr["SemesterId"]) + "'>" + HtmlText(rdr["SemesterName"]) + "</option>");
                }
            }
        return SBMarks;
    }
    /// <summary>
    /// An empty handler string leaves out the onchange attribute. Otherwise the handler is placed
    /// inside single quotes.
    /// </summary>
    public StringBuilder ShowBranchAndYear(int CourseId,string BranchOnChangeMethod,string SemesterOnChangeMethod)
    {
        StringBuilder SBMarks = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataSet ds = objDal.GetBranches(CourseId);
        if (ds != null)
        {
            DataTable dtBranches = ds.Tables[0];
            DataTable dtSemesters = ds.Tables[1];
            if (BranchOnChangeMethod == "")
                SBMarks.Append("<select id='ddlBranch'><option value='0'>-All-</option>");
            else
                SBMarks.Append("<select id='ddlBranch' onchange='" + BranchOnChangeMethod + "'><option value='0'>-All-</option>");
            foreach (DataRow rdr in dtBranches.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["BranchId"]) + "'>" + HtmlText(rdr["BranchName"]) + "</option>");
            }
            SBMarks.Append("</select>~");
            if (SemesterOnChangeMethod == "")
                SBMarks.Append("<select id='ddlSemester'><option value='-1'>-All-</option>");
            else
                SBMarks.Append("<select id='ddlSemester' onchange='" + SemesterOnChangeMethod + "'><option value='-1'>-All-</option>");
            foreach (DataRow rdr in dtSemesters.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["SemesterId"]) + "'>" + HtmlText(rdr["SemesterName"]) + "</option>");
            }
            SBMarks.Append("</select>");
        }
        return SBMarks;
    }
    /// <summary>
    /// Combines id suffixing with optional handlers. Here handlers are wrapped in double quotes, so
    /// they may contain single quotes but not double quotes.
    /// </summary>
    public StringBuilder ShowBranchAndYear(int CourseId,string IdExtension,string BranchOnChangeMethod,string SemesterOnChangeMethod)
    {
        StringBuilder SBMarks = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataSet ds = objDal.GetBranches(CourseId);
        if (ds != null)
        {
            DataTable dtBranches = ds.Tables[0];
            DataTable dtSemesters = ds.Tables[1];
            if (BranchOnChangeMethod == "")
                SBMarks.Append("<select id='ddlBranch_" + IdExtension + "'><option value='0'>-All-</option>");
            else
                SBMarks.Append("<select id='ddlBranch_" + IdExtension + "' onchange=\"" + BranchOnChangeMethod + "\"><option value='0'>-All-</option>");
            foreach (DataRow rdr in dtBranches.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["BranchId"]) + "'>" + HtmlText(rdr["BranchName"]) + "</option>");
            }
            SBMarks.Append("</select>~");
            if (SemesterOnChangeMethod == "")
                SBMarks.Append("<select id='ddlSemester_" + IdExtension + "'><option value='-1'>-All-</option>");
            else
                SBMarks.Append("<select id='ddlSemester_" + IdExtension + "' onchange=\"" + SemesterOnChangeMethod + "\"><option value='-1'>-All-</option>");
            foreach (DataRow rdr in dtSemesters.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["SemesterId"]) + "'>" + HtmlText(rdr["SemesterName"]) + "</option>");
            }
        }
        return SBMarks;
    }
    /// <summary>
    /// Same layout as the suffixed ShowBranchAndYear, but the lists come from
    /// GetUserBranchesAndSemesters, called with EmployeeId first and CourseId second. Handlers are
    /// wrapped in single quotes.
    /// </summary>
    public StringBuilder ShowEmployeeBranchAndYear(int CourseId, string IdExtension, string BranchOnChangeMethod, string SemesterOnChangeMethod,int EmployeeId)
    {
        StringBuilder SBMarks = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataSet ds = objDal.GetUserBranchesAndSemesters(EmployeeId,CourseId);
        if (ds != null)
        {
            DataTable dtBranches = ds.Tables[0];
            DataTable dtSemesters = ds.Tables[1];
            if (BranchOnChangeMethod == "")
                SBMarks.Append("<select id='ddlBranch_" + IdExtension + "'><option value='0'>-All-</option>");
            else
                SBMarks.Append("<select id='ddlBranch_" + IdExtension + "' onchange='" + BranchOnChangeMethod + "'><option value='0'>-All-</option>");
            foreach (DataRow rdr in dtBranches.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["BranchId"]) + "'>" + HtmlText(rdr["BranchName"]) + "</option>");
            }
            SBMarks.Append("</select>~");
            if (SemesterOnChangeMethod == "")
                SBMarks.Append("<select id='ddlSemester_" + IdExtension + "'><option value='-1'>-All-</option>");
            else
                SBMarks.Append("<select id='ddlSemester_" + IdExtension + "' onchange='" + SemesterOnChangeMethod + "'><option value='-1'>-All-</option>");
            foreach (DataRow rdr in dtSemesters.Rows)
            {
                SBMarks.Append("<option value='" + HtmlText(rdr["SemesterId"]) + "'>" + HtmlText(rdr["SemesterName"]) + "</option>");
            }
        }
        return SBMarks;
    }
    /// <summary>
    /// Static helper that joins every event description into one scrolling marquee, alternating red
    /// and blue text per item. It returns an empty string when the table is null or empty. It reads
    /// HttpContext.Current, so it needs an active web request.
    /// </summary>
    public static string getNewsAndEvents()
    {

        CAPAdminDAL objDal = new CAPAdminDAL();
        DataTable dt = objDal.GetNewsEvents();
        StringBuilder sb = new StringBuilder();
        if (dt != null && dt.Rows.Count>0)
        {

            StringBuilder sbNews = new StringBuilder();
            string color = "Red";
            foreach (DataRow dr in dt.Rows)
            {
                // Each entry is passed through Server.HtmlDecode and followed by ", ". The
                // trailing separator is removed after the loop.
                sbNews.Append(System.Web.HttpContext.Current.Server.HtmlDecode("<span style='color:" + color + "'>" + dr["EventDesc"].ToString() + "</span>") + ", ");
                color = color == "Red" ? "Blue" : "Red";
            }
            sb.Append("<marquee scrolldelay='150' truespeed='truespeed' >");
            // Trim removes the final space, then TrimEnd(',') removes the last comma. For example,
            // "A, B, " becomes "A, B".
            sb.Append(sbNews.ToString().Trim().TrimEnd(','));
            sb.Append("</marquee>");
            return sb.ToString();
        }
        return "";
    }
    /// <summary>
    /// Returns { total max marks, total credits } for the distinct subjects that appear in DtMarks.
    /// A subject found in DtSubjects whose type is not "Z" adds its credits and internal plus
    /// external max marks. Any other subject, type "Z" or not found, replaces drElective, and after
    /// the loop only the last such lookup is scaled by noofelectivesubjects. For example, two
    /// regular subjects with 3 credits and 30+70 marks, plus a Z subject with 2 electives, 3
    /// credits and 25+75 marks, give {400, 12}.
    /// </summary>
    public double[] ExamTotalMaxMarks(DataTable DtMarks, DataTable DtMaxMarks, DataTable DtSubjects)
    {
        double[] Totals = new double[2];
        double TMaxMarks = 0;
        double TotalCredits = 0;
        DataView dv = DtMarks.DefaultView;
        // ToTable(true, ...) returns only distinct SubjectId values, so a subject with many mark
        // rows is counted once.
        DataTable dtSubId = dv.ToTable(true, "SubjectId");
        DataRow[] drElective = null;
        foreach (DataRow rdrSub in dtSubId.Rows)
        {
            DataRow[] drSelected = DtSubjects.Select("SubjectId=" + rdrSub["SubjectId"].ToString());
            if (drSelected.Length > 0 && drSelected[0]["subjecttype"].ToString() != "Z")
            {
                char subType = Convert.ToChar(drSelected[0]["SubjectType"]);
                TotalCredits += Convert.ToDouble(drSelected[0]["Credits"]);
                TMaxMarks += (Convert.ToDouble(drSelected[0]["intmaxmarks"]) + Convert.ToDouble(drSelected[0]["extmaxmarks"]));
            }
            else
            {
                // A missing subject also lands here and sets drElective to an empty array, which
                // the length check after the loop then skips.
                drElective = DtSubjects.Select("subjectid=" + rdrSub["subjectid"].ToString());
            }

        }
        if (drElective != null && drElective.Length > 0)
        {
            int NoOfElectives = Convert.ToInt16(drElective[0]["noofelectivesubjects"]);
            // Elective credits are added even when NoOfElectives is 0, which adds nothing. Marks
            // are added only for a positive count.
            TotalCredits += (NoOfElectives) * Convert.ToInt16(drElective[0]["credits"]);
            if (NoOfElectives > 0)
            {
                TMaxMarks += (NoOfElectives) * (Convert.ToDouble(drElective[0]["intmaxmarks"]) + Convert.ToDouble(drElective[0]["extmaxmarks"]));
            }
        }
        Totals[0] = TMaxMarks;
        Totals[1] = TotalCredits;
        return Totals;
    }



}
