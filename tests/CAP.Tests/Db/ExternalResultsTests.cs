/*
 * Tests the marks side of the admin data layer against a live MySQL database. It covers the
 * per-batch marks tables, the failed-student list, faculty and college analyses, toppers,
 * supplementary results and regulation max marks. It also covers CAPOldData, which reads and
 * writes the database named by the saved remote settings. Most data layer calls here return a
 * string that is empty on success, and the tests assert that. The last test builds that second
 * database with the mysql command-line client from the db folder's schema and procedure scripts,
 * then puts the earlier settings back.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>External marks of a batch (regular and supplementary), their analysis and toppers, max marks of a regulation,
    /// and the previous years' data read from the database SaveRemoteDetails names.</summary>
    [Collection("FacultyWork")]
    public class ExternalResultsTests
    {
        readonly FacultyWorkEnv f;
        /// <summary>
        /// The FacultyWork collection shares one FacultyWorkEnv across its test classes, while
        /// Begin runs before each test.
        /// </summary>
        public ExternalResultsTests(FacultyWorkEnv f) { this.f = f; WebRequest.Begin(); }

        /// <summary>
        /// Every column is an untyped string column, so numbers are stored as text until the data
        /// layer reads them.
        /// </summary>
        static DataTable Table(params string[] cols)
        {
            var t = new DataTable();
            foreach (string c in cols) t.Columns.Add(c);
            return t;
        }
        /// <summary>
        /// These are the table shapes the marks, credits and failed-list saves take.
        /// </summary>
        static DataTable Marks() => Table("StudentId", "SemesterId", "SubjectId", "MarksType", "Marks", "Grade", "Credits", "Result", "HeldMonth", "HeldYear");
        static DataTable Credits() => Table("StudentId", "SemesterId", "Credits", "SGPA");
        static DataTable Failed() => Table("StudentId", "SubjectId", "Semester");

        [Fact]
        public void ABatchsMarksAreSavedAnalysedRankedAndPassedInSupplementary()
        {
            var dal = new CAPAdminDAL();
            int c = f.Cls.CourseId, b = f.Cls.BranchId, s1 = f.Cls.Sem1, sub = f.Subject("EX1", s1), a = f.Student("EX1"), z = f.Student("EX2");
            // The batch is AcadamicBatch when it is set, otherwise Batch.
            int bt = TestDb.Int("select ifnull(AcadamicBatch, Batch) from tblRollNumbers where StudentId=@p0", a);
            DataTable m = Marks(), im = Marks(), cr = Credits(), fl = Failed();
            // Student a passes with 50 and student z fails with 10. Both are held in month 11 of
            // 2031.
            m.Rows.Add(a, s1, sub, "E", 50, "A", 3, "P", 11, 2031); m.Rows.Add(z, s1, sub, "E", 10, "F", 0, "F", 11, 2031);
            im.Rows.Add(a, s1, sub, "I", 20, null, null, null, 11, 2031);
            cr.Rows.Add(a, s1, 3, 9); cr.Rows.Add(z, s1, 0, 0);
            fl.Rows.Add(z, sub, s1);
            Assert.Equal("", dal.SaveJNTUMarks(c, b, s1, s1, m, "EX1", 'R', cr, im, fl, bt));
            // Marks go into a per-course, per-batch table whose name is recorded in
            // tblMarksTables. The raw queries below use that name.
            string table = TestDb.Scalar("select TableName from tblMarksTables where CourseId=@p0 and Batch=@p1", c, bt).ToString();
            Assert.Equal(1, TestDb.Int("select count(*) from tblFailedStudents where StudentId=@p0", z));
            // Saving the same marks again, this time with an empty failed list, still returns no
            // error.
            Assert.Equal("", dal.SaveJNTUMarks(c, b, s1, s1, m, "EX1", 'R', cr, im, Failed(), bt));

            // Table 2 counts marks rows: a's external and internal rows plus z's external row make
            // 3.
            Assert.Equal(3, dal.GetAluminiMarks(c, b, s1, bt).Tables[2].Rows.Count);
            DataSet all = dal.GetAllYearsMarks(c, b, s1, bt);
            Assert.Single(TestDb.Rows(all.Tables[0], "SubjectId", sub));
            Assert.Equal(3, TestDb.Rows(all.Tables[2], "SubjectId", sub).Length);
            Assert.Equal(2, all.Tables[3].Rows.Count);
            string tn;
            DataRow an = TestDb.Rows(dal.GetFacultyAnalysis(c, b, s1, 0, 0, 'F', bt, out tn), "SubjectId", sub)[0];
            Assert.Equal("tblFacultyAnalysis", tn);
            // Of the 2 students who appeared, 1 passed, and that gives the pass percent of 50
            // checked below.
            Assert.Equal(new[] { 2L, 1L }, new[] { Convert.ToInt64(an["Appeared"]), Convert.ToInt64(an["Passed"]) });
            DataTable fa = Table("SemesterId", "SectionId", "SubjectId", "EmployeeId", "Appeared", "Passed", "PassPercent");
            fa.Rows.Add(s1, 1, sub, null, an["Appeared"], an["Passed"], an["PassPercent"]);
            Assert.Equal("", dal.SaveFacultyAnalysys(fa, tn, s1, 1));
            // Saving the same analysis twice leaves one row with PassPercent 50.
            Assert.Equal("", dal.SaveFacultyAnalysys(fa, tn, s1, 1));
            Assert.Equal(50.0, Convert.ToDouble(TestDb.Scalar("select PassPercent from tblFacultyAnalysis where SubjectId=@p0", sub)));
            DataTable top = dal.GetToppers(c, bt, b, s1, 0);
            Assert.Equal(a, Convert.ToInt32(top.Rows[0]["StudentId"]));
            DataRow col = TestDb.Rows(dal.GetCollegeResultAnalysis(c, 11, 2031), "BranchId", b)[0];
            Assert.Equal(new[] { 2L, 1L }, new[] { Convert.ToInt64(col["Appeared"]), Convert.ToInt64(col["Passed"]) });

            DataTable sup = Table("StudentId", "SubjectId", "HeldMonth", "HeldYear", "MarksObtained");
            sup.Rows.Add(z, sub, 5, 2032, 30);
            Assert.Equal("", dal.SaveStudentSupplyMarks("delete from tblSupplyMarks where StudentId=" + z));
            // z's supplementary mark of 30 in May 2032 turns the stored external result to P and
            // removes z from the failed list.
            Assert.Equal("", dal.SaveExternalMarks(Marks(), sup, table, "delete from tblSupplyMarks where StudentId=" + z, 'S', bt));
            Assert.Equal("P", TestDb.Scalar("select Result from " + table + " where StudentId=@p0 and MarksType='E'", z));
            Assert.Equal(0, TestDb.Int("select count(*) from tblFailedStudents where StudentId=@p0", z));

            // The arrays run in parallel per subject: internal 22, external 55, credits, grade and
            // result. Both marks rows are written to the batch table.
            Assert.Equal("", dal.SaveStudentMarks(a, 11, 2031, 'M', 'R', table, new[] { sub }, new[] { 22 }, new[] { 55 }, new[] { "3" }, new string[1], new[] { "P" }));
            Assert.Equal(55.0, Convert.ToDouble(TestDb.Scalar("select Marks from " + table + " where StudentId=@p0 and MarksType='E'", a)));
            Assert.Equal(22.0, Convert.ToDouble(TestDb.Scalar("select Marks from " + table + " where StudentId=@p0 and MarksType='I'", a)));
            int w = f.Student("EX3");   // a save that fails on its second subject keeps none of its rows
            // Subject 0 does not exist, so the second subject is refused with "No such subject".
            Assert.Contains("No such subject", dal.SaveStudentMarks(w, 11, 2031, 'M', 'R', table, new[] { sub, 0 }, new[] { 1, 1 }, new[] { 60, 1 }, new[] { "3", "3" }, new string[2], new[] { "P", "P" }));
            Assert.Equal(0, TestDb.Int("select count(*) from " + table + " where StudentId=@p0", w));
            DataTable cr2 = Credits();
            cr2.Rows.Add(a, s1, 3, 9.5);
            Assert.Equal("", dal.UpdateCredits(table, cr2));
            // The credits table's name is the marks table's name with "Marks" replaced by
            // "Credits". After the update it holds only cr2's single row.
            Assert.Equal(1, TestDb.Int("select count(*) from " + table.Replace("Marks", "Credits")));

            int sub2 = f.Subject("EX2", f.Cls.Sem2);
            DataTable m2 = Marks(), f2 = Failed();
            m2.Rows.Add(z, f.Cls.Sem2, sub2, "E", 5, null, 0, "F", 5, 2032);
            f2.Rows.Add(z, sub2, f.Cls.Sem2);
            // A second-semester failure puts z back on the failed list.
            Assert.Equal("", dal.InsertExternalMarks(table, m2, Credits(), 0, z.ToString(), f2, f.Cls.Sem2, "EX2", 'R', bt));
            Assert.Equal(1, TestDb.Int("select count(*) from tblFailedStudents where StudentId=@p0", z));
            m2.Rows[0]["Marks"] = 40; m2.Rows[0]["Result"] = "P";
            // The delete statement clears the second semester's rows first, so the passing mark
            // replaces the failed one.
            Assert.Equal("", dal.ImportJNTUSupplyMarks(table, m2, Credits(), "delete from " + table + " where SemesterId=" + f.Cls.Sem2, bt));
            Assert.Equal("P", TestDb.Scalar("select Result from " + table + " where SubjectId=@p0", sub2));
            // Without that delete the same rows meet those already stored, and the call returns a
            // message.
            Assert.NotEqual("", dal.ImportJNTUSupplyMarks(table, m2, Credits(), "", bt));
        }

        [Fact]
        public void ARegulationsMaxMarksAreReplaced()
        {
            var dal = new CAPAdminDAL();
            DataTable t = Table("CourseId", "Regulation", "SubjectType", "MaxMarks", "PassMarks");
            t.Rows.Add(f.Cls.CourseId, "R20", "T", 70, 28); t.Rows.Add(f.Cls.CourseId, "R20", "L", 50, 25);
            Assert.Equal("", dal.SaveRegulationMaxMarks(f.Cls.CourseId, "R20", t));
            t.Rows[0]["MaxMarks"] = 60;
            // Saving again replaces the regulation's rows, so the theory maximum changes from 70
            // to 60.
            Assert.Equal("", dal.SaveRegulationMaxMarks(f.Cls.CourseId, "R20", t));
            DataTable got = dal.GetRegulationMaxMarks(f.Cls.CourseId, "R20");
            // Rows come back with L first and T after, hence 50 before 60.
            Assert.Equal(new[] { "50", "60" }, got.Rows.Cast<DataRow>().Select(r => r["MaxMarks"].ToString()).ToArray());
            t.Rows.Add(f.Cls.CourseId, "R20", "T", 1, 1);
            // Two T rows in one save are refused, and the 2 stored rows stay.
            Assert.NotEqual("", dal.SaveRegulationMaxMarks(f.Cls.CourseId, "R20", t));
            Assert.Equal(2, dal.GetRegulationMaxMarks(f.Cls.CourseId, "R20").Rows.Count);
            Assert.Empty(dal.GetRegulationMaxMarks(f.Cls.CourseId, "R99").Rows);
        }

        const string OldDb = "ecapdb_p7old";

        /// <summary>
        /// Runs the mysql command-line client and fails the test with its error output when the
        /// exit code is non-zero. SQL text is sent on standard input with no default database. A
        /// file's text is run inside OldDb.
        /// </summary>
        static void MySql(string sql, string file = null)
        {
            var p = Process.Start(new ProcessStartInfo("mysql", "-h127.0.0.1 -usa -psecret " + (file == null ? "" : OldDb)) { RedirectStandardInput = true, UseShellExecute = false, RedirectStandardError = true });
            p.StandardInput.Write(file == null ? sql : System.IO.File.ReadAllText(file));
            p.StandardInput.Close();
            string err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, err);
        }

        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time. Three levels up from
        /// tests/CAP.Tests/Db is the folder that holds db.
        /// </summary>
        static string Db([System.Runtime.CompilerServices.CallerFilePath] string here = "") =>
            System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "..", "..", "..", "db"));

        [Fact]
        public void PreviousYearsDataIsReadFromTheDatabaseTheSettingsName()
        {
            // The database is dropped and created fresh, then given the schema and three procedure
            // scripts in that order.
            MySql("DROP DATABASE IF EXISTS " + OldDb + "; CREATE DATABASE " + OldDb);
            MySql(null, System.IO.Path.Combine(Db(), "schema.sql"));
            foreach (string p in new[] { "CAPAdminDAL.sql", "CAPAdminDAL.AttendanceAndStudentLists.sql", "CAPAdminDAL.ExternalMarksAndResults.sql" }) MySql(null, System.IO.Path.Combine(Db(), "procedures", p));
            MySql("USE " + OldDb + ";\nINSERT IGNORE INTO tblCourses (CourseId, CourseName) VALUES (200, 'Old course');\n" +
                "INSERT IGNORE INTO tblYears (YearId, CourseId, YearNo, YearName) VALUES (200, 200, 1, 'I');\n" +
                "INSERT IGNORE INTO tblSemesters (SemesterId, CourseId, YearId, SemesterNo, SemesterName) VALUES (200, 200, 200, 1, 'I-I');\n" +
                "INSERT IGNORE INTO tblBranches (BranchId, CourseId, BranchName, ShortName) VALUES (200, 200, 'Old branch', 'OB');\n" +
                "INSERT IGNORE INTO tblSubjects (SubjectId, SubjectCode, CourseId, BranchId, SemesterId, SubjectName) VALUES (200, 'OLD1', 200, 200, 200, 'Old subject');\n" +
                "INSERT IGNORE INTO tblStudents (StudentId, FullName, CourseId, BranchId) VALUES (200, 'Old student', 200, 200);\n" +
                "INSERT IGNORE INTO tblRollNumbers_alumini (StudentId, RollNo, StudentName, BranchId, SemesterId, CId, Batch) VALUES (200, 'OLD900', 'Old student', 200, 200, 200, 2015);\n" +
                "INSERT INTO tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, CId, Batch) VALUES (200, 'OLD900', 'Old student', 200, 200, 200, 2015);\n");

            var dal = new CAPAdminDAL();
            // The current remote settings are kept so the finally block can restore them.
            string before = dal.GetRemoteDBDetails();
            // This points the saved remote settings at OldDb, and CAPOldData reads from there.
            Assert.Equal("", dal.SaveRemoteDetails("127.0.0.1", OldDb, "sa", "secret"));
            try
            {
                var old = new CAPOldData();
                DataTable m = Marks(), cr = Credits();
                m.Rows.Add(200, 200, 200, "E", 44, "B", 3, "P", 4, 2016);
                cr.Rows.Add(200, 200, 3, 8);
                // Course, branch and subject all use id 200, with batch 2015.
                Assert.Equal("", old.SaveJNTUMarks(200, 200, -1, 200, m, "OLD1", 'R', cr, Marks(), Failed(), 2015));
                string tn;
                DataSet ds = old.GetExternalMarks(200, 200, 200, -1, 0, 2015, out tn);
                // The marks table is named from ids 200 and 200 and batch 2015.
                Assert.Equal("tblExtMarks_200_200_2015", tn);
                Assert.Equal("Old subject", ds.Tables[0].Rows[0]["SubjectName"]);
                Assert.Equal("OLD900", ds.Tables[1].Rows[0]["RollNo"]);
                Assert.Equal(44.0, Convert.ToDouble(ds.Tables[2].Rows[0]["Marks"]));
                Assert.Single(old.GetAluminiMarks(200, 200, 200, 2015).Tables[2].Rows);
                m.Rows[0]["SemesterId"] = 201; m.Rows[0]["SubjectId"] = 201;
                Assert.Equal("", old.InsertExternalMarks(tn, m, Credits(), 0, "200", Failed(), 201, "OLD2", 'R', 2015));
                Assert.Equal("", old.ImportJNTUSupplyMarks(tn, m, Credits(), "delete from " + tn + " where SemesterId=201", 2015));
                // The second save added semester 201, so two marks rows come back.
                Assert.Equal(2, old.GetAllYearsMarks(200, 200, 200, 2015).Tables[2].Rows.Count);
                Assert.Equal("", old.UpdateCredits(tn, cr));   // empties the credits table first (its key holds cr's row already)
                Assert.Equal("OLD900", old.GetStudentsList(2015, 200, 200).Rows[0]["RollNo"]);
                Assert.Single(old.GetFacultyAnalysis(200, 200, 200, 0, 0, 'S', 2015, out tn).Rows);
                DataTable fa = Table("SemesterId", "SectionId", "SubjectId", "EmployeeId", "Appeared", "Passed", "PassPercent");
                fa.Rows.Add(200, 1, 200, null, 1, 1, 100);
                Assert.Equal("", old.SaveFacultyAnalysys(fa, "tblFacultyAnalysis"));
                // Both the plain table name and the database-qualified name are accepted.
                Assert.Equal("", old.SaveFacultyAnalysys(fa, OldDb + ".dbo.tblFacultyAnalysis"));
                // This database's tblMarksTables has no entry for the old table, so its
                // registration went to OldDb.
                Assert.Equal(0, TestDb.Int("select count(*) from tblMarksTables where TableName='tblExtMarks_200_200_2015'"));
            }
            finally
            {
                // Four tilde-separated parts are restored as address, database, user and password.
                // Any other shape means no settings were saved, and they are nulled.
                string[] r = before.Split('~');
                if (r.Length == 4) dal.SaveRemoteDetails(r[0], r[1], r[2], r[3]);
                else TestDb.Exec("update tblSettings set IPAddress=null, DBName=null, DBUserId=null, DBPwd=null where Id=1");
            }
        }
    }
}
