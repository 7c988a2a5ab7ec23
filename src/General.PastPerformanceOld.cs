/*
 * Builds an HTML report of a student's past academic record from a single data-access call,
 * returning it as one string. The method reads the student header, the per-semester exam results,
 * the internal marks and a sequence of attendance tables, all by fixed table positions in the
 * returned DataSet. External results appear in one of two layouts chosen by the exam-system flag
 * the data layer returns: a marks layout with percentage totals, or a grade layout with SGPA and
 * CGPA. Attendance and internal marks are emitted semester by semester in the order of the
 * semester list in table 1. A shared flag records whether any semester produced a table, which
 * decides which buttons close the report.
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
using System.Text;

public partial class General
{
    /// <summary>
    /// Returns the report markup, or an empty string when the data layer returns null or fewer than
    /// two tables. ExamSystem is always assigned from the data layer's out value: 'M' selects the
    /// marks layout, and any other value selects the grade layout. The four booleans independently
    /// switch the wrapping div and buttons, the student header, the external marks section, and the
    /// attendance plus internal marks section.
    /// </summary>
    public string StudentPastPerformanceOld(string RollNo, bool IsShowStudentData, bool IsShowUtilityButtons, bool ShowAttendance, bool ShowMarks, out char ExamSystem)
    {
        // Every section appends to this single builder in document order, so the order of the
        // blocks below is the order of the rendered report.
        StringBuilder sb = new StringBuilder();
        NsCAPDAL.CAPAdminDAL pObj = new NsCAPDAL.CAPAdminDAL();
        string stuName = "";
        string courseName = "";
        string branchName = "";
        string semName = "";
        // The 'M' default is overwritten by the out argument of the call below before it is read
        // anywhere.
        char examSystem = 'M';
        // Tables are read by position. Table 0 is the student header, 1 the semester list, 2 the
        // subject catalogue, 4 the external marks, 5 the internal marks, and from 6 onward one
        // attendance table per semester.
        DataSet res = pObj.ShowStudentPastPerformance(RollNo, out examSystem);
        ExamSystem = examSystem;
        // Only two tables are required to enter, yet the marks section reads tables 2 to 5 and the
        // attendance section reads table 5. A result with fewer tables therefore only suits calls
        // where ShowMarks and ShowAttendance are false.
        if (res != null && res.Tables.Count >= 2)
        {
            DataTable dt1 = res.Tables[0];
            DataTable dt2 = res.Tables[1];
            // The first row of table 0 is read without a row check, so the data layer must return
            // at least one header row whenever it returns a result.
            DataRow dr1 = dt1.Rows[0];
            stuName = dr1["StudentName"].ToString();
            courseName = dr1["Course"].ToString();
            branchName = dr1["Branch"].ToString();
            semName = dr1["Semester"].ToString();
            short CourseId = Convert.ToInt16(dr1["CourseId"]);
            short BranchId = Convert.ToInt16(dr1["BranchId"]);
            short SemesterId = Convert.ToInt16(dr1["SemesterId"]);
            short Batch = Convert.ToInt16(dr1["Batch"]);
            // Set to true whenever any semester renders an external marks or attendance table, and
            // read at the end to choose between the full utility buttons and a lone Cancel button.
            bool flag = false;

            if (IsShowUtilityButtons)
            {
                // Opens a wrapper div that is closed just before the buttons at the end of the
                // method, so the report body sits inside it while the buttons sit outside.
                sb.Append("<div id='tblReport' style='background-color:White'>");
            }

            if (IsShowStudentData)
            {
                sb.Append("<table width='100%' cellspacing='0' >");
                sb.Append("<tr><td colspan='6' align='center'>" + ReportHead("STUDENT PERFORMANCE (Previuos Years)") + "</td></tr>");
                sb.Append("<tr><td colspan='6'><hr/></td></tr>");
                // Every value taken from the data is HTML-encoded before it is inserted, while the
                // fixed labels and layout markup are written as they are.
                sb.Append("<tr><td style='width:10%' align='right' class='reportHeading2'>Roll No</td><td style='width:1%'>:</td><td style='width:39%' align='left' class='reportData2'>" + HttpUtility.HtmlEncode(RollNo) + "</td>");
                sb.Append("<td style='width:10%' align='right' class='reportHeading2'>Name</td><td style='width:1%'>:</td><td align='left' class='reportData2'>" + HttpUtility.HtmlEncode(stuName) + "</td></tr>");
                sb.Append("<tr><td align='right' class='reportHeading2'>Course</td><td>:</td><td align='left' class='reportData2'>" + HttpUtility.HtmlEncode(courseName) + "</td>");

                // With a branch, the branch fills the right half of the Course row and the
                // semester gets a row of its own. Without a branch, the semester takes that right
                // half instead.
                if (branchName != "")
                {
                    sb.Append("<td align='right' class='reportHeading2'>Branch</td><td>:</td><td align='left' class='reportData2'>" + HttpUtility.HtmlEncode(branchName) + "</td></tr>");
                    if (semName != "")
                    {
                        sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left' class='reportData2'>" + HttpUtility.HtmlEncode(semName) + "</td></tr>");
                    }
                }
                else if (semName != "")
                {
                    sb.Append("<td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left' class='reportData2'>" + HttpUtility.HtmlEncode(semName) + "</td></tr>");
                }

                sb.Append("<tr>");
                sb.Append("<td align='right' class='reportHeading2'>Tenth</td><td>:</td>");
                // The tenth and inter lines each show the marks and percent columns from the
                // header row, joined by a comma, in a cell spanning the remaining four columns.
                sb.Append("<td align='left' class='reportData2' colspan='4'>" + HttpUtility.HtmlEncode(dr1["TMarks"].ToString()) + ", " + HttpUtility.HtmlEncode(dr1["TPercent"].ToString()) + "</td>");
                sb.Append("</tr>");
                sb.Append("<tr>");
                sb.Append("<td align='right' class='reportHeading2'>Inter</td><td>:</td>");
                sb.Append("<td align='left' class='reportData2' colspan='4'>" + HttpUtility.HtmlEncode(dr1["IMarks"].ToString()) + ", " + HttpUtility.HtmlEncode(dr1["IPercent"].ToString()) + "</td>");
                sb.Append("</tr>");
                sb.Append("<tr><td colspan='6'><hr/></td></tr>");
                sb.Append("</table>");
            }

            if (ShowMarks)
            {
                // Table 3 is taken here but not read again in this method. Only the subject
                // catalogue and the external marks table drive the layout.
                DataTable subjects = res.Tables[2];
                DataTable facultyNames = res.Tables[3];
                DataTable dtEM = res.Tables[4];
                DataView dv = dtEM.DefaultView;
                // Gives the distinct SemesterId and SubjectId pairs from the external marks, so
                // each subject counts once per semester even if it has several mark rows.
                DataTable semesters = dv.ToTable(true, new string[] { "SemesterId", "SubjectId" });

                // These are running totals across semesters. In marks mode, TimMarks sums the
                // maximum marks and TMaxMarks sums the marks obtained, and the two feed the Total
                // Average line. TMinMarks and TimBacklogs sum credits. In grade mode, TmBacklogs
                // sums grade points times credits and TimCredits sums the credits, giving the
                // CGPA. Both are set to -1 once a semester fails.
                double TimMarks = 0;
                double TMaxMarks = 0;
                double TMinMarks = 0;
                double TimBacklogs = 0;
                double TmBacklogs = 0;
                double TimCredits = 0;

                sb.Append("<span class='reportHeading2'>EXTERNAL MARKS</span><br/>");
                // Each row of table 1 is one semester. A semester with no external marks rows is
                // skipped entirely, so it produces no heading and no table.
                foreach (DataRow drExam in dt2.Rows)
                {
                    short semId = Convert.ToInt16(drExam["SemesterId"]);
                    DataRow[] drs = dtEM.Select("SemesterId=" + semId);
                    if (drs.Length > 0)
                    {
                        DataTable theorySubs = new DataTable();
                        DataTable labSubs = new DataTable();
                        DataTable projects = new DataTable();

                        theorySubs.Columns.Add("SubjectId", typeof(System.Int16));
                        labSubs.Columns.Add("SubjectId", typeof(System.Int16));
                        projects.Columns.Add("SubjectId", typeof(System.Int16));
                        DataRow[] drst = semesters.Select("SemesterId=" + semId);
                        // Index 0 holds the semester's summed totalmaxmarks, which is the
                        // denominator of the semester percentage. Index 1 holds its summed
                        // subjectcredits, which is shown in the header as Max.Cr.
                        double[] semesterMarks = new double[2];
                        // Compute returns DBNull when no row matches or the column is all null, so
                        // the check leaves the value at zero in that case.
                        object oWt = dtEM.Compute("sum(totalmaxmarks)", "semesterid=" + drExam["semesterid"].ToString());
                        if (oWt != null && oWt != DBNull.Value)
                        {
                            semesterMarks[0] = Convert.ToDouble(oWt);
                        }
                        TimMarks += semesterMarks[0];

                        oWt = dtEM.Compute("sum(subjectcredits)", "semesterid=" + drExam["semesterid"].ToString());
                        if (oWt != null && oWt != DBNull.Value)
                        {
                            semesterMarks[1] += Convert.ToDouble(oWt);
                        }
                        TMinMarks += semesterMarks[1];

                        DataRow[] drTemp = null;
                        // Sorts the semester's subjects by the SubjectType in the catalogue: 'T'
                        // goes to theory, 'L' to lab, and any other type to projects. Subjects
                        // missing from the catalogue are dropped. The header loops and the value
                        // loops below both walk these three tables in the order theory, lab,
                        // projects, which keeps the columns aligned.
                        foreach (DataRow dr in drst)
                        {
                            drTemp = subjects.Select("SubjectId=" + dr["SubjectId"]);
                            if (drTemp.Length > 0)
                            {
                                char subType = Convert.ToChar(drTemp[0]["SubjectType"]);
                                DataRow drSub = null;
                                switch (subType)
                                {
                                    case 'T':
                                        drSub = theorySubs.NewRow();
                                        drSub["SubjectId"] = dr["SubjectId"].ToString();
                                        theorySubs.Rows.Add(drSub);
                                        break;
                                    case 'L':
                                        drSub = labSubs.NewRow();
                                        drSub["SubjectId"] = dr["SubjectId"].ToString();
                                        labSubs.Rows.Add(drSub);
                                        break;
                                    default:
                                        drSub = projects.NewRow();
                                        drSub["SubjectId"] = dr["SubjectId"].ToString();
                                        projects.Rows.Add(drSub);
                                        break;
                                }
                            }
                        }
                        sb.Append("<span class='reportHeading2' align='left'>" + HttpUtility.HtmlEncode(drExam["SemesterName"].ToString()) + "</span>");
                        sb.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
                        sb.Append("<tr class='reportHeading2WithBackground'><td>&nbsp;</td>");
                        // Writes one header cell per subject using its ShortForm, or a blank cell
                        // if the catalogue has no row for the subject.
                        foreach (DataRow dr in theorySubs.Rows)
                        {
                            drTemp = subjects.Select("SubjectId=" + dr["SubjectId"].ToString());
                            if (drTemp.Length > 0)
                            {
                                sb.Append("<td>" + HttpUtility.HtmlEncode(drTemp[0]["ShortForm"].ToString()) + "</td>");
                            }
                            else
                            {
                                sb.Append("<td>&nbsp;</td>");
                            }
                        }
                        foreach (DataRow dr in labSubs.Rows)
                        {
                            drTemp = subjects.Select("SubjectId=" + dr["SubjectId"].ToString());
                            if (drTemp.Length > 0)
                            {
                                sb.Append("<td>" + HttpUtility.HtmlEncode(drTemp[0]["ShortForm"].ToString()) + "</td>");
                            }
                            else
                            {
                                sb.Append("<td>&nbsp;</td>");
                            }
                        }
                        foreach (DataRow dr in projects.Rows)
                        {
                            drTemp = subjects.Select("SubjectId=" + dr["SubjectId"].ToString());
                            if (drTemp.Length > 0)
                            {
                                sb.Append("<td>" + HttpUtility.HtmlEncode(drTemp[0]["ShortForm"].ToString()) + "</td>");
                            }
                            else
                            {
                                sb.Append("<td>&nbsp;</td>");
                            }
                        }
                        // The last header column is the marks total with the credit sum in marks
                        // mode, or SGPA otherwise.
                        if (examSystem == 'M')
                        {
                            sb.Append("<td>Total<br/>(Max.Cr:&nbsp;" + semesterMarks[1] + ")</td>");
                        }
                        else
                        {
                            sb.Append("<td>SGPA</td>");
                        }
                        sb.Append("</tr>");
                        // topTotal and bottomTotal are the semester's marks obtained and its
                        // credits in marks mode. The four builders each hold one table row that
                        // grows a cell per subject across all three subject loops, and the rows
                        // are emitted only after every subject has been visited.
                        double topTotal = 0;
                        double bottomTotal = 0;
                        StringBuilder iMarksStr = new StringBuilder();
                        StringBuilder eMarksStr = new StringBuilder();
                        StringBuilder creditsStr = new StringBuilder();
                        StringBuilder gradeStr = new StringBuilder();
                        iMarksStr.Append("<tr><td class='cellBorder'>Internal</td>");
                        eMarksStr.Append("<tr><td class='cellBorder'>External</td>");
                        creditsStr.Append("<tr><td class='cellBorder'>Credits</td>");
                        gradeStr.Append("<tr><td class='cellBorder'><b>Grade</b></td>");
                        // sIMax and sEMax are the sums of the internal and external marks. sSGPA
                        // and sTot are the sum of grade points times credits and the sum of
                        // credits. CGPAType begins at '-' and becomes 'P' or 'F' once a grade is
                        // seen.
                        double sIMax = 0;
                        double sEMax = 0;
                        double sSGPA = 0;
                        double sTot = 0;
                        char CGPAType = '-';
                        foreach (DataRow dr in theorySubs.Rows)
                        {
                            // The subject is looked up in the external marks by id alone, and the
                            // first matching row supplies the values.
                            drTemp = dtEM.Select("SubjectId=" + dr["SubjectId"]);
                            if (drTemp.Length > 0)
                            {
                                if (examSystem == 'M')
                                {
                                    double m1 = 0;
                                    double c1 = 0;
                                    // Null credits or marks count as zero, so a subject with no
                                    // recorded values still fills its column with 0 and its totals
                                    // are unaffected.
                                    if (drTemp[0]["Credits"] != DBNull.Value)
                                    {
                                        c1 = Convert.ToDouble(drTemp[0]["Credits"]);
                                    }
                                    if (drTemp[0]["IMarks"] != DBNull.Value)
                                    {
                                        m1 = Convert.ToDouble(drTemp[0]["IMarks"]);
                                    }
                                    iMarksStr.Append("<td class='cellBorder'>" + m1 + "</td>");
                                    sIMax += m1;
                                    topTotal += m1;
                                    m1 = 0;
                                    if (drTemp[0]["EMarks"] != DBNull.Value)
                                    {
                                        m1 = Convert.ToDouble(drTemp[0]["EMarks"]);
                                    }
                                    // External marks of -1 and -2 are markers, not scores. Only
                                    // positive values are added to the totals. For example,
                                    // internal 20 and external -1 add 20 to topTotal, while
                                    // internal 20 and external 45 add 65.
                                    topTotal += m1 > 0 ? m1 : 0;
                                    sEMax += m1 > 0 ? m1 : 0;
                                    // A subject with zero credits has its external and credits
                                    // cells coloured red.
                                    eMarksStr.Append("<td class='cellBorder' " + (c1 == 0 ? "style='color:Red'" : "") + ">");
                                    // An external value of -2 leaves the cell empty, -1 is shown
                                    // as "A", and any other value is printed as the number.
                                    if (m1 != -2)
                                    {
                                        eMarksStr.Append((m1 == -1 ? "A" : m1.ToString()));
                                    }
                                    eMarksStr.Append("</td>");
                                    creditsStr.Append("<td class='cellBorder' " + (c1 == 0 ? "style='color:Red'" : "") + ">" + c1 + "</td>");
                                    bottomTotal += c1;
                                }
                                else
                                {
                                    // An "F" grade is shown in red and any other grade in blue.
                                    gradeStr.Append("<td class='cellBorder' align='center' style='color:"
                                        + (drTemp[0]["grade"].ToString() == "F" ? "Red" : "Blue") + " '>");
                                    gradeStr.Append(HttpUtility.HtmlEncode(drTemp[0]["grade"].ToString()));
                                    gradeStr.Append("</td>");
                                    // A single F anywhere in the semester makes CGPAType 'F' for
                                    // the rest of the semester. Otherwise the first graded subject
                                    // sets it to 'P'.
                                    if (drTemp[0]["grade"].ToString() == "F")
                                    {
                                        CGPAType = 'F';
                                    }
                                    else if (CGPAType != 'F')
                                    {
                                        CGPAType = 'P';
                                    }
                                    // Only subjects with both grade points and credits enter the
                                    // SGPA. For example, 8 points with 4 credits and 6 points with
                                    // 2 credits give sSGPA 44 and sTot 6, so the SGPA is 7.33.
                                    if (drTemp[0]["gradepoints"] != DBNull.Value && drTemp[0]["subjectcredits"] != DBNull.Value)
                                    {
                                        sSGPA += Convert.ToDouble(drTemp[0]["gradepoints"]) * Convert.ToDouble(drTemp[0]["subjectcredits"]);
                                        sTot += Convert.ToDouble(drTemp[0]["subjectcredits"]);
                                    }
                                }
                            }
                            else if (examSystem == 'M')
                            {
                                iMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                eMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                creditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                            else
                            {
                                gradeStr.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                        }
                        // Lab subjects follow the same rules as theory subjects, so their cells
                        // come right after the theory columns.
                        foreach (DataRow dr in labSubs.Rows)
                        {
                            drTemp = dtEM.Select("SubjectId=" + dr["SubjectId"]);
                            if (drTemp.Length > 0)
                            {
                                if (examSystem == 'M')
                                {
                                    double m1 = 0;
                                    double c1 = 0;
                                    if (drTemp[0]["Credits"] != DBNull.Value)
                                    {
                                        c1 = Convert.ToDouble(drTemp[0]["Credits"]);
                                    }
                                    if (drTemp[0]["IMarks"] != DBNull.Value)
                                    {
                                        m1 = Convert.ToDouble(drTemp[0]["IMarks"]);
                                    }
                                    sIMax += m1;
                                    iMarksStr.Append("<td class='cellBorder'>" + m1 + "</td>");
                                    topTotal += m1;
                                    m1 = 0;
                                    if (drTemp[0]["EMarks"] != DBNull.Value)
                                    {
                                        m1 = Convert.ToDouble(drTemp[0]["EMarks"]);
                                    }
                                    topTotal += m1 > 0 ? m1 : 0;
                                    sEMax += m1 > 0 ? m1 : 0;
                                    eMarksStr.Append("<td class='cellBorder' " + (c1 == 0 ? "style='color:Red'" : "") + ">");
                                    if (m1 != -2)
                                    {
                                        eMarksStr.Append((m1 == -1 ? "A" : m1.ToString()));
                                    }
                                    eMarksStr.Append("</td>");
                                    creditsStr.Append("<td class='cellBorder' " + (c1 == 0 ? "style='color:Red'" : "") + ">" + c1 + "</td>");
                                    bottomTotal += c1;
                                }
                                else
                                {
                                    gradeStr.Append("<td class='cellBorder' style='color:"
                                        + (drTemp[0]["grade"].ToString() == "F" ? "Red" : "Blue") + "'>");
                                    gradeStr.Append(HttpUtility.HtmlEncode(drTemp[0]["grade"].ToString()));
                                    gradeStr.Append("</td>");
                                    if (drTemp[0]["grade"].ToString() == "F")
                                    {
                                        CGPAType = 'F';
                                    }
                                    else if (CGPAType != 'F')
                                    {
                                        CGPAType = 'P';
                                    }
                                    if (drTemp[0]["gradepoints"] != DBNull.Value && drTemp[0]["subjectcredits"] != DBNull.Value)
                                    {
                                        sSGPA += Convert.ToDouble(drTemp[0]["gradepoints"]) * Convert.ToDouble(drTemp[0]["subjectcredits"]);
                                        sTot += Convert.ToDouble(drTemp[0]["subjectcredits"]);
                                    }
                                }
                            }
                            else if (examSystem == 'M')
                            {
                                iMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                eMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                creditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                            else
                            {
                                gradeStr.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                        }
                        // Project and other subjects follow the same rules and fill the last
                        // subject columns before the total.
                        foreach (DataRow dr in projects.Rows)
                        {
                            drTemp = dtEM.Select("SubjectId=" + dr["SubjectId"]);
                            if (drTemp.Length > 0)
                            {
                                if (examSystem == 'M')
                                {
                                    double m1 = 0;
                                    double c1 = 0;
                                    if (drTemp[0]["Credits"] != DBNull.Value)
                                    {
                                        c1 = Convert.ToDouble(drTemp[0]["Credits"]);
                                    }
                                    if (drTemp[0]["IMarks"] != DBNull.Value)
                                    {
                                        m1 = Convert.ToDouble(drTemp[0]["IMarks"]);
                                    }
                                    sIMax += m1;
                                    iMarksStr.Append("<td class='cellBorder'>" + m1 + "</td>");
                                    topTotal += m1;
                                    m1 = 0;
                                    if (drTemp[0]["EMarks"] != DBNull.Value)
                                    {
                                        m1 = Convert.ToDouble(drTemp[0]["EMarks"]);
                                    }
                                    topTotal += m1 > 0 ? m1 : 0;
                                    sEMax += m1 > 0 ? m1 : 0;
                                    eMarksStr.Append("<td class='cellBorder' " + (c1 == 0 ? "style='color:Red'" : "") + ">");
                                    if (m1 != -2)
                                    {
                                        eMarksStr.Append((m1 == -1 ? "A" : m1.ToString()));
                                    }
                                    eMarksStr.Append("</td>");
                                    creditsStr.Append("<td class='cellBorder' " + (c1 == 0 ? "style='color:Red'" : "") + ">" + c1 + "</td>");
                                    bottomTotal += c1;
                                }
                                else
                                {
                                    gradeStr.Append("<td class='cellBorder' style='color:"
                                        + (drTemp[0]["grade"].ToString() == "F" ? "Red" : "Blue") + "'>");
                                    gradeStr.Append(HttpUtility.HtmlEncode(drTemp[0]["grade"].ToString()));
                                    gradeStr.Append("</td>");
                                    if (drTemp[0]["grade"].ToString() == "F")
                                    {
                                        CGPAType = 'F';
                                    }
                                    else if (CGPAType != 'F')
                                    {
                                        CGPAType = 'P';
                                    }
                                    if (drTemp[0]["gradepoints"] != DBNull.Value && drTemp[0]["subjectcredits"] != DBNull.Value)
                                    {
                                        sSGPA += Convert.ToDouble(drTemp[0]["gradepoints"]) * Convert.ToDouble(drTemp[0]["subjectcredits"]);
                                        sTot += Convert.ToDouble(drTemp[0]["subjectcredits"]);
                                    }
                                }
                            }
                            else if (examSystem == 'M')
                            {
                                iMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                eMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                creditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                            else
                            {
                                gradeStr.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                        }
                        // In marks mode each of the three rows ends with its sum. The semester's
                        // obtained marks and credits are then added to the running totals.
                        if (examSystem == 'M')
                        {
                            iMarksStr.Append("<td class='cellBorder'>" + sIMax + "</td></tr>");
                            eMarksStr.Append("<td class='cellBorder'>" + sEMax + "</td></tr>");
                            creditsStr.Append("<td class='cellBorder'>" + bottomTotal + "</td></tr>");
                            sb.Append(iMarksStr.ToString());
                            sb.Append(eMarksStr.ToString());
                            sb.Append(creditsStr.ToString());
                            TMaxMarks += topTotal;
                            TimBacklogs += bottomTotal;
                            double m1 = 0;
                            // The semester percentage is obtained divided by maximum times 100,
                            // left at zero when the maximum is zero. For example, 650 out of 800
                            // gives 81.25.
                            if (semesterMarks[0] > 0)
                            {
                                m1 = ((topTotal / semesterMarks[0]) * 100);
                            }
                            // The summary cell spans the subject count plus three columns and
                            // shows "[obtained / maximum]" followed by the percentage. This row is
                            // closed by the shared "</tr>" after the if-else.
                            sb.Append("<tr class='reportHeading2WithBackground'><td colspan='" + (drst.Length + 3) + "'>" + HttpUtility.HtmlEncode(drExam["SemesterName"].ToString()) + "&nbsp;:&nbsp;[ "
                                + topTotal.ToString() + " / " + semesterMarks[0].ToString() + " ] &nbsp;"
                                + m1.ToString("#.00") + "&nbsp;%</td>");
                        }
                        else
                        {
                            // The grade row already began with its label cell. The SGPA cell is
                            // added only when the semester passed, and the shared "</tr>" below
                            // closes the row either way.
                            sb.Append(gradeStr.ToString());
                            if (CGPAType == 'P')
                            {
                                sb.Append("<td class='cellBorder'>" + (sSGPA / sTot).ToString("#.00") + "</td>");
                                // Once any semester has failed, or had no graded subject, the CGPA
                                // totals stay at -1 and later semesters are not added.
                                if (TmBacklogs != -1)
                                {
                                    TmBacklogs = TmBacklogs + sSGPA;
                                    TimCredits = TimCredits + sTot;
                                }
                            }
                            else
                            {
                                // A semester left at 'F' or '-' marks the whole CGPA as not
                                // available by setting both totals to -1.
                                TmBacklogs = -1;
                                TimCredits = -1;
                            }
                        }
                        sb.Append("</tr>");
                        sb.Append("</table>");
                        flag = true;
                    }
                }
                // The overall average is shown only when some semester had a positive maximum. For
                // example, 1300 obtained out of 1600 gives 81.25 %.
                if (examSystem == 'M')
                {
                    if (TimMarks > 0)
                    {
                        double wt = 0;
                        wt = TMaxMarks / TimMarks * 100;
                        sb.Append("<span style='text-align:center;width:100%' class='reportHeading2'>Total Average:&nbsp;[ " + TMaxMarks.ToString() + " / " + TimMarks.ToString() + " ]&nbsp;&nbsp;" + wt.ToString("#.00") + "&nbsp;%</span>");
                    }
                }
                else
                {
                    // A positive weighted sum means every semester passed with credits, so CGPA is
                    // that sum divided by the summed credits. A value of -1, or zero, prints NA.
                    if (TmBacklogs > 0)
                    {
                        sb.Append("<span style='text-align:center;width:100%' class='reportHeading2'>CGPA:&nbsp;" + (TmBacklogs / TimCredits).ToString("#.00") + "&nbsp;</span>");
                    }
                    else
                    {
                        sb.Append("<span style='text-align:center;width:100%' class='reportHeading2'>CGPA:&nbsp;NA</span>");
                    }
                }
            }

            DataTable dtPerformance = res.Tables[5];
            StringBuilder sbInternals = new StringBuilder();
            bool hasInternalData = true;
            // A single-column table or an empty one means there are no internal marks. Nothing
            // below is built from table 5 in that case.
            if (dtPerformance.Columns.Count == 1 || dtPerformance.Rows.Count == 0)
            {
                hasInternalData = false;
            }
            // Index of the next attendance table. Attendance tables are matched to semesters
            // purely by position. The index advances once per semester while tables remain,
            // whether or not that table had data, so the i-th table must belong to the i-th
            // semester row.
            int i = 6;
            if (ShowAttendance)
            {
                DataView dv1 = dtPerformance.DefaultView;
                // Distinct exams and distinct subjects for each semester, taken from the internal
                // marks, supply the rows and columns of each semester's internal-marks grid.
                DataTable dtExams1 = hasInternalData ? dv1.ToTable(true, new string[] { "examid", "examname", "semesterid" }) : null;
                DataTable dtSubjects1 = hasInternalData ? dv1.ToTable(true, new string[] { "semesterid", "subjectid", "shortform" }) : null;
                sb.Append("<br/>");
                sb.Append("<table width='100%' border='0' cellpadding='2' cellspacing='0'>");
                // All of the attendance and internal-marks output sits in one outer table, one row
                // per block, which is closed after the semester loop.
                sb.Append("<tr class='reportHeading2'><td llign='left'>ATTENDANCE</td></tr>");
                foreach (DataRow drSem in dt2.Rows)
                {
                    if (res.Tables.Count > i)
                    {
                        DataTable dtAtt1 = res.Tables[i];
                        int cols = dtAtt1.Columns.Count;
                        short semId = Convert.ToInt16(drSem["SemesterId"]);
                        // Only a table with subject columns beyond the first and at least one row
                        // produces output. Its first row is the only one read.
                        if (cols > 1 && dtAtt1.Rows.Count > 0)
                        {
                            flag = true;
                            sb.Append("<tr class='reportHeading2'><td align='left'>" + HttpUtility.HtmlEncode(drSem["SemesterName"].ToString()) + "</td></tr>");

                            StringBuilder sbHeldBottom = new StringBuilder();
                            StringBuilder sbAttendBottom = new StringBuilder();
                            DataRow drTable = dtAtt1.Rows[0];
                            sb.Append("<tr ><td>");
                            sb.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
                            sb.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'>Subject</td>");
                            sbHeldBottom.Append("<tr><td class='cellBorder'>Held</td>");
                            sbAttendBottom.Append("<tr><td class='cellBorder'>Attend</td>");
                            double topTotal = 0;
                            double bottomTotal = 0;
                            // Sized to the column count but indexed from j - 1, because column 0
                            // is not a subject. A blank or unparsed cell leaves its slot at zero.
                            double[] heldAt = new double[cols];
                            double[] attendAt = new double[cols];
                            for (int j = 1; j < cols; j++)
                            {
                                sb.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dtAtt1.Columns[j].ColumnName) + "</td>");
                                string[] Htraget;
                                // Each subject cell holds the attended and held counts separated
                                // by a backslash, so a value like "18\20" gives attended 18 and
                                // held 20. A value without a backslash produces blank cells in
                                // both rows.
                                if (drTable[j].ToString().Split('\\').Length > 1)
                                {
                                    Htraget = drTable[j].ToString().Split('\\');
                                }
                                else
                                {
                                    Htraget = drTable[j].ToString().Split('\\');
                                }
                                if (Htraget.Length > 1)
                                {
                                    if (Htraget[0] != "")
                                    {
                                        sbAttendBottom.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(Htraget[0]) + "</td>");
                                        attendAt[j - 1] = Convert.ToDouble(Htraget[0]);
                                        bottomTotal = bottomTotal + attendAt[j - 1];
                                    }
                                    else
                                    {
                                        sbAttendBottom.Append("<td class='cellBorder'>&nbsp;</td>");
                                    }
                                    if (Htraget[1] != "")
                                    {
                                        sbHeldBottom.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(Htraget[1]) + "</td>");
                                        heldAt[j - 1] = Convert.ToDouble(Htraget[1]);
                                        topTotal = topTotal + heldAt[j - 1];
                                    }
                                    else
                                    {
                                        sbHeldBottom.Append("<td class='cellBorder'>&nbsp;</td>");
                                    }
                                }
                                else
                                {
                                    sbHeldBottom.Append("<td class='cellBorder'>&nbsp;</td>");
                                    sbAttendBottom.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                            }
                            sb.Append("<td>Total</td>");
                            sb.Append("</tr>");
                            sbHeldBottom.Append("<td class='cellBorder'>" + topTotal + "</td>");
                            sbHeldBottom.Append("</tr>");
                            sbAttendBottom.Append("<td class='cellBorder'>" + bottomTotal + "</td>");
                            sbAttendBottom.Append("</tr>");
                            sb.Append(sbHeldBottom.ToString());
                            sb.Append(sbAttendBottom.ToString());
                            sb.Append("<tr><td class='cellBorder'>%</td>");
                            // The per-subject percentage is attended divided by held times 100,
                            // for example 18 of 20 gives 90.00. A subject with zero held shows 0
                            // formatted with "#.00", which renders as ".00".
                            for (int j = 1; j < cols; j++)
                            {
                                double per = 0;
                                if (heldAt[j - 1] > 0)
                                {
                                    per = (attendAt[j - 1] / heldAt[j - 1]) * 100;
                                }
                                sb.Append("<td class='cellBorder'>" + per.ToString("#.00") + "</td>");
                            }
                            sb.Append("<td class='cellBorder'>&nbsp;");
                            // The overall percentage uses the summed attended and held counts and
                            // is left blank when nothing was held.
                            if (topTotal > 0)
                            {
                                sb.Append(string.Format("{0:0.00}", ((bottomTotal / topTotal) * 100)));
                            }
                            sb.Append("</td>");
                            sb.Append("</tr>");
                            sb.Append("</table>");
                            sb.Append("</td></tr>");
                        }
                        i++;
                    }
                    // Internal marks go into a separate builder while the semesters are walked.
                    // They are appended only after all attendance blocks, under their own heading.
                    if (hasInternalData)
                    {
                        // The exams found for this semester become grid rows, and the semester's
                        // subjects become columns in the order returned by the distinct view.
                        DataRow[] drExams = dtExams1.Select("semesterid=" + drSem["semesterid"].ToString());
                        if (drExams.Length > 0)
                        {
                            DataRow[] drSubs = dtSubjects1.Select("semesterid=" + drSem["semesterid"].ToString());
                            sbInternals.Append("<tr class='reportHeading2'><td align='left'>" + HttpUtility.HtmlEncode(drSem["semestername"].ToString()) + " Internal Marks</td></tr>");
                            sbInternals.Append("<tr><td valign='top'>");
                            sbInternals.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
                            sbInternals.Append("<tr class='reportHeading2WithBackground'>");
                            sbInternals.Append("<td class='cellBorder'>Exam/Subject</td>");
                            foreach (DataRow drSub in drSubs)
                            {
                                sbInternals.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drSub["shortform"].ToString()) + "</td>");
                            }
                            sbInternals.Append("</tr>");
                            foreach (DataRow drExam in drExams)
                            {
                                sbInternals.Append("<tr>");
                                sbInternals.Append("<td class='cellBorder' align='center'>" + HttpUtility.HtmlEncode(drExam["examname"].ToString()) + "</td>");
                                foreach (DataRow drSub in drSubs)
                                {
                                    sbInternals.Append("<td class='cellBorder'>");
                                    // Each cell is the first internal-marks row matching both exam
                                    // and subject. A value of -1 shows "A", -2 shows nothing, null
                                    // or no match shows a blank, and any other value is printed
                                    // encoded.
                                    DataRow[] marks = dtPerformance.Select("examid=" + drExam["examid"].ToString() + " and subjectid=" + drSub["subjectid"].ToString());
                                    if (marks.Length > 0)
                                    {
                                        if (marks[0]["marks"] != DBNull.Value)
                                        {
                                            if (marks[0]["marks"].ToString() == "-1")
                                            {
                                                sbInternals.Append("A");
                                            }
                                            else if (marks[0]["marks"].ToString() != "-2")
                                            {
                                                sbInternals.Append(HttpUtility.HtmlEncode(marks[0]["marks"].ToString()));
                                            }
                                        }
                                        else
                                        {
                                            sbInternals.Append("&nbsp;");
                                        }
                                    }
                                    else
                                    {
                                        sbInternals.Append("&nbsp;");
                                    }
                                    sbInternals.Append("</td>");
                                }
                                sbInternals.Append("</tr>");
                            }
                            sbInternals.Append("</table>");
                            sbInternals.Append("</td></tr>");
                        }
                    }
                }
                // The internal-marks heading and grids are added only when table 5 had data. If no
                // semester had matching exams, the heading appears with nothing under it.
                if (hasInternalData)
                {
                    sb.Append("<tr><td>&nbsp;</td></tr>");
                    sb.Append("<tr class='reportHeading1'><td align='left'>Previous Semesters Internal Marks</td></tr>");
                    sb.Append(sbInternals.ToString());
                }
                sb.Append("</table>");
            }

            // The buttons sit after the wrapper div. The full button set appears only if some
            // semester table was rendered, and otherwise just a Cancel button that calls the same
            // handler.
            if (IsShowUtilityButtons)
            {
                sb.Append("</div>");
                if (flag)
                {
                    sb.Append(AppendUtilityButtons(true, "_onCancelClick()"));
                }
                else
                {
                    sb.Append("<input type='button' value='Cancel' class='buttonStyle' onclick='_onCancelClick()'/>");
                }
            }
        }
        return sb.ToString();
    }
}
