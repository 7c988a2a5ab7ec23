/*
 * Builds a throwaway course in the shared test database for one test and removes it again on
 * Dispose. The constructor first gives the calling thread a web request with a session through
 * WebRequest.Begin. It then inserts rows parent before child: the course, its two years, three
 * semesters that point at those years, and a branch. Next it drops leftover class tables for the
 * reused ids, then adds two subjects and the students, which point at the branch and Sem1. Dispose
 * drops the course's class tables and deletes the rows child before parent, keyed by CourseId,
 * BranchId or Tag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using NsCAPDAL;

namespace CAP.Tests
{
    /// <summary>A course of two years (semesters 1, 2 in the first, 3 in the second), a branch, two subjects of the first semester
    /// (a theory and a lab), and the students asked for on the rolls of its first semester, section A (roll numbers T + tag + n).
    /// The ids are the smallest free ones: the DAL sends course, branch, year and semester ids as TinyInt.</summary>
    public class TwoYearClass : IDisposable
    {
        /// <summary>
        /// Tag is the part that makes this instance's names distinct: the course name, semester
        /// names, subject codes and roll numbers. The constructor takes Tag.Substring(0, 3), so Tag
        /// must have at least three characters.
        /// </summary>
        public readonly string Tag = TestDb.Suffix();
        /// <summary>
        /// All of these are set once by the constructor. Sub1 is the theory subject and Sub2 the
        /// lab, both in Sem1.
        /// </summary>
        public readonly int CourseId, BranchId, Sem1, Sem2, Sem3, Year1, Year2, Sub1, Sub2;
        /// <summary>
        /// StudentIds[i] and RollNos[i] describe the same student.
        /// </summary>
        public readonly int[] StudentIds;
        public readonly string[] RollNos;
        public string Course => "C" + Tag;

        /// <summary>Inserts a row under the smallest id (from 1) not yet used in the table; tried again if another test took it first.</summary>
        public static int Insert(string table, string idColumn, string sql, params object[] args)
        {
            // The exception filter swallows SqlException only while i < 5, so a sixth failure (i
            // == 5) reaches the caller after at most six attempts.
            for (int i = 0; ; i++)
            {
                // The candidates are 1 and every used id + 1, and the smallest unused one wins.
                // With ids 1, 2 and 4 the candidates are 1, 2, 3 and 5, and 3 is chosen; an empty
                // table gives 1. Two tests can pick the same id, so the retry loop catches the
                // failed insert.
                int id = TestDb.Int("select min(x) from (select 1 x union select " + idColumn + " + 1 from " + table + ") f where x not in (select " + idColumn + " from " + table + ")");
                try
                {
                    // The id is put first so that it binds to @p0, and the caller's args bind to
                    // @p1 onward.
                    TestDb.Exec(sql, new object[] { id }.Concat(args).ToArray());
                    return id;
                }
                catch (SqlException) when (i < 5) { }
            }
        }

        public TwoYearClass(int students = 2)
        {
            // Begin must come before any code that reads HttpContext.Current or its session.
            WebRequest.Begin();
            // Duration 2 matches the two years inserted next.
            CourseId = Insert("tblCourses", "CourseId", "insert into tblCourses (CourseId, CourseName, Duration) values (@p0, @p1, 2)", Course);
            Year1 = Insert("tblYears", "YearId", "insert into tblYears (YearId, CourseId, YearNo, YearName) values (@p0, @p1, 1, 'I Year')", CourseId);
            Year2 = Insert("tblYears", "YearId", "insert into tblYears (YearId, CourseId, YearNo, YearName) values (@p0, @p1, 2, 'II Year')", CourseId);
            string sem = "insert into tblSemesters (SemesterId, CourseId, YearId, SemesterNo, SemesterName) values (@p0, @p1, @p2, @p3, @p4)";
            // Sem1 and Sem2 belong to Year1 and Sem3 to Year2.
            Sem1 = Insert("tblSemesters", "SemesterId", sem, CourseId, Year1, 1, "I-I Sem " + Tag);
            Sem2 = Insert("tblSemesters", "SemesterId", sem, CourseId, Year1, 2, "I-II Sem " + Tag);
            Sem3 = Insert("tblSemesters", "SemesterId", sem, CourseId, Year2, 3, "II-I Sem " + Tag);
            BranchId = Insert("tblBranches", "BranchId", "insert into tblBranches (BranchId, CourseId, BranchName, ShortName) values (@p0, @p1, @p2, @p3)",
                CourseId, "Branch " + Tag, "B" + Tag);
            // class tables left by an earlier class under these ids (the ids are reused) would count in this one's reports
            foreach (DataRow t in TestDb.Table("select TABLE_NAME from information_schema.TABLES where TABLE_SCHEMA = database() and TABLE_NAME regexp @p0",
                "^tblclass[0-9]+_" + BranchId + "_(" + Sem1 + "|" + Sem2 + "|" + Sem3 + ")_").Rows)
                TestDb.Exec("drop table " + t[0]);
            // The subject code is a letter plus the first three characters of Tag, for example "M"
            // + "ab1".
            Sub1 = Subject("M" + Tag.Substring(0, 3), "Maths", 'T');
            Sub2 = Subject("L" + Tag.Substring(0, 3), "Physics Lab", 'L');
            // A count of zero leaves both arrays empty.
            StudentIds = new int[students];
            RollNos = new string[students];
            for (int i = 0; i < students; i++)
            {
                // Roll numbers count from 1: with Tag "ab12" the first is "Tab121". Dispose
                // removes lateral attendance by the prefix "T" + Tag.
                RollNos[i] = "T" + Tag + (i + 1);
                // The name letter runs A, B, C… and the gender alternates, starting with 'M'.
                StudentIds[i] = Student(RollNos[i], "Student " + (char)('A' + i) + " " + Tag, i % 2 == 0 ? 'M' : 'F');
            }
        }

        /// <summary>
        /// A semesterId of 0 means Sem1. shortForm fills both SubjectCode and ShortForm, and the
        /// new id is read back by branch and code.
        /// </summary>
        public int Subject(string shortForm, string name, char type, int semesterId = 0)
        {
            TestDb.Exec("insert into tblSubjects (SubjectCode, CourseId, BranchId, SemesterId, SubjectName, SubjectType, ShortForm, Credits, TotalMaxMarks) " +
                "values (@p0, @p1, @p2, @p3, @p4, @p5, @p0, 4, 100)", shortForm, CourseId, BranchId, semesterId == 0 ? Sem1 : semesterId, name, type.ToString());
            return TestDb.Int("select SubjectId from tblSubjects where BranchId=@p0 and SubjectCode=@p1", BranchId, shortForm);
        }

        /// <summary>
        /// The id is read back as the highest StudentId with this name, so the name must not be
        /// shared with another student. A semesterId of 0 means Sem1 for both rows.
        /// </summary>
        public int Student(string rollNo, string name, char gender, int semesterId = 0)
        {
            TestDb.Exec("insert into tblStudents (FullName, CourseId, BranchId, SemesterId, SectionId, Gender, DOA, Caste, SeatType, MobileNo, FatherName, JoinedBatch) " +
                "values (@p0, @p1, @p2, @p3, 1, @p4, '2024-08-01', 'BC', NULL, '9000000001', 'Father', 2024)", name, CourseId, BranchId, semesterId == 0 ? Sem1 : semesterId, gender.ToString());
            int id = TestDb.Int("select max(StudentId) from tblStudents where FullName=@p0", name);
            TestDb.Exec("insert into tblRollNumbers (StudentId, RollNo, StudentName, BranchId, SemesterId, SectionId, Batch, CId) values (@p0, @p1, @p2, @p3, @p4, 1, 2024, @p5)",
                id, rollNo, name, BranchId, semesterId == 0 ? Sem1 : semesterId, CourseId);
            return id;
        }

        /// <summary>
        /// An empty string means success. Any other value throws, and so does null.
        /// </summary>
        public static void Assert(string err)
        {
            if (err != "") throw new InvalidOperationException(err);
        }

        public void Dispose()
        {
            // A table matches when its name starts with the lower-cased registered name followed
            // by a literal underscore. The "\\_" escapes the LIKE wildcard.
            foreach (DataRow t in TestDb.Table("select t.TABLE_NAME from information_schema.TABLES t join tblClassTables c on t.TABLE_NAME like concat(lower(c.TableName), '\\_%')" +
                " where t.TABLE_SCHEMA = database() and c.CourseId=@p0", CourseId).Rows)
                TestDb.Exec("drop table " + t[0]);
            // The order matters. Fee dues and lab rows are found through tblStudents and
            // tblSubjects, so they go before those tables. Branches, semesters and years go before
            // the course.
            foreach (string sql in new[] {
                "delete from tblLateralAttendanceHeld where RollNo like concat('T', @p1, '%')",
                "delete from tblCumulativeAttendance where BranchId=@p2",
                "delete from tblLabsHeld where SubjectId in (select SubjectId from tblSubjects where BranchId=@p2)",
                "delete from tblPlacements where BranchId=@p2",
                "delete from tblCampusSelections where BranchId=@p2",
                "delete from tblFeesDues where StudentId in (select StudentId from tblStudents where CourseId=@p0)",
                "delete from tblStudents where CourseId=@p0",
                "delete from tblTimeTable where BranchId=@p2",
                "delete from tblPeriods where BranchId=@p2",
                "delete from tblSubjects where BranchId=@p2",
                "delete from tblClassTables where CourseId=@p0",
                "delete from tblBranches where CourseId=@p0",
                "delete from tblSemesters where CourseId=@p0",
                "delete from tblYears where CourseId=@p0",
                "delete from tblCourses where CourseId=@p0" })
                TestDb.Exec(sql, CourseId, Tag, BranchId);
        }
    }
}
