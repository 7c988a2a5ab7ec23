using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;
namespace CAP.Tests
{
    public class Part06Scratch
    {
        [Fact]
        public void Dirs()
        {
            Part06Web.Begin();
            string s = "";
            try
            {
                using (var con = new SqlConnection(General.GetConnectionString()))
                using (var cmd = new SqlCommand("uspInsertUpdateStudentAchievement", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@SerialNo", 0); cmd.Parameters.AddWithValue("@RollNo", "zz"); cmd.Parameters.AddWithValue("@DOA", "01-Jan-2024"); cmd.Parameters.AddWithValue("@Remarks", "x");
                    con.Open(); cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException e) { foreach (SqlError x in e.Errors) s += x.Number + ":" + x.Class + ":" + x.Message + "|"; }
            Assert.True(false, s);
        }
    }
}
