using System;
using System.Data;
using NsCAPDAL;
using Xunit;
using Xunit.Abstractions;
namespace CAP.Tests
{
    public class Part02ZDebug : IClassFixture<Part02Class>
    {
        readonly Part02Class c; readonly ITestOutputHelper o;
        public Part02ZDebug(Part02Class c, ITestOutputHelper o) { this.c = c; this.o = o; WebRequest.Begin(); }
        static string Err(CAPAdminDAL d) => (string)typeof(CAPAdminDAL).GetField("ErrorMessage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(d);
        [Fact]
        public void Dbg()
        {
            var dal = new CAPAdminDAL();
            o.WriteLine("save: " + c.SaveSemesterExams());
            try { dal.GetInternalMarks(c.CourseId, c.BranchId, c.Sem1, 1, c.Mid1, out string t, 0); } catch (Exception e) { o.WriteLine(e.Message); }
            o.WriteLine("err: " + Err(dal));
            var ds = dal.GetInternalExams(c.CourseId, c.Sem1);
            o.WriteLine("err2: " + Err(dal) + " tables " + ds.Tables.Count);
        }
    }
}
