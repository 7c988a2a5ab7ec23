/*
 * Exercises CAPAdminDAL's student search, admission register, admissions reports, strength figures
 * and current-schedule query against the test database. Each test builds a TwoYearClass inside a
 * using block, so that class is disposed when the block ends. It then seeds extra rows through
 * TestDb.Exec before calling the query under test. Results are compared as ordered arrays of roll
 * numbers built by Rolls, so the order of the rows counts as well as which rows come back. Rows a
 * test adds beyond the class itself, such as the alumni copy and the timetable and period rows,
 * are deleted by that test.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    public class StudentReportTests
    {
        /// <summary>
        /// Turns each row of a result table into the string form of one column and keeps the row
        /// order. It reads RollNo by default; the search results carry the roll number under Code,
        /// and the category list uses Category.
        /// </summary>
        static string[] Rolls(DataTable dt, string column = "RollNo") => dt.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();

        [Fact]
        public void Search_ByWord_Paged_AndStudentsOnly()
        {
            using (var c = new TwoYearClass(3))
            {
                var dal = new CAPAdminDAL();
                // Page 1 holds all the matches here, and the out parameter reports the full match
                // count (3), not the size of the page.
                DataTable page = dal.GetSearchResults("T" + c.Tag, 1, out int total);
                Assert.Equal(3, total);
                Assert.Equal(c.RollNos, Rolls(page, "Code"));
                // With three matches, page 2 yields only RollNos[1] and RollNos[2], everything
                // after the first row.
                Assert.Equal(c.RollNos.Skip(1), Rolls(dal.GetSearchResults("T" + c.Tag, 2, out total), "Code"));
                // A name search must match only the second student, even though all three share
                // the tag.
                Assert.Equal(new[] { c.RollNos[1] }, Rolls(dal.StudentsSearch("Student B " + c.Tag)));
                // An unmatched name gives a table with no rows rather than a null.
                Assert.Empty(dal.StudentsSearch("nobody " + c.Tag).Rows);
            }
        }

        [Fact]
        public void AdmissionRegister_ListAndOneStudent_ShownAsProfileAndDetails()
        {
            using (var c = new TwoYearClass())
            {
                var dal = new CAPAdminDAL();
                // Sets the codes the later checks decode: Gender 'F', AdmissionType 'L' and
                // Scholarship 1, plus a birth date whose display format is checked below.
                TestDb.Exec("update tblStudents set Gender='F', DOB='2006-02-03', Religion='Hindu', AdmissionType='L', Scholarship=1 where StudentId=@p0", c.StudentIds[1]);
                // This hall-ticket number must appear in the rendered details, which shows the
                // academic record is joined in.
                TestDb.Exec("insert into tblStudentAcadamicRecord (StudentId, THTNo, TBoard, TYOP, TTotalMarks, TObtained) values (@p0, 'HT77', 'SSC', 2021, 600, 540)", c.StudentIds[1]);
                // Branch 0 with type "All" applies no filter, so every roll of the class comes
                // back in order.
                Assert.Equal(c.RollNos, Rolls(dal.GetAdmissionRegister(c.CourseId, 0, 2024, "All").Tables[0]));
                // Only the student set to AdmissionType 'L' passes the type filter.
                Assert.Equal(new[] { c.RollNos[1] }, Rolls(dal.GetAdmissionRegister(c.CourseId, c.BranchId, 2024, "L").Tables[0]));
                // A batch year other than the class's own gives no rows.
                Assert.Empty(dal.GetAdmissionRegister(c.CourseId, 0, 2023, "All").Tables[0].Rows);

                // The roll-number overload returns the student's own row, with DOB formatted as
                // dd-MMM-yyyy.
                DataTable one = dal.GetAdmissionRegister(c.RollNos[1]);
                Assert.Equal("03-Feb-2006", one.Rows[0]["DOB"]);
                // The out flag is true while the roll number still has a row in tblRollNumbers.
                DataSet profile = dal.ShowStudentProfile(c.RollNos[1], out bool current);
                Assert.True(current);
                Assert.Equal("Student B " + c.Tag, profile.Tables[0].Rows[0]["StudentName"]);

                WebRequest.Begin();
                // The HTML turns stored codes into words: Gender 'F' shows as Female,
                // AdmissionType 'L' as Lateral, and Scholarship 1 as a Yes cell.
                string html = new General().ShowStudentDetails(c.RollNos[1]);
                Assert.Contains("Student B " + c.Tag, html);
                Assert.Contains("Female", html);
                Assert.Contains("03-Feb-2006", html);
                Assert.Contains("Lateral", html);
                Assert.Contains("HT77", html);
                Assert.Contains("<td class='cellBorder'>Yes&nbsp;</td>", html);

                // a student no longer on the rolls (passed out)
                TestDb.Exec("insert into tblRollNumbers_alumini (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, CId) " +
                    "select StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, CId from tblRollNumbers where StudentId=@p0", c.StudentIds[0]);
                // Once the row lives only in tblRollNumbers_alumini, the profile flags the student
                // as not current, yet the single-student register still finds exactly one row.
                TestDb.Exec("delete from tblRollNumbers where StudentId=@p0", c.StudentIds[0]);
                dal.ShowStudentProfile(c.RollNos[0], out current);
                Assert.False(current);
                Assert.Single(dal.GetAdmissionRegister(c.RollNos[0]).Rows);
                // The alumni copy is removed here by the test.
                TestDb.Exec("delete from tblRollNumbers_alumini where StudentId=@p0", c.StudentIds[0]);
            }
        }

        [Fact]
        public void Admissions_ReportGraphStrengthCategoriesFinalYear()
        {
            using (var c = new TwoYearClass(3))
            {
                var dal = new CAPAdminDAL();
                // Gives the third student caste SC, which both the category filter and the
                // category list below rely on.
                TestDb.Exec("update tblStudents set Caste='SC' where StudentId=@p0", c.StudentIds[2]);
                // The arguments are course, branch, a cut-off date, a number, a caste, a batch, a
                // gender character, a number and an admission-type character. An empty string, '-'
                // or 0 leaves a filter off, so this call returns all three students.
                Assert.Equal(c.RollNos, Rolls(dal.AdmissionsReport(c.CourseId, 0, "31-Dec-2024", 0, "-", 2024, '-', 0, '-')));
                // Gender 'F' selects only the second student, which matches Boys being 2 out of 3
                // below.
                Assert.Equal(new[] { c.RollNos[1] }, Rolls(dal.AdmissionsReport(c.CourseId, c.BranchId, "", 0, "", 2024, 'F', 0, '-')));
                // Caste SC together with type 'R' leaves only the third student.
                Assert.Equal(new[] { c.RollNos[2] }, Rolls(dal.AdmissionsReport(c.CourseId, 0, "", 0, "SC", 0, '-', 0, 'R')));
                // A cut-off date earlier than the admissions leaves nothing.
                Assert.Empty(dal.AdmissionsReport(c.CourseId, 0, "31-Jul-2024", 0, "", 0, '-', 0, '-').Rows);

                // The first analysis row gives the batch, the total of 3 and Boys 2 for this
                // class.
                DataRow g = dal.ComparitiveAnalysis("", 0, c.BranchId, c.CourseId, 0).Rows[0];
                Assert.Equal((2024, 3, 2), (Convert.ToInt32(g["Batch"]), Convert.ToInt32(g["NoOfStudents"]), Convert.ToInt32(g["Boys"])));
                Assert.Equal(3, Convert.ToInt32(dal.AdmissionsReport(2024).Rows.Cast<DataRow>().Single(r => r["Branch"].ToString() == "B" + c.Tag)["Admitted"]));

                DataSet cat = dal.GetCategoryStudents(2024, c.CourseId);
                // Table 1 lists the categories present, BC and then SC; the other two students
                // fall under BC.
                Assert.Equal(new[] { "BC", "SC" }, Rolls(cat.Tables[1], "Category"));
                DataTable strength = dal.GetCollegeStrength().Tables[0];
                Assert.Equal(3, Convert.ToInt32(strength.Rows.Cast<DataRow>().Single(r => r["Branch"].ToString() == "B" + c.Tag)["Total"]));
                // The true overload returns two rows for the branch, whereas the default gives one
                // row whose Total is 3.
                Assert.Equal(2, dal.GetCollegeStrength(true).Tables[0].Rows.Cast<DataRow>().Count(r => r["Branch"].ToString() == "B" + c.Tag));

                // final year: the course's last year of study
                TestDb.Exec("update tblRollNumbers set SemesterId=@p1 where StudentId=@p0", c.StudentIds[0], c.Sem3);
                // After the first student is moved to the third semester, only that student counts
                // as final year. The out year is either empty or two four-digit years joined by a
                // dash.
                DataTable final = dal.GetFinalYearStudentsList(c.CourseId, out string year);
                Assert.Equal(new[] { c.RollNos[0] }, Rolls(final));
                Assert.Matches(@"^(\d{4}-\d{4})?$", year);
            }
        }

        [Fact]
        public void CurrentSchedule_ShowsTheClassInItsRoomNow()
        {
            using (var c = new TwoYearClass(1))
            {
                // the class's timetable from 2024 puts Maths in room R-tag in period 1 of this week day; period 1 runs all day
                TestDb.Exec("insert into tblTimeTable (CourseId, BranchId, SemesterId, SectionId, WEF, RoomNo) values (@p0, @p1, @p2, 1, '2024-06-01', @p3)",
                    c.CourseId, c.BranchId, c.Sem1, "R" + c.Tag.Substring(0, 4));
                // Finds the selection by branch alone, which relies on this being the branch's
                // only timetable.
                int sel = TestDb.Int("select SelectionId from tblTimeTable where BranchId=@p0", c.BranchId);
                // MySQL weekday() counts Monday as 0, so adding 1 puts the entry on today's DayId
                // whatever day the test runs.
                TestDb.Exec("insert into tblTimeTableDetails (SelectionId, DayId, Period, SubjectId, BatchId) values (@p0, weekday(curdate()) + 1, 1, @p1, 0)", sel, c.Sub1);
                // Period 1 spans the whole day, so the current time always falls inside it.
                TestDb.Exec("insert into tblPeriods (YearId, BranchId, PeriodNo, StartTime, EndTime) values (@p0, @p1, 1, '00:00:00', '23:59:59')", c.Year1, c.BranchId);
                try
                {
                    DataTable now = new CAPAdminDAL().GetCurrentSchedule(out string err);
                    Assert.Equal("", err);
                    // Single fails if another row in the schedule shares this room name, so the
                    // room name is built from the unique tag.
                    DataRow row = now.Rows.Cast<DataRow>().Single(r => r["RoomNo"].ToString() == "R" + c.Tag.Substring(0, 4));
                    Assert.Equal("M" + c.Tag.Substring(0, 3), row["Subject"]);
                }
                finally
                {
                    // Runs even when an assertion fails, so the period and timetable rows do not
                    // leak into later tests.
                    TestDb.Exec("delete from tblPeriods where BranchId=@p0", c.BranchId);
                    TestDb.Exec("delete from tblTimeTable where BranchId=@p0", c.BranchId);
                }
            }
        }
    }
}
