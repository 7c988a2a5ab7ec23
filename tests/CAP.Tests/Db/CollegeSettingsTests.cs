/*
 * Tests college details, modem, settings and fines through CAPAdminDAL. The settings tests copy
 * each table they touch with Saved, change it through the DAL, check what reads back, and in
 * finally put the copy back with Restore. The fines test makes its own suffixed fine and deletes
 * it.
 */
using System;
using System.Data;
using System.IO;
using NsCAPDAL;
using Xunit;

namespace CAP.Tests
{
    /// <summary>College set-up and settings: one-row tables other tests read too (the site's start, SMS, attendance fines), so these
    /// run alone, after the parallel tests, and each puts back what it found.</summary>
    [CollectionDefinition("CollegeSettings", DisableParallelization = true)]
    public class CollegeSettingsCollection { }

    /// <summary>
    /// Joins the collection defined above, so these tests run outside the parallel ones.
    /// </summary>
    [Collection("CollegeSettings")]
    public class CollegeSettingsTests
    {
        public CollegeSettingsTests() { WebRequest.Begin(); }

        /// <summary>
        /// Copies the whole table, with its columns in table order.
        /// </summary>
        static DataTable Saved(string table) => TestDb.Table("select * from " + table);

        static void Restore(string table, DataTable saved)
        {
            TestDb.Exec("delete from " + table);
            foreach (DataRow r in saved.Rows)
            {
                var cols = new string[saved.Columns.Count];
                for (int i = 0; i < cols.Length; i++) cols[i] = "@p" + i;
                TestDb.Exec("insert into " + table + " values (" + string.Join(",", cols) + ")", r.ItemArray);
            }
        }

        [Fact]
        public void CollegeDetailsAreKeptAndReadAtStart()
        {
            var saved = Saved("tblCollegeDetails");
            try
            {
                var dal = new CAPAdminDAL();
                Assert.Equal("", dal.InsertCollegeDetails("Old College", "Old Road", "1", "w", "e", "U", "OLD", "OC", "A", "P", ""));
                // After two inserts the test expects one row, holding only the second call's
                // values.
                Assert.Equal("", dal.InsertCollegeDetails("P5 College of Engineering", "1 College Road, Town", "08612345678", "www.p5.edu", "office@p5.edu",
                    "JNTU Kakinada", "P5C", "P5CE", "AICTE", "Kakinada", "An autonomous institution"));
                DataTable dt = dal.GetCollegeDetails();
                Assert.Equal(1, dt.Rows.Count);
                DataRow r = dt.Rows[0];
                // the columns Global.asax reads into General
                Assert.Equal("P5 College of Engineering", r["CollegeName"]);
                Assert.Equal("1 College Road, Town", r["CollegeAddress"]);
                Assert.Equal("08612345678", r["ContactNumber"]);
                Assert.Equal("P5C", r["CollegeCode"]);
                Assert.Equal("P5CE", r["ShortName"]);
                Assert.Equal("AICTE", r["ApprovedBy"]);
                Assert.Equal("JNTU Kakinada", r["AffiliatedTo"]);
                Assert.Equal("Kakinada", r["UniversityPlace"]);
                Assert.Equal("www.p5.edu", r["WebSite"]);
                Assert.Equal("office@p5.edu", r["EMailId"]);
                Assert.Equal("An autonomous institution", r["SubHeading"]);
            }
            finally { Restore("tblCollegeDetails", saved); }
        }

