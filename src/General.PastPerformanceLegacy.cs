/*
 * Builds HTML fragments for the student-facing pages and computes exam totals. It covers fee-type
 * and accessory dropdowns, a student photo tag, a one-time greeting panel and a past-performance
 * report. The report reads one DataSet from the admin data layer by walking a table index across
 * it in a fixed order. That order is student data, active semesters, per-semester marks and
 * credits tables, then per-semester attendance tables. Every value that comes from data or
 * parameters and goes into markup is passed through EncodeHtml, because the markup uses
 * single-quoted attributes throughout.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;

public partial class General
{
    /// <summary>
    /// Returns a two-element array: index 0 is the total maximum marks and index 1 is the total
    /// credits for the given exam subjects. Each subject is looked up in DtSubjects. For example,
    /// two regular subjects of 4 credits and 30+70 marks give {200, 8}. The DtMaxMarks argument is
    /// not read.
    /// </summary>
    public double[] ExamTotalMaxMarks(DataRow[] DrExamSubjects, DataTable DtMaxMarks, DataTable DtSubjects)
    {
        double[] values = new double[2];
        double TotMMarks = 0;
        double Tottcredits = 0;
        // Holds the matching rows of an elective ("Z") subject. Each later Z subject overwrites
        // it, so only the last one found is used after the loop.
        DataRow[] drs = null;
        DataRow[] drMarks;

        foreach (DataRow drSub in DrExamSubjects)
        {
            // The SubjectId value is concatenated straight into the filter expression, so it must
            // be a valid numeric literal for Select to parse.
            drMarks = DtSubjects.Select("SubjectId=" + drSub["SubjectId"].ToString());
            if (drMarks.Length > 0)
            {
                // Regular subjects add their own credits and internal plus external maximum marks.
                // Elective placeholders are deferred and counted once after the loop, multiplied
                // by their elective count.
                if (drMarks[0]["subjecttype"].ToString() != "Z")
                {
                    Tottcredits += Convert.ToDouble(drMarks[0]["Credits"]);
                    TotMMarks += Convert.ToDouble(drMarks[0]["intmaxmarks"]) + Convert.ToDouble(drMarks[0]["extmaxmarks"]);
                }
                else
                {
                    drs = DtSubjects.Select("subjectid=" + drSub["subjectid"].ToString());
                }
            }
        }

        // The elective block is added at most once, however many Z subjects the exam lists.
        if (drs != null && drs.Length > 0)
        {
            // The elective credits are added to the credit total, just as the max marks are
            // added. For example, with 2 electives at 3 credits and 40+60 marks each, credits
            // grow by 6 and max marks grow by 200.
            int NOSubs = Convert.ToInt16(drs[0]["noofelectivesubjects"]);
            // Convert.ToInt16 throws OverflowException if either value is outside the short range.
            // It also throws if the value is DBNull.
            Tottcredits += NOSubs * Convert.ToInt16(drs[0]["credits"]);

            if (NOSubs > 0)
                TotMMarks += NOSubs * (Convert.ToDouble(drs[0]["intmaxmarks"]) + Convert.ToDouble(drs[0]["extmaxmarks"]));
        }
        // Order is fixed: callers read marks from index 0 and credits from index 1.
        values[0] = TotMMarks;
        values[1] = Tottcredits;

        return values;
    }
    /// <summary>
    /// Renders the accessory dropdown. The selected code goes only into the select's title
    /// attribute, and no option is marked selected. The selection therefore has to be applied by
    /// whatever reads the title on the client.
    /// </summary>
    public static string LibraryJournalAccessories(string SelectedAccessory)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // The title is single-quoted, so EncodeHtml also turns apostrophes into &#39; to keep the
        // attribute from ending early.
        sb.Append("<select id='ddlAccessories' title='" + EncodeHtml(SelectedAccessory) + "'><option value='-'>-Select-</option>");
        sb.Append("<option value='AC'>Audio Casette</option>");
        sb.Append("<option value='CD'>CDs</option>");
        sb.Append("<option value='DVD'>DVD</option>");
        sb.Append("<option value='FP'>Floppies</option>");
        sb.Append("<option value='MC'>Microchip</option>");
        sb.Append("<option value='VC'>Video Casette</option>");
        sb.Append("</select>");
        return sb.ToString();

    }

    /// <summary>
    /// Same dropdown without a title attribute. Its DVD option uses the value 'DV', while the other
    /// overload uses 'DVD'.
    /// </summary>
    public static string LibraryJournalAccessories()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(); ;
        sb.Append("<select id='ddlAccessories'><option value='-'>-Select-</option>");
        sb.Append("<option value='AC'>Audio Casette</option>");
        sb.Append("<option value='CD'>CDs</option>");
        sb.Append("<option value='DV'>DVD</option>");
        sb.Append("<option value='FP'>Floppies</option>");
        sb.Append("<option value='MC'>Microchip</option>");
        sb.Append("<option value='VC'>Video Casette</option>");
        sb.Append("</select>");
        return sb.ToString();

    }

    /// <summary>
    /// Returns an img tag for the student's photo if a file named after the roll number exists in
    /// the StudentPhotos folder. Otherwise it returns the "not available" image. The first value
    /// assigned to FilePath is always replaced.
    /// </summary>
    public string AppendStudentPhoto(string RollNo)
    {
        string FilePath = ("../StudentPhotos/" + RollNo + ".jpg");
        // Existence is checked on the physical path from Server.MapPath. The src in the returned
        // tag is relative, so the page must sit one folder below the site root for both to refer
        // to the same file.
        string ChkPath = HttpContext.Current.Server.MapPath("../StudentPhotos") + "/" + RollNo + ".jpg";
        if (System.IO.File.Exists(ChkPath))
        {
            // The roll number is HTML-encoded for the src attribute, but it is used raw in the
            // file-system check above.
            FilePath = "<img border='0' src='../StudentPhotos/" + EncodeHtml(RollNo) + ".jpg' width='100' height='100'/>";
        }
        else
        {
            FilePath = "<img border='0' src='../Images/imgna.gif'/>";
        }
        return FilePath;
    }

    /// <summary>
    /// Renders a fee-type dropdown for a course year, always starting with an "-All-" option of
    /// value -1. Each option carries the fee amount in its title attribute for client-side use.
    /// </summary>
    public string ShowFeeTypesByYear(int CourseId, int YearId,char SeatType)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(); ;
        sb.Append("<select id='ddlFeeTypes'><option value='-1'>-All-</option>");
        // A YearId of zero or less skips the data call, leaving a dropdown that has only the
        // "-All-" option.
        if (YearId > 0)
        {
            // Assigns the shared objDal field rather than a local variable, so the instance stays
            // on this General object after the call.
            objDal = new NsCAPDAL.CAPAdminDAL();
            DataTable dt = objDal.GetFeeTypesByYear(CourseId, YearId);
            if (dt != null)
            {
                char seatType;
                foreach (DataRow dr in dt.Rows)
                {
                    // Convert.ToChar on a string needs exactly one character; an empty or longer
                    // AdmissionType value throws FormatException.
                    seatType=Convert.ToChar(dr["AdmissionType"]);
                    // A fee row matches if its admission type equals the requested seat type, or
                    // if it is 'A', which applies to every seat type. For example, with SeatType
                    // 'M', rows typed 'M' and 'A' are listed and rows typed 'P' are not.
                    if (SeatType == seatType || seatType =='A')
                        sb.Append("<option value='" + EncodeHtml(dr["FeeTypeId"].ToString()) + "' title='" + EncodeHtml(dr["Amount"].ToString()) + "'>" + EncodeHtml(dr["FeeName"].ToString()) + "</option>");
                }
            }
        }
        sb.Append("</select>");
        return sb.ToString();
    }

    /// <summary>
    /// Semester counterpart of ShowFeeTypesByYear, using GetFeeTypes. Its guard accepts SemesterId
    /// 0, whereas the year version requires YearId above zero.
    /// </summary>
    public string ShowFeeTypesBySemester(int CourseId, int SemesterId, char SeatType)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(); ;
        sb.Append("<select id='ddlFeeTypes'><option value='-1'>-All-</option>");
        if (SemesterId >= 0)
        {
            objDal = new NsCAPDAL.CAPAdminDAL();
            DataTable dt = objDal.GetFeeTypes(CourseId, SemesterId);
            if (dt != null)
            {
                char seatType;
                foreach (DataRow dr in dt.Rows)
                {
                    seatType=Convert.ToChar( dr["AdmissionType"]);
                    if (SeatType == seatType || seatType == 'A')
                        sb.Append("<option value='" + EncodeHtml(dr["FeeTypeId"].ToString()) + "' title='" + EncodeHtml(dr["Amount"].ToString()) + "'>" + EncodeHtml(dr["FeeName"].ToString()) + "</option>");
                }
            }
        }
        sb.Append("</select>");
        return sb.ToString();
    }

    /// <summary>
    /// Returns the birthday greeting panel only when recording the view through
    /// InsertGreetingViewedStatus returns an empty string. Any other result yields an empty string,
    /// so the panel shows only when that call reports success.
    /// </summary>
    public string greet(string Number, string DOB, string UserName)
    {
        // The status is written before the panel is built, so the view counts even if building the
        // HTML later fails.
        if (InsertGreetingViewedStatus(Number) == "")
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(); ;
            sb.Append("<div style='height:12px; padding:2px;' align='right'><img src='images/popup_close_btn.gif' style='cursor:pointer;' onclick='closeDiv()'></div>");
            sb.Append("<table border='0' width='90%'  cellspacing='0' cellpadding='2'>");
            sb.Append("<tr align='left'>");
            sb.Append("<td>" + ReportHead() + "</td>");
            sb.Append("</tr>");
            sb.Append("<tr align='left'><td><hr /></td></tr>");
            sb.Append("<tr><td><span class='BirWishStyle1'>DEAR, </span> <span class='BirWishStyle2'>" + EncodeHtml(UserName) + "</span></td></tr>");

            // Splits the date on dash, slash, dot or space and shows the first two parts. For
            // example, "12-05-1990" is displayed as "12, 05". A DOB with no separator leaves one
            // part, so strDOB[1] throws IndexOutOfRangeException.
            string[] strDOB = DOB.ToString().Split('-', '/', '.', ' ');
            
            sb.Append("<tr><td valign='top' align='right'  style='background-image:url(images/backgroundimage1.jpg); background-repeat:no-repeat;height:315px; width:500px;'><span class='BirWishStyle3'>" + EncodeHtml(strDOB[0].ToString()) + ", " + EncodeHtml(strDOB[1].ToString()) + "</span></td></tr>");

            sb.Append("</table>");
            
            return sb.ToString();
        }
        else
            return "";
    }

    /// <summary>
    /// Thin pass-through to the employee data layer. Its returned string decides whether greet
    /// renders anything.
    /// </summary>
    public string InsertGreetingViewedStatus(string Number)
    {
        NsCAPDAL.CAPEmpDAL objEmp = new NsCAPDAL.CAPEmpDAL();
        return objEmp.InsertGreetingViewedStatus(Number);
    }
    /// <summary>
    /// Thin pass-through returning the stored greeting-view rows for the given number.
    /// </summary>
    public DataTable getGreetingViewedStatus(string Number)
    {
        NsCAPDAL.CAPEmpDAL objEmp = new NsCAPDAL.CAPEmpDAL();
        return objEmp.getGreetingViewStatus(Number);
    }

    /// <summary>
    /// HtmlEncode does not turn apostrophes into &amp;#39;, so they are replaced here. Every
    /// attribute built in this class is single-quoted. A null input returns null, and concatenating
    /// null into markup adds nothing.
    /// </summary>
    private static string EncodeHtml(string value)
    {
        string encoded = HttpUtility.HtmlEncode(value);
        return encoded == null ? null : encoded.Replace("'", "&#39;");
    }


    /// <summary>
    /// Builds the past-performance report as one HTML string. It has a header with student details,
    /// a MARKS section with one table per active semester, an overall average, and an ATTENDANCE
    /// section with one table per semester. itemp is a cursor into ds.Tables. It starts at 2 and
    /// must advance in step with the table layout, or later sections read the wrong table.
    /// </summary>
    public string StudentPastPerformance_Old(string RollNo, bool IsShowStudentData, bool IsShowUtilityButtons)
    {
        StringBuilder sb = new StringBuilder();
        NsCAPDAL.CAPAdminDAL objAdminDAL = new NsCAPDAL.CAPAdminDAL();
        string StudentName = "";
        string Course = "";
        string Branch = "";
        string Semester = "";
        char AdmissionType ='-';
        // AdmissionType is filled as an out parameter but not used afterwards.
        DataSet ds = objAdminDAL.ShowStudentPastPerformance(RollNo,out AdmissionType);
        if (ds != null)
        {
            // Fewer than two tables means no student or semester data, and the method returns an
            // empty string.
            if (ds.Tables.Count >= 2)
            {
                DataTable dtstddata = ds.Tables[0];//Student Data
                DataTable dtActiveSemData = ds.Tables[1];// To Show active semesters                
                // Requires at least one student row; an empty table throws
                // IndexOutOfRangeException here.
                DataRow drstdata = dtstddata.Rows[0];
                StudentName = drstdata["StudentName"].ToString();
                Course = drstdata["Course"].ToString();
                Branch = drstdata["Branch"].ToString();
                Semester = drstdata["Semester"].ToString();
                int CourseId = Convert.ToInt16(drstdata["CourseId"]);
                int BranchId = Convert.ToInt16(drstdata["BranchId"]);
                int SemesterId = Convert.ToInt16(drstdata["SemesterId"]);
                int Year = Convert.ToInt16(drstdata["Batch"]);
                
                bool IsShowing = false;
              // This div wraps the header, the marks tables and the overall average. It is closed
              // before the attendance section, which sits in its own div.
              sb.Append("<div id='tblReport' style='background-color:White'>");
                if (IsShowStudentData)
                {
                    sb.Append("<table width='100%' cellspacing='0' >");
                    sb.Append("<tr><td colspan='6'>" + CollegeName + "</td></tr>");
                    sb.Append("<tr><td colspan='6' class='reportHeading1'>STUDENT PERFORMANCE (Previuos Years)</td></tr>");
                    sb.Append("<tr><td colspan='6'><hr/></td></tr>");
                    sb.Append("<tr><td style='width:10%' align='right' class='reportHeading2'>Roll No</td><td style='width:1%'>:</td><td style='width:39%' align='left' class='reportData2'>" + EncodeHtml(RollNo) + "</td><td style='width:10%' align='right' class='reportHeading2'>Name</td><td style='width:1%'>:</td><td align='left' class='reportData2'>" + EncodeHtml(StudentName) + "</td></tr>");
                    sb.Append("<tr><td align='right' class='reportHeading2'>Course</td><td>:</td><td align='left' class='reportData2'>" + EncodeHtml(Course) + "</td>");
                    // With a branch, Course and Branch share a row and Semester gets its own row.
                    // Without a branch, Semester takes the second half of the Course row. With
                    // neither, the Course row's tr is never closed.
                    if (Branch != "")
                    {
                        sb.Append("<td align='right' class='reportHeading2'>Branch</td><td>:</td><td align='left' class='reportData2'>" + EncodeHtml(Branch) + "</td></tr>");
                        if (Semester != "")
                        {
                            sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left' class='reportData2'>" + EncodeHtml(Semester) + "</td></tr>");
                        }
                    }
                    else if (Semester != "")
                    {

                        sb.Append("<td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left' class='reportData2'>" + EncodeHtml(Semester) + "</td></tr>");

                    }
                    sb.Append("<tr>");
                    sb.Append("<td align='right' class='reportHeading2'>Tenth</td><td>:</td>");
                    sb.Append("<td align='left' class='reportData2' colspan='4'>" + EncodeHtml(drstdata["TMarks"].ToString()) + ", " + EncodeHtml(drstdata["TPercent"].ToString()) + "</td>");
                    sb.Append("</tr>");
                    sb.Append("<tr>");
                    sb.Append("<td align='right' class='reportHeading2'>Inter</td><td>:</td>");
                    sb.Append("<td align='left' class='reportData2' colspan='4'>" + EncodeHtml(drstdata["IMarks"].ToString()) + ", " + EncodeHtml(drstdata["IPercent"].ToString()) + "</td>");
                    sb.Append("</tr>");
                    sb.Append("<tr><td colspan='6'><hr/></td></tr>");
                    sb.Append("</table>");
                }
                int tables = ds.Tables.Count;
                // Tables from index 2 onward come as a marks table then a credits table for each
                // active semester. The attendance tables follow, one per semester.
                int itemp = 2;
                double TotalOverallMaxScored = 0, TotalOverallMaxToper = 0;
                sb.Append("<div class='reportHeading2WithBackground'>MARKS</div>");
                foreach (DataRow drSem in dtActiveSemData.Rows)
                {
                    
                    // Indexes without a bounds check, so the DataSet must hold a marks table for
                    // every active semester.
                    DataTable dt = ds.Tables[itemp];
                    int colCount = dt.Columns.Count;
                    int SemesterID = Convert.ToInt16(drSem["SemesterId"]);
                    // A marks table needs more than one column and at least one row to be shown.
                    // Otherwise its marks and credits tables are both skipped by advancing itemp
                    // by 2.
                    if (colCount > 1 && dt.Rows.Count > 0)
                    {
                        // Maximum marks for this semester's exam, computed from the course, the
                        // student's current semester, this semester's id, the branch and the
                        // subject columns.
                        double TotalExamMaxToper = ExamTotalMaxMarks(CourseId, SemesterId, SemesterID, BranchId, dt.Columns);
                        IsShowing = true;
                        DataRow ddrr = dt.Rows[0];

                        sb.Append("<div class='reportHeading1' align='left'>" + EncodeHtml(drSem["SemesterName"].ToString()) + "</div>");
                        sb.Append("<table width='100%' cellspacing='0' border='1'>");
                        string headtype = ddrr["ExamType"].ToString() == "I" ? "Internal" : "External";
                        sb.Append("<tr class='reportHeading2'><td>&nbsp;</td>");
                        // Columns 0 and 1 are not subjects. Each subject header shows only the
                        // text before the first underscore of the column name; for example,
                        // "Maths_12" is shown as "Maths".
                        for (int j = 2; j < colCount; j++)
                        {
                            string[] strArr = dt.Columns[j].ColumnName.Split('_');
                            sb.Append("<td>" + EncodeHtml(strArr[0]) + "</td>");
                        }
                        // The header's last cell shows the semester's maximum total, heading the
                        // per-row totals column.
                        sb.Append("<td>" + TotalExamMaxToper + "</td></tr>");
                        double TotalRowmarks = 0, TotalScored = 0;
                        bool IsShowtoper = false;
                         
                        sb.Append("<tr><td class='reportHeading2'>" + headtype + "</td>");
                        // Row 0 is the first exam type. Its non-null marks add to both the row
                        // total and the semester's scored total.
                        for (int i = 2; i < colCount; i++)
                        {
                            if (ddrr[i] != DBNull.Value)
                            {
                                IsShowtoper = true;
                                sb.Append("<td>" + ddrr[i].ToString() + "</td>");
                                TotalRowmarks += Convert.ToDouble(ddrr[i]);
                                TotalScored += Convert.ToDouble(ddrr[i]);
                            }
                            else
                                sb.Append("<td>&nbsp;</td>");
                        }
                       // The semester's maximum counts toward the overall maximum only if row 0
                       // has at least one mark. Semesters with no marks yet are kept out of the
                       // average's denominator.
                       if (IsShowtoper)
                       {
                           TotalOverallMaxToper += TotalExamMaxToper;
                       }
                        sb.Append("<td class='reportData2'>" + TotalRowmarks + "</td></tr>");
                        TotalRowmarks = 0;
                        // An optional second row, usually the other exam type, adds to TotalScored
                        // but not to the overall maximum again.
                        if (dt.Rows.Count > 1)
                        {
                            ddrr = dt.Rows[1];
                            headtype = ddrr["ExamType"].ToString() == "I" ? "Internal" : "External";
                            sb.Append("<tr><td class='reportHeading2'>" + headtype + "</td>");
                            for (int i = 2; i < colCount; i++)
                            {
                                if (ddrr[i] != DBNull.Value)
                                {
                                    sb.Append("<td>" + ddrr[i].ToString() + "</td>");
                                    TotalRowmarks += Convert.ToDouble(ddrr[i]);
                                    TotalScored += Convert.ToDouble(ddrr[i]);
                                }
                                else
                                    sb.Append("<td>&nbsp;</td>");
                            }
                            
                            sb.Append("<td class='reportData2'>" + TotalRowmarks + "</td></tr>");
                        }
                        
                        itemp++;
                        // The credits table is read only if it exists. itemp moves past it only
                        // then, so a missing final credits table does not shift the cursor past
                        // the end.
                        if (tables > itemp)
                        {

                            TotalRowmarks = 0;
                            DataTable dt1 = ds.Tables[itemp];
                            if (dt1.Rows.Count > 0)
                            {                                
                                ddrr = dt1.Rows[0];
                                sb.Append("<tr><td class='reportHeading2'>Credits</td>");
                                // colCount now comes from the credits table, and the colspan of
                                // the summary row below uses this value.
                                colCount = dt1.Columns.Count;
                                for (int i = 2; i < colCount; i++)
                                {
                                    if (ddrr[i] != DBNull.Value)
                                    {
                                        int CreditCnt = Convert.ToInt16(ddrr[i].ToString());
                                        // A credit count of zero is shown in red, which flags
                                        // subjects that earned no credit.
                                        sb.Append("<td class='reportData2' " + (CreditCnt == 0 ? "style='color:Red'" : "") + ">" + CreditCnt + "</td>");
                                        TotalRowmarks += Convert.ToDouble(ddrr[i]);

                                    }
                                    else
                                        sb.Append("<td class='reportData2'>&nbsp;</td>");
                                }
                                sb.Append("<td class='reportData2'>" + TotalRowmarks + "</td></tr>");
                            }                                              
                         
                            itemp++;
                        }
                        double Perc =0;
                       // Guards against division by zero. For example, 450 scored of 600 gives
                       // 75.00. With no maximum the percentage stays 0, and the "#.00" format
                       // renders it as ".00".
                       if (TotalExamMaxToper > 0)
                       {
                           Perc = (TotalScored / TotalExamMaxToper) * 100;
                       }
                        sb.Append("<tr class='reportHeading2'><td colspan='" + (colCount + 2) + "'>[ " + TotalScored.ToString() + " / " + TotalExamMaxToper.ToString() + " ] :&nbsp;");
                        sb.Append(Perc.ToString("#.00") + "</td></tr></table>");
                        // Scored marks are summed across semesters even when row 0 was empty and
                        // that semester's maximum was not added.
                        TotalOverallMaxScored += TotalScored;                        
                    }
                    else
                    {
                        itemp += 2;
                    }
                }
                
                double OverallPermMax = 0;
                // The overall average appears only if some semester contributed a maximum. For
                // example, 900 of 1200 shows "[ 900 / 1200 ] Avg % : 75.00".
                if (TotalOverallMaxToper > 0)
                {
                    OverallPermMax = 0;
                    OverallPermMax = (TotalOverallMaxScored / TotalOverallMaxToper) * 100;
                    sb.Append("<div style='text-align:center' class='reportHeading2'>[ " + TotalOverallMaxScored.ToString() + " / " + TotalOverallMaxToper.ToString() + " ]&nbsp;Avg % :&nbsp;" + OverallPermMax.ToString("#.00") + "</div>");
                }
                               
                sb.Append("</div>");
                sb.Append("<div>");
                sb.Append("<table width='100%' border='0' cellpadding='2' cellspacing='0'>");                
                sb.Append("<tr class='reportHeading2WithBackground'><td llign='left'>ATTENDANCE</td></tr>");
                // Walks the active semesters again, reading one attendance table each from where
                // the marks loop left itemp. It stops consuming tables once the DataSet runs out.
                foreach (DataRow drSem in dtActiveSemData.Rows)
                {
                    if (ds.Tables.Count > itemp)
                    {
                        DataTable dt2 = ds.Tables[itemp];
                        int colCount = dt2.Columns.Count;
                        int SemesterID = Convert.ToInt16(drSem["SemesterId"]);
                        // An attendance table with one column or no rows is skipped, but itemp
                        // still advances past it below.
                        if (colCount > 1 && dt2.Rows.Count > 0)
                        {
                            sb.Append("<tr class='reportHeading1'><td align='left'>" + EncodeHtml(drSem["SemesterName"].ToString()) + "</td></tr>");

                            // The Held and Attend rows are built in separate builders while the
                            // header row is written. They are appended after the header so all
                            // three rows line up column by column.
                            StringBuilder Tsb = new System.Text.StringBuilder();
                            StringBuilder AttSb = new System.Text.StringBuilder();
                            DataRow AttRow = dt2.Rows[0];
                            sb.Append("<tr ><td>");
                            sb.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
                            sb.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'>Subject</td>");
                            Tsb.Append("<tr><td class='cellBorder'>Held</td>");
                            AttSb.Append("<tr><td class='cellBorder'>Attend</td>");
                            double TotalHeld = 0;
                            double TotalAttend = 0;
                            double[] subjheldsum = new double[colCount];
                            double[] subjattendsum = new double[colCount];
                            // Column 0 is not a subject. Sums are stored at i - 1, so the arrays
                            // are one slot larger than needed.
                            for (int i = 1; i < colCount; i++)
                            {
                                sb.Append("<td align='center' class='cellBorder'>" + EncodeHtml(dt2.Columns[i].ColumnName) + "</td>");
                                string value = AttRow[i].ToString();

                                // Each cell holds attended and held counts separated by a
                                // backslash. For example, "18\20" means 18 attended of 20 held. A
                                // value without a backslash renders as two blank cells and adds
                                // nothing.
                                string[] strArrRes = value.Split('\\');


                                if (strArrRes.Length > 1)
                                {
                                    if (strArrRes[0] != "")
                                    {
                                        AttSb.Append("<td class='cellBorder'>" + EncodeHtml(strArrRes[0]) + "</td>");
                                        subjattendsum[i - 1] = Convert.ToDouble(strArrRes[0]);
                                        TotalAttend += subjattendsum[i - 1];
                                    }
                                    else
                                        AttSb.Append("<td class='cellBorder'>&nbsp;</td>");
                                    if (strArrRes[1] != "")
                                    {
                                        Tsb.Append("<td class='cellBorder'>" + EncodeHtml(strArrRes[1]) + "</td>");
                                        subjheldsum[i - 1] = Convert.ToDouble(strArrRes[1]);
                                        TotalHeld += subjheldsum[i - 1];
                                    }
                                    else
                                        Tsb.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                                else
                                {

                                    Tsb.Append("<td class='cellBorder'>&nbsp;</td>");
                                    AttSb.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                            }
                            sb.Append("<td>Total</td>");
                            sb.Append("</tr>");
                            Tsb.Append("<td class='cellBorder'>" + TotalHeld + "</td>");
                            Tsb.Append("</tr>");
                            AttSb.Append("<td class='cellBorder'>" + TotalAttend + "</td>");
                            AttSb.Append("</tr>");
                            sb.Append(Tsb.ToString());
                            sb.Append(AttSb.ToString());
                            sb.Append("<tr><td class='cellBorder'>%</td>");
                            for (int i = 1; i < colCount; i++)
                            {
                                double th = 0;
                                // Subjects with no classes held show 0, rendered as ".00" by the
                                // "#.00" format. For example, 18 of 20 shows 90.00.
                                if (subjheldsum[i - 1] > 0)
                                {
                                    th = (subjattendsum[i - 1] / subjheldsum[i - 1]) * 100;
                                }
                                sb.Append("<td class='cellBorder'>" + th.ToString("#.00") + "</td>");
                            }
                            sb.Append("<td class='cellBorder'>&nbsp;");
                            // The overall percentage uses total attended over total held. For
                            // example, 45 of 60 shows 75.00, and the cell is left blank when
                            // nothing was held.
                            if (TotalHeld > 0)
                            {
                                sb.Append(String.Format("{0:0.00}", (TotalAttend / TotalHeld) * 100));
                            }
                            sb.Append("</td>");
                            sb.Append("</tr>");
                            sb.Append("</table>");
                            sb.Append("</td></tr>");
                        }
                        // Advances once per semester whenever a table exists at the cursor,
                        // whether or not that table was shown.
                        itemp++;
                    }
                }
                sb.Append("</table>");
                sb.Append("</div>");
                // When any semester's marks were shown, the shared utility buttons are added with
                // the cancel handler. Otherwise only a plain Cancel button calling _onCancelClick
                // is shown.
                if (IsShowUtilityButtons)
                {
                    if (IsShowing)
                        sb.Append(AppendUtilityButtons(true, "_onCancelClick()"));
                    else
                        sb.Append("<input type='button' value='Cancel' class='buttonStyle' onclick='_onCancelClick()'/>");
                }
            }

        }
        // Returns an empty string if the data layer gave no DataSet or fewer than two tables.
        return sb.ToString();
    }
}
