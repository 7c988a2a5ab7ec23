/*
 * Covers the internal exams of a semester using the ExamClass fixture, which xUnit creates once
 * and shares across this class's tests. Marks go in through General.SaveSemesterInternalMarks, one
 * string per roll with marks separated by "|" in the subject order T1, T2, L1, Z1. They come back
 * through CAPAdminDAL datasets and General's HTML reports, where a mark of -1 is kept as -1 and
 * shown as "A". The final-marks test derives each subject's final internal mark from the two mids
 * and the assignment, first averaged and then from a best-of rule. It then shows how hand-set
 * finals and re-entered marks change that mark.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Internal exams of a semester, marks entry, the final internal marks (best of internals) and the reports of them.</summary>
    public class InternalMarksTests : IClassFixture<ExamClass>
    {
        readonly ExamClass c;
        public InternalMarksTests(ExamClass c) { this.c = c; WebRequest.Begin(); }

        /// <summary>
        /// Asks GetInternalMarks for the name of the class's marks table, which must end in
        /// "_Marks". It then saves the given strings for the four subjects and the fixture's rolls
        /// under that exam, returning the result string for Ok to check.
        /// </summary>
        string Enter(int exam, string[] marks)
        {
            DataSet ds = new CAPAdminDAL().GetInternalMarks(c.CourseId, c.BranchId, c.Sem1, 1, exam, out string table, 0);
            Assert.EndsWith("_Marks", table);
            return new General().SaveSemesterInternalMarks(table, exam, new[] { c.T1, c.T2, c.L1, c.Z1 }, c.Rolls, marks);
        }

        /// <summary>
        /// Saves the semester's exams first, since marks are entered against them, then fills both
        /// mids and the assignment; for Rolls[0] in T1 the marks are 15, 19 and 4.
        /// </summary>
        void EnterAll()
        {
            TestDb.Ok(c.SaveSemesterExams());
            TestDb.Ok(Enter(c.Mid1, new[] { "15|12|30|18|", "-1|10|35|-2|", "20|20|40|-2|" }));
            TestDb.Ok(Enter(c.Mid2, new[] { "19|14|32|16|", "11|9|-2|-2|", "18|20|38|-2|" }));
            TestDb.Ok(Enter(c.Asg, new[] { "4|5|8|3|", "3|3|6|-2|", "5|5|10|-2|" }));
        }

        [Fact]
        public void InternalMarksAreEnteredAndReported()
        {
            EnterAll();
            var g = new General();
            string exams = g.ShowInternalExams(c.CourseId, c.Sem1);
            // Each exam becomes an option whose value is the exam id and whose text is the name
            // with the suffix; the overload taking "go()" is checked with the assignment.
            Assert.Contains("<option value='" + c.Mid1 + "'>Mid1 " + c.Sfx + "</option>", exams);
            Assert.Contains("'>Asg " + c.Sfx + "</option>", g.ShowInternalExams(c.CourseId, c.Sem1, "go()"));

            DataSet ds = new CAPAdminDAL().GetInternalMarks(c.CourseId, c.BranchId, c.Sem1, 1, c.Mid1, out string table);
            // Five tables come back: table 0 carries each subject's MaxMarks for Mid1 (20 for
            // theory T1, 40 for lab L1), table 3 the marks and table 4 the elective Z1.
            Assert.Equal(5, ds.Tables.Count);
            Assert.Equal(20.0, Convert.ToDouble(TestDb.Row(ds.Tables[0], "SubjectId", c.T1)["MaxMarks"]));
            Assert.Equal(40.0, Convert.ToDouble(TestDb.Row(ds.Tables[0], "SubjectId", c.L1)["MaxMarks"]));
            Assert.Equal(c.Z1, Convert.ToInt32(ds.Tables[4].Rows.Cast<DataRow>().Single()["ElectiveId"]));
            // Rolls[1]'s absent mark in T1 is stored as -1.
            Assert.Equal(-1.0, Convert.ToDouble(ds.Tables[3].Select("RollNo='" + c.Rolls[1] + "' and SubjectId=" + c.T1)[0]["Marks"]));

            // The entry grid names itself after the marks table, puts T1's maximum of 20 in the
            // cell title, and shows Rolls[0]'s 15 and the -1 as "A".
            string entry = g.ShowStudentsToInternalMarksEntry(c.CourseId, c.BranchId, c.Sem1, 1, c.Mid1, 0, true, true, true);
            Assert.Contains("name='" + table + "'", entry);
            Assert.Contains("<td name='" + c.T1 + "' title='20'", entry);
            Assert.Contains("value='15'", entry);
            Assert.Contains("value='A'", entry);

            // Mid1 and Mid2 are passed as comma-joined ids with "|"-joined captions; the expected
            // 19 is Rolls[0]'s Mid2 mark in T1.
            string report = g.ShowSemesterInternalMarks(c.CourseId, c.BranchId, c.Sem1, 1, c.Mid1 + "," + c.Mid2, "Mid1|Mid2", c.Course, c.Branch, "I Sem",
                true, "", false, true);
            Assert.Contains(c.Rolls[2], report);
            Assert.Contains("<td align='center' class='cellBorder'>19</td>", report);
            Assert.Contains("class='absent'>A</td>", report);
            Assert.Contains("Student " + c.Rolls[0], report);

            // The single-subject form of the report, limited to T1, shows the absent student as a
            // red "A".
            string subject = g.ShowSemesterInternalMarks_Subject(c.CourseId, c.BranchId, c.Sem1, 1, c.Mid1 + "," + c.Mid2, "Mid1|Mid2", c.Course, c.Branch, "I Sem",
                true, "", "TA", 0, ">", c.T1, false, true);
            Assert.Contains(c.Rolls[0], subject);
            Assert.Contains("<span style='color:Red'>A</span>", subject);

            DataTable rep = new CAPAdminDAL().GetMarksReport(c.Course, c.Branch, "23", '1', 'I', 1);
            Assert.Equal(15.0, Convert.ToDouble(rep.Select("RollNo='" + c.Rolls[0] + "' and SubjectId=" + c.T1 + " and ExamId=" + c.Mid1)[0]["Marks"]));
            DataTable mine = new CAPAdminDAL().GetStudentsMarksReport(c.Rolls[2], '1');
            // Nine rows for Rolls[2] match three exams times the three subjects where that roll's
            // entry is not -2.
            Assert.Equal(9, mine.Select("ExamId>0").Length);

            // an exam's marks saved again by the table's own columns
            var again = new DataTable();
            again.Columns.Add("RollNo"); again.Columns.Add("ExamId", typeof(int)); again.Columns.Add("SubjectId", typeof(int)); again.Columns.Add("Marks", typeof(double));
            again.Rows.Add(c.Rolls[0], c.Mid1, c.T1, 16);
            // SaveInternalMarks replaces all of Mid1's marks with this one row, as the single row
            // read back below shows.
            TestDb.Ok(new CAPAdminDAL().SaveInternalMarks(table, c.Mid1, again));
            Assert.Single(new CAPAdminDAL().GetInternalMarks(c.CourseId, c.BranchId, c.Sem1, 1, c.Mid1, out table, 0).Tables[3].Rows);
            // A table name that does not exist is refused with a message starting "Error : Invalid
            // table name".
            Assert.StartsWith("Error : Invalid table name", new CAPAdminDAL().SaveInternalMarks("tblNoSuch" + c.Sfx, c.Mid1, again));
        }

        [Fact]
        public void FinalMarksComeFromTheBestOfInternalsAndCanBeChanged()
        {
            EnterAll();
            var dal = new CAPAdminDAL();
            // Before any best-of calculation, exists is "N" and the final marks table name ends in
            // "_FinalMarks".
            DataSet ds = dal.GetFinalMarks(c.CourseId, c.BranchId, c.Sem1, 1, out string table, out string exists, out string err);
            Assert.Equal("", err);
            Assert.Equal("N", exists);
            Assert.EndsWith("_FinalMarks", table);
            // mid exams averaged (15, 19 -> 17) and the assignment (4) added
            Assert.Equal(21.0, Convert.ToDouble(ds.Tables[0].Select("RollNo='" + c.Rolls[0] + "' and SubjectId=" + c.T1)[0]["Marks"]));

            // One best-of rule for internal 1 of the semester: keep the single best, with
            // calculation type "A".
            var best = new DataTable();
            foreach (string col in new[] { "SemesterId", "InternalId", "NoOfBestOfs" }) best.Columns.Add(col, typeof(int));
            best.Columns.Add("CalculationType");
            best.Rows.Add(c.Sem1, 1, 1, "A");
            // The first argument is the SQL that clears the semester's earlier settings, passed
            // together with the new rows.
            TestDb.Ok(dal.SaveBestOfInternals("delete from tblBestOfInternals where SemesterId=" + c.Sem1, best));
            Assert.Equal(1, Convert.ToInt32(dal.GetSemesterBestOfs(c.Sem1).Select("InternalId=1")[0]["NoOfBestOfs"]));
            Assert.Contains(dal.GetBestOfInternalSemesters(c.CourseId).Rows.Cast<DataRow>(), r => Convert.ToInt32(r["SemesterId"]) == c.Sem1);

            // Keeping one best mid, Rolls[0]'s T1 becomes the higher mid 19 plus the assignment 4,
            // so 23 replaces the averaged 21.
            DataSet calc = dal.CalculateBestOfInternals(c.CourseId, c.BranchId, c.Sem1, 1);
            Assert.Equal(23.0, Convert.ToDouble(calc.Tables[0].Select("RollNo='" + c.Rolls[0] + "' and SubjectId=" + c.T1)[0]["Marks"]));
            ds = dal.GetFinalMarks(c.CourseId, c.BranchId, c.Sem1, 1, out table, out exists, out err);
            // Once calculated, exists turns "Y" and the entry grid shows 23.
            Assert.Equal("Y", exists);
            var g = new General();
            Assert.Contains("value='23'", g.ShowStudentsFinalMarks(c.CourseId, c.BranchId, c.Sem1, 1));

            // Hand-set finals for T1, one "|"-ended string per roll: 24, 10 and 22.
            TestDb.Ok(g.SaveFinalMarks(table, new[] { c.T1 }, c.Rolls, new[] { "24|", "10|", "22|" }));
            string report = g.ShowSemesterFinalInternalMarks(c.CourseId, c.BranchId, c.Sem1, 1, "", "", c.Course, c.Branch, "I Sem", "A", true, "");
            Assert.Contains("Mid1 " + c.Sfx, report);
            Assert.Contains("Mid Exams", report);
            // The current, the older and the JNTU layouts all show the hand-set 24; the first two
            // follow it with &nbsp;.
            Assert.Contains(">24&nbsp;</td>", report);
            Assert.Contains(">24&nbsp;</td>", g.ShowSemesterFinalInternalMarks_Old12Jan18(c.CourseId, c.BranchId, c.Sem1, 1, "", "", c.Course, c.Branch, "I Sem", "A", true, ""));
            string jntu = g.ShowSemesterFinalInternalMarks_JNTU(c.CourseId, c.BranchId, c.Sem1, 1, c.Mid1 + "," + c.Mid2, "Mid1|Mid2", c.Course, c.Branch, "I Sem", "A", true, "");
            Assert.Contains(">24</td>", jntu);

            // the last internal of one student saved again: his final marks are worked out again
            DataTable one = new DataTable();
            one.Columns.Add("RollNo"); one.Columns.Add("ExamId", typeof(int)); one.Columns.Add("SubjectId", typeof(int)); one.Columns.Add("Marks", typeof(double));
            one.Rows.Add(c.Rolls[0], c.Mid2, c.T1, 10);
            // The marks table name comes from the final marks table by swapping the suffix.
            // Rolls[0]'s Mid2 is saved again with T1 at 10, and the quoted, comma-ended roll list
            // names the one student whose finals are worked out again.
            TestDb.Ok(dal.InsertInternalMarks(table.Replace("_FinalMarks", "_Marks"), one, c.Mid2, c.CourseId, c.Course, c.BranchId, c.Branch.Substring(0, 2), c.Sem1,
                "'" + c.Rolls[0] + "',", true));
            ds = dal.GetFinalMarks(c.CourseId, c.BranchId, c.Sem1, 1, out table, out exists, out err);
            // The best of 15 and 10 is 15, and adding 4 gives 19, replacing the hand-set 24.
            Assert.Equal(19.0, Convert.ToDouble(ds.Tables[0].Select("RollNo='" + c.Rolls[0] + "' and SubjectId=" + c.T1)[0]["Marks"]));
            // Rolls[2] was not in the roll list, so the hand-set 22 stays.
            Assert.Equal(22.0, Convert.ToDouble(ds.Tables[0].Select("RollNo='" + c.Rolls[2] + "' and SubjectId=" + c.T1)[0]["Marks"]));
            // The expected 17 for T2 is Mid1's 12 plus the assignment's 5, without the earlier
            // Mid2 mark of 14, which the re-save of Rolls[0]'s Mid2 left out.
            Assert.Equal(17.0, Convert.ToDouble(ds.Tables[0].Select("RollNo='" + c.Rolls[0] + "' and SubjectId=" + c.T2)[0]["Marks"]));

            // marks of an exam imported from a sheet replace that exam's marks
            DataTable sheet = one.Clone();
            // The sheet has the same columns as the marks; importing it for Asg leaves that exam
            // with just this one row.
            sheet.Rows.Add(c.Rolls[1], c.Asg, c.T2, 4);
            TestDb.Ok(dal.ImportMarks(c.CourseId, c.BranchId, c.Sem1, 1, c.Asg, sheet));
            DataSet asg = dal.GetInternalMarks(c.CourseId, c.BranchId, c.Sem1, 1, c.Asg, out table, 0);
            Assert.Single(asg.Tables[3].Rows);
            // Importing an empty sheet with the same columns still returns an empty string.
            Assert.Equal("", dal.ImportMarks(c.CourseId, c.BranchId, c.Sem1, 1, c.Asg, sheet.Clone()));
        }

        [Fact]
        public void MaxMarksOfABatchOverTheSemesters()
        {
            TestDb.Ok(c.SaveSemesterExams());
            var dal = new CAPAdminDAL();
            // Table 0 lists the four subjects and table 2 the maximum marks, where rows with no
            // Batch hold the defaults, such as 40 for L1 in Mid1.
            DataSet ds = dal.GetSemesterInternalMaxMarks(c.CourseId, c.Sem1, c.BranchId);
            Assert.Equal(4, ds.Tables[0].Rows.Count);
            Assert.Equal(40.0, Convert.ToDouble(ds.Tables[2].Select("SubjectId=" + c.L1 + " and ExamId=" + c.Mid1 + " and Batch is null")[0]["MaxMarks"]));
            var mm = new DataTable();
            foreach (string col in new[] { "SubjectId", "ExamId" }) mm.Columns.Add(col, typeof(int));
            mm.Columns.Add("MaxMarks", typeof(double)); mm.Columns.Add("Batch", typeof(int));
            // A maximum of 30 for T1 in Mid1, bound to batch 2023.
            mm.Rows.Add(c.T1, c.Mid1, 30, 2023);
            TestDb.Ok(dal.SaveSemesterInternalMaxMarks(c.BranchId, c.Sem1, mm));
            // Saving the same row twice still leaves a single batch-2023 row.
            TestDb.Ok(dal.SaveSemesterInternalMaxMarks(c.BranchId, c.Sem1, mm));
            Assert.Single(dal.GetSemesterInternalMaxMarks(c.CourseId, c.Sem1, c.BranchId).Tables[2].Select("Batch=2023"));
            // The class's marks sheet now reports 30 for T1, so the batch row wins over the
            // default of 20.
            DataSet marks = dal.GetInternalMarks(c.CourseId, c.BranchId, c.Sem1, 1, c.Mid1, out string table, 0);
            Assert.Equal(30.0, Convert.ToDouble(TestDb.Row(marks.Tables[0], "SubjectId", c.T1)["MaxMarks"]));
            // Removes the batch row so the default applies again.
            TestDb.Exec("delete from tblInternalMaxMarks where SubjectId=@p0 and Batch=2023", c.T1);

            var cols = new DataTable().Columns;
            // Each column name ends in its kind letter. The expected total counts the theory and
            // lab columns and treats the two Z columns as a single elective group: 100 + 100 + 100
            // = 300.
            foreach (string col in new[] { "RollNo", "Name", "TA_1_T", "LA_2_L", "ZA_3_Z", "ZB_4_Z" }) cols.Add(col);
            var g = new General();
            // from the subjects' max marks: theory 25 + 75, lab 50 + 50, one elective group
            Assert.Equal(300.0, g.ExamTotalMaxMarks(c.CourseId, c.Sem1, c.Sem1, c.BranchId, cols));
            dal.GetMaxMarksByBatch(c.CourseId, 2023, c.Sem1, out int electives);
            Assert.Equal(1, electives);
            // A regulation row for batch 2023: theory 60 external and 40 internal, lab 50 and 25.
            TestDb.Exec("insert into tblBatchRegulation (CourseId, Batch, Regulation, ExtTheory, IntTheory, ExtLab, IntLab) values (@p0, 2023, @p1, 60, 40, 50, 25)",
                c.CourseId, c.Regulation);
            // Theory 60 + 40 = 100, lab 50 + 25 = 75 and the elective group still 100 give 275;
            // the semester-based overload reaches the same total once the row exists.
            Assert.Equal(275.0, g.ExamTotalMaxMarks(c.CourseId, 2023, cols, c.Sem1));
            Assert.Equal(275.0, g.ExamTotalMaxMarks(c.CourseId, c.Sem1, c.Sem1, c.BranchId, cols));
            Assert.Equal(60, Convert.ToInt32(dal.GetMaxMarksByBatch(c.CourseId, 2023).Rows[0]["ExtTheory"]));
            // Table 1 of the batch lookup again lists the four subjects.
            Assert.Equal(4, dal.GetMaxMarksByBatch(c.CourseId, 2023, c.BranchId, c.Sem1).Tables[1].Rows.Count);
            Assert.Single(dal.GetMaxMarksBySemester(c.CourseId, c.Sem1).Rows);
            // Removes the regulation so later totals come from the subjects' own maximum marks
            // again.
            TestDb.Exec("delete from tblBatchRegulation where CourseId=@p0", c.CourseId);
        }

        [Fact]
        public void ExamNamesAndSemesterExamsAreKept()
        {
            var dal = new CAPAdminDAL();
            // The fixture's ExamName creates the name; saving the same name again returns the
            // exact duplicate message.
            int id = c.ExamName("Quiz " + c.Sfx, 'Q');
            Assert.Equal("Duplicate data not allowed..", dal.SaveExamName(0, "Quiz " + c.Sfx, 'Q'));
            // Renaming by id succeeds, and type 'Q' is listed as "Quiz".
            TestDb.Ok(dal.SaveExamName(id, "Quiz1 " + c.Sfx, 'Q'));
            Assert.Equal("Quiz", TestDb.Row(dal.GetExamNames(), "SerialNo", id)["InternalType"]);
            Assert.Contains(dal.GetInternalTypes().Rows.Cast<DataRow>(), r => r["InternalType"].ToString() == "Assignments");

            TestDb.Ok(c.SaveSemesterExams());
            DataSet se = dal.GetSemestersAndExams(c.CourseId);
            // The course has eight semesters and three exams in Sem1, and the student's semester
            // likewise lists three.
            Assert.Equal(8, se.Tables[0].Rows.Count);
            Assert.Equal(3, se.Tables[2].Select("SemesterId=" + c.Sem1).Length);
            Assert.Equal(3, dal.GetInternalExams(c.Rolls[0]).Rows.Count);
            // Asg is referred to elsewhere, so deleting it returns the exact refusal text, while
            // the unused quiz is deleted.
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteExamName(c.Asg));
            TestDb.Ok(dal.DeleteExamName(id));
            // Clearing Sem2's exams leaves Sem1's three untouched.
            TestDb.Ok(dal.DeleteSemesterInternalExams(c.Sem2));
            Assert.Equal(3, dal.GetInternalExams(c.CourseId, c.Sem1).Tables[0].Rows.Count);
        }
    }
}
