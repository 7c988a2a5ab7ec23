using System.IO;
using System.Net;
using System.Reflection;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Photos are stored under EncryptNew's code of the roll number (or of the student id).</summary>
    [Collection("Site")]
    public class PhotoPathTests
    {
        static string Code(string source)
        {
            // Reflection calls the non-public instance method on a new General.
            return (string)typeof(General).GetMethod("EncryptNew", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new General(), new object[] { source });
        }

        [Fact]
        public void AStudentsPhotoIsFoundByTheCodeOfTheRollNumberThenOfTheId()
        {
            string roll = "PH" + TestDb.Suffix(), id = TestDb.Suffix();
            // The same input always gives the same code, different inputs give different codes,
            // and the roll number does not show in the code.
            Assert.Equal(Code(roll.ToUpper()), Code(roll.ToUpper()));
            Assert.NotEqual(Code(roll.ToUpper()), Code(id));
            Assert.DoesNotContain(roll, Code(roll.ToUpper()));

            // The roll number is sent in lower case, yet the file is named from the upper-cased
            // one.
            string url = "http://127.0.0.1:8080/ajax/call.ashx?method=RetunStudentPhotoPath&RollNo=" + roll.ToLower() + "&StudentId=" + id;
            var web = new WebClient();
            Assert.EndsWith("/images/imgna.gif", web.DownloadString(url));
            string folder = Path.Combine(SmsTests.Run(), "..", "site", "StudentPhotos");
            Directory.CreateDirectory(folder);
            string byId = Path.Combine(folder, Code(id) + ".jpg"), byRoll = Path.Combine(folder, Code(roll.ToUpper()) + ".jpg");
            try
            {
                // An empty file is enough, because the lookup only tests whether the file exists.
                File.WriteAllText(byId, "");
                Assert.EndsWith("/StudentPhotos/" + Code(id) + ".jpg", web.DownloadString(url));
                // With both files present, the roll-number file is returned.
                File.WriteAllText(byRoll, "");
                Assert.EndsWith("/StudentPhotos/" + Code(roll.ToUpper()) + ".jpg", web.DownloadString(url));
            }
            finally
            {
                // The cleanup runs even when an assertion fails.
                File.Delete(byId);
                File.Delete(byRoll);
            }
        }
    }
}
