/*
 * Runs the internal-exam reports against a live database. Each test builds a three-student class
 * with TwoYearClass, and Marks then adds marks tables, one internal exam and fixed marks. The
 * first test checks the rank list and the progress reports for that exam. The second moves the
 * first student a semester on and saves external marks, backlogs and attendance, so the present
 * and past performance views and the backlog lists all have data. Marks must run inside the
 * class's using block, and Drop runs in a finally, so exam rows are removed even when an assertion
 * fails.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    public class PerformanceReportTests
    {
        /// <summary>The class's marks tables and an internal exam of its first semester (max 30 theory, 50 lab), with marks:
        /// student 1 25 + 40, student 2 28 + 37 (the same total), student 3 20 + 30. Gives the exam's id and the marks table.</summary>
        static (int, string) Marks(TwoYearClass c)
        {
            TwoYearClass.Assert(new CAPAdminDAL().CreateMarksTables(c.CourseId, c.BranchId, c.Sem1, 1));
            // The new marks tables are registered per branch and semester in tblClassTables; the
            // name read back is the prefix that "_Marks" completes below.
            string t = TestDb.Table("select TableName from tblClassTables where BranchId=@p0 and SemesterId=@p1", c.BranchId, c.Sem1).Rows[0][0].ToString();
            // Insert returns the new SerialNo, which is the exam id used throughout. The tag in
            // the name keeps the exam text unique per class, so the HTML checks can find it.
            int exam = TwoYearClass.Insert("tblExamNames", "SerialNo", "insert into tblExamNames (SerialNo, ExamName, ExamType) values (@p0, @p1, 'M')", "Mid " + c.Tag);
            TestDb.Exec("insert into tblInternalExams (SemesterId, ExamNameId, SequenceOrder, TheoryMaxMarks, LabMaxMarks) values (@p0, @p1, 1, 30, 50)", c.Sem1, exam);
            int[,] m = { { 25, 40 }, { 28, 37 }, { 20, 30 } };
            // Each pass writes two rows for one student, the theory subject and the lab, reusing
            // @p0 and @p1 in both value tuples.
            for (int i = 0; i < 3; i++)
                TestDb.Exec("insert into " + t + "_Marks (RollNo, ExamId, SubjectId, Marks) values (@p0, @p1, @p2, @p3), (@p0, @p1, @p4, @p5)",
                    c.RollNos[i], exam, c.Sub1, m[i, 0], c.Sub2, m[i, 1]);
            return (exam, t);
        }

        /// <summary>
        /// Removes only what Marks added for the exam, the internal-exam row first and then its
        /// name. The marks tables themselves are left in place.
        /// </summary>
        static void Drop(int exam)
        {
            TestDb.Exec("delete from tblInternalExams where ExamNameId=@p0", exam);
            TestDb.Exec("delete from tblExamNames where SerialNo=@p0", exam);
        }

        [Fact]
        public void RankAndProgressReport_OfAnInternalExam()
        {
            // The fixture makes three students; disposing it at the end of the block removes the
            // class itself.
            using (var c = new TwoYearClass(3))
            {
                var (exam, t) = Marks(c);
                try
                {
                    var dal = new CAPAdminDAL();
                    // The exam is passed both as 1 (the sequence order given in Marks) and by its
                    // id.
                    DataSet ds = dal.GenerateStudentRank(c.CourseId, c.BranchId, c.Sem1, 1, exam);
                    Assert.Equal(4, ds.Tables.Count);
                    // The first subject's column is named "M" plus the tag's first three
                    // characters. In the first row it holds the theory mark 25 of student 1.
                    Assert.Equal(25, Convert.ToInt32(ds.Tables[1].Rows[0]["M" + c.Tag.Substring(0, 3)]));

                    // a tie on the total goes to the better mark in the first subject
                    DataTable rank = new General().ShowStudentsRank(c.CourseId, c.BranchId, c.Sem1, 1, exam);
                    // Students 1 and 2 both total 65 (25 + 40 and 28 + 37). Student 2 leads on the
                    // first subject, 28 against 25, so student 2 comes first; student 3 is last on
                    // 50.
                    Assert.Equal(new[] { c.RollNos[1], c.RollNos[0], c.RollNos[2] }, rank.Rows.Cast<DataRow>().Select(r => r["RollNo"].ToString()).ToArray());
                    Assert.Equal(new[] { 65, 65, 50 }, rank.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["TotalMarks"])).ToArray());
                    // student 3 now ties student 1 on every subject: the three-way tie is ranked, the full tie in roll order
                    TestDb.Exec("update " + t + "_Marks set Marks = case SubjectId when @p1 then 25 else 40 end where RollNo = @p0", c.RollNos[2], c.Sub1);
                    rank = new General().ShowStudentsRank(c.CourseId, c.BranchId, c.Sem1, 1, exam);
                    // Student 2 still leads on the first subject. Students 1 and 3 cannot be split
                    // by any mark, so they stay in roll order.
                    Assert.Equal(new[] { c.RollNos[1], c.RollNos[0], c.RollNos[2] }, rank.Rows.Cast<DataRow>().Select(r => r["RollNo"].ToString()).ToArray());
                    Assert.Equal(new[] { 65, 65, 65 }, rank.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["TotalMarks"])).ToArray());

                    DataSet pr = dal.GenerateProgressReport(c.CourseId, c.BranchId, c.Sem1, 1, exam);
                    // One row per student in the first table, and one row per student and subject
                    // in the fourth: 3 × 2 = 6.
                    Assert.Equal(3, pr.Tables[0].Rows.Count);
                    Assert.Equal(6, pr.Tables[3].Rows.Count);
                    // The lab subject's maximum comes from the exam's LabMaxMarks of 50.
                    Assert.Equal(50.0, Convert.ToDouble(pr.Tables[3].Rows.Cast<DataRow>().First(r => Convert.ToInt32(r["SubjectId"]) == c.Sub2)["MaxMarks"]));
                    // This overload takes a comma list of exam ids. The extra id 0 adds no rows,
                    // so the count stays at 6.
                    Assert.Equal(6, dal.GenerateProgressReport(c.CourseId, c.BranchId, c.Sem1, 1, exam + ",0", "").Tables[3].Rows.Count);
                    // The single-student overload is keyed by roll number, so it gives one student
                    // and that student's two subject rows.
                    DataSet one = dal.GenerateProgressReport(c.RollNos[2], exam.ToString(), "31-Dec-2025");
                    Assert.Single(one.Tables[0].Rows);
                    Assert.Equal(2, one.Tables[3].Rows.Count);
                    Assert.Equal("Mid " + c.Tag, one.Tables[2].Rows[0]["ExamName"]);
                }
                finally { Drop(exam); }
            }
        }

        [Fact]
        public void PresentAndPastPerformance_WithBacklogs()
        {
            using (var c = new TwoYearClass(3))
            {
                var (exam, _) = Marks(c);
                try
                {
                    var dal = new CAPAdminDAL();
                    // Called before the present-performance calls; the first test makes no such
                    // call.
                    WebRequest.Begin();
                    DataSet now = dal.ShowStudentPresentPerformance(c.RollNos[0]);
                    Assert.Equal(8, now.Tables.Count);
                    // The flags switch parts of the HTML on and off. Marks appear as obtained over
                    // maximum: 25/30 for theory and 40/50 for the lab.
                    string html = new General().StudentPresentPerformance(c.RollNos[0], false, true, false, false, true);
                    Assert.Contains("Student A " + c.Tag, html);
                    Assert.Contains("Mid " + c.Tag, html);
                    Assert.Contains("25/30", html);
                    Assert.Contains("40/50", html);

                    // attended one of the two Maths periods held on 06-Jan-2025
                    TwoYearClass.Assert(dal.CreateAttendanceTables(c.CourseId, c.BranchId, c.Sem1, 1));
                    string t = TestDb.Table("select TableName from tblClassTables where BranchId=@p0 and SemesterId=@p1", c.BranchId, c.Sem1).Rows[0][0].ToString();
                    string m = "M" + c.Tag.Substring(0, 3);
                    // Both periods of the day are booked for the first subject's code, so one day
                    // counts as two held periods.
                    TestDb.Exec("insert into " + t + "_AttendancePeriods (DOAttendance, Period1, Period2) values ('2025-01-06', @p0, @p0)", m);
                    // Present in the first period and absent in the second, which is 1 of 2. This
                    // later shows as "1\2" and as 50.00 percent.
                    TestDb.Exec("insert into " + t + "_Attendance (RollNo, DOAttendance, Period1, Period2) values (@p0, '2025-01-06', 'P', 'A')", c.RollNos[0]);

                    // a semester on: the first semester's results (SaveJNTUMarks: Maths 24 + 46 passed, the lab 20 + absent) and the lab a backlog
                    TestDb.Exec("update tblRollNumbers set SemesterId=@p1 where StudentId=@p0", c.StudentIds[0], c.Sem2);
                    var ext = new DataTable();
                    foreach (var col in new[] { "StudentId", "SemesterId", "SubjectId" }) ext.Columns.Add(col, typeof(int));
                    ext.Columns.Add("MarksType"); ext.Columns.Add("Marks", typeof(double)); ext.Columns.Add("Grade"); ext.Columns.Add("Credits", typeof(double));
                    ext.Columns.Add("Result"); ext.Columns.Add("HeldMonth", typeof(int)); ext.Columns.Add("HeldYear", typeof(int));
                    // Clone copies only the columns, so the internal-marks table has the same
                    // layout but no rows.
                    var intl = ext.Clone();
                    ext.Rows.Add(c.StudentIds[0], c.Sem1, c.Sub1, "E", 46, "B", 4, "P", 12, 2024);
                    // The lab's external mark is -1 with grade F and 0 credits. This result row is
                    // what the past view later reports as failed.
                    ext.Rows.Add(c.StudentIds[0], c.Sem1, c.Sub2, "E", -1, "F", 0, "F", 12, 2024);
                    // Internal rows carry only the mark. Grade, credits and result are null
                    // because the external rows hold them.
                    intl.Rows.Add(c.StudentIds[0], c.Sem1, c.Sub1, "I", 24, null, null, null, 12, 2024);
                    intl.Rows.Add(c.StudentIds[0], c.Sem1, c.Sub2, "I", 20, null, null, null, 12, 2024);
                    var credits = new DataTable();
                    foreach (var col in new[] { "StudentId", "SemesterId" }) credits.Columns.Add(col, typeof(int));
                    credits.Columns.Add("Credits", typeof(double)); credits.Columns.Add("SGPA", typeof(double));
                    // The student earned 4 credits in the first semester, the credits of the
                    // passed subject; SGPA is left null.
                    credits.Rows.Add(c.StudentIds[0], c.Sem1, 4, null);
                    var back = new DataTable();
                    foreach (var col in new[] { "StudentId", "SubjectId", "Semester" }) back.Columns.Add(col, typeof(int));
                    back.Rows.Add(c.StudentIds[0], c.Sub2, c.Sem1);
                    // An empty backlog table (a clone of back) is passed here. Backlogs are then
                    // written separately, and an empty string means the save succeeded.
                    Assert.Equal("", dal.SaveJNTUMarks(c.CourseId, c.BranchId, c.Sem2, c.Sem1, ext, "M,L", 'R', credits, intl, back.Clone(), 2024));
                    string clear = "Delete From tblFailedStudents Where StudentId=" + c.StudentIds[0];
                    // The delete statement runs before the rows are inserted. Saving twice
                    // therefore still leaves one backlog, as the single-row checks below show.
                    Assert.Equal("", dal.SaveStudentBacklogs(clear, back));
                    Assert.Equal("", dal.SaveStudentBacklogs(clear, back));

                    DataSet past = dal.ShowStudentPastPerformance(c.RollNos[0], out char system);
                    Assert.Equal('M', system);
                    // The only past semester is the first one.
                    Assert.Equal(c.Sem1, Convert.ToInt32(past.Tables[1].Rows.Cast<DataRow>().Single()["SemesterId"]));
                    Assert.Equal("F", past.Tables[4].Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["SubjectId"]) == c.Sub2)["result"]);
                    // Two rows, one per subject the student took in the past semester.
                    Assert.Equal(2, past.Tables[5].Rows.Count);
                    // Attended and held periods for the first subject, written as attended\held:
                    // 1\2.
                    Assert.Equal("1\\2", past.Tables[6].Rows[0][m]);
                    // This overload reports the external-marks table it read, whose name begins
                    // with "tblExtMarks_".
                    dal.ShowStudentPastPerformance(c.RollNos[0], out string table);
                    Assert.StartsWith("tblExtMarks_", table);
                    // The overload with both out values is only run here; its results are not
                    // checked.
                    dal.ShowStudentPastPerformance(c.RollNos[0], out table, out system);

                    html = new General().StudentPastPerformance(c.RollNos[0], true, false, true, true, out system);
                    Assert.Contains("Student A " + c.Tag, html);
                    // The external mark 46 appears as the content of a table cell.
                    Assert.Contains(">46</td>", html);
                    Assert.Contains("PREVIOUS SEMESTERS ATTENDANCE", html);
                    // 1 attended of 2 held periods gives 50.00 percent.
                    Assert.Contains("50.00", html);
                    Assert.Contains("Mid " + c.Tag, html);
                    html = new General().StudentPastPerformanceOld(c.RollNos[0], true, false, true, true, out system);
                    Assert.Contains("Student A " + c.Tag, html);

                    // The lab is the one backlog. It is found with no semester filter and with the
                    // first semester, but not under the second.
                    Assert.Single(dal.ShowStudentBacklogs(c.RollNos[0]).Tables[1].Rows);
                    Assert.Single(dal.ShowStudentBacklogs(c.RollNos[0], c.Sem1).Tables[1].Rows);
                    Assert.Empty(dal.ShowStudentBacklogs(c.RollNos[0], c.Sem2).Tables[1].Rows);
                    // Across the branch, only student 1 has a backlog, and it is listed by roll
                    // number.
                    DataTable list = dal.ShowStudentsBacklogs(c.CourseId, c.BranchId, -1, 0, -1, 2024).Tables[0];
                    Assert.Equal(c.RollNos[0], list.Rows.Cast<DataRow>().Single()["RollNo"]);
                    Assert.Single(dal.ShowSemesterBacklogs(c.BranchId, c.Sem1).Tables[0].Rows);
                    Assert.Empty(dal.ShowSemesterBacklogs(c.BranchId, c.Sem2).Tables[0].Rows);
                    DataTable entry = dal.ShowDetailsToBacklogsEntry(c.RollNos[0]).Tables[1];
                    // The backlog-entry view marks the lab as failed.
                    Assert.True(Convert.ToBoolean(entry.Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["SubjectId"]) == c.Sub2)["Failed"]));
                }
                finally
                {
                    TestDb.Exec("delete from tblFailedStudents where StudentId=@p0", c.StudentIds[0]);
                    // Each marks table made for the branch has a twin whose name has "Marks"
                    // replaced by "Credits"; both are dropped before their registry rows are
                    // deleted.
                    foreach (DataRow m in TestDb.Table("select TableName from tblMarksTables where BranchId=@p0", c.BranchId).Rows)
                    {
                        TestDb.Exec("drop table " + m[0]);
                        TestDb.Exec("drop table " + m[0].ToString().Replace("Marks", "Credits"));
                    }
                    TestDb.Exec("delete from tblMarksTables where BranchId=@p0", c.BranchId);
                    Drop(exam);
                }
            }
        }
    }
}
