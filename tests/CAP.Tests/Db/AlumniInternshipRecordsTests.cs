/*
 * Exercises the admin data layer against a test database for course certificates, alumni
 * histories, internships, locations and faculty additional work. Each test builds its rows through
 * the shared DepartmentRecordsEnv fixture. The fixture's Sfx suffix keeps names unique, so lookups
 * by name find only this run's rows. A test then calls the data layer's save, read and delete
 * methods in order and checks the results, where an empty string from a save or delete means
 * success. The certificate and location tests insert master rows directly, and their finally
 * blocks remove those rows.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Certificates a course asks for, alumni histories, internships, locations, faculty additional work.</summary>
    [Collection("DepartmentRecords")]
    public class AlumniInternshipRecordsTests
    {
        /// <summary>
        /// Shared collection fixture: it gives the class (course, branch, semesters, department),
        /// the suffix, and helpers returning ids of students and employees whose roll numbers the
        /// tests later look up as the key plus Sfx.
        /// </summary>
        readonly DepartmentRecordsEnv f;
        /// <summary>
        /// xUnit builds a new instance for every test method, so WebRequest.Begin runs before each
        /// test.
        /// </summary>
        public AlumniInternshipRecordsTests(DepartmentRecordsEnv f) { this.f = f; WebRequest.Begin(); }

        [Fact]
        public void CourseCertificatesAndAStudentsCheckList()
        {
            var dal = new CAPAdminDAL();
            // s is the student whose roll number is "C1" plus the suffix, which is how the
            // checklist is read back further down.
            int c = f.Cls.CourseId, s = f.Student("C1");
            // The certificate master row (type 'S') is inserted directly, and its generated CId is
            // read back by its unique name.
            TestDb.Exec("insert into tblCertificates (CName, CType) values (@p0,'S')", "TC " + f.Sfx);
            int cid = TestDb.Int("select CId from tblCertificates where CName=@p0", "TC " + f.Sfx);
            try
            {
                // The second argument is a delete statement for the course's existing links, so
                // the saved link is the only certificate read back for the course.
                Assert.Equal("", dal.InsertUpdateCourseCertificates(TestDb.Tbl("CourseId:i,CId:i", c, cid), "delete from tblCoursesWithCertificates where courseid=" + c));
                Assert.Equal(cid, Convert.ToInt32(dal.GetCertificatesByCourse(c).Rows.Cast<DataRow>().Single()["CId"]));
                // Serial number 0 marks a new originals transaction for the student and
                // certificate; its remark is what table 2 of the checklist read returns.
                var tr = TestDb.Tbl("serialno:i,StudentId:i,CId:i,TransactionType,TransactionDate,Remarks", 0, s, cid, "R", "01-Jan-2024", "given back");
                Assert.Equal("", dal.InsertUpdateStudentCertificates(TestDb.Tbl("StudentId:i,CId:i,OriginalZerox,DOS", s, cid, "O", "01-Aug-2023"),
                    "delete from tblchecklist where studentid=" + s, tr));
                // The checklist is read by roll number: table 1 holds the checklist rows and table
                // 2 the originals transactions.
                DataSet ds = dal.GetStudentCertificates("C1" + f.Sfx);
                Assert.Equal("O", ds.Tables[1].Rows.Cast<DataRow>().Single()["OriginalZerox"]);
                Assert.Equal("given back", ds.Tables[2].Rows[0]["Remarks"]);
                // Only the checklist rows go here; the transactions are deleted in the finally
                // block.
                Assert.Equal("", dal.DeleteStudentCertificates(s));
                Assert.Equal(0, TestDb.Int("select count(*) from tblCheckList where StudentId=@p0", s));
                // a certificate a course asks for is not removed
                Assert.Equal(TestDb.InUse, new CAPAdminDAL().DeleteCertificate(cid));
                // Unlinking the course clears the certificates read for it; the certificate row
                // itself is deleted in finally.
                dal.DeleteCertificateswithCourses(c);
                Assert.Empty(dal.GetCertificatesByCourse(c).Rows);
            }
            finally
            {
                // Rows that carry this CId or this student are deleted first, then the certificate
                // row itself.
                TestDb.Exec("delete from tblCheckListOriginalsTransactions where StudentId=@p0", s);
                TestDb.Exec("delete from tblCoursesWithCertificates where CId=@p0", cid);
                TestDb.Exec("delete from tblCertificates where CId=@p0", cid);
            }
        }

        [Fact]
        public void AlumniHistoryIsKeptAndSearched()
        {
            var dal = new CAPAdminDAL();
            int s = f.Student("A1");
            // Id 0 with text makes a new master for the company, designation and place; the
            // masters read below finds them by MasterName.
            Assert.Equal("", dal.InsertUpdateAlumniHistory(0, s, 'W', 0, "Acme " + f.Sfx, 0, "Engineer " + f.Sfx, 2, 6.5, 0, "", 0, "", 0, "Pune " + f.Sfx, "01-Jul-2022", 1));
            // A later-dated 'S' record for the same student gives course and college text instead
            // of a company, and repeats the same place text.
            Assert.Equal("", dal.InsertUpdateAlumniHistory(0, s, 'S', 0, "", 0, "", 0, 0, 0, "MTech " + f.Sfx, 0, "IIT " + f.Sfx, 0, "Pune " + f.Sfx, "01-Jul-2024", 1));
            DataTable m = dal.GetAlumniMasters();
            // The company's master id becomes the search filter below; the place text, though
            // given twice, appears as one master.
            int company = Convert.ToInt32(TestDb.Rows(m, "MasterName", "Acme " + f.Sfx).Single()["MasterId"]);
            Assert.Single(TestDb.Rows(m, "MasterName", "Pune " + f.Sfx));
            string err;
            DataSet ds = dal.GetAlumniHistory("A1" + f.Sfx, out err);
            Assert.Equal("", err);
            // The later 'S' record comes before the 'W' one.
            Assert.Equal(new[] { "S", "W" }, ds.Tables[1].Rows.Cast<DataRow>().Select(r => r["PresentStatus"].ToString()).ToArray());
            // the search sees each alumnus's latest history: studying now, not working
            Assert.Empty(dal.GetAlumniHistory('W', f.Cls.CourseId, 0, 0, company, -1, -1, -1, 0, 0, 0, 0).Rows);
            // Serial of the first row, the 'S' record; deleting it makes the 'W' record the
            // latest.
            int serial = Convert.ToInt32(ds.Tables[1].Rows[0]["SerialNo"]);
            // The studying search filters by branch and returns the college text of the 'S'
            // record.
            Assert.Equal("IIT " + f.Sfx, dal.GetAlumniHistory('S', f.Cls.CourseId, 0, f.Cls.BranchId, 0, -1, -1, -1, 0, 0, 0, 0).Rows.Cast<DataRow>().Single()["CollegeName"]);
            Assert.Equal("", dal.DeleteAlumniHistory(serial));
            // With the 'S' record gone, the working search by company finds the alumnus; trailing
            // filters 1, 3, 5, 7 still admit the record, while 5, 9, 0, 0 on the next line exclude
            // it.
            Assert.Single(dal.GetAlumniHistory('W', f.Cls.CourseId, 0, 0, company, -1, -1, -1, 1, 3, 5, 7).Rows);
            Assert.Empty(dal.GetAlumniHistory('W', f.Cls.CourseId, 0, 0, company, -1, -1, -1, 5, 9, 0, 0).Rows);
        }

        [Fact]
        public void InternshipsOfAClassAndTheStudentsReport()
        {
            var dal = new CAPAdminDAL();
            int s = f.Student("I1");
            var rows = TestDb.Tbl("SerialNo:i,StudentId:i", 0, s);
            // Serial 0 saves a new internship for the first semester of 2023, and afterwards the
            // rows table holds the saved SerialNo, read on the next line.
            Assert.Equal("", dal.SaveStudentInternship(0, "Summer " + f.Sfx, "Good", f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 2023, rows, 0));
            int serial = Convert.ToInt32(rows.Rows[0]["SerialNo"]);
            Assert.Single(dal.ShowStudentsForInternship(serial).Rows);
            // The class listing gives each student an Internships text that includes this
            // internship's title.
            Assert.Contains("Summer " + f.Sfx, TestDb.Rows(dal.ShowStudentsForInternship(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 2023), "StudentId", s)[0]["Internships"].ToString());
            Assert.Single(TestDb.Rows(dal.SearchInternship(0, "Summer"), "SerialNo", serial));
            Assert.Single(dal.SearchInternshipByCourse(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 2023, 0, "").Rows);
            // The same search for the second semester finds nothing, because the internship was
            // saved for Sem1.
            Assert.Empty(dal.SearchInternshipByCourse(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem2, 2023, 0, "").Rows);
            Assert.Single(dal.ShowInternshipReport(2023, f.Cls.CourseId, 0, -1, 0).Tables[1].Rows);
            // The HTML is built by roll number; after the delete it comes back as an empty string.
            string html = new General().ShowStudentInternship("I1" + f.Sfx);
            Assert.Contains("Summer " + f.Sfx, html);
            Assert.Contains("Good", html);
            Assert.Equal("", dal.DeleteInternshipDetails(serial));
            Assert.Equal("", new General().ShowStudentInternship("I1" + f.Sfx));
        }

        [Fact]
        public void LocationsAreKeptAndShown()
        {
            var dal = new CAPAdminDAL();
            string st = "State" + f.Sfx, di = "Dist" + f.Sfx;
            // 'I' inserts a state ('S') with parent 0; the same insert again returns TestDb.Dup.
            Assert.Equal("", dal.InsertUpdateLocation('I', 0, st, 'S', 0));
            int sid = TestDb.Int("select LocationId from tblLocations where LocationName=@p0", st);
            try
            {
                Assert.Equal(TestDb.Dup, dal.InsertUpdateLocation('I', 0, st, 'S', 0));
                // Id 0 in the import adds a district 'D' whose ParentId is the state's id.
                Assert.Equal("", dal.ImportLocations(TestDb.Tbl("LocationId:i,LocationName,LocationType,ParentId:i", 0, di, "D", sid)));
                int did = TestDb.Int("select LocationId from tblLocations where LocationName=@p0", di);
                // The districts dropdown for the state holds an option whose value is the district
                // id and whose text is its name.
                Assert.Contains("<option value='" + did + "'>" + di + "</option>", new General().FillLocationsDropDown('D', sid, ""));
                Assert.Contains(st, new General().FillLocationsTable('S', 0));
                // 'U' renames the district by id, and GetLocations for the state's districts then
                // shows the new name.
                Assert.Equal("", dal.InsertUpdateLocation('U', did, di + "X", 'D', sid));
                Assert.Equal(di + "X", dal.GetLocations('D', sid).Rows[0]["LocationName"]);
                // a state with districts under it is not removed
                Assert.Equal(TestDb.InUse, dal.DeleteLocation(sid));
                // The student's PA state and district now point at the new locations, so the
                // district is also in use.
                TestDb.Exec("update tblStudents set PAStateId=@p0, PADistrictId=@p1 where StudentId=@p2", sid, did, f.Student("L1"));
                // Filtering by that state and district finds exactly that one student.
                Assert.Single(dal.getStudentLocations(sid, did, 0, 0, "P", f.Cls.CourseId, 0).Tables[0].Rows);
                Assert.Equal(TestDb.InUse, dal.DeleteLocation(did));
            }
            finally { TestDb.Exec("delete from tblLocations where LocationName like @p0", "%" + f.Sfx + "%"); }
        }

        [Fact]
        public void FacultyAdditionalWorkIsKeptAndShown()
        {
            var dal = new CAPAdminDAL();
            int e = f.Employee("Additional");
            // Dated work (type 'D') carries a date range and year 0; the next save has no dates
            // but year 2024.
            Assert.Equal("", dal.SaveFacultyAdditionalWork(0, e, 'D', 'P', "01-Jun-2024", "30-Jun-2024", 0, "NBA file", "Prepared SAR"));
            Assert.Equal("", dal.SaveFacultyAdditionalWork(0, e, 'C', 'A', "", "", 2024, "Exam cell", "Member"));
            string html = new General().FillEmployeeAdditionalWork(e);
            // Dated work is shown as "from To to", and yearly work as "For the year".
            Assert.Contains("01-Jun-2024 To 30-Jun-2024", html);
            Assert.Contains("For the year 2024", html);
            // The test expects exactly these two records for the fixture employee's department.
            Assert.Equal(2, dal.GetFacultyAdditionalWorkByDepartment(f.Cls.DepartmentId).Rows.Count);
            int serial = Convert.ToInt32(TestDb.Rows(dal.GetFacultyAdditionalWork(e), "NameOfWork", "Exam cell")[0]["SerialNo"]);
            // A nonzero serial updates that record's type, year and description in place.
            Assert.Equal("", dal.SaveFacultyAdditionalWork(serial, e, 'S', 'A', "", "", 2023, "Exam cell", "Chief"));
            Assert.Equal("Chief", TestDb.Rows(dal.GetFacultyAdditionalWork(), "SerialNo", serial)[0]["WorkDescription"]);
            Assert.Equal("", dal.DeleteFacultyAdditionalWork(serial));
            // After the delete, only the dated record is left for the employee.
            Assert.Single(dal.GetFacultyAdditionalWork(e).Rows);
        }
    }
}
