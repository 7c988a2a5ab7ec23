/*
 * Database tests of CAPAdminDAL and General for student records, built on the StaffedClass
 * fixture's course, branch, semesters and suffix. Each test makes its own students and subjects
 * through the fixture and registers delete or drop statements in f.Cleanup. Statements for rows
 * that refer to students go in at index 0, so they run before the rest. Input tables are built
 * with Tbl in the shape the screens pass, and Ok asserts that a DAL call returned an empty error
 * string.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TableHelpers;

namespace CAP.Tests
{
    /// <summary>Transfer and other certificates, bio ids, scholarship numbers, transfers, supplementary marks, students lists, backlogs,
    /// late joiners, exam time tables, a student's subjects and credits, marks and previous attendance as the screens give them.</summary>
    public class StudentRecordTests : IClassFixture<StaffedClass>
    {
        readonly StaffedClass f;
        public StudentRecordTests(StaffedClass f) { this.f = f; WebRequest.Begin(); }

        [Fact]
        public void TransferCertificatesAreWrittenPrintedIssuedAndReported()
        {
            var dal = new CAPAdminDAL();
            string roll, roll2;
            int sid = f.Student("T1", out roll), sid2 = f.Student("T2", out roll2), no, again;
            // The fixture builds every roll as "R6" + suffix + tag, so this prefix catches every
            // TC row for the fixture's students.
            f.Cleanup.Insert(0, "delete from tblTCDetails where RollNo like 'R6" + f.Sfx + "%'");
            Ok(dal.InsertTCDetails(0, "20-Apr-2024", roll, "15-Apr-2024", "10-Apr-2024", true, true, "", "Good", out no, f.S2, "Course completed"));
            // A second save for the same roll with number 0 gets the same TC number back and
            // replaces its conduct with "Very good".
            Ok(dal.InsertTCDetails(0, "21-Apr-2024", roll, "15-Apr-2024", "10-Apr-2024", true, true, "", "Very good", out again, f.S2, ""));
            Assert.True(no > 0 && again == no);
            // Giving an existing TC number to another roll is refused as a duplicate.
            Assert.Equal("Duplicate data not allowed..", dal.InsertTCDetails(no, "21-Apr-2024", roll2, "", "", false, false, "", "Good", out again, f.S, ""));
            Assert.StartsWith("Invalid Roll No", dal.InsertTCDetails(0, "20-Apr-2024", "NO" + f.Sfx, "", "", false, false, "", "", out again, 0, ""));
            DataRow tc = dal.GetStudentsTcIssueDetails(roll).Rows[0];
            Assert.Equal("Very good", tc["Conduct"]); Assert.Equal(0, Int(tc["IsIssued"]));
            // Rolls are passed as a quoted, comma-separated SQL list, while InsertTCIssueDetails
            // on the next line takes bare student ids.
            DataTable print = dal.GetStudentsDetailsForTcByRolenos("'" + roll + "','" + roll2 + "'");
            Assert.Equal(no, Int(TestDb.Row(print, "RollNo", roll)["TCNo"])); Ok(dal.InsertTCIssueDetails(sid + "," + sid2));
            // Issuing stamps today's date in dd-MMM-yyyy form.
            Assert.Equal(DateTime.Today.ToString("dd-MMM-yyyy"), dal.GetStudentsTcIssueDetails(roll).Rows[0]["IssuedDate"]);
            Assert.Equal("Very good", TestDb.Row(dal.GetTCIssuesReport(f.C, f.B, 0), "RollNo", roll)["Conduct"]);
        }

        [Fact]
        public void CertificatesIssuedAndTheirSerialNumbers()
        {
            var dal = new CAPAdminDAL();
            string roll, type = "Z" + f.Sfx.Substring(5);
            int sid = f.Student("I1", out roll);
            // "insert ignore" keeps a repeated type from failing the insert.
            TestDb.Exec("insert ignore into tblCertificateTypes (ShortName, FullName) values (@p0, 'Bonafide')", type);
            f.Cleanup.InsertRange(0, new[] { "delete from tblIssuedCertificates where StudentId=" + sid, "delete from tblCertificateTypes where ShortName='" + type + "'" });
            Ok(dal.UpdateCertificateTypeSerialno(41, type));
            Assert.Equal(41, TestDb.Int("select SerialNo from tblCertificateTypes where ShortName=@p0", type));
            // The certificate's serial of 42 follows the type's serial of 41 set above.
            Ok(dal.SaveStudentIssuedCertificates(Tbl("StudentId:int,CertificateType,SerialNo:int,IssuedDate:date", new object[] { sid, type, 42, new DateTime(2024, 4, 22) })));
            Assert.Equal(roll, dal.GetStudentsByRolenos(roll).Rows[0]["RollNo"]);
            DataRow issued = dal.GetStudentsByRolenos(roll, type).Tables[1].Rows[0];
            Assert.Equal("22-Apr-2024", issued["IssuedDate"]); Assert.Equal(42, Int(issued["SerialNo"]));
        }

        [Fact]
        public void BioIdsAndScholarshipNumbersAreSavedAndImported()
        {
            var dal = new CAPAdminDAL();
            string r1, r2, x = "X" + f.Sfx;
            int s1 = f.Student("D1", out r1), s2 = f.Student("D2", out r2), c = f.C, b = f.B;
            // Reads a roll's BioId from the 2023 list with flag 0, so each later save can be
            // checked.
            Func<string, object> bio = r => TestDb.Row(dal.ShowStudentsBioIds(c, b, 2023, 0), "RollNo", r)["BioId"];
            Ok(dal.SaveStudentBioIds(c, b, f.S, 2023, 0, Tbl("StudentId:int,BioId", new object[] { s1, "B1" + f.Sfx }, new object[] { s2, "B2" + f.Sfx })));
            Assert.Equal("B2" + f.Sfx, bio(r2));
            // Two students given the same id are refused, and the next line shows that the ids
            // saved earlier stay in place.
            Assert.Equal("Duplicate Id not allowed", dal.SaveStudentBioIds(c, b, f.S, 2023, 1, Tbl("StudentId:int,BioId", new object[] { s1, x }, new object[] { s2, x })));
            Assert.Equal("B1" + f.Sfx, TestDb.Row(dal.ShowStudentsBioIds(c, b, 2023, 1), "RollNo", r1)["BioId"]);
            DataTable imp = Tbl("RollNo,ApplicationNo", new object[] { r1, "N1" + f.Sfx });
            // The import takes the ApplicationNo column as the bio id, so r1's BioId becomes N1.
            Ok(dal.ImportStudentBioIds(imp)); Assert.Equal("N1" + f.Sfx, bio(r1));
            imp.Rows.Add("NO" + f.Sfx, "N2" + f.Sfx);
            // A single unknown roll fails the whole list.
            Assert.StartsWith("Invalid Roll No in the list", dal.ImportStudentBioIds(imp));

            DataTable apps = Tbl("RollNo,ApplicationNo", new object[] { r1, "AP1" + f.Sfx }, new object[] { r2, "AP2" + f.Sfx });
            Ok(dal.SaveScholarApplicationNo(apps));
            apps.Rows[1]["ApplicationNo"] = "AP3" + f.Sfx;
            // Saving again with a changed number updates r2's row rather than adding one.
            Ok(dal.SaveScholarApplicationNo(apps));
            Assert.Equal("AP3" + f.Sfx, TestDb.Row(dal.GetScholarApplicationNo(c, b, f.S), "RollNo", r2)["ApplicationNo"]);
            apps.Rows[1]["ApplicationNo"] = "AP1" + f.Sfx;
            // Giving r2 the number r1 already has is refused.
            Assert.Contains("Duplicate", dal.SaveScholarApplicationNo(apps));
        }

        [Fact]
        public void StudentsListedTransferredAndJoinedLate()
        {
            var dal = new CAPAdminDAL();
            string r1, r2, cat = "Q" + f.Sfx;
            int s1 = f.Student("K1", out r1), c = f.C, b = f.B;
            f.Student("K2", out r2);
            // This makes r1 the only female student and the only one in category cat, so the
            // filtered lists below return r1 alone.
            TestDb.Exec("update tblStudents set Gender='F', Category=@p1 where StudentId=@p0", s1, cat);
            Assert.True(TestDb.Has(dal.GetStudentsList(2023, b, c), "RollNo", r2));
            Assert.NotEqual(DBNull.Value, TestDb.Row(dal.GetStudentsList(2023, 0, c, 1, true), "RollNo", r1)["DOB"]);
            Assert.Equal(new[] { r1 }, Col(dal.GetStudentsList(c, b, f.Y, 'F'), "RollNo"));
            Assert.Equal(new[] { r1 }, Col(dal.GetStudentsList(c, b, f.Y, 'A', cat, 0), "RollNo"));

            Ok(dal.StudentTransfer(r2, "Moved to another college", "02-May-2024", 'T'));
            Assert.Equal("02-May-2024", TestDb.Row(dal.TransferStudentsList('T'), "RollNo", r2)["TransferDate"]);
            // The 'A' list also includes the student transferred under 'T'.
            Assert.True(TestDb.Has(dal.TransferStudentsList('A'), "RollNo", r2));
            Assert.StartsWith("Invalid Roll No", dal.StudentTransfer("NO" + f.Sfx, "", "02-May-2024", 'T'));

            // The rolls are quoted here; saving an empty date for r1 then removes its late-join
            // row, which the count of 0 confirms.
            Ok(dal.SaveRejoinDate("'" + r1 + "'", "10-Jan-2024"));
            Assert.Equal("10-Jan-2024", TestDb.Scalar("select JoinDate from tblLateJoinStudents where StudentId=@p0", s1)); Ok(dal.SaveRejoinDate(r1, ""));
            Assert.Equal(0, TestDb.Int("select count(*) from tblLateJoinStudents where StudentId=@p0", s1));
        }

        [Fact]
        public void SupplementaryMarksAreSavedAndShownForAStudentAndABatch()
        {
            var dal = new CAPAdminDAL();
            string r1, r2;
            int s1 = f.Student("U1", out r1), s2 = f.Student("U2", out r2), maths = f.Subject("SM"), chem = f.Subject("SC"), section;
            f.Cleanup.Insert(0, "delete from tblFailedStudents where SubjectId in (" + maths + "," + chem + ")");
            // A mark of -1 is shown as "A" on the student's page, and the rows give s1 two
            // subjects and s2 one, three in all.
            DataTable marks = Tbl("StudentId:int,SubjectId:int,HeldMonth:int,HeldYear:int,MarksObtained:double",
                new object[] { s1, maths, 11, 2023, 18 }, new object[] { s1, chem, 11, 2023, -1 }, new object[] { s2, maths, 11, 2023, 22 });
            Ok(dal.SaveFailedStudentsDetails(s1 + "," + s2, maths + "," + chem, 11, 2023, marks));
            // Saving the same marks twice still leaves s1 with two rows.
            Ok(dal.SaveFailedStudentsDetails(s1 + "," + s2, maths + "," + chem, 11, 2023, marks));
            Assert.Equal(2, dal.GetStudentSupplyDetails(r1).Tables[1].Rows.Count);
            string html = new General().ShowStudentSupplyDetails(r1, true);
            Assert.Contains("11/2023", html); Assert.Contains("&nbsp;18</td>", html); Assert.Contains("&nbsp;A</td>", html);
            DataTable batch = new General().ShowStudentsSupplyDetails(f.C, f.B, f.S, f.S, 2023, 0, 0);
            Assert.Equal(3, batch.Rows.Count); Assert.Equal("22", batch.Select("StudentId=" + s2)[0]["ObtainedMarks"]);
            Assert.Equal(3, dal.GetStudentsSupplyDetails(f.C, f.B, -1, -1, 0).Tables[1].Rows.Count);

            // Three values are inserted by column position, putting chem in s1's backlog, so the
            // backlog list holds only r1.
            TestDb.Exec("insert into tblFailedStudents values (@p0, @p1, @p2)", s1, chem, f.S);
            Assert.Equal(new[] { r1 }, Col(dal.getStudentsByBacklogSubjectWise(chem), "RollNo"));
            DataTable subs = dal.ShowStudentSubjects(r1, out section);
            Assert.True(section == 1 && TestDb.Has(subs, "SubjectId", maths) && TestDb.Has(subs, "SubjectId", chem));
            // The semester's credits must equal the sum of Credits over the branch's
            // first-semester subjects.
            Assert.Equal(Dbl(TestDb.Scalar("select sum(Credits) from tblSubjects where BranchId=@p0 and SemesterId=@p1", f.B, f.S)),
                Dbl(dal.GetSemesterCredits(f.C, f.B, f.S, 2023).Rows[0]["Credits"]));
        }

        [Fact]
        public void AnInternalExamsTimeTableIsImported()
        {
            var dal = new CAPAdminDAL();
            int maths = f.Subject("EM"), phys = f.Subject("EP");
            TestDb.Exec("insert into tblExamNames (ExamName, ExamType) values (@p0, 'M')", "Mid " + f.Sfx);
            int exam = TestDb.Int("select SerialNo from tblExamNames where ExamName=@p0", "Mid " + f.Sfx);
            f.Cleanup.Insert(0, "delete from tblExamSchedule where ExamId=" + exam);
            f.Cleanup.Add("delete from tblExamNames where SerialNo=" + exam);
            DataTable subs = Tbl("EDate,SubjectId:int", new object[] { "10-Jun-2024", maths }, new object[] { "11-Jun-2024", phys });
            Ok(dal.ImportExamSchedule(exam, "10:00 AM", "12:00 PM", "", subs));
            subs.Rows[1]["EDate"] = "12-Jun-2024";
            // The second import with phys moved to 12 Jun replaces that subject's date rather than
            // adding one, so 11 Jun is gone.
            Ok(dal.ImportExamSchedule(exam, "10:00 AM", "12:00 PM", "", subs));
            Assert.Equal(new[] { "10-Jun-2024", "12-Jun-2024" }, Col(TestDb.Table("select DATE_FORMAT(h.ExamDate, '%d-%b-%Y') D from tblExamSchedule h " +
                "join tblExamScheduleDetails d on d.SerialNo = h.SerialNo where h.ExamId=@p0 order by 1", exam), "D"));
            subs.Rows[0]["EDate"] = "";
            // An empty date on any row fails the import.
            Assert.StartsWith("Invalid exam date", dal.ImportExamSchedule(exam, "10:00 AM", "12:00 PM", "R20", subs));
        }

        [Fact]
        public void MarksSubjectsPreviousAttendanceAndStatusAsTheScreensGiveThem()
        {
            var dal = new CAPAdminDAL();
            string roll, table = "tblPrevAttendance" + f.Sfx;
            int sid = f.Student("V1", out roll), subject = f.Subject("VM");
            Assert.Equal(subject, Int(dal.GetSubjectsForMarks(f.C, f.B, f.S).Select("SubjectCode='VM" + f.Sfx + "'")[0]["SubjectId"]));
            Assert.True(dal.GetStudentsMarks(f.C, f.B, f.S, f.S, 'E', 2023).Tables.Count > 0);
            // UpdateStudentsStatus runs the SQL it is given as it stands.
            Ok(dal.UpdateStudentsStatus("update tblStudents set StudentStatus='D' where StudentId=" + sid));
            Assert.Equal("D", TestDb.Scalar("select StudentStatus from tblStudents where StudentId=@p0", sid));
            // The table name carries the suffix and is dropped on cleanup.
            f.Cleanup.Add("drop table if exists " + table);
            DataTable att = Tbl("RollNo,Held:int,Attended:int", new object[] { roll, 40, 35 });
            Ok(dal.SaveStudentsPreviousAttendance(table, att, "create table " + table + " (RollNo varchar(15) primary key, Held int, Attended int)"));
            Assert.Equal(35, TestDb.Int("select Attended from " + table + " where RollNo=@p0", roll));
            // RollNo is the primary key, so saving the same roll again is refused as a duplicate.
            Assert.Contains("Duplicate", dal.SaveStudentsPreviousAttendance(table, att, ""));
        }
    }
}
