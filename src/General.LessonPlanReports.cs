/*
 * Builds HTML fragments for lesson plans from data fetched through CAPEmpDAL, returning markup
 * strings rather than writing to a response. ShowLessonPlanReport reads one lesson plan detail
 * row, HTML-encodes every column, and lays it out as a numbered, read-only report inside a hidden
 * div. ShowLessonPlanNew reads a list of planned sessions and renders an editable grid with
 * checkboxes, text inputs, textareas and Save, Cancel and optional Delete buttons whose onclick
 * handlers call client-side script functions. Both methods first replace the class's objEmp field
 * with a new CAPEmpDAL, so each call leaves that field pointing at the instance it just created.
 */
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using NsCAPDAL;


public partial class General
{

    /// <summary>
    /// Queries the lesson plan detail for one subject, session and section, then appends the whole
    /// report as one string. Only the first returned row is used. If the query returns no rows,
    /// every value stays an empty string and the full report skeleton is still produced with blank
    /// cells, so callers always get the same structure back.
    /// </summary>
    public string ShowLessonPlanReport(int SubjectId, int SessionId, string SubjectName, int SectionId)
    {
        objEmp = new CAPEmpDAL();
        // The fourth argument is passed as the literal true. The column names read below must
        // match what getLPDetails returns, or the DataRow indexer throws.
        DataTable dt = objEmp.getLPDetails(SubjectId, SessionId, SectionId, true);

        // Every field defaults to an empty string so the HTML built later can concatenate them
        // without null checks when the query finds nothing.
        string Unit = "";
        string Chapter = "";
        string Part = "";
        string Introduction = "";
        string KA = "";
        string KB = "";
        string KC = "";
        string KD = "";
        string KE = "";
        string KF = "";
        string HO = "";
        string VA = "";
        string PP = "";
        string BL1_Sec1 = "";
        string BL1_Sec2 = "";
        string BL1_Sec3 = "";
        string BL1_Pages = "";
        string BL2_Sec1 = "";
        string BL2_Sec2 = "";
        string BL2_Sec3 = "";
        string BL2_Pages = "";
        string JL1_Sec1 = "";
        string JL1_Sec2 = "";
        string JL1_Sec3 = "";
        string JL1_Pages = "";
        string JL2_Sec1 = "";
        string JL2_Sec2 = "";
        string JL2_Sec3 = "";
        string JL2_Pages = "";
        string IL1_Sec1 = "";
        string IL1_Sec2 = "";
        string IL1_Sec3 = "";
        string IL1_Pages = "";
        string IL2_Sec1 = "";
        string IL2_Sec2 = "";
        string IL2_Sec3 = "";
        string IL2_Pages = "";
        string HomeWork = "";
        string CRQA = "";
        string CRQB = "";
        string CRQC = "";
        string CRQD = "";
        string CRQE = "";
        string CRQF = "";
        string CRQG = "";
        string CRQH = "";
        string CRQI = "";


        // Only row 0 is read; any further rows returned for the same subject, session and section
        // are ignored.
        if (dt.Rows.Count > 0)
        {
            DataRow dr = dt.Rows[0];
            // Each column is converted with ToString, which turns a DBNull into an empty string,
            // and then HTML-encoded so stored text is shown literally instead of being parsed as
            // markup. Every value is encoded once here and inserted raw further down, so encoding
            // again later would double-escape it.
            Unit = HttpUtility.HtmlEncode(dr["Unit"].ToString());
            Chapter = HttpUtility.HtmlEncode(dr["Chapter"].ToString());
            Part = HttpUtility.HtmlEncode(dr["Part"].ToString());
            Introduction = HttpUtility.HtmlEncode(dr["Introduction"].ToString());
            KA = HttpUtility.HtmlEncode(dr["KA"].ToString());
            KB = HttpUtility.HtmlEncode(dr["KB"].ToString());
            KC = HttpUtility.HtmlEncode(dr["KC"].ToString());
            KD = HttpUtility.HtmlEncode(dr["KD"].ToString());
            KE = HttpUtility.HtmlEncode(dr["KE"].ToString());
            KF = HttpUtility.HtmlEncode(dr["KF"].ToString());
            HO = HttpUtility.HtmlEncode(dr["HO"].ToString());
            VA = HttpUtility.HtmlEncode(dr["VA"].ToString());
            PP = HttpUtility.HtmlEncode(dr["PP"].ToString());

            BL1_Sec1 = HttpUtility.HtmlEncode(dr["BL1_Sec1"].ToString());
            BL1_Sec2 = HttpUtility.HtmlEncode(dr["BL1_Sec2"].ToString());
            BL1_Sec3 = HttpUtility.HtmlEncode(dr["BL1_Sec3"].ToString());
            // The page-count columns are named without an underscore (BL1Pages, BL2Pages, and
            // likewise JL and IL), unlike the Sec columns. Renaming either set must keep these
            // lookups in step.
            BL1_Pages = HttpUtility.HtmlEncode(dr["BL1Pages"].ToString());
            BL2_Sec1 = HttpUtility.HtmlEncode(dr["BL2_Sec1"].ToString());
            BL2_Sec2 = HttpUtility.HtmlEncode(dr["BL2_Sec2"].ToString());
            BL2_Sec3 = HttpUtility.HtmlEncode(dr["BL2_Sec3"].ToString());
            BL2_Pages = HttpUtility.HtmlEncode(dr["BL2Pages"].ToString());

            JL1_Sec1 = HttpUtility.HtmlEncode(dr["JL1_Sec1"].ToString());
            JL1_Sec2 = HttpUtility.HtmlEncode(dr["JL1_Sec2"].ToString());
            JL1_Sec3 = HttpUtility.HtmlEncode(dr["JL1_Sec3"].ToString());
            JL1_Pages = HttpUtility.HtmlEncode(dr["JL1Pages"].ToString());
            JL2_Sec1 = HttpUtility.HtmlEncode(dr["JL2_Sec1"].ToString());
            JL2_Sec2 = HttpUtility.HtmlEncode(dr["JL2_Sec2"].ToString());
            JL2_Sec3 = HttpUtility.HtmlEncode(dr["JL2_Sec3"].ToString());
            JL2_Pages = HttpUtility.HtmlEncode(dr["JL2Pages"].ToString());

            IL1_Sec1 = HttpUtility.HtmlEncode(dr["IL1_Sec1"].ToString());
            IL1_Sec2 = HttpUtility.HtmlEncode(dr["IL1_Sec2"].ToString());
            IL1_Sec3 = HttpUtility.HtmlEncode(dr["IL1_Sec3"].ToString());
            IL1_Pages = HttpUtility.HtmlEncode(dr["IL1Pages"].ToString());
            IL2_Sec1 = HttpUtility.HtmlEncode(dr["IL2_Sec1"].ToString());
            IL2_Sec2 = HttpUtility.HtmlEncode(dr["IL2_Sec2"].ToString());
            IL2_Sec3 = HttpUtility.HtmlEncode(dr["IL2_Sec3"].ToString());
            IL2_Pages = HttpUtility.HtmlEncode(dr["IL2Pages"].ToString());

            HomeWork = HttpUtility.HtmlEncode(dr["HomeWork"].ToString());
            CRQA = HttpUtility.HtmlEncode(dr["CRQA"].ToString());
            CRQB = HttpUtility.HtmlEncode(dr["CRQB"].ToString());
            CRQC = HttpUtility.HtmlEncode(dr["CRQC"].ToString());
            CRQD = HttpUtility.HtmlEncode(dr["CRQD"].ToString());
            CRQE = HttpUtility.HtmlEncode(dr["CRQE"].ToString());
            CRQF = HttpUtility.HtmlEncode(dr["CRQF"].ToString());
            CRQG = HttpUtility.HtmlEncode(dr["CRQG"].ToString());
            CRQH = HttpUtility.HtmlEncode(dr["CRQH"].ToString());
            CRQI = HttpUtility.HtmlEncode(dr["CRQI"].ToString());

        }


        // All markup goes into one StringBuilder in reading order, and the element nesting depends
        // on the exact sequence of opening and closing tags below.
        StringBuilder sbReport = new StringBuilder();




        // The outer div has id tblReport and display:none, so the report is emitted hidden and
        // stays invisible until its style is changed.
        sbReport.Append("<div id='tblReport' style='display:none;background-color:White'>");
        sbReport.Append("<table width='95%' cellspacing='0' cellpadding='3' style='border-collapse:collapse;border-style:solid;border-width:1px;border-color:Black'>");
        sbReport.Append("<tr>");
        // SubjectName comes from the caller rather than the data row, so it is encoded here
        // separately.
        sbReport.Append("<td colspan='4' align='center' class='reportHeading2WithBackground'>LESSON PLAN (" + HttpUtility.HtmlEncode(SubjectName) + ")</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        // This spacer row fixes the three column widths, 5%, 17% and 78% across two columns, which
        // the colspan rows below rely on.
        sbReport.Append("<td width='5%'>&nbsp;</td>");
        sbReport.Append("<td width='17%'>&nbsp;</td>");
        sbReport.Append("<td  width='78%'colspan='2'>&nbsp;</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder' align='center'>1</td>");
        sbReport.Append("<td class='cellBorder'><strong>Session</strong></td>");
        // The row labelled Session displays the Unit column value.
        sbReport.Append("<td colspan='2' class='cellBorder'>" + Unit + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder' align='center'>2</td>");
        sbReport.Append("<td class='cellBorder'><strong>Chapter</strong></td>");
        sbReport.Append("<td colspan='2' class='cellBorder'><strong>" + Chapter + "</strong></td>");
        sbReport.Append("</tr>");

        sbReport.Append("<tr  align='left'>");
        sbReport.Append("<td class='cellBorder' align='center'>3</td>");
        sbReport.Append("<td class='cellBorder'><strong>Part</strong></td>");
        // There is a literal space between the strong tag and the Part value, unlike the Chapter
        // row.
        sbReport.Append("<td colspan='2'  class='cellBorder'><strong> " + Part + "</strong></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder' align='center'>4</td>");
        sbReport.Append("<td colspan='3'  class='cellBorder'><strong>Introduction, need and benefits of this session </strong></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td colspan='3' class='cellBorder'>");
        sbReport.Append(Introduction);
        sbReport.Append("</td>");
        sbReport.Append("</tr>");
        // Item 5 holds a nested table with one row per key concept, lettered A to F and fed from
        // KA to KF.
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder' align='center'>5</td>");
        sbReport.Append("<td colspan='3' class='cellBorder'> <strong>Key Concepts</strong></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td colspan='3' class='cellBorder'><table width='100%' border='0' cellspacing='0' cellpadding='2'>");
        sbReport.Append("<tr>");
        sbReport.Append("<td width='3%' class='cellBorder' align='center'><strong>A</strong></td>");
        // The leading non-breaking space keeps each cell from collapsing when its value is empty.
        sbReport.Append("<td width='97%' align='left' class='cellBorder'>&nbsp;" + KA + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>B</strong></td>");
        sbReport.Append("<td  align='left' class='cellBorder'>&nbsp;" + KB + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>C</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + KC + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>D</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + KD + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>E</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + KE + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>F</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + KF + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td class='cellBorder'>6</td>");
        // Items 6 to 8 share one layout: a 29% label cell, a 16% blank cell, and a cell with a div
        // (divHO, divVA, divPPT) holding an optional Download link.
        sbReport.Append("<td colspan='3' class='cellBorder'><table width='100%' border='0' cellspacing='0' cellpadding='0'>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder' width='29%' align='left'><strong>Handouts prepared</strong></td>");
        sbReport.Append("<td width='16%' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td class='cellBorder'><div id='divHO'>&nbsp;");
        // The link is written only when a file name is stored. Because HO was encoded above, an
        // encoded name such as one containing &amp; is compared here, not the raw value.
        if (HO != "")
        {
            // The href is a relative path, so it resolves against the URL of the page the fragment
            // is placed into, one directory up and then into LessonPlan.
            sbReport.Append("<a href='../LessonPlan/" + HO + "'>Download</a>");
        }
        sbReport.Append("</div></td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td class='cellBorder'>7</td>");
        sbReport.Append("<td colspan='3' class='cellBorder'><table width='100%' border='0' cellspacing='0' cellpadding='0'>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td width='29%' class='cellBorder' align='left'><strong>Visual Aid Prepared</strong></td>");
        sbReport.Append("<td width='16%' class='cellBorder'>&nbsp; </td>");
        sbReport.Append("<td class='cellBorder'><div id='divVA'>&nbsp;");
        // As with the handout, a Download link appears only when a visual aid name is stored;
        // otherwise the div holds just a space.
        if (VA != "")
        {
            sbReport.Append("<a href='../LessonPlan/" + VA + "'>Download</a>");
        }
        sbReport.Append("</div></td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table></td>");
        sbReport.Append("</tr>");

        sbReport.Append("<tr>");
        sbReport.Append("<td class='cellBorder'>8</td>");
        sbReport.Append("<td colspan='3' class='cellBorder'><table width='100%' border='0' cellspacing='0' cellpadding='0'>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td width='29%' align='left' class='cellBorder'><strong>Power Point Presentation</strong></td>");
        sbReport.Append("<td width='16%' class='cellBorder'> &nbsp;</td>");
        sbReport.Append("<td class='cellBorder'><div id='divPPT'>&nbsp;");
        // Same rule for the presentation: no stored name means no link.
        if (PP != "")
        {
            sbReport.Append("<a href='../LessonPlan/" + PP + "'>Download</a>");
        }
        sbReport.Append("</div></td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table></td>");
        sbReport.Append("</tr>");

        sbReport.Append("<tr>");
        sbReport.Append("<td valign='top' class='cellBorder'>9</td>");
        // Items 9 to 11 use bordered nested tables with five columns. The first, blank row sets
        // the widths 29%, 16%, 26%, 15% and 14%, adding up to 100%, and the two data rows below
        // follow them.
        sbReport.Append("<td colspan='3' class='cellBorder'><table width='100%' border='1' cellspacing='0' cellpadding='2'>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td width='29%' align='left' class='cellBorder'><strong>Book Leads</strong></td>");
        sbReport.Append("<td width='16%' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='26%' align='center' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='15%' align='right' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='14%'>&nbsp;</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        // Unlike the other lead cells, BL1_Sec1 gets no leading &nbsp;, so an empty value here can
        // leave the cell collapsed in some browsers.
        sbReport.Append("<td class='cellBorder'>" + BL1_Sec1 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + BL1_Sec2 + "</td>");
        sbReport.Append("<td align='center'class='cellBorder'>&nbsp;" + BL1_Sec3 + "</td>");
        // A fixed Pages caption sits in the fourth column, and the stored page value goes in the
        // fifth.
        sbReport.Append("<td align='right' class='cellBorder'>Pages</td>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + BL1_Pages + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + BL2_Sec1 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + BL2_Sec2 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + BL2_Sec3 + "</td>");
        sbReport.Append("<td align='right' class='cellBorder'>Pages </td>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + BL2_Pages + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td valign='top' class='cellBorder'>10</td>");
        // The journal leads block repeats the book leads layout with the JL1 and JL2 values.
        sbReport.Append("<td colspan='3' class='cellBorder'><table width='100%' border='1' cellspacing='0' cellpadding='2'>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td width='29%' align='left' class='cellBorder'><strong>Jounal Leads</strong></td>");
        sbReport.Append("<td width='16%' align='center' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='26%' align='center' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='15%' align='right' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='14%' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + JL1_Sec1 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + JL1_Sec2 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + JL1_Sec3 + "</td>");
        sbReport.Append("<td align='right' class='cellBorder'>Pages</td>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + JL1_Pages + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + JL2_Sec1 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + JL2_Sec2 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + JL2_Sec3 + "</td>");
        sbReport.Append("<td align='right' class='cellBorder'>Pages</td>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + JL2_Pages + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td valign='top' class='cellBorder'>11</td>");
        // The internet leads block follows the same five-column layout with the IL1 and IL2
        // values.
        sbReport.Append("<td colspan='3' class='cellBorder'><table width='100%' border='1' cellspacing='0' cellpadding='2'>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td width='29%' align='left' class='cellBorder'><strong>Internet  Leads</strong></td>");
        sbReport.Append("<td width='16%' align='center' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='26%' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='15%' align='right' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td width='14%' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + IL1_Sec1 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + IL1_Sec2 + "</td>");
        // Here the third column is left-aligned, while the book and journal rows center it.
        sbReport.Append("<td class='cellBorder'>&nbsp;" + IL1_Sec3 + "</td>");
        sbReport.Append("<td align='right' class='cellBorder'>Pages</td>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + IL1_Pages + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr align='left'>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + IL2_Sec1 + "</td>");
        sbReport.Append("<td align='center' class='cellBorder'>&nbsp;" + IL2_Sec2 + "</td>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + IL2_Sec3 + "</td>");
        sbReport.Append("<td align='right' class='cellBorder'>Pages</td>");
        sbReport.Append("<td class='cellBorder'>&nbsp;" + IL2_Pages + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table></td>");
        sbReport.Append("</tr>");


        sbReport.Append("<tr>");
        sbReport.Append("<td valign='top' class='cellBorder'>12</td>");
        sbReport.Append("<td colspan='3'align='left' class='cellBorder'><strong>Home Work/Unit Assignments</strong></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td valign='top' class='cellBorder'>&nbsp;</td>");
        // The homework text goes in one cell spanning all three content columns.
        sbReport.Append("<td colspan='3' align='left' class='cellBorder'>&nbsp;" + HomeWork + "</td>");
        sbReport.Append("</tr>");
        // This empty row only adds vertical space before item 13.
        sbReport.Append("<tr>");
        sbReport.Append("<td valign='top' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("<td colspan='3' align='center' class='cellBorder'>&nbsp;</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td valign='top' class='cellBorder'>13</td>");
        sbReport.Append("<td colspan='3'  align='left' class='cellBorder'><strong>Class Room Quiz to reinforce concepts</strong></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td valign='top' class='cellBorder'>&nbsp;</td>");
        // The quiz table lists nine items lettered a to i, fed from CRQA to CRQI in that order.
        // The lowercase letters set it apart from the uppercase key concept letters.
        sbReport.Append("<td colspan='3' align='center' class='cellBorder'><table width='100%' border='1' cellspacing='0' cellpadding='2'>");
        sbReport.Append("<tr>");
        sbReport.Append("<td width='3%' align='center' class='cellBorder'><strong>a</strong></td>");
        sbReport.Append("<td width='97%' align='left' class='cellBorder'>&nbsp;" + CRQA + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>b</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + CRQB + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>c</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + CRQC + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>d</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + CRQD + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>e</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + CRQE + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>f</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + CRQF + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>g</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + CRQG + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>h</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + CRQH + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' class='cellBorder'><strong>i</strong></td>");
        sbReport.Append("<td align='left' class='cellBorder'>&nbsp;" + CRQI + "</td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table>");
        // The footer table prints a blank row followed by the captions Date of Preparation, HOD
        // and Dean at 33%, 34% and 33%. No data is filled into it.
        sbReport.Append("<table width='100%' border='0' cellspacing='0' cellpadding='0' border='1' >");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center'>&nbsp;</td>");
        sbReport.Append("<td align='center'></td>");
        sbReport.Append("<td align='center'></td>");
        sbReport.Append("</tr>");
        sbReport.Append("<tr>");
        sbReport.Append("<td align='center' width='33%'>Date of Preparation</td>");
        sbReport.Append("<td align='center' width='34%'>HOD</td>");
        sbReport.Append("<td align='center' width='33%'>Dean</td>");
        sbReport.Append("</tr>");
        sbReport.Append("</table>");
        sbReport.Append("</div>");


        // The returned string is a complete, self-contained div and needs no other markup around
        // it to be well formed.
        return sbReport.ToString();
    }



    /// <summary>
    /// Renders the planned sessions for a subject, employee and section as an editable table. Each
    /// data row carries a checkbox, the session number as plain text, a unit input, a date input
    /// and a topics textarea. If the query returns null or no rows, nothing is appended and an
    /// empty string is returned, so no buttons appear either.
    /// </summary>
    public string ShowLessonPlanNew(int SubjectId, int EmployeeId, int NoOfSessons, int SectionId, bool AllowDelete)
    {

        StringBuilder sb = new StringBuilder();
        objEmp = new CAPEmpDAL();
        // NoOfSessons is passed straight to GetLPlan, and the rows it returns decide how many
        // table rows are drawn.
        DataTable dt = objEmp.GetLPlan(SubjectId, EmployeeId, NoOfSessons, SectionId);
        if (dt != null && dt.Rows.Count > 0)
        {

            // The table id tblLPlan is what the checkbox handlers receive, and EmployeeId is
            // written into the name attribute, so the employee travels with the rendered markup.
            sb.Append("<table width='90%' class='popupTable' cellpadding='2' cellspacing='0' id='tblLPlan' name='" + EmployeeId + "'>");
            // The header checkbox starts checked, and so does every row checkbox, so all sessions
            // begin selected. The handler is given the table id and column index 0.
            sb.Append("<tr class='gvHeaderStyle'><td><input type='checkbox' checked='checked' onclick=\"OnClickHeaderCheckBox('tblLPlan',0,this)\"/></td>");
            sb.Append("<td>Session</td>");
            sb.Append("<td>Unit</td>");
            sb.Append("<td>Date (dd/MM/yyyy)</td>");
            // The spnLength span is the one target that the textarea handlers below write into.
            // Because its id is fixed, all rows share this single span.
            sb.Append("<td>Topics<br/><span id='spnLength'/></td></tr>");
            foreach (DataRow dr in dt.Rows)
            {
                sb.Append("<tr>");
                sb.Append("<td><input type='checkbox' checked='checked' onclick=\"OnClickRowCheckBox('tblLPlan',0)\"/></td>");
                // The session number is shown as encoded text, not as an input, so this column
                // cannot be edited in the grid. The column name UntNo in the next line must match
                // the query result as spelled.
                sb.Append("<td>" + HttpUtility.HtmlEncode(dr["SessionNo"].ToString()) + "</td>");
                sb.Append("<td><input type='text' value='" + HttpUtility.HtmlEncode(dr["UntNo"].ToString()) + "' style='width:50px;text-align:center'/></td>");
                // StrPDate is inserted as the stored string with no date formatting applied here.
                // The dd/MM/yyyy in the header only describes the expected text, and the
                // datePicker class marks the input for date selection.
                sb.Append("<td><input type='text' value='" + HttpUtility.HtmlEncode(dr["StrPDate"].ToString()) + "' class='datePicker'/></td>");

                sb.Append("<td><textarea rows='2' cols='50' ");
                // The same length check, with a limit of 200, runs on focus, keydown and keyup so
                // the count in spnLength tracks each edit.
                sb.Append("onfocus=\"_checkTextAreaLength(this,200,'spnLength')\" ");
                sb.Append("onkeydown=\"_checkTextAreaLength(this,200,'spnLength')\" ");
                sb.Append("onkeyup=\"_checkTextAreaLength(this,200,'spnLength')\" ");
                // On blur the shared span is emptied through jQuery, so the count shows only for
                // the focused textarea.
                sb.Append(" onblur=\"$('#spnLength').html('')\"");
                // The encoded topics text directly follows the closing angle bracket, so no stray
                // whitespace is added to the textarea's content.
                sb.Append(">" + HttpUtility.HtmlEncode(dr["Topics"].ToString()));
                sb.Append("</textarea></td>");
                sb.Append("</tr>");

            }
            // The button row spans 3 + 2 columns, matching the five header columns.
            sb.Append("<tr>");
            sb.Append("<td colspan='3' align='right'><input type='button' value='Save' class='buttonStyle' onclick='onLPSaveClick()'/></td>");
            sb.Append("<td colspan='2' align='left' nowrap='nowrap'>");
            sb.Append("<input type='button' value='Cancel' class='buttonStyle' onclick='onLPCancelClick()'/>");
            // The Delete button is added only when AllowDelete is true; Save and Cancel are always
            // present when rows exist.
            if (AllowDelete)
            {
                sb.Append("&nbsp;<input type='button' value='Delete' class='buttonStyle' onclick='onLPDeleteClick()'/>");
            }
            sb.Append("</td>");
            sb.Append("</tr>");
            sb.Append("</table>");

        }
        // Returns an empty string when there were no rows, so callers can insert the result
        // without checking it first.
        return sb.ToString();

    }

}
