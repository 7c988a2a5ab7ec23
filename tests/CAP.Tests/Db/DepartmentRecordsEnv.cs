/*
 * Gives the department records tests one shared course, branch and department, plus employees and
 * students made on demand. Every name carries the fixture's suffix, so its rows can be found again
 * and removed. Dispose clears the rows tests hung on these employees, the department, the branch
 * and suffix-named lists, then leaves the rest to Cls.Dispose.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace CAP.Tests
{
    /// <summary>
    /// Every test class marked with this collection name shares a single DepartmentRecordsEnv,
    /// built before the first of them and disposed after the last.
    /// </summary>
    [CollectionDefinition("DepartmentRecords")]
    public class DepartmentRecordsCollection : ICollectionFixture<DepartmentRecordsEnv> { }

    /// <summary>The records tests' fixture: the shared course, branch and department, with employees and students; Dispose removes them with what the tests hung on them.</summary>
    public class DepartmentRecordsEnv : IDisposable
    {
        public readonly CourseBranch Cls = new CourseBranch();
        public string Sfx => Cls.Sfx;
        /// <summary>
        /// Ids of the employees made here, kept so Dispose can delete them and the records that
        /// name them.
        /// </summary>
        readonly List<int> emps = new List<int>();

        public int Employee(string name)
        {
            // The code counts the employees made so far: the first call gives P810 followed by the
            // suffix, the second P811.
            string code; lock (emps) code = "P8" + (emps.Count + 10) + Sfx;
            TestDb.Exec("insert into tblEmployees (EmployeeCode, EmployeeName, DepartmentId) values (@p0,@p1,@p2)", code, name + " " + Sfx, Cls.DepartmentId);
            int id = TestDb.Int("select EmployeeId from tblEmployees where EmployeeCode=@p0", code);
            lock (emps) emps.Add(id);
            return id;
        }

        public int Student(string roll) => Cls.Admit(roll + Sfx, "Student " + roll);

        public void Dispose()
        {
            // With no employees the list becomes 0, which keeps each in (...) clause below valid
            // SQL.
            string ids = emps.Count == 0 ? "0" : string.Join(",", emps);
            int d = Cls.DepartmentId, b = Cls.BranchId;
            // Rows that name the employees come out first, and the employees themselves go last of
            // these deletes.
            foreach (string sql in new[] {
                "delete from tblFacultyConferences where FacultyId in (" + ids + ")",
                "delete from tblFacultyWorkshops where FacultyId in (" + ids + ")",
                "delete from tblFacultyResourceVisits where FacultyId in (" + ids + ")",
                "delete from tblIHConferences where DepartmentId=" + d,
                "delete from tblIHWorkshops where DepartmentId=" + d,
                "delete from tblIndustrialTours where DepartmentId=" + d,
                "delete from tblInternships where BranchId=" + b,
                "delete from tblAlumniHistory where StudentId in (select StudentId from tblStudents where BranchId=" + b + ")",
                "delete from tblAlumniMasters where MasterName like '%" + Sfx + "'",
                "delete from tblVenues where VenueName like '%" + Sfx + "'",
                "delete from tblOrganizations where OrganizationName like '%" + Sfx + "'",
                "delete from tblEmployeeAssignedCourses where EmployeeId in (" + ids + ")",
                "delete from tblAcadamicCalender where SemesterId in (select SemesterId from tblSemesters where CourseId=" + Cls.CourseId + ")",
                "delete from tblExamRegistrations where BranchId=" + b,
                "delete from tblEmployees where EmployeeId in (" + ids + ")" })
                TestDb.Exec(sql);
            Cls.Dispose();
        }
    }
}
