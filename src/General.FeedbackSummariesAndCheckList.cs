/*
 * Builds HTML fragments as strings for web pages: two faculty feedback reports, a student academic
 * calendar, dropdowns of hostel rooms and faculty subjects, and an employee certificate checklist.
 * It also holds small helpers for grade labels, grid paging, section letters, Roman numerals, year
 * and month sums, file deletion and an Excel connection string. Both feedback reports read a
 * four-table DataSet in a fixed order (employees, categories, questions, results). They find each
 * result with DataTable.Select, turn points into rounded percentages, and the detailed report maps
 * the average to a label through GradeDescription. LoadEmployeeCheckList renders the editable
 * checklist, and EmployeeCheckListSave takes the edited values as parallel arrays and hands them
 * to CAPAdminDAL.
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
    /// Maps a percentage to a grade label using the same bands that GetGradesTable prints. For
    /// example, 90 gives Excellent, 89.99 gives Good, 74.5 gives Average and 59.9 gives Poor.
    /// Negative values and NaN also fall through to Poor, because every comparison with NaN is
    /// false.
    /// </summary>
    public static string GradeDescription(double GradePercent)
    {
        string sGrade = string.Empty;
        // The later branches repeat the upper bound, but that check is already guaranteed by the
        // branch before it, so only the lower bound decides the result.
        if (GradePercent >= 90.00)
        {
            sGrade = "Excellent";
        }
        else if (GradePercent >= 75.00 && GradePercent < 90.00)
        {
            sGrade = "Good";
        }
        else if (GradePercent >= 60.00 && GradePercent < 75.00)
        {
            sGrade = "Average";
        }
        else
        {
            sGrade = "Poor";
        }
        return sGrade;
    }
    /// <summary>
    /// Returns a fixed two-row HTML legend of the four grades with their point values and
    /// percentage ranges. The detailed report appends it below its table.
    /// </summary>
    public static string GetGradesTable()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<table cellpadding='2' cellspacing='0'>");
        sb.Append("<tr class='reportHeading1'>");
        sb.Append("<td align='left'>*Excellent (4)&nbsp;:</td><td align='left'>>=90 %</td>");
        sb.Append("<td align='left'>*Good (3)&nbsp;:</td><td align='left'>>=75  & <90%</td>");
        sb.Append("</tr><tr class='reportHeading1'>");
        sb.Append("<td align='left'>*Average (2)&nbsp;:</td><td align='left'>>=60 & <75 %</td>");
        sb.Append("<td align='left'>*Poor (1)&nbsp;:</td><td align='left'>Below 60 %</td>");
        sb.Append("</tr></table>");
        return sb.ToString();
    }
    /// <summary>
    /// Computes the first and last 1-based row numbers of a grid page. For example, PageNo 3 with
    /// 10 rows per page gives StartRow 21 and EndRow 30. A PageNo of 1, 0 or a negative number all
    /// give page one, which is rows 1 through RowsPerPage.
    /// </summary>
    public static void GetStartAndEndNo_Grid(int PageNo,int RowsPerPage,out int StartRow, out int EndRow)
    {
        StartRow = 1; EndRow = 0;
        if (PageNo > 1)
        {
            StartRow = ((PageNo - 1) * RowsPerPage) + 1;
        }
        
        // EndRow is the last row of the page, inclusive, so one is taken off the exclusive end
        // StartRow + RowsPerPage.
        EndRow = StartRow + RowsPerPage;
        EndRow = EndRow - 1;
    }
    /// <summary>
    /// Turns a numeric section id into a letter by adding 64 to reach the ASCII capitals, so 1
    /// gives "A" and 2 gives "B". Id 0 gives "@", and ids above 26 run past "Z".
    /// </summary>
    public static string GetSectionCharacter(int SectionId)
    {
        return Convert.ToString((char)(SectionId + 64));
    }
    /// <summary>
    /// Builds the per-question evaluation sheet: one row per employee-subject, one column per
    /// question with its percentage, then the overall percentage and a grade label. Any exception
    /// is caught, and its message is appended in a style24 span after whatever HTML was already
    /// built, so the result can be a partial table.
    /// </summary>
    public string GenerateDetailedFeedbackReport(DataSet DSReportData, string ReportHeading)
    {
        StringBuilder sb = new StringBuilder();
        try
        {
            // The tables are read by position, so the caller must supply them in exactly this
            // order. Tables[1] is read but not used by this report.
            DataTable DTEmployee = DSReportData.Tables[0];
            DataTable DTCategory = DSReportData.Tables[1];
            DataTable DTQuestions = DSReportData.Tables[2];
            DataTable DTResult = DSReportData.Tables[3];
            
            sb.Append("<table width='95%' cellspacing='0' cellpadding='2'>");
            sb.Append("<tr><td>" + ReportHead("FACULTY PERFORMANCE EVALUATION SHEET") + "</td></tr>");
            sb.Append("<tr><td align='center' valign='top'>");
            sb.Append(ReportHeading);
            sb.Append("</td></tr>");
            sb.Append("<tr><td valign='top'>");
            sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
            sb.Append("<tr class='reportHeading2WithBackground'>");
            sb.Append("<td class='headcellBorder'  valign='bottom'>Sl.No</td>");
            sb.Append("<td class='headcellBorder' align='left'>Name of the Faculty</td>");
            sb.Append("<td class='headcellBorder' align='left'>Subject Taught</td>");
            int QuestionNo = 1;
            // This loop numbers the question columns, and the next loop writes their text. Both
            // loops and the data loop below walk DTQuestions in the same order, which keeps
            // headers and cells lined up.
            foreach (DataRow DRCategory in DTQuestions.Rows)
            {
                sb.Append("<td class='headcellBorder' align='left'>" + QuestionNo + "</td>");
                QuestionNo++;
            }
            sb.Append("<td class='headcellBorder' valign='bottom'>Overall Percentage</td>");
            sb.Append("<td class='headcellBorder' valign='bottom'>Result</td>");
            sb.Append("</tr>");
            sb.Append("<tr class='reportHeading2WithBackground'>");
            sb.Append("<td class='headcellBorder'  valign='bottom'>&nbsp;</td>");
            sb.Append("<td class='headcellBorder' align='left' valign='bottom'>&nbsp;</td>");
            sb.Append("<td class='headcellBorder' align='left' valign='bottom'>&nbsp;</td>");
            foreach (DataRow DRQuestion in DTQuestions.Rows)
            {
                sb.Append("<td class='headcellBorder' align='left' valign='bottom'>" + HttpUtility.HtmlEncode(DRQuestion["question"].ToString()) + "</td>");
            }
            sb.Append("<td class='headcellBorder' valign='bottom'>&nbsp;</td>");
            sb.Append("<td class='headcellBorder' valign='bottom'>&nbsp;</td>");
            sb.Append("</tr>");



            double RowPercent = 0, EmployeeQuesPercent = 0;
            string ResultType = string.Empty;
            int SlNo = 1, TotalNoOfQuestions = 0, TotalNoOfStudents = 0;

            // Used as the divisor for the row average, so questions without any result row still
            // count and add zero to the sum.
            TotalNoOfQuestions = DTQuestions.Rows.Count;
            foreach (DataRow drEmp in DTEmployee.Rows)
            {
                // NoOfPosted is the number of students who answered for this employee and subject,
                // and it scales the maximum possible points. Convert.ToInt16 throws for values
                // above 32767, and that exception ends up in the catch block.
                TotalNoOfStudents = Convert.ToInt16(drEmp["NoOfPosted"]);
                sb.Append("<tr>");
                sb.Append("<td class='cellBorder'>" + SlNo + "</td>");
                sb.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(drEmp["empname"].ToString()) + "</td>");
                sb.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(drEmp["subjectname"].ToString()) + "</td>");
                RowPercent = 0;
                foreach (DataRow drQes in DTQuestions.Rows)
                {
                    // Builds a filter on the employee, subject and question ids. The values are
                    // written without quotes, so the filter treats them as numbers. Only the first
                    // matching row is used.
                    DataRow[] DRResult = DTResult.Select("employeeid=" + drEmp["employeeid"].ToString()
                    + " and subjectid=" + drEmp["subjectid"].ToString() + " and questionid=" + drQes["questionid"].ToString());
                    double NoOfPoints = 0;
                    sb.Append("<td class='cellBorder'>");
                    // A missing result row or a null noofpoints counts as zero points, so the cell
                    // shows 0 rather than being blank.
                    if (DRResult.Length > 0 && DRResult[0]["noofpoints"] != DBNull.Value)
                    {
                        NoOfPoints = Convert.ToDouble(DRResult[0]["noofpoints"]);
                    }
                    if (TotalNoOfStudents > 0)
                    {
                        // The percentage is points obtained over the maximum possible for all
                        // posting students. For example, if FeedbackMaxPoints times NoOfPosted is
                        // 80, then 60 points gives 75. Each question is rounded before it is added
                        // to the row sum.
                        EmployeeQuesPercent = ((NoOfPoints / (FeedbackMaxPoints * TotalNoOfStudents)) * 100);
                        EmployeeQuesPercent = Math.Round(EmployeeQuesPercent);
                        sb.Append(EmployeeQuesPercent);
                        RowPercent = RowPercent + EmployeeQuesPercent;
                    }
                    else
                    {
                        // When no students posted, the question cells are left blank and
                        // RowPercent stays 0, so the overall and result cells are blank too.
                        sb.Append("&nbsp;");
                    }
                    sb.Append("</td>");
                }
                sb.Append("<td class='cellBorder'>");
                ResultType = string.Empty;
                // A row whose question percentages all round to 0 is shown blank, not as 0 and
                // Poor.
                if (RowPercent > 0)
                {
                    // Averages over every question, including those with no data. For example, 80,
                    // 70 and 0 give 150 / 3 = 50, rounded to 50, which is graded Poor.
                    RowPercent = RowPercent / TotalNoOfQuestions;
                    RowPercent = Math.Round(RowPercent);
                    sb.Append(RowPercent);
                    ResultType = General.GradeDescription(RowPercent);

                }
                else
                {
                    sb.Append("&nbsp;");
                }
                sb.Append("</td>");
                sb.Append("<td class='cellBorder'>" + (ResultType == string.Empty ? "&nbsp;" : ResultType) + "</td>");
                sb.Append("</tr>");


                SlNo++;
            }
            sb.Append("</table>");
            sb.Append("</td></tr>");
            sb.Append("<tr><td>&nbsp;</td></tr>");
            sb.Append("<tr><td valign='top' align='left'>" + General.GetGradesTable() + "</td></tr>");
            sb.Append("<tr><td>&nbsp;</td></tr>");
            sb.Append("<tr><td align='left' style='font-family:Verdana;font-size:10px'>Formula:&nbsp;");
            sb.Append("Total Obtained Points/(Max Points(i.Excellent-4) * No.Of.Students * NoOfQuestions)");
            sb.Append("</td></tr>");
            sb.Append("</table>");
        }
        catch (Exception ex)
        {
            sb.Append("<span class='style24'>" + ex.Message + "</span>");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Builds a summary with one overall feedback percentage per employee-subject. It averages
    /// question percentages within each category, then averages the category results. As in the
    /// detailed report, exceptions are caught and their message is appended after any partial HTML.
    /// </summary>
    public string GenerateGroupFeedbackReport(DataSet DSReportData, string ReportHeading)
    {
        StringBuilder sb = new StringBuilder();
        try
        {
            DataTable DTEmployee = DSReportData.Tables[0];
            DataTable DTCategory = DSReportData.Tables[1];
            DataTable DTQuestions = DSReportData.Tables[2];
            DataTable DTResult = DSReportData.Tables[3];
            // Despite its name, this counts categories. It sizes the array that holds one rounded
            // average per category.
            int NoOfQuestions = DTCategory.Rows.Count;
            
            sb.Append("<table width='95%' cellspacing='0' cellpadding='2'>");
            sb.Append("<tr><td>" + ReportHead("FEEDBACK ON FACULTY BY STUDENTS") + "</td></tr>");
            sb.Append("<tr><td align='center'>");
            sb.Append(ReportHeading);
            sb.Append("</td></tr>");
            sb.Append("<tr><td><table width='100%' cellspacing='0' cellpadding='2'>");
            sb.Append("<tr class='reportHeading2WithBackground'>");
            sb.Append("<td class='cellBorder'>Sl.No</td>");
            sb.Append("<td align='left' class='cellBorder'>Subject Name</td>");
            sb.Append("<td align='left' class='cellBorder'>Faculty</td>");
            sb.Append("<td class='cellBorder' align='left'>Department</td>");
            sb.Append("<td class='cellBorder' align='right'>Feedback</td>");
            sb.Append("</tr>");
            int SNo = 1;
            foreach (DataRow drEmp in DTEmployee.Rows)
            {
                int TotalNoOfStudents = Convert.ToInt16(drEmp["NoOfPosted"]);
                int Qno = 1;
                // Each slot holds one category's average, indexed in DTCategory order.
                double[] ArrEmpAllPercentPoints = new double[NoOfQuestions];
                double EmpPercentResult = 0;
                foreach (DataRow drquestion in DTCategory.Rows)
                {
                    // Starts at 1 and is incremented once per question, then decremented once
                    // before the division below. The divisor therefore equals the number of
                    // questions in the category.
                    int NoOfQues = 1;
                    DataRow[] CategoryRow = DTQuestions.Select("CategoryId=" + drquestion["CategoryId"].ToString());
                    EmpPercentResult = 0;
                    foreach (DataRow CategoryQuestionRow in CategoryRow)
                    {
                        DataRow[] DRResult = DTResult.Select("EmployeeId=" + drEmp["EmployeeId"].ToString()
                        + " And SubjectId=" + drEmp["SubjectId"].ToString() + " And QuestionId=" + CategoryQuestionRow["QuestionId"].ToString());
                        double NoOfPoints = 0;
                        if(DRResult.Length>0 && DRResult[0]["NoOfPoints"] != DBNull.Value)
                            NoOfPoints = Convert.ToDouble(DRResult[0]["NoOfPoints"]);
                        if (TotalNoOfStudents > 0)
                        {
                            // Same formula as the detailed report. When no students posted,
                            // nothing is added and the category average stays 0.
                            double EmployeeQuesPercent = ((NoOfPoints / (FeedbackMaxPoints * TotalNoOfStudents)) * 100);
                            EmployeeQuesPercent = Math.Round(EmployeeQuesPercent);
                            EmpPercentResult = EmpPercentResult + EmployeeQuesPercent;
                        }
                        NoOfQues++;
                    }
                    if (NoOfQues > 0)
                    {
                        NoOfQues--;
                        EmpPercentResult = EmpPercentResult / NoOfQues;
                        EmpPercentResult = Math.Round(EmpPercentResult);
                        ArrEmpAllPercentPoints[Qno - 1] = EmpPercentResult;
                    }
                    Qno++;
                }
                // Reuses Qno to count only categories whose average is positive, so empty or zero
                // categories don't pull the overall result down. For example, category averages of
                // 80, 70 and 0 give (80 + 70) / 2 = 75.
                Qno = 0; EmpPercentResult = 0;
                for (int iark = 0; iark < ArrEmpAllPercentPoints.Length; iark++)
                {
                    if (ArrEmpAllPercentPoints[iark] > 0)
                    {
                        EmpPercentResult = EmpPercentResult + ArrEmpAllPercentPoints[iark];
                        Qno++;
                    }
                }
                // If every category is 0, nothing is divided and the row shows 0.
                if (Qno > 0)
                {
                    EmpPercentResult = EmpPercentResult / Qno;
                }
                EmpPercentResult = Math.Round(EmpPercentResult);
                sb.Append("<tr><td class='cellBorder'>" + SNo + "</td>");
                sb.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(drEmp["SubjectName"].ToString()) + "</td>");
                sb.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(drEmp["EmpName"].ToString()) + "</td>");
                sb.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(drEmp["Department"].ToString()) + "</td>");
                
                

                sb.Append("<td class='cellBorder' align='right'>" + EmpPercentResult + "</td>");
                sb.Append("</tr>");
                SNo++;
            }
            
            sb.Append("</table>");
            sb.Append("</td></tr></table>");

        }
        catch (Exception ex)
        {
            sb.Append("<span class='style24'>" + ex.Message + "</span>");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Lists the academic calendar entries for a student's roll number as a numbered table. It
    /// assigns the instance field objDal before querying. A null table produces an error message,
    /// and an empty table produces a "no calendar" message.
    /// </summary>
    public string ShowStudentAcadamicCalender(string RollNo)
    {
        StringBuilder sb = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataTable DTInstruction = objDal.GetAcademicCalendarByRollNo(RollNo);
        if (DTInstruction != null)
        {
            if (DTInstruction.Rows.Count > 0)
            {
                sb.Append("<table cellpadding='2' cellspacing='0' class='reportTable'>");
                sb.Append("<tr class='reportHeading2WithBackground'>");
                sb.Append("<td class='headcellBorder' align='center'>Sl.No</td>");
                sb.Append("<td class='headcellBorder' align='center'>Start Date</td>");
                sb.Append("<td class='headcellBorder' align='center'>End Date</td>");
                sb.Append("<td class='headcellBorder' align='left'>Description</td>");
                sb.Append("</tr>");
                int RecCount = 1;
                foreach (DataRow DRow in DTInstruction.Rows)
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='cellBorder' align='center'>" + RecCount + "</td>");
                    sb.Append("<td class='cellBorder' align='center'>" + HttpUtility.HtmlEncode(DRow["StartDate"].ToString()) + "</td>");
                    sb.Append("<td class='cellBorder' align='center'>" + HttpUtility.HtmlEncode(DRow["enddate"].ToString()) + "</td>");
                    sb.Append("<td class='cellBorder' align='left'>" + HttpUtility.HtmlEncode(DRow["instructiondescription"].ToString()) + "</td>");
                    sb.Append("</tr>");

                    RecCount++;
                }
                sb.Append("</table>");
            }
            else
            {
                sb.Append("<span class='style24'>No acadamic calender</span>");
            }
        }
        else
        {
            sb.Append("<span class='style24'>Error while getting data</span>");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Renders a room dropdown with the fixed id ddlRoom. The size attribute is added only when
    /// Size is positive, and the onchange attribute only when OnChangeMethod is not empty. The
    /// default option always has value 0, and rooms are added only for a positive HostelId and a
    /// non-null result.
    /// </summary>
    public string FillHostelRooms(int HostelId, string DefaultText,string OnChangeMethod,int Size)
    {
        StringBuilder SBRooms = new StringBuilder();
        SBRooms.Append("<select id='ddlRoom' " + (Size > 0 ? "size=" + Size : string.Empty) + "" + (OnChangeMethod != string.Empty ? " onchange=" + OnChangeMethod : string.Empty) + ">");
        SBRooms.Append("<option value='0'>-" + DefaultText + "-</option>");
        // This local variable shadows the objDal field, so this call leaves the field that
        // ShowStudentAcadamicCalender uses untouched.
        NsCAPDAL.CAPStoresDAL objDal = new NsCAPDAL.CAPStoresDAL();
        if (HostelId > 0)
        {
            DataTable DTRooms = objDal.GetHostelRooms(HostelId);
            if (DTRooms != null)
            {
                foreach (DataRow DrRoom in DTRooms.Rows)
                {
                    SBRooms.Append("<option value='" + HttpUtility.HtmlEncode(DrRoom["RoomNo"].ToString()) + "'>" + HttpUtility.HtmlEncode(DrRoom["RoomNo"].ToString()) + "</option>");
                }
            }
        }
        SBRooms.Append("</select>");
        return SBRooms.ToString();
    }
    /// <summary>
    /// Builds a Jet 4.0 OLE DB connection string for an Excel 97-2003 workbook. HDR=YES reads the
    /// first row as column names, and IMEX=1 with ImportMixedTypes=text reads mixed-type columns as
    /// text.
    /// </summary>
    public static string GetOLEDBConnectionString(string FilePath)
    {
        return "Provider=Microsoft.Jet.OLEDB.4.0;data source=" + FilePath + 
            ";Extended Properties='Excel 8.0;HDR=YES;ImportMixedTypes=text;imex=1'";
    }
    /// <summary>
    /// Upper-cases the input before EncryptNew, so inputs that differ only in letter case produce
    /// the same result. DecryptPhoto does the same with DecryptNew.
    /// </summary>
    public string EncryptPhoto(string SourceCode)
    {
        return EncryptNew(SourceCode.ToUpper());
    }
    public string DecryptPhoto(string SourceCode)
    {
        return DecryptNew(SourceCode.ToUpper());
    }
    /// <summary>
    /// Same arithmetic as GetSectionCharacter: the section id plus 64, giving a capital letter for
    /// ids 1 to 26.
    /// </summary>
    public static string GetSectionName(int SectionId)
    {
        return Convert.ToString((char)(SectionId + 64));
    }
    /// <summary>
    /// Builds the subject dropdown for the user id held in session. Without a session UserId, only
    /// the Select option is returned. Each option's value is the subject id, its name attribute is
    /// the raw section number, and its text is the subject followed by the section letter (for
    /// example, section 2 shows as "- B").
    /// </summary>
    public static string LoadFacultySubjects()
    {
        StringBuilder SBSubjects = new StringBuilder();
        SBSubjects.Append("<select id='ddlsubject'>");
        SBSubjects.Append("<option value='0'>-Select-</option>");
        if (HttpContext.Current.Session["UserId"] != null)
        {
            CAPEmpDAL objDal = new CAPEmpDAL();
            string Message = string.Empty;
            DataTable DTSubject = objDal.GetEmployeeSubjects(Convert.ToInt16(HttpContext.Current.Session["UserId"]), out Message);
            if (DTSubject != null)
            {
                foreach (DataRow dr in DTSubject.Rows)
                {
                    SBSubjects.Append("<option value='" + HttpUtility.HtmlEncode(dr["subjectid"].ToString())
                        + "' name='" + HttpUtility.HtmlEncode(dr["sectionname"].ToString()) + "'>" + HttpUtility.HtmlEncode(dr["subject"].ToString()) + "- "
                        + Convert.ToString((char)(Convert.ToInt16(dr["sectionname"]) + 64)) + "</option>");
                }
            }
        }
        SBSubjects.Append("</select>");
        return SBSubjects.ToString();
    }
    /// <summary>
    /// Deletes files in a web folder whose names match a prefix, and returns an empty string on
    /// success or when the folder doesn't exist. On an exception, it returns the error text, and
    /// any files deleted before the failure stay deleted.
    /// </summary>
    public static string DeleteFilesInFolder(string DirectoryName,string FileSearch,char SearchOperator)
    {
        string ErrMessage = string.Empty;
        try
        {
            // Removes every "ajax\" segment from the mapped physical path, so the folder is
            // resolved without that directory level.
            string DirPath = HttpContext.Current.Server.MapPath(DirectoryName).Replace("ajax\\", "");
            if (System.IO.Directory.Exists(DirPath))
            {
                // With 'E', the pattern "name.*" matches files whose base name is exactly
                // FileSearch, with any extension. Any other operator gives "name*.*", which
                // matches names that begin with FileSearch.
                if (SearchOperator == 'E')
                    FileSearch += ".*";// 'EqualTo'
                else
                    FileSearch += "*.*";// 'Contains'

                string[] FileNames = System.IO.Directory.GetFiles(DirPath, FileSearch);
                foreach (string FName in FileNames)
                {
                    System.IO.File.Delete(FName);
                }
            }
        }
        catch (Exception ex)
        {
            ErrMessage = "Error while file deleting " + ex.Message;
        }
        return ErrMessage;
    }
    /// <summary>
    /// Greedily subtracts the largest value that still fits, walking the two parallel arrays from
    /// 1000 down to 1. The subtractive pairs such as CM and IV are listed as their own entries, so
    /// 1994 becomes M, CM, XC, IV, giving MCMXCIV. Zero and negative input return an empty string.
    /// </summary>
    public static string ConvertIntegerToRoman(int SourceValue)
    {
        string RomanNos = string.Empty;
        //Symbols for the roman numbers.
        string[] RomanSymbol = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        //Equlant Integer Values.
        int[] Numbers = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        for (int ctr = 0; ctr < 13; ctr++)
        {
            while (SourceValue >= Numbers[ctr])
            {
                SourceValue = SourceValue - Numbers[ctr];
                RomanNos = RomanNos + RomanSymbol[ctr];
            }
        }
        return RomanNos;
    }
    /// <summary>
    /// Sums durations written as years.months decimals and normalises the months into years. For
    /// example, 2.5 and 1.10 give 3 years and 15 months, which becomes "4.3". The month part is
    /// read as the digits after the point, so 1.5 is 5 months but 1.50 is 50 months.
    /// </summary>
    public static string CalculateYearsAndMonths(decimal[] ArrValues)
    {
        string YearsAndMonths = "";
        int NoOfYears = 0, NoOfMonths = 0;
        for (int ArrRow = 0; ArrRow < ArrValues.Length; ArrRow++)
        {
            // Relies on the decimal's text form. Only values whose text contains a "." are added,
            // and the part before it counts as years and the part after it as months.
            string[] ArrVal = ArrValues[ArrRow].ToString().Split('.');
            if (ArrVal.Length > 1)
            {
                if (ArrVal[0] != "")
                {
                    NoOfYears = NoOfYears + Convert.ToInt16(ArrVal[0]);
                }
                if (ArrVal[1] != "")
                {
                    NoOfMonths = NoOfMonths + Convert.ToInt16(ArrVal[1]);
                }
            }
        }
        int NoOfRestMonths = 0;
        // For example, 27 months adds 27 / 12 = 2 years and leaves 27 % 12 = 3 months.
        if (NoOfMonths >= 12)
        {
            NoOfRestMonths = NoOfMonths / 12;
            NoOfYears = NoOfYears + NoOfRestMonths;
            NoOfRestMonths = NoOfMonths % 12;
        }
        else
        {
            NoOfRestMonths = NoOfMonths;
        }
        YearsAndMonths = NoOfYears + "." + NoOfRestMonths;
        return YearsAndMonths;
    }
    /// <summary>
    /// Renders an employee's certificate checklist with a checkbox, a date box, a radio group
    /// (original, xerox or scan), a view icon and attach controls per certificate. With
    /// IncludeAcknowledgement, it adds an employee header and puts the buttons inside the table.
    /// Without it, the table sits in a scrolling div with a Save or Update button below. If the
    /// employee table has no rows, an empty string is returned.
    /// </summary>
    public string LoadEmployeeCheckList(int EmployeeId, bool IncludeAcknowledgement)
    {
        StringBuilder sb = new StringBuilder();
        string ErrMsg = "";
        CAPAdminDAL CapAdminDal = new CAPAdminDAL();
        DataSet DsEmployeeCheckList = CapAdminDal.ShowEmployeeCheckList(EmployeeId, out ErrMsg);
        // A non-empty error message from the DAL takes precedence and is shown as is. A null
        // DataSet with no message gets a generic database error.
        if (ErrMsg == "")
        {
            if (DsEmployeeCheckList != null)
            {
                DataTable DTEmployee = DsEmployeeCheckList.Tables[0];
                DataTable DTCheckList = DsEmployeeCheckList.Tables[1];
                if (DTEmployee.Rows.Count > 0)
                {
                    // Only the first employee row is used, and the employee id is carried in the
                    // table's name attribute.
                    DataRow DREmp = DTEmployee.Rows[0];
                    if (IncludeAcknowledgement)
                    {
                        sb.Append("<table id='tblEmployee'  width='80%' class='popupTable' cellpadding='2' cellspacing='0' name='" +
                            DREmp["employeeid"].ToString() + "'>");
                        sb.Append("<tr><td style='width:20%' align='right'><b>Employee Name</b></td>");
                        sb.Append("<td style='width:1%'>:</td>");
                        sb.Append("<td align='left'><span id='spnName'>" + HttpUtility.HtmlEncode(DREmp["EmployeeName"].ToString()) + "</span></td>");
                        sb.Append("</tr>");
                        sb.Append("<tr>");
                        sb.Append("<td align='right'><b>Designation</b></td>");
                        sb.Append("<td>:</td>");
                        sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(DREmp["Designation"].ToString()) + "</td>");
                        sb.Append("</tr>");
                        sb.Append("</table><br/>");
                    }
                    if (!IncludeAcknowledgement)
                    {
                        sb.Append("<div style='height:400px;overflow-y:scroll'>");
                    }
                    sb.Append("<table cellpadding='2' cellspacing='0' id='tblCertificates' width='95%' class='popupTable'>");
                    sb.Append("<tr class='gvHeaderStyle'><td style='width:5%'><input type='checkbox' onclick=\"OnClickHeaderCheckBox('tblCertificates',0,this,null)\"/></td>");
                    sb.Append("<td align='left' style='width:30%'>Certificate</td><td align='left' style='width:15%'>Date</td>");
                    sb.Append("<td style='width:10%'></td>");
                    sb.Append("<td style='width:8%'></td><td style='width:8%'></td><td style='width:8%'></td>");
                    sb.Append("<td style='width:8%'></td>");
                    sb.Append("</tr>");
                    General objGen = new General();
                    int SlNo = 1; bool IsRecordExists = false;
                    foreach (DataRow dr in DTCheckList.Rows)
                    {
                        String FileFullName = dr["filefullname"].ToString();
                        string FilePath = string.Empty;
                        // The view icon appears only when CheckFileExisting confirms the stored
                        // file name under staffscannedfiles. Otherwise FilePath stays empty.
                        if (objGen.CheckFileExisting("staffscannedfiles", FileFullName))
                        {
                            FilePath = "../staffscannedfiles/" + FileFullName;
                        }
                        sb.Append("<tr>");
                        // The checkbox value is the certificate id, and it is pre-checked when
                        // sstatus is Y.
                        sb.Append("<td><input type='checkbox' value='" + HttpUtility.HtmlEncode(dr["cid"].ToString()) + "' " + (dr["sstatus"].ToString() == "Y" ? "checked='checked'" : string.Empty) + " onclick=\"OnClickRowCheckBox('tblCertificates', 0, null)\"/></td>");
                        sb.Append("<td align='left'>" + HttpUtility.HtmlEncode(dr["cname"].ToString()) + "</td>");
                        // SlNo makes each row's date id and radio group name unique, so the three
                        // radios on a row exclude only each other.
                        sb.Append("<td align='left'><input type='text' value='" + HttpUtility.HtmlEncode(dr["dos"].ToString()) + "' class='datePicker' id='txt_" + SlNo + "'/></td>");
                        sb.Append("<td><input type='radio' name='rad" + SlNo + "' " + (dr["originalzerox"].ToString() == "O" ? "checked='checked'" : string.Empty) + " value='O' onclick='onCertTypeClick(this)'/>Original</td>");
                        sb.Append("<td><input type='radio' name='rad" + SlNo + "' " + (dr["originalzerox"].ToString() == "Z" ? "checked='checked'" : string.Empty) + " value='Z' onclick='onCertTypeClick(this)'/>Xerox</td>");
                        sb.Append("<td><input type='radio' name='rad" + SlNo + "' " + (dr["originalzerox"].ToString() == "S" ? "checked='checked'" : string.Empty) + " value='S' onclick='onCertTypeClick(this)'/>Scan</td>");
                        sb.Append("<td>");
                        if (FilePath != string.Empty)
                        {
                            // The path is JavaScript-string-encoded because it sits inside a
                            // script string literal, and then HTML-encoded because that script is
                            // inside an HTML attribute.
                            sb.Append("<div  class='viewimage' onclick=\"onFileViewClcik('" + HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(FilePath)) + "')\" title='view scanned copy'></div>");
                        }
                        sb.Append("</td>");
                        sb.Append("<td>");
                        // The Attach button is visible only when the row is marked S (scan). Its
                        // name, spn_ plus the certificate id, matches the id of the hidden span
                        // written next.
                        sb.Append("<input type='button' class='buttonStyle' value='Attach' name='spn_" + HttpUtility.HtmlEncode(dr["cid"].ToString()) + "' onclick='showAttachFileDialog(this)' style='display:" + (dr["originalzerox"].ToString() == "S" ? "block" : "none") + "'/>");
                        // The hidden span stores the current file name, and its title is U when a
                        // file name exists and N when none does.
                        sb.Append("<span style='display:none' title='" + (FileFullName != "" ? "U" : "N") + "' id='spn_" + HttpUtility.HtmlEncode(dr["cid"].ToString()) + "' name='" + HttpUtility.HtmlEncode(FileFullName) + "'>" + HttpUtility.HtmlEncode(FileFullName) + "</span>");
                        sb.Append("</td>");
                        sb.Append("</tr>");
                        SlNo = SlNo + 1;
                        // If any row is already marked Y, the button reads Update with name U
                        // instead of Save with name I.
                        if (dr["sstatus"].ToString() == "Y")
                        {
                            IsRecordExists = true;
                        }
                    }
                    if (IncludeAcknowledgement)
                    {
                        sb.Append("<tr>");
                        sb.Append("<td align='right' colspan='2'><input type='button' class='buttonStyle' value='" + (IsRecordExists ? "Update" : "Save") +
                            "' onclick='_onSaveCheckListClick(this," + EmployeeId + ")' name='" + (IsRecordExists ? "U" : "I") + "'/></td>");
                        sb.Append("<td colspan='3' align='left' nowrap='nowrap'>");
                        if (IsRecordExists)
                        {
                            sb.Append("<input type='button' value='Acknowledgement' class='buttonStyle'/>&nbsp;");
                        }
                        sb.Append("<input type='button' value='Cancel' class='buttonStyle' onclick='_onCancelClick()'/>");
                        sb.Append("</td>");
                        sb.Append("</tr>");
                    }
                    sb.Append("</table>");
                    if (!IncludeAcknowledgement)
                    {
                        sb.Append("</div><br/>");
                        sb.Append("<input type='button' class='buttonStyle' value='" + (IsRecordExists ? "Update" : "Save") + "' onclick='_onSaveCheckListClick(this," + EmployeeId + ")' name='" + (IsRecordExists ? "U" : "I") + "'/>");
                    }
                    
                }
            }
            else
            {
                sb.Append("<span  class='style24'>Sorry, database error..</span>");
            }
        }
        else
        {
            sb.Append("<span  class='style24'>" + ErrMsg + "</span>");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Saves the checklist from parallel arrays indexed by ArrId. ArrDates, ArrTypes, ArrFileName
    /// and ArrFileMode must each be at least as long as ArrId. It returns the save error, or the
    /// acknowledgement result when the save succeeds and an employee name is given.
    /// </summary>
    public string EmployeeCheckListSave(int EmployeeId, int[] ArrId, string[] ArrDates, string[] ArrTypes, string EmployeeName, string[] ArrCheckList, string[] ArrFileName, string[] ArrFileMode)
    {
        DataTable DTCheckList = new DataTable();
        DTCheckList.Columns.Add("EmployeeId", typeof(System.Int16));
        // The column types limit the values that can be stored: EmployeeId is an Int16 and CId is
        // a Byte.
        DTCheckList.Columns.Add("CId", typeof(System.Byte));
        DTCheckList.Columns.Add("OriginalZerox", typeof(System.Char));
        DTCheckList.Columns.Add("DOS", typeof(string));
        DTCheckList.Columns.Add("filefullname", typeof(string));
        string[] ArrFileNames = new string[ArrId.Length];
        for (int iarr = 0; iarr < ArrId.Length; iarr++)
        {
            DataRow DRow = DTCheckList.NewRow();
            DRow["EmployeeId"] = EmployeeId;
            DRow["CId"] = ArrId[iarr];
            DRow["OriginalZerox"] = ArrTypes[iarr];
            // The incoming date text is passed through DateConversion before being stored in DOS.
            DRow["DOS"] = DateConversion(ArrDates[iarr]);
            if (ArrFileName[iarr] != "")
            {
                // For mode N, the file is renamed to employeeId_certificateId plus the original
                // extension. For example, employee 12, certificate 3 and "scan.pdf" give
                // "12_3.pdf" in the row and "12_3" in ArrFileNames. Any other mode keeps the given
                // name and leaves ArrFileNames empty for that index.
                if (ArrFileMode[iarr] == "N")
                {
                    ArrFileNames[iarr] = EmployeeId + "_" + ArrId[iarr];
                    DRow["filefullname"] = EmployeeId + "_" + ArrId[iarr] + System.IO.Path.GetExtension(ArrFileName[iarr]);
                }
                else
                {
                    DRow["filefullname"] = ArrFileName[iarr];
                    ArrFileNames[iarr] = "";
                }
            }
            else
            {
                ArrFileNames[iarr] = "";
            }
            DTCheckList.Rows.Add(DRow);
        }
        CAPAdminDAL objDal = new CAPAdminDAL();
        // Passes both the original file names and the generated base names, index-aligned with the
        // rows of DTCheckList.
        string ErrMsg = objDal.SaveEmployeeCheckList(EmployeeId, DTCheckList, ArrFileName, ArrFileNames);
        if (EmployeeName != "" && (DTCheckList.Rows.Count > 0) && ErrMsg == "")
        {
            // The acknowledgement is generated only after a successful save of at least one row,
            // and it uses the first row's date.
            ErrMsg = GenerateEmployeeCheckListAcknowledgement(EmployeeName, ArrDates[0], ArrCheckList);
        }
        return ErrMsg;
    }
}
