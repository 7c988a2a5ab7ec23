/*
 * Builds HTML and computes maximum-marks totals for student reports inside the partial class
 * General. ShowStudentDetails fetches one admission-register row through the CAPAdminDAL object
 * held in objDal and turns it into a four-column HTML table with personal, address,
 * prior-education and parent sections. When no data comes back it returns a plain message instead.
 * The three ExamTotalMaxMarks overloads add up the maximum marks of a marks table's columns by
 * splitting each column name on underscores: the first two use fixed amounts per type code or
 * number found in the name. The third reads per-type maxima from the database by course, semester
 * and branch, and falls back to the first overload when that lookup yields nothing.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Xml.Serialization;
using System.Text;
using System.Web.Caching;
using System.Web.SessionState;
using System.Text.RegularExpressions;
using System.Net.Mail;
using System.Web.Compilation;
using System.Web.UI;


public partial class General
{
    #region Student Profile

    /// <summary>
    /// Returns either an HTML fragment for one roll number or a short plain-text message. A null
    /// table from the lookup gives the database-error text, and an empty table gives the
    /// invalid-roll text. Most text fields pass through HttpUtility.HtmlEncode before going into
    /// the markup, and nearly every value cell ends with &amp;nbsp; so a blank field still yields a
    /// non-empty cell. Nothing is written to the response here; the caller receives the string.
    /// </summary>
    public string ShowStudentDetails(string RollNo)
    {
        // All output, including both error messages, accumulates in this builder and is returned
        // once at the end, so every branch reaches the single return.
        StringBuilder sbResult = new StringBuilder();
        // Overwrites the shared objDal member with a new instance on every call, so whatever
        // instance was held there before is replaced.
        objDal = new NsCAPDAL.CAPAdminDAL();
        // The roll number is passed to the data layer exactly as received; no trimming or checking
        // happens here.
        DataTable dtStudent = objDal.GetAdmissionRegister(RollNo);
        // A null table and an empty table lead to different messages; only a table with at least
        // one row produces the report.
        if (dtStudent != null)
        {
            if (dtStudent.Rows.Count > 0)
            {
                // Only row 0 is read; any further rows returned for the same roll number are
                // ignored.
                DataRow drStudent = dtStudent.Rows[0];
                // The outer table keeps four columns throughout (label, value, label, value).
                // Full-width headings use colspan='4', and each address block takes two columns.
                sbResult.Append("<div id='tblReport' style='background-color:White;'>");
                sbResult.Append("<table width='95%' cellpadding='2' cellspacing='0'>");
                sbResult.Append("<tr><td colspan='4'>");
                // The markup from ReportHead is inserted as it is, inside a cell spanning all four
                // columns, with an empty string as its argument.
                sbResult.Append(ReportHead(string.Empty));
                sbResult.Append("</td></tr>");
                sbResult.Append("<tr><td colspan='4' align='center' valign='top'>");
                // The photo path is built from both the roll number argument and the row's
                // studentid value, then HTML-encoded because it lands inside a quoted src
                // attribute.
                sbResult.Append("<img src='" + HttpUtility.HtmlEncode(RetunStudentPhotoPath(RollNo, drStudent["studentid"].ToString())) + "' height='100' width='100'/>");
                sbResult.Append("</td></tr>");
                sbResult.Append("<tr><td colspan='4' align='left' class='reportHeading2WithBackground'>Personal Details</td></tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td style='width:15%' class='cellBorder'>Roll.No</td>");
                sbResult.Append("<td style='width:35%' class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["RollNo"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td style='width:15%' class='cellBorder'>Admission.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["AdmissionNo"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Student Name</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["StudentName"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Gender</td>");
                sbResult.Append("<td class='cellBorder'>");
                // Any Gender value other than exactly "F" displays as Male, including lower-case
                // "f", blanks and DBNull, whose ToString gives an empty string. The fixed words
                // need no encoding.
                sbResult.Append((drStudent["Gender"].ToString() == "F" ? "Female" : "Male") + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>DOB</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["DOB"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Join Date</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["DOA"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Course</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["CourseName"].ToString()));
                // The branch is appended after a comma only when non-empty; a DBNull Branch
                // converts to an empty string and so is left out. For example, CourseName "B.Tech"
                // with Branch "CSE" gives "B.Tech, CSE", and with no branch just "B.Tech".
                if(drStudent["Branch"].ToString() != string.Empty)
                {
                    sbResult.Append(", " + HttpUtility.HtmlEncode(drStudent["Branch"].ToString()));
                }
                sbResult.Append("&nbsp;</td>");
                sbResult.Append("<td class='cellBorder'>Semester</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["SemesterName"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Nationality</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["Nationality"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Religion</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["Religion"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Mother Toungue</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["MotherTongue"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Blood Group</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["BloodGroup"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Entrance Type, Rank</td>");
                // Entrance type and rank share one cell joined by a comma, so the cell shows ", "
                // even when both values are blank.
                sbResult.Append("<td class='cellBorder'>"
                    + HttpUtility.HtmlEncode(drStudent["EntranceType"].ToString()) + ", " + HttpUtility.HtmlEncode(drStudent["EAMCETRank"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Hallticket Number</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["EAMCETHallTicketNumber"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Phone.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["LandlineNumber"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Mobile.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["MobileNumber"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Seat Type</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["SeatType"].ToString()));
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Admission Type</td>");
                sbResult.Append("<td class='cellBorder'>");

                // Maps the one-letter status to a word; any value other than D, L or T (compared
                // case-sensitively) adds nothing, leaving only the trailing &nbsp; in the cell.
                // The same status later chooses between the Inter and Diploma sections.
                switch (drStudent["AdmissionStatus"].ToString())
                {
                    case "D":
                        sbResult.Append("Direct");
                        break;
                    case "L":
                        sbResult.Append("Lateral");
                        break;
                    case "T":
                        sbResult.Append("Transfer");
                        break;
                }

                sbResult.Append("&nbsp;</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Category</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["Caste"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Caste</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["CasteName"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Scholarship</td>");
                sbResult.Append("<td class='cellBorder'>");

                // Compared in lower case so a boolean column, whose ToString gives "True", and a
                // text "true" both show Yes; every other value, including DBNull, shows No.
                if (drStudent["Scholarship"].ToString().ToLower() == "true")
                {
                    sbResult.Append("Yes");
                }
                else
                {
                    sbResult.Append("No");
                }
                sbResult.Append("&nbsp;</td>");
                sbResult.Append("<td class='cellBorder'>Email</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["EmailId"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Last Studied</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["LastStudiedInstitute"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Distance From Res To College</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["DistanceFromRes"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Bank A/c</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["BankACNo"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Ration Card.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["RationCardNo"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Adhar Card.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["AdharCardNo"].ToString()) + "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>PHC</td>");
                sbResult.Append("<td class='cellBorder'>");
                // Upper-cased before comparing, so both "y" and "Y" show Yes; every other value
                // shows No.
                if (drStudent["PHC"].ToString().ToUpper() == "Y")
                {
                    sbResult.Append("Yes");
                }
                else
                {
                    sbResult.Append("No");
                }
                sbResult.Append("&nbsp;</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Identification Marks</td>");
                // The value spans the remaining three columns so this row still totals four.
                sbResult.Append("<td colspan='3' class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["IdentificationMarks"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr class='reportHeading2WithBackground' align='left'>");
                sbResult.Append("<td colspan='2' >Permanent Address</td>");
                sbResult.Append("<td colspan='2'>Correspondence Address</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr>");
                // Each address is a nested two-column table inside a cell spanning two outer
                // columns, so the permanent and correspondence blocks sit side by side. Permanent
                // fields come from P-prefixed columns, correspondence fields from A-prefixed ones.
                sbResult.Append("<td valign='top' colspan='2'><table width='100%' cellpadding='2' cellspacing='0'>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Door.No</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["PADoorNo"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Street</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["PAStreet"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Village</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["PVillage"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Mandal</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["PMandal"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>District</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["PDistrict"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>State</td><td class='cellBorder'> " + HttpUtility.HtmlEncode(drStudent["PState"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Pin</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["PAPin"].ToString())+ "&nbsp;" + "</td></tr>");
                sbResult.Append("</table></td>");
                
                // Correspondence address block, with the same nested layout as the permanent one.
                sbResult.Append("<td valign='top' colspan='2'><table width='100%' cellpadding='2' cellspacing='0'>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Door.No</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["ACDoorNo"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Street</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["ACStreet"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Village</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["AVillage"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Mandal</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["AMandal"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>District</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["ADistrict"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>State</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["AState"].ToString()) + "&nbsp;" + "</td></tr>");
                sbResult.Append("<tr  align='left'><td class='cellBorder'>Pin</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["ACPin"].ToString())+ "&nbsp;" + "</td></tr>");
                sbResult.Append("</table></td>");
                sbResult.Append("</tr>");

                // These three accumulators are shared by the SSC, Inter or Diploma, and Degree
                // sections, so they must be reset before each section; without that, a section
                // with no total marks would show the previous section's numbers.
                double dMaxMarks = 0d;
                double dObtained = 0d;
                double dPerc = 0d;

                
                sbResult.Append("<tr><td colspan='4' align='left' class='reportHeading2WithBackground'>SSC Details</td></tr>");

                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>H.T.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                // The SSC block reads the T-prefixed columns for hall ticket, board, year and
                // institution.
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["THTNo"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Board</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["TBoard"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Passed Year</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["TYOP"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>School</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["TInstitution"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");

                if (drStudent["TTotalMarks"] != DBNull.Value)
                {
                    dMaxMarks = Convert.ToDouble(drStudent["TTotalMarks"]);

                    if(drStudent["TObtained"] != DBNull.Value)
                    {
                        dObtained = Convert.ToDouble(drStudent["TObtained"]);
                    }

                    dPerc = dObtained / dMaxMarks * 100;
                }

                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Max.Marks</td>");
                // The double is concatenated with default culture formatting, so a total of 600
                // shows as 600, not 600.00.
                sbResult.Append("<td class='cellBorder'>" + dMaxMarks + "&nbsp;" + "</td>");
                sbResult.Append("<td class='cellBorder'>Obtained, %</td>");
                // The "#.00" format gives two decimals but no leading zero, so a percentage of 0
                // renders as ".00" and 75 as "75.00".
                sbResult.Append("<td class='cellBorder'>" + dObtained + ", " + dPerc.ToString("#.00") + "&nbsp;" + "</td>");
                sbResult.Append("</tr>");

                // Reset so the next section starts from zero rather than carrying the SSC figures.
                dMaxMarks = 0d;
                dObtained = 0d;
                dPerc = 0d;

                // Lateral admissions (status L) show Diploma details; every other status,
                // including a blank one, shows Inter details. Exactly one of the two sections is
                // printed.
                if (drStudent["AdmissionStatus"].ToString() != "L")
                {
                    sbResult.Append("<tr align='left'><td colspan='4' align='left' class='reportHeading2WithBackground'>Inter Details</td></tr>");

                    sbResult.Append("<tr align='left'>");
                    sbResult.Append("<td class='cellBorder'>H.T.No</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(HttpUtility.HtmlEncode(drStudent["IHTNo"].ToString()) + "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("<td class='cellBorder'>Board</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(HttpUtility.HtmlEncode(drStudent["IBoard"].ToString()) + "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("</tr>");
                    sbResult.Append("<tr align='left'>");
                    sbResult.Append("<td class='cellBorder'>Passed Year</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(HttpUtility.HtmlEncode(drStudent["IYOP"].ToString())+ "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("<td class='cellBorder'>College</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(HttpUtility.HtmlEncode(drStudent["IInstitution"].ToString()) + "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("</tr>");

                    // Same total, obtained and percentage rule as the SSC block, using the
                    // I-prefixed columns.
                    if (drStudent["ITotalMarks"] != DBNull.Value)
                    {
                        dMaxMarks = Convert.ToDouble(drStudent["ITotalMarks"]);

                        if (drStudent["IObtained"] != DBNull.Value)
                        {
                            dObtained = Convert.ToDouble(drStudent["IObtained"]);
                        }

                        dPerc = dObtained / dMaxMarks * 100;
                    }
                                        

                    sbResult.Append("<tr align='left'>");
                    sbResult.Append("<td class='cellBorder'>Max.Marks</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(dMaxMarks + "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("<td class='cellBorder'>Obtained, %</td>");
                    sbResult.Append("<td class='cellBorder'>" + dObtained + ", " + dPerc.ToString("#.00") + "&nbsp;" + "</td>");
                    sbResult.Append("</tr>");
                    
                }
                else
                {

                    // Diploma section for lateral entries, reading D-prefixed columns with the
                    // same layout and marks rule as the Inter section.
                    sbResult.Append("<tr align='left'><td colspan='4' align='left' class='reportHeading2WithBackground'>Diploma Details</td></tr>");

                    sbResult.Append("<tr>");
                    sbResult.Append("<td class='cellBorder'>H.T.No</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(HttpUtility.HtmlEncode(drStudent["DHTNo"].ToString())+ "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("<td class='cellBorder'>Board</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(HttpUtility.HtmlEncode(drStudent["DBoard"].ToString()) + "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("</tr>");
                    sbResult.Append("<tr align='left'>");
                    sbResult.Append("<td class='cellBorder'>Passed Year</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(HttpUtility.HtmlEncode(drStudent["DYOP"].ToString())+ "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("<td class='cellBorder'>College</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(HttpUtility.HtmlEncode(drStudent["DInstitution"].ToString())+ "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("</tr>");

                    // Same calculation on the D-prefixed columns; the accumulators were already
                    // reset before this branch.
                    if (drStudent["DTotalMarks"] != DBNull.Value)
                    {
                        dMaxMarks = Convert.ToDouble(drStudent["DTotalMarks"]);

                        if (drStudent["DObtained"] != DBNull.Value)
                        {
                            dObtained = Convert.ToDouble(drStudent["DObtained"]);
                        }

                        dPerc = dObtained / dMaxMarks * 100;
                    }

                    sbResult.Append("<tr align='left'>");
                    sbResult.Append("<td class='cellBorder'>Max.Marks</td>");
                    sbResult.Append("<td class='cellBorder'>");
                    sbResult.Append(dMaxMarks + "&nbsp;");
                    sbResult.Append("</td>");
                    sbResult.Append("<td class='cellBorder'>Obtained, %</td>");
                    sbResult.Append("<td class='cellBorder'>" + dObtained + ", " + dPerc.ToString("#.00") + "&nbsp;" + "</td>");
                    sbResult.Append("</tr>");
                }

                // The Degree section appears only when GHTNo is neither DBNull nor an empty
                // string; otherwise it is left out entirely.
                if (drStudent["GHTNo"] != DBNull.Value )
                {
                    if (drStudent["GHTNo"].ToString() != string.Empty)
                    {
                        // Reset again, because the Inter or Diploma figures are still held in the
                        // accumulators at this point.
                        dMaxMarks = 0d;
                        dObtained = 0d;
                        dPerc = 0d;

                        sbResult.Append("<tr align='left'><td colspan='4' align='left' class='reportHeading2WithBackground'>Degree Details</td></tr>");

                        sbResult.Append("<tr>");
                        sbResult.Append("<td class='cellBorder'>H.T.No</td>");
                        sbResult.Append("<td class='cellBorder'>");
                        sbResult.Append(HttpUtility.HtmlEncode(drStudent["GHTNo"].ToString())+ "&nbsp;");
                        sbResult.Append("</td>");
                        sbResult.Append("<td class='cellBorder'>Board</td>");
                        sbResult.Append("<td class='cellBorder'>");
                        sbResult.Append(HttpUtility.HtmlEncode(drStudent["GBoard"].ToString())+ "&nbsp;");
                        sbResult.Append("</td>");
                        sbResult.Append("</tr>");
                        sbResult.Append("<tr align='left'>");
                        sbResult.Append("<td class='cellBorder'>Passed Year</td>");
                        sbResult.Append("<td class='cellBorder'>");
                        sbResult.Append(HttpUtility.HtmlEncode(drStudent["GYOP"].ToString())+ "&nbsp;");
                        sbResult.Append("</td>");
                        sbResult.Append("<td class='cellBorder'>College</td>");
                        sbResult.Append("<td class='cellBorder'>");
                        sbResult.Append(HttpUtility.HtmlEncode(drStudent["GInstitution"].ToString())+ "&nbsp;");
                        sbResult.Append("</td>");
                        sbResult.Append("</tr>");

                        // Degree marks follow the same rule, from the G-prefixed columns.
                        if (drStudent["GTotalMarks"] != DBNull.Value)
                        {
                            dMaxMarks = Convert.ToDouble(drStudent["GTotalMarks"]);

                            if (drStudent["GObtained"] != DBNull.Value)
                            {
                                dObtained = Convert.ToDouble(drStudent["GObtained"]);
                            }

                            dPerc = dObtained / dMaxMarks * 100;
                        }

                        sbResult.Append("<tr align='left'>");
                        sbResult.Append("<td class='cellBorder'>Max.Marks</td>");
                        sbResult.Append("<td class='cellBorder'>");
                        sbResult.Append(dMaxMarks + "&nbsp;");
                        sbResult.Append("</td>");
                        sbResult.Append("<td class='cellBorder'>Obtained, %</td>");
                        sbResult.Append("<td class='cellBorder'>" + dObtained + ", " + dPerc.ToString("#.00") + "&nbsp;" + "</td>");
                        sbResult.Append("</tr>");
                    }
                }

                // Parent and guardian rows read father, mother and local-guardian columns; blank
                // fields still produce full cells through the trailing &nbsp;.
                sbResult.Append("<tr align='left'><td colspan='4' align='left' class='reportHeading2WithBackground'>Parent/Gurdian Details</td></tr>");

                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Father Name</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["FatherName"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Father Occupation</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["FatherOccupation"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Income</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["AnnualIncome"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Email</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["FatherEmailID"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Phone.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["FatherMobileNumber"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Mobile.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["FatherEmailID"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Mother Name</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["MotherName"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Occupation</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["MotherOccupation"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Phone.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["MotherLandlineNumber"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Mobile.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["MotherMobileNumber"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Email</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["MotherEmailID"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                // Two filler cells keep this row at four columns, since there is only one field to
                // show.
                sbResult.Append("<td class='cellBorder'>&nbsp;</td>");
                sbResult.Append("<td class='cellBorder'>&nbsp;</td>");
                sbResult.Append("</tr>");


                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Gurdian Name</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["LocalGuardianName"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Gurdian Address</td>");
                sbResult.Append("<td valign='top' class='cellBorder'>");
                sbResult.Append( HttpUtility.HtmlEncode(drStudent["LocalAddress"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                sbResult.Append("<tr align='left'>");
                sbResult.Append("<td class='cellBorder'>Phone.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["GuardianContactNumber"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("<td class='cellBorder'>Mobile.No</td>");
                sbResult.Append("<td class='cellBorder'>");
                sbResult.Append(HttpUtility.HtmlEncode(drStudent["GuardianMobileNumber"].ToString())+ "&nbsp;");
                sbResult.Append("</td>");
                sbResult.Append("</tr>");
                
                // Closes the outer table and the wrapper div opened at the top; both closing tags
                // are written only on the path that wrote the opening tags.
                sbResult.Append("</table>");
                sbResult.Append("</div>");



            }
            else
            {
                // Plain text rather than HTML; the caller receives this string in place of the
                // report.
                sbResult.Append("Invalid roll number");
            }
        }
        else
        {
            // Reached when GetAdmissionRegister returns null rather than a table.
            sbResult.Append("Sorry, database error");
        }
        return sbResult.ToString();
    }
    #endregion

    #region CAP Report

    #region Marks Score Calculation for CAP Report

    /// <summary>
    /// Sums a maximum-marks total from column names alone, starting at column index 2, so the first
    /// two columns never count. Each name is split on '_'; with three or more parts, the third part
    /// is a type code worth a fixed amount (T 100, L 75, S 50, V 100, M 50), and any other code
    /// adds nothing. A name with fewer than three parts counts 100. Example: columns RollNo, Name,
    /// Maths_12_T, Physics_13_L and Total give 100 + 75 + 100 = 275.
    /// </summary>
    public double ExamTotalMaxMarks(DataColumnCollection TableColums)
    {
        double dMaxMarks = 0;

        for (int i = 2; i < TableColums.Count; i++)
        {
            string[] aSubEx;
            int iTempLength;

            aSubEx = TableColums[i].ColumnName.Split('_');
            iTempLength = aSubEx.Length;

            if (iTempLength >= 3)
            {
                // Codes are compared case-sensitively, so a lower-case "t" falls through every
                // branch and adds nothing.
                if (aSubEx[2] == "T") //theory
                {
                    dMaxMarks = dMaxMarks + 100;
                }
                else if (aSubEx[2] == "L") // lab
                {
                    dMaxMarks = dMaxMarks + 75;
                }
                else if (aSubEx[2] == "S") //Seminar
                {
                    dMaxMarks = dMaxMarks + 50;
                }
                else if (aSubEx[2] == "V") //viva
                {
                    dMaxMarks = dMaxMarks + 100;
                }
                else if (aSubEx[2] == "M") //Mini project
                {
                    dMaxMarks = dMaxMarks + 50;
                }
            }
            else
            {
                // Names without a third part, including names with no underscore at all, are
                // treated as a 100-mark column.
                dMaxMarks = dMaxMarks + 100;
            }
        }

        return dMaxMarks;
    }

    /// <summary>
    /// Like the first overload, but the loop starts at StartColumnIndex and the amount comes from a
    /// number in the name rather than a letter. With exactly three parts the number is the third
    /// part; with four or more it is the fourth. The number 80 counts as 100, 50 counts as 75, and
    /// any other number is added as it is. Example: Sub_5_80 adds 100, Sub_5_50 adds 75, Sub_5_X_25
    /// adds 25, and a name with fewer than three parts adds 100.
    /// </summary>
    public double ExamTotalMaxMarks(DataColumnCollection TableColums, int StartColumnIndex)
    {
        double dMaxMarks = 0;

        // If StartColumnIndex is at or beyond the column count, the loop does not run and the
        // result is 0.
        for (int i = StartColumnIndex; i < TableColums.Count; i++)
        {
            string[] aSubEx;
            int iTempLength;

            aSubEx = TableColums[i].ColumnName.Split('_');
            iTempLength = aSubEx.Length;

            if (iTempLength >= 3)
            {
                int iTimesFlag = 0;

                if (iTempLength == 3)
                {
                    // Convert.ToInt16 throws FormatException when the part is not a whole number
                    // and OverflowException outside the Int16 range, so every column from the
                    // start index with three or more parts must carry a number in this position.
                    iTimesFlag = Convert.ToInt16(aSubEx[2]);
                }
                else 
                {
                    // With four or more parts, the third part is skipped and only the fourth is
                    // read; any parts after the fourth are ignored.
                    iTimesFlag = Convert.ToInt16(aSubEx[3]);
                }

                if (iTimesFlag == 80)
                {
                    dMaxMarks = dMaxMarks + 100;
                }
                else if (iTimesFlag == 50)
                {
                    dMaxMarks = dMaxMarks + 75;
                }
                else
                {
                    // Any number other than 80 or 50 is added unchanged, including 0 and negative
                    // values.
                    dMaxMarks = dMaxMarks + iTimesFlag;
                }
                
            }
            else
            {
                // As in the first overload, a name with fewer than three parts counts 100.
                dMaxMarks = dMaxMarks + 100;
            }


        }

        return dMaxMarks;
    }

    /// <summary>
    /// Builds the total from per-type maxima stored for the given course, semester, branch and
    /// marks semester. GetMaxMarksBySemester returns a DataSet whose first table supplies a maxima
    /// row and whose second maps SubjectId to SubjectType, plus an out count iTerms. Column names
    /// from index 2 on are split on '_': the second part is the subject id and an optional third
    /// part the type letter. When the DataSet is null or its first table is empty, the name-only
    /// overload supplies the result instead.
    /// </summary>
    public double ExamTotalMaxMarks(int CourseId,int SemesterId,int MarksSemester,int BranchId,DataColumnCollection TableColums)
    {
        double dMaxMarks = 0;

        // Replaces the shared objDal member with a new instance, as ShowStudentDetails does.
        objDal = new NsCAPDAL.CAPAdminDAL();

         int iTerms = 0;
            // iTerms is filled by this call and limits how many combined Z columns are counted
            // below.
            DataSet ds = objDal.GetMaxMarksBySemester(CourseId, SemesterId, BranchId, MarksSemester, out iTerms);
            if (ds != null)
            {
                // Both tables are read by position, so a non-null DataSet must carry at least two
                // tables.
                DataTable dt = ds.Tables[0];
                DataTable dtSubject = ds.Tables[1];

                if (dt.Rows.Count > 0)
                {
                    // Only the first maxima row is used, and its values apply to every column of
                    // the same type.
                    DataRow dr = dt.Rows[0];
                    // Counts the combined theory-and-lab columns handled so far; it starts at 1,
                    // and only Z columns advance it.
                    int iTerm_1 = 1;

                    // Columns before index 2 are skipped, as in the first overload.
                    for (int i = 2; i < TableColums.Count; i++)
                    {

                        string[] aSubEx;
                        int iTempLength, iSubjectId;
                        char cType;

                        aSubEx = TableColums[i].ColumnName.Split('_');
                        iTempLength = aSubEx.Length;

                        iSubjectId = 0;

                        // A name without an underscore skips straight to the LAB check at the
                        // bottom.
                        if (iTempLength > 1)
                        {
                            // The second part must parse as an Int16, or Convert.ToInt16 throws.
                            iSubjectId = Convert.ToInt16(aSubEx[1]);

                            cType = '-';

                            if (iTempLength > 2)
                            {
                                // Convert.ToChar on a string throws unless the part is exactly one
                                // character, so a third part such as "TH" fails here.
                                cType = Convert.ToChar(aSubEx[2]);
                            }

                            // With no type in the name, the type comes from the subject table by
                            // id; if no row matches, cType stays '-' and the LAB check decides the
                            // amount.
                            if (cType == '-')
                            {
                                // The id is an integer, so it is concatenated straight into the
                                // DataTable filter expression.
                                DataRow[] drSubject = dtSubject.Select("SubjectId=" + iSubjectId);
                                if (drSubject.Length > 0)
                                {
                                    cType = Convert.ToChar(drSubject[0]["SubjectType"]);

                                }

                            }

                            if (cType != '-')
                            {
                                switch (cType)
                                {
                                    case 'T': //theory
                                    case 'Z': //theory + lab
                                        {
                                            // T columns always add the theory maxima. Z columns
                                            // add them only while iTerm_1 is at most iTerms, so
                                            // only the first iTerms Z columns count. Example:
                                            // iTerms 2 and three Z columns; the first two each add
                                            // ExtTheory + IntTheory and move iTerm_1 to 3, and the
                                            // third adds nothing. With iTerms 0, no Z column
                                            // counts.
                                            if (cType == 'T' || iTerm_1 <= iTerms)
                                            {
                                                // Each half is added only when it is not DBNull, so
                                                // a missing external or internal maximum counts as 0
                                                // instead of failing the conversion.
                                                if (dr["ExtTheory"] != DBNull.Value)
                                                {
                                                    dMaxMarks += Convert.ToDouble(dr["ExtTheory"]);
                                                }

                                                if (dr["IntTheory"] != DBNull.Value)
                                                {
                                                    dMaxMarks += Convert.ToDouble(dr["IntTheory"]);
                                                }

                                                if (cType == 'Z')
                                                {
                                                    iTerm_1++;
                                                }

                                            }
                                        }
                                        break;
                                    // Lab, project, mini project, viva and seminar columns follow
                                    // one pattern: the external plus the internal maximum from the
                                    // matching columns, skipping nulls.
                                    case 'L': //Lab
                                        {
                                            if (dr["ExtLab"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["ExtLab"]);
                                            }

                                            if (dr["IntLab"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["IntLab"]);
                                            }
                                        }
                                        break;
                                    case 'P': //project
                                        {
                                            if (dr["ExtProject"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["ExtProject"]);
                                            }

                                            if (dr["IntProject"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["IntProject"]);
                                            }
                                        }
                                        break;
                                    case 'M': //Mini project
                                        {
                                            if (dr["ExtMiniProj"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["ExtMiniProj"]);
                                            }

                                            if (dr["IntMiniProj"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["IntMiniProj"]);
                                            }
                                        }
                                        break;
                                    case 'V': //Viva
                                        {
                                            if (dr["ExtViva"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["ExtViva"]);
                                            }

                                            if (dr["IntViva"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["IntViva"]);
                                            }
                                        }
                                        break;
                                    case 'S': //Seminar
                                        {
                                            if (dr["ExtSeminar"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["ExtSeminar"]);
                                            }

                                            if (dr["IntSeminar"] != DBNull.Value)
                                            {
                                                dMaxMarks += Convert.ToDouble(dr["IntSeminar"]);
                                            }
                                        }
                                        break;
                                    // A type letter outside the listed cases, including a
                                    // lower-case one, contributes nothing to the total.
                                    default:
                                        {
                                            dMaxMarks += 0;
                                        }
                                        break;

                                }

                            }else if (aSubEx[0].ToUpper().IndexOf("LAB", 0) > 0)
                            {
                                // Reached when no type was found. IndexOf("LAB") > 0 means LAB
                                // appears in the upper-cased first part but not at its very start,
                                // so "PhysicsLab" counts 75, while "LabWork", where the index is
                                // 0, falls to the 100 case.
                                dMaxMarks = dMaxMarks + 75;
                            }
                            else
                            {
                                // Any other untyped column counts as a 100-mark column.
                                dMaxMarks = dMaxMarks + 100;
                            }
                        }
                        else if (aSubEx[0].ToUpper().IndexOf("LAB", 0) > 0)
                        {
                            // The same LAB rule applies to names with no underscore, using the
                            // whole name.
                            dMaxMarks = dMaxMarks + 75;
                        }
                        else
                        {
                            dMaxMarks = dMaxMarks + 100;
                        }

                    }
                }
                else
                {
                    // No maxima row for this course and semester, so the fixed amounts by type
                    // letter are used instead.
                    dMaxMarks = ExamTotalMaxMarks(TableColums);
                }
            }
            else
            {
                // The data layer returned no DataSet, so the same fixed-amount fallback is used.
                dMaxMarks = ExamTotalMaxMarks(TableColums);
            }

        // The result is the sum over all columns from index 2; with two or fewer columns it is 0
        // on every path.
        return dMaxMarks;
    }
    #endregion

   
    #endregion
}
