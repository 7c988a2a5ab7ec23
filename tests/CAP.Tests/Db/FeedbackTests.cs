/*
 * Exercises feedback questions, the assignment of faculty to a section's subjects, and students'
 * feedback, all against the database through CAPAdminDAL and General. Every row a test makes
 * carries the shared fixture's suffix, so its text or code is unique and its generated id can be
 * read back by that text. The finally blocks delete those rows even when an assertion fails,
 * removing rows that point to others first. xUnit builds a new instance for each test, so the
 * constructor's WebRequest.Begin runs before every test.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    /// <summary>
    /// The class shares the CourseBranch fixture of the SharedCourse collection, and xUnit runs the
    /// tests of one collection one after another, so these tests never work on the shared course at
    /// the same time.
    /// </summary>
    [Collection("SharedCourse")]
    public class FeedbackTests
    {
        readonly CourseBranch c;
        public FeedbackTests(CourseBranch c) { this.c = c; WebRequest.Begin(); }

        /// <summary>
        /// Adds a question with id 0, which the DAL treats as a new row and answers with an empty
        /// string on success, then finds its id by the exact text; category defaults to 1.
        /// </summary>
        static int Question(string text, int category = 1)
        {
            Assert.Equal("", new CAPAdminDAL().InsertUpdateFeedbackQuestion(0, text, category, true));
            return Int("select QuestionId from tblFeedbackQuestions where Question=@p0", text);
        }

        [Fact]
        public void QuestionsAreKept()
        {
            var dal = new CAPAdminDAL();
            string text = "Is the class on time " + c.Sfx;
            int q = Question(text);
            try
            {
                // Adding the same text a second time is refused with the Dup message instead of
                // making a second row.
                Assert.Equal(Dup, dal.InsertUpdateFeedbackQuestion(0, text, 1, true));
                // A non-zero id updates the row: new text, category 2 and the flag false, which
                // the filtered lists below check one by one.
                Assert.Equal("", dal.InsertUpdateFeedbackQuestion(q, text + "?", 2, false));
                DataRow row = Row(dal.GetFeedbackQuestions(), "QuestionId", q);
                Assert.Equal(text + "?", row["Question"]);
                // The question shows when filtering by false and by category 2 but not by true,
                // matching the last two arguments of the update.
                Assert.True(Has(dal.GetFeedbackQuestions(false), "QuestionId", q));
                Assert.False(Has(dal.GetFeedbackQuestions(true), "QuestionId", q));
                Assert.True(Has(dal.GetFeedbackQuestions(2), "QuestionId", q));
                Assert.Equal("", dal.DeleteFeedbackQuestion(q));
                Assert.False(Has(dal.GetFeedbackQuestions(), "QuestionId", q));
                // The grade list is expected to hold exactly four rows.
                Assert.Equal(4, dal.GetGradeList().Rows.Count);
            }
            finally { Exec("delete from tblFeedbackQuestions where QuestionId=@p0", q); }
        }

        /// <summary>
        /// Inserts a faculty of type 'T' in the fixture's department and returns its id, looked up
        /// by the unique code.
        /// </summary>
        int Employee(string code)
        {
            Exec("insert into tblEmployees (EmployeeCode, EmployeeName, EmployeeType, DepartmentId) values (@p0, @p1, 'T', @p2)", code, "Faculty " + code, c.DepartmentId);
            return Int("select EmployeeId from tblEmployees where EmployeeCode=@p0", code);
        }

        /// <summary>
        /// Inserts a subject of the fixture's first semester whose short form reuses the code, and
        /// returns its id looked up by code and branch.
        /// </summary>
        int Subject(string code)
        {
            Exec("insert into tblSubjects (SubjectCode, CourseId, BranchId, SemesterId, SubjectName, ShortForm) values (@p0, @p1, @p2, @p3, @p4, @p0)",
                code, c.CourseId, c.BranchId, c.Sem1, "Subject " + code);
            return Int("select SubjectId from tblSubjects where SubjectCode=@p0 and BranchId=@p1", code, c.BranchId);
        }

        [Fact]
        public void FacultyIsAssignedToASectionsSubjects()
        {
            var dal = new CAPAdminDAL();
            int e1 = Employee("F1" + c.Sfx), e2 = Employee("F2" + c.Sfx), sub = Subject("S1" + c.Sfx);
            try
            {
                // The id lists end with a comma; 1 is the section, and "Y," becomes the subject's
                // AttendancePermission.
                Assert.Equal("", dal.InsertFacultyAssigning(c.BranchId, c.Sem1, sub + ",", e1 + ",", 1, "4,", "Y,"));
                // Table 0 holds the assignments, table 1 the semester's subjects and table 2 the
                // faculty, where e2 appears though nothing is assigned to it yet.
                DataSet ds = dal.GetAssignedFaculty(c.CourseId, c.BranchId, c.Sem1, 1);
                DataRow a = Row(ds.Tables[0], "SubjectId", sub);
                Assert.Equal(e1, I(a["EmployeeId"]));
                Assert.Equal("Y", a["AttendancePermission"]);
                Assert.True(Has(ds.Tables[1], "SubjectCode", "S1" + c.Sfx));
                Assert.True(Has(ds.Tables[2], "EmployeeId", e2));
                // UpdateTimeTable takes subject codes instead of ids and moves the subject to e2.
                Assert.Equal("", dal.UpdateTimeTable(c.CourseId, c.BranchId, c.Sem1, 1, "S1" + c.Sfx + ",", e2 + ","));
                Assert.Equal(e2, I(dal.GetAssignedFaculty(c.CourseId, c.BranchId, c.Sem1, 1).Tables[0].All()
                    .Single(r => I(r["SubjectId"]) == sub)["EmployeeId"]));
                // An unknown subject code makes the call return a non-empty message.
                Assert.NotEqual("", dal.UpdateTimeTable(c.CourseId, c.BranchId, c.Sem1, 1, "NOSUCH,", e2 + ","));
                Assert.Equal("", dal.DeleteAssignedFaculty(sub, e2, 1));
                // Read back with 0 in place of the section, the deleted assignment is gone.
                Assert.False(Has(dal.GetAssignedFaculty(c.CourseId, c.BranchId, c.Sem1, 0).Tables[0], "SubjectId", sub));
            }
            finally
            {
                // Assignments are deleted before the subject and employees they refer to.
                Exec("delete from tblFacultyAssignments where SubjectId=@p0", sub);
                Exec("delete from tblSubjects where SubjectId=@p0", sub);
                Exec("delete from tblEmployees where EmployeeId in (@p0, @p1)", e1, e2);
            }
        }

        [Fact]
        public void FeedbackIsPostedOnceAndReported()
        {
            var dal = new CAPAdminDAL();
            int q = Question("Explains clearly " + c.Sfx), emp = Employee("F3" + c.Sfx), subject = Subject("S3" + c.Sfx);
            string roll = "FB" + c.Sfx, roll2 = "FC" + c.Sfx;
            c.Admit(roll, "Voter " + c.Sfx);
            c.Admit(roll2, "Second " + c.Sfx);
            try
            {
                // The last two lists are empty here, unlike in the assignment test.
                Assert.Equal("", dal.InsertFacultyAssigning(c.BranchId, c.Sem1, subject + ",", emp + ",", 1, "", ""));
                string err;
                // Before any posting, the student's row for this subject names the faculty and has
                // FeedbackGiven "N".
                DataRow mine = Row(dal.GetSubjectsAndFacultiesByRollNo(roll, 0, out err), "SubjectId", subject);
                Assert.Equal(emp, I(mine["EmployeeId"]));
                Assert.Equal("N", mine["FeedbackGiven"]);
                // Tbl builds one answer row from a column list with type suffixes: SerialNo 0,
                // question q, grade 1.
                var answers = Tbl("SerialNo:i,QuestionId:i,GradeId:i", 0, q, 1);
                Assert.Equal("", dal.InsertStudentFeedback(roll, emp, subject, answers));
                // With SerialNo set back to 0, the same student posting again for the same faculty
                // and subject is refused with a message starting "Feedback already given".
                answers.Rows[0]["SerialNo"] = 0;
                Assert.StartsWith("Feedback already given", dal.InsertStudentFeedback(roll, emp, subject, answers));
                Assert.Equal("Y", Row(dal.GetSubjectsAndFacultiesByRollNo(roll), "SubjectId", subject)["FeedbackGiven"]);

                // The three-table overload posts roll2's feedback: master and detail rows share
                // SerialNo -1, and the activity row gives the same question a grade of 3.
                var master = Tbl("SerialNo:i,RollNo,EmployeeId:i,SubjectId:i,SectionId:i,TermId:i,PostedDate:t", -1, roll2, emp, subject, 1, 1, DateTime.Now);
                var details = Tbl("SerialNo:i,QuestionId:i,GradeId:i", -1, q, 2);
                var activity = Tbl("RollNo,QuestionId:i,GradeId:i,TermId:i,PostedDate:t", roll2, q, 3, 1, DateTime.Now);
                Assert.Equal("", dal.InsertStudentFeedback(master, details, activity));

                int posted;
                // Two students have posted, and table 2 holds one row per answer to q, one from
                // each of them.
                DataSet ds = dal.GetStudentFeedback(emp, subject, 0, 0, out posted);
                Assert.Equal(2, posted);
                Assert.Equal(2, ds.Tables[2].All().Count(r => I(r["QuestionId"]) == q));
                // With 1 as the fourth argument, only roll2's grade-2 answer remains.
                Assert.Single(dal.GetStudentFeedback(emp, subject, 0, 1).Tables[2].All(), r => I(r["QuestionId"]) == q
                    && I(r["GradeId"]) == 2);
                // The HTML report must show the question, the posted count of 2 and the text
                // "Excellent:4".
                string html = new General().ShowFeedbackReport(emp, subject, 0, 0, 0, 'S');
                Assert.Contains("Explains clearly " + c.Sfx, html);
                Assert.Contains("No.Of Students Posted</b></td><td align='center' class='fbcellBorder'><b>2</b>", html);
                Assert.Contains("Excellent:4", html);
            }
            finally
            {
                // Detail rows are found through their master rows, so they are deleted before the
                // masters.
                Exec("delete from tblStudentFeedback where SerialNo in (select SerialNo from tblStudentFeedbackMaster where EmployeeId=@p0 and SubjectId=@p1)", emp, subject);
                Exec("delete from tblStudentFeedbackMaster where EmployeeId=@p0 and SubjectId=@p1", emp, subject);
                Exec("delete from tblActivityFeedback where RollNo=@p0", roll2);
                Exec("delete from tblFeedbackQuestions where QuestionId=@p0", q);
                Exec("delete from tblFacultyAssignments where SubjectId=@p0", subject);
                Exec("delete from tblSubjects where SubjectId=@p0", subject);
                Exec("delete from tblEmployees where EmployeeId=@p0", emp);
            }
        }
    }
}
