/*
 * Builds an HTML report of internal marks for one course, branch, semester and section, and
 * returns it as a string. Both public methods fetch a DataSet through CAPAdminDAL.GetFinalMarks
 * and read its tables by position. From those tables they build an ordered subject list, then
 * write a three-row header and one row per student into a StringBuilder. Each non-lab subject
 * spans its exam columns grouped by internal id, with a total after each group and a final
 * sessional column. Lab subjects take a single column. The second method also stops with a notice
 * when the course-mapping table has any rows.
 */
using System;
using System.Text;
using System.Data;
using System.Web;

public partial class General
{
    /// <summary>
    /// Returns HTML in every branch: the marks grid, a no-marks notice or a database-error notice.
    /// The heading is built from Course, Semester and Branch. IsShowName decides whether the
    /// student-name column is visible.
    /// </summary>
    public string ShowSemesterFinalInternalMarks(int CourseId, int BranchId, int SemesterId, int Section, string ExamIds, string ExamNames, string Course, string Branch, string Semester, string SectionName, bool IsShowName, string SortingOrder)
    {
        StringBuilder sb = new StringBuilder();
        // objDal is a shared field, and each call replaces it with a new data-access object before
        // fetching.
        objDal = new NsCAPDAL.CAPAdminDAL();
        string Message = "";
        // Message receives the data layer's out text, but what this method returns depends only on
        // the DataSet.
        DataSet Ds = objDal.GetFinalMarks(CourseId, BranchId, SemesterId, Section, out Message);
        // A null DataSet falls through to the database-error message.
        if (Ds != null && Ds.Tables.Count >= 5)
        {
            // Tables are read by position, so GetFinalMarks must return them in this order:
            // subjects, students, internal exams, per-exam marks, sessional marks, then the
            // mapping and missing-subject tables.
            DataTable dtSubjects = Ds.Tables[0];
            DataTable dtStudents = Ds.Tables[1];
            DataTable dtInternalExams = Ds.Tables[2];
            DataTable dtInternalExamSubjectMarks = Ds.Tables[3];
            DataTable dtSessionalExamMarks = Ds.Tables[4];
            DataTable dtCoursesMapping = Ds.Tables[5];
            DataTable dtCoursesMappingStatus = Ds.Tables[6];
            DataTable dtMissingSubjects = Ds.Tables[7];

            // With no per-exam mark rows at all, the grid is skipped and only the no-marks notice
            // is returned, even if sessional marks exist.
            if (dtInternalExamSubjectMarks.Rows.Count > 0)
            {
                // Adds a TotalMarks column to the fetched students table itself, not to a copy
                // made here.
                dtStudents.Columns.Add("TotalMarks", typeof(double));

                // dt keeps one row per distinct (internalid, internaltype) pair, in order of first
                // appearance, and drives the grouping of exam columns. Example: exam rows (1, Mid,
                // Ex1), (1, Mid, Ex2) and (2, Quiz, Q1) give two rows in dt, so intColspan1 is 2.
                DataView dv = dtInternalExams.DefaultView;
                DataTable dt = dv.ToTable(true, "internalid", "internaltype");
                int intColspan1 = dt.Rows.Count;

                #region Subjects List
                // dtSubjectsNew fixes the column order for the whole report: every non-lab subject
                // first, tagged 'T', then lab subjects tagged 'L'. All header rows and student
                // rows iterate it, which keeps them aligned.
                DataTable dtSubjectsNew = new DataTable();
                dtSubjectsNew.Columns.Add("SubjectId", Type.GetType("System.Int16"));
                dtSubjectsNew.Columns.Add("ShortName", Type.GetType("System.String"));
                dtSubjectsNew.Columns.Add("SubjectType", Type.GetType("System.Char"));
                dtSubjectsNew.Columns.Add("SubjectCode", Type.GetType("System.String"));
                DataRow[] drSubjects = dtSubjects.Select("SubjectType<>'L'");
                foreach (DataRow drSub in drSubjects)
                {
                    DataRow dr = dtSubjectsNew.NewRow();
                    dr["SubjectId"] = drSub["SubjectId"];
                    dr["ShortName"] = drSub["ShortForm"].ToString();
                    dr["SubjectType"] = 'T';
                    dr["SubjectCode"] = drSub["SubjectCode"].ToString();
                    dtSubjectsNew.Rows.Add(dr);
                }
                string subType = string.Empty;
                // A lab subject is listed only if at least one per-exam mark row carries its
                // SubjectId. Labs with no such rows get no column at all.
                foreach (DataRow drSub in dtSubjects.Select("SubjectType='L'"))
                {
                    subType = drSub["ShortForm"].ToString();
                    drSubjects = dtInternalExamSubjectMarks.Select("SubjectId=" + drSub["SubjectId"].ToString());
                    if (drSubjects.Length > 0)
                    {
                        DataRow dr = dtSubjectsNew.NewRow();
                        dr["SubjectId"] = drSub["SubjectId"];
                        dr["ShortName"] = subType;
                        dr["SubjectType"] = 'L';
                        dr["SubjectCode"] = drSub["SubjectCode"];
                        dtSubjectsNew.Rows.Add(dr);
                    }
                }
                #endregion

                // Holds either an empty string or an inline display:none attribute. It is placed
                // in every name cell, so the column is hidden rather than removed and column
                // counts stay equal.
                string strEditPermissions = IsShowName ? "" : " style='display:none'";
                sb.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:1000px'>");
                sb.Append("<table width='98%' cellspacing='0' cellpadding='2' class='reportTable' >");
                // Example: Course "B.Tech", Semester "Sem 3" and Branch "CSE" give "B.Tech, Sem 3
                // , CSE INTERNAL MARKS ". The branch part is dropped when Branch is empty, and the
                // text is upper-cased and HTML-encoded before being passed to ReportHead.
                string RHead = Course + ", " + Semester + " " + (Branch != "" ? ", " + Branch : "") + " INTERNAL MARKS ";
                sb.Append("<tr><td>" + ReportHead(HttpUtility.HtmlEncode(RHead.ToUpper())) + "</td></tr>");
                sb.Append("<tr><td>");
                sb.Append("<table width='100%' cellpadding='2' cellspacing='0' border='0' id='tblDetails'>");
                sb.Append("<tr class='reportHeading2WithBackground' align='left'>");
                // First header row: three blank cells over the serial, roll and name columns, then
                // one cell per subject.
                sb.Append("<td class='cellBorder'><div class='Rotate-90'>&nbsp;</div></td>");
                sb.Append("<td class='cellBorder'>&nbsp;</td>");
                sb.Append("<td " + strEditPermissions + " class='cellBorder'>&nbsp;</td>");
                DataRow[] drInternals = null;
                if (intColspan1 > 0)
                {
                    foreach (DataRow drList in dtSubjectsNew.Rows)
                    {
                        // A non-lab subject spans every exam cell, one total per internal group
                        // and one final cell. Example: 3 exam rows in 2 groups give colspan 3 + 2
                        // + 1 = 6, which matches the 6 cells each student row writes for that
                        // subject.
                        if (drList["SubjectType"].ToString() != "L")
                            sb.Append("<td colspan='" + Convert.ToString(dtInternalExams.Rows.Count + intColspan1 + 1) + "'  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drList["ShortName"].ToString()) + "</td>");
                        else
                            sb.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drList["ShortName"].ToString()) + "</td>");
                    }
                }
                else
                {
                    // With no internal exams the span is 0 + 1 = 1, covering only the final cell.
                    foreach (DataRow drList in dtSubjectsNew.Rows)
                    {
                        if (drList["SubjectType"].ToString() != "L")
                            sb.Append("<td colspan='" + Convert.ToString(dtInternalExams.Rows.Count + 1) + "'  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drList["ShortName"].ToString()) + "</td>");
                        else
                            sb.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drList["ShortName"].ToString()) + "</td>");
                    }
                }
                sb.Append("</tr>");
                // Second header row: one cell per internal group, spanning that group's exams plus
                // its total.
                sb.Append("<tr class='reportHeading2WithBackground' align='left'>");
                sb.Append("<td>&nbsp;</td>");
                sb.Append("<td>&nbsp;</td>");
                sb.Append("<td " + strEditPermissions + ">&nbsp;</td>");
                if (intColspan1 > 0)
                {
                    foreach (DataRow drList in dtSubjectsNew.Rows)
                    {
                        if (drList["SubjectType"].ToString() != "L")
                        {
                            foreach (DataRow drExams in dt.Rows)
                            {
                                // The group span is the number of exam rows with that internalid
                                // plus one for the group total. For example, a group with two
                                // exams spans 3. The blank cell after the groups sits over the
                                // Final column.
                                drInternals = dtInternalExams.Select("internalid=" + drExams["internalid"].ToString());
                                sb.Append("<td colspan='" + System.Convert.ToString(drInternals.Length + 1) + "'  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drExams["internaltype"].ToString()) + "</td>");
                            }
                            sb.Append("<td>&nbsp;</td>");
                        }
                        else
                            sb.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
                    }
                }
                else
                {
                    // With no internal exams this becomes the label row, because the third header
                    // row is written only when exam rows exist. The inner exam loop then finds no
                    // rows, so each non-lab subject gets a single Total label.
                    sb.Append("<td class='cellBorder'>Sl.No</td>");
                    sb.Append("<td class='cellBorder'>Roll.No</td>");
                    sb.Append("<td " + strEditPermissions + " class='cellBorder'>Student Name</td>");

                    foreach (DataRow drList in dtSubjectsNew.Rows)
                    {
                        if (drList["SubjectType"].ToString() != "L")
                        {
                            foreach (DataRow drExam in dtInternalExams.Rows)
                            {
                                drInternals = dtInternalExams.Select("internalid=" + drExam["internalid"].ToString());
                                sb.Append("<td  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drExam["examname"].ToString()) + "</td>");
                            }
                            sb.Append("<td>Total</td>");
                        }
                        else
                            sb.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
                    }
                }
                sb.Append("</tr>");
                // Third header row: exam names under each group in sequenceorder, Total after each
                // group and Final after each subject. Labs get one blank cell.
                if (dtInternalExams.Rows.Count > 0)
                {
                    sb.Append("<tr class='reportHeading2WithBackground' align='left'>");
                    sb.Append("<td class='cellBorder'>Sl.No</td>");
                    sb.Append("<td class='cellBorder'>Roll.No</td>");
                    sb.Append("<td " + strEditPermissions + " class='cellBorder'>Student Name</td>");
                    foreach (DataRow drList in dtSubjectsNew.Rows)
                    {
                        if (drList["SubjectType"].ToString() != "L")
                        {
                            foreach (DataRow drExam in dt.Rows)
                            {
                                // Sorting by sequenceorder here and again in the student rows
                                // keeps each mark under its own exam name.
                                drInternals = dtInternalExams.Select("internalid=" + drExam["internalid"].ToString(), "sequenceorder");
                                foreach (DataRow drInt in drInternals)
                                {
                                    sb.Append("<td  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drInt["examname"].ToString()) + "</td>");
                                }
                                sb.Append("<td>Total</td>");
                            }
                            sb.Append("<td class='cellBorder'>Final</td>");
                        }
                        else
                            sb.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
                    }
                    sb.Append("</tr>");
                }
                // Serial numbers start at 1 and follow the order in which the students table
                // returns its rows.
                int iSNo = 1;
                foreach (DataRow drStudent in dtStudents.Rows)
                {
                    sb.Append("<tr>");
                    sb.Append("<td class='cellBorder'>" + iSNo + "</td>");
                    sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["rollno"].ToString()) + "</td>");
                    // The same hide attribute as the header cells keeps the name column hidden or
                    // shown consistently.
                    sb.Append("<td class='cellBorder' " + strEditPermissions + ">" + HttpUtility.HtmlEncode(drStudent["studentname"].ToString()) + "</td>");
                    foreach (DataRow drList in dtSubjectsNew.Rows)
                    {
                        // For non-lab subjects, each group writes one cell per exam plus a group
                        // total. Lab subjects skip this and get only the final cell below.
                        if (dtInternalExams.Rows.Count > 0 && drList["subjecttype"].ToString().ToUpper() != "L")
                        {
                            foreach (DataRow drSingle in dt.Rows)
                            {
                                // imarks restarts at zero for each internal group, so each total
                                // covers one group only.
                                Int16 imarks = 0;

                                drInternals = dtInternalExams.Select("internalid=" + drSingle["internalid"].ToString(), "sequenceorder");

                                foreach (DataRow drInt in drInternals)
                                {
                                    // Looks up the mark by roll number, subject id and exam id.
                                    // When several rows match, only the first is used.
                                    DataRow[] drInternalExams = dtInternalExamSubjectMarks.Select("RollNo='" + drStudent["rollno"].ToString() + "' and subjectid=" + drList["subjectid"].ToString() + " and examid=" + drInt["examnameid"]);

                                    // A cell is written even when no mark row exists, left empty,
                                    // so every student row has the same number of cells.
                                    sb.Append("<td class='cellBorder' align='center'>");
                                    if (drInternalExams.Length > 0)
                                    {
                                        // A DBNull mark stays 0 and therefore prints as 0.
                                        Int16 marks = 0;
                                        if (drInternalExams[0]["marks"] != System.DBNull.Value)
                                        {
                                            marks = Convert.ToInt16(drInternalExams[0]["marks"]);
                                        }
                                        // Marks of zero or more print as numbers, -1 prints as
                                        // 'A', and any other negative value prints a blank.
                                        if (marks >= 0)
                                        {
                                            sb.Append(marks.ToString());
                                        }
                                        else if (marks == -1)
                                        {
                                            sb.Append("A");
                                        }
                                        else
                                        {
                                            sb.Append("&nbsp;");
                                        }
                                        // Only positive marks add to the group total. Example:
                                        // marks 8, -1 and 5 show as 8, A and 5, and the total is
                                        // 13.
                                        if (marks > 0)
                                        {
                                            imarks += marks;
                                        }
                                    }
                                    sb.Append("</td>");
                                }
                                sb.Append("<td class='cellBorder' align='center'>" + imarks + "</td>");
                            }
                        }
                        else if (drList["subjecttype"].ToString().ToUpper() != "L")
                        {
                            foreach (DataRow drSingle in dtInternalExams.Rows)
                            {
                                DataRow[] drInternalExams = dtInternalExamSubjectMarks.Select("RollNo='" + drStudent["rollno"].ToString() + "' and subjectid=" + drList["subjectid"].ToString() + " and examid=" + drSingle["examnameid"]);

                                sb.Append("<td class='cellBorder' align='center'>");
                                if (drInternalExams.Length > 0)
                                {
                                    sb.Append(HttpUtility.HtmlEncode(drInternalExams[0]["marks"].ToString()));
                                }
                                sb.Append("&nbsp;</td>");
                            }
                        }

                        // Every subject, lab or not, ends with one Final cell holding the first
                        // sessional mark found for the student and subject, printed as stored. An
                        // empty cell is written when none is found.
                        sb.Append("<td class='cellBorder' align='center'>");
                        drInternals = dtSessionalExamMarks.Select("RollNo='" + drStudent["rollno"].ToString() + "' and subjectid=" + drList["subjectid"].ToString());

                        if (drInternals.Length > 0)
                        {
                            sb.Append(HttpUtility.HtmlEncode(drInternals[0]["marks"].ToString()));
                        }
                        sb.Append("&nbsp;</td>");
                    }
                    sb.Append("</tr>");
                    iSNo += 1;
                }
                // Closes the inner details table, its wrapping cell and row, and then the outer
                // report table.
                sb.Append("</table>");
                sb.Append("</td></tr>");
                sb.Append("</table>");
                sb.Append("</div></center><br/>");
                // The output of AppendUtilityButtons is placed after the scrolling report
                // container.
                sb.Append(AppendUtilityButtons(true, ""));
            }
            else
            {
                // Returned when the per-exam marks table is empty.
                sb.Append("<span class='style24'>No marks entered.</span>");
            }
        }
        else
        {
            // Returned when the DataSet is null or has fewer than five tables.
            sb.Append("<span class='style24'>Sorry, database error</span>");
        }

