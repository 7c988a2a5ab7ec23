/*
 * Builds per-student attendance summaries and HTML internal-marks reports for one course, branch,
 * semester and section, from data sets returned by CAPAdminDAL. Each attendance method fetches a
 * three-table set and returns a DataTable of days held, days attended and percent for each
 * student. The _Old attendance method checks absence marks day by day from the join date on, while
 * the other sums NoOfPeriods by batch. ShowSemesterInternalMarks_Old fetches a five-table marks
 * set, works out each student's grand total and renders a single table with one column per subject
 * and exam; when the set lists electives, it passes the same data set to
 * ShowSemesterInternalMarks_Elective_Old, which renders one nested table per elective. Exam ids
 * and names arrive as parallel lists, comma-separated and pipe-separated, and are matched by
 * position; the objDal member is reassigned with a new DAL instance on each call.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using NsCAPDAL;

/// <summary>
/// Summary description for General
/// </summary>
public partial class General
{

    #region Attendance

    /// <summary>
    /// Day-wise attendance summary of the students
    /// </summary>
    /// <param name="CourseId">Course id</param>
    /// <param name="BranchId">Branch id</param>
    /// <param name="SemesterId">Semester id</param>
    /// <param name="Section">Section</param>
    /// <param name="FromDate">From date</param>
    /// <param name="ToDate">To date</param>
    /// <param name="ErrorMsg">Error message</param>
    /// <returns>Days held, days attended and percent of each student</returns>
    public DataTable GetGeneralAttendanceData_Old(int CourseId, int BranchId,
        int SemesterId, int Section, string FromDate, string ToDate, out string ErrorMsg)
    {
        // ErrorMsg is set only when the data set is null or has fewer than three tables; in that
        // case the empty six-column table is still returned rather than null.
        ErrorMsg = string.Empty;

        // The result schema is built before any data is read, so callers get the same columns on
        // success and on error.
        DataTable objAttendanceDT = new DataTable();
        objAttendanceDT.Columns.Add("StudentId", typeof(int));
        objAttendanceDT.Columns.Add("RollNo", typeof(String));
        objAttendanceDT.Columns.Add("StudentName", typeof(String));
        objAttendanceDT.Columns.Add("DaysHeld", typeof(int));
        objAttendanceDT.Columns.Add("DaysAttended", typeof(int));
        objAttendanceDT.Columns.Add("Percent", typeof(double));

        objDal = new CAPAdminDAL();

        // Table 0 is read as one row per day held, with DOAttendance, DOA and the columns from
        // index 2 on; table 1 as each student's entries keyed by RollNo and DOA; table 2 as the
        // student list with StudentId, RollNo, StudentName and JoinDate.
        DataSet objGenAttendanceDS = objDal.GetStudentsDayAttendance(CourseId,
            BranchId, SemesterId, Section, FromDate, ToDate);

        if (objGenAttendanceDS != null && objGenAttendanceDS.Tables.Count >= 3)
        {
            DataTable objAttendanceDetailDT = objGenAttendanceDS.Tables[0];
            DataTable objAttendances = objGenAttendanceDS.Tables[1];
            DataTable objStudents = objGenAttendanceDS.Tables[2];
            // noOfRows is the days-held count for a student without a join date; noOfCols bounds
            // the column scan for each day.
            int noOfRows = objAttendanceDetailDT.Rows.Count;
            int noOfCols = objAttendanceDetailDT.Columns.Count;
            DataRow objAttendanceDR = null;
            DataRow[] studentDRs = null;
            double noOfDaysHeld = 0;
            int noOfDaysAttended = 0;
            bool flag = false;
            DataRow[] drDetails = null;
            double percent = 0;
            // Each student
            foreach (DataRow dr in objStudents.Rows)
            {
                objAttendanceDR = objAttendanceDT.NewRow();
                objAttendanceDR["StudentId"] = dr["StudentId"];
                objAttendanceDR["RollNo"] = dr["RollNo"];
                objAttendanceDR["StudentName"] = dr["StudentName"];

                // These variables live outside the loop, so they are reset for every student
                // before they are used.
                studentDRs = null;
                noOfDaysHeld = 0;
                if (dr["JoinDate"] != DBNull.Value)
                {
                    // The join date is written with the invariant culture as MM/dd/yyyy HH:mm:ss
                    // between # marks, the date literal form that DataTable expressions accept, so
                    // the filter does not depend on the server culture. Only days on or after
                    // joining count as held. For example, a join date of 15 July keeps a 1 August
                    // row and drops a 10 July row.
                    studentDRs = objAttendanceDetailDT.Select("DOAttendance>=#" + Convert.ToDateTime(dr["JoinDate"]).ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "#");
                    noOfDaysHeld = studentDRs.Length;
                }
                else
                {
                    // Without a join date, every day row counts as held, while the loop below
                    // walks only the rows whose DOAttendance is set.
                    noOfDaysHeld = noOfRows;
                    studentDRs = objAttendanceDetailDT.Select("DOAttendance Is Not Null");
                }

                // >= DOJ
                noOfDaysAttended = 0;
                foreach (DataRow drAttendance in studentDRs)
                {
                    // A day starts as attended; only the checks below can clear the flag.
                    flag = true;
                    // DOA is compared as text, so both tables must render the date the same way
                    // through ToString. The roll number is placed inside quotes as it stands.
                    drDetails = objAttendances.Select("RollNo='" + dr["RollNo"].ToString() +
                        "' And DOA='" + drAttendance["DOA"].ToString() + "'");

                    // get student's attendance info
                    if (drDetails.Length > 0)
                    {
                        // Columns 0 and 1 of the day table are skipped. Day column col is paired
                        // with column col+1 of the student's row, so the student table is read as
                        // shifted one column to the right of the day table.
                        for (int col = 2; col < noOfCols; col++)
                        {
                            // A column is ignored when the day table has null or "-" in it.
                            // Otherwise an "A" in the student's matching column marks the whole
                            // day absent, even when every other column is present.
                            if (drAttendance[col] != DBNull.Value
                                && drAttendance[col].ToString() != "-"
                                && drDetails[0][col + 1].ToString() == "A")
                            {
                                flag = false;
                            }
                        }
                    }
                    else
                    {
                        // When the student has no entry for that day, the day counts as absent.
                        flag = false;
                    }

                    if (flag)
                    {
                        noOfDaysAttended++;
                    }
                }

                percent = 0;
                if (noOfDaysHeld > 0)
                {
                    // noOfDaysHeld is a double, so the division is floating point. For example, 18
                    // attended out of 20 held gives 90.0. With zero days held, percent stays 0
                    // instead of dividing by zero.
                    percent = (noOfDaysAttended / noOfDaysHeld) * 100;
                }
                objAttendanceDR["DaysHeld"] = noOfDaysHeld;
                objAttendanceDR["DaysAttended"] = noOfDaysAttended;
                objAttendanceDR["Percent"] = percent;
                objAttendanceDT.Rows.Add(objAttendanceDR);
            }
        }
        else
        {
            ErrorMsg = "Sorry, database  error !";
        }

        return objAttendanceDT;
    }

    /// <summary>
    /// Period-based attendance summary with the same parameters, result columns and error handling
    /// as GetGeneralAttendanceData_Old, except that it counts NoOfPeriods by batch rather than
    /// whole days.
    /// </summary>
    public DataTable GetGeneralAttendanceData(int CourseId, int BranchId,
        int SemesterId, int Section, string FromDate, string ToDate, out string ErrorMsg)
    {
        ErrorMsg = string.Empty;

        DataTable objAttendanceDT = new DataTable();
        objAttendanceDT.Columns.Add("StudentId", typeof(int));
        objAttendanceDT.Columns.Add("RollNo", typeof(String));
        objAttendanceDT.Columns.Add("StudentName", typeof(String));
        objAttendanceDT.Columns.Add("DaysHeld", typeof(int));
        objAttendanceDT.Columns.Add("DaysAttended", typeof(int));
        objAttendanceDT.Columns.Add("Percent", typeof(double));

        objDal = new CAPAdminDAL();

        DataSet objGenAttendanceDS = objDal.GetStudentsDayAttendance(CourseId,
            BranchId, SemesterId, Section, FromDate, ToDate);

        if (objGenAttendanceDS != null && objGenAttendanceDS.Tables.Count >= 3)
        {
            DataTable objAttendanceDetailDT = objGenAttendanceDS.Tables[0];
            DataTable objAttendances = objGenAttendanceDS.Tables[1];
            DataTable objStudents = objGenAttendanceDS.Tables[2];

            // Get distinct
            DataTable dt = objAttendanceDetailDT.DefaultView.ToTable(true, "DOA");
            int noOfRows = dt.Rows.Count;
            int noOfCols = objAttendanceDetailDT.Columns.Count;

            DataRow objAttendanceDR = null;
            DataRow[] studentDRs = null;
            double noOfDaysHeld = 0;
            // objCount receives the Compute results. Sum over rows that match nothing gives
            // DBNull, and the checks below turn that into zero.
            object objCount = null;

            double noOfDaysAttended = 0;

            double percent = 0;

            // Each student
            foreach (DataRow dr in objStudents.Rows)
            {
                objAttendanceDR = objAttendanceDT.NewRow();
                objAttendanceDR["StudentId"] = dr["StudentId"];
                objAttendanceDR["RollNo"] = dr["RollNo"];
                objAttendanceDR["StudentName"] = dr["StudentName"];

                noOfDaysHeld = 0;
                objCount = null;
                if (dr["JoinDate"] != DBNull.Value)
                {
                    // Periods held are summed over rows whose BatchId is 0, which count for every
                    // student, plus the rows for the student's own batch. Both branches apply the
                    // same filter, so JoinDate does not change the result.
                    objCount = objAttendanceDetailDT.Compute("Sum(NoOfPeriods)", "(BatchId=0 Or BatchId=" + dr["BatchId"].ToString() + ")");
                }
                else
                {
                    objCount = objAttendanceDetailDT.Compute("Sum(NoOfPeriods)", "(BatchId=0 Or BatchId=" + dr["BatchId"].ToString() + ")");
                }
                // No matching rows leaves the held count at 0, so the percent below also stays 0.
                if(objCount!=null && objCount!=DBNull.Value)
                {
                    noOfDaysHeld = Convert.ToDouble(objCount);
                }

                noOfDaysAttended = 0;
                // Sums NoOfPeriods in table 1 for this student under the same batch filter. The
                // value is then subtracted from the periods held, so each table 1 row counts as
                // periods not attended.
                objCount = objAttendances.Compute("Sum(NoOfPeriods)", "StudentId=" + dr["StudentId"].ToString() + " And (BatchId=0 Or BatchId=" + dr["BatchId"].ToString() + ")");
                if (objCount != null && objCount != DBNull.Value)
                {
                    // Convert.ToInt16 keeps the sum within the Int16 range; a larger sum throws
                    // OverflowException.
                    noOfDaysAttended = Convert.ToInt16(objCount);
                }
                // Example: 40 periods held and 6 in table 1 give 34 attended, and 34 / 40 * 100
                // gives 85 percent.
                noOfDaysAttended = noOfDaysHeld - noOfDaysAttended;
                percent = 0;
                if (noOfDaysHeld > 0)
                {
                    // Both operands are doubles, so there is no integer truncation; the zero check
                    // above prevents division by zero.
                    percent = (noOfDaysAttended / noOfDaysHeld) * 100;
                }
                objAttendanceDR["DaysHeld"] = noOfDaysHeld;
                objAttendanceDR["DaysAttended"] = noOfDaysAttended;
                objAttendanceDR["Percent"] = percent;
                objAttendanceDT.Rows.Add(objAttendanceDR);
            }
        }
        else
        {
            ErrorMsg = "Sorry, database  error !";
        }

        return objAttendanceDT;
    }
    #endregion Attendance
        /// <summary>
    /// Semester internal marks
    /// </summary>
    /// <param name="CourseId">Course Id</param>
    /// <param name="BranchId">Branch Id</param>
    /// <param name="SemesterId">Semester Id</param>
    /// <param name="Section">Section</param>
    /// <param name="ExamIds">Exam ids</param>
    /// <param name="ExamNames">Exam Names</param>
    /// <param name="Course">Course name</param>
    /// <param name="Branch">Branch name</param>
    /// <param name="Semester">Semester name</param>
    /// <param name="IsShowName">True - Show name, False - Hide name</param>
    /// <param name="SortingOrder">Eg: "" - Roll.No, DESC - Rank</param>
    /// <returns>String contains Table</returns>
    public string ShowSemesterInternalMarks_Old(int CourseId, int BranchId,
        int SemesterId, int Section, string ExamIds, string ExamNames,
        string Course, string Branch, string Semester,
        bool IsShowName, string SortingOrder)
    {
        // The HTML is built up here, and every path returns a string: either the report or a short
        // message span.
        StringBuilder strHTML = new StringBuilder();
        objDal = new CAPAdminDAL();
        DataSet DsTables = objDal.GetInternalMarks(CourseId, BranchId, SemesterId, Section,
            ExamIds, 0);

        // At least five tables are required; tables 0, 1, 3 and 4 are read, and table 2 is not
        // used.
        if (DsTables != null && DsTables.Tables.Count >= 5)
        {
            // split exams
            string[] arrExams = ExamIds.Split(',');
            // ExamIds is split on commas and ExamNames on pipes, and index i of each refers to the
            // same exam. For example, "3,5" goes with "Test 1|Test 2". The exam count comes from
            // the ids, so having fewer names than ids makes arrExamNames[i] throw
            // IndexOutOfRangeException.
            string[] arrExamNames = ExamNames.Split('|');
            int noOfExams = arrExams.Length;

            // Table 0 lists subjects with ShortForm, SubjectType and ElectiveId. Table 1 has one
            // row per student. Table 3 has one row per student per exam, with a column named after
            // each subject's ShortForm. Table 4 lists electives.
            DataTable dtSubjects = DsTables.Tables[0];
            DataTable dtMarks = DsTables.Tables[1];
            DataTable dtAllMarks = DsTables.Tables[3];
            DataTable dtElective = DsTables.Tables[4];

            // Exams conducted exists
            if (dtAllMarks.Rows.Count > 0)
            {
                // Add Column
                dtMarks.Columns.Add("TotalMarks", typeof(double));

                // When there are no electives, one combined table is rendered here. The TotalMarks
                // column has already been added to table 1 before this branch, so it is present in
                // both cases.
                if (dtElective.Rows.Count == 0)
                {
                    // Theory ('T') subjects are always shown. Lab ('L') subjects are shown only if
                    // table 3 holds at least one mark for them in any row.
                    DataRow[] drsTheory = dtSubjects.Select("SubjectType='T'");
                    DataRow[] drsLab = dtSubjects.Select("SubjectType='L'");
                    // dtTemp fixes the subject order used for the totals, the cell map and the
                    // student rows: all theory subjects first, then the labs that have marks. The
                    // header loops further down follow the same order, so the cells line up with
                    // their headings.
                    DataTable dtTemp = new DataTable();
                    dtTemp.Columns.Add("ShortName", System.Type.GetType("System.String"));
                    dtTemp.Columns.Add("SubjectType", System.Type.GetType("System.Char"));
                    DataRow objTempDR = null;
                    foreach (DataRow dr in drsTheory)
                    {
                        objTempDR = dtTemp.NewRow();
                        objTempDR["ShortName"] = dr["ShortForm"].ToString();
                        objTempDR["SubjectType"] = 'T';
                        dtTemp.Rows.Add(objTempDR);
                    }
                    string shortName = "";
                    foreach (DataRow dr in drsLab)
                    {
                        shortName = dr["ShortForm"].ToString();
                        // The short name is wrapped in brackets so that names with spaces or
                        // symbols still parse as column references. A short name with no matching
                        // column in table 3 makes Select throw.
                        DataRow[] drsTemp = dtAllMarks.Select("[" + shortName + "] Is Not Null");
                        if (drsTemp.Length > 0)
                        {
                            int subExams = 0;
                            for (int i = 0; i < noOfExams; i++)
                            {
                                drsTemp = dtAllMarks.Select("[" + shortName +
                                    "] Is Not Null And ExamId=" + arrExams[i]);
                                if (drsTemp.Length > 0)
                                {
                                    subExams++;
                                }
                            }
                            objTempDR = dtTemp.NewRow();
                            objTempDR["ShortName"] = shortName;
                            objTempDR["SubjectType"] = 'L';
                            dtTemp.Rows.Add(objTempDR);
                        }
                    }

                    // Calculate ToatlMarks 
                    double totalMarks = 0.0;
                    string rollNo = "";
                    bool flag = false;
                    int index = 0;
                    // Grand totals are computed before any rendering so that the student rows can
                    // later be sorted by them.
                    foreach (DataRow dr in dtMarks.Rows)
                    {
                        totalMarks = 0;

                        rollNo = dr["RollNo"].ToString();

                        // each student's each marks
                        DataRow[][] drMarks = new DataRow[noOfExams][];
                        // One Select per exam: drMarks[i] holds the student's rows for exam i, and
                        // only the first row, if there is one, is read.
                        for (int i = 0; i < noOfExams; i++)
                        {
                            drMarks[i] = dtAllMarks.Select("RollNo='" + rollNo +
                                "' And ExamId=" + arrExams[i]);
                        }
                        index = 0;
                        foreach (DataRow drSubject in dtTemp.Rows)
                        {
                            shortName = drSubject["ShortName"].ToString();
                            flag = false;
                            for (int i = 0; i < noOfExams; i++)
                            {
                                DataRow[] drsTemp = drMarks[i];
                                if (drsTemp.Length > 0)
                                {
                                    if (drsTemp[0][shortName] != DBNull.Value)
                                    {
                                        // Convert.ToByte throws for values outside 0–255. Values
                                        // of 250 and above are left out of every total and are
                                        // later shown as "A".
                                        int mark = Convert.ToByte(drsTemp[0][shortName]);
                                        if (mark < 250)
                                        {
                                            totalMarks += mark;
                                        }
                                    }
                                }
                            }
                            index++;
                        }
                        // Example: marks of 18 and 20 in two exams, plus 250 in a lab, give a
                        // TotalMarks of 38.
                        dr["TotalMarks"] = totalMarks;
                    }
                    // AcceptChanges commits the new TotalMarks values, so table 1 no longer
                    // carries pending row edits.
                    dtMarks.AcceptChanges();

                    // The name column is always emitted and only hidden with an inline style, so
                    // the header and data rows keep the same column count either way.
                    string visible = IsShowName ? "" : " style='display:none'";
                    //// Construct Table /////////////////////////////////////////////
                    // Start Scroll
                    strHTML.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:800px'>");
                    // An outer one-column table holds the heading row and a nested details table.
                    strHTML.Append("<table width='98%' cellspacing='0' cellpadding='2' border='1' " +
                        "style='border-collapse:collapse;border-color:Black'>");

                    // Report Head
                    string reportHead = Course + ", " + Semester + " " +
                        ((Branch != "") ? ", " + Branch : "") + " INTERNAL MARKS " +
                        ((noOfExams > 1) ? " - " + ExamNames : "");
                    // The heading reads Course, Semester and an optional Branch, then INTERNAL
                    // MARKS and, when more than one exam is chosen, the raw ExamNames string
                    // including its pipes. The whole heading is upper-cased before it is passed to
                    // ReportHead.
                    strHTML.Append("<tr><td>" + ReportHead(reportHead.ToUpper()) + "</td></tr>");

                    // subjects outer
                    strHTML.Append("<tr><td><table width='100%' cellpadding='2' cellspacing='0' border='0' id='tblDetails'>");

                    // Mark the table head - subject name
                    strHTML.Append("<tr class='reportHeading2WithBackground' align='left'><td class='cellBorder'>Sl.No" +
                        "</td><td class='cellBorder'>Roll.No</td><td " + visible + " class='cellBorder'>Student Name</td>");
                    // Each theory heading spans one column per exam, because theory cells exist
                    // for every exam.
                    foreach (DataRow dr in drsTheory)
                    {
                        strHTML.Append("<td colspan='" + noOfExams +
                            "' align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortForm"].ToString()) + "</td>");
                    }
                    // The lab header repeats the mark checks so that each lab's colspan equals the
                    // number of chosen exams that have marks for it. A lab whose marks are only
                    // under other exam ids still gets a width of 1.
                    foreach (DataRow dr in drsLab)
                    {
                        shortName = dr["ShortForm"].ToString();
                        DataRow[] drsTemp = dtAllMarks.Select("[" + shortName + "] Is Not Null");
                        if (drsTemp.Length > 0)
                        {
                            int subExams = 0;
                            for (int i = 0; i < noOfExams; i++)
                            {
                                drsTemp = dtAllMarks.Select("[" + shortName +
                                    "] Is Not Null And ExamId=" + arrExams[i]);
                                if (drsTemp.Length > 0)
                                {
                                    subExams++;
                                }
                            }
                            subExams = (subExams == 0) ? 1 : subExams;
                            strHTML.Append("<td colspan='" + subExams +
                                "' align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortForm"].ToString()) + "</td>");
                        }
                    }

                    // Total column
                    strHTML.Append("<td class='cellBorder' colspan='" + noOfExams + "' align='center' >Total</td>");

                    // Gr.Total is added only for more than one exam; with a single exam, the one
                    // Total column already holds the whole sum.
                    if (noOfExams > 1)
                    {
                        strHTML.Append("<td class='cellBorder' align='center'>Gr.Total</td>");
                    }
                    strHTML.Append("</tr>");

                    // See where table cell are exists. T - exist
                    bool[,] isCellExists = new bool[dtTemp.Rows.Count, arrExams.Length];

                    // The second header row, with exam names under each subject, appears only when
                    // there are several exams. Its three leading cells sit under Sl.No, Roll.No
                    // and the name.
                    if (noOfExams > 1)
                    {
                        strHTML.Append("<tr class='reportHeading2WithBackground'><td class='cellBorder'></td><td></td><td " + visible + "></td>");
                    }

                    // isCellExists[subject, exam], indexed in dtTemp order, records which exam
                    // columns each subject gets: theory subjects always, labs only where table 3
                    // has a mark for that exam. The student rows read this map so that their cells
                    // match the header.
                    index = 0;
                    foreach (DataRow drSubject in dtTemp.Rows)
                    {
                        for (int i = 0; i < noOfExams; i++)
                        {
                            DataRow[] drsTemp = dtAllMarks.Select("[" + drSubject["ShortName"].ToString() +
                                "] Is Not Null And ExamId=" + arrExams[i]);
                            if (drsTemp.Length > 0
                                || drSubject["SubjectType"].ToString() == "T")
                            {
                                isCellExists[index, i] = true;
                                // Exam name
                                if (noOfExams > 1)
                                {
                                    strHTML.Append("<td align='center' style='white-space:nowrap' class='cellBorder'>"
                                        + arrExamNames[i] + "</td>");
                                }
                            }
                            else
                            {
                                isCellExists[index, i] = false;
                            }
                        }
                        index++;
                    }
                    if (noOfExams > 1)
                    {
                        // The exam names are repeated under the Total columns, followed by a blank
                        // cell under Gr.Total.
                        for (int i = 0; i < noOfExams; i++)
                        {
                            strHTML.Append("<td class='cellBorder'>" + arrExamNames[i] + "</td>");
                        }
                        strHTML.Append("<td class='cellBorder'>" + "&nbsp;" + "</td>");
                        strHTML.Append("</tr>");
                    }

                    // Student rows
                    // Sorting order
                    DataRow[] drEach = null;
                    // SortingOrder is appended to "TotalMarks " as a sort expression; for example,
                    // "DESC" lists the highest totals first. An empty value applies no sort. The
                    // RollNo<>'' filter drops rows that have an empty roll number.
                    if (SortingOrder != "")
                    {
                        drEach = dtMarks.Select("RollNo<>''", ("TotalMarks " + SortingOrder));
                    }
                    else
                    {
                        drEach = dtMarks.Select("RollNo<>''");
                    }

                    // count numbers the rows in display order, so with DESC it serves as the rank.
                    int count = 1;

                    // Traverse students
                    foreach (DataRow dr in drEach)
                    {
                        rollNo = dr["RollNo"].ToString();

                        strHTML.Append("<tr align='left'>" +
                            "<td class='cellBorder'>" + count + "</td><td class='cellBorder'>" + rollNo + "</td>"
                            + "<td " + visible + " class='cellBorder'>" + dr["StudentName"].ToString() + "</td>");

                        // each student's each marks
                        DataRow[][] drMarks = new DataRow[noOfExams][];

                        // examTotals adds only the marks actually shown, separately for each exam,
                        // and feeds the Total columns; the grand total comes from the precomputed
                        // TotalMarks.
                        int[] examTotals = new int[noOfExams];
                        DataRow[] drDetails = null;

                        for (int i = 0; i < noOfExams; i++)
                        {
                            drMarks[i] = dtAllMarks.Select("RollNo='" + rollNo +
                                "' And ExamId=" + arrExams[i]);
                        }
                        index = 0;
                        foreach (DataRow drSubject in dtTemp.Rows)
                        {
                            shortName = drSubject["ShortName"].ToString();
                            flag = false;
                            for (int i = 0; i < noOfExams; i++)
                            {
                                // A cell is written only where the header created a column. It
                                // shows the mark when it is under 250, "A" for 250 and above, and
                                // a blank for a null mark or a missing row for that exam.
                                if (isCellExists[index, i])
                                {
                                    drDetails = drMarks[i];
                                    if (drDetails.Length > 0)
                                    {
                                        if (drDetails[0][shortName] != DBNull.Value)
                                        {
                                            int mark = Convert.ToByte(drDetails[0][shortName]);
                                            if (mark < 250)
                                            {
                                                strHTML.Append("<td align='center' class='cellBorder'>" + mark + "</td>");
                                                examTotals[i] += mark;
                                            }
                                            else
                                            {
                                                strHTML.Append("<td align='center' class='cellBorder'>" + "A" + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            strHTML.Append("<td class='cellBorder'>" + "&nbsp;" + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        strHTML.Append("<td class='cellBorder'>" + "&nbsp;" + "</td>");
                                    }
                                    // flag records that at least one cell was written for this
                                    // subject.
                                    flag = true;
                                }
                            }
                            // A subject that got no exam cells is filled with one blank cell
                            // spanning noOfExams columns.
                            if (!flag)
                                strHTML.Append("<td colspan='" + noOfExams + "' class='cellBorder'>&nbsp;</td>");

                            index++;
                        }
                        // Total marks
                        for (int i = 0; i < noOfExams; i++)
                        {
                            // Example: marks of 18 and 20 under exam 1 give 38 in that exam's
                            // Total cell.
                            strHTML.Append("<td align='center' class='cellBorder'>" + examTotals[i] + "</td>");
                        }
                        if (noOfExams > 1)
                        {
                            // Gr.Total prints the TotalMarks value computed before rendering. For
                            // example, exam totals of 38 and 41 give 79.
                            strHTML.Append("<td align='center' class='cellBorder'>" + dr["TotalMarks"].ToString() + "</td>");
                        }

                        strHTML.Append("</tr>");

                        count++;
                    }
                    strHTML.Append("</table>");
                    strHTML.Append("</td></tr>");
                    strHTML.Append("</table>");
                    strHTML.Append("</div></center><br/>");

                    // Append Excel and Print buttons                    
                    strHTML.Append(AppendUtilityButtons(true, ""));
                }
                else
                {
                    // When electives exist, the whole data set is rendered by the elective method,
                    // using the same exam lists, name visibility and sort order.
                    strHTML.Append(ShowSemesterInternalMarks_Elective_Old(DsTables,
                        ExamIds, ExamNames, Course, Branch, Semester, IsShowName, SortingOrder));
                }
            }
            // No Exams
            else
            {
                // Table 3 is empty, so there is nothing to report for the chosen exams.
                strHTML.Append("<span class='style24'>No marks entered.</span>");
            }
        }
        else
        {
            // Reached when the DAL returns null or fewer than five tables.
            strHTML.Append("<span class='style24'>Sorry, database error</span>");
        }
        return strHTML.ToString();
    }

    /// <summary>
    /// Semester internal marks -Elective
    /// </summary>
    /// <param name="DsTables">Dataset</param>
    /// <param name="ExamIds">Exam ids</param>
    /// <param name="ExamNames">Exam names</param>
    /// <param name="Course">Course name</param>
    /// <param name="Branch">Branch name</param>
    /// <param name="Semester">Semester name</param>
    /// <param name="IsShowName">True - Show name, False - Hide name</param>
    /// <returns>String contains Table</returns>
    public string ShowSemesterInternalMarks_Elective_Old(DataSet DsTables, string ExamIds, string ExamNames,
        string Course, string Branch, string Semester,
        bool IsShowName, string SortingOrder)
    {
        // Expects the data set fetched by ShowSemesterInternalMarks_Old and reads tables 0, 1, 3
        // and 4 without checking the table count.
        StringBuilder strHTML = new StringBuilder();
        objDal = new CAPAdminDAL();

        string[] arrExams = ExamIds.Split(',');
        // Split exam names
        string[] arrExamNames = ExamNames.Split('|');
        // As in the combined report, ids and names are paired by index, and the exam count comes
        // from the ids.
        int noOfExams = arrExams.Length;

        DataTable dtSubjects = DsTables.Tables[0];
        DataTable dtMarks = DsTables.Tables[1];
        DataTable dtAllMarks = DsTables.Tables[3];
        DataTable dtElective = DsTables.Tables[4];

        // Exams conducted
        if (dtAllMarks.Rows.Count > 0)
        {
            // Theory and lab subjects are shared by every elective; each elective adds its own 'Z'
            // subjects.
            DataRow[] theorySubjects = dtSubjects.Select("SubjectType='T'");
            DataRow[] labSubjects = dtSubjects.Select("SubjectType='L'");
            DataRow[] electiveSubjects = null;
            string visible = IsShowName ? "" : " style='display:none'";
            DataRow objTempDR = null;
            // dtSubject is rebuilt for each elective and fixes that elective's subject order:
            // theory, then the elective's 'Z' subjects, then labs that have marks.
            DataTable dtSubject = new DataTable();
            dtSubject.Columns.Add("ShortName", System.Type.GetType("System.String"));
            dtSubject.Columns.Add("SubjectType", System.Type.GetType("System.Char"));

            //// Construct Table /////////////////////////////////////////////
            // Start Scroll
            strHTML.Append("<center><div id='tblReport' style='background-color:White;overflow-x:scroll;width:800px'>");
            strHTML.Append("<table width='98%' cellpadding='2' cellspacing='0' border='1' " +
                "style='border-collapse:collapse;border-color:Black'>");

            // Report Head
            string reportHead = Course + ", " + Semester + " " +
                ((Branch != "") ? ", " + Branch : "") + " INTERNAL MARKS " + ((noOfExams == 1) ? " - " +
                ExamNames : "");

            // Unlike the combined report, this heading adds ExamNames only when exactly one exam
            // is chosen.
            strHTML.Append("<tr><td>" + ReportHead(reportHead.ToUpper()) + "</td></tr>");

            // subjects
            strHTML.Append("<tr><td><table width='100%'  id='tblDetails'>");


            // Get each elective
            foreach (DataRow electiveDR in dtElective.Rows)
            {
                // Column heads
                dtSubject.Rows.Clear();
                // The rows are cleared first, so each elective starts again from the theory
                // subjects and never carries over the previous elective's subjects.
                foreach (DataRow dr in theorySubjects)
                {
                    objTempDR = dtSubject.NewRow();
                    objTempDR["ShortName"] = dr["ShortForm"].ToString();
                    objTempDR["SubjectType"] = 'T';
                    dtSubject.Rows.Add(objTempDR);
                }
                // Elective subjects are those whose ElectiveId equals this elective's and whose
                // type is 'Z'. The id is inserted without quotes, so it is compared as a number.
                electiveSubjects = dtSubjects.Select("ElectiveId=" + electiveDR["ElectiveId"].ToString() + " And SubjectType='Z'");
                foreach (DataRow dr in electiveSubjects)
                {
                    objTempDR = dtSubject.NewRow();
                    objTempDR["ShortName"] = dr["ShortForm"].ToString();
                    objTempDR["SubjectType"] = 'Z';
                    dtSubject.Rows.Add(objTempDR);
                }
                string shortName = "";
                foreach (DataRow dr in labSubjects)
                {
                    shortName = dr["ShortForm"].ToString();
                    DataRow[] drsTemp = dtAllMarks.Select("[" + shortName + "] Is Not Null");

                    // Same rule as the combined report: a lab gets a column only if table 3 has
                    // any mark for it.
                    if (drsTemp.Length > 0)
                    {
                        int subExams = 0;
                        for (int i = 0; i < noOfExams; i++)
                        {
                            drsTemp = dtAllMarks.Select("[" + shortName +
                                "] Is Not Null And ExamId=" + arrExams[i]);
                            if (drsTemp.Length > 0)
                            {
                                subExams++;
                            }
                        }

                        objTempDR = dtSubject.NewRow();
                        objTempDR["ShortName"] = dr["ShortForm"].ToString();
                        objTempDR["SubjectType"] = 'L';
                        dtSubject.Rows.Add(objTempDR);
                    }
                }

                //// Process For Marks Table ///////////////////////////////////////////////
                // Aaded Total Mark Column
                DataTable dtTemp = new DataTable();
                // dtTemp holds each student's roll number and grand total for this elective only,
                // so sorting and numbering are done within each elective.
                dtTemp.Columns.Add("RollNo", System.Type.GetType("System.String"));
                dtTemp.Columns.Add("TotalMarks", System.Type.GetType("System.Double"));

                // get each student of the elective
                DataRow[] studnetDRs = dtMarks.Select("ElectiveId=" + electiveDR["ElectiveId"].ToString());

                string rollNo = "";
                int index = 0;
                // Only students whose ElectiveId in table 1 matches this elective are listed and
                // totalled under it.
                foreach (DataRow dr in studnetDRs)
                {
                    // The total covers theory, this elective's subjects and labs across all chosen
                    // exams; marks of 250 and above are skipped, as in the combined report.
                    double totalMarks = 0.0;
                    rollNo = dr["RollNo"].ToString();

                    // each student's each marks
                    DataRow[][] drMarks = new DataRow[noOfExams][];
                    for (int i = 0; i < noOfExams; i++)
                    {
                        drMarks[i] = dtAllMarks.Select("RollNo='" + rollNo +
                            "' And ExamId=" + arrExams[i]);
                    }
                    index = 0;
                    foreach (DataRow drSubject in dtSubject.Rows)
                    {
                        shortName = drSubject["ShortName"].ToString();
                        for (int i = 0; i < noOfExams; i++)
                        {
                            DataRow[] drsTemp = drMarks[i];
                            if (drsTemp.Length > 0)
                            {
                                if (drsTemp[0][shortName] != DBNull.Value)
                                {
                                    int mark = Convert.ToByte(drsTemp[0][shortName]);
                                    if (mark < 250)
                                    {
                                        totalMarks += mark;
                                    }
                                }
                            }
                        }
                    }

                    objTempDR = dtTemp.NewRow();
                    objTempDR["RollNo"] = rollNo;
                    objTempDR["TotalMarks"] = totalMarks;
                    dtTemp.Rows.Add(objTempDR);
                }

                // Columns
                strHTML.Append("<tr class='reportHeading2WithBackground'><td align='left' class='cellBorder'>" +
                    electiveDR["ElectiveArea"].ToString() + "</td></tr>");
                // Each elective gets a title row with its ElectiveArea, and a nested table whose
                // id is that same ElectiveArea text.
                strHTML.Append("<tr><td><table width='100%' cellspacing='0' border='1' id='" +
                    electiveDR["ElectiveArea"].ToString() + "'>");
                strHTML.Append("<tr class='reportHeading2WithBackground' align='left'><td class='cellBorder'>Sl.No" +
                    "</td>");
                strHTML.Append("<td class='cellBorder'>Roll.No</td><td " + visible + " class='cellBorder'>Student Name</td>");
                foreach (DataRow dr in theorySubjects)
                {
                    strHTML.Append("<td colspan='" + noOfExams +
                        "' align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortForm"].ToString()) + "</td>");
                }
                // Elective subjects, like theory subjects, span one column per exam.
                foreach (DataRow dr in electiveSubjects)
                {
                    strHTML.Append("<td colspan='" + noOfExams +
                        "' align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortForm"].ToString()) + "</td>");
                }
                foreach (DataRow dr in labSubjects)
                {
                    shortName = dr["ShortForm"].ToString();
                    DataRow[] drsTemp = dtAllMarks.Select("[" + shortName + "] Is Not Null");
                    if (drsTemp.Length > 0)
                    {
                        int subExams = 0;
                        for (int i = 0; i < noOfExams; i++)
                        {
                            drsTemp = dtAllMarks.Select("[" + shortName +
                                "] Is Not Null And ExamId=" + arrExams[i]);
                            if (drsTemp.Length > 0)
                            {
                                subExams++;
                            }
                        }
                        subExams = (subExams == 0) ? 1 : subExams;
                        strHTML.Append("<td colspan='" + subExams +
                            "' align='center' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["ShortForm"].ToString()) + "</td>");
                    }
                }

                // Total column
                strHTML.Append("<td colspan='" + noOfExams + "' class='cellBorder'>Total</td>");

                if (noOfExams > 1)
                {
                    strHTML.Append("<td align='center' class='cellBorder'>Gr.Total</td>");
                }
                strHTML.Append("</tr>");

                // See where table cell are exists. T - exist
                bool[,] isCellExists = new bool[dtSubject.Rows.Count, arrExams.Length];

                // With several exams, a second header row lists the exam names; its three leading
                // cells sit under Sl.No, Roll.No and the name.
                if (noOfExams > 1)
                {
                    strHTML.Append("<tr class='reportHeading2'><td class='cellBorder'></td><td class='cellBorder'></td><td class='cellBorder' " + visible + "></td>");
                }
                // Here theory and 'Z' subjects get a cell for every exam, and labs only for exams
                // where table 3 has marks; the data rows below read this map.
                index = 0;
                foreach (DataRow drSubject in dtSubject.Rows)
                {
                    char type = Convert.ToChar(drSubject["SubjectType"]);
                    for (int i = 0; i < noOfExams; i++)
                    {
                        DataRow[] drsTemp = dtAllMarks.Select("[" + drSubject["ShortName"].ToString() +
                            "] Is Not Null And ExamId=" + arrExams[i]);
                        if (drsTemp.Length > 0 || type == 'T' || type == 'Z')
                        {
                            isCellExists[index, i] = true;

                            // Exam Names
                            if (noOfExams > 1)
                            {
                                strHTML.Append("<td align='center' style='white-space:nowrap' class='cellBorder'>"
                                    + arrExamNames[i] + "</td>");
                            }
                        }
                        else
                        {
                            isCellExists[index, i] = false;
                        }
                    }
                    index++;
                }

                if (noOfExams > 1)
                {
                    for (int i = 0; i < noOfExams; i++)
                    {
                        strHTML.Append("<td class='cellBorder'>" + arrExamNames[i] + "</td>");
                    }
                    strHTML.Append("<td class='cellBorder'>" + "&nbsp;" + "</td>");
                    strHTML.Append("</tr>");
                }

                //// Data ////////////////////////////////////////////
                int count = 1;
                DataRow[] drtemps = null;
                // Sorting uses this elective's totals in dtTemp; with an empty SortingOrder, no
                // sort is applied.
                if (SortingOrder != "")
                {
                    drtemps = dtTemp.Select("RollNo<>''", "TotalMarks " + SortingOrder);
                }
                else
                {
                    drtemps = dtTemp.Select("RollNo<>''");
                }

                // Traverse students
                foreach (DataRow dr in drtemps)
                {
                    // The name is looked up in table 1 by roll number. dtTemp was filled from
                    // table 1, so a matching row is expected there.
                    studnetDRs = dtMarks.Select("RollNo='" + dr["RollNo"].ToString() + "'");
                    rollNo = dr["RollNo"].ToString();
                    strHTML.Append("<tr class='reportData2' align='left'>" +
                        "<td class='cellBorder'>" + count + "</td><td class='cellBorder'>" + rollNo + "</td>");
                    strHTML.Append("<td " + visible + " class='cellBorder'>" + studnetDRs[0]["StudentName"].ToString() + "</td>");

                    // Each student's marks
                    DataRow[][] drMarks = new DataRow[noOfExams][];
                    // totalMarks here is an array of per-exam sums for the Total columns, separate
                    // from the grand total held in dtTemp.
                    int[] totalMarks = new int[noOfExams];
                    for (int i = 0; i < noOfExams; i++)
                    {
                        drMarks[i] = dtAllMarks.Select("RollNo='" + rollNo +
                            "' And ExamId=" + arrExams[i]);
                    }

                    // Reset the values
                    index = 0;
                    foreach (DataRow drSubject in dtSubject.Rows)
                    {
                        shortName = drSubject["ShortName"].ToString();
                        bool flag = false;
                        for (int i = 0; i < noOfExams; i++)
                        {
                            // Cells follow the same rules as the combined report: the mark when
                            // under 250, "A" for 250 and above, and a blank for a null mark or a
                            // missing row.
                            if (isCellExists[index, i])
                            {
                                DataRow[] drsTemp = drMarks[i];
                                if (drsTemp.Length > 0)
                                {
                                    if (drsTemp[0][shortName] != DBNull.Value)
                                    {
                                        int mark = Convert.ToByte(drsTemp[0][shortName]);
                                        if (mark < 250)
                                        {
                                            strHTML.Append("<td align='center' class='cellBorder'>" + mark + "</td>");
                                            totalMarks[i] += mark;
                                        }
                                        else
                                        {
                                            strHTML.Append("<td align='center' class='cellBorder'>" + "A" + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        strHTML.Append("<td class='cellBorder'>" + "&nbsp;" + "</td>");
                                    }
                                }
                                else
                                {
                                    strHTML.Append("<td class='cellBorder'>" + "&nbsp;" + "</td>");
                                }
                                flag = true;
                            }
                        }
                        // A subject with no exam cells gets one blank cell spanning noOfExams
                        // columns.
                        if (!flag)
                            strHTML.Append("<td colspan='" + noOfExams + "' class='cellBorder'>&nbsp;</td>");
                        index++;
                    }

                    for (int i = 0; i < noOfExams; i++)
                    {
                        strHTML.Append("<td align='center' class='cellBorder'>" + totalMarks[i] + "</td>");
                    }
                    if (noOfExams > 1)
                    {
                        // Gr.Total is the value computed for this student in dtTemp before
                        // rendering.
                        strHTML.Append("<td align='center' class='cellBorder'>" + dr["TotalMarks"].ToString() + "</td>");
                    }

                    strHTML.Append("</tr>");
                    // Numbering starts again at 1 for each elective, because count is declared
                    // inside the elective loop.
                    count++;
                }
                strHTML.Append("</table>");
                // elective area outer

                strHTML.Append("</td></tr>");
            }
            strHTML.Append("<tr>&nbsp;<td>");

            // subject outer
            strHTML.Append("</table></td></tr>");
            // These lines close the outer report table and the scrolling container.
            strHTML.Append("</table>");
            strHTML.Append("</div></center><br/>");

            // Append Excel and Print buttons
            strHTML.Append(AppendUtilityButtons(true, ""));
        }
        else
        {
            // Table 3 has no rows, so no elective tables are produced and only this message is
            // returned.
            strHTML.Append("<span class='style24'>No marks entered.</span>");
        }

        return strHTML.ToString();
    }
}
