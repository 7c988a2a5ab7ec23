/*
 * Saves SMTP details per module, with the same details saved twice under 'T' to show the second
 * save replaces the first, and then sends one message through SMSProcess. The test passes when the
 * send reports success and a file under the repository's .run/mail folder contains the unique
 * subject.
 */
using System.Data;
using System.Linq;
using System.IO;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TableHelpers;

namespace CAP.Tests
{
    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, so other tests in this
    /// collection cannot change the SMTP details mid-test.
    /// </summary>
    [Collection("SMTP details")]
    public class SmtpMailTests
    {
        [Fact]
        public void SmtpDetailsAreKeptOnceAModuleAndMailGoesOutWithTheAdminModules()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string pw = General.EncryptFromBase64String("mail@123"), subject = "Outgoing mail " + TestDb.Suffix();
            // Saving twice for 'T' leaves one row with the second values.
            Ok(dal.SaveSMTPDetails("smtp.old.in", "old@college.in", pw, 'T')); Ok(dal.SaveSMTPDetails("localhost", "office@college.in", pw, 'T'));
            DataRow r = dal.GetSMTPDetails('T').Select().Single();
            Assert.Equal(new object[] { "localhost", "office@college.in", pw }, new[] { r["SmtpAddress"], r["SmtpuserId"], r["SmtpPassword"] });
            // A module with no saved details gives no rows.
            Assert.Empty(dal.GetSMTPDetails('Q').Rows); Ok(dal.SaveSMTPDetails("localhost", "office@college.in", pw, 'A'));
            DataTable to = Tbl("EmailId", new object[] { "parent@home.in" });
            Assert.Contains("Mail has been sent successfully", new SMSProcess().SendMail(to, "Fee dues pending", subject));
            // The sent mail is looked for in the .run/mail folder under the repository, matched by
            // its unique subject.
            Assert.Contains(Directory.GetFiles(Path.Combine(RepoPaths.RepoDir(), ".run", "mail")), m => File.ReadAllText(m).Contains(subject));
        }
    }
}
