/*
 * Builds HTML fragments for lesson plans, returned as strings for the caller to place in a page.
 * ShowLessonPlan fetches one plan through the data layer and renders an editable form with that
 * plan's values filled in, or a blank form with a Save button when no row is found.
 * ShowLessonPlans fetches every plan row for a subject and renders a striped, scrollable summary
 * table with one View link per prepared session. Both methods assign a new CAPEmpDAL to the shared
 * objEmp field before querying. Values from the database are HTML-encoded before they go into
 * attributes or element bodies, except the three attachment columns.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NsCAPDAL;
using System.Text;

public partial class General
{
    /// <summary>
    /// Returns the lesson plan form for one subject, session and section as an HTML string. A
    /// missing row still produces the full form, with empty inputs. A null table produces an empty
    /// string.
    /// </summary>
    public string ShowLessonPlan(int SubjectId, int SessionId, int SectionId)
    {
        // Nothing is appended to this builder unless the data table is non-null, so the null case
        // returns an empty string rather than an error message.
        StringBuilder stb = new StringBuilder();
        // Set only when a row is found. It later decides whether the footer offers Update and
        // Print or only Save.
        bool exists = false;
        // Overwrites the class-level objEmp field, which ShowLessonPlans also reassigns, so any
        // other code holding that field sees the new instance afterwards.
        objEmp = new CAPEmpDAL();
       // The four-argument overload is keyed by subject, session and section. The trailing false
       // is passed through unchanged.
       DataTable dtbl= objEmp.getLPDetails(SubjectId, SessionId,SectionId, false);
       if(dtbl!=null)
       {
        // Every field starts empty, so when the query returns zero rows the form renders with
        // blank inputs rather than failing on missing columns.
        string Chapter = "";
        string Part = "";
        // Joins the two ids with an underscore for the attachment links. For example, subject 12
        // and session 3 give "12_3".
        string subjectSessionId = SubjectId + "_" + SessionId;
        string Introduction = "";
        string KA = "";
        string KB = "";
        string KC = "";
        string KD = "";
        string KE = "";
        string KF = "";
        string VA = "";
        string HO = "";
        string PP = "";
        string BL1_Sec1 = "";
        string BL1_Sec2 = "";
        string BL1_Sec3 = "";
        string BL1Pages = "";
        string BL2_Sec1 = "";
        string BL2_Sec2 = "";
        string BL2_Sec3 = "";
        string BL2Pages = "";
        string JL1_Sec1 = "";
        string JL1_Sec2 = "";
        string JL1_Sec3 = "";
        string JL1Pages = "";
        string JL2_Sec1 = "";
        string JL2_Sec2 = "";
        string JL2_Sec3 = "";
        string JL2Pages = "";
        string IL1_Sec1 = "";
        string IL1_Sec2 = "";
        string IL1_Sec3 = "";
        string IL1Pages = "";
        string IL2_Sec1 = "";
        string IL2_Sec2 = "";
        string IL2_Sec3 = "";
        string IL2Pages = "";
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
        // Stays 0 when no row exists, and that 0 then appears in the table's name attribute.
        int FacultyId = 0;
        // Only the first row is read. Any further rows the query returns are ignored.
        if (dtbl.Rows.Count > 0)
        {
            exists = true;
            DataRow dr = dtbl.Rows[0];
            // Convert.ToInt16 requires the stored value to fit in the range -32768 to 32767.
            // Outside that range the conversion throws and no form is produced.
            FacultyId =Convert.ToInt16(dr["FacultyId"]);
            string unit = dr["Unit"].ToString();
            // Each text column is HTML-encoded because it is placed inside a double-quoted value
            // attribute or a textarea body. Encoding the quotes and angle brackets keeps stored
            // text from closing the attribute or element early.
            Chapter = HttpUtility.HtmlEncode(dr["Chapter"].ToString());
            Part = HttpUtility.HtmlEncode(dr["Part"].ToString());
            Introduction = HttpUtility.HtmlEncode(dr["Introduction"].ToString());
            KA = HttpUtility.HtmlEncode(dr["KA"].ToString());
            KB = HttpUtility.HtmlEncode(dr["KB"].ToString());
            KC = HttpUtility.HtmlEncode(dr["KC"].ToString());
            KD = HttpUtility.HtmlEncode(dr["KD"].ToString());
            KE = HttpUtility.HtmlEncode(dr["KE"].ToString());
            KF = HttpUtility.HtmlEncode(dr["KF"].ToString());
            // These three attachment columns are copied exactly as stored, without the encoding
            // applied to the other columns. They are written into the divHO, divVA and divPPT
            // containers below.
            HO = dr["HO"].ToString();
            VA = dr["VA"].ToString();
            PP = dr["PP"].ToString();
            // Book, journal and internet leads each come as two entries of three section fields
            // plus a pages field. The prefixes are BL, JL and IL, and each maps to inputs with the
            // same names.
            BL1_Sec1 = HttpUtility.HtmlEncode(dr["BL1_Sec1"].ToString());
            BL1_Sec2 = HttpUtility.HtmlEncode(dr["BL1_Sec2"].ToString());
            BL1_Sec3 = HttpUtility.HtmlEncode(dr["BL1_Sec3"].ToString());
            BL1Pages = HttpUtility.HtmlEncode(dr["BL1Pages"].ToString());
            BL2_Sec1 = HttpUtility.HtmlEncode(dr["BL2_Sec1"].ToString());
            BL2_Sec2 = HttpUtility.HtmlEncode(dr["BL2_Sec2"].ToString());
            BL2_Sec3 = HttpUtility.HtmlEncode(dr["BL2_Sec3"].ToString());
            BL2Pages = HttpUtility.HtmlEncode(dr["BL2Pages"].ToString());
            JL1_Sec1 = HttpUtility.HtmlEncode(dr["JL1_Sec1"].ToString());
            JL1_Sec2 = HttpUtility.HtmlEncode(dr["JL1_Sec2"].ToString());
            JL1_Sec3 = HttpUtility.HtmlEncode(dr["JL1_Sec3"].ToString());
            JL1Pages = HttpUtility.HtmlEncode(dr["JL1Pages"].ToString());
            JL2_Sec1 = HttpUtility.HtmlEncode(dr["JL2_Sec1"].ToString());
            JL2_Sec2 = HttpUtility.HtmlEncode(dr["JL2_Sec2"].ToString());
            JL2_Sec3 = HttpUtility.HtmlEncode(dr["JL2_Sec3"].ToString());
            JL2Pages = HttpUtility.HtmlEncode(dr["JL2Pages"].ToString());
            IL1_Sec1 = HttpUtility.HtmlEncode(dr["IL1_Sec1"].ToString());
            IL1_Sec2 = HttpUtility.HtmlEncode(dr["IL1_Sec2"].ToString());
            IL1_Sec3 = HttpUtility.HtmlEncode(dr["IL1_Sec3"].ToString());
            IL1Pages = HttpUtility.HtmlEncode(dr["IL1Pages"].ToString());
            IL2_Sec1 = HttpUtility.HtmlEncode(dr["IL2_Sec1"].ToString());
            IL2_Sec2 = HttpUtility.HtmlEncode(dr["IL2_Sec2"].ToString());
            IL2_Sec3 = HttpUtility.HtmlEncode(dr["IL2_Sec3"].ToString());
            IL2Pages = HttpUtility.HtmlEncode(dr["IL2Pages"].ToString());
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

        // The outer table carries the faculty id in its name attribute, so the value can be read
        // from the rendered markup. It is 0 for a plan that does not exist yet.
        stb.Append("<table width='95%' cellspacing='0' cellpadding='2' class='popupTable' id='tblPlan' name='"+FacultyId+"'>");
        stb.Append("<tr>");
        stb.Append("<td>");
        // The inner four-column table holds every numbered section of the form.
        stb.Append("<table width='100%' border='0' cellspacing='0' cellpadding='3'>");
        stb.Append("<tr class='gvHeaderStyle'>");
        stb.Append("<td colspan='4' align='center'>LESSON PLAN</td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        // A row of non-breaking spaces fixes the column widths at 5%, 17% and 35%, with the rest
        // going to the last column. Later rows use colspan against these widths.
        stb.Append("<td style='width:5%'>&nbsp;</td>");
        stb.Append("<td style='width:17%'>&nbsp;</td>");
        stb.Append("<td style='width:35%'>&nbsp;</td>");
        stb.Append("<td>&nbsp;</td>");
        stb.Append("</tr>");
        // Section numbers 1 to 13 are literal text in the first cell of each heading row. Adding
        // or removing a section means renumbering the rows that follow by hand.
        stb.Append("<tr>");
        stb.Append("<td>1</td>");
        // The session is shown as its numeric id, not as a name.
        stb.Append("<td align='left' colspan='3'><b>Session:</b>" + SessionId.ToString() + "</td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>2</td>");
        stb.Append("<td align='left' colspan='3'><b>Chapter:</b></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>&nbsp;</td>");
        // The chapter input allows up to 100 characters, and its id txtChapter identifies the
        // field in the markup.
        stb.Append("<td colspan='3' align='left'><input type='text' id='txtChapter' value=\"" + Chapter + "\" maxlength='100' size='100'/></td>");
        stb.Append("</tr>");

        stb.Append("<tr>");
        stb.Append("<td>3</td>");
        stb.Append("<td align='left' colspan='3'><b>Part:</b></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>&nbsp;</td>");
        stb.Append("<td colspan='3' align='left'><input type='text' id='txtPart' value=\"" + Part + "\" size='100' maxlength='100'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>4</td>");
        stb.Append("<td colspan='3'  align='left'><strong>Introduction, need and benefits of this session </strong></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>&nbsp;</td>");
        stb.Append("<td colspan='3'  align='left'>");
        // Each limited textarea calls _checkTextAreaLength on keyup and focus, and maxLengthPaste
        // on paste. Each call passes the limit (500 here) and the id of the span rendered right
        // after the textarea, so the number and span id must be changed together in all three
        // handlers.
        stb.Append("<textarea name='txtIntro' cols='80' rows='5'  id='txtIntro' onkeyup=\"_checkTextAreaLength(this,500,'spnIntroduction')\" onfocus=\"_checkTextAreaLength(this,500,'spnIntroduction')\" onpaste=\"maxLengthPaste(this,500,'spnIntroduction')\">" + Introduction + "</textarea><br/><span id='spnIntroduction' class='style24'></span>");
        stb.Append("</td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>5</td>");
        stb.Append("<td colspan='3' align='left'> <strong>Key Concepts</strong></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>&nbsp;</td>");
        // The six key-concept inputs, A to F, sit in a nested two-column table. Each is 100
        // characters wide on screen but accepts at most 50.
        stb.Append("<td colspan='3'><table width='100%' border='0' cellspacing='0' cellpadding='2'>");
        stb.Append("<tr>");
        stb.Append("<td width='3%' align='center'><strong>A</strong></td>");
        stb.Append("<td width='97%' align='left'><input name='txtKC_A' type='text'  id='txtKC_A' size='100' maxlength='50' value=\"" + KA + "\" /></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>B</strong></td>");
        stb.Append("<td  align='left'><input name='txtKC_B' type='text' id='txtKC_B' size='100' maxlength='50' value=\"" + KB + "\" /></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>C</strong></td>");
        stb.Append("<td align='left'><input name='txtKC_C' type='text' id='txtKC_C' size='100' maxlength='50' value=\"" + KC + "\" /></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>D</strong></td>");
        stb.Append("<td align='left'><input name='txtKC_D' type='text' id='txtKC_D' size='100' maxlength='50' value=\"" + KD + "\" /></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>E</strong></td>");
        stb.Append("<td align='left'><input name='txtKC_E' type='text' id='txtKC_E' size='100' maxlength='50' value=\"" + KE + "\" /></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>F</strong></td>");
        stb.Append("<td align='left'><input name='txtKC_F' type='text' id='txtKC_F' size='100' maxlength='50' value=\"" + KF + "\"  /></td>");
        stb.Append("</tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>6</td>");
        stb.Append("<td colspan='3'><table width='100%' border='0' cellspacing='0' cellpadding='0'>");
        stb.Append("<tr>");
        stb.Append("<td width='29%' align='left'><strong>Handouts prepared</strong></td>");
        // Each attachment link calls OpenPhotoWindow with a type tag and the subject_session key.
        // The matching div next to it shows that attachment column's stored content.
        stb.Append("<td width='16%'><a href='#' onclick=\"OpenPhotoWindow('HO','" + subjectSessionId + "')\" class='spanLink' alt='Click Here To Upload'>Attach..</a></td>");
        stb.Append("<td><div id='divHO'>" + HO + "</div></td>");
        stb.Append("</tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>7</td>");
        stb.Append("<td colspan='3'><table width='100%' border='0' cellspacing='0' cellpadding='0'>");
        stb.Append("<tr>");
        stb.Append("<td width='29%' align='left'><strong>Visual Aid Prepared</strong></td>");
        // Visual aids use the tag 'VA' and the div divVA, mirroring the handouts row.
        stb.Append("<td width='16%'> <a href='#' onclick=\"OpenPhotoWindow('VA','" + subjectSessionId + "')\" class='spanLink' alt='Click Here To Upload'>Attach..</a></td>");
        stb.Append("<td><div id='divVA'>" + VA + "</div></td>");
        stb.Append("</tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td>8</td>");
        stb.Append( "<td colspan='3'><table width='100%' border='0' cellspacing='0' cellpadding='0'>");
        stb.Append("<tr>");
        stb.Append("<td width='29%' align='left'><strong>Power Point Presentation</strong></td>");
        // The tag here is 'PPT' and the div is divPPT, while the column read into it is PP.
        stb.Append("<td width='16%'> <a href='#' onclick=\"OpenPhotoWindow('PPT','" + subjectSessionId + "')\" class='spanLink' alt='Click Here To Upload'>Attach..</a></td>");
        stb.Append("<td><div id='divPPT'>" + PP + "</div></td>");
        stb.Append("</tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td valign='top'>9</td>");
        // Book, journal and internet leads share a five-column layout with widths of 29%, 16%,
        // 26%, 15% and 14%. A header row of blank cells sets those widths.
        stb.Append("<td colspan='3'><table width='100%' border='0' cellspacing='0' cellpadding='2'>");
        stb.Append("<tr>");
        stb.Append("<td width='29%' align='left'><strong>Book Leads</strong></td>");
        stb.Append("<td width='16%'>&nbsp;</td>");
        stb.Append("<td width='26%' align='center'>&nbsp;</td>");
        stb.Append("<td width='15%' align='right'>&nbsp;</td>");
        stb.Append("<td width='14%'>&nbsp;</td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        // The first section field of each lead accepts 150 characters. The second and third
        // section fields and the pages field accept 50.
        stb.Append("<td><input type='text' id='txtBL1_Sec1' size='30'  value=\"" + BL1_Sec1 + "\"  maxlength='150'/></td>");
        stb.Append("<td align='center' ><input type='text' id='txtBL1_Sec2' size='20'   value=\"" + BL1_Sec2 + "\" maxlength='50'/></td>");
        stb.Append("<td align='center'><input type='text' id='txtBL1_Sec3' size='25'  value=\"" + BL1_Sec3 + "\"  maxlength='50'/></td>");
        stb.Append("<td align='right'>Pages</td>");
        stb.Append("<td><input type='text' id='txtBL1_Pages' size='15'   value=\"" + BL1Pages + "\" maxlength='50'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td><input type='text' id='txtBL2_Sec1' size='30'   value=\"" + BL2_Sec1 + "\" maxlength='150'/></td>");
        stb.Append("<td align='center'><input type='text' id='txtBL2_Sec2' size='20'   value=\"" + BL2_Sec2 + "\" maxlength='50'/></td>");
        stb.Append("<td align='center'><input type='text' id='txtBL2_Sec3' size='25'   value=\"" + BL2_Sec3 + "\" maxlength='50'/></td>");
        stb.Append("<td align='right'>Pages </td>");
        stb.Append("<td><input type='text' id='txtBL2_Pages' size='15'  value=\"" + BL2Pages + "\"  maxlength='50'/></td>");
        stb.Append("</tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td valign='top'>10</td>");
        // Journal leads repeat the book-lead layout with the JL1 and JL2 fields and the same
        // length limits.
        stb.Append("<td colspan='3'><table width='100%' border='0' cellspacing='0' cellpadding='2'>");
        stb.Append("<tr>");
        stb.Append("<td width='29%' align='left'><strong>Jounal Leads</strong></td>");
        stb.Append("<td width='16%' align='center'>&nbsp;</td>");
        stb.Append("<td width='26%' align='center'>&nbsp;</td>");
        stb.Append("<td width='15%' align='right'>&nbsp;</td>");
        stb.Append("<td width='14%'>&nbsp;</td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td><input type='text' id='txtJL1_Sec1' size='30'  value=\"" + JL1_Sec1 + "\" maxlength='150'/></td>");
        stb.Append("<td align='center'><input type='text' id='txtJL1_Sec2' size='20'  value=\"" + JL1_Sec2 + "\"  maxlength='50'/></td>");
        stb.Append("<td align='center'><input type='text' id='txtJL1_Sec3' size='25'  value=\"" + JL1_Sec3 + "\" maxlength='50'/></td>");
        stb.Append("<td align='right'>Pages</td>");
        stb.Append("<td><input type='text' id='txtJL1_Pages' size='15'  value=\"" + JL1Pages + "\" maxlength='50'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td><input type='text' id='txtJL2_Sec1' size='30'  value=\"" + JL2_Sec1 + "\" maxlength='150'/></td>");
        stb.Append("<td align='center'><input type='text' id='txtJL2_Sec2' size='20' value=\"" + JL2_Sec2 + "\"  maxlength='50'/></td>");
        stb.Append("<td align='center'><input type='text' id='txtJL2_Sec3' size='25'  value=\"" + JL2_Sec3 + "\" maxlength='50'/></td>");
        stb.Append("<td align='right'>Pages</td>");
        stb.Append("<td><input type='text' id='txtJL2_Pages' size='15'  value=\"" + JL2Pages + "\" maxlength='50'/></td>");
        stb.Append("</tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td valign='top'>11</td>");
        stb.Append("<td colspan='3'><table width='100%' border='0' cellspacing='0' cellpadding='2'>");
        stb.Append("<tr>");
        stb.Append("<td width='29%' align='left'><strong>Internet  Leads</strong></td>");
        stb.Append("<td width='16%' align='center'>&nbsp;</td>");
        stb.Append("<td width='26%'>&nbsp;</td>");
        stb.Append("<td width='15%' align='right'>&nbsp;</td>");
        stb.Append("<td width='14%'>&nbsp;</td>");
        stb.Append("</tr>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        // The first internet lead is a single textarea spanning all five columns, with a
        // 250-character limit reported in spnIL1.
        stb.Append("<td align='left' colspan='5'><textarea id='txtIL1_Sec1' style='width:95%' rows='2' onkeyup=\"_checkTextAreaLength(this,250,'spnIL1')\" onfocus=\"_checkTextAreaLength(this,250,'spnIL1')\" onpaste=\"maxLengthPaste(this,250,'spnIL1')\">" + IL1_Sec1 + "</textarea><br/><span id='spnIL1' class='style24'></span></td>");
        stb.Append("</tr>");
        // The remaining internet-lead fields are rendered in rows hidden with display:none. They
        // are still in the markup with their stored values.
        stb.Append("<tr style='display:none'>");
        stb.Append("<td align='center'><input type='text' id='txtIL1_Sec2' size='20'  value=\"" + IL1_Sec2 + "\" maxlength='50' style='display:none'/></td>");
        stb.Append("<td><input type='text' id='txtIL1_Sec3' size='25' value=\"" + IL1_Sec3 + "\"  maxlength='50' style='display:none'/></td>");
        stb.Append("<td align='right' style='display:none'>Pages</td>");
        stb.Append("<td><input type='text' id='txtIL1_Pages' size='15' value=\"" + IL1Pages + "\"  maxlength='50' style='display:none'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr style='display:none'>");
        stb.Append("<td><input type='text' id='txtIL2_Sec1' size='30' value=\"" + IL2_Sec1 + "\" maxlength='150'/></td>");
        stb.Append("<td align='center'><input type='text' id='txtIL2_Sec2' size='20' value=\"" + IL2_Sec2 + "\" maxlength='50'/></td>");
        stb.Append("<td><input type='text' id='txtIL2_Sec3' size='25' value=\"" + IL2_Sec3 + "\" maxlength='50'/></td>");
        stb.Append("<td align='right'>Pages</td>");
        stb.Append("<td><input type='text' id='txtIL2_Pages' size='15'  value=\"" + IL2Pages + "\" maxlength='50'/></td>");
        stb.Append("</tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td valign='top'>12</td>");
        stb.Append("<td colspan='3'align='left'><strong>Home Work/Unit Assignments</strong></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td valign='top'>&nbsp;</td>");
        // Homework uses the same limit pattern as the introduction: 500 characters, counter span
        // spnHW.
        stb.Append("<td colspan='3' align='left'><textarea name='txtHomeWork' cols='80' rows='5'  id='txtHomeWork' onkeyup=\"_checkTextAreaLength(this,500,'spnHW')\" onfocus=\"_checkTextAreaLength(this,500,'spnHW')\" onpaste=\"maxLengthPaste(this,500,'spnHW')\">" + HomeWork + "</textarea><br/><span id='spnHW' class='style24'>fsdfsfs</span></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td valign='top'>&nbsp;</td>");
        stb.Append("<td colspan='3' align='center'>&nbsp;</td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td valign='top'>13</td>");
        stb.Append("<td colspan='3'  align='left'><strong>Class Room Quiz to reinforce concepts</strong></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td valign='top'>&nbsp;</td>");
        // The classroom quiz has nine single-line inputs labelled a to i, with ids txtCRQ_A to
        // txtCRQ_I.
        stb.Append("<td colspan='3' align='center'><table width='100%' border='0' cellspacing='0' cellpadding='2'>");
        stb.Append("<tr>");
        stb.Append("<td width='3%' align='center'><strong>a</strong></td>");
        stb.Append("<td width='97%' align='left'><input name='txtCRQ_A' type='text' maxlength='150' id='txtCRQ_A' size='100' value=\"" + CRQA + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>b</strong></td>");
        stb.Append("<td align='left'><input name='txtCRQ_B' type='text' maxlength='150' id='txtCRQ_B' size='100' value=\"" + CRQB + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>c</strong></td>");
        stb.Append("<td align='left'><input name='txtCRQ_C' type='text' maxlength='150' id='txtCRQ_C' size='100' value=\"" + CRQC + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>d</strong></td>");
        stb.Append("<td align='left'><input name='txtCRQ_D' type='text' maxlength='150' id='txtCRQ_D' size='100' value=\"" + CRQD + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>e</strong></td>");
        stb.Append("<td align='left'><input name='txtCRQ_E' type='text' maxlength='150' id='txtCRQ_E' size='100' value=\"" + CRQE + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>f</strong></td>");
        stb.Append("<td align='left'><input name='txtCRQ_F' type='text' maxlength='150' id='txtCRQ_F' size='100' value=\"" + CRQF + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>g</strong></td>");
        stb.Append("<td align='left'><input name='txtCRQ_G' type='text' maxlength='150' id='txtCRQ_G' size='100' value=\"" + CRQG + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>h</strong></td>");
        stb.Append("<td align='left'><input name='txtCRQ_H' type='text' maxlength='150' id='txtCRQ_H' size='100' value=\"" + CRQH + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("<tr>");
        stb.Append("<td align='center'><strong>i</strong></td>");
        stb.Append("<td align='left'><input name='txtCRQ_I' type='text' maxlength='150' id='txtCRQ_I' size='100' value=\"" + CRQI + "\" maxlength='200'/></td>");
        stb.Append("</tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("<tr><td colspan='4'>");
        // An existing plan gets an Update button plus a Print button that calls PrintReport. A new
        // plan gets only a Save button. Both save variants use the id btnSave and the same
        // _onSaveClick handler, and differ only in their label.
        if (exists)
        {
            stb.Append("<input type='button' id='btnSave' class='buttonStyle' value='Update' onclick='_onSaveClick(this)' /><input type='button' id='btnPrint' class='buttonStyle' value='Print' onclick='PrintReport()' />");
        }
        else
        {
            stb.Append("<input type='button' id='btnSave' class='buttonStyle' value='Save' onclick='_onSaveClick(this)' />");
        }
        stb.Append("</td></tr>");
        stb.Append("</table></td>");
        stb.Append("</tr>");
        stb.Append("</table>");
       }
        // Returns the finished form, or an empty string when the data table was null.
        return stb.ToString();
    }

    /// <summary>
    /// Returns a summary table of every lesson plan row for a subject, or a short message span when
    /// there are no rows or the table is null. SubjectName is used only inside the View links.
    /// </summary>
    public string ShowLessonPlans(int SubjectId, string SubjectName)
    {
        StringBuilder stb = new StringBuilder();
        objEmp = new CAPEmpDAL();
        // This overload takes the subject id alone, so the rows cover every session returned for
        // that subject.
        DataTable dtbl = objEmp.getLPDetails(SubjectId);
        // A null table is reported to the user as a database error. An empty table gets a separate
        // message.
        if (dtbl != null)
        {
            if (dtbl.Rows.Count > 0)
            {
                // The summary is wrapped in a div fixed at 500px high with vertical scrolling, so
                // long lists stay inside the popup.
                stb.Append("<div style='overflow-y:scroll;height:500px'>");
                stb.Append("<table width='95%' class='popupTable' cellspacing='0' cellpadding='4'>");
                stb.Append("<tr class='gvHeaderStyle' align='left'><td>Session</td><td>Chapter</td><td>Part</td><td>Prepared By</td><td>Updated By</td><td align='center'>View</td></tr>");
                // Row striping starts unstyled. The first row is plain, the second gets evenRow,
                // the third is plain again, and so on.
                bool alt = false;
                foreach (DataRow dr in dtbl.Rows)
                {
                    stb.Append("<tr align='left' " + (alt ? "class='evenRow'" : "") + ">");
                    // The session id is written unencoded because it is also used as a bare
                    // numeric argument in the View link below.
                    stb.Append("<td>" + dr["SessionId"].ToString() + "</td>");
                    // A row whose Chapter is empty counts as an unprepared plan. It gets no View
                    // link even though the session is listed.
                    if (dr["Chapter"].ToString() != string.Empty)
                    {
                        stb.Append("<td>" + HttpUtility.HtmlEncode(dr["Chapter"].ToString()) + "</td>");
                        stb.Append("<td>" + HttpUtility.HtmlEncode(dr["Part"].ToString()) + "</td>");
                        stb.Append("<td>" + HttpUtility.HtmlEncode(dr["PreparedBy"].ToString()) + "</td>");
                        stb.Append("<td>" + HttpUtility.HtmlEncode(dr["UpdatedBy"].ToString()) + "</td>");
                        stb.Append("<td align='center'>");
                        // SubjectName is first escaped for a single-quoted JavaScript string and
                        // then HTML-encoded, because the call sits inside a double-quoted onclick
                        // attribute. The browser decodes the HTML entities before running the
                        // script, so the order of the two calls matters. The subject id and
                        // session id go in as unquoted numbers.
                        stb.Append("<span class='spanLink' onclick=\"_onViewClick(" + SubjectId + "," + dr["SessionId"].ToString() + ",'" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(SubjectName)) + "')\">View</span>");
                        stb.Append("</td>");
                    }
                    else
                    {
                        // The placeholder spans five columns so the row still lines up under
                        // Chapter, Part, Prepared By, Updated By and View.
                        stb.Append("<td colspan='5'>Lesson plan has not prepared</td>");
                    }
                    stb.Append("</tr>");
                    // The flag is flipped after every row, including placeholder rows, so the
                    // striping alternates across all listed sessions.
                    alt = !alt;
                }
                stb.Append("</table>");
                stb.Append("</div>");
            }
            else
            {
                stb.Append("<span class='style24'>No lesson plans !</span>");
            }
        }
        else
        {
            stb.Append("<span class='style24'>Sorry, database error !</span>");
        }
        return stb.ToString();
    }
}
