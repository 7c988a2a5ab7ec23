using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>Transfer certificates and other certificates issued, bio ids, scholarship numbers, transfers, supplementary marks,
    /// students lists, backlogs, late joiners, exam time tables, a student's subjects and a semester's credits.</summary>
    public class Part06StudentTests : IClassFixture<Part06Fixture>
    {
        readonly Part06Fixture f;
        public Part06StudentTests(Part06Fixture f) { this.f = f; Part06Web.Begin(); }

        static bool Has(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Any(r => r[col].ToString() == val.ToString());
        static DataRow Row(DataTable t, string col, object val) => t.Rows.Cast<DataRow>().Single(r => r[col].ToString() == val.ToString());

        int Subject(string tag, char type = 'T')
        {
            Assert.Equal("", new CAPAdminDAL().InsertUpdateSubject(0, tag + f.Sfx, f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, "Subject " + tag + f.Sfx, type, 3, 4,
                tag + f.Sfx.Substring(0, 3), 5, 0, "", 0, 30, 12, 30, 12, 70, 28, 100, 40, 1));
            int id = Part01Db.Int("select SubjectId from tblSubjects where SubjectCode=@p0", tag + f.Sfx);
            f.Cleanup.Add("delete from tblSubjects where SubjectId=" + id);
            return id;
        }

        [Fact]
        public void TransferCertificatesAreWrittenPrintedIssuedAndReported()
        {
            var dal = new CAPAdminDAL();
            string roll, roll2;
            f.Student("T1", out roll); int sid2 = f.Student("T2", out roll2);
            f.Cleanup.Insert(0, "delete from tblTCDetails where RollNo like 'R6" + f.Sfx + "%'");
            int no;
            Assert.Equal("", dal.InsertTCDetails(0, "20-Apr-2024", roll, "15-Apr-2024", "10-Apr-2024", true, true, "", "Good", out no, f.Cls.Sem2, "Course completed"));
            Assert.True(no > 0);
            int again;
            Assert.Equal("", dal.InsertTCDetails(0, "21-Apr-2024", roll, "15-Apr-2024", "10-Apr-2024", true, true, "", "Very good", out again, f.Cls.Sem2, ""));
            Assert.Equal(no, again);
            Assert.Equal("Duplicate data not allowed..", dal.InsertTCDetails(no, "21-Apr-2024", roll2, "", "", false, false, "", "Good", out again, f.Cls.Sem1, ""));
            DataTable tc = dal.GetStudentsTcIssueDetails(roll);
            Assert.Equal("Very good", tc.Rows[0]["Conduct"]);
            Assert.Equal(0L, Convert.ToInt64(tc.Rows[0]["IsIssued"]));
            DataTable print = dal.GetStudentsDetailsForTcByRolenos("'" + roll + "','" + roll2 + "'");
            Assert.Equal(2, print.Rows.Count);
            Assert.Equal(no, Convert.ToInt32(Row(print, "RollNo", roll)["TCNo"]));
            Assert.Equal("", dal.InsertTCIssueDetails(Part01Db.Int("select StudentId from tblRollNumbers where RollNo=@p0", roll) + "," + sid2));
            Assert.Equal(DateTime.Today.ToString("dd-MMM-yyyy"), dal.GetStudentsTcIssueDetails(roll).Rows[0]["IssuedDate"]);
            DataTable rep = dal.GetTCIssuesReport(f.Cls.CourseId, f.Cls.BranchId, 0);
            Assert.Equal("Very good", Row(rep, "RollNo", roll)["Conduct"]);
            Assert.False(Has(dal.GetTCIssuesReport(f.Cls.CourseId, 0, 2019), "RollNo", roll));
            Assert.StartsWith("Invalid Roll No", dal.InsertTCDetails(0, "20-Apr-2024", "NO" + f.Sfx, "", "", false, false, "", "", out again, 0, ""));
        }

        [Fact]
        public void CertificatesIssuedAndTheirSerialNumbers()
        {
            var dal = new CAPAdminDAL();
            string roll;
            int sid = f.Student("I1", out roll);
            string type = "Z" + f.Sfx.Substring(5);
            Part01Db.Exec("insert ignore into tblCertificateTypes (ShortName, FullName) values (@p0, 'Bonafide')", type);
            f.Cleanup.Insert(0, "delete from tblIssuedCertificates where StudentId=" + sid);
            f.Cleanup.Add("delete from tblCertificateTypes where ShortName='" + type + "'");
            Assert.Equal("", dal.UpdateCertificateTypeSerialno(41, type));
            Assert.Equal(41, Part01Db.Int("select SerialNo from tblCertificateTypes where ShortName=@p0", type));
            var issued = new DataTable();
            issued.Columns.Add("StudentId", typeof(int)); issued.Columns.Add("CertificateType"); issued.Columns.Add("SerialNo", typeof(int)); issued.Columns.Add("IssuedDate", typeof(DateTime));
            issued.Rows.Add(sid, type, 42, new DateTime(2024, 4, 22));
            Assert.Equal("", dal.SaveStudentIssuedCertificates(issued));
            Assert.Equal(roll, dal.GetStudentsByRolenos(roll).Rows[0]["RollNo"]);
            DataSet ds = dal.GetStudentsByRolenos(roll, type);
            Assert.Equal("22-Apr-2024", ds.Tables[1].Rows[0]["IssuedDate"]);
            Assert.Equal(42, Convert.ToInt32(ds.Tables[1].Rows[0]["SerialNo"]));
        }

        [Fact]
        public void BioIdsAndScholarshipNumbersAreSavedAndImported()
        {
            var dal = new CAPAdminDAL();
            string r1, r2;
            int s1 = f.Student("D1", out r1), s2 = f.Student("D2", out r2);
            var ids = new DataTable();
            ids.Columns.Add("StudentId", typeof(int)); ids.Columns.Add("BioId");
            ids.Rows.Add(s1, "B1" + f.Sfx); ids.Rows.Add(s2, "B2" + f.Sfx);
            Assert.Equal("", dal.SaveStudentBioIds(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 2023, 0, ids));
            Assert.Equal("B2" + f.Sfx, Row(dal.ShowStudentsBioIds(f.Cls.CourseId, f.Cls.BranchId, 2023, 0), "RollNo", r2)["BioId"]);
            var dup = ids.Clone(); dup.Rows.Add(s1, "X" + f.Sfx); dup.Rows.Add(s2, "X" + f.Sfx);
            Assert.Equal("Duplicate Id not allowed", dal.SaveStudentBioIds(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 2023, 1, dup));
            Assert.Equal("B1" + f.Sfx, Row(dal.ShowStudentsBioIds(f.Cls.CourseId, f.Cls.BranchId, 2023, 1), "RollNo", r1)["BioId"]);
            var imp = new DataTable();
            imp.Columns.Add("RollNo"); imp.Columns.Add("ApplicationNo");
            imp.Rows.Add(r1, "N1" + f.Sfx);
            Assert.Equal("", dal.ImportStudentBioIds(imp));
            Assert.Equal("N1" + f.Sfx, Row(dal.ShowStudentsBioIds(f.Cls.CourseId, f.Cls.BranchId, 2023, 0), "RollNo", r1)["BioId"]);
            imp.Rows.Add("NO" + f.Sfx, "N2" + f.Sfx);
            Assert.StartsWith("Invalid Roll No in the list", dal.ImportStudentBioIds(imp));

            var apps = new DataTable();
            apps.Columns.Add("RollNo"); apps.Columns.Add("ApplicationNo");
            apps.Rows.Add(r1, "AP1" + f.Sfx); apps.Rows.Add(r2, "AP2" + f.Sfx);
            Assert.Equal("", dal.SaveScholarApplicationNo(apps));
            apps.Rows[1]["ApplicationNo"] = "AP3" + f.Sfx;
            Assert.Equal("", dal.SaveScholarApplicationNo(apps));
            DataTable got = dal.GetScholarApplicationNo(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1);
            Assert.Equal("AP3" + f.Sfx, Row(got, "RollNo", r2)["ApplicationNo"]);
            Assert.Equal("AP1" + f.Sfx, Row(dal.GetScholarApplicationNo(f.Cls.CourseId, 0, -1), "RollNo", r1)["ApplicationNo"]);
            apps.Rows[1]["ApplicationNo"] = "AP1" + f.Sfx;
            Assert.Contains("Duplicate", dal.SaveScholarApplicationNo(apps));
        }

        [Fact]
        public void StudentsListedTransferredAndJoinedLate()
        {
            var dal = new CAPAdminDAL();
            string r1, r2;
            int s1 = f.Student("K1", out r1); f.Student("K2", out r2);
            Part01Db.Exec("update tblStudents set Gender='F', Category=@p1 where StudentId=@p0", s1, "Q" + f.Sfx);
            Assert.True(Has(dal.GetStudentsList(2023, f.Cls.BranchId, f.Cls.CourseId), "RollNo", r2));
            Assert.NotEqual(DBNull.Value, Row(dal.GetStudentsList(2023, 0, f.Cls.CourseId, 1, true), "RollNo", r1)["DOB"]);
            Assert.Equal(DBNull.Value, Row(dal.GetStudentsList(2023, 0, f.Cls.CourseId, 1, false), "RollNo", r1)["DOB"]);
            Assert.Equal(r1, dal.GetStudentsList(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Year1, 'F').Rows.Cast<DataRow>().Single()["RollNo"]);
            Assert.Equal(r1, dal.GetStudentsList(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Year1, 'A', "Q" + f.Sfx, 0).Rows.Cast<DataRow>().Single()["RollNo"]);
            Assert.True(Has(dal.GetStudentsList(f.Cls.CourseId, 0, 0, 'M', "-", 0), "RollNo", r2));
            Assert.Empty(dal.GetStudentsList(2019, f.Cls.BranchId, f.Cls.CourseId).Rows);

            Assert.Equal("", dal.StudentTransfer(r2, "Moved to another college", "02-May-2024", 'T'));
            Assert.Equal("02-May-2024", Row(dal.TransferStudentsList('T'), "RollNo", r2)["TransferDate"]);
            Assert.True(Has(dal.TransferStudentsList('A'), "RollNo", r2));
            Assert.False(Has(dal.TransferStudentsList('D'), "RollNo", r2));
            Assert.StartsWith("Invalid Roll No", dal.StudentTransfer("NO" + f.Sfx, "", "02-May-2024", 'T'));

            Assert.Equal("", dal.SaveRejoinDate("'" + r1 + "'", "10-Jan-2024"));
            Assert.Equal("10-Jan-2024", Part01Db.Scalar("select JoinDate from tblLateJoinStudents where StudentId=@p0", s1));
            Assert.Equal("", dal.SaveRejoinDate(r1, ""));
            Assert.Equal(0, Part01Db.Int("select count(*) from tblLateJoinStudents where StudentId=@p0", s1));
        }

        [Fact]
        public void SupplementaryMarksAreSavedAndShownForAStudentAndABatch()
        {
            var dal = new CAPAdminDAL();
            string r1, r2;
            int s1 = f.Student("U1", out r1), s2 = f.Student("U2", out r2);
            int maths = Subject("SM"), chem = Subject("SC");
            f.Cleanup.Insert(0, "delete from tblFailedStudents where SubjectId in (" + maths + "," + chem + ")");
            var marks = new DataTable();
            foreach (string c in new[] { "StudentId", "SubjectId", "HeldMonth", "HeldYear" }) marks.Columns.Add(c, typeof(int));
            marks.Columns.Add("MarksObtained", typeof(double));
            marks.Rows.Add(s1, maths, 11, 2023, 18); marks.Rows.Add(s1, chem, 11, 2023, -1); marks.Rows.Add(s2, maths, 11, 2023, 22);
            Assert.Equal("", dal.SaveFailedStudentsDetails(s1 + "," + s2, maths + "," + chem, 11, 2023, marks));
            Assert.Equal("", dal.SaveFailedStudentsDetails(s1 + "," + s2, maths + "," + chem, 11, 2023, marks));
            DataSet one = dal.GetStudentSupplyDetails(r1);
            Assert.Equal(2, one.Tables[1].Rows.Count);
            string html = new General().ShowStudentSupplyDetails(r1, true);
            Assert.Contains("STUDENT SUPPLEMENTARY DETAILS", html);
            Assert.Contains("11/2023", html);
            Assert.Contains("18", html);
            Assert.Contains("&nbsp;A</td>", html);
            DataTable batch = new General().ShowStudentsSupplyDetails(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, f.Cls.Sem1, 2023, 0, 0);
            Assert.Equal(3, batch.Rows.Count);
            Assert.Equal("22", batch.Select("StudentId=" + s2)[0]["ObtainedMarks"]);
            Assert.Equal(3, dal.GetStudentsSupplyDetails(f.Cls.CourseId, f.Cls.BranchId, -1, -1, 0).Tables[1].Rows.Count);

            Part01Db.Exec("insert into tblFailedStudents values (@p0, @p1, @p2)", s1, chem, f.Cls.Sem1);
            Assert.Equal(r1, dal.getStudentsByBacklogSubjectWise(chem).Rows.Cast<DataRow>().Single()["RollNo"]);
            Assert.Empty(dal.getStudentsByBacklogSubjectWise(maths).Rows);

            int section;
            DataTable subs = dal.ShowStudentSubjects(r1, out section);
            Assert.Equal(1, section);
            Assert.True(Has(subs, "SubjectId", maths) && Has(subs, "SubjectId", chem));
            DataTable credits = dal.GetSemesterCredits(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, 2023);
            Assert.Equal(Convert.ToDouble(Part01Db.Scalar("select sum(Credits) from tblSubjects where BranchId=@p0 and SemesterId=@p1", f.Cls.BranchId, f.Cls.Sem1)),
                Convert.ToDouble(credits.Rows[0]["Credits"]));
            Assert.True(dal.GetSemesterCredits(f.Cls.CourseId, f.Cls.BranchId, -1, 2023).Rows.Count > 1);
        }

        [Fact]
        public void AnInternalExamsTimeTableIsImported()
        {
            var dal = new CAPAdminDAL();
            int maths = Subject("EM"), phys = Subject("EP");
            string exam = "Mid " + f.Sfx;
            Part01Db.Exec("insert into tblExamNames (ExamName, ExamType) values (@p0, 'M')", exam);
            int examId = Part01Db.Int("select SerialNo from tblExamNames where ExamName=@p0", exam);
            f.Cleanup.Insert(0, "delete from tblExamSchedule where ExamId=" + examId);
            f.Cleanup.Add("delete from tblExamNames where SerialNo=" + examId);
            var subs = new DataTable();
            subs.Columns.Add("EDate"); subs.Columns.Add("SubjectId", typeof(int));
            subs.Rows.Add("10-Jun-2024", maths); subs.Rows.Add("11-Jun-2024", phys);
            Assert.Equal("", dal.ImportExamSchedule(examId, "10:00 AM", "12:00 PM", "", subs));
            subs.Rows[1]["EDate"] = "12-Jun-2024";
            Assert.Equal("", dal.ImportExamSchedule(examId, "10:00 AM", "12:00 PM", "", subs));
            DataTable t = Part01Db.Table("select DATE_FORMAT(h.ExamDate, '%d-%b-%Y') D, d.SubjectId from tblExamSchedule h join tblExamScheduleDetails d on d.SerialNo = h.SerialNo where h.ExamId=@p0 order by 1", examId);
            Assert.Equal(new[] { "10-Jun-2024", "12-Jun-2024" }, t.Rows.Cast<DataRow>().Select(r => r["D"].ToString()).ToArray());
            subs.Rows[0]["EDate"] = "";
            Assert.StartsWith("Invalid exam date", dal.ImportExamSchedule(examId, "10:00 AM", "12:00 PM", "R20", subs));
        }

        [Fact]
        public void MarksSubjectsPreviousAttendanceAndStatusAsTheScreensGiveThem()
        {
            var dal = new CAPAdminDAL();
            string roll;
            int sid = f.Student("V1", out roll);
            int subject = Subject("VM");
            Assert.Equal(subject, Convert.ToInt32(dal.GetSubjectsForMarks(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1).Select("SubjectCode='VM" + f.Sfx + "'")[0]["SubjectId"]));
            DataSet marks = dal.GetStudentsMarks(f.Cls.CourseId, f.Cls.BranchId, f.Cls.Sem1, f.Cls.Sem1, 'E', 2023);
            Assert.Equal("", new CAPAdminDAL().UpdateStudentsStatus("update tblStudents set StudentStatus='D' where StudentId=" + sid));
            Assert.Equal("D", Part01Db.Scalar("select StudentStatus from tblStudents where StudentId=@p0", sid));
            Assert.True(marks.Tables.Count > 0);

            string table = "tblP6PrevAttendance" + f.Sfx;
            f.Cleanup.Add("drop table if exists " + table);
            var att = new DataTable();
            att.Columns.Add("RollNo"); att.Columns.Add("Held", typeof(int)); att.Columns.Add("Attended", typeof(int));
            att.Rows.Add(roll, 40, 35);
            Assert.Equal("", dal.SaveStudentsPreviousAttendance(table, att, "create table " + table + " (RollNo varchar(15) primary key, Held int, Attended int)"));
            Assert.Equal(35, Part01Db.Int("select Attended from " + table + " where RollNo=@p0", roll));
            Assert.Contains("Duplicate", dal.SaveStudentsPreviousAttendance(table, att, ""));
        }
    }
}
