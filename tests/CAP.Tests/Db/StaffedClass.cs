using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NsCAPDAL;

namespace CAP.Tests
{
    /// <summary>Short helpers over result tables.</summary>
    public static class TableHelpers
    {
        public static int Int(object v) => Convert.ToInt32(v);
        public static double Dbl(object v) => Convert.ToDouble(v);
        public static string[] Col(DataTable t, string col) => t.Select().Select(r => r[col].ToString()).ToArray();
        public static void Ok(string err) => Xunit.Assert.Equal("", err);

        /// <summary>A DataTable of columns "Name" (text) or "Name:int" / "Name:date" / "Name:double", with rows.</summary>
        public static DataTable Tbl(string cols, params object[][] rows)
        {
            var t = new DataTable();
            foreach (string c in cols.Split(','))
            {
                string[] p = c.Trim().Split(':');
                t.Columns.Add(p[0], p.Length == 1 ? typeof(string) : p[1] == "int" ? typeof(int) : p[1] == "date" ? typeof(DateTime) : typeof(double));
            }
            foreach (object[] r in rows) t.Rows.Add(r);
            return t;
        }
    }

    public static class RepoPaths
    {
        /// <summary>The repository's folder.</summary>
        public static string RepoDir([System.Runtime.CompilerServices.CallerFilePath] string here = "") =>
            System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "..", "..", ".."));
    }

    /// <summary>A fixture: the shared course, branch and department, with students and staff made for a test class under
    /// unique names; Dispose removes them and what the tests hung on them.</summary>
    public class StaffedClass : IDisposable
    {
        public readonly CourseBranch Cls;

        public StaffedClass()
        {
            WebRequest.Begin();
            Cls = new CourseBranch();
        }
        public readonly List<string> Cleanup = new List<string>();
        readonly List<int> emps = new List<int>();
        int desigId;

        public string Sfx => Cls.Sfx;
        /// <summary>The class's course, branch, first and second semesters, first year, department.</summary>
        public int C => Cls.CourseId;
        public int B => Cls.BranchId;
        public int S => Cls.Sem1;
        public int S2 => Cls.Sem2;
        public int Y => Cls.Year1;
        public int D => Cls.DepartmentId;

        public static void Check(string err)
        {
            if (err != "") throw new InvalidOperationException(err);
        }

        /// <summary>A student of the branch's first semester (section A) with a roll number made from the suffix.</summary>
        public int Student(string tag, out string roll)
        {
            roll = "R6" + Sfx + tag;
            return Cls.Admit(roll, "Student " + tag + Sfx);
        }

        /// <summary>A theory subject of the class's first semester (3 credits), put in as the subjects screen does.</summary>
        public int Subject(string tag)
        {
            Check(new CAPAdminDAL().InsertUpdateSubject(0, tag + Sfx, C, B, S, "Subject " + tag + Sfx, 'T', 3, 4, tag + Sfx.Substring(0, 3), 5, 0, "", 0,
                30, 12, 30, 12, 70, 28, 100, 40, 1));
            int id = TestDb.Int("select SubjectId from tblSubjects where SubjectCode=@p0", tag + Sfx);
            Cleanup.Add("delete from tblSubjects where SubjectId=" + id);
            return id;
        }

        /// <summary>An employee of the fixture's department, put in as the staff form does.</summary>
        public int Employee(string name, char type = 'T')
        {
            if (desigId == 0)
            {
                Check(new CAPAdminDAL().InsertUpdateDesignation('I', 0, "Desig6" + Sfx, 'T', 0, '0'));
                desigId = TestDb.Int("select DesignationId from tblDesignations where Designation=@p0", "Desig6" + Sfx);
            }
            int id;
            Check(new CAPEmpDAL().InsertUpdateEmployee(0, type, name + Sfx, "AB", desigId, Cls.DepartmentId, 'M', "12-Jan-1980", "01-Jun-2010",
                "Main Road", "", "", "9000000000", "x@y.in", out id, "E6" + Sfx + emps.Count, "", "", "M", "", "", "", "", "", "", "", "", 0));
            emps.Add(id);
            return id;
        }

        public void Dispose()
        {
            // what refers to the class's students goes first; what they refer to (heads, staff) once they are gone
            Try(Cleanup);
            try { Cls.Dispose(); } catch (System.Data.SqlClient.SqlException) { }
            Try(Cleanup);
            foreach (int e in emps) Try(new[] { "delete from tblEmployees where EmployeeId=" + e });
            Try(new[] { "delete from tblDesignations where DesignationId=" + desigId, "delete from tblDepartments where DepartmentId=" + D });
        }

        static void Try(IEnumerable<string> sqls)
        {
            foreach (string sql in sqls)
                try { TestDb.Exec(sql); } catch (System.Data.SqlClient.SqlException) { }
        }
    }
}
