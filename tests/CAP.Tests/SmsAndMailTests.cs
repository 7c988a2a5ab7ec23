using System;
using System.IO;
using System.Linq;
using System.Net;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>SMS through the GSM modem stand-in and the HTTPS gateway stand-in, and their log.</summary>
    [Collection("Site")]
    public class SmsTests
    {
        /// <summary>
        /// CallerFilePath is filled in by the compiler with the calling source file, so the path is
        /// the .run folder two levels above that file's folder.
        /// </summary>
        public static string Run([System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", ".run");
        }

        static string Mobile()
        {
            // TestDb.Suffix goes in the middle of the number, so rows and log lines from one run
            // can be told apart.
            return "9" + TestDb.Suffix() + "123";
        }

        [Fact]
        public void TheModemSendsEachMessageInTwoPartsWhenLongAndLogsIt()
        {
            WebRequest.Begin();
            Assert.Equal("", new CAPAdminDAL().SaveModemSettings(3, 9600, 300));
            // The text is 170 + 4 = 174 characters, which the modem path splits into two outbox
            // lines.
            string first = Mobile(), second = Mobile(), text = new string('x', 170) + " end";
            // The empty middle number sends nothing, so only two of the three roll numbers should
            // report success.
            string status = new SMSProcess().SendSMS(new[] { first, "", second }, new[] { "R1", "R2", "R3" }, text);

            // Splitting on the marker gives one more piece than the number of matches.
            Assert.Equal(2, status.Split(new[] { "<td>Success</td>" }, StringSplitOptions.None).Length - 1);
            string[] sent = File.ReadAllLines("/tmp/cap-gsm-outbox.txt");
            // The port 3 saved above shows up as COM3 in each outbox line.
            Assert.Equal(2, sent.Count(line => line.StartsWith("COM3\t" + first + "\t")));
            Assert.Contains(sent, line => line.StartsWith("COM3\t" + second + "\t") && line.EndsWith(" end"));
            // The two-part message to the first number is logged as a single row.
            Assert.Equal(1, TestDb.Int("select count(*) from tblSMSLog where MobileNo=@p0 and Code='R1' and SendStatus=1", first));
        }

        [Fact]
        public void TheGatewaySendsFromTheSiteAndTheBalanceFalls()
        {
            string mobile = Mobile();
            var web = new WebClient();
            Func<string, string> site = path => web.DownloadString("http://127.0.0.1:8080/ajax/call.ashx?class=SMSProcess&" + path);
            int before = int.Parse(site("method=SMSCreditBalance"));

            // The trailing comma leaves an empty second number, so only one message is sent and
            // one credit is spent.
            string status = site("method=SendSMSByInternet&arrMobileNo=" + mobile + ",&arrRollNo=R7,R8&sendMessage=Fee+due");
            Assert.Contains("<td>Message sent to " + mobile + "</td>", status);
            Assert.Contains(File.ReadAllLines(Path.Combine(Run(), "sms-gateway.log")), line => line.Contains("\t" + mobile + "\tFee due COLLEGE"));
            Assert.Equal(before - 1, int.Parse(site("method=SMSCreditBalance")));
            Assert.Equal(1, TestDb.Int("select count(*) from tblSMSLog where MobileNo=@p0 and SendStatus=1", mobile));

            string today = General.ConvertUTCTimeToIndianTime().ToString("dd-MMM-yyyy"); // the log is stamped in Indian time
            Assert.Contains("<td>" + mobile + "</td>", web.DownloadString("http://127.0.0.1:8080/ajax/call.ashx?class=CAPAdminDAL&method=ShowSMSLog&SendDate=" + today + "&Code=R7&ToDate=" + today));
        }
    }

    /// <summary>E-mail's own checks; in one collection with the other tests that change the SMTP details.</summary>
    [Collection("SMTP details")]
    public class MailTests
    {
        [Fact]
        public void NoSmtpDetailsGiveTheCodesMessageAWrongPasswordIsRefusedAndANonAddressIsLeftOut()
        {
            WebRequest.Begin();
            var to = new System.Data.DataTable();
            to.Columns.Add("EmailId");
            to.Rows.Add("parent@home.in");
            to.Rows.Add("not an address");
            string subject = "Mail test " + TestDb.Suffix();

            // With no module A row, SendMail returns its setup message instead of trying to
            // connect.
            TestDb.Exec("delete from tblSMTPDetails where Module='A'");
            Assert.Contains("Please set SMTP details in admin module", new SMSProcess().SendMail(to, "Dues", subject));

            Assert.Equal("", new CAPAdminDAL().SaveSMTPDetails("localhost", "office@college.in", General.EncryptFromBase64String("mail@1234"), 'A'));
            Assert.Contains("535 5.7.8 Authentication credentials invalid", new SMSProcess().SendMail(to, "Dues", subject));

            Assert.Equal("", new CAPAdminDAL().SaveSMTPDetails("localhost", "office@college.in", General.EncryptFromBase64String("mail@123"), 'A'));
            Assert.Contains("Mail has been sent successfully", new SMSProcess().SendMail(to, "Dues", subject));
            string mail = Directory.GetFiles(Path.Combine(SmsTests.Run(), "mail")).Select(File.ReadAllText).Single(text => text.Contains(subject));
            // The valid address is listed twice in the envelope, and the invalid row is dropped.
            Assert.Contains("X-Envelope-To: <parent@home.in>, <parent@home.in>", mail);
            Assert.DoesNotContain("not an address", mail);
        }
    }
}
