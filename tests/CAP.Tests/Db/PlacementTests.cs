/*
 * Checks placement data against a live database. Companies are added with InsertUpdateCompany,
 * where id 0 inserts and a real id updates, and then listed, changed and deleted. Letters to a
 * company follow the same insert and update pattern, and campus selections and placements are
 * saved for a three-student class. Each test gives its company a unique name and removes the
 * company in a finally, deleting any rows that refer to it first, because DeleteCompany refuses a
 * company that other tables still use.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    public class PlacementTests
    {
        /// <summary>
        /// Looks a company up by its unique test name. The test relies on this giving 0 when no row
        /// matches, which it checks after a delete.
        /// </summary>
        static int CompanyId(string name) => TestDb.Int("select CompanyId from tblCompanies where CompanyName=@p0", name);

        /// <summary>
        /// Compares values by their string forms, so ids and names can be counted the same way
        /// whatever their column types.
        /// </summary>
        static int Count(DataTable dt, string column, object value) => dt.Rows.Cast<DataRow>().Count(r => r[column].ToString() == value.ToString());

        [Fact]
        public void Companies_PutIn_Listed_Changed_Removed()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string name = "Company " + TestDb.Suffix();
            // Id 0 inserts a new company. An empty string back means success, and 'S' is the
            // company type that the GetCompanies filters below match on.
            Assert.Equal("", dal.InsertUpdateCompany(0, name, "R&D", "1 Road", "Hyderabad", "Ravi", "HR", "9000000002", "hr@x.in", "Software", "Written test", "4-6 L", "Bus", 'S'));
            int id = CompanyId(name);
            Assert.True(id > 0);
            Assert.Equal(1, Count(dal.GetCompanies(), "CompanyName", name));
            Assert.Equal(1, Count(dal.GetCompanies('S'), "CompanyName", name));
            // Filtering by another type leaves the company out.
            Assert.Equal(0, Count(dal.GetCompanies('C'), "CompanyName", name));

            // Passing the real id updates the same row, changing its location and type to 'C'.
            Assert.Equal("", dal.InsertUpdateCompany(id, name, "R&D", "2 Road", "Chennai", "Ravi", "HR", "9000000002", "hr@x.in", "Software", "Written test", "5-7 L", "Bus", 'C'));
            DataSet ds = dal.GetCompanyDetails(id);
            Assert.Equal("Chennai", ds.Tables[0].Rows[0]["Location"]);
            Assert.Equal("C", ds.Tables[0].Rows[0]["CompanyType"].ToString());

            // Inserting again under an existing name is refused with this message.
            Assert.Equal("Duplicate data not allowed..", dal.InsertUpdateCompany(0, name, "R&D", "", "", "", "", "", "", "", "", "", "", 'S'));
            Assert.Equal("", dal.DeleteCompany(id));
            // After the delete, the lookup finds no row and gives 0.
            Assert.Equal(0, CompanyId(name));
        }

        [Fact]
        public void Correspondence_PutIn_Listed_Changed()
        {
            WebRequest.Begin();
            var dal = new CAPAdminDAL();
            string name = "Company " + TestDb.Suffix();
            // The result is not checked here; CompanyId below confirms that the row exists.
            dal.InsertUpdateCompany(0, name, "", "", "Pune", "", "", "", "", "", "", "", "", 'S');
            int id = CompanyId(name);
            try
            {
                // Serial 0 adds a letter. The date goes in as text and comes back in the same
                // form.
                Assert.Equal("", dal.InsertUpdateCompanyCorrespondence(0, id, "Campus drive", "Dates for the drive", "05-Jan-2025", 'S'));
                DataTable list = dal.GetCompanyCorrespondenceList(id);
                Assert.Single(list.Rows);
                Assert.Equal("05-Jan-2025", list.Rows[0]["LetterDate"]);
                int serial = Convert.ToInt32(list.Rows[0]["SerialNo"]);

                // An existing serial updates that letter's body, date and type.
                Assert.Equal("", dal.InsertUpdateCompanyCorrespondence(serial, id, "Campus drive", "Drive moved", "07-Jan-2025", 'R'));
                DataRow row = dal.GetCompanyCorrespondenceDetails(serial).Rows[0];
                Assert.Equal("Drive moved", row["TextBody"]);
                Assert.Equal("R", row["CorrespondenceType"].ToString());
                // The second table of the company details lists its letters, one here.
                Assert.Single(dal.GetCompanyDetails(id).Tables[1].Rows);

                // a company with letters on record stays
                Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteCompany(id));
            }
            finally
            {
                // Letters are deleted first so that DeleteCompany can then succeed.
                TestDb.Exec("delete from tblCompanyCorrespondence where CompanyId=@p0", id);
                dal.DeleteCompany(id);
            }
        }

        [Fact]
        public void CampusSelections_Shortlist_ThenPlacements_And_OffersReport()
        {
            using (var c = new TwoYearClass(3))
            {
                var dal = new CAPAdminDAL();
                string name = "Company " + c.Tag;
                dal.InsertUpdateCompany(0, name, "", "", "Bangalore", "", "", "", "", "", "", "", "", 'S');
                int id = CompanyId(name);
                try
                {
                    // Tenth marks of 90, 50 and 75 make the tenth threshold the only criterion
                    // that splits the students; the other two marks are the same for all three.
                    TestDb.Exec("update tblStudents set TenthMarks=@p1, InterMarks=80, DegreeMarks=70 where StudentId=@p0", c.StudentIds[0], 90);
                    TestDb.Exec("update tblStudents set TenthMarks=@p1, InterMarks=80, DegreeMarks=70 where StudentId=@p0", c.StudentIds[1], 50);
                    TestDb.Exec("update tblStudents set TenthMarks=@p1, InterMarks=80, DegreeMarks=70 where StudentId=@p0", c.StudentIds[2], 75);

                    // tenth 60% and more: students 1 and 3 of the branch's first year
                    DataTable eligible = dal.GetStudentsForCampusSelection(c.BranchId, 60, 60, 60, c.Year1, id);
                    Assert.Equal(new[] { c.RollNos[0], c.RollNos[2] }, eligible.Rows.Cast<DataRow>().Select(r => r["RollNo"].ToString()).ToArray());
                    // With a first threshold of 75 and the others at 0, no student is returned.
                    Assert.Empty(dal.GetStudentsForCampusSelection(c.BranchId, 75, 0, 0, c.Year1, id).Rows);

                    var sel = new DataTable();
                    foreach (var col in new[] { "CompanyId", "StudentId", "BranchId", "SemesterId" }) sel.Columns.Add(col, typeof(int));
                    // One selection row per eligible student, so two rows.
                    foreach (DataRow r in eligible.Rows) sel.Rows.Add(id, r["StudentId"], c.BranchId, c.Sem1);
                    Assert.Equal("", dal.InsertCampusSelections(sel, id, c.BranchId, c.Sem1));
                    Assert.Equal("", dal.InsertCampusSelections(sel, id, c.BranchId, c.Sem1)); // saved again: replaced, not doubled
                    // The company's selection list holds both students once.
                    Assert.Equal(2, dal.GetCampusSelectionList(id).Tables[0].Rows.Count);
                    // After saving, an eligible student is flagged as selected for this company.
                    Assert.True(Convert.ToBoolean(dal.GetStudentsForCampusSelection(c.BranchId, 60, 60, 60, c.Year1, id).Rows[0]["IsSelected"]));

                    var pl = new DataTable();
                    foreach (var col in new[] { "CompanyId", "StudentId" }) pl.Columns.Add(col, typeof(int));
                    pl.Columns.Add("Designation"); pl.Columns.Add("Location"); pl.Columns.Add("Package", typeof(decimal));
                    foreach (var col in new[] { "RecruitedYear", "CourseId", "BranchId", "SemesterId", "Batch" }) pl.Columns.Add(col, typeof(int));
                    // The offer is recruited in 2025 for batch 2024, and the report queries below
                    // use both years.
                    pl.Rows.Add(id, c.StudentIds[0], "Trainee Engineer", "Bangalore", 450000m, 2025, c.CourseId, c.BranchId, c.Sem1, 2024);
                    Assert.Equal("", dal.InsertPlacements(id, c.CourseId, c.BranchId, c.Sem1, pl, 2024));
                    // Saving again with -1 in place of the semester also succeeds.
                    Assert.Equal("", dal.InsertPlacements(id, c.CourseId, c.BranchId, -1, pl, 2024));

                    DataTable campus = dal.GetCampusSelectionList(id, c.CourseId, c.BranchId, c.Sem1, 2024).Tables[0];
                    Assert.Equal(2, campus.Rows.Count);
                    // Of the two selected students, only student 1 has a placement.
                    Assert.Equal(1, campus.Rows.Cast<DataRow>().Count(r => Convert.ToBoolean(r["IsPlaced"])));
                    // The string year overloads match on the batch, so 2024 finds the offer and
                    // 2023 does not.
                    Assert.Single(dal.GetRecruitedStudents(c.CourseId, c.BranchId, "2024", id).Tables[0].Rows);
                    Assert.Single(dal.GetRecruitedStudents(c.BranchId, "2024").Tables[0].Rows);
                    Assert.Empty(dal.GetRecruitedStudents(c.BranchId, "2023").Tables[0].Rows);
                    // The overload taking a company id and an int matches on the recruited year,
                    // so 2025 finds the offer and 2024 does not.
                    Assert.Single(dal.GetRecruitedStudents(id, 2025).Tables[0].Rows);
                    Assert.Empty(dal.GetRecruitedStudents(id, 2024).Tables[0].Rows);
                    Assert.Equal("Trainee Engineer", dal.GetStudentOffers(c.RollNos[0]).Rows[0]["Designation"]);
                    // Student 2 has no placement and therefore no offers.
                    Assert.Empty(dal.GetStudentOffers(c.RollNos[1]).Rows);

                    // The offers HTML shows the company name, the designation and the recruited
                    // year.
                    string html = new General().ShowStudentOfferes(c.RollNos[0]);
                    Assert.Contains(name, html);
                    Assert.Contains("Trainee Engineer", html);
                    Assert.Contains("2025", html);

                    Assert.Equal("Can't be deleted as it is using by other tables", dal.DeleteCompany(id));
                }
                finally
                {
                    // Placements and selections refer to the company, so they are deleted before
                    // it.
                    TestDb.Exec("delete from tblPlacements where CompanyId=@p0", id);
                    TestDb.Exec("delete from tblCampusSelections where CompanyId=@p0", id);
                    dal.DeleteCompany(id);
                }
            }
        }
    }
}
