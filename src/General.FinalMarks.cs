/*
 * Builds HTML fragments for internal and final marks reports, an editable final-marks grid and a
 * student's supplementary-exam history, and turns posted grid values into rows for saving. Each
 * Show method puts a new CAPAdminDAL into the shared objDal field and fetches a DataSet. It picks
 * that DataSet's tables by position, then walks students and subjects with DataTable.Select
 * lookups, appending cells to a StringBuilder. Across these methods a mark of -1 is shown as "A",
 * and -2 means "no value": it is skipped on save and shown as "NA" in the supplementary view.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Web.Script.Serialization;
using Newtonsoft.Json;

using NsCAPDAL;


public partial class General
{

    /// <summary>
    /// Renders one section's internal marks as a code cell and a marks cell per subject, theory
    /// subjects first and then labs. Students can be sorted by a computed total, and the name
    /// column can be hidden.
    /// </summary>
    public string ShowSemesterFinalInternalMarks_JNTU(int CourseId, int BranchId, int SemesterId, int Section, string ExamIds, string ExamNames, string Course, string Branch, string Semester, string SectionName, bool IsShowName, string SortingOrder)
    {
        StringBuilder sb = new StringBuilder();
        // objDal is a shared field, so each call replaces whatever instance an earlier method left
        // there.
        objDal = new NsCAPDAL.CAPAdminDAL();

        string ClassTeacherName="";

        // This overload fills ClassTeacherName through its out parameter; the report body does not
        // read it afterwards.
        DataSet ds = objDal.GetFinalMarks(CourseId,BranchId,SemesterId,Section,out ClassTeacherName);
         
        // A null DataSet or one with fewer than four tables yields only an error span, never a
        // partial table.
        if (ds == null || ds.Tables.Count < 4)
        {
            sb.Append("<span class='style24'>Sorry, database error</span>");
            return sb.ToString();
        } 
        
        // ExamIds is comma-separated and ExamNames is pipe-separated; for example "3,5" gives
        // examsCount 2, and the lab loop checks each of those ids.
        string[] arrExams=ExamIds.Split(',');
        string[] arrExamNames=ExamNames.Split('|');
        int examsCount=arrExams.Length;
 
        // Tables are taken purely by position: 0 holds subjects, 1 students, 3 exam marks, 4 the
        // per-student subject marks shown in the cells, and 7 elective enrolments.
        DataTable dt=ds.Tables[0];
        DataTable dtStudents=ds.Tables[1];
        DataTable dtStudentDetails = ds.Tables[2];
        DataTable dtMarks = ds.Tables[3];
        DataTable dtAtt = ds.Tables[4];
        DataTable dtLectureInfo = ds.Tables[5];
        DataTable dtSessionalInfo = ds.Tables[6];
        DataTable dtElectives = ds.Tables[7];

        // The whole report depends on table 3 having at least one row; otherwise only "No marks
        // entered." is returned.
        if (dtMarks.Rows.Count > 0)
        {
            // TotalMarks is added so the later Select can sort on it.
            dtStudents.Columns.Add("TotalMarks", typeof(double));
            foreach (DataRow drStu in dtStudents.Rows)
            {
                // Only positive marks are summed, so absences (-1) do not lower the total. For
                // example 18, -1 and 22 give 40, and a student with no rows gets DBNull, which is
                // stored as 0.
                object objTotal = dtAtt.Compute("Sum(Marks)", "RollNo='" + drStu["RollNo"].ToString() + "' And Marks>0");
                drStu["TotalMarks"] = objTotal == DBNull.Value ? 0 : Convert.ToDouble(objTotal);
            }
            // Theory subjects are every type except 'L' and 'O'; 'O' rows appear in neither list,
            // so they get no column at all.
            DataRow[] drSubjects=dt.Select("SubjectType<>'L' and subjecttype<>'O'");
            DataRow[] drLabs = dt.Select("SubjectType='L'");

            // dtSubjects fixes the column order for both the header and every student row: theory
            // rows are added first, then the labs that pass the check below.
            DataTable dtSubjects = new DataTable();
            dtSubjects.Columns.Add("SubjectId",System.Type.GetType("System.Int16"));
            dtSubjects.Columns.Add("ShortName",System.Type.GetType("System.String"));
            dtSubjects.Columns.Add("SubjectType",System.Type.GetType("System.Char"));
            dtSubjects.Columns.Add("SubjectCode",System.Type.GetType("System.String"));

            
            foreach (DataRow drSub in drSubjects)
            {
                DataRow drNewSub = dtSubjects.NewRow();
                drNewSub["SubjectId"] = drSub["SubjectId"];
                drNewSub["ShortName"] = drSub["ShortForm"].ToString();
                drNewSub["SubjectType"] = drSub["subjecttype"].ToString();
                drNewSub["SubjectCode"] = drSub["SubjectCode"].ToString();
                dtSubjects.Rows.Add(drNewSub);
            }
            string subCode = "";
            // A lab gets a column only if table 3 has at least one mark row for its SubjectId;
            // labs with no marks are left out of the report.
            foreach (DataRow drLab in drLabs)
            {
                subCode = drLab["ShortForm"].ToString();
                DataRow[] drs=dtMarks.Select("SubjectId=" + drLab["SubjectId"].ToString());
                if (drs.Length > 0)
                {
                    int L = 0;

                    // Counts in L how many of the selected exam ids have marks for this lab.
                    for (int e = 0; e < examsCount; e++)
                    {
                        drs = dtMarks.Select("SubjectId=" + drLab["SubjectId"].ToString() + " And ExamId=" + arrExams[e]);
                        if (drs.Length > 0)
                        {
                            L++;
                        }
                    }

                    DataRow drNewSub = dtSubjects.NewRow();
                    drNewSub["SubjectId"] = drLab["SubjectId"];
                    drNewSub["ShortName"] = subCode;
                    drNewSub["SubjectType"] = 'L';
                    drNewSub["SubjectCode"] = drLab["SubjectCode"];
                    dtSubjects.Rows.Add(drNewSub);
                }
            }

            string rollnumber = "";

 
            // Hiding the name cells with an inline style, rather than omitting them, keeps the
            // column count the same in every row.
            string classInfo = IsShowName ? "" : " style='display:none'" ;
           
            sb.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:800px'>");
            sb.Append("<table width='98%' cellspacing='0' cellpadding='2' border='1' style='border-collapse:collapse;border-color:Black'>");
            // With Course "B.Tech", Semester "II" and Branch "CSE" this gives "B.Tech, II , CSE
            // INTERNAL MARKS ", which is then upper-cased; an empty Branch drops the ", CSE" part.
            string header = Course + ", " + Semester + " " + (Branch!="" ? ", "+ Branch : "") +  " INTERNAL MARKS ";
           
            sb.Append("<tr><td>" + ReportHead(header.ToUpper()) + "</td></tr>");
            sb.Append("<tr><td>");
            sb.Append("<table width='100%' cellpadding='2' cellspacing='0' border='0' id='tblDetails'>");

            sb.Append("<tr class='reportHeading2WithBackground' align='left'>");
            sb.Append("<td class='cellBorder' ><div class='Rotate-90'>Sl.No</div></td>");
            sb.Append("<td class='cellBorder'>Roll.No</td>");
            sb.Append("<td " + classInfo + " class='cellBorder' >Student Name</td>");
            

            // Numbering runs across theory and labs together, so two theory subjects and one lab
            // become Subject1, Subject2, Lab3.
            int subHeading=1;
            foreach (DataRow dr in dtSubjects.Rows)
            {
                string heading = "Subject" + subHeading;
                if (dr["SubjectType"].ToString() == "L")
                {
                    heading = "Lab" + subHeading;
                }
                sb.Append("<td align='center' class='cellBorder'>" + heading +"<br />Code</td>");
                sb.Append("<td align='center' class='cellBorder'>" + heading +"<br />Marks</td>");
                subHeading++;
            }

           
            sb.Append("</tr>"); 
            DataRow[] columnRows = null;
            // SortingOrder is appended as the direction for TotalMarks (for example "DESC"). When
            // it is empty, table order is kept; in both cases students with an empty roll number
            // are left out.
            if (SortingOrder != "")
            {
                columnRows = dtStudents.Select("RollNo<>''", "TotalMarks " + SortingOrder);
            }
            else
            {
                columnRows = dtStudents.Select("RollNo<>''");
            }

            int i = 1;
            foreach (DataRow dr in columnRows)
            {
                
                rollnumber= dr["RollNo"].ToString();


                    sb.Append("<tr align='left'><td class='cellBorder'>" + i + "</td><td class='cellBorder'>" + rollnumber + "</td><td " + classInfo + " class='cellBorder'>" + dr["StudentName"].ToString() + "</td>");

                    foreach (DataRow drSub in dtSubjects.Rows)
                    {

                      // Subjects of type "Z" are treated as electives: only students with a
                      // matching studentid/electiveid row in table 7 get the code and mark, and
                      // everyone else gets two blank cells so the columns stay aligned.
                      if(drSub["subjecttype"].ToString().ToUpper()!="Z")
                        {
                            sb.Append("<td class='cellBorder' align='center'>" + drSub["SubjectCode"].ToString()+ "</td>");
                            DataRow[] drs = dtAtt.Select("RollNo='" + dr["RollNo"].ToString() + "' And SubjectId=" + drSub["SubjectId"].ToString());
                            if (drs != null && drs.Length > 0)
                            {
                                // Only the first matching row is shown; a stored -1 becomes "A"
                                // and any other value is printed as its string form.
                                sb.Append("<td class='cellBorder' align='center'>" + (drs[0]["Marks"].ToString()=="-1" ? "A": drs[0]["Marks"].ToString()) + "</td>");
                            }
                            else
                            {
                                // The code cell was already written, so a missing mark still
                                // leaves exactly two cells for this subject.
                                sb.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                        }
                        else
                        {
                            DataRow[] drsElective = dtElectives.Select("studentid=" + dr["studentid"].ToString() + " and electiveid=" + drSub["subjectid"].ToString());
                           if(drsElective.Length>0)
                            {
                            sb.Append("<td class='cellBorder'>" + drSub["SubjectCode"].ToString() + "</td>");
                            DataRow[] drs = dtAtt.Select("RollNo='" + dr["RollNo"].ToString() + "' And SubjectId=" + drSub["SubjectId"].ToString());
                            if (drs != null && drs.Length > 0)
                            {
                                sb.Append("<td class='cellBorder' align='center'>" + (drs[0]["Marks"].ToString() == "-1" ? "A" : drs[0]["Marks"].ToString()) + "</td>");
                            }
                            else
                            {
                                sb.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                            }
                            else
                            {
                                sb.Append("<td class='cellBorder'>&nbsp;</td>");
                            sb.Append("<td class='cellBorder'>&nbsp;</td>");
                            }
                        }
                    }
                    sb.Append("</tr>");

                


                i++;
            }

            sb.Append("</table>");
            sb.Append("</td></tr>");
            sb.Append("</table>");
            sb.Append("</div></center><br/>");
            sb.Append(AppendUtilityButtons(true, ""));
        }
        else
        {
            sb.Append("<span class='style24'>No marks entered.</span>");
        }

        return sb.ToString();
       
    }


   




    /// <summary>
    /// Renders an editable grid with one text input per student and subject, prefilled from saved
    /// final marks. Save and Cancel buttons below it call page script.
    /// </summary>
    public string ShowStudentsFinalMarks(int CourseId, int BranchId, int SemesterId,int SectionId)
    {
        StringBuilder sb = new StringBuilder();
        objDal = new NsCAPDAL.CAPAdminDAL();
        string semCode = string.Empty;
        string ctName = string.Empty ;
        string message = string.Empty;
        // semCode is written into the table's name attribute, ctName chooses how the mark is read,
        // and a non-empty message is shown above the grid while the method still goes on to build
        // it.
        DataSet ds = objDal.GetFinalMarks(CourseId, BranchId, SemesterId, SectionId, out semCode, out ctName, out message);
        if (message != "")
        {
            sb.Append("<div style='width:1000px;overflow-x:scroll'> " + message + " </div>");
        }
        // The grid needs exactly three tables: 0 holds the marks, 1 the subjects (which become
        // columns) and 2 the students (which become rows). With any other count, only the message,
        // if one was given, is returned.
        if ((ds != null) && (ds.Tables.Count == 3))
        {
            DataTable dtSubjects = ds.Tables[1];
            DataTable dtStudents = ds.Tables[2];
            DataTable dtMarks = ds.Tables[0];

            if (dtSubjects.Rows.Count > 0)
            {
                if (dtStudents.Rows.Count > 0)
                {
                    sb.Append("<div style='width:800px;overflow-x:scroll'><table id='tblMarks' name='" + semCode + "'  class='popupTable' cellpadding='2' cellspacing='0'>");
                    sb.Append("<tr class='gvHeaderStyle'>");
                    sb.Append("<td>Sl.No</td>");
                    sb.Append("<td align='left'>Student Name</td>");
                    sb.Append("<td align='left'>Roll.No</td>");

                    
                    foreach (DataRow dr in dtSubjects.Rows)
                    {
                        sb.Append("<td align='center' >");
                        // Subject short forms are HTML-encoded here, while student names and roll
                        // numbers below are written as stored.
                        sb.Append(HttpUtility.HtmlEncode(dr["ShortForm"].ToString()));
                        sb.Append("</td>");
                    }
                    sb.Append("</tr>");

                    // This hidden row has three empty cells under Sl.No, Name and Roll.No, then
                    // one cell per subject carrying its SubjectId in the name attribute, in the
                    // same order as the header and input columns.
                    sb.Append("<tr style='display:none'><td></td><td></td><td></td>");
                    foreach (DataRow dr in dtSubjects.Rows)
                    {
                        sb.Append("<td name='" + dr["SubjectId"].ToString() + "' title=''><input type='checkbox' checked='true'/></td>");
                    }
                    sb.Append("</tr>");

                    int i = 1;
                    foreach (DataRow dr in dtStudents.Rows)
                    {

                        sb.Append("<tr>");
                        sb.Append("<td align='center'>" + i + "</td>");
                        sb.Append("<td align='left'>" + dr["StudentName"].ToString() + "</td>");
                        sb.Append("<td align='left'>" + dr["RollNo"].ToString() + "</td>");

                        foreach (DataRow drSub in dtSubjects.Rows)
                        {
                            sb.Append("<td align='center'>");

                            DataRow[] drMarks = dtMarks.Select("RollNo='" + dr["RollNo"].ToString() + "' And SubjectId=" + drSub["SubjectId"].ToString());
                            

                            sb.Append("<input type='text' style='width:30px;text-align:center'  value='");
                            // val starts at 0, so a missing row or a null mark shows as 0 in the
                            // input rather than an empty box.
                            double val = 0;
                            // Both branches end with the stored mark: the "N" case parses its
                            // string form, and the other converts the value directly.
                            if (ctName == "N")
                            {
                                if (drMarks != null && drMarks.Length > 0 && drMarks[0]["Marks"] != DBNull.Value)
                                {
                                    val += Convert.ToDouble(drMarks[0]["Marks"].ToString());
                                }
                            }
                            else
                            {
                                if (drMarks != null && drMarks.Length > 0 && drMarks[0]["Marks"] != DBNull.Value)
                                {
                                    val = Convert.ToDouble(drMarks[0]["Marks"]);
                                }
                            }

                            // Math.Round uses banker's rounding by default, so 12.5 shows as 12
                            // and 13.5 shows as 14.
                            sb.Append(Math.Round(val));
                            sb.Append("' onfocus='_onTBFocus(this,true)' onblur='_onTBlur(this,true)'>");
                            sb.Append("</td>");
                        }
                        sb.Append("</tr>");
                        i++;
                    }
                    sb.Append("</table></div>");

                    sb.Append("<br/>");
                    sb.Append("<input type='button' value='Save' class='buttonStyle' onclick='onSaveClick()'/>");
                    sb.Append("<input type='button' value='Cancel' class='buttonStyle' onclick='onCancelClick()'/>");
                }
                else
                {
                    sb.Append("<span class='style24'>No students to selected course</span>");
                }
            }
            else
            {
                sb.Append("<span class='style24'>No teaching subjects to selected course</span>");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Turns per-student pipe-joined marks into rows and hands them to the DAL, together with a
    /// delete statement covering every posted subject.
    /// </summary>
    public string SaveFinalMarks(string TableName, int[] ArrSubjectId, string[] ArrRollNo, string[] ArrMarks)
    {
        string retMessage = string.Empty;

        // The table name is concatenated into SQL below, so it must be non-null and made of
        // letters, digits and underscores ending in "_FinalMarks"; for example "CSE_S3_FinalMarks"
        // passes and "Marks" is rejected.
        if (TableName == null || !Regex.IsMatch(TableName, @"^[A-Za-z0-9_]+_FinalMarks$"))
        {
            retMessage = "Invalid table name";
            return retMessage;
        }

        DataTable dtMarks = new DataTable();
        dtMarks.Columns.Add("RollNo", typeof(string));
        dtMarks.Columns.Add("SubjectId", typeof(Int16));
        dtMarks.Columns.Add("Marks", typeof(double));

        // ArrMarks[i] belongs to ArrRollNo[i], and its pipe-separated values line up by position
        // with ArrSubjectId. There must be at least as many values as subject ids, or values[j]
        // throws.
        for (int i = 0; i < ArrRollNo.Length; i++)
        {
            // For example "18|-2|22|" with subject ids 4,7,9 is trimmed and split into 18, -2 and
            // 22; it yields rows (4,18) and (9,22), because -2 marks a cell to skip.
            string[] values = ArrMarks[i].TrimEnd('|').Split('|');
            for (int j = 0; j < ArrSubjectId.Length; j++)
            {
                if (values[j] != "-2")
                {
                    DataRow dr = dtMarks.NewRow();
                    dr["RollNo"] = ArrRollNo[i];
                    dr["SubjectId"] = ArrSubjectId[j];
                    // The string is stored in a double column, so the DataColumn converts it; text
                    // that is not numeric throws here.
                    dr["Marks"] = values[j];
                    dtMarks.Rows.Add(dr);
                }
            }

        }

        // The trailing 0 closes the list without a dangling comma. Ids 4 and 7 give "Delete From T
        // Where SubjectId In(4,7,0)", and an empty array gives "In(0)".
        string delQry = "Delete From " + TableName + " Where SubjectId In(";
        for (int i = 0; i < ArrSubjectId.Length; i++)
        {
            delQry += ArrSubjectId[i] + ",";
        }
        delQry += "0)";

        objDal = new NsCAPDAL.CAPAdminDAL();
        // The DAL receives the table name, the new rows and the delete statement, and its returned
        // string becomes this method's result.
        retMessage = objDal.SaveInternalMarks(TableName, dtMarks, delQry);
        
        return retMessage;

    }
   

    /// <summary>
    /// Renders one subject's marks for each selected exam. An optional mark comparison filters both
    /// which students appear and which cells are filled, and students can be limited to hostel
    /// residents and sorted by total.
    /// </summary>
    public string ShowSemesterInternalMarks_Subject(int CourseId, int BranchId, int SemesterId,     int Section, string ExamIds, string ExamNames, string Course, string Branch, string Semester,                          bool IsShowName, string SortingOrder, string SubjectName ,int SearchMarks,  string CompareOperator , int SubjectId, bool Hostelers, bool ShowDetails)
    {
        StringBuilder sb = new StringBuilder();
        objDal = new NsCAPDAL.CAPAdminDAL();

        int empId = 0;
        // The session UserId is passed to GetInternalMarks as the employee id. ShowDetails
        // replaces it with 1, and a missing session value leaves 0.
        if (System.Web.HttpContext.Current.Session["UserId"] != null)
        {
            empId = Convert.ToInt16(System.Web.HttpContext.Current.Session["UserId"]);
        }
        empId =(ShowDetails) ? 1 : empId;


        DataSet ds = objDal.GetInternalMarks(CourseId, BranchId, SemesterId, Section, ExamIds, empId);
            
        
        if (ds == null || ds.Tables.Count < 4){
            sb.Append("<span class='style24'>Sorry, database error</span>");
            return sb.ToString();
        } 
        
        string[] arrExams=ExamIds.Split(',');
        string[] arrExamNames=ExamNames.Split('|');
        int examsCount=arrExams.Length;
 
        DataTable dt=ds.Tables[0];
        DataTable dtStudents=ds.Tables[1];
        DataTable dtStudentDetails = ds.Tables[2];
        DataTable dtMarks = ds.Tables[3];
        DataTable dtAtt = ds.Tables[4];

        if (dtMarks.Rows.Count > 0)
        {
            string rollnumber = "";
            double total = 0;
            char showStatus = 'N';

            // ShowStatus records whether a student matched at least one exam, and TotalMarks holds
            // the sum used for sorting.
            dtStudents.Columns.Add("TotalMarks", typeof(double));
            dtStudents.Columns.Add("ShowStatus", typeof(char));

            foreach (DataRow dr in dtStudents.Rows)
            {
                rollnumber = dr["RollNo"].ToString();
                total = 0;
                showStatus = 'N';
                // With SearchMarks above 0 the filter gains "Marks" + CompareOperator +
                // SearchMarks; for example "<" and 10 give "Marks<10".
                for (int e = 0; e < examsCount; e++)
                {

                    DataRow[] drMarks = null;
                    if (SearchMarks > 0)
                    {
                        drMarks = dtMarks.Select("RollNo='" + rollnumber + "' And ExamId=" + arrExams[e] + " And SubjectId=" + SubjectId + " And Marks" + CompareOperator + SearchMarks);
                    }
                    else
                    {
                        drMarks = dtMarks.Select("RollNo='" + rollnumber + "' And ExamId=" + arrExams[e] + " And SubjectId=" + SubjectId);
                    }

                    // For example exams 3 and 5 with marks 8 and -1 under "<10" both match, so the
                    // student is marked 'Y' with total 8, because only positive marks are added.
                    if (drMarks.Length > 0)
                    {
                        showStatus = 'Y';
                        if (drMarks[0]["marks"] != DBNull.Value && Convert.ToDouble(drMarks[0]["marks"]) > 0)
                        total = total + Convert.ToDouble(drMarks[0]["Marks"]);

                    }
                }

                dr["ShowStatus"] = showStatus;
                dr["TotalMarks"] = total;
            }
            dtStudents.AcceptChanges();
            string classInfo = IsShowName ? "" : " style='display:none'" ;
           
            sb.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:800px'>");
            sb.Append("<table width='98%' cellspacing='0' cellpadding='2' class='reportTable'>");
            // When more than one exam is chosen, the raw pipe-joined ExamNames string is appended
            // to the title.
            string header = Course + ", " + Semester + " " + (Branch!="" ? ", "+ Branch : "") +  " INTERNAL MARKS " + (examsCount > 1 ? " - " + ExamNames : "");
            sb.Append("<tr><td>" + ReportHead(header.ToUpper()) + "</td></tr>");
            sb.Append("<tr><td valign='top'>");
            sb.Append("<table width='100%' cellpadding='2' cellspacing='0' border='0' id='tblDetails'>");
            
            sb.Append("<tr class='reportHeading2WithBackground' >");
            sb.Append("<td class='cellBorder' align='center'>Sl.No</td>");
            sb.Append("<td class='cellBorder' align='left'>Roll.No</td>");
            sb.Append("<td " + classInfo + " class='cellBorder' align='left'>Student Name</td>");

            // The subject header spans one column per exam id, while the next row writes one cell
            // per exam name, so both lists need the same count for the columns to line up.
            sb.Append("<td align='center' class='cellBorder' colspan='" + arrExams.Length + "'>" + SubjectName + "</td>");
            sb.Append("</tr>"); 
            
            sb.Append("<tr class='reportHeading2WithBackground' >");
            sb.Append("<td class='cellBorder' align='center'>&nbsp;</td>");
            sb.Append("<td class='cellBorder' align='left'>&nbsp;</td>");
            sb.Append("<td " + classInfo + " class='cellBorder' align='left'>&nbsp;</td>");
            for (int k = 0; k < arrExamNames.Length; k++)
            {
                sb.Append("<td align='center' class='cellBorder'>" + arrExamNames[k] + "</td>");
            }
            sb.Append("</tr>");


            DataRow[] columnRows = null;
            // Hostelers switches the filter to rows whose Roomno is not "-", in place of the
            // non-empty roll number filter.
            if (SortingOrder != "")
            {
                if (!Hostelers)
                {
                    columnRows = dtStudents.Select("RollNo<>''", "TotalMarks " + SortingOrder);
                }
                else
                {
                    columnRows = dtStudents.Select("Roomno<>'-'", "TotalMarks " + SortingOrder);
                }
            
            }
            else
            {
                if (!Hostelers)
                {
                    columnRows = dtStudents.Select("RollNo<>''");
                }
                else
                {
                    columnRows = dtStudents.Select("Roomno<>'-'");
                }
            }

            int i = 1;
            foreach (DataRow dr in columnRows)
            {
                // Students with no matching exam are skipped, and i counts only shown rows, so
                // serial numbers stay consecutive.
                if(dr["ShowStatus"].ToString()=="Y")
                {
                    rollnumber = dr["RollNo"].ToString();
                    sb.Append("<tr >");
                    sb.Append("<td align='center' class='cellBorder'>" + i + "</td>");
                    sb.Append("<td align='center' class='cellBorder'>" + rollnumber + "</td>");
                    sb.Append("<td " + classInfo + " class='cellBorder'>" + dr["StudentName"].ToString() + "</td>");

                    // The same Select as in the totals pass is repeated for each cell, so the
                    // cells follow the same comparison filter as ShowStatus.
                    for (int e = 0; e < examsCount; e++)
                    {
                        DataRow[] drMarks = null;
                        if (SearchMarks > 0)
                        {
                            drMarks = dtMarks.Select("RollNo='" + rollnumber + "' And ExamId=" + arrExams[e] + " And SubjectId=" + SubjectId + " And Marks" + CompareOperator + SearchMarks);
                        }
                        else
                        {
                             drMarks = dtMarks.Select("RollNo='" + rollnumber + "' And ExamId=" + arrExams[e] + " And SubjectId=" + SubjectId );
                        }
                        sb.Append("<td align='center' class='cellBorder'>");
                        if (drMarks.Length > 0)
                        {
                            // A negative non-null mark shows as a red "A"; a null mark prints as
                            // an empty string, and a missing row gives a blank cell.
                            if(drMarks[0]["marks"] != DBNull.Value && Convert.ToDouble(drMarks[0]["marks"])<0)
                            {
                                sb.Append("<span style='color:Red'>A</span>");
                            }
                            else
                            {
                                sb.Append(Convert.ToString(drMarks[0]["marks"]));
                            }
                          
                        }
                        else
                        {
                            sb.Append("&nbsp;");
                        }
                        sb.Append("</td>");
                    }
                    sb.Append("</tr>");

                    

                    i++;
                }
            }

            sb.Append("</table>");
            sb.Append("</td></tr>");
            sb.Append("</table>");
            sb.Append("</div></center><br/>");
            sb.Append(AppendUtilityButtons(true, ""));
        }
        else
        {
            sb.Append("<span class='style24'>No marks entered.</span>");
        }

        return sb.ToString();
       
    }

   
    /// <summary>
    /// Renders, for one roll number, a table per semester with subjects as rows and each held exam
    /// month/year as a column. It can optionally be topped with the student's details.
    /// </summary>
    public string ShowStudentSupplyDetails(string RollNo,bool IsShowStudentData)
    {
        StringBuilder sb = new StringBuilder();
        objDal = new NsCAPDAL.CAPAdminDAL();

        DataSet ds = objDal.GetStudentSupplyDetails(RollNo);


        // With a null DataSet or fewer than three tables, an empty string is returned.
        if (ds != null && ds.Tables.Count >= 3)
        {

            DataTable dtStudent = ds.Tables[0];
            DataTable dtExams = ds.Tables[1];
            DataTable dtCourses = ds.Tables[2];

           

            if (dtStudent.Rows.Count > 0)
            {
                if (dtExams.Rows.Count > 0)
                {
                    DataRow drStudent = dtStudent.Rows[0];
                    // A null examsystem counts as 'M'. Any other system shows "F" for every
                    // attempt instead of a mark.
                    char ExamSystem='M';
                    if (drStudent["examsystem"] != DBNull.Value) ExamSystem = Convert.ToChar(drStudent["examsystem"]);
                    if (IsShowStudentData)
                    {
                        sb.Append("<div id='tblReport' style='background-color:White'>");
                        sb.Append("<table width='95%' cellspacing='0' cellpadding='2'>");
                        sb.Append("<tr><td colspan='3'>" + ReportHead("STUDENT SUPPLEMENTARY DETAILS") + "</td></tr>");
                        sb.Append("<tr><td align='right' style='width:40%'>Roll.No</td><td style='width:1%'>:</td><td align='left'>" + RollNo + "</td></tr>");
                        sb.Append("<tr><td align='right'>Name</td><td>:</td><td align='left'>" + drStudent["StudentName"].ToString() + "</td></tr>");
                        sb.Append("<tr><td align='right'>Course</td><td>:</td><td align='left'>" + drStudent["Course"].ToString() + "</td></tr>");
                        // The Branch row is added only when Branch is non-empty.
                        if (drStudent["Branch"].ToString() != "")
                        {
                            sb.Append("<tr><td align='right'>Course</td><td>:</td><td align='left'>" + drStudent["Branch"].ToString() + "</td></tr>");
                        }
                        sb.Append("<tr><td align='right'>Semester</td><td>:</td><td align='left'>" + drStudent["Semester"].ToString() + "</td></tr>");
                    }
                    else
                    {
                        sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                    }

                    foreach (DataRow drSem in dtCourses.Rows)
                    {

                        // Semesters from table 2 with no exam rows are skipped entirely.
                        DataRow[] drExams = dtExams.Select("SemesterId=" + drSem["SemesterId"].ToString());

                        if (drExams.Length > 0)
                        {
                            // DefaultView is the table's own view, and dvSubs is the same object,
                            // so the RowFilter set here applies to both. ToTable(true, ...) then
                            // returns distinct month/year pairs and distinct subjects for this
                            // semester only.
                            DataView dvMonths=dtExams.DefaultView;
                            string[] months={"HeldMonth","HeldYear"};
                            dvMonths.RowFilter = "SemesterId=" + drSem["SemesterId"].ToString();
                            DataTable dtMonths = dvMonths.ToTable(true, months);

                            DataView dvSubs=dvMonths;
                            DataTable dtSubs = dvSubs.ToTable(true, "SubjectId", "ShortForm");


                            // There is one column per distinct held month/year, and the semester
                            // title spans them plus the Sl.No and Subject columns.
                            int Columns = dtMonths.Rows.Count;
                            sb.Append("<tr><td>");
                            sb.Append("<table width='100%' cellspacing='0' cellpadding='2'>");
                            sb.Append("<tr class='reportHeading2WithBackground'>");
                            sb.Append("<td align='left' colspan='" + Convert.ToString(Columns+2) + "'>" + drSem["SemesterName"].ToString() + "</td></tr>");

                            // These arrays record the header's column order, so each subject's
                            // cells are looked up in the same order.
                            int[] months_ = new int[Columns];
                            int[] years = new int[Columns];
                            int index = 0;

                            sb.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder' style='width:5%'>Sl.No</td><td style='width:15%' class='cellBorder' align='left'>Subject</td>");
                            foreach (DataRow drMonth in dtMonths.Rows)
                            {
                                // The month is left-padded to two digits, so month 3 shows as
                                // "03".
                                sb.Append("<td align='center' class='cellBorder'>" + drMonth["HeldMonth"].ToString().PadLeft(2, '0') + "/" + drMonth["HeldYear"].ToString() + "</td>");
                                months_[index] = Convert.ToInt16(drMonth["HeldMonth"]);
                                years[index] = Convert.ToInt16(drMonth["HeldYear"]);
                                index++;
                            }
                            sb.Append("</tr>");

                            int i = 1;

                            foreach (DataRow dr in dtSubs.Rows)
                            {
                                sb.Append("<tr>");
                                sb.Append("<td class='cellBorder'>" + i + "</td>");
                                sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortForm"].ToString()) + "</td>");
                                index = 0;
                                for (; index < Columns; index++)
                                {
                                    // This lookup runs on dtExams itself rather than the filtered
                                    // view and takes only the first matching row for that subject
                                    // and month/year.
                                    DataRow[] drMarks = dtExams.Select("SubjectId=" + dr["SubjectId"].ToString() + " And HeldMonth=" + months_[index] + " And HeldYear=" + years[index]);
                                    // Every cell starts with a non-breaking space, so cells with
                                    // no attempt still render with height.
                                    sb.Append("<td class='cellBorder'>&nbsp;");
                                    if (drMarks.Length > 0)
                                    {
                                        if (ExamSystem == 'M')
                                        {
                                            // A MarksObtained of -2 shows as "NA", -1 as "A", and
                                            // any other value as stored.
                                            string marks = drMarks[0]["MarksObtained"].ToString();
                                            if (marks != "-2")
                                            {
                                                if (marks == "-1")
                                                {
                                                    sb.Append("A");
                                                }
                                                else
                                                {
                                                    sb.Append(marks);
                                                }
                                            }
                                            else
                                            {
                                                sb.Append("NA");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("F");
                                        }
                                    }
                                    sb.Append("</td>");
                                }
                                sb.Append("</tr>");
                                i++;
                            }
                              
                            sb.Append("</table>");
                            sb.Append("</td></tr>");
                        }
                    }
                    sb.Append("</table>");
                    if (IsShowStudentData) { sb.Append("</div>"); }

                }
                else
                {
                    // A known student with no exam rows gets "No data found !", while an unknown
                    // roll number gets the invalid-rollnumber message below.
                    sb.Append("<span class='style24'>No data found !</span>");
                }
            }
            else
            {
                sb.Append("<span class='style24'>Invalid rollnumber !</span>");
            }
        }

        return sb.ToString();
    }
}
