/*
 * Tests the admin data layer's academic settings against the database through one shared
 * StaffedClass fixture. The fixture supplies a course, branch, semester and department, a suffix
 * for unique names, and a list of cleanup SQL statements. Each test makes rows tagged with that
 * suffix and drives CAPAdminDAL, and in places the General page helper, through insert, update,
 * read and delete. It checks both the status strings returned and the rows read back. Most cleanup
 * deletes go to the head of the fixture's list, ahead of statements queued earlier.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TableHelpers;

namespace CAP.Tests
{
    /// <summary>Feedback windows and reports, castes, MBA electives, news, study material, agents, academic year, licence, sections, regulations.</summary>
    public class AcademicSettingsTests : IClassFixture<StaffedClass>
    {
        /// <summary>
        /// Built once for the whole class, so the students and employees it creates stay for later
        /// tests; each test uses its own student code (W1, B1, M1…) to keep them apart.
        /// </summary>
        readonly StaffedClass f;
        /// <summary>
        /// xUnit builds a new instance for each test, so WebRequest.Begin runs before every test,
        /// while the fixture itself is shared.
        /// </summary>
        public AcademicSettingsTests(StaffedClass f) { this.f = f; WebRequest.Begin(); }

        [Fact]
        public void FeedbackWindowsAreReplacedCheckedAndOpenForTheClass()
        {
            var dal = new CAPAdminDAL();
            string roll;
            f.Student("W1", out roll);
            int b = f.B, s = f.S;
            // del is the statement the DAL runs to clear this branch and semester's windows before
            // it writes the new ones, and it is also queued as cleanup; dates are dd-MMM-yyyy
            // text, the form the DAL takes and returns.
            string del = "delete from tblfeedbacksettings where branchid=" + b + " and semesterid=" + s, today = DateTime.Today.ToString("dd-MMM-yyyy");
            f.Cleanup.Insert(0, del);
            // Term 1 lies wholly in January 2020 and term 2 runs from today to ten days ahead, so
            // only term 2 is open today.
            DataTable win = Tbl("BranchId:int,SemesterId:int,Term:int,FromDate,ToDate", new object[] { b, s, 1, "01-Jan-2020", "31-Jan-2020" },
                new object[] { b, s, 2, today, DateTime.Today.AddDays(10).ToString("dd-MMM-yyyy") });
            Ok(dal.SaveFeedbackSettings(del, win, s.ToString()));
            // Read by course id, the windows come back with ToDate as the same text that was
            // saved.
            Assert.Equal("31-Jan-2020", dal.GetFeedbackSettings(f.C).Select("Term=1")[0]["ToDate"]);
            // Read by roll number, the rows carry an Open column, which is 1 for term 2 because
            // today falls inside it.
            DataTable mine = dal.GetFeedbackSettings(roll);
            Assert.Equal(1, Int(mine.Select("Term=2")[0]["Open"]));
            // overlapping terms and a window ending before it starts are refused; the old windows stay
            win.Rows.Add(b, s, 3, "15-Jan-2020", "20-Feb-2020");
            Assert.Contains("overlap", dal.SaveFeedbackSettings(del, win, s.ToString()));
            // A From date of 10-Feb after a To date of 01-Feb is refused before anything is
            // written.
            Assert.Contains("must not be after", dal.UpdateFeedbackSetting(b, s, 1, "10-Feb-2020", "01-Feb-2020"));
            Ok(dal.UpdateFeedbackSetting(b, s, 1, "01-Feb-2020", "10-Feb-2020"));
            // The 10-Feb end shows the single update took and that the refused save kept term 1;
            // deleting term 1 leaves only term 2.
            Assert.Equal("10-Feb-2020", dal.GetFeedbackSettings(f.C).Select("Term=1")[0]["ToDate"]); Ok(dal.DeleteFeedbackSetting(b, s, 1));
            Assert.Single(dal.GetFeedbackSettings(f.C).Rows);
        }

        [Fact]
        public void FeedbackPostedShowsInTheClassDepartmentAndFacultyReports()
        {
            var dal = new CAPAdminDAL();
            string r1, r2, q = "Explains clearly " + f.Sfx;
            f.Student("B1", out r1); f.Student("B2", out r2);
            // posted is filled later by GetStudentFeedback's out parameter.
            int emp = f.Employee("Lecturer"), posted;
            int subject = f.Subject("FB");
            TestDb.Exec("insert into tblFeedbackQuestions (Question, CategoryId) values (@p0, 1)", q);
            // The master insert gives SerialNo explicitly, so the next serial is max + 1; ifnull
            // makes it 1 on an empty table.
            int qid = TestDb.Int("select QuestionId from tblFeedbackQuestions where Question=@p0", q), serial = TestDb.Int("select ifnull(max(SerialNo), 0) + 1 from tblStudentFeedbackMaster");
            // Answers go before the master and question rows they refer to, all ahead of the
            // fixture's own cleanup.
            f.Cleanup.InsertRange(0, new[] { "delete from tblStudentFeedback where QuestionId=" + qid,
                "delete from tblStudentFeedbackMaster where EmployeeId=" + emp, "delete from tblFeedbackQuestions where QuestionId=" + qid });
            // Positional insert: the values must follow the table's column order.
            TestDb.Exec("insert into tblStudentFeedbackMaster values (@p0, @p1, @p2, @p3, 1, 1, now())", serial, r1, emp, subject);
            // One answer with grade 1, which the reports below count as 4 points (Excellent).
            TestDb.Exec("insert into tblStudentFeedback values (@p0, @p1, 1)", serial, qid);

            // Table 0 holds per-employee posted counts and table 3 per-question points; one answer
            // gives NoOfPosted 1 and NoOfPoints 4.
            DataSet cls = dal.GetClassFeedback(f.C, f.B, f.S, 1, 1);
            Assert.Equal(1, Int(TestDb.Row(cls.Tables[0], "EmployeeId", emp)["NoOfPosted"]));
            Assert.Equal(4, Int(cls.Tables[3].Select("EmployeeId=" + emp + " and QuestionId=" + qid)[0]["NoOfPoints"]));
            // One answer of 4 points out of a 4-point maximum gives 100 percent for the
            // department.
            Assert.Equal(100.0, Dbl(TestDb.Row(dal.GetFeedbackByDepartment(f.D, 1), "EmployeeId", emp)["Percentage"]));
            DataTable list = dal.GetFeedbackStudentsList(f.B, f.S, 1, 1);
            Assert.Equal("Posted", TestDb.Row(list, "RollNo", r1)["Status"]);
            TestDb.Exec("insert into tblFeedbackQuestions (Question, CategoryId) values (@p0, 2)", "Sports " + f.Sfx);
            int act = TestDb.Int("select QuestionId from tblFeedbackQuestions where Question=@p0", "Sports " + f.Sfx);
            f.Cleanup.InsertRange(0, new[] { "delete from tblActivityFeedback where QuestionId=" + act, "delete from tblFeedbackQuestions where QuestionId=" + act });
            // An activity answer (question category 2, grade 2) for the same student, which must
            // stay out of the faculty reports.
            TestDb.Exec("insert into tblActivityFeedback values (@p0, @p1, 2, 1, now())", r1, act);
            Assert.True(TestDb.Has(dal.GetFeedbackCategories(), "CategoryName", "Activities"));
            Assert.Equal(1, Int(dal.GetGeneralActivityFeedbackReport(1).Select("QuestionId=" + act + " and GradeId=2")[0]["NoOfStudents"]));
            Assert.True(TestDb.Has(dal.GetFeedbackActivities(), "ActivityId", act));
            // Three tables come back, and posted counts the one student who answered.
            Assert.Equal(3, dal.GetStudentFeedback(emp, subject, 1, 1, out posted).Tables.Count); Assert.Equal(1, posted);
            string html = new General().ShowFeedbackReport(emp, subject, 1, 1, 0, 'S');
            Assert.Contains(q, html); Assert.Contains("Excellent:4", html); Assert.DoesNotContain("Sports " + f.Sfx, html);
            // the class's feedback as the detailed and group reports read it (an Excellent is 100%; the activity is not a faculty question)
            cls = dal.GetClassFeedback(f.C, f.B, f.S, 1, 1);
            // The static is set before the two reports are built; with a 4-point maximum the
            // single Excellent reads 100.
            General.FeedbackMaxPoints = Convert.ToInt32(dal.GetGradeList().Compute("MAX(GradePoints)", ""));   // as site/Global.asax sets it
            html = new General().GenerateDetailedFeedbackReport(cls, "") + new General().GenerateGroupFeedbackReport(cls, "");
            Assert.Contains(q, html); Assert.DoesNotContain("Sports " + f.Sfx, html); Assert.DoesNotContain("style24", html);
            Assert.Contains("100</td><td class='cellBorder'>Excellent</td>", html);
            Assert.Contains(TestDb.Scalar("select DepartmentName from tblDepartments where DepartmentId=@p0", f.D) + "</td><td class='cellBorder' align='right'>100</td>", html);
            // a feedback posted by roll number goes into the term whose window is open today, once a term
            string del = "delete from tblfeedbacksettings where branchid=" + f.B + " and semesterid=" + f.S;
            f.Cleanup.Insert(0, del);
            Ok(dal.SaveFeedbackSettings(del, Tbl("BranchId:int,SemesterId:int,Term:int,FromDate,ToDate", new object[] { f.B, f.S, 1, "01-Jan-2020",
                DateTime.Today.AddDays(1).ToString("dd-MMM-yyyy") }), f.S.ToString()));
            // The answer rows carry SerialNo 0; the stored master row is checked afterwards for
            // its term.
            DataTable answers = Tbl("SerialNo:int,QuestionId:int,GradeId:int", new object[] { 0, qid, 2 });
            Ok(dal.InsertStudentFeedback(r2, emp, subject, answers));
            // A second post by the same student for the same employee and subject in that term is
            // refused.
            Assert.Contains("already given", dal.InsertStudentFeedback(r2, emp, subject, answers));
            Assert.Equal(1, Int(TestDb.Scalar("select TermId from tblStudentFeedbackMaster where RollNo=@p0", r2)));
        }

        [Fact]
        public void CastesAndSubCastesAreKept()
        {
            var dal = new CAPAdminDAL();
            // The nested select is wrapped in derived table x so each delete's filter does not
            // read tblCastes directly; sub-castes (ParentId) are deleted before their parents.
            string c = "Caste " + f.Sfx, like = "(select CasteId from (select CasteId from tblCastes where CasteName like '%" + f.Sfx + "') x)";
            f.Cleanup.InsertRange(0, new[] { "delete from tblCastes where ParentId in " + like, "delete from tblCastes where CasteId in " + like });
            // Id 0 inserts; the same name a second time returns the duplicate message.
            Ok(dal.InsertUpdateCaste(0, c)); Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateCaste(0, c));
            int id = Int(TestDb.Row(dal.GetCastes(), "CasteName", c)["CasteId"]);
            // The third argument makes this a sub-caste of id.
            Ok(dal.InsertUpdateCaste(0, "Sub " + f.Sfx, id));
            int sub = Int(TestDb.Row(dal.GetCastes(id), "CasteName", "Sub " + f.Sfx)["CasteId"]);
            // A caste with a sub-caste under it is refused.
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteCaste(id));
            // Renaming and deleting the sub-caste frees the parent for deletion.
            Ok(dal.InsertUpdateCaste(sub, "Sub caste " + f.Sfx, id)); Ok(dal.DeleteCaste(sub)); Ok(dal.DeleteCaste(id));
            Assert.False(TestDb.Has(dal.GetCastes(), "CasteId", id));
        }

        [Fact]
        public void MbaSpecialisationsAndElectivesOfABatch()
        {
            var dal = new CAPAdminDAL();
            string roll;
            int sid = f.Student("M1", out roll), b = f.B, s = f.S, c = f.C;
            // Finance is expected among the elective areas already in the database.
            Assert.True(TestDb.Has(dal.GetMBAElectiveAreas(), "ElectiveArea", "Finance"));
            f.Cleanup.InsertRange(0, new[] { "delete from tblMBASpecializations where Specialization like '%" + f.Sfx + "'", "delete from tblMBABatchElectives where BranchId=" + b });
            Ok(dal.SaveMBASpecialization(0, "Banking " + f.Sfx, 1, 2));
            // Still a duplicate although the last argument differs (3 against 2).
            Assert.Equal("Duplicate data not allowed..", dal.SaveMBASpecialization(0, "Banking " + f.Sfx, 1, 3));
            int sp = Int(TestDb.Row(dal.GetMBASpecializations(1), "Specialization", "Banking " + f.Sfx)["SerialNo"]);
            Ok(dal.SaveMBASpecialization(sp, "Banking and Insurance " + f.Sfx, 1, 2)); Ok(dal.DeleteMBASpecialization(sp));
            Assert.False(TestDb.Has(dal.GetMBASpecializations(1), "SerialNo", sp));

            // Two electives offered to batch 2023 of the fixture's class.
            DataTable offered = Tbl("CourseId:int,Batch:int,BranchId:int,SemesterId:int,ElectiveId:int", new object[] { c, 2023, b, s, 1 }, new object[] { c, 2023, b, s, 2 });
            string del = "delete from tblMBABatchElectives where Batch=2023 and BranchId=" + b + " and SemesterId=" + s;
            // del clears this batch, branch and semester first, then the offered rows are written.
            Ok(dal.SaveBatchElectives(del, offered));
            // Both overloads, with and without the batch, return the two offered rows.
            Assert.True(dal.GetBatchElectives(c, 2023, s, b).Rows.Count == 2 && dal.GetBatchElectives(c, s, b).Rows.Count == 2);
            DataTable chosen = Tbl("StudentId:int,SemesterId:int,ElectiveId:int", new object[] { sid, s, 2 });
            Ok(dal.SaveStudentsElectives(b, s, chosen));
            DataSet ds = dal.GetStudentsElectives(c, 2023, b, s);
            // Table 1 lists the two offered electives; table 2 gives the student's pick, elective
            // 2, as Marketing.
            Assert.Equal(2, ds.Tables[1].Rows.Count); Assert.Equal("Marketing", TestDb.Row(ds.Tables[2], "StudentId", sid)["ElectiveArea"]);
            // Clone copies only the columns, so this save deletes the batch's electives and adds
            // none.
            Ok(dal.SaveBatchElectives(del, offered.Clone())); Assert.Empty(dal.GetBatchElectives(c, 2023, s, b).Rows);
        }

        [Fact]
        public void NewsIsPutInChangedShownAndRemoved()
        {
            var dal = new CAPAdminDAL();
            string n = "Results out " + f.Sfx;
            f.Cleanup.Add("delete from tblNewsEvents where EventDesc like '%" + f.Sfx + "'");
            Ok(dal.InsertUpdateDeleteNewsEvent(0, n, "I"));
            int id = Int(TestDb.Row(dal.GetNewsEvents(), "EventDesc", n)["SerialNo"]);
            Ok(dal.InsertUpdateDeleteNewsEvent(id, "Semester " + n, "U"));
            // The static renderer wraps current news in a marquee, so the updated text must
            // appear.
            string html = General.getNewsAndEvents();
            Assert.StartsWith("<marquee", html); Assert.Contains("Semester " + n, html); Ok(dal.InsertUpdateDeleteNewsEvent(id, "", "D"));
            Assert.False(TestDb.Has(dal.GetNewsEvents(), "SerialNo", id));
        }

        [Fact]
        public void StudyMaterialIsUploadedFoundByStudentsAndRemoved()
        {
            var dal = new CAPAdminDAL();
            string roll;
            int sid = f.Student("S1", out roll), id, other, c = f.C, b = f.B, s = f.S;
            f.Cleanup.Insert(0, "delete from tblResources where ResTitle like '%" + f.Sfx + "'");
            // Each save returns the new ResourceId; the second upload has branch 0 and semester
            // -1, and its id is larger.
            Ok(dal.saveResource("Unit 1 notes " + f.Sfx, 1, "7", c, b, "u1.pdf", out id, s));
            Ok(dal.saveResource("Old papers " + f.Sfx, 2, "8", c, 0, "qp.zip", out other, -1)); Assert.True(id > 0 && other > id);
            // The first upload is found both by class and type and by the "7" value given at
            // upload.
            Assert.True(TestDb.Has(dal.getResources(c, b, 1, s), "ResourceId", id)); Assert.True(TestDb.Has(dal.getResources(0, 0, 1, -1, 7), "ResourceId", id));
            // A student search by title text also finds it.
            Assert.True(TestDb.Has(dal.getResources(sid, 0, "notes " + f.Sfx), "ResourceId", id));
            var ddl = new System.Web.UI.WebControls.DropDownList();
            // The given prompt item comes first, followed by the resource types, the first being
            // Lecture Notes.
            new General().FillResourceTypes(ddl, "0", "--Select--", "");
            Assert.Equal(new[] { "--Select--", "Lecture Notes" }, ddl.Items.Cast<System.Web.UI.WebControls.ListItem>().Take(2).Select(i => i.Text).ToArray());
            // After deletion, the student's search with empty text no longer returns it.
            Ok(dal.DeleteResources(id)); Assert.False(TestDb.Has(dal.getResources(sid, 0, ""), "ResourceId", id));
        }

        [Fact]
        public void AgentsAndTheStudentsTheyBrought()
        {
            var dal = new CAPAdminDAL();
            string code = "AG" + f.Sfx, roll;
            f.Cleanup.Add("delete from tblAgents where AgentCode='" + code + "'");
            Ok(dal.InsertUpdateAgent(0, code, "Agent " + f.Sfx, "Guntur", "9000000011", ""));
            // A duplicate is judged by agent code, whatever the other fields are.
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateAgent(0, code, "Other", "", "", ""));
            int id = Int(TestDb.Row(dal.GetAgents(), "AgentCode", code)["AgentId"]), sid = f.Student("G1", out roll);
            Ok(dal.InsertUpdateAgent(id, code, "Agent Rao " + f.Sfx, "Vijayawada", "9000000011", "9000000012"));
            // The student is linked to the agent directly in the table.
            TestDb.Exec("update tblStudents set AgentId=@p0 where StudentId=@p1", id, sid);
            Assert.True(TestDb.Has(dal.GetAgentStudents(f.C, 0, 0, id), "RollNo", roll));
            // Refused while a student still refers to the agent; clearing the link lets the delete
            // go through.
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteAgent(id));
            TestDb.Exec("update tblStudents set AgentId=null where StudentId=@p0", sid);
            Ok(dal.DeleteAgent(id)); Assert.False(TestDb.Has(dal.GetAgents(), "AgentId", id));
        }

        [Fact]
        public void AcademicYearLicenceSectionsAndRegulations()
        {
            var dal = new CAPAdminDAL();
            int from, to, a, b;
            // The current year is kept and restored in finally; from 0 means none was stored, and
            // then nothing is restored.
            dal.GetAcadamicYear(out from, out to);
            try
            {
                // A To year equal to the From year is refused.
                Assert.StartsWith("To year must be after", dal.SaveAcadamicYear(2024, 2024)); Ok(dal.SaveAcadamicYear(2024, 2025));
                dal.GetAcadamicYear(out a, out b);
                Assert.Equal(new[] { 2024, 2025 }, new[] { a, b });
            }
            finally { if (from > 0) dal.SaveAcadamicYear(from, to); }
            Ok(dal.UpdateLicEndDate("31-Mar-2030")); Assert.Equal("31-Mar-2030", TestDb.Scalar("select LicenseEndDate from tblLicense"));

            int c = f.C, br = f.B;
            f.Cleanup.Insert(0, "delete from tblBranchSections where BranchId=" + br);
            // Three sections for branch br, batch 2023; the same course, batch and branch again is
            // a duplicate even with a different count.
            Ok(dal.SaveBranchSections(0, c, 2023, br, 3)); Assert.Equal("Duplicate data not allowed..", dal.SaveBranchSections(0, c, 2023, br, 2));
            int serial = Int(dal.GetBranchSections(c, br, 2023).Rows[0]["SerialNo"]);
            // A count of 3 gives sections named A, B and C; the update then sets 4 on the same
            // SerialNo.
            Assert.Equal(new[] { "A", "B", "C" }, Col(dal.getSections(br), "SectionName")); Ok(dal.SaveBranchSections(serial, c, 2023, br, 4));
            // After the delete, a course-wide read with 0 for branch and batch finds nothing.
            Ok(dal.DeleteBranchSections(serial)); Assert.Empty(dal.GetBranchSections(c, 0, 0).Rows);

            // A regulation code made from R and the first four characters of the suffix.
            string reg = "R" + f.Sfx.Substring(0, 4);
            TestDb.Exec("update tblSemesters set Regulation=@p0 where CourseId=@p1", reg, c);
            Assert.True(TestDb.Has(dal.GetRegulations(c), "Regulation", reg) && TestDb.Has(dal.GetRegulations(), "Regulation", reg));
            string html = new General().FillRegulations(c, "-1", "-Select-");
            // The options list the course's regulation and also an SS option.
            Assert.Contains("<option value='" + reg + "'>" + reg + "</option>", html); Assert.Contains("<option value='SS'>SS</option>", html);
        }
    }
}
