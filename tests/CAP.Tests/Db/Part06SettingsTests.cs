using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Feedback windows and reports, castes, MBA electives, news, study material, agents, academic year, licence, sections, regulations.</summary>
    public class Part06SettingsTests : IClassFixture<Part06Fixture>
    {
        readonly Part06Fixture f;
        public Part06SettingsTests(Part06Fixture f) { this.f = f; Part06Web.Begin(); }

        static bool Has(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Any(r => r[col].ToString() == val.ToString());
        static DataRow Row(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Single(r => r[col].ToString() == val.ToString());

        [Fact]
        public void FeedbackWindowsAreReplacedCheckedAndOpenForTheClass()
        {
            var dal = new CAPAdminDAL();
            string roll;
            f.Student("W1", out roll);
            int b = f.Cls.BranchId, s = f.Cls.Sem1;
            string del = "delete from tblfeedbacksettings where branchid=" + b + " and semesterid=" + s;
            f.Cleanup.Insert(0, del);
            var win = new DataTable();
            foreach (string c in new[] { "BranchId", "SemesterId", "Term" }) win.Columns.Add(c, typeof(int));
            win.Columns.Add("FromDate"); win.Columns.Add("ToDate");
            string today = DateTime.Today.ToString("dd-MMM-yyyy");
            win.Rows.Add(b, s, 1, "01-Jan-2020", "31-Jan-2020"); win.Rows.Add(b, s, 2, today, DateTime.Today.AddDays(10).ToString("dd-MMM-yyyy"));
            Assert.Equal("", dal.SaveFeedbackSettings(del, win, s.ToString()));
            DataTable byCourse = dal.GetFeedbackSettings(f.Cls.CourseId);
            Assert.Equal("31-Jan-2020", byCourse.Select("Term=1")[0]["ToDate"]);
            DataTable mine = dal.GetFeedbackSettings(roll);
            Assert.Equal(1, Convert.ToInt32(mine.Select("Term=2")[0]["Open"]));
            Assert.Equal(0, Convert.ToInt32(mine.Select("Term=1")[0]["Open"]));
            // overlapping terms and a window ending before it starts are refused; the old windows stay
            win.Rows.Add(b, s, 3, "15-Jan-2020", "20-Feb-2020");
            Assert.Contains("overlap", dal.SaveFeedbackSettings(del, win, s.ToString()));
            Assert.Equal(2, dal.GetFeedbackSettings(f.Cls.CourseId).Rows.Count);
            Assert.Contains("must not be after", dal.UpdateFeedbackSetting(b, s, 1, "10-Feb-2020", "01-Feb-2020"));
            Assert.Equal("", dal.UpdateFeedbackSetting(b, s, 1, "01-Feb-2020", "10-Feb-2020"));
            Assert.Equal("10-Feb-2020", dal.GetFeedbackSettings(f.Cls.CourseId).Select("Term=1")[0]["ToDate"]);
            Assert.Equal("", dal.DeleteFeedbackSetting(b, s, 1));
            Assert.Single(dal.GetFeedbackSettings(f.Cls.CourseId).Rows);
        }

        [Fact]
        public void FeedbackPostedShowsInTheClassDepartmentAndFacultyReports()
        {
            var dal = new CAPAdminDAL();
            string r1, r2;
            f.Student("B1", out r1); f.Student("B2", out r2);
            int emp = f.Employee("Lecturer");
            Assert.Equal("", dal.InsertUpdateSubject(0, "FB" + f.Sfx, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, "Feedback Maths " + f.Sfx, 'T', 3, 4, "FM" + f.Sfx, 5, 0, "", 0,
                30, 12, 30, 12, 70, 28, 100, 40, 1));
            int subject = Part01Db.Int("select SubjectId from tblSubjects where SubjectCode=@p0", "FB" + f.Sfx);
            f.Cleanup.Add("delete from tblSubjects where SubjectId=" + subject);
            string q = "Explains clearly " + f.Sfx;
            Part01Db.Exec("insert into tblFeedbackQuestions (Question, CategoryId) values (@p0, 1)", q);
            int qid = Part01Db.Int("select QuestionId from tblFeedbackQuestions where Question=@p0", q);
            int serial = Part01Db.Int("select ifnull(max(SerialNo), 0) + 1 from tblStudentFeedbackMaster");
            f.Cleanup.Add("delete from tblStudentFeedback where QuestionId=" + qid);
            f.Cleanup.Add("delete from tblStudentFeedbackMaster where EmployeeId=" + emp);
            f.Cleanup.Add("delete from tblFeedbackQuestions where QuestionId=" + qid);
            Part01Db.Exec("insert into tblStudentFeedbackMaster (SerialNo, RollNo, EmployeeId, SubjectId, SectionId, TermId, PostedDate) values (@p0, @p1, @p2, @p3, 1, 1, now())", serial, r1, emp, subject);
            Part01Db.Exec("insert into tblStudentFeedback values (@p0, @p1, 1)", serial, qid);

            DataSet cls = dal.GetClassFeedback(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 1, 1);
            Assert.Equal(1L, Convert.ToInt64(Row(cls.Tables[0], "EmployeeId", emp)["NoOfStudents"]));
            Assert.True(Has(cls.Tables[1], "QuestionId", qid));
            Assert.Equal(1L, Convert.ToInt64(cls.Tables[3].Select("QuestionId=" + qid + " and GradeId=1")[0]["NoOfStudents"]));
            Assert.Equal(100.0, Convert.ToDouble(Row(dal.GetFeedbackByDepartment(f.Cls.DepartmentId, 1), "EmployeeId", emp)["Percentage"]));
            DataTable list = dal.GetFeedbackStudentsList(f.Cls.BranchId, f.Cls.Sem1, 1, 1);
            Assert.Equal("Posted", Row(list, "RollNo", r1)["Status"]);
            Assert.Equal("Not Posted", Row(list, "RollNo", r2)["Status"]);
            Assert.True(Has(dal.GetFeedbackCategories(), "CategoryName", "Activities"));
            Assert.NotNull(dal.GetGeneralActivityFeedbackReport(1));
            Assert.NotNull(dal.GetFeedbackActivities());
            int posted;
            Assert.Equal(3, dal.GetStudentFeedback(emp, subject, 1, 1, out posted).Tables.Count);
            Assert.Equal(1, posted);
            string html = new General().ShowFeedbackReport(emp, subject, 1, 1, 0, 'S');
            Assert.Contains(q, html);
            Assert.Contains("Excellent", html);
        }

        [Fact]
        public void CastesAndSubCastesAreKept()
        {
            var dal = new CAPAdminDAL();
            string c = "Caste " + f.Sfx;
            f.Cleanup.Insert(0, "delete from tblCastes where CasteName like '%" + f.Sfx + "'");
            f.Cleanup.Insert(0, "delete from tblCastes where ParentId in (select CasteId from (select CasteId from tblCastes where CasteName like '%" + f.Sfx + "') x)");
            Assert.Equal("", dal.InsertUpdateCaste(0, c));
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateCaste(0, c));
            int id = (int)Row(dal.GetCastes(), "CasteName", c)["CasteId"];
            Assert.Equal("", dal.InsertUpdateCaste(0, "Sub " + f.Sfx, id));
            int sub = (int)Row(dal.GetCastes(id), "CasteName", "Sub " + f.Sfx)["CasteId"];
            Assert.False(Has(dal.GetCastes(), "CasteId", sub));
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteCaste(id));
            Assert.Equal("", dal.InsertUpdateCaste(sub, "Sub caste " + f.Sfx, id));
            Assert.Equal("", dal.DeleteCaste(sub));
            Assert.Equal("", dal.DeleteCaste(id));
            Assert.False(Has(dal.GetCastes(), "CasteId", id));
        }

        [Fact]
        public void MbaSpecialisationsAndElectivesOfABatch()
        {
            var dal = new CAPAdminDAL();
            string roll;
            int sid = f.Student("M1", out roll);
            Assert.True(Has(dal.GetMBAElectiveAreas(), "ElectiveArea", "Finance"));
            f.Cleanup.Insert(0, "delete from tblMBASpecializations where Specialization like '%" + f.Sfx + "'");
            f.Cleanup.Insert(0, "delete from tblMBABatchElectives where BranchId=" + f.Cls.BranchId);
            Assert.Equal("", dal.SaveMBASpecialization(0, "Banking " + f.Sfx, 1, 2));
            Assert.Equal("Duplicate data not allowed..", dal.SaveMBASpecialization(0, "Banking " + f.Sfx, 1, 3));
            int sp = (int)Row(dal.GetMBASpecializations(1), "Specialization", "Banking " + f.Sfx)["SerialNo"];
            Assert.Equal("", dal.SaveMBASpecialization(sp, "Banking and Insurance " + f.Sfx, 1, 2));
            Assert.True(Has(dal.GetMBASpecializations(0), "Specialization", "Banking and Insurance " + f.Sfx));
            Assert.Equal("", dal.DeleteMBASpecialization(sp));
            Assert.False(Has(dal.GetMBASpecializations(1), "SerialNo", sp));

            var offered = new DataTable();
            foreach (string c in new[] { "CourseId", "Batch", "BranchId", "SemesterId", "ElectiveId" }) offered.Columns.Add(c, typeof(int));
            offered.Rows.Add(f.Cls.CourseId, 2023, f.Cls.BranchId, f.Cls.Sem1, 1); offered.Rows.Add(f.Cls.CourseId, 2023, f.Cls.BranchId, f.Cls.Sem1, 2);
            string del = "delete from tblMBABatchElectives where Batch=2023 and BranchId=" + f.Cls.BranchId + " and SemesterId=" + f.Cls.Sem1;
            Assert.Equal("", dal.SaveBatchElectives(del, offered));
            Assert.Equal("", dal.SaveBatchElectives(del, offered));
            Assert.Equal(2, dal.GetBatchElectives(f.Cls.CourseId, 2023, f.Cls.Sem1, f.Cls.BranchId).Rows.Count);
            Assert.Equal(2, dal.GetBatchElectives(f.Cls.CourseId, f.Cls.Sem1, f.Cls.BranchId).Rows.Count);
            var chosen = new DataTable();
            foreach (string c in new[] { "StudentId", "SemesterId", "ElectiveId" }) chosen.Columns.Add(c, typeof(int));
            chosen.Rows.Add(sid, f.Cls.Sem1, 2);
            Assert.Equal("", dal.SaveStudentsElectives(f.Cls.BranchId, f.Cls.Sem1, chosen));
            Assert.Equal("", dal.SaveStudentsElectives(f.Cls.BranchId, f.Cls.Sem1, chosen));
            DataSet ds = dal.GetStudentsElectives(f.Cls.CourseId, 2023, f.Cls.BranchId, f.Cls.Sem1);
            Assert.True(Has(ds.Tables[0], "RollNo", roll));
            Assert.Equal(2, ds.Tables[1].Rows.Count);
            Assert.Equal("Marketing", Row(ds.Tables[2], "StudentId", sid)["ElectiveArea"]);
            Assert.Equal("", dal.SaveBatchElectives(del, offered.Clone()));
            Assert.Empty(dal.GetBatchElectives(f.Cls.CourseId, 2023, f.Cls.Sem1, f.Cls.BranchId).Rows);
        }

        [Fact]
        public void NewsIsPutInChangedShownAndRemoved()
        {
            var dal = new CAPAdminDAL();
            string n = "Results out " + f.Sfx;
            f.Cleanup.Add("delete from tblNewsEvents where EventDesc like '%" + f.Sfx + "'");
            Assert.Equal("", dal.InsertUpdateDeleteNewsEvent(0, n, "I"));
            int id = (int)Row(dal.GetNewsEvents(), "EventDesc", n)["SerialNo"];
            Assert.Equal("", dal.InsertUpdateDeleteNewsEvent(id, "Semester " + n, "U"));
            string html = General.getNewsAndEvents();
            Assert.Contains("Semester " + n, html);
            Assert.StartsWith("<marquee", html);
            Assert.Equal("", dal.InsertUpdateDeleteNewsEvent(id, "", "D"));
            Assert.False(Has(dal.GetNewsEvents(), "SerialNo", id));
        }

        [Fact]
        public void StudyMaterialIsUploadedFoundByStudentsAndRemoved()
        {
            var dal = new CAPAdminDAL();
            string roll;
            int sid = f.Student("S1", out roll);
            f.Cleanup.Insert(0, "delete from tblResources where ResTitle like '%" + f.Sfx + "'");
            int id, other;
            Assert.Equal("", dal.saveResource("Unit 1 notes " + f.Sfx, 1, "7", f.Cls.CourseId, f.Cls.BranchId, "u1.pdf", out id, f.Cls.Sem1));
            Assert.Equal("", dal.saveResource("Old papers " + f.Sfx, 2, "8", f.Cls.CourseId, 0, "qp.zip", out other, -1));
            Assert.True(id > 0 && other > id);
            Assert.True(Has(dal.getResources(f.Cls.CourseId, f.Cls.BranchId, 1, f.Cls.Sem1), "ResourceId", id));
            Assert.False(Has(dal.getResources(f.Cls.CourseId, f.Cls.BranchId, 2, f.Cls.Sem1), "ResourceId", id));
            Assert.True(Has(dal.getResources(f.Cls.CourseId, f.Cls.BranchId, 2, f.Cls.Sem1), "ResourceId", other));
            Assert.True(Has(dal.getResources(0, 0, 1, -1, 7), "ResourceId", id));
            Assert.False(Has(dal.getResources(0, 0, 1, -1, 8), "ResourceId", id));
            Assert.True(Has(dal.getResources(sid, 0, "notes " + f.Sfx), "ResourceId", id));
            Assert.False(Has(dal.getResources(sid, 2, ""), "ResourceId", id));
            Assert.Equal("Lecture Notes", Row(dal.GetResourceTypes(), "ResourceTypeId", 1)["ResourceType"]);
            var ddl = new System.Web.UI.WebControls.DropDownList();
            new General().FillResourceTypes(ddl, "0", "--Select--", "");
            Assert.Equal("--Select--", ddl.Items[0].Text);
            Assert.Equal("Lecture Notes", ddl.Items[1].Text);
            Assert.Equal("", dal.DeleteResources(id));
            Assert.False(Has(dal.getResources(sid, 0, ""), "ResourceId", id));
        }

        [Fact]
        public void AgentsAndTheStudentsTheyBrought()
        {
            var dal = new CAPAdminDAL();
            string code = "AG" + f.Sfx;
            f.Cleanup.Add("delete from tblAgents where AgentCode like '%" + f.Sfx + "'");
            Assert.Equal("", dal.InsertUpdateAgent(0, code, "Agent " + f.Sfx, "Guntur", "9000000011", ""));
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateAgent(0, code, "Other", "", "", ""));
            int id = (int)Row(dal.GetAgents(), "AgentCode", code)["AgentId"];
            Assert.Equal("", dal.InsertUpdateAgent(id, code, "Agent Rao " + f.Sfx, "Vijayawada", "9000000011", "9000000012"));
            string roll;
            int sid = f.Student("G1", out roll);
            Part01Db.Exec("update tblStudents set AgentId=@p0 where StudentId=@p1", id, sid);
            Assert.True(Has(dal.GetAgentStudents(f.Cls.CourseId, 0, 0, id), "RollNo", roll));
            Assert.True(Has(dal.GetAgentStudents(0, 0, f.Cls.BranchId, 0), "AgentName", "Agent Rao " + f.Sfx));
            Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteAgent(id));
            Part01Db.Exec("update tblStudents set AgentId=null where StudentId=@p0", sid);
            Assert.Equal("", dal.DeleteAgent(id));
            Assert.False(Has(dal.GetAgents(), "AgentId", id));
        }

        [Fact]
        public void AcademicYearLicenceSectionsAndRegulations()
        {
            var dal = new CAPAdminDAL();
            int from, to;
            dal.GetAcadamicYear(out from, out to);
            try
            {
                Assert.StartsWith("To year must be after", dal.SaveAcadamicYear(2024, 2024));
                Assert.Equal("", dal.SaveAcadamicYear(2024, 2025));
                int a, b;
                dal.GetAcadamicYear(out a, out b);
                Assert.Equal(2024, a); Assert.Equal(2025, b);
            }
            finally { if (from > 0) dal.SaveAcadamicYear(from, to); }
            Assert.Equal("", dal.UpdateLicEndDate("31-Mar-2030"));
            Assert.Equal("31-Mar-2030", Part01Db.Scalar("select LicenseEndDate from tblLicense"));

            f.Cleanup.Insert(0, "delete from tblBranchSections where BranchId=" + f.Cls.BranchId);
            Assert.Equal("", dal.SaveBranchSections(0, f.Cls.CourseId, 2023, f.Cls.BranchId, 3));
            Assert.Equal("Duplicate data not allowed..", dal.SaveBranchSections(0, f.Cls.CourseId, 2023, f.Cls.BranchId, 2));
            int serial = (int)dal.GetBranchSections(f.Cls.CourseId, f.Cls.BranchId, 2023).Rows[0]["SerialNo"];
            Assert.Equal(new[] { "A", "B", "C" }, dal.getSections(f.Cls.BranchId).Rows.Cast<DataRow>().Select(r => r["SectionName"].ToString()).ToArray());
            Assert.Equal("", dal.SaveBranchSections(serial, f.Cls.CourseId, 2023, f.Cls.BranchId, 4));
            Assert.Equal(4, Convert.ToInt32(dal.GetBranchSections(f.Cls.CourseId, 0, 0).Rows[0]["NoOfSections"]));
            Assert.Equal("", dal.DeleteBranchSections(serial));
            Assert.Empty(dal.GetBranchSections(f.Cls.CourseId, 0, 0).Rows);
            Assert.Single(dal.getSections(f.Cls.BranchId).Rows);

            string reg = "R" + f.Sfx.Substring(0, 4);
            Part01Db.Exec("update tblSemesters set Regulation=@p0 where CourseId=@p1", reg, f.Cls.CourseId);
            Assert.True(Has(dal.GetRegulations(f.Cls.CourseId), "Regulation", reg));
            Assert.True(Has(dal.GetRegulations(), "Regulation", reg));
            string html = new General().FillRegulations(f.Cls.CourseId, "-1", "-Select-");
            Assert.Contains("<option value='" + reg + "'>" + reg + "</option>", html);
            Assert.Contains("<option value='SS'>SS</option>", html);
        }
    }
}
