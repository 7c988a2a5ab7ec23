/*
 * Builds attendance reports as HTML strings, either for a whole class or for one student found by
 * roll number. The DataSet-based methods assign a new CAPAdminDAL to the shared objDal field, read
 * the returned tables by position, and append nested table markup to a StringBuilder. That markup
 * is an optional heading from ReportHead, an optional course or student detail block, the
 * attendance grid, and AppendUtilityButtons when the heading is shown. Percentages are attended
 * divided by held times 100, formatted with "#.00", and a held count of zero yields 0. Elective
 * data is handed to ShowClassSubjectAtendanceOfElective or ShowStudentAttendanceElectives, and
 * missing data returns a short styled message span instead of a table.
 */
using System;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Text;
using iTextSharp.text.pdf;
using System.Net.Mail;

public partial class General
{
    #region Attendance

	/// <summary>
	/// Renders a class grid grouped by batch, with one heading column per subject. It reads the
	/// DataSet from GetClassSubjectAttendance by position: subjects, held classes, per-student held
	/// rows, students, and the per-student attended summary. It returns the markup, or a message
	/// span when there are no students or the tables are missing.
	/// </summary>
	public string ShowClassSubjectAtendance_Old(int CourseId, int BranchId, int SemesterId, int SectionId, int SubjectId, 
        string FromDate, string ToDate, bool IsShowReportHead, bool IsShowCourseDetails, string CourseName, string Branch,
        string Semester, string SectionName, bool IncludeReportId)
    {
        StringBuilder strHtml = new StringBuilder();
        // CreateDates turns the two date strings into the pair sent to the DAL, with index 0
        // passed as the start and index 1 as the end.
        string[] objDates = CreateDates(FromDate, ToDate);        

        DataSet objDS = null;

        // This replaces the shared objDal field, so any later use of objDal on this instance sees
        // the new DAL object.
        objDal = new NsCAPDAL.CAPAdminDAL();
        objDS = objDal.GetClassSubjectAttendance(CourseId, BranchId, SemesterId, SectionId, objDates[0], objDates[1], SubjectId);
        
        // The tables below are picked by index, so their order in the DataSet is the contract with
        // the DAL query.
        if ((objDS != null) && (objDS.Tables.Count >= 4))
        {
            DataTable dtSubjects=objDS.Tables[0];
            DataTable dtClasses=objDS.Tables[1];
            DataTable dtStudentSubAtt=objDS.Tables[2];
            DataTable dtStudents=objDS.Tables[3];
            DataTable dtStudentSummary=objDS.Tables[4];
            bool isElective = false;

            if (dtSubjects.Rows.Count > 0)
            {
                // Only the first subject row decides the path. A non-null ElectiveId other than
                // "0" skips the grid and sends the whole DataSet to the elective renderer at the
                // end of this method.
                if (dtSubjects.Rows[0]["ElectiveId"] != DBNull.Value && 
                    dtSubjects.Rows[0]["ElectiveId"].ToString() != "0")
                {
                    isElective = true;
                }
            }

            if (!isElective)
            {
                if (dtStudents.Rows.Count > 0)
                {
                    // ToTable with distinct set to true yields one row per BatchId, in order of
                    // first appearance among students. Each of those rows becomes one section of
                    // the grid.
                    DataTable dtBatches = dtStudents.DefaultView.ToTable(true, "BatchId");

                    strHtml.Append("<center><div  style='width:800px;background-color:White' " + (IncludeReportId ? "id='tblReport'" : "") + ">");
                    strHtml.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");

                    #region show report header

                    if (IsShowReportHead)
                    {
                        strHtml.Append("<tr><td>");
                        string strReportname = "ATTENDANCE REPORT";
                        // An empty FromDate leaves the title without a period; ToDate is not
                        // checked on its own.
                        if (FromDate != "")
                            strReportname += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                        strHtml.Append(ReportHead(strReportname));

                        strHtml.Append("</td></tr>");
                    }

                    #endregion show report header

                    #region show course header

                    if (IsShowCourseDetails)
                    {
                        strHtml.Append("<tr><td>");
                        strHtml.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                        strHtml.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Course</td>");
                        strHtml.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");

                        // Branch and section rows are left out for empty strings, while course and
                        // semester are always printed, even when empty.
                        if (Branch != "")
                        {
                            strHtml.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                        }

                        strHtml.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");

                        if (SectionName != "")
                        {
                            strHtml.Append("<tr><td align='right' class='reportHeading2'>Section</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(SectionName) + "</td></tr>");
                        }

                        strHtml.Append("</table>");
                        strHtml.Append("</td></tr>");
                    }                    

                    #endregion show course header

                    #region actual report

                    {
                        strHtml.Append("<tr><td>");
                        strHtml.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
                        strHtml.Append("<tr class='reportHeading2WithBackground'>");
                        strHtml.Append("<td class='cellBorder'>Sl.No</td><td align='left' class='cellBorder'>Roll.No</td><td align='left' class='cellBorder'>Student Name</td>");

                        // Subject short names go in unencoded as column headings. The held row and
                        // every student row walk dtSubjects.Rows in the same order, so the columns
                        // stay aligned.
                        foreach (DataRow drSubject in dtSubjects.Rows)
                        {
                            strHtml.Append("<td class='cellBorder'>" + drSubject["ShortName"].ToString() + "</td>");
                        }

                        strHtml.Append("<td class='cellBorder'>%</td>");
                        strHtml.Append("</tr>");

                        // Serial numbers run on across batches instead of restarting for each
                        // batch.
                        int nStudCount = 1;

                        foreach (DataRow drdtBatches in dtBatches.Rows)
                        {
                            // nHeldClass totals the held counts shown in this batch's header row.
                            // It becomes the denominator for every student in the batch who has no
                            // rows of their own in dtStudentSubAtt.
                            int nHeldClass = 0;

                            strHtml.Append("<tr class='reportHeading2WithBackground'><td align='left' colspan='3' class='cellBorder'>");
                            strHtml.Append("Batch-" + drdtBatches["BatchId"].ToString());
                            strHtml.Append("</td>");

                            foreach (DataRow drSubject in dtSubjects.Rows)
                            {
                                DataRow[] arrHeldRows = null;

                                // For type "L" the held row must match this batch as well as the
                                // subject; any other type takes the first row for the subject
                                // whatever its batch. Example: a lab with rows (batch 1, 12) and
                                // (batch 2, 10) shows 10 in batch 2's header.
                                if (drSubject["SubjectType"].ToString() == "L")
                                {
                                    arrHeldRows = dtClasses.Select("SubjectId=" + 
                                        drSubject["SubjectId"].ToString() + " And BatchId=" +
                                        drdtBatches["BatchId"].ToString());
                                }
                                else
                                {
                                    arrHeldRows = dtClasses.Select("SubjectId=" + drSubject["SubjectId"].ToString());
                                }

                                if ((arrHeldRows != null) && (arrHeldRows.Length > 0))
                                {
                                    // Only the first matching row is used, and its HeldCount goes
                                    // into the batch total through a 16-bit conversion. Example:
                                    // held counts 40 and 20 for two subjects give nHeldClass 60.
                                    strHtml.Append("<td class='cellBorder'>" + arrHeldRows[0]["HeldCount"].ToString() + "</td>");
                                    nHeldClass += Convert.ToInt16(arrHeldRows[0]["HeldCount"]);
                                }
                                else
                                {
                                    strHtml.Append("<td class='cellBorder'>0</td>");
                                }
                            }

                            strHtml.Append("<td class='cellBorder'>&nbsp;</td>");
                            strHtml.Append("</tr>");
                             

                            // Students appear under the header of their own batch, in dtStudents
                            // order.
                            DataRow[] drStudents = dtStudents.Select("BatchId=" + drdtBatches["BatchId"].ToString());

                            foreach (DataRow drStud in drStudents)
                            {
                                strHtml.Append("<tr class='reportData1'>");
                                strHtml.Append("<td class='cellBorder'>" + nStudCount + "</td>");

                                strHtml.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drStud["RollNo"].ToString()) + "</td>");

                                strHtml.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drStud["StudentName"].ToString()) + "</td>");

                                // Any row for the student in dtStudentSubAtt switches the student
                                // to per-subject held counts. The denominator is then rebuilt from
                                // those rows instead of the batch total.
                                DataRow[] arrSubStudAtt = dtStudentSubAtt.Select("StudentId=" + drStud["StudentId"].ToString());

                                double nHelds = 0;
                                // isSubStudent picks the denominator. False keeps nHelds at the
                                // batch total nHeldClass; true starts it at 0 and adds the
                                // student's own HeldCount for each subject in the loop below.
                                bool isSubStudent = (arrSubStudAtt.Length > 0);

                                if (isSubStudent)
                                {
                                    nHelds = 0;
                                }
                                else
                                {
                                    nHelds = nHeldClass;
                                }
                                
                                double nAttended = 0;

                                foreach (DataRow drSubject in dtSubjects.Rows)
                                {
                                    if (isSubStudent)
                                    {
                                        // The same array is queried again for each subject,
                                        // narrowed to this student and subject; a subject with no
                                        // row adds 0 held.
                                        arrSubStudAtt = dtStudentSubAtt.Select("StudentId=" + 
                                            drStud["StudentId"].ToString() + " And SubjectId=" + drSubject["SubjectId"].ToString());
                                    }

                                    // Attended counts always come from the summary table for both
                                    // kinds of student, and a missing row counts as 0.
                                    DataRow[] arrStudAtt = dtStudentSummary.Select("StudentId=" +
                                        drStud["StudentId"].ToString() + " And SubjectId=" + drSubject["SubjectId"].ToString());

                                    int nSubjectAttendCount = 0;

                                    double dSubjectHeldCount = 0;

                                    if (isSubStudent)
                                    {
                                        if (arrSubStudAtt.Length > 0)
                                        {
                                            dSubjectHeldCount = Convert.ToDouble(arrSubStudAtt[0]["HeldCount"]);
                                        }

                                        nHelds += dSubjectHeldCount;
                                    }

                                    if ((arrStudAtt.Length > 0))
                                    {
                                        nSubjectAttendCount = Convert.ToInt16(arrStudAtt[0]["AttendCount"]);
                                    }

                                    // nAttended sums the attended counts of all subjects into one
                                    // figure for the student.
                                    nAttended += Convert.ToDouble(nSubjectAttendCount);
                                }

                                // A regular student shows only the attended total. A student with
                                // their own held rows shows attended and held joined by a single
                                // backslash, for example 30\40.
                                if (!isSubStudent)
                                    strHtml.Append("<td class='cellBorder'>" + nAttended + "</td>");
                                else
                                    strHtml.Append("<td class='cellBorder' nowrap='nowrap'>" + nAttended + "\\" + nHelds + "</td>");

                                double nPercentage = 0;

                                // With no held classes the division is skipped and the percentage
                                // stays 0. Example: 30 attended of 40 held gives 75, printed as
                                // 75.00.
                                if (nHelds > 0)
                                {
                                    nPercentage = nAttended / nHelds * 100;
                                }

                                // Because the integer part of "#.00" is optional, a zero
                                // percentage prints as .00.
                                strHtml.Append("<td class='cellBorder'>" + nPercentage.ToString("#.00") + "</td>");

                                strHtml.Append("</tr>");
                                nStudCount++;
                            }
                        }

                        strHtml.Append("</table>");
                        strHtml.Append("</td></tr>");

                        
                        strHtml.Append("</table>");
                        strHtml.Append("</div></center>");

                        // The utility buttons wired to _onCancelClick are added only with the full
                        // report heading, after the wrapper closes.
                        if (IsShowReportHead)
                        {
                            strHtml.Append("</br>" + AppendUtilityButtons(true, "_onCancelClick()")); ;
                        }
                    }

                    #endregion actual report
                }
                else
                {
                    strHtml.Append("<span class='style24'>No students !</span>");
                }
            }
            else
            {
                // The DataSet and all display options go to the elective renderer, and its markup
                // takes the place of the grid.
                strHtml.Append(ShowClassSubjectAtendanceOfElective(objDS, FromDate, ToDate, IsShowReportHead,
                    IsShowCourseDetails, CourseName, Branch, Semester,SectionName, IncludeReportId));
            }
        }
        else
        {
            // Reached when the DAL returns null or fewer than four tables.
            strHtml.Append("<span class='style24'>No attendance tables/Database error !</span>");
        }

        return strHtml.ToString();
    }

    /// <summary>
    /// Builds a simpler class report from the DataTable that GetClassAttendance returns, with one
    /// row per student. Each row shows two figures from columns attendancecolindex and
    /// attendancecolindex + 2, and those columns' names become the headings. A negative SemesterId
    /// switches to counting mode: no markup is produced, and Below75PercentStudent reports how many
    /// students have a value under 75 in the second column.
    /// </summary>
    public string ShowClassSubjectAtendance(int CourseId, int BranchId, int SemesterId, int SectionId, int SubjectId,
        string FromDate, string ToDate, bool IsShowReportHead, bool IsShowCourseDetails, string CourseName, string Branch,
        string Semester, string SectionName, bool IncludeReportId,out int Below75PercentStudent)
    {
        // Set first so that the out value is 0 on every path that does not count, including the
        // HTML path and an empty table.
        Below75PercentStudent = 0;

        StringBuilder strHtml = new StringBuilder();
        // The same returned table drives both the HTML mode and the counting mode below.
        DataTable dtAtt=GetClassAttendance(CourseId, BranchId, SemesterId, SectionId, SubjectId, FromDate, ToDate, false);
        if (dtAtt.Rows.Count > 0)
        {
            if (SemesterId >= 0)
            {
                // This report's wrapper is 1000px wide, unlike the 800px grid in
                // ShowClassSubjectAtendance_Old.
                strHtml.Append("<center><div  style='width:1000px;background-color:White' " + (IncludeReportId ? "id='tblReport'" : "") + ">");
                strHtml.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
                #region show report header

                if (IsShowReportHead)
                {
                    strHtml.Append("<tr><td>");
                    string strReportname = "ATTENDANCE REPORT";
                    if (FromDate != "")
                        strReportname += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                    strHtml.Append(ReportHead(strReportname));

                    strHtml.Append("</td></tr>");
                }

                #endregion show report header

                #region show course header

                if (IsShowCourseDetails)
                {
                    strHtml.Append("<tr><td>");
                    strHtml.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                    strHtml.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Course</td>");
                    strHtml.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");

                    if (Branch != "")
                    {
                        strHtml.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                    }

                    strHtml.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");

                    if (SectionName != "")
                    {
                        strHtml.Append("<tr><td align='right' class='reportHeading2'>Section</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(SectionName) + "</td></tr>");
                    }

                    strHtml.Append("</table>");
                    strHtml.Append("</td></tr>");
                }

                #endregion show course header

                #region actual report
                
                strHtml.Append("<tr><td>");
                strHtml.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
                strHtml.Append("<tr class='reportHeading2WithBackground'>");
                strHtml.Append("<td class='cellBorder'>Sl.No</td>");
                strHtml.Append("<td align='left' class='cellBorder'>Roll.No</td>");
                strHtml.Append("<td align='left' class='cellBorder'>Student Name</td>");
                // Headings come from the DataTable's own column names, so renaming those columns
                // in the query changes the report headings. The column two after
                // attendancecolindex is also the one compared against 75 in counting mode.
                strHtml.Append("<td class='cellBorder'>" + dtAtt.Columns[attendancecolindex].ColumnName + "</td>");
                strHtml.Append("<td class='cellBorder'>" + dtAtt.Columns[attendancecolindex + 2].ColumnName + "</td>");
                strHtml.Append("</tr>");

                int nStudCount = 1;

                foreach (DataRow drSt in dtAtt.Rows)
                {
                    strHtml.Append("<tr class='reportData1'>");

                    // A row with an empty rollno is a label row: its studentname spans the three
                    // identity columns and the serial number does not advance. Example: rows A,
                    // label, B are numbered 1, none, 2.
                    if (drSt["rollno"].ToString() != string.Empty)
                    {
                        strHtml.Append("<td class='cellBorder'>" + nStudCount + "</td>");
                        strHtml.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drSt["RollNo"].ToString()) + "</td>");
                        strHtml.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drSt["StudentName"].ToString()) + "</td>");
                        nStudCount++;
                    }
                    else
                    {
                        strHtml.Append("<td class='cellBorder' colspan='3' align='left'>" + HttpUtility.HtmlEncode(drSt["studentname"].ToString()) + "</td>");
                    }

                    // Values are written with ToString and no HTML encoding or number format, so
                    // they appear exactly as the query returns them.
                    strHtml.Append("<td class='cellBorder' align='center'>" + drSt[attendancecolindex].ToString() + "</td>");
                    strHtml.Append("<td class='cellBorder' align='center'>" + drSt[attendancecolindex + 2].ToString() + "</td>");


                    strHtml.Append("</tr>");
                }

                
                strHtml.Append("</table>");
                strHtml.Append("</td></tr>");


                strHtml.Append("</table>");
                strHtml.Append("</div></center>");

                if (IsShowReportHead)
                {
                    strHtml.Append("</br>" + AppendUtilityButtons(true, "_onCancelClick()")); ;
                }
                #endregion actual report
            }
            else
            {
                // In counting mode only rows with a roll number and a non-empty second value are
                // parsed. Values 74.99, 75 and 80 add 1 in total, since 75 is not below 75.00.
                // double.Parse uses the current culture.
                foreach (DataRow drSt in dtAtt.Rows)
                {
                    if (drSt["rollno"].ToString() != string.Empty && drSt[attendancecolindex+2].ToString()!=""
                        && double.Parse(drSt[attendancecolindex + 2].ToString())<75.00)
                        Below75PercentStudent = Below75PercentStudent + 1;
                }
                    
            }
        }
        else
        {
            // Shown for an empty table in either mode, so in counting mode the caller gets this
            // span and a count of 0.
            strHtml.Append("<span class='style24'>No students !</span>");
        }
        return strHtml.ToString();
    }

    #region Attendance Codes

    /// <summary>
    /// Builds one student's report: a row per subject with held, attended and percentage, and a
    /// TOTAL row computed from the summed counts. GetStudentAttendance supplies subjects, class
    /// held rows, student-specific held rows, student info, the attended summary and, at index 6,
    /// elective choices. Course, branch and semester come back through out parameters.
    /// ExcludeOtherSubejcts is only passed on to the DAL here.
    /// </summary>
    public string ShowStudentAttendance(string RollNo, string FromDate, string ToDate,
        bool IsShowReportHead, bool IsShowStudentDetails, bool IncludeReportId, bool ExcludeOtherSubejcts)
    {
        StringBuilder strHtml = new StringBuilder();
        string[] objDates = CreateDates(FromDate, ToDate);
        objDal = new NsCAPDAL.CAPAdminDAL();

        string Course = "";
        string Branch = "";
        string Semester = "";

        // Course, Branch and Semester are filled by this call and used only in the student detail
        // block.
        DataSet objDS = objDal.GetStudentAttendance(RollNo, objDates[0], objDates[1], out Course, out Branch,
            out Semester, ExcludeOtherSubejcts);

        if ((objDS != null) && (objDS.Tables.Count >= 4))
        {
            DataTable dtSubject = objDS.Tables[0];
            DataTable dtClass = objDS.Tables[1];
            DataTable dtStudAtt = objDS.Tables[2];
            DataTable dtStudentInfo = objDS.Tables[3];
            DataTable dtStudentSummary = objDS.Tables[4];
            // Index 5 is not read by this method; index 6 holds the elective choices.
            DataTable dtElectChoice = objDS.Tables[6];

            // No student info row means the roll number matched nothing, and the invalid roll
            // number message is returned instead.
            if (dtStudentInfo.Rows.Count > 0)
            {
                DataRow drStud = dtStudentInfo.Rows[0];

                // The batch id feeds the fallback held query below, and it is converted to a
                // 16-bit integer.
                int nBatchId = Convert.ToInt16(drStud["batchid"]);

                strHtml.Append("<center><div style='background-color:White' " + (IncludeReportId ? "id='tblReport'" : "") + ">");
                
                strHtml.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");

                #region show report header

                if (IsShowReportHead)
                {
                    strHtml.Append("<tr><td>");
                    string strReportname = "ATTENDANCE REPORT";
                    if (FromDate != "")
                        strReportname += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                    strHtml.Append(ReportHead(strReportname));
                    strHtml.Append("</td></tr>");
                }

                #endregion show report header

                #region show student details

                int StudentId = 0;
                
                // StudentId is read even when the detail block is hidden, because every
                // per-subject lookup filters on it.
                StudentId = Convert.ToInt32(drStud["StudentId"]);

                if (IsShowStudentDetails)
                {
                    strHtml.Append("<tr><td>");
                    strHtml.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                    strHtml.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>RollNo</td>");
                    strHtml.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(RollNo) + "</td></tr>");
                    strHtml.Append("<tr><td align='right' class='reportHeading2'>Student Name</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(drStud["StudentName"].ToString()) + "</td></tr>");
                    strHtml.Append("<tr><td align='right' class='reportHeading2'>Course</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Course) + "</td></tr>");
                    if (Branch != "")
                    {
                        strHtml.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                    }
                    strHtml.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                    strHtml.Append("</table>");
                    strHtml.Append("</td></tr>");
                }

                #endregion show student details

                #region actual report

                strHtml.Append("<tr><td>");
                strHtml.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");

                // These five headings line up with the five cells of each subject row and with the
                // TOTAL row, whose first cell spans two columns.
                strHtml.Append("<tr class='reportHeading2WithBackground'><td align='center' style='width:5%'>Sl.No.</td><td>Subject</td><td align='center'>Held</td><td align='center'>Attend</td><td align='center'>%</td></tr>");

                double TotalHelds = 0;
                double TotalAttends = 0;
                double nAttendPercentage = 0;
                int nCount = 1;

                foreach (DataRow drSubject in dtSubject.Rows)
                {
                    bool isSelect = true;

                    // A type "Z" subject, compared case-insensitively, is shown only if the
                    // elective choice table has a row for this student whose electiveid equals the
                    // subject id. A skipped subject takes no serial number and adds nothing to the
                    // totals.
                    if (drSubject["subjecttype"].ToString().ToUpper() == "Z")
                    {
                        DataRow[] arrElectChoice = dtElectChoice.Select("studentid=" + drStud["studentid"].ToString() +
                            " and electiveid=" + drSubject["subjectid"].ToString());

                        if (arrElectChoice.Length == 0)
                        {
                            isSelect = false;
                        }
                    }

                    if (isSelect)
                    {

                        DataRow[] drStudAttendedScount = null;
                        double nHelds = 0;
                        double nAttended = 0;

                        // Reset for each subject so that a subject with no held classes prints 0
                        // instead of the previous subject's value.
                        nAttendPercentage = 0;

                        strHtml.Append("<tr class='reportData1'><td class='cellBorder' align='center'>" + nCount + "</td>");

                        #region show subject attendance

                        strHtml.Append("<td class='cellBorder' align='left'>" + drSubject["ShortName"].ToString() + "</td>");


                        // The student's own held rows take priority; the class rows are used only
                        // when the student has none for this subject.
                        drStudAttendedScount = dtStudAtt.Select("StudentId=" + StudentId + " And SubjectId=" + drSubject["SubjectId"].ToString());

                        if ((drStudAttendedScount == null) || (drStudAttendedScount.Length == 0))
                        {
                            // The fallback takes the class rows for batch 0 together with those
                            // for the student's batch.
                            drStudAttendedScount = dtClass.Select("SubjectId=" + drSubject["SubjectId"].ToString() +
                                " and (batchid=0 or batchid=" + nBatchId + ")");
                        }

                        if ((drStudAttendedScount != null) && (drStudAttendedScount.Length > 0))
                        {
                            // All matching rows count: the batch 0 row and the student's batch row.
                            nHelds = 0;
                            // Example: batch 0 held 20 and the student's batch held 8, so the
                            // subject shows 28 held.
                            foreach (DataRow drHeld in drStudAttendedScount)
                            {
                                nHelds += Convert.ToDouble(drHeld["HeldCount"]);
                            }
                            strHtml.Append("<td class='cellBorder' align='center'>" + nHelds + "</td>");
                            // TotalHelds grows only when held rows exist for the subject.
                            TotalHelds += nHelds;
                        }
                        else
                        {
                            strHtml.Append("<td class='cellBorder' align='center'>0</td>");
                        }

                        // Attended comes from the first summary row for this student and subject.
                        // No row prints 0 and adds nothing to TotalAttends.
                        DataRow[] drStudAttCounted = dtStudentSummary.Select("StudentId=" + StudentId + " And SubjectId=" + drSubject["SubjectId"].ToString());

                        if (drStudAttCounted.Length > 0)
                        {

                            strHtml.Append("<td class='cellBorder' align='center'>" + drStudAttCounted[0]["AttendCount"].ToString() + "</td>");
                            nAttended = Convert.ToDouble(drStudAttCounted[0]["AttendCount"]);
                            TotalAttends += nAttended;
                        }
                        else
                        {
                            strHtml.Append("<td class='cellBorder' align='center'>0</td>");
                        }

                        if (nHelds > 0)
                        {
                            // Example: 18 attended of 24 held gives 75, printed as 75.00.
                            nAttendPercentage = (nAttended / nHelds) * 100;
                        }
                        
                        strHtml.Append("<td class='cellBorder' align='center'>" + nAttendPercentage.ToString("#.00") + "</td>");

                        #endregion show subject attendance

                        strHtml.Append("</tr>");
                        nCount++;
                    }
                }

                // The overall figure is total attended over total held, not an average of the
                // subject percentages. Example: 10 of 20 and 30 of 30 give 40 of 50, which is
                // 80.00, where averaging would give 75.
                nAttendPercentage = 0;
                if (TotalHelds > 0)
                {
                    nAttendPercentage = (TotalAttends / TotalHelds) * 100;
                }

                strHtml.Append("<tr class='reportHeading2WithBackground'><td colspan='2' align='right' class='cellBorder'>TOTAL</td>");
                // Totals print with the default double format, so whole counts show without
                // decimals.
                strHtml.Append("<td class='cellBorder' align='center'>" + TotalHelds + "</td><td align='center'>" + TotalAttends + "</td>");
                strHtml.Append("<td class='cellBorder' align='center'>" + nAttendPercentage.ToString("#.00") + "</td>");
                strHtml.Append("</tr>");
                strHtml.Append("</table>");
                strHtml.Append("</td><tr>");

                #endregion actual report

                strHtml.Append("</table></div></center>");

                // The buttons are added only when the report heading is shown, after the wrapper
                // div closes.
                if (IsShowReportHead)
                {
                    strHtml.Append("<br/>" + AppendUtilityButtons(true, "_onCancelClick()")); ;
                }
            }
            else
            {
                // Reached when the roll number returns no student info row.
                strHtml.Append("<span class='style24'>Invalid roll number!</span>");
            }

            
        }
        else
        {
            // Reached when the DAL returns null or fewer than four tables, so none of the
            // positional reads above take place.
            strHtml.Append("<span class='style24'>No attendance tables/Database error !</span>");
        }


        return strHtml.ToString();
    }

    /// <summary>
    /// Student report variant that also applies regulation substitutions and orders subjects by
    /// type. Before rendering, it marks every subject named as regulationsubject in table 7 with
    /// regulation "SUBST" inside the DataSet itself. The student's ElectiveId then chooses between
    /// this grid and ShowStudentAttendanceElectives, which receives the marked DataSet.
    /// ExcludeOtherSubjects also drops type "O" subjects here.
    /// </summary>
    public string ShowStudentAttendance_Old(string RollNo, string FromDate, string ToDate, 
        bool IsShowReportHead, bool IsShowStudentDetails, bool IncludeReportId, bool ExcludeOtherSubjects)
    {
        StringBuilder strHtml = new StringBuilder();
        string[] objDates = CreateDates(FromDate, ToDate);
        objDal = new NsCAPDAL.CAPAdminDAL();

        string Course = "";
        string Branch = "";
        string Semester = "";

        DataSet objDS = objDal.GetStudentAttendance(RollNo, objDates[0], objDates[1], out Course, out Branch,
            out Semester, ExcludeOtherSubjects);

        if ((objDS != null) && (objDS.Tables.Count >= 4))
        {
            DataTable dtSubject = objDS.Tables[0];
            DataTable dtClass = objDS.Tables[1];
            DataTable dtStudAtt = objDS.Tables[2];
            DataTable dtStudentInfo = objDS.Tables[3];
            DataTable dtStudentSummary = objDS.Tables[4];
            DataTable dtElectChoice = objDS.Tables[6];
            DataTable dtRegSubStu = objDS.Tables[7];

            if (dtStudentInfo.Rows.Count > 0)
            {
                // The SUBST mark depends on whether any row in table 7 names the subject, not only
                // rows for this student; the per-student check comes later in the subject loop.
                foreach (DataRow drs1 in dtSubject.Rows)
                {
                    DataRow[] result1 = dtRegSubStu.Select("regulationsubject=" + drs1["subjectid"].ToString());
                    if (result1.Length > 0)
                    {
                        drs1["regulation"] = "SUBST";
                    }
                }
                // AcceptChanges commits the new regulation values, so the rows show as unchanged
                // to any later code that checks row state in this DataSet.
                dtSubject.AcceptChanges();


                DataRow drStud = dtStudentInfo.Rows[0];
                // A null or "0" ElectiveId on the student renders the regular grid; any other
                // value hands the already marked DataSet to the elective renderer.
                if (drStud["ElectiveId"] == DBNull.Value || drStud["ElectiveId"].ToString() == "0")
                {
                    // Here the content sits inside an outer table cell instead of a div, and the
                    // closing markup at the end of this branch matches that nesting.
                    strHtml.Append("<center><table style='background-color:White' " + (IncludeReportId ? "id='tblReport'" : "") + ">");
                    strHtml.Append("<tr><td valign='top'>");
                    strHtml.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");

                    #region show report header

                    if (IsShowReportHead)
                    {
                        strHtml.Append("<tr><td>");
                        string strReportname = "ATTENDANCE REPORT";
                        if (FromDate != "")
                            strReportname += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                        strHtml.Append(ReportHead(strReportname));
                        strHtml.Append("</td></tr>");
                    }

                    #endregion show report header

                    #region show student details

                    int StudentId = 0;
                    StudentId = Convert.ToInt32(drStud["StudentId"]);

                    if (IsShowStudentDetails)
                    {
                        strHtml.Append("<tr><td>");
                        strHtml.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                        strHtml.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>RollNo</td>");
                        strHtml.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(RollNo) + "</td></tr>");
                        strHtml.Append("<tr><td align='right' class='reportHeading2'>Student Name</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(drStud["StudentName"].ToString()) + "</td></tr>");
                        strHtml.Append("<tr><td align='right' class='reportHeading2'>Course</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Course) + "</td></tr>");
                        if (Branch != "")
                        {
                            strHtml.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                        }
                        strHtml.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                        strHtml.Append("</table>");
                        strHtml.Append("</td></tr>");
                    }

                    #endregion show student details

                    #region actual report

                    strHtml.Append("<tr><td>");
                    strHtml.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");

                    strHtml.Append("<tr class='reportHeading2WithBackground'><td>Sl.No.</td><td>Subject</td><td>Held</td><td>Attend</td><td>%</td></tr>");

                    DataRow[] result = null;
                    // Subjects are sorted by subjecttype descending, so type Z rows come before O
                    // and L rows. ExcludeOtherSubjects removes type O; otherwise only rows whose
                    // type is not empty are kept.
                    if (ExcludeOtherSubjects)
                    {
                        result = dtSubject.Select("subjecttype<>'O'", "subjecttype desc");
                    }
                    else
                    {
                        result = dtSubject.Select("subjecttype<>''", "subjecttype desc");
                    }
                    double TotalHelds = 0;
                    double TotalAttends = 0;
                    double nAttendPercentage = 0;
                    int nCount = 1;

                    foreach (DataRow drSubject in result)
                    {
                        DataRow[] dr = null;
                        // A SUBST subject is dropped for a student who has a row naming it as
                        // regulationsubject. An SS subject is shown only if the student has a row
                        // naming it as substitutesubject. Dropped subjects take no serial number
                        // and add nothing to the totals.
                        if (drSubject["regulation"].ToString().ToUpper() == "SUBST")
                        {
                            dr = dtRegSubStu.Select("studentid=" + drStud["studentid"].ToString() +
                                " and regulationsubject=" + drSubject["subjectid"].ToString());
                            if (dr.Length > 0)
                            {
                                continue;
                            }
                        }
                        else if (drSubject["regulation"].ToString().ToUpper() == "SS")
                        {
                            dr = dtRegSubStu.Select("studentid=" + drStud["studentid"].ToString() +
                                " and substitutesubject=" + drSubject["subjectid"].ToString());
                            if (dr.Length == 0)
                            {
                                continue;
                            }
                        }

                        bool isSelect = true;
                        // Unlike ShowStudentAttendance, this comparison is case-sensitive, so only
                        // an upper-case Z triggers the elective choice check.
                        if (drSubject["subjecttype"].ToString() == "Z")
                        {
                            dr = dtElectChoice.Select("studentid=" + drStud["studentid"].ToString() +
                                " and electiveid=" + drSubject["subjectid"].ToString());

                            if(dr.Length==0)
                            {
                                isSelect = false;
                            }
                        }

                        if (isSelect)
                        {

                            DataRow[] drStudAttendedScount = null;
                            double nHelds = 0;
                            double nAttended = 0;

                            nAttendPercentage = 0;

                            strHtml.Append("<tr class='reportData1'><td class='cellBorder'>" + nCount + "</td>");

                            #region show subject attendance

                            strHtml.Append("<td class='cellBorder' align='left'>" + drSubject["ShortName"].ToString() + "</td>");

                            // The held lookup matches ShowStudentAttendance: the student's own
                            // rows first, otherwise the class rows for batch 0 or the student's
                            // batch, all summed.
                            drStudAttendedScount = dtStudAtt.Select("StudentId=" + StudentId + " And SubjectId=" + drSubject["SubjectId"].ToString());

                            if ((drStudAttendedScount == null) || (drStudAttendedScount.Length == 0))
                            {
                                drStudAttendedScount = dtClass.Select("SubjectId=" + drSubject["SubjectId"].ToString() +
                                    " and (batchid=0 or batchid=" + drStud["batchid"].ToString() + ")");
                            }

                            if ((drStudAttendedScount != null) && (drStudAttendedScount.Length > 0))
                            {
                                foreach (DataRow drStudAttenedCount in drStudAttendedScount)
                                {
                                    nHelds += Convert.ToDouble(drStudAttenedCount["HeldCount"]);
                                }
                                strHtml.Append("<td class='cellBorder'>" + nHelds + "</td>");
                                TotalHelds += nHelds;
                            }
                            else
                            {
                                strHtml.Append("<td class='cellBorder'>0</td>");
                            }

                            // Attended comes from the first summary row; a missing row prints 0
                            // and leaves TotalAttends unchanged.
                            DataRow[] drStudAttCounted = dtStudentSummary.Select("StudentId=" + StudentId + " And SubjectId=" + drSubject["SubjectId"].ToString());

                            if (drStudAttCounted.Length > 0)
                            {
                                strHtml.Append("<td class='cellBorder'>" + drStudAttCounted[0]["AttendCount"].ToString() + "</td>");
                                nAttended = Convert.ToDouble(drStudAttCounted[0]["AttendCount"]);
                                TotalAttends += nAttended;
                            }
                            else
                            {
                                strHtml.Append("<td class='cellBorder'>0</td>");
                            }

                            if (nHelds > 0)
                            {
                                nAttendPercentage = (nAttended / nHelds) * 100;
                            }

                            strHtml.Append("<td class='cellBorder'>" + nAttendPercentage.ToString("#.00") + "</td>");

                            #endregion show subject attendance

                            strHtml.Append("</tr>");
                            nCount++;
                        }
                    }

                    nAttendPercentage = 0;
                    // As in ShowStudentAttendance, the total percentage comes from the summed
                    // counts, and it stays 0 when nothing was held.
                    if (TotalHelds > 0)
                    {
                        nAttendPercentage = (TotalAttends / TotalHelds) * 100;
                    }

                    strHtml.Append("<tr class='reportHeading2WithBackground'><td colspan='2' align='right' class='cellBorder'>TOTAL</td>");
                    strHtml.Append("<td class='cellBorder'>" + TotalHelds + "</td><td>" + TotalAttends + "</td>");
                    strHtml.Append("<td class='cellBorder'>" + nAttendPercentage.ToString("#.00") + "</td>");
                    strHtml.Append("</tr>");
                    strHtml.Append("</table>");
                    strHtml.Append("</td><tr>");

                    #endregion actual report

                    // Closes the inner table, the outer cell and row, and the outer table opened
                    // at the start of this branch.
                    strHtml.Append("</table></td></tr></table></center>");

                    if (IsShowReportHead)
                    {
                        strHtml.Append("<br/>" + AppendUtilityButtons(true, "_onCancelClick()")); ;
                    }
                }
                else
                {
                    // The elective renderer gets the DataSet with the SUBST marks already applied,
                    // along with the course details returned by the DAL.
                    strHtml.Append(ShowStudentAttendanceElectives(objDS, FromDate, ToDate, IsShowReportHead,
                        IsShowStudentDetails, IncludeReportId, Course, Branch, Semester));
                }
            }
            else
            {
                // Reached when the roll number returns no student info row.
                strHtml.Append("<span class='style24'>Invalid roll number!</span>");
            }
        }
        else
        {
            strHtml.Append("<span class='style24'>No attendance tables/Database error !</span>");
        }


        return strHtml.ToString();
    }

    #endregion Attendance Codes

    #endregion Attendance 

}
