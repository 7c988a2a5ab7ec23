using System.Data;
using System.Reflection;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>The data layer's own error mapping, over the SQL Server stand-in.</summary>
    public class DataLayerTests
    {
        [Fact]
        public void ABadLoginGivesDatabaseLoginFail()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            typeof(CAPAdminDAL).GetField("ConStrng", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(dal, "Data Source=127.0.0.1,1433;Initial Catalog=ecapdb;User ID=capuser;Password=wrong");
            Assert.Equal("Database login fail", dal.DeleteBranch(0));
        }

        [Fact]
        public void AnotherServerErrorPassesItsMessage()
        {
            WebRequest.Begin();
            DataTable details;
            // Mono's SqlClient repeats the server's message on a second line.
            Assert.StartsWith("Invalid user name or password", new CAPAdminDAL().CheckLogIn("admin", "not the password", out details));
            Assert.Equal(0, details.Rows.Count);
        }
    }
}
