/*
 * Tests subject records and what depends on them through CAPAdminDAL and General: subjects, their
 * import and grading, lab batches and the students in them, batch regulations, credits and the
 * course look-ups. One ClassWithTeachers fixture instance is shared by every test in this class.
 * Its Subject helper returns a new subject's id, and its Sfx suffix keeps codes and names unique.
 * Write methods return an empty string on success or fixed messages such as "Duplicate data not
 * allowed.." and "Can't be deleted as it is using by other tables". The tests compare against
 * these exact texts.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Subjects, their import and grading, lab batches and the students in them, batch regulations, credits, and the course look-ups.</summary>
    public class SubjectTests : IClassFixture<ClassWithTeachers>
    {
        readonly ClassWithTeachers c;
        public SubjectTests(ClassWithTeachers c) { this.c = c; WebRequest.Begin(); }

        [Fact]
        public void SubjectsAreKeptShownAndRemoved()
        {
            var dal = new CAPAdminDAL();
            int id = c.Subject("MA");
            // The 'L' type marks this subject as a lab, so it appears in GetAllLabSubjects and the
            // id subject does not.
            int lab = c.Subject("LB", 'L');
            string code = "MA" + c.Sfx;
            // Id 0 means insert, and this code is already taken by the subject just created, so
            // the insert is refused with the duplicate message.
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateSubject(0, code, c.C.CourseId, c.C.BranchId, c.C.Sem1, "Again", 'T', 3, 40, "X", 5, 0, "R20", 0,
                30, 12, 30, 12, 70, 28, 100, 40, 1));
            // A non-zero id updates that subject in place, here changing its name and setting
            // credits to 4.
            Assert.Equal("", dal.InsertUpdateSubject(id, code, c.C.CourseId, c.C.BranchId, c.C.Sem1, "Mathematics " + c.Sfx, 'T', 4, 45, code, 5, 0, "R20", 0,
                30, 12, 30, 12, 70, 28, 100, 40, 1));
            DataTable subjects = dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1);
            Assert.Equal("Mathematics " + c.Sfx, TestDb.Row(subjects, "SubjectId", id)["SubjectName"]);
            // Credits is stored as a decimal, hence the comparison with 4m.
            Assert.Equal(4m, TestDb.Row(subjects, "SubjectId", id)["Credits"]);
            // A regulation filter of "R20" keeps the subjects under that regulation and "R99"
            // matches none. "0" applies no regulation filter, and the bool overload lists the
            // semester's subjects.
            Assert.True(TestDb.Has(dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1, "R20"), "SubjectId", lab));
            Assert.Equal(0, dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1, "R99").Rows.Count);
            Assert.True(TestDb.Has(dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1, "0"), "SubjectId", lab));
            Assert.True(TestDb.Has(dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1, true), "SubjectId", id));
            Assert.True(TestDb.Has(dal.GetAllLabSubjects(), "SubjectId", lab));
            Assert.False(TestDb.Has(dal.GetAllLabSubjects(), "SubjectId", id));
            // Each option carries the subject id as its value and the type character as its title;
            // with these flags the option text is the subject name.
            string html = new General().ShowSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1, true, "go()", true, "R20");
            Assert.Contains("<option value='" + id + "' title='T'>Mathematics " + c.Sfx + "</option>", html);
            // With this overload the option text is the subject code, so the lab shows as its "LB"
            // code.
            Assert.Contains("<option value='" + lab + "' title='L'>" + code.Replace("MA", "LB") + "</option>",
                new General().ShowSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1, false, true));

            // The ids and grading codes are parallel comma lists: the theory subject gets G and
            // the lab gets M.
            Assert.Equal("", dal.SaveSubjectsGrading(id + "," + lab, "G,M"));
            Assert.Equal("G", TestDb.Scalar("select Grading from tblSubjects where SubjectId=@p0", id));
            Assert.Equal("M", TestDb.Scalar("select Grading from tblSubjects where SubjectId=@p0", lab));

            // Timetabling the lab makes it referenced, which is what blocks its deletion below
            // while the unreferenced subject can be deleted.
            c.TimeTable(lab, c.Teacher1, 1, 1);
            // The check is per semester and section, so the second semester, which has no
            // timetable, reports false.
            Assert.True(dal.TimeTableExistenceChecking(c.C.CourseId, c.C.BranchId, c.C.Sem1, 1));
            Assert.False(dal.TimeTableExistenceChecking(c.C.CourseId, c.C.BranchId, c.C.Sem2, 1));
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteSubject(lab));
            Assert.Equal("", dal.DeleteSubject(id));
            Assert.False(TestDb.Has(dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1, true), "SubjectId", id));
        }

        [Fact]
        public void SubjectsAreImportedOnlyForTheCoursesBranchesAndSemesters()
        {
            var dal = new CAPAdminDAL();
            // The semester name and branch short name are read as stored, because the import
            // matches rows by these names, not by ids.
            string sem = TestDb.Scalar("select SemesterName from tblSemesters where SemesterId=@p0", c.C.Sem2).ToString();
            string branch = TestDb.Scalar("select ShortName from tblBranches where BranchId=@p0", c.C.BranchId).ToString();
            var dt = new DataTable();
            foreach (string col in new[] { "Branch", "Semester", "SubjectCode", "SubjectName", "ShortForm", "SubjectType" }) dt.Columns.Add(col);
            // Credits is a decimal and the maximum marks are ints, the types the import expects.
            dt.Columns.Add("Credits", typeof(decimal)); dt.Columns.Add("IntMaxMarks", typeof(int)); dt.Columns.Add("ExtMaxMarks", typeof(int)); dt.Columns.Add("SessionId");
            dt.Rows.Add(branch, sem, "IM1" + c.Sfx, "Imported One", "IM1", "T", 3m, 30, 70, "s" + c.Sfx);
            // A row whose branch and semester names exist nowhere.
            dt.Rows.Add("NOBRANCH", "NOSEM", "IM2" + c.Sfx, "Imported Two", "IM2", "T", 3m, 30, 70, "s" + c.Sfx);
            // The errors for bad rows are gathered into one message, and nothing for this session
            // is left in tblSubjectsTemp, so one bad row blocks the whole import.
            Assert.Equal("Invalid branch:NOBRANCH  Invalid semester:NOSEM", dal.ImportSubjectsData(c.C.CourseId, "R20", dt, "s" + c.Sfx));
            Assert.Equal(0, TestDb.Int("select count(*) from tblSubjectsTemp where SessionId=@p0", "s" + c.Sfx));
            dt.Rows.RemoveAt(1);
            Assert.Equal("", dal.ImportSubjectsData(c.C.CourseId, "R20", dt, "s" + c.Sfx));
            DataRow r = TestDb.Row(dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem2, "R20"), "SubjectCode", "IM1" + c.Sfx);
            Assert.Equal("Imported One", r["SubjectName"]);
            // TotalMaxMarks is the internal maximum plus the external one: 30 + 70 = 100.
            Assert.Equal(100, Convert.ToInt32(r["TotalMaxMarks"]));
        }

        [Fact]
        public void LabBatchesAndTheirStudentsAreKept()
        {
            var dal = new CAPAdminDAL();
            // The arguments after the semester are the number of batches and then the section. A
            // second setting for the same section is refused even though the count differs.
            Assert.Equal("", dal.InsertUpdateLabBatches(0, c.C.CourseId, c.C.BranchId, c.C.Sem1, 2, 1));
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateLabBatches(0, c.C.CourseId, c.C.BranchId, c.C.Sem1, 3, 1));
            int batchId = Convert.ToInt32(dal.GetLabBatches(c.C.CourseId, c.C.BranchId, c.C.Sem1, 1).Rows[0]["BatchId"]);
            // Passing the existing BatchId updates the count to 3, so the rendered list then
            // offers Batch 3.
            Assert.Equal("", dal.InsertUpdateLabBatches(batchId, c.C.CourseId, c.C.BranchId, c.C.Sem1, 3, 1));
            Assert.Contains("<option value='3'>Batch 3</option>", new General().ShowBatches(c.C.CourseId, c.C.BranchId, c.C.Sem1, 1, "All", "pick()"));

            var students = new DataTable();
            students.Columns.Add("StudentId", typeof(int)); students.Columns.Add("BatchId", typeof(int));
            students.Rows.Add(c.Students[0], 1);
            // This overload takes course, branch and semester as bytes, so their ids must be 255
            // or less; an unchecked cast would wrap larger values.
            Assert.Equal("", dal.SaveBatchStudents((byte)c.C.CourseId, (byte)c.C.BranchId, (byte)c.C.Sem1, 1, students, 1));
            students.Rows[0]["StudentId"] = c.Students[1]; students.Rows[0]["BatchId"] = 2;
            Assert.Equal("", dal.SaveBatchStudents(students, c.Students[1] + ",x"));
            DataSet list = dal.GetBatchList((byte)c.C.CourseId, (byte)c.C.BranchId, (byte)c.C.Sem1, 1, 1);
            // InBatch is 1 for the first student, saved to batch 1, and the second student's
            // BatchId is 2.
            Assert.Equal(1, Convert.ToInt32(TestDb.Row(list.Tables[0], "RollNo", c.Rolls[0])["InBatch"]));
            Assert.Equal(2, Convert.ToInt32(TestDb.Row(list.Tables[0], "RollNo", c.Rolls[1])["BatchId"]));
            // Table 1 reports the section's configured batch count, 3 after the update.
            Assert.Equal(3, Convert.ToInt32(list.Tables[1].Rows[0]["NoOfBatches"]));
            // batches with students in them stay
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteLabBatch(batchId));
            // Clone copies only the columns, so each save sends an empty list for batches 1 and 2
            // and leaves no student in them. The delete further down relies on those batches being
            // empty.
            foreach (int b in new[] { 1, 2 })
                Assert.Equal("", dal.SaveBatchStudents((byte)c.C.CourseId, (byte)c.C.BranchId, (byte)c.C.Sem1, (byte)b, students.Clone(), 1));
            Assert.False(TestDb.Has(dal.GetBatchList((byte)c.C.CourseId, (byte)c.C.BranchId, (byte)c.C.Sem1, 1, 1).Tables[0], "InBatch", 1));
            Assert.Equal("", dal.DeleteLabBatch(batchId));
            Assert.Equal(0, dal.GetLabBatches(c.C.CourseId, c.C.BranchId, c.C.Sem1, 1).Rows.Count);
        }

        [Fact]
        public void BatchRegulationsAndCreditsAreKept()
        {
            var dal = new CAPAdminDAL();
            // Regulations are keyed by course and batch year, so a second 'I' for the same pair is
            // refused whatever the marks.
            Assert.Equal("", dal.SaveBatchRegulationAndMarks('I', c.C.CourseId, 2023, "R19", 70, 30, 28, 40, 50, 25, 20, 35, 100, 50, 40, 60));
            Assert.Equal("Duplicate data not allowed..", dal.SaveBatchRegulationAndMarks('I', c.C.CourseId, 2023, "R19", 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1));
            // 'U' replaces the regulation and marks for that course and batch.
            Assert.Equal("", dal.SaveBatchRegulationAndMarks('U', c.C.CourseId, 2023, "R23", 75, 25, 30, 40, 50, 25, 20, 35, 100, 50, 40, 60));
            DataRow r = dal.GetBatchRegulationAnExamSystem(c.C.CourseId, 2023).Rows[0];
            Assert.Equal("R23", r["Regulation"]);
            // Tracing the update: the 1st, 4th and 3rd mark arguments (75, 40 and 30) come back as
            // ExtTheory, ExtTheoryPass and TotalTheoryPass.
            Assert.Equal(75, Convert.ToInt32(r["ExtTheory"]));
            Assert.Equal(40, Convert.ToInt32(r["ExtTheoryPass"]));
            Assert.Equal(30, Convert.ToInt32(r["TotalTheoryPass"]));
            int r23 = c.Subject("RG", 'T', "R23");
            c.Subject("OL", 'T', "R19");
            // Passing a batch year picks that batch's regulation, R23, so only the subject under
            // R23 is returned.
            Assert.Equal(r23, Convert.ToInt32(dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1, 2023).Rows.Cast<DataRow>().Single()["SubjectId"]));
            // the semester's own regulation picks its subjects when none is asked for
            Assert.Equal("", dal.UpdateSemesterBatchAndRegulation("Update tblSemesters Set Regulation='R23' Where SemesterId=" + c.C.Sem1));
            // The semester's own regulation, set just above through raw SQL handed to the DAL,
            // picks the subjects.
            Assert.Equal(r23, Convert.ToInt32(dal.GetSubjects(c.C.CourseId, c.C.BranchId, c.C.Sem1).Rows.Cast<DataRow>().Single()["SubjectId"]));
            // Clears the semester's regulation again so other tests in this class are not filtered
            // by it.
            Assert.Equal("", dal.UpdateSemesterBatchAndRegulation("Update tblSemesters Set Regulation=Null Where SemesterId=" + c.C.Sem1));

            // Credits are keyed by course and the from/to semester pair: 'I' inserts 20, a second
            // 'I' is refused, and 'U' overwrites the value to 24.
            Assert.Equal("", dal.InsertUpdateCredits(c.C.CourseId, c.C.Sem1, c.C.Sem2, 20, 'I'));
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateCredits(c.C.CourseId, c.C.Sem1, c.C.Sem2, 22, 'I'));
            Assert.Equal("", dal.InsertUpdateCredits(c.C.CourseId, c.C.Sem1, c.C.Sem2, 24, 'U'));
            DataSet credits = dal.GetCredits(c.C.CourseId);
            Assert.Equal(24, Convert.ToInt32(TestDb.Row(credits.Tables[0], "FromSemester", c.C.Sem1)["NoOfCredits"]));
            // Table 1 lists semesters, which includes the target semester.
            Assert.True(TestDb.Has(credits.Tables[1], "SemesterId", c.C.Sem2));
            Assert.Equal("", dal.DeleteCredits(c.C.CourseId, c.C.Sem1, c.C.Sem2));
            Assert.Equal(0, dal.GetCredits(c.C.CourseId).Tables[0].Rows.Count);
        }

        [Fact]
        public void CourseLookupsListTheClass()
        {
            var dal = new CAPAdminDAL();
            string course = "C" + c.Sfx;
            // With true, a CourseId 0 row is placed first; with false, that row is left out.
            DataTableCollection courses = dal.GetCourses(true);
            Assert.Equal("0", courses[0].Rows[0]["CourseId"].ToString());
            Assert.True(TestDb.Has(courses[0], "CourseName", course));
            Assert.False(TestDb.Has(dal.GetCourses(false)[0], "CourseId", 0));
            Assert.True(TestDb.Has(dal.getSemesters(c.C.CourseId), "SemesterId", c.C.Sem2));
            Assert.True(TestDb.Has(dal.GetBranchesByCourse(course), "BranchId", c.C.BranchId));
            Assert.True(TestDb.Has(dal.GetSelectedBranchesByCourseAndDept(c.C.DepartmentId, c.C.CourseId), "BranchId", c.C.BranchId));
            // An unknown department id gives an empty table rather than an error.
            Assert.Equal(0, dal.GetSelectedBranchesByCourseAndDept(c.C.DepartmentId + 100000, c.C.CourseId).Rows.Count);
            // Both overloads return the section's two students.
            Assert.Equal(2, dal.GetStudentsByCourseBranch(c.C.CourseId, c.C.BranchId, c.C.Sem1, 1, 'R').Rows.Count);
            Assert.Equal(2, dal.GetStudentsByCourseBranch(c.C.CourseId, c.C.BranchId, c.C.Sem1, '-').Rows.Count);
            // Only the first student gets hostel 1, room 12, so the 'H' query below with those
            // values returns that student alone.
            TestDb.Exec("update tblStudents set HostelId=1, RoomNo='12' where StudentId=@p0", c.Students[0]);
            Assert.Equal(c.Rolls[0], dal.GetStudentsByCourseBranch(c.C.CourseId, c.C.BranchId, c.C.Sem1, 'H', 1, "12", 0, 0).Rows.Cast<DataRow>().Single()["RollNo"]);
            // The 'T' query returns only the second student, the one not placed in the hostel.
            Assert.Equal(c.Rolls[1], dal.GetStudentsByCourseBranch(c.C.CourseId, c.C.BranchId, c.C.Sem1, 'T', 0, "0", 0, 0).Rows.Cast<DataRow>().Single()["RollNo"]);
            // The first semester maps to batch 2023. The second semester appears only when the
            // true overload is used.
            Assert.Equal(2023, Convert.ToInt32(TestDb.Row(dal.GetBatchAndSemester(c.C.CourseId), "SemesterId", c.C.Sem1)["Batch"]));
            Assert.False(TestDb.Has(dal.GetBatchAndSemester(c.C.CourseId), "SemesterId", c.C.Sem2));
            Assert.True(TestDb.Has(dal.GetBatchAndSemester(c.C.CourseId, true), "SemesterId", c.C.Sem2));
            // The academic year is the batch year and the next year joined by a dash.
            Assert.Equal("2023-2024", dal.GetAcademicYear(c.C.CourseId, c.C.Sem1));
            DataRow sem = TestDb.Row(dal.BindAcademicInstuctionsToGridViewOnLoad(), "SemesterId", c.C.Sem1);
            Assert.Equal(2, Convert.ToInt32(sem["NoOfStudents"]));
            // The fill methods write straight into a System.Web DropDownList, so the test builds
            // one and looks up the expected value.
            var branches = new System.Web.UI.WebControls.DropDownList();
            dal.FillBranchesToDropDown(c.C.CourseId, branches);
            Assert.NotNull(branches.Items.FindByValue(c.C.BranchId.ToString()));
            var years = new System.Web.UI.WebControls.DropDownList();
            dal.FillYearsToDropDown(c.C.CourseId, years);
            Assert.NotNull(years.Items.FindByValue(c.C.Year1.ToString()));
            Assert.True(TestDb.Has(dal.GetYearsByCourseId(c.C.CourseId), "YearId", c.C.Year1));
            Assert.Equal(2023, Convert.ToInt32(TestDb.Row(dal.GetYearsByCourseId(c.C.CourseId, true), "YearId", c.C.Year1)["Batch"]));
            Assert.True(TestDb.Has(dal.GetBranchesAndSemestersByCourseId(c.C.CourseId).Tables[1], "SemesterId", c.C.Sem1));
            Assert.True(TestDb.Has(dal.GetBranchesAndSemestersByCourseId(c.C.CourseId, true).Tables[2], "BranchId", c.C.BranchId));
            string err;
            // Both students are listed, and an empty error string means the query ran.
            Assert.Equal(2, dal.GetAllStudentsForProjects(c.C.CourseId, c.C.BranchId, c.C.Year1, 1, true, out err).Rows.Count);
            Assert.Equal("", err);
        }
    }
}
