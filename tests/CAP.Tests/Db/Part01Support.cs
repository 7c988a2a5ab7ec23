using System;
using System.Data;
using System.Data.SqlClient;
using NsCAPDAL;

namespace CAP.Tests
{
    /// <summary>Part 1's test helpers: plain SQL through the stand-in (ids of rows made by name, rows of other parts'
    /// tables a test needs, clean-up), and a course with a branch and a department made for a test class.</summary>
    public static class Part01Db
    {
        static readonly Random Rnd = new Random();

        public static string Suffix()
        {
            lock (Rnd) return Rnd.Next(100000, 999999).ToString();
        }

        public static object Scalar(string sql, params object[] args)
        {
            DataTable dt = Table(sql, args);
            return dt.Rows.Count == 0 || dt.Columns.Count == 0 ? null : dt.Rows[0][0];
        }

        public static int Int(string sql, params object[] args)
        {
            object v = Scalar(sql, args);
            return v == null || v == DBNull.Value ? 0 : Convert.ToInt32(v);
        }

        public static void Exec(string sql, params object[] args) => Scalar(sql, args);

        public static DataTable Table(string sql, params object[] args)
        {
            using (var con = new SqlConnection(General.GetConnectionString()))
            using (var da = new SqlDataAdapter(sql, con))
            {
                for (int i = 0; i < args.Length; i++) da.SelectCommand.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                var dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        /// <summary>Removes a course and everything made under it by a test.</summary>
        public static void DropCourse(int courseId)
        {
            if (courseId == 0) return;
            foreach (DataRow t in Table("select t.table_name from information_schema.tables t join tblClassTables c on left(t.table_name, length(c.TableName) + 1) = " +
                "concat(lower(c.TableName), '_') where t.table_schema=database() and c.CourseId=@p0", courseId).Rows)
                Exec("drop table " + t[0]);
            foreach (string sql in new[] {
                "delete from tblFeesPayments where StudentId in (select StudentId from tblStudents where CourseId=@p0)",
                "delete from tblDetainedStudents where CId=@p0",
                "delete from tblRollNumbers_alumini where CId=@p0",
                "delete from tblStudents where CourseId=@p0",
                "delete from tblSemesterFees where CourseId=@p0",
                "delete from tblFeeTypes where CourseId=@p0",
                "delete from tblSeats where CourseId=@p0",
                "delete from tblClassTables where CourseId=@p0",
                "delete from tblFacultyAssignments where BranchId in (select BranchId from tblBranches where CourseId=@p0)",
                "delete from tblSubjects where CourseId=@p0",
                "delete from tblBranches where CourseId=@p0",
                "delete from tblCourses where CourseId=@p0" })
                Exec(sql, courseId);
        }
    }

    /// <summary>WebRequest.Begin's request and session, on a worker hosted at "/" over site/ (AppDomain .appVPath/.appPath) so that
    /// Server.MapPath works, and with the tests' App.config as the configuration: under Mono, reading the DAL's connection string
    /// inside WebRequest.Begin's request fails (its worker is not hosted, and System.Web's configuration system is asked).</summary>
    public static class Part01Web
    {
        public static System.Web.HttpContext Begin(int userId = 1, int levelId = 1, int departmentId = 1)
        {
            if (AppDomain.CurrentDomain.GetData(".appVPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
                AppDomain.CurrentDomain.SetData(".appPath", SiteDir());
            }
            var context = new System.Web.HttpContext(new Worker());
            var session = new System.Web.SessionState.HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
                new System.Web.SessionState.SessionStateItemCollection(), new System.Web.HttpStaticObjectsCollection(), 20, true,
                System.Web.HttpCookieMode.UseCookies, System.Web.SessionState.SessionStateMode.InProc, false);
            System.Web.SessionState.SessionStateUtility.AddHttpSessionStateToContext(context, session);
            context.Session["UserId"] = userId;
            context.Session["LevelId"] = levelId;
            context.Session["DepartmentId"] = departmentId;
            System.Web.HttpContext.Current = context;
            // Mono swaps in System.Web's configuration system, which inside a request looks for the connection strings
            // in the site's Web.config chain and not in the tests' App.config: the client one is put back.
            var field = typeof(System.Configuration.ConfigurationManager).GetField("configSystem",
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            if (field != null && field.GetValue(null)?.GetType().Name != "ClientConfigurationSystem")
                field.SetValue(null, Activator.CreateInstance(typeof(System.Configuration.ConfigurationManager).Assembly
                    .GetType("System.Configuration.ClientConfigurationSystem"), true));
            return context;
        }

        static string SiteDir([System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "..", "..", "..", "site")) + "/";
        }

        class Worker : System.Web.Hosting.SimpleWorkerRequest
        {
            public Worker() : base("ajax/call.ashx", "", new System.IO.StringWriter()) { }
            public override string GetKnownRequestHeader(int index) => index == HeaderHost ? "127.0.0.1:8080" : base.GetKnownRequestHeader(index);
            public override string GetFilePath() => "/ajax/call.ashx";
            public override string GetUriPath() => "/ajax/call.ashx";
            public override string GetPathInfo() => "";
        }
    }

    [Xunit.CollectionDefinition("Part01")]
    public class Part01Collection : Xunit.ICollectionFixture<Part01Class> { }

    /// <summary>A course (with its years and semesters), a department and a branch of the course, with unique names.</summary>
    public class Part01Class : IDisposable
    {
        public readonly string Sfx = Part01Db.Suffix();
        public int CourseId, DepartmentId, BranchId, Sem1, Sem2, Year1;
        public string BranchCode;

        public Part01Class()
        {
            try { Make(out CourseId, out DepartmentId, out BranchId, out Sem1, out Sem2, out Year1, out BranchCode); }
            catch { Dispose(); throw; }
        }

        void Make(out int CourseId, out int DepartmentId, out int BranchId, out int Sem1, out int Sem2, out int Year1, out string BranchCode)
        {
            CourseId = DepartmentId = 0;
            Part01Web.Begin();
            var dal = new CAPAdminDAL();
            Check(dal.InsertCourses("C" + Sfx));
            CourseId = Part01Db.Int("select CourseId from tblCourses where CourseName=@p0", "C" + Sfx);
            Check(dal.InsertUpdateDepartment('I', 0, "D" + Sfx, "Department " + Sfx, 0, 0));
            DepartmentId = Part01Db.Int("select DepartmentId from tblDepartments where DepartmentCode=@p0", "D" + Sfx);
            BranchCode = "B" + Sfx.Substring(0, 2);
            Check(dal.InsertUpdateBranch(0, "Branch " + Sfx, BranchCode + Sfx.Substring(2), CourseId, DepartmentId));
            BranchId = Part01Db.Int("select BranchId from tblBranches where BranchName=@p0", "Branch " + Sfx);
            Sem1 = Part01Db.Int("select SemesterId from tblSemesters where CourseId=@p0 and SemesterNo=1", CourseId);
            Sem2 = Part01Db.Int("select SemesterId from tblSemesters where CourseId=@p0 and SemesterNo=2", CourseId);
            Year1 = Part01Db.Int("select YearId from tblSemesters where SemesterId=@p0", Sem1);
        }

        static void Check(string err)
        {
            if (err != "") throw new InvalidOperationException(err);
        }

        /// <summary>A student admitted to the branch's first semester through the admission form, with the roll number given.</summary>
        public int Admit(string rollNo, string name, bool scholarship = false, int seatType = 0, string admissionNo = "")
        {
            var dal = new CAPAdminDAL();
            int id; char old;
            Check(dal.InsertUpdateStudentPersonalData(0, rollNo, name, CourseId, BranchId, Sem1, admissionNo, 'M', "O+", "12-Jan-2005", "BC", "Indian", "Hindu",
                "Telugu", "", "HT" + rollNo, "", "BC", "01-Aug-2023", seatType, 'A', "", "9000000001", 0, scholarship, "", "EAMCET", "", 0, "", "", "", '-', '-', '-', 1,
                out id, out old, "", name, 1, 0, 'R', 'A', "", 2023, "", ""));
            return id;
        }

        public void Dispose()
        {
            if (CourseId == 0) CourseId = Part01Db.Int("select CourseId from tblCourses where CourseName=@p0", "C" + Sfx);
            if (DepartmentId == 0) DepartmentId = Part01Db.Int("select DepartmentId from tblDepartments where DepartmentCode=@p0", "D" + Sfx);
            Part01Db.DropCourse(CourseId);
            Part01Db.Exec("delete from tblDepartments where DepartmentId=@p0", DepartmentId);
        }
    }
}