        [Fact]
        public void ModemSettingsReachTheSmsSender()
        {
            var saved = Saved("tblModemSettings");
            try
            {
                var dal = new CAPAdminDAL();
                Assert.Equal("", dal.SaveModemSettings(1, 4800, 100));
                Assert.Equal("", dal.SaveModemSettings(7, 9600, 300));
                // The three numbers come back in the order they were saved.
                Assert.Equal(new[] { 7, 9600, 300 }, dal.GetModemData());
                // The same values come back as one string joined with '~'.
                Assert.Equal("7~9600~300", dal.GetModemDetails());

                // A suffixed number makes the outbox line unique to this run.
                string mobile = "98" + TestDb.Suffix() + "55";
                new SMSProcess().SendSMS(new[] { mobile }, new[] { "R1" }, "Fee due");
                // Port 7 from the saved settings shows up as "COM7", then a tab, then the number.
                Assert.Contains("COM7\t" + mobile, File.ReadAllText(GsmComm.GsmCommunication.GsmCommMain.OutboxPath));
            }
            finally { Restore("tblModemSettings", saved); }
        }

        [Fact]
        public void SettingsAreSetAndShownTogether()
        {
            var settings = Saved("tblSettings");
            var fines = Saved("tblFines");
            var modem = Saved("tblModemSettings");
            try
            {
                var dal = new CAPAdminDAL();
                // Emptying these tables and fine 1 makes the getters return their empty values:
                // 'N', 0, and seven "-" fields.
                TestDb.Exec("delete from tblSettings");
                TestDb.Exec("delete from tblModemSettings");
                TestDb.Exec("delete from tblFines where FineId=1");
                Assert.Equal('N', dal.GetAttendanceType());
                Assert.Equal(0, dal.GetAttendance());
                Assert.Equal("-|-|-|-|-|-|-", dal.GetSettings());

                Assert.Equal("", dal.SetAttendanceType('S'));
                Assert.Equal('S', dal.GetAttendanceType());
                Assert.Equal("", dal.SetAttendance(75));
                Assert.Equal(75, dal.GetAttendance());
                Assert.Equal("", dal.SaveRemoteDetails("10.0.0.5", "remotedb", "reader", "pw"));
                Assert.Equal("10.0.0.5~remotedb~reader~pw", dal.GetRemoteDBDetails());
                Assert.Equal("", dal.SaveModemSettings(3, 9600, 300));
                Assert.Equal("", dal.SaveDBPath("/var/backups/cap"));
                Assert.Equal("", dal.UpdateAttendanceFine(50, 10, 5));
                Assert.Equal("", dal.SetAdmissionNo(1200, 500, 90, "RC", 7));
                // numbers not given (0, "") stay as they were
                Assert.Equal("", dal.SetAdmissionNo(1201, 0, 0, "", 0));
                // There are seven fields joined with '|'. The admission part reads
                // 1201~500~90~RC~7: 1201 replaced 1200, and the rest kept the first call's values.
                Assert.Equal("S|75|10.0.0.5~remotedb~reader~pw|3~9600~300|/var/backups/cap|50~10~5|1201~500~90~RC~7", dal.GetSettings());
            }
            finally
            {
                Restore("tblSettings", settings);
                Restore("tblModemSettings", modem);
                // Only fine 1 was deleted, so only that saved row is put back, with its five
                // columns.
                TestDb.Exec("delete from tblFines where FineId=1");
                foreach (DataRow r in fines.Select("FineId=1"))
                    TestDb.Exec("insert into tblFines values (@p0,@p1,@p2,@p3,@p4)", r.ItemArray);
            }
        }

        [Fact]
        public void FinesAreKeptRenamedAndRemoved()
        {
            var dal = new CAPAdminDAL();
            string name = "P5 Fine " + TestDb.Suffix(), renamed = name + "X";
            Assert.Equal("", dal.SaveFine(0, name));
            int id = Convert.ToInt32(TestDb.Row(dal.GetFines(), "FineType", name)["FineId"]);
            // Fine 1 is the row the settings test clears and restores, so a new fine gets a higher
            // id.
            Assert.True(id > 1);
            Assert.Equal("Duplicate data not allowed..", dal.SaveFine(0, name));
            Assert.Equal("", dal.SaveFine(id, renamed));
            Assert.True(TestDb.Has(dal.GetFines(), "FineType", renamed));
            Assert.Equal("", dal.DeleteFine(id));
            Assert.False(TestDb.Has(dal.GetFines(), "FineId", id));
        }
    }
}
