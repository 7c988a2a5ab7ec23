using System;
using System.Data;
using System.IO;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    public class Part06MailTests
    {
        [Fact]
        public void SmtpDetailsAreSavedOnceAModuleAndChanged()
        {
            Part06Web.Begin();
            var dal = new CAPAdminDAL();
            string pw = General.EncryptFromBase64String("pw" + Part01Db.Suffix(), "<decryption-key>");
            Assert.Equal("", dal.SaveSMTPDetails("smtp.old.in", "old@college.in", pw, 'T'));
            Assert.Equal("", dal.SaveSMTPDetails("127.0.0.1", "office@college.in", pw, 'T'));
            DataTable dt = dal.GetSMTPDetails('T');
            Assert.Single(dt.Rows);
            Assert.Equal("127.0.0.1", dt.Rows[0]["SmtpAddress"]);
            Assert.Equal("office@college.in", dt.Rows[0]["SmtpuserId"]);
            Assert.Equal(pw, dt.Rows[0]["SmtpPassword"]);
            Assert.Empty(dal.GetSMTPDetails('Q').Rows);
        }

        [Fact]
        public void SendMailUsesTheAdminModulesSmtpDetails()
        {
            Part06Web.Begin();
            var dal = new CAPAdminDAL();
            Assert.Equal("", dal.SaveSMTPDetails("localhost", "office@college.in", General.EncryptFromBase64String("secret", "<decryption-key>"), 'A'));
            var to = new DataTable();
            to.Columns.Add("EmailId");
            to.Rows.Add("parent@home.in");
            string subject = "Part06 mail " + Part01Db.Suffix();
            string result = new SMSProcess().SendMail(to, "Fee dues pending", subject);
            Assert.Contains("Mail has been sent successfully", result);
            string mails = Path.Combine(Part06Web.RepoDir(), ".run", "mail");
            Assert.Contains(Directory.GetFiles(mails), f => File.ReadAllText(f).Contains(subject));
        }
    }
}
