/*
 * Checks CAPAdminDAL's dues, defaulter and scholarship reports against a three-student
 * TwoYearClass built inside a using block, with one revenue head, one fee type and three
 * hand-inserted dues rows. The assertions compare the roll numbers and totals each report returns
 * with those rows. The dues, fee type and head are deleted in the finally block, so this happens
 * even when an assert fails, and before the class itself is disposed.
 */
using System;
using System.Data;
using System.Linq;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    public class FeeReportTests
    {
        /// <summary>
        /// Reduces rows to distinct roll numbers so that a student with several rows counts once;
        /// the results are compared as ordered arrays.
        /// </summary>
        static string[] Rolls(DataTable dt) => dt.Rows.Cast<DataRow>().Select(r => r["RollNo"].ToString()).Distinct().ToArray();

        [Fact]
        public void Dues_Defaulters_FeeReport_DuesList_Scholars()
        {
            using (var c = new TwoYearClass(3))
            {
                var dal = new CAPAdminDAL();
                string fee = "Fee " + c.Tag;
                TestDb.Exec("insert into tblRevenueHeads (RevenueName) values (@p0)", fee);
                int rev = TestDb.Int("select RevenueId from tblRevenueHeads where RevenueName=@p0", fee);
                int ft = TwoYearClass.Insert("tblFeeTypes", "FeeTypeId", "insert into tblFeeTypes (FeeTypeId, CourseId, RevenueId, Amount, YearId) values (@p0, @p1, @p2, 1000, @p3)",
                    c.CourseId, rev, c.Year1);
                try
                {
                    // student 1 owes 800 since January 2025; student 2 has paid; student 3, a scholar, owes 500 due in 2099
                    string due = "insert into tblFeesDues (StudentId, RollNo, FeeTypeId, RevenueId, YearId, Amount, AmountPaid, DueDate, AcadamicYear) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, 2024)";
                    TestDb.Exec(due, c.StudentIds[0], c.RollNos[0], ft, rev, c.Year1, 1000, 200, "2025-01-10");
                    TestDb.Exec(due, c.StudentIds[1], c.RollNos[1], ft, rev, c.Year1, 1000, 1000, "2025-01-10");
                    TestDb.Exec(due, c.StudentIds[2], c.RollNos[2], ft, rev, c.Year1, 500, 0, "2099-01-10");
                    TestDb.Exec("update tblStudents set Scholarship=1, Caste='SC' where StudentId=@p0", c.StudentIds[2]);

                    DataTable def = dal.GetFeeDefaulters(c.CourseId, c.BranchId, c.Sem1, 0, 'A', ft).Tables[0];
                    // Only student 1 is a defaulter: student 2 has paid, and student 3's due date
                    // is in 2099. The balance is 1000 - 200 = 800.
                    Assert.Equal(new[] { c.RollNos[0] }, Rolls(def));
                    Assert.Equal(800.0, Convert.ToDouble(def.Rows[0]["Balance"]));
                    Assert.Equal("10-Jan-2025", def.Rows[0]["DueDate"]);
                    Assert.Contains(c.RollNos[0], Rolls(dal.GetFeeDefaulters().Tables[0]));

                    DataSet rep = dal.GetFeeReport(c.CourseId, c.BranchId, c.Sem1, ft, 0, 0);
                    Assert.Equal(c.RollNos, Rolls(rep.Tables[0]));
                    // The total balance is 800 + 0 + 500 = 1300.
                    Assert.Equal(1300.0, Convert.ToDouble(rep.Tables[1].Rows[0]["TotalBalance"]));
                    rep = dal.GetFeeReport(c.CourseId, c.BranchId, c.Sem1, ft, 0, 0, c.Year1, 2024, true);
                    // With this year, academic year 2024 and the flag true, only the first two
                    // students are listed.
                    Assert.Equal(c.RollNos.Take(2), Rolls(rep.Tables[0]));
                    // The dues are for academic year 2024, so 2023 gives nothing.
                    Assert.Empty(dal.GetFeeReport(c.CourseId, c.BranchId, c.Sem1, ft, 0, 0, c.Year1, 2023, false).Tables[0].Rows);

                    DataSet dues = dal.ShowStudentsDuesList(c.CourseId, c.Sem1, c.BranchId, ft, 'A');
                    // Students 1 and 3 still owe money, while student 2 paid in full, which gives
                    // a count of 2.
                    Assert.Equal(new[] { c.RollNos[0], c.RollNos[2] }, Rolls(dues.Tables[0]));
                    Assert.Equal(2, Convert.ToInt32(dues.Tables[1].Rows[0]["NoOfStudents"]));
                    Assert.Equal(new[] { c.RollNos[0], c.RollNos[2] }, Rolls(dal.ShowStudentsDuesList(c.CourseId, c.Sem1, c.BranchId, 0, 'A', 2024, c.Year1).Tables[0]));
                    Assert.Empty(dal.ShowStudentsDuesList(c.CourseId, c.Sem1, c.BranchId, 0, 'A', 2023, 0).Tables[0].Rows);

                    // Only student 3 was marked as a scholar with caste SC.
                    Assert.Equal(new[] { c.RollNos[2] }, Rolls(dal.GetScholarshipDefaulters(c.CourseId, c.BranchId, 2024, "-", 0).Tables[0]));
                    Assert.Empty(dal.GetScholarshipDefaulters(c.CourseId, c.BranchId, 2023, "", 0).Tables[0].Rows);
                    Assert.Contains(c.RollNos[2], Rolls(dal.GetScholarshipDefaulters("SC", 2024).Tables[0]));
                    Assert.DoesNotContain(c.RollNos[2], Rolls(dal.GetScholarshipDefaulters("SC", 2023).Tables[0]));
                }
                finally
                {
                    // Dues go first, then the fee type, then the head they point to.
                    TestDb.Exec("delete from tblFeesDues where RevenueId=@p0", rev);
                    TestDb.Exec("delete from tblFeeTypes where RevenueId=@p0", rev);
                    TestDb.Exec("delete from tblRevenueHeads where RevenueId=@p0", rev);
                }
            }
        }
    }
}
