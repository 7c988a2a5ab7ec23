/*
 * Exercises the running site over HTTP through login.ashx, the ajax/call.ashx entry and
 * admissionregister.ashx, comparing the text returned with rows that TestDb writes or reads. Every
 * request goes through Get, which sends the instance's CookieContainer, so a session begun by
 * logging in carries into later requests in the same test. Answer turns a failed request into
 * null, which lets a test keep polling while the site restarts. The DAL-backed tests create their
 * own course or user level and remove it afterwards.
 */
using System;
using System.IO;
using System.Net;
using Xunit;

namespace CAP.Tests
{
    /// <summary>The site as a browser reaches it: ./test.sh serves it on 127.0.0.1:8080 first. The tests that call
    /// the site run one at a time (collection "Site"), since one of them restarts it.</summary>
    [Collection("Site")]
    public class SiteTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts with no cookies and
        /// therefore no session.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();

        private string Get(string pathAndQuery)
        {
            var request = (HttpWebRequest)System.Net.WebRequest.Create("http://127.0.0.1:8080/" + pathAndQuery);
            request.CookieContainer = cookies;
            // GetResponse throws WebException on an error status, so Get fails the test on any
            // non-success answer.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Returns null for any WebException, such as a 500 or 504 while the host restarts.
        /// </summary>
        private string Answer(string pathAndQuery)
        {
            try { return Get(pathAndQuery); }
            catch (WebException) { return null; }
        }

        [Fact]
        public void SettingsAreLoadedAtStart()
        {
            // The suffix gives a name that no earlier run has stored.
            string name = "College " + TestDb.Suffix();
            // A class and method in the query call that DAL method with the named query values; ""
            // means the insert succeeded.
            Assert.Equal("", Get("ajax/call.ashx?class=CAPAdminDAL&method=InsertCollegeDetails&CollegeName=" + name + "&CollegeAddress=Main Road"
                + "&ContactNumber=0861&Website=c.in&EmailId=a@c.in&AffiliatedTo=JNTU&CollegeCode=STC&ShortName=STC&ApprovedBy=AICTE"
                + "&UniversityPlace=Anantapur&SubHeading=Autonomous"));
            // A changed Web.config restarts the site, as a new start would.
            File.SetLastWriteTimeUtc(Path.Combine(SmsTests.Run(), "..", "site", "Web.config"), DateTime.UtcNow);
            // while the host restarts, a request can end in 500 or 504: it is asked again
            for (int i = 0; i < 60 && Answer("ajax/call.ashx?method=get_CollegeName") != name; i++)
                System.Threading.Thread.Sleep(500);
            // Once restarted, the report heading shows the new name followed by "::".
            Assert.Contains("<span class='reportHeading1'>" + name + "::", Get("ajax/call.ashx?method=JNTUReportHead"));
            Assert.Equal("localhost:8025/sendsms", Get("ajax/call.ashx?method=get_SMSUrl"));
            // The feedback maximum equals the highest grade points in tblGradeList.
            Assert.Equal(TestDb.Scalar("select max(GradePoints) from tblGradeList").ToString(), Get("ajax/call.ashx?method=get_FeedbackMaxPoints"));
        }

        [Fact]
        public void LogInFillsTheSessionAndARefusedOneDoesNot()
        {
            // Before logging in, the session holds no user.
            Assert.Equal("Not logged in.", Get("login.ashx"));
            Assert.Equal("Logged in: admin", Get("login.ashx?userid=admin&password=admin"));
            // After a good log-in, the session shows the user, level and department ids.
            Assert.Equal("Logged in: UserId 1, LevelId 1, DepartmentId 1", Get("login.ashx"));
            // A refused log-in also clears the earlier session, as the next request shows.
            Assert.StartsWith("Log-in refused", Get("login.ashx?userid=admin&password=wrong"));
            Assert.Equal("Not logged in.", Get("login.ashx"));
        }

        [Fact]
        public void TheAjaxEntryAnswersUnknownMethodsAndMissingValuesPlainly()
        {
            // With no class given, the method is looked up on General, and the name appears in the
            // message.
            Assert.Equal("Unknown method: General.NoSuchReport", Get("ajax/call.ashx?method=NoSuchReport"));
            // A required value that is absent is named plainly rather than failing.
            Assert.Equal("Missing value: SelectedDate", Get("ajax/call.ashx?method=DateConversion"));
            // The date is read day first: 5/3/2024 becomes 05-Mar-2024.
            Assert.Equal("05-Mar-2024", Get("ajax/call.ashx?method=DateConversion&SelectedDate=5/3/2024"));
        }

        [Fact]
        public void TheAjaxEntryRunsAReportADalListAndGivesOutValues()
        {
            using (var made = new CourseBranch())
            {
                // A report method answers with option markup, and a DAL list comes back as table
                // cells.
                Assert.Contains(">Branch " + made.Sfx + "</option>", Get("ajax/call.ashx?method=ShowBranchAndYear&CourseId=" + made.CourseId));
                Assert.Contains("<td>Branch " + made.Sfx + "</td>", Get("ajax/call.ashx?class=CAPAdminDAL&method=GetBranches&CourseId=" + made.CourseId));
            }
            // A DAL table given as an out value is shown in a div labelled with its name.
            Assert.Contains("<div>dtDetails: <table border='1'>", Get("ajax/call.ashx?class=CAPAdminDAL&method=CheckLogIn&UserId=admin&Password=admin"));
            // a report head's picture is linked with the host and its port, where the site answers
            string picture = System.Text.RegularExpressions.Regex.Match(Get("ajax/call.ashx?method=ReportHead"), "<img src='([^']*)'").Groups[1].Value;
            // The host and port of the request are followed by "/" and the picture's path, which
            // gives the double slash.
            Assert.Equal("http://127.0.0.1:8080//collegeimages/reporthead.png", picture);
            Assert.NotEmpty(new WebClient().DownloadData(picture));
        }

        [Fact]
        public void TheAjaxEntryTakesRowsAsAPageBuildsThem()
        {
            string level = "Site level " + TestDb.Suffix();
            int module = TestDb.Int("select ModuleId from tblScreens where LinkPage='LeaveRequest.aspx'");
            int leave = TestDb.Int("select ScreenId from tblScreens where LinkPage='LeaveRequest.aspx'"), pending = TestDb.Int("select ScreenId from tblScreens where LinkPage='ViewPendingLeaves.aspx'");
            // The rows are a JSON array, one object per screen, with the flags for add, edit and
            // delete.
            string rows = "[{\"@LevelId\":0,\"ScreenId\":" + leave + ",\"IsAdd\":1,\"IsEdit\":0,\"IsDelete\":0},{\"@LevelId\":0,\"ScreenId\":" + pending + ",\"IsAdd\":0,\"IsEdit\":1,\"IsDelete\":0}]";
            Assert.Equal("", Get("ajax/call.ashx?class=CAPAdminDAL&method=InsertUserLevelsAndPermissions&LevelId=0&LevelName=" + level + "&ModuleId=" + module
                + "&dtPermissions=" + Uri.EscapeDataString(rows)));
            // The new level is found by its unique name so that it can be deleted in finally.
            int id = TestDb.Int("select LevelId from tblUserLevels where LevelName=@p0", level);
            try
            {
                string permissions = Get("ajax/call.ashx?class=CAPAdminDAL&method=GetPermissionsByModuleAndLevel&ModuleId=" + module + "&LevelId=" + id);
                // Each permission row shows the screen id, its name, its page, a 1 and then the
                // add, edit and delete flags that were sent.
                Assert.Contains("<td>" + leave + "</td><td>Leave Request</td><td>LeaveRequest.aspx</td><td>1</td><td>1</td><td>0</td><td>0</td>", permissions);
                Assert.Contains("<td>" + pending + "</td><td>Pending Leaves</td><td>ViewPendingLeaves.aspx</td><td>1</td><td>0</td><td>1</td><td>0</td>", permissions);
            }
            finally
            {
                TestDb.Exec("delete from tblUserLevels where LevelId=@p0", id);
            }
        }

        [Fact]
        public void TheAdmissionRegisterPdfHoldsTheRowsUnderTheRegistersPageHeading()
        {
            using (var made = new CourseBranch())
            {
                // MariaDB's seq_1_to_70 table yields 70 students, more than one page holds.
                TestDb.Exec("insert into tblStudents (FullName, CourseId, BranchId, Gender, JoinedBatch) select concat('Student ', seq), @p0, @p1, 'M', 2024 from seq_1_to_70",
                    made.CourseId, made.BranchId);
                // The PDF comes straight from the handler, and iTextSharp reads it page by page.
                var reader = new iTextSharp.text.pdf.PdfReader(new WebClient().DownloadData("http://127.0.0.1:8080/admissionregister.ashx?CourseId=" + made.CourseId
                    + "&BranchId=" + made.BranchId + "&Year=2024&EntryType=A"));
                // the text each page shows, as its content stream draws it: (text)Tj
                string first = System.Text.Encoding.ASCII.GetString(reader.GetPageContent(1)), second = System.Text.Encoding.ASCII.GetString(reader.GetPageContent(2));
                Assert.Contains("(COLLEGE ADMISSION REGISTER FOR THE ACADEMIC YEAR 2024 - 25)", first);
                Assert.Contains("(Student 1)", first);
                Assert.Contains("(COLLEGE ADMISSION REGISTER FOR THE ACADEMIC YEAR 2024 - 25)", second);
                // The second page repeats the heading, carries its page number and names the
                // branch.
                Assert.Contains("(Page No.: 2)", second);
                Assert.Contains("(Branch " + made.Sfx + ")", second);
            }
        }
    }
}
