/*
 * Builds an HTML report of one student's past academic record from the multi-table dataset
 * returned by ShowStudentPastPerformance, and returns it as a string. Table 0 supplies the student
 * header, and table 1 lists the semesters that drive both the external-marks loop and the
 * attendance loop. When marks are requested, tables 2 to 4 are used to build one marks or grades
 * grid per semester and a closing average or CGPA line. When attendance is requested, table 5
 * holds internal exam marks and each table from index 6 onward holds one semester's attendance.
 * Running totals and the flag that decides which buttons follow the report are shared across these
 * sections.
 */
using System;

public partial class General
{
   
    /// <summary>
    /// Returns an empty string when the dataset is null or has fewer than two tables. ExamSystem is
    /// always assigned from the data layer before anything is rendered, so callers get it even
    /// then. The three Show flags and IsShowStudentData switch whole sections on or off
    /// independently.
    /// </summary>
    public string StudentPastPerformance(string RollNo, bool IsShowStudentData, bool IsShowUtilityButtons, bool ShowAttendance, bool ShowMarks, out char ExamSystem)
    {
        // Every section appends into this one builder in page order, so rearranging the blocks
        // below rearranges the rendered report.
        System.Text.StringBuilder tmpStr=new System.Text.StringBuilder();
        NsCAPDAL.CAPAdminDAL objAdmin=new NsCAPDAL.CAPAdminDAL();
        string StudName="";
        string Course="";
        string Branch="";
        string Sem="";
        int CourseId=0;
        // Starts at 'M' but is overwritten by the out argument of the next call. 'M' selects the
        // marks/average summary at the end, and 'G' enables grade handling and the CGPA summary.
        char tExamSystem='M';
        // Gives both the dataset and the exam system. Later code reads ds.Tables[0] through [5] by
        // position and from [6] upward for attendance, so the data layer's table order is part of
        // this method's contract.
        System.Data.DataSet ds=objAdmin.ShowStudentPastPerformance(RollNo, out tExamSystem);
        ExamSystem=tExamSystem;
        // Only the first two tables are checked here, yet tables 2 to 4 are read when ShowMarks is
        // set and table 5 is always read. The dataset is therefore expected to carry at least six
        // tables whenever it carries two.
        if (ds!=null&&ds.Tables.Count>=2)
        {
            System.Data.DataTable studTable=ds.Tables[0];
            System.Data.DataTable semTable=ds.Tables[1];
            // Assumes the student table has at least one row. Rows[0] would throw on an empty
            // table.
            System.Data.DataRow row=studTable.Rows[0];
            StudName=row["StudentName"].ToString();
            Course=row["Course"].ToString();
            Branch=row["Branch"].ToString();
            Sem=row["Semester"].ToString();
            // CourseId is later passed to GetExternalGrades together with the regulation to fetch
            // the percentage-to-grade-point bands.
            CourseId=Convert.ToInt16(row["CourseId"]);
            Convert.ToInt16(row["BranchId"]);
            Convert.ToInt16(row["SemesterId"]);
            Convert.ToInt16(row["Batch"]);
            // Becomes true once any semester marks grid or attendance grid is rendered. At the end
            // it chooses between AppendUtilityButtons and a lone Cancel button.
            bool flag=false;
            
            if (IsShowUtilityButtons)
            {
                // Opens a wrapper div that is closed only in the IsShowUtilityButtons block at the
                // end. Both steps test the same flag, so the tags stay balanced.
                tmpStr.Append("<div id='tblReport' style='background-color:White'>");
            }
           
            if (IsShowStudentData)
            {
                tmpStr.Append("<table width='100%' cellspacing='0' >");
                tmpStr.Append("<tr><td colspan='6' align='center'>"+ReportHead("STUDENT PERFORMANCE (Previuos Years)")+"</td></tr>");
                tmpStr.Append("<tr><td colspan='6'><hr/></td></tr>");
                // Every database-sourced or caller-supplied value placed into the markup is
                // HTML-encoded, and the same rule is kept throughout the report.
                tmpStr.Append("<tr><td style='width:10%' align='right' class='reportHeading2'>Roll No</td><td style='width:1%'>:</td><td style='width:39%' align='left' class='reportData2'>"+System.Web.HttpUtility.HtmlEncode(RollNo)+"</td>");
                tmpStr.Append("<td style='width:10%' align='right' class='reportHeading2'>Name</td><td style='width:1%'>:</td><td align='left' class='reportData2'>"+System.Web.HttpUtility.HtmlEncode(StudName)+"</td></tr>");
                tmpStr.Append("<tr><td align='right' class='reportHeading2'>Course</td><td>:</td><td align='left' class='reportData2'>"+System.Web.HttpUtility.HtmlEncode(Course)+"</td>");
                // The header uses a six-cell row layout. With a branch, the branch completes the
                // Course row and the semester gets its own row. Without a branch, the semester
                // takes the branch's place beside the course. If both are empty, the Course row's
                // tr is left unclosed here.
                if (Branch!="")
                {
                    tmpStr.Append("<td align='right' class='reportHeading2'>Branch</td><td>:</td><td align='left' class='reportData2'>"+System.Web.HttpUtility.HtmlEncode(Branch)+"</td></tr>");
                    if (Sem!="")
                    {
                        tmpStr.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left' class='reportData2'>"+System.Web.HttpUtility.HtmlEncode(Sem)+"</td></tr>");
                    }
                }
                else if (Sem!="")
                {
                    tmpStr.Append("<td align='right' class='reportHeading2'>Semester</td><td>:</td><td align='left' class='reportData2'>"+System.Web.HttpUtility.HtmlEncode(Sem)+"</td></tr>");
                }
                tmpStr.Append("<tr>");
                tmpStr.Append("<td align='right' class='reportHeading2'>Tenth</td><td>:</td>");
                // Tenth and Inter details are shown as "marks, percent", each taken as text
                // straight from the student row.
                tmpStr.Append("<td align='left' class='reportData2' colspan='4'>" + System.Web.HttpUtility.HtmlEncode(row["TMarks"].ToString()) + ", " + System.Web.HttpUtility.HtmlEncode(row["TPercent"].ToString()) + "</td>");
                tmpStr.Append("</tr>");
                tmpStr.Append("<tr>");
                tmpStr.Append("<td align='right' class='reportHeading2'>Inter</td><td>:</td>");
                tmpStr.Append("<td align='left' class='reportData2' colspan='4'>" + System.Web.HttpUtility.HtmlEncode(row["IMarks"].ToString()) + ", " + System.Web.HttpUtility.HtmlEncode(row["IPercent"].ToString()) + "</td>");
                tmpStr.Append("</tr>");
                tmpStr.Append("<tr><td colspan='6'><hr/></td></tr>");
                tmpStr.Append("</table>");
            }
            
            if (ShowMarks)
            {
                // Tables 2, 3 and 4 hold subject details (type, credits, short form, regulation),
                // student semester data, and per-subject student marks. Only the first and third
                // are used below.
                System.Data.DataTable subDetailsTable=ds.Tables[2];
                System.Data.DataTable studSemesterTable=ds.Tables[3];
                System.Data.DataTable studMarksTable=ds.Tables[4];
                string regulation=string.Empty;
                if (subDetailsTable.Rows.Count>0)
                {
                    // The regulation comes from the first subject row only and is trimmed before
                    // the grade lookup. With no subject rows it stays empty.
                    regulation=subDetailsTable.Rows[0]["regulation"].ToString().Trim();
                }
                System.Data.DataView dataV=studMarksTable.DefaultView;
                // Distinct (SemesterId, SubjectId) pairs from the marks, used to list each
                // semester's subjects exactly once even if the marks table repeats them.
                System.Data.DataTable examSemSubjectTable=dataV.ToTable(true,"SemesterId", "SubjectId");
                // A band table with frompercent, topercent and gradepoints columns. It is used
                // only when a semester shows marks under the grade exam system, to turn a
                // percentage into grade points.
                System.Data.DataTable grades=objAdmin.GetExternalGrades(CourseId, regulation);
                // Grand totals across all semesters. Max and total marks feed the final average.
                // Possible and passed credits plus total points feed the CGPA line.
                // grandCumulativePoints is a per-semester accumulator that is reset after each
                // marks-type semester.
                double grandMaxMarks=0;
                double grandTotalMarks=0;
                double grandMaxCredits=0;
                double grandTotalCredits=0;
                double grandTotalPoints=0;
                double grandPossibleCredits=0;
                double grandPassedCredits=0;
                double grandCumulativePoints=0;
                tmpStr.Append("<center><span class='reportHeading2'>EXTERNAL MARKS</span></center><br/>");
                // Semesters are processed in the order of table 1, and a semester without any rows
                // in the marks table is skipped entirely, leaving no heading or grid.
                foreach (System.Data.DataRow row2 in semTable.Rows)
                {
                    int semId=Convert.ToInt16(row2["SemesterId"]);
                    System.Data.DataRow[] semFilter=studMarksTable.Select("SemesterId="+semId);
                    if (semFilter.Length>0)
                    {
                        // Three scratch tables split the semester's subjects by SubjectType.
                        // Theory ('T') comes first, then lab ('L'), then every other type as
                        // practicals. The header and all data rows walk these three tables in the
                        // same order so columns line up.
                        System.Data.DataTable theoryTable=new System.Data.DataTable();
                        System.Data.DataTable labTable=new System.Data.DataTable();
                        System.Data.DataTable practicalsTable=new System.Data.DataTable();
                        theoryTable.Columns.Add("SubjectId", typeof(System.Int16));
                        theoryTable.Columns.Add("credits", typeof(double));
                        labTable.Columns.Add("SubjectId", typeof(System.Int16));
                        labTable.Columns.Add("credits", typeof(double));
                        practicalsTable.Columns.Add("SubjectId", typeof(System.Int16));
                        practicalsTable.Columns.Add("credits", typeof(double));
                        System.Data.DataRow[] examSubjFilter=examSemSubjectTable.Select("SemesterId="+semId);
                        // Index 0 holds the semester's summed maximum marks and index 1 its summed
                        // subject credits. Both stay 0 when Compute returns DBNull because no row
                        // matched.
                        double[] creditsAndMarks=new double[2];
                        object obj=studMarksTable.Compute("sum(totalmaxmarks)","semesterid="+row2["semesterid"].ToString());
                        if (obj!=null&&obj!=DBNull.Value)
                        {
                            creditsAndMarks[0]=Convert.ToDouble(obj);
                        }
                       
                        grandMaxMarks+=creditsAndMarks[0];
                        obj=studMarksTable.Compute("sum(subjectcredits)","semesterid="+row2["semesterid"].ToString());
                        if (obj!=null&&obj!=DBNull.Value)
                        {
                            creditsAndMarks[1]+=Convert.ToDouble(obj);
                        }
                        grandMaxCredits+=creditsAndMarks[1];
                        System.Data.DataRow[] filterRows=null;
                        // Subjects with no entry in the subject-details table are dropped here, so
                        // they get no column in the grid.
                        foreach (System.Data.DataRow subRow in examSubjFilter)
                        {
                            filterRows=subDetailsTable.Select("SubjectId="+subRow["SubjectId"].ToString());
                            if (filterRows.Length>0)
                            {
                                char subjTYpe=Convert.ToChar(filterRows[0]["SubjectType"]);
                                System.Data.DataRow dRow=null;
                                // Theory is matched by a char comparison while lab is matched on
                                // the string form. Both read the same SubjectType column, and any
                                // value other than T or L falls through to practicals.
                                if (subjTYpe=='T')
                                {
                                    dRow=theoryTable.NewRow();
                                    dRow["SubjectId"]=subRow["SubjectId"].ToString();
                                    dRow["credits"]=filterRows[0]["credits"];
                                    theoryTable.Rows.Add(dRow);
                                }
                                else if (filterRows[0]["SubjectType"].ToString()=="L")
                                {
                                    dRow=labTable.NewRow();
                                    dRow["SubjectId"]=subRow["SubjectId"].ToString();
                                    dRow["credits"]=filterRows[0]["credits"];
                                    labTable.Rows.Add(dRow);
                                }
                                else
                                {
                                    dRow=practicalsTable.NewRow();
                                    dRow["SubjectId"]=subRow["SubjectId"].ToString();
                                    dRow["credits"]=filterRows[0]["credits"];
                                    practicalsTable.Rows.Add(dRow);
                                }
                            }
                        }
                        // Decides how this semester is displayed. '-' is the default. 'M' applies
                        // if any subject has an external mark that is neither null nor -2. Under
                        // the grade system, 'G' overrides 'M' if any grade is present. Any value
                        // other than 'M' renders the grade layout.
                        char semmarkstype='-';
                        filterRows=studMarksTable.Select("semesterid="+semId+" and (emarks is not null and emarks<>-2)");
                        if (filterRows.Length>0)
                        {
                            semmarkstype='M';
                        }
                        if (ExamSystem=='G')
                        {
                            filterRows=studMarksTable.Select("semesterid="+semId+" and grade is not null");
                            if (filterRows.Length>0)
                            {
                                semmarkstype='G';
                            }
                        }
                        // Semester heading followed by the grid. The first header cell is blank so
                        // it sits above the row labels (Internal, External, Credits, Grade).
                        tmpStr.Append("<span class='reportHeading2' align='left'>"+System.Web.HttpUtility.HtmlEncode(row2["SemesterName"].ToString())+"</span>");
                        tmpStr.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
                        tmpStr.Append("<tr class='reportHeading2WithBackground'><td>&nbsp;</td>");
                        foreach (System.Data.DataRow tempRow in theoryTable.Rows)
                        {
                            filterRows=subDetailsTable.Select("SubjectId="+tempRow["SubjectId"].ToString());
                            if (filterRows.Length>0)
                            {
                                tmpStr.Append("<td align='center'>"+System.Web.HttpUtility.HtmlEncode(filterRows[0]["ShortForm"].ToString())+"</td>");
                            }
                            else
                            {
                                tmpStr.Append("<td>&nbsp;</td>");
                            }
                        }
                        foreach (System.Data.DataRow tempRow2 in labTable.Rows)
                        {
                            filterRows=subDetailsTable.Select("SubjectId="+tempRow2["SubjectId"].ToString());
                            if (filterRows.Length>0)
                            {
                                tmpStr.Append("<td align='center'>"+System.Web.HttpUtility.HtmlEncode(filterRows[0]["ShortForm"].ToString())+"</td>");
                            }
                            else
                            {
                                tmpStr.Append("<td>&nbsp;</td>");
                            }
                        }
                        foreach (System.Data.DataRow tempRow3 in practicalsTable.Rows)
                        {
                            filterRows=subDetailsTable.Select("SubjectId="+tempRow3["SubjectId"].ToString());
                            if (filterRows.Length>0)
                            {
                                tmpStr.Append("<td align='center'>"+System.Web.HttpUtility.HtmlEncode(filterRows[0]["ShortForm"].ToString())+"</td>");
                            }
                            else
                            {
                                tmpStr.Append("<td>&nbsp;</td>");
                            }
                        }
                        // The last column is a marks total for marks-type semesters, with the
                        // maximum credits from creditsAndMarks[1] in its caption, or SGPA
                        // otherwise.
                        if (semmarkstype=='M')
                        {
                            tmpStr.Append("<td align='center'>Total<br/>(Max.Cr:&nbsp;"+creditsAndMarks[1]+")</td>");
                        }
                        else
                        {
                            tmpStr.Append("<td align='center'>SGPA</td>");
                        }
                        tmpStr.Append("</tr>");
                        // Per-semester accumulators. semTotalTHMarks sums internal plus external
                        // marks. semPoints sums gradepoints times subjectcredits for grade
                        // layouts. semTotalForPass counts credits of passed subjects and
                        // semTotalPossibleCredits counts credits of every subject that has a marks
                        // row.
                        double semTotalTHMarks=0;
                        double semPoints=0;
                        // Each builder collects one table row across all subject columns. They are
                        // appended to the report only after all three subject groups are
                        // processed, and which of them are appended depends on semmarkstype.
                        System.Text.StringBuilder totalMarksStr=new System.Text.StringBuilder();
                        System.Text.StringBuilder examMarksStr=new System.Text.StringBuilder();
                        System.Text.StringBuilder semTotalCreditsStr=new System.Text.StringBuilder();
                        System.Text.StringBuilder gradeStr=new System.Text.StringBuilder();
                        totalMarksStr.Append("<tr><td class='cellBorder' align='center'><b>Internal</b></td>");
                        examMarksStr.Append("<tr><td class='cellBorder' align='center'><b>External</b></td>");
                        semTotalCreditsStr.Append("<tr><td class='cellBorder' align='center'><b>Credits</b></td>");
                        gradeStr.Append("<tr><td class='cellBorder' align='center'><b>Grade</b></td>");
                        double semInterTotalSubMArks=0;
                        double semExamTotalSubmarks=0;
                        double semTotalForPass=0;
                        double semTotalPossibleCredits=0;
                        char semTotalResult='-';
                        char tempResult='-';
                        double interMarks=0;
                        double subjectMaxMarks=0;
                        double semMaxMarks=0;
                        double percent=0;
                        // Theory subjects. The lab and practicals loops below repeat this logic
                        // cell for cell, so a change to one must be mirrored in the other two to
                        // keep columns aligned.
                        foreach (System.Data.DataRow tempRow4 in theoryTable.Rows)
                        {
                            tempResult='-';
                            // The marks row is looked up by SubjectId alone, and the first
                            // matching row is used.
                            filterRows=studMarksTable.Select("SubjectId="+tempRow4["SubjectId"].ToString());
                            if (filterRows.Length>0)
                            {
                                // result is read as a single character. 'F' turns the subject's
                                // cells red and forces the semester result to F, while 'P' earns
                                // the subject's credits.
                                tempResult=Convert.ToChar(filterRows[0]["result"]);
                                // Possible credits come from the subject-details credits copied
                                // into theoryTable. Passed credits, further down, come from
                                // subjectcredits on the marks row.
                                semTotalPossibleCredits+=Convert.ToDouble(tempRow4["credits"]);
                                if (filterRows[0]["Credits"]!=DBNull.Value)
                                {
                                    Convert.ToDouble(filterRows[0]["Credits"]);
                                }
                                // In the marks layout, the internal mark is written as stored,
                                // including negative values. Only positive marks are added to the
                                // sums, so a stored -1 or -2 contributes nothing.
                                if (semmarkstype=='M')
                                {
                                    interMarks=0;
                                    semMaxMarks=0;
                                    
                                    if (filterRows[0]["IMarks"]!=DBNull.Value)
                                    {
                                        interMarks=Convert.ToDouble(filterRows[0]["IMarks"]);
                                    }
                                    totalMarksStr.Append("<td class='cellBorder' align='center'>"+interMarks+"</td>");
                                    
                                    semInterTotalSubMArks+=(interMarks>0?interMarks:0);
                                    semTotalTHMarks+=(interMarks>0?interMarks:0);
                                    // semMaxMarks is reset per subject and holds this subject's
                                    // internal plus external marks. Despite its name, it is the
                                    // numerator of the subject percentage used for the grade
                                    // lookup.
                                    semMaxMarks+=(interMarks>0?interMarks:0);
                                    interMarks=0;
                                    if (filterRows[0]["EMarks"]!=DBNull.Value)
                                    {
                                        interMarks=Convert.ToDouble(filterRows[0]["EMarks"]);
                                    }
                                    
                                    semTotalTHMarks+=(interMarks>0?interMarks:0);
                                    semExamTotalSubmarks+=(interMarks>0?interMarks:0);
                                    semMaxMarks+=(interMarks>0?interMarks:0);
                                    
                                    examMarksStr.Append("<td class='cellBorder' "+((tempResult=='F')?"style='color:Red'":"")+" align='center'>");
                                    // External mark codes: -2 leaves the cell empty and -1 prints
                                    // "A". Any other value is printed as a number.
                                    if (interMarks!=-2)
                                    {
                                        examMarksStr.Append(((interMarks==-1)?"A":interMarks.ToString()));
                                    }

                                    examMarksStr.Append("</td>");
                                    // Under the grade system, a marks-type semester still earns
                                    // grade points. The subject's percentage is matched against
                                    // the grade bands. For example, internal 25 plus external 50
                                    // over totalmaxmarks 100 gives 75. The band with frompercent
                                    // <= 75 <= topercent might give gradepoints 8, and with
                                    // subjectcredits 3 that adds 24 to grandCumulativePoints.
                                    if (ExamSystem=='G')
                                    {
                                        subjectMaxMarks=(filterRows[0]["totalmaxmarks"]!=DBNull.Value)?Convert.ToDouble(filterRows[0]["totalmaxmarks"]):0;
                                        if (subjectMaxMarks>0)
                                        {
                                            percent=(semMaxMarks/subjectMaxMarks)*100;
                                            // The percentage is placed into the filter expression
                                            // as text, and only the first matching band is used.
                                            // If no band matches, the subject adds no points.
                                            System.Data.DataRow[] tempRow5=grades.Select(percent+">=frompercent and "+percent+"<=topercent");
                                            if (tempRow5.Length>0)
                                            {
                                                if (tempRow5[0]["gradepoints"]!=DBNull.Value&&filterRows[0]["subjectcredits"]!=DBNull.Value)
                                                {
                                                    grandCumulativePoints+=Convert.ToDouble(tempRow5[0]["gradepoints"])*Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // In the grade layout, the grade text is shown in red for a
                                    // failed subject and in blue otherwise.
                                    gradeStr.Append("<td class='cellBorder' align='center' style='color:"+((tempResult=='F')?"Red":"Blue")+" '>"+System.Web.HttpUtility.HtmlEncode(filterRows[0]["grade"].ToString())+"</td>");
                                    // The semester result is sticky: once any subject fails it
                                    // stays 'F'. Otherwise any subject that did not fail sets it
                                    // to 'P'.
                                    if (tempResult=='F')
                                    {
                                        semTotalResult='F';
                                    }
                                    else if (semTotalResult!='F')
                                    {
                                        semTotalResult='P';
                                    }
                                    // Grade points are weighted by credits and skipped when either
                                    // value is null. For example, gradepoints 7 times
                                    // subjectcredits 4 adds 28 to semPoints.
                                    if (filterRows[0]["gradepoints"]!=DBNull.Value&&filterRows[0]["subjectcredits"]!=DBNull.Value)
                                    {
                                        semPoints+=Convert.ToDouble(filterRows[0]["gradepoints"])*Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                    }
                                }
                                semTotalCreditsStr.Append("<td class='cellBorder' "+((tempResult=='F')?"style='color:Red'":"")+" align='center' >");
                                // Only a passed subject shows its credits and adds them to
                                // semTotalForPass. Failed or other results get an empty, possibly
                                // red, cell.
                                if (tempResult=='P')
                                {
                                    semTotalCreditsStr.Append(filterRows[0]["subjectcredits"].ToString());
                                    semTotalForPass+=Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                }
                                semTotalCreditsStr.Append("</td>");
                            }
                            else
                            {
                                // A subject with no marks row still gets empty cells in every row
                                // that will be emitted for this layout, so its column stays
                                // aligned with the header.
                                if (semmarkstype=='M')
                                {
                                    totalMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    examMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    semTotalCreditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                                else
                                {
                                    gradeStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    semTotalCreditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                            }
                        }
                        // Lab subjects, handled the same way as theory. The only differences are
                        // the order of the internal-marks append and the attribute order of the
                        // grade cell.
                        foreach (System.Data.DataRow tempRow6 in labTable.Rows)
                        {
                            tempResult='-';
                            filterRows=studMarksTable.Select("SubjectId="+tempRow6["SubjectId"].ToString());
                            if (filterRows.Length>0)
                            {
                                tempResult=Convert.ToChar(filterRows[0]["result"]);
                                semTotalPossibleCredits+=Convert.ToDouble(tempRow6["credits"]);
                                if (filterRows[0]["Credits"]!=DBNull.Value)
                                {
                                    // The converted value is discarded, so the marks row's Credits
                                    // column only has to be convertible to a number when it is not
                                    // null.
                                    Convert.ToDouble(filterRows[0]["Credits"]);
                                }
                                if (semmarkstype=='M')
                                {
                                    interMarks=0;
                                    semMaxMarks=0;
                                    
                                    if (filterRows[0]["IMarks"]!=DBNull.Value)
                                    {
                                        interMarks=Convert.ToDouble(filterRows[0]["IMarks"]);
                                    }
                                    semInterTotalSubMArks+=(interMarks>0?interMarks:0);
                                    semTotalTHMarks+=(interMarks>0?interMarks:0);
                                    semMaxMarks+=(interMarks>0?interMarks:0);
                                    totalMarksStr.Append("<td class='cellBorder' align='center'>"+interMarks+"</td>");
                                    interMarks=0;
                                    if (filterRows[0]["EMarks"]!=DBNull.Value)
                                    {
                                        interMarks=Convert.ToDouble(filterRows[0]["EMarks"]);
                                    }
                                    semTotalTHMarks+=(interMarks>0?interMarks:0);
                                    semExamTotalSubmarks+=(interMarks>0?interMarks:0);
                                    semMaxMarks+=(interMarks>0?interMarks:0);
                                    examMarksStr.Append("<td class='cellBorder' "+((tempResult=='F')?"style='color:Red'":"")+" align='center'>");
                                    if (interMarks!=-2)
                                    {
                                        examMarksStr.Append(((interMarks==-1)?"A":interMarks.ToString()));
                                    }

                                    examMarksStr.Append("</td>");
                                    if (ExamSystem=='G')
                                    {
                                        subjectMaxMarks=(filterRows[0]["totalmaxmarks"]!=DBNull.Value)?Convert.ToDouble(filterRows[0]["totalmaxmarks"]):0;
                                        if (subjectMaxMarks>0)
                                        {
                                            percent=(semMaxMarks/subjectMaxMarks)*100;
                                            // Grade bands are looked up from the same percentage
                                            // as for theory subjects, and the first matching band
                                            // is used.
                                            System.Data.DataRow[] tempRw7=grades.Select(percent+">=frompercent and "+percent+"<=topercent");
                                            if (tempRw7.Length>0)
                                            {
                                                if (tempRw7[0]["gradepoints"]!=DBNull.Value&&filterRows[0]["subjectcredits"]!=DBNull.Value)
                                                {

                                                    grandCumulativePoints+=Convert.ToDouble(tempRw7[0]["gradepoints"])*Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    gradeStr.Append("<td class='cellBorder' style='color:"+((tempResult=='F')?"Red":"Blue")+"' align='center'>"+System.Web.HttpUtility.HtmlEncode(filterRows[0]["grade"].ToString())+"</td>");
                                    if (tempResult=='F')
                                    {
                                        semTotalResult='F';
                                    }
                                    else if (semTotalResult!='F')
                                    {
                                        semTotalResult='P';
                                    }
                                    if (filterRows[0]["gradepoints"]!=DBNull.Value&&filterRows[0]["subjectcredits"]!=DBNull.Value)
                                    {
                                        semPoints+=Convert.ToDouble(filterRows[0]["gradepoints"])*Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                    }
                                }
                                semTotalCreditsStr.Append("<td class='cellBorder' "+((tempResult=='F')?"style='color:Red'":"")+" align='center'>");
                                if (tempResult=='P')
                                {
                                    semTotalCreditsStr.Append(filterRows[0]["subjectcredits"].ToString());
                                    semTotalForPass+=Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                }
                                semTotalCreditsStr.Append("</td>");
                            }
                            else
                            {
                                if (semmarkstype=='M')
                                {
                                    totalMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    examMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    semTotalCreditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                                else
                                {
                                    gradeStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    semTotalCreditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                            }
                        }
                        // Practicals and any subject type other than T or L, handled the same way
                        // as theory. Here the internal-marks cell has no centring.
                        foreach (System.Data.DataRow tempRow8 in practicalsTable.Rows)
                        {
                            tempResult='-';
                            filterRows=studMarksTable.Select("SubjectId="+tempRow8["SubjectId"].ToString());
                            if (filterRows.Length>0)
                            {
                                tempResult=Convert.ToChar(filterRows[0]["result"]);
                                semTotalPossibleCredits+=Convert.ToDouble(tempRow8["credits"]);
                                if (filterRows[0]["Credits"]!=DBNull.Value)
                                {
                                    Convert.ToDouble(filterRows[0]["Credits"]);
                                }
                                if (semmarkstype=='M')
                                {
                                    interMarks=0;
                                    semMaxMarks=0;
                                    
                                    if (filterRows[0]["IMarks"]!=DBNull.Value)
                                    {
                                        interMarks=Convert.ToDouble(filterRows[0]["IMarks"]);
                                    }
                                    semInterTotalSubMArks+=(interMarks>0?interMarks:0);
                                    semTotalTHMarks+=(interMarks>0?interMarks:0);
                                    semMaxMarks+=(interMarks>0?interMarks:0);
                                    // The internal mark is written as stored, so a negative code
                                    // shows as a number in this row.
                                    totalMarksStr.Append("<td class='cellBorder'>"+interMarks+"</td>");
                                    interMarks=0;
                                    if (filterRows[0]["EMarks"]!=DBNull.Value)
                                    {
                                        interMarks=Convert.ToDouble(filterRows[0]["EMarks"]);
                                    }
                                    semTotalTHMarks+=(interMarks>0?interMarks:0);
                                    semExamTotalSubmarks+=(interMarks>0?interMarks:0);
                                    semMaxMarks+=(interMarks>0?interMarks:0);
                                    examMarksStr.Append("<td class='cellBorder' "+((tempResult=='F')?"style='color:Red'":"")+" align='center'>");
                                    if (interMarks!=-2)
                                    {
                                        examMarksStr.Append(((interMarks==-1)?"A":interMarks.ToString()));
                                    }

                                    examMarksStr.Append("</td>");
                                    if (ExamSystem=='G')
                                    {
                                        subjectMaxMarks=(filterRows[0]["totalmaxmarks"]!=DBNull.Value)?Convert.ToDouble(filterRows[0]["totalmaxmarks"]):0;
                                        if (subjectMaxMarks>0)
                                        {
                                            percent=(semMaxMarks/subjectMaxMarks)*100;
                                            System.Data.DataRow[] tempRow9=grades.Select(percent+">=frompercent and "+percent+"<=topercent");
                                            if (tempRow9.Length>0)
                                            {
                                                if (tempRow9[0]["gradepoints"]!=DBNull.Value&&filterRows[0]["subjectcredits"]!=DBNull.Value)
                                                {

                                                    grandCumulativePoints+=Convert.ToDouble(tempRow9[0]["gradepoints"])*Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    gradeStr.Append("<td class='cellBorder' style='color:"+((tempResult=='F')?"Red":"Blue")+"' align='center'>"+System.Web.HttpUtility.HtmlEncode(filterRows[0]["grade"].ToString())+"</td>");
                                    if (tempResult=='F')
                                    {
                                        semTotalResult='F';
                                    }
                                    else if (semTotalResult!='F')
                                    {
                                        semTotalResult='P';
                                    }
                                    if (filterRows[0]["gradepoints"]!=DBNull.Value&&filterRows[0]["subjectcredits"]!=DBNull.Value)
                                    {
                                        semPoints+=Convert.ToDouble(filterRows[0]["gradepoints"])*Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                    }
                                }
                                semTotalCreditsStr.Append("<td class='cellBorder' "+((tempResult=='F')?"style='color:Red'":"")+" align='center'>");
                                if (tempResult=='P')
                                {
                                    semTotalCreditsStr.Append(filterRows[0]["subjectcredits"].ToString());
                                    semTotalForPass+=Convert.ToDouble(filterRows[0]["subjectcredits"]);
                                }
                                semTotalCreditsStr.Append("</td>");
                            }
                            else
                            {
                                if (semmarkstype=='M')
                                {
                                    totalMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    examMarksStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    semTotalCreditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                                else
                                {
                                    gradeStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                    semTotalCreditsStr.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                            }
                        }
                        // Marks layout: each row gets its total cell and is closed, then the
                        // Internal, External and Credits rows are appended in that order. The
                        // Grade row is not used in this layout.
                        if (semmarkstype=='M')
                        {
                            totalMarksStr.Append("<td class='cellBorder' align='center'>"+semInterTotalSubMArks+"</td></tr>");
                            examMarksStr.Append("<td class='cellBorder' align='center'>"+semExamTotalSubmarks+"</td></tr>");
                            semTotalCreditsStr.Append("<td class='cellBorder' align='center'>"+semTotalForPass+"</td></tr>");
                            tmpStr.Append(totalMarksStr.ToString());
                            tmpStr.Append(examMarksStr.ToString());
                            tmpStr.Append(semTotalCreditsStr.ToString());
                            grandTotalMarks+=semTotalTHMarks;
                            grandTotalCredits+=semTotalForPass;
                            double semPercent=0;
                            // The semester percentage is total earned marks over the summed
                            // totalmaxmarks. For example, 450 over 600 prints 75.00. With a zero
                            // maximum it stays 0.
                            if (creditsAndMarks[0]>0)
                            {
                                semPercent=(semTotalTHMarks/creditsAndMarks[0])*100;
                            }
                            // The summary row spans the subject count plus 3 columns, and its td
                            // is left open for the percentage appended next.
                            tmpStr.Append("<tr class='reportHeading2WithBackground'><td colspan='"+(examSubjFilter.Length+3)+"'>"+System.Web.HttpUtility.HtmlEncode(row2["SemesterName"].ToString())+"&nbsp;:&nbsp;[ "+semTotalTHMarks+" / "+creditsAndMarks[0]+" ] &nbsp;");
                            tmpStr.Append(semPercent.ToString("#.00")+"&nbsp;%</td>");
                            // Grade points gathered from band lookups in this semester are carried
                            // into the grand total and the per-semester accumulator is cleared.
                            // For grade layouts, semPoints is added instead.
                            grandTotalPoints+=grandCumulativePoints;
                            grandCumulativePoints=0;
                        }
                        else
                        {
                            // Grade layout: the Grade row is emitted, its last cell is SGPA =
                            // semPoints / semTotalPossibleCredits, then the Credits row ends with
                            // passed/possible credits. For example, 120 points over 20 credits
                            // shows 6.00.
                            tmpStr.Append(gradeStr.ToString());
                            tmpStr.Append("<td class='cellBorder' align='center' >"+(semPoints/semTotalPossibleCredits).ToString("#.00")+"</td>");
                            grandTotalPoints+=semPoints;
                            semTotalCreditsStr.Append("<td class='cellBorder' align='center'>"+semTotalForPass+"/"+semTotalPossibleCredits+"</td></tr>");
                            tmpStr.Append(semTotalCreditsStr.ToString()); 
                        }
                        // Closes the marks summary row or the grade row for this semester before
                        // the grid table ends.
                        tmpStr.Append("</tr>");
                        tmpStr.Append("</table><br/></br>");
                        // A rendered semester grid counts as content, so the full utility buttons
                        // will be offered.
                        flag=true;
                        grandPossibleCredits+=semTotalPossibleCredits;
                        grandPassedCredits+=semTotalForPass;
                    }
                }
                // The closing line depends on the exam system, not on any one semester's layout.
                // 'M' prints the overall marks average, and any other value prints CGPA.
                if (ExamSystem=='M')
                {
                    if (grandMaxMarks>0)
                    {
                        double avg=0;
                        // For example, 2700 earned over 3600 maximum gives 75.00 %. The line is
                        // omitted when no maximum marks were summed.
                        avg=grandTotalMarks/grandMaxMarks*100;
                        tmpStr.Append("<center><span style='text-align:center;width:100%' class='reportHeading2'>Total Average:&nbsp;[ "+grandTotalMarks+" / "+grandMaxMarks+" ]&nbsp;&nbsp;"+avg.ToString("#.00")+"&nbsp;%</span></center>");
                    }
                }
                else
                {
                    if (grandTotalPoints>0)
                    {
                        // CGPA is total weighted grade points over all possible credits. The
                        // percentage is (CGPA - 0.75) * 10, so a CGPA of 8.00 shows 72.50 %. A
                        // zero CGPA shows 0.
                        double cgpa=grandTotalPoints/grandPossibleCredits;
                        double percentage=(cgpa>0?(cgpa-0.75)*10:0);
                        tmpStr.Append("<center><span style='text-align:center;width:100%' class='reportHeading2'>CGPA:&nbsp;"+cgpa.ToString("#.00")+"&nbsp;&nbsp;&nbsp;Credits:"+grandPassedCredits+"/"+grandPossibleCredits+"&nbsp;&nbsp;&nbsp;&nbsp;"+percentage.ToString("#.00")+"&nbsp;%</span></center>");
                    }
                    else
                    {
                        // With no grade points at all, CGPA shows as NA while the credit counts
                        // are still printed.
                        tmpStr.Append("<center><span style='text-align:center;width:100%' class='reportHeading2'>CGPA:&nbsp;NA&nbsp;&nbsp;Credits:"+grandPassedCredits+"/"+grandPossibleCredits+"</span></center>");
                    }
                }
            }
            // Table 5 holds internal exam marks with examid, examname, semesterid, subjectid,
            // shortform and marks columns. A single-column or empty table means there is nothing
            // to show, and flag2 turns the internal-marks section off.
            System.Data.DataTable mainTable=ds.Tables[5];
            System.Text.StringBuilder sb=new System.Text.StringBuilder();
            bool flag2=true;
            if (mainTable.Columns.Count==1 || mainTable.Rows.Count==0)
            {
                flag2=false;
            }
            // Attendance tables begin right after the internal-marks table, one per semester, and
            // are consumed in semester order.
            int TableIndex=6;
            System.Data.DataView dataView;
            System.Data.DataTable examSemTable;
            System.Data.DataTable examSubjTable;
            // Both the attendance and the internal-marks sections render only when ShowAttendance
            // is set. Internal marks are collected into sb during the same semester loop and
            // appended after it.
            if (ShowAttendance)
            {
                dataView=mainTable.DefaultView;
                // Distinct exam and subject lists per semester are derived from table 5 only when
                // it has data. They stay null otherwise and are read only when flag2 is true.
                examSemTable=flag2?dataView.ToTable(true,"examid", "examname", "semesterid"):null;
                examSubjTable=flag2?dataView.ToTable(true,"semesterid", "subjectid", "shortform"):null;
                tmpStr.Append("<br/><br/>");
                tmpStr.Append("<table width='100%' border='0' cellpadding='2' cellspacing='0'>");
                tmpStr.Append("<tr><td align='center'><b>PREVIOUS SEMESTERS ATTENDANCE</b></td></tr>");
                foreach (System.Data.DataRow row10 in semTable.Rows)
                {
                    // Each semester consumes the next table if one exists. A table with one column
                    // or no rows is skipped but still advances the index, so later semesters stay
                    // paired with their own tables.
                    if (ds.Tables.Count>TableIndex)
                    {
                        System.Data.DataTable tempTable=ds.Tables[TableIndex];
                        int colCount=tempTable.Columns.Count;
                        Convert.ToInt16(row10["SemesterId"]);
                        if (colCount>1&&tempTable.Rows.Count>0)
                        {
                            flag=true;
                            tmpStr.Append("<tr class='reportHeading2'><td align='left'>"+System.Web.HttpUtility.HtmlEncode(row10["SemesterName"].ToString())+"</td></tr>");
                            System.Text.StringBuilder heldB=new System.Text.StringBuilder();
                            System.Text.StringBuilder attendB=new System.Text.StringBuilder();
                            // Only the first row is read. Column 0 is not shown as a subject, and
                            // each later column is a subject whose name heads the column.
                            System.Data.DataRow sumRow=tempTable.Rows[0];
                            tmpStr.Append("<tr ><td>");
                            tmpStr.Append("<table width='100%' cellspacing='0' cellpadding='2' border='0'>");
                            tmpStr.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'>Subject</td>");
                            heldB.Append("<tr><td class='cellBorder'>Held</td>");
                            attendB.Append("<tr><td class='cellBorder'>Attend</td>");
                            double totalSub=0;
                            double totalAtt=0;
                            // Held and attended values are stored at index i-1 for column i, so
                            // slot colCount-1 is never used.
                            double[] subjVal=new double[colCount];
                            double[] subjAttVal=new double[colCount];
                            int i;
                            for (i=1; i<colCount; i=i+ 1)
                            {
                                tmpStr.Append("<td align='center' class='cellBorder'>"+System.Web.HttpUtility.HtmlEncode(tempTable.Columns[i].ColumnName)+"</td>");
                                // Each cell is "attended\held". For example, "18\20" puts 18 in
                                // the Attend row and 20 in the Held row, and gives 90.00 in the
                                // percent row. A cell without a backslash renders blank in both
                                // rows and counts as zero.
                                string[] arr=sumRow[i].ToString().Split('\\');
                                if (arr.Length>1)
                                {
                                    // An empty part gives a blank cell and adds nothing to the
                                    // totals. A non-empty part must convert to a number.
                                    if (arr[0]!="")
                                    {
                                        attendB.Append("<td class='cellBorder'>"+System.Web.HttpUtility.HtmlEncode(arr[0])+"</td>");
                                        subjAttVal[i-1]=Convert.ToDouble(arr[0]);
                                        totalAtt+=subjAttVal[i-1];
                                    }
                                    else
                                    {
                                        attendB.Append("<td class='cellBorder'>&nbsp;</td>");
                                    }
                                    if (arr[1]!="")
                                    {
                                        heldB.Append("<td class='cellBorder'>"+System.Web.HttpUtility.HtmlEncode(arr[1])+"</td>");
                                        subjVal[i-1]=Convert.ToDouble(arr[1]);
                                        totalSub+=subjVal[i-1];
                                    }
                                    else
                                    {
                                        heldB.Append("<td class='cellBorder'>&nbsp;</td>");
                                    }
                                }
                                else
                                {
                                    heldB.Append("<td class='cellBorder'>&nbsp;</td>");
                                    attendB.Append("<td class='cellBorder'>&nbsp;</td>");
                                }
                            }
                            // The header row's total cell is added after the subject columns,
                            // matching the totals appended to the Held and Attend rows next.
                            tmpStr.Append("<td>Total</td>");
                            tmpStr.Append("</tr>");
                            heldB.Append("<td class='cellBorder'>"+totalSub+"</td>");
                            heldB.Append("</tr>");
                            attendB.Append("<td class='cellBorder'>"+totalAtt+"</td>");
                            attendB.Append("</tr>");
                            tmpStr.Append(heldB.ToString());
                            tmpStr.Append(attendB.ToString());
                            tmpStr.Append("<tr><td class='cellBorder'>%</td>");
                            i=1;
                            for (; i<colCount; i=i+ 1)
                            {
                                double perc=0;
                                // A subject with zero held classes shows 0 rather than dividing by
                                // zero.
                                if (subjVal[i-1]>0)
                                {
                                    perc=(subjAttVal[i-1]/subjVal[i-1])*100;
                                }
                                tmpStr.Append("<td class='cellBorder'>"+perc.ToString("#.00")+"</td>");
                            }
                            tmpStr.Append("<td class='cellBorder'>&nbsp;");
                            // The overall attendance percentage is total attended over total held.
                            // It is left blank when nothing was held.
                            if (totalSub>0)
                            {
                                tmpStr.Append(string.Format("{0:0.00}", (totalAtt/totalSub)*100));
                            }
                            tmpStr.Append("</td>");
                            tmpStr.Append("</tr>");
                            tmpStr.Append("</table>");
                            tmpStr.Append("</td></tr>");
                        }
                        TableIndex+= 1;
                    }
                    // Internal marks for this semester: one column per distinct subject and one
                    // row per distinct exam. Each cell is found by matching examid and subjectid
                    // in table 5.
                    if (flag2)
                    {
                        System.Data.DataRow[] semSubjects=examSubjTable.Select("semesterid="+row10["semesterid"].ToString());
                        if (semSubjects.Length>0)
                        {
                            System.Data.DataRow[] examFilter=examSemTable.Select("semesterid="+row10["semesterid"].ToString());
                            sb.Append("<tr class='reportHeading2'><td align='left'>"+System.Web.HttpUtility.HtmlEncode(row10["semestername"].ToString())+"</td></tr>");
                            sb.Append("<tr><td valign='top'>");
                            sb.Append("<table width='100%' cellpadding='2' cellspacing='0'>");
                            sb.Append("<tr class='reportHeading2WithBackground'>");
                            sb.Append("<td class='cellBorder' style='width:10%'>Exam/Subject</td>");
                            foreach (System.Data.DataRow row11 in semSubjects)
                            {
                                sb.Append("<td align='center' class='cellBorder' style='width:9%'>"+System.Web.HttpUtility.HtmlEncode(row11["shortform"].ToString())+"</td>");
                            }
                            sb.Append("</tr>");
                            foreach (System.Data.DataRow row12 in examFilter)
                            {
                                sb.Append("<tr>");
                                sb.Append("<td class='cellBorder' align='center' >"+System.Web.HttpUtility.HtmlEncode(row12["examname"].ToString())+"</td>");
                                foreach (System.Data.DataRow row13 in semSubjects)
                                {
                                    sb.Append("<td class='cellBorder'>");
                                    System.Data.DataRow[] examSubFilter=mainTable.Select("examid="+row12["examid"].ToString()+" and subjectid="+row13["subjectid"].ToString());
                                    if (examSubFilter.Length>0)
                                    {
                                        if (examSubFilter[0]["marks"]!=DBNull.Value)
                                        {
                                            // The marks are compared as text. "-1" prints "A",
                                            // "-2" leaves the cell empty, a null prints a space,
                                            // and a missing exam/subject pair prints a space.
                                            if (examSubFilter[0]["marks"].ToString()=="-1")
                                            {
                                                sb.Append("A");
                                            }
                                            else if (examSubFilter[0]["marks"].ToString()!="-2")
                                            {
                                                sb.Append(System.Web.HttpUtility.HtmlEncode(examSubFilter[0]["marks"].ToString()));
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("&nbsp;");
                                        }
                                    }
                                    else
                                    {
                                        sb.Append("&nbsp;");
                                    }
                                    sb.Append("</td>");
                                }
                                sb.Append("</tr>");
                            }
                            sb.Append("</table>");
                            sb.Append("</td></tr>");
                        }
                    }
                }
                // The internal-marks heading and grids are added only when table 5 had data, after
                // all attendance grids and inside the same outer table.
                if (flag2)
                {
                    tmpStr.Append("<tr><td>&nbsp;</td></tr>");
                    tmpStr.Append("<tr><td>&nbsp;</td></tr>");
                    tmpStr.Append("<tr><td align='center'><b>PREVIOUS SEMESTERS INTERNAL MARKS</b></td></tr>");
                    tmpStr.Append(sb.ToString());
                }
                tmpStr.Append("</table>");
            }
            // Closes the wrapper div opened at the start. With any rendered marks or attendance
            // grid, AppendUtilityButtons output is added with the cancel handler name. Otherwise
            // only a plain Cancel button is added.
            if (IsShowUtilityButtons)
            {
                tmpStr.Append("</div>");
                if (flag)
                {
                    tmpStr.Append(AppendUtilityButtons(true, "_onCancelClick()"));
                }
                else
                {
                    tmpStr.Append("<input type='button' value='Cancel' class='buttonStyle' onclick='_onCancelClick()'/>");
                }
            }
        }
        // When the dataset check failed, no section ran and this is an empty string.
        return tmpStr.ToString();
    }
    }
