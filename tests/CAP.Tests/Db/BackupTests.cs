/*
 * Backs up and restores databases through procedures in the master database, then checks the
 * copies directly with SQL. Sql runs a statement through uspExec and returns its first value. Proc
 * calls a backup or copy procedure with the parameter set that procedure takes, and Drop removes
 * the copies and their tblBackups rows. Each test builds its names from a unique suffix and drops
 * every copy it made in finally, so runs do not collide and no registry rows are left behind. The
 * restore test also shows that restoring the hostel stock tables returns stock to its backed-up
 * value.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using NsCAPDAL;
using Xunit;
using static CAP.Tests.TableHelpers;

namespace CAP.Tests
{
    /// <summary>Backup and restore through the master database's procedures (db/master.sql). Restores are tried on scratch databases,
    /// so the shared college database is only read.</summary>
    [Collection("StoresAndHostel")] // a restore of the hostel's stock tables runs apart from the other tests of those tables
    public class BackupTests
    {
        /// <summary>
        /// The ConMaster connection string is kept encrypted and is decrypted from Base64 on every
        /// use.
        /// </summary>
        static string Master => General.DecryptFromBase64String(ConfigurationManager.ConnectionStrings["ConMaster"].ToString(), "KEY_HERE");

        /// <summary>A statement run in master as is (through uspExec: the stand-in leaves it untranslated); gives the first value.</summary>
        static object Sql(string sql)
        {
            using (var con = new SqlConnection(Master))
            using (var cmd = new SqlCommand("uspExec", con) { CommandType = CommandType.StoredProcedure })
            {
                cmd.Parameters.AddWithValue("@Sql", sql);
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        static void Proc(string name, string path, string db, string filter = null)
        {
            using (var con = new SqlConnection(Master))
            using (var cmd = new SqlCommand(name, con) { CommandType = CommandType.StoredProcedure })
            {
                cmd.Parameters.AddWithValue(filter == null ? "@DBPath" : "@From", path);
                cmd.Parameters.AddWithValue(filter == null ? "@dbname" : "@To", db);
                if (filter != null) cmd.Parameters.AddWithValue("@Filter", filter);
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        static void Drop(params string[] dbs)
        {
            // Backquoted names with IF EXISTS let Drop be called for copies that were never made.
            foreach (string db in dbs) Sql("DROP DATABASE IF EXISTS `" + db + "`");
            // Each backup copy is also registered in master.tblBackups, so its registry row is
            // removed as well.
            Sql("DELETE FROM master.tblBackups WHERE BackupDb IN ('" + string.Join("', '", dbs) + "')");
        }

        [Fact]
        public void TheCollegeDatabaseIsBackedUpUnderTheFilesName()
        {
            WebRequest.Begin();
            string sfx = TestDb.Suffix(), news = "Backed up " + sfx;
            new CAPAdminDAL().InsertUpdateDeleteNewsEvent(0, news, "I");
            try
            {
                string db;
                // The copy is named bk_ plus the file name without its extension, so
                // ...ecapdb_p6<sfx>.bak becomes bk_ecapdb_p6<sfx>; the out value is the source
                // database's name.
                Ok(new CAPAdminDAL().DatabaseBackUp(@"D:\Backups\ecapdb_p6" + sfx + ".bak", out db)); Assert.Equal("ecapdb", db);
                // The news row inserted just before must be present in the copy.
                Assert.Equal(1L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM bk_ecapdb_p6" + sfx + ".tblNewsEvents WHERE EventDesc = '" + news + "'")));
                Assert.Equal(@"D:\Backups\ecapdb_p6" + sfx + ".bak", Sql("SELECT DBPath FROM master.tblBackups WHERE BackupDb = 'bk_ecapdb_p6" + sfx + "'"));
                // An empty path is refused with a message instead of producing a backup.
                Assert.Contains("Give the backup file path", new CAPAdminDAL().DatabaseBackUp("", out db));
            }
            finally
            {
                TestDb.Exec("delete from tblNewsEvents where EventDesc=@p0", news);
                Drop("bk_ecapdb_p6" + sfx);
            }
        }

        [Fact]
        public void ADatabaseAndItsLibraryAreRestoredFromTheirBackups()
        {
            WebRequest.Begin();
            string sfx = TestDb.Suffix(), scratch = "p6scratch" + sfx, path = "/tmp/p6/college" + sfx + ".bak", lib = "/tmp/p6/library" + sfx + ".bak";
            // Free returns ids not yet used in those tables.
            int cat = HostelAllotmentAndMessTests.Free("tblHostelItemCategories", "CategoryId"), item = HostelAllotmentAndMessTests.Free("tblHostelGeneralItems", "ItemId");
            try
            {
                foreach (string sql in new[] { "CREATE DATABASE {0}", "CREATE TABLE {0}.tblNotes (Id INT PRIMARY KEY, Note VARCHAR(20))",
                    "CREATE TABLE {0}.tblLibraryBooks (Id INT PRIMARY KEY, Title VARCHAR(20))", "INSERT INTO {0}.tblNotes VALUES (1, 'kept'), (2, 'kept too')",
                    "INSERT INTO {0}.tblLibraryBooks VALUES (1, 'Optics')" }) Sql(string.Format(sql, scratch));
                // The two backups register copies named after their files, bk_college<sfx> and
                // bk_library<sfx>, which is why finally drops those names.
                Proc("uspDBBackUp", path, scratch);
                Proc("uspLibraryBackUp", lib, scratch);
                foreach (string sql in new[] { "DELETE FROM {0}.tblNotes WHERE Id = 2", "UPDATE {0}.tblNotes SET Note = 'changed'", "DELETE FROM {0}.tblLibraryBooks" })
                    Sql(string.Format(sql, scratch));

                // The library restore brings back only the library table: the book returns while
                // the changed note stays changed.
                Ok(new CAPAdminDAL().LibraryDataRestore(lib)); Assert.Equal("Optics", Sql("SELECT Title FROM " + scratch + ".tblLibraryBooks"));
                // The full restore then returns tblNotes to both rows with their original text.
                Assert.Equal("changed", Sql("SELECT Note FROM " + scratch + ".tblNotes WHERE Id = 1")); Ok(new CAPAdminDAL().RestoreDatabase(path));
                Assert.Equal(2L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM " + scratch + ".tblNotes")));
                Assert.Equal("kept", Sql("SELECT Note FROM " + scratch + ".tblNotes WHERE Id = 1"));
                // A path with no registered backup, and a college backup's path given to the
                // library restore, both report that no backup was found.
                Assert.Contains("No backup found", new CAPAdminDAL().RestoreDatabase("/tmp/p6/none" + sfx + ".bak"));
                Assert.Contains("No backup found", new CAPAdminDAL().LibraryDataRestore(path));

                // the college database's mess stock as backed up (its stock tables only), a mess issue after the backup, a restore: the
                // stock is the backed-up stock (ecapdb's triggers do not move it again while the rows are copied back)
                TestDb.Exec("insert into tblHostelItemCategories (CategoryId, CategoryName) values (@p0, @p1)", cat, "P6C" + sfx);
                TestDb.Exec("insert into tblHostelGeneralItems (ItemId, ItemName, CategoryId, CurrentStock) values (@p0, @p1, @p2, 30)", item, "P6 Rice " + sfx, cat);
                Sql("CREATE DATABASE bk_hostel" + sfx);
                // The regular expression limits the copy to three hostel tables; the tblBackups
                // row added by hand then makes the copy restorable by path, like a real backup.
                Proc("uspCopyTables", "ecapdb", "bk_hostel" + sfx, "^tblhostel(generalitems|issues|issuedetails)$");
                Sql("INSERT INTO master.tblBackups (BackupDb, SourceDb, DBPath) VALUES ('bk_hostel" + sfx + "', 'ecapdb', '/tmp/p6/hostel" + sfx + ".bak')");
                // Issuing 20 of the 30 in stock leaves 10.
                Ok(new CAPStoresDAL().HostelItemsIssue(0, "06-Nov-2037", 'G', TestDb.Tbl("IssueId:i,ItemId:i,Quantity:d,Rate:d", 0, item, 20.0, 40.0)));
                Assert.Equal(10, TestDb.Int("select CurrentStock from tblHostelGeneralItems where ItemId=@p0", item));
                // The copy was taken before the issue, so restoring brings back 30 in stock and no
                // issue details for the item.
                Ok(new CAPAdminDAL().RestoreDatabase("/tmp/p6/hostel" + sfx + ".bak"));
                Assert.Equal(30, TestDb.Int("select CurrentStock from tblHostelGeneralItems where ItemId=@p0", item));
                Assert.Equal(0, TestDb.Int("select count(*) from tblHostelIssueDetails where ItemId=@p0", item));
            }
            finally
            {
                TestDb.Exec("delete from tblHostelIssues where IssueId in (select IssueId from tblHostelIssueDetails where ItemId=@p0)", item);
                TestDb.Exec("delete from tblHostelGeneralItems where ItemId=@p0", item);
                TestDb.Exec("delete from tblHostelItemCategories where CategoryId=@p0", cat);
                Drop(scratch, "bk_college" + sfx, "bk_library" + sfx, "bk_hostel" + sfx);
            }
        }

        [Fact]
        public void TheLibraryIsBackedUp()
        {
            WebRequest.Begin();
            string bk = "bk_library" + TestDb.Suffix();
            try
            {
                // Substring(3) strips "bk_", so the file is library<sfx>.bak and its copy is named
                // bk; Kind 'L' marks a library backup.
                Ok(new CAPAdminDAL().LibraryDataBackUp(@"E:\lib\" + bk.Substring(3) + ".bak"));
                Assert.Equal("ecapdb", Sql("SELECT SourceDb FROM master.tblBackups WHERE BackupDb = '" + bk + "' AND Kind = 'L'"));
                // The count is compared as text. No table outside the library name patterns may
                // appear in the copy.
                Assert.Equal("0", Sql("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = '" + bk + "' AND TABLE_NAME NOT LIKE 'tbl%library%' " +
                    "AND TABLE_NAME NOT REGEXP '^tbl(journal|books|lost|extraissue|backvolumes|entrytypes|publisherplaces)'").ToString());
            }
            finally { Drop(bk); }
        }
    }
}
