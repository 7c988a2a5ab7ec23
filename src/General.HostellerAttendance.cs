/*
 * Builds HTML attendance reports for a class and returns them as strings. Each method fetches
 * attendance data and turns it into table rows that show attended counts per subject or in total,
 * plus a percentage. When there is nothing to show it returns a short message span instead. The
 * two older methods assign the shared objDal field a new CAPAdminDAL, load a multi-table DataSet
 * and work out held and attended counts per student and subject themselves. The newer hostel
 * method takes a DataTable already computed by GetClassAttendance and only filters and lays out
 * its rows. Text such as names, roll numbers and headings is HTML-encoded before insertion.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security.Cryptography;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NsCAPDAL;
using System.Net.Mail;
using Newtonsoft.Json;
using AmountInWords;
public partial class General
{
    /// <summary>
    /// Lists hostel students of a class with their attendance. With SubjectWise each row gets one
    /// cell per subject plus a total and a percentage, inside a scrollable table. Without it each
    /// row gets a course column, hostel/room, total and percentage. Held and attended counts are
    /// derived here per student from the DataSet tables.
    /// </summary>
    public string ShowHostlersClassAtendance_Old(int CourseId, int BranchId, int SemesterId, int SectionId, int SubjectId, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowCourseDetails, string CourseName, string Branch, string Semester, string SectionName, bool IncludeReportId, bool ExcludeOtherSubjects, bool SubjectWise, int HostelId)
    {
        StringBuilder sb = new StringBuilder();
        // Dates[0] and Dates[1] are passed to the data layer and later parsed into t1 and t2. An
        // empty Dates[0] also turns off the new-student check further down.
        string[] Dates = CreateDates(FromDate, ToDate);
        DataSet ds = null;
        // objDal is a field, so every call replaces whatever data layer instance the class held
        // before.
        objDal = new NsCAPDAL.CAPAdminDAL();
        // SubjectId 0 fetches every subject of the class; any other value narrows the fetch to
        // that subject. Both results are read the same way below.
        if (SubjectId == 0)
        {
            ds = objDal.GetClassAttendance(CourseId, BranchId,
                                        SemesterId, SectionId,
                                        Dates[0], Dates[1]);
        }
        else
        {
            ds = objDal.GetClassSubjectAttendance(CourseId, BranchId,
                                        SemesterId, SectionId,
                                        Dates[0], Dates[1], SubjectId);
        }
        if (ds != null && ds.Tables.Count >= 4)
        {
            // Tables are read by position, so the result order from the data layer is a
            // precondition. Tables[0] is the subject list (subjecttype, ShortName, SubjectId).
            // Tables[1] has HeldCount per subject and batchid. Tables[2] has per-student HeldCount
            // rows. Tables[3] has the students. Tables[4] has AttendCount per student and subject.
            // Tables[6] has studentid/electiveid pairs.
            DataTable dtSubjectHeld = ds.Tables[0];
            DataTable dtConductedOfOtherStaffs = ds.Tables[1];
            DataTable dtSubjectAttend = ds.Tables[2];
            DataTable dtStudents = ds.Tables[3];
            DataTable dtSubstStudents = ds.Tables[4];
            DataTable dtElectedStudents = ds.Tables[5];
            DataTable dtClassHelds = ds.Tables[6];
            // Any row in Tables[5] turns on the attended\held form for subject and total cells;
            // nothing else in that table is read.
            bool IsBatchExists = dtElectedStudents.Rows.Count > 0 ? true : false;
            if (dtStudents.Rows.Count > 0)
            {
                DateTime t1, t2;
                t1 = new DateTime();
                t2 = new DateTime();
                // t1 and t2 stay at DateTime.MinValue when their string is empty.
                // Convert.ToDateTime throws on a non-empty string it cannot parse.
                if (Dates[0] != string.Empty) t1 = Convert.ToDateTime(Dates[0]);
                if (Dates[1] != string.Empty) t2 = Convert.ToDateTime(Dates[1]);


                DataView view = dtStudents.DefaultView;
                DataTable dtBatch = view.ToTable(true, "BatchId");

                if (SubjectWise)
                {
                    // The scroll div and outer table are opened only in subject-wise mode.
                    // Otherwise the heading, course and student rows are appended as bare tr
                    // elements, with no enclosing table from this method.
                    sb.Append("<center><div  style='width:800px;overflow-x:scroll;background-color:White' " + (IncludeReportId ? "id='tblReport'" : "") + ">");
                    sb.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
                }
                if (IsShowReportHead)
                {
                    //Report Heading
                    sb.Append("<tr><td>");
                    string strReportHead = "ATTENDANCE REPORT";
                    // The period text is added only when FromDate is non-empty; ToDate is printed
                    // as given, even if empty.
                    if (FromDate != "") strReportHead += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                    sb.Append(ReportHead(strReportHead));
                    sb.Append("</td></tr>");
                }
                if (IsShowCourseDetails)
                {
                    sb.Append("<tr><td>");
                    sb.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                    sb.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Course</td>");
                    sb.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                    // Branch and section rows are omitted when their text is empty, while course
                    // and semester rows always appear.
                    if (Branch != "")
                    {
                        sb.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                    }
                    sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                    if (SectionName != "")
                    {
                        sb.Append("<tr><td align='right' class='reportHeading2'>Section</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(SectionName) + "</td></tr>");
                    }
                    sb.Append("</table>");
                    sb.Append("</td></tr>");
                }

                #region Foreach Subject

                DataRow[] drSubjects = null;
                // Subjects of type 'O' are dropped when ExcludeOtherSubjects is set; otherwise
                // every subject with a non-empty type is kept. Sorting by subjecttype descending
                // fixes the column order. The header loop and the per-student loop both walk this
                // same array, which keeps cells aligned with headers.
                if (ExcludeOtherSubjects)
                {
                    drSubjects = dtSubjectHeld.Select("subjecttype<>'O'", "subjecttype desc");
                }
                else
                {
                    drSubjects = dtSubjectHeld.Select("subjecttype<>''", "subjecttype desc");
                }
                int TotalSubjects = drSubjects.Length;
                if (SubjectWise)
                {
                    sb.Append("<tr><td>");
                    sb.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
                    sb.Append("<tr class='reportHeading2WithBackground'>");
                    sb.Append("<td class='cellBorder'>Sl.No</td>");
                    sb.Append("<td align='left' class='cellBorder'>Roll.No</td>");
                    sb.Append("<td align='left' class='cellBorder'>Student Name</td>");
                    sb.Append("<td align='left' class='cellBorder'>Hostel/Room.No</td>");

                    // One header cell per selected subject, labelled by its ShortName.
                    foreach (DataRow drSubject in drSubjects)
                    {
                        sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drSubject["ShortName"].ToString()) + "</td>");

                    }
                    sb.Append("<td class='cellBorder'>TOTAL</td><td class='cellBorder'>%</td>");
                    sb.Append("</tr>");
                }
                int SlNo = 1;
                //Students wise
                DataRow[] drStudents = null;
                // HostelId 0 keeps every student whose roomno is not '-'. Any other value keeps
                // only rows with that hostelid. Both are ordered by roll number.
                if (HostelId == 0)
                {
                    drStudents = dtStudents.Select("roomno<>'-'", "rollno");
                }
                else
                {
                    drStudents = dtStudents.Select("hostelid=" + HostelId, "rollno");
                }
                foreach (DataRow drStud in drStudents)
                {
                    DateTime JoinDate = new DateTime();
                    bool IsNewStudent = false;
                    // A student whose join date is later than both t1 and t2 is treated as new, so
                    // every subject cell and both total cells become '-'. The check is skipped
                    // when there is no from date or the join date is null.
                    if (Dates[0] != string.Empty && drStud["joindate"] != DBNull.Value)
                    {
                        JoinDate = Convert.ToDateTime(drStud["joindate"]);
                        if (JoinDate > t1 && JoinDate > t2) IsNewStudent = true;
                    }
                    sb.Append("<tr class='reportData1'>");
                    sb.Append("<td class='cellBorder'>" + SlNo + "</td>");
                    sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drStud["RollNo"].ToString()) + "</td>");
                    sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drStud["StudentName"].ToString()) + "</td>");
                    //condition clauses for subject wise
                    if (!SubjectWise)
                    {
                        // Without SubjectWise the row carries a course name column and no subject
                        // cells, though the subject loop still runs to build the totals.
                        sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(CourseName) + "</td>");
                    }
                    sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drStud["hostelname"].ToString()) + "/" + HttpUtility.HtmlEncode(drStud["roomno"].ToString()) + "</td>");
                    // Any row for the student in Tables[2] marks them as having their own held
                    // counts. Those then take priority over the shared counts in Tables[1].
                    DataRow[] drStudClassHelds = dtSubjectAttend.Select("StudentId=" + drStud["StudentId"].ToString());
                    double StudentsubjectHelds = 0;
                    bool IsSubstitudeExists = drStudClassHelds.Length > 0 ? true : false;
                    double StudentsubjectAttends = 0;
                    foreach (DataRow drRow in drSubjects)
                    {
                        if (!IsNewStudent)
                        {
                            // Convert.ToChar needs subjecttype to be a single character. 'Z'
                            // subjects count only for students paired with them in Tables[6].
                            char SubjectType = Convert.ToChar(drRow["subjecttype"]);
                            if (IsSubstitudeExists)
                            {
                                // drStudClassHelds is narrowed afresh to this student and subject
                                // on each pass, so an earlier subject's result is never reused.
                                drStudClassHelds = dtSubjectAttend.Select("StudentId=" + drStud["StudentId"].ToString()
                                                            + " And SubjectId=" + drRow["SubjectId"].ToString());
                            }
                            DataRow[] drStudAttends = dtSubstStudents.Select("StudentId=" + drStud["StudentId"].ToString()
                                                        + " And SubjectId=" + drRow["SubjectId"].ToString());
                            int AttendCount = 0;
                            double SubjectHelds = 0;
                            DataRow[] dr = null;
                            // Held count is resolved in order. First, the student's own Tables[2]
                            // row for this subject. Else, for non-'Z' subjects, the sum of
                            // Tables[1] rows for the subject in batch 0 or the student's batch.
                            // Else, for 'Z', the first Tables[1] count, only if Tables[6] pairs
                            // the student with the subject. A student with own rows but none for
                            // this subject falls through to the shared counts. Example: rows of 10
                            // for batch 0 and 4 for batch 2 give a batch 2 student 14 held.
                            if (IsSubstitudeExists && drStudClassHelds.Length > 0)
                            {
                                SubjectHelds = Convert.ToDouble(drStudClassHelds[0]["HeldCount"]);
                            }
                            else if (SubjectType != 'Z')
                            {
                                dr = dtConductedOfOtherStaffs.Select("subjectid=" + drRow["subjectid"].ToString() + " and (batchid=0 or batchid=" + drStud["batchid"].ToString() + ")");

                                foreach (DataRow drRow1 in dr)
                                {
                                    SubjectHelds += Convert.ToDouble(drRow1["HeldCount"]);
                                }
                            }
                            else
                            {
                                dr = dtClassHelds.Select("studentid=" + drStud["studentid"].ToString() + " and electiveid=" + drRow["subjectid"].ToString());
                                if (dr.Length > 0)
                                {
                                    dr = dtConductedOfOtherStaffs.Select("subjectid=" + drRow["subjectid"].ToString());
                                    if (dr.Length > 0)
                                    {
                                        SubjectHelds = Convert.ToDouble(dr[0]["HeldCount"]);
                                    }
                                }
                            }
                            // Zero is added when no source yields a count, so such a subject does
                            // not raise the held total.
                            StudentsubjectHelds += SubjectHelds;

                            // Attended comes from the first Tables[4] row for this student and
                            // subject, or 0 when there is none. Convert.ToInt16 throws for values
                            // above 32767.
                            if (drStudAttends.Length > 0)
                            {
                                AttendCount = Convert.ToInt16(drStudAttends[0]["AttendCount"]);
                            }
                            StudentsubjectAttends += Convert.ToDouble(AttendCount);
                            if (SubjectWise)
                            {
                                // The attended\held form is used when the student has own held
                                // rows or a batch row exists; otherwise only the attended count is
                                // shown. The escaped backslash literal writes a single backslash,
                                // e.g. 8\10.
                                if (IsSubstitudeExists || IsBatchExists)
                                {
                                    sb.Append("<td class='cellBorder' nowrap='nowrap'>" + AttendCount.ToString() + "\\" + SubjectHelds + "</td>");
                                }
                                else
                                {
                                    sb.Append("<td class='cellBorder' nowrap='nowrap'>" + AttendCount.ToString() + "</td>");
                                }
                            }
                        }
                        else
                        {
                            // New students get '-' per subject in subject-wise mode, and nothing
                            // is added to their sums.
                            if (SubjectWise)
                            {
                                sb.Append("<td class='cellBorder'>-</td>");
                            }
                        }
                    }
                    if (!IsNewStudent)
                    {
                        // The total shows attended\held when a batch row exists or in
                        // non-subject-wise mode, else only the attended sum.
                        if (IsBatchExists || !SubjectWise)
                        {
                            sb.Append("<td class='cellBorder' nowrap='nowrap'>" +
                            StudentsubjectAttends + "\\" + StudentsubjectHelds + "</td>");
                        }
                        else
                        {
                            sb.Append("<td class='cellBorder' nowrap='nowrap'>" + StudentsubjectAttends + "</td>");
                        }

                        double TotalStdAttendPercent = 0;
                        // The percentage stays 0 when nothing was held, which avoids dividing by
                        // zero. Format #.00 drops a leading zero: 18 of 24 gives 75.00, 1 of 200
                        // gives .50, and 0 gives .00.
                        if (StudentsubjectHelds > 0)
                        {
                            TotalStdAttendPercent = ((StudentsubjectAttends / StudentsubjectHelds) * 100);
                        }
                        sb.Append("<td class='cellBorder'>" + TotalStdAttendPercent.ToString("#.00") + "</td>");
                    }
                    else
                    {
                        // A new student gets '-' in both the total and percentage columns.
                        sb.Append("<td class='cellBorder'>-</td><td class='cellBorder'>-</td>");
                    }
                    sb.Append("</tr>");
                    SlNo++;
                }
                // Closes the subject table, the outer table and the scroll div, in the same mode
                // they were opened.
                if (SubjectWise)
                {
                    sb.Append("</table>");
                    sb.Append("</td></tr>");
                    sb.Append("</table>");
                    sb.Append("</div></center>");
                }
                if (IsShowReportHead)
                {
                    // The utility buttons are appended only together with the report head, with
                    // _onCancelClick() passed as the cancel handler.
                    sb.Append("</br>" + AppendUtilityButtons(true, "_onCancelClick()"));
                }
                #endregion
            }
            else
            {
                sb.Append("<span class='style24'>No students !</span>");
            }
        }
        else
        {
            // The encoded course name is added to the message only when SubjectWise is false.
            sb.Append("<span class='style24'>No attendance tables/Database error " + (!SubjectWise ? "(" + HttpUtility.HtmlEncode(CourseName) + ")" : string.Empty) + "</span>");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Builds the full class attendance grid grouped by batch. Each batch gets a header row with
    /// its held count per subject, followed by its students. Each student row shows attended counts
    /// per subject, a total and a percentage. Unlike the hostel variant it always opens the scroll
    /// container and subject table. It also reads an eighth table, Tables[7], to decide per student
    /// which subjects apply.
    /// </summary>
    public string ShowClassAtendance_Old(int CourseId, int BranchId, int SemesterId, int SectionId, int SubjectId, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowCourseDetails, string CourseName, string Branch, string Semester, string SectionName, bool IncludeReportId, bool ExcludeOtherSubjects)
    {
        StringBuilder sb = new StringBuilder();
        string[] Dates = CreateDates(FromDate, ToDate);
        DataSet ds = null;
        objDal = new NsCAPDAL.CAPAdminDAL();
        if (SubjectId == 0)
        {
            ds = objDal.GetClassAttendance(CourseId, BranchId,
                                        SemesterId, SectionId,
                                        Dates[0], Dates[1]);
        }
        else
        {
            ds = objDal.GetClassSubjectAttendance(CourseId, BranchId,
                                        SemesterId, SectionId,
                                        Dates[0], Dates[1], SubjectId);
        }
        if (ds != null && ds.Tables.Count >= 4)
        {
            DateTime t1, t2;
            t1 = new DateTime();
            t2 = new DateTime();
            // t1 and t2 stay at DateTime.MinValue for an empty date string and feed the
            // new-student check.
            if (Dates[0] != string.Empty) t1 = Convert.ToDateTime(Dates[0]);
            if (Dates[1] != string.Empty) t2 = Convert.ToDateTime(Dates[1]);

            DataTable dtSubjectHeld = ds.Tables[0];
            DataTable dtConductedOfOtherStaffs = ds.Tables[1];
            DataTable dtSubjectAttend = ds.Tables[2];
            DataTable dtStudents = ds.Tables[3];
            DataTable dtSubstStudents = ds.Tables[4];
            DataTable dtElectedStudents = ds.Tables[5];
            DataTable dtClassHelds = ds.Tables[6];
            // Tables[7] supplies rows with studentid, regulationsubject and substitutesubject. Its
            // matches decide whether a subject cell is shown or replaced by '-'.
            DataTable dtElectedStudents1 = ds.Tables[7];

            if (dtStudents.Rows.Count > 0)
            {
                #region Foreach Student

                // Any row in Tables[5] or Tables[7] switches totals to attended\held and bases the
                // percentage on the student's own held sum.
                bool IsBatchExists = dtElectedStudents.Rows.Count > 0 ? true : false;
                bool IsElectiveExists = dtElectedStudents1.Rows.Count > 0 ? true : false;
                DataRow[] drRegSubjects;
                // Each held subject that appears as a regulationsubject in Tables[7] is tagged
                // 'SUBST' in its regulation column, so the per-student check later only reads the
                // tag. Other regulation values, such as 'SS', come from the data as loaded.
                foreach (DataRow drRow in dtSubjectHeld.Rows)
                {
                    drRegSubjects = dtElectedStudents1.Select("regulationsubject=" + drRow["subjectid"].ToString());
                    if (drRegSubjects.Length > 0)
                    {
                        drRow["regulation"] = "SUBST";
                    }
                }
                // Commits the tag edits so the rows of Tables[0] hold no pending changes before
                // they are selected below.
                dtSubjectHeld.AcceptChanges();
                DataView view = dtStudents.DefaultView;
                // Distinct BatchId values of the students; each one above 0 becomes a section of
                // the report.
                DataTable dtBatch = view.ToTable(true, "BatchId");

                sb.Append("<center><div  style='width:800px;overflow-x:scroll;background-color:White' " + (IncludeReportId ? "id='tblReport'" : "") + ">");
                sb.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
                if (IsShowReportHead)
                {
                    //Report Heading
                    sb.Append("<tr><td>");
                    string strReportHead = "ATTENDANCE REPORT";
                    if (FromDate != "") strReportHead += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                    sb.Append(ReportHead(strReportHead));
                    sb.Append("</td></tr>");
                }
                if (IsShowCourseDetails)
                {
                    sb.Append("<tr><td>");
                    sb.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                    sb.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Course</td>");
                    sb.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                    if (Branch != "")
                    {
                        sb.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                    }
                    sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                    // The section letter is derived from the id: 1 gives 'A' and 2 gives 'B',
                    // since 64 + 1 is the character code of 'A'. SectionName is not used in this
                    // method.
                    sb.Append("<tr><td align='right' class='reportHeading2'>Section</td><td >:</td><td align='left'>" + Convert.ToString((char)(SectionId + 64)) + "</td></tr>");
                    sb.Append("</table>");
                    sb.Append("</td></tr>");
                }

                DataRow[] drSubjects = null;
                if (ExcludeOtherSubjects)
                {
                    drSubjects = dtSubjectHeld.Select("subjecttype<>'O'", "subjecttype desc");
                }
                else
                {
                    drSubjects = dtSubjectHeld.Select("subjecttype<>''", "subjecttype desc");
                }

                int TotalSubjects = drSubjects.Length;
                sb.Append("<tr><td>");
                sb.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
                sb.Append("<tr class='reportHeading2WithBackground'>");
                sb.Append("<td class='cellBorder'>Sl.No</td><td align='left' class='cellBorder'>Roll.No</td><td align='left' class='cellBorder'>Student Name</td>");
                foreach (DataRow drSubject in drSubjects)
                {
                    sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(drSubject["ShortName"].ToString()) + "</td>");
                }
                sb.Append("<td class='cellBorder'>TOTAL</td><td class='cellBorder'>%</td>");
                sb.Append("</tr>");
                int SlNo = 1;
                //Batch wise
                foreach (DataRow drRow in dtBatch.Select("batchid>0", "batchid"))
                {
                    // SubjectTotalHelds is this batch's shared held total, excluding 'Z' subjects.
                    // It is the starting held figure for each student without own held rows.
                    int SubjectTotalHelds = 0;
                    sb.Append("<tr class='reportHeading2WithBackground'><td align='left' colspan='3' class='cellBorder'>Batch-" + drRow["BatchId"].ToString() + "</td>");
                    //subject wise
                    foreach (DataRow drSubject in drSubjects)
                    {
                        DataRow[] drSubjectHelds = null;
                        // Lab subjects ('L') sum the rows for this batch plus those with batchid
                        // 0. Every other type sums every Tables[1] row for the subject, whatever
                        // its batch. Example: an 'L' subject with 6 for batch 1, 5 for batch 2 and
                        // 2 for batch 0 shows 8 in the batch 1 row.
                        if (drSubject["SubjectType"].ToString() == "L")
                        {
                            drSubjectHelds = dtConductedOfOtherStaffs.Select("SubjectId=" + drSubject["SubjectId"].ToString() + " And (BatchId=" + drRow["BatchId"].ToString() + " or batchid=0)");
                        }
                        else
                        {
                            drSubjectHelds = dtConductedOfOtherStaffs.Select("SubjectId=" + drSubject["SubjectId"].ToString());
                        }

                        if (drSubjectHelds != null && drSubjectHelds.Length > 0)
                        {
                            int EachSubjectTotal = 0;
                            foreach (DataRow drSubjectHeld in drSubjectHelds)
                            {
                                EachSubjectTotal += Convert.ToInt16(drSubjectHeld["HeldCount"]);
                            }

                            sb.Append("<td class='cellBorder'>" + EachSubjectTotal + "</td>");
                            // 'Z' counts are printed in the batch row but kept out of
                            // SubjectTotalHelds. They are added only for students paired with the
                            // elective further down.
                            if (drSubject["subjecttype"].ToString() != "Z")
                            {
                                SubjectTotalHelds += EachSubjectTotal;
                            }
                        }
                        else
                        {
                            sb.Append("<td class='cellBorder'>0</td>");
                        }
                    }
                    // The batch total is printed only when Tables[5] is empty, and the batch row's
                    // percentage cell is left blank.
                    sb.Append("<td class='cellBorder'>" + (!IsBatchExists ? SubjectTotalHelds.ToString() : string.Empty) + "</td><td class='cellBorder'>&nbsp;</td>");
                    sb.Append("</tr>");
                    //Students wise
                    DataRow[] drStudents = dtStudents.Select("BatchId=" + drRow["BatchId"].ToString(), "studenttype,rollno");
                    foreach (DataRow drStud in drStudents)
                    {
                        DateTime JoinDate = new DateTime();
                        bool IsNewStudent = false;
                        if (Dates[0] != string.Empty && drStud["joindate"] != DBNull.Value)
                        {
                            JoinDate = Convert.ToDateTime(drStud["joindate"]);
                            if (JoinDate > t1 && JoinDate > t2) IsNewStudent = true;
                        }
                        sb.Append("<tr class='reportData1'>");
                        sb.Append("<td class='cellBorder'>" + SlNo + "</td>");
                        sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drStud["RollNo"].ToString()) + "</td>");
                        sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(drStud["StudentName"].ToString()) + "</td>");
                        DataRow[] drStudClassHelds = dtSubjectAttend.Select("StudentId=" + drStud["StudentId"].ToString());
                        bool IsSubstitudeExists = drStudClassHelds.Length > 0 ? true : false;
                        // Students with own held rows start from 0 and build their held sum per
                        // subject. All others start from the batch baseline, to which only elected
                        // 'Z' counts are added.
                        double StudentsubjectHelds = IsSubstitudeExists ? 0 : SubjectTotalHelds;
                        double StudentsubjectAttends = 0;
                        foreach (DataRow drRow1 in drSubjects)
                        {
                            DataRow[] drStudSubjAttends;
                            //check wheather substitution or student selecting different regulation subject
                            drStudSubjAttends = null;
                            // em decides whether the subject applies to this student. For a
                            // 'SUBST' subject it becomes false when the student has a Tables[7]
                            // row naming it as regulationsubject. For an 'SS' subject it becomes
                            // false unless the student has a row naming it as substitutesubject.
                            // Any other regulation value leaves it true.
                            bool em = true;
                            if (drRow1["regulation"].ToString().ToUpper() == "SUBST")
                            {
                                drStudSubjAttends = dtElectedStudents1.Select("studentid=" + drStud["studentid"].ToString()
                                                                  + " and regulationsubject=" + drRow1["subjectid"].ToString());
                                if (drStudSubjAttends.Length > 0)
                                {
                                    em = false;
                                }
                            }
                            else if (drRow1["regulation"].ToString().ToUpper() == "SS")
                            {
                                drStudSubjAttends = dtElectedStudents1.Select("studentid=" + drStud["studentid"].ToString()
                                                                    + " and substitutesubject=" + drRow1["subjectid"].ToString());
                                if (drStudSubjAttends.Length == 0)
                                {
                                    em = false;
                                }
                            }
                            if (em)
                            {
                                char SubjectType = Convert.ToChar(drRow1["subjecttype"]);
                                if (IsSubstitudeExists)
                                {
                                    drStudClassHelds = dtSubjectAttend.Select("StudentId=" + drStud["StudentId"].ToString()
                                                                + " And SubjectId=" + drRow1["SubjectId"].ToString());
                                }

                                DataRow[] drStudAttends = dtSubstStudents.Select("StudentId=" + drStud["StudentId"].ToString()
                                                            + " And SubjectId=" + drRow1["SubjectId"].ToString());

                                bool isElective = false;
                                // For 'Z' subjects, isElective is set only when Tables[6] pairs
                                // this student with the subject as electiveid. drStudSubjAttends
                                // is reused to hold that match.
                                if (SubjectType == 'Z')
                                {
                                    drStudSubjAttends = dtClassHelds.Select("studentid=" + drStud["studentid"].ToString()
                                                                    + " and electiveid=" + drRow1["subjectid"].ToString());
                                    if (drStudSubjAttends.Length > 0)
                                    {
                                        isElective = true;
                                    }
                                }

                                int AttendCount = 0;
                                double regSubjectHelds = 0;
                                // With own held rows, a non-'Z' or elected 'Z' subject adds the
                                // student's own HeldCount. If that row is missing, it adds the sum
                                // of Tables[1] rows for batch 0 or the student's batch. Without
                                // own rows, only an elected 'Z' subject adds anything (the first
                                // Tables[1] HeldCount), because the other subjects are already in
                                // the baseline.
                                if (IsSubstitudeExists)
                                {
                                    if (SubjectType != 'Z' || (SubjectType == 'Z' && isElective != false))
                                    {
                                        if (drStudClassHelds.Length > 0)
                                        {
                                            regSubjectHelds = Convert.ToDouble(drStudClassHelds[0]["HeldCount"]);
                                        }
                                        else
                                        {
                                            drStudClassHelds = dtConductedOfOtherStaffs.Select("subjectid=" + drRow1["subjectid"].ToString() + " and (batchid=0 or batchid=" + drStud["batchid"].ToString() + ")");

                                            foreach (DataRow drRow2 in drStudClassHelds)
                                            {
                                                regSubjectHelds += Convert.ToDouble(drRow2["HeldCount"]);
                                            }
                                        }
                                        StudentsubjectHelds += regSubjectHelds;
                                    }
                                }
                                else if (isElective == true)
                                {
                                    if (drStudSubjAttends.Length > 0)
                                    {
                                        drStudSubjAttends = dtConductedOfOtherStaffs.Select("subjectid=" + drRow1["subjectid"].ToString());
                                        if (drStudSubjAttends.Length > 0)
                                        {
                                            regSubjectHelds = Convert.ToDouble(drStudSubjAttends[0]["heldcount"]);
                                        }
                                    }
                                    StudentsubjectHelds += regSubjectHelds;
                                }

                                // Attended is read from the first Tables[4] row, but an unelected
                                // 'Z' subject contributes 0.
                                if (drStudAttends.Length > 0)
                                {
                                    if (SubjectType != 'Z' || isElective != false)
                                    {
                                        AttendCount = Convert.ToInt16(drStudAttends[0]["AttendCount"]);

                                    }
                                }
                                // Attended counts are summed for new students too, but their
                                // totals are not printed.
                                StudentsubjectAttends += Convert.ToDouble(AttendCount);

                                // With own held rows, applicable subjects show attended\held and
                                // an unelected 'Z' shows '-'. Without them, an elected 'Z' and
                                // every other applicable subject show the bare count, and an
                                // unelected 'Z' shows '-'. New students get '-' throughout.
                                if (!IsNewStudent)
                                {
                                    if (IsSubstitudeExists)
                                    {
                                        if (SubjectType != 'Z' || (SubjectType == 'Z' && isElective != false))
                                        {
                                            sb.Append("<td class='cellBorder' nowrap='nowrap'>" +
                                           AttendCount.ToString() + "\\" + regSubjectHelds + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td class='cellBorder' nowrap='nowrap'>-</td>");
                                        }
                                    }
                                    else if (SubjectType == 'Z')
                                    {
                                        if (isElective != false)
                                        {
                                            sb.Append("<td class='cellBorder' nowrap='nowrap'>" + AttendCount.ToString() + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td class='cellBorder'>-</td>");
                                        }
                                    }
                                    else
                                    {
                                        sb.Append("<td class='cellBorder'>" + AttendCount.ToString() + "</td>");
                                    }
                                }
                                else
                                {
                                    sb.Append("<td class='cellBorder'>-</td>");
                                }
                            }
                            else
                            {
                                // A subject that em filtered out for this student is shown as '-'
                                // and adds nothing to either sum.
                                sb.Append("<td class='cellBorder'>-</td>");
                            }
                        }
                        if (!IsNewStudent)
                        {
                            // Totals use attended\held whenever own held rows, batch rows or
                            // Tables[7] rows exist, else only the attended sum.
                            if (IsSubstitudeExists || IsBatchExists || IsElectiveExists)
                            {
                                sb.Append("<td class='cellBorder' nowrap='nowrap'>" + StudentsubjectAttends + "\\" + StudentsubjectHelds + "</td>");

                            }
                            else
                            {
                                sb.Append("<td class='cellBorder'>" + StudentsubjectAttends + "</td>");
                            }
                            double TotalStdAttendPercent = 0;
                            // The percentage divides by the student's own held sum when a flag is
                            // set and that sum is positive; otherwise it uses the batch baseline.
                            // With a baseline of 40 and 30 attended it gives 75.00. If both are 0
                            // it stays 0 and prints as .00.
                            if ((IsSubstitudeExists || IsBatchExists || IsElectiveExists) && StudentsubjectHelds > 0)
                            {
                                TotalStdAttendPercent = ((StudentsubjectAttends / StudentsubjectHelds) * 100);
                            }
                            else if (SubjectTotalHelds > 0)
                            {
                                TotalStdAttendPercent = ((StudentsubjectAttends / SubjectTotalHelds) * 100);
                            }
                            sb.Append("<td class='cellBorder'>" + TotalStdAttendPercent.ToString("#.00") + "</td>");
                        }
                        else
                        {
                            // A new student gets a single '-' cell after the subject cells.
                            sb.Append("<td class='cellBorder'>-</td>");
                        }
                        sb.Append("</tr>");
                        SlNo++;
                    }
                }
                sb.Append("</table>");
                sb.Append("</td></tr>");
                sb.Append("</table>");
                sb.Append("</div></center>");
                // The utility buttons are added only with the report head, with _onCancelClick()
                // passed as the cancel handler.
                if (IsShowReportHead)
                {
                    sb.Append("</br>" + AppendUtilityButtons(true, "_onCancelClick()"));
                }

                #endregion
            }
            else
            {
                sb.Append("<span class='style24'>No students !</span>");
            }
        }
        else
        {
            sb.Append("<span class='style24'>No attendance tables/Database error !</span>");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Hostel view that only lays out rows already computed by GetClassAttendance with the same
    /// filters and does no attendance arithmetic itself. From each row it reads rollno, StudentName
    /// and roomno, plus the last two columns as total and percentage. Rows with an empty rollno act
    /// as carriers for a held figure.
    /// </summary>
    public string ShowHostlersClassAtendance(int CourseId, int BranchId, int SemesterId, int SectionId, int SubjectId, string FromDate, string ToDate, bool IsShowReportHead, bool IsShowCourseDetails, string CourseName, string Branch, string Semester, string SectionName, bool IncludeReportId, bool ExcludeOtherSubjects, bool SubjectWise, int HostelId)
    {
        StringBuilder sb = new StringBuilder();
        // The code below reads hostelid, roomno, rollno and StudentName by name, and the last two
        // columns of this table by position.
        DataTable dt = GetClassAttendance(CourseId, BranchId, SemesterId,
                                        SectionId, SubjectId,
                                        FromDate, ToDate, ExcludeOtherSubjects);
        if (dt.Rows.Count > 0)
        {
            if (SubjectWise)
            {
                // The scroll div and outer table are opened only in subject-wise mode; otherwise
                // rows are appended with no enclosing table from this method.
                sb.Append("<center><div  style='width:1000px;overflow-x:scroll;background-color:White' " + (IncludeReportId ? "id='tblReport'" : "") + ">");
                sb.Append("<table width='95%' cellspacing='0' cellpadding='2' border='0'>");
            }
            if (IsShowReportHead)
            {
                //Report Heading
                sb.Append("<tr><td>");
                string strReportHead = "ATTENDANCE REPORT";
                if (FromDate != "") strReportHead += " FOR THE PERIOD OF " + HttpUtility.HtmlEncode(FromDate) + " - " + HttpUtility.HtmlEncode(ToDate);
                sb.Append(ReportHead(strReportHead));
                sb.Append("</td></tr>");
            }
            if (IsShowCourseDetails)
            {
                sb.Append("<tr><td>");
                sb.Append("<table width='90%' cellspacing='0' cellpadding='2' class='reportData1'>");
                sb.Append("<tr><td align='right' style='width:50%' class='reportHeading2'>Course</td>");
                sb.Append("<td style='width:1%'>:</td><td align='left'>" + HttpUtility.HtmlEncode(CourseName) + "</td></tr>");
                if (Branch != "")
                {
                    sb.Append("<tr><td align='right' class='reportHeading2'>Branch</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Branch) + "</td></tr>");
                }
                sb.Append("<tr><td align='right' class='reportHeading2'>Semester</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(Semester) + "</td></tr>");
                if (SectionName != "")
                {
                    sb.Append("<tr><td align='right' class='reportHeading2'>Section</td><td >:</td><td align='left'>" + HttpUtility.HtmlEncode(SectionName) + "</td></tr>");
                }
                sb.Append("</table>");
                sb.Append("</td></tr>");
            }
            if (SubjectWise)
            {
                sb.Append("<tr><td>");
                sb.Append("<table width='96%' cellspacing='0' cellpadding='2' border='0' class='cellBorder'>");
                sb.Append("<tr class='reportHeading2WithBackground'>");
                sb.Append("<td class='cellBorder'>Sl.No</td>");
                sb.Append("<td align='left' class='cellBorder'>Roll.No</td>");
                sb.Append("<td align='left' class='cellBorder'>Student Name</td>");
                sb.Append("<td align='left' class='cellBorder'>Hostel/Room.No</td>");

                // Header cells come from the column names, from attendancecolindex to the last
                // column, so the table's column layout defines the headings.
                for (int i = attendancecolindex; i < dt.Columns.Count; i++)
                {
                    sb.Append("<td class='cellBorder'>" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</td>");
                }
                sb.Append("</tr>");
            }
            int SlNo = 1;

            DataRow[] drs;
            // Rows with an empty rollno pass both filters so their values still reach the loop. An
            // empty sort keeps the table's own row order, which matters because each such row sets
            // perc for the student rows after it. HostelId 0 keeps rows whose roomno is not '-';
            // any other value keeps that hostel's rows.
            if (HostelId == 0)
            {
                drs = dt.Select("roomno<>'-' or rollno=''", "");
            }
            else
            {
                drs = dt.Select("hostelid=" + HostelId + " or rollno=''", "");
            }
            string perc = string.Empty;

            // totIndex - 2 and totIndex - 1 address the last two columns, read as the total and
            // the percentage.
            int totIndex = dt.Columns.Count;
            foreach (DataRow dr in drs)
            {
                // Only rows with a roll number are rendered; the others just update perc.
                if (dr["rollno"].ToString() != string.Empty)
                {
                    sb.Append("<tr class='dummy'>");
                    // The serial column is written as a blank cell.
                    sb.Append("<td class='cellBorder' align='center'>&nbsp;</td>");
                    sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["RollNo"].ToString()) + "</td>");
                    sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["StudentName"].ToString()) + "</td>");
                    //condition clauses for subject wise
                    if (!SubjectWise)
                    {
                        sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(CourseName) + "</td>");
                    }
                    sb.Append("<td align='left' class='cellBorder'>" + HttpUtility.HtmlEncode(dr["roomno"].ToString()) + "</td>");
                    // The total is split on '/' or '\'. A value with neither separator is a bare
                    // attended count, so perc from the latest empty-rollno row is appended as the
                    // held part: 18 with perc 24 becomes 18\24. A value that already contains a
                    // separator is shown as it is. Before any such row perc is empty, so the cell
                    // reads 18\.
                    string[] sp = dr[totIndex - 2].ToString().Split(new char[] { '/', '\\' });
                    sb.Append("<td align='center' class='cellBorder'>" + (sp.Length == 1 ? dr[totIndex - 2].ToString() + "\\" + perc : dr[totIndex - 2].ToString()) + "</td>");
                    // The percentage column is copied as stored, with no recomputation.
                    sb.Append("<td align='center' class='cellBorder'>" + dr[totIndex - 1].ToString() + "</td>");
                    sb.Append("</tr>");
                    SlNo++;
                }
                else
                {
                    // Holds this row's total-column value for the student rows that follow, until
                    // the next row with an empty rollno replaces it.
                    perc = dr[totIndex - 2].ToString();
                }
            }
            if (SubjectWise)
            {
                sb.Append("</table>");
                sb.Append("</td></tr>");
                sb.Append("</table>");
                sb.Append("</div></center>");
            }
            if (IsShowReportHead)
            {
                sb.Append("</br>" + AppendUtilityButtons(true, "_onCancelClick()"));
            }
        }
        else
        {
            // This message is shown when GetClassAttendance returns no rows at all, before any
            // hostel filter is applied.
            sb.Append("<span class='style24'>No students !</span>");
        }
        return sb.ToString();
    }
}
