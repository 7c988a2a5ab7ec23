/*
 * Builds HTML strings for two internal-marks pages from DataSets returned by CAPAdminDAL.
 * ShowStudentsToInternalMarksEntry calls GetInternalMarks and renders an entry grid with one
 * column per subject, in theory, elective, lab order. A checkbox row sits above one row of text
 * inputs per student, and the inputs are pre-filled with stored marks.
 * ShowSemesterFinalInternalMarks_Old calls GetFinalMarks and renders a read-only report with
 * per-exam and final columns, ordering students by a computed total. When the DataSet carries
 * internal exam names, it hands the whole DataSet to ShowSemesterInternalMarks_Elective instead.
 * Both methods assign the shared objDal field before use and return a short message span when the
 * data is missing.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO.Compression;
using NsCAPDAL;

public partial class General
{
    #region Methods
    ///<summary>
    ///Display Students to internal Marks Entry
    ///</summary>
    ///<param name="CourseId">CourseId as int.</param>
    ///<param name="BranchId">BranchId as int.</param>
    ///<param name="SemesterId">SemesterId as int.</param>
    ///<param name="SectionId">SectionId as int.</param>
    ///<param name="ExamId">ExamId as int.</param>
    ///<param name="EmployeeId">EmployeeId as int.</param>
    ///<param name="AllowNew">AllowNew as bool.</param>
    ///<param name="AllowEdit">AllowEdit as bool.</param>
    ///<param name="AllowDelete">AllowDelete as bool.</param>
    public string ShowStudentsToInternalMarksEntry(int CourseId, int BranchId, int SemesterId, int SectionId, int ExamId, int EmployeeId, bool AllowNew, bool AllowEdit, bool AllowDelete)
    {
        StringBuilder sbReport = new StringBuilder();
        // The shared objDal field gets a new CAPAdminDAL on every call, so this method does not
        // depend on a DAL instance created elsewhere.
        objDal = new CAPAdminDAL();
        string ErrorMssg = string.Empty;
        // GetInternalMarks fills ErrorMssg through its out parameter. That text is later
        // HTML-encoded into the table's name attribute rather than shown as a message.
        DataSet ds = objDal.GetInternalMarks(CourseId, BranchId, SemesterId, SectionId, ExamId, out ErrorMssg, EmployeeId);
        if (ds != null && ds.Tables.Count >= 3)
        {
            // Tables are read by position: subjects, students, components, stored marks and
            // elective enrolments, in that order.
            DataTable dtSubjects = ds.Tables[0];
            DataTable dtStudents = ds.Tables[1];
            DataTable dtComponent = ds.Tables[2];
            DataTable dtMarks = ds.Tables[3];
            DataTable dtElectivesEntry = ds.Tables[4];

            // The subject check comes before the student check, so an empty subject list reports
            // the missing subjects even when there are no students either.
            if (dtSubjects.Rows.Count > 0)
            {
                if (dtStudents.Rows.Count > 0)
                {

                    sbReport.Append("<div class='profileSubHead'>Enter 'A' for absentees</div>");
                    sbReport.Append("<div style='width:1000px;overflow-x:scroll'><table id='tblMarks' name='" + HttpUtility.HtmlEncode(ErrorMssg) + "'  class='popupTable' cellpadding='2' cellspacing='0'>");
                    sbReport.Append("<tr class='gvHeaderStyle'>");
                    sbReport.Append("<td>Sl.No</td>");
                    sbReport.Append("<td align='left'>Student Name</td>");
                    sbReport.Append("<td align='left'>Roll.No</td>");
                    // Subjects are split by SubjectType code 'T', 'L' and 'Z'. A subject with any
                    // other type gets no column. The header row, checkbox row and student rows all
                    // loop in theory, elective, lab order, so every row has the same column
                    // layout.
                    DataRow[] dr_Theory = dtSubjects.Select("SubjectType='T'");
                    DataRow[] dr_Lab = dtSubjects.Select("SubjectType='L'");
                    DataRow[] dr_Elective = dtSubjects.Select("SubjectType='Z'");
                    foreach (DataRow dr in dr_Theory)
                    {
                        sbReport.Append("<td align='center'>");
                        sbReport.Append(HttpUtility.HtmlEncode(dr["ShortForm"].ToString()));
                        sbReport.Append("</td>");
                    }
                    foreach (DataRow dre in dr_Elective)
                    {
                        sbReport.Append("<td align='center'>");
                        sbReport.Append(HttpUtility.HtmlEncode(dre["ShortForm"].ToString()));
                        sbReport.Append("</td>");
                    }
                    foreach (DataRow dr in dr_Lab)
                    {
                        sbReport.Append("<td align='center' >");
                        sbReport.Append(HttpUtility.HtmlEncode(dr["ShortForm"].ToString()));
                        sbReport.Append("</td>");
                    }
                    sbReport.Append("</tr>");

                    // The three empty cells line up under Sl.No, Student Name and Roll.No. This is
                    // why subjectIndex starts at 3: it equals the zero-based cell index of each
                    // subject's column. For example, with two theory subjects and one lab, the
                    // checkboxes pass 3, 4 and 5.
                    sbReport.Append("<tr><td></td><td></td><td></td>");
                    int subjectIndex = 3;
                    foreach (DataRow dr in dr_Theory)
                    {
                        // Marks already stored for this subject decide whether the checkbox needs
                        // the new or the edit permission.
                        DataRow[] dr_Subject = dtMarks.Select("subjectid=" + dr["subjectid"].ToString());
                        // The cell's name carries the SubjectId and its title carries the
                        // subject's maxmarks. Client script can read both from the header without
                        // another lookup.
                        sbReport.Append("<td name='" + dr["SubjectId"].ToString() + "' title='" + dr["maxmarks"].ToString() + "' align='center'>");
                        
                        // The checkbox is disabled when the subject has no stored marks and
                        // AllowNew is false, or when it has stored marks and AllowEdit is false.
                        // For example, with AllowNew true and AllowEdit false, only subjects with
                        // no marks yet stay clickable.
                        sbReport.Append("<input type='checkbox' onclick='onSubjectCheck(" + subjectIndex + ",this)' " + ((dr_Subject.Length == 0 && !AllowNew) || (dr_Subject.Length > 0 && !AllowEdit) ? "disabled='disabled'" : string.Empty) + "/>");
                        sbReport.Append("</td>");
                        subjectIndex++;
                    }
                    foreach (DataRow dre in dr_Elective)
                    {
                        // Electives use the same permission rule as theory subjects, with the
                        // index continuing from where theory left off.
                        DataRow[] dr_Subject = dtMarks.Select("subjectid=" + dre["subjectid"].ToString());
                        sbReport.Append("<td name='" + dre["SubjectId"].ToString() + "' title='" + dre["maxmarks"].ToString() + "' align='center'>");

                        sbReport.Append("<input type='checkbox' onclick='onSubjectCheck(" + subjectIndex + ",this)' " + ((dr_Subject.Length == 0 && !AllowNew) || (dr_Subject.Length > 0 && !AllowEdit) ? "disabled='disabled'" : string.Empty) + "/>");
                        sbReport.Append("</td>");
                        subjectIndex++;
                    }
                    foreach (DataRow dr in dr_Lab)
                    {
                        // Lab checkboxes follow the same rule and continue the running
                        // subjectIndex, so their indexes come after all theory and elective
                        // columns.
                        DataRow[] dr_Subject = dtMarks.Select("subjectid=" + dr["subjectid"].ToString());
                        sbReport.Append("<td name='" + dr["SubjectId"].ToString() + "' title='" + dr["maxmarks"].ToString() + "' align='center'>");
                        
                        sbReport.Append("<input type='checkbox' onclick='onSubjectCheck(" + subjectIndex + ",this)' " + ((dr_Subject.Length == 0 && !AllowNew) || (dr_Subject.Length > 0 && !AllowEdit) ? "disabled='disabled'" : string.Empty) + "/>");
                        sbReport.Append("</td>");
                        subjectIndex++;
                    }
                    
                    
                    sbReport.Append("</tr>");
                    int studentIndex = 1;
                    // Students appear in the order the DAL returned them. studentIndex gives the
                    // 1-based serial number.
                    foreach (DataRow dr in dtStudents.Rows)
                    {
                        sbReport.Append("<tr>");
                        sbReport.Append("<td align='center'>" + studentIndex + "</td>");
                        sbReport.Append("<td align='left'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td>");
                        sbReport.Append("<td align='left'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td>");
                        foreach (DataRow drtheory in dr_Theory)
                        {
                            sbReport.Append("<td align='center'>");
                            // Stored marks are matched by RollNo and SubjectId. Only the first
                            // matching row is used if several exist.
                            DataRow[] dr_Subject = dtMarks.Select("RollNo='" + dr["RollNo"].ToString()  + "' And SubjectId=" + drtheory["SubjectId"].ToString());
                            // Every mark box is emitted disabled. The value attribute is left
                            // empty when there is no stored row or the Marks value is DBNull.
                            sbReport.Append("<input type='text' style='width:30px;text-align:center' disabled='disabled' value='");
                            if (dr_Subject.Length > 0 && dr_Subject[0]["Marks"] != DBNull.Value)
                            {
                               
                                string strMarks = dr_Subject[0]["Marks"].ToString();
                                // Stored values -1 and 250 are both written back as 'A', matching
                                // the 'Enter A for absentees' hint above the grid. Any other value
                                // is written as its string form.
                                if (strMarks == "-1" || strMarks == "250")
                                {
                                    strMarks = "A";
                                }
                                sbReport.Append(strMarks);
                            }
                            sbReport.Append("' onfocus='_onTBFocus(this,true)' onblur='_onTBlur(this,true)'>");
                            sbReport.Append("</td>");
                        }
                        foreach (DataRow drelctive in dr_Elective)
                        {
                            sbReport.Append("<td align='center'>");
                            // dtElectivesEntry links a student to an elective through studentid
                            // and electiveid, where electiveid holds the elective subject's id. A
                            // match means the student takes that elective.
                            DataRow[] dr_StudentSubject = dtElectivesEntry.Select("studentid=" + dr["studentid"].ToString() + " and electiveid="+ drelctive["subjectid"].ToString());

                            DataRow[] dr_Subject = dtMarks.Select("RollNo='" + dr["RollNo"].ToString() + "' And SubjectId=" + drelctive["SubjectId"].ToString());
                            // Students not enrolled still get an input, hidden with display:none.
                            // Each row therefore keeps one cell per subject column and stays
                            // aligned with the header and checkbox indexes.
                            sbReport.Append("<input type='text' style='width:30px;text-align:center;display:"+(dr_StudentSubject.Length>0?"block":"none")+"' disabled='disabled'  value='");
                            if (dr_Subject.Length > 0 && dr_Subject[0]["Marks"] != DBNull.Value)
                            {

                                string strMarks = dr_Subject[0]["Marks"].ToString();
                                if (strMarks == "-1" || strMarks == "250")
                                {
                                    strMarks = "A";
                                }
                                sbReport.Append(strMarks);
                            }
                            sbReport.Append("' onfocus='_onTBFocus(this,true)' onblur='_onTBlur(this,true)'>");
                            sbReport.Append("</td>");
                        }
                        foreach (DataRow drlab in dr_Lab)
                        {
                            sbReport.Append("<td align='center'>");
                            // Lab marks are looked up the same way as theory marks, with the same
                            // empty and absent handling.
                            DataRow[] dr_Subject = dtMarks.Select("RollNo='" + dr["RollNo"].ToString() + "' And SubjectId=" + drlab["SubjectId"].ToString());
                            
                            sbReport.Append("<input type='text' style='width:30px;text-align:center' disabled='disabled' value='");
                            if (dr_Subject.Length > 0 && dr_Subject[0]["Marks"] != DBNull.Value)
                            {
                                string strMarks = dr_Subject[0]["Marks"].ToString();
                                if(strMarks=="-1" || strMarks=="250")
                                {
                                    strMarks="A";
                                }
                                sbReport.Append(strMarks);
                            }
                            sbReport.Append("' onfocus='_onTBFocus(this,true)' onblur='_onTBlur(this,true)'>");
                            sbReport.Append("</td>");
                        }
                        
                        sbReport.Append("</tr>");
                        studentIndex++;

                    }
                 

                    sbReport.Append("</table></div>");
                    sbReport.Append("<br/>");
                    // Save and Cancel are always added when the grid is shown.
                    sbReport.Append("<div float:left'><input type='button' value='Save' class='buttonStyle' onclick='onSaveClick()'/></div>");
                    if (EmployeeId == 0)
                    {
                        // Delete appears only when EmployeeId is 0 and AllowDelete is true. A
                        // nonzero EmployeeId never gets a Delete button, whatever the permission.
                        if (AllowDelete) sbReport.Append("<div float:left'><input type='button' value='Delete' class='buttonStyle' onclick='onDeleteClick()'/></div>");
                    }
                    sbReport.Append("<div float:left'><input type='button' value='Cancel' class='buttonStyle' onclick='onCancelClick()'/></div>");

                }
                else
                {
                    // This message appears when subjects exist but the student table is empty.
                    sbReport.Append("<span class='style24'>No students to selected course</span>");
                }
            }
            else
            {
                sbReport.Append("<span class='style24'>No teaching subjects to selected course</span>");
            }
        }
        else sbReport.Append("<span class='style24'>No marks table </span>");
        return sbReport.ToString();
    }

    ///<summary>
    ///Display Semester Final InternalMarks_Old
    ///</summary>
    ///<param name="CourseId">CourseId as int.</param>
    ///<param name="BranchId">BranchId as int.</param>
    ///<param name="SemesterId">SemesterId as int.</param>
    ///<param name="Section">Section as int.</param>
    ///<param name="ExamIds">ExamIds as string.</param>
    ///<param name="ExamNames">ExamNames as string.</param>
    ///<param name="Course">Course as string.</param>
    ///<param name="Branch">Branch as string.</param>
    ///<param name="Semester">Semester as string.</param>
    ///<param name="SectionName">SectionName as string.</param>
    ///<param name="IsShowName">IsShowName as bool.</param>
    ///<param name="SortingOrder">SortingOrder as string.</param>
    public string ShowSemesterFinalInternalMarks_Old(int CourseId, int BranchId, int SemesterId, int Section, string ExamIds, string ExamNames, string Course, string Branch, string Semester, string SectionName, bool IsShowName, string SortingOrder)
    {

        StringBuilder sbReport = new StringBuilder();
        objDal = new CAPAdminDAL();
        string strErrorMsg = "";
        // GetFinalMarks returns the subject, student, marks and regulation tables that the rest of
        // the report reads by position.
        DataSet ds = objDal.GetFinalMarks(CourseId,BranchId,SemesterId,Section,out strErrorMsg);

        if (ds != null && ds.Tables.Count >= 5)
        {

            // ExamIds is comma-separated and ExamNames is pipe-separated. Both are indexed with
            // the same i, so the names must be in the same order as the ids. For example, "3,5"
            // with "Unit 1|Unit 2" gives ExamCount 2, and exam 5 is labelled "Unit 2".
            string[] strExamIds = ExamIds.Split(new char[] { ',' });
            string[] strExamNames = ExamNames.Split(new char[] { '|' });

            int ExamCount = strExamIds.Length;

            // Tables are taken by position: subjects, students, summary marks, per-exam marks,
            // final internal marks, internal exam names and regulation config.
            DataTable dtSubjects = ds.Tables[0];
            DataTable dtStudents = ds.Tables[1];
            DataTable dtMarks = ds.Tables[2];
            DataTable dtLabExamMarks = ds.Tables[3];
            DataTable dtInternalExamMarks = ds.Tables[4];
            DataTable dtInternalExamNames = ds.Tables[5];
            DataTable dtRegulationConfig = ds.Tables[6];


            // Without any rows in dtLabExamMarks, the report is replaced by the "No marks entered"
            // message.
            if (dtLabExamMarks.Rows.Count > 0)
            {
                // TotalMarks is added to the student table so that rows can later be sorted by a
                // computed total through DataTable.Select.
                dtStudents.Columns.Add("TotalMarks", typeof(double));
                // An empty dtInternalExamNames selects the layout built here. Otherwise the
                // elective renderer produces the whole report.
                if (dtInternalExamNames.Rows.Count == 0)//for non elective
                {
                    DataRow[] dr_Theory = dtSubjects.Select("SubjectType='T'");
                    DataRow[] dr_Lab = dtSubjects.Select("SubjectType='L'");
                    // dt is the ordered column list for the report. It holds every theory subject
                    // first, then only those lab subjects that have at least one row in
                    // dtLabExamMarks.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("SubjectId", System.Type.GetType("System.Int16"));
                    dt.Columns.Add("ShortName", System.Type.GetType("System.String"));
                    dt.Columns.Add("SubjectType", System.Type.GetType("System.Char"));
                    dt.Columns.Add("SubjectCode", System.Type.GetType("System.String"));
                    foreach (DataRow dr in dr_Theory)
                    {
                        DataRow drnew = dt.NewRow();
                        drnew["SubjectId"] = dr["SubjectId"];
                        drnew["ShortName"] = dr["ShortForm"].ToString();
                        drnew["SubjectType"] = 'T';
                        drnew["SubjectCode"] = dr["SubjectCode"].ToString();
                        dt.Rows.Add(drnew);
                    }
                    string shortName = string.Empty;
                    foreach (DataRow dr in dr_Lab)
                    {
                        shortName = dr["ShortForm"].ToString();
                        DataRow[] dr_Subject = dtLabExamMarks.Select("SubjectId=" + dr["SubjectId"].ToString());
                        // A lab subject with no per-exam rows is left out of dt, so it gets no
                        // header or data column.
                        if (dr_Subject.Length > 0)
                        {
                            DataRow drnew = dt.NewRow();
                            drnew["SubjectId"] = dr["SubjectId"];
                            drnew["ShortName"] = shortName;
                            drnew["SubjectType"] = 'L';
                            drnew["SubjectCode"] = dr["SubjectCode"];
                            dt.Rows.Add(drnew);
                        }

                    }
                  
                    string ExamMarks = string.Empty;
                    // When IsShowName is false, the name cells are still written but hidden. The
                    // column count stays the same in every row.
                    string strstyleDisplayName = IsShowName ? "" : " style='display:none'";

                    sbReport.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:800px'>");
                    sbReport.Append("<table width='98%' cellspacing='0' cellpadding='2' border='1' style='border-collapse:collapse;border-color:Black'>");
                    // The branch part is added only when Branch is non-empty. The whole heading is
                    // upper-cased and HTML-encoded before ReportHead wraps it.
                    string strHeading = Course + ", " + Semester + " " + (Branch != "" ? ", " + Branch : "") + " INTERNAL MARKS ";
                    sbReport.Append("<tr><td>" + ReportHead(HttpUtility.HtmlEncode(strHeading.ToUpper())) + "</td></tr>");
                    sbReport.Append("<tr><td>");
                    sbReport.Append("<table width='100%' cellpadding='2' cellspacing='0' border='0' id='tblDetails'>");
                    sbReport.Append("<tr class='reportHeading2WithBackground' align='left'>");
                    // The first three columns use rowspan 4 to sit beside the stacked subject
                    // header rows that follow.
                    sbReport.Append("<td class='cellBorder' rowspan='4'><div class='Rotate-90'>Sl.No</div></td><td class='cellBorder' rowspan='4'>Roll.No</td><td " + strstyleDisplayName + " class='cellBorder' rowspan='4'>Student Name</td>");
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["SubjectType"].ToString() != "L")
                        {
                            // A theory subject spans ExamCount + 1 columns: one per exam plus a
                            // final column. A lab subject takes a single column.
                            sbReport.Append("<td colspan='" + (ExamCount + 1) + "'  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortName"].ToString()) + "</td>");

                        }
                        else sbReport.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortName"].ToString()) + "</td>");

                    }
                    sbReport.Append("</tr>");
                    sbReport.Append("<tr class='reportHeading2WithBackground' align='left'>");
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["SubjectType"].ToString() != "L")
                        {
                            sbReport.Append("<td colspan='" + (ExamCount + 1) + "'  align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["SubjectCode"].ToString()) + "</td>");

                        }
                        else sbReport.Append("<td align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["SubjectCode"].ToString()) + "</td>");

                    }
                    sbReport.Append("</tr>");
                    sbReport.Append("<tr class='reportHeading2WithBackground' align='left'>");
                    foreach (DataRow dr in dt.Rows)
                    {
                        // ExamMarks resets to "0" for each subject. Within the exam loop, an exam
                        // with no dtMarks row repeats the previous exam's value, and that value is
                        // also added again to AccTheorymarks.
                        ExamMarks = "0";
                        double AccTheorymarks = 0;
                        DataRow[] dr_Subject = null;
                        if (dr["SubjectType"].ToString() != "L")
                        {
                            for (int i = 0; i < ExamCount; i++)
                            {
                                // This header row reads TheoryMarks from dtMarks by ExamNameId.
                                // The lookup is not filtered by subject, so every theory subject
                                // shows the same per-exam figures.
                                dr_Subject = dtMarks.Select("ExamNameId=" + strExamIds[i]);
                                if (dr_Subject.Length > 0)
                                {
                                    ExamMarks = dr_Subject[0]["TheoryMarks"].ToString();
                                }
                                sbReport.Append("<td  align='center' class='cellBorder'>" + ExamMarks + "</td>");
                                AccTheorymarks += Convert.ToDouble(ExamMarks);
                            }

                            // The regulation row for the subject type decides the final column.
                            // Element [0] is read directly, so dtRegulationConfig needs a row for
                            // every subject type in dt.
                            DataRow[] drRegV1SubjectType = dtRegulationConfig.Select("SubjectType='" + dr["SubjectType"].ToString() + "'");
                            // With CalculationType "A" and a nonzero NoOfBestOfs, the final figure
                            // is the exam sum divided by NoOfBestOfs. For example, 20 and 30 with
                            // NoOfBestOfs 2 gives 25. Any other configuration leaves the last
                            // exam's value in the final column.
                            if (drRegV1SubjectType[0]["CalculationType"].ToString() == "A")
                            {
                                double bestofs=0;
                                    if(drRegV1SubjectType[0]["NoOfBestOfs"] != DBNull.Value)
                                    {
                                        bestofs=Convert.ToDouble(drRegV1SubjectType[0]["NoOfBestOfs"]);
                                    }
                                    if(bestofs!=0)
                                    {
                                        ExamMarks = (AccTheorymarks/Convert.ToDouble(drRegV1SubjectType[0]["NoOfBestOfs"].ToString())).ToString(); 
                                    }
                            }
                            sbReport.Append("<td  align='center' class='cellBorder'>" + ExamMarks + "</td>");
                        }
                        else //lab
                        {
                            // For labs, the header cell shows LabMarks from the first dtMarks row
                            // with LabMarks above zero, or "0" if there is none.
                            dr_Subject = dtMarks.Select("LabMarks>0");
                            if (dr_Subject.Length > 0)
                            {
                                ExamMarks = dr_Subject[0]["LabMarks"].ToString();
                            }
                            sbReport.Append("<td  align='center' class='cellBorder'>" + ExamMarks + "</td>");
                        }

                    }
                    sbReport.Append("</tr>");
                    // The fourth header row, with exam names and an Avg or Best label, is written
                    // only when more than one exam id was passed.
                    if (ExamCount > 1)
                    {
                        sbReport.Append("<tr class='reportHeading2WithBackground'>");
                        foreach (DataRow dr in dt.Rows)
                        {
                            DataRow[] drRegV1SubjectType = dtRegulationConfig.Select("SubjectType='" + dr["SubjectType"].ToString() + "'");
                            if (dr["SubjectType"].ToString() != "L")
                            {
                                for (int i = 0; i < ExamCount; i++)
                                {
                                    sbReport.Append("<td align='center' style='white-space:nowrap' class='cellBorder'><div class='Rotate-90'>" + HttpUtility.HtmlEncode(strExamNames[i]) + "</div></td>");

                                }
                                // The label follows the same CalculationType test as the final
                                // column: "A" shows Avg and anything else shows Best.
                                sbReport.Append("<td align='center' style='white-space:nowrap' class='cellBorder'><div class='Rotate-90'>" + (drRegV1SubjectType[0]["CalculationType"].ToString() == "A" ?  "Avg" : "Best") + "</div></td>");
                            }
                            else sbReport.Append("<td align='center' style='white-space:nowrap' class='cellBorder'><div class='Rotate-90'>&nbsp;</div></td>");
                        }
                        sbReport.Append("</tr>");
                    }
                    // Each student's TotalMarks is the sum of positive Marks across all theory
                    // subjects and all selected exams in dtLabExamMarks. Zero, negative and null
                    // marks add nothing. For example, 12 and -1 in one exam plus 15 in another
                    // gives 27.
                    foreach (DataRow drStu in dtStudents.Rows)
                    {
                        double stuTotal = 0;
                        foreach (DataRow drSub in dr_Theory)
                        {
                            for (int k = 0; k < ExamCount; k++)
                            {
                                DataRow[] drMk = dtLabExamMarks.Select("RollNo='" + drStu["RollNo"].ToString() + "' And ExamId=" + strExamIds[k] + " And SubjectId=" + drSub["SubjectId"].ToString());
                                if (drMk.Length > 0 && drMk[0]["Marks"] != DBNull.Value && Convert.ToInt16(drMk[0]["Marks"]) > 0)
                                {
                                    stuTotal += Convert.ToInt16(drMk[0]["Marks"]);
                                }
                            }
                        }
                        drStu["TotalMarks"] = stuTotal;
                    }
                    DataRow[] drStudents = null;
                    // SortingOrder is appended to the sort expression, so a value such as "DESC"
                    // orders by TotalMarks descending. An empty string keeps the table's order.
                    // Both branches drop students whose RollNo is empty.
                    if (SortingOrder != "")
                    {
                        drStudents = dtStudents.Select("RollNo<>''", "TotalMarks " + SortingOrder);
                    }
                    else drStudents = dtStudents.Select("RollNo<>''");
                    int Slno = 1;
                    foreach (DataRow dr in drStudents)
                    {
                        string RollNo = dr["RollNo"].ToString();
                        sbReport.Append("<tr align='left'>");
                        sbReport.Append("<td class='cellBorder'>" + Slno + "</td><td class='cellBorder'>" + HttpUtility.HtmlEncode(RollNo) + "</td><td " + strstyleDisplayName + " class='cellBorder'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td>");
                        // These arrays hold, per exam index, the running sum of positive marks for
                        // this student and whether any row was found for that exam.
                        int[] dTotalMarks = new int[ExamCount];
                        bool[] ArrTotalMarks = new bool[ExamCount];
                            foreach (DataRow dr1 in dt.Rows)
                            {
                                DataRow[] drFilter = null;
                                int marks = 0;
                                if (dr1["SubjectType"].ToString() != "L")
                                {
                                    for (int i = 0; i < ExamCount; i++)
                                    {
                                        // Each exam cell shows marks of zero or more as numbers
                                        // and negative marks as 'A'. A null mark or a missing row
                                        // gives a blank cell, so every subject still fills all its
                                        // exam columns.
                                        drFilter = dtLabExamMarks.Select("RollNo='" + RollNo + "' And ExamId=" + strExamIds[i] + " And SubjectId=" + dr1["SubjectId"].ToString());
                                        if (drFilter.Length > 0)
                                        {
                                            if (drFilter[0]["Marks"] != DBNull.Value)
                                            {
                                                marks = Convert.ToInt16(drFilter[0]["Marks"]);
                                                if (marks >= 0)
                                                {
                                                    sbReport.Append("<td align='center' class='cellBorder'>" + (marks >= 0 ? marks.ToString() : "A") + "</td>");
                                                    if (marks > 0)
                                                    {
                                                        dTotalMarks[i] = dTotalMarks[i] + marks;
                                                    }
                                                }
                                                else sbReport.Append("<td align='center' class='cellBorder'>A</td>");
                                            }
                                            else sbReport.Append("<td class='cellBorder'>&nbsp;</td>");
                                            // The flag is set whenever a row exists for the exam,
                                            // even if its Marks value is null.
                                            ArrTotalMarks[i] = true;
                                        }
                                        else sbReport.Append("<td class='cellBorder'>&nbsp;</td>");
                                    }
                                    // The final column comes from dtInternalExamMarks, where -1
                                    // means absent. If no row is found, a blank cell is written.
                                    DataRow[] drTotal = dtInternalExamMarks.Select("RollNo='" + dr["RollNo"].ToString() + "' And SubjectId=" + dr1["SubjectId"].ToString());
                                    if (drTotal != null && drTotal.Length > 0)
                                    {
                                        // The final value is written as stored except -1. The
                                        // other cells in this branch are not centred.
                                        sbReport.Append("<td class='cellBorder'>" + (drTotal[0]["Marks"].ToString() == "-1" ? "A" : drTotal[0]["Marks"].ToString()) + "</td>");

                                    }
                                    else sbReport.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                                else//lab
                                {
                                    // A lab cell uses the first row for the roll and subject,
                                    // whatever the exam, and applies the same number, 'A' and
                                    // blank rules as the theory cells.
                                    drFilter = dtLabExamMarks.Select("RollNo='" + dr["RollNo"].ToString() + "' And SubjectId=" + dr1["SubjectId"].ToString());
                                    if (drFilter.Length > 0)
                                    {
                                        if (drFilter[0]["Marks"] != DBNull.Value)
                                        {
                                            marks = Convert.ToInt16(drFilter[0]["Marks"]);
                                            if (marks >= 0)
                                            {
                                                sbReport.Append("<td align='center' class='cellBorder'>" + (marks >= 0 ? marks.ToString() : "A") + "</td>");
                                            }
                                            else sbReport.Append("<td align='center' class='cellBorder'>A</td>");
                                        }
                                        else sbReport.Append("<td class='cellBorder'>&nbsp;</td>");
                                    }
                                    else sbReport.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                            } 
                        sbReport.Append("</tr>");
                        Slno++;
                    }
                    sbReport.Append("</table>");
                    sbReport.Append("</td></tr>");
                    sbReport.Append("</table>");
                    sbReport.Append("</div></center><br/>");
                    // The utility buttons are appended below the closed report container.
                    sbReport.Append(AppendUtilityButtons(true, ""));
                }
                else
                {
                    // The elective renderer receives the whole DataSet along with the exam ids,
                    // names and display options, and its HTML becomes the entire report.
                    sbReport.Append(ShowSemesterInternalMarks_Elective(ds, ExamIds, ExamNames, Course, Branch, Semester, IsShowName, SortingOrder));
                }
            }
            else            
                sbReport.Append("<span class='style24'>No marks entered.</span>");

        }
        else sbReport.Append("<span class='style24'>Sorry, database error</span>");
        return sbReport.ToString();
    }
	#endregion Methods

}