        return sb.ToString();
    }
    /// <summary>
    /// Builds the same kind of report in an 800px container. Rendering depends on the
    /// course-mapping table being empty, and marks are printed exactly as stored, with no 'A'
    /// substitution.
    /// </summary>
    public string ShowSemesterFinalInternalMarks_Old12Jan18(int CourseId, int BranchId, int SemesterId, int Section, string ExamIds, string ExamNames, string Course, string Branch, string Semester, string SectionName, bool IsShowName, string SortingOrder)
    {
        StringBuilder sb = new StringBuilder();
        objDal = new NsCAPDAL.CAPAdminDAL();
        string Message = "";
        // objDal is replaced here as well, and Message is filled by the data layer but not read.
        DataSet Ds = objDal.GetFinalMarks(CourseId, BranchId, SemesterId, Section, out Message);
        if (Ds != null && Ds.Tables.Count >= 5)
        {
            // Tables are read by the same positions as in ShowSemesterFinalInternalMarks; the
            // missing-subjects table is not read here.
            DataTable dtSubjects = Ds.Tables[0];
            DataTable dtStudents = Ds.Tables[1];
            DataTable dtInternalExams = Ds.Tables[2];
            DataTable dtInternalExamSubjectMarks = Ds.Tables[3];
            DataTable dtSessionalExamMarks = Ds.Tables[4];
            DataTable dtCoursesMapping = Ds.Tables[5];
            DataTable dtCoursesMappingStatus = Ds.Tables[6];
            // With no per-exam mark rows, only the no-marks notice is returned.
            if (dtInternalExamSubjectMarks.Rows.Count > 0)
            {
                dtStudents.Columns.Add("TotalMarks", typeof(double));
                // If the mapping table has any row, the grid is replaced by a red notice.
                if (dtCoursesMapping.Rows.Count == 0)
                {
                    DataView dv = dtInternalExams.DefaultView;
                    // dt and intColspan1 count the distinct internal groups, as in the method
                    // above.
                    DataTable dt = dv.ToTable(true, "internalid", "internaltype");
                    int intColspan1 = dt.Rows.Count;

                    #region Subjects List
                    DataTable dtSubjectsNew = new DataTable();
                    dtSubjectsNew.Columns.Add("SubjectId", Type.GetType("System.Int16"));
                    dtSubjectsNew.Columns.Add("ShortName", Type.GetType("System.String"));
                    dtSubjectsNew.Columns.Add("SubjectType", Type.GetType("System.Char"));
                    dtSubjectsNew.Columns.Add("SubjectCode", Type.GetType("System.String"));
                    // Only subjects whose type is exactly 'T' come first. Labs follow, and
                    // subjects of any other type get no column.
                    DataRow[] drSubjects = dtSubjects.Select("SubjectType='T'");
                    foreach (DataRow drSub in drSubjects)
                    {
                        DataRow dr = dtSubjectsNew.NewRow();
                        dr["SubjectId"] = drSub["SubjectId"];
                        dr["ShortName"] = drSub["ShortForm"].ToString();
                        dr["SubjectType"] = 'T';
                        dr["SubjectCode"] = drSub["SubjectCode"].ToString();
                        dtSubjectsNew.Rows.Add(dr);
                    }
                    string subType = string.Empty;
                    // A lab subject gets a column only when some per-exam mark row references its
                    // SubjectId.
                    foreach (DataRow drSub in dtSubjects.Select("SubjectType='L'"))
                    {
                        subType = drSub["ShortForm"].ToString();
                        drSubjects = dtInternalExamSubjectMarks.Select("SubjectId=" + drSub["SubjectId"].ToString());
                        if (drSubjects.Length > 0)
                        {
                            DataRow dr = dtSubjectsNew.NewRow();
                            dr["SubjectId"] = drSub["SubjectId"];
                            dr["ShortName"] = subType;
                            dr["SubjectType"] = 'L';
                            dr["SubjectCode"] = drSub["SubjectCode"];
                            dtSubjectsNew.Rows.Add(dr);
                        }
                    }
                    #endregion

                    // An empty string keeps the name column visible, and the display:none
                    // attribute hides it in every row.
                    string strEditPermissions = IsShowName ? "" : " style='display:none'";
                    sb.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:800px'>");
                    sb.Append("<table width='98%' cellspacing='0' cellpadding='2' class='reportTable' >");
                    // The heading drops the branch part when Branch is empty, then is upper-cased
                    // and HTML-encoded.
                    string RHead = Course + ", " + Semester + " " + (Branch != "" ? ", " + Branch : "") + " INTERNAL MARKS ";
                    sb.Append("<tr><td>" + ReportHead(HttpUtility.HtmlEncode(RHead.ToUpper())) + "</td></tr>");
                    sb.Append("<tr><td>");
                    sb.Append("<table width='100%' cellpadding='2' cellspacing='0' border='0' id='tblDetails'>");
                    sb.Append("<tr class='reportHeading2WithBackground' align='left'>");
                    sb.Append("<td class='cellBorder'><div class='Rotate-90'>&nbsp;</div></td>");
                    sb.Append("<td class='cellBorder'>&nbsp;</td>");
                    sb.Append("<td class='cellBorder'>&nbsp;</td>");
                    sb.Append("<td " + strEditPermissions + " class='cellBorder'>&nbsp;</td>");
                    DataRow[] drInternals = null;
                    if (intColspan1 > 0)
                    {
                        foreach (DataRow drList in dtSubjectsNew.Rows)
                        {
                            // The span is exam rows plus internal groups plus one final cell, the
                            // same sum the student rows fill.
                            if (drList["SubjectType"].ToString() != "L")
                                sb.Append("<td colspan='" + Convert.ToString(dtInternalExams.Rows.Count + intColspan1 + 1) + "'  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drList["ShortName"].ToString()) + "</td>");
                            else
                                sb.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drList["ShortName"].ToString()) + "</td>");
                        }
                    }
                    else
                    {
                        foreach (DataRow drList in dtSubjectsNew.Rows)
                        {
                            // With no exam groups, a non-lab subject spans a single cell.
                            if (drList["SubjectType"].ToString() != "L")
                                sb.Append("<td colspan='" + Convert.ToString(dtInternalExams.Rows.Count + 1) + "'  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drList["ShortName"].ToString()) + "</td>");
                            else
                                sb.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drList["ShortName"].ToString()) + "</td>");
                        }
                    }
                    sb.Append("</tr>");
                    sb.Append("<tr class='reportHeading2WithBackground' align='left'>");
                    sb.Append("<td>&nbsp;</td>");
                    sb.Append("<td>&nbsp;</td>");
                    sb.Append("<td " + strEditPermissions + ">&nbsp;</td>");
                    if (intColspan1 > 0)
                    {
                        foreach (DataRow drList in dtSubjectsNew.Rows)
                        {
                            if (drList["SubjectType"].ToString() != "L")
                            {
                                // dv.ToTable is rebuilt on each pass. It returns the same distinct
                                // rows each time, so group order matches between header and body.
                                foreach (DataRow drExams in dv.ToTable(true, "internalid", "internaltype").Rows)
                                {
                                    drInternals = dtInternalExams.Select("internalid=" + drExams["internalid"].ToString());
                                    // Each group spans its exam count plus one total cell.
                                    sb.Append("<td colspan='" + System.Convert.ToString(drInternals.Length + 1) + "'  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drExams["internaltype"].ToString()) + "</td>");
                                }
                                sb.Append("<td>&nbsp;</td>");
                            }
                            else
                                sb.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
                        }
                    }
                    else
                    {
                        // With no groups this row carries the serial, roll and name labels, and
                        // each non-lab subject gets a single Total label because the exam table is
                        // empty.
                        sb.Append("<td class='cellBorder'>Sl.No</td>");
                        sb.Append("<td class='cellBorder'>Roll.No</td>");
                        sb.Append("<td " + strEditPermissions + " class='cellBorder'>Student Name</td>");

                        foreach (DataRow drList in dtSubjectsNew.Rows)
                        {
                            if (drList["SubjectType"].ToString() != "L")
                            {
                                foreach (DataRow drExam in dtInternalExams.Rows)
                                {
                                    drInternals = dtInternalExams.Select("internalid=" + drExam["internalid"].ToString());
                                    sb.Append("<td  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drExam["examname"].ToString()) + "</td>");
                                }
                                sb.Append("<td>Total</td>");
                            }
                            else
                                sb.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
                        }
                    }
                    sb.Append("</tr>");
                    // The third header row depends on intColspan1, which is zero exactly when the
                    // exam table has no rows.
                    if (intColspan1 > 0)
                    {
                        sb.Append("<tr class='reportHeading2WithBackground' align='left'>");
                        sb.Append("<td class='cellBorder'>Sl.No</td>");
                        sb.Append("<td class='cellBorder'>Roll.No</td>");
                        sb.Append("<td " + strEditPermissions + " class='cellBorder'>Student Name</td>");
                        foreach (DataRow drList in dtSubjectsNew.Rows)
                        {
                            if (drList["SubjectType"].ToString() != "L")
                            {
                                foreach (DataRow drExam in dv.ToTable(true, "internalid", "internaltype").Rows)
                                {
                                    // Exams within a group are ordered by sequenceorder, the same
                                    // order the student rows use.
                                    drInternals = dtInternalExams.Select("internalid=" + drExam["internalid"].ToString(), "sequenceorder");
                                    foreach (DataRow drInt in drInternals)
                                    {
                                        sb.Append("<td  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(drInt["examname"].ToString()) + "</td>");
                                    }
                                    sb.Append("<td>Total</td>");
                                }
                                sb.Append("<td class='cellBorder'>Final</td>");
                            }
                            else
                                sb.Append("<td align='center' class='cellBorder'>&nbsp;</td>");
                        }
                        sb.Append("</tr>");
                    }
                    // Student serial numbers start at 1 in table order.
                    int iSNo = 1;
                    foreach (DataRow drStudent in dtStudents.Rows)
                    {
                        sb.Append("<tr>");
                        sb.Append("<td class='cellBorder'>" + iSNo + "</td>");
                        sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drStudent["rollno"].ToString()) + "</td>");
                        sb.Append("<td class='cellBorder' " + strEditPermissions + ">" + HttpUtility.HtmlEncode(drStudent["studentname"].ToString()) + "</td>");
                        foreach (DataRow drList in dtSubjectsNew.Rows)
                        {
                            // Lab subjects, and every subject when there are no internal groups,
                            // get only the final sessional cell.
                            if (intColspan1 > 0 && drList["subjecttype"].ToString().ToUpper() != "L")
                            {
                                foreach (DataRow drSingle in dv.ToTable(true, "internalid", "internaltype").Rows)
                                {
                                    // imarks resets per internal group, so each total covers that
                                    // group's exams only.
                                    Int16 imarks = 0;
                                    drInternals = dtInternalExams.Select("internalid=" + drSingle["internalid"].ToString(), "sequenceorder");
                                    foreach (DataRow drInt in drInternals)
                                    {
                                        // Only the first mark row matching roll number, subject
                                        // and exam is used.
                                        DataRow[] drInternalExams = dtInternalExamSubjectMarks.Select("RollNo='" + drStudent["rollno"].ToString() + "' and subjectid=" + drList["subjectid"].ToString() + " and examid=" + drInt["examnameid"]);
                                        sb.Append("<td class='cellBorder'>");
                                        if (drInternalExams.Length > 0)
                                        {
                                            // The stored value is printed as is, so -1 shows as -1
                                            // and a DBNull value leaves the cell empty. Only
                                            // positive values are added to imarks. Example: 8, -1
                                            // and 5 give a total of 13.
                                            sb.Append(HttpUtility.HtmlEncode(drInternalExams[0]["marks"].ToString()));
                                            if (drInternalExams[0]["marks"] != System.DBNull.Value)
                                            {
                                                if (Convert.ToInt16(drInternalExams[0]["marks"]) > 0)
                                                {
                                                    imarks += Convert.ToInt16(drInternalExams[0]["marks"]);
                                                }
                                            }
                                        }
                                        // The cell is closed with a non-breaking space whether or
                                        // not a mark was found.
                                        sb.Append("&nbsp;</td>");
                                    }
                                    sb.Append("<td class='cellBorder'>" + imarks + "</td>");
                                }
                            }

                            // Every subject ends with a Final cell showing the first sessional
                            // mark for the student and subject, or an empty cell when none exists.
                            sb.Append("<td class='cellBorder'>");
                            drInternals = dtSessionalExamMarks.Select("RollNo='" + drStudent["rollno"].ToString() + "' and subjectid=" + drList["subjectid"].ToString());

                            if (drInternals.Length > 0)
                            {
                                sb.Append(HttpUtility.HtmlEncode(drInternals[0]["marks"].ToString()));
                            }
                            sb.Append("&nbsp;</td>");
                            
                        }
                        sb.Append("</tr>");
                        iSNo += 1;
                    }
                    sb.Append("</table>");
                    sb.Append("</td></tr>");
                    sb.Append("</table>");
                    sb.Append("</div></center><br/>");
                    // The output of AppendUtilityButtons follows the report container.
                    sb.Append(AppendUtilityButtons(true, ""));
                }
                else
                {
                    // Shown instead of the grid whenever the course-mapping table is not empty.
                    sb.Append("<span style='color:Red'>Courses are currently altered by admin. Please wait for administration to refer the mails to view final marks.</span>");
                }
            }
            else
            {
                // Returned when no per-exam marks exist.
                sb.Append("<span class='style24'>No marks entered.</span>");
            }
        }
        else
        {
            // Returned when the DataSet is null or has fewer than five tables.
            sb.Append("<span class='style24'>Sorry, database error</span>");
        }

        return sb.ToString();
    }
}
