/*
 * Tests exam office records through CAPAdminDAL and General against one ExamClass shared by every
 * test in this class. Tests may run in any order, and several expect the three students and four
 * subjects as built. So a test that changes shared rows, such as a student's roll or semester,
 * puts them back in a finally block. Rows a test leaves carry the course, branch, suffix or
 * regulation that ExamClass.Dispose deletes by.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Banks, counselling fees, detaining, certificate receipts, question papers, attendance at internals, grades, attendance
    /// entered as a month's totals, and the students' lists for external marks.</summary>
    public class ExamRecordsTests : IClassFixture<ExamClass>
    {
        readonly ExamClass c;
        /// <summary>
        /// xUnit builds a new instance for each test, so WebRequest.Begin runs before every one.
        /// </summary>
        public ExamRecordsTests(ExamClass c) { this.c = c; WebRequest.Begin(); }

        [Fact]
        public void BanksAreKeptAndOneInUseStays()
        {
            var dal = new CAPAdminDAL();
            string name = "Bank " + c.Sfx;
            TestDb.Ok(dal.InsertBank(name));
            // A second bank with the same name gives the DAL's duplicate message.
            Assert.Equal("Duplicate data not allowed..", dal.InsertBank(name));
            int id = Convert.ToInt32(TestDb.Row(dal.GetBanks(), "BankName", name)["BankId"]);
            TestDb.Ok(dal.UpdateBank(id, name + "X"));
            // A fee payment naming the bank keeps it from being deleted. The finally removes the
            // payment even if the check fails, and after that the delete goes through.
            TestDb.Exec("insert into tblFeesPayments (ReceiptNo, StudentId, RollNo, DOP, BankId) values (@p0, @p1, @p2, '2024-03-01', @p3)", "P2" + c.Sfx, c.Students[0], c.Rolls[0], id);
            try { Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteBank(id)); }
            finally { TestDb.Exec("delete from tblFeesPayments where ReceiptNo=@p0", "P2" + c.Sfx); }
            TestDb.Ok(dal.DeleteBank(id));
            Assert.DoesNotContain(dal.GetBanks().Rows.Cast<DataRow>(), r => r["BankName"].ToString() == name + "X");
        }

        [Fact]
        public void CounsellingFeesOfABatchAreKept()
        {
            var dal = new CAPAdminDAL();
            var dt = new DataTable();
            dt.Columns.Add("SerialNo", typeof(int)); dt.Columns.Add("StudentId", typeof(int)); dt.Columns.Add("Amount", typeof(double));
            // Two students at 35000 each under one DD number; 2023 is the fixture's batch.
            dt.Rows.Add(0, c.Students[0], 35000); dt.Rows.Add(0, c.Students[1], 35000);
            TestDb.Ok(dal.SaveCouncilingPayments(0, "DD" + c.Sfx, "01-Mar-2024", "05-Mar-2024", "State Bank", dt, 2023));
            DataSet ds = dal.GetCouncilingPayments(2023, c.CourseId, c.BranchId);
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            Assert.Equal("01-Mar-2024", ds.Tables[0].Rows[0]["DDDate"]);
            // The second table holds the total, 2 × 35000 = 70000.
            Assert.Equal(70000.0, Convert.ToDouble(ds.Tables[1].Rows[0]["Amount"]));
            // The DAL is handed a delete statement for the second student's detail row; afterwards
            // one row remains, even with branch 0.
            TestDb.Ok(dal.UpdateDeleteCouncilingPayments("delete from tblCouncilingPaymentDetails where StudentId=" + c.Students[1]));
            Assert.Single(dal.GetCouncilingPayments(2023, c.CourseId, 0).Tables[0].Rows);
            // The header row is removed here, and ExamClass.Dispose would also catch DD plus the
            // suffix.
            TestDb.Exec("delete from tblCouncilingPayments where DDNo=@p0", "DD" + c.Sfx);
        }

        [Fact]
        public void StudentsAreDetainedOffTheRolls()
        {
            try
            {
                // The roll is passed quoted, as an item of an SQL list.
                TestDb.Ok(new CAPAdminDAL().StudentsDetaining("", "'" + c.Rolls[2] + "'", ""));
                Assert.Equal(0, TestDb.Int("select count(*) from tblRollNumbers where RollNo=@p0", c.Rolls[2]));
                Assert.Equal("C", TestDb.Scalar("select DetainedBy from tblDetainedStudents where RollNo=@p0", c.Rolls[2]));
            }
            finally
            {
                // Copies the detained row back into tblRollNumbers column for column, so other
                // tests still see three students.
                TestDb.Exec("insert into tblRollNumbers select StudentId, RollNo, StudentName, BranchId, SemesterId, TotalPercentage, Distinction, SectionId, BookBank, Batch, " +
                    "StudentType, AdmissionNo, CId, AcadamicBatch from tblDetainedStudents where RollNo=@p0", c.Rolls[2]);
                TestDb.Exec("delete from tblDetainedStudents where RollNo=@p0", c.Rolls[2]);
            }
        }

        [Fact]
        public void CertificateReceiptsAreKept()
        {
            var dal = new CAPAdminDAL();
            // Type B comes back as Bonafide; the amount of 100 is changed to 150 further down.
            TestDb.Ok(dal.SaveCertificateReceipt(0, c.Students[0], 100, 'B', "05-Mar-2024", "for a bank loan"));
            DataSet ds = dal.GetStudentCertificateReceipts(c.Rolls[0], "-");
            Assert.Equal(c.Rolls[0], ds.Tables[0].Rows[0]["RollNo"]);
            DataRow r = ds.Tables[1].Rows.Cast<DataRow>().Single();
            Assert.Equal("Bonafide", r["CertificateName"]);
            int serial = Convert.ToInt32(r["SerialNo"]);
            // The second argument filters by certificate type: the list 'B','T' finds the receipt
            // and T alone does not; with - it is listed as well.
            Assert.Single(dal.GetStudentCertificateReceipts(c.Rolls[0], "'B','T'").Tables[1].Rows);
            Assert.Empty(dal.GetStudentCertificateReceipts(c.Rolls[0], "T").Tables[1].Rows);
            // A nonzero serial updates the receipt, and the issued list for 06-Mar-2024 shows the
            // new 150.
            TestDb.Ok(dal.SaveCertificateReceipt(serial, c.Students[0], 150, 'B', "06-Mar-2024", "again"));
            Assert.Equal(150.0, Convert.ToDouble(TestDb.Row(dal.GetIssuedCertificates("06-Mar-2024", "06-Mar-2024", "B"), "SerialNo", serial)["Amount"]));
            // A date that cannot be read is refused with a message.
            Assert.StartsWith("Invalid date of payment", dal.SaveCertificateReceipt(0, c.Students[0], 100, 'T', "someday", ""));
            TestDb.Ok(dal.DeleteCertificateReceipt(serial));
            Assert.Empty(dal.GetStudentCertificateReceipts(c.Rolls[0], "-").Tables[1].Rows);
        }

        [Fact]
        public void QuestionPapersAreKept()
        {
            var dal = new CAPAdminDAL();
            TestDb.Ok(dal.InsertUpdateExamPaper("10-Mar-2024", c.Mid1, c.T1, "Define a set.", "2"));
            dal.GetExamPaperDetails(c.Mid1, c.T1, out string date, out int serial);
            // The date saved as 10-Mar-2024 is handed back as 10/03/2024, together with the
            // paper's serial.
            Assert.Equal("10/03/2024", date);
            TestDb.Ok(dal.InsertUpdateExamQuestion(serial, 0, "Prove the theorem.", "10", 0));
            TestDb.Ok(dal.InsertUpdateExamQuestion(serial, 0, "Its converse.", "5", 2));
            TestDb.Ok(dal.InsertUpdateExamQuestion(serial, 1, "Define a group.", "2", 0));
            DataTable q = dal.GetExamPaperDetails(c.Mid1, c.T1, out date, out serial);
            // The questions come back as group, theorem, converse, not in the order they were
            // saved.
            Assert.Equal(new[] { "Define a group.", "Prove the theorem.", "Its converse." }, q.Rows.Cast<DataRow>().Select(x => x["Question"].ToString()));
            // Deleting number 2 leaves one of the three rows.
            TestDb.Ok(dal.DeleteExamQuestion(serial, 2));
            Assert.Single(dal.GetExamPaperDetails(c.Mid1, c.T1, out date, out serial).Rows);
        }

        [Fact]
        public void AttendanceAtAnInternalIsTakenAndTakenAgain()
        {
            var dal = new CAPAdminDAL();
            var dt = new DataTable();
            dt.Columns.Add("SerialNo", typeof(int)); dt.Columns.Add("StudentId", typeof(int)); dt.Columns.Add("Status");
            dt.Rows.Add(0, c.Students[0], "P"); dt.Rows.Add(0, c.Students[1], "A"); dt.Rows.Add(0, c.Students[2], "P");
            // Statuses P, A, P make one absentee; serial 0 saves a new attendance record.
            TestDb.Ok(dal.SaveInternalAttendance(0, "10-Mar-2024", c.Mid1, c.T1, 1, dt));
            DataSet ds = dal.GetInternalAttendance(c.BranchId, c.Sem1, 1, c.T1, c.Mid1);
            Assert.Equal("A", TestDb.Row(ds.Tables[0], "RollNo", c.Rolls[1])["Status"]);
            Assert.Equal(1, Convert.ToInt32(ds.Tables[1].Rows[0]["Absentees"]));
            int serial = Convert.ToInt32(ds.Tables[1].Rows[0]["SerialNo"]);
            // The same rows, now carrying the saved serial and all marked present, update that
            // attendance.
            foreach (DataRow r in dt.Rows) { r["SerialNo"] = serial; r["Status"] = "P"; }
            TestDb.Ok(dal.SaveInternalAttendance(serial, "11-Mar-2024", c.Mid1, c.T1, 1, dt));
            // Subject 0 still finds the single record, now with no absentees and the new date.
            ds = dal.GetInternalAttendance(c.BranchId, c.Sem1, 1, 0, c.Mid1);
            Assert.Equal(0, Convert.ToInt32(ds.Tables[1].Rows.Cast<DataRow>().Single()["Absentees"]));
            Assert.Equal("11-Mar-2024", ds.Tables[1].Rows[0]["ExamDate"]);
        }

        [Fact]
        public void GradesOfExternalMarksAreKept()
        {
            var dal = new CAPAdminDAL();
            TestDb.Ok(dal.InsertUpdateExternalGrade(0, c.CourseId, 90, 100, 10, "O", "Outstanding", c.Regulation));
            TestDb.Ok(dal.InsertUpdateExternalGrade(0, c.CourseId, 80, 89.99, 9, "A+", "Excellent", c.Regulation));
            // 85 to 95 overlaps both O (90 to 100) and A+ (80 to 89.99), so it is refused.
            Assert.StartsWith("The percentage range overlaps another grade", dal.InsertUpdateExternalGrade(0, c.CourseId, 85, 95, 9, "A", "", c.Regulation));
            // Letter O again is refused as a duplicate even though 70 to 79.99 overlaps nothing
            // saved.
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateExternalGrade(0, c.CourseId, 70, 79.99, 8, "O", "", c.Regulation));
            DataTable grades = dal.GetExternalGrades(c.CourseId, c.Regulation);
            Assert.Equal(2, grades.Rows.Count);
            // Asking by batch 2023 instead of by regulation finds the same two grades.
            Assert.Equal(2, dal.GetExternalGrades(c.CourseId, 2023).Rows.Count);
            int id = Convert.ToInt32(TestDb.Row(grades, "GradeLetter", "A+")["GradeId"]);
            // Widening A+ to start at 75 clashes only with A+ itself, and the update succeeds.
            TestDb.Ok(dal.InsertUpdateExternalGrade(id, c.CourseId, 75, 89.99, 9, "A+", "Excellent", c.Regulation));
            // 68 lies in no saved range and 76 only in A+'s new 75 to 89.99, so exactly one row
            // matches.
            Assert.Single(dal.GetExternalGrades(c.CourseId, c.Regulation).Select("68>=frompercent and 68<=topercent or 76>=frompercent and 76<=topercent"));
            TestDb.Ok(dal.DeleteExternalGrade(id, c.CourseId, c.Regulation));
            Assert.Single(dal.GetExternalGrades(c.CourseId, c.Regulation).Rows);
            // Id 0 deletes the course's remaining grades for this regulation.
            TestDb.Ok(dal.DeleteExternalGrade(0, c.CourseId, c.Regulation));
            Assert.Empty(dal.GetExternalGrades(c.CourseId, c.Regulation).Rows);
        }

        [Fact]
        public void PastPerformanceCountsTheCoursesGradePoints()
        {
            var dal = new CAPAdminDAL();
            TestDb.Ok(dal.InsertUpdateExternalGrade(0, c.CourseId, 90, 100, 10, "O", "Outstanding", c.Regulation));
            TestDb.Ok(dal.InsertUpdateExternalGrade(0, c.CourseId, 80, 89.99, 9, "A", "Excellent", c.Regulation));
            TestDb.Ok(dal.InsertUpdateExternalGrade(0, c.CourseId, 0, 79.99, 5, "C", "Pass", c.Regulation));
            // With 100 as every total, 20 internal plus 65 external is 85 percent, inside A's 80
            // to 89.99; C covers everything below 80.
            TestDb.Exec("update tblSubjects set TotalMaxMarks = 100 where CourseId=@p0", c.CourseId);
            // Moving the second student to the second semester makes the first semester a past
            // one.
            TestDb.Exec("update tblRollNumbers set SemesterId=@p0 where StudentId=@p1", c.Sem2, c.Students[1]);
            try
            {
                // Called here only for the name of the marks table that the inserts below fill.
                dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem2, 1, c.Sem1, out string table, 2023);
                // Three of the four subjects, leaving out the elective, each get internal 20 and
                // external 65 with grade A and 3 credits.
                foreach (int s in new[] { c.T1, c.T2, c.L1 })
                    TestDb.Exec("insert into " + table + " (StudentId, SemesterId, SubjectId, MarksType, Marks, Grade, Credits, Result) values (@p0, @p1, @p2, 'I', 20, null, null, null), " +
                        "(@p0, @p1, @p2, 'E', 65, 'A', 3, 'P')", c.Students[1], c.Sem1, s);
                string report = new General().StudentPastPerformance(c.Rolls[1], true, false, false, true, out char system);
                Assert.Equal('G', system);
                // grade A in each subject: its 9 points
                Assert.Contains("CGPA:&nbsp;9.00", report);
            }
            finally
            {
                // Puts the student back in the first semester and removes the marks and grades,
                // whatever failed.
                TestDb.Exec("update tblRollNumbers set SemesterId=@p0 where StudentId=@p1", c.Sem1, c.Students[1]);
                TestDb.Exec("delete from tblExtMarks_" + c.CourseId + "_" + c.BranchId + "_2023 where StudentId=@p0", c.Students[1]);
                TestDb.Exec("delete from tblExternalGrades where CourseId=@p0", c.CourseId);
            }
        }

        [Fact]
        public void AttendanceEnteredAsAMonthsTotalsCounts()
        {
            var dal = new CAPAdminDAL();
            DataSet ds = dal.GetMonthlyAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "03-2024", out string table);
            // Before anything is saved, the third table already has three rows.
            Assert.Equal(3, ds.Tables[2].Rows.Count);
            var held = new DataTable();
            held.Columns.Add("SerialNo", typeof(int)); held.Columns.Add("MonthNYear"); held.Columns.Add("SubjectId", typeof(int)); held.Columns.Add("ClassesHeld", typeof(int));
            // Twenty classes of the first theory held in March 2024; the three students attended
            // 20, 15 and 10.
            held.Rows.Add(0, "03-2024", c.T1, 20);
            var att = new DataTable();
            att.Columns.Add("SerialNo", typeof(int)); att.Columns.Add("RollNo"); att.Columns.Add("SubjectId", typeof(int)); att.Columns.Add("ClassesAttended", typeof(int));
            for (int i = 0; i < 3; i++) att.Rows.Add(0, c.Rolls[i], c.T1, 20 - 5 * i);
            // Serial 0 saves new totals into the table GetMonthlyAttendance named.
            TestDb.Ok(dal.SavePastAttendance(table, att, "03-2024", 0, held));
            ds = dal.GetMonthlyAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "03-2024", out table);
            int serial = Convert.ToInt32(ds.Tables[1].Rows.Cast<DataRow>().Single()["SerialNo"]);
            Assert.Equal(3, ds.Tables[0].Rows.Count);
            // The third student's 10 becomes 18 and is saved under the serial read back.
            att.Rows[2]["ClassesAttended"] = 18;
            TestDb.Ok(dal.SavePastAttendance(table, att, "03-2024", serial, held));
            DataSet cum = dal.GetMonthlyAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "31/03/2024");
            // Up to 31/03/2024 the third student has 18 of 20 classes, 90 percent.
            Assert.Equal(90.0, Convert.ToDouble(TestDb.Row(cum.Tables[3], "RollNo", c.Rolls[2])["Percentage"]));
            // Up to 28/02/2024 the March totals do not count, so there are no rows.
            Assert.Empty(dal.GetMonthlyAttendance(c.CourseId, c.BranchId, c.Sem1, 1, "28/02/2024").Tables[3].Rows);
        }

        [Fact]
        public void InvigilationDutiesAreShown()
        {
            string code = "I" + c.Sfx;
            // An employee with no department, made and removed by this test alone.
            TestDb.Exec("insert into tblEmployees (EmployeeCode, EmployeeName) values (@p0, @p1)", code, "Invigilator " + c.Sfx);
            int emp = TestDb.Int("select EmployeeId from tblEmployees where EmployeeCode=@p0", code);
            try
            {
                // The next serial is max plus one, or 1 on an empty table; the duty falls on 12
                // March 2024.
                TestDb.Exec("insert into tblInvigilations (SerialNo, InvDate, SubjectId, EmployeeId, FromTime, ToTime, RoomNo) select ifnull(max(SerialNo), 0) + 1, '2024-03-12', @p0, @p1, " +
                    "'10:00 AM', '01:00 PM', 'R101' from tblInvigilations", c.T1, emp);
                DataSet ds = new CAPAdminDAL().ShowInvigilations(0, emp, "01-Mar-2024", "31-Mar-2024");
                Assert.Equal("12-Mar-2024", ds.Tables[0].Rows.Cast<DataRow>().Single()["InvDate"]);
                Assert.Equal(1, Convert.ToInt32(ds.Tables[1].Rows[0]["Duties"]));
                // A range starting the next day, 13 March, finds nothing.
                Assert.Empty(new CAPAdminDAL().ShowInvigilations(0, emp, "13-Mar-2024", "31-Mar-2024").Tables[0].Rows);
            }
            finally { TestDb.Exec("delete from tblInvigilations where EmployeeId=@p0", emp); TestDb.Exec("delete from tblEmployees where EmployeeId=@p0", emp); }
        }

        [Fact]
        public void StudentsAreListedForExternalMarks()
        {
            var dal = new CAPAdminDAL();
            // The marks table is named from the course, branch and batch.
            DataSet ds = dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, 1, c.Sem1, out string table, 2023);
            Assert.Equal("tblExtMarks_" + c.CourseId + "_" + c.BranchId + "_2023", table);
            // The marks go in after ds was read, so they show only in the fetch that follows.
            TestDb.Exec("insert into " + table + " (StudentId, SemesterId, SubjectId, MarksType, Marks) values (@p0, @p1, @p2, 'E', 61)", c.Students[0], c.Sem1, c.T1);
            Assert.Equal(3, ds.Tables[0].Rows.Count);
            // Four subjects: two theories, the lab and the elective.
            Assert.Equal(4, ds.Tables[1].Rows.Count);
            ds = dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, c.Sem1, 1, c.Sem1, out table, 2023);
            Assert.Equal(61.0, Convert.ToDouble(ds.Tables[2].Select("RollNo='" + c.Rolls[0] + "'").Single()["Marks"]));
            // Changing the arguments to -1, 0, 0 and G still lists the three students.
            Assert.Equal(3, dal.GetExamRegisteredStudents(c.CourseId, c.BranchId, -1, 0, c.Sem1, out table, 0, 'G').Tables[0].Rows.Count);
            dal.GetStudentsToImportMarks(c.CourseId, c.BranchId, c.Sem1, c.Sem1, out int theory, out int lab, out table);
            // 75 and 50 are the theory and lab external max marks Subject set.
            Assert.Equal(new[] { 75, 50 }, new[] { theory, lab });
            Assert.Equal(61.0, Convert.ToDouble(dal.GetStudentsToImportMarks(c.CourseId, c.BranchId, c.Sem1, c.Sem1, out theory, out lab, out table).Tables[2].Rows[0]["Marks"]));
            Assert.Equal(3, dal.GetStudentsMarks(c.CourseId, c.BranchId, c.Sem1, c.Sem1, 'E', 2023).Tables[0].Rows.Count);
            DataSet uni = dal.GetStudentsToImportUniversityMarks(c.CourseId, c.Sem1);
            Assert.Equal(3, uni.Tables[0].Rows.Count);
            Assert.Equal(4, uni.Tables[1].Rows.Count);

            Assert.Equal(3, dal.GetDistinctStudents(c.CourseId, c.BranchId, 2023, 1, true, "A", false).Tables[0].Rows.Count);
            // F finds only the third student, the one made with gender F.
            Assert.Equal(c.Rolls[2], dal.GetDistinctStudents(c.CourseId, c.BranchId, 2023, 0, true, "F", false).Tables[0].Rows.Cast<DataRow>().Single()["RollNo"]);
            // A failed subject for the first student, removed again in the finally.
            TestDb.Exec("insert into tblFailedStudents (StudentId, SubjectId, Semester) values (@p0, @p1, @p2)", c.Students[0], c.T1, c.Sem1);
            try
            {
                // The first student now counts one backlog.
                Assert.Equal(1, Convert.ToInt32(TestDb.Row(dal.GetDistinctStudents(c.CourseId, c.BranchId, 2023, 1, true, "A", false).Tables[0], "RollNo", c.Rolls[0])["Backlogs"]));
                // With the fifth argument false, or with the last one true, two of the three
                // students remain.
                Assert.Equal(2, dal.GetDistinctStudents(c.CourseId, c.BranchId, 2023, 1, false, "A", false).Tables[0].Rows.Count);
                Assert.Equal(2, dal.GetDistinctStudents(c.CourseId, c.BranchId, 2023, 1, true, "A", true).Tables[0].Rows.Count);
            }
            finally { TestDb.Exec("delete from tblFailedStudents where StudentId=@p0", c.Students[0]); }
        }
    }
}
