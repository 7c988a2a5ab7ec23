/*
 * Gives tests direct SQL access and shared database fixtures. TestDb runs parameterized queries
 * through Table, builds Scalar, Int and Exec on it, offers helpers to build and search DataTables,
 * and removes everything made under a course. CourseBranch uses the admin DAL to make a course, a
 * department and a branch with a random suffix, reads their ids back by name, and admits students
 * through the admission form. On Dispose, including after a failed constructor, it finds missing
 * ids by name and clears everything through DropCourse. SharedCourseCollection lets a group of
 * test classes share one CourseBranch.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using NsCAPDAL;

namespace CAP.Tests
{
    /// <summary>Plain SQL through the stand-in: ids of rows made by name, rows of other parts' tables a test needs, clean-up.</summary>
    public static class TestDb
    {
        /// <summary>
        /// Shared by all threads; Suffix locks it because Random isn't thread-safe.
        /// </summary>
        static readonly Random Rnd = new Random();

        public static string Suffix()
        {
            // The upper bound of Next is exclusive, so values run from 100000 to 999998, always
            // six digits.
            lock (Rnd) return Rnd.Next(100000, 999999).ToString();
        }

        public static object Scalar(string sql, params object[] args)
        {
            DataTable dt = Table(sql, args);
            // The first cell of the first row; null when the statement returns no result set or no
            // rows.
            return dt.Rows.Count == 0 || dt.Columns.Count == 0 ? null : dt.Rows[0][0];
        }

        public static int Int(string sql, params object[] args)
        {
            object v = Scalar(sql, args);
            // 0 stands for both no row and SQL NULL, so callers can't tell those from a real 0.
            return v == null || v == DBNull.Value ? 0 : Convert.ToInt32(v);
        }

        /// <summary>
        /// Non-query statements go through the same adapter, and their empty result is discarded.
        /// </summary>
        public static void Exec(string sql, params object[] args) => Scalar(sql, args);
        /// <summary>
        /// Error texts returned by the DAL, which tests compare verbatim.
        /// </summary>
        public const string Dup = "Duplicate data not allowed..", InUse = "Can't be deleted as it is using by other tables";
        public static int I(object v) => Convert.ToInt32(v);
        /// <summary>
        /// Comparing by ToString lets an int 5 match a column value of "5".
        /// </summary>
        public static bool Has(DataTable t, string col, object val) => t.All().Any(r => r[col].ToString() == val.ToString());
        /// <summary>
        /// Single throws when no row matches or more than one does.
        /// </summary>
        public static DataRow Row(DataTable t, string col, object val) => t.All().Single(r => r[col].ToString() == val.ToString());
        public static DataRow[] Rows(DataTable t, string col, object val) => t.All().Where(r => r[col].ToString() == val.ToString()).ToArray();
        /// <summary>
        /// DAL methods return an empty string on success.
        /// </summary>
        public static void Ok(string err) => Xunit.Assert.Equal("", err);

        /// <summary>Drops a table where there is one (the stand-in takes a batch's IF as T-SQL's, so through a procedure).</summary>
        public static void Drop(string table)
        {
            using (var con = new SqlConnection(General.GetConnectionString()))
            using (var cmd = new SqlCommand("uspExecSql", con) { CommandType = CommandType.StoredProcedure })
            {
                // The table name is concatenated into the SQL text passed to the procedure.
                cmd.Parameters.AddWithValue("@Sql", "DROP TABLE IF EXISTS " + table);
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>A table from "[TableName|]Col[:i|d|t],..." (int, double, DateTime, else string) and its rows' values one after another.</summary>
        public static DataTable Tbl(string spec, params object[] values)
        {
            // Example: "T|Id:i,Name" gives a table named T with an int Id and a string Name;
            // without '|' the table has no name.
            var dt = new DataTable(spec.Contains("|") ? spec.Split('|')[0] : "");
            foreach (string col in spec.Split('|').Last().Split(','))
            {
                string[] p = col.Split(':');
                // Any type letter other than i or d, t included, gives DateTime.
                dt.Columns.Add(p[0], p.Length == 1 ? typeof(string) : p[1] == "i" ? typeof(int) : p[1] == "d" ? typeof(double) : typeof(DateTime));
            }
            // Values fill rows one column count at a time: with two columns, 1, "a", 2, "b" gives
            // rows (1, "a") and (2, "b").
            for (int i = 0; i < values.Length; i += dt.Columns.Count) dt.Rows.Add(values.Skip(i).Take(dt.Columns.Count).ToArray());
            return dt;
        }
        /// <summary>
        /// Lets LINQ run over a DataTable's rows; Has, Row and Rows rely on it.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<DataRow> All(this DataTable t) => System.Linq.Enumerable.Cast<DataRow>(t.Rows);

        public static DataTable Table(string sql, params object[] args)
        {
            using (var con = new SqlConnection(General.GetConnectionString()))
            using (var da = new SqlDataAdapter(sql, con))
            {
                // Arguments bind by position to @p0, @p1 and so on; null becomes DBNull so SQL
                // receives NULL.
                for (int i = 0; i < args.Length; i++) da.SelectCommand.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                var dt = new DataTable();
                // Fill opens and closes the connection itself.
                da.Fill(dt);
                return dt;
            }
        }

        /// <summary>Removes a course and everything made under it by a test.</summary>
        public static void DropCourse(int courseId)
        {
            // 0 means the course was never made, so there is nothing to remove.
            if (courseId == 0) return;
            // Finds each table whose name begins with the lowercased base name of one of this
            // course's class tables plus '_'; for example, base Abc matches abc_attendance.
            foreach (DataRow t in Table("select t.table_name from information_schema.tables t join tblClassTables c on left(t.table_name, length(c.TableName) + 1) = " +
                "concat(lower(c.TableName), '_') where t.table_schema=database() and c.CourseId=@p0", courseId).Rows)
                Exec("drop table " + t[0]);
            foreach (DataRow t in Table("select TableName from tblMarksTables where CourseId=@p0", courseId).Rows)
                Exec("drop table if exists " + t[0] + ", " + t[0].ToString().Replace("Marks", "Credits"));
            // Rows are deleted child-first: fee, detention and alumni rows before students,
            // faculty assignments before subjects, branches before the course, and the course
            // last.
            foreach (string sql in new[] {
                "delete from tblMarksTables where CourseId=@p0",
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

    /// <summary>
    /// xUnit builds one CourseBranch for all test classes in the SharedCourse collection and
    /// disposes it after all of them have run.
    /// </summary>
    [Xunit.CollectionDefinition("SharedCourse")]
    public class SharedCourseCollection : Xunit.ICollectionFixture<CourseBranch> { }

    /// <summary>A course (with its years and semesters), a department and a branch of the course, with unique names.</summary>
    public class CourseBranch : IDisposable
    {
        public readonly string Sfx = TestDb.Suffix();
        public int CourseId, DepartmentId, BranchId, Sem1, Sem2, Year1;
        public string BranchCode;

        public CourseBranch()
        {
            // Fields are passed as out arguments, so each id lands in its field as soon as Make
            // assigns it; if a step throws, Dispose removes what was already made and the
            // exception is rethrown.
            try { Make(out CourseId, out DepartmentId, out BranchId, out Sem1, out Sem2, out Year1, out BranchCode); }
            catch { Dispose(); throw; }
        }

        void Make(out int CourseId, out int DepartmentId, out int BranchId, out int Sem1, out int Sem2, out int Year1, out string BranchCode)
        {
            // Set first so a throw before the lookups leaves 0, which Dispose then replaces with a
            // lookup by name.
            CourseId = DepartmentId = 0;
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            Check(dal.InsertCourses("C" + Sfx));
            CourseId = TestDb.Int("select CourseId from tblCourses where CourseName=@p0", "C" + Sfx);
            Check(dal.InsertUpdateDepartment('I', 0, "D" + Sfx, "Department " + Sfx, 0, 0));
            DepartmentId = TestDb.Int("select DepartmentId from tblDepartments where DepartmentCode=@p0", "D" + Sfx);
            // Example: Sfx 123456 gives BranchCode B12 and the branch code B123456.
            BranchCode = "B" + Sfx.Substring(0, 2);
            Check(dal.InsertUpdateBranch(0, "Branch " + Sfx, BranchCode + Sfx.Substring(2), CourseId, DepartmentId));
            BranchId = TestDb.Int("select BranchId from tblBranches where BranchName=@p0", "Branch " + Sfx);
            // Semesters are read, not made here; a lookup gives 0 if that semester number is
            // missing.
            Sem1 = TestDb.Int("select SemesterId from tblSemesters where CourseId=@p0 and SemesterNo=1", CourseId);
            Sem2 = TestDb.Int("select SemesterId from tblSemesters where CourseId=@p0 and SemesterNo=2", CourseId);
            Year1 = TestDb.Int("select YearId from tblSemesters where SemesterId=@p0", Sem1);
        }

        static void Check(string err)
        {
            if (err != "") throw new InvalidOperationException(err);
        }

        /// <summary>A student admitted to the branch's first semester through the admission form, with the roll number given.</summary>
        public int Admit(string rollNo, string name, bool scholarship = false)
        {
            int id;
            // Throws with the form's message on error; otherwise id is the new StudentId.
            Check(Form(0, rollNo, name, "", scholarship, "", out id));
            return id;
        }

        /// <summary>The admission form: StudentId 0 puts a student in (on the branch's first semester), else changes him.</summary>
        public string Form(int studentId, string rollNo, string name, string admissionNo, bool scholarship, string password, out int id)
        {
            // Filled by the DAL and not used.
            char old;
            return new CAPAdminDAL().InsertUpdateStudentPersonalData(studentId, rollNo, name, CourseId, BranchId, Sem1, admissionNo, 'M', "O+", "12-Jan-2005", "BC",
                "Indian", "Hindu", "Telugu", "", "HT" + rollNo, "", "BC", "01-Aug-2023", 0, 'A', "", "9000000001", 0, scholarship, "", "EAMCET", "", 0, "", "", "",
                '-', '-', '-', 1, out id, out old, "", name, 1, 0, 'R', 'A', "", 2023, password, "");
        }

        public void Dispose()
        {
            // After a failed constructor an id may still be 0; the unique name finds the row if it
            // was created.
            if (CourseId == 0) CourseId = TestDb.Int("select CourseId from tblCourses where CourseName=@p0", "C" + Sfx);
            if (DepartmentId == 0) DepartmentId = TestDb.Int("select DepartmentId from tblDepartments where DepartmentCode=@p0", "D" + Sfx);
            TestDb.DropCourse(CourseId);
            // Runs after DropCourse has removed the branch that referenced this department.
            TestDb.Exec("delete from tblDepartments where DepartmentId=@p0", DepartmentId);
        }
    }
}
