/*
 * Drives the admin data layer through a student's life: the admission form, parent, address,
 * academic and fee details, roll numbers, lookups, deletion, promotion with detention and
 * rejoining, and the scholarship, section and counselling lists. Each test calls WebRequest.Begin
 * first and then works through CAPAdminDAL. The TestDb helpers read or change tables directly to
 * confirm what each call wrote. Names, admission numbers and roll numbers carry the fixture's
 * suffix, so rows from other runs don't match. Promotion moves a whole class, so that test builds
 * and disposes its own CourseBranch rather than touching the shared one.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TestDb;

namespace CAP.Tests
{
    /// <summary>
    /// The tests of this collection share one CourseBranch, handed to the constructor by xUnit, and
    /// don't run in parallel with each other.
    /// </summary>
    [Collection("SharedCourse")]
    public class StudentAdmissionTests
    {
        /// <summary>
        /// Supplies the course, branch, semester ids, branch code, suffix and the Form and Admit
        /// helpers.
        /// </summary>
        readonly CourseBranch c;
        public StudentAdmissionTests(CourseBranch c) { this.c = c; }

        [Fact]
        public void AdmissionIsCompletedGivenARollNumberAndFound()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string adm = "A" + c.Sfx, name = "Asha " + c.Sfx;
            int id;
            // An id of 0 asks Form to add a new student; it returns "" on success and sets id to
            // the new StudentId.
            Assert.Equal("", c.Form(0, "", name, adm, false, "secret", out id));
            Assert.True(id > 0);
            Assert.Equal("", dal.UpdateParentDetails(id, "Father " + c.Sfx, "Farmer", "9000000002", "f@x.in", "Mother", "Home", "", "Guardian", "", "", 120000, 'N', "", ""));
            Assert.Equal("", dal.UpdateStudentAddress(id, "1-2", "Main Rd", 0, 0, 0, 0, "500001", "1-2", "Main Rd", 0, 0, 0, 0, "500001", "Telangana", "Hyderabad",
                "", "", "", "", "", "", "Permanent " + c.Sfx, "Communication", 'N'));
            Assert.Equal("", dal.UpdateStudentAcadamicRecord(id, "T1", "SSC", 2020, "School", 600, 540, 90, "I1", "BIE", 2022, "College", 1000, 950, 95,
                "", "", 0, "", 0, 0, "", "", 0, "", 0, 0, 'N', 9.5, 0, "A1", ""));
            Assert.Equal("", dal.InsertAdmissionFee(id, 1, "R" + c.Sfx, "01-Aug-2023"));
            // A second form with the same admission number is refused with a message that starts
            // "Duplicate entry".
            Assert.StartsWith("Duplicate entry", c.Form(0, "", "Other", adm, false, "", out int _));

            DataTable rolls;
            // Roll numbers are generated for the course, branch and first semester with the year
            // prefix "23".
            Assert.Equal("", dal.GenerateRollNos(c.CourseId, c.BranchId, "23", out rolls, c.Sem1, 'R'));
            // Row picks the row for this student out of the returned table.
            string roll = Row(rolls, "StudentId", id)["RollNo"].ToString();
            // The roll joins the year prefix, the branch code and a three-digit running number,
            // 001 here.
            Assert.Equal("23" + c.BranchCode + "001", roll);

            // Table 0 carries the student, parent, address and roll columns, table 1 the academic
            // record and table 2 the fee receipt.
            DataSet ds = dal.GetStudentDetails(id);
            Assert.Equal(name, ds.Tables[0].Rows[0]["FullName"]);
            Assert.Equal("Father " + c.Sfx, ds.Tables[0].Rows[0]["FatherName"]);
            Assert.Equal("Permanent " + c.Sfx, ds.Tables[0].Rows[0]["PermanentAddress"]);
            Assert.Equal(roll, ds.Tables[0].Rows[0]["RollNo"]);
            // The SSC percentage given was 90 (540 of 600), and it is read back as a number.
            Assert.Equal(90.0, Convert.ToDouble(ds.Tables[1].Rows[0]["SSCPerc"]));
            Assert.Equal("R" + c.Sfx, ds.Tables[2].Rows[0]["ReceiptNo"]);
            string err;
            // The string overload finds a student by admission number or by roll number.
            Assert.Equal(id, I(dal.GetStudentDetails(adm, out err).Rows[0]["StudentId"]));
            Assert.Equal(roll, dal.GetStudentDetails(roll, out err).Rows[0]["RollNo"]);
            // The first form's password leads to a login row for the student.
            Assert.NotNull(Scalar("select StudentPassword from tblStudentLogId where StudentId=@p0", id));

            // Passing the existing id makes Form update that student rather than add one.
            Assert.Equal("", c.Form(id, "", name + " K", adm, false, "", out id));
            string course, branch, sem, sname; char type;
            // With a char out value, a found roll gives 'C' and the class's branch and semester
            // names.
            Assert.Equal("", dal.GetStudentInformation(roll, out course, out branch, out sem, out sname, out type));
            Assert.Equal(name + " K", sname);
            Assert.Equal('C', type);
            Assert.Equal("Branch " + c.Sfx, branch);
            Assert.Equal("I-I Sem", sem);
            int sid;
            // The overload with an int out value gives the StudentId instead of the type.
            Assert.Equal("", dal.GetStudentInformation(roll, out course, out branch, out sem, out sname, out sid));
            Assert.Equal(id, sid);
            // An unknown roll still returns "", and the type becomes '-'.
            Assert.Equal("", dal.GetStudentInformation("NOSUCH" + c.Sfx, out course, out branch, out sem, out sname, out type));
            Assert.Equal('-', type);

            // Mobile number and email are changed by roll number and read back from the address
            // list.
            Assert.Equal("", dal.ChangeStudentAddresses(roll, "9111111111", "new@x.in"));
            Assert.Equal("9111111111", dal.GetStudentAddresses(roll).Rows[0]["MobileNo"]);
            Assert.Equal("Father " + c.Sfx, dal.GetParentsAddress(roll).Rows[0]["FatherName"]);
            Assert.True(Has(dal.GetParentsAddress(c.BranchId, c.Sem1, 0), "RollNo", roll));
            Assert.True(Has(dal.GetParentsAddress(c.CourseId, c.BranchId, 2023, 1), "RollNo", roll));
        }

        /// <summary>
        /// A new form that names a roll already held is refused before any student row stays
        /// behind.
        /// </summary>
        [Fact]
        public void AdmissionWithAHeldRollNumberIsRefused()
        {
            WebRequest.Begin();
            string roll = "HR" + c.Sfx;
            int holder = c.Admit(roll, "Holder " + c.Sfx);
            Assert.StartsWith("Duplicate entry", c.Form(0, roll, "Second " + c.Sfx, "", false, "", out int _));
            // No tblStudents row exists for the refused name, and the roll still points at its
            // holder.
            Assert.Equal(0, Int("select count(*) from tblStudents where FullName=@p0", "Second " + c.Sfx));
            Assert.Equal(holder, Int("select StudentId from tblRollNumbers where RollNo=@p0", roll));
        }

        [Fact]
        public void ShortFormsAndImportPutStudentsInAndTheyAreDeleted()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            long a, b;
            // GetAdmissionNo gives the next admission number, which is positive.
            int next = dal.GetAdmissionNo();
            Assert.True(next > 0);
            // The long SaveStudent form adds a student and sets a to the new id.
            Assert.Equal("", dal.SaveStudent(0, "Short " + c.Sfx, 'M', "Father", "", 0, "", "", "", "", "", "", "", 0, "", 'C', "", "", "", (byte)c.CourseId,
                c.BranchId, "01-Aug-2023", out a, 0, 0, 0, false, 'R', c.Sem1, "", "", "", "", "", "", "", "", 0, 0, 0, "", 0, "", '-', 1, "Mother", "Indian"));
            Assert.True(a > 0);
            // ImportStudent also stores the roll number it is given, "I" plus the suffix.
            Assert.Equal("", dal.ImportStudent(0, "Imported " + c.Sfx, 'F', "Father", "", 0, "01-01-2005", "", "", "", "", "", "", 0, "", 'M', "", "", "",
                c.CourseId, c.BranchId, "01-Aug-2023", out b, 0, 0, 0, false, 'R', c.Sem1, "", "", "", "", "", "", "", "I" + c.Sfx, 2023, "", 0));
            Assert.Equal("I" + c.Sfx, Scalar("select RollNo from tblRollNumbers where StudentId=@p0", b));
            // The short SaveStudent form takes only the branch, so the course id is derived from
            // the branch, as the next check shows.
            Assert.Equal("", dal.SaveStudent(0, "Quick " + c.Sfx, 'M', c.BranchId, c.Sem1, "23", "Father"));
            int q = Int("select StudentId from tblStudents where FullName=@p0", "Quick " + c.Sfx);
            Assert.Equal(c.CourseId, Int("select CourseId from tblStudents where StudentId=@p0", q));

            // Ids and rolls are comma lists paired by position: a gets S plus the suffix, q gets Q
            // plus the suffix.
            Assert.Equal("", dal.UpdateRollNos(a + "," + q, "S" + c.Sfx + ",Q" + c.Sfx, c.CourseId, c.BranchId, c.Sem1));
            Assert.Equal("S" + c.Sfx, Scalar("select RollNo from tblRollNumbers where StudentId=@p0", a));
            // Giving b a roll already held by a returns the Dup message.
            Assert.Equal(Dup, dal.UpdateRollNos(b.ToString(), "S" + c.Sfx, c.CourseId, c.BranchId, c.Sem1));

            // DeleteStudent takes a roll and an id, and DeleteStudents takes a comma list of ids;
            // none of the three remain.
            Assert.Equal("", dal.DeleteStudent("S" + c.Sfx, (int)a, "C", 1));
            Assert.Equal("", dal.DeleteStudents(b + "," + q, 'C'));
            Assert.Equal(0, Int("select count(*) from tblStudents where StudentId in (@p0,@p1,@p2)", a, b, q));
        }

        [Fact]
        public void ClassIsPromotedDetainedStudentRejoins()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            // The test's own course and branch are disposed in finally even when an assertion
            // fails.
            var p = new CourseBranch();
            try
            {
                int s1 = p.Admit("P1" + p.Sfx, "One"), s2 = p.Admit("P2" + p.Sfx, "Two"), s3 = p.Admit("P3" + p.Sfx, "Three");
                // Section 0 lists all three admitted students of the first semester.
                Assert.Equal(3, dal.GetStudentsForPromotions(p.CourseId, p.BranchId, p.Sem1, 0).Rows.Count);
                // one section asked for: a student of section 2 is not listed
                Exec("update tblRollNumbers set SectionId=2 where StudentId=@p0", s2);
                Assert.Equal(2, dal.GetStudentsForPromotions(p.CourseId, p.BranchId, p.Sem1, 1).Rows.Count);
                Exec("update tblRollNumbers set SectionId=1 where StudentId=@p0", s2);
                // Tbl builds a one-column int table of StudentIds; s3 is the student held back.
                var detained = Tbl("StudentId:i", s3);
                string table; int sections;
                // Promotion returns the name of a class table beginning "tblclass" and the section
                // count, 1 here.
                Assert.Equal("", dal.StudentsPromotion(p.CourseId, p.Sem1, p.BranchId, 0, detained, true, out table, out sections, true, 2024));
                Assert.StartsWith("tblclass", table);
                Assert.Equal(1, sections);
                // Only the two students who were not detained reach the second semester.
                Assert.Equal(2, dal.GetStudentsForPromotions(p.CourseId, p.BranchId, p.Sem2, 0).Rows.Count);
                Assert.Equal("P3" + p.Sfx, dal.GetDetainedStudents(p.CourseId).Tables[0].Rows[0]["RollNo"]);
                Assert.Equal(1, dal.GetDetainedStudents(p.CourseId, 2023).Rows.Count);
                // Filtering detained students by 'A' lists s3, and filtering by 'C' lists none.
                Assert.Equal(1, dal.GetDetainedStudents(p.CourseId, p.BranchId, p.Sem1, 'A', 0).Tables[0].Rows.Count);
                Assert.Equal(0, dal.GetDetainedStudents(p.CourseId, p.BranchId, p.Sem1, 'C', 0).Tables[0].Rows.Count);

                // Each list ends in a comma: student ids, the semester they rejoin and the date
                // they rejoin.
                Assert.Equal("", dal.PromoteDetainedStudents(s3 + ",", p.Sem1 + ",", "01-Jul-2024,", 1));
                Assert.True(Has(dal.GetRejoinedStudents(), "RollNo", "P3" + p.Sfx));
                // After rejoining, s3 is no longer among the detained students of 2023 and appears
                // in the rejoined list.
                Assert.Equal(0, dal.GetDetainedStudents(p.CourseId, 2023).Rows.Count);
                // A second promotion with an empty detained table returns a message, and s3 stays
                // alone in the first semester.
                Assert.NotEqual("", dal.StudentsPromotion(p.CourseId, p.Sem1, p.BranchId, 0, new DataTable(), false, out table, out sections, true, 2024));
                Assert.Equal(1, dal.GetStudentsForPromotions(p.CourseId, p.BranchId, p.Sem1, 0).Rows.Count);
            }
            finally { p.Dispose(); }
        }

        [Fact]
        public void ScholarsSectionsAndCounsellingListsShowTheStudents()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string roll = "H" + c.Sfx;
            // The student admitted here shows up in the BC scholarship lists and not in the OC
            // ones.
            int id = c.Admit(roll, "Scholar " + c.Sfx, true);
            Assert.True(Has(dal.GetScholarshipStudents(c.CourseId, c.BranchId, c.Sem1), "RollNo", roll));
            Assert.Single(dal.GetScholarshipStudents(c.CourseId, c.BranchId, c.Sem1, "BC", 0).All(), r => r["RollNo"].ToString() == roll);
            Assert.False(Has(dal.GetScholarshipStudents(c.CourseId, c.BranchId, c.Sem1, "OC", 0), "RollNo", roll));
            // With the bool overload, two tables come back.
            Assert.Equal(2, dal.GetScholarshipStudents(c.CourseId, c.BranchId, c.Sem1, true).Tables.Count);
            Assert.True(Has(dal.GetScholarshipStudents(0, 0, -1, false, "BC", 'R', 2023).Tables[0], "RollNo", roll));
            Assert.NotNull(dal.GetHostelScholarshipStudents().Tables[0]);

            string err;
            // Section 0 lists the student; table 1 holds the section names, starting with A.
            DataSet sec = dal.GetStudentsForSections(c.CourseId, c.BranchId, 0, out err, c.Sem1);
            Assert.Equal("", err);
            Assert.True(Has(sec.Tables[0], "RollNo", roll));
            Assert.Equal("A", sec.Tables[1].Rows[0]["SectionName"]);
            // UpdateStudentsSection runs the statement it is given, here moving the student into
            // section 2.
            Assert.Equal("", dal.UpdateStudentsSection("Update tblRollNumbers Set SectionId=2 Where StudentId=" + id));
            // Section 2 then holds only this student.
            Assert.Single(dal.GetStudentsForSections(c.CourseId, c.BranchId, 2, out err, c.Sem1).Tables[0].All());
            Assert.True(Has(dal.GetCouncilingStudents(c.CourseId, 2023, 0), "RollNo", roll));
        }
    }
}
