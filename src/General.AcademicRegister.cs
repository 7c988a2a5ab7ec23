/*
 * Reshapes exam-marks and attendance data fetched through CAPAdminDAL into report form, either as
 * DataTables or as ready-made HTML strings. The two ShowStudentsSupplyDetails overloads share one
 * fetch, GetStudentsSupplyDetails, and turn its per-sitting marks rows into a long table (one row
 * per student, subject and sitting) or a wide table (one Int16 column per sitting named MM/YYYY).
 * The two academic-register methods call GetAcademicCalanderDetails_StudentWise and walk its
 * tables by position to write one HTML row per subject, with attendance cells per date followed by
 * exam marks. Every method assigns a fresh CAPAdminDAL to the shared objDal field before fetching.
 * The register methods pass the finished markup through ReportHead and AppendUtilityButtons.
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
using NsCAPDAL;
using System.Text;
#region General

/// <summary>
/// Summary description for general
/// </summary>
public partial class General
{
    /// <summary>
    /// Builds the long form of a student's supply marks: for each student with marks, each exam
    /// sitting (HeldMonth/HeldYear pair) and each subject, one row is added only when a marks row
    /// exists. When HeldMonth and HeldYear are both positive, only that sitting is used. A marks
    /// row with MarksObtained of -1 becomes "NA" in ObtainedMarks.
    /// </summary>
    public DataTable ShowStudentsSupplyDetails(int CourseId, int BranchId, int CurrentSemester, int SearchSemester, int Batch, int HeldMonth, int HeldYear)
    {

        // Output schema; MonthAndYear, ObtainedMarks and SubjectName are untyped and so hold
        // strings.
        DataTable objTable = new DataTable();
        objTable.Columns.Add("StudentId", typeof(int));
        objTable.Columns.Add("SubjectId", typeof(Int16));
        objTable.Columns.Add("MonthAndYear");
        objTable.Columns.Add("ObtainedMarks");
        objTable.Columns.Add("SubjectName");

        // objDal is a class field, so this assignment replaces whatever instance it held for any
        // later use in the class.
        objDal = new NsCAPDAL.CAPAdminDAL();

        // HeldMonth and HeldYear are not passed to the data layer; the sitting filter is applied
        // locally on the returned marks table.
        DataSet ds = objDal.GetStudentsSupplyDetails(CourseId, BranchId, CurrentSemester, SearchSemester, Batch);

        // Tables are read by position: 0 is student info, 1 is marks details and 2 is subject
        // details. Any other shape returns the empty table with its five columns.
        if (ds != null && ds.Tables.Count >= 3)
        {
            DataTable studentsInfoTable = ds.Tables[0];
            DataTable marksDetailsTable = ds.Tables[1];
            DataTable subjectDetailsTable = ds.Tables[2];

            // With no students or no marks rows the result stays empty.
            if (studentsInfoTable.Rows.Count > 0 && marksDetailsTable.Rows.Count > 0)
            {
                // The filter is set on the table's DefaultView, so it narrows only the view used
                // for the two distinct lists below, not the later Select calls on the table
                // itself.
                DataView dv = marksDetailsTable.DefaultView;
                // A zero or negative month or year leaves the view unfiltered, so every sitting
                // present in the data is reported.
                if (HeldMonth > 0 && HeldYear > 0)
                    dv.RowFilter = "HeldMonth=" + HeldMonth + " And HeldYear=" + HeldYear;

                string[] columns = { "HeldMonth", "HeldYear" };
                // ToTable with distinct=true yields one row per unique month/year pair, and each
                // pair becomes one sitting in the loops below.
                DataTable ExamTimeTable = dv.ToTable(true, columns);
                                                
                // Distinct subject ids taken from the same filtered view, so when a sitting filter
                // is set only subjects sat in that sitting are candidates.
                DataTable SubjectsTable = dv.ToTable(true, new string[]{"SubjectId"});

                int totalExams = ExamTimeTable.Rows.Count;
                // Parallel arrays: position i in monthExams and yearExams describes the same
                // sitting.
                int[] monthExams = new int[totalExams];
                int[] yearExams = new int[totalExams];
                

                // Saving Held Months and Years
                int index = 0;
                foreach (DataRow dr in ExamTimeTable.Rows)
                {
                    // Convert.ToInt16 throws on a DBNull or non-numeric HeldMonth or HeldYear,
                    // which would abort the whole method.
                    monthExams[index] = Convert.ToInt16(dr["HeldMonth"]);
                    yearExams[index] = Convert.ToInt16(dr["HeldYear"]);
                    index++;
                }
                               
                // Loop through student's information;
                foreach (DataRow dr in studentsInfoTable.Rows)
                {
                    // Search Student in details table first.
                    DataRow[] StudentDetailsRow = marksDetailsTable.Select("StudentId=" + dr["StudentId"].ToString());

                    // Students with no marks rows at all are skipped and produce no output rows.
                    if (StudentDetailsRow.Length > 0)
                    {
                        // Loop through exams for which details are to be fetched

                        for (index = 0; index < monthExams.Length; index++)
                        {

                            // Month is zero-padded to two digits, so month 4 and year 2019 give
                            // "04/2019".
                            string MonthAndYear = monthExams[index].ToString().PadLeft(2, '0') + "/" + yearExams[index].ToString();
                            // From Subjects List Table get subjects in a PO
                            foreach (DataRow StudentSubjectDataRow in SubjectsTable.Rows)
                            {
                                //For Each Student and For Each Candidate Subject Search in DetailsTable if Subject Exists for respected month and Year.

                                DataRow[] ShowRows = marksDetailsTable.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + StudentSubjectDataRow["SubjectId"].ToString() + " And HeldMonth=" + monthExams[index] + " And HeldYear=" + yearExams[index], "HeldYear,HeldMonth");
                                // At most one output row is made per student, subject and sitting;
                                // only the first matching marks row is read even when several
                                // match.
                                if (ShowRows.Length > 0)
                                {
                                    DataRow newRow = objTable.NewRow();
                                    newRow["StudentId"] = dr["StudentId"];
                                    newRow["SubjectId"] = StudentSubjectDataRow["SubjectId"];
                                    newRow["MonthAndYear"] = MonthAndYear;
                                    // MarksObtained of -1 marks a sitting without a score; for
                                    // example a row holding -1 is written as "NA" while a row
                                    // holding 45 is written as "45".
                                    string marks = ShowRows[0]["MarksObtained"].ToString();
                                    if (marks != "-1")
                                        newRow["ObtainedMarks"] = marks;
                                    else
                                        newRow["ObtainedMarks"] = "NA";
                                    // The subject name comes from the marks row's ShortForm
                                    // column, so the marks table must carry that column.
                                    newRow["SubjectName"] = ShowRows[0]["ShortForm"].ToString();
                                    objTable.Rows.Add(newRow);
                                }

                            }

                        }
                    }
                }
            }
        }
        // Rows appear grouped by student, then by sitting in distinct-list order, then by subject.
        return objTable;

    }

    /// <summary>
    /// Builds the wide form: one row per student with marks and per subject in the marks data, one
    /// Int16 column per sitting named MM/YYYY. A cell holds MarksObtained for that student, subject
    /// and sitting, or -1 when no such row exists. No sitting filter is applied here.
    /// </summary>
    public DataTable ShowStudentsSupplyDetails(int CourseId, int BranchId, int CurrentSemester, int SearchSemester, int Batch)
    {

        DataTable objTable = new DataTable();
        objTable.Columns.Add("StudentId", typeof(int));
        objTable.Columns.Add("SubjectName");

        // Replaces the shared objDal field, as the other overload does.
        objDal = new NsCAPDAL.CAPAdminDAL();

        // Same fetch as the filtered overload; only tables 0 and 1 are used here.
        DataSet ds = objDal.GetStudentsSupplyDetails(CourseId, BranchId, CurrentSemester, SearchSemester, Batch);

        // Anything but a non-null set with at least three tables returns the table holding only
        // StudentId and SubjectName.
        if (ds != null && ds.Tables.Count >= 3)
        {
            DataTable studentsInfoTable = ds.Tables[0];
            DataTable marksDetailsTable = ds.Tables[1];

            if (studentsInfoTable.Rows.Count > 0 && marksDetailsTable.Rows.Count > 0)
            {
                // Unlike the other overload, no RowFilter is set here, so every sitting and
                // subject in the marks table is used.
                DataView dv = marksDetailsTable.DefaultView;                                
                string[] columns = { "HeldMonth", "HeldYear" };
                DataTable ExamTimeTable = dv.ToTable(true, columns);
                // Distinct SubjectId/ShortForm pairs; a subject id stored with two different short
                // forms would give two subject rows.
                DataTable SubjectsTable = dv.ToTable(true, new string[] { "SubjectId", "ShortForm" });

                int totalExams = ExamTimeTable.Rows.Count;
                int[] monthExams = new int[totalExams];
                int[] yearExams = new int[totalExams];
                // Holds the column name made for each sitting so the fill loop can address cells
                // by the same index used for monthExams and yearExams.
                string[] MonthAndYear=new string[totalExams];

                // Saving Held Months and Years
                int index = 0;
                foreach (DataRow dr in ExamTimeTable.Rows)
                {
                    // Column name for the sitting, for example month 11 and year 2020 give
                    // "11/2020"; DataTable column names must be unique, so two sittings mapping to
                    // the same text would throw.
                    string MyColumn = dr["HeldMonth"].ToString().PadLeft(2, '0') + "/" + dr["HeldYear"].ToString();
                    // Columns are typed Int16, so each MarksObtained value copied in must convert
                    // to Int16.
                    objTable.Columns.Add(MyColumn,typeof(Int16));
                    monthExams[index] = Convert.ToInt16(dr["HeldMonth"]);
                    yearExams[index] = Convert.ToInt16(dr["HeldYear"]);
                    MonthAndYear[index]=MyColumn;
                    index++;
                }

                // Loop through student's information;
                foreach (DataRow dr in studentsInfoTable.Rows)
                {
                    // Search Student in details table first.
                    DataRow[] StudentDetailsRow = marksDetailsTable.Select("StudentId=" + dr["StudentId"].ToString());

                    // Students with no marks rows get no rows at all.
                    if (StudentDetailsRow.Length > 0)
                    {
                        // From Subjects List Table get subjects in a PO
                        foreach (DataRow StudentSubjectDataRow in SubjectsTable.Rows)
                        {
                            // Every distinct subject gets a row for every student who has any
                            // marks, so a subject the student never sat yields a row whose sitting
                            // cells are all -1.
                            DataRow newRow = objTable.NewRow();
                            newRow["StudentId"] = dr["StudentId"];                            
                            newRow["SubjectName"] = StudentSubjectDataRow["ShortForm"].ToString();

                            // Loop through exams for which details are to be fetched

                            for (index = 0; index < monthExams.Length; index++)
                            {

                                // Only the first matching marks row is copied per sitting.
                                DataRow[] ShowRows = marksDetailsTable.Select("StudentId=" + dr["StudentId"].ToString() + " And SubjectId=" + StudentSubjectDataRow["SubjectId"].ToString() + " And HeldMonth=" + monthExams[index] + " And HeldYear=" + yearExams[index]);
                                // A stored MarksObtained of -1 is copied as is, so it is
                                // indistinguishable from the -1 written for a missing sitting.
                                if (ShowRows.Length > 0)
                                    newRow[MonthAndYear[index]] = ShowRows[0]["MarksObtained"];
                                else
                                    newRow[MonthAndYear[index]] = -1;
                            }
                            // The row is added after all sitting columns are set.
                            objTable.Rows.Add(newRow);
                        }



                    }
                }
            }
        }
        // Columns after SubjectName follow the order of the distinct sitting list.
        return objTable;

    }

    /// <summary>
    /// Builds an HTML register for one roll number from a seven-table set: 0 supplies BatchId, 1
    /// holds the student's attendance per date with one column per period, 2 is the calendar with
    /// subject short forms in period columns, 3 lists labs, 4 exams, 5 marks and 6 the semester's
    /// subjects. A first pass collects every (date, period, subject) slot into allDates; a second
    /// pass writes one row per subject into sb while the first subject's pass also writes the date
    /// and exam headings into sb1.
    /// </summary>
    public string ShowStudentAcadamicRegister_Old(string RollNo, int Section, int Course, string CourseName, int Branch, string BranchName, int Semester, string SemesterName, string StudentName, bool AllowPrint)
    {
        StringBuilder sb = new StringBuilder(); // results will be stored here.
        // sb1 is the final output; the body in sb is appended to it only after all subjects are
        // rendered.
        StringBuilder sb1 = new StringBuilder(); // heading will be stored here.
        StringBuilder sb2 = new StringBuilder();

        objDal = new NsCAPDAL.CAPAdminDAL();
        // Empty from and to dates are passed, so the data layer's own range is used.
        DataSet dsAcadamicCalander = objDal.GetAcademicCalanderDetails_StudentWise(RollNo, Section, Course, Branch, Semester, string.Empty,string.Empty);
        // Only a set of exactly seven tables is rendered; any other count gives the "No Data
        // Found" message.
        if (dsAcadamicCalander != null && dsAcadamicCalander.Tables.Count == 7)
        {
            
            
            // Collects each scheduled slot as Date, PeriodNo (the calendar column name) and
            // Subject (short form), and is later searched by date and subject.
            DataTable allDates = new DataTable();
            allDates.Columns.Add("Date", typeof(DateTime));
            allDates.Columns.Add("PeriodNo");
            allDates.Columns.Add("Subject");

            DataRow newRow = null;
            
            // Report wrapper; its closing tags are appended after the body.
            sb1.Append("<div id='tblReport' style='background-color:White;width:785px; overflow-x:auto; overflow-y:hidden;'>"); // Report starts here
            sb1.Append("<tabie width='95%' cellspacing='0' cellpadding='2' class='reportTable'>"); // Results are in table format
            sb1.Append("<tr><td>" + ReportHead("ACADEMIC REGISTER FOR STUDENT")+"</td></tr>"); // print report heading.
            
            // The course, branch, semester and student block is written only when a course name is
            // supplied.
            if (CourseName != string.Empty) // if not branch/course wise
            {
                sb1.Append("<tr><td>");
                sb1.Append("<table  class='reportHeading2' width='100%' cellspacing='0' cellpadding='2'><tr align='left'><td> Course </td><td>: </td><td>" + HttpUtility.HtmlEncode(CourseName) + "</td><td>Branch </td><td>: </td><td>" + HttpUtility.HtmlEncode(BranchName) + "</td></tr>");
                sb1.Append("<tr align='left'><td>Semester </td><td>: </td><td>" + HttpUtility.HtmlEncode(SemesterName) + "</td><td> Student </td><td>: </td><td>" + HttpUtility.HtmlEncode(StudentName) + "</td></tr>");
                sb1.Append("</table>");
                sb1.Append("</td></tr>");
            }

            // The attendance grid starts with Sl.No and Subject; date, total, exam and Best
            // headings are appended during the first subject's pass.
            sb1.Append("<table width='100%'  cellpadding='3' cellspacing='0'>");
            sb1.Append("<tr class='reportHeading2WithBackground'>");
            sb1.Append("<td class='cellBorder'>Sl.No</td>");
            sb1.Append("<td class='cellBorder'>Subject</td>");

            int SlNo = 1;
           
            // Stays false until the first subject's row is finished, so header cells are written
            // exactly once, in the same order as that subject's data cells.
            bool firstSubject = false;
            foreach (DataRow dr in dsAcadamicCalander.Tables[6].Rows)
            {
                string sutype = dr["SubjectType"].ToString();
                string subject = dr["ShortForm"].ToString();                                
                // error handling if no subject is defined for student for 
                // the selected semester
                if (sutype == "L" && dsAcadamicCalander.Tables[3].Rows.Count == 0)
                {
                    // With lab subjects but no lab rows, this message is appended to the header
                    // text for each such subject and the loop moves on.
                    sb1.Append("<div style='padding:5px;'>Sorry ! No Data Found.</div>");
                }
                else
                {
                    DataTable dtAcadamicCalander = dsAcadamicCalander.Tables[2];
                    if(sutype=="L")
                    {
                        // Distinct lab dates (DOL) from table 3 drive the lab slot search.
                        DataView dvLabs = dsAcadamicCalander.Tables[3].DefaultView;
                        DataTable labsDateTable = dvLabs.ToTable(true, new string[]{"DOL"});
                        foreach (DataRow drLabdates in labsDateTable.Rows)
                        {
                            // Calendar rows are matched by comparing the DoAttendance text with
                            // the DOL text, so both must format dates the same way.
                            DataRow[] labsRows = dtAcadamicCalander.Select("DoAttendance='" + drLabdates["DOL"].ToString() + "'");
                            if (labsRows.Length > 0)
                            {
                                // Scans every column of the first calendar row for that date; each
                                // cell holding "-Lab-" is one lab period, and its column name is
                                // the period.
                                for (int columnIndex = 0; columnIndex < labsRows[0].ItemArray.Length; columnIndex++)
                                {
                                    if (labsRows[0][columnIndex].ToString() == "-Lab-")
                                    {
                                        newRow = allDates.NewRow();
                                        string threaded = labsRows[0].Table.Columns[columnIndex].ColumnName;
                                        // Column 0 of the calendar row holds the date.
                                        newRow["Date"] = labsRows[0][0].ToString(); //rows first column
                                        newRow["PeriodNo"] = threaded; // respected columns name
                                        newRow["Subject"] = subject; // our lab subject
                                        allDates.Rows.Add(newRow);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For lectures every cell of every calendar row is compared with the short
                        // form, so a subject appearing in three period columns of one date yields
                        // three slots.
                        if (dtAcadamicCalander.Rows.Count > 0)
                        {
                            foreach (DataColumn dcAttendanceStructure in dtAcadamicCalander.Columns)
                            {

                                foreach (DataRow drCalander in dtAcadamicCalander.Rows)
                                {
                                    string subjectName = drCalander[dcAttendanceStructure].ToString();
                                    if (sutype == "L")
                                        subject = "-Lab-";
                                    if (subjectName == subject)
                                    {
                                        newRow = allDates.NewRow();
                                        newRow["Date"] = drCalander[0].ToString();
                                        newRow["PeriodNo"] = dcAttendanceStructure.ToString();
                                        newRow["Subject"] = subject;
                                        allDates.Rows.Add(newRow);
                                    }
                                }

                            }
                        }
                    }
                    // Commits the added rows; allDates is only read afterwards.
                    allDates.AcceptChanges();                
                }
            }
            // False only while the first subject is processed, so per-date period counts are
            // computed once and reused for later subjects.
            bool oneRow = false;
            // One row per calendar date giving how many cells that date spans in every subject
            // row.
            DataTable dtPeriodCount = new DataTable();
            dtPeriodCount.Columns.Add("Date", typeof(DateTime));
            dtPeriodCount.Columns.Add("Count", typeof(int));
            DataRow dr1 = null;
            // Loop through all Subjects of requested semester
            foreach (DataRow drSubjectName in dsAcadamicCalander.Tables[6].Rows)
            {
                string subjectType = drSubjectName["SubjectType"].ToString();
                int subjectId = Convert.ToInt16(drSubjectName["SubjectId"]);
                string subjectName = drSubjectName["ShortForm"].ToString();
                sb.Append("<tr class='reportData2'>");
                sb.Append("<td class='cellBorder'>"+SlNo.ToString()+"</td>");
                sb.Append("<td class='cellBorder'>"+HttpUtility.HtmlEncode(drSubjectName["ShortForm"].ToString())+"</td>");
                // To Show, Student vs subject vs Date
                double totalNoOfHoldClasses = 0;
                double totalNoOfAttendedClasses = 0;
                // Loop through all dates of when the academic activity took place.
                foreach (DataRow drAttDate in dsAcadamicCalander.Tables[2].Rows)
                {
                    // Number of periods shown for this day.
                    int NoOfSessions = 1;
                    // Slots of this subject on this date; their count is the number of attendance
                    // cells this subject needs for the date.
                    DataRow[] RowFilteredAttendance = allDates.Select("Date='" + drAttDate["DOAttendance"].ToString() + "' AND Subject='" + subjectName + "'");
                    if (oneRow == false) // For Header Purpose.
                    {
                        // All slots on the date, of any subject, used to size the date's column
                        // span.
                        DataRow[] rowFilteredByDate = allDates.Select("Date='" + drAttDate["DOAttendance"].ToString() + "'", "Subject");
                        // With more than one slot the span is the largest number of slots any
                        // single subject has that day; for example two Math periods and three lab
                        // periods give a span of 3. Otherwise the span stays 1.
                        if (rowFilteredByDate.Length > 1) // If Date corresponding for more than one subject i.e., labs and lectures on same day.
                        {
                            DataTable dtFilteredLabLectureSameDay = allDates.Clone();
                            foreach (DataRow drLowerPart in rowFilteredByDate)
                                dtFilteredLabLectureSameDay.ImportRow(drLowerPart);
                            
                            dtFilteredLabLectureSameDay.AcceptChanges();
                            
                            DataTable dtSubjectsCount = new DataTable();
                            dtSubjectsCount.Columns.Add("Subject", typeof(string));
                            dtSubjectsCount.Columns.Add("Count", typeof(int));
                           
                            DataRow drSubjects=null;
                            for (int subjectIndex = 0; subjectIndex < dsAcadamicCalander.Tables[6].Rows.Count; subjectIndex++)
                            {
                                DataRow[] drByDate = dtFilteredLabLectureSameDay.Select("Subject='" + dsAcadamicCalander.Tables[6].Rows[subjectIndex]["ShortForm"].ToString() + "'");
                                drSubjects = dtSubjectsCount.NewRow();
                                drSubjects["Subject"] = dsAcadamicCalander.Tables[6].Rows[subjectIndex]["ShortForm"].ToString();
                                drSubjects["Count"] = drByDate.Length;                                
                                dtSubjectsCount.Rows.Add(drSubjects);
                            }
                            // Sorted by Count descending, so the first row holds the maximum.
                            DataRow[] drSubjectMax=dtSubjectsCount.Select("","count desc");
                            if (drSubjectMax != null && drSubjectMax.Length > 0)                                                        
                                NoOfSessions = Convert.ToInt16(drSubjectMax[0]["Count"].ToString());
                        }
                        // Stores the span for this date so later subjects read the same value.
                        dr1 = dtPeriodCount.NewRow();
                        dr1["Date"] = drAttDate["DOAttendance"].ToString();
                        dr1["Count"] = NoOfSessions;
                        dtPeriodCount.Rows.Add(dr1);
                    }
                    int noOfRows = 0;
                    // Reads the stored span; it stays 0 if no row exists for the date.
                    DataRow[] rowsFromPeriodCountTable = dtPeriodCount.Select("Date='" + drAttDate["DOAttendance"].ToString() + "'");
                    if (rowsFromPeriodCountTable.Length > 0)                                                                    
                      noOfRows = Convert.ToInt16(rowsFromPeriodCountTable[0]["Count"].ToString());
                                       
                    // The date text is split on '-' or '/' and the heading shows the second part
                    // followed by the first.
                    string[] splitDT = drAttDate["DOAttendance"].ToString().Split('-', '/');
                    // If subject is taken for this day.
                    if (RowFilteredAttendance.Length > 0)
                    {
                        if (firstSubject == false) // if first subject, no for loop and it is easy to exectute.
                        {
                            // A date spanning several cells gets one heading cell with a matching
                            // colspan.
                            if (noOfRows > 1)
                                sb1.Append("<td align='center' class='cellBorder' colspan='" + noOfRows + "'> " + splitDT[1] + "/" + splitDT[0] + "</td>");
                            
                            else
                                sb1.Append("<td align='center' class='cellBorder'> " + splitDT[1] + "/" + splitDT[0] + "</td>");

                        }
                        // For each subject depending on subjectType display P/A and Blank
                        for (int dcIndex = 0; dcIndex < RowFilteredAttendance.Length; dcIndex++)
                        {
                            // Fetches the student's attendance row for the date from table 1,
                            // whose columns are named by period.
                            string query = "RollNo='" + RollNo + "' AND DOAttendance='" + drAttDate["DOAttendance"].ToString() + "'";
                            DataRow[] rows = dsAcadamicCalander.Tables[1].Select(query);
                            DataRow[] rowsLabName = null;
                            if (subjectType == "L")
                            {
                                // Lab rows for this subject, the student's batch (taken from row 0
                                // of table 0), section and date; a lab counts only when the
                                // student's batch is scheduled.
                                rowsLabName = dsAcadamicCalander.Tables[3].Select("SubjectId=" + subjectId + " And BatchID='" + dsAcadamicCalander.Tables[0].Rows[0]["BatchId"].ToString() + "' and  SectionId=" + Section + " AND DOL='" + drAttDate["DOAttendance"].ToString() + "'");
                            }
                            // When the student has no attendance row for the date, each slot is
                            // written as "A" and is not added to the held count.
                            if (rows.Length > 0)
                            {
                                if (subjectType == "L")
                                {
                                    sb.Append("<td align='center' class='cellBorder'>");
                                    // A lab slot with no matching batch row shows "-" and is not
                                    // counted as held.
                                    if (rowsLabName.Length > 0)
                                    {
                                        if (rows[0][RowFilteredAttendance[dcIndex]["PeriodNo"].ToString()].ToString() == "P")
                                        {
                                            sb.Append("P");
                                            totalNoOfAttendedClasses = totalNoOfAttendedClasses + 1;
                                        }
                                        else if (rows[0][RowFilteredAttendance[dcIndex]["PeriodNo"].ToString()].ToString() == "A")
                                        {
                                            sb.Append("A");
                                        }
                                        // For labs the held count rises for any batch-scheduled
                                        // slot, even when the cell is neither "P" nor "A" and is
                                        // left blank.
                                        totalNoOfHoldClasses = totalNoOfHoldClasses + 1;
                                    }
                                    else
                                    {
                                        sb.Append("-");
                                    }
                                    sb.Append("</td>");
                                }
                                else
                                {
                                    sb.Append("<td align='center' class='cellBorder'>");
                                    // For lectures only "P" and "A" count as held; any other value
                                    // shows "-" and is not counted.
                                    if (rows[0][RowFilteredAttendance[dcIndex]["PeriodNo"].ToString()].ToString() == "P")
                                    {
                                        sb.Append("P");
                                        totalNoOfAttendedClasses = totalNoOfAttendedClasses + 1;
                                        totalNoOfHoldClasses = totalNoOfHoldClasses + 1;
                                    }
                                    else if (rows[0][RowFilteredAttendance[dcIndex]["PeriodNo"].ToString()].ToString() == "A")
                                    {
                                        sb.Append("A");
                                        totalNoOfHoldClasses = totalNoOfHoldClasses + 1;
                                    }
                                    else
                                    {
                                        sb.Append("-");
                                    }
                                    sb.Append("</td>");
                                }

                            }
                            else
                            {
                                // no records found, consider as absent.
                                sb.Append("<td align='center' class='cellBorder'>A</td>");
                            }
                        }
                        // Pads with "-" cells so this subject uses as many cells as the date's
                        // span; for example a span of 3 with one slot adds two padding cells.
                        if (RowFilteredAttendance.Length > 0 && RowFilteredAttendance.Length != noOfRows)
                        {
                            for (int lengthCorrector = 0; lengthCorrector < (noOfRows - RowFilteredAttendance.Length); lengthCorrector++)
                                sb.Append("<td align='center' class='cellBorder'>-</td>");
                        }
                    }
                    else
                    {
                        if (firstSubject == false) // for Header
                        {
                            if (noOfRows > 1)
                                sb1.Append("<td align='center' class='cellBorder' colspan='" + noOfRows + "'> " + splitDT[1] + "/" + splitDT[0] + "</td>");
                            else
                                sb1.Append("<td align='center' class='cellBorder'> " + splitDT[1] + "/" + splitDT[0] + "</td>");
                        }
                        // A subject with no slot on the date gets a single "-" cell spanning the
                        // date's cells.
                        if(noOfRows>1)
                        sb.Append("<td align='center' class='cellBorder' colspan='" + noOfRows + "'>-</td>");
                        else
                        sb.Append("<td align='center' class='cellBorder'>-</td>");
                    }
                }
                if (firstSubject == false)
                {
                    // Total and percentage headings are written once, after all date headings.
                    sb1.Append("<td align='center' class='cellBorder'>Classes <br />Attended</td>");
                    sb1.Append("<td align='center' class='cellBorder'>% Attendance</td>");
                }
                sb.Append("<td align='center' class='cellBorder'>" + totalNoOfAttendedClasses + "</td>");
                double attPercent = 0;
                // Percentage is attended over held times 100, rounded to two places; 9 attended of
                // 12 held gives 75.00. With nothing attended it stays 0.
                if (totalNoOfAttendedClasses > 0 && totalNoOfHoldClasses > 0)
                    attPercent = Math.Round(totalNoOfAttendedClasses / totalNoOfHoldClasses * 100, 2);
                // Any value under 50, including 0, is shown in bold red.
                if (attPercent < 50)
                    sb.Append("<td align='right' class='cellBorder' style='color:red; font-weight:bold;'>");
                else
                    sb.Append("<td align='right' class='cellBorder'>");
                // Fixed two-decimal format, with negatives in parentheses and zero as 0.00.
                sb.Append(string.Format("{0:#,##0.00;(#,##0.00);0.00}", attPercent) + "&nbsp;&nbsp;&nbsp;</td>");
                // From here on, period spans are read from dtPeriodCount instead of being
                // recomputed.
                oneRow = true;
                // ExamMarksCount counts exams with no marks row for this subject; ValidExamMarks
                // sums the positive marks.
                int ExamMarksCount = 0;
                int ValidExamMarks = 0;
                foreach (DataRow drExams in dsAcadamicCalander.Tables[4].Rows)
                {
                    // Marks are matched by exam, roll number and subject.
                    DataRow[] drMarks = dsAcadamicCalander.Tables[5].Select("ExamId=" + drExams["ExamId"].ToString() + " AND RollNo='" + RollNo + "' And SubjectId=" + subjectId);
                    if (drMarks.Length > 0)
                    {
                        // Empty marks read as 0; Convert.ToInt16 throws on other non-numeric text.
                        int marks = drMarks[0]["Marks"].ToString() == "" ? Convert.ToInt16(0) : Convert.ToInt16(drMarks[0]["Marks"].ToString());

                        if (marks > 0)
                        {
                            // Exam headings are written only for exams where the first subject has
                            // a positive mark.
                            if (firstSubject == false)
                            {
                                sb1.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drExams["ExamName"].ToString()) + "</td>");
                                //load exams at this pt
                            }
                            //   load exam marks
                            sb.Append("<td class='cellBorder'>" + marks + "</td>");
                            ValidExamMarks = ValidExamMarks + marks;
                        }
                        else
                        {
                            // A zero or negative mark shows "-" and is left out of the sum.
                            sb.Append("<td class='cellBorder'>-</td>");
                        }
                    }
                    else
                    {
                        // An exam without a marks row writes no cell for this subject.
                        ExamMarksCount = ExamMarksCount + 1;
                    }
                }
                // The Best column appears only when every exam has a marks row for the subject.
                // Its value is the positive-mark sum divided by the number of exams and rounded to
                // a whole number: 18, 0 and 20 over three exams give 38 / 3 = 12.67, shown as 13.
                if (ExamMarksCount == 0)
                {
                    if (firstSubject == false)
                    {
                        sb1.Append("<td class='cellBorder'>Best</td>"); // append best heading here after loading all exams

                    }
                    //see best marks for exams at this pt
                    if (dsAcadamicCalander.Tables[4].Rows.Count > 0)                    
                        sb.Append("<td class='cellBorder'>" + Math.Round(Convert.ToDouble(ValidExamMarks) / dsAcadamicCalander.Tables[4].Rows.Count, 0) + "</td>");
                    else
                        sb.Append("<td class='cellBorder'>&nbsp;</td>");
                }
                // Closes the heading row once, after the first subject has added all its heading
                // cells.
                if (firstSubject == false)
                {
                    sb1.Append("</tr>");
                    firstSubject = true;
                }
                sb.Append("</tr>");
                SlNo++;
            }
            // Heading and body are joined here, heading first.
            sb1.Append(sb.ToString()); // finally add header of the table to the main string containing the result
            sb1.Append("</table>");
            sb1.Append("</td></tr>");
            sb1.Append("</table>");
            sb1.Append("</div>");
            // AllowPrint is passed on to AppendUtilityButtons along with the empty script and the
            // true flag.
            sb1.Append(AppendUtilityButtons(AllowPrint, "", true));
        }
        else
        {
            sb1.Append("<div style='padding:5px;'>Sorry ! No Data Found.</div>");
        }
        return sb1.ToString(); // return html string to caller.
    }

    /// <summary>
    /// Builds the current HTML register for one roll number over FromDate to ToDate from six
    /// tables: student info, absences, the date/subject/period schedule, exams, marks and subjects.
    /// One row per subject gives a cell per distinct date, listing "P" or "A" for each scheduled
    /// period, then attended/held, percentage and one cell per exam that has any marks. A period
    /// counts as attended when no matching row exists in the absence table.
    /// </summary>
    public string ShowStudentAcadamicRegister(string RollNo, int Section, int Course, string CourseName, int Branch, string BranchName, int Semester, string SemesterName, string StudentName, bool AllowPrint, string FromDate, string ToDate)
    {
        
        StringBuilder sb1 = new StringBuilder(); // heading will be stored here.

        objDal = new NsCAPDAL.CAPAdminDAL();
        DataSet dsAcadamicCalander = objDal.GetAcademicCalanderDetails_StudentWise(RollNo, Section, Course, Branch, Semester, FromDate, ToDate);
        // At least six tables are needed; extra tables are ignored.
        if (dsAcadamicCalander != null && dsAcadamicCalander.Tables.Count >= 6)
        {
            DataTable dtStudentInfo = dsAcadamicCalander.Tables[0];
            DataTable dtAttendanceInfo = dsAcadamicCalander.Tables[1];
            DataTable dtDatesSubjectInfo = dsAcadamicCalander.Tables[2];
            DataTable dtExamsInfo = dsAcadamicCalander.Tables[3];
            DataTable dtMarksInfo=dsAcadamicCalander.Tables[4];
            DataTable dtSubjectsInfo = dsAcadamicCalander.Tables[5];
            // Rows[0] throws when the student-info table is empty.
            DataRow drStudentInfo = dtStudentInfo.Rows[0];

            // The outer div scrolls horizontally because the grid grows one column per date.
            sb1.Append("<div style='width:1000px;overflow-x:scroll'>");
            sb1.Append("<div id='tblReport' style='background-color:White'>"); // Report starts here
            sb1.Append("<center>"); // Results are in table format
            sb1.Append("<table width='95%' cellpadding='2' cellspacing='0'>"); // Results are in table format
            sb1.Append("<tr><td colspan='2'>" + ReportHead("ACADEMIC REGISTER") + "</td></tr>"); // print report heading.
            sb1.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Roll.No</td><td align='left' class='reportData2'>:&nbsp;" + HttpUtility.HtmlEncode(drStudentInfo["RollNo"].ToString()) + "</td></tr>");
            sb1.Append("<tr><td align='right' class='reportHeading2'>Student Name</td><td align='left' class='reportData2'>:&nbsp;" + HttpUtility.HtmlEncode(StudentName) + "</td></tr>");
            sb1.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td align='left' class='reportData2'>:&nbsp;" + HttpUtility.HtmlEncode(SemesterName) + "</td></tr>");
            // The branch line appears only when a branch name is supplied.
            if (BranchName != string.Empty) // if not branch/course wise
            {
                sb1.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td align='left' class='reportData2'>:&nbsp;" + HttpUtility.HtmlEncode(BranchName) + "</td></tr>");                
            }
            sb1.Append("<tr><td colspan='2'><table width='100%' cellpadding='2' cellspacing='0'>");
            
            DataView dvDistinctDates = dtDatesSubjectInfo.DefaultView;
            // One column per distinct DOA value, in the order the dates first appear in the
            // schedule table.
            DataTable dtDistinctDates = dvDistinctDates.ToTable(true,new string[]{"DOA"});
            sb1.Append("<tr class='reportHeading2WithBackground'>");
            sb1.Append("<td class='cellBorder'>Sl.No</td><td class='cellBorder' align='left'>Subject</td>");
            DataRow[] drMarks = null;
            foreach (DataRow drDistinctDate in dtDistinctDates.Rows)
            {
                // The heading keeps only the first five characters of the date text, and Substring
                // throws if the text is shorter.
                sb1.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drDistinctDate["DOA"].ToString().Substring(0,5)) + "</td>");
            }
            sb1.Append("<td class='cellBorder'>Atted/Held</td><td class='cellBorder'>%</td>");
            // exmHasMarks[i] is true when exam i (in dtExamsInfo row order) has at least one marks
            // row for any subject; the subject loop reuses it so each row has exactly the exam
            // cells the heading has.
            bool[] exmHasMarks=new bool[dtExamsInfo.Rows.Count];
            int indexedId=0;
            foreach (DataRow drExmInfo in dtExamsInfo.Rows)
            {
                drMarks = dtMarksInfo.Select("ExamId=" + drExmInfo["ExamId"].ToString());
                if (drMarks.Length > 0)
                {
                    sb1.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drExmInfo["ExamName"].ToString()) + "</td>");
                    exmHasMarks[indexedId] = true;
                }
                else                
                    exmHasMarks[indexedId]=false;
                indexedId++;
            }

            sb1.Append("</tr>");

            int SlNumber = 1;
            foreach (DataRow drSubject in dtSubjectsInfo.Rows)
            {
                double totalPeriods = 0;
                double attendedPeriods = 0;
                // The subject short form is also set as the row's tooltip.
                sb1.Append("<tr title='"+HttpUtility.HtmlAttributeEncode(drSubject["ShortForm"].ToString())+"'>");
                sb1.Append("<td class='cellBorder'>"+SlNumber+"</td>");
                sb1.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drSubject["ShortForm"].ToString()) + "</td>");
                foreach (DataRow drDate in dtDistinctDates.Rows)
                {
                    // All schedule rows for this subject on this date; a subject taught in several
                    // periods that day gives several rows.
                    DataRow[] drTempSubDates = dtDatesSubjectInfo.Select("DOA='" + drDate["DOA"].ToString() + "' And SubjectId=" + drSubject["SubjectId"].ToString());
                    sb1.Append("<td class='cellBorder'>");
                    if (drTempSubDates.Length > 0) // Subject was there on date
                    {
                        foreach(DataRow drTemp1 in drTempSubDates) // for each Subject-Date combination we loop through it for all periods
                        {
                            // Held periods are weighted by NoOfPeriods; a schedule row with
                            // NoOfPeriods 2 adds 2 to held and, when present, 2 to attended.
                            totalPeriods += Convert.ToDouble(drTemp1["NoOfPeriods"]);
                            // Absences are matched on date, subject and PeriodNo, so an absence in
                            // one period does not affect the subject's other periods that day.
                            DataRow[] drAbsRows=dtAttendanceInfo.Select("DOA='" + drDate["DOA"].ToString() + "'  And SubjectId=" + drSubject["SubjectId"].ToString() + " And PeriodNo=" + drTemp1["PeriodNo"].ToString());
                            // if not found in absent list then it is present.
                            if (drAbsRows.Length == 0) // if not found in Absent table, mark present.                            
                            {
                                sb1.Append("P&nbsp;");
                                attendedPeriods += Convert.ToDouble(drTemp1["NoOfPeriods"]);

                            }
                            else // if found in absent table show absent.
                            {
                                // An absent period adds nothing to attended.
                                sb1.Append("A&nbsp;");                                
                            }                            
                        }                        
                    }
                    else // if no class was not scheduled that day.                    
                        sb1.Append("-");                    
                    // A date without this subject shows "-" and adds nothing to either count.
                    sb1.Append("</td>");
                }
                double attendancePercent=0;
                // With no scheduled periods the percentage stays 0.
                if (totalPeriods > 0) attendancePercent = (attendedPeriods / totalPeriods) * 100;
                // Shown as attended/held, for example "7/8".
                sb1.Append("<td class='cellBorder'>" + attendedPeriods + "/" + totalPeriods + "</td>");
                // The "#.00" format gives 87.50 for 7 of 8, and ".00" for zero because "#" drops a
                // zero integer part.
                sb1.Append("<td class='cellBorder'>" + attendancePercent.ToString("#.00") + "</td>");                
                // Restarts the exam index so cells follow the same exam order as the heading.
                indexedId = 0;
                foreach (DataRow drExmInfo in dtExamsInfo.Rows)
                {
                    if (exmHasMarks[indexedId])
                    {
                        sb1.Append("<td class='cellBorder'>&nbsp;");
                        // The else pairs with the inner if: a marks row of -1 shows "A", any other
                        // value its text, and with no marks row the cell keeps only its leading
                        // space.
                        drMarks = dtMarksInfo.Select("ExamId=" + drExmInfo["ExamId"].ToString() + " And SubjectId=" + drSubject["SubjectId"].ToString());
                        if (drMarks.Length > 0)                        
                            if(drMarks[0]["Marks"].ToString()=="-1")
                            sb1.Append("A");
                        else
                            sb1.Append(HttpUtility.HtmlEncode(drMarks[0]["Marks"].ToString()));
                        sb1.Append("</td>");
                    }
                    indexedId++;
                }
                sb1.Append("</tr>");
                SlNumber++;
            }
            sb1.Append("</table></td></tr>");
            sb1.Append("</table>");
            sb1.Append("</center>");
            sb1.Append("</div>");
            sb1.Append("</div>");
            // Printing is always allowed here; the script string clears #divAttendance and calls
            // ResizeIFrame.
            sb1.Append("<br/>" + AppendUtilityButtons(true, "$('#divAttendance').html('');ResizeIFrame();"));                              
        }
        else
        {
            // Written for a null set or one with fewer than six tables.
            sb1.Append("<span class='style24'>Sorry, Invalid roll.no/database error..");
        }
        // Returns the whole report markup, or the message, as one string.
        return sb1.ToString();
    }
}
#endregion
